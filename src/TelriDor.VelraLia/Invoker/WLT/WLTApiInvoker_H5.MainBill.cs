/*
 * Turns client bill requests into bill-service inputs and submits them: purchase orders through
 * BuyOrderBill, and other stock-in bills through OtherInBill. Each method casts the request's bill
 * type and stores it on the invoker's BillType property. It then resolves the matching app service
 * and binds it to that type, and only after that maps the header, the detail lines and the payment
 * accounts. The mapped input goes to Save (or Pass), and on a Success result the same input is
 * audited under the id the service returned. Numbers arrive as strings and are parsed with int,
 * long and decimal parsing, so a malformed value throws out of the method instead of being
 * reported in the result.
 */
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Input;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.VelraLia.Dto.Output;
using TelriDor.Web.CoreModules.Application.Stocks.OtherInBill;
using TelriDor.Web.CoreModules.Application.Stocks.OtherInBill.Dtos;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill;
using ICSharpCode.SharpZipLib.Zip;
using AutoMapper.Internal;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.PushMessageSDK;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Input;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.VelraLia.Dto.Output;
using TelriDor.VelraLia.Invoker.Basic;

namespace TelriDor.VelraLia.Invoker.WLT
{
    public partial class WLTApiInvoker : BasicInvoker, IBasicInvoker
    {
        /// <summary>
        /// 采购订单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput BuyOrderBill(SubmitBillReqData model)
        {
            // The request's integer bill type is cast to the enum and stored on the invoker,
            // because Bind below reads this.BillType, so this assignment has to come before
            // binding.
            BillType billType = (BillType)model.BillType;
            BillType = billType;

            // A missing SID falls back to 2, and the same sid is used for the period lookup and
            // for every detail line.
            int sid = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);

            // The service is bound to the bill type before any Save or Auditing call is made on
            // it.
            IBuyOrderBillAppService buyOrderBillService = Manger.Resolve<IBuyOrderBillAppService>();
            buyOrderBillService.Bind(this.BillType);

            bool ifMulAccount = false;
            int aid = 0;
            if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
            {
                // Exactly one payment entry counts as a single account. That entry is still added
                // again to MultAType further down, like every entry.
                if (model.BillPayDataList.Count.Equals(1))
                {
                    aid = Convert.ToInt32(model.BillPayDataList[0].AID);
                }
                else
                {
                    // Several payment accounts are flagged with AID -9999 and IfMulAccount true,
                    // and the accounts themselves travel in MultAType. One account puts its id
                    // straight on the header, and none leaves AID at 0.
                    aid = -9999;
                    ifMulAccount = true;
                }
            }

