/*
 * Turns a submitted sale-order request into the sale-order service's save input, saves it and,
 * when the save succeeds, audits the bill. It first works out the staff ID and the account mode
 * from the payment rows, and for an edit it reads the VIP ID of the stored bill. It then builds
 * the header, one detail per body row and one account entry per payment row. Body rows with no
 * cargo are filled in place from the warehouse's cargo lookup before they are mapped. The same
 * input object is reused for the save, the retry save and the audit.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.BillPublicService.MultipleAccount;

namespace TelriDor.VelraLia.Invoker.WLT
{
    public partial class WLTApiInvoker : BasicInvoker,IBasicInvoker
    {
        /// <summary>
        /// 销售订单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput SaleOrderBill(SubmitBillReqData model)
        {
            var billType = (BillType)model.BillType;
            // The service is bound to the bill type before any Save or Auditing call on it.
            var saleOrderBillAppService = Manger.Resolve<ISaleOrderBillAppService>();
            saleOrderBillAppService.Bind(billType);

            // An empty SID falls back to staff 2; a non-empty one must parse as an integer or
            // int.Parse throws.
            var sid = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);//员工ID

            var ifMulAccount = false; //是否多账户
            var accountId = 0; //账户ID
            // One payment row gives that row's account ID. Two or more set the value -9999 with
            // IfMulAccount true, and the real accounts then travel only in MultAType, built below.
            // With no payment rows the account stays 0.
            if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
            {
                if (model.BillPayDataList.Count.Equals(1))
                {
                    accountId = Convert.ToInt32(model.BillPayDataList[0].AID);
                }
                else
                {
                    accountId = -9999;
                    ifMulAccount = true;
                }
            }
            int vipId = -1;

            // For an edit, the VIP ID is read from the stored bill's index row; if no row is
            // found, or the bill is new, it stays -1.
            if (model.BillHeadData.IfEditBill == "1")
            {
                var dataTable = GetBillindex(model.ZTDBName, model.BillHeadData.EditBillNumberID, model.BillType);
                if (dataTable.Rows.Count > 0)
                {
                    vipId = int.Parse(dataTable.Rows[0]["VIPID"].ToString());
                }
            }

            // An edit reuses EditBillNumberID as the bill number, and a new bill uses -1.
            // PriceType must name a SalePriceTypeEnum member or Enum.Parse throws. CreateDate is
            // the current time cut to millisecond precision by formatting it and parsing it back.
            var input = new SaleOrder_SaveBillInput()
            {
                BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                CheckIndex = -1,
                ModifyAuditBill = 0,
                CarrierUnitID = 0,
                NTaxMoney = Convert.ToDecimal(model.BillHeadData.NTaxMoney),
                TaxMoney = Convert.ToDecimal(model.BillHeadData.TaxMoney),
                NServiceDiscountMoney = 0,
                ServiceDiscountMoney = 0,
                NDiscountMoney = Convert.ToDecimal(model.BillHeadData.NDiscountMoney),
                DiscountMoney = Convert.ToDecimal(model.BillHeadData.DiscountMoney),
                VipId = vipId,
                FromBillNumberID = string.IsNullOrEmpty(model.BillHeadData.SourceBillNumberID)?-1:int.Parse(model.BillHeadData.SourceBillNumberID),
                CreateDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),
                SkipVirtualStock = model.SkipVirtualStock,
                PrePriceNum = (int)(SalePriceTypeEnum)Enum.Parse(typeof(SalePriceTypeEnum), model.BillHeadData.PriceType),
                Period = GetPeriod(model.ZTDBName, sid),
                IfMulAccount = ifMulAccount,
                BID = Convert.ToInt32(model.BillHeadData.BID),
                BFullName = model.BillHeadData.BTypeName,
                DID = Convert.ToInt32(model.BillHeadData.DID),
                DFullName = model.BillHeadData.DTypeName,
                Maker = Convert.ToInt32(model.BillHeadData.UserID),
                MakerName = model.BillHeadData.UserName,
                DealBID = Convert.ToInt32(model.BillHeadData.DealBID),
                DealBName = model.BillHeadData.DealBTypeName,
                BillDate = model.BillHeadData.BillDate,
                SID = sid,
                SFullName = model.BillHeadData.STypeName,
                KID = Convert.ToInt32(model.BillHeadData.KIDOut),
                KFullName = model.BillHeadData.KTypeNameOut,
                EID = Convert.ToInt32(model.BillHeadData.EID),
                EFullName = model.BillHeadData.ETypeName,
                BillType = billType,
                BillCode = model.BillHeadData.BillCode,
                TotalQty = Convert.ToDecimal(model.BillHeadData.BillQty),
                CID = Convert.ToInt32(model.BillHeadData.CID),
                CFullName = model.BillHeadData.CurrencyName,
                Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                Discount = Convert.ToDecimal(model.BillHeadData.Discount),
                Tax = Convert.ToDecimal(model.BillHeadData.TaxRate),
                ReachDate = model.BillHeadData.ArriveDate,
                AID = accountId,
                NTotalMoney = Convert.ToDecimal(model.BillHeadData.NBillTaxTotal),
                TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTaxTotal),
                Deposit = Convert.ToDecimal(model.BillHeadData.PayTotal),
                NDeposit = Convert.ToDecimal(model.BillHeadData.NPayTotal),
                FileIDList = "",
                Explain = model.BillHeadData.Explain,
                Comment = model.BillHeadData.Comment,
            };
            // Custom header fields are looked up by the app-side bill ID and bill type, and
            // ImportType is fixed at 1000.
            input.UserDefineIndex = BillHeadUserDefine(model.ZTDBName, model.BillHeadData.AppBillID, model.BillType);
            input.ImportType = 1000;

            // Any non-positive bill number, such as an edit ID of "0", is set to -1, the same
            // value a new bill gets.
            if(input.BillNumberId <= 0)
            {
                input.BillNumberId = -1;
            }

            var dInputs = new List<SaleOrderBillInputDetail>();
            var stockCargoModel = new StockCargoModel();
            var rowindex = 0;

            // Each body row becomes one detail whose __RowIndex counts from 0 in submission order,
            // while ShowOrder keeps the row's own RowNum.
            foreach (var item in model.BillBodyData)
            {
                bool isGift = false;
                if (item.GiftType == "1")
                {
                    isGift = true;
                }

                // A row with no cargo, or cargo "0", takes the outgoing warehouse's cargo. The
                // lookup result overwrites the request row itself, and a null result leaves the
                // row unchanged.
                if (string.IsNullOrEmpty(item.CargoIDOut) || item.CargoIDOut == "0")
                {
                    stockCargoModel = this.GetStockCargoInfo(model.ZTDBName, item.KIDOut);
                    if (stockCargoModel != null)
                    {
                        item.CargoIDOut = stockCargoModel.CargoID;
                        item.CargoNameOut = stockCargoModel.CargoFullName;
                    }
                }



                // Base-unit prices are the entered unit prices divided by UnitRate, while the
                // M-prefixed fields keep the entered values: UnitPrice 12 with UnitRate 6 gives
                // Price 2 and MPrice 12. A UnitRate of 0 throws DivideByZeroException. The detail
                // counts as a base-unit row when MUID equals UID, and IsStop is true exactly when
                // UserOver is "0".
                dInputs.Add(new SaleOrderBillInputDetail()
                {
                    ID = model.BillHeadData.IfEditBill == "1" ? int.Parse(item.EditDetailID) : -1,
                    BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    __RowIndex = rowindex,
                    BillDate = model.BillHeadData.BillDate,
                    BillType = model.BillType,
                    KID = Convert.ToInt32(item.KIDOut),
                    KFullName = item.KTypeNameOut,
                    CargoID = Convert.ToInt32(item.CargoIDOut),
                    CargofullName = item.CargoNameOut,
                    PID = int.Parse(item.PID),
                    FullName = item.PTypeName,
                    UserCode = item.PTypeCode,
                    IsService = item.IsService == "1" ? true : false,
                    SID = sid,
                    PriceSource = item.PriceSource,
                    IsGift = isGift,
                    CostingMethod = int.Parse(item.CostingMethod),
                    Qty = decimal.Parse(item.BaseQty),
                    MQty = decimal.Parse(item.UnitQty),
                    Price = decimal.Parse(item.UnitPrice)/ decimal.Parse(item.UnitRate),
                    NPrice = decimal.Parse(item.NUnitPrice)/ decimal.Parse(item.UnitRate),
                    MPrice = decimal.Parse(item.UnitPrice),
                    NMPrice = decimal.Parse(item.NUnitPrice),
                    Tax = decimal.Parse(item.TaxRate),
                    TaxPrice = decimal.Parse(item.TaxPrice)/ decimal.Parse(item.UnitRate),
                    NTaxPrice = decimal.Parse(item.NTaxPrice)/decimal.Parse(item.UnitRate),
                    MTaxPrice = decimal.Parse(item.TaxPrice),
                    NMTaxPrice = decimal.Parse(item.NTaxPrice),
                    TaxMoney = decimal.Parse(item.TaxMoney),
                    NTaxMoney = decimal.Parse(item.NTaxMoney),
                    Total = decimal.Parse(item.Total),
                    NTotal = decimal.Parse(item.NTotal),
                    TaxTotal = decimal.Parse(item.TaxTotal),
                    NTaxTotal = decimal.Parse(item.NTaxTotal),
                    Discount = decimal.Parse(item.Discount),
                    DiscountPrice =decimal.Parse(item.DiscountPrice)/decimal.Parse(item.UnitRate),
                    NDiscountPrice = decimal.Parse(item.NDiscountPrice)/ decimal.Parse(item.UnitRate),
                    MDiscountPrice = decimal.Parse(item.DiscountPrice),
                    NMDiscountPrice = decimal.Parse(item.NDiscountPrice),
                    DiscountTotal = decimal.Parse(item.DiscountTotal),
                    NDiscountTotal = decimal.Parse(item.NDiscountTotal),
                    UID = int.Parse(item.UID),
                    MUID = int.Parse(item.MUID),
                    MUnitRate = decimal.Parse(item.UnitRate),
                    MUnitMsg = "",
                    GoodsNumber = item.GoodsNumber,
                    GoodsCostOrder = string.IsNullOrEmpty(item.GoodsCostOrder) ? 0 : int.Parse(item.GoodsCostOrder),
                    GoodsCostPrice = string.IsNullOrEmpty(item.GoodsCostPrice) ? decimal.Zero : decimal.Parse(item.GoodsCostPrice),
                    ProduceDate = item.ProduceDate,
                    ValidDate = item.ValidDate,
                    FloatUID = string.IsNullOrEmpty(item.SideUID) ? -1 : int.Parse(item.SideUID),
                    FloatUnit = item.SideUnitName ?? "",
                    FloatUnitRate = string.IsNullOrEmpty(item.SideUnitRate) ? decimal.Zero : decimal.Parse(item.SideUnitRate),
                    FloatUnitMsg = "",
                    ReachDate = model.BillHeadData.ArriveDate,
                    FloatQty = string.IsNullOrEmpty(item.SideUID) ? decimal.Zero : decimal.Parse(item.SideUnitQty),
                    ShowOrder = int.Parse(item.RowNum),
                    IsBaseUnitID = item.MUID== item.UID ? true:false,
                    Remarks = item.Comment,
                    IsStop = item.UserOver=="0"?true:false
                });
                rowindex++;
            }
            input.Details = dInputs;

            var _atype = new List<ATypeDetailEntity>();
            // BillPayDataList is walked here only when it is not null, as checked above.
            if (model.BillPayDataList != null)
            foreach (var item in model.BillPayDataList)
            {
                // ParID drops the last five characters of ATypeID, so "0000100002" gives "00001",
                // and an ID of five or fewer characters gives an empty string. The row's Total
                // fills both Total and TotalInMoney.
                _atype.Add(new ATypeDetailEntity
                {
                    AID = Convert.ToInt32(item.AID),
                    ATypeID = item.ATypeID,
                    AFullName = item.ATypeName,
                    BillType = model.BillType,
                    VipId = string.IsNullOrEmpty(item.VipID) ? -1 : int.Parse(item.VipID),
                    VipCardCode = item.VipCardCode,
                    VipTotal = 0,
                    PayType = 0,
                    Total = Convert.ToDecimal(item.Total),
                    TotalInMoney = Convert.ToDecimal(item.Total),
                    NTotalInMoney = Convert.ToDecimal(item.NTotal),
                    ParID = item.ATypeID.Substring(0, Math.Max(0, item.ATypeID.Length - 5)),
                    Comment = item.Comment
                });
            }

            input.MultAType = _atype;
            LoggerExtension.Info(Logger, "销售订单json：" + JsonConvert.SerializeObject(input));

            // A save that reports errors is returned as is, without an audit.
            var conClass = saleOrderBillAppService.Save(input);
            if (conClass.Errors != null && conClass.Errors.Count > 0)
            {
                return conClass;
            }
            // When the save asks for confirmation because stock would go negative, the same input
            // is saved a second time with CheckIndex -1.
            if (conClass.Result.Type == MsgType.WithBillConfirm && conClass.Result.Message.Contains("会造成库存数量为负"))
            {
                input.CheckIndex = -1;
                conClass = saleOrderBillAppService.Save(input);
            }
            // Only a successful save is audited, using the bill number that the save assigned. Any
            // other result, such as an unanswered confirmation, is returned unaudited.
            if (conClass.Result.Type == MsgType.Success)
            {
                input.BillNumberId = conClass.Result.BillNumberid;
                conClass = saleOrderBillAppService.Auditing(input);
            }

            return conClass;
        }

    }
}
