/*
 * Looks up the stock quantities of one goods line through a stored procedure and writes them back
 * onto the same PtypeStockDto. The method builds the procedure parameters from the DTO:
 * identifiers, cost price, units, produce and valid dates, and an optional cargo position and end
 * date. It runs the procedure and copies the first returned row's quantity columns onto the DTO.
 * The caller owns the DbContext and must pass it in.
 */
using AutoMapper;
using Galbenia.Dependency;
using DapperExtensions.Mapper;
using TelriDor.DbConnection;
using TelriDor.FwEnums.Common;
using TelriDor.Web.BasicConfigModules.Application.Common;
using TelriDor.Web.BasicConfigModules.Application.FlowSetting;
using TelriDor.Web.BasicConfigModules.Application.FlowSetting.Dtos.Req;
using TelriDor.Web.BasicConfigModules.Application.StockCheckConfigs;
using TelriDor.Web.BasicConfigModules.Application.StockCheckConfigs.Dtos.Output;
using TelriDor.Web.BasicConfigModules.Core.ApprovalForms.Entities;
using TelriDor.Web.BasicConfigModules.Core.Common.Entities;
using TelriDor.Web.BasicConfigModules.Core.FlowSetting;
using TelriDor.Web.BasicConfigModules.Core.FlowSetting.Dtos.Output;
using TelriDor.Web.BasicConfigModules.Core.FlowSetting.Service;
using TelriDor.Web.BasicConfigModules.Core.StockCheckConfigs;
using TelriDor.Web.BasicConfigModules.Core.StockCheckConfigs.Entities;
using TelriDor.Web.Caches;
using TelriDor.Web.Common;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.CpSources;
using TelriDor.Web.CoreModules.Application.CpSources.Dtos.Output;
using TelriDor.Web.CoreModules.Application.Customers;
using TelriDor.Web.CoreModules.Application.Customers.Dtos.Output;
using TelriDor.Web.CoreModules.Application.GoodsClasses;
using TelriDor.Web.CoreModules.Application.GoodsClasses.Dtos.Output;
using TelriDor.Web.CoreModules.Application.PalletTypes;
using TelriDor.Web.CoreModules.Application.PalletTypes.Dtos.Output;
using TelriDor.Web.CoreModules.Application.PeTypes;
using TelriDor.Web.CoreModules.Application.PeTypes.Dtos.Input;
using TelriDor.Web.CoreModules.Application.PeTypes.Dtos.Output;
using TelriDor.Web.CoreModules.Application.PTypes.Dtos.Input;
using TelriDor.Web.CoreModules.Application.PTypes.Dtos.Output;
using TelriDor.Web.CoreModules.Application.Suppliers;
using TelriDor.Web.CoreModules.Application.Suppliers.Dtos;
using TelriDor.Web.CoreModules.Core.CommonModule.Dto;
using TelriDor.Web.CoreModules.Core.CommonModule.Service;
using TelriDor.Web.CoreModules.Core.CpSources;
using TelriDor.Web.CoreModules.Core.CpSources.Entities;
using TelriDor.Web.CoreModules.Core.Customers;
using TelriDor.Web.CoreModules.Core.Customers.Entities;
using TelriDor.Web.CoreModules.Core.Ddls.Core;
using TelriDor.Web.CoreModules.Core.Ddls.Entities;
using TelriDor.Web.CoreModules.Core.GoodsClasses;
using TelriDor.Web.CoreModules.Core.GoodsClasses.Entities;
using TelriDor.Web.CoreModules.Core.GoodsClasses.Service;
using TelriDor.Web.CoreModules.Core.PeTypes;
using TelriDor.Web.CoreModules.Core.PeTypes.Entities;
using TelriDor.Web.CoreModules.Core.PTypes;
using TelriDor.Web.CoreModules.Core.PTypes.Entities;
using TelriDor.Web.CoreModules.Core.Suppliers;
using TelriDor.Web.CoreModules.Core.Suppliers.Entities;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Common;
using TelriDor.Web.OutPublicService;
using TelriDor.Web.TabsSettingModules.Core.TabSetting;
using TelriDor.Web.WeChats.Application.WeChatDdls.Dtos.Req;
using TelriDor.Web.WeChats.Core.WeChatDdls.Entities;
using TelriDor.Web.WeChats.Core.WeChatDdls.Service;
using TelriDor.Web.WeChats.Core.WeChatDdls.Service.Dtos.Re;
using TelriDor.Web.WfPermission.Application.Common.Dtos;
using TelriDor.Web.WfPermission.Core.WfPermission.Dto;
using TelriDor.Web.Wfs.Application.Ddls.Dtos.Req;
using TelriDor.Web.Wfs.Core.Common.Entities;
using TelriDor.Web.Wfs.Core.Ddls.Entities;
using TelriDor.Web.Wfs.Core.Ddls.Service;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Transactions;
using static TelriDor.FwEnums.Common.PublicEnums;

