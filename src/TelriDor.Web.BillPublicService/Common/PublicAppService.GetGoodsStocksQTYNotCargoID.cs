/*
 * Looks up a product's stock quantities for one warehouse through a stored procedure and writes
 * them back onto the PtypeStockDto it is given, returning nothing. Query inputs come from the dto,
 * with empty strings standing in for unset values. The procedure is chosen by whether a stock end
 * date is set. Invalid ids or an empty result leave the quantities zeroed or blank.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Data;

using TelriDor.DbConnection;
using TelriDor.PushMessageSDK;
using TelriDor.Web.BillPublicService.Common.Dto;

using Galbenia.Dependency;

using JalviTec.ORM;

using Castle.Core.Logging;
using AutoMapper;
using AutoMapper.QueryableExtensions;


using TelriDor.Versions;
using TelriDor.Web.Caches;
using TelriDor.Web.Core;
using System.Web;

namespace TelriDor.Web.BillPublicService.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        private void GetGoodsStocksQTYNotCargoID(IDbContext db, PtypeStockDto ptype)
        {
            // A PID or KID that is not positive skips the query. Only AccountQTY and the three
            // unit strings are reset, so FloatStockQTY and AccountFloatQTY keep whatever the
            // caller had.
            if (ptype.KID <= 0 || !(ptype.PID > 0))
            {
                ptype.AccountQTY = 0;
                ptype.SaleUnitQTY = string.Empty;
                ptype.BuyUnitQTY = string.Empty;
                ptype.StockUnitQTY = string.Empty;

                return;
            }

            SqlDbParameters instancePrams = new SqlDbParameters();
            instancePrams.Add("@pid", ptype.PID);
            instancePrams.Add("@KID", ptype.KID);
            instancePrams.Add("@ItemID", ptype.ItemID);
            instancePrams.Add("@GoodsNumber", ptype.GoodsNumber);
            // A null or zero cost price is sent as an empty string rather than 0, so for example 0
            // gives "" and 12.5 gives "12.5". Base unit and MUID follow the same zero-to-empty
            // rule.
            instancePrams.Add("@goodscostprice", ptype.GoodsCostPrice==null || ptype.GoodsCostPrice==0 ?string.Empty: ptype.GoodsCostPrice.ToString());
            instancePrams.Add("@baseunitid", ptype.BaseUnitID == 0 ? string.Empty : ptype.BaseUnitID.ToString());
            instancePrams.Add("@muid", ptype.MUID == 0 ? string.Empty : ptype.MUID.ToString());



            // Dates are normalised to yyyy-MM-dd, so "2020/3/5" becomes "2020-03-05".
            // DateTime.Parse reads the text with the current culture and throws on text it cannot
            // parse, and no exception is caught here.
            if (string.IsNullOrEmpty(ptype.ProduceDate))
            {
                instancePrams.Add("@producedate", "");
            }
            else
            {
                DateTime t = DateTime.Parse(ptype.ProduceDate);
                instancePrams.Add("@producedate", t.ToString("yyyy-MM-dd"));
            }

            if (string.IsNullOrEmpty(ptype.ValidDate))
            {
                instancePrams.Add("@validdate", "");
            }
            else
            {
                DateTime t = DateTime.Parse(ptype.ValidDate);
                instancePrams.Add("@validdate", t.ToString("yyyy-MM-dd"));
            }

            // DateTime.MinValue means no end date was given. In that case the end-date parameter
            // is left out entirely, and the same test below selects the other procedure.
            if (ptype.StockQtyEndDate != DateTime.MinValue)
            {
                instancePrams.Add("@stockqtyenddate", ptype.StockQtyEndDate.ToString("yyyy-MM-dd"));
            }

            // The flag is 1 when a goods number was supplied and 0 otherwise, so the procedure can
            // tell whether to filter by it.
            instancePrams.Add("@isSelectedGoodsNo", string.IsNullOrEmpty(ptype.GoodsNumber) ? 0 : 1);

            // The row is held as dynamic so that its columns can be read by name further down.
            dynamic instanceObj = 0;

            if (ptype.StockQtyEndDate != DateTime.MinValue)
            {
                instancePrams.Add("@isquerystockqtyenddate", ptype.IsQueryStockQtyEndDate);

                instanceObj = (db.Query("GP_StockCheckGetQty", instancePrams, commandType: CommandType.StoredProcedure)).FirstOrDefault();
            }
            else
            {
                instanceObj = (db.Query("Web_GetGoodsStocksQTYNotCargo", instancePrams, commandType: CommandType.StoredProcedure)).FirstOrDefault();
            }

            // No row at all, or a row with no entries, gets the same reset as the id guard above.
            if (instanceObj == null || instanceObj.Count() == 0)
            {
                ptype.AccountQTY = 0;
                ptype.SaleUnitQTY = string.Empty;
                ptype.BuyUnitQTY = string.Empty;
                ptype.StockUnitQTY = string.Empty;
                return;
            }
            // These member names must match the column names the procedure returns, since dynamic
            // binding resolves them only at run time.
            ptype.FloatStockQTY = Convert.ToDecimal(instanceObj.floatstockqty);
            ptype.AccountQTY = Convert.ToDecimal(instanceObj.accountqty);
            ptype.AccountFloatQTY = Convert.ToInt32(instanceObj.accountfloatqty);
            ptype.SaleUnitQTY = Convert.ToString(instanceObj.saleunitqty);
            ptype.BuyUnitQTY = Convert.ToString(instanceObj.buyunitqty);
            ptype.StockUnitQTY = Convert.ToString(instanceObj.stockunitqty);
        }
    }
}
