/*
 * Serves the tree-style stock distribution report, where each product row carries repeating groups
 * of five per-location columns after its fixed columns. The page controller fills the view
 * context, and its constructor loads the columns this EID may see. StockDistributeTreeDataProvider
 * calls the stored procedure Web_QueryStockDistributingList with both row paging and column (stock
 * page) paging, keeping the returned detail and sum tables in a field. Query has to run before
 * ExpandColumns, AddSummaryItems and the export overrides, because they read those stored tables;
 * SetQueryParams swaps in new filters between queries. StockDistributeTreePageParam carries the
 * filters and paging values.
 */
using Galbenia.Web;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Common;
using TelriDor.Web.ReportModules.Common.ExpandColumn;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using Galbenia.Web.Entity;
using Galbenia.Web.Models;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using System;
using System.Linq;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.DbConnection;

namespace TelriDor.Web.ReportModules.Stocks.StockDistribute.StockDistributeTree
{
    /// <summary>
    /// 库存分布（树型）
    /// </summary>
    public class StockDistributeTree : ReportBaseController<StockDistributeTreePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The provider is built from the parameters bound by base.Initialize, so this must
            // come after that call.
            Context["detail"] = new StockDistributeTreeDataProvider(pageParams);
            Context["showStockQty"] = true;
            Context["priceVisible"] = true;
            Context["totalVisible"] = true;
            Context["isExport"] = LimitSetting.LIMIT_GOODS_DISTRIBUTING_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_GOODS_DISTRIBUTING_PRINT;

