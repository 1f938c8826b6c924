/*
 * Output type declared with no members of its own.
 */
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.CoreModules.Application.Expense.FixedSaleBill.Dtos
{
    public class FixedSaleBillOutput
    {
        
    }
}
