/*
 * Looks up the stock quantity of one goods item by calling the stored procedure
 * Web_GetGoodsStocksQTYNotDate and writes the result back onto the same PtypeStockDto. That DTO
 * carries both the inputs (ids, goods number, cost price, units, dates, cargo) and the outputs
 * (account and float quantities plus per-unit quantity text). Invalid ids or an empty result leave
 * the outputs reset to zero or empty.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.BillPublicService.Common
{
    /// <summary>
    ///公共档案 服务类
    /// </summary>
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        #region
        /// <summary>
        /// 获取库存数量（不带日期）
        /// </summary>
        /// <param name="db">数据库上下文</param>
        /// <param name="ptype">商品库存查询条件及结果</param>
        private void GetGoodsStocksQTYNotDate(IDbContext db, PtypeStockDto ptype)
        {
            // A KID or PID that is not positive skips the database call entirely. FloatStockQTY
            // and AccountFloatQTY keep whatever values they already had, here and in the
            // empty-result branch.
            if (ptype.KID <= 0 || !(ptype.PID > 0))
            {
                ptype.AccountQTY = 0;
                ptype.SaleUnitQTY = string.Empty;
                ptype.BuyUnitQTY = string.Empty;
                ptype.StockUnitQTY = string.Empty;
                return;
            }

            //生成参数
            var paras = new SqlDbParameters();
            paras.Add("@pid", ptype.PID);
            paras.Add("@KID", ptype.KID);
            paras.Add("@ItemID", ptype.ItemID);
            paras.Add("@GoodsNumber", ptype.GoodsNumber);
            // A zero or null cost price, base unit or unit id is sent as an empty string rather
            // than as a number.
            paras.Add("@goodscostprice", ptype.GoodsCostPrice == null || ptype.GoodsCostPrice == 0 ? string.Empty : ptype.GoodsCostPrice.ToString());
            paras.Add("@baseunitid", ptype.BaseUnitID == 0 ? string.Empty : ptype.BaseUnitID.ToString());
            paras.Add("@muid", ptype.MUID == 0 ? string.Empty : ptype.MUID.ToString());
            var produceDate = string.Empty;

            if (string.IsNullOrEmpty(ptype.ProduceDate))
            {
                paras.Add("@producedate", "");
            }
            else
            {
                // DateTime.Parse follows the current culture and throws on text it cannot read.
                // The date is normalised to yyyy-MM-dd before it is sent.
                produceDate = DateTime.Parse(ptype.ProduceDate).ToString("yyyy-MM-dd");
                paras.Add("@producedate", produceDate);
            }
            var validDate = string.Empty;

            if (string.IsNullOrEmpty(ptype.ValidDate))
            {
                paras.Add("@validdate", "");
            }
            else
            {
                validDate = DateTime.Parse(ptype.ValidDate).ToString("yyyy-MM-dd");
                paras.Add("@validdate", validDate);
            }
            // Cargo parameters are added only when cargo-space management is on. IfUseCargo is 1
            // for any nonzero CargoID.
            if (UserConfigSetting.mngcargospace)
            {
                paras.Add("@CargoID", ptype.CargoID);
                paras.Add("@IfUseCargo", ptype.CargoID == 0 ? 0 : 1);
            }
            // DateTime.MinValue means no end date was set, so the parameter is left out.
            if (ptype.StockQtyEndDate != DateTime.MinValue)
            {
                paras.Add("@stockqtyenddate", ptype.StockQtyEndDate.ToString("yyyy-MM-dd"));
            }
            paras.Add("@isSelectedGoodsNo", string.IsNullOrEmpty(ptype.GoodsNumber) ? 0 : 1);
            // Only the first returned row is used. Its columns are read dynamically by name.
            var stocksqty = db.Query("Web_GetGoodsStocksQTYNotDate", paras, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
            if (stocksqty == null || stocksqty.Count() == 0)
            {
                ptype.AccountQTY = 0;
                ptype.SaleUnitQTY = string.Empty;
                ptype.BuyUnitQTY = string.Empty;
                ptype.StockUnitQTY = string.Empty;
            }
            else
            {
                // The row's columns are converted to the DTO's types. The three unit quantities
                // are kept as text.
                ptype.FloatStockQTY = Convert.ToDecimal(stocksqty.floatstockqty);
                ptype.AccountQTY = Convert.ToDecimal(stocksqty.accountqty);
                ptype.AccountFloatQTY = Convert.ToInt32(stocksqty.accountfloatqty);
                ptype.SaleUnitQTY = Convert.ToString(stocksqty.saleunitqty);
                ptype.BuyUnitQTY = Convert.ToString(stocksqty.buyunitqty);
                ptype.StockUnitQTY = Convert.ToString(stocksqty.stockunitqty);
            }
        }
        #endregion
    }
}
