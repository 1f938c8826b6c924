/*
 * Runs the pre-save checks for a purchase order bill in BuyOrderBillEntity, using the DbContext
 * and its open transaction for every lookup. ProcessValidation is the entry point: it first makes
 * three calls on IDogsAppService, then runs header checks, then detail-row checks, then two hooks
 * with empty bodies. Each check stops the save by raising BillHandleResultException, either as an
 * error or as a confirmation that carries a message or a DataTable of rows. Most checks depend on
 * the entity's ImportType and IsImport values and on UserConfigSetting and LimitSetting switches.
 */
using System;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BaseModules.Utils;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Validation
{
    /// <summary>
    /// One instance validates one bill, because the entity is bound in the constructor and every
    /// check reads it directly.
    /// </summary>
    public class BuyOrderBillDomainValidator : IBuyOrderBillDomainValidator
    {

        #region 基本属性

        /// <summary>
        /// Queries here pass DbContext.Transaction, so lookups see the rows written earlier in the
        /// same save.
        /// </summary>
        protected DbContext DbContext { get; set; }
        protected BuyOrderBillEntity BuyOrderBillEntity { get; set; }
        /// <summary>
        /// Shared helper for the bill-code, date, discount and order-state checks, and for building
        /// the minimum-discount table.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// The helper is built on the same dbContext, so it works against the same connection as
        /// this class.
        /// </summary>
        public BuyOrderBillDomainValidator(DbContext dbContext, BuyOrderBillEntity buyOrderBillEntity)
        {
            DbContext = dbContext;
            BuyOrderBillEntity = buyOrderBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        #endregion

        #region 校验
        /// <summary>
        /// Resolved from the IoC container with an empty name on every access, so each use below
        /// asks the container again.
        /// </summary>
        private IDogsAppService dogApp
        {
            get
            {
                return IocInstance.Resolve<IDogsAppService>("");
            }
        }
        /// <summary>
        /// The order matters: the three service checks run before any bill data is read, and the
        /// header is checked before the detail rows.
        /// </summary>
        public void ProcessValidation()
        {
            #region 加密狗

                    
            // Each result is tested against the literal "SUCCESS"; any other Code passes info.Msg
            // to ThrowError and stops the chain.
            var info = this.dogApp.ValidateDogInfo(this.DbContext);
            BillHandleResultException.ThrowError(info.Code != "SUCCESS", info.Msg);

            info = this.dogApp.ValidateToken(this.DbContext);
            BillHandleResultException.ThrowError(info.Code != "SUCCESS", info.Msg);

            // The account check also receives the master database name from ConnectionUtils.
            info = this.dogApp.ValidateAccount(this.DbContext, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(info.Code != "SUCCESS", info.Msg);
            #endregion

            this.CheckBillIndex();
            this.CheckBillDetails();
            this.CheckBillEnd();
            this.BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 单据表头字段校验
        /// </summary>
        public void CheckBillIndex()
        {

            // The account check runs first and is not subject to the ImportType gates below.
            ValidatorUtil.CheckValidateAccount();
            //1.单据编码重复性检查选项
            if (!UserConfigSetting.BillCodeAllowRepeat && BuyOrderBillEntity.ImportType != -789 && BuyOrderBillEntity.ImportType != -685)
            {
                // The code-repeat check only runs when repeats are not allowed and ImportType is
                // neither -789 nor -685. AlertBillCodeRepeat then chooses the helper; its else-if
                // branch is simply the false case.
                if (UserConfigSetting.AlertBillCodeRepeat)
                {
                    if (!UserConfigSetting.IfBillCode)
                    {
                        // IfBillCode off gives the plain duplicate check, and on gives the variant
                        // that asks for confirmation.
                        ValidatorUtil.CheckBillCode(BuyOrderBillEntity.BillType, BuyOrderBillEntity.Billcode, BuyOrderBillEntity.BillNumberId);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(BuyOrderBillEntity.BillType, BuyOrderBillEntity.Billcode, BuyOrderBillEntity.BillNumberId);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat)
                {
                    // With alerts off, the helper's automatic variant handles a repeated code.
                    ValidatorUtil.CheckBillCodeWithAuto(BuyOrderBillEntity.BillType, BuyOrderBillEntity.Billcode, BuyOrderBillEntity.BillNumberId);
                }
            }
            //2.单据日期大于单据启用日期
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(BuyOrderBillEntity.SID, false, BuyOrderBillEntity.BillDate, false, BuyOrderBillEntity.BillType, 0);
                      

            // The discount-ceiling and order-state checks only run for ImportType -999 or -989.
            if (BuyOrderBillEntity.ImportType == -999 || BuyOrderBillEntity.ImportType == -989)
            {

                //3.折扣是否大于折扣上限
                ValidatorUtil.CheckDiscount(BuyOrderBillEntity.BillType, BuyOrderBillEntity.Discount);
                //5.检查订单修改业务的状态是否发生改变 
                ValidatorUtil.CheckOrderBillStateChange(BuyOrderBillEntity.BillNumberId,BuyOrderBillEntity.IsGoodsBillRefer, BuyOrderBillEntity.IsMoneyBillRefer);     
            
            }

        }

        /// <summary>
        /// Only IsImport == 1 counts as imported; any other value, including 0, does not.
        /// </summary>
        private bool IsBillImport()
        {
            return BuyOrderBillEntity.IsImport == 1;
        }

        /// <summary>
        /// 单据表体字段校验
        /// </summary>
        public void CheckBillDetails()
        {
            // Common row checks run for ImportType -999 or for imported bills. The supplier check
            // is skipped for imported bills, and the price checks run only for -999.
            if (BuyOrderBillEntity.ImportType == -999 || IsBillImport())
            {
                this.CheckCommonDetails();
            }
            if (!IsBillImport())
            {
                this.CheckBuybillProviderEqualPtypeProvider();
            }
            if (BuyOrderBillEntity.ImportType == -999)
            {
                this.CheckBuyOrSaleMinDiscount();
                this.CheckSalePrice();
            }
            //只要是单据引用，都要验证
            this.CheckReferBillState();
        }

        /// <summary>
        /// 其他检查
        /// </summary>
        public void CheckBillEnd()
        {

        }

        /// <summary>
        /// Both hooks have empty bodies, so ProcessValidation ends after the detail checks.
        /// </summary>
        public void BeforeSaveIndexValidate()
        {

        }

        /// <summary>
        /// 所有校验通过提示
        /// </summary>
        public void PassProcessValidation()
        {

        }

        /// <summary>
        /// 通用的明细检查
        /// </summary>
        private void CheckCommonDetails()
        {          
            // Row numbers in the messages are __RowIndex + 1, so the row at index 0 is reported as
            // row 1.
            foreach (BuyOrderBillDetailEntity entity in BuyOrderBillEntity.Details)
            {
                // A gift row is rejected unless the limit setting allows gifts to be entered.
                if (Convert.ToBoolean(entity.IsGift) && !LimitSetting.LIMIT_BUY_ALLOW_INPUTGIT)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第[{0}]行中存在赠品商品，请确认后重试！", entity.__RowIndex + 1));
                }
                if (!Convert.ToBoolean(entity.IsGift) && !LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO)
                {
                    // For a non-gift row, a zero in any one of the six N-prefixed price or amount
                    // fields is rejected unless zero prices are allowed.
                    if ((entity.NMPrice == 0) || (entity.NTotal == 0) || (entity.NDiscountTotal == 0) || (entity.NMDiscountPrice == 0) || (entity.NMTaxPrice == 0) || (entity.NTaxTotal == 0))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第[{0}]行商品的单价或金额为零，请确认后重试！", entity.__RowIndex + 1));
                    }
                }
                if (entity.TaxTotal != 0)
                {
                    // Example: DiscountTotal 200 and Tax 13 give 26; a TaxMoney of 26.6 differs by
                    // 0.6, which is over 0.5, so it is rejected. Rows with TaxTotal 0 skip this
                    // check.
                    if (Math.Abs(entity.TaxMoney - entity.DiscountTotal * entity.Tax / 100) > 0.5M)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，更改后的税额与折后金额*税率的值相差大于0.5，请确认后重试！", entity.__RowIndex + 1));
                    }
                }
            }
        }

        /// <summary>
        /// 判断单据表头供应商和商品设置供应商是否一致
        /// </summary>
        private void CheckBuybillProviderEqualPtypeProvider()
        {
            // Only runs when the setting is exactly the string "1".
            if (UserConfigSetting.BuybillProviderEqualPtypeProvider == "1")
            {
                foreach (var boItem in BuyOrderBillEntity.Details)
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@PID", boItem.PID);
                    parameters.Add("@DealBID", BuyOrderBillEntity.DealBID);

                    // The query finds the product only if it has a positive BID that differs from
                    // the header's DealBID. A product with BID 0 never matches, so it passes.
                    var sql = "SELECT PID FROM Bas_PType WHERE PID = @PID AND BID> 0 AND BID<> @DealBID";

                    var id = DbContext.QueryFirstOrDefault(sql, parameters, DbContext.Transaction);
                    // The first row that finds such a product stops the check with an error.
                    if (id != null)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据表头供货商和商品设置供货商不一致，不能过账，请确认后重试！"));
                    }
                }
            }
        }

        /// <summary>
        /// 检查折扣下限(采购)
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
            // A kind of 1 is passed to fetch the current employee's minimum purchase discount.
            var ptypeKind = 1;
            var eid = SessionManager.EID;
            decimal minDiscount =  ValidatorUtil.GetMinDiscountByEmployee(eid, ptypeKind);
            // A minimum of 0 means no lower limit, so the check is skipped.
            if (minDiscount == 0)
            {
                return;
            }

            var dt = ValidatorUtil.CreateMinDiscountTable();
            // Rows whose PriceSource is one of the listed sources are exempt. Any other row with a
            // Discount below the minimum is collected, e.g. 0.8 against 0.9.
            for (int i = 0; i < BuyOrderBillEntity.Details.Count; i++)
            {
                var entity = BuyOrderBillEntity.Details[i];
                //警告(会员折扣\会员价格\促销活动\简易促销\价格跟踪\高级价格\最近价跟踪\最近价跟踪（没有下账单据）)
                if (!(entity.PriceSource == "会员折扣" || entity.PriceSource == "会员价格" || entity.PriceSource == "促销活动"
                    || entity.PriceSource == "简易促销" || entity.PriceSource == "价格跟踪" || entity.PriceSource.Contains("高级价格")
                    || entity.PriceSource.Contains("最近价跟踪")) && entity.Discount < minDiscount)
                {
                    // Both discounts are formatted for display before they go into the table.
                    var dr = dt.NewRow();
                    dr["RowIndex"] = entity.__RowIndex + 1;
                    dr["PtypeCode"] = entity.UserCode;
                    dr["PtypeFullName"] = entity.FullName;
                    dr["MinDiscount"] = DigitConfigSetting.FormaDigit(minDiscount, DigitType.小数部分);
                    dr["Discount"] = DigitConfigSetting.FormaDigit(entity.Discount, DigitType.小数部分);
                    dt.Rows.Add(dr);
                }
            }
            // All offending rows are gathered first, so one re-ask confirmation lists them all
            // together.
            if (dt.Rows.Count > 0)
            {
                BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.再次询问, dt);
            }
        }
        
        /// <summary>
        /// 进价检查
        /// </summary>
        private void CheckSalePrice()
        {
            //进行比例检查
            string conclusionToken = string.Empty;
            // This value is refreshed for each row that is checked.
            var topBuyPrice = 0M;
            for (int i = 0; i < BuyOrderBillEntity.Details.Count; i++)
            {
                var entity = BuyOrderBillEntity.Details[i];

                //只检查最新输入的行数据
                if (BuyOrderBillEntity.CheckIndex < i)
                {
                    //获取价格
                    topBuyPrice = this.topBuyPriceCheck(entity.PID, BuyOrderBillEntity.SID);
                    // The message is cleared per row, so each row's message holds only its own
                    // price.
                    conclusionToken = string.Empty;

                    // HighControlPrice 0 compares Price, 1 compares DiscountPrice, and any other
                    // value compares TaxPrice.
                    var currenPrice = UserConfigSetting.HighControlPrice == 0 ? entity.Price : UserConfigSetting.HighControlPrice == 1 ? entity.DiscountPrice : entity.TaxPrice;
                    if (!Convert.ToBoolean(entity.IsGift))
                    {
                        //检查是否﹤最高进价
                        if (ApplicationUtil.ListContains("2,3,4", (UserConfigSetting.TopBuyPriceCheck).ToString()))
                        {
                            // A maximum of 0 means no maximum is set, so the row passes.
                            if ((topBuyPrice != 0) && (currenPrice > topBuyPrice))
                            {
                                conclusionToken += string.Format("◆ 进价（ {0}  元）高于最高进价（ {1}  元）！\n\n", currenPrice.ToString(), topBuyPrice);
                                if (!string.IsNullOrEmpty(conclusionToken))
                                {
                                    // Exactly one of these three calls has a true condition:
                                    // TopBuyPriceCheck 2 and 3 raise confirmations of different
                                    // MsgTypes carrying the detail index i, and 4 raises a plain
                                    // error.
                                    BillHandleResultException.ThrowConfirmWithSkip(UserConfigSetting.TopBuyPriceCheck == 2, string.Format("单据第{0}行商品【{1}】：\n\n{2}", entity.__RowIndex + 1, entity.FullName, conclusionToken), MsgType.商品违禁品提示, i);
                                    BillHandleResultException.ThrowConfirmWithSkip(UserConfigSetting.TopBuyPriceCheck == 3, string.Format("单据第{0}行商品【{1}】：\n\n{2}", entity.__RowIndex + 1, entity.FullName, conclusionToken), MsgType.最后权限确认, i);
                                    BillHandleResultException.ThrowError(UserConfigSetting.TopBuyPriceCheck == 4, string.Format("单据第{0}行商品【{1}】：\n\n{2}", entity.__RowIndex + 1, entity.FullName, conclusionToken));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 unless LowSalePriceCheck is 2, 3 or 4, and 0 also when no price row exists.
        /// </summary>
        private decimal topBuyPriceCheck(int pid, int sid)
        {
            var topBuyPrice = 0M;
            //检查进价是否高于最高进价&低于最低售价
            if (ApplicationUtil.ListContains("2,3,4", (UserConfigSetting.LowSalePriceCheck).ToString()))
            {

                var istype = false;

                // A store whose pricetype converts to true uses store-specific prices; a missing
                // store row keeps the product-wide table.
                var pricetype = DbContext.QueryFirstOrDefault("SELECT pricetype FROM bas_stype WHERE sid=@sid", new { sid }, DbContext.Transaction);

                if (pricetype != null)
                {
                    istype = Convert.ToBoolean(pricetype.pricetype);
                }

                // Both queries read only the base-unit price row, so the maximum is compared per
                // base unit.
                var sql = "select TOP 1 topbuyprice from bas_ptype_price where PID=@PID and IsBaseUnitID=1";

                if (istype)
                {
                    sql = "select TOP 1 topbuyprice from Bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                }

                var dt = DbContext.QueryFirstOrDefault(sql, new { PID = pid, SID = sid }, DbContext.Transaction);

                // A missing row yields 0, which CheckSalePrice then treats as having no maximum.
                topBuyPrice = dt == null ? 0 : dt.topbuyprice;
            }

            return topBuyPrice;
        }

        /// <summary>
        /// 检查单据明细的来源单据middleid是否有效
        /// </summary>
        private void CheckReferBillState()
        {

            // This check runs for every bill, whatever its ImportType or IsImport value.
            foreach (var entity in BuyOrderBillEntity.Details)
            {
                if (entity.FromBillID != 0)
                {
                    // A source order only counts if a row with that ID still exists with BillType
                    // 300; otherwise the referencing row fails.
                    var t = DbContext.QueryFirstOrDefault("SELECT TOP 1 1 FROM Bill_OrderBill WHERE ID=@orderid and BillType=300", new { orderid = entity.FromBillID }, DbContext.Transaction);
                    if (t == null)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品引用的订单记录已被删除或修改，请确认后重试！", entity.__RowIndex + 1));
                    }
                }
            }
        }
        #endregion
    }
}
