/*
 * Prepares data for goods bills: it looks up virtual stock quantities through stored procedures,
 * builds the list of default price choices, and creates new bill headers from the user's
 * configuration and session. The two NewGoodsBill overloads each start from an empty
 * BillHeaderDto. They fill in the current user's employee, department and store under different
 * conditions, then take tax and discount from the configured grid type, and only the second
 * assigns a bill code. BindBillPhysicalData then lays values remembered for the bill type and
 * employee over a header that has already been built. All methods read the shared static settings
 * (UserConfigSetting, LimitSetting, UserInfoSetting, SessionManager), so results depend on the
 * current session.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AutoMapper;
using DapperExtensions;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.DbConnection.Transaction;
using TelriDor.Web.CommonModules.Application.Authorize;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Common.EntityConvert;
using TelriDor.Web.CoreModules.Application.Common.PrePrice;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Cache;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Models;

using TelriDor.Web.CommonModules.Application.Cache;
using TelriDor.Web.Projects.DorsaVan.Module.Sales;
using TelriDor.Web.Sales.BillCopyToOut.SSCOrder;
using TelriDor.Web.Storage;
using TelriDor.Web.BasicConfigModules.Application;
using TelriDor.Web.CoreModules.Application.Common;
using System.Data;
using System.Data.SqlClient;
using TelriDor.Web.CoreModules.Application.Services.External;
using TelriDor.Web.Logger;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Application.Services.External;

namespace TelriDor.Web.CoreModules.Application.Common
{
   public partial class PublicAppService : IPublicAppService, ITransientDependency
    {

        /// <summary>
        /// Writes into ptype.VirtualStockQTY in place. The value is 0 when virtual stock is
        /// switched off or Gp_GetVirtualStockByConfig returns no row; otherwise it is the first
        /// row's VirtualQty as a decimal. The store id (KID) is passed, so the quantity is asked
        /// for per store and per goods batch.
        /// </summary>
        private void GetVirtrualStockQty(DbContext db, PtypeStockDto ptype)
        {
            if (!UserConfigSetting.isVirtualStock)
                ptype.VirtualStockQTY = 0;
            else
            {
                SqlDbParameters p1 = new SqlDbParameters();

                // The batch fields (cost price, goods number, produce and valid dates, item and
                // cargo ids) are passed exactly as they stand on ptype, together with the
                // session's employee id and the costing setting.
                p1.Add("@PID", ptype.PID);
                p1.Add("@OperatorId", SessionManager.EID);
                p1.Add("@Kid", ptype.KID);
                p1.Add("@costing", UserConfigSetting.Costing);
                p1.Add("@costprice", ptype.GoodsCostPrice);
                p1.Add("@goodsnumber", ptype.GoodsNumber);
                p1.Add("@producedate", ptype.ProduceDate);
                p1.Add("@validdate", ptype.ValidDate);
                p1.Add("@itemid", ptype.ItemID);
                p1.Add("@cargoid", ptype.CargoID);

                // Only the first returned row is read; any further rows are ignored.
                var config = db.Query("Gp_GetVirtualStockByConfig", p1,
                   null, commandType: CommandType.StoredProcedure).FirstOrDefault();

                if (config != null)
                {
                    ptype.VirtualStockQTY = Convert.ToDecimal(config.VirtualQty);
                }
                else
                {
                    ptype.VirtualStockQTY = 0;
                }
            }
        }

        private void GetVirtrualAllStockQty(DbContext db, PtypeStockDto ptype)
        {
            if (!UserConfigSetting.isVirtualStock)
                ptype.VirtualStockQTY = 0;
            else
            {
                SqlDbParameters p1 = new SqlDbParameters();

                p1.Add("@PID", ptype.PID);
                p1.Add("@OperatorId", SessionManager.EID);
                p1.Add("@costing", UserConfigSetting.Costing);
                p1.Add("@costprice", ptype.GoodsCostPrice);
                p1.Add("@goodsnumber", ptype.GoodsNumber);
                p1.Add("@producedate", ptype.ProduceDate);
                p1.Add("@validdate", ptype.ValidDate);
                p1.Add("@itemid", ptype.ItemID);
                p1.Add("@cargoid", ptype.CargoID);

                var config = db.Query("Gp_GetVirtualAllStockByConfig", p1,
                   null, commandType: CommandType.StoredProcedure).FirstOrDefault();

                if (config != null)
                {
                    ptype.VirtualStockQTY = Convert.ToDecimal(config.VirtualQty);
                }
                else
                {
                    ptype.VirtualStockQTY = 0;
                }
            }
        }

        /// <summary>
        /// Returns codes joined by commas, such as "0=...,1=...,9=...". Codes 0 and 9 are always
        /// present, and codes 1 to 8 appear only when their limit flag is set. Each code keeps its
        /// fixed number, so with only LIMIT_CHECKRECPRICE granted the result is codes 0, 1 and 9.
        /// </summary>
        public string GetDefaultPriceSelect(BillType billtype)
        {
            List<string> list = new List<string>();

            list.Add("0=成本均价");
            if (LimitSetting.LIMIT_CHECKRECPRICE) list.Add("1=最近进价");
            if (LimitSetting.LIMIT_REFERENCE_COSTPRICE) list.Add("2=参考成本");
            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE1) list.Add("3=预设进价1");
            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE2) list.Add("4=预设进价2");
            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE3) list.Add("5=预设进价3");
            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE4) list.Add("6=预设进价4");
            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE5) list.Add("7=预设进价5");
            if (LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE) list.Add("8=最高进价");
            list.Add("9=价格为空");
            return list.AppendStrings(",");
        }

        /// <summary>
        /// Numbers each item by its list position plus one and adds splitstr after it. When
        /// isCheckLimt is true, items whose LimitValue is not granted are skipped but still use up
        /// their number. With items A, B, C, B denied and splitstr ",", the result is "1=A,3=C".
        /// </summary>
        private string CovertToString(List<PriceNameDto> items, string splitstr, bool isCheckLimt)
        {
            string str = "";
            for (var i = 0; i < items.Count; i++)
            {
                PriceNameDto priceNameDto = items[i];
                if (isCheckLimt && !LimitSetting.GetValue(priceNameDto.LimitValue)) continue;
                str += string.Format("{0}={1}{2}", i + 1, priceNameDto.SetName, splitstr);
            }

            // Cuts the string at the last separator to drop the trailing one. When no item was
            // kept, str is empty and is returned unchanged.
            return str.LastIndexOf(splitstr) != -1 ? str.Substring(0, str.LastIndexOf(splitstr)) : str;
        }

        /// <summary>
        /// Builds a fresh header for the current session user, using the instance field _IsIni to
        /// choose between an ordinary bill and an initial one.
        /// </summary>
        private BillHeaderDto NewGoodsBill(BillType billType)
        {
            BillHeaderDto newdata = new BillHeaderDto();
            newdata.IsIni = _IsIni;
            //创建人
            newdata.MakerName = UserInfoSetting.UserName;
            newdata.Maker = SessionManager.EID;
            // Only when bill employee editing is off and the user is not an admin, the user's own
            // employee, department and store are filled in; otherwise they stay empty for
            // selection.
            if (!UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin)
            {
                newdata.EID = SessionManager.EID;
                newdata.EFullName = UserInfoSetting.UserName;
                newdata.DID = UserInfoSetting.DID;
                newdata.DFullName = UserInfoSetting.DepartmentName;
                newdata.SID = UserInfoSetting.SID;
                newdata.SFullName = UserInfoSetting.SFullName;
            }
            // When IfSType is off, the store is always the user's store, whatever the block above
            // did.
            if (!UserConfigSetting.IfSType)
            {
                newdata.SID = UserInfoSetting.SID;
                newdata.SFullName = UserInfoSetting.SFullName;
            }
            newdata.PriceType = "1";
            // Ordinary bills are dated today as yyyy-MM-dd with invariant culture, so the text
            // does not depend on the server locale; initial bills use GetOneDayBeginData.
            newdata.BillDate = !_IsIni ? DateTime.Now.Date.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo) : GetOneDayBeginData();

            newdata.StockQtyEndDate = DateTime.Now.FormatCN();

            // A Gridtype of zero or below falls back to 1.
            newdata.GridType = UserConfigSetting.Gridtype > 0 ? UserConfigSetting.Gridtype : 1;

            // Grid type 1 applies the configured tax with no discount (1.0), type 2 applies the
            // configured discount with no tax, and type 3 applies neither. Any other value, such
            // as 4, applies both.
            if (newdata.GridType == 1)
            {
                newdata.Tax = UserConfigSetting.Alltaxrate;
                newdata.Discount = 1.0m;
            }
            else if (newdata.GridType == 2)
            {
                newdata.Tax = 0.0m;
                newdata.Discount = UserConfigSetting.ZekouValue;
            }
            else if (newdata.GridType == 3)
            {
                newdata.Tax = 0.0m;
                newdata.Discount = 1.0m;
            }
            else
            {
                newdata.Tax = UserConfigSetting.Alltaxrate;
                newdata.Discount = UserConfigSetting.ZekouValue;
            }

            newdata.BillType = billType;
            newdata.PriceTrack = UserConfigSetting.PriceTrack;

            if (UserConfigSetting.SaleBillNum)
            {
                newdata.DefaultQty = 1;
            }
            else
            {
                newdata.DefaultQty = 0;
            }

            // BillNumberId and CheckIndex start at -1; this BillNumberId is the value the second
            // overload later passes to GetBillCode.
            newdata.BillNumberId = -1;

            newdata.CheckIndex = -1;

            newdata.PrePriceNum = 0;
            return newdata;
        }

        /// <summary>
        /// Same construction as the first overload, with these differences: the caller passes the
        /// initial-bill flag, Maker and IsIni are not set, StockQtyEndDate is a plain date, and a
        /// bill code is assigned.
        /// </summary>
        private BillHeaderDto NewGoodsBill(BillType billType, bool ifini)
        {
            BillHeaderDto newdata = new BillHeaderDto();
            //创建人
            newdata.MakerName = UserInfoSetting.UserName;
            // Here the user's own details are filled in when bill employee editing is ON, the user
            // is not an admin, and the bill type is not OtherIn. This is the reverse of the first
            // overload's settings test.
            if ((int)billType != ((int)BillType.OtherIn) && UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin)
            {
                newdata.EID = SessionManager.EID;
                newdata.EFullName = UserInfoSetting.UserName;
                newdata.DID = UserInfoSetting.DID;
                newdata.DFullName = UserInfoSetting.DepartmentName;
                newdata.SID = UserInfoSetting.SID;
                newdata.SFullName = UserInfoSetting.SFullName;
            }
            if (!UserConfigSetting.IfSType)
            {
                newdata.SID = UserInfoSetting.SID;
                newdata.SFullName = UserInfoSetting.SFullName;
            }
            newdata.PriceType = "1";
            newdata.BillDate = !ifini ? DateTime.Now.Date.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo) : GetOneDayBeginData();
            // A plain yyyy-MM-dd date with invariant culture, unlike the FormatCN value of the
            // current time used by the first overload.
            newdata.StockQtyEndDate = DateTime.Now.Date.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);

            newdata.GridType = UserConfigSetting.Gridtype > 0 ? UserConfigSetting.Gridtype : 1;

            if (newdata.GridType == 1)
            {
                newdata.Tax = Convert.ToDecimal(UserConfigSetting.Alltaxrate);
                newdata.Discount = 1.0m;
            }
            else if (newdata.GridType == 2)
            {
                newdata.Tax = 0.0m;
                newdata.Discount = UserConfigSetting.ZekouValue;
            }
            else if (newdata.GridType == 3)
            {
                newdata.Tax = 0.0m;
                newdata.Discount = 1.0m;
            }
            else
            {
                newdata.Tax = Convert.ToDecimal(UserConfigSetting.Alltaxrate);
                newdata.Discount = UserConfigSetting.ZekouValue;
            }

            newdata.BillType = billType;
            newdata.PriceTrack = UserConfigSetting.PriceTrack;

            if (UserConfigSetting.SaleBillNum)
            {
                newdata.DefaultQty = 1;
            }
            else
            {
                newdata.DefaultQty = 0;
            }

            newdata.BillNumberId = -1;

            newdata.CheckIndex = -1;

            newdata.PrePriceNum = 0;


            // With IfBillCode off the code starts empty. Otherwise IfAutoBillCode chooses which
            // argument set is passed to GetBillCode.
            if (!UserConfigSetting.IfBillCode)
            {
                newdata.BillCode = string.Empty;
            }
            else
            {

                //是否系统自动生成单号
                if (IfAutoBillCode((int)billType))
                {
                    newdata.BillCode = GetBillCode((int)newdata.BillType, newdata.EFullName, newdata.KFullName, newdata.BillDate, CheckBillInfo(billType, 2, 1), newdata.SID, newdata.BillNumberId, newdata.DFullName, newdata.MakerName, "");
                }
                else
                {
                    // The non-automatic branch passes the current month and day as strings in the
                    // positions where the other branch passes the employee and store names.
                    newdata.BillCode = GetBillCode((int)newdata.BillType, Convert.ToString(System.DateTime.Now.Month), Convert.ToString(System.DateTime.Now.Day), newdata.BillDate, CheckBillInfo(billType, 2, 1), newdata.SID, newdata.BillNumberId, string.Empty);
                }
            }

            // The code assigned above is replaced by the result of GetBillCode called with the
            // whole header.
            newdata.BillCode = GetBillCode(newdata);

            return newdata;
        }

        /// <summary>
        /// Returns true after copying a remembered bill found for this bill type and the session
        /// employee. Otherwise it copies only CID, Rate, SysRow and BasisType from obj and returns
        /// false. obj is used only in that fallback and for bill type values 162 and 163.
        /// </summary>
        private bool BindBillPhysicalData(BillType billtype, BillHeaderDto newdata, AcCurrencyDto obj)
        {
            var bill = GetBillPhysicalMemory(billtype, SessionManager.EID);
            if (bill != null)
            {
                newdata.CID = bill.CID;

                // For SaleGift, SaleIn, OtherSale and OtherPaidSale, the remembered partner fields
                // (BID, DealBID and their names) are not carried over.
                if (!(
                  (int)billtype == ((int)BillType.SaleGift) || (int)billtype == ((int)BillType.SaleIn) || (int)billtype == ((int)BillType.OtherSale) || (int)billtype == ((int)BillType.OtherPaidSale)
                    ))
                {
                    newdata.BID = bill.BID;

                    newdata.BFullName = bill.BFullName;

                    newdata.DealBID = bill.DealBID;

                    newdata.DealBName = bill.DealBName;
                }
                newdata.PrePriceNum = bill.PrePriceNum;
                newdata.EID = bill.EID;
                newdata.EFullName = bill.EFullName;
                newdata.DID = bill.DID;
                newdata.DFullName = bill.DFullName;
                newdata.KInID = bill.KInID;
                newdata.KInFullName = bill.KInFullName;
                newdata.KOutID = bill.KOutID;
                newdata.KOutFullName = bill.KOutFullName;
                newdata.Rate = bill.Rate;
                // Discount and tax from the remembered bill are used except for SaleIn and
                // OtherSale, which keep the values set when the header was created.
                if (((int)billtype != (int)BillType.SaleIn && (int)billtype != (int)BillType.OtherSale))
                {
                    newdata.Discount = bill.Discount;
                    newdata.Tax = bill.Tax;
                }
                newdata.AID = bill.AID;
                newdata.AFullName = bill.AFullName;
                newdata.MultAType = bill.MultAType;
                newdata.SettleStyle = bill.SettleStyle;
                newdata.ARType = bill.ARType;
                if (billtype == BillType.PackingOut)//组装拆装业务类型允许带入
                {
                    newdata.PacketDiff = bill.PacketDiff;
                }
                // For bill type values 162 and 163, MakeOutMode comes from the remembered bill,
                // but CID and Rate copied earlier are overwritten from obj, along with SysRow and
                // BasisType.
                if ((int)billtype == 163 || (int)billtype == 162)
                {
                    newdata.MakeOutMode = bill.MakeOutMode;
                    newdata.CID = obj.CID;
                    newdata.Rate = obj.Rate;
                    newdata.SysRow = obj.SysRow;
                    newdata.BasisType = obj.BasisType;
                }
                return true;
            }
            else
            {
                newdata.CID = obj.CID;
                newdata.Rate = obj.Rate;
                newdata.SysRow = obj.SysRow;
                newdata.BasisType = obj.BasisType;
                return false;
            }
        }


    }
}
