/*
 * Turns a SubmitBillReqData, whose head, body and pay rows arrive as strings, into the inputs of
 * the purchase-order and other-in bill application services and submits them. Each method first
 * stores the bill type in the shared BillType member, then resolves its service through Manger and
 * binds it to that type, so Bind always sees the type of the current request. BuyOrderBill always
 * saves and then audits, and saves a second time when the first save asks to confirm negative
 * stock. OtherInBill either red-words an existing bill or saves a draft or passes a finished one.
 * Required fields go through int.Parse, decimal.Parse or long.Parse, so a missing or malformed
 * value throws, while optional fields fall back to 0 or -1; both methods fill a blank cargo on a
 * body row from GetStockCargoInfo.
 */
using Galbenia.Dependency;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.OtherInBill;
using TelriDor.Web.CoreModules.Application.Stocks.OtherInBill.Dtos;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.VelraLia.Invoker.MainBill
{
    public partial class MainBillApiInvoker : BasicInvoker, IBasicInvoker
    {
        /// <summary>
        /// Builds a purchase order from the request, saves it and, once saved, audits it in the
        /// same call. The returned output is the last service result, so the caller sees the save
        /// errors, an unresolved confirm message, or the audit outcome.
        /// </summary>
        public BillResultOutput BuyOrderBill(SubmitBillReqData model)
        {
            // model.BillType is an int cast straight to the BillType enum; a cast like this keeps
            // an undefined number as it is.
            var billCode = (BillType)model.BillType;

            // Must be set before Bind on the next lines, because the service is bound to this
            // member rather than to the local billCode.
            BillType = billCode;

            // An empty SID falls back to 2; the same sidIn goes to the head, every detail row and
            // GetPeriod, so all of them agree on one value.
            var sidIn = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);

            var invoker = Manger.Resolve<IBuyOrderBillAppService>();
            invoker.Bind(BillType);
            var ifMulAccount = false;
            var aidIn = 0;
            // Picks the head AID from the pay rows: no rows leave 0, exactly one row uses its AID,
            // and two or more set -9999 with IfMulAccount true, leaving the split to the MultAType
            // list built further down. Example: pay rows with AIDs 5 and 7 give AID -9999 and
            // IfMulAccount true.
            if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
            {
                if (model.BillPayDataList.Count.Equals(1))
                {
                    aidIn = Convert.ToInt32(model.BillPayDataList[0].AID);
                }
                else
                {
                    aidIn = -9999;
                    ifMulAccount = true;
                }
            }

            // Enum.Parse below throws on an empty string, so a blank PriceType becomes "0" first;
            // this also changes the caller's model.
            if (string.IsNullOrEmpty(model.BillHeadData.PriceType))
            {
                model.BillHeadData.PriceType = "0";
            }


            

            // BillNumberId comes from EditBillNumberID only when IfEditBill is exactly "1",
            // otherwise -1. Deposit and TotalInMoney both take PayTotal. CreateDate is
            // DateTime.Now sent through a string with milliseconds, so anything finer than a
            // millisecond is dropped.
            var input = new BuyOrderBillInput()
            {
                BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                ModifyAuditBill = 0,
                Billcode = model.BillHeadData.BillCode,
                EID = string.IsNullOrEmpty(model.BillHeadData.EID) ? 0 : int.Parse(model.BillHeadData.EID),
                EFullName = model.BillHeadData.ETypeName,
                Billtype = billCode,
                SID = sidIn,
                SFullName = model.BillHeadData.STypeName,
                //更改库存为入库加商品代码  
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
                NServiceDiscountMoney = new decimal(),
                ServiceDiscountMoney = new decimal(),
                NDiscountMoney = string.IsNullOrEmpty(model.BillHeadData.NDiscountMoney) ? 0 : decimal.Parse(model.BillHeadData.NDiscountMoney),
                
                DiscountMoney = string.IsNullOrEmpty(model.BillHeadData.DiscountMoney) ? 0 : decimal.Parse(model.BillHeadData.DiscountMoney),
                TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTaxTotal),
                NTotalMoney = Convert.ToDecimal(model.BillHeadData.NBillTaxTotal),
                TotalInMoney = Convert.ToDecimal(model.BillHeadData.PayTotal),
                NTotalInMoney = Convert.ToDecimal(model.BillHeadData.NPayTotal),
                Deposit = Convert.ToDecimal(model.BillHeadData.PayTotal),
                NDeposit = Convert.ToDecimal(model.BillHeadData.NPayTotal),

                Discount = Convert.ToDecimal(model.BillHeadData.Discount),
                Tax = Convert.ToDecimal(model.BillHeadData.TaxRate),
                AID = aidIn,
                NTaxMoney = Convert.ToDecimal(model.BillHeadData.NTaxMoney),
                TaxMoney = Convert.ToDecimal(model.BillHeadData.TaxMoney),

                ReachDate = model.BillHeadData.ArriveDate,
                FileIDList = "",
                Explain = model.BillHeadData.Explain,
                Comment = model.BillHeadData.Comment
            };

            // Period is set after the initializer from ZTDBName and the same sidIn the head uses.
            input.Period = GetPeriod(model.ZTDBName, sidIn);
            input.ImportType = 1000;
            // Any non-positive id, such as an edit request whose EditBillNumberID is "0", becomes
            // -1, the same value a new bill gets.
            if (input.BillNumberId <= 0)
            {
                input.BillNumberId = -1;
            }
            // cargoM is shared across rows but is read only right after GetStockCargoInfo assigns
            // it, so no row picks up another row's cargo.
            var details = new List<BuyOrderInputDetail>();
            var cargoM = new StockCargoModel();

            #region br

            // isGift is reset to false on each row, and only a GiftType of exactly "1" sets it.
            var isGift = false;

            // i becomes the zero-based __RowIndex in BillBodyData order. This is separate from
            // ShowOrder, which comes from the row's own RowNum.
            var i = 0;
            foreach (var item in model.BillBodyData)
            {
                //序列号处理

                var serIn = "";
                //处理赠品
                isGift = false;
                if (item.GiftType == "1")
                {
                    isGift = true;
                }


                // A row with no cargo (empty or "0") takes the cargo found for its KIDIn. If
                // GetStockCargoInfo returns null, the row stays blank and CargoID becomes 0 below.
                // Writing CargoIDIn and CargoNameIn back changes the request row itself.
                if (string.IsNullOrEmpty(item.CargoIDIn) || item.CargoIDIn == "0")
                {
                    cargoM = GetStockCargoInfo(model.ZTDBName, item.KIDIn);
                    if (cargoM != null)
                    {
                        item.CargoIDIn = cargoM.CargoID;
                        item.CargoNameIn = cargoM.CargoFullName;
                    }
                }

                if (item.BodySerialList != null && item.BodySerialList.Count > 0)
                {
                    serIn = "я";
                    foreach (var ser in item.BodySerialList)
                    {
                        serIn = serIn + ser.Serial.ToString().Trim() + "я";
                    }
                }

                var serInLen = serIn.Length;

                // Price fields without the M prefix are divided by UnitRate to give a
                // per-base-unit price, while the M-prefixed fields keep the entered unit price.
                // For example, UnitPrice "12" with UnitRate "6" gives Price 2 and MPrice 12, and a
                // UnitRate of "0" throws DivideByZeroException. IsBaseUnitID compares the MUID and
                // UID strings before parsing, so "1" and "01" count as different. FloatQty is
                // parsed only when SideUID is set.
                var inputDetail = new BuyOrderInputDetail()
                {
                    ID = string.IsNullOrEmpty(item.EditDetailID) ? -1 : int.Parse(item.EditDetailID),
                    BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    __RowIndex = i,
                    KID = Convert.ToInt32(item.KIDIn),
                    KFullName = item.KTypeNameIn,
                    CargoID = string.IsNullOrEmpty(item.CargoIDIn) ? 0 : int.Parse(item.CargoIDIn),
                    PID = int.Parse(item.PID),
                    FullName = item.PTypeName,
                    UserCode = item.PTypeCode,
                    IsService = false,
                    CostingMethod = int.Parse(item.CostingMethod),
                    PriceSource = item.PriceSource,
                    IsGift = isGift,
                    Qty = decimal.Parse(item.BaseQty),
                    MQty = decimal.Parse(item.UnitQty),
                    Price = decimal.Parse(item.UnitPrice) / decimal.Parse(item.UnitRate),
                    NPrice = decimal.Parse(item.NUnitPrice) / decimal.Parse(item.UnitRate),
                    MPrice = decimal.Parse(item.UnitPrice),
                    NMPrice = decimal.Parse(item.NUnitPrice),
                    Tax = decimal.Parse(item.TaxRate),
                    TaxPrice = decimal.Parse(item.TaxPrice) / decimal.Parse(item.UnitRate),
                    NTaxPrice = decimal.Parse(item.NTaxPrice) / decimal.Parse(item.UnitRate),
                    MTaxPrice = decimal.Parse(item.TaxPrice),
                    NMTaxPrice = decimal.Parse(item.NTaxPrice),
                    TaxMoney = decimal.Parse(item.TaxMoney),
                    NTaxMoney = decimal.Parse(item.NTaxMoney),
                    Total = decimal.Parse(item.Total),
                    NTotal = decimal.Parse(item.NTotal),
                    TaxTotal = decimal.Parse(item.TaxTotal),
                    NTaxTotal = decimal.Parse(item.NTaxTotal),
                    Discount = decimal.Parse(item.Discount),
                    DiscountPrice = decimal.Parse(item.DiscountPrice) / decimal.Parse(item.UnitRate),
                    NDiscountPrice = decimal.Parse(item.NDiscountPrice) / decimal.Parse(item.UnitRate),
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
                    GoodsCostPrice = string.IsNullOrEmpty(item.GoodsCostPrice) ? 0 : decimal.Parse(item.GoodsCostPrice),
                    ProduceDate = item.ProduceDate,
                    ValidDate = item.ValidDate,
                    FloatUID = string.IsNullOrEmpty(item.SideUID) ? -1 : int.Parse(item.SideUID),
                    FloatUnit = item.SideUnitName ?? "",
                    FloatUnitRate = string.IsNullOrEmpty(item.SideUnitRate) ? 0 : decimal.Parse(item.SideUnitRate),
                    FloatUnitMsg = "",
                    ReachDate = model.BillHeadData.ArriveDate,
                    FloatQty = string.IsNullOrEmpty(item.SideUID) ? 0 : decimal.Parse(item.SideUnitQty),
                    Remarks = item.Comment,
                    IsBaseUnitID = item.MUID == item.UID,
                    ShowOrder = int.Parse(item.RowNum),
                    SID = sidIn
                };

                //原始单据信息添加

                if ((item.SourceBillNumberID ?? "").IsNotNullOrWhiteSpace() &&
                    item.SourceBillNumberID != "-1")
                {
                    // Source links are copied only when SourceBillNumberID is non-blank and not
                    // "-1". SourceBillType may be a BillTypeToId name or number, and a blank one
                    // gives BillTypeToId.NULL; the cast to BillType keeps the underlying number.
                    var sourceBillType = item.SourceBillType.IsNullOrWhiteSpace() ? BillTypeToId.NULL : (BillTypeToId)Enum.Parse(typeof(BillTypeToId), item.SourceBillType);
                    inputDetail.FromBillNumberID = int.Parse(item.SourceBillNumberID);
                    inputDetail.FromBillType = (BillType)sourceBillType;
                    // A row with a source bill but an empty SourceDetailID gets FromBillID -1.
                    inputDetail.FromBillID = string.IsNullOrEmpty(item.SourceDetailID) ? -1 : int.Parse(item.SourceDetailID);
                }




                // Rows are added in input order, so Details keeps the order of BillBodyData and
                // matches each __RowIndex.
                details.Add(inputDetail);
                i++;
            }

            #endregion



            //body end
            input.Details = details;


            #region 处理付款多账户

            // Every pay row becomes an ATypeDetailEntity, including the single-row case where the
            // head AID was also set, and a null BillPayDataList gives an empty list. ParID drops
            // the last five characters of ATypeID: "0001000012" becomes "00010", an id of five
            // characters or fewer gives "", and a null ATypeID throws.
            var atType = new List<ATypeDetailEntity>();
            //装载多账户信息
            if (model.BillPayDataList != null)
            foreach (var item in model.BillPayDataList)
            {
                atType.Add(new ATypeDetailEntity()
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

            #endregion
            input.MultAType = atType;
            // If this first save reports errors, its result is returned at once, with no second
            // save and no audit.
            var s = invoker.Save(input);
            if (s.Errors != null && s.Errors.Count > 0) return s;
            //如果因为库存不够导致的保存不成功，那么就要将检查索引变成-1再次保存 这个需要单据主表添加 CheckIndex
            if (s.Result.Type == MsgType.WithBillConfirm && s.Result.Message.Contains(@"会造成库存数量为负"))
            {
                input.CheckIndex = -1;
                s = invoker.Save(input);
            }
            // Only a Success result, from either save, leads to auditing. The saved bill's number
            // is copied into input first, so Auditing acts on that bill. Any other result type is
            // returned unaudited.
            if (s.Result.Type == MsgType.Success)
            {
                input.BillNumberId = s.Result.BillNumberid;
                s = invoker.Auditing(input);
            }

            return s;
        }

        /// <summary>
        /// Submits an other-in bill. A red-word request reverses an existing bill through the
        /// service and reads neither head nor body. Otherwise the bill is built from the request
        /// and either saved as a draft or passed. Unlike BuyOrderBill, there is no second save and
        /// no separate Auditing call.
        /// </summary>
        public BillResultOutput OtherInBill(SubmitBillReqData model)
        {

            // ifCalc is true only for an IsIni of exactly "1" and is copied onto every detail row
            // as IsIni.
            var ifCalc = false;

            if (model.IsIni == "1")
            {
                ifCalc = true;
            }

            var billCode = (BillType)model.BillType;

            // Set before Bind, which is given this member.
            BillType = billCode;

            var invoker = Manger.Resolve<IOtherInBillAppService>();
            invoker.Bind(BillType);

            // Only this branch parses the head and body. A red-word request skips all of it and
            // goes to RedWord at the end with BillAuditRedWordParam and false.
            if (model.IsRedWord == false)
            {
                // An empty SID falls back to 2, and sidIn is reused for Period and every row.
                var sidIn = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);


                if (string.IsNullOrEmpty(model.BillHeadData.SourceBillType) ||
                    model.BillHeadData.SourceBillType == "NULL")
                {
                    model.BillHeadData.SourceBillType = "0";
                }
                if (string.IsNullOrEmpty(model.BillHeadData.PriceType))
                {
                    model.BillHeadData.PriceType = "0";
                }

                // Unlike the purchase order, this head carries no pay or tax totals and no AID.
                // TotalMoney takes BillTaxTotal, Period is filled inside the initializer, and
                // Draft comes from the request.
                var input = new OtherInBillInput()
                {
                    BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    ATID = 0,
                    OtherInOutType = Convert.ToInt32(model.BillHeadData.BusineTypeID),
                    BillCode = model.BillHeadData.BillCode,
                    EID = string.IsNullOrEmpty(model.BillHeadData.EID) ? 0 : int.Parse(model.BillHeadData.EID),
                    EFullName = model.BillHeadData.ETypeName,
                    BillType = billCode,
                    SID = sidIn,
                    SFullName = model.BillHeadData.STypeName,
                    //更改库存为入库加商品代码  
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
                    Period = GetPeriod(model.ZTDBName, sidIn),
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
                    Comment = model.BillHeadData.Comment
                };
                input.ImportType = 1000;
                // As in the purchase order, any id at or below 0 becomes -1.
                if (input.BillNumberID <= 0)
                {
                    input.BillNumberID = -1;
                }

                var details = new List<OtherInBillInputDetail>();
                var cargoM = new StockCargoModel();

                #region br

                var i = 0;
                foreach (var item in model.BillBodyData)
                {
                    //序列号处理

                    var serIn = "";
                    var serInLength = 0;


                    // Same cargo fill as the purchase order: a lookup by KIDIn that writes back
                    // into the request row, and a null result leaves CargoID 0.
                    if (string.IsNullOrEmpty(item.CargoIDIn) || item.CargoIDIn == "0")
                    {
                        cargoM = GetStockCargoInfo(model.ZTDBName, item.KIDIn);
                        if (cargoM != null)
                        {
                            item.CargoIDIn = cargoM.CargoID;
                            item.CargoNameIn = cargoM.CargoFullName;
                        }
                    }

                    // Serials are joined with "я" before, between and after them, and the full
                    // length, separators included, goes into SerialLength. For example, serials
                    // "A1" and "B2" give "яA1яB2я" and length 7, and no serials leave "" and 0.
                    if (item.BodySerialList != null && item.BodySerialList.Count > 0)
                    {
                        serIn = "я";
                        foreach (var ser in item.BodySerialList)
                        {
                            serIn = serIn + ser.Serial.ToString().Trim() + "я";
                        }
                    }

                    serInLength = serIn.Length;

                    // Only plain prices are carried here: Price and NPrice are divided by
                    // UnitRate, so a "0" rate throws. Unlike the purchase order, the row also gets
                    // the bill type, ifCalc as IsIni, CargoFullname and the joined serials.
                    var inputDetail = new OtherInBillInputDetail()
                    {
                        ID = string.IsNullOrEmpty(item.EditDetailID) ? -1 : int.Parse(item.EditDetailID),
                        BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = i,
                        BillType = model.BillType,
                        KID = Convert.ToInt32(item.KIDIn),
                        KFullName = item.KTypeNameIn,
                        CargoID = string.IsNullOrEmpty(item.CargoIDIn) ? 0 : int.Parse(item.CargoIDIn),
                        CargoFullname = item.CargoNameIn,
                        PID = int.Parse(item.PID),
                        FullName = item.PTypeName,
                        UserCode = item.PTypeCode,
                        SID = sidIn,
                        CostingMethod = int.Parse(item.CostingMethod),
                        IsIni = ifCalc,
                        Qty = decimal.Parse(item.BaseQty),
                        MQty = decimal.Parse(item.UnitQty),
                        Price = decimal.Parse(item.UnitPrice) / decimal.Parse(item.UnitRate),
                        NPrice = decimal.Parse(item.NUnitPrice) / decimal.Parse(item.UnitRate),
                        MPrice = decimal.Parse(item.UnitPrice),
                        Total = decimal.Parse(item.Total),
                        UID = int.Parse(item.UID),
                        MUID = int.Parse(item.MUID),
                        MUnitRate = decimal.Parse(item.UnitRate),
                        MUnitMsg = "",
                        ItemID = 0,
                        GoodsNumber = item.GoodsNumber,
                        GoodsCostOrder = string.IsNullOrEmpty(item.GoodsCostOrder) ? 0 : int.Parse(item.GoodsCostOrder),
                        GoodsCostPrice = string.IsNullOrEmpty(item.GoodsCostPrice) ? 0 : decimal.Parse(item.GoodsCostPrice),
                        ProduceDate = item.ProduceDate,
                        ValidDate = item.ValidDate,
                        FloatUID = string.IsNullOrEmpty(item.SideUID) ? -1 : int.Parse(item.SideUID),
                        FloatUnit = item.SideUnitName ?? "",
                        FloatUnitRate = string.IsNullOrEmpty(item.SideUnitRate) ? 0 : decimal.Parse(item.SideUnitRate),
                        FloatUnitMsg = "",
                        FloatQty = string.IsNullOrEmpty(item.SideUID) ? 0 : decimal.Parse(item.SideUnitQty),
                        Serial = serIn,
                        Remarks1 = "",
                        Remarks2 = "",
                        IfSerial = string.IsNullOrEmpty(item.IfSerial) ? 0 : int.Parse(item.IfSerial),
                        SerialLength = serInLength,
                        Remarks = item.Comment,
                        RedWord = 0,
                        IsBaseUnitID = item.MUID == item.UID,
                        ShowOrder = int.Parse(item.RowNum)
                    };
                    details.Add(inputDetail);
                    i++;
                }

                #endregion


                //body end
                input.Details = details;



                #region 处理付款多账户

                // Pay rows map to ATypeDetailEntity exactly as in BuyOrderBill, ParID included,
                // but here no head AID is taken from them.
                var atType = new List<ATypeDetailEntity>();
                //装载多账户信息
                if (model.BillPayDataList != null)
                foreach (var item in model.BillPayDataList)
                {
                    atType.Add(new ATypeDetailEntity()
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

                #endregion
                input.MultAType = atType;
                // A draft goes to Save and anything else goes to Pass. Either result, errors
                // included, is returned unchanged.
                if (model.Draft)
                {
                    return invoker.Save(input);
                }
                return invoker.Pass(input);
            }
            //红冲
            return invoker.RedWord(model.BillAuditRedWordParam, false);
        }

    }
}
