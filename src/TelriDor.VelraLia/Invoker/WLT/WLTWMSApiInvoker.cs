/*
 * Converts a submitted bill request into transfer-bill input and runs it through an application
 * service resolved from the container. Both methods follow the same path. A non-red-word request
 * gets a header built from BillHeadData. Each body row has any missing in/out cargo location
 * filled from its warehouse. Detail rows are built, and the bill is then saved as a draft or
 * passed. If the service returns errors, they are returned at once. A result typed Save is audited
 * using the bill number it carries. Red-word requests skip all of this and go straight to the
 * service's RedWord call. Results are kept in the instance member _BillResultOutput between steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBill;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill;
using TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill.Dtos;

namespace TelriDor.VelraLia.Invoker.WLT;

public partial class WLTWMSApiInvoker : BasicInvoker, IBasicInvoker
{
    /// <summary>
    /// Builds and submits a transfer bill whose prices fall back to looked-up cost. A row with
    /// UnitPrice "0" gets Price equal to its cost price. A row with Total "0" gets Total equal to
    /// BaseQty times cost price, so BaseQty 5 at cost 3 gives 15. The header's TotalMoney is then
    /// recomputed from the rows.
    /// </summary>
    public BillResultOutput AllotBill(Dto.Input.MainBill.SubmitBillReqData model)
    {
        // The request's numeric bill type is cast without a range check and is written only into
        // the header's BillType.
        BillType billtype = (BillType)model.BillType;

        IAllotBillAppService _AllotBill = Manger.Resolve<IAllotBillAppService>();
        // The service is bound to the invoker's own BillType property, not to the local billtype
        // cast from the request.
        _AllotBill.Bind(this.BillType);

        if (!model.IsRedWord)
        {
            // An empty SID falls back to department 2. Any other value must be numeric, or
            // int.Parse throws before the header is built.
            var _SID = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);
            // When IfEditBill is "1", EditBillNumberID must parse as a long. CreateDate is
            // formatted and parsed back, which drops precision below milliseconds. Enum.Parse
            // accepts a SalePriceTypeEnum name or a numeric string, and throws on anything else.
            // Period comes from GetPeriod for the account database and the resolved SID.
            AllotBillInput FromData = new AllotBillInput
            {
                BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                ModifyAuditBill = 0,
                RedWord = 0,
                Poster = 0,
                Reviser = 0,
                WriteOff = 0,
                RedReason = "",
                CreateDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),
                SkipVirtualStock = model.SkipVirtualStock,
                PrePriceNum = (int)Enum.Parse(typeof(SalePriceTypeEnum), model.BillHeadData.PriceType),
                Period = GetPeriod(model.ZTDBName, _SID),
                Draft = model.Draft,

                //单据头信息
                DID = Convert.ToInt32(model.BillHeadData.DID),
                DFullName = model.BillHeadData.DTypeName,
                Maker = Convert.ToInt32(model.BillHeadData.UserID),
                MakerName = model.BillHeadData.UserName,
                BillDate = model.BillHeadData.BillDate,

                SID = _SID,//部门ID  
                SFullName = model.BillHeadData.STypeName,//部门全称  

                KInID = Convert.ToInt32(model.BillHeadData.KIDIn),
                KInFullName = model.BillHeadData.KTypeNameIn,
                KOutID = Convert.ToInt32(model.BillHeadData.KIDOut),
                KOutFullName = model.BillHeadData.KTypeNameOut,
                EID = Convert.ToInt32(model.BillHeadData.EID),
                EFullName = model.BillHeadData.ETypeName,
                BillType = billtype, //单据类型
                BillCode = model.BillHeadData.BillCode,
                ATID = 0, //审核类型
                TotalQty = Convert.ToDecimal(model.BillHeadData.BillQty),
                TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTotal),
                FileIDList = "",
                Explain = model.BillHeadData.Explain,
                Comment = model.BillHeadData.Comment,
            };
            FromData.ImportType = 1000;
            // Any non-positive bill number, such as 0 from an edit request, is normalised to -1.
            // As a result, every non-edit header carries the same value.
            if (FromData.BillNumberId <= 0)
            {
                FromData.BillNumberId = -1;
            }

            var details = new List<AllotBillInputDetail>();

            // These two instances are only starting values. Each row that needs a location
            // reassigns them from GetStockCargoInfo, possibly to null.
            var stockCargoInfo = new Dto.Model.StockCargoModel();
            var stockCargoInfoOut = new Dto.Model.StockCargoModel();
            int rowIndex = 0;
            // Rows of model.BillBodyData are modified in place. Filled cargo IDs and names stay on
            // the caller's objects after this method returns.
            foreach (var item in model.BillBodyData)
            {
                // An empty or "0" cargo ID counts as missing, and the warehouse's cargo location
                // is looked up instead. If the lookup returns null, the row keeps its empty or "0"
                // value, and InCargoID ends up 0 either way.
                if (string.IsNullOrEmpty(item.CargoIDIn) || item.CargoIDIn == "0")
                {
                    stockCargoInfo = GetStockCargoInfo(model.ZTDBName, item.KIDIn);
                    if (stockCargoInfo != null)
                    {
                        item.CargoIDIn = stockCargoInfo.CargoID;//货位ID
                        item.CargoNameIn = stockCargoInfo.CargoFullName;//货位全称
                    }
                }
                //仓位2
                if (string.IsNullOrEmpty(item.CargoIDOut) || item.CargoIDOut == "0")
                {
                    // This is the same fallback for the outgoing side, keyed by the row's KIDOut
                    // warehouse.
                    stockCargoInfoOut = GetStockCargoInfo(model.ZTDBName, item.KIDOut);
                    if (stockCargoInfoOut != null)
                    {
                        item.CargoIDOut = stockCargoInfoOut.CargoID;//货位ID
                        item.CargoNameOut = stockCargoInfoOut.CargoFullName;//货位全称
                    }
                }

                // Cost comes from the product, the outgoing warehouse and the base quantity. PID,
                // KIDOut and BaseQty must all parse, or the whole bill fails with an exception.
                decimal costPrice = GetCostPrice(model.ZTDBName, int.Parse(item.PID), Convert.ToInt32(item.KIDOut), decimal.Parse(item.BaseQty));

                // Prices are converted from the chosen unit to the base unit by dividing by
                // UnitRate. For example, UnitPrice 12 with UnitRate 6 gives 2. A UnitRate of "0"
                // throws DivideByZeroException.
                var priceIn = decimal.Parse(item.UnitPrice) / decimal.Parse(item.UnitRate);
                var priceOut = decimal.Parse(item.NUnitPrice) / decimal.Parse(item.UnitRate);
                // In this method, warehouses come from each row rather than from the header.
                // IsBaseUnitID compares the MUID and UID strings directly. FloatQty parses
                // SideUnitQty only when SideUID is present.
                details.Add(new AllotBillInputDetail
                {
                    ID = string.IsNullOrEmpty(item.EditDetailID) ? -1 : int.Parse(item.EditDetailID),//详细ID
                    BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    __RowIndex = rowIndex,//子表行号
                    KInID = Convert.ToInt32(item.KIDIn),//转入仓库ID
                    KInFullName = item.KTypeNameIn,//转入仓库全称
                    KOutID = Convert.ToInt32(item.KIDOut),//转出仓库ID
                    KOutFullName = item.KTypeNameOut,//转出仓库全称
                    InCargoID = string.IsNullOrEmpty(item.CargoIDIn) ? 0 : Convert.ToInt32(item.CargoIDIn),//转入货位ID
                    InCargoFullName = item.CargoNameIn,//转入货位全称
                    OutCargoID = string.IsNullOrEmpty(item.CargoIDOut) ? 0 : Convert.ToInt32(item.CargoIDOut),//转出货位ID
                    OutCargoFullName = item.CargoNameOut,//转出货位全称

                    PID = int.Parse(item.PID),//商品ID
                    FullName = item.PTypeName,//商品全称  
                    UserCode = item.PTypeCode,//商品编码

                    IsBaseUnitID = item.MUID == item.UID ? true : false,//是否基本单位
                    CostingMethod = int.Parse(item.CostingMethod),//料品核算方式

                    Qty = decimal.Parse(item.BaseQty),//基本数量
                    MQty = decimal.Parse(item.UnitQty),//单位数量
                    Price = priceIn == decimal.Zero ? costPrice : priceIn,//调入商品单价
                    MPrice = decimal.Parse(item.UnitPrice),//调入单位单价
                    Total = decimal.Parse(item.Total) == decimal.Zero
                        ? decimal.Parse(item.BaseQty) * costPrice
                        : decimal.Parse(item.Total),//调入总价
                    UID = int.Parse(item.UID),//基本单位ID
                    MUID = int.Parse(item.MUID),//当前单位ID
                    MUnitRate = decimal.Parse(item.UnitRate),//单位规格
                    MUnitMsg = "",//多单位换算描述
                    CostPrice = costPrice,//调出商品成本单价
                    CostTotal = decimal.Parse(item.BaseQty) * costPrice,//调出成本总价

                    GoodsNumber = item.GoodsNumber,//商品批号
                    GoodsCostPrice = string.IsNullOrEmpty(item.GoodsCostPrice) ? decimal.Zero : decimal.Parse(item.GoodsCostPrice),//批次成本单价
                    ProduceDate = item.ProduceDate,//生产日期
                    ValidDate = item.ValidDate,//有效期至
                    FloatUID = string.IsNullOrEmpty(item.SideUID) ? -1 : int.Parse(item.SideUID),//浮动库存当前单位
                    FloatUnit = item.SideUnitName ?? "",//浮动库存单位全称
                    FloatUnitRate = string.IsNullOrEmpty(item.SideUnitRate) ? decimal.Zero : decimal.Parse(item.SideUnitRate),//浮动库存单位规格
                    FloatUnitMsg = "",//浮动库存多单位换算描述
                    FloatQty = string.IsNullOrEmpty(item.SideUID) ? decimal.Zero : decimal.Parse(item.SideUnitQty),// 浮动库存当前单位数量                    
                    Serial = item.Serial,//序列号

                    Remarks1 = "",//备用1
                    Remarks2 = "",//备用2
                    Remarks = item.Comment,//行备注
                    RedWord = 0,
                    Draft = model.Draft,
                    SID = _SID,
                    SFullName = model.BillHeadData.STypeName,
                    ShowOrder = int.Parse(item.RowNum)
                });
                // __RowIndex is the zero-based position in the body. ShowOrder is taken separately
                // from each row's RowNum.
                rowIndex++;
            }

            // The request's BillTotal is replaced here by the sum of row totals, fallback totals
            // included. Rows totalling 15 and 20 give 35, and an empty body gives 0.
            FromData.TotalMoney = details.Sum(x => x.Total);
            FromData.Details = details;

            // A draft is only saved, while a non-draft goes through Pass.
            if (model.Draft)
            {
                _BillResultOutput = _AllotBill.Save(FromData);
            }
            else
            {
                _BillResultOutput = _AllotBill.Pass(FromData);
            }

            // Errors are returned before any auditing, so a failed save or pass is never audited.
            if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
            {
                return _BillResultOutput;
            }

            // Whichever call produced it, a result typed Save leads to auditing. The header takes
            // the bill number the service assigned so that Auditing works on the stored bill.
            // Result is dereferenced here without a null check.
            if (_BillResultOutput.Result.Type == MsgType.Save)
            {
                FromData.BillNumberId = _BillResultOutput.Result.BillNumberid;
                _BillResultOutput = _AllotBill.Auditing(FromData);
            }

            return _BillResultOutput;
        }
        else
        {
            // Red-word requests use only BillAuditRedWordParam. Header and body data are ignored,
            // and false is passed as the second argument.
            return _AllotBill.RedWord(model.BillAuditRedWordParam, false);
        }
    }

    /// <summary>
    /// Builds and submits a price-transfer bill along the same save/pass/audit path as AllotBill,
    /// with these differences. Every row takes its warehouses from the header. No cost price is
    /// looked up. Price is always UnitPrice divided by UnitRate. Each row's Total is copied from
    /// the request. The header keeps the request's BillTotal as TotalMoney.
    /// </summary>
    public BillResultOutput AllotPriceBill(Dto.Input.MainBill.SubmitBillReqData model)
    {
        BillType billtype = (BillType)model.BillType;

        IAllotPriceBillAppService _AllotPriceBill = Manger.Resolve<IAllotPriceBillAppService>();
        // The service is bound to the invoker's BillType property, as in AllotBill.
        _AllotPriceBill.Bind(this.BillType);

        if (!model.IsRedWord)
        {
            // Department 2 is again the default when SID is empty.
            var _SID = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);
            // The header fields are parsed exactly as in AllotBill, so the same inputs throw here:
            // EditBillNumberID when editing, an unknown PriceType, and non-numeric IDs.
            AllotPriceBillInput FromData = new AllotPriceBillInput
            {
                BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                ModifyAuditBill = 0,
                RedWord = 0,
                Poster = 0,
                Reviser = 0,
                WriteOff = 0,
                RedReason = "",
                CreateDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),
                SkipVirtualStock = model.SkipVirtualStock,
                PrePriceNum = (int)Enum.Parse(typeof(SalePriceTypeEnum), model.BillHeadData.PriceType),
                Period = GetPeriod(model.ZTDBName, _SID),
                Draft = model.Draft,

                DID = Convert.ToInt32(model.BillHeadData.DID),
                DFullName = model.BillHeadData.DTypeName,
                Maker = Convert.ToInt32(model.BillHeadData.UserID),
                MakerName = model.BillHeadData.UserName,
                BillDate = model.BillHeadData.BillDate,

                SID = _SID,//部门ID  
                SFullName = model.BillHeadData.STypeName,//部门全称 

                KInID = Convert.ToInt32(model.BillHeadData.KIDIn),//仓库ID
                KInFullName = model.BillHeadData.KTypeNameIn,//仓库全称
                KOutID = Convert.ToInt32(model.BillHeadData.KIDOut),//仓库ID
                KOutFullName = model.BillHeadData.KTypeNameOut,//仓库全称
                EID = Convert.ToInt32(model.BillHeadData.EID),
                EFullName = model.BillHeadData.ETypeName,
                BillType = billtype, //单据类型
                BillCode = model.BillHeadData.BillCode,
                ATID = 0, //审核类型
                TotalQty = Convert.ToDecimal(model.BillHeadData.BillQty),
                TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTotal),
                FileIDList = "",
                Explain = model.BillHeadData.Explain,
                Comment = model.BillHeadData.Comment,
            };
            FromData.ImportType = 1000;
            // Non-positive bill numbers collapse to -1 here as well.
            if (FromData.BillNumberId <= 0)
            {

                FromData.BillNumberId = -1;
            }

            var details = new List<AllotPriceBillInputDetail>();

            var stockCargoInfo = new Dto.Model.StockCargoModel();
            var stockCargoInfoOut = new Dto.Model.StockCargoModel();
            int rowIndex = 0;
            // Cargo fallback works as in AllotBill and likewise writes the filled locations back
            // onto the caller's rows.
            foreach (var item in model.BillBodyData)
            {
                if (string.IsNullOrEmpty(item.CargoIDIn) || item.CargoIDIn == "0")
                {
                    stockCargoInfo = GetStockCargoInfo(model.ZTDBName, item.KIDIn);
                    if (stockCargoInfo != null)
                    {
                        item.CargoIDIn = stockCargoInfo.CargoID;//货位ID
                        item.CargoNameIn = stockCargoInfo.CargoFullName;//货位全称
                    }
                }
                //仓位2
                if (string.IsNullOrEmpty(item.CargoIDOut) || item.CargoIDOut == "0")
                {
                    stockCargoInfoOut = GetStockCargoInfo(model.ZTDBName, item.KIDOut);
                    if (stockCargoInfoOut != null)
                    {
                        item.CargoIDOut = stockCargoInfoOut.CargoID;//货位ID
                        item.CargoNameOut = stockCargoInfoOut.CargoFullName;//货位全称
                    }
                }

                // Row warehouses repeat the header's KIDIn and KIDOut, so any warehouse values on
                // the row are not used here.
                details.Add(new AllotPriceBillInputDetail
                {
                    ID = string.IsNullOrEmpty(item.EditDetailID) ? -1 : int.Parse(item.EditDetailID),//详细ID
                    BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    __RowIndex = rowIndex,//子表行号
                    KInID = Convert.ToInt32(model.BillHeadData.KIDIn),//转入仓库ID
                    KInFullName = model.BillHeadData.KTypeNameIn,//转入仓库全称
                    KOutID = Convert.ToInt32(model.BillHeadData.KIDOut),//转出仓库ID
                    KOutFullName = model.BillHeadData.KTypeNameOut,//转出仓库全称
                    InCargoID = string.IsNullOrEmpty(item.CargoIDIn) ? 0 : Convert.ToInt32(item.CargoIDIn),//转入货位ID
                    InCargoFullName = item.CargoNameIn,//转入货位全称
                    OutCargoID = string.IsNullOrEmpty(item.CargoIDOut) ? 0 : Convert.ToInt32(item.CargoIDOut),//转出货位ID
                    OutCargoFullName = item.CargoNameOut,//转出货位全称

                    PID = int.Parse(item.PID),//商品ID
                    FullName = item.PTypeName,//商品全称  
                    UserCode = item.PTypeCode,//商品编码

                    IsBaseUnitID = item.MUID == item.UID ? true : false,//是否基本单位
                    CostingMethod = int.Parse(item.CostingMethod),//料品核算方式

                    Qty = decimal.Parse(item.BaseQty),//基本数量
                    MQty = decimal.Parse(item.UnitQty),//单位数量
                    Price = decimal.Parse(item.UnitPrice) / decimal.Parse(item.UnitRate),//调入商品单价
                    MPrice = decimal.Parse(item.UnitPrice),//调入单位单价
                    UID = int.Parse(item.UID),//基本单位ID
                    MUID = int.Parse(item.MUID),//当前单位ID
                    MUnitRate = decimal.Parse(item.UnitRate),//单位规格
                    MUnitMsg = "",//多单位换算描述                    
                    GoodsNumber = item.GoodsNumber,//商品批号
                    GoodsCostPrice = string.IsNullOrEmpty(item.GoodsCostPrice) ? decimal.Zero : decimal.Parse(item.GoodsCostPrice),//批次成本单价
                    ProduceDate = item.ProduceDate,//生产日期
                    ValidDate = item.ValidDate,//有效期至
                    FloatUID = string.IsNullOrEmpty(item.SideUID) ? -1 : int.Parse(item.SideUID),//浮动库存当前单位
                    FloatUnit = item.SideUnitName ?? "",//浮动库存单位全称
                    FloatUnitRate = string.IsNullOrEmpty(item.SideUnitRate) ? decimal.Zero : decimal.Parse(item.SideUnitRate),//浮动库存单位规格
                    FloatUnitMsg = "",//浮动库存多单位换算描述
                    FloatQty = string.IsNullOrEmpty(item.SideUID) ? decimal.Zero : decimal.Parse(item.SideUnitQty),// 浮动库存当前单位数量                    
                    Serial = item.Serial,//序列号

                    Remarks1 = "",//备用1
                    Remarks2 = "",//备用2
                    Remarks = item.Comment,//行备注
                    RedWord = 0,
                    Draft = model.Draft,
                    SID = _SID,
                    SFullName = model.BillHeadData.STypeName,
                    Total = Convert.ToDecimal(item.Total),
                    ShowOrder = int.Parse(item.RowNum)
                });
                rowIndex++;
            }
            // TotalMoney is not recomputed from the rows. It stays at the value parsed from
            // BillHeadData.BillTotal.
            FromData.Details = details;

            // Draft and non-draft are routed to Save and Pass, as in AllotBill.
            if (model.Draft)
            {
                _BillResultOutput = _AllotPriceBill.Save(FromData);
            }
            else
            {
                _BillResultOutput = _AllotPriceBill.Pass(FromData);
            }

            // Any reported error ends the call before auditing.
            if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
            {
                return _BillResultOutput;
            }

            // A result typed Save is audited under the bill number the service assigned.
            if (_BillResultOutput.Result.Type == MsgType.Save)
            {
                FromData.BillNumberId = _BillResultOutput.Result.BillNumberid;
                _BillResultOutput = _AllotPriceBill.Auditing(FromData);
            }

            return _BillResultOutput;
        }
        else
        {
            // This is the same red-word reversal as in AllotBill, using only
            // BillAuditRedWordParam.
            return _AllotPriceBill.RedWord(model.BillAuditRedWordParam, false);
        }
    }
}
