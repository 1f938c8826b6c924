/*
 * Supplies the fail-detail grid of the purchase QC detail page. It runs the
 * Web_BuyQcFailDetailSearch stored procedure with the page's bill type and ids, then hands the
 * resulting table to the ReportMemoryDataSource base, which also receives the session connection
 * string and the page's skip-first-search flag.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.ReportModules.Buy.BuyQCBill
{
    [Serializable]
    public class BuyQCFailBillDetailQueryDataProvider : ReportMemoryDataSource<BuyQcbillDetailPageParam>
    {
        public BuyQCFailBillDetailQueryDataProvider(BuyQcbillDetailPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, queryParams.IsSkipFirstSearch)
        {
        }

        protected override System.Data.DataTable Query()
        {
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@BillType", queryParams.BillType);
            // ids is passed exactly as the page holds it, with no null-to-empty conversion, unlike
            // the string filters in the other providers.
            p.Add("@ids", queryParams.ids);

            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return context.QueryDataTable("Web_BuyQcFailDetailSearch", p, commandType: System.Data.CommandType.StoredProcedure);
            }
        }

        public override void SetQueryParams(BuyQcbillDetailPageParam argument)
        {
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Registers the four quantity columns as totals, then defers to the base overload with
            // the user's custom text-sum setting.
            items.Add("qty");
            items.Add("floatqty");
            items.Add("reachqty");
            items.Add("reachfloatqty");
            base.AddSummaryItems(items, false, true, UserConfigSetting.IsUseDefineTextSum);
        }

        public override string reportName()
        {
            return "108";
        }

        public override string GetReportType()
        {
            return "bill";
        }

        public override int GetType()
        {
            return 3;
        }
    }
}