namespace TelriDor.Web.CoreModules.Application.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        /// <summary>
        /// Returns nothing; every result lands on ptype itself, so the caller reads the quantities
        /// from the object it passed.
        /// </summary>
        private void GetGoodsAllStocksQTYNotDate(DbContext db, PtypeStockDto ptype)
        {
            // Unset numeric filters are sent as empty strings, not zeros. A null or zero cost
            // price becomes '', and BaseUnitID or MUID 0 becomes '' while 3 becomes "3".
            SqlDbParameters where = new SqlDbParameters();
            where.Add("@pid", ptype.PID);
            where.Add("@ItemID", ptype.ItemID);
            where.Add("@GoodsNumber", ptype.GoodsNumber);
            where.Add("@goodscostprice", (object)(ptype.GoodsCostPrice.HasValue && ptype.GoodsCostPrice != 0 ? ptype.GoodsCostPrice.ToString() : string.Empty));
            where.Add("@baseunitid", (object)(ptype.BaseUnitID == 0 ? string.Empty : ptype.BaseUnitID.ToString()));
            where.Add("@muid", (object)(ptype.MUID == 0 ? string.Empty : ptype.MUID.ToString()));
            // An empty produce date is sent as "" rather than omitted, so the parameter is always
            // present.
            if (string.IsNullOrEmpty(ptype.ProduceDate))
            {
                where.Add("@producedate", "");
            }
            else
            {
                // DateTime.Parse throws on text it cannot read. Formatting to yyyy-MM-dd drops any
                // time of day before the value reaches the procedure.
                var producedate = DateTime.Parse(ptype.ProduceDate);
                where.Add("@producedate", producedate.ToString("yyyy-MM-dd"));
            }

            // The valid date follows the same rule: empty becomes "", otherwise it is parsed and
            // reduced to a date only.
            if (string.IsNullOrEmpty(ptype.ValidDate))
            {
                where.Add("@validdate", "");
            }
            else
            {
                var validdate = DateTime.Parse(ptype.ValidDate);
                where.Add("@validdate", validdate.ToString("yyyy-MM-dd"));
            }

            // Cargo parameters are added only when cargo-space management is on. IfUseCargo is 1
            // for any non-zero CargoID and 0 otherwise. When the setting is off, neither parameter
            // is passed.
            if (UserConfigSetting.mngcargospace)
            {
                where.Add("@CargoID", ptype.CargoID);
                where.Add("@IfUseCargo", ptype.CargoID == 0 ? 0 : 1);
            }
            // DateTime.MinValue counts as "no end date", and in that case the parameter is left
            // out entirely.
            if (ptype.StockQtyEndDate != DateTime.MinValue)
            {
                where.Add("@stockqtyenddate", ptype.StockQtyEndDate.ToString("yyyy-MM-dd"));
            }
            where.Add("@isSelectedGoodsNo", string.IsNullOrEmpty(ptype.GoodsNumber) ? 0 : 1);
            // isSelectedGoodsNo above is 1 only when a goods number was given. FirstOrDefault
            // keeps the first result row and yields null when the procedure returns none.
            dynamic res = db.Query("Web_GetGoodsAllStocksQTYNotDate", where, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
            if (res == null || res.Count() == 0)
            {
                // The no-result branch zeroes AccountQTY and blanks the three unit strings.
                // FloatStockQTY and AccountFloatQTY are not touched, so they keep whatever the DTO
                // already held.
                ptype.AccountQTY = 0;
                ptype.SaleUnitQTY = string.Empty;
                ptype.BuyUnitQTY = string.Empty;
                ptype.StockUnitQTY = string.Empty;
            }
            else
            {
                // Column names are bound at run time through the dynamic row and must match the
                // procedure's lowercase output names.
                ptype.FloatStockQTY = Convert.ToDecimal(res.floatstockqty);
                ptype.AccountQTY = Convert.ToDecimal(res.accountqty);
                // AccountFloatQTY is an int, and Convert.ToInt32 rounds halves to even. For
                // example, 2.5 becomes 2 and 3.5 becomes 4.
                ptype.AccountFloatQTY = Convert.ToInt32(res.accountfloatqty);
                // The unit quantities are stored as text as the procedure returned them, with no
                // further formatting here.
                ptype.SaleUnitQTY = Convert.ToString(res.saleunitqty);
                ptype.BuyUnitQTY = Convert.ToString(res.buyunitqty);
                ptype.StockUnitQTY = Convert.ToString(res.stockunitqty);
            }
        }
    }
}
