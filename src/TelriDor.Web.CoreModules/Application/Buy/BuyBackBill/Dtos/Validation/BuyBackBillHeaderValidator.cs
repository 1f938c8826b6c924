/*
 * Checks the header of a BuyBackBillInput and stops at the first failure, returning that error, or
 * null when everything passes or the target is another type. It calls the injected department,
 * business-unit, stock, employee, price-system and account validators. It also calls the static
 * account-set and currency checks with the database factory, then applies inline rules on rate,
 * tax, discount, received money, opening-balance amounts and payment days. It reads input.Details
 * to sum tax-included totals and may write a default into input.AlertDay.
 */
namespace TelriDor.Web.CoreModules.Application.Buy.BuyBackBill.Dtos.Validation
{
    using TelriDor.Web.CommonModules.Validation.Atype;
    using TelriDor.Web.CommonModules.Validation.Btype;
    using DbConnection;
    using TelriDor.Web.CommonModules.Validation.Dtype;
    using TelriDor.Web.CommonModules.Validation.Etype;
    using TelriDor.Web.CommonModules.Validation.Stock;
    using TelriDor.Web.CommonModules.Validation.Stype;
    using TelriDor.Web.CoreModules.Application.Common.Validation;
    using TelriDor.Web.FrameWorks.Runtime.Validation;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    public class BuyBackBillHeaderValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        #region Iocc规则

        /// <summary>
        /// 核对出入库仓库
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }

        /// <summary>
        /// 单据核对部门
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }

        /// <summary>
        /// 核对业务员
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }

        /// <summary>
        /// 核对价格体系
        /// </summary>
        public IBillDTypeValidator DtypeValidator { get; set; }

        /// <summary>
        /// 核对经销商
        /// </summary>
        public IBillBTypeValidator BtypeValidator { get; set; }

        /// <summary>
        /// 单据核对收付款账户
        /// </summary>
        public IBillATypeValidator AtypeValidator { get; set; }

        #endregion
        /// <summary>
        /// Stores the factory that the static CommonAppValidator checks use below.
        /// </summary>
        public BuyBackBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }
        public override List<ValidationResult> Validate(object target)
        {
            var input = target as BuyBackBillInput;
            if (input == null)
            {
                return null;
            }

            #region 表头的检查

            //部门核对
            var validationResults = this.StypeValidator.Validate(input.SID, input.SFullName, "sid");
            if (validationResults.HasError()) return validationResults;

            //经销商核对
            validationResults = this.BtypeValidator.Validate(input.DealBID, -1, input.DealBName, "dealbid", "往来单位", input.BillType);
            // One business-unit validator checks both DealBID and BID, with different labels; -1
            // fills the slot where the detail validator passes a 1-based row number.
            if (validationResults.HasError()) return validationResults;

            //结算单位核对
            validationResults = this.BtypeValidator.Validate(input.BID, -1, input.BFullName, "bid", "结算单位", input.BillType);
            if (validationResults.HasError()) return validationResults;

            //出库仓库核对
            validationResults = this.StockValidator.Validate(input.KOutID, input.SID, -1, input.KFullName, "koutid", "出库仓库", Models.BillType.BUYBACK_VCHTYPE);
            // The outbound stock is checked against the header department with the same bill-type
            // constant as the detail rows.
            if (validationResults.HasError()) return validationResults;

            //经手人核对
            validationResults = this.EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
            if (validationResults.HasError()) return validationResults;

            //核对价格体系
            validationResults = this.DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (validationResults.HasError()) return validationResults;

            //检查帐套
            validationResults =CommonAppValidator.CheckStypeAccount(this._dbConnectionFactory, input.SID ?? 0, input.MultAType, input.SFullName, "aid");
            if (validationResults.HasError()) return validationResults;
            //检查币别
            validationResults = CommonAppValidator.CheckCurrencyalidate(this._dbConnectionFactory, input.CID ?? 0, input.CFullName, -1, "cid");
            if (validationResults.HasError()) return validationResults;

            //表头上信息的检查
            List<ValidationResult> results = new List<ValidationResult>();
            // The exchange rate must be present and greater than zero.
            if ((input.Rate == null || input.Rate <= 0)) { return results.AddError("汇率不能为0或为空，请确认后重试！", "rate"); };
            if ((input.Tax == null || input.Tax < 0)) { return results.AddError("税率不能为空，请确认后重试！", "tax"); };
            if (input.Discount == null) { return results.AddError("扣率不能为空，请确认后重试！", "discount"); };
            if (input.Discount < 0) { return results.AddError("系统要求扣率大于等于0，请确认后重试！", "discount"); };
            // Received money and account must agree. With AID 0 and NTotalInMoney 50, the error is
            // on aid. With AID 3 and NTotalInMoney 0 or null, it is on ntotalinmoney. A null
            // amount with no account passes.
            if (input.NTotalInMoney < 0) { return results.AddError("实收金额不能小于零！", "ntotalinmoney"); };
            if ((input.AID == null || input.AID == 0) && input.NTotalInMoney > 0) { return results.AddError("收款账户不能为空！", "aid"); };
            if ((input.AID != null && input.AID != 0) && (input.NTotalInMoney == null || input.NTotalInMoney <= 0)) { return results.AddError("实收金额不能为空或者小于等于零！", "ntotalinmoney"); };

            //检查收款账户核对 
            if (input.MultAType != null && input.MultAType.Count > 0)
            {
                // Each entry in the account list is checked in turn, and the first failure is
                // returned.
                foreach (var p in input.MultAType)
                {
                    validationResults = this.AtypeValidator.Validate(p.AID, p.AFullName, "aid", 0);
                    if (validationResults.HasError()) return validationResults;
                }
            }
            var totalcost = decimal.Zero;
            //单据期初标记特有检查
            //表体金额求和
            foreach (var cd in input.Details)
            {
                // Rows with a null NTaxTotal count as zero: totals of 100, null and 50 give 150.
                totalcost += cd.NTaxTotal != null ? Convert.ToDecimal(cd.NTaxTotal) : decimal.Zero;
            }

            if (input.IsIni)
            {
                // Only opening-balance bills (IsIni) check that the settled amount is not above
                // the row sum; a null settled amount passes because the comparison is false.
                if (input.NCompleteTotal > totalcost) { return results.AddError("已结算原币金额不能大于总金额！", "ncompletetotal"); }
            }

            if (input.IsIni)
            {
                // The same opening-balance rule applies to the charged-off amount.
                if (input.NChargeOffTotal > totalcost) { return results.AddError("已核销金额不能大于总金额！", "nchargeofftotal"); }
            }

            // A missing payment period is written back into the input as 9999, which is the
            // largest value the next check allows.
            if (input.AlertDay == null) { input.AlertDay = 9999; };
            if (input.AlertDay > 9999) { return results.AddError("付款期限不能大于9999！", "alertday"); }
            #endregion
            // Null means every header check passed.
            return null;
        }
    }
}
