namespace TelriDor.Web.BillPublicService.Common
{
    /// <summary>
    /// 默认价格方案 (DefaultPriceSelect); the numbers are those the other SetDefaultPrice switches on
    /// </summary>
    public enum PtypeDefaultPrice
    {
        PreBuyPrice1 = 1,
        PreBuyPrice2 = 2,
        PreBuyPrice3 = 3,
        PreBuyPrice4 = 4,
        PreBuyPrice5 = 5,
        TopBuyPrice = 6,
        CostPrice = 20,
        ReferCostPrice = 21,
        LastPrice = 22,
        AverageCostPrice = 23,
        StypeRecSalePrice = 24
    }
}
