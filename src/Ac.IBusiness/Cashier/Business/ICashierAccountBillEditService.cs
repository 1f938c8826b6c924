/*
 * Contract for bank statement bills: delete by id array, and run CashierJournalUsing with the same
 * parameters the bill list query takes.
 */
using Ac.Model;
using Ac.Model.QueryParams.Cashier;
using Ac.Model.System.Manage.Finance;

namespace Ac.IBusiness.Cashier.Business
{
    /// <summary>
    /// 单据编辑
    /// </summary>
    public interface ICashierAccountBillEditService
    {
        ObjResult<bool> Delete(long[] id);

        ObjResult<bool> CashierJournalUsing(CashierAccountBillListQueryParams par);



    }
}
