/*
 * Validates a sale-return bill against configuration flags, permission limits and database data
 * before it is saved or approved. The constructor binds one bill entity and one database context,
 * and builds a shared CommonDomainValidator on that same context. ProcessValidation runs header,
 * detail, closing and date-index checks in a fixed order, while PassProcessValidation is the
 * separate approval path that adds the deferred bill-code check and the cost-price check. Direct
 * SQL reads pass the context's transaction, and every failure is reported through
 * BillHandleResultException, either as a hard error or as a confirmation that carries a table or a
 * row index.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Sale.SaleBackBill.Domain;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBackBill.Validation
{
    /// <summary>
    /// Each instance checks exactly one bill, the one given to the constructor, and every check
    /// reads its header and Details collection.
    /// </summary>
    public class SaleBackBillDomainValidator : ISaleBackBillDomainValidator, IDomainValidator
    {
        /// <summary>
        /// Used for direct SQL reads, and cast to IORMContext so that each query is given that
        /// context's Transaction and runs inside it.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        protected SaleBackBillEntity SaleBackBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        public SaleBackBillDomainValidator(IDbContext dbContext, SaleBackBillEntity saleBackBillEntity)
        {
            IDbContext = dbContext;
            SaleBackBillEntity = saleBackBillEntity;

            // The helper gets the same dbContext, so its checks work against the same database
            // context as the queries in this class.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        
        /// <summary>
        /// The order is header, details, closing checks, then the date and index check, and a
        /// failure reported by an earlier step stops the later ones. CheckBillEnd is always given
        /// true for both flags, whatever the caller passes in.
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify, false);
            CheckBillEnd(true, true);

            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// True only for a bill with ImportType 1030 that has no positive BillNumberId. For
        /// example, ImportType 1030 with BillNumberId 0 gives true, and the same type with
        /// BillNumberId 57 gives false.
        /// </summary>
        private bool IsAllChannelImport()
        {
            if (SaleBackBillEntity.ImportType == 1030 && SaleBackBillEntity.BillNumberId <= 0)
            {
                return true;
            }
            return false;
        }

        public void CheckBillIndex(bool IsCruxDataModify)
        {
            ValidatorUtil.CheckValidateAccount();
            // Duplicate-code checks are skipped entirely when repeats are allowed. They are also
            // skipped for drafts when BillCodeCreateTime is "2", because PassProcessValidation
            // runs that check at approval instead.
            if (!TelriDor.Web.Config.UserConfigSetting.BillCodeAllowRepeat && !(SaleBackBillEntity.Draft && TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2"))
            {
                // Non-draft bills always take this branch, and drafts take it only when
                // AlertBillCodeRepeat is set. IfBillCode then picks the confirming variant over
                // the plain one.
                if ((TelriDor.Web.Config.UserConfigSetting.AlertBillCodeRepeat && SaleBackBillEntity.Draft) || !SaleBackBillEntity.Draft)
                {
                    if (!TelriDor.Web.Config.UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(SaleBackBillEntity.BillType, SaleBackBillEntity.BillCode, SaleBackBillEntity.BillNumberId);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(SaleBackBillEntity.BillType, SaleBackBillEntity.BillCode, SaleBackBillEntity.BillNumberId);
                    }
                }
                else if (!TelriDor.Web.Config.UserConfigSetting.AlertBillCodeRepeat && SaleBackBillEntity.Draft)
                {
                    ValidatorUtil.CheckBillCodeWithAuto(SaleBackBillEntity.BillType, SaleBackBillEntity.BillCode, SaleBackBillEntity.BillNumberId);
                }
            }
            // These account, client, date, opening-bill and discount checks run whatever the
            // bill-code settings are.
            ValidatorUtil.CheckAcItems(SaleBackBillEntity.ARAPACID, SaleBackBillEntity.SID);
            ValidatorUtil.CheckCid(SaleBackBillEntity.ARAPACID, SaleBackBillEntity.SID, SaleBackBillEntity.CID);
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(SaleBackBillEntity.SID, SaleBackBillEntity.IsIni, SaleBackBillEntity.BillDate, SaleBackBillEntity.Draft, SaleBackBillEntity.BillType);
            ValidatorUtil.CheckIsiniBill(SaleBackBillEntity.IsIni, SaleBackBillEntity.SID, SaleBackBillEntity.BillNumberId, SaleBackBillEntity.BillType);
            ValidatorUtil.CheckDiscount(SaleBackBillEntity.BillType, SaleBackBillEntity.Discount);
        }

        /// <summary>
        /// Runs one query per detail row and reports the first product whose CostingMethod is
        /// outside 0 and 2. The error gives the row number as __RowIndex + 1, so users see rows
        /// counted from 1.
        /// </summary>
        private void CheckNonWAPType()
        {
            foreach (SaleBackBillDetailEntity entity in SaleBackBillEntity.Details)
            {
                object costingType = IDbContext.QueryFirstOrDefault("SELECT FullName FROM Bas_PType WHERE PID=@PID AND CostingMethod NOT IN (0,2) ", new { PID = entity.PID }, ((IORMContext)IDbContext).Transaction);

                if (costingType != null)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第[{0}]行中存在不是移动加权/全月平均的商品，不能全面修改，请确认后重试！"
                        , entity.__RowIndex + 1));
                }
            }
        }

        //明细验证
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Runs first, so a full modification that contains such a product fails before any
            // other detail check.
            if (SaleBackBillEntity.IsAllModify)
            {
                CheckNonWAPType();
            }
            // Imports skip the discount-floor check, and opening bills (IsIni) skip it as well.
            if (!IsAllChannelImport())
            {
                if (!SaleBackBillEntity.IsIni)
                    CheckBuyOrSaleMinDiscount();
            }

            CheckCommonDetails();
            // Serial-number and stock checks are also skipped for imports, while the common detail
            // checks and the date check run for every bill.
            if (!IsAllChannelImport())
            {
                CheckSeriaDetails();
                CheckStockQty();
            }

            CheckBillDate();
        }
        //其他验证
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // The preference-money and rate checks run for every bill, and the payment and VIP
            // checks run for all but imports.
            ValidatorUtil.CheckPreferenceMoney(SaleBackBillEntity.PreferenceMoney, SaleBackBillEntity.NPreferenceMoney, SaleBackBillEntity.Maker);
            if (!IsAllChannelImport())
            {
                CheckOutOfPayMoney();
            }
            ValidatorUtil.CheckRate(SaleBackBillEntity.Rate, SaleBackBillEntity.TotalMoney, SaleBackBillEntity.NTotalMoney, SaleBackBillEntity.TotalInMoney, SaleBackBillEntity.NTotalInMoney);

            if (!IsAllChannelImport())
            {
                VipValidation();
            }
        }

        //标脱索引前
        public void BeforeSaveIndexValidate()
        {
            if (!IsAllChannelImport())
            {
                // Imports skip this check, and any other bill passes the bill's date, type, store
                // and opening flag to the shared helper.
                ValidatorUtil.BeforeSaveIndexValidate(SaleBackBillEntity.BillDate, SaleBackBillEntity.BillType, SaleBackBillEntity.SID, SaleBackBillEntity.IsIni, -999);
            }
        }

        //审批验证
        public void PassProcessValidation()
        {
            // This is the bill-code check that CheckBillIndex leaves out for drafts when
            // BillCodeCreateTime is "2". At approval it always uses the confirming variant.
            if (TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2" && !TelriDor.Web.Config.UserConfigSetting.BillCodeAllowRepeat)
                ValidatorUtil.CheckBillCodeWithConfirm(SaleBackBillEntity.BillType, SaleBackBillEntity.BillCode, SaleBackBillEntity.BillNumberId);
            // VIP checks run only when neither sale-back limit flag is set, and the cost-price
            // check always runs last.
            if (!TelriDor.Web.Config.LimitSetting.LIMIT_SALE_BACK_BILL && !TelriDor.Web.Config.LimitSetting.LIMIT_SALE_BACK_MODIFY)
            {
                VipValidation();

            }
            ValidateCostPrice();
        }

        //会员验证
        public void VipValidation()
        {
            // Checks that the member's VIP card applies to this store, the card's account, the
            // card number as of the bill date, and the stored-value side for NTotalInMoney.
            ValidatorUtil.CheckVipApplyStype(SaleBackBillEntity.VipId, SaleBackBillEntity.SID);
            ValidatorUtil.VipCardIsSysBaseAccount(SaleBackBillEntity.MultAType, SaleBackBillEntity.CID);
            ValidatorUtil.CheckVipCardNo(SaleBackBillEntity.VipId, SaleBackBillEntity.BillDate);
            ValidatorUtil.CheckVipCz(false, SaleBackBillEntity.NTotalInMoney, SaleBackBillEntity.MultAType, SaleBackBillEntity.AID, SaleBackBillEntity.SID);
        }

        #region 相关的验证

        /// <summary>
        /// 检查往来单位的余额是否有足够的额度给予退款
        /// </summary>
        private void CheckOutOfPayMoney()
        {
            // Opening bills, and setups with PaymentSreceived equal to 1, skip this check
            // entirely.
            if (SaleBackBillEntity.IsIni || TelriDor.Web.Config.UserConfigSetting.PaymentSreceived == 1) return;
            // The sign of NTotalMoney decides the direction. For a positive total, NTotalInMoney
            // may not be negative, and the total minus the received amount and the preference
            // amount may not drop below 0. For example, 100 - 80 - 30 = -10 is an error, while 100
            // - 80 - 10 = 10 passes.
            if (SaleBackBillEntity.NTotalMoney >= 0)
            {
                BillHandleResultException.ThrowError(SaleBackBillEntity.NTotalInMoney < 0, "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");
                if (SaleBackBillEntity.NTotalMoney - SaleBackBillEntity.NTotalInMoney - SaleBackBillEntity.NPreferenceMoney < 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                }
            }
            else
            {
                // This is the mirror case for a negative total. For example, -100 - (-80) - (-30)
                // = 10 is above 0, so it is an error.
                BillHandleResultException.ThrowError(SaleBackBillEntity.NTotalInMoney > 0, "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");
                if (SaleBackBillEntity.NTotalMoney - SaleBackBillEntity.NTotalInMoney - SaleBackBillEntity.NPreferenceMoney > 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// 检查单据明细里销售商品的折扣是否小于折扣下限
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
            int discountFrom = 2;
            // Gets the current employee's discount floor. A floor of 0 means no floor applies, so
            // no row is checked.
            decimal discount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, discountFrom);
            if (discount == 0) return;
            DataTable dt = ValidatorUtil.CreateMinDiscountTable();
            for (int i = 0; i < SaleBackBillEntity.Details.Count; i++)
            {
                SaleBackBillDetailEntity saleBackBillDetailEntity = SaleBackBillEntity.Details[i];
                // Rows priced by the listed member, promotion or price-tracking sources are
                // exempt. Some sources match exactly and others by substring.
                if (saleBackBillDetailEntity.PriceSource == "会员折扣" ||
                    saleBackBillDetailEntity.PriceSource == "会员价格" ||
                    saleBackBillDetailEntity.PriceSource == "促销活动" ||
                    saleBackBillDetailEntity.PriceSource == "简易促销" ||
                    saleBackBillDetailEntity.PriceSource == "价格跟踪" ||
                    saleBackBillDetailEntity.PriceSource.Contains("高级价格") ||
                    saleBackBillDetailEntity.PriceSource.Contains("最近价跟踪")) { continue; }
                // Only discounts strictly below the floor count. With a floor of 0.8, a row at
                // 0.75 is collected and a row at 0.8 is not, and promotion rows are ignored.
                if (saleBackBillDetailEntity.Discount < discount && !saleBackBillDetailEntity.IfPromotion)
                {
                    DataRow nrow = dt.NewRow();
                    nrow["RowIndex"] = saleBackBillDetailEntity.__RowIndex + 1;
                    nrow["PtypeCode"] = saleBackBillDetailEntity.UserCode;
                    nrow["PtypeFullName"] = saleBackBillDetailEntity.FullName;
                    nrow["MinDiscount"] = discount.FormaDigit(DigitType.Discount);
                    nrow["Discount"] = saleBackBillDetailEntity.Discount.FormaDigit(DigitType.Discount);
                    dt.Rows.Add(nrow);
                }
            }
            // All offending rows go into one table and one confirmation, rather than a prompt for
            // each row.
            if (dt.Rows.Count > 0)
            {
                BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.WithMinDiscountConfirm, dt);
            }
        }

        /// <summary>
        /// 明细数据的检查
        /// </summary>
        private void CheckCommonDetails()
        {
            foreach (SaleBackBillDetailEntity entity in SaleBackBillEntity.Details)
            {
                // The gift restriction applies to every row, whatever its MQty.
                if (Convert.ToBoolean(entity.IsGift) && !TelriDor.Web.Config.LimitSetting.LIMIT_SALE_ALLOW_INPUTGIT)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第[{0}]行中存在赠品商品，请确认后重试！"
                        , entity.__RowIndex + 1)
                    );
                }

                #region 进货等数据检查
                // Every check below covers only rows with positive MQty, so rows with zero or
                // negative MQty skip them.
                if (entity.MQty > 0)
                {
                    // A non-gift row fails if any of these six values is zero, unless
                    // LIMIT_SALE_NOTGIFT_PRICEZERO is set.
                    if (!Convert.ToBoolean(entity.IsGift) && !TelriDor.Web.Config.LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO &&
                        (entity.NMPrice == 0 || entity.NTotal == 0 || entity.NDiscountTotal == 0 || entity.NMDiscountPrice == 0 || entity.NMTaxPrice == 0 || entity.NTaxTotal == 0))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第[{0}]行商品的单价或金额为零，请确认后重试！", entity.__RowIndex + 1));
                    }

                    BillHandleResultException.ThrowError(entity.Qty <= 0, string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", entity.__RowIndex + 1));
                    if (entity.Total < 0 || entity.Discount < 0 || entity.TaxTotal < 0)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在金额为负数的情况，请确认后重试！", entity.__RowIndex + 1));
                    }

                    if (entity.Price < 0 || entity.DiscountPrice < 0 || entity.TaxPrice < 0)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在价格为负数的情况，请确认后重试！", entity.__RowIndex + 1));
                    }

                    // In each group of related values, all must be zero or all non-zero. For
                    // example, Total 100, DiscountTotal 0 and TaxTotal 100 is an error, while
                    // three zeros pass.
                    if (entity.Discount > 0)
                    { //启用折扣的情况
                        if ((entity.Total == 0 || entity.DiscountTotal == 0 || entity.TaxTotal == 0) && (entity.Total != 0 || entity.DiscountTotal != 0 || entity.TaxTotal != 0))
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", entity.__RowIndex + 1));
                        }
                        if ((entity.Price == 0 || entity.DiscountPrice == 0 || entity.TaxPrice == 0) && (entity.Price != 0 || entity.DiscountPrice != 0 || entity.TaxPrice != 0))
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", entity.__RowIndex + 1));
                        }
                    }
                    else
                    { //禁用折扣的情况
                        // Without a discount, Total and Price are left out, and only the
                        // discounted and tax-inclusive values must agree on being zero.
                        if ((entity.DiscountTotal == 0 || entity.TaxTotal == 0) && (entity.DiscountTotal != 0 || entity.TaxTotal != 0))
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", entity.__RowIndex + 1));
                        }
                        if ((entity.DiscountPrice == 0 || entity.TaxPrice == 0) && (entity.DiscountPrice != 0 || entity.TaxPrice != 0))
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", entity.__RowIndex + 1));
                        }
                    }

                    // After the row passes the sign and consistency checks, the shared amount
                    // checks run on it with the flag set to true.
                    ValidatorUtil.CheckBuyAndSaleAmountValidator<SaleBackBillDetailEntity>(entity, true);

                }
                #endregion
            }
        }

        /// <summary>
        /// 检查成本价、高于、低于历史最低、最高价等情况
        /// </summary>
        private void CheckPrice()
        {
            // Builds warnings for each row in turn. It ends on the first row that produces a
            // warning or a confirmation, and later rows are not reached.
            decimal CostPrice = 0;
            decimal dLowPrice = 0;
            string strCostPrice = string.Empty;
            string strPrice = string.Empty;
            if (!TelriDor.Web.Config.LimitSetting.LIMIT_CHECKCOSTPRICE)
            {
                // "****" hides the cost figure in messages from users without the cost-price
                // permission.
                strCostPrice = "****";
            }
            if (!TelriDor.Web.Config.LimitSetting.LIMIT_CHECKRECPRICE)
            {
                strPrice = "****";
            }

            for (int iIndex = 0; iIndex < SaleBackBillEntity.Details.Count; iIndex++)
            {
                SaleBackBillDetailEntity entity = SaleBackBillEntity.Details[iIndex];
                // Outside Costing 3, the cost is the stock average for this product and warehouse:
                // SUM(CostTotal) / SUM(Qty), or 0 when the quantity sum is 0. For example, 500 /
                // 50 gives 10. Costing 3 uses the row's own GoodsCostPrice.
                if (TelriDor.Web.Config.UserConfigSetting.Costing != 3)
                {
                    dynamic oCostPrice = IDbContext.QueryFirstOrDefault("SELECT TOP 1 CostPrice = CAST(ISNULL(CAST(SUM(CostTotal) AS NUMERIC(24,10))/CASE WHEN SUM(QTY)=0 THEN NULL ELSE SUM(QTY) END,0) AS numeric(24,10)) FROM Main_GoodsStocks WHERE PID=@PID and KID=@KID", new { PID = entity.PID, KID = entity.KID }, ((IORMContext)IDbContext).Transaction);
                    if (oCostPrice == null)
                        CostPrice = 0;
                    else
                        CostPrice = (decimal)oCostPrice.CostPrice;
                }
                else
                    CostPrice = entity.GoodsCostPrice;

                // The below-cost check covers only posted bills that are not cost sales, and only
                // non-gift rows.
                if (!SaleBackBillEntity.Draft && !SaleBackBillEntity.CostSale && !entity.IsGift)
                {
                    ValidatorUtil.ValidLowerCostPrice(entity.IsGift, entity.GoodsCostPrice, entity.DiscountPrice, entity.PID, entity.KID, entity.FullName, entity.CostingMethod, CostPrice, "过账");
                }

                // The minimum sale price comes from the store-level price table when the store's
                // pricetype is set, and otherwise from the general price table. Both use base-unit
                // rows only, and a missing row gives 0.
                if (TelriDor.Web.Config.UserConfigSetting.LowSalePriceCheck != 1)
                {
                    bool UsePriceType = false;
                    dynamic oPriceType = IDbContext.QueryFirstOrDefault("SELECT pricetype FROM Bas_stype WHERE SID=@SID", new { SID = SaleBackBillEntity.SID }, ((IORMContext)IDbContext).Transaction);
                    if (oPriceType != null)
                        UsePriceType = Convert.ToBoolean(oPriceType.pricetype);
                    string sqlPriceMin = "select TOP 1 lowsaleprice from bas_ptype_price where PID=@PID and IsBaseUnitID=1";
                    if (UsePriceType)//是否分级定价
                    {
                        sqlPriceMin = "select TOP 1 lowsaleprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                    }
                    dynamic oMinPrice = IDbContext.QueryFirstOrDefault(sqlPriceMin, new { PID = entity.PID, SID = SaleBackBillEntity.SID }, ((IORMContext)IDbContext).Transaction);
                    if (oMinPrice == null) dLowPrice = 0;
                    else dLowPrice = oMinPrice.lowsaleprice;
                }

                var PriceMinDisplay = string.Empty;
                // Without LIMIT_DEFAULT_LOWSALEPRICE the minimum price stays masked, and otherwise
                // it is formatted for display.
                if (!TelriDor.Web.Config.LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE)
                {
                    PriceMinDisplay = "****";
                }
                if (PriceMinDisplay != "****")
                {
                    PriceMinDisplay = TelriDor.Web.Config.DigitConfigExtension.ToPriceDisplay(dLowPrice);
                }

                // Only rows whose index is above CheckIndex get these warnings, and the
                // confirmations below pass iIndex along with them.
                if (SaleBackBillEntity.CheckIndex < iIndex)
                {
                    string costPriceCheck = "";
                    string salePriceCheck = "";
                    // LowControlPrice picks the price to compare: 0 uses Price, 1 uses
                    // DiscountPrice, and any other value uses TaxPrice. For example, with setting
                    // 2, a TaxPrice of 9 against a minimum of 10 adds a warning.
                    decimal price =  TelriDor.Web.Config.UserConfigSetting.LowControlPrice == 0 ? entity.Price : TelriDor.Web.Config.UserConfigSetting.LowControlPrice == 1 ? entity.DiscountPrice : entity.TaxPrice;
                    var PriceDisplay = string.Empty;
                    if (!TelriDor.Web.Config.LimitSetting.LIMIT_CHECKSALEPRICE)
                    {
                        PriceDisplay = "****";
                    }
                    else
                    {
                        PriceDisplay = TelriDor.Web.Config.DigitConfigExtension.ToPriceDisplay(price);
                    }
                    //零售价格低于历史最低零售价,给予提示
                    if (!SaleBackBillEntity.CostSale)
                    {
                        if (TelriDor.Web.Config.UserConfigSetting.LowSalePriceCheck != 1
                        && price < dLowPrice
                        && !entity.IfPromotion && !entity.IsGift)
                        {
                            salePriceCheck += string.Format("◆ {2}（ {0}  元）低于最低售价（ {1}  元）！\n\n", PriceDisplay, PriceMinDisplay, TelriDor.Web.Config.UserConfigSetting.LowControlPrice == 0 ? "销售单价" : TelriDor.Web.Config.UserConfigSetting.LowControlPrice == 1 ? "折后单价" : "含税单价");
                        }
                    }
                    // Gift rows and service products get no negative-cost warning.
                    if (!entity.IsGift && !ValidatorUtil.IsServicePType(Convert.ToInt32(entity.PID)))//判断是否为服务商品
                    {
                        if (SaleBackBillEntity.CostSale == false && CostPrice < 0)
                        {
                            //如果允许临时成本负数，提示不应该变成正的，如果允许负成本，提示不应该变成负的
                            if (SaleBackBillEntity.Draft && TelriDor.Web.Config.UserConfigSetting.Costing == 3 && CostPrice == -1)
                                costPriceCheck += string.Empty;
                            else
                                costPriceCheck += string.Format("◆ 成本价（ {0}  元）为负！  \n\n", strCostPrice);
                        }
                    }
                    // The cost warning is added after the price warning, so a single message
                    // covers both.
                    salePriceCheck += costPriceCheck;
                    // TopBuyPriceCheck 4 turns the warnings into a hard error. Otherwise the two
                    // confirmations below apply, and the first of them only when TopBuyPriceCheck
                    // is 3.
                    BillHandleResultException.ThrowError(salePriceCheck != string.Empty && TelriDor.Web.Config.UserConfigSetting.TopBuyPriceCheck == 4 ,
                        string.Format("单据第{0}行商品【{1}】：\n{2}\n 不允许保存", entity.__RowIndex + 1, entity.FullName, salePriceCheck));
                    BillHandleResultException.ThrowConfirmWithSkip(salePriceCheck != string.Empty && TelriDor.Web.Config.UserConfigSetting.TopBuyPriceCheck == 3,
                        string.Format("单据第{0}行商品【{1}】：\n\n{2}", entity.__RowIndex + 1, entity.FullName, salePriceCheck), MsgType.LowSalePriceCheckPSW, iIndex);
                    BillHandleResultException.ThrowConfirmWithSkip(salePriceCheck != string.Empty,
                        string.Format("单据第{0}行商品【{1}】：\n\n{2}", entity.__RowIndex + 1, entity.FullName, salePriceCheck), MsgType.WithBillConfirm, iIndex);

                }
                // The zero-price rule applies when the quantity is non-zero, or when NoNeedQtySave
                // is off.
                if (!TelriDor.Web.Config.LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO &&
                    (entity.Qty != 0 || !TelriDor.Web.Config.UserConfigSetting.NoNeedQtySave))
                { //检查有库存非赠品的零售价格是否为0
                    BillHandleResultException.ThrowError(!entity.IsGift && entity.NPrice == 0, "非赠品商品单价不能为0");
                }
            }
        }

        /// <summary>
        /// 检查录入的商品库存数量与系统库存不足
        /// </summary>
        private void CheckStockQty()
        {
            #region 判断商品库存是否足够
            // Drafts never get the stock check.
            if (SaleBackBillEntity.Draft)
                return;
            List<StockAlarmEntity> StockAlarmEntityList = new List<StockAlarmEntity>();
            foreach (SaleBackBillDetailEntity entity in SaleBackBillEntity.Details)
            {
                // One alarm entry per detail row, carrying the zero-based __RowIndex as it is.
                StockAlarmEntityList.Add(new StockAlarmEntity() { PID = entity.PID, KID = entity.KID, Qty = entity.Qty, RowIndex = entity.__RowIndex, FullName = entity.FullName, UserCode = entity.UserCode });
            }
            List<StockAlarmEntity> stockAlarmExList = ValidatorUtil.GetStockAlarmExList(SaleBackBillEntity.ModifyAuditBill, SaleBackBillEntity.BillNumberId, SaleBackBillEntity.BillType, StockAlarmEntityList, 0);
            if (stockAlarmExList != null && stockAlarmExList.Count > 0)
            {
                // The shortage confirmation is raised only while CheckIndex is -1, and it passes
                // -999 as its row index.
                if (SaleBackBillEntity.CheckIndex == -1)
                {
                    BillHandleResultException.ThrowConfirmWithDtSkip(true, string.Empty, MsgType.WithAlarmStock, stockAlarmExList.ToDataTable(), -999);
                }
            }
            #endregion
        }

        /// <summary>
        /// 日期检查
        /// </summary>
        private void CheckBillDate()
        {
            foreach (SaleBackBillDetailEntity entity in SaleBackBillEntity.Details)
            {
                // Only rows linked to an original sale bill are compared, against that bill's date
                // in Bill_SaleIndex.
                if (entity.OldBillNumberID > 0)
                {
                    BillHandleResultException.ThrowError
                        (ValidatorUtil.CheckOldBillDate("Bill_SaleIndex", entity.OldBillNumberID, SaleBackBillEntity.BillDate),
                         string.Format("销售退货单录单日期必须大于销售出库单录单日期，请确认后重试！"
                    ));
                }
            }
        }

        /// <summary>
        /// 序列号明细验证
        /// </summary>
        private void CheckSeriaDetails()
        {
            bool needcheck = false;
            //将所有需要检查的明细行与原单检查
            foreach (SaleBackBillDetailEntity entity in SaleBackBillEntity.Details)
            {
                // Serial numbers are checked against the original only when the row's MUID equals
                // its UID.
                needcheck = entity.MUID != entity.UID ? false : true;
                ValidatorUtil.CheckSeriaDetails(SaleBackBillEntity.IsIni, SaleBackBillEntity.Draft, SaleBackBillEntity.BillType,
                entity.PID, entity.FullName, entity.Serial, entity.__RowIndex, needcheck, entity.Qty, true, false, false, false);
            }
        }

        /// <summary>
        /// Builds a list of cost-price entries from the qualifying rows and hands it to the shared
        /// validator, together with the bill's number, type, store and date.
        /// </summary>
        private void ValidateCostPrice()
        {
            // 当销售无成本时，它永远保持0，不参与以下验证
            if (SaleBackBillEntity.SkipCostPrice)
                return;

            #region  检查成本是否为负(不允许成本负数的)
            // Under Costing 4, only rows without a manually entered cost and with CostingMethod 1
            // or 3 are added to the list.
            if (TelriDor.Web.Config.UserConfigSetting.Costing == 4)
            {
                if (SaleBackBillEntity.Details != null && SaleBackBillEntity.Details.Count > 0)
                {
                    List<CostPriceEntity> CheckPriceList = new List<CostPriceEntity>();
                    foreach (SaleBackBillDetailEntity entity in SaleBackBillEntity.Details)
                    {
                        if (!entity.IsInputCostPrice && (entity.CostingMethod == 1 || entity.CostingMethod == 3))
                        {
                            ValidatorUtil.AppendCostPriceToTable(CheckPriceList, entity.KID, entity.PID, entity.ProduceDate, entity.ValidDate, entity.ItemID, entity.GoodsNumber, entity.CargoID, 0);
                        }
                    }
                    // The shared validation runs even when no row qualified, in which case the
                    // list it gets is empty.
                    ValidatorUtil.ValidateCostPrice(CheckPriceList, SaleBackBillEntity.BillNumberId, SaleBackBillEntity.BillType, SaleBackBillEntity.SID, SaleBackBillEntity.BillDate);
                }
            }
            else
            {
                // Under Costing 1 or 3, every row without a manually entered cost is added. Any
                // other costing mode, or a null or empty Details, does no check at all.
                if ((TelriDor.Web.Config.UserConfigSetting.Costing == 1 || TelriDor.Web.Config.UserConfigSetting.Costing == 3) &&
                    SaleBackBillEntity.Details != null && SaleBackBillEntity.Details.Count > 0)
                {
                    List<CostPriceEntity> CheckPriceList = new List<CostPriceEntity>();
                    foreach (SaleBackBillDetailEntity entity in SaleBackBillEntity.Details)
                    {
                        if (!entity.IsInputCostPrice)
                        {
                            ValidatorUtil.AppendCostPriceToTable(CheckPriceList, entity.KID, entity.PID, entity.ProduceDate, entity.ValidDate, entity.ItemID, entity.GoodsNumber, entity.CargoID, 0);
                        }
                    }
                    ValidatorUtil.ValidateCostPrice(CheckPriceList, SaleBackBillEntity.BillNumberId, SaleBackBillEntity.BillType, SaleBackBillEntity.SID, SaleBackBillEntity.BillDate);
                }
            }
            #endregion
        }
        #endregion
    }
}
