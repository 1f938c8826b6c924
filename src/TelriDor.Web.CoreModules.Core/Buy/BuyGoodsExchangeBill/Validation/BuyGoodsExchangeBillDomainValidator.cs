/*
 * Checks a purchase goods-exchange bill held in Entity before it is saved, using user settings,
 * permission flags and database rows read through the shared DbContext transaction.
 * ProcessValidation runs the stages in a fixed order: header, detail rows, product provider match,
 * footer money and a final pre-save check. The detail stage handles the outgoing rows first and
 * the incoming rows second. Problems surface through BillHandleResultException as plain errors or
 * as confirmations, several of which carry a row index or a marker that is compared with
 * Entity.CheckIndex on a later pass. PassProcessValidation and ValidateVirtualStockAfterSave are
 * separate entry points for later steps of the same bill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Buy.BuyGoodsExchangeBill.Domain;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyGoodsExchangeBill.Validation
{
    /// <summary>
    /// 对采购换货单据验证器
    /// </summary>
    public class BuyGoodsExchangeBillDomainValidator : IBuyGoodsExchangeBillDomainValidator
    {
        /// <summary>
        /// Every query here passes this context's Transaction, so the reads run inside the caller's
        /// transaction.
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// The bill under check; every stage reads from it and none of them changes it.
        /// </summary>
        protected BuyGoodsExchange_SaveBillEntity Entity { get; set; }

        /// <summary>
        /// Most header, footer, serial and stock checks are forwarded to this shared validator.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="buyGoodsExchangeBillEntity"></param>
        public BuyGoodsExchangeBillDomainValidator(DbContext dbContext,
                                                   BuyGoodsExchange_SaveBillEntity buyGoodsExchangeBillEntity)
        {
            this.DbContext = dbContext;
            Entity = buyGoodsExchangeBillEntity;
            // Built from the same context passed in, so the shared checks and the local queries
            // use one connection and transaction.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 处理校验
        /// </summary>
        public void ProcessValidation()
        {

            // If a stage throws, the later stages do not run, so header problems are reported
            // before row problems and the concurrency check at the end runs only for a bill that
            // passed everything else.
            this.CheckBillIndex();

            this.CheckBillDetails();
            this.CheckBuybillProviderEqualPtypeProvider();

            this.CheckBillEnd();

            this.BeforeSaveIndexValidate();
        }

        private void CheckBuybillProviderEqualPtypeProvider()
        {
            // Active only when the setting is the string "1"; the query returns a row only when
            // the product has its own BID above zero that differs from the header DealBID.
            // Example: DealBID 5 and product BID 7 finds a row and raises the error, while product
            // BID 0 or 5 passes.
            if (UserConfigSetting.BuybillProviderEqualPtypeProvider == "1")
            {
                foreach (var detail in Entity.DetailsIn)
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@PID", detail.PID);
                    param.Add("@DealBID", Entity.DealBID);
                    string sql =
                        @"SELECT PID FROM Bas_PType WHERE PID = @PID AND BID> 0 AND BID<> @DealBID";
                    var result = DbContext.QueryFirstOrDefault(sql, param,
                                                             DbContext.Transaction);
                    if (result != null)
                    {
                        BillHandleResultException.ThrowError(
                            $"单据表头供货商和商品设置供货商不一致，不能过账，请确认后重试！");
                    }
                }
                // Same rule for the outgoing rows; the first mismatching product in either list
                // ends the check with the error.
                foreach (var detail in Entity.DetailsOut)
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@PID", detail.PID);
                    param.Add("@DealBID", Entity.DealBID);
                    string sql =
                        @"SELECT PID FROM Bas_PType WHERE PID = @PID AND BID> 0 AND BID<> @DealBID";
                    var result = DbContext.QueryFirstOrDefault(sql, param,
                                                             DbContext.Transaction);
                    if (result != null)
                    {
                        BillHandleResultException.ThrowError(
                            $"单据表头供货商和商品设置供货商不一致，不能过账，请确认后重试！");
                    }
                }
            }
        }
        /// <summary>
        /// 校验表头
        /// </summary>
        public void CheckBillIndex()
        {
            //账套校验
            ValidatorUtil.CheckValidateAccount();
            ///1、单据流水校验
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                // When repeated codes are not allowed, a draft whose code is created at entry time
                // ("2") is skipped here and checked in PassProcessValidation; a posted bill, or a
                // draft with repeat alerts on, gets the strict or confirm check depending on
                // IfBillCode; a draft with alerts off gets CheckBillCodeWithAuto.
                if (Entity.Draft && UserConfigSetting.BillCodeCreateTime == "2")
                {
                    //暂存单 并且在录单时生成
                }
                else
                {
                    // && binds tighter than ||, so this reads (AlertBillCodeRepeat && Draft) ||
                    // !Draft, and every non-draft bill enters this branch.
                    if (UserConfigSetting.AlertBillCodeRepeat && Entity.Draft ||
                        (!Entity.Draft))
                    {
                        //允许暂存单提醒流水号重复
                        if (UserConfigSetting.IfBillCode == false)
                            ValidatorUtil.CheckBillCode(Entity.BillType, Entity.BillCode,
                                                        Entity.BillNumberID);
                        else
                            ValidatorUtil.CheckBillCodeWithConfirm(Entity.BillType,
                                                                   Entity.BillCode,
                                                                   Entity.BillNumberID);
                    }
                    else if (!UserConfigSetting.AlertBillCodeRepeat && Entity.Draft)
                    {
                        ValidatorUtil.CheckBillCodeWithAuto(Entity.BillType, Entity.BillCode,
                                                            Entity.BillNumberID);
                    }
                }
            }

            //2 单据类型和结算方式对应

            ValidatorUtil.CheckAcItems(Entity.ARAPACID, Entity.SID);
            // ARAPACID and SID go to both calls: the account item is checked first, then CID
            // against the same pair.
            ValidatorUtil.CheckCid(Entity.ARAPACID, Entity.SID, Entity.CID);

            //3、检查单据日期是否<账套启用日期
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(Entity.SID, Entity.IsIni, Entity.BillDate, Entity.Draft, Entity.BillType, 0);


            //4、判断单据初始化标志
            ValidatorUtil.CheckIsiniBill(Entity.IsIni, Entity.SID, Entity.BillNumberID, Entity.BillType);

            //5、检查联营扣率
            ValidatorUtil.CheckDiscount(Entity.BillType, Entity.Discount);
        }

        /// <summary>
        /// 校验表体
        /// </summary>
        public void CheckBillDetails()
        {
            // Within each side the order is discount floor, common row checks, serial numbers,
            // price and stock; the incoming side repeats it from the second half of this method.
            CheckBuyOrSaleMinDiscount(Entity.DetailsOut);
            // 1 selects DetailsOut inside CheckCommonDetails and marks the outgoing side in
            // CheckStockQty; 0 selects the incoming side.
            CheckCommonDetails(Entity, 1);
            // For outgoing rows the serial count check is off and the direction flag is true; the
            // incoming call uses the opposite pair.
            this.CheckSeriaDetails(Entity.DetailsOut, false, true);
            this.CheckSalePrice();

            ////检查库存是否不足
            this.CheckStockQty(Entity.Draft, Entity.IsIni, Entity.DetailsOut, 1);

            // Only outgoing rows carry a source bill whose date is compared with this bill's date.
            this.CheckBillDate();
            ////如果启用虚仓并且允许过账校验  校验           
            if (UserConfigSetting.isVirtualStock)
            {
                // VirtualStockBillType is a comma list of bill type numbers; Split followed by
                // Contains compares whole items, so type 2 does not match an entry "12".
                if (UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)Entity.BillType).ToString()))
                {
                    // Convert.ToInt32(!Draft) gives "1" for a non-draft bill and "0" for a draft,
                    // so DraftPosting "1" limits the check to non-drafts and "0,1" covers both. It
                    // also needs a non-initial bill with at least one outgoing row and
                    // SkipVirtualStock off.
                    if (UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(Entity.Draft)).ToString())
                        && !Entity.IsIni && Entity.DetailsOut != null && Entity.DetailsOut.Count > 0 && !Entity.SkipVirtualStock)
                    {
                        var VirtualStockEntity = new List<VirtualStockEntity>();
                        //出
                        foreach (var d in Entity.DetailsOut)
                        {
                            // Each outgoing row is appended with -1 as the last argument; incoming
                            // rows are never added to this list.
                            ValidatorUtil.AppendVirtualToTable(VirtualStockEntity, d.KID, d.PID, d.ProduceDate,
                                     d.ValidDate, d.ItemID, d.GoodsNumber, d.CargoID, d.Qty, d.UID, d.MUID, d.GoodsCostPrice, -1);
                        }
                        //校验
                        ValidatorUtil.CheckVirtualStock(Entity.BillNumberID, (int)Entity.BillType, VirtualStockEntity);
                    }
                }
            }

            CheckBuyOrSaleMinDiscount(Entity.DetailsIn);
            CheckCommonDetails(Entity, 0);
            this.CheckSeriaDetails(Entity.DetailsIn, true, false);
            // Incoming rows get the top-price and last-price checks, while outgoing rows got only
            // the zero-price check.
            this.CheckBuyPrice();
            ////检查库存是否不足            
            this.CheckStockQty(Entity.Draft, Entity.IsIni, Entity.DetailsIn, 0);
        }

        /// <summary>
        /// 检验单据尾注
        /// </summary>
        public void CheckBillEnd()
        {
            // Footer order: preferential amount against the maker, then payment against the bill
            // total, then the rate against the totals.
            ValidatorUtil.CheckPreferenceMoney(Entity.PreferenceMoney, Entity.NPreferenceMoney, Entity.Maker);
            CheckOutOfPayMoney();
            ValidatorUtil.CheckRate(Entity.Rate, Entity.TotalMoney, Entity.NTotalMoney, Entity.TotalInMoney, Entity.NTotalInMoney);
        }

        /// <summary>
        /// 检查是否有因为参与并发锁了单据
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // Runs last in ProcessValidation, so the lock check happens only after every other
            // stage has passed.
            ValidatorUtil.BeforeSaveIndexValidate(Entity.BillDate, Entity.BillType, Entity.SID, Entity.IsIni, -999);
        }


        /// <summary>
        /// 过账校验
        /// </summary>
        public void PassProcessValidation()
        {
            // Covers the case CheckBillIndex skips: with codes created at entry time ("2") and
            // repeats disallowed, the code gets a confirm-style duplicate check here.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)//激发重复
            {
                ValidatorUtil.CheckBillCodeWithConfirm(Entity.BillType, Entity.BillCode, Entity.BillNumberID);
            }
        }


        /// <summary>
        /// 如果启用虚仓并且允许过账校验  校验 (在单据审核后调用)
        /// </summary>
        public void ValidateVirtualStockAfterSave()
        {
            // Same gates and the same outgoing-row list as the virtual stock block in
            // CheckBillDetails, but the list goes to CheckVirtualStockAfterSave.
            if (UserConfigSetting.isVirtualStock)
            {
                if (UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)Entity.BillType).ToString()))
                {
                    if (UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(Entity.Draft)).ToString())
                        && !Entity.IsIni && Entity.DetailsOut != null && Entity.DetailsOut.Count > 0 && !Entity.SkipVirtualStock)
                    {
                        var VirtualStockEntity = new List<VirtualStockEntity>();
                        //出
                        foreach (var d in Entity.DetailsOut)
                        {
                            ValidatorUtil.AppendVirtualToTable(VirtualStockEntity, d.KID, d.PID,
                                                    d.ProduceDate,
                                                    d.ValidDate, d.ItemID, d.GoodsNumber,
                                                    d.CargoID, d.Qty, d.UID,
                                                    d.MUID, d.GoodsCostPrice, -1);
                        }
                        //校验
                        ValidatorUtil.CheckVirtualStockAfterSave(Entity.BillNumberID, (int)Entity.BillType, VirtualStockEntity);
                    }
                }
            }
        }
        #region Private Method

        /// <summary>
        /// 检查回收欠款是否大于单据欠款
        /// </summary>
        private void CheckOutOfPayMoney()
        {
            // Initial bills and PaymentSreceived 1 skip the payment limit entirely.
            if (Entity.IsIni || UserConfigSetting.PaymentSreceived == 1)
            {
                return;
            }
            // For a non-negative total, payment must not be negative and total minus payment minus
            // preference must not drop below zero. Example: total 100, paid 80, preference 30
            // gives -10 and fails; paid 70 gives 0 and passes.
            if (Entity.NTotalMoney >= 0m)
            {
                BillHandleResultException.ThrowError(Entity.NTotalInMoney < 0m, "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");
                if (Entity.NTotalMoney - Entity.NTotalInMoney - Entity.NPreferenceMoney < 0m)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                }
                return;
            }
            // For a negative total the signs flip: payment must not be positive and the remainder
            // must not rise above zero, e.g. total -100, paid -80, preference -30 gives 10 and
            // fails.
            BillHandleResultException.ThrowError(Entity.NTotalInMoney > 0m, "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");
            if (Entity.NTotalMoney - Entity.NTotalInMoney - Entity.NPreferenceMoney > 0m)
            {
                BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
            }
        }
        /// <summary>
        /// 检查商品折扣是否小于最小折扣
        /// </summary>
        private void CheckBuyOrSaleMinDiscount(List<BuyGoodsExchange_SaveBillEntityDetail> details)
        {
            //参数说明:  1、采购，2 、销售
            int buyOrSale = 1;
            decimal minDiscount = 0;
            // Floor for the current employee in purchase mode (1); a floor of 0 means no limit and
            // ends the check.
            minDiscount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, buyOrSale);

            if (minDiscount == 0)
            {
                return;
            }
            var dt = ValidatorUtil.CreateMinDiscountTable();
            // Every row below the floor is collected so one confirmation lists them all; the shown
            // row number is 1-based and both discounts are formatted with the discount digit
            // setting.
            for (int i = 0; i < details.Count; i++)
            {
                var detail = details[i];
                //判断数据库折扣下限（基准单位折扣下限）是否大于该商品折扣，如果是则有相关提醒
                if (detail.Discount < minDiscount)
                {
                    var dr = dt.NewRow();
                    dr["RowIndex"] = detail.__RowIndex + 1;
                    dr["PtypeCode"] = detail.UserCode;
                    dr["PtypeFullName"] = detail.FullName;
                    dr["MinDiscount"] = DigitConfigSetting.FormaDigit(minDiscount, DigitType.Discount);
                    dr["Discount"] = DigitConfigSetting.FormaDigit(detail.Discount, DigitType.Discount);
                    dt.Rows.Add(dr);
                }
            }
            if (dt.Rows.Count > 0)
                BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！",
                                                             MsgType.YesNo, dt);
        }

        /// <summary>
        /// 表体校验
        /// </summary>  
        private void CheckCommonDetails(BuyGoodsExchange_SaveBillEntity BuyGoodsExchangeBill, int inOrOut)
        {
            List<BuyGoodsExchange_SaveBillEntityDetail> detailsCom = new List<BuyGoodsExchange_SaveBillEntityDetail>();
            // 0 reads DetailsIn and any other value reads DetailsOut; the title names the side in
            // every message.
            if (inOrOut == 0)
                detailsCom = BuyGoodsExchangeBill.DetailsIn;
            else
                detailsCom = BuyGoodsExchangeBill.DetailsOut;

            string title = "单据" + (inOrOut == 1 ? "出库表体" : "入库表体");
            foreach (var detail in detailsCom)
            {
                // Gift rows are refused without the gift-input permission; non-gift rows without
                // the zero-price permission must have all six N-prefixed price and amount fields
                // nonzero.
                if (Convert.ToBoolean(detail.IsGift) && !LimitSetting.LIMIT_BUY_ALLOW_INPUTGIT)
                {
                    BillHandleResultException.ThrowError($"{title}第[{detail.__RowIndex + 1}]行中存在赠品商品，请确认后重试！");
                }
                if (!Convert.ToBoolean(detail.IsGift) && !LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO)
                {
                    if (detail.NMPrice == 0 || detail.NTotal == 0 ||
                        detail.NDiscountTotal == 0 || detail.NMDiscountPrice == 0 ||
                        detail.NMTaxPrice == 0 || detail.NTaxTotal == 0)
                    {
                        BillHandleResultException.ThrowError(
                            $"{title}第[{detail.__RowIndex + 1}]行商品的单价或金额为零，请确认后重试！");
                    }
                }
                // Qty must be positive on every row, gift or not.
                BillHandleResultException.ThrowError(detail.Qty <= 0,
                                       $"{title}第{detail.__RowIndex + 1}行的商品，数量不能为 0 或负数，请确认后重试！");

                if (detail.Total < 0 || detail.Discount < 0 || detail.TaxTotal < 0)
                {
                    BillHandleResultException.ThrowError(
                        $"{title}第{detail.__RowIndex + 1}行的商品，存在金额为负数的情况，请确认后重试！");
                }

                if (detail.Price < 0 || detail.DiscountPrice < 0 || detail.TaxPrice < 0)
                {
                    BillHandleResultException.ThrowError(
                        $"{title}第{detail.__RowIndex + 1}行的商品，存在价格为负数的情况，请确认后重试！");
                }

                // The three amounts must be all nonzero or all zero: Total 0, DiscountTotal 0 and
                // TaxTotal 5 fails, while a row with all three at zero passes.
                if (!(detail.Total != 0 && detail.DiscountTotal != 0 && detail.TaxTotal != 0) &&
                    !(detail.Total == 0 && detail.DiscountTotal == 0 && detail.TaxTotal == 0))
                {
                    BillHandleResultException.ThrowError(
                        $"{title}第{detail.__RowIndex + 1}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！");
                }

                // Same all-or-none rule for the three prices.
                if (!(detail.Price != 0 && detail.DiscountPrice != 0 && detail.TaxPrice != 0) &&
                    !(detail.Price == 0 && detail.DiscountPrice == 0 && detail.TaxPrice == 0))
                {
                    BillHandleResultException.ThrowError(
                        $"{title}第{detail.__RowIndex + 1}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！");
                }

                // Each tolerance check turns quantity × price against its amount into a percentage
                // gap and compares it with BillMoneyBalance, skipping zero amounts to avoid
                // dividing by zero. Example: MQty 10, NMDiscountPrice 9.9 and NDiscountTotal 100
                // give |0.99 - 1| × 100 = 1, which fails when BillMoneyBalance is below 1. This
                // one uses MQty; the next three use the base-unit Qty.
                if (detail.NDiscountTotal != 0 && Math.Abs(detail.MQty * detail.NMDiscountPrice / detail.NDiscountTotal - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                {
                    BillHandleResultException.ThrowError(
                        $"{title}第{detail.__RowIndex + 1}行的商品，（数量×单价）与金额相差大于{UserConfigSetting.BillMoneyBalance}％，请确认后重试！");
                }
                if (detail.Total != 0 && Math.Abs(detail.Qty * detail.Price / detail.Total - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                {
                    BillHandleResultException.ThrowError(
                        $"{title}第{detail.__RowIndex + 1}行的商品，基本单位（数量×单价）与金额相差大于{UserConfigSetting.BillMoneyBalance}％，请确认后重试！");
                }
                if (detail.DiscountTotal != 0 && Math.Abs(detail.Qty * detail.DiscountPrice / detail.DiscountTotal - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                {
                    BillHandleResultException.ThrowError(
                        $"{title}第{detail.__RowIndex + 1}行的商品，基本单位（数量×折后单价）与折后金额相差大于{UserConfigSetting.BillMoneyBalance}％，请确认后重试！");
                }
                if (detail.TaxTotal != 0 && Math.Abs(detail.Qty * detail.TaxPrice / detail.TaxTotal - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                {
                    BillHandleResultException.ThrowError(
                        $"{title}第{detail.__RowIndex + 1}行的商品，基本单位（数量×含税单价）与价税合计相差大于{UserConfigSetting.BillMoneyBalance}％，请确认后重试！");
                }

                // Absolute tolerance of 0.5: DiscountTotal 200 at Tax 13 expects 26, so TaxMoney
                // 26.6 fails and 26.4 passes.
                if (detail.TaxTotal != 0 && Math.Abs(detail.TaxMoney - detail.DiscountTotal * detail.Tax / 100) > 0.5m)
                {
                    BillHandleResultException.ThrowError(
                        $"{title}单据第{detail.__RowIndex + 1}行的商品，更改后的税额与折后金额*税率的值相差大于0.5，请确认后重试！");
                }
                //1.不开启大小计量单位 2.大小单位换算率等于1
                if (!UserConfigSetting.DoubleUnit || detail.MUnitRate == 1)
                {
                    //3.数量不相等
                    if (detail.MQty != detail.Qty)
                    {
                        // Without double units, or with a rate of 1, MQty and Qty must be exactly
                        // equal.
                        BillHandleResultException.ThrowError(
                            $"{title}第{detail.__RowIndex + 1}行商品【{detail.FullName}】基本单位数量和大单位数量不相等，请修改数量重新保存！");
                    }
                }
            }
        }

        /// <summary>
        /// 采购入库校验
        /// </summary>
        private void CheckBuyPrice()
        {
            // Declared outside the loop; with TopBuyPriceCheck 1 it stays 0, and the top-price
            // prompt below also requires a setting other than 1.
            decimal lastPrice;
            lastPrice = 0m;
            for (int i = 0; i < Entity.DetailsIn.Count; i++)
            {
                BuyGoodsExchange_SaveBillEntityDetail entityIn = Entity.DetailsIn[i];
                //单品设置了最高进价，就取单品设置的，否则再去取商品那里取最高进价

                if (UserConfigSetting.TopBuyPriceCheck != 1)
                {
                    bool startStypePrice = false;
                    // The pricetype flag on the Bas_stype row for Entity.SID picks the table: when
                    // set, bas_ptype_stypeprice for that SID; otherwise bas_ptype_price. Both read
                    // the base-unit row.
                    var sid = DbContext.QueryFirstOrDefault(
                        "SELECT pricetype FROM Bas_stype WHERE SID=@SID", new { SID = Entity.SID }, DbContext.Transaction);
                    if (sid != null)
                    {
                        startStypePrice = Convert.ToBoolean(sid.pricetype);
                    }

                    string topBuyPriceSql = "select TOP 1 topbuyprice from bas_ptype_price where PID=@PID and IsBaseUnitID=1";
                    if (startStypePrice)
                    {
                        topBuyPriceSql =
                            "select TOP 1 topbuyprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                    }

                    sid = DbContext.QueryFirstOrDefault(topBuyPriceSql, new { PID = entityIn.PID, SID = Entity.SID }, DbContext.Transaction);
                    // No price row leaves 0, which turns the top-price prompt off for this row.
                    if (sid != null)
                    {
                        lastPrice = sid.topbuyprice;
                    }
                    else
                    {
                        lastPrice = 0;
                    }
                }

                string lastPriceDesc = string.Empty;
                // Without LIMIT_DEFAULT_TOPBUYPRICE the top price is masked as "****" in messages;
                // otherwise it is formatted with ToPriceDisplay.
                if (!LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE)
                {
                    lastPriceDesc = "****";
                }
                if (lastPriceDesc != "****") lastPriceDesc = lastPrice.ToPriceDisplay();
                decimal oldPrice;
                oldPrice = 0;
                // The last purchase price is RecPrice for the same SID, PID and row unit; with SID
                // 0 or no row it stays 0, and the last-price prompt is skipped.
                if (Entity.SID > 0)
                {
                    string lastdepsql = @"SELECT TOP 1 RecPrice,RecAppraisalPrice FROM Bas_PType_STypePrice WHERE SID=@SID AND PID=@PID AND UID=@unitid";
                    var x = DbContext.QueryFirstOrDefault(lastdepsql, new { SID = Entity.SID, PID = entityIn.PID, unitid = entityIn.UID }, DbContext.Transaction);
                    if (x != null)
                    {
                        oldPrice = (decimal)x.RecPrice;
                    }
                }

                // Prompts when a non-gift row's MDiscountPrice, rounded with ToPrice, differs from
                // the last price and BuyNoteQualTip is 1; the two prices appear in the text only
                // with LIMIT_CHECKCOSTPRICE.
                string strConfirmManyPrice = "";
                //如果比上次比率发生变化则提醒
                if (!entityIn.IsGift && UserConfigSetting.BuyNoteQualTip == 1 && oldPrice != 0
                    && entityIn.MDiscountPrice.ToPrice() != oldPrice.ToPrice()
                    && Entity.CheckIndex < i)
                {
                    if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                        strConfirmManyPrice += string.Format("◆ 价格与上次的采购价不等！ \n\n  上次采购价[{2} 元]    本次采购价[{3} 元]  \n\n", entityIn.__RowIndex + 1, entityIn.FullName, oldPrice.ToPriceDisplay(), entityIn.MDiscountPrice.ToPriceDisplay());
                    else
                        strConfirmManyPrice += string.Format("◆ 价格与上次的采购价不等！", entityIn.__RowIndex + 1, entityIn.FullName);
                }

                string strConfirmStopuse = "";
                // Rows whose index is not above Entity.CheckIndex get no price prompts; each
                // confirmation passes the current row index i.
                if (Entity.CheckIndex < i)
                {
                    // HighControlPrice picks the compared price: 0 uses Price, 1 uses
                    // DiscountPrice and any other value uses TaxPrice. Example: top price 10 and
                    // setting 2 with TaxPrice 11.3 produces the message.
                    decimal buyPrice2 = UserConfigSetting.HighControlPrice == 0 ? entityIn.Price : UserConfigSetting.HighControlPrice == 1 ? entityIn.DiscountPrice : entityIn.TaxPrice;
                    //最高进价大于单价大于0，则作提醒 
                    if (UserConfigSetting.TopBuyPriceCheck != 1 && lastPrice != 0 && buyPrice2 > lastPrice)
                    {
                        strConfirmStopuse += string.Format("◆ {2}（ {0}  元）高于最高进价（ {1}  元）！\n\n"
                            , buyPrice2.ToPriceDisplay(), lastPriceDesc, UserConfigSetting.LowControlPrice == 0 ? "采购单价" : (UserConfigSetting.LowControlPrice == 1 ? "折后单价" : "含税单价"));
                    }
                    // TopBuyPriceCheck 4 refuses an over-top price; 3 asks with YesNoCancel; any
                    // remaining message, including last-price-only text, asks with YesNo.
                    string strConfirm = strConfirmManyPrice + strConfirmStopuse;
                    //最高进价控制：3弹出确认框,4禁止过账
                    BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strConfirmStopuse) && UserConfigSetting.TopBuyPriceCheck == 4, string.Format("单据第{0}行商品【{1}】：\n{2}\n 不允许保存",
                        entityIn.__RowIndex + 1, entityIn.FullName, strConfirmStopuse));
                    BillHandleResultException.ThrowConfirmWithSkip(!string.IsNullOrEmpty(strConfirmStopuse) && UserConfigSetting.TopBuyPriceCheck == 3, string.Format("单据第{0}行商品【{1}】：\n\n{2}", entityIn.__RowIndex + 1, entityIn.FullName, strConfirm),
                         MsgType.YesNoCancel, i);
                    BillHandleResultException.ThrowConfirmWithSkip(!string.IsNullOrEmpty(strConfirm), string.Format("单据第{0}行商品【{1}】：\n\n{2}", entityIn.__RowIndex + 1, entityIn.FullName, strConfirm),
                     MsgType.YesNo, i);
                }
            }
        }

        /// <summary>
        /// 销售出库校验
        /// </summary>
        private void CheckSalePrice()
        {
            // A zero NPrice on a non-gift outgoing row is refused unless
            // LIMIT_BUY_NOTGIFT_PRICEZERO is granted.
            foreach (var detail in Entity.DetailsOut)
            {
                if (!LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO)
                {
                    BillHandleResultException.ThrowError(!detail.IsGift && detail.NPrice == 0, "非赠品商品单价不能为0！");
                }
            }
        }

        /// <summary>
        /// 校验源单日期
        /// </summary>
        private void CheckBillDate()
        {
            foreach (var detail in Entity.DetailsOut)
            {
                // Only rows with a source bill id are checked; the source header is looked up in
                // Bill_BuyIndex and compared with Entity.BillDate.
                if (detail.OldBillNumberID > 0)
                {
                    //校验出库录单日期是否大于入库录单日期
                    BillHandleResultException.ThrowError(ValidatorUtil.CheckOldBillDate("Bill_BuyIndex", detail.OldBillNumberID,
                         Entity.BillDate), $"采购换货单录单日期必须大于采购入库单录单日期，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// 检查库存是否足
        /// </summary>
        private void CheckStockQty(bool draft, bool isini, List<BuyGoodsExchange_SaveBillEntityDetail> details, int inOrOut)
        {
            // Keyed on Entity.Draft rather than the draft parameter; drafts skip the stock check.
            if (!Entity.Draft)
            {
                var kidQtyList = new List<StockAlarmEntity>();
                foreach (var item in details)
                {
                    // RowIndex keeps the zero-based __RowIndex here, unlike the 1-based numbers in
                    // the messages.
                    kidQtyList.Add(new StockAlarmEntity() { PID = item.PID, KID = item.KID, Qty = item.Qty, RowIndex = item.__RowIndex, FullName = item.FullName, UserCode = item.UserCode });
                }
                var stockAlarmList = ValidatorUtil.GetStockAlarmExList(Entity.ModifyAuditBill, Entity.BillNumberID, Entity.BillType, kidQtyList, inOrOut);
                // Outgoing alarms ask only when CheckIndex is -1 and are tagged -999; incoming
                // alarms ask when CheckIndex is -1 or -999 and are tagged -998. Since outgoing
                // rows are checked first, a pass with CheckIndex -999 skips the outgoing prompt
                // but still reaches the incoming one.
                if (stockAlarmList != null && stockAlarmList.Count > 0 && Entity.CheckIndex == -1 && inOrOut == 1)
                {
                    BillHandleResultException.ThrowConfirmWithDtSkip(true, string.Empty, MsgType.AskContinue, stockAlarmList.ToDataTable(), -999);
                }
                if ((stockAlarmList != null) && stockAlarmList.Count > 0 && (Entity.CheckIndex == -1 || Entity.CheckIndex == -999))
                {
                    if (inOrOut == 0)
                    {
                        BillHandleResultException.ThrowConfirmWithDtSkip(true, string.Empty, MsgType.AskContinue, stockAlarmList.ToDataTable(), -998);
                    }
                }
            }
        }

        /// <summary>
        /// 校验商品商品序列号
        /// </summary>
        /// <param name="details"></param>
        /// <param name="ifCheckSerialCount"></param>
        /// <param name="inorout"></param>
        private void CheckSeriaDetails(List<BuyGoodsExchange_SaveBillEntityDetail> details, bool ifCheckSerialCount, bool inorout)
        {
            var isMainUnit = false;
            foreach (var item in details)
            {
                //判断单据数量和序列号数量是否一致
                isMainUnit = item.MUID == item.UID ? true : false;
                // Forwards the bill state and the row's serial text, together with the two flags
                // from the caller and fixed false values.
                ValidatorUtil.CheckSeriaDetails(Entity.IsIni, Entity.Draft, Entity.BillType, item.PID, item.FullName, item.Serial, item.__RowIndex,
                    isMainUnit, item.Qty, ifCheckSerialCount, false, inorout, false);
            }
        }

        #endregion
    }
}
