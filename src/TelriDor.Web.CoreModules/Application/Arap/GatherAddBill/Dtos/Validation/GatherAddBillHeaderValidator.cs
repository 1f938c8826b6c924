/*
 * Checks the header fields of a GatherAddBillInput in a fixed order: branch, handler, department,
 * then currency. It returns the first failing result, or null when all pass or the target is
 * another type. The four validators used here are property-injected. The constructor only supplies
 * the database factory, which is passed to the currency check.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Arap.GatherAddBill.Dtos.Validation
{
    public class GatherAddBillHeaderValidator : ValidatorBase
    {
        /// <summary>
        /// Used only by the currency check in Validate.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;
        public IBillStockValidator StockValidator { get; set; }
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }


        public GatherAddBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
            var source = target as GatherAddBillInput;

            if (source == null)
            {
                return null;
            }

            // Each step returns at once on error, so a later field is not checked until the
            // earlier ones are valid.
            var vResult = StypeValidator.Validate(source.SID, source.SFullName, "sid");
            if (vResult.HasError())
                return vResult;
            vResult = EtypeValidator.Validate(source.EID, -1, source.EFullName, "eid", "经手人");
            if (vResult.HasError())
                return vResult;
            vResult = DtypeValidator.Validate(source.DID, source.DFullName, "did");
            if (vResult.HasError())
                return vResult;
            // A missing currency ID is passed as 0 rather than null.
            vResult = CommonAppValidator.CheckCurrencyalidate(_dbConnectionFactory, source.CID ?? 0, source.CFullName, -1, "cid");
            if (vResult.HasError())
                return vResult;
            return null;
        }
    }
}
