/*
 * Validates an income bill's header fields and returns the first failure found, or null when every
 * check passes. The checks run in a fixed order: branch, dealing unit, settlement unit, handler,
 * department, currency, pairing of account with received amount, each multi-account entry,
 * opening-balance limits and AlertDay. Because the first failure returns at once, later fields are
 * not checked until earlier ones pass. It also changes the input, replacing a null AlertDay with
 * 9999.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Expense.InComeBill.Dtos.Validation
{
    public class InComeBillHeaderValidator : ValidatorBase
    {
        /// <summary>
        /// Used only for the currency check, which takes the factory directly.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        public IBillStypeValidator StypeValidator { get; set; }
        /// <summary>
        /// 经手人验证
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }
        /// <summary>
        /// 部门验证
        /// </summary>
        public IBillDTypeValidator DtypeValidator { get; set; }
        /// <summary>
        /// 往来单位验证
        /// </summary>
        public IBillBTypeValidator BtypeValidator { get; set; }

        /// <summary>
        /// 账户验证
        /// </summary>
        public IBillATypeValidator AtypeValidator { get; set; }

        public InComeBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
            InComeBillInput input = target as InComeBillInput;

            if (input == null) return null;

            var result0 = StypeValidator.Validate(input.SID, input.SFullName, "sid");
            if (result0.HasError())
                return result0;

            // The same unit validator checks both the dealing unit and the settlement unit, each
            // with its own field key and label.
            var result1 = BtypeValidator.Validate(input.DealBID,-1, input.DealBName, "dealbid", "往来单位");
            if (result1.HasError())
                return result1;

            var result3 = BtypeValidator.Validate(input.BID,-1, input.BFullName, "bid", "结算单位");
            if (result3.HasError())
                return result3;

            var result4 = EtypeValidator.Validate(input.EID,-1, input.EFullName, "eid", "经手人");
            if (result4.HasError())
                return result4;


            var result5 = DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (result5.HasError())
                return result5;

            var errorResult = new List<ValidationResult>();
            // A null currency ID is passed as 0 to the currency check.
            var result = CommonAppValidator.CheckCurrencyalidate(_dbConnectionFactory, input.CID == null ? 0 : (int)input.CID, input.CFullName, -1, "cid");
            if (result.HasError()) return result;

            // Account and received amount must be set together. For example, AID 0 with
            // NTotalInMoney 50 fails on the account, and AID 3 with NTotalInMoney 0 fails on the
            // amount below.
            if (input.AID == null || input.AID == 0)
            {
                if (input.NTotalInMoney != null && input.NTotalInMoney != 0)
                {
                    return errorResult.AddError("收款账户不能为空！", "aid");
                }
            }
            if (input.AID != null && input.AID != 0)
            {
                if (input.NTotalInMoney == null || input.NTotalInMoney == 0) {
                    return errorResult.AddError("实收金额不能为空！", "ntotalinmoney");
                }
            }
            
            // Each multi-account entry is checked in turn, and the first failing entry's result is
            // returned as is.
            if (input.MultAType != null && input.MultAType.Count > 0)
            {
                foreach (var item in input.MultAType)
                {
                    var result6 = AtypeValidator.Validate(item.AID, item.AFullName, "aid");
                    if (result6.HasError())
                        return result6;
                }
            }

            // Sums the detail NTotal values, counting null as 0, and a missing detail list gives
            // 0. For example, rows of 100, null and -30 total 70.
            Decimal TotalMoney = 0;
            foreach (var item in input.Details ?? new List<InComeBillInputDetail>())
            {
                TotalMoney += item.NTotal == null ? System.Convert.ToDecimal(0) : System.Convert.ToDecimal(item.NTotal);
            }

            // Only opening-balance bills check settled and written-off amounts, and the comparison
            // uses absolute values. With a total of 70, an NCompleteTotal of -80 fails because 80
            // > 70.
            if (input.IsIni)
            {
                if (input.NCompleteTotal != null && Math.Abs((decimal)input.NCompleteTotal) > Math.Abs(TotalMoney))
                {
                    return errorResult.AddError("已结算原币金额不能大于总金额！", "ncompletetotal");
                }
                if (input.NChargeOffTotal != null && Math.Abs((decimal)input.NChargeOffTotal) > Math.Abs(TotalMoney))
                {
                    return errorResult.AddError("已核销金额不能大于总金额！", "nchargeofftotal");
                }
            }

            // This writes back to the input, so code after validation sees 9999 instead of null.
            input.AlertDay = input.AlertDay == null ? 9999 : input.AlertDay;
            // 9999 itself passes and 10000 fails; there is no lower bound, so negative values
            // pass.
            if (input.AlertDay > 9999) 
            {
                return errorResult.AddError("付款期限不能大于9999！", "alertday");
            }

            return null;
        }

    }
}
