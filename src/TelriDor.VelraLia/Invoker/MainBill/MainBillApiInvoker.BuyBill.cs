/*
 * Turns a submitted purchase bill request, whose values arrive mostly as strings, into a
 * BuyBillInput and sends it through the purchase bill application service. For a normal submission
 * it fills head defaults, builds one detail per body row, collects the shared fee rows, fee
 * accounts and payment accounts, then calls Save for a draft or Pass otherwise. A negative-stock
 * confirmation prompt leads to one resubmission, and a successful save or pass is followed by
 * Auditing with the returned bill number. A red-word request skips all of this and goes to the
 * service's RedWord call. The service is bound to the bill type first, and that one instance
 * handles every later call.
 */
using Galbenia;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.Web.Core.Billings;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.VelraLia.Invoker;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules; 
using TelriDor.Web.Core.NumericCalculator;

namespace TelriDor.VelraLia.Invoker.MainBill
{
    public partial class MainBillApiInvoker : BasicInvoker, IBasicInvoker
    { 
         
        /// <summary>
        /// 单据类型
        /// </summary>
      
        /// <summary>
        /// 采购开单
        /// </summary>
        /// <returns></returns>
        public BillResultOutput BuyBill(SubmitBillReqData model)
        {
            // This starting value is replaced by whichever service call runs, so it is returned
            // only if none of them assign it.
            BillResultOutput result = new BillResultOutput(new BillHandleResult());
            bool IsIni = false;
            // Only the exact string "1" marks an opening-balance bill. Any other value, including
            // null or "true", leaves IsIni false, and the flag is copied to the head and to every
            // detail row.
            if (model.IsIni == "1")
            {
                IsIni = true;
            }
            // The numeric bill type from the request is cast without a range check, stored on the
            // invoker, and later written to the head, each fee detail and each fee multi-account
            // entry.
            BillType billType = (BillType)model.BillType;
            this.BillType = billType;

            // The resolved service is bound to the bill type before use. Every Save, Pass,
            // Auditing and RedWord call below goes through this same bound instance.
            IBuyBillAppService _app = Manger.Resolve<IBuyBillAppService>();
            _app.Bind(BillType);

            // Only a request that is not red-word builds a new input. Red-word requests go
            // straight to RedWord with the audit parameters from the request.
            if ( !model.IsRedWord)
            {
                // A missing SID defaults to 2. The same value is used for the head, for every
                // detail row, and for the period lookup.
                int SID = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);
                // Both an empty value and the literal text "NULL" are normalised to "0", so later
                // code sees a numeric string.
                if (string.IsNullOrEmpty(model.BillHeadData.SourceBillType) || model.BillHeadData.SourceBillType == "NULL")
                {
                    model.BillHeadData.SourceBillType = "0";
                }
                // PriceType defaults to "0" because it is later passed to Enum.Parse, which would
                // throw on an empty string.
                if (string.IsNullOrEmpty(model.BillHeadData.PriceType))
                {
                    model.BillHeadData.PriceType = "0";
                }
                //默认运杂费结算方式 1 现金 2银行 3支票 20/4000 无账户
                if (model.BillHeadData.FeePayType.IsNullOrWhiteSpace())
                {
                    model.BillHeadData.FeePayType = "1";
                }
                // AID stays 0 when there are no payment rows. It takes the single row's AID when
                // there is exactly one, and becomes -9999 with the multi-account flag set when
                // there are two or more.
                int AID = 0;
                bool isMulAccount1 = false;
                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    var Count1 = model.BillPayDataList.Count;
                    // For example, three payment rows give AID -9999 and IfMulAccount true. The
                    // individual accounts are then carried only in MultAType, built further down.
                    switch (Count1)
                    {
                        case 1:
                            AID = Convert.ToInt32(model.BillPayDataList[0].AID);
                            break;
                        default:
                            AID = -9999;
                            isMulAccount1 = true;
                            break;

                    }
                }
                // Optional header IDs that are empty default to 0, and source and edit IDs default
                // to -1. An edit only reuses EditBillNumberID when IfEditBill is "1". CreateDate
                // is formatted to milliseconds and parsed back, which drops any ticks finer than a
                // millisecond. PrePriceNum accepts either a member name or a numeric string of
                // BuyPriceTypeEnum.
                BuyBillInput dto = new BuyBillInput()
                {
                    BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    ModifyAuditBill = 0,
                    BillCode = model.BillHeadData.BillCode,
                    EID = string.IsNullOrEmpty(model.BillHeadData.EID) ? 0 : int.Parse(model.BillHeadData.EID),
                    EFullName = model.BillHeadData.ETypeName,
                    IsIni = IsIni,
                    BillType = billType,
                    SID = SID,
                    FromBillNumberID = string.IsNullOrEmpty(model.BillHeadData.SourceBillNumberID) ? -1 : int.Parse(model.BillHeadData.SourceBillNumberID),
                    FromBillType = model.SourceBillType,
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
                    CarrierUnitID = 0,
                    CheckIndex = -1,
                    CreateDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),
                    PrePriceNum = (int)(Enum.Parse(typeof(BuyPriceTypeEnum), model.BillHeadData.PriceType)),
                    AlertDay = 9999,
                    IfMulAccount = isMulAccount1,
                    Draft = model.Draft,
                    BID = string.IsNullOrEmpty(model.BillHeadData.BID) ? 0 : int.Parse(model.BillHeadData.BID),
                    BFullName = model.BillHeadData.BTypeName,
                    DealBID = string.IsNullOrEmpty(model.BillHeadData.DealBID) ? 0 : int.Parse(model.BillHeadData.DealBID),
                    DealBName = model.BillHeadData.DealBTypeName,
                    ARAPACID = 0,
                    TotalQty = Convert.ToDecimal(model.BillHeadData.BillQty),

