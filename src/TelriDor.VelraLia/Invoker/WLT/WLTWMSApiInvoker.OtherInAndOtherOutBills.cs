/*
 * Turns a submitted bill request into an "other in" or "other out" stock bill and sends it to a
 * bill application service that is resolved from the Manger container. Each method sets the
 * inherited BillType, binds the service to it, and then takes one of two paths. A red-word request
 * goes straight to RedWord. Any other request builds a header, detail lines and account lines from
 * the request, then calls Save for a draft or Pass otherwise, and calls Auditing if the result
 * type is Save. The out-bill method also fills zero prices from the stock cost price, and keeps
 * its result in the shared _BillResultOutput field rather than a local.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.Helper;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Stocks.OtherInBill;
using TelriDor.Web.CoreModules.Application.Stocks.OtherInBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill;
using TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;

namespace TelriDor.VelraLia.Invoker.WLT;
public partial class WLTWMSApiInvoker : BasicInvoker, IBasicInvoker
{
    #region 其他出入库

    /// <summary>
    /// 其他入库单
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    public BillResultOutput OtherInBill(
        SubmitBillReqData model)
    {
        // Only the exact string "1" sets isIni; null, empty or any other value leaves it false,
        // and this flag is copied into every detail line.
        var isIni = false;
        if (model.IsIni == "1")
        {
            isIni = true;
        }

        // Starts with an empty handle result so the variable is never null; the red-word branch
        // returns without using it.
        var reviseResult = new BillResultOutput(new BillHandleResult());

        // The cast does not check the range, so an integer with no named BillType member still
        // passes through unchanged.
        var billType = (BillType)model.BillType;

        // The inherited BillType property is set before Bind, so the instance keeps the type of
        // the most recent bill it handled.
        BillType = billType;

        // A fresh service is resolved on each call, and Bind is called before any Save, Pass,
        // Auditing or RedWord call on it, on both branches.
        var appService = Manger.Resolve<IOtherInBillAppService>();
        appService.Bind(BillType);

        // Red-word requests skip all header, body and account mapping and pass only
        // BillAuditRedWordParam to the service.
        if (!model.IsRedWord)
        {
            // An empty SID becomes 2; any other value must be an integer or int.Parse throws. The
            // same SID goes into the header, every detail line and the GetPeriod lookup.
            var SID = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);

            // The literal text "NULL" is treated like an empty value. The change is written back
            // onto the caller's model, not onto a copy.
            if (string.IsNullOrEmpty(model.BillHeadData.SourceBillType) || model.BillHeadData.SourceBillType == "NULL")
            {
                model.BillHeadData.SourceBillType = "0";
            }

            // PriceType is defaulted to "0" in place, the same way as SourceBillType.
            if (string.IsNullOrEmpty(model.BillHeadData.PriceType))
            {
                model.BillHeadData.PriceType = "0";
            }

            // For an edit (IfEditBill "1"), EditBillNumberID must parse as a long; otherwise the
            // bill number is -1. Optional IDs such as EID, DID, BID and DealBID become 0 when
            // empty, but KIDIn and UserID are parsed with no fallback. CreateDate is formatted to
            // milliseconds and parsed back, which drops any finer precision from DateTime.Now.
            var input = new OtherInBillInput
            {
                //单据基本信息
                BillNumberID =
                    model.BillHeadData.IfEditBill == "1"
                        ? long.Parse(model.BillHeadData.EditBillNumberID)
                        : -1,
                ATID = 0,
                OtherInOutType = Convert.ToInt32(model.BillHeadData.BusineTypeID),
                BillCode = model.BillHeadData.BillCode,
                EID = string.IsNullOrEmpty(model.BillHeadData.EID)
                    ? 0
                    : int.Parse(model.BillHeadData.EID),
                EFullName = model.BillHeadData.ETypeName,
                BillType = billType,
                SID = SID,
                SFullName = model.BillHeadData.STypeName,
                KInID = int.Parse(model.BillHeadData.KIDIn),
                KInFullName = model.BillHeadData.KTypeNameIn,
                BillDate = model.BillHeadData.BillDate,
                Maker = int.Parse(model.BillHeadData.UserID),
                MakerName = model.BillHeadData.UserName,
                DID = string.IsNullOrEmpty(model.BillHeadData.DID)
                    ? 0
                    : int.Parse(model.BillHeadData.DID),
                DFullName = model.BillHeadData.DTypeName,
                RedWord = 0,
                Poster = 0,
                Reviser = 0,
                WriteOff = 0,
                RedReason = "",
                CreateDate = Convert.ToDateTime(DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss.fff")),
                Period = GetPeriod(model.ZTDBName, SID),
                Draft = model.Draft,
                BID = string.IsNullOrEmpty(model.BillHeadData.BID)
                    ? 0
                    : int.Parse(model.BillHeadData.BID),
                BFullName = model.BillHeadData.BTypeName,
                DealBID = string.IsNullOrEmpty(model.BillHeadData.DealBID)
                    ? 0
                    : int.Parse(model.BillHeadData.DealBID),
                DealBName = model.BillHeadData.DealBTypeName,
                ARAPACID = 0,
                TotalQty = Convert.ToDecimal(model.BillHeadData.BillQty),
                TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTaxTotal),
                FileIDList = "",
                Explain = model.BillHeadData.Explain,
                Comment = model.BillHeadData.Comment,
                UserDefineIndex = BillHeadUserDefine(model.ZTDBName, model.BillHeadData.AppBillID, model.BillType)

            };

            // ImportType is always 1000. An edit whose EditBillNumberID parses to 0 or a negative
            // number is reset to -1, so every non-positive bill number reaches the service as -1.
            input.ImportType = 1000; //发单平台类型
            if (input.BillNumberID <= 0)
            {
                input.BillNumberID = -1;
            }

            //单据表体
            var details = new List<OtherInBillInputDetail>();

            // One StockCargoModel variable is shared by all iterations and is replaced only for
            // lines that carry no cargo ID.
            var stockModel = new StockCargoModel();

            // i is the zero-based position of the line in BillBodyData and becomes __RowIndex. The
            // display order comes separately from the line's own RowNum.
            var i = 0;
            // Each body line produces exactly one detail, in the same order as the request.
            foreach (var item in model.BillBodyData)
            {
                //没有传货位ID，取默认货位
                if (string.IsNullOrEmpty(item.CargoIDIn) || item.CargoIDIn == "0")
                {
                    // The default cargo is looked up by account database and warehouse. If the
                    // lookup returns null, CargoIDIn stays empty or "0", and both of those give
                    // CargoID 0 below.
                    stockModel = GetStockCargoInfo
                        (model.ZTDBName, item.KIDIn);
                    if (stockModel != null)
                    {
                        item.CargoIDIn = stockModel.CargoID;
                        item.CargoNameIn = stockModel.CargoFullName;
                    }
                }

                // Price turns the multi-unit price into a base-unit price. For example, UnitPrice
                // 12 with UnitRate 6 gives Price 2, while MPrice keeps 12. A UnitRate of "0"
                // throws DivideByZeroException. FloatQty depends on SideUID, so a line with
                // SideUID but an empty SideUnitQty fails to parse. IsBaseUnitID compares the raw
                // MUID and UID strings.
                var detail = new OtherInBillInputDetail
                {
                    //表格内容
                    ID =
                        string.IsNullOrEmpty(item.EditDetailID)
                            ? -1
                            : int.Parse(item.EditDetailID), //明细分录号
                    BillNumberID =
                        model.BillHeadData.IfEditBill == "1"
                            ? long.Parse(model.BillHeadData.EditBillNumberID)
                            : -1,
                    __RowIndex = i, //排序号/行号 （应该是当前条明细的索引号）
                    BillType = model.BillType, //单据类型
                    KID = Convert.ToInt32(item.KIDIn), //仓库ID
                    KFullName = item.KTypeNameIn, //仓库名称
                    CargoID =
                        string.IsNullOrEmpty(item.CargoIDIn) ? 0 : int.Parse(item.CargoIDIn), //货位ID
                    CargoFullname = item.CargoNameIn, //货位名称
                    PID = int.Parse(item.PID), //商品ID
                    FullName = item.PTypeName, //商品描述
                    UserCode = item.PTypeCode, //商品代码
                    SID = SID, //供应商ID
                    CostingMethod = int.Parse(item.CostingMethod),
                    IsIni = isIni,
                    Qty = decimal.Parse(item.BaseQty), //数量
                    MQty = decimal.Parse(item.UnitQty), //多单位数量
                    Price = decimal.Parse(item.UnitPrice) / decimal.Parse(item.UnitRate), //单价
                    NPrice = decimal.Parse(item.NUnitPrice) / decimal.Parse(item.UnitRate),
                    MPrice = decimal.Parse(item.UnitPrice),
                    Total = decimal.Parse(item.Total), //金额
                    UID = int.Parse(item.UID), //计量单位ID
                    MUID = int.Parse(item.MUID), //多单位ID
                    MUnitRate = decimal.Parse(item.UnitRate), //多单位换算率 (基本比多)
                    MUnitMsg = "", //多单位提示消息
                    ItemID = 0, //自定义分类ID
                    GoodsNumber = item.GoodsNumber, //批号
                    GoodsCostOrder =
                        string.IsNullOrEmpty(item.GoodsCostOrder)
                            ? 0
                            : int.Parse(item.GoodsCostOrder), //入库单批次号
                    GoodsCostPrice =
                        string.IsNullOrEmpty(item.GoodsCostPrice)
                            ? 0
                            : decimal.Parse(item.GoodsCostPrice),
                    ProduceDate = item.ProduceDate, //生产日期(批属性)
                    ValidDate = item.ValidDate, //最后有效日期(批属性)
                    FloatUID =
                        string.IsNullOrEmpty(item.SideUID) ? -1 : int.Parse(item.SideUID),
                    //辅助计量单位ID
                    FloatUnit = item.SideUnitName ?? "", //辅助计量单位
                    FloatUnitRate =
                        string.IsNullOrEmpty(item.SideUnitRate)
                            ? 0
                            : decimal.Parse(item.SideUnitRate), //辅助换算率
                    FloatUnitMsg = "",
                    FloatQty =
                        string.IsNullOrEmpty(item.SideUID)
                            ? 0
                            : decimal.Parse(item.SideUnitQty), //辅助零售量
                    Serial = item.Serial, //序列号
                    Remarks1 = "", //备用字段
                    Remarks2 = "", //备用字段
                    IfSerial =
                        string.IsNullOrEmpty(item.IfSerial) ? 0 : int.Parse(item.IfSerial), //是否序列号商品
                    SerialLength =
                        string.IsNullOrEmpty(item.Serial) ? 0 : item.Serial.Length, //序列号长度
                    Remarks = item.Comment, //备注
                    RedWord = 0, //0正常单据 1红色单据
                    IsBaseUnitID = item.MUID == item.UID ? true : false,
                    ShowOrder = int.Parse(item.RowNum)
                };
                // The detail keeps the cargo ID that was written back onto the request item when a
                // default was used.
                details.Add(detail);
                i++;
            }

            //多账户账户
            var mulAccount = new List<ATypeDetailEntity>();
            // Each payment entry becomes one account line, with bank.Total used for both Total and
            // TotalInMoney. An empty VipID becomes -1. ParID is the last five characters of
            // ATypeID, so a shorter ATypeID makes Substring throw ArgumentOutOfRangeException.
            foreach (var bank in model.BillPayDataList)
            {
                var atypedetail = new ATypeDetailEntity
                {
                    AID = Convert.ToInt32(bank.AID),
                    ATypeID = bank.ATypeID,
                    AFullName = bank.ATypeName,
                    BillType = model.BillType,
                    VipId = string.IsNullOrEmpty(bank.VipID) ? -1 : int.Parse(bank.VipID),
                    VipCardCode = bank.VipCardCode,
                    VipTotal = 0,
                    PayType = 0,
                    Total = Convert.ToDecimal(bank.Total),
                    TotalInMoney = Convert.ToDecimal(bank.Total),
                    NTotalInMoney = Convert.ToDecimal(bank.NTotal),
                    ParID = bank.ATypeID.Substring(bank.ATypeID.Length - 5),
                    Comment = bank.Comment
                };

                mulAccount.Add(atypedetail);
            }

            // The details and accounts are attached only after both loops finish, so the
            // serialized input below holds the full bill.
            input.Details = details;

            input.MultAType = mulAccount;
            Logger.Info("提交其它入库单json：" + JsonConvert.SerializeObject(input));

            // The Draft flag alone decides between Save and Pass. The same input object, with its
            // -1 or edit bill number, goes to either call.
            if (model.Draft)
            {
                reviseResult = appService.Save(input);
            }
            else
            {
                reviseResult = appService.Pass(input);
            }

            Logger.Info("提交其它入库单返回json：" + JsonConvert.SerializeObject(reviseResult));

            // When the service reports any error, the result is returned as-is and no audit is
            // attempted.
            if (reviseResult.Errors != null && reviseResult.Errors.Count > 0)
            {
                //api执行不成功直接返回
                return reviseResult;
            }

            // A Save result type triggers an audit of the same input. The audit uses the bill
            // number the service just assigned in place of the -1 placeholder, so a saved draft is
            // audited straight away. If Result were null, this line would throw.
            if (reviseResult.Result.Type == MsgType.Save)
            {
                input.BillNumberID = reviseResult.Result.BillNumberid;
                reviseResult = appService.Auditing(input);
            }

            return reviseResult;
        }

        // Red-word handling returns the service result directly; nothing from the header or body
        // is read on this path.
        return appService.RedWord(model.BillAuditRedWordParam);
    }

    /// <summary>
    /// 其他出库单
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    public BillResultOutput OtherOutBill(
        SubmitBillReqData model)
    {
        // The same "1" rule as for in-bills sets isIni for every outgoing detail line.
        var isIni = false;
        if (model.IsIni == "1")
        {
            isIni = true;
        }

        var billType = (BillType)model.BillType;

        BillType = billType;

        // The out-bill service is resolved and bound in the same order as for in-bills, before the
        // red-word branch is chosen.
        var appService = Manger.Resolve<IOtherOutBillAppService>();

        appService.Bind(BillType);

        if (!model.IsRedWord)
        {
            // The empty checks here use the IsNullOrWhiteSpace extension rather than
            // string.IsNullOrEmpty. An empty SID still defaults to 2 and feeds the header, the
            // detail lines and GetPeriod.
            var SID = model.BillHeadData.SID.IsNullOrWhiteSpace() ? 2 : int.Parse(model.BillHeadData.SID);

            if (model.BillHeadData.SourceBillType.IsNullOrWhiteSpace() || model.BillHeadData.SourceBillType == "NULL")
            {
                model.BillHeadData.SourceBillType = "0";
            }

            if (model.BillHeadData.PriceType.IsNullOrWhiteSpace())
            {
                model.BillHeadData.PriceType = "0";
            }

            // The header adds SkipVirtualStock and the outgoing warehouse KIDOut, which is parsed
            // with no fallback. The TotalMoney set here from BillTaxTotal is replaced after the
            // detail loop.
            var input = new OtherOutBillInput
            {
                //单据基本信息
                BillNumberID =
                    model.BillHeadData.IfEditBill == "1"
                        ? long.Parse(model.BillHeadData.EditBillNumberID)
                        : -1,
                ATID = 0,
                OtherInOutType = Convert.ToInt32(model.BillHeadData.BusineTypeID),
                BillCode = model.BillHeadData.BillCode,
                EID = string.IsNullOrEmpty(model.BillHeadData.EID)
                    ? 0
                    : int.Parse(model.BillHeadData.EID),
                EFullName = model.BillHeadData.ETypeName,
                BillType = billType,
                SID = SID,
                SkipVirtualStock = model.SkipVirtualStock,
                SFullName = model.BillHeadData.STypeName,
                KOutID = int.Parse(model.BillHeadData.KIDOut),
                KOutFullName = model.BillHeadData.KTypeNameOut,
                BillDate = model.BillHeadData.BillDate,
                Maker = int.Parse(model.BillHeadData.UserID),
                MakerName = model.BillHeadData.UserName,
                DID = string.IsNullOrEmpty(model.BillHeadData.DID)
                    ? 0
                    : int.Parse(model.BillHeadData.DID),
                DFullName = model.BillHeadData.DTypeName,
                RedWord = 0,
                Poster = 0,
                Reviser = 0,
                WriteOff = 0,
                RedReason = "",
                CreateDate = Convert.ToDateTime(DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss.fff")),
                Period = GetPeriod(model.ZTDBName, SID),
                Draft = model.Draft,
                BID = string.IsNullOrEmpty(model.BillHeadData.BID)
                    ? 0
                    : int.Parse(model.BillHeadData.BID),
                BFullName = model.BillHeadData.BTypeName,
                DealBID = string.IsNullOrEmpty(model.BillHeadData.DealBID)
                    ? 0
                    : int.Parse(model.BillHeadData.DealBID),
                DealBName = model.BillHeadData.DealBTypeName,
                ARAPACID = 0,
                TotalQty = Convert.ToDecimal(model.BillHeadData.BillQty),
                TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTaxTotal),
                FileIDList = "",
                Explain = model.BillHeadData.Explain,
                Comment = model.BillHeadData.Comment,
                UserDefineIndex = BillHeadUserDefine(model.ZTDBName, model.BillHeadData.AppBillID, model.BillType)
            };

            // The fixed ImportType and the mapping of non-positive bill numbers to -1 match the
            // in-bill path.
            input.ImportType = 1000; //发单平台类型
            if (input.BillNumberID <= 0)
            {
                input.BillNumberID = -1;
            }


            //单据表体
            var details = new List<OtherOutBillInputDetail>();
            // stockModel keeps the last default-cargo lookup across lines and is reassigned only
            // for lines with no outgoing cargo ID.
            var stockModel = new StockCargoModel();
            var i = 0;
            foreach (var item in model.BillBodyData)
            {
                //没有传货位ID，取默认货位
                if (string.IsNullOrEmpty(item.CargoIDOut) || item.CargoIDOut == "0")
                {
                    // When a default cargo is found, its ID and name are written onto the request
                    // item, so the detail built below picks them up.
                    stockModel = GetStockCargoInfo
                        (model.ZTDBName, item.KIDOut);
                    if (stockModel != null)
                    {
                        item.CargoIDOut = stockModel.CargoID;
                        item.CargoNameOut = stockModel.CargoFullName;
                    }
                }

                // The cost price is fetched for every line, whether or not prices are present,
                // using the product, outgoing warehouse and base quantity. It is used only as a
                // fallback for zero values.
                var costPrice2 = GetCostPrice
                    (model.ZTDBName, int.Parse(item.PID), Convert.ToInt32(item.KIDOut),
                        decimal.Parse(item.BaseQty));

                // Both unit prices are divided by UnitRate to get base-unit prices, so a UnitRate
                // of "0" throws here before any fallback applies.
                var price = decimal.Parse(item.UnitPrice) / decimal.Parse(item.UnitRate);
                var nPrice = decimal.Parse(item.NUnitPrice) / decimal.Parse(item.UnitRate);
                var total = decimal.Parse(item.Total);

                // Each zero value falls back on its own. For example, with BaseQty 10, UnitPrice
                // 0, Total 0 and a cost price of 3.5, Price becomes 3.5 and the total becomes 35.
                if (price == 0)
                {
                    price = costPrice2;
                }

                if (nPrice == 0)
                {
                    nPrice = costPrice2;
                }

                // The fallback total uses the base quantity, not the multi-unit quantity, because
                // costPrice2 is a base-unit price.
                if (total == 0)
                {
                    total = decimal.Parse(item.BaseQty) * costPrice2;
                }

                // MPrice and NMPrice fall back to the cost price multiplied by UnitRate; a cost of
                // 3.5 with UnitRate 6 gives 21. The warehouse name field takes KTypeCodeOut, and
                // the other fields follow the same empty-value defaults as the in-bill lines.
                var detail = new OtherOutBillInputDetail
                {
                    //表格内容
                    ID =
                        string.IsNullOrEmpty(item.EditDetailID)
                            ? -1
                            : int.Parse(item.EditDetailID), //明细分录号
                    BillNumberID =
                        model.BillHeadData.IfEditBill == "1"
                            ? long.Parse(model.BillHeadData.EditBillNumberID)
                            : -1,
                    __RowIndex = i, //排序号/行号 （应该是当前条明细的索引号）
                    BillType = model.BillType, //单据类型
                    KID = Convert.ToInt32(item.KIDOut), //仓库ID
                    KFullName = item.KTypeCodeOut, //仓库名称
                    CargoID =
                        string.IsNullOrEmpty(item.CargoIDOut)
                            ? 0
                            : int.Parse(item.CargoIDOut), //货位ID
                    CargoFullName = item.CargoNameOut, //货位名称
                    PID = int.Parse(item.PID), //商品ID
                    FullName = item.PTypeName, //商品描述
                    UserCode = item.PTypeCode, //商品代码
                    SID = SID, //供应商ID
                    CostingMethod = int.Parse(item.CostingMethod),
                    IsIni = isIni,
                    Qty = decimal.Parse(item.BaseQty), //数量
                    MQty = decimal.Parse(item.UnitQty), //多单位数量
                    Price = price, //单价
                    NPrice = nPrice, //不含税单价
                    MPrice = decimal.Parse(item.UnitPrice) == 0
                        ? costPrice2 * decimal.Parse(item.UnitRate)
                        : decimal.Parse(item.UnitPrice),
                    NMPrice = decimal.Parse(item.NUnitPrice) == 0
                        ? costPrice2 * decimal.Parse(item.UnitRate)
                        : decimal.Parse(item.NUnitPrice),
                    Total = total, //金额
                    UID = int.Parse(item.UID), //计量单位ID
                    MUID = int.Parse(item.MUID), //多单位ID
                    MUnitRate = decimal.Parse(item.UnitRate), //多单位换算率 (基本比多)
                    MUnitMsg = "", //多单位提示消息
                    ItemID = 0, //自定义分类ID
                    GoodsNumber = item.GoodsNumber, //批号
                    GoodsCostOrder =
                        string.IsNullOrEmpty(item.GoodsCostOrder)
                            ? 0
                            : int.Parse(item.GoodsCostOrder), //入库单批次号
                    GoodsCostPrice =
                        string.IsNullOrEmpty(item.GoodsCostPrice)
                            ? 0
                            : decimal.Parse(item.GoodsCostPrice),
                    ProduceDate = item.ProduceDate, //生产日期(批属性)
                    ValidDate = item.ValidDate, //最后有效日期(批属性)
                    FloatUID =
                        string.IsNullOrEmpty(item.SideUID) ? -1 : int.Parse(item.SideUID),
                    //辅助计量单位ID
                    FloatUnit = item.SideUnitName ?? "", //辅助计量单位
                    FloatUnitRate =
                        string.IsNullOrEmpty(item.SideUnitRate)
                            ? 0
                            : decimal.Parse(item.SideUnitRate), //辅助换算率
                    FloatUnitMsg = "",
                    FloatQty =
                        string.IsNullOrEmpty(item.SideUID)
                            ? 0
                            : decimal.Parse(item.SideUnitQty), //辅助零售量
                    Serial = item.Serial, //序列号
                    Remarks1 = "", //备用字段
                    Remarks2 = "", //备用字段
                    IfSerial =
                        string.IsNullOrEmpty(item.IfSerial) ? 0 : int.Parse(item.IfSerial), //是否序列号商品
                    SerialLength =
                        string.IsNullOrEmpty(item.Serial) ? 0 : item.Serial.Length, //序列号长度
                    Remarks = item.Comment, //备注
                    RedWord = 0, //0正常单据 1红色单据
                    IsBaseUnitID = item.MUID == item.UID ? true : false,
                    ShowOrder = int.Parse(item.RowNum)
                };
                // Each line is added with its possibly cost-filled price and total, and these
                // values feed the header sum below.
                details.Add(detail);
                i++;
            }

            // The header total becomes the sum of the line totals, replacing BillTaxTotal. For
            // example, lines of 35 and 20 give 55, including any totals filled from cost.
            input.TotalMoney = details.Sum(x => x.Total);

            //单据表体
            input.Details = details;

            //多账户账户
            var mulAccount = new List<ATypeDetailEntity>();
            // Account lines are built exactly as for in-bills, including the five-character ParID
            // that throws when ATypeID is shorter.
            foreach (var bank in model.BillPayDataList)
            {
                var atypedetail = new ATypeDetailEntity()
                {
                    AID = Convert.ToInt32(bank.AID),
                    ATypeID = bank.ATypeID,
                    AFullName = bank.ATypeName,
                    BillType = model.BillType,
                    VipId = string.IsNullOrEmpty(bank.VipID) ? -1 : int.Parse(bank.VipID),
                    VipCardCode = bank.VipCardCode,
                    VipTotal = 0,
                    PayType = 0,
                    Total = Convert.ToDecimal(bank.Total),
                    TotalInMoney = Convert.ToDecimal(bank.Total),
                    NTotalInMoney = Convert.ToDecimal(bank.NTotal),
                    ParID = bank.ATypeID.Substring(bank.ATypeID.Length - 5),
                    Comment = bank.Comment
                };

                mulAccount.Add(atypedetail);
            }
            // The input is logged before MultAType is attached, so the logged JSON does not
            // include the account lines.
            Logger.Error("其他出库单json:" + input.ToJsonString());
            input.MultAType = mulAccount;
            // The service result is stored in the instance field _BillResultOutput, so it stays on
            // the invoker after the method returns.
            if (model.Draft)
            {
                _BillResultOutput = appService.Save(input);
            }
            else
            {
                _BillResultOutput = appService.Pass(input);
            }

            // Any error in the result ends the call here, and the audit step is skipped.
            if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
            {
                //api执行不成功直接返回
                return _BillResultOutput;
            }

            // As for in-bills, a Save result type is followed by an audit of the same input, using
            // the bill number the service returned.
            if (_BillResultOutput.Result.Type == MsgType.Save)
            {
                input.BillNumberID = _BillResultOutput.Result.BillNumberid;
                _BillResultOutput = appService.Auditing(input);
            }

            // The returned object is the same one held in _BillResultOutput.
            return _BillResultOutput;
        }

        // Red-word out-bills go straight to RedWord and do not touch _BillResultOutput.
        return appService.RedWord(model.BillAuditRedWordParam);
    }

    #endregion
}
