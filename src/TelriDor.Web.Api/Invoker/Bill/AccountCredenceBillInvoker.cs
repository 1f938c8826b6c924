/*
 * Handles accounting voucher requests by sending the save and pass methods to the voucher
 * application service, which is resolved with this invoker's Config. Before the call, a missing
 * ImportType and BillNumberId are defaulted.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Api;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.CoreModules.Application.Expense.AccountCredenceBill;
using System;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using TelriDor.Web.CoreModules.Application.Expense.AccountCredenceBill.Dtos;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.Api.Invoker.Bill
{
    /// <summary>
    /// 会计凭证单据保存、过账接口
    /// </summary>
    public class AccountCredenceBillInvoker : BillInvoker
    {
        /// <summary>
        /// Tells the base bill invoker which bill type this invoker handles.
        /// </summary>
        protected override BillType BillTypes()
        {
            return BillType.ACCOUNT_CREDENCE_VCHTYPE;
        }

        /// <summary>
        /// Matches on the lowercased method name; any other name returns the ApiCode.NULL response.
        /// </summary>
        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            ApiResponse responseData = new ApiResponse(ApiCode.NULL);
            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "save":
                    responseData = SaveBill();     //保存单据
                    break;
                case "pass":
                    responseData = PassBill();     //过账单据
                    break;
            }
            return responseData;
        }

        private ApiResponse SaveBill()
        {
            IAccountCredenceBillAppService _service = IocManager.Resolve<IAccountCredenceBillAppService>(new { config = Config });
            AccountCredenceBillInput input = ConvertEntity<AccountCredenceBillInput>(ApiParameter.Body);
            // An ImportType of zero or less becomes 1000, and a BillNumberId of zero or less
            // becomes -1, before saving. The service output is returned as is under a SUCCESS
            // code.
            if (input.ImportType<=0) {input.ImportType = 1000;}
            if (input.BillNumberId <= 0) { input.BillNumberId = -1; }
            BillResultOutput output = _service.Save(input);
            return new ApiResponse(ApiCode.SUCCESS, "单据保存调用成功！", output);
        }

        private ApiResponse PassBill()
        {
            IAccountCredenceBillAppService _service = IocManager.Resolve<IAccountCredenceBillAppService>(new { config = Config });
            AccountCredenceBillInput input = ConvertEntity<AccountCredenceBillInput>(ApiParameter.Body);
            // Passing applies the same defaults as saving, so both calls build identical input
            // from the same body.
            if (input.ImportType <= 0) { input.ImportType = 1000; }
            if (input.BillNumberId <= 0) { input.BillNumberId = -1; }
            BillResultOutput output = _service.Pass(input);
            return new ApiResponse(ApiCode.SUCCESS, "单据过账调用成功！", output);
        }
    }
}
