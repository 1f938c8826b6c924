/*
 * Validates a purchase goods-exchange bill, with its outbound lines (DetailsOut) and inbound lines
 * (DetailsIn), against database rows and user and limit settings. Problems are reported through
 * BillHandleResultException, either as an error or as a confirmation that can carry a skip index
 * or a data table. ProcessValidation runs header checks, then the outbound and inbound detail
 * checks, the supplier match, the totals checks and the pre-save header check, in that order.
 * PassProcessValidation and ValidateVirtualStockAfterSave are separate entry points for bill-code
 * and virtual-stock checks. Every lookup uses the shared context and passes its current
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Buy.BuyGoodsExchangeBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;


namespace TelriDor.Web.CoreModules.Core.Buy.BuyGoodsExchangeBill.Validation
{
    /// <summary>
    /// 领域对象业务验证器
    /// </summary>
    public class BuyGoodsExchangeBillDomainValidator : IBuyGoodsExchangeBillDomainValidator, Common.Validation.IDomainValidator
    {
        /// <summary>
        /// Shared with ValidatorUtil; its Transaction is passed to each query here, so the lookups
        /// run inside the same transaction as the save.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// The bill under validation; every check reads from it, and none of the code shown here
        /// writes to it.
        /// </summary>
        protected BuyGoodsExchange_SaveBillEntity Entity { get; set; }


        /// <summary>
        /// Helper for checks shared with other bill types; it is built on the same context as this
        /// validator.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// 初始化
        /// </summary>
        public BuyGoodsExchangeBillDomainValidator(IDbContext dbContext, BuyGoodsExchange_SaveBillEntity buyGoodsExchangeBillEntity)
        {
            IDbContext = dbContext;
            Entity = buyGoodsExchangeBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 执行验证
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Header checks come first, so account, bill-code and date problems are reported
            // before any per-line message.
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify, false);
            CheckBuybillProviderEqualPtypeProvider();
            // Totals are checked only after every line has passed, because the payment rules
            // compare the bill-level sums.
            CheckBillEnd(true, true);
            BeforeSaveIndexValidate();
        }
        private void CheckBuybillProviderEqualPtypeProvider()
        {
            // Runs only when the setting is exactly the string "1"; any other value, including
            // null, skips every per-line lookup.
            if (UserConfigSetting.BuybillProviderEqualPtypeProvider == "1")
            {
                foreach (var detail in Entity.DetailsIn)
                {
                    var para = new SqlDbParameters();
                    para.Add("@PID", detail.PID);
                    para.Add("@DealBID", Entity.DealBID);
                    // A row comes back only when the product has its own supplier set (BID above
                    // 0) that differs from the header supplier. For example, DealBID 7 with
                    // product BID 5 raises the error, while product BID 0 passes.
                    string sql = "SELECT PID FROM Bas_PType WHERE PID = @PID AND BID> 0 AND BID<> @DealBID";
                    var r = CustomDapperExtensions.QueryFirstOrDefault(IDbContext, sql, para, IDbContext.Transaction);
                    if (r != null)
                    {
                        BillHandleResultException.ThrowError("单据表头供货商和商品设置供货商不一致，不能过账，请确认后重试！");
                    }
                }
                // The same query is repeated for outbound lines, so both lists must match the
                // header supplier; each line costs one database round trip.
                foreach (var detail in Entity.DetailsOut)
                {
                    var para = new SqlDbParameters();
                    para.Add("@PID", detail.PID);
                    para.Add("@DealBID", Entity.DealBID);
                    string sql = "SELECT PID FROM Bas_PType WHERE PID = @PID AND BID> 0 AND BID<> @DealBID";
                    var r = CustomDapperExtensions.QueryFirstOrDefault(IDbContext, sql, para, IDbContext.Transaction);
                    if (r != null)
                    {
                        BillHandleResultException.ThrowError("单据表头供货商和商品设置供货商不一致，不能过账，请确认后重试！");
                    }
                }
            }
        }

        public void CheckBillIndex(bool IsCruxDataModify)
        {
            ValidatorUtil.CheckValidateAccount();

            // When repeated bill codes are allowed, none of the uniqueness checks below run.
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                // A draft is skipped here when BillCodeCreateTime is "2"; that case is covered by
                // PassProcessValidation, which checks the code under the same setting.
                if (!Entity.Draft || !(UserConfigSetting.BillCodeCreateTime == "2"))
                {
                    // Posted bills, and drafts with AlertBillCodeRepeat on, get the strict check;
                    // drafts with the alert off fall through to the automatic variant below.
                    if (UserConfigSetting.AlertBillCodeRepeat && Entity.Draft ||
                        !Entity.Draft)
                    {
                        // IfBillCode chooses between the plain check and the variant that asks for
                        // confirmation.
                        if (!UserConfigSetting.IfBillCode)
                        {
                            ValidatorUtil.CheckBillCode(Entity.BillType, Entity.BillCode, Entity.BillNumberID);
                        }
                        else
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(Entity.BillType, Entity.BillCode, Entity.BillNumberID);
                        }
                    }
                    else if (!UserConfigSetting.AlertBillCodeRepeat && Entity.Draft)
                    {
                        ValidatorUtil.CheckBillCodeWithAuto(Entity.BillType, Entity.BillCode, Entity.BillNumberID);
                    }
                }
            }
            // These header checks run whatever the bill-code settings are.
            ValidatorUtil.CheckAcItems(Entity.ARAPACID, Entity.SID);
            ValidatorUtil.CheckCid(Entity.ARAPACID, Entity.SID, Entity.CID);
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(Entity.SID, Entity.IsIni, Entity.BillDate, Entity.Draft, Entity.BillType, 0);
            ValidatorUtil.CheckIsiniBill(Entity.IsIni, Entity.SID, Entity.BillNumberID, Entity.BillType);
            ValidatorUtil.CheckDiscount(Entity.BillType, Entity.Discount);
        }
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Opening (IsIni) bills skip the discount-floor check; the inbound side below does the
            // same.
            if (!Entity.IsIni) CheckBuyOrSaleMinDiscount(Entity.DetailsOut);
            // Outbound lines are validated first, so their errors surface before any inbound
            // error.
            CheckCommonDetails(Entity, (int)BillInOrOutType.Out);
            CheckSeriaDetails(Entity.DetailsOut, false, true);
            CheckSalePrice();
            CheckStockQty(Entity.Draft, Entity.IsIni, Entity.DetailsOut, (int)BillInOrOutType.Out);
            CheckBillDate();
            // The virtual-stock gate needs the bill type in the comma list VirtualStockBillType
            // and the posting state in DraftPosting. That state is "1" for a posted bill (Draft
            // false gives !false, which converts to 1) and "0" for a draft. Entries are compared
            // exactly after splitting on commas.
            if (UserConfigSetting.isVirtualStock &&
                UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)Entity.BillType).ToString()) &&
                UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(Entity.Draft)).ToString()) &&
                !Entity.IsIni &&
                Entity.DetailsOut != null &&
                Entity.DetailsOut.Count > 0 &&
                !Entity.SkipVirtualStock
                )
            {
                // One row is built per outbound line, with null Qty, UID and MUID sent as 0; the
                // last argument is passed as is.
                var virtualStockList = new List<VirtualStockEntity>();
                foreach (var detail in Entity.DetailsOut)
                {
                    //添加虚拟库存表数据行
                    ValidatorUtil.AppendVirtualToTable(virtualStockList,
                        detail.KID,
                        detail.PID,
                        detail.ProduceDate,
                        detail.ValidDate,
                        detail.ItemID,
                        detail.GoodsNumber,
                        detail.CargoID,
                        detail.Qty ?? 0,
                        detail.UID ?? 0,
                        detail.MUID ?? 0,
                        detail.GoodsCostPrice,
                        -1);
                }
                // Checked before saving; ValidateVirtualStockAfterSave builds the same list again
                // for the after-save check.
                ValidatorUtil.CheckVirtualStock(Entity.BillNumberID, (int)Entity.BillType, virtualStockList);
            }

            // Inbound lines get the same row checks, then the buy-price and stock-alarm checks
            // instead of the sale-price and date checks.
            if (!Entity.IsIni) CheckBuyOrSaleMinDiscount(Entity.DetailsIn);
            CheckCommonDetails(Entity, (int)BillInOrOutType.In);
            CheckSeriaDetails(Entity.DetailsIn, true, false);
            CheckBuyPrice();
            CheckStockQty(Entity.Draft, Entity.IsIni, Entity.DetailsIn, (int)BillInOrOutType.In);

        }

        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Preferential amounts are checked before the payment rules, which subtract them.
            ValidatorUtil.CheckPreferenceMoney(Entity.PreferenceMoney, Entity.NPreferenceMoney, Entity.Maker);
            CheckOutOfPayMoney();
            // The rate check receives both the original-currency totals and the N-prefixed totals.
            ValidatorUtil.CheckRate(Entity.Rate, Entity.TotalMoney, Entity.NTotalMoney, Entity.TotalInMoney, Entity.NTotalInMoney);
        }

        /// <summary>
        /// 保存前单据头验证
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // Delegates the header date, type, store and opening-flag check; the last argument is
            // passed unchanged.
            ValidatorUtil.BeforeSaveIndexValidate(Entity.BillDate, Entity.BillType, Entity.SID, Entity.IsIni, -999);
        }

        public void PassProcessValidation()
        {
            // This covers the case CheckBillIndex skips for drafts: codes created at time "2" are
            // confirmed here when repeats are not allowed.
            if (UserConfigSetting.BillCodeCreateTime == "2" &&
                !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(Entity.BillType, Entity.BillCode, Entity.BillNumberID);
            }
        }
        /// <summary>
        /// 保存后检查虚拟库存情况
        /// </summary>
        public void ValidateVirtualStockAfterSave()
        {
            // This must stay the same gate as in CheckBillDetails, so that the after-save check
            // covers exactly the bills checked before saving.
            if (UserConfigSetting.isVirtualStock &&
                UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)Entity.BillType).ToString()) &&
                UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(Entity.Draft)).ToString()) &&
                !Entity.IsIni &&
                Entity.DetailsOut != null &&
                Entity.DetailsOut.Count > 0 &&
                !Entity.SkipVirtualStock
                )
            {
                var virtualStockList = new List<VirtualStockEntity>();
                foreach (var detail in Entity.DetailsOut)
                {
                    //添加虚拟库存表数据行
                    ValidatorUtil.AppendVirtualToTable(virtualStockList,
                        detail.KID,
                        detail.PID,
                        detail.ProduceDate,
                        detail.ValidDate,
                        detail.ItemID,
                        detail.GoodsNumber,
                        detail.CargoID,
                        detail.Qty ?? 0,
                        detail.UID ?? 0,
                        detail.MUID ?? 0,
                        detail.GoodsCostPrice,
                        -1);
                }
                // Same row list as before saving, but sent to the after-save variant.
                ValidatorUtil.CheckVirtualStockAfterSave(Entity.BillNumberID, (int)Entity.BillType, virtualStockList);
            }
        }

        /// <summary>
        /// 欠款验证
        /// </summary>
        private void CheckOutOfPayMoney()
        {
            // Opening bills, and setups where PaymentSreceived is 1, skip all payment limits.
            if (Entity.IsIni || UserConfigSetting.PaymentSreceived == 1) return;
            // For a non-negative total, the paid amount must be at least 0 and total minus paid
            // minus preference must stay at or above 0. For example, 100 − 80 − 30 = −10 fails,
            // while 100 − 60 − 30 = 10 passes.
            if (Entity.NTotalMoney >= 0)
            {
                BillHandleResultException.ThrowError(Entity.NTotalInMoney < 0, "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");
                if (Entity.NTotalMoney - Entity.NTotalInMoney - Entity.NPreferenceMoney < 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                }
            }
            else
            {
                // A negative total mirrors the rule: the paid amount must be at most 0 and the
                // remainder at most 0. For example, −100 − (−80) − (−30) = 10 fails.
                BillHandleResultException.ThrowError(Entity.NTotalInMoney > 0, "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");
                if (Entity.NTotalMoney - Entity.NTotalInMoney - Entity.NPreferenceMoney > 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// 折扣验证
        /// </summary>
        private void CheckBuyOrSaleMinDiscount(List<BuyGoodsExchange_SaveBillEntityDetail> details)
        {
            int SToPtypeChange = 1;
            // SToPtypeChange is passed to the floor lookup as is, for the current employee taken
            // from the session.
            decimal MinDiscount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, SToPtypeChange);
            // A floor of 0 means no control, so the method returns before building the table.
            if (MinDiscount == 0) return;
            var dt = ValidatorUtil.CreateMinDiscountTable();
            for (int i = 0; i < details.Count; i++)
            {
                BuyGoodsExchange_SaveBillEntityDetail detail = details[i];
                // A line with a null Discount compares as false and is never reported.
                if (detail.Discount < MinDiscount)
                {
                    var dr = dt.NewRow();
                    // Rows are shown 1-based: __RowIndex 0 appears as row 1.
                    dr["RowIndex"] = detail.__RowIndex + 1;
                    dr["PtypeCode"] = detail.UserCode;
                    dr["PtypeFullName"] = detail.FullName;
                    dr["MinDiscount"] = DigitConfigSetting.FormaDigit(MinDiscount, DigitType.Discount);
                    dr["Discount"] = DigitConfigSetting.FormaDigit(detail.Discount ?? 0, DigitType.Discount);
                    dt.Rows.Add(dr);
                }
            }

            // All offending lines are collected first and then raised in one confirmation carrying
            // the table, rather than stopping at the first line.
            if (dt.Rows.Count > 0)
            {
                BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.WithMinDiscountConfirm, dt);
            }
        }

        /// <summary>
        /// 明细数据验证
        /// </summary>
        private void CheckCommonDetails(BuyGoodsExchange_SaveBillEntity BuyGoodsExchangeBill, int inOrOut)
        {

            List<BuyGoodsExchange_SaveBillEntityDetail> details = new List<BuyGoodsExchange_SaveBillEntityDetail>();
            // 0 selects DetailsIn and any other value selects DetailsOut; callers pass the
            // BillInOrOutType values cast to int.
            if (inOrOut == 0)
            {

                details = BuyGoodsExchangeBill.DetailsIn;
            }
            else
            {

                details = BuyGoodsExchangeBill.DetailsOut;
            }
            // The label reads as the outbound body only when inOrOut is 1; every other value reads
            // as inbound.
            string action = "单据" + (inOrOut == 1 ? "出库表体" : "入库表体");

            foreach (BuyGoodsExchange_SaveBillEntityDetail detail in details)
            {
                //验证 不允许输入赠品
                if (Convert.ToBoolean(detail.IsGift) && !LimitSetting.LIMIT_BUY_ALLOW_INPUTGIT)
                {
                    BillHandleResultException.ThrowError(string.Format("{1}第[{0}]行中存在赠品商品，请确认后重试！", detail.__RowIndex + 1, action));
                }
                // Lines whose MQty is not above 0 skip every check below.
                if (detail.MQty > 0)
                {

                    //验证 单价和小计金额为0
                    if ((!Convert.ToBoolean(detail.IsGift) && !LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO) && (detail.NMPrice == 0 || detail.NTotal == 0 || detail.NDiscountTotal == 0 || detail.NMDiscountPrice == 0 || detail.NMTaxPrice == 0 || detail.NTaxTotal == 0))
                    {
                        BillHandleResultException.ThrowError(string.Format("{1}第[{0}]行商品的单价或金额为零，请确认后重试！", detail.__RowIndex + 1, action));
                    }
                    //验证 数量为 0 或 负数
                    BillHandleResultException.ThrowError(detail.Qty <= 0, string.Format("{1}第{0}行的商品，数量不能为 0 或负数，请确认后重试！", detail.__RowIndex + 1, action));

                    //验证 金额 不能有负数
                    if (detail.Total < 0 || detail.Discount < 0 || detail.TaxTotal < 0)
                    {
                        BillHandleResultException.ThrowError(string.Format("{1}第{0}行的商品，存在金额为负数的情况，请确认后重试！", detail.__RowIndex + 1, action));
                    }
                    //验证 单价 不能有负数
                    if (detail.Price < 0 || detail.DiscountPrice < 0 || detail.TaxPrice < 0)
                    {
                        BillHandleResultException.ThrowError(string.Format("{1}第{0}行的商品，存在价格为负数的情况，请确认后重试！", detail.__RowIndex + 1, action));
                    }
                    //验证 金额 折后金额 价税合计 存在情况，比如 金额=0+折后金额=0+价税合计=0 或者 金额=0+折后金额=0+价税合计!=0 之类的为 不符合要求的
                    if (detail.Discount > 0)
                    {
                        if (!(detail.Total == 0 && detail.DiscountTotal == 0 && detail.TaxTotal == 0) &&
                        !(detail.Total != 0 && detail.DiscountTotal != 0 && detail.TaxTotal != 0))
                        {
                            BillHandleResultException.ThrowError(string.Format("{1}第{0}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1, action));
                        }
                        //验证 单价 折后单价 含税单价 存在零和非零同时存在
                        if (!((detail.Price == 0 && detail.DiscountPrice == 0 && detail.TaxPrice == 0) ||
                    (detail.Price != 0 && detail.DiscountPrice != 0 && detail.TaxPrice != 0)))
                        {
                            BillHandleResultException.ThrowError(string.Format("{1}第{0}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1, action));
                        }
                    }
                    else
                    {
                        //验证 折后金额 价税合计 存在零和非零同时存在
                        if (!((detail.DiscountTotal == 0 && detail.TaxTotal == 0) || (detail.DiscountTotal != 0 && detail.TaxTotal != 0)))
                        {
                            BillHandleResultException.ThrowError(string.Format("{1}第{0}行的明细数据中，折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1, action));
                        }
                        //验证 折后单价 含税单价 存在零和非零同时存在
                        if (!((detail.DiscountPrice == 0 && detail.TaxPrice == 0) || (detail.DiscountPrice != 0 && detail.TaxPrice != 0)))
                        {
                            BillHandleResultException.ThrowError(string.Format("{1}第{0}行的明细数据中，折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1, action));
                        }
                    }

                    //验证 采购和销售录入时成本金额和利润金额和零售价不允许四舍五入
                    ValidatorUtil.CheckBuyAndSaleAmountValidator(detail, false);
                }
            }
        }

        /// <summary>
        /// 采购价检查
        /// </summary>
        private void CheckBuyPrice()
        {
            // Looks up which price column acts as the ceiling. DataField is concatenated into the
            // SQL below, so it must be a column of the price tables queried there.
            var priceEntity = IDbContext.QueryFirstOrDefault<PriceEntity>("select FiledName as DataField,SetName as Name,LimitValue from Bas_PriceNameSet where ID=@ID  ", new { ID = UserConfigSetting.ControlBuyPrice }, IDbContext.Transaction);
            // When no setting row exists, the top-buy-price column and its limit are used as the
            // fallback.
            if (priceEntity == null)
            {
                priceEntity = new PriceEntity()
                {
                    DataField = "TopBuyPrice",
                    Name = "最高进价",
                    Limit = LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE,
                    LimitValue = 4018
                };
            }
            // Limit is always recomputed from LimitValue, replacing the value set in the fallback
            // initializer.
            priceEntity.Limit = LimitSetting.GetValue(priceEntity.LimitValue);
            // Declared outside the loop; when TopBuyPriceCheck is 1 it is never assigned and stays
            // 0, which matches the ceiling test requiring TopBuyPriceCheck other than 1.
            decimal topbuyprice = 0;
            for (int i = 0; i < Entity.DetailsIn.Count; i++)
            {
                var detail = Entity.DetailsIn[i];
                bool intRate = true;
                if (UserConfigSetting.TopBuyPriceCheck != 1)
                {
                    bool iftag = false;
                    // The store's pricetype flag chooses between the store-specific price table
                    // and the general one; it is queried again for every line.
                    var pricetype = IDbContext.QueryFirstOrDefault("SELECT pricetype FROM Bas_stype WHERE SID=@SID", new { SID = Entity.SID }, IDbContext.Transaction);
                    if (pricetype != null)
                    {
                        iftag = Convert.ToBoolean(pricetype.pricetype);
                    }

                    string field = "select TOP 1 " + priceEntity.DataField + " as topbuyprice from (SELECT *,recamgstypebuyprice as recprice FROM bas_ptype_price) t where PID=@PID and IsBaseUnitID=1";
                    string f = "select TOP 1 " + priceEntity.DataField + " as topbuyprice from (SELECT *,recamgstypebuyprice as recprice FROM bas_ptype_price) t where PID=@PID and UID=@UID";
                    if (iftag)
                    {
                        field = "select TOP 1 " + priceEntity.DataField + " as topbuyprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                        f = "select TOP 1 " + priceEntity.DataField + " as topbuyprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and UID=@UID";
                    }
                    // The unit-specific query always runs first. When MUID is 0 its result is
                    // replaced by the base-unit query, and intRate is cleared so the comparison
                    // below uses the plain price rather than the M-prefixed price.
                    var topbuypriceDynamic = IDbContext.QueryFirstOrDefault(f, new { PID = detail.PID, SID = Entity.SID, UID = detail.MUID }, IDbContext.Transaction);
                    if (detail.MUID == 0)
                    {
                        intRate = false;
                        topbuypriceDynamic = IDbContext.QueryFirstOrDefault(field, new { PID = detail.PID, SID = Entity.SID }, IDbContext.Transaction);
                    }
                    // A missing row or a null column gives 0, and a ceiling of 0 turns off the
                    // ceiling check for that line.
                    topbuyprice = topbuypriceDynamic == null ? 0 : (topbuypriceDynamic.topbuyprice ?? 0);
                }
                string topbuypricechar = string.Empty;
                // Without the top-buy-price limit, the ceiling is shown as "****" instead of its
                // value.
                if (!LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE)
                {
                    topbuypricechar = "****";
                }
                if (topbuypricechar != "****")
                {
                    topbuypricechar = topbuyprice.ToPriceDisplay();
                }
                decimal stockcostprice = 0;
                // The last purchase price comes from the store price for the line's unit (MUID, or
                // UID when MUID is 0). It stays 0 when SID is not positive or no row exists, which
                // suppresses the price-difference notice.
                if (Entity.SID > 0)
                {
                    string sql = "SELECT TOP 1 RecPrice,RecAppraisalPrice FROM Bas_PType_STypePrice WHERE SID=@SID AND PID=@PID AND UID=@unitid";
                    var dynamicdata = IDbContext.QueryFirstOrDefault(sql, new { SID = Entity.SID, PID = detail.PID, unitid = (detail.MUID == 0 ? detail.UID : detail.MUID) }, IDbContext.Transaction);
                    if (dynamicdata != null)
                    {
                        stockcostprice = (decimal)dynamicdata.RecPrice;
                    }
                }

                var topmsg = "";
                // The notice needs a non-gift line, BuyNoteQualTip 1, a known last price that
                // differs after price rounding, and a line past CheckIndex. Zero-quantity lines
                // are exempt when NoNeedQtySave is on.
                if (!detail.IsGift && UserConfigSetting.BuyNoteQualTip == 1 && stockcostprice != 0 && (detail.MDiscountPrice ?? 0).ToPrice() != stockcostprice.ToPrice() && Entity.CheckIndex < i && !(detail.Qty == 0 && UserConfigSetting.NoNeedQtySave))
                {
                    // LIMIT_CHECKCOSTPRICE decides whether the two prices are included in the
                    // notice text.
                    if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                    {
                        topmsg += string.Format("◆ 价格与上次的采购价不等！ \n\n  上次采购价[{2} 元]    本次采购价[{3} 元]  \n\n", detail.__RowIndex + 1, detail.FullName, stockcostprice.ToPriceDisplay(), (detail.MDiscountPrice ?? 0).ToPriceDisplay());
                    }
                    else
                        topmsg += string.Format("◆ 价格与上次的采购价不等！", detail.__RowIndex + 1, detail.FullName);
                }

                var msgTopbuyprice = "";
                var msgLowbuyprice = "";
                // Lines at or below Entity.CheckIndex are not checked again; each confirmation
                // below passes the current index i to ThrowConfirmWithSkip.
                if (Entity.CheckIndex < i)
                {

                    // HighControlPrice 0 compares Price, 1 compares DiscountPrice, and any other
                    // value compares TaxPrice; cfg is the M-prefixed counterpart. For example,
                    // with setting 1, a non-zero MUID, MDiscountPrice 12 and a ceiling of 10, 12 >
                    // 10 adds the message.
                    decimal? buy = UserConfigSetting.HighControlPrice == 0 ? detail.Price : (UserConfigSetting.HighControlPrice == 1 ? detail.DiscountPrice : detail.TaxPrice);
                    decimal? cfg = UserConfigSetting.HighControlPrice == 0 ? detail.MPrice : (UserConfigSetting.HighControlPrice == 1 ? detail.MDiscountPrice : detail.MTaxPrice);
                    if (UserConfigSetting.TopBuyPriceCheck != 1 && topbuyprice != 0 && (intRate ? cfg : buy) > topbuyprice)
                    {
                        msgTopbuyprice += string.Format("◆ {2}（ {0}  元）高于" + priceEntity.Name + "（ {1}  元）！\n\n", LimitSetting.LIMIT_CHECKCOSTPRICE ? (intRate ? cfg.ToString() : buy.ToString()) : "****", topbuypricechar, UserConfigSetting.HighControlPrice == 0 ? "采购单价" : (UserConfigSetting.HighControlPrice == 1 ? "折后单价" : "含税单价"));
                    }

                    var msg = topmsg + msgTopbuyprice;

                    // The order matters. TopBuyPriceCheck 4 turns the ceiling message into a hard
                    // error, 3 asks for confirmation of type TopBuyPriceCheckPSW, and otherwise
                    // any ceiling or price-difference text becomes a plain confirmation.
                    BillHandleResultException.ThrowError(!string.IsNullOrEmpty(msgTopbuyprice) && UserConfigSetting.TopBuyPriceCheck == 4, string.Format("单据第{0}行商品【{1}】：\n{2}\n 不允许保存", detail.__RowIndex + 1, detail.FullName, msgTopbuyprice));
                    BillHandleResultException.ThrowConfirmWithSkip(!string.IsNullOrEmpty(msgTopbuyprice) && UserConfigSetting.TopBuyPriceCheck == 3, string.Format("单据第{0}行商品【{1}】：\n\n{2}", detail.__RowIndex + 1, detail.FullName, msg), MsgType.TopBuyPriceCheckPSW, i);
                    BillHandleResultException.ThrowConfirmWithSkip(!string.IsNullOrEmpty(msg), string.Format("单据第{0}行商品【{1}】：\n\n{2}", detail.__RowIndex + 1, detail.FullName, msg), MsgType.WithBillConfirm, i);
                    BillHandleResultException.ThrowConfirmWithSkip(!string.IsNullOrEmpty(msgLowbuyprice), string.Format("单据第{0}行商品【{1}】：\n\n{2}", detail.__RowIndex + 1, detail.FullName, msgLowbuyprice), MsgType.WithBillConfirm, i);
                }
            }
        }

        /// <summary>
        /// 非赠品商品单价检查
        /// </summary>
        private void CheckSalePrice()
        {
            foreach (var detail in Entity.DetailsOut)
            {
                // Skipped when zero prices are permitted, and for zero-quantity lines when
                // NoNeedQtySave is on; otherwise only gift lines may have an NPrice of 0.
                if (!LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO && !(detail.Qty == 0 && UserConfigSetting.NoNeedQtySave)) BillHandleResultException.ThrowError(!detail.IsGift && detail.NPrice == 0, "非赠品商品单价不能为0！");
            }
        }

        /// <summary>
        /// 检查单据日期
        /// </summary>
        private void CheckBillDate()
        {
            foreach (var detail in Entity.DetailsOut)
            {
                // Only lines linked to a source purchase bill (OldBillNumberID above 0) have their
                // date compared with that bill's date in Bill_BuyIndex.
                if (detail.OldBillNumberID > 0)
                {
                    BillHandleResultException.ThrowError(ValidatorUtil.CheckOldBillDate("Bill_BuyIndex", detail.OldBillNumberID, Entity.BillDate), "采购换货单录单日期必须大于采购入库单录单日期，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// 检查库存 和 库存上下限数量
        /// </summary>
        private void CheckStockQty(bool draft, bool isini, List<BuyGoodsExchange_SaveBillEntityDetail> details, int inOrOut)
        {
            // Drafts skip the stock-alarm check; this test reads Entity.Draft.
            if (!Entity.Draft)
            {
                List<StockAlarmEntity> stockAlarmList = new List<StockAlarmEntity>();
                foreach (var detail in details)
                {
                    stockAlarmList.Add(new StockAlarmEntity() { PID = detail.PID, KID = detail.KID, Qty = detail.Qty ?? 0, RowIndex = detail.__RowIndex, FullName = detail.FullName, UserCode = detail.UserCode });
                }
                // The helper receives the modify-audit flag and bill number along with the
                // direction, so it can relate the alarm to this bill's existing quantities.
                List<StockAlarmEntity> StockAlarmExList = ValidatorUtil.GetStockAlarmExList(Entity.ModifyAuditBill, Entity.BillNumberID, Entity.BillType, stockAlarmList, inOrOut);
                // The outbound alarm fires only while CheckIndex is still the default, and it
                // marks its skip point as Out_StockAlarm.
                if (StockAlarmExList != null && StockAlarmExList.Count > 0 && Entity.CheckIndex == (int)BillCheckIndex.Default && inOrOut == (int)BillInOrOutType.Out)
                {
                    BillHandleResultException.ThrowConfirmWithDtSkip(true, string.Empty, MsgType.WithAlarmStock, StockAlarmExList.ToDataTable(), (int)BillCheckIndex.Out_StockAlarm);
                }
                // The inbound alarm also fires after the outbound alarm has been passed
                // (CheckIndex equal to Out_StockAlarm), so confirming one side does not hide the
                // other.
                if (StockAlarmExList != null && StockAlarmExList.Count > 0 &&
                    (Entity.CheckIndex == (int)BillCheckIndex.Default || Entity.CheckIndex == (int)BillCheckIndex.Out_StockAlarm) && inOrOut == (int)BillInOrOutType.In)
                {
                    BillHandleResultException.ThrowConfirmWithDtSkip(true, string.Empty, MsgType.WithAlarmStock, StockAlarmExList.ToDataTable(), (int)BillCheckIndex.In_StockAlarm);
                }
            }
        }

        /// <summary>
        /// 检查串号
        /// </summary>
        private void CheckSeriaDetails(List<BuyGoodsExchange_SaveBillEntityDetail> details, bool ifCheckSerialCount, bool inorout)
        {
            bool isAssemblyPType = false;
            foreach (BuyGoodsExchange_SaveBillEntityDetail detail in details)
            {
                // A line counts as an assembly product when its MUID equals its UID.
                isAssemblyPType = detail.MUID == detail.UID ? true : false;
                ValidatorUtil.CheckSeriaDetails(Entity.IsIni, Entity.Draft, Entity.BillType, detail.PID, detail.FullName, detail.Serial, detail.__RowIndex, isAssemblyPType, detail.Qty ?? 0, ifCheckSerialCount, false, inorout, false);
            }
        }

        /// <summary>
        /// Price-ceiling setting: the column to read, its display name, and a permission flag
        /// derived from LimitValue by CheckBuyPrice.
        /// </summary>
        protected class PriceEntity
        {
            public string DataField { get; set; }
            public string Name { get; set; }
            public bool Limit { get; set; }
            public int LimitValue { get; set; }
        }

    }
}
