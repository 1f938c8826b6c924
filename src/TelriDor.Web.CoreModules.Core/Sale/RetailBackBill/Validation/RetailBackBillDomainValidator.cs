/*
 * Validates a retail return bill held in a RetailBackBillEntity before it is saved and again
 * before it is posted, throwing a BillHandleResultException (an error or a confirm prompt) at the
 * first rule it breaks. ProcessValidation runs the save-time checks in a fixed order: header,
 * detail lines, totals and member card, then the shared pre-save date checks.
 * PassProcessValidation is the separate posting-time pass; it re-checks the bill code, the member
 * card and the cost prices. Database-backed rules are delegated to a CommonDomainValidator built
 * on the same DbContext. The rest are computed here from the entity's fields and from the
 * UserConfigSetting and LimitSetting flags.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TelriDor;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Sale.RetailBackBill.Domain;
using TelriDor.Web.Service;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Enums;

namespace TelriDor.Web.CoreModules.Core.Sale.RetailBackBill.Validation
{
    /// <summary>
    /// Nothing is returned; a passing check just returns and a failing one throws, so a caller
    /// knows a bill passed only when no exception was raised.
    /// </summary>
    public class RetailBackBillDomainValidator : IRetailBackBillDomainValidator
    {
        #region Fields

        /// <summary>
        /// Held alongside ValidatorUtil, which is built on the same context, so both see the same
        /// connection.
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// The bill under validation; every check reads its header fields and its Details list and
        /// none of them writes back to it.
        /// </summary>
        protected RetailBackBillEntity RetailBackBillEntity { get; set; }

        /// <summary>
        /// Shared helper that runs the lookups needing the database, such as bill-code uniqueness,
        /// accounting periods, member cards, serials, stock and cost prices.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        #endregion

        #region 方法

        public RetailBackBillDomainValidator(DbContext dbContext,RetailBackBillEntity retailBackBillEntity)
        {
            DbContext = dbContext;

            RetailBackBillEntity = retailBackBillEntity;

            // The helper is created here, so this validator needs no other setup before any of its
            // check methods is called.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        #endregion

        #region  验证


        /// <summary>
        /// The order matters because the first failure throws: header errors are reported before
        /// line errors, and the pre-save date check only runs on a bill that passed everything
        /// else.
        /// </summary>
        public void ProcessValidation()
        {
            CheckBillIndex();

            CheckBillDetails();

            CheckBillEnd();

            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// Checks the header fields: account state, bill-code uniqueness, accounting period,
        /// trading partner, bill date against the store's independent posting, and the whole-bill
        /// discount.
        /// </summary>
        public void CheckBillIndex()
        {
            ValidatorUtil.CheckValidateAccount();
            // 防止单据号码重复
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                // 保存时再次验证，如果是在录单时设置录单完成后生成单据编码，则验证通过
                if (!(RetailBackBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
                {
                    // Saved bills (not drafts) are always code-checked here. Drafts are checked
                    // only when AlertBillCodeRepeat is on. The else-if below is the exact
                    // remaining case, a draft with the alert off, which takes the automatic
                    // variant.
                    if ((UserConfigSetting.AlertBillCodeRepeat && RetailBackBillEntity.Draft) || !(RetailBackBillEntity.Draft))
                    {
                        // IfBillCode chooses between a plain duplicate check and one that lets the
                        // user confirm.
                        if (!UserConfigSetting.IfBillCode)
                        {
                            ValidatorUtil.CheckBillCode(RetailBackBillEntity.BillType, RetailBackBillEntity.BillCode, RetailBackBillEntity.BillNumberId);
                        }
                        else
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(RetailBackBillEntity.BillType, RetailBackBillEntity.BillCode, RetailBackBillEntity.BillNumberId);
                        }
                    }
                    else if (!UserConfigSetting.AlertBillCodeRepeat && RetailBackBillEntity.Draft)
                    {
                        ValidatorUtil.CheckBillCodeWithAuto(RetailBackBillEntity.BillType, RetailBackBillEntity.BillCode, RetailBackBillEntity.BillNumberId);
                    }
                }
            }
            //会计期间的验证
            ValidatorUtil.CheckAcItems(RetailBackBillEntity.ARAPACID, RetailBackBillEntity.SID);
            //客商验证
            ValidatorUtil.CheckCid(RetailBackBillEntity.ARAPACID, RetailBackBillEntity.SID, RetailBackBillEntity.CID);
            //判断单据日是否单独启用过账
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(RetailBackBillEntity.SID, false, RetailBackBillEntity.BillDate, RetailBackBillEntity.Draft, RetailBackBillEntity.BillType, 0);
            // 单据整单折扣验证
            ValidatorUtil.CheckDiscount(RetailBackBillEntity.BillType, RetailBackBillEntity.Discount);
        }

        /// <summary>
        /// The order of the line checks decides which problem is reported first. The
        /// minimum-discount prompt comes first, so a bill with a low discount shows that prompt
        /// before any amount error on its lines.
        /// </summary>
        public void CheckBillDetails()
        {
            CheckBuyOrSaleMinDiscount();

            CheckCommonDetails();

            CheckSeriaDetails();

            CheckStockQty();

            CheckBillDate();
        }

        /// <summary>
        /// Checks the bill totals once the lines have passed: the preference (rebate) amount, the
        /// amount paid against the bill total, the rate, and finally the member card.
        /// </summary>
        public void CheckBillEnd()
        {
            ValidatorUtil.CheckPreferenceMoney(RetailBackBillEntity.PreferenceMoney,RetailBackBillEntity.NPreferenceMoney,RetailBackBillEntity.Maker);

            CheckOutOfPayMoney();

            ValidatorUtil.CheckRate(RetailBackBillEntity.Rate,RetailBackBillEntity.TotalMoney,RetailBackBillEntity.NTotalMoney,RetailBackBillEntity.TotalInMoney,RetailBackBillEntity.NTotalInMoney);
            //会员
            VipValidation();
        }

        /// <summary>
        /// 保存前的此通用校验验证 单据日期/会计期间关闭时间/是否期初建账时的验证
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // The two literal arguments are passed through unchanged to the shared check.
            ValidatorUtil.BeforeSaveIndexValidate(
                RetailBackBillEntity.BillDate,
                RetailBackBillEntity.BillType,
                RetailBackBillEntity.SID, false, -999);
        }

        /// <summary>
        /// Posting-time pass, run separately from ProcessValidation.
        /// </summary>
        public void PassProcessValidation()
        {
            //放在过账校验是因为：销售订单转单，或者零售单转单时会存在编号重复，此时录单设置为录单完成后生成单据证号，如果放在录单校验，则转单的验证不过
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                // With BillCodeCreateTime "2", the save-time code check in CheckBillIndex is
                // skipped for drafts, so this is where such a bill's code is checked for
                // duplicates.
                ValidatorUtil.CheckBillCodeWithConfirm(RetailBackBillEntity.BillType, RetailBackBillEntity.BillCode, RetailBackBillEntity.BillNumberId);
            }
            // The member card checks are repeated at posting only when both retail-return limit
            // flags are off.
            if (!LimitSetting.LIMIT_RETAIL_BACK_BILL && !LimitSetting.LIMIT_RETAIL_BACK_MODIFY)
            {
                VipValidation();
            }
            // Cost prices are checked only at posting and never in ProcessValidation.
            ValidateCostPrice();
        }

        /// <summary>
        /// Used both at save time (from CheckBillEnd) and at posting time. It checks that the card
        /// applies to the store, the account type against the trading partner, the card number at
        /// the bill date, and the stored-value balance against the amount paid.
        /// </summary>
        public void VipValidation()
        {
            /*非普通会员卡适用门店改验证*/
            ValidatorUtil.CheckVipApplyStype(RetailBackBillEntity.VipId, RetailBackBillEntity.SID);
            ValidatorUtil.VipCardIsSysBaseAccount(RetailBackBillEntity.MultAType, RetailBackBillEntity.CID);
            ValidatorUtil.CheckVipCardNo(RetailBackBillEntity.VipId, RetailBackBillEntity.BillDate);
            ValidatorUtil.CheckVipCz(false, RetailBackBillEntity.NTotalInMoney, RetailBackBillEntity.MultAType, RetailBackBillEntity.AID,RetailBackBillEntity.SID);
        }
        #region 私有方法
        /// <summary>
        /// 校验实际收付款金额不大于本次销售退货金额
        /// </summary>
        private void CheckOutOfPayMoney()
        {
            //本次退货金额正数
            if (RetailBackBillEntity.NTotalMoney >= 0)
            {
                // For a positive bill, the amount paid may not be negative, and paid plus
                // preference may not exceed the total.
                if (RetailBackBillEntity.NTotalInMoney < 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");
                }

                // Example: total 100, paid 90, preference 20 gives 100 - 90 - 20 = -10, which is
                // below 0, so the bill is rejected.
                if ((RetailBackBillEntity.NTotalMoney - RetailBackBillEntity.NTotalInMoney - RetailBackBillEntity.NPreferenceMoney) < 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                }
            }
            //本次退货金额负数
            else
            {
                // The negative-total branch mirrors the positive one with the signs flipped.
                if (RetailBackBillEntity.NTotalInMoney > 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");
                }
                // Example: total -100, paid -90, preference -20 gives -100 + 90 + 20 = 10, which
                // is above 0, so the bill is rejected.
                if ((RetailBackBillEntity.NTotalMoney - RetailBackBillEntity.NTotalInMoney - RetailBackBillEntity.NPreferenceMoney) > 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// 销售价格低于折扣下限验证
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
            // The role id is the only value that selects which employee minimum applies; the
            // existing comment marks it as sales.
            int roleId = 2;//销售
            // The minimum is looked up for the employee of the current session, not for the bill's
            // maker.
            decimal buyDiscount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, roleId);
            // A minimum of 0 means no limit, so every line passes and no table is built.
            if (buyDiscount == 0) return;//直接验证通过 
            DataTable MinDiscountTable = ValidatorUtil.CreateMinDiscountTable();
            for (int i = 0; i < RetailBackBillEntity.Details.Count; i++)
            {
                RetailBackBillDetailEntity retailBackBillDetailEntity = RetailBackBillEntity.Details[i];
                //这些是系统设置的，不用验证折扣下限
                if (retailBackBillDetailEntity.PriceSource != "会员折扣" && retailBackBillDetailEntity.PriceSource != "会员价格" && retailBackBillDetailEntity.PriceSource != "促销活动" && retailBackBillDetailEntity.PriceSource != "简易促销" && retailBackBillDetailEntity.PriceSource != "价格跟踪" && !retailBackBillDetailEntity.PriceSource.Contains("高级价格") && !retailBackBillDetailEntity.PriceSource.Contains("最近价跟踪") && retailBackBillDetailEntity.Discount < buyDiscount && !retailBackBillDetailEntity.IfPromotion)
                {
                    DataRow dr = MinDiscountTable.NewRow();
                    // Row indexes are zero-based in the entity and shown to the user as one-based.
                    dr["RowIndex"] = retailBackBillDetailEntity.__RowIndex + 1;
                    dr["PtypeCode"] = retailBackBillDetailEntity.UserCode;
                    dr["PtypeFullName"] = retailBackBillDetailEntity.FullName;
                    dr["MinDiscount"] = DigitConfigSetting.FormaDigit(buyDiscount, DigitType.Discount);
                    dr["Discount"] = DigitConfigSetting.FormaDigit(retailBackBillDetailEntity.Discount, DigitType.Discount);
                    MinDiscountTable.Rows.Add(dr);
                }
            }
            // All offending lines are gathered first and then reported together in one
            // confirm-or-skip prompt, instead of failing on the first line.
            if (MinDiscountTable.Rows.Count > 0)
            {
                BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.ConfirmOrSkipByMinDiscount, MinDiscountTable);
            }
        }

        /// <summary>
        /// 校验明细行的赠品、数量、单价和金额
        /// </summary>
        private void CheckCommonDetails()
        {
            foreach (RetailBackBillDetailEntity detailEntity in RetailBackBillEntity.Details)
            {
                // A gift line is rejected unless LIMIT_SALE_ALLOW_INPUTGIT permits gifts.
                if (Convert.ToBoolean(detailEntity.IsGift) && !LimitSetting.LIMIT_SALE_ALLOW_INPUTGIT)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第[{0}]行中存在赠品商品，请确认后重试！", (detailEntity.__RowIndex + 1)));
                }
                // Unless LIMIT_SALE_NOTGIFT_PRICEZERO permits it, a non-gift line must have a
                // nonzero value in every one of these six price and amount fields.
                if (!Convert.ToBoolean(detailEntity.IsGift) && !LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO)
                {
                    if (detailEntity.NMPrice == 0 || detailEntity.NTotal == 0 || detailEntity.NDiscountTotal == 0 || detailEntity.NMDiscountPrice == 0 || detailEntity.NMTaxPrice == 0 || detailEntity.NTaxTotal == 0)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第[{0}]行商品的单价或金额为零，请确认后重试！", (detailEntity.__RowIndex + 1)));
                    }
                }
                //退货数量为负
                BillHandleResultException.ThrowError(detailEntity.Qty <= 0, string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", (detailEntity.__RowIndex + 1)));
                // Discount is checked together with the amounts here.
                if (detailEntity.Total < 0 || detailEntity.Discount < 0 || detailEntity.TaxTotal < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在金额为负数的情况，请确认后重试！", (detailEntity.__RowIndex + 1)));
                }
                if (detailEntity.Price < 0 || detailEntity.DiscountPrice < 0 || detailEntity.TaxPrice < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在价格为负数的情况，请确认后重试！", (detailEntity.__RowIndex + 1)));
                }
                // The three amounts must be all zero or all nonzero. Example: Total 10,
                // DiscountTotal 0 and TaxTotal 10 is rejected, while all three at 0 passes.
                if (!(detailEntity.Total != 0 && detailEntity.DiscountTotal != 0 && detailEntity.TaxTotal != 0) && (detailEntity.Total != 0 || detailEntity.DiscountTotal != 0 || detailEntity.TaxTotal != 0))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", (detailEntity.__RowIndex + 1)));
                }
                // The three unit prices follow the same all-zero or all-nonzero rule.
                if (!(detailEntity.Price != 0 && detailEntity.DiscountPrice != 0 && detailEntity.TaxPrice != 0) && (detailEntity.Price != 0 || detailEntity.DiscountPrice != 0 || detailEntity.TaxPrice != 0))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", (detailEntity.__RowIndex + 1)));
                }
                // The tolerance checks compare quantity times price with the stored amount as a
                // percentage off. Each is skipped when that amount is zero, which also avoids
                // dividing by zero.
                if (detailEntity.NDiscountTotal != 0 && Math.Abs((detailEntity.MQty * detailEntity.NMDiscountPrice / detailEntity.NDiscountTotal) - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，（数量×单价）与金额相差大于{1}％，请确认后重试！", (detailEntity.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                }
                // Example: Qty 3, Price 10, Total 29 gives |30/29 - 1| x 100 ≈ 3.45%, which fails
                // when BillMoneyBalance is 1.
                if (detailEntity.Total != 0 && Math.Abs((detailEntity.Qty * detailEntity.Price / detailEntity.Total) - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，基本单位（数量×单价）与金额相差大于{1}％，请确认后重试！", (detailEntity.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                }
                if (detailEntity.DiscountTotal != 0 && Math.Abs((detailEntity.Qty * detailEntity.DiscountPrice / detailEntity.DiscountTotal) - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，基本单位（数量×折后单价）与折后金额相差大于{1}％，请确认后重试！", (detailEntity.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                }
                if (detailEntity.TaxTotal != 0 && Math.Abs((detailEntity.Qty * detailEntity.TaxPrice / detailEntity.TaxTotal) - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，基本单位（数量×含税单价）与价税合计相差大于{1}％，请确认后重试！", (detailEntity.__RowIndex + 1), UserConfigSetting.BillMoneyBalance));
                }
                // Tax is checked as an absolute gap, not a percentage. Example: DiscountTotal 200
                // at a tax of 13 gives 26, so a TaxMoney of 26.6 (off by 0.6) fails.
                if (detailEntity.TaxTotal != 0 && Math.Abs(detailEntity.TaxMoney - (detailEntity.DiscountTotal * detailEntity.Tax) / 100) > 0.5m)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，更改后的税额与折后金额*税率的值相差大于0.5，请确认后重试！", (detailEntity.__RowIndex + 1)));
                }
                // Without double units, or when the unit rate is 1, the large-unit quantity must
                // equal the base quantity exactly.
                if (!UserConfigSetting.DoubleUnit || detailEntity.MUnitRate == 1)
                {
                    if (detailEntity.MQty != detailEntity.Qty)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行商品【{1}】基本单位数量和大单位数量不相等，请修改数量重新保存！", (detailEntity.__RowIndex + 1), detailEntity.FullName));
                    }
                }
            }
        }

        /// <summary>
        /// 校验退货明细中的退货日期是否应该大于原来零售单的日期
        /// </summary>
        private void CheckBillDate()
        {
            foreach (RetailBackBillDetailEntity retailBackBillDetailEntity in RetailBackBillEntity.Details)
            {
                // Only lines linked to an original retail bill (a positive OldBillNumberId) are
                // date-checked, against the Bill_RetailIndex table; lines entered freely are
                // skipped.
                if (retailBackBillDetailEntity.OldBillNumberId > 0)
                {
                    // The first argument is the helper's date comparison result, passed together
                    // with the message.
                    BillHandleResultException.ThrowError(
                        ValidatorUtil.CheckOldBillDate("Bill_RetailIndex", retailBackBillDetailEntity.OldBillNumberId, RetailBackBillEntity.BillDate),
                        string.Format("零售退货单录单日期必须大于零售单录单日期，请确认后重试！"));
                }
            }
        }

        /// <summary>
        /// 检查超库存及超库存上限
        /// </summary>
        private void CheckStockQty()
        {
            // Stock alarms are skipped for drafts and checked only when the bill is saved as
            // final.
            if (RetailBackBillEntity.Draft) return;
            List<StockAlarmEntity> list = new List<StockAlarmEntity>();
            foreach (RetailBackBillDetailEntity detailEntity in RetailBackBillEntity.Details)
            {
                // One alarm entry is built per detail line, so a product that appears on several
                // lines gives several entries.
                list.Add(new StockAlarmEntity() { PID = detailEntity.PID, KID = detailEntity.KID, Qty = detailEntity.Qty, RowIndex = detailEntity.__RowIndex,FullName=detailEntity.FullName,UserCode=detailEntity.UserCode });
            }
            var stockAlarmList = ValidatorUtil.GetStockAlarmExList(0, RetailBackBillEntity.BillNumberId, RetailBackBillEntity.BillType, list, 0);
            // The confirm-or-skip prompt is raised only when alarms exist and CheckIndex is -1;
            // with any other CheckIndex value the alarms are ignored here.
            if (stockAlarmList != null && stockAlarmList.Count > 0 && RetailBackBillEntity.CheckIndex == -1) BillHandleResultException.ThrowConfirmWithDtSkip(true, "", MsgType.ConfirmOrSkipByStockAlarm, stockAlarmList.ToDataTable<StockAlarmEntity>(), -999);
        }

        /// <summary>
        /// 检查序列号
        /// </summary>
        private void CheckSeriaDetails()
        {
            bool checkUIDConverse = false;//是否检验小单位转换率
            foreach (RetailBackBillDetailEntity detailEntity in RetailBackBillEntity.Details)
            {
                // The conversion-rate check is enabled only when the line's unit (MUID) is the
                // same as the base unit (UID).
                checkUIDConverse = detailEntity.MUID == detailEntity.UID ? true : false;
                //是否退货 也会影响序列号的可用数量
                ValidatorUtil.CheckSeriaDetails(false, RetailBackBillEntity.Draft, RetailBackBillEntity.BillType, detailEntity.PID, detailEntity.FullName, detailEntity.Serial, detailEntity.__RowIndex, checkUIDConverse, detailEntity.Qty, true, false, false, false);//零售退回
            }
        }

        private void ValidateCostPrice()
        {
            // A bill flagged with SkipCostPrice bypasses every cost check.
            if (RetailBackBillEntity.SkipCostPrice) return;//特殊操作过账，此处须跳过  
            // Only three costing types are checked; under any other value this method does
            // nothing.
            if (UserConfigSetting.Costing == (int)CostingType.批次成本计价)
            {
                // With no detail lines, the helper's cost validation is not called at all.
                if (RetailBackBillEntity.Details != null && RetailBackBillEntity.Details.Count > 0)
                {
                    List<CostPriceEntity> costPriceList = new List<CostPriceEntity>();
                    foreach (RetailBackBillDetailEntity mx in RetailBackBillEntity.Details)
                    {
                        // Lines whose cost price was entered by hand are left out of the list.
                        if (!mx.IsInputCostPrice)
                        {
                            // Under batch costing, only products whose own costing method is batch
                            // or serial are collected.
                            if (mx.CostingMethod == (int)CostingMethod.批次成本计价 || mx.CostingMethod == (int)CostingMethod.序列号成本计价)
                            {
                                ValidatorUtil.AppendCostPriceToTable(costPriceList, mx.KID, mx.PID, mx.ProduceDate, mx.ValidDate, mx.ItemID, mx.GoodsNumber, mx.CargoID, 0);
                            }
                        }
                    }
                    // Every collected line is checked in one call at the bill's date and store.
                    ValidatorUtil.ValidateCostPrice(costPriceList, RetailBackBillEntity.BillNumberId, RetailBackBillEntity.BillType, RetailBackBillEntity.SID, RetailBackBillEntity.BillDate);
                }
            }
            else if (UserConfigSetting.Costing == (int)CostingType.移动加权平均价计价 || UserConfigSetting.Costing == (int)CostingType.销货成本计价)
            {
                if (RetailBackBillEntity.Details != null && RetailBackBillEntity.Details.Count > 0)
                {
                    List<CostPriceEntity> costPriceList = new List<CostPriceEntity>();
                    foreach (RetailBackBillDetailEntity mx in RetailBackBillEntity.Details)
                    {
                        // Under moving weighted average or cost-of-goods-sold costing, every line
                        // without a hand-entered cost is collected, whatever the product's own
                        // costing method.
                        if (!mx.IsInputCostPrice)
                        {
                            ValidatorUtil.AppendCostPriceToTable(costPriceList, mx.KID, mx.PID, mx.ProduceDate, mx.ValidDate, mx.ItemID, mx.GoodsNumber, mx.CargoID, 0);
                        }
                    }
                    ValidatorUtil.ValidateCostPrice(costPriceList, RetailBackBillEntity.BillNumberId, RetailBackBillEntity.BillType, RetailBackBillEntity.SID, RetailBackBillEntity.BillDate);
                }
            }
        }
        #endregion
        #endregion
    }
}
