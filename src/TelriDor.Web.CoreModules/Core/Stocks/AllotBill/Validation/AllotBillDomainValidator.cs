/*
 * Validates an allot bill before it is saved or posted, reporting each failed rule through
 * BillHandleResultException.ThrowError with a row number. ProcessValidation runs in a fixed order:
 * the header checks, then the detail checks, then CheckBillEnd, and last the pre-save index check.
 * Most lookups go through a CommonDomainValidator built over the caller's IDbContext.
 * PassProcessValidation and ValidateVirtualStockAfterSave are separate entry points, one for
 * posting and one for the virtual-stock recheck. Nearly every branch is switched by static
 * UserConfigSetting values, so the same bill can pass or fail depending on configuration.
 */
namespace TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Validation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using TelriDor.DbConnection;
    using TelriDor.Web.Core.Billings.Exceptions;
    using TelriDor.Web.Config;
    using TelriDor.Repository;
    using TelriDor.Web.CoreModules.Core.Common.Validation;
    using TelriDor.Web.CoreModules.Core.Common.Entities;
    using TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Domain;
    using TelriDor.Web.Caches;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Languages;


    /// <summary>
    /// Validates only the AllotBillEntity given to its constructor; every check reads that one
    /// instance.
    /// </summary>
    public class AllotBillDomainValidator :  IAllotBillDomainValidator
    {
        protected IDbContext IDbContext { get; set; }

        protected AllotBillEntity AllotBillEntity { get; set; }

        /// <summary>
        /// Created in the constructor rather than passed in, so it always works over the same
        /// IDbContext as this class.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

         
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContext">数据库Context</param>
        /// <param name="allotBillEntity">调拨单实体类</param>
        public AllotBillDomainValidator(IDbContext dbContext, AllotBillEntity allotBillEntity)
        {
            this.IDbContext = dbContext;
            this.AllotBillEntity = allotBillEntity;
            // The helper gets the same context object, so its lookups and this class's own query
            // in CheckIsUseAllotApplyBillPass use one connection.
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 对调拨单进行验证
        /// </summary>
        /// <param name="IsCruxDataModify">是否为关键数据的修改</param>
        /// <param name="IsPreSaveCheck">是否进行预保存检查</param>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //单据索引明细校验
            this.CheckBillIndex(IsCruxDataModify);
            //单据内容明细校验
            this.CheckBillDetails(IsCruxDataModify, false);
            //单据结尾校验
            this.CheckBillEnd(true, true);
            //保存单据前，单据索引验证
            this.BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 检查索引
        /// </summary>
        /// <param name="IsCruxDataModify">是否为关键数据的修改</param>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            // 检查账户是否可用
            this.ValidatorUtil.CheckValidateAccount();

            // The duplicate-code check is skipped when repeats are allowed, or when the bill is a
            // draft and BillCodeCreateTime is "2"; in that case PassProcessValidation runs the
            // confirm check at posting instead. Example: Draft true, BillCodeCreateTime "2",
            // repeats disallowed, so no code check runs here.
            if (!UserConfigSetting.BillCodeAllowRepeat &&
                !(this.AllotBillEntity.Draft == true && UserConfigSetting.BillCodeCreateTime == "2")
                )
            {
                //草稿单允许重复 && (Draft == true && UserConfigSetting.BillCodeCreateTime == "2")

                if((UserConfigSetting.AlertBillCodeRepeat && AllotBillEntity.Draft) || !AllotBillEntity.Draft)
                {
                    //单号允许重复，如果是正式单，则提示确认
                    if (!UserConfigSetting.IfBillCode)
                    {
                        // Formal bills, and drafts with AlertBillCodeRepeat on, land here;
                        // IfBillCode chooses between this plain check and the confirm variant
                        // below.
                        this.ValidatorUtil.CheckBillCode(this.AllotBillEntity.BillType, this.AllotBillEntity.BillCode, this.AllotBillEntity.BillNumberId);
                    }
                    else
                    {
                        this.ValidatorUtil.CheckBillCodeWithConfirm(this.AllotBillEntity.BillType, this.AllotBillEntity.BillCode, this.AllotBillEntity.BillNumberId);
                    }
                }else if(!UserConfigSetting.AlertBillCodeRepeat && AllotBillEntity.Draft)
                {
                    // This condition is the exact complement of the if above (a draft with
                    // AlertBillCodeRepeat off), so one of the three code checks always runs once
                    // the outer block is entered.
                    this.ValidatorUtil.CheckBillCodeWithAuto(this.AllotBillEntity.BillType, this.AllotBillEntity.BillCode, this.AllotBillEntity.BillNumberId);
                }
            }

            // Runs whatever the code settings are, with false and 0 as fixed arguments and the
            // draft flag forwarded.
            this.ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(this.AllotBillEntity.SID, false, AllotBillEntity.BillDate, this.AllotBillEntity.Draft, AllotBillEntity.BillType, 0);//年结不能过账验证
        }

        /// <summary>
        /// 检查明细
        /// </summary>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //检查常规项目
            this.CheckCommonDetails();

            //检查数量序列号
            this.CheckSeriaDetails();

            //检查调拨单价、来自调拨申请单
            this.CheckIsUseAllotApplyBillPass();

            //调拨数量比较调拨申请单数量
            this.CheckAllotQty();

            // Imported bills skip this check, but ValidateVirtualStockAfterSave has no such
            // exclusion. !Draft converts to 1 for a formal bill and 0 for a draft, and that digit
            // must appear in DraftPosting. The numeric BillType must appear in
            // VirtualStockBillType. Contains compares exact strings after Split, so an entry with
            // a space such as " 6" does not match 6.
            if (!this.AllotBillEntity.IsImport)
            {
                // 虚拟库存检验
                if (UserConfigSetting.isVirtualStock
                    && UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)this.AllotBillEntity.BillType).ToString())
                    && UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(this.AllotBillEntity.Draft)).ToString())
                    && this.AllotBillEntity.Details != null && this.AllotBillEntity.Details.Count > 0 && !this.AllotBillEntity.SkipVirtualStock)
                {
                    // All rows are gathered first, so CheckVirtualStock receives the whole bill in
                    // one call.
                    List<VirtualStockEntity> ListVirtual = new List<VirtualStockEntity>();
                    foreach (AllotBillDetailEntity detailsEntity in this.AllotBillEntity.Details)
                    {
                        this.ValidatorUtil.AppendVirtualToTable(ListVirtual, detailsEntity.KOutID, detailsEntity.PID, detailsEntity.ProduceDate, detailsEntity.ValidDate, detailsEntity.ItemID, detailsEntity.GoodsNumber, detailsEntity.OutCargoID, detailsEntity.Qty, detailsEntity.UID, detailsEntity.MUID, detailsEntity.GoodsCostPrice);
                    }
                    this.ValidatorUtil.CheckVirtualStock(this.AllotBillEntity.BillNumberId, (int)this.AllotBillEntity.BillType, ListVirtual);
                }
            }

            //验证批号
            this.CheckGoodNumber();
        }

        /// <summary>
        /// 检查单尾
        /// </summary>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
        }
        /// <summary>
        /// 验证索引
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // ProcessValidation calls this last, after every header and detail check.
            this.ValidatorUtil.BeforeSaveIndexValidate(AllotBillEntity.BillDate, this.AllotBillEntity.BillType, this.AllotBillEntity.SID); 
        }

        /// <summary>
        /// 过账时的验证
        /// </summary>
        public void PassProcessValidation()
        {
            //单号确认后才能过账
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                // At posting this repeats the confirm check that CheckBillIndex skipped for drafts
                // under the same "2" setting.
                this.ValidatorUtil.CheckBillCodeWithConfirm(this.AllotBillEntity.BillType, this.AllotBillEntity.BillCode, this.AllotBillEntity.BillNumberId);
            }
        }

        /// <summary>
        /// Uses the same gate as the virtual-stock block in CheckBillDetails, but without the
        /// IsImport test. It ends in CheckVirtualStockAfterSave instead of CheckVirtualStock.
        /// </summary>
        public void ValidateVirtualStockAfterSave()
        {
            // 虚拟库存检验
            if (UserConfigSetting.isVirtualStock
                && UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)this.AllotBillEntity.BillType).ToString())
                && UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(this.AllotBillEntity.Draft)).ToString())
                && this.AllotBillEntity.Details != null && this.AllotBillEntity.Details.Count > 0 && !this.AllotBillEntity.SkipVirtualStock)
            {
                List<VirtualStockEntity> ListVirtual = new List<VirtualStockEntity>();
                foreach (AllotBillDetailEntity detailsEntity in this.AllotBillEntity.Details)
                {
                    this.ValidatorUtil.AppendVirtualToTable(ListVirtual, detailsEntity.KOutID, detailsEntity.PID, detailsEntity.ProduceDate, detailsEntity.ValidDate, detailsEntity.ItemID, detailsEntity.GoodsNumber, detailsEntity.OutCargoID, detailsEntity.Qty, detailsEntity.UID, detailsEntity.MUID, detailsEntity.GoodsCostPrice);
                }
                this.ValidatorUtil.CheckVirtualStockAfterSave(this.AllotBillEntity.BillNumberId, (int)this.AllotBillEntity.BillType, ListVirtual);
            }
        }

        #region 检查商品批号
        /// <summary>
        /// 检查商品批号
        /// 出库采用批次管理时候，必须要选择批号，批号不能为空，不能N/A
        /// </summary>
        private void CheckGoodNumber()
        {
            // Details must be non-null when this runs, because the loop has no null guard. Service
            // and combination products are exempt.
            foreach (AllotBillDetailEntity item in this.AllotBillEntity.Details)
            {
                //条件1：暂存（反审核）单据；2：系统参数或单据明细中的核算方式为 按生产日期批次；3：并且商品属性不是服务和组合
                if (ValidatorUtil.IsServicePType(item.PID) || ValidatorUtil.IsCombinationPType(item.PID))
                {
                    continue;//服务或组合跳过
                }
                // Only formal bills are checked. Unlike CheckCommonDetails, the global Costing is
                // tested directly, so a global 4 is not replaced by the row method; the row's
                // CostingMethod 3 is tested in either case.
                if (!(this.AllotBillEntity.Draft) && (UserConfigSetting.Costing == 3 || item.CostingMethod == 3))
                {
                    // A GoodsCostPrice of -1 marks a row with no batch chosen. The message numbers
                    // rows from __RowIndex + 1, so index 0 reports row 1.
                    BillHandleResultException.ThrowError(item.GoodsCostPrice == -1, string.Format("单据第 [{0}] 行，没有指定批次，请双击“生产日期”或“效期至”或“批号”输入框进行选择！", item.__RowIndex + 1));
                }
            }
        }
        #endregion

        #region 检查明细的常规取值

        /// <summary>
        /// 检查明细合理性
        /// </summary>
        private void CheckCommonDetails()
        {
            //检查数量与单价
            foreach (AllotBillDetailEntity item in this.AllotBillEntity.Details)
            {
                //数量
                BillHandleResultException.ThrowError(item.Qty <= 0m, string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", item.__RowIndex + 1));

                // A global Costing of 4 lets each row's CostingMethod decide, and any other global
                // value overrides the row. Example: global 4 with row 3 gives 3, while global 1
                // with row 3 gives 1.
                int Costing = UserConfigSetting.Costing == 4 ? item.CostingMethod : UserConfigSetting.Costing;
                //单价
                if ((Costing == 1 || (!this.AllotBillEntity.Draft && Costing == 3)) && UserConfigSetting.IfUsePAllotCostPrice != "0" && item.Price < 0m)
                {
                    // A negative price is rejected only for costing 1, or for costing 3 on a
                    // formal bill, and only when IfUsePAllotCostPrice is not "0"; a zero price
                    // passes.
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，商品单价不能为负数，请确认后重试！", item.__RowIndex + 1));
                }
                //检查大小单位数量是否相等
                if ((!UserConfigSetting.DoubleUnit || item.MUnitRate == 1) && item.MQty != item.Qty)
                {
                    // Without double units, or at a rate of 1, the two quantities must match
                    // exactly. For example, rate 1 with Qty 5 and MQty 4 fails, while rate 12 with
                    // double units on is not compared.
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行商品【{1}】基本单位数量和大单位数量不相等，请修改数量重新保存！", item.__RowIndex + 1, item.FullName));
                }
            }
        }

        #endregion

        #region 检查明细序列号商品

        /// <summary>
        /// 检查序列号商品
        /// </summary>
        private void CheckSeriaDetails()
        {
            bool IsFirstUnit = false;//是辅单位
            foreach (AllotBillDetailEntity item in this.AllotBillEntity.Details)
            {
                // The flag is true when the row's MUID equals its UID. Unlike the messages in this
                // class, __RowIndex is passed without the +1.
                IsFirstUnit = item.MUID == item.UID ? true : false;
                this.ValidatorUtil.CheckSeriaDetails(false,
                    this.AllotBillEntity.Draft, this.AllotBillEntity.BillType,
                    item.PID, item.FullName, item.Serial, item.__RowIndex, IsFirstUnit, item.Qty);
            }
        }
        #endregion

        #region 检查明细的成本价和售价

        /// <summary>
        /// 验证成本价
        /// </summary>
        private void ValidateCostPrice()
        {
            // SkipCostPrice bypasses every cost-price check below.
            if (!this.AllotBillEntity.SkipCostPrice)
            {
                // Under global Costing 4, a row qualifies only when its own method is 0 or 2, it
                // is not manually priced and PromotCost is non-zero. Under other settings, the
                // global method itself must be 0 or 2.
                if (UserConfigSetting.Costing == 4)
                {
                    List<CostPriceEntity> CostPriceListEntity = new List<CostPriceEntity>();

                    foreach (AllotBillDetailEntity item in this.AllotBillEntity.Details)
                    {
                        //成本价
                        if (!item.IsInputCostPrice && (item.CostingMethod == 0 || item.CostingMethod == 2) && UserConfigSetting.PromotCost != 0)
                        {
                            this.ValidatorUtil.AppendCostPriceToTable(CostPriceListEntity, item.KOutID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.OutCargoID, 1);
                        }
                    }
                    // Called even when no row qualified, with an empty list, whereas the branch
                    // below requires at least one detail row before calling.
                    this.ValidatorUtil.ValidateCostPrice(CostPriceListEntity, this.AllotBillEntity.BillNumberId, this.AllotBillEntity.BillType, this.AllotBillEntity.SID, this.AllotBillEntity.BillDate);
                }
                else
                {
                    //实时成本价验证成本价
                    if ((UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 2)
                        && UserConfigSetting.PromotCost != 0
                        && (this.AllotBillEntity.Details != null && this.AllotBillEntity.Details.Count > 0)
                        )
                    {
                        List<CostPriceEntity> CostPriceListEntity = new List<CostPriceEntity>();
                        foreach (AllotBillDetailEntity item in this.AllotBillEntity.Details)
                        {
                            //成本价
                            if (!item.IsInputCostPrice)
                            {
                                this.ValidatorUtil.AppendCostPriceToTable(CostPriceListEntity, item.KOutID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.OutCargoID, 1);
                            }
                        }
                        // Manually priced rows are left out of the list, but the call still runs
                        // when all rows are manual.
                        this.ValidatorUtil.ValidateCostPrice(CostPriceListEntity, this.AllotBillEntity.BillNumberId, this.AllotBillEntity.BillType, this.AllotBillEntity.SID, this.AllotBillEntity.BillDate);
                    }
                }
            }
        }

        #endregion

        #region 检查是否限制调拨单必须来自调拨申请单
        /// <summary>
        /// Runs two checks per row. When PricebillOnlyReferAllotbillCanSave is on, every row must
        /// carry a non-zero AllotBillID. Any row with a reference must still find that ID in
        /// Bill_AllotRequestBill.
        /// </summary>
        private void CheckIsUseAllotApplyBillPass()
        {
            foreach (var item in AllotBillEntity.Details)
            {
                //敏捷版暂时全部保存，高级版才做此验证
                if (UserConfigSetting.PricebillOnlyReferAllotbillCanSave)
                {
                    if (item.AllotBillID == 0)
                    {
                        BillHandleResultException.ThrowError(string.Format("只有通过引用要货申请单的同价、变价调拨单才允许过账。\n单据第{0}行的商品，不是引用调拨申请单的记录，请删除该记录后继续！", item.__RowIndex + 1));
                    }
                }

                //判断 引用的单据 是否被界面修改 或者 被删除，这里只做修改或删除判断
                if (item.AllotBillID != 0)
                {
                    // Runs one query per referencing row, inside IDbContext.Transaction; TOP 1 1
                    // returns a value only to signal that the row exists.
                    var exists = IDbContext.QueryFirstOrDefault("SELECT TOP 1 1 FROM Bill_AllotRequestBill WHERE ID=@allorid", new { allorid = item.AllotBillID },IDbContext.Transaction);
                    // Only existence is tested, so a request row whose contents changed but whose
                    // ID remains still passes.
                    if(exists== null)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品引用的调拨申请单记录已被删除或修改，请确认后重试！", item.__RowIndex + 1));
                    }
                }
                
            }
        }
        #endregion 检查是否限制调拨单必须来自调拨申请单

        #region 检查调拨数量是否等于调拨申请单数量
        /// <summary>
        /// For each row with a request reference, sums Qty over all rows that share its
        /// AllotBillID. That sum is compared with the row's VerifyQty minus ReachAllotQty. Choice 0
        /// requires equality, 1 forbids exceeding and 2 forbids falling short; any other choice
        /// checks nothing. Because the choice is one value, at most one of the three blocks runs.
        /// </summary>
        private void CheckAllotQty()
        {
            // When this switch is off, no quantity comparison happens at all.
            if (UserConfigSetting.AllotqtyCompareAllotbillQtyCanpPass)
            {
                if (UserConfigSetting.AllotqtyCompareAllotbillQtyCanPassChoice == 0)
                {
                    foreach (var item in AllotBillEntity.Details)
                    {
                        // The nested loops cost rows squared comparisons. Rows with AllotBillID 0
                        // also sum together, but the test below excludes them.
                        decimal usedd = 0;
                        foreach (var it in AllotBillEntity.Details)
                        {
                            if (it.AllotBillID == item.AllotBillID)
                            {
                                usedd += it.Qty;
                            }
                        }
                        // The subtraction is nullable, so a null in either value gives null. null
                        // != usedd is true, so under choice 0 a referencing row with a missing
                        // quantity fails.
                        decimal? Subtraction = item.VerifyQty - item.ReachAllotQty;
                        // Example: two rows with Qty 3 and 4 both reference request 5, with
                        // VerifyQty 10 and ReachAllotQty 2. The remainder is 8 and the sum is 7,
                        // so choice 0 fails, choice 1 passes and choice 2 fails.
                        if (item.AllotBillID != 0 && Subtraction != usedd)
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行商品调拨数量【不等于】未完成要货申请数量，不能保存！", item.__RowIndex + 1));
                        }
                    }
                }
                if (UserConfigSetting.AllotqtyCompareAllotbillQtyCanPassChoice == 1)
                {
                    foreach (var item in AllotBillEntity.Details)
                    {
                        decimal? Subtraction = item.VerifyQty - item.ReachAllotQty;
                        decimal used = 0;
                        foreach (var it in AllotBillEntity.Details)
                        {
                            if (it.AllotBillID == item.AllotBillID)
                            {
                                used += it.Qty;

                            }
                        }
                        // A null remainder makes > false, so under choice 1 such rows pass.
                        if (item.AllotBillID != 0 && used > Subtraction)
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行商品调拨数量【大于】未完成要货申请数量，不能保存！", item.__RowIndex + 1));
                        }
                    }
                }
                if (UserConfigSetting.AllotqtyCompareAllotbillQtyCanPassChoice == 2)
                {
                    foreach (var item in AllotBillEntity.Details)
                    {
                        decimal usedddd = 0;
                        decimal? Subtraction = item.VerifyQty - item.ReachAllotQty;
                        foreach (var it in AllotBillEntity.Details)
                        {
                            if (it.AllotBillID == item.AllotBillID)
                            {
                                usedddd += it.Qty;
                            }
                        }
                        // A null remainder makes < false, so under choice 2 such rows pass as
                        // well.
                        if (item.AllotBillID != 0 && usedddd < Subtraction)
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行商品调拨数量【小于】未完成要货申请数量，不能保存！", item.__RowIndex + 1));
                        }
                    }
                }
            }
        }
        #endregion
    }
}
