/*
 * Runs the pre-save domain checks for an ad price bill held in one AdPriceBillEntity, reading
 * switches from the static UserConfigSetting and passing the actual lookups to a
 * CommonDomainValidator built on the same DbContext. ProcessValidation runs the header checks,
 * detail checks, the empty end check and the second bill-number check, in that order.
 * PassProcessValidation repeats the bill-code check later, at the split stage. Failures surface as
 * exceptions from the helper or from BillHandleResultException.ThrowError. The private
 * ValidateCostPrice gathers predicted cost-price rows and hands them to the helper for checking.
 */
using System.Collections.Generic;
using TelriDor.Web.Core.Models.Recorders.Expense.AdPriceBills;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Expense.AdPriceBill.ValueTypes;
using TelriDor.Web.CoreModules.Core.Expense.AdPriceBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Core.Models.Info;
using TelriDor.Web.CoreModules.Core.Expense.AdPriceBill.ValueObject;
using TelriDor.Tools;

namespace TelriDor.Web.CoreModules.Core.Expense.AdPriceBill.Validation
{
    /// <summary>
    /// 单据领域校验
    /// </summary>
    public class AdPriceBillDomainValidator : IAdPriceBillDomainValidator
    {
        /// <summary>
        /// Stored only for this class; the helper receives the same instance through the
        /// constructor.
        /// </summary>
        protected DbContext DbContext { get; set; }
        /// <summary>
        /// Every check reads both the header fields and the Details rows of this one bill.
        /// </summary>
        protected AdPriceBillEntity AdPriceBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { get; set; }

