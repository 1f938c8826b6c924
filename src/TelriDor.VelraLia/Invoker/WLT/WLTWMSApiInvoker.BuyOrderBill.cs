/*
 * Turns a submitted purchase-order request, whose values arrive mostly as strings, into a
 * BuyOrderBillInput with a header, one detail row per body line and one account row per payment
 * line. The input is then passed to the buy-order service, which is resolved through Manger and
 * bound to the request's bill type. The service saves the bill, and a save that returns an Ask
 * about negative stock is resubmitted once. A save that succeeds is followed by an audit of the
 * bill under its returned number, and the last service result is returned.
 */
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.CoreModules.Application.WmsInterface.WmsMaterialNotice;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.VelraLia.Invoker.Basic;
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Core.Billings;
using Galbenia.Dependency;

namespace TelriDor.VelraLia.Invoker.WLT
{
    /// <summary>
    /// WMS服务接口
    /// </summary>
    public class WLTWMSApiInvoker:BasicInvoker,IBasicInvoker
    {
        /// <summary>
        /// Assigned at the start of every BuyOrderBill call from the request's numeric bill type,
        /// then used to bind the resolved service.
        /// </summary>
        protected BillType BillType { get; set; }
        /// <summary>
        /// 生成采购单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public Web.Core.Billings.BillResultOutput BuyOrderBill(SubmitBillReqData model)
        {
            // A plain cast with no range check, so an int with no matching BillType member still
            // yields a value.
            BillType billtype = (BillType)model.BillType;
            BillType = billtype;
            // SID falls back to 2 when blank; a non-numeric value makes int.Parse throw a
            // FormatException before anything is saved.
            int sid = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);

            IBuyOrderBillAppService appservice = Manger.Resolve<IBuyOrderBillAppService>();
            // The service is bound to the bill type before any Save or Auditing call on it.
            appservice.Bind(BillType);
            bool isMulItem = false;
            int aid = 0;
            // Picks the header account: with no payment rows AID stays 0, with exactly one row it
            // is that row's AID, and with two or more it is -9999 and IfMulAccount becomes true.
            if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
            {
                if (model.BillPayDataList.Count.Equals(1))
                {
                    aid = Convert.ToInt32(model.BillPayDataList[0].AID);
                }
                else
                {
                    // With several payment rows, the rows themselves are carried in MultAType
                    // further down.
                    aid = -9999;
                    isMulItem = true;
                }
            }
            // Blank PriceType is set to "0", because Enum.Parse on an empty string throws an
            // ArgumentException; Enum.Parse also accepts numeric text like "0".
            if (string.IsNullOrEmpty(model.BillHeadData.PriceType))
            {
                model.BillHeadData.PriceType = "0";
            }
            // Fields read with int.Parse or decimal.Parse and no blank check, such as KIDIn and
            // UserID, throw on empty input. Deposit and NDeposit repeat TotalInMoney and
            // NTotalInMoney from PayTotal and NPayTotal.
            var input = new BuyOrderBillInput
            {
                BillNumberId = (model.BillHeadData.IfEditBill == "1") ? Int64.Parse(model.BillHeadData.EditBillNumberID) : -1,
                ModifyAuditBill = 0,
                Billcode = model.BillHeadData.BillCode,
                EID = string.IsNullOrEmpty(model.BillHeadData.EID) ? 0 : int.Parse(model.BillHeadData.EID),
                EFullName = model.BillHeadData.ETypeName,
                Billtype = billtype,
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
                IfMulAccount = isMulItem,
                BID = string.IsNullOrEmpty(model.BillHeadData.BID) ? 0 : int.Parse(model.BillHeadData.BID),
                BFullName = model.BillHeadData.BTypeName,
                DealBID = string.IsNullOrEmpty(model.BillHeadData.DealBID) ? 0 : int.Parse(model.BillHeadData.DealBID),
                DealBName = model.BillHeadData.DealBTypeName,
                TotalQty = Convert.ToDecimal(model.BillHeadData.BillQty),
                CID = Convert.ToInt32(model.BillHeadData.CID),
                CFullName = model.BillHeadData.CurrencyName,
                Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                Discount = Convert.ToDecimal(model.BillHeadData.Discount),
                Tax = Convert.ToDecimal(model.BillHeadData.TaxRate),
                AID = aid,
                NTaxMoney = Convert.ToDecimal(model.BillHeadData.NTaxMoney),
                TaxMoney = Convert.ToDecimal(model.BillHeadData.TaxMoney),
                NServiceDiscountMoney = 0,
                ServiceDiscountMoney = 0,
                NDiscountMoney = string.IsNullOrEmpty(model.BillHeadData.NDiscountMoney) ? 0 : decimal.Parse(model.BillHeadData.NDiscountMoney),
                DiscountMoney = string.IsNullOrEmpty(model.BillHeadData.DiscountMoney) ? 0 : decimal.Parse(model.BillHeadData.DiscountMoney),
                TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTaxTotal),
                NTotalMoney = Convert.ToDecimal(model.BillHeadData.NBillTaxTotal),
                TotalInMoney = Convert.ToDecimal(model.BillHeadData.PayTotal),
                NTotalInMoney = Convert.ToDecimal(model.BillHeadData.NPayTotal),
                Deposit = Convert.ToDecimal(model.BillHeadData.PayTotal),
                NDeposit = Convert.ToDecimal(model.BillHeadData.NPayTotal),
                ReachDate = model.BillHeadData.ArriveDate,
                FileIDList = "",
                Explain = model.BillHeadData.Explain,
                Comment = model.BillHeadData.Comment,
            };
            // The user-defined index and the period are looked up by account database name, and
            // the period depends on the SID chosen above.
            input.UserDefineIndex = BillHeadUserDefine(model.ZTDBName, model.BillHeadData.AppBillID, model.BillType);
            input.Period = GetPeriod(model.ZTDBName, sid);
            input.ImportType = 1000;

