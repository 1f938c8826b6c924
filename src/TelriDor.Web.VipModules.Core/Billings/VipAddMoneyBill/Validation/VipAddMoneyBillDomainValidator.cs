/*
 * Validates a member add-money bill entity using settings from Config.UserConfigSetting and a
 * CommonDomainValidator built over the same database context. ProcessValidation runs the steps in
 * a fixed order: header checks (account, duplicate bill code, store date), detail checks, end
 * checks (member, then received-money limits), and finally a pre-save index check with the bill
 * date, type and store id. PassProcessValidation is a separate entry point that repeats only the
 * confirmable duplicate-code check. The money rules report failures through
 * BillHandleResultException.ThrowError, and the other rules are delegated to the shared validator.
 */
using TelriDor.DbConnection;
using TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBill.Domain;
using TelriDor.Web.VipModules.Core.Common.Validation;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;

namespace TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBill.Validation
{
    /// <summary>
    /// 会员订金验证
    /// </summary>
    public class VipAddMoneyBillDomainValidator : IVipAddMoneyBillDomainValidator
    {
        protected IDbContext IDbContext { get; set; }

        protected VipAddMoneyBillEntity VipAddMoneyBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        public VipAddMoneyBillDomainValidator(IDbContext dbContext, VipAddMoneyBillEntity vipAddMoneyBillEntity)
        {
            this.IDbContext = dbContext;

            this.VipAddMoneyBillEntity = vipAddMoneyBillEntity;

            // The shared validator gets the same context that is stored on this instance, so both
            // work against one database connection.
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 业务逻辑验证 
        /// </summary>
        public void ProcessValidation()
        {
            // An early return inside CheckBillIndex leaves only that method, so ProcessValidation
            // still goes on to the detail, end and pre-save steps.
            this.CheckBillIndex(true);

            this.CheckBillDetails(true, false);

            this.CheckBillEnd(true, true);

            this.BeforeSaveIndexValidate();
        }
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            ValidatorUtil.CheckValidateAccount();
            // The duplicate-code check runs only when the repeat alert is on and repeated codes
            // are not allowed. IfBillCode then picks the plain check or the variant with
            // confirmation.
            if (Config.UserConfigSetting.AlertBillCodeRepeat 
                && !Config.UserConfigSetting.BillCodeAllowRepeat)
            {
                if (!Config.UserConfigSetting.IfBillCode)
                {
                    ValidatorUtil.CheckBillCode(this.VipAddMoneyBillEntity.BillType,
                        this.VipAddMoneyBillEntity.BillCode,
                        this.VipAddMoneyBillEntity.BillNumberId);
                }
                else
                {
                    // A draft is exempt from the duplicate-code check when BillCodeCreateTime is
                    // "2". In that case it returns before the store date check below, so that
                    // check is skipped as well.
                    if (this.VipAddMoneyBillEntity.Draft 
                        && Config.UserConfigSetting.BillCodeCreateTime == "2")
                    {
                        return;
                    }
                    ValidatorUtil.CheckBillCodeWithConfirm(this.VipAddMoneyBillEntity.BillType,
                        this.VipAddMoneyBillEntity.BillCode, this.VipAddMoneyBillEntity.BillNumberId);
                }
            }
            // Every bill that did not return above reaches this check, which receives the store id
            // and the bill date.
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(this.VipAddMoneyBillEntity.SID, true, this.VipAddMoneyBillEntity.BillDate);
        }

        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            this.CheckOrder();
        }

 
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Member checks run before the received-money limits, so a member problem is reported
            // first.
            this.VipValidation();
            this.CheckOutOfPayMoney();
        }

        public void BeforeSaveIndexValidate()
        {
            ValidatorUtil.BeforeSaveIndexValidate(VipAddMoneyBillEntity.BillDate,VipAddMoneyBillEntity.BillType,VipAddMoneyBillEntity.SID,false);
        }

        public void PassProcessValidation()
        {
            // This applies the same confirmable duplicate-code check that CheckBillIndex skips, so a
            // draft exempted there is still checked when it is passed.
            if (Config.UserConfigSetting.BillCodeCreateTime == "2"
                && !Config.UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(this.VipAddMoneyBillEntity.BillType,
                        this.VipAddMoneyBillEntity.BillCode, this.VipAddMoneyBillEntity.BillNumberId);
            }
        }

 

        #region Vip Validation

        /// <summary>
        /// 会员的方法验证
        /// </summary>
        public void VipValidation()
        {
            // The member is first checked against the bill's store and then, by card number,
            // against the bill date.
            this.ValidatorUtil.CheckVipApplyStype(this.VipAddMoneyBillEntity.vipid, this.VipAddMoneyBillEntity.SID);

            this.ValidatorUtil.CheckVipCardNo(this.VipAddMoneyBillEntity.vipid, this.VipAddMoneyBillEntity.BillDate);
        }

        /// <summary>
        /// 未收未付验证
        /// 系统设置的收付款必须不超过本位金额
        /// </summary>
        private void CheckOutOfPayMoney()
        {
            // A PaymentSreceived setting of 1 turns off all received-money limits for this bill.
            if (Config.UserConfigSetting.PaymentSreceived == 1)
            {
                return;
            }
            //金额为正的单据
            if (VipAddMoneyBillEntity.nTotalMoney >= 0)
            {
                // A total of zero is handled as a positive bill, so a zero-total bill must not
                // carry a negative received amount.
                BillHandleResultException.ThrowError(VipAddMoneyBillEntity.nTotalInMoney < 0, "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");
                // The remainder is the total minus the received amount minus the preference
                // amount. For example, a total of 100, received 80 and preference 30 gives -10,
                // which is rejected.
                var otherInMoney = VipAddMoneyBillEntity.nTotalMoney - VipAddMoneyBillEntity.nTotalInMoney - VipAddMoneyBillEntity.nPreferenceMoney;
                if (otherInMoney < 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                    return;
                }
            }
            else
            {
                // Negative bills mirror the positive rule. For example, a total of -100, received
                // -80 and preference -30 gives a remainder of 10, which is above zero and is
                // rejected.
                BillHandleResultException.ThrowError(VipAddMoneyBillEntity.nTotalInMoney > 0, "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");
                var otherInMoney = VipAddMoneyBillEntity.nTotalMoney - VipAddMoneyBillEntity.nTotalInMoney - VipAddMoneyBillEntity.nPreferenceMoney;
                if (otherInMoney > 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                }
            }



        }


        #endregion

        #region 单价验证

        private void CheckPrice()
        {
        }
        #endregion

        #region 明细数量相关验证

        private void CheckOrder()
        {
        }
        #endregion
    }
}
