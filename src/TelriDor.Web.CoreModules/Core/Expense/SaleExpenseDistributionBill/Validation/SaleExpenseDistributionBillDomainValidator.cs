/*
 * Validates the sale expense distribution bill given to the constructor and raises a bill handling
 * error when a rule fails. ProcessValidation runs the steps in a fixed order. First it checks
 * bill-code uniqueness according to the user settings, then it checks that the detailsin fees
 * equal the detailsout shares, and last it runs the end-of-bill and before-save steps. Every
 * database lookup goes through one CommonDomainValidator built on the same context.
 * PassProcessValidation is a separate entry point for the code check that drafts skip here.
 */
using System;
using System.Collections.Generic;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Expense.SaleExpenseDistributionBill.Domain;
using TelriDor.Web.Models;
using SqlSugar;

namespace TelriDor.Web.CoreModules.Core.Expense.SaleExpenseDistributionBill.Validation
{
    /// <summary>
    /// 数据引擎验证
    /// </summary>
    public class SaleExpenseDistributionBillDomainValidator : ISaleExpenseDistributionBillDomainValidator
    {
        protected IDbContext IDbContext { get; set; }
        protected SaleExpenseDistributionBillEntity SaleExpenseDistributionBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { get; set; }

        public SaleExpenseDistributionBillDomainValidator(IDbContext dbContext, SaleExpenseDistributionBillEntity saleExpenseDistributionBillEntity)
        {
            this.IDbContext = dbContext;
            this.SaleExpenseDistributionBillEntity = saleExpenseDistributionBillEntity;
            // Built once here, so every check in this instance queries through the context the
            // caller supplied.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 数据引擎对通用档案的验证
        /// </summary>
        /// <param name="IsCruxDataModify">是否修改数据</param>
        /// <param name="IsPreSaveCheck">是否是保存前数据引擎验证</param>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify, false);
            CheckBillEnd(true, true);
            BeforeSaveIndexValidate();
        }

        public void CheckBillIndex(bool IsCruxDataModify)
        {
            //检查帐套
            ValidatorUtil.CheckValidateAccount();
            // Code uniqueness is checked only when repeated codes are disallowed. A draft skips
            // the check while the creation-time setting is "2", which leaves the check to
            // PassProcessValidation.
            if (TelriDor.Web.Config.UserConfigSetting.BillCodeAllowRepeat==false && (SaleExpenseDistributionBillEntity.Draft == false || TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime != "2"))
            {
                // A saved bill is always checked here. A draft gets the same check only when
                // repeat alerts are switched on.
                if ((TelriDor.Web.Config.UserConfigSetting.AlertBillCodeRepeat == true && SaleExpenseDistributionBillEntity.Draft == true) || (SaleExpenseDistributionBillEntity.Draft == false))
                {
                    // IfBillCode chooses between the plain check and the variant that asks for
                    // confirmation.
                    if (TelriDor.Web.Config.UserConfigSetting.IfBillCode == false)
                        ValidatorUtil.CheckBillCode(SaleExpenseDistributionBillEntity.BillType, SaleExpenseDistributionBillEntity.BillCode, SaleExpenseDistributionBillEntity.BillNumberId);
                    else
                        ValidatorUtil.CheckBillCodeWithConfirm(SaleExpenseDistributionBillEntity.BillType, SaleExpenseDistributionBillEntity.BillCode, SaleExpenseDistributionBillEntity.BillNumberId);
                }
                else if (TelriDor.Web.Config.UserConfigSetting.AlertBillCodeRepeat == false && SaleExpenseDistributionBillEntity.Draft == true)
                {
                    // Inside the outer condition, every combination of draft and alert lands in
                    // one of the two branches. Drafts with alerts off take this auto variant.
                    ValidatorUtil.CheckBillCodeWithAuto(SaleExpenseDistributionBillEntity.BillType, SaleExpenseDistributionBillEntity.BillCode, SaleExpenseDistributionBillEntity.BillNumberId);
                }
            }
        }

        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // The expected amount is the sum of the fee lines in detailsin, and the loop below
            // sums ShareFee over detailsout to compare against it.
            decimal expenseTotal = CalculateTotal(SaleExpenseDistributionBillEntity); //费用额
            Decimal shareFeeTotal = 0;
            //检查数据的正确性
            foreach (var item in SaleExpenseDistributionBillEntity.detailsout)
            {
                shareFeeTotal += item.ShareFee;
            }
            // A difference of up to 0.0011 passes. For example, fees of 100.00 against shares
            // summing to 99.999 differ by 0.001 and pass, while 99.998 differs by 0.002 and raises
            // the error.
            BillHandleResultException.ThrowError(Math.Abs(expenseTotal - shareFeeTotal) > 0.0011m, "费用总金额和费用摊销总金额不相同！");
          
            CheckOrder();

        }

        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckArLimit();
        }

        public void BeforeSaveIndexValidate()
        {

        }

        public void PassProcessValidation()
        {
            // Runs the confirm-style code check only when the creation-time setting is "2" and
            // repeats are disallowed, the draft case that CheckBillIndex skips.
            if (TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2" && TelriDor.Web.Config.UserConfigSetting.BillCodeAllowRepeat == false)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(SaleExpenseDistributionBillEntity.BillType, SaleExpenseDistributionBillEntity.BillCode, SaleExpenseDistributionBillEntity.BillNumberId);
            }

        }

        private void CheckOrder()
        {

        }

        private void CheckArLimit()
        {

        }

        /// <summary>
        /// 计算费用总金额
        /// </summary>
        private decimal CalculateTotal(SaleExpenseDistributionBillEntity data)
        {
            decimal total = 0;
            //获取费用库中的费用额
            List<SaleExpenseDistributionBillFeeDetailEntity> entityDetailFee = data.detailsin;
            foreach (var item in entityDetailFee)
            {
                // Total is nullable, so a line with a null Total makes .Value throw; an empty list
                // gives 0.
                total += item.Total.Value;
            }

            return total;
        }
    }
}
