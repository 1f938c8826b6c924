namespace TelriDor.Web.VipModules.Core.Common.Domain
{
    /// <summary>
    /// The account set's costing (UserConfigSetting.Costing), numbered as the core bills' cost-price checks read it
    /// </summary>
    public enum Costing
    {
        平均成本法 = 0,
        成本核算点 = 2,
        先进先出法 = 4,
    }

    /// <summary>
    /// A product's costing method (a bill row's CostingMethod), numbered as the core bills' cost-price checks read it
    /// </summary>
    public enum CostingMethod
    {
        采购价 = 0,
        出货价 = 2,
        // numbers not shown by the project
        FIFO = 3250,
        WContinued = 3251,
        CostContribute = 3252,
        LastPurchasePrice = 3253,
    }
}
