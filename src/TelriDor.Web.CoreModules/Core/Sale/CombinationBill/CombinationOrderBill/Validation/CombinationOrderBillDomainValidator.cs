/*
 * Checks a combination sale order before it is saved. It covers the header (bill code repeats,
 * date, discount), each row (virtual stock, zero prices, minimum discount, minimum sale price) and
 * the bill's end (customer credit limit, VIP card). ProcessValidation runs CheckBillIndex,
 * CheckBillDetails, CheckBillEnd and BeforeSaveIndexValidate in that order, and every check reads
 * the single CombinationOrderBillEntity given to the constructor. Most rules are delegated to a
 * CommonDomainValidator built on the same IDbContext. Problems are raised through
 * BillHandleResultException as errors or confirmations, and some confirmations carry a position
 * that the price and credit checks compare with the entity's CheckIndex.
 */
namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationOrderBill.Validation
{
    using TelriDor.DbConnection;
    using TelriDor.Web.Caches;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.Billings.Exceptions;
    using TelriDor.Web.CoreModules.Core.Common.Validation;
    using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationOrderBill.Domain;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.Languages;
    using TelriDor.Web.Models.Bill;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using TelriDor.Web.Config;
    using TelriDor.Repository;
    using Dapper;

    /// <summary>
    /// Class CombinationOrderBillDomainValidator.
    /// </summary>
    public class CombinationOrderBillDomainValidator : ICombinationOrderBillDomainValidator, IDomainValidator
    {

        #region 属性

        /// <summary>
        /// Database context used both for this class's own queries and to build ValidatorUtil.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// The bill under validation; every check reads its header fields and its Details rows.
        /// </summary>
        protected CombinationOrderBillEntity CombinationOrderBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { get; set; }

        #endregion

        #region 构造
        /// <summary>
        /// Both the entity and the context are fixed here, so one instance validates one bill.
        /// </summary>
        public CombinationOrderBillDomainValidator(IDbContext dbContext, CombinationOrderBillEntity combinationOrderBillEntity)
        {
            this.IDbContext = dbContext;
            this.CombinationOrderBillEntity = combinationOrderBillEntity;
            // The helper gets the same dbContext, so its checks and this class's direct queries
            // use one context.
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        #endregion

        #region 验证

        /// <summary>
        /// 根据传入的单据类型，调用相应的验证步骤
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        /// <param name="IsPreSaveCheck"></param>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //单据参数保存
            this.CheckBillIndex(IsCruxDataModify);
            //单据明细参数保存
            this.CheckBillDetails(IsCruxDataModify, false);
            //单据结尾参数保存
            this.CheckBillEnd(true, true);

            // 用于执行保存之前最后的 单据参数校验 如 预算超支
            BeforeSaveIndexValidate();
        }

        #region Index 验证属性
        /// <summary>
        /// 检查单据参数
        /// </summary>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            // Bill-code repeat handling only runs when BillCodeAllowRepeat is off. If
            // AlertBillCodeRepeat is on, IfBillCode chooses between CheckBillCode and
            // CheckBillCodeWithConfirm. If it is off, CheckBillCodeWithAuto runs instead.
            ValidatorUtil.CheckValidateAccount();
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                if (UserConfigSetting.AlertBillCodeRepeat)
                {
                    if (!UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(CombinationOrderBillEntity.Billtype, CombinationOrderBillEntity.Billcode, CombinationOrderBillEntity.BillNumberId);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(CombinationOrderBillEntity.Billtype, CombinationOrderBillEntity.Billcode, CombinationOrderBillEntity.BillNumberId);
                    }
                }
                else
                {
                    ValidatorUtil.CheckBillCodeWithAuto(CombinationOrderBillEntity.Billtype, CombinationOrderBillEntity.Billcode, CombinationOrderBillEntity.BillNumberId);
                }
            }
            // The bill date is checked against the store (SID) and bill type, and then the header
            // discount is checked for this bill type.
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(CombinationOrderBillEntity.SID, false, CombinationOrderBillEntity.BillDate, false, CombinationOrderBillEntity.Billtype, 0);
            ValidatorUtil.CheckDiscount(CombinationOrderBillEntity.Billtype, CombinationOrderBillEntity.Discount);
        }

        #endregion

        #region 单据明细部分

        /// <summary>
        /// 检查单据明细
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        /// <param name="IsPreSaveCheck"></param>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // 虚拟仓-金额预留
            if (UserConfigSetting.isVirtualStock && UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)CombinationOrderBillEntity.Billtype).ToString())
                && CombinationOrderBillEntity.Details != null && CombinationOrderBillEntity.Details.Count > 0 && !CombinationOrderBillEntity.SkipVirtualStock)
            {
                // The virtual-stock block runs only when all of these hold: the feature is on, the
                // bill type's number appears in the comma list, the bill has rows, and
                // SkipVirtualStock is false. For example, a list of "313,151" with bill type 313
                // matches, but " 313" would not, because Split does not trim spaces.
                List<VirtualStockEntity> entitys = new List<VirtualStockEntity>();
                foreach (var item in CombinationOrderBillEntity.Details)
                {
                    // Each row adds its stock, product, batch dates, item, goods number, cargo,
                    // quantity, units, cost price and row ID to the list. The whole list is then
                    // checked in one call.
                    ValidatorUtil.AppendVirtualToTable(entitys, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.CargoID, item.Qty, item.UID, item.MUID, item.GoodsCostPrice, item.ID);
                }
                ValidatorUtil.CheckVirtualStock(CombinationOrderBillEntity.BillNumberId, (int)CombinationOrderBillEntity.Billtype, entitys);
            }

            //检查单据明细
            CheckCommonDetails();
            // 检查折扣最小值
            CheckBuyOrSaleMinDiscount();
            // 检查商品保本价
            CheckSalePrice();
        }

        #endregion

        #region 单据最后的参数检查
        /// <summary>
        /// 检查单据结尾
        /// </summary>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //10.检查销售订单对客户信用额度的影响
            CheckArLimit();
            // 检查卡券使用情况，给出提示
            VipValidation();
        }//eof CheckBillEnd

        // 用于执行保存之前最后的 单据参数校验 如 预算超支
        public void BeforeSaveIndexValidate()
        {
        }

        #endregion

        #region 过点检查
        //过点检查
        public void PassProcessValidation()
        {
        }

        #endregion

        #region 会员验证
        //会员验证
        public void VipValidation()
        {
            // 1.检查VIP卡适应店铺。
            ValidatorUtil.CheckVipApplyStype(CombinationOrderBillEntity.VipId, CombinationOrderBillEntity.SID);
            // 2.检查VIP
            ValidatorUtil.VipCardIsSysBaseAccount(CombinationOrderBillEntity.MultAType, CombinationOrderBillEntity.CID);
            // 3.检查VIP卡号信息
            ValidatorUtil.CheckVipCardNo(CombinationOrderBillEntity.VipId, CombinationOrderBillEntity.BillDate);
            // 4.检查VIP卡储值信息
            ValidatorUtil.CheckVipCz(true, CombinationOrderBillEntity.NTotalinMoney, CombinationOrderBillEntity.MultAType, CombinationOrderBillEntity.AID, CombinationOrderBillEntity.SID);
        }
        #endregion

        /// <summary>
        /// 虚拟仓 - 对单据预占出库仓
        /// </summary>
        public void ValidateVirtualStockAfterSave()
        {
            // 虚拟仓-金额预留
            if (UserConfigSetting.isVirtualStock && UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)CombinationOrderBillEntity.Billtype).ToString())
                && CombinationOrderBillEntity.Details != null && CombinationOrderBillEntity.Details.Count > 0 && !CombinationOrderBillEntity.SkipVirtualStock)
            {
                // Uses the same gating and row collection as the pre-save check in
                // CheckBillDetails, but hands the list to CheckVirtualStockAfterSave.
                // ProcessValidation does not call this method.
                List<VirtualStockEntity> entitys = new List<VirtualStockEntity>();
                foreach (var item in CombinationOrderBillEntity.Details)
                {
                    ValidatorUtil.AppendVirtualToTable(entitys, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.CargoID, item.Qty, item.UID, item.MUID, item.GoodsCostPrice, item.ID);
                }
                ValidatorUtil.CheckVirtualStockAfterSave(CombinationOrderBillEntity.BillNumberId, (int)CombinationOrderBillEntity.Billtype, entitys);
            }
        }

        // 验证价格和金额是否为零
        private void CheckCommonDetails()
        {
            // Gift rows are exempt. Row numbers in messages are __RowIndex + 1, so index 0 is
            // reported as row 1.
            foreach (var item in CombinationOrderBillEntity.Details)
            {
                // The first test rejects any non-gift row with a zero price or amount unless
                // LIMIT_SALE_NOTGIFT_PRICEZERO is set. Three-grid bill types also require nonzero
                // discount price, tax price and tax total.
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && !Convert.ToBoolean(item.IsGift) && ((item.NPrice == 0 || item.DiscountTotal == 0)
                       || (BillTypesHelper.If3GridBill(CombinationOrderBillEntity.Billtype) && (item.DiscountPrice == 0 || item.TaxPrice == 0 || item.TaxTotal == 0))))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第[{0}]行商品的单价或金额为零，请确认后重试！", item.__RowIndex + 1));
                }

                // The same zero-price condition as above, with the LIMIT_SALE_NOTGIFT_PRICEZERO
                // test nested inside.
                if (!Convert.ToBoolean(item.IsGift)
                    && (item.NPrice == 0 || item.DiscountTotal == 0
                       || (BillTypesHelper.If3GridBill(CombinationOrderBillEntity.Billtype) && (item.DiscountPrice == 0 || item.TaxPrice == 0 || item.TaxTotal == 0))))
                {
                    if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第[{0}]行商品的单价或金额为零，请确认后重试！", item.__RowIndex + 1));
                    }
                }
            }
        }

        // 检查折扣最小值
        private void CheckBuyOrSaleMinDiscount()
        {
            // 2 is passed as the sales type when looking up the current session employee's minimum
            // discount.
            int TypeID = 2;//代表销售单
            decimal result = 0;
            result = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, TypeID);
            // A minimum of 0 means none is configured, so no row is compared.
            if (result == 0)
            {
                //没有配置折扣下限
                return;
            }
            else
            {
                // Offending rows are collected into a table rather than thrown one by one, so a
                // single confirmation lists them all.
                var dt = ValidatorUtil.CreateMinDiscountTable();
                for (int i = 0; i < CombinationOrderBillEntity.Details.Count; i++)
                {
                    CombinationOrderBillDetailEntity detail = CombinationOrderBillEntity.Details[i];
                    // Rows priced by member discount, member price, promotions, price tracking, or
                    // any source containing the advanced-price or latest-price-tracking texts skip
                    // the minimum-discount test.
                    if (detail.PriceSource == "会员折扣"
                        || detail.PriceSource == "会员价格"
                        || detail.PriceSource == "促销活动"
                        || detail.PriceSource == "简易促销"
                        || detail.PriceSource == "价格跟踪"
                        || detail.PriceSource.Contains("高级价格")
                        || detail.PriceSource.Contains("最近价跟踪"))//价格来源为"会员折扣"或"会员价格"或"促销活动"，忽略此验证
                    {
                        continue;
                    }

                    // For example, with a minimum of 0.8 and a row discount of 0.75, the row is
                    // added. A row at exactly 0.8 passes.
                    if (detail.Discount < result)
                    {
                        var row = dt.NewRow();
                        row["RowIndex"] = detail.__RowIndex + 1;
                        row["PtypeCode"] = detail.UserCode;
                        row["PtypeFullName"] = detail.FullName;
                        row["MinDiscount"] = result.FormaDigit(DigitType.Discount);
                        row["Discount"] = detail.Discount.FormaDigit(DigitType.Discount);
                        dt.Rows.Add(row);
                    }
                }

                if (dt.Rows.Count > 0)
                {
                    // Rows are raised as one confirmation of type WithMinDiscountConfirm, with the
                    // table attached.
                    BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.WithMinDiscountConfirm, dt);
                }
            }
        }

        // 验证保本价
        private void CheckSalePrice()
        {
            string str = "";
            decimal LowSalePrice;
            for (int i = 0; i < CombinationOrderBillEntity.Details.Count; i++)
            {
                CombinationOrderBillDetailEntity detail = CombinationOrderBillEntity.Details[i];

                // Only rows whose index is greater than CheckIndex are price-checked, and i is
                // passed with the confirmation below. With CheckIndex 1, rows 0 and 1 are not
                // looked up or compared.
                if (CombinationOrderBillEntity.CheckIndex < i)
                {
                    // Queries the database once for each checked row.
                    LowSalePrice = lowSalePriceCheck(detail.PID, CombinationOrderBillEntity.SID);//查询最低售价
                    str = string.Empty;
                    // LowControlPrice chooses which price is compared: 0 uses Price, 1 uses
                    // DiscountPrice, and any other value uses TaxPrice. For example, a TaxPrice of
                    // 9.5 against a lowest price of 10 fails.
                    var inputPrice = UserConfigSetting.LowControlPrice == 0 ? detail.Price : UserConfigSetting.LowControlPrice == 1 ? detail.DiscountPrice : detail.TaxPrice;
                    // Gift rows are exempt, and the comparison only applies when LowSalePriceCheck
                    // passes the same "2,3,4" test used in lowSalePriceCheck.
                    if (!Convert.ToBoolean(detail.IsGift) && "2,3,4".ListContains(UserConfigSetting.LowSalePriceCheck.ToString()) && inputPrice < LowSalePrice)
                    {
                        str += string.Format("◆ 售价（ {0}  元）低于最低售价（ {1}  元）！\n\n", inputPrice.ToString(), LowSalePrice);
                        if (str != string.Empty)
                        {
                            BillHandleResultException.ThrowConfirmWithSkip(true, string.Format("单据第{0}行商品【{1}】：\n\n{2}"
                                , (detail.__RowIndex + 1)
                                , detail.FullName
                                , UserConfigSetting.LowSalePriceCheck == 4 ? str : str), MsgType.WithError, i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 when the setting fails the "2,3,4" test or no price row is found, and 0 never
        /// makes the comparison in CheckSalePrice fail.
        /// </summary>
        private decimal lowSalePriceCheck(int pid, int sid)
        {
            decimal LowSalePrice = 0;
            if ("2,3,4".ListContains(UserConfigSetting.LowSalePriceCheck.ToString()))// 前台设置了采购成本价检查为售价、批发价或零售价
            {
                bool pricetype = false;
                // 查询门店是否启用了门店价格。
                var stype = IDbContext.QueryFirstOrDefault(@"SELECT pricetype FROM bas_stype WHERE sid=@sid", new { sid });
                // When the store row is missing, pricetype stays false and the general price table
                // is used.
                if (stype != null)
                {
                    pricetype = stype.pricetype;
                }
                // Both queries read the base-unit price row only (IsBaseUnitID=1), so the lowest
                // price is per base unit.
                string sql = "select TOP 1 lowsaleprice from bas_ptype_price where PID=@PID and IsBaseUnitID=1";
                if (pricetype)// 门店价格
                {
                    sql = "select TOP 1 lowsaleprice from Bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                }
                var modify = IDbContext.QueryFirstOrDefault(sql, new { PID = pid, SID = sid });
                LowSalePrice = modify == null ? 0 : modify.lowsaleprice;
            }

            return LowSalePrice;
        }

        /// <summary>
        /// 检查应收金额
        /// </summary>
        private void CheckArLimit()
        {
            // The do/while(false) is run once, so that break can leave the check early without a
            // return.
            do
            {
                // 如果在底部检查的时候则跳过本步骤，
                if (CombinationOrderBillEntity.CheckIndex == CombinationOrderBillEntity.Details.Count * 3)
                {
                    // 不需要验证
                    break;
                }
                // 总应收
                decimal quA = 0.00M;
                // 当前可用额度
                decimal amount = 0.00M;
                // 查询可用额度
                ValidatorUtil.AchieveARValue(
                    CombinationOrderBillEntity.BID
                    , CombinationOrderBillEntity.SID
                    , ref quA
                    , ref amount);
                //累计销售订单金额  
                StringBuilder sbReachQty = new StringBuilder();

                // Sums delivered and total tax amounts over the customer's other audited, not-done
                // type-313 order rows for the same store, excluding this bill.
                sbReachQty.Append(" SELECT SUM(ISNULL(ReachQty, 0)) AS reachqty, SUM(ISNULL(ReachTaxTotal, 0)) AS reachtaxtotal, SUM(ISNULL(taxtotal, 0)) AS taxtotal");
                sbReachQty.Append(" FROM dbo.bill_Combin_OrderBillDetail O ");
                sbReachQty.Append(" INNER JOIN dbo.bill_OrderIndex BI ");
                sbReachQty.Append(" ON  O.billNumberID = Bi.BillNumberId ");
                sbReachQty.Append(" WHERE BI.BillType = 313 AND bi.bid = @bid AND BI.Sid = @sid AND BI.IfAudit = 1");
                sbReachQty.Append(" AND bi.DealBID <> 0 ");
                sbReachQty.Append(" AND O.billNumberID <> @billnumberid ");
                sbReachQty.Append(" AND Bi.isdone<>1 ");

                var salesOrderMoney =
                    IDbContext.QueryFirstOrDefault(sbReachQty.ToString(),
                        new
                        {
                            bid = CombinationOrderBillEntity.BID,
                            sid = CombinationOrderBillEntity.SID,
                            billnumberid = CombinationOrderBillEntity.BillNumberId
                        });
                decimal reachTaxTotal = 0;
                decimal taxTotal = 0;
                // SQL SUM over no matching rows yields NULL, so a null reachqty means there are no
                // other open orders, and both totals stay 0.
                if (salesOrderMoney != null && salesOrderMoney.reachqty != null)
                {
                    reachTaxTotal = salesOrderMoney.reachtaxtotal ?? 0.00M;
                    taxTotal = salesOrderMoney.taxtotal ?? 0.00M;
                }

                // Receivable is the customer's total receivable (quA) minus this bill's
                // TotalinMoney. UntakenMoney is the undelivered value of other orders plus this
                // bill's TotalMoney.
                decimal Receivable = quA - CombinationOrderBillEntity.TotalinMoney;
                decimal UntakenMoney = taxTotal - reachTaxTotal + CombinationOrderBillEntity.TotalMoney;

                //controlCreditLimit控制信用额度
                if (LimitSetting.LIMIT_OVER_CREDIT_SALEORDERBILL_SAVE)
                {
                    // For example, quA 1000 and TotalinMoney 200 give Receivable 800, and taxTotal
                    // 500, reachTaxTotal 300 and TotalMoney 400 give UntakenMoney 600. Their sum
                    // of 1400 exceeds an amount of 1200. A negative amount never triggers the
                    // check. The position passed here is Details.Count * 3, which is the same
                    // value tested at the top of this method.
                    BillHandleResultException.ThrowConfirmWithSkip(
                        amount >= 0
                        && ((Receivable) + UntakenMoney) > amount,
                        string.Format("本张单据保存，那么对结算单位的〖累计未发货订单金额（{0} 元） + 应收金额（{1} 元）〗 将超过他的信用额度（{2}）！\n\n"
                        , UntakenMoney.ToTotalDiaplay()
                        , Receivable.ToTotalDiaplay()
                        , amount.ToTotalDiaplay()),
                        MsgType.WithBillConfirm, CombinationOrderBillEntity.Details.Count * 3);
                }
                else
                {
                    // Without LIMIT_OVER_CREDIT_SALEORDERBILL_SAVE the same condition raises a
                    // plain error instead of a confirmation.
                    if (amount >= 0
                        && ((Receivable) + UntakenMoney) > amount)
                    {
                        BillHandleResultException.ThrowError(
                            string.Format("本张单据保存，那么对结算单位的〖累计未发货订单金额（{0} 元） + 应收金额（{1} 元）〗 将超过他的信用额度（{2}）！\n\n 保存操作将被取消，退回到单据编辑页面"
                            , UntakenMoney.ToTotalDiaplay()
                            , Receivable.ToTotalDiaplay()
                            , amount.ToTotalDiaplay()));
                    }
                }
            }
            while (false);
        }

        #endregion
    }
}
