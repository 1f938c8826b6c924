/*
 * Accepts self-made material-back bills on two methods: "save" stores the bill through
 * ISelfMadeBillManager and "pass" posts it through IPassVchManager. Both handlers convert the body
 * into SelfMadeMaterialBackBillIndexDto, stamp ImportType 1000 and wrap the DTO in
 * DefaultBillObjectMapper with SELFMADE_MATERIALBACKBILL_VCHTYPE before the manager call. Neither
 * handler catches exceptions.
 */
using Galbenia.Dependency;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Api.Invoker.V10.Bill
{
    public class SelfMadeMaterialBackInvoker : Api.Invoker.Bill.BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE;
        }



        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            ApiResponse response = new ApiResponse(ApiCode.NULL);
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "save":
                    response = this.SaveBill();
                    break;
                case "pass":
                    response = this.PassBill();
                    break;
                default:
                    break;
            }
            return response;
        }
        private ApiResponse PassBill()
        {
            var service = IocManager.Resolve<IPassVchManager>();
            // Unlike SaveBill, the pass path leaves BillNumberID and IfAudit as they arrive in the
            // body.
            SelfMadeMaterialBackBillIndexDto input = this.ConvertEntity<SelfMadeMaterialBackBillIndexDto>(ApiParameter.Body);
            input.ImportType = 1000;

            // The mapper is given the bill type constant directly rather than taking it from
            // BillTypes.
            var model = new DefaultBillObjectMapper<SelfMadeMaterialBackBillIndexDto>(input, BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE);
            var result = service.SavePass(model);

            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", result);
        }
        private ApiResponse SaveBill()
        {
            var service = IocManager.Resolve<ISelfMadeBillManager>();
            SelfMadeMaterialBackBillIndexDto input = this.ConvertEntity<SelfMadeMaterialBackBillIndexDto>(ApiParameter.Body);
            input.ImportType = 1000;

            // Non-positive ids such as 0 become -1 before saving, and positive ids are kept.
            if (input.BillNumberID <= 0)
            {
                input.BillNumberID = -1;
            }
            // IfAudit is forced to 0 on every API save, overriding any value in the body.
            input.IfAudit = 0;
            var model = new DefaultBillObjectMapper<SelfMadeMaterialBackBillIndexDto>(input, BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE);
            var result = service.Save(model);

            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", result);
        }

    }
}
