/*
 * Handles API requests for BillType.SELFMADE_PLAYBILL_VCHTYPE bills. Execute sends the lower-cased
 * method name "save" to SaveBill and "pass" to PassBill. Both handlers deserialize the body into a
 * SelfMadePlanOrderIndexDto, set ImportType to 1000 and wrap the DTO in a DefaultBillObjectMapper
 * tagged with the same bill type. SaveBill passes it to ISelfMadeBillManager.Save, and PassBill
 * passes it to IPassVchManager.SavePass.
 */
using Galbenia;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadePlan;
using TelriDor.Web.Models;
using TelriDor.Repository;
using TelriDor.Web.Manufacture.Core;
using Galbenia.Dependency;

namespace TelriDor.Web.Api.Invoker.Bill
{
    /// <summary>
    /// 自制计划单 类型单据保存
    /// </summary>
    public class SelfMadePlanBillInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.SELFMADE_PLAYBILL_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            // Any other method name leaves this ApiCode.NULL response as the result.
            var apiResponse = new ApiResponse(ApiCode.NULL);
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "save":
                    apiResponse = SaveBill();
                    break;
                case "pass":
                    apiResponse = PassBill();
                    break;
            }

            return apiResponse;
        }
        /// <summary>
        /// 过账单据
        /// </summary>
        private ApiResponse PassBill()
        {
            // 过账接口
            IPassVchManager VchApp = IocManager.Resolve<IPassVchManager>();
            var input = ConvertEntity<SelfMadePlanOrderIndexDto>(this.ApiParameter.Body);
            // On this path BillNumberID is passed on exactly as sent; only SaveBill replaces
            // non-positive values.
            input.ImportType = 1000;
            // The mapper pairs the DTO with the same bill type that BillTypes returns.
            var objectMapper = new DefaultBillObjectMapper<SelfMadePlanOrderIndexDto>(input, Models.BillType.SELFMADE_PLAYBILL_VCHTYPE);

            var outPut = VchApp.SavePass(objectMapper);
            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", outPut);
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        private ApiResponse SaveBill()
        {
            ISelfMadeBillManager selfMadeBillManager = IocManager.Resolve<ISelfMadeBillManager>();
            var input = ConvertEntity<SelfMadePlanOrderIndexDto>(this.ApiParameter.Body);
            // ImportType is always overwritten here, even when the caller sent one, unlike
            // OverFlowBillInvoker, which keeps positive values.
            input.ImportType = 1000;
            // A non-positive BillNumberID becomes -1; a positive ID passes through unchanged.
            if (input.BillNumberID <= 0)
                input.BillNumberID = -1;
            var objectMapper = new DefaultBillObjectMapper<SelfMadePlanOrderIndexDto>(input, Models.BillType.SELFMADE_PLAYBILL_VCHTYPE);
            var outPut = selfMadeBillManager.Save(objectMapper);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", outPut);
        }
    }
}
