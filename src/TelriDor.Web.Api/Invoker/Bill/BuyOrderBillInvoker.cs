/*
 * Handles the buy-order bill API, which supports only a save action. The body becomes a
 * BuyOrderBillInput with ImportType set to 1000 and a non-positive BillNumberId mapped to -1.
 * IBuyOrderBillAppService.Save then runs, and its result is returned with SUCCESS.
 */
namespace TelriDor.Web.Api.Invoker.Bill
{
    using System;
    using CoreModules.Application.Buy.BuyOrderBill;
    using CoreModules.Application.Buy.BuyOrderBill.Dtos;
    using TelriDor.Web.Api.Dto;
    using Models;
    public class BuyOrderBillInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.BUYORDER_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            ApiResponse apiResponse = new ApiResponse(ApiCode.NULL);
            string method = apiParameter.ApiMethod.Method.ToLower();
            // There is no other case and no default, so pass, redword or any other name returns
            // the ApiCode.NULL response.
            switch (method)
            {
                case "save":
                    apiResponse = this.SaveBill();
                    break;
            }
            return apiResponse;
        }


        ApiResponse SaveBill()
        {
            var buyOrderBillAppSrv = IocManager.Resolve<IBuyOrderBillAppService>(new { config = Config });
            BuyOrderBillInput input = ConvertEntity<BuyOrderBillInput>(ApiParameter.Body);
            input.ImportType = 1000;
            if (input.BillNumberId <= 0)
            {
                input.BillNumberId = -1;
            }
            var result = buyOrderBillAppSrv.Save(input);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", result);
        }
    }
}
