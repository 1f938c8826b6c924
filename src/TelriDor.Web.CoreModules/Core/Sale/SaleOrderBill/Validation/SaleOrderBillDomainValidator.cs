/*
 * Runs the pre-save checks for one sale order entity. The entity and database context are supplied
 * once in the constructor and shared by every check, and most individual rules are delegated to a
 * CommonDomainValidator built on the same context. ProcessValidation sets the order: registration,
 * token and account checks from the resolved dog service, then header, detail rows and footer.
 * Failures and user confirmations are raised through BillHandleResultException. The entity's
 * CheckIndex lets a resubmitted save skip prompts already answered: a row index for low-price
 * prompts, and Details.Count * 3 for the credit prompt. ValidateVirtualStockAfterSave rebuilds the
 * virtual stock table for a second check after saving.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JalviTec.ORM;
using TelriDor.Web.Logger;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Validation
{
    /// <summary>
    /// 销售订单领域层保存操作的输入内容验证器
    /// </summary>
    public class SaleOrderBillDomainValidator : ISaleOrderBillDomainValidator
    {
        /// <summary>
        /// Context used for every query here; it is cast to IORMContext to get its Transaction, so
        /// the reads take part in the transaction of the save that is running.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// 销售订单实体
        /// </summary>
        protected SaleOrder_SaveBillEntity saleOrderBillEntity { get; set; }

        /// <summary>
        /// 通用的领域层验证器
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContext">数据库操作上下文实例</param>
        /// <param name="saleOrderBillEntity">销售订单实体</param>
        public SaleOrderBillDomainValidator(IDbContext dbContext, SaleOrder_SaveBillEntity saleOrderBillEntity)
        {
            // The context and entity are kept for the validator's lifetime; every check reads this
            // one entity, so a new validator is needed for each bill.
            IDbContext = dbContext;
            this.saleOrderBillEntity = saleOrderBillEntity;
            // 通用验证器
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        /// <summary>
        /// Expression-bodied, so IocInstance.Resolve is called again, with an empty name, each time
        /// dogApp is read.
        /// </summary>
        private IDogsAppService dogApp => IocInstance.Resolve<IDogsAppService>("");
        /// <summary>
        /// IsCruxDataModify is forwarded to the header and detail checks. IsPreSaveCheck is not
        /// forwarded: details always receive false and the footer receives true for both flags.
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // The three service checks run in a fixed order, and each is followed at once by a
            // ThrowError on its result, so a later check runs only after the earlier one reported
            // the code "SUCCESS".
            var c = dogApp.ValidateDogInfo(IDbContext);
            BillHandleResultException.ThrowError(c.Code != "SUCCESS", c.Msg);
            c = dogApp.ValidateToken(IDbContext);
            BillHandleResultException.ThrowError(c.Code != "SUCCESS", c.Msg);
            // The account check also receives the master database name from ConnectionUtils.
            c = dogApp.ValidateAccount(IDbContext, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(c.Code != "SUCCESS", c.Msg);
            // 单据头部校验
            CheckBillIndex(IsCruxDataModify);
            // 单据明细项
            CheckBillDetails(IsCruxDataModify, false);
            // 尾部校验(详细内容参考方法实体)
            CheckBillEnd(true, true);
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 检查单据头部内容
        /// </summary>
        /// <param name="IsCruxDataModify">是否关键数据修改，对于单据修改保存一定包含此操作</param>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            // The account check runs before the bill code checks.
            ValidatorUtil.CheckValidateAccount();

            // Duplicate-code checks run only when duplicate codes are disallowed. With
            // AlertBillCodeRepeat on, IfBillCode picks CheckBillCode (false) or
            // CheckBillCodeWithConfirm (true); with AlertBillCodeRepeat off, CheckBillCodeWithAuto
            // is used. When duplicates are allowed, none of the three is called.
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                //自动生成
                if (UserConfigSetting.AlertBillCodeRepeat)
                {
                    //未启用自动编号
                    if (!UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(saleOrderBillEntity.BillType, saleOrderBillEntity.BillCode, saleOrderBillEntity.BillNumberId);
                    }
                    else
                    { // 启用编号规则
                        ValidatorUtil.CheckBillCodeWithConfirm(saleOrderBillEntity.BillType, saleOrderBillEntity.BillCode, saleOrderBillEntity.BillNumberId);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat)
                {
                    ValidatorUtil.CheckBillCodeWithAuto(saleOrderBillEntity.BillType, saleOrderBillEntity.BillCode, saleOrderBillEntity.BillNumberId);
                }
            }

            // 检查是否下级单据已经修改
            ValidatorUtil.CheckOrderBillStateChange(saleOrderBillEntity.BillNumberId, (int)saleOrderBillEntity.BillType, saleOrderBillEntity.IsGoodsBillRefer, saleOrderBillEntity.IsMoneyBillRefer, saleOrderBillEntity.IsBuyOrderRefer, saleOrderBillEntity.IsAllotBillRefer, saleOrderBillEntity.IsMRPRefer, saleOrderBillEntity.IsSelfMadeTaskRefer, saleOrderBillEntity.IsSubcontractTaskRefer, saleOrderBillEntity.IsBuyBillRefer, saleOrderBillEntity.IsRequest, 0, 0);

            // Bill date check keyed on the salesperson SID and the bill type; the two false
            // arguments and the trailing 0 are passed as fixed values.
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(saleOrderBillEntity.SID, false, saleOrderBillEntity.BillDate, false, saleOrderBillEntity.BillType, 0);

            // 对默认优惠进行校验
            ValidatorUtil.CheckDiscount(saleOrderBillEntity.BillType, saleOrderBillEntity.Discount);
        }

        /// <summary>
        /// Only an IsImport value of exactly 1 counts as an imported bill; any other value,
        /// including 0, is treated as entered by hand.
        /// </summary>
        private bool IsBillImport()
        {
            return saleOrderBillEntity.IsImport == 1;
        }



        /// <summary>
        /// 检查单据商品明细项（包含权限、卡券等校验）
        /// </summary>
        /// <param name="IsCruxDataModify">是否关键数据修改，对于单据修改保存一定包含此操作</param>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // The common row checks run for imported bills too.
            CheckCommonDetails();

            // Imported bills skip the minimum discount, minimum sale price and virtual stock
            // checks.
            if (!IsBillImport())
            {
                // 自定义价格校验，自动折扣 < 最低成交折扣
                CheckBuyOrSaleMinDiscount();

                // 销售价低于最低销售价提示
                CheckSalePrice();

                // 虚仓库存校验
                if (UserConfigSetting.isVirtualStock
                    && UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)saleOrderBillEntity.BillType).ToString())
                    && saleOrderBillEntity.Details != null && saleOrderBillEntity.Details.Count > 0
                    && !saleOrderBillEntity.SkipVirtualStock)
                {
                    // VirtualStockBillType is a comma-separated list matched against the bill
                    // type's integer text, so "1,2" matches a bill of type 2. One row per detail
                    // is appended, and the whole table is checked in a single call against this
                    // bill's BillNumberId.
                    List<VirtualStockEntity> virtualTable = new List<VirtualStockEntity>();
                    foreach (var item in saleOrderBillEntity.Details)
                    {
                        ValidatorUtil.AppendVirtualToTable(virtualTable, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.CargoID, item.Qty, item.UID, item.MUID, item.GoodsCostPrice, item.ID);
                    }
                    ValidatorUtil.CheckVirtualStock(saleOrderBillEntity.BillNumberId, (int)saleOrderBillEntity.BillType, virtualTable);
                }
            }
            //增加引用区间下单
            CheckReferBillState();

        }

        /// <summary>
        /// 校验尾部内容，其中包含客户欠款、信用额度、会员等校验
        /// </summary>
        /// <param name="IsCruxDataModify">是否关键数据修改，对于单据修改保存一定包含此操作</param>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Imported bills skip the credit limit and member checks, but the card and coupon
            // amount check after this block runs for every bill.
            if (!IsBillImport())
            {
                // 信用额度,客户欠款超出提示
                CheckArLimit();
                // 验证会员投入金额
                VipValidation();
            }

            //检查卡券使用额度情况
            ValidatorUtil.CheckPreferenceMoney(saleOrderBillEntity.PreferenceMoney, saleOrderBillEntity.NPreferenceMoney, saleOrderBillEntity.Maker);
        }

        /// <summary>
        /// 检查订单消息信息
        /// </summary>
        public void BeforeSaveIndexValidate()
        {

        }

        /// <summary>
        /// 通过当前校验器后执行的方法
        /// </summary>
        public void PassProcessValidation()
        {

        }

        /// <summary>
        /// 验证会员投入金额
        /// </summary>
        public void VipValidation()
        {
            //检验会员是否与当前业务员对应
            ValidatorUtil.CheckVipApplyStype(saleOrderBillEntity.VipId, saleOrderBillEntity.SID);

            //卡券是否属于结算单位
            ValidatorUtil.VipCardIsSysBaseAccount(saleOrderBillEntity.MultAType, saleOrderBillEntity.CID);

            //会员是否已登出
            ValidatorUtil.CheckVipCardNo(saleOrderBillEntity.VipId, saleOrderBillEntity.BillDate);

            //会员是否存资
            ValidatorUtil.CheckVipCz(true, saleOrderBillEntity.NTotalInMoney, saleOrderBillEntity.MultAType, saleOrderBillEntity.AID, saleOrderBillEntity.SID);
        }
        /// <summary>
        /// 保存后，        虚仓二次校验
        /// </summary>
        public void ValidateVirtualStockAfterSave()
        {
            // 虚仓库存校验
            if (UserConfigSetting.isVirtualStock
                && UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)saleOrderBillEntity.BillType).ToString())
                && saleOrderBillEntity.Details != null && saleOrderBillEntity.Details.Count > 0
                && !saleOrderBillEntity.SkipVirtualStock)
            {
                // Same conditions and table as the pre-save virtual stock check in
                // CheckBillDetails, but the table is handed to CheckVirtualStockAfterSave.
                List<VirtualStockEntity> virtualTable = new List<VirtualStockEntity>();
                foreach (var item in saleOrderBillEntity.Details)
                {
                    ValidatorUtil.AppendVirtualToTable(virtualTable, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.CargoID, item.Qty, item.UID, item.MUID, item.GoodsCostPrice, item.ID);
                }
                ValidatorUtil.CheckVirtualStockAfterSave(saleOrderBillEntity.BillNumberId, (int)saleOrderBillEntity.BillType, virtualTable);
            }
        }

        /// <summary>
        /// 检查销售订单商品信息
        /// </summary>
        private void CheckCommonDetails()
        {
            // Each row's position is reported as __RowIndex + 1, so messages use 1-based row
            // numbers. A gift row is rejected unless LIMIT_SALE_ALLOW_INPUTGIT allows it; rows
            // whose MQty is zero or less skip every later check.
            foreach (var detail in saleOrderBillEntity.Details)
            {
                if (Convert.ToBoolean(detail.IsGift) && !LimitSetting.LIMIT_SALE_ALLOW_INPUTGIT)
                {
                    BillHandleResultException.ThrowError($"单据第[{detail.__RowIndex + 1}]行中存在赠品商品，请确认后重试！");
                }

                // 数量大于 0
                if (detail.MQty > 0)
                {
                    // 商品成交价格见检查
                    if (!Convert.ToBoolean(detail.IsGift))
                    {
                        // For a non-gift row, unless LIMIT_SALE_NOTGIFT_PRICEZERO is set, a zero
                        // in any one of the six price or amount fields fails the row. For example,
                        // a row with NMPrice 10 but NTaxTotal 0 is still rejected.
                        if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && (detail.NMPrice == 0 || detail.NTotal == 0
                        || detail.NDiscountTotal == 0 || detail.NMDiscountPrice == 0 || detail.NMTaxPrice == 0 || detail.NTaxTotal == 0))
                        {
                            BillHandleResultException.ThrowError($"单据第[{detail.__RowIndex + 1}]行商品的单价或金额为零，请确认后重试！");
                        }
                    }

                    // The guard above tests MQty but this test uses Qty, so a row with MQty 5 and
                    // Qty 0 passes the guard and then fails here.
                    BillHandleResultException.ThrowError(detail.Qty <= 0, $"单据第{detail.__RowIndex + 1}行的商品，数量不能为 0 或负数，请确认后重试！");

                    // 同折同价，校验冲红情况下，按价格不反算折扣做相关校验（设置为冲红）
                    ValidatorUtil.CheckBuyAndSaleAmountValidator<SaleOrderBillDetailEntity>(detail, true);
                }
            }
        }

        /// <summary>
        /// 检查商品折扣是否低于折扣下限
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
            // 业务类型
            int billType = 2;
            // Business type 2 is passed to look up the current employee's minimum discount. A
            // result of 0 means no lower limit, and the method returns without checking any row.
            decimal minDiscount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, billType);
            if (minDiscount == 0)
            {
                return;
            }
            // Rows priced from member, promotion or price-tracking sources are exempt. Every other
            // row below the limit is collected, so one confirmation lists them all. For example, a
            // limit of 0.8 and rows with discounts 0.7 and 0.9 add only the first.
            var sqlTable = ValidatorUtil.CreateMinDiscountTable();
            if (saleOrderBillEntity.Details != null && saleOrderBillEntity.Details.Count > 0)
            {
                for (int index = 0; index < saleOrderBillEntity.Details.Count; index++)
                {
                    var detail = saleOrderBillEntity.Details[index];
                    //会员价格、促销等来源的价格不做折扣下限校验
                    if (!(detail.PriceSource == "会员折扣" || detail.PriceSource == "会员价格" || detail.PriceSource == "促销活动" || detail.PriceSource == "简易促销" || detail.PriceSource == "价格跟踪" || detail.PriceSource.Contains("高级价格") || detail.PriceSource.Contains("最近价跟踪")))
                    {
                        if (detail.Discount < minDiscount)
                        {
                            var dr = sqlTable.NewRow();
                            dr["RowIndex"] = detail.__RowIndex + 1;
                            dr["PtypeCode"] = detail.UserCode;
                            dr["PtypeFullName"] = detail.FullName;
                            // Both discounts are formatted with the discount digit setting, so the
                            // table holds display text rather than raw decimals.
                            dr["MinDiscount"] = DigitConfigSetting.FormaDigit(minDiscount, DigitType.Discount);
                            dr["Discount"] = DigitConfigSetting.FormaDigit(detail.Discount, DigitType.Discount);
                            sqlTable.Rows.Add(dr);
                        }
                    }
                }

                if (sqlTable.Rows.Count > 0)
                {
                    // Raised only after every row has been examined, and only if at least one row
                    // was collected.
                    BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.WithMinDiscountConfirm, sqlTable);
                }
            }
        }

        /// <summary>
        /// 售价低于控制售价校验
        /// </summary>
        private void CheckSalePrice()
        {
            // Rows whose index is at or below the entity's CheckIndex are skipped. For example,
            // CheckIndex 2 skips rows 0 to 2 and checks from row 3 on. The index of the offending
            // row is passed with each confirmation below.
            string TempPtypeName = string.Empty;
            decimal lowSalePrice = 0;//最低售价
            for (int index = 0; index < saleOrderBillEntity.Details.Count; index++)
            {
                var detail = saleOrderBillEntity.Details[index];
                // 如果非强制保存的时候，对售价低于最低控制售价进行校验（目前只有销售类单据）
                if (!(saleOrderBillEntity.CheckIndex >= index))
                {
                    //获取当前商品的对应的最低售价
                    lowSalePrice = lowSalePriceCheck(detail.PID, saleOrderBillEntity.SID);
                    // The message text is reset for each row. LowControlPrice chooses the price
                    // compared: 0 uses Price, 1 uses DiscountPrice, and any other value uses
                    // TaxPrice.
                    TempPtypeName = string.Empty;

                    // 实销价
                    var ShowRawPrice = UserConfigSetting.LowControlPrice == 0 ? detail.Price : UserConfigSetting.LowControlPrice == 1 ? detail.DiscountPrice : detail.TaxPrice;
                    // 实销价的显示数据
                    var ShowPrice = string.Empty;
                    // The masks change only the message text; the comparison below still uses the
                    // raw price and the raw minimum.
                    if (!LimitSetting.LIMIT_CHECKSALEPRICE)
                    {
                        ShowPrice = "****"; // 隐藏遮罩
                    }
                    else
                    {
                        ShowPrice = ShowRawPrice.ToPriceDisplay(); // 显示真实数据
                    }

                    // 最低售价
                    var ShowByLowPrice = string.Empty;
                    if (!LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE)
                    {
                        ShowByLowPrice = "****"; // 隐藏遮罩
                    }
                    else
                    {
                        ShowByLowPrice = lowSalePrice.ToPriceDisplay(); // 显示真实数据
                    }
                    // A row fails only if it is not a gift, LowSalePriceCheck is 2, 3 or 4, and
                    // the chosen price is below the minimum. A minimum of 0, meaning none was
                    // found, trips the check only for negative prices.
                    if (!Convert.ToBoolean(detail.IsGift) && "2,3,4".ListContains(UserConfigSetting.LowSalePriceCheck.ToString()) && ShowRawPrice < lowSalePrice)
                    {
                        TempPtypeName += string.Format($"◆ 售价（ {ShowPrice}  元）低于最低售价（ {ShowByLowPrice}  元）！\n\n");
                        if (!string.IsNullOrEmpty(TempPtypeName))
                        {
                            // Only the call matching the current mode fires: 2 raises a bill
                            // confirmation, 3 raises a password confirmation, and 4 is a hard
                            // error. The first failing row stops the loop.
                            BillHandleResultException.ThrowConfirmWithSkip(UserConfigSetting.LowSalePriceCheck == 2, $"单据第{detail.__RowIndex + 1}行商品【{detail.FullName}】：\n\n{TempPtypeName}", MsgType.WithBillConfirm, index);
                            BillHandleResultException.ThrowConfirmWithSkip(UserConfigSetting.LowSalePriceCheck == 3, $"单据第{detail.__RowIndex + 1}行商品【{detail.FullName}】：\n\n{TempPtypeName}", MsgType.LowSalePriceCheckPSW, index);
                            BillHandleResultException.ThrowError(UserConfigSetting.LowSalePriceCheck == 4, $"单据第{detail.__RowIndex + 1}行商品【{detail.FullName}】：\n\n{TempPtypeName}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取商品对应的最低售价
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="sid"></param>
        /// <returns></returns>
        private decimal lowSalePriceCheck(int pid, int sid)
        {
            // The result stays 0 when the low-price mode is not 2, 3 or 4, so no database query is
            // made.
            decimal lowSalePrice = 0;
            // 最低价校验模式启用时才验证
            if ("2,3,4".ListContains(UserConfigSetting.LowSalePriceCheck.ToString()))
            {
                // 判断业务员是否配置了独立价格，默认沿用基础商品对应的计划价格
                var ptype_usestypeprice = false;
                // A nonzero pricetype on the salesperson record switches the lookup to that
                // salesperson's own price table. If the salesperson row is missing, the shared
                // product price table is used.
                var Sql0 = "SELECT pricetype FROM bas_stype WHERE sid=@sid";
                var pricetype = IDbContext.QueryFirstOrDefault(Sql0, new { sid = sid }, ((IORMContext)IDbContext).Transaction);
                if (pricetype != null)
                {
                    ptype_usestypeprice = Convert.ToBoolean(pricetype.pricetype);
                }

                // Both queries read only the base-unit price row, IsBaseUnitID = 1, and take its
                // first match.
                string Sql = "select TOP 1 lowsaleprice from bas_ptype_price where PID=@PID and IsBaseUnitID=1";
                if (ptype_usestypeprice)
                {
                    Sql = "select TOP 1 lowsaleprice from Bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                }
                var ptype = IDbContext.QueryFirstOrDefault(Sql, new { pid = pid, sid = sid }, ((IORMContext)IDbContext).Transaction);
                if (ptype == null)
                {
                    lowSalePrice = 0;
                }
                else
                {
                    // A missing row or a NULL lowsaleprice both give 0.
                    lowSalePrice = (decimal)(ptype.lowsaleprice ?? 0);
                }
            }

            return lowSalePrice;
        }

        /// <summary>
        /// Ar额度校验限制
        /// </summary>
        private void CheckArLimit()
        {
            // The credit check runs only when SaleOrderArLimit is enabled.
            if(!UserConfigSetting.SaleOrderArLimit)
            {
                return;
            }
            // Details.Count * 3 is the skip value passed with the credit confirmation below. If
            // the resubmitted CheckIndex equals it (for example 12 for four rows), the check is
            // skipped.
            if (!(saleOrderBillEntity.CheckIndex == saleOrderBillEntity.Details.Count * 3))
            {
                // 获取应收余额和信用额度
                decimal arTotal = 0;
                decimal creditLimit = 0;
                // Receivable balance and credit limit for the settlement unit and salesperson are
                // filled through the ref arguments.
                ValidatorUtil.AchieveARValue(saleOrderBillEntity.BID, saleOrderBillEntity.SID, ref arTotal, ref creditLimit);

                #region 未发货金额及未转销售订单金额
                StringBuilder Sql = new StringBuilder();
                // Sums tax totals and reached tax totals over other orders of bill type 300 that
                // have the same bid and sid, IfAudit = 0, a nonzero DealBID and isdone not equal
                // to 1. The current bill is excluded, so its amount is added separately below.
                Sql.Append(" SELECT SUM(ISNULL(ReachQty, 0)) AS reachqty, SUM(ISNULL(ReachTaxTotal, 0)) AS reachtaxtotal, SUM(ISNULL(taxtotal, 0)) AS taxtotal");
                Sql.Append(" FROM dbo.bill_OrderBill O ");
                Sql.Append(" INNER JOIN dbo.bill_OrderIndex BI ");
                Sql.Append(" ON  O.billNumberID = Bi.BillNumberId ");
                Sql.Append(" WHERE BI.BillType = 300 AND bi.bid = @bid AND BI.Sid = @sid AND BI.IfAudit = 0");
                Sql.Append(" AND bi.DealBID <> 0 ");
                Sql.Append(" AND O.billNumberID <> @billnumberid ");
                Sql.Append(" AND O.isdone<>1 ");
                var pursum = IDbContext.QueryFirstOrDefault(Sql.ToString(), new { bid = saleOrderBillEntity.BID, sid = saleOrderBillEntity.SID, billnumberid = saleOrderBillEntity.BillNumberId }, ((IORMContext)IDbContext).Transaction);
                decimal reachTaxTotal = 0;
                decimal taxTotal = 0;
                if (pursum != null)
                {
                    // SUM over no rows returns NULL, so the null fallbacks turn an empty result
                    // into 0.
                    reachTaxTotal = pursum.reachtaxtotal ?? 0m;
                    taxTotal = pursum.taxtotal ?? 0m;
                }
                #endregion

                // m is the receivable minus this bill's received amount; o is the undelivered
                // amount of the other orders plus this bill's total. Example: ar 1000 and received
                // 200 give m 800; tax 5000, reached 3000 and this total 500 give o 2500; 3300
                // exceeds a limit of 3000.
                var m = arTotal - saleOrderBillEntity.TotalInMoney;
                var o = taxTotal - reachTaxTotal + saleOrderBillEntity.TotalMoney;
                // The LIMIT_OVER_CREDIT_SALEORDERBILL_SAVE permission turns the overrun into a
                // skippable confirmation instead of a hard error. A negative credit limit disables
                // both outcomes.
                if (LimitSetting.LIMIT_OVER_CREDIT_SALEORDERBILL_SAVE)
                {
                    BillHandleResultException.ThrowConfirmWithSkip(creditLimit >= 0 && (m + o > creditLimit), $"本张单据保存，那么对结算单位的〖累计未发货订单金额（{o.ToTotalDiaplay()} 元） + 应收金额（{m.ToTotalDiaplay()} 元）〗 将超过他的信用额度（{creditLimit.ToTotalDiaplay()}）！\n\n", MsgType.WithBillConfirm, saleOrderBillEntity.Details.Count * 3);
                }
                else
                {
                    // 信用额度 >= 0控制
                    if (creditLimit >= 0 && (m + o > creditLimit))
                    {
                        BillHandleResultException.ThrowError($"本张单据保存，那么对结算单位的〖累计未发货订单金额（{o.ToTotalDiaplay()} 元） + 应收金额（{m.ToTotalDiaplay()} 元）〗 将超过他的信用额度（{creditLimit.ToTotalDiaplay()}）！\n\n 保存操作将被取消，退回到单据编辑页面");
                    }
                }
            }
        }
        /// <summary>
        /// 检查报价单状态
        /// </summary>
        private void CheckReferBillState()
        {
            // When quotation-only saving is configured, the first row not sourced from a quotation
            // is named in the error, and the bill is refused.
            if (UserConfigSetting.priceresponsetosalebillsave)
            {
                if (saleOrderBillEntity.Details.Any(a => a.FromBillType != TelriDor.Web.Models.BillType.PRICERESPONSE_VCHTYPE))
                {
                    BillHandleResultException.ThrowError($"第{saleOrderBillEntity.Details.FirstOrDefault(a => a.FromBillType != TelriDor.Web.Models.BillType.PRICERESPONSE_VCHTYPE).__RowIndex + 1}行，没有引用报价单做单，单据配置设置不允许保存！");
                }
            }
            foreach (var item in saleOrderBillEntity.Details)
            {
                if (item.FromBillID != 0 && item.FromBillType == TelriDor.Web.Models.BillType.PRICERESPONSE_VCHTYPE)
                {
                    // Each row that references a quotation is re-read inside the current
                    // transaction. Rows with FromBillID 0 are not checked.
                    var pricedata = IDbContext.QueryFirstOrDefault($@"
                                        SELECT IsStop FROM Bill_PriceResponseBill WHERE ID=@orderid and BillType=184", new { orderid = item.FromBillID }, ((IORMContext)IDbContext).Transaction);
                    // No matching quotation row means the source record was deleted or no longer
                    // matches the fixed bill type filter.
                    if (pricedata == null)
                    {
                        BillHandleResultException.ThrowError($"单据第 [{item.__RowIndex + 1}] 行商品引用的报价单记录已被删除或修改，请确认后重试！");
                    }
                    // A quotation marked with IsStop = 1 blocks the save even though the record
                    // still exists.
                    if (pricedata.IsStop == 1)
                    {
                        BillHandleResultException.ThrowError($"单据第 [{item.__RowIndex + 1}] 行商品引用的报价单记录已被中止，不能保存！");
                    }
                }
            }
        }
    }
}
