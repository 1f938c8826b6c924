/*
 * Validates one AdPriceBillEntity, which the constructor receives together with a database
 * context, and hands nearly every concrete check to a CommonDomainValidator built on that same
 * context. ProcessValidation runs the checks in a fixed order: header checks (account, bill code,
 * bill date), then row checks (batch per row, serial numbers), then the end-section hook, and last
 * the pre-save bill code step. Which checks run depends on static UserConfigSetting options such
 * as Costing, BillCodeAllowRepeat and serialRelation, and on whether the bill is a draft.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Expense.AdPriceBill.Domain;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Expense.AdPriceBill.Validation
{
    public class AdPriceBillDomainValidator : IAdPriceBillDomainValidator, IDomainValidator
    {
        /// <summary>
        /// Protected so that derived validators can query the same context that ValidatorUtil was
        /// built with.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 当前正在验证的对象
        /// </summary>
        protected AdPriceBillEntity AdPriceBillEntity { get; set; }

        /// <summary>
        /// 这是一个共用的校验工具类
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// Details must be non-null by the time ProcessValidation runs, because CheckGoodNumber
        /// enumerates it without a null test.
        /// </summary>
        public AdPriceBillDomainValidator(IDbContext dbContext, AdPriceBillEntity adPriceBillEntity)
        {
            this.IDbContext = dbContext;
            this.AdPriceBillEntity = adPriceBillEntity;
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 验证单据信息
        /// 三个方法，基本上每种单据都能分成这三部分
        /// 这三个方法会在ProcessValidation内统一调用
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Header checks come first, so account and bill-code problems are reached before any
            // row loop runs.
            this.CheckBillIndex(IsCruxDataModify);
            this.CheckBillDetails(IsCruxDataModify, false);
            // CheckBillEnd has an empty body, so this call adds no check whatever flags it gets.
            this.CheckBillEnd(true, true);
            // Reached only if every earlier call returns normally, so the pre-save code step only
            // sees a bill that passed the other checks.
            this.BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 对于诸如 单位，库位等的验证 使用通用类CommonDomainValidator来做，该类存放通用验证逻辑
        /// </summary>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            /// <summary>
            /// 验证的时候如当前不是可用账套则直接返回异常
            /// </summary>
            ValidatorUtil.CheckValidateAccount();


            // 当选项条件满足，则单据编码可重复
            if (!UserConfigSetting.BillCodeAllowRepeat && (!this.AdPriceBillEntity.Draft || UserConfigSetting.BillCodeCreateTime != "2") )
            {
                // 是否提示
                if (UserConfigSetting.AlertBillCodeRepeat && this.AdPriceBillEntity.Draft || !this.AdPriceBillEntity.Draft)
                {
                    // 是否提示
                    if (!UserConfigSetting.IfBillCode)
                    {
                        // Since && binds tighter than ||, a non-draft bill always lands in this
                        // branch; a draft reaches it only with AlertBillCodeRepeat on and
                        // BillCodeCreateTime other than "2", and with IfBillCode off the plain
                        // duplicate check runs.
                        ValidatorUtil.CheckBillCode(this.AdPriceBillEntity.BillType, this.AdPriceBillEntity.BillCode, this.AdPriceBillEntity.BillNumberId);
                    }
                    else
                    {
                        // With IfBillCode on, the confirm variant of the duplicate check is used
                        // instead.
                        ValidatorUtil.CheckBillCodeWithConfirm(this.AdPriceBillEntity.BillType, this.AdPriceBillEntity.BillCode, this.AdPriceBillEntity.BillNumberId);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && this.AdPriceBillEntity.Draft == true)
                {
                    // Example: repeats disallowed, Draft true, BillCodeCreateTime not "2",
                    // AlertBillCodeRepeat off, so the auto variant runs here.
                    ValidatorUtil.CheckBillCodeWithAuto(this.AdPriceBillEntity.BillType, this.AdPriceBillEntity.BillCode, this.AdPriceBillEntity.BillNumberId);
                }
            }

            // Runs for every bill, outside the bill-code branch, so it still applies when
            // BillCodeAllowRepeat is on.
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(AdPriceBillEntity.SID, false, AdPriceBillEntity.BillDate, AdPriceBillEntity.Draft, AdPriceBillEntity.BillType);
        }

        /// <summary>
        /// 详细信息验证
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Rows are checked for a batch before their serial numbers are checked.
            CheckGoodNumber();
            CheckSeriaDetails();
        }

        /// <summary>
        /// End部分验证
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
        }


        /// <summary>
        /// 保存之前，单据编码编号检查
        /// 检查的项目：预留编码、最大可用编码，
        /// 1、如果是非草稿单据，且编码开启并且最大可用编码重复（编码生成时间是保存的时候），那么替换最大可用编码
        /// 2、如果是草稿单据，且编码开启并且预留编码重复，那么替换最大可用编码
        /// 3、如果是草稿单据，且编码开启并且最大编码重复，那么替换最大可用编码
        /// 4、如果是草稿单据，且编码开启并且编码生成时间为审核，那么替换最大可用编码
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // Only the bill date, type and SID are passed from the entity; the replacement rules
            // listed above are left to the shared helper with these arguments.
            ValidatorUtil.BeforeSaveIndexValidate(AdPriceBillEntity.BillDate, AdPriceBillEntity.BillType, AdPriceBillEntity.SID, false, -999);
        }

        /// <summary>
        /// 通过验证 当前作废不单独验证，审核或者保存时一起验证
        /// </summary>
        public void PassProcessValidation()
        {
            // A draft with BillCodeCreateTime "2" skips the code check in CheckBillIndex, because
            // (!Draft || BillCodeCreateTime != "2") is false; this confirm-style check ignores
            // Draft, so such a bill is still checked here.
            if (UserConfigSetting.BillCodeCreateTime == "2" && UserConfigSetting.BillCodeAllowRepeat == false)
            {
                /// <summary>
                /// 当选项为在保存时创建编码，则再次提示修改：2015年1月8日
                /// </summary>
                ValidatorUtil.CheckBillCodeWithConfirm(AdPriceBillEntity.BillType, AdPriceBillEntity.BillCode, AdPriceBillEntity.BillNumberId);
            }                
        }

        #region 私有函数
        /// <summary>
        /// 序列号明细，检查：是否存在相同序列号被添加到不同的商品，序列号数量与商品数量一致性，
        /// </summary>
        private void CheckSeriaDetails()
        {
            // 序列号单独验证，在保存的时候验证不了，因为序列号单独保存，该方法需要和保存序列号就行一样的验证
            if (UserConfigSetting.Costing == 3 || UserConfigSetting.Costing == 4)
            {
                // Serial checks need both Costing 3 or 4 and serialRelation switched on.
                if (UserConfigSetting.serialRelation)
                {
                    foreach (AdPriceBillDetailEntity detail in AdPriceBillEntity.Details)
                    {
                        // 当财务核算为批次核算时，所有商品都是用批次核算，否则只有当商品核算为序列号核算时才检查
                        if (UserConfigSetting.Costing == 3 || detail.CostingMethod == 3)
                        {
                            // Example: under Costing 4 a row with CostingMethod 0 is skipped,
                            // while under Costing 3 every row is checked; the row index and Qty go
                            // to the helper along with the serial data.
                            ValidatorUtil.CheckSeriaDetails(false, AdPriceBillEntity.Draft, AdPriceBillEntity.BillType, detail.PID, detail.FullName, detail.Serial, detail.__RowIndex, true
                            , detail.Qty, false, false, false, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 商品编码验证 
        /// 1、如果已经审核则验证一下批次
        /// </summary>
        private void CheckGoodNumber()
        {
            foreach (AdPriceBillDetailEntity detail in AdPriceBillEntity.Details)
            {
                // Rows whose PID the helper classifies as a service or combination product skip
                // the batch test entirely.
                if (ValidatorUtil.IsServicePType(detail.PID) || ValidatorUtil.IsCombinationPType(detail.PID))
                {
                    continue;
                }

                // Applies only to non-draft bills under Costing 3, so a draft may hold rows
                // without a batch.
                if (!AdPriceBillEntity.Draft && UserConfigSetting.Costing == 3)
                {
                    // A GoodsCostPrice of -1 counts as no batch chosen; the message shows
                    // __RowIndex + 1, so row index 0 is reported as row 1.
                    BillHandleResultException.ThrowError(detail.GoodsCostPrice == -1, string.Format("单据第 [{0}] 行，没有指定批次，请双击“生产日期”或“效期至”或“批号”输入框进行选择！", detail.__RowIndex + 1));
                }
            }
        }

        /// <summary>
        /// 批次成本验证
        /// </summary>
        private void ValidateCostPrice()
        {
            // 不跳过成本价则验证，跳过即不验证
            if (!this.AdPriceBillEntity.SkipCostPrice)
            {
                if (UserConfigSetting.Costing == 4)
                {
                    List<CostPriceEntity> tableForCostPriceValidate = new List<CostPriceEntity>();
                    foreach (AdPriceBillDetailEntity detail in this.AdPriceBillEntity.Details)
                    {
                        // Rows with a manually entered cost price are left out of the table.
                        if (detail.IsInputCostPrice == true)
                            continue;
                        // Under Costing 4 a row is added only when its own CostingMethod is 0 or 2
                        // and PromotCost is non-zero.
                        if ((detail.CostingMethod == 0 || detail.CostingMethod == 2) && UserConfigSetting.PromotCost != 0)
                        {
                            ValidatorUtil.AppendCostPriceToTable(tableForCostPriceValidate,
                                detail.KID, detail.PID, detail.ProduceDate,
                                detail.ValidDate, detail.ItemId, detail.GoodsNumber,
                                detail.CargoId, 1
                               );
                        }
                    }
                    // Called even when no row was added, so the helper may receive an empty table.
                    ValidatorUtil.ValidateCostPrice(tableForCostPriceValidate, this.AdPriceBillEntity.BillNumberId, this.AdPriceBillEntity.BillType, this.AdPriceBillEntity.SID, this.AdPriceBillEntity.BillDate);

                }
                else if ((UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 2) && UserConfigSetting.PromotCost != 0 && this.AdPriceBillEntity.Details != null && this.AdPriceBillEntity.Details.Count > 0)
                {
                    // For Costing 0 or 2, every row without a manual cost price is added, but only
                    // if PromotCost is non-zero and Details has at least one row.
                    List<CostPriceEntity> tableForCostPriceValidate = new List<CostPriceEntity>();
                    foreach (AdPriceBillDetailEntity detail in this.AdPriceBillEntity.Details)
                    {
                        if (detail.IsInputCostPrice == true)
                            continue;
                        ValidatorUtil.AppendCostPriceToTable(tableForCostPriceValidate,
                                detail.KID, detail.PID, detail.ProduceDate,
                                detail.ValidDate, detail.ItemId, detail.GoodsNumber,
                                detail.CargoId, 1
                               );
                    }
                    ValidatorUtil.ValidateCostPrice(tableForCostPriceValidate, this.AdPriceBillEntity.BillNumberId, this.AdPriceBillEntity.BillType, this.AdPriceBillEntity.SID, this.AdPriceBillEntity.BillDate);
                }
            }
        }
        #endregion
    }
}