                    CID = Convert.ToInt32(model.BillHeadData.CID),
                    CFullName = model.BillHeadData.CurrencyName ,
                    Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                    Discount = Convert.ToDecimal(model.BillHeadData.Discount),
                    NServiceDiscountMoney = 0.00M,
                    ServiceDiscountMoney = 0.00M,

                    Tax = Convert.ToDecimal(model.BillHeadData.TaxRate),
                    AID = AID,
                    NTaxMoney = Convert.ToDecimal(model.BillHeadData.NTaxMoney),
                    TaxMoney = Convert.ToDecimal(model.BillHeadData.TaxMoney),
                    NDiscountMoney = string.IsNullOrEmpty(model.BillHeadData.NDiscountMoney) ? 0.00M : decimal.Parse(model.BillHeadData.NDiscountMoney),
                    DiscountMoney = string.IsNullOrEmpty(model.BillHeadData.DiscountMoney) ? 0.00M : decimal.Parse(model.BillHeadData.DiscountMoney),
                    PreferenceMoney = Convert.ToDecimal(model.BillHeadData.PreferenceTotal),
                    NPreferenceMoney = Convert.ToDecimal(model.BillHeadData.NPreferenceTotal),
                    TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTaxTotal),
                    NTotalMoney = Convert.ToDecimal(model.BillHeadData.NBillTaxTotal),
                    TotalInMoney = Convert.ToDecimal(model.BillHeadData.PayTotal),
                    NTotalInMoney = Convert.ToDecimal(model.BillHeadData.NPayTotal),
                    TotalFee = Convert.ToDecimal(model.BillHeadData.FeeTotal),
                    NTotalFee = Convert.ToDecimal(model.BillHeadData.NFeeTotal),
                    FeeTotalInMoney = Convert.ToDecimal(model.BillHeadData.FeePayTotal),
                    NFeeTotalInMoney = Convert.ToDecimal(model.BillHeadData.NFeePayTotal),
                    FileIDList = "",
                    Explain = model.BillHeadData.Explain,
                    Comment = model.BillHeadData.Comment,
                    Period = GetPeriod(model.ZTDBName, SID)
                };
                // Details and fee details are filled by the row loop. Fee accounts are filled by
                // the fee loop after it.
                var detailList = new List<BuyBillInputDetail>();
                var feeAccList = new List<FeeAccountEntity>();
                var feeDetails = new List<FeeDetailEntity>();
                // This holder is overwritten by each lookup and is used only to fill in a row's
                // empty cargo location.
                var stockCargoinfo = new StockCargoModel();
                // isGift is reset for each row, so IsGift is true only on rows whose GiftType is
                // "1".
                bool isGift = false;//赠送
                for (int i = 0; i < model.BillBodyData.Count; i++)
                {
                    BillBodyDataItem row = model.BillBodyData[i];
                    #region 货位
                    // A row with no cargo location, or with "0", gets the location returned for
                    // its inbound warehouse. The row object itself is changed, so the detail built
                    // below reads the filled-in ID and name.
                    if (string.IsNullOrEmpty(row.CargoIDIn) || row.CargoIDIn == "0")
                    {
                        stockCargoinfo = GetStockCargoInfo(model.ZTDBName, (row.KIDIn));
                        if (stockCargoinfo != null)
                        {
                            row.CargoIDIn = stockCargoinfo.CargoID;
                            row.CargoNameIn = stockCargoinfo.CargoFullName;
                        }
                    }
                    #endregion
                    #region 序列号
                    BuyBillInputDetail m;

                    string Serial = "";
                    // Serials are joined with "я" before each one and after the last. For example,
                    // A1 and B2 become "яA1яB2я". A row without serials keeps an empty string.
                    if (row.BodySerialList != null && row.BodySerialList.Count > 0)
                    {
                        Serial = "я";
                        var SerialList = row.BodySerialList;

                        foreach (var serialItem in SerialList)
                        {
                            Serial += serialItem.Serial.ToString().Trim() + "я";
                        }
                    }
                    #endregion
                    isGift = false;
                    if (row.GiftType == "1")
                    {
                        isGift = true;
                    }
                    // Prices without the M prefix are per base unit and are found by dividing the
                    // entered unit price by UnitRate. The M-prefixed fields keep the entered unit
                    // values. For example, UnitPrice 120 with UnitRate 12 gives Price 10 and
                    // MPrice 120. TotalFee is the sum of the row's shared fees, so shares of 5 and
                    // 3 give 8. IsBaseUnitID compares the two unit ID strings.
                    m = new BuyBillInputDetail()
                    {
                        ID = string.IsNullOrEmpty(row.EditDetailID) ? -1 : int.Parse(row.EditDetailID),
                        BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = i,
                        KID = Convert.ToInt32(row.KIDIn),
                        KFullName = row.KTypeNameIn,
                        CargoID = string.IsNullOrEmpty(row.CargoIDIn) ? 0 : int.Parse(row.CargoIDIn),
                        CargoFullName = row.CargoNameIn,
                        PID = int.Parse(row.PID),
                        FullName = row.PTypeName,
                        UserCode = row.PTypeCode,
                        IsService = false,
                        CostingMethod = int.Parse(row.CostingMethod),
                        OrderBillType = StringExtensions.IsNullOrWhiteSpace(row.OrderBillType) ? -1 : Convert.ToInt32(((BillTypeToId)Enum.Parse(typeof(BillTypeToId), row.OrderBillType))),
                        OrderBillNumberID = string.IsNullOrEmpty(row.OrderBillNumberID) ? -1 : int.Parse(row.OrderBillNumberID),
                        OrderBillID = string.IsNullOrEmpty(row.OrderDetailID) ? -1 : int.Parse(row.OrderDetailID),
                        PriceSource = row.PriceSource,

                        IsGift = isGift,
                        Qty = decimal.Parse(row.BaseQty),
                        MQty = decimal.Parse(row.UnitQty),
                        Price = decimal.Parse(row.UnitPrice) / decimal.Parse(row.UnitRate),
                        NPrice = decimal.Parse(row.NUnitPrice) / decimal.Parse(row.UnitRate),
                        MPrice = decimal.Parse(row.UnitPrice),
                        NMPrice = decimal.Parse(row.NUnitPrice),
                        Tax = decimal.Parse(row.TaxRate),
                        TaxPrice = decimal.Parse(row.TaxPrice) / decimal.Parse(row.UnitRate),
                        NTaxPrice = decimal.Parse(row.NTaxPrice) / decimal.Parse(row.UnitRate),
                        MTaxPrice = decimal.Parse(row.TaxPrice),
                        NMTaxPrice = decimal.Parse(row.NTaxPrice),
                        TaxMoney = decimal.Parse(row.TaxMoney),
                        NTaxMoney = decimal.Parse(row.NTaxMoney),
                        Total = decimal.Parse(row.Total),
                        NTotal = decimal.Parse(row.NTotal),
                        TaxTotal = decimal.Parse(row.TaxTotal),
                        NTaxTotal = decimal.Parse(row.NTaxTotal),
                        Discount = decimal.Parse(row.Discount),
                        DiscountPrice = decimal.Parse(row.DiscountPrice) / decimal.Parse(row.UnitRate),
                        NDiscountPrice = decimal.Parse(row.NDiscountPrice) / decimal.Parse(row.UnitRate),
                        MDiscountPrice = decimal.Parse(row.DiscountPrice),
                        NMDiscountPrice = decimal.Parse(row.NDiscountPrice),
                        DiscountTotal = decimal.Parse(row.DiscountTotal),
                        NDiscountTotal = decimal.Parse(row.NDiscountTotal),
                        UID = int.Parse(row.UID),
                        MUID = int.Parse(row.MUID),
                        MUnitRate = decimal.Parse(row.UnitRate),
                        MUnitMsg = "",
                        GoodsNumber = row.GoodsNumber,
                        GoodsCostOrder = string.IsNullOrEmpty(row.GoodsCostOrder) ? 0 : int.Parse(row.GoodsCostOrder),
                        GoodsCostPrice = string.IsNullOrEmpty(row.GoodsCostPrice) ? 0.00M : decimal.Parse(row.GoodsCostPrice),
                        ProduceDate = row.ProduceDate,
                        ValidDate = row.ValidDate,
                        FloatUID = string.IsNullOrEmpty(row.SideUID) ? -1 : int.Parse(row.SideUID),
                        FloatUnit = row.SideUnitName ?? "",
                        FloatUnitRate = string.IsNullOrEmpty(row.SideUnitRate) ? 0 : decimal.Parse(row.SideUnitRate),
                        FloatUnitMsg = "",
                        FloatQty = string.IsNullOrEmpty(row.SideUID) ? 0 : decimal.Parse(row.SideUnitQty),
                        Serial = Serial,
                        Remarks1 = "",
                        Remarks2 = "",
                        Remarks = row.Comment,
                        BackQty = 0,
                        RedWord = 0,
                        IsIni = IsIni,
                        IsBaseUnitID = row.MUID == row.UID ? true : false,
                        ShowOrder = int.Parse(row.RowNum),
                        SID = SID,
                        TotalFee = row.BodyShareFeeList.Count > 0 ? row.BodyShareFeeList.Sum(x => decimal.Parse(x.FeeTotal)) : 0,
                        NTotalFee = row.BodyShareFeeList.Count > 0 ? row.BodyShareFeeList.Sum(x => decimal.Parse(x.NFeeTotal)) : 0,
                    };
                    // When the head names a source bill, each row's order and origin fields are
                    // replaced by the row's source bill and detail IDs, with the request's
                    // SourceBillType. This overrides the values taken from the row's order fields
                    // above.
                    if (StringExtensions.IsNotNullOrWhiteSpace(model.BillHeadData.SourceBillNumberID)
                        && model.BillHeadData.SourceBillNumberID != "-1")
                    {
                        m.OrderBillType = model.SourceBillType;
                        m.OrderBillNumberID = string.IsNullOrEmpty(row.SourceBillNumberID) ? -1 : int.Parse(row.SourceBillNumberID);
                        m.OrderBillID = string.IsNullOrEmpty(row.SourceDetailID) ? -1 : int.Parse(row.SourceDetailID);
                        m.FromBillNumberID = string.IsNullOrEmpty(row.SourceBillNumberID) ? -1 : int.Parse(row.SourceBillNumberID);
                        m.FromBillType = model.SourceBillType;
                        m.FromBillID = string.IsNullOrEmpty(row.SourceDetailID) ? -1 : int.Parse(row.SourceDetailID);
                    }
                    detailList.Add(m);
                    // Each shared fee becomes a fee detail tagged with the same __RowIndex as the
                    // detail row just added, which ties the fee to its row. ForEach runs at once,
                    // so i still holds this row's index.
                    if (row.BodyShareFeeList.Count > 0)
                    {
                        row.BodyShareFeeList.ForEach(x =>
                        {
                            var fm = new FeeDetailEntity()
                            {
                                BillType = (int)billType,
                                __RowIndex = i,
                                TotalFee = decimal.Parse(x.FeeTotal),
                                NTotalFee = decimal.Parse(x.NFeeTotal),
                            };
                            // FeeAID is set only when the share names a fee account. Otherwise it
                            // keeps the entity's own default.
                            if (StringExtensions.IsNotNullOrWhiteSpace(x.FeeAID))
                            {
                                fm.FeeAID = int.Parse(x.FeeAID);
                            }
                            feeDetails.Add(fm);
                        });
                    }

                }
                // UserDefineIndex and UserDefineDetail are given empty instances rather than left
                // unset, so the service receives no custom field values.
                dto.Details = detailList;
                dto.UserDefineIndex = new UserDefineBillIndexDto();
                // One fee account entry is built for each fee line in the request. Each payment
                // row under that fee line is also recorded as a multi-account detail.
                foreach (BillFeeData feeData in model.BillFeeDataList)
                {
                    var MulAccountDetails = new List<FeeMulAccountDetailEntity>();
                    // FeePayAID stays -1 when the fee line has no payment rows, and takes the
                    // first row's AID otherwise.
                    int feePayAID = -1;
                    if (feeData.FeePayDataList.Count > 0)
                    {
                        feeData.FeePayDataList.ForEach(x =>
                        {
                            MulAccountDetails.Add(new FeeMulAccountDetailEntity()
                            {
                                BillType = billType,
                                FeePayAID = long.Parse(x.AID),
                                TotalInMoney = decimal.Parse(x.PayTotal),
                                NTotalInMoney = decimal.Parse(x.NPayTotal)
                            });
                        });
                        feePayAID = int.Parse(feeData.FeePayDataList.FirstOrDefault().AID);
                    }

                    // Two or more payment rows mark the entry as multi-account with -9999 and a
                    // multi-account label. A FeePayType of "0" forces FeeAID to 0 and clears the
                    // name, so the fee line's own account ID is not parsed in that case.
                    feeAccList.Add(new FeeAccountEntity()
                    {
                        FeeAID = model.BillHeadData.FeePayType == "0" ? 0 : int.Parse(feeData.FeeAID),
                        FeePayAID = feeData.FeePayDataList.Count > 1 ? -9999 : feePayAID,
                        AFullName = feeData.FeePayDataList.Count > 1 ? "【多账户】" : "",
                        FeeBID = int.Parse(feeData.BID),
                        TotalFee = decimal.Parse(feeData.FeeTotal),
                        NTotalFee = decimal.Parse(feeData.NFeeTotal),
                        TotalInMoney = decimal.Parse(feeData.FeePayTotal),
                        NTotalInMoney = decimal.Parse(feeData.NFeePayTotal),
                        FullName = model.BillHeadData.FeePayType == "0" ? "" : "运杂费",
                        FeeMulAccountDetails = MulAccountDetails
                    });
                }
                dto.FeeAccount = feeAccList;
                dto.FeeDetails = feeDetails;
                dto.UserDefineDetail = new List<UserDefineBillDetailDto>();

                // Every payment row, including a single one, becomes an account detail here, so
                // MultAType always lists the actual accounts even when the head AID is -9999.
                List<ATypeDetailEntity> tmp = new List<ATypeDetailEntity>();
                //多账户
                if (model.BillPayDataList != null)
                {
                    foreach (BillPayDataList data in model.BillPayDataList)
                    {
                        // ParID drops the last five characters of ATypeID. For example,
                        // "0000100002" becomes "00001", and an ID of five characters or fewer
                        // becomes an empty string. Total and TotalInMoney both take the row's
                        // Total.
                        tmp.Add(new ATypeDetailEntity()
                        {
                            AID = Convert.ToInt32(data.AID),
                            ATypeID = data.ATypeID,
                            AFullName = data.ATypeName,
                            BillType = model.BillType,
                            VipId = string.IsNullOrEmpty(data.VipID) ? -1 : int.Parse(data.VipID),
                            VipCardCode = data.VipCardCode,
                            VipTotal = 0.00M,
                            PayType = 0,
                            Total = Convert.ToDecimal(data.Total),
                            TotalInMoney = Convert.ToDecimal(data.Total),
                            NTotalInMoney = Convert.ToDecimal(data.NTotal),
                            ParID = data.ATypeID.Substring(0, Math.Max(0, data.ATypeID.Length - 5)),
                            Comment = data.Comment
                        });
                    }
                }
                dto.MultAType = tmp;
                dto.ImportType = 1000;
                // An edit ID that parsed to 0 or below is normalised to -1, the same value a new
                // bill gets.
                if (dto.BillNumberId <= 0)
                    dto.BillNumberId = -1;
                // Draft requests are saved, and all others go through Pass. The same choice is
                // repeated for the resubmission below.
                if (model.Draft)
                {
                    result = _app.Save(dto);
                }
                else
                {
                    result = _app.Pass(dto);
                }
                // Any reported error ends the call with that result, so neither the retry nor the
                // audit runs.
                if (result.Errors != null && result.Errors.Count > 0)
                {
                    return result;
                }
                // A confirmation prompt whose message says the bill would make stock negative is
                // answered by submitting the same input again with CheckIndex -1. Any other
                // confirmation is returned to the caller unchanged.
                if (result.Result.Type == MsgType.WithBillConfirm && result.Result.Message.Contains("会造成库存数量为负"))
                {
                    dto.CheckIndex = -1;
                    if (model.Draft)
                    {
                        result = _app.Save(dto);
                    }
                    else
                    {
                        result = _app.Pass(dto);
                    }
                }
                // Only a Success result is audited. The bill number returned by Save or Pass is
                // copied onto the input first, so Auditing acts on the stored bill, and the audit
                // result replaces the earlier one.
                if (result.Result.Type == MsgType.Success)
                {
                    dto.BillNumberId = result.Result.BillNumberid;
                    result = _app.Auditing(dto);
                }
                return result;
            }
            return _app.RedWord(model.BillAuditRedWordParam);
        }
    }
}
