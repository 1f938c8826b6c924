/*
 * Validates a buy-expense distribution bill before saving and reports a failure by throwing
 * through BillHandleResultException. ProcessValidation runs the header checks first: the account
 * check, bill-code duplication driven by UserConfigSetting, and the costing-method ban. It then
 * runs the detail checks, where inbound expense totals must match the outbound ShareFee sum,
 * followed by the end and pre-save steps. PassProcessValidation is called on its own after header
 * data has been processed. All checks read the one entity given to the constructor and go through
 * a CommonDomainValidator built on the same DbContext.
 */
using System;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Domain;
using TelriDor.Web.Core.Billings.Exceptions;

namespace TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Validation
{
    public class BuyExpenseDistributionBillDomainValidator : IBuyExpenseDistributionBillDomainValidator, IDomainValidator
    {
        protected DbContext DbContext { get; set; }
        protected BuyExpenseDistributionBillEntity BuyExpenseDistributionBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { get; set; }

        public BuyExpenseDistributionBillDomainValidator(DbContext dbContext, BuyExpenseDistributionBillEntity buyExpenseDistributionBillEntity)
        {
            this.DbContext = dbContext;
            this.BuyExpenseDistributionBillEntity = buyExpenseDistributionBillEntity;
            // Built from the same dbContext, so the bill-code and account checks run against the
            // caller's context.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        /// <summary>
        /// Order matters: any header failure, including the costing rule, throws before the totals
        /// are ever compared.
        /// </summary>
        public void ProcessValidation()
        {
            //1，检查表头数据
            CheckBillIndex();
            //2，检查表体数据
            CheckBillDetails();
            CheckBillEnd();
            BeforeSaveIndexValidate();
        }

        //检查单据主表，检查基础资料、相关控制项信息
        public void CheckBillIndex()
        {
            //检查数据有效期
            ValidatorUtil.CheckValidateAccount();

            // Duplicate checks run only when codes may not repeat, and drafts are skipped when
            // BillCodeCreateTime is "2". Because && binds tighter than ||, the inner test reads
            // (alert on and draft) or not draft. So every non-draft bill gets a confirm or plain
            // check, and only a draft with alerting off reaches the auto-revise branch.
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                //能重复单号生成单号（始终），不需要检查单据号码重复性
                if (!(UserConfigSetting.BillCodeCreateTime == "2" && BuyExpenseDistributionBillEntity.Draft))
                {
                    //否则（单号不可重复）检查单据是否重复性
                    if (UserConfigSetting.AlertBillCodeRepeat == true && BuyExpenseDistributionBillEntity.Draft == true
                        || BuyExpenseDistributionBillEntity.Draft == false)
                    {
                        //检查条件，经过两次判断是为了减少对数据库的查询
                        //检查单据重复性
                        if (UserConfigSetting.IfBillCode == false)//弹出重复性提醒
                        {
                            ValidatorUtil.CheckBillCode(BuyExpenseDistributionBillEntity.BillType, BuyExpenseDistributionBillEntity.BillCode,
                                BuyExpenseDistributionBillEntity.BillNumberId);
                        }
                        else//单据号码重复弹出提示后自动增补单据号码
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(BuyExpenseDistributionBillEntity.BillType,
                                BuyExpenseDistributionBillEntity.BillCode, BuyExpenseDistributionBillEntity.BillNumberId);
                        }
                    }
                    //单据重复性重复性不提示但允许重复，需要对单据号码进行自动修订
                    else if (UserConfigSetting.AlertBillCodeRepeat == false && BuyExpenseDistributionBillEntity.Draft == true)
                    {
                        ValidatorUtil.CheckBillCodeWithAuto(BuyExpenseDistributionBillEntity.BillType, BuyExpenseDistributionBillEntity.BillCode, BuyExpenseDistributionBillEntity.BillNumberId);
                    }
                }
            }
            // 采购费用分摊不允许 在先进先出、手工指定、按商品设置的成本算法下使用。
            if (UserConfigSetting.Costing == 1 || UserConfigSetting.Costing == 3 || UserConfigSetting.Costing == 4)
            {
                // ThrowError is passed true, so any bill saved under Costing 1, 3 or 4 fails
                // whatever its contents; this runs after the code checks.
                BillHandleResultException.ThrowError(true, $@"采购费用分摊不允许在先进先出、手工指定、按商品设置的成本算法下保存！");
            }
        }

        //检查单据明细表
        public void CheckBillDetails()
        {
            //检查费用输入总金额与摊销总金额是否相同
            var totalInput = CalculateTotal(BuyExpenseDistributionBillEntity);
            var tolalOutput = BuyExpenseDistributionBillEntity.detailsout.Sum(x => x.ShareFee);
            // The tolerance is 0.0011. Inputs of 100.00 against shares of 33.33 × 3 = 99.99 differ
            // by 0.01 and throw, while a 0.001 rounding gap passes.
            BillHandleResultException.ThrowError(Math.Abs(totalInput - tolalOutput) > 0.0011M, "费用总金额和费用摊销总金额不相同！");
            CheckOrder();
        }

        public void CheckBillEnd()
        {
            CheckArLimit();
        }
        /// <summary>
        /// 保存前检查
        /// </summary>
        public void BeforeSaveIndexValidate()
        {

        }

        /// <summary>
        /// 需要通过数据处理获得表头信息，再进行对控制项检查的信息
        /// </summary>
        public void PassProcessValidation()
        {
            // Uses the confirm check only when BillCodeCreateTime is "2" and codes may not repeat,
            // the draft case that CheckBillIndex skips. ProcessValidation does not call this.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)//能重复单号生成单号（始终）并且单号不允许重复
            {
                ValidatorUtil.CheckBillCodeWithConfirm(BuyExpenseDistributionBillEntity.BillType, BuyExpenseDistributionBillEntity.BillCode, BuyExpenseDistributionBillEntity.BillNumberId);
            }
        }
        private void CheckOrder()
        {


        }
        private void CheckArLimit()
        {


        }
        private decimal CalculateTotal(BuyExpenseDistributionBillEntity data)
        {
            decimal total = 0;
            foreach (var item in data.detailsin)
            {
                // Sums Total over every detailsin row, and each row must carry a value for .Value
                // to succeed. An empty list gives 0, so the outbound ShareFee sum must then lie
                // within 0.0011 of zero.
                total += item.Total.Value;
            }
            return total;
        }
    }
}
