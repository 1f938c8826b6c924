/*
 * Checks every detail row of an AskPriceBillInput in list order and stops at the first failure,
 * returning that result list. Each row first goes through the injected product validator, then the
 * database unit checks for both unit IDs, then required prices, tax and amount bounds, date order,
 * quantity ranges, floating-unit ranges in double-unit mode, and finally the chaining of intervals
 * between rows. Row numbers in messages are 1-based, taken from __RowIndex + 1. A null return
 * means every row passed, or that the target was not an AskPriceBillInput.
 */
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Application.Common.Validation;

namespace TelriDor.Web.CoreModules.Application.Buy.AskPriceBill.Dtos.Validation
{
    /// <summary>
    /// 单据验证器
    /// </summary>
    public class AskPriceBillDetailValidator : ValidatorBase
    {
        /// <summary>
        /// Passed to CommonAppValidator.CheckUnit for the database unit checks on each row.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;
        /// <summary>
        /// The constructor does not set this. It must be assigned before Validate runs, because
        /// every row calls it without a null check.
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }
        public AskPriceBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// 验证.
        /// </summary>
        /// <param name="target">目标.</param>
        /// <returns></returns>
        public override List<ValidationResult> Validate(object target)
        {
            AskPriceBillInput billinput = target as AskPriceBillInput;
            // Returning null here looks the same to the caller as a successful validation.
            if (billinput == null) return null;
            List<ValidationResult> results;
            // A missing or empty detail list fails with one error that is not tied to any row.
            if (billinput.Details == null || billinput.Details.Count == 0)
            {
                return new List<ValidationResult>().AddError("请选择商品", string.Empty);
            }

            foreach (AskPriceBillInputDetail item in billinput.Details)
            {
                // The row number is 1-based, so __RowIndex 0 is reported as row 1. "usercode" is
                // the field key attached to the error.
                results = PTypeValidator.Validate((int)billinput.BillType, true, item.PID, null, item.CostingMethod, item.__RowIndex + 1, item.FullName, "usercode", 0);
                if (results.HasError()) return results;

                // A missing PID or UID is passed as 0. The UID check passes true for the last
                // argument and the MUID check passes false.
                results = CommonAppValidator.CheckUnit(this._dbConnectionFactory, item.PID ?? 0, item.UID ?? 0, item.__RowIndex + 1, item.FullName, "usercode", true);
                if (results.HasError()) return results;
                results = CommonAppValidator.CheckUnit(this._dbConnectionFactory, item.PID ?? 0, item.MUID ?? 0, item.__RowIndex + 1, item.FullName, "usercode", false);
                if (results.HasError()) return results;

                // A fresh list is used so the row errors below are not added to the result lists
                // returned by the earlier validators.
                results = new List<ValidationResult>();


                // For example, __RowIndex 2 puts 3 into the prefix, and each check appends the
                // name of the missing field to it.
                string tip = string.Format("单据表体第{0}行商品没有填写", item.__RowIndex + 1);
                if (string.IsNullOrEmpty(item.UserCode))
                {
                    return results.AddError(tip + "商品！", item.__RowIndex + 1, "usercode");
                }


                // Each check returns at once, so only the first missing field of the first bad row
                // is reported.
                if (item.NMPrice == null)
                {
                    return results.AddError(tip + "单价！", item.__RowIndex + 1, "nmprice");
                }
                if (item.NMTaxPrice == null)
                {
                    return results.AddError(tip + "税后单价！", item.__RowIndex + 1, "nmtaxprice");
                }
                if (item.NMDiscountPrice == null)
                {
                    return results.AddError(tip + "折后单价！", item.__RowIndex + 1, "nmdiscountprice");
                }
                if (item.Discount == null)
                {
                    return results.AddError(tip + "扣率！", item.__RowIndex + 1, "discount");
                }

                // Rejects a negative discount such as -0.1. A discount of 0 passes.
                if (item.Discount == null || item.Discount < 0)
                {
                    return results.AddError(tip + "扣率，且系统要求大于等于0！", item.__RowIndex + 1, "discount");
                }

                if (item.Tax == null)
                {
                    return results.AddError(tip + "税率！", item.__RowIndex + 1, "tax");
                }

                // The amount upper bound is required only when MaxQty is set and ARType is 1. The
                // five bounds below are required whenever MaxQty is set, whatever the ARType.
                if ((item.NMaxTotal == null && item.MaxQty != null && item.ARType == 1))
                {
                    return results.AddError(tip + "金额上限！", item.__RowIndex + 1, "nmaxtotal");
                }

                if (item.NMinTotal == null && item.MaxQty != null)
                {
                    return results.AddError(tip + "金额下限！", item.__RowIndex + 1, "nmintotal");
                }
                if (item.NMaxDiscountTotal == null && item.MaxQty != null)
                {
                    return results.AddError(tip + "折后金额上限！", item.__RowIndex + 1, "nmaxdiscounttotal");
                }
                if (item.NMinDiscountTotal == null && item.MaxQty != null)
                {
                    return results.AddError(tip + "折后金额下限！", item.__RowIndex + 1, "nmindiscounttotal");
                }
                if (item.NMaxTaxTotal == null && item.MaxQty != null)
                {
                    return results.AddError(tip + "含税金额上限！", item.__RowIndex + 1, "nmaxtaxtotal");
                }
                if (item.NMinTaxTotal == null && item.MaxQty != null)
                {
                    return results.AddError(tip + "含税金额下限！", item.__RowIndex + 1, "nmintaxtotal");
                }

                // The dates are compared only when both are set, and equal dates pass.
                if (item.StartDate != null && item.EndDate != null && item.StartDate > item.EndDate)
                {
                    return results.AddError("生效日期不能大于失效日期！", item.__RowIndex + 1, "startdate");
                }

                // These are lifted nullable comparisons, so a null MinQty is not below 0 and a
                // null MaxQty is not equal to 0; both pass.
                if (item.MinQty < 0)
                {
                    return results.AddError("采购下限数量不能小于0！", item.__RowIndex + 1, "minmqty");
                }
                if (item.MaxQty == 0 && item.ARType == 1)
                {
                    return results.AddError("采购上限数量不能为0！", item.__RowIndex + 1, "maxmqty");
                }
                // Only a lower bound strictly above the upper bound fails. For example, Min 10
                // with Max 5 fails, while Min 5 with Max 5 passes.
                if (item.MinQty != null && item.MaxQty != null && item.MinQty > item.MaxQty)
                {
                    return results.AddError("采购下限数量不能大于等于采购上限数量！", item.__RowIndex + 1, "maxmqty");
                }
                // With ARType 1 the lower bound is required even when there is no upper bound.
                if (item.ARType == 1 && item.MinQty == null)
                {
                    return results.AddError("采购下限数量不能为空！", item.__RowIndex + 1, "minmqty");
                }

                // The floating-unit checks mirror the base quantity checks, but only in
                // double-unit mode and for a positive FloatUID. The zero upper-bound error also
                // requires a nonzero FloatUnitRate.
                if (UserConfigSetting.DoubleUnit && item.FloatUID != null && item.FloatUID > 0)
                {
                    if (item.MinFloatQty < 0)
                    {
                        return results.AddError("采购浮动下限数量不能小于0！", item.__RowIndex + 1, "minfloatqty");
                    }
                    if (item.MaxFloatQty == 0 && item.ARType == 1 && item.FloatUnitRate != 0)
                    {
                        return results.AddError("采购浮动上限数量不能为0！", item.__RowIndex + 1, "maxfloatqty");
                    }


                    if (item.MinFloatQty != null && item.MaxFloatQty != null && item.MinFloatQty > item.MaxFloatQty)
                    {
                        return results.AddError("采购浮动下限数量不能大于等于采购浮动上限数量！", item.__RowIndex + 1, "maxfloatqty");
                    }
                    if (item.ARType == 1 && item.MinFloatQty == null)
                    {
                        return results.AddError("采购浮动下限数量不能为空！", item.__RowIndex + 1, "minfloatqty");
                    }
                }
                // This uses the bill-level ARType, not the row's own value, and skips the row at
                // index 0.
                if (billinput.ARType == 1 && item.__RowIndex > 0)
                {
                    //多行限定模式下，非首行应为区间模式
                    IOrderedEnumerable<AskPriceBillInputDetail> detailQuery = from a in billinput.Details
                                                                              where a.StartDate == item.StartDate
                                                                              && a.EndDate == item.EndDate
                                                                              && a.PID == item.PID
                                                                              && a.ItemID == item.ItemID
                                                                              && a.MUID == item.MUID
                                                                              orderby a.__RowIndex descending
                                                                              select a;
                    if (detailQuery.Count() > 1)
                    {
                        // The descending sort makes this the nearest earlier row. For example, in
                        // a group at indexes 0, 2 and 5, checking row 5 picks row 2.
                        AskPriceBillInputDetail detail = detailQuery.Where(a => a.__RowIndex < item.__RowIndex).FirstOrDefault();
                        if (detail != null)
                        {
                            // The lower bound must equal the earlier row's upper bound. For
                            // example, if the earlier MaxQty is 100, this row's MinQty must be
                            // 100. If the earlier row has no upper bound, this row fails.
                            if (detail.MaxQty != null)
                            {
                                if (item.MinQty == null)
                                {
                                    return results.AddError("区间模式下本行下限不能为空！", item.__RowIndex + 1, "minmqty");
                                }
                                else if (item.MinQty.Value != detail.MaxQty.Value)
                                {
                                    return results.AddError("区间模式下本行下限必须为上一行的采购上限！", item.__RowIndex + 1, "minmqty");
                                }
                            }
                            else
                            {
                                return results.AddError("区间模式下本行下限必须为上一行的采购上限！", item.__RowIndex + 1, "minmqty");
                            }
                        }

                    }

                }
            }
            // Reached only after every row has passed every check.
            return null;
        }
    }
}
