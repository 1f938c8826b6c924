/*
 * Validates an other-out stock bill before and after it is saved, passing each concrete check to a
 * CommonDomainValidator built on the caller's database context. ProcessValidation runs the header
 * checks, then the detail checks, then the end-of-bill check, and last the pre-save header check.
 * PassProcessValidation and ValidateVirtualStockAfterSave are separate entry points that
 * ProcessValidation does not call. Most branches read global UserConfigSetting values, so the same
 * bill can take different paths depending on configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using CommonDomainValidator = TelriDor.Web.CoreModules.Core.Common.Validation.CommonDomainValidator;

namespace TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Validation
{
    public class OtherOutBillDomainValidator : IOtherOutBillDomainValidator
    {
        protected DbContext DbContext { get; set; }
        protected OtherOutBillEntity OtherOutBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { get; set; }

        public OtherOutBillDomainValidator(DbContext dbContext, OtherOutBillEntity otherOutBillEntity)
        {
            DbContext = dbContext;
            OtherOutBillEntity = otherOutBillEntity;
            // Built from the same context passed in, so every delegated check runs against the
            // caller's connection.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// Runs the stages in a fixed order: header, details, end-of-bill, then the pre-save index
        /// check.
        /// </summary>
        public void ProcessValidation()
        {
            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();

            BeforeSaveIndexValidate();
        }

        public void CheckBillIndex()
        {
            //8.	账套锁定
            ValidatorUtil.CheckValidateAccount();

            //3.	单据编号重复性判断
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                // Skips the duplicate-code check only for a draft when BillCodeCreateTime is "2".
                // For example, Draft=true with "2" skips it, and PassProcessValidation checks the
                // code later. Draft=false always enters this block.
                if (!OtherOutBillEntity.Draft || UserConfigSetting.BillCodeCreateTime != "2")
                {
                    // A non-draft always takes this branch. A draft takes it only when
                    // AlertBillCodeRepeat is on.
                    if ((UserConfigSetting.AlertBillCodeRepeat && OtherOutBillEntity.Draft) || !OtherOutBillEntity.Draft)
                    {
                        if (!UserConfigSetting.IfBillCode)
                        {
                            // IfBillCode selects the plain duplicate check here and the confirm
                            // variant below.
                            ValidatorUtil.CheckBillCode(OtherOutBillEntity.BillType, OtherOutBillEntity.BillCode, OtherOutBillEntity.BillNumberId);
                        }
                        else
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(OtherOutBillEntity.BillType, OtherOutBillEntity.BillCode, OtherOutBillEntity.BillNumberId);
                        }
                    }
                    else if (!UserConfigSetting.AlertBillCodeRepeat && OtherOutBillEntity.Draft)
                    {
                        // Reached only for drafts when AlertBillCodeRepeat is off, so those drafts
                        // get the auto variant of the check.
                        ValidatorUtil.CheckBillCodeWithAuto(OtherOutBillEntity.BillType, OtherOutBillEntity.BillCode, OtherOutBillEntity.BillNumberId);
                    }
                }
            }

            //9.	表体存在往来单位必录的商品，并且该单位没有往来往来；SID=ARAPACID时校验
            ValidatorUtil.CheckAcItems(OtherOutBillEntity.ARAPACID, OtherOutBillEntity.SID);

            //26.核对独立起始日期
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(OtherOutBillEntity.SID, false, OtherOutBillEntity.BillDate, OtherOutBillEntity.Draft, OtherOutBillEntity.BillType);
        }

        /// <summary>
        /// Each call maps to a numbered rule in the inline comments. The virtual-stock check runs
        /// last, after the serial-number check.
        /// </summary>
        public void CheckBillDetails()
        {
            //19.禁止销售时低于最低售价销售
            CheckBuyOrSaleMinDiscount();

            //5.	表体分录中，出现仓库为空的分录，辅助计量单位/辅助数量/ 换算率 与主计量不符
            //6.	表体分录中，出现负库存，库存数量小于当前业务数量校验
            //13.表体分录中，商品和仓库是否超保管期
            //15. 商品属性信息
            CheckCommonDetails();
            //16. 验证序列号
            CheckSeriaDetails();
            //10. 最低售价、最高进价校验 
            CheckPrice();
            //11. 库存量检查 
            CheckStockQty();
            //12. OtherInOut类别
            CheckOrder();
            //15.超支单保存时，验证虚库
            CheckVirtualStock();
        }

        public void CheckBillEnd()
        {
            //32.往来单位信用额度检查
            CheckArLimit();
        }

        /// <summary>
        /// Passes false as the last argument, the same value CheckBillIndex passes to the
        /// independent-start-date check.
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            ValidatorUtil.BeforeSaveIndexValidate(OtherOutBillEntity.BillDate, OtherOutBillEntity.BillType, OtherOutBillEntity.SID, false);
        }

        /// <summary>
        /// 最终保存前通过业务判断.
        /// </summary>
        public void PassProcessValidation()
        {
            //重复性判断
            if (UserConfigSetting.BillCodeCreateTime == "2" && UserConfigSetting.BillCodeAllowRepeat == false)
            {
                // Runs whenever codes are created at time "2" and repeats are disallowed, whether
                // or not the bill is a draft. It covers the drafts that CheckBillIndex skipped.
                ValidatorUtil.CheckBillCodeWithConfirm(OtherOutBillEntity.BillType, OtherOutBillEntity.BillCode, OtherOutBillEntity.BillNumberId);
            }
        }

        public void ValidateVirtualStockAfterSave()
        {
            if (UserConfigSetting.isVirtualStock)
            {
                // VirtualStockBillType is a comma-separated list of bill-type integers matched as
                // exact strings. With "11,22" and BillType 22, "22" matches, but an entry written
                // as " 22" would not.
                if (UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)OtherOutBillEntity.BillType).ToString()))
                {
                    // Maps Draft to a string: false becomes true, then 1, then "1"; true becomes
                    // "0". DraftPosting therefore lists "1" to cover non-draft bills and "0" to
                    // cover drafts.
                    if (UserConfigSetting.DraftPosting.Split(',').Contains(
                        Convert.ToInt32(Convert.ToBoolean(OtherOutBillEntity.Draft) == false).ToString()))
                    {
                        // Does nothing when there are no detail rows or when the bill sets
                        // SkipVirtualStock.
                        if (OtherOutBillEntity.Details != null && OtherOutBillEntity.Details.Count > 0 && OtherOutBillEntity.SkipVirtualStock == false)
                        {
                            var virtualStocks = new List<VirtualStockEntity>();
                            foreach (var otherOutBillDetailEntity in OtherOutBillEntity.Details)
                            {
                                // Adds one row per detail, carrying location, product, batch, unit
                                // and cost fields, with a trailing -1 on every row.
                                ValidatorUtil.AppendVirtualToTable(virtualStocks, otherOutBillDetailEntity.KID, otherOutBillDetailEntity.PID,
                                    otherOutBillDetailEntity.ProduceDate, otherOutBillDetailEntity.ValidDate, otherOutBillDetailEntity.ItemID,
                                    otherOutBillDetailEntity.GoodsNumber, otherOutBillDetailEntity.CargoID, otherOutBillDetailEntity.Qty,
                                    otherOutBillDetailEntity.UID, otherOutBillDetailEntity.MUID, otherOutBillDetailEntity.GoodsCostPrice, -1);
                            }
                            // Post-save counterpart of CheckVirtualStock. It builds the same list
                            // under the same gates but calls the after-save check.
                            ValidatorUtil.CheckVirtualStockAfterSave(OtherOutBillEntity.BillNumberId, (int) OtherOutBillEntity.BillType, virtualStocks);
                        }
                    }
                }
            }
        }

        private void CheckOutOfPayMoney()
        {
        }

        private void CheckBuyOrSaleMinDiscount()
        {
        }

        private void CheckCommonDetails()
        {
        }

        private void CheckPrice()
        {
        }

        private void CheckStockQty()
        {
        }

        private void CheckOrder()
        {
        }

        private void CheckSeriaDetails()
        {
            //16. 验证序列号
            var isSingle = false;
            // Details must be non-null here, because a foreach over null throws a
            // NullReferenceException.
            foreach (var otherOutBillDetailEntity in OtherOutBillEntity.Details)
            {
                // Recomputed for each row: true only when that row's MUID equals its UID.
                isSingle = otherOutBillDetailEntity.MUID == otherOutBillDetailEntity.UID;
                // Passes false as the first argument, and the row's __RowIndex so the delegated
                // check can refer to the row.
                ValidatorUtil.CheckSeriaDetails(false, OtherOutBillEntity.Draft, OtherOutBillEntity.BillType,
                    otherOutBillDetailEntity.PID, otherOutBillDetailEntity.FullName, otherOutBillDetailEntity.Serial,
                    otherOutBillDetailEntity.__RowIndex, isSingle, otherOutBillDetailEntity.Qty);
            }
        }


        private void CheckArLimit()
        {
        }

        /// <summary>
        /// 虚库存检查 通用
        /// </summary>
        private void CheckVirtualStock()
        {
            // Uses the same three gates as ValidateVirtualStockAfterSave: the feature flag, the
            // bill type in VirtualStockBillType, and the draft state in DraftPosting.
            if (UserConfigSetting.isVirtualStock)
            {
                if (UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)OtherOutBillEntity.BillType).ToString()))
                {
                    if (UserConfigSetting.DraftPosting.Split(',').Contains(
                        Convert.ToInt32(Convert.ToBoolean(OtherOutBillEntity.Draft) == false).ToString()))
                    {
                        if (OtherOutBillEntity.Details != null && OtherOutBillEntity.Details.Count > 0 && OtherOutBillEntity.SkipVirtualStock == false)
                        {
                            var virtualStocks = new List<VirtualStockEntity>();
                            foreach (var otherOutBillDetailEntity in OtherOutBillEntity.Details)
                            {
                                ValidatorUtil.AppendVirtualToTable(virtualStocks, otherOutBillDetailEntity.KID, otherOutBillDetailEntity.PID,
                                    otherOutBillDetailEntity.ProduceDate, otherOutBillDetailEntity.ValidDate, otherOutBillDetailEntity.ItemID,
                                    otherOutBillDetailEntity.GoodsNumber, otherOutBillDetailEntity.CargoID, otherOutBillDetailEntity.Qty,
                                    otherOutBillDetailEntity.UID, otherOutBillDetailEntity.MUID, otherOutBillDetailEntity.GoodsCostPrice, -1);
                            }
                            // Pre-save check over the same row list that the after-save method
                            // builds.
                            ValidatorUtil.CheckVirtualStock(OtherOutBillEntity.BillNumberId, (int) OtherOutBillEntity.BillType, virtualStocks);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the detail rows whose cost price must be checked and hands them to
        /// ValidatorUtil.ValidateCostPrice. The global Costing method decides which rows qualify.
        /// </summary>
        private void ValidateCostPrice()
        {
            // SkipCostPrice set to true bypasses the whole cost check.
            if (OtherOutBillEntity.SkipCostPrice == false)
            {
                //包含入库才需要提升成本
                if (UserConfigSetting.Costing == (int)CostingMethodEnum.GradeCost)
                {
                    // In GradeCost mode, each row's own CostingMethod decides whether it
                    // qualifies, rather than the global setting.
                    var costPrices = new List<CostPriceEntity>();
                    // This branch iterates Details with no null or empty test, unlike the
                    // average-cost branch.
                    foreach (var otherOutBillDetailEntity in OtherOutBillEntity.Details)
                    {
                        if (!otherOutBillDetailEntity.IsInputCostPrice)
                        {
                            // A row qualifies only if its own method is month-average or
                            // moving-average. For example, a GradeCost bill with one
                            // moving-average row and one other row appends only the first.
                            if (otherOutBillDetailEntity.CostingMethod == (int) CostingMethodEnum.MonthAverageMethod ||
                                otherOutBillDetailEntity.CostingMethod == (int) CostingMethodEnum.MovingAverageMethod)
                            {
                                // PromotCost is global but is tested inside the loop, so when it
                                // is 0 no row is appended.
                                if (UserConfigSetting.PromotCost != 0)
                                {
                                    ValidatorUtil.AppendCostPriceToTable(costPrices, otherOutBillDetailEntity.KID, otherOutBillDetailEntity.PID,
                                        otherOutBillDetailEntity.ProduceDate, otherOutBillDetailEntity.ValidDate, otherOutBillDetailEntity.ItemID,
                                        otherOutBillDetailEntity.GoodsNumber, otherOutBillDetailEntity.CargoID, 1);
                                }
                            }
                        }
                    }
                    // Called even when no rows were appended, for example when PromotCost is 0.
                    ValidatorUtil.ValidateCostPrice(costPrices, OtherOutBillEntity.BillNumberId, OtherOutBillEntity.BillType, OtherOutBillEntity.SID, OtherOutBillEntity.BillDate);
                }
                else if (UserConfigSetting.Costing == (int)CostingMethodEnum.MonthAverageMethod ||
                         UserConfigSetting.Costing == (int)CostingMethodEnum.MovingAverageMethod)
                {
                    // In average-cost mode, PromotCost and Details are tested once. If either test
                    // fails, ValidateCostPrice is not called at all.
                    if (UserConfigSetting.PromotCost != 0)
                    {
                        if (OtherOutBillEntity.Details != null && OtherOutBillEntity.Details.Count > 0)
                        {
                            var costPrices = new List<CostPriceEntity>();
                            foreach (var otherOutBillDetailEntity in OtherOutBillEntity.Details)
                            {
                                // Every row without an input cost price is appended here, whatever
                                // its own CostingMethod.
                                if (!otherOutBillDetailEntity.IsInputCostPrice)
                                {
                                    ValidatorUtil.AppendCostPriceToTable(costPrices, otherOutBillDetailEntity.KID, otherOutBillDetailEntity.PID,
                                        otherOutBillDetailEntity.ProduceDate, otherOutBillDetailEntity.ValidDate, otherOutBillDetailEntity.ItemID,
                                        otherOutBillDetailEntity.GoodsNumber, otherOutBillDetailEntity.CargoID, 1);
                                }
                            }
                            ValidatorUtil.ValidateCostPrice(costPrices, OtherOutBillEntity.BillNumberId, OtherOutBillEntity.BillType, OtherOutBillEntity.SID, OtherOutBillEntity.BillDate);
                        }
                    }
                }
            }
        }
    }
}
