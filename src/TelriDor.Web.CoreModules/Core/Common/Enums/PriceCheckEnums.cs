namespace TelriDor.Web.CoreModules.Core.Common.Enums
{
    /// <summary>
    /// 限价处理方式（UserConfigSetting.TopBuyPriceCheck、LowSalePriceCheck）：1 不检查，2 确认，3 需权限放行，4 不允许保存
    /// </summary>
    public enum CheckType
    {
        NoCheck = 1,
        Confirm = 2,
        Handle = 3,
        NotAllowSave = 4,
        // numbers not shown by the project
        SystemConfigure = 5
    }

    /// <summary>
    /// 限价比较所用的单价（UserConfigSetting.HighControlPrice、LowControlPrice）：0 单价，1 折后单价，其余为含税单价
    /// </summary>
    public enum MoneyEntryType
    {
        Inclusive = 0,
        Discount = 1
    }

    /// <summary>
    /// 成本核算方式（UserConfigSetting.Costing、商品的 CostingMethod）：0、2 按库存均价，3 单批次（成本取自批次行，不按库存均价），4 各商品自设
    /// </summary>
    public enum CostingTypeEnum
    {
        Brand = 0,
        Model = 2,
        Last = 3,
        NoCost = 3,
        AccountCost = 4
    }
}
