/*
 * Validates a sales goods-exchange bill before and after it is saved: a header stage, a detail
 * stage run over the inbound rows and then the outbound rows, and a whole-bill stage, all reading
 * the one bill entity supplied at construction. Most rules are delegated to a
 * CommonDomainValidator built on the same database context, so its queries and the direct queries
 * here share IDbContext.Transaction. Failures and confirmations are reported through
 * BillHandleResultException. The entity's CheckIndex carries a skip index from an earlier
 * confirmation, so a repeated validation resumes after the rows already confirmed.
 * PassProcessValidation and ValidateVirtualStockAfterSave are separate entry points for the save
 * step and the step after saving.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Sale.SaleGoodsExchangeBill.Domain;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.CoreModules.Core.Common.Enums;
using System.Data;
using TelriDor.Web.CoreModules.Core.Common.Entities;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleGoodsExchangeBill.Validation
{
    public class SaleGoodsExchangeBillDomainValidator : ISaleGoodsExchangeBillDomainValidator, IDomainValidator
    {
        #region Properties
        /// <summary>
        /// Database context used for the direct price and cost queries below; each query passes its
        /// Transaction.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// The bill under validation, with its header fields and two detail lists: DetailsIn for
        /// goods returned to stock and DetailsOut for goods issued in exchange.
        /// </summary>
        protected SaleGoodsExchangeBillEntity SaleGoodsExchangeBillEntity { get; set; }

        /// <summary>
        /// Shared rule helper; it is built on the same context as the direct queries here.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        #endregion

        #region Ctor
        /// <summary>
        /// Both arguments are kept as given and the helper is created from the same context, so the
        /// rules here and in the helper run against one connection and transaction.
        /// </summary>
        public SaleGoodsExchangeBillDomainValidator(IDbContext dbContext,
            SaleGoodsExchangeBillEntity saleGoodsExchangeBillEntity)
        {
            IDbContext = dbContext;
            SaleGoodsExchangeBillEntity = saleGoodsExchangeBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        #endregion

        #region Methods

        #region 表头数据校验
        /// <summary>
        /// Runs the header checks, then the detail checks, then the whole-bill checks, then the
        /// month-end date check; the first failure stops the chain, so later stages assume the
        /// earlier ones passed.
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify, false);
            CheckBillEnd(true, true);
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 表头业务数据校验
        /// </summary>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            // The account check comes first, so no bill field is examined while it fails.
            ValidatorUtil.CheckValidateAccount();
            //Check Bill_No  初始化单据时不检验单据编号重复
            if (!UserConfigSetting.BillCodeAllowRepeat && !(SaleGoodsExchangeBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
            {
                // && binds tighter than ||, so this reads (AlertBillCodeRepeat && Draft) ||
                // !Draft: a posted bill always has its code checked, a draft only when repeat
                // alerts are on. With IfBillCode set, the confirm variant is used in place of the
                // plain check.
                if (UserConfigSetting.AlertBillCodeRepeat && SaleGoodsExchangeBillEntity.Draft || !SaleGoodsExchangeBillEntity.Draft)
                {
                    if (!UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(SaleGoodsExchangeBillEntity.BillType, SaleGoodsExchangeBillEntity.BillCode, SaleGoodsExchangeBillEntity.BillNumberId);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(SaleGoodsExchangeBillEntity.BillType, SaleGoodsExchangeBillEntity.BillCode, SaleGoodsExchangeBillEntity.BillNumberId);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && SaleGoodsExchangeBillEntity.Draft)
                {
                    // A draft with repeat alerts off takes the automatic variant. Drafts whose
                    // code is created at save time (BillCodeCreateTime "2") never reach this
                    // point; PassProcessValidation checks them when the bill is saved.
                    ValidatorUtil.CheckBillCodeWithAuto(SaleGoodsExchangeBillEntity.BillType, SaleGoodsExchangeBillEntity.BillCode, SaleGoodsExchangeBillEntity.BillNumberId);
                }
            }

            //Check AcID在Bas_Acitems中是否存在
            ValidatorUtil.CheckAcItems(SaleGoodsExchangeBillEntity.ARAPACID, SaleGoodsExchangeBillEntity.SID);

            //Check CID在Bas_StockInfo存在
            ValidatorUtil.CheckCid(SaleGoodsExchangeBillEntity.ARAPACID, SaleGoodsExchangeBillEntity.SID, SaleGoodsExchangeBillEntity.CID);

            // Check Bill_Date  IniBill日期不与开账月份比较
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(SaleGoodsExchangeBillEntity.SID, SaleGoodsExchangeBillEntity.IsIni,
                SaleGoodsExchangeBillEntity.BillDate, SaleGoodsExchangeBillEntity.Draft, SaleGoodsExchangeBillEntity.BillType, 0);

            //Check IniBill期初开单限制
            ValidatorUtil.CheckIsiniBill(SaleGoodsExchangeBillEntity.IsIni, SaleGoodsExchangeBillEntity.SID,
                SaleGoodsExchangeBillEntity.BillNumberId, SaleGoodsExchangeBillEntity.BillType);

            //Check 单据折扣
            ValidatorUtil.CheckDiscount(SaleGoodsExchangeBillEntity.BillType, SaleGoodsExchangeBillEntity.Discount);
        }
        #endregion

        #region 表体业务数据校验
        /// <summary>
        /// In-rows and out-rows go through the same steps in a fixed order: the minimum-discount
        /// confirmation, the row amount checks, the serial checks and the stock checks. The
        /// outbound side adds the original-bill date check, the sale-price check and the virtual
        /// stock check.
        /// </summary>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Opening-balance bills (IsIni) skip the minimum-discount confirmation on both sides.
            if (!SaleGoodsExchangeBillEntity.IsIni) CheckBuyOrSaleMinDiscount(SaleGoodsExchangeBillEntity.DetailsIn);
            //Check Billin_Details
            CheckCommonDetails(SaleGoodsExchangeBillEntity.DetailsIn, 0);

            //Check Serial_Details
            CheckSeriaDetails(SaleGoodsExchangeBillEntity.DetailsIn, true, false, false);

            //Check StockQty_Details
            CheckStockQty(
                SaleGoodsExchangeBillEntity.Draft,
                SaleGoodsExchangeBillEntity.IsIni,
                SaleGoodsExchangeBillEntity.DetailsIn,
                0);

            // The outbound rows repeat the inbound steps with inOrOut 1, which also turns on the
            // price checks inside CheckStockQty.
            if (!SaleGoodsExchangeBillEntity.IsIni) CheckBuyOrSaleMinDiscount(SaleGoodsExchangeBillEntity.DetailsOut);
            //Check Billin_Details
            CheckCommonDetails(SaleGoodsExchangeBillEntity.DetailsOut, 1);

            //Check BillDate
            CheckBillDate();

            //Check Serial_Details
            CheckSeriaDetails(SaleGoodsExchangeBillEntity.DetailsOut, false, true, true);

            //校验销售价格为零和负数
            CheckSalePrice();

            //Check StockQty_Details
            CheckStockQty(
                SaleGoodsExchangeBillEntity.Draft,
                SaleGoodsExchangeBillEntity.IsIni,
                SaleGoodsExchangeBillEntity.DetailsOut,
                1);

            //虚拟实时核销库存校验
            if (UserConfigSetting.isVirtualStock &&
                UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)SaleGoodsExchangeBillEntity.BillType).ToString()) &&
                UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(SaleGoodsExchangeBillEntity.Draft)).ToString()) &&
                !SaleGoodsExchangeBillEntity.IsIni && SaleGoodsExchangeBillEntity.DetailsOut != null && SaleGoodsExchangeBillEntity.DetailsOut.Count > 0 && !SaleGoodsExchangeBillEntity.SkipVirtualStock)
            {
                // One entry is collected per outbound row before the single stock check runs, so
                // all rows are judged together and not one at a time.
                var virtualStockList = new List<VirtualStockEntity>();
                #region Append Virtual Data
                foreach (var details1 in SaleGoodsExchangeBillEntity.DetailsOut)
                {
                    // Each outbound row is appended with direction -1, which marks the quantity as
                    // leaving stock.
                    ValidatorUtil.AppendVirtualToTable(virtualStockList, details1.KID, details1.PID, details1.ProduceDate, details1.ValidDate, details1.ItemID, details1.GoodsNumber, details1.CargoID, details1.Qty, details1.UID, details1.MUID, details1.GoodsCostPrice,
                        -1);
                }
                #endregion
                // Checks the collected rows against virtual stock, passing the bill id and the
                // bill type as an integer.
                ValidatorUtil.CheckVirtualStock(SaleGoodsExchangeBillEntity.BillNumberId, (int)SaleGoodsExchangeBillEntity.BillType, virtualStockList);
            }
        }
        #endregion

        #region 单据整体数据校验
        /// <summary>
        /// Whole-bill checks on money totals. The two flags are not read here, so every call runs
        /// the same checks.
        /// </summary>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //Check PreferenceMoney
            ValidatorUtil.CheckPreferenceMoney(SaleGoodsExchangeBillEntity.PreferenceMoney, SaleGoodsExchangeBillEntity.NPreferenceMoney, SaleGoodsExchangeBillEntity.Maker);

            //校验是否有白条
            CheckOutOfPayMoney();

            //结算汇率校验
            ValidatorUtil.CheckRate(SaleGoodsExchangeBillEntity.Rate, SaleGoodsExchangeBillEntity.TotalMoney, SaleGoodsExchangeBillEntity.NTotalMoney, SaleGoodsExchangeBillEntity.TotalInMoney, SaleGoodsExchangeBillEntity.NTotalInMoney);
        }
        #endregion

        #region 其它检查方法

        #region 校验出入库单录单日期
        /// <summary>
        /// Only inbound rows linked to an earlier bill (OldBillNumberID &gt; 0) are checked: the
        /// exchange date must be later than the date on the referenced Bill_SaleIndex record, or
        /// the message shown is raised.
        /// </summary>
        private void CheckBillDate()
        {
            foreach (var it in SaleGoodsExchangeBillEntity.DetailsIn)
            {
                if (it.OldBillNumberID > 0)
                {
                    // The result of CheckOldBillDate is the failure condition passed to
                    // ThrowError.
                    BillHandleResultException.ThrowError(ValidatorUtil.CheckOldBillDate("Bill_SaleIndex", it.OldBillNumberID, SaleGoodsExchangeBillEntity.BillDate),
                        "销售换货单录单日期必须大于销售出库单录单日期，请确认后重试！");
                }
            }
        }

        #endregion

        #region 录单日期为上月月结日之前

        /// <summary>
        /// 录单日期为上月月结日之前
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            //录单日期为上月月结日之前
            ValidatorUtil.BeforeSaveIndexValidate(SaleGoodsExchangeBillEntity.BillDate, SaleGoodsExchangeBillEntity.BillType, SaleGoodsExchangeBillEntity.SID,
                SaleGoodsExchangeBillEntity.IsIni, -999);
        }
        #endregion

        #region 保存单据校验
        /// <summary>
        ///  保存单据校验
        /// </summary>
        public void PassProcessValidation()
        {
            //保存单据时的并发单据编号校验
            //BillCodeCreateTime配置为保存且是手动输入的时候才检查
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                // This is the save-time duplicate-code check for bills whose code is created at
                // save time (BillCodeCreateTime "2") with repeats disallowed. CheckBillIndex skips
                // that case for drafts.
                ValidatorUtil.CheckBillCodeWithConfirm(SaleGoodsExchangeBillEntity.BillType, SaleGoodsExchangeBillEntity.BillCode, SaleGoodsExchangeBillEntity.BillNumberId);
            }
            //低于成本价
            ValidateCostPrice();
        }
        #endregion

        #region 虚拟实时核销库存校验
        /// <summary>
        /// Uses the same conditions and the same out-row list (direction -1) as the virtual stock
        /// check in CheckBillDetails, but calls the after-save variant. A change to either
        /// condition should be made in both places.
        /// </summary>
        public void ValidateVirtualStockAfterSave()
        {
            if (UserConfigSetting.isVirtualStock &&
                UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)SaleGoodsExchangeBillEntity.BillType).ToString()) &&
                UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(SaleGoodsExchangeBillEntity.Draft)).ToString()) &&
                !SaleGoodsExchangeBillEntity.IsIni && SaleGoodsExchangeBillEntity.DetailsOut != null && SaleGoodsExchangeBillEntity.DetailsOut.Count > 0 && !SaleGoodsExchangeBillEntity.SkipVirtualStock)
            {
                var virtualStockList = new List<VirtualStockEntity>();
                #region Append Virtual Data
                foreach (var details1 in SaleGoodsExchangeBillEntity.DetailsOut)
                {
                    ValidatorUtil.AppendVirtualToTable(virtualStockList, details1.KID, details1.PID, details1.ProduceDate, details1.ValidDate, details1.ItemID, details1.GoodsNumber, details1.CargoID, details1.Qty, details1.UID, details1.MUID, details1.GoodsCostPrice,
                        -1);
                }
                #endregion
                ValidatorUtil.CheckVirtualStockAfterSave(SaleGoodsExchangeBillEntity.BillNumberId, (int)SaleGoodsExchangeBillEntity.BillType, virtualStockList);
            }
        }
        #endregion

        #region 是否有白条校验
        /// <summary>
        /// 是否有白条校验
        /// </summary>
        private void CheckOutOfPayMoney()
        {
            //系统是否允许信用报警结算款
            if (SaleGoodsExchangeBillEntity.IsIni || UserConfigSetting.PaymentSreceived == 1) return;

            // The sign of the bill total decides which direction counts as overpaying. For a
            // positive bill the received amount must be at least 0, and total minus received minus
            // preference must not be negative: for example 100 - 80 - 30 = -10 fails.
            if (SaleGoodsExchangeBillEntity.NTotalMoney >= 0)
            {
                // The condition passed here is NTotalInMoney < 0.
                BillHandleResultException.ThrowError(SaleGoodsExchangeBillEntity.NTotalInMoney < 0,
                    "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");
                if (SaleGoodsExchangeBillEntity.NTotalMoney - SaleGoodsExchangeBillEntity.NTotalInMoney - SaleGoodsExchangeBillEntity.NPreferenceMoney < 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                }
            }
            else
            {
                // For a negative bill the signs are mirrored: the received amount must not be
                // positive, and total minus received minus preference must not be positive. For
                // example -100 - (-80) - (-30) = 10 fails, while -100 - (-80) - (-20) = 0 passes.
                BillHandleResultException.ThrowError(SaleGoodsExchangeBillEntity.NTotalInMoney > 0,
                    "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");

                if (SaleGoodsExchangeBillEntity.NTotalMoney - SaleGoodsExchangeBillEntity.NTotalInMoney - SaleGoodsExchangeBillEntity.NPreferenceMoney > 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                }
            }
        }
        #endregion

        #region 低于最低折扣校验
        /// <summary>
        /// 低于最低折扣校验
        /// </summary>
        private void CheckBuyOrSaleMinDiscount(List<SaleGoodsExchangeBillDetailEntity> details)
        {
            //（采购8，销售2）
            int discountType = 2;
            // Discount type 2 selects the sales limit for the current employee. A limit of 0 means
            // no limit, so the method returns before reading any row.
            var MinDiscount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, discountType);
            if (MinDiscount == 0) { return; }
            // Every row below the limit goes into one table, so the user gets a single
            // confirmation that lists them all and not one per row.
            System.Data.DataTable dt = ValidatorUtil.CreateMinDiscountTable();
            for (int i = 0; i < details.Count; i++)
            {
                SaleGoodsExchangeBillDetailEntity it = details[i];
                if (it.Discount < MinDiscount)
                {
                    System.Data.DataRow dr = dt.NewRow();
                    // __RowIndex is zero-based, so one is added for the row number shown to the
                    // user.
                    dr["RowIndex"] = it.__RowIndex + 1;
                    dr["PtypeCode"] = it.UserCode;
                    dr["PtypeFullName"] = it.FullName;
                    // The limit and the row discount are both formatted with price precision for
                    // display only; the comparison above uses the raw values.
                    dr["MinDiscount"] = DigitConfigSetting.FormaDigit(MinDiscount, DigitType.Price);
                    dr["Discount"] = DigitConfigSetting.FormaDigit(it.Discount, DigitType.Price);
                    dt.Rows.Add(dr);
                }
            }
            if (dt.Rows.Count > 0)
            {
                // Raised only when at least one row fell below the limit, carrying the table for
                // the WithMinDiscountConfirm message type.
                BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.WithMinDiscountConfirm, dt);
            }
        }
        #endregion

        #region 项目校验
        /// <summary>
        /// inOrOut only changes the label in the messages: 1 names the outbound detail section and
        /// any other value names the inbound one. Gift rows are rejected outright unless the gift
        /// permission is on. The amount and price rules apply only to rows with MQty &gt; 0.
        /// </summary>
        private void CheckCommonDetails(List<SaleGoodsExchangeBillDetailEntity> details, int inOrOut)
        {
            string errItemsName = "单据" + (inOrOut == 1 ? "出库表体" : "入库表体");
            foreach (var it in details)
            {
                // IsGift is converted with Convert.ToBoolean before the permission test.
                if (Convert.ToBoolean(it.IsGift) && !LimitSetting.LIMIT_SALE_ALLOW_INPUTGIT)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第[{0}]行中存在赠品商品，请确认后重试！", it.__RowIndex + 1));
                }
                // 有数量的明细 去校验数量 金额 价格 折价
                if (it.MQty > 0)
                {
                    // For rows that are not gifts, when zero-price lines are not permitted, any
                    // zero among the six listed price and amount fields rejects the row.
                    if (!Convert.ToBoolean(it.IsGift))//不是赠品则
                    {
                        if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO)//且系统不允许0租价0金额
                        {
                            //当金额或价格为零则提示异常
                            if (it.NMPrice == 0 || it.NTotal == 0 || it.NDiscountTotal == 0 || it.NMDiscountPrice == 0 || it.NMTaxPrice == 0 || it.NTaxTotal == 0)
                                BillHandleResultException.ThrowError(string.Format("单据第[{0}]行商品的单价或金额为零，请确认后重试！", it.__RowIndex + 1));
                        }
                    }
                    // The condition passed here is Qty <= 0; it is applied to every row with a
                    // positive MQty, gift or not.
                    BillHandleResultException.ThrowError(it.Qty <= 0, string.Format("{1}第{0}行的商品，数量不能为 0 或负数，请确认后重试！", it.__RowIndex + 1, errItemsName));
                    if (it.Total < 0 || it.Discount < 0 || it.TaxTotal < 0)
                        BillHandleResultException.ThrowError(string.Format("{1}第{0}行的商品，存在金额为负数的情况，请确认后重试！", it.__RowIndex + 1, errItemsName));
                    if (it.Price < 0 || it.DiscountPrice < 0 || it.TaxPrice < 0)
                        BillHandleResultException.ThrowError(string.Format("{1}第{0}行的商品，存在价格为负数的情况，请确认后重试！", it.__RowIndex + 1, errItemsName));
                    // With a positive discount the three amounts must be all zero or all non-zero,
                    // and so must the three prices. For example Total 50, DiscountTotal 0 and
                    // TaxTotal 50 is rejected.
                    if (it.Discount > 0)
                    {
                        if ((it.Total == 0 || it.DiscountTotal == 0 || it.TaxTotal == 0) && !(it.Total == 0 && it.DiscountTotal == 0 && it.TaxTotal == 0))
                            BillHandleResultException.ThrowError(string.Format("{1}第{0}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", it.__RowIndex + 1, errItemsName));
                        if ((it.Price == 0 || it.DiscountPrice == 0 || it.TaxPrice == 0) && !(it.Price == 0 && it.DiscountPrice == 0 && it.TaxPrice == 0))
                            BillHandleResultException.ThrowError(string.Format("{1}第{0}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", it.__RowIndex + 1, errItemsName));
                    }
                    else
                    {
                        // With no positive discount, Total and Price are left out, because the
                        // discounted figures can be zero while the list price is not. For example
                        // Total 50, DiscountTotal 0 and TaxTotal 0 passes, but DiscountTotal 0
                        // with TaxTotal 45 does not.
                        if ((it.DiscountTotal == 0 || it.TaxTotal == 0) && !(it.DiscountTotal == 0 && it.TaxTotal == 0))
                            BillHandleResultException.ThrowError(string.Format("{1}第{0}行的明细数据中，折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", it.__RowIndex + 1, errItemsName));
                        if ((it.DiscountPrice == 0 || it.TaxPrice == 0) && !(it.DiscountPrice == 0 && it.TaxPrice == 0))
                            BillHandleResultException.ThrowError(string.Format("{1}第{0}行的明细数据中，折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", it.__RowIndex + 1, errItemsName));
                    }
                    // The shared amount rules run last, after the row-local checks above.
                    ValidatorUtil.CheckBuyAndSaleAmountValidator<SaleGoodsExchangeBillDetailEntity>(it, true);
                }
            }
        }
        #endregion

        #region 校对进价
        private void CheckBuyPrice()
        {
            decimal topBuyPrice = 0;
            for (int i = 0; i < SaleGoodsExchangeBillEntity.DetailsIn.Count; i++)
            {
                SaleGoodsExchangeBillDetailEntity it = SaleGoodsExchangeBillEntity.DetailsIn[i];
                //如果启用最高进价校对，则获取商品的最高进价或指定的经销商的商品最高进价

                if (UserConfigSetting.TopBuyPriceCheck != (int)CheckType.NoCheck)
                {
                    bool isStypePrice = false;
                    dynamic pricetype = IDbContext.QueryFirstOrDefault(@"SELECT pricetype FROM Bas_stype WHERE SID=@SID",
                        new { SID = SaleGoodsExchangeBillEntity.SID }, IDbContext.Transaction);
                    if (pricetype == null)
                    {
                        isStypePrice = false;
                    }
                    else
                    {
                        isStypePrice = Convert.ToBoolean(pricetype.pricetype);
                    }
                    //否则从商品信息表中获取商品最高价格
                    string sqlcmd = "select TOP 1 topbuyprice from bas_ptype_price where PID=@PID and IsBaseUnitID=1";
                    if (isStypePrice)
                    {
                        sqlcmd = "select TOP 1 topbuyprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                    }
                    pricetype = IDbContext.QueryFirstOrDefault(sqlcmd, new { PID = it.PID, SID = SaleGoodsExchangeBillEntity.SID }, IDbContext.Transaction);
                    if (pricetype == null)
                    {
                        topBuyPrice = 0;
                    }
                    else
                    {
                        topBuyPrice = pricetype.topbuyprice;
                    }
                }

                //进价转化为显示价格
                var strBuyPrice = string.Empty;
                if (!LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE)
                {
                    strBuyPrice = "****";
                }
                if (strBuyPrice != "****")
                {
                    strBuyPrice = topBuyPrice.ToPriceDisplay();
                }

                if (SaleGoodsExchangeBillEntity.CheckIndex == -1 || SaleGoodsExchangeBillEntity.CheckIndex < i - 999)
                {
                    string msgformat = "";
                    //第一期改动，换成根据下面获取的价格字段取值
                    decimal TotalPrice = UserConfigSetting.HighControlPrice == (int)MoneyEntryType.Inclusive ? it.Price : UserConfigSetting.HighControlPrice == (int)MoneyEntryType.Discount ? it.DiscountPrice : it.TaxPrice;
                    if (UserConfigSetting.TopBuyPriceCheck != (int)CheckType.NoCheck)
                    {
                        if (topBuyPrice != 0 && TotalPrice > topBuyPrice)
                        {
                            msgformat += string.Format("◆ {2}（ {0}  元）高于最高进价（ {1}  元）！\n\n", TotalPrice.ToPriceDisplay(), strBuyPrice, UserConfigSetting.LowControlPrice == 0 ? "采购单价" : UserConfigSetting.LowControlPrice == 1 ? "折后单价" : "含税单价");
                        }
                    }
                    // 不允许保存
                    BillHandleResultException.ThrowError(!string.IsNullOrEmpty(msgformat) && UserConfigSetting.TopBuyPriceCheck == (int)CheckType.NotAllowSave,
                        string.Format("单据第{0}行商品【{1}】：\n{2}\n 不允许保存", (it.__RowIndex + 1).ToString(), it.FullName, msgformat));
                    //提示直接过账
                    BillHandleResultException.ThrowConfirmWithSkip(!string.IsNullOrEmpty(msgformat) && (UserConfigSetting.TopBuyPriceCheck == (int)CheckType.Confirm || UserConfigSetting.TopBuyPriceCheck == (int)CheckType.SystemConfigure),
                        string.Format("单据第{0}行商品【{1}】：\n\n{2}", (it.__RowIndex + 1).ToString(), it.FullName, msgformat),
                        MsgType.TopBuyPriceCheckPSW, i - 999);
                    //提示是否保存
                    BillHandleResultException.ThrowConfirmWithSkip(!string.IsNullOrEmpty(msgformat) && UserConfigSetting.TopBuyPriceCheck == (int)CheckType.Handle,
                        string.Format("单据第{0}行商品【{1}】：\n\n{2}", (it.__RowIndex + 1).ToString(), it.FullName, msgformat),
                        MsgType.TopBuyPriceCheckPSW, i - 999);
                }
            }
        }
        #endregion

        #region 校对售价(========================校对单据商品 售价 是否低于最低售价)
        private void CheckSalePrice()
        {
            // Every outbound row gets two checks: a zero-price check and a below-cost check. Both
            // use the cost figure worked out in this loop.
            foreach (var it in SaleGoodsExchangeBillEntity.DetailsOut)
            {
                //校验：系统不允许0售价时，若单据商品数量不为0，且 单据不控制负库存时。则提示过账信息
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO)
                {
                    // The zero-price rule applies unless the row quantity is 0 and NoNeedQtySave
                    // is on. For example a row with Qty 0 and NoNeedQtySave off is still checked.
                    if (it.Qty != 0 || (!UserConfigSetting.NoNeedQtySave))
                    {
                        BillHandleResultException.ThrowError(!it.IsGift && it.NPrice == 0, "非赠品商品单价不能为0！");
                    }
                }

                //库存 - 成本价
                decimal tempcost = 0;
                // For rows with a costing method, the cost is the stock's average cost for this
                // product and warehouse, SUM(CostTotal)/SUM(Qty); for example 300 over 20 units
                // gives 15. A zero total quantity turns the division into NULL, and ISNULL then
                // gives 0. Rows with no costing method use the cost carried on the row.
                if (it.CostingMethod != (byte)CostingTypeEnum.NoCost)
                {
                    dynamic objcostprio = IDbContext.QueryFirstOrDefault(
                        "SELECT TOP 1 CostPrice = CAST(ISNULL(CAST(SUM(CostTotal) AS NUMERIC(28,8))/CASE WHEN SUM(QTY)=0 THEN NULL ELSE SUM(QTY) END,0) AS numeric(28,8)) " +
                        "FROM Main_GoodsStocks WHERE PID=@PID and KID=@KID",
                         new { PID = it.PID, KID = it.KID }, IDbContext.Transaction);
                    if (objcostprio == null)
                    {
                        tempcost = 0;
                    }
                    else
                    {
                        tempcost = (decimal)objcostprio.CostPrice;
                    }
                }
                else
                {
                    tempcost = it.GoodsCostPrice;
                }

                // The below-cost check runs only for posted bills that are not flagged CostSale
                // and only on rows that are not gifts; the last argument names the posting action
                // for the message.
                if (!SaleGoodsExchangeBillEntity.Draft && !SaleGoodsExchangeBillEntity.CostSale && !it.IsGift)
                {
                    ValidatorUtil.ValidLowerCostPrice(it.IsGift, it.GoodsCostPrice, it.DiscountPrice,
                        it.PID, it.KID, it.FullName, it.CostingMethod, tempcost, "过账");
                }
            }
        }
        #endregion
        #region 校验库存
        /// <summary>
        /// For the outbound rows (inOrOut 1) it checks each row's price against the configured
        /// minimum-price field and flags negative cost and stock shortfall. For posted bills it
        /// then raises stock-alarm confirmations for both sides. Rows already confirmed are skipped
        /// through CheckIndex and the skip index i + 999.
        /// </summary>
        private void CheckStockQty(bool draft, bool isini, List<SaleGoodsExchangeBillDetailEntity> details, int inOrOut)
        {
            //出库时校验 最低售价和单价
            if (inOrOut == 1)
            {
                #region Check Price

                //最低售价配置，默认为商城调价的最低售价
                var priceentity = IDbContext.QueryFirstOrDefault<PriceEntity>("select FiledName as DataField,SetName as Name,LimitValue from Bas_PriceNameSet where ID=@ID  ", new { ID = UserConfigSetting.ControlSalePrice }, IDbContext.Transaction);
                // If no price-name row matches ControlSalePrice, a default entry for the
                // LowSalePrice field is used.
                if (priceentity == null)
                {
                    priceentity = new PriceEntity()
                    {
                        DataField = "LowSalePrice",
                        Name = "最低售价",
                        Limit = LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE,
                        LimitValue = 4031
                    };
                }
                // Limit is always reassigned from LimitValue, so whatever Limit the default entry
                // set above is replaced here.
                priceentity.Limit = LimitSetting.GetValue(priceentity.LimitValue);
                // The field name is spliced into the SQL text as a bracketed identifier, with any
                // ']' doubled so it cannot end the bracket early. For example LowSalePrice becomes
                // [LowSalePrice].
                string priceField = "[" + (priceentity.DataField ?? string.Empty).Replace("]", "]]") + "]";

                decimal topCostPrice = 0, lowSalePrice = 0;
                var strCostPrice = string.Empty;
                var strRecSalePrice = string.Empty;
                // A missing permission masks the cost or the recommended price as "****" for the
                // whole loop. Once masked, the cost string is never recomputed.
                if (!LimitSetting.LIMIT_CHECKCOSTPRICE)
                {
                    strCostPrice = "****";
                }
                if (!LimitSetting.LIMIT_CHECKRECPRICE)
                {
                    strRecSalePrice = "****";
                }
                string errcheckstr = string.Empty;
                for (int i = 0; i < details.Count; i++)
                {
                    // -1 means no confirmation so far. Otherwise a row is checked only if its skip
                    // index i + 999 is above CheckIndex. For example, after row 2 was confirmed
                    // (skip index 1001), rows 0 to 2 are passed over and checking resumes at row
                    // 3.
                    if (SaleGoodsExchangeBillEntity.CheckIndex == -1 || SaleGoodsExchangeBillEntity.CheckIndex < i + 999)
                    {
                        SaleGoodsExchangeBillDetailEntity it = details[i];

                        // Same average-cost query as in CheckSalePrice. Here the figure is kept in
                        // topCostPrice for the negative-cost check and for display.
                        if (it.CostingMethod != (byte)CostingTypeEnum.NoCost)
                        {
                            dynamic objcostprio = IDbContext.QueryFirstOrDefault(
                            "SELECT TOP 1 CostPrice = CAST(ISNULL(CAST(SUM(CostTotal) AS NUMERIC(28,8))/CASE WHEN SUM(QTY)=0 THEN NULL ELSE SUM(QTY) END,0) AS numeric(28,8)) " +
                            "FROM Main_GoodsStocks WHERE PID=@PID and KID=@KID",
                            new { PID = it.PID, KID = it.KID }, IDbContext.Transaction);
                            if (objcostprio == null)
                            {
                                topCostPrice = 0;
                            }
                            else
                            {
                                topCostPrice = (decimal)objcostprio.CostPrice;
                            }
                        }
                        else
                        {
                            topCostPrice = it.GoodsCostPrice;
                        }

                        // The flag starts true and becomes false only when MUID is 0. When it is
                        // true, the unit-level price mprice is compared; otherwise the base-unit
                        // price is compared.
                        bool isStypePrice = true;
                        //如果启用最低售价校对，则获取商品的最低售价或指定的经销商的商品最低售价
                        if (UserConfigSetting.LowSalePriceCheck != (int)CheckType.NoCheck)
                        {
                            bool isStypePriceCode = false;
                            dynamic pricetype = IDbContext.QueryFirstOrDefault(@"SELECT pricetype FROM Bas_stype WHERE SID=@SID",
                                new { SID = SaleGoodsExchangeBillEntity.SID }, IDbContext.Transaction);
                            if (pricetype == null)
                            {
                                isStypePriceCode = false;
                            }
                            else
                            {
                                isStypePriceCode = Convert.ToBoolean(pricetype.pricetype);
                            }
                            //否则从商品信息表中获取商品最低售价
                            string sqlcmd = "select TOP 1 " + priceField + " as lowsaleprice from (SELECT *,recamgstypesaleprice as recsaleprice FROM bas_ptype_price) t where PID=@PID and IsBaseUnitID=1";
                            string sqlcmd2 = "select TOP 1 " + priceField + " as lowsaleprice from (SELECT *,recamgstypesaleprice as recsaleprice FROM bas_ptype_price) t where PID=@PID and UID=@UID";
                            if (isStypePriceCode)
                            {
                                sqlcmd = "select TOP 1 " + priceField + " as lowsaleprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                                sqlcmd2 = "select TOP 1 " + priceField + " as lowsaleprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and UID=@UID";
                            }
                            // The price for the row's unit MUID is read first. When MUID is 0,
                            // that result is replaced by the base-unit price.
                            pricetype = IDbContext.QueryFirstOrDefault(sqlcmd2,
                                new { PID = it.PID, SID = SaleGoodsExchangeBillEntity.SID, UID = it.MUID }, IDbContext.Transaction);
                            if (it.MUID == 0)
                            {
                                isStypePrice = false;
                                pricetype = IDbContext.QueryFirstOrDefault(sqlcmd,
                                new { PID = it.PID, SID = SaleGoodsExchangeBillEntity.SID }, IDbContext.Transaction);
                            }
                            if (pricetype == null)
                            {
                                lowSalePrice = 0;
                            }
                            else
                            {
                                // A NULL price column is read as 0. A 0 limit means the row cannot
                                // be below the minimum, because prices are compared with <.
                                lowSalePrice = pricetype.lowsaleprice ?? 0;
                            }
                        }

                        //最低销售价格转化为显示价格
                        var strLowSalePrice = string.Empty;

                        if (!LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE)
                        {
                            strLowSalePrice = "****";
                        }
                        else
                        {
                            strLowSalePrice = lowSalePrice.ToPriceDisplay();
                        }
                        // The displayed cost is the per-unit cost scaled by the unit rate. For
                        // example, a cost of 2.5 with MUnitRate 12 shows 30.
                        if (strCostPrice != "****")
                            strCostPrice = (topCostPrice * it.MUnitRate).ToPrice().ToPriceDisplay();

                        var caclSaleSalePrice = "";

                        // LowControlPrice picks which price is compared: the plain price, the
                        // discounted price, or the tax-inclusive price for any other value. The
                        // same choice is made for the unit-level prices on the next line.
                        decimal price = UserConfigSetting.LowControlPrice == (int)MoneyEntryType.Inclusive ? it.Price : UserConfigSetting.LowControlPrice == (int)MoneyEntryType.Discount ? it.DiscountPrice : it.TaxPrice;

                        decimal mprice = UserConfigSetting.LowControlPrice == (int)MoneyEntryType.Inclusive ? it.MPrice : UserConfigSetting.LowControlPrice == (int)MoneyEntryType.Discount ? it.MDiscountPrice : it.MTaxPrice;

                        //售价转化为显示价格
                        var strSalePrice = string.Empty;
                        if (!LimitSetting.LIMIT_CHECKSALEPRICE)
                        {
                            strSalePrice = "****";
                        }
                        else
                        {
                            strSalePrice = it.UID == it.MUID ? price.ToPriceDisplay() : mprice.ToPriceDisplay();
                        }
                        if (UserConfigSetting.LowSalePriceCheck != (int)CheckType.NoCheck)
                        {
                            // Rows with Qty 0 are exempt when NoNeedQtySave is on, and gift rows
                            // never add a below-minimum message.
                            if ((isStypePrice ? mprice : price) < lowSalePrice && (!(it.Qty == 0 && UserConfigSetting.NoNeedQtySave)))
                            {
                                if (!it.IsGift)
                                {
                                    caclSaleSalePrice += string.Format("◆ {2}（ {0}  元）低于" + priceentity.Name + "（ {1}  元）！\n\n",
                                        LimitSetting.LIMIT_CHECKSALEPRICE ? (isStypePrice ? mprice : price).ToString() : "****",
                                        strLowSalePrice, UserConfigSetting.LowControlPrice == 0 ? "销售单价" : UserConfigSetting.LowControlPrice == 1 ? "折后单价" : "含税单价");
                                }
                            }
                        }
                        // 不允许保存
                        BillHandleResultException.ThrowError(caclSaleSalePrice != string.Empty && UserConfigSetting.LowSalePriceCheck == (int)CheckType.NotAllowSave,
                            string.Format("单据第{0}行商品【{1}】：\n{2}\n 不允许保存", (it.__RowIndex + 1).ToString(), it.FullName, caclSaleSalePrice));

                        //是否为服务类商品
                        bool isServicePType = ValidatorUtil.IsServicePType(Convert.ToInt32(it.PID));
                        // Service products skip the negative-cost check.
                        if (!isServicePType)
                        {
                            if (topCostPrice < 0)
                            {
                                //草稿单允许最后一次进价 = -1
                                if (draft && (UserConfigSetting.Costing == (int)CostingTypeEnum.Last || it.CostingMethod == (int)CostingTypeEnum.Last)
                                && topCostPrice == -1)
                                { errcheckstr += string.Empty; }
                                else
                                {
                                    if (UserConfigSetting.SaleCostPriceUnderZeroAert || it.InOrOut == "0")
                                        errcheckstr += string.Format("◆ 成本价（ {0}  元）为负！  \n\n", strCostPrice.ToString());
                                }
                            }
                        }

                        bool IsBelowStock = false;
                        string strBelowStock = "";
                        // The stock shortfall text is fetched only when the alert is on and Qty >
                        // 0. It is added to the message only if the helper sets IsBelowStock.
                        strBelowStock = UserConfigSetting.AlertSalePriceUnderGoodsStocks && it.Qty > 0 ? ValidatorUtil.CheckUnderGoodsStocks(it.CostingMethod, SaleGoodsExchangeBillEntity.IsIni, it.PID, it.KID, it.Qty, ref IsBelowStock) : "";

                        //给出提示信息
                        var msgformat = caclSaleSalePrice + errcheckstr + (IsBelowStock ? strBelowStock : "");
                        //提示直接过账
                        BillHandleResultException.ThrowConfirmWithSkip(
                            caclSaleSalePrice != string.Empty && UserConfigSetting.LowSalePriceCheck == (int)CheckType.Handle,
                            string.Format("单据第{0}行商品【{1}】：\n\n{2}", (it.__RowIndex + 1).ToString(), it.FullName, msgformat),
                            MsgType.LowSalePriceCheckPSW, i + 999);

                        //提示是否保存
                        BillHandleResultException.ThrowConfirmWithSkip(!string.IsNullOrEmpty(msgformat),
                            string.Format("单据第{0}行商品【{1}】：\n\n{2}", (it.__RowIndex + 1).ToString(), it.FullName, msgformat),
                            MsgType.WithBillConfirm, i + 999);
                    }
                }

                #endregion

            }
            //过账状态下校验 低于最低库存 ，超过最高库存
            if (!SaleGoodsExchangeBillEntity.Draft)
            {
                // One alarm entry is built per row with its product, warehouse, quantity and
                // display fields, for either direction.
                List<StockAlarmEntity> AlarmDatasList = new List<StockAlarmEntity>();
                foreach (var item in details)
                {
                    AlarmDatasList.Add(new StockAlarmEntity
                    {
                        PID = item.PID,
                        KID = item.KID,
                        Qty = item.Qty,
                        RowIndex = item.__RowIndex,
                        FullName = item.FullName,
                        UserCode = item.UserCode
                    });
                }
                var belowList = ValidatorUtil.GetStockAlarmExList(SaleGoodsExchangeBillEntity.ModifyAuditBill, SaleGoodsExchangeBillEntity.BillNumberId, SaleGoodsExchangeBillEntity.BillType, AlarmDatasList, inOrOut);
                // Inbound alarms show only when nothing has been confirmed yet, and then pass skip
                // index -999. Outbound alarms also show after -999, and pass -998. After the
                // inbound alarm is confirmed the outbound one can still appear; after -998 neither
                // appears again.
                if (belowList != null && belowList.Count > 0 && SaleGoodsExchangeBillEntity.CheckIndex == -1 && inOrOut == 0)
                {
                    BillHandleResultException.ThrowConfirmWithDtSkip(true, string.Empty, MsgType.WithAlarmStock, belowList.ToDataTable<StockAlarmEntity>(), -999);
                }
                if (belowList != null && belowList.Count > 0 && (SaleGoodsExchangeBillEntity.CheckIndex == -1 || SaleGoodsExchangeBillEntity.CheckIndex == -999) && inOrOut == 1)
                {
                    BillHandleResultException.ThrowConfirmWithDtSkip(true, string.Empty, MsgType.WithAlarmStock, belowList.ToDataTable<StockAlarmEntity>(), -998);
                }
            }

        }

        /// <summary>
        /// Row shape for the Bas_PriceNameSet lookup. DataField is the price column to compare,
        /// Name is used in the message and LimitValue is the key handed to LimitSetting.GetValue.
        /// </summary>
        protected class PriceEntity
        {
            public string DataField { get; set; }
            public string Name { get; set; }
            public bool Limit { get; set; }
            public int LimitValue { get; set; }
        }
        #endregion
        #region 序列号检查
        /// <summary>
        /// 序列号检查
        /// </summary>
        /// <param name="ifCheckSerialCount">是否要检验序列号与数量</param>
        /// <param name="ifCheckKSQty">是否要检验明细带仓库</param>
        private void CheckSeriaDetails(List<SaleGoodsExchangeBillDetailEntity> details, bool ifCheckSerialCount, bool ifCheckKSQty, bool inorout)
        {
            // useBasUnitQty is true when the row's unit is its base unit (MUID equals UID), and it
            // is passed with Qty to the shared serial-number check.
            bool useBasUnitQty = false;
            foreach (var it in details)
            {
                useBasUnitQty = it.MUID == it.UID; //不存在多单位，则实际数量为辅助单位数量
                // Inbound rows are called with the serial-count check on. Outbound rows are called
                // with the warehouse-quantity check on and the outbound flag set.
                ValidatorUtil.CheckSeriaDetails(SaleGoodsExchangeBillEntity.IsIni, SaleGoodsExchangeBillEntity.Draft,
                    SaleGoodsExchangeBillEntity.BillType, it.PID, it.FullName, it.Serial, it.__RowIndex, useBasUnitQty, it.Qty, ifCheckSerialCount, ifCheckKSQty, inorout, false);
            }
        }
        #endregion

        #region 对入库明细的成本价进行校验
        /// <summary>
        /// 对入库明细的成本价进行校验
        /// </summary>
        private void ValidateCostPrice()
        {
            // SkipCostPrice turns off the whole cost-price check. Otherwise the rows to check are
            // collected according to the costing mode and passed in one call.
            if (SaleGoodsExchangeBillEntity.SkipCostPrice) return;
            // Under AccountCost, each row's own costing method decides: inbound rows without a
            // manually entered cost are collected only if their method is Brand or Model.
            if (UserConfigSetting.Costing == (int)CostingTypeEnum.AccountCost)
            {
                List<CostPriceEntity> inDataList = new List<CostPriceEntity>();
                #region 计算入库明细中的费用

                if (SaleGoodsExchangeBillEntity.DetailsIn != null && SaleGoodsExchangeBillEntity.DetailsIn.Count > 0)
                {
                    foreach (var it in SaleGoodsExchangeBillEntity.DetailsIn)
                    {
                        if (!it.IsInputCostPrice && (it.CostingMethod == (int)CostingTypeEnum.Brand || it.CostingMethod == (int)CostingTypeEnum.Model))
                        {
                            ValidatorUtil.AppendCostPriceToTable(inDataList, it.KID, it.PID, it.ProduceDate, it.ValidDate, it.ItemID, it.GoodsNumber, it.CargoID, 0);
                        }
                    }
                }
                #endregion
                // Called even when the list is empty, with the bill id, type, customer and date.
                ValidatorUtil.ValidateCostPrice(inDataList, SaleGoodsExchangeBillEntity.BillNumberId, SaleGoodsExchangeBillEntity.BillType, SaleGoodsExchangeBillEntity.SID, SaleGoodsExchangeBillEntity.BillDate);
            }
            else
            {
                List<CostPriceEntity> inDataList = new List<CostPriceEntity>();
                #region Append Virtual Data
                // In the other modes only the system-wide setting decides: under Brand or Model
                // costing every inbound row without a manual cost is collected, and under any
                // other mode the list stays empty.
                if ((UserConfigSetting.Costing == (int)CostingTypeEnum.Brand || UserConfigSetting.Costing == (int)CostingTypeEnum.Model) && SaleGoodsExchangeBillEntity.DetailsIn != null && SaleGoodsExchangeBillEntity.DetailsIn.Count > 0)
                {
                    #region 输入数据非空才有校验的必要
                    foreach (var it in SaleGoodsExchangeBillEntity.DetailsIn)
                    {
                        if (!it.IsInputCostPrice)
                        {
                            ValidatorUtil.AppendCostPriceToTable(inDataList, it.KID, it.PID, it.ProduceDate, it.ValidDate, it.ItemID, it.GoodsNumber, it.CargoID, 0);
                        }
                    }
                    #endregion
                }
                #endregion
                // Same call as above; the list may be empty here too.
                ValidatorUtil.ValidateCostPrice(inDataList, SaleGoodsExchangeBillEntity.BillNumberId, SaleGoodsExchangeBillEntity.BillType, SaleGoodsExchangeBillEntity.SID, SaleGoodsExchangeBillEntity.BillDate);
            }
        }
        #endregion

        #endregion
        #endregion
    }
}
