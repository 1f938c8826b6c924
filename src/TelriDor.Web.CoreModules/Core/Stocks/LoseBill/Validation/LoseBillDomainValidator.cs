/*
 * Validates a loss bill through a CommonDomainValidator built on the same database context, with
 * the bill entity supplied at construction. ProcessValidation runs four stages in order: header
 * checks (account, bill-code repetition, bill date), then detail checks (serial numbers and, when
 * the user settings enable it, virtual stock), then the end-of-bill step, and last the pre-save
 * header check. PassProcessValidation and ValidateVirtualStockAfterSave are separate entry points,
 * for the pass step and for the virtual-stock check after saving. The bill-code and virtual-stock
 * rules read the global user configuration settings on every call.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Domain;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Validation
{
    public class LoseBillDomainValidator : ILoseBillDomainValidator
    {
        /// <summary>
        /// Kept alongside ValidatorUtil; the constructor hands this same context to
        /// CommonDomainValidator, so the shared checks work against the same context.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// The bill under validation. Every check reads its header fields and Details directly, so
        /// these should be filled in before any public method runs.
        /// </summary>
        protected LoseBillEntity LoseBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { get; set; }

        public LoseBillDomainValidator(IDbContext dbContext, LoseBillEntity loseBillEntity)
        {
            IDbContext = dbContext;
            LoseBillEntity = loseBillEntity;

            // Created once per validator, so every check for this bill goes through one
            // CommonDomainValidator instance.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        /// <summary>
        /// 只处理插入更新合法性
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // The stages run as header, then details, then end of bill, with the pre-save header
            // validation last. The detail check is given false and the end check true, true as
            // their flags.
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify, false);
            CheckBillEnd(true, true);

            BeforeSaveIndexValidate();
        }

        public void CheckBillIndex(bool IsCruxDataModify)
        {
            // Account validation comes before any bill-code check.
            ValidatorUtil.CheckValidateAccount();

            // Bill-code checks run only when repeated codes are not allowed. When
            // BillCodeCreateTime is "2", drafts skip them here entirely, and PassProcessValidation
            // runs the confirm-style check for that setting.
            if (!Web.Config.UserConfigSetting.BillCodeAllowRepeat && (!LoseBillEntity.Draft || Web.Config.UserConfigSetting.BillCodeCreateTime != "2"))
            {
                // Non-draft bills always reach this branch; drafts reach it only when
                // AlertBillCodeRepeat is on. Example: a non-draft bill with IfBillCode off goes to
                // CheckBillCode, and with IfBillCode on it goes to CheckBillCodeWithConfirm.
                if ((Web.Config.UserConfigSetting.AlertBillCodeRepeat && LoseBillEntity.Draft) || !LoseBillEntity.Draft)
                {
                    if (!Web.Config.UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(LoseBillEntity.BillType, LoseBillEntity.BillCode, LoseBillEntity.BillNumberId);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(LoseBillEntity.BillType, LoseBillEntity.BillCode, LoseBillEntity.BillNumberId);
                    }
                }
                else if (!Web.Config.UserConfigSetting.AlertBillCodeRepeat && LoseBillEntity.Draft)
                {
                    // Drafts with AlertBillCodeRepeat off land here and use the auto variant of
                    // the code check.
                    ValidatorUtil.CheckBillCodeWithAuto(LoseBillEntity.BillType, LoseBillEntity.BillCode, LoseBillEntity.BillNumberId);
                }
            }
            // The date check runs for every bill whatever the code-repeat settings are. It passes
            // the SID, draft flag, date and bill type, with false and 0 as fixed extra arguments.
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(LoseBillEntity.SID, false, LoseBillEntity.BillDate, LoseBillEntity.Draft, LoseBillEntity.BillType, 0);
        }

        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // These per-row checks run in this fixed order, before the virtual-stock block below.
            CheckBuyOrSaleMinDiscount();
            CheckCommonDetails();
            CheckSeriaDetails();

            CheckPrice();
            CheckStockQty();
            CheckOrder();
            #region 检查虚仓
            // Virtual stock is checked only when all of these hold: the feature is on, the bill
            // type's integer value appears in the comma-separated VirtualStockBillType list, the
            // draft state appears in DraftPosting, there is at least one detail row, and
            // SkipVirtualStock is false. DraftPosting is matched on "0" for drafts and "1" for
            // non-drafts: Draft true becomes !true = false, which Convert.ToInt32 turns into 0.
            // Both lists are split on commas without trimming, so an entry written " 5" does not
            // match "5".
            if (Web.Config.UserConfigSetting.isVirtualStock
                && Web.Config.UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)LoseBillEntity.BillType).ToString())
                && Web.Config.UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(LoseBillEntity.Draft)).ToString())
                && LoseBillEntity.Details != null && LoseBillEntity.Details.Count > 0
                && !LoseBillEntity.SkipVirtualStock
                )
            {
                // One entry per detail row is gathered so the shared validator can check the whole
                // bill in a single call.
                List<VirtualStockEntity> lstVirtualStock = new List<VirtualStockEntity>();
                foreach (var OtherInBillDetailEntity in LoseBillEntity.Details)
                {
                    // Each row contributes its KID, PID, produce and valid dates, ItemID, goods
                    // number, cargo, quantity, UID, MUID and cost price, with -1 as the fixed last
                    // argument.
                    ValidatorUtil.AppendVirtualToTable(lstVirtualStock, OtherInBillDetailEntity.KID
                       , OtherInBillDetailEntity.PID
                       , OtherInBillDetailEntity.ProduceDate
                       , OtherInBillDetailEntity.ValidDate
                       , OtherInBillDetailEntity.ItemID
                       , OtherInBillDetailEntity.GoodsNumber
                       , OtherInBillDetailEntity.CargoID
                       , OtherInBillDetailEntity.Qty
                       , OtherInBillDetailEntity.UID
                       , OtherInBillDetailEntity.MUID
                       , OtherInBillDetailEntity.GoodsCostPrice
                       , -1);
                }

                // The bill's own id and integer type go with the list, so the check can relate the
                // rows to this bill.
                ValidatorUtil.CheckVirtualStock(LoseBillEntity.BillNumberId, (int)LoseBillEntity.BillType, lstVirtualStock);
            }
            #endregion
        }

        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // The end-of-bill step consists of the receivable-limit check.
            CheckArLimit();
        }

        public void BeforeSaveIndexValidate()
        {
            // Uses the bill's date, type and SID, with false and -999 as fixed arguments.
            ValidatorUtil.BeforeSaveIndexValidate(LoseBillEntity.BillDate, 
                LoseBillEntity.BillType, LoseBillEntity.SID, false, -999);
        }
        public void PassProcessValidation()
        {
            // Runs the confirm-style code check only when BillCodeCreateTime is "2" and repeats
            // are not allowed. This is the setting in which CheckBillIndex leaves drafts
            // unchecked.
            if (TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2" && !TelriDor.Web.Config.UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(LoseBillEntity.BillType, LoseBillEntity.BillCode, LoseBillEntity.BillNumberId);
            }
        }

        public void ValidateVirtualStockAfterSave()
        {
            #region 检查虚仓
            // Same gating and row list as in CheckBillDetails, but the list goes to
            // CheckVirtualStockAfterSave. Changing one condition without the other makes the
            // before-save and after-save checks apply to different bills.
            if (Web.Config.UserConfigSetting.isVirtualStock
                && Web.Config.UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)LoseBillEntity.BillType).ToString())
                && Web.Config.UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(LoseBillEntity.Draft)).ToString())
                && LoseBillEntity.Details != null && LoseBillEntity.Details.Count > 0
                && !LoseBillEntity.SkipVirtualStock
                )
            {
                List<VirtualStockEntity> lstVirtualStock = new List<VirtualStockEntity>();
                foreach (var OtherInBillDetailEntity in LoseBillEntity.Details)
                {
                    ValidatorUtil.AppendVirtualToTable(lstVirtualStock, OtherInBillDetailEntity.KID
                       , OtherInBillDetailEntity.PID
                       , OtherInBillDetailEntity.ProduceDate
                       , OtherInBillDetailEntity.ValidDate
                       , OtherInBillDetailEntity.ItemID
                       , OtherInBillDetailEntity.GoodsNumber
                       , OtherInBillDetailEntity.CargoID
                       , OtherInBillDetailEntity.Qty
                       , OtherInBillDetailEntity.UID
                       , OtherInBillDetailEntity.MUID
                       , OtherInBillDetailEntity.GoodsCostPrice
                       , -1);
                }

                ValidatorUtil.CheckVirtualStockAfterSave(LoseBillEntity.BillNumberId, (int)LoseBillEntity.BillType, lstVirtualStock);
            }
            #endregion
        }

        #region 内部方法
        /// <summary>
        /// 检查已付款余额
        /// </summary>
        private void CheckOutOfPayMoney()
        { }



        /// <summary>
        /// 检查不允许低于最低售价的行为
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        { }

        /// <summary>
        /// 检查通用明细期望 kid pid 等
        /// </summary>
        private void CheckCommonDetails()
        { }

        /// <summary>
        /// 检查基础信息价格
        /// </summary>
        private void CheckPrice()
        { }

        /// <summary>
        /// 单据数量不能超过可用库存数量
        /// </summary>
        private void CheckStockQty()
        { }

        /// <summary>
        /// 检查单据排列顺序orderExp
        /// </summary>
        private void CheckOrder()
        { }

        /// <summary>
        /// 检查序列号信息细节
        /// </summary>
        private void CheckSeriaDetails()
        {
            // Recomputed for every row. Example: MUID 3 and UID 3 gives true, while MUID 3 and UID
            // 5 gives false.
            var IsUsedMainUnit = false;
            foreach (var detail in LoseBillEntity.Details)
            {
                IsUsedMainUnit = detail.MUID == detail.UID ? true : false;
                // Each row is checked with its PID, FullName, Serial, __RowIndex, main-unit flag
                // and Qty, plus the bill's draft flag and type. The first argument is fixed at
                // false.
                ValidatorUtil.CheckSeriaDetails(false, LoseBillEntity.Draft, LoseBillEntity.BillType, detail.PID, detail.FullName, detail.Serial, detail.__RowIndex, IsUsedMainUnit, detail.Qty);
            }
        }

        /// <summary>
        /// 检查应收款额度
        /// </summary>
        private void CheckArLimit()
        { }

        /// <summary>
        /// 比较进价
        /// </summary>
        private void ValidateCostPrice()
        {
            // SkipCostPrice turns off the whole cost comparison.
            if (!LoseBillEntity.SkipCostPrice)
            {
                // When Costing is 4, rows are also filtered by their own CostingMethod. For
                // Costing 0 or 2 in the next branch, only bill-level settings are tested before
                // rows are collected.
                if (Web.Config.UserConfigSetting.Costing == 4)
                {
                    List<CostPriceEntity> lstCostPrice = new List<CostPriceEntity>();
                    foreach (var OtherInBillDetailEntity in LoseBillEntity.Details)
                    {
                        // A row is included only when all three hold: its cost price was not
                        // entered by hand, its CostingMethod is 0 or 2, and PromotCost is
                        // non-zero. With PromotCost 0 no row qualifies, and the empty list is
                        // still passed on.
                        if (!OtherInBillDetailEntity.IsInputCostPrice
                          && (OtherInBillDetailEntity.CostingMethod == 0
                             || OtherInBillDetailEntity.CostingMethod == 2)
                          && Web.Config.UserConfigSetting.PromotCost != 0)
                        {
                            ValidatorUtil.AppendCostPriceToTable(lstCostPrice, OtherInBillDetailEntity.KID
                       , OtherInBillDetailEntity.PID
                       , OtherInBillDetailEntity.ProduceDate
                       , OtherInBillDetailEntity.ValidDate
                       , OtherInBillDetailEntity.ItemID
                       , OtherInBillDetailEntity.GoodsNumber
                       , OtherInBillDetailEntity.CargoID
                       , 1);
                        }
                    }

                    // The collected list is checked together with the bill's id, type, SID and
                    // date.
                    ValidatorUtil.ValidateCostPrice(lstCostPrice, LoseBillEntity.BillNumberId, LoseBillEntity.BillType, LoseBillEntity.SID, LoseBillEntity.BillDate);
                }
                else if (((Web.Config.UserConfigSetting.Costing == 0)
                     || (Web.Config.UserConfigSetting.Costing == 2))
                     && Web.Config.UserConfigSetting.PromotCost != 0
                     && LoseBillEntity.Details != null && LoseBillEntity.Details.Count > 0
                    )
                {
                    List<CostPriceEntity> lstCostPrice = new List<CostPriceEntity>();
                    foreach (var OtherInBillDetailEntity in LoseBillEntity.Details)
                    {
                        // Every row without a hand-entered cost price is included, whatever its
                        // own CostingMethod is.
                        if (!OtherInBillDetailEntity.IsInputCostPrice)
                        {
                            ValidatorUtil.AppendCostPriceToTable(lstCostPrice, OtherInBillDetailEntity.KID
                                , OtherInBillDetailEntity.PID
                                , OtherInBillDetailEntity.ProduceDate
                                , OtherInBillDetailEntity.ValidDate
                                , OtherInBillDetailEntity.ItemID
                                , OtherInBillDetailEntity.GoodsNumber
                                , OtherInBillDetailEntity.CargoID
                                , 1);
                        }
                    }

                    ValidatorUtil.ValidateCostPrice(lstCostPrice, LoseBillEntity.BillNumberId, LoseBillEntity.BillType, LoseBillEntity.SID, LoseBillEntity.BillDate);
                }
            }
        }
        #endregion
    }
}
