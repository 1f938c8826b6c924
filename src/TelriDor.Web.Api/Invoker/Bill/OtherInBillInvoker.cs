/*
 * Exposes the other production inbound bill through the open API with save, pass and redword
 * methods. Each method resolves IOtherInBillAppService with the bound Config and converts the
 * stored request body. Save and pass prepare the input the same way before calling the service and
 * wrap its result in a success response; exceptions fall through to the base Invoke's handler.
 */
using TelriDor.Web.Api.Dto;
using System;
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

using CoreModule = TelriDor.Web.CoreModules.Application;
using TelriDor;
using JalviTec.ORM;
using TelriDor.Web.Core.Config;

namespace TelriDor.Web.Api.Invoker.Bill
{

    /// <summary>
    /// 其他生产入库单调用
    /// </summary>
    public class OtherInBillInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.OTHERINBILLL_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            // An unmatched method name, compared after lowercasing, leaves this ApiCode.NULL
            // response as the result.
            ApiResponse response = new ApiResponse(ApiCode.NULL);
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "save":
                    response = SaveBill();
                    break;
                case "pass":
                    response = PassBill();
                    break;           
                case "redword":
                    response = RedWord();
                    break;
            }
            return response;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <returns></returns>
        private ApiResponse SaveBill()
        {
            var app = IocManager.Resolve<CoreModule.Stocks.OtherInBill.IOtherInBillAppService>(new { configuration = Config });
            var input = ConvertEntity<TelriDor.Web.CoreModules.Application.Stocks.OtherInBill.Dtos.OtherInBillInput>(this.ApiParameter.Body);
           // Only a non-positive ImportType is replaced with 1000; a caller-supplied positive
           // value, e.g. 5, is kept.
           if(input.ImportType <= 0){
 input.ImportType = 1000;
           }


            // A BillNumberID of 0 or below becomes -1; positive ids go to the service unchanged.
            if (input.BillNumberID 
                
                
                
                
                
                
                
                
                
                
                
                
                <= 0)
            {
                input.BillNumberID = -1;
            }
            var output = app.Save(input);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", output);

        }

        /// <summary>
        /// 过账
        /// </summary>
        /// <returns></returns>
        private ApiResponse PassBill()
        {
            var app = IocManager.Resolve<CoreModule.Stocks.OtherInBill.IOtherInBillAppService>(new { configuration = Config });
            var input = ConvertEntity<TelriDor.Web.CoreModules.Application.Stocks.OtherInBill.Dtos.OtherInBillInput>(this.ApiParameter.Body);
             // Same import-type default as in save, so both paths hand the service identically
             // prepared input for the same body.
             if(input.ImportType <= 0){
 input.ImportType = 1000;
           }
            if (input.BillNumberID 
                
                
                
                
                
                
                
                
                
                
                
                
                <= 0)
            {
                input.BillNumberID = -1;
            }
            // Pass receives the same prepared input type as Save; only the service method differs.
            var output = app.Pass(input);
            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", output);

        }

  
        /// <summary>
        /// 生产单红冲
        /// </summary>
        /// <returns></returns>
        private ApiResponse RedWord() {

            var app = IocManager.Resolve<CoreModule.Stocks.OtherInBill.IOtherInBillAppService>(new { configuration = Config });
            var param = ConvertEntity<BillAuditRedWordDto> (ApiParameter.Body);
            // Red-word skips the import type and number id handling and passes the DTO's bill and
            // skip-confirm flag straight through.
            var output = app.RedWord(param.Bill, param.SkipConfirm);
            return new ApiResponse(ApiCode.SUCCESS, "单据红冲调用成功！", output);

        }

    }
}
