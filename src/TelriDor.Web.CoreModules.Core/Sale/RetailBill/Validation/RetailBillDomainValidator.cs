/*
 * Validates a retail sales bill held in one RetailBillEntity before it is saved or posted. Hard
 * failures raise BillHandleResultException errors, and softer ones raise confirmation exceptions
 * the user may acknowledge. ProcessValidation runs header, detail, totals and final date checks in
 * that order, and each check stops at the first failing rule or row. Most rule work goes to a
 * CommonDomainValidator built on the same DbContext, while cost and lowest-price lookups query the
 * database directly inside the context's transaction. Global UserConfigSetting and LimitSetting
 * flags steer every branch, and the entity's CheckIndex decides which confirmations are still
 * raised: -999 suppresses several, and row confirmations fire only for rows after it.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Sale.RetailBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Sale.RetailBill.Validation
{
    /// <summary>
    /// Holds one bill and one helper for its whole life, so a new instance is needed for each bill
    /// being validated.
    /// </summary>
    public class RetailBillDomainValidator : IRetailBillDomainValidator, IDomainValidator
    {
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// The bill under validation. Every check reads it, and nothing here writes back to it.
        /// </summary>
        protected RetailBillEntity RetailBillEntity { get; set; }

        /// <summary>
        /// Shared rule helper, created by the constructor on the same DbContext so its queries join
        /// the same transaction.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// Both arguments are stored as given; no null check is made here, so a null entity fails
        /// only when a check first reads it.
        /// </summary>
        public RetailBillDomainValidator(DbContext dbContext, RetailBillEntity retailBillEntity)
        {
            DbContext = dbContext;
            RetailBillEntity = retailBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// Order matters: header rules (account, code, cost centre, date) run before the per-row
        /// checks, totals and payment are checked after rows, and the date check before saving
        /// comes last. The first thrown exception ends the whole run.
        /// </summary>
        public void ProcessValidation()
        {
            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// Runs the account check first, then the bill code rules, then the cost-centre, date and
        /// header discount checks through the helper.
        /// </summary>
        public void CheckBillIndex()
        {
            ValidatorUtil.CheckValidateAccount();

            //不允许重复时检测
            #region 单据编码
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                //保存时生成，进草稿才跳过检测
                if (RetailBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2")
                {
                    //不检测
                }
                else if ((UserConfigSetting.AlertBillCodeRepeat && RetailBillEntity.Draft) || !RetailBillEntity.Draft)
                {
                    // IfBillCode chooses between the plain duplicate check and the variant that
                    // asks the user to confirm.
                    if (!UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(RetailBillEntity.BillType, RetailBillEntity.BillCode, RetailBillEntity.BillNumberId);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(RetailBillEntity.BillType, RetailBillEntity.BillCode, RetailBillEntity.BillNumberId);
                    }
                }
                //不提示单据编号，保存、进草稿自动取，过账自动取
                else if (!UserConfigSetting.AlertBillCodeRepeat && RetailBillEntity.Draft)
                {
                    ValidatorUtil.CheckBillCodeWithAuto(RetailBillEntity.BillType, RetailBillEntity.BillCode, RetailBillEntity.BillNumberId);
                }
            }
            #endregion

            ValidatorUtil.CheckAcItems(RetailBillEntity.ARAPACID, RetailBillEntity.SID);

            ValidatorUtil.CheckCid(RetailBillEntity.ARAPACID, RetailBillEntity.SID, RetailBillEntity.CID);

            // The bill date is checked against the branch, with false and 0 passed as the fixed
            // flag and index arguments for retail bills.
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(RetailBillEntity.SID, false, RetailBillEntity.BillDate, RetailBillEntity.Draft, RetailBillEntity.BillType, 0);

            ValidatorUtil.CheckDiscount(RetailBillEntity.BillType, RetailBillEntity.Discount);
        }

        /// <summary>
        /// Runs the lowest-discount, common row, serial, price and stock checks in turn. The
        /// virtual stock check follows only when every listed condition holds.
        /// </summary>
        public void CheckBillDetails()
        {
            // @销售下限价校验
            CheckBuyOrSaleMinDiscount();
            // @公共检测过账
            CheckCommonDetails();
            // @序列号检测
            CheckSeriaDetails();
            CheckPrice();
            CheckStockQty();
            // VirtualStockBillType is a comma list of bill type numbers, and DraftPosting a comma
            // list of 0/1 states. A posted bill (Draft false) becomes "1" and a draft becomes "0",
            // so a DraftPosting of "1" checks only postings.
            if (UserConfigSetting.isVirtualStock
                && UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)RetailBillEntity.BillType).ToString())
                && UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(RetailBillEntity.Draft)).ToString())
                && RetailBillEntity.Details != null && RetailBillEntity.Details.Count > 0 && !RetailBillEntity.SkipVirtualStock)
            {
                // Builds one virtual stock row per detail. The final -1 is passed unchanged for
                // every row, and the helper then checks the whole list at once against this bill's
                // id.
                var tableVirtualStock = new List<VirtualStockEntity>();
                foreach (RetailBillDetailEntity detail in RetailBillEntity.Details)
                {
                    this.ValidatorUtil.AppendVirtualToTable(tableVirtualStock, detail.KID, detail.PID, detail.ProduceDate, detail.ValidDate, detail.ItemID
                                       , detail.GoodsNumber, detail.CargoID, detail.Qty, detail.UID, detail.MUID, detail.GoodsCostPrice, -1);
                }
                this.ValidatorUtil.CheckVirtualStock(RetailBillEntity.BillNumberId, (int)RetailBillEntity.BillType, tableVirtualStock);
            }
        }

        /// <summary>
        /// Checks preference money and payment direction first, then the rate and the VIP rules.
        /// Only after those comes the cash shortfall confirmation, so hard errors win over that
        /// prompt.
        /// </summary>
        public void CheckBillEnd()
        {
            ValidatorUtil.CheckPreferenceMoney(RetailBillEntity.PreferenceMoney, RetailBillEntity.NPreferenceMoney, RetailBillEntity.Maker);

            //控制单据上的收付款不能大于本单金额
            CheckOutOfPayMoney();

            ValidatorUtil.CheckRate(RetailBillEntity.Rate, RetailBillEntity.TotalMoney, RetailBillEntity.NTotalMoney, RetailBillEntity.TotalInMoney, RetailBillEntity.NTotalInMoney);

            #region 会员
            // 检查VIP
            VipValidation();
            #endregion

            //检测收款金额是否小于合计
            if (RetailBillEntity.CheckIndex != -999)
            {
                // Example: NTotalMoney 100, NPreferenceMoney 5, NTotalInMoney 90 gives 90 < 95, so
                // the shortfall confirmation is raised. The -999 passed with it is the same value
                // that switches this check off above.
                if (RetailBillEntity.NTotalInMoney < RetailBillEntity.NTotalMoney - RetailBillEntity.NPreferenceMoney)
                {
                    BillHandleResultException.ThrowConfirmWithSkip(true, "收现金额不足\n\n", MsgType.保存确认, -999);
                }
            }
        }

        /// <summary>
        /// Delegates the last date and branch check before saving, with false and -999 as fixed
        /// arguments.
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // 最后一次检测
            ValidatorUtil.BeforeSaveIndexValidate(RetailBillEntity.BillDate, RetailBillEntity.BillType, RetailBillEntity.SID, false, -999);
        }

        /// <summary>
        /// A lighter path than ProcessValidation: only the bill code and VIP rules are rerun. The
        /// code is checked here when the creation-time setting is "2" and repeats are not allowed,
        /// the same case that CheckBillIndex skips for drafts.
        /// </summary>
        public void PassProcessValidation()
        {
            // @单据编码
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(RetailBillEntity.BillType, RetailBillEntity.BillCode, RetailBillEntity.BillNumberId);
            }
            //如果没有以下限制的话 检测 会员金额 积分 (积分和会员金额设置与单据无关)
            if (!LimitSetting.LIMIT_RETAIL_BILL && !LimitSetting.LIMIT_RETAIL_MODIFY)
            {
                VipValidation();
            }
        }

        /// <summary>
        /// Checks, in order, that the VIP applies to the bill's branch, the payment account type
        /// against the CID, the card's closing state at the bill date, and the top-up or received
        /// amount. The first failure throws.
        /// </summary>
        public void VipValidation()
        {
            // @检查VIP
            ValidatorUtil.CheckVipApplyStype(RetailBillEntity.VipId, RetailBillEntity.SID);
            // 会员卡 以及 会员总额 不能为统收统支
            ValidatorUtil.VipCardIsSysBaseAccount(RetailBillEntity.MultAType, RetailBillEntity.CID);

            // @ 销户检测
            ValidatorUtil.CheckVipCardNo(RetailBillEntity.VipId, RetailBillEntity.BillDate);
            // @ 充值检测
            ValidatorUtil.CheckVipCz(true, RetailBillEntity.NTotalInMoney, RetailBillEntity.MultAType, RetailBillEntity.AID, RetailBillEntity.SID);
        }

        /// <summary>
        /// Header rules run before detail rules, so a missing header field is reported before any
        /// row problem.
        /// </summary>
        public void DoPromoCheckFilter()
        {
            doPromoBillHeadCheck();
            doPromoBillDetailCheck();
        }    

        /// <summary>
        /// Each call throws on its own condition, so only the first empty field is reported. Ids
        /// are treated as missing when they equal 0.
        /// </summary>
        public void doPromoBillHeadCheck() 
        {
            BillHandleResultException.ThrowError(string.IsNullOrEmpty(RetailBillEntity.BillCode), "单据编号不能为空！");
            BillHandleResultException.ThrowError(string.IsNullOrEmpty(RetailBillEntity.BillDate), "单据日期不能为空！");
            BillHandleResultException.ThrowError(RetailBillEntity.SID == 0, "分支机构不能为空！");
            BillHandleResultException.ThrowError(RetailBillEntity.DID == 0, "部门不能为空！");
            BillHandleResultException.ThrowError(RetailBillEntity.EID == 0, "经手人不能为空！");
            BillHandleResultException.ThrowError(RetailBillEntity.DealBID == 0, "往来单位不能为空！");
            BillHandleResultException.ThrowError(RetailBillEntity.BID == 0, "结算单位不能为空！");
            BillHandleResultException.ThrowError(RetailBillEntity.KOutID == 0, "出库仓库不能为空！");
        }

        /// <summary>
        /// Throws at once when Details is empty. After that, rows are checked in list order and the
        /// first failing rule in the first bad row ends the check.
        /// </summary>
        public void doPromoBillDetailCheck()
        {           
            BillHandleResultException.ThrowError(RetailBillEntity.Details.Count == 0, "没有填写出库商品！");

            foreach (RetailBillDetailEntity detail in RetailBillEntity.Details)
            {
                // Row numbers in messages are the zero-based __RowIndex plus one, so index 0 shows
                // as row 1.
                string rowString = string.Format("第{0}行商品没有填写", detail.__RowIndex + 1);
                BillHandleResultException.ThrowError(string.IsNullOrEmpty(detail.FullName), rowString + "商品！");
                BillHandleResultException.ThrowError(detail.KID == 0, rowString + "仓库！");
                BillHandleResultException.ThrowError(detail.Qty == 0, rowString + "数量！");
                BillHandleResultException.ThrowError(detail.Price == 0, rowString + "单价！");
                BillHandleResultException.ThrowError(detail.Discount == 0, rowString + "扣率！");
                // Discount must lie strictly between 0 and 10, so 0, 10 and negative values all
                // fail; 9.5 passes.
                BillHandleResultException.ThrowError(detail.Discount >= 10 || detail.Discount <= 0, rowString + "扣率,且系统要求大于0小于10！");
                BillHandleResultException.ThrowError(detail.FloatQty == 0, rowString + "浮动单位数量！");
                BillHandleResultException.ThrowError(detail.FloatUnitRate == 0, rowString + "浮动单位换算率！");
                // Remarks longer than 255 characters fail, while null or empty remarks pass.
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(detail.Remarks) && detail.Remarks.Length > 255, rowString + "或者明细备注超过长度！");

                if (UserConfigSetting.mngcargospace)
                {
                    BillHandleResultException.ThrowError(detail.CargoID == 0, rowString + "出库货位！");
                }

                if (UserConfigSetting.IfUseGoodsNumber)
                {
                    BillHandleResultException.ThrowError(string.IsNullOrEmpty(detail.GoodsNumber), rowString + "批号！");
                }

                if (UserConfigSetting.mngSerial && detail.IfSerial == 1)
                {
                    // Serial holds the row's serial numbers joined by this separator character,
                    // and the count is the number of pieces. Example: three pieces give 3, so Qty
                    // must be exactly 3, and an empty Serial counts as 0.
                    decimal serialQty = string.IsNullOrEmpty(detail.Serial) ? 0 : detail.Serial.Split('я').Length;
                    BillHandleResultException.ThrowError(detail.Qty != serialQty, string.Format("第{0}行商品的序列号必须和数量相等！", detail.__RowIndex + 1));
                }

                // Applies only when free items are in use and the row has no item id (ItemID 0).
                if (UserConfigSetting.IsFreeItem && detail.ItemID == 0)
                {
                    BillHandleResultException.ThrowError(string.IsNullOrEmpty(RetailBillEntity.PayTag) && RetailBillEntity.PayTag != "0", rowString + "自由项！");
                }
            }
        }

        /// <summary>
        /// 生成出库单前、后检查虚拟库存
        /// </summary>
        public void ValidateVirtualStockAfterSave()
        {
            // Same conditions and row building as the virtual stock check in CheckBillDetails, but
            // the list goes to the after-save variant of the helper.
            if (UserConfigSetting.isVirtualStock
                && UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)RetailBillEntity.BillType).ToString())
                && UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(RetailBillEntity.Draft)).ToString())
                && RetailBillEntity.Details != null && RetailBillEntity.Details.Count > 0 && !RetailBillEntity.SkipVirtualStock)
            {
                var tableVirtualStock = new List<VirtualStockEntity>();
                foreach (RetailBillDetailEntity detail in RetailBillEntity.Details)
                {
                    this.ValidatorUtil.AppendVirtualToTable(tableVirtualStock, detail.KID, detail.PID, detail.ProduceDate, detail.ValidDate, detail.ItemID
                                       , detail.GoodsNumber, detail.CargoID, detail.Qty, detail.UID, detail.MUID, detail.GoodsCostPrice, -1);
                }
                this.ValidatorUtil.CheckVirtualStockAfterSave(RetailBillEntity.BillNumberId, (int)RetailBillEntity.BillType, tableVirtualStock);
            }
        }

        /// <summary>
        /// For a bill total of zero or more, the received amount must not be negative. For a
        /// negative total, it must not be positive, and it must not go further below zero than the
        /// total after preference money.
        /// </summary>
        private void CheckOutOfPayMoney()
        {
            if (RetailBillEntity.NTotalMoney >= 0)
            {
                BillHandleResultException.ThrowError(RetailBillEntity.NTotalInMoney < 0, "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");
            }
            else
            {
                BillHandleResultException.ThrowError(RetailBillEntity.NTotalInMoney > 0, "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");
                // Example: NTotalMoney -100, NPreferenceMoney 0. NTotalInMoney -80 gives -20 and
                // passes, while -120 gives 20 > 0 and fails.
                if (RetailBillEntity.NTotalMoney - RetailBillEntity.NTotalInMoney - RetailBillEntity.NPreferenceMoney > 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// Reads the current employee's lowest allowed discount, with pType 2 as the type argument.
        /// A result of 0 turns the check off. Otherwise every offending row is collected into one
        /// table, raised as a single confirmation.
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
            const int pType = 2;
            var minDiscount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, pType);

            if (minDiscount == 0)
            {
                return;
            }
            var tableMinDiscount = ValidatorUtil.CreateMinDiscountTable();
            for (int i = 0; i < RetailBillEntity.Details.Count; i++)
            {
                var detail = RetailBillEntity.Details[i];
                // Rows whose price came from member, promotion, tracking or advanced-price sources
                // are exempt, as are rows whose discount already reaches the minimum.
                if (detail.PriceSource == "会员折扣"
                    || detail.PriceSource == "会员价格"
                    || detail.PriceSource == "促销活动"
                    || detail.PriceSource == "简易促销"
                    || detail.PriceSource == "价格跟踪"
                    || detail.PriceSource.Contains("高级价格")
                    || detail.PriceSource.Contains("最近价跟踪")
                    || detail.Discount >= minDiscount)
                {
                    continue;
                }
                if (detail.IfPromotion)
                {
                    continue;
                }
                // Only rows below the minimum reach here. Both discounts are formatted with the
                // discount digit setting before they are shown.
                var dr = tableMinDiscount.NewRow();
                dr["RowIndex"] = detail.__RowIndex + 1;
                dr["PtypeCode"] = detail.UserCode;
                dr["PtypeFullName"] = detail.FullName;
                dr["MinDiscount"] = DigitConfigSetting.FormaDigit(minDiscount, DigitType.折扣);
                dr["Discount"] = DigitConfigSetting.FormaDigit(detail.Discount, DigitType.折扣);
                tableMinDiscount.Rows.Add(dr);
            }
            if (tableMinDiscount.Rows.Count > 0)
            {
                BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.将商品折扣低于下限经手人ID消息提醒, tableMinDiscount);
            }
        }

        /// <summary>
        /// Checks each row in order and throws on the first rule it breaks, covering gifts, zero
        /// amounts, signs, zero/non-zero consistency, rounding tolerance and unit quantities.
        /// </summary>
        private void CheckCommonDetails()
        {
            for (int i = 0; i < RetailBillEntity.Details.Count; i++)
            {
                var detail = RetailBillEntity.Details[i];
                if (Convert.ToBoolean(detail.IsGift) && !LimitSetting.LIMIT_SALE_ALLOW_INPUTGIT)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第[{0}]行中存在赠品商品，请确认后重试！",detail.__RowIndex + 1));
                }
                // When zero prices are not allowed for non-gifts, any one zero among the six
                // N-prefixed price and total fields rejects the row.
                if (!Convert.ToBoolean(detail.IsGift) && !LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO)
                {
                    if (detail.NMPrice == 0 || detail.NTotal == 0 || detail.NDiscountTotal == 0 || detail.NMDiscountPrice == 0 || detail.NMTaxPrice == 0 || detail.NTaxTotal == 0)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第[{0}]行商品的单价或金额为零，请确认后重试！",detail.__RowIndex + 1));
                    }
                }
                BillHandleResultException.ThrowError(detail.Qty <= 0, string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", detail.__RowIndex + 1));
                if (detail.Total < 0 || detail.Discount < 0 || detail.TaxTotal < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在金额为负数的情况，请确认后重试！", detail.__RowIndex + 1));
                }
                if (detail.Price < 0 || detail.DiscountPrice < 0 || detail.TaxPrice < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在价格为负数的情况，请确认后重试！", detail.__RowIndex + 1));
                }
                // The three totals must be all zero or all non-zero. Example: Total 50,
                // DiscountTotal 50, TaxTotal 0 is rejected.
                if ((detail.Total != 0 && detail.DiscountTotal != 0 && detail.TaxTotal != 0) || (detail.Total == 0 && detail.DiscountTotal == 0 && detail.TaxTotal == 0))
                {
                }
                else
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1));
                }
                if ((detail.Price != 0 && detail.DiscountPrice != 0 && detail.TaxPrice != 0) || (detail.Price == 0 && detail.DiscountPrice == 0 && detail.TaxPrice == 0))
                {
                }
                else
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1));
                }

                // Relative gap between quantity times price and the stored total, in percent.
                // Example: MQty 3, NMDiscountPrice 10, NDiscountTotal 29 gives |30/29 - 1| * 100 ≈
                // 3.45, which fails when BillMoneyBalance is 2. A zero total skips the check,
                // which also avoids dividing by zero.
                if (detail.NDiscountTotal != 0 && (Math.Abs((detail.MQty * detail.NMDiscountPrice) / detail.NDiscountTotal - 1) * 100 > UserConfigSetting.BillMoneyBalance))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，（数量×单价）与金额相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }
                if (detail.Total != 0 && (Math.Abs((detail.Qty * detail.Price) / detail.Total - 1) * 100 > UserConfigSetting.BillMoneyBalance))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，基本单位（数量×单价）与金额相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }
                if (detail.DiscountTotal != 0 && (Math.Abs((detail.Qty * detail.DiscountPrice) / detail.DiscountTotal - 1) * 100 > UserConfigSetting.BillMoneyBalance))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，基本单位（数量×折后单价）与折后金额相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }
                if (detail.TaxTotal != 0 && (Math.Abs((detail.Qty * detail.TaxPrice) / detail.TaxTotal - 1) * 100 > UserConfigSetting.BillMoneyBalance))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，基本单位（数量×含税单价）与价税合计相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }
                // Tax must match the discounted total times the percent rate within 0.5. Example:
                // DiscountTotal 100, Tax 13 expects 13, so TaxMoney 13.6 (a gap of 0.6) fails.
                if (detail.TaxTotal != 0 && Math.Abs(detail.TaxMoney - (detail.DiscountTotal * detail.Tax / 100)) > 0.5m)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，更改后的税额与折后金额*税率的值相差大于0.5，请确认后重试！", detail.__RowIndex + 1));
                }
                // Base and main unit quantities must match unless double units are on and the main
                // unit rate differs from 1.
                if (UserConfigSetting.DoubleUnit && detail.MUnitRate != 1)
                {
                }
                else
                {
                    if (detail.MQty != detail.Qty)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行商品【{1}】基本单位数量和大单位数量不相等，请修改数量重新保存！", detail.__RowIndex + 1, detail.FullName));
                    }
                }
            }
        }

        /// <summary>
        /// For each row this finds a cost price and, when enabled, a lowest sale price. It builds
        /// warning text for low prices, negative cost and low stock, and raises row confirmations
        /// tagged with the row index. Before and after those, it runs the hard checks on cost,
        /// lowest price and zero price.
        /// </summary>
        private void CheckPrice()
        {
            decimal macrifice = 0;//成本价
            decimal priceLowSale = 0;//最低销售价
            var sPriceOfCostPrice = string.Empty;
            // When this limit flag is off, the cost display is fixed to the mask for every row, so
            // the real cost is never put into a message.
            if (!LimitSetting.LIMIT_CHECKCOSTPRICE)
            {
                sPriceOfCostPrice = "****";
            }
            for (int i = 0; i < RetailBillEntity.Details.Count; i++)
            {
                var detail = RetailBillEntity.Details[i];
                if (detail.CostingMethod != 3)
                {
                    // Average cost is SUM(CostTotal) / SUM(QTY) for the product in that stock. A
                    // zero quantity sum becomes a NULL divisor, and ISNULL then turns the result
                    // into 0. Example: totals 300 over 30 units give 10. Batch-costed rows
                    // (CostingMethod 3) use the row's own GoodsCostPrice instead.
                    var objectMaCrifice = ((IDbConnection)DbContext).QueryFirstOrDefault("SELECT TOP 1 CostPrice = CAST(ISNULL(CAST(SUM(CostTotal) AS NUMERIC(24,10))/CASE WHEN SUM(QTY)=0 THEN NULL ELSE SUM(QTY) END,0) AS numeric(24,10)) FROM Main_GoodsStocks WHERE PID=@PID and KID=@KID", new { PID = detail.PID, KID = detail.KID }, DbContext.Transaction);
                    if (objectMaCrifice == null)
                    {
                        macrifice = 0;
                    }
                    else
                    {
                        macrifice = (decimal)objectMaCrifice.CostPrice;
                    }
                }
                else
                {
                    macrifice = detail.GoodsCostPrice;//批次成本价
                }
                //过账时判断商品成本价是否小于最低允许成本价
                if (!RetailBillEntity.Draft && !detail.IsGift)
                {
                    ValidatorUtil.ValidLowerCostPrice(detail.IsGift, detail.GoodsCostPrice, detail.DiscountPrice, detail.PID, detail.KID, detail.FullName, detail.CostingMethod, macrifice, "过账");
                }

                // A LowSalePriceCheck of 1 skips the lowest-price lookup, so priceLowSale keeps
                // its earlier value (0 at the start).
                if (UserConfigSetting.LowSalePriceCheck != 1)
                {
                    bool isPass = false;
                    var obj = ((IDbConnection)DbContext).QueryFirstOrDefault("SELECT pricetype FROM Bas_stype WHERE SID=@SID", new { SID = RetailBillEntity.SID }, DbContext.Transaction);
                    if (obj != null)
                    {
                        // The branch's pricetype flag picks the per-branch price table instead of
                        // the general one. In both tables only the base unit row is read.
                        isPass = Convert.ToBoolean(obj.pricetype);
                    }
                    var sqlFormat = "select TOP 1 lowsaleprice from bas_ptype_price where PID=@PID and IsBaseUnitID=1";
                    if (isPass)
                    {
                        sqlFormat = "select TOP 1 lowsaleprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                    }
                    obj = ((IDbConnection)DbContext).QueryFirstOrDefault(sqlFormat, new { PID = detail.PID, SID = RetailBillEntity.SID }, DbContext.Transaction);//读取最低销售价
                    if (obj == null)
                    {
                        priceLowSale = 0;
                    }
                    else
                    {
                        priceLowSale = obj.lowsaleprice;//读取最低销售价
                    }
                }
                var stringColor = string.Empty;
                if (!LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE)
                {
                    stringColor = "****";
                }
                // The lowest-price display is masked unless its limit flag allows it. Otherwise it
                // shows the price just read.
                if (stringColor != "****")
                {
                    stringColor = priceLowSale.ToPriceDisplay();
                }

                if (sPriceOfCostPrice != "****")
                {
                    sPriceOfCostPrice = macrifice.ToPriceDisplay();
                }

                // Row confirmations are raised only for rows after CheckIndex, and never when
                // CheckIndex is -999. Each confirmation passes its own row index i, so rows up to
                // an index are passed over on later runs.
                if (RetailBillEntity.CheckIndex < i && RetailBillEntity.CheckIndex != -999)
                {
                    var sPriceOfLowSalePriceMessage = "";//最低售价信息
                    var sPriceOfCostPriceMessage = "";//成本价信息
                    // LowControlPrice picks which price is compared: 0 the unit price, 1 the
                    // discounted price, and any other value the tax-inclusive price.
                    var priceOfMessage = (UserConfigSetting.LowControlPrice == 0 ? detail.Price : (UserConfigSetting.LowControlPrice == 1 ? detail.DiscountPrice : detail.TaxPrice));
                    if (UserConfigSetting.LowSalePriceCheck != 1)
                    {
                        if (priceOfMessage < priceLowSale && !detail.IfPromotion && !detail.IsGift)
                        {
                            sPriceOfLowSalePriceMessage += string.Format("◆ {2}（ {0}  元）低于最低售价（ {1}  元）！\n\n", priceOfMessage.ToPriceDisplay(), stringColor, UserConfigSetting.LowControlPrice == 0 ? "销售单价" : (UserConfigSetting.LowControlPrice == 1 ? "折后单价" : "含税单价"));
                        }
                    }
                    // A LowSalePriceCheck of 4 makes a price below the lowest an error that blocks
                    // saving rather than a warning.
                    BillHandleResultException.ThrowError(sPriceOfLowSalePriceMessage != string.Empty && UserConfigSetting.LowSalePriceCheck == 4, string.Format("单据第{0}行商品【{1}】：\n{2}\n 不允许保存", detail.__RowIndex + 1, detail.FullName, sPriceOfLowSalePriceMessage));

                    // Negative cost is reported only for goods that are not service products. In a
                    // draft, a batch cost of exactly -1 is not reported.
                    if (!ValidatorUtil.IsServicePType(Convert.ToInt32(detail.PID)))
                    {
                        if (macrifice < 0)
                        {
                            // 草稿中批次成本价为 -1 时不提示
                            var isDraftBatchCost = RetailBillEntity.Draft
                                && (UserConfigSetting.Costing == 3 || detail.CostingMethod == 3)
                                && macrifice == -1;
                            if (!isDraftBatchCost)
                            {
                                sPriceOfCostPriceMessage += string.Format("◆ 成本价（ {0}  元）为负！  \n\n", sPriceOfCostPrice);
                            }
                        }
                    }

                    bool hasunderGoods = false;
                    string minstockqtymsg = "";

                    if (UserConfigSetting.AlertSalePriceUnderGoodsStocks)
                    {
                        minstockqtymsg = ValidatorUtil.CheckUnderGoodsStocks(detail.CostingMethod, false, detail.PID, detail.KID, detail.Qty, ref hasunderGoods);
                    }
                    // Joins the low-price, negative-cost and, when flagged, low-stock messages
                    // into one text for the confirmations below.
                    var averageCrifice = sPriceOfLowSalePriceMessage + sPriceOfCostPriceMessage + (hasunderGoods ? minstockqtymsg : "");
                    // @提示警告
                    BillHandleResultException.ThrowConfirmWithSkip(!string.IsNullOrEmpty(sPriceOfLowSalePriceMessage) && (UserConfigSetting.LowSalePriceCheck == 3)
                        , string.Format("单据第{0}行商品【{1}】：\n\n{2}", detail.__RowIndex + 1, detail.FullName, averageCrifice)
                        , MsgType.最低价消息提醒, i);

                    BillHandleResultException.ThrowConfirmWithSkip(!string.IsNullOrEmpty(averageCrifice)
                        , string.Format("单据第{0}行商品【{1}】：\n\n{2}", detail.__RowIndex + 1, detail.FullName, averageCrifice), MsgType.保存确认, i);
                }
                // Runs for every row, whatever CheckIndex says. It checks the N-prefixed unit
                // price only.
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO)
                {
                    BillHandleResultException.ThrowError(!detail.IsGift && detail.NPrice == 0, "非赠品商品单价不能为0！");
                }
            }
        }

        /// <summary>
        /// Runs only when posting. Every row is sent as a stock alarm entry, and the helper returns
        /// the rows that raise alarms.
        /// </summary>
        private void CheckStockQty()
        {
            if (!RetailBillEntity.Draft)
            {
                List<StockAlarmEntity> stockAlarmEntityList = new List<StockAlarmEntity>();
                foreach (RetailBillDetailEntity detail in RetailBillEntity.Details)
                {
                    stockAlarmEntityList.Add(new StockAlarmEntity
                    {
                        PID = detail.PID,
                        KID = detail.KID,
                        Qty = detail.Qty,
                        RowIndex = detail.__RowIndex,
                        FullName = detail.FullName,
                        UserCode = detail.UserCode
                    });
                }
                List<StockAlarmEntity> alarmLists = ValidatorUtil.GetStockAlarmExList(0, RetailBillEntity.BillNumberId, RetailBillEntity.BillType, stockAlarmEntityList, 1);
                // The alarm table is raised only when CheckIndex is exactly -1, with -999 as its
                // skip marker.
                if (alarmLists != null && alarmLists.Count > 0 && RetailBillEntity.CheckIndex == -1)
                {
                    BillHandleResultException.ThrowConfirmWithDtSkip(true, string.Empty, MsgType.虚库预警, alarmLists.ToDataTable(), -999);
                }
            }
        }

        /// <summary>
        /// Each row is checked on its own, with a flag set when the main unit equals the base unit.
        /// The fixed false arguments are passed the same for every row.
        /// </summary>
        private void CheckSeriaDetails()
        {
            var isMUIDEqualtoUID = false;
            foreach (RetailBillDetailEntity detail in RetailBillEntity.Details)
            {
                isMUIDEqualtoUID = detail.MUID == detail.UID ? true : false;
                ValidatorUtil.CheckSeriaDetails(false, RetailBillEntity.Draft, RetailBillEntity.BillType, detail.PID, detail.FullName, detail.Serial, detail.__RowIndex, isMUIDEqualtoUID, detail.Qty, false, false, false, false);
            }
        }

        /// <summary>
        /// SkipCostPrice turns the whole check off. Rows whose batch cost was entered by hand are
        /// always left out of the list.
        /// </summary>
        private void ValidateCostPrice()
        {
            if (RetailBillEntity.SkipCostPrice)
            {
                return;
            }
            // With Costing 4, only rows with CostingMethod 0 or 2 are listed, and only when
            // PromotCost is non-zero. The helper is called even when the list ends up empty.
            if (UserConfigSetting.Costing == 4)
            {
                List<CostPriceEntity> costPriceList = new List<CostPriceEntity>();
                foreach (RetailBillDetailEntity detail in RetailBillEntity.Details)
                {
                    //用户自己录入批次成本价跳过核查
                    if (detail.IsInputCostPrice)
                    {
                        continue;
                    }
                    if (detail.CostingMethod == 0 || detail.CostingMethod == 2)
                    {
                        if (UserConfigSetting.PromotCost != 0)
                        {
                            ValidatorUtil.AppendCostPriceToTable(costPriceList, detail.KID, detail.PID, detail.ProduceDate, detail.ValidDate, detail.ItemID, detail.GoodsNumber, detail.CargoID, 1);
                        }
                    }
                }
                ValidatorUtil.ValidateCostPrice(costPriceList, RetailBillEntity.BillNumberId, RetailBillEntity.BillType, RetailBillEntity.SID, RetailBillEntity.BillDate);
            }
            else
            {
                // Under Costing 0 or 2, every row not entered by hand is listed when PromotCost is
                // non-zero and the bill has details. Otherwise the helper is not called at all.
                if (UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 2)
                {
                    if (UserConfigSetting.PromotCost != 0)
                    {
                        if (RetailBillEntity.Details != null && RetailBillEntity.Details.Count > 0)
                        {
                            List<CostPriceEntity> costPriceList = new List<CostPriceEntity>();
                            foreach (RetailBillDetailEntity detail in RetailBillEntity.Details)
                            {
                                //用户自己录入批次成本价跳过核查
                                if (detail.IsInputCostPrice)
                                {
                                    continue;
                                }
                                ValidatorUtil.AppendCostPriceToTable(costPriceList, detail.KID, detail.PID, detail.ProduceDate, detail.ValidDate, detail.ItemID, detail.GoodsNumber, detail.CargoID, 1);
                            }
                            ValidatorUtil.ValidateCostPrice(costPriceList, RetailBillEntity.BillNumberId, RetailBillEntity.BillType, RetailBillEntity.SID, RetailBillEntity.BillDate);
                        }
                    }
                }
            }
        }
    }
}
