/*
 * Validates a sale bill entity at several points: ordinary save, posting, audit, re-edit of a
 * posted bill, the promotion screen, and after save. The constructor keeps the database context
 * and bill, and builds a CommonDomainValidator over the same context, which does most of the
 * shared rule checks. Each public entry point runs a fixed sequence of private checks against the
 * one SaleBillEntity held in the SaleBillEntity property. Every failure is reported through
 * BillHandleResultException calls, as an error or as a confirmation. The bill's CheckIndex value
 * is compared against the skip indices passed with those confirmations, so prompts below or at a
 * given index are bypassed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.DbConnection.Exceptions;
using TelriDor.Domain;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;
using CostPriceEntity = TelriDor.Web.CoreModules.Core.Common.Entities.CostPriceEntity;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBill.Validation
{
    /// <summary>
    /// Implements both the sale-specific validator interface and the generic domain validator
    /// interface, so it serves either caller; it keeps no state beyond the three properties set in
    /// the constructor.
    /// </summary>
    public class SaleBillDomainValidator : ISaleBillDomainValidator, IDomainValidator
    {
        #region 属性

        /// <summary>
        /// The context whose Transaction is passed to every direct query below, so the reads take
        /// part in the caller's open transaction.
        /// </summary>
        protected TelriDor.DbConnection.DbContext DbContext { get; set; }

        /// <summary>
        /// The bill under validation; every check reads from it and none of the shown code writes
        /// back to it.
        /// </summary>
        protected SaleBillEntity SaleBillEntity { get; set; }

        /// <summary>
        /// Built from the same DbContext in the constructor, so the shared checks it runs query
        /// through the same connection as the inline SQL here.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }
        #endregion 属性

        #region 初始化

        /// <summary>
        /// 验证器的初始化
        /// </summary>
        /// <param name="dbContext">数据操作对象</param>
        /// <param name="saleBillEntity">销售单据</param>
        public SaleBillDomainValidator(TelriDor.DbConnection.DbContext dbContext, SaleBillEntity saleBillEntity)
        {
            DbContext = dbContext;
            SaleBillEntity = saleBillEntity;
            // Created per validator, so each bill validation gets its own CommonDomainValidator
            // bound to this context.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        #endregion 初始化

        #region 实体验证方法

        /// <summary>
        /// 使用实体中Status的值来判断，该执行的验证，会调用对应的验证方法
        /// </summary>
        public void ProcessValidation()
        {
            // The order is header, then details, then totals and account checks, then the final
            // pre-save header check; the first failing check stops the rest.
            CheckBillIndex();
            CheckBillDetails();
            CheckBillEnd();
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 验证单据头
        /// </summary>
        public void CheckBillIndex()
        {
            // Runs first, before any bill-code or account check, and takes no data from the bill.
            ValidatorUtil.CheckValidateAccount();//检查上级不往下级分配
            // The bill-code checks run only when repeated codes are disallowed; with
            // BillCodeAllowRepeat on, the whole block is skipped.
            if (!UserConfigSetting.BillCodeAllowRepeat)
            {
                // A draft is exempt when BillCodeCreateTime is "2"; PassProcessValidation runs the
                // confirm-style code check for that same setting instead.
                if (!(SaleBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
                {
                    // Posted bills always reach this branch, and drafts reach it only when
                    // AlertBillCodeRepeat is on. Example: Draft=false gives true whatever the
                    // alert flag is.
                    if ((UserConfigSetting.AlertBillCodeRepeat && SaleBillEntity.Draft) || (!SaleBillEntity.Draft))
                    {
                        // IfBillCode selects between the plain code check and the variant that
                        // asks for confirmation.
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
                        // Reached only by a draft with AlertBillCodeRepeat off, which takes the
                        // auto variant of the code check.
                        ValidatorUtil.CheckBillCodeWithAuto(SaleBillEntity.BillType, SaleBillEntity.BillCode, SaleBillEntity.BillNumberId);
                    }
                }
            }
            // Checks the receivable/payable account against the branch, then the currency against
            // both, in that order.
            ValidatorUtil.CheckAcItems(SaleBillEntity.ARAPACID, SaleBillEntity.SID);
            ValidatorUtil.CheckCid(SaleBillEntity.ARAPACID, SaleBillEntity.SID, SaleBillEntity.CID);
            // The trailing 0 is passed as given; this call receives the draft flag and bill type
            // together with the date.
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(SaleBillEntity.SID, SaleBillEntity.IsIni, SaleBillEntity.BillDate, SaleBillEntity.Draft, SaleBillEntity.BillType, 0);
            // When ModifyAuditBill is 1, the opening-bill check is skipped; the same value also
            // gates CheckVirtualStock in CheckBillDetails.
            if (SaleBillEntity.ModifyAuditBill != 1)
            {
                ValidatorUtil.CheckIsiniBill(SaleBillEntity.IsIni, SaleBillEntity.SID, SaleBillEntity.BillNumberId, SaleBillEntity.BillType);
            }
            ValidatorUtil.CheckDiscount(SaleBillEntity.BillType, SaleBillEntity.Discount);
        }

        /// <summary>
        /// IsImport equal to 1 marks an imported bill; any other value is treated as entered by
        /// hand.
        /// </summary>
        private bool IsBillImport()
        {
            return SaleBillEntity.IsImport == 1;
        }

        /// <summary>
        /// 验证明细
        /// </summary>
        public void CheckBillDetails()
        {

            // Imported bills skip the stopped-order check and the minimum-discount check, but
            // still pass through the common and serial-number checks below.
            if (!IsBillImport())
            {
                CheckOrderBillIsStop();
                CheckBuyOrSaleMinDiscount();
            }
            // CheckCommonDetails and CheckSeriaDetails run for every bill, imported or not.
            CheckCommonDetails();
            CheckSeriaDetails();
            // Price, stock, order-quantity and virtual-stock checks are all skipped for imported
            // bills.
            if (!IsBillImport())
            {
                CheckPrice();
                CheckStockQty();
                CheckOrder();
                if (SaleBillEntity.ModifyAuditBill != 1)
                {
                    CheckVirtualStock();
                }
            }
        }

        /// <summary>
        /// 验证单据尾部与保存前验证
        /// </summary>
        public void CheckBillEnd()
        {
            // The rounding-off amount check runs first and for every bill; it receives the maker
            // along with both amounts.
            ValidatorUtil.CheckPreferenceMoney(SaleBillEntity.PreferenceMoney, SaleBillEntity.NPreferenceMoney, SaleBillEntity.Maker);
            // Imported bills skip the paid-amount cap, the credit limit and the VIP checks, but
            // not the rate check.
            if (!IsBillImport())
            {
                CheckOutOfPayMoney();
            }
            // Receives both the base-currency and the N-prefixed totals, so the rate can be
            // checked against the two sets of amounts.
            ValidatorUtil.CheckRate(SaleBillEntity.Rate, SaleBillEntity.TotalMoney, SaleBillEntity.NTotalMoney
                  , SaleBillEntity.TotalInMoney, SaleBillEntity.NTotalInMoney);

            if (!IsBillImport())
            {
                CheckArLimit();
                VipValidation();
            }
        }

        public void BeforeSaveIndexValidate()
        {
            // The -999 is passed as given, alongside the header date, type, branch and opening
            // flag.
            ValidatorUtil.BeforeSaveIndexValidate(SaleBillEntity.BillDate, SaleBillEntity.BillType, SaleBillEntity.SID, SaleBillEntity.IsIni, -999);
        }

        //验证单据是否通过
        public void PassProcessValidation()
        {
            // Applies the confirm-style code check that CheckBillIndex skips for drafts when
            // BillCodeCreateTime is "2" and repeats are disallowed.
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                ValidatorUtil.CheckBillCodeWithConfirm(SaleBillEntity.BillType, SaleBillEntity.BillCode, SaleBillEntity.BillNumberId);
            }
            // VIP checks run here only when both LIMIT_SALE_BILL and LIMIT_SALE_MODIFY are false.
            if (!LimitSetting.LIMIT_SALE_BILL && !LimitSetting.LIMIT_SALE_MODIFY)
            {
                VipValidation();
            }
        }

        //验证单据是否未审核
        public void BeforeProcessAuditValidation()
        {
            // Unlike CheckBillIndex, this runs the opening-bill check without looking at
            // ModifyAuditBill, and it runs CheckVirtualStock without the import or ModifyAuditBill
            // gates.
            ValidatorUtil.CheckIsiniBill(SaleBillEntity.IsIni, SaleBillEntity.SID, SaleBillEntity.BillNumberId, SaleBillEntity.BillType);
            CheckVirtualStock();
        }

        //保存单据是否过账
        public void ProcessAuditValidation(SaleBill_LoadBillOutputEntity outDateBill)
        {
            // Same sequence as ProcessValidation, with the posted-bill checks inserted after the
            // details, so field and row edits are compared against the stored bill before totals
            // are validated.
            CheckBillIndex();
            CheckBillDetails();
            // outDateBill is the stored version of the bill; the header and details checks compare
            // the edited entity against it.
            ValidPassAuditBillIndex(outDateBill);
            ValidPassAuditBillDetails(outDateBill);
            CheckBillEnd();
            BeforeSaveIndexValidate();
        }

        //验证过账的单据表头是否允许修改
        public void ValidPassAuditBillIndex(SaleBill_LoadBillOutputEntity outDateBill)
        {
            // The checks below form a priority chain: the first state that matches applies its
            // restrictions and returns, so a bill settled as a whole never reaches the per-goods,
            // invoice, return or exchange rules.
            if (outDateBill.BillIndexState.BalancedForBill == 1)
            {
                BillHandleResultException.ThrowError(SaleBillEntity.SID != outDateBill.SID,
                    "该单据已按单结算，不能修改分支机构，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.DealBID != outDateBill.DealBID,
                    "该单据已按单结算，不能修改往来单位，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.BID != outDateBill.BID,
                    "该单据已按单结算，不能修改结算单位，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.CID != outDateBill.CID,
                    "该单据已按单结算，不能修改币种，请确认后重试！");
                // The settled-amount floor is checked only when something has already been settled
                // or written off.
                if (SaleBillEntity.CompleteTotal != 0 || SaleBillEntity.ChargeOffTotal != 0)
                {
                    // Example: TotalMoney 1000, TotalInMoney 200, PreferenceMoney 0, CompleteTotal
                    // 700, ChargeOffTotal 200 gives 1000-200-0-700-200 = -100, below zero, so the
                    // edit is refused.
                    BillHandleResultException.ThrowError((SaleBillEntity.TotalMoney - SaleBillEntity.TotalInMoney
                                                          - SaleBillEntity.PreferenceMoney - SaleBillEntity.CompleteTotal - SaleBillEntity.ChargeOffTotal < 0),
                                                        "您修改后的单据金额小于本单已按单结算的总金额，不能保存，请确认后再试！");
                }
                // Returning here also skips the fee-share check at the end of the method.
                return;
            }
            // Any single detail settled by goods locks the header; this branch freezes the most
            // fields, including tax, discount, paid amount, account, rounding-off amount and VIP.
            if (outDateBill.Details.Where((item) => item.BillDetailState.BalancedForGoods == 1).Count() > 0)
            {
                BillHandleResultException.ThrowError(SaleBillEntity.SID != outDateBill.SID,
               "该单据已按商品结算，不能修改分支机构，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.DealBID != outDateBill.DealBID,
                    "该单据已按商品结算，不能修改往来单位，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.BID != outDateBill.BID,
                    "该单据已按商品结算，不能修改结算单位，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.CID != outDateBill.CID,
                    "该单据已按商品结算，不能修改币种，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.Tax != outDateBill.Tax,
                    "该单据已按商品结算，不能修改税率，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.Discount != outDateBill.Discount,
                    "该单据已按商品结算，不能修改扣率，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.TotalInMoney != outDateBill.TotalInMoney,
                    "该单据已按商品结算，不能修改实付金额，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.AID != outDateBill.AID,
                    "该单据已按商品结算，不能修改付款账户，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.PreferenceMoney != outDateBill.PreferenceMoney,
                    "该单据已按商品结算，不能修改抹零金额，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.VipId != outDateBill.VipId,
                    "该单据已按商品结算，不能修改VIP卡号，请确认后重试！");
                return;
            }
            // Invoice use locks branch, dealing unit, settlement unit and currency, but not the
            // amounts.
            if (outDateBill.Details.Where((item) => item.BillDetailState.CalledBySaleInvoice == 1).Count() > 0)
            {
                BillHandleResultException.ThrowError(SaleBillEntity.SID != outDateBill.SID,
                "该单据已被销售发票调用，不能修改分支机构，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.DealBID != outDateBill.DealBID,
                    "该单据已被销售发票调用，不能修改往来单位，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.BID != outDateBill.BID,
                    "该单据已被销售发票调用，不能修改结算单位，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.CID != outDateBill.CID,
                    "该单据已被销售发票调用，不能修改币种，请确认后重试！");
                return;
            }
            // Return use locks only branch and dealing unit; exchange use below also locks the
            // settlement unit.
            if (outDateBill.Details.Where((item) => item.BillDetailState.CalledBySaleBack == 1).Count() > 0)
            {
                BillHandleResultException.ThrowError(SaleBillEntity.SID != outDateBill.SID,
                "该单据已被销售退货单调用，不能修改分支机构，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.DealBID != outDateBill.DealBID,
                    "该单据已被销售退货单调用，不能修改往来单位，请确认后重试！");
                return;
            }
            if (outDateBill.Details.Where((item) => item.BillDetailState.CalledBySaleExchange == 1).Count() > 0)
            {
                BillHandleResultException.ThrowError(SaleBillEntity.SID != outDateBill.SID,
                "该单据已被销售换货单调用，不能修改分支机构，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.DealBID != outDateBill.DealBID,
                    "该单据已被销售换货单调用，不能修改往来单位，请确认后重试！");
                BillHandleResultException.ThrowError(SaleBillEntity.BID != outDateBill.BID,
                    "该单据已被销售换货单调用，不能修改结算单位，请确认后重试！");
                return;
            }
            // Reached only when no earlier state matched; once the fee-share flag is 1, any edit
            // is refused.
            if (outDateBill.BillIndexState.CalledBySaleFeeShare == 1)
            {
                BillHandleResultException.ThrowError(true,
                "您所需修改的销售出库单已做销售费用分摊，不能修改单据，如需修改请先红冲对应的费用分摊单后再修改！");
            }
        }

        //验证过账的单据明细是否允许修改
        public void ValidPassAuditBillDetails(SaleBill_LoadBillOutputEntity outDateBill)
        {
            #region 验证单据明细修改
            // Rows with a positive ID already exist in the stored bill; each is matched to its
            // stored row by ID, and an unmatched ID is skipped.
            foreach (SaleBillDetailEntity detail in SaleBillEntity.Details.Where((item) => item.ID > 0))
            {
                SaleBillOutputDetailEntity outDetails = outDateBill.Details.FirstOrDefault((item) => item.ID == detail.ID);
                if (outDetails != null)
                {

                    // Only a quantity change triggers the later cost-adjustment lookup; price
                    // changes on their own do not.
                    if (detail.Qty != outDetails.Qty)
                    {
                        //2017-9-2成本调价修改，修改数量时要判断，直接做扣库存，在成本调价之后至当前期间的成本差异做调整。如果改大了出现成本调价单，这个差异如果红冲成本调价单那里就会影响到后面单据，所以不能直接修改了
                        if (ValidatorUtil.HasAdPriceAfterPosted(SaleBillEntity.BillType, detail.PID, detail.KID, SaleBillEntity.SID,
                            detail.CargoID, detail.GoodsNumber, detail.ItemId, detail.ProduceDate, detail.ValidDate, SaleBillEntity.PostTime))
                        {
                            // This overload receives only the message, so the error is raised
                            // whenever the lookup above returns true.
                            BillHandleResultException.ThrowError(
                               string.Format("您所修改的商品[{0}]，在此单后续存在成本调价单，不能直接修改数量，如需修改，请红冲后续成本调价单后再试！"
                               + "\n注意：红冲成本调价单会影响成本调价单后续出库单的成本，请谨慎操作！", detail.FullName));
                        }
                    }
                    // Settled-by-goods rows freeze unit price, tax and discount, and the quantity
                    // may not fall below CompleteQTY. Example: CompleteQTY 8 allows Qty 8 or more,
                    // and Qty 7 is refused.
                    if (outDetails.BillDetailState.BalancedForGoods == 1)
                    {
                        BillHandleResultException.ThrowError(detail.NMPrice != outDetails.NMPrice,
                            string.Format("您修改的明细第[{0}]行商品[{1}]已按商品结算，不能修改销售单价，请确认后重试！", detail.__RowIndex + 1, detail.FullName));
                        BillHandleResultException.ThrowError(detail.Tax != outDetails.Tax,
                            string.Format("您修改的明细第[{0}]行商品[{1}]已按商品结算，不能修改税率，请确认后重试！", detail.__RowIndex + 1, detail.FullName));
                        BillHandleResultException.ThrowError(detail.Discount != outDetails.Discount,
                            string.Format("您修改的明细第[{0}]行商品[{1}]已按商品结算，不能修改扣率，请确认后重试！", detail.__RowIndex + 1, detail.FullName));
                        BillHandleResultException.ThrowError(detail.Qty < detail.CompleteQTY,
                            string.Format("您修改后的明细第[{0}]行商品[{1}]的数量小于本行商品已按商品结算的总数量，不能保存，请确认后再试", detail.__RowIndex + 1, detail.FullName));
                    }
                    else if (outDetails.BillDetailState.CalledBySaleBack == 1 || outDetails.BillDetailState.CalledBySaleExchange == 1)
                    {
                        // For rows used by a return or exchange, the quantity may not drop below
                        // BackQty; the settled-by-goods branch takes precedence when both states
                        // hold.
                        BillHandleResultException.ThrowError(detail.Qty < detail.BackQty,
                           string.Format("您本次修改后的明细第[{0}]行商品[{1}]的数量小于本行商品已退货的数量，不能保存，请确认后再试！", detail.__RowIndex + 1, detail.FullName));
                    }
                }
            }
            #endregion

            #region 验证单据明细新增
            // Rows with ID 0 or less are new; each is refused if a cost adjustment follows the
            // bill's PostTime for the same goods, warehouse, location, batch and dates.
            foreach (var detail in SaleBillEntity.Details.Where((item) => item.ID <= 0))
            {
                if (ValidatorUtil.HasAdPriceAfterPosted(SaleBillEntity.BillType, detail.PID, detail.KID, SaleBillEntity.SID,
               detail.CargoID, detail.GoodsNumber, detail.ItemId, detail.ProduceDate, detail.ValidDate, SaleBillEntity.PostTime))
                {
                    BillHandleResultException.ThrowError(
                       string.Format("您所新增的商品[{0}]，在此单后续存在成本调价单，不能直接新增，如需新增，请红冲后续成本调价单后再试！"
                       + "\n注意：红冲成本调价单会影响成本调价单后续出库单的成本，请谨慎操作！", detail.FullName));
                }
            }
            #endregion

            #region 验证单据明细删除
            // Stored rows whose ID no longer appears among the entity's details are treated as
            // deleted.
            foreach (var outDetails in outDateBill.Details.Where((item) => !SaleBillEntity.Details.Any((x) => x.ID == item.ID)))
            {
                if (ValidatorUtil.HasAdPriceAfterPosted(SaleBillEntity.BillType, outDetails.PID, outDetails.KID, SaleBillEntity.SID,
               outDetails.CargoID, outDetails.GoodsNumber, outDetails.ItemID, outDetails.ProduceDate, outDetails.ValidDate, SaleBillEntity.PostTime))
                {
                    BillHandleResultException.ThrowError(
                       string.Format("您所删除的商品[{0}]，在此单后续存在成本调价单，不能直接删除，如需删除，请红冲后续成本调价单后再试！" +
                       "\n注意：红冲成本调价单会影响成本调价单后续出库单的成本，请谨慎操作！", outDetails.FullName));
                }
                // Only the first matching state produces a message, checked in the order invoice,
                // return, exchange, settled by goods.
                if (outDetails.BillDetailState.CalledBySaleInvoice == 1)
                {
                    BillHandleResultException.ThrowError(
                        string.Format("您删除的商品明细[{0}]已被销售发票调用，不能删除，请确认后重试！", outDetails.FullName));
                }
                else if (outDetails.BillDetailState.CalledBySaleBack == 1)
                {
                    BillHandleResultException.ThrowError(
                        string.Format("您删除的商品明细[{0}]已调用销售退货单调用，不能删除，请确认后重试！", outDetails.FullName));
                }
                else if (outDetails.BillDetailState.CalledBySaleExchange == 1)
                {
                    BillHandleResultException.ThrowError(
                        string.Format("您删除的商品明细[{0}]已调用销售换货单调用，不能删除，请确认后重试！", outDetails.FullName));
                }
                else if (outDetails.BillDetailState.BalancedForGoods == 1)
                {
                    BillHandleResultException.ThrowError(
                        string.Format("您删除的商品明细[{0}]已被按商品结算，请先删除对应付款单按商品结算过程后后重试！", outDetails.FullName));
                }
            }
            #endregion
        }

        /// <summary>
        /// VIP的验证信息
        /// </summary>
        public void VipValidation()
        {
            // All four VIP checks run in this order; CheckVipCz gets a fixed true plus the paid
            // amount, payment type, account and branch.
            ValidatorUtil.CheckVipApplyStype(SaleBillEntity.VipId, SaleBillEntity.SID);
            ValidatorUtil.VipCardIsSysBaseAccount(SaleBillEntity.MultAType, SaleBillEntity.CID);
            ValidatorUtil.CheckVipCardNo(SaleBillEntity.VipId, SaleBillEntity.BillDate);
            ValidatorUtil.CheckVipCz(true, SaleBillEntity.NTotalInMoney, SaleBillEntity.MultAType, SaleBillEntity.AID, SaleBillEntity.SID);
        }

        /// <summary>
        /// 相视筛查
        /// </summary>
        public void DoPromoCheckFilter()
        {
            // Head checks run before detail checks, so a missing header field is reported before
            // any row problem.
            doPromoBillHeadCheck();
            doPromoBillDetailCheck();
        }

        /// <summary>
        /// 相视单据头检查
        /// </summary>
        public void doPromoBillHeadCheck()
        {
            // Each required header field is tested in turn, with zero IDs and empty strings
            // counting as missing.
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
        /// 相视单据明细检查
        /// </summary>
        public void doPromoBillDetailCheck()
        {
            // An empty detail list is refused before the loop, so the per-row checks always see at
            // least one row.
            BillHandleResultException.ThrowError(SaleBillEntity.Details.Count == 0, "没有填写出库商品！");
            foreach (SaleBillDetailEntity detail in SaleBillEntity.Details)
            {
                // Every message uses the 1-based row number: __RowIndex 0 is shown as row 1.
                string content = string.Format("第{0}行商品没有填写", detail.__RowIndex + 1);
                BillHandleResultException.ThrowError(string.IsNullOrEmpty(detail.FullName), content + "商品！");
                BillHandleResultException.ThrowError(detail.KID == 0, content + "仓库！");
                BillHandleResultException.ThrowError(detail.Qty == 0, content + "数量！");
                // A zero price is refused only when LIMIT_SALE_NOTGIFT_PRICEZERO is false.
                BillHandleResultException.ThrowError(!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO && detail.Price == 0, content + "单价！");
                BillHandleResultException.ThrowError(detail.Discount == 0, content + "扣率！");
                // Discount must lie strictly between 0 and 10. Example: 9.5 passes, while 10 or 0
                // is refused.
                BillHandleResultException.ThrowError(detail.Discount >= 10 || detail.Discount <= 0, content + "扣率,且系统要求大于0小于10！");
                BillHandleResultException.ThrowError(detail.FloatQty == 0, content + "浮动单位数量！");
                BillHandleResultException.ThrowError(detail.FloatUnitRate == 0, content + "浮动单位换算率！");
                // Null or empty remarks pass; otherwise at most 255 characters are allowed.
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(detail.Remarks) && detail.Remarks.Length > 255, content + "或者明细备注超过长度！");
                if (UserConfigSetting.mngcargospace)
                {
                    BillHandleResultException.ThrowError(detail.CargoID == 0, content + "出库货位！");
                }
                if (UserConfigSetting.IfUseGoodsNumber)
                {
                    BillHandleResultException.ThrowError(string.IsNullOrEmpty(detail.GoodsNumber), content + "批号！");
                }
                if (UserConfigSetting.mngSerial && detail.IfSerial == 1)
                {
                    // Serial numbers are split on the 'я' character, and the piece count must
                    // equal Qty. Example: "A1яA2яA3" gives 3, so Qty must be 3; an empty Serial
                    // counts as 0.
                    decimal qty = !string.IsNullOrEmpty(detail.Serial) ? detail.Serial.Split('я').Length : 0;
                    BillHandleResultException.ThrowError(detail.Qty != qty, string.Format("第{0}行商品的序列号必须和数量相等！", detail.__RowIndex + 1));
                }

                // The free-item check applies only to rows with no ItemId and only when IsFreeItem
                // is on; its condition reads the bill's PayTag.
                if (UserConfigSetting.IsFreeItem && detail.ItemId == 0)
                {
                    BillHandleResultException.ThrowError(string.IsNullOrEmpty(SaleBillEntity.PayTag) && SaleBillEntity.PayTag != "0", content + "自由项！");
                }
            }
        }

        public void ValidateVirtualStockAfterSave()
        {
            if (UserConfigSetting.isVirtualStock)
            {
                // VirtualStockBillType is a comma-separated list of bill-type numbers, and the
                // bill's numeric type must appear in it as a whole entry.
                if (UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)SaleBillEntity.BillType).ToString()))
                {
                    // DraftPosting holds "0" and/or "1": a draft maps to "0" (!true gives 0) and a
                    // posted bill maps to "1". Example: a DraftPosting of "1" checks posted bills
                    // only.
                    if (UserConfigSetting.DraftPosting.Split(',').Contains(Convert.ToInt32(!Convert.ToBoolean(SaleBillEntity.Draft)).ToString()))
                    {
                        // Opening bills, empty detail lists and bills flagged SkipVirtualStock are
                        // all left out.
                        if (!SaleBillEntity.IsIni && SaleBillEntity.Details != null && SaleBillEntity.Details.Count > 0 && !SaleBillEntity.SkipVirtualStock)
                        {
                            // The list collection is the same as in CheckVirtualStock; only the
                            // final call differs, going to CheckVirtualStockAfterSave.
                            List<VirtualStockEntity> virtualStockList = new List<VirtualStockEntity>();
                            foreach (SaleBillDetailEntity detail in SaleBillEntity.Details)
                            {
                                ValidatorUtil.AppendVirtualToTable(virtualStockList, detail.KID, detail.PID, detail.ProduceDate, detail.ValidDate,
                                    detail.ItemId, detail.GoodsNumber, detail.CargoID, detail.Qty, detail.UID, detail.MUID, detail.GoodsCostPrice, detail.OrderBillID);
                            }
                            ValidatorUtil.CheckVirtualStockAfterSave(SaleBillEntity.BillNumberId, (int)SaleBillEntity.BillType, virtualStockList);
                        }
                    }
                }
            }
        }
        #endregion 实体验证方法

        #region 验证方法

        /// <summary>
        /// 检查实付金额
        /// </summary>
        private void CheckOutOfPayMoney()
        {
            // Opening bills and PaymentSreceived equal to 1 both turn off the paid-amount cap.
            if (SaleBillEntity.IsIni || UserConfigSetting.PaymentSreceived == 1)
            {
                return;
            }
            // The sign of NTotalMoney picks the rule: for a positive bill, payment may not be
            // negative or exceed the amount; a negative bill mirrors both tests.
            if (SaleBillEntity.NTotalMoney >= 0)//正单
            {
                BillHandleResultException.ThrowError(SaleBillEntity.NTotalInMoney < 0, "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");
                // Example: NTotalMoney 100, NTotalInMoney 80, NPreferenceMoney 30 gives 100-80-30
                // = -10, below zero, so payment plus rounding-off exceeds the bill.
                if (SaleBillEntity.NTotalMoney - SaleBillEntity.NTotalInMoney - SaleBillEntity.NPreferenceMoney < 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                }
            }
            else//负单
            {
                BillHandleResultException.ThrowError(SaleBillEntity.NTotalInMoney > 0, "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");
                // Example: NTotalMoney -100, NTotalInMoney -80, NPreferenceMoney -30 gives
                // -100+80+30 = 10, above zero, so the mirrored cap is exceeded.
                if (SaleBillEntity.NTotalMoney - SaleBillEntity.NTotalInMoney - SaleBillEntity.NPreferenceMoney > 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// 检查最低折扣
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
            int EmployeeType = (int)UserSettingControler.EmployeeType.Invoice;
            // The floor comes from the current session's EID, not the bill's handler, for the
            // invoice employee type.
            decimal minDiscount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, EmployeeType);
            // A floor of 0 means no floor is set for this employee, so no table is built.
            if (minDiscount == 0)
            {
                return;
            }
            //创建临时表
            DataTable minDiscountTable = ValidatorUtil.CreateMinDiscountTable();

            // Collects every offending row first and raises a single confirmation with the whole
            // table, rather than stopping at the first row.
            for (var i = 0; i < SaleBillEntity.Details.Count; i++)
            {
                SaleBillDetailEntity detail = SaleBillEntity.Details[i];
                // Promotion rows are exempt. Example: with floor 8, a row at 7.5 is listed, and a
                // row at 8 is not.
                if (detail.Discount < minDiscount && !detail.IfPromotion)
                {
                    DataRow dr = minDiscountTable.NewRow();
                    // Row numbers are stored 1-based, and both discounts are formatted with the
                    // discount digit setting before display.
                    dr["RowIndex"] = detail.__RowIndex + 1;
                    dr["PtypeCode"] = detail.UserCode;
                    dr["PtypeFullName"] = detail.FullName;
                    dr["MinDiscount"] = DigitConfigSetting.FormaDigit(minDiscount, DigitType.Discount);
                    dr["Discount"] = DigitConfigSetting.FormaDigit(detail.Discount, DigitType.Discount);
                    minDiscountTable.Rows.Add(dr);
                }
            }
            // Only ThrowConfirmWithDt is called, with MsgType.SimplMinDiscountMsg, so this check
            // uses a confirmation rather than an error.
            if (minDiscountTable.Rows.Count > 0)
            {
                BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.SimplMinDiscountMsg, minDiscountTable);
            }
        }

        private void CheckCommonDetails()
        {
            // Runs one set of consistency checks per row, and the first failing row stops the
            // loop.
            foreach (SaleBillDetailEntity pdetail in SaleBillEntity.Details)
            {
                // Gift rows are refused outright unless LIMIT_SALE_ALLOW_INPUTGIT is set.
                if (Convert.ToBoolean(pdetail.IsGift) && !LimitSetting.LIMIT_SALE_ALLOW_INPUTGIT)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第[{0}]行中存在赠品商品，请确认后重试！", pdetail.__RowIndex + 1));
                }

                // For non-gift rows, when zero prices are disallowed, any zero among the six
                // N-prefixed price and total fields is refused.
                if (!Convert.ToBoolean(pdetail.IsGift) && !LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO)
                {
                    if ((pdetail.NMPrice == 0 || pdetail.NTotal == 0 || pdetail.NDiscountTotal == 0) ||
                        (pdetail.NMDiscountPrice == 0 || pdetail.NMTaxPrice == 0 || pdetail.NTaxTotal == 0))
                    {
                        BillHandleResultException.ThrowError(
                            string.Format("单据第[{0}]行商品的单价或金额为零，请确认后重试！", pdetail.__RowIndex + 1)
                            );
                    }
                }
                // Quantity must be strictly positive; this check runs for gifts as well.
                BillHandleResultException.ThrowError(pdetail.Qty <= 0, string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", pdetail.__RowIndex + 1));
                // The sign checks read Discount alongside Total and TaxTotal.
                if (pdetail.Total < 0 || pdetail.Discount < 0 || pdetail.TaxTotal < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在金额为负数的情况，请确认后重试！", pdetail.__RowIndex + 1));
                }
                if (pdetail.Price < 0 || pdetail.DiscountPrice < 0 || pdetail.TaxPrice < 0)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在价格为负数的情况，请确认后重试！", pdetail.__RowIndex + 1));
                }
                // The three totals must be all zero or all non-zero. Example: Total 100,
                // DiscountTotal 0, TaxTotal 113 mixes zero and non-zero and is refused.
                if (!(pdetail.Total != 0 && pdetail.DiscountTotal != 0 && pdetail.TaxTotal != 0))
                {
                    if (!(pdetail.Total == 0 && pdetail.DiscountTotal == 0 && pdetail.TaxTotal == 0))
                    {
                        BillHandleResultException.ThrowError("单据第" + (pdetail.__RowIndex + 1) + "行的明细数据中，"
                                                             + "金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！");
                    }
                }
                // The same all-or-none rule applies to Price, DiscountPrice and TaxPrice.
                if (!(pdetail.Price != 0 && pdetail.DiscountPrice != 0 && pdetail.TaxPrice != 0))
                {
                    if (!(pdetail.Price == 0 && pdetail.DiscountPrice == 0 && pdetail.TaxPrice == 0))
                    {
                        BillHandleResultException.ThrowError("单据第" + (pdetail.__RowIndex + 1) + "行的明细数据中，"
                                                             + "单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！");
                    }
                }
                //数量*价格与金额相差大于N％要给出提示
                if (pdetail.NDiscountTotal != 0)
                {
                    // The percentage drift between quantity times unit price and the amount must
                    // not exceed BillMoneyBalance. Example: MQty 10 × 9.9 = 99 against
                    // NDiscountTotal 100 gives |0.99-1|×100 = 1%, which is refused when
                    // BillMoneyBalance is 0.5.
                    if (System.Math.Abs((pdetail.MQty * pdetail.NMDiscountPrice) / pdetail.NDiscountTotal - 1) * 100
                        > UserConfigSetting.BillMoneyBalance)
                    {
                        BillHandleResultException.ThrowError(
                            string.Format("单据第{0}行的商品，（数量×单价）与金额相差大于{1}％，请确认后重试！", pdetail.__RowIndex + 1, UserConfigSetting.BillMoneyBalance)
                            );
                    }
                }
                // Each ratio test is guarded by a non-zero divisor; a zero total here skips the
                // test, which is consistent with the all-zero case allowed above.
                if (pdetail.Total != 0)
                {
                    if (System.Math.Abs((pdetail.Qty * pdetail.Price) / pdetail.Total - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                    {
                        BillHandleResultException.ThrowError(
                            string.Format("单据第{0}行的商品，基本单位（数量×单价）与金额相差大于{1}％，请确认后重试！", pdetail.__RowIndex + 1, UserConfigSetting.BillMoneyBalance)
                            );
                    }
                }
                if (pdetail.DiscountTotal != 0)
                {
                    if (System.Math.Abs((pdetail.Qty * pdetail.DiscountPrice) / pdetail.DiscountTotal - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                    {
                        BillHandleResultException.ThrowError(
                            string.Format("单据第{0}行的商品，基本单位（数量×折后单价）与折后金额相差大于{1}％，请确认后重试！", pdetail.__RowIndex + 1, UserConfigSetting.BillMoneyBalance)
                            );
                    }
                }
                if (pdetail.TaxTotal != 0)
                {
                    if (System.Math.Abs((pdetail.Qty * pdetail.TaxPrice) / pdetail.TaxTotal - 1) * 100 > UserConfigSetting.BillMoneyBalance)
                    {
                        BillHandleResultException.ThrowError(
                           string.Format("单据第{0}行的商品，基本单位（数量×含税单价）与价税合计相差大于{1}％，请确认后重试！", pdetail.__RowIndex + 1, UserConfigSetting.BillMoneyBalance)
                           );
                    }
                }
                // 税额与折后金额*税率的值相差不能大于0.5
                if (pdetail.TaxTotal != 0)
                {
                    // Tax money may differ from DiscountTotal × Tax / 100 by at most 0.5. Example:
                    // 200 × 13 / 100 = 26, so a TaxMoney of 26.6 (difference 0.6) is refused.
                    if (System.Math.Abs(pdetail.TaxMoney - (pdetail.DiscountTotal * pdetail.Tax) / 100) > 0.50000000000000000000000000000m)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，更改后的税额与折后金额*税率的值相差大于0.5，请确认后重试！", pdetail.__RowIndex + 1));
                    }
                }
                // Without double units, or when the unit rate is 1, the counts in the large unit
                // and the base unit must match exactly.
                if ((!UserConfigSetting.DoubleUnit || pdetail.MUnitRate == 1))
                {
                    if (pdetail.MQty != pdetail.Qty)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行商品【{1}】基本单位数量和大单位数量不相等，请修改数量重新保存！", (pdetail.__RowIndex + 1), pdetail.FullName));
                    }
                }
            }

        }

        /// <summary>
        /// 验证价格
        /// </summary>
        private void CheckPrice()
        {

            // costPrice is recomputed for every row, while LowSalePrice keeps its last value when
            // the low-price lookup is skipped.
            decimal costPrice = 0m;
            decimal LowSalePrice = 0m;

            string CPrice = string.Empty;
            string RPrice = string.Empty;
            string lowSalePriceStr = string.Empty;

            // A "****" set here is never overwritten inside the loop, so a user without the
            // cost-price permission sees masked values in every message.
            if (!LimitSetting.LIMIT_CHECKCOSTPRICE)
            {
                CPrice = "****";
            }

            if (!LimitSetting.LIMIT_CHECKRECPRICE)
            {
                RPrice = "****";
            }

            for (int i = 0; i < SaleBillEntity.Details.Count; i++)
            {
                SaleBillDetailEntity entity = SaleBillEntity.Details[i];
                // Every costing method except 3 reads an average from stock; method 3 uses the
                // price carried on the row.
                if (entity.CostingMethod != 3)
                {
                    // The average is SUM(CostTotal) / SUM(QTY), with a zero quantity turned into
                    // NULL and then 0. Example: CostTotal 300 over QTY 20 gives 15, and no stock
                    // or zero quantity gives 0.
                    var CostPrice_Price = DbContext.QueryFirstOrDefault("SELECT TOP 1 CostPrice = CAST(ISNULL(CAST(SUM(CostTotal) AS NUMERIC(28,8))/CASE WHEN SUM(QTY)=0 THEN NULL ELSE SUM(QTY) END,0) AS numeric(28,8)) FROM Main_GoodsStocks WHERE PID=@PID and KID=@KID", new
                    {
                        PID = entity.PID,
                        KID = entity.KID
                    }, DbContext.Transaction);
                    costPrice = CostPrice_Price == null ? 0m : (decimal)CostPrice_Price.CostPrice;
                }
                else
                {
                    costPrice = entity.GoodsCostPrice;
                }
                // The lower-than-cost check runs only when posting, and never for gifts.
                if (!SaleBillEntity.Draft && !entity.IsGift)
                {
                    ValidatorUtil.ValidLowerCostPrice(entity.IsGift, entity.GoodsCostPrice, entity.DiscountPrice, entity.PID, entity.KID, entity.FullName, entity.CostingMethod, costPrice, "过账");
                }
                if (UserConfigSetting.LowSalePriceCheck != (int)DecidePopupType.NotCheck)
                {
                    bool price_InputSalePriceFormat = false;//sType价格
                    // The branch's pricetype flag chooses between the per-goods low price and the
                    // per-branch per-goods low price; if the branch row is missing, the per-goods
                    // table is used.
                    var PType_Price_StypeSet = DbContext.QueryFirstOrDefault("SELECT pricetype FROM Bas_stype WHERE SID=@SID", new { SID = SaleBillEntity.SID }, DbContext.Transaction);
                    if (PType_Price_StypeSet != null)
                    {
                        price_InputSalePriceFormat = Convert.ToBoolean(PType_Price_StypeSet.pricetype);
                    }
                    string getPriceSql = "select TOP 1 lowsaleprice from bas_ptype_price where PID=@PID and IsBaseUnitID=1";//通过PType获取
                    if (price_InputSalePriceFormat)
                    {
                        getPriceSql = "select TOP 1 lowsaleprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";//通过PTypeSType获取
                    }
                    // Both queries receive PID and SID, and only the branch query uses SID. A
                    // missing price row gives 0.
                    var PType_Price_Stype = DbContext.QueryFirstOrDefault(getPriceSql, new { PID = entity.PID, SID = SaleBillEntity.SID }, DbContext.Transaction);
                    LowSalePrice = PType_Price_Stype == null ? 0m : PType_Price_Stype.lowsaleprice;
                }
                // Reset for each row: it is masked unless LIMIT_DEFAULT_LOWSALEPRICE is granted,
                // and otherwise formatted from this row's LowSalePrice.
                lowSalePriceStr = string.Empty;
                if (!LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE)
                {
                    lowSalePriceStr = "****";
                }
                if (lowSalePriceStr != "****")
                {
                    lowSalePriceStr = LowSalePrice.ToPriceDisplay();
                }

                decimal recPrice = 0m;
                // The last purchase price is read only when a branch is set and is matched on
                // branch, goods and unit; a missing row or a null value stays 0.
                if (SaleBillEntity.SID > 0)
                {
                    string sql = "SELECT TOP 1 RecPrice,RecAppraisalPrice FROM Bas_PType_STypePrice WHERE SID=@SID AND PID=@PID AND UID=@UID";

                    var ptypeAppriasal = DbContext.QueryFirstOrDefault(sql, new
                    {
                        SID = SaleBillEntity.SID,
                        PID = entity.PID,
                        UID = entity.UID
                    }, DbContext.Transaction);
                    if (ptypeAppriasal != null)
                    {
                        recPrice = (decimal)(ptypeAppriasal.RecPrice != null ? ptypeAppriasal.RecPrice : 0m);
                    }
                }
                if (CPrice != "****")
                {
                    CPrice = costPrice.ToPriceDisplay();
                }
                if (RPrice != "****")
                {
                    RPrice = recPrice.ToPriceDisplay();
                }

                // Rows whose index is at or below CheckIndex skip every prompt in this block.
                // Example: CheckIndex 2 skips rows 0 to 2 and checks row 3; each confirmation
                // passes its own row index i.
                if (SaleBillEntity.CheckIndex < i)
                {
                    string PriceControlMessage = string.Empty;//成本价为负，售价低于成本价
                    string AppraisalMessage = string.Empty;//低于限价
                    // LowControlPrice picks which price is tested against the floor: 0 for the
                    // unit price, 1 for the discounted price, and any other value for the
                    // tax-inclusive price.
                    decimal minControlPrice = UserConfigSetting.LowControlPrice == 0 ? entity.Price : UserConfigSetting.LowControlPrice == 1 ? entity.DiscountPrice : entity.TaxPrice;

                    // Promotion and gift rows are never held to the minimum sale price.
                    if (UserConfigSetting.LowSalePriceCheck != (int)DecidePopupType.NotCheck && minControlPrice < LowSalePrice && !entity.IfPromotion && !entity.IsGift)
                    {
                        AppraisalMessage += string.Format("◆ {2}（ {0}  元）低于最低售价（ {1}  元）！\n\n", minControlPrice.ToPriceDisplay(), lowSalePriceStr, UserConfigSetting.LowControlPrice == 0 ? "销售单价" : UserConfigSetting.LowControlPrice == 1 ? "折后单价" : "含税单价");
                    }
                    // Under BanCheck, a price below the floor is refused outright, before any
                    // confirmation.
                    BillHandleResultException.ThrowError(AppraisalMessage != string.Empty && UserConfigSetting.LowSalePriceCheck == (int)DecidePopupType.BanCheck,
                        string.Format("单据第{0}行商品【{1}】：\n{2}\n 不允许保存", entity.__RowIndex + 1, entity.FullName, AppraisalMessage));

                    // Service goods skip the negative-cost, below-cost and below-last-purchase
                    // warnings.
                    if (!ValidatorUtil.IsServicePType(Convert.ToInt32(entity.PID)))
                    {
                        if (costPrice < 0)
                        {
                            // A negative cost is tolerated only for a draft, and only when costing
                            // is off globally or for the row, and only when the cost is exactly
                            // -1.
                            bool skipNegativeCost = SaleBillEntity.Draft
                                && (UserConfigSetting.Costing == (int)UserSettingControler.CostingType.NotCoseting || entity.CostingMethod == (int)UserSettingControler.CostingType.NotCoseting)
                                && costPrice == -1;
                            if (!skipNegativeCost)
                            {
                                PriceControlMessage += string.Format("◆ 成本价（ {0}  元）为负！  \n\n", CPrice);
                            }
                        }
                        if (UserConfigSetting.UnderCostPriceAlert)
                        {
                            if (entity.DiscountPrice < costPrice)
                            {
                                PriceControlMessage += string.Format("◆ 售价（ {0}  元）低于成本价（ {1}  元）！\n\n", entity.DiscountPrice.ToPriceDisplay(), CPrice);
                            }
                        }
                        //recPrice基本单位换算
                        if (UserConfigSetting.AlertSalePriceUnderRecPrice)
                        {
                            //MDiscountPrice 基本单位折后单价
                            if (entity.MDiscountPrice < recPrice)
                            {
                                PriceControlMessage += string.Format("◆ 售价（ {0}  元）低于该商品最近进价（ {1}  元）！\n\n"
                                                                     , entity.DiscountPrice.ToPriceDisplay()
                                                                    , RPrice);
                            }
                        }
                    }

                    // The stock message is appended only when CheckUnderGoodsStocks sets
                    // recordNoStock through its ref argument.
                    bool recordNoStock = false;
                    string voMessage = "";
                    if (UserConfigSetting.AlertSalePriceUnderGoodsStocks)
                    {
                        voMessage = ValidatorUtil.CheckUnderGoodsStocks(entity.CostingMethod, SaleBillEntity.IsIni, entity.PID, entity.KID, entity.Qty, ref recordNoStock);
                    }

                    // All warnings for the row are combined so that one confirmation shows them
                    // together.
                    string allMessage = AppraisalMessage + PriceControlMessage + (recordNoStock ? voMessage : "");
                    // Under PopUpBanSave, a floor breach uses the error-style button set;
                    // otherwise any collected message goes to the plain two-option confirmation
                    // below, both with skip index i.
                    BillHandleResultException.ThrowConfirmWithSkip(!string.IsNullOrEmpty(AppraisalMessage) && UserConfigSetting.LowSalePriceCheck == (int)DecidePopupType.PopUpBanSave,
                                                 string.Format("单据第{0}行商品【{1}】：\n\n{2}", entity.__RowIndex + 1, entity.FullName, allMessage),
                                                 MsgType.TwoOptionWithSkipSaveReturnBtnsError,
                                                 i);
                    //这是有成本的情况下，低于成本价则提示
                    BillHandleResultException.ThrowConfirmWithSkip(!string.IsNullOrEmpty(allMessage),
                                                 string.Format("单据第{0}行商品【{1}】：\n\n{2}", entity.__RowIndex + 1, entity.FullName, allMessage),
                                                 MsgType.TwoOptionWithSkipSaveReturnBtns,
                                                 i);
                }
                // This final guard reads NPrice and applies to non-gift rows regardless of
                // CheckIndex.
                if (!LimitSetting.LIMIT_SALE_NOTGIFT_PRICEZERO)
                {
                    BillHandleResultException.ThrowError(!entity.IsGift && entity.NPrice == 0, "非赠品商品单价不能为0！");
                }
            }
        }

        private void CheckStockQty()
        {
            // Only posted bills are checked against stock limits; drafts skip this method.
            if (!SaleBillEntity.Draft)
            {
                var stockAlarmList = new List<StockAlarmEntity>();
                foreach (SaleBillDetailEntity detail in SaleBillEntity.Details)
                {
                    // Builds one entry per row with the raw 0-based __RowIndex, and lets
                    // GetStockAlarmExList filter it against the lower limit.
                    stockAlarmList.Add(new StockAlarmEntity { PID = detail.PID, KID = detail.KID, Qty = detail.Qty, RowIndex = detail.__RowIndex, FullName = detail.FullName, UserCode = detail.UserCode });
                }
                var detailsExPID0 = ValidatorUtil.GetStockAlarmExList(SaleBillEntity.ModifyAuditBill, SaleBillEntity.BillNumberId, SaleBillEntity.BillType,
                    stockAlarmList, (int)PromptBoundaryValueType.LowerLimit);
                if (detailsExPID0 != null && detailsExPID0.Count > 0)
                {
                    // The confirmation is raised only when CheckIndex is -1, and passes -999 as
                    // the skip index.
                    if (SaleBillEntity.CheckIndex == -1)
                        BillHandleResultException.ThrowConfirmWithDtSkip(true, string.Empty, MsgType.SaleBillMsg, detailsExPID0.ToDataTable(), -999);
                }
            }
        }

        private void CheckOrder()
        {
            foreach (SaleBillDetailEntity detail in SaleBillEntity.Details)
            {
                if (UserConfigSetting.OrderToSaleBillAudit)
                {
                    // With OrderToSaleBillAudit on, every row must come from an order; an
                    // OrderBillID of -1 marks a row with no order.
                    BillHandleResultException.ThrowError(detail.OrderBillID == -1, string.Format("当前系统配置中设置了“只有通过引用订单的销售出库单才允许过账”   \n\n单据第 [{0}] 行商品【{1}】不是引用订单的记录，请删除该记录后继续！", detail.__RowIndex + 1, detail.FullName));
                }

                if (detail.OrderBillID != -1)
                {
                    // Checks the referenced order row still exists inside the transaction, and a
                    // missing row is refused.
                    var row = DbContext.QueryFirstOrDefault("SELECT TOP 1 1 FROM Bill_OrderBill WHERE ID=@orderid", new { orderid = detail.OrderBillID }, DbContext.Transaction);
                    if (row == null)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品引用的订单记录已被删除或修改，请确认后重试！", detail.__RowIndex + 1));
                    }
                }

                //检查订单
                if (UserConfigSetting.CheckSaleQty && detail.OrderBillID != -1)
                {
                    // Sums the quantity of every row sharing this order ID; the sum is recomputed
                    // for each such row. Example: two rows of order 15 with Qty 3 and 4 give 7,
                    // which is compared to the order's uncompleted quantity.
                    decimal sumSaleQty = 0;
                    foreach (SaleBillDetailEntity bsd in SaleBillEntity.Details)
                    {
                        if (bsd.OrderBillID == detail.OrderBillID)
                        {
                            sumSaleQty += bsd.Qty;
                        }
                    }
                    // ControlQtyCondition returns the verdict and fills errorMessage, which is
                    // placed in the refusal text.
                    decimal unCompleteQty = ValidatorUtil.GetUncompletedQty(SaleBillEntity.BillType, detail.OrderBillID);
                    string errorMessage = string.Empty;
                    BillHandleResultException.ThrowError(ValidatorUtil.ControlQtyCondition(SaleBillEntity.BillType, sumSaleQty, unCompleteQty, out errorMessage) == false, string.Format("第【{0}】行商品【{1}】销售数量【{2}】未完成订单数量，不能过账！", detail.__RowIndex + 1, detail.FullName, errorMessage));
                }
            }
        }

        //过账审核时序列号判断
        private void CheckSeriaDetails()
        {
            bool DoubleUnit = false;
            foreach (SaleBillDetailEntity item in SaleBillEntity.Details)
            {
                // DoubleUnit is true here when MUID equals UID, and it is passed per row to the
                // shared serial check, together with the import flag.
                DoubleUnit = item.MUID != item.UID ? false : true;
                ValidatorUtil.CheckSeriaDetails(SaleBillEntity.IsIni, SaleBillEntity.Draft, SaleBillEntity.BillType, item.PID, item.FullName, item.Serial,
                    item.__RowIndex, DoubleUnit, item.Qty, false, false, false, IsBillImport());
            }
        }

        /// <summary>
        /// 判断客户超额未还额是否超出信用额度，超出账户不让保存或过账
        /// </summary>
        private void CheckArLimit()
        {
            decimal cst_OutstandingAmount = 0;
            decimal cst_MaxBalance = 0;
            // Both values are filled through ref from the settlement unit and the branch, and
            // start at 0 in case nothing is found.
            ValidatorUtil.AchieveARValue(SaleBillEntity.BID, SaleBillEntity.SID, ref cst_OutstandingAmount, ref cst_MaxBalance);
            // The confirmation below is raised with skip index Details.Count * 3. Example: with 4
            // rows, a CheckIndex of 12 skips this whole credit check.
            if (SaleBillEntity.CheckIndex != SaleBillEntity.Details.Count * 3)
            {
                // Projected debt = this bill's total + existing outstanding − paid − rounding-off.
                // Example: 500 + 3000 − 100 − 0 = 3400.
                decimal totalDebt = SaleBillEntity.TotalMoney + cst_OutstandingAmount - SaleBillEntity.TotalInMoney - SaleBillEntity.PreferenceMoney;
                // When the LIMIT_OVER_CREDIT flag for the draft or posted case is granted, the
                // overrun is offered as a confirmation; otherwise it is a hard error.
                if ((SaleBillEntity.Draft && LimitSetting.LIMIT_OVER_CREDIT_SALEBILL_SAVE) ||
                    (!SaleBillEntity.Draft && LimitSetting.LIMIT_OVER_CREDIT_SALEBILL_PASS))
                {
                    // A negative MaxBalance never triggers the check, and opening bills are
                    // exempt. Example: 3400 against a limit of 3000 triggers it.
                    BillHandleResultException.ThrowConfirmWithSkip(cst_MaxBalance >= 0 && totalDebt > cst_MaxBalance && !SaleBillEntity.IsIni,
                        string.Format("本张单据如果过账，那么对结算单位的应收金额（{0} 元）将超过他的信用额度（{1}）！\n\n", totalDebt.ToTotalDiaplay(), cst_MaxBalance.ToTotalDiaplay()),
                        MsgType.TwoOptionWithSkipSaveReturnBtns, SaleBillEntity.Details.Count * 3);
                }
                else if (cst_MaxBalance >= 0 && totalDebt > cst_MaxBalance && !SaleBillEntity.IsIni)
                {
                    // The message names the save or post action according to the draft flag.
                    BillHandleResultException.ThrowError(string.Format("本张单据如果过账，那么对结算单位的应收金额（{0} 元）将超过他的信用额度（{1}）！\n\n {2}操作将被取消，退回到单据编辑页面",
                        totalDebt.ToTotalDiaplay(), cst_MaxBalance.ToTotalDiaplay(), SaleBillEntity.Draft ? "保存" : "过账"));
                }
            }
        }

        /// <summary>
        /// Uses the same gating and list as ValidateVirtualStockAfterSave, but calls
        /// CheckVirtualStock.
        /// </summary>
        private void CheckVirtualStock()
        {
            if (UserConfigSetting.isVirtualStock)
            {
                if (UserConfigSetting.VirtualStockBillType.Split(',').Contains(((int)SaleBillEntity.BillType).ToString()))
                {
                    if (UserConfigSetting.DraftPosting.Split(',').Contains
                        (Convert.ToInt32(!Convert.ToBoolean(SaleBillEntity.Draft)).ToString()))
                    {
                        if (!SaleBillEntity.IsIni && SaleBillEntity.Details != null && SaleBillEntity.Details.Count > 0 && !SaleBillEntity.SkipVirtualStock)
                        {
                            List<VirtualStockEntity> virtualStockList = new List<VirtualStockEntity>();
                            foreach (SaleBillDetailEntity detail in SaleBillEntity.Details)
                            {
                                ValidatorUtil.AppendVirtualToTable(virtualStockList, detail.KID, detail.PID, detail.ProduceDate, detail.ValidDate,
                                    detail.ItemId, detail.GoodsNumber, detail.CargoID, detail.Qty, detail.UID, detail.MUID, detail.GoodsCostPrice, detail.OrderBillID);
                            }
                            ValidatorUtil.CheckVirtualStock(SaleBillEntity.BillNumberId, (int)SaleBillEntity.BillType, virtualStockList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 订单是否中止
        /// </summary>
        private void CheckOrderBillIsStop()
        {
            // Builds a two-column table of the rows linked to orders and hands it to the shared
            // stopped-order check.
            DataTable DataSource = new DataTable();
            DataSource.Columns.Add("RowIndex");
            DataSource.Columns.Add("OrderID");
            foreach (SaleBillDetailEntity item in SaleBillEntity.Details)
            {
                // Only positive order IDs are included, so both -1 and 0 are left out; RowIndex is
                // stored 0-based.
                if (item.OrderBillID > 0)
                {
                    var dr = DataSource.NewRow();
                    dr["RowIndex"] = item.__RowIndex;
                    dr["OrderID"] = item.OrderBillID;
                    DataSource.Rows.Add(dr);
                }
            }
            // When no row references an order, the shared check is not called at all.
            if (DataSource.Rows.Count > 0)
            {
                ValidatorUtil.CheckOrderBillIsStop((int)SaleBillEntity.BillType, DataSource);
            }
        }

        private void ValidateCostPrice()
        {
            // SkipCostPrice on the bill bypasses every cost-price check in this method.
            if (SaleBillEntity.SkipCostPrice)
            {
                return;
            }
            // When Costing is 4, only rows whose own costing method is Lot or MonthSerial are
            // collected, and manually entered cost prices are skipped.
            if (UserConfigSetting.Costing == 4)
            {
                List<CostPriceEntity> ListCostPrice = new List<CostPriceEntity>();
                foreach (SaleBillDetailEntity detail in SaleBillEntity.Details)
                {
                    if (detail.IsInputCostPrice)
                    {
                        continue;
                    }
                    if (detail.CostingMethod == (int)UserSettingControler.CostingType.Lot || detail.CostingMethod == (int)UserSettingControler.CostingType.MonthSerial)
                    {
                        // Rows are added unless PromotCost is Abandon, each with a fixed final
                        // argument of 1.
                        if (UserConfigSetting.PromotCost != (int)UserSettingControler.PromotCosttype.Abandon)
                        {
                            ValidatorUtil.AppendCostPriceToTable(ListCostPrice, detail.KID, detail.PID, detail.ProduceDate, detail.ValidDate,
                            detail.ItemId, detail.GoodsNumber, detail.CargoID, 1);
                        }
                    }
                }
                // Called even when no rows were collected, so ValidateCostPrice can receive an
                // empty list.
                ValidatorUtil.ValidateCostPrice(ListCostPrice, SaleBillEntity.BillNumberId, SaleBillEntity.BillType, SaleBillEntity.SID, SaleBillEntity.BillDate);
            }
            else if (UserConfigSetting.Costing == (int)UserSettingControler.CostingType.Lot || UserConfigSetting.Costing == (int)UserSettingControler.CostingType.MonthSerial)
            {
                // With global Lot or MonthSerial costing, every row without a manual cost is
                // collected, but only when PromotCost is not Abandon and details exist.
                if (UserConfigSetting.PromotCost != (int)UserSettingControler.PromotCosttype.Abandon && SaleBillEntity.Details != null && SaleBillEntity.Details.Count > 0)
                {
                    List<CostPriceEntity> ListCostPrice = new List<CostPriceEntity>();
                    foreach (SaleBillDetailEntity detail in SaleBillEntity.Details)
                    {
                        if (!detail.IsInputCostPrice)
                        {
                            ValidatorUtil.AppendCostPriceToTable(ListCostPrice, detail.KID, detail.PID, detail.ProduceDate, detail.ValidDate,
                               detail.ItemId, detail.GoodsNumber, detail.CargoID, 1);
                        }
                    }
                    ValidatorUtil.ValidateCostPrice(ListCostPrice, SaleBillEntity.BillNumberId, SaleBillEntity.BillType, SaleBillEntity.SID, SaleBillEntity.BillDate);
                }
            }
        }
        #endregion 验证方法



    }
}
