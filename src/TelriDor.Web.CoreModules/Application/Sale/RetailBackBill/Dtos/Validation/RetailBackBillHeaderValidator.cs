/*
 * Checks the header of a retail back bill before it is saved. Validate casts the target to
 * RetailBackBillInput and runs a fixed chain of checks: store, dealing unit, settlement unit,
 * in-warehouse, handler, distribution centre, currency, then rate, tax, discount, paid amount and
 * accounts. Each check returns its own error list as soon as it fails, so only the first problem
 * is reported. The six validator properties are not set by the constructor and must be assigned
 * before Validate runs, or the first call on them throws a NullReferenceException.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Sale.RetailBackBill.Dtos.Validation
{
    /// <summary>
    /// 零售退货单表头验证器
    /// </summary>
    public class RetailBackBillHeaderValidator : ValidatorBase
    {
        /// <summary>
        /// 连接工厂
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// 仓库的验证器
        /// </summary>
        public IBillStockValidator StockValidator
        {
            // Left null by the constructor, like the other five validator properties; it is called
            // without a null check in Validate.
            get; set;
        }
        /// <summary>
        /// 门店的验证器
        /// </summary>
        public IBillStypeValidator StypeValidator
        {
            get; set;
        }
        /// <summary>
        /// 经手人的验证器
        /// </summary>
        public IBillETypeValidator EtypeValidator
        {
            get; set;
        }
        /// <summary>
        /// 配送中心的验证器
        /// </summary>
        public IBillDTypeValidator DtypeValidator
        {
            get; set;
        }
        /// <summary>
        /// 客户的验证器
        /// </summary>
        public IBillBTypeValidator BtypeValidator
        {
            get; set;
        }
        /// <summary>
        /// 账户验证器
        /// </summary>
        public IBillATypeValidator AtypeValidator
        {
            get; set;
        }

        /// <summary>
        /// 零售退货单表头验证器
        /// </summary>
        public RetailBackBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            // The factory is used only by the currency check, which takes it as its first
            // argument.
            _dbConnectionFactory = dbConnectionFactory;
        }
        /// <summary>
        /// 验证器
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public override List<ValidationResult> Validate(object target)
        {
            var input = target as RetailBackBillInput;
            // A null target or any other type returns null, which is the same result as passing
            // every check.
            if (input == null) { return null; }

            ///前台的验证
            #region 整单保存验证
            var StypeValidatorResult = StypeValidator.Validate
                (input.SID
                , input.SFullName, "sid");
            // Returning here skips all later checks, so a bad store hides any other header error.
            if (StypeValidatorResult.HasError())
                return StypeValidatorResult;
           
            ///业务往来单位验证
            var DealBIDValidatorResult = BtypeValidator.Validate
               (input.DealBID, -1
               , input.DealBName, "dealbid", "往来单位", input.BillType);
            if (DealBIDValidatorResult.HasError())
                return DealBIDValidatorResult;

            ///结算单位验证
            var BIDValidatorResult = BtypeValidator.Validate
               (input.BID, -1
               , input.BFullName, "bid", "结算单位", input.BillType);
            if (BIDValidatorResult.HasError())
                return BIDValidatorResult;
            ///入库仓库验证
            var KInIDValidatorResult = StockValidator.Validate
                (input.KInID
                , input.SID
                , -1
                , input.KInFullName, "kinid", "入库仓库");
            // The warehouse check also receives the store id SID as its second argument.
            if (KInIDValidatorResult.HasError())
                return KInIDValidatorResult;

            ///经手人验证
            var EIDValidatorResult = EtypeValidator.Validate
                (input.EID, -1
                , input.EFullName, "eid", "经手人");
            if (EIDValidatorResult.HasError())
                return EIDValidatorResult;

            ///配送中心验证
            var DIDValidatorResult = DtypeValidator.Validate
                (input.DID
                , input.DFullName, "did");
            if (DIDValidatorResult.HasError())
                return DIDValidatorResult;

            //币别验证
            var ValidatorResult = new List<ValidationResult>();

            // A null currency id is passed to the currency check as 0.
            var CIDValidatorResult = CommonAppValidator.CheckCurrencyalidate
            (_dbConnectionFactory,
            input.CID ?? 0
            , input.CFullName, -1, "cid");
            if (CIDValidatorResult.HasError())
                return CIDValidatorResult;
            ///汇率验证
            if (input.Rate == null || input.Rate <= 0)
            {
                // The rate must be positive: null, 0 and negative values all fail.
                return ValidatorResult.AddError("汇率不能为0或为空，请确认后重试！", "rate");
            }

            //税率验证
            if (input.Tax == null || input.Tax < 0)
            {
                // A tax of 0 passes; only null or a negative tax fails.
                return ValidatorResult.AddError("税率不能为空，请确认后重试！", "tax");
            }
            //扣率验证
            if (input.Discount == null)
            {
                return ValidatorResult.AddError("扣率不能为空，请确认后重试！", "discount");
            }
            if (input.Discount < 0)
            {
                // A discount of 0 passes this check.
                return ValidatorResult.AddError("系统要求扣率大于等于0，请确认后重试！", "discount");
            }
            //收款金额验证
            if (input.NTotalInMoney != input.AfterPreference && input.AfterPreference != 0)
            {
                // The paid amount must equal the amount after rounding unless that amount is 0.
                // For example, NTotalInMoney 98 with AfterPreference 100 fails, while
                // AfterPreference 0 skips the check. A null AfterPreference counts as not 0, so it
                // also fails unless NTotalInMoney is null too.
                return ValidatorResult.AddError(string.Format("实付金额【{0}】不等于抹零后金额【{1}】！", input.NTotalInMoney, input.AfterPreference), "ntotalinmoney");
            }
            //账户验证

            if ((input.AID == null || input.AID == 0) && input.NTotalInMoney != null && input.NTotalInMoney != 0)
            {
                // A non-null, non-zero paid amount requires an AID other than null or 0.
                return ValidatorResult.AddError("付款账户不能为空！", "aid");

            }
            if (input.NTotalInMoney == 0 && input.NTotalInMoney != input.AfterPreference)
            {
                return ValidatorResult.AddError("收款金额不能为空！", "ntotalinmoney");
            }
            if (input.MultAType != null && input.MultAType.Count > 0)
            {
                foreach (var item in input.MultAType)
                {
                    // Convert.ToInt32 turns a null ImportType into 0. An ImportType left at its
                    // default of -999 is passed through unchanged. Each account row is checked by
                    // its own AID, and the first failing row ends validation.
                    var AIDValidatorResult = AtypeValidator.Validate
                 (Convert.ToInt32(input.ImportType), item.AID, item.AFullName, "aid", 0);
                    if (AIDValidatorResult.HasError())
                        return AIDValidatorResult;
                }
            }

            if (input.AID != null && input.AID != 0 && (input.NTotalInMoney == null || input.NTotalInMoney < 0))
            {
                // Once an account is chosen, the paid amount may be 0 but not null or negative.
                return ValidatorResult.AddError("实付金额不能为空或者小于零！", "ntotalinmoney");
            }
            #endregion

            // Null means no errors, the same result as a target of the wrong type.
            return null;
        }
    }



}