            Context["IsDoubleUnit"] = UserConfigSetting.DoubleUnit;
            // True only when the classification setting is exactly "1" or "999".
            Context["ProdcutClassify"] = SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999";
            if (UserConfigSetting.DoubleUnit)
            {
                // Sort options as "key=label" pairs, where the keys are the result-set field
                // names; floatqty is offered only in double-unit mode.
                Context["ListItems"] = "qty=按总计账面库存排序,floatqty=按浮动数量排序,price=按成本均价排序,total=按成本金额排序,usercode=按商品编号排序,fullname=按商品名称排序";
            }
            else
            {
                Context["ListItems"] = "qty=按总计账面库存排序,price=按成本均价排序,total=按成本金额排序,usercode=按商品编号排序,fullname=按商品名称排序";
            }
        }

        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// Resolves the shared service and, per EID, loads the grid columns allowed for the
        /// "stockDistributing" report into DtColumns before any request handling.
        /// </summary>
        public StockDistributeTree() : base()
        {
            PublicAppService = Resolve<IPublicAppService>();
            //获取可见性列
            DtColumns = PublicAppService.GetReportGridVisibleControlRight("stockDistributing", SessionManager.EID);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_GOODS_DISTRIBUTING_SEARCH",
                PageTitle = "库存分布树形表"
            };
        }


        [WebMethod]
        public HashObject GetConfig()
        {
            // Same logic as the line page: each flag defaults to true, a stored false turns it
            // off, and the floating and custom assist flags also need double units.
            bool isshowfloat = true;
            bool showcost = true;
            bool isshowcustomassistqty = true;
            HashObject ht = new HashObject();

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@EID", SessionManager.EID);
                p.Add("@REPORTTYPE", 0);

                DataRow row = dbContext.ExecuteFirstRowSQL("select * from Sys_StockDistribute_Config where REPORTTYPE=@REPORTTYPE and eid=@EID", p);
                if (row != null)
                {
                    if (!Convert.ToBoolean(row["IsShowFloatQty"]))
                    {
                        isshowfloat = false;
                    }
                    if (!Convert.ToBoolean(row["IsShowCost"]))
                    {
                        showcost = false;
                    }
                    if (!Convert.ToBoolean(row["IsShowCustomassistQty"]))
                    {
                        isshowcustomassistqty = false;
                    }
                }
                ht["isshowfloat"] = isshowfloat && UserConfigSetting.DoubleUnit;
                ht["showcost"] = showcost;
                ht["isshowcustomassistqty"] = isshowcustomassistqty && UserConfigSetting.DoubleUnit;
                return ht;
            }
        }
    }

    [System.Serializable]
    public class StockDistributeTreeDataProvider : SpExpandColumnListProvider<StockDistributeTreePageParam>
    {
        /// <summary>
        /// Holds the tables from the last Query call: index 0 is the detail rows and index 1 the
        /// sums. Until Query runs both entries are null, which the null checks in ExpandColumns and
        /// AddSummaryItems rely on.
        /// </summary>
        private DataTable[] table = new DataTable[2];
        public StockDistributeTreeDataProvider(StockDistributeTreePageParam param)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, param, true)
        {
            queryParams = param;
            // Five columns per location group, matching the five DataFields added for each group
            // in ExpandColumns.
            CustomerCount = 5;
            ColumnPageIndex = 0;
            CustomerStartIndex = 20;
            int pageSize = param.ColumnPageSize;
            // A non-positive ColumnPageSize keeps the base class's column page size.
            if (pageSize > 0)
            {
                this.ColumnPageSize = pageSize;
            }
        }

        public override List<ColumnsInfo> ExportList(List<ColumnsInfo> list, _ScriptDbItemList dataList)
        {
            return StockExpandUtil.ExportList(list, dataList, nameof(StockDistributeTreeDataProvider));
        }

        /// <summary>
        /// Builds the summary from the stored sum table through AddSummaryItems and lets
        /// StockExpandUtil merge it with the items passed in.
        /// </summary>
        public override SummaryItemCollection ExportSummaryItems(SummaryItemCollection items)
        {
            SummaryItemCollection summaryItems = new SummaryItemCollection();
            this.AddSummaryItems(summaryItems);

            return StockExpandUtil.ExportSummaryItems(items, summaryItems);
        }

        /// <summary>
        /// Replaces the filter set for the next Query and marks that the first query is done.
        /// ColumnPageSize is only overwritten when the new value is positive.
        /// </summary>
        public override void SetQueryParams(StockDistributeTreePageParam argument)
        {
            this.queryParams = argument;
            int pageSize = argument.ColumnPageSize;
            if (pageSize > 0)
            {
                this.ColumnPageSize = pageSize;
            }
            this.queryParams.pageNo = argument.pageNo;
            this.queryParams.ParID = argument.ParID;
            this.queryParams.PID = argument.PID;
            this.queryParams.KID = argument.KID;
            this.queryParams.WID = argument.WID;
            this.queryParams.DealBID = argument.DealBID;
            this.queryParams.StockPageNo = argument.StockPageNo;
            this.queryParams.UnitConvert = argument.UnitConvert;
            this.queryParams.Sort = argument.Sort;
            this.queryParams.ShowZeroGoods = argument.ShowZeroGoods;
            this.queryParams.PCID = argument.PCID;
            this.queryParams.OrderType = argument.OrderType;
            this.queryParams.OrderField = argument.OrderField;
            this.queryParams.PFullName = argument.PFullName;
            this.queryParams.EntryCode = argument.EntryCode;
            this.queryParams.UserCode = argument.UserCode;
            this.queryParams.IsPagerClick = argument.IsPagerClick;
            this.IsFirstQuery = false;
        }

        protected override DataTable Query(int first, int count)
        {
            // In full-data reporting mode everything goes out in one pass: count becomes the
            // 999999999 marker, and the comparisons below then force page 1, stock page 1 and
            // unlimited stock rows.
            if (this.IsReporting && queryParams.FullDataMode)
            {
                count = 999999999;
                this.ColumnPageSize = count;
            }
            // One-based row page. For example, first=20 and count=10 give ceil(21/10)=3. When
            // count is 0 it stays 1, which also avoids dividing by zero.
            var pageNo = Decimal.One;
            if (count != 0)
            {
                pageNo = System.Math.Ceiling((first + Decimal.One) / count);
            }
            var p = new SqlDbParameters();
            p.Add("@OperatorID", SessionManager.EID);
            p.Add("@ParID", queryParams.ParID);
            p.Add("@PID", queryParams.PID);
            p.Add("@PageNo", count == 999999999 ? Decimal.One : pageNo);
            // Stock columns are paged separately from rows, using ColumnPageSize unless the
            // full-data marker is set.
            p.Add("@StockPageRows", count == 999999999 ? 999999999 : this.ColumnPageSize);
            p.Add("@PageSize", count);
            p.Add("@fzsl", queryParams.DisplayQty);
            p.Add("@cbjj", queryParams.IsDisplayCostPrice);
            p.Add("@cbje", queryParams.IsDisplayCostTotal);

            p.Add("@Flag", 1);
            p.Add("@Index", 1);
            // queryParams.pageNo is sent plus one, so a pageNo of 0 asks the procedure for stock
            // page 1.
            p.Add("@StockPageNo", count == 999999999 ? 1 : this.queryParams.pageNo + 1);

            p.Add("@KID", queryParams.KID.AsEmptyIfNull());
            p.Add("@WID", queryParams.WID.AsEmptyIfNull());
            p.Add("@DealBID", queryParams.DealBID.AsEmptyIfNull());
            p.Add("@SID", queryParams.SID.AsEmptyIfNull());
            p.Add("@unitconvert", queryParams.UnitConvert.AsEmptyIfNull());
            // Sends field and direction joined by a space, for example "qty desc"; if both are
            // null, only a single space is sent.
            p.Add("@sort", queryParams.OrderField.AsEmptyIfNull() + " " + queryParams.OrderType.AsEmptyIfNull());
            p.Add("@showzerogoods", queryParams.ShowZeroGoods);
            p.Add("@showstopgoods", queryParams.ShowStopGoods);
            p.Add("@showzerostock", queryParams.ShowZeroStock);
            p.Add("@ShowZeroWID", queryParams.ShowZeroWID);
            p.Add("@ShowZeroDealBID", queryParams.ShowZeroDealBID);
            p.Add("@QueryWID", queryParams.QueryWID);
            p.Add("@QueryDealBID", queryParams.QueryDealBID);
            p.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
            p.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            // Output parameters are only readable after the procedure runs, which is why they are
            // read after the using block.
            p.Add("@RowCount", 0, DbType.Int32, ParameterDirection.Output);
            p.Add("@StockColumnCount", 0, DbType.Int32, ParameterDirection.Output);

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                table = dbContext.ExecuteProcedureEx("Web_QueryStockDistributingList", p, commandType: CommandType.StoredProcedure);
            }
            // The total row count from the procedure drives the pager, and StockColumnCount
            // records how many stock columns exist in total.
            SetItemCount(p.Get<int>("@RowCount"));
            ColumnCount = p.Get<int>("@StockColumnCount");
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

        public override void ExpandColumns(ColumnExpandInfoList list)
        {
            // The loop below goes over every entry in list, including the "Customer" entry added
            // here, and gives each one the per-location captions and fields.
            list.Add(new ColumnExpandInfo() { Name = "Customer" });

            DataTable dt = this.QueryData();
            if (dt == null)
            {
                return;
            }
            foreach (var row in list)
            {
                // Steps through the detail columns one location group at a time. It stops when
                // fewer than CustomerCount columns remain from i, so a partial trailing group is
                // never added.
                for (int i = this.DtBeginIndex; i < this.DtEndIndex; i += CustomerCount)
                {
                    if (((dt.Columns.Count - i) / CustomerCount) < 1)
                    {
                        break;
                    }
                    string str = dt.Columns[i].ColumnName;
                    str.Remove(0, str.Length - 4);
                    // Drops the last four characters of the group's first column name to get the
                    // location caption. For example, "X账面库存" yields "X", and the five field names
                    // are then rebuilt from that caption plus the fixed suffixes.
                    str = str.Substring(0, str.Length - 4);

                    row.Captions.Add(str);
                    row.DataFields.Add(str + "账面库存");
                    row.DataFields.Add(str + "浮动数量");
                    row.DataFields.Add(str + "成本均价");
                    row.DataFields.Add(str + "成本金额");
                    row.DataFields.Add(str + "自定义辅助数量");
                }
            }
        }

        /// <summary>
        /// Takes summary values from the first row of the sum table, so that table needs at least
        /// one row whenever it has columns.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            DataTable dt = this.QuerySumData();
            if (dt == null)
            {
                return;
            }
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                // Columns ending in 成本均价, unitname or price are left out of the summary; every
                // other sum column is added under its own name.
                if (!dt.Columns[i].ColumnName.EndsWith("成本均价") && !dt.Columns[i].ColumnName.EndsWith("unitname") && !dt.Columns[i].ColumnName.EndsWith("price"))
                {
                    items.Add(dt.Columns[i].ColumnName, dt.Rows[0][dt.Columns[i].ColumnName]);
                }
            }
            // Also passes the location column count to the client under "_customercount".
            items.Add("_customercount", this.CustomerColCount);
        }
    }

    [System.Serializable]
    public class StockDistributeTreePageParam : PageBaseParams
    {

        /// <summary>
        /// Only has an effect while the provider is reporting; it then loads all rows and stock
        /// columns at once.
        /// </summary>
        public bool FullDataMode { get; set; }

        public int operatorid { get; set; }

        /// <summary>
        /// Stock columns per page, 5 unless changed; the provider only uses a positive value.
        /// </summary>
        public int ColumnPageSize { get; set; } = 5;

        public int StockPageNo { get; set; } = 1;

        public int ColumnPageIndex { get; set; }

        public string ParID { get; set; }
        /// <summary>
        /// 传为负数的時候可以改变showzerogoods的传值
        /// </summary>
        public string PID { get; set; }
        public string KID { get; set; }
        public string WID { get; set; }
        public string DealBID { get; set; }

        public string SID { get; set; }

        public string UnitConvert { get; set; }
        public string Sort { get; set; }

        public int ShowZeroGoods { get; set; }

        public int ShowStopGoods { get; set; }

        public int ShowZeroStock { get; set; }

        public int ShowZeroWID { get; set; }

        public int QueryWID { get; set; }

        public int ShowZeroDealBID { get; set; }

        public int QueryDealBID { get; set; }

        public string PCID { get; set; }

        public string BrandID { get; set; }

        public int IsDisplayCostPrice { get; set; } = 1;

        public int IsDisplayCostTotal { get; set; } = 1;

        public int DisplayQty { get; set; }

        public string UserCode { get; set; }

        public string PFullName { get; set; }

        public string EntryCode { get; set; }

        /// <summary>
        /// 主规格
        /// </summary>
        public string Standard { get; set; }

        /// <summary>
        /// 型号
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 产地
        /// </summary>
        public string ProducingArea { get; set; }

        public string OrderField { get; set; }

        public string OrderType { get; set; }

        public int IsPagerClick { get; set; } = 1;

        /// <summary>
        /// Zero-based stock page index; Query sends it to the procedure as pageNo + 1.
        /// </summary>
        public int pageNo { get; set; }
    }
}
