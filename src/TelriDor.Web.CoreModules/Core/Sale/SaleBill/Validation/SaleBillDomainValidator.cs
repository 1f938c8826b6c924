/*
 * Validates one sale bill, held in a SaleBillEntity, when it is saved, posted or changed after
 * audit. ProcessValidation and ProcessAuditValidation run header checks first: account, bill code,
 * branch, currency, dates and discount. Line checks follow (costing method, orders, kits, serials,
 * prices, stock), then totals checks (payments, credit limit, membership card). Most work is
 * delegated to a CommonDomainValidator built on the same IDbContext, and the class adds its own
 * SQL lookups. Problems go through BillHandleResultException, either as errors or as confirmations
 * that carry a skip index, which CheckIndex on the entity is later compared with.
 */
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBill.Validation
{
    /// <summary>
    /// Every check reads the bill passed to the constructor, and IsBillImport can set its IsImport
    /// flag, so an instance is tied to that one bill.
    /// </summary>
    public class SaleBillDomainValidator : ISaleBillDomainValidator, IDomainValidator
    {
        /// <summary>
        /// Used directly for the lookups this class runs itself; every such query passes
        /// IDbContext.Transaction along with its parameters.
        /// </summary>
        protected IDbContext IDbContext { get; set; } = null!;//DbContext
        protected SaleBillEntity SaleBillEntity { get; set; } = null!;
        /// <summary>
        /// Created in the constructor from the same context, so ValidatorUtil's checks and this
        /// class's own queries use one IDbContext.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; } = null!;   //抽出的公共类
        /// <summary>
        /// Both arguments are stored as given; the one CommonDomainValidator instance built here
        /// serves every check in the class.
        /// </summary>
        public SaleBillDomainValidator(IDbContext dbContext, SaleBillEntity saleBillEntity)
        {
            IDbContext = dbContext;
            SaleBillEntity = saleBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// Save-time entry point. Header problems surface before line problems, and line problems
        /// before totals; the closing-period check runs last. IsCruxDataModify and IsPreSaveCheck
        /// mostly matter for bills with IsAllModify set, where they decide whether line and totals
        /// checks repeat. They also decide whether CheckOrder compares quantities with the order.
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify, IsPreSaveCheck);
            CheckBillEnd(IsCruxDataModify, IsPreSaveCheck);
            BeforeModifySaveIndexValidate();
        }


        /// <summary>
        /// Header checks. The account check comes first, and CheckCredence is added for full-modify
        /// bills. Bill-code uniqueness follows the user settings; account items, currency, branch
        /// date, opening-bill status and the header discount come after it.
        /// </summary>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            ValidatorUtil.CheckValidateAccount();
            if (SaleBillEntity.IsAllModify)
            {
                ValidatorUtil.CheckCredence(SaleBillEntity.BillNumberId, (int)SaleBillEntity.BillType, SaleBillEntity.BillCode);
            }
            // Duplicate codes are checked only when repeats are disallowed. A draft is left out
            // when BillCodeCreateTime is "2", and PassProcessValidation covers that case at
            // posting. A posting enters this block whatever BillCodeCreateTime is.
            if (!UserConfigSetting.BillCodeAllowRepeat && (!SaleBillEntity.Draft || UserConfigSetting.BillCodeCreateTime != "2"))
            {
                // Postings, and drafts with AlertBillCodeRepeat on, use the plain or the
                // confirming check, as chosen by IfBillCode. A draft with AlertBillCodeRepeat off
                // goes to CheckBillCodeWithAuto instead. Example: Draft true, AlertBillCodeRepeat
                // false and BillCodeCreateTime "1" take the auto branch.
                if (UserConfigSetting.AlertBillCodeRepeat && SaleBillEntity.Draft || !SaleBillEntity.Draft)
                {
                    if (!UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(SaleBillEntity.BillType, SaleBillEntity.BillCode, SaleBillEntity.BillNumberId);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(SaleBillEntity.BillType, SaleBillEntity.BillCode, SaleBillEntity.BillNumberId);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && SaleBillEntity.Draft)
                {
                    ValidatorUtil.CheckBillCodeWithAuto(SaleBillEntity.BillType, SaleBillEntity.BillCode, SaleBillEntity.BillNumberId);
                }
            }
            ValidatorUtil.CheckAcItems(SaleBillEntity.ARAPACID, SaleBillEntity.SID);
            ValidatorUtil.CheckCid(SaleBillEntity.ARAPACID, SaleBillEntity.SID, SaleBillEntity.CID);
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(SaleBillEntity.SID, SaleBillEntity.IsIni, SaleBillEntity.BillDate, SaleBillEntity.Draft, SaleBillEntity.BillType);
            // CheckIsiniBill is skipped when ModifyAuditBill is 1; BeforeProcessAuditValidation
            // runs it without that condition.
            if (SaleBillEntity.ModifyAuditBill != 1)
            {
                ValidatorUtil.CheckIsiniBill(SaleBillEntity.IsIni, SaleBillEntity.SID, SaleBillEntity.BillNumberId, SaleBillEntity.BillType);
            }
            ValidatorUtil.CheckDiscount(SaleBillEntity.BillType, SaleBillEntity.Discount);
        }

        /// <summary>
        /// Reports whether the bill counts as imported, and marks it so as a side effect. An
        /// ImportType of 1030 on a bill with BillNumberId 0 or below sets IsImport to 1. Nothing
        /// here clears the flag, so later calls during the same validation return true. A bill with
        /// a positive id is judged by IsImport alone.
        /// </summary>
        private bool IsBillImport()
        {
            if (SaleBillEntity.ImportType == 1030 && SaleBillEntity.BillNumberId <= 0)
            {
                // 本次保存销售出库单才是导入，出库单后续保存操作按正常流程处理
                SaleBillEntity.IsImport = 1;
            }

            return SaleBillEntity.IsImport == 1;
        }
        /// <summary>
        /// Line checks. The repeated gate (not IsAllModify, or IsAllModify with IsCruxDataModify
        /// and not IsPreSaveCheck) always lets ordinary bills through. A full-modify bill passes
        /// only when key data changed outside the pre-save pass. Example: true, true, true gives
        /// false, so orders, discounts, serials, prices and stock are not rechecked.
        /// </summary>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            if (SaleBillEntity.IsAllModify)
            {
                // CheckNonWAPType runs for every full-modify bill, imported or not, before
                // anything else in this method.
                CheckNonWAPType();
            }
            if (!IsBillImport())
            {
                if (!SaleBillEntity.IsAllModify || (SaleBillEntity.IsAllModify && IsCruxDataModify && !IsPreSaveCheck))
                {
                    CheckOrderBillIsStop();
                    // Opening (IsIni) bills skip the minimum-discount check.
                    if (!SaleBillEntity.IsIni) CheckBuyOrSaleMinDiscount();
                }
            }
            if (!SaleBillEntity.IsAllModify || (SaleBillEntity.IsAllModify && IsCruxDataModify && !IsPreSaveCheck))
            {
                // Unlike the checks around it, this gate ignores the import state, so imported
                // bills still get gift, price and amount consistency checks.
                CheckCommonDetails();//检查了明细中的套件信息。
            }
            if (!IsBillImport())
            {
                if (!SaleBillEntity.IsAllModify || (SaleBillEntity.IsAllModify && IsCruxDataModify && !IsPreSaveCheck))
                {
                    CheckSeriaDetails();
                }
            }
            if (!IsBillImport())
            {
                if (!SaleBillEntity.IsAllModify || (SaleBillEntity.IsAllModify && IsCruxDataModify && !IsPreSaveCheck))
                {
                    CheckPrice();
                    CheckStockQty();
                }
                // Here virtual stock is checked only for a full-modify bill with changed key data
                // outside the pre-save pass; BeforeProcessAuditValidation also calls
                // CheckVirtualStock.
                if (SaleBillEntity.IsAllModify && IsCruxDataModify && !IsPreSaveCheck)
                {
                    CheckVirtualStock();
                }
                var isPreSaveOrNotisBilldataModify = true;
                // CheckOrder gets true on the pre-save pass or when key data is unchanged, and
                // true makes it skip the order-quantity comparison. Order existence and the
                // order-required rule still run. Example: IsPreSaveCheck false and
                // IsCruxDataModify true give false, so quantities are compared.
                isPreSaveOrNotisBilldataModify = IsPreSaveCheck || !IsCruxDataModify;
                CheckOrder(isPreSaveOrNotisBilldataModify);
                // Quoted-price references are checked for every non-imported bill, whatever the
                // full-modify gate says.
                CheckReferBillState();
            }
        }
        /// <summary>
        /// Totals checks. Preference money and exchange rate are checked for every bill. The
        /// payment-over-amount, credit limit and membership card checks follow the same import and
        /// full-modify gates used for lines.
        /// </summary>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            ValidatorUtil.CheckPreferenceMoney(SaleBillEntity.PreferenceMoney, SaleBillEntity.NPreferenceMoney, SaleBillEntity.Maker);
            if (!IsBillImport())
            {
                if (!SaleBillEntity.IsAllModify || (SaleBillEntity.IsAllModify && IsCruxDataModify && !IsPreSaveCheck))
                {
                    CheckOutOfPayMoney();
                }
            }
            ValidatorUtil.CheckRate(SaleBillEntity.Rate, SaleBillEntity.TotalMoney, SaleBillEntity.NTotalMoney, SaleBillEntity.TotalInMoney, SaleBillEntity.NTotalInMoney);

            if (!IsBillImport())
            {
                if (!SaleBillEntity.IsAllModify || (SaleBillEntity.IsAllModify && IsCruxDataModify && !IsPreSaveCheck))
                {
                    CheckArLimit();
                    VipValidation();
                }
            }
        }


        /// <summary>
        /// Date and period check, skipped for imported bills; -999 is passed to ValidatorUtil as
        /// given.
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            if (!IsBillImport())
            {
                ValidatorUtil.BeforeSaveIndexValidate(SaleBillEntity.BillDate, SaleBillEntity.BillType, SaleBillEntity.SID, SaleBillEntity.IsIni, -999);
            }
        }

        /// <summary>
        /// Same as BeforeSaveIndexValidate but also passes BillNumberId; ProcessValidation and
        /// ProcessAuditValidation call this variant.
        /// </summary>
        public void BeforeModifySaveIndexValidate()
        {
            if (!IsBillImport())
            {
                ValidatorUtil.BeforeModifySaveIndexValidate(SaleBillEntity.BillDate, SaleBillEntity.BillType, SaleBillEntity.SID, SaleBillEntity.IsIni, -999, SaleBillEntity.BillNumberId);
            }
        }

        /// <summary>
        /// Posting-time checks. The bill-code check repeats here only for the BillCodeCreateTime
        /// setting that CheckBillIndex skips for drafts, and always with confirmation. Membership
        /// card checks run only when neither LIMIT_SALE_BILL nor LIMIT_SALE_MODIFY is set.
        /// </summary>
        public void PassProcessValidation()
        {
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {//如果是编号自动生成，但是推迟到过账生成编号，那么在这里再做一次判断
                ValidatorUtil.CheckBillCodeWithConfirm(SaleBillEntity.BillType, SaleBillEntity.BillCode, SaleBillEntity.BillNumberId);
            }
            if (!LimitSetting.LIMIT_SALE_BILL && !LimitSetting.LIMIT_SALE_MODIFY)
            {
                VipValidation();
            }
        }

        /// <summary>
        /// Runs the opening-bill check that CheckBillIndex skips when ModifyAuditBill is 1, then
        /// the virtual-stock check; neither depends on the full-modify flags.
        /// </summary>
        public void BeforeProcessAuditValidation()
        {
            ValidatorUtil.CheckIsiniBill(SaleBillEntity.IsIni, SaleBillEntity.SID, SaleBillEntity.BillNumberId, SaleBillEntity.BillType);
            CheckVirtualStock();
        }
        /// <summary>
        /// Re-validates an audited bill against outDateBill, its stored copy. After the header and
        /// line checks, header and lines are compared with the stored copy. CheckBillEnd is then
        /// called with both flags true, so its gate reduces to not IsAllModify. Example: a
        /// full-modify bill skips CheckOutOfPayMoney, CheckArLimit and VipValidation in this call.
        /// </summary>
        public void ProcessAuditValidation(SaleBill_LoadBillOutputEntity outDateBill, bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //仅校验基础数据
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify, IsPreSaveCheck);
            //校验单据结算,商品结算等其余情况
            ValidPassAuditBillIndex(outDateBill);
            ValidPassAuditBillDetails(outDateBill);

            //自定义：修改过账后对结算单位是否超额度校验
            CheckBillEnd(true, true);

            //自定义：修改、过账，对日期是否期初是否已结账进行验证
            BeforeModifySaveIndexValidate();
        }

        /// <summary>
        /// Header locks for a bill that later documents depend on. The branches are tested in order
        /// and only the first matching state applies: settled by bill, any line settled by goods,
        /// any line on a sales invoice, on a sales return, on a sales exchange, then a fee
        /// allocation. A bill settled by bill that was also returned is checked only against the
        /// by-bill rules.
        /// </summary>
        public void ValidPassAuditBillIndex(SaleBill_LoadBillOutputEntity outDateBill)
        {
            if (outDateBill.BillIndexState.BalancedForBill == 1)
            {
                BillHandleResultException.ThrowError(SaleBillEntity.SID != outDateBill.SID, "该单据已按单结算，不能修改分支机构，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.DealBID != outDateBill.DealBID, "该单据已按单结算，不能修改往来单位，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.BID != outDateBill.BID, "该单据已按单结算，不能修改结算单位，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.CID != outDateBill.CID, "该单据已按单结算，不能修改币种，请确认后重试！");

                // The amount check applies only once something was settled or charged off.
                // TotalMoney - TotalInMoney - PreferenceMoney - CompleteTotal - ChargeOffTotal
                // must not go below zero. Example: 1000 - 200 - 0 - 700 - 150 = -50 is rejected,
                // while 1000 - 200 - 0 - 700 - 100 = 0 passes.
                if (SaleBillEntity.CompleteTotal != 0 || SaleBillEntity.ChargeOffTotal != 0)
                {
                    if ((SaleBillEntity.TotalMoney - SaleBillEntity.TotalInMoney - SaleBillEntity.PreferenceMoney - SaleBillEntity.CompleteTotal - SaleBillEntity.ChargeOffTotal) < 0)
                    {
                        BillHandleResultException.ThrowError("您修改后的单据金额小于本单已按单结算的总金额，不能保存，请确认后再试！");
                    }
                }
            }
            else if (outDateBill.Details.Count(item => item.BillDetailState.BalancedForGoods == 1) > 0)
            {
                // Settlement by goods locks more header fields than settlement by bill: tax,
                // discount, amount paid, account, preference money and card are added.
                BillHandleResultException.ThrowError(SaleBillEntity.SID != outDateBill.SID, "该单据已按商品结算，不能修改分支机构，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.DealBID != outDateBill.DealBID, "该单据已按商品结算，不能修改往来单位，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.BID != outDateBill.BID, "该单据已按商品结算，不能修改结算单位，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.CID != outDateBill.CID, "该单据已按商品结算，不能修改币种，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.Tax != outDateBill.Tax, "该单据已按商品结算，不能修改税率，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.Discount != outDateBill.Discount, "该单据已按商品结算，不能修改扣率，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.TotalInMoney != outDateBill.TotalInMoney, "该单据已按商品结算，不能修改实付金额，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.AID != outDateBill.AID, "该单据已按商品结算，不能修改付款账户，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.PreferenceMoney != outDateBill.PreferenceMoney, "该单据已按商品结算，不能修改抹零金额，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.VipId != outDateBill.VipId, "该单据已按商品结算，不能修改VIP卡号，请确认后重试！");
            }
            else if (outDateBill.Details.Count(item => item.BillDetailState.CalledBySaleInvoice == 1) > 0)
            {
                BillHandleResultException.ThrowError(SaleBillEntity.SID != outDateBill.SID, "该单据已被销售发票调用，不能修改分支机构，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.DealBID != outDateBill.DealBID, "该单据已被销售发票调用，不能修改往来单位，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.BID != outDateBill.BID, "该单据已被销售发票调用，不能修改结算单位，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.CID != outDateBill.CID, "该单据已被销售发票调用，不能修改币种，请确认后重试！");
            }
            else if (outDateBill.Details.Count(item => item.BillDetailState.CalledBySaleBack == 1) > 0)
            {
                // A return reference locks only branch and trading unit; an exchange reference
                // also locks the settlement unit.
                BillHandleResultException.ThrowError(SaleBillEntity.SID != outDateBill.SID, "该单据已被销售退货单调用，不能修改分支机构，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.DealBID != outDateBill.DealBID, "该单据已被销售退货单调用，不能修改往来单位，请确认后重试！");
            }
            else if (outDateBill.Details.Count(item => item.BillDetailState.CalledBySaleExchange == 1) > 0)
            {
                BillHandleResultException.ThrowError(SaleBillEntity.SID != outDateBill.SID, "该单据已被销售换货单调用，不能修改分支机构，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.DealBID != outDateBill.DealBID, "该单据已被销售换货单调用，不能修改往来单位，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.BID != outDateBill.BID, "该单据已被销售换货单调用，不能修改结算单位，请确认后重试！");
            }
            else if (outDateBill.BillIndexState.CalledBySaleFeeShare == 1)
            {
                // The condition is fixed to true, so a fee allocation blocks any change regardless
                // of which fields differ.
                BillHandleResultException.ThrowError(true, "您所需修改的销售出库单已做销售费用分摊，不能修改单据，如需修改请先红冲对应的费用分摊单后再修改！");
            }
        }

        /// <summary>
        /// Line rules in three passes. The first covers lines in both versions, matched by ID; the
        /// second covers new lines (ID 0 or below); the third covers stored lines no longer
        /// present. A current line with a positive ID and no stored counterpart is skipped by the
        /// first pass and not seen by the others.
        /// </summary>
        public void ValidPassAuditBillDetails(SaleBill_LoadBillOutputEntity outDateBill)
        {
            foreach (var detail in SaleBillEntity.Details.Where(item => item.ID > 0))
            {
                var outItem = outDateBill.Details.FirstOrDefault(item => item.ID == detail.ID);
                if (outItem is null)
                {
                    continue;
                }
                // A cost-adjustment lookup runs only when the quantity changed. It matches
                // product, warehouse, branch, location, batch, free item and dates after PostTime;
                // an unchanged quantity makes no lookup.
                if (detail.Qty != outItem.Qty)
                {//如果修改了当前单据的商品数量，但是后续有成本调价，则不能修改，需要先删除调价单
                    //数量产生的影响，只对出库后的调价有影响，入库后的包括验收或成本调价修改数量后的调价单，是不会更改估价金额的
                    if (ValidatorUtil.HasAdPriceAfterPosted(SaleBillEntity.BillType,
                        detail.PID, detail.KID, SaleBillEntity.SID, detail.CargoID, detail.GoodsNumber, detail.ItemId, detail.ProduceDate, detail.ValidDate, SaleBillEntity.PostTime))
                    {
                        BillHandleResultException.ThrowError(string.Format("您所修改的商品[{0}]，在此单后续存在成本调价单，不能直接修改数量，如需修改，请红冲后续成本调价单后再试！\n" +
                           "注意：红冲成本调价单会影响成本调价单后续出库单的成本，请谨慎操作！", detail.FullName));
                    }
                }
                // Goods settlement takes precedence over return or exchange references. The
                // quantity floor uses the current line's CompleteQTY: Qty 8 with CompleteQTY 10
                // fails, Qty 10 passes.
                if (outItem.BillDetailState.BalancedForGoods == 1)
                {
                    BillHandleResultException.ThrowError(detail.NMPrice != outItem.NMPrice, string.Format("您修改的明细第[{0}]行商品[{1}]已按商品结算，不能修改销售单价，请确认后重试！", detail.__RowIndex + 1, detail.FullName));
                    BillHandleResultException.ThrowError(detail.Tax != outItem.Tax, string.Format("您修改的明细第[{0}]行商品[{1}]已按商品结算，不能修改税率，请确认后重试！", detail.__RowIndex + 1, detail.FullName));
                    BillHandleResultException.ThrowError(detail.Discount != outItem.Discount, string.Format("您修改的明细第[{0}]行商品[{1}]已按商品结算，不能修改扣率，请确认后重试！", detail.__RowIndex + 1, detail.FullName));
                    BillHandleResultException.ThrowError(detail.Qty < detail.CompleteQTY, string.Format("您修改后的明细第[{0}]行商品[{1}]的数量小于本行商品已按商品结算的总数量，不能保存，请确认后再试", detail.__RowIndex + 1, detail.FullName));
                }
                else if (outItem.BillDetailState.CalledBySaleBack == 1 || outItem.BillDetailState.CalledBySaleExchange == 1)
                {
                    // The floor uses BackQty from the current line: Qty 3 with BackQty 5 fails,
                    // Qty 5 passes.
                    BillHandleResultException.ThrowError(detail.Qty < detail.BackQty, string.Format("您本次修改后的明细第[{0}]行商品[{1}]的数量小于本行商品已退货的数量，不能保存，请确认后再试！", detail.__RowIndex + 1, detail.FullName));
                }
            }

            // New lines have no stored state to compare, so only later cost adjustments are
            // checked.
            foreach (var detail in SaleBillEntity.Details.Where(item => item.ID <= 0))
            {//新增的记录做调价单的校验
                if (ValidatorUtil.HasAdPriceAfterPosted(SaleBillEntity.BillType,
                     detail.PID, detail.KID, SaleBillEntity.SID, detail.CargoID, detail.GoodsNumber, detail.ItemId, detail.ProduceDate, detail.ValidDate, SaleBillEntity.PostTime))
                {
                    BillHandleResultException.ThrowError(string.Format("您所新增的商品[{0}]，在此单后续存在成本调价单，不能直接新增，如需新增，请红冲后续成本调价单后再试！\n" +
                        "注意：红冲成本调价单会影响成本调价单后续出库单的成本，请谨慎操作！", detail.FullName));
                }
            }
            // A stored line whose ID matches no current line counts as deleted. Its
            // cost-adjustment check runs first, then the first matching reference state, in the
            // order invoice, return, exchange, goods settlement.
            foreach (var item in outDateBill.Details.Where(item => !SaleBillEntity.Details.Any(x => x.ID == item.ID)))
            {
                //主要用于对删除的商品进行校验，查看是能是被销售发票 / 销售退货 / 销售换货 调用
                if (ValidatorUtil.HasAdPriceAfterPosted(SaleBillEntity.BillType, item.PID, item.KID, SaleBillEntity.SID, item.CargoID, item.GoodsNumber, item.ItemID, item.ProduceDate, item.ValidDate, SaleBillEntity.PostTime))
                {
                    BillHandleResultException.ThrowError(string.Format("您所删除的商品[{0}]，在此单后续存在成本调价单，不能直接删除，如需删除，请红冲后续成本调价单后再试！\n" +
                        "注意：红冲成本调价单会影响成本调价单后续出库单的成本，请谨慎操作！", item.FullName));
                }
                if (item.BillDetailState.CalledBySaleInvoice == 1)
                {
                    BillHandleResultException.ThrowError(string.Format("您删除的商品明细[{0}]已被销售发票调用，不能删除，请确认后重试！", item.FullName));
                }
                else if (item.BillDetailState.CalledBySaleBack == 1)
                {
                    BillHandleResultException.ThrowError(string.Format("您删除的商品明细[{0}]已调用销售退货单调用，不能删除，请确认后重试！", item.FullName));
                }
                else if (item.BillDetailState.CalledBySaleExchange == 1)
                {
                    BillHandleResultException.ThrowError(string.Format("您删除的商品明细[{0}]已调用销售换货单调用，不能删除，请确认后重试！", item.FullName));
                }
                else if (item.BillDetailState.BalancedForGoods == 1)
                {
                    BillHandleResultException.ThrowError(string.Format("您删除的商品明细[{0}]已被按商品结算，请先删除对应付款单按商品结算过程后后重试！", item.FullName));
                }
            }
        }
        /// <summary>
        /// Four ValidatorUtil card checks in a fixed order: CheckVipApplyStype with card and
        /// branch, VipCardIsSysBaseAccount with account type and currency, CheckVipCardNo with the
        /// bill date, then CheckVipCz with the received amount, account and branch. CheckBillEnd
        /// and PassProcessValidation both call it.
        /// </summary>
        public void VipValidation()
        {
            ValidatorUtil.CheckVipApplyStype(SaleBillEntity.VipId, SaleBillEntity.SID);
            ValidatorUtil.VipCardIsSysBaseAccount(SaleBillEntity.MultAType, SaleBillEntity.CID);
            ValidatorUtil.CheckVipCardNo(SaleBillEntity.VipId, SaleBillEntity.BillDate);
            ValidatorUtil.CheckVipCz(true, SaleBillEntity.NTotalInMoney, SaleBillEntity.MultAType, SaleBillEntity.AID, SaleBillEntity.SID);
        }

        /// <summary>
        /// Required fields are checked with the header first, so a missing header field is reported
        /// before any line problem.
        /// </summary>
        public void DoPromoCheckFilter()
        {
            //过账前的校验
            doPromoBillHeadCheck();
            doPromoBillDetailCheck();
        }

        /// <summary>
        /// A zero id counts as missing; BillCode and BillDate are strings, so both null and empty
        /// fail.
        /// </summary>
        public void doPromoBillHeadCheck()
        {
            BillHandleResultException.ThrowError(string.IsNullOrEmpty(SaleBillEntity.BillCode), "单据编号不能为空！");
            BillHandleResultException.ThrowError(string.IsNullOrEmpty(SaleBillEntity.BillDate), "单据日期不能为空！");
            BillHandleResultException.ThrowError(SaleBillEntity.SID == 0, "分支机构不能为空！");
            BillHandleResultException.ThrowError(SaleBillEntity.DID == 0, "部门不能为空！");
            BillHandleResultException.ThrowError(SaleBillEntity.EID == 0, "经手人不能为空！");
            BillHandleResultException.ThrowError(SaleBillEntity.DealBID == 0, "往来单位不能为空！");
            BillHandleResultException.ThrowError(SaleBillEntity.BID == 0, "结算单位不能为空！");
            BillHandleResultException.ThrowError(SaleBillEntity.KOutID == 0, "出库仓库不能为空！");
        }

        /// <summary>
        /// Rejects an empty bill. Then each line must have a product, a warehouse and non-zero
        /// quantities and rates. A non-gift line's price must be non-zero unless zero-price non-gift
        /// sales are permitted. Remarks are limited to 255 characters.
        /// </summary>
        public void doPromoBillDetailCheck()
        {
            // An empty line list is rejected before the loop, so the per-line checks never run on
            // an empty bill.
            BillHandleResultException.ThrowError(SaleBillEntity.Details.Count == 0, "没有填写出库商品！");
            foreach (var detail in SaleBillEntity.Details)
            {
                //前缀
                string title = string.Format("第{0}行商品没有填写", detail.__RowIndex + 1);
                // The message prefix uses the 1-based row number, so __RowIndex 0 reads as row 1.
                BillHandleResultException.ThrowError(string.IsNullOrEmpty(detail.FullName), title + "商品！");
                BillHandleResultException.ThrowError(detail.KID == 0, title + "仓库！");
                BillHandleResultException.ThrowError(detail.Qty == 0, title + "数量！");
                // A gift line may always have a zero price here; a non-gift line needs a price
                // only while LIMIT_SALE_NOTGIFT_PRICEZERO is off.
                BillHandleResultException.ThrowError((!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && !detail.IsGift && detail.Price == 0), title + "单价！");
                // A zero discount passes; only a negative value is rejected.
                BillHandleResultException.ThrowError(detail.Discount < 0, title + "扣率,且系统要求大于等于0！");
                BillHandleResultException.ThrowError(detail.FloatQty == 0, title + "浮动单位数量！");
                BillHandleResultException.ThrowError(detail.FloatUnitRate == 0, title + "浮动单位换算率！");
                // Null or empty remarks pass; 255 characters pass, 256 fail.
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(detail.Remarks) && detail.Remarks.Length > 255, title + "或者明细备注超过长度！");
                if (UserConfigSetting.mngcargospace)
                {
                    BillHandleResultException.ThrowError(detail.CargoID == 0, title + "出库货位！");
                }
                if (UserConfigSetting.IfUseGoodsNumber)
                {
                    BillHandleResultException.ThrowError(string.IsNullOrEmpty(detail.GoodsNumber), title + "批号！");
                }
                if (UserConfigSetting.mngSerial && detail.IfSerial == 1)
                {
                    // Serial numbers are one string joined by the 'я' character, so the count is
                    // the number of split pieces. "A1яA2яA3" gives 3, which matches Qty 3, and an
                    // empty string counts as 0. A trailing separator adds an empty piece that is
                    // still counted.
                    var cSerial = string.IsNullOrEmpty(detail.Serial) ? 0 : detail.Serial.Split('я').Length;
                    BillHandleResultException.ThrowError(detail.Qty != cSerial, string.Format("第{0}行商品的序列号必须和数量相等！", detail.__RowIndex + 1));
                }
                if (UserConfigSetting.IsFreeItem)
                {
                    if (detail.ItemId == 0)
                    {
                        BillHandleResultException.ThrowError(string.IsNullOrEmpty(SaleBillEntity.PayTag) && SaleBillEntity.PayTag != "0", title + "自由项！");
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same gate and line list as CheckVirtualStock, but ends with
        /// ValidatorUtil.CheckVirtualStockAfterSave.
        /// </summary>
        public void ValidateVirtualStockAfterSave()
        {
            // The gate needs the virtual-stock setting and this bill type listed in
            // VirtualStockBillType. DraftPosting must contain "0" for a draft or "1" for a
            // posting. The bill must not be an opening bill, must have at least one line, and
            // SkipVirtualStock must be off. Entries match whole: bill type 12 matches "1,12", bill
            // type 1 does not match "12,21".
            if (UserConfigSetting.isVirtualStock
               && UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)SaleBillEntity.BillType).ToString())
               && UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(SaleBillEntity.Draft)).ToString())
               && !SaleBillEntity.IsIni
               && SaleBillEntity.Details != null
               && SaleBillEntity.Details.Count > 0
               && !SaleBillEntity.SkipVirtualStock)
            {
                // Every line, gifts included, is appended with its stock keys, quantity, units,
                // cost price and order id.
                var virtualStockEntities = new List<VirtualStockEntity>();
                foreach (var detail in SaleBillEntity.Details)
                {
                    ValidatorUtil.AppendVirtualToTable(virtualStockEntities, detail.KID, detail.PID,
                                                       detail.ProduceDate, detail.ValidDate, detail.ItemId, detail.GoodsNumber,
                                                       detail.CargoID, detail.Qty, detail.UID, detail.MUID, detail.GoodsCostPrice, detail.OrderBillID);
                }
                ValidatorUtil.CheckVirtualStockAfterSave(SaleBillEntity.BillNumberId, (int)SaleBillEntity.BillType, virtualStockEntities);
            }
        }

        /// <summary>
        /// Same gate, list and final call as CheckVirtualStock.
        /// </summary>
        public void ValidateVirtualStock()
        {
            if (UserConfigSetting.isVirtualStock
               && UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)SaleBillEntity.BillType).ToString())
               && UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(SaleBillEntity.Draft)).ToString())
               && !SaleBillEntity.IsIni
               && SaleBillEntity.Details != null
               && SaleBillEntity.Details.Count > 0
               && !SaleBillEntity.SkipVirtualStock)
            {
                var virtualStockEntities = new List<VirtualStockEntity>();
                foreach (var detail in SaleBillEntity.Details)
                {
                    ValidatorUtil.AppendVirtualToTable(virtualStockEntities, detail.KID, detail.PID,
                                                       detail.ProduceDate, detail.ValidDate, detail.ItemId, detail.GoodsNumber,
                                                       detail.CargoID, detail.Qty, detail.UID, detail.MUID, detail.GoodsCostPrice, detail.OrderBillID);
                }

                ValidatorUtil.CheckVirtualStock(SaleBillEntity.BillNumberId, (int)SaleBillEntity.BillType, virtualStockEntities);
            }
        }

        /// <summary>
        /// Received money must not exceed the bill amount. Opening bills, and a PaymentSreceived
        /// setting of 1, skip the check. When FeePayType is ValetAdvances, NTotalFee is added to
        /// the allowance.
        /// </summary>
        private void CheckOutOfPayMoney()
        {
            if (SaleBillEntity.IsIni || UserConfigSetting.PaymentSreceived == 1)
            {
                return;
            }
            decimal valetSum = default;
            if (SaleBillEntity.FeePayType == FeePayType.ValetAdvances)
            {
                valetSum = SaleBillEntity.NTotalFee;
            }
            // For a non-negative amount, received money must be 0 or more, and NTotalMoney -
            // NTotalInMoney - NPreferenceMoney + valetSum must be 0 or more. Example: 500 - 520 -
            // 0 + 30 = 10 passes; without the fee, 500 - 520 = -20 is rejected.
            if (SaleBillEntity.NTotalMoney >= 0)
            {
                BillHandleResultException.ThrowError(SaleBillEntity.NTotalInMoney < 0, "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");

                if ((SaleBillEntity.NTotalMoney - SaleBillEntity.NTotalInMoney - SaleBillEntity.NPreferenceMoney + valetSum) < 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                }
            }
            else
            {
                // A negative bill mirrors this: received money may not be positive, and the same
                // sum may not exceed 0. Example: -500 - (-520) = 20 is rejected, while -500 -
                // (-480) = -20 passes.
                BillHandleResultException.ThrowError(SaleBillEntity.NTotalInMoney > 0, "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");
                if ((SaleBillEntity.NTotalMoney - SaleBillEntity.NTotalInMoney - SaleBillEntity.NPreferenceMoney + valetSum) > 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                }
            }
        }

        private void CheckBuyOrSaleMinDiscount()
        {
            //需要用的控价参数
            int LowSalePriceDiscount = 2;
            // Minimum discount for the employee in SessionManager.EID, looked up with the constant
            // 2 as given; a result of 0 turns the check off.
            decimal MinDiscount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, LowSalePriceDiscount);
            if (MinDiscount == 0)//如果是零就不需要检查
            {
            }
            else
            {
                //创建明细
                DataTable dt = ValidatorUtil.CreateMinDiscountTable();

                for (var i = 0; i < SaleBillEntity.Details.Count; i++)
                {
                    var detail = SaleBillEntity.Details[i];
                    // Offending lines are collected first so one confirmation lists them all, and
                    // promotion lines are exempt. Example: with a minimum of 0.8, discounts 0.75
                    // and 0.9 yield one row, for the 0.75 line. The confirmation's condition is
                    // true only when at least one row exists.
                    if (detail.Discount < MinDiscount && !detail.IfPromotion)
                    {//存在只要一个小于最低折扣审核就不通过
                        DataRow dr = dt.NewRow();
                        dr["RowIndex"] = detail.__RowIndex + 1;
                        dr["PtypeCode"] = detail.UserCode;
                        dr["PtypeFullName"] = detail.FullName;
                        dr["MinDiscount"] = MinDiscount.FormaDigit(DigitType.Discount);
                        dr["Discount"] = detail.Discount.FormaDigit(DigitType.Discount);
                        dt.Rows.Add(dr);
                    }
                }
                //如果检查结果不为空则报错
                BillHandleResultException.ThrowConfirmWithDt(dt.Rows.Count > 0, "该商品折扣小于折扣下限！", MsgType.WithMinDiscountConfirm, dt);
            }
        }

        /// <summary>
        /// A full-modify bill may hold only products whose CostingMethod is 0 or 2. Each line runs
        /// one query, which returns the product's FullName only when its method is outside that
        /// set, so a non-null result marks an offending line.
        /// </summary>
        private void CheckNonWAPType()
        {
            foreach (var detail in SaleBillEntity.Details)
            {
                var supNullFullName = IDbContext.QueryFirstOrDefault<string>("SELECT FullName FROM Bas_PType WHERE PID=@PID AND CostingMethod NOT IN (0,2) ",
                    new
                    {
                        detail.PID
                    }, IDbContext.Transaction);
                if (supNullFullName != null)
                {
                    BillHandleResultException.ThrowError($"单据第[{detail.__RowIndex + 1}]行中存在不是移动加权/全月平均的商品，不能全面修改，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// Per-line consistency of gifts, prices and amounts. The gift check covers every line; the
        /// rest apply only to lines with MQty above 0, so a line with MQty 0 or less is not checked
        /// here.
        /// </summary>
        private void CheckCommonDetails()
        {
            foreach (var detail in SaleBillEntity.Details)
            {
                if (Convert.ToBoolean(detail.IsGift) && !LimitSetting.LIMIT_SALE_ALLOW_INPUTGIT)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第[{0}]行中存在赠品商品，请确认后重试！", detail.__RowIndex + 1));
                }
                if (detail.MQty > 0)
                {
                    // For a non-gift line while zero prices are disallowed, a zero in any one of
                    // unit price, total, discounted total, discounted price, tax price or tax
                    // total is rejected, even if the others are filled.
                    if (!Convert.ToBoolean(detail.IsGift) && !LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO &&
                        (detail.NMPrice == 0 || detail.NTotal == 0 || detail.NDiscountTotal == 0 || detail.NMDiscountPrice == 0 || detail.NMTaxPrice == 0 || detail.NTaxTotal == 0))
                    {//部分匹配成功的情况
                        BillHandleResultException.ThrowError(string.Format("单据第[{0}]行商品的单价或金额为零，请确认后重试！", detail.__RowIndex + 1));
                    }
                    BillHandleResultException.ThrowError(detail.Qty <= 0, string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", detail.__RowIndex + 1));
                    // Discount is tested with the amounts, so a negative discount is reported as a
                    // negative amount.
                    if (detail.Total < 0 || detail.Discount < 0 || detail.TaxTotal < 0)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在金额为负数的情况，请确认后重试！", detail.__RowIndex + 1));
                    }
                    if (detail.Price < 0 || detail.DiscountPrice < 0 || detail.TaxPrice < 0)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在价格为负数的情况，请确认后重试！", detail.__RowIndex + 1));
                    }
                    if (detail.Discount > 0)
                    {
                        // With a positive discount, Total, DiscountTotal and TaxTotal must be all
                        // zero or all non-zero, and the three prices follow the same rule.
                        // Example: 100, 90, 0 is mixed and rejected; 0, 0, 0 and 100, 90, 99 pass.
                        if (!(detail.Total != 0 && detail.DiscountTotal != 0 && detail.TaxTotal != 0) && !(detail.Total == 0 && detail.DiscountTotal == 0 && detail.TaxTotal == 0))
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1));
                        }
                        if (!(detail.Price != 0 && detail.DiscountPrice != 0 && detail.TaxPrice != 0) && !(detail.Price == 0 && detail.DiscountPrice == 0 && detail.TaxPrice == 0))
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1));
                        }
                    }
                    else
                    {
                        // With a discount of 0 or less, Total and Price are left out; only the
                        // discounted and tax-inclusive pair must agree on being zero.
                        if (!(detail.DiscountTotal != 0 && detail.TaxTotal != 0) && !(detail.DiscountTotal == 0 && detail.TaxTotal == 0))
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1));
                        }
                        if (!(detail.DiscountPrice != 0 && detail.TaxPrice != 0) && !(detail.DiscountPrice == 0 && detail.TaxPrice == 0))
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1));
                        }
                    }
                    // When double units are off or MUnitRate is 1, MQty and Qty must be equal.
                    // With double units on and a rate such as 12 they may differ.
                    if ((!UserConfigSetting.DoubleUnit || detail.MUnitRate == 1) && detail.MQty != detail.Qty)
                    {
                        BillHandleResultException.ThrowError($"单据第{detail.__RowIndex + 1}行商品【{detail.FullName}】基本单位数量和大单位数量不相等，请修改数量重新保存！");
                    }
                    // The shared amount check runs last for each line, with true as its second
                    // argument.
                    ValidatorUtil.CheckBuyAndSaleAmountValidator(detail, true);
                }
            }
        }

        /// <summary>
        /// Price warnings per line. The price-name set chosen by ControlSalePrice gives the column
        /// holding the minimum price and the limit that controls showing it. Each line then gets a
        /// cost price, a minimum price and a recent purchase price, and its sale price is compared
        /// with each. Results become an error, a LowSalePriceCheckPSW confirmation or a plain
        /// confirmation, depending on LowSalePriceCheck and the alert settings.
        /// </summary>
        private void CheckPrice()
        {
            decimal costprice = 0;
            decimal recPrice = 0;
            var nCostPrice = string.Empty;
            var nRecPrice = string.Empty;
            var nSalePrice = string.Empty;
            var priceNameSet = IDbContext.QueryFirstOrDefault<PriceEntity>("select FiledName as DataField,SetName as Name,LimitValue from Bas_PriceNameSet where ID=@ID  ",
                new
                {
                    ID = UserConfigSetting.ControlSalePrice
                }, IDbContext.Transaction);
            // Without a matching row, the LowSalePrice column is used with LimitValue 4031.
            if (priceNameSet == null)
            {
                priceNameSet = new PriceEntity { DataField = "LowSalePrice", Name = "最低售价", Limit = LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE, LimitValue = 4031 };
            }
            // Limit is always recomputed from LimitValue, so the Limit set in the fallback is
            // replaced; the query never selects Limit.
            priceNameSet.Limit = LimitSetting.GetValue(priceNameSet.LimitValue);
            // Values the user may not see are masked as "****". The masks also act as flags later,
            // since a masked string is never overwritten with a number.
            if (!LimitSetting.LIMIT_CHECKCOSTPRICE)
            {
                nCostPrice = "****";
            }
            if (!LimitSetting.LIMIT_CHECKRECPRICE)
            {
                nRecPrice = "****";
            }
            if (!LimitSetting.LIMIT_CHECKSALEPRICE)
            {
                nSalePrice = "****";
            }

            for (var iDetail = 0; iDetail < SaleBillEntity.Details.Count; iDetail++)
            {
                var detail = SaleBillEntity.Details[iDetail];
                // A line with CostingMethod 3 uses its own GoodsCostPrice; any other line takes
                // the stock average for its product and warehouse.
                if (detail.CostingMethod == 3)
                {
                    costprice = detail.GoodsCostPrice;
                }
                else
                {
                    // The average is SUM(CostTotal) / SUM(QTY), rounded by F_RoundPrice; a zero
                    // quantity becomes NULL and ISNULL turns it into 0. Example: cost 300 over 20
                    // units gives 15. When there are no stock rows no row comes back, and the cost
                    // is 0.
                    var getPrice = IDbContext.QueryFirstOrDefault(
                        "SELECT CostPrice = dbo.F_RoundPrice( CAST(ISNULL(CAST(SUM(CostTotal) AS NUMERIC(28,8))/CASE WHEN SUM(QTY)=0 THEN NULL ELSE SUM(QTY) END,0) AS numeric(28,8))) " +
                        "FROM Main_GoodsStocks WHERE PID=@PID and KID=@KID Group by PID,KID", new
                        {
                            PID = detail.PID,
                            KID = detail.KID
                        }, IDbContext.Transaction);
                    if (getPrice == null)
                    {
                        costprice = 0;
                    }
                    else
                    {
                        costprice = getPrice.CostPrice ?? 0;
                    }


                }
                // The cost-floor check runs only for postings of non-gift lines, with the posting
                // label as its last argument.
                if (!SaleBillEntity.Draft && !detail.IsGift)
                {
                    ValidatorUtil.ValidLowerCostPrice(detail.IsGift, detail.GoodsCostPrice, detail.DiscountPrice, detail.PID, detail.KID, detail.FullName, detail.CostingMethod, costprice, "过账");
                }

                //查找最低售价
                var baseLowSalePrice = true;
                // The minimum price is looked up unless LowSalePriceCheck is 1; the minimum-price
                // comparison below is switched off by the same setting.
                if (UserConfigSetting.LowSalePriceCheck != 1)
                {
                    var plan = false;
                    var pricetype = IDbContext.QueryFirstOrDefault("SELECT pricetype FROM Bas_stype WHERE SID=@SID", new
                    {
                        SID = SaleBillEntity.SID
                    }, IDbContext.Transaction);
                    // A branch whose pricetype is true reads prices from the per-branch table,
                    // filtered by SID as well.
                    if (pricetype != null && Convert.ToBoolean(pricetype.pricetype))
                    {
                        plan = true;
                    }
                    // The column name is bracketed and any "]" is doubled, so "Low]Price" becomes
                    // "[Low]]Price]" and stays one identifier. The general table is read through a
                    // subquery that also exposes recamgstypesaleprice as recsaleprice, so that
                    // alias can be named.
                    var priceField = "[" + (priceNameSet.DataField ?? string.Empty).Replace("]", "]]") + "]";
                    var findBaseUnitID = $"select TOP 1 " + priceField + " as lowsaleprice from (SELECT *,recamgstypesaleprice as recsaleprice FROM bas_ptype_price) t where PID=@PID and IsBaseUnitID=1";
                    var findPriceUID = $"select TOP 1 " + priceField + " as lowsaleprice from (SELECT *,recamgstypesaleprice as recsaleprice FROM bas_ptype_price) t where PID=@PID and UID=@UID";
                    if (plan)
                    {
                        findBaseUnitID = $"select TOP 1 " + priceField + " as lowsaleprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                        findPriceUID = $"select TOP 1 " + priceField + " as lowsaleprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and UID=@UID";
                    }
                    // The first lookup uses the line's MUID. When MUID is 0, the base-unit lookup
                    // replaces it and baseLowSalePrice becomes false, so the minimum-price
                    // comparison uses lowPrice instead of mlowPrice.
                    var nowLowSalePrice = IDbContext.QueryFirstOrDefault(findPriceUID, new
                    {
                        detail.PID,
                        SID = SaleBillEntity.SID,
                        UID = detail.MUID
                    }, IDbContext.Transaction);

                    if (detail.MUID == 0)
                    {
                        baseLowSalePrice = false;
                        nowLowSalePrice = IDbContext.QueryFirstOrDefault(findBaseUnitID, new
                        {
                            detail.PID,
                            SID = SaleBillEntity.SID
                        }, IDbContext.Transaction);
                    }
                    // No price row means a minimum of 0, which a non-negative price never falls
                    // below.
                    if (nowLowSalePrice == null)
                    {
                        recPrice = 0;
                    }
                    else
                    {
                        recPrice = nowLowSalePrice.lowsaleprice ?? 0;
                    }
                }


                var nLowSalePrice = string.Empty;
                // Without the price set's Limit, the minimum appears as "****" in messages.
                if (!priceNameSet.Limit)
                {
                    nLowSalePrice = "****";
                }
                else
                {
                    nLowSalePrice = recPrice.ToPriceDisplay();
                }

                //查找进价
                var recAppraisalPrice = 0M;
                bool nrecApp = true;
                // The recent purchase price comes from the branch price table and is read only
                // when SID is positive. MUID is tried first. Without a row, it retries with UID
                // and clears nrecApp, so the comparison uses lowPrice rather than mlowPrice. A
                // null RecPrice counts as 0.
                if (SaleBillEntity.SID > 0)
                {
                    string sql = "SELECT TOP 1 RecPrice,RecAppraisalPrice FROM Bas_PType_STypePrice WHERE SID=@SID AND PID=@PID AND UID=@UID";
                    var nowSalePrice = IDbContext.QueryFirstOrDefault(sql, new
                    {
                        SID = SaleBillEntity.SID,
                        detail.PID,
                        UID = detail.MUID
                    }, IDbContext.Transaction);
                    if (nowSalePrice != null)
                    {
                        recAppraisalPrice = nowSalePrice.RecPrice == null ? 0 : nowSalePrice.RecPrice;
                    }
                    else
                    {
                        nrecApp = false;
                        nowSalePrice = IDbContext.QueryFirstOrDefault(sql, new
                        {
                            SID = SaleBillEntity.SID,
                            detail.PID,
                            UID = detail.UID
                        }, IDbContext.Transaction);
                        if (nowSalePrice != null)
                        {
                            recAppraisalPrice = nowSalePrice.RecPrice == null ? 0 : nowSalePrice.RecPrice;
                        }
                    }
                }

                //成本价的显示单位都要按大单位显示
                if (nCostPrice != "****") nCostPrice = (costprice * detail.MUnitRate).ToPrice().ToPriceDisplay();
                // The cost shown is scaled one statement earlier: a cost of 15 with MUnitRate 12
                // shows as 180. The purchase price is shown as found, without scaling.
                if (nRecPrice != "****") nRecPrice = recAppraisalPrice.ToPriceDisplay();

                // Only lines after CheckIndex get price warnings, and each confirmation below
                // passes iDetail as its skip index. With CheckIndex -1 every line is examined;
                // with CheckIndex 2 only positions 3 onward are.
                var leftMsg = "";
                var rightMsg = "";
                //检查最低售价，如果最低售价跟配置不一致，则允许遍历到大于定价下标，如果开启零库存销售，则跳过这个检查，
                if (SaleBillEntity.CheckIndex < iDetail)
                {
                    // LowControlPrice chooses the compared price: 0 the unit price, 1 the
                    // discounted price, anything else the tax-inclusive price. The M-prefixed
                    // variant is chosen the same way.
                    var lowPrice = UserConfigSetting.LowControlPrice == 0 ? detail.Price :
                                   UserConfigSetting.LowControlPrice == 1 ? detail.DiscountPrice : detail.TaxPrice;
                    var mlowPrice = UserConfigSetting.LowControlPrice == 0 ? detail.MPrice :
                                  UserConfigSetting.LowControlPrice == 1 ? detail.MDiscountPrice : detail.MTaxPrice;

                    string webLowPrice = string.Empty;
                    if (!LimitSetting.LIMIT_CHECKSALEPRICE)
                    {
                        webLowPrice = "****";
                    }
                    else
                    {
                        // The displayed sale price is lowPrice when the line's UID equals MUID,
                        // and mlowPrice otherwise.
                        webLowPrice = detail.UID == detail.MUID ? lowPrice.ToPriceDisplay() : mlowPrice.ToPriceDisplay();
                    }

                    // The minimum is tested with mlowPrice after the MUID lookup and with lowPrice
                    // after the base-unit lookup. The test is skipped for zero-quantity lines when
                    // NoNeedQtySave is on. Example: mlowPrice 9 against a minimum of 10 adds a
                    // message, unless the line is a promotion or a gift.
                    if (UserConfigSetting.LowSalePriceCheck != 1 && (baseLowSalePrice ? mlowPrice : lowPrice) < recPrice && !(detail.Qty == 0 && UserConfigSetting.NoNeedQtySave))
                    {
                        if (!detail.IfPromotion && !detail.IsGift)
                        {
                            rightMsg += string.Format("◆ {2}（ {0}  元）低于" + priceNameSet.Name + "（ {1}  元）！\n\n", LimitSetting.LIMIT_CHECKSALEPRICE ? (baseLowSalePrice ? mlowPrice : lowPrice).ToString() : "****", nLowSalePrice,
                                UserConfigSetting.LowControlPrice == 0 ? "销售单价" : UserConfigSetting.LowControlPrice == 1 ? "折后单价" : "含税单价");
                        }
                    }
                    //控制限价
                    BillHandleResultException.ThrowError(rightMsg != string.Empty && UserConfigSetting.LowSalePriceCheck == 4, string.Format("单据第{0}行商品【{1}】：\n{2}\n 不允许保存", detail.__RowIndex + 1, detail.FullName, rightMsg));

                    // With LowSalePriceCheck 4, a minimum-price message has already gone to
                    // ThrowError just above. The cost and purchase-price warnings that follow skip
                    // gifts and service products.
                    if (!detail.IsGift && !ValidatorUtil.IsServicePType(Convert.ToInt32(detail.PID)))
                    {
                        if (costprice < 0)
                        {
                            // A negative cost stays silent for a draft when either costing setting
                            // is 3 and the cost is exactly -1. Otherwise it is reported only if
                            // SaleCostPriceUnderZeroAert is on.
                            if (SaleBillEntity.Draft && (UserConfigSetting.Costing == 3 || detail.CostingMethod == 3) && costprice == -1) leftMsg += string.Empty;
                            else
                                if (UserConfigSetting.SaleCostPriceUnderZeroAert)
                                leftMsg += string.Format("◆ 成本价（ {0}  元）为负！  \n\n", nCostPrice);
                        }
                        // Lines marked IsSkipUnderCostPrice bypass the below-cost warning. The
                        // comparison uses the unscaled cost, while the message shows the scaled
                        // figure. Example: lowPrice 12 against cost 15 warns.
                        if (!detail.IsSkipUnderCostPrice)
                        {
                            if (UserConfigSetting.UnderCostPriceAlert && (lowPrice < costprice) && !(detail.Qty == 0 && UserConfigSetting.NoNeedQtySave))
                            {
                                leftMsg += string.Format("◆ 售价（ {0}  元）低于成本价（ {1}  元）！\n\n", webLowPrice, nCostPrice);
                            }
                        }

                        // The comparison uses mlowPrice when the MUID row was found, else
                        // lowPrice. recAppraisalPrice stays 0 when SID is not positive or no row
                        // exists, so no warning results then.
                        if (UserConfigSetting.AlertSalePriceUnderRecPrice && ((nrecApp ? mlowPrice : lowPrice) < recAppraisalPrice) && !(detail.Qty == 0 && UserConfigSetting.NoNeedQtySave))
                        {
                            leftMsg += string.Format("◆ 售价（ {0}  元）低于该商品最近进价（ {1}  元）！\n\n", LimitSetting.LIMIT_CHECKSALEPRICE ? (nrecApp ? mlowPrice : lowPrice).ToPriceDisplay() : "****", nRecPrice);
                        }
                    }

                    var isConfirmStock = false;
                    var strMsg = "";
                    // The stock note is requested only for positive quantities with
                    // AlertSalePriceUnderGoodsStocks on. It joins the message only if
                    // CheckUnderGoodsStocks sets isConfirmStock.
                    strMsg = UserConfigSetting.AlertSalePriceUnderGoodsStocks && detail.Qty > 0 ? ValidatorUtil.CheckUnderGoodsStocks(detail.CostingMethod, SaleBillEntity.IsIni, detail.PID, detail.KID, detail.Qty, ref isConfirmStock) : "";
                    var strAllMsg = rightMsg + leftMsg + (isConfirmStock ? strMsg : "");
                    // Two confirmations in order, both with the full combined text and iDetail. A
                    // minimum-price breach under LowSalePriceCheck 3 uses LowSalePriceCheckPSW.
                    // Any remaining price, cost, purchase or stock text uses WithBillConfirm.
                    BillHandleResultException.ThrowConfirmWithSkip(!string.IsNullOrEmpty(rightMsg) && UserConfigSetting.LowSalePriceCheck == 3, string.Format("单据第{0}行商品【{1}】：\n\n{2}", detail.__RowIndex + 1, detail.FullName, strAllMsg),
                     MsgType.LowSalePriceCheckPSW, iDetail);//控制限价
                    BillHandleResultException.ThrowConfirmWithSkip(!string.IsNullOrEmpty(strAllMsg), string.Format("单据第{0}行商品【{1}】：\n\n{2}", detail.__RowIndex + 1, detail.FullName, strAllMsg),
                        MsgType.WithBillConfirm, iDetail);//不可服售提醒
                }
                // This check is independent of CheckIndex. A non-gift line with NPrice 0 is
                // rejected unless zero-price sales are allowed, or it is a zero-quantity line
                // under NoNeedQtySave.
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && !(detail.Qty == 0 && UserConfigSetting.NoNeedQtySave))
                {
                    BillHandleResultException.ThrowError(!detail.IsGift && detail.NPrice == 0, "非赠品商品单价不能为0！");
                }
            }

        }

        /// <summary>
        /// Stock alarms apply only to postings. Every line is sent with its 0-based __RowIndex; the
        /// final argument 1 is passed as given.
        /// </summary>
        private void CheckStockQty()
        {
            if (!SaleBillEntity.Draft)
            {
                var stockAlarmEntities = new List<StockAlarmEntity>();
                foreach (var detail in SaleBillEntity.Details)
                {
                    stockAlarmEntities.Add(new StockAlarmEntity
                    {
                        PID = detail.PID,
                        KID = detail.KID,
                        Qty = detail.Qty,
                        RowIndex = detail.__RowIndex,
                        FullName = detail.FullName,
                        UserCode = detail.UserCode,
                    });
                }
                var returnStockAlarms = ValidatorUtil.GetStockAlarmExList(SaleBillEntity.ModifyAuditBill, SaleBillEntity.BillNumberId,
                    SaleBillEntity.BillType, stockAlarmEntities, 1);
                // The alarm confirmation fires only while CheckIndex is -1 and carries -999 as its
                // skip index, so any other CheckIndex suppresses it.
                if (returnStockAlarms != null && returnStockAlarms.Count > 0 && SaleBillEntity.CheckIndex == -1)
                {//-1是第一次检验的时候传进去的值
                    BillHandleResultException.ThrowConfirmWithDtSkip(true, string.Empty, MsgType.WithAlarmStock, returnStockAlarms.ToDataTable(), -999);
                }
            }
        }

        /// <summary>
        /// Order rules per line. The parameter is the caller's combined flag, true on the pre-save
        /// pass or when key data is unchanged, and it gates only the quantity comparison.
        /// </summary>
        private void CheckOrder(bool IsPreSaveCheck)
        {
            foreach (var detail in SaleBillEntity.Details)
            {
                // With OrderToSaleBillAudit on, a line with OrderBillID -1 on a non-opening bill
                // is rejected.
                if (UserConfigSetting.OrderToSaleBillAudit)
                {
                    BillHandleResultException.ThrowError((detail.OrderBillID == -1 && !SaleBillEntity.IsIni), string.Format("当前系统配置中设置了“只有通过引用订单的销售出库单才允许过账”   \n\n单据第 [{0}] 行商品【{1}】不是引用订单的记录，请删除该记录后继续！", detail.__RowIndex + 1, detail.FullName));
                }

                // Any OrderBillID other than -1 must still have a row in Bill_OrderBill.
                if (detail.OrderBillID != -1)
                {//如果引用了订单，按订单检查
                    var orderID = IDbContext.QueryFirstOrDefault(
                        "SELECT TOP 1 1 FROM Bill_OrderBill WHERE ID=@orderid", new { orderid = detail.OrderBillID }, IDbContext.Transaction);
                    if (orderID == null)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品引用的订单记录已被删除或修改，请确认后重试！", detail.__RowIndex + 1));
                    }
                }
                if (!IsPreSaveCheck && UserConfigSetting.CheckSaleQty)
                {
                    if (detail.OrderBillID != -1)//存在订单就验证订单数量
                    {
                        // Quantities are totalled over all lines that reference the same order, so
                        // split lines count together. Example: lines of 4 and 6 on one order give
                        // 10 for ControlQtyCondition, and the same total is recomputed for each of
                        // those lines.
                        decimal totalSaleQty = 0;
                        foreach (var de in SaleBillEntity.Details)
                        {
                            if (de.OrderBillID == detail.OrderBillID)
                            {
                                totalSaleQty += de.Qty;
                            }
                        }
                        //未完成订单数量
                        var uncompletedQty = ValidatorUtil.GetUncompletedQty(SaleBillEntity.BillType, detail.OrderBillID);
                        var exstr = string.Empty;
                        // ControlQtyCondition signals failure with false and fills exstr with the
                        // text inserted into the message.
                        var boo = ValidatorUtil.ControlQtyCondition(SaleBillEntity.BillType, totalSaleQty, uncompletedQty, out exstr);
                        BillHandleResultException.ThrowError(!boo, $"第【{detail.__RowIndex + 1}】行商品【{detail.FullName}】销售数量【{exstr}】未完成订单数量，不能过账！");
                    }
                }
            }
        }

        /// <summary>
        /// Only lines copied from a price-response bill (positive FromBillID and FromBillType
        /// PRICERESPONSE_VCHTYPE) are checked. Their source row must exist, and its IsStop must not
        /// be 1.
        /// </summary>
        private void CheckReferBillState()
        {
            foreach (var detail in SaleBillEntity.Details)
            {
                if (detail.FromBillID > 0 && detail.FromBillType == (int)TelriDor.Web.Models.BillType.PRICERESPONSE_VCHTYPE)
                {
                    var orderID = IDbContext.QueryFirstOrDefault(
 @"
                                        SELECT IsStop FROM Bill_PriceResponseBill WHERE ID=@orderid and BillType=@billtype", new { orderid = detail.FromBillID, billtype = detail.FromBillType }, IDbContext.Transaction);
                    if (orderID == null)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品引用的报价单记录已被删除或修改，请确认后重试！", detail.__RowIndex + 1));
                    }
                    if (orderID.IsStop == 1)
                    {
                        BillHandleResultException.ThrowError($"单据第 [{detail.__RowIndex + 1}] 行商品引用的报价单记录已被中止，不能保存！");
                    }
                }
            }
        }

        /// <summary>
        /// Serial validation for each line, delegated to ValidatorUtil. IsUInture is true when the
        /// line's MUID equals UID, and the import state is evaluated again for every line.
        /// </summary>
        private void CheckSeriaDetails()
        {
            bool IsUInture = false;

            foreach (var detail in SaleBillEntity.Details)
            {
                IsUInture = detail.MUID == detail.UID;

                ValidatorUtil.CheckSeriaDetails(SaleBillEntity.IsIni, SaleBillEntity.Draft,
                                      SaleBillEntity.BillType, detail.PID, detail.FullName, detail.Serial, detail.__RowIndex,
                                      IsUInture, detail.Qty, false, false, false, IsBillImport());
            }
        }

        /// <summary>
        /// Credit limit check. AchieveARValue fills the current receivable balance and the limit
        /// for the settlement unit and branch through its ref arguments.
        /// </summary>
        private void CheckArLimit()
        {
            decimal aracbalance = default;
            decimal aractrllimit = default;
            ValidatorUtil.AchieveARValue(SaleBillEntity.BID, SaleBillEntity.SID, ref aracbalance, ref aractrllimit);
            // Details.Count * 3 is the skip index this check's confirmation carries, so a
            // CheckIndex equal to it means the check is not repeated. Example: 4 lines give 12.
            if (SaleBillEntity.CheckIndex != SaleBillEntity.Details.Count * 3)
            { //表示Fname已经检查过了
                // The projected receivable is TotalMoney + balance - TotalInMoney -
                // PreferenceMoney. Example: 1000 + 5000 - 200 - 0 = 5800 exceeds a limit of 5000.
                // A negative limit disables the check, and opening bills are exempt.
                var totalMoney = SaleBillEntity.TotalMoney + aracbalance - SaleBillEntity.TotalInMoney - SaleBillEntity.PreferenceMoney;
                var nTotalMoney = string.Empty;
                if (!LimitSetting.LIMIT_CHECKSALEPRICE)
                {
                    nTotalMoney = "****";
                }
                else
                {
                    nTotalMoney = totalMoney.ToTotalDiaplay();
                }
                // A breach becomes a confirmation when LIMIT_OVER_CREDIT_SALEBILL_SAVE holds for a
                // draft or LIMIT_OVER_CREDIT_SALEBILL_PASS for a posting. Otherwise it is an error
                // that names saving or posting as the cancelled step.
                if ((SaleBillEntity.Draft && LimitSetting.LIMIT_OVER_CREDIT_SALEBILL_SAVE) || (!SaleBillEntity.Draft && LimitSetting.LIMIT_OVER_CREDIT_SALEBILL_PASS))
                {
                    BillHandleResultException.ThrowConfirmWithSkip(aractrllimit >= 0 && totalMoney > aractrllimit && !SaleBillEntity.IsIni, string.Format("本张单据如果过账，那么对结算单位的应收金额（{0} 元）将超过他的信用额度（{1}）！\n\n", nTotalMoney, aractrllimit.ToTotalDiaplay()), MsgType.WithBillConfirm, SaleBillEntity.Details.Count * 3);
                }
                else
                {
                    if (aractrllimit >= 0 && totalMoney > aractrllimit && !SaleBillEntity.IsIni)
                    {
                        BillHandleResultException.ThrowError(string.Format("本张单据如果过账，那么对结算单位的应收金额（{0} 元）将超过他的信用额度（{1}）！\n\n {2}操作将被取消，退回到单据编辑页面", nTotalMoney, aractrllimit.ToTotalDiaplay(), SaleBillEntity.Draft ? "保存" : "过账"));
                    }

                }
            }

        }

        /// <summary>
        /// The gate and line list match ValidateVirtualStockAfterSave; only the final ValidatorUtil
        /// call differs.
        /// </summary>
        private void CheckVirtualStock()
        {
            if (UserConfigSetting.isVirtualStock
                && UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)SaleBillEntity.BillType).ToString())
                && UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(SaleBillEntity.Draft)).ToString())
                && !SaleBillEntity.IsIni
                && SaleBillEntity.Details != null
                && SaleBillEntity.Details.Count > 0
                && !SaleBillEntity.SkipVirtualStock)
            {
                var virtualStockEntities = new List<VirtualStockEntity>();
                foreach (var detail in SaleBillEntity.Details)
                {
                    ValidatorUtil.AppendVirtualToTable(virtualStockEntities, detail.KID, detail.PID,
                                                       detail.ProduceDate, detail.ValidDate, detail.ItemId, detail.GoodsNumber,
                                                       detail.CargoID, detail.Qty, detail.UID, detail.MUID, detail.GoodsCostPrice, detail.OrderBillID);
                }
                ValidatorUtil.CheckVirtualStock(SaleBillEntity.BillNumberId, (int)SaleBillEntity.BillType, virtualStockEntities);
            }
        }

        /// <summary>
        /// Collects each line with an OrderBillID above 0, with its 0-based row index and order id.
        /// ValidatorUtil is called only when at least one such line exists.
        /// </summary>
        private void CheckOrderBillIsStop()
        {
            var dt = new DataTable();
            dt.Columns.Add("RowIndex");
            dt.Columns.Add("OrderID");
            //datatable里的记录行是从0开始，而传入执行的存储报错是从1开始，两者差1
            foreach (var item in SaleBillEntity.Details)
            {
                if (item.OrderBillID > 0)
                {
                    var newRow = dt.NewRow();
                    newRow["RowIndex"] = item.__RowIndex;
                    newRow["OrderID"] = item.OrderBillID;
                    dt.Rows.Add(newRow);
                }
            }
            if (dt.Rows.Count > 0)
            {
                ValidatorUtil.CheckOrderBillIsStop((int)SaleBillEntity.BillType, dt);
            }
        }

        /// <summary>
        /// Cost price validation, skipped when SkipCostPrice is set. With Costing 4, a line
        /// qualifies when its own CostingMethod is 0 or 2, its cost is not input and PromotCost is
        /// non-zero, and the list is validated even when empty. With Costing 0 or 2, a non-zero
        /// PromotCost and at least one line, every line without an input cost is included.
        /// </summary>
        private void ValidateCostPrice()
        {
            if (!SaleBillEntity.SkipCostPrice)
            {
                if (UserConfigSetting.Costing == 4)
                {
                    var costPriceEntities = new List<Core.Common.Entities.CostPriceEntity>();
                    foreach (var detail in SaleBillEntity.Details)
                    {
                        if (!detail.IsInputCostPrice && (detail.CostingMethod == 0 || detail.CostingMethod == 2) && UserConfigSetting.PromotCost != 0)
                        {
                            ValidatorUtil.AppendCostPriceToTable(costPriceEntities, detail.KID, detail.PID,
                                detail.ProduceDate, detail.ValidDate, detail.ItemId, detail.GoodsNumber,
                                detail.CargoID, 1);
                        }
                    }
                    ValidatorUtil.ValidateCostPrice(costPriceEntities, SaleBillEntity.BillNumberId, SaleBillEntity.BillType, SaleBillEntity.SID, SaleBillEntity.BillDate);
                }
                else
                {
                    if ((UserConfigSetting.Costing == 0 || UserConfigSetting.Costing == 2) && UserConfigSetting.PromotCost != 0 && SaleBillEntity.Details != null && SaleBillEntity.Details.Count > 0)
                    {
                        var costPriceEntities = new List<Core.Common.Entities.CostPriceEntity>();
                        foreach (var detail in SaleBillEntity.Details)
                        {
                            if (!detail.IsInputCostPrice)
                            {
                                ValidatorUtil.AppendCostPriceToTable(costPriceEntities, detail.KID, detail.PID,
                                                                   detail.ProduceDate, detail.ValidDate, detail.ItemId, detail.GoodsNumber,
                                                                   detail.CargoID, 1);
                            }
                        }
                        ValidatorUtil.ValidateCostPrice(costPriceEntities, SaleBillEntity.BillNumberId, SaleBillEntity.BillType, SaleBillEntity.SID, SaleBillEntity.BillDate);
                    }
                }
            }
        }

        /// <summary>
        /// Row shape for the Bas_PriceNameSet query in CheckPrice. DataField and Name come from
        /// column aliases and LimitValue is read directly. Limit is not selected and is filled
        /// afterwards from LimitSetting.GetValue(LimitValue).
        /// </summary>
        protected class PriceEntity
        {   //限价设置字段名称
            /// <summary>
            /// Becomes the column name in the minimum-price SQL after bracket escaping.
            /// </summary>
            public string DataField { get; set; } = null!;
            //最低售价
            public string Name { get; set; } = null!;
            //控制限价
            public bool Limit { get; set; }
            //控制字段
            public int LimitValue { get; set; }
        }
    }
}
