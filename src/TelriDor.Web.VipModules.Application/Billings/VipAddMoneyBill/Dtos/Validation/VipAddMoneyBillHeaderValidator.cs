/*
 * Validates the header of a VIP add-money bill input before it is saved, returning the first
 * failing list of validation results, or null when the input passes or is not a
 * VipAddMoneyBillInput. Handler, department and account checks are delegated to injected
 * validators in that order, followed by amount, account, end-date and settlement-unit rules
 * checked inline. The settlement-unit validator runs only when the collected amount differs from
 * the charge minus the preference amount.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.VipModules.Core.Billings;
using TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBill;

namespace TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBill.Dtos.Validation
{
    public class VipAddMoneyBillHeaderValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        /// <summary>
        /// The validators are set through properties, not the constructor, so each must be assigned
        /// before Validate runs, or dereferencing it throws.
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }
        public IBillATypeValidator AtypeValidator { get; set; }

        public VipAddMoneyBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Each check returns as soon as it fails, so callers see only the first error; the shared
        /// list validationResults3 receives at most one error.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            VipAddMoneyBillInput input = target as VipAddMoneyBillInput;
            if (input == null)
            { return null; }
            #region 经手人校验
            List<ValidationResult> validationResults =
                EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
            if (validationResults.HasError()) return validationResults;
            #endregion

            #region 部门校验
            validationResults = DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (validationResults.HasError()) return validationResults;
            #endregion

            #region 账户验证
            List<ValidationResult> ATypevalidationResults = AtypeValidator.Validate(input.AID, input.AFullName, "aid", 0);
            if (ATypevalidationResults.HasError()) return ATypevalidationResults;

            #endregion

            #region 合计验证
            List<ValidationResult> validationResults3 = new List<ValidationResult>();
            // This passes when a settlement unit or account is set or the charge equals the
            // preference amount, and also an account is set or nothing is collected. Example: BID
            // 0, AID 0, nTotalMoney 100 and nPreferenceMoney 0 fail the first part, giving the
            // account error.
            if (((input.BID != null && input.BID != 0) || (input.AID != null && input.AID != 0) || (input.nTotalMoney == input.nPreferenceMoney))
                && ((input.AID != null && input.AID != 0) || (input.nTotalInMoney == null) || input.nTotalInMoney == 0))
            { }
            else
            {
                return TelriDor.Web.FrameWorks.Runtime.Validation.ValidationResultListExtensions.AddError(validationResults3, "收款账户不能为空！", "aid");
            } 

            if(input.nTotalMoney == null || input.nTotalMoney == 0)
                return TelriDor.Web.FrameWorks.Runtime.Validation.ValidationResultListExtensions.AddError(validationResults3, "充值金额不能为空！", "ntotalmoney");
            // Negative amounts are rejected only while LimitSetting.LIMIT_VIP_CARD_MONEY_DEACTIVE
            // is false.
            if(!LimitSetting.LIMIT_VIP_CARD_MONEY_DEACTIVE && input.nTotalMoney != null && input.nTotalMoney<0)
                return ValidationResultListExtensions.AddError(validationResults3, "充值金额不允许为负数！", "ntotalmoney");
            if (input.vipczhmoney < 0M)
                return ValidationResultListExtensions.AddError(validationResults3, "充值后金额不能小于零！", "ntotalmoney");
            //选择了收款账户 就必须收款
            if(input.AID!=null && input.AID!=0 && (input.nTotalInMoney == null || input.nTotalInMoney == 0))
                return TelriDor.Web.FrameWorks.Runtime.Validation.ValidationResultListExtensions.AddError(validationResults3, "实收金额不能为空！", "ntotalinmoney");

            if (string.IsNullOrEmpty(input.enddate))
            {
                return TelriDor.Web.FrameWorks.Runtime.Validation.ValidationResultListExtensions.AddError(validationResults3, "有效期到不能为空！", "enddate");
            }
            
            //没有结算单位时 只能收取全额
            if((input.BID == null || input.BID == 0) && (input.nTotalMoney - input.nPreferenceMoney) != input.nTotalInMoney)
                return ValidationResultListExtensions.AddError(validationResults3, "该会员卡没有结算单位，故收款时只能收等额全款！", "ntotalinmoney");


            if ((input.BID == null || input.BID == 0) && input.AID == 39)
                return ValidationResultListExtensions.AddError(validationResults3, "该会员卡没有结算单位，故不能选择预收账款！", "aid");

            // When AID is -9999, the accounts sit in MultAType, so each entry is checked against
            // AID 39 as well.
            if ((input.BID == null || input.BID == 0) && input.AID == -9999 && input.MultAType.Count>0)
            {
                foreach (ATypeDetailEntity entity in input.MultAType)
                {
                    if (entity.AID == 39)
                        return ValidationResultListExtensions.AddError(validationResults3, "该会员卡没有结算单位，故不能选择预收账款！", "aid");
                }
            }

            //全额收 不验证结算单位
            if (input.nTotalMoney - input.nPreferenceMoney != input.nTotalInMoney )
            {
                List<ValidationResult> validationResults2 = BtypeValidator.Validate(input.BID, -1, input.BFullName, "bid", "结算单位", input.BillType);
                if (validationResults2.HasError()) return validationResults2;
            }
                

            #endregion

            // A null AlertDay is written back to the input as 9999, so this validator changes the
            // input it checks.
            input.AlertDay = input.AlertDay == null ? 9999 : input.AlertDay;
            if(input.AlertDay>9999)
                return TelriDor.Web.FrameWorks.Runtime.Validation.ValidationResultListExtensions.AddError(validationResults3, "付款期限不能大于9999！", "alertday");
            return null;
        }
    }
}
