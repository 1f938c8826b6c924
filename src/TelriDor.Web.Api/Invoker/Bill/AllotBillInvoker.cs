/*
 * Routes an allot-bill API call to IAllotBillAppService. Execute picks save, pass or red-word from
 * the lower-cased method name. Each action resolves a fresh service with Config, converts
 * ApiParameter.Body into its input type and wraps the service result in a SUCCESS response. Save
 * and pass shape their input the same way before calling the service.
 */
namespace TelriDor.Web.Api.Invoker.Bill
{
    using System;
    using CoreModules.Application.Stocks.AllotBill;
    using CoreModules.Application.Stocks.AllotBill.Dtos;
    using TelriDor.Web.Api.Dto;
    using Models;
    public class AllotBillInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.ALLOT_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            ApiResponse apiResponse = new ApiResponse(ApiCode.NULL, "");
            // The name is lower-cased, so Pass and PASS both reach PassBill; an unknown name
            // returns the ApiCode.NULL response built above.
            switch (ApiParameter.ApiMethod.Method.ToLower())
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
            var m_BillApp = IocManager.Resolve<IAllotBillAppService>(new { config = Config });
            AllotBillInput input = ConvertEntity<AllotBillInput>(ApiParameter.Body);
            // ImportType is overwritten with 1000 whatever the caller sent.
            input.ImportType = 1000;
            // Ids of zero or below go on as -1: 0 or -7 become -1, while 12 stays 12.
            if (input.BillNumberId <= 0)
            {
                input.BillNumberId = -1;
            }
            var result = m_BillApp.Save(input);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", result);
        }

        ApiResponse PassBill()
        {
            var m_BillApp = IocManager.Resolve<IAllotBillAppService>(new { config = Config });
            AllotBillInput input = ConvertEntity<AllotBillInput>(ApiParameter.Body);
            input.ImportType = 1000;
            if (input.BillNumberId <= 0)
            {
                input.BillNumberId = -1;
            }
            var result = m_BillApp.Pass(input);
            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", result);
        }
        ApiResponse RedWord()
        {
            BillAuditRedWordDto input = ConvertEntity<BillAuditRedWordDto>(ApiParameter.Body);
            // Red-word reads only Bill and SkipConfirm from the body, so no ImportType or id
            // shaping applies.
            var result = IocManager.Resolve<IAllotBillAppService>(new { config = Config })
                .RedWord(input.Bill, input.SkipConfirm);
            return new ApiResponse(ApiCode.SUCCESS, "单据红冲调用成功！", result);
        }

    }
}
