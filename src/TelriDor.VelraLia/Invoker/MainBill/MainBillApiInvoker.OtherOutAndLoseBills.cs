/*
 * Turns a submitted bill request into an other-stock-out bill or a loss bill and pushes it through
 * the matching application service. Both methods follow the same path. They bind the service to
 * the request's bill type and map the string-typed header fields into the service input. They
 * build one detail per body row, filling a missing cargo location and falling back to cost price
 * for zero prices and totals, then copy the payment-account rows. Finally they call Save for
 * drafts or Pass otherwise, and call Auditing on a success result. Results go through the shared
 * _BillResultOutput field, and BillType on the instance is overwritten on every call.
 */
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill;
using TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.LoseBill;
using TelriDor.Web.CoreModules.Application.Stocks.LoseBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.VelraLia.Invoker.Basic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.VelraLia.Invoker.MainBill
{
    public partial class MainBillApiInvoker : BasicInvoker, IBasicInvoker
    {
		 /// <summary>
		/// 其它出库单API
		/// </summary>
		/// <param name="model"></param>
		/// <returns></returns>
        public BillResultOutput OtherOutBill(SubmitBillReqData model)
        {
            #region 封装入参信息
            // Only the exact string "1" marks an initialization bill; null, empty or any other
            // value leaves every detail row with IsIni false.
            bool IsIniBill = false;
            if (model.IsIni == "1")
            {
                IsIniBill = true;
            }

            // The numeric bill type is cast without a range check and stored both locally and on
            // the instance. The service is bound to it once here, ahead of every Save, Pass,
            // Auditing or RedWord call in this method.
            var billType = (BillType)model.BillType;
            BillType = billType;
            var app = this.Manger.Resolve<IOtherOutBillAppService>();
            app.Bind(BillType);
            // A red-word request skips all header and body mapping and goes straight to the
            // reversal call at the end of the method; every other request builds a full input.
            if (!model.IsRedWord)
            {
                // A blank SID falls back to 2; any other value must parse as an integer or
                // int.Parse throws. The same Sid feeds the header, every detail row and the period
                // lookup.
                var Sid = model.BillHeadData.SID.IsNullOrWhiteSpace() ? 2 : int.Parse(model.BillHeadData.SID);
                // The literal text "NULL" is treated like a blank source bill type. This default
                // and the price-type default below are written back onto the request's header
                // object in place, so the caller's model is changed.
                if (model.BillHeadData.SourceBillType.IsNullOrWhiteSpace() || model.BillHeadData.SourceBillType == "NULL")
                {
                    model.BillHeadData.SourceBillType = "0";
                }
                if (model.BillHeadData.PriceType.IsNullOrWhiteSpace())
                {
                    model.BillHeadData.PriceType = "0";
                }
                // Header fields arrive as strings. The optional ids EID, DID, BID and DealBID
                // become 0 when empty, while KIDOut and UserID are required and int.Parse throws
                // if they are missing or non-numeric. The bill id is the edit id only when
                // IfEditBill is "1", otherwise -1. CreateDate goes through a millisecond format
                // string and back, which drops any sub-millisecond ticks of the current time.
                // TotalMoney starts from the header's BillTaxTotal but is replaced below once any
                // body row exists.
                var input = new OtherOutBillInput()
                {
                    #region 表头赋值
                    BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    ATID = 0,
                    OtherInOutType = Convert.ToInt32(model.BillHeadData.BusineTypeID),
                    BillCode = model.BillHeadData.BillCode,
                    EID = string.IsNullOrEmpty(model.BillHeadData.EID) ? 0 : int.Parse(model.BillHeadData.EID),
                    EFullName = model.BillHeadData.ETypeName,
                    BillType = billType,
                    SID = Sid,
                    SkipVirtualStock = model.SkipVirtualStock,
                    SFullName = model.BillHeadData.STypeName,
                    KOutID = int.Parse(model.BillHeadData.KIDOut),
                    KOutFullName = model.BillHeadData.KTypeNameOut,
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
                    Period = GetPeriod(model.ZTDBName, Sid),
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
                    ImportType = 1000,
                    #endregion
                };
                // Any non-positive id, including an edit id of 0, is normalized to -1, so -1 is
                // the only value that marks a new bill in the header.
                if (input.BillNumberID <= 0)
                {
                    input.BillNumberID = -1;
                }
                #region 表体赋值
                // counter gives each detail a zero-based __RowIndex in body order, independent of
                // the ShowOrder taken from the row's own RowNum.
                List<OtherOutBillInputDetail> theTempDetail = new List<OtherOutBillInputDetail>();
                StockCargoModel stockCargoModel = new StockCargoModel();
                var counter = 0;
                foreach (var item in model.BillBodyData)
                {
                    #region 表体参数处理
                    #region 批次
                    var serial = "";
                    var serialLength = 0;
                    // When the row names no cargo location (empty or "0"), the default location
                    // for its out-warehouse is looked up. It is written back onto the request row,
                    // so the detail below reads the filled value. If the lookup returns null the
                    // row keeps its empty value and CargoID becomes 0.
                    if (string.IsNullOrEmpty(item.CargoIDOut) || item.CargoIDOut == "0")
                    {
                        stockCargoModel = GetStockCargoInfo(model.ZTDBName, item.KIDOut);
                        if (stockCargoModel != null)
                        {
                            item.CargoIDOut = stockCargoModel.CargoID;
                            item.CargoNameOut = stockCargoModel.CargoFullName;
                        }
                    }
                    // Serial numbers are trimmed and joined with "я" before, between and after
                    // them: serials "A1" and "B2" give "яA1яB2я". With a null or empty list the
                    // string stays empty.
                    if (item.BodySerialList != null && item.BodySerialList.Count > 0)
                    {
                        serial = "я";
                        foreach (var serialItem in item.BodySerialList)
                        {
                            serial += serialItem.Serial.ToString().Trim() + "я";
                        }
                    }
                    // Cost price is looked up for the product, the out-warehouse and the base
                    // quantity; in this method it is used only where the entered price or total is
                    // zero.
                    var CostPrice = GetCostPrice(model.ZTDBName, int.Parse(item.PID), Convert.ToInt32(item.KIDOut), decimal.Parse(item.BaseQty));
                    // Unit prices become base-unit prices by dividing by the unit rate: a unit
                    // price of 12 at rate 6 gives 2. A rate of 0 makes the division throw
                    // DivideByZeroException.
                    var price = decimal.Parse(item.UnitPrice) / decimal.Parse(item.UnitRate);
                    decimal tempPrice = decimal.Parse(item.NUnitPrice) / decimal.Parse(item.UnitRate);
                    #endregion
                    #region 批次
					// serialLength counts the whole delimited string, delimiters included, so
					// "яA1яB2я" gives 7 and a row without serials gives 0.
					serialLength = serial.Length;
                    #endregion
                    #endregion
                    // An empty EditDetailID makes the row new with ID -1. A zero base price or
                    // tax-excluded price falls back to the cost price. A zero Total becomes
                    // BaseQty times cost price, e.g. 3 units at cost 5 give 15. FloatQty is parsed
                    // only when SideUID is present, and IsBaseUnitID compares MUID and UID as raw
                    // strings.
                    OtherOutBillInputDetail theDetail = new OtherOutBillInputDetail()
                    {
                        #region 表体列赋值
                        ID = string.IsNullOrEmpty(item.EditDetailID) ? -1 : int.Parse(item.EditDetailID),
                        BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = counter,
                        BillType = model.BillType,
                        KID = Convert.ToInt32(item.KIDOut),
                        KFullName = item.KTypeCodeOut,
                        CargoID = string.IsNullOrEmpty(item.CargoIDOut) ? 0 : int.Parse(item.CargoIDOut),
                        CargoFullName = item.CargoNameOut,
                        PID = int.Parse(item.PID),
                        FullName = item.PTypeName,
                        UserCode = item.PTypeCode,
                        SID = Sid,
                        CostingMethod = int.Parse(item.CostingMethod),
                        IsIni = IsIniBill,//是否是初始化单据
                        Qty = decimal.Parse(item.BaseQty), //基本数量
                        MQty = decimal.Parse(item.UnitQty),//单位数量
                        Price = price == decimal.Zero ? CostPrice : price,//基本单价
                        NPrice = tempPrice == decimal.Zero ? CostPrice : tempPrice,
                        MPrice = decimal.Parse(item.UnitPrice),//单位价格
                        NMPrice = decimal.Parse(item.NUnitPrice),//不含税单位价格
                        Total = decimal.Parse(item.Total) == decimal.Zero ? decimal.Parse(item.BaseQty) * CostPrice : decimal.Parse(item.Total),
                        UID = int.Parse(item.UID),//基本单位编码ID
                        MUID = int.Parse(item.MUID), //单位编码ID
                        MUnitRate = decimal.Parse(item.UnitRate),//换算率
                        MUnitMsg = "", //小数点计算说明
                        ItemID = 0,
                        GoodsNumber = item.GoodsNumber,
                        GoodsCostOrder = string.IsNullOrEmpty(item.GoodsCostOrder) ? 0 : int.Parse(item.GoodsCostOrder),
                        GoodsCostPrice = string.IsNullOrEmpty(item.GoodsCostPrice) ? decimal.Zero : decimal.Parse(item.GoodsCostPrice),
                        ProduceDate = item.ProduceDate,
                        ValidDate = item.ValidDate,
                        FloatUID = string.IsNullOrEmpty(item.SideUID) ? -1 : int.Parse(item.SideUID),
                        FloatUnit = item.SideUnitName ?? "",
                        FloatUnitRate = string.IsNullOrEmpty(item.SideUnitRate) ? 0 : decimal.Parse(item.SideUnitRate),
                        FloatUnitMsg = "",
                        FloatQty = string.IsNullOrEmpty(item.SideUID) ? decimal.Zero : decimal.Parse(item.SideUnitQty),
                        Serial = serial,
                        Remarks1 = "",
                        Remarks2 = "",
                        IfSerial = string.IsNullOrEmpty(item.IfSerial) ? 0 : int.Parse(item.IfSerial),
                        SerialLength = serialLength,
                        Remarks = item.Comment,
                        RedWord = 0,
                        IsBaseUnitID = item.MUID == item.UID ? true : false,
                        ShowOrder = int.Parse(item.RowNum),
                        #endregion
                    };
                    #region 合计
                    // TotalMoney is reassigned on every row to the sum of the rows already added
                    // plus this one. After the loop it equals the sum of all detail totals, e.g.
                    // rows of 10, 15 and 5 leave 30; with an empty body it keeps the header's
                    // BillTaxTotal.
                    input.TotalMoney = theTempDetail.Sum(x => x.Total) + theDetail.Total;
                    #endregion

                    theTempDetail.Add(theDetail);
                    ++counter;
                }
                #endregion
                input.Details = theTempDetail;
                #region 多账户
                // Payment-account rows are optional; a null BillPayDataList leaves MultAType as an
                // empty list rather than null.
                var theaType = new List<ATypeDetailEntity>();
                if (model.BillPayDataList != null)
                foreach (var item in model.BillPayDataList)
                {
                    // ParID drops the last five characters of ATypeID, so "00001000020" gives
                    // "000010"; an id of five or fewer characters gives an empty string through
                    // Math.Max. Total and TotalInMoney both take the row's Total, NTotalInMoney
                    // takes NTotal, and an empty VipID becomes -1.
                    theaType.Add(new ATypeDetailEntity()
                    {
                        #region 多账户赋值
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
                        #endregion
                    });
                }
                input.MultAType = theaType;
                #endregion
                #region 保存、审核
                // Draft requests go to Save and all others to Pass; both results land in the
                // shared _BillResultOutput field.
                if (model.Draft)
                {
                    _BillResultOutput = app.Save(input);
                }
                else
                {
                    _BillResultOutput = app.Pass(input);
                }
                // Any reported error returns at once, so Auditing is never reached after a save or
                // pass that produced errors.
                if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
                {
                    return _BillResultOutput;
                }
                // On a success result, whether it came from Save or Pass, the id the service
                // assigned replaces the -1 or edit id on the input before Auditing runs. The
                // Auditing result becomes the return value. A non-success result without errors is
                // returned unchanged.
                if (_BillResultOutput.Result.Type == MsgType.Success)
                {
                    input.BillNumberID = _BillResultOutput.Result.BillNumberid;
                    _BillResultOutput = app.Auditing(input);
                }
                #endregion
                return _BillResultOutput;
            }
            #endregion
            // Red-word requests hand BillAuditRedWordParam and false to RedWord and return its
            // result directly, without setting _BillResultOutput.
            return app.RedWord(model.BillAuditRedWordParam, false);
        }
		
		/// <summary>
		/// 报损单API
		/// </summary>
		/// <param name="model"></param>
		/// <returns></returns>
        public BillResultOutput LoseBill(SubmitBillReqData model)
        {
            #region 封装入参信息
            // Same initialization rule as the other-out path: only "1" sets IsIni on the details.
            bool IsIniBill = false;
            if (model.IsIni == "1")
            {
                IsIniBill = true;
            }
            var billType = (BillType)model.BillType;
            BillType = billType;
            // Loss bills use their own application service, bound to the request's bill type.
            // There is no red-word branch, so every request is mapped and submitted.
            var app = this.Manger.Resolve<ILoseBillAppService>();
            app.Bind(BillType);
            // A blank SID again defaults to 2, and the source and price types are normalized in
            // place on the request header.
            var Sid = model.BillHeadData.SID.IsNullOrWhiteSpace() ? 2 : int.Parse(model.BillHeadData.SID);
            if (model.BillHeadData.SourceBillType.IsNullOrWhiteSpace() || model.BillHeadData.SourceBillType == "NULL")
            {
                model.BillHeadData.SourceBillType = "0";
            }
            if (model.BillHeadData.PriceType.IsNullOrWhiteSpace())
            {
                model.BillHeadData.PriceType = "0";
            }
            // The header mirrors the other-out mapping, except that a blank BusineTypeID becomes 0
            // before parsing and the id property is spelled BillNumberId. KIDOut and UserID must
            // still be numeric.
            var input = new LoseBillInput()
            {
                #region 表头赋值
                BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                ATID = 0,
                SkipVirtualStock = model.SkipVirtualStock,
                OtherInOutType = model.BillHeadData.BusineTypeID.IsNullOrWhiteSpace() ? 0 : int.Parse(model.BillHeadData.BusineTypeID),
                BillCode = model.BillHeadData.BillCode,
                EID = string.IsNullOrEmpty(model.BillHeadData.EID) ? 0 : int.Parse(model.BillHeadData.EID),
                EFullName = model.BillHeadData.ETypeName,
                BillType = billType,
                SID = Sid,
                SFullName = model.BillHeadData.STypeName,
                KOutID = int.Parse(model.BillHeadData.KIDOut),
                KOutFullName = model.BillHeadData.KTypeNameOut,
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
                Period = GetPeriod(model.ZTDBName, Sid),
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
                ImportType = 1000,
                #endregion
            };
            // Non-positive ids collapse to -1, leaving -1 as the marker for a new loss bill.
            if (input.BillNumberId <= 0)
            {
                input.BillNumberId = -1;
            }
            #region 表体赋值
            List<LoseBillInputDetail> theTempDetail = new List<LoseBillInputDetail>();
            StockCargoModel stockCargoModel = new StockCargoModel();
            var counter = 0;
            // Body rows follow the same rules as the other-out path. The out-warehouse's default
            // cargo fills a missing location on the request row. Serials are wrapped and joined
            // with "я", and unit prices are divided by the unit rate, which must be non-zero.
            foreach (var item in model.BillBodyData)
            {
                #region 表体参数处理
                #region 批次
                var serial = "";
                var serialLength = 0;
                if (string.IsNullOrEmpty(item.CargoIDOut) || item.CargoIDOut == "0")
                {
                    stockCargoModel = GetStockCargoInfo(model.ZTDBName, item.KIDOut);
                    if (stockCargoModel != null)
                    {
                        item.CargoIDOut = stockCargoModel.CargoID;
                        item.CargoNameOut = stockCargoModel.CargoFullName;
                    }
                }
                if (item.BodySerialList != null && item.BodySerialList.Count > 0)
                {
                    serial = "я";
                    foreach (var serialItem in item.BodySerialList)
                    {
                        serial += serialItem.Serial.ToString().Trim() + "я";
                    }
                }
                var CostPrice = GetCostPrice(model.ZTDBName, int.Parse(item.PID), Convert.ToInt32(item.KIDOut), decimal.Parse(item.BaseQty));
                var price = decimal.Parse(item.UnitPrice) / decimal.Parse(item.UnitRate);
                decimal tempPrice = decimal.Parse(item.NUnitPrice) / decimal.Parse(item.UnitRate);
                #endregion
                #region 批次
				serialLength = serial.Length;
                #endregion
                #endregion
                // Loss details carry no BillType, KFullName, NPrice or NMPrice, but otherwise
                // apply the same fallbacks. A zero Price uses the cost price, and a zero Total
                // becomes BaseQty times cost price.
                LoseBillInputDetail theDetail = new LoseBillInputDetail()
                {
                    #region 表体列赋值
                    ID = string.IsNullOrEmpty(item.EditDetailID) ? -1 : int.Parse(item.EditDetailID),
                    BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    __RowIndex = counter,
                    KID = Convert.ToInt32(item.KIDOut),
                    CargoID = string.IsNullOrEmpty(item.CargoIDOut) ? 0 : int.Parse(item.CargoIDOut),
                    CargoFullName = item.CargoNameOut,
                    PID = int.Parse(item.PID),
                    FullName = item.PTypeName,
                    UserCode = item.PTypeCode,
                    SID = Sid,
                    CostingMethod = int.Parse(item.CostingMethod),
                    IsIni = IsIniBill,//是否是初始化单据
                    Qty = decimal.Parse(item.BaseQty), //基本数量
                    MQty = decimal.Parse(item.UnitQty),//单位数量
                    Price = price == decimal.Zero ? CostPrice : price,//基本单价
                    MPrice = decimal.Parse(item.UnitPrice),//单位价格
                    Total = decimal.Parse(item.Total) == decimal.Zero ? decimal.Parse(item.BaseQty) * CostPrice : decimal.Parse(item.Total),
                    UID = int.Parse(item.UID),//基本单位编码ID
                    MUID = int.Parse(item.MUID), //单位编码ID
                    MUnitRate = decimal.Parse(item.UnitRate),//换算率
                    MUnitMsg = "", //小数点计算说明
                    ItemID = 0,
                    GoodsNumber = item.GoodsNumber,
                    GoodsCostOrder = string.IsNullOrEmpty(item.GoodsCostOrder) ? 0 : int.Parse(item.GoodsCostOrder),
                    GoodsCostPrice = string.IsNullOrEmpty(item.GoodsCostPrice) ? decimal.Zero : decimal.Parse(item.GoodsCostPrice),
                    ProduceDate = item.ProduceDate,
                    ValidDate = item.ValidDate,
                    FloatUID = string.IsNullOrEmpty(item.SideUID) ? -1 : int.Parse(item.SideUID),
                    FloatUnit = item.SideUnitName ?? "",
                    FloatUnitRate = string.IsNullOrEmpty(item.SideUnitRate) ? 0 : decimal.Parse(item.SideUnitRate),
                    FloatUnitMsg = "",
                    FloatQty = string.IsNullOrEmpty(item.SideUID) ? decimal.Zero : decimal.Parse(item.SideUnitQty),
                    Serial = serial,
                    Remarks1 = "",
                    Remarks2 = "",
                    IfSerial = string.IsNullOrEmpty(item.IfSerial) ? 0 : int.Parse(item.IfSerial),
                    SerialLength = serialLength,
                    Remarks = item.Comment,
                    RedWord = 0,
                    IsBaseUnitID = item.MUID == item.UID ? true : false,
                    ShowOrder = int.Parse(item.RowNum),
                    #endregion
                };
                #region 合计
                // Running total again: after the last row TotalMoney is the sum of every detail
                // Total, and an empty body keeps the header's BillTaxTotal.
                input.TotalMoney = theTempDetail.Sum(x => x.Total) + theDetail.Total;
                #endregion

                theTempDetail.Add(theDetail);
                ++counter;
            }
            #endregion
            input.Details = theTempDetail;
            #region 多账户
            var theaType = new List<ATypeDetailEntity>();
            // A null payment list leaves MultAType empty; ParID again strips the last five
            // characters of ATypeID.
            if (model.BillPayDataList != null)
            foreach (var item in model.BillPayDataList)
            {
                theaType.Add(new ATypeDetailEntity()
                {
                    #region 多账户赋值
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
                    #endregion
                });
            }
            input.MultAType = theaType;
            #endregion
            #region 保存、审核
            // Draft goes to Save, otherwise Pass. Errors return immediately. A success result
            // triggers Auditing under the id the service returned, and its result is what the
            // caller receives.
            if (model.Draft)
            {
                _BillResultOutput = app.Save(input);
            }
            else
            {
                _BillResultOutput = app.Pass(input);
            }
            if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
            {
                return _BillResultOutput;
            }
            if (_BillResultOutput.Result.Type == MsgType.Success)
            {
                input.BillNumberId = _BillResultOutput.Result.BillNumberid;
                _BillResultOutput = app.Auditing(input);
            }
            #endregion
            return _BillResultOutput;
            #endregion
        }
    }
}
