namespace TelriDor.Web.Caches
{
    /// <summary>
    /// Names of client-side cache entries that clients can ask for.
    /// </summary>
    public enum ClientCacheKeyItems
    {
        SysData,
        PriceTrack,
        UserConfig,
        MulStock,
        Digit,
        Limit,
        UserInfo,
        FxMasterConfig,
        BillName,
        StypeMonthProc,
        CompanyConfig
    }
}
