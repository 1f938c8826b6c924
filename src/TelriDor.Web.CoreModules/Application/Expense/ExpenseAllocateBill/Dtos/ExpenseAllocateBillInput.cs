using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.CoreModules.Application.Expense.ExpenseAllocateBill.Dtos
{
    /// <summary>
    /// 费用分摊单输入
    /// </summary>
    public class ExpenseAllocateBillInput : BillEntityDto
    {
        /// <summary>
        /// 构造
        /// </summary>
        public ExpenseAllocateBillInput()
        {

        }
    }
}
