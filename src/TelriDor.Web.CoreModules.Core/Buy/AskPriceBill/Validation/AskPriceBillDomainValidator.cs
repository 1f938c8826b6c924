/*
 * Checks a purchase inquiry bill, held in the entity given to the constructor, against a set of
 * rules, and hands each failing condition and its message to BillHandleResultException.ThrowError.
 * ProcessValidation runs the header checks, then the per-row detail checks, then a credit lookup.
 * The header checks cover the account and bill-code duplication, chosen by UserConfigSetting
 * flags. PassProcessValidation is a lighter path that only re-checks the bill code under one
 * setting. DoPromoCheckFilter applies a separate set of required-field rules for promotion use.
 * All paths read the same AskPriceBillEntity and pass database-backed checks to a
 * CommonDomainValidator built on the same DbContext.
 */
using TelriDor.Common;
using TelriDor.Common.Core.Enums;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Buy.AskBill.Dto;
using TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using System;
using static TelriDor.Web.Core.Response.ReturnCodeDefine;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Validation
{
    /// <summary>
    /// 采购询价单领域校验器
    /// </summary>
    public class AskPriceBillDomainValidator : IAskPriceBillDomainValidator
    {
        /// <summary>
        /// 数据库连接
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 采购询价单体
        /// </summary>
        protected AskPriceBillEntity AskPriceBillEntity { get; set; }

        /// <summary>
        /// 通用领域校验器
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContext">数据库连接</param>
        /// <param name="askPriceBillEntity"></param>
        public AskPriceBillDomainValidator(DbContext dbContext, AskPriceBillEntity askPriceBillEntity)
        {
            DbContext = dbContext;
            AskPriceBillEntity = askPriceBillEntity;
            // The helper is built on the same dbContext, so its account, bill-code and credit
            // queries run on the connection the caller passed in.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 执行校验
        /// </summary>
        public void ProcessValidation()
        {
            // Header rules run before row rules and the credit lookup. A bill with a bad header is
            // therefore reported on its header before any row message is produced.
            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 校验单据头（主表）
        /// </summary>
        public void CheckBillIndex()
        {
            ValidatorUtil.CheckValidateAccount(); //账簿校验
            // The flags give four outcomes. If repeats are allowed, no code check runs. If repeats
            // are disallowed and alerting is on, CheckBillCode runs when IfBillCode is false and
            // CheckBillCodeWithConfirm runs when it is true. If repeats are disallowed and
            // alerting is off, CheckBillCodeWithAuto runs.
            if (!UserConfigSetting.BillCodeAllowRepeat) //BillCodeAllowRepeat为true重复编号不校验
            {
                if (UserConfigSetting.AlertBillCodeRepeat) //BillCodeAllowRepeat = 0重复编号不校验  BillCodeAllowRepeat = 1重复编号进行确认或不校验   AlertBillCodeRepeat=1校验 ，UserConfigSetting.IfBillCode=true覆盖保存  false重复编号提示
                {
                    if (!UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(AskPriceBillEntity.BillType, AskPriceBillEntity.BillCode, AskPriceBillEntity.BillNumberId); //原设计稿是：弹框提示  编号已经存在，是否替换编号（true，false）提示框提示后根据参数决定覆盖还是提示编号已存在     
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(AskPriceBillEntity.BillType, AskPriceBillEntity.BillCode, AskPriceBillEntity.BillNumberId); //原设计稿是：弹框提示  编号已经存在，是否替换编号（true，false）没有提示框重复编号直接返回msg
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat)  //AlertBillCodeRepeat=0 或null，进行校验  （本质不能重复编号）
                {
                    ValidatorUtil.CheckBillCodeWithAuto(AskPriceBillEntity.BillType, AskPriceBillEntity.BillCode, AskPriceBillEntity.BillNumberId); //BillCodeAllowRepeat==false && AlertBillCodeRepeat == false  保存时校验，若编号存在直接返回提示（不能重复编号）
                }
            }
        }

        /// <summary>
        /// 校验单据体（明细表）
        /// </summary>
        public void CheckBillDetails()
        {
            // Only the general row rules run on this path; the stricter promotion field checks are
            // applied only through DoPromoCheckFilter.
            CheckCommonDetails(); //FillBillEntity转前台bill上的Validator检验
        }

        /// <summary>
        /// 单据结尾校验
        /// </summary>
        public void CheckBillEnd()
        {
            CheckArLimit();
        }

        /// <summary>
        /// 执行保存前，单据实体（主表）进行二次确认
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
        }

        /// <summary>
        /// 执行校验(手工通过)
        /// </summary>
        public void PassProcessValidation()
        {
            // A bill-code check runs here only when BillCodeCreateTime is the string "2" and
            // repeated codes are disallowed, and it uses the confirm variant. Any other
            // combination of settings returns without checking anything.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(
                    AskPriceBillEntity.BillType,
                    AskPriceBillEntity.BillCode,
                    AskPriceBillEntity.BillNumberId);
            }
        }

        #region dopromo
        /// <summary>
        /// 促销过滤器
        /// </summary>
        public void DoPromoCheckFilter()
        {
            // The header is checked before the rows, so a missing header field is reported even
            // when the rows are also incomplete.
            doPromoBillHeadCheck();
            doPromoBillDetailCheck();
        }

        /// <summary>
        /// 促销验证单据主表
        /// </summary>
        public void doPromoBillHeadCheck()
        {
            // Empty strings count as missing text. For the ID fields that follow, zero counts as
            // not chosen.
            BillHandleResultException.ThrowError(string.IsNullOrEmpty(AskPriceBillEntity.BillCode), "单据编号不能为空！");
            BillHandleResultException.ThrowError(string.IsNullOrEmpty(AskPriceBillEntity.BillDate), "单据日期不能为空！");
            BillHandleResultException.ThrowError(AskPriceBillEntity.SID == 0, "分支机构不能为空！");
            BillHandleResultException.ThrowError(AskPriceBillEntity.DID == 0, "部门不能为空！");
            BillHandleResultException.ThrowError(AskPriceBillEntity.EID == 0, "经手人不能为空！");
            BillHandleResultException.ThrowError(AskPriceBillEntity.DealBID == 0, "往来单位不能为空！");
            BillHandleResultException.ThrowError(AskPriceBillEntity.BID == 0, "结算单位不能为空！");
        }

        /// <summary>
        /// 促销验证单据附表
        /// </summary>
        public void doPromoBillDetailCheck()
        {

            // An empty row list is rejected before the loop, so the per-row messages below are
            // never reached for such a bill.
            BillHandleResultException.ThrowError(AskPriceBillEntity.Details.Count == 0, "没有填写出库商品！");

            foreach (AskPriceBillDetailEntity item in AskPriceBillEntity.Details)
            {
                // Row numbers in messages are one-based; a __RowIndex of 0 is reported as row 1.
                string msg = string.Format("第{0}行商品没有填写", (item.__RowIndex + 1));

                BillHandleResultException.ThrowError(string.IsNullOrEmpty(item.FullName), msg + "商品！");
                BillHandleResultException.ThrowError(item.Qty == 0, msg + "数量！");
                BillHandleResultException.ThrowError(item.Price == 0, msg + "单价！");
                BillHandleResultException.ThrowError(item.Discount == 0, msg + "扣率！");
                // A zero discount is already caught by the line above; this line also rejects 10
                // and above and negative values. For example, 9.5 passes and 10 fails.
                BillHandleResultException.ThrowError(item.Discount >= 10 || item.Discount <= 0, msg + "扣率,且系统要求大于0小于10！");
                BillHandleResultException.ThrowError(item.FloatQty == 0, msg + "浮动单位数量！");
                BillHandleResultException.ThrowError(item.FloatUnitRate == 0, msg + "浮动单位换算率！");
                // A null or empty remark passes; only text longer than 255 characters is rejected.
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(item.Remarks) && item.Remarks.Length > 255, msg + "或者明细备注超过长度！");
            }
        }

        #endregion


        #region 公共方法
        /// <summary>
        /// 校验通用单据明细的方法（非促销校验方法）
        /// </summary>
        private void CheckCommonDetails()
        {
            // Rows are checked in list order, and within a row each rule is tested in the order
            // written, so the first failing rule decides which message is produced.
            foreach (AskPriceBillDetailEntity tmpEntity in AskPriceBillEntity.Details)
            {
                BillHandleResultException.ThrowError(
                    tmpEntity.Qty <= 0,
                    string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", tmpEntity.__RowIndex + 1)); //FillBillEntity转前台bill上的Validator检验

                // The discount is tested together with the amounts, so a negative discount
                // produces the amount message.
                if (tmpEntity.Total < 0 || tmpEntity.Discount < 0 || tmpEntity.TaxTotal < 0)
                {
                    BillHandleResultException.ThrowError(
                        string.Format("单据第{0}行的商品，存在金额为负数的情况，请确认后重试！", tmpEntity.__RowIndex + 1));
                }

                if (tmpEntity.Price < 0 || tmpEntity.DiscountPrice < 0 || tmpEntity.TaxPrice < 0)
                {
                    BillHandleResultException.ThrowError(
                        string.Format("单据第{0}行的商品，存在价格为负数的情况，请确认后重试！", tmpEntity.__RowIndex + 1));
                }

                // The three totals must be all zero or all non-zero. For example, Total 100,
                // DiscountTotal 0 and TaxTotal 113 fail, while 0/0/0 and 100/90/101.7 pass.
                if ((tmpEntity.Total == 0 || tmpEntity.DiscountTotal == 0 || tmpEntity.TaxTotal == 0) &&
                    (tmpEntity.Total != 0 || tmpEntity.DiscountTotal != 0 || tmpEntity.TaxTotal != 0))
                {
                    BillHandleResultException.ThrowError(string.Format(
                        "单据第{0}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", tmpEntity.__RowIndex + 1));
                }

                // The same all-or-nothing zero rule is applied to the three unit prices.
                if ((tmpEntity.Price == 0 || tmpEntity.DiscountPrice == 0 || tmpEntity.TaxPrice == 0) &&
                    (tmpEntity.Price != 0 || tmpEntity.DiscountPrice != 0 || tmpEntity.TaxPrice != 0))
                {
                    BillHandleResultException.ThrowError(string.Format(
                        "单据第{0}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", tmpEntity.__RowIndex + 1));
                }

                //存在单据存在金额误差的情况，允许在服务的单据校验通过配置的金额误差间进行调整，但是消耗服务端的性能
                if (tmpEntity.NDiscountTotal != 0
                    && Math.Abs(((tmpEntity.MQty * tmpEntity.NMDiscountPrice) /
                    tmpEntity.NDiscountTotal) - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                {
                    // Reached when large-unit quantity times the base-currency large-unit
                    // discounted price strays from the base-currency discounted total by more than
                    // BillMoneyBalance percent. A zero total skips the test, which also avoids
                    // dividing by zero.
                    BillHandleResultException.ThrowError(string.Format(
                        "单据第{0}行的商品，（数量×单价）与金额相差大于{1}％，请确认后重试！",
                        tmpEntity.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }

                // The ratio is |(Qty×Price)/Total − 1| × 100. For Qty 10, Price 9.9 and Total 100
                // this is |0.99 − 1| × 100 = 1, which fails when BillMoneyBalance is 0.5 and
                // passes when it is 2. The next two blocks apply the same test to the discounted
                // and tax-inclusive pairs.
                if (tmpEntity.Total != 0 &&
                        Math.Abs(((tmpEntity.Qty * tmpEntity.Price) / tmpEntity.Total) - 1) * 100 >
                             UserConfigSetting.BillMoneyBalance)
                {
                    BillHandleResultException.ThrowError(string.Format(
                        "单据第{0}行的商品，（数量×单价）与金额相差大于{1}％，请确认后重试！",
                        tmpEntity.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }

                if (tmpEntity.DiscountTotal != 0 &&
                        Math.Abs(((tmpEntity.Qty * tmpEntity.DiscountPrice) / tmpEntity.DiscountTotal) - 1) * 100 >
                             UserConfigSetting.BillMoneyBalance)
                {
                    BillHandleResultException.ThrowError(string.Format(
                        "单据第{0}行的商品，（数量×折后单价）与折后金额相差大于{1}％，请确认后重试！",
                        tmpEntity.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }

                if (tmpEntity.TaxTotal != 0 &&
                        Math.Abs(((tmpEntity.Qty * tmpEntity.TaxPrice) / tmpEntity.TaxTotal) - 1) * 100 >
                             UserConfigSetting.BillMoneyBalance)
                {
                    BillHandleResultException.ThrowError(string.Format(
                        "单据第{0}行的商品，（数量×含税单价）与价税合计相差大于{1}％，请确认后重试！",
                        tmpEntity.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }

                // Without double units, or when the large-unit rate is 1, the large-unit quantity
                // must equal the base quantity. For example, Qty 5 with MQty 4 fails. With double
                // units on and a rate such as 12, this rule is skipped.
                if (!UserConfigSetting.DoubleUnit || tmpEntity.MUnitRate == 1)
                {
                    if (tmpEntity.MQty != tmpEntity.Qty)
                    {
                        BillHandleResultException.ThrowError(string.Format(
                            "单据第{0}行商品【{1}】基本单位数量和大单位数量不相等，请修改数量重新保存！",
                            tmpEntity.__RowIndex + 1, tmpEntity.FullName));
                    }
                }

                if (!string.IsNullOrEmpty(tmpEntity.ExpiryDate))
                {
                    // The expiry date must fall strictly after the system start date, so an expiry
                    // on that same day is rejected. A string Convert.ToDateTime cannot parse
                    // throws FormatException instead of producing a bill message.
                    if (Convert.ToDateTime(tmpEntity.ExpiryDate) <= Convert.ToDateTime(StypeMonthProcSetting.SysStartDate))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行商品【{1}】失效日期小于系统开账日期，请修改数量重新保存！", tmpEntity.__RowIndex + 1, tmpEntity.FullName));
                    }
                }

                //生效日期、失效日期同时存在时，生效日期不能晚于失效日期
                if (!string.IsNullOrEmpty(tmpEntity.StartDate) && !string.IsNullOrEmpty(tmpEntity.ExpiryDate))
                {
                    // Only a start date strictly later than the expiry date fails; equal dates
                    // pass.
                    if (Convert.ToDateTime(tmpEntity.StartDate) > Convert.ToDateTime(tmpEntity.ExpiryDate))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行商品【{1}】生效日期在失效日期之前，请修改数量重新保存！", tmpEntity.__RowIndex + 1, tmpEntity.FullName));
                    }
                }
            }
        }

        /// <summary>
        /// 检测信用额
        /// </summary>
        private void CheckArLimit()
        {
            decimal _AllowOpPeriod = 0; //额外允许超支的金额
            decimal _CreditULine = 0;  //信用额

            // Both values start at zero and are passed by ref so AchieveARValue can fill them for
            // the settlement unit BID and branch SID.
            ValidatorUtil.AchieveARValue(AskPriceBillEntity.BID, AskPriceBillEntity.SID, ref _AllowOpPeriod, ref _CreditULine);
        }
        #endregion
    }
}
