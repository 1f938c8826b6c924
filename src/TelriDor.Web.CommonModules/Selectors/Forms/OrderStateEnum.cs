namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// 成交状态 of a bill to load, numbered as the ask-price loader (LoadAskPriceBill) lists them
    /// </summary>
    public enum OrderStateEnum
    {
        UnSuccess = 1,
        Success = 2,
        PartSuccess = 3
    }
}
