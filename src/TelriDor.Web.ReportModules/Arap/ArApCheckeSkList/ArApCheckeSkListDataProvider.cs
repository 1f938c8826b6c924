/*
 * Data provider for the receipt statistics report, whose columns are expanded dynamically. Query
 * calls the stored procedure GP_GetMarkTotoal with the page filters and stores its output
 * parameter @Capationcolums, a comma-separated caption list, in sumData. ExpandColumn then turns
 * the result columns from CustomerStartIndex onward into expanded data fields and appends those
 * captions. AddSummaryItems registers the summed columns and a _customercount entry. Both read
 * base.QueryData and sumData, so they depend on Query having run first.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Common.ExpandColumn;
using System;
using System.Data;
using DbType = System.Data.DbType;
using Galbenia.Web.Script;


namespace TelriDor.Web.ReportModules.Arap.ArApCheckeSkList
{
    /// <summary>
    /// 制单人收款统计数据查询提供程序
    /// </summary>
    [Serializable]
    public class ArApCheckeSkListDataProvider : ExpandColumnProvider<ArApCheckeSkListPageParam>
        {
        /// <summary>
        /// Holds the latest result of Query and is replaced on each query.
        /// </summary>
        private DataTable table = new DataTable();

        /// <summary>
        /// Carries the caption list from Query to ExpandColumn; it is cleared at the start of each
        /// result handling.
        /// </summary>
        protected IHashObject sumData = new HashObject();

        public static IHashObjectList GetCloumn { get; set; }


        public ArApCheckeSkListDataProvider(ArApCheckeSkListPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            // Expanded columns begin at result column index 5, each takes one column, and column
            // paging starts at page 0. ColumnPageSize from the parameters is applied only when
            // positive; otherwise the base value stays.
            this.CustomerCount = 1;//每列占用个数
            this.ColumnPageIndex = 0;
            this.CustomerStartIndex = 5;
            var columnPageSize = queryParams.ColumnPageSize;
            if (columnPageSize > 0)
            {
                this.ColumnPageSize = columnPageSize;
            }
           
        }

        protected override DataTable Query()
        {

            // A startdata equal to DateTime's default means no date was supplied. Both dates are
            // then reset, to the month's first day from user config and to the current application
            // date, even if enddata was set.
            if ((queryParams.startdata.ToString("yyyy-MM-dd")) == "0001-01-01")
            {
                queryParams.startdata = Convert.ToDateTime(UserConfigSetting.MothFirstDay);
                queryParams.enddata = Convert.ToDateTime(ApplicationUtil.GetCruDate());
            }
            SqlDbParameters parm = new SqlDbParameters();
            parm.Add("@BillTypeId", queryParams.BilltypeId);
            // A Cid of 0 is sent to the procedure as 1.
            parm.Add("@cid", queryParams.Cid == 0 ? 1 : queryParams.Cid);
            parm.Add("@OperatorId", SessionManager.EID);
            parm.Add("@Efullbname ", queryParams.Efullbname.AsEmptyIfNull());
            parm.Add("@Eusercode ", queryParams.Eusercode.AsEmptyIfNull());
            parm.Add("@startdata ", queryParams.startdata.ToString("yyyy-MM-dd"));
            parm.Add("@enddata ", queryParams.enddata.ToString("yyyy-MM-dd"));
            parm.Add("@nPageCol", queryParams.nPageCol);
            // The procedure's column page size comes from Settings.DefaultRowCount; ColumnPageSize
            // is not sent.
            parm.Add("@nPageColSize", Settings.DefaultRowCount);
            // The procedure fills this output parameter with the caption list, and it is read back
            // from parm after the call.
            parm.Add("@Capationcolums", "", DbType.String, ParameterDirection.Output);
            var factory = IocInstance.Resolve<IDbContextFactory>("");
            using (var db = factory.Create())
            {
                table = db.QueryDataTable("GP_GetMarkTotoal", parm,
                            null,
                            null,
                            CommandType.StoredProcedure);
                // Reports the row count to the pager base class.
                SetItemCount(table.Rows.Count);        
              
            }



            // Cleared before refilling so that captions from a previous query do not survive a
            // query that returns no rows; with no rows the caption entry stays absent.
            sumData.Clear();
            if (table.Rows.Count > 0)
            {
                sumData.Add("Capationcolums", parm.Get<string>("@Capationcolums"));
            }
            return table;
        }

        /// <summary>
        /// Copies the incoming filters onto the held parameters. ColumnPageSize is applied to the
        /// provider only when positive, while ColumnPageIndex is always taken from the argument.
        /// </summary>
        public override void SetQueryParams(ArApCheckeSkListPageParam argument)
        {

            queryParams.Eusercode = argument.Eusercode;
            queryParams.BilltypeId = argument.BilltypeId;
            queryParams.Cid = argument.Cid;
            queryParams.OperatorId = argument.OperatorId;
            queryParams.Efullbname = argument.Efullbname;
            queryParams.startdata = argument.startdata;
            queryParams.enddata = argument.enddata;
            queryParams.nPageCol = argument.nPageCol;
            var columnPageSize = argument.ColumnPageSize;
            if (columnPageSize > 0)
            {
                this.ColumnPageSize = columnPageSize;
            }
            ColumnPageIndex = argument.ColumnPageIndex;
        }

        /// <summary>
        /// 指示数据源进行列扩展计算
        /// </summary>
        /// <param name="info">列信息</param>       
        public override void ExpandColumn(ColumnExpandInfo info)
        {
            info.Name = "Customer";
            var QueryData = base.QueryData;
            // Walks result columns from CustomerStartIndex in steps of CustomerCount. A name such
            // as "A01|3" yields the head "A01", and the full name "A01|3" is added as a data
            // field; a pipe at position 0 is not treated as a separator. Columns whose head
            // contains "rfoumula_" or already appears in info.Captions are skipped. That check
            // sees only captions present before this call, because this call's captions are
            // appended after the loop.
            for (int i = this.CustomerStartIndex; i < QueryData.Columns.Count; i += this.CustomerCount)
            {
                string head = QueryData.Columns[i].ColumnName;
                string meminfor = head;
                if (head.IndexOf("|") > 0)
                {
                    head = head.Substring(0, head.IndexOf("|"));
                }
                if (head.IndexOf("rfoumula_") < 0 && (!info.Captions.Contains(head)))
                {
                    info.DataFields.Add(meminfor);
                }
            }

            // Split keeps empty pieces, and an empty string yields one empty element, so at least
            // one caption is always added.
            string[] colls = sumData.GetValue("Capationcolums", "").Split(',');
            foreach (string str in colls)
            {
                info.Captions.Add(str);
            }

        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {

            DataTable QueryData = base.QueryData;

            // Registers every column name from index CustomerStartIndex - 1 (4) to the end, then
            // "total". With 10 columns and an initially empty collection, that gives six names
            // plus "total", seven items in all.
            for (int i = this.CustomerStartIndex - 1; i < QueryData.Columns.Count; i++)
            {
                items.Add(QueryData.Columns[i].ColumnName);
            }
            items.Add("total");

            int ncount = 0;
            // Only the first row's atypecount is read, because the loop breaks after one row.
            foreach (DataRow row in QueryData.Rows)
            {
                ncount = Convert.ToInt32(row["atypecount"]);
                break;
            }

            // Zero means no rows or a zero count. The fallback is the item count minus the "total"
            // entry, which is six in the example above.
            if (ncount == 0)
            {
                ncount = items.Count - 1;
            }

            items.Add("_customercount", ncount);
        }
    }
}
