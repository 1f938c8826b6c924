/*
 * Validates a packet bill (a bill with outbound and inbound detail rows) before it is saved and
 * returns the first problem it finds as a one-item result list, or null when there is nothing to
 * report. Outbound rows are checked first, then inbound rows, then the rules that apply only when
 * PacketDiff is 1. Each row goes through a fixed chain: the injected product, stock and cargo
 * validators, the shared CommonAppValidator checks, then local checks on quantities and, for
 * inbound rows, on cost price and amount. Errors are tagged with grid classify 1 for the outbound
 * grid and 0 for the inbound grid, and row numbers are the zero-based __RowIndex plus one.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Common.Validation;

namespace TelriDor.Web.CoreModules.Application.Stocks.PacketBill.Dtos.Validation
{
   /// <summary>
   /// Stops at the first error rather than collecting all of them, so a bill with several bad rows
   /// only reports the earliest failing check in the order below.
   /// </summary>
   public class PacketBillDetailValidator:ValidatorBase
    {
        /// <summary>
        /// Used in two ways: passed as the factory itself to the CommonAppValidator checks, and
        /// asked for a fresh context through Create() for the domain validator and for every stock
        /// check.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// Validate calls these three validators on every row without a null check, so all three
        /// must be assigned before Validate is called.
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }
        public IBillStockValidator StockValidator { get; set; }
        public IBillCargoValidator CargoValidator { get; set; }

        /// <summary>
        /// Stores only the factory; the product, stock and cargo validators are set through their
        /// properties.
        /// </summary>
        public PacketBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        /// <summary>
        /// The result is null both when the target is not a PacketBillInput and when every check
        /// passes.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            // One context is created here and reused for the service-product check on every row of
            // both grids.
            CommonDomainValidator idrocessor = new CommonDomainValidator(_dbConnectionFactory.Create());

            PacketBillInput inputData = target as PacketBillInput;
            // Any other target type is not validated at all and gives the same null as a passing
            // bill.
            if (inputData == null) return null;

            #region 数据数据合法性验证
            //验证是否有拆出的明细数据
            if (inputData.DetailsOut == null || inputData.DetailsOut.Count == 0)
            {
                // A bill with no outbound rows fails here, before any inbound row is looked at.
                return new List<ValidationResult>().AddError("请选择出库商品", 1).WithGridClassify(1);
            }

            foreach (var item in inputData.DetailsOut)
            {
                // The last argument is 0 for outbound rows and 1 for inbound rows; otherwise both
                // loops pass the same values. Row index 0 is reported as row 1.
                var pValidate = PTypeValidator.Validate((int)inputData.BillType, inputData.Draft, item.PID, item.GoodsCostPrice, item.CostingMethod, item.__RowIndex + 1, item.FullName, "usercode", 0).WithGridClassify(1);
                if (pValidate.HasError()) return pValidate;
                // Called twice: first with the base unit UID and true, then with MUID and false.
                var uValidate = CommonAppValidator.CheckUnit(_dbConnectionFactory, item.PID, item.UID, item.__RowIndex + 1, item.FullName, "usercode", true).WithGridClassify(1);
                if (uValidate.HasError()) return uValidate;
                var muValidate = CommonAppValidator.CheckUnit(_dbConnectionFactory, item.PID, item.MUID, item.__RowIndex + 1, item.FullName, "usercode", false).WithGridClassify(1);
                if (muValidate.HasError()) return muValidate;
                var gnValidate = CommonAppValidator.CheckGoodsNumber(_dbConnectionFactory,inputData.Draft, item.PID,item.CostingMethod, item.GoodsNumber, item.__RowIndex + 1, item.FullName, "goodsnumber").WithGridClassify(1);
                if (gnValidate.HasError()) return gnValidate;
                var iValidate = CommonAppValidator.CheckFreeItem(_dbConnectionFactory, item.PID, item.ItemID ?? 0, item.__RowIndex + 1, item.FullName, "itemid").WithGridClassify(1);
                if (iValidate.HasError()) return iValidate;
                // The warehouse for outbound rows is checked against inputData.KOutID, while
                // inbound rows use KInID.
                var stValidate = this.StockValidator.NewValidate(_dbConnectionFactory.Create(), item.KID, inputData.SID, item.__RowIndex + 1, item.KFullname, "kid", "出库仓库", inputData.BillType, inputData.KOutID.Value);
                if (stValidate.HasError()) return stValidate;
                var carValidate = this.CargoValidator.Validate(item.CargoID, item.__RowIndex + 1, item.KID, item.CargoFullName, "cargoid", "货位").WithGridClassify(1);
                if (carValidate.HasError()) return carValidate;
                var result = new List<ValidationResult>();
                // Service products are rejected even after every validator above has passed.
                if (idrocessor.IsServicePType(item.PID))
                {
                    return result.AddError(string.Format("单据第{0}行商品是服务商品，不能保存！", item.__RowIndex + 1), item.__RowIndex + 1)
                        .WithGridClassify(1);
                }

                // Shared prefix for the "not filled in" messages; for example, with __RowIndex 2
                // the message names row 3.
                string notNull = string.Format("单据表体第{0}行商品没有填写", item.__RowIndex + 1);
                if (string.IsNullOrEmpty(item.UserCode))
                {
                    return result.AddError(notNull + "商品！", item.__RowIndex + 1)
                        .WithGridClassify(1);
                }
                // The MQty checks apply only when UserConfigSetting.DoubleUnit is on; Qty is
                // always checked. Zero is tested before negative, so a zero quantity gets the "not
                // filled" message rather than the negative one.
                if (item.MQty == 0 && UserConfigSetting.DoubleUnit)
                {
                    return result.AddError(notNull + "库存数量！", item.__RowIndex + 1, "mqty")
                        .WithGridClassify(1);
                }
                if (item.Qty == 0)
                {
                    return result.AddError(notNull + "基本单位数量！", item.__RowIndex + 1, "qty")
                        .WithGridClassify(1);
                }
                if (item.MQty < 0 && UserConfigSetting.DoubleUnit)
                {
                    return result.AddError(string.Format("单据表体第{0}行商品库存数量不能为负数", item.__RowIndex + 1), item.__RowIndex + 1, "mqty")
                        .WithGridClassify(1);
                }
                if (item.Qty < 0)
                {
                    return result.AddError(string.Format("单据表体第{0}行商品基本单位数量不能为负数", item.__RowIndex + 1), item.__RowIndex + 1, "qty")
                        .WithGridClassify(1);
                }
            }

            //验证是否有拆入的明细数据
            if (inputData.DetailsIn == null || inputData.DetailsIn.Count == 0)
            {
                // Reached only after every outbound row has passed, so an empty inbound grid is
                // reported second.
                return new List<ValidationResult>().AddError("请选择入库商品", 1).WithGridClassify(0);
            }

            foreach (var item in inputData.DetailsIn)
            {
                // Same chain as the outbound loop, but with 1 as the last argument and grid
                // classify 0.
                var pValidate = PTypeValidator.Validate((int)inputData.BillType, inputData.Draft, item.PID, item.GoodsCostPrice, item.CostingMethod, item.__RowIndex + 1, item.FullName, "usercode", 1).WithGridClassify(0);
                if (pValidate.HasError()) return pValidate;
                var uValidate = CommonAppValidator.CheckUnit(_dbConnectionFactory, item.PID, item.UID, item.__RowIndex + 1, item.FullName, "usercode", true).WithGridClassify(0);
                if (uValidate.HasError()) return uValidate;
                var muValidate = CommonAppValidator.CheckUnit(_dbConnectionFactory, item.PID, item.MUID, item.__RowIndex + 1, item.FullName, "usercode", false).WithGridClassify(0);
                if (muValidate.HasError()) return muValidate;
                // Unlike the outbound loop, this call passes an extra true.
                var gnValidate = CommonAppValidator.CheckGoodsNumber(_dbConnectionFactory,inputData.Draft, item.PID,item.CostingMethod,  item.GoodsNumber, item.__RowIndex + 1, item.FullName, "goodsnumber", true).WithGridClassify(0);
                if (gnValidate.HasError()) return gnValidate;
                var iValidate = CommonAppValidator.CheckFreeItem(_dbConnectionFactory, item.PID, item.ItemID ?? 0, item.__RowIndex + 1, item.FullName, "itemid").WithGridClassify(0);
                if (iValidate.HasError()) return iValidate;
                // The stock result here is also tagged with grid classify 0.
                var stValidate = this.StockValidator.NewValidate(_dbConnectionFactory.Create(), item.KID, inputData.SID, item.__RowIndex + 1, item.KFullname, "kid", "入库仓库", inputData.BillType, inputData.KInID.Value).WithGridClassify(0);
                if (stValidate.HasError()) return stValidate;
                var carValidate = this.CargoValidator.Validate(item.CargoID, item.__RowIndex + 1, item.KID, item.CargoFullName, "cargoid", "货位").WithGridClassify(0);
                if (carValidate.HasError()) return carValidate;
                var result = new List<ValidationResult>();
                if (idrocessor.IsServicePType(item.PID))
                {
                    return result.AddError(string.Format("单据第{0}行商品是服务商品，不能保存！", item.__RowIndex + 1), item.__RowIndex + 1)
                        .WithGridClassify(0);
                }

                string notNull = string.Format("单据表体第{0}行商品没有填写", item.__RowIndex + 1);
                if (string.IsNullOrEmpty(item.UserCode))
                {
                    return result.AddError(notNull + "商品！", item.__RowIndex + 1)
                        .WithGridClassify(0);
                }
                if (item.MQty == 0 && UserConfigSetting.DoubleUnit)
                {
                    return result.AddError(notNull + "库存数量！", item.__RowIndex + 1, "mqty")
                        .WithGridClassify(0);
                }
                if (item.Qty == 0)
                {
                    return result.AddError(notNull + "基本单位数量！", item.__RowIndex + 1, "qty")
                        .WithGridClassify(0);
                }
                if (item.MQty < 0 && UserConfigSetting.DoubleUnit)
                {
                    return result.AddError(string.Format("单据表体第{0}行商品库存数量不能为负数", item.__RowIndex + 1), item.__RowIndex + 1, "mqty")
                        .WithGridClassify(0);
                }
                if (item.Qty < 0)
                {
                    return result.AddError(string.Format("单据表体第{0}行商品基本单位数量不能为负数", item.__RowIndex + 1), item.__RowIndex + 1, "qty")
                        .WithGridClassify(0);
                }
                // The price and amount checks exist only for inbound rows. Their order matters:
                // null, then negative, then zero, so each value gets only one message.
                if (item.Price == null)
                {
                    // The field name attached to the error is "price" when LIMIT_CHECKCOSTPRICE is
                    // on or the bill has no positive BillNumberID, and empty otherwise. For
                    // example, with the setting off and BillNumberID 57, the error has no field
                    // name.
                    return result.AddError(notNull + "成本单价！", item.__RowIndex + 1, LimitSetting.LIMIT_CHECKCOSTPRICE || inputData.BillNumberID <= 0 ? "price" : "")
                        .WithGridClassify(0);
                }
                if (item.Total == null)
                {
                    return result.AddError(notNull + "成本金额！", item.__RowIndex + 1, LimitSetting.LIMIT_CHECKCOSTPRICE || inputData.BillNumberID <= 0 ? "total" : "")
                        .WithGridClassify(0);
                }
                if (item.Price < 0)
                {
                    return result.AddError(notNull + "成本单价不允许为负！", item.__RowIndex + 1, LimitSetting.LIMIT_CHECKCOSTPRICE || inputData.BillNumberID <= 0 ? "price" : "")
                        .WithGridClassify(0);
                }
                if (item.Total < 0)
                {
                    return result.AddError(notNull + "成本金额不允许为负！", item.__RowIndex + 1, LimitSetting.LIMIT_CHECKCOSTPRICE || inputData.BillNumberID <= 0 ? "total" : "")
                        .WithGridClassify(0);
                }
                // Zero price and zero amount are allowed only when LIMIT_ALLOW_PTYPE_PRICEZERO is
                // on; negative values are rejected either way.
                if (item.Price == 0 && !LimitSetting.LIMIT_ALLOW_PTYPE_PRICEZERO)
                {
                    return result.AddError(notNull + "成本单价不允许为零！", item.__RowIndex + 1, LimitSetting.LIMIT_CHECKCOSTPRICE || inputData.BillNumberID <= 0
                            ? "price"
                            : "")
                        .WithGridClassify(0);
                }
                if (item.Total == 0 && !LimitSetting.LIMIT_ALLOW_PTYPE_PRICEZERO)
                {
                    return result.AddError(notNull + "成本金额不允许为零！", item.__RowIndex + 1, LimitSetting.LIMIT_CHECKCOSTPRICE || inputData.BillNumberID <= 0 ? "total" : "")
                        .WithGridClassify(0);
                }
                // This last row check is not tagged with a grid classify or a field name.
                if (item.SumSharedTotal < 0)
                {
                    return result.AddError(string.Format("单据第{0}行分摊后金额不能小于0！", item.__RowIndex + 1));
                }
            }
            //如果是按金额比例重新计算差额成本
            if (inputData.PacketDiff == 1)
            {
                // PacketDiff 1 spreads the difference in proportion to inbound amounts, so a zero
                // inbound total leaves nothing to divide by. By this point every inbound Total is
                // non-null, so the ?? 0 only guards the sum.
                if (inputData.DetailsIn.Sum(i => i.Total ?? 0) == 0)
                {
                    return new List<ValidationResult>().AddError("由于入库成本金额合计为0，拆装差价按金额比例无法计算，请选择“计入拆装差价”后重试！");
                }
                // CostTotal on outbound rows is not checked per row, so null values count as 0
                // here. For example, totals of 10, null and -15 sum to -5 and are rejected.
                if (inputData.DetailsOut.Sum(i => i.CostTotal ?? 0) < 0)
                {
                    return new List<ValidationResult>().AddError("由于出库成本金额合计为负数，拆装差价按金额比例无法计算，请选择“计入拆装差价”后重试！");
                }
                /*入库出库商品成本算法是否符合组合*/
                if (UserConfigSetting.Costing == (int)CostType.PTypeCost)
                {

                    // These combination checks run only when Costing equals CostType.PTypeCost.
                    // The four checks return the same message for rows that have both 移动加权 and
                    // WeightedAVE costing methods, looking across the inbound and outbound
                    // details.
                    if (inputData.DetailsIn.Exists(t => t.CostingMethod == (int)CostType.移动加权) && (inputData.DetailsIn.Exists(t => t.CostingMethod == (int)CostType.WeightedAVE)
                        || inputData.DetailsIn.Exists(t => t.CostingMethod == (int)CostType.WeightedAVE)))
                    {
                        return new List<ValidationResult>().AddError("使用“按金额比例重新计算差额成本”出入库明细不允许移动加权、全月平均成本算法的商品同时存在，请确认后重试！");
                    }
                    if (inputData.DetailsOut.Exists(t => t.CostingMethod == (int)CostType.移动加权) && (inputData.DetailsOut.Exists(t => t.CostingMethod == (int)CostType.WeightedAVE)
                                                                                                              || inputData.DetailsIn.Exists(t => t.CostingMethod == (int)CostType.WeightedAVE)))
                    {
                        return new List<ValidationResult>().AddError("使用“按金额比例重新计算差额成本”出入库明细不允许移动加权、全月平均成本算法的商品同时存在，请确认后重试！");
                    }
                    if (inputData.DetailsIn.Exists(t => t.CostingMethod == (int)CostType.WeightedAVE) && (inputData.DetailsIn.Exists(t => t.CostingMethod == (int)CostType.移动加权)
                         || inputData.DetailsIn.Exists(t => t.CostingMethod == (int)CostType.移动加权)))
                    {
                        return new List<ValidationResult>().AddError("使用“按金额比例重新计算差额成本”出入库明细不允许移动加权、全月平均成本算法的商品同时存在，请确认后重试！");
                    }
                    if (inputData.DetailsOut.Exists(t => t.CostingMethod == (int)CostType.WeightedAVE) && (inputData.DetailsOut.Exists(t => t.CostingMethod == (int)CostType.移动加权)
                        || inputData.DetailsIn.Exists(t => t.CostingMethod == (int)CostType.移动加权)))
                    {
                        return new List<ValidationResult>().AddError("使用“按金额比例重新计算差额成本”出入库明细不允许移动加权、全月平均成本算法的商品同时存在，请确认后重试！");
                    }

                    // Counts outbound rows by costing method; only whether each count is above
                    // zero is used below.
                    var outCostWeightCount = inputData.DetailsOut.Where(i => i.CostingMethod == (int)CostType.移动加权).Count();
                    var outCostMomentCount = inputData.DetailsOut.Where(i => i.CostingMethod == (int)CostType.WeightedAVE).Count();
                    // Inbound rows with First or Specified costing count together. Any such row,
                    // combined with an outbound 移动加权 or WeightedAVE row, blocks proportional
                    // recalculation.
                    var inCostFifoCount = inputData.DetailsIn.Where(i => i.CostingMethod == (int)CostType.First || i.CostingMethod == (int)CostType.Specified).Count();

                    // For example, one outbound 移动加权 row and one inbound First row give counts 1
                    // and 1, so this error is returned.
                    if (outCostWeightCount > 0 && inCostFifoCount > 0)
                    {
                        return new List<ValidationResult>().AddError(
                            "当出库商品成本算法为“移动加权”且入库商品成本算法为“先进先出”或“手工指定”的时候，拆装差价只能选择“计入拆装差价”，请确认后重试！");
                    }
                    // The same rule as the previous check, for outbound WeightedAVE rows.
                    if (outCostMomentCount > 0 && inCostFifoCount > 0)
                    {
                        return new List<ValidationResult>().AddError(
                            "当出库商品成本算法为“全月平均”且入库商品成本算法为“先进先出”或“手工指定”的时候，拆装差价只能选择“计入拆装差价”，请确认后重试！");
                    }
                }
            }
            #endregion
            // Reached only when no check above has returned, so a valid bill gives null, not an
            // empty list.
            return null;
        }
    }
}
