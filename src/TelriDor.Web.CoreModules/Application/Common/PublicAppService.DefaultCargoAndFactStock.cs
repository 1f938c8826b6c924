/*
 * Reads a department's deleted flag, a product's or warehouse's default cargo slot, and actual
 * stock quantities, and prepares per-product stock rows. Lookups without a DbContext parameter
 * open and dispose their own connection from the connection factory. The overloads that take a
 * DbContext run on the caller's context and leave it open. GetFactGoodsStockQty calls a stored
 * procedure and writes FactQTY back into the passed PtypeStockDto. CheckGoodsStocksQTY runs no
 * query and only appends a row to a caller-owned DataTable; both format dates as yyyy-MM-dd and
 * set cargo values only when cargo space management is on.
 */
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.ApplicationServices.Dtos;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Common.CargoManager;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Menus;
using TelriDor.Web.CoreModules.Application.PublicModuals.PBatches;
using TelriDor.Web.CoreModules.Application.PublicModuals.SupplyChains;
using TelriDor.Web.CoreModules.Application.ServicesImp;
using TelriDor.Web.CoreModules.Application.Sys.PublicModels;
using TelriDor.Web.FrameWorks.Windsor;
using TelriDor.Web.Helpers;
using TelriDor.Web.Models;
using TelriDor.Web.ORM.Domain.Account.System;
using TelriDor.Web.ORM.Domain.Common;
using TelriDor.Web.ORM.Domain.Common.Goods;
using TelriDor.Web.ORM.Domain.Goods;
using TelriDor.Web.ORM.Domain.Goods.Codes;
using TelriDor.Web.ORM.Domain.Goods.PTypes;
using TelriDor.Web.ORM.Domain.IO.SaleReturn;
using TelriDor.Web.ORM.Domain.Logging;
using TelriDor.Web.ORM.Domain.Manage;
using TelriDor.Web.ORM.Domain.Manage.Department;
using TelriDor.Web.ORM.Domain.Public.Destributions;
using TelriDor.Web.ORM.Domain.Public.Lackorders;
using TelriDor.Web.ORM.Domain.Public.Members;
using TelriDor.Web.ORM.Domain.Public.PModels;
using TelriDor.Web.ORM.Domain.Public.Pnumbers;
using TelriDor.Web.ORM.Domain.Public.PStorages;
using TelriDor.Web.ORM.Domain.Public.Stock;
using TelriDor.Web.ORM.Domain.Public.Ulities.UpdateResults;
using TelriDor.Web.ORM.Utils;
using TelriDor.Web.Utilities;
using TelriDor.Web.Utilities.Excels;
using TelriDor.Web.Utilities.Export;
using TelriDor.Web.Utilities.Extensions;
using TelriDor.Web.Utilities.File;
using TelriDor.Web.Utilities.Logging;
using TelriDor.Web.Utilities.Request;
using TelriDor.Web.Utilities.Transactions;
using TelriDor.Web.Utilities.Web;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Linq.Dynamic;
using TelriDor.Versions;
using TelriDor.Web.CommonModules.ApplicationServices;
using TelriDor.Web.ORM.Domain.Common.Prints;

namespace TelriDor.Web.CoreModules.Application.Common
{
    public partial class PublicAppService : IPublicAppService, Galbenia.Dependency.ITransientDependency
    {

