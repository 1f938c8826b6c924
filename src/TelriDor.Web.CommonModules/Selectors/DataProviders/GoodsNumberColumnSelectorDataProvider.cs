/*
 * Fetches goods-number stock rows through the Web_StockGoodsNumber procedure, sending the page
 * parameters as they stand. For allot bills with a virtual-stock setting enabled, GetReal then
 * calls Gp_GetVirtualStockByConfig for each row, writes the result into virtualstockqty and drops
 * rows whose qty is blank or zero. SetQueryParams refreshes only the filter, so every other
 * parameter keeps its constructor value across queries.
 */
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using System;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    [Serializable]
    public class GoodsNumberColumnSelectorDataProvider : MemoryDataProviderBase<GoodsNumberColumnSelectorPageParam>
    {
        public GoodsNumberColumnSelectorDataProvider(GoodsNumberColumnSelectorPageParam queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {

        }

        protected override DataTable Query()
        {
            var param = new SqlDbParameters();
            param.Add("@OperatorID", this.queryParams.OperatorId);
            param.Add("@Kid", this.queryParams.KID);
            param.Add("@PId", this.queryParams.PID);
            // Sends 1 only when IsSelectGoodsNumber equals "goodsnumber" exactly, and any other
            // value, null included, sends 0.
            param.Add("@isgoodsnumber", (this.queryParams.IsSelectGoodsNumber.AsEmptyIfNull() == "goodsnumber" ? 1 : 0));
            param.Add("@billtypeid", this.queryParams.BillType);
            param.Add("@bid", this.queryParams.BID);
            param.Add("@cargoid", this.queryParams.CargoId);
            param.Add("@wxproperty", this.queryParams.WxProperty);
            param.Add("@itemid", this.queryParams.ItemId);
            param.Add("@iscombined", this.queryParams.IsCombined);
            param.Add("@SID", this.queryParams.SID);
            param.Add("@isall", this.queryParams.IsAll);
            param.Add("@filter", this.queryParams.Filter.AsEmptyIfNull());
            param.Add("@UnitRate", this.queryParams.UnitRate);
            using (var db = this.DbContextFactory.Create())
            {
                var result= db.QueryDataTable("Web_StockGoodsNumber", param, commandType: CommandType.StoredProcedure);

                // && binds tighter than ||, so this reads (PtypeVirtualStock ||
                // (AllotShowVirtualQty && Costing == 3)) && allot bill. For example, with
                // AllotShowVirtualQty on, Costing 2 and PtypeVirtualStock off, the raw result is
                // returned.
                if ((UserConfigSetting.PtypeVirtualStock || UserConfigSetting.AllotShowVirtualQty && UserConfigSetting.Costing==3) && this.queryParams.BillType == BillType.ALLOT_VCHTYPE)
                {
                    return GetReal(result);
                }
                else
                {
                    return result;
                }
            }
        }
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("sqty");
            items.Add("virtualstockqty");
            items.Add("total");
            items.Add("floatQty");
        }
        public override void SetQueryParams(GoodsNumberColumnSelectorPageParam queryParams)
        {
            // Only Filter is copied from the new parameters.
            this.queryParams.Filter = queryParams.Filter.AsEmptyIfNull();
        }

        #region 虚拟库存

        /// <summary>
        /// Makes one extra procedure call, with its own DB context, for each row, so cost grows
        /// with the row count. The table is modified in place and then returned.
        /// </summary>
        private DataTable GetReal(DataTable table)
        {
            for (var i = 0; i < table.Rows.Count; i++)
            {

                SqlDbParameters param = new SqlDbParameters();
                param.Add("@PID", this.queryParams.PID);
                param.Add("@KID", this.queryParams.KID);
                param.Add("@ItemID", this.queryParams.ItemId);
                param.Add("@CargoID", this.queryParams.CargoId);
                param.Add("@GoodsNumber", table.Rows[i]["GoodsNumber"]);
                // producedate and validdate are optional columns, and when a column is absent the
                // procedure receives null for it.
                if (table.Columns.Contains("producedate"))
                {
                    param.Add("@producedate", table.Rows[i]["producedate"]);
                }
                else
                {
                    param.Add("@producedate", null);
                }
                if (table.Columns.Contains("validdate"))
                {
                    param.Add("@validdate", table.Rows[i]["validdate"]);
                }
                else
                {
                    param.Add("@validdate", null);
                }
                param.Add("@costprice", table.Rows[i]["Price"]);
                var real = GetVirtrualStockQty(param);

                // A null or DBNull quantity is stored as DBNull, not as 0.
                if ((real != null) && (real!=DBNull.Value))
                {
                    table.Rows[i]["virtualstockqty"] = Convert.ToDecimal(real);
                }
                else
                {
                    table.Rows[i]["virtualstockqty"] = DBNull.Value;
                }

                // Rows whose qty is blank or zero are removed, and i-- makes the next pass revisit
                // the same index, which now holds the following row. With rows A (qty 0) and B
                // (qty 5), A is removed at i = 0, i becomes -1 and then 0, and B is checked.
                if (table.Rows[i]["qty"].ToString() == "" || table.Rows[i]["qty"].ToString()==null || Convert.ToDecimal(table.Rows[i]["qty"].ToString()) == 0)
                {
                    table.Rows.RemoveAt(i);
                    i--;
                }
            }

            return table;


        }

        private object GetVirtrualStockQty(SqlDbParameters param)
        {
            // Adds the operator and costing setting to the parameter set built for one row in
            // GetReal, so each call needs a fresh SqlDbParameters.
            param.Add("@OperatorId", SessionManager.EID);
            param.Add("@costing", UserConfigSetting.Costing);

            using (var db = this.DbContextFactory.Create())
            {
                var result= db.Query(
                    sql: "Gp_GetVirtualStockByConfig",
                    param: param,
                    commandType: CommandType.StoredProcedure).FirstOrDefault();

                // Only the first returned row's VirtualQty is used.
                return result.VirtualQty;
            }
        }

        #endregion
    }
}
