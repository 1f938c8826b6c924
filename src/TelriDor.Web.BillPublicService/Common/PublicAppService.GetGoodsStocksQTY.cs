/*
 * Fills a stock row's quantity fields from one of two stored procedures, picked by whether the row
 * carries an end date. The fields are cleared instead when the row lacks a warehouse or product,
 * or when no result row comes back. Optional numbers are sent as empty strings rather than zero,
 * and dates are reformatted as yyyy-MM-dd before they are sent.
 */
using System;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;

namespace TelriDor.Web.BillPublicService.Common
{
    public partial class PublicAppService
    {
        /// <summary>
        /// 获取库存数量: as GetGoodsStocksQTYNotDate, through Web_GetGoodsStocksQTY, or GP_StockCheckGetQty
        /// when the row asks for the stock at an end date (the core modules' PublicAppService does the same)
        /// </summary>
        private void GetGoodsStocksQTY(IDbContext db, PtypeStockDto ptype)
        {
            dynamic query = null;
            // Both KID and PID must be positive. If either is not, no procedure runs and query
            // stays null, so the reset below applies.
            if (ptype.KID > 0 && ptype.PID > 0)
            {
                var paras = new SqlDbParameters();
                paras.Add("@pid", ptype.PID);
                paras.Add("@KID", ptype.KID);
                paras.Add("@ItemID", ptype.ItemID);
                paras.Add("@GoodsNumber", ptype.GoodsNumber);
                paras.Add("@goodscostprice", ptype.GoodsCostPrice == null || ptype.GoodsCostPrice == 0 ? string.Empty : ptype.GoodsCostPrice.ToString());
                paras.Add("@baseunitid", ptype.BaseUnitID == 0 ? string.Empty : ptype.BaseUnitID.ToString());
                paras.Add("@muid", ptype.MUID == 0 ? string.Empty : ptype.MUID.ToString());
                // A non-empty date is parsed with the current culture and then reformatted. Text
                // that DateTime.Parse cannot read throws FormatException here, before any call is
                // made.
                paras.Add("@producedate", string.IsNullOrEmpty(ptype.ProduceDate) ? "" : DateTime.Parse(ptype.ProduceDate).ToString("yyyy-MM-dd"));
                paras.Add("@validdate", string.IsNullOrEmpty(ptype.ValidDate) ? "" : DateTime.Parse(ptype.ValidDate).ToString("yyyy-MM-dd"));
                // The cargo parameters are sent only when the cargo-space setting is on.
                // IfUseCargo is 1 exactly when CargoID is nonzero.
                if (UserConfigSetting.mngcargospace)
                {
                    paras.Add("@CargoID", ptype.CargoID);
                    paras.Add("@IfUseCargo", ptype.CargoID == 0 ? 0 : 1);
                }
                paras.Add("@isSelectedGoodsNo", string.IsNullOrEmpty(ptype.GoodsNumber) ? 0 : 1);
                // An unset StockQtyEndDate equals default(DateTime), which is DateTime.MinValue,
                // so such rows go to Web_GetGoodsStocksQTY.
                if (ptype.StockQtyEndDate != DateTime.MinValue)
                {
                    paras.Add("@stockqtyenddate", ptype.StockQtyEndDate.ToString("yyyy-MM-dd"));
                    paras.Add("@isquerystockqtyenddate", ptype.IsQueryStockQtyEndDate);
                    query = db.Query("GP_StockCheckGetQty", paras, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                }
                else
                {
                    query = db.Query("Web_GetGoodsStocksQTY", paras, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                }
            }
            // This branch runs both when the guard skipped the call and when the procedure
            // returned no row. FloatStockQTY and AccountFloatQTY are left as they were.
            if (query == null)
            {
                ptype.AccountQTY = 0;
                ptype.SaleUnitQTY = string.Empty;
                ptype.BuyUnitQTY = string.Empty;
                ptype.StockUnitQTY = string.Empty;
                return;
            }
            // Only the first result row is read, by these lower-case column names.
            ptype.FloatStockQTY = Convert.ToDecimal(query.floatstockqty);
            ptype.AccountQTY = Convert.ToDecimal(query.accountqty);
            ptype.AccountFloatQTY = Convert.ToInt32(query.accountfloatqty);
            ptype.SaleUnitQTY = Convert.ToString(query.saleunitqty);
            ptype.BuyUnitQTY = Convert.ToString(query.buyunitqty);
            ptype.StockUnitQTY = Convert.ToString(query.stockunitqty);
        }
    }
}
