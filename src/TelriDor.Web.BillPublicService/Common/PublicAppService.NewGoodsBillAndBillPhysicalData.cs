/*
 * Builds and fills the header of a new goods bill and reads related stock data. NewGoodsBill
 * creates a header from user and config settings, with BillNumberId and CheckIndex set to -1.
 * BindBillPhysicalData then overwrites fields from the per-employee bill memory returned by
 * GetBillPhysicalMemory; if there is no memory, only the currency fields are copied from the
 * AcCurrencyDto. GetBillCode picks the stock name that goes into the bill code, and
 * GetBillHeaderDto copies any object's public properties into a BillHeaderDto through a name-keyed
 * table. The database helpers either take an IDbContext from the caller or open their own
 * connection from _dbConnectionFacotry inside a using block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using AutoMapper;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Language;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Languages;
using TelriDor.Web.Models;
using TelriDor.PushMessageSDK;
using TelriDor.DbConnection;
using TelriDor.Web.Logger;
using System.ComponentModel.DataAnnotations;
using Castle.Core;
using TelriDor.Versions;

namespace TelriDor.Web.BillPublicService.Common

{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        /// <summary>
		/// 获取虚拟库存总数取参数的值但不带日期
		/// </summary>
		/// <param name="db"></param>
		/// <param name="ptype"></param>
		private void GetVirtrualAllStockQtyNotDate(IDbContext db, PtypeStockDto ptype)
		{
            // With virtual stock switched off in the config, the quantity is forced to 0 and the
            // stored procedure is never called.
            if (!UserConfigSetting.isVirtualStock)
            {
                ptype.VirtualStockQTY = 0;
                return;
            }
			var sqlParams = new SqlDbParameters();
			sqlParams.Add("@PID", ptype.PID);
			sqlParams.Add("@OperatorId", SessionManager.EID);
            sqlParams.Add("@costing", UserConfigSetting.Costing);
            sqlParams.Add("@costprice", ptype.GoodsCostPrice);
            sqlParams.Add("@goodsnumber", ptype.GoodsNumber);
            sqlParams.Add("@producedate", ptype.ProduceDate);
            sqlParams.Add("@validdate", ptype.ValidDate);
            sqlParams.Add("@itemid", ptype.ItemID);
            sqlParams.Add("@cargoid", ptype.CargoID);
            // The stored procedure is keyed by product, operator, costing mode and the batch
            // fields of the row (cost price, goods number, dates, item, cargo). Only the
            // VirtualQty of the first returned row is used.
            var result = db.Query("Gp_GetVirtualAllStockByConfigNotDate", sqlParams, commandType: CommandType.StoredProcedure).FirstOrDefault();
            // If the procedure returns no rows, the quantity is 0 rather than left at its previous
            // value.
            if (result != null)
            {
                ptype.VirtualStockQTY = Convert.ToDecimal(result.VirtualQty);
            }
            else
            {
                ptype.VirtualStockQTY = 0;
            }
        }

        /// <summary>
        /// Returns an empty string when bill codes are disabled. Otherwise it passes either
        /// employee and stock names (auto mode) or the current month and day to the numeric-type
        /// overload of GetBillCode.
        /// </summary>
        private string GetBillCode(BillHeaderDto bill)
        {
            string code = string.Empty;
            if (!UserConfigSetting.IfBillCode)
            {
                return "";
            }

            if (IfAutoBillCode((int)bill.BillType))
            {
                string kfullName = bill.KFullName;

                // These bill types take the code's stock name from the outgoing stock.
                if (bill.BillType == BillType.RETAILSALE_VCHTYPE || bill.BillType == BillType.BUYBACK_VCHTYPE || bill.BillType == BillType.SALEGOODS_EXCHANGE_VCHTYPE
				  || bill.BillType == BillType.ALLOT_VCHTYPE || bill.BillType == BillType.PRICE_ALLOT_VCHTYPE || bill.BillType == BillType.ALLOT_APPLY_VCHTYPE)
                {
                    kfullName = bill.KOutFullName;
                }

                // These bill types take the inbound stock instead; the two type sets do not
                // overlap, so at most one override applies, and every other type keeps KFullName.
                if (bill.BillType == BillType.SALEBACK_VCHTYPE || bill.BillType == BillType.RetailBackBill || bill.BillType == BillType.BUYGOODS_EXCHANGE_VCHTYPE
                    || bill.BillType == BillType.PACKET_VCHTYPE)
                {
                    kfullName = bill.KInFullName;
                }

                // Fallback: if no stock name was found and QueryStock returns exactly one stock,
                // that stock's name is used. With zero or several stocks, the name stays empty.
                if (string.IsNullOrEmpty(kfullName))
                {
                    var list = QueryStock();
                    if (list != null && list.Count == 1)
                    {
                        kfullName = list[0].Kfullname;
                    }
                }

                code = GetBillCode((int)bill.BillType, bill.EFullName, kfullName, bill.BillDate, CheckBillInfo(bill.BillType), bill.SID, bill.BillNumberId, bill.DFullName, bill.MakerName,bill.DealBName);
            }
            else
            {
                // Outside auto mode, today's month and day are passed as unpadded strings in the
                // employee and stock positions. For example, on 5 March they are "3" and "5".
                code = GetBillCode((int)bill.BillType, Convert.ToString(DateTime.Now.Month), Convert.ToString(DateTime.Now.Day), bill.BillDate, CheckBillInfo(bill.BillType), bill.SID, bill.BillNumberId, string.Empty, "", "");
            }

            return code;
        }

        /// <summary>
        /// Joins items as "index=SetName" pairs. When isCheckLimt is set, items whose LimitValue is
        /// not granted are skipped, but numbering still follows the position in the full list. For
        /// example, items A, B, C with B denied and splitstr "," give "1=A,3=C".
        /// </summary>
        private string CovertToString(List<PriceNameDto> items, string splitstr,bool isCheckLimt)
        {
            var str = "";
            for (var i = 0; i < items.Count; i++)
            {
                if (isCheckLimt && !LimitSetting.GetValue(items[i].LimitValue))
                {
                    continue;
                }
                str += string.Format("{0}={1}{2}", i + 1, items[i].SetName, splitstr);
            }
            // Cuts the string at the last separator to drop the trailing one. An empty list, or
            // one where every item is skipped, returns "".
            return str.LastIndexOf(splitstr) != -1 ? str.Substring(0, str.LastIndexOf(splitstr)) : str;
        }

        private string GetConfigModuleID(int billtype)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                // Looks up the module ID for the bill's header part (DetailPart=0). The integer
                // bill type is written straight into the SQL text.
                var strsql = string.Format("SELECT ConfigModuleID FROM Sys_Column_ConfigMoudle where BillType={0} AND DetailPart=0", billtype.ToString());
                var model = db.QueryFirstOrDefault(strsql);
                if (model != null)
                {
                    return model.ConfigModuleID;
                }
                // An empty string means no configuration row exists for this bill type.
                return "";
            }
        }

        /// <summary>
        /// Returns true only when a saved bill memory exists for this bill type and the current
        /// employee; the caller can use this to tell restored values from defaults.
        /// </summary>
        private bool BindBillPhysicalData(BillType billtype, BillHeaderDto newdata, AcCurrencyDto obj)
        {
            var local = GetBillPhysicalMemory(billtype, SessionManager.EID);
            if (null != local)
            {
                newdata.CID = local.CID;
                // Receipt, payment, price-query and price-response bills do not take the unit
                // fields from memory.
                if (billtype != BillType.GATHERING_VCHTYPE && billtype != BillType.PAYMENT_VCHTYPE && billtype != BillType.PRICEQUERY_VCHTYPE && billtype != BillType.PRICERESPONSE_VCHTYPE)
                {
                    newdata.BID = local.BID;
                    newdata.BFullName = local.BFullName;
                    newdata.DealBID = local.DealBID;
                    newdata.DealBName = local.DealBName;
                }
                newdata.PrePriceNum = local.PrePriceNum;
                newdata.EID = local.EID;
                newdata.EFullName = local.EFullName;
                newdata.DID = local.DID;
                newdata.DFullName = local.DFullName;
                newdata.KInID = local.KInID;
                newdata.KInFullName = local.KInFullName;
                newdata.KOutID = local.KOutID;
                newdata.KOutFullName = local.KOutFullName;
                newdata.Rate = local.Rate;
                // Price-query and price-response bills keep the Discount and Tax already on
                // newdata.
                if (billtype != BillType.PRICEQUERY_VCHTYPE && billtype != BillType.PRICERESPONSE_VCHTYPE)
                {
                    newdata.Discount = local.Discount;
                    newdata.Tax = local.Tax;
                }
                newdata.AID = local.AID;
                newdata.AFullName = local.AFullName;
                newdata.MultAType = local.MultAType;
                newdata.SettleStyle = local.SettleStyle;
                newdata.ARType = local.ARType;
                if (billtype == BillType.ProductionMaterialPlus)
                {
                    newdata.PacketDiff = local.PacketDiff;
                }
                // For invoice bills, the currency fields come from obj and not from memory. These
                // lines must stay after the CID and Rate assignments above, or the remembered
                // values would win.
                if (billtype == BillType.INVOICE_BUY_VCHTYPE || billtype == BillType.INVOICE_SALE_VCHTYPE)
                {
                    newdata.MakeOutMode = local.MakeOutMode;
                    newdata.CID = obj.CID;
                    newdata.Rate = obj.Rate;
                    newdata.SysRow = obj.SysRow;
                    newdata.BasisType = obj.BasisType;
                }
                if(billtype == BillType.PRICEQUERY_VCHTYPE || billtype == BillType.PRICERESPONSE_VCHTYPE)
                {
                    newdata.CID = obj.CID;
                    newdata.Rate = obj.Rate;
                }
                return true;
            }

            // With no memory, only the currency, SysRow and BasisType fields change; everything
            // else keeps the defaults from NewGoodsBill.
            newdata.CID = obj.CID;
            newdata.Rate = obj.Rate;

            newdata.SysRow = obj.SysRow;
            newdata.BasisType = obj.BasisType;

            return false;
        }

        /// <summary>
        /// Creates a default header using the class's _IsIni flag, and also sets IsIni and Maker.
        /// It leaves BillCode unset.
        /// </summary>
        private BillHeaderDto NewGoodsBill(BillType billType)
        {
            BillHeaderDto model = new BillHeaderDto();
            model.IsIni = _IsIni;
            model.MakerName = UserInfoSetting.UserName;
            model.Maker = SessionManager.EID;
            // When employee editing is not allowed and the user is not an admin, the employee,
            // department and store are locked to the logged-in user.
            if (!UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin)
            {
                model.EID = SessionManager.EID;
                model.EFullName = UserInfoSetting.UserName;
                model.DID = UserInfoSetting.DID;
                model.DFullName = UserInfoSetting.DepartmentName;
                model.SID = UserInfoSetting.SID;
                model.SFullName = UserInfoSetting.SFullName;
            }
            // When the store option is off, the store is always the user's own, even for admins.
            if (!UserConfigSetting.IfSType)
            {
                model.SID = UserInfoSetting.SID;
                model.SFullName = UserInfoSetting.SFullName;
            }
            model.PriceType = "1";
            // In initial mode, the date comes from GetOneDayBeginData; otherwise it is today as
            // "yyyy-MM-dd" with invariant formatting, so the result does not depend on the server
            // culture.
            model.BillDate = _IsIni ? GetOneDayBeginData() : DateTime.Now.Date.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);

            model.StockQtyEndDate = DateTime.Now.FormatCN();

            // A non-positive config grid type falls back to 1. Type 1 uses the tax rate with
            // discount 1, type 2 uses the discount with tax 0, type 3 uses neither, and any other
            // value such as 4 uses both config values.
            model.GridType = (UserConfigSetting.Gridtype > 0) ? UserConfigSetting.Gridtype : 1;
            if (model.GridType == 1)
            {
                model.Tax = UserConfigSetting.Alltaxrate;
                model.Discount = 1.0m;
            }
            else if (model.GridType == 2)
            {
                model.Tax = 0.0m;
                model.Discount = UserConfigSetting.ZekouValue;
            }
            else if (model.GridType == 3)
            {
                model.Tax = 0.0m;
                model.Discount = 1.0m;
            }
            else
            {
                model.Tax = UserConfigSetting.Alltaxrate;
                model.Discount = UserConfigSetting.ZekouValue;
            }
            model.BillType = billType;
            model.PriceTrack = UserConfigSetting.PriceTrack;
            // This setting decides whether new rows start with quantity 1 or 0.
            if (UserConfigSetting.SaleBillNum)
            {
                model.DefaultQty = decimal.One;
            }
            else
            {
                model.DefaultQty = decimal.Zero;
            }
            // -1 is the same BillNumberId default that GetBillHeaderDto uses when the source has
            // no such property.
            model.BillNumberId = -1;
            model.CheckIndex = -1;
            model.PrePriceNum = 0;
            return model;
        }

        /// <summary>
        /// Variant taking the initial-mode flag explicitly. Its employee rule differs from the
        /// overload above, its StockQtyEndDate is a plain invariant date, and it also fills
        /// BillCode.
        /// </summary>
        private BillHeaderDto NewGoodsBill(BillType billType, bool ifini)
        {
            BillHeaderDto model = new BillHeaderDto();
            model.MakerName = UserInfoSetting.UserName;
            // Here the current user is filled in only when employee editing is on, the user is not
            // an admin, and the bill is not a retail sale.
            if (billType != BillType.RETAILSALE_VCHTYPE && UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin)
            {
                model.EID = SessionManager.EID;
                model.EFullName = UserInfoSetting.UserName;
                model.DID = UserInfoSetting.DID;
                model.DFullName = UserInfoSetting.DepartmentName;
                model.SID = UserInfoSetting.SID;
                model.SFullName = UserInfoSetting.SFullName;
            }
            if (!UserConfigSetting.IfSType)
            {
                model.SID = UserInfoSetting.SID;
                model.SFullName = UserInfoSetting.SFullName;
            }
            model.PriceType = "1";
            model.BillDate = ifini ? GetOneDayBeginData() : DateTime.Now.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

            model.StockQtyEndDate = DateTime.Now.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

            model.GridType = (UserConfigSetting.Gridtype > 0) ? UserConfigSetting.Gridtype : 1;
            if (model.GridType == 1)
            {
                model.Tax = Convert.ToDecimal(UserConfigSetting.Alltaxrate);
                model.Discount = 1.0m;
            }
            else if (model.GridType == 2)
            {
                model.Tax = 0.0m;
                model.Discount = UserConfigSetting.ZekouValue;
            }
            else if (model.GridType == 3)
            {
                model.Tax = 0.0m;
                model.Discount = 1.0m;
            }
            else
            {
                model.Tax = Convert.ToDecimal(UserConfigSetting.Alltaxrate);
                model.Discount = UserConfigSetting.ZekouValue;
            }
            model.BillType = billType;
            model.PriceTrack = UserConfigSetting.PriceTrack;
            if (UserConfigSetting.SaleBillNum)
            {
                model.DefaultQty = 1;
            }
            else
            {
                model.DefaultQty = 0;
            }
            model.BillNumberId = -1;
            model.CheckIndex = -1;
            model.PrePriceNum = 0;
            
            // When bill codes are enabled, the code is built from the new header's own fields;
            // KFullName is still unset at this point.
            if (!UserConfigSetting.IfBillCode)
            {
                model.BillCode = string.Empty;
            }
            else
            {
                if (IfAutoBillCode((int)billType))
                {
                    model.BillCode = GetBillCode((int)model.BillType, model.EFullName, model.KFullName, model.BillDate, CheckBillInfo(billType), model.SID, model.BillNumberId, model.DFullName,model.MakerName);
                }
                else
                {
                    model.BillCode = GetBillCode((int)model.BillType, Convert.ToString(DateTime.Now.Month), Convert.ToString(DateTime.Now.Day), model.BillDate, CheckBillInfo(billType), model.SID, model.BillNumberId, string.Empty, "", "");
                }
            }
            // The header overload recomputes the code from the model, choosing the stock name by
            // bill type and possibly using the single-stock fallback. Its result is the BillCode
            // the model carries on return.
            model.BillCode = GetBillCode(model);

            return model;
        }

        /// <summary>
        /// 动态映射到BillHeaderDto对象
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private BillHeaderDto GetBillHeaderDto(object data)
        {
            // Each field is read by property name, and the second argument of each GetValue call
            // is the value used when the source has no such property. Most defaults are 0 or "",
            // but BillNumberId and BillType default to -1, and ARType and MakeOutMode default to
            // 1.
            BillHeaderDto dto = new BillHeaderDto();
            var hash = Object2Hashtable(data);
            dto.BFullName = hash.GetValue<string>("BFullName", "");
            dto.BID = hash.GetValue<int>("BID", 0);
            dto.BillCode = hash.GetValue<string>("BillCode", "");
            dto.BillDate = hash.GetValue<string>("BillDate", "");
            dto.BillNumberId = hash.GetValue<int>("BillNumberId", -1);
            dto.BillType = hash.GetValue<BillType>("BillType", (BillType)(-1));
            dto.CID = hash.GetValue<int>("CID", 0);
            dto.DealBID = hash.GetValue<int>("DealBID", 0);
            dto.DealBName = hash.GetValue<string>("DealBName", "");
            dto.DFullName = hash.GetValue<string>("DFullName", "");
            dto.DID = hash.GetValue<int>("DID", 0);
            dto.Discount = hash.GetValue<decimal>("Discount", decimal.Zero);
            dto.EFullName = hash.GetValue<string>("EFullName", "");
            dto.EID = hash.GetValue<int>("EID", 0);
            dto.KInFullName = hash.GetValue<string>("KInFullName", "");
            dto.KInID = hash.GetValue<int>("KInID", 0);
            dto.KOutFullName = hash.GetValue<string>("KOutFullName", "");
            dto.KOutID = hash.GetValue<int>("KOutID", 0);
            dto.Rate = hash.GetValue<decimal>("Rate", decimal.Zero);
            dto.SFullName = hash.GetValue<string>("SFullName", "");
            dto.SID = hash.GetValue<int>("SID", 0);
            dto.Tax = hash.GetValue<decimal>("Tax", decimal.Zero);
            dto.AID = hash.GetValue<int>("AID", 0);
            dto.SettleStyle = hash.GetValue<int>("SettleStyle", 0);
            dto.PacketDiff = hash.GetValue<int>("PacketDiff", 0);
            dto.ARType = hash.GetValue<int>("ARType", 1);
            dto.IfTrashInStock = hash.GetValue<int>("IfTrashInStock", 0);
			dto.ModifyProductionMaterialQty = hash.GetValue<int>("ModifyProductionMaterialQty", 0);
			dto.IsAutoGenerateMaterBill = hash.GetValue<int>("IsAutoGenerateMaterBill", 0);
			dto.ModifyProductionMaterialQty = hash.GetValue<int>("ModifyProductionMaterialQty", 0);
			dto.MakeOutMode = hash.GetValue<int>("MakeOutMode", 1);

            return dto;
        }

        /// <summary>
        /// Object转成Hashtable
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private HashObject Object2Hashtable(object obj)
        {
            HashObject hashtable = new HashObject();
            // Only public instance properties are read, so fields on the source object are
            // ignored. A null obj throws at GetType.
            var ps = obj.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            foreach (var p in ps)
            {
                hashtable.Add(p.Name, p.GetValue(obj));
            }
            return hashtable;
        }

    /// <summary>
    /// 根据款号、号型、颜色、批次、生产日期、有效日期 查询库存平均成本价
    /// </summary>
    /// <param name="pid"></param>
    /// <param name="kid"></param>
    /// <param name="cargoid"></param>
    /// <param name="itemid"></param>
    /// <param name="goodsnumber"></param>
    /// <param name="producedate"></param>
    /// <param name="validdate"></param>
    /// <returns></returns>
    private decimal GetCostPrice(int pid, int kid, int cargoid,int itemid, string goodsnumber,string producedate,string validdate)
    {
        // Returns the stock cost price for one exact product, stock and batch combination, or -1
        // when there is no unique match.
        using (var db = _dbConnectionFacotry.Create())
        {
            decimal result;
            var dp = new SqlDbParameters();
            dp.Add("@PID", pid);
            dp.Add("@KID", kid);
            dp.Add("@CargoID", cargoid);
            dp.Add("@ItemID", itemid);
            dp.Add("@GoodsNumber", goodsnumber);
            dp.Add("@ProduceDate", producedate);
            dp.Add("@ValidDate", validdate);

            // All seven keys must match exactly, including the goods number and the date strings,
            // and only rows with positive quantity count.
            var list = db.Select(@" 
		        SELECT CostPrice FROM dbo.Main_GoodsStocks_Qty WHERE PID = @PID AND KID = @KID AND CargoID=@CargoID AND ItemID = @ItemID AND GoodsNumber = @GoodsNumber
		        AND ProduceDate = @ProduceDate AND ValidDate = @ValidDate and qty>0", dp).ToList();

            // Zero rows or several rows both give -1, so the caller cannot tell "no stock" from
            // "ambiguous batch". A single row whose costprice cannot be read also falls back to
            // -1.
            if (list != null && list.Count() == 1)
            {
                result = list.FirstOrDefault().GetValue<decimal>("costprice", -1);
            }
            else
            {
                result = -1;
            }

            return result;
        }
    }
}
}
