/*
 * Feeds the stock replenishment grid from the QP_QueryStockBuy stored procedure and lets the user
 * change jhbhl without querying again. A normal query returns the result and keeps a separate copy
 * in dt. A later call with changejhbhl set rewrites jhbhl in that copy for rows of the matching
 * rank and returns the copy without touching the database.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Buy.StockPtypeBuy
{
    [Serializable]
    public class StockPtypeBuyDataProvider : MemoryDataProviderBase<StockPtypeBuyPagaParams>
    {
        private DataTable table;
        private DataTable dt;
        public StockPtypeBuyDataProvider(StockPtypeBuyPagaParams param)
           : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
        }

        public override void SetQueryParams(StockPtypeBuyPagaParams argument)
        {
            queryParams = argument;
        }

        protected override DataTable Query()
        {
            // dt is assigned only in the database branch, so this path needs an earlier normal
            // query on the same instance; every row whose rank string equals queryParams.rank is
            // changed, so rank "3" updates all rows ranked 3.
            if (queryParams.changejhbhl)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (dt.Rows[i]["rank"].ToString() == queryParams.rank)
                    {
                        dt.Rows[i]["jhbhl"] = queryParams.jhbhl;
                        // AcceptChanges marks the edited row unchanged, so the copy carries no
                        // pending edits.
                        dt.AcceptChanges();
                    }
                }
                return dt;
            }

            SqlDbParameters p = new SqlDbParameters();
            p.Add("@OperatorID", SessionManager.EID);
            p.Add("@StartDate", this.queryParams.StartDate);
            p.Add("@EndDate", this.queryParams.EndDate);
            p.Add("@Kid", this.queryParams.Kid);
            p.Add("@Jhzq", this.queryParams.Jhzq);
            p.Add("@Xsts", this.queryParams.Xsts);
            p.Add("@Jhbhts", this.queryParams.Jhbhts);
            p.Add("@Pid", this.queryParams.Pid);
            p.Add("@PCID", this.queryParams.PCID);
            p.Add("@BrandID", this.queryParams.BrandID);

            using (var context = this.DbContextFactory.Create())
            {
                table = context.QueryDataTable("QP_QueryStockBuy", p, commandType: CommandType.StoredProcedure, buffered: true);
                // Keeping a copy means later jhbhl edits go to dt and never to the table returned
                // here.
                dt = table.Copy();

                return table;//返回
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("rjqty");
            items.Add("virtualqty");
            items.Add("kcqty");
            items.Add("jhzqqty");
            items.Add("jhbhqty");
            items.Add("jhbhl");
        }
    }
}
