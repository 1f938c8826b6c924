/*
 * Pages through transfer application bills via the stored procedure Web_PosAllotApplyQuery. Query
 * turns the grid's row offset and page size into a page number and sends every filter from
 * AllotApplyPageParam. It returns the first result table as the page's rows and reads totals and
 * the full row count from the second. The totals are kept in sumData, which AddSummaryItems and
 * DoSum later pass to the grid, so they reflect the most recent Query.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;
using System;
using System.Data;

namespace TelriDor.Web.ReportModules.Stocks.AllotApply
{
    /// <summary>
    /// 调拨申请单查询
    /// </summary>
    [Serializable]
    public class AllotApplyDataProvider : ReportSpDataSource<AllotApplyPageParam>
    {
        public AllotApplyDataProvider(AllotApplyPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        { }

        /// <summary>
        /// 取数据
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            var paramSet = new SqlDbParameters
            {
                { "@OperatorId", SessionManager.EID },
                { "@StartDate", queryParams.StartDate.AsEmptyIfNull() },
                { "@EndDate", queryParams.EndDate.AsEmptyIfNull() },
                { "@SIDS", UserInfoSetting.SID},
                { "@PIDS", queryParams.PID.AsEmptyIfNull()},
                { "@PCID", queryParams.PCID.AsEmptyIfNull()},
                { "@BrandID", queryParams.BrandID.AsEmptyIfNull()},
                { "@EIDS", queryParams.EID.AsEmptyIfNull()},
                { "@KOutIDS", queryParams.KOutID.AsEmptyIfNull()},
                { "@KInIDS", queryParams.KInID.AsEmptyIfNull()},
                { "@BillCode", queryParams.BillCode.AsEmptyIfNull()},
                { "@Comment", queryParams.Comment.AsEmptyIfNull()},
                { "@Explain", queryParams.Explain.AsEmptyIfNull()},
                { "@OrderStatus", queryParams.OrderStatus},
                { "@AuditStatus", queryParams.AuditStatus.AsEmptyIfNull()},
                {"@IsStop", queryParams.IncludeStop }
            };
            // A count of 0 is raised to 1, so the page arithmetic below never divides by zero.
            if (count == 0)
            {
                count = 1;
            }
            // Pages are numbered from 1. For example, first=40 and count=20 gives ceiling(41/20) =
            // 3, and first=0 gives page 1.
            paramSet.Add("@PageNo", Math.Ceiling(((decimal)first + 1) / (decimal)count));
            paramSet.Add("@PageSize", count);
            DataTable[] ds;
            using (IDbContext db = DbContextFactory.Create())
            {
                // Expects at least two tables back: the rows of the page, then one row holding the
                // sums and the total count.
                ds = db.ExecuteProcedureEx("Web_PosAllotApplyQuery", paramSet);
            }
            var dtFirst = ds[0];
            var dtSec = ds[1];
            // sumData is cleared first so that a query with no rows leaves no totals from an
            // earlier page or filter.
            sumData.Clear();
            if (dtFirst.Rows.Count > 0)
            {
                sumData.Add("sum_mqty", dtSec.Rows[0]["sum_mqty"]);
                sumData.Add("sum_total", dtSec.Rows[0]["sum_total"]);
                sumData.Add("sum_verifymqty", dtSec.Rows[0]["sum_verifymqty"]);
                sumData.Add("sum_reachallotqty", dtSec.Rows[0]["sum_reachallotqty"]);
                SumDataAdd(sumData, dtSec, true, false, UserConfigSetting.IsUseDefineTextSum);
            }
            // The item count is read from the second table even when the page is empty, so that
            // table must always have one row.
            SetItemCount(Convert.ToInt32(dtSec.Rows[0]["count"]));
            return dtFirst;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // An empty sumData, left by a query with no rows, adds no summary items.
            if (sumData.Count > 0)
            {
                items.Add("mqty", sumData["sum_mqty"]);
                items.Add("total", sumData["sum_total"]);
                items.Add("verifymqty", sumData["sum_verifymqty"]);
                items.Add("reachallotqty", sumData["sum_reachallotqty"]);
                base.AddSummaryItems(items, sumData, true, false, UserConfigSetting.IsUseDefineTextSum);
            }
        }
        protected override IHashObject DoSum(out int itemCount)
        {
            // itemCount comes from rowCount's "intRowCount" entry, with 0 when it is missing.
            itemCount = rowCount.GetValue("intRowCount", 0);
            return sumData;
        }
        public override void SetQueryParams(AllotApplyPageParam argument)
        {
            // Replaces the whole parameter object, so every filter comes from the new argument.
            base.queryParams = argument;
        }

        public override string reportName()
        {
            return "调拨申请单查询";
        }
    }
}
