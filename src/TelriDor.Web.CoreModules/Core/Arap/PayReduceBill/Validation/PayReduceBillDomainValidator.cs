/*
 * Validates a payment-reduction bill by running header, line and closing checks and then a
 * pre-save header check, all through one CommonDomainValidator built on the caller's database
 * context. The bill entity and context are fixed in the constructor and read by every later call.
 * Which bill-code check runs depends on four user settings (BillCodeAllowRepeat,
 * BillCodeCreateTime, AlertBillCodeRepeat, IfBillCode) and on whether the bill is a draft.
 * PassProcessValidation is a separate entry point that confirms the bill code for the one setting
 * combination the header check leaves out for drafts.
 */
using TelriDor.Web.CoreModules.Core.Arap.PayReduceBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.DbConnection;
using GraspConfig = TelriDor.Web;

namespace TelriDor.Web.CoreModules.Core.Arap.PayReduceBill.Validation
{
    /// <summary>
    /// Checks a payment-reduction bill before it is saved and again when a later bill code has to
    /// be confirmed.
    /// </summary>
    public class PayReduceBillDomainValidator : IPayReduceBillDomainValidator
    {
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// The one bill every check in this class inspects; no method here replaces it after
        /// construction.
        /// </summary>
        protected PayReduceBillEntity PayReduceBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public PayReduceBillDomainValidator(IDbContext dbContext, PayReduceBillEntity payReduceBillEntity)
        {
            this.IDbContext = dbContext;
            this.PayReduceBillEntity = payReduceBillEntity;
            // The shared checks run on the same database context as this validator.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 保存前验证。
        /// </summary>
        /// <param name="IsCruxDataModify">状态行 核心数据修改是否可保存。</param>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // The header runs first, so a failing header check stops the run before the line,
            // closing and pre-save checks are reached.
            this.CheckBillIndex(IsCruxDataModify);
            this.CheckBillDetails(IsCruxDataModify);
            // Passes true for both flags no matter what the caller gave.
            this.CheckBillEnd(true,true);
            this.BeforeSaveIndexValidate();
        }
        /// <summary>
        /// This is public, so it can also be called on its own, outside ProcessValidation.
        /// </summary>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck = false)
        {
            this.CheckBuyOrSaleMinDiscount();
            this.CheckCommonDetails();
            this.CheckPrice();
            this.CheckStockQty();
            this.CheckOrder();
        }

        /// <summary>
        /// When called directly, IsPreSaveCheck defaults to true, the opposite of the default on
        /// CheckBillDetails.
        /// </summary>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck = true)
        {
            // Checks the discount amounts in both currencies, along with the bill's maker.
            ValidatorUtil.CheckPreferenceMoney(this.PayReduceBillEntity.PreferenceMoney, this.PayReduceBillEntity.NPreferenceMoney, this.PayReduceBillEntity.Maker);
            this.CheckOutOfPayMoney();
            this.CheckArLimit();
        }
        /// <summary>
        /// 检查表头
        /// </summary>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            // This account check runs before the bill-code logic and is not affected by any of the
            // bill-code settings.
            ValidatorUtil.CheckValidateAccount();
            //无需检查是否重复使用的单据号
            if (!GraspConfig.Config.UserConfigSetting.BillCodeAllowRepeat && (!this.PayReduceBillEntity.Draft || GraspConfig.Config.UserConfigSetting.BillCodeCreateTime != "2"))
            {
                // 如果提示允许重复使用单据号，则只有暂存单会进行检查，此情形下暂存单是用户必须不断进行单据号修改的
                if ((GraspConfig.Config.UserConfigSetting.AlertBillCodeRepeat && this.PayReduceBillEntity.Draft) || !(this.PayReduceBillEntity.Draft))
                {
                    //进行单据号检查
                    if (!GraspConfig.Config.UserConfigSetting.IfBillCode)
                    {
                        // Example: with BillCodeAllowRepeat false and a non-draft bill, the outer
                        // test passes whatever BillCodeCreateTime is. The inner test passes
                        // because Draft is false, and with IfBillCode false this plain check runs.
                        // A draft with BillCodeCreateTime "2" skips every code check here.
                        ValidatorUtil.CheckBillCode(this.PayReduceBillEntity.BillType, this.PayReduceBillEntity.BillCode, this.PayReduceBillEntity.BillNumberId);
                    }
                    else
                    {
                        // When IfBillCode is set, the confirming variant is used instead, with the
                        // same three arguments.
                        ValidatorUtil.CheckBillCodeWithConfirm(this.PayReduceBillEntity.BillType, this.PayReduceBillEntity.BillCode, this.PayReduceBillEntity.BillNumberId);
                    }
                }
                else if (!GraspConfig.Config.UserConfigSetting.AlertBillCodeRepeat && this.PayReduceBillEntity.Draft)
                {
                    // A draft with repeat warnings off gets the automatic check instead.
                    ValidatorUtil.CheckBillCodeWithAuto(this.PayReduceBillEntity.BillType, this.PayReduceBillEntity.BillCode, this.PayReduceBillEntity.BillNumberId);
                }
            }

