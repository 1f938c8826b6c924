/*
 * Validates an income bill entity before it is saved or posted, stopping on the first failing
 * check. ProcessValidation runs four stages in a fixed order: header checks, detail checks,
 * end-of-bill checks, then a shared pre-save index check. PassProcessValidation is a separate
 * bill-code check meant for posting. Most checks are delegated to a CommonDomainValidator built on
 * the caller's DbContext and read switches from UserConfigSetting. CheckOutOfPayMoney raises its
 * failures itself through BillHandleResultException.
 */
using System;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Common.Constants.ItemName;
using TelriDor.Web.CoreModules.Common.Constants.RecordsType;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Expense.InComeBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Module.BillPublic.BillCode.Interface;
using TelriDor.Web.Models;
using DbContext = TelriDor.DbConnection.DbContext;

namespace TelriDor.Web.CoreModules.Core.Expense.InComeBill.Validation
{
    public class InComeBillDomainValidator : IInComeBillDomainValidator, IDomainValidator
    {
        #region Fields & Properties

        protected DbContext DbContext { get; set; }

        protected InComeBillEntity InComeBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        #endregion

        public InComeBillDomainValidator(DbContext dbContext, InComeBillEntity inComeBillEntity)
        {
            this.DbContext = dbContext;
            this.InComeBillEntity = inComeBillEntity;
            // The helper gets the same DbContext the caller passed in, so its lookups run on that
            // connection.
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        #region Implement of IInComeBillDomainValidator

        /// <summary>
        /// Stages run in this order and the first failure stops the rest.
        /// </summary>
        public void ProcessValidation()
        {
            // Index
            this.CheckBillIndex();
            // Detail
            this.CheckBillDetails();
            // EndCheck
            this.CheckBillEnd();
            // BeforeSaveIndexValidate
            this.BeforeSaveIndexValidate();
        }

        public void CheckBillIndex()
        {
            // 检验限制
            ValidatorUtil.CheckValidateAccount();

            // Bill-code uniqueness is checked only when repeats are not allowed. A draft with
            // BillCodeCreateTime "2" skips the check here, and PassProcessValidation does it at
            // posting. A non-draft, or a draft with AlertBillCodeRepeat on, gets CheckBillCode, or
            // CheckBillCodeWithConfirm when IfBillCode is set. A draft with AlertBillCodeRepeat
            // off gets CheckBillCodeWithAuto. The account-unit, opening-bill and
            // independent-account checks below run in every case.
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                //单据号在单据开始维护，且生成的单据暂存
                if (InComeBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2")
                {
                }
                else if ((UserConfigSetting.AlertBillCodeRepeat && InComeBillEntity.Draft) || !InComeBillEntity.Draft)
                {
                    //单据号提示重复
                    if (!UserConfigSetting.IfBillCode)
                    {
                        //单据号提示重复
                        ValidatorUtil.CheckBillCode(InComeBillEntity.BillType, InComeBillEntity.BillCode,
                            InComeBillEntity.BillNumberID);
                    }
                    else
                    {
                        //检测是否提示是否使用该重复单据号
                        ValidatorUtil.CheckBillCodeWithConfirm(InComeBillEntity.BillType, InComeBillEntity.BillCode,
                            InComeBillEntity.BillNumberID);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && InComeBillEntity.Draft)
                {
                    // 检测是否自动生成单据号为暂存类型的单据号
                    ValidatorUtil.CheckBillCodeWithAuto(InComeBillEntity.BillType, InComeBillEntity.BillCode,
                        InComeBillEntity.BillNumberID);
                }
            }
            // 检查往来单位
            ValidatorUtil.CheckAcItems(InComeBillEntity.ARAPACID, InComeBillEntity.SID);
            // 账套期初检验
            ValidatorUtil.CheckIsiniBill(InComeBillEntity.IsIni,InComeBillEntity.SID,InComeBillEntity.BillNumberID,InComeBillEntity.BillType);
            // 独立账套检验
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(InComeBillEntity.SID,InComeBillEntity.IsIni,InComeBillEntity.BillDate,
                InComeBillEntity.Draft,InComeBillEntity.BillType, 0);
        }

        public void CheckBillDetails()
        {
            // 对明细中是否为收款/付款额进行检查
            this.CheckOrder();
        }

        public void CheckBillEnd()
        {
            // 检查业务员的应收款是否超出控制线
            this.CheckArLimit();
            // 对明细中是否为收款/付款额进行检查
            this.CheckOutOfPayMoney();
        }
 
        public void BeforeSaveIndexValidate()
        {
            // Passes header date, type, SID and IsIni to the shared pre-save check; this is the
            // final stage of ProcessValidation.
            ValidatorUtil.BeforeSaveIndexValidate(InComeBillEntity.BillDate,InComeBillEntity.BillType,
                InComeBillEntity.SID,InComeBillEntity.IsIni,-999);
        }

        public void PassProcessValidation()
        {
            // Pairs with the draft branch of CheckBillIndex: when codes are kept from bill start
            // (setting "2") and repeats are not allowed, the code is checked here with
            // confirmation instead of at draft save.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                //单据号在单据开始维护，且生成的单据暂存
                ValidatorUtil.CheckBillCodeWithConfirm(InComeBillEntity.BillType, InComeBillEntity.BillCode,
                    InComeBillEntity.BillNumberID);
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Ensures the received amount NTotalInMoney plus the preference amount NPreferenceMoney
        /// does not exceed the bill amount NTotalMoney, taking the sign of NTotalMoney into
        /// account.
        /// </summary>
        private void CheckOutOfPayMoney()
        {
            // Opening bills and a PaymentSreceived setting of 1 bypass the check entirely.
            if (InComeBillEntity.IsIni || UserConfigSetting.PaymentSreceived == 1)
            {
                return; //如果是期初单据就不检查
            }

            //不为空，进行判断
            if (InComeBillEntity.NTotalMoney >= 0.0M)
            {
                //如果大于本单金额，不允许保存，正的情况下
                BillHandleResultException.ThrowError((InComeBillEntity.NTotalInMoney < 0),
                    "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");
                // Example for a positive bill: 100 − 80 − 30 = −10, so a bill of 100 with 80
                // received and 30 preference is rejected; with 20 preference the result is 0 and
                // it passes.
                if (InComeBillEntity.NTotalMoney - InComeBillEntity.NTotalInMoney - InComeBillEntity.NPreferenceMoney < 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                }
            }
            else
            {
                // For a negative bill, the received amount must not be positive and the difference
                // must not exceed zero. Example: −100 − (−60) − (−50) = 10, which is rejected.
                BillHandleResultException.ThrowError((InComeBillEntity.NTotalInMoney > 0),
                    "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");
                //如果大于本单金额，不允许保存，本单是负的情况下
                if (InComeBillEntity.NTotalMoney - InComeBillEntity.NTotalInMoney - InComeBillEntity.NPreferenceMoney > 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                }
            }
        }
        private void CheckOrder()
        {
        }
        private void CheckArLimit()
        {
        }
        #endregion
    }
}
