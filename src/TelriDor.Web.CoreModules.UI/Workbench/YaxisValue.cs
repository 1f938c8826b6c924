namespace TelriDor.Web.CoreModules.UI.Workbench
{
    /// <summary>
    /// Y轴选择项
    /// </summary>
    public enum YaxisValue
    {
        /// <summary>
        /// 销售金额
        /// </summary>
        SaleMoney = 0,
        /// <summary>
        /// 销售数量
        /// </summary>
        SaleQty = 1,
        /// <summary>
        /// 超发数量
        /// </summary>
        OverQty = 2,
        /// <summary>
        /// 超发金额
        /// </summary>
        OverMoney = 3,
        /// <summary>
        /// 缺货数量
        /// </summary>
        LessQty = 4,
        /// <summary>
        /// 缺货金额
        /// </summary>
        LessMoney = 5,
        /// <summary>
        /// 预警时间
        /// </summary>
        AlarmTime = 6,
        /// <summary>
        /// 应收金额
        /// </summary>
        ReceivableMoney = 7
    }
}
