namespace TelriDor.Web.ReportModules.Expense.SaleBackCost
{
    /// <summary>
    /// 批量修改成本价格基准
    /// </summary>
    public enum BatchChangeCostPriceType
    {
        /// <summary>
        /// The numeric values may be stored or sent, so renumbering would change the meaning of
        /// saved choices.
        /// </summary>
        [EnumDescriptionAttribute("最近进价")]
        RecPrice = 0,

        /// <summary>
        /// 参考成本
        /// </summary>
        [EnumDescriptionAttribute("参考成本")]
        ReferCostprice = 1,

        /// <summary>
        /// 原单成本
        /// </summary>
        [EnumDescriptionAttribute("原单成本")]
        FromBill = 2,

        /// <summary>
        /// 仓库成本
        /// </summary>
        [EnumDescriptionAttribute("仓库成本")]
        StockCostPrice = 3,

        /// <summary>
        /// 整仓成本
        /// </summary>
        [EnumDescriptionAttribute("整仓成本")]
        AllStockCostPrice = 4,

        /// <summary>
        /// 手工录入
        /// </summary>
        [EnumDescriptionAttribute("手工录入")]
        CustomValue = 5
    }
}