            // An edit id that parses to 0 or below is normalised to -1, the same value used when
            // the bill is not being edited.
            if (input.BillNumberId <= 0)
                input.BillNumberId = -1;
            List<BuyOrderInputDetail> details = new List<BuyOrderInputDetail>();
            StockCargoModel cargo = new StockCargoModel();
            int rowIndex = 0;
            // Each body line becomes one detail, so an empty BillBodyData saves a bill with no
            // details.
            foreach (var item in model.BillBodyData)
            {
                // A missing or "0" cargo is filled from a lookup by the line's warehouse; if that
                // lookup returns null, CargoID stays blank and becomes 0 below.
                if (string.IsNullOrEmpty(item.CargoIDIn) || item.CargoIDIn == "0")
                {
                    cargo = GetStockCargoInfo(model.ZTDBName, item.KIDIn);
                    if (cargo != null)
                    {
                        item.CargoIDIn = cargo.CargoID;
                        item.CargoNameIn = cargo.CargoFullName;
                    }
                }
                // Only GiftType "1" marks a gift; any other value, including null, is not a gift.
                bool isGift = false;
                if (item.GiftType == "1") {
                    isGift = true;
                }
                // Base-unit prices are the unit prices divided by UnitRate, while the M-prefixed
                // fields keep the unit values. For example, UnitPrice 12 with UnitRate 6 gives
                // Price 2 and MPrice 12. A UnitRate of "0" throws a DivideByZeroException.
                var detail = new BuyOrderInputDetail
                {
                    ID = string.IsNullOrEmpty(item.EditDetailID) ? -1: int.Parse(item.EditDetailID),
                    BillNumberID = (model.BillHeadData.IfEditBill == "1") ? Convert.ToInt64(model.BillHeadData.EditBillNumberID) : -1,
                    __RowIndex = rowIndex,
                    KID = Convert.ToInt32(item.KIDIn),
                    KFullName = item.KTypeNameIn,
                    CargoID = string.IsNullOrEmpty(item.CargoIDIn) ? 0 : int.Parse(item.CargoIDIn),
                    PID = int.Parse(item.PID),
                    FullName = item.PTypeName,
                    UserCode = item.PTypeCode,
                    IsService = item.IsService == "1"?true:false,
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
                    MTaxPrice = decimal.Parse(item.TaxPrice) ,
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
                    FloatUID = string.IsNullOrEmpty(item.SideUID) ? -1 :int.Parse(item.SideUID),
                    FloatUnit = item.SideUnitName??"",
                    FloatUnitRate = string.IsNullOrEmpty(item.SideUnitRate) ? 0 : decimal.Parse(item.SideUnitRate),
                    FloatUnitMsg = "",
                    ReachDate = model.BillHeadData.ArriveDate,
                    FloatQty = string.IsNullOrEmpty(item.SideUID)?0: decimal.Parse(item.SideUnitQty),
                    Remarks = item.Comment,
                    IsBaseUnitID = item.MUID == item.UID?true:false,
                    ShowOrder = int.Parse(item.RowNum),
                    SID = sid,
                    IsStop = item.UserOver=="0"?true:false,
                };
                // Source-bill links are set only when SourceBillNumberID is non-blank and not
                // "-1". SourceBillType may be a BillTypeToId name or number, and its int value is
                // cast straight to BillType.
                if (StringExtensions.IsNotNullOrWhiteSpace(item.SourceBillNumberID) && item.SourceBillNumberID != "-1")
                {
                    // A blank SourceBillType maps to BillTypeToId.Unknown. SourceDetailID defaults
                    // to -1 when blank.
                    int fromBillType = (int)(StringExtensions.IsNullOrWhiteSpace(item.SourceBillType) == true ? BillTypeToId.Unknown : (BillTypeToId)Enum.Parse(typeof(BillTypeToId), item.SourceBillType));
                    detail.FromBillNumberID = int.Parse(item.SourceBillNumberID);
                    detail.FromBillType = (BillType)fromBillType;
                    detail.FromBillID = string.IsNullOrEmpty(item.SourceDetailID)?-1: int.Parse(item.SourceDetailID);
                }
                details.Add(detail);
                // __RowIndex is a zero-based position in body order, separate from ShowOrder,
                // which comes from the line's RowNum.
                rowIndex++;
            }
            input.Details = details;
            // Payment rows are copied even when there is only one, so MultAType and the header AID
            // both carry the account.
            List<ATypeDetailEntity> payDetails =new List<ATypeDetailEntity>();
            
