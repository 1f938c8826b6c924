using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.Application.Expense.FixedBuyBill.Dtos.Validation
{
    /// <summary>
    /// 固定购买单明细验证
    /// </summary>
    public class FixedBuyBillDetailValidator: ValidatorBase
    {
        /// <summary>
        /// 构造
        /// </summary>
        public FixedBuyBillDetailValidator()
        {

        }
    }
}
