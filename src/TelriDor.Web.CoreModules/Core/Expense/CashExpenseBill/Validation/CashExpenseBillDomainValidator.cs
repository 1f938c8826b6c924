/*
 * Checks a cash expense bill before it is saved and again when it is posted. Shared account,
 * bill-code, customer and date checks are delegated to a CommonDomainValidator built on the same
 * database context. ProcessValidation runs the header checks, the detail checks, the closing
 * amount check and the pre-save date check in that order. A failing check throws, which stops the
 * steps after it. PassProcessValidation covers the bill-code check that CheckBillIndex skips for
 * drafts when BillCodeCreateTime is "2".
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Expense.CashExpenseBill.Domain;
using TelriDor.Web.Core.Billings.Exceptions;

namespace TelriDor.Web.CoreModules.Core.Expense.CashExpenseBill.Validation
{
    public class CashExpenseBillDomainValidator : ICashExpenseBillDomainValidator
    {
        protected IDbContext IDbContext { get; set; }

        protected CashExpenseBillEntity CashExpenseBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// The entity is held by reference, so each check reads the values the entity has when the
        /// check runs, not when the validator was built.
        /// </summary>
        public CashExpenseBillDomainValidator(IDbContext dbContext, CashExpenseBillEntity cashExpenseBillEntity)
        {
            this.IDbContext = dbContext;
            this.CashExpenseBillEntity = cashExpenseBillEntity;
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// IsPreSaveCheck is not passed on: the detail checks always get false, and the end check
        /// gets true for both of its flags.
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            this.CheckBillIndex(IsCruxDataModify);
            this.CheckBillDetails(IsCruxDataModify, false);
            this.CheckBillEnd(true, true);

            this.BeforeSaveIndexValidate();
        }

        public void CheckBillIndex(bool IsCruxDataModify)
        {
            //通用检验
            this.ValidatorUtil.CheckValidateAccount();
            // The code check is skipped entirely when codes may repeat, or for a draft when
            // BillCodeCreateTime is "2". In that second case PassProcessValidation runs the check
            // later.
            if (!UserConfigSetting.BillCodeAllowRepeat && !(CashExpenseBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
            {

                // && binds before ||, so this reads as (alert on repeat and draft) or not draft.
                // For example, a posted bill (Draft false) always lands here, while a draft with
                // AlertBillCodeRepeat false falls through to the auto branch below.
                if (UserConfigSetting.AlertBillCodeRepeat && CashExpenseBillEntity.Draft || (!CashExpenseBillEntity.Draft))
                {
                    if (!UserConfigSetting.IfBillCode)
                    {
                        // 、不允许单据编号重复(检验单据编号是否重复)）
                        this.ValidatorUtil.CheckBillCode(this.CashExpenseBillEntity.BillType, this.CashExpenseBillEntity.BillCode, CashExpenseBillEntity.BillNumberID);
                    }
                    else
                    {
                        this.ValidatorUtil.CheckBillCodeWithConfirm(this.CashExpenseBillEntity.BillType, this.CashExpenseBillEntity.BillCode, CashExpenseBillEntity.BillNumberID);
                    }

                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && CashExpenseBillEntity.Draft)
                {
                    // Reached only for drafts whose repeats are not alerted, because the first
                    // branch has already taken every other case.
                    this.ValidatorUtil.CheckBillCodeWithAuto(this.CashExpenseBillEntity.BillType, this.CashExpenseBillEntity.BillCode, CashExpenseBillEntity.BillNumberID);

                }


            }
            this.ValidatorUtil.CheckAcItems(this.CashExpenseBillEntity.ARAPACID, this.CashExpenseBillEntity.SID);
            this.ValidatorUtil.CheckCid(this.CashExpenseBillEntity.ARAPACID, this.CashExpenseBillEntity.SID, this.CashExpenseBillEntity.CID);
            //检验账套日期
            this.ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(this.CashExpenseBillEntity.SID, false, this.CashExpenseBillEntity.BillDate, this.CashExpenseBillEntity.Draft, CashExpenseBillEntity.BillType, 0);

        }

        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            this.CheckOrder();
        }

        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Decimal equality ignores scale, so 100.0 against 100.00 passes. NTotalMoney 100.00
            // against NTotalInMoney 99.50 throws, and ProcessValidation then stops before
            // BeforeSaveIndexValidate.
            BillHandleResultException.ThrowError(this.CashExpenseBillEntity.NTotalInMoney != this.CashExpenseBillEntity.NTotalMoney,
                $"单据中金额与账户付款金额不一致，请修改！");
        }

        public void BeforeSaveIndexValidate()
        {
            //检验是否为日结后修改；
            this.ValidatorUtil.BeforeSaveIndexValidate(this.CashExpenseBillEntity.BillDate, this.CashExpenseBillEntity.BillType, this.CashExpenseBillEntity.SID, this.CashExpenseBillEntity.IsIni, -999);
        }

        public void PassProcessValidation()
        {
            // Unlike CheckBillIndex, this ignores Draft and AlertBillCodeRepeat, and it always
            // uses the confirm variant whatever IfBillCode says.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                this.ValidatorUtil.CheckBillCodeWithConfirm(this.CashExpenseBillEntity.BillType, this.CashExpenseBillEntity.BillCode, CashExpenseBillEntity.BillNumberID);
            }
        }

        private void CheckCommonDetails()
        {
            //无
        }

        private void CheckOrder()
        {
            //无
        }
    }
}
