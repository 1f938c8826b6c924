/*
 * Contract that queries bank statement bill rows with the same parameters that CashierJournalUsing
 * takes in the edit contract.
 */
using Ac.Model.Cashier;
using Ac.Model.QueryParams.Cashier;
using System.Collections.Generic;

namespace Ac.IBusiness.Cashier.Business
{
    /// <summary>
    /// 银行对账单
    /// </summary>
    public interface ICashierAccountBillListQueryService
    {
        List<Model.Cashier.Report.CashierAccountBillListDto> GetList(CashierAccountBillListQueryParams par);
    }
}
