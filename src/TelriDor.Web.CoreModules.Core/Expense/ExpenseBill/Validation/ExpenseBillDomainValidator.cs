/*
 * Validates an expense bill before it is saved, working on one bill entity and delegating most
 * database-backed checks to a CommonDomainValidator built on the same DbContext. ProcessValidation
 * runs the checks in a fixed order: header, detail rows, closing checks on the customer account
 * and paid amounts, then the pre-save date check. Behaviour is steered by global UserConfigSetting
 * flags read on each call. PassProcessValidation is separate and repeats the bill-code duplicate
 * check that the header step skips for drafts when BillCodeCreateTime is "2".
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Validation
{
    /// <summary>
    /// 进销存单据校验器
    /// </summary>
    public class ExpenseBillDomainValidator : IExpenseBillDomainValidator
    {
        #region 属性字段

        /// <summary>
        /// 当前请求的上下文对象
        /// </summary>
        protected DbContext DbContext { get; set; }
        /// <summary>
        /// The bill under validation; every check reads its header fields, and CheckBillEnd also
        /// iterates its MultAType list.
        /// </summary>
        protected ExpenseBillEntity ExpenseBillEntity { get; set; }

        /// <summary>
        /// Shares the constructor's DbContext, so the checks query through the same context as the
        /// caller.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        #endregion

        public ExpenseBillDomainValidator(DbContext dbContext, ExpenseBillEntity expenseBillEntity)
        {
            DbContext = dbContext;
            ExpenseBillEntity = expenseBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// Each step can raise a BillHandleResultException, so a failure stops the later steps.
        /// </summary>
        public void ProcessValidation()
        {
            this.CheckBillIndex();
            this.CheckBillDetails();
            this.CheckBillEnd();
            this.BeforeSaveIndexValidate();
        }

        public void CheckBillIndex()
        {
            this.ValidatorUtil.CheckValidateAccount();
            this.ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(ExpenseBillEntity.SID,ExpenseBillEntity.IsIni,ExpenseBillEntity.BillDate,ExpenseBillEntity.Draft,ExpenseBillEntity.BillType,0);

            // Bill-code uniqueness is checked only when repeated codes are not allowed.
            if (!TelriDor.Web.Config.UserConfigSetting.BillCodeAllowRepeat)
            {
                // For a draft with BillCodeCreateTime "2" the check is left here;
                // PassProcessValidation runs it under that same setting.
                if (ExpenseBillEntity.Draft 
                    && TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2")
                {
                    // 略过
                }
                else if ((TelriDor.Web.Config.UserConfigSetting.AlertBillCodeRepeat && ExpenseBillEntity.Draft) 
                    || !ExpenseBillEntity.Draft)
                {
                    // 只检查重复、提示
                    if (!TelriDor.Web.Config.UserConfigSetting.IfBillCode)
                    {
                        // Chosen for non-drafts, or for drafts when AlertBillCodeRepeat is on, and
                        // IfBillCode is off.
                        this.ValidatorUtil.CheckBillCode(ExpenseBillEntity.BillType, ExpenseBillEntity.BillCode,
                        ExpenseBillEntity.BillNumberID);
                    }
                    else
                    {
                        // 自动排序，提示
                        this.ValidatorUtil.CheckBillCodeWithConfirm(ExpenseBillEntity.BillType, ExpenseBillEntity.BillCode,
                        ExpenseBillEntity.BillNumberID);
                    }

                }
                else if (!TelriDor.Web.Config.UserConfigSetting.AlertBillCodeRepeat
                    && ExpenseBillEntity.Draft)
                {
                    //自动排序
                    this.ValidatorUtil.CheckBillCodeWithAuto(ExpenseBillEntity.BillType, ExpenseBillEntity.BillCode,
                        ExpenseBillEntity.BillNumberID);
                }
            }

            this.ValidatorUtil.CheckAcItems(
                ExpenseBillEntity.ARAPACID, ExpenseBillEntity.SID);

            this.ValidatorUtil.CheckIsiniBill(ExpenseBillEntity.IsIni, ExpenseBillEntity.SID, ExpenseBillEntity.BillNumberID, ExpenseBillEntity.BillType);

        }

        public void CheckBillDetails()
        {
            this.CheckOrder();
        }

        public void CheckBillEnd()
        {
            // Runs only when GetIsClient returns 1 for the bill's BID and the expensetoar setting
            // is 1.
            if (ValidatorUtil.GetIsClient(ExpenseBillEntity.BID) == 1 && TelriDor.Web.Config.UserConfigSetting.expensetoar == 1)
            {
                foreach (var item in ExpenseBillEntity.MultAType)
                {
                    // Any multi-account entry whose AID is 27 rejects the bill with the message
                    // below.
                    if (item.AID == 27)
                    {
                        BillHandleResultException.ThrowError(true, string.Format("勾选“费用单核算客户时计入应收”，往来单位是客户，付款账户不能选“预付资金”"));
                    }
                }
            }
            this.CheckArLimit();
            this.CheckOutOfPayMoney();
        }

        public void BeforeSaveIndexValidate()
        {
            this.ValidatorUtil.BeforeSaveIndexValidate(ExpenseBillEntity.BillDate,
                ExpenseBillEntity.BillType, ExpenseBillEntity.SID, ExpenseBillEntity.IsIni, -999);
        }

        public void PassProcessValidation()
        {
            if (TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2"
                    && !TelriDor.Web.Config.UserConfigSetting.BillCodeAllowRepeat)
            {
                this.ValidatorUtil.CheckBillCodeWithConfirm(ExpenseBillEntity.BillType, ExpenseBillEntity.BillCode,
                        ExpenseBillEntity.BillNumberID);
            }
        }

        #region 私有校验
        //校验支出金额
        private void CheckOutOfPayMoney()
        {
            // Opening bills, or PaymentSreceived set to 1, skip the payment-limit check.
            if (ExpenseBillEntity.IsIni || TelriDor.Web.Config.UserConfigSetting.PaymentSreceived == 1)
            {
                return;
            }
            // A zero total is handled as positive.
            if (ExpenseBillEntity.NTotalMoney >= 0)
            {
                BillHandleResultException.ThrowError(ExpenseBillEntity.NTotalInMoney < 0,
                    "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");

                // The paid amount plus the discount must not exceed the total; for example, total
                // 100, paid 80, discount 30 gives 100 − 80 − 30 = −10, which is rejected.
                if ((ExpenseBillEntity.NTotalMoney - ExpenseBillEntity.NTotalInMoney -
                    ExpenseBillEntity.NPreferenceMoney) < 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                }
            }
            else
            {
                // A negative bill mirrors the positive case: the paid amount must not be above 0.
                BillHandleResultException.ThrowError(ExpenseBillEntity.NTotalInMoney > 0,
                    "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");

                // Example: total −100, paid −80, discount −30 gives −100 + 80 + 30 = 10, which is
                // above 0 and rejected.
                if (ExpenseBillEntity.NTotalMoney - ExpenseBillEntity.NTotalInMoney - ExpenseBillEntity.NPreferenceMoney > 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                }
            }

        }

        /// <summary>
        /// 校验明细行
        /// </summary>
        private void CheckOrder()
        {

        }

        //校验超额欠款
        private void CheckArLimit()
        {


        }
        #endregion
    }
}
