/*
 * Serves save, pass and red-word calls for bills of BillType.PREGATHER_VCHTYPE by forwarding them
 * to IPreSettleBillAppService. Each handler resolves the service with Config as the config
 * argument and converts the body. Save and pass use PreSettleBillInput, set ImportType to 1000 and
 * replace non-positive bill numbers with -1. Red-word uses BillAuditRedWordDto. Unrecognised
 * method names return ApiCode.NULL.
 */
using TelriDor.Web.Api.Dto;
using TelriDor.Web.CoreModules.Application.Arap.PreSettleBill;
using TelriDor.Web.CoreModules.Application.Arap.PreSettleBill.Dtos;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Api.Invoker.Bill
{
    public class PreSettleBillInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.PREGATHER_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {

            ApiResponse apiResponse = new ApiResponse(ApiCode.NULL);

            // Lowercasing makes the match case-insensitive. A null method name throws here.
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "save":
                    apiResponse = SaveBill();
                    break;
                case "pass":
                    apiResponse = PassBill();
                    break;
                case "redword":
                    apiResponse = RedWord();
                    break;
            }

            return apiResponse;
        }

        private ApiResponse SaveBill()
        {
            var service = IocManager.Resolve<IPreSettleBillAppService>(new { config = Config });
            var input = ConvertEntity<PreSettleBillInput>(ApiParameter.Body);
            input.ImportType = 1000;
            // Non-positive ids are normalised. For example, 0 becomes -1, while 21 stays 21.
            if (input.BillNumberId<=0)
            {
                input.BillNumberId = -1;
            }
            // A service exception propagates to the caller. Otherwise SUCCESS is returned along
            // with the service result.
            var result = service.Save(input);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", result);
        }

        private ApiResponse PassBill()
        {
            var service = IocManager.Resolve<IPreSettleBillAppService>(new { config = Config });
            var input = ConvertEntity<PreSettleBillInput>(ApiParameter.Body);
            input.ImportType = 1000;
            if (input.BillNumberId <= 0)
            {
                input.BillNumberId =-1;
            }
            var result = service.Pass(input);
            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", result);
        }

        private ApiResponse RedWord()
        {
            var service = IocManager.Resolve<IPreSettleBillAppService>(new { config = Config });
            var input = ConvertEntity<BillAuditRedWordDto>(ApiParameter.Body);
            // No ImportType or id normalisation applies to red-word. Bill and SkipConfirm are
            // passed straight through.
            var result = service.RedWord(input.Bill, input.SkipConfirm);

            return new ApiResponse(ApiCode.SUCCESS, "单据红冲调用成功！", result);

        }
    }
}
