using Ac.Model.Cashier;
using Ac.Model.QueryParams.Cashier;
using System.Collections.Generic;

namespace Ac.IBusiness.Cashier.Business
{
    /// <summary>
    /// 日记账
    /// </summary>
    public interface ICashierJournalListService
    {
        /// <summary>
        /// Returns cashier journal list rows for the given journal list query parameters.
        /// </summary>
        List<Model.Cashier.Report.CashierJournalLisDto> GetList(CashierJournalListQueryParams par);

    }
}
