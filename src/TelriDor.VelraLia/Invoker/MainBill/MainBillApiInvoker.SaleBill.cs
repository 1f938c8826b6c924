/*
 * Turns a submitted sale request into one SaleBillInput and drives it through the sale-bill
 * service resolved from Manger. For a normal bill it fills defaults on the request head, maps the
 * head, every body row, the per-row shared fees, the bill-level fee accounts and the payment
 * accounts onto that input, then saves it as a draft or passes it. It sends the bill once more
 * when the only complaint is stock going negative, and approves it when the result is a success. A
 * reversal request skips all mapping and goes straight to the service's RedWord call. The
 * request's head and body rows are changed in place while defaults and storage locations are
 * filled in.
 */
using AutoMapper;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.VelraLia;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Imaging;
using TelriDor.VelraLia.Dto;
using Microsoft.CSharp.RuntimeBinder;
namespace TelriDor.VelraLia.Invoker.MainBill
{
    public partial class MainBillApiInvoker : BasicInvoker, IBasicInvoker
    {

        public BillResultOutput SaleBill(SubmitBillReqData model)
        {
            // On the normal path this placeholder is always replaced by the Save or Pass result
            // before anything is returned, and the reversal path returns the service result
            // directly.
            BillResultOutput billResultOutput = new BillResultOutput(new BillHandleResult());
            bool isIni = false;
            // Only the exact string "1" sets isIni; null, empty or any other value leaves it
            // false.
            if (model.IsIni == "1")
            {
                isIni = true;
            }
            // The integer from the request is cast without a range check. this.BillType is set
            // first because Bind and the head read the property, while the fee rows later use the
            // local copy of the same value.
            BillType billType = (BillType)model.BillType;
            this.BillType = billType;
            ISaleBillAppService saleBillAppService = Manger.Resolve<ISaleBillAppService>();
            saleBillAppService.Bind(this.BillType, null);
            if (!model.IsRedWord)
            {
                // An empty SID falls back to 2. The same sid goes on the head and into GetPeriod,
                // so the bill and its period agree. A non-numeric SID throws FormatException.
                int sid = (!string.IsNullOrEmpty(model.BillHeadData.SID)) ? int.Parse(model.BillHeadData.SID) : 2;
                bool bFlag = false;
                int payAid = 0;
                // With exactly one payment row, that row's AID goes on the head. With two or more,
                // the head gets -9999 and IfMulAccount is set, so the accounts travel only in
                // MultAType. With a null or empty list, payAid stays 0.
                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    int count = model.BillPayDataList.Count;
                    if (count.Equals(1))
                    {
                        payAid = Convert.ToInt32(model.BillPayDataList[0].AID);
                    }
                    else
                    {
                        payAid = -9999;
                        bFlag = true;
                    }
                }
                // These defaults are written back into the request head, so later reads of
                // SourceBillType, PriceType and FeePayType see "0" rather than empty. The literal
                // "NULL" counts as empty here.
                if (string.IsNullOrEmpty(model.BillHeadData.SourceBillType) || (model.BillHeadData.SourceBillType == "NULL"))
                {
                    model.BillHeadData.SourceBillType = "0";
                }
                // The default is needed because the Enum.Parse for PrePriceNum below throws on an
                // empty string.
                if (string.IsNullOrEmpty(model.BillHeadData.PriceType))
                {
                    model.BillHeadData.PriceType = "0";
                }
                // A FeePayType of "0", including this default, later selects ValetAdvances on the
                // head, zeroes each fee account's FeeAID and leaves its FullName empty.
                if (model.BillHeadData.FeePayType.IsNullOrWhiteSpace())
                {
                    model.BillHeadData.FeePayType = "0";
                }
                // BillNumberId comes from EditBillNumberID only when IfEditBill is exactly "1",
                // otherwise -1. KOutID and Maker are parsed with no empty check, so a missing
                // KIDOut or UserID throws before anything is saved.
                SaleBillInput saleBillInput = new SaleBillInput
                {
                    BillNumberId = (model.BillHeadData.IfEditBill == "1") ? long.Parse(model.BillHeadData.EditBillNumberID) : -1L,
                    ModifyAuditBill = 0,
                    BillCode = model.BillHeadData.BillCode,
                    EID = (string.IsNullOrEmpty(model.BillHeadData.EID)) ? 0 : int.Parse(model.BillHeadData.EID),
                    EFullName = model.BillHeadData.ETypeName,
                    IsIni = isIni,
                    BillType = this.BillType,
                    SID = sid,
                    SkipVirtualStock = model.SkipVirtualStock,
                    FromBillType = model.SourceBillType,
                    FromBillNumberID = (string.IsNullOrEmpty(model.BillHeadData.SourceBillNumberID)) ? (-1) : int.Parse(model.BillHeadData.SourceBillNumberID),
                    SFullName = model.BillHeadData.STypeName,
                    KOutID = int.Parse(model.BillHeadData.KIDOut),
                    KOutFullName = model.BillHeadData.KTypeNameOut,
                    BillDate = model.BillHeadData.BillDate,
                    Maker = int.Parse(model.BillHeadData.UserID),
                    MakerName = model.BillHeadData.UserName,
                    DID = (string.IsNullOrEmpty(model.BillHeadData.DID)) ? 0 : int.Parse(model.BillHeadData.DID),
                    DFullName = model.BillHeadData.DTypeName,
                    RedWord = 0,
                    Poster = 0,
                    Reviser = 0,
                    WriteOff = 0,
                    RedReason = "",
                    CarrierUnitID = 0,
                    CheckIndex = -1
                };
                saleBillInput.VipCzMoney = 0m;
                saleBillInput.VipId = -1;
                saleBillInput.AuditorName = "";
                saleBillInput.Auditor = 0;
                // Formatting the current local time to milliseconds and parsing it back drops any
                // finer ticks. For example, 10:15:30.1234567 becomes 10:15:30.123.
                saleBillInput.CreateDate =Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                saleBillInput.PayTag = "0";
                // PriceType may be a member name or a numeric string. Enum.Parse accepts a number
                // even if no member has that value, and throws on an unknown name.
                saleBillInput.PrePriceNum = (int)((SalePriceTypeEnum)Enum.Parse(typeof(SalePriceTypeEnum), model.BillHeadData.PriceType));
                saleBillInput.AlertDay = 9999;
                saleBillInput.IfMulAccount = bFlag;
                saleBillInput.Draft = model.Draft;
                saleBillInput.BID = (string.IsNullOrEmpty(model.BillHeadData.BID)) ? 0 : int.Parse(model.BillHeadData.BID);
                saleBillInput.BFullName = model.BillHeadData.BTypeName;
                saleBillInput.DealBID = (string.IsNullOrEmpty(model.BillHeadData.DealBID)) ? 0 : int.Parse(model.BillHeadData.DealBID);
                saleBillInput.DealBName = model.BillHeadData.DealBTypeName;
                saleBillInput.ARAPACID = 0;
                // Convert.ToDecimal returns 0 for a null string but throws on an empty one. That
                // differs from the explicit IsNullOrEmpty guards used for the discount fields
                // below.
                saleBillInput.TotalQty = Convert.ToDecimal(model.BillHeadData.BillQty);
                saleBillInput.CID = Convert.ToInt32(model.BillHeadData.CID);
                saleBillInput.CFullName = model.BillHeadData.CurrencyName;
                saleBillInput.Rate = Convert.ToDecimal(model.BillHeadData.Rate);
                saleBillInput.Discount = Convert.ToDecimal(model.BillHeadData.Discount);
                saleBillInput.Tax = Convert.ToDecimal(model.BillHeadData.TaxRate);
                saleBillInput.AID = payAid;
                saleBillInput.NTaxMoney = Convert.ToDecimal(model.BillHeadData.NTaxMoney);
                saleBillInput.TaxMoney = Convert.ToDecimal(model.BillHeadData.TaxMoney);
                saleBillInput.NServiceDiscountMoney = 0m;
                saleBillInput.ServiceDiscountMoney = 0m;
                saleBillInput.NDiscountMoney = (string.IsNullOrEmpty(model.BillHeadData.NDiscountMoney)) ? decimal.Zero : decimal.Parse(model.BillHeadData.NDiscountMoney);
                saleBillInput.DiscountMoney = (string.IsNullOrEmpty(model.BillHeadData.DiscountMoney)) ? decimal.Zero : decimal.Parse(model.BillHeadData.DiscountMoney);
                saleBillInput.PreferenceMoney = Convert.ToDecimal(model.BillHeadData.PreferenceTotal);
                saleBillInput.NPreferenceMoney = Convert.ToDecimal(model.BillHeadData.NPreferenceTotal);
                saleBillInput.TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTaxTotal);
                saleBillInput.NTotalMoney = Convert.ToDecimal(model.BillHeadData.NBillTaxTotal);
                saleBillInput.TotalInMoney = Convert.ToDecimal(model.BillHeadData.PayTotal);
                saleBillInput.NTotalInMoney = Convert.ToDecimal(model.BillHeadData.NPayTotal);
                saleBillInput.FileIDList = "";
                saleBillInput.TotalFee = Convert.ToDecimal(model.BillHeadData.FeeTotal);
                saleBillInput.NTotalFee = Convert.ToDecimal(model.BillHeadData.NFeeTotal);
                saleBillInput.FeeTotalInMoney = Convert.ToDecimal(model.BillHeadData.FeePayTotal);
                saleBillInput.NFeeTotalInMoney = Convert.ToDecimal(model.BillHeadData.NFeePayTotal);
                // Any FeePayType other than "0" selects WePay.
                saleBillInput.FeePayType = ((model.BillHeadData.FeePayType == "0") ? FeePayType.ValetAdvances : FeePayType.WePay);
                saleBillInput.Explain = model.BillHeadData.Explain;
                saleBillInput.Comment = model.BillHeadData.Comment;
                SaleBillInput saleBill = saleBillInput;
                // The period is looked up from the request's database name and the sid chosen
                // above.
                saleBill.Period = this.GetPeriod(model.ZTDBName, sid);
                saleBill.ImportType = 1000;
                // An edit ID of zero or below is treated as a new bill and marked with -1.
                if (saleBill.BillNumberId <= 0L)
                {
                    saleBill.BillNumberId = -1L;
                }
          

