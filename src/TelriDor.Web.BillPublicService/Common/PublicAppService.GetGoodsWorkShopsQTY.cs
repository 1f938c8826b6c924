/*
 * Fills a PtypeStockDto in place with a product's stock in one warehouse, using the first row of
 * the stored procedure Web_GetGoodsStocksWhokShopQTY. Unset optional filters are sent as empty
 * strings. Invalid ids or an empty result reset WorkShopQty and the three unit strings without
 * querying further.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto;
using System;
using System.Data;
using System.Linq;

namespace TelriDor.Web.BillPublicService.Common
{
    /// <summary>
    /// 有关商品或单据的公共接口
    /// 各个接口一定要确定自己用到得service。
    /// </summary>
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        #region  得到商品在哪些仓库分店的库存2018-2-7
        /// <summary>
        /// 调用存贮过程 Web_GetGoodsStocksWhokShopQTY
        /// </summary>
        /// <param name="db"></param>
        /// <param name="ptype"></param>
        private void GetGoodsWorkShopsQTY(TelriDor.DbConnection.IDbContext db, PtypeStockDto ptype)
        {
            // Both ids must be positive. Otherwise the database is never called, and FloatStockQTY
            // keeps whatever value it already had.
            if (ptype.WID <= 0 || !(ptype.PID > 0))
            {
                ptype.WorkShopQty = 0;
                ptype.SaleUnitQTY = "";
                ptype.BuyUnitQTY = "";
                ptype.StockUnitQTY = "";
                return;
            }

            SqlDbParameters sp = new SqlDbParameters();

            sp.Add("@PID", ptype.PID);
            sp.Add("@WID", ptype.WID);
            sp.Add("@ItemID", ptype.ItemID);
            sp.Add("@GoodsNumber", ptype.GoodsNumber);
            // A zero or null cost price is sent as an empty string, as are zero unit ids below, so
            // the procedure receives "" rather than 0 for an unset filter.
            sp.Add("@goodscostprice", ptype.GoodsCostPrice == 0 || ptype.GoodsCostPrice == null ? "" : ptype.GoodsCostPrice.ToString());
            sp.Add("@baseunitid", (ptype.BaseUnitID == 0) ? string.Empty : ptype.BaseUnitID.ToString());
            sp.Add("@MUID", (ptype.MUID == 0) ? string.Empty : ptype.MUID.ToString());
            if (string.IsNullOrEmpty(ptype.ProduceDate))
            {
                sp.Add("@producedate", "");
            }
            else
            {
                // DateTime.Parse throws on unparsable text. The time part is dropped by the
                // yyyy-MM-dd format.
                var produceStart = DateTime.Parse(ptype.ProduceDate);
                sp.Add("@producedate", produceStart.ToString("yyyy-MM-dd"));
            }

            if (string.IsNullOrEmpty(ptype.ValidDate))
            {
                sp.Add("@validdate", "");
            }
            else
            {
                var validStart = DateTime.Parse(ptype.ValidDate);
                sp.Add("@validdate", validStart.ToString("yyyy-MM-dd"));
            }

            // DateTime.MinValue marks an unset end date. In that case neither end-date parameter
            // is added at all.
            if (ptype.StockQtyEndDate != DateTime.MinValue)
            {
                sp.Add("@stockqtyenddate", ptype.StockQtyEndDate.ToString("yyyy-MM-dd"));
                sp.Add("@isquerystockqtyenddate", ptype.IsQueryStockQtyEndDate);

            }

            // Only the first row is used, and FirstOrDefault gives null when the procedure returns
            // no rows.
            var workshopsQTY = db.Query("Web_GetGoodsStocksWhokShopQTY", sp, commandType: CommandType.StoredProcedure).FirstOrDefault();


            // Count() here counts the columns of the returned row, so a row with no columns is
            // treated like no row.
            if (workshopsQTY == null || workshopsQTY.Count() == 0)
            {
                 ptype.WorkShopQty = 0;
                 ptype.SaleUnitQTY = "";
                 ptype.BuyUnitQTY = "";
                 ptype.StockUnitQTY = "";
            }
            else
            {
                ptype.FloatStockQTY = Convert.ToDecimal(workshopsQTY.floatstockqty);
                ptype.WorkShopQty = Convert.ToDecimal(workshopsQTY.workshopqty);
                ptype.SaleUnitQTY = Convert.ToString(workshopsQTY.saleunitqty);
                ptype.BuyUnitQTY = Convert.ToString(workshopsQTY.buyunitqty);
                ptype.StockUnitQTY = Convert.ToString(workshopsQTY.stockunitqty);

            }
        }
        #endregion

    }
}
