using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.Application.Expense.FixedBuyBill.Dtos.Validation
{
    /// <summary>
    /// 固定购买单抬头验证
    /// </summary>
    public class FixedBuyBillHeadValidator: ValidatorBase
    {
        /// <summary>
        /// 构造
        /// </summary>
        public FixedBuyBillHeadValidator()
        {

        }
    }
}
