using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.CoreModules.Application.Expense.ExpenseHappenBill.Dtos
{
    /// <summary>
    /// 费用发生单输入
    /// </summary>
    public class ExpenseHappenBillInput : BillEntityDto
    {
        /// <summary>
        /// 构造
        /// </summary>
        public ExpenseHappenBillInput()
        {

        }
    }
}
