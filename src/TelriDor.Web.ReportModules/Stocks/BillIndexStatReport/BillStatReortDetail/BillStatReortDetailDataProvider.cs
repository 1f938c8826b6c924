/*
 * Queries the detail rows of the disassembly statistics with Web_QueryDisassemBleDeatil, passing
 * the date range, PID and detail type. Each request replaces the stored parameters but keeps the
 * stored PID.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Stocks.BillIndexStatReport.BillStatReortDetail
{
    [Serializable]
    public class BillStatReortDetailDataProvider : MemoryDataProviderBase<BillStatReortDetailPageParam> {


        public BillStatReortDetailDataProvider(BillStatReortDetailPageParam pageparam) : base(ConnectionUtils.GetSessionConnectionString, pageparam, true) {
            IsFirstSkipQuery = false;
        }

        public override void SetQueryParams(BillStatReortDetailPageParam argument) {
            
            // The stored PID is read first and written back after the replacement, so an incoming
            // PID is discarded; for example, a stored 7 and an incoming 0 leave 7.
            int pid = queryParams.PID;//设置请求参数
            queryParams = argument;
            queryParams.PID = pid;
        }

        protected override DataTable Query() {

            SqlDbParameters parameter = new SqlDbParameters();
            parameter.Add("@OperatorID", SessionManager.EID);
            parameter.Add("@StartDate", queryParams.StartDate);
            parameter.Add("@EndDate", queryParams.EndDate);
            parameter.Add("@PID", queryParams.PID);
            // Sent under the name @DeatilType; the page's Initialize sets the value to 0 before
            // the first query.
            parameter.Add("@DeatilType", queryParams.DetailType);

            DataTable dt = null;
            using (IDbContext context = DbContextFactory.Create()) {
                dt = context.QueryDataTable("Web_QueryDisassemBleDeatil", parameter, null, null, CommandType.Text);
            }

            return dt;
        }
    }
}
