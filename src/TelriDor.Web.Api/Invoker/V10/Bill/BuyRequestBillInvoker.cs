/*
 * Saves a buy-request bill through IBuyRequestBillAppService, resolved with the invoker's Config,
 * when the API method is "save"; any other method name returns the ApiCode.NULL response.
 */
using Galbenia.Dependency;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyRequestBill.Dtos;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Api.Invoker.V10.Bill
{
    public class BuyRequestBillInvoker : Api.Invoker.Bill.BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.BUYREQUESTBILL_VCHTYPE;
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
        private ApiResponse SaveBill()
        {
            var service = IocManager.Resolve<IBuyRequestBillAppService>(new { config = Config });
            BuyRequestBillInput input = this.ConvertEntity<BuyRequestBillInput>(ApiParameter.Body);
            // Every save through this invoker is marked with ImportType 1000, and an id of 0 or
            // below, for example 0, is sent as -1 while positive ids are kept.
            input.ImportType = 1000;
            if (input.BillNumberID <= 0)
            {
                input.BillNumberID = -1;
            }
            // Exceptions from the service are not caught here and propagate out of Execute.
            var data = service.Save(input);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", data);
        }

    }
}
