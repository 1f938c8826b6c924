/*
 * Exposes the price-change bill through the open API. Execute picks save, pass or redword from the
 * request's method name. Each handler resolves IAllotPriceBillAppService with the base class's
 * bound Config, converts the stored request body, and wraps the service result in a success
 * response. Save and pass prepare the same input type; red-word takes a separate DTO carrying the
 * bill and a skip-confirm flag.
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
    /// 变价单
    /// </summary>
    public class AllotPriceBillInvoker : BillInvoker
    {

        protected override BillType BillTypes()
        {
            return BillType.PRICE_ALLOT_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            // Starts as ApiCode.NULL, so a method name outside the three cases, such as "delete",
            // returns this empty response. The name is lowercased first, so "Save" and "SAVE" both
            // match.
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
            var app = IocManager.Resolve<CoreModule.Stocks.AllotPriceBill.IAllotPriceBillAppService>(new { configuration = Config });
            var input = ConvertEntity<TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill.Dtos.AllotPriceBillInput>(this.ApiParameter.Body);
            // ImportType is always overwritten with 1000 here, whatever the caller sent, in both
            // save and pass.
            input.ImportType = 1000;
            // Any non-positive number id, such as 0 or -7, becomes -1 before the service sees it;
            // positive ids pass unchanged.
            if (input.BillNumberId <= 0)
            {
                input.BillNumberId = -1;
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

            var app = IocManager.Resolve<CoreModule.Stocks.AllotPriceBill.IAllotPriceBillAppService>(new { configuration = Config });
            var input = ConvertEntity<TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill.Dtos.AllotPriceBillInput>(this.ApiParameter.Body);
            input.ImportType = 1000;
            if (input.BillNumberId <= 0)
            {
                input.BillNumberId = -1;
            }
            var output = app.Pass(input);
            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", output);

        }

        /// <summary>
        /// 单据红冲
        /// </summary>
        /// <returns></returns>
        private ApiResponse RedWord()
        {

            var app = IocManager.Resolve<CoreModule.Stocks.AllotPriceBill.IAllotPriceBillAppService>(new { configuration = Config });
            var param = ConvertEntity<BillAuditRedWordDto>(ApiParameter.Body);
            // The DTO's bill and skip-confirm flag go straight to the service; no import type or
            // number id adjustment happens on this path.
            var output = app.RedWord(param.Bill, param.SkipConfirm);
            return new ApiResponse(ApiCode.SUCCESS, "单据红冲调用成功！", output);

        }

    }

}
