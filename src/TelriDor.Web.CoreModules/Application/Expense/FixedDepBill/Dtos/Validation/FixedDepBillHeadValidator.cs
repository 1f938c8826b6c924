using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.Application.Expense.FixedDepBill.Dtos.Validation
{
    /// <summary>
    /// 固定费用单抬头验证
    /// </summary>
    public class FixedDepBillHeadValidator: ValidatorBase
    {
        /// <summary>
        /// 构造
        /// </summary>
        public FixedDepBillHeadValidator()
        {

        }
    }
}
