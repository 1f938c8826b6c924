/*
 * Checks a purchase-return bill before it is saved or posted, reporting failures through
 * BillHandleResultException. The checks read the bill held by the instance. ProcessValidation runs
 * these checks in order: header rules, detail-row rules, the supplier match, footer money rules,
 * and the header-change check. PassProcessValidation, CheckVirtualStock and
 * ValidateVirtualStockAfterSave are separate entry points that callers invoke on their own. Most
 * checks are switched by UserConfigSetting and LimitSetting values. Shared work goes to a
 * CommonDomainValidator built on the same IDbContext, while a few checks query Bas_PType directly
 * inside that context's current transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TelriDor;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Buy.BuyBackBill.Domain;
using TelriDor.Web.Config;
using TelriDor.Web.Models.Bill;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyBackBill.Validation
{
    /// <summary>
    /// 采购退货单校验点
    /// </summary>
    public class BuyBackBillDomainValidator : IBuyBackBillDomainValidator, IDomainValidator
    {
        /// <summary>
        /// Context for the direct Bas_PType queries, which pass its Transaction so they run inside
        /// the same transaction as the rest of the save.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// The bill under validation; every check reads its header fields and Details rows, and
        /// none of the checks here assign to it.
        /// </summary>
        protected BuyBackBillEntity BuyBackBillEntity { get; set; }

        protected CommonDomainValidator ValidatorUtil { get; set; }

        public BuyBackBillDomainValidator(IDbContext dbContext, BuyBackBillEntity buyBackBillEntity)
        {
            IDbContext = dbContext;
            BuyBackBillEntity = buyBackBillEntity;
            // The shared validator receives the same context this class uses.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 常规校验 单据过账调用
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            #region 单据前面
            // The order sets which failure the user meets first: header rules, then row rules,
            // then the supplier match, then footer money rules, and the header-change check last.
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify, false);
            CheckBuybillProviderEqualPtypeProvider();
            #endregion
            CheckBillEnd(true, true);
            #region 单据后面
            BeforeSaveIndexValidate();
            #endregion
        }

        /// <summary>
        /// 表头-商品表供货商与基础资料商品供货商检验
        /// </summary>
        private void CheckBuybillProviderEqualPtypeProvider()
        {
            // Active only when the setting equals "1"; each detail row then costs one query.
            if (UserConfigSetting.BuybillProviderEqualPtypeProvider == "1")
            {
                foreach (var item in BuyBackBillEntity.Details)
                {
                    var parms = new SqlDbParameters();
                    parms.Add("@PID", item.PID);
                    parms.Add("@DealBID", BuyBackBillEntity.DealBID);
                    // A row matches when its product has a BID above zero that differs from the
                    // bill's DealBID. Products with BID zero or below never block the bill.
                    var sqlstr = "SELECT PID FROM Bas_PType WHERE PID = @PID AND BID> 0 AND BID<> @DealBID";
                    var purpid = this.IDbContext.QueryFirstOrDefault(sqlstr, parms,this.IDbContext.Transaction);

                    // The message names no row, so the user is not told which product differs.
                    if (purpid != null)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据表头供货商和商品设置供货商不一致，不能过账，请确认后重试！"));
                    }
                }
            }
        }

        /// <summary>
        /// 检验表头
        /// </summary>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            ValidatorUtil.CheckValidateAccount();

            //BillCode 检验
            if (!UserConfigSetting.BillCodeAllowRepeat && !(BuyBackBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))//是否允许连续录单
            {
                // Reached only when repeats are not allowed and the bill is not a draft under
                // BillCodeCreateTime "2"; PassProcessValidation covers that case. Because && binds
                // tighter than ||, this condition is read as (alert on and draft) or not draft.
                // Every non-draft bill and every alerted draft take this branch. A draft without
                // the alert falls to the auto branch, whose condition is then always true.
                if (UserConfigSetting.AlertBillCodeRepeat && BuyBackBillEntity.Draft || !BuyBackBillEntity.Draft)//开启提示，检查单据号是否存在
                {
                    if (!UserConfigSetting.IfBillCode)//系统允许直接报错
                    {
                        ValidatorUtil.CheckBillCode(BuyBackBillEntity.BillType, BuyBackBillEntity.BillCode, BuyBackBillEntity.BillNumberID);
                    }
                    else//提示强行保存
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(BuyBackBillEntity.BillType, BuyBackBillEntity.BillCode, BuyBackBillEntity.BillNumberID);                        
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && BuyBackBillEntity.Draft)
                {
                    ValidatorUtil.CheckBillCodeWithAuto(BuyBackBillEntity.BillType, BuyBackBillEntity.BillCode, BuyBackBillEntity.BillNumberID);
                }
            }
            //带出或手工返回的科目值校验
            ValidatorUtil.CheckAcItems(BuyBackBillEntity.ARAPACID, BuyBackBillEntity.SID);

            ValidatorUtil.CheckCid(BuyBackBillEntity.ARAPACID, BuyBackBillEntity.SID, BuyBackBillEntity.CID);
            //#7213已开禁止录入本期之前单据时单据日期错误，在修改其他信息时导致不能过账.进入下面方法
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(BuyBackBillEntity.SID, BuyBackBillEntity.IsIni, BuyBackBillEntity.BillDate, BuyBackBillEntity.Draft,BuyBackBillEntity.BillType);
            //检查广宣品是否来自于自产
            ValidatorUtil.CheckIsiniBill(BuyBackBillEntity.IsIni, BuyBackBillEntity.SID,BuyBackBillEntity.BillNumberID, BuyBackBillEntity.BillType);
            //折扣率\折扣金额 
            ValidatorUtil.CheckDiscount(BuyBackBillEntity.BillType, BuyBackBillEntity.Discount);
        }

        /// <summary>
        /// 是否是进销单导入录单
        /// </summary>
        /// <returns>结果</returns>
        private bool IsBillImport()
        {
            // Only IsImport equal to 1 counts as imported; any other value, including 0, is
            // treated as a normally entered bill.
            return BuyBackBillEntity.IsImport == 1;
        }

        /// <summary>
        /// 是否存在非移动加权商品
        /// </summary>
        private void CheckNonWAPType()
        {
            // Runs one query per row. A row fails when its product's CostingMethod is anything
            // other than 0 or 2, and the reported row number adds one to the zero-based
            // __RowIndex.
            foreach (var item in BuyBackBillEntity.Details)
            {
                var querySql = "SELECT FullName FROM Bas_PType WHERE PID=@PID AND CostingMethod NOT IN (0,2) ";
                var value = IDbContext.QueryFirstOrDefault(querySql, new { PID = item.PID }, (this.IDbContext).Transaction);

                if (value != null)
                    BillHandleResultException.ThrowError(string.Format("单据第[{0}]行中存在不是移动加权/全月平均的商品，不能全面修改，请确认后重试！", item.__RowIndex + 1));
            }
        }

        /// <summary>
        /// 检验表身
        /// </summary>
        public void CheckBillDetails(bool IsCruxDataModify,bool IsPreSaveCheck)
        {
            // Under full modification, rows whose products fail the costing-method rule are
            // rejected first.
            if (BuyBackBillEntity.IsAllModify)
            {
                CheckNonWAPType();
            }
            CheckCommonDetails();
            // Opening (IsIni) bills skip the minimum-discount check.
            if (!BuyBackBillEntity.IsIni) CheckBuyOrSaleMinDiscount();
            CheckSeriaDetails(); 

            // Imported bills skip both the date comparison with the source purchase bills and the
            // stock check.
            if (!IsBillImport())
            {
                CheckBillDate();//初始化录入时已经判断了录入时间>供应链启用时间
            }
            
            if (!IsBillImport())
            {
                // Stock is checked for ordinary edits, and under full modification only when core
                // data changed; for example, IsAllModify true with IsCoreDataModify false skips
                // it.
                if (!BuyBackBillEntity.IsAllModify || (BuyBackBillEntity.IsAllModify  && BuyBackBillEntity.IsCoreDataModify))
                {
                    CheckStockQty();//采购退货单普通录单时对非负库存进行检查，过账和保存可能会触发,当是进销单录单、全面修改时不检查
                }
            }
        }

        /// <summary>
        /// 检验表尾
        /// </summary>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Footer checks work on the computed totals: preference money first, then payment
            // against the bill amount, then the rate.
            ValidatorUtil.CheckPreferenceMoney(BuyBackBillEntity.PreferenceMoney, BuyBackBillEntity.NPreferenceMoney, BuyBackBillEntity.Maker);
            //采购相关的单据计算结果出来后，需要验证总金额、收付款金额、返利金额的正负关系，如果不成立，需要提示错误！
            CheckOutOfPayMoney();
            ValidatorUtil.CheckRate(BuyBackBillEntity.Rate, BuyBackBillEntity.TotalMoney, BuyBackBillEntity.NTotalMoney, BuyBackBillEntity.TotalInMoney, BuyBackBillEntity.NTotalInMoney);
        }

        /// <summary>
        /// 检验表头 过账、反过账、保存统一调用的方法 用于检查值的变化
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // Forwards the header date, type, SID, opening flag and import type to the shared
            // change check; ProcessValidation calls this last.
            ValidatorUtil.BeforeSaveIndexValidate(BuyBackBillEntity.BillDate,BuyBackBillEntity.BillType,BuyBackBillEntity.SID,BuyBackBillEntity.IsIni, BuyBackBillEntity.ImportType); 
        }

        /// <summary>
        /// 过账相关校验
        /// </summary>
        public void PassProcessValidation()
        {
            // Covers the draft case that CheckBillIndex skips. With BillCodeCreateTime "2" and no
            // repeats allowed, the code is checked with confirmation at posting time.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(BuyBackBillEntity.BillType, BuyBackBillEntity.BillCode, BuyBackBillEntity.BillNumberID);
            }
        }

        /// <summary>
        /// 虚拟库存检讼
        /// </summary>
        public void CheckVirtualStock()
        {
            // Runs only when virtual stock is on and the bill type's integer value appears in the
            // comma-separated VirtualStockBillType list. DraftPosting must also list the bill's
            // state as Convert.ToInt32(!Draft): "0" for a draft, "1" otherwise, so DraftPosting
            // "1" checks only non-draft bills. Bills with no rows or with SkipVirtualStock set are
            // skipped.
            if (UserConfigSetting.isVirtualStock && UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)BuyBackBillEntity.BillType).ToString())
            && UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(BuyBackBillEntity.Draft)).ToString())
            && BuyBackBillEntity.Details != null
            && BuyBackBillEntity.Details.Count > 0
            && !BuyBackBillEntity.SkipVirtualStock)
            {
                List<VirtualStockEntity> virtualStockEntityList = new List<VirtualStockEntity>();
                foreach (var item in BuyBackBillEntity.Details)
                {
                    // Every row is appended, gift and zero-quantity rows included, and the whole
                    // list is checked in one call for the bill.
                    ValidatorUtil.AppendVirtualToTable(virtualStockEntityList, item.KID, item.PID,
                        item.ProduceDate, item.ValidDate, item.ItemID,
                        item.GoodsNumber, item.CargoID, item.Qty, item.UID,
                        item.MUID, item.GoodsCostPrice, -1);//退货-负数
                }
                ValidatorUtil.CheckVirtualStock(BuyBackBillEntity.BillNumberID, (int)BuyBackBillEntity.BillType, virtualStockEntityList);
            }
        }

         /// <summary>
         /// Uses the same gate and row list as CheckVirtualStock, but also excludes opening (IsIni)
         /// bills and hands the list to CheckVirtualStockAfterSave.
         /// </summary>
         public void ValidateVirtualStockAfterSave()
        {
            if (UserConfigSetting.isVirtualStock && UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)BuyBackBillEntity.BillType).ToString())
            && UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(BuyBackBillEntity.Draft)).ToString())
            && !BuyBackBillEntity.IsIni&& BuyBackBillEntity.Details != null
            && BuyBackBillEntity.Details.Count > 0
            && !BuyBackBillEntity.SkipVirtualStock)
            {
                List<VirtualStockEntity> virtualStockEntityList = new List<VirtualStockEntity>();
                foreach (var item in BuyBackBillEntity.Details)
                {
                    ValidatorUtil.AppendVirtualToTable(virtualStockEntityList, item.KID, item.PID,
                        item.ProduceDate, item.ValidDate, item.ItemID,
                        item.GoodsNumber, item.CargoID, item.Qty, item.UID,
                        item.MUID, item.GoodsCostPrice, -1);//退货-负数
                }
                ValidatorUtil.CheckVirtualStockAfterSave(BuyBackBillEntity.BillNumberID, (int)BuyBackBillEntity.BillType, virtualStockEntityList);
            }
        }

        #region 其他检验

        /// <summary>
        /// 超付款检验
        /// </summary>
        private void CheckOutOfPayMoney()
        {
            // Opening bills, and a PaymentSreceived setting of 1, bypass this rule entirely.
            if (BuyBackBillEntity.IsIni) return;
            if(UserConfigSetting.PaymentSreceived==1)return;
            // A zero total takes this positive branch. Example: NTotalMoney 100, NTotalInMoney 80
            // and NPreferenceMoney 30 give 100 - 80 - 30 = -10. That is below zero, so payment
            // plus preference exceeds the bill and it is reported.
            if (BuyBackBillEntity.NTotalMoney >= 0)
            {
                //采购 正 || 退货 负--
                BillHandleResultException.ThrowError(BuyBackBillEntity.NTotalInMoney < 0, "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");

                if (BuyBackBillEntity.NTotalMoney - BuyBackBillEntity.NTotalInMoney - BuyBackBillEntity.NPreferenceMoney < Decimal.Zero)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                }
            }
            else
            {
                //采购 正 || 退货 负
                BillHandleResultException.ThrowError(BuyBackBillEntity.NTotalInMoney > Decimal.Zero, "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");

                // Mirror rule for negative totals. NTotalMoney -100, NTotalInMoney -90 and
                // NPreferenceMoney -20 give -100 + 90 + 20 = 10, which is above zero and reported.
                // With NTotalInMoney -60 the result is -20 and the bill passes.
                if (BuyBackBillEntity.NTotalMoney - BuyBackBillEntity.NTotalInMoney - BuyBackBillEntity.NPreferenceMoney > Decimal.Zero)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// 表身通用的检验
        /// </summary>
        private void CheckCommonDetails()
        {
            // Gift rows are reported whenever the limit disallows gifts, whatever their quantity;
            // all later rules apply only to rows with MQty above zero.
            foreach (var item in BuyBackBillEntity.Details)
            {
                //应该有此检验2014-2-21 12:05
                if (Convert.ToBoolean(item.IsGift) && !LimitSetting.LIMIT_BUY_ALLOW_INPUTGIT)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第[{0}]行中存在赠品商品，请确认后重试！", item.__RowIndex + 1));
                }
                if (item.MQty > 0)
                {
                    // Non-gift rows need every foreign price and amount field nonzero, unless the
                    // limit allows zero prices.
                    if (!Convert.ToBoolean(item.IsGift) && !LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO)
                    {
                        if (item.NMPrice == 0 || item.NTotal == 0 || item.NDiscountTotal == 0 || item.NMDiscountPrice == 0 || item.NMTaxPrice == 0 || item.NTaxTotal == 0)
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第[{0}]行商品的单价或金额为零，请确认后重试！", item.__RowIndex + 1));
                        }
                    }
                    // Qty must itself be positive, even though the row was selected by MQty.
                    BillHandleResultException.ThrowError(item.Qty <= 0, string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", item.__RowIndex + 1));
                    if (item.Total < 0 || item.Discount < 0 || item.TaxTotal < 0)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在金额为负数的情况，请确认后重试！", item.__RowIndex + 1));
                    }
                    if (item.Price < 0 || item.DiscountPrice < 0 || item.TaxPrice < 0)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在价格为负数的情况，请确认后重试！", item.__RowIndex + 1));
                    }
                    // With a discount, the three amounts must be all zero or all nonzero, and
                    // likewise the three prices. Example: Total 10, DiscountTotal 0, TaxTotal 10
                    // is mixed and reported.
                    if (item.Discount > 0)
                    {
                        if (!(item.Total != 0 && item.DiscountTotal != 0 && item.TaxTotal != 0) && !(item.Total == 0 && item.DiscountTotal == 0 && item.TaxTotal == 0))
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", item.__RowIndex + 1));
                        }
                        if (!(item.Price != 0 && item.DiscountPrice != 0 && item.TaxPrice != 0) && !(item.Price == 0 && item.DiscountPrice == 0 && item.TaxPrice == 0))
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", item.__RowIndex + 1));
                        }
                    }
                    else
                    {
                        // When Discount is zero or below, only the discounted and tax-inclusive
                        // values are compared, so Total and Price are not checked here.
                        if (!(item.DiscountTotal != 0 && item.TaxTotal != 0) && !(item.DiscountTotal == 0 && item.TaxTotal == 0))
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", item.__RowIndex + 1));
                        }
                        if (!(item.DiscountPrice != 0 && item.TaxPrice != 0) && !(item.DiscountPrice == 0 && item.TaxPrice == 0))
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，折后单价 或 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", item.__RowIndex + 1));
                        }
                    }
                    //商品检验: 保本价 返利
                    ValidatorUtil.CheckBuyAndSaleAmountValidator<BuyBackBillDetailEntity>(item, false);
                }
            }
        }

        /// <summary>
        /// 采购网单 表身 最低折扣校验
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
           int type = 1; //供应链入库传1
           decimal discount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, type);
            //如果值为零就不检查了 直接退出
           if (discount == 0) return;

            // Offending rows are gathered into one table so the user confirms them together
            // instead of row by row.
            System.Data.DataTable dt = ValidatorUtil.CreateMinDiscountTable();
            for (int i = 0; i < BuyBackBillEntity.Details.Count; i++)
            {
                var item = BuyBackBillEntity.Details[i];
                //会员折扣、会员价格、简易促销和促销、高级价格的不检查
                if (item.PriceSource == "会员折扣" || item.PriceSource == "会员价格" || item.PriceSource == "促销活动" 
                    || item.PriceSource == "简易促销" || item.PriceSource == "价格跟踪" || item.PriceSource.Contains("高级价格") || item.PriceSource.Contains("最近价跟踪"))
                    continue;

                // The comparison is strict: a Discount equal to the floor passes, while a floor of
                // 0.8 with a Discount of 0.75 adds a row.
                if (item.Discount < discount)
                {
                    DataRow row = dt.NewRow();
                    // RowIndex is shown one-based, and both discounts are formatted with the
                    // discount digit setting.
                    row["RowIndex"] = item.__RowIndex+1;
                    row["PtypeCode"] = item.UserCode;

                    row["PtypeFullName"] = item.FullName;
                    row["MinDiscount"] = DigitConfigSetting.FormaDigit(discount, DigitType.Discount);
                    row["Discount"] = DigitConfigSetting.FormaDigit(item.Discount, DigitType.Discount);
                    dt.Rows.Add(row);
                }
            }
            if (dt.Rows.Count > 0)
            {
                BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.WithMinDiscountConfirm, dt);
            }
        }

        /// <summary>
        /// 条码检查
        /// </summary>
        private void CheckSeriaDetails()
        {
            bool IsBarCode = false;
            foreach (var item in BuyBackBillEntity.Details)
            {
                // A row counts as barcode-level when its MUID equals its UID. The shared serial
                // check also receives the bill's opening, draft and type flags.
                IsBarCode = item.MUID == item.UID ? true : false;
                ValidatorUtil.CheckSeriaDetails(BuyBackBillEntity.IsIni, BuyBackBillEntity.Draft, BuyBackBillEntity.BillType, item.PID, item.FullName, item.Serial, item.__RowIndex, IsBarCode, item.Qty);
            }
        }

        /// <summary>
        /// 检查退货单据日期>关联入库单据录单日期
        /// </summary>
        private void CheckBillDate()
        {
            foreach (var item in BuyBackBillEntity.Details)
            {
                // Only rows linked to a source bill (OldBillNumberID above zero) are compared
                // against that bill's date in Bill_BuyIndex. The result of CheckOldBillDate
                // decides whether the error is raised.
                if (item.OldBillNumberID > 0)
                {
                    BillHandleResultException.ThrowError(ValidatorUtil.CheckOldBillDate("Bill_BuyIndex", item.OldBillNumberID, BuyBackBillEntity.BillDate), string.Format("采购退货单录单日期必须大于采购入库单录单日期，请确认后重试！"));
                }
            }
        }

        /// <summary>
        /// 检查非负库存
        /// </summary>
        private void CheckStockQty()
        {
            //草稿单据不做检查
            if (BuyBackBillEntity.Draft)
                return;

            // Drafts have returned before this point. Each row becomes one alarm entry carrying
            // its product, warehouse, quantity and display fields.
            var stockAlarmEntitys = new List<StockAlarmEntity>();
            foreach (var item in BuyBackBillEntity.Details)
            {
                stockAlarmEntitys.Add(new StockAlarmEntity
                {
                    PID = item.PID,
                    KID = item.KID,
                    Qty = item.Qty,
                    RowIndex = item.__RowIndex,
                    FullName = item.FullName,
                    UserCode = item.UserCode
                });
            }

            //采购退货 进销单库存不足时不提示
            var stockAlarmList = ValidatorUtil.GetStockAlarmExList(0,
                                        BuyBackBillEntity.BillNumberID,
                                        BuyBackBillEntity.BillType,
                                        stockAlarmEntitys,
                                        1);
        
            // The alarm is raised only when entries come back and CheckIndex is -1; any other
            // CheckIndex value lets the bill pass without this confirmation. The list is converted
            // to a table for display.
            if (stockAlarmList != null && stockAlarmList.Count > 0 && BuyBackBillEntity.CheckIndex == -1)
            {
                BillHandleResultException.ThrowConfirmWithDtSkip(true,"", MsgType.WithAlarmStock, stockAlarmList.ToDataTable(), -999);
            }
        }
        #endregion 其他检验
    }
}
