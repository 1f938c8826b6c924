using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.CoreModules.Application.Expense.FixedBuyBill.Dtos
{
    /// <summary>
    /// 固定购买单输入
    /// </summary>
    public class FixedBuyBillInput : BillEntityDto
    {
        /// <summary>
        /// 构造
        /// </summary>
        public FixedBuyBillInput()
        {

        }
    }
}
