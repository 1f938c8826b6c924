/*
 * Validates a purchase bill before it is saved, passed or re-audited. When a rule fails it raises
 * an error or a confirmation prompt through BillHandleResultException. ProcessValidation and
 * ProcessAuditValidation both run header checks, then detail checks, then closing money checks, in
 * that order. The audit path also compares the edited bill with its previously stored version, so
 * rows and header fields already used by settlements, invoices, returns, exchanges or fee shares
 * cannot be changed. Shared rules go to a CommonDomainValidator built on the same DbContext, and
 * the direct queries here run in that context's current transaction.
 */
namespace TelriDor.Web.CoreModules.Core.Buy.BuyBill.Validation
{
    using Domain;
    using TelriDor;
    using TelriDor.DbConnection;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.Billings.Exceptions;
    using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Repositories;
    using TelriDor.Web.CoreModules.Core.Common.Entities;
    using TelriDor.Web.CoreModules.Core.Common.Validation;
    using TelriDor.Web.Models.Bill;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// Holds one bill and one database context for its lifetime. A caller builds one validator per
    /// bill and then calls the entry method that matches the operation.
    /// </summary>
    public class BuyBillDomainValidator : IBuyBillDomainValidator, IDomainValidator
    {
        public BuyBillDomainValidator(DbContext dbContext, BuyBillEntity buyBillEntity)
        {
            this.DbContext = dbContext;
            this.BuyBillEntity = buyBillEntity;
            // The helper is built from the same context, so its queries share the connection and
            // transaction used by this class.
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// Entry point for an ordinary save. Header rules run first, then row rules, then the
        /// supplier rule for non-imported bills, then totals, and last the date rule just before
        /// saving. Each failure is raised as an exception, so the first failing rule stops the
        /// chain.
        /// </summary>
        public void ProcessValidation()
        {
            this.CheckBillIndex();
            this.CheckBillDetails();
            if (!this.IsBillImport())
            {
                this.CheckBuybillProviderEqualPtypeProvider();
            }
            this.CheckBillEnd();
            this.BeforeSaveIndexValidate();
        }

        /// <summary>
        /// Active only when the setting BuybillProviderEqualPtypeProvider is "1". For each row it
        /// looks in Bas_PType for the product with a positive BID that differs from the bill's
        /// DealBID. A hit means the product has its own supplier and it is not this bill's
        /// supplier, so the bill is rejected. Products with BID 0 or below never match and pass.
        /// One query runs per row.
        /// </summary>
        private void CheckBuybillProviderEqualPtypeProvider()
        {
            if (TelriDor.Web.Config.UserConfigSetting.BuybillProviderEqualPtypeProvider == "1")
            {
                foreach (BuyBillEntityDetail detail in this.BuyBillEntity.Details)
                {
                    TelriDor.DbConnection.SqlDbParameters parameters = new TelriDor.DbConnection.SqlDbParameters();
                    parameters.Add("@PID", (object) detail.PID, null, null, null);
                    parameters.Add("@DealBID", (object) this.BuyBillEntity.DealBID, null, null, null);
                    string sql = "SELECT PID FROM Bas_PType WHERE PID = @PID AND BID> 0 AND BID<> @DealBID";
                    if (this.DbContext.QueryFirstOrDefault(sql, parameters, this.DbContext.Transaction, null, null) != null)
                    {
                        TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("单据表头供货商和商品设置供货商不一致，不能过账，请确认后重试！", new object[0]));
                    }
                }
            }
        }

        /// <summary>
        /// Runs only the opening-bill check, for use before an audit operation begins.
        /// </summary>
        public void BeforeProcessAuditValidation()
        {
            this.ValidatorUtil.CheckIsiniBill(this.BuyBillEntity.IsIni, this.BuyBillEntity.SID, this.BuyBillEntity.BillNumberId, this.BuyBillEntity.BillType);
        }

        /// <summary>
        /// Passes the bill date, type, branch and opening flag to the shared helper. Both
        /// ProcessValidation and ProcessAuditValidation call this as their last step.
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            this.ValidatorUtil.BeforeSaveIndexValidate(this.BuyBillEntity.BillDate, this.BuyBillEntity.BillType, this.BuyBillEntity.SID, this.BuyBillEntity.IsIni, -999);
        }

        /// <summary>
        /// Row-level checks. Order-stop, minimum-discount, price, stock and order-quantity checks
        /// are skipped for imported bills. The common amount rules and serial rules apply to every
        /// bill. The discount and stock checks gather all offending rows before prompting; the
        /// others raise at the first failing row.
        /// </summary>
        public void CheckBillDetails()
        {
            if (!this.IsBillImport())
            {
                this.CheckOrderBillIsStop();
                this.CheckBuyOrSaleMinDiscount();
            }
            this.CheckCommonDetails();
            this.CheckSeriaDetails();
            if (!this.IsBillImport())
            {
                this.CheckPrice();
                this.CheckStockQty();
                this.CheckOrder();
            }
        }

        /// <summary>
        /// Closing checks on header money. They cover the rounding-off amount against the maker,
        /// the paid amount against the bill total, and the exchange rate against total and paid
        /// amounts in both currencies.
        /// </summary>
        public void CheckBillEnd()
        {
            this.ValidatorUtil.CheckPreferenceMoney(this.BuyBillEntity.PreferenceMoney, this.BuyBillEntity.NPreferenceMoney, this.BuyBillEntity.Maker);
            this.CheckOutOfPayMoney();
            this.ValidatorUtil.CheckRate(this.BuyBillEntity.Rate, this.BuyBillEntity.TotalMoney, this.BuyBillEntity.NTotalMoney, this.BuyBillEntity.TotalInMoney, this.BuyBillEntity.NTotalInMoney);
        }

