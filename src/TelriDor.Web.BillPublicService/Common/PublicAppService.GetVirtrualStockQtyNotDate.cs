/*
 * Sets a stock row's virtual-stock quantity. When virtual stock is switched off it sets zero
 * without calling the database. Otherwise it uses the VirtualQty of the first row from
 * Gp_GetVirtualStockByConfigNotDate, or zero when no row comes back.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;

namespace TelriDor.Web.BillPublicService.Common
{
    public partial class PublicAppService
    {
        /// <summary>
        /// 获取虚拟库存（不带日期）: as GetVirtrualStockQty, through Gp_GetVirtualStockByConfigNotDate
        /// (the core modules' PublicAppService does the same)
        /// </summary>
        void GetVirtrualStockQtyNotDate(IDbContext db, PtypeStockDto ptype)
        {
            if (!UserConfigSetting.isVirtualStock)
            {
                ptype.VirtualStockQTY = 0;
                return;
            }
            var p = new SqlDbParameters();
            p.Add("@PID", ptype.PID);
            // The operator comes from the session, not from the row.
            p.Add("@OperatorId", SessionManager.EID);
            p.Add("@Kid", ptype.KID);
            p.Add("@costing", UserConfigSetting.Costing);
            // Unlike the stock-quantity call, cost price and dates are passed as they are, with no
            // empty-string substitution or date reformatting.
            p.Add("@costprice", ptype.GoodsCostPrice);
            p.Add("@goodsnumber", ptype.GoodsNumber);
            p.Add("@producedate", ptype.ProduceDate);
            p.Add("@validdate", ptype.ValidDate);
            p.Add("@itemid", ptype.ItemID);
            p.Add("@cargoid", ptype.CargoID);
            var virtualR = db.Query("Gp_GetVirtualStockByConfigNotDate", p, commandType: CommandType.StoredProcedure).FirstOrDefault();
            ptype.VirtualStockQTY = virtualR != null ? Convert.ToDecimal((dynamic)virtualR.VirtualQty) : 0;
        }
    }
}
