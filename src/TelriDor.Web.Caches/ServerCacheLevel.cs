namespace TelriDor.Web.Caches
{
    /// <summary>
    /// 缓存数据库级别 比如说用户级别的缓存 需要一次性读取用户的缓存 租户级别的成本加个较高 需要一次性读取租户下所有的缓存
    /// </summary>
    public enum ServerCacheLevel
    {
        User,
        Tenant,
        Program,
        Company
    }
}
