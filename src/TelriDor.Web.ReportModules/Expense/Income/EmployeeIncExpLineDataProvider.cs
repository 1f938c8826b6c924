/*
 * Loads income/expense line report data from one of four stored procedures, chosen by dbname, and
 * describes the result's dynamic columns to the expand-column framework. The constructor fixes the
 * layout: dynamic columns start at index 9, and each one occupies a single column. Query fills the
 * shared table field and records its row count. ExpandColumn and AddSummaryItems then read the
 * query result through QueryData to build column captions and summary items. Between queries,
 * SetQueryParams copies a new request into the stored parameters.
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
    [Serializable]
    public class EmployeeIncExpLineDataProvider : ExpandColumnProvider<EmployeeIncExpLinePageParam>
    {
        DataTable table = new DataTable();
        /// <summary>
        /// Keeps the caller's parameter object itself, so SetQueryParams later changes the same
        /// instance the page built.
        /// </summary>
        public EmployeeIncExpLineDataProvider(EmployeeIncExpLinePageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
            this.table = new DataTable();
            this.queryParams = queryParams;

            this.CustomerCount = 1;
            this.ColumnPageIndex = 0;
            // Columns 0 to 8 are fixed, and from index 9 onwards there is one column per entity,
            // which ExpandColumn walks in steps of CustomerCount.
            this.CustomerStartIndex = 9;
            var pt = queryParams.ColumnPageSize;
            // A size of zero or less leaves the base class's column page size in place.
            if (pt > 0)
            {
                this.ColumnPageSize = pt;
            }
        }

        protected override DataTable Query()
        {
            var pars = new SqlDbParameters();
            // The query type is 0 for "income" and 1 for any other type.
            pars.Add("@QueryType", queryParams.type.ToString() == "income" ? 0 : 1);
            pars.Add("@ATypeID", queryParams.atypeid);
            pars.Add("@StartDate", queryParams.startdate);
            pars.Add("@EndDate", queryParams.enddate);
            pars.Add("@StypeID", queryParams.stypeid);
            pars.Add("@OperatorID", SessionManager.EID);
            pars.Add("@UserCode", queryParams.usercode);
            pars.Add("@FullName", queryParams.fullname);
            // For printing, a column page size of 14000000 fetches all columns in one page, and
            // Flag is set to 1.
            if (this.IsReporting)
            {
                pars.Add("@nPageCol", queryParams.nPageCol);
                pars.Add("@nPageColSize", 14000000);
                pars.Add("@Flag", 1);
                try
                {
                    using (var db = Web.FrameWorks.IocInstance.Resolve<DbConnection.IDbContextFactory>("").Create())
                    {
                        // Only department and employee add their own filter id; areatype and btype
                        // send just the common parameters. For an unmatched dbname no procedure
                        // runs, and table keeps its previous contents.
                        switch (queryParams.dbname.ToString())
                        {
                            case "areatype":
                                this.table = db.QueryDataTable("Web_AreaIncExpLineQuery", pars, commandType: CommandType.StoredProcedure);
                                break;

                            case "btype":
                                this.table = db.QueryDataTable("Web_QueryBTypeExpenseLine", pars, commandType: CommandType.StoredProcedure);
                                break;

                            case "department":
                                pars.Add("@Dtypeid", queryParams.dtypeid);
                                this.table = db.QueryDataTable("Web_DepartmentIncExpLineQuery", pars, commandType: CommandType.StoredProcedure);
                                break;

                            case "employee":
                                pars.Add("@Etypeid", queryParams.etypeid);
                                this.table = db.QueryDataTable("Web_EmployeeIncExpLineQuery", pars, commandType: CommandType.StoredProcedure);
                                break;
                        }
                    }
                }
                catch
                {
                    // Any failure while querying for print, whatever its cause, surfaces as this
                    // single message about the 256-column print limit, and the original exception
                    // is not attached.
                    throw new Exception("超过可打印的最大列数256！");
                }
            }
            else
            {
                pars.Add("@nPageCol", queryParams.nPageCol);
                // For screen display, the column page size is the configured default row count and
                // Flag is 0.
                pars.Add("@nPageColSize", Settings.DefaultRowCount);
                pars.Add("@Flag", 0);
                using (var db = Web.FrameWorks.IocInstance.Resolve<DbConnection.IDbContextFactory>("").Create())
                {
                    switch (queryParams.dbname.ToString())
                    {
                        case "areatype":
                            this.table = db.QueryDataTable("Web_AreaIncExpLineQuery", pars, commandType: CommandType.StoredProcedure);
                            break;

                        case "btype":
                            this.table = db.QueryDataTable("Web_QueryBTypeExpenseLine", pars, commandType: CommandType.StoredProcedure);
                            break;

                        case "department":
                            pars.Add("@Dtypeid", queryParams.dtypeid);
                            this.table = db.QueryDataTable("Web_DepartmentIncExpLineQuery", pars, commandType: CommandType.StoredProcedure);
                            break;

                        case "employee":
                            pars.Add("@EtypeID", queryParams.etypeid);
                            this.table = db.QueryDataTable("Web_EmployeeIncExpLineQuery", pars, commandType: CommandType.StoredProcedure);
                            break;
                    }
                }
            }
            // The item count comes from the rows of the stored table, which is also what this
            // method returns.
            this.SetItemCount(this.table.Rows.Count);
            return this.table;
        }
        private void SetSummary(DataTable dt)
        {

        }
        public override void ExpandColumn(ColumnExpandInfo info)
        {
            info.Name = "Customer";
            var dt = QueryData;
            // Starts at CustomerStartIndex and steps by CustomerCount; with 9 and 1, every column
            // from index 9 onwards is visited.
            for (int i = this.CustomerStartIndex; i < dt.Columns.Count; i += this.CustomerCount)
            {
                var field_id = dt.Columns[i].ColumnName;
                var field_id2 = field_id;
                var caption = field_id;
                // A caption is cut at the first '|' only when that bar is not the first character.
                // Columns "A|1", "A|2" and "B" yield captions A and B with data fields "A|1" and
                // "B", because the first column for each caption wins.
                if (caption.IndexOf('|') > 0)
                {
                    caption = caption.Substring(0, caption.IndexOf('|'));
                }
                if (!info.Captions.Contains(caption))
                {
                    info.Captions.Add(caption);
                    info.DataFields.Add(field_id2);
                }
            }
        }
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            var dt = QueryData;
            int i;
            // Starts one column before the dynamic columns, so index 8 is included, followed by
            // every dynamic column and then rowtotal.
            for (i = this.CustomerStartIndex - 1; i < dt.Columns.Count; i++)
            {
                items.Add(dt.Columns[i].ColumnName);
            }
            items.Add("rowtotal");
            int customercount = 0;
            // Only the first row is read, and its atypecount gives the entity count.
            foreach (DataRow row in dt.Rows)
            {
                customercount = Convert.ToInt32(row["atypecount"]);
                break;
            }
            // With no rows, or an atypecount of 0, the count falls back to the collection's item
            // count minus one. For example, if the collection held only columns 8 and 9 plus
            // rowtotal, that is 3 items, giving 2.
            if (customercount == 0)
            {
                customercount = items.Count - 1;
            }
            items.Add("_customercount", customercount);
        }

        public override void SetQueryParams(EmployeeIncExpLinePageParam argument)
        {
            // stypeid and OperatorId are not copied, so the values set when the page built the
            // parameters stay in force.
            queryParams.startdate = argument.startdate;
            queryParams.enddate = argument.enddate;
            queryParams.type = argument.type;
            queryParams.dbname = argument.dbname;
            queryParams.dtypeid = argument.dtypeid;
            queryParams.etypeid = argument.etypeid;
            queryParams.sid = argument.sid;
            queryParams.atypeid = argument.atypeid;
            queryParams.IsReporting = argument.IsReporting;
            queryParams.usercode = argument.usercode;
            queryParams.fullname = argument.fullname;
            queryParams.nPageCol = argument.nPageCol;
            
            var pt = argument.ColumnPageSize;
            if (pt > 0)
            {
                this.ColumnPageSize = pt;
            }
            // ColumnPageIndex is stored on the provider itself rather than in queryParams, while
            // ColumnPageSize is applied only when it is positive.
            this.ColumnPageIndex = argument.ColumnPageIndex;
        }
    }
}
