/*
 * Runs the income and expense summary query and exposes its columns to the list page. Query picks
 * one of four stored procedures by dbname, sends the shared filters plus grouping-specific ids,
 * and stores the result in table. ExpandColumn and AddSummaryItems then read the columns of
 * QueryData from CustomerStartIndex on to build the expandable column and the summary list.
 * SetQueryParams copies the client's values into the same queryParams object that Query reads and
 * sets the column page size and index, so it must run before the next Query for new filters to
 * apply.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.ReportModules.Common.ExpandColumn;

namespace TelriDor.Web.ReportModules.Expense.Income
{
    /// <summary>
    /// Data provider for the summary list; it passes true to the base class, unlike the detail
    /// provider, which passes false.
    /// </summary>
    [Serializable]
    public class QueryPTypeSaleListDataProvider : ExpandColumnProvider<QueryPTypeSaleListPageParam>
    {
        /// <summary>
        /// Holds the result of the latest Query; because Query reassigns it only inside a matching
        /// switch case, the previous result survives a call with an unknown dbname, starting as an
        /// empty table.
        /// </summary>
        DataTable table = new DataTable();
        public QueryPTypeSaleListDataProvider(QueryPTypeSaleListPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            this.table = new DataTable();
            // A step of 1 makes ExpandColumn visit every column from CustomerStartIndex on.
            this.CustomerCount = 1;
            this.ColumnPageIndex = 0;
            // Account columns begin at index 11 here, two later than in the detail report.
            this.CustomerStartIndex = 11;
            // A ColumnPageSize of 0 or less keeps the base class's page size.
            var pt = queryParams.ColumnPageSize;
            if (pt > 0)
            {
                this.ColumnPageSize = pt;
            }
        }

        protected override DataTable Query()
        {
            using (var db = Web.FrameWorks.IocInstance.Resolve<DbConnection.IDbContextFactory>("").Create())
            {

                var pars = new SqlDbParameters();

                // The procedures take 0 for income and 1 for any other type; unlike the detail
                // provider, no user code or full name is sent.
                pars.Add("@QueryType", queryParams.type.ToString() == "income" ? 0 : 1);
                pars.Add("@ATypeID", queryParams.atypeid);
                pars.Add("@StartDate", queryParams.startdate);
                pars.Add("@EndDate", queryParams.enddate);
                // This report filters by the numeric sid, whereas the detail report uses the
                // looked-up typeid.
                pars.Add("@SID", queryParams.sid);
                pars.Add("@OperatorID", SessionManager.EID);
                // The reporting path sends @Flag 1 with a column page size of 14000000, so one
                // call returns every column; the screen path sends @Flag 0 with
                // Settings.DefaultRowCount columns per page.
                if (this.IsReporting)
                {
                    pars.Add("@nPageCol", queryParams.nPageCol);
                    pars.Add("@nPageColSize", 14000000);
                    pars.Add("@Flag", 1);
                    // Any exception from the procedure call is replaced by the 256-column print
                    // message, and the original error is lost.
                    try
                    {
                        switch (queryParams.dbname.ToString())
                        {
                            case "areatype":
                                this.table = db.QueryDataTable("Web_AreaIncExpListQuery", pars, commandType: CommandType.StoredProcedure);
                                break;

                            case "btype":
                                this.table = db.QueryDataTable("Web_QueryBTypeExpenseList", pars, commandType: CommandType.StoredProcedure);
                                break;

                            case "department":
                                pars.Add("@Dtypeid", queryParams.dtypeid);
                                // dids and eids carry id lists for the department and employee
                                // groupings only.
                                pars.Add("@DIDS", queryParams.dids);
                                this.table = db.QueryDataTable("Web_DepartmentIncExpListQuery", pars, commandType: CommandType.StoredProcedure);
                                break;

                            case "employee":
                                pars.Add("@Etypeid", queryParams.etypeid);
                                pars.Add("@EIDS", queryParams.eids);
                                this.table = db.QueryDataTable("Web_EmployeeIncExpListQuery", pars, commandType: CommandType.StoredProcedure);
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        throw new Exception("超过可打印的最大列数256！");
                    }
                }
                else
                {
                    pars.Add("@nPageCol", queryParams.nPageCol);
                    pars.Add("@nPageColSize", Settings.DefaultRowCount);
                    pars.Add("@Flag", 0);
                    // An unknown dbname runs no procedure here, so Query returns whatever table is
                    // already held.
                    switch (queryParams.dbname.ToString())
                    {
                        case "areatype":
                            this.table = db.QueryDataTable("Web_AreaIncExpListQuery", pars, commandType: CommandType.StoredProcedure);
                            break;

                        case "btype":
                            this.table = db.QueryDataTable("Web_QueryBTypeExpenseList", pars, commandType: CommandType.StoredProcedure);
                            break;

                        case "department":
                            pars.Add("@Dtypeid", queryParams.dtypeid);
                            pars.Add("@DIDS", queryParams.dids);
                            this.table = db.QueryDataTable("Web_DepartmentIncExpListQuery", pars, commandType: CommandType.StoredProcedure);
                            break;

                        case "employee":
                            pars.Add("@EtypeID", queryParams.etypeid);
                            pars.Add("@EIDS", queryParams.eids);
                            this.table = db.QueryDataTable("Web_EmployeeIncExpListQuery", pars, commandType: CommandType.StoredProcedure);
                            break;
                    }
                }
                // The item count is the number of returned rows, for example 0 when the procedure
                // returns an empty table.
                this.SetItemCount(this.table.Rows.Count);
                return this.table;
            }
        }

        /// <summary>
        /// Returns the active products of a type, ordered by display order.
        /// </summary>
        private DataTable GetPtypeInfo(string Ptypeid)
        {
            using (var helper = DbHelper.GetContextDbHelper())
            {
                helper.AddParameter("@PTypeID", Ptypeid);
                return helper.ExecuteSQL("select PID,UserCode,FullName from bas_ptype where typeId = @PTypeID and Deleted = 0 order by ShowOrder");
            }
        }

        private void SetSummary(DataTable dt)
        {
        }
        /// <summary>
        /// Walks the columns from index 11 and keeps the text before the first '|' as the caption.
        /// With columns "Fuel|3", "Fuel|7" and "rfoumula_a" from index 11, Captions becomes
        /// ["Fuel"] and DataFields ["Fuel|3"]; the duplicate caption and the formula column are
        /// dropped.
        /// </summary>
        public override void ExpandColumn(ColumnExpandInfo info)
        {
            info.Name = "Customer";
            var dt = QueryData;
            for (int i = this.CustomerStartIndex; i < dt.Columns.Count; i += this.CustomerCount)
            {
                var field_id = dt.Columns[i].ColumnName;
                var field_id2 = field_id;
                var caption = field_id;
                if (caption.IndexOf('|') > 0)
                {
                    caption = caption.Substring(0, caption.IndexOf('|'));
                }
                // Columns whose caption contains "rfoumula_" are left out of the expansion but
                // still get summary items.
                if (caption.IndexOf("rfoumula_") < 0 && !info.Captions.Contains(caption))
                {
                    info.Captions.Add(caption);
                    info.DataFields.Add(field_id2);
                }
            }
        }
        /// <summary>
        /// Adds one item per column from index 10, one before the account columns, then rowtotal;
        /// with 14 columns that gives four column items plus rowtotal. _customercount comes from
        /// atypecount in the first row; with no rows or a zero there it becomes items.Count minus
        /// 1, which is 4 for a collection that started empty. A DBNull atypecount in the first row
        /// makes Convert.ToInt32 throw.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            var dt = QueryData;
            int i;
            for (i = this.CustomerStartIndex - 1; i < dt.Columns.Count; i++)
            {
                items.Add(dt.Columns[i].ColumnName);
            }
            items.Add("rowtotal");
            int customercount = 0;
            foreach (DataRow row in dt.Rows)
            {
                customercount = Convert.ToInt32(row["atypecount"]);
                break;
            }
            if (customercount == 0)
            {
                customercount = items.Count - 1;
            }
            items.Add("_customercount", customercount);
        }

        /// <summary>
        /// Copies each filter, including dids and eids, into the provider's queryParams.
        /// ColumnPageIndex is taken as sent, while a ColumnPageSize of 0 or less leaves the current
        /// size unchanged.
        /// </summary>
        public override void SetQueryParams(QueryPTypeSaleListPageParam argument)
        {
            queryParams.startdate = argument.startdate;
            queryParams.enddate = argument.enddate;
            queryParams.type = argument.type;
            queryParams.dbname = argument.dbname;
            queryParams.dtypeid = argument.dtypeid;
            queryParams.etypeid = argument.etypeid;
            queryParams.dids = argument.dids;
            queryParams.eids = argument.eids;
            queryParams.sid = argument.sid;
            queryParams.atypeid = argument.atypeid;
            queryParams.IsReporting = argument.IsReporting;
            queryParams.nPageCol = argument.nPageCol;
            // Clearing IsFirstQuery marks every query after this one as driven by the client's
            // parameters.
            IsFirstQuery = false;
            var pt = argument.ColumnPageSize;
            if (pt > 0)
            {
                this.ColumnPageSize = pt;
            }
            this.ColumnPageIndex = argument.ColumnPageIndex;
        }
    }
}
