/*
 * Builds the goods-distribution line report, whose per-group columns are paged alongside its rows.
 * Query calls Web_QueryCargoDistributeLine and keeps two of the returned tables in the table
 * field: the data rows and the totals. ExpandColumns and AddSummaryItems read those stored tables.
 * Until Query has run, both entries are null, so ExpandColumns adds only an empty Customer entry
 * and AddSummaryItems adds nothing. The row count and group-column count come back through output
 * parameters and feed SetItemCount and ColumnCount.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Entity;
using Galbenia.Web.Models;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Common.ExpandColumn;
using TelriDor.Web.Core.Pages;
using JalviTec.ORM;
using System.Data.SqlClient;

namespace TelriDor.Web.ReportModules.Stocks.GoodsAllocate
{
    [Serializable]
    public class GoodsAllocateLineDataProvider : SpExpandColumnListProvider<GoodsAllocateLinePageParam>
    {
        /// <summary>
        /// Index 0 holds the data table and index 1 the totals table, which is read through its
        /// first row; every Query call replaces both.
        /// </summary>
        private DataTable[] table = new DataTable[2];
       
        public GoodsAllocateLineDataProvider(GoodsAllocateLinePageParam argument) : base(ConnectionUtils.GetSessionConnectionString, argument, true) {

            {
                this.IsFirstQuery = false;
                this.queryParams = argument;

                // CustomerCount is the width of one group: five result columns, matching the five
                // data fields that ExpandColumns adds for each group.
                CustomerCount = 5;
                ColumnPageIndex = 0;
                CustomerStartIndex = 15;

                // A column page size of zero or less leaves the base value in place; only a
                // positive size from the request is applied.
                int cps = argument.ColumnPageSize;

                if (cps > 0)
                {
                    this.ColumnPageSize = cps;
                }

            }
        }

        public override void SetQueryParams(GoodsAllocateLinePageParam argument) {
            {
                // Replaces all stored parameters, then applies the same positive-only rule for
                // ColumnPageSize as the constructor.
                this.queryParams = argument;

                int cps = argument.ColumnPageSize;

                if (cps > 0)
                {
                    this.ColumnPageSize = cps;
                }

            }
        }

        #region 导入导出列表 主表名

        public override List<ColumnsInfo> ExportList(List<ColumnsInfo> list, _ScriptDbItemList dataList)
        {
            // The provider name is passed to StockExpandUtil as the key for the export column
            // list.
            return StockExpandUtil.ExportList(list, dataList, "GoodsAllocateLineDataProvider");
        }

        public override SummaryItemCollection ExportSummaryItems(SummaryItemCollection items)
        {
            // A fresh collection is filled from the current totals table and handed, together with
            // the incoming items, to StockExpandUtil, which returns the result.
            SummaryItemCollection itemc = new SummaryItemCollection();

            AddSummaryItems(itemc);
            return StockExpandUtil.ExportSummaryItems(items, itemc);
        }

        #endregion

        protected override DataTable Query(int first, int count) {
            // Full-data mode applies only while reporting. count becomes 999999999 and is also set
            // as ColumnPageSize, and that value later selects page 1 for both rows and columns.
            if (this.IsReporting && this.queryParams.FullDataMode)
            {
                count = 999999999;
                this.ColumnPageSize = count;
            }

            SqlDbParameters parameter = new SqlDbParameters();

            parameter.Add("@OperatorID", SessionManager.EID);
            parameter.Add("@SID", queryParams.SID);
            parameter.Add("@KID", queryParams.KID.AsEmptyIfNull());
            parameter.Add("@cargoid", queryParams.CargoID.AsEmptyIfNull());
            parameter.Add("@PID", queryParams.PID.AsEmptyIfNull());
            parameter.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
            parameter.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            parameter.Add("@StockTypeID", queryParams.StockTypeID.AsEmptyIfNull());
            parameter.Add("@PageRows", count);
            // The page number is 1-based: ceil((first + 1) / count). For example, first 40 and
            // count 20 give ceil(41 / 20) = 3. count must be non-zero, because decimal division by
            // zero throws.
            parameter.Add("@GoPageNo", count == 999999999 ? 1 : Math.Ceiling(((decimal)first + 1) / count));
            parameter.Add("@PageRowCount", 0, System.Data.DbType.Int32, ParameterDirection.Output);
            parameter.Add("@Flag", 1);
            parameter.Add("@Index", 1);
            // Joins the order field and direction with one space, so a field of name and a
            // direction of asc give name asc.
            parameter.Add("@Sort", queryParams.OrderField.AsEmptyIfNull() + " " + queryParams.OrderType.AsEmptyIfNull());
            parameter.Add("@unitconvert", queryParams.UnitConvert.AsEmptyIfNull());
            parameter.Add("@szEntryCode", queryParams.EntryCode.AsEmptyIfNull());
            parameter.Add("@ParId", queryParams.ParId.AsEmptyIfNull());
            parameter.Add("@UserCode", queryParams.UserCode.AsEmptyIfNull());
            parameter.Add("@FullName", queryParams.FullName.AsEmptyIfNull());
            // Outside full-data mode, the column page size is ColumnPageSize and the column page
            // number is the request's 0-based ColumnPageIndex plus one.
            parameter.Add("@StockPageRows", count == 999999999 ? 999999999 : ColumnPageSize);
            parameter.Add("@StockPageNo", count == 999999999 ? 1 : queryParams.ColumnPageIndex + 1);
            parameter.Add("@StockColumnCount", 0, System.Data.DbType.Int32, ParameterDirection.Output);
            parameter.Add("@Standard", queryParams.Standard.AsEmptyIfNull());
            parameter.Add("@Type", queryParams.Type.AsEmptyIfNull());
            parameter.Add("@ProducingArea", queryParams.ProducingArea.AsEmptyIfNull());
            parameter.Add("@showzerogoods", queryParams.ShowZeroGoods);
            parameter.Add("@showstopgoods", queryParams.ShowStopGoods);
            parameter.Add("@showzerostock", queryParams.ShowZeroStock);

            // The factory is resolved from the IoC container here, and ExecuteProcedureEx returns
            // an array of tables, of which this class reads the first two.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                table = context.ExecuteProcedureEx("Web_QueryCargoDistributeLine", parameter);
            }

            // The output values are read after the context is disposed: @PageRowCount sets the
            // total row count for paging, and @StockColumnCount sets ColumnCount.
            SetItemCount(parameter.Get<int>("@PageRowCount"));
            ColumnCount = parameter.Get<int>("@StockColumnCount");

            return table[0];
        }

        private DataTable QueryData() {
            return table[0];
        }

        private DataTable QuerySumData() {
            return table[1];
        }

        public override void ExpandColumns(ColumnExpandInfoList list) {
            // The Customer entry is added before the loop, so the loop below fills it along with
            // any entries already in the list.
            list.Add(new ColumnExpandInfo() {
                Name = "Customer"
            });
            DataTable dt = QueryData();

            if (dt == null) {
                return;
            }

            foreach (ColumnExpandInfo item in list) {
                // Walks the data columns in steps of CustomerCount, starting at DtBeginIndex, and
                // stops when fewer than CustomerCount columns remain. For example, 27 columns read
                // from index 15 give groups at 15 and 20, and then (27 - 25) / 5 = 0 ends the
                // walk.
                for (int i = DtBeginIndex; i < dt.Columns.Count; i += CustomerCount)
                {
                    if ((dt.Columns.Count - i) / CustomerCount < 1)
                    {
                        break;
                    }

                    string name = dt.Columns[i].ColumnName;
                    name.Remove(0, name.Length - 4);
                    // The group name is the first column's name minus its last four characters, so
                    // a 10-character name yields its first 6; a name shorter than four characters
                    // makes Substring throw.
                    name = name.Substring(0, name.Length - 4);

                    // Adds one caption per group and five data fields, each named by appending a
                    // fixed suffix to the group name.
                    item.Captions.Add(name);
                    item.DataFields.Add(name + "账面库存");
                    item.DataFields.Add(name + "浮动数量");
                    item.DataFields.Add(name + "成本均价");
                    item.DataFields.Add(name + "成本金额");
                    item.DataFields.Add(name + "自定义辅助数量");
                }

            }
        }

        public override void AddSummaryItems(SummaryItemCollection items) {
            DataTable dt = QuerySumData();
            if (dt == null) {
                return;
            }

            // Each totals column becomes a summary item keyed by its column name, with the value
            // from the first row, except average-cost and unitname columns; the table therefore
            // needs at least one row.
            for (int i = 0; i < dt.Columns.Count; i++) {
                if (!dt.Columns[i].ColumnName.EndsWith("成本均价") && !dt.Columns[i].ColumnName.EndsWith("unitname"))
                {
                    items.Add(dt.Columns[i].ColumnName, dt.Rows[0][dt.Columns[i].ColumnName]);
                }
            }
            // _customercount is added after the column values and takes its value from
            // CustomerColCount.
            items.Add("_customercount", CustomerColCount);
        }
    }
}
