/*
 * Fetches one goods item's stock quantities from the Web_GetGoodsAllStocksQTYNotDate stored
 * procedure and writes them back onto the PtypeStockDto passed in, so callers read the updated
 * object. Parameters come from the DTO: zero or missing values are sent as empty strings, dates
 * are normalized to yyyy-MM-dd, and the cargo and end-date parameters are added only when they
 * apply.
 */
using System;
using TelriDor.DbConnection;
using Galbenia.Dependency;
using System.Data;
using System.Linq;
using Newtonsoft.Json.Linq;
using TelriDor.Web.Logger;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Languages;
using TelriDor.Web.Config;
using TelriDor.PushMessageSDK;

namespace TelriDor.Web.BillPublicService.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        private void GetGoodsAllStocksQTYNotDate(IDbContext db, PtypeStockDto ptype)
        {
            SqlDbParameters sqlDbParameters = new SqlDbParameters()
            {
                { "@pid",ptype.PID},
                {"@ItemID",ptype.ItemID},
                {"@GoodsNumber",ptype.GoodsNumber},
                {"@goodscostprice",ptype.GoodsCostPrice!=null&&ptype.GoodsCostPrice!=0? ptype.GoodsCostPrice.ToString():""},
                {"@baseunitid",ptype.BaseUnitID==0?"":ptype.BaseUnitID.ToString()},
                {"@muid",ptype.MUID==0?"":ptype.MUID.ToString()}
            };
            if (string.IsNullOrEmpty(ptype.ProduceDate))
            {
                sqlDbParameters.Add("@producedate", "");
            }
            else {
                // DateTime.Parse throws on text it cannot read, and the format below drops any
                // time part.
                var date = DateTime.Parse(ptype.ProduceDate);
                sqlDbParameters.Add("@producedate", date.ToString("yyyy-MM-dd"));
            }
            if (string.IsNullOrEmpty(ptype.ValidDate))
            {
                sqlDbParameters.Add("@validdate", "");
            }
            else
            {
                var date = DateTime.Parse(ptype.ValidDate);
                sqlDbParameters.Add("@validdate", date.ToString("yyyy-MM-dd"));
            }
            //是否启用货位
            if (UserConfigSetting.mngcargospace)
            {
                // Cargo parameters are sent only while cargo-space management is on; any nonzero
                // CargoID sets IfUseCargo to 1.
                sqlDbParameters.Add("@CargoID", ptype.CargoID);
                sqlDbParameters.Add("@IfUseCargo", ptype.CargoID == 0 ? 0 : 1);
            }
            // DateTime.MinValue means no end date, and the parameter is then left out rather than
            // sent empty.
            if (ptype.StockQtyEndDate != DateTime.MinValue)
            {
                sqlDbParameters.Add("@stockqtyenddate", ptype.StockQtyEndDate.ToString("yyyy-MM-dd"));
            }
            sqlDbParameters.Add("@isSelectedGoodsNo", string.IsNullOrEmpty(ptype.GoodsNumber) ? 0 : 1);
            // Only the first returned row is read.
            var str = db.Query("Web_GetGoodsAllStocksQTYNotDate", sqlDbParameters, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
            // With no row, FloatStockQTY and AccountFloatQTY keep whatever values they already
            // had.
            if (str == null || str.Count() == 0)
            {
                ptype.AccountQTY = 0;
                ptype.SaleUnitQTY = "";
                ptype.BuyUnitQTY = "";
                ptype.StockUnitQTY = "";
            }
            else
            {
                ptype.FloatStockQTY = Convert.ToDecimal(str.floatstockqty);
                ptype.AccountQTY = Convert.ToDecimal(str.accountqty);
                ptype.AccountFloatQTY = Convert.ToInt32(str.accountfloatqty);
                ptype.SaleUnitQTY = Convert.ToString(str.saleunitqty);
                ptype.BuyUnitQTY = Convert.ToString(str.buyunitqty);
                ptype.StockUnitQTY = Convert.ToString(str.stockunitqty);
            }
        }
    }
}
