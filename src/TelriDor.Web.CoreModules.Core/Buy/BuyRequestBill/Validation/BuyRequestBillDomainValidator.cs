/*
 * Checks a purchase request bill before it is saved or passed, reporting problems through
 * BillHandleResultException when header or detail data break a rule. ProcessValidation runs the
 * header checks, then the detail checks, then the end and pre-save stages, in that order.
 * PassProcessValidation is a separate entry point that repeats a bill-code check under one
 * configuration. The bill entity and a CommonDomainValidator built on the same DbContext are set
 * once in the constructor and shared by every check. Account, bill-code and minimum-discount
 * lookups go through CommonDomainValidator, while the per-row arithmetic is checked here against
 * UserConfigSetting tolerances.
 */
using TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks.DomainDriven;

using System;


using TelriDor.Initialize.Util;
using s = TelriDor.Initialize.Util.StringUtil;

using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Basic.Order.Helper;
using Galbenia;
using TelriDor.Web.CoreModules.Core.Invoice.BillIndex;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.BillPublicService.Helper;
using TelriDor.Web.CoreModules.Core.Logging.Helper;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Validation
{
    public class BuyRequestBillDomainValidator : IBuyRequestBillDomainValidator
    {
        protected DbConnection.DbContext DbContext { get; set; }

        /// <summary>
        /// The bill under validation; every check reads its header fields or its Details rows.
        /// </summary>
        protected BuyRequestBillEntity BuyRequestBillEntity { get; set; }

        /// <summary>
        /// Built in the constructor from the given DbContext, so code-uniqueness and discount
        /// lookups use the same connection this validator was created with.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        public BuyRequestBillDomainValidator(DbConnection.DbContext dbContext, BuyRequestBillEntity buyRequestBillEntity)
        {
            this.DbContext = dbContext;
            this.BuyRequestBillEntity = buyRequestBillEntity;
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// Stage order decides which problem is checked first: account and bill-code rules come
        /// before any row-level rule.
        /// </summary>
        public void ProcessValidation()
        {
            this.CheckBillIndex();
            this.CheckBillDetails();
            this.CheckBillEnd();
            this.BeforeSaveIndexValidate();
        }


        public void CheckBillIndex()
        {
            // The account check runs whatever the bill-code settings are, including when codes may
            // repeat.
            ValidatorUtil.CheckValidateAccount();
            // When bill codes may repeat, no code check is made at all. Otherwise
            // AlertBillCodeRepeat and IfBillCode pick one of three CommonDomainValidator checks,
            // each given the bill type, code and number id.
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                if (UserConfigSetting.AlertBillCodeRepeat)
                {
                    if (!UserConfigSetting.IfBillCode)
                    {
                        this.ValidatorUtil.CheckBillCode(BuyRequestBillEntity.BillType, BuyRequestBillEntity.BillCode ,BuyRequestBillEntity.BillNumberId);
                    }
                    else
                    {
                        this.ValidatorUtil.CheckBillCodeWithConfirm(BuyRequestBillEntity.BillType, BuyRequestBillEntity.BillCode, BuyRequestBillEntity.BillNumberId);
                    }
                }
                else
                {
                    if (!UserConfigSetting.AlertBillCodeRepeat)
                    {
                        // This is reached whenever AlertBillCodeRepeat is false, so with no alert
                        // the automatic variant is used.
                        this.ValidatorUtil.CheckBillCodeWithAuto(BuyRequestBillEntity.BillType, BuyRequestBillEntity.BillCode ,BuyRequestBillEntity.BillNumberId);
                    }
                }
            }
        }

        public void CheckBillDetails()
        {
            // The minimum-discount confirmation is raised before the hard per-row checks in
            // CheckCommonDetails.
            this.CheckBuyOrSaleMinDiscount();
            this.CheckCommonDetails();
            this.CheckSeriaDetails();
            this.CheckPrice();
            this.CheckStockQty();
            this.CheckOrder();
        }
        public void CheckBillEnd()
        {
        }

        public void BeforeSaveIndexValidate()
        {
        }

        public void PassProcessValidation()
        {
            // Applies only when BillCodeCreateTime is the string "2" and codes may not repeat. In
            // that case the code is checked again, with the confirm variant, at pass time.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
               this.ValidatorUtil.CheckBillCodeWithConfirm(BuyRequestBillEntity.BillType, BuyRequestBillEntity.BillCode, BuyRequestBillEntity.BillNumberId);
            }
        }

        public void BeforeProcessAuditValidation()
        {
        }

        private void CheckBuyOrSaleMinDiscount()
        {
            // The literal 1 is passed as the bill type to the minimum-discount lookup for the
            // current session employee.
            var billType = 1;
            var minDiscount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, billType);
            // A minimum of 0 skips the whole check, so no row is compared.
            if (minDiscount == 0)
            {
                return;
            }
            var table = ValidatorUtil.CreateMinDiscountTable();
            // Each row below the minimum becomes one table row. With a minimum of 0.8, a row whose
            // Discount is 0.75 is listed, while 0.8 itself passes because the comparison is
            // strict.
            for (var i = 0; i < BuyRequestBillEntity.Details.Count; i++)
            {
                var detail = BuyRequestBillEntity.Details[i];
                if (detail.Discount < minDiscount)
                {
                    var row = table.NewRow();
                    // __RowIndex is zero-based, so the first detail row shows as 1, matching the
                    // row numbers used in the error messages below.
                    row["RowIndex"] = detail.__RowIndex + 1;
                    row["PtypeCode"] = detail.UserCode;
                    row["PtypeFullName"] = detail.FullName;
                    row["MinDiscount"] = DigitConfigSetting.FormaDigit(minDiscount, DigitType.Price);
                    row["Discount"] = DigitConfigSetting.FormaDigit(detail.Discount, DigitType.Price);
                    table.Rows.Add(row);
                }
            }

            // All offending rows are collected first and reported together in one confirm-style
            // result that carries the table.
            if (table.Rows.Count > 0)
            {
                TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.ProductDiscountUnder, table);
            }
        }

        private void CheckCommonDetails()
        {
            foreach (var entity in BuyRequestBillEntity.Details)
            {
                // Quantity must be strictly positive, so zero is rejected along with negatives.
                BillHandleResultException.ThrowError(entity.Qty <= 0, $"单据第{entity.__RowIndex + 1}行的商品，数量不能为 0 或负数，请确认后重试！");
                if (entity.Total < 0 || entity.Discount < 0 || entity.TaxTotal < 0)
                {
                    BillHandleResultException.ThrowError($"单据第{ entity .__RowIndex + 1}行的商品，存在金额为负数的情况，请确认后重试！");
                }

                if (entity.Price < 0 || entity.DiscountPrice < 0 || entity.TaxPrice < 0)
                {
                    BillHandleResultException.ThrowError($"单据第{ entity.__RowIndex + 1}行的商品，存在价格为负数的情况，请确认后重试！");
                }

                // The three amounts must be either all nonzero or all zero. For example, Total
                // 100, DiscountTotal 0 and TaxTotal 113 fails, while 0, 0, 0 passes.
                if (!(entity.Total != 0 && entity.DiscountTotal != 0 && entity.TaxTotal != 0))
                {
                    if (!(entity.Total == 0 && entity.DiscountTotal == 0 && entity.TaxTotal == 0))
                    {
                        BillHandleResultException.ThrowError($"单据第{ entity.__RowIndex + 1}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！");
                    }
                }

                // The same all-or-none rule applies to the three unit prices.
                if (!(entity.Price != 0 && entity.DiscountPrice != 0 && entity.TaxPrice != 0))
                {
                    if (!(entity.Price == 0 && entity.DiscountPrice == 0 && entity.TaxPrice == 0))
                    {
                        BillHandleResultException.ThrowError($"单据第{ entity.__RowIndex + 1}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！");
                    }
                }

                // Compares MQty × NMDiscountPrice with NDiscountTotal. The message reuses the
                // quantity × price wording.
                if (entity.NDiscountTotal != 0
                    && (Math.Abs(entity.MQty * entity.NMDiscountPrice / entity.NDiscountTotal - 1) * 100 > UserConfigSetting.BillMoneyBalance))
                {
                    BillHandleResultException.ThrowError($"单据第{ entity.__RowIndex + 1}行的商品，（数量×单价）与金额相差大于{ UserConfigSetting.BillMoneyBalance }％，请确认后重试！");
                }

                // Each ratio check is skipped when its divisor is zero, so rows with all-zero
                // amounts never divide by zero. For Qty 3, Price 10 and Total 29, 30/29 − 1 ≈
                // 0.0345, or 3.45%, which fails if BillMoneyBalance is 1.
                if (entity.Total != 0
                    && (Math.Abs(entity.Qty * entity.Price / entity.Total - 1) * 100 > UserConfigSetting.BillMoneyBalance))
                {
                    BillHandleResultException.ThrowError($"单据第{ entity.__RowIndex + 1}行的商品，（数量×单价）与金额相差大于{ UserConfigSetting.BillMoneyBalance }％，请确认后重试！");
                }

                if (entity.DiscountTotal != 0
                    && (Math.Abs(entity.Qty * entity.DiscountPrice / entity.DiscountTotal - 1) * 100 > UserConfigSetting.BillMoneyBalance))
                {
                    BillHandleResultException.ThrowError($"单据第{ entity.__RowIndex + 1}行的商品，（数量×折后单价）与折后金额相差大于{ UserConfigSetting.BillMoneyBalance }％，请确认后重试！");
                }

                if (entity.TaxTotal != 0
                    && (Math.Abs(entity.Qty * entity.TaxPrice / entity.TaxTotal - 1) * 100 > UserConfigSetting.BillMoneyBalance))
                {
                    BillHandleResultException.ThrowError($"单据第{ entity.__RowIndex + 1}行的商品，（数量×含税单价）与价税合计相差大于{ UserConfigSetting.BillMoneyBalance }％，请确认后重试！");
                }

                // When double units are off, or the row's MUnitRate is 1, the MQty and Qty
                // quantities must be exactly equal.
                if (!UserConfigSetting.DoubleUnit || entity.MUnitRate == 1)
                {
                    if (entity.MQty != entity.Qty)
                    {
                        BillHandleResultException.ThrowError($"单据第{ entity.__RowIndex + 1}行商品【{entity .FullName }】基本单位数量和大单位数量不相等，请修改数量重新保存！");
                    }
                }
            }
        }

        private void CheckPrice()
        {
        }

        private void CheckStockQty()
        {
        }

        private void CheckOrder()
        {
        }

        private void CheckSeriaDetails()
        {
        }
    }
}
