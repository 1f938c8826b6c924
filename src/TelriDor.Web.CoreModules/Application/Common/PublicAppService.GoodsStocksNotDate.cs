/*
 * Fills the stock quantity fields of a PtypeStockDto in place by running the stored procedure
 * Web_GetGoodsStocksQTYNotDate on the given DbContext. Procedure parameters come from the DTO's
 * ids, goods number, cost price, units and dates, and cargo-space parameters are added only when
 * UserConfigSetting.mngcargospace is on. If the ids are missing or the procedure returns no row,
 * the quantities are reset to zero or empty text.
 */
using Galbenia.Dependency;
using Galbenia.IdGenerator;
using DapperExtensions;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Infrastructure.Domain.Models;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.CurrencysSets.Dtos;
using TelriDor.Web.CoreModules.Application.Salary.Dtos;
using TelriDor.Web.CoreModules.Domain.Common;
using TelriDor.Web.CoreModules.Domain.Common.Entities;
using TelriDor.Web.CoreModules.Domain.Common.Entities.UserConfs;
using TelriDor.Web.CoreModules.Domain.Common.Models;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Extensions;
using TelriDor.Web.FrameWorks.Filter;
using TelriDor.Web.FrameWorks.Global;
using TelriDor.Web.FrameWorks.Parameter;
using TelriDor.Web.FrameWorks.Service;
using TelriDor.Web.Models.Common.Dtos;
using TelriDor.Web.Models.DbTables.Dtos.Common;
using TelriDor.Web.Models.DbTables.Entities.Common;
using TelriDor.Web.Models.Enums;
using TelriDor.Web.Models.Result.Dtos;
using Synthesis;

using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Transactions;
using Dapper = DapperExtensions.DapperExtensions;

using TelriDor.Web.CoreModules.Application.Salary;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Application;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.CoreModules.Domain.Common.Factory;
using TelriDor.Web.Logger;
using com.lornedor.billservice;
using TelriDor.Web.Models.TaltaNix.Enum;
using TelriDor.Web.CoreModules.Domain;

using TelriDor.Web.Models.Result.InterBillServer.Dtos;
using TelriDor.Web.CommonModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Plugin;
using TelriDor.Web.CoreModules.Application.Salary.InterFaces;

namespace TelriDor.Web.CoreModules.Application.Common
{
   public partial class PublicAppService  
    {
        /// <summary>
        /// Has no return value; the result is written back into the passed ptype, so callers read
        /// the quantities from that same object afterwards.
        /// </summary>
        private void GetGoodsStocksQTYNotDate(DbContext db, PtypeStockDto ptype)
        {
            // A non-positive stock or product id skips the database call. FloatStockQTY and
            // AccountFloatQTY are left as they were here, and only the four other fields are
            // reset.
            if (ptype.KID <= 0 || ptype.PID <= 0){
                ptype.AccountQTY = 0;
                ptype.SaleUnitQTY = string.Empty;
                ptype.BuyUnitQTY = string.Empty;
                ptype.StockUnitQTY = string.Empty;
            }else {
                SqlDbParameters sqlpara = new SqlDbParameters();
                sqlpara.Add("@pid", ptype.PID);
                sqlpara.Add("@KID", ptype.KID);
                sqlpara.Add("@ItemID", ptype.ItemID);
                sqlpara.Add("@GoodsNumber", ptype.GoodsNumber);
                // A cost price of zero or null is sent as an empty string rather than 0, so 0
                // gives "" while 12.5 gives "12.5".
                sqlpara.Add("@goodscostprice", ptype.GoodsCostPrice == 0 || ptype.GoodsCostPrice == null ? string.Empty : ptype.GoodsCostPrice.ToString());
                // Zero unit ids are sent as empty strings in the same way, so 0 gives "" and 3
                // gives "3".
                sqlpara.Add("@baseunitid", ptype.BaseUnitID == 0 ? string.Empty : ptype.BaseUnitID.ToString());
                sqlpara.Add("@muid", ptype.MUID == 0 ? string.Empty : ptype.MUID.ToString());
                if (string.IsNullOrEmpty(ptype.ProduceDate)) {
                    sqlpara.Add("@producedate", "");
                } else {
                    // DateTime.Parse follows the current culture and throws on text it cannot
                    // read. The value is then sent without its time part in yyyy-MM-dd form.
                    DateTime proDate = DateTime.Parse(ptype.ProduceDate);
                    sqlpara.Add("@producedate", proDate.ToString("yyyy-MM-dd"));
                }
                if (string.IsNullOrEmpty(ptype.ValidDate)) {
                    sqlpara.Add("@validdate", "");
                } else {
                    DateTime validdate = DateTime.Parse(ptype.ValidDate);
                    sqlpara.Add("@validdate", validdate.ToString("yyyy-MM-dd"));
                }
                // With cargo management off, neither cargo parameter is sent. With it on, a
                // CargoID of 0 sets IfUseCargo to 0, and any other id sets it to 1.
                if (UserConfigSetting.mngcargospace)
                {
                    sqlpara.Add("@CargoID",ptype.CargoID);
                    sqlpara.Add("@IfUseCargo", ptype.CargoID == 0 ? 0 : 1);
                }
                // DateTime.MinValue counts as "no end date", and in that case the parameter is
                // left out entirely.
                if (ptype.StockQtyEndDate!=DateTime.MinValue) {
                    sqlpara.Add("@stockqtyenddate", ptype.StockQtyEndDate.ToString("yyyy-MM-dd"));
                }
                // The flag is 1 when a goods number was given and 0 when it is null or empty.
                sqlpara.Add("@isSelectedGoodsNo", (string.IsNullOrEmpty(ptype.GoodsNumber) ? 0 : 1));

                // Only the first result row is used, and FirstOrDefault yields null when the
                // procedure returns no rows.
                dynamic allStockinfos = db.Query("Web_GetGoodsStocksQTYNotDate", sqlpara, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                // An empty result is handled the same way as missing ids.
                if (allStockinfos == null || allStockinfos.Count() == 0)
                {
                    ptype.AccountQTY = 0;
                    ptype.SaleUnitQTY = string.Empty;
                    ptype.BuyUnitQTY = string.Empty;
                    ptype.StockUnitQTY = string.Empty;

                }
                else
                {
                    // The columns are read by name from the dynamic row, so renaming them in the
                    // procedure's output breaks these lines at run time. Only this branch sets
                    // FloatStockQTY and AccountFloatQTY.
                    ptype.FloatStockQTY = Convert.ToDecimal(allStockinfos.floatstockqty);
                    ptype.AccountQTY = Convert.ToDecimal(allStockinfos.accountqty);
                    ptype.AccountFloatQTY = Convert.ToInt32(allStockinfos.accountfloatqty);
                    ptype.SaleUnitQTY = Convert.ToString(allStockinfos.saleunitqty);
                    ptype.BuyUnitQTY = Convert.ToString(allStockinfos.buyunitqty);
                    ptype.StockUnitQTY = Convert.ToString(allStockinfos.stockunitqty);
                    
                }
            }
        }
    }
}
