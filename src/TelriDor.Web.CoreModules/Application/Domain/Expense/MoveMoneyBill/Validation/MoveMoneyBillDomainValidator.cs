/*
 * Runs the save-time checks for a transfer bill, reading the entity given to the constructor and
 * delegating each rule to a CommonDomainValidator built on the same database context.
 * ProcessValidation calls the header, detail and footer checks in that order and then the pre-save
 * hook. The work is done by the header checks (bill code, account item, currency, bill date) and
 * by the footer rate check. The explicit IDomainValidator members forward to the public methods.
 * PassProcessValidation runs one confirming bill-code check when configuration calls for it.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill.Domain;

namespace TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill.Validation
{
    /// <summary>
    /// 转账单据的校验逻辑
    /// </summary>
    public class MoveMoneyBillDomainValidator : IMoveMoneyBillDomainValidator, IDomainValidator, ITransientDependency
    {
        protected IDbContext IDbContext { get; set; }

        protected MoveMoneyBillEntity MoveMoneyBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// Every check reads this one entity, so its fields must be set before any validation
        /// method is called.
        /// </summary>
        public MoveMoneyBillDomainValidator(IDbContext dbContext, MoveMoneyBillEntity moveMoneyBillEntity)
        {
            this.IDbContext = dbContext;
            this.MoveMoneyBillEntity = moveMoneyBillEntity;
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        ///  处理保存前校验--工作流
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)      //Workflow2
        {
            // The detail check always gets IsPreSaveCheck false, and the footer check gets true
            // for both flags, whatever the caller passes.
            this.CheckBillIndex(IsCruxDataModify);
            this.CheckBillDetails(IsCruxDataModify, false);
            this.CheckBillEnd(true, true);
            this.BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 1、单据表头端的校验
        /// </summary>
        public void CheckBillIndex(bool IsCruxDataModify)        //Workflow2a1
        {
            ValidatorUtil.CheckValidateAccount();
            // No code check runs when codes may repeat, or for a draft when BillCodeCreateTime is
            // "2". Otherwise a non-draft, or a draft with AlertBillCodeRepeat on, gets the plain
            // check for manual codes or the confirming check; a draft with the alert off gets the
            // automatic check. Example: a draft, repeats not allowed, time "1", alert off, reaches
            // CheckBillCodeWithAuto.
            if (!(Config.UserConfigSetting.BillCodeAllowRepeat || (MoveMoneyBillEntity.Draft && Config.UserConfigSetting.BillCodeCreateTime == "2")))
            {
                if (Config.UserConfigSetting.AlertBillCodeRepeat && MoveMoneyBillEntity.Draft || !MoveMoneyBillEntity.Draft)
                {
                    if (!Config.UserConfigSetting.IfBillCode)   //手工输入
                    {
                        ValidatorUtil.CheckBillCode(MoveMoneyBillEntity.BillType, MoveMoneyBillEntity.BillCode, MoveMoneyBillEntity.BillNumberID);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(MoveMoneyBillEntity.BillType, MoveMoneyBillEntity.BillCode, MoveMoneyBillEntity.BillNumberID);
                    }
                }
                else if (!Config.UserConfigSetting.AlertBillCodeRepeat && MoveMoneyBillEntity.Draft)
                {
                    ValidatorUtil.CheckBillCodeWithAuto(MoveMoneyBillEntity.BillType, MoveMoneyBillEntity.BillCode, MoveMoneyBillEntity.BillNumberID);
                }
            }
            // These checks run whichever bill-code branch was taken.
            ValidatorUtil.CheckAcItems(MoveMoneyBillEntity.ARAPACID, MoveMoneyBillEntity.SID);
            ValidatorUtil.CheckCid(MoveMoneyBillEntity.ARAPACID, MoveMoneyBillEntity.SID, MoveMoneyBillEntity.CID);
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(MoveMoneyBillEntity.SID, false, MoveMoneyBillEntity.BillDate, MoveMoneyBillEntity.Draft, MoveMoneyBillEntity.BillType, 0);
        }

        /// <summary>
        /// 2、单据表身端的校验
        /// </summary>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
        }

        /// <summary>
        ///3、单据表尾的校验
        /// </summary>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)              // Workflow2a3
        {
            // Both amount pairs passed to CheckRate are the header's TotalMoney and NTotalMoney.
            ValidatorUtil.CheckRate(MoveMoneyBillEntity.Rate, MoveMoneyBillEntity.TotalMoney, MoveMoneyBillEntity.NTotalMoney,MoveMoneyBillEntity.TotalMoney, MoveMoneyBillEntity.NTotalMoney);
        }

        public void BeforeSaveIndexValidate()        //Workflow2a3
        {

        }

        /// <summary>
        /// 校验单据表头端
        /// </summary>
        void IDomainValidator.CheckBillIndex(bool IsCruxDataModify)
        {
            this.CheckBillIndex(IsCruxDataModify);
        }

        void IDomainValidator.CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            this.CheckBillDetails(IsCruxDataModify, IsPreSaveCheck);
        }

        void IDomainValidator.CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            this.CheckBillEnd(IsCruxDataModify, IsPreSaveCheck);
        }

        void IDomainValidator.BeforeSaveIndexValidate()
        {
            this.BeforeSaveIndexValidate();
        }

        public void PassProcessValidation()
        {
            // This covers the case CheckBillIndex skips for drafts when codes are created at time
            // "2".
            if (Config.UserConfigSetting.BillCodeCreateTime == "2" && !Config.UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(MoveMoneyBillEntity.BillType, MoveMoneyBillEntity.BillCode, MoveMoneyBillEntity.BillNumberID);
            }
        }
    }
}
