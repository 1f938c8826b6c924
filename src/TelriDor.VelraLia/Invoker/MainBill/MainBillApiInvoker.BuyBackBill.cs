/*
 * Builds a buy-back bill from a submitted request and hands it to the resolved
 * IBuyBackBillAppService. For a normal save, the request's head, body rows and pay rows are parsed
 * into one BuyBackBillInput with its detail and settlement-account lists. The input is then saved
 * as a draft or passed. If that succeeds without errors, the bill number it returns is copied back
 * and the bill is audited. A red-word request skips all of that and goes straight to the service's
 * RedWord call. The shared _BillResultOutput member holds each step's result, so the call order
 * decides what is returned.
 */
using System;
using System.Collections.Generic;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Buy.BuyBackBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyBackBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.VelraLia.Invoker.Basic;

namespace TelriDor.VelraLia.Invoker.MainBill
{
    /// <summary>
    /// 进货退货单接口类
    /// </summary>
    public partial class MainBillApiInvoker : BasicInvoker, IBasicInvoker
    {
        /// <summary>
        /// Returns the final service result; most parse or conversion failures on the request
        /// strings throw instead of producing an error result.
        /// </summary>
        public BillResultOutput BuyBackBill(SubmitBillReqData model)
        {
            // Only the exact string "1" marks an opening (initial) bill; null, "0" or any other
            // text leaves it false.
            bool IsIni = false;
            if (model.IsIni == "1")
            {
                IsIni = true;
            }
            // Casts the numeric bill type straight to the enum with no range check, and the result
            // is used only for the head DTO's BillType.
            var BillType = (BillType)model.BillType;
            // The service is resolved per call from the container, so no service state carries
            // over between requests.
            IBuyBackBillAppService buyBackBillAppService = Manger.Resolve<IBuyBackBillAppService>();
            // Binds with the invoker's own BillType member and a null second argument before any
            // Save, Pass, Audit or RedWord call.
            buyBackBillAppService.Bind(this.BillType, null);
            #region 界面保存
            // Anything that is not a red-word request counts as a screen save, including both
            // drafts and passed bills.
            if (!model.IsRedWord)
            {
                // A missing SID defaults to 2; a non-numeric SID throws here. This value also
                // feeds the period lookup and every detail row.
                int sid = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);

                // These two values set the head's AID and IfMulAccount from the number of pay
                // rows.
                bool WholesaleDiscountMode = false;
                int WholesaleDiscountAtype = 0;
                // With a null or empty pay list, AID stays 0 and the bill is not multi-account.
                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    // Exactly one pay row puts that row's account ID straight on the head, e.g.
                    // AID "15" gives AID 15.
                    if (model.BillPayDataList.Count.Equals(1))
                    {
                        WholesaleDiscountAtype = Convert.ToInt32(model.BillPayDataList[0].AID);
                    }
                    else
                    {
                        // Two or more pay rows set the head AID to the marker -9999 and flag the
                        // bill as multi-account; the rows themselves go into MultAType below.
                        WholesaleDiscountAtype = -9999;
                        WholesaleDiscountMode = true;
                    }
                }
                //表头数据
                BuyBackBillInput billUpdateDto = new BuyBackBillInput
                {
                    BillNumberID = model.BillHeadData.IfEditBill == "1" ? Int64.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    RedWord = "0",
                    Poster = 0,
                    Reviser = 0,
                    RedReason = "",
                    CarrierUnitID = 0,
                    SkipVirtualStock = model.SkipVirtualStock,
                    FromBillNumberID = string.IsNullOrEmpty(model.BillHeadData.SourceBillNumberID) ? -1 : int.Parse(model.BillHeadData.SourceBillNumberID),
                    FromBillType = model.SourceBillType,
                    NTaxMoney = Convert.ToDecimal(model.BillHeadData.NTaxMoney),
                    TaxMoney = Convert.ToDecimal(model.BillHeadData.TaxMoney),
                    NServiceDiscountMoney = default(decimal),
                    ServiceDiscountMoney = default(decimal),
                    NDiscountMoney = Convert.ToDecimal(model.BillHeadData.NDiscountMoney),
                    DiscountMoney = Convert.ToDecimal(model.BillHeadData.DiscountMoney),
                    CreateDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),
                    PrePriceNum = (int)(BuyPriceTypeEnum)Enum.Parse(typeof(BuyPriceTypeEnum), model.BillHeadData.PriceType),
                    AlertDay = 9999,
                    IfMulAccount = WholesaleDiscountMode,
                    Draft = model.Draft,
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
                    KOutID = Convert.ToInt32(model.BillHeadData.KIDOut),
                    KFullName = model.BillHeadData.KTypeNameIn,
                    EID = Convert.ToInt32(model.BillHeadData.EID),
                    EFullName = model.BillHeadData.ETypeName,
                    BillType = BillType,
                    IsIni = IsIni,
                    BillCode = model.BillHeadData.BillCode,
                    ARAPACID = 0,//结算账户ID
                    TotalQty = Convert.ToDecimal(model.BillHeadData.BillQty),
                    CID = Convert.ToInt32(model.BillHeadData.CID),
                    CFullName = model.BillHeadData.CurrencyName,
                    Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                    Discount = Convert.ToDecimal(model.BillHeadData.Discount),
                    Tax = Convert.ToDecimal(model.BillHeadData.TaxRate),
                    AID = WholesaleDiscountAtype,
                    PreferenceMoney = Convert.ToDecimal(model.BillHeadData.PreferenceTotal),
                    NPreferenceMoney = Convert.ToDecimal(model.BillHeadData.NPreferenceTotal),
                    TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTaxTotal),
                    NTotalMoney = Convert.ToDecimal(model.BillHeadData.NBillTaxTotal),
                    TotalInMoney = Convert.ToDecimal(model.BillHeadData.PayTotal),
                    NTotalInMoney = Convert.ToDecimal(model.BillHeadData.NPayTotal),
                    FileIDList = "",
                    Explain = model.BillHeadData.Explain,
                    Comment = model.BillHeadData.Comment
                };
                // The accounting period is looked up from the account-set database name and the
                // defaulted SID, so it must run after sid is set.
                billUpdateDto.Period = GetPeriod(model.ZTDBName, sid);//会计期
                //导入类型
                billUpdateDto.ImportType = 1000;

                // An edit bill number of zero or less is treated as a new bill; e.g.
                // EditBillNumberID "0" becomes -1.
                if (billUpdateDto.BillNumberID <= 0)
                {
                    billUpdateDto.BillNumberID = -1;
                }

                //商品明细数据
                List<BuyBackInputDetail> BuyBackInputDetails = new List<BuyBackInputDetail>();
                // This is created once and reassigned inside the loop, so it only carries data for
                // the row being processed.
                var stockCargo = new StockCargoModel();
                // This 0-based counter becomes __RowIndex. The display order comes separately from
                // RowNum.
                int RowIndex = 0;
                // BillBodyData is enumerated without a null check, so a request with no body list
                // throws here.
                foreach (var item in model.BillBodyData)
                {
                    string serial = "";
                    int SerialLength = 0;

                    // Only GiftType "1" marks a gift row; everything else, including null, is a
                    // normal row.
                    bool IsGift = false;
                    if (item.GiftType == "1")//赠品
                    {
                        IsGift = true;//是赠品
                    }

                    // A row with no outbound cargo ID, or cargo "0", is filled from the
                    // warehouse's stock cargo info before it is converted.
                    if (string.IsNullOrEmpty(item.CargoIDOut) || item.CargoIDOut == "0")
                    {
                        stockCargo = GetStockCargoInfo(model.ZTDBName, item.KIDOut);
                        // If the lookup returns null, the row keeps its empty or "0" cargo ID.
                        // That value then goes through Convert.ToInt32 below.
                        if (stockCargo != null)
                        {
                            item.CargoIDOut = stockCargo.CargoID;
                            item.CargoNameOut = stockCargo.CargoFullName;
                        }
                    }

                    // Serial numbers are joined into one delimited string that starts and ends
                    // with the delimiter; with no serials the string stays empty.
                    if (item.BodySerialList != null && item.BodySerialList.Count > 0)
                    {
                        serial = "я";
                        foreach (var itemSerial in item.BodySerialList)
                        {
                            // Each serial is trimmed before it is added; e.g. serials " A" and "B"
                            // give "яAяBя".
                            serial = serial + itemSerial.Serial.ToString().Trim() + "я";
                        }
                    }
                    // The length is taken from the joined string including its delimiters, so the
                    // example above gives 5, and no serials give 0.
                    SerialLength = serial.Length;
                    //明细数据赋值
                    BuyBackInputDetails.Add(new BuyBackInputDetail
                    {
                        ID = string.IsNullOrEmpty(item.EditDetailID) ? -1 : int.Parse(item.EditDetailID),
                        BillNumberID = (model.BillHeadData.IfEditBill == "1") ? Int64.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = RowIndex,//行号
                        OldBillNumberID = string.IsNullOrEmpty(item.SourceBillNumberID) ? -1 : int.Parse(item.SourceBillNumberID),
                        OldBillType = string.IsNullOrWhiteSpace(item.SourceBillType) ? -1 : (int)(BillTypeToId)Enum.Parse(typeof(BillTypeToId), item.SourceBillType),
                        OldBillID = string.IsNullOrEmpty(item.SourceDetailID) ? -1 : int.Parse(item.SourceDetailID),
                        KID = Convert.ToInt32(item.KIDOut),
                        KFullName = item.KTypeNameOut,
                        CargoID = Convert.ToInt32(item.CargoIDOut),
                        CargofullName = item.CargoNameOut,
                        PID = int.Parse(item.PID),
                        FullName = item.PTypeName,
                        UserCode = item.PTypeCode,
                        IsService = false,
                        CostingMethod = Int32.Parse(item.CostingMethod),
                        PriceSource = item.PriceSource,
                        IsGift = IsGift,
                        Qty = decimal.Parse(item.BaseQty),
                        MQty = decimal.Parse(item.UnitQty),//数量
                        Price = decimal.Parse(item.UnitPrice) / decimal.Parse(item.UnitRate),//基本单位无税单价
                        NPrice = decimal.Parse(item.NUnitPrice) / decimal.Parse(item.UnitRate),
                        MPrice = decimal.Parse(item.UnitPrice),
                        NMPrice = decimal.Parse(item.NUnitPrice),
                        Tax = decimal.Parse(item.TaxRate),
                        TaxPrice = decimal.Parse(item.TaxPrice) / decimal.Parse(item.UnitRate),//(标准)含税单价
                        NTaxPrice = decimal.Parse(item.NTaxPrice) / decimal.Parse(item.UnitRate),
                        MTaxPrice = decimal.Parse(item.TaxPrice),
                        NMTaxPrice = decimal.Parse(item.NTaxPrice),
                        TaxMoney = decimal.Parse(item.TaxMoney),
                        NTaxMoney = decimal.Parse(item.NTaxMoney),
                        TaxTotal = decimal.Parse(item.TaxTotal),
                        NTaxTotal = decimal.Parse(item.NTaxTotal),
                        Discount = decimal.Parse(item.Discount),
                        DiscountPrice = decimal.Parse(item.DiscountPrice) / decimal.Parse(item.UnitRate),//(标准)折后含税单价	
                        NDiscountPrice = decimal.Parse(item.NDiscountPrice) / decimal.Parse(item.UnitRate),//(标准)折后价税合计	
                        MDiscountPrice = decimal.Parse(item.DiscountPrice),
                        NMDiscountPrice = decimal.Parse(item.NDiscountPrice),
                        DiscountTotal = decimal.Parse(item.DiscountTotal),
                        NDiscountTotal = decimal.Parse(item.NDiscountTotal),
                        UID = int.Parse(item.UID),
                        MUID = int.Parse(item.MUID),
                        MUnitRate = decimal.Parse(item.UnitRate),
                        MUnitMsg = "",
                        ItemID = 0,
                        BillDate = model.BillHeadData.BillDate,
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
                        Serial = serial,
                        Remarks1 = "",
                        Remarks2 = "",
                        Remarks = item.Comment,
                        RedWord = "0",
                        Eid = Convert.ToInt32(model.BillHeadData.EID),
                        EFullName = model.BillHeadData.ETypeName,
                        IsBaseUnitID = item.MUID == item.UID,//是否为基本单位
                        SerialLength = SerialLength,
                        ShowOrder = int.Parse(item.RowNum),
                        SID = sid,
                        IsIni = IsIni,
                        NTotal = decimal.Parse(item.NTotal),
                        Total = decimal.Parse(item.Total),
                        IfSerial = string.IsNullOrEmpty(item.IfSerial) ? 0 : int.Parse(item.IfSerial),
                        Draft = model.Draft
                    });
                    // Incremented after each row, so the indexes run 0, 1, 2, … in body order.
                    RowIndex++;
                }
                // Per-unit prices in the details were divided by UnitRate, e.g. UnitPrice 12 with
                // UnitRate 6 gives a base price of 2; a rate of "0" throws a divide-by-zero
                // exception.
                billUpdateDto.Details = BuyBackInputDetails;

                //结算账户数据
                List<ATypeDetailEntity> payList = new List<ATypeDetailEntity>();
                // A null pay list is replaced with an empty one, giving an empty MultAType rather
                // than a null reference error.
                foreach (var item in model.BillPayDataList ?? new List<BillPayDataList>())
                {
                    // ParID takes the account code minus its last five characters; e.g. ATypeID
                    // "0000100002" gives "00001", and a code of five characters or fewer gives "".
                    payList.Add(new ATypeDetailEntity
                    {
                        AID = Convert.ToInt32(item.AID),
                        ATypeID = item.ATypeID,
                        AFullName = item.ATypeName,//账户名称
                        BillType = model.BillType,
                        VipId = string.IsNullOrEmpty(item.VipID) ? -1 : int.Parse(item.VipID),
                        VipCardCode = item.VipCardCode,
                        VipTotal = default(decimal),
                        PayType = 0,
                        Total = Convert.ToDecimal(item.Total),
                        TotalInMoney = Convert.ToDecimal(item.Total),
                        NTotalInMoney = Convert.ToDecimal(item.NTotal),
                        ParID = item.ATypeID.Substring(0, Math.Max(0, item.ATypeID.Length - 5)), //上级账户Code
                        Comment = item.Comment//备注
                    });
                }
                // Each pay row is kept here even when there is only one, which was also copied to
                // the head AID above.
                billUpdateDto.MultAType = payList;

                // The Draft flag picks between Save and Pass; both results are handled the same
                // way below.
                if (model.Draft)
                {
                    _BillResultOutput = buyBackBillAppService.Save(billUpdateDto);
                }
                else
                {
                    _BillResultOutput = buyBackBillAppService.Pass(billUpdateDto);
                }
                // Any reported errors end the call at once, and no audit is attempted.
                if(_BillResultOutput.Errors!=null && _BillResultOutput.Errors.Count>0)
                {
                    return _BillResultOutput;
                }
                else
                {
                    // When the result is not an error but also not Success, it is returned
                    // unchanged with no audit.
                    if (_BillResultOutput.Result.Type == MsgType.Success)
                    {
                        // The bill number assigned by Save or Pass is written back to the DTO so
                        // Auditing acts on the stored bill, not on -1 or the old edit ID.
                        billUpdateDto.BillNumberID = _BillResultOutput.Result.BillNumberid;
                        // The audit result replaces the Save or Pass result, so the caller sees
                        // only the audit outcome. The audit runs after a successful draft save as
                        // well.
                        _BillResultOutput = buyBackBillAppService.Auditing(billUpdateDto);
                    }
                    return _BillResultOutput;
                }
            }
            #endregion

            #region 红冲
            // A red-word request uses only BillAuditRedWordParam; none of the head, body or pay
            // data is read on this path.
            return buyBackBillAppService.RedWord(model.BillAuditRedWordParam, false);
            #endregion
        }
    }
}
