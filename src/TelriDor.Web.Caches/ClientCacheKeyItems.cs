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
        CompanyConfig,
        // Version keys of the client's own caches that the page controller asks about.
        基础数据版本,
        打印模板版本,
        角色消息版本,
        角色权限版本,
        全部插件版本,
        套打类型数量
    }
}
