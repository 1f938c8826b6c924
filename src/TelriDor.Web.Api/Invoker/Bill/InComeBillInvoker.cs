/*
 * Routes API calls for other-income bills to IInComeBillAppService by lowercased method name:
 * save, pass or redword. Save and pass convert the body into an InComeBillInput and set ImportType
 * to interface import only when the caller gives no positive value. They also turn a non-positive
 * BillNumberID into -1 before calling the service. Each service result is wrapped in a success
 * response, and unmatched names return ApiCode.NULL.
 */
using Galbenia;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.InComeBill;
using TelriDor.Web.CoreModules.Application.Expense.InComeBill.Dtos;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Api.Invoker.Bill
{
    public class InComeBillInvoker : BillInvoker
    {
        protected override BillType BillTypes()
        {
            return BillType.OTHER_INCOME_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            ApiResponse apiResponse = new ApiResponse(ApiCode.NULL);
            var apiMethod = ApiParameter.ApiMethod.Method.ToLower();
            switch (apiMethod)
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
            IInComeBillAppService service = IocManager.Resolve<IInComeBillAppService>(new { Config });
            InComeBillInput Dto = this.ConvertEntity<InComeBillInput>(ApiParameter.Body);
            // A caller-supplied positive ImportType is kept. For example, 3 stays 3, while 0 or -1
            // becomes interface import.
            if (Dto.ImportType <= 0)
            {
                Dto.ImportType = (int)ImportSourceEnum.接口调入;
            }
            // A non-positive id, for example 0, becomes -1 before the service sees it.
            if (Dto.BillNumberID <= 0)
            {
                Dto.BillNumberID = -1;
            }

            BillResultOutput result = service.Save(Dto);

            // SUCCESS only means the call returned; the bill's outcome is inside result.
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", result);
        }

        private ApiResponse PassBill()
        {
            IInComeBillAppService service = IocManager.Resolve<IInComeBillAppService>(new { Config });
            InComeBillInput Dto = this.ConvertEntity<InComeBillInput>(ApiParameter.Body);
            // Same defaulting as SaveBill, so saving and posting treat ImportType the same way.
            if (Dto.ImportType <= 0)
            {
                Dto.ImportType = (int)ImportSourceEnum.接口调入;
            }
            if (Dto.BillNumberID <= 0)
            {
                Dto.BillNumberID = -1;
            }

            BillResultOutput result = service.Pass(Dto);

            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", result);
        }

        private ApiResponse RedWord()
        {
            IInComeBillAppService service = IocManager.Resolve<IInComeBillAppService>(new { Config });
            BillAuditRedWordDto bar = this.ConvertEntity<BillAuditRedWordDto>(ApiParameter.Body);
            // Uses only Bill and SkipConfirm from the body; there is no ImportType or id handling
            // here.
            BillResultOutput result = service.RedWord(bar.Bill, bar.SkipConfirm);

            return new ApiResponse(ApiCode.SUCCESS, "单据红冲调用成功！", result);
        }
    }
}
