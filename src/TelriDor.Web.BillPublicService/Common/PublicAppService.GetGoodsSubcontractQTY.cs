/*
 * Looks up a goods item's subcontracted quantity and its sale, buy and stock unit quantity texts
 * through the Web_GetGoodsStocksSubcontractQty stored procedure, then writes them back into the
 * given PtypeStockDto, which is changed in place rather than returned.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.Core;
using Newtonsoft.Json.Linq;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Repository;
using TelriDor.Web.Config;

namespace TelriDor.Web.BillPublicService.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        #region 获取商品单位配比(委外)
        private void GetGoodsSubcontractQTY(IDbContext db, PtypeStockDto ptype)
        {
            // A non-positive deal BID or PID skips the database call, and the four result fields
            // are cleared so no stale values remain.
            if (ptype.DealBID <= 0 || ptype.PID <= 0)
            {
                ptype.SubcontractQty = 0M;
                ptype.SaleUnitQTY = string.Empty;
                ptype.BuyUnitQTY = string.Empty;
                ptype.StockUnitQTY = string.Empty;
                return;
            }

            var sqlDbParams = new SqlDbParameters();
            sqlDbParams.Add("@PID", ptype.PID);
            sqlDbParams.Add("@BID", ptype.DealBID);
            sqlDbParams.Add("@ItemID", ptype.ItemID);
            sqlDbParams.Add("@GoodsNumber", ptype.GoodsNumber);
            // A null or zero cost price, and zero unit IDs, are sent as empty strings rather than
            // as 0.
            sqlDbParams.Add("@goodscostprice", (ptype.GoodsCostPrice != null && ptype.GoodsCostPrice != 0) ? ptype.GoodsCostPrice.ToString() : string.Empty);
            sqlDbParams.Add("@baseunitid", ptype.BaseUnitID == 0 ? string.Empty : ptype.BaseUnitID.ToString());
            sqlDbParams.Add("@MUID", ptype.MUID == 0 ? string.Empty : ptype.MUID.ToString());

            if (string.IsNullOrEmpty(ptype.ProduceDate))
                sqlDbParams.Add("@producedate", "");
            else
            {
                // Dates are sent as yyyy-MM-dd text; DateTime.Parse throws on text it cannot read,
                // so a malformed date ends the lookup with an exception.
                var tmpProduceDate = DateTime.Parse(ptype.ProduceDate);
                sqlDbParams.Add("@producedate", tmpProduceDate.ToString("yyyy-MM-dd"));
            }

            if (string.IsNullOrEmpty(ptype.ValidDate))
            {
                sqlDbParams.Add("@validdate", "");
            }
            else
            {
                var tmpValidDate = DateTime.Parse(ptype.ValidDate);
                sqlDbParams.Add("@validdate", tmpValidDate.ToString("yyyy-MM-dd"));
            }

            dynamic dyResult = null;
            // DateTime.MinValue means no end date is set, and in that case neither end-date
            // parameter is added.
            if (ptype.StockQtyEndDate != DateTime.MinValue)
            {
                sqlDbParams.Add("@isquerystockqtyenddate", ptype.IsQueryStockQtyEndDate);
                sqlDbParams.Add("@stockqtyenddate", ptype.StockQtyEndDate.ToString("yyyy-MM-dd"));
            }

            // Only the first row of the result set is used; FirstOrDefault yields null when no row
            // comes back.
            dyResult = db.Query("Web_GetGoodsStocksSubcontractQty", sqlDbParams, commandType: CommandType.StoredProcedure).FirstOrDefault();

            if (dyResult == null || dyResult.Count() == 0)
            {
                ptype.SubcontractQty = 0M;
                ptype.SaleUnitQTY = string.Empty;
                ptype.BuyUnitQTY = string.Empty;
                ptype.StockUnitQTY = string.Empty;
            }
            else
            {
                // FloatStockQTY is set only on this path; the empty-result branch above leaves its
                // previous value.
                ptype.FloatStockQTY = Convert.ToDecimal(dyResult.floatstockqty);
                ptype.SubcontractQty = Convert.ToDecimal(dyResult.subcontractqty);
                ptype.SaleUnitQTY = Convert.ToString(dyResult.saleunitqty);
                ptype.BuyUnitQTY = Convert.ToString(dyResult.buyunitqty);
                ptype.StockUnitQTY = Convert.ToString(dyResult.stockunitqty);
            }
        }
        #endregion

    }
}
