/*
 * Runs the business checks for an allot price bill held in the entity given to the constructor,
 * and raises a BillHandleResultException through ThrowError at the first rule that fails.
 * ProcessValidation runs the checks in a fixed order: bill header, detail rows, bill end and the
 * shared pre-save checks. The header checks cover bill code repetition and the bill date's account
 * period. The detail checks cover quantities and amounts, serial numbers, referenced request
 * bills, quantities against outstanding requests, virtual stock and batch selection.
 * PassProcessValidation and ValidateVirtualStockAfterSave are separate entry points for after
 * posting or saving. Every check reads the same entity, and every database access goes through the
 * one IDbContext, either directly or through the CommonDomainValidator built on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Stocks.AllotPriceBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Common.Entities;


using TelriDor.Web.Models.Bill;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotPriceBill.Validation
{
    /// <summary>
    /// 商品-商品调拨单据验证器
    /// </summary>
    public class AllotPriceBillDomainValidator : IAllotPriceBillDomainValidator, IDomainValidator
    {
        /// <summary>
        /// Shared database context, used directly for the request-bill lookup and its Transaction,
        /// so lookups run inside the caller's current transaction.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        protected AllotPriceBillEntity AllotPriceBillEntity { get; set; }

        /// <summary>
        /// 常用验证方法类库
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }


        /// <summary>
        /// Both arguments are kept for the validator's lifetime, and the helper validator is built
        /// on the same context, so every check, direct or delegated, uses one connection and
        /// transaction.
        /// </summary>
        public AllotPriceBillDomainValidator(IDbContext dbContext, AllotPriceBillEntity allotPriceBillEntity)
        {
            IDbContext = dbContext;
            AllotPriceBillEntity = allotPriceBillEntity;

            ValidatorUtil = new CommonDomainValidator(dbContext);

        }

        #region 入口

        /// <summary>
        /// 单据，业务验证过帐
        /// </summary>
        /// <param name="IsCruxDataModify">核心数据修改了没有</param>
        /// <param name="IsPreSaveCheck">是否预过帐检查</param>
        public void ProcessValidation( bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //验证单据
            CheckBillIndex(IsCruxDataModify);

            //验证单据明细
            CheckBillDetails(IsCruxDataModify, false);

            //验证单据汇总， BillIndex Validation
            CheckBillEnd( true, true);

            //保存前通用的检查
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// Checks the account set, whether the bill code may repeat, and whether the bill date
        /// falls within the bill type's independent account period.
        /// </summary>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            //账套验证
            ValidatorUtil.CheckValidateAccount();

            //验证商品单据的编号，用户选择单据编号,不允许重复
            if (!UserConfigSetting.BillCodeAllowRepeat && !(AllotPriceBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
            {
                // Traced by case: a posted bill (Draft false) always enters here, a draft enters
                // only when AlertBillCodeRepeat is set, and a draft without that setting goes to
                // CheckBillCodeWithAuto below. The whole block is skipped when codes may repeat,
                // or for a draft when BillCodeCreateTime is "2", in which case
                // PassProcessValidation checks the code after posting.
                if ((UserConfigSetting.AlertBillCodeRepeat && AllotPriceBillEntity.Draft) || !AllotPriceBillEntity.Draft)
                {
                    // IfBillCode chooses between the plain code check and the confirming variant.
                    if (!UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(AllotPriceBillEntity.BillType, AllotPriceBillEntity.BillCode, AllotPriceBillEntity.BillNumberId);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(AllotPriceBillEntity.BillType, AllotPriceBillEntity.BillCode, AllotPriceBillEntity.BillNumberId);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && AllotPriceBillEntity.Draft)//商品，编号
                {
                    ValidatorUtil.CheckBillCodeWithAuto(AllotPriceBillEntity.BillType, AllotPriceBillEntity.BillCode, AllotPriceBillEntity.BillNumberId);
                }
            }

            //验证单据日期是否属于单据的独立帐套时段
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(AllotPriceBillEntity.SID, false, AllotPriceBillEntity.BillDate, AllotPriceBillEntity.Draft, AllotPriceBillEntity.BillType);
        }


        /// <summary>
        /// Runs the detail checks in order, and the first failing rule stops the rest; Details must
        /// be non-null for the loops below.
        /// </summary>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //新的明细检查
            CheckCommonDetails();
            //检查是否经销商序列号单据
            CheckSeriaDetails();

            //检查是否使用了调拨申请单
            CheckIsUseAllotApplyBillPass();

            CheckAllotQty();

            //BI:异地虚库构建
            if (!AllotPriceBillEntity.ImImport)
            {
                #region  异地虚库
                // Virtual stock is checked only when the feature is on and the bill type's integer
                // is in the comma-separated VirtualStockBillType list. The bill's state must also
                // appear in DraftPosting: a posted bill maps to "1" and a draft to "0", so
                // DraftPosting "0,1" checks both. The bill also needs at least one detail and
                // SkipVirtualStock false.
                if (UserConfigSetting.isVirtualStock && UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)AllotPriceBillEntity.BillType).ToString())
                    && UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(AllotPriceBillEntity.Draft)).ToString()) && AllotPriceBillEntity.Details!=null && AllotPriceBillEntity.Details.Count > 0 && !AllotPriceBillEntity.SkipVirtualStock)
                {
                    // One entry is appended per detail row, carrying its outbound store, goods,
                    // batch dates, item, batch number, cargo location, quantity and both units.
                    List<VirtualStockEntity> listVirtualStock = new List<VirtualStockEntity>();
                    foreach (AllotPriceBillDetailEntity item in AllotPriceBillEntity.Details)
                    {
                        ValidatorUtil.AppendVirtualToTable(listVirtualStock, item.KOutID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber,item.OutCargoID, item.Qty, item.UID, item.MUID, item.GoodsCostPrice, -1);
                    }
                    ValidatorUtil.CheckVirtualStock(AllotPriceBillEntity.BillNumberId, (int)AllotPriceBillEntity.BillType, listVirtualStock);
                }
                #endregion
            }

            //验证没有填写批次的商品，单据过账时,移动平均法
            CheckGoodNumber();
        }

        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
        }

        /// <summary>
        /// 保存之前的通用的检查
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // Delegates the shared pre-save check with the bill date, type and SID.
            ValidatorUtil.BeforeSaveIndexValidate(AllotPriceBillEntity.BillDate, AllotPriceBillEntity.BillType, AllotPriceBillEntity.SID,false,-999);
        }


        /// <summary>
        /// 单据过账后交易结束前的处理
        /// </summary>
        public void PassProcessValidation()
        {
            //是否自动编号
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                // Counterpart of the draft skip in CheckBillIndex: when codes are generated at
                // posting ("2") and may not repeat, the final code is confirmed once the bill has
                // been posted.
                ValidatorUtil.CheckBillCodeWithConfirm(AllotPriceBillEntity.BillType, AllotPriceBillEntity.BillCode, AllotPriceBillEntity.BillNumberId);
            }
        }


        /// <summary>
        /// 单据过账或暂存完交易结和后的虚库验证
        /// </summary>
        public void ValidateVirtualStockAfterSave()
        {
            #region 异地虚库
            // Same conditions and row list as the detail-stage virtual stock check, without the
            // ImImport guard, but it calls the after-save variant.
            if (UserConfigSetting.isVirtualStock && UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)AllotPriceBillEntity.BillType).ToString())
                && UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(AllotPriceBillEntity.Draft)).ToString()) && AllotPriceBillEntity.Details != null && AllotPriceBillEntity.Details.Count > 0 && !AllotPriceBillEntity.SkipVirtualStock)
            {
                List<VirtualStockEntity> listVirtualStock = new List<VirtualStockEntity>();
                foreach (AllotPriceBillDetailEntity item in AllotPriceBillEntity.Details)
                {
                    ValidatorUtil.AppendVirtualToTable(listVirtualStock, item.KOutID, item.PID,item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.OutCargoID,item.Qty, item.UID, item.MUID, item.GoodsCostPrice, -1);
                }
                ValidatorUtil.CheckVirtualStockAfterSave(AllotPriceBillEntity.BillNumberId, (int)AllotPriceBillEntity.BillType, listVirtualStock);
            }
            #endregion
        }
        #endregion

        #region 基本验证

        /// <summary>
        /// Enforces two rules per row: the quantity must be positive, and both the base-unit and
        /// large-unit extended amounts must lie within BillMoneyBalance percent of Total. Row
        /// numbers in messages are __RowIndex + 1, so they are 1-based.
        /// </summary>
        private void CheckCommonDetails()
        {
            foreach (var item in AllotPriceBillEntity.Details)
            {
                //小于零拦截
                BillHandleResultException.ThrowError(item.Qty <= 0, string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", (item.__RowIndex + 1)));

                //基本单位（数量×单价）与金额相差大于1％预警

                if ((item.Qty * item.Price * UserConfigSetting.BillMoneyBalance / 100 < Math.Abs(item.Qty * item.Price - item.Total)))
                {
                    // Example: Qty 10, Price 5, BillMoneyBalance 1 gives an allowed gap of 0.5;
                    // Total 50.6 differs by 0.6 and is rejected. A zero Price with a nonzero Total
                    // allows no gap and always fails.
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，基本单位（数量×单价）与金额相差大于{1}％，请确认后重试！", (item.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                }

                //大单位（数量×单价）与金额相差大于1％的预警
                if (item.MQty * item.MPrice * UserConfigSetting.BillMoneyBalance / 100 < Math.Abs(item.MQty * item.MPrice - item.Total))
                {
                    // The large-unit product MQty × MPrice is measured against the same Total, so
                    // both unit views must agree with one amount.
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，大单位（数量×单价）与金额相差大于{1}％，请确认后重试！", (item.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                }
            }
        }



        /// <summary>
        /// Sends each row's serial numbers to the shared serial check with the bill's draft state
        /// and type.
        /// </summary>
        private void CheckSeriaDetails()
        {
            bool isFirst = false;                                   //just for first

            foreach (var item in AllotPriceBillEntity.Details)
            {
                // isFirst is recomputed for every row as whether that row's MUID equals its UID.
                isFirst = (item.MUID == item.UID ? true : false);   //just for first
                ValidatorUtil.CheckSeriaDetails(false, AllotPriceBillEntity.Draft, AllotPriceBillEntity.BillType
                    , item.PID
                    , item.FullName
                    , item.Serial
                    , item.__RowIndex
                    , isFirst
                    , item.Qty
                    , false
                    , false
                    , false,false);
            }
        }

        //验证没有填写批次的商品，单据过账时
        //移动平均法，商品必须指定批次
        private void CheckGoodNumber()
        {
            // Only posted bills are checked; service and combination goods are skipped. Under
            // costing 3, either globally or on the row's own CostingMethod, a GoodsCostPrice of -1
            // is rejected with a message asking the user to pick a batch.
            foreach (var item in AllotPriceBillEntity.Details)
            {
                if (ValidatorUtil.IsServicePType(item.PID) || ValidatorUtil.IsCombinationPType(item.PID)) continue;

                if (!AllotPriceBillEntity.Draft)
                {
                    if (UserConfigSetting.Costing == 3 || item.CostingMethod == 3)
                    {
                        BillHandleResultException.ThrowError(item.GoodsCostPrice == -1, string.Format("单据第 [{0}] 行，没有指定批次，请双击“生产日期”或“效期至”或“批号”输入框进行选择！", (item.__RowIndex + 1)));
                    }
                }
            }
        }

        /// <summary>
        /// 验证成本价是否被修改
        /// </summary>
        private void ValidateCostPrice()
        {
            if (!AllotPriceBillEntity.SkipCostPrice)
            {
                //最新采购价法检查
                if (UserConfigSetting.Costing == 4)
                {
                    List<CostPriceEntity> listcostprice = new List<CostPriceEntity>();
                    foreach (var item in AllotPriceBillEntity.Details)
                    {
                        if (!item.IsInputCostPrice && (item.CostingMethod == 0 || item.CostingMethod == 2) && UserConfigSetting.PromotCost != 0)
                        {
                            ValidatorUtil.AppendCostPriceToTable(listcostprice, item.KOutID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.OutCargoID, 1);
                        }
                    }
                    ValidatorUtil.ValidateCostPrice(listcostprice, AllotPriceBillEntity.BillNumberId, AllotPriceBillEntity.BillType, AllotPriceBillEntity.SID, AllotPriceBillEntity.BillDate);
                }//全月平均法的验证
                else if ((UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 2) && UserConfigSetting.PromotCost != 0 && AllotPriceBillEntity.Details != null && AllotPriceBillEntity.Details.Count > 0)
                {
                    List<CostPriceEntity> listcostprice = new List<CostPriceEntity>();
                    foreach (var item in AllotPriceBillEntity.Details)
                    {
                        if (!item.IsInputCostPrice)
                        {
                            ValidatorUtil.AppendCostPriceToTable(listcostprice, item.KOutID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.OutCargoID, 1);
                        }
                    }
                    ValidatorUtil.ValidateCostPrice(listcostprice, AllotPriceBillEntity.BillNumberId, AllotPriceBillEntity.BillType, AllotPriceBillEntity.SID, AllotPriceBillEntity.BillDate);
                }
            }
        }



        /// <summary>
        ///  检查是否使用了调拨申请单
        /// </summary> 
        private void CheckIsUseAllotApplyBillPass()
        {
            // Two rules per row: when PricebillOnlyReferAllotbillCanSave is set, a row with
            // AllotBillID 0 is rejected, and any nonzero AllotBillID must still exist as a request
            // bill record.
            foreach (var item in AllotPriceBillEntity.Details)
            {
                //是否只允许引用调拨调拨申请单，仅过账通过引用调拨申请单的记录才允许保存
                if (UserConfigSetting.PricebillOnlyReferAllotbillCanSave)
                {
                    if (item.AllotBillID == 0)
                    {
                        BillHandleResultException.ThrowError(string.Format("只有通过引用要货申请单的同价、变价调拨单才允许过账。\n单据第{0}行的商品，不是引用调拨申请单的记录，请删除该记录后继续！"
                            , (item.__RowIndex + 1)));

                    }
                }

                //要货申请单明细已被删除或修改，请确认后重试
                if (item.AllotBillID != 0)
                {
                    // One query per referencing row; the query runs in the current transaction,
                    // and a null result means no matching ID was found.
                    object obj = IDbContext.QueryFirstOrDefault("SELECT TOP 1 1 FROM Bill_AllotRequestBill WHERE ID=@allorid", new { allorid = item.AllotBillID }, IDbContext.Transaction);

                    if (obj == null)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品引用的调拨申请单记录已被删除或修改，请确认后重试！"
                               , (item.__RowIndex + 1)));
                    }

                }
            }

        }

        /// <summary>
        /// When the comparison setting is on, each referencing row is compared against the quantity
        /// still outstanding on its request, VerifyQty − ReachAllotQty. Choice 0 demands equality,
        /// choice 1 forbids exceeding the outstanding quantity, choice 2 forbids falling short, and
        /// any other choice checks nothing.
        /// </summary>
        private void CheckAllotQty()
        {
            if (UserConfigSetting.AllotqtyCompareAllotbillQtyCanpPass)
            {
                if (UserConfigSetting.AllotqtyCompareAllotbillQtyCanPassChoice == 0)
                {
                    //调拨数量 等于 未完成要货申请数量
                    foreach (var item in AllotPriceBillEntity.Details)
                    {
                        // The total covers every row sharing this row's AllotBillID, so split rows
                        // are judged together. The inner loop makes the cost quadratic in the row
                        // count.
                        decimal temp = 0;
                        foreach (var itemj in AllotPriceBillEntity.Details)
                        {
                            if (itemj.AllotBillID == item.AllotBillID)
                            {
                                temp += (decimal)itemj.Qty;
                            }
                        }
                        // If the subtraction yields null, qty is null.
                        decimal? qty = item.VerifyQty - item.ReachAllotQty;
                        // Example: rows with AllotBillID 7 and Qty 3 and 4 give a total of 7. With
                        // VerifyQty 10 and ReachAllotQty 2 the outstanding quantity is 8, so
                        // choice 0 fails here. A null qty also fails here, because null != 7 is
                        // true. Rows with AllotBillID 0 are never checked.
                        if (item.AllotBillID != 0 && qty != temp)
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行商品调拨数量【不等于】未完成要货申请数量，不能保存！",
                           (item.__RowIndex + 1)));

                        }
                    }
                }
                if (UserConfigSetting.AllotqtyCompareAllotbillQtyCanPassChoice == 1)
                {
                    //调拨数量 大于 未完成要货申请数量
                    foreach (var item in AllotPriceBillEntity.Details)
                    {
                        decimal temp = 0;
                        foreach (var itemj in AllotPriceBillEntity.Details)
                        {
                            if (itemj.AllotBillID == item.AllotBillID)
                            {
                                temp += (decimal)itemj.Qty;
                            }
                        }
                        decimal? qty = item.VerifyQty - item.ReachAllotQty;
                        // With the same example, 7 > 8 is false, so choice 1 passes; a null qty is
                        // exempt through the explicit null test.
                        if (item.AllotBillID != 0 && temp > qty && qty != null)
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行商品调拨数量【大于】未完成要货申请数量，不能保存！",
                           (item.__RowIndex + 1)));

                        }
                    }
                }

                if (UserConfigSetting.AllotqtyCompareAllotbillQtyCanPassChoice == 2)
                {
                    //调拨数量 小于 未完成要货申请数量
                    foreach (var item in AllotPriceBillEntity.Details)
                    {
                        decimal temp = 0;
                        foreach (var itemj in AllotPriceBillEntity.Details)
                        {
                            if (itemj.AllotBillID == item.AllotBillID)
                            {
                                temp += (decimal)itemj.Qty;
                            }
                        }
                        decimal? qty = item.VerifyQty - item.ReachAllotQty;
                        // With the same example, 7 < 8 is true, so choice 2 rejects the row; a
                        // null qty is exempt again.
                        if (item.AllotBillID != 0 && temp < qty && qty != null)
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行商品调拨数量【小于】未完成要货申请数量，不能保存！",
                           (item.__RowIndex + 1)));

                        }
                    }
                }
            }

        }

        #endregion
    }
}
