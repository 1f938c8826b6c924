/*
 * Checks a buy-expense distribution bill before it is saved, using the bill entity and the data
 * context given to the constructor. ProcessValidation runs three steps in a fixed order: header
 * checks (bill code rules and the costing setting), then detail checks (fee rows must balance
 * against share rows), then end checks. The bill code rules read global UserConfigSetting flags.
 * PassProcessValidation is a separate entry point that runs the confirming bill code check that
 * CheckBillIndex skips for drafts when BillCodeCreateTime is "2".
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Domain;
using TelriDor.Web.CoreModules.Core.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;
using TelriDor.Web.Core;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Validation
{
    public class BuyExpenseDistributionBillDomainValidator : IBuyExpenseDistributionBillDomainValidator, IDomainValidator
    {
        protected IDbContext IDbContext { get; set; }
        protected BuyExpenseDistributionBillEntity BuyExpenseDistributionBillEntity { get; set; }
        /// <summary>
        /// Helper built from the same context passed to the constructor, so its bill code lookups
        /// use the context this validator was given.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }
        public BuyExpenseDistributionBillDomainValidator(IDbContext dbContext, BuyExpenseDistributionBillEntity buyExpenseDistributionBillEntity)
        {
            this.IDbContext = dbContext;
            this.BuyExpenseDistributionBillEntity = buyExpenseDistributionBillEntity;
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Header checks come first. IsPreSaveCheck is not passed on: details always receive
            // false and the end checks always receive true.
            this.CheckBillIndex(IsCruxDataModify);
            this.CheckBillDetails(IsCruxDataModify, false);
            this.CheckBillEnd(true, true);
            this.BeforeSaveIndexValidate();

        }
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            this.ValidatorUtil.CheckValidateAccount();
            // Bill code checks are skipped entirely when repeats are allowed, or when the bill is
            // a draft and BillCodeCreateTime is "2"; PassProcessValidation covers that draft case
            // later.
            if (!UserConfigSetting.BillCodeAllowRepeat && (!this.BuyExpenseDistributionBillEntity.Draft || UserConfigSetting.BillCodeCreateTime != "2"))
            {
                // Posted bills, and drafts with AlertBillCodeRepeat on, get the plain or
                // confirming check depending on IfBillCode. Example: a draft with
                // AlertBillCodeRepeat off and BillCodeCreateTime "1" goes to CheckBillCodeWithAuto
                // instead.
                if ((UserConfigSetting.AlertBillCodeRepeat && this.BuyExpenseDistributionBillEntity.Draft) || !this.BuyExpenseDistributionBillEntity.Draft)
                {
                    if (!UserConfigSetting.IfBillCode)
                        this.ValidatorUtil.CheckBillCode(this.BuyExpenseDistributionBillEntity.BillType, this.BuyExpenseDistributionBillEntity.BillCode, this.BuyExpenseDistributionBillEntity.BillNumberId);
                    else if (UserConfigSetting.IfBillCode)
                        this.ValidatorUtil.CheckBillCodeWithConfirm(this.BuyExpenseDistributionBillEntity.BillType, this.BuyExpenseDistributionBillEntity.BillCode, this.BuyExpenseDistributionBillEntity.BillNumberId);
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && this.BuyExpenseDistributionBillEntity.Draft)
                    this.ValidatorUtil.CheckBillCodeWithAuto(this.BuyExpenseDistributionBillEntity.BillType, this.BuyExpenseDistributionBillEntity.BillCode, this.BuyExpenseDistributionBillEntity.BillNumberId);
            }
            // This runs after the bill code checks and does not depend on them. Costing values 1,
            // 3 or 4 always report the error, because the condition passed is the literal true.
            if (UserConfigSetting.Costing == 1 || UserConfigSetting.Costing == 3 || UserConfigSetting.Costing == 4)
                BillHandleResultException.ThrowError(true, "采购费用分摊不允许在先进先出、手工指定、按商品设置的成本算法下保存！");

        }
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Fee total is the sum of the detailsin rows, and share total is the sum of ShareFee
            // over the detailsout rows; two empty lists give 0 and 0, which passes.
            decimal feeTotal = this.CalculateTotal(this.BuyExpenseDistributionBillEntity);
            decimal shareTotal = 0M;
            foreach (BuyExpenseDistributionBillBuyOrDerDetailEntity detail in this.BuyExpenseDistributionBillEntity.detailsout)
                shareTotal += detail.ShareFee;
            // The tolerance allows rounding noise only. For a fee of 100.00 split into three
            // shares of 33.33, the totals are 100.00 and 99.99; the difference of 0.01 exceeds
            // 0.0011, so the bill is rejected.
            BillHandleResultException.ThrowError(Math.Abs(feeTotal - shareTotal) > 0.0011M, "费用总金额和费用摊销总金额不相同！");
            this.CheckOrder();
        }
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            this.CheckArLimit();
        }
        public void BeforeSaveIndexValidate()
        {

        }
        public void PassProcessValidation()
        {
            // Only acts when BillCodeCreateTime is "2" and repeats are not allowed, which is the
            // case CheckBillIndex leaves unchecked for drafts.
            if (!(UserConfigSetting.BillCodeCreateTime == "2") || UserConfigSetting.BillCodeAllowRepeat)
                return;
            this.ValidatorUtil.CheckBillCodeWithConfirm(this.BuyExpenseDistributionBillEntity.BillType, this.BuyExpenseDistributionBillEntity.BillCode, this.BuyExpenseDistributionBillEntity.BillNumberId);
        }
        private void CheckOrder()
        {
        }
        private void CheckArLimit()
        {
        }
        private decimal CalculateTotal(BuyExpenseDistributionBillEntity data)
        {
            decimal total = 0M;
            List<BuyExpenseDistributionBillFeeDetailEntity> detailsin = data.detailsin;
            foreach (BuyExpenseDistributionBillFeeDetailEntity feeDetail in detailsin)
            {
                // Total is nullable here, so a fee row with no Total makes .Value throw
                // InvalidOperationException rather than being counted as zero.
                total += feeDetail.Total.Value;
            }
            return total;
        }
    }
}
