/*
 * Checks every detail row of a purchase order input and stops at the first problem. It returns a
 * list holding that one error, or null when the input is not a BuyOrderBillInput or every row
 * passes. An empty or missing detail list fails at once. For each row, the injected product, stock
 * and cargo validators and the static CommonAppValidator checks run first, several of them reading
 * through the shared database factory. Then the row's required fields, zero-price and zero-amount
 * rules, tax range, double-unit fields and arrival date are checked in a fixed order, so the error
 * reported is the earliest failing check of the earliest failing row.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos.Validation
{
    /// <summary>
    ///  采购单-明细验证
    /// </summary>
	public class BuyOrderBillDetailValidator : ValidatorBase
    {
        /// <summary>
        /// Handed to each CommonAppValidator unit, barcode and free-item check, and set only by the
        /// constructor.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// 商品验证接口
        /// </summary>
        public TelriDor.Web.CommonModules.Validation.Ptype.IBillPTypeValidator PTypeValidator { get; set; } 

        /// <summary>
        /// 仓库验证接口
        /// </summary>
        public TelriDor.Web.CommonModules.Validation.Stock.IBillStockValidator StockValidator { get; set; }

        /// <summary>
        /// 货位验证接口
        /// </summary>
        public TelriDor.Web.CommonModules.Validation.Cargo.IBillCargoValidator CargoValidator { get; set; }

        /// <summary>
        /// 员工验证接口
        /// </summary>
        public TelriDor.Web.CommonModules.Validation.Etype.IBillETypeValidator ETypeValidator { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public BuyOrderBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        #region IValidator 成员

        /// <summary>
        /// The four validator properties are not set by the constructor and are called without a
        /// null check, so they must be assigned before this runs.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            // Exclusive upper bound for a row's tax rate: a tax of 13 passes, while 100 or -1
            // fails.
            Int32 bfb = 100;
            BuyOrderBillInput q = target as BuyOrderBillInput;
            // Any other target type yields null, the same value returned when all rows pass, so a
            // caller sees both cases as no errors.
            if (q == null) return null;
            // A null or empty detail list is reported against the usercode field as row 1.
            if (q.Details == null || q.Details.Count == 0)
                return ValidationResultListExtensions.AddError(new List<ValidationResult>(), "请选择商品", 1, "usercode");
            #region 遍历明细行
            // Row numbers in messages are __RowIndex + 1, so the row at index 0 is reported as row
            // 1.
            foreach (BuyOrderInputDetail detail in q.Details)
            {
                //检验商品信息
                var productValidateResult = PTypeValidator.Validate((int)q.Billtype, true, detail.PID, null, detail.CostingMethod, detail.__RowIndex + 1, detail.FullName, "usercode", 1);
                // Each result is checked right away, so later checks never run for a failing row
                // and later rows are never reached.
                if (productValidateResult.HasError()) return productValidateResult;
             
                //验证基本单位信息
                var uidValidateResult = CommonAppValidator.CheckUnit(_dbConnectionFactory, detail.PID ?? default, detail.UID ?? default, detail.__RowIndex + 1, detail.FullName, "usercode", true);
                // The base-unit check passes true as its last argument and the common-unit check
                // passes false; a null PID, UID or MUID reaches CheckUnit as 0 through ?? default.
                if (uidValidateResult.HasError()) return uidValidateResult;
                //验证常用单位信息
                var muidValidateResult = CommonAppValidator.CheckUnit(_dbConnectionFactory, detail.PID ?? default, detail.MUID ?? default, detail.__RowIndex + 1, detail.FullName, "usercode", false);
                if (muidValidateResult.HasError()) return muidValidateResult;
                //检验商品条码
                var goodsNumberValidateResult = CommonAppValidator.CheckGoodsNumber(_dbConnectionFactory, true, detail.PID ?? default, detail.CostingMethod, detail.GoodsNumber, detail.__RowIndex + 1, detail.FullName, "goodsnumber", true);
                if (goodsNumberValidateResult.HasError()) return goodsNumberValidateResult;
                //检验自由项
                var itemIDValidateResult = CommonAppValidator.CheckFreeItem(_dbConnectionFactory, detail.PID ?? default, detail.ItemID ?? default, detail.__RowIndex + 1, detail.FullName, "itemid");
                if (itemIDValidateResult.HasError()) return itemIDValidateResult;
                //检验仓库
                var kidValidateResult = StockValidator.Validate(detail.KID, q.SID, detail.__RowIndex + 1, detail.KFullName, "kid", "入库仓库");
                if (kidValidateResult.HasError()) return kidValidateResult;
                //检验货位
                var cargoValidateResult = CargoValidator.Validate(detail.CargoID, detail.__RowIndex + 1, detail.KID, detail.CargofullName, "cargoid", "货位");
                if (cargoValidateResult.HasError()) return cargoValidateResult;

                // A fresh list is made for each row, and every error return adds one entry to it,
                // so the returned list holds a single error.
                List<ValidationResult> result = new List<ValidationResult>();
                // Shared message prefixes: cusMsg is completed with the missing field's name, and
                // itemMsg with a not-allowed-to-be-zero phrase.
                string cusMsg = string.Format("单据表体第{0}行商品没有填写", detail.__RowIndex + 1);
                string itemMsg = string.Format("单据表体第{0}行商品", detail.__RowIndex + 1);

                //商品不能为空
                if (string.IsNullOrEmpty(detail.UserCode))
                {
//添加错误提示信息
                    return ValidationResultListExtensions.AddError(result, cusMsg + "商品！", detail.__RowIndex + 1, "usercode");
                }
                // The dates are compared only when both are filled in, and equal dates pass.
                if (!string.IsNullOrEmpty(detail.ProduceDate) && !string.IsNullOrEmpty(detail.ValidDate))
                {
                    if (DateTime.Parse(detail.ProduceDate) > DateTime.Parse(detail.ValidDate))
                    {
                        return ValidationResultListExtensions.AddError(result, string.Format("单据表体第{0}行商品有效期不能小于生产日期", detail.__RowIndex + 1), detail.__RowIndex + 1, "validdate");
                    }
                }
                // A null or zero quantity fails, but a negative quantity is not rejected here.
                if (detail.MQty == null || detail.MQty == 0)
                {
//添加错误提示信息
                    return ValidationResultListExtensions.AddError(result, cusMsg + "数量！", detail.__RowIndex + 1, "mqty");
                }
                // The unit price, after-tax price and discounted price must each be present; zero
                // values are handled by the rules below.
                if (detail.NMPrice == null)
                {
//添加错误提示信息
                    return ValidationResultListExtensions.AddError(result, cusMsg + "单价！", detail.__RowIndex + 1, "nmprice");
                }
                if (detail.NMTaxPrice == null)
                {
//添加错误提示信息
                    return ValidationResultListExtensions.AddError(result, cusMsg + "税后单价！", detail.__RowIndex + 1, "nmtaxprice");
                }
                if (detail.NMDiscountPrice == null)
                {
//添加错误提示信息
                    return ValidationResultListExtensions.AddError(result, cusMsg + "折后单价！", detail.__RowIndex + 1, "nmdiscountprice");
                }
                // When LIMIT_BUY_NOTGIFT_PRICEZERO is false, a zero price on a non-gift row fails.
                // Gift rows, and every row when that setting is true, skip this check.
                // LIMIT_CHECKCOSTPRICE only chooses the message: true gives an error bound to the
                // row and field, and false gives a permission message with no row index or field.
                if (!Config.LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO && detail.NMPrice == 0 && !detail.IsGift)
                {
                    if (Config.LimitSetting.LIMIT_CHECKCOSTPRICE)
                        return ValidationResultListExtensions.AddError(result, itemMsg + "单价不允许为零！", detail.__RowIndex + 1, "nmprice");
                    else return ValidationResultListExtensions.AddError(result, "没有“允许采购单据中非赠品商品单价为0”的权限，" + String.Format("表体第{0}行", detail.__RowIndex + 1) + "不能保存！");
                }
                // Same zero rule and message choice, applied to the after-tax price.
                if (!Config.LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO && detail.NMTaxPrice == 0 && !detail.IsGift)
                {
                    if (Config.LimitSetting.LIMIT_CHECKCOSTPRICE)
                        return ValidationResultListExtensions.AddError(result, itemMsg + "税后单价不允许为零！", detail.__RowIndex + 1, "nmtaxprice");
                    else return ValidationResultListExtensions.AddError(result, "没有“允许采购单据中非赠品商品单价为0”的权限，" + String.Format("表体第{0}行", detail.__RowIndex + 1) + "不能保存！");
                }
                // Same zero rule and message choice, applied to the discounted price.
                if (!Config.LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO && detail.NMDiscountPrice == 0 && !detail.IsGift)
                {
                    if (Config.LimitSetting.LIMIT_CHECKCOSTPRICE)
                        return ValidationResultListExtensions.AddError(result, itemMsg + "折后单价不允许为零！", detail.__RowIndex + 1, "nmdiscountprice");
                    else return ValidationResultListExtensions.AddError(result, "没有“允许采购单据中非赠品商品单价为0”的权限，" + String.Format("表体第{0}行", detail.__RowIndex + 1) + "不能保存！");
                }
                // The discount must be present and then non-negative, so 0 passes.
                if (detail.Discount == null)
                {
//添加错误提示信息
                    return ValidationResultListExtensions.AddError(result, cusMsg + "扣率！", detail.__RowIndex + 1, "discount");
                }
                if (detail.Discount != null && detail.Discount < 0)
                {
//添加错误提示信息
                    return ValidationResultListExtensions.AddError(result, cusMsg + "扣率，且系统要求大于等于0！", detail.__RowIndex + 1, "discount");
                }

                if (detail.Tax == null)
                {
//添加错误提示信息
                    return ValidationResultListExtensions.AddError(result, cusMsg + "税率！", detail.__RowIndex + 1, "tax");
                }
                // Tax must lie in the range [0, bfb); for example, 99.99 passes and 100 fails.
                if (detail.Tax < 0 || detail.Tax >= bfb)
                {
//添加错误提示信息
                    return ValidationResultListExtensions.AddError(result, string.Format("单据表体第{0}行商品税率不能小于0或者大于等于100！", detail.__RowIndex + 1), detail.__RowIndex + 1, "tax");
                }

                // The plain, discounted and tax-inclusive totals must all be present before the
                // zero rules below compare them.
                if (detail.NTotal == null)
                {
//添加错误提示信息
                    return ValidationResultListExtensions.AddError(result, cusMsg + "金额！", detail.__RowIndex + 1, "ntotal");
                }
                if (detail.NDiscountTotal == null)
                {
//添加错误提示信息
                    return ValidationResultListExtensions.AddError(result, cusMsg + "折后金额！", detail.__RowIndex + 1, "ndiscounttotal");
                }
                if (detail.NTaxTotal == null)
                {
//添加错误提示信息
                    return ValidationResultListExtensions.AddError(result, cusMsg + "含税金额！", detail.__RowIndex + 1, "ntaxtotal");
                }
                // Same zero rule and message choice as for the prices, applied in turn to the
                // plain, discounted and tax-inclusive totals.
                if (!Config.LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO && detail.NTotal == 0 && !detail.IsGift)
                {
                    if (Config.LimitSetting.LIMIT_CHECKCOSTPRICE)
                        return ValidationResultListExtensions.AddError(result, itemMsg + "金额不允许为零！", detail.__RowIndex + 1, "ntotal");
                    else return ValidationResultListExtensions.AddError(result, "没有“允许采购单据中非赠品商品单价为0”的权限，" + String.Format("表体第{0}行", detail.__RowIndex + 1) + "不能保存！");
                }
                if (!Config.LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO && detail.NDiscountTotal == 0 && !detail.IsGift)
                {
                    if (Config.LimitSetting.LIMIT_CHECKCOSTPRICE)
                        return ValidationResultListExtensions.AddError(result, itemMsg + "折后金额不允许为零！", detail.__RowIndex + 1, "ndiscounttotal");
                    else return ValidationResultListExtensions.AddError(result, "没有“允许采购单据中非赠品商品单价为0”的权限，" + String.Format("表体第{0}行", detail.__RowIndex + 1) + "不能保存！");
                }
                if (!Config.LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO && detail.NTaxTotal == 0 && !detail.IsGift)
                {
                    if (Config.LimitSetting.LIMIT_CHECKCOSTPRICE)
                        return ValidationResultListExtensions.AddError(result, itemMsg + "含税金额不允许为零！", detail.__RowIndex + 1, "ntaxtotal");
                    else return ValidationResultListExtensions.AddError(result, "没有“允许采购单据中非赠品商品单价为0”的权限，" + String.Format("表体第{0}行", detail.__RowIndex + 1) + "不能保存！");
                }
                // The float unit rate and float quantity are required only when the DoubleUnit
                // setting is on and the row has a FloatUID above 0.
                if (Config.UserConfigSetting.DoubleUnit && detail.FloatUID != null && detail.FloatUID > 0)
                {
                    if (detail.FloatUnitRate == null)
                    {
                        //添加错误提示信息
                        return ValidationResultListExtensions.AddError(result, cusMsg + "浮动换算率！", detail.__RowIndex + 1, "floatunitrate");
                    }
                    if (detail.FloatQty == null)
                    {
                        //添加错误提示信息
                        return ValidationResultListExtensions.AddError(result, cusMsg + "浮动单位数量！", detail.__RowIndex + 1, "floatqty");
                    }
                }
                // An arrival date, when given, must not be earlier than the bill date; a date on
                // the same day passes.
                if (!string.IsNullOrEmpty(detail.ReachDate))
                {
                    if (Convert.ToDateTime(detail.ReachDate) < Convert.ToDateTime(q.BillDate))
                    {
                        return ValidationResultListExtensions.AddError(result, "到货时间不能小于单据日期！", detail.__RowIndex + 1, "reachdate");
                    }
                }
            }
            #endregion
            // Reached only when every row passes all checks.
            return null;
        }

        #endregion
    }
}
