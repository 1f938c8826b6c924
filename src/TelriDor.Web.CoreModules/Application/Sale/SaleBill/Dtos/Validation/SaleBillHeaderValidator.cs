/*
 * Checks a sale bill input before it is saved and returns the first problem found, or null when
 * there is none. The injected validators for Stype, Btype, Stock, Etype, Dtype and Atype run
 * first, then the CommonAppValidator checks, which use the connection factory. A query then blocks
 * a department change on a pending bill, followed by range checks on header fields. Fee allocation
 * rules come last and differ by FeePayType. The validator properties are not set by the
 * constructor and must be assigned before Validate runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.MultipleAccount;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BillPublicService.FeeAccount;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos.Validation
{
    /// <summary>
    /// 销售验证
    /// </summary>
    public class SaleBillHeaderValidator : ValidatorBase
    {
        /// <summary>
        /// 单据仓储
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;
        /// <summary>
        /// 仓库验证
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }
        /// <summary>
        /// 职员验证
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }
        /// <summary>
        /// 职员验证
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }
        /// <summary>
        /// 部门验证
        /// </summary>
        public IBillDTypeValidator DtypeValidator { get; set; }

        /// <summary>
        /// 往来单位，
        /// </summary>
        public IBillBTypeValidator BtypeValidator { get; set; }
        /// <summary>
        ///  转账账户
        /// </summary>
        public IBillATypeValidator AtypeValidator { get; set; }
        /// <summary>
        /// 销售验证
        /// </summary>
        /// <param name="dbConnectionFactory"></param>
        public SaleBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            // The factory is the only constructor dependency; it is handed to the
            // CommonAppValidator checks and opens the connection for the department query below.
            _dbConnectionFactory = dbConnectionFactory;
        }
        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public override List<ValidationResult> Validate(object target)
        {
            // A target of any other type gives null, the same value as a passing bill, so no error
            // is reported for it.
            var sale = target as SaleBillInput;
            if (sale == null)
                return null;
            // Each direct check below returns on its first failure, so a caller sees a single
            // error per call.
            var validateResults = new List<ValidationResult>();

            // The delegated checks run in a fixed order and stop at the first HasError result, so
            // this order decides which error a user sees when several fields are wrong.
            var result = StypeValidator.Validate(sale.SID, sale.SFullName, "sid");
            if (result.HasError())
                return result;
            // The dealing unit and the settlement unit go through the same validator, told apart
            // only by the field key and label.
            result = BtypeValidator.Validate(sale.DealBID, -1, sale.DealBName, "dealbid", "往来单位", sale.BillType);
            if (result.HasError())
                return result;
            result = BtypeValidator.Validate(sale.BID, -1, sale.BFullName, "bid", "结算单位", sale.BillType);
            if (result.HasError())
                return result;
            // The outbound store is checked together with the SID value.
            result = StockValidator.Validate(sale.KOutID, sale.SID, -1, sale.KOutFullName, "koutid", "出库仓库");
            if (result.HasError())
                return result;
            result = EtypeValidator.Validate(sale.EID, -1, sale.EFullName, "eid", "经手人");
            if (result.HasError())
                return result;
            result = DtypeValidator.Validate(sale.DID, sale.DFullName, "did");
            if (result.HasError())
                return result;
            // A null SID here, like a null CID in the next check, is passed as 0.
            result = CommonAppValidator.CheckStypeAccount(_dbConnectionFactory, sale.SID.HasValue ? sale.SID.Value : 0, sale.MultAType, sale.SFullName, "aid");
            if (result.HasError())
                return result;
            result = CommonAppValidator.CheckCurrencyalidate(_dbConnectionFactory, sale.CID.HasValue ? sale.CID.Value : 0, sale.CFullName, -1, "cid");
            if (result.HasError())
                return result;
            //修改校验
            if (sale.BillNumberId.HasValue && sale.BillNumberId.Value > 0 && sale.IfAudit == 6)
            {
                // This applies only when an existing bill (BillNumberId above 0) with IfAudit
                // equal to 6 is resubmitted. The stored DID must equal the submitted one, with a
                // null DID read as 0. QueryFirstOrDefault<int> yields 0 when no row matches, so a
                // missing row passes only if DID is null or 0.
                using (var cn = _dbConnectionFactory.Create())
                {
                    var p = new SqlDbParameters();
                    p.Add("@billnumberid", sale.BillNumberId);
                    p.Add("@billtype", sale.BillType);
                    var storedDid = cn.QueryFirstOrDefault<int>("select DID FROM Bill_SaleIndex where billnumberid=@billnumberid and billtype=@billtype", p, null, null, null);
                    if (storedDid != (sale.DID ?? 0))
                        return validateResults.AddError("待审核单据不允许修改部门，请确认后重试！", "DID");
                }
            }
            // Rate must be strictly positive, while Tax and Discount may be 0.
            if (sale.Rate == null || sale.Rate <= 0)
                return validateResults.AddError("汇率不能为空，请确认后重试！", "rate");
            if (sale.Tax == null || sale.Tax < 0)
                return validateResults.AddError("税率不能为空，请确认后重试！", "tax");
            if (sale.Discount == null)
                return validateResults.AddError("扣率不能为空，请确认后重试！", "discount");
            if (sale.Discount < 0)
                return validateResults.AddError("系统要求扣率大于等于0，请确认后重试！", "discount");
            if (sale.NTotalInMoney < 0)
                return validateResults.AddError("实收金额不能小于零！", "ntotalinmoney");
            // A null AID with money received fails. An AID of 0 needs a positive amount, so AID 0
            // with an amount of 0 fails, while a null AID with an amount of 0 passes.
            if (sale.AID == null && sale.NTotalInMoney > 0)
                return validateResults.AddError("收款账户不能为空！", "aid");
            if (sale.AID == 0 && (sale.NTotalInMoney == null || sale.NTotalInMoney <= 0))
                return validateResults.AddError("实收金额不能为空或者小于等于零！", "ntotalinmoney");

            //付款账户
            if (sale.MultAType != null && sale.MultAType.Count > 0)
            {
                foreach (var item in sale.MultAType)
                {
                    // Every MultAType entry is validated on its own, and ImportType is converted
                    // to int for the call.
                    var listResult = AtypeValidator.Validate(Convert.ToInt32(sale.ImportType), item.AID, item.AFullName, "aid", 0);
                    if (listResult.HasError())
                        return listResult;
                }

            }
            //期初单据
            if (sale.IsIni)
            {
                // For opening bills, the settled and charged-off totals may not exceed the sum of
                // detail NTaxTotal values, with null counted as 0. Example: details of 100 and
                // null sum to 100, so an NCompleteTotal of 120 fails.
                decimal sumTaxTotal = 0;
                foreach (var item in sale.Details)
                {
                    sumTaxTotal += Convert.ToDecimal(item.NTaxTotal.HasValue ? item.NTaxTotal : 0);
                }
                if (sale.NCompleteTotal > sumTaxTotal)
                    return validateResults.AddError("已结算原币金额不能大于总金额！", "ncompletetotal");
                if (sale.NChargeOffTotal > sumTaxTotal)
                    return validateResults.AddError("已核销金额不能大于总金额！", "nchargeofftotal");


            }
            // A null AlertDay is written back to the input as 9999, so callers see the default;
            // 9999 itself is allowed.
            sale.AlertDay = sale.AlertDay == null ? 9999 : sale.AlertDay;
            if (sale.AlertDay > 9999)
                return validateResults.AddError("付款期限不能大于9999！", "alertday");
            //费用项目类型
            if (sale.FeePayType == FeePayType.WePay)
            {
                // Fewer FeeDetails than FeeAccount entries means some fee item has no allocation.
                // The first FeeAID missing from FeeDetails is looked up, and a result of 0 asks
                // for a fee item instead.
                if (sale.FeeDetails.Count < sale.FeeAccount.Count)
                {
                    var FeeId = sale.FeeAccount.Select(a => a.FeeAID).Except(sale.FeeDetails.Select(a => a.FeeAID)).FirstOrDefault();
                    if (FeeId == 0)
                        return validateResults.AddError("请填写费用项目！", "feeid");

                    // The first detail row with no fee allocation is reported, and the 1-based row
                    // number comes from adding 1. Example: detail rows 0, 1 and 2 with allocations
                    // on rows 0 and 2 give out1 = 1, so grid row 2 is flagged in column
                    // nfeedetail{FeeId}.
                    var out1 = sale.Details.Select(a => a.__RowIndex).OrderBy(a => a).Except(sale.FeeDetails.Select(a => a.__RowIndex)).FirstOrDefault();
                    return new List<ValidationResult>().AddError(new GridIDBinderValidationResult("gridout", out1 + 1, "请填写分摊金额", new[] { $"nfeedetail{FeeId}" }));
                }

                // Each fee item's fee account (mode 1), settlement unit and pay account (mode 0)
                // are validated before any totals are compared.
                foreach (var item in sale.FeeAccount)
                {
                    var vResultFee = AtypeValidator.Validate(item.FeeAID, item.FullName, "feeid", 1);
                    if (vResultFee.HasError())
                        return vResultFee;
                    var vResultFeeBid = BtypeValidator.Validate(item.FeeBID, -1, item.BFullName, "feebid", "费用结算单位");
                    if (vResultFeeBid.HasError())
                        return vResultFeeBid;
                    var vResultFeePayAccount = AtypeValidator.Validate(item.FeePayAID, item.AFullName, "feeaid", 0);
                    if (vResultFeePayAccount.HasError())
                        return vResultFeePayAccount;
                }
                if (sale.FeeTotalInMoney != sale.FeeAccount.Sum(a => a.TotalInMoney))
                    return validateResults.AddError("费用实付金额和“费用项目选择”中费用实付金额不一致，请重新填写！", "feetotalin");
                // These four checks pair pay accounts with amounts. A fee item with FeePayAID 0
                // may have no sub-details, and a sub-detail with money needs an account. A
                // positive header payment needs at least one sub-detail, and a sub-detail with an
                // account needs a non-zero amount.
                if (sale.FeeAccount.Any(a => a.FeePayAID == 0 && a.FeeMulAccountDetails.Count > 0))
                    return validateResults.AddError("费用付款账户不能为空！", "feeaid");
                if (sale.FeeAccount.SelectMany(a => a.FeeMulAccountDetails).Any(a => a.TotalInMoney != 0 && a.FeePayAID == 0))
                    return validateResults.AddError("费用付款账户不能为空！", "feeaid");
                if (sale.FeeTotalInMoney > 0 && sale.FeeAccount.SelectMany(a => a.FeeMulAccountDetails).Count() == 0)
                    return validateResults.AddError("费用付款账户不能为空！", "feeaid");
                if (sale.FeeAccount.SelectMany(a => a.FeeMulAccountDetails).Any(a => a.FeePayAID != 0 && a.TotalInMoney == 0))
                    return validateResults.AddError("费用实付金额不能为空或者0！", "feetotalin");
                // FeeDetails are grouped by FeeAID, and each group's TotalFee sum must equal the
                // matching FeeAccount TotalFee. A group with no matching account compares against
                // null and always fails. Example: allocations of 30 and 20 for FeeAID 5 against an
                // account fee of 40 fail.
                if (sale.FeeDetails.ToLookup(a => a.FeeAID, a => a).Any(b => sale.FeeAccount.FirstOrDefault(d => d.FeeAID == b.Key)?.TotalFee != b.Sum(c => c.TotalFee)))
                {
                    // The first mismatching group is found again only to get its key. The grid
                    // error always points at row 1.
                    var FeeId = sale.FeeDetails.ToLookup(a => a.FeeAID, a => a).Where(b => sale.FeeAccount.FirstOrDefault(d => d.FeeAID == b.Key)?.TotalFee != b.Sum(c => c.TotalFee)).FirstOrDefault().Key;
                    if (FeeId == 0 && sale.FeeAccount.FirstOrDefault()?.FeeAID == 0)
                        return validateResults.AddError("请填写费用项目！", "feeid");
                    return new List<ValidationResult>().AddError(new GridIDBinderValidationResult("gridout", 1, "费用金额和分摊的费用金额不等，请重新费用分摊！", new[] { $"nfeedetail{FeeId}" }));
                }
                // Three totals must agree: the allocations, the fee items and the detail rows'
                // TotalFee.
                if (sale.FeeDetails.Sum(a => a.TotalFee) != sale.FeeAccount.Sum(a => a.TotalFee) ||
                 sale.Details.Sum(a => a.TotalFee) != sale.FeeAccount.Sum(a => a.TotalFee))
                    return validateResults.AddError("费用金额合计和表体费用小计的和不等，请重新费用分摊！", "");
                if (sale.FeeAccount.Count > 0 && sale.FeeAccount.Any(a => a.FeeBID == 0))
                    return validateResults.AddError("费用结算单位不能为空！", "feebid");

                // Sub-detail pay accounts are validated one by one only after all totals match.
                var subList = sale.FeeAccount.SelectMany(a => a.FeeMulAccountDetails);
                if (subList.Count() > 0)
                {
                    foreach (var sub in subList)
                    {
                        var vResultFeePayAccount = AtypeValidator.Validate(sub.FeePayAID, sub.FullName, "feeaid", 0);
                        if (vResultFeePayAccount.HasError())
                            return vResultFeePayAccount;
                    }
                }
            }
            else
            {
                // The other fee pay type allows at most one fee item, which also keeps
                // SingleOrDefault below from throwing.
                if (sale.FeeAccount.Count > 1)
                    return validateResults.AddError("代客垫付费用项目大于1，请重新费用分摊！", "");
                var item = sale.FeeAccount.SingleOrDefault();
                if (item != null)
                {
                    // The settlement unit and the pay account are validated only when set to a
                    // positive id, and the unit uses SaleFeeValidate rather than Validate.
                    if (item.FeeBID > 0)
                    {
                        var vResultFeeBid = BtypeValidator.SaleFeeValidate(item.FeeBID, -1, item.BFullName, "feebid", "费用结算单位");
                        if (vResultFeeBid.HasError())
                            return vResultFeeBid;
                    }
                    if (item.FeePayAID > 0)
                    {
                        var vResultFeePayAccount = AtypeValidator.Validate(item.FeePayAID, item.AFullName, "feeaid", 0);
                        if (vResultFeePayAccount.HasError())
                            return vResultFeePayAccount;
                    }
                    // Only a negative fee is rejected; an empty fee item with a fee of 0 passes.
                    if (item.TotalFee < 0)
                        return validateResults.AddError("代客垫付费用不能小于0！", "feemoney");
                    // When money is paid, the fee must cover it. Example: a fee of 80 with 100
                    // paid gives -20 and fails.
                    if (item.TotalInMoney > 0 && (item.TotalFee - item.TotalInMoney < 0))
                        return validateResults.AddError("代客垫付，费用金额合计-费用实付金额，不能为负!", "feetotalin");
                    // A fee needs a settlement customer, and a settlement customer needs a fee.
                    if ((item.TotalFee > 0 && item.FeeBID <= 0) || (item.TotalFee == 0 && item.FeeBID != 0))
                    {
                        // The inner checks choose the message by which side of the pair is set.
                        if (item.TotalFee == 0 && item.FeeBID > 0)
                            return validateResults.AddError("已有结算账户请填写分摊金额！", "feemoney");
                        if (item.TotalFee > 0 && item.FeeBID == 0)
                            return validateResults.AddError("已有费用金额，请选择费用结算单位！", "feebid");
                    }

                    // The paid amount and the pay account follow the same pairing rule as the fee
                    // and its settlement unit.
                    if ((item.TotalInMoney > 0 && item.FeePayAID <= 0) || (item.TotalInMoney == 0 && item.FeePayAID != 0))
                    {
                        if (item.TotalInMoney == 0 && item.FeePayAID > 0)
                            return validateResults.AddError("已有付款账户请填写付款金额！", "feetotalin");
                        if (item.TotalInMoney > 0 && item.FeePayAID == 0)
                            return validateResults.AddError("已有付款金额请选择付款账户！", "feeaid");
                    }
                }
            }
            // Null signals that every check passed.
            return null;
        }
    }
}
