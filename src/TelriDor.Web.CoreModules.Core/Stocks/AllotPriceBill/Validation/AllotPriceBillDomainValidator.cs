/*
 * Checks an allot-price bill entity against user configuration and the database before it is saved
 * or posted, raising row-numbered messages through BillHandleResultException. ProcessValidation
 * runs the header, detail and pre-save checks in turn. Most rules are delegated to
 * CommonDomainValidator, built on the same DbContext. PassProcessValidation and
 * ValidateVirtualStockAfterSave are separate entry points that callers invoke at posting and after
 * saving. All checks read the single bill entity passed to the constructor, so one validator
 * instance serves one bill.
 */
using System;
using System.Linq;
using System.Collections.Generic;
 
using TelriDor.DbConnection;

using TelriDor.Web.BillPublicService;
using TelriDor.Web.CoreModules.Core.Stocks.AllotPriceBill.Domain;
using TelriDor.Web.CoreModules.Core.Promotions.Base.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Promotions.Date;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotPriceBill.Validation
{
    public class AllotPriceBillDomainValidator : IAllotPriceBillDomainValidator
    {
        protected DbContext DbContext { get; set; } //数据库连接

        protected AllotPriceBillEntity AllotPriceBillEntity { get; set; } //调价单实体

        protected CommonDomainValidator ValidatorUtil { get; set; } //验证辅助类

        //构造函数
        public AllotPriceBillDomainValidator(DbContext dbContext, AllotPriceBillEntity allotPriceBillEntity)
        {
            DbContext = dbContext;
            AllotPriceBillEntity = allotPriceBillEntity;
            // The helper receives the same DbContext as this validator, so its lookups run against
            // the connection this class uses for its own query.
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        #region IValidator 成员

        /// <summary>
        /// 进行前置业务规则验证,主单单头验证，表体验证，单据启用标志验证
        /// </summary>
        public void ProcessValidation()
        {
            // Header checks run first, then detail rows, then the pre-save reconciliation check;
            // the detail checks assume Details is non-null because several of them enumerate it
            // without a test.
            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();
            BeforeSaveIndexValidate();

        }

        /// <summary>
        /// 验证主单单头
        /// </summary>
        public void CheckBillIndex()
        {
            ValidatorUtil.CheckValidateAccount();
            // Bill-code uniqueness is only checked when repeated codes are disallowed; the bill
            // date check below runs either way.
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                // A draft whose code is created at posting time (BillCodeCreateTime "2") gets no
                // code check here; PassProcessValidation checks the code with confirmation when
                // the bill is posted.
                if (AllotPriceBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2")
                {
                }
                else if ((UserConfigSetting.AlertBillCodeRepeat && AllotPriceBillEntity.Draft) || !AllotPriceBillEntity.Draft)
                {
                    // This branch covers every posted bill and any draft with AlertBillCodeRepeat
                    // set; IfBillCode chooses between the plain check and the check that asks for
                    // confirmation.
                    if (!UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(AllotPriceBillEntity.BillType, AllotPriceBillEntity.BillCode, AllotPriceBillEntity.BillNumberId);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(AllotPriceBillEntity.BillType, AllotPriceBillEntity.BillCode, AllotPriceBillEntity.BillNumberId);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && AllotPriceBillEntity.Draft)
                {
                    // The only case left is a draft with the repeat alert off, which goes to the
                    // auto variant of the code check.
                    ValidatorUtil.CheckBillCodeWithAuto(AllotPriceBillEntity.BillType, AllotPriceBillEntity.BillCode, AllotPriceBillEntity.BillNumberId);
                }
            }
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(AllotPriceBillEntity.SID, false, AllotPriceBillEntity.BillDate, AllotPriceBillEntity.Draft, AllotPriceBillEntity.BillType);
        }

        /// <summary>
        /// 验证主单单身
        /// </summary>
        public void CheckBillDetails()
        {
            #region 检查商品明细的基本明细

            this.CheckCommonDetails();

            #endregion 检查商品明细的基本明细

            #region 序列号检查

            this.CheckSeriaDetails();

            #endregion 序列号检查

            // 检查调拨申请单是否通过
            CheckIsUseAllotApplyBillPass();

            // 调拨数量
            CheckAllotQty();
            #region 虚拟库存检查
            // The virtual stock check needs every gate to hold: virtual stock is on, the bill type
            // number is in the comma list VirtualStockBillType, the draft state is in
            // DraftPosting, there are rows, and SkipVirtualStock is false.
            if (UserConfigSetting.isVirtualStock)
            {
                // DraftPosting is matched as "1" for a posted bill and "0" for a draft, because
                // !Draft is converted to 1 or 0; for example, with DraftPosting "1" only posting
                // is checked.
                if (UserConfigSetting.VirtualStockBillType.Split(new char[]
                {
                    ','
                }).Contains(((int)AllotPriceBillEntity.BillType).ToString()) && UserConfigSetting.DraftPosting.Split(new char[]
                {
                    ','
                }).Contains(Convert.ToInt32(!Convert.ToBoolean(AllotPriceBillEntity.Draft)).ToString()) && AllotPriceBillEntity.Details != null && AllotPriceBillEntity.Details.Count > 0 && !AllotPriceBillEntity.SkipVirtualStock)
                {
                    // Each row is appended with its warehouse, batch, cargo, quantity, unit pair
                    // and cost price, and the whole list is then checked in one call against this
                    // bill number and type.
                    List<VirtualStockEntity> list = new List<VirtualStockEntity>();
                    foreach (AllotPriceBillDetailEntity current in AllotPriceBillEntity.Details)
                    {
                        ValidatorUtil.AppendVirtualToTable(list, current.KOutID, current.PID, current.ProduceDate, current.ValidDate, current.ItemID, current.GoodsNumber, current.OutCargoID, current.Qty, current.UID, current.MUID, current.GoodsCostPrice);
                    }
                    ValidatorUtil.CheckVirtualStock(AllotPriceBillEntity.BillNumberId, (int)AllotPriceBillEntity.BillType, list);
                }
            }
            #endregion 虚拟库存检查
            #region 指定经营方式
            // The batch-selection check runs last among the detail checks, after quantities and
            // virtual stock.
            this.CheckGoodNumber();
            #endregion
        }
        // 检查商品明细的基本明细
        private void CheckCommonDetails()
        {
            foreach (var entity in AllotPriceBillEntity.Details)
            {
                // __RowIndex is zero-based, so one is added to give the row number shown to the
                // user.
                BillHandleResultException.ThrowError(entity.Qty <= 0, string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", entity.__RowIndex + 1));
                // Rows with a zero total skip the ratio check, which also keeps Total out of the
                // divisor when it is zero.
                if (entity.Total != 0)
                {
                    // Deviation is |Qty × Price ÷ Total − 1| × 100 as a percent; e.g. Qty 10,
                    // Price 2, Total 19 gives 20 ÷ 19 ≈ 1.0526, about 5.26, which fails when
                    // BillMoneyBalance is 5.
                    if (Math.Abs(((entity.Qty * entity.Price) / entity.Total) - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，基本单位（数量×单价）与金额相差大于{1}％，请确认后重试！", entity.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                    }
                }
            }
        }

        // 序列号检查
        private void CheckSeriaDetails()
        {
            bool isBasic = false;
            foreach (var entity in AllotPriceBillEntity.Details)
            {
                // A row counts as basic when its MUID equals its UID; that flag goes to the
                // serial-number check along with the row's quantity.
                isBasic = entity.MUID == entity.UID ? true : false;
                // Draft state and bill type are passed so the helper can apply draft or posting
                // rules per row; the four trailing false flags are fixed for this bill type.
                ValidatorUtil.CheckSeriaDetails(false, AllotPriceBillEntity.Draft, AllotPriceBillEntity.BillType, entity.PID, entity.FullName, entity.Serial, entity.__RowIndex, isBasic, entity.Qty, false, false, false, false);
            }
        }
        /// <summary>
        /// 验证是否指定经营方式     
        /// </summary> 
        private void CheckGoodNumber()
        {
            foreach (var entity in AllotPriceBillEntity.Details)
            {
                // A service or combination product skips only the current row. Rows after it are
                // still checked for batch selection.
                if (ValidatorUtil.IsServicePType(entity.PID))
                {
                    continue;
                }
                if (ValidatorUtil.IsCombinationPType(entity.PID))
                {
                    continue;
                }
                // The batch requirement applies only when posting, not to drafts.
                if (!AllotPriceBillEntity.Draft)
                {
                    // The rule applies if either the global Costing setting or the row's own
                    // CostingMethod is 3.
                    if (UserConfigSetting.Costing == 3 || entity.CostingMethod == 3)
                    {
                        // A GoodsCostPrice of -1 marks a row with no batch chosen, and that row is
                        // rejected with a hint on how to pick one.
                        BillHandleResultException.ThrowError(entity.GoodsCostPrice == -1, string.Format("单据第 [{0}] 行，没有指定批次，请双击“生产日期”或“效期至”或“批号”输入框进行选择！", entity.__RowIndex + 1));
                    }
                }
            }
        }

        /// <summary> 
        /// 重要→ 价格检查
        /// </summary>
        private void ValidateCostPrice()
        {
            if (!AllotPriceBillEntity.SkipCostPrice)
            {
                if (UserConfigSetting.Costing == 4)
                {
                    List<CostPriceEntity> list = new List<CostPriceEntity>();
                    foreach (var entity in AllotPriceBillEntity.Details)
                    {
                        if (entity.IsInputCostPrice) continue;
                        if (entity.CostingMethod == 0 || entity.CostingMethod == 2)
                        {
                            if (UserConfigSetting.PromotCost != 0)
                            {
                                ValidatorUtil.AppendCostPriceToTable(list, entity.KOutID, entity.PID, entity.ProduceDate, entity.ValidDate, entity.ItemID, entity.GoodsNumber, entity.OutCargoID, 1);
                            }
                        }
                    }
                    ValidatorUtil.ValidateCostPrice(list, AllotPriceBillEntity.BillNumberId, AllotPriceBillEntity.BillType, AllotPriceBillEntity.SID, AllotPriceBillEntity.BillDate);
                }
                else if (UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 2)
                {
                    if (UserConfigSetting.PromotCost != 0 && this.AllotPriceBillEntity.Details != null && this.AllotPriceBillEntity.Details.Count > 0)
                    {
                        List<CostPriceEntity> list = new List<CostPriceEntity>();
                        foreach (var current in AllotPriceBillEntity.Details)
                        {
                            if (!current.IsInputCostPrice)
                            {
                                ValidatorUtil.AppendCostPriceToTable(list, current.KOutID, current.PID, current.ProduceDate, current.ValidDate, current.ItemID, current.GoodsNumber, current.OutCargoID, 1);
                            }
                        }
                        ValidatorUtil.ValidateCostPrice(list, AllotPriceBillEntity.BillNumberId, AllotPriceBillEntity.BillType, AllotPriceBillEntity.SID, AllotPriceBillEntity.BillDate);
                    }
                }
            }
        }

        /// <summary>
        /// 检查调拨申请单是否通过审核
        /// </summary> 
        private void CheckIsUseAllotApplyBillPass()
        {
            foreach (AllotPriceBillDetailEntity entity in this.AllotPriceBillEntity.Details)
            {
                // When the setting requires referenced request bills, any row with AllotBillID 0
                // is rejected, naming that row.
                if (UserConfigSetting.PricebillOnlyReferAllotbillCanSave && entity.AllotBillID == 0)
                {
                    BillHandleResultException.ThrowError(string.Format("只有通过引用要货申请单的同价、变价调拨单才允许过账。\n单据第{0}行的商品，不是引用调拨申请单的记录，请删除该记录后继续！", entity.__RowIndex + 1));
                }
                if (entity.AllotBillID != 0)
                {
                    // The lookup passes DbContext.Transaction so it runs inside the current
                    // transaction; a missing ID gives null and the row is reported as deleted or
                    // changed.
                    var result = DbContext.QueryFirstOrDefault(@"SELECT TOP 1 1 FROM Bill_AllotRequestBill WHERE ID=@allorid", new { allorid = entity.AllotBillID }, DbContext.Transaction);
                    if (result == null)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品引用的调拨申请单记录已被删除或修改，请确认后重试！", entity.__RowIndex + 1));
                    }
                }
            }
        }

        /// <summary>
        /// Compares allotted quantity with the unfinished requested quantity per referenced request
        /// bill; AllotqtyCompareAllotbillQtyCanPassChoice 0, 1 and 2 reject mismatch, excess and
        /// shortfall. Other values check nothing.
        /// </summary>
        private void CheckAllotQty()
        {
            if (UserConfigSetting.AllotqtyCompareAllotbillQtyCanpPass)
            {
                //等于
                if (UserConfigSetting.AllotqtyCompareAllotbillQtyCanPassChoice == 0)
                {
                    foreach (var entity in AllotPriceBillEntity.Details)
                    {
                        // The sum covers every row on the bill with the same AllotBillID, so split
                        // rows are judged together; e.g. rows of Qty 3 and 2 on request 5 give 5.
                        decimal sameAllotBillSumQty = 0; //同一调拨单的调拨数量之和
                        foreach (var detail_entity in AllotPriceBillEntity.Details)
                        {
                            if (detail_entity.AllotBillID == entity.AllotBillID)
                            {
                                sameAllotBillSumQty += detail_entity.Qty;
                            }
                        }

                        // The remainder is VerifyQty minus ReachAllotQty from the current row;
                        // e.g. 10 − 4 = 6, so a group sum of 5 fails in modes 0 and 2 and passes
                        // in mode 1.
                        decimal? intAllotBillRest = entity.VerifyQty - entity.ReachAllotQty;
                        if (entity.AllotBillID != 0)
                        {
                            // If the remainder is null, this equality is false and the row is
                            // rejected, while the > and < comparisons in the other modes are false
                            // and let it pass.
                            if (!(intAllotBillRest == sameAllotBillSumQty))
                            {
                                BillHandleResultException.ThrowError(string.Format("单据第{0}行商品调拨数量【不等于】未完成要货申请数量，不能保存！", entity.__RowIndex + 1));
                            }
                        }
                    }
                }

                //大于
                if (UserConfigSetting.AllotqtyCompareAllotbillQtyCanPassChoice == 1)
                {
                    foreach (var entity in AllotPriceBillEntity.Details)
                    {
                        decimal sameAllotBillSumQty = 0; //同一调拨单的调拨数量之和
                        foreach (var detail_entity in AllotPriceBillEntity.Details)
                        {
                            if (detail_entity.AllotBillID == entity.AllotBillID)
                            {
                                sameAllotBillSumQty += detail_entity.Qty;
                            }
                        }

                        decimal? intAllotBillRest = entity.VerifyQty - entity.ReachAllotQty;
                        if (entity.AllotBillID != 0)
                        {
                            // Mode 1 rejects only when the group total exceeds what is left to
                            // fulfil; equal or smaller totals pass.
                            if (sameAllotBillSumQty > intAllotBillRest)
                            {
                                BillHandleResultException.ThrowError(string.Format("单据第{0}行商品调拨数量【大于】未完成要货申请数量，不能保存！", entity.__RowIndex + 1));
                            }
                        }
                    }
                }

                //小于
                if (UserConfigSetting.AllotqtyCompareAllotbillQtyCanPassChoice == 2)
                {
                    foreach (var entity in AllotPriceBillEntity.Details)
                    {
                        decimal sameAllotBillSumQty = 0; //同一调拨单的调拨数量之和
                        foreach (var detail_entity in AllotPriceBillEntity.Details)
                        {
                            if (detail_entity.AllotBillID == entity.AllotBillID)
                            {
                                sameAllotBillSumQty += detail_entity.Qty;
                            }
                        }

                        decimal? intAllotBillRest = entity.VerifyQty - entity.ReachAllotQty;
                        if (entity.AllotBillID != 0)
                        {
                            // Mode 2 rejects only when the group total falls short of what is
                            // left; equal or larger totals pass.
                            if (sameAllotBillSumQty < intAllotBillRest)
                            {
                                BillHandleResultException.ThrowError(string.Format("单据第{0}行商品调拨数量【小于】未完成要货申请数量，不能保存！", entity.__RowIndex + 1));
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// 检查单据启用标志
        /// </summary>
        public void CheckBillEnd()
        {

        }

        /// <summary>
        /// 保证对账所需信息
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // Uses bill date, bill type and the SID to make sure reconciliation data can be
            // recorded before the header is saved.
            ValidatorUtil.BeforeSaveIndexValidate(AllotPriceBillEntity.BillDate, AllotPriceBillEntity.BillType, AllotPriceBillEntity.SID);
        }

        #endregion

        #region 扩展方法 专用于过账时
        /// <summary>
        /// Posting-time check that pairs with the skipped draft branch in CheckBillIndex: codes
        /// created at posting are checked with confirmation here when repeats are not allowed.
        /// </summary>
        public void PassProcessValidation()
        {
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(AllotPriceBillEntity.BillType, AllotPriceBillEntity.BillCode, AllotPriceBillEntity.BillNumberId);
            }
        }

        /// <summary>
        /// 存储数量是否小于0验证
        /// </summary>
        public void ValidateVirtualStockAfterSave()
        {
            // Uses the same gating and row list as the virtual stock check in CheckBillDetails, so
            // a change to either condition should be made in both.
            if (UserConfigSetting.isVirtualStock)
            {
                if (UserConfigSetting.VirtualStockBillType.Split(new char[]
                    {
                        ','
                    }).Contains(((int)AllotPriceBillEntity.BillType).ToString()) && UserConfigSetting.DraftPosting.Split(new char[]
                    {
                        ','
                    }).Contains(Convert.ToInt32(!Convert.ToBoolean(AllotPriceBillEntity.Draft)).ToString()) && AllotPriceBillEntity.Details != null && AllotPriceBillEntity.Details.Count > 0 && !AllotPriceBillEntity.SkipVirtualStock)
                {
                    List<VirtualStockEntity> list = new List<VirtualStockEntity>();
                    foreach (AllotPriceBillDetailEntity current in AllotPriceBillEntity.Details)
                    {
                        ValidatorUtil.AppendVirtualToTable(list, current.KOutID, current.PID, current.ProduceDate, current.ValidDate, current.ItemID, current.GoodsNumber, current.OutCargoID, current.Qty, current.UID, current.MUID, current.GoodsCostPrice);
                    }
                    // The after-save variant is given the same bill number, type and row list.
                    ValidatorUtil.CheckVirtualStockAfterSave(AllotPriceBillEntity.BillNumberId, (int)AllotPriceBillEntity.BillType, list);
                }
            }
        }
        #endregion 扩展方法 专用于过账时
    }
}
