/*
 * Validates the header ids of a submitted bill in a fixed order: SID, then EID, then DID. It
 * returns the first validator result that has an error. It returns null when all checks pass or
 * when the target is not a BuyExpenseDistributionBillInput.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Expense.BuyExpenseDistributionBill.Dtos.Validation
{
    public class BuyExpenseDistributionBillHeaderValidator : ValidatorBase
    {
        /// <summary>
        /// These validators are set through properties, and this class never assigns them itself.
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }

        public override List<ValidationResult> Validate(object target)
        {
            var input = target as BuyExpenseDistributionBillInput;
            if (input == null)
                return null;


            //分支机构验证
            var results = StypeValidator.Validate(input.SID, input.SFullName, "sid");
            // Each check short-circuits, so a SID error is returned before EID and DID are
            // examined.
            if (results.HasError()) return results;

            //经手人验证
            results = EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
            if (results.HasError()) return results;

            //部门验证
            results = DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (results.HasError()) return results;



            // Null means the header passed; the error-free results lists from the individual
            // validators are discarded.
            return null;
        }
    }
}
