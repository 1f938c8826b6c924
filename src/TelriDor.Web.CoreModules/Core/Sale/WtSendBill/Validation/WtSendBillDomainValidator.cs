/*
 * Validates a WtSendBillEntity when it is saved and again when it is posted, and throws
 * BillHandleResultException errors or confirmations when a rule fails. ProcessValidation runs the
 * header checks (bill code, account, bill date), then the detail checks (virtual stock, minimum
 * discount, amount consistency, serial numbers, minimum sale price, referenced orders), then an
 * empty footer step, then a final pre-save check. Most rules are handed to a CommonDomainValidator
 * built on the same IDbContext. The price and order checks query IDbContext directly, passing its
 * Transaction. UserConfigSetting values, read at each call, switch which rules apply.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Sale.WtSendBill.Domain;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Core.Sale.WtSendBill.Validation
{
    /// <summary>
    /// Each instance validates only the entity given to its constructor, and every check reads that
    /// entity.
    /// </summary>
    public class WtSendBillDomainValidator : IWtSendBillDomainValidator, IDomainValidator
    {
        protected IDbContext IDbContext { get; set; }
        protected WtSendBillEntity WtSendBillEntity { get; set; }
        /// <summary>
        /// Shared helper that performs the generic checks, created in the constructor from the same
        /// IDbContext.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        public WtSendBillDomainValidator(IDbContext dbContext, WtSendBillEntity wtSendBillEntity)
        {
            this.IDbContext = dbContext;
            this.WtSendBillEntity = wtSendBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        #region IDomainValidator 成员

        /// <summary>
        /// Runs the save-time checks in a fixed order: header, details, footer, then
        /// BeforeSaveIndexValidate. A check that throws stops every later check.
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify, false);
            CheckBillEnd(true, true);
            BeforeSaveIndexValidate();
        }

        #region 单据表头验证
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            //验证账户状态、单据金额不能为负数、仓位无效就使用默认仓位
            ValidatorUtil.CheckValidateAccount();

            //单据编号验证
            if (!UserConfigSetting.BillCodeAllowRepeat && !(WtSendBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
            {
                // Reached only when repeated codes are not allowed and the bill is not a draft
                // with BillCodeCreateTime "2". Non-draft bills, and drafts with the repeat alert
                // on, take the plain or confirming check. Drafts with the alert off take the
                // automatic one. Example: Draft=true, AlertBillCodeRepeat=false →
                // CheckBillCodeWithAuto.
                if ((UserConfigSetting.AlertBillCodeRepeat && WtSendBillEntity.Draft) || !WtSendBillEntity.Draft)
                {
                    if (!UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(WtSendBillEntity.BillType, WtSendBillEntity.BillCode, WtSendBillEntity.BillNumberId);
                    }
                    else
                    {
                        //-2.网页版也能手动保存单据编号
                        ValidatorUtil.CheckBillCodeWithConfirm(WtSendBillEntity.BillType, WtSendBillEntity.BillCode, WtSendBillEntity.BillNumberId);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && WtSendBillEntity.Draft)
                    ValidatorUtil.CheckBillCodeWithAuto(WtSendBillEntity.BillType, WtSendBillEntity.BillCode, WtSendBillEntity.BillNumberId);
            }

            //验证启用分账套的单据日期
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(WtSendBillEntity.SID, WtSendBillEntity.IsIni, WtSendBillEntity.BillDate, WtSendBillEntity.Draft, WtSendBillEntity.BillType, 0);
        }
        #endregion

        #region 单据明细验证
        /// <summary>
        /// Virtual stock is checked only when the feature is on, VirtualStockBillType lists the
        /// bill type's numeric value, and DraftPosting contains the negated Draft flag as an int.
        /// Example: DraftPosting "1" with Draft=false gives "1", which matches, so a non-draft bill
        /// is checked; a draft gives "0" and is skipped.
        /// </summary>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //如果迷糊显示启用虚仓，并且单据类型适用，并且单据过账验证正式，才计算填写的数量
            if (UserConfigSetting.isVirtualStock && UserConfigSetting.VirtualStockBillType.Split(new char[] { ',' }).Contains(Convert.ToInt32(WtSendBillEntity.BillType).ToString()) &&
                UserConfigSetting.DraftPosting.Split(new char[] { ',' }).Contains(Convert.ToInt32(!Convert.ToBoolean(WtSendBillEntity.Draft)).ToString()) &&
                WtSendBillEntity.Details != null && WtSendBillEntity.Details.Count > 0)
            {
                // All rows are collected first so that CheckVirtualStock receives the whole bill
                // in one call.
                List<VirtualStockEntity> virtualStock = new List<VirtualStockEntity>();
                foreach (WtSendBillEntityDetail item in WtSendBillEntity.Details)
                {
                    ValidatorUtil.AppendVirtualToTable(virtualStock, item.KID, item.PID, item.ProduceDate, item.ValidDate, item.ItemID, item.GoodsNumber, item.CargoID, item.Qty, item.UID, item.MUID, item.GoodsCostPrice, item.OrderBillID);
                }
                ValidatorUtil.CheckVirtualStock(WtSendBillEntity.BillNumberId, (int)WtSendBillEntity.BillType, virtualStock);
            }

            //验证销售或采购客户类型最低折扣
            if (!WtSendBillEntity.IsIni)
                CheckBuyOrSaleMinDiscount();

            //通用的验证，如：折扣不能为负数、单价不能为负数等等
            //验证单红线数据明细项的数据合理性
            CheckCommonDetails();

            //验证序列号商品
            CheckSeriaDetails();

            //验证售价是否低于最低售价
            CheckPrice();
            // Runs last among the detail checks, so it is reached only when every earlier detail
            // check has passed.
            CheckOrder();
        }
        #endregion

        #region 单据表尾验证
        /// <summary>
        /// No footer rules exist, so this call does nothing.
        /// </summary>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {

        }
        #endregion

        //在保存之前执行
        public void BeforeSaveIndexValidate()
        {
            // Hands the bill's date, type, SID and opening flag to the shared pre-save check.
            ValidatorUtil.BeforeSaveIndexValidate(WtSendBillEntity.BillDate, WtSendBillEntity.BillType, WtSendBillEntity.SID,
                WtSendBillEntity.IsIni, -999);
        }

        /// <summary>
        /// 单据过账之前执行的验证
        /// <remarks>过账之前操作数据库，但是不允许修改过账日期以及过账标记</remarks>
        /// </summary>
        public void PassProcessValidation()
        {
            //过账之前的时候判断一次单据编号的合法性，有可能用户开启了手动保存单据编号的功能
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                // Drafts with BillCodeCreateTime "2" skip the code check at save time, so posting
                // is where such codes are confirmed. When repeats are allowed, nothing is checked
                // here.
                ValidatorUtil.CheckBillCodeWithConfirm(WtSendBillEntity.BillType, WtSendBillEntity.BillCode, WtSendBillEntity.BillNumberId);
            }
        }

        #endregion

        #region 私有函数

        #region 【验证销售或采购客户类型最低折扣】
        /// <summary>
        /// 【验证销售或采购客户类型最低折扣】
        /// <remarks>
        /// 库存执行
        /// </remarks>
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
            // Passed unchanged to GetMinDiscountByEmployee together with the session's employee
            // id.
            int BuyOrSale = 2;

            decimal objMinDiscount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, BuyOrSale);
            // With a minimum of zero the check ends at once and no row is inspected.
            if (objMinDiscount == 0) return;

            DataTable dt = ValidatorUtil.CreateMinDiscountTable();
            // Rows whose PriceSource is one of the membership, promotion, price-tracking or
            // advanced-price sources are exempt. Some sources are matched exactly and the others
            // by substring.
            foreach (WtSendBillEntityDetail detail in WtSendBillEntity.Details)
            {
                //会员折扣、促销活动、简易促销、价格跟踪、高级价格，则不进行折扣判断
                if (detail.PriceSource == "会员折扣" || detail.PriceSource == "会员价格" || detail.PriceSource == "促销活动"
                    || detail.PriceSource == "简易促销" || detail.PriceSource == "价格跟踪" || detail.PriceSource.Contains("高级价格") || detail.PriceSource.Contains("最近价跟踪"))
                {
                    continue;
                }

                // An offending row is added to the table instead of throwing, so one confirmation
                // lists every such row. Example: minimum 0.8, row discounts 0.75 and 0.9 → only
                // the 0.75 row is added, with its one-based row number.
                if (detail.Discount < objMinDiscount)
                {
                    #region //生成对比列对象
                    DataRow dr = dt.NewRow();
                    dr["RowIndex"] = detail.__RowIndex + 1;
                    dr["PtypeCode"] = detail.UserCode;
                    dr["PtypeFullName"] = detail.FullName;
                    dr["MinDiscount"] = DigitConfigSetting.FormaDigit(objMinDiscount, DigitType.Discount);
                    dr["Discount"] = DigitConfigSetting.FormaDigit(detail.Discount, DigitType.Discount);
                    dt.Rows.Add(dr);
                    #endregion
                }
            }

            //当记录集不为0，说明有低于折扣下限的行
            if (dt.Rows.Count > 0)
            {
                // Raises a confirmation that carries the table of offending rows, not a plain
                // error.
                BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.WithMinDiscountConfirm, dt);
            }
        }
        #endregion

        #region 验证单据明细项的数据合理性
        /// <summary>
        /// 【验证单据明细项的数据合理性】
        /// </summary>
        private void CheckCommonDetails()
        {
            // For every row: quantity above zero, no negative amount or price, and related amount
            // and price fields either all zero or all nonzero. Messages show row numbers as
            // __RowIndex + 1.
            foreach (WtSendBillEntityDetail detail in WtSendBillEntity.Details)
            {
                BillHandleResultException.ThrowError(detail.Qty <= 0, (string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", detail.__RowIndex + 1)));

                if (detail.Total < 0 || detail.Discount < 0 || detail.TaxTotal < 0)
                {
                    BillHandleResultException.ThrowError(
                        string.Format("单据第{0}行的商品，存在金额为负数的情况，请确认后重试！", detail.__RowIndex + 1));
                }

                if (detail.Price < 0 || detail.DiscountPrice < 0 || detail.TaxPrice < 0)
                {
                    BillHandleResultException.ThrowError(
                        string.Format("单据第{0}行的商品，存在价格为负数的情况，请确认后重试！", detail.__RowIndex + 1));
                }

                // With a discount, Total, DiscountTotal and TaxTotal must be all zero or all
                // nonzero, and the three prices must follow the same rule. Example: Total 100,
                // DiscountTotal 90, TaxTotal 0 fails the amount test.
                if (detail.Discount > 0)
                {
                    if (!(((detail.Total != 0) && (detail.DiscountTotal != 0) && (detail.TaxTotal != 0))
                        || (detail.Total == 0 && detail.DiscountTotal == 0 && detail.TaxTotal == 0)))
                    {
                        BillHandleResultException.ThrowError(
                            string.Format("单据第{0}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1));
                    }
                    if (!(((detail.Price != 0) && (detail.DiscountPrice != 0) && (detail.TaxPrice != 0))
                        || (detail.Price == 0 && detail.DiscountPrice == 0 && detail.TaxPrice == 0)))
                    {
                        BillHandleResultException.ThrowError(
                            string.Format("单据第{0}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1));
                    }
                }
                else
                {
                    // Negative discounts were rejected above, so here Discount is 0. Only the
                    // discounted and tax-inclusive values are paired, and Total and Price are not
                    // compared with them.
                    if (!(((detail.DiscountTotal != 0) && (detail.TaxTotal != 0))
                        || (detail.DiscountTotal == 0 && detail.TaxTotal == 0)))
                    {
                        BillHandleResultException.ThrowError(
                            string.Format("单据第{0}行的明细数据中，折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1));
                    }
                    if (!(((detail.DiscountPrice != 0) && (detail.TaxPrice != 0))
                        || (detail.DiscountPrice == 0 && detail.TaxPrice == 0)))
                    {
                        BillHandleResultException.ThrowError(
                            string.Format("单据第{0}行的明细数据中，折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1));
                    }
                }

                // The shared validator applies its own amount rules to the row.
                ValidatorUtil.CheckBuyAndSaleAmountValidator<WtSendBillEntityDetail>(detail, true);
            }
        }

        private void CheckPrice()
        {
            // Set and read only when LowSalePriceCheck is 2, 3 or 4. In that case each row
            // overwrites it before the comparison.
            decimal lowSalePrice = 0.0M;
            for (int i = 0; i < WtSendBillEntity.Details.Count; i++)
            {

                WtSendBillEntityDetail detail = WtSendBillEntity.Details[i];

                #region 获取最低售价

                if (UserConfigSetting.LowSalePriceCheck == 2 || UserConfigSetting.LowSalePriceCheck == 3 || UserConfigSetting.LowSalePriceCheck == 4)
                {
                    bool isPriceType = false;


                    // The pricetype flag on the bill's SID decides which price table is read. This
                    // lookup runs again for every row.
                    dynamic obj = IDbContext.QueryFirstOrDefault("SELECT pricetype FROM Bas_stype WHERE SID=@SID", new { SID = WtSendBillEntity.SID }, IDbContext.Transaction);

                    if (obj != null && Convert.ToBoolean(obj.pricetype))
                    {
                        isPriceType = true;
                    }

                    // Reads the base-unit minimum price for the product, from the per-SID table
                    // when pricetype is set. A missing row gives 0, and no non-negative price is
                    // below 0.
                    string sql = "select TOP 1 lowsaleprice from bas_ptype_price where PID=@PID and IsBaseUnitID=1";

                    if (isPriceType)
                    {
                        sql = "select TOP 1 lowsaleprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                    }

                    obj = IDbContext.QueryFirstOrDefault(sql, new { PID = detail.PID, SID = WtSendBillEntity.SID }, IDbContext.Transaction);

                    //获取该商品的最低售价
                    if (obj == null)
                        lowSalePrice = 0;
                    else
                        lowSalePrice = obj.lowsaleprice;
                }
                #endregion 获取最低售价

                string strlowSalePrice = string.Empty;
                // Without LIMIT_DEFAULT_LOWSALEPRICE the message shows "****" instead of the
                // minimum, while the comparison still uses the real value.
                if (!LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE)
                {
                    strlowSalePrice = "****";
                }
                if (strlowSalePrice != "****")
                {
                    strlowSalePrice = lowSalePrice.ToPriceDisplay();
                }

                //是否需要控制最低售价
                if (WtSendBillEntity.CheckIndex < i)
                {
                    // Only rows whose index is above CheckIndex are tested, and the confirmation
                    // carries i. Example: with CheckIndex 2, testing starts at row index 3.
                    string strMsg = "";

                    // PtypeTaxPreSalePrice chooses the tax-inclusive or the discounted price for
                    // the comparison. Example: DiscountPrice 8 against a minimum of 10 builds the
                    // message and raises a confirmation for that row.
                    decimal dclUnitPrice = UserConfigSetting.PtypeTaxPreSalePrice ? detail.TaxPrice : detail.DiscountPrice;
                    if (UserConfigSetting.LowSalePriceCheck == 2 || UserConfigSetting.LowSalePriceCheck == 3 || UserConfigSetting.LowSalePriceCheck == 4)
                    {
                        if (dclUnitPrice < lowSalePrice)
                        {
                            strMsg += string.Format("◆ 售价（ {0}  元）低于最低售价（ {1}  元）！\n\n",
                                dclUnitPrice.ToPriceDisplay(), strlowSalePrice);
                        }
                    }

                    BillHandleResultException.ThrowConfirmWithSkip(strMsg != string.Empty, string.Format("单据第{0}行商品【{1}】：\n\n{2}", detail.__RowIndex + 1, detail.FullName, strMsg), MsgType.WithBillConfirm, i);
                }
            }
        }

        //检查订单状态
        private void CheckOrder()
        {
            // Rows with OrderBillID 0 or less reference no order and skip both order tests.
            var msg = "";

            var values = "";
            var i = 0;


            foreach (var detail in WtSendBillEntity.Details)
            {
                // A line that references an order must find its Bill_OrderBill row, or the whole
                // check fails before the stop-status test.
                var checkdr = IDbContext.QueryFirstOrDefault("SELECT TOP 1 1 FROM Bill_OrderBill WHERE ID=@orderid", new { orderid = detail.OrderBillID }, IDbContext.Transaction);
                if (detail.OrderBillID > 0 && checkdr == null)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品引用的订单记录已被删除或修改，请确认后重试！", detail.__RowIndex + 1));
                }
                if (detail.OrderBillID > 0)
                {
                    SqlDbParameters parm = new SqlDbParameters();
                    parm.Add("@billType", WtSendBillEntity.BillType);
                    parm.Add("@orderid", detail.OrderBillID);

                    // The integer Execute returns is read as a status. A result of 2 throws at
                    // once, 1 records the row, and any other value passes.
                    var num = IDbContext.Execute("Web_CheckOrderBillIsStop", parm, IDbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
                    if (num == 2)
                    {
                        BillHandleResultException.ThrowError("调用的单据已被中止，请确认后重试！");
                    }
                    else if (num == 1)
                    {
                        // Builds a comma-separated list of one-based rows. For example, rows at
                        // index 1 and 4 give "2,5". The counter i only decides whether a comma is
                        // needed.
                        if (i != 0) values += ",";
                        values += (detail.__RowIndex + 1);
                        i++;
                    }
                }
            }

            // After the loop, one error names every recorded row.
            if (values != "")
            {
                msg = "行数为";
                msg += values;
                msg += "的明细已被中止！\r\n";
                BillHandleResultException.ThrowError(msg);
            }
        }

        #endregion 验证单据明细项的数据合理性

        private void CheckSeriaDetails()
        {

            bool IsDefaultMutil = false;
            foreach (var detail in WtSendBillEntity.Details)
            {
                // IsDefaultMutil is recomputed for each row and is true when MUID equals UID. The
                // shared serial-number check receives it together with the row's quantity.
                IsDefaultMutil = (detail.MUID == detail.UID) ? true : false;
                ValidatorUtil.CheckSeriaDetails(WtSendBillEntity.IsIni, WtSendBillEntity.Draft, WtSendBillEntity.BillType, detail.PID, detail.FullName,
                    detail.Serial, detail.__RowIndex, IsDefaultMutil, detail.Qty);
            }
        }

        #endregion
    }
}
