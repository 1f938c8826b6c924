/*
 * Validates an allot apply bill before it is saved, raising BillHandleResultException with a
 * user-facing message at the first rule that fails. ProcessValidation first runs three checks
 * through the dogs app service, then the header checks, the per-row detail checks and the
 * end-of-bill checks, in that order. The bill entity and DbContext are given once in the
 * constructor and shared by every check, and the same DbContext is handed to
 * CommonDomainValidator. Most rules are switched or shaped by UserConfigSetting flags, which are
 * read each time a check runs.
 */
using System;
using System.Data;

using AutoMapper;

using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Money.Domain;
using TelriDor.Web.CoreModules.Core.Sales.OrderBill.Domain;
using TelriDor.Web.CoreModules.Core.Sales.OutboundBill.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.AllotApplyBill.Domain;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotApplyBill.Validation
{
    public class AllotApplyBillDomainValidator : IAllotApplyBillDomainValidator
    {
        protected DbContext DbContext { get; set; }
        protected AllotApplyBillEntity AllotApplyBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// The bill entity is kept for the whole validation run, and CommonDomainValidator is built
        /// from the same DbContext, so its lookups and this class's own query use one context.
        /// </summary>
        public AllotApplyBillDomainValidator(DbContext dbContext ,AllotApplyBillEntity allotApplyBillEntity)
        {
            DbContext = dbContext;
            AllotApplyBillEntity = allotApplyBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// Resolved from IocInstance on every access rather than stored, so each of the three calls
        /// in ProcessValidation does its own lookup.
        /// </summary>
        private IDogsAppService dogApp
        {
            get { return IocInstance.Resolve<IDogsAppService>(""); }

        }

        public void ProcessValidation()
        {

            // Any result whose Code is not exactly "SUCCESS" goes to ThrowError with the service's
            // Msg as the error text, so none of the later checks run.
            ResultInfo result1 = dogApp.ValidateDogInfo(DbContext);
            BillHandleResultException.ThrowError(result1.Code != "SUCCESS", result1.Msg);

            ResultInfo result2 = dogApp.ValidateToken(DbContext);
            BillHandleResultException.ThrowError(result2.Code != "SUCCESS", result2.Msg);


            // The account check also receives the master database name from ConnectionUtils.
            ResultInfo result3 = dogApp.ValidateAccount(DbContext, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(result3.Code != "SUCCESS", result3.Msg);


            // Header rules run before detail rules, so a bill-code problem is reported before any
            // row problem.
            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();
            //加入保存之前的验证。
            BeforeSaveIndexValidate();
        }

        public void CheckBillIndex()
        {
            ValidatorUtil.CheckValidateAccount();

            // Bill-code uniqueness is checked only when repeats are disallowed. With alerts on,
            // the plain check runs when IfBillCode is off and the confirm variant when it is on.
            // With alerts off, the auto variant runs. All three receive BillType, BillCode and
            // BillNumberId.
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                //单据号允许自动生成,则弹窗直接自动生成,无需调用该Api。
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

          // Runs whatever the bill-code settings are, using BillNumberId and IsBillRefer.
          ValidatorUtil.CheckAllotBillStateChange(AllotApplyBillEntity.BillNumberId, AllotApplyBillEntity.IsBillRefer);
        }

        /// <summary>
        /// Row messages show __RowIndex + 1, so a row at index 0 is reported as row 1.
        /// </summary>
        public void CheckBillDetails()
        {
            //需检查的数据
            CheckOrderBillIsStop();
            CheckBuyOrSaleMinDiscount();
            CheckCommonDetails();
            CheckIsUseOrderBillSave();
            CheckOrderQty();
            CheckPrice();
            CheckStockQty();
            CheckOrder();

        }

        /// <summary>
        /// Collects each row that references an order (OrderBillID &gt; 0) into a RowIndex/OrderID
        /// table. The table is sent with the bill type, cast to int, to CheckOrderBillIsStop. Rows
        /// with 0 or negative ids are left out, and when no row qualifies the common check is
        /// skipped.
        /// </summary>
        private void CheckOrderBillIsStop()
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("RowIndex");
            dataTable.Columns.Add("OrderID");
            foreach (var detail in AllotApplyBillEntity.Details)
            {
                if (detail.OrderBillID > 0)
                {
                    var row = dataTable.NewRow();
                    row["RowIndex"] = detail.__RowIndex;
                    row["OrderID"] = detail.OrderBillID;
                    dataTable.Rows.Add(row);
                }
            }

            //明细中存在引用订单的记录的话，则检查订单状态
            if (dataTable.Rows.Count > 0)
            {
                ValidatorUtil.CheckOrderBillIsStop((int)this.AllotApplyBillEntity.BillType, dataTable);
            }
        }

        /// <summary>
        /// 调拨申请单仅允许引用销售订单保存
        /// </summary>
        private void CheckIsUseOrderBillSave()
        {
            // Each row faces two rules. A config flag can forbid rows without a referenced order,
            // and any row whose order id is neither 0 nor -1 must still match a Bill_Orderbill
            // record.
            foreach (var detail in AllotApplyBillEntity.Details)
            {
                if (UserConfigSetting.AllotbillOnlyReferSaleorderCanSave)
                {
                    // Here both 0 and -1 mean the row references no order.
                    if (detail.OrderBillID == -1 || detail.OrderBillID == 0)
                    {
                        BillHandleResultException.ThrowError($"只有通过引用销售订单的调拨申请单才允许保存。\n单据第{detail.__RowIndex + 1}行的商品，不是引用销售订单的记录，请删除该记录后继续！");
                    }
                }

                //校验引用的订单记录是否已被删除或修改
                if (detail.OrderBillID != 0 && detail.OrderBillID != -1)
                {
                    // Looks up the id with billtype 300 inside the DbContext's current
                    // transaction. A null result means no matching record exists, and the row is
                    // rejected.
                    var orderbill = DbContext.QueryFirstOrDefault<dynamic>(@"SELECT TOP 1 1 FROM Bill_Orderbill WHERE ID=@orderid and billtype=300", new
                    {
                        orderid = detail.OrderBillID
                    }, DbContext.Transaction);
                    if (orderbill == null)
                    {
                        BillHandleResultException.ThrowError($"单据第 [{detail.__RowIndex + 1}] 行商品引用的订单记录已被删除或修改，请确认后重试！");
                    }
                }
            }
        }

        /// <summary>
        /// For each row with OrderBillID &gt; 0, compares the sum of VerifyQty over all rows on the
        /// same order with that row's remaining quantity, SaleOrderQty - AllotQty. Choice 0 demands
        /// equality, 1 rejects a larger sum and 2 a smaller one; any other value checks nothing.
        /// Example: two rows on order 5 with VerifyQty 3 and 4 sum to 7. With SaleOrderQty 10 and
        /// AllotQty 2 the remainder is 8, so choices 0 and 2 fail and choice 1 passes.
        /// </summary>
        private void CheckOrderQty()
        {
            //比较调拨数量与销售订单数量
            if (UserConfigSetting.AllotqtyCompareSaleqtyCanSave)
            {
                if (UserConfigSetting.AllotqtyCompareSaleqtyCanSaveChoice == 0)
                {
                    foreach (var detail in AllotApplyBillEntity.Details)
                    {
                        decimal InputQty = 0;
                        // The inner loop rescans every row, so rows sharing an order are summed
                        // together. The OrderBillID > 0 guard keeps rows with 0 or -1 from being
                        // grouped.
                        foreach (var detail2 in AllotApplyBillEntity.Details)
                        {
                            if (detail2.OrderBillID == detail.OrderBillID && detail2.OrderBillID > 0)
                            {
                                InputQty = InputQty + detail2.VerifyQty;
                            }
                        }
                        //如果录入数量与销售订单数量适量不等，则返回录入数量不等于销售订单数量
                        if ((detail.SaleOrderQty - detail.AllotQty) != InputQty && detail.OrderBillID > 0)
                        {
                            BillHandleResultException.ThrowError($@"单据第{detail.__RowIndex + 1}行商品调拨数量【不等于】未完成调拨申请数量，不能保存！");
                        }
                    }
                }
                // These choice blocks are separate ifs, but a given choice value matches at most
                // one of them.
                if (UserConfigSetting.AllotqtyCompareSaleqtyCanSaveChoice == 1)
                {
                    foreach (var detail in AllotApplyBillEntity.Details)
                    {
                        decimal InputQty = 0;
                        foreach (var detail2 in AllotApplyBillEntity.Details)
                        {
                            if (detail2.OrderBillID == detail.OrderBillID && detail2.OrderBillID > 0)
                            {
                                InputQty = InputQty + detail2.VerifyQty;
                            }
                        }
                        //如果录入数量大于销售订单数量，则返回录入数量大于销售订单数量
                        if (InputQty > (detail.SaleOrderQty - detail.AllotQty) && detail.OrderBillID > 0)
                        {
                            BillHandleResultException.ThrowError($@"单据第{detail.__RowIndex + 1}行商品调拨数量【大于】未完成调拨申请数量，不能保存！");
                        }
                    }
                }
                if (UserConfigSetting.AllotqtyCompareSaleqtyCanSaveChoice == 2)
                {
                    foreach (var detail in AllotApplyBillEntity.Details)
                    {
                        decimal InputQty = 0;
                        foreach (var detail2 in AllotApplyBillEntity.Details)
                        {
                            if (detail2.OrderBillID == detail.OrderBillID && detail2.OrderBillID > 0)
                            {
                                InputQty += detail2.VerifyQty;
                            }
                        }
                        //如果录入数量小于销售订单数量，则返回录入数量小于销售订单数量
                        if (InputQty < (detail.SaleOrderQty - detail.AllotQty) && detail.OrderBillID > 0)
                        {
                            BillHandleResultException.ThrowError($@"单据第{detail.__RowIndex + 1}行商品调拨数量【小于】未完成调拨申请数量，不能保存！");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs last in ProcessValidation, after all detail checks.
        /// </summary>
        public void CheckBillEnd()
        {
            CheckOutOfPayMoney();
            CheckArLimit();
        }
        public void BeforeSaveIndexValidate()
        {
        }

        /// <summary>
        /// ProcessValidation does not call this entry point. When BillCodeCreateTime is "2", it
        /// runs the confirm variant of the bill-code check.
        /// </summary>
        public void PassProcessValidation()
        {
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                ValidatorUtil.CheckBillCodeWithConfirm(AllotApplyBillEntity.BillType, AllotApplyBillEntity.BillCode, AllotApplyBillEntity.BillNumberId);
            }
        }

        private void CheckOutOfPayMoney()
        { }

        private void CheckBuyOrSaleMinDiscount()
        {

        }

        private void CheckCommonDetails()
        {
            foreach (var detail in AllotApplyBillEntity.Details)
            {
                // Each field is checked on its own, so only the first negative field of the first
                // failing row is reported.
                BillHandleResultException.ThrowError(detail.MQty < 0, $"单据第{detail.__RowIndex + 1}行的商品，计划调拨数量不能为负数，请确认后重试！");
                BillHandleResultException.ThrowError(detail.Qty < 0, $"单据第{detail.__RowIndex + 1}行的商品，计划调拨数量不能为负数，请确认后重试！");
                BillHandleResultException.ThrowError(detail.VerifyMQty < 0, $"单据第{detail.__RowIndex + 1}行的商品，出库仓库确认调拨数量不能为负数，请确认后重试！");
                BillHandleResultException.ThrowError(detail.VerifyQty < 0, $"单据第{detail.__RowIndex + 1}行的商品，出库仓库确认调拨数量不能为负数，请确认后重试！");
                BillHandleResultException.ThrowError(detail.Total < 0, $"单据第{detail.__RowIndex + 1}行的商品，存在调拨金额为负数的情况，请确认后重试！");
                BillHandleResultException.ThrowError(detail.Price < 0, $"单据第{detail.__RowIndex + 1}行的商品，存在调拨单价为负数的情况，请确认后重试！");

                // The money tolerance is skipped when Total is null or 0, which also keeps the
                // division below from dividing by zero.
                if (detail.Total != null && detail.Total != 0)
                {
                    var num1 = detail.MQty;
                    var num2 = detail.MPrice;
                    var num3 = num1 * num2;

                    // The ratio of quantity × price to Total becomes a percent deviation. Example:
                    // MQty 10, MPrice 2 and Total 21 give 20/21 ≈ 0.952, a deviation of about
                    // 4.76. That passes when BillMoneyBalance is 5 and fails when it is 3. A null
                    // ratio counts as 0, a deviation of 100.
                    var num4 = (decimal?)num3 / detail.Total;

                    if (Math.Abs((num4 ?? 0) - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                    {
                        BillHandleResultException.ThrowError($"单据第{detail.__RowIndex + 1}行的商品，（数量×单价）与金额相差大于{ UserConfigSetting.BillMoneyBalance}％，请确认后重试！");
                    }

                }
                // The same tolerance is applied again with the base-unit Qty and Price, under its
                // own message.
                if (detail.Total != null && detail.Total != 0)
                {
                    var num1 = detail.Qty;
                    var num2 = detail.Price;
                    var num3 = num1 * num2;

                    var num4 = (decimal?)num3 / detail.Total;

                    if (Math.Abs((num4 ?? 0) - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                    {
                        BillHandleResultException.ThrowError($"单据第{detail.__RowIndex + 1}行的商品，基本单位（数量×单价）与金额相差大于{ UserConfigSetting.BillMoneyBalance}％，请确认后重试！");
                    }
                }

                // Without double units, or when MUnitRate is 1, MQty and Qty must be equal. For
                // example, MQty 2 with Qty 3 is rejected.
                if (!UserConfigSetting.DoubleUnit || detail.MUnitRate == 1)
                {
                    if (detail.MQty != detail.Qty)
                    {
                        BillHandleResultException.ThrowError($@"单据第{detail.__RowIndex + 1}行商品【{detail.FullName}】基本单位数量和大单位数量不相等，请修改数量重新保存！");
                    }
                }
            }


        }

        private void CheckPrice()
        { }

        private void CheckStockQty()
        {
        }

        private void CheckOrder()
        {
        }

        private void CheckArLimit()
        {
        }
    }
}
