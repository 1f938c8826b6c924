/*
 * Checks an allot bill entity against UserConfigSetting before and after it is saved or posted,
 * reporting each failed rule through BillHandleResultException.ThrowError with a one-based row
 * number (__RowIndex 0 shows as row 1). The constructor keeps the DbContext and the entity and
 * builds a CommonDomainValidator on the same context, and most checks hand their work to it.
 * ProcessValidation runs the header checks, then the detail checks, then CheckBillEnd, then
 * BeforeSaveIndexValidate. PassProcessValidation and ValidateVirtualStockAfterSave are separate
 * entry points for later stages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Dbhelpers;
using TelriDor.Web.CoreModules.Core.Dbhelpers.Select;
using TelriDor.Web.CoreModules.Core.Reports.Stock.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Domain;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Entity.Dbhelper;
using TelriDor.Web.Models.KeyConstant;
using TelriDor.Web.Core.DataHelper;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Validation
{
    /// <summary>
    /// One instance validates one bill. Details must not be null, because CheckCommonDetails
    /// iterates it with foreach before any null test and would throw NullReferenceException.
    /// </summary>
    public class AllotBillDomainValidator : IAllotBillDomainValidator, IDomainValidator
    {
        #region 依赖注入
        /// <summary>
        /// Only CheckIsUseAllotApplyBillPass uses this directly; it passes the Transaction so its
        /// lookup runs inside the caller's transaction.
        /// </summary>
        protected DbContext DbContext
        {
            get;
            set;
        }
        protected AllotBillEntity AllotBillEntity
        {
            get;
            set;
        }
        protected CommonDomainValidator ValidatorUtil
        {
            get;
            set;
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContext">数据操作对象</param>
        /// <param name="allotBillEntity">调拨数据模型</param>
        public AllotBillDomainValidator(DbContext dbContext, AllotBillEntity allotBillEntity)
        {
            DbContext = dbContext;
            AllotBillEntity = allotBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        #endregion

        #region 过账调用的四个过程
        /// <summary>
        /// 显示新增调拨页面时，调用的业务数据逻辑校验方法
        /// </summary>
        public void ProcessValidation()
        {
            // Header rules (account, bill code, date) are checked before any row is examined, and
            // the pre-save header check comes last.
            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 校验调拨单单头的方法
        /// </summary>
        public void CheckBillIndex()
        {
            // The account check always runs. The bill-code checks below apply only when repeats
            // are disallowed. A draft while BillCodeCreateTime is "2" gets no code check here, and
            // PassProcessValidation covers it. A posting, or a draft with AlertBillCodeRepeat on,
            // goes to CheckBillCode when IfBillCode is off or to CheckBillCodeWithConfirm when it
            // is on. A draft with AlertBillCodeRepeat off goes to CheckBillCodeWithAuto.
            ValidatorUtil.CheckValidateAccount();
            //如果主配置没有启用单据号码允许重复过账的流程
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                //草稿与过账时检查单据号码不可重复
                if (!(AllotBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2")) 
                {
                    //配置启用了自动生成单号 并且 是草稿操作 || 过账操作 ||  且需要进行检查
                    if ((UserConfigSetting.AlertBillCodeRepeat && AllotBillEntity.Draft) || !AllotBillEntity.Draft)
                    {
                        //禁止重复
                        if (!UserConfigSetting.IfBillCode)
                        {
                            //检查单据号码重不可重复
                            ValidatorUtil.CheckBillCode(AllotBillEntity.BillType, AllotBillEntity.BillCode, AllotBillEntity.BillNumberId);
                        }
                        //允许重复但需要确认
                        else
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(AllotBillEntity.BillType, AllotBillEntity.BillCode, AllotBillEntity.BillNumberId);
                        }
                    }
                    else if (!UserConfigSetting.AlertBillCodeRepeat && AllotBillEntity.Draft)
                    {
                        //没有启用自动生成单据号码，检查用户是否输入单据号码重复
                        ValidatorUtil.CheckBillCodeWithAuto(AllotBillEntity.BillType, AllotBillEntity.BillCode, AllotBillEntity.BillNumberId);
                    }
                }
            }
            // Runs whatever the bill-code settings are, so the bill date is checked for drafts and
            // postings alike.
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(AllotBillEntity.SID, false, AllotBillEntity.BillDate, AllotBillEntity.Draft, AllotBillEntity.BillType, 0);
        }

        /// <summary>
        /// 校验调拨单明细的方法
        /// </summary>
        public void CheckBillDetails()
        {
            // Row checks run in this order: quantity, price and amount; serial numbers; request
            // references; request quantities; virtual stock; and finally batch selection.
            CheckCommonDetails();
            CheckSeriaDetails();
            CheckIsUseAllotApplyBillPass();
            CheckAllotQty();
            if (UserConfigSetting.isVirtualStock)
            {
                // Virtual stock is checked only when the bill type, written as an integer string,
                // is in the comma list VirtualStockBillType and the draft state is in
                // DraftPosting. A draft maps to "0" and a posting to "1" (Draft=false gives
                // !false=true, which Convert.ToInt32 turns into 1). Entries are compared as exact
                // strings with no trimming, rows must exist, and SkipVirtualStock must be off.
                if (UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)AllotBillEntity.BillType).ToString()) && UserConfigSetting.DraftPosting.Split(',').Contains((Convert.ToInt32(!Convert.ToBoolean(AllotBillEntity.Draft))).ToString()) && AllotBillEntity.Details != null && AllotBillEntity.Details.Count > 0 && !AllotBillEntity.SkipVirtualStock)
                {
                    var virtualEntity = new List<VirtualStockEntity>();
                    foreach (var item in AllotBillEntity.Details)
                    {
                        // One entry per row carries its out warehouse, product, batch fields, out
                        // cargo ID, quantity, units and cost price, so the whole list is checked
                        // in a single call.
                        ValidatorUtil.AppendVirtualToTable(virtualEntity, item.KOutID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.OutCargoID, item.Qty, item.UID, item.MUID, item.GoodsCostPrice, -1);
                    }
                    ValidatorUtil.CheckVirtualStock(AllotBillEntity.BillNumberId, (int)AllotBillEntity.BillType, virtualEntity);
                }
            }

            CheckGoodNumber();
        }

        /// <summary>
        /// 校验调拨单商品批次与成本的方法
        /// </summary>
        public void CheckBillEnd()
        {
        }
        #endregion

        #region 过账调用的过程
        /// <summary>
        /// 保存调拨单时调用的表单数据校验的方法
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            ValidatorUtil.BeforeSaveIndexValidate(AllotBillEntity.BillDate, AllotBillEntity.BillType, AllotBillEntity.SID, false, -999);
        }
        #endregion

        /// <summary>
        /// 显示调拨单页面过账成功后，调用的方法
        /// </summary>
        public void PassProcessValidation()
        {
            // Supplies the bill-code check that CheckBillIndex skips for drafts when
            // BillCodeCreateTime is "2". Here it runs for any draft state and always uses the
            // confirm variant, whatever IfBillCode is.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(AllotBillEntity.BillType, AllotBillEntity.BillCode, AllotBillEntity.BillNumberId);
            }
        }

        /// <summary>
        /// 保存后校验虚拟可用库存
        /// </summary>
        public void ValidateVirtualStockAfterSave()
        {
            if (UserConfigSetting.isVirtualStock)
            {
                // Same gate as in CheckBillDetails, but it ends in CheckVirtualStockAfterSave, so
                // a change to the condition has to be made in both places.
                if (UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)AllotBillEntity.BillType).ToString()) && UserConfigSetting.DraftPosting.Split(',').Contains((Convert.ToInt32(!Convert.ToBoolean(AllotBillEntity.Draft))).ToString()) && AllotBillEntity.Details != null && AllotBillEntity.Details.Count > 0 && !AllotBillEntity.SkipVirtualStock)
                {
                    var virtualEntity = new List<VirtualStockEntity>();
                    foreach (var item in AllotBillEntity.Details)
                    {
                        ValidatorUtil.AppendVirtualToTable(virtualEntity, item.KOutID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.OutCargoID, item.Qty, item.UID, item.MUID, item.GoodsCostPrice, -1);
                    }
                    ValidatorUtil.CheckVirtualStockAfterSave(AllotBillEntity.BillNumberId, (int)AllotBillEntity.BillType, virtualEntity);
                }
            }
        }

        /// <summary>
        /// 校验个别计价商品是否指定了批次
        /// </summary>
        private void CheckGoodNumber()
        {
            // Service and combination products are skipped. For other products, only a posting
            // under costing method 3, either global or the row's own, needs a batch, and a
            // GoodsCostPrice of -1 marks a row with no batch chosen.
            foreach (var item in AllotBillEntity.Details)
            {
                if (ValidatorUtil.IsServicePType(item.PID) || ValidatorUtil.IsCombinationPType(item.PID))
                {
                    continue;
                }
                if (!AllotBillEntity.Draft)
                {
                    if (UserConfigSetting.Costing == 3 || item.CostingMethod == 3)
                    {
                        BillHandleResultException.ThrowError(item.GoodsCostPrice == -1, string.Format("单据第 [{0}] 行，没有指定批次，请双击“生产日期”或“效期至”或“批号”输入框进行选择！", item.__RowIndex + 1));
                    }
                }
            }
        }

        /// <summary>
        /// 校验明细的数量、单价与金额
        /// </summary>
        private void CheckCommonDetails()
        {
            foreach (var item in AllotBillEntity.Details)
            {
                BillHandleResultException.ThrowError(item.Qty <= 0, string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", item.__RowIndex + 1));
                // A global Costing of 4 means each row uses its own CostingMethod. For example,
                // Costing 4 with a row method of 1 gives 1, while Costing 2 gives 2 for every row.
                int costing = UserConfigSetting.Costing == 4 ? item.CostingMethod : UserConfigSetting.Costing;
                // A negative price is rejected under method 1 always, and under method 3 only when
                // posting, unless IfUsePAllotCostPrice is "0".
                if (costing == 1 || (!AllotBillEntity.Draft && costing == 3))
                {
                    if (UserConfigSetting.IfUsePAllotCostPrice != "0" && item.Price < 0)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，商品单价不能为负数，请确认后重试！", item.__RowIndex + 1));
                    }
                }
                // Tolerance check in percent: Qty 10, Price 5 and Total 48 give |50/48 − 1| × 100
                // ≈ 4.17, so the row fails when BillMoneyBalance is below that. A zero Total skips
                // the check, which also keeps the decimal division from throwing
                // DivideByZeroException.
                if (item.Total != 0 && Math.Abs(item.Qty * item.Price / item.Total - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，基本单位（数量×单价）与金额相差大于{1}％，请确认后重试！", item.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }
                // Without double units, or with a big-unit rate of 1, the big-unit quantity must
                // equal the base quantity exactly.
                if (!UserConfigSetting.DoubleUnit || item.MUnitRate == 1)
                {
                    if (item.MQty != item.Qty)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行商品【{1}】基本单位数量和大单位数量不相等，请修改数量重新保存！", item.__RowIndex + 1, item.FullName));
                    }
                }
            }
        }

        /// <summary>
        /// 校验明细的序列号
        /// </summary>
        private void CheckSeriaDetails()
        {
            bool isBaseUnit = false;
            foreach (var item in AllotBillEntity.Details)
            {
                // Recomputed for each row; a row counts as base unit when its unit ID equals its
                // big-unit ID.
                isBaseUnit = item.MUID == item.UID;
                ValidatorUtil.CheckSeriaDetails(false, AllotBillEntity.Draft, AllotBillEntity.BillType, item.PID, item.FullName, item.Serial, item.__RowIndex, isBaseUnit, item.Qty, false, false, false, false);
            }
        }

        /// <summary>
        /// 校验成本库存
        /// </summary>
        private void ValidateCostPrice()
        {
            if (AllotBillEntity.SkipCostPrice)
            {
                return;
            }
            if (UserConfigSetting.Costing == 4)
            {
                var costPriceEntity = new List<CostPriceEntity>();
                foreach (var item in AllotBillEntity.Details)
                {
                    if (!item.IsInputCostPrice && (item.CostingMethod == 0 || item.CostingMethod == 2) && UserConfigSetting.PromotCost != 0)
                    {
                        ValidatorUtil.AppendCostPriceToTable(costPriceEntity, item.KOutID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.OutCargoID, 1);
                    }
                }
                ValidatorUtil.ValidateCostPrice(costPriceEntity, AllotBillEntity.BillNumberId, AllotBillEntity.BillType, AllotBillEntity.SID, AllotBillEntity.BillDate);
                return;
            }
            if ((UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 2) && UserConfigSetting.PromotCost != 0 && AllotBillEntity.Details != null && AllotBillEntity.Details.Count > 0)
            {
                var costPriceEntity = new List<CostPriceEntity>();
                foreach (var item in AllotBillEntity.Details)
                {
                    if (!item.IsInputCostPrice)
                    {
                        ValidatorUtil.AppendCostPriceToTable(costPriceEntity, item.KOutID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.OutCargoID, 1);
                    }
                }
                ValidatorUtil.ValidateCostPrice(costPriceEntity, AllotBillEntity.BillNumberId, AllotBillEntity.BillType, AllotBillEntity.SID, AllotBillEntity.BillDate);
            }
        }

        /// <summary>
        /// 校验明细引用的调拨申请单
        /// </summary>
        private void CheckIsUseAllotApplyBillPass()
        {
            foreach (var item in AllotBillEntity.Details)
            {
                // With PricebillOnlyReferAllotbillCanSave on, every row must reference a request
                // line, meaning AllotBillID is not 0.
                if (UserConfigSetting.PricebillOnlyReferAllotbillCanSave && item.AllotBillID == 0)
                {
                    BillHandleResultException.ThrowError(string.Format("只有通过引用要货申请单的同价、变价调拨单才允许过账。\n单据第{0}行的商品，不是引用调拨申请单的记录，请删除该记录后继续！", item.__RowIndex + 1));
                }
                if (item.AllotBillID != 0)
                {
                    // Runs one existence query per referencing row. A null result means the
                    // referenced request record no longer exists.
                    dynamic requestBill = DapperExtensions.QueryFirstOrDefault((IDbConnection)DbContext, "SELECT TOP 1 1 FROM Bill_AllotRequestBill WHERE ID=@allorid", new { allorid = item.AllotBillID }, DbContext.Transaction);
                    if (requestBill == null)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品引用的调拨申请单记录已被删除或修改，请确认后重试！", item.__RowIndex + 1));
                    }
                }
            }
        }

        /// <summary>
        /// 比较调拨数量与未完成要货申请数量
        /// </summary>
        private void CheckAllotQty()
        {
            // Runs only when the comparison setting is on and the choice is 0 (must equal), 1
            // (must not exceed) or 2 (must not fall short); any other choice skips the check.
            if (!UserConfigSetting.AllotqtyCompareAllotbillQtyCanpPass)
            {
                return;
            }
            int choice = UserConfigSetting.AllotqtyCompareAllotbillQtyCanPassChoice;
            if (choice != 0 && choice != 1 && choice != 2)
            {
                return;
            }
            foreach (var item in AllotBillEntity.Details)
            {
                //同一申请单可拆成多条记录
                decimal totalQty = 0;
                // Sums Qty over every row that shares this row's AllotBillID, itself included, so
                // a request split across rows is compared as one total. For example, two rows of
                // request 7 with Qty 3 and 4 give 7.
                foreach (var other in AllotBillEntity.Details)
                {
                    if (other.AllotBillID == item.AllotBillID)
                    {
                        totalQty += other.Qty;
                    }
                }
                // With VerifyQty 10 and ReachAllotQty 2 the remainder is 8, so the total of 7
                // above fails choices 0 and 2 and passes choice 1. If either value is null the
                // remainder is null. The lifted != then yields true, so choice 0 reports an error,
                // while > and < yield false, so choices 1 and 2 pass.
                decimal? surplusQty = item.VerifyQty - item.ReachAllotQty;
                // Rows without a request reference are skipped; the sum above is computed for them
                // but never used.
                if (item.AllotBillID == 0)
                {
                    continue;
                }
                if (choice == 0 && surplusQty != totalQty)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行商品调拨数量【不等于】未完成要货申请数量，不能保存！", item.__RowIndex + 1));
                }
                else if (choice == 1 && totalQty > surplusQty)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行商品调拨数量【大于】未完成要货申请数量，不能保存！", item.__RowIndex + 1));
                }
                else if (choice == 2 && totalQty < surplusQty)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行商品调拨数量【小于】未完成要货申请数量，不能保存！", item.__RowIndex + 1));
                }
            }
        }
    }
}
