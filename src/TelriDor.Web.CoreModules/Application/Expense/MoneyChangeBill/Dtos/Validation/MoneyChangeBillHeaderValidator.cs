/*
 * Validates the header fields of a money change bill that need a lookup. Validate runs the branch,
 * handler and department checks in that order and returns the first result that has an error, so
 * only one kind of problem is reported at a time. It returns null when the target is not a
 * MoneyChangeBillInput or when all three checks pass. The four validator properties are set by
 * property injection, so Validate depends on them being filled in.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.Application.Expense.MoneyChangeBill.Dtos.Validation
{
    public class MoneyChangeBillHeaderValidator : ValidatorBase
    {
        public IBillStypeValidator StypeValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }

        public IBillDTypeValidator DtypeValidator { get; set; }

        public IBillBTypeValidator BtypeValidator { get; set; }

        /// <summary>
        /// The checks run in order: branch, then handler, then department. A later check does not
        /// run if an earlier one fails; with a bad SID and a bad EID, only the SID error comes
        /// back.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            var input = target as MoneyChangeBillInput;

            if (input == null)
            {
                return null;
            }

            List<ValidationResult> result = null;

            result = StypeValidator.Validate(input.SID, input.SFullName, "sid");

            if (result.HasError()) return result;
           
            // The handler check passes -1 as its second argument and "经手人" as the field label used
            // in its message.
            result = EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");

            if (result.HasError()) return result;

            result = DtypeValidator.Validate(input.DID, input.DFullName, "did");

            if (result.HasError()) return result;

          
            return null;
        }
    }
}
