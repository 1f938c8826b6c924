/*
 * Saves a price-query bill through IAskPriceBillAppService when the API method is "save"; any
 * other method name returns the ApiCode.NULL response.
 */
using Galbenia.Dependency;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.CoreModules.Application.Buy.AskPriceBill;
using TelriDor.Web.CoreModules.Application.Buy.AskPriceBill.Dtos;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Api.Invoker.V10.Bill
{
    public class AskPriceBillInvoker : Api.Invoker.Bill.BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.PRICEQUERY_VCHTYPE;
        }



        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            ApiResponse response = new ApiResponse(ApiCode.NULL);
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "save":
                    response = this.SaveBill();
                    break;
                default:
                    break;
            }
            return response;
        }
        private ApiResponse SaveBill() {
            // The service is resolved with the invoker's Config passed as a constructor argument
            // named config.
            var service = IocManager.Resolve<IAskPriceBillAppService>(new { config = Config });
            AskPriceBillInput input = this.ConvertEntity<AskPriceBillInput>(ApiParameter.Body);
            input.ImportType = 1000;
            // Any non-positive id, such as 0 or -5, is normalized to -1 before saving, while
            // positive ids pass through; this method has no try/catch, so service exceptions
            // propagate out of Execute.
            if (input.BillNumberID <= 0) {
                input.BillNumberID = -1;
            }
            var data = service.Save(input);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", data);
        }

    }
}
