/*
 * Checks the detail rows of a sale order save request and returns the first problem it finds as a
 * validation result list. Each row is checked in a fixed order: first the injected product, stock,
 * cargo and helper checks that look up data, then required fields, zero amounts, tax range, the
 * floating unit and the delivery date. A check that reports an error ends the whole call, so the
 * caller receives one error at most. Returning null means either the target was not a save request
 * or every row passed.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Etype;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos.Validation
{
    /// <summary>
    /// 销售订单表体验证
    /// </summary>
    public class SaleOrderBillDetailValidator : ValidatorBase
    {
        /// <summary>
        /// 商品验证
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }
        /// <summary>
        /// 仓库验证
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }
        /// <summary>
        /// 货位验证
        /// </summary>
        public IBillCargoValidator CargoValidator { get; set; }
        /// <summary>
        /// 业务员验证
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }

        /// <summary>
        /// 数据上下文接口工厂
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbConnectionFactory">数据上下文接口工厂</param>
        public SaleOrderBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            // The factory is kept for the CommonAppValidator unit, goods-number and free-item
            // checks, which take it as their first argument.
            this._dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// 销售订单表体验证规则
        /// </summary>
        /// <param name="target">验证对象</param>
        /// <returns>验证结果</returns>
        public override List<ValidationResult> Validate(object target)
        {
            // Exclusive upper bound for the tax rate checked below, so 99.99 passes and 100 fails.
            var max100 = 100;
            SaleOrder_SaveBillInput saveBillInput = target as SaleOrder_SaveBillInput;
            // A target of any other type yields null, the same value as a fully valid request.
            if (saveBillInput == null) return null;
            // An empty or null detail list is reported against row 1 on the usercode field.
            if (saveBillInput.Details == null || saveBillInput.Details.Count == 0)
            {
                return new List<ValidationResult>().AddError("请选择商品", 1, "usercode");
            }

            // The validator properties are settable and not assigned here, so they must be set
            // before Validate runs or these calls throw NullReferenceException.
            foreach (var info in saveBillInput.Details)
            {
                // Row numbers shown to the user are one-based: a detail with __RowIndex 0 is
                // reported as row 1.
                var result = this.PTypeValidator.Validate((int)saveBillInput.BillType, true, info.PID, null, info.CostingMethod, info.__RowIndex + 1, info.FullName, "usercode", 0);//验证单表体商品
                if (result.HasError()) return result;

                // The base unit check passes true as its last argument; the sale unit check below
                // leaves it out. Missing ids reach the helper as 0.
                result = CommonAppValidator.CheckUnit(this._dbConnectionFactory, info.PID ?? 0, info.UID ?? 0, info.__RowIndex + 1, info.FullName, "usercode", true);//校验基本单位id
                if (result.HasError()) return result;
                result = CommonAppValidator.CheckUnit(this._dbConnectionFactory, info.PID ?? 0, info.MUID ?? 0, info.__RowIndex + 1, info.FullName, "usercode");//校验销售单位id
                if (result.HasError()) return result;

                // Both calls go through the stored factory, so database access depends on the
                // factory given to the constructor.
                result = CommonAppValidator.CheckGoodsNumber(this._dbConnectionFactory, true, info.PID ?? 0, info.CostingMethod, info.GoodsNumber, info.__RowIndex + 1, info.FullName, "goodsnumber");//校验拿货号
                if (result.HasError()) return result;
                // The free item check is given BillType.零售出库单 rather than the request's own
                // BillType.
                result = CommonAppValidator.CheckFreeItem(this._dbConnectionFactory, info.PID ?? 0, info.ItemID ?? 0, info.__RowIndex + 1, info.FullName, "itemid", BillType.零售出库单);//校验自由项ID
                if (result.HasError()) return result;

                result = CommonAppValidator.CheckPtypeValidate(info.ValidDate, info.__RowIndex + 1, info.FullName, "usercode");//校验商品有效期
                if (result.HasError()) return result;

                // Stock is checked against the bill's SID as well as the row's KID and is labelled
                // 出库仓库 in messages.
                result = StockValidator.Validate(info.KID, saveBillInput.SID, info.__RowIndex + 1, info.KFullName, "kid", "出库仓库");//校验仓库
                if (result.HasError()) return result;

                // The cargo check receives the row's stock id, with 0 when KID is null.
                result = this.CargoValidator.Validate(info.CargoID, info.__RowIndex + 1, info.KID ?? 0, info.CargofullName, "cargoid", "货位");//校验货位
                if (result.HasError()) return result;

                // hintString prefixes the "not filled" messages and hintString2 prefixes the "must
                // not be zero" messages.
                List<ValidationResult> vResults = new List<ValidationResult>();
                var hintString = string.Format("单据表体第{0}行商品没有填写", info.__RowIndex + 1);
                var hintString2 = string.Format("单据表体第{0}行商品", info.__RowIndex + 1);
                if (string.IsNullOrEmpty(info.UserCode))
                {
                    return vResults.AddError(hintString + "商品！", info.__RowIndex + 1, "usercode");
                }
                // A quantity of zero is treated the same as a missing quantity.
                if (info.MQty == null || info.MQty == 0)
                {
                    return vResults.AddError(hintString + "数量！", info.__RowIndex + 1, "mqty");
                }
                if (info.NMPrice == null)
                {
                    return vResults.AddError(hintString + "单价！", info.__RowIndex + 1, "nmprice");
                }
                if (info.NMTaxPrice == null)
                {
                    return vResults.AddError(hintString + "税后单价！", info.__RowIndex + 1, "nmtaxprice");
                }
                if (info.NMDiscountPrice == null)
                {
                    return vResults.AddError(hintString + "折后单价！", info.__RowIndex + 1, "nmdiscountprice");
                }
                // Zero prices are rejected only while LIMIT_SALE_NOTGIFT_PRICEZERO is false and
                // the row's IsGift compares equal to false. Gift rows may carry a zero price.
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && info.NMPrice == 0 && info.IsGift == false)
                {
                    return vResults.AddError(hintString2 + "单价不允许为零！", info.__RowIndex + 1, "nmprice");
                }
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && info.NMTaxPrice == 0 && info.IsGift == false)
                {
                    return vResults.AddError(hintString2 + "税后单价不允许为零！", info.__RowIndex + 1, "nmtaxprice");
                }
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && info.NMDiscountPrice == 0 && info.IsGift == false)
                {
                    return vResults.AddError(hintString2 + "折后单价不允许为零！", info.__RowIndex + 1, "nmdiscountprice");
                }

                // Discount must be present and at least 0. There is no upper bound, so 1.5 is
                // accepted.
                if (info.Discount == null)
                {
                    return vResults.AddError(hintString + "扣率！", info.__RowIndex + 1, "discount");
                }
                if (info.Discount != null && info.Discount < 0)
                {
                    return vResults.AddError(hintString + "扣率，且系统要求大于等于0！", info.__RowIndex + 1, "discount");
                }
                if (info.Tax == null)
                {
                    return vResults.AddError(hintString + "税率！", info.__RowIndex + 1, "tax");
                }
                // Tax must fall in [0, 100): 13 passes, -1 or 100 fail.
                if (info.Tax < 0 || info.Tax >= max100)
                {
                    return vResults.AddError(string.Format("单据表体第{0}行商品税率不能小于0或者大于等于100！", info.__RowIndex + 1), info.__RowIndex + 1, "tax");
                }

                // Totals are first required to be present, and only then checked for zero under
                // the same setting and gift rule as the prices.
                if (info.NTotal == null)
                {
                    return vResults.AddError(hintString + "金额！", info.__RowIndex + 1, "ntotal");
                }
                if (info.NDiscountTotal == null)
                {
                    return vResults.AddError(hintString + "折后金额！", info.__RowIndex + 1, "ndiscounttotal");
                }
                if (info.NTaxTotal == null)
                {
                    return vResults.AddError(hintString + "含税金额！", info.__RowIndex + 1, "ntaxtotal");
                }

                // A row with a price of zero would already have returned above unless it is a gift
                // or the setting allows zero.
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && info.NTotal == 0 && info.IsGift == false)
                {
                    return vResults.AddError(hintString2 + "金额不允许为零！", info.__RowIndex + 1, "ntotal");
                }
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && info.NDiscountTotal == 0 && info.IsGift == false)
                {
                    return vResults.AddError(hintString2 + "折后金额不允许为零！", info.__RowIndex + 1, "ndiscounttotal");
                }
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && info.NTaxTotal == 0 && info.IsGift == false)
                {
                    return vResults.AddError(hintString2 + "含税金额不允许为零！", info.__RowIndex + 1, "ntaxtotal");
                }
                // The floating unit fields are required only when double units are enabled and the
                // row has a positive FloatUID. Otherwise they are not inspected.
                if (Config.UserConfigSetting.DoubleUnit && info.FloatUID != null && info.FloatUID > 0)
                {
                    if (info.FloatUnitRate == null)
                    {
                        return vResults.AddError(hintString + "浮动换算率！", info.__RowIndex + 1, "floatunitrate");
                    }
                    if (info.FloatQty == null)
                    {
                        return vResults.AddError(hintString + "浮动单位数量！", info.__RowIndex + 1, "floatqty");
                    }
                }
                // A blank ReachDate skips the delivery date check.
                if (!string.IsNullOrEmpty(info.ReachDate))
                {
                    // Both dates go through Convert.ToDateTime, so text that cannot be parsed
                    // throws instead of producing a validation result. Because the comparison is
                    // strict, a delivery date equal to the bill date passes.
                    if (Convert.ToDateTime(info.ReachDate) < Convert.ToDateTime(saveBillInput.BillDate))
                    {
                        return vResults.AddError("交货时间不能小于单据日期！", info.__RowIndex + 1, "reachdate");
                    }
                }
            }

            // Reached only when every row passed all checks. The caller sees null, not an empty
            // list.
            return null;
        }

    }
}
