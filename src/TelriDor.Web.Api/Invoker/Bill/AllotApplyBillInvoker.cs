/*
 * Exposes transfer-application bills through three methods: save, pass (post) and redword
 * (reverse). Save and pass convert the body to AllotApplyBillInput, apply the same two adjustments
 * and call the matching method on IAllotApplyBillAppService. Redword goes to the allot bill
 * service instead. Each resolved service gets this invoker's Config as an argument named Config.
 */
namespace TelriDor.Web.Api.Invoker.Bill
{
    using Galbenia.Dependency;

    using TelriDor.Web.Api.Dto;
    using TelriDor.Web.CoreModules.Application.Stocks.AllotApplyBill;
    using TelriDor.Web.CoreModules.Application.Stocks.AllotApplyBill.Dtos;
    using TelriDor.Web.Models;

    public class AllotApplyBillInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.ALLOT_APPLY_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            var response = new ApiResponse(ApiCode.NULL, "");
            // The switch reads this.ApiParameter rather than the apiParameter argument.
            switch (this.ApiParameter.ApiMethod.Method.ToLower())
            {
                case "save":
                    response = this.SaveBill();
                    break;

                case "pass":
                    response = this.PassBill();
                    break;

                case "redword":
                    response = this.RedWord();
                    break;
            }
            return response;
        }

        private ApiResponse SaveBill()
        {
            var service = this.IocManager.Resolve<IAllotApplyBillAppService>(new { Config = this.Config });
            var entity = this.ConvertEntity<AllotApplyBillInput>(this.ApiParameter.Body);
            // ImportType is always set to 1000 here, overwriting whatever the caller sent.
            // LoseBillInvoker sets it only when it is zero or less.
            entity.ImportType = 1000;
            // Any non-positive BillNumberId is turned into -1: 0 or -5 becomes -1, while 57 stays
            // 57.
            if (entity.BillNumberId <= 0)
            {
                entity.BillNumberId = -1;
            }
            var result = service.Save(entity);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", result);
        }

        private ApiResponse PassBill()
        {
            var service = this.IocManager.Resolve<IAllotApplyBillAppService>(new { Config = this.Config });
            var entity = this.ConvertEntity<AllotApplyBillInput>(this.ApiParameter.Body);
            entity.ImportType = 1000;
            if (entity.BillNumberId <= 0)
            {
                entity.BillNumberId = -1;
            }
            var result = service.Pass(entity);
            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", result);
        }

        private ApiResponse RedWord()
        {
            var req = this.ConvertEntity<BillAuditRedWordDto>(this.ApiParameter.Body);

            // Reversal resolves IAllotBillAppService, not the allot-apply service, and passes the
            // bill together with the caller's SkipConfirm flag.
            var service = this.IocManager.Resolve<CoreModules.Application.Stocks.AllotBill.IAllotBillAppService>(new { Config = this.Config });
            var result = service.RedWord(req.Bill, req.SkipConfirm);
            return new ApiResponse(ApiCode.SUCCESS, "单据红冲调用成功！", result);
        }
    }
}
