/*
 * Turns a submitted bill request into one of two stock-out bill kinds, an "other" out-bill and a
 * loss report, and hands it to an application service resolved from Manger. Both methods follow
 * the same path. They bind the service to the request's bill type, build the header from the
 * request's string fields, and build one detail per body line, filling in a default cargo location
 * and falling back to the cost price when a price is zero. They then add one account line per
 * payment entry and call Save for drafts or Pass otherwise. If that call returns no errors and a
 * MsgType.WithOk result, Auditing follows. Both methods write the shared _BillResultOutput and
 * BillType members, so the instance keeps the last bill type and result.
 */
namespace TelriDor.VelraLia.Invoker.WLT
{
    using TelriDor.Web.Core.Billings;
    using TelriDor.VelraLia.Dto;
    using TelriDor.VelraLia.Dto.Model;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using TelriDor.Web.BillPublicService.MultipleAccount;
    using TelriDor.Web.Models;
    using TelriDor.VelraLia.Dto.Input.MainBill;
    using TelriDor.Web.CoreModules.Application.Stocks.LoseBill;
    using TelriDor.Web.CoreModules.Application.Stocks.LoseBill.Dtos;
    using TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill;
    using TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill.Dtos;
    using global::System;
    using TelriDor.VelraLia.Dto.Input;
    using TelriDor.VelraLia.Invoker.Basic;
    public partial class WLTApiInvoker : BasicInvoker, IBasicInvoker
    {

