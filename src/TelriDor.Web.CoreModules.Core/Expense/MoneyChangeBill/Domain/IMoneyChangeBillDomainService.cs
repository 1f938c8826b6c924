/*
 * Declares Save and Pass for a MoneyChangeBillEntity, each returning a BillHandleResult; nothing
 * is loaded.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Expense.MoneyChangeBill.Domain
{
    public interface IMoneyChangeBillDomainService
    {
        BillHandleResult Save(MoneyChangeBillEntity entity);

        BillHandleResult Pass(MoneyChangeBillEntity entity);
    }
}
