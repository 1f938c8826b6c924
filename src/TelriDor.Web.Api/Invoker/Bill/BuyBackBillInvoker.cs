/*
 * Routes a buy-back bill API call to IBuyBackBillAppService by the lower-cased method name. Save
 * and pass both convert ApiParameter.Body into BuyBackBillInput, force ImportType to 1000 and map
 * a non-positive BillNumberID to -1 before calling the service. Red-word passes Bill and
 * SkipConfirm from a BillAuditRedWordDto instead. Each action resolves its own service instance
 * with Config, so no instance is shared between actions.
 */
namespace TelriDor.Web.Api.Invoker.Bill
{
    using System;
    using TelriDor.Web.Api.Dto;
    using TelriDor.Web.CoreModules.Application.Buy.BuyBackBill.Dtos;
    using TelriDor.Web.CoreModules.Application.Buy.BuyBackBill;
    using Models;
    public class BuyBackBillInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.BUYBACK_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            ApiResponse apiResponse = new ApiResponse(ApiCode.NULL);
            // Names other than save, pass and redword fall to default and return the ApiCode.NULL
            // response.
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "save":
                    apiResponse = this.SaveBill();
                    break;
                case "pass":
                    apiResponse = this.PassBill();
                    break;
                case "redword":
                    apiResponse = this.RedWord();
                    break;
                default:
                    break;
            }
            return apiResponse;
        }

        ApiResponse SaveBill()
        {
            var m_BillApp = IocManager.Resolve<IBuyBackBillAppService>(new { config = Config });
            BuyBackBillInput input = ConvertEntity<BuyBackBillInput>(ApiParameter.Body);
            input.ImportType = 1000;
            // The property here is spelled BillNumberID. A value of zero or below, such as 0, is
            // sent as -1, and a positive id is kept.
            if (input.BillNumberID <= 0)
            {
                input.BillNumberID = -1;
            }
            var result = m_BillApp.Save(input);
            // SUCCESS is returned whatever Save reports; an exception from the service is not
            // caught here.
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", result);
        }

        ApiResponse PassBill()
        {
            var m_BillApp = IocManager.Resolve<IBuyBackBillAppService>(new { config = Config });
            BuyBackBillInput input = ConvertEntity<BuyBackBillInput>(ApiParameter.Body);
            input.ImportType = 1000;
            if (input.BillNumberID <= 0)
            {
                input.BillNumberID = -1;
            }
            var result = m_BillApp.Pass(input);
            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", result);
        }
        ApiResponse RedWord()
        {
            var m_BillApp = IocManager.Resolve<IBuyBackBillAppService>(new { config = Config });
            BillAuditRedWordDto input = ConvertEntity<BillAuditRedWordDto>(ApiParameter.Body);
            var result = m_BillApp.RedWord(input.Bill, input.SkipConfirm);
            return new ApiResponse(ApiCode.SUCCESS, "单据红冲调用成功！", result);
        }
    }
}
