/*
 * Serves paged in/out stock rows whose stock columns expand sideways in groups of four. Query
 * chooses the bill-type list, computes the row and column pages, calls Web_InOutStockTotal, and
 * keeps its two result tables: data rows first, totals second. ExpandColumn reads the column
 * layout kept from the first table, and AddSummaryItems reads the totals table. Both depend on
 * Query having run; until then queryTable is null and both slots of table are null.
 */
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Common.ExpandColumn;
using System;
using System.Data;
using DbType = System.Data.DbType;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Stocks.KinOutStock.Line
{
    [Serializable]
    public class KinOutStockLineDataProvider : SpExpandColumnProvider<KinOutStockLinePageParam>
    {
        public KinOutStockLineDataProvider(KinOutStockLinePageParam argument) : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
            IsFirstQuery = false;
            queryParams = argument;

            // Four fields per group match the four data fields ExpandColumn adds for each caption.
            CustomerCount = 4;
            ColumnPageIndex = 0; //% 列的当前页
            CustomerStartIndex = 9; //% 当前第9列开始表示数据
            int colSize = argument.ColumnPageSize;
            // A page size of zero or less leaves the inherited ColumnPageSize in place.
            if (colSize > 0)
            {
                ColumnPageSize = colSize;
            }
        }

        public override void SetQueryParams(KinOutStockLinePageParam argument)
        {
            // This keeps the argument reference itself, unlike the in-memory providers, and also
            // takes the requested column page.
            queryParams = argument;
            int colSize = argument.ColumnPageSize;
            if (colSize > 0)
            {
                ColumnPageSize = colSize;
            }
            ColumnPageIndex = argument.ColumnPageIndex;
        }

        private DataTable queryTable;
        private DataTable[] table = new DataTable[2];

        protected override DataTable Query(int first, int count)
        {
            string sBillTypeList = "";
            DataRow dr = GetKinOutStockConfig();
            // With no config row, a built-in code list is used. The two version lists place 173
            // and 174 differently, and the S1/S3 list also ends with 12 and 46; ProdcutClassify
            // "1" or "999" appends seven further codes.
            if (dr == null)
            {
                if (VersionInfo.IsS1OrS3Version())
                {
                    sBillTypeList = "34,45,215,14,17,21,16,126,142,144,161,160,174,188,201,11,305,6,9,-17,-21,-16,139,140,146,-161,-160,173,168,-166,-172,183,187,202,400,401,402,403,12,46";

                }
                else
                {
                    sBillTypeList = "34,45,215,14,17,21,16,126,142,144,161,160,173,188,201,11,305,6,9,-17,-21,-16,139,140,146,-161,-160,174,168,-166,-172,183,187,202,400,401,402,403";
                }
                if (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")
                {
                    sBillTypeList += ",703,704,705,802,803,804,805";
                }
            }
            else
            {
                sBillTypeList = dr["BillTypeList"].ToString();
            }
            // Normally 5 column groups per column page; when IsReporting is set, the column page
            // resets to the first and the large row limit returns all groups at once.
            int intBpageRow = 5;
            if (IsReporting)
            {
                ColumnPageIndex = 0;
                intBpageRow = 9999999;
            }
            // Converts the zero-based first row into a one-based page: first 40 with count 20
            // gives ceiling(41/20) = 3, and first 0 gives 1. With count 0 the page stays 1.
            var pageIndex = 1m;
            if (count != 0)
            {
                pageIndex = Math.Ceiling((first + 1m) / count);
            }

            var dbSqlParameters = new SqlDbParameters();
            dbSqlParameters.Add("@chvOperator", SessionManager.EID);
            dbSqlParameters.Add("@Startdate", queryParams.StartDate.AsEmptyIfNull());
            dbSqlParameters.Add("@Enddate", queryParams.EndDate.AsEmptyIfNull());
            dbSqlParameters.Add("@ParId", queryParams.ParId.AsEmptyIfNull());
            dbSqlParameters.Add("@PID", queryParams.PID.AsEmptyIfNull());
            dbSqlParameters.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
            dbSqlParameters.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            dbSqlParameters.Add("@StockTypeID", queryParams.StockTypeID.AsEmptyIfNull());
            dbSqlParameters.Add("@PageNo", pageIndex);
            dbSqlParameters.Add("@PageSize", count);
            // The procedure takes a one-based column page, so ColumnPageIndex, which starts at 0,
            // is shifted by one.
            dbSqlParameters.Add("@intBpageNo", ColumnPageIndex + 1);
            dbSqlParameters.Add("@intPageRow", intBpageRow);
            dbSqlParameters.Add("@strShowStock", queryParams.ShowStock);
            dbSqlParameters.Add("@SID", UserInfoSetting.SID);
            dbSqlParameters.Add("@unitconvert", queryParams.UnitConvert.AsEmptyIfNull());
            dbSqlParameters.Add("@billtypes", sBillTypeList);
            dbSqlParameters.Add("@usercode", queryParams.UserCode.AsEmptyIfNull());
            dbSqlParameters.Add("@fullname", queryParams.FullName.AsEmptyIfNull());
            dbSqlParameters.Add("@entrycode", queryParams.EntryCode.AsEmptyIfNull());
            dbSqlParameters.Add("@ProducingArea", queryParams.ProducingArea.AsEmptyIfNull());
            dbSqlParameters.Add("@Type", queryParams.Type.AsEmptyIfNull());
            dbSqlParameters.Add("@Standard", queryParams.Standard.AsEmptyIfNull());
            // Both output values are read after the call to set the paging row count and
            // ColumnCount.
            dbSqlParameters.Add("@RowCount", 0, DbType.Int32, ParameterDirection.Output);
            dbSqlParameters.Add("@StockColumnCount", 0, DbType.Int32, ParameterDirection.Output);

            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // Result index 0 holds the row data and index 1 the totals, which is the layout
                // QuerySumData relies on.
                this.table = context.ExecuteProcedureEx("Web_InOutStockTotal", dbSqlParameters, null, null, CommandType.StoredProcedure);
            }
            SetItemCount(dbSqlParameters.Get<int>("@RowCount"));
            this.ColumnCount = dbSqlParameters.Get<int>("@StockColumnCount");
            // Clone copies only the column layout, without rows, for ExpandColumn to read the
            // names from.
            queryTable = table[0].Clone();
            return table[0];
        }

        public DataTable QueryData()
        {
            return queryTable;
        }

        public DataTable QuerySumData()
        {
            return table[1];//% 第2个为汇总表
        }
        public DataRow GetKinOutStockConfig()
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var param = new SqlDbParameters();
                param.Add("@EID", SessionManager.EID);
                // Callers treat a null row as "show everything" and fall back to the built-in
                // bill-type list.
                var dr = context.ExecuteFirstRowSQL("select * from Sys_StockInOut_Config where EID=@EID", param, null, null);

                return dr;
            }

        }
        public override void ExpandColumn(ColumnExpandInfo info)
        {
            info.Name = "Customer";
            DataRow dr = GetKinOutStockConfig();
            DataTable dt = QueryData();     //%获取当前查询到的表
            bool isShown = true;
            bool isShowIn = true;
            bool isShowOut = true;
            bool isShowStock = true;
            if (dr != null)
            {
                // Comparing text makes DBNull or any value other than "true" count as hidden.
                isShown = dr["IsShowNQty"].ToString().ToLower() == "true";
                isShowIn = dr["IsShowInStock"].ToString().ToLower() == "true";
                isShowOut = dr["IsShowOutStock"].ToString().ToLower() == "true";
                isShowStock = dr["IsShowStock"].ToString().ToLower() == "true";
            }
            if (dt == null)
            {
                return;
            }
            // Steps from DtBeginIndex in strides of CustomerCount (4). The first column of each
            // group, minus its last two characters, becomes the caption: a column "X数量" gives
            // caption "X" and fields "X数量", "X入库", "X出库" and "X库存".
            for (int i = DtBeginIndex; i < dt.Columns.Count; i += CustomerCount)
            {
                var col = dt.Columns[i].ColumnName;
                col = col.Substring(0, col.Length - 2);
                // Duplicate and empty captions are skipped, and nothing is added when all four
                // show flags are false.
                if (!info.Captions.Contains(col) && !Equals(col, string.Empty) && (isShown | isShowIn | isShowOut | isShowStock))
                {
                    info.Captions.Add(col);
                    info.DataFields.Add(col + "数量");
                    info.DataFields.Add(col + "入库");
                    info.DataFields.Add(col + "出库");
                    info.DataFields.Add(col + "库存");
                }
            }
        }
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            var dataTable = QuerySumData();
            if (dataTable == null)
            {
                return;
            }
            for (int colIndex = 0; colIndex < dataTable.Columns.Count; colIndex++)
            {
                // Columns ending in "成本均价" or "unitname" are skipped; every other column adds its
                // value from row 0, which must exist.
                if (!dataTable.Columns[colIndex].ColumnName.EndsWith("成本均价") && !dataTable.Columns[colIndex].ColumnName.EndsWith("unitname"))
                {
                    items.Add(dataTable.Columns[colIndex].ColumnName, dataTable.Rows[0][dataTable.Columns[colIndex].ColumnName]);
                }
            }
            items.Add("_customercount", CustomerColCount);

        }
    }
}