            if (model.BillPayDataList != null)
            {
                foreach (var pay in model.BillPayDataList)
                {
                    // ParID takes the last five characters of ATypeID. An ATypeID shorter than
                    // five characters makes Substring throw an ArgumentOutOfRangeException, and a
                    // blank VipID maps to -1.
                    payDetails.Add(new ATypeDetailEntity { AID = Convert.ToInt32(pay.AID), ATypeID = pay.ATypeID, AFullName = pay.ATypeName, BillType = model.BillType, VipId = string.IsNullOrEmpty(pay.VipID)?-1:int.Parse(pay.VipID), VipCardCode = pay.VipCardCode,VipTotal =0,PayType = 0, Total = Convert.ToDecimal(pay.Total),TotalInMoney = Convert.ToDecimal(pay.Total) ,NTotalInMoney = Convert.ToDecimal(pay.NTotal),ParID =pay.ATypeID.Substring(pay.ATypeID.Length - 5) ,Comment=pay.Comment});
                }
            }
            input.MultAType = payDetails;
            
            // Any errors on the save result are returned at once, with no retry and no audit.
            var result = appservice.Save(input);
            if (result.Errors != null && result.Errors.Count>0 )
            {
                return result;
            }
            // Only an Ask reply whose message says the bill would make stock negative triggers a
            // second save of the same input with CheckIndex -1. Any other Ask reply is returned
            // without an audit.
            if (result.Result.Type == MsgType.Ask && result.Result.Message.Contains("会造成库存数量为负"))
            {
                input.CheckIndex = -1;
                result = appservice.Save(input);
            } 
            // Auditing runs only on a Succeed result and uses the bill number that the save
            // assigned. Otherwise, the save result is the method's return value.
            if (result.Result.Type == MsgType.Succeed)
            {
                input.BillNumberId = result.Result.BillNumberid;
                result = appservice.Auditing(input);
            }
            return result;
        }
    }
}
