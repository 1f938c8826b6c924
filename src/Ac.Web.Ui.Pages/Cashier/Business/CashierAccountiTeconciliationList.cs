/*
 * Serves a reconciliation summary page. Initialize publishes the query scheme, a currency list
 * with an added combined entry, permission flags and a grid source created with no parameters. The
 * data source returns rows only when parameters with a start date exist and the user holds the
 * query permission. It then defaults Sid and calls the list service. AddSummaryItems names the
 * twelve columns the grid totals.
 */
using System;
using System.Linq;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Ac.IBusiness.Cashier.Business;
using Ac.Model;
using Ac.Web.Core;
using Ac.Model.Cashier.Report;
using Ac.Model.QueryParams.Cashier;
using System.Data;
using Ac.Model.Enum.Report;

namespace Ac.Web.Ui.Pages.Cashier.Business
{
    /// <summary>
    /// 出纳核对总账
    /// </summary>
    public class CashierAccountiTeconciliationList : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            Context.SetQuerySchemeDataSource(QuerySchemeType.CashierAccountiTeconciliationList);

            //币别
            var currencys = new Ac.Web.Core.Selecter.BaseInfoQueryService().GetCurrencylist().OrderBy(p => p.cid).ToList();
            // Insert at index 1 places the extra cid 9999 entry right after the lowest-cid
            // currency. For example, cids 1, 2, 3 become 1, 9999, 2, 3. The list needs at least
            // one currency, because Insert(1) on an empty List throws ArgumentOutOfRangeException.
            currencys.Insert(1, new Models.Ac_Bas_Currency_Dto() { cid = 9999, fullname = "综合本位币" });
            Context["currencySource"] = currencys;

            Context["Limit_CashierAccountiTeconciliation_Update"] = UserPermission.Limit_CashierAccountiTeconciliation_Update;
            Context["Limit_CashierAccountiTeconciliation_Print"] = UserPermission.Limit_CashierAccountiTeconciliation_Print;
            Context["Limit_CashierAccountiTeconciliation_Export"] = UserPermission.Limit_CashierAccountiTeconciliation_Export;
            
            // Created with null, so DoQuery returns an empty table until the client supplies
            // parameters.
            Context["GridDataSource"] = new CashierAccountiTeconciliationListDataSource(null);
        }
    }
    [Serializable]
    public class CashierAccountiTeconciliationListDataSource : DbPagerDataSource<CashierAccountiTeconciliationListQueryParams>
    {
        public CashierAccountiTeconciliationListDataSource(CashierAccountiTeconciliationListQueryParams par)
        {
            queryParams = par;
        }
        protected override DataTable DoQuery()
        {
            // Unlike the detail-page sources, this guard also checks the query permission, so a
            // user without it gets an empty grid instead of an error.
            if (queryParams == null || queryParams.DateStart == DateTime.MinValue || !UserPermission.Limit_CashierAccountiTeconciliation_Query)
            {
                return new DataTable();
            }
            // A Sid of 0 is treated as unset and replaced with 2; any nonzero value passes
            // through. The change is written back into queryParams, so later queries see 2.
            queryParams.Sid = queryParams.Sid == 0 ? 2 : queryParams.Sid;
            var list = IocManager.Resolve<ICashierAccountiTeconciliationListService>().GetList(queryParams);
            return list.ToDataTable();
        }
        //汇总
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Four groups of three summed columns, for Ini, J, D and End, each with cashier,
            // voucher and difference totals.
            items.Add("CashierTotalIni");
            items.Add("VoucherTotalIni");
            items.Add("DifferenceTotalIni");

            items.Add("CashierTotalJ");
            items.Add("VoucherTotalJ");
            items.Add("DifferenceTotalJ");

            items.Add("CashierTotalD");
            items.Add("VoucherTotalD");
            items.Add("DifferenceTotalD");

            items.Add("CashierTotalEnd");
            items.Add("VoucherTotalEnd");
            items.Add("DifferenceTotalEnd");
        }
    }
}
