/*
 * Memory-backed data source for the receipt statistics detail report. Query runs the stored
 * procedure Web_QueryCheckGetMoneyDetail with the date range, the id filters, the session operator
 * and the sort settings. It then adds four string columns and blanks the bill-level fields on
 * repeated rows of the same bill. AddSummaryItems names the amount columns to total, and
 * SetQueryParams copies new filters onto the held parameters before the next query.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.ReportModules.Common.ExpandColumn;
using System;
using System.Data;
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Arap.ArApCheckeSkList
{
    /// <summary>
    /// 制单人收款统计明细数据查询提供程序
    /// </summary>
    [Serializable]
    public class CheckeSkDetailDataProvider : ReportMemoryDataSource<CheckeSkDetailPageParam>
    {
        public CheckeSkDetailDataProvider(CheckeSkDetailPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            // The base flag IsFirstSkipQuery is cleared for this report.
            IsFirstSkipQuery = false;
        }

        protected override DataTable Query()
        {
            SqlDbParameters parm = new SqlDbParameters();
            parm.Add("@StartDate", queryParams.StartDate);
            parm.Add("@ENDDate", this.queryParams.EndDate);
            parm.Add("@sid", this.queryParams.Sid.AsEmptyIfNull());
            parm.Add("@aid", this.queryParams.Aid.AsEmptyIfNull());
            parm.Add("@eid", this.queryParams.Eid.AsEmptyIfNull());
            parm.Add("@cid", this.queryParams.Cid.AsEmptyIfNull());
            parm.Add("@BillTypeId", this.queryParams.BillTypeID.AsEmptyIfNull());
            // The operator id comes from the session, not from queryParams.OperatorId.
            parm.Add("@OperatorID", SessionManager.EID);
            // With no SortField, rows are sorted by PostTime.
            parm.Add("@SortField", this.queryParams.SortField == null ? "PostTime" : this.queryParams.SortField);
            parm.Add("@SortType", this.queryParams.SortType.AsEmptyIfNull() ?? "DESC");            
            var dt = new DataTable();
            using (var db = DbContextFactory.Create())
            {

                dt = db.QueryDataTable("Web_QueryCheckGetMoneyDetail", parm,
                        null,
                        null,
                        CommandType.StoredProcedure);

                string sid = "";
                string sBILLTYPE = "";
                // Four string columns are appended to the schema before the row loop.
                dt.Columns.Add("sBillNumberId", typeof(System.String));
                dt.Columns.Add("sntotalinmoney", typeof(System.String));
                dt.Columns.Add("snpreferencemoney", typeof(System.String));
                dt.Columns.Add("sbilldate", typeof(System.String));
                // Rows count as one bill when both BillNumberId and BILLTYPE match, whether or not
                // they are adjacent. For each row, every later row of the same bill has billdate,
                // comment and explain set to empty, and totalqty, ntotalmoney and npreferencemoney
                // set to DBNull, so bill-level values show only on the bill's first row. Example:
                // rows 0, 2 and 5 share bill 1001 of type 11. Rows 2 and 5 are blanked while i is
                // 0, and row 5 again while i is 2. The nested scan is quadratic in the row count.
                for (int i=0;i<dt.Rows.Count;i++) {

                    sid = dt.Rows[i]["BillNumberId"].ToString();
                    sBILLTYPE = dt.Rows[i]["BILLTYPE"].ToString();

                    for (int j=i+1;j<dt.Rows.Count;j++) {

                        if (sid== dt.Rows[j]["BillNumberId"].ToString() && sBILLTYPE == dt.Rows[j]["BILLTYPE"].ToString()) {
                            dt.Rows[j]["billdate"] = "";
                            dt.Rows[j]["totalqty"] = DBNull.Value;
                            dt.Rows[j]["ntotalmoney"] = DBNull.Value;
                            dt.Rows[j]["npreferencemoney"] = DBNull.Value;
                            dt.Rows[j]["comment"] = "";
                            dt.Rows[j]["explain"] = "";
                        }
                    }

                }
             
            }

            return dt;
        }
        /// <summary>
        /// Copies the dates, Sid, BId, OperatorId, Eid and Cid from the argument; the other filters
        /// keep their current values.
        /// </summary>
        public override void SetQueryParams(CheckeSkDetailPageParam argument)
        {
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.Sid = argument.Sid;
            queryParams.BId = argument.BId;
            queryParams.OperatorId = argument.OperatorId;
            queryParams.Eid = argument.Eid;
            queryParams.Cid = argument.Cid;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Several of these columns are blanked on repeated rows of a bill, so each bill's
            // values appear in them once, on its first row.
            items.Add("totalqty");
            items.Add("ntotalmoney");
            items.Add("npreferencemoney");
            items.Add("ntotal");
            base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
        }

        public override string reportName()
        {
            return "制单人收款统计明细";
        }
    }
}