        /// <summary>
        /// Header rules. The bill code check is skipped entirely when repeated codes are allowed.
        /// It is also skipped for drafts when BillCodeCreateTime is "2"; PassProcessValidation then
        /// checks the code when the bill is passed.
        /// </summary>
        public void CheckBillIndex()
        {
            //  验证会计账套号
            this.ValidatorUtil.CheckValidateAccount();
            if (!TelriDor.Web.Config.UserConfigSetting.BillCodeAllowRepeat)
            {
                if (!this.BuyBillEntity.Draft || (TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime != "2"))
                {
                    // Non-draft bills, and drafts with AlertBillCodeRepeat on, get a direct code
                    // check. IfBillCode picks between a plain check and one that asks the user to
                    // confirm.
                    if ((TelriDor.Web.Config.UserConfigSetting.AlertBillCodeRepeat && this.BuyBillEntity.Draft) || !this.BuyBillEntity.Draft)
                    {
                        if (!TelriDor.Web.Config.UserConfigSetting.IfBillCode)
                        {
                            this.ValidatorUtil.CheckBillCode(this.BuyBillEntity.BillType, this.BuyBillEntity.BillCode, this.BuyBillEntity.BillNumberId);
                        }
                        else
                        {
                            this.ValidatorUtil.CheckBillCodeWithConfirm(this.BuyBillEntity.BillType, this.BuyBillEntity.BillCode, this.BuyBillEntity.BillNumberId);
                        }
                    }
                    else if (!TelriDor.Web.Config.UserConfigSetting.AlertBillCodeRepeat && this.BuyBillEntity.Draft)
                    {
                        this.ValidatorUtil.CheckBillCodeWithAuto(this.BuyBillEntity.BillType, this.BuyBillEntity.BillCode, this.BuyBillEntity.BillNumberId);
                    }
                }
            }
            // These checks run for every bill whatever the code settings: account items, currency,
            // the branch-independent date rule, opening bills and the header discount.
            this.ValidatorUtil.CheckAcItems(this.BuyBillEntity.ARAPACID, this.BuyBillEntity.SID);
            this.ValidatorUtil.CheckCid(this.BuyBillEntity.ARAPACID, this.BuyBillEntity.SID, this.BuyBillEntity.CID);
            this.ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(this.BuyBillEntity.SID, this.BuyBillEntity.IsIni, this.BuyBillEntity.BillDate, this.BuyBillEntity.Draft, this.BuyBillEntity.BillType, 0);
            this.ValidatorUtil.CheckIsiniBill(this.BuyBillEntity.IsIni, this.BuyBillEntity.SID, this.BuyBillEntity.BillNumberId, this.BuyBillEntity.BillType);
            this.ValidatorUtil.CheckDiscount(this.BuyBillEntity.BillType, this.BuyBillEntity.Discount);
        }

        private bool IsBillImport()
        {
            // A bill counts as imported only when IsImport is exactly 1.
            return (this.BuyBillEntity.IsImport == 1);
        }

