/*
 * Builds the bank balance reconciliation report page and the data source behind its grid.
 * Initialize publishes the currency choices, the query, print and export permission flags and an
 * empty grid source to the page context. The grid later runs BankBalanceTablelDataSource with the
 * user's parameters to fetch rows from the resolved service, and the five summary columns are
 * totalled.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using Ac.Model.Cashier.Report;
using Ac.Model.Enum;
using Ac.Web.Core;
using Ac.Model.QueryParams.Cashier;
using Ac.Core;
using Galbenia.Web.Script;
using Ac.IBusiness.Cashier.Report;
using Ac.Business.Core.Extension;

namespace Ac.Web.Ui.Pages.Cashier.Report
{
    /// <summary>
    ///银行存款余额调节表
    /// </summary>
    public class BankBalanceTablel : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetQuerySchemeDataSource(this.GetType().Name);
            var baseInfoQueryService = new Ac.Web.Core.Selecter.BaseInfoQueryService();


            // The currencies are sorted by cid and a combined entry with cid 9999 goes in at index
            // 1, right after the lowest-cid currency; Insert(1, ...) needs at least one currency,
            // since index 1 is out of range on an empty list.
            var currencySource = baseInfoQueryService.GetCurrencylist().OrderBy(p => p.cid).ToList();
            currencySource.Insert(1, new Models.Ac_Bas_Currency_Dto()
            {
                cid = 9999,
                fullname = "综合本位币"
            });
            Context["currencySource"] = currencySource;
            Context["Limit_BankBalanceTablel_Query"] = UserPermission.Limit_BankBalanceTablel_Query;
            Context["Limit_BankBalanceTablel_Print"] = UserPermission.Limit_BankBalanceTablel_Print;
            Context["Limit_BankBalanceTablel_Export"] = UserPermission.Limit_BankBalanceTablel_Export;


            // Null parameters make DoQuery return an empty table, so the first render shows an
            // empty grid until the user queries.
            Context["GridDataSource"] = new BankBalanceTablelDataSource(null);
        }
    }
    [Serializable]
    public class BankBalanceTablelDataSource : DbPagerDataSource<BankBalanceTablelQueryParams>
    {
        public BankBalanceTablelDataSource(BankBalanceTablelQueryParams par)
        {
            queryParams = par;
        }

        protected override DataTable DoQuery()
        {
            // A DateStart of DateTime.MinValue means no start date was bound, and the query is
            // skipped rather than run unbounded.
            if (queryParams == null || queryParams.DateStart == DateTime.MinValue)
            {
                return new DataTable();
            }

            if (!UserPermission.Limit_BankBalanceTablel_Query)
            {
                return new DataTable();
            }
            // A Sid of 0 means the client sent none, so the logged-in user's Sid is used; any
            // nonzero Sid is kept as sent.
            queryParams.Sid = queryParams.Sid == 0 ? LoginUserInfo.Sid : queryParams.Sid;
            var data = IocManager.Resolve<IBankBalanceTablelService>().GetList(queryParams);
            return data.ToDataTable();

        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // These names must match columns of the service's rows for the footer totals to be
            // filled.
            items.Add("BookTotal");
            items.Add("BookTotalAdjust");
            items.Add("BankTotal");
            items.Add("BankTotalAdjust");
            items.Add("DifferenceTotal");
        }
    }
}
