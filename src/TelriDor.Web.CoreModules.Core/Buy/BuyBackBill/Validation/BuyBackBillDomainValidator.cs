/*
 * Validates a purchase-return bill entity before it is saved or posted, throwing
 * BillHandleResultException errors or confirm prompts when a rule fails. ProcessValidation runs
 * the header checks, the per-line checks, the supplier-match check, the end-of-bill money checks
 * and the pre-save index check in that order. Each check throws, so the first failure stops all
 * later ones. Most rules are delegated to a CommonDomainValidator that shares this class's
 * DbContext, and many are switched on or off by UserConfigSetting flags. PassProcessValidation and
 * ValidateVirtualStockAfterSave are separate entry points for later stages of the bill's life.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Plugings.Enums.Stock;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Config;
using TelriDor.Web.Config.CustomControl;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.BillHandlers;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Buy.BuyBackBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyBackBill.Validation
{
    /// <summary>
    /// Holds the state for one bill: the context and entity passed to the constructor, plus a
    /// helper that is created once and used by every check.
    /// </summary>
    public class BuyBackBillDomainValidator : IBuyBackBillDomainValidator, IDomainValidator
    {
        protected DbContext DbContext { get; set; }

        protected BuyBackBillEntity BuyBackBillEntity { get; set; }

        /// <summary>
        /// Created in the constructor over the same DbContext, so the helper's lookups use the
        /// context this validator was given.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        public BuyBackBillDomainValidator(DbContext dbContext, BuyBackBillEntity buyBackBillEntity)
        {
            DbContext = dbContext;
            BuyBackBillEntity = buyBackBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// Order matters: header rules are checked before line rules, and money totals before the
        /// final index check. Because errors are thrown, a bill with several problems reports only
        /// the first one found.
        /// </summary>
        public void ProcessValidation()
        {
            CheckBillIndex();
            CheckBillDetails();
            CheckBuybillProviderEqualPtypeProvider();
            CheckBillEnd();
            BeforeSaveIndexValidate();
        }

        /// <exception cref="BillHandleResultException"></exception>
        private void CheckBuybillProviderEqualPtypeProvider()
        {
            // Only the exact string "1" enables the check; any other value skips it.
            if (UserConfigSetting.BuybillProviderEqualPtypeProvider == "1")
            {
                foreach (var item in BuyBackBillEntity.Details)
                {
                    SqlDbParameters dbParameters = new SqlDbParameters();
                    dbParameters.Add("@PID", item.PID);
                    dbParameters.Add("@DealBID", BuyBackBillEntity.DealBID);
                    // A row comes back only when the product has a positive supplier BID that
                    // differs from the bill's DealBID. For example, a product with BID 5 on a bill
                    // with DealBID 7 fails, while a product with BID 0 always passes.
                    string sql = "SELECT PID FROM Bas_PType WHERE PID = @PID AND BID> 0 AND BID<> @DealBID";
                    // The context's current transaction is passed, so the lookup runs inside it.
                    var ptypeBid = DbContext.QueryFirstOrDefault(sql, dbParameters, DbContext.Transaction);
                    if (ptypeBid != null)
                    {

                        // The first mismatching line throws and ends the loop, so later lines are
                        // not reported.
                        BillHandleResultException.ThrowError(string.Format("单据表头供货商和商品设置供货商不一致，不能过账，请确认后重试！"));
                    }
                }
            }
        }

        #region BillIndex

        public void CheckBillIndex()
        {
            // The account check runs first and regardless of any bill-code settings.
            ValidatorUtil.CheckValidateAccount();

            // When repeated bill codes are allowed, the whole duplicate-code block is skipped.
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                // Drafts are skipped when BillCodeCreateTime is "2"; PassProcessValidation checks
                // those codes later.
                if (!(BuyBackBillEntity.Draft == true && UserConfigSetting.BillCodeCreateTime == "2"))
                {
                    // Posted bills are always checked here, and drafts are checked only when
                    // AlertBillCodeRepeat is set.
                    if ((UserConfigSetting.AlertBillCodeRepeat && BuyBackBillEntity.Draft == true) || BuyBackBillEntity.Draft == false)
                    {
                        // IfBillCode chooses between a plain duplicate check and one that goes
                        // through a confirm step.
                        if (UserConfigSetting.IfBillCode == false)
                        {
                            ValidatorUtil.CheckBillCode(BuyBackBillEntity.BillType, BuyBackBillEntity.BillCode, BuyBackBillEntity.BillNumberID);
                        }
                        else
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(BuyBackBillEntity.BillType, BuyBackBillEntity.BillCode, BuyBackBillEntity.BillNumberID);
                        }
                    }
                    else if (!UserConfigSetting.AlertBillCodeRepeat && BuyBackBillEntity.Draft == true)
                    {
                        // Drafts with no repeat alert go through the auto variant of the code
                        // check.
                        ValidatorUtil.CheckBillCodeWithAuto(BuyBackBillEntity.BillType, BuyBackBillEntity.BillCode, BuyBackBillEntity.BillNumberID);
                    }
                }
            }

            // Account-item and CID checks use ARAPACID and SID, and they run whether or not the
            // code check ran.
            ValidatorUtil.CheckAcItems(BuyBackBillEntity.ARAPACID, BuyBackBillEntity.SID);
            ValidatorUtil.CheckCid(BuyBackBillEntity.ARAPACID, BuyBackBillEntity.SID, BuyBackBillEntity.CID);

            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(BuyBackBillEntity.SID, BuyBackBillEntity.IsIni, BuyBackBillEntity.BillDate, BuyBackBillEntity.Draft, BuyBackBillEntity.BillType);
            ValidatorUtil.CheckIsiniBill(BuyBackBillEntity.IsIni, BuyBackBillEntity.SID, BuyBackBillEntity.BillNumberID, BuyBackBillEntity.BillType);
            ValidatorUtil.CheckDiscount(BuyBackBillEntity.BillType, BuyBackBillEntity.Discount);
        }

        #endregion

        #region BillDetails

        /// <summary>
        /// Line-level checks run before the virtual-stock check, so a bad quantity or price is
        /// reported before any stock lookup happens.
        /// </summary>
        public void CheckBillDetails()
        {
            CheckCommonDetails();
            CheckBuyOrSaleMinDiscount();
            CheckStockQty();
            CheckSeriaDetails();
            CheckBillDate();

            //检查虚拟库存
            if (UserConfigSetting.isVirtualStock)
            {
                // The bill type's integer value, as text, must appear in the comma-separated
                // VirtualStockBillType list.
                if (UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)BuyBackBillEntity.BillType).ToString()))
                {
                    // Draft is mapped to "0" and a posted bill to "1", and that digit must appear
                    // in DraftPosting. For example, "1" checks only posted bills and "0,1" checks
                    // both. Opening-balance bills, empty details and SkipVirtualStock also skip
                    // the check.
                    if (UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(BuyBackBillEntity.Draft)).ToString()) && !BuyBackBillEntity.IsIni && BuyBackBillEntity.Details != null && BuyBackBillEntity.Details.Count > 0 && !BuyBackBillEntity.SkipVirtualStock)
                    {
                        List<VirtualStockEntity> virtualTable = new List<VirtualStockEntity>();

                        foreach (BuyBackBillDetailEntity item in BuyBackBillEntity.Details)
                        {
                            // Each line adds its warehouse, product, batch, quantity, unit and
                            // cost data to the shared list, with the same -1 final argument on
                            // every line.
                            ValidatorUtil.AppendVirtualToTable(virtualTable, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID,
                                 item.GoodsNumber, item.CargoID, item.Qty, item.UID, item.MUID, item.GoodsCostPrice, -1);
                        }
                        // All lines are checked together in one call, not one row at a time.
                        ValidatorUtil.CheckVirtualStock(BuyBackBillEntity.BillNumberID, (int)BuyBackBillEntity.BillType, virtualTable);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// The preferential-money check runs before the payment bounds, and the rate check runs
        /// last.
        /// </summary>
        public void CheckBillEnd()
        {
            ValidatorUtil.CheckPreferenceMoney(BuyBackBillEntity.PreferenceMoney, BuyBackBillEntity.NPreferenceMoney, BuyBackBillEntity.Maker);
            CheckOutOfPayMoney();
            ValidatorUtil.CheckRate(BuyBackBillEntity.Rate, BuyBackBillEntity.TotalMoney, BuyBackBillEntity.NTotalMoney,
                BuyBackBillEntity.TotalInMoney, BuyBackBillEntity.NTotalInMoney);
        }


        /// <summary>
        /// Validates the date, type, SID and opening-balance flag once all other checks have
        /// passed.
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            ValidatorUtil.BeforeSaveIndexValidate(BuyBackBillEntity.BillDate, BuyBackBillEntity.BillType, BuyBackBillEntity.SID, BuyBackBillEntity.IsIni);
        }

        /// <summary>
        /// Handles the case that CheckBillIndex skips: codes created at stage "2" are checked here,
        /// always with confirmation, unless repeats are allowed.
        /// </summary>
        public void PassProcessValidation()
        {
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(BuyBackBillEntity.BillType, BuyBackBillEntity.BillCode, BuyBackBillEntity.BillNumberID);
            }
        }

        /// <summary>
        /// Builds the same table under the same conditions as the virtual-stock block in
        /// CheckBillDetails, but calls the after-save check instead.
        /// </summary>
        public void ValidateVirtualStockAfterSave()
        {
            //检查虚拟库存
            if (UserConfigSetting.isVirtualStock)
            {
                if (UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)BuyBackBillEntity.BillType).ToString()))
                {
                    if (UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(BuyBackBillEntity.Draft)).ToString()) && !BuyBackBillEntity.IsIni && BuyBackBillEntity.Details != null && BuyBackBillEntity.Details.Count > 0 && !BuyBackBillEntity.SkipVirtualStock)
                    {
                        List<VirtualStockEntity> virtualTable = new List<VirtualStockEntity>();

                        foreach (BuyBackBillDetailEntity item in BuyBackBillEntity.Details)
                        {
                            ValidatorUtil.AppendVirtualToTable(virtualTable, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID,
                                 item.GoodsNumber, item.CargoID, item.Qty, item.UID, item.MUID, item.GoodsCostPrice, -1);
                        }
                        ValidatorUtil.CheckVirtualStockAfterSave(BuyBackBillEntity.BillNumberID, (int)BuyBackBillEntity.BillType, virtualTable);
                    }
                }
            }
        }

        #region Private
        /// <summary>
        /// 检查退货金额还是付款如果退货金额小于0，付款金额大于退货金额
        /// </summary>
        private void CheckOutOfPayMoney()
        {
            // Opening-balance bills, and any bill when PaymentSreceived is 1, have no payment
            // limits.
            if (BuyBackBillEntity.IsIni || UserConfigSetting.PaymentSreceived == 1)
            {
                return;
            }

            //退货金额不小于0
            if (BuyBackBillEntity.NTotalMoney >= decimal.Zero)
            {
                // For a zero or positive total, the payment must not be negative, and total minus
                // payment minus preferential money must stay at or above zero. For example, 100 -
                // 80 - 30 = -10 fails, while 100 - 80 - 20 = 0 passes.
                BillHandleResultException.ThrowError(BuyBackBillEntity.NTotalInMoney < decimal.Zero,
                               "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");

                if (BuyBackBillEntity.NTotalMoney - BuyBackBillEntity.NTotalInMoney - BuyBackBillEntity.NPreferenceMoney < decimal.Zero)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                }
            }
            else
            {
                // A negative total mirrors the rule above. For example, -100 with payment -80 and
                // preferential -30 gives -100 + 80 + 30 = 10, which is above zero and fails.
                BillHandleResultException.ThrowError(BuyBackBillEntity.NTotalInMoney > decimal.Zero,
                            "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");

                if (BuyBackBillEntity.NTotalMoney - BuyBackBillEntity.NTotalInMoney - BuyBackBillEntity.NPreferenceMoney > decimal.Zero)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// 检查单据明细
        /// </summary>
        private void CheckCommonDetails()
        {
            // Details must not be null here. An empty list passes every line rule.
            foreach (var item in BuyBackBillEntity.Details)
            {
                //赠品检查
                if (Convert.ToBoolean(item.IsGift) && !LimitSetting.LIMIT_BUY_ALLOW_INPUTGIT)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第[{0}]行中存在赠品商品，请确认后重试！", item.__RowIndex + 1));
                }

                //价格检查
                if (!Convert.ToBoolean(item.IsGift) && !LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO)
                {
                    if (item.NMPrice == 0 || item.NTotal == 0 || item.NDiscountTotal == 0 || item.NMDiscountPrice == 0 || item.NMTaxPrice == 0 || item.NTaxTotal == 0)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第[{0}]行商品的单价或金额为零，请确认后重试！", item.__RowIndex + 1));
                    }
                }

                //数量校验
                BillHandleResultException.ThrowError(item.Qty <= decimal.Zero, string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", (item.__RowIndex + 1)));

                //金额检查
                if (item.Total < decimal.Zero || item.Discount < decimal.Zero || item.TaxTotal < decimal.Zero)
                {
                    // Row numbers in messages are the zero-based __RowIndex plus one.
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在金额为负数的情况，请确认后重试！", (item.__RowIndex + 1)));
                }

                //单价检查
                if (item.Price < decimal.Zero || item.DiscountPrice < decimal.Zero || item.TaxPrice < decimal.Zero)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在价格为负数的情况，请确认后重试！", (item.__RowIndex + 1)));
                }

                //金额零和非零校验
                if (item.Total != 0 && item.DiscountTotal != 0 && item.TaxTotal != 0)
                {

                }
                else
                {
                    // Total, DiscountTotal and TaxTotal must be all zero or all nonzero. For
                    // example, Total 10 with DiscountTotal 0 fails.
                    if (item.Total == 0 && item.DiscountTotal == 0 && item.TaxTotal == 0)
                    {
                        // Everything is well
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", (item.__RowIndex + 1)));
                    }
                }

                //单价零和非零校验
                if (item.Price != 0 && item.DiscountPrice != 0 && item.TaxPrice != 0)
                {

                }
                else
                {
                    // The same all-or-none zero rule applies to Price, DiscountPrice and TaxPrice.
                    if (item.Price == 0 && item.DiscountPrice == 0 && item.TaxPrice == 0)
                    {
                        // Everything is well
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", (item.__RowIndex + 1)));
                    }
                }

                //校验折后金额，折后单价
                if (item.NDiscountTotal != 0 && (Math.Abs(item.MQty * item.NMDiscountPrice / item.NDiscountTotal - 1) * 100 > UserConfigSetting.BillMoneyBalance))
                {
                    // The deviation is |MQty × NMDiscountPrice ÷ NDiscountTotal − 1| × 100,
                    // compared against BillMoneyBalance in percent. For example, 10 × 9.9 ÷ 100
                    // gives a deviation of 1, which fails a balance of 0.5. A zero divisor skips
                    // the check.
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，（数量×单价）与金额相差大于{1}％，请确认后重试！", (item.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                }

                //校验金额，单价
                if (item.Total != 0)
                {
                    // The zero test on Total guards the division. For example, Qty 3, Price 10 and
                    // Total 30 give a deviation of 0 and pass.
                    if (Math.Abs(item.Qty * item.Price / item.Total - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，基本单位（数量×单价）与金额相差大于{1}％，请确认后重试！", (item.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                    }
                }

                //校验基本单位（数量×折后单价）与折后金额
                if (item.DiscountTotal != 0)
                {
                    // Same percentage test, using base-unit quantity times discounted price
                    // against DiscountTotal.
                    if (Math.Abs(item.Qty * item.DiscountPrice / item.DiscountTotal - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，基本单位（数量×折后单价）与折后金额相差大于{1}％，请确认后重试！", (item.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                    }
                }
                //校验含税金额，含税单价
                if (item.TaxTotal != 0 && (Math.Abs(item.Qty * item.TaxPrice / item.TaxTotal - 1) * 100 > UserConfigSetting.BillMoneyBalance))
                {
                    // Same percentage test, using the tax-inclusive price against TaxTotal.
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，基本单位（数量×含税单价）与价税合计相差大于{1}％，请确认后重试！", (item.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                }

                //校验金额，折扣，税率，查看税额是否合理
                if (item.TaxTotal != 0 && (Math.Abs(item.TaxMoney - (item.DiscountTotal * item.Tax / 100)) > Convert.ToDecimal(0.5)))
                {
                    // Tax is a percentage, so the expected tax is DiscountTotal × Tax ÷ 100. For
                    // example, 100 at 13 gives an expected 13, and a TaxMoney of 13.6 differs by
                    // 0.6 and fails.
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，更改后的税额与折后金额*税率的值相差大于0.5，请确认后重试！", (item.__RowIndex + 1)));
                }

                // When double units are off, or the unit rate is exactly 1, the large-unit
                // quantity must equal the base quantity.
                if (!UserConfigSetting.DoubleUnit || item.MUnitRate == decimal.One)
                {
                    if (item.MQty != item.Qty)
                    {
                        //双单位单据检查数量和大单位数量一致
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行商品【{1}】基本单位数量和大单位数量不相等，请修改数量重新保存！", (item.__RowIndex + 1), item.FullName));
                    }
                }
            }
        }

        /// <summary>
        /// 检查折扣下限
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
            // 限制折扣百分比(购销类)
            int choice = 1;

            // The minimum discount comes from the current session employee, with choice 1. A
            // result of 0 means there is no limit, and the method returns early.
            decimal minDiscount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, choice);

            if (minDiscount == 0)
            {
                return;
            }

            // Collects every offending line so a single confirm can list them all.
            DataTable dataTable = ValidatorUtil.CreateMinDiscountTable();

            for (int i = 0; i < BuyBackBillEntity.Details.Count; i++)
            {
                BuyBackBillDetailEntity dr = BuyBackBillEntity.Details[i];

                // Lines whose PriceSource is one of the listed sources, or that contains one of
                // the two listed fragments, are exempt. Contains needs PriceSource to be non-null.
                // Only a Discount strictly below the minimum is reported.
                if (!(dr.PriceSource == "会员折扣") && !(dr.PriceSource == "会员价格") && !(dr.PriceSource == "促销活动")
                    && !(dr.PriceSource == "简易促销") && !(dr.PriceSource == "价格跟踪") && !(dr.PriceSource.Contains("高级价格"))
                    && !(dr.PriceSource.Contains("最近价跟踪")) && dr.Discount < minDiscount)
                {
                    DataRow itemRow = dataTable.NewRow();
                    itemRow["RowIndex"] = dr.__RowIndex + 1;
                    itemRow["PtypeCode"] = dr.UserCode;
                    itemRow["PtypeFullName"] = dr.FullName;
                    // Both discounts are formatted with the discount digit setting for display.
                    itemRow["MinDiscount"] = DigitConfigSetting.FormaDigit(minDiscount, DigitType.Discount);
                    itemRow["Discount"] = DigitConfigSetting.FormaDigit(dr.Discount, DigitType.Discount);
                    dataTable.Rows.Add(itemRow);
                }
            }
            if (dataTable.Rows.Count > 0)
            {
                // This is a confirm-type result carrying the table, not a plain error.
                BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.WarnBuyOrSaleMinDiscountByEmployee, dataTable);
            }
        }

        /// <summary>
        /// 检查序列号明细
        /// </summary>
        private void CheckSeriaDetails()
        {
            bool convertRate = false;

            foreach (var item in BuyBackBillEntity.Details)
            {
                // convertRate is true only when the large unit and the base unit are the same.
                convertRate = (item.MUID == item.UID) ? true : false;
                // Unlike the messages above, this passes the zero-based row index, with a trailing
                // true.
                ValidatorUtil.CheckSeriaDetails(BuyBackBillEntity.IsIni, BuyBackBillEntity.Draft, BuyBackBillEntity.BillType, item.PID, item.FullName,
                    item.Serial, item.__RowIndex, convertRate, item.Qty, true);
            }
        }


        /// <summary>
        /// 校验采购退货单
        /// </summary>
        private void CheckBillDate()
        {
            foreach (var item in BuyBackBillEntity.Details)
            {
                // Only lines linked to a source purchase bill are checked. The helper compares
                // that bill's date in Bill_BuyIndex with this bill's date, and a true result
                // throws.
                if (item.OldBillNumberID > 0)
                {
                    BillHandleResultException.ThrowError(ValidatorUtil.CheckOldBillDate("Bill_BuyIndex", item.OldBillNumberID, BuyBackBillEntity.BillDate),
                    string.Format("采购退货单录单日期必须大于采购入库单录单日期，请确认后重试！"));
                }
            }
        }

        /// <summary>
        /// 检查进销存,显示库存报警
        /// </summary>
        /// <exception cref="BillHandleResultException"></exception>
        private void CheckStockQty()
        {
            // Drafts never trigger stock alarms.
            if (BuyBackBillEntity.Draft)
            {
                return;
            }

            var billArray = new List<StockAlarmEntity>();

            foreach (var item in BuyBackBillEntity.Details)
            {
                billArray.Add(new StockAlarmEntity()
                {
                    PID = item.PID,
                    KID = item.KID,
                    Qty = item.Qty,
                    RowIndex = item.__RowIndex,
                    FullName = item.FullName,
                    UserCode = item.UserCode
                });
            }

            // The alarm list is built from product, warehouse and quantity for every line.
            var stockalarm = ValidatorUtil.GetStockAlarmExList(0, BuyBackBillEntity.BillNumberID, BuyBackBillEntity.BillType, billArray, 1);
            // The alarm is raised only when CheckIndex is -1; any other value passes even if
            // alarms exist.
            if (stockalarm != null && stockalarm.Count > 0 && BuyBackBillEntity.CheckIndex == -1)
            {
                // Raised as a skippable confirm with an empty message, and the alarm rows are
                // converted to a DataTable.
                BillHandleResultException.ThrowConfirmWithDtSkip(true, string.Empty, MsgType.WarnStockAlarm, stockalarm.ToDataTable());
            }
        }

        #endregion
    }
}
