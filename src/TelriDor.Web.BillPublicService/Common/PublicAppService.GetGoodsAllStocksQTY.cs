/*
 * Fills a stock-quantity DTO in place from the first row of one of two stored procedures.
 * Operator, item, goods number, cost price and unit parameters are sent for every item. Date,
 * cargo-space, end-date and goods-number filters are added only when the item is not a product. A
 * set StockQtyEndDate picks the end-date procedure; otherwise the general one runs, and the
 * returned columns are copied back onto the DTO.
 */
using System;
using System.Linq;
using Galbenia;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.Common.Dto;
using System.Web;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Logger;
using JalviTec.ORM;

namespace TelriDor.Web.BillPublicService.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        private void GetGoodsAllStocksQTY(IDbContext db, PtypeStockDto ptype)
        {
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@OperatorId", SessionManager.EID);
            param.Add("@pid", ptype.PID);
            param.Add("@ItemID", ptype.ItemID);
            param.Add("@GoodsNumber", ptype.GoodsNumber);
            // A null or zero cost price, like a zero unit id below, is sent as an empty string
            // rather than a number.
            param.Add("@goodscostprice", ptype.GoodsCostPrice != null && ptype.GoodsCostPrice != 0 ? ptype.GoodsCostPrice.ToString() : string.Empty);
            param.Add("@baseunitid", ptype.BaseUnitID == 0 ? string.Empty : ptype.BaseUnitID.ToString());
            param.Add("@muid", ptype.MUID == 0 ? string.Empty : ptype.MUID.ToString());
            if (!ptype.IsProduct)
            {
                // DateTime.Parse throws on a non-empty string it cannot read; parsed dates are
                // passed as yyyy-MM-dd text.
                param.Add("@producedate", string.IsNullOrEmpty(ptype.ProduceDate) ? "" :DateTime.Parse(ptype.ProduceDate).ToString("yyyy-MM-dd"));
                param.Add("@validdate", string.IsNullOrEmpty(ptype.ValidDate) ? "" : DateTime.Parse(ptype.ValidDate).ToString("yyyy-MM-dd"));
                if (UserConfigSetting.mngcargospace)
                {
                    param.Add("@CargoID", ptype.CargoID);
                    // A CargoID of 0 turns cargo matching off, for example CargoID 7 sends
                    // IfUseCargo 1.
                    param.Add("@IfUseCargo", ptype.CargoID == 0 ? 0 : 1);
                }
                if (ptype.StockQtyEndDate != DateTime.MinValue)
                {
                    param.Add("@stockqtyenddate", ptype.StockQtyEndDate.ToString("yyyy-MM-dd"));
                }
                param.Add("@isSelectedGoodsNo", string.IsNullOrEmpty(ptype.GoodsNumber) ? 0 : 1);
            }

            // Products skip date matching (0); every other item sends 1.
            param.Add("@ismatchdate", ptype.IsProduct ? 0 : 1);
            dynamic result = 0;
            // For products the end date still chooses the procedure even though it was not added
            // as a parameter.
            if (ptype.StockQtyEndDate != DateTime.MinValue)
            {
                result = db.Query("GP_AllStockCheckGetQty", param, commandType: CommandType.StoredProcedure).FirstOrDefault();
            }
            else
            {
                result = db.Query("Web_GetGoodsAllStocksQTY", param, commandType: CommandType.StoredProcedure).FirstOrDefault();
            }
            // With no row, FloatStockQTY and AccountFloatQTY keep whatever values they already
            // held.
            if (result == null)
            {
                ptype.AccountQTY = 0;
                ptype.SaleUnitQTY = string.Empty;
                ptype.BuyUnitQTY = string.Empty;
                ptype.StockUnitQTY = string.Empty;
            }
            else
            {
                ptype.FloatStockQTY = Convert.ToDecimal(result.floatstockqty);
                ptype.AccountQTY = Convert.ToDecimal(result.accountqty);
                // Only accountfloatqty gets a null fallback of 0; the other columns are converted
                // as returned.
                ptype.AccountFloatQTY = Convert.ToInt32(result.accountfloatqty ?? 0);
                ptype.SaleUnitQTY = Convert.ToString(result.saleunitqty);
                ptype.BuyUnitQTY = Convert.ToString(result.buyunitqty);
                ptype.StockUnitQTY = Convert.ToString(result.stockunitqty);
            }
        }
    }
}
