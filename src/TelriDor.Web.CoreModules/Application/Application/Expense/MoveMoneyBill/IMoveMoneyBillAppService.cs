/*
 * Gives MoveMoneyBill callers two loads, each keyed by a bill number id alone with no bill type
 * argument: LoadBill, and LoadAllModifyBill, which also returns a single MoveMoneyBillOutput.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Application.Expense.MoveMoneyBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;

namespace TelriDor.Web.CoreModules.Application.Application.Expense.MoveMoneyBill
{
    /// <summary>
    /// Lists six base contracts, the most of any service in this set. It uses the non-generic
    /// IPassBillAppProvider and the plain ISaveBillAppProvider, plus auditing over
    /// MoveMoneyBillInput and a red-word contract.
    /// </summary>
    public interface IMoveMoneyBillAppService : IBillBaseAppService, ISaveBillAppProvider<MoveMoneyBillInput>, ILicenseIdentifier, IPassBillAppProvider, IBillAuditingAppService<MoveMoneyBillInput>, IBillRedWordBaseAppService
    {
        /// <summary>
        /// 加载银行往来账细目单
        /// </summary>
        /// <param name="billnumberid">单据内码</param>
        /// <returns></returns>
        MoveMoneyBillOutput LoadBill(long billnumberid);

        /// <summary>
        /// 加载铜币往来账细目单所有修改过的单据
        /// </summary>
        /// <param name="billNumberID">单据内码</param>
        /// <returns></returns>
        MoveMoneyBillOutput LoadAllModifyBill(long billNumberID);
    }
}
