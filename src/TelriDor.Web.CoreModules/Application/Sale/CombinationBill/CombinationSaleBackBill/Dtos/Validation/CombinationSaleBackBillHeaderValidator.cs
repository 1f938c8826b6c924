/*
 * Checks a CombinationSaleBackBillInput header and returns the first list that reports an error.
 * It first checks the SID, DealBID, BID, KInID, EID and DID references through injected
 * validators. It then checks the account list against SID through the database factory and checks
 * each account entry. Last, for IsIni bills, it compares the settled and charged-off amounts with
 * the summed NTaxTotal of the details. The database factory comes in through the constructor, but
 * every validator is a settable property, and all of them must be assigned before Validate runs.
 */
namespace TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationSaleBackBill.Dtos.Validation
{
    using Castle.Core;
    using Castle.MicroKernel.Registration;
    using Galbenia;
    using TelriDor.DbConnection;
    using TelriDor.Web.BillPublicService.MultipleAccount;
    using TelriDor.Web.CommonModules.Validation.Atype;
    using TelriDor.Web.CommonModules.Validation.Btype;
    using TelriDor.Web.CommonModules.Validation.Dtype;
    using TelriDor.Web.CommonModules.Validation.Etype;
    using TelriDor.Web.CommonModules.Validation.Stock;
    using TelriDor.Web.CommonModules.Validation.Stype;
    using TelriDor.Web.Core.Billings.Validation;
    using TelriDor.Web.CoreModules.Application.Common.Validation;
    using TelriDor.Web.FrameWorks.Runtime.Validation;
    using TelriDor.Web.Models;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using JalviTec.ORM;

    public class CombinationSaleBackBillHeaderValidator : ValidatorBase
    {
        /// <summary>
        /// Set only by the constructor; its one use is in the CheckStypeAccount call.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        public CombinationSaleBackBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Returns null both when target is not this input type and when every check passes, so
        /// callers cannot tell those cases apart from the result. Lists from checks that pass are
        /// discarded.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            List<ValidationResult> results;
            CombinationSaleBackBillInput input = target as CombinationSaleBackBillInput;
            if (input == null)
            {
                results = null;
            }
            else
            {
                // Checks stop at the first failure, so a caller sees at most one group of errors
                // per call. Later fields are only reported once earlier ones pass.
                List<ValidationResult> list = this.StypeValidator.Validate(input.SID, input.SFullName, "sid");
                if (list.HasError())
                {
                    return list;
                }
                list = this.BtypeValidator.Validate(input.DealBID, -1, input.DealBName, "dealbid", "往来单位", 0);
                if (list.HasError())
                {
                    return list;
                }
                list = this.BtypeValidator.Validate(input.BID, -1, input.BFullName, "bid", "结算单位", 0);
                if (list.HasError())
                {
                    return list;
                }
                // The stock check also receives input.SID, so its outcome can change with SID even
                // when KInID is unchanged.
                list = this.StockValidator.Validate(input.KInID, input.SID, -1, input.KInFullName, "kInid", "入库仓库", 0);
                if (list.HasError())
                {
                    return list;
                }
                list = this.EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
                if (list.HasError())
                {
                    return list;
                }
                list = this.DtypeValidator.Validate(input.DID, input.DFullName, "did");
                if (list.HasError())
                {
                    return list;
                }
                // A missing SID is sent as 0. For example, SID null gives 0 and SID 12 gives 12.
                list = CommonAppValidator.CheckStypeAccount(this._dbConnectionFactory, input.SID.HasValue ? input.SID.GetValueOrDefault() : 0, input.MultAType, input.SFullName, "aid");
                if (list.HasError())
                {
                    return list;
                }
                // A null or empty MultAType skips this loop. Otherwise every entry is checked in
                // order, and the first failing entry's list is returned.
                if ((input.MultAType != null) && (input.MultAType.Count > 0))
                {
                    foreach (ATypeDetailEntity atype in input.MultAType)
                    {
                        list = this.AtypeValidator.Validate(atype.AID, atype.AFullName, "aid", 0);
                        if (list.HasError())
                        {
                            return list;
                        }
                    }
                }
                List<ValidationResult> errors = new List<ValidationResult>();
                decimal total = 0M;
                // Details must be non-null, or the foreach throws. Null NTaxTotal values count as
                // 0; for example, rows 100, null and 50.5 give a total of 150.5.
                foreach (CombinationSaleBackBillDetailInput detail in input.Details)
                {
                    decimal? taxTotal = detail.NTaxTotal;
                    total = total + (taxTotal.HasValue ? taxTotal.GetValueOrDefault() : 0M);
                }
                // The HasValue test stops a missing amount, read as 0, from failing against a
                // negative total. For example, a total of 300 with NCompleteTotal 350 fails here,
                // while 300 passes because the comparison is strictly greater.
                if ((input.IsIni && (input.NCompleteTotal.GetValueOrDefault() > total)) && input.NCompleteTotal.HasValue)
                {
                    return errors.AddError("已结算原币金额不能大于总金额！", "ncompletetotal");
                }
                // This runs only after the settled-amount check passes, so a bill that breaks both
                // caps reports only the first error.
                if ((input.IsIni && (input.NChargeOffTotal.GetValueOrDefault() > total)) && input.NChargeOffTotal.HasValue)
                {
                    return errors.AddError("已核销金额不能大于总金额！", "nchargeofftotal");
                }
                results = null;
            }
            return results;
        }

        /// <summary>
        /// Every validator property is dereferenced in Validate without a null check, so each must
        /// be set before Validate is called.
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }

        public IBillStypeValidator StypeValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }

        public IBillDTypeValidator DtypeValidator { get; set; }

        public IBillBTypeValidator BtypeValidator { get; set; }

        public IBillATypeValidator AtypeValidator { get; set; }
    }
}
