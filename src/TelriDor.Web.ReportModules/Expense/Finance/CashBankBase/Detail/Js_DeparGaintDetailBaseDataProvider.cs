/*
 * Feeds a report that lists bill rows filtered by type ids and a date range, with a running
 * balance. SetQueryParams copies the filters and takes the operator from the session. Query turns
 * null string filters into empty strings, calls the procedure, and reads its @Total00 output as
 * the starting balance. FormatData then walks the returned rows in order and writes a cumulative
 * total into each one.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Expense.Finance.CashBankBase.Detail
{
    [Serializable]
    public class Js_DeparGaintReportDetailBaseDataProvider : ReportMemoryDataSource<Js_DeparGaintReportDetailBasePageParam>
    {

        private DataTable table = new DataTable();
        public Js_DeparGaintReportDetailBaseDataProvider(Js_DeparGaintReportDetailBasePageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
            table = new DataTable();
        }
        protected override System.Data.DataTable Query()
        {
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                decimal total = 0.00m;
                // Null type ids and a null flag are sent as empty strings instead. The
                // substitution is written back into queryParams, so it persists for later calls.
                if (queryParams.ATypeID == null)
                {
                    queryParams.ATypeID = "";
                }
                if (queryParams.DTypeID == null)
                {
                    queryParams.DTypeID = "";
                }
                if (queryParams.STypeID == null)
                {
                    queryParams.STypeID = "";
                }
                if (queryParams.Flag == null)
                {
                    queryParams.Flag = "";
                }
                SqlDbParameters ps = new SqlDbParameters();
                ps.Add("@ATypeID", queryParams.ATypeID);
                ps.Add("@DTypeID", queryParams.DTypeID);
                ps.Add("@STypeID", queryParams.STypeID);
                ps.Add("@StartDate", queryParams.StartDate);
                ps.Add("@EndDate", queryParams.EndDate);
                ps.Add("@OperatorID", queryParams.OperatorID);
                ps.Add("@Flag", queryParams.Flag);
                // @Total00 is filled by the procedure and read only after QueryDataTable returns.
                // It becomes the opening value of the running balance.
                ps.Add("@Total00", 0.00m, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
                table = ctx.QueryDataTable("Web_AtypeDepartBillDetailQuery", ps, null, null, CommandType.StoredProcedure, true);
                total = ps.Get<decimal>("@Total00");
                return FormatData(table,total);
            }
        }

        private void SetSummary(DataTable dt)
        { 

        }

        /// <summary>
        /// Only the lttotal column is registered for summary; the running jetotal column is not.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("lttotal");
            base.AddSummaryItems(items, true, false, TelriDor.Web.Config.UserConfigSetting.IsUseDefineTextSum);
        }

        public override void SetQueryParams(Js_DeparGaintReportDetailBasePageParam argument)
        {
            queryParams.ATypeID = argument.ATypeID;
            queryParams.DTypeID = argument.DTypeID;
            queryParams.STypeID = argument.STypeID;
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.OperatorID = SessionManager.EID;
            queryParams.Flag = argument.Flag;
        }

        /// <summary>
        /// Each row's jetotal is the opening total plus the lttotal of that row and every row
        /// before it. With an opening of 100 and lttotal values 20 and -5, jetotal becomes 120 and
        /// then 115. Rows are updated in place and the same table is returned. Every row needs a
        /// convertible lttotal, since Convert.ToDecimal throws on DBNull, and the table must have a
        /// jetotal column.
        /// </summary>
        private DataTable FormatData(DataTable table ,decimal total00)
        {
            decimal total = total00;
            foreach (DataRow row in table.Rows)
            {
                total = total + System.Convert.ToDecimal(row["lttotal"]);
                row["jetotal"] = total;
            }
            return table;
        }
        public override string reportName()
        {
            return "损益表";

        }
    }
 

    [Serializable]
    public class Js_DeparGaintReportDetailBasePageParam : PageBaseParams
    {
        /// <summary>
        /// The session's operator id is set at construction, and SetQueryParams sets it again from
        /// the session.
        /// </summary>
        public Js_DeparGaintReportDetailBasePageParam()
        {
            this.OperatorID = SessionManager.EID;
        }

        public int OperatorID { get; set; }
        public string ATypeID { get; set; }
        public string DTypeID { get; set; }
        public string dfullname { get; set; }
        public string STypeID { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string Flag { get; set; }
        public decimal total { get; set; }
    }
}
