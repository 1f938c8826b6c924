/*
 * Validates an ask-price bill held in AskPriceBillEntity before it is saved. ProcessValidation
 * runs header, detail, footer and pre-save index checks in that order, all reading the same entity
 * and database context given to the constructor. Some checks go to CommonDomainValidator and
 * others run SQL directly through IDbContext against the bill, index and request tables. Each
 * failure is reported through BillHandleResultException with a message that names the one-based
 * detail row. DoPromoCheckFilter is a separate entry point that checks only required header fields
 * and basic detail values for imported data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain;
using System.Data;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Validation
{
    /// <summary>
    /// Holds no state between calls other than the entity and context passed in, so each check
    /// reads the entity as it is at the moment of the call.
    /// </summary>
    public class AskPriceBillDomainValidator : IAskPriceBillDomainValidator, IDomainValidator
    {
        /// <summary>
        /// Database context used by the private checks to run raw SQL; the same instance is handed
        /// to ValidatorUtil.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// The bill being validated, with its Details list; every check reads from it and none
        /// writes to it.
        /// </summary>
        protected AskPriceBillEntity AskPriceBillEntity { get; set; }

        /// <summary>
        /// Shared helper built over the same database context, used for checks common to several
        /// bill types such as bill code, date, discount and preference money.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// Both arguments are stored as given; ValidatorUtil is created here, so the class needs no
        /// separate setup call before ProcessValidation.
        /// </summary>
        public AskPriceBillDomainValidator(IDbContext dbContext, AskPriceBillEntity askPriceBillEntity)
        {
            IDbContext = dbContext;
            AskPriceBillEntity = askPriceBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// Runs the full chain: header, then details, then footer, then the pre-save index check.
        /// The flags are not passed through unchanged: details always get false for the pre-save
        /// flag and the footer always gets true for both.
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Header checks come first, so header errors such as a duplicate bill code or a
            // stopped bill surface before any per-row detail errors.
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify, false);
            CheckBillEnd(true, true);
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 检查单据索引部分
        /// </summary>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            // Runs before the bill-code checks, so an account problem is reported before anything
            // else.
            ValidatorUtil.CheckValidateAccount();
            // Bill-code duplicate checks run only when repeats are not allowed. If alerts are on,
            // IfBillCode picks the plain or the confirm variant; if alerts are off, the auto
            // variant runs.
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                if (UserConfigSetting.AlertBillCodeRepeat)
                {
                    if (!UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(AskPriceBillEntity.BillType, AskPriceBillEntity.BillCode, AskPriceBillEntity.BillNumberId);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(AskPriceBillEntity.BillType, AskPriceBillEntity.BillCode, AskPriceBillEntity.BillNumberId);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat)
                {
                    ValidatorUtil.CheckBillCodeWithAuto(AskPriceBillEntity.BillType, AskPriceBillEntity.BillCode, AskPriceBillEntity.BillNumberId);
                }
            }
            // The literal false, false and 0 arguments are passed as fixed values for this bill
            // type.
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(AskPriceBillEntity.SID, false, AskPriceBillEntity.BillDate, false, AskPriceBillEntity.BillType, 0);
            ValidatorUtil.CheckDiscount(AskPriceBillEntity.BillType, AskPriceBillEntity.Discount);
            // Checks the bill's index row for a stopped or missing state before the per-detail
            // state comparison in CheckBillStateChange.
            CheckStopIndex();
            CheckBillStateChange();
        }

        /// <summary>
        /// The order is minimum discount, then amount consistency, then referenced request bills,
        /// then deleted details. The minimum-discount check raises a confirm with a table instead
        /// of a plain error.
        /// </summary>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckBuyOrSaleMinDiscount();
            CheckCommonDetails();
            CheckDetailsRefer();
            // A BillNumberId of 0 or less marks a bill that has not been saved yet, so it has no
            // stored details that could have been removed.
            if (AskPriceBillEntity.BillNumberId > 0)
            {
                CheckDeleteDetails();
            }
        }

        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Checks the preference money in both fields, NPreferenceMoney included, together with
            // Maker.
            ValidatorUtil.CheckPreferenceMoney(AskPriceBillEntity.PreferenceMoney, AskPriceBillEntity.NPreferenceMoney, AskPriceBillEntity.Maker);
        }

        public void BeforeSaveIndexValidate()
        {
            // The -999 and false arguments are passed as fixed values.
            ValidatorUtil.BeforeModifySaveIndexValidate(AskPriceBillEntity.BillDate, AskPriceBillEntity.BillType, AskPriceBillEntity.SID, false, -999, AskPriceBillEntity.BillNumberId);
        }

        /// <summary>
        /// Runs the confirm-style bill-code duplicate check only when BillCodeCreateTime is the
        /// string "2" and repeats are not allowed. With any other setting this method does nothing.
        /// </summary>
        public void PassProcessValidation()
        {
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(AskPriceBillEntity.BillType, AskPriceBillEntity.BillCode, AskPriceBillEntity.BillNumberId);
            }
        }

        /// <summary>
        /// 导入数据校验
        /// </summary>
        public void DoPromoCheckFilter()
        {
            doPromoBillHeadCheck();
            doPromoBillDetailCheck();
        }

        /// <summary>
        /// 表头校验
        /// </summary>
        public void doPromoBillHeadCheck()
        {
            BillHandleResultException.ThrowError(string.IsNullOrEmpty(AskPriceBillEntity.BillCode), "单据编号不能为空！");
            BillHandleResultException.ThrowError(string.IsNullOrEmpty(AskPriceBillEntity.BillDate), "单据日期不能为空！");
            BillHandleResultException.ThrowError(AskPriceBillEntity.SID == 0, "分支机构不能为空！");
            BillHandleResultException.ThrowError(AskPriceBillEntity.DID == 0, "部门不能为空！");
            BillHandleResultException.ThrowError(AskPriceBillEntity.EID == 0, "经手人不能为空！");
            BillHandleResultException.ThrowError(AskPriceBillEntity.DealBID == 0, "往来单位不能为空！");
            BillHandleResultException.ThrowError(AskPriceBillEntity.BID == 0, "结算单位不能为空！");
        }

        /// <summary>
        /// 明细校验
        /// </summary>
        public void doPromoBillDetailCheck()
        {
            // An empty Details list fails here before the loop, so the per-row checks only ever
            // see at least one row.
            BillHandleResultException.ThrowError(AskPriceBillEntity.Details.Count == 0, "没有填写出库商品！");
            foreach (var det in AskPriceBillEntity.Details)
            {
                // __RowIndex is zero-based, so a row at index 0 is reported as row 1 in the
                // message prefix that every check below reuses.
                var msg = string.Format("第{0}行商品没有填写", det.__RowIndex + 1);
                BillHandleResultException.ThrowError(string.IsNullOrEmpty(det.FullName), msg + "商品！");
                // Price is nullable here: a null price passes, and only an explicit 0 fails.
                BillHandleResultException.ThrowError(det.Price == 0m && det.Price != null, msg + "单价！");
                // Discount 0 is accepted and only negative values fail; for example, -0.1 fails.
                BillHandleResultException.ThrowError(det.Discount < 0, msg + "扣率,且系统要求大于等于0！");
                BillHandleResultException.ThrowError(decimal.Zero == det.FloatUnitRate, msg + "浮动单位换算率！");
                // Remarks longer than 255 characters fail, while null or empty remarks pass.
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(det.Remarks) && det.Remarks.Length > 255, msg + "或者明细备注超过长度！");
            }
        }

        #region private

        /// <summary>
        /// Compares each row's Discount with the minimum discount set for the signed-in employee.
        /// All offending rows are gathered into one table, so the user sees every row at once
        /// instead of only the first.
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()//折扣下限检查
        {
            const int AskPriceBillOrderType = 1;
            // The literal 1 is passed to GetMinDiscountByEmployee under the local name
            // AskPriceBillOrderType.
            var minDiscount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, AskPriceBillOrderType);
            // A minimum of zero means no lower limit is configured, so the table is not built and
            // no rows are checked.
            if (minDiscount == decimal.Zero)
            {
                return;
            }
            var dt = ValidatorUtil.CreateMinDiscountTable();
            for (int i = 0; i < AskPriceBillEntity.Details.Count; i++)
            {
                AskPriceBillDetailEntity det = AskPriceBillEntity.Details[i];
                // A strict less-than comparison: with a minimum of 0.8, a row at 0.8 passes and a
                // row at 0.75 is listed.
                if (det.Discount < minDiscount)
                {
                    DataRow dr = dt.NewRow();
                    dr["RowIndex"] = (det.__RowIndex + 1);
                    dr["PtypeCode"] = det.UserCode;
                    dr["PtypeFullName"] = det.FullName;
                    // Both values are formatted with the discount digit setting, so the table
                    // shows them as the user sees them elsewhere.
                    dr["MinDiscount"] = DigitConfigSetting.FormaDigit(minDiscount, DigitType.Discount);
                    dr["Discount"] = DigitConfigSetting.FormaDigit(det.Discount, DigitType.Discount);
                    dt.Rows.Add(dr);
                }
            }
            if (dt.Rows.Count > 0)
            {
                // Raised as a confirm message of type WithMinDiscountConfirm carrying the table,
                // not as a plain error.
                BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.WithMinDiscountConfirm, dt);
            }
        }

        /// <summary>
        /// Checks, row by row, that stored totals agree with quantity times price within a
        /// configured percent tolerance. This is done for lower-limit amounts on every row and for
        /// upper-limit amounts only when ARType is 1. The first failing row and rule raises an
        /// error that names the row.
        /// </summary>
        private void CheckCommonDetails()
        {
            // Divisor that turns the percent settings BillMoneyBalance and BillPriceBalance, and
            // the Tax rate, into fractions.
            const int numberone = 100; //基数
            foreach (var det in AskPriceBillEntity.Details)
            {
                // With a positive Discount, Price, DiscountPrice and TaxPrice must be all zero or
                // all nonzero. Otherwise only DiscountPrice and TaxPrice are paired. For example,
                // Discount 0.9 with Price 10, DiscountPrice 9 and TaxPrice 0 fails.
                if (det.Discount > 0)
                {
                    if (!(det.Price != 0 && det.DiscountPrice != 0 && det.TaxPrice != 0) && !(det.Price == 0 && det.DiscountPrice == 0 && det.TaxPrice == 0))
                    {
                        BillHandleResultException.ThrowError(
                            string.Format("单据第{0}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", (det.__RowIndex + 1)));
                    }
                }
                else if (!(det.DiscountPrice != 0 && det.TaxPrice != 0) && !(det.DiscountPrice == 0 && det.TaxPrice == 0))
                {
                    BillHandleResultException.ThrowError(
                        string.Format("单据第{0}行的明细数据中，折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", (det.__RowIndex + 1)));
                }

                // Runs only when both dates are set; equal dates pass.
                if (det.StartDate != null && det.EndDate != null && det.StartDate > det.EndDate)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行商品【{1}】生效日期在失效日期之前，请修改数量重新保存！", (det.__RowIndex + 1), det.FullName));
                }
                // When double units are off, or the large-unit rate is 1, the large-unit and
                // base-unit lower quantities must be identical. With a rate other than 1 under
                // double units, they may differ.
                if ((!UserConfigSetting.DoubleUnit || det.MUnitRate == decimal.One) && det.MinQty != det.MinMQty)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行商品【{1}】基本单位下限数量和大单位下限数量不相等，请修改下限数量重新保存！", (det.__RowIndex + 1), det.FullName));
                }
                // 根据大单位计算下限折后金额
                decimal? MinMDiscounttotal = det.MinMQty * det.NMDiscountPrice * UserConfigSetting.BillMoneyBalance / numberone;
                if (MinMDiscounttotal < Math.Abs((det.MinMQty ?? 0m) * det.NMDiscountPrice - (det.NMinDiscountTotal ?? 0m)))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，原币大单位（下限数量×折后单价）与折后金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                }
                // 根据基本单位计算下限折后金额
                decimal? MinBDiscounttotal = det.MinQty * det.NDiscountPrice * UserConfigSetting.BillMoneyBalance / numberone;
                if (MinBDiscounttotal < Math.Abs((det.MinQty ?? 0m) * det.NDiscountPrice - (det.NMinDiscountTotal ?? 0m)))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，原币基本单位（下限数量×折后单价）与折后金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                }
                // 根据大单位 计算  下限金额
                decimal? MinMTotal = det.MinMQty * det.NMPrice * UserConfigSetting.BillMoneyBalance / numberone;
                if (MinMTotal < Math.Abs((det.MinMQty ?? 0m) * (det.NMPrice ?? 0m) - (det.NMinTotal ?? 0m)))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，原币大单位（下限数量×单价）与金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                }
                // 根据基本单位 计算  下限金额
                decimal? MinBTotal = det.MinQty * det.NPrice * UserConfigSetting.BillMoneyBalance / numberone;
                if (MinBTotal < Math.Abs((det.MinQty ?? 0m) * (det.NPrice ?? 0m) - (det.NMinTotal ?? 0m)))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，原币基本单位（下限数量×单价）与金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                }
                // 根据大单位 计算  下限价税合计
                decimal? MinMTaxtotal = det.MinMQty * det.NMTaxPrice * UserConfigSetting.BillMoneyBalance / numberone;
                if (MinMTaxtotal < Math.Abs((det.MinMQty ?? 0m) * det.NMTaxPrice - (det.NMinTaxTotal ?? 0m)))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，原币大单位（下限数量×含税单价）与价税合计相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                }
                // 根据基本单位 计算  下限价税合计
                decimal? MinBTaxtotal = det.MinQty * det.NTaxPrice * UserConfigSetting.BillMoneyBalance / numberone;
                if (MinBTaxtotal < Math.Abs((det.MinQty ?? 0m) * det.NTaxPrice - (det.NMinTaxTotal ?? 0m)))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，原币基本单位（下限数量×含税单价）与价税合计相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                }
                // Despite its name, this local holds the allowed deviation, not a total. Discount
                // is applied as a fraction: a NMinTotal of 200 at Discount 0.9 expects about 180,
                // and with BillPriceBalance 1 the allowed deviation is 1.8.
                decimal? NMinDiscountTotal = det.NMinTotal * det.Discount * UserConfigSetting.BillPriceBalance / numberone;
                if (NMinDiscountTotal < Math.Abs((det.NMinTotal ?? 0m) * det.Discount - (det.NMinDiscountTotal ?? 0m)))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，原币（下限金额×扣率）与折后金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillPriceBalance));
                }
                // Expected tax-inclusive total = discounted total × (1 + Tax/100). For example,
                // 100 at Tax 13 expects 113, and with BillPriceBalance 1 the allowed deviation is
                // 1.13.
                decimal? NMinTaxTotal = det.NMinDiscountTotal * (decimal.One + det.Tax / numberone) * UserConfigSetting.BillPriceBalance / numberone;
                if (NMinTaxTotal < Math.Abs((det.NMinDiscountTotal ?? 0m) * (decimal.One + det.Tax / numberone) - (det.NMinTaxTotal ?? 0m)))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，原币（下限折后金额×税率）与含税金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillPriceBalance));
                }
                // Unlike the percent checks, this compares an absolute gap: tax total − discounted
                // total − tax money must stay within BillTaxTotalBalance. For example, 113 − 100 −
                // 12.9 = 0.1 passes when the balance is at least 0.1.
                if (Math.Abs(((det.NMinTaxTotal ?? 0m) - (det.NMinDiscountTotal ?? 0m) - (det.NMinTaxMoney ?? 0m))) > UserConfigSetting.BillTaxTotalBalance)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，原币（下限含税金额-折后金额）与价税合计相差大于{1}，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillTaxTotalBalance)); ;
                }
                // ( 下限数量本币 × 折后单价 - 折后金额 ) / 100  应该为 0 本币大单位
                decimal? MinMBDiscounttotal = det.MinMQty * det.MDiscountPrice * UserConfigSetting.BillMoneyBalance / numberone;
                if (MinMBDiscounttotal < Math.Abs((det.MinMQty ?? 0m) * det.MDiscountPrice - (det.MinDiscountTotal ?? 0m)))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币大单位（下限数量×折后单价）与折后金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                }
                // ( 下限数量本币基本 × 折后单价 - 折后金额 ) / 100  应该为 0 本币基本
                decimal? MinBBDiscounttotal = det.MinQty * det.DiscountPrice * UserConfigSetting.BillMoneyBalance / numberone;
                if (MinBBDiscounttotal < Math.Abs((det.MinQty ?? 0m) * det.DiscountPrice - (det.MinDiscountTotal ?? 0m)))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币基本单位（下限数量×折后单价）与折后金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                }
                // （（ 下限数量本币 × 单价- 金额 ）) / 100 应该为 0 本币 大单位
                decimal? MinMBTotal = det.MinMQty * det.MPrice * UserConfigSetting.BillMoneyBalance / numberone;
                if (MinMBTotal < Math.Abs((det.MinMQty ?? 0m) * (det.MPrice ?? 0m) - (det.MinTotal ?? 0m)))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币大单位（下限数量×单价）与金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                }
                // （（ 下限数量本币基本 × 单价- 金额 ）) / 100 应该为 0 本币 基本单位
                decimal? MinBBTotal = det.MinQty * det.Price * UserConfigSetting.BillMoneyBalance / numberone;
                if (MinBBTotal < Math.Abs((det.MinQty ?? 0m) * (det.Price ?? 0m) - (det.MinTotal ?? 0m)))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币基本单位（下限数量×单价）与金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                }
                // （（  下限数量本币 × 含税单价- 金额 ）) / 100 应该为 0  本币大单位 
                decimal? MinMBTaxTotal = det.MinMQty * det.MTaxPrice * UserConfigSetting.BillMoneyBalance / numberone;
                if (MinMBTaxTotal < Math.Abs((det.MinMQty ?? 0m) * det.MTaxPrice - (det.MinTaxTotal ?? 0m)))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币大单位（下限数量×含税单价）与价税合计相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                }
                // （（  下限数量本币基本 × 含税单价- 金额 ）) / 100 应该为 0  本币基本单位 
                decimal? MinBBTaxTotal = det.MinQty * det.TaxPrice * UserConfigSetting.BillMoneyBalance / numberone;
                if (MinBBTaxTotal < Math.Abs((det.MinQty ?? 0m) * det.TaxPrice - (det.MinTaxTotal ?? 0m)))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币基本单位（下限数量×含税单价）与价税合计相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                }
                // （下限金额 × 扣率 - 本币折后金额 ) / 100 应该为0
                decimal? MinBDiscountTotal = det.MinTotal * det.Discount * UserConfigSetting.BillPriceBalance / numberone;
                if (MinBDiscountTotal < Math.Abs((det.MinTotal ?? 0m) * det.Discount - (det.MinDiscountTotal ?? 0m)))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币（下限金额×扣率）与折后金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillPriceBalance));
                }
                decimal? MinBTaxTotal = det.MinDiscountTotal * (decimal.One + det.Tax / numberone) * UserConfigSetting.BillPriceBalance / numberone;
                if (MinBTaxTotal < Math.Abs((det.MinDiscountTotal ?? 0m) * (decimal.One + det.Tax / numberone) - (det.MinTaxTotal ?? 0m)))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币（下限折后金额×税率）与含税金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillPriceBalance));
                }
                // Absolute gap check in local currency against BillTaxTotalBalance, mirroring the
                // original-currency one.
                if (Math.Abs(((det.MinTaxTotal ?? 0m) - (det.MinDiscountTotal ?? 0m)) - (det.MinTaxMoney ?? 0m)) > UserConfigSetting.BillTaxTotalBalance)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币（下限含税金额-折后金额）与价税合计相差大于{1}，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillTaxTotalBalance)); ;
                }
                // The whole block below repeats the lower-limit rules for the upper-limit fields
                // (Max*), and it runs only for rows whose ARType is 1. Rows with any other ARType
                // skip every upper-limit check.
                if (det.ARType == 1)
                {
                    // Same unit-equality rule as for the lower limit, applied to MaxQty and
                    // MaxMQty.
                    if ((!UserConfigSetting.DoubleUnit || det.MUnitRate == decimal.One) && det.MaxQty != det.MaxMQty)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行商品【{1}】基本单位上限数量和大单位上限数量不相等，请修改上限数量重新保存！", (det.__RowIndex + 1), det.FullName));
                    }
                    // 根据大单位计算上限折后金额
                    decimal? MaxMDiscounttotal = det.MaxMQty * det.NMDiscountPrice * UserConfigSetting.BillMoneyBalance / numberone;
                    if (MaxMDiscounttotal < Math.Abs((det.MaxMQty ?? 0m) * det.NMDiscountPrice - (det.NMaxDiscountTotal ?? 0m)))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，原币大单位（上限数量×折后单价）与折后金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                    }
                    // 根据基本单位计算上限折后金额
                    decimal? MaxBDiscounttotal = det.MaxQty * det.NDiscountPrice * UserConfigSetting.BillMoneyBalance / numberone;
                    if (MaxBDiscounttotal < Math.Abs((det.MaxQty ?? 0m) * det.NDiscountPrice - (det.NMaxDiscountTotal ?? 0m)))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，原币基本单位（上限数量×折后单价）与折后金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                    }
                    // 根据大单位 计算  上限金额
                    decimal? MaxMTotal = det.MaxMQty * det.NMPrice * UserConfigSetting.BillMoneyBalance / numberone;
                    if (MaxMTotal < Math.Abs((det.MaxMQty ?? 0m) * (det.NMPrice ?? 0m) - (det.NMaxTotal ?? 0m)))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，原币大单位（上限数量×单价）与金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                    }
                    // 根据基本单位 计算  上限金额
                    decimal? MaxBTotal = det.MaxQty * det.NPrice * UserConfigSetting.BillMoneyBalance / numberone;
                    if (MaxBTotal < Math.Abs((det.MaxQty ?? 0m) * (det.NPrice ?? 0m) - (det.NMaxTotal ?? 0m)))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，原币基本单位（上限数量×单价）与金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                    }
                    // 根据大单位 计算  上限价税合计
                    decimal? MaxMTaxtotal = det.MaxMQty * det.NMTaxPrice * UserConfigSetting.BillMoneyBalance / numberone;
                    if (MaxMTaxtotal < Math.Abs((det.MaxMQty ?? 0m) * det.NMTaxPrice - (det.NMaxTaxTotal ?? 0m)))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，原币大单位（上限数量×含税单价）与价税合计相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                    }
                    // 根据基本单位 计算  上限价税合计
                    decimal? MaxBTaxtotal = det.MaxQty * det.NTaxPrice * UserConfigSetting.BillMoneyBalance / numberone;
                    if (MaxBTaxtotal < Math.Abs((det.MaxQty ?? 0m) * det.NTaxPrice - (det.NMaxTaxTotal ?? 0m)))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，原币基本单位（上限数量×含税单价）与价税合计相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                    }
                    // Local named like a field but holding the allowed deviation for the
                    // upper-limit discount-rate check.
                    decimal? NMaxDiscountTotal = det.NMaxTotal * det.Discount * UserConfigSetting.BillPriceBalance / numberone;
                    if (NMaxDiscountTotal < Math.Abs((det.NMaxTotal ?? 0m) * det.Discount - (det.NMaxDiscountTotal ?? 0m)))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，原币（上限金额×扣率）与折后金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillPriceBalance));
                    }
                    // Same tax-inclusive formula as the lower limit; a null NMaxDiscountTotal
                    // makes the tolerance null, so the check is skipped.
                    decimal? NMaxTaxTotal = det.NMaxDiscountTotal * (decimal.One + det.Tax / numberone) * UserConfigSetting.BillPriceBalance / numberone;
                    if (NMaxTaxTotal < Math.Abs((det.NMaxDiscountTotal ?? 0m) * (decimal.One + det.Tax / numberone) - (det.NMaxTaxTotal ?? 0m)))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，原币（上限折后金额×税率）与含税金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillPriceBalance));
                    }
                    // Absolute gap check for the upper-limit original-currency tax money.
                    if (Math.Abs(((det.NMaxTaxTotal ?? 0m) - (det.NMaxDiscountTotal ?? 0m) - (det.NMaxTaxMoney ?? 0m))) > UserConfigSetting.BillTaxTotalBalance)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，原币（上限含税金额-折后金额）与价税合计相差大于{1}，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillTaxTotalBalance)); ;
                    }
                    // ( 上限数量本币 × 折后单价 - 折后金额 ) / 100  应该为 0 本币大单位
                    decimal? MaxMBDiscounttotal = det.MaxMQty * det.MDiscountPrice * UserConfigSetting.BillMoneyBalance / numberone;
                    if (MaxMBDiscounttotal < Math.Abs((det.MaxMQty ?? 0m) * det.MDiscountPrice - (det.MaxDiscountTotal ?? 0m)))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币大单位（上限数量×折后单价）与折后金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                    }
                    // ( 上限数量本币基本 × 折后单价 - 折后金额 ) / 100  应该为 0 本币基本
                    decimal? MaxBBDiscounttotal = det.MaxQty * det.DiscountPrice * UserConfigSetting.BillMoneyBalance / numberone;
                    if (MaxBBDiscounttotal < Math.Abs((det.MaxQty ?? 0m) * det.DiscountPrice - (det.MaxDiscountTotal ?? 0m)))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币基本单位（上限数量×折后单价）与折后金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                    }
                    // （（ 上限数量本币 × 单价- 金额 ）) / 100 应该为 0 本币 大单位
                    decimal? MaxMBTotal = det.MaxMQty * det.MPrice * UserConfigSetting.BillMoneyBalance / numberone;
                    if (MaxMBTotal < Math.Abs((det.MaxMQty ?? 0m) * (det.MPrice ?? 0m) - (det.MaxTotal ?? 0m)))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币大单位（上限数量×单价）与金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                    }
                    // （（ 上限数量本币基本 × 单价- 金额 ）) / 100 应该为 0 本币 基本单位
                    decimal? MaxBBTotal = det.MaxQty * det.Price * UserConfigSetting.BillMoneyBalance / numberone;
                    if (MaxBBTotal < Math.Abs((det.MaxQty ?? 0m) * (det.Price ?? 0m) - (det.MaxTotal ?? 0m)))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币基本单位（上限数量×单价）与金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                    }
                    // （（  上限数量本币 × 含税单价- 金额 ）) / 100 应该为 0  本币大单位 
                    decimal? MaxMBTaxTotal = det.MaxMQty * det.MTaxPrice * UserConfigSetting.BillMoneyBalance / numberone;
                    if (MaxMBTaxTotal < Math.Abs((det.MaxMQty ?? 0m) * det.MTaxPrice - (det.MaxTaxTotal ?? 0m)))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币大单位（上限数量×含税单价）与价税合计相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                    }
                    // （（  上限数量本币基本 × 含税单价- 金额 ）) / 100 应该为 0  本币基本单位 
                    decimal? MaxBBTaxTotal = det.MaxQty * det.TaxPrice * UserConfigSetting.BillMoneyBalance / numberone;
                    if (MaxBBTaxTotal < Math.Abs((det.MaxQty ?? 0m) * det.TaxPrice - (det.MaxTaxTotal ?? 0m)))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币基本单位（上限数量×含税单价）与价税合计相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                    }
                    // （上限金额 × 扣率 - 本币折后金额 ) / 100 应该为0
                    decimal? MaxBDiscountTotal = det.MaxTotal * det.Discount * UserConfigSetting.BillPriceBalance / numberone;
                    if (MaxBDiscountTotal < Math.Abs((det.MaxTotal ?? 0m) * det.Discount - (det.MaxDiscountTotal ?? 0m)))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币（上限金额×扣率）与折后金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillPriceBalance));
                    }
                    decimal? MaxBTaxTotal = det.MaxDiscountTotal * (decimal.One + det.Tax / numberone) * UserConfigSetting.BillPriceBalance / numberone;
                    if (MaxBTaxTotal < Math.Abs((det.MaxDiscountTotal ?? 0m) * (decimal.One + det.Tax / numberone) - (det.MaxTaxTotal ?? 0m)))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币（上限折后金额×税率）与含税金额相差大于{1}％，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillPriceBalance));
                    }
                    // Last check for a row: the absolute gap for upper-limit local-currency tax
                    // money.
                    if (Math.Abs(((det.MaxTaxTotal ?? 0m) - (det.MaxDiscountTotal ?? 0m)) - (det.MaxTaxMoney ?? 0m)) > UserConfigSetting.BillTaxTotalBalance)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，本币（上限含税金额-折后金额）与价税合计相差大于{1}，请确认后重试！", (det.__RowIndex + 1), UserConfigSetting.BillTaxTotalBalance)); ;
                    }
                }
            }
        }

        /// <summary>
        /// Makes sure every request bill referenced by a detail still exists with billtype 204 and
        /// isstop 0. Only rows whose FromBillID, FromBillType and FromBillNumberID are all nonzero
        /// count as references.
        /// </summary>
        private void CheckDetailsRefer()//检查明细引用数据
        {
            if (AskPriceBillEntity.Details.Any(a => a.FromBillID != 0 && a.FromBillType != 0 && a.FromBillNumberID != 0))
            {
                // Distinct ids are compared by count with the query result: two rows referencing
                // bill 5 count once, so they do not inflate the expected total.
                var ids = AskPriceBillEntity.Details.Where(a => a.FromBillID != 0 && a.FromBillType != 0 && a.FromBillNumberID != 0).Select(a => a.FromBillID).Distinct().ToList();
                var sql = "select Id from Bill_BuyRequestBill where id in (select a from dbo.f_split(@billnumberids,',')) and billtype=204 and isstop=0;";
                var p = new SqlDbParameters();
                // Ids are sent as one comma-joined string, for example "5,7", which the SQL splits
                // with dbo.f_split inside the IN clause.
                p.Add("@billnumberids", string.Join(",", ids));
                var result = IDbContext.Query<int>(sql, p);
                // Fails when fewer ids come back than were sent. For example, sending {5, 7} and
                // getting back {5} leaves 7 missing, and the message names the one-based row of
                // the first detail whose FromBillID is 7.
                BillHandleResultException.ThrowError(result.Count() < ids.Count, string.Format("单据第 [{0}] 行商品引用的请购单记录已被删除或中止，请确认后重试！",
                    AskPriceBillEntity.Details.FirstOrDefault(a => a.FromBillID == ids.Except(result).FirstOrDefault())?.__RowIndex + 1));
            }
        }

        /// <summary>
        /// Runs only for saved bills, as called from CheckBillDetails. It reads the stored detail
        /// rows for this bill number and type.
        /// </summary>
        private void CheckDeleteDetails()//检查明细的删除性
        {
            var sql = "select Id,IsDone from dbo.Bill_AskPriceBill where billnumberid=@billnumberid and billtype=@billtype";
            var p = new SqlDbParameters();
            p.Add("@billnumberid", this.AskPriceBillEntity.BillNumberId);
            p.Add("@billtype", this.AskPriceBillEntity.BillType);
            var rs = IDbContext.Query<dynamic>(sql, p);
            if (rs.Select(a => a.IsDone == 1).Any())
            {
                // Stored rows with IsDone 1 must all still be present among the entity's detail
                // IDs. Rows with ID 0 or less are new and are left out of the comparison.
                IEnumerable<long> ids = rs.Where(a => a.IsDone == 1).Select(a => (long)a.Id);
                var result = this.AskPriceBillEntity.Details.Where(a => a.ID > 0).Select(a => a.ID);
                // Except finds stored done ids missing from the submitted details. Any such id
                // means a done row was removed, and the save is rejected.
                BillHandleResultException.ThrowError(ids.Except(result).Any(), "已被引用的询价明细不能删除！请重新调用后重试！");
            }
        }

        /// <summary>
        /// Compares the stored IsStop and IsDone of each saved detail with the values the entity
        /// carries. This catches changes made elsewhere since the bill was loaded.
        /// </summary>
        private void CheckBillStateChange()//检查单据的状态是否发生变化
        {
            var sql = "select ID,IsStop,IsDone from dbo.Bill_AskPriceBill where billnumberid=@billnumberid and billtype=@billtype";
            var p = new SqlDbParameters();
            p.Add("@billnumberid", this.AskPriceBillEntity.BillNumberId);
            p.Add("@billtype", this.AskPriceBillEntity.BillType);
            var rs = IDbContext.Query<dynamic>(sql, p);
            // With no stored rows, as for a new bill, there is nothing to compare and the check
            // passes.
            if (rs != null && rs.Any())
            {
                // Every detail with ID greater than 0 needs a stored row with the same ID, IsStop
                // and IsDone. A single mismatch or a missing row fails the whole bill.
                BillHandleResultException.ThrowError(!this.AskPriceBillEntity.Details.Where(a => a.ID > 0).All(a => rs.Any(b => a.ID == b.ID && b.IsStop == a.IsStop && b.IsDone == a.IsDone)), "该单据状态已发生改变，请重新调入单据处理");
            }
        }

        /// <summary>
        /// Runs only when BillNumberId is greater than 0. It reads IsStop from the bill's index
        /// row, and both a missing row and IsStop equal to 1 fail.
        /// </summary>
        private void CheckStopIndex()//检查单据的对应父表是否被中止
        {
            if (AskPriceBillEntity.BillNumberId > 0)
            {
                string sql = "select IsStop from dbo.Bill_AskResponsePriceIndex where billnumberid=@billnumberid and billtype=@billtype";
                var p = new SqlDbParameters();
                p.Add("@billnumberid", AskPriceBillEntity.BillNumberId);
                p.Add("@billtype", AskPriceBillEntity.BillType);
                // QueryFirstOrDefault returns null when no index row matches. This is the case for
                // a bill deleted elsewhere, and it takes the second error branch.
                var IsStop = IDbContext.QueryFirstOrDefault<dynamic>(sql, p);
                if (IsStop != null)
                    BillHandleResultException.ThrowError(IsStop.IsStop == 1, "该单据状态已被中止，不能保存！");
                else
                {
                    // The condition is the literal true, so reaching this branch always reports
                    // the bill as deleted or missing.
                    BillHandleResultException.ThrowError(true, "单据被删除或者不存在，请重新打开单据做单！");
                }
            }
        }

        #endregion
    }
}