        /// <summary>
        /// Completes the deferred code check. When codes are created at pass time
        /// (BillCodeCreateTime "2") and repeats are not allowed, the code is checked with
        /// confirmation here, because CheckBillIndex skipped it for the draft.
        /// </summary>
        public void PassProcessValidation()
        {
            if ((TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2") && !TelriDor.Web.Config.UserConfigSetting.BillCodeAllowRepeat)
            {
                this.ValidatorUtil.CheckBillCodeWithConfirm(this.BuyBillEntity.BillType, this.BuyBillEntity.BillCode, this.BuyBillEntity.BillNumberId);
            }
        }

        /// <summary>
        /// Entry point for changing an already posted bill. outDateBill is the stored version
        /// loaded before the edit, and its fields are read directly. The comparisons against it run
        /// between the row checks and the closing money checks. The supplier rule from
        /// ProcessValidation is not part of this path.
        /// </summary>
        public void ProcessAuditValidation(BuyBill_LoadBillEntity outDateBill)
        {
            this.CheckBillIndex();
            this.CheckBillDetails();
            this.ValidPassAuditBillIndex(outDateBill);
            this.ValidPassAuditBillDetails(outDateBill);
            this.CheckBillEnd();
            this.BeforeSaveIndexValidate();
        }

        /// <summary>
        /// Connection and transaction used by every direct query in this class and by the helper.
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// The bill being validated. Its header fields and Details list are only read here, never
        /// changed.
        /// </summary>
        protected BuyBillEntity BuyBillEntity { get; set; }

        /// <summary>
        /// Shared rule helper built in the constructor over the same DbContext.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// Compares edited rows with stored rows in three passes. Rows with a positive ID are
        /// existing rows, matched by ID. Rows with ID 0 or below are new rows. Stored rows whose ID
        /// no longer appears are deletions. In every pass, a later cost adjustment on the same
        /// product, store and batch (HasAdPriceAfterPosted) blocks the change, and further rules
        /// protect rows already settled or used by other bills.
        /// </summary>
        public void ValidPassAuditBillDetails(BuyBill_LoadBillEntity outDateBill)
        {
            foreach (BuyBillEntityDetail detail in from item in this.BuyBillEntity.Details
                                                   where item.ID > 0
                                                   select item)
            {
                // A positive-ID row with no stored match is skipped without any check.
                BuyBill_LoadBill_DetailEntity detailEntity = outDateBill.Details.FirstOrDefault<BuyBill_LoadBill_DetailEntity>(item => item.ID == detail.ID);
                if (detailEntity != null)
                {
                    // Only a quantity change triggers the cost adjustment test, so editing just
                    // the price of such a row passes it.
                    if ((detail.Qty != detailEntity.Qty) && this.ValidatorUtil.HasAdPriceAfterPosted(this.BuyBillEntity.BillType, detail.PID, detail.KID, this.BuyBillEntity.SID, detail.CargoID, detail.GoodsNumber, detail.ItemID, detail.ProduceDate, detail.ValidDate, this.BuyBillEntity.Posttime))
                    {
                        TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("您所修改的商品[{0}]，在此单后续存在成本调价单，不能直接修改数量，如需修改，请红冲后续成本调价单后再试！\n注意：红冲成本调价单会影响成本调价单后续出库单的成本，请谨慎操作！", detail.FullName));
                    }
                    // A row settled by product may not change its unit price, tax rate or
                    // discount, and its quantity may not drop below CompleteQTY. Example: with
                    // CompleteQTY 8, changing Qty from 10 to 7 is rejected, while 9 passes. The
                    // return/exchange rule below applies only when the row is not settled by
                    // product.
                    if (detailEntity.BillDetailState.BalancedForGoods == 1)
                    {
                        TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(detail.NMPrice != detailEntity.NMPrice, string.Format("您修改的明细第[{0}]行商品[{1}]已按商品结算，不能修改销售单价，请确认后重试！", detail.__RowIndex + 1, detail.FullName));
                        TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(detail.Tax != detailEntity.Tax, string.Format("您修改的明细第[{0}]行商品[{1}]已按商品结算，不能修改税率，请确认后重试！", detail.__RowIndex + 1, detail.FullName));
                        TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(detail.Discount != detailEntity.Discount, string.Format("您修改的明细第[{0}]行商品[{1}]已按商品结算，不能修改扣率，请确认后重试！", detail.__RowIndex + 1, detail.FullName));
                        TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(detail.Qty < detail.CompleteQTY, string.Format("您修改后的明细第[{0}]行商品[{1}]的数量小于本行商品已按商品结算的总数量，不能保存，请确认后再试", detail.__RowIndex + 1, detail.FullName));
                    }
                    else if ((detailEntity.BillDetailState.CalledByBuyBack == 1) || (detailEntity.BillDetailState.CalledByBuyExchange == 1))
                    {
                        // Quantity may not drop below the amount already returned; an equal
                        // quantity is allowed.
                        TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(detail.Qty < detail.BackQty, string.Format("您本次修改后的明细第[{0}]行商品[{1}]的数量小于本行商品已退货的数量，不能保存，请确认后再试！", detail.__RowIndex + 1, detail.FullName));
                    }
                }
            }
            // New rows: any later cost adjustment on the matching stock blocks adding the row,
            // whatever its quantity.
            foreach (BuyBillEntityDetail detail in from item in this.BuyBillEntity.Details
                                                   where item.ID <= 0
                                                   select item)
            {
                if (this.ValidatorUtil.HasAdPriceAfterPosted(this.BuyBillEntity.BillType, detail.PID, detail.KID, this.BuyBillEntity.SID, detail.CargoID, detail.GoodsNumber, detail.ItemID, detail.ProduceDate, detail.ValidDate, this.BuyBillEntity.Posttime))
                {
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("您所新增的商品[{0}]，在此单后续存在成本调价单，不能直接新增，如需新增，请红冲后续成本调价单后再试！\n注意：红冲成本调价单会影响成本调价单后续出库单的成本，请谨慎操作！", detail.FullName));
                }
            }
            // Deleted rows are found by their ID being absent. The inner ID projection is
            // enumerated again for each stored row, so the work grows with stored rows times
            // edited rows. Each deleted row is first checked for later cost adjustments, then for
            // the first matching usage flag in the order shown, so at most one usage message is
            // raised per row.
            using (IEnumerator<BuyBill_LoadBill_DetailEntity> enumerator = (from item in outDateBill.Details
                                                                           where !(from x in this.BuyBillEntity.Details select x.ID).Contains<int>(item.ID)
                                                                           select item).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    BuyBill_LoadBill_DetailEntity item = enumerator.Current;
                    if (this.ValidatorUtil.HasAdPriceAfterPosted(this.BuyBillEntity.BillType, item.PID, item.KID, this.BuyBillEntity.SID, item.CargoID, item.GoodsNumber, item.ItemID, item.ProduceDate, item.ValidDate, this.BuyBillEntity.Posttime))
                    {
                        TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("您所删除的商品[{0}]，在此单后续存在成本调价单，不能直接删除，如需删除，请红冲后续成本调价单后再试！\n注意：红冲成本调价单会影响成本调价单后续出库单的成本，请谨慎操作！", item.FullName));
                    }
                    if (item.BillDetailState.CalledBySaleInvoice == 1)
                    {
                        TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("您删除的商品明细[{0}]已被采购发票调用，不能删除，请确认后重试！", item.FullName));
                    }
                    else if (item.BillDetailState.CalledBySaleBack == 1)
                    {
                        TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("您删除的商品明细[{0}]已调用采购退货单调用，不能删除，请确认后重试！", item.FullName));
                    }
                    else if (item.BillDetailState.CalledBySaleExchange == 1)
                    {
                        TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("您删除的商品明细[{0}]已调用采购换货单调用，不能删除，请确认后重试！", item.FullName));
                    }
                    else if (item.BillDetailState.BalancedForGoods == 1)
                    {
                        TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("您删除的商品明细[{0}]已被按商品结算，请先删除对应付款单按商品结算过程后后重试！", item.FullName));
                    }
                }
            }
        }

        /// <summary>
        /// Header comparison against the stored bill. Exactly one branch applies, chosen by
        /// precedence: settlement of the whole bill, then any row settled by product, then use by a
        /// purchase invoice, then a purchase return, then a purchase exchange, and last a fee
        /// share. Later branches lock fewer fields, except the fee share, which blocks any change
        /// at all.
        /// </summary>
        public void ValidPassAuditBillIndex(BuyBill_LoadBillEntity outDateBill)
        {
            if (outDateBill.BillIndexState.BalancedForBill == 1)
            {
                TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(!(this.BuyBillEntity.SID == outDateBill.SID), "该单据已按单结算，不能修改分支机构，请确认后重试！");
                TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(!(this.BuyBillEntity.DealBID == outDateBill.DealBID), "该单据已按单结算，不能修改往来单位，请确认后重试！");
                TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(!(this.BuyBillEntity.BID == outDateBill.BID), "该单据已按单结算，不能修改结算单位，请确认后重试！");
                TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(!(this.BuyBillEntity.CID == outDateBill.CID), "该单据已按单结算，不能修改币种，请确认后重试！");
                // The remaining-amount rule runs only when something has been settled or charged
                // off. Example: TotalMoney 1000, TotalInMoney 200, PreferenceMoney 0,
                // CompleteTotal 700 and ChargeOffTotal 200 give 1000-200-0-700-200 = -100, so the
                // edit is rejected. With TotalMoney 1100 the result is 0 and the edit passes.
                if ((this.BuyBillEntity.CompleteTotal != 0M) || (this.BuyBillEntity.ChargeOffTotal != 0M))
                {
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(((((this.BuyBillEntity.TotalMoney - this.BuyBillEntity.TotalInMoney) - this.BuyBillEntity.PreferenceMoney) - this.BuyBillEntity.CompleteTotal) - this.BuyBillEntity.ChargeOffTotal) < 0M, "您修改后的单据金额小于本单已按单结算的总金额，不能保存，请确认后再试！");
                }
            }
            else
            {
                // One row settled by product is enough to lock the header fields that feed
                // settlement. Besides the parties and currency, this covers tax, discount, paid
                // amount, payment account and rounding-off amount.
                if (outDateBill.Details.Where<BuyBill_LoadBill_DetailEntity>(item => item.BillDetailState.BalancedForGoods == 1).Count<BuyBill_LoadBill_DetailEntity>() > 0)
                {
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(!(this.BuyBillEntity.SID == outDateBill.SID), "该单据已按商品结算，不能修改分支机构，请确认后重试！");
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(!(this.BuyBillEntity.DealBID == outDateBill.DealBID), "该单据已按商品结算，不能修改往来单位，请确认后重试！");
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(!(this.BuyBillEntity.BID == outDateBill.BID), "该单据已按商品结算，不能修改结算单位，请确认后重试！");
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(!(this.BuyBillEntity.CID == outDateBill.CID), "该单据已按商品结算，不能修改币种，请确认后重试！");
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(this.BuyBillEntity.Tax != outDateBill.Tax, "该单据已按商品结算，不能修改税率，请确认后重试！");
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(this.BuyBillEntity.Discount != outDateBill.Discount, "该单据已按商品结算，不能修改扣率，请确认后重试！");
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(this.BuyBillEntity.TotalInMoney != outDateBill.TotalInMoney, "该单据已按商品结算，不能修改实付金额，请确认后重试！");
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(!(this.BuyBillEntity.AID == outDateBill.AID), "该单据已按商品结算，不能修改付款账户，请确认后重试！");
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(this.BuyBillEntity.PreferenceMoney != outDateBill.PreferenceMoney, "该单据已按商品结算，不能修改抹零金额，请确认后重试！");
                }
                else if (outDateBill.Details.Where<BuyBill_LoadBill_DetailEntity>(item => item.BillDetailState.CalledByBuyInvoice == 1).Count<BuyBill_LoadBill_DetailEntity>() > 0)
                {
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(!(this.BuyBillEntity.SID == outDateBill.SID), "该单据已被采购发票调用，不能修改分支机构，请确认后重试！");
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(!(this.BuyBillEntity.DealBID == outDateBill.DealBID), "该单据已被采购发票调用，不能修改往来单位，请确认后重试！");
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(!(this.BuyBillEntity.BID == outDateBill.BID), "该单据已被采购发票调用，不能修改结算单位，请确认后重试！");
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(!(this.BuyBillEntity.CID == outDateBill.CID), "该单据已被采购发票调用，不能修改币种，请确认后重试！");
                }
                else if (outDateBill.Details.Where<BuyBill_LoadBill_DetailEntity>(item => item.BillDetailState.CalledByBuyBack == 1).Count<BuyBill_LoadBill_DetailEntity>() > 0)
                {
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(!(this.BuyBillEntity.SID == outDateBill.SID), "该单据已被采购退货单调用，不能修改分支机构，请确认后重试！");
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(!(this.BuyBillEntity.DealBID == outDateBill.DealBID), "该单据已被采购退货单调用，不能修改往来单位，请确认后重试！");
                }
                else if (outDateBill.Details.Where<BuyBill_LoadBill_DetailEntity>(item => item.BillDetailState.CalledByBuyExchange == 1).Count<BuyBill_LoadBill_DetailEntity>() > 0)
                {
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(!(this.BuyBillEntity.SID == outDateBill.SID), "该单据已被采购换货单调用，不能修改分支机构，请确认后重试！");
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(!(this.BuyBillEntity.DealBID == outDateBill.DealBID), "该单据已被采购换货单调用，不能修改往来单位，请确认后重试！");
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(!(this.BuyBillEntity.BID == outDateBill.BID), "该单据已被采购换货单调用，不能修改结算单位，请确认后重试！");
                }
                else if (outDateBill.BillIndexState.CalledByBuyFeeShare == 1)
                {
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(true, "您所需修改的采购入库单已做采购费用分摊，不能修改单据，如需修改请先红冲对应的费用分摊单后再修改！");
                }
            }
        }

        /// <summary>
        /// Keeps the paid amount within the bill amount, using the bill-currency (N-prefixed)
        /// fields. Opening bills skip the check, as does the setting PaymentSreceived 1. For a
        /// total of zero or more, the paid amount must not be negative and total minus paid minus
        /// rounding-off must not go below zero. For a negative total both signs reverse.
        /// </summary>
        private void CheckOutOfPayMoney()
        {
            if (this.BuyBillEntity.IsIni || (TelriDor.Web.Config.UserConfigSetting.PaymentSreceived == 1))
            {
                return;
            }
            if (this.BuyBillEntity.NTotalMoney >= 0M)
            {
                TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(this.BuyBillEntity.NTotalInMoney < 0M, "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");
                // Example: NTotalMoney 100, NTotalInMoney 80 and NPreferenceMoney 30 give
                // 100-80-30 = -10, so the bill is rejected. With NTotalInMoney 70 the result is 0
                // and the bill passes.
                if (((this.BuyBillEntity.NTotalMoney - this.BuyBillEntity.NTotalInMoney) - this.BuyBillEntity.NPreferenceMoney) < 0M)
                {
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                }
            }
            else
            {
                TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(this.BuyBillEntity.NTotalInMoney > 0M, "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");
                if (((this.BuyBillEntity.NTotalMoney - this.BuyBillEntity.NTotalInMoney) - this.BuyBillEntity.NPreferenceMoney) > 0M)
                {
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                }
            }
        }

        private void CheckBuyOrSaleMinDiscount()
        {
            // Reads the current employee's minimum discount for business type 1; a limit of 0
            // turns the check off. Every row below the limit goes into one table, so the user sees
            // all offending rows in a single confirmation. Example: with limit 0.9 and row
            // discounts 1, 0.85 and 0.8, the table holds the second and third rows, numbered
            // one-based.
            byte busType = 1;
            decimal minDiscountExLimit = this.ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, busType);
            if (minDiscountExLimit != 0M)
            {
                DataTable table = this.ValidatorUtil.CreateMinDiscountTable();
                for (int i = 0; i < this.BuyBillEntity.Details.Count; i++)
                {
                    BuyBillEntityDetail detail = this.BuyBillEntity.Details[i];
                    if (detail.Discount < minDiscountExLimit)
                    {
                        DataRow row = table.NewRow();
                        row["RowIndex"] = detail.__RowIndex + 1;
                        row["PtypeCode"] = detail.UserCode;
                        row["PtypeFullName"] = detail.FullName;
                        // Both values are formatted with the price digit setting.
                        row["MinDiscount"] = TelriDor.Web.Config.DigitConfigSetting.FormaDigit(minDiscountExLimit, DigitType.PriceDigit);
                        row["Discount"] = TelriDor.Web.Config.DigitConfigSetting.FormaDigit(detail.Discount, DigitType.PriceDigit);
                        table.Rows.Add(row);
                    }
                }
                if (table.Rows.Count > 0)
                {
                    // The true condition makes this fire whenever at least one row was collected.
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowConfirmWithDt(true, "该商品折扣小于折扣下限！", MsgType.MsgCommen, table);
                }
            }
        }

        /// <summary>
        /// Arithmetic consistency rules for each row. They apply to every bill, imported ones
        /// included, and the first failing rule raises and stops validation.
        /// </summary>
        private void CheckCommonDetails()
        {
            foreach (BuyBillEntityDetail detail in this.BuyBillEntity.Details)
            {
                // Gift rows are rejected unless the limit setting allows gifts on purchase bills.
                if (Convert.ToBoolean(detail.IsGift) && !TelriDor.Web.Config.LimitSetting.LIMIT_BUY_ALLOW_INPUTGIT)
                {
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("单据第[{0}]行中存在赠品商品，请确认后重试！", detail.__RowIndex + 1));
                }
                // When the limit setting does not permit zero prices, a zero in any of the six
                // bill-currency price and amount fields rejects a non-gift row.
                if ((!Convert.ToBoolean(detail.IsGift) && !TelriDor.Web.Config.LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO) && ((((detail.NMPrice == 0M) || (detail.NTotal == 0M)) || ((detail.NDiscountTotal == 0M) || (detail.NMDiscountPrice == 0M))) || ((detail.NMTaxPrice == 0M) || (detail.NTaxTotal == 0M))))
                {
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("单据第[{0}]行商品的单价或金额为零，请确认后重试！", detail.__RowIndex + 1));
                }
                TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(detail.Qty <= 0M, string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", detail.__RowIndex + 1));
                // Discount is tested together with the amounts, so a negative discount reports the
                // amount message.
                if (((detail.Total < 0M) || (detail.Discount < 0M)) || (detail.TaxTotal < 0M))
                {
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在金额为负数的情况，请确认后重试！", detail.__RowIndex + 1));
                }
                if (((detail.Price < 0M) || (detail.DiscountPrice < 0M)) || (detail.TaxPrice < 0M))
                {
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在价格为负数的情况，请确认后重试！", detail.__RowIndex + 1));
                }
                // The three amounts must be all zero or all non-zero. Example: Total 0 with
                // DiscountTotal 5 meets both tests and is rejected. All three at 0, or all three
                // non-zero, pass.
                if ((((detail.Total == 0M) || (detail.DiscountTotal == 0M)) || (detail.TaxTotal == 0M)) && (((detail.Total != 0M) || (detail.DiscountTotal != 0M)) || (detail.TaxTotal != 0M)))
                {
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1));
                }
                // Same all-or-none rule for the three prices.
                if ((((detail.Price == 0M) || (detail.DiscountPrice == 0M)) || (detail.TaxPrice == 0M)) && (((detail.Price != 0M) || (detail.DiscountPrice != 0M)) || (detail.TaxPrice != 0M)))
                {
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1));
                }
                // Relative tolerance in percent between quantity times price and the stored
                // amount, compared with BillMoneyBalance. Example: MQty 3, NMDiscountPrice 10 and
                // NDiscountTotal 31 give |30/31 - 1| x 100 ≈ 3.23. With BillMoneyBalance 2 the row
                // is rejected; with 5 it passes. A zero amount skips the test, which avoids
                // dividing by zero.
                if ((detail.NDiscountTotal != 0M) && ((Math.Abs(((detail.MQty * detail.NMDiscountPrice) / detail.NDiscountTotal) - 1M) * 100M) > TelriDor.Web.Config.UserConfigSetting.BillMoneyBalance))
                {
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，（数量×单价）与金额相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, TelriDor.Web.Config.UserConfigSetting.BillMoneyBalance));
                }
                // The next three tests repeat the same tolerance in base units, against Total,
                // DiscountTotal and TaxTotal.
                if ((detail.Total != 0M) && ((Math.Abs(((detail.Qty * detail.Price) / detail.Total) - 1M) * 100M) > TelriDor.Web.Config.UserConfigSetting.BillMoneyBalance))
                {
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，基本单位（数量×单价）与金额相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, TelriDor.Web.Config.UserConfigSetting.BillMoneyBalance));
                }
                if ((detail.DiscountTotal != 0M) && ((Math.Abs(((detail.Qty * detail.DiscountPrice) / detail.DiscountTotal) - 1M) * 100M) > TelriDor.Web.Config.UserConfigSetting.BillMoneyBalance))
                {
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，基本单位（数量×折后单价）与折后金额相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, TelriDor.Web.Config.UserConfigSetting.BillMoneyBalance));
                }
                if ((detail.TaxTotal != 0M) && ((Math.Abs(((detail.Qty * detail.TaxPrice) / detail.TaxTotal) - 1M) * 100M) > TelriDor.Web.Config.UserConfigSetting.BillMoneyBalance))
                {
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，基本单位（数量×含税单价）与价税合计相差大于{1}％，请确认后重试！", detail.__RowIndex + 1, TelriDor.Web.Config.UserConfigSetting.BillMoneyBalance));
                }
                // Absolute tolerance on tax. Example: DiscountTotal 200 and Tax 13 give an
                // expected tax of 26, so TaxMoney 26.4 passes and 26.6 is rejected.
                if ((detail.TaxTotal != 0M) && (Math.Abs(detail.TaxMoney - ((detail.DiscountTotal * detail.Tax) / 100M)) > 0.5M))
                {
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，更改后的税额与折后金额*税率的值相差大于0.5，请确认后重试！", detail.__RowIndex + 1));
                }
                // When double units are off, or the row's unit rate is 1, the row-unit quantity
                // and the base-unit quantity must be equal.
                if (!TelriDor.Web.Config.UserConfigSetting.DoubleUnit || (detail.MUnitRate == 1M))
                {
                    if (detail.MQty != detail.Qty)
                    {
                        TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("单据第{0}行商品【{1}】基本单位数量和大单位数量不相等，请修改数量重新保存！", detail.__RowIndex + 1, detail.FullName));
                    }
                }
            }
        }

        /// <summary>
        /// Order rules per row. An OrderBillID of -1 marks a row not taken from an order, and such
        /// rows are rejected when OrderToBuyBillAudit is on. Referenced orders must still exist.
        /// With CheckBuyQty on, the quantity drawn from each order is compared with that order's
        /// uncompleted quantity.
        /// </summary>
        private void CheckOrder()
        {
            foreach (BuyBillEntityDetail detail in this.BuyBillEntity.Details)
            {
                if (TelriDor.Web.Config.UserConfigSetting.OrderToBuyBillAudit)
                {
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(detail.OrderBillID == -1, string.Format("当前系统配置中设置了“只有通过引用订单的采购入库单才允许过账”   \n\n单据第 [{0}] 行商品【{1}】不是引用订单的记录，请删除该记录后继续！", detail.__RowIndex + 1, detail.FullName));
                }
                if (detail.OrderBillID != -1)
                {
                    // Only checks that the order row exists, inside the current transaction.
                    object orderItem = this.DbContext.QueryFirstOrDefault("SELECT TOP 1 1 FROM Bill_OrderBill WHERE ID=@orderid", new { orderid = detail.OrderBillID }, this.DbContext.Transaction, null, null);
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(orderItem == null, string.Format("单据第 [{0}] 行商品引用的订单记录已被删除或修改，请确认后重试！", detail.__RowIndex + 1));
                }
                if (TelriDor.Web.Config.UserConfigSetting.CheckBuyQty && (detail.OrderBillID != -1))
                {
                    // Sums Qty over all rows that reference the same order, so several rows
                    // drawing on one order are judged together. Example: rows with Qty 5 and 7 on
                    // one order give 12, which the helper compares with the uncompleted quantity.
                    // The same total is recomputed and checked for each of those rows.
                    decimal currentQty = 0M;
                    foreach (BuyBillEntityDetail detailSave in this.BuyBillEntity.Details)
                    {
                        if (detailSave.OrderBillID == detail.OrderBillID)
                        {
                            currentQty += detailSave.Qty;
                        }
                    }
                    decimal uncompletedQty = this.ValidatorUtil.GetUncompletedQty(this.BuyBillEntity.BillType, detail.OrderBillID);
                    string msg = string.Empty;
                    // msg is filled by the helper and placed into the error text.
                    var isSatisfy = this.ValidatorUtil.ControlQtyCondition(this.BuyBillEntity.BillType, currentQty, uncompletedQty, out msg);
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(!isSatisfy, string.Format("第【{0}】行商品【{1}】采购数量【{2}】未完成订单数量，不能过账！", detail.__RowIndex + 1, detail.FullName, msg));
                }
            }
        }

        private void CheckOrderBillIsStop()
        {
            // Puts every row that references an order (OrderBillID above 0) into a two-column
            // table. It uses the raw __RowIndex, not the one-based number shown in messages. All
            // referenced orders are checked in one helper call, and no call is made when no row
            // references an order.
            DataTable table = new DataTable();
            table.Columns.Add("RowIndex");
            table.Columns.Add("OrderID");
            foreach (BuyBillEntityDetail detail in this.BuyBillEntity.Details)
            {
                if (detail.OrderBillID > 0)
                {
                    DataRow row = table.NewRow();
                    row["RowIndex"] = detail.__RowIndex;
                    row["OrderID"] = detail.OrderBillID;
                    table.Rows.Add(row);
                }
            }
            if (table.Rows.Count > 0)
            {
                this.ValidatorUtil.CheckOrderBillIsStop((int)this.BuyBillEntity.BillType, table);
            }
        }

        private void CheckPrice()
        {
            // Price prompts per row, governed by TopBuyPriceCheck: 4 rejects, 1 and 2 ask a
            // question, and 3 asks for authorization. Two findings can join in one message: the
            // discounted price differs from the last purchase price for the branch and unit, or
            // the controlled price exceeds the product's top purchase price. Rows with index up to
            // CheckIndex are not prompted, and each prompt carries the row index i.
            decimal num;
            num = 0M;
            for (int i = 0; i < this.BuyBillEntity.Details.Count; i++)
            {
                BuyBillEntityDetail detail = this.BuyBillEntity.Details[i];
                // With TopBuyPriceCheck 1 the top price is never loaded and num stays 0. Only the
                // last-price comparison can then add text.
                if (TelriDor.Web.Config.UserConfigSetting.TopBuyPriceCheck != 1)
                {
                    //  此处查询须是基本单位的最高限价
                    var basePriceTypeId = this.DbContext.QueryFirstOrDefault("SELECT pricetype FROM Bas_stype WHERE SID=@SID", new { SID = BuyBillEntity.SID }, this.DbContext.Transaction, null, null);
                    // When the branch's pricetype flag is set, the top price comes from the branch
                    // price table instead of the general one. Both queries read only the base-unit
                    // price row, and a branch with no Bas_stype row uses the general table.
                    bool useStypePrice = basePriceTypeId != null ? Convert.ToBoolean(basePriceTypeId.pricetype) : false;
                    string topBuyPriceSql = "select TOP 1 topbuyprice from bas_ptype_price where PID=@PID and IsBaseUnitID=1";
                    if (useStypePrice)
                    {
                        topBuyPriceSql = "select TOP 1 topbuyprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";
                    }
                    var price = this.DbContext.QueryFirstOrDefault(topBuyPriceSql, new { PID = detail.PID, SID = BuyBillEntity.SID }, this.DbContext.Transaction, null, null);
                    // A missing price row gives 0, and the top-price comparison below is then
                    // skipped.
                    if (price != null)
                    {
                        num = price.topbuyprice;
                    }
                    else
                    {
                        num = 0M;
                    }
                }
                string strTopBuyPrice = string.Empty;
                // Without the LIMIT_DEFAULT_TOPBUYPRICE right, the top price is masked in the
                // message; otherwise it is formatted for display.
                if (!TelriDor.Web.Config.LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE)
                {
                    strTopBuyPrice = "****";
                }
                if (strTopBuyPrice != "****")
                {
                    strTopBuyPrice = num.ToPriceDisplay();
                }
                decimal num3 = 0M;
                // The last purchase price is read per branch, product and the row's unit UID. When
                // SID is 0 or below it stays 0, which turns the last-price comparison off.
                if (this.BuyBillEntity.SID > 0)
                {
                    string sql = "SELECT TOP 1 RecPrice,RecAppraisalPrice FROM Bas_PType_STypePrice WHERE SID=@SID AND PID=@PID AND UID=@unitid";
                    var stypePrice = this.DbContext.QueryFirstOrDefault(sql, new { SID = BuyBillEntity.SID, PID = detail.PID, unitid = detail.UID }, this.DbContext.Transaction, null, null);
                    if (stypePrice != null)
                    {
                        num3 = (decimal)stypePrice.RecPrice;
                    }
                }
                string str2 = "";
                // The last-price warning applies only to non-gift rows, only when BuyNoteQualTip
                // is 1 and a previous price exists. Both prices are compared after ToPrice.
                // LIMIT_CHECKCOSTPRICE decides whether the actual prices appear in the text.
                if (((!detail.IsGift && (TelriDor.Web.Config.UserConfigSetting.BuyNoteQualTip == 1)) && ((num3 != 0M) && (detail.MDiscountPrice.ToPrice() != num3.ToPrice()))) && (this.BuyBillEntity.CheckIndex < i))
                {
                    if (TelriDor.Web.Config.LimitSetting.LIMIT_CHECKCOSTPRICE)
                    {
                        str2 = str2 + string.Format("◆ 价格与上次的采购价不等！ \n\n  上次采购价[{2} 元]    本次采购价[{3} 元]  \n\n", new object[] { detail.__RowIndex + 1, detail.FullName, num3.ToPriceDisplay(), detail.MDiscountPrice.ToPriceDisplay() });
                    }
                    else
                    {
                        str2 = str2 + string.Format("◆ 价格与上次的采购价不等！", detail.__RowIndex + 1, detail.FullName);
                    }
                }
                if (this.BuyBillEntity.CheckIndex < i)
                {
                    // HighControlPrice picks the price compared with the top price: 0 the unit
                    // price, 1 the discounted price, any other value the tax-inclusive price.
                    // Example: HighControlPrice 1, DiscountPrice 12 and top price 10 add the
                    // exceeds message.
                    decimal num4 = (TelriDor.Web.Config.UserConfigSetting.HighControlPrice == 0) ? detail.Price : ((TelriDor.Web.Config.UserConfigSetting.HighControlPrice == 1) ? detail.DiscountPrice : detail.TaxPrice);
                    if (((TelriDor.Web.Config.UserConfigSetting.TopBuyPriceCheck != 1) && (num != 0M)) && (num4 > num))
                    {
                        str2 = str2 + string.Format("◆ {2}（ {0}  元）高于最高进价（ {1}  元）！\n\n", num4.ToPriceDisplay(), strTopBuyPrice, (TelriDor.Web.Config.UserConfigSetting.HighControlPrice == 0) ? "采购单价" : ((TelriDor.Web.Config.UserConfigSetting.HighControlPrice == 1) ? "折后单价" : "含税单价"));
                    }
                    // For any one TopBuyPriceCheck value at most one of these three can fire.
                    // Values outside 1 to 4 raise nothing, even when str2 has text.
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError((!string.IsNullOrEmpty(str2) && (TelriDor.Web.Config.UserConfigSetting.TopBuyPriceCheck == 4)), string.Format("单据第{0}行商品【{1}】：\n{2}\n 不允许保存", detail.__RowIndex + 1, detail.FullName, str2));
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowConfirmWithSkip((!string.IsNullOrEmpty(str2) && ((TelriDor.Web.Config.UserConfigSetting.TopBuyPriceCheck == 2) || (TelriDor.Web.Config.UserConfigSetting.TopBuyPriceCheck == 1))), string.Format("单据第{0}行商品【{1}】：\n\n{2}", detail.__RowIndex + 1, detail.FullName, str2 ), MsgType.MsgCommenQuestionWithSkip, i);
                    TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowConfirmWithSkip((!string.IsNullOrEmpty(str2) && (TelriDor.Web.Config.UserConfigSetting.TopBuyPriceCheck == 3)), string.Format("单据第{0}行商品【{1}】：\n\n{2}", detail.__RowIndex + 1, detail.FullName, str2 ), MsgType.MsgCommenAuthorizeWithSkip, i);
                }
            }
        }

        private void CheckSeriaDetails()
        {
            // Checks serial numbers row by row through the helper. isBasePriceUnit tells it
            // whether the row's unit is the base unit (MUID equals UID), and the import flag is
            // passed through.
            bool isBasePriceUnit = false;
            foreach (BuyBillEntityDetail detail in this.BuyBillEntity.Details)
            {
                isBasePriceUnit = detail.MUID == detail.UID;
                this.ValidatorUtil.CheckSeriaDetails(this.BuyBillEntity.IsIni, this.BuyBillEntity.Draft, this.BuyBillEntity.BillType,  detail.PID,  detail.FullName, detail.Serial, detail.__RowIndex, isBasePriceUnit, detail.Qty, true, false, false, this.IsBillImport());
            }
        }

        private void CheckStockQty()
        {
            // Stock alarm check, skipped for drafts. All rows go to the helper in one list with
            // product, store and quantity, and any alarms come back as one table for a single
            // skip-capable confirmation. The prompt is raised only while CheckIndex is -1.
            if (this.BuyBillEntity.Draft)
            {
                return;
            }
            var alarmExList = new List<StockAlarmEntity>();
            foreach (BuyBillEntityDetail detail in this.BuyBillEntity.Details)
            {
                alarmExList.Add(new StockAlarmEntity { PID = detail.PID, KID = detail.KID, Qty = detail.Qty, RowIndex = detail.__RowIndex, FullName = detail.FullName, UserCode = detail.UserCode });
            }
            var stockAlarmExList = this.ValidatorUtil.GetStockAlarmExList(this.BuyBillEntity.ModifyAuditBill, this.BuyBillEntity.BillNumberId, this.BuyBillEntity.BillType, alarmExList, 0);
            if ((stockAlarmExList != null) && ((stockAlarmExList.Count > 0) && (this.BuyBillEntity.CheckIndex == -1)))
            {
                TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowConfirmWithDtSkip(true, string.Empty, MsgType.MsgStockAlarm, stockAlarmExList.ToDataTable<StockAlarmEntity>(), -999);
            }
        }
    }
}
