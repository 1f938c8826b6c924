/*
 * Loads the line-table bill statistics into memory. SetQueryParams replaces the stored parameters
 * wholesale, and Query turns them into SQL parameters, runs Gp_QueryAllBillExLine through a new
 * DbContext and returns the resulting DataTable. The constructor sets IsFirstSkipQuery to false.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Stocks.BillIndexStatReport.BillIndexStatReportLine
{
    [Serializable]
    public class BillIndexStatReportLineDataProvider : MemoryDataProviderBase<BillIndexStatReportLinePageParam>
    {
        public BillIndexStatReportLineDataProvider(BillIndexStatReportLinePageParam pageparam) : base(ConnectionUtils.GetSessionConnectionString, pageparam, true) {
            IsFirstSkipQuery = false;
        }

        public override void SetQueryParams(BillIndexStatReportLinePageParam argument) {
            queryParams = argument;
        }

        protected override DataTable Query() {

            SqlDbParameters parameter = new SqlDbParameters();
            parameter.Add("@OperatorID", SessionManager.EID);
            // The bill type is fixed at 16 here and in the tree-table provider, and the operator
            // comes from the session rather than from the page parameters.
            parameter.Add("@BillType", 16);
            parameter.Add("@StartDate", queryParams.StartDate);
            parameter.Add("@EndDate", queryParams.EndDate);
            // The optional filters go through AsEmptyIfNull, and so does parid, which starts from
            // the default set on the page-parameter class.
            parameter.Add("@EID", queryParams.EID.AsEmptyIfNull());
            parameter.Add("@parid", queryParams.parid.AsEmptyIfNull());
            parameter.Add("@KInID", queryParams.KInID.AsEmptyIfNull());
            parameter.Add("@KOutID", queryParams.KOutID.AsEmptyIfNull());
            parameter.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            parameter.Add("@Comment", queryParams.Comment.AsEmptyIfNull());

            DataTable dt = null;
            // A context is created for each call and disposed by the using block once the table is
            // read; the name is run with CommandType.Text.
            using (IDbContext context = DbContextFactory.Create()) {
                dt = context.QueryDataTable("Gp_QueryAllBillExLine", parameter, null, null, CommandType.Text);
            }

            return dt;
        }
    }
}
