/*
 * Paged data source that lists vouchers a cashier journal can take over, using
 * ICashierJournalUsingVoucherService with the page's query parameters.
 */
using Ac.IBusiness.Cashier.Business;
using Ac.Model.QueryParams.Cashier;
using Galbenia.Web.Script;
using System;
using System.Data;

namespace Ac.Web.Ui.Pages.Cashier.Business
{
    /// <summary>
    /// 出纳日记账引用凭证: the voucher rows the journal may take over, for the page's query.
    /// </summary>
    [Serializable]
    public class CashierJournalUsingVoucherDataSource : DbPagerDataSource<CashierJournalUsingVoucherQueryParams>
    {
        public CashierJournalUsingVoucherDataSource(CashierJournalUsingVoucherQueryParams par)
        {
            this.queryParams = par;
        }

        protected override DataTable DoQuery()
        {
            // Only null parameters short-circuit to an empty table; this source checks no
            // permission of its own.
            if (queryParams == null)
            {
                return new DataTable();
            }

            return IocManager.Resolve<ICashierJournalUsingVoucherService>().GetList(queryParams).ToDataTable();
        }
    }
}
