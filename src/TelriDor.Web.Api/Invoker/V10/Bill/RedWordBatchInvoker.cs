/*
 * Exposes batch red-word for bills through the API. Only the "redword" method is handled, and any
 * other method returns the default ApiCode.NULL response.
 */
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.Invoker.Bill;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Api.Invoker.V10.Bill
{
    /// <summary>
    /// 单据批量红冲
    /// </summary>
    public class RedWordBatchInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.NOT_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            var result = new ApiResponse(ApiCode.NULL);//默认返回

            //处理对应的方法
            string method = ApiParameter.ApiMethod.Method.ToLower();
            //根据不同明细类型，进行不同的转换
            switch (method)
            {
                case "redword":
                    result = RedWord();
                    break;
            }
            return result;
        }

        private ApiResponse RedWord()
        {
            // 组装查询参数
            var queryInput = ConvertEntity<BillAuditRedWordDto>(ApiParameter.Body);

            // No service is resolved from the container here. A new BillAuditRedWord is built on
            // each call and given the bill and the skip-confirmation flag from the body.
            var result = new BillAuditRedWord().RedWord(queryInput.Bill, queryInput.SkipConfirm);

            return new ApiResponse(ApiCode.SUCCESS, "单据红冲调用成功！", result);
        }
    }
}
