/*
 * Fills stock fields on each DTO in a list by sending all usable items to one stored procedure as
 * a table-valued parameter, then matching the result rows back by row index and product id. Items
 * with no matching row get zero workshop quantity and empty unit strings.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Web;

namespace TelriDor.Web.BillPublicService.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {

        /// <summary>
        /// Changes the DTOs in ptypelist in place and returns nothing.
        /// </summary>
        private void GetGoodsWorkShopsQTYBatch(IDbContext db, List<PtypeStockDto> ptypelist)
        {
            var pTypeListTable = new DataTable();
            pTypeListTable.Columns.Add("ID", typeof(int));
            pTypeListTable.Columns.Add("PID", typeof(int));
            pTypeListTable.Columns.Add("WID", typeof(int));
            pTypeListTable.Columns.Add("ItemID", typeof(int));
            pTypeListTable.Columns.Add("GoodsNumber", typeof(string));
            pTypeListTable.Columns.Add("GoodsCostPrice", typeof(string));
            pTypeListTable.Columns.Add("producedate", typeof(string));
            pTypeListTable.Columns.Add("validdate", typeof(string));
            pTypeListTable.Columns.Add("baseunitid", typeof(string));
            pTypeListTable.Columns.Add("MUID", typeof(string));
            pTypeListTable.Columns.Add("isSelectedGoodsNo", typeof(string));
            var idx = 0;
            foreach (var item in ptypelist)
            {
                // A zero index counts as unset and is replaced by the item's list position, so
                // indexes 0,0,5 become 0,1,5; nonzero indexes are kept, so two items can end up
                // sharing one.
                if (item.__rowIndex == 0)
                {
                    item.__rowIndex = idx;
                }
                // The counter advances for every item, skipped ones included, so assigned indexes
                // always equal list positions.
                idx++;
                // Skipped items send no row, so the second loop gives them the no-match defaults.
                if (item.WID <= 0 || item.PID <= 0)
                {
                    continue;
                }
                var row = pTypeListTable.NewRow();
                // Lower-case names such as "id" still reach "ID", because DataRow column lookup
                // falls back to a case-insensitive match.
                row["id"] = item.__rowIndex;
                row["pid"] = item.PID;
                row["WID"] = item.WID;
                row["ItemID"] = item.ItemID;
                row["GoodsNumber"] = item.GoodsNumber;
                // A null or zero cost price is sent as an empty string rather than "0".
                row["goodscostprice"] = item.GoodsCostPrice != null && item.GoodsCostPrice != 0 ? item.GoodsCostPrice.ToString() : string.Empty;
                row["baseunitid"] = item.BaseUnitID == 0 ? string.Empty : item.BaseUnitID.ToString();
                row["muid"] = item.MUID == 0 ? string.Empty : item.MUID.ToString();
                if (string.IsNullOrEmpty(item.ProduceDate))
                    row["producedate"] = ("");
                else
                {
                    // DateTime.Parse throws on text it cannot read; valid dates are normalized to
                    // yyyy-MM-dd.
                    var d = DateTime.Parse(item.ProduceDate);
                    row["producedate"] = (d.ToString("yyyy-MM-dd"));
                }
                if (string.IsNullOrEmpty(item.ValidDate))
                    row["validdate"] = ("");
                else
                {
                    var dt = DateTime.Parse(item.ValidDate);
                    row["validdate"] = (dt.ToString("yyyy-MM-dd"));
                }
                // Sends 1 when a goods number is present and 0 otherwise, stored as text in the
                // string column.
                row["isSelectedGoodsNo"] = (string.IsNullOrEmpty(item.GoodsNumber) ? 0 : 1);
                pTypeListTable.Rows.Add(row);
            }
            var parameters = new SqlDbParameters();
            parameters.Add("@PTypeList", pTypeListTable);
            var stocklist = db.Select("Web_GetGoodsStocksWhokShopQTYBatch", parameters, commandType: CommandType.StoredProcedure);
            foreach (var ptype in ptypelist)
            {
                // The -1 defaults keep rows without id or pid from matching; this scans all
                // results once per item.
                var stockitem = stocklist.Where(item => item.GetValue<int>("id", -1) == ptype.__rowIndex && item.GetValue<int>("pid", -1) == ptype.PID).FirstOrDefault();
                if (stockitem != null)
                {
                    ptype.FloatStockQTY = Convert.ToDecimal(stockitem.GetValue<decimal>("floatstockqty", 0));
                    ptype.WorkShopQty = Convert.ToDecimal(stockitem.GetValue<decimal>("workshopqty", 0));
                    ptype.SaleUnitQTY = stockitem.GetValue<string>("saleunitqty");
                    ptype.BuyUnitQTY = stockitem.GetValue<string>("buyunitqty");
                    ptype.StockUnitQTY = stockitem.GetValue<string>("stockunitqty");
                    continue;
                }
                // FloatStockQTY is left unchanged when no row matches.
                ptype.WorkShopQty = 0;
                ptype.SaleUnitQTY = string.Empty;
                ptype.BuyUnitQTY = string.Empty;
                ptype.StockUnitQTY = string.Empty;
            }
        }
    }
}
