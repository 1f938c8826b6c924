/*
 * Routes sale-bill API calls, matched case-insensitively, to a sale bill service that each handler
 * resolves afresh with the current Config. Save and Pass both build their argument through Input,
 * so the two routes apply identical defaulting before the service sees the bill. RedWord reads a
 * separate reversal DTO and forwards only its Bill and SkipConfirm, with no defaulting.
 */
namespace TelriDor.Web.Api.Invoker.Bill
{
    using CoreModules.Application.Sale.SaleBill;
    using CoreModules.Application.Sale.SaleBill.Dtos;
    using TelriDor.Web.Api.Dto;
    using Models;

    /// <summary>
    /// 销售出库单调用器 (FxApi.SaleBill): "save", "pass" and "redword"; other methods return the ApiCode.NULL response
    /// </summary>
    public class SaleBillInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.SALE_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            ApiResponse apiResponse = new ApiResponse(ApiCode.NULL);
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "save":
                    apiResponse = this.Save();
                    break;
                case "pass":
                    apiResponse = this.Pass();
                    break;
                case "redword":
                    apiResponse = this.RedWord();
                    break;
            }
            return apiResponse;
        }

        /// <summary>
        /// Converts the request body and forces ImportType to 1000, overriding any caller value.
        /// Any BillNumberId of zero or below reaches the service as -1; for example, both 0 and -5
        /// arrive as -1.
        /// </summary>
        SaleBillInput Input()
        {
            SaleBillInput input = ConvertEntity<SaleBillInput>(ApiParameter.Body);
            input.ImportType = 1000;
            if (input.BillNumberId <= 0)
            {
                input.BillNumberId = -1;
            }
            return input;
        }

        ApiResponse Save()
        {
            var billService = IocManager.Resolve<ISaleBillAppService>(new { config = Config });
            // Input is called inside the Save call, so the service always gets the defaulted
            // object.
            var result = billService.Save(Input());
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", result);
        }

        ApiResponse Pass()
        {
            var billService = IocManager.Resolve<ISaleBillAppService>(new { config = Config });
            var result = billService.Pass(Input());
            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", result);
        }

        ApiResponse RedWord()
        {
            var billService = IocManager.Resolve<ISaleBillAppService>(new { config = Config });
            BillAuditRedWordDto input = ConvertEntity<BillAuditRedWordDto>(ApiParameter.Body);
            var result = billService.RedWord(input.Bill, input.SkipConfirm);
            return new ApiResponse(ApiCode.SUCCESS, "单据红冲调用成功！", result);
        }
    }
}
