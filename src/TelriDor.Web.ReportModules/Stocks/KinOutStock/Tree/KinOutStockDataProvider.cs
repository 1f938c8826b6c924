/*
 * Supplies the stock in/out report grid with rows, dynamic column groups and totals. Query takes
 * the bill-type list from the user's saved config or from a version-dependent default. It turns
 * the grid's row offset and column page into page numbers and calls Web_InOutStockTotalBase. It
 * keeps the first result table's schema in queryTable and the second table as totals. ExpandColumn
 * builds four data fields per group from queryTable's column names, and AddSummaryItems copies the
 * totals row; both return early until Query has run.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Common.ExpandColumn;
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;

namespace TelriDor.Web.ReportModules.Stocks.KinOutStock.Tree
{
    /// <summary>
    /// 表格查询数据源
    /// </summary>
    [Serializable]
    public class KinOutStockDataProvider : SpExpandColumnProvider<KinOutStockPageParam>
    {
        DataTable queryTable = null;
        /// <summary>
        /// Index 0 holds the row data and index 1 the totals read by QuerySumData; both stay null
        /// until Query runs.
        /// </summary>
        DataTable[] table = new DataTable[2];

        public KinOutStockDataProvider(KinOutStockPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
            // ColumnPageSize keeps the base default unless the argument gives a positive size.
            queryParams = argument;
            this.CustomerCount = 4;//每个客户的列数
            this.ColumnPageIndex = 0;//列索引
            this.CustomerStartIndex = 11;
            int intColumnPageSize = argument.ColumnPageSize;
            if (intColumnPageSize > 0)
            {
                this.ColumnPageSize = intColumnPageSize;
            }
        }

        public override void SetQueryParams(KinOutStockPageParam argument)
        {
            queryParams = argument;
            int intColumnPageSize = argument.ColumnPageSize;
            if (intColumnPageSize > 0)
            {
                this.ColumnPageSize = intColumnPageSize;
            }
            this.ColumnPageIndex = argument.ColumnPageIndex;
            // Later requests arrive here: parameters and column page are refreshed and the
            // provider stops treating the query as its first.
            this.IsFirstQuery = false;
        }

        protected override DataTable Query(int first, int count)
        {
            string billtypes;
            DataRow kinOutStockConfig = this.GetKinOutStockConfig();

            // With no saved config a default list is used; only the S1/S3 list contains 12 and 46,
            // and classification 1 or 999 appends the 703–805 codes.
            if (kinOutStockConfig == null)
            {
                if (VersionInfo.IsS1OrS3Version())
                {
                    billtypes = "34,45,215,14,17,21,16,126,142,144,161,160,174,188,201,11,305,6,9,-17,-21,-16,139,140,146,-161,-160,173,168,-166,-172,183,187,202,400,401,402,403,12,46";
                }
                else
                {
                    billtypes = "34,45,215,14,17,21,16,126,142,144,161,160,173,188,201,11,305,6,9,-17,-21,-16,139,140,146,-161,-160,174,168,-166,-172,183,187,202,400,401,402,403";
                }

                if (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")
                {
                    billtypes += ",703,704,705,802,803,804,805";
                }

            }
            else
            {
                //从用户自定义中获取显示的单据类型
                billtypes = kinOutStockConfig["BillTypeList"].ToString();
            }
            // ColumnPageIndex is zero-based but the procedure takes a one-based page; when
            // reporting, page 1 with 9999999 rows requests all column groups at once.
            int bPageNo = this.ColumnPageIndex + 1;
            int billPageRow = this.ColumnPageSize;
            if (this.IsReporting)
            {
                bPageNo = 1;
                billPageRow = 9999999;
            }
            // Converts the grid's zero-based row offset into a one-based page: first 20 with count
            // 10 gives ceil(21/10) = 3, and first 0 gives 1. A count of 0 leaves the page at 1 and
            // sends a page size of 0.
            decimal Pos = 1M;
            if (count != 0)
            {
                Pos = Math.Ceiling(((decimal)first + 1M) / (decimal)count);
            }
            SqlDbParameters parms = new SqlDbParameters();
            parms.Add("@OperatorID", SessionManager.EID);
            parms.Add("@StartDate", (string.IsNullOrEmpty(this.queryParams.StartDate) ? DateTime.Now.FirstDayOfMonth_String("yyyy-MM-dd") : this.queryParams.StartDate));
            parms.Add("@EndDate", (string.IsNullOrEmpty(this.queryParams.EndDate) ? DateTime.Today.FormatCN() : this.queryParams.EndDate));
            parms.Add("@parid", this.queryParams.parid.AsEmptyIfNull());
            parms.Add("@KID", this.queryParams.KID.AsEmptyIfNull());
            parms.Add("@PID", this.queryParams.PID.AsEmptyIfNull());
            parms.Add("@PCID", this.queryParams.PCID.AsEmptyIfNull());
            parms.Add("@BrandID", this.queryParams.BrandID.AsEmptyIfNull());
            parms.Add("@StockTypeID", this.queryParams.StockTypeID.AsEmptyIfNull());
            parms.Add("@PageNo", Pos);
            parms.Add("@PageSize", count);
            parms.Add("@PRINT", this.queryParams.Print);
            parms.Add("@intBpageNo", bPageNo);
            parms.Add("@intPageRow", billPageRow);
            parms.Add("@SID", this.queryParams.SID);
            parms.Add("@unitconvert", this.queryParams.UnitConvert.AsEmptyIfNull());
            parms.Add("@billtypes", billtypes);
            // The procedure fills both output parameters, and they are read back from parms after
            // the call.
            parms.Add("@RowCount", 0, DbType.Int32, ParameterDirection.Output);
            parms.Add("@StockColumnCount", 0, DbType.Int32, ParameterDirection.Output);
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                table = context.ExecuteProcedureEx("Web_InOutStockTotalBase", parms);
            }
            SetItemCount(parms.Get<int>("@RowCount"));

            ColumnCount = parms.Get<int>("@StockColumnCount");//启用列数
            // Clone copies only the columns, so queryTable has no rows; ExpandColumn needs only
            // its column names. Reading table[0] and table[1] relies on the procedure returning at
            // least two result sets.
            queryTable = table[0].Clone();
            return table[0];
        }

        public DataTable QueryData()
        {
            return this.queryTable;
        }

        public DataTable QuerySumData()
        {
            return this.table[1];
        }

        public DataRow GetKinOutStockConfig()
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@EID", SessionManager.EID);
                DataTable query = context.QueryDataTable("select * from Sys_StockInOut_Config where EID=@EID", parms);
                if (query != null && query.Rows.Count > 0)
                {
                    return query.Rows[0];
                }
                return null;
            }
        }

        public override void ExpandColumn(ColumnExpandInfo info)
        {
            info.Name = "Customer";//仓库类别
            DataTable queryData = QueryData();
            var kinOutStockConfig = this.GetKinOutStockConfig();
            bool showNQty = true;
            bool showInstock = true;
            bool showOutstock = true;
            bool showstock = true;
            if (kinOutStockConfig != null)
            {
                // Each flag counts as shown only if its text, lowercased, equals "true".
                showNQty = kinOutStockConfig["IsShowNQty"].ToString().ToLower() == "true";
                showInstock = kinOutStockConfig["IsShowInStock"].ToString().ToLower() == "true";
                showOutstock = kinOutStockConfig["IsShowOutStock"].ToString().ToLower() == "true";
                showstock = kinOutStockConfig["IsShowStock"].ToString().ToLower() == "true";
            }
            bool failed = queryData == null;
            if (failed)
            {
                return;
            }
            // Walks the result columns from DtBeginIndex in strides of CustomerCount (4), one
            // column per group. Dropping its last two characters gives the group name, e.g.
            // "North01" becomes "North".
            for (int i = DtBeginIndex; i < queryData.Columns.Count; i = i + CustomerCount)
            {
                string name = queryData.Columns[i].ColumnName;
                name = name.Substring(0, name.Length - 2);
                // Contains keeps each group once, and a name that strips to empty is skipped.
                if (!info.Captions.Contains(name) && !string.Equals(name, string.Empty))
                {
                    // The flags only decide whether a group appears at all: if any is true, all
                    // four fields are added in the fixed order 数量, 入库, 出库, 库存.
                    if (showNQty || showInstock || showOutstock || showstock)
                    {
                        info.Captions.Add(name);
                        info.DataFields.Add(name + "数量");
                        info.DataFields.Add(name + "入库");
                        info.DataFields.Add(name + "出库");
                        info.DataFields.Add(name + "库存");
                    }
                }
            }
        }

        /// <summary>
        /// Copies each column of the totals table's first row into items, skipping names ending in
        /// 成本均价 or unitname, then adds CustomerColCount as _customercount. Nothing is added before
        /// Query has filled table[1].
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            DataTable querySumData = QuerySumData();
            bool failed = querySumData == null;
            if (failed)
            {
                return;
            }
            for (int i = 0; i < querySumData.Columns.Count; i++)
            {
                if (!querySumData.Columns[i].ColumnName.EndsWith("成本均价") && !querySumData.Columns[i].ColumnName.EndsWith("unitname"))
                {
                    items.Add(querySumData.Columns[i].ColumnName, querySumData.Rows[0][querySumData.Columns[i].ColumnName]);
                }
            }
            items.Add("_customercount", this.CustomerColCount);
        }
    }
}