        /// <summary>
        /// 其他出库单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput OtherOutBill(SubmitBillReqData model)
        {
            // Only the exact string "1" marks an opening-balance bill; null or any other value
            // gives false, and the flag is copied onto every detail line.
            var ifIni = false;
            if (model.IsIni == "1")
                ifIni = true;
            // The numeric bill type is cast to the enum and stored on the instance, because Bind
            // below reads the BillType member rather than this local.
            var billType = (BillType)model.BillType;
            this.BillType = billType;
            // A service is resolved on every call, and Bind must run before Save, Pass or Auditing
            // so the service works on this bill type.
            var BillService = Manger.Resolve<IOtherOutBillAppService>();
            BillService.Bind(BillType);

            // A red-word request skips all head, body and payment data and passes only
            // BillAuditRedWordParam to RedWord.
            if (!model.IsRedWord)
            {
                // A blank SID falls back to 2, and a non-numeric one throws FormatException; this
                // value also selects the period and is stamped on every detail.
                var sID = model.BillHeadData.SID.IsNullOrWhiteSpace() ? 2 : int.Parse(model.BillHeadData.SID);
                // Blank or literal "NULL" source bill types are normalised to "0" on the request
                // model itself; the value is not copied into the input built below.
                if (model.BillHeadData.SourceBillType.IsNullOrWhiteSpace() || model.BillHeadData.SourceBillType=="NULL")
                {
                    model.BillHeadData.SourceBillType = "0";
                }
                if (model.BillHeadData.PriceType.IsNullOrWhiteSpace())
                {
                    model.BillHeadData.PriceType = "0";
                }
                // Required IDs (KIDOut, UserID) go through int.Parse and throw when blank, while
                // EID, DID, BID and DealBID become 0 only when null or empty. CreateDate is
                // round-tripped through a millisecond format string, dropping finer ticks.
                // TotalMoney is set from BillTaxTotal here but replaced later by the sum of the
                // line totals.
                var input = new OtherOutBillInput
                {
                    BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    ATID = 0,
                    OtherInOutType = Convert.ToInt32(model.BillHeadData.BusineTypeID),
                    BillCode = model.BillHeadData.BillCode,
                    EID = string.IsNullOrEmpty(model.BillHeadData.EID) ? 0 : int.Parse(model.BillHeadData.EID),
                    EFullName = model.BillHeadData.ETypeName,
                    BillType = billType,
                    SID = sID,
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
                    Period = GetPeriod(model.ZTDBName, sID),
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
                    UserDefineIndex = BillHeadUserDefine(model.ZTDBName, model.BillHeadData.AppBillID, model.BillType),
                    ImportType = 1000
                };
                // Edit bill numbers of zero or below fall back to -1, the same value a new bill
                // uses; the per-detail BillNumberID values are not normalised this way.
                if (input.BillNumberID <= 0) input.BillNumberID = -1;
                // serial gives each detail a zero-based __RowIndex in request order, while
                // ShowOrder is parsed separately from RowNum.
                var eDetail = new List<OtherOutBillInputDetail>();
                var outStock = new StockCargoModel();
                var serial = 0;
                foreach (var item in model.BillBodyData)
                {
                    // A missing or "0" cargo location is replaced with the out warehouse's cargo
                    // from GetStockCargoInfo. If that returns null, the field stays as it was, and
                    // CargoID below becomes 0.
                    if (string.IsNullOrEmpty(item.CargoIDOut) || item.CargoIDOut == "0")
                    {
                        outStock = GetStockCargoInfo(model.ZTDBName, item.KIDOut);
                        if (outStock != null)
                        {
                            item.CargoIDOut = outStock.CargoID;
                            item.CargoNameOut = outStock.CargoFullName;
                        }
                    }
                    #region 成本价
                    //读取成本价
                    var _outCostPrice = GetCostPrice(model.ZTDBName, int.Parse(item.PID), Convert.ToInt32(item.KIDOut), decimal.Parse(item.BaseQty));
                    // Entered unit prices are converted to base-unit prices by dividing by
                    // UnitRate. For example, UnitPrice 12 with UnitRate 6 gives 2. A UnitRate of
                    // "0" throws DivideByZeroException, and the cost price read above is the
                    // fallback whenever an entered price is zero.
                    var unitPrice = decimal.Parse(item.UnitPrice) / decimal.Parse(item.UnitRate);
                    var nUnitPrice = decimal.Parse(item.NUnitPrice) / decimal.Parse(item.UnitRate);
                    #endregion
                    // Zero prices and totals fall back to cost. With cost 2.5, UnitRate 6, BaseQty
                    // 4 and every entered value 0, Price and NPrice are 2.5, MPrice and NMPrice
                    // are 15, and Total is 10. Non-zero entries pass through unchanged. FloatQty
                    // is parsed only when SideUID is present.
                    var detailInput = new OtherOutBillInputDetail
                    {
                        ID = model.BillHeadData.IfEditBill == "1" ? int.Parse(item.EditDetailID) : -1,
                        BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = serial,
                        BillType = model.BillType,
                        KID = Convert.ToInt32(item.KIDOut),
                        KFullName = item.KTypeCodeOut,
                        CargoID = string.IsNullOrEmpty(item.CargoIDOut) ? 0 : int.Parse(item.CargoIDOut),
                        CargoFullName = item.CargoNameOut,
                        PID = int.Parse(item.PID),
                        FullName = item.PTypeName,
                        UserCode = item.PTypeCode,
                        SID = sID,
                        CostingMethod = int.Parse(item.CostingMethod),
                        IsIni = ifIni,
                        Qty = decimal.Parse(item.BaseQty),
                        MQty = decimal.Parse(item.UnitQty),
                        Price = unitPrice == 0 ? _outCostPrice : unitPrice,
                        NPrice = nUnitPrice == 0 ? _outCostPrice : nUnitPrice,
                        MPrice = decimal.Parse(item.UnitPrice) == 0 ? _outCostPrice * decimal.Parse(item.UnitRate) : decimal.Parse(item.UnitPrice),
                        NMPrice = decimal.Parse(item.NUnitPrice) == 0 ? _outCostPrice * decimal.Parse(item.UnitRate) : decimal.Parse(item.NUnitPrice),
                        Total = decimal.Parse(item.Total) == 0 ? decimal.Parse(item.BaseQty) * _outCostPrice : decimal.Parse(item.Total),
                        UID = int.Parse(item.UID),
                        MUID = int.Parse(item.MUID),
                        MUnitRate = decimal.Parse(item.UnitRate),
                        MUnitMsg = "",
                        ItemID = 0,
                        GoodsNumber = item.GoodsNumber,
                        GoodsCostOrder = string.IsNullOrEmpty(item.GoodsCostOrder) ? 0 : int.Parse(item.GoodsCostOrder),
                        GoodsCostPrice = string.IsNullOrEmpty(item.GoodsCostPrice) ? decimal.Zero : decimal.Parse(item.GoodsCostPrice),
                        ProduceDate = item.ProduceDate,
                        ValidDate = item.ValidDate,
                        FloatUID = string.IsNullOrEmpty(item.SideUID) ? -1 : int.Parse(item.SideUID),
                        FloatUnit = item.SideUnitName ?? "",
                        FloatUnitRate = string.IsNullOrEmpty(item.SideUnitRate) ? decimal.Zero : decimal.Parse(item.SideUnitRate),
                        FloatUnitMsg = "",
                        FloatQty = string.IsNullOrEmpty(item.SideUID) ? decimal.Zero : decimal.Parse(item.SideUnitQty),
                        Serial = item.Serial,
                        Remarks1 = "",
                        Remarks2 = "",
                        IfSerial = string.IsNullOrEmpty(item.IfSerial) ? 0 : int.Parse(item.IfSerial),
                        SerialLength = (item.Serial ?? "").Length,
                        Remarks = item.Comment,
                        RedWord = 0,
                        IsBaseUnitID = item.MUID == item.UID ? true : false,
                        ShowOrder = int.Parse(item.RowNum)
                    };
                    eDetail.Add(detailInput);
                    serial += 1;
                }
                // The header total always becomes the sum of the detail totals, so it is 0 when
                // the body is empty and the posted BillTaxTotal is discarded.
                input.TotalMoney = eDetail.Sum(x => x.Total);
                input.Details = eDetail;
                #region  多账户
                // Each payment entry becomes one account line.
                List<ATypeDetailEntity> multATypeList = new List<ATypeDetailEntity>();
                // A null payment list leaves MultAType empty. ParID drops the last five characters
                // of ATypeID, so "0000100001" gives "00001", and IDs of five characters or fewer
                // give "". Total feeds both Total and TotalInMoney, while NTotal feeds
                // NTotalInMoney.
                if (model.BillPayDataList != null)
                foreach (var itemIn in model.BillPayDataList)
                {
                    multATypeList.Add(new ATypeDetailEntity()
                    {
                        AID = Convert.ToInt32(itemIn.AID),
                        ATypeID = itemIn.ATypeID,
                        AFullName = itemIn.ATypeName,
                        BillType = model.BillType,
                        VipId = string.IsNullOrEmpty(itemIn.VipID) ? -1 : int.Parse(itemIn.VipID),//会员卡ID 没有传-1
                        VipCardCode = itemIn.VipCardCode, //会员卡号
                        VipTotal = 0,//会员卡储值账户扣款
                        PayType = 0,//付款人0供应商 1第三方
                        Total = Convert.ToDecimal(itemIn.Total),
                        TotalInMoney = Convert.ToDecimal(itemIn.Total),
                        NTotalInMoney = Convert.ToDecimal(itemIn.NTotal),
                        ParID = itemIn.ATypeID.Substring(0, Math.Max(0, itemIn.ATypeID.Length - 5)),
                        Comment = itemIn.Comment
                    });
                }
                #endregion
                // The input is serialised here at error level, before MultAType is assigned, so
                // the logged JSON does not include the account lines built above.
                Logger.Error("其他出库单json:" + input.ToJsonString());
                input.MultAType = multATypeList;
                // A draft is only saved. A non-draft is posted with Pass and, if Pass reports
                // MsgType.WithOk, it is then audited using the bill number that Pass returned.
                if (model.Draft)
                {
                    _BillResultOutput = BillService.Save(input);
                }
                else
                {
                    _BillResultOutput = BillService.Pass(input);
                }
                // Any service errors end the call with that result, and no audit is attempted.
                if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0) return _BillResultOutput;
                // This check runs after either Save or Pass, so any first-step result typed WithOk
                // is followed by Auditing in the code as written.
                if (_BillResultOutput.Result.Type == MsgType.WithOk)
                {
                    // The audit is pointed at the bill number the first call returned, replacing
                    // the -1 a new bill was sent with.
                    input.BillNumberID = _BillResultOutput.Result.BillNumberid;
                    _BillResultOutput = BillService.Auditing(input);
                }
                return _BillResultOutput;
            }
            else
            {
                // The red-word result is returned directly and is not stored in _BillResultOutput.
                return BillService.RedWord(model.BillAuditRedWordParam);
            }
        }

