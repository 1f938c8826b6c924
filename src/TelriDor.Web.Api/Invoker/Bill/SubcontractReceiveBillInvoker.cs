/*
 * Handles API requests for BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE bills through three routes
 * chosen by the lower-cased method name. The "save" and "pass" routes deserialize a
 * SubcontractReceiveBillIndex_SaveDto directly from the body. The "savepackreceivebill" route
 * takes an ApiSubcontractReceiveBillInput, has IApiSubcontractReceiveBill.GetTaskBill build the
 * receive DTO, and saves that DTO. Each of the three handlers wraps the DTO in a
 * DefaultBillObjectMapper with the receive bill type. Saving goes through
 * ISelfMadeBillManager.Save, and posting goes through IPassVchManager.SavePass.
 */
using Galbenia;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.OtherParameterTask.SelfMadeTaskBill;
using TelriDor.Web.Api.OtherParameterTask.SelfMadeTaskBill.Dto;
using TelriDor.Web.Api.OtherParameterTask.SubcontractReceiveBill;
using TelriDor.Web.Api.OtherParameterTask.SubcontractReceiveBill.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using TelriDor.Web.Models;
using System.Data.Common;

namespace TelriDor.Web.Api.Invoker.Bill
{
    /// <summary>
    /// 委外收货单 类型单据保存
    /// </summary>
    public class SubcontractReceiveBillInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE;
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
                // Reached by SavePackReceiveBill in any casing, because Execute lower-cases the
                // name first.
                case "savepackreceivebill":
                    //自动接收委外包收货产品
                    apiResponse = SavePackReceiveBill();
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
            var input = ConvertEntity<SubcontractReceiveBillIndex_SaveDto>(this.ApiParameter.Body);
            // ImportType is forced to 1000, but BillNumberID is passed on as sent when posting.
            input.ImportType = 1000;
            var objectMapper = new DefaultBillObjectMapper<SubcontractReceiveBillIndex_SaveDto>(input, Models.BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE);

            var outPut = VchApp.SavePass(objectMapper);
            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", outPut);
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        private ApiResponse SaveBill()
        {
            ISelfMadeBillManager selfMadeBillManager = IocManager.Resolve<ISelfMadeBillManager>();
            var input = ConvertEntity<SubcontractReceiveBillIndex_SaveDto>(this.ApiParameter.Body);
            input.ImportType = 1000;
            // A non-positive BillNumberID becomes -1 before saving; a positive ID is kept.
            if (input.BillNumberID <= 0)
                input.BillNumberID = -1;
            var objectMapper = new DefaultBillObjectMapper<SubcontractReceiveBillIndex_SaveDto>(input, Models.BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE);
            var outPut = selfMadeBillManager.Save(objectMapper);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", outPut);
        }

        private ApiResponse SavePackReceiveBill()
        {
            // The variable is named apiSelfMadeTaskBill, but it holds the
            // IApiSubcontractReceiveBill service.
            IApiSubcontractReceiveBill apiSelfMadeTaskBill = IocManager.Resolve<IApiSubcontractReceiveBill>();
            ISelfMadeBillManager selfMadeBillManager = IocManager.Resolve<ISelfMadeBillManager>();
            var input = ConvertEntity<ApiSubcontractReceiveBillInput>(this.ApiParameter.Body);
            // GetTaskBill builds a SubcontractReceiveBillIndex_SaveDto from the input. Its
            // Products and Details lists are checked before saving.
            var model = apiSelfMadeTaskBill.GetTaskBill(input);
            // If either list is empty, nothing is saved. The response still carries
            // ApiCode.SUCCESS, and only its message and data strings show that the save did not
            // happen.
            if (model.Products.Count == 0 || model.Details.Count == 0)
            {
                //生产产成品或明细不存在 直接返回
                return new ApiResponse(ApiCode.SUCCESS, "单据保存调用失败！", "产成品或明细数据错误，请检查数据！请求参数如下");
            }

            // The defaults are applied to the generated model after the check, mirroring SaveBill.
            model.ImportType = 1000;
            if (model.BillNumberID <= 0)
                model.BillNumberID = -1;

            // The model then follows the same mapper and manager path as SaveBill, with the
            // receive bill type.
            var objectMapper = new DefaultBillObjectMapper<SubcontractReceiveBillIndex_SaveDto>(model, Models.BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE);
            var outPut = selfMadeBillManager.Save(objectMapper);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", outPut);
        }
    }
}
