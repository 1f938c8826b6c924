/*
 * Detail validator that adds nothing to ValidatorBase and declares no members.
 */
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Expense.FixedSaleBill.Dtos.Validation
{
    public class FixedSaleBillDetailValidator : ValidatorBase
    {
        
    }
}
