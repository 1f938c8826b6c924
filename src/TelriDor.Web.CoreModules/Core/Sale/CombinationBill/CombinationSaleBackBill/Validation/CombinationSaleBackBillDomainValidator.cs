/*
 * Validates a combination-goods sale return bill before it is saved or posted. Every check reads
 * the one bill entity given to the constructor and delegates shared rules to a
 * CommonDomainValidator built on the same database context. ProcessValidation runs the header,
 * detail and footer checks and then the bill-number index check, in that order.
 * PassProcessValidation is a separate set run at posting. Failures surface through
 * BillHandleResultException as hard errors or as confirmations; confirmations carry a skip index
 * that is compared against the entity's CheckIndex, so steps the user has already confirmed are
 * not raised again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBackBill.Domain;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBackBill.Validation
{
    #region 组合品销售退货单保存过账验证

    public class CombinationSaleBackBillDomainValidator : ICombinationSaleBackBillDomainValidator, IDomainValidator
    {
        #region 构造函数及附属项

        /// <summary>
        /// 组合品销售退货单域验证类构造函数
        /// </summary>
        /// <param name="dbContext">数据库访问上下文</param>
        /// <param name="combinationSaleBackBillEntity">域实体—销售单</param>
        public CombinationSaleBackBillDomainValidator(IDbContext dbContext, CombinationSaleBackBillEntity combinationSaleBackBillEntity)
        {
            IDbContext = dbContext;
            CombinationSaleBackBillEntity = combinationSaleBackBillEntity;
            // The helper shares the caller's database context, so its queries and these direct
            // queries run against the same connection.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        #region ==============================protected==========================

        /// <summary>
        /// 数据库访问上下文
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 域实体-销售单
        /// </summary>
        protected CombinationSaleBackBillEntity CombinationSaleBackBillEntity { get; set; }

        /// <summary>
        /// 通用验证方法
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        #endregion

        #endregion ===

        #region 接口实例实现

        /// <summary>
        /// 执行全部验证
        /// </summary>
        /// <param name="IsCruxDataModify">是否这种核心重要数据的保存：比如单身的12个金额字段， PreferenceMoney，NPreferenceMoney，IsPlosPackage，SID（门店的结算价不一样时） 等等</param>
        /// <param name="IsPreSaveCheck">是否为保存前检验</param>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //表头验证
            CheckBillIndex(IsCruxDataModify);
            //表体验证
            CheckBillDetails(IsCruxDataModify, false);
            //表尾验证
            CheckBillEnd(true, true);
            // Runs last, after all header, detail and footer checks have passed; a failure in any
            // earlier step stops the chain before this call.
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 表头数据验证
        /// </summary>
        /// <param name="IsCruxDataModify">是否这种核心重要数据的保存：比如单身的12个金额字段， PreferenceMoney，NPreferenceMoney，IsPlosPackage，SID（门店的结算价不一样时） 等等</param>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            // Account-set validation runs first, before the bill-code checks.
            ValidatorUtil.CheckValidateAccount();   //帐套验证

            // Bill-code uniqueness is checked only when repeats are not allowed. A draft is
            // skipped when BillCodeCreateTime is "2"; in that mode PassProcessValidation does the
            // check at posting instead.
            if (!UserConfigSetting.BillCodeAllowRepeat && (!CombinationSaleBackBillEntity.Draft || (UserConfigSetting.BillCodeCreateTime != "2")))
            {
                // A posted bill always reaches this branch. A draft reaches it only when
                // AlertBillCodeRepeat is on; otherwise it goes to the auto variant below.
                if ((UserConfigSetting.AlertBillCodeRepeat && CombinationSaleBackBillEntity.Draft) || !CombinationSaleBackBillEntity.Draft)
                {
                    // IfBillCode selects the plain code check or the variant that asks for
                    // confirmation.
                    if (!UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(CombinationSaleBackBillEntity.BillType, CombinationSaleBackBillEntity.BillCode, CombinationSaleBackBillEntity.BillNumberId);   //单号验证
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(CombinationSaleBackBillEntity.BillType, CombinationSaleBackBillEntity.BillCode, CombinationSaleBackBillEntity.BillNumberId);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && CombinationSaleBackBillEntity.Draft)
                {
                    // A draft saved without the repeat alert uses the auto variant, which takes
                    // the same type, code and number id.
                    ValidatorUtil.CheckBillCodeWithAuto(CombinationSaleBackBillEntity.BillType, CombinationSaleBackBillEntity.BillCode, CombinationSaleBackBillEntity.BillNumberId);

                }
            }

            // Account, department, bill-date, initial-bill and discount checks run for every bill,
            // whatever the bill-code branch did.
            ValidatorUtil.CheckAcItems(CombinationSaleBackBillEntity.ARAPACID, CombinationSaleBackBillEntity.SID);   //科目信息验证
            ValidatorUtil.CheckCid(CombinationSaleBackBillEntity.ARAPACID, CombinationSaleBackBillEntity.SID, CombinationSaleBackBillEntity.CID);   //部门信息验证
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(CombinationSaleBackBillEntity.SID, CombinationSaleBackBillEntity.IsIni, CombinationSaleBackBillEntity.BillDate, CombinationSaleBackBillEntity.Draft, CombinationSaleBackBillEntity.BillType, 0);
            ValidatorUtil.CheckIsiniBill(CombinationSaleBackBillEntity.IsIni, CombinationSaleBackBillEntity.SID, CombinationSaleBackBillEntity.BillNumberId, CombinationSaleBackBillEntity.BillType);
            ValidatorUtil.CheckDiscount(CombinationSaleBackBillEntity.BillType, CombinationSaleBackBillEntity.Discount);
        }

        /// <summary>
        /// 表体数据验证
        /// </summary>
        /// <param name="IsCruxDataModify">是否这种核心重要数据的保存：比如单身的12个金额字段， PreferenceMoney，NPreferenceMoney，IsPlosPackage，SID（门店的结算价不一样时） 等等</param>
        /// <param name="IsPreSaveCheck">是否为保存前检验</param>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // The minimum-discount warning is skipped for initial (IsIni) bills; every other
            // detail check runs for both kinds.
            if (!CombinationSaleBackBillEntity.IsIni) CheckBuyOrSaleMinDiscount();
            //数量、单价、金额等在10亿范围内
            CheckCommonDetails();
            // Serial-number checks run after the basic row checks, so a row with zero or negative
            // Qty has already been rejected.
            CheckSeriaDetails();
            //售价验证处理
            CheckPrice();
            //库存控制数据警报处理
            CheckStockQty();
            // 引用订单数据验证
            CheckOrder();
            // 对公历中录单日期进行校验
            CheckBillDate();
        }

        /// <summary>
        /// 表尾数据验证
        /// </summary>
        /// <param name="IsCruxDataModify">是否这种核心重要数据的保存：比如单身的12个金额字段， PreferenceMoney，NPreferenceMoney，IsPlosPackage，SID（门店的结算价不一样时） 等等</param>
        /// <param name="IsPreSaveCheck">是否为保存前检验</param>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Preference money is validated before the paid-amount check, which reads
            // NPreferenceMoney.
            ValidatorUtil.CheckPreferenceMoney(CombinationSaleBackBillEntity.PreferenceMoney, CombinationSaleBackBillEntity.NPreferenceMoney, CombinationSaleBackBillEntity.Maker);   //优惠金额验证
            //单据金额是否超出
            CheckOutOfPayMoney();
            // Rate is checked against both the plain and the N-prefixed total and received
            // amounts.
            ValidatorUtil.CheckRate(CombinationSaleBackBillEntity.Rate, CombinationSaleBackBillEntity.TotalMoney, CombinationSaleBackBillEntity.NTotalMoney, CombinationSaleBackBillEntity.TotalInMoney, CombinationSaleBackBillEntity.NTotalInMoney);
            // 对方信用控制提醒
            CheckArLimit(); 
            // 会员信息验证
            VipValidation();
        }

        /// <summary>
        /// 针对单号唯一性verifybillcode做出的效验机制，2015-06-09版本支持
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // Takes only the bill date, type, SID and IsIni flag; the bill-code index check itself
            // lives in the common validator.
            ValidatorUtil.BeforeSaveIndexValidate(CombinationSaleBackBillEntity.BillDate, CombinationSaleBackBillEntity.BillType, CombinationSaleBackBillEntity.SID, CombinationSaleBackBillEntity.IsIni);
        }

        /// <summary>
        /// 过账效验专用办法
        /// </summary>
        public void PassProcessValidation()
        {
            // Posting-time counterpart of the draft skip in CheckBillIndex. When codes are created
            // in mode "2" and may not repeat, the code is confirmed here at posting.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(CombinationSaleBackBillEntity.BillType, CombinationSaleBackBillEntity.BillCode, CombinationSaleBackBillEntity.BillNumberId);
            }
            // VIP checks run again at posting only when both LIMIT flags are false.
            if (!LimitSetting.LIMIT_COMBINATION_SALE_BACK_BILL && !LimitSetting.LIMIT_COMBINATION_SALE_BACK_MODIFY)
            {
               VipValidation();
            }
            /* 检查数量无误后，抄进货价格*/
            ValidateCostPrice();
        }

        /// <summary>
        /// Store usage, card-fee account, card number at the bill date, and stored-value deduction
        /// against NTotalInMoney, all for the bill's VIP. Called from both CheckBillEnd and
        /// PassProcessValidation.
        /// </summary>
        public void VipValidation()
        {
            ValidatorUtil.CheckVipApplyStype(CombinationSaleBackBillEntity.VipId, CombinationSaleBackBillEntity.SID);   //多点使用验证

            ValidatorUtil.VipCardIsSysBaseAccount(CombinationSaleBackBillEntity.MultAType, CombinationSaleBackBillEntity.CID);   //卡费是否属于系统账户

            ValidatorUtil.CheckVipCardNo(CombinationSaleBackBillEntity.VipId, CombinationSaleBackBillEntity.BillDate);
            ValidatorUtil.CheckVipCz(false, CombinationSaleBackBillEntity.NTotalInMoney, CombinationSaleBackBillEntity.MultAType, CombinationSaleBackBillEntity.AID, CombinationSaleBackBillEntity.SID);   //冲减余额验证
        }
        #endregion ===

        #region 私有方法

        /// <summary>
        /// 表尾检测实收金额问题
        /// </summary>
        private void CheckOutOfPayMoney()
        {
            // Initial bills are exempt, and so is every bill when PaymentSreceived is 1.
            if (CombinationSaleBackBillEntity.IsIni || UserConfigSetting.PaymentSreceived == 1) return;
            // The sign of NTotalMoney picks the rule. For a non-negative total, the received
            // amount may not be negative and total minus received minus preference must stay at
            // zero or above. Example: 100 - 80 - 30 = -10, which is rejected.
            if (CombinationSaleBackBillEntity.NTotalMoney >= 0)
            {
                BillHandleResultException.ThrowError((CombinationSaleBackBillEntity.NTotalInMoney < 0), "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");
                if (CombinationSaleBackBillEntity.NTotalMoney - CombinationSaleBackBillEntity.NTotalInMoney - CombinationSaleBackBillEntity.NPreferenceMoney < 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                }
            }
            else
            {
                // Mirror rule for a negative total. Example: -100 - (-80) - (-30) = 10, which is
                // above zero and so rejected.
                BillHandleResultException.ThrowError((CombinationSaleBackBillEntity.NTotalInMoney > 0), "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");
                if (CombinationSaleBackBillEntity.NTotalMoney - CombinationSaleBackBillEntity.NTotalInMoney - CombinationSaleBackBillEntity.NPreferenceMoney > 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// 下限折扣警报
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
            // The type code 2 is passed unchanged to the helper together with the session employee
            // id.
            int buyOrSaleType = 2;
            decimal mindiscount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, buyOrSaleType);

            // A minimum discount of zero from the helper means no check is made.
            if (mindiscount == 0 ) return;

            // Every offending row is gathered into one table, so the user confirms all of them at
            // once rather than row by row.
            DataTable dt = ValidatorUtil.CreateMinDiscountTable();
            for (int i = 0; i < CombinationSaleBackBillEntity.Details.Count; i++)
            {
                var childentity = CombinationSaleBackBillEntity.Details[i];

                // Promotion rows are exempt from the minimum discount.
                if (childentity.Discount < mindiscount && !childentity.IfPromotion)
                {
                    var row = dt.NewRow();
                    // __RowIndex is zero-based; one is added for display.
                    row["RowIndex"] = childentity.__RowIndex + 1;
                    row["PtypeCode"] = childentity.UserCode;
                    row["PtypeFullName"] = childentity.FullName;
                    row["MinDiscount"] = DigitConfigSetting.FormaDigit(mindiscount, DigitType.Discount);
                    row["Discount"] = DigitConfigSetting.FormaDigit(childentity.Discount, DigitType.Discount);
                    dt.Rows.Add(row);
                }
            }

            if (dt.Rows.Count > 0)
            {
                // A confirmation, not a hard error; the table goes along with
                // MsgType.WithMinDiscountConfirm.
                BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.WithMinDiscountConfirm, dt);
            }
        }

        /// <summary>
        /// 单身常规验证-单据明细为空，单据行数，单个商品总价
        /// </summary>
        private void CheckCommonDetails()
        {
            // The first failing row stops the loop. Qty must be positive, and totals and prices
            // may not be negative.
            foreach (var childentity in CombinationSaleBackBillEntity.Details)
            {
                BillHandleResultException.ThrowError((childentity.Qty <= 0), string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", childentity.__RowIndex + 1));
                if (childentity.Total < 0 || childentity.Discount < 0 || childentity.TaxTotal < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在金额为负数的情况，请确认后重试！", childentity.__RowIndex + 1));
                }
                if (childentity.Price < 0 || childentity.DiscountPrice < 0 || childentity.TaxPrice < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在价格为负数的情况，请确认后重试！", childentity.__RowIndex + 1));
                }
                // With a positive discount, Total, DiscountTotal and TaxTotal must be all zero or
                // all non-zero; the same holds for the three prices. Example: Total 50,
                // DiscountTotal 0, TaxTotal 50 is rejected.
                if (childentity.Discount > 0)
                {
                    if ((childentity.Total == 0 || childentity.DiscountTotal == 0 || childentity.TaxTotal == 0)
                        && (childentity.Total != 0 || childentity.DiscountTotal != 0 || childentity.TaxTotal != 0))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", childentity.__RowIndex + 1));
                    }
                    if ((childentity.Price == 0 || childentity.DiscountPrice == 0 || childentity.TaxPrice == 0)
                        && (childentity.Price != 0 || childentity.DiscountPrice != 0 || childentity.TaxPrice != 0))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", childentity.__RowIndex + 1));
                    }
                }
                else
                {
                    // With a zero discount, only the discounted and tax-inclusive pairs have to
                    // agree on zero or non-zero.
                    if ((childentity.DiscountTotal == 0 || childentity.TaxTotal == 0)
                        && (childentity.DiscountTotal != 0 || childentity.TaxTotal != 0))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", childentity.__RowIndex + 1));
                    }
                    if ((childentity.DiscountPrice == 0 || childentity.TaxPrice == 0)
                        && (childentity.DiscountPrice != 0 || childentity.TaxPrice != 0))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", childentity.__RowIndex + 1));
                    }
                }
                //金额超界验证
                ValidatorUtil.CheckBuyAndSaleAmountValidator(childentity, true);
            }
        }

        /// <summary>
        /// 验证售价
        /// </summary>
        private void CheckPrice()
        {
            // costPrince and recPriceValue are declared outside the loop. A row that does not
            // reset recPriceValue keeps the value from the row before it.
            decimal costPrince = 0;
            decimal recPriceValue = 0;

            string costPriceString = string.Empty;
            string recPriceString = string.Empty;
            // Without the view permission the cost and recent-price texts stay masked as "****"
            // for the whole loop; otherwise they are reformatted for each row.
            if (!LimitSetting.LIMIT_CHECKCOSTPRICE)
            {
                costPriceString = "****";
            }

            if (!LimitSetting.LIMIT_CHECKRECPRICE)
            {
                recPriceString = "****";
            }

            for (int i = 0; i < CombinationSaleBackBillEntity.Details.Count; i++)
            {
                var childentity = CombinationSaleBackBillEntity.Details[i];

                //获取成本价
                if (UserConfigSetting.Costing != 3)
                {
                    dynamic costPriceObj = IDbContext.QueryFirstOrDefault("SELECT TOP 1 CostPrice = CAST(ISNULL(CAST(SUM(CostTotal) AS NUMERIC(32,10))/CASE WHEN SUM(QTY)=0 THEN NULL ELSE SUM(QTY) END,0) AS numeric(32,10)) FROM Main_GoodsStocks WHERE PID=@PID and KID=@KID", new { PID = childentity.PID, KID = childentity.KID });

                    if (costPriceObj == null)
                    {
                        costPrince = 0;
                    }
                    else
                    {
                        costPrince = (decimal)costPriceObj.CostPrice;
                    }
                }
                else
                {
                    costPrince = childentity.GoodsCostPrice;
                }

                // The lower-cost-price check runs only when posting, not for drafts, and never for
                // gift rows.
                if (!CombinationSaleBackBillEntity.Draft && (!childentity.IsGift))
                {
                    ValidatorUtil.ValidLowerCostPrice(childentity.IsGift, childentity.GoodsCostPrice, childentity.DiscountPrice, childentity.PID
                        , childentity.KID, childentity.FullName, childentity.CostingMethod, costPrince, "过账");
                }

                // 实际业务发生销售时检验警报信息
                if ((UserConfigSetting.LowSalePriceCheck == 2 || UserConfigSetting.LowSalePriceCheck == 3 || UserConfigSetting.LowSalePriceCheck == 4)||UserConfigSetting.LowSalePriceCheck == 4)
                {
                    // The store's pricetype column decides which table holds the lowest sale
                    // price: the per-store price table when true, the general one otherwise. Both
                    // look up only the base-unit price.
                    bool isBillUnit = false;
                    dynamic priceTypeObj = IDbContext.QueryFirstOrDefault("SELECT pricetype FROM Bas_stype WHERE SID=@SID", new { SID = CombinationSaleBackBillEntity.SID });
                    if (priceTypeObj != null)
                    {
                        isBillUnit = Convert.ToBoolean(priceTypeObj.pricetype);
                    }
                    string sql = "select TOP 1 lowsaleprice from bas_ptype_price where PID=@PID and IsBaseUnitID=1";

                    if (isBillUnit)
                    {
                        sql = "select TOP 1 lowsaleprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                    }
                    priceTypeObj = IDbContext.QueryFirstOrDefault(sql, new { PID = childentity.PID, SID = CombinationSaleBackBillEntity.SID });
                    if (priceTypeObj == null)
                    {
                        recPriceValue = 0;
                    }
                    else
                    {
                        recPriceValue = priceTypeObj.lowsaleprice;
                    }

                }

                // The lowest-price text is masked when the default low-sale-price permission is
                // off; otherwise it shows recPriceValue.
                string lowSalePriceMsgBox = string.Empty;
                if (!LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE)
                {
                    lowSalePriceMsgBox = "****";
                }

                if (lowSalePriceMsgBox != "****")
                {
                    lowSalePriceMsgBox = recPriceValue.ToPriceDisplay();
                }

                // The recent price comes from the store price row for this SID, PID and UID. It
                // stays 0 when SID is not positive or no row is found.
                decimal recPriceValue1 = 0;
                if (CombinationSaleBackBillEntity.SID > 0)
                {
                    string sql = "SELECT TOP 1 RecPrice,RecAppraisalPrice FROM Bas_PType_STypePrice WHERE SID=@SID AND PID=@PID AND UID=@UID";
                    dynamic recPriceObj = IDbContext.QueryFirstOrDefault(sql, new { SID = CombinationSaleBackBillEntity.SID, PID = childentity.PID, UID = childentity.UID });
                    if (recPriceObj != null)
                    {
                        recPriceValue1 = (decimal)recPriceObj.RecPrice;
                    }
                }

                if (costPriceString != "****") costPriceString = costPrince.ToPriceDisplay();
                if (recPriceString != "****") recPriceString = recPriceValue1.ToPriceDisplay();
                // Rows whose index is at or below CheckIndex were confirmed on an earlier pass, so
                // their price confirmations are skipped. Each confirmation passes i as its skip
                // index.
                if (CombinationSaleBackBillEntity.CheckIndex < i)
                {
                    string costPriceMsg = "";
                    string billMsg = "";
                    // PtypeTaxPreSalePrice chooses whether the tax-inclusive or the discounted
                    // price is compared with the lowest sale price.
                    decimal buy = UserConfigSetting.PtypeTaxPreSalePrice ? childentity.TaxPrice : childentity.DiscountPrice;
                    // 是否小于最低售价
                    if ((UserConfigSetting.LowSalePriceCheck == 2 || UserConfigSetting.LowSalePriceCheck == 3 || UserConfigSetting.LowSalePriceCheck == 4) 
                        && buy < recPriceValue && !(childentity.Qty == 0 && UserConfigSetting.NoNeedQtySave))
                    {
                        if (!childentity.IfPromotion && !childentity.IsGift)
                        {
                            billMsg += string.Format("◆ 售价（ {0}  元）低于最低售价（ {1}  元）！\n\n", buy.ToPriceDisplay(), lowSalePriceMsgBox);
                        }
                    }
                    // The lowest-price warning is raised on its own, before the cost and
                    // recent-price warnings for the same row are built.
                    BillHandleResultException.ThrowConfirmWithSkip((billMsg != string.Empty), string.Format("单据第{0}行商品【{1}】：\n\n{2}", childentity.__RowIndex + 1, childentity.FullName, billMsg), MsgType.WithBillConfirm, i);
                    // Gift rows and service goods skip the cost and recent-price warnings.
                    if (!childentity.IsGift && !ValidatorUtil.IsServicePType(Convert.ToInt32(childentity.PID)))
                    {
                        // 是否低于成本价
                        if (costPrince < 0)
                        {
                            // A cost of exactly -1 on a draft under Costing 3 adds no message; any
                            // other negative cost is reported.
                            if (CombinationSaleBackBillEntity.Draft && UserConfigSetting.Costing == 3 && costPrince == -1)
                            {
                                costPriceMsg += string.Empty;
                            }
                            else
                            {
                                costPriceMsg += string.Format("◆ 成本价（ {0}  元）为负！  \n\n", costPriceString);
                            }
                        }

                        // The below-cost warning appears only when UnderCostPriceAlert is off, and
                        // not for zero-quantity rows that NoNeedQtySave allows.
                        if (!UserConfigSetting.UnderCostPriceAlert
                            && childentity.DiscountPrice < costPrince)
                        {
                            if (!(childentity.Qty == 0 && UserConfigSetting.NoNeedQtySave))
                            {
                                costPriceMsg += string.Format("◆ 售价（ {0}  元）低于成本价（ {1}  元）！\n\n", childentity.DiscountPrice.ToPriceDisplay(), costPriceString);
                            }
                        }

                        // 是否低于最近进价
                        if (UserConfigSetting.AlertSalePriceUnderRecPrice
                            && childentity.MDiscountPrice < recPriceValue1)
                        {
                            if (!(childentity.Qty == 0 && UserConfigSetting.NoNeedQtySave))
                            {
                                costPriceMsg += string.Format("◆ 售价（ {0}  元）低于该商品最近进价（ {1}  元）！\n\n", childentity.DiscountPrice.ToPriceDisplay(), recPriceString);
                            }
                        }

                    }

                    BillHandleResultException.ThrowConfirmWithSkip((costPriceMsg != string.Empty), string.Format("单据第{0}行商品【{1}】：\n\n{2}", childentity.__RowIndex + 1, childentity.FullName, costPriceMsg), MsgType.WithBillConfirm, i);

                }

                // Unless the permission allows it, a non-gift row with NPrice 0 is a hard error,
                // except for zero-quantity rows allowed by NoNeedQtySave. This check runs for
                // every row, whatever CheckIndex is.
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && (!(childentity.Qty == 0 && UserConfigSetting.NoNeedQtySave)))
                {
                    BillHandleResultException.ThrowError((!childentity.IsGift) && (childentity.NPrice == 0), "非赠品商品单价不能为0！");
                }

            }
        }

        /// <summary>
        /// 验证库存
        /// </summary>
        private void CheckStockQty()
        {
            // Drafts skip the stock check.
            if (CombinationSaleBackBillEntity.Draft) return;
            
            // Each row is copied into a StockAlarmEntity so the helper can compare its quantity
            // with stock for that PID and KID.
            List<StockAlarmEntity> detailIDList = new List<StockAlarmEntity>();
            foreach (var childentity in CombinationSaleBackBillEntity.Details)
            {
                detailIDList.Add(new StockAlarmEntity
                {
                    PID = childentity.PID,
                    KID = childentity.KID,
                    Qty = childentity.Qty,
                    RowIndex = childentity.__RowIndex,
                    FullName = childentity.FullName,
                    UserCode = childentity.UserCode
                });
            }

            List<StockAlarmEntity> stockAlarList = ValidatorUtil.GetStockAlarmExList(CombinationSaleBackBillEntity.ModifyAuditBill, CombinationSaleBackBillEntity.BillNumberId, CombinationSaleBackBillEntity.BillType, detailIDList, 0);
            // The alarm is raised only on the first pass, when CheckIndex is -1, and carries the
            // skip index -999 so it does not come back after being confirmed.
            if (stockAlarList != null && stockAlarList.Count > 0 && CombinationSaleBackBillEntity.CheckIndex == -1)
            {
                BillHandleResultException.ThrowConfirmWithDtSkip(true, string.Empty, MsgType.WithAlarmStock, stockAlarList.ToDataTable<StockAlarmEntity>(), -999);
            }
        }

        /// <summary>
        /// 引用订单数量检测
        /// </summary>
        private void CheckOrder()
        {
            // Order checks apply only when posting.
            if (!CombinationSaleBackBillEntity.Draft)
            {
                foreach (var childentity in CombinationSaleBackBillEntity.Details)
                {
                    if (UserConfigSetting.OrderToSaleBillAudit)
                    {
                        // An OrderBillID of -1 marks a row with no referenced order; with
                        // OrderToSaleBillAudit set, such a row blocks posting.
                        BillHandleResultException.ThrowError(childentity.OrderBillID == -1, string.Format("当前系统配置中设置了“只有通过引用订单的销售出库单才允许过账”   \n\n单据第 [{0}] 行商品【{1}】不是引用订单的记录，请删除该记录后继续！", childentity.__RowIndex + 1, childentity.FullName));
                    }

                    // A referenced order row must still exist in Bill_Combin_OrderBill.
                    if (childentity.OrderBillID > -1)
                    {
                        object Orderi = IDbContext.QueryFirstOrDefault("SELECT TOP 1 1 FROM Bill_Combin_OrderBill WHERE ID=@orderid", new { orderid = childentity.OrderBillID });
                        if (Orderi == null)
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品引用的订单记录已被删除或修改，请确认后重试！", childentity.__RowIndex + 1));
                        }
                    }

                    if (UserConfigSetting.CheckSaleQty)
                    {
                        if (childentity.OrderBillID != -1)
                        {
                            // Quantities of every row that references the same order are summed,
                            // so an order split over rows is checked as a whole. Example: rows of
                            // 3 and 5 on one order give MQty 8, compared with that order's
                            // uncompleted quantity.
                            decimal MQty = 0;  // 当前单子上的引用订单数量
                            foreach (var billChildEntity in CombinationSaleBackBillEntity.Details)
                            {
                                if (billChildEntity.OrderBillID == childentity.OrderBillID)
                                {
                                    MQty += billChildEntity.Qty;
                                }
                            }
                            decimal UncompletedQty = ValidatorUtil.GetUncompletedQty(CombinationSaleBackBillEntity.BillType, childentity.OrderBillID);
                            string QtyStr = string.Empty;
                            // ControlQtyCondition decides the result and fills QtyStr, which the
                            // error message then shows.
                            bool checkResult = ValidatorUtil.ControlQtyCondition(CombinationSaleBackBillEntity.BillType, MQty, UncompletedQty, out QtyStr);
                            BillHandleResultException.ThrowError(!checkResult, string.Format("第【{0}】行商品【{1}】销售数量【{2}】未完成订单数量，不能过账！", childentity.__RowIndex + 1, childentity.FullName, QtyStr));
                        }
                    }

                }
            }
        }

        /// <summary>
        /// 对公历中录单日期进行校验
        /// </summary>
        private void CheckBillDate()
        {
            // Walks DetailsCombination rather than Details. Only entries with a positive
            // BillNumberId, which point to an earlier bill, are date-checked against
            // Bill_SaleIndex.
            foreach (var childEntity in CombinationSaleBackBillEntity.DetailsCombination)
            {
                if (childEntity.BillNumberId > 0)
                {
                    BillHandleResultException.ThrowError(
                        ValidatorUtil.CheckOldBillDate("Bill_SaleIndex", childEntity.BillNumberId, CombinationSaleBackBillEntity.BillDate)
                        , string.Format("组合品销售退货单录单日期必须大于组合品销售出库单录单日期，请确认后重试！"));
                }
            }
        }

        /// <summary>
        /// 序列号检验
        /// </summary>
        private void CheckSeriaDetails()
        {
            bool isMainUnit = false;
            foreach (var childEntity in CombinationSaleBackBillEntity.Details)
            {
                // A row counts as main unit when its unit UID equals the main unit MUID; this
                // affects how the helper checks Serial against Qty.
                isMainUnit = childEntity.MUID == childEntity.UID ? true : false;
                ValidatorUtil.CheckSeriaDetails(CombinationSaleBackBillEntity.IsIni, CombinationSaleBackBillEntity.Draft, CombinationSaleBackBillEntity.BillType, childEntity.PID, childEntity.FullName, childEntity.Serial, childEntity.__RowIndex, isMainUnit, childEntity.Qty,false,false,false);
            }
        }

        /// <summary>
        /// 应收额度验证
        /// </summary>
        private void CheckArLimit()
        {
            // 本张单据如果过账，对方的应收账款金额（）元将超过了他的信用额度（）
            decimal MaxARMoney = 0;
            decimal LastARMoney = 0;
            // MaxARMoney and LastARMoney are filled by reference for the bill's BID and SID.
            ValidatorUtil.AchieveARValue(CombinationSaleBackBillEntity.BID, CombinationSaleBackBillEntity.SID, ref MaxARMoney, ref LastARMoney);
            // The credit check uses Details.Count * 3 as its skip index, for example 12 for a
            // four-row bill. Once that confirmation is accepted, CheckIndex matches and the check
            // is skipped.
            if (CombinationSaleBackBillEntity.CheckIndex != CombinationSaleBackBillEntity.Details.Count * 3)
            {
                // Example: TotalMoney 500 plus MaxARMoney 2000, minus TotalInMoney 100 and
                // PreferenceMoney 0, gives 2400. With LastARMoney at 2000 the limit is exceeded.
                Decimal curMoney = CombinationSaleBackBillEntity.TotalMoney + MaxARMoney - CombinationSaleBackBillEntity.TotalInMoney - CombinationSaleBackBillEntity.PreferenceMoney;
                // The permission for the current mode (save for drafts, post otherwise) turns the
                // overrun into a confirmation. Without it the overrun is a hard error. A negative
                // LastARMoney and initial bills skip both.
                if ((CombinationSaleBackBillEntity.Draft && LimitSetting.LIMIT_OVER_CREDIT_SALEBILL_SAVE) || (!CombinationSaleBackBillEntity.Draft && LimitSetting.LIMIT_OVER_CREDIT_SALEBILL_PASS))
                {
                    BillHandleResultException.ThrowConfirmWithSkip(LastARMoney >= 0 && curMoney > LastARMoney && !CombinationSaleBackBillEntity.IsIni, string.Format("本张单据如果过账，那么对结算单位的应收金额（{0} 元）将超过他的信用额度（{1}）！\n\n", curMoney.ToTotalDiaplay(), LastARMoney.ToTotalDiaplay()), MsgType.WithBillConfirm, CombinationSaleBackBillEntity.Details.Count * 3);
                }
                else
                {
                    if (LastARMoney >= 0 && curMoney > LastARMoney && !CombinationSaleBackBillEntity.IsIni)
                    {
                        BillHandleResultException.ThrowError(string.Format("本张单据如果过账，那么对结算单位的应收金额（{0} 元）将超过他的信用额度（{1}）！\n\n {2}操作将被取消，退回到单据编辑页面", curMoney.ToTotalDiaplay(), LastARMoney.ToTotalDiaplay(), CombinationSaleBackBillEntity.Draft ? "保存" : "过账"));
                    }
                }
            }
        }

        /// <summary>
        /// 验证平均法进价，选择平均法的时候，抄进货成本价为  -1
        /// </summary>
        private void ValidateCostPrice()
        {
            // With Costing 4, only rows whose GoodsCostPrice is -1, whose cost was not entered by
            // hand, and whose CostingMethod is 1 or 3 are queued. The helper is called even when
            // none are queued.
            if (UserConfigSetting.Costing == 4) // 根据计价方式判断需要如何获取进价,这里是计价方式是指定批次价时
            {
                if (CombinationSaleBackBillEntity.Details != null && CombinationSaleBackBillEntity.Details.Count > 0)
                {
                    List<CostPriceEntity> list = new List<CostPriceEntity>();
                    foreach (var item in CombinationSaleBackBillEntity.Details)
                    {
                        if (item.GoodsCostPrice == -1)
                        {
                            if (!item.IsInputCostPrice)
                            {
                                if (item.CostingMethod ==1 || item.CostingMethod ==3)
                                {
                                    ValidatorUtil.AppendCostPriceToTable(list, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.CargoID, 0);
                                }
                            }
                        }
                    }
                    ValidatorUtil.ValidateCostPrice(list, CombinationSaleBackBillEntity.BillNumberId, CombinationSaleBackBillEntity.BillType, CombinationSaleBackBillEntity.SID, CombinationSaleBackBillEntity.BillDate);
                }
            }
            else
            {   //3.6新增：入库设置滞后计价不需要抄价格
                // With Costing 1 or 3, every row whose GoodsCostPrice is -1 and not entered by
                // hand is queued, whatever its CostingMethod. Any other Costing value does
                // nothing.
                if ((UserConfigSetting.Costing == 1 || UserConfigSetting.Costing == 3) && CombinationSaleBackBillEntity.Details != null && CombinationSaleBackBillEntity.Details.Count > 0)
                {
                    #region 批量获取平均成本 - 锁定成本

                    List<CostPriceEntity> list = new List<CostPriceEntity>();
                    foreach (var item in CombinationSaleBackBillEntity.Details)
                    {
                        if (item.GoodsCostPrice == -1)
                        {
                            if (!item.IsInputCostPrice)
                            {
                                ValidatorUtil.AppendCostPriceToTable(list, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.CargoID,0);
                            }
                        }
                    }
                    // All queued rows go to the helper in one call together with the bill's number
                    // id, type, SID and date.
                    ValidatorUtil.ValidateCostPrice(list, CombinationSaleBackBillEntity.BillNumberId, CombinationSaleBackBillEntity.BillType, CombinationSaleBackBillEntity.SID, CombinationSaleBackBillEntity.BillDate);

                    #endregion
                }
            }
        }
        #endregion
    }
    #endregion
}
