using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.Application.Expense.ExpenseHappenBill.Dtos.Validation
{
    /// <summary>
    /// 费用发生单明细验证
    /// </summary>
    public class ExpenseHappenBillDetailValidator: ValidatorBase
    {
        /// <summary>
        /// 构造
        /// </summary>
        public ExpenseHappenBillDetailValidator()
        {

        }
    }
}
