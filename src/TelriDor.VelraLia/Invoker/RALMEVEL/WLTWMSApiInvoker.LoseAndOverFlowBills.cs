/*
 * Turns a string-based SubmitBillReqData request into a typed loss-bill or overflow-bill input and
 * submits it to the matching stock application service. Both methods follow the same path. They
 * resolve the service through Manger, bind it to the request's bill type, and build the header
 * from BillHeadData. They then build one detail per BillBodyData row, filling in cargo and
 * cost-price fallbacks, and add one account row per BillPayDataList entry. Finally they call Save
 * for drafts or Pass otherwise, then Auditing when that succeeds. Each call writes the invoker's
 * shared BillType property and _BillResultOutput field. A required field that fails to parse
 * throws before anything is submitted.
 */
using Galbenia.Dependency;
using TelriDor.VelraLia.Configurator;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.VelraLia.Invoker.Enumeration;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Basics.BasicCargos.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.Balances;
using TelriDor.Web.CoreModules.Application.Stocks.LoseBill.Dtos;
using LoseBill = TelriDor.Web.CoreModules.Application.Stocks.LoseBill;
using TelriDor.Web.CoreModules.Application.Stocks.OverFlowBill.Dtos;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using JalviTec.ORM;
using OverFlowBill = TelriDor.Web.CoreModules.Application.Stocks.OverFlowBill;

