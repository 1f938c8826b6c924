/*
 * Checks a sale order bill before it is saved, reporting breaches through
 * BillHandleResultException as errors or confirmation prompts. ProcessValidation is the entry
 * point: it runs three license and account checks from the dog service, then header checks, line
 * checks and end-of-bill checks in that order, with BeforeSaveIndexValidate last. Every check
 * reads the single SaleOrder_SaveBillEntity given to the constructor, and most hand their database
 * work to a CommonDomainValidator built on the same DbContext. User and limit settings decide
 * which checks run and whether a breach is a prompt or an error. Imported bills skip the discount,
 * price, virtual stock, credit and member card checks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BaseModules.BasisServices;
using TelriDor.Web.Billing.BillData.BasBillBasisLogic.BasBillBasisService;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Bas;
using TelriDor.Web.Core.Bas.BasPlanIdAppService;
using TelriDor.Web.Core.Bas.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.BusinessBills;
using TelriDor.Web.Core.BusinessBills.Dtos;
using TelriDor.Web.Core.BusinessBills.Dtos.BillVip;
using TelriDor.Web.Core.BusinessBills.Dtos.Sale;
using TelriDor.Web.Core.BusinessVipInfo.Domain;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.Entity;
using TelriDor.Web.Models.Bill.EnumType.SaleOrderBill;
using TelriDor.Web.Models.CommonBasEntity;
using IocInstance = TelriDor.Web.FrameWorks.IocInstance;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Validation
{
    /// <summary>
    /// The bill and the context are set in the constructor, so one instance validates one bill.
    /// </summary>
    public class SaleOrderBillDomainValidator: ISaleOrderBillDomainValidator, IDomainValidator
    {
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// The bill being validated. Every check reads its header fields or its Details rows, and
        /// its CheckIndex decides which rows the sale price check covers and whether the credit
        /// check runs.
        /// </summary>
        protected SaleOrder_SaveBillEntity saleOrderBillEntity { get; set; }
         /// <summary>
        /// 域 通用 验证
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set;}

        public SaleOrderBillDomainValidator(DbContext dbContext, SaleOrder_SaveBillEntity saleOrderBillEntity)
        {
            DbContext = dbContext;
            this.saleOrderBillEntity = saleOrderBillEntity;
            // The helper is built on the caller's DbContext, so it works against the same context
            // as the queries issued directly in this class.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// This property is expression-bodied, so the container is asked for the service on every
        /// access; ProcessValidation resolves it three times.
        /// </summary>
        IDogsAppService dogApp => IocInstance.Resolve<IDogsAppService>();

        public void ProcessValidation()
        {
            // Each of the three service checks must return the code SUCCESS; any other code goes
            // to ThrowError with the service's own message, ahead of all bill checks.
            var resultInfo = dogApp.ValidateDogInfo(DbContext);
            BillHandleResultException.ThrowError(resultInfo.Code != "SUCCESS", resultInfo.Msg);

            resultInfo = dogApp.ValidateToken(DbContext);
            BillHandleResultException.ThrowError(resultInfo.Code != "SUCCESS", resultInfo.Msg);

            resultInfo = dogApp.ValidateAccount(DbContext, ConnectionUtils.GetFxMasterDBName);
            BillHandleResultException.ThrowError(resultInfo.Code != "SUCCESS", resultInfo.Msg);

            // Header rules such as account and bill code run before the row checks, and the credit
            // and member checks in CheckBillEnd come after them.
            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();
            BeforeSaveIndexValidate();
        }

        public void CheckBillIndex()
        {
            //账套校验
            ValidatorUtil.CheckValidateAccount();
            //单号重复校验
            if(!UserConfigSetting.BillCodeAllowRepeat)
            {
                // 单号重复再次提醒
                if (UserConfigSetting.AlertBillCodeRepeat)
                {
                    // When repeated codes are not allowed there are three modes: with the alert
                    // on, IfBillCode off uses CheckBillCode and IfBillCode on uses
                    // CheckBillCodeWithConfirm; with the alert off, CheckBillCodeWithAuto is used.
                    // When BillCodeAllowRepeat is set, no code check runs.
                    if (!UserConfigSetting.IfBillCode)
                        ValidatorUtil.CheckBillCode(saleOrderBillEntity.BillType, saleOrderBillEntity.BillCode, saleOrderBillEntity.BillNumberId);
                    else
                        ValidatorUtil.CheckBillCodeWithConfirm(saleOrderBillEntity.BillType, saleOrderBillEntity.BillCode, saleOrderBillEntity.BillNumberId);
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat)
                {
                    ValidatorUtil.CheckBillCodeWithAuto(saleOrderBillEntity.BillType, saleOrderBillEntity.BillCode, saleOrderBillEntity.BillNumberId);
                }
            }

            //参照下游单据后就不能变更单据状态 变更标志为true时必须检查 
            ValidatorUtil.CheckOrderBillStateChange(saleOrderBillEntity.BillNumberId, saleOrderBillEntity.IsGoodsBillRefer, saleOrderBillEntity.IsMoneyBillRefer, saleOrderBillEntity.IsBuyOrderRefer, saleOrderBillEntity.IsAllotBillRefer,
                                                    saleOrderBillEntity.IsMRPRefer, saleOrderBillEntity.IsSelfMadeTaskRefer, saleOrderBillEntity.IsSubcontractTaskRefer, saleOrderBillEntity.IsBuyBillRefer);

            //独立期初状态时 单据日期必须小于系统启用日期减1天
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(saleOrderBillEntity.SID, false, saleOrderBillEntity.BillDate, false, saleOrderBillEntity.BillType, 0);

            //对拆字段数据校验
            ValidatorUtil.CheckDiscount(saleOrderBillEntity.BillType, saleOrderBillEntity.Discount);
        }

        /// <summary>
        /// Only the value 1 marks an import; any other value, including 0, runs the full set of
        /// line and end checks.
        /// </summary>
        private bool IsBillImport()
        {
            return saleOrderBillEntity.IsImport == 1;
        }

        public void CheckBillDetails()
        {
            // The common row checks run even for imported bills; everything else in this method is
            // skipped for them.
            CheckCommonDetails();
            if (!IsBillImport())
            {
                CheckBuyOrSaleMinDiscount();
                CheckSalePrice();

                //虚仓库存不足校验
                if (UserConfigSetting.isVirtualStock)
                {
                    var vitualsetings = UserConfigSetting.VirtualStockBillType;
                    var vitualbilltype = vitualsetings.Split(',');
                    // VirtualStockBillType is a comma list of bill type numbers, compared as exact
                    // strings with the integer value of BillType. For example, with "11,14" a bill
                    // type of 14 matches and a bill type of 1 does not.
                    var containtvitual = vitualbilltype.Contains(((int)saleOrderBillEntity.BillType).ToString());
                    // Nothing is checked when the bill has no rows or when the bill asks to skip
                    // virtual stock.
                    if (containtvitual && saleOrderBillEntity.Details != null && saleOrderBillEntity.Details.Count>0 && !saleOrderBillEntity.SkipVirtualStock)
                    {
                        var virtuals = new List<VirtualStockEntity>();
                        // One entry per row is collected, then all rows go to a single
                        // CheckVirtualStock call together with the current bill number.
                        foreach (var item in saleOrderBillEntity.Details)
                        {
                            ValidatorUtil.AppendVirtualToTable(virtuals, item.KID, item.PID, item.ProduceDate, item.ValidDate,
                                        item.ItemID, item.GoodsNumber, item.CargoID, item.Qty, item.UID, item.MUID, item.GoodsCostPrice, item.ID);
                        }
                        ValidatorUtil.CheckVirtualStock(saleOrderBillEntity.BillNumberId, (int)saleOrderBillEntity.BillType, virtuals);
                    }
                }
            }
        }

        public void CheckBillEnd()
        {
            // The credit limit check runs before the member card checks; imported bills skip both.
            if (!IsBillImport())
            {
                CheckArLimit();
                VipValidation();
            }
        }

        /// <summary>
        /// Contains no checks; ProcessValidation still calls it as its final step.
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
        }

        public void PassProcessValidation()
        {
        }

        public void VipValidation()
        {
            // The four member card checks run in this order and read only header fields, never the
            // rows.
            ValidatorUtil.CheckVipApplyStype(saleOrderBillEntity.VipId, saleOrderBillEntity.SID);
            ValidatorUtil.VipCardIsSysBaseAccount(saleOrderBillEntity.MultAType, saleOrderBillEntity.CID);
            ValidatorUtil.CheckVipCardNo(saleOrderBillEntity.VipId, saleOrderBillEntity.BillDate);
            ValidatorUtil.CheckVipCz(true, saleOrderBillEntity.NTotalInMoney, saleOrderBillEntity.MultAType, saleOrderBillEntity.AID, saleOrderBillEntity.SID);
        }

        /// <summary>
        /// Repeats the virtual stock filter from CheckBillDetails but calls
        /// CheckVirtualStockAfterSave, and it does not look at IsImport. ProcessValidation does not
        /// call it, so a caller has to invoke it separately after saving.
        /// </summary>
        public void ValidateVirtualStockAfterSave()
        {
            //虚仓库存不足校验 保存后校验
            if(UserConfigSetting.isVirtualStock)
            {
                var vitualsetings = UserConfigSetting.VirtualStockBillType;
                var vitualbilltype = vitualsetings.Split(',');
                var containtvitual = vitualbilltype.Contains(((int)saleOrderBillEntity.BillType).ToString());
                if (containtvitual && saleOrderBillEntity.Details != null && saleOrderBillEntity.Details.Count > 0 && !saleOrderBillEntity.SkipVirtualStock)
                {
                    var virtuals = new List<VirtualStockEntity>();
                    foreach (var item in saleOrderBillEntity.Details)
                    {
                        ValidatorUtil.AppendVirtualToTable(virtuals, item.KID, item.PID, item.ProduceDate, item.ValidDate,
                                    item.ItemID, item.GoodsNumber, item.CargoID, item.Qty, item.UID, item.MUID, item.GoodsCostPrice, item.ID);
                    }

                    ValidatorUtil.CheckVirtualStockAfterSave(saleOrderBillEntity.BillNumberId, (int)saleOrderBillEntity.BillType, virtuals);
                }
            }
        }

        /// <summary>
        /// Common校验
        /// 不论是销售还是采购，都需要地方定制
        /// </summary>
        private void CheckCommonDetails()
        {
            // Messages show __RowIndex + 1, so the row with index 0 is reported as row 1.
            foreach (var item in saleOrderBillEntity.Details)
            {
                // Gift rows are refused unless LIMIT_SALE_ALLOW_INPUTGIT is set. Non-gift rows are
                // refused when any one of the six price or amount fields is zero, unless
                // LIMIT_SALE_NOTGIFT_PRICEZERO is set.
                if (Convert.ToBoolean(item.IsGift))
                {
                    BillHandleResultException.ThrowError(!LimitSetting.LIMIT_SALE_ALLOW_INPUTGIT,
                        $"单据第[{item.__RowIndex + 1}]行中存在赠品商品，请确认后重试！");
                }
                else
                    BillHandleResultException.ThrowError(!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && (item.NMPrice == 0 || item.NTotal == 0 || item.NDiscountTotal == 0
                        || item.NMDiscountPrice == 0 || item.NMTaxPrice == 0 || item.NTaxTotal == 0),
                        $"单据第[{item.__RowIndex + 1}]行商品的单价或金额为零，请确认后重试！");

                // Rows with a nonzero TaxTotal must have a TaxMoney within 0.5 of DiscountTotal *
                // Tax / 100. Example: DiscountTotal 200 and Tax 13 give 26, so 26.4 passes and
                // 26.6 fails.
                BillHandleResultException.ThrowError(item.TaxTotal != 0 && Math.Abs(item.TaxMoney - (item.DiscountTotal * item.Tax / 100)) > 0.5M,
                    $"单据第{item.__RowIndex + 1}行的商品，更改后的税额与折后金额*税率的值相差大于0.5，请确认后重试！");
            }
        }

        /// <summary>
        /// 商品低于最低折扣校验
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
            // The value 2 is passed as the type when asking for the current employee's discount
            // limit; a returned limit of 0 turns the check off.
            int type = 2;
            var salecount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, type);
            if (salecount == 0) 
                return; 
            var mintable = ValidatorUtil.CreateMinDiscountTable();
            for (int i = 0; i < saleOrderBillEntity.Details.Count; i++)
            {
                SaleOrderBillDetailEntity item = saleOrderBillEntity.Details[i];

                // Rows whose PriceSource is one of five exact labels, or contains either of two
                // substrings, are exempt; all other rows are compared with the limit.
                if (item.PriceSource != "会员折扣" && item.PriceSource != "会员价格" && item.PriceSource != "促销活动" && item.PriceSource != "简易促销" && item.PriceSource != "价格跟踪" && !item.PriceSource.Contains("高级价格") && !item.PriceSource.Contains("最近价跟踪"))
                {
                    // Example: with a limit of 80, a row discount of 75 adds a table row and 80
                    // itself passes. Both values are formatted with the discount digit setting for
                    // display.
                    if (item.Discount < salecount)
                    {
                        DataRow dr = mintable.NewRow();
                        dr["RowIndex"] = item.__RowIndex + 1;
                        dr["PtypeCode"] = item.UserCode;
                        dr["PtypeFullName"] = item.FullName;
                        dr["MinDiscount"] = DigitConfigSetting.FormaDigit(salecount, DigitType.discountdigit);
                        dr["Discount"] = DigitConfigSetting.FormaDigit(item.Discount, DigitType.discountdigit);
                        mintable.Rows.Add(dr);
                    }

                }
            }
            // All offending rows are gathered first, so one confirmation shows them together in
            // the table.
            if (mintable.Rows.Count > 0)
                BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.UnderMinDicountConfirm, mintable);
        }

        /// <summary>
        /// 商品显示售价低于最低售价
        /// </summary>
        private void CheckSalePrice()
        {
            var lowstr = string.Empty;
            decimal lowsaleprice = 0;
            for (int i = 0; i < saleOrderBillEntity.Details.Count; i++)
            {
                SaleOrderBillDetailEntity item = saleOrderBillEntity.Details[i];

                // Only rows at positions above CheckIndex are checked, and each prompt carries its
                // own row position i. With CheckIndex 1 and four rows, positions 2 and 3 are
                // checked.
                if (saleOrderBillEntity.CheckIndex < i)
                {
                    //获得低于市场最低价
                    lowsaleprice = lowSalePriceCheck(item.PID, saleOrderBillEntity.SID);

                    // The compared price follows LowControlPrice: 0 uses Price, 1 uses
                    // DiscountPrice and any other value uses TaxPrice.
                    lowstr = string.Empty;
                    //价格审核
                    decimal price = UserConfigSetting.LowControlPrice == 0 ? item.Price : (UserConfigSetting.LowControlPrice == 1 ? item.DiscountPrice : item.TaxPrice);
                    // Gift rows are never compared with the lowest sale price.
                    if (!Convert.ToBoolean(item.IsGift))
                    {
                        // LowSalePriceCheck values 2, 3 and 4 turn the check on, and each selects
                        // one call below: 2 gives a LowConfirm prompt, 3 a LowConfirmWithOneShot
                        // prompt and 4 an error. Other values check nothing.
                        if (ApplicationUtil.ListContains("2,3,4", UserConfigSetting.LowSalePriceCheck.ToString()))
                        {
                            // Example: a price of 9.50 against a lowest price of 10 is caught. A
                            // lowest price of 0, returned when no price row exists, is only
                            // undercut by a negative price.
                            if (price < lowsaleprice)
                            {
                                lowstr = lowstr + $"◆ 售价（ {price}  元）低于最低售价（ {lowsaleprice.ToPriceDisplay()}  元）！\n\n";
                                if (!string.IsNullOrEmpty(lowstr))
                                {
                                    BillHandleResultException.ThrowConfirmWithSkip(UserConfigSetting.LowSalePriceCheck == 2,
                                        $"单据第{(item.__RowIndex + 1)}行商品【{item.FullName}】：\n\n{lowstr}", MsgType.LowConfirm, i);

                                    BillHandleResultException.ThrowConfirmWithSkip(UserConfigSetting.LowSalePriceCheck == 3,
                                        $"单据第{(item.__RowIndex + 1)}行商品【{item.FullName}】：\n\n{lowstr}", MsgType.LowConfirmWithOneShot, i);

                                    BillHandleResultException.ThrowError(UserConfigSetting.LowSalePriceCheck == 4,
                                        $"单据第{(item.__RowIndex + 1)}行商品【{item.FullName}】：\n\n{lowstr}");
                                }
                            }
                        }

                    }
                }
            }
        }
        private decimal lowSalePriceCheck(int pid, int sid)
        {
            decimal lowsaleprice = 0;
            // Returns 0 without querying unless LowSalePriceCheck is 2, 3 or 4.
            if (ApplicationUtil.ListContains("2,3,4", UserConfigSetting.LowSalePriceCheck.ToString()))
            {
                //当前门店市场价启用
                var stypeprice = false;
                var stypePriceType = DbContext.QueryFirstOrDefault($"SELECT pricetype FROM bas_stype WHERE sid=@sid", new { sid }, DbContext.Transaction);
                if (stypePriceType != null)
                {
                    // A true store pricetype switches the lookup to the store-specific price row
                    // for PID and SID; otherwise the general row for PID is read. Both lookups
                    // take only the base unit row.
                    stypeprice = Convert.ToBoolean(stypePriceType.pricetype);
                }

                var sql = "select TOP 1 lowsaleprice from bas_ptype_price where PID=@PID and IsBaseUnitID=1";
                if (stypeprice)
                {
                    sql = "select TOP 1 lowsaleprice from Bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                }
                var q = DbContext.QueryFirstOrDefault(sql, new { PID = pid, SID = sid }, DbContext.Transaction);
                // A missing price row yields 0.
                if (q == null)
                {
                    lowsaleprice = 0;
                }
                else
                {
                    lowsaleprice = q.lowsaleprice;
                }
            }
            return lowsaleprice;
        }

        /// <summary>
        /// 信用额度校验 0 1
        /// </summary>
        /// <returns></returns>
        private void CheckArLimit()
        {
            // The check is off unless SaleOrderArLimit is set.
            if (!UserConfigSetting.SaleOrderArLimit)
            {
                return;
            }

            // The row count times 3 is the same index the credit prompt below passes, so a bill
            // carrying it as CheckIndex skips the check; with 4 rows that value is 12.
            if (saleOrderBillEntity.CheckIndex == saleOrderBillEntity.Details.Count*3)
                return;
            //获得传入的单据产生的结算单位的应收，和当前结算单位的信用额度
            decimal totalInMoney = 0;
            decimal cfLine = 0;
            // AchieveARValue fills totalInMoney and cfLine through ref parameters for the
            // settlement unit BID and the store SID.
            ValidatorUtil.AchieveARValue(saleOrderBillEntity.BID,saleOrderBillEntity.SID, ref totalInMoney, ref cfLine);
            var sqlarpending = new StringBuilder();
            //仅会计核算、启用信用额度 把已签订未确认的订单考虑在内（信用额度判断：累计未发货订单未税金额+应收款+下单金额 <= 信用额度）    case
            sqlarpending.Append(" SELECT SUM(ISNULL(ReachQty, 0)) AS reachqty, SUM(ISNULL(ReachTaxTotal, 0)) AS reachtaxtotal, SUM(ISNULL(taxtotal, 0)) AS taxtotal");
            sqlarpending.Append(" FROM dbo.bill_OrderBill O ");
            sqlarpending.Append(" INNER JOIN dbo.bill_OrderIndex BI ");
            sqlarpending.Append(" ON  O.billNumberID = Bi.BillNumberId ");
            // The query sums the order rows of other bills with the same BID and SID, filtered on
            // BillType 300, IfAudit 0, a nonzero DealBID and rows not marked done. The current
            // BillNumberId is excluded, so a re-saved bill does not count itself.
            sqlarpending.Append(" WHERE BI.BillType = 300 AND bi.bid = @bid AND BI.Sid = @sid AND BI.IfAudit = 0");
            sqlarpending.Append(" AND bi.DealBID <> 0 ");//2616  一张销售订单回退，之后保存，应收款被又增加了一遍；回退时未刷新信用额度
            sqlarpending.Append(" AND O.billNumberID <> @billnumberid ");
            sqlarpending.Append(" AND O.isdone<>1 ");
            var sarpending = DbContext.QueryFirstOrDefault(sqlarpending.ToString(),new {bid= saleOrderBillEntity.BID,sid=saleOrderBillEntity.SID,billnumberid=saleOrderBillEntity.BillNumberId }, DbContext.Transaction);
            decimal rarpending = 0; //累计未发货订单金额(已确认未发货销售方式门店自用订单)
            decimal rarpendingtax = 0;//累计未发货订单已发税额(已确认未发货销售方式门店自用订单)
            if (sarpending != null)
            {
                // SUM returns NULL when no rows match, so the fallback keeps both totals at 0.
                rarpending = sarpending.reachtaxtotal ?? 0M;
                rarpendingtax = sarpending.taxtotal ?? 0M;
            }
             
            //要减去的发货单生成的销售订单已发数量对应的金额(发货单生成的销售订单都是已确认已发货)
            decimal ownerRed = totalInMoney - saleOrderBillEntity.TotalInMoney;
            //要加上的发货单生成的销售订单的原单上没保存部分的金额(发货单生成的销售订单都是已确认已发货);(对R版本，生成的销售订单存在此类情况；故不处理。)
            decimal parentAppend = rarpendingtax - rarpending + saleOrderBillEntity.TotalMoney;
               
            // Example: totalInMoney 5000 and a bill TotalInMoney of 1000 give ownerRed 4000;
            // taxtotal 3000, reachtaxtotal 1000 and a bill TotalMoney of 1500 give parentAppend
            // 3500. Their sum of 7500 exceeds a cfLine of 7000. A negative cfLine turns the
            // comparison off in both branches.
            if (LimitSetting.LIMIT_OVER_CREDIT_SALEORDERBILL_SAVE)
            {
                // With this limit setting on, the breach is sent as a confirmation carrying the
                // index Details.Count * 3; otherwise the else branch reports it as an error that
                // cancels the save.
                BillHandleResultException.ThrowConfirmWithSkip(cfLine >= 0 && (ownerRed + parentAppend) > cfLine,
                $"本张单据保存，那么对结算单位的〖累计未发货订单金额（{(parentAppend).ToTotalDiaplay()} 元） + 应收金额（{(ownerRed).ToTotalDiaplay()} 元）〗 将超过他的信用额度（{cfLine.ToTotalDiaplay()}）！\n\n",
                    MsgType.UnderARLimitRejit,
                    saleOrderBillEntity.Details.Count * 3);
            }
            else
            {
                if (cfLine >= 0 && (ownerRed + parentAppend) > cfLine)
                    BillHandleResultException.ThrowError(
                        $"本张单据保存，那么对结算单位的〖累计未发货订单金额（{(parentAppend).ToTotalDiaplay()} 元） + 应收金额（{(ownerRed).ToTotalDiaplay()} 元）〗 将超过他的信用额度（{cfLine.ToTotalDiaplay()}）！\n\n 保存操作将被取消，退回到单据编辑页面");
            }
        }
    }
}