        /// <summary>
        /// 报损单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput LoseBill(SubmitBillReqData model)
        {
            // Same opening-balance rule as the other out-bill: only "1" sets the flag carried onto
            // each detail.
            var ifIni = false;
            if (model.IsIni == "1")
                ifIni = true;
            var billType = (BillType)model.BillType;
            this.BillType = billType;
            // The loss-report service is resolved and bound to the instance's BillType, just set
            // from the request.
            var BillService = Manger.Resolve<ILoseBillAppService>();
            BillService.Bind(BillType);
            // SID defaults to 2 when blank, and SourceBillType and PriceType are normalised on the
            // request model exactly as for the other out-bill.
            var sID = model.BillHeadData.SID.IsNullOrWhiteSpace() ? 2 : int.Parse(model.BillHeadData.SID);
            if (model.BillHeadData.SourceBillType.IsNullOrWhiteSpace() || model.BillHeadData.SourceBillType=="NULL")
            {
                model.BillHeadData.SourceBillType = "0";
            }
            if (model.BillHeadData.PriceType.IsNullOrWhiteSpace())
            {
                model.BillHeadData.PriceType = "0";
            }
            #region  表头信息
            // Unlike the other out-bill header, no UserDefineIndex is set here, and a
            // whitespace-only BusineTypeID maps to 0 instead of reaching the converter.
            var input = new LoseBillInput();
			input.BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1;
			input.ATID = 0;
			input.SkipVirtualStock = model.SkipVirtualStock;
			// A null, empty or whitespace business type becomes 0; anything else must parse as an
			// int or throw.
			input.OtherInOutType = model.BillHeadData.BusineTypeID.IsNullOrWhiteSpace() ? 0 : int.Parse(model.BillHeadData.BusineTypeID);
			input.BillCode = model.BillHeadData.BillCode;
			input.EID = string.IsNullOrEmpty(model.BillHeadData.EID) ? 0 : int.Parse(model.BillHeadData.EID);
			input.EFullName = model.BillHeadData.ETypeName;
			input.BillType = billType;
			input.SID = sID;
			input.SFullName = model.BillHeadData.STypeName;
			input.KOutID = int.Parse(model.BillHeadData.KIDOut);
			input.KOutFullName = model.BillHeadData.KTypeNameOut;
			input.BillDate = model.BillHeadData.BillDate;
			input.Maker = int.Parse(model.BillHeadData.UserID);
			input.MakerName = model.BillHeadData.UserName;
			input.DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? 0 : int.Parse(model.BillHeadData.DID);
			input.DFullName = model.BillHeadData.DTypeName;
			input.RedWord = 0;
			input.Poster = 0;
			input.Reviser = 0;
			input.WriteOff = 0;
			input.RedReason = "";
			// The timestamp is formatted to milliseconds and parsed back, so sub-millisecond
			// precision is dropped.
			input.CreateDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
			input.Period = GetPeriod(model.ZTDBName, sID);
			input.Draft = model.Draft;
			input.BID = string.IsNullOrEmpty(model.BillHeadData.BID) ? 0 : int.Parse(model.BillHeadData.BID);
			input.BFullName = model.BillHeadData.BTypeName;
			input.DealBID = string.IsNullOrEmpty(model.BillHeadData.DealBID) ? 0 : int.Parse(model.BillHeadData.DealBID);
			input.DealBName = model.BillHeadData.DealBTypeName;
			input.ARAPACID = 0;
			input.TotalQty = Convert.ToDecimal(model.BillHeadData.BillQty);
			// This header total is only a starting value: each body line processed below replaces
			// it with the running sum of detail totals.
			input.TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTaxTotal);
			input.FileIDList = "";
			input.Explain = model.BillHeadData.Explain;
			input.Comment = model.BillHeadData.Comment;
            // This and the later loss-report log calls write progress markers at error level and
            // carry no bill data.
            Logger.Error("报损单写表头数据");
			input.ImportType = 1000;
			// A non-positive edit bill number becomes -1, matching the value used for a new bill.
			if (input.BillNumberId <= 0) input.BillNumberId = -1;
            #endregion
            var eDetail = new List<LoseBillInputDetail>();
            var outStock = new StockCargoModel();
            var serial = 0;
            // Each body line is turned into one loss detail; serial supplies the zero-based
            // __RowIndex.
            foreach (var item in model.BillBodyData)
            {
                // Missing or "0" cargo locations take the out warehouse's cargo when
                // GetStockCargoInfo returns one; otherwise CargoID ends up 0.
                if (string.IsNullOrEmpty(item.CargoIDOut) || item.CargoIDOut == "0")
                {
                    outStock = GetStockCargoInfo(model.ZTDBName, item.KIDOut);
                    if (outStock != null)
                    {
                        item.CargoIDOut = outStock.CargoID;
                        item.CargoNameOut = outStock.CargoFullName;
                    }
                }
                #region 成本价
                //读取成本价
                var _outCostPrice = GetCostPrice(model.ZTDBName, int.Parse(item.PID), Convert.ToInt32(item.KIDOut), decimal.Parse(item.BaseQty));
                // Entered prices are divided by UnitRate to get base-unit prices. UnitPrice 12
                // with UnitRate 6 gives 2, and a rate of 0 throws.
                var unitPrice = decimal.Parse(item.UnitPrice) / decimal.Parse(item.UnitRate);
                var nUnitPrice = decimal.Parse(item.NUnitPrice) / decimal.Parse(item.UnitRate);
                #endregion

                #region 表身数据
                // nPrice is the cost price scaled up to the entered unit. A cost of 2.5 with
                // UnitRate 6 gives 15, which is used only when UnitPrice is zero.
                var nPrice = _outCostPrice * decimal.Parse(item.UnitRate);
                // Loss details set no NPrice, NMPrice, BillType or KFullName, unlike the other
                // out-bill. Otherwise the zero-to-cost fallbacks match: with cost 2.5, BaseQty 4
                // and Total 0, Price is 2.5 and Total is 10.
                var detailInput = new LoseBillInputDetail
                {
                    //单据详表编号 修改时为原单编号，新加为-1
                    ID = model.BillHeadData.IfEditBill == "1" ? int.Parse(item.EditDetailID) : -1,
                    //单据单据ID 修改时为原单编号，新加为-1
                    BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    __RowIndex = serial,
                    //仓库
                    KID = Convert.ToInt32(item.KIDOut),
                    //货位
                    CargoID = string.IsNullOrEmpty(item.CargoIDOut) ? 0 : int.Parse(item.CargoIDOut),
                    CargoFullName = item.CargoNameOut,
                    //产品
                    PID = int.Parse(item.PID),
                    FullName = item.PTypeName,
                    UserCode = item.PTypeCode,
                    SID = sID,
                    //计价规则
                    CostingMethod = int.Parse(item.CostingMethod),
                    //是否期初 0正常 1期初单
                    IsIni = ifIni,
                    //数量
                    Qty = decimal.Parse(item.BaseQty),
                    MQty = decimal.Parse(item.UnitQty),
                    //单价
                    Price = unitPrice == 0 ? _outCostPrice : unitPrice,
                    MPrice = decimal.Parse(item.UnitPrice) == 0 ? nPrice : decimal.Parse(item.UnitPrice),
                    Total = decimal.Parse(item.Total) == 0 ? decimal.Parse(item.BaseQty) * _outCostPrice : decimal.Parse(item.Total),
                    //辅单位编码
                    UID = int.Parse(item.UID),
                    //单位编码
                    MUID = int.Parse(item.MUID),
                    //单位换算率
                    MUnitRate = decimal.Parse(item.UnitRate),
                    //单位换算显示
                    MUnitMsg = "",
                    ItemID = 0,
                    GoodsNumber = item.GoodsNumber,
                    GoodsCostOrder = string.IsNullOrEmpty(item.GoodsCostOrder) ? 0 : int.Parse(item.GoodsCostOrder),
                    GoodsCostPrice = string.IsNullOrEmpty(item.GoodsCostPrice) ? decimal.Zero : decimal.Parse(item.GoodsCostPrice),
                    ProduceDate = item.ProduceDate,
                    ValidDate = item.ValidDate,
                    FloatUID = string.IsNullOrEmpty(item.SideUID) ? -1 : int.Parse(item.SideUID),
                    FloatUnit = item.SideUnitName ?? "",
                    FloatUnitRate = string.IsNullOrEmpty(item.SideUnitRate) ? decimal.Zero : decimal.Parse(item.SideUnitRate),
                    FloatUnitMsg = "",
                    FloatQty = string.IsNullOrEmpty(item.SideUID) ? decimal.Zero : decimal.Parse(item.SideUnitQty),
                    //序列号
                    Serial = item.Serial,
                    Remarks1 = "",
                    Remarks2 = "",
                    IfSerial = string.IsNullOrEmpty(item.IfSerial) ? 0 : int.Parse(item.IfSerial),
                    SerialLength = (item.Serial ?? "").Length,
                    //备注
                    Remarks = item.Comment,
                    RedWord = 0,
                    IsBaseUnitID = item.MUID == item.UID,
                    ShowOrder = int.Parse(item.RowNum)
                };
                Logger.Error("报损单表身写入");
                #endregion
                eDetail.Add(detailInput);
                // The header total is recomputed after every line, so it ends as the sum of all
                // line totals. With an empty body it keeps the BillTaxTotal value set in the
                // header.
                input.TotalMoney = eDetail.Sum(x => x.Total);
                serial += 1;
            }
            input.Details = eDetail;

