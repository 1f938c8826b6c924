/*
 * Contract for matching cashier journal entries against bank statement lines: load both sides,
 * match them automatically or by hand, and undo all matches or selected ones.
 */
using Ac.Model;
using Ac.Model.Cashier;
using Ac.Model.QueryParams.Cashier;
using Ac.Model.System.Manage.Finance;
using System.Collections.Generic;

namespace Ac.IBusiness.Cashier.Business
{
    /// <summary>
    /// 银行勾对查询
    /// </summary>
    public interface ICashierBankReconciliationListService
    {
        List<Model.Cashier.Report.CashierBankReconciliationItemJournaDto> GetJournaList(CashierBankReconciliationQueryParams par);
        List<Model.Cashier.Report.CashierBankReconciliationItemBankDto> GetBankList(CashierBankReconciliationQueryParams par);

        ObjResult<bool> AutoCheck(CashierBankReconciliationQueryParams par);
        /// <summary>
        /// Manual matching takes three id sets, ini ids, journal ids and bank ids, and CancelCheck
        /// takes the same three.
        /// </summary>
        ObjResult<bool> HandCheck(long[] iniIds, long[] journaIds, long[] bankIds);
        /// <summary>
        /// Takes the reconciliation item parameter type, not the bank reconciliation one used by
        /// the other calls.
        /// </summary>
        ObjResult<bool> CancelAllCheck(CashierAccountiTeconciliationItemQueryParams par);
        ObjResult<bool> CancelCheck(long[] iniIds, long[] journaIds, long[] bankIds);


    }
}
