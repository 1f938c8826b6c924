namespace TelriDor.Web.CoreModules.Application.Expense.FixedDepBill.Dtos
{
    /// <summary>
    /// 固定费用单输出
    /// </summary>
    public class FixedDepBillOutput
    {
        /// <summary>
        /// 构造
        /// </summary>
        public FixedDepBillOutput()
        {

        }
    }
}
