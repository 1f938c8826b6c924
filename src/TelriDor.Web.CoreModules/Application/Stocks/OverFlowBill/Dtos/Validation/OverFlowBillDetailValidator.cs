/*
 * Checks every detail row of an OverFlowBillInput before it is saved. It returns a list holding
 * the first error it finds, or null when all rows pass or the target is not that input type. For
 * each row it first runs the product, unit, goods-number, free-item and cargo checks. It then
 * rejects service products and checks quantities in one of two ways, chosen by the double-unit
 * setting and the row's float unit. Last come price and total, checked for missing, zero and
 * negative values. A row stops at its first failure and later rows are not checked; row numbers in
 * messages are __RowIndex + 1.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Common;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Stocks.OverFlowBill.Dtos.Validation
{
    public class OverFlowBillDetailValidator : ValidatorBase
    {
        /// <summary>
        /// The factory is used both to build a CommonDomainValidator on each call and to feed every
        /// CommonAppValidator check.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;
        /// <summary>
        /// PTypeValidator and CargoValidator are called in Validate without null checks, so they
        /// must be assigned before Validate runs.
        /// </summary>
        public IBillPTypeValidator PTypeValidator { set; get; }
        public IBillStockValidator StockValidator { set; get; }
        public IBillCargoValidator CargoValidator { set; get; }
        public IBillETypeValidator EtypeValidator { set; get; }

        public OverFlowBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
            var validateService = new CommonDomainValidator(_dbConnectionFactory.Create());
            var input = target as OverFlowBillInput;
            // A target of any other type gets null, the same result as a bill with no errors.
            if (input == null)
                return null;
            // A missing or empty detail list is reported against row 1 on the usercode column.
            if (input.Details == null || input.Details.Count == 0)
                return new List<ValidationResult>().AddError("请选择商品", 1, "usercode");

            foreach (var item in input.Details)
            {
                #region 商品合法性验证

                // The product check receives the bill type and draft flag, and PID is passed
                // through even when null; __RowIndex 0 is reported as row 1.
                var validateResult = this.PTypeValidator.Validate((int)input.BillType, input.Draft,
                                                                   item.PID,
                                                                   null, item.CostingMethod, item.__RowIndex + 1, item.FullName, "usercode");
                if (validateResult.HasError()) return validateResult;

                // The first unit check covers UID and the second covers MUID with a trailing
                // false; a null id becomes 0 in both.
                validateResult = CommonAppValidator.CheckUnit(this._dbConnectionFactory, item.PID ?? 0, item.UID ?? 0,
                                                                     item.__RowIndex + 1, item.FullName, "usercode");
                if (validateResult.HasError()) return validateResult;


                validateResult = CommonAppValidator.CheckUnit(this._dbConnectionFactory, item.PID ?? 0, item.MUID ?? 0,
                                                                     item.__RowIndex + 1, item.FullName, "usercode", false);
                if (validateResult.HasError()) return validateResult;

                validateResult = CommonAppValidator.CheckGoodsNumber(this._dbConnectionFactory, input.Draft, item.PID ?? 0, item.CostingMethod, item.GoodsNumber,
                                                                    item.__RowIndex + 1, item.FullName, "goodsnumber");
                if (validateResult.HasError()) return validateResult;

                validateResult = CommonAppValidator.CheckFreeItem(this._dbConnectionFactory, item.PID ?? 0, item.ItemID ?? 0, item.__RowIndex + 1, item.FullName, "itemid");
                if (validateResult.HasError()) return validateResult;

                // Cargo is validated against the inbound warehouse KInID, with 0 passed when none
                // is set.
                validateResult = this.CargoValidator.Validate(item.CargoID, item.__RowIndex + 1, input.KInID ?? 0, item.CargoFullName, "cargoid", "货位");
                if (validateResult.HasError()) return validateResult;
                #endregion

                // A new list is made for each row and gets at most one error before returning.
                List<ValidationResult> validateResults = new List<ValidationResult>();

                // 服务性质不允许单据保存
                var isServicePType = validateService.IsServicePType(item.PID ?? 0);
                if (isServicePType)
                {
                    return validateResults.AddError(string.Format("单据第{0}行商品是服务商品，不能保存！", item.__RowIndex + 1), item.__RowIndex + 1, "usercode");
                }

                // Messages are built as prefix plus field name; for __RowIndex 2 the prefix reads
                // 第3行, followed by text such as 成本单价！.
                var errorMsg = string.Format("单据表体第{0}行商品没有填写", item.__RowIndex + 1);
                var colName = string.Format("单据表体第{0}行商品", item.__RowIndex + 1);

                // With double units on and FloatUID above 0, the float rate and float quantity are
                // required. For costing methods 1 and 3, MQty must also be nonzero. Qty itself is
                // not checked on this path.
                if (UserConfigSetting.DoubleUnit && item.FloatUID != null && item.FloatUID.GetValueOrDefault() > 0)
                {
                    if (item.FloatUnitRate == null)
                    {
                        return validateResults.AddError(errorMsg + "浮动换算率！", item.__RowIndex + 1, "floatunitrate");
                    }
                    if (item.FloatQty == null)
                    {
                        return validateResults.AddError(errorMsg + "浮动单位数量！", item.__RowIndex + 1, "floatqty");
                    }
                    if ((item.CostingMethod == 1 || item.CostingMethod == 3) && (item.MQty == null || item.MQty == 0))
                    {
                        return UserConfigSetting.DoubleUnit
                                  ? validateResults.AddError(errorMsg + "数量！", item.__RowIndex + 1, "mqty")
                                  : validateResults.AddError(errorMsg + "基本单位数量！", item.__RowIndex + 1, "qty");
                    }
                }
                else
                {
                    // Without a float unit, MQty must be nonzero and not negative only when double
                    // units are on, while Qty must always be nonzero and not negative.
                    if ((item.MQty == null || item.MQty == 0) && UserConfigSetting.DoubleUnit)
                    {
                        return validateResults.AddError(errorMsg + "数量！", item.__RowIndex + 1, "mqty");
                    }

                    if (item.MQty != null && item.MQty < 0 && UserConfigSetting.DoubleUnit)
                    {
                        return validateResults.AddError(string.Format("单据表体第{0}行商品数量不能为负数", item.__RowIndex + 1), item.__RowIndex + 1, "mqty");
                    }

                    if (item.Qty == null || item.Qty == 0)
                    {
                        return validateResults.AddError(errorMsg + "基本单位数量！", item.__RowIndex + 1, "qty");
                    }

                    if (item.Qty != null && item.Qty < 0)
                    {
                        return validateResults.AddError(string.Format("单据表体第{0}行商品基本单位数量不能为负数", item.__RowIndex + 1), item.__RowIndex + 1, "qty");
                    }
                }
                // Price and Total are required on both quantity paths before any zero or sign
                // checks.
                if (item.Price == null)
                {
                    return validateResults.AddError(errorMsg + "成本单价！", item.__RowIndex + 1, "price");
                }
                if (item.Total == null)
                {
                    return validateResults.AddError(errorMsg + "成本金额！", item.__RowIndex + 1, "total");
                }

                // When zero prices are not allowed and LIMIT_CHECKCOSTPRICE is set, the error
                // points at the price column. Otherwise it becomes a permission message with row
                // -1 and an empty column.
                if (LimitSetting.LIMIT_ALLOW_PTYPE_PRICEZERO == false && item.Price == 0)
                {
                    if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                    {
                        return validateResults.AddError(colName + "成本单价不允许为零！", item.__RowIndex + 1, "price");
                    }
                    return validateResults.AddError("没有“允许仓储单据中商品单价为0”的权限，" + string.Format("表体第{0}行", item.__RowIndex + 1) + "不能保存！", -1, "");
                }
                if (LimitSetting.LIMIT_ALLOW_PTYPE_PRICEZERO == false && item.Total == 0)
                {
                    if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                    {
                        return validateResults.AddError(colName + "成本金额不允许为零！", item.__RowIndex + 1, "total");
                    }
                    return validateResults.AddError("没有“允许仓储单据中商品单价为0”的权限，" + string.Format("表体第{0}行", item.__RowIndex + 1) + "不能保存！", -1, "");
                }
                // The column is left empty when LIMIT_CHECKCOSTPRICE is off and the bill already
                // has a positive BillNumberId. A null BillNumberId makes the comparison false, so
                // the error then points at price.
                if ((item.Price ?? -1) < 0)
                {
                    return validateResults.AddError(errorMsg + "成本单价不允许为负！", item.__RowIndex + 1, (LimitSetting.LIMIT_CHECKCOSTPRICE == false && input.BillNumberId > 0) ? "" : "price");
                }
                if ((item.Total ?? -1) < 0)
                {
                    return validateResults.AddError(errorMsg + "成本金额不允许为负！", item.__RowIndex + 1, (LimitSetting.LIMIT_CHECKCOSTPRICE == false && input.BillNumberId > 0) ? "" : "total");
                }
            }
            // Null is reached only after every row has passed all checks.
            return null;
        }
    }
}
