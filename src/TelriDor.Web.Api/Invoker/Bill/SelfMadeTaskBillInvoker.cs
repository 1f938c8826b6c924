/*
 * Handles API requests for BillType.SELFMADE_TASKBILL_VCHTYPE bills through three routes chosen by
 * the lower-cased method name. The "save" and "pass" routes take a SelfMadeTaskOrderIndex_SaveDto
 * straight from the request body. The "saveplanautotaskbill" route takes an ApiSelfMadeTaskInput
 * and has IApiSelfMadeTaskBill.GetPlanBill build the task DTO, then saves that DTO. Each of the
 * three handlers wraps the DTO in a DefaultBillObjectMapper with the task bill type. Saving goes
 * through ISelfMadeBillManager.Save, and posting goes through IPassVchManager.SavePass.
 */
using Galbenia;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.OtherParameterTask.SelfMadeTaskBill;
using TelriDor.Web.Api.OtherParameterTask.SelfMadeTaskBill.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask;
using TelriDor.Web.Models;
using System.Data.Common;

namespace TelriDor.Web.Api.Invoker.Bill
{
    /// <summary>
    /// 自制任务 类型单据保存
    /// </summary>
    public class SelfMadeTaskBillInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.SELFMADE_TASKBILL_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            // A method name matching none of the three cases returns this ApiCode.NULL response.
            var apiResponse = new ApiResponse(ApiCode.NULL);
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "save":
                    apiResponse = SaveBill();
                    break;
                case "pass":
                    apiResponse = PassBill();
                    break;
                // The comparison is against the lower-cased name, so SavePlanAutoTaskBill in any
                // casing lands here.
                case "saveplanautotaskbill":
                    //自动保存任务单接口
                    apiResponse = SavePlanAutoTaskBill();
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
            var input = ConvertEntity<SelfMadeTaskOrderIndex_SaveDto>(this.ApiParameter.Body);
            // ImportType is forced to 1000, but BillNumberID is not normalized on the posting
            // path.
            input.ImportType = 1000;
            var objectMapper = new DefaultBillObjectMapper<SelfMadeTaskOrderIndex_SaveDto>(input, Models.BillType.SELFMADE_TASKBILL_VCHTYPE);

            var outPut = VchApp.SavePass(objectMapper);
            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", outPut);
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        private ApiResponse SaveBill()
        {
            ISelfMadeBillManager selfMadeBillManager = IocManager.Resolve<ISelfMadeBillManager>();
            var input = ConvertEntity<SelfMadeTaskOrderIndex_SaveDto>(this.ApiParameter.Body);
            input.ImportType = 1000;
            // A non-positive BillNumberID becomes -1 before saving; a positive ID is kept.
            if (input.BillNumberID <= 0)
                input.BillNumberID = -1;
            var objectMapper = new DefaultBillObjectMapper<SelfMadeTaskOrderIndex_SaveDto>(input, Models.BillType.SELFMADE_TASKBILL_VCHTYPE);
            var outPut = selfMadeBillManager.Save(objectMapper);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", outPut);
        }

        private ApiResponse SavePlanAutoTaskBill()
        {
            IApiSelfMadeTaskBill apiSelfMadeTaskBill = IocManager.Resolve<IApiSelfMadeTaskBill>();
            ISelfMadeBillManager selfMadeBillManager = IocManager.Resolve<ISelfMadeBillManager>();
            var input = ConvertEntity<ApiSelfMadeTaskInput>(this.ApiParameter.Body);
            // GetPlanBill builds a SelfMadeTaskOrderIndex_SaveDto from the request input. Its
            // Products and Details lists are checked before anything is saved.
            var model = apiSelfMadeTaskBill.GetPlanBill(input);
            // If either list is empty, nothing is saved. The early return still carries
            // ApiCode.SUCCESS, so only its message and data strings tell it apart from a saved
            // bill.
            if (model.Products.Count == 0 || model.Details.Count == 0)
            {
                //生产产成品或明细不存在 直接返回
                return new ApiResponse(ApiCode.SUCCESS, "单据保存调用失败！", "产成品或明细数据错误，目前只能处理无工序的生产任务单，请检查数据！请求参数如下");
            }

            // The same defaults as SaveBill are applied, but to the generated model, and only
            // after the check has passed.
            model.ImportType = 1000;
            if (model.BillNumberID <= 0)
                model.BillNumberID = -1;

            // From here on, the flow is identical to SaveBill: same mapper bill type and same
            // manager.
            var objectMapper = new DefaultBillObjectMapper<SelfMadeTaskOrderIndex_SaveDto>(model, Models.BillType.SELFMADE_TASKBILL_VCHTYPE);
            var outPut = selfMadeBillManager.Save(objectMapper);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", outPut);
        }
    }
}