        /// <summary>
        /// 验证部门状态
        /// </summary>
        /// <param name="did"></param>
        /// <returns>
        /// true:已删除; false:未删除
        /// </returns>
        private bool IsDepartmentDisable(int did)
        {
            string sql;
            dynamic result;
            sql = "SELECT deleted FROM dbo.bas_Department WHERE did = @did";

            using (DbContext context = this._dbConnectionFacotry.Create())
            {

                result = context.Query(sql, new
                {
                    did = did,
                }).FirstOrDefault();


                // A missing row means no department has that id, so an unknown did also reports
                // true, exactly like a deleted one.
                if (result == null || Convert.ToBoolean(result.deleted))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 取得商品的业务窗口的默认仓位
        /// </summary>
        /// <param name="pid">商品Id</param>
        /// <param name="billtype">单据类型，销售单传二十二(22)</param>
        /// <param name="kid">业务窗口仓库Id，为零时忽略窗口仓库，返回其它仓库默认仓位</param>
        /// <returns></returns>
        private CargoStockDto GetPtypeDefaultCargo(int pid, BillType billtype, int kid = 0)
        {
            // billtype is accepted but not used in the query; only pid and the optional kid filter
            // the rows.
            string sql;
            dynamic data;
            sql = @"SELECT CT.fullname as cargofullname,CT.cargoid,K.KID,k.FullName AS Kfullname
            FROM Bas_PType_DefaultStock DS INNER JOIN dbo.Bas_Stock K ON K.KID = DS.KID
            INNER JOIN dbo.Bas_CargoType CT ON CT.CargoID = DS.CargoID WHERE PID = @pid ";
            // With kid 0 the filter is left out, and kid is still sent but unused. The filter is
            // on the cargo slot's own warehouse (CT.KID), not DS.KID. With no ORDER BY, which of
            // several matching rows comes first is up to the server.
            if (kid != 0)
            {
                sql += " AND CT.KID = @kid";
            }

            using (var db = this._dbConnectionFacotry.Create())
            {
                //取得商品默认仓位
                data = db.Query<CargoStockDto>(sql, new { pid = pid, kid = kid }).FirstOrDefault();
                // Null when the product has no default-stock row, or none in warehouse kid.
                return data;
            }

        }

        /// <summary>
        /// Returns the slot flagged IsDefault=1 for the warehouse, or null if it has none; if
        /// several are flagged, the first row returned wins.
        /// </summary>
        public CargoStockDto GetDefaultCargo(int kid)
        {
            string sql;
            sql = "SELECT fullname as cargofullname,cargoid FROM Bas_cargotype WHERE  Kid = @kid  AND  IsDefault=1 ";

            //取得仓库默认仓位
            using (var db = this._dbConnectionFacotry.Create())
            {
                var data = db.Query<CargoStockDto>(sql, new { kid = kid, }).FirstOrDefault();
                return data;
            }
        }

        /// <summary>
        /// Same query as the overload above, but it runs on the caller's context and does not
        /// dispose it.
        /// </summary>
        private CargoStockDto GetPtypeDefaultCargo(int pid, BillType billtype, DbContext db, int kid = 0)
        {
            string sql;
            dynamic data;
            sql = @"SELECT CT.fullname as cargofullname,CT.cargoid,K.KID,k.FullName AS Kfullname
            FROM Bas_PType_DefaultStock DS INNER JOIN dbo.Bas_Stock K ON K.KID = DS.KID
            INNER JOIN dbo.Bas_CargoType CT ON CT.CargoID = DS.CargoID WHERE PID = @pid ";
            if (kid != 0)
            {
                sql += " AND CT.KID = @kid";
            }

            //取得商品默认仓位
            data = db.Query<CargoStockDto>(sql, new { pid = pid, kid = kid }).FirstOrDefault();
            return data;

        }

        /// <summary>
        /// 取得窗口默认仓位
        /// </summary>
        /// <param name="kid">仓库Id</param>
        /// <param name="db"></param>
        /// <returns></returns>
        public CargoStockDto GetDefaultCargo(int kid, DbContext db)
        {
            // Same lookup as GetDefaultCargo(int), executed on the supplied context without
            // disposing it.
            string sql;
            sql = "SELECT fullname as cargofullname,cargoid FROM Bas_cargotype WHERE  Kid = @kid  AND  IsDefault=1 ";

            //取得仓库默认仓位
            var data = db.Query<CargoStockDto>(sql, new { kid = kid, }).FirstOrDefault();
            return data;
        }

        /// <summary>
        /// 取得商品实存数（按仓位取数）
        /// </summary>
        /// <param name="ptype"></param>
        private void GetFactGoodsStockQty(PtypeStockDto ptype)
        {
            // A missing or non-positive warehouse or product, or cargo slot when cargo space
            // management is on, means no stock can be located, so the actual quantity is reset
            // to zero instead of calling the procedure.
            if (ptype.KID <= 0 || ptype.PID <= 0 || (UserConfigSetting.mngcargospace && ptype.CargoID <= 0))
            {
                ptype.FactQTY = 0;
                return;
            }

            dynamic stockList;
            SqlDbParameters Sparameters = new SqlDbParameters();
            Sparameters.Add("@pid", ptype.PID);
            Sparameters.Add("@KID", ptype.KID);
            Sparameters.Add("@ItemID", ptype.ItemID);
            Sparameters.Add("@GoodsNumber", ptype.GoodsNumber);
            // A missing date is sent as an empty string rather than null. A present one is parsed
            // with the current culture and normalised to yyyy-MM-dd. Unparsable text makes
            // DateTime.Parse throw before any query runs.
            if (string.IsNullOrEmpty(ptype.ProduceDate))
            {
                Sparameters.Add("@producedate", "");
            }
            else
            {
                var proddate = DateTime.Parse(ptype.ProduceDate);
                Sparameters.Add("@producedate", proddate.ToString("yyyy-MM-dd"));
            }
            if (string.IsNullOrEmpty(ptype.ValidDate))
            {
                Sparameters.Add("@validdate", "");
            }
            else
            {
                var validdate = DateTime.Parse(ptype.ValidDate);
                Sparameters.Add("@validdate", validdate.ToString("yyyy-MM-dd"));
            }
            // The cargo parameters are only added when cargo space management is on. In that case
            // the guard above already ensured CargoID > 0, so IfUseCargo is 1 here.
            if (UserConfigSetting.mngcargospace)
            {
                Sparameters.Add("@CargoID", ptype.CargoID);
                Sparameters.Add("@IfUseCargo", ptype.CargoID == 0 ? 0 : 1);
            }
            // Flag is 1 when a goods number was supplied, telling the procedure to match that
            // number.
            Sparameters.Add("@isSelectedGoodsNo", string.IsNullOrEmpty(ptype.GoodsNumber) ? 0 : 1);
            using (var db = this._dbConnectionFacotry.Create())
            {
                // Runs as a stored procedure, and only the first returned row is read.
                stockList = db.Query("Web_GetFactGoodsStocksQTY", Sparameters, null, true, null, System.Data.CommandType.StoredProcedure).FirstOrDefault();
                if (stockList == null || stockList.Count() == 0)
                {
                    ptype.FactQTY = 0;
                    return;
                }

                // Convert.ToInt32 rounds a fractional quantity to the nearest even integer, e.g.
                // 2.5 gives 2 and 3.5 gives 4.
                ptype.FactQTY = Convert.ToInt32(stockList.factqty);

            }

        }

        /// <summary>
        /// 更新商品账存 实存
        /// </summary>
        /// <param name="ptype"></param>
        /// <param name="GoodsTable"></param>
        private void CheckGoodsStocksQTY(PtypeStockDto ptype, DataTable GoodsTable)
        {
            // A missing cargo slot blocks the row only for non-sale bills. For example, CargoID 0
            // on BillType.SALE_VCHTYPE gives false and the row is still built, while CargoID 0 on
            // any other type gives true and the quantities are reset.
            bool checkCargoQty = ptype.CargoID <= 0 && ptype.BillType != BillType.SALE_VCHTYPE;
            if ((ptype.KID <= 0 || ptype.PID <= 0) || checkCargoQty)
            {
                // Outputs are cleared and no row is added, so the table holds nothing for this
                // keyID.
                ptype.AccountQTY = 0;
                ptype.SaleUnitQTY = string.Empty;
                ptype.BuyUnitQTY = string.Empty;
                ptype.StockUnitQTY = string.Empty;
                return;
            }

            // NewRow and the column indexers require GoodsTable to already define every column
            // written below; a missing column throws.
            DataRow dr = GoodsTable.NewRow();
            dr["KeyID"] = ptype.keyID;
            dr["PID"] = ptype.PID;
            dr["KID"] = ptype.KID;
            dr["ItemID"] = ptype.ItemID;
            dr["GoodsNumber"] = ptype.GoodsNumber;
            // A null or zero cost price is stored as an empty string, so this column carries text
            // rather than a number.
            dr["GoodsCostPrice"] = (ptype.GoodsCostPrice == null || ptype.GoodsCostPrice == 0) ? string.Empty : ptype.GoodsCostPrice.ToString();
            // Zero unit ids are likewise stored as empty strings instead of "0".
            dr["baseunitid"] = ptype.BaseUnitID == 0 ? string.Empty : ptype.BaseUnitID.ToString();
            dr["MUID"] = ptype.MUID == 0 ? string.Empty : ptype.MUID.ToString(); ;
            if (string.IsNullOrEmpty(ptype.ProduceDate))
            {
                dr["producedate"] = "";
            }
            else
            {
                var proddate = DateTime.Parse(ptype.ProduceDate);
                dr["producedate"] = proddate.ToString("yyyy-MM-dd");
            }
            if (string.IsNullOrEmpty(ptype.ValidDate))
            {
                dr["validdate"] = "";
            }
            else
            {
                var validdate = DateTime.Parse(ptype.ValidDate);
                dr["validdate"] = validdate.ToString("yyyy-MM-dd");
            }
            // When cargo management is off, these columns keep the row's default values. When it
            // is on, a sale bill with CargoID 0 reaches this point and gets IfUseCargo 0.
            if (UserConfigSetting.mngcargospace)
            {
                dr["CargoID"] = ptype.CargoID;
                dr["IfUseCargo"] = ptype.CargoID == 0 ? 0 : 1;
            }
            // DateTime.MinValue stands for "no end date", so the column is left unset in that
            // case.
            if (ptype.StockQtyEndDate != DateTime.MinValue)
            {
                dr["stockqtyenddate"] = ptype.StockQtyEndDate.ToString("yyyy-MM-dd");
            }
            dr["isSelectedGoodsNo"] = string.IsNullOrEmpty(ptype.GoodsNumber) ? 0 : 1;
            // The row is added only after every field is set, so a date parse failure above leaves
            // the table unchanged.
            GoodsTable.Rows.Add(dr);
        }
    }
}
