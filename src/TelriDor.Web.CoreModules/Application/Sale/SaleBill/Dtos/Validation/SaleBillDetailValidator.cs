/*
 * Checks every detail row of a sale bill input and returns the first failure as a validation
 * result list, or null when the target is not a SaleBillInput or every row passes. One database
 * context is opened for the whole row loop and handed to the injected PTypeValidator,
 * StockValidator and CargoValidator and to the static CommonAppValidator checks, which run in a
 * fixed order per row. After those lookups, the row's own quantity, price, rate and total fields
 * are checked, with rules that depend on the Draft flag and on UserConfigSetting and LimitSetting
 * values. The validator properties are dereferenced without null checks, so they must be assigned
 * before Validate runs.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.AppServices;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos.Validation
{
    public class SaleBillDetailValidator : ValidatorBase
    {
        /// <summary>
        /// Factory for the single context opened in Validate.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        public IBillPTypeValidator PTypeValidator { get; set; }

        public IBillStockValidator StockValidator { get; set; }

        public IBillCargoValidator CargoValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }

        /// <summary>
        /// Only the context factory comes through the constructor; the four row validators are set
        /// through their properties.
        /// </summary>
        public SaleBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
            // Exclusive upper bound for the tax rate: 99.99 passes, 100 is rejected.
            int tax_maxvalue = 100;

            SaleBillInput model = target as SaleBillInput;
            if (model == null)
            {
                // A target of any other type yields null, the same value returned when all rows
                // pass.
                return null;
            }
            if (model.Details == null || model.Details.Count == 0)
            {
                // An empty or missing detail list is reported against row 1 and the usercode
                // field.
                return new List<ValidationResult>().AddError("请选择商品", 1, "usercode");
            }

            // Disposed when any early return leaves the block, so the context lives only for this
            // one call.
            using (var dbContext = this._dbConnectionFactory.Create())
            {
                // Checks stop at the first row and the first check that fails; later rows are not
                // examined.
                foreach (var item in model.Details)
                {
                    //进销存公共信息检查
                    List<ValidationResult> msg = PTypeValidator.Validate(dbContext, (int)model.BillType, model.Draft, item.PID, item.GoodsCostPrice, item.CostingMethod, item.__RowIndex + 1, item.FullName, "usercode");

                    // Row numbers shown to the user are one-based: __RowIndex 0 is reported as row
                    // 1.
                    if (msg.HasError())
                        return msg;

                    //单位检查
                    msg = CommonAppValidator.CheckUnit(dbContext, item.PID ?? 0, item.UID ?? 0, item.__RowIndex + 1, item.FullName, "usercode");

                    if (msg.HasError())
                        return msg;

                    // Second unit check, this time for MUID, passing two extra false arguments
                    // that the UID check leaves at their defaults.
                    msg = CommonAppValidator.CheckUnit(dbContext, item.PID ?? 0, item.MUID ?? 0, item.__RowIndex + 1, item.FullName, "usercode", false, false);
                    if (msg.HasError())
                        return msg;

                    msg = CommonAppValidator.CheckGoodsNumber(dbContext, model.Draft, item.PID ?? 0, item.CostingMethod, item.GoodsNumber, item.__RowIndex + 1, item.FullName, "goodsnumber");

                    if (msg.HasError())
                        return msg;

                    //有效期检查
                    msg = CommonAppValidator.CheckPtypeValidate(item.ValidDate, item.__RowIndex + 1, item.FullName, "usercode");

                    if (msg.HasError())
                        return msg;

                    //自由项检查
                    msg = CommonAppValidator.CheckFreeItem(dbContext, item.PID ?? 0, item.ItemId ?? 0, item.__RowIndex + 1, item.FullName, "itemid");

                    if (msg.HasError())
                        return msg;

                    //出库仓库检查
                    msg = StockValidator.Validate(dbContext, item.KID ?? 0, model.SID, item.__RowIndex + 1, item.KFullName, "kid", "出库仓库", BillType.SALE_VCHTYPE);
                    if (msg.HasError())
                        return msg;

                    // When ImportType is 1060 the cargo check is skipped and rows go on with only
                    // the stock check for their warehouse.
                    if (model.ImportType != 1060)
                    {
                        //货位检查
                        msg = CargoValidator.Validate(dbContext, item.CargoID ?? 0, item.__RowIndex + 1, item.KID ?? 0, item.CargoFullName, "cargoid", "货位");

                        if (msg.HasError()) return msg;
                    }

                    // A fresh list collects the field checks below, each of which returns on its
                    // first error.
                    msg = new List<ValidationResult>();
                    var mot = "单据表体第" + (item.__RowIndex + 1) + "行商品没有填写";
                    var mst = "单据表体第" + (item.__RowIndex + 1) + "行商品";
                    if (string.IsNullOrEmpty(item.UserCode))
                    {
                        return msg.AddError(mot + "商品！", item.__RowIndex + 1, "usercode");
                    }

                    // Because && binds tighter than ||, this is (Draft and NoNeedQtySave) or (not
                    // Draft and NoNeedQtyPass); for a non-draft bill with NoNeedQtyPass on, it is
                    // true.
                    var isDraft = model.Draft && UserConfigSetting.NoNeedQtySave || (!model.Draft && UserConfigSetting.NoNeedQtyPass);

                    // The lenient path applies only when the quantity is also empty or zero; a
                    // lenient row with a real quantity falls to the full checks in the else
                    // branch.
                    if (isDraft && (item.MQty == null || item.MQty == 0))
                    {
                        // Costing methods 1 and 3 still require a quantity even on the lenient
                        // path.
                        if ((item.CostingMethod == 1) || (item.CostingMethod == 3))
                            return msg.AddError(mot + "数量！", item.__RowIndex + 1, "mqty");

                        // Any non-zero price, whether plain, tax-inclusive or discounted, without
                        // a quantity is reported as a missing quantity.
                        if (item.NMPrice != null && item.NMPrice != 0 || item.NMTaxPrice != null && item.NMTaxPrice != 0 || item.NMDiscountPrice != null && item.NMDiscountPrice != 0)
                            return msg.AddError(mot + "数量！", item.__RowIndex + 1, "mqty");

                        // With no quantity, this fails if any of the three totals is non-zero, so
                        // only a line with empty or zero prices and totals gets through.
                        if ((item.NTotal != null && item.NTotal != 0) || (item.NDiscountTotal != null && item.NDiscountTotal != 0) || (item.NTaxTotal != null && item.NTaxTotal != 0))
                            return msg.AddError(mot + "数量！", item.__RowIndex + 1, "mqty");
                    }
                    else
                    {
                        // Reached either when the lenient settings do not apply or when the
                        // quantity is set, so only the first case can fail here.
                        if (item.MQty == null || item.MQty == 0)
                            return msg.AddError(mot + "数量！", item.__RowIndex + 1, "mqty");

                        if (item.NMPrice == null)
                            return msg.AddError(mot + "单价！", item.__RowIndex + 1, "nmprice");

                        if (item.NMTaxPrice == null)
                            return msg.AddError(mot + "税后单价！", item.__RowIndex + 1, "nmtaxprice");

                        if (item.NMDiscountPrice == null)
                            return msg.AddError(mot + "折后单价！", item.__RowIndex + 1, "nmdiscountprice");

                        // With LIMIT_SALE_NOTGIFT_PRICEZERO off, a non-gift row may not have a
                        // zero price; gift rows may.
                        if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && item.NMPrice == 0 && item.IsGift == false)
                            return msg.AddError(mst + "单价不允许为零！", item.__RowIndex + 1, "nmprice");

                        if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && item.NMTaxPrice == 0 && item.IsGift == false)
                            return msg.AddError(mst + "税后单价不允许为零！", item.__RowIndex + 1, "nmtaxprice");

                        if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && item.NMDiscountPrice == 0 && item.IsGift == false)
                            return msg.AddError(mst + "折后单价不允许为零！", item.__RowIndex + 1, "nmdiscountprice");


                        // Discount must be present and at least zero; no upper bound is checked.
                        if (item.Discount == null)
                            return msg.AddError(mot + "扣率！", item.__RowIndex + 1, "discount");

                        if (item.Discount < 0)
                            return msg.AddError(mot + "扣率，且系统要求大于等于0！", item.__RowIndex + 1, "discount");

                        if (item.Tax == null)
                            return msg.AddError(mot + "税率！", item.__RowIndex + 1, "tax");

                        // Tax must lie in [0, 100): -1 and 100 both fail.
                        if (item.Tax < 0 || item.Tax >= tax_maxvalue)
                            return msg.AddError("单据表体第" + (item.__RowIndex + 1) + "行商品税率不能小于0或者大于等于100！", item.__RowIndex + 1, "tax");

                        if (item.NTotal == null)
                            return msg.AddError(mot + "金额！", item.__RowIndex + 1, "ntotal");

                        if (item.NDiscountTotal == null)
                            return msg.AddError(mot + "折后金额！", item.__RowIndex + 1, "ndiscounttotal");

                        if (item.NTaxTotal == null)
                            return msg.AddError(mot + "含税金额！", item.__RowIndex + 1, "ntaxtotal");



                        // Same zero rule as for prices, now for the three totals, which are
                        // checked for presence first.
                        if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && item.NTotal == 0 && item.IsGift == false)
                            return msg.AddError(mst + "金额不允许为零！", item.__RowIndex + 1, "ntotal");

                        if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && item.NDiscountTotal == 0 && item.IsGift == false)
                            return msg.AddError(mst + "折后金额不允许为零！", item.__RowIndex + 1, "ndiscounttotal");

                        if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && item.NTaxTotal == 0 && item.IsGift == false)
                            return msg.AddError(mst + "含税金额不允许为零！", item.__RowIndex + 1, "ntaxtotal");

                        //双单位商品
                        if (UserConfigSetting.DoubleUnit && item.FloatUID != null && item.FloatUID > 0)
                        {
                            // Only for rows with a positive FloatUID while the DoubleUnit setting
                            // is on; both the floating rate and floating quantity must be present,
                            // though zero passes.
                            if (item.FloatUnitRate == null)
                                return msg.AddError(mot + "浮动换算率！", item.__RowIndex + 1, "floatunitrate");

                            if (item.FloatQty == null)
                                return msg.AddError(mot + "浮动单位数量！", item.__RowIndex + 1, "floatqty");
                        }
                    }
                }
            }

            // Every row passed all checks.
            return null;
        }
    }
}
