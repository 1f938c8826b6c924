/*
 * Loads workshop and unit-level stock quantities for one product from a stored procedure into a
 * stock DTO. It also queues the product's batch details as a row in a caller-supplied DataTable
 * when the virtual stock setting is on. Both methods write their results onto the same
 * PtypeStockDto instance instead of returning values.
 */
using AutoMapper;
using AutoMapper.Internal;
using Galbenia;
using Galbenia.Dependency;
using DapperExtensions;
using TelriDor.Comon;
using TelriDor.Comon.Dto;
using TelriDor.Comon.Service;
using TelriDor.Comon.Utility;
using TelriDor.DbConnection;
using TelriDor.Extensions.Specifications;
using TelriDor.MVCAdminMoudles;
using TelriDor.PushMessageSDK;
using TelriDor.Service;
using TelriDor.Specifications.Shared;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Caches;
using TelriDor.Web.CommonModules.Application;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.User.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Common;
using TelriDor.Web.UsualMoudles.Application.Authorization.Dtos;
using TelriDor.Web.UsualMoudles.Application.Others.Dtos;
using TelriDor.Web.UsualMoudles.Controllers;
using TelriDor.Web.UsualMoudles.Core.Extenstions;
using TelriDor.WebMvc;
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;

namespace TelriDor.Web.CoreModules.Application.Common
{
    partial class PublicAppService
    {
        #region  GetWorkShopGoodsQTY
        /// <summary>
        /// Calls the procedure only when both the warehouse and product ids are positive, and
        /// copies the first result row onto the DTO.
        /// </summary>
        private void GetGoodsWorkShopsQTY(DbContext db, PtypeStockDto ptype)
        {
            if (ptype.WID <= 0 || ptype.PID <= 0)
            {
                ptype.WorkShopQty = 0;
                ptype.SaleUnitQTY = string.Empty;
                ptype.BuyUnitQTY = string.Empty;
                ptype.StockUnitQTY = string.Empty;
                return;
            }
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@PID", ptype.PID);
            parameters.Add("@WID", ptype.WID);
            parameters.Add("@ItemID", ptype.ItemID);
            parameters.Add("@GoodsNumber", ptype.GoodsNumber);
            // A zero or null cost price, like a zero base unit or MUID, is sent as an empty string
            // rather than as 0.
            parameters.Add("@goodscostprice", ptype.GoodsCostPrice == 0 || ptype.GoodsCostPrice == null ? string.Empty : ptype.GoodsCostPrice.ToString());
            parameters.Add("@baseunitid", ptype.BaseUnitID == 0 ? string.Empty : ptype.BaseUnitID.ToString());
            parameters.Add("@MUID", ptype.MUID == 0 ? string.Empty : ptype.MUID.ToString());
            // A non-empty date is reformatted to yyyy-MM-dd, and DateTime.Parse throws a
            // FormatException if the text is not a date.
            if (string.IsNullOrEmpty(ptype.ProduceDate)) parameters.Add("@producedate", "");
            else parameters.Add("@producedate", DateTime.Parse(ptype.ProduceDate).ToString("yyyy-MM-dd"));
            if (string.IsNullOrEmpty(ptype.ValidDate)) parameters.Add("@validdate", "");
            else parameters.Add("@validdate", DateTime.Parse(ptype.ValidDate).ToString("yyyy-MM-dd"));

            // The end-date parameter is added only when the value is not DateTime.MinValue, which
            // is also the default of an unset DateTime.
            if (ptype.StockQtyEndDate != null && ptype.StockQtyEndDate != DateTime.MinValue)
                parameters.Add("@stockqtyenddate", ptype.StockQtyEndDate.ToString("yyyy-MM-dd"));

            var datas = db.Query("Web_GetGoodsStocksWhokShopQTY", parameters, commandType: CommandType.StoredProcedure);
            // Only the first row is used, and a row with no fields counts as no result.
            var dataCollection = datas.FirstOrDefault();
            if (dataCollection != null && dataCollection.Count() > 0)
            {
                // FloatStockQTY is assigned only here, so the fallback branch and the early return
                // leave its previous value in place.
                ptype.FloatStockQTY = Convert.ToDecimal(dataCollection.floatstockqty);
                ptype.WorkShopQty = Convert.ToDecimal(dataCollection.workshopqty);
                ptype.SaleUnitQTY = Convert.ToString(dataCollection.saleunitqty);
                ptype.BuyUnitQTY = Convert.ToString(dataCollection.buyunitqty);
                ptype.StockUnitQTY = Convert.ToString(dataCollection.stockunitqty);
            }
            else
            {
                ptype.WorkShopQty = 0;
                ptype.SaleUnitQTY = string.Empty;
                ptype.BuyUnitQTY = string.Empty;
                ptype.StockUnitQTY = string.Empty;
            }
        }
        #endregion
        #region 虚拟库存
        /// <summary>
        /// Does not compute VirtualStockQTY when the setting is on; it only appends one row per
        /// call to the shared table, which the caller later processes.
        /// </summary>
        private void GetBacthVirtrualStockQty(DataTable table, PtypeStockDto ptype)
        {
            if (!UserConfigSetting.isVirtualStock)
            {
                ptype.VirtualStockQTY = 0;
                return;
            }
            // The table must already define every column written below, because assigning to a
            // missing column name throws.
            var row = table.NewRow();
            row["KeyID"] = ptype.keyID;
            row["PID"] = ptype.PID;
            row["KID"] = ptype.KID;
            row["GoodsCostPrice"] = ptype.GoodsCostPrice;
            row["GoodsNumber"] = ptype.GoodsNumber;
            row["ProduceDate"] = ptype.ProduceDate;
            row["ValidDate"] = ptype.ValidDate;
            row["ItemID"] = ptype.ItemID;
            row["CargoID"] = ptype.CargoID;
            table.Rows.Add(row);

        }
        #endregion
    }
}
