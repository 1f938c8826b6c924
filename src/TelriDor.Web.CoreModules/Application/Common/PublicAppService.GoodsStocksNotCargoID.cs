/*
 * Fills the stock quantity fields of a PtypeStockDto by running one of two stored procedures
 * chosen by whether a stock end date is set. The method writes its results into the passed ptype
 * and returns nothing, so callers read the quantities back from that object. If either ID is not
 * positive, or no row comes back, the method zeroes AccountQTY and blanks the three unit strings.
 */
using System;
using System.Data;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Utility.Common;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.Models.Common;
using TelriDor.Utility.EntityExtensions;
using TelriDor.Utility.Exceptions;
using TelriDor.Versions.Common;
using TelriDor.PushMessageSDK.Common;
using System.Data.SqlClient;
using TelriDor.Utility.Logger.Core;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Models;
using System.Linq;

namespace TelriDor.Web.CoreModules.Application.Common
{
    public partial class PublicAppService : IPublicAppService,ITransientDependency
    {
        /// <summary>
        /// Both KID and PID must be positive before any database call is made.
        /// </summary>
        private void GetGoodsStocksQTYNotCargoID(DbContext db, PtypeStockDto ptype)
        {
            if (ptype.KID > 0 && ptype.PID > 0)
            {
                //计算isSelectedGoodsNo值，存储过程减少拆分
                int isSelectedGoodsNo = string.IsNullOrEmpty(ptype.GoodsNumber) ? 0 : 1;
                // Optional values are sent as empty strings rather than left out, so zero IDs and
                // a null or zero cost price reach the procedure as "".
                var parameters1 = new SqlDbParameters();
                parameters1.Add("@pid", ptype.PID);
                parameters1.Add("@KID", ptype.KID);
                parameters1.Add("@ItemID", ptype.ItemID);
                parameters1.Add("@GoodsNumber", ptype.GoodsNumber);
                parameters1.Add("@goodscostprice", (null == ptype.GoodsCostPrice || 0m == ptype.GoodsCostPrice) ? string.Empty : ptype.GoodsCostPrice.ToString());
                parameters1.Add("@baseunitid", ptype.BaseUnitID == 0 ? string.Empty : ptype.BaseUnitID.ToString());
                parameters1.Add("@muid", ptype.MUID == 0 ? string.Empty : ptype.MUID.ToString());
                if (string.IsNullOrEmpty(ptype.ProduceDate))
                {
                    parameters1.Add("@producedate", "");
                }
                else
                {
                    // DateTime.Parse throws FormatException on text it cannot read, which aborts
                    // the whole lookup. Valid dates are normalized to yyyy-MM-dd with the time
                    // part dropped.
                    DateTime producetime = DateTime.Parse(ptype.ProduceDate);
                    parameters1.Add("@producedate", producetime.ToString("yyyy-MM-dd"));
                }
                if (string.IsNullOrEmpty(ptype.ValidDate))
                {
                    parameters1.Add("@validdate", "");
                }
                else
                {
                    DateTime validtime = DateTime.Parse(ptype.ValidDate);
                    parameters1.Add("@validdate", validtime.ToString("yyyy-MM-dd"));
                }

                // This end-date check and the one below use the same MinValue test. The end-date
                // parameters are therefore only sent to GP_StockCheckGetQty and never to the other
                // procedure.
                if (ptype.StockQtyEndDate != DateTime.MinValue)
                {
                    parameters1.Add("@stockqtyenddate", ptype.StockQtyEndDate.ToString("yyyy-MM-dd"));
                }
                parameters1.Add("@isSelectedGoodsNo", isSelectedGoodsNo);
                // Because result is dynamic, the column names read below are resolved at run time,
                // and a missing column fails only when it is read.
                dynamic result = 0;

                if (ptype.StockQtyEndDate != DateTime.MinValue)
                {
                    parameters1.Add("@isquerystockqtyenddate", ptype.IsQueryStockQtyEndDate);
                    result = db.Query("GP_StockCheckGetQty", parameters1, commandType: CommandType.StoredProcedure).FirstOrDefault();
                }
                else
                {
                    result = db.Query("Web_GetGoodsStocksQTYNotCargo", parameters1, commandType: CommandType.StoredProcedure).FirstOrDefault();
                }
                if (result != null && result.Count() > 0)
                {
                    ptype.FloatStockQTY = Convert.ToDecimal(result.floatstockqty);
                    ptype.AccountQTY = Convert.ToDecimal(result.accountqty);
                    // AccountFloatQTY is converted to an int, while the other quantities are
                    // decimals or strings.
                    ptype.AccountFloatQTY = Convert.ToInt32(result.accountfloatqty);
                    ptype.SaleUnitQTY = Convert.ToString(result.saleunitqty);
                    ptype.BuyUnitQTY = Convert.ToString(result.buyunitqty);
                    ptype.StockUnitQTY = Convert.ToString(result.stockunitqty);
                }
                else
                {
                    // This fallback leaves FloatStockQTY and AccountFloatQTY with whatever values
                    // they already held.
                    ptype.AccountQTY = 0m;
                    ptype.SaleUnitQTY = string.Empty;
                    ptype.BuyUnitQTY = string.Empty;
                    ptype.StockUnitQTY = string.Empty;
                }
            }
            else
            {
                ptype.AccountQTY = 0m;
                ptype.SaleUnitQTY = string.Empty;
                ptype.BuyUnitQTY = string.Empty;
                ptype.StockUnitQTY = string.Empty;
            }
        }
    }
}
