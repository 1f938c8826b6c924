/*
 * Validates an overflow bill entity before it is saved, using a CommonDomainValidator over the
 * same DbContext to run the actual checks. ProcessValidation drives the save path in a fixed
 * order: header checks, per-row detail checks, footer checks, then the shared pre-save index
 * check. The header's bill-code check is chosen from UserConfigSetting flags and the entity's
 * Draft state. PassProcessValidation repeats a confirm-style bill-code check for a case the header
 * path skips. Every check reads the entity given to the constructor, so it must be filled in
 * before any method is called.
 */
using TelriDor.Common;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.BalanceAccount.Repository;
using TelriDor.Web.CoreModules.Core.BalancePeriod;
using TelriDor.Web.CoreModules.Core.BalancePeriod.Helper;
using TelriDor.Web.CoreModules.Core.Common.Convert;
using TelriDor.Web.CoreModules.Core.Common.PermissionAddOns.Validation;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Common.Validation.Dto;
using TelriDor.Web.CoreModules.Core.Common.Validation.Helper;
using TelriDor.Web.CoreModules.Core.Common.Validation.ValidationMethods;
using TelriDor.Web.CoreModules.Core.Current.AC.Models;
using TelriDor.Web.CoreModules.Core.Current.AC.Repository;
using TelriDor.Web.CoreModules.Core.Stocks.OverFlowBill.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.OverFlowBill.Repository;
using TelriDor.Web.Models;
using TelriDor.Web.Models.BalancePeriod;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Core.Stocks.OverFlowBill.Validation
{
    /// <summary>
    /// OverFlowBill模块领域验证器.
    /// </summary>
    public class OverFlowBillDomainValidator : IOverFlowBillDomainValidator
    {
        /// <summary>
        /// Gets or sets 外部传入的DB上下文.
        /// </summary>
        protected DbContext DbContext { get; set; }
        /// <summary>
        /// Gets or sets Model实体 OverFlowBillEntity.
        /// </summary>
        protected OverFlowBillEntity OverFlowBillEntity { get; set; }

        /// <summary>
        /// Gets or sets CommonValidatorUtil业务逻辑验证器.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; } 

        /// <summary>
        /// Initializes a new instance of the <see cref="OverFlowBillDomainValidator"/> class. 
        /// 构造函数.
        /// </summary>
        /// <param name="dbContext">外部传入的DB上下文.</param>
        /// <param name="overFlowBillEntity">外部传入的Model实体.</param>
        public OverFlowBillDomainValidator(DbContext dbContext, OverFlowBillEntity overFlowBillEntity)
        {
            DbContext = dbContext;
            OverFlowBillEntity = overFlowBillEntity;
            // The shared validator receives the same DbContext the caller passed in, so its
            // lookups use that one context.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

  /// <summary>
        /// 过程验证入口.
        /// </summary>
        public void ProcessValidation()
        {
            // Header checks, including the account check, run before any detail row is examined,
            // and the pre-save index check is called last, after every other stage.
            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();
            BeforeSaveIndexValidate();
        }

  /// <summary>
        /// 验证表头数据
        /// </summary>
        public void CheckBillIndex()
        {
            ValidatorUtil.CheckValidateAccount();
            // Bill-code checks run only when duplicate codes are disallowed; with
            // BillCodeAllowRepeat true the block is skipped and only the account-item and date
            // checks below run.
            if (UserConfigSetting.BillCodeAllowRepeat == false)
            {
                // A draft is exempt when BillCodeCreateTime is "2"; PassProcessValidation checks
                // the code under that same setting instead.
                if (!(OverFlowBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
                {
                    // Non-drafts always take this branch, drafts only with AlertBillCodeRepeat;
                    // for example, Draft true with AlertBillCodeRepeat false fails this test and
                    // goes to the auto branch.
                    if ((UserConfigSetting.AlertBillCodeRepeat && OverFlowBillEntity.Draft) || !OverFlowBillEntity.Draft)
                    {
                        // IfBillCode chooses between the plain duplicate check and the confirm
                        // variant; both get the same bill type, code and bill number id.
                        if (!UserConfigSetting.IfBillCode)
                        {
                            ValidatorUtil.CheckBillCode(OverFlowBillEntity.BillType, OverFlowBillEntity.BillCode, OverFlowBillEntity.BillNumberId);
                        }
                        else
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(OverFlowBillEntity.BillType, OverFlowBillEntity.BillCode, OverFlowBillEntity.BillNumberId);
                        }
                    }
                    else if (!UserConfigSetting.AlertBillCodeRepeat && OverFlowBillEntity.Draft)
                    {
                        ValidatorUtil.CheckBillCodeWithAuto(OverFlowBillEntity.BillType, OverFlowBillEntity.BillCode, OverFlowBillEntity.BillNumberId);
                    }
                }
            }
            ValidatorUtil.CheckAcItems(OverFlowBillEntity.ARAPACID, OverFlowBillEntity.SID);
            // The date check gets SID, the date, the Draft flag and the bill type; its second
            // argument is a fixed false, as in BeforeSaveIndexValidate.
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(OverFlowBillEntity.SID, false, OverFlowBillEntity.BillDate, OverFlowBillEntity.Draft, OverFlowBillEntity.BillType);
        }

  /// <summary>
        /// 验证明细
        /// </summary>
        public void CheckBillDetails()
        {
            CheckBuyOrSaleMinDiscount();
            CheckCommonDetails();
            CheckSeriaDetails();
            CheckPrice();
            CheckStockQty();
            CheckOrder();

        }

  /// <summary>
        /// 表尾验证
        /// </summary>
        public void CheckBillEnd()
        {
            CheckArLimit();
        }

  /// <summary>
        /// 保存之前索引统一验证
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            ValidatorUtil.BeforeSaveIndexValidate(OverFlowBillEntity.BillDate, OverFlowBillEntity.BillType, OverFlowBillEntity.SID, false);
        }

        /// <summary>
        /// 通过过程验证入口.
        /// </summary>
        public void PassProcessValidation()
        {
            // Runs only when BillCodeCreateTime is "2" and repeats are disallowed, the case in
            // which CheckBillIndex skipped drafts; a draft saved under "2" has its code checked
            // here with the confirm variant.
            if (UserConfigSetting.BillCodeCreateTime == "2" && UserConfigSetting.BillCodeAllowRepeat == false)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(OverFlowBillEntity.BillType, OverFlowBillEntity.BillCode, OverFlowBillEntity.BillNumberId);
            }
        }

        /// <summary>
        /// 验证超还款.
        /// </summary>
        private void CheckOutOfPayMoney()
        {
            
        }

  /// <summary>
        /// 验证最低折扣
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
        }

  /// <summary>
        /// 明细通常验证
        /// </summary>
        private void CheckCommonDetails()
        {
        }

        /// <summary>
        /// 验证价格
        /// </summary>
        private void CheckPrice()
        {
        }

        /// <summary>
        /// 验证库存
        /// </summary>
        private void CheckStockQty()
        {
        }

  /// <summary>
        /// 验证行号
        /// </summary>
        private void CheckOrder()
        {
        }

  /// <summary>
        /// 验证序列号
        /// </summary>
        private void CheckSeriaDetails()
        {
            // ifUnit is reassigned for each row, so its initial false matters only if Details is
            // empty, and then no serial check runs; a null Details throws when the foreach starts.
            bool ifUnit = false;
            foreach (OverFlowBillDetailEntity s in OverFlowBillEntity.Details)
            {
                // True when the row's MUID equals its UID: MUID 3 and UID 3 give true, MUID 3 and
                // UID 5 give false; the row's __RowIndex is passed along with it.
                ifUnit = s.MUID == s.UID;
                ValidatorUtil.CheckSeriaDetails(false, OverFlowBillEntity.Draft, OverFlowBillEntity.BillType, s.PID, s.FullName, s.Serial, s.__RowIndex, ifUnit, s.Qty);
            }
        }

        /// <summary>
        /// 验证期初应收应付
        /// </summary>
        private void CheckArLimit()
        {
        }
    }
}
