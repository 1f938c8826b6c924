/*
 * Runs the business checks for a combination order bill before it is saved. ProcessValidation runs
 * header checks, then detail-row checks, then credit and VIP checks, and finally a pre-save hook.
 * Each check either returns quietly or throws through BillHandleResultException. An error aborts
 * the save, while a confirm carries a message type and a position. CheckSalePrice and CheckArLimit
 * compare the entity's CheckIndex against such positions, so rows or checks at or below it are
 * skipped on a later pass. ValidateVirtualStockAfterSave repeats the virtual-stock row collection
 * for use after the bill is written.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationOrderBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Config;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.BaseModules.Utils;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationOrderBill.Validation
{
    /***
    * 组合单据业务校验
    * ***/
    public class CombinationOrderBillDomainValidator : ICombinationOrderBillDomainValidator, IDomainValidator
    {
        /// <summary>
        /// Used for the direct SQL in lowSalePriceCheck and CheckArLimit; its Transaction is passed
        /// to each query so they run inside the current save's transaction.
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// The bill being validated: every check reads its header fields and Details, and
        /// CheckIndex records how far earlier confirmations reached.
        /// </summary>
        protected CombinationOrderBillEntity CombinationOrderBillEntity { get; set; }

        /// <summary>
        /// Shared helper that performs most of the individual checks; it is built in the
        /// constructor from the same DbContext.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        //订单固定格式列（组合为2）
        const int ORDER_FIXED_ROW_TYPE = 2;

        /// <summary>
        /// Both arguments are stored as given; no null checks are done here.
        /// </summary>
        public CombinationOrderBillDomainValidator(DbContext dbContext,
            CombinationOrderBillEntity combinationOrderBillEntity)
        {
            DbContext = dbContext;
            CombinationOrderBillEntity = combinationOrderBillEntity;

            // Built from the passed-in context, so the helper's lookups work against the same
            // database context as this class.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// Order matters: a throw in any step stops all later steps, so header problems are
        /// reported before row problems, and row problems before credit and VIP problems.
        /// </summary>
        public void ProcessValidation()
        {
            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();

            //-- 保存单据索引前校验
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 校验单据索引
        /// </summary>
        public void CheckBillIndex()
        {
            //-- 校验账套是否过期
            ValidatorUtil.CheckValidateAccount();

            //格式配置是否允许单据编号重复
            if (UserConfigSetting.BillCodeAllowRepeat == false)
            {
                //对于允许重复，若系统配置为“警告重复”且“不自动补单据编号“
                //则立即校验单据编号是否重复
                if (UserConfigSetting.AlertBillCodeRepeat == true)
                {
                    // Duplicate-code handling splits on IfBillCode: when it is false a plain
                    // duplicate check runs, otherwise the variant that asks for confirmation runs.
                    if (UserConfigSetting.IfBillCode == false)
                    {
                        ValidatorUtil.CheckBillCode(CombinationOrderBillEntity.Billtype,
                            CombinationOrderBillEntity.Billcode, CombinationOrderBillEntity.BillNumberId);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(CombinationOrderBillEntity.Billtype, CombinationOrderBillEntity.Billcode, CombinationOrderBillEntity.BillNumberId);
                    }
                }

                //对于允许重复，若配置项值为不显示提示框且自动补齐编号，则校验编号自动生成
                else if (UserConfigSetting.AlertBillCodeRepeat == false)
                {
                    // When no repeat alert is configured, the helper's automatic-numbering variant
                    // is used instead.
                    ValidatorUtil.CheckBillCodeWithAuto(CombinationOrderBillEntity.Billtype,
                           CombinationOrderBillEntity.Billcode, CombinationOrderBillEntity.BillNumberId);
                }
            }


            //并启用独立月结时，单据录入业务日期，不能小于帐套启用日期
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(CombinationOrderBillEntity.SID, false,
                CombinationOrderBillEntity.BillDate, false
                , CombinationOrderBillEntity.Billtype, 0);

            //表头折扣校验
            ValidatorUtil.CheckDiscount(CombinationOrderBillEntity.Billtype, CombinationOrderBillEntity.Discount);
        }

        /// <summary>
        /// Detail checks run in this order: virtual stock, zero price or amount, minimum discount,
        /// then minimum sale price.
        /// </summary>
        public void CheckBillDetails()
        {
            //如果系统配置要求虚拟库存验证 并且 当前单据类型为配置要求虚拟库存验证的类型
            if (UserConfigSetting.isVirtualStock)
            {
                // VirtualStockBillType is a comma-separated list, and each entry is compared as
                // exact text with the numeric bill type. For example, "311,313" matches a bill
                // whose type value is 313. Bills without detail rows, or flagged SkipVirtualStock,
                // are not checked.
                if (UserConfigSetting.VirtualStockBillType.Split(new char[] { ',' }).Contains(((int)CombinationOrderBillEntity.Billtype).ToString())
                     && CombinationOrderBillEntity.Details != null && CombinationOrderBillEntity.Details.Count > 0
                         && CombinationOrderBillEntity.SkipVirtualStock == false)
                {
                    List<VirtualStockEntity> virtualList = new List<VirtualStockEntity>();
                    foreach (var item in CombinationOrderBillEntity.Details)
                    {
                        // One entry is added per detail row, carrying stock location, product,
                        // batch dates, quantity, units, cost price and row ID.
                        ValidatorUtil.AppendVirtualToTable(virtualList, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID,
                                              item.GoodsNumber, item.CargoID, item.Qty, item.UID, item.MUID, item.GoodsCostPrice, item.ID);
                    }

                    // All rows are checked in a single call, scoped to this bill's number and
                    // type.
                    ValidatorUtil.CheckVirtualStock(CombinationOrderBillEntity.BillNumberId, (int)CombinationOrderBillEntity.Billtype, virtualList);
                }
            }

            //通用校验
            CheckCommonDetails();
            //折扣低于下限校验
            CheckBuyOrSaleMinDiscount();
            //销售价格最低控价
            CheckSalePrice();
        }

        /// <summary>
        /// The credit limit check runs before the VIP checks, so a credit error or confirm is shown
        /// first.
        /// </summary>
        public void CheckBillEnd()
        {
            //-- 检查往来单位信用额度
            CheckArLimit();
            //vip校验
            VipValidation();
        }

        /// <summary>
        /// Runs last in ProcessValidation; it contains no checks, so nothing is validated after
        /// CheckBillEnd.
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
        }

        public void PassProcessValidation()
        {
        }

        /// <summary>
        /// The store, shared-card and card-expiry checks all run before the stored-value check.
        /// </summary>
        public void VipValidation()
        {
            //vip应用门店
            ValidatorUtil.CheckVipApplyStype(CombinationOrderBillEntity.VipId, CombinationOrderBillEntity.SID);
            //vip卡项目是否为所有门店通用
            ValidatorUtil.VipCardIsSysBaseAccount(CombinationOrderBillEntity.MultAType, CombinationOrderBillEntity.CID);
            //vip卡号是否已经结束用卡时间
            ValidatorUtil.CheckVipCardNo(CombinationOrderBillEntity.VipId, CombinationOrderBillEntity.BillDate);

            // The stored-value check is given the bill's NTotalinMoney together with the account
            // type, account and store.
            ValidatorUtil.CheckVipCz(true, CombinationOrderBillEntity.NTotalinMoney, CombinationOrderBillEntity.MultAType
               , CombinationOrderBillEntity.AID, CombinationOrderBillEntity.SID);
        }

        /// <summary>
        /// 保存单据后，执行虚拟库存核对
        /// </summary>
        public void ValidateVirtualStockAfterSave()
        {
            //如果系统配置要求虚拟库存验证 并且 当前单据类型为配置要求虚拟库存验证的类型
            if (UserConfigSetting.isVirtualStock)
            {
                // Uses the same filter as CheckBillDetails, so the same rows that were checked
                // before the save are checked again after it.
                if (UserConfigSetting.VirtualStockBillType.Split(new char[] { ',' }).Contains(((int)CombinationOrderBillEntity.Billtype).ToString())
                     && CombinationOrderBillEntity.Details != null && CombinationOrderBillEntity.Details.Count > 0
                         && CombinationOrderBillEntity.SkipVirtualStock == false)
                {
                    List<VirtualStockEntity> virtualList = new List<VirtualStockEntity>();
                    foreach (var item in CombinationOrderBillEntity.Details)
                    {
                        ValidatorUtil.AppendVirtualToTable(virtualList, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID,
                                              item.GoodsNumber, item.CargoID, item.Qty, item.UID, item.MUID, item.GoodsCostPrice, item.ID);
                    }

                    // Differs from the pre-save path only in calling the after-save helper.
                    ValidatorUtil.CheckVirtualStockAfterSave(CombinationOrderBillEntity.BillNumberId, (int)CombinationOrderBillEntity.Billtype, virtualList);
                }
            }
        }
        #region 私有成员
        /// <summary>
        /// 校验表体-子类非统配要去对应的类型转换
        /// </summary>
        private void CheckCommonDetails()
        {
            // Each detail row is checked in turn. The first failing row throws, so the message
            // names only that row.
            foreach (var item in CombinationOrderBillEntity.Details)
            {
                //[MF-2370]：参照原GuiControl.JS对应校验
                if (LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO == false) //未启用[销售开单非赠品禁止单价为零]开关 才进行如下所有价格不能为零的校验
                {
                    //下单时检查：价格、折扣后金额、含税价、价税合计 不能同时为零
                    //配置2 下单只校验 单价 折扣金额 金额
                    if (item.NPrice == 0
                       || item.DiscountTotal == 0
                       || (BillTypesHelper.If3GridBill(CombinationOrderBillEntity.Billtype) && (item.DiscountPrice == 0 || item.TaxPrice == 0 || item.TaxTotal == 0)))
                    {
                        // __RowIndex is zero-based and shown plus one, so the first row is
                        // reported as [1].
                        BillHandleResultException.ThrowError(string.Format("单据第[{0}]行商品的单价或金额为零，请确认后重试！", item.__RowIndex + 1));
                    }
                }
                else //开启[销售开单非赠品禁止单价为零]开关 则非赠品喊提示 赠品不校验
                {
                    // With the switch on, gift rows skip the zero-price check entirely.
                    if (Convert.ToBoolean(item.IsGift) == false)
                    {
                        if (item.NPrice == 0
                        || item.DiscountTotal == 0
                        || (BillTypesHelper.If3GridBill(CombinationOrderBillEntity.Billtype) && (item.DiscountPrice == 0 || item.TaxPrice == 0 || item.TaxTotal == 0)))
                        {
                            //非赠品喊提示
                            if (LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO == false)
                            {
                                BillHandleResultException.ThrowError(string.Format("单据第[{0}]行商品的单价或金额为零，请确认后重试！", item.__RowIndex + 1));
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 折扣低于下限校验
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
            int rowType = ORDER_FIXED_ROW_TYPE;
            // Looks up the current employee's lower discount limit for row type 2. A result of 0
            // means no limit applies, and the whole check is skipped.
            decimal minDiscountByEmployee = ValidatorUtil.GetMinDiscountByEmployee
     (SessionManager.EID, rowType);
            if (minDiscountByEmployee == 0)
            {
                return;
            }

            DataTable table = ValidatorUtil.CreateMinDiscountTable();

            for (int i = 0; i < CombinationOrderBillEntity.Details.Count; i++)
            {
                var det = CombinationOrderBillEntity.Details[i];

                // Rows whose price came from member pricing, promotions, price tracking, advanced
                // pricing or recent-price tracking are exempt. The last two are matched by
                // substring.
                if (det.PriceSource == "会员折扣" || det.PriceSource == "会员价格"
      || det.PriceSource == "促销活动" || det.PriceSource == "简易促销"
         || det.PriceSource == "价格跟踪" || det.PriceSource.Contains("高级价格")
         || det.PriceSource.Contains("最近价跟踪"))
                {
                    //跳过
                }
                else if (det.Discount < minDiscountByEmployee)
                {
                    DataRow row = table.NewRow();
                    row["RowIndex"] = det.__RowIndex + 1;
                    row["PtypeCode"] = det.UserCode;
                    row["PtypeFullName"] = det.FullName;
                    // The limit and the discount are formatted with the product-discount digit
                    // setting before display.
                    row["MinDiscount"] = DigitConfigSetting.FormaDigit(minDiscountByEmployee, DigitType.PtypeDiscount);
                    row["Discount"] = DigitConfigSetting.FormaDigit(det.Discount, DigitType.PtypeDiscount);
                    table.Rows.Add(row);
                }
            }

            // All offending rows are collected first, so one confirm lists every row below the
            // limit rather than only the first.
            if (table.Rows.Count > 0)
            {
                BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.LessDisCountLimit, table);
            }
        }
        /// <summary>
        /// 销售价格最低控价
        /// </summary>
        private void CheckSalePrice()
        {
            string msg = string.Empty;
            decimal lowPrice = 0;
            for (int i = 0; i < CombinationOrderBillEntity.Details.Count; i++)
            {
                //已确认过的行，不再进行校验
                if (CombinationOrderBillEntity.CheckIndex >= i)
                {
                    continue;
                }

                var det = CombinationOrderBillEntity.Details[i];

                // One minimum-price query runs per unconfirmed row.
                lowPrice = lowSalePriceCheck(det.PID, CombinationOrderBillEntity.SID);
                msg = string.Empty;

                // LowControlPrice picks the price that is compared: 0 uses Price, 1 uses
                // DiscountPrice, and any other value uses TaxPrice.
                decimal price = UserConfigSetting.LowControlPrice == 0 ? det.Price : (UserConfigSetting.LowControlPrice == 1 ? det.DiscountPrice : det.TaxPrice);

                // Applies only to non-gift rows, and only when LowSalePriceCheck is one of 2, 3 or
                // 4.
                if (Convert.ToBoolean(det.IsGift) == false && ApplicationUtil.ListContains("2,3,4", UserConfigSetting.LowSalePriceCheck.ToString()) && price < lowPrice)
                {
                    msg += "◆ 售价（ " + price.ToString() + "  元）" +
                            "低于最低售价（ " + lowPrice + "  元）！" + "\n\n";
                    if (msg != string.Empty)
                    {
                        // Row position i goes with the confirm. Because of the CheckIndex test
                        // above, a later pass can resume after this row, so at most one row is
                        // reported per pass.
                        BillHandleResultException.ThrowConfirmWithSkip(true,
                         string.Format("单据第{0}行商品【{1}】：\n\n{2}",
                            det.__RowIndex + 1, det.FullName, UserConfigSetting.LowSalePriceCheck == 4 ? msg : msg),
                             MsgType.LowerLimit, i);
                    }
                }
            }
        }

        /// <summary>
        /// 销售价格最低控价
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="sid"></param>
        /// <returns></returns>
        private decimal lowSalePriceCheck(int pid, int sid)
        {
            // Returns 0 when the check is off or no price row exists. With 0, the comparison in
            // CheckSalePrice never fires for a non-negative price.
            decimal lowSalePrice = 0;
            if (ApplicationUtil.ListContains("2,3,4", UserConfigSetting.LowSalePriceCheck.ToString()))
            {
                //分门店定价 查询  存在该类型 则 只能查询 价格表 
                bool bStypePrice = false;
                // The store's pricetype flag decides whether prices come from the per-store price
                // table or from the general one.
                dynamic ret = DbContext.QueryFirstOrDefault("SELECT pricetype FROM bas_stype WHERE sid=@sid", new { sid = sid }, DbContext.Transaction);
                if (ret != null)
                {
                    bStypePrice = ret.pricetype;
                }

                // Only the base-unit price row is read.
                string query = "select TOP 1 lowsaleprice from bas_ptype_price where PID=@PID and IsBaseUnitID=1";
                if (bStypePrice)
                {
                    query = "select TOP 1 lowsaleprice from Bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                }

                // SID is always passed, and the general-table query simply ignores it.
                dynamic price = DbContext.QueryFirstOrDefault(query, new { PID = pid, SID = sid }, DbContext.Transaction);
                if (price == null)
                {
                    lowSalePrice = 0;
                }
                else
                {
                    lowSalePrice = price.lowsaleprice;
                }
            }

            return lowSalePrice;
        }

        /// <summary>
        /// 校验往来单位信用额度
        /// </summary>
        private void CheckArLimit()
        {
            // Under the confirm-allowed setting, a CheckIndex equal to Details.Count * 3 means
            // this credit confirm was already accepted, so the check is skipped. For example, 4
            // rows give 12, the same marker passed with the confirm below.
            if (LimitSetting.LIMIT_OVER_CREDIT_SALEORDERBILL_SAVE
                && CombinationOrderBillEntity.CheckIndex == CombinationOrderBillEntity.Details.Count * 3)
            {
                //跳过校验
            }
            else
            {
                decimal fArLimitValue = 0;
                decimal fArBalanceValue = 0;
                // Fills the customer's receivable balance and credit limit by ref for this BID and
                // store.
                ValidatorUtil.AchieveARValue(CombinationOrderBillEntity.BID, CombinationOrderBillEntity.SID,
                    ref fArBalanceValue, ref fArLimitValue);

                StringBuilder strSql = new StringBuilder();
                // Sums delivered quantity, delivered amount and order amount over other audited,
                // unfinished bills of type 313 for the same customer and store, excluding this
                // bill.
                strSql.Append(" SELECT SUM(ISNULL(ReachQty, 0)) AS reachqty, SUM(ISNULL(ReachTaxTotal, 0)) AS reachtaxtotal, SUM(ISNULL(taxtotal, 0)) AS taxtotal");
                strSql.Append(" FROM dbo.bill_Combin_OrderBillDetail O ");
                strSql.Append(" INNER JOIN dbo.bill_OrderIndex BI ");
                strSql.Append(" ON  O.billNumberID = Bi.BillNumberId ");
                strSql.Append(" WHERE BI.BillType = 313 AND bi.bid = @bid AND BI.Sid = @sid AND BI.IfAudit = 1");
                strSql.Append(" AND bi.DealBID <> 0 ");
                strSql.Append(" AND O.billNumberID <> @billnumberid ");
                strSql.Append(" AND Bi.isdone<>1 ");


                dynamic othSalerder = DbContext.QueryFirstOrDefault(strSql.ToString(),
                  new { bid = CombinationOrderBillEntity.BID, sid = CombinationOrderBillEntity.SID, billnumberid = CombinationOrderBillEntity.BillNumberId },
                  DbContext.Transaction);

                decimal decOtherOrderAmount = 0; //累计已发货金额
                decimal decOtherOrderTaxAmount = 0; //累计订单金额

                // SUM over no matching rows yields NULL, so a null reachqty means there are no
                // other orders and both totals stay 0.
                if (othSalerder != null && othSalerder.reachqty != null)
                {
                    decOtherOrderAmount = othSalerder.reachtaxtotal ?? 0m;

                    decOtherOrderTaxAmount = othSalerder.taxtotal ?? 0m;
                }

                // This bill's TotalinMoney is subtracted from the receivable balance.
                decimal decArBalanceDiffValue = fArBalanceValue - CombinationOrderBillEntity.TotalinMoney;
                // Undelivered amount is other orders' total minus their delivered total, plus this
                // bill's TotalMoney. For example, totals of 1000 and 400 with this bill at 300
                // give 900. With a balance of 500 and TotalinMoney of 100, the sum is 1300, which
                // exceeds a limit of 1200.
                decimal decArOrderDiffBalanceValue = decOtherOrderTaxAmount - decOtherOrderAmount + CombinationOrderBillEntity.TotalMoney;

                if (LimitSetting.LIMIT_OVER_CREDIT_SALEORDERBILL_SAVE)
                {
                    // A negative limit disables the check. When the limit is exceeded, the user
                    // may confirm past it, and Details.Count * 3 is passed as the skip marker.
                    BillHandleResultException.ThrowConfirmWithSkip(fArLimitValue >= 0 && decArBalanceDiffValue + decArOrderDiffBalanceValue > fArLimitValue,
                                string.Format("本张单据保存，那么对结算单位的〖累计未发货订单金额（{0} 元） + 应收金额（{1} 元）〗 将超过他的信用额度（{2}）！\n\n",
                                decArOrderDiffBalanceValue.ToTotalDiaplay(), decArBalanceDiffValue.ToTotalDiaplay(), fArLimitValue.ToTotalDiaplay()),
                                  MsgType.OverLimit, CombinationOrderBillEntity.Details.Count * 3);
                }
                else
                {
                    // Without the confirm-allowed setting, exceeding the limit is a hard error
                    // that cancels the save.
                    if (fArLimitValue >= 0 && decArBalanceDiffValue + decArOrderDiffBalanceValue > fArLimitValue)
                    {
                        BillHandleResultException.ThrowError(string.Format("本张单据保存，那么对结算单位的〖累计未发货订单金额（{0} 元） + 应收金额（{1} 元）〗 将超过他的信用额度（{2}）！\n\n"
                      + " 保存操作将被取消，退回到单据编辑页面",
                                decArOrderDiffBalanceValue.ToTotalDiaplay(), decArBalanceDiffValue.ToTotalDiaplay(), fArLimitValue.ToTotalDiaplay()));
                    }
                }
            }
        }
        #endregion
    }
}
