/*
 * Handles the "save" method for price-response bills. The body becomes PriceResponseBillInput, is
 * stamped with ImportType 1000 and a normalized id, and is passed to IPriceResponseBillAppService,
 * which is resolved with the invoker's Config.
 */
using Galbenia.Dependency;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.CoreModules.Application.Sale.PriceResponseBill;
using TelriDor.Web.CoreModules.Application.Sale.PriceResponseBill.Dtos;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Api.Invoker.V10.Bill
{
    public class PriceResponseBillInvoker : Api.Invoker.Bill.BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.PRICERESPONSE_VCHTYPE;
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
            var service = IocManager.Resolve<IPriceResponseBillAppService>(new { config = Config });
            PriceResponseBillInput input = this.ConvertEntity<PriceResponseBillInput>(ApiParameter.Body);
            input.ImportType = 1000;
            // A non-positive BillNumberID, for example -3, is replaced by -1, while a positive one
            // such as 42 is saved as given.
            if (input.BillNumberID <= 0)
            {
                input.BillNumberID = -1;
            }
            // The service result becomes the response data as it is, and any exception propagates
            // to the caller.
            var data = service.Save(input);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", data);
        }

    }
}
