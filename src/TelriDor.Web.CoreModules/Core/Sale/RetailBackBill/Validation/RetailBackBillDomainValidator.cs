/*
 * Validates a retail return bill before it is saved or posted, throwing through
 * BillHandleResultException either a hard error or a confirmation the user can accept.
 * ProcessValidation runs the header checks, then the detail-row checks, then the totals and VIP
 * checks, and ends with the shared pre-save check. PassProcessValidation is a separate entry point
 * for the bill-code, VIP and cost-price checks. Every check reads the same RetailBackBillEntity
 * and goes through one CommonDomainValidator. That validator is built on the same IDbContext, so
 * its queries and the local SQL both run on IDbContext.Transaction.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Sale.RetailBackBill.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace TelriDor.Web.CoreModules.Core.Sale.RetailBackBill.Validation
{
    public class RetailBackBillDomainValidator : IRetailBackBillDomainValidator, IDomainValidator
    {
        //数据连接上下文对象
        protected IDbContext IDbContext { get; set; }

        //小单据对象
        protected RetailBackBillEntity RetailBackBillEntity { get; set; }

        //公共验证工具类
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RetailBackBillDomainValidator(IDbContext dbContext, RetailBackBillEntity retailBackBillEntity)
        {
            // The context and entity are kept as given, and every check reads them directly rather
            // than taking arguments.
            this.IDbContext = dbContext;
            this.RetailBackBillEntity = retailBackBillEntity;
            // The shared validator gets the same context, so the checks it runs use the connection
            // this class also queries directly.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        /// <summary>
        /// 验证方法
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        /// <param name="IsPreSaveCheck"></param>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // The four stages run in order, header first. The CheckBillDetails call passes false
            // for its second flag, and CheckBillEnd gets true for both flags, whatever arguments
            // ProcessValidation received.
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify, false);
            CheckBillEnd(true, true);
            BeforeSaveIndexValidate();
        }
        #region 单据检查规则
        /// <summary>
        /// 检查单据头信息
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            //检查账套
            ValidatorUtil.CheckValidateAccount();
            //单据编号重复检查(要求在草稿和过账检查，新增和修改没必要每次都查)
            if (!UserConfigSetting.BillCodeAllowRepeat && (!(RetailBackBillEntity.Draft && (UserConfigSetting.BillCodeCreateTime == "2"))))//!((单据编号设置=按保存生成&&RetailIndex.Draft) || UserConfigSetting.BillCodeAllowRepeat)
            {
                // The enclosing condition skips bill-code checks when repeated codes are allowed,
                // or when the bill is a draft and BillCodeCreateTime is "2". Otherwise, a posted
                // bill, or a draft with AlertBillCodeRepeat on, goes to a direct check here. A
                // draft with the alert off falls to the auto branch below.
                if ((UserConfigSetting.AlertBillCodeRepeat && RetailBackBillEntity.Draft) || !RetailBackBillEntity.Draft)//直接提示 
                {
                    // IfBillCode picks between the plain duplicate check and the variant that asks
                    // the user to confirm.
                    if (!UserConfigSetting.IfBillCode)//单据号没开启
                    {
                        ValidatorUtil.CheckBillCode(RetailBackBillEntity.BillType, RetailBackBillEntity.BillCode, RetailBackBillEntity.BillNumberId);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(RetailBackBillEntity.BillType, RetailBackBillEntity.BillCode, RetailBackBillEntity.BillNumberId);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && RetailBackBillEntity.Draft)//不提示，自动生成
                {
                    // This branch is reached only for drafts whose duplicate alert is off. The
                    // code is handed to the auto variant instead of prompting.
                    ValidatorUtil.CheckBillCodeWithAuto(RetailBackBillEntity.BillType, RetailBackBillEntity.BillCode,
                        RetailBackBillEntity.BillNumberId);
                }
            }

            //检查往来科目是否为空
            ValidatorUtil.CheckAcItems(RetailBackBillEntity.ARAPACID, RetailBackBillEntity.SID);

            //检查往来单位
            ValidatorUtil.CheckCid(RetailBackBillEntity.ARAPACID, RetailBackBillEntity.SID, RetailBackBillEntity.CID);

            //检查录单日期是否过预设
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(RetailBackBillEntity.SID, false, RetailBackBillEntity.BillDate, RetailBackBillEntity.Draft, RetailBackBillEntity.BillType);

            //总折扣
            ValidatorUtil.CheckDiscount(RetailBackBillEntity.BillType, RetailBackBillEntity.Discount);
        }
        /// <summary>
        /// 检查单据明细
        ///1、最小折扣率判断
        ///2、其他检查
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // The minimum-discount check runs first. It may raise a confirmation, and the
            // row-level error checks that follow only run after it passes or is accepted.
            CheckBuyOrSaleMinDiscount();

            // Per-row field rules: gifts, zero prices, quantity, negative values and zero/non-zero
            // consistency.
            CheckCommonDetails();

            // Serial-number checks run for every row, including on drafts.
            CheckSeriaDetails();

            // Stock alarms are checked only for posted bills; CheckStockQty returns early for
            // drafts.
            CheckStockQty();

            // Return rows that reference an original retail bill must be dated after it.
            CheckBillDate();

        }
        /// <summary>
        /// 检查单据
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {

            //检查扣减优惠是否过头
            ValidatorUtil.CheckPreferenceMoney(RetailBackBillEntity.PreferenceMoney, RetailBackBillEntity.NPreferenceMoney, RetailBackBillEntity.Maker);

            //检查收付款是否大于本单金额
            CheckOutOfPayMoney();
            //检查汇率
            ValidatorUtil.CheckRate(RetailBackBillEntity.Rate, RetailBackBillEntity.TotalMoney, RetailBackBillEntity.NTotalMoney,
                RetailBackBillEntity.TotalInMoney, RetailBackBillEntity.NTotalInMoney);

            //VIPITEM
            VipValidation();
        }

        /// <summary>
        /// 各种验证，保存之前的验证
        /// </summary>
        public void BeforeSaveIndexValidate()
        {

            // Bill date, type and store are passed to the shared pre-save validation, which
            // ProcessValidation runs as its final step.
            ValidatorUtil.BeforeSaveIndexValidate(RetailBackBillEntity.BillDate, RetailBackBillEntity.BillType, RetailBackBillEntity.SID);
        }
        #endregion
        #region 业务检查（可能存在某些检查被多处调用）
        /// <summary>
        /// 可跳过的验证
        /// 1、VIP相关的验证
        /// 2、成本价验证
        /// 3、单据编号验证
        /// </summary>
        public void PassProcessValidation()
        {
            //检查单据编号是否重复并且保存方式为按保存生成时
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                // With BillCodeCreateTime "2", CheckBillIndex skips the duplicate check for
                // drafts. This entry point always uses the confirm variant whenever repeats are
                // not allowed, draft or not.
                ValidatorUtil.CheckBillCodeWithConfirm(RetailBackBillEntity.BillType, RetailBackBillEntity.BillCode, RetailBackBillEntity.BillNumberId);
            }
            //限制零售退货单会员余额退货项 并且 过账、删除等操作不进行会员验证
            if (!LimitSetting.LIMIT_RETAIL_BACK_BILL && !LimitSetting.LIMIT_RETAIL_BACK_MODIFY)
            {
                // VIP checks are skipped when either retail-back limit flag is set.
                VipValidation();
            }
            //成本价 验证
            ValidateCostPrice();
        }
        /// <summary>
        /// 会员相关验证
        /// </summary>
        public void VipValidation()
        {
            // Four VIP checks run in sequence: store applicability, base-account card, card number
            // on the bill date, and stored-value balance against NTotalInMoney. The first false
            // argument to CheckVipCz is fixed here.
            ValidatorUtil.CheckVipApplyStype(RetailBackBillEntity.VipId, RetailBackBillEntity.SID);
            ValidatorUtil.VipCardIsSysBaseAccount(RetailBackBillEntity.MultAType, RetailBackBillEntity.CID);
            ValidatorUtil.CheckVipCardNo(RetailBackBillEntity.VipId, RetailBackBillEntity.BillDate);
            ValidatorUtil.CheckVipCz(false, RetailBackBillEntity.NTotalInMoney, RetailBackBillEntity.MultAType, RetailBackBillEntity.AID, RetailBackBillEntity.SID);
        }
        #endregion
        #region 私有方法
        /// <summary>
        /// 检查是否付款金额控制
        /// 付款金额控制，按照销售金额汇总计算
        /// </summary>
        private void CheckOutOfPayMoney()
        {
            // The sign of NTotalMoney picks the branch. A zero total is handled as positive, so a
            // negative received amount is rejected for it.
            if (RetailBackBillEntity.NTotalMoney >= 0)
            {
                // On a non-negative bill, NTotalInMoney < 0 is passed as the error condition.
                BillHandleResultException.ThrowError(RetailBackBillEntity.NTotalInMoney < 0, "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");

                // Amount received plus preference must not exceed the bill total. Example:
                // NTotalMoney 100, NTotalInMoney 80, NPreferenceMoney 30 gives 100 - 80 - 30 =
                // -10, below zero, so the error is thrown.
                if (RetailBackBillEntity.NTotalMoney - RetailBackBillEntity.NTotalInMoney - RetailBackBillEntity.NPreferenceMoney < 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                }
            }
            else
            {
                // On a negative bill, NTotalInMoney > 0 is passed as the error condition.
                BillHandleResultException.ThrowError(RetailBackBillEntity.NTotalInMoney > 0, "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");

                // This mirrors the positive case with signs reversed. Example: NTotalMoney -100,
                // NTotalInMoney -80, NPreferenceMoney -30 gives -100 + 80 + 30 = 10, above zero,
                // so the error is thrown.
                if (RetailBackBillEntity.NTotalMoney - RetailBackBillEntity.NTotalInMoney - RetailBackBillEntity.NPreferenceMoney > 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                }
            }
        }
        /// <summary>
        /// 检查单据上商品的折扣率小于员工设置的折扣率的
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
            // 取得最小折扣
            const int ptypeclass = 2;//类别：2-商品
            // The minimum discount comes from the current session's employee, looked up for class
            // 2.
            var minDiscount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, ptypeclass);
            // A minimum of 0 disables the check, and no table is built.
            if (minDiscount == 0m)
            {
                return;
            }

            // Offending rows are collected into a table so one confirmation can list them all
            // instead of stopping at the first.
            DataTable tb = ValidatorUtil.CreateMinDiscountTable();
            // Rows whose PriceSource is one of the listed exact values, or contains one of the two
            // listed substrings, are skipped; their price came from a member, promotion or
            // tracking rule.
            foreach (var item in RetailBackBillEntity.Details)
            {
                //系统会员价格、会员折扣、促销活动不判断
                if (item.PriceSource == "会员折扣"
                    || item.PriceSource == "会员价格"
                    || item.PriceSource == "促销活动"
                    || item.PriceSource == "简易促销"
                    || item.PriceSource == "价格跟踪"
                    || item.PriceSource.Contains("高级价格")
                    || item.PriceSource.Contains("最近价跟踪"))
                {
                    continue;
                }
                // Promotion rows are exempt. Example: minDiscount 0.8 and a row Discount of 0.7
                // with IfPromotion false adds a row to the table.
                if (item.Discount < minDiscount && !item.IfPromotion)
                {
                    DataRow row = tb.NewRow();
                    // The stored index is zero-based, so 1 is added for the row number shown to
                    // the user.
                    row["RowIndex"] = item.__RowIndex + 1;
                    row["PtypeCode"] = item.UserCode;
                    row["PtypeFullName"] = item.FullName;
                    row["MinDiscount"] = ((decimal)minDiscount).FormaDigit(DigitType.Discount);
                    row["Discount"] = item.Discount.FormaDigit(DigitType.Discount);
                    tb.Rows.Add(row);
                }
            }

            // The confirmation is raised only when at least one row fell below the minimum.
            if (tb.Rows.Count > 0)
            {
                //注意：这里是允许单笔操作的，所以IsPromptEmployee必须为TRUE
                BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.WithMinDiscountConfirm, tb);
            }
        }
        /// <summary>
        /// 明细检查
        /// </summary>
        private void CheckCommonDetails()
        {
            // Rows are checked in order, and the first failing rule ends validation for that row
            // and all later ones.
            foreach (var item in RetailBackBillEntity.Details)
            {
                // Gift rows are rejected unless LIMIT_SALE_ALLOW_INPUTGIT is set; IsGift is
                // converted with Convert.ToBoolean.
                if (Convert.ToBoolean(item.IsGift) && !(LimitSetting.LIMIT_SALE_ALLOW_INPUTGIT))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第[{0}]行中存在赠品商品，请确认后重试！", item.__RowIndex + 1));
                }
                // For a non-gift row, any one of the six N-prefixed price or amount fields being
                // zero is an error, unless LIMIT_SALE_NOTGIFT_PRICEZERO is set.
                if (!Convert.ToBoolean(item.IsGift) && !LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO
                                                    && (item.NMPrice == 0m
                                                    || item.NTotal == 0m
                                                    || item.NDiscountTotal == 0m
                                                    || item.NMDiscountPrice == 0m
                                                    || item.NMTaxPrice == 0m
                                                    || item.NTaxTotal == 0m)
                    )
                {
                    BillHandleResultException.ThrowError(string.Format("单据第[{0}]行商品的单价或金额为零，请确认后重试！", item.__RowIndex + 1));
                }

                //常规检查
                BillHandleResultException.ThrowError(item.Qty <= 0, string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", item.__RowIndex + 1));

                // Total, Discount and TaxTotal below zero share one message.
                if (item.Total < 0 || item.Discount < 0 || item.TaxTotal < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在金额为负数的情况，请确认后重试！", item.__RowIndex + 1));
                }
                // Any negative unit price among the three shares one message.
                if (item.Price < 0 || item.DiscountPrice < 0 || item.TaxPrice < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在价格为负数的情况，请确认后重试！", item.__RowIndex + 1));
                }
                //检查是否有非0和0同时存在的
                if (item.Discount > 0)
                {
                    // With a positive discount, the three amounts must be either all non-zero or
                    // all zero. Example: Total 10, DiscountTotal 0, TaxTotal 10 is mixed and gets
                    // the error, while 0/0/0 passes through the empty block.
                    if (!(item.Total != 0 && item.DiscountTotal != 0 && item.TaxTotal != 0))
                    {
                        // The empty block is the accepted all-zero case.
                        if (item.Total == 0 && item.DiscountTotal == 0 && item.TaxTotal == 0)
                        {
                        }
                        else
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", item.__RowIndex + 1));
                        }
                    }
                    // The same all-or-none rule applies to the three unit prices.
                    if (!(item.Price != 0 && item.DiscountPrice != 0 && item.TaxPrice != 0))
                    {
                        if (item.Price == 0 && item.DiscountPrice == 0 && item.TaxPrice == 0)
                        {
                        }
                        else
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", item.__RowIndex + 1));
                        }
                    }
                }
                else
                {
                    // With a discount of zero or less, only the discounted and tax-inclusive
                    // values are paired. Total and Price are left out of the rule.
                    if (!(item.DiscountTotal != 0 && item.TaxTotal != 0))
                    {
                        if (item.DiscountTotal == 0 && item.TaxTotal == 0)
                        {
                        }
                        else
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", item.__RowIndex + 1));
                        }
                    }
                    if (!(item.DiscountPrice != 0 && item.TaxPrice != 0))
                    {
                        if (item.DiscountPrice == 0 && item.TaxPrice == 0)
                        {
                        }
                        else
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", item.__RowIndex + 1));
                        }
                    }
                }
                // The shared buy/sale amount validator runs last for each row, only after the
                // local rules pass.
                ValidatorUtil.CheckBuyAndSaleAmountValidator(item, true);
            }
        }
        /// <summary>
        /// 售价低于成本价
        /// </summary>
        private void CheckPrice()
        {
            // The cost price and lowest sale price are reset to 0 when the method starts. Each row
            // then overwrites them only in the branches that query or assign them.
            decimal costprice = 0m;
            decimal lowsalesprice = 0m;

            #region 其他处理

            string costpriceflag = "";
            string lowsalespriceflag = "";
            // "****" is the display mask for values whose limit flag is off. Later code tests for
            // that exact string to decide whether to show the real figure.
            if (!LimitSetting.LIMIT_CHECKCOSTPRICE)
            {
                costpriceflag = "****";
            }

            if (!LimitSetting.LIMIT_CHECKRECPRICE)
            {
                lowsalespriceflag = "****";
            }

            #endregion

            for (int i = 0; i < RetailBackBillEntity.Details.Count; i++)
            {
                #region 获取成本价格

                var item = RetailBackBillEntity.Details[i];

                // Unless Costing is 3, cost is the stock average for the row's goods and
                // warehouse: SUM(CostTotal) / SUM(QTY), with 0 when the quantity sum is 0.
                // Example: CostTotal 300 over Qty 20 gives 15. With Costing 3, the row's
                // GoodsCostPrice is used instead.
                if (UserConfigSetting.Costing != 3)
                {
                    var tempanswer = IDbContext.QueryFirstOrDefault(
                   "SELECT TOP 1 CostPrice = CAST(ISNULL(CAST(SUM(CostTotal) AS NUMERIC(24,10))/CASE WHEN SUM(QTY)=0 THEN NULL ELSE SUM(QTY) END,0) AS numeric(24,10)) " +
                   "FROM Main_GoodsStocks " +
                   "WHERE PID=@PID and KID=@KID",
                    new { PID = item.PID, KID = item.KID }
               , transaction: IDbContext.Transaction); 
                    if (tempanswer == null) costprice = 0m; else costprice = (decimal)tempanswer.CostPrice;
                }
                else
                    costprice = item.GoodsCostPrice;
                // The lower-than-cost validation applies only to posted bills and non-gift rows,
                // and is labelled with the posting action.
                if (!RetailBackBillEntity.Draft && !item.IsGift)
                {
                    ValidatorUtil.ValidLowerCostPrice(item.IsGift, item.GoodsCostPrice, item.DiscountPrice, item.PID, item.KID, item.FullName, item.CostingMethod, costprice, "过账");
                }
                #endregion
                #region 获取最低售价

                // The lowest sale price is looked up unless LowSalePriceCheck is 1. A true
                // pricetype on the store makes the lookup read the store-specific price table by
                // SID; otherwise the general table is used. In both cases only the base-unit row
                // is read.
                if (UserConfigSetting.LowSalePriceCheck != 1)
                {
                    bool pricetype = false;
                    var tempanswer = IDbContext.QueryFirstOrDefault(
                        "SELECT pricetype FROM Bas_stype WHERE SID=@SID",
                            new { SID = RetailBackBillEntity.SID }
                        , transaction: IDbContext.Transaction);
                    if (tempanswer != null)
                    {
                        pricetype = Convert.ToBoolean(tempanswer.pricetype);
                    }
                    string sqlLowSalePrice = "select TOP 1 lowsaleprice from bas_ptype_price where PID=@PID and IsBaseUnitID=1";
                    if (pricetype)//按门店管理 
                    {
                        sqlLowSalePrice = "select TOP 1 lowsaleprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                    }
                    tempanswer = IDbContext.QueryFirstOrDefault(
                        sqlLowSalePrice,
                        new { PID = item.PID, SID = RetailBackBillEntity.SID }
                    , transaction: IDbContext.Transaction);
                    if (tempanswer == null) lowsalesprice = 0m;
                    else lowsalesprice = tempanswer.lowsaleprice;
                }

                #endregion
                #region 其他获取

                var strMinSalePrice = "";
                // The lowest sale price is shown only when LIMIT_DEFAULT_LOWSALEPRICE is on;
                // otherwise the mask stays.
                if (!LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE)
                {
                    strMinSalePrice = "****";
                }
                if (strMinSalePrice != "****")
                {
                    strMinSalePrice = lowsalesprice.ToPriceDisplay();
                }
                if (costpriceflag != "****")
                    costpriceflag = costprice.ToPriceDisplay();
                #endregion

                // Only rows after CheckIndex are checked. Each confirmation carries its row index
                // i, so accepted rows are not asked again on the next pass.
                if (RetailBackBillEntity.CheckIndex < i) //检查所有产生影响的行
                {
                    string strException = "";
                    string strMessageSalesPrice = "";
                    //系统单据定价基础：税前价格存在时候，使用税前价格与最低售价、成本价判断 
                    decimal saleprice = UserConfigSetting.PtypeTaxPreSalePrice ? item.TaxPrice : item.DiscountPrice;
                    // The sale price compared is TaxPrice when PtypeTaxPreSalePrice is set,
                    // otherwise DiscountPrice. It is masked for display when LIMIT_CHECKSALEPRICE
                    // is off.
                    string strSalePrice = string.Empty;
                    if (!LimitSetting.LIMIT_CHECKSALEPRICE)
                    {
                        strSalePrice = "****";
                    }
                    else
                    {
                        strSalePrice = saleprice.ToPriceDisplay();
                    }
                    //售价低于最低售价
                    if ((UserConfigSetting.LowSalePriceCheck == 2
                        || UserConfigSetting.LowSalePriceCheck == 3
                        || UserConfigSetting.LowSalePriceCheck == 4) && saleprice < lowsalesprice)
                    {
                        // Promotion and gift rows add no below-minimum message, even when
                        // LowSalePriceCheck is 2, 3 or 4 and the price is under the minimum.
                        if (!item.IfPromotion && !item.IsGift)
                        {
                            strMessageSalesPrice += string.Format("◆ 售价（ {0}  元）低于最低售价（ {1}  元）！\n\n", strSalePrice, strMinSalePrice);
                        }
                    }
                    BillHandleResultException.ThrowConfirmWithSkip(!string.IsNullOrEmpty(strMessageSalesPrice), string.Format("单据第{0}行商品【{1}】：\n\n{2}", item.__RowIndex + 1, item.FullName, strMessageSalesPrice), MsgType.WithBillConfirm, i);
                    // The negative-cost message is built only for non-service goods. A draft with
                    // Costing 3 and a cost of exactly -1 adds nothing.
                    if (!ValidatorUtil.IsServicePType(Convert.ToInt32(item.PID)))
                    {
                        if (costprice < 0)
                        {
                            if (RetailBackBillEntity.Draft && UserConfigSetting.Costing == 3 && costprice == -1)
                                strException += string.Empty;
                            else
                                strException += string.Format("◆ 成本价（ {0}  元）为负！  \n\n", costpriceflag);
                        }
                    }

                    BillHandleResultException.ThrowConfirmWithSkip(!string.IsNullOrEmpty(strMessageSalesPrice), string.Format("单据第{0}行商品【{1}】：\n\n{2}", item.__RowIndex + 1, item.FullName, strException), MsgType.WithBillConfirm, i);
                }

                // A zero NPrice on a non-gift row is an error unless LIMIT_SALE_NOTGIFT_PRICEZERO
                // is set, or the row has zero quantity while NoNeedQtySave is on.
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && !(item.Qty == 0 && UserConfigSetting.NoNeedQtySave))
                    BillHandleResultException.ThrowError(!item.IsGift && item.NPrice == 0, "非赠品商品单价不能为0！");
            }
        }
        /// <summary>
        /// 检查零售退货单录单日期是否大于销售出库单录单日期
        /// </summary>
        private void CheckBillDate()
        {

            foreach (var item in RetailBackBillEntity.Details)
            {
                // Only rows linked to an original bill (OldBillNumberId > 0) are compared, against
                // that bill's date in Bill_RetailIndex.
                if (item.OldBillNumberId > 0)
                {
                    BillHandleResultException.ThrowError(ValidatorUtil.CheckOldBillDate("Bill_RetailIndex",
                          item.OldBillNumberId, RetailBackBillEntity.BillDate), string.Format("零售退货单录单日期必须大于零售单录单日期，请确认后重试！"));
                }
            }
        }

        /// <summary>
        /// 检测库存
        /// </summary>
        private void CheckStockQty()
        {
            // Drafts return here, so alarms are raised only on posting.
            if (RetailBackBillEntity.Draft)//草稿不检查
                return;
            List<StockAlarmEntity> directPType = new List<StockAlarmEntity>();
            List<StockAlarmEntity> mapPType;
            foreach (var retaiLDetails in RetailBackBillEntity.Details)//过账的时候  逐行检查是否库存报警和库存不足
            {
                // Each row becomes one alarm entry carrying goods, warehouse, quantity and display
                // fields. The lookup receives every row, not one row at a time.
                directPType.Add(new StockAlarmEntity { PID = retaiLDetails.PID, KID = retaiLDetails.KID, Qty = retaiLDetails.Qty, RowIndex = retaiLDetails.__RowIndex, FullName = retaiLDetails.FullName, UserCode = retaiLDetails.UserCode });//（仓库和数量）
            }
            //检查库存报警  分类、ID、数量等不满足则返回
            mapPType = ValidatorUtil.GetStockAlarmExList(0, RetailBackBillEntity.BillNumberId, RetailBackBillEntity.BillType,
                directPType, 0);

            // The dialog is raised only on the first pass (CheckIndex -1), and -999 is passed as
            // its skip index. The whole result list is shown in one table.
            if (mapPType != null && mapPType.Count > 0 && RetailBackBillEntity.CheckIndex == -1)// 所有行检查一次
            {
                //对话框确认 显示结果
                BillHandleResultException.ThrowConfirmWithDtSkip(true, "", MsgType.WithAlarmStock,
                     mapPType.ToDataTable(), -999);
            }
        }
        /// <summary>
        /// Serial numbers are validated row by row, with a mapping flag that is true when the row's
        /// MUID equals its UID.
        /// </summary>
        private void CheckSeriaDetails()
        {
            bool ifmapping = false;
            foreach (var item in RetailBackBillEntity.Details)
            {
                ifmapping = (item.MUID == item.UID);
                //检查商品序列号
                ValidatorUtil.CheckSeriaDetails(false, RetailBackBillEntity.Draft, RetailBackBillEntity.BillType, item.PID, item.FullName, item.Serial, item.__RowIndex, ifmapping, item.Qty, true, false, false, false);
            }
        }
        /// <summary>
        /// 验证成本价
        /// </summary>
        private void ValidateCostPrice()
        {
            // SkipCostPrice true bypasses the whole cost-balance check.
            if (RetailBackBillEntity.SkipCostPrice == false)//是否跳过验证成本价余额
            {
                // With Costing 4, only rows without an entered cost price and with CostingMethod 1
                // or 3 are collected.
                if (UserConfigSetting.Costing == 4)//批次成本批号已启用验证每行的成本价是否大于0
                {
                    if (RetailBackBillEntity.Details != null && RetailBackBillEntity.Details.Count > 0)
                    {
                        List<CostPriceEntity> detailCostpriceList = new List<CostPriceEntity>();
                        foreach (var item in RetailBackBillEntity.Details)
                        {
                            if (!item.IsInputCostPrice && (item.CostingMethod == 1 || item.CostingMethod == 3))//未输入成本价的，需要进行余额验证
                            {
                                ValidatorUtil.AppendCostPriceToTable(detailCostpriceList, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.CargoID, 0);
                            }
                        }
                        // The collected list is validated even when the filter leaves it empty, as
                        // long as Details has rows.
                        ValidatorUtil.ValidateCostPrice(detailCostpriceList, RetailBackBillEntity.BillNumberId, RetailBackBillEntity.BillType, RetailBackBillEntity.SID, RetailBackBillEntity.BillDate);
                    }
                }
                else
                {
                    // Costing 1 or 3 collects every row without an entered cost price. Any other
                    // Costing value does no check.
                    if ((UserConfigSetting.Costing == 1 || UserConfigSetting.Costing == 3) && RetailBackBillEntity.Details != null && RetailBackBillEntity.Details.Count > 0)
                    {
                        List<CostPriceEntity> detailCostpriceList = new List<CostPriceEntity>();
                        foreach (var item in RetailBackBillEntity.Details)
                        {
                            if (!item.IsInputCostPrice)//未输入成本价的，需要进行余额验证
                            {
                                ValidatorUtil.AppendCostPriceToTable(detailCostpriceList, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.CargoID, 0);
                            }
                        }
                        ValidatorUtil.ValidateCostPrice(detailCostpriceList, RetailBackBillEntity.BillNumberId, RetailBackBillEntity.BillType, RetailBackBillEntity.SID, RetailBackBillEntity.BillDate);
                    }
                }
            }
        }
        #endregion
    }
}
