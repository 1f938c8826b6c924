/*
 * Handles API requests for BillType.SUBCONTRACT_PLAYBILL_VCHTYPE bills. Execute sends the
 * lower-cased "save" to SaveBill and "pass" to PassBill. Each handler deserializes the body into a
 * SubcontractPlanOrderIndexDto, forces ImportType to 1000 and wraps the DTO in a
 * DefaultBillObjectMapper tagged with that bill type. Saving uses ISelfMadeBillManager, the same
 * manager the self-made invokers use, and posting uses IPassVchManager.SavePass.
 */
using Galbenia;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SubcontractPlan;
using TelriDor.Web.Models;
using TelriDor.Repository;

namespace TelriDor.Web.Api.Invoker.Bill
{
    /// <summary>
    /// 委外计划单 类型单据保存
    /// </summary>
    public class SubcontractPlanBillInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.SUBCONTRACT_PLAYBILL_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            // Any other method name returns this ApiCode.NULL response.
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
            var input = ConvertEntity<SubcontractPlanOrderIndexDto>(this.ApiParameter.Body);
            // BillNumberID is left as sent here; only SaveBill turns non-positive values into -1.
            input.ImportType = 1000;
            var objectMapper = new DefaultBillObjectMapper<SubcontractPlanOrderIndexDto>(input, Models.BillType.SUBCONTRACT_PLAYBILL_VCHTYPE);

            var outPut = VchApp.SavePass(objectMapper);
            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", outPut);
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        private ApiResponse SaveBill()
        {
            ISelfMadeBillManager selfMadeBillManager = IocManager.Resolve<ISelfMadeBillManager>();
            var input = ConvertEntity<SubcontractPlanOrderIndexDto>(this.ApiParameter.Body);
            // ImportType is overwritten with 1000 whatever the caller sent.
            input.ImportType = 1000;
            // Non-positive IDs, for example 0, are sent as -1; positive IDs are kept.
            if (input.BillNumberID <= 0)
                input.BillNumberID = -1;
            var objectMapper = new DefaultBillObjectMapper<SubcontractPlanOrderIndexDto>(input, Models.BillType.SUBCONTRACT_PLAYBILL_VCHTYPE);
            var outPut = selfMadeBillManager.Save(objectMapper);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", outPut);
        }
    }
}
