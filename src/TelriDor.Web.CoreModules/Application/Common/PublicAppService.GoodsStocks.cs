/*
 * Fills a stock DTO in place with on-hand quantities for one item in one store by calling one of
 * two stored procedures. GetGoodsStocksQTY checks the identifiers, builds parameters from the DTO,
 * picks the procedure by whether an end date is set, and copies the first returned row's
 * quantities back onto the same DTO. Incomplete input or an empty result zeroes the quantities
 * instead. The shared setting UserConfigSetting.mngcargospace decides whether cargo parameters are
 * sent.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Common
{
    /// <summary>
    /// 公共应用程序服务
    /// </summary>
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {


        #region 供应链服务

        #region 获取库存数量
        /// <summary>
        /// Returns nothing; every result is written onto ptype, so callers read the quantities from
        /// the object they passed in.
        /// </summary>
        private void GetGoodsStocksQTY(DbContext db, PtypeStockDto ptype)
        {
            // KID and PID must be positive, and CargoID must be positive unless the bill is an
            // inventory adjustment; for example KID 3, PID 7 and CargoID 0 on any other bill type
            // skips the database entirely.
            if (ptype.KID <= 0 || ptype.PID <= 0 || (ptype.CargoID <= 0 && ptype.BillType != BillType.InventoryAdjustment))
            {
                // Only these four fields are reset here, so FloatStockQTY and AccountFloatQTY keep
                // whatever values they held before.
                ptype.AccountQTY = 0;
                ptype.SaleUnitQTY = String.Empty;
                ptype.BuyUnitQTY = String.Empty;
                ptype.StockUnitQTY = String.Empty;
            }
            else
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@pid", ptype.PID);
                parameters.Add("@KID", ptype.KID);
                parameters.Add("@ItemID", ptype.ItemID);
                parameters.Add("@GoodsNumber", ptype.GoodsNumber);
                // A null or zero cost price is sent as an empty string, otherwise as its text
                // form.
                parameters.Add("@goodscostprice", ptype.GoodsCostPrice != null && ptype.GoodsCostPrice != 0 ? ptype.GoodsCostPrice.ToString() : string.Empty);
                // A zero unit id is sent as an empty string rather than as the number zero.
                parameters.Add("@baseunitid", ptype.BaseUnitID == 0 ? string.Empty : ptype.BaseUnitID.ToString());
                parameters.Add("@muid", ptype.MUID == 0 ? string.Empty : ptype.MUID.ToString());
                if (string.IsNullOrEmpty(ptype.ProduceDate))
                {
                    parameters.Add("@producedate", "");
                }
                else
                {
                    // DateTime.Parse reads the text with the current culture and throws
                    // FormatException on text it cannot read; the result is resent in yyyy-MM-dd
                    // form.
                    DateTime proDate = DateTime.Parse(ptype.ProduceDate);
                    parameters.Add("@producedate", proDate.ToString("yyyy-MM-dd"));
                }

                if (string.IsNullOrEmpty(ptype.ValidDate))
                {
                    parameters.Add("@validdate", "");
                }
                else
                {
                    DateTime validDate = DateTime.Parse(ptype.ValidDate);

                    parameters.Add("@validdate", validDate.ToString("yyyy-MM-dd"));
                }

                // When cargo-space management is off, neither cargo parameter is added.
                if (UserConfigSetting.mngcargospace)
                {
                    parameters.Add("@CargoID", ptype.CargoID);
                    parameters.Add("@IfUseCargo", ptype.CargoID == 0 ? 0 : 1);
                }

                // DateTime.MinValue marks that no end date was set.
                if (ptype.StockQtyEndDate != DateTime.MinValue)
                {
                    parameters.Add("@stockqtyenddate", ptype.StockQtyEndDate.ToString("yyyy-MM-dd"));
                }

                //是否存在有商品批号
                parameters.Add("@isSelectedGoodsNo", string.IsNullOrEmpty(ptype.GoodsNumber) ? 0 : 1);

                dynamic query = null;
                //单品库存数量
                if (ptype.StockQtyEndDate != DateTime.MinValue)
                {
                    parameters.Add("@isquerystockqtyenddate", ptype.IsQueryStockQtyEndDate);
                    // Only the first row is used; FirstOrDefault gives null when the procedure
                    // returns no rows.
                    query = db.Query("GP_StockCheckGetQty", parameters, commandType: CommandType.StoredProcedure).FirstOrDefault();
                }
                else
                {
                    query = db.Query("Web_GetGoodsStocksQTY", parameters, commandType: CommandType.StoredProcedure).FirstOrDefault();
                }
                // A missing row or a row with no columns is treated the same as having no stock.
                if (query == null || query.Count() == 0)
                {
                    ptype.AccountQTY = 0;
                    ptype.SaleUnitQTY = String.Empty;
                    ptype.BuyUnitQTY = String.Empty;
                    ptype.StockUnitQTY = String.Empty;
                }
                else
                {
                    //按使用库存单位计算显示的小数据库存数量
                    ptype.FloatStockQTY = Convert.ToDecimal(query.floatstockqty);
                    //按使用库存单位计算显示的大数据库存数量
                    ptype.AccountQTY = Convert.ToDecimal(query.accountqty);
                    //按使用库存单位计算显示的大数据库存数量
                    ptype.AccountFloatQTY = Convert.ToInt32(query.accountfloatqty);
                    //按销售单位计算的小数库存数量
                    ptype.SaleUnitQTY = Convert.ToString(query.saleunitqty);
                    //按入库单位计算的小数库存数量
                    ptype.BuyUnitQTY = Convert.ToString(query.buyunitqty);
                    //按商品原始单位计算的小数库存数量
                    ptype.StockUnitQTY = Convert.ToString(query.stockunitqty);
                }
            }

        }
        #endregion

        #endregion
    }
}
