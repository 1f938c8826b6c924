/*
 * Checks every detail row of a BuyBackBillInput in order and returns as soon as any check fails,
 * so the caller gets one error for the first bad row. For each row it runs the injected product,
 * stock and cargo validators. It also runs the static CommonAppValidator checks, which receive
 * this class's database factory, and then inline rules on quantity, prices, totals, discount, tax
 * and floating units, driven by UserConfigSetting and LimitSetting flags. The validator properties
 * are used without null checks, so they must be assigned before Validate is called.
 */
namespace TelriDor.Web.CoreModules.Application.Buy.BuyBackBill.Dtos.Validation
{
    using TelriDor.Web.CommonModules.Validation.Cargo;
    using TelriDor.Web.CommonModules.Validation.Etype;
    using TelriDor.Web.CommonModules.Validation.Ptype;
    using TelriDor.Web.CommonModules.Validation.Stock;
    using TelriDor.Web.CoreModules.Application.Common.Validation;
    using TelriDor.DbConnection;
    using TelriDor.Web.FrameWorks.Runtime.Validation;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using TelriDor.Web.Config;

    public class BuyBackBillDetailValidator : ValidatorBase
    {
        /// <summary>
        /// Database factory from the constructor, handed to each CommonAppValidator call so that
        /// unit, quantity and free-item checks can query data.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;
        #region Iocc规则

        /// <summary>
        /// 核对商品
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }

