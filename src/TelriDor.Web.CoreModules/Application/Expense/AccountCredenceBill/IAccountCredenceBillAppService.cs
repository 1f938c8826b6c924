/*
 * Declares the account credence bill service. It inherits the base, save, pass and auditing
 * contracts over AccountCredenceBillInput and adds LoadBill by number ID.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Expense.AccountCredenceBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Expense.AccountCredenceBill
{
    public interface IAccountCredenceBillAppService :
        IBillBaseAppService,
        ISaveBillCoreAppProvider<AccountCredenceBillInput>,
        IPassBillCoreAppProvider<AccountCredenceBillInput>,
        IBillAuditingAppService<AccountCredenceBillInput>
    {
        AccountCredenceBillOutput LoadBill(long billNumberID);
    }
}
