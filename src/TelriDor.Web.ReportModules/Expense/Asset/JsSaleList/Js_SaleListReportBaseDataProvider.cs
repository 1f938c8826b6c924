/*
 * Loads the bill rows for the list page from Web_AtypeBillDetailQuery and adds a running balance
 * to each row. Query sends the held filters and passes the result through FormatData, which walks
 * the rows in the order returned. SetQueryParams copies the new dates and ordering and clears
 * IsIniFlag. reportName picks the title from the type value.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Expense.Asset.JsSaleList
{
    [Serializable]
    public class Js_SaleListReportBaseDataProvider : ReportMemoryDataSource<Js_SaleListReportBasePageParam>
    {
        public Js_SaleListReportBaseDataProvider(Js_SaleListReportBasePageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {

        }

        protected override System.Data.DataTable Query()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var IsIniFlag = queryParams.IsIniFlag;
                var param = new SqlDbParameters();
                param.Add("@OperatorId", queryParams.OperatorId);
                param.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
                param.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
                param.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
                param.Add("@SID", queryParams.SID.AsEmptyIfNull());
                param.Add("@AID", queryParams.AID);
                DataTable table = dbContext.QueryDataTable("Web_AtypeBillDetailQuery", param,
                    commandType: System.Data.CommandType.StoredProcedure);
                return FormatData(table);
            }
        }

        public override void SetQueryParams(Js_SaleListReportBasePageParam argument)
        {
            queryParams.StartDate = argument.StartDate.AsEmptyIfNull();
            queryParams.EndDate = argument.EndDate.AsEmptyIfNull();
            // Searches after the first load clear IsIniFlag. SID and AID are not copied here, so
            // the values from construction stay.
            queryParams.IsIniFlag = false;
            queryParams.OrderBy = argument.OrderBy.AsEmptyIfNull();
        }

        /// <summary>
        /// jetotal for each row is the sum of lttotal from the first row up to and including this
        /// one, plus this row's own total00. For example, lttotal 50 then 30, with total00 100 on
        /// both rows, gives 150 then 180.
        /// </summary>
        private DataTable FormatData(DataTable table)
        {
            decimal total = 0.00M;
            foreach (DataRow row in table.Rows)
            {
                total += Convert.ToDecimal(row["lttotal"]);
                row["jetotal"] = total + Convert.ToDecimal(row["total00"]);
            }
            return table;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // lttotal is registered as a footer sum before the base class adds its own items.
            items.Add("lttotal");
            base.AddSummaryItems(items, true, false, TelriDor.Web.Config.UserConfigSetting.IsUseDefineTextSum);
        }


        /// <summary>
        /// Any type other than "gain" or "basset", including null, gives an empty name.
        /// </summary>
        public override string reportName()
        {
            string name = "";
            if (queryParams.type == "gain")
                name = "损益表";
            else if (queryParams.type == "basset")
                name = "资产负债表";
            return name;
        }
    }
}
