/*
 * Declares the cash expense bill service. It inherits base, save, pass and auditing over
 * CashExpenseBillInput and adds LoadBill, red-word and a batch-modify load.
 */
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill
{
    public interface ICashExpenseBillAppService :
        IBillBaseAppService,
        ISaveBillCoreAppProvider<CashExpenseBillInput>,
        IPassBillCoreAppProvider<CashExpenseBillInput>,
        IBillAuditingAppService<CashExpenseBillInput>
    {
        CashExpenseBillOutput LoadBill(long billnumberId);

        /// <summary>
        /// 红冲
        /// </summary>
        /// <param name="redWordParamsInput"></param>
        /// <param name="skipconfirm"></param>
        /// <returns></returns>
        BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false);

        /// <summary>
        /// Returns the same CashExpenseBillOutput type as LoadBill and takes the same kind of
        /// number ID.
        /// </summary>
        CashExpenseBillOutput LoadAllModifyBill(long billNumberID);
    }
}