            // PriceType is defaulted to "0" before the Enum.Parse into BuyPriceTypeEnum below,
            // which would throw on an empty string. A name or number that is not in the enum still
            // throws.
            if (string.IsNullOrEmpty(model.BillHeadData.PriceType))
            {
                // The default is written back onto the request model itself, so the caller's
                // object ends up holding "0" too.
                model.BillHeadData.PriceType = "0";
            }
            // A bill is treated as an edit only when IfEditBill is exactly "1". In that case
            // EditBillNumberID and each line's EditDetailID must parse, otherwise the id is -1.
            var input = new BuyOrderBillInput()
            {
                BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                ModifyAuditBill = 0,
                Billcode = model.BillHeadData.BillCode,
                EID = string.IsNullOrEmpty(model.BillHeadData.EID) ? 0 : int.Parse(model.BillHeadData.EID),
                EFullName = model.BillHeadData.ETypeName,
                Billtype = billType,
                SID = sid,
                SFullName = model.BillHeadData.STypeName,
                KID = int.Parse(model.BillHeadData.KIDIn),
                KFullName = model.BillHeadData.KTypeNameIn,
                BillDate = model.BillHeadData.BillDate,
                Maker = int.Parse(model.BillHeadData.UserID),
                MakerName = model.BillHeadData.UserName,
                DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? 0 : int.Parse(model.BillHeadData.DID),
                DFullName = model.BillHeadData.DTypeName,
                Reviser = 0,
                CarrierUnitID = 0,
                CheckIndex = -1,
                CreateDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),
                PrePriceNum = (int)Enum.Parse(typeof(BuyPriceTypeEnum), model.BillHeadData.PriceType),
                IfMulAccount = ifMulAccount,
                BID = string.IsNullOrEmpty(model.BillHeadData.BID) ? 0 : int.Parse(model.BillHeadData.BID),
                BFullName = model.BillHeadData.BTypeName,
                DealBID = string.IsNullOrEmpty(model.BillHeadData.DealBID) ? 0 : int.Parse(model.BillHeadData.DealBID),
                DealBName = model.BillHeadData.DealBTypeName,
                TotalQty = Convert.ToDecimal(model.BillHeadData.BillQty),
                CID = Convert.ToInt32(model.BillHeadData.CID),
                CFullName = model.BillHeadData.CurrencyName,
                Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                NDiscountMoney = (string.IsNullOrEmpty(model.BillHeadData.NDiscountMoney) ? 0 : decimal.Parse(model.BillHeadData.NDiscountMoney)),
                DiscountMoney = (string.IsNullOrEmpty(model.BillHeadData.DiscountMoney) ? 0 : decimal.Parse(model.BillHeadData.DiscountMoney)),
                NServiceDiscountMoney = 0,
                ServiceDiscountMoney = 0,
                Discount = Convert.ToDecimal(model.BillHeadData.Discount),
                Tax = Convert.ToDecimal(model.BillHeadData.TaxRate),
                TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTaxTotal),
                NTotalMoney = Convert.ToDecimal(model.BillHeadData.NBillTaxTotal),
                TotalInMoney = Convert.ToDecimal(model.BillHeadData.PayTotal),
                NTotalInMoney = Convert.ToDecimal(model.BillHeadData.NPayTotal),
                AID = aid,
                NTaxMoney = Convert.ToDecimal(model.BillHeadData.NTaxMoney),
                TaxMoney = Convert.ToDecimal(model.BillHeadData.TaxMoney),
                Deposit = Convert.ToDecimal(model.BillHeadData.PayTotal),
                NDeposit = Convert.ToDecimal(model.BillHeadData.NPayTotal),
                ReachDate = model.BillHeadData.ArriveDate,
                FileIDList = "",
                Explain = model.BillHeadData.Explain,
                Comment = model.BillHeadData.Comment,
            };
            // UserDefineIndex and Period are filled in after the initializer. Period uses the same
            // sid as the header, so the fallback of 2 also decides which period is looked up.
            input.UserDefineIndex = BillHeadUserDefine(model.ZTDBName, model.BillHeadData.AppBillID, model.BillType);
            input.Period = GetPeriod(model.ZTDBName, sid);
            // A fixed import type, the same value OtherInBill sets.
            input.ImportType = 1000;
            // A non-positive edit id is normalised to -1, the same value a new bill uses.
            if (input.BillNumberId <= 0)
            {
                input.BillNumberId = -1;
            }
            // The details are built in request order, and each line's position becomes its
            // __RowIndex.
            List<BuyOrderInputDetail> details = new List<BuyOrderInputDetail>();
            // This object is only a starting value: every lookup overwrites it, and it is read
            // only right after an assignment inside the loop.
            StockCargoModel cargoModel = new StockCargoModel();
            // __RowIndex is the zero-based position in the request, while ShowOrder comes from the
            // client's RowNum, so the two can differ.
            int detailId = 0;
            // BillBodyData has to be non-null for the foreach. An empty list produces an order
            // with no detail lines.
            foreach (var detail in model.BillBodyData)
            {
                // When a line has no cargo id, or has "0", the default cargo of the line's stock
                // is filled in on the request detail itself, so the CargoID parse below reads the
                // looked-up value. If the lookup returns null, CargoID stays 0.
                if (string.IsNullOrEmpty(detail.CargoIDIn) || detail.CargoIDIn == "0")
                {
                    // The lookup is keyed by the line's stock id (KIDIn), so lines on different
                    // stocks can get different default cargo.
                    cargoModel = GetStockCargoInfo(model.ZTDBName, detail.KIDIn);
                    if (cargoModel != null)
                    {
                        detail.CargoIDIn = cargoModel.CargoID;
                        detail.CargoNameIn = cargoModel.CargoFullName;
                    }
                }
                var isGift = false;
                // Only the exact string "1" marks a gift line, and any other value, including
                // null, means a normal line.
                if (detail.GiftType == "1")
                {
                    isGift = true;
                }
                // Unit prices are turned into base-unit prices by dividing by UnitRate. For
                // example, UnitPrice "12" with UnitRate "6" gives Price 2 and MPrice 12, and the
                // same applies to the tax and discount prices. A UnitRate of "0" throws
                // DivideByZeroException. IsBaseUnitID compares MUID and UID as strings, so "1" and
                // "01" count as different. FloatQty is parsed only when SideUID is present, and
                // then SideUnitQty must parse too.
                var item = new BuyOrderInputDetail()
                {
                    ID = model.BillHeadData.IfEditBill == "1" ? int.Parse(detail.EditDetailID) : -1,
                    BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    __RowIndex = detailId,
                    KID = Convert.ToInt32(detail.KIDIn),
                    KFullName = detail.KTypeNameIn,
                    CargoID = string.IsNullOrEmpty(detail.CargoIDIn) ? 0 : int.Parse(detail.CargoIDIn),
                    IsGift = isGift,
                    PID = int.Parse(detail.PID),
                    FullName = detail.PTypeName,
                    UserCode = detail.PTypeCode,
                    IsService = detail.IsService == "1" ? true : false,
                    CostingMethod = int.Parse(detail.CostingMethod),
                    PriceSource = detail.PriceSource,
                    Qty = decimal.Parse(detail.BaseQty),
                    MQty = decimal.Parse(detail.UnitQty),
                    Price = decimal.Parse(detail.UnitPrice) / decimal.Parse(detail.UnitRate),
                    NPrice = decimal.Parse(detail.NUnitPrice) / decimal.Parse(detail.UnitRate),
                    MPrice = decimal.Parse(detail.UnitPrice),
                    NMPrice = decimal.Parse(detail.NUnitPrice),
                    Tax = decimal.Parse(detail.TaxRate),
                    TaxPrice = decimal.Parse(detail.TaxPrice) / decimal.Parse(detail.UnitRate),
                    NTaxPrice = decimal.Parse(detail.NTaxPrice) / decimal.Parse(detail.UnitRate),
                    MTaxPrice = decimal.Parse(detail.TaxPrice),
                    NMTaxPrice = decimal.Parse(detail.NTaxPrice),
                    TaxMoney = decimal.Parse(detail.TaxMoney),
                    NTaxMoney = decimal.Parse(detail.NTaxMoney),
                    Total = decimal.Parse(detail.Total),
                    NTotal = decimal.Parse(detail.NTotal),
                    TaxTotal = decimal.Parse(detail.TaxTotal),
                    NTaxTotal = decimal.Parse(detail.NTaxTotal),
                    Discount = decimal.Parse(detail.Discount),
                    DiscountPrice = decimal.Parse(detail.DiscountPrice) / decimal.Parse(detail.UnitRate),
                    NDiscountPrice = decimal.Parse(detail.NDiscountPrice) / decimal.Parse(detail.UnitRate),
                    MDiscountPrice = decimal.Parse(detail.DiscountPrice),
                    NMDiscountPrice = decimal.Parse(detail.NDiscountPrice),
                    DiscountTotal = decimal.Parse(detail.DiscountTotal),
                    NDiscountTotal = decimal.Parse(detail.NDiscountTotal),
                    UID = int.Parse(detail.UID),
                    MUID = int.Parse(detail.MUID),
                    MUnitRate = decimal.Parse(detail.UnitRate),
                    MUnitMsg = "",
                    GoodsNumber = detail.GoodsNumber,
                    GoodsCostOrder = string.IsNullOrEmpty(detail.GoodsCostOrder) ? 0 : int.Parse(detail.GoodsCostOrder),
                    GoodsCostPrice = string.IsNullOrEmpty(detail.GoodsCostPrice) ? 0 : decimal.Parse(detail.GoodsCostPrice),
                    ProduceDate = detail.ProduceDate,
                    ValidDate = detail.ValidDate,
                    FloatUID = string.IsNullOrEmpty(detail.SideUID) ? -1 : int.Parse(detail.SideUID),
                    FloatUnit = detail.SideUnitName ?? "",
                    FloatUnitRate = string.IsNullOrEmpty(detail.SideUnitRate) ? 0 : decimal.Parse(detail.SideUnitRate),
                    FloatUnitMsg = "",
                    ReachDate = model.BillHeadData.ArriveDate,
                    FloatQty = string.IsNullOrEmpty(detail.SideUID) ? 0 : decimal.Parse(detail.SideUnitQty),
                    Remarks = detail.Comment,
                    IsBaseUnitID = detail.MUID == detail.UID ? true : false,
                    ShowOrder = int.Parse(detail.RowNum),
                    SID = sid,
                    IsStop = detail.UserOver == "0" ? true : false,
                    PQType = detail.PQType
                };
                // A source bill link is set only for a real id, meaning not blank and not "-1". A
                // blank SourceBillType maps to the base bill type, and a non-blank one must name a
                // BillTypeToId member.
                if (detail.SourceBillNumberID.IsNotNullOrWhiteSpace() && detail.SourceBillNumberID != "-1")
                {
                    int BillTypeInt = (int)(detail.SourceBillType.IsNullOrWhiteSpace() ? BillTypeToId.NULL : (BillTypeToId)Enum.Parse(typeof(BillTypeToId), detail.SourceBillType));
                    // The source bill id is parsed as an int, while the header edit id is parsed
                    // as a long, so a source id above the int range throws an OverflowException.
                    item.FromBillNumberID = int.Parse(detail.SourceBillNumberID);
                    item.FromBillType = (BillType)BillTypeInt;
                    // A source line without a detail id is linked with FromBillID -1, and only the
                    // bill-level link is kept.
                    item.FromBillID = (string.IsNullOrEmpty(detail.SourceDetailID)) ? -1 : int.Parse(detail.SourceDetailID);
                }
                details.Add(item);
                // The counter advances only after the line is added, so __RowIndex runs 0, 1, 2
                // and so on over the request's lines.
                detailId = detailId + 1;
            }
            // 其它信息
            input.Details = details;
            // Every payment entry goes into MultAType, whether there is one account (also set as
            // the header AID) or several (header AID -9999).
            List<ATypeDetailEntity> multiATypes = new List<ATypeDetailEntity>();
            if (model.BillPayDataList != null)
            foreach (var atype in model.BillPayDataList)
            {
                // Total and TotalInMoney both take atype.Total. ParID is ATypeID with its last
                // five characters removed: "0000100003" gives "00001", and an id of five
                // characters or fewer gives "". A null ATypeID throws here.
                multiATypes.Add(new ATypeDetailEntity
                {
                    AID = Convert.ToInt32(atype.AID),
                    ATypeID = atype.ATypeID,
                    AFullName = atype.ATypeName,
                    BillType = model.BillType,
                    VipId = (string.IsNullOrEmpty(atype.VipID)) ? -1 : int.Parse(atype.VipID),
                    VipCardCode = atype.VipCardCode,
                    VipTotal = 0,
                    PayType = 0,
                    Total = Convert.ToDecimal(atype.Total),
                    TotalInMoney = Convert.ToDecimal(atype.Total),
                    NTotalInMoney = Convert.ToDecimal(atype.NTotal),
                    ParID = atype.ATypeID.Substring(0, Math.Max(0, atype.ATypeID.Length - 5)),
                    Comment = atype.Comment
                });
            }
            // With no payment list at all, MultAType is an empty list rather than null.
            input.MultAType = multiATypes;

            // The first save. A result that carries errors is returned at once, without auditing.
            BillResultOutput result = buyOrderBillService.Save(input);
            if (result.Errors != null && result.Errors.Count > 0)
            {
                return result;
            }
            // A "question" result whose message mentions that stock would go negative is answered
            // by saving again with CheckIndex reset to -1; any other question result is returned
            // as is. Only a Success result from either save goes on to auditing.
            if (result.Result.Type == MsgType.WithBillConfirm && result.Result.Message.Contains("会造成库存数量为负"))
            {
                input.CheckIndex = -1;
                // The second save's result replaces the first one and goes straight to the Success
                // check below.
                result = buyOrderBillService.Save(input);
            }
            if (result.Result.Type == MsgType.Success)
            {
                // Auditing needs the id the save assigned, because a new bill was sent with
                // BillNumberId -1 and only gets a real id from the save.
                input.BillNumberId = result.Result.BillNumberid;
                // The audit result replaces the save result, so on this path the caller receives
                // the outcome of Auditing.
                result = buyOrderBillService.Auditing(input);
            }

            // The caller gets either the save result, when it was neither an error nor a Success,
            // or the audit result.
            return result;
        }

        /// <summary>
        /// 其他入库单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput OtherInBill(SubmitBillReqData model)
        {
            // Only "1" marks opening-balance entry, and the flag is copied onto every detail line.
            bool isIni = false;
            if (model.IsIni == "1")
            {
                isIni = true;
            }

            // Both branches below assign or return their own service result, so this initial value
            // is only a starting point.
            BillResultOutput result = new BillResultOutput(new BillHandleResult());

            // As in BuyOrderBill, the bill type is stored on the invoker before Bind reads it.
            BillType billType = (BillType)model.BillType;
            BillType = billType;

            IOtherInBillAppService billService = Manger.Resolve<IOtherInBillAppService>();
            // The service is bound before the red-word check, so the RedWord call at the end also
            // runs against the bound bill type.
            billService.Bind(this.BillType);
            // Red-word requests skip all mapping and go straight to RedWord with the audit
            // parameter the request carries.
            if (!model.IsRedWord)
            {
                // The sid is worked out only for the normal path. It feeds both the header SID and
                // the period lookup, and it is copied onto each line.
                int sid = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);
                // The literal "NULL" from the client is treated like an empty value and becomes
                // "0".
                if (string.IsNullOrEmpty(model.BillHeadData.SourceBillType) || model.BillHeadData.SourceBillType == "NULL")
                {
                    model.BillHeadData.SourceBillType = "0";
                }
                if (string.IsNullOrEmpty(model.BillHeadData.PriceType))
                {
                    model.BillHeadData.PriceType = "0";
                }
                // The header is created as a plain, non-red bill (RedWord, WriteOff and Poster are
                // all 0), and Draft is copied from the request so the same flag later chooses
                // between Save and Pass. Period is computed inline here, unlike the purchase
                // order, which sets it after the initializer.
                var input = new OtherInBillInput
                {
                    BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    ATID = 0,
                    OtherInOutType = Convert.ToInt32(model.BillHeadData.BusineTypeID),
                    BillCode = model.BillHeadData.BillCode,
                    EID = string.IsNullOrEmpty(model.BillHeadData.EID) ? 0 : int.Parse(model.BillHeadData.EID),
                    EFullName = model.BillHeadData.ETypeName,
                    BillType = billType,
                    SID = sid,
                    SFullName = model.BillHeadData.STypeName,
                    KInID = int.Parse(model.BillHeadData.KIDIn),
                    KInFullName = model.BillHeadData.KTypeNameIn,
                    BillDate = model.BillHeadData.BillDate,
                    Maker = int.Parse(model.BillHeadData.UserID),
                    MakerName = model.BillHeadData.UserName,
                    DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? 0 : int.Parse(model.BillHeadData.DID),
                    DFullName = model.BillHeadData.DTypeName,
                    RedWord = 0,
                    Poster = 0,
                    Reviser = 0,
                    WriteOff = 0,
                    RedReason = "",
                    CreateDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),
                    Period = GetPeriod(model.ZTDBName, sid),
                    Draft = model.Draft,
                    BID = string.IsNullOrEmpty(model.BillHeadData.BID) ? 0 : int.Parse(model.BillHeadData.BID),
                    BFullName = model.BillHeadData.BTypeName,
                    DealBID = string.IsNullOrEmpty(model.BillHeadData.DealBID) ? 0 : int.Parse(model.BillHeadData.DealBID),
                    DealBName = model.BillHeadData.DealBTypeName,
                    ARAPACID = 0,
                    TotalQty = Convert.ToDecimal(model.BillHeadData.BillQty),
                    TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTaxTotal),
                    FileIDList = "",
                    Explain = model.BillHeadData.Explain,
                    Comment = model.BillHeadData.Comment,
                };
                // The user-defined index is resolved the same way as for purchase orders, keyed by
                // account database name, app bill id and bill type.
                input.UserDefineIndex = BillHeadUserDefine(model.ZTDBName, model.BillHeadData.AppBillID, model.BillType);
                input.ImportType = 1000;
                // A non-positive edit id is normalised to -1, the same value a new bill uses.
                if (input.BillNumberID <= 0)
                {
                    input.BillNumberID = -1;
                }
                List<OtherInBillInputDetail> details = new List<OtherInBillInputDetail>();
                StockCargoModel cargoModel = new StockCargoModel();
                int detailId = 0;
                // The cargo fallback works as in the purchase order. The looked-up cargo id and
                // name are written onto the request line before the item below reads them.
                foreach (var detail in model.BillBodyData)
                {
                    if (string.IsNullOrEmpty(detail.CargoIDIn) || detail.CargoIDIn == "0")
                    {
                        cargoModel = GetStockCargoInfo(model.ZTDBName, detail.KIDIn);
                        if (cargoModel != null)
                        {
                            detail.CargoIDIn = cargoModel.CargoID;
                            detail.CargoNameIn = cargoModel.CargoFullName;
                        }
                    }
                    // Unlike the purchase line, this line also carries the cargo name
                    // (CargoFullname), the bill type and the IsIni flag. SerialLength is the
                    // character count of Serial, with null counting as 0, so "SN001" gives 5. An
                    // empty IfSerial becomes 0. Price is again UnitPrice divided by UnitRate, so a
                    // zero rate throws.
                    var item = new OtherInBillInputDetail()
                    {
                        ID = model.BillHeadData.IfEditBill == "1" ? int.Parse(detail.EditDetailID) : -1,
                        BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = detailId,
                        BillType = model.BillType,
                        KID = Convert.ToInt32(detail.KIDIn),
                        KFullName = detail.KTypeNameIn,
                        CargoID = string.IsNullOrEmpty(detail.CargoIDIn) ? 0 : int.Parse(detail.CargoIDIn),
                        CargoFullname = detail.CargoNameIn,
                        PID = int.Parse(detail.PID),
                        FullName = detail.PTypeName,
                        UserCode = detail.PTypeCode,
                        SID = sid,
                        CostingMethod = int.Parse(detail.CostingMethod),
                        IsIni = isIni,
                        Qty = decimal.Parse(detail.BaseQty),
                        MQty = decimal.Parse(detail.UnitQty),
                        Price = decimal.Parse(detail.UnitPrice) / decimal.Parse(detail.UnitRate),
                        NPrice = decimal.Parse(detail.NUnitPrice) / decimal.Parse(detail.UnitRate),
                        MPrice = decimal.Parse(detail.UnitPrice),
                        Total = decimal.Parse(detail.Total),
                        UID = int.Parse(detail.UID),
                        MUID = int.Parse(detail.MUID),
                        MUnitRate = decimal.Parse(detail.UnitRate),
                        MUnitMsg = "",
                        ItemID = 0,
                        GoodsNumber = detail.GoodsNumber,
                        GoodsCostOrder = string.IsNullOrEmpty(detail.GoodsCostOrder) ? 0 : int.Parse(detail.GoodsCostOrder),
                        GoodsCostPrice = string.IsNullOrEmpty(detail.GoodsCostPrice) ? 0 : decimal.Parse(detail.GoodsCostPrice),
                        ProduceDate = detail.ProduceDate,
                        ValidDate = detail.ValidDate,
                        FloatUID = string.IsNullOrEmpty(detail.SideUID) ? -1 : int.Parse(detail.SideUID),
                        FloatUnit = detail.SideUnitName ?? "",
                        FloatUnitRate = string.IsNullOrEmpty(detail.SideUnitRate) ? 0 : decimal.Parse(detail.SideUnitRate),
                        FloatUnitMsg = "",
                        FloatQty = string.IsNullOrEmpty(detail.SideUID) ? 0 : decimal.Parse(detail.SideUnitQty),
                        Serial = detail.Serial,
                        Remarks1 = "",
                        Remarks2 = "",
                        IfSerial = string.IsNullOrEmpty(detail.IfSerial) ? 0 : int.Parse(detail.IfSerial),
                        SerialLength = (detail.Serial ?? "").Length,
                        Remarks = detail.Comment,
                        RedWord = 0,
                        IsBaseUnitID = detail.MUID == detail.UID ? true : false,
                        ShowOrder = int.Parse(detail.RowNum),
                    };
                    details.Add(item);
                    // As in BuyOrderBill, __RowIndex is the zero-based request position, and
                    // ShowOrder comes from RowNum.
                    detailId = detailId + 1;
                }
                // 其它信息
                input.Details = details;
                // Payment entries are copied the same way as for purchase orders, including the
                // ParID that drops the last five characters. There is no single-account or
                // multi-account flag on this header.
                List<ATypeDetailEntity> multiATypes = new List<ATypeDetailEntity>();
                if (model.BillPayDataList != null)
                foreach (var atype in model.BillPayDataList)
                {
                    multiATypes.Add(new ATypeDetailEntity
                    {
                        AID = Convert.ToInt32(atype.AID),
                        ATypeID = atype.ATypeID,
                        AFullName = atype.ATypeName,
                        BillType = model.BillType,
                        VipId = (string.IsNullOrEmpty(atype.VipID)) ? -1 : int.Parse(atype.VipID),
                        VipCardCode = atype.VipCardCode,
                        VipTotal = 0,
                        PayType = 0,
                        Total = Convert.ToDecimal(atype.Total),
                        TotalInMoney = Convert.ToDecimal(atype.Total),
                        NTotalInMoney = Convert.ToDecimal(atype.NTotal),
                        ParID = atype.ATypeID.Substring(0, Math.Max(0, atype.ATypeID.Length - 5)),
                        Comment = atype.Comment
                    });
                }
                input.MultAType = multiATypes;

                // The full input is logged as JSON before submission, so every mapped field,
                // including names and comments, appears in the log.
                LoggerExtension.Info(Logger, "提交其它入库单json：" + JsonConvert.SerializeObject(input));
                // Drafts are saved, and other bills are passed. Both paths continue to auditing on
                // Success.
                if (model.Draft)
                {
                    // A draft is only saved.
                    result = billService.Save(input);
                }
                else
                {
                    // A non-draft bill goes through Pass instead of Save.
                    result = billService.Pass(input);
                }

                // The raw service result is logged before any error check, so failures are logged
                // as well.
                LoggerExtension.Info(Logger, "提交其它入库单返回json：" + JsonConvert.SerializeObject(result));
                // On errors, the service result is returned without auditing.
                if (result.Errors != null && result.Errors.Count > 0)
                {
                    return result;
                }

                // Auditing uses the id returned by Save or Pass so that a new bill is audited
                // under the id it was stored with.
                if (result.Result.Type == MsgType.Success)
                {
                    // The id returned by Save or Pass replaces -1 or the edit id before auditing.
                    input.BillNumberID = result.Result.BillNumberid;
                    // The audit result replaces the Save or Pass result and is what the caller
                    // receives.
                    result = billService.Auditing(input);
                }
                // On a non-Success, error-free result, the Save or Pass result is returned without
                // auditing.
                return result;

            }

            // The red-word path hands the request's audit parameter to RedWord with false as the
            // second argument and returns its result directly. No header or detail mapping and no
            // auditing happen on this path.
            return billService.RedWord(model.BillAuditRedWordParam, false);
        }

    }
}