namespace TelriDor.VelraLia.Invoker.RALMEVEL
{
    public partial class WLTWMSApiInvoker : BasicInvoker, IBasicInvoker
    {
        #region  报损单
        /// <summary>
        /// 报损单
        /// </summary>
        /// <returns></returns>
        public BillResultOutput LoseBill(SubmitBillReqData model)
        {
            // Only the exact string "1" marks the bill as initial data. Any other value, including
            // null, leaves isIni false, and this flag is copied onto every detail row.
            var isIni = false;
            if (model.IsIni == "1") isIni = true;
            // The numeric bill type is cast straight to the enum and stored on the inherited
            // BillType property. That property is then used to bind the resolved service, so it
            // must be set before Bind is called.
            var billEnum = (BillType)model.BillType;
            BillType = billEnum;

            // Resolves the loss-bill service fresh for this call and binds it to the current bill
            // type. Save, Pass and Auditing below all run against this bound instance.
            var loseBillApp = Manger.Resolve<LoseBill.ILoseBillAppService>();
            loseBillApp.Bind(BillType);

            // A blank SID defaults to 2. The same sid goes into the header, every detail row and
            // the period lookup, so all of them stay consistent.
            var sid = model.BillHeadData.SID.IsNullOrWhiteSpace() ? 2 : int.Parse(model.BillHeadData.SID);

            #region initData
            // Normalises the request in place. A blank or literal "NULL" source bill type and a
            // blank price type both become "0", so later code reading these fields sees a numeric
            // string.
            if (model.BillHeadData.SourceBillType.IsNullOrWhiteSpace() || model.BillHeadData.SourceBillType == "NULL") model.BillHeadData.SourceBillType = "0";
            if (model.BillHeadData.PriceType.IsNullOrWhiteSpace()) model.BillHeadData.PriceType = "0";
            #endregion

            // Maps the header strings onto the service DTO. When IfEditBill is "1", the existing
            // bill id is parsed from EditBillNumberID; otherwise the id is -1. Optional ids such
            // as EID, DID, BID and DealBID fall back to 0 when empty, but KIDOut and UserID are
            // parsed unconditionally and throw if missing. CreateDate is formatted to milliseconds
            // and parsed back, which drops any precision finer than a millisecond.
            var inputDto = new LoseBillInput()
            {
                BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                ATID = 0,
                SkipVirtualStock = model.SkipVirtualStock,
                OtherInOutType = model.BillHeadData.BusineTypeID.IsNullOrWhiteSpace() ? 0 : int.Parse(model.BillHeadData.BusineTypeID),
                BillCode = model.BillHeadData.BillCode,
                EID = string.IsNullOrEmpty(model.BillHeadData.EID) ? 0 : int.Parse(model.BillHeadData.EID),
                EFullName = model.BillHeadData.ETypeName,
                BillType = billEnum,
                SID = sid,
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
                Period = GetPeriod( model.ZTDBName, sid),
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
            Logger.Error($"报损单写表头数据");
            inputDto.ImportType = 1000;
            // Any non-positive id, for example an edit request carrying EditBillNumberID "0", is
            // normalised to -1. This is the same value used for a new bill.
            if (inputDto.BillNumberId <= 0)
            {
                inputDto.BillNumberId = -1;
            }
            #region Detaias 报损单主表单身
            // Builds one detail per body row. index gives each row a zero-based __RowIndex,
            // separate from the caller's RowNum that becomes ShowOrder.
            var details = new List<LoseBillInputDetail>();
            var stockCargoDto = new StockCargoModel();
            var index = 0;
            foreach (var item in model.BillBodyData)
            {
                // When a row has no outgoing cargo id, or has "0", a cargo is looked up from the
                // outgoing warehouse. The row itself is mutated, so CargoID and CargoFullName
                // below read the looked-up values. If the lookup returns null, the id stays blank
                // and maps to 0.
                if (string.IsNullOrEmpty(item.CargoIDOut) || item.CargoIDOut == "0")
                {
                    stockCargoDto = GetStockCargoInfo(model.ZTDBName, item.KIDOut);
                    if (stockCargoDto != null)
                    {
                        item.CargoIDOut = stockCargoDto.CargoID;
                        item.CargoNameOut = stockCargoDto.CargoFullName;
                    }
                }
                //商品基本单位成本价
                var price = GetCostPrice(model.ZTDBName, int.Parse(item.PID), Convert.ToInt32(item.KIDOut),
                    decimal.Parse(item.BaseQty));
                var unitPrice = 0M;//非基本单位商品单价
                var nUnitPrice = 0M;//非基本单位商品成本价
                // Converts the multi-unit price to a base-unit price. For example, UnitPrice 12
                // with UnitRate 6 gives 2. A UnitRate of 0 throws DivideByZeroException.
                unitPrice = decimal.Parse(item.UnitPrice)/decimal.Parse(item.UnitRate);
                nUnitPrice = decimal.Parse(item.NUnitPrice)/decimal.Parse(item.UnitRate);
                // Scales the base-unit cost price back up to the multi unit. For example, a cost
                // price of 1.5 with UnitRate 6 gives 9. This value is used only when the caller
                // sent a zero UnitPrice.
                var _price = price*decimal.Parse(item.UnitRate);
                // Zero prices and totals from the caller fall back to cost. With UnitPrice 0, cost
                // 1.5, UnitRate 6 and BaseQty 10, the row gets Price 1.5, MPrice 9 and, if Total
                // is 0, a Total of 15. FloatQty is parsed only when SideUID is present.
                // SerialLength counts a null serial as 0. IsBaseUnitID compares the raw MUID and
                // UID strings.
                details.Add(new LoseBillInputDetail()
                {
                    ID = string.IsNullOrEmpty(item.EditDetailID) ? -1 : int.Parse(item.EditDetailID),
                    BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    __RowIndex = index,
                    KID = Convert.ToInt32(item.KIDOut),
                    CargoID = string.IsNullOrEmpty(item.CargoIDOut) ? 0 : int.Parse(item.CargoIDOut),
                    CargoFullName = item.CargoNameOut,
                    PID = int.Parse(item.PID),
                    FullName = item.PTypeName,
                    UserCode = item.PTypeCode,
                    SID = sid,
                    CostingMethod = int.Parse(item.CostingMethod),
                    IsIni = isIni,
                    Qty = decimal.Parse(item.BaseQty),
                    MQty = decimal.Parse(item.UnitQty),
                    Price = unitPrice == 0 ? price : unitPrice,//不含税单价（多单位单价/转换系数）
                    MPrice = decimal.Parse(item.UnitPrice) == 0 ? _price : decimal.Parse(item.UnitPrice),//多单位单价
                    Total = decimal.Parse(item.Total) == 0 ? decimal.Parse(item.BaseQty) * price : decimal.Parse(item.Total),
                    UID = int.Parse(item.UID),
                    MUID = int.Parse(item.MUID),
                    MUnitRate = decimal.Parse(item.UnitRate),
                    MUnitMsg = "",
                    ItemID = 0,
                    GoodsNumber = item.GoodsNumber,
                    GoodsCostOrder = (String.IsNullOrEmpty(item.GoodsCostOrder))?0: int.Parse(item.GoodsCostOrder),
                    GoodsCostPrice = (String.IsNullOrEmpty(item.GoodsCostPrice)) ? 0 : decimal.Parse(item.GoodsCostPrice),
                    ProduceDate = item.ProduceDate,
                    ValidDate = item.ValidDate,
                    FloatUID = string.IsNullOrEmpty(item.SideUID) ? -1 : int.Parse(item.SideUID),
                    FloatUnit = item.SideUnitName ?? "",
                    FloatUnitRate = string.IsNullOrEmpty(item.SideUnitRate) ? 0 : decimal.Parse(item.SideUnitRate),
                    FloatUnitMsg = "",
                    FloatQty = string.IsNullOrEmpty(item.SideUID) ? 0 : decimal.Parse(item.SideUnitQty),
                    Serial = item.Serial,
                    Remarks1 = "",
                    Remarks2 = "",
                    IfSerial = string.IsNullOrEmpty(item.IfSerial) ? 0 : int.Parse(item.IfSerial),
                    SerialLength = (item.Serial ?? "").Length,
                    Remarks = item.Comment,
                    RedWord = 0,
                    IsBaseUnitID = item.MUID == item.UID,
                    ShowOrder = int.Parse(item.RowNum)
                });
                Logger.Error($"报损单表身写入");
                // Recomputed after each row, so after the loop the header total is the sum of all
                // detail totals. The header's BillTaxTotal survives only when the body is empty.
                inputDto.TotalMoney = details.Sum(x => x.Total);
                index++;
            }
            inputDto.Details = details;
            #endregion
            #region 多账户信息
            // Each pay-data entry becomes one account row. Total and TotalInMoney both take the
            // entry's Total.
            var multAType = new List<ATypeDetailEntity>();
            foreach (var item in model.BillPayDataList)
            {
                multAType.Add(new ATypeDetailEntity()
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
                    ParID = item.ATypeID.Substring(item.ATypeID.Length - 5),
                    Comment = item.Comment

                });
            }
            Logger.Error($"报损单多账户写入");
            inputDto.MultAType = multAType;
            #endregion

            #region 保存或审核调用
            // Drafts go through Save and non-drafts through Pass. Either result is then checked
            // the same way before any auditing step.
            if (model.Draft)
            {
                _BillResultOutput = loseBillApp.Save(inputDto);
            }
            else
            {
                _BillResultOutput = loseBillApp.Pass(inputDto);
            }

            // Any reported errors end the call here, and the failed result is returned without
            // auditing.
            if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0) return _BillResultOutput;

