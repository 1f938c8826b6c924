/*
 * Validates an income (receipt) bill entity around saving, and passes most of the checks to a
 * CommonDomainValidator that shares this class's database context. Global settings in
 * Config.UserConfigSetting decide which checks run. ProcessValidation runs before save in a fixed
 * order: header checks, detail checks, end-of-bill amount checks, then the common pre-save checks.
 * PassProcessValidation runs after a successful save. Failures are raised as exceptions by the
 * helpers, such as BillHandleResultException, rather than returned.
 */
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Core.Expense.InComeBill.Validation
{
    /// <summary>
    /// 收款单领域模型单据校验类
    /// </summary>
    public class InComeBillDomainValidator : IInComeBillDomainValidator, CoreModules.Core.Common.Validation.IDomainValidator
    {
        protected IDbContext IDbContext { get; set; }

        protected CoreModules.Core.Expense.InComeBill.Domain.InComeBillEntity InComeBillEntity { get; set; }

        protected CoreModules.Core.Common.Validation.CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// 创建领域模型单据校验类一个新的实例。
        /// </summary>
        /// <param name="dbContext">
        /// 数据库操作
        /// </param>
        /// <param name="inComeBillEntity">
        /// 单据领域模型
        /// </param>
        public InComeBillDomainValidator(IDbContext dbContext, CoreModules.Core.Expense.InComeBill.Domain.InComeBillEntity inComeBillEntity)
        {
            IDbContext = dbContext;
            InComeBillEntity = inComeBillEntity;
            // The helper is built from the same dbContext, so its lookups use the same connection
            // as the caller.
            ValidatorUtil = new CoreModules.Core.Common.Validation.CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 单据保存前处理自动校验
        /// </summary>
        /// <param name="IsCruxDataModify">
        /// 关键数据是否发生变化
        /// </param>
        /// <param name="IsPreSaveCheck">
        /// 是否预保存校验
        /// </param>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // The arguments are not passed straight through: CheckBillDetails always gets false
            // for its second flag, and CheckBillEnd always gets true for both. IsPreSaveCheck
            // itself is never read.
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify, false);
            CheckBillEnd(true, true);
            BeforeSaveIndexValidate();

        }

        /// <summary>
        /// 单据表头部分处理验证
        /// </summary>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            ValidatorUtil.CheckValidateAccount();
            // The bill-code duplicate check is skipped when repeats are allowed. It is also
            // skipped for a draft when BillCodeCreateTime is "2"; in that case
            // PassProcessValidation checks the code after saving. A non-draft enters this branch
            // even when the setting is "2".
            if (!Config.UserConfigSetting.BillCodeAllowRepeat && (!InComeBillEntity.Draft || !(Config.UserConfigSetting.BillCodeCreateTime == "2")))
            {
                // A saved bill, or a draft whose repeat alert is enabled, takes the plain or
                // confirm check depending on IfBillCode. A draft with the alert disabled takes the
                // auto variant instead.
                if ((Config.UserConfigSetting.AlertBillCodeRepeat && InComeBillEntity.Draft) || !InComeBillEntity.Draft)
                {
                    if (Config.UserConfigSetting.IfBillCode == false)
                    {
                        ValidatorUtil.CheckBillCode(InComeBillEntity.BillType, InComeBillEntity.BillCode, InComeBillEntity.BillNumberID);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(InComeBillEntity.BillType, InComeBillEntity.BillCode, InComeBillEntity.BillNumberID);
                    }

                }
                else if (!Config.UserConfigSetting.AlertBillCodeRepeat && InComeBillEntity.Draft)
                {
                    ValidatorUtil.CheckBillCodeWithAuto(InComeBillEntity.BillType, InComeBillEntity.BillCode, InComeBillEntity.BillNumberID);
                }
            }
            // These common checks run whatever the bill-code settings are. They cover the account
            // items, the initial-bill flag and the bill date when the store type is open
            // independently.
            ValidatorUtil.CheckAcItems(InComeBillEntity.ARAPACID, InComeBillEntity.SID);
            ValidatorUtil.CheckIsiniBill(InComeBillEntity.IsIni, InComeBillEntity.SID, InComeBillEntity.BillNumberID, InComeBillEntity.BillType);
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(InComeBillEntity.SID, InComeBillEntity.IsIni, InComeBillEntity.BillDate, InComeBillEntity.Draft, InComeBillEntity.BillType, 0);
        }



        /// <summary>
        /// 单据表体部分验证
        /// </summary>
        /// <param name="IsCruxDataModify">
        /// 关键数据是否发生变化
        /// </param>
        /// <param name="IsPreSaveCheck">
        /// 是否预保存校验
        /// </param>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckOrder();
        }

        /// <summary>
        /// 单据表体结尾部分验证
        /// </summary>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckArLimit();
            CheckOutOfPayMoney();
        }

        /// <summary>
        /// 保存前公共验证，闭库、结账验证等
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // Covers the common pre-save rules, such as closed periods and settled accounts, for
            // the bill's date, type, store and initial flag.
            ValidatorUtil.BeforeSaveIndexValidate(InComeBillEntity.BillDate, InComeBillEntity.BillType, InComeBillEntity.SID, InComeBillEntity.IsIni, -999);
        }

        /// <summary>
        /// 保存成功后处理验证
        /// </summary>
        public void PassProcessValidation()
        {
            // This matches the deferred case in CheckBillIndex: when codes are created at "2",
            // uniqueness is checked only after save and only if repeats are not allowed.
            if (Config.UserConfigSetting.BillCodeCreateTime == "2")
            {
                if (!Config.UserConfigSetting.BillCodeAllowRepeat)
                {
                    ValidatorUtil.CheckBillCodeWithConfirm(InComeBillEntity.BillType, InComeBillEntity.BillCode, InComeBillEntity.BillNumberID);
                }
            }
        }





        private void CheckOutOfPayMoney()//收款金额不能大于 单据总金额 红蓝单负正单
        {
            // The check is skipped for initial bills, and also when PaymentSreceived is 1.
            if (!InComeBillEntity.IsIni)
            {
                if ((Config.UserConfigSetting.PaymentSreceived != 1))
                {
                    // For a positive total, the received amount must not be negative, and total
                    // minus received minus preference must not drop below zero. Example: 100 - 90
                    // - 20 = -10, which raises the error.
                    if (InComeBillEntity.NTotalMoney >= 0)
                    {
                        Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError((InComeBillEntity.NTotalInMoney < 0), "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");
                        if (((InComeBillEntity.NTotalMoney - InComeBillEntity.NTotalInMoney) - InComeBillEntity.NPreferenceMoney) < 0)
                        {
                            Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                        }
                    }
                    else
                    {
                        // A negative total is the mirror case. The received amount must not be
                        // positive, and the remainder must not rise above zero. Example: -100 -
                        // (-90) - (-20) = 10, which raises the error.
                        Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError((InComeBillEntity.NTotalInMoney > 0), "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");
                        if (((InComeBillEntity.NTotalMoney - InComeBillEntity.NTotalInMoney) - InComeBillEntity.NPreferenceMoney) > 0)
                        {
                            Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                        }
                    }
                }
            }
        }

        void CheckOrder()
        {
        }



        void CheckArLimit()
        {
        }

    }
}
