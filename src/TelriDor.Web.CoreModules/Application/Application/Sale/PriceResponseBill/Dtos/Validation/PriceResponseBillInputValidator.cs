/*
 * Checks a price-response bill input and returns a list holding the first error found, or null
 * when the bill passes or the target is not a PriceResponseBillInput. Checks run in a fixed order:
 * header references (business unit, dealing and settlement units, handler, department, currency),
 * the header date range, then each detail row (product, units, required prices and totals,
 * quantity ranges, floating-unit quantities, interval continuity), and finally fee data by pay
 * type. Each check returns at once on error, so later checks never run for that call. The injected
 * validator properties and the context factory must be set before Validate runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Sale.PriceResponseBill.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain;
using TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using JalviTec.Standard;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Application.Sale.PriceResponseBill.Dtos.Validation
{
    public class PriceResponseBillInputValidator : ValidatorBase
    {
        /// <summary>
        /// Context factory given to the constructor; Validate passes it to the CommonAppValidator
        /// currency and unit checks.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// 商品验证基类
        /// </summary>
        public IBillPTypeValidator PTypeValidator { get; set; }

        /// <summary>
        /// 业务类型验证基类
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }

        /// <summary>
        /// 职员类型验证基类
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }

        /// <summary>
        /// 部门类型验证基类
        /// </summary>
        public IBillDTypeValidator DtypeValidator { get; set; }

        /// <summary>
        /// 往来单位验证基类
        /// </summary>
        public IBillBTypeValidator BtypeValidator { get; set; }

        /// <summary>
        /// 会计科目验证基类
        /// </summary>
        public IBillATypeValidator AtypeValidator { get; set; }

        /// <summary>
        /// Only the factory is set here; the validator properties must be assigned separately
        /// before Validate, which uses them without null checks.
        /// </summary>
        public PriceResponseBillInputValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
            // The as cast yields null for any other type, so the early return below gives the same
            // null that a passing bill gets at the end.
            var PriceResponse = target as PriceResponseBillInput;

            if (PriceResponse == null)
            {
                return null;
            }

            if (PriceResponse.Details == null || PriceResponse.Details.Count == 0)
            {
                // An empty or missing detail list is reported against row 1, column usercode.
                return new List<ValidationResult>().AddError("请选择商品", 1, "usercode");
            }

            //验证销售单位
            var biderr = StypeValidator.Validate(PriceResponse.SID, PriceResponse.SFullName, "sid");
            if (biderr.HasError())
            {
                return biderr;
            }
            //验证往来单位，指定为客户
            var bdealbiderr = BtypeValidator.Validate(PriceResponse.DealBID, -1, PriceResponse.DealBName, "dealbid", "往来单位", billtype: BillType.PRICERESPONSE_VCHTYPE);
            if (bdealbiderr.HasError())
            {
                return bdealbiderr;
            }
            //验证往来单位，指定为客户
            var bcustomerr = BtypeValidator.Validate(PriceResponse.BID, -1, PriceResponse.BFullName, "bid", "结算单位", billtype: BillType.PRICERESPONSE_VCHTYPE);
            if (bcustomerr.HasError())
            {
                return bcustomerr;
            }

            //验证经手人
            var eiderr = EtypeValidator.Validate(PriceResponse.EID, -1, PriceResponse.EFullName, "eid", "经手人");
            if (eiderr.HasError())
            {
                return eiderr;
            }

            //验证部门
            var diderr = DtypeValidator.Validate(PriceResponse.DID, PriceResponse.DFullName, "did");
            if (diderr.HasError()) { return diderr; }

            //验证币别是否被禁用
            var errmoney = CommonAppValidator.CheckCurrencyalidate(_dbConnectionFactory, PriceResponse.CID ?? 0, PriceResponse.CFullName, -1, "cid");
            if (errmoney.HasError()) { return errmoney; }

            // One shared list backs every later AddError return, so each failing call returns it
            // holding a single error.
            var listod = new List<ValidationResult>();

            // The header range is compared only when both dates are present; if either is missing,
            // the check is skipped.
            if (PriceResponse.StartDate != null && PriceResponse.EndDate != null && PriceResponse.StartDate > PriceResponse.EndDate)
            {
                return listod.AddError("生效日期不能在失效日期之后！", "startdate");
            }

            //验证子表信息
            if (PriceResponse.Details != null && PriceResponse.Details.Any())
            {
                foreach (var item in PriceResponse.Details)
                {
                    //验证商品
                    var pderr = PTypeValidator.Validate((int)PriceResponse.BillType, true, item.PID, null, item.CostingMethod, item.__RowIndex + 1, item.FullName, "usercode");
                    if (pderr.HasError()) { return pderr; }

                    //验证商品销售单位
                    var sduiderr = CommonAppValidator.CheckUnit(_dbConnectionFactory, item.PID ?? 0, item.UID ?? 0, item.__RowIndex + 1, item.FullName, "usercode");
                    if (sduiderr.HasError()) { return sduiderr; }
                    //验证商品销售下限单位
                    var mduiderr = CommonAppValidator.CheckUnit(_dbConnectionFactory, item.PID ?? 0, item.MUID ?? 0, item.__RowIndex + 1, item.FullName, "usercode", false);
                    if (mduiderr.HasError()) { return mduiderr; }

                    // Shared message prefix; each required-field check below appends the name of
                    // the missing field.
                    string errmsg = string.Format("单据表体第{0}行商品没有填写", item.__RowIndex + 1);

                    if (string.IsNullOrEmpty(item.UserCode)) { return listod.AddError(errmsg + "商品！", item.__RowIndex + 1, "usercode"); }

                    if (item.NMPrice == null) { return listod.AddError(errmsg + "单价！", item.__RowIndex + 1, "nmprice"); }
                    if (item.NMTaxPrice == null) { return listod.AddError(errmsg + "税后单价！", item.__RowIndex + 1, "nmtaxprice"); }
                    if (item.NMDiscountPrice == null) { return listod.AddError(errmsg + "折后单价！", item.__RowIndex + 1, "nmdiscountprice"); }
                    if (item.Discount == null) { return listod.AddError(errmsg + "扣率！", item.__RowIndex + 1, "discount"); }
                    // Zero is an allowed discount; only negative values fail here, since null was
                    // already rejected above.
                    if (item.Discount != null && item.Discount < 0) { return listod.AddError(errmsg + "扣率，且系统要求大于等于0！", item.__RowIndex + 1, "discount"); }
                    if (item.Tax == null) { return listod.AddError(errmsg + "税率！", item.__RowIndex + 1, "tax"); }

                    // The amount upper limit is required only when MaxQty is set and the row's
                    // ARType is 1; the other five totals below are required whenever MaxQty is
                    // set, whatever the ARType.
                    if (item.NMaxTotal == null && item.MaxQty != null && item.ARType == 1) { return listod.AddError(errmsg + "金额上限！", item.__RowIndex + 1, "nmaxtotal"); }
                    if (item.NMinTotal == null && item.MaxQty != null) { return listod.AddError(errmsg + "金额下限！", item.__RowIndex + 1, "nmintotal"); }
                    if (item.NMaxDiscountTotal == null && item.MaxQty != null) { return listod.AddError(errmsg + "折后金额上限！", item.__RowIndex + 1, "nmaxdiscounttotal"); }
                    if (item.NMinDiscountTotal == null && item.MaxQty != null) { return listod.AddError(errmsg + "折后金额下限！", item.__RowIndex + 1, "nmindiscounttotal"); }
                    if (item.NMaxTaxTotal == null && item.MaxQty != null) { return listod.AddError(errmsg + "含税金额上限！", item.__RowIndex + 1, "nmaxtaxtotal"); }
                    if (item.NMinTaxTotal == null && item.MaxQty != null) { return listod.AddError(errmsg + "含税金额下限！", item.__RowIndex + 1, "nmintaxtotal"); }

                    if (item.StartDate != null && item.EndDate != null && item.StartDate > item.EndDate)
                    {
                        return listod.AddError("生效日期不能大于失效日期！", item.__RowIndex + 1, "startdate");
                    }

                    // A negative lower quantity always fails; a zero upper quantity and a missing
                    // lower quantity fail only for rows with ARType 1.
                    if (item.MinQty != null && item.MinQty < 0) { return listod.AddError("销售下限数量不能小于0！", item.__RowIndex + 1, "minmqty"); }
                    if (item.MaxQty != null && item.MaxQty == 0 && item.ARType == 1) { return listod.AddError("销售上限数量不能为0！", item.__RowIndex + 1, "maxmqty"); }

                    // Only a lower quantity strictly above the upper fails, so MinQty 10 with
                    // MaxQty 10 passes this check.
                    if (item.MinQty != null && item.MaxQty != null && item.MinQty.Value > item.MaxQty.Value) { return listod.AddError("销售下限数量不能大于等于销售上限数量！", item.__RowIndex + 1, "maxmqty"); }
                    if (item.ARType == 1 && item.MinQty == null) { return listod.AddError("销售下限数量不能为空！", item.__RowIndex + 1, "minmqty"); }

                    #region 辅单位相关

                    // Floating-unit quantities are checked only when the double-unit setting is on
                    // and the row has a positive FloatUID.
                    if (UserConfigSetting.DoubleUnit && (item.FloatUID ?? 0) > 0)
                    {
                        if (item.MinFloatQty != null && item.MinFloatQty < 0) { return listod.AddError("销售浮动下限数量不能小于0！", item.__RowIndex + 1, "minfloatqty"); }
                        // A zero floating upper quantity is rejected only in ARType 1 rows whose
                        // FloatUnitRate is nonzero.
                        if (item.MaxFloatQty != null && item.MaxFloatQty == 0 && item.ARType == 1 && item.FloatUnitRate != 0) { return listod.AddError("销售浮动上限数量不能为0！", item.__RowIndex + 1, "maxfloatqty"); }
                        if (item.MinFloatQty != null && item.MaxFloatQty != null && item.MinFloatQty.Value > item.MaxFloatQty.Value) { return listod.AddError("销售浮动下限数量不能大于等于销售浮动上限数量！", item.__RowIndex + 1, "maxfloatqty"); }
                        if (item.ARType == 1 && item.MinFloatQty == null) { return listod.AddError("销售浮动下限数量不能为空！", item.__RowIndex + 1, "minfloatqty"); }
                    }
                    #endregion
                    #region 区间价格
                    // In interval mode (header ARType 1), every row after the first must continue
                    // the range of the nearest earlier row with the same dates, product, ItemID
                    // and MUID.
                    if (PriceResponse.ARType == 1 && item.__RowIndex > 0)
                    {
                        // The match set includes the current row itself, so a count above 1 means
                        // at least one other row shares the same key; descending order makes the
                        // first earlier row found the nearest one.
                        var pds = PriceResponse.Details.Where(a => a.StartDate == item.StartDate && a.EndDate == item.EndDate && a.PID == item.PID && a.ItemID == item.ItemID && a.MUID == item.MUID)
                          .OrderByDescending(a => a.__RowIndex);
                        if (pds.Count() > 1)
                        {
                            var bodypd = pds.Where(a => a.__RowIndex < item.__RowIndex).FirstOrDefault();
                            if (bodypd != null)
                            {
                                // Example: if the nearest earlier matching row has MaxQty 10, this
                                // row's MinQty must be exactly 10; if that row has no MaxQty, this
                                // row fails as well.
                                if (bodypd.MaxQty != null)
                                {
                                    if (item.MinQty == null)
                                    {
                                        return listod.AddError("区间模式下本行下限不能为空！", item.__RowIndex + 1, "minmqty");
                                    }
                                    if (item.MinQty.Value != bodypd.MaxQty.Value)
                                    {
                                        return listod.AddError("区间模式下本行下限必须为上一行的销售上限！", item.__RowIndex + 1, "minmqty");
                                    }
                                }
                                else
                                {
                                    return listod.AddError("区间模式下本行下限必须为上一行的销售上限！", item.__RowIndex + 1, "minmqty");
                                }
                            }
                        }
                    }
                    #endregion
                }
            }

            #region 验证费用信息

            // Fee accounts may have several rows in this branch and must be spread over the detail
            // rows through FeeDetails.
            if (PriceResponse.FeePayType == FeePayType.WePay)  //支付方式为应付账款付款时
            {
                //验证费用分摊情况
                if (PriceResponse.FeeDetails.Count < PriceResponse.FeeAccount.Count)
                {
                    var index = PriceResponse.FeeAccount.Select(a => a.FeeAID).Except(PriceResponse.FeeDetails.Select(a => a.FeeAID)).FirstOrDefault();
                    if (index == 0)
                    {
                        return listod.AddError("请填写费用项目！", "feeid");
                    }
                    // The first detail row index with no allocation row is reported; the grid
                    // column is built from the fee id, e.g. FeeAID 5 on row index 2 points at
                    // nfeedetail5 on row 3.
                    var rowindex = PriceResponse.Details.Select(a => a.__RowIndex).OrderBy(a => a).Except(PriceResponse.FeeDetails.Select(a => a.__RowIndex)).FirstOrDefault();
                    return listod.AddError(new GridIDBinderValidationResult("grid", rowindex + 1, "请填写分摊金额", new[] { "nfeedetail" + index }));
                }

                // Per account: the fee item is validated with the extra argument 1, the settlement
                // unit only when FeeBID is nonzero, and the pay account always.
                foreach (var item in PriceResponse.FeeAccount)
                {
                    //验证费用
                    var fidError = AtypeValidator.Validate(item.FeeAID, item.FullName, "feeid", 1);
                    if (fidError.HasError())
                    {
                        return fidError;
                    }
                    //验证费用单位
                    if (item.FeeBID != 0)
                    {
                        var errfeebid = BtypeValidator.Validate(item.FeeBID, -1, item.BFullName, "feebid", "费用结算单位", billtype: BillType.PRICERESPONSE_VCHTYPE);
                        if (errfeebid.HasError())
                        {
                            return errfeebid;
                        }
                    }
                    //验证费用账户
                    var errmoneyFeeaid = AtypeValidator.Validate(item.FeePayAID, item.AFullName, "feeaid");
                    if (errmoneyFeeaid.HasError())
                    {
                        return errmoneyFeeaid;
                    }
                }

                // Any multi-account payment line that has an account but a zero paid amount fails.
                if (PriceResponse.FeeAccount.SelectMany(a => a.FeeMulAccountDetails).Any(a => a.FeePayAID != 0 && a.TotalInMoney == 0))
                {
                    return listod.AddError("费用实付金额不能为空或者0！", "feetotalin");
                }
                //分摊的金额和费用的金额不等
                if (PriceResponse.FeeDetails.ToLookup(a => a.FeeAID).Any(b => PriceResponse.FeeAccount.FirstOrDefault(d => d.FeeAID == b.Key)?.TotalFee != b.Sum(c => c.TotalFee)))
                {
                    // The first mismatching key is found again. If it is positive while the first
                    // account still has FeeAID 0, a fee item is asked for; otherwise the grid
                    // error points at row 1, column nfeedetail plus the key.
                    var key = PriceResponse.FeeDetails.ToLookup(a => a.FeeAID).FirstOrDefault(b => PriceResponse.FeeAccount.FirstOrDefault(d => d.FeeAID == b.Key)?.TotalFee != b.Sum(c => c.TotalFee)).Key;
                    if (key > 0 && PriceResponse.FeeAccount.FirstOrDefault()?.FeeAID == 0)
                    {
                        return listod.AddError("请填写费用项目！", "feeid");
                    }
                    return listod.AddError(new GridIDBinderValidationResult("grid", 1, "费用金额和分摊的费用金额不等，请重新费用分摊！", new[] { "nfeedetail" + key }));
                }
                //表头表体的费用不相等
                if (PriceResponse.FeeDetails.Sum(a => a.TotalFee) != PriceResponse.FeeAccount.Sum(a => a.TotalFee)
                   || PriceResponse.Details.Sum(a => a.TotalFee) != PriceResponse.FeeAccount.Sum(a => a.TotalFee))
                {
                    return listod.AddError("费用金额合计和表体费用小计的和不等，请重新费用分摊！", "");
                }
                if (PriceResponse.Details.Sum(a => a.NTotalFee) != PriceResponse.FeeAccount.Sum(a => a.NTotalFee))
                {
                    return listod.AddError("费用金额合计和表体费用小计的和不等，请重新费用分摊！", "");
                }
                // Every payment line across all accounts has its pay account validated, after the
                // account-level checks above.
                var allfeemul = PriceResponse.FeeAccount.SelectMany(a => a.FeeMulAccountDetails);
                if (allfeemul.Count() > 0)
                {
                    foreach (var item in allfeemul)
                    {
                        //验证费用账户
                        var errmoneyFeeaid = AtypeValidator.Validate(item.FeePayAID, item.FullName, "feeaid");
                        if (errmoneyFeeaid.HasError())
                        {
                            return errmoneyFeeaid;
                        }
                    }
                }
            }
            else
            {
                // Outside the WePay branch only one fee account row is allowed; this count check
                // also keeps SingleOrDefault below from throwing.
                if (PriceResponse.FeeAccount.Count > 1) //可以有1行为空的情况下，如果此时大于1，则表示如果再换会付款方式就会丢失数据
                {
                    return listod.AddError("代客垫付费用项目大于1，请重新费用分摊！", "");
                }

                var feeAccount = PriceResponse.FeeAccount.SingleOrDefault();
                if (feeAccount != null)
                {
                    // Settlement unit and pay account are checked only when their ids are
                    // positive; the unit goes through SaleFeeValidate rather than Validate.
                    if (feeAccount.FeeBID > 0)
                    {
                        //验证费用相关往来单位
                        var feebiderr = BtypeValidator.SaleFeeValidate(feeAccount.FeeBID, -1, feeAccount.BFullName, "feebid", "费用结算单位", billtype: BillType.PRICERESPONSE_VCHTYPE);
                        if (feebiderr.HasError())
                        {
                            return feebiderr;
                        }
                    }
                    if (feeAccount.FeePayAID > 0)
                    {
                        //验证费用相关账户
                        var feemoneyerr = AtypeValidator.Validate(feeAccount.FeePayAID, feeAccount.AFullName, "feeaid");
                        if (feemoneyerr.HasError())
                        {
                            return feemoneyerr;
                        }
                    }
                    // Only a negative fee is rejected; a fee of exactly 0 is allowed.
                    if (feeAccount.TotalFee < 0)
                    {
                        return listod.AddError("代客垫付费用不能小于0！", "feemoney"); ;
                    }
                    // The paid amount may not exceed the fee: a fee of 50 with 60 paid gives -10
                    // and fails.
                    if (feeAccount.TotalInMoney > 0 && feeAccount.TotalFee - feeAccount.TotalInMoney < 0)
                    {
                        return listod.AddError("代客垫付，费用金额合计-费用实付金额，不能为负!", "feetotalin");
                    }
                    // Because && binds before ||, this passes when fee and unit are both positive
                    // or both zero. Only a zero fee with a settlement unit fails; a positive fee
                    // with no unit falls through without error.
                    if (feeAccount.TotalFee > 0 && (feeAccount.FeeBID > 0) || (feeAccount.TotalFee == 0 && feeAccount.FeeBID == 0))
                    { }
                    else if (feeAccount.TotalFee == 0 && feeAccount.FeeBID > 0)
                    {
                        return listod.AddError("已有结算账户请填写分摊金额！", "feemoney");
                    }
                    // The paid amount and the pay account must be both set or both absent; either
                    // one without the other fails with a message naming the missing field.
                    if (feeAccount.TotalInMoney > 0 && feeAccount.FeePayAID > 0 || (feeAccount.TotalInMoney == 0 && feeAccount.FeePayAID == 0))
                    { }
                    else
                    {
                        if (feeAccount.TotalInMoney == 0 && feeAccount.FeePayAID > 0)
                        {
                            return listod.AddError("已有付款账户请填写付款金额！", "feetotalin");
                        }
                        else if (feeAccount.TotalInMoney > 0 && feeAccount.FeePayAID == 0)
                        {
                            return listod.AddError("已有付款金额请选择付款账户！", "feeaid");
                        }
                    }
                }

            }
            #endregion
            // Null signals that every check passed.
            return null;
        }
    }
}
