/*
 * Validates the header fields of a sale expense distribution bill that need a lookup. Validate
 * checks the branch, then the handler, then the department, and returns the first result that has
 * an error. It returns null when the target is not a SaleExpenseDistributionBillInput or when all
 * three checks pass. The validator properties are set by property injection, so they must be
 * filled in before Validate runs.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.Application.Expense.SaleExpenseDistributionBill.Dtos.Validation
{
    public class SaleExpenseDistributionBillHeaderValidator : ValidatorBase
    {
        public IBillStypeValidator StypeValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }

        public IBillDTypeValidator DtypeValidator { get; set; }

        public IBillBTypeValidator BtypeValidator { get; set; }

        public override List<ValidationResult> Validate(object target)
        {
            var input = target as SaleExpenseDistributionBillInput;

            if (input == null)
            {
                return null;
            }

            List<ValidationResult> result = null;

            // Each check gets the id, the display name and the field key, so a failing result can
            // name the field that was wrong.
            result = StypeValidator.Validate(input.SID, input.SFullName, "sid");

            if (result.HasError()) return result;
           
            // As in the money change header validator, the handler check is called with -1 and the
            // label "经手人".
            result = EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");

            if (result.HasError()) return result;

            result = DtypeValidator.Validate(input.DID, input.DFullName, "did");

            if (result.HasError()) return result;

          
            // Reaching this point means no check reported an error, and null is returned as the
            // result that means success.
            return null;
        }
    }
}
