/*
 * Routes API calls for cash expense bills to ICashExpenseBillAppService, picking the operation
 * from the lowercased method name: save, pass or redword. Each handler resolves the service with
 * the invoker's Config, converts the request body into a DTO, and wraps the service's
 * BillResultOutput in a success response. Save and pass mark the DTO as imported through the
 * interface and turn a non-positive BillNumberID into -1 before calling the service. A method name
 * that matches no case returns the ApiCode.NULL response built at the start.
 */
using Galbenia;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill;
using TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill.Dtos;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Api.Invoker.Bill
{
    public class CashExpenseBillInvoker : BillInvoker
    {
        /// <summary>
        /// Reports the bill type this invoker serves to the BillInvoker base.
        /// </summary>
        protected override BillType BillTypes()
        {
            return BillType.EXPENSE_CASH_VCHTYPE;
        }

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            // Stays the result for any method name not matched below.
            ApiResponse apiResponse = new ApiResponse(ApiCode.NULL);
            // Lowercasing makes matching case-insensitive, so "Save" and "SAVE" both reach
            // SaveBill.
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
            ICashExpenseBillAppService service = IocManager.Resolve<ICashExpenseBillAppService>(new { Config });
            CashExpenseBillInput Dto = this.ConvertEntity<CashExpenseBillInput>(ApiParameter.Body);
            // ImportType is always overwritten here, whatever the caller sent.
            Dto.ImportType = (int)ImportSourceEnum.接口调入;
            // Any id of zero or below, for example 0 or -5, becomes -1, so the service receives
            // one value for every non-positive id.
            if (Dto.BillNumberID <= 0)
            {
                Dto.BillNumberID = -1;
            }

            BillResultOutput result = service.Save(Dto);

            // The code is SUCCESS whenever Save returns; the bill's own outcome travels inside
            // result.
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", result);
        }

        private ApiResponse PassBill()
        {
            ICashExpenseBillAppService service = IocManager.Resolve<ICashExpenseBillAppService>(new { Config });
            CashExpenseBillInput Dto = this.ConvertEntity<CashExpenseBillInput>(ApiParameter.Body);
            // Same preparation as SaveBill, so a bill posted directly gets the same source and id
            // handling as one that is saved.
            Dto.ImportType = (int)ImportSourceEnum.接口调入;
            if (Dto.BillNumberID <= 0)
            {
                Dto.BillNumberID = -1;
            }
            BillResultOutput result = service.Pass(Dto);

            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", result);
        }

        private ApiResponse RedWord()
        {
            ICashExpenseBillAppService service = IocManager.Resolve<ICashExpenseBillAppService>(new { Config });
            BillAuditRedWordDto bar = this.ConvertEntity<BillAuditRedWordDto>(ApiParameter.Body);
            // Red-word takes only the bill and the SkipConfirm flag from the body; no ImportType
            // or id handling is applied on this path.
            BillResultOutput result = service.RedWord(bar.Bill, bar.SkipConfirm);

            return new ApiResponse(ApiCode.SUCCESS, "单据红冲调用成功！", result);
        }
    }
}