            // On success the returned bill id replaces the -1 or edited id on the DTO, so Auditing
            // acts on the bill that was just stored. Its result replaces the save or pass result
            // as the method's return value.
            if (_BillResultOutput.Result.Type == MsgType.Suc)
            {
                inputDto.BillNumberId = _BillResultOutput.Result.BillNumberid;
                _BillResultOutput = loseBillApp.Auditing(inputDto);
            }
            #endregion
            return _BillResultOutput;
        }
        #endregion

        #region 报溢单
        /// <summary>
        /// 报溢单 
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput OverFlowBill(SubmitBillReqData model)
        {
            // Only the exact string "1" marks the overflow bill as initial data, and every detail
            // row copies this flag.
            var isIni = false;

            if (model.IsIni == "1") isIni = true;
            var billEnum = (BillType)model.BillType;

            // Sets the inherited BillType before binding the resolved overflow service, as in the
            // loss bill.
            BillType = billEnum;

            var overFlowBillApp = Manger.Resolve<OverFlowBill.IOverFlowBillAppService>();
            overFlowBillApp.Bind(BillType);

            // A blank SID defaults to 2. This sid is shared by the header, the details and the
            // period lookup.
            var sid = model.BillHeadData.SID.IsNullOrWhiteSpace() ? 2 : int.Parse(model.BillHeadData.SID);

            #region Init Data
            // The same in-place normalisation as the loss bill: a blank or "NULL" source bill type
            // and a blank price type become "0".
            if (model.BillHeadData.SourceBillType.IsNullOrWhiteSpace() || model.BillHeadData.SourceBillType == "NULL") model.BillHeadData.SourceBillType = "0";
            if (model.BillHeadData.PriceType.IsNullOrWhiteSpace()) model.BillHeadData.PriceType = "0";
            #endregion

            // Mirrors the loss-bill header, except that it uses the incoming warehouse fields
            // KIDIn and KTypeNameIn, with KIDIn parsed unconditionally. It also has no
            // SkipVirtualStock, and ImportType is set directly in the initializer.
            var inputDto = new OverFlowBillInput
            {
                BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                ATID = 0,
                OtherInOutType = model.BillHeadData.BusineTypeID.IsNullOrWhiteSpace() ? 0 : int.Parse(model.BillHeadData.BusineTypeID),
                BillCode = model.BillHeadData.BillCode,
                EID = string.IsNullOrEmpty(model.BillHeadData.EID) ? 0 : int.Parse(model.BillHeadData.EID),
                EFullName = model.BillHeadData.ETypeName,
                BillType = billEnum,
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
                ImportType = 1000
            };

            // A non-positive bill id, for example from an edit id of "0", is treated as a new bill
            // with -1.
            if (inputDto.BillNumberId <= 0)
            {
                inputDto.BillNumberId = -1;
            }
            #region Detaias 报溢单主表单身
            var details = new List<OverFlowInputDetail>();
            var stockCargoDto = new StockCargoModel();
            var index = 0;
            foreach (var item in model.BillBodyData)
            {
                // A missing or "0" incoming cargo id is filled from the incoming warehouse's cargo
                // info. The row is mutated so the detail picks up the looked-up id and name. A
                // null lookup leaves the id mapping to 0.
                if (string.IsNullOrEmpty(item.CargoIDIn) || item.CargoIDIn == "0")
                {
                    stockCargoDto = GetStockCargoInfo(model.ZTDBName, item.KIDIn);
                    if (stockCargoDto != null)
                    {
                        item.CargoIDIn = stockCargoDto.CargoID;
                        item.CargoNameIn = stockCargoDto.CargoFullName;
                    }
                }
                //商品基本单位成本价
                var price = GetCostPrice(model.ZTDBName, int.Parse(item.PID), Convert.ToInt32(item.KIDIn),
                    decimal.Parse(item.BaseQty));
                var unitPrice = 0M;//非基本单位商品单价
                var nUnitPrice = 0M;//非基本单位商品成本价
                // Divides the multi-unit price by UnitRate to get a base-unit price. For example,
                // 12 / 6 gives 2. A zero UnitRate throws DivideByZeroException.
                unitPrice = decimal.Parse(item.UnitPrice)/decimal.Parse(item.UnitRate);
                nUnitPrice = decimal.Parse(item.NUnitPrice)/decimal.Parse(item.UnitRate);
                // Unlike the loss bill, MPrice is taken as sent even when it is zero, and IfRepair
                // is fixed at 0. Price and Total still fall back to cost. For example, a zero
                // Total with BaseQty 10 and cost 1.5 gives 15.
                details.Add(new OverFlowInputDetail()
                {
                    ID = string.IsNullOrEmpty(item.EditDetailID) ? -1 : int.Parse(item.EditDetailID),
                    BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    __RowIndex = index,
                    KID = Convert.ToInt32(item.KIDIn),
                    CargoID = string.IsNullOrEmpty(item.CargoIDIn) ? 0 : int.Parse(item.CargoIDIn),
                    CargoFullName = item.CargoNameIn,
                    PID = int.Parse(item.PID),
                    FullName = item.PTypeName,
                    UserCode = item.PTypeCode,
                    SID = sid,
                    CostingMethod = int.Parse(item.CostingMethod),
                    IsIni = isIni,
                    IfRepair = 0,
                    Qty = decimal.Parse(item.BaseQty),
                    MQty = decimal.Parse(item.UnitQty),
                    Price = unitPrice == 0 ? price : unitPrice,//不含税单价（多单位单价/转换系数）
                    MPrice = decimal.Parse(item.UnitPrice),
                    Total = decimal.Parse(item.Total) == 0 ? decimal.Parse(item.BaseQty) * price : decimal.Parse(item.Total),
                    UID = int.Parse(item.UID),
                    MUID = int.Parse(item.MUID),
                    MUnitRate = decimal.Parse(item.UnitRate),
                    MUnitMsg = "",
                    ItemID = 0,
                    GoodsNumber = item.GoodsNumber,
                    GoodsCostOrder = (String.IsNullOrEmpty(item.GoodsCostOrder)) ? 0 : int.Parse(item.GoodsCostOrder),
                    GoodsCostPrice = (String.IsNullOrEmpty(item.GoodsCostPrice)) ? 0 : decimal.Parse(item.GoodsCostPrice),
                    ProduceDate = item.ProduceDate,
                    ValidDate = item.ValidDate,
                    FloatUID = string.IsNullOrEmpty(item.SideUID) ? -1 : int.Parse(item.SideUID),
                    FloatUnit = item.SideUnitName ?? "",
                    FloatUnitRate = string.IsNullOrEmpty(item.SideUnitRate) ? 0 : decimal.Parse(item.SideUnitRate),
                    FloatUnitMsg = "",
                    FloatQty = string.IsNullOrEmpty(item.SideUID) ? 0 : decimal.Parse(item.SideUnitQty),
                    Serial = item.Serial,
                    Remarks1 = "",
                    Remarks2 = "",
                    Remarks = item.Comment,
                    RedWord = 0,
                    IsBaseUnitID = item.MUID == item.UID,
                    ShowOrder = int.Parse(item.RowNum)
                });
                // Overwritten on every iteration, so the final header total equals the sum of all
                // detail totals. BillTaxTotal is kept only when there are no body rows.
                inputDto.TotalMoney = details.Sum(x => x.Total);
                index++;
            }
            inputDto.Details = details;
            #endregion
            #region 多账户信息
            // Builds one account row per pay entry, in the same way as the loss bill.
            var multAType = new List<ATypeDetailEntity>();
            foreach (var item in model.BillPayDataList)
            {
                multAType.Add(new ATypeDetailEntity()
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
                    ParID = item.ATypeID.Substring(item.ATypeID.Length - 5),
                    Comment = item.Comment
                });
            }
            inputDto.MultAType = multAType;
            #endregion

            #region 保存或审核调用
            // Save handles drafts and Pass handles everything else. Both feed the same error check
            // and auditing step.
            if (model.Draft)
            {
                _BillResultOutput = overFlowBillApp.Save(inputDto);
            }
            else
            {
                _BillResultOutput = overFlowBillApp.Pass(inputDto);
            }

            // Returns the result unchanged as soon as it carries any errors, so auditing never
            // runs on a failed save or pass.
            if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0) return _BillResultOutput;

            // After a successful save or pass, the stored bill id is copied onto the DTO and
            // Auditing runs on it. Its result becomes the return value.
            if (_BillResultOutput.Result.Type == MsgType.Suc)
            {
                inputDto.BillNumberId = _BillResultOutput.Result.BillNumberid;
                _BillResultOutput = overFlowBillApp.Auditing(inputDto);
            }
            #endregion
            return _BillResultOutput;
        }
        #endregion
    }
}