            #region 多账户
            var multATypeList = new List<ATypeDetailEntity>();
            // A null payment list gives no account lines. Each entry's ParID is its ATypeID
            // without the last five characters, and VipId is -1 when no card ID is sent.
            if (model.BillPayDataList != null)
            foreach (var itemIn in model.BillPayDataList)
            {
                multATypeList.Add(new ATypeDetailEntity()
                {
                    AID = Convert.ToInt32(itemIn.AID),
                    ATypeID = itemIn.ATypeID,
                    AFullName = itemIn.ATypeName,
                    BillType = model.BillType,
                    VipId = string.IsNullOrEmpty(itemIn.VipID) ? -1 : int.Parse(itemIn.VipID),
                    VipCardCode = itemIn.VipCardCode,
                    VipTotal = 0,
                    PayType = 0,
                    Total = Convert.ToDecimal(itemIn.Total),
                    TotalInMoney = Convert.ToDecimal(itemIn.Total),
                    NTotalInMoney = Convert.ToDecimal(itemIn.NTotal),
                    ParID = itemIn.ATypeID.Substring(0, Math.Max(0, itemIn.ATypeID.Length - 5)),
                    Comment = itemIn.Comment
                });
            }
            Logger.Error("报损单多账户写入");
            #endregion
            // The account lines are attached before the save or post call below, which receives
            // the complete input.
            input.MultAType = multATypeList;
            // A draft is only saved. Otherwise the report is posted, and is audited under the
            // returned bill number only when the result type is MsgType.WithOk.
            if (model.Draft)
            {
                _BillResultOutput = BillService.Save(input);
            }
            else
            {
                _BillResultOutput = BillService.Pass(input);
            }
            // A non-empty error list returns immediately and no audit runs.
            if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0) return _BillResultOutput;
            // As in the other out-bill, a WithOk result from either Save or Pass leads to
            // Auditing.
            if (_BillResultOutput.Result.Type == MsgType.WithOk)
            {
                // The audit targets the bill number returned by the first call, not the -1 sent
                // for a new bill.
                input.BillNumberId = _BillResultOutput.Result.BillNumberid;
                _BillResultOutput = BillService.Auditing(input);
            }
            // The returned result is the audit result when an audit ran, otherwise the Save or
            // Pass result.
            return _BillResultOutput;
        }

    }
}
