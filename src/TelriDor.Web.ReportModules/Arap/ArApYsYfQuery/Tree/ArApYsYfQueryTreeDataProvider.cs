/*
 * Supplies the tree-form report grid with rows, a variable set of per-customer column pairs and a
 * summary row, all from the stored procedure Web_QueryYsYfCxList. SetQueryParams takes new
 * filters, and Query runs the procedure with row and column paging and keeps every returned table.
 * ExpandColumn reads captions from the first table and AddSummaryItems reads totals from the
 * second, so both rely on Query having run earlier on the same instance.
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

namespace TelriDor.Web.ReportModules.Arap.ArApYsYfQuery.Tree
{
    [Serializable]
    public class ArApYsYfQueryTreeDataProvider : SpExpandColumnProvider<ArApYsYfQueryTreePageParam>
    {
        /// <summary>
        /// Both entries stay null until Query replaces the array, which is why ExpandColumn and
        /// AddSummaryItems return early on null.
        /// </summary>
        private DataTable[] table = new DataTable[2];
        public ArApYsYfQueryTreeDataProvider(ArApYsYfQueryTreePageParam argument)
            : base(DbConnection.ConnectionUtils.GetSessionConnectionString, argument, true)
        {
            queryParams = argument;
            // Each customer has two adjacent amount columns, received and paid, so ExpandColumn
            // steps through columns two at a time.
            CustomerCount = 2;
            ColumnPageIndex = 0;
            CustomerStartIndex = 13;
            int ps = argument.ColumnPageSize;
            if (ps > 0)
            {
                ColumnPageSize = ps;
            }
        }
        /// <summary>
        /// Copies the incoming filters into the existing queryParams field by field and marks later
        /// loads as not the first query; a non-positive page size is ignored, but the column page
        /// index is taken as given.
        /// </summary>
        public override void SetQueryParams(ArApYsYfQueryTreePageParam argument)
        {
            int ps = argument.ColumnPageSize;
            if (ps > 0)
            {
                ColumnPageSize = ps;
            }
            ColumnPageIndex = argument.ColumnPageIndex;

            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.Sid = argument.Sid;
            queryParams.Did = argument.Did;
            queryParams.Unit = argument.Unit;
            queryParams.BId = argument.BId;
            queryParams.OperatorId=argument.OperatorId;
            queryParams.Option=argument.Option;
            queryParams.Eid = argument.Eid;
            queryParams.Cid = argument.Cid;
            queryParams.btypeid = argument.btypeid;
            queryParams.FullName = argument.FullName;
            queryParams.UserCode = argument.UserCode;
            queryParams.ShowZero = argument.ShowZero;
            queryParams.showbtypezero = argument.showbtypezero;
             
            this.IsFirstQuery = false;
        }
        protected override DataTable Query(int first, int count)
        {
            int columncount = 0;
            // With IsReporting set, a very large column count fetches every customer column in one
            // page instead of the on-screen page size.
            if (!IsReporting)
            {
                columncount = ColumnPageSize;
            }
            else
            {
                columncount = 9999999;
            }
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            parameters.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            parameters.Add("@sid", queryParams.Sid.AsEmptyIfNull());
            parameters.Add("@did", queryParams.Did.AsEmptyIfNull());
            parameters.Add("@bid", queryParams.BId.AsEmptyIfNull());
            parameters.Add("@btypeid", queryParams.btypeid.AsEmptyIfNull());
            parameters.Add("@eid", queryParams.Eid.AsEmptyIfNull());
            parameters.Add("@OperatorID", SessionManager.EID);
            parameters.Add("@FullName", queryParams.FullName.AsEmptyIfNull());
            parameters.Add("@UserCode", queryParams.UserCode.AsEmptyIfNull());
            parameters.Add("@ShowZero", queryParams.ShowZero);
            parameters.Add("@PageRows", count);
            // Turns the zero-based row offset into a one-based page number: first 40 with count 20
            // gives ceiling(41/20) = 3, and first 0 gives page 1.
            parameters.Add("@GoPageNo", Math.Ceiling(((Decimal)first + 1) / count));
            parameters.Add("@bCount", columncount);
            // The procedure counts column pages from 1, while ColumnPageIndex starts at 0.
            parameters.Add("@bPageNo", ColumnPageIndex + 1);
            parameters.Add("@IsSum", 0);
            parameters.Add("@showbtypezero", queryParams.showbtypezero);
            parameters.Add("@RowCount", 0, DbType.Int32, ParameterDirection.Output);
            parameters.Add("@EtypeColumnCount", 0, DbType.Int32, ParameterDirection.Output);

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                table = db.ExecuteProcedureEx("Web_QueryYsYfCxList", parameters);
            }
            // Output values are read after the context is disposed; the row count drives grid
            // paging and the customer column count drives column paging.
            SetItemCount(parameters.Get<int>("@RowCount"));
            ColumnCount = parameters.Get<int>("@EtypeColumnCount");
            return table[0];
        }
        public DataTable QueryData()
        {
            return table[0];
        }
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
            // Dropping the last four characters of each name strips the amount label, so a column
            // named X预收金额 gives caption X with data fields X预收金额 and X预付金额.
            for (int i = DtBeginIndex; i < DtEndIndex; i = i + CustomerCount)
            {
                string cname = tb.Columns[i].ColumnName;
                cname = cname.Substring(0, cname.Length - 4);
                if ((!info.Captions.Contains(cname))&&(!string.Equals(cname, string.Empty)))
                {
                    info.Captions.Add(cname);
                    info.DataFields.Add(cname + "预收金额");
                    info.DataFields.Add(cname + "预付金额"); 
                }
            }
        }
        /// <summary>
        /// Takes totals from the first row of the second result set, so that table needs at least
        /// one row. Only columns whose names end in a listed amount suffix are added, then the
        /// customer column count under _customercount.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            DataTable tb = QuerySumData();
            if (tb == null)
                return;
            for (int i = 0; i < tb.Columns.Count; i++)
            {
                if ((tb.Columns[i].ColumnName.EndsWith("预收金额")) || (tb.Columns[i].ColumnName.EndsWith("预付金额")) || (tb.Columns[i].ColumnName.EndsWith("cqystotal")) || (tb.Columns[i].ColumnName.EndsWith("cqyftotal"))
                   || (tb.Columns[i].ColumnName.EndsWith("ystotal00")) || (tb.Columns[i].ColumnName.EndsWith("yftotal00")) || (tb.Columns[i].ColumnName.EndsWith("yftotal")) || (tb.Columns[i].ColumnName.EndsWith("ystotal")) ||
                    (tb.Columns[i].ColumnName.EndsWith("preaptotal00")) || (tb.Columns[i].ColumnName.EndsWith("preartotal00")))
                {
                    items.Add(tb.Columns[i].ColumnName, tb.Rows[0][tb.Columns[i].ColumnName]);
                }
            }
            items.Add("_customercount", CustomerColCount);
        }
    }

}
