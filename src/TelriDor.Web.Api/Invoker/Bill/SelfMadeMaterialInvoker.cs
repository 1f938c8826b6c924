/*
 * Handles save and pass for bills of BillType.SELFMADE_MATERIALBILL_VCHTYPE. This invoker has no
 * red-word operation. Both handlers convert the body to SelfMadeMaterialBillIndexDto, set
 * ImportType to 1000 and wrap the DTO in a DefaultBillObjectMapper tagged with that bill type.
 * Save goes to ISelfMadeBillManager.Save, while pass goes to IPassVchManager.SavePass. Neither
 * manager is resolved with a Config argument.
 */
using TelriDor.Web.Api.Dto;
using TelriDor.Web.CoreModules.Application.Arap;
using TelriDor.Web.Models;
using System;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial;
using TelriDor.Web.Manufacture.Core.Application;

namespace TelriDor.Web.Api.Invoker.Bill
{
    public class SelfMadeMaterialInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.SELFMADE_MATERIALBILL_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {

            ApiResponse apiResponse = new ApiResponse(ApiCode.NULL);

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

        private ApiResponse PassBill()
        {
           
            // Pass uses the generic IPassVchManager rather than ISelfMadeBillManager. The mapper
            // built below is what tells that manager which bill kind it is handling.
            var service = IocManager.Resolve<IPassVchManager>();

            var input = ConvertEntity<SelfMadeMaterialBillIndexDto>(ApiParameter.Body);

            input.ImportType = 1000;
            // The mapper pairs the DTO with BillType.SELFMADE_MATERIALBILL_VCHTYPE so the generic manager knows
            // which bill kind it is handling.
            var objectMapper = new DefaultBillObjectMapper<SelfMadeMaterialBillIndexDto>(input, BillType.SELFMADE_MATERIALBILL_VCHTYPE);
            // Unlike save, pass leaves BillNumberID and IfAudit as the client sent them.
            var result = service.SavePass(objectMapper);
            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", result);
        }

        private ApiResponse SaveBill()
        {
            var service = IocManager.Resolve<ISelfMadeBillManager>();

            var input = ConvertEntity<SelfMadeMaterialBillIndexDto>(ApiParameter.Body);

            input.ImportType = 1000;
            // The cast reads and writes BillNumberID through BillInputDto. Any value of zero or
            // below is stored as -1, so an incoming 0 becomes -1.
            if (((BillInputDto)input).BillNumberID <= 0)
            {
                ((BillInputDto)input).BillNumberID = -1;
            }
            // Save always sets IfAudit to 0, overriding whatever the client sent.
            input.IfAudit = 0;
            var objectMapper = new DefaultBillObjectMapper<SelfMadeMaterialBillIndexDto>(input, BillType.SELFMADE_MATERIALBILL_VCHTYPE);
            var result = service.Save(objectMapper);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", result);
        }
    }
}
