/*
 * Declares the expense bill service. It inherits base, save, pass and auditing over
 * ExpenseBillInput, and adds LoadBill, red-word with an optional skip-confirm flag, and
 * LoadAllModifyBill.
 */
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Expense.ExpenseBill
{
    public interface IExpenseBillAppService :
        IBillBaseAppService,
        ISaveBillCoreAppProvider<ExpenseBillInput>,
        IPassBillCoreAppProvider<ExpenseBillInput>,
        IBillAuditingAppService<ExpenseBillInput>
    {
        /// <summary>
        /// Returns the same ExpenseBillOutput type that LoadAllModifyBill returns.
        /// </summary>
        ExpenseBillOutput LoadBill(long billnumberid);

        /// <summary>
        /// 红冲
        /// </summary>
        /// <param name="redWordParamsInput"></param>
        /// <param name="skipconfirm"></param>
        /// <returns></returns>
        BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false);

        /// <summary>
        /// 批量修改单据加载
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        ExpenseBillOutput LoadAllModifyBill(long billNumberID);
    }
}
