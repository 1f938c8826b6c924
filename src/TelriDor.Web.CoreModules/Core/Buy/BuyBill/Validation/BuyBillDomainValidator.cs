/*
 * Validates a purchase-receipt bill (BuyBillEntity) against system settings, user limits and
 * database state before it is saved or posted, or re-saved after its audit is reversed. One
 * instance holds the bill and a database context. Its checks either inspect the bill's header and
 * detail rows directly or query tables through IDbContext. Shared rules are handed to a
 * CommonDomainValidator built on the same context. ProcessValidation chains header, detail,
 * provider, end and bill-number checks, and ProcessAuditValidation adds comparisons with the
 * stored bill. Failures and prompts go through BillHandleResultException helpers, some of which
 * carry a skip index or a DataTable of offending rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyBill.Validation
{
    /// <summary>
    /// Holds no state beyond the three properties set in the constructor, so one instance serves
    /// one bill; every public method reads BuyBillEntity as it stands when called.
    /// </summary>
    public class BuyBillDomainValidator : IBuyBillDomainValidator
    {
        #region 构造函数
        /// <summary>
        /// Data access for every direct query here; each query passes IDbContext.Transaction so its
        /// reads join the caller's transaction.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// The bill under validation, fixed at construction; methods here only read its fields and
        /// never replace it.
        /// </summary>
        protected BuyBillEntity BuyBillEntity { get; set; }

        /// <summary>
        /// Shared rule set created in the constructor from the same context, so its queries use the
        /// same database and transaction holder as this class.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        public BuyBillDomainValidator(IDbContext dbContext, BuyBillEntity buyBillEntity)
        {
            this.IDbContext = dbContext;
            this.BuyBillEntity = buyBillEntity;
            this.ValidatorUtil = new CommonDomainValidator(dbContext);
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 过账/保存校验
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        /// <param name="IsPreSaveCheck"></param>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // The provider check and the final bill-number check do not take the two flags; only
            // the detail and end checks narrow their work with them.
            this.CheckBillIndex(IsCruxDataModify);

            this.CheckBillDetails(IsCruxDataModify, IsPreSaveCheck);

            // Imported bills skip the provider match; IsBillImport tests IsImport == 1.
            if (!IsBillImport())
            {
                CheckBuybillProviderEqualPtypeProvider();
            }

            this.CheckBillEnd(IsCruxDataModify, IsPreSaveCheck);

            // The modify-path bill-number check runs with the bill's own BillNumberId on every
            // call, rather than the plain BeforeSaveIndexValidate.
            this.BeforeModifySaveIndexValidate();
        }

        /// <summary>
        /// 当参数BuybillProviderEqualPtypeProvider=1时，检查采购单据的商品必须选择同供应商的商品或该商品的供应商没有定义
        /// </summary>
        private void CheckBuybillProviderEqualPtypeProvider()
        {
            // The setting is compared as the string "1"; any other value disables the whole check.
            if (UserConfigSetting.BuybillProviderEqualPtypeProvider == "1")//单据供应商必须与商品供应商相等
            {
                // One query per detail row, so a bill with N rows issues N lookups.
                foreach (var detail in BuyBillEntity.Details)
                {
                    var sqlDbParameters = new SqlDbParameters();
                    sqlDbParameters.Add("@PID", detail.PID);
                    sqlDbParameters.Add("@DealBID", BuyBillEntity.DealBID);
                    // A row comes back only when the product has a provider (BID > 0) that differs
                    // from the bill's DealBID, so products with BID 0 or less pass. Example:
                    // DealBID 7 with product BID 0 passes, and product BID 9 fails.
                    string sql = "SELECT PID FROM Bas_PType WHERE PID = @PID AND BID> 0 AND BID<> @DealBID";
                    var value = IDbContext.QueryFirstOrDefault<object>(sql, sqlDbParameters, IDbContext.Transaction);
                    // Only the existence of a row matters; the returned PID is not read.
                    if (value != null)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据表头供货商和商品设置供货商不一致，不能过账，请确认后重试！"));
                    }
                }
            }
        }

        /// <summary>
        /// 单据属性校验
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            // Account validity is checked before anything else on the header path.
            this.ValidatorUtil.CheckValidateAccount();

            // The credence check applies only when the bill is being fully modified.
            if (BuyBillEntity.IsAllModify)
            {
                this.ValidatorUtil.CheckCredence(BuyBillEntity.BillNumberId, (int)BuyBillEntity.BillType, BuyBillEntity.BillCode);
            }

            // 带出单号时,不进行单据编号中断校验
            if (!UserConfigSetting.BillCodeAllowRepeat && UserConfigSetting.BillCodeCreateTime != "2")
            {
                // Reached only when repeated bill codes are not allowed and BillCodeCreateTime is
                // not "2"; PassProcessValidation handles that "2" case at posting instead.
                if (UserConfigSetting.AlertBillCodeRepeat)
                {
                    // With AlertBillCodeRepeat on, IfBillCode picks between a plain duplicate
                    // check and one that asks the user to confirm.
                    if (!UserConfigSetting.IfBillCode)
                    {
                        // 单据编号重复提示客户端
                        this.ValidatorUtil.CheckBillCode(BuyBillEntity.BillType, BuyBillEntity.BillCode, BuyBillEntity.BillNumberId);
                    }
                    else
                    {
                        //  单据编号重复,提示确认
                        this.ValidatorUtil.CheckBillCodeWithConfirm(BuyBillEntity.BillType, BuyBillEntity.BillCode, BuyBillEntity.BillNumberId);
                    }
                }
                else
                {
                    //  单据编号重复不提示客户端
                    if (!UserConfigSetting.AlertBillCodeRepeat)
                    {
                        //根据系统配置自动调整单据的编号
                        this.ValidatorUtil.CheckBillCodeWithAuto(BuyBillEntity.BillType, BuyBillEntity.BillCode, BuyBillEntity.BillNumberId);
                    }
                }
            }

            // Account-item and currency checks both take ARAPACID and SID, and CheckCid also
            // receives the bill's CID.
            this.ValidatorUtil.CheckAcItems(BuyBillEntity.ARAPACID, BuyBillEntity.SID);

            this.ValidatorUtil.CheckCid(BuyBillEntity.ARAPACID, BuyBillEntity.SID, BuyBillEntity.CID);

            // The date check gets the opening-balance, draft and type flags, so initial and draft
            // bills reach the common rule with those states.
            this.ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(BuyBillEntity.SID, BuyBillEntity.IsIni, BuyBillEntity.BillDate,
                BuyBillEntity.Draft, BuyBillEntity.BillType, 0);

            // The same opening-balance check is reused on its own by BeforeProcessAuditValidation.
            this.ValidatorUtil.CheckIsiniBill(BuyBillEntity.IsIni, BuyBillEntity.SID, BuyBillEntity.BillNumberId, BuyBillEntity.BillType);

            // The header discount is checked last, against the bill type.
            this.ValidatorUtil.CheckDiscount(BuyBillEntity.BillType, BuyBillEntity.Discount);
        }

        /// <summary>
        /// Imported bills skip provider matching, order-stop, minimum-discount, price, stock and
        /// order checks. They still run the common row and serial checks, and the serial check
        /// receives this flag as well.
        /// </summary>
        private bool IsBillImport()
        {
            return BuyBillEntity.IsImport == 1;
        }

        /// <summary>
        /// 处理单据明细校验
        /// </summary>
        /// <param name="IsCruxDataModify">是否是核心值修改</param>
        /// <param name="IsPreSaveCheck">是否是预保存校验</param>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Full modification first requires every product to use an allowed costing method,
            // whatever the other two flags say.
            if (BuyBillEntity.IsAllModify)
            {
                this.CheckNonWAPType();
            }

            /* 以下校验，不 (单据是全面修改 并 没有核心数据修改或预保存 后再检查) 时才进行校验*/
            if (!IsBillImport())
            {
                // Condition shared by several blocks below: true for any bill not fully modified,
                // or for a fully modified bill when key data changed and this is not a pre-save
                // pass. Example: IsAllModify true, IsCruxDataModify true and IsPreSaveCheck false
                // give true; with IsPreSaveCheck true these checks are skipped.
                if (!BuyBillEntity.IsAllModify || (BuyBillEntity.IsAllModify & IsCruxDataModify & !IsPreSaveCheck))
                {
                    this.CheckOrderBillIsStop();
                    // Opening-balance bills skip the minimum-discount prompt.
                    if (!BuyBillEntity.IsIni) CheckBuyOrSaleMinDiscount();
                }
            }
            if (!BuyBillEntity.IsAllModify || (BuyBillEntity.IsAllModify & IsCruxDataModify & !IsPreSaveCheck))
            {
                // Common row rules also run for imported bills, under the same condition.
                this.CheckCommonDetails();
            }


            if (!BuyBillEntity.IsAllModify || (BuyBillEntity.IsAllModify & IsCruxDataModify & !IsPreSaveCheck))
            {
                // Serial checks follow the common row rules under the same condition and likewise
                // run for imported bills.
                this.CheckSeriaDetails();
            }

            if (!IsBillImport())
            {
                if (!BuyBillEntity.IsAllModify || (BuyBillEntity.IsAllModify & IsCruxDataModify & !IsPreSaveCheck))
                {
                    // CheckPrice passes each row index i with its prompts and only prompts rows
                    // whose index is greater than BuyBillEntity.CheckIndex.
                    this.CheckPrice();

                    this.CheckStockQty();
                }

                bool needCheck = true;

                // needCheck is true for pre-save passes or when no key data changed, and
                // CheckOrder skips its order-quantity comparison when it is true. Example:
                // IsPreSaveCheck false with IsCruxDataModify true gives false, so quantities are
                // compared.
                needCheck = IsPreSaveCheck || IsCruxDataModify == false ? true : false;

                this.CheckOrder(needCheck);
            }
        }

        /// <summary>
        /// 处理单据尾部校验
        /// </summary>
        /// <param name="IsCruxDataModify">是否是核心值修改</param>
        /// <param name="IsPreSaveCheck">是否是预保存校验</param>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Preference (rounding-off) money is checked for every bill, with the maker passed
            // along.
            this.ValidatorUtil.CheckPreferenceMoney(BuyBillEntity.PreferenceMoney, BuyBillEntity.NPreferenceMoney, BuyBillEntity.Maker);

            /* 以下校验，不 (单据是全面修改 并 没有核心数据修改或预保存 后再检查) 时才进行校验*/
            if (!BuyBillEntity.IsAllModify || (BuyBillEntity.IsAllModify & IsCruxDataModify & !IsPreSaveCheck))
            {
                // For a fully modified bill the payment-versus-amount rule runs only when key data
                // changed and this is not a pre-save pass.
                this.CheckOutOfPayMoney();
            }

            // The rate check sees both the base and the N-prefixed totals and paid amounts.
            this.ValidatorUtil.CheckRate(BuyBillEntity.Rate, BuyBillEntity.TotalMoney, BuyBillEntity.NTotalMoney,
                BuyBillEntity.TotalInMoney, BuyBillEntity.NTotalInMoney);
        }

        /// <summary>
        /// 保存前单据号校验
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            // ProcessValidation and ProcessAuditValidation use the modify variant below instead;
            // this variant takes no BillNumberId, and the -999 argument is passed unchanged.
            this.ValidatorUtil.BeforeSaveIndexValidate(BuyBillEntity.BillDate, BuyBillEntity.BillType, BuyBillEntity.SID, BuyBillEntity.IsIni, -999);
        }

        /// <summary>
        /// 修改后保存时进行单据号校验
        /// </summary>
        public void BeforeModifySaveIndexValidate()
        {
            // Same arguments as BeforeSaveIndexValidate plus the BillNumberId of the existing
            // bill.
            this.ValidatorUtil.BeforeModifySaveIndexValidate(BuyBillEntity.BillDate, BuyBillEntity.BillType,
                BuyBillEntity.SID, BuyBillEntity.IsIni, -999, BuyBillEntity.BillNumberId);
        }

        /// <summary>
        /// 过账前校验
        /// </summary>
        public void PassProcessValidation()
        {
            //带出单号的情况下 不需要校验单据号是否重复
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)//不允许重号
            {
                //  单据编号重复,提示确认
                ValidatorUtil.CheckBillCodeWithConfirm(BuyBillEntity.BillType, BuyBillEntity.BillCode, BuyBillEntity.BillNumberId);
            }
        }

        /// <summary>
        /// 反审核前校验
        /// </summary>
        public void BeforeProcessAuditValidation()
        {
            // Before an audit is reversed, only the opening-balance check from the header path
            // runs.
            this.ValidatorUtil.CheckIsiniBill(BuyBillEntity.IsIni, BuyBillEntity.SID, BuyBillEntity.BillNumberId, BuyBillEntity.BillType);
        }

        /// <summary>
        /// 汇总校验,反审核时进行修改属性校验
        /// </summary>
        /// <param name="outDateBill"></param>
        public void ProcessAuditValidation(BuyBill_LoadBillEntity outDateBill, bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //基础校验
            this.CheckBillIndex(IsCruxDataModify);

            // Base checks use the caller's flags; the comparisons with the stored bill outDateBill
            // come next.
            this.CheckBillDetails(IsCruxDataModify, IsPreSaveCheck);

            //特殊校验
            this.ValidPassAuditBillIndex(outDateBill);
            // The header comparison runs before the per-row comparison.
            this.ValidPassAuditBillDetails(outDateBill);


            // Passing true, true reduces CheckBillEnd's shared condition to !IsAllModify, so a
            // fully modified bill skips CheckOutOfPayMoney here while other bills still run it.
            this.CheckBillEnd(true, true);//反审核强制检查最后

            this.BeforeModifySaveIndexValidate();
        }

        /// <summary>
        /// 单据属性关键值校验
        /// </summary>
        /// <param name="outDateBill"></param>
        public void ValidPassAuditBillIndex(BuyBill_LoadBillEntity outDateBill)
        {
            // Only the first matching branch applies. Settlement by bill comes first, then
            // settlement by goods, then invoice, return, exchange and fee-share references, and
            // each locks a different set of header fields against the stored bill.
            if (outDateBill.BillIndexState.BalancedForBill == 1)
            {
                BillHandleResultException.ThrowError(BuyBillEntity.SID != outDateBill.SID, "该单据已按单结算，不能修改分支机构，请确认后重试！");
                BillHandleResultException.ThrowError(BuyBillEntity.DealBID != outDateBill.DealBID, "该单据已按单结算，不能修改往来单位，请确认后重试！");
                BillHandleResultException.ThrowError(BuyBillEntity.BID != outDateBill.BID, "该单据已按单结算，不能修改结算单位，请确认后重试！");
                BillHandleResultException.ThrowError(BuyBillEntity.CID != outDateBill.CID, "该单据已按单结算，不能修改币种，请确认后重试！");

                // The remaining-amount rule applies only once something has been settled or
                // charged off. Example: TotalMoney 1000, TotalInMoney 200, PreferenceMoney 0,
                // CompleteTotal 500 and ChargeOffTotal 400 give -100, which is rejected.
                if (BuyBillEntity.CompleteTotal != 0 || BuyBillEntity.ChargeOffTotal != 0)
                {
                    BillHandleResultException.ThrowError((BuyBillEntity.TotalMoney - BuyBillEntity.TotalInMoney - BuyBillEntity.PreferenceMoney - BuyBillEntity.CompleteTotal - BuyBillEntity.ChargeOffTotal) < 0,
                        "您修改后的单据金额小于本单已按单结算的总金额，不能保存，请确认后再试！");
                }
            }
            else if (outDateBill.Details.Where(item => item.BillDetailState.BalancedForGoods == 1).Count() > 0)
            {
                // A single detail settled by goods locks the whole header, including tax,
                // discount, paid amount, payment account and rounding money.
                BillHandleResultException.ThrowError(BuyBillEntity.SID != outDateBill.SID, "该单据已按商品结算，不能修改分支机构，请确认后重试！");
                BillHandleResultException.ThrowError(BuyBillEntity.DealBID != outDateBill.DealBID, "该单据已按商品结算，不能修改往来单位，请确认后重试！");
                BillHandleResultException.ThrowError(BuyBillEntity.BID != outDateBill.BID, "该单据已按商品结算，不能修改结算单位，请确认后重试！");
                BillHandleResultException.ThrowError(BuyBillEntity.CID != outDateBill.CID, "该单据已按商品结算，不能修改币种，请确认后重试！");
                BillHandleResultException.ThrowError(BuyBillEntity.Tax != outDateBill.Tax, "该单据已按商品结算，不能修改税率，请确认后重试！");
                BillHandleResultException.ThrowError(BuyBillEntity.Discount != outDateBill.Discount, "该单据已按商品结算，不能修改扣率，请确认后重试！");
                BillHandleResultException.ThrowError(BuyBillEntity.TotalInMoney != outDateBill.TotalInMoney, "该单据已按商品结算，不能修改实付金额，请确认后重试！");
                BillHandleResultException.ThrowError(BuyBillEntity.AID != outDateBill.AID, "该单据已按商品结算，不能修改付款账户，请确认后重试！");
                BillHandleResultException.ThrowError(BuyBillEntity.PreferenceMoney != outDateBill.PreferenceMoney, "该单据已按商品结算，不能修改抹零金额，请确认后重试！");
            }
            else if (outDateBill.Details.Where(item => item.BillDetailState.CalledByBuyInvoice == 1).Count() > 0)
            {
                // An invoice reference locks branch, partner, settlement unit and currency.
                BillHandleResultException.ThrowError(BuyBillEntity.SID != outDateBill.SID, "该单据已被采购发票调用，不能修改分支机构，请确认后重试！");
                BillHandleResultException.ThrowError(BuyBillEntity.DealBID != outDateBill.DealBID, "该单据已被采购发票调用，不能修改往来单位，请确认后重试！");
                BillHandleResultException.ThrowError(BuyBillEntity.BID != outDateBill.BID, "该单据已被采购发票调用，不能修改结算单位，请确认后重试！");
                BillHandleResultException.ThrowError(BuyBillEntity.CID != outDateBill.CID, "该单据已被采购发票调用，不能修改币种，请确认后重试！");
            }
            else if (outDateBill.Details.Where(item => item.BillDetailState.CalledByBuyBack == 1).Count() > 0)
            {
                // A return reference locks only branch and partner.
                BillHandleResultException.ThrowError(BuyBillEntity.SID != outDateBill.SID, "该单据已被采购退货单调用，不能修改分支机构，请确认后重试！");
                BillHandleResultException.ThrowError(BuyBillEntity.DealBID != outDateBill.DealBID, "该单据已被采购退货单调用，不能修改往来单位，请确认后重试！");
            }
            else if (outDateBill.Details.Where(item => item.BillDetailState.CalledByBuyExchange == 1).Count() > 0)
            {
                // An exchange reference locks branch, partner and settlement unit.
                BillHandleResultException.ThrowError(BuyBillEntity.SID != outDateBill.SID, "该单据已被采购换货单调用，不能修改分支机构，请确认后重试！");
                BillHandleResultException.ThrowError(BuyBillEntity.DealBID != outDateBill.DealBID, "该单据已被采购换货单调用，不能修改往来单位，请确认后重试！");
                BillHandleResultException.ThrowError(BuyBillEntity.BID != outDateBill.BID, "该单据已被采购换货单调用，不能修改结算单位，请确认后重试！");
            }
            else if (outDateBill.BillIndexState.CalledByBuyFeeShare == 1)
            {
                // The condition is the constant true, so a fee-shared bill is refused whatever
                // fields differ.
                BillHandleResultException.ThrowError(true, "您所需修改的采购入库单已做采购费用分摊，不能修改单据，如需修改请先红冲对应的费用分摊单后再修改！");
            }
        }

        /// <summary>
        /// 单据明细房校验
        /// </summary>
        /// <param name="outDateBill"></param>
        public void ValidPassAuditBillDetails(BuyBill_LoadBillEntity outDateBill)
        {
            //第一步 检查原有商品修改有没有问题
            foreach (var detail in BuyBillEntity.Details.Where(item => item.ID > 0))
            {
                // Existing rows (ID > 0) are matched to stored rows by ID.
                var oldDetail = outDateBill.Details.FirstOrDefault(item => item.ID == detail.ID);
                if (oldDetail == null)
                {

                }
                else
                {
                    // Only a quantity change triggers the later cost-adjustment lookup for
                    // existing rows; price changes do not.
                    if (detail.Qty != oldDetail.Qty)//数量改变
                    {
                        // The lookup takes product, warehouse, branch, cargo, goods number, item,
                        // both dates and the bill's Posttime to find cost adjustments posted after
                        // this bill.
                        if (ValidatorUtil.HasAdPriceAfterPosted(BuyBillEntity.BillType, detail.PID, detail.KID, BuyBillEntity.SID,
                            detail.CargoID, detail.GoodsNumber, detail.ItemID, detail.ProduceDate, detail.ValidDate,
                            BuyBillEntity.Posttime))
                        {
                            BillHandleResultException.ThrowError(
                                $"您所修改的商品[{detail.FullName}]，在此单后续存在成本调价单，不能直接修改数量，如需修改，请红冲后续成本调价单后再试！\n注意：红冲成本调价单会影响成本调价单后续出库单的成本，请谨慎操作！"
                                );
                        }
                    }

                    // Rows settled by goods keep their price, tax and discount and may lower
                    // quantity only down to CompleteQTY; the else branch covers only rows not
                    // settled by goods.
                    if (oldDetail.BillDetailState.BalancedForGoods == 1)
                    {
                        BillHandleResultException.ThrowError(detail.NMPrice != oldDetail.NMPrice,
                        $"您修改的明细第[{detail.__RowIndex + 1}]行商品[{detail.FullName}]已按商品结算，不能修改销售单价，请确认后重试！");

                        BillHandleResultException.ThrowError(detail.Tax != oldDetail.Tax,
                        $"您修改的明细第[{detail.__RowIndex + 1}]行商品[{detail.FullName}]已按商品结算，不能修改税率，请确认后重试！");

                        BillHandleResultException.ThrowError(detail.Discount != oldDetail.Discount,
                        $"您修改的明细第[{detail.__RowIndex + 1}]行商品[{detail.FullName}]已按商品结算，不能修改扣率，请确认后重试！");

                        // Example: with CompleteQTY 40, a new Qty of 30 is rejected, while 40 or
                        // more passes.
                        BillHandleResultException.ThrowError(detail.Qty < detail.CompleteQTY,
                        $"您修改后的明细第[{detail.__RowIndex + 1}]行商品[{detail.FullName}]的数量小于本行商品已按商品结算的总数量，不能保存，请确认后再试");

                    }
                    else if (oldDetail.BillDetailState.CalledByBuyBack == 1 || oldDetail.BillDetailState.CalledByBuyExchange == 1)
                    {
                        // Rows referenced by a return or exchange must keep Qty at least BackQty.
                        // Example: with BackQty 5, a new Qty of 4 is rejected.
                        BillHandleResultException.ThrowError(detail.Qty < detail.BackQty,
                        $"您本次修改后的明细第[{detail.__RowIndex + 1}]行商品[{detail.FullName}]的数量小于本行商品已退货的数量，不能保存，请确认后再试！");
                    }
                }

            }

            //第二步 检查新增商品有没有问题
            foreach (var detail in BuyBillEntity.Details.Where(item => item.ID <= 0))
            {
                // Rows with ID 0 or less are new and are refused whenever a later cost adjustment
                // exists for their stock keys.
                if (ValidatorUtil.HasAdPriceAfterPosted(BuyBillEntity.BillType, detail.PID, detail.KID, BuyBillEntity.SID,
                    detail.CargoID, detail.GoodsNumber, detail.ItemID, detail.ProduceDate, detail.ValidDate,
                    BuyBillEntity.Posttime))
                {
                    BillHandleResultException.ThrowError(
                        $"您所新增的商品[{detail.FullName}]，在此单后续存在成本调价单，不能直接新增，如需新增，请红冲后续成本调价单后再试！\n注意：红冲成本调价单会影响成本调价单后续出库单的成本，请谨慎操作！"
                        );
                }
            }

            //第三步 检查删除商品有没有问题
            foreach (var oldDetail in outDateBill.Details)
            {
                // A stored row whose ID no longer appears among the current rows counts as
                // deleted.
                if (BuyBillEntity.Details.Any(item => item.ID == oldDetail.ID) == false)//删除
                {
                    // Deleted rows use their stored keys for the lookup, since the current bill no
                    // longer holds them.
                    if (ValidatorUtil.HasAdPriceAfterPosted(BuyBillEntity.BillType, oldDetail.PID, oldDetail.KID, BuyBillEntity.SID,
                        oldDetail.CargoID, oldDetail.GoodsNumber, oldDetail.ItemID, oldDetail.ProduceDate, oldDetail.ValidDate,
                        BuyBillEntity.Posttime))
                    {
                        BillHandleResultException.ThrowError(
                            $"您所删除的商品[{oldDetail.FullName}]，在此单后续存在成本调价单，不能直接删除，如需删除，请红冲后续成本调价单后再试！\n注意：红冲成本调价单会影响成本调价单后续出库单的成本，请谨慎操作！"
                            );
                    }

                    // Only the first matching reference state is reported, in the order invoice,
                    // return, exchange, settled by goods.
                    if (oldDetail.BillDetailState.CalledByBuyInvoice == 1)
                    {
                        BillHandleResultException.ThrowError($"您删除的商品明细[{oldDetail.FullName}]已被采购发票调用，不能删除，请确认后重试！");
                    }
                    else if (oldDetail.BillDetailState.CalledByBuyBack == 1)
                    {
                        BillHandleResultException.ThrowError($"您删除的商品明细[{oldDetail.FullName}]已调用采购退货单调用，不能删除，请确认后重试！");
                    }
                    else if (oldDetail.BillDetailState.CalledByBuyExchange == 1)
                    {
                        BillHandleResultException.ThrowError($"您删除的商品明细[{oldDetail.FullName}]已调用采购换货单调用，不能删除，请确认后重试！");
                    }
                    else if (oldDetail.BillDetailState.BalancedForGoods == 1)
                    {
                        BillHandleResultException.ThrowError($"您删除的商品明细[{oldDetail.FullName}]已被按商品结算，请先删除对应付款单按商品结算过程后后重试！");
                    }
                }
            }
        }
        #endregion

        #region 公共私有方法
        /// <summary>
        /// 保存时,如果单据为赊购或现购且总金额为正时,检查应付金额或实付金额是否为负.
        /// </summary>
        private void CheckOutOfPayMoney()
        {
            // Opening-balance bills, and any bill when PaymentSreceived is 1, skip this rule
            // entirely.
            if (BuyBillEntity.IsIni || UserConfigSetting.PaymentSreceived == 1) return;

            // The sign of NTotalMoney picks the branch, and zero is handled as positive.
            if (BuyBillEntity.NTotalMoney >= 0)
            {
                // For a positive or zero bill amount, the paid amount must not be negative.
                BillHandleResultException.ThrowError(BuyBillEntity.NTotalInMoney < 0,
                    "系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");

                // Example: NTotalMoney 500, NTotalInMoney 600 and NPreferenceMoney 0 give -100 and
                // are rejected, because paid plus rounding may not exceed the bill amount.
                if (BuyBillEntity.NTotalMoney - BuyBillEntity.NTotalInMoney - BuyBillEntity.NPreferenceMoney < 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试!");
                }
            }
            else
            {
                // For a negative bill amount, the paid amount must be zero or negative.
                BillHandleResultException.ThrowError(BuyBillEntity.NTotalInMoney > 0,
                    "系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");

                // Example: NTotalMoney -500, NTotalInMoney -600 and NPreferenceMoney 0 give 100
                // and are rejected, mirroring the positive case.
                if (BuyBillEntity.NTotalMoney - BuyBillEntity.NTotalInMoney - BuyBillEntity.NPreferenceMoney > 0)
                {
                    BillHandleResultException.ThrowError("系统控制单据上的收付款不能大于本单金额，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// 保存时,如果商品折扣小于设置的折扣下限,则弹出提示框,只作提示不控制保存.
        /// </summary>
        private void CheckBuyOrSaleMinDiscount()
        {
            int billType = 1; // 此类型为采购类型

            // The limit depends on the current session employee, so the same bill may pass for one
            // user and prompt for another.
            decimal minDiscount = ValidatorUtil.GetMinDiscountByEmployee(SessionManager.EID, billType);

            // A limit of 0 disables the prompt.
            if (minDiscount == 0) return;

            // Rows below the limit are gathered into one table so a single confirmation lists them
            // all. Example: with limit 0.8, a row discount of 0.75 is listed and 0.8 is not.
            var dt = ValidatorUtil.CreateMinDiscountTable();
            for (int i = 0; i < BuyBillEntity.Details.Count; i++)
            {

                var detail = BuyBillEntity.Details[i];
                if (detail.Discount < minDiscount)
                {
                    DataRow row = dt.NewRow();
                    // Shown row numbers are one-based, derived from the zero-based __RowIndex.
                    row["RowIndex"] = detail.__RowIndex + 1;
                    row["PtypeCode"] = detail.UserCode;
                    row["PtypeFullName"] = detail.FullName;
                    // Both discounts are formatted with the discount digit setting before display.
                    row["MinDiscount"] = minDiscount.FormaDigit(DigitType.Discount);
                    row["Discount"] = detail.Discount.FormaDigit(DigitType.Discount);
                    dt.Rows.Add(row);
                }

            }
            if (dt.Rows.Count > 0)
            {
                // Raised as a confirmation carrying the table, not as a hard error.
                BillHandleResultException.ThrowConfirmWithDt(true,
                    "该商品折扣小于折扣下限！",
                    MsgType.WithMinDiscountConfirm, dt);
            }
        }

        /// <summary>
        /// 如果要全单修改就需要确认是否有不符合修改条件的情况
        /// </summary>
        private void CheckNonWAPType()
        {
            // One query per row. Any product whose CostingMethod is outside 0 and 2 blocks full
            // modification, and the error gives that row's one-based position.
            foreach (var detail in BuyBillEntity.Details)
            {
                var ptypeName = IDbContext.QueryFirstOrDefault<object>("SELECT FullName FROM Bas_PType WHERE PID=@PID AND CostingMethod NOT IN (0,2) ", new { detail.PID }, IDbContext.Transaction);
                if (ptypeName != null)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第[{0}]行中存在不是移动加权/全月平均的商品，不能全面修改，请确认后重试！", detail.__RowIndex + 1));
                }
            }
        }

        /// <summary>
        /// 明细行的基本性校验
        /// </summary>
        private void CheckCommonDetails()
        {
            // The gift rule applies to every row; the amount, unit and QC rules apply only to rows
            // with MQty > 0.
            foreach (BuyBillEntityDetail detail in BuyBillEntity.Details)
            {
                // Gift rows are refused unless LIMIT_BUY_ALLOW_INPUTGIT allows them; IsGift is
                // read through Convert.ToBoolean.
                if (Convert.ToBoolean(detail.IsGift) && !LimitSetting.LIMIT_BUY_ALLOW_INPUTGIT)
                {
                    BillHandleResultException.ThrowError(string.Format("单据第[{0}]行中存在赠品商品，请确认后重试！", detail.__RowIndex + 1));
                }

                if (detail.MQty > 0)
                {
                    //若该行数量为非负，还需要校验该行的经验与价格金额明细
                    if (!Convert.ToBoolean(detail.IsGift))
                    {
                        // When zero prices are not permitted for non-gift rows, all six N-prefixed
                        // price and amount fields must be non-zero.
                        if (!LimitSetting.LIMIT_BUY_NOTGIFT_PRICEZERO
                            && (detail.NMPrice == 0 || detail.NTotal == 0 || detail.NDiscountTotal == 0
                                || detail.NMDiscountPrice == 0 || detail.NMTaxPrice == 0 || detail.NTaxTotal == 0))
                        {
                            //存在零金额或者零单价
                            BillHandleResultException.ThrowError(string.Format("单据第[{0}]行商品的单价或金额为零，请确认后重试！", detail.__RowIndex + 1));
                        }
                    }

                    // A row with MQty > 0 but Qty of 0 or less is refused.
                    if (detail.Qty <= 0)
                    {
                        //数量非负的行，数量不能为0负数
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，数量不能为 0 或负数，请确认后重试！", detail.__RowIndex + 1));
                    }

                    // Discount is included in the negative-amount test.
                    if (detail.Total < 0 || detail.Discount < 0 || detail.TaxTotal < 0)
                    {
                        //存在负金额或者负单价
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在金额为负数的情况，请确认后重试！", detail.__RowIndex + 1));
                    }

                    if (detail.Price < 0 || detail.DiscountPrice < 0 || detail.TaxPrice < 0)
                    {
                        //存在负金额或者负单价
                        BillHandleResultException.ThrowError(string.Format("单据第{0}行的商品，存在价格为负数的情况，请确认后重试！", detail.__RowIndex + 1));
                    }

                    // With a positive discount, the three amounts must be all zero or all
                    // non-zero, and so must the three prices. Example: Total 100, DiscountTotal 90
                    // and TaxTotal 0 are rejected.
                    if (detail.Discount > 0)
                    {
                        //存在折后金额字段，数量非零时必定所有金额字段不能出现非全零的情况
                        if (!((detail.Total != 0 && detail.DiscountTotal != 0 && detail.TaxTotal != 0)
                               || (detail.Total == 0 && detail.DiscountTotal == 0 && detail.TaxTotal == 0)))
                        {
                            //存在零和非零同时存在的情况
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，金额 或 折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1));
                        }

                        if (!((detail.Price != 0 && detail.DiscountPrice != 0 && detail.TaxPrice != 0)
                               || (detail.Price == 0 && detail.DiscountPrice == 0 && detail.TaxPrice == 0)))
                        {
                            //存在零和非零同时存在的情况
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，单价 或 折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1));
                        }
                    }
                    else
                    {
                        //数量非零
                        if (!((detail.DiscountTotal != 0 && detail.TaxTotal != 0) || (detail.DiscountTotal == 0 && detail.TaxTotal == 0)))
                        {
                            //存在零和非零同时存在的情况
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，折后金额 或 价税合计 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1));
                        }

                        // With discount 0, only the discounted and tax-inclusive pairs are tied
                        // together; Price and Total are not compared with them.
                        if (!((detail.DiscountPrice != 0 && detail.TaxPrice != 0) || (detail.DiscountPrice == 0 && detail.TaxPrice == 0)))
                        {
                            //存在零和非零同时存在的情况
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行的明细数据中，折后单价 或 含税单价 存在零和非零同时存在的情况，请确认后重试！", detail.__RowIndex + 1));
                        }
                    }

                    //校验明细单位信息
                    //校验数量与大单位换算关系
                    if (!UserConfigSetting.DoubleUnit || detail.MUnitRate == 1)
                    {
                        // Without double units, or when MUnitRate is 1, the large-unit and base
                        // quantities must be equal. Example: MUnitRate 1 with MQty 5 and Qty 5
                        // passes, and Qty 6 fails.
                        if (detail.MQty != detail.Qty)
                        {
                            BillHandleResultException.ThrowError(string.Format("单据第{0}行商品【{1}】基本单位数量和大单位数量不相等，请修改数量重新保存！", detail.__RowIndex + 1, detail.FullName));//bugID 66693
                        }
                    }

                    #region 采购质检功能支持

                    // With buy QC enabled, a row taken from an order but not from a QC bill is
                    // refused while that order line has PQType 1 or 2.
                    if (UserConfigSetting.AllowBuyQC
                        && detail.OrderBillNumberID > 0
                        && detail.FromBillType != (int)BillType.BUY_QCBILL_VCHTYPE)//质检的过账单据
                    {
                        // The order line is matched by both OrderBillNumberID and OrderBillID.
                        var orderIsPlan = IDbContext.QueryFirstOrDefault<object>("SELECT BillNumberID FROM Bill_OrderBill WHERE BillType=301 AND BillNumberID=@BillNumberID AND ID=@ID  AND PQType IN (1,2) ", new { BillNumberID = detail.OrderBillNumberID, ID = detail.OrderBillID }, IDbContext.Transaction);

                        if (orderIsPlan != null)
                        {
                            BillHandleResultException.ThrowError(
                                    string.Format("单据第{0}行商品【{1}】需要质检，请先质检！",
                                    detail.__RowIndex + 1,
                                    detail.FullName)
                                    );
                        }
                    }

                    // Rows posted from a QC bill must point to an existing QC header with IfAudit
                    // 1 or 4 and an existing QC detail. When FromFailBillID is set, they must also
                    // point to an existing failure-handling record, and each of these is looked up
                    // separately.
                    if (detail.FromBillType == (int)BillType.BUY_QCBILL_VCHTYPE//质检的过账单据
                        && detail.FromBillNumberID > 0 //质检单据保存为0,过账单据保存为质检单据编号
                        && detail.FromBillID > 0)//质检单据保存为0,过账单据保存为质检单据ID
                    {

                        var PQIndex = IDbContext.QueryFirstOrDefault<object>("SELECT BillNumberID FROM Bill_BuyPQIndex WHERE BillType=108 AND BillNumberID=@BillNumberID AND IfAudit IN (1,4) ",
                            new { BillNumberID = detail.FromBillNumberID },
                            IDbContext.Transaction);

                        if (PQIndex == null)
                        {
                            BillHandleResultException.ThrowError(
                                    string.Format("单据第{0}行商品【{1}】所引用的质检单不存在或不是已审核单据！",
                                    detail.__RowIndex + 1,
                                    detail.FullName)
                                    );
                        }

                        var PQDetail = IDbContext.QueryFirstOrDefault<object>("SELECT BillNumberID FROM Bill_BuyQCBill WHERE BillType=108 AND BillNumberID=@BillNumberID AND ID=@ID ",
                            new { BillNumberID = detail.FromBillNumberID, ID = detail.FromBillID },
                            IDbContext.Transaction);

                        if (PQDetail == null)
                        {
                            BillHandleResultException.ThrowError(
                                    string.Format("单据第{0}行商品【{1}】所引用的质检单明细不存在！",
                                    detail.__RowIndex + 1,
                                    detail.FullName)
                                    );
                        }

                        if (detail.FromFailBillID > 0)
                        {
                            var failResult = IDbContext.QueryFirstOrDefault<object>("SELECT BillNumberID FROM Bill_BuyQCFailBill WHERE BillType=108 AND BillNumberID=@BillNumberID AND ID=@ID ",
                                new { BillNumberID = detail.FromBillNumberID, ID = detail.FromFailBillID },
                                IDbContext.Transaction);

                            if (failResult == null)
                            {
                                BillHandleResultException.ThrowError(
                                        string.Format("单据第{0}行商品【{1}】所引用的质检单不合格处理方案不存在！",
                                        detail.__RowIndex + 1,
                                        detail.FullName)
                                        );
                            }
                        }
                    }
                    #endregion

                    //校验同行价格，金额，显示的元是否一致
                    this.ValidatorUtil.CheckBuyAndSaleAmountValidator<BuyBillEntityDetail>(detail, false);
                }

            }
        }

        /// <summary>
        /// 价格控制
        /// </summary>
        private void CheckPrice()
        {
            // Only the ceiling block below assigns this, so it stays 0 for every row when
            // TopBuyPriceCheck is 1; a 0 ceiling suppresses the above-ceiling message.
            decimal topBuyPrice = 0;

            //价格控制项
            var priceEntity = IDbContext.QueryFirstOrDefault<PriceEntity>("select FiledName as DataField,SetName as Name,LimitValue from Bas_PriceNameSet where ID=@ID  ",
                new { ID = UserConfigSetting.ControlBuyPrice }, IDbContext.Transaction);

            // Without a configured price set, the default ceiling column TopBuyPrice is used.
            if (priceEntity == null)
            {
                priceEntity = new PriceEntity()
                {
                    DataField = "TopBuyPrice",
                    Name = "最高进价",
                    Limit = LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE,
                    LimitValue = 4018,
                };
            }
            // Limit is always recomputed from LimitValue, so the default Limit set just above is
            // overwritten.
            priceEntity.Limit = LimitSetting.GetValue(priceEntity.LimitValue);


            //遍历每行
            for (int i = 0; i < BuyBillEntity.Details.Count; i++)
            {
                var detail = BuyBillEntity.Details[i];
                // isNorm becomes false only when MUID is 0, which switches both the ceiling lookup
                // and the price compared with it.
                bool isNorm = true; //是否标准单位

                #region 最高进价控制
                if (UserConfigSetting.TopBuyPriceCheck != 1)
                {
                    //1. 查找当前分支机构是否为独店核算状态
                    //自分支机构设置中获取类型ID = pricetype
                    bool isStypeIndependentOpen = false;

                    // A non-zero pricetype on the branch switches the lookup to the per-branch
                    // price table.
                    var pricetype = IDbContext.QueryFirstOrDefault("SELECT pricetype FROM Bas_stype WHERE SID=@SID", new { SID = BuyBillEntity.SID }, IDbContext.Transaction);

                    if (pricetype != null)
                    {
                        bool isPricetypeEnable = Convert.ToBoolean(pricetype.pricetype);

                        isStypeIndependentOpen = isPricetypeEnable;
                    }

                    // priceEntity.DataField is placed into the SQL text as the column to read,
                    // while PID, SID and UID are passed as parameters.
                    string unitPriceSql = "select TOP 1 " + priceEntity.DataField + " as topbuyprice from (SELECT *,recamgstypebuyprice as recprice FROM bas_ptype_price) t where PID=@PID and IsBaseUnitID=1";
                    string unitPriceSqlOfBUNotNull = "select TOP 1 " + priceEntity.DataField + " as topbuyprice from (SELECT *,recamgstypebuyprice as recprice FROM bas_ptype_price) t where PID=@PID and UID=@UID";

                    if (isStypeIndependentOpen)
                    {
                        //门店独店时，价格取值来自分支机构价格
                        unitPriceSql = "select TOP 1 " + priceEntity.DataField + " as topbuyprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and IsBaseUnitID=1";

                        unitPriceSqlOfBUNotNull = "select TOP 1 " + priceEntity.DataField + " as topbuyprice from bas_ptype_stypeprice where PID=@PID and SID=@SID and UID=@UID";
                    }

                    // The unit-specific lookup runs first with MUID; when MUID is 0 its result is
                    // replaced by the base-unit lookup.
                    var topBuyPriceResult = IDbContext.QueryFirstOrDefault(unitPriceSqlOfBUNotNull,
                        new { PID = detail.PID, SID = BuyBillEntity.SID, UID = detail.MUID }, IDbContext.Transaction);

                    if (detail.MUID == 0)
                    {
                        isNorm = false;

                        topBuyPriceResult = IDbContext.QueryFirstOrDefault(unitPriceSql,
                         new { PID = detail.PID, SID = BuyBillEntity.SID }, IDbContext.Transaction);
                    }


                    if (topBuyPriceResult != null)
                    {
                        // A null column value reads as 0.
                        topBuyPrice = topBuyPriceResult.topbuyprice ?? 0;
                    }
                    else
                    {
                        topBuyPrice = 0;
                    }
                }
                #endregion

                //明细的输入上的进价显示-最高进价
                String topBuyPriceDisplay = String.Empty;
                // Without LIMIT_DEFAULT_TOPBUYPRICE the ceiling is shown masked.
                if (!LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE)
                {
                    topBuyPriceDisplay = "****";
                }
                if (topBuyPriceDisplay != "****")
                {
                    topBuyPriceDisplay = topBuyPrice.ToPriceDisplay();
                }

                //计算明细的参考进价
                decimal RecAppraisalPrice = 0;
                // The last purchase price is looked up only for a positive SID, keyed by MUID or
                // by UID when MUID is 0, and is read from the RecPrice column.
                if (BuyBillEntity.SID > 0)
                {
                    string sql = "SELECT TOP 1 RecPrice,RecAppraisalPrice FROM Bas_PType_STypePrice WHERE SID=@SID AND PID=@PID AND UID=@unitid";

                    var result = IDbContext.QueryFirstOrDefault(sql,
                        new { SID = BuyBillEntity.SID, PID = detail.PID, unitid = detail.MUID == 0 ? detail.UID : detail.MUID }, IDbContext.Transaction);
                    if (result != null)
                    {
                        RecAppraisalPrice = result.RecPrice ?? 0;
                    }
                    else
                    {
                        RecAppraisalPrice = 0;
                    }
                }

                //明细的输入上的进价显示-参考进价
                String RecAppraisalPriceDisplay = String.Empty;

                String confirmStr = "";

                if (!BuyBillEntity.BatchAutoBill)
                {
                    if (!detail.IsGift && UserConfigSetting.BuyNoteQualTip == 1)
                    {
                        // Prompts only when a last price exists, differs from MDiscountPrice after
                        // ToPrice rounding, and the row is past CheckIndex. The row also needs a
                        // non-zero Qty unless NoNeedQtySave is off.
                        if (RecAppraisalPrice != 0
                            && detail.MDiscountPrice.ToPrice() != RecAppraisalPrice.ToPrice()
                            //个别系统需要修改此逻辑不需要判断数量大于0
                            && BuyBillEntity.CheckIndex < i && (detail.Qty != 0 || !UserConfigSetting.NoNeedQtySave))
                        {

                            // LIMIT_CHECKCOSTPRICE decides whether both prices appear in the
                            // message text.
                            if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                            {
                                RecAppraisalPriceDisplay = String.Format("◆ 价格与上次的采购价不等！ \n\n  上次采购价[{2} 元]    本次采购价[{3} 元]  \n\n",
                                            detail.__RowIndex + 1,
                                            detail.FullName,
                                            RecAppraisalPrice.ToPriceDisplay(),
                                            detail.MDiscountPrice.ToPriceDisplay());
                            }
                            else
                                RecAppraisalPriceDisplay = String.Format("◆ 价格与上次的采购价不等！",
                                            detail.__RowIndex + 1,
                                            detail.FullName);


                        }
                    }
                }
                // 如果明细行索引 > 采购向导行索引
                if (BuyBillEntity.CheckIndex < i)
                {
                    {
                        // HighControlPrice 0 uses the plain price, 1 the discounted price and any
                        // other value the tax-inclusive price; the M-prefixed set is used for
                        // standard-unit rows.
                        var currentMPrice = UserConfigSetting.HighControlPrice == 0 ? detail.Price : UserConfigSetting.HighControlPrice == 1 ? detail.DiscountPrice : detail.TaxPrice;

                        var currentMMPrice = UserConfigSetting.HighControlPrice == 0 ? detail.MPrice : UserConfigSetting.HighControlPrice == 1 ? detail.MDiscountPrice : detail.MTaxPrice;

                        // Example: HighControlPrice 1, isNorm true, MDiscountPrice 12 and ceiling
                        // 10 add a line saying 12 is above the ceiling.
                        if (UserConfigSetting.TopBuyPriceCheck != 1
                            && topBuyPrice != 0
                            && (isNorm ? currentMMPrice : currentMPrice) > topBuyPrice)
                        {
                            // TopBuyPriceCheck then decides how the collected text is reported: 4
                            // refuses saving, 2 or 1 uses WithBillConfirm, and 3 uses
                            // TopBuyPriceCheckPSW, each carrying i as the skip index.
                            confirmStr += String.Format("◆ {2}（ {0}  元）高于" + priceEntity.Name + "（ {1}  元）！\n\n",
                                                LimitSetting.LIMIT_CHECKCOSTPRICE ? (isNorm ? currentMMPrice : currentMPrice).ToString() : "****",
                                                topBuyPriceDisplay, UserConfigSetting.HighControlPrice == 0 ? "采购单价" : UserConfigSetting.HighControlPrice == 1 ? "折后单价" : "含税单价");
                        }


                        //如果存在禁止保存提示信息
                        BillHandleResultException.ThrowError(!String.IsNullOrEmpty(confirmStr) && UserConfigSetting.TopBuyPriceCheck == 4,
                        String.Format("单据第{0}行商品【{1}】：\n{2}\n 不允许保存", detail.__RowIndex + 1, detail.FullName, confirmStr));


                        //如果存在前提示信息
                        BillHandleResultException.ThrowConfirmWithSkip(!String.IsNullOrEmpty(confirmStr) && (UserConfigSetting.TopBuyPriceCheck == 2 || UserConfigSetting.TopBuyPriceCheck == 1),
                        String.Format("单据第{0}行商品【{1}】：\n\n{2}", detail.__RowIndex + 1, detail.FullName, confirmStr), //bugID 59592
                        MsgType.WithBillConfirm, i);

                        //如果存在警告信息

                        BillHandleResultException.ThrowConfirmWithSkip(!String.IsNullOrEmpty(confirmStr) && UserConfigSetting.TopBuyPriceCheck == 3,
                        String.Format("单据第{0}行商品【{1}】：\n\n{2}", detail.__RowIndex + 1, detail.FullName, confirmStr),
                        MsgType.TopBuyPriceCheckPSW, i);
                    }

                    // The last-price difference is confirmed separately, after the ceiling
                    // messages, with the same row index.
                    BillHandleResultException.ThrowConfirmWithSkip(!String.IsNullOrEmpty(RecAppraisalPriceDisplay),
                    String.Format("单据第{0}行商品【{1}】：\n\n{2}", detail.__RowIndex + 1, detail.FullName, RecAppraisalPriceDisplay),
                    MsgType.WithBillConfirm, i);
                }
            }
        }

        /// <summary>
        /// 商品结存提示
        /// </summary>
        private void CheckStockQty()
        {
            // Drafts skip stock alarms.
            if (BuyBillEntity.Draft)
            {
                return;
            }
            List<StockAlarmEntity> stockAlarmList = new List<StockAlarmEntity>();
            foreach (BuyBillEntityDetail detail in BuyBillEntity.Details)
            {
                // Every row is sent, whatever its quantity.
                stockAlarmList.Add(new StockAlarmEntity() { PID = detail.PID, KID = detail.KID, Qty = detail.Qty, RowIndex = detail.__RowIndex, FullName = detail.FullName, UserCode = detail.UserCode });
            }

            List<StockAlarmEntity> retList = ValidatorUtil.GetStockAlarmExList(BuyBillEntity.ModifyAuditBill, BuyBillEntity.BillNumberId, BuyBillEntity.BillType, stockAlarmList, 0);

            // The prompt shows when alarms exist and either CheckIndex is -1, or the bill is a
            // modified audited bill whose CheckIndex is not 9999. The skip index raised below for
            // that case is the same 9999.
            if (retList != null
                && retList.Count > 0
                && (BuyBillEntity.CheckIndex == -1
                || (BuyBillEntity.ModifyAuditBill == 1 && BuyBillEntity.CheckIndex != 9999)))
            {
                if (BuyBillEntity.ModifyAuditBill == 1)
                {
                    BillHandleResultException.ThrowConfirmWithDtSkip(true,
                           string.Empty,
                           MsgType.WithAlarmStock,
                           retList.ToDataTable(),
                           9999);
                }
                else
                {
                    // Bills that are not modified audited bills raise the prompt with -999 as the
                    // skip index.
                    BillHandleResultException.ThrowConfirmWithDtSkip(true,
                        string.Empty,
                        MsgType.WithAlarmStock,
                        retList.ToDataTable(),
                        -999);
                }
            }
        }

        /// <summary>
        /// 订单校验-单保存不进行此项校验(主要针对采购入库单)
        /// </summary>
        /// <param name="IsPreSaveCheck">是否是预保存校验</param>
        private void CheckOrder(bool IsPreSaveCheck)
        {
            #region
            // 20151022 如果当前订单中的存在 是从请购计划引用‘仅比较单价’为引入模式的，则只允许计划状态为比价/订单/入库的请购计划引入

            if (UserConfigSetting.allowpassonlypricecompare)
            {
                // Rows whose FromBillType is 204 are checked against the states in
                // Bill_BuyRequestBill.
                var AskPriceBillRefelatedBuyBillForCompare = BuyBillEntity.Details.Where(a => a.FromBillType == 204);

                if (AskPriceBillRefelatedBuyBillForCompare.Any())
                {
                    // The IDs are joined with commas and split back in SQL by dbo.f_split.
                    var allFromAskPriceBillIDs = AskPriceBillRefelatedBuyBillForCompare.Select(a => a.FromBillID);

                    //获取请购计划的状态
                    var planBillList = IDbContext.Query<dynamic>("select id,planstate from Bill_BuyRequestBill where id in (select a from dbo.f_split(@ids,',')) and billtype=204",
                        new { ids = String.Join(",", allFromAskPriceBillIDs) }, IDbContext.Transaction);

                    // Any referenced bill with a planstate outside 6, 8 and 9 blocks saving, and
                    // the error gives the first row pointing to such a bill.
                    List<int> vals = new List<int> { 6, 8, 9 };

                    if (planBillList.Any(a => !vals.Contains(a.planstate)))
                    {
                        var id = planBillList.FirstOrDefault(a => !vals.Contains(a.planstate)).id;

                        BillHandleResultException.ThrowError(
                        string.Format("单据第 [{0}] 行采购入库单引入请购单后，只有请购计划状态为“比价/订单/入库”时才允许保存！"
                                          , AskPriceBillRefelatedBuyBillForCompare.FirstOrDefault(a => a.FromBillID == id && a.FromBillType == 204).__RowIndex + 1)
                                          );
                    }

                }
            }

            #endregion

            foreach (BuyBillEntityDetail detail in BuyBillEntity.Details)
            {
                // With OrderToBuyBillAudit on, non-opening rows whose OrderBillID is -1 are
                // refused.
                if (UserConfigSetting.OrderToBuyBillAudit)
                {
                    //订单中的商品不存在过账时设置了下发配置中的参数【只有通过引用订单的采购入库单才允许过账】
                    BillHandleResultException.ThrowError(detail.OrderBillID == -1 && !BuyBillEntity.IsIni, String.Format("当前系统配置中设置了“只有通过引用订单的采购入库单才允许过账”   \n\n单据第 [{0}] 行商品【{1}】不是引用订单的记录，请删除该记录后继续！", detail.__RowIndex + 1, detail.FullName));
                }

                // A row with an order reference or a positive FromBillID has its source record
                // reloaded to see whether it still exists and whether it is stopped.
                if (detail.OrderBillID != -1 || detail.FromBillID > 0)
                {
                    //存在引用订单记录的情况

                    var sql = string.Empty;

                    SqlDbParameters dbParameters = new SqlDbParameters();

                    if (detail.OrderBillID > -1)
                    {
                        sql = "SELECT IsStop FROM Bill_OrderBill WHERE ID=@orderid";
                        dbParameters.Add("orderid", detail.OrderBillID);
                    }

                    // A positive FromBillID replaces the order query and searches each listed
                    // source table by ID and FromBillType; rows from Bill_BuyPQSendBill and the QC
                    // tables report 0 for IsStop.
                    if (detail.FromBillID > 0)
                    {
                        sql = @"SELECT IsStop FROM Bill_BuyRequestBill WHERE ID = @orderid and BillType = @billtype
                               union all
                               SELECT IsStop FROM Bill_AskPriceBill WHERE ID = @orderid and BillType = @billtype
                               union all
                               SELECT IsStop FROM Bill_OrderBill WHERE ID = @orderid and BillType = @billtype
                               union all
                               SELECT 0 FROM Bill_BuyPQSendBill WHERE ID = @orderid and BillType = @billtype
                               union all
                               SELECT 0 IsStop FROM Bill_BuyQCBill WHERE ID = @orderid and BillType = @billtype
                               union all
                               SELECT 0 IsStop FROM Bill_BuyQCFailBill WHERE ID = @orderid and BillType = @billtype
                               union all
                               SELECT IsStop FROM Bill_SelfMadePlanBill WHERE ID = @orderid and BillType = @billtype
                               union all
                               SELECT IsStop FROM Bill_SubcontractPlanBill WHERE ID = @orderid and BillType = @billtype";

                        dbParameters.Add("@orderid", detail.FromBillID);
                        dbParameters.Add("@billtype", detail.FromBillType);
                    }

                    var orderResult = IDbContext.QueryFirstOrDefault(sql, dbParameters, IDbContext.Transaction);


                    //引入的当前订单记录不存在了
                    if (orderResult == null)
                    {
                        BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品引用的订单记录已被删除或修改，请确认后重试！", detail.__RowIndex + 1));
                    }

                    //订单中的商品已被停用
                    if (Convert.ToInt32(orderResult.IsStop) == 1)
                    {
                        // The bill name in the message comes from FromBillType.
                        BillHandleResultException.ThrowError(string.Format("单据第 [{0}] 行商品引用的{1}记录已被中止，不能保存！", detail.__RowIndex + 1, ((BillType)detail.FromBillType).GetBillName()));
                    }
                }

                // Runs only when CheckBuyQty is on and the caller's flag is false, that is, on a
                // non-pre-save pass where key data changed.
                if (!IsPreSaveCheck && UserConfigSetting.CheckBuyQty)
                {
                    if (detail.OrderBillID != -1)
                    {
                        decimal qty = 0;
                        // All rows sharing the same order are summed, so a quantity split over
                        // rows is compared as one total. Example: rows of 30 and 50 against one
                        // order give 80, which is then tested against that order's uncompleted
                        // quantity, say 60.
                        foreach (BuyBillEntityDetail de in BuyBillEntity.Details)
                        {
                            if (de.OrderBillID == detail.OrderBillID) //订单ID相同
                            {
                                qty = qty + de.Qty;
                            }
                        }

                        decimal uncompletedQty = ValidatorUtil.GetUncompletedQty(BuyBillEntity.BillType, detail.OrderBillID);
                        string info = String.Empty;
                        // ControlQtyCondition decides pass or fail and fills info, which goes into
                        // the error text.
                        bool checkResult = ValidatorUtil.ControlQtyCondition(BuyBillEntity.BillType, qty, uncompletedQty, out info);
                        //比较采购数量是否超出订单未完成数量
                        BillHandleResultException.ThrowError(!checkResult, String.Format("第【{0}】行商品【{1}】采购数量【{2}】未完成订单数量，不能过账！", detail.__RowIndex + 1, detail.FullName, info));
                    }
                }
            }
        }

        /// <summary>
        /// 序列号校验
        /// </summary>
        private void CheckSeriaDetails()
        {
            bool isNorm = false;//是否为标准单位

            foreach (BuyBillEntityDetail detail in BuyBillEntity.Details)
            {
                // isNorm is true when MUID equals UID.
                isNorm = (detail.MUID == detail.UID ? true : false);

                // Each row is passed with the bill's opening, draft, type and import flags, and
                // the three literal booleans are true, false, false for every row.
                ValidatorUtil.CheckSeriaDetails(BuyBillEntity.IsIni, BuyBillEntity.Draft, BuyBillEntity.BillType, detail.PID, detail.FullName, detail.Serial, detail.__RowIndex, isNorm, detail.Qty, true, false, false, IsBillImport());
            }
        }

        /// <summary>
        /// 订单是否被停用校验
        /// </summary>
        private void CheckOrderBillIsStop()
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("RowIndex");
            dataTable.Columns.Add("OrderID");
            foreach (BuyBillEntityDetail detail in BuyBillEntity.Details)
            {
                // Only rows with a positive OrderBillID are collected, and RowIndex is stored
                // zero-based, unlike the one-based numbers in messages built elsewhere in this
                // class.
                if (detail.OrderBillID > 0)
                {
                    DataRow row = dataTable.NewRow();
                    row["RowIndex"] = detail.__RowIndex;
                    row["OrderID"] = detail.OrderBillID;
                    dataTable.Rows.Add(row);
                }
            }
            if (dataTable.Rows.Count > 0)
            {
                // The common check is skipped when no row references an order.
                this.ValidatorUtil.CheckOrderBillIsStop((Int32)BuyBillEntity.BillType, dataTable);
            }
        }
        #endregion

        #region 私有实体
        /// <summary>
        /// Target of the Bas_PriceNameSet query. DataField and Name come from the aliased FiledName
        /// and SetName columns and LimitValue maps directly, while Limit is not selected and is
        /// filled in CheckPrice.
        /// </summary>
        protected class PriceEntity
        {
            public String DataField { get; set; }
            public String Name { get; set; }
            public Boolean Limit { get; set; }
            public Int32 LimitValue { get; set; }
        }
        #endregion

    }
}
