/*
 * Handles only the "save" request for sale order bills. It resolves ISaleOrderBillAppService from
 * Manger, binds it to BillType, sets ImportType 1000 on the SaleOrder_SaveBillInput from Param[0],
 * and maps a non-positive BillNumberId to -1. The Save output, or a logged failure, is then
 * returned as an ExecuteResult.
 */
using TelriDor.VelraLia.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos;
using System;
using Galbenia.Dependency;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Models;


namespace TelriDor.VelraLia.Invoker.Bill
{
    /// <summary>
    /// 销售订单单据调用器
    /// </summary>
    public class SaleOrderBillInvoker : BillInvoker, IBillInvoker
    {

        public SaleOrderBillInvoker(Type serviceType, string methodName, object[] param, BillType billType)
            : base(serviceType, methodName, param, billType)
        {
        }

        public ExecuteResult Invoke()
        {
            var result = new ExecuteResult(ApiCode.Error, "");
            // Only "save" is matched, in any letter case; "pass" and every other name fall through
            // to the fallback Error result with an empty message.
            switch (this.MethodName.ToLower())
            {
                case "save":
                    result = this.SaveBill();
                    break;
            }


            return result;
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <returns></returns>
        private ExecuteResult SaveBill()
        {
            try
            {
                ISaleOrderBillAppService billService = this.Manger.Resolve<ISaleOrderBillAppService>();
                billService.Bind(this.BillType);
                SaleOrder_SaveBillInput input = (this.Param[0] as SaleOrder_SaveBillInput);

                input.ImportType = 1000;

                //进数据大于零
                if (input.BillNumberId <= 0)
                {
                    // For example, BillNumberId 0 becomes -1, while 12 stays 12.
                    input.BillNumberId = -1;
                }
                BillResultOutput result = billService.Save(input);

                return new ExecuteResult(ApiCode.Success, "单据保存调用成功！", result);
            }
            catch (Exception ex)
            {
                // Every failure, including a null input produced by the `as` cast, is logged by
                // its message and reported as an Error result.
                LoggerExtension.Error(this.Logger, ex.Message);
                return new ExecuteResult(ApiCode.Error, "单据保存调用失败，请确认后重试！");
            }
        }
    }
}