        /// <summary>
        /// 核对出入库仓库
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }

        /// <summary>
        /// 核对出入库货位
        /// </summary>
        public IBillCargoValidator CargoValidator { get; set; }

        /// <summary>
        /// 核对业务员
        /// </summary>
        public IBillETypeValidator ETypeValidator { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbConnectionFactory"></param>
        public BuyBackBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        #endregion 

        /// <summary>
        /// Returns null when the target is not a BuyBackBillInput and also when every row passes,
        /// so a null result means no errors.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            // Exclusive upper bound for a row's tax rate: a tax of 99.99 passes and 100 is
            // rejected.
            int zeroWay = 100;
            var input = target as BuyBackBillInput;
            if (input == null)
            {
                return null;
            }

            if (input.Details == null || input.Details.Count == 0)
            {
                // A bill with a null or empty detail list is rejected with one error on the
                // usercode column at row 1.
                return new List<ValidationResult>().AddError("请选择商品", 1, "usercode");
            }

            foreach (var d in input.Details)
            {
                // Row numbers in every message are __RowIndex + 1, so the row with __RowIndex 0 is
                // reported as row 1.
                var validationResults = this.PTypeValidator.Validate((int)input.BillType, input.Draft, d.PID, d.GoodsCostPrice, d.CostingMethod, d.__RowIndex + 1, d.FullName, "usercode");
                // Each check returns at once on error, so later checks can assume the earlier ones
                // passed for this row and all earlier rows.
                if (validationResults.HasError()) return validationResults;

                //核对单位 
                validationResults = CommonAppValidator.CheckUnit(this._dbConnectionFactory, d.PID ?? 0, d.UID ?? 0, d.__RowIndex + 1, d.FullName, "usercode");
                // The row's UID is checked first; the next call checks MUID against the same
                // product with an extra false flag.
                if (validationResults.HasError()) return validationResults;

                //核对单位
                validationResults = CommonAppValidator.CheckUnit(this._dbConnectionFactory, d.PID ?? 0, d.MUID ?? 0, d.__RowIndex + 1, d.FullName, "usercode", false);
                if (validationResults.HasError()) return validationResults;

                //核对数量
                validationResults = CommonAppValidator.CheckGoodsNumber(this._dbConnectionFactory, input.Draft, d.PID ?? 0, d.CostingMethod, d.GoodsNumber, d.__RowIndex + 1, d.FullName, "goodsnumber", false);
                // A missing PID becomes 0 before it is passed to the shared checks, and the same
                // holds for UID, MUID and ItemID.
                if (validationResults.HasError()) return validationResults;

                //保质商品的核对
                validationResults = CommonAppValidator.CheckFreeItem(this._dbConnectionFactory, d.PID ?? 0, d.ItemID ?? 0, d.__RowIndex + 1, d.FullName, "itemid");
                if (validationResults.HasError()) return validationResults;

                //仓库核对
                validationResults = this.StockValidator.Validate(d.KID, input.SID, d.__RowIndex + 1, d.KFullName, "kid", "出库仓库", Models.BillType.BUYBACK_VCHTYPE);
                // The row's stock is checked against the header SID and the same bill-type
                // constant the header validator uses for its outbound stock.
                if (validationResults.HasError()) return validationResults;

                //货位核对
                validationResults = this.CargoValidator.Validate(d.CargoID, d.__RowIndex + 1, d.KID ?? 0, d.CargofullName, "cargoid", "货位");
                // The cargo location is checked within the row's stock, with a null KID passed as
                // 0.
                if (validationResults.HasError()) return validationResults;

                //检查数量不能为0
                List<ValidationResult> results = new List<ValidationResult>();
                // Prefix used by the "not allowed to be zero" messages; messageWay2 is the prefix
                // for missing fields.
                string messageWay = string.Format("单据表体第{0}行商品", d.__RowIndex + 1);
                string messageWay2 = string.Format("单据表体第{0}行商品没有填写", d.__RowIndex + 1);

                //检查商品
                if (string.IsNullOrEmpty(d.UserCode)) { return results.AddError(messageWay2 + "商品！", d.__RowIndex + 1, "usercode"); }
                // The branch uses the draft-save flag for drafts and the pass flag otherwise, and
                // only when MQty is null or 0; a non-zero quantity always goes to the full checks
                // below.
                if (((input.Draft && UserConfigSetting.NoNeedQtySave) || (!input.Draft && UserConfigSetting.NoNeedQtyPass))
                    && ((d.MQty == null) || (d.MQty == 0)))
                {
                    //不检查检查数量不能为0
                    if (d.CostingMethod == 1 || d.CostingMethod == 3)
                    {
                        // Rows with costing method 1 or 3 need a quantity even when the setting
                        // allows saving without one.
                        return results.AddError(messageWay2 + "数量！", d.__RowIndex + 1, "mqty");
                    }
                    else if ((d.NMPrice != null && d.NMPrice != default(decimal) && d.NMPrice != default(decimal))
                        || (d.NMTaxPrice != null && d.NMTaxPrice != default(decimal) && d.NMTaxPrice != default(decimal))
                        || (d.NMDiscountPrice != null && d.NMPrice != default(decimal) && d.NMPrice != default(decimal))
                        || ((d.NTotal != null && d.NTotal != default(decimal) && d.NTotal != default(decimal))
                        || (d.NDiscountTotal != null && d.NDiscountTotal != default(decimal) && d.NDiscountTotal != default(decimal))
                        || (d.NTaxTotal != null && d.NTaxTotal != default(decimal) && d.NTaxTotal != default(decimal))))
                    {
                        // A zero-quantity row that still carries a non-zero price or total is
                        // rejected. If none of these is set, the row passes with no further
                        // checks, for example a draft with MQty 0, costing method 2 and all
                        // amounts zero.
                        return results.AddError(messageWay2 + "数量！", d.__RowIndex + 1, "mqty");
                    }
                }
                else
                {
                    // Full checks begin here: the quantity must be present and non-zero.
                    if ((d.MQty == null) || (d.MQty == default(decimal) || d.MQty == default(decimal))) { return results.AddError(messageWay2 + "数量！", d.__RowIndex + 1, "mqty"); }
                    // Price fields must be present before the zero checks below compare them.
                    if (d.NMPrice == null) { return results.AddError(messageWay2 + "单价！", d.__RowIndex + 1, "nmprice"); };
                    if (d.NMTaxPrice == null) { return results.AddError(messageWay2 + "税后单价！", d.__RowIndex + 1, "nmtaxprice"); };
                    if (d.NMDiscountPrice == null) { return results.AddError(messageWay2 + "折后单价！", d.__RowIndex + 1, "nmdiscountprice"); };
                    // A zero price on a non-gift row is refused unless LIMIT_BUY_NOTGIFT_PRICEZERO
                    // is set. LIMIT_CHECKCOSTPRICE picks the message: a field error on nmprice, or
                    // a permission error with row -1 and no column.
                    if (!LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO && (d.NMPrice == default(decimal) || d.NMPrice == default(decimal)) && !d.IsGift)
                    {
                        if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                        {
                            return results.AddError(messageWay + "单价不允许为零！", d.__RowIndex + 1, "nmprice");
                        }
                        return results.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("表体第{0}行", d.__RowIndex + 1) + "不能保存！", -1);
                    }
                    // Same rule for the after-tax price.
                    if (!LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO && (d.NMTaxPrice == default(decimal) || d.NMTaxPrice == default(decimal)) && !d.IsGift)
                    {
                        if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                        {
                            return results.AddError(messageWay + "税后单价不允许为零！", d.__RowIndex + 1, "nmtaxprice");
                        }
                        return results.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("表体第{0}行", d.__RowIndex + 1) + "不能保存！", -1);

                    }
                    // Same rule for the discounted price.
                    if (!LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO && (d.NMDiscountPrice == null || d.NMDiscountPrice == default(decimal)) && !d.IsGift)
                    {
                        if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                        {
                            return results.AddError(messageWay + "折后单价不允许为零！", d.__RowIndex + 1, "nmdiscountprice");
                        }
                        return results.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("表体第{0}行", d.__RowIndex + 1) + "不能保存！", -1);

                    }
                    // The discount is required and only bounded below: 0 passes, and so does any
                    // positive value.
                    if (d.Discount == null) { return results.AddError(messageWay2 + "扣率！", d.__RowIndex + 1, "discount"); };
                    if (d.Discount < 0) { return results.AddError(messageWay2 + "扣率，且系统要求大于等于0！", d.__RowIndex + 1, "discount"); };
                    if (d.Tax == null) { return results.AddError(messageWay2 + "税率！", d.__RowIndex + 1, "tax"); };
                    // Valid tax range is 0 up to but not including zeroWay (100).
                    if (d.Tax < 0 || d.Tax >= zeroWay) { return results.AddError(string.Format("单据表体第{0}行商品税率不能小于0或者大于等于100！", d.__RowIndex + 1), d.__RowIndex + 1, "tax"); };
                    // Totals must be present before their zero checks.
                    if (d.NTotal == null) { return results.AddError(messageWay2 + "金额！", d.__RowIndex + 1, "ntotal"); };
                    if (d.NDiscountTotal == null) { return results.AddError(messageWay2 + "折后金额！", d.__RowIndex + 1, "ndiscounttotal"); };
                    if (d.NTaxTotal == null) { return results.AddError(messageWay2 + "含税金额！", d.__RowIndex + 1, "ntaxtotal"); };
                    // Same zero-amount rule for the total, discounted total and tax-included
                    // total, checked in that order.
                    if (!LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO && (d.NTotal == default(decimal) || d.NTotal == default(decimal)) && !d.IsGift)
                    {
                        if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                        {
                            return results.AddError(messageWay + "金额不允许为零！", d.__RowIndex + 1, "ntotal");
                        }
                        return results.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("表体第{0}行", d.__RowIndex + 1) + "不能保存！", -1);

                    }
                    if (!LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO && (d.NDiscountTotal == default(decimal) || d.NDiscountTotal == default(decimal)) && !d.IsGift)
                    {
                        if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                        {
                            return results.AddError(messageWay + "折后金额不允许为零！", d.__RowIndex + 1, "ndiscounttotal");
                        }
                        return results.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("表体第{0}行", d.__RowIndex + 1) + "不能保存！", -1);

                    }
                    if (!LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO && (d.NTaxTotal == default(decimal) || d.NTaxTotal == default(decimal)) && !d.IsGift)
                    {
                        if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                        {
                            return results.AddError(messageWay + "含税金额不允许为零！", d.__RowIndex + 1, "ntaxtotal");
                        }
                        return results.AddError("没有“允许采购单据中非赠品商品单价为0”的权限，" + string.Format("表体第{0}行", d.__RowIndex + 1) + "不能保存！", -1);

                    }
                    // Only in double-unit mode with a positive floating unit ID must the floating
                    // rate and floating quantity both be filled in.
                    if (UserConfigSetting.DoubleUnit && d.FloatUID != null && d.FloatUID > default(int))
                    {
                        if (d.FloatUnitRate == null) { return results.AddError(messageWay2 + "浮动换算率！", d.__RowIndex + 1, "floatunitrate"); };
                        if (d.FloatQty == null) { return results.AddError(messageWay2 + "浮动单位数量！", d.__RowIndex + 1, "floatqty"); };
                    }
                }
            }
            // Reached only when every row has passed.
            return null;
        }
    }
}
