/*
 * Checks the header fields of a sales return bill input and returns the first problem found as a
 * list of validation results, or null when nothing is wrong. Validate runs the injected validators
 * in a fixed order: business type, trading and settlement units, inbound warehouse, handler,
 * department, then currency, rate, tax, discount, received amount, accounts and payment term. Each
 * check returns at once on error, so later checks are skipped. The six validator properties have
 * to be assigned before Validate is called, since each is used without a null check.
 */
using System;
using System.Collections.Generic;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Application.Sale.SaleBackBill;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.BillPublicService.MultipleAccount;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleBackBill.Dtos.Validation
{
    /// <summary>
    /// 销售退货单单表验证
    /// </summary>
    public class SaleBackBillHeaderValidator : ValidatorBase
    {
       
        public IDbContextFactory _dbConnectionFactory;
        /// <summary>
        /// The factory is kept for the currency lookup, the only check here that uses it directly.
        /// </summary>
        public SaleBackBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public IBillStockValidator StockValidator { get; set; }

        public IBillStypeValidator StypeValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }

        public IBillDTypeValidator DtypeValidator { get; set; }

        public IBillBTypeValidator BtypeValidator { get; set; }

        public IBillATypeValidator AtypeValidator { get; set; }
        /// <summary>
        /// 验证单据的表头信息
        /// </summary>
        /// <returns></returns>
        public override List<ValidationResult> Validate(object target)
        {
            // Any target that is not a SaleBackBillInput yields null, the same value returned when
            // every check passes.
            var model = target as SaleBackBillInput;
            if (model == null)
            {
                return null;
            }
            

            //业务类型
            var stypeValidateResult = StypeValidator.Validate(model.SID, model.SFullName, "sid");
            if (stypeValidateResult.HasError())
                return stypeValidateResult;

            // One unit validator checks both the trading unit and the settlement unit, each with
            // its own field key and label, and both pass the bill type along.
            var dealBidValidationResult = BtypeValidator.Validate(model.DealBID, -1, model.DealBName, "dealbid", "往来单位", model.BillType);
            if (dealBidValidationResult.HasError())
                return dealBidValidationResult;

            var bidValidateResult = BtypeValidator.Validate(model.BID, -1, model.BFullName, "bid", "结算单位", model.BillType);
            if (bidValidateResult.HasError())
                return bidValidateResult;

            // The warehouse check also receives the business type id, so it builds on the SID
            // checked above.
            var kinidValidateResult = StockValidator.Validate(model.KInID, model.SID, -1, model.KInFullName, "kinid", "入库仓库");
            if (kinidValidateResult.HasError())
                return kinidValidateResult;

            var eidValidateResult = EtypeValidator.Validate(model.EID, -1, model.EFullName, "eid", "经手人");
            if (eidValidateResult.HasError())
                return eidValidateResult;

            var dIdValidateResult = DtypeValidator.Validate(model.DID, model.DFullName, "did");
            if (dIdValidateResult.HasError())
                return dIdValidateResult;
            //检查币种信息
            var valResults = new List<ValidationResult>();
            // A missing currency id is passed as 0 rather than null.
            var valCid =
                CommonAppValidator.CheckCurrencyalidate(_dbConnectionFactory, model.CID ?? 0, model.CFullName, -1, "cid");
            if (valCid.HasError())
                return valCid;
            //验证汇率,税率字段不能为空
            if (model.Rate == null | model.Rate <= 0)
            {
                // The lifted comparison null <= 0 is false, so the null test is what catches a
                // missing rate; zero and negative rates fail too.
                return valResults.AddError("汇率不能为0或为空，请确认后重试！", "rate");
            }
            //加入当前单据是否要求税率。 
            if (model.Tax == null | model.Tax < 0)
            {
                // Zero tax is accepted; only null or negative values fail.
                return valResults.AddError("税率不能为空，请确认后重试！", "tax");
            }
            //加要求扣率的验证   
            if (model.Discount == null)
            {
                return valResults.AddError("扣率不能为空，请确认后重试！", "discount");
            }
            // Zero discount passes; null and negative values get separate messages under the same
            // key.
            if (model.Discount <0)
            {
                return valResults.AddError("系统要求扣率大于等于0，请确认后重试！", "discount");
            }
            //加入实收金额不能小于零的验证
            if (model.NTotalInMoney < 0)
            {
                return valResults.AddError("实收金额不能小于零！", "ntotalinmoney");
            }
            //多账户收款判断
            //添加账户的验证  
            if ((model.AID == null || model.AID == 0) & model.NTotalInMoney > 0)
            {
                // The account and the received amount must agree: money above zero needs an
                // account, and an account needs money above zero. For example, AID 0 with 0 money
                // passes both tests, while AID 5 with 0 money fails at the next check.
                return valResults.AddError("收款账户不能为空！", "aid");
            }
            else
            {
                if ((model.AID != null && model.AID != 0) && (model.NTotalInMoney == null || model.NTotalInMoney <= 0))
                {
                    return valResults.AddError("实收金额不能为空或者小于等于零！", "ntotalinmoney");
                }
            }
            if (model.MultAType != null && model.MultAType.Count > 0)
            {
                foreach (var aType in model.MultAType)
                {
                    // Each extra account entry is checked against the import type converted to
                    // int; the first failing entry ends validation.
                    var atypeValidateResult = AtypeValidator.Validate(Convert.ToInt32(model.ImportType), aType.AID, aType.AFullName, "aid");
                    if (atypeValidateResult.HasError())
                        return atypeValidateResult;

                }

            }
            //加入已结算原币金额，结算原币金额 核销金额 必须小于等于 总金额
            var totalMoney = 0m;
            foreach (var detail in model.Details)
            {
                // The total is the sum of the detail tax-inclusive totals, with null counted as 0;
                // details of 100, null and 50 give 150.
                totalMoney = totalMoney + (Convert.ToDecimal(detail.NTaxTotal == null ? 0 : detail.NTaxTotal));
            }

            if (model.IsIni)
            {
                // Only opening bills check this; with a total of 150, a settled amount of 200 is
                // rejected while 150 passes.
                if (model.NCompleteTotal != null && model.NCompleteTotal > totalMoney)
                {
                    return valResults.AddError("已结算原币金额不能大于总金额！", "ncompletetotal");
                }
            }

            if (model.IsIni)
            {
                // The same opening-bill bound applies to the write-off amount.
                if (model.NChargeOffTotal != null && model.NChargeOffTotal > totalMoney)
                {
                    return valResults.AddError("已核销金额不能大于总金额！", "nchargeofftotal");
                }
            }

            //加入账期的验证
            model.AlertDay = model.AlertDay == null ? 9999 : model.AlertDay;
            // The line above writes 9999 back into the model when the term is empty, so a null
            // term passes and is stored as 9999, while 10000 is rejected.
            if (model.AlertDay > 9999)
            {
                return valResults.AddError("付款期限不能大于9999！", "alertday");
            }

            return null;
        }
    }
}
