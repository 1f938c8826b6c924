/*
 * Bill input type that adds no members to BillEntityDto.
 */
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.CoreModules.Application.Expense.FixedSaleBill.Dtos
{
    public class FixedSaleBillInput : BillEntityDto
    {
        
    }
}
