/*
 * Checks a price-response bill and its detail lines before they are saved or posted, and stops at
 * the first rule that fails by raising BillHandleResultException. ProcessValidation runs the
 * header, detail, footer and pre-save steps in that order. Some checks go to a
 * CommonDomainValidator that shares this class's database context, and others query the stored
 * bill rows directly inside the caller's transaction. Detail checks cover the employee's lower
 * discount bound, prices where some are zero and others are not, date ranges, unit quantities and
 * amount tolerances. PassProcessValidation is a separate entry point that repeats the bill-code
 * check when the bill is posted.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain;
using TelriDor.Web.Core.Billings.Exceptions;
using System;
using System.Data;
using System.Linq;
using DigitType = TelriDor.DigitType;
using IDbContext = TelriDor.DbConnection.IDbContext;
using MsgType = TelriDor.Web.Core.Billings.MsgType;
using SqlDbParameters = TelriDor.DbConnection.SqlDbParameters;

namespace TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Validation
{
    /// <summary>
    /// 报价单表 领域验证器
    /// 注意: 此为有较强业务的类
    /// 由此命名保持和 编辑层验证器的区别: 定义基类及 IValidator 等
    /// </summary>
    public class PriceResponseBillDomainValidator : IPriceResponseBillDomainValidator
    {
        #region 属性

        /// <summary>
        /// Database context whose current Transaction is passed to every query here, so these reads
        /// run inside the caller's open transaction.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// The bill being checked. Every check reads its header fields and its Details list, and
        /// none of the code here writes back to it.
        /// </summary>
        protected PriceResponseBillEntity PriceResponseBillEntity { get; set; }

        /// <summary>
        /// Helper that handles the account, bill code, date, discount, preference-money and
        /// pre-save checks. It is built in the constructor.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        #endregion 属性

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="priceResponseBillEntity"></param>
        public PriceResponseBillDomainValidator(IDbContext dbContext, PriceResponseBillEntity priceResponseBillEntity)
        {
            IDbContext = dbContext;
            PriceResponseBillEntity = priceResponseBillEntity;
            // The helper is created from the same dbContext as the direct queries below, so both
            // work against one connection and transaction.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        #endregion 构造函数

        /// <summary>
        /// 默认验证流程: 单据索引 - 表身 - 单据尾 - 保存前验证
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        /// <param name="IsPreSaveCheck"></param>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // The steps run in a fixed order and each reports failure by throwing. A header
            // failure therefore keeps the detail, footer and pre-save checks from running at all.
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify, false);
            // The footer step is given constant true values rather than the caller's flags.
            CheckBillEnd(true, true);
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 验证索引
        /// </summary>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            // 验证账套参数是否合法
            ValidatorUtil.CheckValidateAccount();

            // 验证单据单号是否重复
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                // When duplicate codes are not allowed, the settings pick one of three helper
                // checks. With alerting on, IfBillCode chooses between the plain check and the
                // confirm variant; with alerting off, the automatic variant is used.
                if (UserConfigSetting.AlertBillCodeRepeat)
                {
                    if (!UserConfigSetting.IfBillCode)
                        ValidatorUtil.CheckBillCode(PriceResponseBillEntity.BillType, PriceResponseBillEntity.BillCode, PriceResponseBillEntity.BillNumberId);
                    else
                        ValidatorUtil.CheckBillCodeWithConfirm(PriceResponseBillEntity.BillType, PriceResponseBillEntity.BillCode, PriceResponseBillEntity.BillNumberId);
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat)
                {
                    // This branch is reached whenever AlertBillCodeRepeat is false, because the
                    // else-if condition is the negation of the outer if.
                    ValidatorUtil.CheckBillCodeWithAuto(PriceResponseBillEntity.BillType, PriceResponseBillEntity.BillCode, PriceResponseBillEntity.BillNumberId);
                }
            }

            // 期初启用后无法修改期初之前日期
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(PriceResponseBillEntity.SID, false, PriceResponseBillEntity.BillDate, false, PriceResponseBillEntity.BillType, 0);

            // 折扣
            ValidatorUtil.CheckDiscount(PriceResponseBillEntity.BillType, PriceResponseBillEntity.Discount);

            //检测该报价单对应的需求单是否已被中止
            CheckStopIndex();

            //检测单据状态 被处理过则请重新调入单据处理
            CheckBillStateChange();
        }

        /// <summary>
        /// 表身验证
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        /// <param name="IsPreSaveCheck"></param>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //检测商品折扣是否小于折扣下限
            CheckBuyOrSaleMinDiscount();

            // 表身行
            CheckCommonDetails();

            // 已被引用的报价明细不能删除
            if (PriceResponseBillEntity.BillNumberId > 0)
                CheckDeleteDetails();
        }

        /// <summary>
        /// 单据尾
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        /// <param name="IsPreSaveCheck"></param>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // 验证优惠金额
            ValidatorUtil.CheckPreferenceMoney(PriceResponseBillEntity.PreferenceMoney, PriceResponseBillEntity.NPreferenceMoney, PriceResponseBillEntity.Maker);
        }

        /// <summary>
        /// 针对保存前需要检查的一些细节处理
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // Runs last in ProcessValidation, so it only sees bills whose header, detail and
            // footer checks have already passed.
            ValidatorUtil.BeforeModifySaveIndexValidate(PriceResponseBillEntity.BillDate, PriceResponseBillEntity.BillType, PriceResponseBillEntity.SID, false, -999, PriceResponseBillEntity.BillNumberId);
        }

        /// <summary>
        /// 过账前验证用
        /// 单据直接提交流程的,需要加提交时的单据号重复检测
        /// </summary>
        public void PassProcessValidation()
        {
            // Before posting, the code check runs only when the creation-time setting equals "2"
            // and duplicates are disallowed. It always uses the confirm variant, whatever
            // AlertBillCodeRepeat and IfBillCode say.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(PriceResponseBillEntity.BillType, PriceResponseBillEntity.BillCode, PriceResponseBillEntity.BillNumberId);
            }
        }

        /// <summary>
        /// 验证表身行折扣是否小于折扣下限
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
            // A fixed flag passed with the session employee id to look up that employee's lower
            // discount bound.
            var bizFlag = 2;
            //获取职员的折扣下限
            decimal minDiscount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, bizFlag);
            // A bound of zero skips the whole check: no table is built and no confirmation is
            // raised.
            if (minDiscount == 0)
                return;

            // All offending rows are collected into one table before anything is raised, so the
            // user sees every row below the bound at once, not just the first.
            DataTable dt = ValidatorUtil.CreateMinDiscountTable();
            for (int i = 0; i < PriceResponseBillEntity.Details.Count; i++)
            {
                PriceResponseBillDetailEntity detail = PriceResponseBillEntity.Details[i];

                // The comparison is strict, so a discount equal to the bound passes. With a bound
                // of 0.8, a line at 0.75 is added and a line at 0.8 is not.
                if (detail.Discount < minDiscount)
                {
                    DataRow row = dt.NewRow();
                    // The row number is shown one higher than __RowIndex, the same shift used in
                    // every error text in this class.
                    row["RowIndex"] = detail.__RowIndex + 1;
                    row["PtypeCode"] = detail.UserCode;
                    row["PtypeFullName"] = detail.FullName;
                    // Both values are formatted with the ExchangeRate digit setting and stored as
                    // display text.
                    row["MinDiscount"] = DigitConfigSetting.FormaDigit(minDiscount, DigitType.ExchangeRate);
                    row["Discount"] = DigitConfigSetting.FormaDigit(detail.Discount, DigitType.ExchangeRate);
                    dt.Rows.Add(row);
                }
            }

            if (dt.Rows.Count > 0)
            {
                // Raised only when at least one row fell below the bound. The table travels with
                // the message type so the caller can list the rows.
                BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.WithMinDiscountConfirm, dt);
            }
        }

        /// <summary>
        /// Walks the detail rows and throws on the first problem found, so later checks on that row
        /// and all later rows are not looked at. For each row it checks in this order: zero and
        /// non-zero prices, the date range, unit quantities, lower-limit tolerances (original
        /// currency, then local currency), and for ARType 1 the same checks on the upper-limit
        /// fields.
        /// </summary>
        private void CheckCommonDetails()
        {
            // Percentage tolerances are divided by this value: BillMoneyBalance and
            // BillPriceBalance hold percents, so expected × balance / 100 is the allowed absolute
            // gap.
            int returnMinQty = 100;
            foreach (var entry in PriceResponseBillEntity.Details)
            {
                //单价 折后单价 含税单价 不能零和非零同时存在
                if (entry.Discount > 0)
                {
                    // With a positive discount, Price, DiscountPrice and TaxPrice must be all zero
                    // or all non-zero. For example, 10, 0, 11.3 throws, while 0, 0, 0 and 10, 9,
                    // 10.17 pass.
                    if (!(entry.Price != 0 && entry.DiscountPrice != 0 && entry.TaxPrice != 0) && !(entry.Price == 0 && entry.DiscountPrice == 0 && entry.TaxPrice == 0))
                    {
                        BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！");
                    }
                }
                else
                {
                    // With a discount of zero or below, Price is not compared; only DiscountPrice
                    // and TaxPrice must agree on being zero or non-zero.
                    if (!(entry.DiscountPrice != 0 && entry.TaxPrice != 0) && !(entry.DiscountPrice == 0 && entry.TaxPrice == 0))
                    {
                        BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的明细数据中，折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！");
                    }
                }

                // Checked only when both dates are set; equal dates pass.
                if (entry.StartDate != null && entry.EndDate != null && entry.StartDate > entry.EndDate)
                {
                    BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行商品【" + entry.FullName + "】生效日期在失效日期之前，请修改数量重新保存！");
                }

                // With single units, or a unit rate of 1, the big-unit and base-unit lower
                // quantities are the same number, so they must match exactly.
                if ((!UserConfigSetting.DoubleUnit || entry.MUnitRate == 1) && entry.MinQty != entry.MinMQty)
                {
                    BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行商品【" + entry.FullName + "】基本单位下限数量和大单位下限数量不相等，请修改下限数量重新保存！");
                }

                //验证原币二次计算下限
                if (entry.MinMQty * entry.NMDiscountPrice * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MinMQty ?? 0) * entry.NMDiscountPrice - (entry.NMinDiscountTotal ?? 0)))
                {
                    // The big-unit lower quantity times the big-unit discounted price must come
                    // within BillMoneyBalance percent of the stored discounted total.
                    BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，原币大单位（下限数量×折后单价）与折后金额相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                }

                // Each tolerance check throws when expected × balance / 100 < |expected − stored|.
                // For example, MinQty 10, NDiscountPrice 5 and balance 1 allow a gap of 0.5, so
                // NMinDiscountTotal 50.6 throws and 50.4 passes. A null quantity makes the left
                // side null, the lifted < is then false, and the check passes.
                if (entry.MinQty * entry.NDiscountPrice * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MinQty ?? 0) * entry.NDiscountPrice - (entry.NMinDiscountTotal ?? 0)))
                {
                    BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，原币基本单位（下限数量×折后单价）与折后金额相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                }

                if (entry.MinMQty * entry.NMPrice * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MinMQty ?? 0) * (entry.NMPrice ?? 0) - (entry.NMinTotal ?? 0)))
                {
                    BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，原币大单位（下限数量×单价）与金额相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                }

                if (entry.MinQty * entry.NPrice * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MinQty ?? 0) * (entry.NPrice ?? 0) - (entry.NMinTotal ?? 0)))
                {
                    BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，原币基本单位（下限数量×单价）与金额相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                }

                if (entry.MinMQty * entry.NMTaxPrice * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MinMQty ?? 0) * entry.NMTaxPrice - (entry.NMinTaxTotal ?? 0)))
                {
                    BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，原币大单位（下限数量×含税单价）与价税合计相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                }

                if (entry.MinQty * entry.NTaxPrice * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MinQty ?? 0) * entry.NTaxPrice - (entry.NMinTaxTotal ?? 0)))
                {
                    BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，原币基本单位（下限数量×含税单价）与价税合计相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                }

                // The discount is applied as a factor. NMinTotal 100 with Discount 0.9 expects 90,
                // and with BillPriceBalance 1 a stored discounted total within 0.9 of that passes.
                // This uses the price balance, not the money balance.
                if (entry.NMinTotal * entry.Discount * UserConfigSetting.BillPriceBalance / returnMinQty < Math.Abs((entry.NMinTotal ?? 0) * entry.Discount - (entry.NMinDiscountTotal ?? 0)))
                {
                    BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，原币（下限金额×扣率）与折后金额相差大于" + UserConfigSetting.BillPriceBalance + "％，请确认后重试！");
                }

                // Tax is read as a percent. Tax 13 gives a factor of 1.13, so a discounted total
                // of 100 expects a tax-inclusive total of 113, within BillPriceBalance percent.
                if (entry.NMinDiscountTotal * (1 + entry.Tax / 100) * UserConfigSetting.BillPriceBalance / returnMinQty < Math.Abs((entry.NMinDiscountTotal ?? 0) * (1 + entry.Tax / 100) - (entry.NMinTaxTotal ?? 0)))
                {
                    BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，原币（下限折后金额×税率）与含税金额相差大于" + UserConfigSetting.BillPriceBalance + "％，请确认后重试！");
                }

                // This tolerance is absolute, not a percentage. The tax total minus the discounted
                // total must equal the tax money within BillTaxTotalBalance; for example, 113 −
                // 100 − 12.9 leaves 0.1 to compare.
                if (Math.Abs((entry.NMinTaxTotal ?? 0) - (entry.NMinDiscountTotal ?? 0) - (entry.NMinTaxMoney ?? 0)) > UserConfigSetting.BillTaxTotalBalance)
                {
                    BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，原币（下限含税金额-折后金额）与价税合计相差大于" + UserConfigSetting.BillTaxTotalBalance + "，请确认后重试！");
                }

                // From here the same checks are repeated on the local-currency fields, without the
                // N prefix, using the same balances.
                if (entry.MinMQty * entry.MDiscountPrice * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MinMQty ?? 0) * entry.MDiscountPrice - (entry.MinDiscountTotal ?? 0)))
                {
                    BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，本币大单位（下限数量×折后单价）与折后金额相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                }

                if (entry.MinQty * entry.DiscountPrice * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MinQty ?? 0) * entry.DiscountPrice - (entry.MinDiscountTotal ?? 0)))
                {
                    BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，本币基本单位（下限数量×折后单价）与折后金额相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                }

                if (entry.MinMQty * entry.MPrice * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MinMQty ?? 0) * (entry.MPrice ?? 0) - (entry.MinTotal ?? 0)))
                {
                    BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，本币大单位（下限数量×单价）与金额相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                }

                if (entry.MinQty * entry.Price * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MinQty ?? 0) * (entry.Price ?? 0) - (entry.MinTotal ?? 0)))
                {
                    BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，本币基本单位（下限数量×单价）与金额相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                }

                if (entry.MinMQty * entry.MTaxPrice * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MinMQty ?? 0) * entry.MTaxPrice - (entry.MinTaxTotal ?? 0)))
                {
                    BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，本币大单位（下限数量×含税单价）与价税合计相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                }

                if (entry.MinQty * entry.TaxPrice * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MinQty ?? 0) * entry.TaxPrice - (entry.MinTaxTotal ?? 0)))
                {
                    BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，本币基本单位（下限数量×含税单价）与价税合计相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                }

                if (entry.MinTotal * entry.Discount * UserConfigSetting.BillPriceBalance / returnMinQty < Math.Abs((entry.MinTotal ?? 0) * entry.Discount - (entry.MinDiscountTotal ?? 0)))
                {
                    BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，本币（下限金额×扣率）与折后金额相差大于" + UserConfigSetting.BillPriceBalance + "％，请确认后重试！");
                }

                if (entry.MinDiscountTotal * (1 + entry.Tax / 100) * UserConfigSetting.BillPriceBalance / returnMinQty < Math.Abs((entry.MinDiscountTotal ?? 0) * (1 + entry.Tax / 100) - (entry.MinTaxTotal ?? 0)))
                {
                    BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，本币（下限折后金额×税率）与含税金额相差大于" + UserConfigSetting.BillPriceBalance + "％，请确认后重试！");
                }

                // The absolute tax-money check again, this time on the local-currency lower-limit
                // amounts.
                if (Math.Abs((entry.MinTaxTotal ?? 0) - (entry.MinDiscountTotal ?? 0) - (entry.MinTaxMoney ?? 0)) > UserConfigSetting.BillTaxTotalBalance)
                {
                    BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，本币（下限含税金额-折后金额）与价税合计相差大于" + UserConfigSetting.BillTaxTotalBalance + "，请确认后重试！");
                }

                // Upper-limit checks run only for ARType 1. Rows of any other type have their Max
                // fields left unchecked.
                if (entry.ARType == 1)
                {
                    // The same unit-quantity rule as for the lower limits, applied to the
                    // upper-limit quantities.
                    if ((!UserConfigSetting.DoubleUnit || entry.MUnitRate == 1) && entry.MaxQty != entry.MaxMQty)
                    {
                        BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行商品【" + entry.FullName + "】基本单位上限数量和大单位上限数量不相等，请修改上限数量重新保存！");
                    }

                    // These mirror the lower-limit tolerance checks one for one, with the Max
                    // quantities and totals in place of the Min ones.
                    if (entry.MaxMQty * entry.NMDiscountPrice * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MaxMQty ?? 0) * entry.NMDiscountPrice - (entry.NMaxDiscountTotal ?? 0)))
                    {
                        BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，原币大单位（上限数量×折后单价）与折后金额相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                    }

                    if (entry.MaxQty * entry.NDiscountPrice * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MaxQty ?? 0) * entry.NDiscountPrice - (entry.NMaxDiscountTotal ?? 0)))
                    {
                        BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，原币基本单位（上限数量×折后单价）与折后金额相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                    }

                    if (entry.MaxMQty * entry.NMPrice * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MaxMQty ?? 0) * (entry.NMPrice ?? 0) - (entry.NMaxTotal ?? 0)))
                    {
                        BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，原币大单位（上限数量×单价）与金额相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                    }

                    if (entry.MaxQty * entry.NPrice * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MaxQty ?? 0) * (entry.NPrice ?? 0) - (entry.NMaxTotal ?? 0)))
                    {
                        BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，原币基本单位（上限数量×单价）与金额相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                    }

                    if (entry.MaxMQty * entry.NMTaxPrice * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MaxMQty ?? 0) * entry.NMTaxPrice - (entry.NMaxTaxTotal ?? 0)))
                    {
                        BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，原币大单位（上限数量×含税单价）与价税合计相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                    }

                    if (entry.MaxQty * entry.NTaxPrice * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MaxQty ?? 0) * entry.NTaxPrice - (entry.NMaxTaxTotal ?? 0)))
                    {
                        BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，原币基本单位（上限数量×含税单价）与价税合计相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                    }

                    if (entry.NMaxTotal * entry.Discount * UserConfigSetting.BillPriceBalance / returnMinQty < Math.Abs((entry.NMaxTotal ?? 0) * entry.Discount - (entry.NMaxDiscountTotal ?? 0)))
                    {
                        BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，原币（上限金额×扣率）与折后金额相差大于" + UserConfigSetting.BillPriceBalance + "％，请确认后重试！");
                    }

                    if (entry.NMaxDiscountTotal * (1 + entry.Tax / 100) * UserConfigSetting.BillPriceBalance / returnMinQty < Math.Abs((entry.NMaxDiscountTotal ?? 0) * (1 + entry.Tax / 100) - (entry.NMaxTaxTotal ?? 0)))
                    {
                        BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，原币（上限折后金额×税率）与含税金额相差大于" + UserConfigSetting.BillPriceBalance + "％，请确认后重试！");
                    }

                    // Absolute tax-money check on the original-currency upper-limit amounts.
                    if (Math.Abs((entry.NMaxTaxTotal ?? 0) - (entry.NMaxDiscountTotal ?? 0) - (entry.NMaxTaxMoney ?? 0)) > UserConfigSetting.BillTaxTotalBalance)
                    {
                        BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，原币（上限含税金额-折后金额）与价税合计相差大于" + UserConfigSetting.BillTaxTotalBalance + "，请确认后重试！");
                    }

                    if (entry.MaxMQty * entry.MDiscountPrice * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MaxMQty ?? 0) * entry.MDiscountPrice - (entry.MaxDiscountTotal ?? 0)))
                    {
                        BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，本币大单位（上限数量×折后单价）与折后金额相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                    }

                    if (entry.MaxQty * entry.DiscountPrice * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MaxQty ?? 0) * entry.DiscountPrice - (entry.MaxDiscountTotal ?? 0)))
                    {
                        BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，本币基本单位（上限数量×折后单价）与折后金额相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                    }

                    if (entry.MaxMQty * entry.MPrice * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MaxMQty ?? 0) * (entry.MPrice ?? 0) - (entry.MaxTotal ?? 0)))
                    {
                        BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，本币大单位（上限数量×单价）与金额相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                    }

                    if (entry.MaxQty * entry.Price * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MaxQty ?? 0) * (entry.Price ?? 0) - (entry.MaxTotal ?? 0)))
                    {
                        BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，本币基本单位（上限数量×单价）与金额相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                    }

                    if (entry.MaxMQty * entry.MTaxPrice * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MaxMQty ?? 0) * entry.MTaxPrice - (entry.MaxTaxTotal ?? 0)))
                    {
                        BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，本币大单位（上限数量×含税单价）与价税合计相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                    }

                    if (entry.MaxQty * entry.TaxPrice * UserConfigSetting.BillMoneyBalance / returnMinQty < Math.Abs((entry.MaxQty ?? 0) * entry.TaxPrice - (entry.MaxTaxTotal ?? 0)))
                    {
                        BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，本币基本单位（上限数量×含税单价）与价税合计相差大于" + UserConfigSetting.BillMoneyBalance + "％，请确认后重试！");
                    }

                    if (entry.MaxTotal * entry.Discount * UserConfigSetting.BillPriceBalance / returnMinQty < Math.Abs((entry.MaxTotal ?? 0) * entry.Discount - (entry.MaxDiscountTotal ?? 0)))
                    {
                        BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，本币（上限金额×扣率）与折后金额相差大于" + UserConfigSetting.BillPriceBalance + "％，请确认后重试！");
                    }

                    if (entry.MaxDiscountTotal * (1 + entry.Tax / 100) * UserConfigSetting.BillPriceBalance / returnMinQty < Math.Abs((entry.MaxDiscountTotal ?? 0) * (1 + entry.Tax / 100) - (entry.MaxTaxTotal ?? 0)))
                    {
                        BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，本币（上限折后金额×税率）与含税金额相差大于" + UserConfigSetting.BillPriceBalance + "％，请确认后重试！");
                    }

                    // Absolute tax-money check on the local-currency upper-limit amounts, the last
                    // check made on each row.
                    if (Math.Abs((entry.MaxTaxTotal ?? 0) - (entry.MaxDiscountTotal ?? 0) - (entry.MaxTaxMoney ?? 0)) > UserConfigSetting.BillTaxTotalBalance)
                    {
                        BillHandleResultException.ThrowError("单据第" + (entry.__RowIndex + 1) + "行的商品，本币（上限含税金额-折后金额）与价税合计相差大于" + UserConfigSetting.BillTaxTotalBalance + "，请确认后重试！");
                    }
                }
            }
        }

        /// <summary>
        /// 已被引用的报价明细不能删除
        /// </summary>
        private void CheckDeleteDetails()
        {
            // Reads the stored detail rows of this bill by id and type within the current
            // transaction. It is called only when BillNumberId is positive.
            var sql = "select Id,IsDone from dbo.Bill_PriceResponseBill where billnumberid=@billnumberid and billtype=@billtype";
            var param = new SqlDbParameters();
            param.Add("@billnumberid", PriceResponseBillEntity.BillNumberId);
            param.Add("@billtype", PriceResponseBillEntity.BillType);

            var rs = IDbContext.Query<dynamic>(sql, param, IDbContext.Transaction);
            // The projection keeps one element per row, so this block runs whenever the query
            // returned any row at all.
            if (rs.Select(a => a.IsDone == 1).Any())
            {
                //已引用的明细ID与当前明细ID比对
                var inDetailIds = rs.Where(a => a.IsDone == 1).Select(a => (long)a.Id);
                // Only positive IDs take part, so lines without a stored ID can never match a
                // stored row.
                var nowIdsData = PriceResponseBillEntity.Details.Where(a => a.ID > 0).Select(a => a.ID);
                // For example, stored completed Ids {5, 8} and current IDs {5, 9} give deleteIds
                // {8}, which throws.
                var deleteIds = inDetailIds.Except(nowIdsData);

                // Throws only when some completed stored line is missing from the current details;
                // lines that are not completed may be removed freely.
                BillHandleResultException.ThrowError(deleteIds.Any(), "已被引用的报价明细不能删除！请重新调用后重试！");
            }
        }

        /// <summary>
        /// 检测单据状态 被处理过则请重新调入单据处理
        /// </summary>
        private void CheckBillStateChange()
        {
            // Reads the stop and done flags of the stored detail rows so they can be compared with
            // the in-memory details.
            var sql = "select ID,IsStop,IsDone from dbo.Bill_PriceResponseBill where billnumberid=@billnumberid and billtype=@billtype";
            var param = new SqlDbParameters();
            param.Add("@billnumberid", PriceResponseBillEntity.BillNumberId);
            param.Add("@billtype", PriceResponseBillEntity.BillType);

            var rs = IDbContext.Query(sql, param, IDbContext.Transaction);
            // A bill with no stored rows skips the comparison.
            if (rs != null && rs.Any())
            {
                //明细的中止、完成状态与数据库不一致则视为已发生改变
                var details = PriceResponseBillEntity.Details.Where(a => a.ID > 0);

                // Every current detail with a positive ID needs a stored row with the same ID,
                // IsStop and IsDone. For example, detail 5 with IsDone 0 against stored row 5 with
                // IsDone 1 throws, and so does a detail whose stored row is gone.
                BillHandleResultException.ThrowError(!details.All(a => rs.Any(b => a.ID == b.ID && b.IsStop == a.IsStop && b.IsDone == a.IsDone)), "该单据状态已发生改变，请重新调入单据处理");
            }
        }

        /// <summary>
        /// 检测该报价单对应的需求单是否已被中止
        /// </summary>
        private void CheckStopIndex()
        {
            // Bills whose id is zero or below skip the lookup entirely.
            if (PriceResponseBillEntity.BillNumberId > 0)
            {
                // The bill's row in Bill_AskResponsePriceIndex with the same id and type decides
                // whether the bill may be saved.
                var sql = "select IsStop from dbo.Bill_AskResponsePriceIndex where billnumberid=@billnumberid and billtype=@billtype";

                var param = new SqlDbParameters();
                param.Add("@billnumberid", PriceResponseBillEntity.BillNumberId);
                param.Add("@billtype", PriceResponseBillEntity.BillType);

                // Returns the first matching row, or null when there is none.
                var data = IDbContext.QueryFirstOrDefault(sql, param, IDbContext.Transaction);
                if (data != null)
                    BillHandleResultException.ThrowError(data.IsStop == 1, "该单据状态已被中止，不能保存！");
                else
                {
                    // A missing row is treated as a deleted bill, so this branch always throws.
                    BillHandleResultException.ThrowError(true, "单据被删除或者不存在，请重新打开单据做单！");
                }
            }
        }
    }
}
