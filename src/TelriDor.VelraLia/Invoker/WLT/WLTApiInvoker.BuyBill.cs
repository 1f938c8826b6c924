/*
 * Converts a submitted purchase bill request, whose header, rows and payment lines arrive mostly
 * as strings, into a BuyBillInput and pushes it through the bill application service. Red-word
 * requests skip the conversion and go straight to the service's RedWord call. Other requests are
 * saved as drafts or passed; if the service asks for confirmation with a negative-stock message,
 * the same input is submitted once more. A plain success then triggers auditing with the bill
 * number the service returned. The resolved service is bound to the bill type, which is also
 * stored on the invoker's BillType property for the rest of the partial class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto.Enum;

namespace TelriDor.VelraLia.Invoker.WLT
{
    public partial class WLTApiInvoker
    {
        /// <summary>
        /// Most string fields go through int.Parse, decimal.Parse or Convert, so a malformed or
        /// missing required value throws a FormatException or similar instead of coming back as an
        /// error in the result.
        /// </summary>
        public BillResultOutput BuyBill(SubmitBillReqData model)
        {
            BillResultOutput result = new BillResultOutput(new BillHandleResult());
            // Only the exact string "1" marks an opening bill; any other value, including null,
            // leaves it false.
            var IsIniBool = false;
            if (model.IsIni == "1")
                IsIniBool = true;
            BillType billType = (BillType)model.BillType;
            // The bill type is stored on the invoker as well, so other members of this partial
            // class see the type of the bill being submitted.
            BillType = billType;
            IBuyBillAppService appService = Manger.Resolve<IBuyBillAppService>();
            // Binding must happen before any Save, Pass, Auditing or RedWord call so the service
            // acts for this bill type.
            appService.Bind(BillType);
            if (!model.IsRedWord)
            {
                // A blank SID falls back to 2; the same value is later used for the period lookup
                // and for every detail row.
                var SID = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);
                var IfMulAccount = false;
                var AID = 0;
                // The account fields depend on the number of payment lines: none or null gives AID
                // 0 and no multi-account flag, one line gives that line's AID, and two or more
                // give AID -9999 with IfMulAccount set, leaving the accounts themselves to
                // MultAType.
                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    if (model.BillPayDataList.Count.Equals(1))
                    {
                        AID = Convert.ToInt32(model.BillPayDataList[0].AID);
                    }
                    else
                    {
                        AID = -9999;
                        IfMulAccount = true;
                    }
                }
                // Both an empty value and the literal text "NULL" are normalised to "0".
                if (string.IsNullOrEmpty(model.BillHeadData.SourceBillType) || model.BillHeadData.SourceBillType == "NULL")
                {
                    model.BillHeadData.SourceBillType = "0";
                }
                // Defaulting to "0" keeps the later Enum.Parse of PriceType from failing on an
                // empty string.
                if (string.IsNullOrEmpty(model.BillHeadData.PriceType))
                {
                    model.BillHeadData.PriceType = "0";
                }

                // Unlike the IsNullOrEmpty checks around it, this test also replaces a value made
                // only of spaces.
                if (model.BillHeadData.FeePayType.IsNullOrWhiteSpace())
                {
                    model.BillHeadData.FeePayType = "1";
                }
                // Edit mode ("1") reuses EditBillNumberID as the bill number; otherwise -1 signals
                // a new bill. Blank optional IDs become 0, while KIDIn, UserID and the header
                // money fields are parsed without a blank check.
                BuyBillInput input = new BuyBillInput
                {
                    BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    ModifyAuditBill = 0,
                    BillCode = model.BillHeadData.BillCode,
                    EID = string.IsNullOrEmpty(model.BillHeadData.EID) ? 0 : int.Parse(model.BillHeadData.EID),
                    EFullName = model.BillHeadData.ETypeName,
                    IsIni = IsIniBool,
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
                    NServiceDiscountMoney = 0,
                    ServiceDiscountMoney = 0,
                    CheckIndex = -1,
                    CreateDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),
                    PrePriceNum = (int)Enum.Parse(typeof(BuyPriceTypeEnum), model.BillHeadData.PriceType),
                    AlertDay = int.Parse(GetAlertDayAP(model.ZTDBName, model.BillHeadData.AppBillID)),
                    IfMulAccount = IfMulAccount,
                    Draft = model.Draft,
                    BID = string.IsNullOrEmpty(model.BillHeadData.BID) ? 0 : int.Parse(model.BillHeadData.BID),
                    BFullName = model.BillHeadData.BTypeName,
                    DealBID = string.IsNullOrEmpty(model.BillHeadData.DealBID) ? 0 : int.Parse(model.BillHeadData.DealBID),
                    DealBName = model.BillHeadData.DealBTypeName,
                    ARAPACID = 0,
                    TotalQty = Convert.ToDecimal(model.BillHeadData.BillQty),
                    CID = Convert.ToInt32(model.BillHeadData.CID),
                    CFullName = model.BillHeadData.CurrencyName,
                    Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                    Discount = Convert.ToDecimal(model.BillHeadData.Discount),
                    Tax = Convert.ToDecimal(model.BillHeadData.TaxRate),
                    AID = AID,
                    NTaxMoney = Convert.ToDecimal(model.BillHeadData.NTaxMoney),
                    TaxMoney = Convert.ToDecimal(model.BillHeadData.TaxMoney),
                    NDiscountMoney = string.IsNullOrEmpty(model.BillHeadData.NDiscountMoney) ? 0 : decimal.Parse(model.BillHeadData.NDiscountMoney),
                    DiscountMoney = string.IsNullOrEmpty(model.BillHeadData.DiscountMoney) ? 0 : decimal.Parse(model.BillHeadData.DiscountMoney),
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
                    Comment = model.BillHeadData.Comment
                };
                // The period is looked up from the database name and the SID chosen above, so it
                // follows the same fallback of 2.
                input.Period = GetPeriod(model.ZTDBName, SID);
                // User-defined header fields are resolved by the app bill ID and bill type before
                // the rows are built.
                input.UserDefineIndex = BillHeadUserDefine(model.ZTDBName, model.BillHeadData.AppBillID, model.BillType);
                List<BuyBillInputDetail> details = new List<BuyBillInputDetail>();
                List<FeeAccountEntity> feeAccount = new List<FeeAccountEntity>();
                List<FeeDetailEntity> feeDetails = new List<FeeDetailEntity>();
                // One instance is reused across rows; it is replaced by each lookup, which may
                // return null.
                StockCargoModel stock = new StockCargoModel();
                // Zero-based position of the row in the request, kept separately from ShowOrder,
                // which comes from the row's own RowNum.
                int i = 0;
                foreach (var body in model.BillBodyData)
                {
                    // A row with no cargo, or cargo "0", takes the cargo of its warehouse; if the
                    // lookup returns null the row keeps its value and CargoID below becomes 0 for
                    // an empty string or parses "0".
                    if (string.IsNullOrEmpty(body.CargoIDIn) || body.CargoIDIn == "0")
                    {
                        stock = GetStockCargoInfo(model.ZTDBName, body.KIDIn);
                        if (stock != null)
                        {
                            body.CargoIDIn = stock.CargoID;
                            body.CargoNameIn = stock.CargoFullName;
                        }
                    }
                    bool gift = false;
                    // Only "1" marks the row as a gift.
                    if (body.GiftType == "1")
                        gift = true;
                    // Prices are stored both per entry unit (M fields, taken as given) and per
                    // base unit (divided by UnitRate): with UnitPrice 24 and UnitRate 12, MPrice
                    // is 24 and Price is 2. A UnitRate of "0" throws DivideByZeroException.
                    // FloatQty is read only when SideUID is present, and IsBaseUnitID compares the
                    // MUID and UID strings. TotalFee sums the row's shared fees, for example "3.5"
                    // and "1.5" give 5.
                    BuyBillInputDetail item = new BuyBillInputDetail
                    {
                        ID = model.BillHeadData.IfEditBill == "1" ? int.Parse(body.EditDetailID) : -1,
                        BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = i,
                        KID = Convert.ToInt32(body.KIDIn),
                        KFullName = body.KTypeNameIn,
                        CargoID = string.IsNullOrEmpty(body.CargoIDIn) ? 0 : int.Parse(body.CargoIDIn),
                        CargoFullName = body.CargoNameIn,
                        PID = int.Parse(body.PID),
                        FullName = body.PTypeName,
                        UserCode = body.PTypeCode,
                        IsService = body.IsService == "1" ? true : false,
                        CostingMethod = int.Parse(body.CostingMethod),
                        OrderBillType = body.OrderBillType.IsNullOrWhiteSpace()
                        ? -1 : (int)Enum.Parse(typeof(BillTypeToId), body.OrderBillType),
                        OrderBillNumberID = string.IsNullOrEmpty(body.OrderBillNumberID) ? -1 : int.Parse(body.OrderBillNumberID),
                        OrderBillID = string.IsNullOrEmpty(body.OrderDetailID) ? -1 : int.Parse(body.OrderDetailID),
                        FromBillType = body.SourceBillType.IsNullOrWhiteSpace()
                        ? -1 : (int)Enum.Parse(typeof(BillTypeToId), body.SourceBillType),
                        FromBillNumberID = string.IsNullOrEmpty(body.SourceBillNumberID) ? -1 : int.Parse(body.SourceBillNumberID),
                        FromBillID = string.IsNullOrEmpty(body.SourceDetailID) ? -1 : int.Parse(body.SourceDetailID),
                        PriceSource = body.PriceSource,
                        IsGift = gift,
                        Qty = decimal.Parse(body.BaseQty),
                        MQty = decimal.Parse(body.UnitQty),
                        Price = decimal.Parse(body.UnitPrice) / decimal.Parse(body.UnitRate),
                        NPrice = decimal.Parse(body.NUnitPrice) / decimal.Parse(body.UnitRate),
                        MPrice = decimal.Parse(body.UnitPrice),
                        NMPrice = decimal.Parse(body.NUnitPrice),
                        Tax = decimal.Parse(body.TaxRate),
                        TaxPrice = decimal.Parse(body.TaxPrice) / decimal.Parse(body.UnitRate),
                        NTaxPrice = decimal.Parse(body.NTaxPrice) / decimal.Parse(body.UnitRate),
                        MTaxPrice = decimal.Parse(body.TaxPrice),
                        NMTaxPrice = decimal.Parse(body.NTaxPrice),
                        TaxMoney = decimal.Parse(body.TaxMoney),
                        NTaxMoney = decimal.Parse(body.NTaxMoney),
                        Total = decimal.Parse(body.Total),
                        NTotal = decimal.Parse(body.NTotal),
                        TaxTotal = decimal.Parse(body.TaxTotal),
                        NTaxTotal = decimal.Parse(body.NTaxTotal),
                        Discount = decimal.Parse(body.Discount),
                        DiscountPrice = decimal.Parse(body.DiscountPrice) / decimal.Parse(body.UnitRate),
                        NDiscountPrice = decimal.Parse(body.NDiscountPrice) / decimal.Parse(body.UnitRate),
                        MDiscountPrice = decimal.Parse(body.DiscountPrice),
                        NMDiscountPrice = decimal.Parse(body.NDiscountPrice),
                        DiscountTotal = decimal.Parse(body.DiscountTotal),
                        NDiscountTotal = decimal.Parse(body.NDiscountTotal),
                        UID = int.Parse(body.UID),
                        MUID = int.Parse(body.MUID),
                        MUnitRate = decimal.Parse(body.UnitRate),
                        MUnitMsg = "",
                        GoodsNumber = body.GoodsNumber,
                        GoodsCostOrder = string.IsNullOrEmpty(body.GoodsCostOrder) ? 0 : int.Parse(body.GoodsCostOrder),
                        GoodsCostPrice = string.IsNullOrEmpty(body.GoodsCostPrice) ? 0 : decimal.Parse(body.GoodsCostPrice),
                        ProduceDate = body.ProduceDate,
                        ValidDate = body.ValidDate,
                        FloatUID = string.IsNullOrEmpty(body.SideUID) ? -1 : int.Parse(body.SideUID),
                        FloatUnit = body.SideUnitName == null ? "" : body.SideUnitName,
                        FloatUnitRate = string.IsNullOrEmpty(body.SideUnitRate) ? 0 : decimal.Parse(body.SideUnitRate),
                        FloatUnitMsg = "",
                        FloatQty = string.IsNullOrEmpty(body.SideUID) ? 0 : decimal.Parse(body.SideUnitQty),
                        Serial = body.Serial,
                        Remarks1 = "",
                        Remarks2 = "",
                        Remarks = body.Comment,
                        BackQty = 0,
                        RedWord = 0,
                        IsIni = IsIniBool,
                        IsBaseUnitID = body.MUID == body.UID ? true : false,
                        ShowOrder = int.Parse(body.RowNum),
                        SID = SID,
                        TotalFee = body.BodyShareFeeList.Count > 0 ? body.BodyShareFeeList.Sum(x => decimal.Parse(x.FeeTotal)) : 0,
                        NTotalFee = body.BodyShareFeeList.Count > 0 ? body.BodyShareFeeList.Sum(x => decimal.Parse(x.NFeeTotal)) : 0,
                    };
                    // When the header names a source bill other than "-1", the order and source
                    // fields of every row are overwritten so both point at the header's source
                    // bill type and the row's source bill and detail IDs, replacing whatever
                    // OrderBillType and OrderBillID were parsed above.
                    if (model.BillHeadData.SourceBillNumberID.IsNotNullOrWhiteSpace() && model.BillHeadData.SourceBillNumberID != "-1")
                    {
                        item.OrderBillType = model.SourceBillType;
                        item.OrderBillNumberID = string.IsNullOrEmpty(body.SourceBillNumberID) ? -1 : int.Parse(body.SourceBillNumberID);
                        item.OrderBillID = string.IsNullOrEmpty(body.SourceDetailID) ? -1 : int.Parse(body.SourceDetailID);
                        item.FromBillNumberID = string.IsNullOrEmpty(body.SourceBillNumberID) ? -1 : int.Parse(body.SourceBillNumberID);
                        item.FromBillType = model.SourceBillType;
                        item.FromBillID = string.IsNullOrEmpty(body.SourceDetailID) ? -1 : int.Parse(body.SourceDetailID);
                    }
                    details.Add(item);
                    i++;
                }
                // Fee accounts, fee details and user-defined details are sent as empty lists; only
                // the rows and payment lines carry data.
                input.Details = details;
                input.FeeAccount = feeAccount;
                input.FeeDetails = feeDetails;
                input.UserDefineDetail = new List<UserDefineBillDetailDto>();
                List<ATypeDetailEntity> multaccount = new List<ATypeDetailEntity>();
                // Each payment line becomes one account entry, whatever the count, so a single
                // line still appears here as well as in the header AID.
                if (model.BillPayDataList != null)
                {
                    foreach (var pay in model.BillPayDataList)
                    {
                        // Total and TotalInMoney both take pay.Total. ParID drops the last five
                        // characters of ATypeID, so "0000100002" gives "00001", and an ID of five
                        // characters or fewer gives an empty string through Math.Max.
                        multaccount.Add(new ATypeDetailEntity
                        {
                            AID = Convert.ToInt32(pay.AID),
                            ATypeID = pay.ATypeID,
                            AFullName = pay.ATypeName,
                            BillType = model.BillType,
                            VipId = string.IsNullOrEmpty(pay.VipID) ? -1 : int.Parse(pay.VipID),
                            VipCardCode = pay.VipCardCode,
                            VipTotal = 0,
                            PayType = 0,
                            Total = Convert.ToDecimal(pay.Total),
                            TotalInMoney = Convert.ToDecimal(pay.Total),
                            NTotalInMoney = Convert.ToDecimal(pay.NTotal),
                            ParID = pay.ATypeID.Substring(0, Math.Max(0, pay.ATypeID.Length - 5)),
                            Comment = pay.Comment,
                        });
                    }
                }
                input.MultAType = multaccount;
                input.ImportType = 1000;
                // Any bill number of zero or less, such as an edit bill whose EditBillNumberID
                // parsed to 0, is treated as a new bill with -1.
                if (input.BillNumberId <= 0)
                {
                    input.BillNumberId = -1;
                }
                // Drafts are only saved, while non-drafts are passed; both outcomes go through the
                // same checks below.
                if (model.Draft)
                {
                    result = appService.Save(input);
                }
                else
                {
                    result = appService.Pass(input);
                }
                // Service errors end the call at once, before any retry, logging or auditing.
                if (result.Errors != null && result.Errors.Count > 0)
                {
                    return result;
                }
                // A confirmation result is resubmitted only when its message contains the
                // negative-stock text; other confirmation messages fall through and are returned
                // unchanged. The second call's result replaces the first, and there is no further
                // retry.
                if (result.Result.Type == MsgType.WithBillConfirm && result.Result.Message.Contains("会造成库存数量为负"))
                {
                    // CheckIndex is set to -1 before the second submission through the same Save
                    // or Pass path chosen by the draft flag.
                    input.CheckIndex = -1;
                    if (model.Draft)
                    {
                        result = appService.Save(input);
                    }
                    else
                    {
                        result = appService.Pass(input);
                    }
                }
                // The whole result is serialised to JSON for the log, after any retry, so only the
                // final Save or Pass outcome appears.
                Logger.Info("提交进货单返回json：" + Newtonsoft.Json.JsonConvert.SerializeObject(result));
                // On a plain OK, the service's bill number is copied into the input before
                // auditing, because a new bill still holds -1 here; the audit result is what the
                // caller receives.
                if (result.Result.Type == MsgType.WithOk)
                {
                    input.BillNumberId = result.Result.BillNumberid;
                    result = appService.Auditing(input);
                    return result;
                }
                // Any result that is neither an error nor OK, such as an unanswered confirmation,
                // is returned without auditing.
                return result;
            }
            else
            {
                // Red-word requests skip all header, row and payment parsing and go to the service
                // with BillAuditRedWordParam and false.
                return appService.RedWord(model.BillAuditRedWordParam, false);
            }
        }
    }


}
