/*
 * Checks a combination sale-return bill before it is saved or posted, using user config settings,
 * permission flags and database lookups made inside the context's current transaction.
 * ProcessValidation runs header checks, then detail checks, then footer checks, then the date
 * check. PassProcessValidation is a separate entry point for posting; it repeats some bill-code
 * and VIP checks and adds cost-price validation. Every check reads the bill entity and DbContext
 * set in the constructor. Problems are reported through BillHandleResultException as hard errors
 * or as confirmations. Confirmations carry a skip index, and the entity's CheckIndex decides which
 * of them are still raised.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBackBill.Domain;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBackBill.Validation
{
    /// <summary>
    /// Holds one bill entity and one database context for its whole life, so each instance
    /// validates exactly one bill.
    /// </summary>
    public class CombinationSaleBackBillDomainValidator : ICombinationSaleBackBillDomainValidator, IDomainValidator
    {
        protected DbContext DbContext { get; set; }
        protected CombinationSaleBackBillEntity CombinationSaleBackBillEntity { get; set; }

        /// <summary>
        /// Shared helper for the checks this bill type has in common with other bills; it is built
        /// on the same DbContext so its queries run in the same transaction.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        public CombinationSaleBackBillDomainValidator(DbContext dbContext, CombinationSaleBackBillEntity combinationSaleBackBillEntity)
        {
            this.DbContext = dbContext;
            this.CombinationSaleBackBillEntity = combinationSaleBackBillEntity;
            // The helper is created here so every check below uses the connection and transaction
            // passed in.
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// The order matters: header errors such as a duplicate bill code are reported before any
        /// per-row message, and the date check runs last.
        /// </summary>
        public void ProcessValidation()
        {
            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 检查表头的验证
        /// </summary>
        public void CheckBillIndex()
        {
            // The bill-code block runs only when duplicate codes are forbidden. A draft is skipped
            // when codes are created at time "2", because PassProcessValidation checks the code at
            // posting in that case. Since && binds tighter than ||, the inner test means "posting,
            // or a draft with repeat alerts on". For a draft with alerts off, the auto variant is
            // used instead.
            ValidatorUtil.CheckValidateAccount();
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                if (!(CombinationSaleBackBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
                {
                    if (UserConfigSetting.AlertBillCodeRepeat && CombinationSaleBackBillEntity.Draft || !CombinationSaleBackBillEntity.Draft)
                    {
                        if (!UserConfigSetting.IfBillCode)
                        {
                            ValidatorUtil.CheckBillCode(CombinationSaleBackBillEntity.BillType, CombinationSaleBackBillEntity.BillCode, CombinationSaleBackBillEntity.BillNumberId);
                        }
                        else
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(CombinationSaleBackBillEntity.BillType, CombinationSaleBackBillEntity.BillCode, CombinationSaleBackBillEntity.BillNumberId);
                        }
                    }
                    else if (!UserConfigSetting.AlertBillCodeRepeat && CombinationSaleBackBillEntity.Draft)
                    {
                        ValidatorUtil.CheckBillCodeWithAuto(CombinationSaleBackBillEntity.BillType, CombinationSaleBackBillEntity.BillCode, CombinationSaleBackBillEntity.BillNumberId);
                    }
                }
            }
            // After the bill-code checks, the account and contact checks, the bill-date check, the
            // opening-bill check and the discount check run for every bill.
            ValidatorUtil.CheckAcItems(CombinationSaleBackBillEntity.ARAPACID, CombinationSaleBackBillEntity.SID);
            ValidatorUtil.CheckCid(CombinationSaleBackBillEntity.ARAPACID, CombinationSaleBackBillEntity.SID, CombinationSaleBackBillEntity.CID);
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(CombinationSaleBackBillEntity.SID, CombinationSaleBackBillEntity.IsIni, CombinationSaleBackBillEntity.BillDate, CombinationSaleBackBillEntity.Draft, CombinationSaleBackBillEntity.BillType);
            ValidatorUtil.CheckIsiniBill(CombinationSaleBackBillEntity.IsIni, CombinationSaleBackBillEntity.SID, CombinationSaleBackBillEntity.BillNumberId, CombinationSaleBackBillEntity.BillType);
            ValidatorUtil.CheckDiscount(CombinationSaleBackBillEntity.BillType, CombinationSaleBackBillEntity.Discount);
        }

        /// <summary>
        /// 检查表体的验证
        /// </summary>
        public void CheckBillDetails()
        {
            CheckBuyOrSaleMinDiscount();
            CheckCommonDetails();
            CheckSeriaDetails();
            CheckPrice();
            CheckStockQty();
            CheckOrder();
            CheckBillDate();
        }

        /// <summary>
        /// 检查表尾的验证
        /// </summary>
        public void CheckBillEnd()
        {
            // Preferential money is checked first; the pay-money, rate, credit and VIP checks then
            // use the bill's total, received and preferential amounts.
            ValidatorUtil.CheckPreferenceMoney(CombinationSaleBackBillEntity.PreferenceMoney, CombinationSaleBackBillEntity.NPreferenceMoney, CombinationSaleBackBillEntity.Maker);
            CheckOutOfPayMoney();
            ValidatorUtil.CheckRate(CombinationSaleBackBillEntity.Rate, CombinationSaleBackBillEntity.TotalMoney, CombinationSaleBackBillEntity.NTotalMoney, CombinationSaleBackBillEntity.TotalInMoney, CombinationSaleBackBillEntity.NTotalInMoney);
            CheckArLimit();
            VipValidation();
        }

        /// <summary>
        /// 根据不同单据保存的检查，运用该方法
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // Passes the header date, type, stype and opening flag with a fixed -999 to the shared
            // pre-save check.
            ValidatorUtil.BeforeSaveIndexValidate(CombinationSaleBackBillEntity.BillDate, CombinationSaleBackBillEntity.BillType, CombinationSaleBackBillEntity.SID, CombinationSaleBackBillEntity.IsIni, -999);
        }

        //过账特殊判断
        public void PassProcessValidation()
        {
            // At posting time, with code creation time "2" and no repeats allowed, the code is
            // checked with confirmation here, because CheckBillIndex skipped it for drafts under
            // the same setting.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(CombinationSaleBackBillEntity.BillType, CombinationSaleBackBillEntity.BillCode, CombinationSaleBackBillEntity.BillNumberId);
            }
            // VIP checks are repeated at posting only when both combination sale-return limit
            // flags are false.
            if (!LimitSetting.LIMIT_COMBINATION_SALE_BACK_BILL && !LimitSetting.LIMIT_COMBINATION_SALE_BACK_MODIFY)
            {
                VipValidation();
            }
            ValidateCostPrice();
        }
        /// <summary>
        /// 会员验证
        /// </summary>
        public void VipValidation()
        {
            ValidatorUtil.CheckVipApplyStype(CombinationSaleBackBillEntity.VipId, CombinationSaleBackBillEntity.SID);
            ValidatorUtil.VipCardIsSysBaseAccount(CombinationSaleBackBillEntity.MultAType, CombinationSaleBackBillEntity.CID);
            ValidatorUtil.CheckVipCardNo(CombinationSaleBackBillEntity.VipId, CombinationSaleBackBillEntity.BillDate);
            // The first argument is fixed at false; the received amount, account type, AID and SID
            // of the bill are passed through.
            ValidatorUtil.CheckVipCz(false, CombinationSaleBackBillEntity.NTotalInMoney, CombinationSaleBackBillEntity.MultAType, CombinationSaleBackBillEntity.AID, CombinationSaleBackBillEntity.SID);
        }

        #region 实现的方法
        /// <summary>
        /// 检查未收付款不过账的单据   
        /// </summary>
        private void CheckOutOfPayMoney()
        {
            // Opening bills and the PaymentSreceived == 1 setting turn this check off completely.
            if (CombinationSaleBackBillEntity.IsIni || UserConfigSetting.PaymentSreceived == 1) { return; }
            // For a positive total, the received amount must not be negative and total − received
            // − preferential must not fall below 0. For example, 100 − 80 − 30 = −10 fails. For a
            // negative total the signs are mirrored: −100 − (−80) − (−30) = 10 fails.
            if (CombinationSaleBackBillEntity.NTotalMoney >= 0m)
            {
                BillHandleResultException.ThrowError(CombinationSaleBackBillEntity.NTotalInMoney < 0m, "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");
                if (this.CombinationSaleBackBillEntity.NTotalMoney - CombinationSaleBackBillEntity.NTotalInMoney - CombinationSaleBackBillEntity.NPreferenceMoney < 0m)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                }
            }
            else
            {
                BillHandleResultException.ThrowError(CombinationSaleBackBillEntity.NTotalInMoney > 0m, "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");
                if (CombinationSaleBackBillEntity.NTotalMoney - CombinationSaleBackBillEntity.NTotalInMoney - CombinationSaleBackBillEntity.NPreferenceMoney > 0m)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// 检查折扣下限
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
            // Module type 2 is passed to the helper to get the employee's minimum discount; a
            // result of 0 means no limit, and the method returns at once.
            int moduleType = 2;
            decimal minDiscount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, moduleType);
            if (minDiscount == 0) return;

            DataTable toConfirm = ValidatorUtil.CreateMinDiscountTable();

            for (int i = 0; i < CombinationSaleBackBillEntity.Details.Count; i++)
            {
                CombinationSaleBackBillDetailEntity item = CombinationSaleBackBillEntity.Details[i];
                // Promotion rows are exempt. Rows under the limit are collected, not reported one
                // by one, so a single confirmation lists every offending row.
                if (item.Discount < minDiscount && !item.IfPromotion)
                {
                    DataRow dr = toConfirm.NewRow();
                    // __RowIndex is zero-based, so 1 is added to show the row number the user
                    // sees; the other checks do the same.
                    dr["RowIndex"] = item.__RowIndex + 1;
                    dr["PtypeCode"] = item.UserCode;
                    dr["PtypeFullName"] = item.FullName;
                    dr["MinDiscount"] = DigitConfigSetting.FormaDigit(minDiscount, DigitType.Discount);
                    dr["Discount"] = DigitConfigSetting.FormaDigit(item.Discount, DigitType.Discount);
                    toConfirm.Rows.Add(dr);
                }
            }

            if (toConfirm.Rows.Count > 0)
            {
                // The confirmation is raised only when at least one row was collected, and the
                // table of those rows goes with it.
                BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", TelriDor.Web.Core.Billings.MsgType.缺少值, toConfirm);
            }
        }

        /// <summary>
        /// 检查表头，表体
        /// </summary>
        void CheckCommonDetails()
        {
            foreach (CombinationSaleBackBillDetailEntity item in CombinationSaleBackBillEntity.Details)
            {
                // Each row needs a positive quantity and non-negative amounts and prices. The
                // first failing rule raises an error, so later rows are not checked.
                BillHandleResultException.ThrowError(item.Qty <= 0, string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", item.__RowIndex + 1));
                if (item.Total < 0 || item.Discount < 0 || item.TaxTotal < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在金额为负数的情况，请确认后重试！", item.__RowIndex + 1));
                }
                if (item.Price < 0 || item.DiscountPrice < 0 || item.TaxPrice < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在价格为负数的情况，请确认后重试！", item.__RowIndex + 1));
                }

                // Total, DiscountTotal and TaxTotal must be all zero or all non-zero. For example,
                // Total 0 with DiscountTotal 5 fails, while 0/0/0 passes. The same rule then
                // applies to the three prices.
                if (!(item.Total != 0 && item.DiscountTotal != 0 && item.TaxTotal != 0))
                {
                    if (!(item.Total == 0 && item.DiscountTotal == 0 && item.TaxTotal == 0))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", item.__RowIndex + 1));
                    }
                }
                if (!(item.Price != 0 && item.DiscountPrice != 0 && item.TaxPrice != 0))
                {
                    if (!(item.Price == 0 && item.DiscountPrice == 0 && item.TaxPrice == 0))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", item.__RowIndex + 1));
                    }
                }

                // Each non-zero amount is compared with quantity × price, and the percentage gap
                // must not exceed BillMoneyBalance. For example, Qty 3, Price 10, Total 29 gives
                // |30/29 − 1| × 100 ≈ 3.45, which fails when the setting is 1. The zero guards
                // avoid dividing by zero.
                if (item.NDiscountTotal != 0)
                {
                    // This ratio uses MQty with NMDiscountPrice against NDiscountTotal, while the
                    // three ratios below use Qty.
                    if (Math.Abs((item.MQty * item.NMDiscountPrice / item.NDiscountTotal) - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，（数量×单价）与金额相差大于{1}％，请确认后重试！", item.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                    }
                }
                if (item.Total != 0)
                {
                    if (Math.Abs((item.Qty * item.Price / item.Total) - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，（数量×单价）与金额相差大于{1}％，请确认后重试！", item.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                    }
                }
                if (item.DiscountTotal != 0)
                {
                    if (Math.Abs((item.Qty * item.DiscountPrice / item.DiscountTotal) - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，（数量×折后单价）与折后金额相差大于{1}％，请确认后重试！", item.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                    }
                }
                if (item.TaxTotal != 0)
                {
                    if (Math.Abs((item.Qty * item.TaxPrice / item.TaxTotal) - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，（数量×含税单价）与价税合计相差大于{1}％，请确认后重试！", item.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                    }
                }
                // Without double units, or with a unit rate of 1, the base-unit quantity and the
                // large-unit quantity must be equal.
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
        /// 检查价格（成本价、零售价、最低售价、最近进价等）
        /// </summary>
        void CheckPrice()
        {
            // Both values are declared outside the loop. LowSalePriceForPtypeUnit is reloaded per
            // row only when LowSalePriceCheck is 2, 3 or 4; otherwise it stays 0.
            decimal PtypeCostPrice = 0m;    //商品成本价
            decimal LowSalePriceForPtypeUnit = 0m; //商品对应单位最低售价


            string costPriceStr = string.Empty;
            string recentlyPriceStr = string.Empty;
            // When a permission flag is false, "****" replaces the figure in messages. This marker
            // also stops the value from being overwritten with a formatted price later.
            if (!LimitSetting.LIMIT_CHECKCOSTPRICE)
            {
                costPriceStr = "****";
            }
            if (!LimitSetting.LIMIT_CHECKRECPRICE)
            {
                recentlyPriceStr = "****";
            }

            for (int i = 0; i < CombinationSaleBackBillEntity.Details.Count; i++)
            {
                CombinationSaleBackBillDetailEntity item = CombinationSaleBackBillEntity.Details[i];
                // Unless Costing is 3, the cost price is the stock's average:
                // SUM(CostTotal)/SUM(QTY) for the PID and KID. For example, 300/20 = 15. A zero
                // quantity sum turns into NULL, and ISNULL then gives 0. With Costing 3 the row's
                // own GoodsCostPrice is used.
                if (UserConfigSetting.Costing != 3)
                {
                    dynamic o = this.DbContext.QueryFirstOrDefault(@"SELECT TOP 1 CostPrice = CAST(ISNULL(CAST(SUM(CostTotal) AS NUMERIC(32,10))/CASE WHEN SUM(QTY)=0 THEN NULL ELSE SUM(QTY) END,0) AS numeric(32,10)) FROM Main_GoodsStocks WHERE PID=@PID and KID=@KID"
                        , new { PID = item.PID, KID = item.KID }, DbContext.Transaction);

                    if (o == null)
                        PtypeCostPrice = 0m;
                    else
                        PtypeCostPrice = (decimal)o.CostPrice;
                }
                else
                {
                    PtypeCostPrice = item.GoodsCostPrice;
                }
                // The lower-cost-price helper runs only when posting and only for rows that are
                // not gifts.
                if (!CombinationSaleBackBillEntity.Draft && !item.IsGift)
                {
                    ValidatorUtil.ValidLowerCostPrice(item.IsGift, item.GoodsCostPrice, item.DiscountPrice, item.PID, item.KID, item.FullName, item.CostingMethod, PtypeCostPrice, "过账");
                }
                if (UserConfigSetting.LowSalePriceCheck == 2 || UserConfigSetting.LowSalePriceCheck == 3 || UserConfigSetting.LowSalePriceCheck == 4)
                {

                    bool IfPriceType = false;
                    // If the bill's stype has pricetype set, the minimum sale price comes from the
                    // per-stype price table; otherwise the general base-unit price is used. A
                    // missing row gives 0.
                    dynamic PriceType = DbContext.QueryFirstOrDefault("SELECT pricetype FROM Bas_stype WHERE SID=@SID", new { SID = CombinationSaleBackBillEntity.SID }, DbContext.Transaction);
                    if (PriceType != null && Convert.ToBoolean(PriceType.pricetype))
                    {
                        IfPriceType = true;
                    }
                    string sql = "select TOP 1 lowsaleprice from bas_ptype_price where PID=@PID and IsBaseUnitID=1";
                    if (IfPriceType)    //开启往来单位单独定价
                    {
                        sql = "select TOP 1 lowsaleprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                    }
                    dynamic o = DbContext.QueryFirstOrDefault(sql, new { PID = item.PID, SID = CombinationSaleBackBillEntity.SID }, DbContext.Transaction);
                    if (o != null)
                        LowSalePriceForPtypeUnit = o.lowsaleprice;
                    else
                        LowSalePriceForPtypeUnit = 0m;
                }
                string LowSalePriceForPtypeUnitStr = string.Empty;
                if (!LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE)
                {
                    LowSalePriceForPtypeUnitStr = "****";
                }
                if (LowSalePriceForPtypeUnitStr != "****")
                {
                    LowSalePriceForPtypeUnitStr = LowSalePriceForPtypeUnit.ToPriceDisplay();
                }
                decimal RencentRecPriceForPtype = 0m;//商品对应最近进价
                // The most recent purchase price is looked up only for a positive SID and the
                // row's unit; otherwise it stays 0.
                if (CombinationSaleBackBillEntity.SID > 0)
                {
                    string sql = "SELECT TOP 1 RecPrice,RecAppraisalPrice FROM Bas_PType_STypePrice WHERE SID=@SID AND PID=@PID AND UID=@UID";
                    dynamic o = DbContext.QueryFirstOrDefault(sql, new { SID = CombinationSaleBackBillEntity.SID, PID = item.PID, UID = item.UID }, DbContext.Transaction);
                    if (o != null)
                        RencentRecPriceForPtype = (decimal)o.RecPrice;
                }
                if (costPriceStr != "****")
                {
                    costPriceStr = PtypeCostPrice.ToPriceDisplay();
                }
                if (recentlyPriceStr != "****")
                {
                    recentlyPriceStr = RencentRecPriceForPtype.ToPriceDisplay();
                }
                // Price confirmations are raised only for rows after CheckIndex. Each confirmation
                // passes i as its skip index, so rows up to that index are not checked here again.
                if (CombinationSaleBackBillEntity.CheckIndex < i)
                {
                    string costMessage = "";
                    string lowestSaleMessage = "";
                    // The price compared with the minimum sale price is the tax-inclusive price
                    // when PtypeTaxPreSalePrice is on, and the discounted price otherwise.
                    // Promotion and gift rows are exempt.
                    decimal price = UserConfigSetting.PtypeTaxPreSalePrice ? item.TaxPrice : item.DiscountPrice;  // 价格 = 折后单价（直接输入价格则是售价，最后的价格）
                    if (UserConfigSetting.LowSalePriceCheck == 2 || UserConfigSetting.LowSalePriceCheck == 3 || UserConfigSetting.LowSalePriceCheck == 4)
                    {
                        if (price < LowSalePriceForPtypeUnit && !item.IfPromotion && !item.IsGift) //未开启销售促销且非赠送的商品
                        {
                            lowestSaleMessage += string.Format("◆ 售价（ {0}  元）低于最低售价（ {1}  元）！\n\n", price.ToPriceDisplay(), LowSalePriceForPtypeUnitStr);
                        }
                    }
                    BillHandleResultException.ThrowConfirmWithSkip(lowestSaleMessage != string.Empty, string.Format("单据第{0}行商品【{1}】：\n\n{2}", item.__RowIndex + 1, item.FullName, lowestSaleMessage), TelriDor.Web.Core.Billings.MsgType.销售低于最低售价, i);
                    // Cost and purchase-price warnings are skipped for items the helper reports as
                    // service items. Messages are added together so one confirmation per row lists
                    // every issue.
                    if (!ValidatorUtil.IsServicePType(Convert.ToInt32(item.PID)))
                    {
                        if (PtypeCostPrice < 0)
                        {
                            // A draft with Costing 3 and a cost price of exactly −1 adds nothing;
                            // any other negative cost is reported.
                            if (CombinationSaleBackBillEntity.Draft && UserConfigSetting.Costing == 3 && PtypeCostPrice == -1) //账面保存不验证主档里的商品成本为-1的情况
                            {
                                costMessage += "";   // 不用操作
                            }
                            else
                            {
                                costMessage += string.Format("◆ 成本价（ {0}  元）为负！  \n\n", costPriceStr);
                            }
                        }
                        // The below-cost warning is built only when UnderCostPriceAlert is off.
                        if (!UserConfigSetting.UnderCostPriceAlert)
                        {
                            if (item.DiscountPrice < PtypeCostPrice)
                            {
                                costMessage += string.Format("◆ 售价（ {0}  元）低于成本价（ {1}  元）！\n\n", item.DiscountPrice.ToPriceDisplay(), costPriceStr);
                            }
                        }
                        if (UserConfigSetting.AlertSalePriceUnderRecPrice)
                        {
                            if (item.MDiscountPrice < RencentRecPriceForPtype)
                            {
                                costMessage += string.Format("◆ 售价（ {0}  元）低于该商品最近进价（ {1}  元）！\n\n", item.DiscountPrice.ToPriceDisplay(), recentlyPriceStr);
                            }
                        }
                    }
                    BillHandleResultException.ThrowConfirmWithSkip(costMessage != string.Empty, string.Format("单据第{0}行商品【{1}】：\n\n{2}", item.__RowIndex + 1, item.FullName, costMessage), TelriDor.Web.Core.Billings.MsgType.销售价格异常, i);
                }
                // Unless the LIMIT_SALE_NOTGIFT_PRICEZERO flag is granted, a non-gift row with
                // NPrice 0 is an error.
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO)
                {
                    BillHandleResultException.ThrowError(!item.IsGift && item.NPrice == 0, "非赠品商品单价不能为0！");
                }
            }
        }

        /// <summary>
        /// 检查库存量
        /// </summary>
        void CheckStockQty()
        {
            // Stock is checked only when posting. Every row is packed into an alarm entry with its
            // PID, KID and quantity, and the helper returns the rows that raise an alarm.
            if (CombinationSaleBackBillEntity.Draft) return;

            List<StockAlarmEntity> list = new List<StockAlarmEntity>();
            foreach (var item in CombinationSaleBackBillEntity.Details)
            {
                list.Add(new StockAlarmEntity()
                {
                    PID = item.PID,
                    KID = item.KID,
                    Qty = item.Qty,
                    RowIndex = item.__RowIndex,
                    FullName = item.FullName,
                    UserCode = item.UserCode
                });
            }

            List<StockAlarmEntity> alarmResults = ValidatorUtil.GetStockAlarmExList(CombinationSaleBackBillEntity.ModifyAuditBill, CombinationSaleBackBillEntity.BillNumberId, CombinationSaleBackBillEntity.BillType, list, 1);
            // The stock confirmation is raised only when CheckIndex is −1 and at least one alarm
            // came back.
            if (alarmResults != null && alarmResults.Count > 0 && CombinationSaleBackBillEntity.CheckIndex == -1)
            {
                BillHandleResultException.ThrowConfirmWithDtSkip(true, string.Empty, TelriDor.Web.Core.Billings.MsgType.库存量不足, alarmResults.ToDataTable(), -999);
            }
        }

        /// <summary>
        /// 检查订单相关
        /// </summary>
        void CheckOrder()
        {
            if (!CombinationSaleBackBillEntity.Draft)
            {
                //判断是否只有销售订单的销售单才可以过账
                foreach (CombinationSaleBackBillDetailEntity item in CombinationSaleBackBillEntity.Details)
                {
                    // With OrderToSaleBillAudit on, every row must come from an order; an
                    // OrderBillID of −1 marks a row with no order.
                    if (UserConfigSetting.OrderToSaleBillAudit)
                    {
                        BillHandleResultException.ThrowError(item.OrderBillID == -1, string.Format("当前系统配置中设置了“只有通过引用订单的销售出库单才允许过账”   \n\n单据第 [{0}] 行商品【{1}】不是引用订单的记录，请删除该记录后继续！", item.__RowIndex + 1, item.FullName));
                    }
                    // A referenced order line must still exist in Bill_Combin_OrderBill, otherwise
                    // an error reports it as deleted or changed.
                    if (item.OrderBillID > -1)
                    {
                        object orderbillid = DbContext.QueryFirstOrDefault("SELECT TOP 1 1 FROM Bill_Combin_OrderBill WHERE ID=@orderid", new { orderid = item.OrderBillID }, DbContext.Transaction);
                        BillHandleResultException.ThrowError(orderbillid == null, string.Format("单据第 [{0}] 行商品引用的订单记录已被删除或修改，请确认后重试！", item.__RowIndex + 1));
                    }

                    // Quantities are added across all rows that reference the same order line
                    // before being compared with its uncompleted quantity. For example, two rows
                    // of 4 and 6 give 10. The helper's message text is put into the error.
                    if (UserConfigSetting.CheckSaleQty && item.OrderBillID != -1)
                    {
                        decimal billqty = 0m;
                        foreach (CombinationSaleBackBillDetailEntity item2 in CombinationSaleBackBillEntity.Details)
                        {
                            if (item2.OrderBillID == item.OrderBillID)
                            {
                                billqty += item2.Qty;
                            }
                        }
                        decimal orderqty = ValidatorUtil.GetUncompletedQty(CombinationSaleBackBillEntity.BillType, item.OrderBillID);
                        string msg = string.Empty;
                        BillHandleResultException.ThrowError(!ValidatorUtil.ControlQtyCondition(CombinationSaleBackBillEntity.BillType, billqty, orderqty, out msg), string.Format("第【{0}】行商品【{1}】销售数量【{2}】未完成订单数量，不能过账！", item.__RowIndex + 1, item.FullName, msg));
                    }
                }
            }
        }

        /// <summary>
        /// 检查单据日期
        /// </summary>
        private void CheckBillDate()
        {
            foreach (CombinationSaleBackBillDetailCombinationEntity item in CombinationSaleBackBillEntity.DetailsCombination)
            {
                // Only combination lines that point to a sale bill, BillNumberId > 0, are checked
                // against that bill's date in Bill_SaleIndex.
                if (item.BillNumberId > 0)
                {
                    BillHandleResultException.ThrowError(ValidatorUtil.CheckOldBillDate("Bill_SaleIndex", item.BillNumberId, CombinationSaleBackBillEntity.BillDate), string.Format("组合品销售退货单录单日期必须大于组合品销售出库单录单日期，请确认后重试！"));
                }
            }
        }

        /// <summary>
        /// 检查序列号
        /// </summary>
        private void CheckSeriaDetails()
        {
            bool isUnitBase = false;
            foreach (CombinationSaleBackBillDetailEntity item in CombinationSaleBackBillEntity.Details)
            {
                // isUnitBase is true when the row's MUID equals its UID. It is passed with the
                // row's serial data and quantity; the last four flags are fixed at false.
                isUnitBase = item.MUID == item.UID ? true : false;
                ValidatorUtil.CheckSeriaDetails(CombinationSaleBackBillEntity.IsIni, CombinationSaleBackBillEntity.Draft, CombinationSaleBackBillEntity.BillType, item.PID, item.FullName, item.Serial, item.__RowIndex, isUnitBase, item.Qty, false, false, false, false);
            }
        }

        /// <summary>
        /// 检查信用余额
        /// </summary>
        private void CheckArLimit()
        {
            decimal AR = 0m;
            decimal ARLimit = 0m;
            // The helper fills in the current receivable AR and the credit limit for the BID and
            // SID through ref parameters.
            ValidatorUtil.AchieveARValue(CombinationSaleBackBillEntity.BID, CombinationSaleBackBillEntity.SID, ref AR, ref ARLimit);
            // Details.Count × 3 is the skip index used by this credit confirmation, so the check
            // is skipped once CheckIndex equals it.
            if (CombinationSaleBackBillEntity.CheckIndex != CombinationSaleBackBillEntity.Details.Count * 3)
            {
                // The receivable after posting is total + AR − received − preferential. For
                // example, 500 + 1000 − 200 − 0 = 1300, which exceeds a limit of 1200. A negative
                // limit and opening bills are never checked.
                decimal aftermovingAr = CombinationSaleBackBillEntity.TotalMoney + AR - CombinationSaleBackBillEntity.TotalInMoney - CombinationSaleBackBillEntity.PreferenceMoney;
                // With the matching save or post permission, going over the limit is only a
                // confirmation; without it, it is an error whose text names the cancelled
                // operation.
                if ((CombinationSaleBackBillEntity.Draft && LimitSetting.LIMIT_OVER_CREDIT_SALEBILL_SAVE) || (!CombinationSaleBackBillEntity.Draft && LimitSetting.LIMIT_OVER_CREDIT_SALEBILL_PASS))
                {
                    BillHandleResultException.ThrowConfirmWithSkip(ARLimit >= 0 && aftermovingAr > ARLimit && !this.CombinationSaleBackBillEntity.IsIni, string.Format("本张单据如果过账，那么对结算单位的应收金额（{0} 元）将超过他的信用额度（{1}）！\n\n", aftermovingAr.ToTotalDiaplay(), ARLimit.ToTotalDiaplay()), TelriDor.Web.Core.Billings.MsgType.應收帳款超過信用額度過帳, this.CombinationSaleBackBillEntity.Details.Count * 3);
                }
                else
                {
                    if (ARLimit >= 0 && aftermovingAr > ARLimit && !this.CombinationSaleBackBillEntity.IsIni)
                    {
                        BillHandleResultException.ThrowError(string.Format("本张单据如果过账，那么对结算单位的应收金额（{0} 元）将超过他的信用额度（{1}）！\n\n {2}操作将被取消，退回到单据编辑页面", aftermovingAr.ToTotalDiaplay(), ARLimit.ToTotalDiaplay(), CombinationSaleBackBillEntity.Draft ? "保存" : "过账"));
                    }
                }
            }
        }

        /// <summary>
        /// 验证成本价
        /// </summary>
        private void ValidateCostPrice()
        {
            // With Costing 4, rows are gathered only when their CostingMethod is 1 or 3. With
            // Costing 1 or 3, every row is gathered. In both cases a row must have GoodsCostPrice
            // −1 and no hand-entered cost price. Other Costing values skip this check.
            if (UserConfigSetting.Costing == 4)
            {
                if (CombinationSaleBackBillEntity.Details != null && CombinationSaleBackBillEntity.Details.Count > 0)
                {
                    List<CostPriceEntity> costPriceTable = new List<CostPriceEntity>();
                    foreach (CombinationSaleBackBillDetailEntity item in this.CombinationSaleBackBillEntity.Details)
                    {
                        if (item.GoodsCostPrice == -1 && !item.IsInputCostPrice)
                        {
                            if (item.CostingMethod == 1 || item.CostingMethod == 3)
                            {
                                ValidatorUtil.AppendCostPriceToTable(costPriceTable, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.CargoID);
                            }
                        }
                    }
                    // The table goes to the shared cost-price check together with the bill's ID,
                    // type, SID and date, even when no row was gathered.
                    ValidatorUtil.ValidateCostPrice(costPriceTable, CombinationSaleBackBillEntity.BillNumberId, CombinationSaleBackBillEntity.BillType, CombinationSaleBackBillEntity.SID, CombinationSaleBackBillEntity.BillDate);
                }
            }
            else if (UserConfigSetting.Costing == 1 || UserConfigSetting.Costing == 3)
            {
                if (CombinationSaleBackBillEntity.Details != null && CombinationSaleBackBillEntity.Details.Count > 0)
                {
                    List<CostPriceEntity> costPriceTable = new List<CostPriceEntity>();
                    foreach (CombinationSaleBackBillDetailEntity item in this.CombinationSaleBackBillEntity.Details)
                    {
                        if (item.GoodsCostPrice == -1 && !item.IsInputCostPrice)
                        {
                            ValidatorUtil.AppendCostPriceToTable(costPriceTable, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.CargoID);
                        }
                    }
                    ValidatorUtil.ValidateCostPrice(costPriceTable, CombinationSaleBackBillEntity.BillNumberId, CombinationSaleBackBillEntity.BillType, CombinationSaleBackBillEntity.SID, CombinationSaleBackBillEntity.BillDate);
                }
            }
        }
        #endregion
    }
}
