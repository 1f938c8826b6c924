using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.CoreModules.Application.Expense.FixedDepBill.Dtos
{
    /// <summary>
    /// 固定费用单输入
    /// </summary>
    public class FixedDepBillInput : BillEntityDto
    {
        /// <summary>
        /// 构造
        /// </summary>
        public FixedDepBillInput()
        {

        }
    }
}
