/*
 * Validates an expense bill entity before it is saved, and a failed rule raises a bill-handling
 * error through BillHandleResultException or the shared validator. ProcessValidation runs the
 * header checks, then the detail checks, then the end checks, then the pre-save opening-entry
 * check, so the first rule that fails stops the rest. All steps read the same entity and use one
 * CommonDomainValidator built on the injected db context. Several steps are skipped for
 * all-channel imports. PassProcessValidation is a separate entry point, called after posting, that
 * re-checks the bill code.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Validation
{
    public class ExpenseBillDomainValidator : IExpenseBillDomainValidator
    {
        protected IDbContext IDbContext { set; get; }
        protected ExpenseBillEntity ExpenseBillEntity { set; get; }
        protected CommonDomainValidator ValidatorUtil { set; get; }
        public ExpenseBillDomainValidator(IDbContext dbContext, ExpenseBillEntity expenseBillEntity)
        {
            IDbContext = dbContext;
            ExpenseBillEntity = expenseBillEntity;
            // The helper validator is built on the same db context, so its lookups and this
            // entity's data come from one source.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        public void ProcessValidation(bool IsCruxDataModify,bool IsPreSaveCheck)
        {
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify,false);
            // The end checks always get true for both flags here, whatever the caller passed to
            // ProcessValidation.
            CheckBillEnd(true, true);
            BeforeSaveIndexValidate();
        }
        /// <summary>
        /// 是否全渠道导入
        /// </summary>
        private bool IsAllChannelImport()
        {
            //判断是全渠道导入
            if (ExpenseBillEntity.ImportType == 1030 && ExpenseBillEntity.BillNumberID <= 0)
                return true;
            // Both conditions must hold. For example, a type 1030 import with BillNumberID 0
            // counts as all-channel, but one that already has BillNumberID 15 gets full
            // validation.
            return false;
        }
        /// <summary>
        /// 主表验证
        /// </summary>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            // Account validation runs first, before any bill-specific rule.
            ValidatorUtil.CheckValidateAccount();
            //检查 期初开账期间
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(ExpenseBillEntity.SID, ExpenseBillEntity.IsIni, ExpenseBillEntity.BillDate, ExpenseBillEntity.Draft, ExpenseBillEntity.BillType,0);
            //检查单据编码
            if (!UserConfigSetting.BillCodeAllowRepeat && !(ExpenseBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
            {
                //如果是保存时生成，异常检查是由存储过程生成时进行检查
                if (UserConfigSetting.AlertBillCodeRepeat && ExpenseBillEntity.Draft || !ExpenseBillEntity.Draft)
                {
                    //弹窗确认检查
                    if (!UserConfigSetting.IfBillCode)
                    {
                        // Reached for non-drafts, or for drafts when repeat alerts are on. With
                        // IfBillCode off, a duplicate code is checked directly; with it on, the
                        // confirm variant below is used instead.
                        ValidatorUtil.CheckBillCode(ExpenseBillEntity.BillType, ExpenseBillEntity.BillCode, ExpenseBillEntity.BillNumberID);
                    }
                    //提示并自动重新生成单据编码
                    else
                    {

                        ValidatorUtil.CheckBillCodeWithConfirm(ExpenseBillEntity.BillType, ExpenseBillEntity.BillCode, ExpenseBillEntity.BillNumberID);
                    }
                }
                //保存时
                else if (!UserConfigSetting.AlertBillCodeRepeat && ExpenseBillEntity.Draft)
                {
                    // Because && binds tighter than ||, the branch above takes every non-draft
                    // bill, so only drafts with repeat alerts off reach this automatic variant.
                    ValidatorUtil.CheckBillCodeWithAuto(ExpenseBillEntity.BillType, ExpenseBillEntity.BillCode, ExpenseBillEntity.BillNumberID);
                }
            }
            ValidatorUtil.CheckAcItems(ExpenseBillEntity.ARAPACID, ExpenseBillEntity.SID);
            // The opening-bill check gets the bill id and type, so it can tell a new bill from one
            // already saved.
            ValidatorUtil.CheckIsiniBill(ExpenseBillEntity.IsIni, ExpenseBillEntity.SID, ExpenseBillEntity.BillNumberID, ExpenseBillEntity.BillType);
        }
        /// <summary>
        /// 明细表验证
        /// </summary>
        public void CheckBillDetails(bool IsCruxDataModify,bool IsPreSaveCheck)
        {
            if (!IsAllChannelImport())
            {
                //物品明细检查
                CheckOrder();
            }
        }
        /// <summary>
        /// 尾
        /// </summary>
        public void CheckBillEnd(bool IsCruxDataModify,bool IsPreSaveCheck)
        {

            // The client flag is looked up from the database by the partner BID, and only the
            // value 1 triggers the account rule below.
            int IsClientTemp = ValidatorUtil.GetIsClient(ExpenseBillEntity.BID);
            if (IsClientTemp == 1)//是客户
            {
                if (UserConfigSetting.expensetoar == 1)//费用单核算客户时计入应收
                {
                    foreach (var area in ExpenseBillEntity.MultAType)
                    {

                        // Any one entry in MultAType with AID 27 rejects the bill, with the
                        // message shown, when the partner is a client and expensetoar is 1.
                        if (area.AID == 27)

                        {
                            BillHandleResultException.ThrowError(true, string.Format("勾选“费用单核算客户时计入应收”，往来单位是客户，付款账户不能选“预付资金”"));
                        }
                    }
                }
            }
            if (!IsAllChannelImport())
            {
                //应收限额校验
                CheckArLimit();
                //费用配置控制（非全渠道导入）
                CheckOutOfPayMoney();
            }
        }
        /// <summary>
        /// 保存前，验证期初分录数据
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            if (!IsAllChannelImport())
            {
                // The opening-entry check gets the bill date, type, store and opening flag, and is
                // skipped for all-channel imports like the other bulk checks.
                ValidatorUtil.BeforeSaveIndexValidate(ExpenseBillEntity.BillDate, ExpenseBillEntity.BillType, ExpenseBillEntity.SID, ExpenseBillEntity.IsIni, -999);
            }
        }
        /// <summary>
        /// 单据明细数据过账后校验(提交之前检验)
        /// </summary>
        public void PassProcessValidation()
        {
            // Runs only when the code-creation-time setting is "2" and repeated codes are not
            // allowed. These are the drafts that CheckBillIndex skipped, so the code is confirmed
            // here instead.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(ExpenseBillEntity.BillType, ExpenseBillEntity.BillCode, ExpenseBillEntity.BillNumberID);
            }
        }
        #region ProcessValidation的内部方法
        /// <summary>
        /// 控制费用单不能超单支付
        /// </summary>
        private void CheckOutOfPayMoney()
        {
            // Opening bills, and settings where PaymentSreceived is 1, skip the overpayment limit
            // entirely.
            if (ExpenseBillEntity.IsIni || UserConfigSetting.PaymentSreceived == 1)
            {
                return;
            }
            // A zero total takes the positive branch. For example, total 100, paid 80 and discount
            // 30 gives 100-80-30 = -10, below zero, so the bill is rejected.
            if (ExpenseBillEntity.NTotalMoney >= 0)
            {
                BillHandleResultException.ThrowError(ExpenseBillEntity.NTotalInMoney < 0, "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");
                if (ExpenseBillEntity.NTotalMoney - ExpenseBillEntity.NTotalInMoney - ExpenseBillEntity.NPreferenceMoney < 0)
                {
                    BillHandleResultException.ThrowError("单据配置没有勾选“允许原业务单据收付款大于本单金额”，所以费用实付金额不能大于费用金额合计，请确认后重试!");
                }
            }
            else
            {
                // The negative case mirrors the positive one. For example, total -100, paid -120
                // and discount 0 gives -100+120 = 20, above zero, so the bill is rejected.
                BillHandleResultException.ThrowError(ExpenseBillEntity.NTotalInMoney > 0, "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");
                if (ExpenseBillEntity.NTotalMoney - ExpenseBillEntity.NTotalInMoney - ExpenseBillEntity.NPreferenceMoney > 0)
                {
                    BillHandleResultException.ThrowError("单据配置没有勾选“允许原业务单据收付款大于本单金额”，所以费用实付金额不能大于费用金额合计，请确认后重试!");
                }
            }
        }
        /// <summary>
        /// 物品细表CheckOrder
        /// </summary>
        private void CheckOrder()
        {
        }

        void CheckArLimit()
        {
        }

        #endregion

    }
}
