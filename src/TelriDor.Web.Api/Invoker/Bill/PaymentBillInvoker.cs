/*
 * Handles API calls for payment vouchers by routing save, pass and red-word requests to
 * IPaymentBillAppService. Save and pass share the same preparation: the body becomes
 * PaymentBillInput, ImportType is set to 1000 and a non-positive bill number is normalised.
 * Red-word reads a BillAuditRedWordDto and forwards its Bill and SkipConfirm as they are. Every
 * handler resolves a fresh service with Config supplied as the config argument.
 */
using TelriDor.Web.Api.Dto;
using TelriDor.Web.CoreModules.Application.Arap.PaymentBill;
using TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Api.Invoker.Bill
{
    /// <summary>
    /// Exposes "save", "pass" and "redword" for payment vouchers (BillType.PAYMENT_VCHTYPE). Any other
    /// method name gets the ApiCode.NULL response.
    /// </summary>
    public class PaymentBillInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.PAYMENT_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {

            ApiResponse apiResponse = new ApiResponse(ApiCode.NULL);

            // The method name is lowercased before matching, so the casing clients use does not
            // matter. Unmatched names keep the ApiCode.NULL response created above.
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
            var service = IocManager.Resolve<IPaymentBillAppService>(new { config = Config });
            var input = ConvertEntity<PaymentBillInput>(ApiParameter.Body);
            input.ImportType = 1000;
            // Zero and negative ids collapse to -1. For example, an incoming 0 or -3 is sent as
            // -1, while 8 is kept.
            if (input.BillNumberId <=0)
            {
                input.BillNumberId =-1;
            }
            // Exceptions from Save are not caught here. A returned result always yields a SUCCESS
            // response, whatever it contains.
            var result = service.Save(input);

            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", result);
        }

        private ApiResponse PassBill()
        {
            var service = IocManager.Resolve<IPaymentBillAppService>(new { config = Config });
            var input = ConvertEntity<PaymentBillInput>(ApiParameter.Body);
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
            var service = IocManager.Resolve<IPaymentBillAppService>(new { config = Config });
            var input = ConvertEntity<BillAuditRedWordDto>(ApiParameter.Body);
            // This call gets no ImportType and no id normalisation. The DTO's fields reach the
            // service unchanged.
            var result = service.RedWord(input.Bill, input.SkipConfirm);
            return new ApiResponse(ApiCode.SUCCESS, "单据红冲调用成功！", result);

        }
    }
}
