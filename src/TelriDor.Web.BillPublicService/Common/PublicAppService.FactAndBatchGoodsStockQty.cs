/*
 * Looks up real-time warehouse stock for goods rows through two stored procedures, either one row
 * per call or a whole list in one call. The single-row method builds scalar parameters from a
 * PtypeStockDto and stores the first result row's factqty in FactQTY. The batch method packs each
 * qualifying row into a DataTable sent as a table-valued parameter, then matches result rows back
 * to the list by row index and PID to fill the quantity fields. Both format dates as yyyy-MM-dd
 * and send cargo values only when UserConfigSetting.mngcargospace is on, and both use the
 * IDbContext the caller passes in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Dependency;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Caches;
using JalviTec.ORM;

using TelriDor.Repository;
using TelriDor.Versions;
using TelriDor.Web.Logger;


namespace TelriDor.Web.BillPublicService.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        #region 文件 Web_GetFactGoodsStocksQTY


        #region 获取基础数据 - 商品包装 - 客户
        /// <summary>
        /// 获取实时库存 - 循环明细的 Web_GetFactGoodsStocksQTY
        /// </summary>
        /// <param name="ptype"></param>
        private void GetFactGoodsStockQty(IDbContext db, PtypeStockDto ptype)
        {
            // A non-positive warehouse, goods or cargo id skips the query and reports zero stock,
            // so CargoID 0 gives FactQTY 0 even when cargo management is off.
            if (ptype.KID <= 0 || ptype.PID <= 0 || ptype.CargoID <= 0)
            {
                ptype.FactQTY = 0;
            }
            else
            {// Get 实时库存
                var parmeters = new SqlDbParameters();
                parmeters.Add("@pid", ptype.PID);
                parmeters.Add("@KID", ptype.KID);
                parmeters.Add("@ItemID", ptype.ItemID);
                parmeters.Add("@GoodsNumber", ptype.GoodsNumber);

                // An empty date is sent as an empty string, not null. A non-empty one is parsed
                // and reformatted, so any time part is dropped. A string DateTime.Parse cannot
                // read throws FormatException out of the method.
                if (string.IsNullOrEmpty(ptype.ProduceDate))
                    parmeters.Add("@producedate", "");
                else
                {
                    var produceDate = DateTime.Parse(ptype.ProduceDate);
                    parmeters.Add("@producedate", produceDate.ToString("yyyy-MM-dd"));
                }

                if (string.IsNullOrEmpty(ptype.ValidDate))
                    parmeters.Add("@validdate", "");
                else
                {
                    var validDate = DateTime.Parse(ptype.ValidDate);
                    parmeters.Add("@validdate", validDate.ToString("yyyy-MM-dd"));
                }

                // The else branch is reached only with CargoID above zero, so IfUseCargo is always
                // 1 here.
                if (UserConfigSetting.mngcargospace)
                {
                    parmeters.Add("@CargoID", ptype.CargoID);
                    parmeters.Add("@IfUseCargo", ptype.CargoID == 0 ? 0 : 1);
                }

                // Sends 1 when a specific goods number was given and 0 when GoodsNumber is null or
                // empty.
                parmeters.Add("@isSelectedGoodsNo", string.IsNullOrEmpty(ptype.GoodsNumber) ? 0 : 1);

                // Only the first result row is used, read as a dynamic row.
                dynamic qty = db.Query("Web_GetFactGoodsStocksQTY", parmeters, null, true,
                    commandType: CommandType.StoredProcedure).FirstOrDefault();
                // The row is cast to IEnumerable to count its columns. A missing row or a row with
                // no columns means zero stock.
                if (qty == null || ((System.Collections.IEnumerable)qty).Cast<object>().Count() == 0)
                {
                    ptype.FactQTY = 0;
                }
                else
                {
                    // Convert.ToInt32 rounds a decimal factqty to the nearest even integer on
                    // ties, e.g. 2.5 becomes 2.
                    ptype.FactQTY = Convert.ToInt32(qty.factqty);
                }
            }
        }
        #endregion

        #endregion


        #region 文件 Web_GetGoodsStocksQTYBatch

        #region 获取基础数据 - 获取商品库存最新QTY
        /// <summary>
        /// 获取实时库存 - 一个商品多个包装取仓库的实时库存 - Web_GetGoodsStocksQTYBatch
        /// </summary>
        /// <param name="ptypelist"></param>
        private void GetGoodsStocksQTYBatch(IDbContext db, List<PtypeStockDto> ptypelist)
        {
            // These columns form the table passed to the procedure as the GoodsStocksDto type.
            var param = new SqlDbParameters();
            var ptableDto = new DataTable();
            ptableDto.Columns.Add("ID", typeof(int));
            ptableDto.Columns.Add("PID", typeof(int));
            ptableDto.Columns.Add("KID", typeof(int));
            ptableDto.Columns.Add("ItemID", typeof(int));
            ptableDto.Columns.Add("GoodsNumber", typeof(string));
            ptableDto.Columns.Add("CargoID", typeof(int));
            ptableDto.Columns.Add("GoodsCostPrice", typeof(string));
            ptableDto.Columns.Add("producedate", typeof(string));
            ptableDto.Columns.Add("validdate", typeof(string));
            ptableDto.Columns.Add("stockqtyenddate", typeof(string));
            ptableDto.Columns.Add("baseunitid", typeof(string));
            ptableDto.Columns.Add("MUID", typeof(string));
            ptableDto.Columns.Add("isSelectedGoodsNo", typeof(string));
            ptableDto.Columns.Add("IfUseCargo", typeof(string));

            // index counts every item, skipped ones included, so a row whose __rowIndex was 0 gets
            // its list position. A row at position 0 keeps 0.
            var index = 0;
            foreach (var item in ptypelist)
            {
                // A row with no cargo is skipped unless its bill type is Payaccounts, so
                // Payaccounts rows are queried even without a cargo location.
                var whermark = item.CargoID <= 0 && !(item.BillType == BillType.Payaccounts);
                if (item.__rowIndex == 0)
                    item.__rowIndex = index;
                index++;

                if ((item.KID <= 0 || item.PID <= 0) || whermark)
                {
                    continue;
                }
                else
                {
                    // Get 实时库存
                    var dr = ptableDto.NewRow();
                    // Lower-case names such as "id" still find the "ID" column, because DataRow
                    // name lookup falls back to a case-insensitive match.
                    dr["id"] = item.__rowIndex;
                    dr["pid"] = item.PID;
                    dr["KID"] = item.KID;
                    dr["ItemID"] = item.ItemID;
                    dr["GoodsNumber"] = item.GoodsNumber;
                    // A null or zero cost price, a zero base unit and a zero MUID are all sent as
                    // empty strings.
                    dr["goodscostprice"] = item.GoodsCostPrice != null && item.GoodsCostPrice !=0 ? item.GoodsCostPrice.ToString() : string.Empty;
                    dr["baseunitid"] = item.BaseUnitID == 0 ? string.Empty : item.BaseUnitID.ToString();
                    dr["muid"] = item.MUID == 0 ? string.Empty : item.MUID.ToString();
                    if (string.IsNullOrEmpty(item.ProduceDate))
                        dr["producedate"] = "";
                    else
                    {
                        var produceDate = DateTime.Parse(item.ProduceDate);
                        dr["producedate"] = produceDate.ToString("yyyy-MM-dd");
                    }

                    if (string.IsNullOrEmpty(item.ValidDate))
                        dr["validdate"] = "";
                    else
                    {
                        var validDate = DateTime.Parse(item.ValidDate);
                        dr["validdate"] = validDate.ToString("yyyy-MM-dd");
                    }
                    
                    // With the setting off, CargoID and IfUseCargo stay DBNull. For a Payaccounts
                    // row with CargoID 0, IfUseCargo is 0.
                    if (UserConfigSetting.mngcargospace)
                    {
                        dr["CargoID"] = item.CargoID;
                        dr["IfUseCargo"] = item.CargoID == 0 ? 0 : 1;
                    }

                    dr["isSelectedGoodsNo"] = string.IsNullOrEmpty(item.GoodsNumber) ? 0 : 1;
                    ptableDto.Rows.Add(dr);
                }
            }

            // ifwx is always sent as 0 from here.
            param.Add("@ifwx", 0);
            param.Add("@PTypeList", ptableDto, "GoodsStocksDto");

            // All qualifying rows go to the database in one round trip.
            var dtbuy = db.Select("Web_GetGoodsStocksQTYBatch", param, null, null, CommandType.StoredProcedure, true);
            foreach (var ptype in ptypelist)
            {
                // A result row must match both the row index and the PID. The search is linear for
                // each item, so the cost grows with list size times result count.
                var buyitem = dtbuy.Where(item => item.GetValue<int>("id", -1) == ptype.__rowIndex
                && item.GetValue<int>("pid", -1) == ptype.PID).FirstOrDefault();
                //包装
                if (buyitem != null)
                {
                    // Columns missing from the result fall back to 0 for the quantities.
                    ptype.FloatStockQTY = Convert.ToDecimal(buyitem.GetValue<decimal>("floatstockqty", 0));
                    ptype.AccountQTY = Convert.ToDecimal(buyitem.GetValue<decimal>("accountqty", 0));
                    ptype.SaleUnitQTY = buyitem.GetValue<string>("saleunitqty");
                    ptype.BuyUnitQTY = buyitem.GetValue<string>("buyunitqty");
                    ptype.StockUnitQTY = buyitem.GetValue<string>("stockunitqty");
                }
                else
                {
                    // Rows that were skipped or got no matching result end with zero account
                    // quantity and empty unit-quantity strings.
                    ptype.AccountQTY = 0;
                    ptype.SaleUnitQTY = string.Empty;
                    ptype.BuyUnitQTY = string.Empty;
                    ptype.StockUnitQTY = string.Empty;
                }
            }
        }
        #endregion
        #endregion
    }
}