        public AdPriceBillDomainValidator(DbContext dbContext, AdPriceBillEntity adPriceBillEntity)
        {
            this.DbContext = dbContext;
            this.AdPriceBillEntity = adPriceBillEntity;
            // The helper is created here, so each validator instance owns its own helper bound to
            // the given DbContext.
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        #region IDomainValidator 成员
        /// <summary>
        /// 预处理阶段单据校验
        /// </summary>
        public void ProcessValidation()
        {
            // Header checks run first, so account and bill-code errors come before row errors;
            // BeforeSaveIndexValidate runs last, after all row checks pass.
            this.CheckBillIndex();
            this.CheckBillDetails();
            this.CheckBillEnd();
            this.BeforeSaveIndexValidate();
        }
        /// <summary>
        /// 检查单据头
        /// </summary>
        public void CheckBillIndex()
        {

            this.ValidatorUtil.CheckValidateAccount();
            #region 按照配置信息检查单据编号
            // Bill-code checks apply only when repeated codes are disallowed; otherwise any code
            // is accepted.
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                // A draft is skipped when the create-time setting is "2"; PassProcessValidation
                // checks that code later instead.
                if (!(AdPriceBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2")) //草稿时按配置信息处理
                {
                    // Final bills, and drafts with the repeat alert on, get a strict check or a
                    // confirm-style check depending on IfBillCode.
                    if ((UserConfigSetting.AlertBillCodeRepeat && AdPriceBillEntity.Draft) || !AdPriceBillEntity.Draft)
                    {
                        if (!UserConfigSetting.IfBillCode)//弹出提示框告知 “允许业务单据号码重复”
                        {
                            ValidatorUtil.CheckBillCode(AdPriceBillEntity.BillType, AdPriceBillEntity.BillCode, AdPriceBillEntity.BillNumberId);
                        }
                        else
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(AdPriceBillEntity.BillType, AdPriceBillEntity.BillCode, AdPriceBillEntity.BillNumberId);
                        }
                    }
                    else if (!(UserConfigSetting.AlertBillCodeRepeat) && AdPriceBillEntity.Draft)
                    {
                        // This branch is reached only for drafts with the repeat alert off, and
                        // these use the helper's auto variant.
                        ValidatorUtil.CheckBillCodeWithAuto(AdPriceBillEntity.BillType, AdPriceBillEntity.BillCode, AdPriceBillEntity.BillNumberId);
                    }
                }
            }
            #endregion

            //按照业务模块单据日期的系统设置检查单据日期
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(AdPriceBillEntity.SID, false, AdPriceBillEntity.BillDate, AdPriceBillEntity.Draft, AdPriceBillEntity.BillType, 0);
        }

        /// <summary>
        /// 检查单据详细
        /// </summary>
        public void CheckBillDetails()
        {
            //检查商品是否允许为0
            CheckGoodNumber();

            //校验串号
            this.CheckSeriaDetails();
        }

        /// <summary>
        /// 单据末级检查
        /// </summary>
        public void  CheckBillEnd()
        {
        }
        /// <summary>
        /// 保存前的二次单据号码校验
        /// </summary>
        public void BeforeSaveIndexValidate()
        {

            // Passes the bill date, type and SID with BS_NONE as the status, as a second number
            // check right before saving.
            ValidatorUtil.BeforeSaveIndexValidate(AdPriceBillEntity.BillDate, AdPriceBillEntity.BillType, AdPriceBillEntity.SID, false, (int)BillStatus.BS_NONE);

        }

        /// <summary>
        /// 拆分阶段的二次校验
        /// </summary>
        public void PassProcessValidation()
        {
            // Covers the case that CheckBillIndex skipped for drafts: when codes are created at
            // setting "2" and repeats are disallowed, the code is confirmed here whether or not
            // the bill is a draft.
            if ((UserConfigSetting.BillCodeCreateTime== "2") && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(AdPriceBillEntity.BillType, AdPriceBillEntity.BillCode, AdPriceBillEntity.BillNumberId);
            }
        }

        #endregion

        #region 私有方法

        /// <summary> 校验串号
        /// 1.串号是购进时录入的，且串号还能在DBBILL_SERIAL表里查到，则不用再检查进库数量、出库数量是否满足条件
        /// 2.如果串号未存在，但进出库数量满足条件，则不用再检查串号是否存在和已经销售
        /// </summary>
        private void CheckSeriaDetails()
        {
            // Serial checks happen only under serial or batch costing, and only when
            // serialRelation is on.
            if (UserConfigSetting.Costing == (int)AdvancedCostingMethods.SpecificSeriaCostingMethod ||
                UserConfigSetting.Costing == (int)AdvancedCostingMethods.SpecificBatchCostingMethod)
            {
                if (UserConfigSetting.serialRelation)
                {
                    foreach (AdPriceBillDetailEntity detailInfo in AdPriceBillEntity.Details)
                    {
                        // Under global serial costing every row is checked; under batch costing
                        // only rows whose own CostingMethod is serial are checked.
                        if (UserConfigSetting.Costing == (int)AdvancedCostingMethods.SpecificSeriaCostingMethod || detailInfo.CostingMethod == (int)AdvancedCostingMethods.SpecificSeriaCostingMethod)
                        {
                            this.ValidatorUtil.CheckSeriaDetails(false, this.AdPriceBillEntity.Draft,
                                this.AdPriceBillEntity.BillType, detailInfo.PID, detailInfo.FullName, detailInfo.Serial, detailInfo.__RowIndex, true, detailInfo.Qty,
                                false, false, false, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 检查商品数目(非服务类型商品、非套组类型商品， 当入库且启用批次进销存时检查[PRD_PRODUCT].[NUMBERS]是否为0,为0则指定明细信息不允许保存)
        /// </summary>
        private void CheckGoodNumber()
        {
            foreach (AdPriceBillDetailEntity item in AdPriceBillEntity.Details)
            {
                // Service and combination products are never checked, whatever the bill state.
                if (this.ValidatorUtil.IsServicePType(item.PID) || this.ValidatorUtil.IsCombinationPType(item.PID))
                {
                    continue;
                }
                // Only final bills under serial costing need a chosen batch; drafts may be saved
                // without one.
                if (!AdPriceBillEntity.Draft && UserConfigSetting.Costing == (int)AdvancedCostingMethods.SpecificSeriaCostingMethod)
                {
                    // A GoodsCostPrice of -1 is treated as no batch chosen; the message adds 1 to
                    // the zero-based __RowIndex, so the first row shows as row [1].
                    BillHandleResultException.ThrowError(item.GoodsCostPrice == -1, string.Format("单据第 [{0}] 行，" + "没有指定批次，请双击“生产日期”或“效期至”或“批号”输入框进行选择！", item.__RowIndex + 1));
                }
            }
        }
        #endregion

        private void ValidateCostPrice()
        {
            // When SkipCostPrice is set, no cost-price rows are collected or checked at all.
            if (!AdPriceBillEntity.SkipCostPrice)
            {
                if (UserConfigSetting.Costing == (int)AdvancedCostingMethods.SpecificBatchCostingMethod)
                {
                    List<CostPriceEntity> costpricelist = new List<CostPriceEntity>();
                    foreach (var detail in this.AdPriceBillEntity.Details)
                    {
                        // Rows with a manually entered cost price are left out of both branches.
                        if (detail.IsInputCostPrice == true) continue;

                        // Under batch costing, only rows whose CostingMethod is 0 or 2 are
                        // collected, and only when PromotCost is not NotUsedInPurchaseStock.
                        if (detail.CostingMethod == 0 || detail.CostingMethod == 2)
                        {
                            if (UserConfigSetting.PromotCost != (int)CostPriceStrategy.NotUsedInPurchaseStock)
                            {
                                this.ValidatorUtil.AppendCostPriceToTable(costpricelist, detail.KID, detail.PID, detail.ProduceDate, detail.ValidDate, detail.ItemId, detail.GoodsNumber, detail.CargoId, (int)CreateCostPriceType.Predicted);
                            }
                        }
                    }
                    // The helper is called even when no row qualified and the list is empty.
                    this.ValidatorUtil.ValidateCostPrice(costpricelist, AdPriceBillEntity.BillNumberId, AdPriceBillEntity.BillType, AdPriceBillEntity.SID, AdPriceBillEntity.BillDate);
                }
                else if (UserConfigSetting.Costing == (int)AdvancedCostingMethods.LLEnable_Match_Advanced || UserConfigSetting.Costing == (int)AdvancedCostingMethods.LLDisable_Match_Advanced)
                {
                    if (UserConfigSetting.PromotCost != (int)CostPriceStrategy.NotUsedInPurchaseStock)
                    {
                        // In this branch a null or empty Details list skips the helper call
                        // entirely, unlike the batch branch.
                        if (AdPriceBillEntity.Details != null && AdPriceBillEntity.Details.Count > 0)
                        {
                            List<CostPriceEntity> costpricelist = new List<CostPriceEntity>();
                            foreach (var detail in AdPriceBillEntity.Details)
                            {
                                if (detail.IsInputCostPrice == true) continue;
                                // Each row adds a Predicted-type entry keyed by store, product,
                                // dates, item, goods number and cargo.
                                this.ValidatorUtil.AppendCostPriceToTable(costpricelist, detail.KID, detail.PID, detail.ProduceDate, detail.ValidDate, detail.ItemId, detail.GoodsNumber, detail.CargoId, (int)CreateCostPriceType.Predicted);
                            }
                            this.ValidatorUtil.ValidateCostPrice(costpricelist, AdPriceBillEntity.BillNumberId, AdPriceBillEntity.BillType, AdPriceBillEntity.SID, AdPriceBillEntity.BillDate);
                        }
                    }
                }
            }
        }
    }
}
