using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.Application.Expense.ExpenseAllocateBill.Dtos.Validation
{
    /// <summary>
    /// 费用分摊单抬头验证
    /// </summary>
    public class ExpenseAllocateBillHeadValidator: ValidatorBase
    {
        /// <summary>
        /// 构造
        /// </summary>
        public ExpenseAllocateBillHeadValidator()
        {

        }
    }
}
