/*
 * Looks up stock quantities for one goods line and writes them back onto the passed PtypeStockDto.
 * GetBacthGoodsStocksQTY first rejects lines without a positive KID or PID, or without a positive
 * cargo on bill types other than BJT_ERPCKXRKRECEIVE. It then builds stored-procedure parameters
 * from the DTO and runs one of two procedures on the given DbContext. The first returned row fills
 * the quantity fields; with no row, the quantity and unit fields are cleared.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using System;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.Application.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        #region 获取库存
        private void GetBacthGoodsStocksQTY(DbContext db, PtypeStockDto ptype)
        {
            //退货单，暂时用仓位来决定是不是有效的调库存
            if (((ptype.KID <= 0 || ptype.PID <= 0) || (ptype.CargoID <= 0 && ptype.BillType != BillType.BJT_ERPCKXRKRECEIVE)))
            {
                ptype.AccountQTY = 0;
                ptype.SaleUnitQTY = string.Empty;
                ptype.BuyUnitQTY = string.Empty;
                ptype.StockUnitQTY = string.Empty;
                return;
            }

            var parameters = new SqlDbParameters();
            parameters.Add("@pid", ptype.PID);
            parameters.Add("@KID", ptype.KID);
            parameters.Add("@ItemID", ptype.ItemID);
            parameters.Add("@GoodsNumber", ptype.GoodsNumber);
            // A null or zero cost price is sent as an empty string rather than 0.
            parameters.Add("@goodscostprice", (ptype.GoodsCostPrice != null && ptype.GoodsCostPrice != 0) ? ptype.GoodsCostPrice.ToString() : string.Empty);
            parameters.Add("@baseunitid", ptype.BaseUnitID == 0 ? string.Empty : ptype.BaseUnitID.ToString());
            parameters.Add("@muid", ptype.MUID == 0 ? string.Empty : ptype.MUID.ToString());
            // Dates are normalized to yyyy-MM-dd; a non-empty string that DateTime.Parse cannot
            // read throws here.
            if (string.IsNullOrEmpty(ptype.ProduceDate))
                parameters.Add("@producedate", "");
            else
                parameters.Add("@producedate", DateTime.Parse(ptype.ProduceDate).ToString("yyyy-MM-dd"));
            if (string.IsNullOrEmpty(ptype.ValidDate))
                parameters.Add("@validdate", "");
            else
                parameters.Add("@validdate", DateTime.Parse(ptype.ValidDate).ToString("yyyy-MM-dd"));
            //如果启用了仓位
            if (UserConfigSetting.mngcargospace)
            {
                // The cargo parameters are sent only when cargo space management is enabled;
                // IfUseCargo is 1 for any nonzero CargoID.
                parameters.Add("@CargoID", ptype.CargoID);
                parameters.Add("@IfUseCargo", ptype.CargoID == 0 ? 0 : 1);
            }
            if (ptype.StockQtyEndDate != DateTime.MinValue)
            {
                parameters.Add("@stockqtyenddate", ptype.StockQtyEndDate.ToString("yyyy-MM-dd"));
            }
            // The flag is 1 whenever a goods number was supplied, e.g. "A01" gives 1 and "" gives
            // 0.
            parameters.Add("@isSelectedGoodsNo", string.IsNullOrEmpty(ptype.GoodsNumber) ? 0 : 1);
            dynamic qty = 0;
            // A set end date selects GP_StockCheckGetQty, which also receives @stockqtyenddate;
            // otherwise Web_GetGoodsStocksQTY is used.
            if (ptype.StockQtyEndDate != DateTime.MinValue)
            {
                qty = db.Query("GP_StockCheckGetQty", (object)parameters, commandType: CommandType.StoredProcedure).FirstOrDefault();
            }
            else
            {
                qty = db.Query("Web_GetGoodsStocksQTY", (object)parameters, commandType: CommandType.StoredProcedure).FirstOrDefault();
            }

            // An empty first row is treated the same as no row at all.
            if (qty == null || qty.Count() == 0)
            {
                ptype.AccountQTY = 0;
                ptype.SaleUnitQTY = string.Empty;
                ptype.BuyUnitQTY = string.Empty;
                ptype.StockUnitQTY = string.Empty;
                return;
            }
            ptype.FloatStockQTY = Convert.ToDecimal(qty.floatstockqty);
            ptype.AccountQTY = Convert.ToDecimal(qty.accountqty);
            ptype.AccountFloatQTY = Convert.ToInt32(qty.accountfloatqty);
            ptype.SaleUnitQTY = Convert.ToString(qty.saleunitqty);
            ptype.BuyUnitQTY = Convert.ToString(qty.buyunitqty);
            ptype.StockUnitQTY = Convert.ToString(qty.stockunitqty);
        }
        #endregion
    }
}
