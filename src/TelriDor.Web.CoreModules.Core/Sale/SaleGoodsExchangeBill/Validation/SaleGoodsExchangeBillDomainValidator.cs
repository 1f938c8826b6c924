/*
 * Validates a sales goods-exchange bill before it is saved, using the bill entity passed to the
 * constructor and a CommonDomainValidator that shares the same DbContext. ProcessValidation runs
 * the header checks, then the detail checks (returned-in lines first, then shipped-out lines),
 * then the payment and total checks, and last the pre-save header check. A failed check calls a
 * BillHandleResultException helper: ThrowError blocks the save, while the ThrowConfirm variants
 * ask the user to confirm and carry a skip index. On a resubmitted bill the entity's CheckIndex is
 * compared with these indexes, so prompts the user has already answered are not raised again.
 * PassProcessValidation and ValidateVirtualStockAfterSave are separate entry points, used at
 * posting and after saving.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Sale.SaleGoodsExchangeBill.Domain;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleGoodsExchangeBill.Validation
{
    /// <summary>
    /// Holds one bill and checks it. Every check reads SaleGoodsExchangeBillEntity,
    /// UserConfigSetting and LimitSetting, and some also query the database inside
    /// DbContext.Transaction.
    /// </summary>
    public class SaleGoodsExchangeBillDomainValidator : ISaleGoodsExchangeBillDomainValidator, IDomainValidator
    {
        // 数据库连接对象
        protected DbContext DbContext { get; set; }
        /// <summary>
        /// The bill under validation. It is set once in the constructor, and every check reads its
        /// header flags (Draft, IsIni, CheckIndex) and its two detail lists.
        /// </summary>
        protected SaleGoodsExchangeBillEntity SaleGoodsExchangeBillEntity { get; set; }
        /// <summary>
        /// Holds the shared bill checks. It is built in the constructor on the same DbContext, so
        /// its queries run on the same connection as the queries in this class.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        public SaleGoodsExchangeBillDomainValidator(DbContext dbContext, SaleGoodsExchangeBillEntity saleGoodsExchangeBillEntity)
        {
            this.DbContext = dbContext;
            this.SaleGoodsExchangeBillEntity = saleGoodsExchangeBillEntity;
            // Created here rather than injected, so the helper always uses the context this
            // validator was given.
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// The order matters because a check that throws ends the run. Header errors such as a
        /// duplicate code are therefore reported before any per-line prompt is raised.
        /// </summary>
        public void ProcessValidation()
        {
            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// Checks the bill header: account rules, bill-code uniqueness, account items, trading
        /// unit, bill date, opening-balance entry and header discount.
        /// </summary>
        public void CheckBillIndex()
        {
            //调账类公共检查
            ValidatorUtil.CheckValidateAccount();
            //检查单据编号
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                // 草稿且过账时生成编号的，编号在过账时检查
                if (!SaleGoodsExchangeBillEntity.Draft || UserConfigSetting.BillCodeCreateTime != "2")
                {
                    // Operator precedence reads this as (AlertBillCodeRepeat && Draft) || !Draft.
                    // A posted bill is always checked here, and a draft only when repeat alerts
                    // are on. A draft with alerts off falls through to the else-if branch.
                    if (UserConfigSetting.AlertBillCodeRepeat && SaleGoodsExchangeBillEntity.Draft || !SaleGoodsExchangeBillEntity.Draft)
                    {
                        // IfBillCode chooses between the plain duplicate-code check and the
                        // variant that asks for confirmation.
                        if (!UserConfigSetting.IfBillCode)
                        {
                            ValidatorUtil.CheckBillCode(SaleGoodsExchangeBillEntity.BillType, SaleGoodsExchangeBillEntity.BillCode, SaleGoodsExchangeBillEntity.BillNumberId);
                        }
                        else
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(SaleGoodsExchangeBillEntity.BillType, SaleGoodsExchangeBillEntity.BillCode, SaleGoodsExchangeBillEntity.BillNumberId);
                        }
                    }
                    else if (!UserConfigSetting.AlertBillCodeRepeat && SaleGoodsExchangeBillEntity.Draft)
                    {
                        // Reached only for a draft when repeat alerts are off. The auto variant is
                        // used in this case instead of the two checks above.
                        ValidatorUtil.CheckBillCodeWithAuto(SaleGoodsExchangeBillEntity.BillType, SaleGoodsExchangeBillEntity.BillCode, SaleGoodsExchangeBillEntity.BillNumberId);
                    }
                }
            }
            //检查账号明细
            ValidatorUtil.CheckAcItems(SaleGoodsExchangeBillEntity.ARAPACID, SaleGoodsExchangeBillEntity.SID);
            //检查往来单位
            ValidatorUtil.CheckCid(SaleGoodsExchangeBillEntity.ARAPACID, SaleGoodsExchangeBillEntity.SID, SaleGoodsExchangeBillEntity.CID);
            //调账类公共检查
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(SaleGoodsExchangeBillEntity.SID, SaleGoodsExchangeBillEntity.IsIni, SaleGoodsExchangeBillEntity.BillDate, SaleGoodsExchangeBillEntity.Draft, SaleGoodsExchangeBillEntity.BillType);
            //检查录入期初日期
            ValidatorUtil.CheckIsiniBill(SaleGoodsExchangeBillEntity.IsIni, SaleGoodsExchangeBillEntity.SID, SaleGoodsExchangeBillEntity.BillNumberId, SaleGoodsExchangeBillEntity.BillType);
            // 折扣检查
            ValidatorUtil.CheckDiscount(SaleGoodsExchangeBillEntity.BillType, SaleGoodsExchangeBillEntity.Discount);
        }

        /// <summary>
        /// The inOrOut argument is 0 for the returned-in lines and 1 for the shipped-out lines, and
        /// it selects the row label used in error messages. The in side checks only the serial
        /// count. The out side checks stock quantity and direction for serials, compares its date
        /// with the original sale, and checks the minimum sale price.
        /// </summary>
        public void CheckBillDetails()
        {
            //采销类商品折扣下限检查
            CheckBuyOrSaleMinDiscount(SaleGoodsExchangeBillEntity.DetailsIn);
            //公共检查
            CheckCommonDetails(SaleGoodsExchangeBillEntity.DetailsIn, 0);
            //序列号检查
            CheckSeriaDetails(SaleGoodsExchangeBillEntity.DetailsIn, true, false, false);
            //检查库存数量
            CheckStockQty(SaleGoodsExchangeBillEntity.Draft, SaleGoodsExchangeBillEntity.IsIni, SaleGoodsExchangeBillEntity.DetailsIn, 0);

            //采销类商品折扣下限检查
            CheckBuyOrSaleMinDiscount(SaleGoodsExchangeBillEntity.DetailsOut);
            //公共检查
            CheckCommonDetails(SaleGoodsExchangeBillEntity.DetailsOut, 1);
            //换货单入库单据日期不能大于换货单出库单据日期检查
            CheckBillDate();
            //序列号检查
            CheckSeriaDetails(SaleGoodsExchangeBillEntity.DetailsOut, false, true, true);
            //最低销售价检查
            CheckSalePrice();
            //检查库存数量
            CheckStockQty(SaleGoodsExchangeBillEntity.Draft, SaleGoodsExchangeBillEntity.IsIni, SaleGoodsExchangeBillEntity.DetailsOut, 1);

            // 虚拟货位库存检查
            if (UserConfigSetting.isVirtualStock)
            {
                // VirtualStockBillType is a comma-separated list of bill types, and the bill's
                // type is matched as its integer text. For example, the list "5,11" with a bill
                // type of 11 runs the check.
                if (UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)SaleGoodsExchangeBillEntity.BillType).ToString()))
                {
                    // The Draft flag is inverted and turned into a digit, so a posted bill looks
                    // for "1" and a draft looks for "0" in the comma-separated DraftPosting list.
                    if (UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(SaleGoodsExchangeBillEntity.Draft)).ToString()))
                    {
                        // Opening-balance bills, bills with an empty or null out list, and bills
                        // flagged SkipVirtualStock are not checked.
                        if (!SaleGoodsExchangeBillEntity.IsIni && SaleGoodsExchangeBillEntity.DetailsOut != null && SaleGoodsExchangeBillEntity.DetailsOut.Count > 0 && !SaleGoodsExchangeBillEntity.SkipVirtualStock)
                        {
                            List<VirtualStockEntity> virtualStockEntities = new List<VirtualStockEntity>();

                            foreach (SaleGoodsExchangeBillDetailEntity item in SaleGoodsExchangeBillEntity.DetailsOut)
                            {
                                // Adds one entry per shipped-out line: location, product, batch
                                // dates, item, goods number, cargo, quantity, both unit ids and
                                // cost price.
                                ValidatorUtil.AppendVirtualToTable(virtualStockEntities, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.CargoID, item.Qty, item.UID, item.MUID,item.GoodsCostPrice);
                            }
                            // The whole list is checked in one call against this bill's id and
                            // numeric type.
                            ValidatorUtil.CheckVirtualStock(SaleGoodsExchangeBillEntity.BillNumberId, (int)SaleGoodsExchangeBillEntity.BillType, virtualStockEntities);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the closing checks: preference (discount) money against the maker, received money
        /// against the bill total, and the exchange rate against the foreign and local totals.
        /// </summary>
        public void CheckBillEnd()
        {
            // 收款检查
            ValidatorUtil.CheckPreferenceMoney(SaleGoodsExchangeBillEntity.PreferenceMoney, SaleGoodsExchangeBillEntity.NPreferenceMoney, SaleGoodsExchangeBillEntity.Maker);
            //检查付款总额金额
            CheckOutOfPayMoney();
            // 汇率检查
            ValidatorUtil.CheckRate(SaleGoodsExchangeBillEntity.Rate, SaleGoodsExchangeBillEntity.TotalMoney, SaleGoodsExchangeBillEntity.NTotalMoney, SaleGoodsExchangeBillEntity.TotalInMoney, SaleGoodsExchangeBillEntity.NTotalInMoney);
        }

        // 换货单入库单据日期不能大于换货单出库单据日期检查
        private void CheckBillDate()
        {
            // Only returned-in lines linked to an earlier sale (OldBillNumberID > 0) are checked.
            // The check is made against the Bill_SaleIndex record with this bill's date.
            foreach (SaleGoodsExchangeBillDetailEntity detailIn in SaleGoodsExchangeBillEntity.DetailsIn)
            {
                if (detailIn.OldBillNumberID > 0)
                {
                    // The result of CheckOldBillDate is used as the error condition, so the save
                    // stops on the first linked line for which it returns true.
                    BillHandleResultException.ThrowError(ValidatorUtil.CheckOldBillDate("Bill_SaleIndex", detailIn.OldBillNumberID, SaleGoodsExchangeBillEntity.BillDate), string.Format("销售换货单录单日期必须大于销售出库单录单日期，请确认后重试！"));
                }
            }
        }

        // 检查付款总额金额
        private void CheckOutOfPayMoney()
        {
            // Opening-balance bills carry no payment, so this check is skipped for them.
            if (SaleGoodsExchangeBillEntity.IsIni)
            {
                return;
            }
            //收款不能控制
            if (UserConfigSetting.PaymentSreceived == 1)
            {
                // When PaymentSreceived is 1, received money is not limited by the bill total.
                return;
            }

            // For a positive or zero total, received money must be zero or more, and total minus
            // received minus preference must not go below zero. For example, total 100, received
            // 80 and preference 30 gives -10, which is an error.
            if (SaleGoodsExchangeBillEntity.NTotalMoney >= 0)
            {
                BillHandleResultException.ThrowError(SaleGoodsExchangeBillEntity.NTotalInMoney < 0, "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");
                if (SaleGoodsExchangeBillEntity.NTotalMoney - SaleGoodsExchangeBillEntity.NTotalInMoney - SaleGoodsExchangeBillEntity.NPreferenceMoney < 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                    return;
                }
            }
            else
            {
                // This mirrors the positive case. For a negative total, received money must be
                // zero or less. For example, total -100, received -80 and preference -30 gives 10,
                // which is above zero and an error.
                BillHandleResultException.ThrowError(SaleGoodsExchangeBillEntity.NTotalInMoney > 0, "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");
                if (SaleGoodsExchangeBillEntity.NTotalMoney - SaleGoodsExchangeBillEntity.NTotalInMoney - SaleGoodsExchangeBillEntity.NPreferenceMoney > 0)
                {
                    BillHandleResultException.ThrowError(("系统控制单据上的收付款不能大于本单金额，请确认后重试！"));
                }
            }
        }

        // 采销类商品折扣下限检查
        private void CheckBuyOrSaleMinDiscount(List<SaleGoodsExchangeBillDetailEntity> details)
        {
            // The employee's lower discount bound is always looked up for this fixed type,
            // whatever the bill's own type is.
            int billType = 2; // 类型 0:购货订单 1:购货单 2:销售订单 3:销售出库单
            // Looks up the current session employee's minimum discount. A result of 0 means no
            // lower bound, so every line passes.
            decimal minDiscount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, billType);
            if (minDiscount == 0)
            {
                return;
            }

            // Rows are collected for every line below the bound, so a single confirmation lists
            // all of them instead of stopping at the first.
            DataTable dt = ValidatorUtil.CreateMinDiscountTable();

            for (int i = 0; i < details.Count; i++)
            {
                SaleGoodsExchangeBillDetailEntity detail = details[i];
                if (detail.Discount < minDiscount)
                {
                    DataRow row = dt.NewRow();
                    // The row number is shown 1-based, as in all other messages in this class.
                    row["RowIndex"] = detail.__RowIndex + 1;
                    row["PtypeCode"] = detail.UserCode;
                    row["PtypeFullName"] = detail.FullName;
                    // Both discounts are formatted with the discount digit setting, so the user
                    // sees the same precision as on the bill.
                    row["MinDiscount"] = DigitConfigSetting.FormaDigit(minDiscount, DigitType.Discount);
                    row["Discount"] = DigitConfigSetting.FormaDigit(detail.Discount, DigitType.Discount);
                    dt.Rows.Add(row);
                }
            }

            if (dt.Rows.Count > 0)
            {
                // The guard above makes the condition always true here. The prompt carries the
                // table under MsgType.BillCheckMinDiscount.
                BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.BillCheckMinDiscount, dt);
            }
        }

        // 公共检查
        private void CheckCommonDetails(List<SaleGoodsExchangeBillDetailEntity> details, int inOrOut)
        {
            // The label names the in or out body in every message below, so the user can tell
            // which of the two lists a row number belongs to.
            string inOrOutText = "单据" + (inOrOut == 1 ? "出库表体" : "入库表体");

            // 检查遍历循环
            foreach (SaleGoodsExchangeBillDetailEntity detail in details)
            {
                // Gift lines are allowed only when the sale limit permits gift input.
                if (Convert.ToBoolean(detail.IsGift) && !LimitSetting.LIMIT_SALE_ALLOW_INPUTGIT)
                {
                    BillHandleResultException.ThrowError((string.Format("单据第[{0}]行中存在赠品商品，请确认后重试！", detail.__RowIndex + 1)));
                }

                // Unless zero prices are permitted, a non-gift line fails if any one of its six
                // N-prefixed price or amount fields is zero.
                if (!Convert.ToBoolean(detail.IsGift) && !LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO)
                {
                    if (detail.NMPrice == 0 || detail.NTotal == 0 || detail.NDiscountTotal == 0 || detail.NMDiscountPrice == 0 || detail.NMTaxPrice == 0 || detail.NTaxTotal == 0)
                    {
                        BillHandleResultException.ThrowError((string.Format("单据第[{0}]行商品的单价或金额为零，请确认后重试！", detail.__RowIndex + 1)));
                    }
                }

                // 数量不能 0 或 负数 
                BillHandleResultException.ThrowError((detail.Qty <= 0), string.Format("{1}第{0}行的商品，数量不能为 0 或负数，请确认后重试！", detail.__RowIndex + 1, inOrOutText));

                // 金额字段不允许出现负值
                if (detail.Total < decimal.Zero || detail.Discount < decimal.Zero || detail.TaxTotal < decimal.Zero)
                {
                    // Negative Total, Discount or TaxTotal values are rejected outright, because a
                    // line's direction comes from which list it is in, not from its sign.
                    BillHandleResultException.ThrowError((string.Format("{1}第{0}行的商品，存在金额为负数的情况，请确认后重试！", detail.__RowIndex + 1, inOrOutText)));
                }

                // 价格字段不允许出现负值
                if (detail.Price < decimal.Zero || detail.DiscountPrice < decimal.Zero || detail.TaxPrice < decimal.Zero)
                {
                    BillHandleResultException.ThrowError((string.Format("{1}第{0}行的商品，存在价格为负数的情况，请确认后重试！", detail.__RowIndex + 1, inOrOutText)));
                }

                // 金额和价格中不能零和非零同时存在 
                if (!((detail.Total != 0) && (detail.DiscountTotal != 0) && (detail.TaxTotal != 0)))
                {
                    if ((detail.Total == 0) && (detail.DiscountTotal == 0) && (detail.TaxTotal == 0))
                    {
                        // 全0
                        // Pass;
                    }
                    else
                    {
                        BillHandleResultException.ThrowError((string.Format("{1}第{0}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1, inOrOutText)));
                    }
                }

                // The same all-or-nothing rule applies to Price, DiscountPrice and TaxPrice.
                if (!((detail.Price != 0) && (detail.DiscountPrice != 0) && (detail.TaxPrice != 0)))
                {
                    // 至少一个 = 0
                    // 全0
                    if ((detail.Price == 0) && (detail.DiscountPrice == 0) && (detail.TaxPrice == 0))
                    {
                        // Pass;
                    }
                    else
                    {
                        BillHandleResultException.ThrowError((string.Format("{1}第{0}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1, inOrOutText)));
                    }
                }

                // 以辅助单位为单位换算检查：打印和单据录入金额有1个单位尾数的误差；原先置为3个单位的尾数误差，现改为100%
                if ((detail.NDiscountTotal != decimal.Zero) && (Math.Abs(((detail.MQty * detail.NMDiscountPrice / detail.NDiscountTotal) - 1) * 100) > UserConfigSetting.BillMoneyBalance))
                {
                    // The deviation is |MQty × NMDiscountPrice / NDiscountTotal − 1| × 100
                    // percent, compared with BillMoneyBalance. For example, 3 × 10 against 29
                    // gives about 3.45%, which fails if the balance is 3. A zero total skips the
                    // check, which avoids dividing by zero.
                    BillHandleResultException.ThrowError((string.Format("{1}第{0}行的商品，（数量×单价）与金额相差大于{2}％，请确认后重试！", detail.__RowIndex + 1, inOrOutText, UserConfigSetting.BillMoneyBalance)));
                }
                // 以基本计量单位为单位换算检查
                if ((detail.Total != decimal.Zero) && (Math.Abs(((detail.Qty * detail.Price / detail.Total) - 1) * 100) > UserConfigSetting.BillMoneyBalance))
                {
                    BillHandleResultException.ThrowError((string.Format("{1}第{0}行的商品，基本单位（数量×单价）与金额相差大于{2}％，请确认后重试！", detail.__RowIndex + 1, inOrOutText, UserConfigSetting.BillMoneyBalance)));
                }

                // This applies the same percentage test to the base-unit quantity, discounted
                // price and discounted total.
                if ((detail.DiscountTotal != decimal.Zero) && (Math.Abs(((detail.Qty * detail.DiscountPrice / detail.DiscountTotal) - 1) * 100) > UserConfigSetting.BillMoneyBalance))
                {
                    BillHandleResultException.ThrowError((string.Format("{1}第{0}行的商品，基本单位（数量×折后单价）与折后金额相差大于{2}％，请确认后重试！", detail.__RowIndex + 1, inOrOutText, UserConfigSetting.BillMoneyBalance)));
                }

                // This applies the same percentage test to the base-unit quantity, tax-inclusive
                // price and tax-inclusive total.
                if ((detail.TaxTotal != decimal.Zero) && (Math.Abs(((detail.Qty * detail.TaxPrice / detail.TaxTotal) - 1) * 100) > UserConfigSetting.BillMoneyBalance))
                {
                    BillHandleResultException.ThrowError((string.Format("{1}第{0}行的商品，基本单位（数量×含税单价）与价税合计相差大于{2}％，请确认后重试！", detail.__RowIndex + 1, inOrOutText, UserConfigSetting.BillMoneyBalance)));
                }

                // This is an absolute test, not a percentage. Tax is treated as a percent, so a
                // discounted total of 200 at 13 expects 26, and a TaxMoney of 26.6 fails because
                // it is 0.6 away.
                if ((detail.TaxTotal != decimal.Zero) && (Math.Abs(detail.TaxMoney - (detail.DiscountTotal * detail.Tax / 100)) > 0.5m))
                {
                    BillHandleResultException.ThrowError((string.Format("{1}单据第{0}行的商品，更改后的税额与折后金额*税率的值相差大于0.5，请确认后重试！", detail.__RowIndex + 1, inOrOutText)));
                }

                // 检查大小单位数量必须相等:非双计量模式或辅助单位的换算比为1时进行检查
                if (!UserConfigSetting.DoubleUnit || detail.MUnitRate == 1)
                {
                    // DoubleUnit = 双计量 ; 基本计量单位 与 辅助办计量单位的 数量不相等。联系软件管理员
                    if (detail.MQty != detail.Qty)
                    {
                        // Outside double-unit mode, or when the unit rate is 1, the auxiliary
                        // quantity must equal the base quantity exactly.
                        BillHandleResultException.ThrowError((string.Format("{2}第{0}行商品【{1}】基本单位数量和大单位数量不相等，请修改数量重新保存！", detail.__RowIndex + 1, detail.FullName, inOrOutText)));
                    }
                }
            }
        }

        // 检查最高采购进价
        private void CheckBuyPrice()
        {
            // Holds the top purchase price for the current line. It is compared with the line
            // price below, and a value of zero means no limit applies.
            decimal topBuyPrice = 0;

            for (int i = 0; i < SaleGoodsExchangeBillEntity.DetailsIn.Count; i++)
            {
                SaleGoodsExchangeBillDetailEntity detail = SaleGoodsExchangeBillEntity.DetailsIn[i];
                // When TopBuyPriceCheck equals OK, no price lookup is made for the line.
                if (UserConfigSetting.TopBuyPriceCheck == (int)ProductValidCode.OK)// 关闭检查
                {
                }
                else
                {
                    // 检查启用供应商进价
                    bool enableSupplierPrice = false;
                    // The trading unit's pricetype flag decides whether the top price comes from
                    // the unit-specific price table or from the general product price table.
                    dynamic priceType = DbContext.QueryFirstOrDefault("SELECT pricetype FROM Bas_stype WHERE SID=@SID", new { SID = SaleGoodsExchangeBillEntity.SID }, DbContext.Transaction);
                    if (priceType != null)
                    {
                        enableSupplierPrice = Convert.ToBoolean(priceType.pricetype);
                    }


                    // 检查 供应商进价 或 供应商最高进价
                    string sqlString = "select TOP 1 topbuyprice from bas_ptype_price where PID=@PID and IsBaseUnitID=1";
                    if (enableSupplierPrice)
                    {
                        sqlString = "select TOP 1 topbuyprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                    }

                    // Only the base-unit price row is read. A missing row gives 0, which disables
                    // the comparison at the check below.
                    dynamic topBuyPricetype = DbContext.QueryFirstOrDefault(sqlString, new { PID = detail.PID, SID = SaleGoodsExchangeBillEntity.SID }, DbContext.Transaction);
                    if (topBuyPricetype == null)
                    {
                        topBuyPrice = default(decimal);
                    }
                    else
                    {
                        topBuyPrice = topBuyPricetype.topbuyprice;
                    }
                }

                string topBuyPriceDisplay = string.Empty;
                // Without the top-price permission the value is masked as "****". Otherwise it is
                // formatted for display.
                if (!(LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE))
                {
                    topBuyPriceDisplay = "****";
                }
                if (topBuyPriceDisplay != "****")
                {
                    topBuyPriceDisplay = topBuyPrice.ToPriceDisplay();
                }
                // CheckIndex is -1 when no prompt has been answered. Otherwise only rows after the
                // confirmed one are checked. For example, CheckIndex -999 (row 0 confirmed) skips
                // row 0 and checks row 1, because -999 < -998.
                if (SaleGoodsExchangeBillEntity.CheckIndex == -1 || SaleGoodsExchangeBillEntity.CheckIndex < i - 999)
                {
                    string errstr = "";
                    // HighControlPrice picks which price is compared: the list price, the
                    // discounted price, or otherwise the tax-inclusive price.
                    decimal price = UserConfigSetting.HighControlPrice == HighLowControlPrice.Price ? detail.Price : (UserConfigSetting.HighControlPrice == HighLowControlPrice.DiscountPrice ? detail.DiscountPrice : detail.TaxPrice);
                    if (UserConfigSetting.TopBuyPriceCheck != (int)ProductValidCode.OK && topBuyPrice != decimal.Zero && price > topBuyPrice)
                    {
                        errstr += string.Format("◆ {2}（ {0}  元）高于最高进价（ {1}  元）！\n\n", price.ToPriceDisplay(), topBuyPriceDisplay, UserConfigSetting.HighControlPrice == 0 ? "采购单价" : (UserConfigSetting.HighControlPrice == HighLowControlPrice.DiscountPrice ? "折后单价" : "含税单价"));
                    }

                    // In NOTOK mode an over-limit price blocks the save.
                    BillHandleResultException.ThrowError(!string.IsNullOrEmpty(errstr) && UserConfigSetting.TopBuyPriceCheck == (int)ProductValidCode.NOTOK, string.Format("单据第{0}行商品【{1}】：\n{2}\n 不允许保存", detail.__RowIndex + 1, detail.FullName, errstr));

                    // In Tips or OK mode the user is asked to confirm. The skip index i − 999 lets
                    // a resubmission continue past this row.
                    BillHandleResultException.ThrowConfirmWithSkip(!string.IsNullOrEmpty(errstr) && (UserConfigSetting.TopBuyPriceCheck == (int)ProductValidCode.Tips || UserConfigSetting.TopBuyPriceCheck == (int)ProductValidCode.OK), string.Format("单据第{0}行商品【{1}】：\n\n{2}", detail.__RowIndex + 1, detail.FullName, errstr), MsgType.BillCheckTopBuyPrice, i - 999);
                    // In Later mode the prompt uses its own message type but the same skip index.
                    BillHandleResultException.ThrowConfirmWithSkip(!string.IsNullOrEmpty(errstr) && UserConfigSetting.TopBuyPriceCheck == (int)ProductValidCode.Later, string.Format("单据第{0}行商品【{1}】：\n\n{2}", detail.__RowIndex + 1, detail.FullName, errstr), MsgType.BillCheckTopBuyPriceLast, i - 999);
                }
            }
        }

        // 检查最高进价(销售出库)
        private void CheckSalePrice()
        {
            // Runs on the shipped-out lines only. A zero price on a non-gift line is rejected
            // unless the limit setting allows it.
            for (int i = 0; i < SaleGoodsExchangeBillEntity.DetailsOut.Count; i++)
            {
                SaleGoodsExchangeBillDetailEntity detail = SaleGoodsExchangeBillEntity.DetailsOut[i];
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO)
                {
                    BillHandleResultException.ThrowError((!detail.IsGift && detail.NPrice == 0), "非赠品商品单价不能为0！");
                }

                decimal currCostPrice = 0;
                {
                    // For costing method 3 the line's own GoodsCostPrice is used. Otherwise the
                    // cost is the stock average SUM(CostTotal)/SUM(QTY) for the product and
                    // location, with a zero quantity sum giving 0. For example, a cost total of
                    // 300 over 20 units gives 15.
                    if (detail.CostingMethod != 3)
                    {
                        // 查询仓库平均成本
                        dynamic goodsCostPricetype = DbContext.QueryFirstOrDefault(@"SELECT TOP 1 CostPrice = CAST(ISNULL(CAST(SUM(CostTotal) AS NUMERIC(28,8))/CASE WHEN SUM(QTY)=0 THEN NULL ELSE SUM(QTY) END,0) AS numeric(28,8)) FROM Main_GoodsStocks WHERE PID=@PID and KID=@KID", new { PID = detail.PID, KID = detail.KID }, DbContext.Transaction);
                        if (goodsCostPricetype == null)
                        {
                            currCostPrice = 0;
                        }
                        else
                        {
                            currCostPrice = (decimal)goodsCostPricetype.CostPrice;
                        }
                    }
                    else
                    {
                        currCostPrice = detail.GoodsCostPrice;
                    }
                }

                // The lower-cost check runs only when posting, and only for non-gift lines on a
                // bill not flagged CostSale. The "过账" label is passed through for its message.
                if (!SaleGoodsExchangeBillEntity.Draft && !SaleGoodsExchangeBillEntity.CostSale && !detail.IsGift)
                {
                    ValidatorUtil.ValidLowerCostPrice(detail.IsGift, detail.GoodsCostPrice, detail.DiscountPrice, detail.PID, detail.KID, detail.FullName, detail.CostingMethod, currCostPrice, "过账");
                }
            }
        }

        //检查最小销售价和检查成本倒挂
        private void CheckStockQty(bool draft, bool isini, List<SaleGoodsExchangeBillDetailEntity> details, int inOrOut)
        {
            // 出库单据，检查最小销售、成本倒挂。 入库单不检查
            if (inOrOut == 1)
            {
                // These two values are declared outside the loop and reassigned per line. When the
                // low-price check is off, lowerPrice stays 0 and the comparison at the check below
                // never fires.
                decimal currCostPrice = 0; //商品最高成本价
                decimal lowerPrice = 0; //商品最低价

                string displayCostPrice = string.Empty;

                // Without the cost-price permission the cost display is masked once for all lines.
                // Otherwise it is reformatted per line further down.
                if (!LimitSetting.LIMIT_CHECKCOSTPRICE)
                {
                    displayCostPrice = "****";
                }

                for (int i = 0; i < details.Count; i++)
                {
                    // The skip indexes here are i + 999. For example, CheckIndex 1000 (row 1
                    // confirmed) skips rows 0 and 1 and checks row 2, because 1000 < 1001.
                    if (SaleGoodsExchangeBillEntity.CheckIndex == -1 || SaleGoodsExchangeBillEntity.CheckIndex < i + 999)
                    {
                        SaleGoodsExchangeBillDetailEntity detail = details[i];
                        if (detail.CostingMethod != 3)
                        {
                            // 查询仓库平均成本
                            dynamic goodsCostPricetype = DbContext.QueryFirstOrDefault(@"SELECT TOP 1 CostPrice = CAST(ISNULL(CAST(SUM(CostTotal) AS NUMERIC(28,8))/CASE WHEN SUM(QTY)=0 THEN NULL ELSE SUM(QTY) END,0) AS numeric(28,8)) FROM Main_GoodsStocks WHERE PID=@PID and KID=@KID", new { PID = detail.PID, KID = detail.KID }, DbContext.Transaction);
                            if (goodsCostPricetype == null)
                            {
                                currCostPrice = 0;
                            }
                            else
                            {
                                currCostPrice = (decimal)goodsCostPricetype.CostPrice;
                            }
                        }
                        else
                        {
                            currCostPrice = detail.GoodsCostPrice;
                        }

                        if (UserConfigSetting.LowSalePriceCheck != (int)ProductValidCode.OK)  //关闭检查
                        {
                            // 检查启用供应商进价
                            bool enableSupplierPrice = false;
                            // The minimum sale price comes from the trading unit's price table
                            // when its pricetype flag is set, and from the product price table
                            // otherwise. Only the base-unit row is read, and a missing row gives
                            // 0.
                            dynamic priceTypeObj = DbContext.QueryFirstOrDefault("SELECT pricetype FROM Bas_stype WHERE SID=@SID", new { SID = SaleGoodsExchangeBillEntity.SID }, DbContext.Transaction);
                            if (priceTypeObj != null)
                            {
                                enableSupplierPrice = Convert.ToBoolean(priceTypeObj.pricetype);
                            }

                            // 检查 供应商进价 或 供应商最高进价
                            string sqlString = "select TOP 1 lowsaleprice from bas_ptype_price where PID=@PID and IsBaseUnitID=1";
                            if (enableSupplierPrice)
                            {
                                sqlString = "select TOP 1 lowsaleprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                            }
                            dynamic lowerPricetype = DbContext.QueryFirstOrDefault(sqlString, new { PID = detail.PID, SID = SaleGoodsExchangeBillEntity.SID }, DbContext.Transaction);
                            if (lowerPricetype == null)
                            {
                                lowerPrice = 0;
                            }
                            else
                            {
                                lowerPrice = lowerPricetype.lowsaleprice;
                            }
                        }

                        string strErr = "";

                        string displayLowerPrice = string.Empty;
                        if (!LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE)
                        {
                            displayLowerPrice = "****";
                        }
                        if (displayLowerPrice != "****")
                        {
                            displayLowerPrice = lowerPrice.ToPriceDisplay();
                        }

                        if (displayCostPrice != "****")
                        {
                            displayCostPrice = currCostPrice.ToPriceDisplay();
                        }

                        string err = "";
                        // LowControlPrice picks which price is compared with the minimum: the list
                        // price, the discounted price, or otherwise the tax-inclusive price.
                        decimal price = UserConfigSetting.LowControlPrice == HighLowControlPrice.Price ? detail.Price : (UserConfigSetting.LowControlPrice == HighLowControlPrice.DiscountPrice ? detail.DiscountPrice : detail.TaxPrice);

                        // Gift lines are exempt from the minimum-price test.
                        if (UserConfigSetting.LowSalePriceCheck != (int)ProductValidCode.OK && price < lowerPrice && !detail.IsGift)
                        {
                            err += string.Format("◆ {2}（ {0}  元）低于最低售价（ {1}  元）！\n\n", price.ToPriceDisplay(), displayLowerPrice, UserConfigSetting.LowControlPrice == 0 ? "销售单价" : (UserConfigSetting.LowControlPrice == 1 ? "折后单价" : "含税单价"));
                        }
                        // In NOTOK mode a price below the minimum blocks the save before any cost
                        // or stock message is built.
                        BillHandleResultException.ThrowError(err != string.Empty && UserConfigSetting.LowSalePriceCheck == (int)ProductValidCode.NOTOK, string.Format("单据第{0}行商品【{1}】：\n{2}\n 不允许保存", detail.__RowIndex + 1, detail.FullName, err));

                        //成本检查
                        if (!ValidatorUtil.IsServicePType(Convert.ToInt32(detail.PID)))
                        {
                            // A negative cost is reported, with one exception: on a draft using
                            // Advanced costing (globally or on the line), a cost of exactly -1 is
                            // accepted.
                            if (currCostPrice < decimal.Zero && (!(draft && (UserConfigSetting.Costing == CostMethodCode.Advanced || detail.CostingMethod == CostMethodCode.Advanced) && currCostPrice == -1)))
                            {
                                strErr += string.Format("◆ 成本价（ {0}  元）为负！  \n\n", displayCostPrice);
                            }
                        }
                        bool ifBlanceStock = false;
                        string strStock = "";
                        //检查是否销售低于库存 销售后低于库存告警
                        if (UserConfigSetting.AlertSalePriceUnderGoodsStocks)
                        {
                            // The helper reports through the ref flag whether the stock message
                            // should be shown. The message is added only when the flag is set.
                            strStock = ValidatorUtil.CheckUnderGoodsStocks(detail.CostingMethod, SaleGoodsExchangeBillEntity.IsIni, detail.PID, detail.KID, detail.Qty, ref ifBlanceStock);
                        }
                        // Price, cost and stock messages are joined into one prompt, so the user
                        // confirms a line once.
                        string checkStrAll = err + strErr + (ifBlanceStock ? strStock : "");

                        // In Later mode a low price raises its own message type. Otherwise any
                        // non-empty message raises a general confirmation. Both use skip index i +
                        // 999.
                        BillHandleResultException.ThrowConfirmWithSkip(!string.IsNullOrEmpty(err) && UserConfigSetting.LowSalePriceCheck == (int)ProductValidCode.Later, string.Format("单据第{0}行商品【{1}】：\n\n{2}", detail.__RowIndex + 1, detail.FullName, checkStrAll), MsgType.BillCheckLowerSalePriceLast, i + 999);
                        BillHandleResultException.ThrowConfirmWithSkip(!string.IsNullOrEmpty(checkStrAll), string.Format("单据第{0}行商品【{1}】：\n\n{2}", detail.__RowIndex + 1, detail.FullName, checkStrAll), MsgType.BillConfirm, i + 999);
                    }
                }
            }

            {
                // 新单和删除单据不检查
                if (!SaleGoodsExchangeBillEntity.Draft)
                {
                    // The stock-alarm check runs for non-draft bills on both lists. Each line's
                    // product, location, quantity and row is passed with the bill's in/out side.
                    List<StockAlarmEntity> alarmEntityList = new List<StockAlarmEntity>();
                    foreach (SaleGoodsExchangeBillDetailEntity item in details)
                    {
                        alarmEntityList.Add(new StockAlarmEntity
                        {
                            PID = item.PID,
                            KID = item.KID,
                            Qty = item.Qty,
                            RowIndex = item.__RowIndex,
                            FullName = item.FullName,
                            UserCode = item.UserCode
                        });
                    }
                    List<StockAlarmEntity> stockAlarmExList = ValidatorUtil.GetStockAlarmExList(SaleGoodsExchangeBillEntity.ModifyAuditBill, SaleGoodsExchangeBillEntity.BillNumberId, SaleGoodsExchangeBillEntity.BillType, alarmEntityList, inOrOut);
                    // The in-side alarm is shown only before any prompt has been confirmed, and
                    // its skip index is -999.
                    if (stockAlarmExList != null && stockAlarmExList.Count > 0 && SaleGoodsExchangeBillEntity.CheckIndex == -1 && inOrOut == 0)
                    {
                        BillHandleResultException.ThrowConfirmWithDtSkip(true, string.Empty, MsgType.StockAlarm, stockAlarmExList.ToDataTable(), -999);
                    }
                    if (stockAlarmExList != null && stockAlarmExList.Count > 0)
                    {
                        // The out-side alarm is shown when nothing has been confirmed or the
                        // in-side alarm was just confirmed (-999). It uses -998, so the two alarms
                        // appear one after the other.
                        if (SaleGoodsExchangeBillEntity.CheckIndex == -1 || SaleGoodsExchangeBillEntity.CheckIndex == -999)
                        {
                            if (inOrOut == 1)
                            {
                                BillHandleResultException.ThrowConfirmWithDtSkip(true, string.Empty, MsgType.StockAlarm, stockAlarmExList.ToDataTable(), -998);
                            }
                        }
                    }
                }
            }
        }

        //检查商品序列号
        private void CheckSeriaDetails(List<SaleGoodsExchangeBillDetailEntity> details, bool ifCheckSerialCount, bool ifCheckKSQty, bool inorout)
        {
            // IsUnit is true when the line's auxiliary unit equals its base unit. It is passed so
            // the serial count can be matched against the quantity.
            bool IsUnit = false;
            foreach (SaleGoodsExchangeBillDetailEntity detailIn in details)
            {
                IsUnit = (detailIn.MUID != detailIn.UID ? false : true);

                // Bill-level flags and line data are passed together with the three switches
                // chosen by CheckBillDetails for this list.
                ValidatorUtil.CheckSeriaDetails(SaleGoodsExchangeBillEntity.IsIni, SaleGoodsExchangeBillEntity.Draft, SaleGoodsExchangeBillEntity.BillType, detailIn.PID, detailIn.FullName, detailIn.Serial, detailIn.__RowIndex, IsUnit, detailIn.Qty, ifCheckSerialCount, ifCheckKSQty, inorout);
            }
        }


        //检查成本价
        private void ValidateCostPrice()
        {
            // The whole cost check is skipped when the bill is flagged SkipCostPrice.
            if (!SaleGoodsExchangeBillEntity.SkipCostPrice)
            {
                // Under SaleSplit costing, a returned-in line is collected when its cost was not
                // typed in and its own costing method is FiFo or Advanced.
                if (UserConfigSetting.Costing == CostMethodCode.SaleSplit)
                {
                    //销售出库单插入 成本单
                    List<CostPriceEntity> costPriceTabel = new List<CostPriceEntity>();
                    if (SaleGoodsExchangeBillEntity.DetailsIn != null && SaleGoodsExchangeBillEntity.DetailsIn.Count > 0)
                    {
                        foreach (SaleGoodsExchangeBillDetailEntity item in SaleGoodsExchangeBillEntity.DetailsIn)
                        {
                            if (!item.IsInputCostPrice)
                            {
                                if (item.CostingMethod == CostMethodCode.FiFo || item.CostingMethod == CostMethodCode.Advanced)
                                {
                                    ValidatorUtil.AppendCostPriceToTable(costPriceTabel, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.CargoID);
                                }
                            }
                        }
                    }
                    // The helper is called even with an empty list, with the bill's id, type,
                    // trading unit and date.
                    ValidatorUtil.ValidateCostPrice(costPriceTabel, SaleGoodsExchangeBillEntity.BillNumberId, SaleGoodsExchangeBillEntity.BillType, SaleGoodsExchangeBillEntity.SID, SaleGoodsExchangeBillEntity.BillDate);
                }
                else
                {
                    List<CostPriceEntity> costPriceTabel = new List<CostPriceEntity>();
                    // Under other costing modes, lines are collected only when the global method
                    // is FiFo or Advanced. In that case every in-line whose cost was not typed in
                    // is collected, regardless of the line's own method.
                    if (UserConfigSetting.Costing == CostMethodCode.FiFo || UserConfigSetting.Costing == CostMethodCode.Advanced)
                    {
                        //销售出库单插入 成本单
                        if (SaleGoodsExchangeBillEntity.DetailsIn != null && SaleGoodsExchangeBillEntity.DetailsIn.Count > 0)
                        {
                            foreach (SaleGoodsExchangeBillDetailEntity item in SaleGoodsExchangeBillEntity.DetailsIn)
                            {
                                if (!item.IsInputCostPrice)
                                {
                                    ValidatorUtil.AppendCostPriceToTable(costPriceTabel, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.CargoID);
                                }
                            }
                        }
                    }
                    ValidatorUtil.ValidateCostPrice(costPriceTabel, SaleGoodsExchangeBillEntity.BillNumberId, SaleGoodsExchangeBillEntity.BillType, SaleGoodsExchangeBillEntity.SID, SaleGoodsExchangeBillEntity.BillDate);
                }
            }
        }      

        /// <summary>
        /// Passes the bill date, type, trading unit and opening flag to the shared pre-save check,
        /// with skip index -999.
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            ValidatorUtil.BeforeSaveIndexValidate(SaleGoodsExchangeBillEntity.BillDate, SaleGoodsExchangeBillEntity.BillType, SaleGoodsExchangeBillEntity.SID, SaleGoodsExchangeBillEntity.IsIni, -999);
        }

        /// <summary>
        /// Runs at posting. When codes are created at posting time ("2") and repeats are not
        /// allowed, the code check that CheckBillIndex deferred for drafts is made here, followed
        /// by the cost-price check.
        /// </summary>
        public void PassProcessValidation()
        {
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(SaleGoodsExchangeBillEntity.BillType, SaleGoodsExchangeBillEntity.BillCode, SaleGoodsExchangeBillEntity.BillNumberId);
            }

            ValidateCostPrice();
        }

        /// <summary>
        /// Uses the same gating as the virtual-stock block in CheckBillDetails, but calls the
        /// after-save variant once the bill has been stored.
        /// </summary>
        public void ValidateVirtualStockAfterSave()
        {
            if (UserConfigSetting.isVirtualStock)
            {
                if (UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)SaleGoodsExchangeBillEntity.BillType).ToString()))
                {
                    if (UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(SaleGoodsExchangeBillEntity.Draft)).ToString()))
                    {
                        if (!SaleGoodsExchangeBillEntity.IsIni && SaleGoodsExchangeBillEntity.DetailsOut != null && SaleGoodsExchangeBillEntity.DetailsOut.Count > 0 && !SaleGoodsExchangeBillEntity.SkipVirtualStock)
                        {
                            List<VirtualStockEntity> virtualStockEntities = new List<VirtualStockEntity>();

                            foreach (SaleGoodsExchangeBillDetailEntity item in SaleGoodsExchangeBillEntity.DetailsOut)
                            {
                                ValidatorUtil.AppendVirtualToTable(virtualStockEntities, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.CargoID, item.Qty, item.UID, item.MUID, item.GoodsCostPrice);
                            }
                            ValidatorUtil.CheckVirtualStockAfterSave(SaleGoodsExchangeBillEntity.BillNumberId, (int)SaleGoodsExchangeBillEntity.BillType, virtualStockEntities);
                        }
                    }
                }
            }
        }
    }
}
