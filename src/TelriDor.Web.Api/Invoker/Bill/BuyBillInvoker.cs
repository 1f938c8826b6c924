/*
 * Routes a buy-bill API call to IBuyBillAppService. Execute chooses save, pass or red-word from
 * the lower-cased method name and returns an ApiCode.NULL response for anything else. Save and
 * pass convert ApiParameter.Body into BuyBillInput, overwrite ImportType with 1000 and send a
 * BillNumberId of zero or below as -1. Red-word instead hands Bill and SkipConfirm from a
 * BillAuditRedWordDto to the service.
 */
namespace TelriDor.Web.Api.Invoker.Bill
{
    using System;
    using CoreModules.Application.Buy.BuyBill;
    using CoreModules.Application.Buy.BuyBill.Dtos;
    using TelriDor.Web.Api.Dto;
    using Models;
    public class BuyBillInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.BUY_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            ApiResponse apiResponse = new ApiResponse(ApiCode.NULL);
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "save":
                    apiResponse = this.SaveBill();
                    break;
                case "pass":
                    apiResponse = this.PassBill();
                    break;
                case "redword":
                    apiResponse = this.RedWord();
                    break;
                default:
                    break;
            }
            return apiResponse;
        }

        ApiResponse SaveBill()
        {
            // A new service is resolved on every call, with Config supplied under the name config.
            var m_BillApp = IocManager.Resolve<IBuyBillAppService>(new { config = Config });
            BuyBillInput input = ConvertEntity<BuyBillInput>(ApiParameter.Body);
            input.ImportType = 1000;
            // For example, BillNumberId 0 becomes -1 and 34 is kept, so the service only sees
            // positive ids or -1.
            if (input.BillNumberId <= 0)
            {
                input.BillNumberId = -1;
            }
            var result = m_BillApp.Save(input);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", result);
        }

        ApiResponse PassBill()
        {
            var m_BillApp = IocManager.Resolve<IBuyBillAppService>(new { config = Config });
            BuyBillInput input = ConvertEntity<BuyBillInput>(ApiParameter.Body);
            input.ImportType = 1000;
            if (input.BillNumberId <= 0)
            {
                input.BillNumberId = -1;
            }
            var result = m_BillApp.Pass(input);
            // The success code is set whatever Pass returns; the service result travels as the
            // response payload.
            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", result);
        }
        ApiResponse RedWord()
        {
            var m_BillApp = IocManager.Resolve<IBuyBillAppService>(new { config = Config });
            BillAuditRedWordDto input = ConvertEntity<BillAuditRedWordDto>(ApiParameter.Body);
            var result = m_BillApp.RedWord(input.Bill, input.SkipConfirm);
            return new ApiResponse(ApiCode.SUCCESS, "单据红冲调用成功！", result);
        }

    }
}
