/*
 * Routes outsourced task bill API calls by lowercased method name to one of three handlers. Each
 * handler turns the request body into a save DTO, sets ImportType to 1000, wraps the DTO in a
 * DefaultBillObjectMapper under the subcontract task bill type, and passes it to a manager
 * resolved from IocManager. "save" and "saveplanautotaskbill" go to ISelfMadeBillManager.Save,
 * while "pass" goes to IPassVchManager.SavePass. The plan path first builds its DTO through
 * IApiSubcontractTaskBill.GetPlanBill and stops when products or details are empty.
 */
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SubcontractTask;
using TelriDor.Web.Models;

namespace TelriDor.Web.Api.Invoker.Bill
{
    /// <summary>
    /// Handles the outsourced-task document API; every path maps the DTO under
    /// BillType.SUBCONTRACT_TASKBILL_VCHTYPE.
    /// </summary>
    public class SubcontractTaskBillInvoker : BillInvoker
    {
        /// <summary>
        /// Gives the BillInvoker base this invoker's bill type; the handlers below pass the same
        /// constant to their mappers themselves.
        /// </summary>
        protected override BillType BillTypes()
        {
            return BillType.SUBCONTRACT_TASKBILL_VCHTYPE;
        }

        #region --业务逻辑实现--

        /// <summary>
        /// 业务处理
        /// </summary>
        /// <param name="apiParameter"></param>
        /// <returns></returns>
        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            // Default response, returned unchanged when the method name matches none of the cases.
            var response = new ApiResponse(ApiCode.NULL);
            // Lowercasing makes matching case-insensitive, so "SavePlanAutoTaskBill" reaches the
            // saveplanautotaskbill case.
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "save":
                    response = SaveBill();
                    break;
                case "pass":
                    response = PassBill();
                    break;
                #region 外部接口企业业务调用

                case "saveplanautotaskbill"://生产计划自动生产外协任务单保存(物料需求安排企业业务)
                    response = SavePlanAutoTaskBill();
                    break;

                    #endregion
            }
            return response;
        }


        /// <summary>
        /// SavePass结构，按过账逻辑保存。返回单据处理结果。
        /// </summary>
        /// <returns></returns>
        private ApiResponse PassBill()
        {
            var passVchManager = IocManager.Resolve<IPassVchManager>();
            var input = ConvertEntity<SubcontractTaskOrderIndex_SaveDto>(ApiParameter.Body);
            // ImportType is forced to 1000 here, overwriting any value sent in the body; SaveBill
            // and SavePlanAutoTaskBill set the same value.
            input.ImportType = 1000;
            var mapper = new DefaultBillObjectMapper<SubcontractTaskOrderIndex_SaveDto>(input, BillType.SUBCONTRACT_TASKBILL_VCHTYPE);

            var result = passVchManager.SavePass<SubcontractTaskOrderIndex_SaveDto>(mapper);
            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", result);
        }


        /// <summary>
        /// 单据保存  通过Json转化成Dto对象  再交给单据模块处理
        /// </summary>
        /// <returns></returns>
        private ApiResponse SaveBill()
        {
            var selfMadeBillManager = IocManager.Resolve<ISelfMadeBillManager>();
            var input = ConvertEntity<SubcontractTaskOrderIndex_SaveDto>(ApiParameter.Body);
            input.ImportType = 1000;
            // Non-positive ids, including 0 from an absent field, become -1 before saving: 0 gives
            // -1, and 5 stays 5. PassBill skips this step.
            if (input.BillNumberID <= 0)
            {
                input.BillNumberID = -1;
            }
            var mapper = new DefaultBillObjectMapper<SubcontractTaskOrderIndex_SaveDto>(input, BillType.SUBCONTRACT_TASKBILL_VCHTYPE);
            var result = selfMadeBillManager.Save<SubcontractTaskOrderIndex_SaveDto>(mapper);

            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", result);
        }

        /// <summary>
        /// API 外部系统调用保存Web系统的生产计划来生成外协任务单
        /// </summary>
        /// <returns></returns>
        private ApiResponse SavePlanAutoTaskBill()
        {
            var apiSubcontractTaskBill = IocManager.Resolve<OtherParameterTask.SubcontractTaskBill.IApiSubcontractTaskBill>();
            var selfMadeBillManager = IocManager.Resolve<ISelfMadeBillManager>();
            var input = ConvertEntity<OtherParameterTask.SubcontractTaskBill.Dto.ApiSubcontractTaskInput>(ApiParameter.Body);
            var planBill = apiSubcontractTaskBill.GetPlanBill(input);
            // If either list is empty, the handler returns early without saving. The code is still
            // SUCCESS, so callers must read the message to see the failure.
            if (planBill.Products.Count == 0 || planBill.Details.Count == 0)
            {
                return new ApiResponse(ApiCode.SUCCESS, "单据保存调用失败！", @"产成品或明细数据错误，目前只能处理无工序的生产任务单，请检查数据！请求参数如下");
            }
            planBill.ImportType = 1000;
            if (planBill.BillNumberID <= 0)
            {
                planBill.BillNumberID = -1;
            }
            // From here the plan-built DTO follows the same mapper and Save path as SaveBill.
            var mapper = new DefaultBillObjectMapper<SubcontractTaskOrderIndex_SaveDto>(planBill, BillType.SUBCONTRACT_TASKBILL_VCHTYPE);
            var result = selfMadeBillManager.Save<SubcontractTaskOrderIndex_SaveDto>(mapper);

            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", result);
        }
        #endregion

    }
}
