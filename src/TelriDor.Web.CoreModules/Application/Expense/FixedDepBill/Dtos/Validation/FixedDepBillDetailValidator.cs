using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.Application.Expense.FixedDepBill.Dtos.Validation
{
    /// <summary>
    /// 固定费用单明细验证
    /// </summary>
    public class FixedDepBillDetailValidator: ValidatorBase
    {
        /// <summary>
        /// 构造
        /// </summary>
        public FixedDepBillDetailValidator()
        {

        }
    }
}
