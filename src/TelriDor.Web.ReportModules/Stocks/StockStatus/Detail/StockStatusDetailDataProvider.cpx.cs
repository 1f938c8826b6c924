/*
 * Supplies paged rows for the stock status detail grid from the Web_StockStatus_Detail stored
 * procedure. Query turns the grid's first-row and page-size arguments into a page number and
 * reduces the requested sort to a checked column list or one of two fixed expansions. It sends
 * that sort with the filters in queryParams. The procedure's output parameters supply the row
 * count and the inbound, outbound and float quantity totals, which Query caches in sumData. DoSum
 * and AddSummaryItems later read that cache, so they reflect the most recent Query call.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Logger;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Common;

namespace TelriDor.Web.ReportModules.Stocks.StockStatus.Detail
{
    [Serializable]
    public class StockStatusDetailDataProvider : ReportSpDataSource<StockStatusDetailPageParam>
    {
        public StockStatusDetailDataProvider(StockStatusDetailPageParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam, false)
        {
            if (!string.IsNullOrEmpty(pageparam.PID))
            {
                IsFirstSkipQuery = false;
            }
            else
            {
                IsFirstSkipQuery = true;
            }
        }

        public override void SetQueryParams(StockStatusDetailPageParam argument)
        {
            queryParams = argument;
        }


        protected override DataTable Query(int first, int count)
        {
            var p = new SqlDbParameters();
            // Page numbers start at 1: first 40 with count 20 gives ceiling(41/20) = 3. Count 0
            // keeps page 1 and passes PageSize 0.
            var PageNo = 1M;
            if (count != 0)
            {
                PageNo = Math.Ceiling((first + 1) / (decimal)(count));
            }

            if (queryParams.OrderField == null)
            {
                queryParams.OrderField = "sortid";
            }
            // Every "asc" and "desc" substring is removed from the field text, because the
            // direction comes only from OrderType.
            queryParams.OrderField = queryParams.OrderField.ToLower().Replace("asc", "");
            queryParams.OrderField = queryParams.OrderField.ToLower().Replace("desc", "");
            // Only a comma-separated list of identifiers, each with at most one dotted qualifier,
            // passes. Anything else, including expressions, resets to sortid. The two expansions
            // below run after this check, so they are the only way a CASE expression reaches
            // @sortfield.
            if (!Regex.IsMatch(queryParams.OrderField, @"^\s*[a-z_][a-z0-9_]*(\.[a-z_][a-z0-9_]*)?(\s*,\s*[a-z_][a-z0-9_]*(\.[a-z_][a-z0-9_]*)?)*\s*$"))
            {
                queryParams.OrderField = "sortid";
            }
            var orderType = queryParams.OrderType.AsEmptyIfNull().Trim();
            // Any order type other than asc or desc, ignoring case, becomes empty, so no direction
            // word is sent.
            if (!orderType.Equals("asc", StringComparison.OrdinalIgnoreCase) && !orderType.Equals("desc", StringComparison.OrdinalIgnoreCase))
            {
                queryParams.OrderType = string.Empty;
            }
            if (queryParams.OrderField.Equals("costpricesort"))
            {
                var costpricesort = "BillTime,CASE WHEN BillType = 804 or BillType =705 or BillType=34 or BillType=16 THEN 0 ELSE 1 END,BillNumberID,ID,sortid,Qty";
                // When Costing is not 2 and CostingOption is "2", cost-price sorting uses posting
                // time instead of bill time.
                if (UserConfigSetting.Costing != 2 && UserConfigSetting.CostingOption == "2")
                {
                    costpricesort = "posttime ,CASE WHEN BillType = 804 or BillType =705 or BillType=34 or BillType=16 THEN 0 ELSE 1 END,sortid";
                }

                queryParams.OrderField = costpricesort;
            }
            if (queryParams.OrderField.Equals("billdate"))
            {
                var billdate = "BillTime,CASE WHEN BillType = 804 or BillType =705 or BillType=34 or BillType=16 THEN 0 ELSE 1 END,BillNumberID,ID,Qty";
                queryParams.OrderField = billdate;
            }
            // Puts the direction before every comma so it applies to each column. The last column
            // gets it when @sortfield is built: "a,b" with desc becomes "a desc ,b" here and then
            // "a desc ,b desc".
            queryParams.OrderField = queryParams.OrderField.Replace(",", " " + queryParams.OrderType.AsEmptyIfNull() + " ,");
            queryParams.OrderField = queryParams.OrderField.Replace("804 " + queryParams.OrderType.AsEmptyIfNull(), "804");

            p.Add("@startdate", queryParams.StartDate.AsEmptyIfNull());
            p.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            p.Add("@PID", queryParams.PID.AsEmptyIfNull());
            p.Add("@BID", "0");
            p.Add("@KID", queryParams.KID.AsEmptyIfNull());
            p.Add("@EID", queryParams.EID.AsEmptyIfNull());
            p.Add("@ItemId", queryParams.ItemId.AsEmptyIfNull());
            p.Add("@GoodsNumber", queryParams.GoodsNumber.AsEmptyIfNull());
            p.Add("@sortfield", queryParams.OrderField + " " + queryParams.OrderType.AsEmptyIfNull());
            p.Add("@OperatorId", queryParams.OperatorId);
            p.Add("@SID", queryParams.SID.AsEmptyIfNull());
            p.Add("@isshowstop", queryParams.HideStop);
            p.Add("@IsReporting", Convert.ToInt32(IsReporting));
            p.Add("@ptypeCategoryid", queryParams.PCID.AsEmptyIfNull());
            p.Add("@showRedWord", queryParams.ShowRedWord);
            p.Add("@DisplayAllot", queryParams.DisplayAllot);

            p.Add("@PageNo", PageNo);
            p.Add("@PageSize", count);
            // These output parameters are read back after the call: PageColumnCount feeds
            // SetItemCount, and the three sum_ values feed sumData.
            p.Add("@PageColumnCount", 0, dbType: DbType.Int32, direction: ParameterDirection.Output, precision: 28, scale: 8);
            p.Add("@sum_kinqty", 0, dbType: DbType.Decimal, direction: ParameterDirection.Output, precision: 28, scale: 8);
            p.Add("@sum_koutqty", 0, dbType: DbType.Decimal, direction: ParameterDirection.Output, precision: 28, scale: 8);
            p.Add("@sum_floatqty", 0, dbType: DbType.Decimal, direction: ParameterDirection.Output, precision: 28, scale: 8);

            DataTable[] dt = null;
            using (var ctx = DbContextFactory.Create())
            {
                dt = ctx.ExecuteProcedureEx("Web_StockStatus_Detail", p, commandType: CommandType.StoredProcedure);
            }
            // The first result set holds the rows. A second set, when present, carries extra
            // totals for SumDataAdd; otherwise an empty table is used.
            var dataTable = GetResultTable(dt[0]);
            var dtInfo = dt.Length > 1 ? dt[1] : new DataTable();
            // With no rows, the item count is left unchanged and the three totals are reset to
            // zero so that stale sums are not shown.
            if (dataTable.Rows.Count > 0)
            {
                SetItemCount(p.Get<int>("@PageColumnCount"));
                sumData.Clear();
                sumData.Add("rqty", p.Get<decimal>("sum_kinqty"));
                sumData.Add("cqty", p.Get<decimal>("sum_koutqty"));
                sumData.Add("floatqty", p.Get<decimal>("sum_floatqty"));
                SumDataAdd(sumData, dtInfo, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            else
            {
                sumData.Clear();
                sumData.Add("rqty", 0);
                sumData.Add("cqty", 0);
                sumData.Add("floatqty", 0);
            }

            return dataTable;

        }

        private bool CheckBaseIsParent()
        {
            bool isParent = false;
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@pid", queryParams.PID);
                
                var dt1 = ctx.QueryDataTable("select top 1 sonnum from bas_ptype where pid=@pid", p);
                if (dt1 != null && dt1.Rows.Count > 0 && dt1.Rows[0]["sonnum"].ToString() != "0")
                {
                    isParent = true;
                }
            }
            return isParent;
        }

        public DataTable GetResultTable(DataTable dt)
        {
            foreach (DataRow row in dt.Rows)
            {
                var cqty = (string.IsNullOrEmpty(row["cqty"].ToString()) ? 0 : (decimal)row["cqty"]);
                if(cqty > 0)
                {
                    row["rqty"] = DBNull.Value;
                }
            }
            return dt;
        }

        protected bool CheckBaseIsParent(string tbName)
        {
            bool isParent = true;
            if (tbName == null || !Regex.IsMatch(tbName, @"^[A-Za-z_][A-Za-z0-9_]*$"))
            {
                return isParent;
            }
            var sql = "select top 1 sonnum from " + tbName + " where pid = @typeid";
            var p = new SqlDbParameters();
            p.Add("@typeid", queryParams.PID.AsEmptyIfNull());
            DataTable dt = null;
            using (var ctx = DbContextFactory.Create())
            {
                dt = ctx.QueryDataTable(sql, p);
            }
            if (dt != null && dt.Rows.Count > 0)
            {
                if (dt.Rows[0]["sonnum"].ToString() == "0")
                {
                    isParent = false;
                }
                else
                {
                    isParent = true;
                }
            }
            return isParent;
        }

        public DataRow GetPreDateQtyAndTotal()
        {
            var p = new SqlDbParameters();
            p.Add("@OperatorID", queryParams.OperatorId);
            p.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            p.Add("@PID", queryParams.PID.AsEmptyIfNull());
            p.Add("@KID", queryParams.KID.AsEmptyIfNull());
            p.Add("@EID", queryParams.EID.AsEmptyIfNull());
            p.Add("@SID", queryParams.SID.AsEmptyIfNull());
            p.Add("@IsShowAllot", queryParams.DisplayAllot);
            DataTable dt = null;
            using (var ctx = DbContextFactory.Create())
            {
                dt = ctx.QueryDataTable("Gp_GetPreDateQtyOrTotal", p, commandType: CommandType.StoredProcedure);
            }
            if (dt.Rows != null && dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else
            {
                return null;
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // Nothing is added until a Query call has filled sumData.
            if (sumData.Count > 0)
            {
                items.Add("rqty", sumData["rqty"]);
                items.Add("cqty", sumData["cqty"]);
                items.Add("floatqty", sumData["floatqty"]);
                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }
        public override string reportName()
        {
            return queryParams.pageUrl == "v" ? "虚拟库存状况明细表" : "库存状况明细表";
        }
    }
 
}