            //检查账套
            ValidatorUtil.CheckAcItems(this.PayReduceBillEntity.ARAPACID, this.PayReduceBillEntity.SID);
            //检查币种
            ValidatorUtil.CheckCid(this.PayReduceBillEntity.ARAPACID, this.PayReduceBillEntity.SID, this.PayReduceBillEntity.CID);
            //检查日期,独立期初的时候,日期只能独立期初的开始期间之前（含）；
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(this.PayReduceBillEntity.SID, this.PayReduceBillEntity.IsIni, this.PayReduceBillEntity.BillDate, this.PayReduceBillEntity.Draft, this.PayReduceBillEntity.BillType, 0);
            //是否建账完成后下期初
            //如果不是修改完审核通过后单据，则会进行验证
            if (this.PayReduceBillEntity.ModifyAuditBill != 1)
            {
                // This check is skipped only when ModifyAuditBill is exactly 1. The account,
                // currency and date checks above run in every case.
                ValidatorUtil.CheckIsiniBill(this.PayReduceBillEntity.IsIni, this.PayReduceBillEntity.SID, this.PayReduceBillEntity.BillNumberId, this.PayReduceBillEntity.BillType);
            }
        }

        public void BeforeSaveIndexValidate()
        {
            // This passes the header date, type, SID and initial flag, with the fixed value -999
            // as the last argument.
            this.ValidatorUtil.BeforeSaveIndexValidate(
            this.PayReduceBillEntity.BillDate,
            this.PayReduceBillEntity.BillType,
            this.PayReduceBillEntity.SID,
            this.PayReduceBillEntity.IsIni, -999);
        }

        /// <summary>
        /// Runs only when codes are created at time "2" and may not repeat, which is the case that
        /// CheckBillIndex skips for drafts.
        /// </summary>
        public void PassProcessValidation()
        {
            // This is an exact string comparison, so only the value "2" qualifies. The test does
            // not depend on Draft, AlertBillCodeRepeat or IfBillCode.
            if (GraspConfig.Config.UserConfigSetting.BillCodeCreateTime=="2" && !GraspConfig.Config.UserConfigSetting.BillCodeAllowRepeat)
            {
                // This always uses the confirming variant, even when IfBillCode is off, unlike
                // CheckBillIndex.
                ValidatorUtil.CheckBillCodeWithConfirm(this.PayReduceBillEntity.BillType, this.PayReduceBillEntity.BillCode, this.PayReduceBillEntity.BillNumberId);
            }
        }
        private void CheckOutOfPayMoney()
        {
        }


        private void CheckBuyOrSaleMinDiscount()
        {

        }

        private void CheckCommonDetails()
        {

        }

        private void CheckPrice()
        {

        }

        private void CheckStockQty()
        {

        }

        private void CheckOrder()
        {

        }

        private void CheckArLimit()
        {

        }
    }
}
