/*
 * Loads the tree-table bill statistics through Gp_QueryAllBillExList, using the same parameter set
 * as the line provider. SetQueryParams tells a drill-down request, flagged by IsDoubleClick, apart
 * from a new search, so a drill-down keeps the earlier filters and changes only parid. Query then
 * builds the SQL parameters from whatever is stored.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Stocks.BillIndexStatReport.BillIndexStatReportList
{
    [Serializable]
    public class BillIndexStatReportListDataProvider : MemoryDataProviderBase<BillIndexStatReportListPageParam> {
        /// <summary>
        /// Unlike the line provider, this constructor leaves IsFirstSkipQuery untouched.
        /// </summary>
        public BillIndexStatReportListDataProvider(BillIndexStatReportListPageParam pageparam) : base(ConnectionUtils.GetSessionConnectionString, pageparam, true) {

        }

        public override void SetQueryParams(BillIndexStatReportListPageParam argument) 
        {

            //点击总计函数，获取上一次的查询参数，不可将总计行当做ParID值去获取总计行数据。
            if (!string.IsNullOrEmpty(argument.IsDoubleClick))
            {
                // With IsDoubleClick set, the dates, codes and other filters from the previous
                // search stay in effect; only parid takes the incoming value.
                queryParams.parid = argument.parid;
            }
            else
            {
                // A null or empty IsDoubleClick means a new search, so the whole argument replaces
                // the stored parameters, its parid included.
                queryParams = argument;
            }
        }

        protected override DataTable Query() {

            SqlDbParameters parameter = new SqlDbParameters();
            parameter.Add("@OperatorID", SessionManager.EID);
            // Parameter names and order match the line provider; only the procedure name differs.
            parameter.Add("@BillType", 16);
            parameter.Add("@StartDate", queryParams.StartDate);
            parameter.Add("@EndDate", queryParams.EndDate);
            parameter.Add("@EID", queryParams.EID.AsEmptyIfNull());
            parameter.Add("@parid", queryParams.parid.AsEmptyIfNull());
            parameter.Add("@KInID", queryParams.KInID.AsEmptyIfNull());
            parameter.Add("@KOutID", queryParams.KOutID.AsEmptyIfNull());
            parameter.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            parameter.Add("@Comment", queryParams.Comment.AsEmptyIfNull());

            DataTable dt = null;
            using (IDbContext context = DbContextFactory.Create()) {
                dt = context.QueryDataTable("Gp_QueryAllBillExList", parameter, null, null, CommandType.Text);
            }

            return dt;
        }
    }
}