                // These lists collect rows across the body loop. stockCargoModel is reused, but it
                // is overwritten only for rows that need a lookup, and each such row reads only
                // its own result.
                List<SaleInputDetail> list = new List<SaleInputDetail>();
                List<FeeAccountEntity> feeAccountEntities = new List<FeeAccountEntity>();
                List<FeeDetailEntity> feeDetails = new List<FeeDetailEntity>();
                StockCargoModel stockCargoModel = new StockCargoModel();
                bool gift = false;
                // i numbers the body rows from 0 in request order. The shared fee rows reuse it as
                // __RowIndex, so a fee entry points at the detail row with the same index.
                int i = 0;
                int rowIndex;
                foreach (BillBodyDataItem bodyItem in model.BillBodyData)
                {
                    string serials = "";
                    string remarks1 = "";
                    string remarks2 = "";
                    int serialLength = 0;
                    // A row with no outbound location, or with location "0", takes the one
                    // GetStockCargoInfo returns for its warehouse. If that lookup returns null,
                    // the row keeps its value, and CargoID below then becomes 0.
                    if (string.IsNullOrEmpty(bodyItem.CargoIDOut) || bodyItem.CargoIDOut == "0")
                    {
                        stockCargoModel = this.GetStockCargoInfo(model.ZTDBName, bodyItem.KIDOut);
                        if (stockCargoModel != null)
                        {
                            bodyItem.CargoIDOut = stockCargoModel.CargoID;
                            bodyItem.CargoNameOut = stockCargoModel.CargoFullName;
                        }
                    }
                    // Serials get "я" before, between and after each one, so A1 and B2 become
                    // "яA1яB2я". The remark strings have no leading delimiter, so comments c1 and
                    // c2 become "c1яc2я". With no serials all three stay empty.
                    if (bodyItem.BodySerialList != null && bodyItem.BodySerialList.Count > 0)
                    {
                        serials = "я";
                        foreach (BodySerialList serialItem in bodyItem.BodySerialList)
                        {
                            serials = serials + serialItem.Serial.Trim() + "я";
                            remarks1 = remarks1 + serialItem.Comment1.Trim() + "я";
                            remarks2 = remarks2 + serialItem.Comment2.Trim() + "я";
                        }
                    }
                    // SerialLength counts the whole joined string, delimiters included. For
                    // example, "яA1яB2я" gives 7, and no serials give 0.
                    serialLength = serials.Length;
                    // Only GiftType "1" marks the row as a gift. Gift is reset on every row, so a
                    // gift row never carries over to the next one.
                    if (bodyItem.GiftType == "1")
                    {
                        gift = true;
                    }
                    else
                    {
                        gift = false;
                    }
                    // Prices arrive per main unit, and the base-unit price divides by UnitRate.
                    // For example, UnitPrice 24 with UnitRate 12 gives 2. A UnitRate of 0 throws
                    // DivideByZeroException. GoodsCostTotal is BaseQty times GoodsCostPrice, so 5
                    // at 3 gives 15. FloatQty is parsed whenever SideUID is set, so a side unit
                    // with an empty SideUnitQty throws. The __RowIndex expression stores i in
                    // rowIndex as it assigns.
                    SaleInputDetail item = new SaleInputDetail
                    {
                        Id = (string.IsNullOrEmpty(bodyItem.EditDetailID)) ? -1 : int.Parse(bodyItem.EditDetailID),
                        BillNumberId = (model.BillHeadData.IfEditBill == "1") ? long.Parse(model.BillHeadData.EditBillNumberID) : -1L,
                        __RowIndex = (rowIndex = i),
                        KID = Convert.ToInt32(bodyItem.KIDOut),
                        KFullName = bodyItem.KTypeNameOut,
                        CargoID = (string.IsNullOrEmpty(bodyItem.CargoIDOut)) ? 0 : int.Parse(bodyItem.CargoIDOut),
                        CargoFullName = bodyItem.CargoNameOut,
                        PID = int.Parse(bodyItem.PID),
                        FullName = bodyItem.PTypeName,
                        UserCode = bodyItem.PTypeCode,
                        IsService = false,
                        CostingMethod = int.Parse(bodyItem.CostingMethod),
                        OrderBillType = (int)(StringExtensions.IsNullOrWhiteSpace(bodyItem.OrderBillType) ? BillTypeToId.NULL : ((BillTypeToId)Enum.Parse(typeof(BillTypeToId), bodyItem.OrderBillType))),
                        OrderBillNumberID = (string.IsNullOrEmpty(bodyItem.OrderBillNumberID)) ? -1 : int.Parse(bodyItem.OrderBillNumberID),
                        OrderBillID = (string.IsNullOrEmpty(bodyItem.OrderDetailID)) ? -1 : int.Parse(bodyItem.OrderDetailID),
                        PriceSource = bodyItem.PriceSource,
                        IsGift = gift,
                        Qty = decimal.Parse(bodyItem.BaseQty),
                        MQty = decimal.Parse(bodyItem.UnitQty),
                        Price = decimal.Parse(bodyItem.UnitPrice) / decimal.Parse(bodyItem.UnitRate),
                        NPrice = decimal.Parse(bodyItem.NUnitPrice) / decimal.Parse(bodyItem.UnitRate),
                        MPrice = decimal.Parse(bodyItem.UnitPrice),
                        NMPrice = decimal.Parse(bodyItem.NUnitPrice),
                        Tax = decimal.Parse(bodyItem.TaxRate),
                        TaxPrice = decimal.Parse(bodyItem.TaxPrice) / decimal.Parse(bodyItem.UnitRate),
                        NTaxPrice = decimal.Parse(bodyItem.NTaxPrice) / decimal.Parse(bodyItem.UnitRate),
                        MTaxPrice = decimal.Parse(bodyItem.TaxPrice),
                        NMTaxPrice = decimal.Parse(bodyItem.NTaxPrice),
                        TaxMoney = decimal.Parse(bodyItem.TaxMoney),
                        NTaxMoney = decimal.Parse(bodyItem.NTaxMoney),
                        Total = decimal.Parse(bodyItem.Total),
                        NTotal = decimal.Parse(bodyItem.NTotal),
                        TaxTotal = decimal.Parse(bodyItem.TaxTotal),
                        NTaxTotal = decimal.Parse(bodyItem.NTaxTotal),
                        Discount = decimal.Parse(bodyItem.Discount),
                        DiscountPrice = decimal.Parse(bodyItem.DiscountPrice) / decimal.Parse(bodyItem.UnitRate),
                        NDiscountPrice = decimal.Parse(bodyItem.NDiscountPrice) / decimal.Parse(bodyItem.UnitRate),
                        MDiscountPrice = decimal.Parse(bodyItem.DiscountPrice),
                        NMDiscountPrice = decimal.Parse(bodyItem.NDiscountPrice),
                        DiscountTotal = decimal.Parse(bodyItem.DiscountTotal),
                        NDiscountTotal = decimal.Parse(bodyItem.NDiscountTotal),
                        UID = int.Parse(bodyItem.UID),
                        MUID = int.Parse(bodyItem.MUID),
                        MUnitRate = decimal.Parse(bodyItem.UnitRate),
                        MUnitMsg = "",
                        ItemId = 0,
                        GoodsNumber = bodyItem.GoodsNumber,
                        GoodsCostOrder = (string.IsNullOrEmpty(bodyItem.GoodsCostOrder) ? 0 : int.Parse(bodyItem.GoodsCostOrder)),
                        GoodsCostPrice = (string.IsNullOrEmpty(bodyItem.GoodsCostPrice)) ? decimal.Zero : decimal.Parse(bodyItem.GoodsCostPrice),
                        GoodsCostTotal = (string.IsNullOrEmpty(bodyItem.GoodsCostPrice)) ? decimal.Zero : decimal.Parse(bodyItem.BaseQty) * decimal.Parse(bodyItem.GoodsCostPrice),
                        ProduceDate =bodyItem.ProduceDate,
                        ValidDate = bodyItem.ValidDate,
                        OutFacotryDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                        FloatUID = (string.IsNullOrEmpty(bodyItem.SideUID)) ? -1 : int.Parse(bodyItem.SideUID),
                        FloatUnit = bodyItem.SideUnitName ?? "",
                        FloatUnitRate = (string.IsNullOrEmpty(bodyItem.SideUnitRate)) ? 0m : (decimal.Parse(bodyItem.SideUnitRate)),
                        FloatUnitMsg = "",
                        FloatQty = (string.IsNullOrEmpty(bodyItem.SideUID)) ? decimal.Zero : decimal.Parse(bodyItem.SideUnitQty),
                        Serial = serials,
                        Remarks1 = remarks1,
                        Remarks2 = remarks2,
                        IfSerial = ((string.IsNullOrEmpty(bodyItem.IfSerial)) ? 0 : int.Parse(bodyItem.IfSerial)),
                        SerialLength = serialLength,
                        Remarks = bodyItem.Comment
                    };
                    // Every row repeats the head's salesperson ID, code and name, with the same
                    // empty-to-0 rule for EID.
                    item.BackQty = 0m;
                    item.RedWord = 0;
                    item.EID = (string.IsNullOrEmpty(model.BillHeadData.EID)) ? 0 : int.Parse(model.BillHeadData.EID);
                    item.EUserCode = model.BillHeadData.ETypeCode;
                    item.EFullName = model.BillHeadData.ETypeName;
                    // 新增明细费用
                    item.TotalFee = bodyItem.BodyShareFeeList.Count > 0 ? bodyItem.BodyShareFeeList.Sum(x => decimal.Parse(x.FeeTotal)) : decimal.Zero;
                    // A row's fee totals are the sums of its shared fee entries. For example,
                    // entries of 10 and 5 give 15. BodyShareFeeList is read without a null check,
                    // so the request must send a list, which may be empty.
                    item.NTotalFee = bodyItem.BodyShareFeeList.Count > 0 ? bodyItem.BodyShareFeeList.Sum(x => decimal.Parse(x.NFeeTotal)) : decimal.Zero;
                    list.Add(item);

                    // 新增费用分摊
                    if (bodyItem.BodyShareFeeList.Count > 0)
                    {
                        // One FeeDetailEntity is made per shared fee. ForEach runs the lambda at
                        // once, so __RowIndex captures the current row's i. FeeAID is set only
                        // when the entry has a non-blank value.
                        bodyItem.BodyShareFeeList.ForEach(x =>
                        {
                            var fee = new FeeDetailEntity
                            {
                                BillType = (int)billType,
                                __RowIndex = i,
                                TotalFee = decimal.Parse(x.FeeTotal),
                                NTotalFee = decimal.Parse(x.NFeeTotal)
                            };

                            if (StringExtensions.IsNotNullOrWhiteSpace(x.FeeAID))
                            {
                                fee.FeeAID = int.Parse(x.FeeAID);
                            }

                            feeDetails.Add(fee);
                        });
                    }

                    // These two lines simply advance i by one for the next row.
                    rowIndex = i;
                    i = rowIndex + 1;
                }
                saleBill.Details = list;
                // Each bill-level fee becomes one FeeAccountEntity with its own list of paying
                // accounts. BillFeeDataList and each FeePayDataList are read without null checks.
                foreach (BillFeeData feeData in model.BillFeeDataList)
                {
                    List<FeeMulAccountDetailEntity> mulAccountDetails = new List<FeeMulAccountDetailEntity>();
                    int feePayAid = -1;
                    if (feeData.FeePayDataList.Count > 0)
                    {
                        feeData.FeePayDataList.ForEach(x =>
                        {
                            mulAccountDetails.Add(new FeeMulAccountDetailEntity
                            {
                                BillType = billType,
                                FeePayAID = long.Parse(x.AID),
                                TotalInMoney = decimal.Parse(x.PayTotal),
                                NTotalInMoney = decimal.Parse(x.NPayTotal)
                            });
                        });
                        // feePayAid holds the first paying account. When there is more than one,
                        // the entity below replaces it with -9999 and the multi-account label, and
                        // the accounts travel in FeeMulAccountDetails.
                        feePayAid = int.Parse(feeData.FeePayDataList.FirstOrDefault().AID);
                    }
                    // With FeePayType "0", FeeAID is forced to 0 and FullName is empty. Otherwise
                    // FeeAID is parsed from the fee and a fixed fee name is used.
                    feeAccountEntities.Add(new FeeAccountEntity
                    {
                        FeeAID = (model.BillHeadData.FeePayType == "0") ? 0 : int.Parse(feeData.FeeAID),
                        FeePayAID = ((feeData.FeePayDataList.Count > 1) ? (-9999) : feePayAid),
                        AFullName = ((feeData.FeePayDataList.Count > 1) ? "【多账户】" : ""),
                        FeeBID = int.Parse(feeData.BID),
                        TotalFee = decimal.Parse(feeData.FeeTotal),
                        NTotalFee = decimal.Parse(feeData.NFeeTotal),
                        TotalInMoney = decimal.Parse(feeData.FeePayTotal),
                        NTotalInMoney = decimal.Parse(feeData.NFeePayTotal),
                        FullName = ((model.BillHeadData.FeePayType == "0") ? "" : "运杂费"),
                        FeeMulAccountDetails = mulAccountDetails
                    });
                }
                saleBill.FeeAccount = feeAccountEntities;
                saleBill.FeeDetails = feeDetails;
                List<ATypeDetailEntity> multAType = new List<ATypeDetailEntity>();
                // A null payment list is treated as empty, so MultAType becomes an empty list
                // rather than null.
                foreach (BillPayDataList payData in model.BillPayDataList ?? Enumerable.Empty<BillPayDataList>())
                {
                    ATypeDetailEntity aTypeDetailEntity = new ATypeDetailEntity();
                    aTypeDetailEntity.AID = Convert.ToInt32(payData.AID);
                    aTypeDetailEntity.ATypeID = payData.ATypeID;
                    aTypeDetailEntity.AFullName = payData.ATypeName;
                    aTypeDetailEntity.BillType = model.BillType;
                    aTypeDetailEntity.VipId = ((!string.IsNullOrEmpty(payData.VipID)) ? int.Parse(payData.VipID) : -1);
                    aTypeDetailEntity.VipCardCode = payData.VipCardCode;
                    aTypeDetailEntity.VipTotal = 0m;
                    aTypeDetailEntity.PayType = 0;
                    aTypeDetailEntity.Total = Convert.ToDecimal(payData.Total);
                    aTypeDetailEntity.TotalInMoney = Convert.ToDecimal(payData.Total);
                    aTypeDetailEntity.NTotalInMoney = Convert.ToDecimal(payData.NTotal);
                    // ParID is ATypeID with its last five characters removed. For example,
                    // "0000100002" gives "00001". Math.Max keeps the length from going negative,
                    // so an ID of five characters or fewer gives "".
                    aTypeDetailEntity.ParID = payData.ATypeID.Substring(0, Math.Max(0, payData.ATypeID.Length - 5));
                    aTypeDetailEntity.Comment = payData.Comment;
                    multAType.Add(aTypeDetailEntity);
                }
                saleBill.MultAType = multAType;
                // A draft is only saved. A non-draft goes through Pass, and both paths share the
                // checks that follow.
                if (model.Draft)
                {
                    billResultOutput = saleBillAppService.Save(saleBill);
                }
                else
                {
                    billResultOutput = saleBillAppService.Pass(saleBill);
                }
                // Errors end the flow before any retry or approval, and the failed result is
                // returned as it is.
                if (billResultOutput.Errors != null && billResultOutput.Errors.Count > 0)
                {
                    return billResultOutput;
                }
                // When the only complaint is a confirmation about stock going negative, the bill
                // is sent once more with CheckIndex set to the SkipOrder the service returned. The
                // second result is not retried, and any other confirmation falls through without
                // approval.
                if (billResultOutput.Result.Type == MsgType.WithBillConfirm && billResultOutput.Result.Message.Contains("会造成库存数量为负"))
                {
                    saleBill.CheckIndex = billResultOutput.Result.SkipOrder;
                    if (model.Draft)
                    {
                        billResultOutput = saleBillAppService.Save(saleBill);
                    }
                    else
                    {
                        billResultOutput = saleBillAppService.Pass(saleBill);
                    }
                }
                // Approval needs the ID the save assigned. On a new bill the input still holds -1
                // here, so this assignment must come before Auditing.
                if (billResultOutput.Result.Type == MsgType.Success)
                {
                    saleBill.BillNumberId = billResultOutput.Result.BillNumberid;
                    billResultOutput = saleBillAppService.Auditing(saleBill);
                }
                // The logged and returned result is whichever step ran last: the save or pass, the
                // retry, or the approval.
                Logger.Info("提交销售单返回json1：" + JsonConvert.SerializeObject(billResultOutput));
                return billResultOutput;
            }
            else
            {
                // A reversal sends only BillAuditRedWordParam to the service, and none of the head
                // or body mapping above is built.
                return saleBillAppService.RedWord(model.BillAuditRedWordParam, false);
            }
        }
    }
}
