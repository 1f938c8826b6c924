/*
 * Supplies rows for the sales operating statistics page. Query sends the operator EID, the date
 * range, the SID, DID and Type filters to the stored procedure Qp_QuerySaleInfoFx and returns its
 * table whole. SetQueryParams turns the page's input into the date strings Query sends, keeping
 * the Type chosen when the page was built. AddSummaryItems names the columns that get summed.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;

namespace TelriDor.Web.ReportModules.Stat.StatSaleInfoFx
{
    [Serializable]
    public class StatSaleInfoFxDataProvider : MemoryDataProviderBase<StatSaleInfoFxPageParam>
    {
        public StatSaleInfoFxDataProvider(StatSaleInfoFxPageParam param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
        }
        protected override DataTable Query()
        {
            var paramSet = new SqlDbParameters
            {
                { "@OperatorID", SessionManager.EID },
                { "@StartDate", queryParams.StartDate},
                { "@EndDate", queryParams.EndDate},
                { "@SID", queryParams.SID.AsEmptyIfNull()},
                { "@DID", queryParams.DID.AsEmptyIfNull()},
                { "@Type", queryParams.Type.AsEmptyIfNull()}
            };
            DataTable dt = null;
            using (IDbContext db = DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Qp_QuerySaleInfoFx", paramSet, null, null, CommandType.StoredProcedure);
            }
            return dt;
        }
        public override void SetQueryParams(StatSaleInfoFxPageParam argument)
        {
            // The mode comes from the stored queryParams.Type, set by the controller, not from the
            // argument, so Type must already be set. A later request cannot switch between daily
            // and monthly.
            if (queryParams.Type.Equals("d"))//日
            {
                this.queryParams.StartDate = argument.StartDate;
                this.queryParams.EndDate = argument.EndDate;
            }
            else//月
            {
                // Monthly mode builds dates from year and month numbers, and a month outside 1–12
                // makes DateTime throw. For example, EndMonth 2 in a year with a 28-day February
                // gives the 1st of February, plus one month gives the 1st of March, minus one day
                // gives the 28th, the month's last day.
                this.queryParams.StartDate = (new DateTime(argument.StartYear, argument.StartMonth, 1)).ToString("yyyy-MM-dd");
                this.queryParams.EndDate = (new DateTime(argument.EndYear, argument.EndMonth, 1)).AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd");
            }
            // SID and DID are copied from the argument so the filters follow each query.
            this.queryParams.SID = argument.SID;
            this.queryParams.DID = argument.DID;
        }
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // These twelve column names are the ones given totals in the summary row.
            items.Add("xssr");
            items.Add("thsr");
            items.Add("lsthsr");
            items.Add("srhj");
            items.Add("bqsr");
            items.Add("xscb");
            items.Add("thcb");
            items.Add("lsthcb");
            items.Add("srcb");
            items.Add("bqzc");
            items.Add("xsml");
            items.Add("bqlr");
        }
    }
}
