/*
 * Fetches a stock distribution report paged two ways, rows by first and count and column groups by
 * ColumnPageIndex and ColumnPageSize, through the Web_QueryStockDistributingLine procedure. Query
 * stores both result tables in the table field, detail at index 0 and summary at 1, and records
 * the row and column totals the procedure reports. ExpandColumn and AddSummaryItems then read
 * those stored tables, so they only see data after a Query; before one they return without adding
 * anything.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.ReportModules.Common.ExpandColumn;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Stocks.StockDistribute.StockDistributeLine
{
    [Serializable]
    public class StockDistributeLineDataProvider : SpExpandColumnProvider<StockDistributeLinePageParam>
    {
        private DataTable[] table = new DataTable[2];

        public StockDistributeLineDataProvider(StockDistributeLinePageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
            queryParams = argument;

            // Groups of five columns start at column 17; ExpandColumn steps through the detail
            // table with these values, matching the five DataFields it adds per caption.
            CustomerCount = 5;
            ColumnPageIndex = 0;
            CustomerStartIndex = 17;

            // A size of zero or less keeps the base class's column page size.
            int size = argument.ColumnPageSize;
            if (size > 0)
            {
                this.ColumnPageSize = size;//一页移动几个客户
            }

            IsFirstQuery = false;
        }

        public override List<Galbenia.Web.Entity.ColumnsInfo> ExportList(List<Galbenia.Web.Entity.ColumnsInfo> list, Galbenia.Web.Models._ScriptDbItemList dataList)
        {
            return StockExpandUtil.ExportList(list, dataList, "StockDistributeLineDataProvider");
        }

        public override Galbenia.Web.Script.SummaryItemCollection ExportSummaryItems(Galbenia.Web.Script.SummaryItemCollection items)
        {
            // Builds a fresh summary set from the last Query's summary table and lets
            // StockExpandUtil combine it with the incoming items.
            Galbenia.Web.Script.SummaryItemCollection summaryItems = new Galbenia.Web.Script.SummaryItemCollection();
            AddSummaryItems(summaryItems);
            return StockExpandUtil.ExportSummaryItems(items, summaryItems);
        }

        /// <summary>
        /// 更新查询条件
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(StockDistributeLinePageParam argument)
        {
            queryParams = argument;

            // 如果设置了列移动的页的数量
            int size = argument.ColumnPageSize;
            if (size > 0)
            {
                this.ColumnPageSize = size;
            }

            // Unlike ColumnPageSize, the column page index is always taken from the argument; the
            // constructor instead starts at 0.
            this.ColumnPageIndex = argument.ColumnPageIndex;
        }

        protected override DataTable Query(int first, int count)
        {
            // When IsReporting and FullDataMode are both true, row and column paging are lifted to
            // 999999999, and the parameters below then send page 1 for both.
            if (this.IsReporting && queryParams.FullDataMode)
            {
                count = 999999999;
                this.ColumnPageSize = count;
            }

            string proceName = "";
            // PageNo turns the zero-based first row into a one-based page: first 40 with count 20
            // gives ceil(41/20) = 3, first 0 gives 1. StockPageNo likewise adds 1 to
            // ColumnPageIndex, and the sort value is SortField and SortType joined by a space.
            SqlDbParameters spp = new SqlDbParameters()
            {

                { "@OperatorID", SessionManager.EID},
                { "@PID", queryParams.PID},
                { "@PCID", queryParams.PCID},
                { "@BrandID", queryParams.BrandID},
                { "@UserCode", queryParams.UserCode.AsEmptyIfNull()},
                { "@FullName", queryParams.FullName.AsEmptyIfNull()},
                { "@fzsl", queryParams.DisplayQty},
                { "@cbjj", queryParams.IsDisplayCostPrice},
                 {"@cbje", queryParams.IsDisplayCostTotal },
                { "@GoFlag", 0},
                { "@Flag", 1},
                { "@Index", 1},
                { "@sort", queryParams.SortField.AsEmptyIfNull() + " " + queryParams.SortType.AsEmptyIfNull()},
                { "@showzerostock", queryParams.ShowZeroStock },
                { "@showzerogoods", queryParams.ShowZeroGoods  },
                { "@showstopgoods", queryParams.ShowStopGoods  },
                { "@KID", queryParams.KID.AsEmptyIfNull()  },
                { "@WID", queryParams.WID.AsEmptyIfNull()  },
                { "@DealBID", queryParams.DealBID.AsEmptyIfNull()  },
                { "@SID", queryParams.SID.AsEmptyIfNull() },
                { "@unitconvert", queryParams.UnitConvert.AsEmptyIfNull() },
                { "@szEntryCode", queryParams.EntryCode.AsEmptyIfNull()},
                { "@Standard", queryParams.Standard.AsEmptyIfNull() },
                { "@Type", queryParams.Type.AsEmptyIfNull() },
                { "@ProducingArea", queryParams.ProducingArea.AsEmptyIfNull() },
                { "@ShowZeroWID", queryParams.ShowZeroWID },
                { "@ShowZeroDealBID", queryParams.ShowZeroDealBID },
                { "@QueryWID", queryParams.QueryWID },
                { "@QueryDealBID", queryParams.QueryDealBID },
                
                { "@PageRowCount", 0, DbType.Int32,ParameterDirection.Output},
                { "@StockColumnCount", 0, DbType.Int32,ParameterDirection.Output},
                { "@PageRows", count },
                { "@PageNo", count == 999999999? 1 : (int)Math.Ceiling(((decimal)first + 1) / (decimal)count) },//查询数据的主页面页码从1开始
                { "@StockPageNo", count == 999999999? 1 : this.ColumnPageIndex + 1 },//查询库存主页面页码从1开始
                { "@StockPageRow", count == 999999999 ? 999999999 : this.ColumnPageSize },

            };

            proceName = "Web_QueryStockDistributingLine";

            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // This result replaces the table array that QueryData and QuerySumData return.
                table = context.ExecuteProcedureEx(proceName, spp);
            }
            // PageRowCount feeds SetItemCount and StockColumnCount sets ColumnCount.
            SetItemCount(spp.Get<int>("@PageRowCount"));
            this.ColumnCount = spp.Get<int>("@StockColumnCount");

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
        public override void ExpandColumn(Galbenia.Web.Script.ColumnExpandInfo info)
        {
            info.Name = "Customer";
            DataTable dt = QueryData();

            if (dt == null) return;

            // Each step moves one group of CustomerCount columns; the group's first column name
            // minus its last four characters is the caption, so "K1账面库存" gives "K1", which yields
            // K1账面库存, K1浮动数量, K1成本均价, K1成本金额 and K1自定义辅助数量.
            for (int i = this.CustomerStartIndex; i < this.DtEndIndex; i += this.CustomerCount)
            {
                string capTion = dt.Columns[i].ColumnName;
                capTion = capTion.Substring(0, capTion.Length - 4);

                // Empty captions and ones already added are skipped, so a repeated group adds no
                // duplicate fields.
                if (!info.Captions.Contains(capTion) && !string.Equals(capTion, string.Empty))
                {
                    info.Captions.Add(capTion);
                    info.DataFields.Add(capTion + "账面库存");
                    info.DataFields.Add(capTion + "浮动数量");
                    info.DataFields.Add(capTion + "成本均价");
                    info.DataFields.Add(capTion + "成本金额");
                    info.DataFields.Add(capTion + "自定义辅助数量");
                }
            }

        }
        public override void AddSummaryItems(Galbenia.Web.Script.SummaryItemCollection items)
        {
            DataTable Table = this.QuerySumData();

            if (Table == null) return;

            // Every summary column becomes an item valued from the first row, except names ending
            // in 成本均价 or unitname; _customercount is added afterwards from CustomerColCount.
            for (int i = 0; i < Table.Columns.Count; i++)
            {
                if (!Table.Columns[i].ColumnName.EndsWith("成本均价") && !Table.Columns[i].ColumnName.EndsWith("unitname"))
                    items.Add(Table.Columns[i].ColumnName, Table.Rows[0][Table.Columns[i].ColumnName]);
            }
            items.Add("_customercount", this.CustomerColCount);
        }
    }
}
