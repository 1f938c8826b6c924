/*
 * Validates the header of a sale order save input before it is saved, and stops at the first check
 * that fails. It first runs the injected validators for the S, B, stock, E and D entries in a
 * fixed order. It then confirms that an order under audit keeps its stored department, and checks
 * the accounts, currency, deposit, rate, tax and discount. Finally it applies one of two sets of
 * fee rules, chosen by FeePayType. A result list comes back only on failure; null comes back when
 * everything passes or when the target is another type.
 */
using Galbenia;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using JalviTec.ORM;
using System.Data.SqlClient;
using System.Data;
using TelriDor.PushMessageSDK;
using TelriDor.Web.CoreModules.Application.Common;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos.Validation
{
    /// <summary>
    /// 销售订单验证
    /// </summary>
    public class SaleOrderBillHeaderValidator : ValidatorBase
    {
        /// <summary>
        /// Validate calls each of these validators without a null check, so all of them must be
        /// assigned before it runs.
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }
        public IBillATypeValidator AtypeValidator { get; set; }
        /// <summary>
        /// Database factory used for the department lookup and passed to the CommonAppValidator
        /// account and currency checks.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;
        
        public SaleOrderBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }


        /// <summary>
        /// Each check returns its own failing result at once, so only the first problem in this
        /// order is reported and later fields are not examined.
        /// </summary>
        public override List<ValidationResult> Validate(Object target)
        {

            // For any other target type, the as cast yields null and the method falls through to
            // return null.
            var saleOrder = target as SaleOrder_SaveBillInput;

            if (saleOrder != null)
            {
                List<ValidationResult> errors = new List<ValidationResult>();

                #region 必填验证

                var vrstype = StypeValidator.Validate(saleOrder.SID, saleOrder.SFullName, "sid");
                if (vrstype.HasError())
                    return vrstype;

                // The same B validator runs twice, first for the trading unit and then for the
                // settlement unit, and each call uses its own field key and label.
                var vrsbtype = this.BtypeValidator.Validate(saleOrder.DealBID, -1, saleOrder.DealBName, "dealbid", "往来单位", saleOrder.BillType);
                if (vrsbtype.HasError())
                    return vrsbtype;

                var vrsbtype1 = this.BtypeValidator.Validate(saleOrder.BID, -1, saleOrder.BFullName, "bid", "结算单位", saleOrder.BillType);
                if (vrsbtype1.HasError())
                    return vrsbtype1;

                // The stock entry is validated together with SID, so an invalid S entry has
                // already stopped the method before this point.
                var vrsstock = this.StockValidator.Validate(saleOrder.KID, saleOrder.SID, -1, saleOrder.KFullName, "kid", "出库仓库");
                if (vrsstock.HasError())
                    return vrsstock;



                var vrsetype = this.EtypeValidator.Validate(saleOrder.EID, -1, saleOrder.EFullName, "eid", "经手人");
                if (vrsetype.HasError())
                    return vrsetype;

                var vrsDtype = DtypeValidator.Validate(saleOrder.DID, saleOrder.DFullName, "did");
                if (vrsDtype.HasError())
                    return vrsDtype;

                // The check runs only for a bill that already exists and whose IfAudit is 6. It
                // reads the department stored for that bill number and type and rejects any
                // change. QueryFirstOrDefault<int> yields 0 when no row exists, so a missing index
                // row with a nonzero DID also fails.
                if (saleOrder.BillNumberId > 0 && saleOrder.IfAudit == 6)
                {
                    using (var db = _dbConnectionFactory.Create())
                    {
                        var parameters = new SqlDbParameters();
                        parameters.Add("@billnumberid", saleOrder.BillNumberId);
                        parameters.Add("@billtype", (int)saleOrder.BillType);
                        var did = db.QueryFirstOrDefault<int>("select DID FROM Bill_OrderIndex where billnumberid=@billnumberid and billtype=@billtype", parameters);
                        if (did != saleOrder.DID)
                        {
                            return errors.AddError("待审核单据不允许修改部门，请确认后重试！", "DID");
                        }
                    }
                }

                // A null SID or CID is passed as 0 to the shared checks.
                var verstype = CommonAppValidator.CheckStypeAccount(_dbConnectionFactory, saleOrder.SID.HasValue ? saleOrder.SID.Value : 0, saleOrder.MultAType, saleOrder.SFullName, "aid");
                if (verstype.HasError())
                    return verstype;

                var vercurrerncy = CommonAppValidator.CheckCurrencyalidate(_dbConnectionFactory, saleOrder.CID.HasValue ? saleOrder.CID.Value : 0, saleOrder.CFullName, -1, "cid");
                if (vercurrerncy.HasError())
                    return vercurrerncy;

                // The deposit rules work together. A negative deposit fails. A positive deposit
                // needs an account. An account needs a deposit above 0. For example, AID 5 with
                // deposit 0 fails, and AID 0 with deposit 0 or null passes.
                if (saleOrder.NDeposit < 0)
                {
                    //订金有效性(负数不合法)
                    return errors.AddError("订金不能小于零！", "ndeposit");
                }

                if ((saleOrder.AID == null || saleOrder.AID == 0) && saleOrder.NDeposit > 0)
                {
                    //订金账号和订金不能单独存在
                    return errors.AddError("订金账户不能为空！", "aid");
                }

                if (saleOrder.AID != null && saleOrder.AID != 0 && (saleOrder.NDeposit == null || saleOrder.NDeposit <= 0))
                {
                    //订金账号和订金不能单独存在
                    return errors.AddError("订金不能为空或者小于等于零！", "ndeposit");
                }

                if (saleOrder.MultAType != null && saleOrder.MultAType.Count > 0)
                {
                    foreach (var atype in saleOrder.MultAType)
                    {
                        var vrsatype = this.AtypeValidator.Validate(atype.AID, atype.AFullName, "aid", 0);
                        if (vrsatype.HasError())
                            return vrsatype;
                    }
                }

                // Rate must be strictly positive. Tax and Discount may be 0, and only null or
                // negative values fail.
                if (saleOrder.Rate == null || saleOrder.Rate <= 0)
                {
                    return errors.AddError("汇率不能为0或为空，请确认后重试！", "rate");
                }

                if (saleOrder.Tax == null || saleOrder.Tax < 0)
                {
                    return errors.AddError("税率不能为空，请确认后重试！", "tax");
                }

                if (saleOrder.Discount == null)
                {
                    return errors.AddError("扣率不能为空，请确认后重试！", "discount");
                }
                else if (saleOrder.Discount < 0)
                {
                    //Discount bill heard discount  BUG4692
                    return errors.AddError("系统要求扣率大于等于0，请确认后重试！", "discount");
                }
                               
                // Under WePay, every fee account must be allocated across the detail rows, and the
                // allocations must add up exactly.
                if (saleOrder.FeePayType == FeePayType.WePay)
                {
                    #region 我司支付
                    // When there are fewer allocation rows than fee accounts, the method reports
                    // the first FeeAID that has no allocation. FirstOrDefault returns 0 if that id
                    // is 0 or if no id is missing, and both cases ask for a fee item. For example,
                    // with accounts {3, 7}, allocations only for 3 at row 0, and detail rows 0 and
                    // 1, feeaid is 7 and rowIndex is 1. The error then points at grid row 2, field
                    // nfeedetail7.
                    if (saleOrder.FeeDetails.Count < saleOrder.FeeAccount.Count)
                    {
                        //此情况是开单未做分摊调用反分摊接口生成费用分摊
                        var feeaid = saleOrder.FeeAccount.Select(a => a.FeeAID).Except(saleOrder.FeeDetails.Select(a => a.FeeAID)).FirstOrDefault();
                        if (feeaid == 0)
                        {
                            return errors.AddError("请填写费用项目！", "feeid");
                        }
                        var rowIndex = saleOrder.Details.Select(a => a.__RowIndex).OrderBy(a => a).Except(saleOrder.FeeDetails.Select(a => a.__RowIndex)).FirstOrDefault();
                        return
                          new List<ValidationResult>().AddError(new TelriDor.Web.Core.Billings.Validation.GridIDBinderValidationResult("grid", rowIndex + 1, "请填写分摊金额", new[] { $"nfeedetail{feeaid}" }));
                    }

                    #region 费用验证
                    // Each fee account has its fee item, its settlement unit (only when FeeBID is
                    // nonzero) and its pay account validated.
                    foreach (var entity in saleOrder.FeeAccount)
                    {
                        var vrsfeetype = this.AtypeValidator.Validate(entity.FeeAID, entity.FullName, "feeid", 1);
                        if (vrsfeetype.HasError())
                            return vrsfeetype;

                        if (entity.FeeBID != 0)
                        {
                            var vfeebtype = BtypeValidator.Validate(entity.FeeBID, -1, entity.BFullName, "feebid", "费用结算单位");
                            if (vfeebtype.HasError())
                                return vfeebtype;
                        }

                        var vrsfeeatype = this.AtypeValidator.Validate(entity.FeePayAID, entity.AFullName, "feeaid", 0);
                        if (vrsfeeatype.HasError())
                            return vrsfeeatype;
                    }

                    #endregion

                    #region 费用分摊的验证

                    // Allocations are grouped by FeeAID. A group fails when its sum differs from
                    // the matching account's TotalFee, or when no account matches, because null
                    // never equals a sum. For example, account 7 with 100 and allocations of 60
                    // and 30 fails on nfeedetail7, which is reported at grid row 1.
                    if (saleOrder.FeeDetails.ToLookup(a => a.FeeAID).Any(
                          b => saleOrder.FeeAccount.FirstOrDefault(d => d.FeeAID == b.Key)?.TotalFee != b.Sum(c => c.TotalFee)))
                    {
                        var feeaid = saleOrder.FeeDetails.ToLookup(a => a.FeeAID).FirstOrDefault(
                            b => saleOrder.FeeAccount.FirstOrDefault(d => d.FeeAID == b.Key)?.TotalFee != b.Sum(c => c.TotalFee)).Key;

                        // If the first fee account still has FeeAID 0, the fee item is reported as
                        // missing instead of the mismatch.
                        if (feeaid > 0 && saleOrder.FeeAccount.FirstOrDefault()?.FeeAID == 0)
                        {
                            return errors.AddError("请填写费用项目！", "feeid");
                        }
                        return
                          new List<ValidationResult>().AddError(new TelriDor.Web.Core.Billings.Validation.GridIDBinderValidationResult("grid", 1, "费用金额和分摊的费用金额不等，请重新费用分摊！", new[] { $"nfeedetail{feeaid}" }));
                    }
                    // The grand totals must also agree: the allocation sum, the sum of the detail
                    // rows' TotalFee and the sum of their NTotalFee must each equal the matching
                    // fee account total.
                    if (saleOrder.FeeDetails.Sum(a => a.TotalFee) != saleOrder.FeeAccount.Sum(a => a.TotalFee) ||
                        saleOrder.Details.Sum(a => a.TotalFee) != saleOrder.FeeAccount.Sum(a => a.TotalFee) ||
                        saleOrder.Details.Sum(a => a.NTotalFee) != saleOrder.FeeAccount.Sum(a => a.NTotalFee))
                    {
                        return errors.AddError("费用金额合计和表体费用小计的和不等，请重新费用分摊！", "");
                    }

                    // The per-account payment splits are flattened, and each split's pay account
                    // is validated.
                    var fmuldetails = saleOrder.FeeAccount.SelectMany(a => a.FeeMulAccountDetails);
                    if (fmuldetails.Count() > 0)
                    {
                        foreach (FeeMulAccountDetailEntity f in fmuldetails)
                        {
                            var vrsfeeatype = this.AtypeValidator.Validate(f.FeePayAID, f.FullName, "feeaid", 0);
                            if (vrsfeeatype.HasError())
                                return vrsfeeatype;
                        }
                    }
                    #endregion
                    #endregion
                }
                else
                {
                    #region 代客垫付
                    // Any FeePayType other than WePay is treated as an advance on the customer's
                    // behalf, which allows at most one fee account.
                    if (saleOrder.FeeAccount.Count > 1)
                    {
                        return errors.AddError("代客垫付费用项目大于1，请重新费用分摊！", "");
                    }

                    // With an empty fee list, SingleOrDefault returns null and all fee checks are
                    // skipped.
                    FeeAccountEntity fee = saleOrder.FeeAccount.SingleOrDefault();

                    if (fee != null)
                    {
                        // Only positive ids are validated here, and the unit goes through
                        // SaleFeeValidate instead of Validate.
                        if (fee.FeeBID > 0)
                        {
                            var vfeebtype = BtypeValidator.SaleFeeValidate(fee.FeeBID, -1, fee.BFullName, "feebid", "费用结算单位");
                            if (vfeebtype.HasError())
                                return vfeebtype;
                        }
                        if (fee.FeePayAID > 0)
                        {
                            var vrsfeeatype = this.AtypeValidator.Validate(fee.FeePayAID, fee.AFullName, "feeaid", 0);
                            if (vrsfeeatype.HasError())
                                return vrsfeeatype;
                        }
                        // Only a negative fee is rejected; an empty fee item with a fee of 0
                        // passes.
                        if (fee.TotalFee < 0)
                        {
                            return errors.AddError("代客垫付费用不能小于0！", "feemoney");
                        }
                        // When an amount has been paid in, the fee must cover it. For example, a
                        // fee of 100 with 120 paid in fails.
                        if (fee.TotalInMoney > 0)
                        {
                            if (fee.TotalFee - fee.TotalInMoney < 0)
                            {
                                return errors.AddError("代客垫付，费用金额合计-费用实付金额，不能为负!", "feetotalin");
                            }
                        }
                        else
                        {
                            // A zero fee passes only without a settlement unit.
                            if ((fee.TotalFee > 0 && fee.FeeBID > 0) || (fee.TotalFee == 0 && fee.FeeBID == 0))
                            {
                                //如果没写分摊金额，费用没传结算单位可以保存
                            }else if(fee.TotalFee == 0 && fee.FeeBID > 0)
                            {
                                // This branch is reached only when nothing has been paid in. A
                                // positive fee without a settlement unit matches neither condition
                                // and also passes.
                                return errors.AddError("已有结算账户请填写分摊金额！", "feemoney");
                            }
                        }
                    }
                    #endregion
                }

                #endregion

                // Success is signalled with null rather than an empty list.
                return null;
            }
            return null;
        }
    }
}
