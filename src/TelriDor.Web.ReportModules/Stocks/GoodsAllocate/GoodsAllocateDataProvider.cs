/*
 * Paged, column-expanding data source for the cargo-location distribution report. Query runs the
 * Web_QueryCargoDistributeList procedure once and keeps its two result tables in the table field:
 * detail rows first, totals second. It also records the row count and the expanded-column count
 * from output parameters. ExpandColumns and AddSummaryItems only read those cached tables, so they
 * find nothing until Query has run. SetQueryParams swaps in new parameters, and the export
 * overrides pass the column and summary lists to StockExpandUtil.
 */
using System.Data;
using Galbenia.Web.Script;
using Galbenia.Web.Models;
using TelriDor.DbConnection;
using TelriDor.Web.ReportModules.Common.ExpandColumn;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using TelriDor.Web.Models;

namespace TelriDor.Web.ReportModules.Stocks.GoodsAllocate
{
    [Serializable]
    public class GoodsAllocateDataProvider : SpExpandColumnListProvider<GoodsAllocatePageParam>
    {

        public GoodsAllocateDataProvider(GoodsAllocatePageParam argument)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, argument, true)
        {

            queryParams = argument;
            //扩展列的单批次组的字段个数（不包括组合列的字段个数）
            this.CustomerCount = 5;

            //默认展示第一个组合列的扩展列
            ColumnPageIndex = 0;
            //扩展列字段的指针（前面关键字段的数均已知为15个）
            CustomerStartIndex = 15;

            // The argument's column page size replaces the base value only when it is positive.
            // Zero or a negative value keeps whatever was set before.
            int pageSize = argument.ColumnPageSize;
            if (pageSize > 0)
            {
                ColumnPageSize = pageSize;
            }

        }

        /// <summary>
        /// Replaces the parameters and the page size the same way the constructor does, then clears
        /// IsFirstQuery.
        /// </summary>
        public override void SetQueryParams(GoodsAllocatePageParam argument)
        {
            //判断是否由分页按扭触发,且不触发重新查询
            queryParams = argument;

            int pageSize = argument.ColumnPageSize;
            if (pageSize > 0)
            {
                ColumnPageSize = pageSize;
            }

            IsFirstQuery = false;
        }

        public override List<Galbenia.Web.Entity.ColumnsInfo> ExportList(List<Galbenia.Web.Entity.ColumnsInfo> list, _ScriptDbItemList dataList)
        {
            return StockExpandUtil.ExportList(list, dataList, "GoodsAllocateDataProvider");
        }

        /// <summary>
        /// The summary values are rebuilt from the cached totals table, not taken from items. An
        /// export before any query therefore merges items with an empty collection.
        /// </summary>
        public override SummaryItemCollection ExportSummaryItems(SummaryItemCollection items)
        {
            SummaryItemCollection sumItems = new SummaryItemCollection();
            AddSummaryItems(sumItems);
            return StockExpandUtil.ExportSummaryItems(items, sumItems);
        }

