using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.Application.Expense.ExpenseHappenBill.Dtos.Validation
{
    /// <summary>
    /// 费用发生单抬头验证
    /// </summary>
    public class ExpenseHappenBillHeadValidator: ValidatorBase
    {
        /// <summary>
        /// 构造
        /// </summary>
        public ExpenseHappenBillHeadValidator()
        {

        }
    }
}
