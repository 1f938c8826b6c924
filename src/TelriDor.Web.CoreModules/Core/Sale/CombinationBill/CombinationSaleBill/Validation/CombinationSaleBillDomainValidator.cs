/*
 * Validates a combination sales bill before it is saved or posted. Every check reads the one bill
 * entity handed to the constructor and goes through a CommonDomainValidator built on the same
 * database context. The header and code-number checks run first, then row checks, then totals,
 * payment, credit and VIP checks. Problems go to BillHandleResultException either as plain errors
 * or as confirms that carry a skip index. CheckIndex on the bill gates the per-row and credit
 * confirms, so that many checks fire only for positions past it.
 */
using System.Collections.Generic;
using System.Data;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBill.Domain;
using TelriDor.Web.Languages;
using TelriDor.Web.Models.Bill;
using System;
using Galbenia;
using System.Linq;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBill.Validation
{
    /// <summary>
    /// 组合销售单校验
    /// </summary>
    public class CombinationSaleBillDomainValidator:ICombinationSaleBillDomainValidator
    {
        /// <summary>
        /// The bill under validation, set once in the constructor. Every check reads its header
        /// fields and its Details rows.
        /// </summary>
        protected CombinationSaleBillEntity CombinationSaleBillEntity { get; set; }
        /// <summary>
        /// Shared helper that runs the generic bill checks. It is built from the same database
        /// context as this validator.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }
        /// <summary>
        /// Used for the direct SQL lookups in CheckPrice and CheckOrder. Each query passes this
        /// context's Transaction, so the reads run inside the same transaction as the save.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        public CombinationSaleBillDomainValidator(IDbContext dbContext, CombinationSaleBillEntity combinationSaleBillEntity)
        {
            IDbContext = dbContext;
            this.CombinationSaleBillEntity = combinationSaleBillEntity;
            // A fresh CommonDomainValidator is created per validator instance and bound to the
            // same dbContext, so its lookups and this class's queries share one connection and
            // transaction.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        /// <summary>
        /// Full pre-save pass: header, then rows, then totals, then the final index check. A
        /// failure in an earlier step stops the later ones from running.
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            this.CheckBillIndex(IsCruxDataModify);
            this.CheckBillDetails(IsCruxDataModify, false);
            this.CheckBillEnd(true, true);
            this.BeforeSaveIndexValidate();
        }
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            this.ValidatorUtil.CheckValidateAccount();
            // Code checks run only when duplicate codes are forbidden. They are also skipped for a
            // draft when BillCodeCreateTime is "2"; in that case PassProcessValidation checks the
            // code later.
            if (!UserConfigSetting.BillCodeAllowRepeat && (!CombinationSaleBillEntity.Draft || !(UserConfigSetting.BillCodeCreateTime == "2")))
            {
                // A posted bill, or a draft with repeat alerts on, gets the strict or
                // confirm-style check depending on IfBillCode.
                if (UserConfigSetting.AlertBillCodeRepeat && CombinationSaleBillEntity.Draft || !CombinationSaleBillEntity.Draft)
                {
                    if (!UserConfigSetting.IfBillCode)
                    {
                        this.ValidatorUtil.CheckBillCode(CombinationSaleBillEntity.BillType, CombinationSaleBillEntity.BillCode, CombinationSaleBillEntity.BillNumberId);
                    }
                    else
                    {
                        this.ValidatorUtil.CheckBillCodeWithConfirm(CombinationSaleBillEntity.BillType, CombinationSaleBillEntity.BillCode, CombinationSaleBillEntity.BillNumberId);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && CombinationSaleBillEntity.Draft)
                {
                    this.ValidatorUtil.CheckBillCodeWithAuto(CombinationSaleBillEntity.BillType, CombinationSaleBillEntity.BillCode, CombinationSaleBillEntity.BillNumberId);
                }
            }
            // The account, customer, branch date, opening-balance and discount checks run
            // regardless of the code-check settings above.
            this.ValidatorUtil.CheckAcItems(CombinationSaleBillEntity.ARAPACID, CombinationSaleBillEntity.SID);
            this.ValidatorUtil.CheckCid(CombinationSaleBillEntity.ARAPACID, CombinationSaleBillEntity.SID, CombinationSaleBillEntity.CID);
            this.ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(CombinationSaleBillEntity.SID, CombinationSaleBillEntity.IsIni, CombinationSaleBillEntity.BillDate, CombinationSaleBillEntity.Draft, CombinationSaleBillEntity.BillType);
            this.ValidatorUtil.CheckIsiniBill(CombinationSaleBillEntity.IsIni, CombinationSaleBillEntity.SID, CombinationSaleBillEntity.BillNumberId, CombinationSaleBillEntity.BillType);
            this.ValidatorUtil.CheckDiscount(CombinationSaleBillEntity.BillType, CombinationSaleBillEntity.Discount);
        }
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Rows that reference an order are checked for stopped orders before any virtual stock
            // or price work is done.
            this.CheckOrderBillIsStop();
            // Virtual stock applies only when four things hold. The bill type's number must appear
            // in the comma list VirtualStockBillType. The DraftPosting list must contain "1" for a
            // posted bill or "0" for a draft (!Draft converted to 0 or 1). The bill must not be an
            // opening bill, and it must have rows unless SkipVirtualStock is set. For example,
            // DraftPosting "0,1" covers both drafts and posted bills.
            if (UserConfigSetting.isVirtualStock &&
                UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)CombinationSaleBillEntity.BillType).ToString()) && UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(CombinationSaleBillEntity.Draft)).ToString()) &&
                !CombinationSaleBillEntity.IsIni && CombinationSaleBillEntity.Details != null && CombinationSaleBillEntity.Details.Count > 0 && !CombinationSaleBillEntity.SkipVirtualStock)
            {
                // Each row contributes its warehouse, product, batch, dates, free item, location,
                // quantity, units, cost and order link. The whole list is then checked in one
                // call.
                List<VirtualStockEntity> virtualStockList = new List<VirtualStockEntity>();
                foreach (CombinationSaleBillDetailEntity detail in CombinationSaleBillEntity.Details)
                {
                    ValidatorUtil.AppendVirtualToTable(virtualStockList, detail.KID, detail.PID, detail.ProduceDate, detail.ValidDate, detail.ItemID, detail.GoodsNumber, detail.CargoID, detail.Qty, detail.UID, detail.MUID, detail.GoodsCostPrice, detail.OrderBillID);
                }
                this.ValidatorUtil.CheckVirtualStock(CombinationSaleBillEntity.BillNumberId, (int)CombinationSaleBillEntity.BillType, virtualStockList);
            }
            // The minimum-discount check is skipped for opening bills. The other row checks always
            // run, in this order.
            if (!CombinationSaleBillEntity.IsIni) CheckBuyOrSaleMinDiscount();
            CheckCommonDetails();
            CheckSeriaDetails();
            CheckPrice();
            CheckStockQty();
            CheckOrder();
        }
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Checks the preferential amount against the bill's maker. Then it checks that payment
            // does not exceed the total, then rate consistency, credit limit and VIP rules.
            this.ValidatorUtil.CheckPreferenceMoney(CombinationSaleBillEntity.PreferenceMoney, CombinationSaleBillEntity.NPreferenceMoney, CombinationSaleBillEntity.Maker);
            CheckOutOfPayMoney();
            this.ValidatorUtil.CheckRate(CombinationSaleBillEntity.Rate, CombinationSaleBillEntity.TotalMoney, CombinationSaleBillEntity.NTotalMoney, CombinationSaleBillEntity.TotalInMoney, CombinationSaleBillEntity.NTotalInMoney);
            CheckArLimit();
            VipValidation();
        }
        public void BeforeSaveIndexValidate()
        {
            // Delegates the date, bill type, branch and opening-flag check to the shared helper.
            this.ValidatorUtil.BeforeSaveIndexValidate(CombinationSaleBillEntity.BillDate, CombinationSaleBillEntity.BillType, CombinationSaleBillEntity.SID, CombinationSaleBillEntity.IsIni);
        }
        /// <summary>
        /// Runs at the pass step. When codes are created at that step (BillCodeCreateTime "2") and
        /// repeats are forbidden, the code is confirmed here, because CheckBillIndex skipped it for
        /// such drafts.
        /// </summary>
        public void PassProcessValidation()
        {
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(CombinationSaleBillEntity.BillType, CombinationSaleBillEntity.BillCode, CombinationSaleBillEntity.BillNumberId);
            }
            // VIP checks run here only when neither of the two combination-sale limit flags is
            // set. ProcessValidation always runs them through CheckBillEnd.
            if (!LimitSetting.LIMIT_COMBINATION_SALE_BILL && !LimitSetting.LIMIT_COMBINATION_SALE_MODIFY)
            {
                VipValidation();
            }
        }
        /// <summary>
        /// Checks that the VIP card applies to the branch and that the settlement account fits the
        /// VIP card. It also checks the card number against the bill date and the stored-value
        /// payment against NTotalInMoney.
        /// </summary>
        public void VipValidation()
        {
            this.ValidatorUtil.CheckVipApplyStype(CombinationSaleBillEntity.VipId, CombinationSaleBillEntity.SID);
            this.ValidatorUtil.VipCardIsSysBaseAccount(CombinationSaleBillEntity.MultAType, CombinationSaleBillEntity.CID);
            this.ValidatorUtil.CheckVipCardNo(CombinationSaleBillEntity.VipId, CombinationSaleBillEntity.BillDate);
            this.ValidatorUtil.CheckVipCz(true, CombinationSaleBillEntity.NTotalInMoney, CombinationSaleBillEntity.MultAType, CombinationSaleBillEntity.AID, CombinationSaleBillEntity.SID);
        }

        /// <summary>
        /// Required-field checks for the promotion path: header fields first, then every row.
        /// </summary>
        public void DoPromoCheckFilter()
        {
            doPromoBillHeadCheck();
            doPromoBillDetailCheck();
        }

        /// <summary>
        /// A zero id counts as "not filled" for branch, department, handler, trading unit,
        /// settlement unit and outbound warehouse. Empty strings count as missing for the code and
        /// date.
        /// </summary>
        public void doPromoBillHeadCheck()
        {
            BillHandleResultException.ThrowError(string.IsNullOrEmpty(CombinationSaleBillEntity.BillCode), "单据编号不能为空！");
            BillHandleResultException.ThrowError(string.IsNullOrEmpty(CombinationSaleBillEntity.BillDate), "单据日期不能为空！");
            BillHandleResultException.ThrowError(CombinationSaleBillEntity.SID == 0, "分支机构不能为空！");
            BillHandleResultException.ThrowError(CombinationSaleBillEntity.DID == 0, "部门不能为空！");
            BillHandleResultException.ThrowError(CombinationSaleBillEntity.EID == 0, "经手人不能为空！");
            BillHandleResultException.ThrowError(CombinationSaleBillEntity.DealBID == 0, "往来单位不能为空！");
            BillHandleResultException.ThrowError(CombinationSaleBillEntity.BID == 0, "结算单位不能为空！");
            BillHandleResultException.ThrowError(CombinationSaleBillEntity.KOutID == 0, "出库仓库不能为空！");
        }

        public void doPromoBillDetailCheck()
        {
            // A bill with no rows is rejected before the row loop. Each message names the row by
            // __RowIndex + 1, so row 0 is shown as row 1.
            BillHandleResultException.ThrowError(CombinationSaleBillEntity.Details.Count == 0, "没有填写出库商品！");
            foreach (CombinationSaleBillDetailEntity detail in CombinationSaleBillEntity.Details)
            {
                string cortexCode = string.Format("第{0}行商品没有填写", (detail.__RowIndex + 1));
                BillHandleResultException.ThrowError(string.IsNullOrEmpty(detail.FullName), cortexCode + "商品！");
                BillHandleResultException.ThrowError(detail.KID == 0, cortexCode + "仓库！");
                BillHandleResultException.ThrowError(detail.Qty == 0, cortexCode + "数量！");
                BillHandleResultException.ThrowError(detail.Price == 0, cortexCode + "单价！");
                // Discount may be zero here but not negative. Quantity, price, float quantity and
                // float unit rate must all be non-zero.
                BillHandleResultException.ThrowError((detail.Discount < 0), cortexCode + "扣率,且系统要求大于等于0！");
                BillHandleResultException.ThrowError(detail.FloatQty == 0, cortexCode + "浮动单位数量！");
                BillHandleResultException.ThrowError(detail.FloatUnitRate == 0, cortexCode + "浮动单位换算率！");
                // Remarks longer than 255 characters are rejected; null or empty remarks pass.
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(detail.Remarks) && detail.Remarks.Length > 255, cortexCode + "或者明细备注超过长度！");

                // Cargo location and batch number become required only when the matching settings
                // are on.
                if (UserConfigSetting.mngcargospace)
                {
                    BillHandleResultException.ThrowError(detail.CargoID == 0, cortexCode + "出库货位！");
                }
                if (UserConfigSetting.IfUseGoodsNumber)
                {
                    BillHandleResultException.ThrowError(string.IsNullOrEmpty(detail.GoodsNumber), cortexCode + "批号！");
                }
                if (UserConfigSetting.mngSerial && detail.IfSerial == 1)
                {
                    // Serial numbers are stored as one string split on 'я'. An empty string counts
                    // as zero serials. Three segments pass only when Qty is 3.
                    decimal serialLength = string.IsNullOrEmpty(detail.Serial) ? 0 : detail.Serial.Split('я').Length;
                    BillHandleResultException.ThrowError(detail.Qty != serialLength, string.Format("第{0}行商品的序列号必须和数量相等！", (detail.__RowIndex + 1)));
                }
                if (UserConfigSetting.IsFreeItem)
                {
                    if (detail.ItemID == 0)
                    {
                        // When free items are managed and the row has no free item (ItemID 0), the
                        // error fires if the bill's PayTag is empty.
                        BillHandleResultException.ThrowError(string.IsNullOrEmpty(CombinationSaleBillEntity.PayTag) && CombinationSaleBillEntity.PayTag != "0", cortexCode + "自由项！");
                    }
                }
            }
        }
        /// <summary>
        /// Repeats the virtual stock row build from CheckBillDetails under the same conditions, but
        /// calls the after-save variant of the check. Use it after the bill rows are written.
        /// </summary>
        public void ValidateVirtualStockAfterSave()
        {
            if (UserConfigSetting.isVirtualStock &&
                UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)CombinationSaleBillEntity.BillType).ToString()) && UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(CombinationSaleBillEntity.Draft)).ToString()) &&
                !CombinationSaleBillEntity.IsIni && CombinationSaleBillEntity.Details != null && CombinationSaleBillEntity.Details.Count > 0 && !CombinationSaleBillEntity.SkipVirtualStock)
            {
                List<VirtualStockEntity> virtualStockList = new List<VirtualStockEntity>();
                foreach (CombinationSaleBillDetailEntity detail in CombinationSaleBillEntity.Details)
                {
                    ValidatorUtil.AppendVirtualToTable(virtualStockList, detail.KID, detail.PID, detail.ProduceDate, detail.ValidDate, detail.ItemID, detail.GoodsNumber, detail.CargoID, detail.Qty, detail.UID, detail.MUID, detail.GoodsCostPrice, detail.OrderBillID);
                }
                this.ValidatorUtil.CheckVirtualStockAfterSave(CombinationSaleBillEntity.BillNumberId, (int)CombinationSaleBillEntity.BillType, virtualStockList);
            }
        }
        private void CheckOutOfPayMoney()
        {
            // Opening bills are skipped, and so is everything when PaymentSreceived is 1.
            if (CombinationSaleBillEntity.IsIni || UserConfigSetting.PaymentSreceived == 1) return;
            // For a non-negative total, received money must be at least zero and total − received
            // − preference must stay at or above zero. For example, 100 − 90 − 20 = −10 fails.
            if (CombinationSaleBillEntity.NTotalMoney >= 0)
            {
                BillHandleResultException.ThrowError(CombinationSaleBillEntity.NTotalInMoney < 0, "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");
                if (CombinationSaleBillEntity.NTotalMoney - CombinationSaleBillEntity.NTotalInMoney - CombinationSaleBillEntity.NPreferenceMoney < 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                }
            }
            else
            {
                BillHandleResultException.ThrowError(CombinationSaleBillEntity.NTotalInMoney > 0, "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");
                if (CombinationSaleBillEntity.NTotalMoney - CombinationSaleBillEntity.NTotalInMoney - CombinationSaleBillEntity.NPreferenceMoney > 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                }
            }
        }
        private void CheckBuyOrSaleMinDiscount()
        {
            // The minimum discount is looked up for the current session employee. A result of 0
            // means no lower limit, so the method returns early.
            int bs = 2;
            decimal minDiscount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, bs);
            if (minDiscount == 0) return;

            // All offending rows go into one table, so the user gets a single confirm listing
            // every row rather than one prompt per row.
            DataTable dtCheck = ValidatorUtil.CreateMinDiscountTable();
            for (int i = 0; i < CombinationSaleBillEntity.Details.Count; i++)
            {
                CombinationSaleBillDetailEntity dr = CombinationSaleBillEntity.Details[i];
                // Promotion rows are exempt. With a minimum of 0.8, a row discounted to 0.7 is
                // listed and one at 0.8 is not.
                if (dr.Discount < minDiscount && !dr.IfPromotion)
                {
                    DataRow row = dtCheck.NewRow();
                    row["RowIndex"] = dr.__RowIndex + 1;
                    row["PtypeCode"] = dr.UserCode;
                    row["PtypeFullName"] = dr.FullName;
                    row["MinDiscount"] = DigitConfigSetting.FormaDigit(minDiscount, DigitType.Discount);
                    row["Discount"] = DigitConfigSetting.FormaDigit(dr.Discount, DigitType.Discount);
                    dtCheck.Rows.Add(row);
                }
            }
            if (dtCheck.Rows.Count > 0)
            {
                BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.WithMinDiscountConfirm, dtCheck);
            }
        }

        private void CheckCommonDetails()
        {
            foreach (CombinationSaleBillDetailEntity dr in CombinationSaleBillEntity.Details)
            {
                // Quantity must be strictly positive here, even though the promotion check above
                // only forbids zero.
                BillHandleResultException.ThrowError(dr.Qty <= 0, string.Format("单据第{0}行的商品，数量不能为 {1} 或负数，请确认后重试！", (dr.__RowIndex + 1), 0));
                // Negative amounts or prices are rejected outright before the zero/non-zero
                // consistency rules below.
                if ((dr.Total < 0) || (dr.Discount < 0) || (dr.TaxTotal < 0))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在金额为负数的情况，请确认后重试！", (dr.__RowIndex + 1)));
                }
                if ((dr.NMPrice < 0) || (dr.NMDiscountPrice < 0) || (dr.NMTaxPrice < 0))
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在价格为负数的情况，请确认后重试！", (dr.__RowIndex + 1)));
                }
                // With a positive discount, Total, DiscountTotal and TaxTotal must be all zero or
                // all non-zero. For example, 50, 0, 50 fails. The same rule applies to the three
                // prices.
                if (dr.Discount > 0)
                {
                    if (((dr.Total == 0) || (dr.DiscountTotal == 0) || (dr.TaxTotal == 0)) && ((dr.Total != 0 || dr.DiscountTotal != 0) || dr.TaxTotal != 0))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", (dr.__RowIndex + 1)));
                    }
                    if (((dr.NMPrice == 0) || (dr.NMDiscountPrice == 0) || (dr.NMTaxPrice == 0)) && ((dr.NMPrice != 0 || dr.NMDiscountPrice != 0) || dr.NMTaxPrice != 0))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", (dr.__RowIndex + 1)));
                    }
                }
                else
                {
                    if (((dr.DiscountTotal == 0) || (dr.TaxTotal == 0)) && ((dr.DiscountTotal != 0 || dr.TaxTotal != 0)))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", (dr.__RowIndex + 1)));
                    }
                    if (((dr.NMDiscountPrice == 0) || (dr.NMTaxPrice == 0)) && ((dr.NMDiscountPrice != 0 || dr.NMTaxPrice != 0)))
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", (dr.__RowIndex + 1)));
                    }
                }
                // The amount checks in the shared helper run last for each row, after the local
                // sign and zero rules.
                ValidatorUtil.CheckBuyAndSaleAmountValidator(dr, true);
            }
        }
        private void CheckPrice()
        {
            decimal costPrice = 0;
            decimal lowSalePrice = 0;
            string sCostPrice = string.Empty;
            string sRecPrice = string.Empty;
            // Without the view permission, the cost or recent purchase price is shown as "****". A
            // masked string is never overwritten in the loop below.
            if (!LimitSetting.LIMIT_CHECKCOSTPRICE)
            {
                sCostPrice = "****";
            }
            if (!LimitSetting.LIMIT_CHECKRECPRICE)
            {
                sRecPrice = "****";
            }

            for (int i = 0; i < CombinationSaleBillEntity.Details.Count; i++)
            {
                CombinationSaleBillDetailEntity dr = CombinationSaleBillEntity.Details[i];

                #region 成本价
                // Except when Costing is 3, cost is the stock average for this product and
                // warehouse: SUM(CostTotal)/SUM(QTY). A zero quantity sum gives NULL and then 0.
                // For example, 300 / 20 gives 15. When Costing is 3, the row's own GoodsCostPrice
                // is used.
                if (UserConfigSetting.Costing != 3)
                {
                    var costPriceEntity = IDbContext.QueryFirstOrDefault("SELECT TOP 1 CostPrice = CAST(ISNULL(CAST(SUM(CostTotal) AS NUMERIC(24,10))/CASE WHEN SUM(QTY)=0 THEN NULL ELSE SUM(QTY) END,0) AS numeric(24,10)) FROM Main_GoodsStocks WHERE PID=@PID and KID=@KID", new { PID = dr.PID, KID = dr.KID }, IDbContext.Transaction);
                    costPrice = costPriceEntity == null ? 0 : (decimal)costPriceEntity.CostPrice;
                }
                else
                {
                    costPrice = dr.GoodsCostPrice;
                }
                #endregion

                #region 自由价下限检查
                // The lower cost-price limit is enforced only when posting, and never for gift
                // rows.
                if (!this.CombinationSaleBillEntity.Draft && !dr.IsGift)
                {
                    ValidatorUtil.ValidLowerCostPrice(dr.IsGift, dr.GoodsCostPrice, dr.NMDiscountPrice, dr.PID, dr.KID, dr.FullName, dr.CostingMethod, costPrice, "过账");
                }
                #endregion

                // The minimum sale price is read only for LowSalePriceCheck values 2, 3 or 4. It
                // comes from the per-branch price table when the branch's pricetype flag is true,
                // otherwise from the general price table. Both read the base-unit row.
                if (UserConfigSetting.LowSalePriceCheck == 2 || UserConfigSetting.LowSalePriceCheck == 3 || UserConfigSetting.LowSalePriceCheck == 4)
                {
                    #region 最低售价
                    bool pricetypeIsSpecial = false;
                    var stypeEntity = IDbContext.QueryFirstOrDefault("SELECT pricetype FROM Bas_stype WHERE SID=@SID", new { SID = CombinationSaleBillEntity.SID }, IDbContext.Transaction);
                    if (stypeEntity != null)
                    {
                        pricetypeIsSpecial = Convert.ToBoolean(stypeEntity.pricetype);
                    }
                    string pricesql = "select TOP 1 lowsaleprice from bas_ptype_price where PID=@PID and IsBaseUnitID=1";
                    if (pricetypeIsSpecial)
                    {
                        pricesql = "select TOP 1 lowsaleprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                    }
                    var loweredPriceEntity = IDbContext.QueryFirstOrDefault(pricesql, new { PID = dr.PID, SID = CombinationSaleBillEntity.SID }, IDbContext.Transaction);
                    lowSalePrice = loweredPriceEntity == null ? 0 : (decimal)loweredPriceEntity.lowsaleprice;
                    #endregion
                }

                string priceSalePrice = string.Empty;
                // The displayed minimum price is masked when the user lacks that permission;
                // otherwise it is the formatted lowSalePrice.
                if (!LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE)
                {
                    priceSalePrice = "****";
                }
                if (priceSalePrice != "****")
                {
                    priceSalePrice = lowSalePrice.ToPriceDisplay();
                }

                #region 最近进货价
                decimal recAppraisalPrice = 0;
                // The recent purchase price is read per branch, product and unit from the RecPrice
                // column. It stays 0 when there is no branch or no matching row.
                if (CombinationSaleBillEntity.SID > 0)
                {
                    string sqlStr = "SELECT TOP 1 RecPrice,RecAppraisalPrice FROM Bas_PType_STypePrice WHERE SID=@SID AND PID=@PID AND UID=@UID";
                    var ptypeletypepriceEntity = IDbContext.QueryFirstOrDefault(sqlStr, new { SID = CombinationSaleBillEntity.SID, PID = dr.PID, UID = dr.UID }, IDbContext.Transaction);
                    if (ptypeletypepriceEntity != null)
                        recAppraisalPrice = (decimal)ptypeletypepriceEntity.RecPrice;
                }
                #endregion

                if (sCostPrice != "****") sCostPrice = costPrice.ToPriceDisplay();
                if (sRecPrice != "****") sRecPrice = recAppraisalPrice.ToPriceDisplay();

                // Only rows whose index is above CheckIndex are checked. Each confirm passes its
                // row index i as the skip value.
                if (CombinationSaleBillEntity.CheckIndex < (i))
                {
                    string checkCostPrice = "";
                    string checkLowSalePrice = "";
                    // The price compared with the minimum depends on LowControlPrice: 0 uses
                    // Price, 1 uses DiscountPrice, and any other value uses TaxPrice. The message
                    // label follows the same choice.
                    decimal price = (UserConfigSetting.LowControlPrice == 0 ? dr.Price : (UserConfigSetting.LowControlPrice == 1 ? dr.DiscountPrice : dr.TaxPrice));
                    // Zero-quantity rows are exempt when NoNeedQtySave is on. Promotion and gift
                    // rows never get the minimum-price message.
                    if ((UserConfigSetting.LowSalePriceCheck == 2 || UserConfigSetting.LowSalePriceCheck == 3 || UserConfigSetting.LowSalePriceCheck == 4) && price < lowSalePrice && !(dr.Qty.Equals(decimal.Zero) && UserConfigSetting.NoNeedQtySave))
                    {
                        if (!dr.IfPromotion && !dr.IsGift)
                        {
                            checkLowSalePrice += string.Format("◆ {2}（ {0}  元）低于最低售价（ {1}  元）！\n\n", price.ToPriceDisplay(), priceSalePrice, UserConfigSetting.LowControlPrice == 0 ? "销售单价" : (UserConfigSetting.LowControlPrice == 1 ? "折后单价" : "含税单价"));
                        }
                    }
                    BillHandleResultException.ThrowConfirmWithSkip(checkLowSalePrice != string.Empty, string.Format("单据第{0}行商品【{1}】：\n\n{2}", (dr.__RowIndex + 1), dr.FullName, checkLowSalePrice), MsgType.WithBillConfirm, i);
                    // The cost and purchase-price alerts are skipped for gifts and service
                    // products. Their messages are collected into one confirm per row.
                    if (!dr.IsGift && !ValidatorUtil.IsServicePType(Convert.ToInt32(dr.PID)))
                    {
                        if (costPrice < 0)
                        {
                            // A cost of exactly −1 on a draft under Costing 3 raises no alert. Any
                            // other negative cost is reported only when SaleCostPriceUnderZeroAert
                            // is set.
                            if (CombinationSaleBillEntity.Draft && UserConfigSetting.Costing == 3 && costPrice == -1)
                            {
                                checkCostPrice += string.Empty;
                            }
                            else
                            {
                                if (UserConfigSetting.SaleCostPriceUnderZeroAert)
                                    checkCostPrice += string.Format("◆ 成本价（ {0}  元）为负！  \n\n", sCostPrice);
                            }
                        }
                        // The below-cost alert fires when UnderCostPriceAlert is off and the
                        // discounted price is under the cost found above.
                        if (!UserConfigSetting.UnderCostPriceAlert && (dr.NMDiscountPrice < costPrice) && !(dr.Qty.Equals(decimal.Zero) && UserConfigSetting.NoNeedQtySave))
                        {
                            checkCostPrice += string.Format("◆ 售价（ {0}  元）低于成本价（ {1}  元）！\n\n", dr.NMDiscountPrice.ToPriceDisplay(), sCostPrice);
                        }
                        if (UserConfigSetting.AlertSalePriceUnderRecPrice && dr.MDiscountPrice < recAppraisalPrice && !(dr.Qty.Equals(decimal.Zero) && UserConfigSetting.NoNeedQtySave))
                        {
                            checkCostPrice += string.Format("◆ 售价（ {0}  元）低于该商品最近进价（ {1}  元）！\n\n", dr.NMDiscountPrice.ToPriceDisplay(), sRecPrice);
                        }
                    }
                    BillHandleResultException.ThrowConfirmWithSkip(checkCostPrice != string.Empty, string.Format("单据第{0}行商品【{1}】：\n\n{2}", (dr.__RowIndex + 1), dr.FullName, checkCostPrice), MsgType.WithBillConfirm, i);
                }

                // Unless LIMIT_SALE_NOTGIFT_PRICEZERO is granted, a non-gift row with a zero
                // NMPrice is an error. Zero-quantity rows allowed by NoNeedQtySave are exempt.
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && !(dr.Qty.Equals(decimal.Zero) && UserConfigSetting.NoNeedQtySave))
                {
                    BillHandleResultException.ThrowError((!dr.IsGift) && dr.NMPrice == 0, "非赠品商品单价不能为0！");
                }
            }
        }
        private void CheckStockQty()
        {
            // Stock checks run only for posted bills. The per-row confirm needs both a message and
            // dialogResult set to true by the shared helper through the ref argument.
            if (!CombinationSaleBillEntity.Draft)
            {
                for (int i = 0; i < CombinationSaleBillEntity.Details.Count; i++)
                {
                    if (CombinationSaleBillEntity.CheckIndex < i)
                    {
                        CombinationSaleBillDetailEntity dr = CombinationSaleBillEntity.Details[i];
                        string checkUnderGoodsStocks = string.Empty;
                        bool dialogResult = false;
                        if (UserConfigSetting.AlertSalePriceUnderGoodsStocks)
                        {
                            checkUnderGoodsStocks = ValidatorUtil.CheckUnderGoodsStocks(dr.CostingMethod, CombinationSaleBillEntity.IsIni, dr.PID, dr.KID, dr.Qty, ref dialogResult);
                        }
                        BillHandleResultException.ThrowConfirmWithSkip(checkUnderGoodsStocks != string.Empty && dialogResult, string.Format("单据第{0}行商品【{1}】：\n\n{2}", (dr.__RowIndex + 1), dr.FullName, checkUnderGoodsStocks), MsgType.WithBillConfirm, i);
                    }
                }
            }
            // Every row is sent to the stock alarm lookup with its zero-based __RowIndex, unlike
            // the one-based row numbers in the messages.
            if (!CombinationSaleBillEntity.Draft)
            {
                List<StockAlarmEntity> list = new List<StockAlarmEntity>();
                foreach (CombinationSaleBillDetailEntity dr in CombinationSaleBillEntity.Details)
                {
                    list.Add(new StockAlarmEntity()
                    {
                        PID = dr.PID,
                        KID = dr.KID,
                        Qty = dr.Qty,
                        RowIndex = dr.__RowIndex,
                        FullName = dr.FullName,
                        UserCode = dr.UserCode
                    });
                }
                List<StockAlarmEntity> WarningInfos = ValidatorUtil.GetStockAlarmExList(CombinationSaleBillEntity.ModifyAuditBill, CombinationSaleBillEntity.BillNumberId, CombinationSaleBillEntity.BillType, list, 1);
                // The alarm confirm is raised only when CheckIndex is −1, meaning no confirm has
                // been skipped yet. It passes −999 as its skip value.
                if (WarningInfos != null && WarningInfos.Count > 0 && CombinationSaleBillEntity.CheckIndex == -1)
                {
                    BillHandleResultException.ThrowConfirmWithDtSkip(true, string.Empty, MsgType.WithAlarmStock, WarningInfos.ToDataTable(), -999);
                }
            }
        }
        private void CheckOrder()
        {
            // Order checks apply only to posted bills. An OrderBillID of −1 marks a row that does
            // not reference an order.
            if (!CombinationSaleBillEntity.Draft)
            {
                foreach (CombinationSaleBillDetailEntity dr in CombinationSaleBillEntity.Details)
                {
                    // With OrderToSaleBillAudit on, every row must reference an order, or posting
                    // is refused.
                    if (UserConfigSetting.OrderToSaleBillAudit)
                    {
                        BillHandleResultException.ThrowError(dr.OrderBillID == -1, string.Format("当前系统配置中设置了“只有通过引用订单的销售出库单才允许过账”   \n\n单据第 [{0}] 行商品【{1}】不是引用订单的记录，请删除该记录后继续！", (dr.__RowIndex + 1), dr.FullName));
                    }
                    if (dr.OrderBillID != -1)
                    {
                        // The referenced order detail must still exist in
                        // Bill_Combin_OrderBillDetail.
                        var orderDetailEntity = IDbContext.QueryFirstOrDefault("SELECT TOP 1 1 FROM Bill_Combin_OrderBillDetail WHERE ID=@orderid", new { orderid = dr.OrderBillID }, IDbContext.Transaction);
                        if (orderDetailEntity == null)
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品引用的订单记录已被删除或修改，请确认后重试！", (dr.__RowIndex + 1)));
                        }
                    }
                    if (UserConfigSetting.CheckSaleQty)
                    {
                        // Quantities are summed over every row that references the same order. For
                        // example, rows with 3 and 5 against order 7 give 8, which is compared
                        // with the order's uncompleted quantity. Each of those rows repeats the
                        // same comparison.
                        if (dr.OrderBillID != -1)
                        {
                            decimal sumQty = 0;
                            foreach (CombinationSaleBillDetailEntity list in CombinationSaleBillEntity.Details)
                            {
                                if (list.OrderBillID == dr.OrderBillID)
                                {
                                    sumQty += list.Qty;
                                }
                            }

                            decimal unQty = ValidatorUtil.GetUncompletedQty(CombinationSaleBillEntity.BillType, dr.OrderBillID);
                            string msg = string.Empty;
                            bool result = ValidatorUtil.ControlQtyCondition(CombinationSaleBillEntity.BillType, sumQty, unQty, out msg);
                            // The message text comes back from ControlQtyCondition through msg and
                            // is inserted into the error.
                            BillHandleResultException.ThrowError(!result, string.Format("第【{0}】行商品【{1}】销售数量【{2}】未完成订单数量，不能过账！", (dr.__RowIndex + 1), dr.FullName, msg));
                        }
                    }
                }
            }
        }
        private void CheckSeriaDetails()
        {
            bool isFirstUnit = false;
            foreach (CombinationSaleBillDetailEntity dr in CombinationSaleBillEntity.Details)
            {
                // A row counts as being in its first unit when MUID equals UID. That flag goes to
                // the shared serial-number check together with the row's quantity.
                isFirstUnit = (dr.MUID != dr.UID ? false : true);
                ValidatorUtil.CheckSeriaDetails(CombinationSaleBillEntity.IsIni, CombinationSaleBillEntity.Draft, CombinationSaleBillEntity.BillType, dr.PID, dr.FullName, dr.Serial, dr.__RowIndex, isFirstUnit, dr.Qty, false, false, false, false);
            }
        }
        private void CheckArLimit()
        {
            decimal arValue = 0;
            decimal arCredit = 0;
            // The settlement unit's current receivable and credit limit are loaded by ref before
            // the comparison.
            ValidatorUtil.AchieveARValue(CombinationSaleBillEntity.BID, CombinationSaleBillEntity.SID, ref arValue, ref arCredit);
            // Details.Count * 3 is used as the skip value for this confirm, which is past any row
            // index. For example, 4 rows give 12. Once CheckIndex equals it, the credit check is
            // skipped.
            if (!(CombinationSaleBillEntity.CheckIndex == CombinationSaleBillEntity.Details.Count * 3))
            {
                // Projected receivable = bill total + existing receivable − received − preference.
                // For example, 300 + 500 − 100 − 0 = 700, which exceeds a credit limit of 600.
                decimal totalSum = CombinationSaleBillEntity.TotalMoney + arValue - CombinationSaleBillEntity.TotalInMoney - CombinationSaleBillEntity.PreferenceMoney;
                // If the user holds the over-credit permission for this action (save for drafts,
                // pass for posted bills), the overrun is a skippable confirm. Otherwise it is a
                // hard error naming the action. A negative credit value and opening bills never
                // trigger either.
                if (CombinationSaleBillEntity.Draft && LimitSetting.LIMIT_OVER_CREDIT_SALEBILL_SAVE || !CombinationSaleBillEntity.Draft && LimitSetting.LIMIT_OVER_CREDIT_SALEBILL_PASS)
                {
                    BillHandleResultException.ThrowConfirmWithSkip(arCredit >= 0 && totalSum > arCredit && !CombinationSaleBillEntity.IsIni, string.Format("本张单据如果过账，那么对结算单位的应收金额（{0} 元）将超过他的信用额度（{1}）！\n\n",
                                      totalSum.ToTotalDiaplay(),
                                      arCredit.ToTotalDiaplay()),
                                      MsgType.WithBillConfirm, CombinationSaleBillEntity.Details.Count * 3);
                }
                else
                {
                    if (arCredit >= 0 && totalSum > arCredit && !CombinationSaleBillEntity.IsIni)
                    {
                        BillHandleResultException.ThrowError(string.Format("本张单据如果过账，那么对结算单位的应收金额（{0} 元）将超过他的信用额度（{1}）！\n\n {2}操作将被取消，退回到单据编辑页面",
                            totalSum.ToTotalDiaplay(),
                            arCredit.ToTotalDiaplay(),
                            (CombinationSaleBillEntity.Draft ? "保存" : "过账" )));
                    }
                }
            }
        }
        /// <summary>
        /// Collects only rows with an OrderBillID above zero, with their zero-based row index. The
        /// shared helper is called only when at least one such row exists.
        /// </summary>
        private void CheckOrderBillIsStop()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("RowIndex");
            dt.Columns.Add("OrderID");
            foreach (CombinationSaleBillDetailEntity dr in CombinationSaleBillEntity.Details)
            {
                if (dr.OrderBillID > 0)
                {
                    DataRow row = dt.NewRow();
                    row["RowIndex"] = dr.__RowIndex;
                    row["OrderID"] = dr.OrderBillID;
                    dt.Rows.Add(row);
                }
            }
            if (dt.Rows.Count > 0)
            {
                ValidatorUtil.CheckOrderBillIsStop((int)CombinationSaleBillEntity.BillType, dt);
            }
        }

        /// <summary>
        /// Under Costing 4, rows get a cost check only when PromotCost is non-zero, the cost was
        /// not entered by hand, and CostingMethod is 0 or 2. The check call is made even when no
        /// row qualifies.
        /// </summary>
        private void ValidateCostPrice()
        {
            if (UserConfigSetting.Costing == 4)
            {
                List<CostPriceEntity> costList = new List<CostPriceEntity>();
                foreach (CombinationSaleBillDetailEntity dr in CombinationSaleBillEntity.Details)
                {
                    if (!dr.IsInputCostPrice && (dr.CostingMethod == 0 || dr.CostingMethod == 2) && UserConfigSetting.PromotCost != 0)
                    {
                        ValidatorUtil.AppendCostPriceToTable(costList, dr.KID, dr.PID, dr.ProduceDate, dr.ValidDate, dr.ItemID, dr.GoodsNumber, dr.CargoID, 1);
                    }
                }
                ValidatorUtil.ValidateCostPrice(costList, CombinationSaleBillEntity.BillNumberId, CombinationSaleBillEntity.BillType, CombinationSaleBillEntity.SID, CombinationSaleBillEntity.BillDate);
            }
            else if ((UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 2) &&
                    UserConfigSetting.PromotCost != 0 && CombinationSaleBillEntity.Details != null && CombinationSaleBillEntity.Details.Count > 0)
            {
                List<CostPriceEntity> costList = new List<CostPriceEntity>();
                foreach (CombinationSaleBillDetailEntity dr in CombinationSaleBillEntity.Details)
                {
                    if (!dr.IsInputCostPrice)
                    {
                        ValidatorUtil.AppendCostPriceToTable(costList, dr.KID, dr.PID, dr.ProduceDate, dr.ValidDate, dr.ItemID, dr.GoodsNumber, dr.CargoID, 1);
                    }
                }
                ValidatorUtil.ValidateCostPrice(costList, CombinationSaleBillEntity.BillNumberId, CombinationSaleBillEntity.BillType, CombinationSaleBillEntity.SID, CombinationSaleBillEntity.BillDate);
            }
        }
    }
}
