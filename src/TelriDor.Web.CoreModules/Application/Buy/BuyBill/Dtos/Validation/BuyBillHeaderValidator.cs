/*
 * Validates a purchase bill input before it is saved. Header checks run in a fixed order, and the
 * method returns as soon as one fails. Store, trading units, warehouse, handler, department and
 * accounts are checked by injected validators. One database read stops the department from
 * changing on bills waiting for audit. The remaining checks cover rate, tax, discount, the pairing
 * of payment account and amount, opening-bill totals, the payment term, and the totals and
 * sub-accounts that fee accounts, fee allocations and bill lines must agree on.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos.Validation
{
    public class BuyBillHeaderValidator : ValidatorBase
    {
        /// <summary>
        /// Set once by the constructor. Used for the department lookup and passed on to the
        /// CommonAppValidator helpers.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;
        /// <summary>
        /// The constructor leaves these validator properties null. They must be assigned before
        /// Validate runs, or the first call on one throws.
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }
        public IBillATypeValidator AtypeValidator { get; set; }

        public BuyBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Returns null both when the target is not a BuyBillInput and when every check passes.
        /// Otherwise it returns the result of the first failing check.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            var buy = target as BuyBillInput;
            if (buy == null) return null;
            var errors = new List<ValidationResult>();
            // Only draft bills may be saved without a bill code.
            if (string.IsNullOrEmpty(buy.BillCode) && buy.Draft == false)
            {
                return errors.AddError("单据编号不能为空，请确认后重试！", "billcode");
            }

            var r1 = StypeValidator.Validate(buy.SID, buy.SFullName, "sid");
            if (r1.HasError()) return r1;

            // The same validator checks both the trading unit and the settlement unit, each with
            // its own field key and label.
            var r8 = BtypeValidator.Validate(buy.DealBID, -1, buy.DealBName, "dealbid", "往来单位", buy.BillType);
            if (r8.HasError()) return r8;

            var r9 = BtypeValidator.Validate(buy.BID, -1, buy.BFullName, "bid", "结算单位", buy.BillType);
            if (r9.HasError()) return r9;

            var r3 = StockValidator.Validate(buy.KInID, buy.SID, -1, buy.KInFullName, "kinid", "入库仓库");
            if (r3.HasError()) return r3;

            var r4 = EtypeValidator.Validate(buy.EID, -1, buy.EFullName, "eid", "经手人");
            if (r4.HasError()) return r4;

            var r5 = DtypeValidator.Validate(buy.DID, buy.DFullName, "did");
            if (r5.HasError()) return r5;


            // Applies only to an existing bill that is waiting for audit. The stored DID is
            // compared with the submitted one. With no matching row, QueryFirstOrDefault<int>
            // returns 0, so any non-zero DID fails. Example: stored 5, submitted 7, so the error
            // is bound to "DID".
            if (buy.BillNumberId > 0 && buy.IfAudit == IfAuditStatus.WaitAudit)
            {
                using (var dbcon = _dbConnectionFactory.Create())
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@billnumberid", buy.BillNumberId);
                    parameters.Add("@billtype", (int)buy.BillType);
                    var sql = @"select DID FROM Bill_BuyIndex where billnumberid=@billnumberid and billtype=@billtype";
                    var did = dbcon.QueryFirstOrDefault<int>(sql, parameters);
                    if (did != buy.DID)
                    {
                        return errors.AddError("待审核单据不允许修改部门，请确认后重试！", "DID");
                    }
                }
            }


            // A null SID or CID is passed as 0 to the shared helpers.
            var r6 = CommonAppValidator.CheckStypeAccount(_dbConnectionFactory, buy.SID ?? 0, buy.MultAType, buy.SFullName, "aid");
            if (r6.HasError()) return r6;

            var r7 = CommonAppValidator.CheckCurrencyalidate(_dbConnectionFactory, buy.CID ?? 0, buy.CFullName, -1, "cid");
            if (r7.HasError()) return r7;


            // The rate must be set and strictly positive. Tax is rejected only when it is
            // negative.
            if (buy.Rate == null || buy.Rate <= 0)
            {
                return errors.AddError("汇率不能为0或为空，请确认后重试！", "rate");
            }
            if (buy.Tax < 0)
            {
                return errors.AddError("税率不能为空，请确认后重试！", "tax");
            }
            if (buy.Discount == null)
            {
                return errors.AddError("扣率不能为空，请确认后重试！", "discount");
            }
            if (buy.Discount < 0)
            {
                return errors.AddError("系统要求扣率大于等于0，请确认后重试！", "discount");
            }

            if (buy.NTotalInMoney < 0)
            {
                return errors.AddError("实付金额不能小于零！", "ntotalinmoney");
            }
            // The payment account and the paid amount must come together. An amount above 0 needs
            // an AID, and an AID needs an amount above 0. Example: AID 3 with an amount of 0 fails
            // on "ntotalinmoney".
            if ((buy.AID == null || buy.AID == 0) && buy.NTotalInMoney > 0)
            {
                return errors.AddError("付款账户不能为空！", "aid");
            }
            if ((buy.AID != null && buy.AID != 0) && (buy.NTotalInMoney == null || buy.NTotalInMoney <= 0))
            {
                return errors.AddError("实付金额不能为空或者小于等于零！", "ntotalinmoney");
            }


            if (buy.MultAType != null && buy.MultAType.Count > 0)
            {
                foreach (var item in buy.MultAType)
                {
                    var r11 = AtypeValidator.Validate(item.AID, item.AFullName, "aid");
                    if (r11.HasError()) return r11;

                }
            }
            // Sums the lines' NTaxTotal, counting null as 0. This is the bill total used by the
            // opening-bill checks below.
            decimal totaltaxmoney = 0;
            foreach (var item in buy.Details)
            {
                totaltaxmoney += item.NTaxTotal == null ? 0 : Convert.ToDecimal(item.NTaxTotal);
            }


            // Only opening bills (IsIni) limit the settled and written-off amounts to the line
            // total.
            if (buy.IsIni && buy.NCompleteTotal > totaltaxmoney)
            {
                return errors.AddError("已结算原币金额不能大于总金额！", "ncompletetotal");
            }
            if (buy.IsIni && buy.NChargeOffTotal > totaltaxmoney)
            {
                return errors.AddError("已核销金额不能大于总金额！", "nchargeofftotal");
            }

            // A missing payment term defaults to 9999 and is written back onto the input object.
            buy.AlertDay = buy.AlertDay == null ? 9999 : buy.AlertDay;
            if (buy.AlertDay > 9999)
            {
                return errors.AddError("付款期限不能大于9999！", "alertday");
            }

            // Fewer fee details than fee accounts means some fee account has no allocation. Except
            // finds the first account FeeAID with no detail. A result of 0 is reported as a
            // missing fee item.
            if (buy.FeeDetails.Count < buy.FeeAccount.Count)
            {
                var indexid = buy.FeeAccount.Select(a => a.FeeAID).Except(buy.FeeDetails.Select(a => a.FeeAID)).FirstOrDefault();
                if (indexid == 0)
                {
                    return errors.AddError("请填写费用项目！", "feeid");

                }
                else
                {
                    // Finds the first line row index that has no fee detail and reports it
                    // 1-based. Example: line rows 0, 1, 2 and fee details on rows 0 and 2 give
                    // grid row 2, column "nfeedetail" plus the fee id.
                    var indexNo = buy.Details.Select(a => a.__RowIndex).OrderBy(a => a).Except(buy.FeeDetails.Select(a => a.__RowIndex)).FirstOrDefault();
                    return new List<ValidationResult>().AddError(new GridIDBinderValidationResult("gridin", (indexNo + 1), "请填写分摊金额", new List<string>() { "nfeedetail" + indexid }));
                }
            }

            // Every fee account must pass three checks: its fee item, its settlement unit and its
            // payment account.
            foreach (var item in buy.FeeAccount)
            {
                var r10 = AtypeValidator.Validate(item.FeeAID, item.FullName, "feeid", 1);
                if (r10.HasError()) return r10;

                var r13 = BtypeValidator.Validate(item.FeeBID, -1, item.BFullName, "feebid", "费用结算单位");
                if (r13.HasError()) return r13;

                var r12 = AtypeValidator.Validate(item.FeePayAID, item.AFullName, "feeaid");
                if (r12.HasError()) return r12;
            }


            // The header fee paid total must equal the sum of the fee accounts' TotalInMoney.
            if (buy.FeeTotalInMoney != buy.FeeAccount.Sum(a => a.TotalInMoney))
            {
                return errors.AddError("费用实付金额和“费用项目选择”中费用实付金额不一致，请重新填写！", "feetotalin");

            }

            // A fee account that has sub-account details needs a payment account.
            if (buy.FeeAccount.Any(a => a.FeePayAID == 0 && a.FeeMulAccountDetails.Count > 0))
            {
                return errors.AddError("费用付款账户不能为空！", "feeaid");

            }

            // Each sub-account line with a non-zero amount needs an account. Each line with an
            // account needs a non-zero amount (checked further down). A positive fee payment needs
            // at least one sub-account line.
            if (buy.FeeAccount.SelectMany(a => a.FeeMulAccountDetails).Any(a => a.TotalInMoney != 0 && a.FeePayAID == 0))
            {
                return errors.AddError("费用付款账户不能为空！", "feeaid");

            }

            if (buy.FeeTotalInMoney > 0 && buy.FeeAccount.SelectMany(a => a.FeeMulAccountDetails).Count() == 0)
            {
                return errors.AddError("费用付款账户不能为空！", "feeaid");
            }

            if (buy.FeeAccount.SelectMany(a => a.FeeMulAccountDetails).Any(a => a.FeePayAID != 0 && a.TotalInMoney == 0))
            {
                return errors.AddError("费用实付金额不能为空或者0！", "feetotalin");

            }

            // Groups fee details by FeeAID and compares each group's TotalFee sum with its
            // account's TotalFee. A group with no matching account compares against null and
            // counts as a mismatch. Example: account TotalFee 100 against details of 60 and 30 is
            // rejected.
            if (buy.FeeDetails.ToLookup(a => a.FeeAID).Any(b => buy.FeeAccount.FirstOrDefault(d => d.FeeAID == b.Key)?.TotalFee != b.Sum(c => c.TotalFee)))
            {
                var feeit = buy.FeeDetails.ToLookup(a => a.FeeAID).FirstOrDefault(b => buy.FeeAccount.FirstOrDefault(d => d.FeeAID == b.Key)?.TotalFee != b.Sum(c => c.TotalFee)).Key;
                // The mismatching key is found again. If the first fee account has no item (FeeAID
                // 0), this is reported as a missing fee item. Otherwise the error goes to grid row
                // 1.
                if (feeit > 0 && buy.FeeAccount.FirstOrDefault()?.FeeAID == 0)
                {
                    return errors.AddError("请填写费用项目！", "feeid");
                }
                else
                {
                    return new List<ValidationResult>().AddError(new GridIDBinderValidationResult("gridin", 1, "费用金额合计和分摊的费用金额不等，请重新费用分摊！", new List<string>() { "nfeedetail" + feeit }));
                }
            }

            // Three TotalFee sums must agree: fee details, bill lines and fee accounts. Then the
            // lines' and accounts' NTotalFee sums are compared.
            if (buy.FeeDetails.Sum(a => a.TotalFee) != buy.FeeAccount.Sum(a => a.TotalFee) || buy.Details.Sum(a => a.TotalFee) != buy.FeeAccount.Sum(a => a.TotalFee))
            {
                return errors.AddError("费用金额合计和表体费用小计的和不等，请重新费用分摊！", "");

            }

            if (buy.Details.Sum(a => a.NTotalFee) != buy.FeeAccount.Sum(a => a.NTotalFee))
            {
                return errors.AddError("费用金额合计和表体费用小计的和不等，请重新费用分摊！", "");

            }

            // Every fee account needs a settlement unit. This is checked after the amount rules,
            // so amount errors are reported first.
            if (buy.FeeAccount.Count > 0 && buy.FeeAccount.Any(a => a.FeeBID == 0))
            {
                return errors.AddError("费用结算单位不能为空！", "feebid"); ;

            }

            // Validates the payment account of each sub-account line across all fee accounts.
            var fm = buy.FeeAccount.SelectMany(a => a.FeeMulAccountDetails);
            if (fm.Count() > 0)
            {
                foreach (var item in fm)
                {
                    var r12 = AtypeValidator.Validate(item.FeePayAID, item.FullName, "feeaid");
                    if (r12.HasError()) return r12;
                }
            }



            // Null here means every check passed.
            return null;
        }
    }
}