        /// <summary>
        /// 总的查询方法
        /// </summary>
        /// <param name="first">索引下标</param>
        /// <param name="count">记录数</param>
        protected override DataTable Query(int first, int count)
        {
            // Only a full-data export lifts the limits. Both count and ColumnPageSize become
            // 999999999, and the parameter lines below test for that value to ask for every row
            // and every location column on page 1.
            if (IsReporting)//如果导出
            {
                if (queryParams.FullDataMode)//如果是导出全部数据，则PageIndex参数重置
                {
                    count = 999999999;
                    ColumnPageSize = count;
                }
            }


            SqlDbParameters dbp = new SqlDbParameters();
            dbp.Add("@OperatorID", SessionManager.EID);
            dbp.Add("@SID", queryParams.SID);
            dbp.Add("@KID", queryParams.KID.AsEmptyIfNull());                  //仓库
            dbp.Add("@cargoid", queryParams.CargoID.AsEmptyIfNull());          //货位ID
            dbp.Add("@ParId", queryParams.ParId.AsEmptyIfNull());                //商品类别
            dbp.Add("@PID", queryParams.PID.AsEmptyIfNull());                  //商品
            dbp.Add("@PCID", queryParams.PCID.AsEmptyIfNull());                //品牌类别
            dbp.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());          //品牌
            dbp.Add("@StockTypeID", queryParams.StockTypeID.AsEmptyIfNull());  //货品类型
            dbp.Add("@PageRows", count);
            dbp.Add("@StockPageRows", count == 999999999 ? 999999999 : ColumnPageSize);
            //计算行号
            dbp.Add("@GoPageNo", count == 999999999 ? 1 : Math.Ceiling((decimal)(first + 1) / count));
            dbp.Add("@Flag", 1);
            dbp.Add("@Index", 1);
            dbp.Add("@Sort", queryParams.OrderField.AsEmptyIfNull() + " " + queryParams.OrderType.AsEmptyIfNull());//商品列表排序
            dbp.Add("@unitconvert", queryParams.UnitConvert.AsEmptyIfNull());//转换单位
            //计算列号
            dbp.Add("@StockPageNo", count == 999999999 ? 1 : queryParams.ColumnPageIndex + 1);
            // Both output parameters start at 0 and are read back after the call, giving the
            // expanded-column count and the total row count.
            dbp.Add("@StockColumnCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
            dbp.Add("@PageRowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);//合计数
            dbp.Add("@showzerogoods", queryParams.ShowZeroGoods);
            dbp.Add("@showstopgoods", queryParams.ShowStopGoods);
            dbp.Add("@showzerostock", queryParams.ShowZeroStock);
            using (var db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                table = db.ExecuteProcedureEx("Web_QueryCargoDistributeList", dbp);
            }

            // These reads come after the using block has disposed the context; the output values
            // are taken from dbp itself.
            SetItemCount(dbp.Get<int>("@PageRowCount"));
            ColumnCount = dbp.Get<int>("@StockColumnCount");
            return QueryData();
        }

        /// <summary>
        /// Holds the procedure's result tables. Both slots are null until Query assigns them, which
        /// makes ExpandColumns and AddSummaryItems return early.
        /// </summary>
        DataTable[] table = new DataTable[2];
        private DataTable QueryData()
        {
            return table[0];
        }

        private DataTable QuerySumData()
        {
            return table[1];
        }

        public override void ExpandColumns(ColumnExpandInfoList list)
        {

            // The Customer group is added before the data check, so the list ends with that group
            // even when it gets no captions.
            list.Add(new ColumnExpandInfo() { Name = "Customer" });


            DataTable data = QueryData();
            if (data == null)
            {
                return;
            }

            // Every group in the list gets the same captions and fields, including any group the
            // caller added before this method.
            foreach (ColumnExpandInfo groupInfo in list)
            {
                // Walks the result columns in steps of CustomerCount (5). With 25 columns and a
                // start of 15, groups begin at 15 and 20. With 23 columns, the group at 20 has
                // only 3 columns left; 3 / 5 = 0, so the loop stops instead of reading a partial
                // group.
                for (int index = DtBeginIndex; index < data.Columns.Count; index += CustomerCount)
                {
                    if ((data.Columns.Count - index) / CustomerCount < 1)
                    {
                        break;
                    }

                    string caption = data.Columns[index].ColumnName; //warehousename
                    caption.Remove(0, caption.Length - 4);
                    // The first column of each group is expected to end in a four-character
                    // suffix, so dropping the last four characters leaves the location caption. A
                    // column name shorter than four characters makes Substring throw.
                    caption = caption.Substring(0, caption.Length - 4);

                    // Five data fields per location match CustomerCount. Each is the caption plus
                    // a fixed suffix, so they line up with result columns only if the procedure
                    // names its columns the same way.
                    groupInfo.Captions.Add(caption); //批次显示方案1
                    //字段名不能有空格
                    string keyname = caption + "账面库存";
                    groupInfo.DataFields.Add(keyname);//只显示仓库自己的账面库存
                    keyname = caption + "浮动数量";
                    groupInfo.DataFields.Add(keyname);//每个仓库对应一个浮动数量

                    keyname = caption + "成本均价";
                    groupInfo.DataFields.Add(keyname);//每个仓库对应一个成本均价

                    keyname = caption + "成本金额";
                    groupInfo.DataFields.Add(keyname);//每个仓库对应一个成本金额

                    keyname = caption + "自定义辅助数量";
                    groupInfo.DataFields.Add(keyname);//每个仓库对应一个自定义辅助数量


                }
            }
        }

        /// <summary>
        /// Totals come from the second result table. Each column's value in row 0 is added under
        /// that column's name, and columns ending in the average-cost, unitname or basename
        /// suffixes are skipped. An empty totals table would throw on Rows[0].
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            DataTable sumdata = QuerySumData();
            if (sumdata == null)
            {
                return;
            }

            for (int i = 0; i < sumdata.Columns.Count; i++)
            {
                if (sumdata.Columns[i].ColumnName.EndsWith("成本均价") || sumdata.Columns[i].ColumnName.EndsWith("unitname") || sumdata.Columns[i].ColumnName.EndsWith("basename"))
                {
                    continue;
                }
                items.Add(sumdata.Columns[i].ColumnName, sumdata.Rows[0][sumdata.Columns[i].ColumnName]); //账面数量、条码量、差异数(总计)
                items.Add("usercode", null);
                items.Add("fullname", null);
            }

            // Added once after the loop, so the page also receives CustomerColCount under the
            // _customercount key.
            items.Add("_customercount", CustomerColCount);
        }
    }

}
