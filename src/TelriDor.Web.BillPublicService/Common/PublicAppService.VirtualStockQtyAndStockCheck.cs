/*
 * Collects stock figures for one goods line held in a PtypeStockDto, either by querying right away
 * or by appending a row to a DataTable the caller supplies for a later batch lookup. When virtual
 * stock is off in UserConfigSetting, both virtual-stock helpers set VirtualStockQTY to 0 and do
 * nothing more. CheckGoodsStocksQTY either clears the line's quantity fields or appends a row
 * whose dates are rewritten as yyyy-MM-dd. The two per-PID sum methods open their own connection
 * from the factory rather than using a passed context.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Logger;
using TelriDor.Web.BillPublicService.Common.Dto;

namespace TelriDor.Web.BillPublicService.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        #region AutoGenerateGoodsCost

        private void GetVirtrualAllStockQty(IDbContext db, PtypeStockDto ptype)
        {
            //虚库配置
            if (!UserConfigSetting.isVirtualStock)
            {
                ptype.VirtualStockQTY = 0;
                return;
            }
            // The goods line's PID, batch fields, ItemID and CargoID are passed along with the
            // session's EID and the costing setting, so the result depends on who calls and on
            // configuration.
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@PID", ptype.PID);
            param.Add("@OperatorId", SessionManager.EID);
            param.Add("@costing", UserConfigSetting.Costing);
            param.Add("@costprice", ptype.GoodsCostPrice);
            param.Add("@goodsnumber", ptype.GoodsNumber);
            param.Add("@producedate", ptype.ProduceDate);
            param.Add("@validdate", ptype.ValidDate);
            param.Add("@itemid", ptype.ItemID);
            param.Add("@cargoid", ptype.CargoID);
            // Only the first returned row is read; if there is none, VirtualStockQTY falls back to
            // 0 below.
            var r = db.Query("Gp_GetVirtualAllStockByConfig", param, null, true, commandType: CommandType.StoredProcedure).FirstOrDefault();
            if (r != null)
            {
                ptype.VirtualStockQTY = Convert.ToDecimal(r.VirtualQty);
            }
            else
            {
                ptype.VirtualStockQTY = 0;
            }
        }

        /// <summary>
        /// Unlike the single-line version, when virtual stock is on this only appends a row and
        /// leaves VirtualStockQTY unchanged.
        /// </summary>
        private void GetBacthVirtrualStockQty(DataTable table, PtypeStockDto ptype)
        {
            //虚库配置
            if (!UserConfigSetting.isVirtualStock)
            {
                ptype.VirtualStockQTY = 0;
                return;
            }
            // The table must already define every column named here; assigning to a missing column
            // throws.
            DataRow item = table.NewRow();
            item["KeyID"] = ptype.keyID;
            item["PID"] = ptype.PID;
            item["KID"] = ptype.KID;
            item["GoodsCostPrice"] = ptype.GoodsCostPrice;
            item["GoodsNumber"] = ptype.GoodsNumber;
            item["ProduceDate"] = ptype.ProduceDate;
            item["ValidDate"] = ptype.ValidDate;
            item["ItemID"] = ptype.ItemID;
            item["CargoID"] = ptype.CargoID;
            table.Rows.Add(item);
        }

        private void CheckGoodsStocksQTY(PtypeStockDto ptype, DataTable GoodsTable)
        {
            // A line with no KID or PID is cleared, and so is one with no cargo, unless it is a
            // BITMoveUntread bill. For example, KID 3, PID 5 and CargoID 0 is cleared for other
            // bill types but still gets a row for BITMoveUntread.
            if (ptype.KID <= 0 || ptype.PID <= 0 || (ptype.CargoID <= 0 && ptype.BillType != Models.BillType.BITMoveUntread))
            {
                ptype.AccountQTY = 0;
                ptype.SaleUnitQTY = string.Empty;
                ptype.BuyUnitQTY = string.Empty;
                ptype.StockUnitQTY = string.Empty;
            }
            else
            {
                DataRow item = GoodsTable.NewRow();
                item["KeyID"] = ptype.keyID;
                item["PID"] = ptype.PID;
                item["KID"] = ptype.KID;
                item["ItemID"] = ptype.ItemID;
                item["GoodsNumber"] = ptype.GoodsNumber;
                // A null or zero cost is written as an empty string; for example, 12.5 becomes
                // "12.5".
                item["GoodsCostPrice"] = (ptype.GoodsCostPrice != null && ptype.GoodsCostPrice != 0) ? ptype.GoodsCostPrice.ToString() : string.Empty;
                //基本、副、库存单位
                item["baseunitid"] = ptype.BaseUnitID == 0 ? string.Empty : ptype.BaseUnitID.ToString();
                // Zero unit IDs are written as empty strings rather than as 0.
                item["MUID"] = ptype.MUID == 0 ? string.Empty : ptype.MUID.ToString();
                if (string.IsNullOrEmpty(ptype.ProduceDate))
                {
                    item["producedate"] = "";
                }
                else
                {
                    // DateTime.Parse uses the current culture and throws FormatException on text
                    // it cannot read; the parsed value is re-emitted in one fixed format.
                    DateTime dDate = DateTime.Parse(ptype.ProduceDate);
                    item["producedate"] = dDate.ToString("yyyy-MM-dd");
                }
                if (string.IsNullOrEmpty(ptype.ValidDate))
                {
                    item["validdate"] = "";
                }
                else
                {
                    DateTime dDate = DateTime.Parse(ptype.ValidDate);
                    item["validdate"] = dDate.ToString("yyyy-MM-dd");
                }
                // Cargo columns are set only when cargo-space management is on; otherwise they
                // stay unset in the row.
                if (UserConfigSetting.mngcargospace)
                {
                    item["CargoID"] = ptype.CargoID;
                    // Because of the check above, CargoID can be 0 here only for BITMoveUntread,
                    // which gives IfUseCargo 0.
                    item["IfUseCargo"] = ptype.CargoID == 0 ? 0 : 1;
                }
                // DateTime.MinValue means no end date, so the column is left unset.
                if (ptype.StockQtyEndDate != DateTime.MinValue)
                {
                    item["stockqtyenddate"] = ptype.StockQtyEndDate.ToString("yyyy-MM-dd");
                }
                item["isSelectedGoodsNo"] = string.IsNullOrEmpty(ptype.GoodsNumber) ? 0 : 1;
                GoodsTable.Rows.Add(item);
            }
        }

        /// <summary>
        /// 获取批次库存
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        private Nullable<decimal> GetGoodsStocksQTY(int pid)
        {
            Nullable<decimal> qty = null;
            // Sums QTY over every row for the PID, with no filter on location or batch.
            var sql = "SELECT SUM(QTY) AS QTY FROM Main_goodsstocks_qty a where a.PID = @pid ";
            var param = new SqlDbParameters();
            param.Add("@pid", pid);
            using (var db = this._dbConnectionFacotry.Create())
            {
                // The connection is created here and disposed when the using block ends.
                var obj = db.SelectFirstRow(sql, param, commandType: System.Data.CommandType.Text);
                 qty = obj.GetValue<decimal>("qty");
             }
            return qty;
        }

        /// <summary>
        /// 获取批次虚拟库存
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        private Nullable<decimal> GetGoodsStocksVirtualQTY(int pid)
        {
            Nullable<decimal> qty = null;
            // Same query shape as GetGoodsStocksQTY, but sums FLOATQTY instead of QTY.
            var sql = "SELECT SUM(FLOATQTY) AS QTY FROM Main_goodsstocks_qty a where a.PID = @pid ";
            var param = new SqlDbParameters();
            param.Add("@pid", pid);
            using (var db = this._dbConnectionFacotry.Create())
            {
                var obj = db.SelectFirstRow(sql, param, commandType: System.Data.CommandType.Text);
                qty = obj.GetValue<decimal>("qty");
            }
            return qty;
        }
        #endregion
    }
}
