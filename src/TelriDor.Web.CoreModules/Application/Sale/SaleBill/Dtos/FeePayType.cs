namespace TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos
{
    /// <summary>
    /// 费用的付款方式
    /// </summary>
    public enum FeePayType
    {
        /// <summary>
        /// 代垫支出
        /// </summary>
        ValetAdvances,

        /// <summary>
        /// 工资等应付费用
        /// </summary>
        WePay
    }
}
