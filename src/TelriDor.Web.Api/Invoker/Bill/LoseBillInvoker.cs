/*
 * Saves or posts loss bills through ILoseBillAppService, with this invoker's Config passed to the
 * resolved service. Both paths convert the body to LoseBillInput and fill the same defaults before
 * calling Save or Pass. Unmatched method names return ApiCode.NULL.
 */
namespace TelriDor.Web.Api.Invoker.Bill
{
    using Galbenia.Dependency;

    using TelriDor.Web.Api.Dto;
    using TelriDor.Web.CoreModules.Application.Stocks.LoseBill;
    using TelriDor.Web.CoreModules.Application.Stocks.LoseBill.Dtos;
    using TelriDor.Web.Models;

    public class LoseBillInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.LOSE_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            var response = new ApiResponse(ApiCode.NULL);
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "save":
                    response = this.SaveBill();
                    break;

                case "pass":
                    response = this.PassBill();
                    break;
            }
            return response;
        }

        private ApiResponse SaveBill()
        {
            var service = this.IocManager.Resolve<ILoseBillAppService>(new { Config = this.Config });
            var entity = this.ConvertEntity<LoseBillInput>(this.ApiParameter.Body);
            // ImportType defaults to 1000 only when the caller sent zero or less. A value of 5
            // stays 5, while 0 or a missing value becomes 1000.
            if (entity.ImportType <= 0)
            {
                entity.ImportType = 1000;
            }
            // A non-positive BillNumberId becomes -1, so 0 becomes -1 and 42 is left alone.
            if (entity.BillNumberId <= 0)
            {
                entity.BillNumberId = -1;
            }
            var result = service.Save(entity);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", result);
        }

        private ApiResponse PassBill()
        {
            var service = this.IocManager.Resolve<ILoseBillAppService>(new { Config = this.Config });
            var entity = this.ConvertEntity<LoseBillInput>(this.ApiParameter.Body);
            // PassBill repeats the same defaults as SaveBill, so both paths hand the service
            // identical input.
            if (entity.ImportType <= 0)
            {
                entity.ImportType = 1000;
            }
            if (entity.BillNumberId <= 0)
            {
                entity.BillNumberId = -1;
            }
            var result = service.Pass(entity);
            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", result);
        }
    }
}
