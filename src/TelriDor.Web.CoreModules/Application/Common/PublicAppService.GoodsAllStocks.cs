/*
 * Looks up the stock on hand for one goods line and writes it back onto the given PtypeStockDto.
 * The DTO fields are turned into stored-procedure parameters, with absent values sent as empty
 * strings. One of two procedures is chosen depending on whether a stock end date is set. The first
 * returned row then fills the quantity fields in place.
 */
using Galbenia.Dependency;
using Galbenia.Extensions;
using TelriDor.DbConnection;
using TelriDor.PushMessageSDK.Service;
using TelriDor.Web.Caches.WebCache;
using TelriDor.Web.Caches.Cache;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataMappers;
using TelriDor.Web.Core.EntityDescriptor;
using TelriDor.Web.CoreModules.Application.BusinessFlow;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.ExcelExportService;
using TelriDor.Web.CoreModules.Application.ExcelExportService.CustomImport;
using TelriDor.Web.CoreModules.Application.ExcelExportService.ExcelConfig;
using TelriDor.Versions.Version;
using TelriDor.Web.FrameWorks.FrameWorks;
using TelriDor.Web.FrameWorks.FrameWorks.Default;
using TelriDor.Web.FrameWorks.FrameWorks.Dxp;
using TelriDor.Web.FrameWorks.FrameWorks.Entity;
using TelriDor.Web.FrameWorks.FrameWorks.Excel;
using TelriDor.Web.FrameWorks.FrameWorks.MessageManage.Property;
using TelriDor.Web.FrameWorks.FrameWorks.MessageManage.Service;
using TelriDor.Web.FrameWorks.FrameWorks.MessageManage.Service.ApiModule;
using TelriDor.Web.FrameWorks.FrameWorks.MessageManage.Service.GFxMessage;
using TelriDor.Web.FrameWorks.FrameWorks.PluginsManage.Service;
using TelriDor.Web.FrameWorks.FrameWorks.PrintHelper;
using TelriDor.Web.FrameWorks.FrameWorks.ServerCache;
using TelriDor.Web.FrameWorks.Helper.ClientHelpers.Web;
using TelriDor.Web.FrameWorks.ServiceFilter;
using TelriDor.Web.Logger;
using TelriDor.Web.Models.NongxinSystem;
using TelriDor.Web.Models.NongxinSystem.Models;
using System.Data;
using System.Linq;
using TelriDor.Timers;
using TelriDor.Web.CoreModules.Application.Cache;
using System.Timers;
using System.Web;
using SqlDbParameters = TelriDor.DbConnection.SqlDbParameters;
using System;

namespace TelriDor.Web.CoreModules.Application.Common
{
    /// <summary>
    /// 所有服务端的公共应用服务
    /// </summary>
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        /// <summary>
        /// Sends the current session's EID as the operator. The method returns nothing: all of its
        /// output goes into the ptype fields.
        /// </summary>
        private void GetGoodsAllStocksQTY(DbContext db, PtypeStockDto ptype)
        {
            #region 参数、库存数量

            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@pid", ptype.PID);
            parameters.Add("@ItemID", ptype.ItemID);
            parameters.Add("@GoodsNumber", ptype.GoodsNumber);
            // A null or zero cost price is sent as an empty string rather than 0. For example, 0
            // becomes "" and 12.5 becomes "12.5".
            parameters.Add("@goodscostprice", ptype.GoodsCostPrice == null || ptype.GoodsCostPrice == 0 ? string.Empty : ptype.GoodsCostPrice.ToString());
            // Unit ids follow the same rule: 0 is sent as an empty string, and any other id is
            // sent as its text.
            parameters.Add("@baseunitid", ptype.BaseUnitID == 0 ? string.Empty : ptype.BaseUnitID.ToString());
            parameters.Add("@muid", ptype.MUID == 0 ? string.Empty : ptype.MUID.ToString());
            // A non-empty date string is parsed and sent as yyyy-MM-dd. Text that DateTime.Parse
            // cannot read throws, and the lookup stops before any query runs.
            if (string.IsNullOrEmpty(ptype.ProduceDate)) parameters.Add("@producedate", "");
            else parameters.Add("@producedate", DateTime.Parse(ptype.ProduceDate).ToString("yyyy-MM-dd"));
            if (string.IsNullOrEmpty(ptype.ValidDate)) parameters.Add("@validdate", "");
            else parameters.Add("@validdate", DateTime.Parse(ptype.ValidDate).ToString("yyyy-MM-dd"));

            // Cargo-space parameters are added only when the user setting mngcargospace is on.
            // IfUseCargo is 1 for any nonzero CargoID and 0 otherwise.
            if (UserConfigSetting.mngcargospace)
            {
                parameters.Add("@CargoID", ptype.CargoID);
                parameters.Add("@IfUseCargo", ptype.CargoID == 0 ? 0 : 1);
            }
            // An end date other than DateTime.MinValue is passed as yyyy-MM-dd. The same test
            // below selects the procedure.
            if (ptype.StockQtyEndDate != DateTime.MinValue && ptype.StockQtyEndDate != null)
            {
                parameters.Add("@stockqtyenddate", ptype.StockQtyEndDate.ToString("yyyy-MM-dd"));
            }
            // Set to 1 when a goods number was supplied, and 0 when it is null or empty.
            parameters.Add("@isSelectedGoodsNo", string.IsNullOrEmpty(ptype.GoodsNumber) ? 0 : 1);
            dynamic result = 0;
            // With an end date the query goes to GP_AllStockCheckGetQty. Otherwise it goes to
            // Web_GetGoodsAllStocksQTY. Only the first row is used.
            if (ptype.StockQtyEndDate != DateTime.MinValue && ptype.StockQtyEndDate != null)
            {
                result = db.Query("GP_AllStockCheckGetQty", parameters, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
            }
            else
            {
                result = db.Query("Web_GetGoodsAllStocksQTY", parameters, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
            }

            // With no row, AccountQTY is set to 0 and the three unit strings are cleared.
            // FloatStockQTY and AccountFloatQTY keep their earlier values.
            if (result == null || result.Count() == 0)//非0时代表查询到库存
            {
                ptype.AccountQTY = 0;
                ptype.SaleUnitQTY = string.Empty;
                ptype.BuyUnitQTY = string.Empty;
                ptype.StockUnitQTY = string.Empty;
            }
            else
            {
                // The row's columns are converted by name, so the procedures must return these
                // lower-case column names.
                ptype.FloatStockQTY = Convert.ToDecimal(result.floatstockqty);
                ptype.AccountQTY = Convert.ToDecimal(result.accountqty);
                ptype.AccountFloatQTY = Convert.ToInt32(result.accountfloatqty);
                ptype.SaleUnitQTY = Convert.ToString(result.saleunitqty);
                ptype.BuyUnitQTY = Convert.ToString(result.buyunitqty);
                ptype.StockUnitQTY = Convert.ToString(result.stockunitqty);
            }
            #endregion
        }
    }
}
