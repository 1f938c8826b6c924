/*
 * Validates an allot apply bill before it is saved, and reports each failed rule through
 * BillHandleResultException.ThrowError. ProcessValidation runs a fixed sequence: three service
 * checks (dog info, token, account), then header checks, detail-row checks, footer checks and
 * BeforeSaveIndexValidate. All of these read the entity and db context passed to the constructor,
 * along with a CommonDomainValidator built on that same context. UserConfigSetting flags decide
 * which bill-code and quantity rules apply. PassProcessValidation is called separately, and only
 * repeats the bill-code confirmation when BillCodeCreateTime is "2".
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.AllotApplyBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Data;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotApplyBill.Validation
{
    /// <summary>
    /// 调拨申请单领域校验
    /// </summary>
    public class AllotApplyBillDomainValidator : IAllotApplyBillDomainValidator, IDomainValidator
    {
        /// <summary>
        /// DB
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 领域对象
        /// </summary>
        protected AllotApplyBillEntity AllotApplyBillEntity { get; set; }

        /// <summary>
        /// 通用校验接口
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContext">DB</param>
        /// <param name="allotApplyBillEntity">领域对象</param>
        public AllotApplyBillDomainValidator(IDbContext dbContext, AllotApplyBillEntity allotApplyBillEntity)
        {
            this.IDbContext = dbContext;
            this.AllotApplyBillEntity = allotApplyBillEntity;
            // The helper is built on the same context, so its lookups use the same connection as
            // this validator's own queries.
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 锁服务接口
        /// </summary>
        private IDogsAppService dogApp
        {
            get
            {
                // The service is resolved by an empty name on every access rather than cached, so
                // each of the three checks in ProcessValidation resolves it again.
                return IocInstance.Resolve<IDogsAppService>("");

            }
        }

        /// <summary>
        /// 保存前校验调用方法
        /// </summary>
        /// <param name="IsCruxDataModify">关键数据是否修改</param>
        /// <param name="IsPreSaveCheck">是否预保存时机校验</param>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //加密锁校验
            var masResult = dogApp.ValidateDogInfo(IDbContext);
            // Only the exact code "SUCCESS" passes. Any other code fails with the message the
            // service returned.
            BillHandleResultException.ThrowError(masResult.Code != "SUCCESS", masResult.Msg);

            //Token校验
            masResult = dogApp.ValidateToken(IDbContext);
            BillHandleResultException.ThrowError(masResult.Code != "SUCCESS", masResult.Msg);

            //账套基本信息校验
            masResult = dogApp.ValidateAccount(IDbContext, ConnectionUtils.GetFxMasterDBName);
            // The account check is given the master database name from ConnectionUtils, not the
            // current context's database.
            BillHandleResultException.ThrowError(masResult.Code != "SUCCESS", masResult.Msg);

            //表头数据校验
            CheckBillIndex(IsCruxDataModify);

            //表体数据校验
            CheckBillDetails(IsCruxDataModify, false);

            //表尾数据校验
            CheckBillEnd(true, true);

            //保存前表头数据校验
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 表头数据校验
        /// </summary>
        /// <param name="IsCruxDataModify">关键数据是否修改</param>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            //检查账套初始化配置
            ValidatorUtil.CheckValidateAccount();
            
            //检查单据编号是否重复
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                // When repeats are not allowed, the flags select one helper. If
                // AlertBillCodeRepeat is on and IfBillCode is off, CheckBillCode runs. If both are
                // on, CheckBillCodeWithConfirm runs. If AlertBillCodeRepeat is off,
                // CheckBillCodeWithAuto runs. When BillCodeAllowRepeat is on, no bill-code check
                // runs at all.
                if (UserConfigSetting.AlertBillCodeRepeat)
                {
                    if (!UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(AllotApplyBillEntity.BillType, AllotApplyBillEntity.BillCode, AllotApplyBillEntity.BillNumberId);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(AllotApplyBillEntity.BillType, AllotApplyBillEntity.BillCode, AllotApplyBillEntity.BillNumberId);
                    }

                }
                else if (!UserConfigSetting.AlertBillCodeRepeat)
                {
                    ValidatorUtil.CheckBillCodeWithAuto(AllotApplyBillEntity.BillType, AllotApplyBillEntity.BillCode, AllotApplyBillEntity.BillNumberId);
                }
            }

            //检查单据状态是否修改过
            ValidatorUtil.CheckAllotBillStateChange(AllotApplyBillEntity.BillNumberId, AllotApplyBillEntity.IsBillRefer);

        }

        /// <summary>
        /// 表体数据校验
        /// </summary>
        /// <param name="IsCruxDataModify">关键数据是否修改</param>
        /// <param name="IsPreSaveCheck">是否预保存时机校验</param>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //引用订单，已被STOP校验
            CheckOrderBillIsStop();

            //检查最低采购或销售折扣控制
            CheckBuyOrSaleMinDiscount();

            //表体通用校验
            CheckCommonDetails();

            //检查是否选择订单保存
            CheckIsUseOrderBillSave();

            //校验订单引用数量
            CheckOrderQty();

            //检查价格
            CheckPrice();

            //检查库存数量情况
            CheckStockQty();

            //order
            CheckOrder();
        }

        /// <summary>
        /// 已被STOP校验
        /// </summary>
        private void CheckOrderBillIsStop()
        {
            // Collects every row that references an order (OrderBillID > 0) with its row index, so
            // the helper can check them all in one call.
            DataTable dt = new DataTable();
            dt.Columns.Add("RowIndex");
            dt.Columns.Add("OrderID");
            foreach (var item in AllotApplyBillEntity.Details)
            {
                if (item.OrderBillID>0)
                {
                    DataRow dr = dt.NewRow();
                    dr["RowIndex"] = item.__RowIndex;
                    dr["OrderID"] = item.OrderBillID;
                    dt.Rows.Add(dr);
                }
            }

            // The helper is skipped entirely when no row references an order.
            if (dt.Rows.Count>0)
            {
                ValidatorUtil.CheckOrderBillIsStop((int)AllotApplyBillEntity.BillType, dt);

            }
        }

        /// <summary>
        /// 检查是否选择订单保存
        /// </summary>
        private void CheckIsUseOrderBillSave()
        {
            // Each row is checked on its own, and the first offending row ends the loop with its
            // error.
            foreach (var rowObj in AllotApplyBillEntity.Details)
            {

                // When the config demands a sale-order reference, a row with OrderBillID 0 or -1
                // is rejected. __RowIndex is zero-based, so row index 0 is reported as row 1.
                if (UserConfigSetting.AllotbillOnlyReferSaleorderCanSave)
                {
                    if (rowObj.OrderBillID == -1 || rowObj.OrderBillID == 0)
                    {
                        BillHandleResultException.ThrowError($"只有通过引用销售订单的调拨申请单才允许保存。\n单据第{rowObj.__RowIndex + 1}行的商品，不是引用销售订单的记录，请删除该记录后继续！");

                    }

                }

                // Any ID other than 0 and -1 is looked up here, including other negative values.
                if (rowObj.OrderBillID != 0 && rowObj.OrderBillID != -1)
                {
                    //OrderBillID订单已经被删除或修改，不能保存
                    var value = IDbContext.QueryFirstOrDefault("SELECT TOP 1 1 FROM Bill_Orderbill WHERE ID=@orderid and billtype=300", new { orderid = rowObj.OrderBillID}, IDbContext.Transaction);
                    // The lookup runs in the context's transaction and matches only orders of bill
                    // type 300. A null result means no such order exists, so the row is rejected.
                    if (value== null)
                    {
                        BillHandleResultException.ThrowError($"单据第 [{rowObj.__RowIndex + 1}] 行商品引用的订单记录已被删除或修改，请确认后重试！");
                    }
                }
            }            
        }

        /// <summary>
        /// 校验订单引用数量
        /// </summary>
        private void CheckOrderQty()
        {
            //调拨数量与未完成调拨申请数量
            //--控制调拨数量与未完成调拨申请数量
            //--0
            if (UserConfigSetting.AllotqtyCompareSaleqtyCanSave)
            {
                // Choice 0 requires an exact match, 1 forbids exceeding the remainder, and 2
                // forbids falling short. Any other choice value applies no check.
                if (UserConfigSetting.AllotqtyCompareSaleqtyCanSaveChoice == 0)
                {
                    foreach (var item in AllotApplyBillEntity.Details)
                    {
                        // The sum restarts for every row, and the inner loop revisits all rows, so
                        // the work grows with the square of the row count.
                        decimal sum = 0;

                        // Adds the VerifyQty of every row that shares this row's positive order
                        // ID, including the row itself. Rows without an order add nothing.
                        foreach (var item3 in AllotApplyBillEntity.Details)
                        {
                            if (item3.OrderBillID == item.OrderBillID && item3.OrderBillID > 0)
                            {
                                sum += item3.VerifyQty;
                            }
                        }

                        // The remainder is SaleOrderQty - AllotQty for this row. For example, two
                        // rows on order 5 with VerifyQty 3 and 4, SaleOrderQty 10 and AllotQty 2
                        // give a remainder of 8 and a sum of 7, so choice 0 fails here.
                        if (item.SaleOrderQty - item.AllotQty != sum)
                        {
                            // Rows without a positive order ID have a sum of 0, but they are never
                            // reported.
                            if (item.OrderBillID > 0)
                            {
                                BillHandleResultException.ThrowError($"单据第{item.__RowIndex + 1}行商品调拨数量【不等于】未完成调拨申请数量，不能保存！");

                            }
                        }
                    }
                }

                //-1
                if (UserConfigSetting.AllotqtyCompareSaleqtyCanSaveChoice == 1)
                {
                    foreach (var item in AllotApplyBillEntity.Details)
                    {
                        decimal sum = 0;

                        foreach (var item3 in AllotApplyBillEntity.Details)
                        {
                            if (item3.OrderBillID == item.OrderBillID && item3.OrderBillID > 0)
                            {
                                sum += item3.VerifyQty;
                            }
                        }

                        // With the same numbers, a sum of 7 does not exceed a remainder of 8, so
                        // choice 1 passes.
                        if (sum > item.SaleOrderQty - item.AllotQty)
                        {
                            if (item.OrderBillID > 0)
                            {
                                BillHandleResultException.ThrowError($"单据第{item.__RowIndex + 1}行商品调拨数量【大于】未完成调拨申请数量，不能保存！");

                            }
                        }
                    }
                }
                //-2   

                if (UserConfigSetting.AllotqtyCompareSaleqtyCanSaveChoice == 2)
                {
                    foreach (var item in AllotApplyBillEntity.Details)
                    {
                        decimal sum = 0;

                        foreach (var item3 in AllotApplyBillEntity.Details)
                        {
                            if (item3.OrderBillID == item.OrderBillID && item3.OrderBillID > 0)
                            {
                                sum += item3.VerifyQty;
                            }
                        }

                        // A sum of 7 is below a remainder of 8, so choice 2 fails.
                        if (sum < item.SaleOrderQty - item.AllotQty)
                        {
                            if (item.OrderBillID > 0)
                            {
                                BillHandleResultException.ThrowError($"单据第{item.__RowIndex + 1}行商品调拨数量【小于】未完成调拨申请数量，不能保存！");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 表尾数据校验
        /// </summary>
        /// <param name="IsCruxDataModify">关键数据是否修改</param>
        /// <param name="IsPreSaveCheck">是否预保存时机校验</param>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //超付款金额控制
            CheckOutOfPayMoney();

            //超应收额度校验
            CheckArLimit();
        }
        /// <summary>
        /// 保存前表头数据校验
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
        }

        /// <summary>
        /// 保存前流程校验
        /// </summary>
        public void PassProcessValidation()
        {
            // The setting is compared as the string "2". When it matches, confirmation runs
            // whatever the repeat flags used in CheckBillIndex say.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                ValidatorUtil.CheckBillCodeWithConfirm(AllotApplyBillEntity.BillType, AllotApplyBillEntity.BillCode, AllotApplyBillEntity.BillNumberId);
            }
        }

        #region 私有方法

        /// <summary>
        /// 超付款金额控制
        /// </summary>
        private void CheckOutOfPayMoney()
        {
        }

        /// <summary>
        /// 检查最低采购或销售折扣控制
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
        }

        /// <summary>
        /// 表体通用校验
        /// </summary>
        private void CheckCommonDetails()
        {
            // Every row goes through the sign, amount-tolerance and unit checks in order, and the
            // first failure raises the error.
            foreach (var rowObj in AllotApplyBillEntity.Details)
            {
                //保存前检查调拨数量(计划调拨数)，数量为负数时不能保存
                BillHandleResultException.ThrowError(rowObj.MQty < 0, $"单据第{rowObj.__RowIndex + 1}行的商品，计划调拨数量不能为负数，请确认后重试！");
                // A negative value in either the large-unit or the base-unit planned quantity
                // gives the same message.
                BillHandleResultException.ThrowError(rowObj.Qty < 0, $"单据第{rowObj.__RowIndex + 1}行的商品，计划调拨数量不能为负数，请确认后重试！");
                //保存前检查确认数量(出库仓库确认调拨数量)，数量为负数时不能保存
                BillHandleResultException.ThrowError(rowObj.VerifyMQty < 0, $"单据第{rowObj.__RowIndex + 1}行的商品，出库仓库确认调拨数量不能为负数，请确认后重试！");
                // Confirmed quantities follow the same rule in both units.
                BillHandleResultException.ThrowError(rowObj.VerifyQty < 0, $"单据第{rowObj.__RowIndex + 1}行的商品，出库仓库确认调拨数量不能为负数，请确认后重试！");

                // Total is nullable. A null total compares as not negative and passes this check.
                if (rowObj.Total < 0)
                {
                    BillHandleResultException.ThrowError($"单据第{rowObj.__RowIndex + 1}行的商品，存在调拨金额为负数的情况，请确认后重试！");
                }

                // A null price likewise passes this check.
                if (rowObj.Price < 0)
                {
                    BillHandleResultException.ThrowError($"单据第{rowObj.__RowIndex + 1}行的商品，存在调拨单价为负数的情况，请确认后重试！");
                }

                // The allowed gap is MQty×MPrice×BillMoneyBalance/100, with null price and total
                // read as 0. For example, MQty 10, MPrice 5 and balance 2 allow a gap of 1: a
                // total of 48.5 fails and 49.5 passes. When MQty×MPrice is 0, any nonzero total
                // fails.
                if (rowObj.MQty * (rowObj.MPrice ?? 0M) * UserConfigSetting.BillMoneyBalance / 100 < Math.Abs(rowObj.MQty * (rowObj.MPrice ?? 0M) - (rowObj.Total ?? 0M)))
                {
                    BillHandleResultException.ThrowError($"单据第{rowObj.__RowIndex + 1}行的商品，调拨单位（数量×单价）与金额相差大于{UserConfigSetting.BillMoneyBalance}％，请确认后重试！");
                }
                // The same tolerance rule is applied to the base-unit quantity and price against
                // the same total.
                if (rowObj.Qty * (rowObj.Price ?? 0M) * UserConfigSetting.BillMoneyBalance / 100 < Math.Abs(rowObj.Qty * (rowObj.Price ?? 0M) - (rowObj.Total ?? 0M)))
                {
                    BillHandleResultException.ThrowError($"单据第{rowObj.__RowIndex + 1}行的商品，基本单位（数量×单价）与金额相差大于{UserConfigSetting.BillMoneyBalance}％，请确认后重试！");
                }

                // When double units are off, or the unit rate is 1, the large-unit and base-unit
                // quantities must be equal.
                if ((UserConfigSetting.DoubleUnit == false || rowObj.MUnitRate == 1) && rowObj.MQty != rowObj.Qty)
                {
                    BillHandleResultException.ThrowError($"单据第{rowObj.__RowIndex + 1}行商品【{rowObj.FullName}】基本单位数量和大单位数量不相等，请修改数量重新保存！");
                }
            }
        }

        /// <summary>
        /// 检查价格 
        /// </summary>
        private void CheckPrice()
        {
        }

        /// <summary>
        /// 检查库存数量情况
        /// </summary>
        private void CheckStockQty()
        {
        }

        private void CheckOrder()
        {

        }

        /// <summary>
        /// 超应收额度校验
        /// </summary>
        private void CheckArLimit()
        {
        }
        #endregion
    }
}
