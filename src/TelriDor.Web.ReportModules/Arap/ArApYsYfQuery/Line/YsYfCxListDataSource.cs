/*
 * Feeds the line-form report grid from stored procedure Web_QueryYsYfCxLine. It pages rows
 * downward and partner columns sideways. Query sends the row page, the column page and the
 * filters, keeps the returned result sets in the table field, and reads output parameters for the
 * total row count and the partner column count. ExpandColumn then builds a caption and two data
 * fields for each partner from the first result set, and AddSummaryItems copies totals from the
 * second, so both depend on a Query having run first. SetQueryParams must run before Query for new
 * filters or a new column page to take effect.
 */
using Galbenia;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Common.ExpandColumn;
using System;
using System.Data;
using DbType = System.Data.DbType;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Arap.ArApYsYfQuery.Line
{
    [Serializable]
    public class YsYfCxListDataSource : SpExpandColumnProvider<ArApYsYfQueryLineEntity>, IPagerDataColumnExpand
    {
        /// <summary>
        /// Starts as two null slots. After Query it holds the result sets the procedure returned,
        /// which QueryData and QuerySumData read.
        /// </summary>
        private DataTable[] table = new DataTable[2];
        /// <summary>
        /// firstSkipQuery defaults to false and is passed straight to the base. The line controller
        /// calls this constructor with only the entity.
        /// </summary>
        public YsYfCxListDataSource(ArApYsYfQueryLineEntity argument,bool firstSkipQuery=false)
            : base(DbConnection.ConnectionUtils.GetSessionConnectionString, argument, firstSkipQuery)
        {
            queryParams = argument;
            // Each partner takes two adjacent columns, one for advance receipts and one for
            // advance payments, so the loop in ExpandColumn steps by 2.
            CustomerCount = 2;
            ColumnPageIndex = 0;
            // Partner columns start at column index 11 here, two columns earlier than in the tree
            // result.
            CustomerStartIndex = 11;
            // A ColumnPageSize of zero or less leaves the page size the base class already has.
            int ps = argument.ColumnPageSize;
            if (ps > 0)
            {
                ColumnPageSize = ps;
            }
        }
        public override void SetQueryParams(ArApYsYfQueryLineEntity argument)
        {
            int ps = argument.ColumnPageSize;
            if (ps > 0)
            {
                ColumnPageSize = ps;
            }
            // Unlike the page size, the zero-based column page index is taken as given, with no
            // check.
            ColumnPageIndex = argument.ColumnPageIndex;

            // Only these filters are copied. Query computes or fixes the values it sends for
            // issum, bcount and bpageno, so those entity fields are not read.
            queryParams.startdate = argument.startdate;
            queryParams.enddate = argument.enddate;
            queryParams.sid = argument.sid;
            queryParams.bid = argument.bid;
            queryParams.did = argument.did;
            queryParams.eid = argument.eid;
            queryParams.usercode = argument.usercode;
            queryParams.fullname = argument.fullname;
            queryParams.showzero = argument.showzero;
            queryParams.showbtypezero = argument.showbtypezero;
            
        }
        protected override DataTable Query(int first, int count)
        {
            int columncount = 0;
            // IsReporting decides between the on-screen column page size and the export value.
            if (!IsReporting)
            {
                columncount = ColumnPageSize;
            }
            else
            {
                // For export or print, all partner columns are requested on one column page.
                columncount = 9999999;
            }
         
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorId",SessionManager.EID);
            parameters.Add("@startdate", queryParams.startdate);
            parameters.Add("@enddate", queryParams.enddate);
            // sid is an int and is sent as it is. The string filters are sent without
            // AsEmptyIfNull, unlike the tree provider.
            parameters.Add("@sid", queryParams.sid);
            parameters.Add("@bid", queryParams.bid );
            parameters.Add("@did", queryParams.did );

            // count is both the page size and the divisor of the page-number formula below, so a
            // count of zero would divide by zero.
            parameters.Add("@pagerows", count);
            // Converts the zero-based first row into a one-based page number. Example: first 0
            // with count 25 gives page 1.
            parameters.Add("@gopageno", Math.Ceiling(((Decimal)first + 1) / count));
            parameters.Add("@eid", queryParams.eid);
            parameters.Add("@usercode", queryParams.usercode);
            parameters.Add("@fullname", queryParams.fullname);
            parameters.Add("@bcount", columncount);
            // ColumnPageIndex is zero-based, so column page 0 is sent as @bpageno 1.
            parameters.Add("@bpageno", ColumnPageIndex + 1);
            parameters.Add("@issum", 0);
            parameters.Add("@showzero", queryParams.showzero);
            parameters.Add("@showbtypezero", queryParams.showbtypezero);

            // The procedure reports the total row count and the number of partner columns through
            // these two outputs, which are read after the call.
            parameters.Add("@RowCount", 0, DbType.Int32, ParameterDirection.Output);
            parameters.Add("@EtypeColumnCount", 0, DbType.Int32, ParameterDirection.Output);

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Uses the same procedure name as ArApYsYfQueryLineDataProvider, but here table[1]
                // is expected to be a totals set.
                table = db.ExecuteProcedureEx("Web_QueryYsYfCxLine", parameters);
            }
            // The pager is given the full row count reported by the procedure, not the number of
            // rows on this page.
            SetItemCount(parameters.Get<int>("@RowCount"));
            ColumnCount = parameters.Get<int>("@EtypeColumnCount");
            return table[0];
        }
        /// <summary>
        /// Returns the page rows from the last Query, or null if no query has run yet.
        /// </summary>
        public DataTable QueryData()
        {
            return table[0];
        }
        /// <summary>
        /// Returns the totals set from the last Query, or null if no query has run yet.
        /// </summary>
        public DataTable QuerySumData()
        {
            return table[1];
        }
        public override void ExpandColumn(ColumnExpandInfo info)
        {
            info.Name = "Customer";
            DataTable tb = QueryData();
            if (tb == null)
                return;
            // DtBeginIndex and DtEndIndex are inherited. Stepping by CustomerCount visits only the
            // first column of each pair. Example: with begin 11 and end 21, the loop visits
            // columns 11, 13, 15, 17 and 19.
            for (int i = DtBeginIndex; i < DtEndIndex; i = i + CustomerCount)
            {
                string cname = tb.Columns[i].ColumnName;
                // Cuts a four-character suffix from each partner column name to get the caption.
                // Names shorter than four characters would throw.
                cname = cname.Substring(0, cname.Length - 4);
                // Skips empty and repeated captions, so each partner gets one caption and exactly
                // two data fields, named as the caption plus 预收金额 and the caption plus 预付金额.
                if ((!info.Captions.Contains(cname)) && (!string.Equals(cname, string.Empty)))
                {
                    info.Captions.Add(cname);
                    info.DataFields.Add(cname + "预收金额");
                    info.DataFields.Add(cname + "预付金额");
                }
            }
        }
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            DataTable tb = QuerySumData();
            if (tb == null)
                return;
            for (int i = 0; i < tb.Columns.Count; i++)
            {
                // Unlike the tree provider, the preap/prear total columns are not matched here.
                if ((tb.Columns[i].ColumnName.EndsWith("预收金额")) || (tb.Columns[i].ColumnName.EndsWith("预付金额")) || (tb.Columns[i].ColumnName.EndsWith("cqystotal")) || (tb.Columns[i].ColumnName.EndsWith("cqyftotal"))
                    || (tb.Columns[i].ColumnName.EndsWith("ystotal00")) || (tb.Columns[i].ColumnName.EndsWith("yftotal00")) || (tb.Columns[i].ColumnName.EndsWith("yftotal")) || (tb.Columns[i].ColumnName.EndsWith("ystotal")))
                {
                    // Takes totals from the first row only, so an empty totals set would throw.
                    items.Add(tb.Columns[i].ColumnName, tb.Rows[0][tb.Columns[i].ColumnName]);
                }
            }
            // _customercount is added whenever a totals table exists, even if no total column
            // matched.
            items.Add("_customercount", CustomerColCount);
        }
    }

}
