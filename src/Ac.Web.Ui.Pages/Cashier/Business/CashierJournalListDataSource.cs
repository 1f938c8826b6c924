/*
 * Paged data source for the cashier journal list; it passes the page's query parameters to
 * ICashierJournalListService and returns its rows as a DataTable.
 */
using Ac.IBusiness.Cashier.Business;
using Ac.Model.QueryParams.Cashier;
using Galbenia.Web.Script;
using System;
using System.Data;

namespace Ac.Web.Ui.Pages.Cashier.Business
{
    /// <summary>
    /// 出纳日记账列表: the journal rows the journal list service finds for the page's query.
    /// </summary>
    [Serializable]
    public class CashierJournalListDataSource : DbPagerDataSource<CashierJournalListQueryParams>
    {
        public CashierJournalListDataSource(CashierJournalListQueryParams par)
        {
            this.queryParams = par;
        }

        protected override DataTable DoQuery()
        {
            // Missing parameters or a missing journal query permission return an empty table, so
            // the grid shows no rows.
            if (queryParams == null || UserPermission.Limit_CashierJournal_Query == false)
            {
                return new DataTable();
            }

            return IocManager.Resolve<ICashierJournalListService>().GetList(queryParams).ToDataTable();
        }
    }
}
