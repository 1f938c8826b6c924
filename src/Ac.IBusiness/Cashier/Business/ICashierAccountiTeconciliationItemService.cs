/*
 * Contract for reconciling cashier journal entries against voucher items: fetch both sides, match
 * them automatically or by hand, and undo all matches or selected ones.
 */
using Ac.Model.Cashier;
using Ac.Model.QueryParams.Cashier;
using Ac.Model.System.Manage.Finance;
using System.Collections.Generic;

namespace Ac.IBusiness.Cashier.Business
{
    /// <summary>
    /// 出纳对账查询
    /// </summary>
    public interface ICashierAccountiTeconciliationItemService
    {
        /// <summary>
        /// Journal rows and voucher rows come from separate calls that share one parameter type.
        /// </summary>
        List<Model.Cashier.Report.CashierAccountiTeconciliationItemJournaDto> GetJournaList(CashierAccountiTeconciliationItemQueryParams par);
        List<Model.Cashier.Report.CashierAccountiTeconciliationItemVoucherDto> GetVoucherList(CashierAccountiTeconciliationItemQueryParams par);

        ObjResult<bool> AutoCheck(CashierAccountiTeconciliationItemQueryParams par);
        /// <summary>
        /// Takes journal ids and voucher item ids together; CancelCheck takes the same pair of
        /// arrays to undo a selection.
        /// </summary>
        ObjResult<bool> HandCheck(long[] journaIds, long[] voucherItemIds);
        ObjResult<bool> CancelAllCheck(CashierAccountiTeconciliationItemQueryParams par);
        ObjResult<bool> CancelCheck(long[] journaIds, long[] voucherItemIds);
    }
}
