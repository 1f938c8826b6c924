/*
 * Validates a sales-return bill held in a SaleBackBillEntity, and rejects it by raising
 * BillHandleResultException errors or confirmation prompts. ProcessValidation runs the header,
 * detail, footer and pre-save checks in that order. PassProcessValidation runs a separate set
 * before posting: a bill-code recheck, the member checks and cost-price filling. Most checks go to
 * a CommonDomainValidator that shares this validator's DbContext, while the per-row arithmetic
 * runs here. The results depend on the global UserConfigSetting and LimitSetting flags. The first
 * check that throws stops the rest, so the call order decides which message the user sees.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Sale.SaleBackBill.Domain;
using TelriDor.Web.Config;
using TelriDor;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBackBill.Validation
{
    /// <summary>
    /// 销售退货单验证器
    /// </summary>
    public class SaleBackBillDomainValidator : ISaleBackBillDomainValidator
    {
        #region 变量
        /// <summary>
        /// 上下文环境
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 单据实体
        /// </summary>
        protected SaleBackBillEntity SaleBackBillEntity { get; set; }

        /// <summary>
        /// 公共验证工具
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        #endregion


        #region 构造函数
        /// <summary>
        /// 销售退货单验证器构造函数
        /// </summary>
        /// <param name="dbContext">上下文环境</param>
        /// <param name="saleBackBillEntity">单据实体</param>
        public SaleBackBillDomainValidator(DbContext dbContext, SaleBackBillEntity saleBackBillEntity)
        {
            // The context and entity are kept for the validator's lifetime, so one instance
            // validates exactly one bill against one database context.
            DbContext = dbContext;
            SaleBackBillEntity = saleBackBillEntity;
            // The shared validator is built on the same context, so its lookups use the same
            // connection as any query made here.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        #endregion

        #region 方法
        /// <summary>
        /// 处理校验
        /// </summary>
        public void ProcessValidation()
        {
            // 校验单据单号信息
            CheckBillIndex();
            // 校验单据表体信息
            CheckBillDetails();
            // 校验单据单尾信息
            CheckBillEnd();
            // 保存前验证(原Before_Save_Verify)
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 校验单据单号信息
        /// </summary>
        public void CheckBillIndex()
        {
            // 校验业务帐
            ValidatorUtil.CheckValidateAccount();
            // 校验单据号重复
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                // A draft is exempt from the duplicate-code check only when codes are generated at
                // BillCodeCreateTime "2". In that case PassProcessValidation checks the code
                // before posting, so that later check covers the skipped draft.
                if (!SaleBackBillEntity.Draft || UserConfigSetting.BillCodeCreateTime != "2")
                {
                    // Because && binds tighter than ||, this reads (AlertBillCodeRepeat && Draft)
                    // || !Draft, which is the same as AlertBillCodeRepeat || !Draft. A non-draft
                    // always goes to a strict check here, and a draft goes here only when repeat
                    // alerts are on. The else branch covers drafts with alerts off and uses the
                    // auto variant.
                    if (UserConfigSetting.AlertBillCodeRepeat && SaleBackBillEntity.Draft || !SaleBackBillEntity.Draft)
                    {
                        // IfBillCode picks between the plain duplicate check and the variant that
                        // asks the user to confirm. Both receive the bill type, code and
                        // BillNumberId, and the id lets the check tell this bill apart from
                        // others.
                        if (!UserConfigSetting.IfBillCode)
                            ValidatorUtil.CheckBillCode(SaleBackBillEntity.BillType, SaleBackBillEntity.BillCode, SaleBackBillEntity.BillNumberId);
                        else
                            ValidatorUtil.CheckBillCodeWithConfirm(SaleBackBillEntity.BillType, SaleBackBillEntity.BillCode, SaleBackBillEntity.BillNumberId);
                    }
                    else if (!UserConfigSetting.AlertBillCodeRepeat && SaleBackBillEntity.Draft)
                        ValidatorUtil.CheckBillCodeWithAuto(SaleBackBillEntity.BillType, SaleBackBillEntity.BillCode, SaleBackBillEntity.BillNumberId);
                }
            }
            
            // 校验往来科目
            ValidatorUtil.CheckAcItems(SaleBackBillEntity.ARAPACID, SaleBackBillEntity.SID);
            // 校验往来客商
            ValidatorUtil.CheckCid(SaleBackBillEntity.ARAPACID, SaleBackBillEntity.SID, SaleBackBillEntity.CID);

            // 当独立开帐的情况下，如果是草稿单，则需要 判断单据日期是否大于独立的独立开帐日期
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(SaleBackBillEntity.SID, SaleBackBillEntity.IsIni, SaleBackBillEntity.BillDate, SaleBackBillEntity.Draft, SaleBackBillEntity.BillType, 0);
            //判断单据期初单的 帐套 和 账期 是否一致
            ValidatorUtil.CheckIsiniBill(SaleBackBillEntity.IsIni, SaleBackBillEntity.SID, SaleBackBillEntity.BillNumberId, SaleBackBillEntity.BillType);
            // 验证单据的整单折扣
            ValidatorUtil.CheckDiscount(SaleBackBillEntity.BillType, SaleBackBillEntity.Discount);

        }

        /// <summary>
        /// 校验单据表体信息
        /// </summary>
        public void CheckBillDetails()
        {
            // 校验单据明细的商品是否有折扣或最低售价是否合法
            CheckBuyOrSaleMinDiscount();
            // 校验单据明细是否存在赠品和商品单价或金额为0的情况
            CheckCommonDetails();
            // 校验明细序列号
            CheckSeriaDetails();
            // 验证负库存(仓位)
            CheckStockQty();
            // 到期日验证
            CheckBillDate();
        }

        /// <summary>
        /// 校验单据单尾信息
        /// </summary>
        public void CheckBillEnd()
        {
            // 校验预付款
            ValidatorUtil.CheckPreferenceMoney(SaleBackBillEntity.PreferenceMoney, SaleBackBillEntity.NPreferenceMoney, SaleBackBillEntity.Maker);
            // 校验单尾信息
            CheckOutOfPayMoney();
            //校验费用
            ValidatorUtil.CheckRate(SaleBackBillEntity.Rate, SaleBackBillEntity.TotalMoney, SaleBackBillEntity.NTotalMoney, SaleBackBillEntity.TotalInMoney, SaleBackBillEntity.NTotalInMoney);
            // 校验会员相关业务
            VipValidation();
        }
        /// <summary>
        /// 保存前验证(原Before_Save_Verify)
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // The bill date, type, account (SID) and opening-balance flag are passed to the shared
            // pre-save check. This runs last in ProcessValidation, after every header, detail and
            // footer check has passed.
            ValidatorUtil.BeforeSaveIndexValidate(SaleBackBillEntity.BillDate, SaleBackBillEntity.BillType, SaleBackBillEntity.SID, SaleBackBillEntity.IsIni, -999);
        }
        #endregion

        /// <summary>
        /// 过账前校验单据
        /// </summary>
        public void PassProcessValidation()
        {
            // 存储过程Pro_PassBillSale校验单据部分逻辑提取
            // 当自动审核（录单时带审核）时过账前会直接调用接口保存单据，这时自动审核的单据的单号未在参数设置指定时是允许重复的
            // 所以这种情况下校验一下单号是否重复，所有自动审核的单表在过账前的保存校验都需要加上这个逻辑判断
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                // This always uses the confirm variant, whatever IfBillCode is set to, because the
                // code of an auto-audited bill may not have been checked at save time.
                ValidatorUtil.CheckBillCodeWithConfirm(SaleBackBillEntity.BillType, SaleBackBillEntity.BillCode, SaleBackBillEntity.BillNumberId);
            }
            // 会员相关校验
            if (!LimitSetting.LIMIT_SALE_BACK_BILL && !LimitSetting.LIMIT_SALE_BACK_MODIFY)
            {
                // The member checks run again before posting only when both sale-back limit flags
                // are false. When either flag is set, members are checked only through
                // CheckBillEnd during ProcessValidation.
                VipValidation();
            }
            // 验证成本价 
            ValidateCostPrice();
        }
        /// <summary>
        /// 会员相关校验
        /// </summary>
        public void VipValidation()
        {
            // 验证会员卡所属客商与会员客商是否为同一客商
            ValidatorUtil.CheckVipApplyStype(SaleBackBillEntity.VipId, SaleBackBillEntity.SID);
            // 验证会员卡所属客商与销售客商是否为基础帐的第一个客商
            ValidatorUtil.VipCardIsSysBaseAccount(SaleBackBillEntity.MultAType, SaleBackBillEntity.CID);
            // 会员卡挂失、过期、已售、已发卡、未充值等卡类型判断
            ValidatorUtil.CheckVipCardNo(SaleBackBillEntity.VipId, SaleBackBillEntity.BillDate);
            //验证会员充值平衡关系
            ValidatorUtil.CheckVipCz(false, SaleBackBillEntity.NTotalInMoney, SaleBackBillEntity.MultAType, SaleBackBillEntity.AID, SaleBackBillEntity.SID);
        }

        /// <summary>
        /// 检验是否超出收款控制
        /// </summary>
        private void CheckOutOfPayMoney()
        {
            // 提取于Pro_PassBillSale_frmCW存储过程
            if (SaleBackBillEntity.IsIni || UserConfigSetting.PaymentSreceived == 1) { return; }
            // The sign of the bill total picks the direction of the check. Received money plus the
            // discount (preference) must not go past the total. Example: total 100, received 30,
            // preference 0 gives 70, which passes. Received 120 gives -20, which raises an error.
            if (SaleBackBillEntity.NTotalMoney >= 0)
            {
                // On a positive bill, a negative received amount is rejected outright, before the
                // remaining balance is worked out.
                BillHandleResultException.ThrowError(SaleBackBillEntity.NTotalInMoney < 0, "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");
                // Net amount NTotalMoney - NTotalInMoney - NPreferenceMoney must stay at or above
                // zero on a positive bill.
                if (SaleBackBillEntity.NTotalMoney - SaleBackBillEntity.NTotalInMoney - SaleBackBillEntity.NPreferenceMoney < 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                }
            }
            else
            {
                // On a negative bill the signs reverse, so a positive received amount is rejected
                // at once.
                BillHandleResultException.ThrowError(SaleBackBillEntity.NTotalInMoney > 0, "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");
                // The remainder must stay at or below zero. Example: total -100 with -30 received
                // gives -70, which passes. With -130 received it gives +30 and fails.
                if (SaleBackBillEntity.NTotalMoney - SaleBackBillEntity.NTotalInMoney - SaleBackBillEntity.NPreferenceMoney > 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// 校验销售折扣下限
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
            // 提取于Pro_PassBillSale_frmCW存储过程
            int sign = 2; // 2-销售
            // The discount floor comes from the logged-in employee (SessionManager.EID), and sign
            // 2 selects the sales floor.
            decimal minDiscount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, sign);
            // A floor of zero means there is nothing to enforce, so the whole detail scan is
            // skipped.
            if (minDiscount == 0)
            {
                return;
            }
            // Failing rows are gathered into one table so the user sees every offending line in a
            // single prompt. The check does not stop at the first bad row.
            DataTable errorDt = ValidatorUtil.CreateMinDiscountTable();

            // The loop uses an index but reads the row position from __RowIndex, so the message
            // follows the grid order the entity carries.
            for (var i = 0; i < SaleBackBillEntity.Details.Count; i++)
            {
                var detail = SaleBackBillEntity.Details[i];
                // Rows priced by member discounts or prices, promotions, price tracking or any
                // "高级价格" or "最近价跟踪" source are exempt. Promotion rows (IfPromotion) are exempt
                // too. Only rows whose Discount is below the floor are recorded.
                if (detail.PriceSource != "会员折扣" && detail.PriceSource != "会员价格" && detail.PriceSource != "促销活动" && detail.PriceSource != "简易促销" && detail.PriceSource != "价格跟踪"
                    && !detail.PriceSource.Contains("高级价格") && !detail.PriceSource.Contains("最近价跟踪")
                    && detail.Discount < minDiscount
                    && !detail.IfPromotion)
                {
                    var dr = errorDt.NewRow();
                    // __RowIndex is zero-based, so one is added to show a one-based line number.
                    // The same offset is used in every row message in this class.
                    dr["RowIndex"] = detail.__RowIndex + 1;
                    dr["PtypeCode"] = detail.UserCode;
                    dr["PtypeFullName"] = detail.FullName;
                    // Both discounts are formatted with the SpecialOfferPrice digit setting, so
                    // the floor and the row value show the same precision.
                    dr["MinDiscount"] = DigitConfigSetting.FormaDigit(minDiscount, DigitType.SpecialOfferPrice);
                    dr["Discount"] = DigitConfigSetting.FormaDigit(detail.Discount, DigitType.SpecialOfferPrice);
                    errorDt.Rows.Add(dr);
                }
            }

            // One prompt is raised only if at least one row failed. MsgType.Can_Skip lets the user
            // override this check.
            if (errorDt.Rows.Count > 0)
            {
                BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.Can_Skip, errorDt);
            }
        }
        /// <summary>
        /// 校验单据明细是否存在赠品和商品单价或金额为0的情况
        /// </summary>
        private void CheckCommonDetails()
        {
            // The checks run in order for each row, and the first failure throws. A later row is
            // checked only once all earlier rows pass.
            foreach (var detail in this.SaleBackBillEntity.Details)
            {
                // 赠品校验
                if (Convert.ToBoolean(detail.IsGift) && !LimitSetting.LIMIT_SALE_ALLOW_INPUTGIT)
                {
                    // Gift rows are refused outright unless the LIMIT_SALE_ALLOW_INPUTGIT
                    // permission is set.
                    BillHandleResultException.ThrowError(string.Format("单据第[{0}]行中存在赠品商品，请确认后重试！", detail.__RowIndex + 1));
                }
                // 单价数据为空校验
                if (!Convert.ToBoolean(detail.IsGift) && !LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO)
                {
                    // Non-gift rows may not have a zero in any foreign-currency (N-prefixed) price
                    // or amount field, unless zero prices are permitted.
                    if (detail.NMPrice == 0 || detail.NTotal == 0 || detail.NDiscountTotal == 0 || detail.NMDiscountPrice == 0 || detail.NMTaxPrice == 0 || detail.NTaxTotal == 0)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第[{0}]行商品的单价或金额为零，请确认后重试！", detail.__RowIndex + 1));
                    }
                }
                // 数量校验
                if (detail.Qty <= 0)
                {
                    // Quantity must be strictly positive. Returns are recorded with positive
                    // quantities on this bill.
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！",detail.__RowIndex + 1));
                }
                // Amounts, discount and tax total may be zero but never negative. The price fields
                // get the same check below.
                if (detail.Total < 0 || detail.Discount < 0 || detail.TaxTotal < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在金额为负数的情况，请确认后重试！", detail.__RowIndex + 1));
                }
                if (detail.Price < 0 || detail.DiscountPrice < 0 || detail.TaxPrice < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在价格为负数的情况，请确认后重试！", detail.__RowIndex + 1));
                }
                // The three amounts must be all zero or all non-zero. For example, Total 100 with
                // DiscountTotal 0 is rejected as inconsistent.
                if ((detail.Total != 0 || detail.DiscountTotal != 0 || detail.TaxTotal != 0)
                    && (detail.Total == 0 || detail.DiscountTotal == 0 || detail.TaxTotal == 0))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1));
                }
                // The same all-zero-or-all-non-zero rule applies to the list, discounted and
                // tax-inclusive unit prices.
                if ((detail.Price != 0 || detail.DiscountPrice != 0 || detail.TaxPrice != 0)
                    && (detail.Price == 0 || detail.DiscountPrice == 0 || detail.TaxPrice == 0))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1));
                }

                //验证明细金额不平                                        
                if (detail.NDiscountTotal != 0 && Math.Abs(detail.MQty * detail.NMDiscountPrice / detail.NDiscountTotal - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，（数量×单价）与金额相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }
                // The same tolerance test runs on base-unit Qty × Price against Total, and then on
                // the discounted and tax-inclusive pairs below.
                if (detail.Total != 0 && Math.Abs(detail.Qty * detail.Price / detail.Total - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，基本单位（数量×单价）与金额相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }
                if (detail.DiscountTotal != 0 && Math.Abs(detail.Qty * detail.DiscountPrice / detail.DiscountTotal - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，基本单位（数量×折后单价）与折后金额相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }
                if (detail.TaxTotal != 0 && Math.Abs(detail.Qty * detail.TaxPrice / detail.TaxTotal - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，基本单位（数量×含税单价）与价税合计相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, UserConfigSetting.BillMoneyBalance));
                }

                // Tax must be within 0.5 of DiscountTotal × Tax%. Example: 100 at 13% expects 13,
                // so a tax of 13.6 (a gap of 0.6) fails.
                if (detail.TaxTotal != 0 && Math.Abs(detail.TaxMoney - detail.DiscountTotal * detail.Tax / 100) > 0.5m)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，更改后的税额与折后金额*税率的值相差大于0.5，请确认后重试！", detail.__RowIndex + 1));
                }

                // 参数控制大小数量必须相同
                if (!UserConfigSetting.DoubleUnit || detail.MUnitRate == 1)
                {
                    // When dual units are off, or the unit rate is 1, the large-unit and base-unit
                    // quantities must match exactly.
                    if (detail.MQty != detail.Qty)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行商品【{1}】基本单位数量和大单位数量不相等，请修改数量重新保存！", detail.__RowIndex + 1, detail.FullName));
                    }
                }
            }
        }
        /// <summary>
        /// 校验成本价
        /// </summary>
        private void CheckPrice()
        {
            // 当前商品的库存成本。写"报表"数据用。
            decimal costPrice;
            // 商品的最低售价
            decimal lowSalePrice = 0;
            // 加密后的成本价
            string ecostPrice = string.Empty;
            // 由于有未过账单按照加权平均计算，计算出最新的库存成本
            // 存储过程中从PassBillTypeHandlerFactory.FillCostPriceForModifySalebackBill获取而且有些判断
            // 为了减少验证逻辑和与存储过程的过审耦合，简化成直接获取存储过程的结果

            if (!LimitSetting.LIMIT_CHECKCOSTPRICE)
            {
                ecostPrice = "****";
            }
            for (var i = 0; i < SaleBackBillEntity.Details.Count; i++)
            {
                SaleBackBillDetailEntity detail = SaleBackBillEntity.Details[i];
                if (UserConfigSetting.Costing != 3)
                {
                    var costpriceDynamic = DbContext.QueryFirstOrDefault("SELECT TOP 1 CostPrice = CAST(ISNULL(CAST(SUM(CostTotal) AS NUMERIC(24,10))/CASE WHEN SUM(QTY)=0 THEN NULL ELSE SUM(QTY) END,0) AS numeric(24,10)) FROM Main_GoodsStocks WHERE PID=@PID and KID=@KID", new { detail.PID, detail.KID }, DbContext.Transaction);
                    costPrice = costpriceDynamic == null ? 0 : (decimal)costpriceDynamic.CostPrice;
                }
                else
                {
                    costPrice = detail.GoodsCostPrice;
                }

                if (!SaleBackBillEntity.Draft && !SaleBackBillEntity.CostSale && !detail.IsGift)
                {
                    ValidatorUtil.ValidLowerCostPrice(detail.IsGift, detail.GoodsCostPrice, detail.DiscountPrice, detail.PID, detail.KID, detail.FullName, detail.CostingMethod, costPrice, "过账");
                }
                if (UserConfigSetting.LowSalePriceCheck != 1)
                {
                    var priceType = false;
                    var pricetypeDynamic = DbContext.QueryFirstOrDefault("SELECT pricetype FROM Bas_stype WHERE SID=@SID", new { SID = SaleBackBillEntity.SID }, DbContext.Transaction);
                    if (pricetypeDynamic != null)
                    {
                        priceType = Convert.ToBoolean(pricetypeDynamic.pricetype);
                    }

                    string selectSql = "select TOP 1 lowsaleprice from bas_ptype_price where PID=@PID and IsBaseUnitID=1";
                    if (priceType)
                    {
                        selectSql = "select TOP 1 lowsaleprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                    }

                    var lowsalepriceDynamic = DbContext.QueryFirstOrDefault(selectSql, new { PID = detail.PID, SID = SaleBackBillEntity.SID }, DbContext.Transaction);
                    if (lowsalepriceDynamic == null)
                    {
                        lowSalePrice = 0;
                    }
                    else
                    {
                        lowSalePrice = lowsalepriceDynamic.lowsaleprice;
                    }
                }
                string strLowSalePrice = string.Empty;
                if (!LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE)//当 查看资料以下价格 为 否时， 把价格改成星号
                {
                    strLowSalePrice = "****";
                }
                if (strLowSalePrice != "****")
                {
                    strLowSalePrice = lowSalePrice.ToPriceDisplay();
                }
                
                if (SaleBackBillEntity.CheckIndex < i)
                {
                    #region 成本矛盾控制
                    var sErr = "";
                    var sConfirmMsg = "";
                    var lowCtrlPrice = UserConfigSetting.LowControlPrice == 0 ? detail.Price : UserConfigSetting.LowControlPrice == 1 ? detail.DiscountPrice : detail.TaxPrice;
                    if (!SaleBackBillEntity.CostSale && UserConfigSetting.LowSalePriceCheck != 1 && lowCtrlPrice < lowSalePrice && !detail.IfPromotion && !detail.IsGift)
                    {
                        sConfirmMsg += string.Format("◆ {2}（ {0}  元）低于最低售价（ {1}  元）！{3}",
                            lowCtrlPrice.ToPriceDisplay(), strLowSalePrice, (UserConfigSetting.LowControlPrice == 0 ? "销售单价" : (UserConfigSetting.LowControlPrice == 1 ? "折后单价" : "含税单价")), "\n\n");
                    }

                    if (!ValidatorUtil.IsServicePType(Convert.ToInt32(detail.PID)) && !SaleBackBillEntity.CostSale && costPrice < 0)
                    {
                        if (SaleBackBillEntity.Draft && UserConfigSetting.Costing == 3 && costPrice == -1)
                        {
                            sErr += string.Empty;
                        }
                        else
                        {
                            sErr += string.Format("◆ 成本价（ {0}  元）为负！  \n\n", ecostPrice);
                        }
                    }

                    sConfirmMsg += sErr;

                    BillHandleResultException.ThrowError(sConfirmMsg != string.Empty && UserConfigSetting.TopBuyPriceCheck == 4, string.Format("单据第{0}行商品【{1}】：\n{2}\n 不允许保存", detail.__RowIndex + 1, detail.FullName, sConfirmMsg));
                    BillHandleResultException.ThrowConfirmWithSkip(sConfirmMsg != string.Empty && UserConfigSetting.TopBuyPriceCheck == 3, string.Format("单据第{0}行商品【{1}】：\n\n{2}", detail.__RowIndex + 1, detail.FullName, sConfirmMsg), MsgType.Price_Confirm, i);
                    //除以上两种价格确认类型外才进行确认提示
                    BillHandleResultException.ThrowConfirmWithSkip(sConfirmMsg != string.Empty, string.Format("单据第{0}行商品【{1}】：\n\n{2}", detail.__RowIndex + 1, detail.FullName, sConfirmMsg), MsgType.Confirm, i);

                    #endregion
                }

                //非赠品商品单价不能为0
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO)
                {
                    BillHandleResultException.ThrowError(!detail.IsGift && detail.NPrice == 0, "非赠品商品单价不能为0");
                }
            }
        }
        /// <summary>
        /// 校验明细商品的库存数量
        /// </summary>
        private void CheckStockQty()
        {
            // Stock alarms are checked only for non-draft bills.
            if (SaleBackBillEntity.Draft) { return; }
            // Each detail is copied into a StockAlarmEntity carrying its product, warehouse,
            // quantity and row position for the shared stock lookup.
            var alarmList = new List<StockAlarmEntity>();
            foreach (var detail in SaleBackBillEntity.Details)
            {
                alarmList.Add(new StockAlarmEntity() { PID = detail.PID, KID = detail.KID, Qty = detail.Qty, RowIndex = detail.__RowIndex, FullName = detail.FullName, UserCode = detail.UserCode });
            }
            // The modify-audit flag and BillNumberId are passed along with the rows, together with
            // the bill type.
            var listEx = ValidatorUtil.GetStockAlarmExList(SaleBackBillEntity.ModifyAuditBill, SaleBackBillEntity.BillNumberId, SaleBackBillEntity.BillType, alarmList);
            // The alarm is raised only when CheckIndex is -1. A null or empty result means no row
            // breaches stock.
            if (listEx != null && listEx.Count > 0 && SaleBackBillEntity.CheckIndex == -1)
            {
                // All alarm rows go out as one skippable table, with an empty message, under
                // MsgType.Stock_Alarm.
                BillHandleResultException.ThrowConfirmWithDtSkip(true, string.Empty, MsgType.Stock_Alarm, listEx.ToDataTable(), -999);
            }
        }

        /// <summary>
        /// 验证出库日期，必须要小于本单录单日期
        /// </summary>
        private void CheckBillDate()
        {
            foreach (var detail in SaleBackBillEntity.Details)
            {
                // Only rows linked to an original sale bill (OldBillNumberID > 0) have their dates
                // compared.
                if (detail.OldBillNumberID > 0)
                {
                    // The boolean result of CheckOldBillDate is the failing condition. The
                    // original row in Bill_SaleIndex is compared with this bill's date, and the
                    // check stops at the first row that fails.
                    BillHandleResultException.ThrowError(ValidatorUtil.CheckOldBillDate("Bill_SaleIndex", detail.OldBillNumberID, SaleBackBillEntity.BillDate), string.Format("销售退货单录单日期必须大于销售出库单录单日期，请确认后重试！"));
                }
            }
        }

        /// <summary>
        /// 校验序列号
        /// </summary>
        private void CheckSeriaDetails()
        {
            // The flag is reset for each detail inside the loop, so no value carries over from one
            // row to the next.
            var isBaseUnitID1 = false;
            foreach (var detail in SaleBackBillEntity.Details)
            {
                // A row counts as base-unit when its unit id (MUID) equals its base unit id (UID).
                // The serial check needs this to read the quantity the right way.
                isBaseUnitID1 = (detail.MUID == detail.UID) ? true : false;
                // Serials are checked one row at a time, with the opening-balance, draft and
                // bill-type context passed on each call.
                ValidatorUtil.CheckSeriaDetails(SaleBackBillEntity.IsIni, SaleBackBillEntity.Draft, SaleBackBillEntity.BillType, detail.PID, detail.FullName, detail.Serial, detail.__RowIndex, isBaseUnitID1, detail.Qty, true, false, false, false);
            }
        }
        /// <summary>
        /// 验证成本价
        /// </summary>
        private void ValidateCostPrice()
        {
            // The entity can ask for cost filling to be skipped entirely.
            if (SaleBackBillEntity.SkipCostPrice) { return; }
            // 存储过程 Pro_BillSetting_CheckInNumber 自动批次指定(出库)逻辑提取
            // 自动填充成本价与批次
            var costInfos = new List<CostPriceEntity>();
            // Costing mode 4 collects only rows whose CostingMethod is 1 or 3. It passes an extra
            // trailing 0 that the mode 1/3 branch leaves out.
            if (UserConfigSetting.Costing == 4 && SaleBackBillEntity.Details != null && SaleBackBillEntity.Details.Count > 0)
            {
                foreach (var detail in SaleBackBillEntity.Details)
                {
                    // Rows whose cost price was typed in by the user (IsInputCostPrice) are left
                    // out, so their entered cost is kept.
                    if (!detail.IsInputCostPrice && (detail.CostingMethod == 1 || detail.CostingMethod == 3))
                        ValidatorUtil.AppendCostPriceToTable(costInfos, detail.KID, detail.PID, detail.ProduceDate, detail.ValidDate, detail.ItemID, detail.GoodsNumber, detail.CargoID, 0);
                }

                // In mode 4 the shared cost validation runs even when no row qualified. It
                // receives the bill id, type, account and date.
                ValidatorUtil.ValidateCostPrice(costInfos, this.SaleBackBillEntity.BillNumberId, this.SaleBackBillEntity.BillType, this.SaleBackBillEntity.SID, this.SaleBackBillEntity.BillDate);
            }
            else if (UserConfigSetting.Costing == 1 || UserConfigSetting.Costing == 3)
            {
                // Modes 1 and 3 skip the cost call entirely when the bill has no details. Any
                // other costing mode does nothing here.
                if (SaleBackBillEntity.Details != null && SaleBackBillEntity.Details.Count > 0)
                {
                    foreach (var detail in SaleBackBillEntity.Details)
                    {
                        // Every row without a user-entered cost is added, whatever its
                        // CostingMethod.
                        if (!detail.IsInputCostPrice)
                            ValidatorUtil.AppendCostPriceToTable(costInfos, detail.KID, detail.PID, detail.ProduceDate, detail.ValidDate, detail.ItemID, detail.GoodsNumber, detail.CargoID);
                    }
                    // All collected rows are validated in one call, scoped by bill id, type,
                    // account and date, just as in the mode 4 branch.
                    ValidatorUtil.ValidateCostPrice(costInfos, this.SaleBackBillEntity.BillNumberId, this.SaleBackBillEntity.BillType, this.SaleBackBillEntity.SID, this.SaleBackBillEntity.BillDate);
                }
            }
        }
    }
}
