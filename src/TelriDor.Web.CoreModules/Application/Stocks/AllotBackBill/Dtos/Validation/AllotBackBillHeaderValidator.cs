/*
 * Checks the header of an allot-return bill, attached to AllotBackBillInput through its Validator
 * attribute. Validate checks the handler first and then the department, and it stops at the first
 * check that reports an error. Returning null means the check found nothing to report.
 */
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.CommonModules.Validation.Etype;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotBackBill.Dtos.Validation
{
    public class AllotBackBillHeaderValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }

        public AllotBackBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
            var input = target as AllotBackBillInput;
            if (input == null)
            {
                // A target that is not an AllotBackBillInput is passed without any checks.
                return null;
            }

            // EtypeValidator and DtypeValidator are settable properties, not constructor
            // arguments, so both must be set before Validate runs.
            var list = EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
            if (list.HasError()) return list;

            list = DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (list.HasError()) return list;
            return null;
        }
    }
}
