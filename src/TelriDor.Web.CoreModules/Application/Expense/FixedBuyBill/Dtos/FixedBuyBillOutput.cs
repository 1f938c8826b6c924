namespace TelriDor.Web.CoreModules.Application.Expense.FixedBuyBill.Dtos
{
    /// <summary>
    /// 固定购买单输出
    /// </summary>
    public class FixedBuyBillOutput
    {
        /// <summary>
        /// 构造
        /// </summary>
        public FixedBuyBillOutput()
        {

        }
    }
}
