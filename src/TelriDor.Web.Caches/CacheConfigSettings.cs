namespace TelriDor.Web.Caches
{
  /// <summary>
  /// Provider names used as container registration names and as parts of cache names; renaming one
  /// orphans existing cache entries.
  /// </summary>
  public static class  CacheConfigSettings {
        //系统配置
        public const string MasterConfigSettings_Name = "MasterConfigSetttingsProvider";
        public const string UserConfigSettingProvider_CacheName = "UserConfigSettingProvider";

        //基础模块的配置
        public const string DigitConfigSettingProvider_Name = "DigitConfigSettingProvider";

        //多属性的设置
        public const string MultStockSettingProvider_Name = "MultStockSettingProvider";

        //多价格的设置
        public const string PriceTrackSettingProvider_Name = "PriceTrackSettingProvider";

        //是否有个数限制
        public const string LimitSettingProvider_Name = "LimitSettingProvider";

        //人员帐号的设置信息
        public const string UserInfoSettingProvider_Name = "UserInfoSettingProvider";

        public const string PrintStatusProvider_Name = "PrintStatusProvider";

        public const string SysDataSettingProvider_Name = "SysDataSettingProvider";

        public const string StypeMonthProcProvider_Name = "StypeMonthProcProvider";

        public const string BillNameProvider_Name = "BillNameProvider";

        public const string SysInfoSettingProvider_Key = "SysInfoSettingProvider";


    }

    public interface ISettingProvider
    {
        /// <summary>
        /// provider 关联的客户端缓存键
        /// 作用：缓存清除之后 通过此方法获取到关联的客户端缓存键 并且清除它
        /// </summary>
        /// <remarks>暂时只支持单键 一般一个缓存数据 关联一个客户端缓存键也足够了</remarks>
        string ClientCacheKey();

        /// <summary>
        /// 缓存层级 
        /// </summary>
        ServerCacheLevel CacheLevel();

        CacheDataResult GetData();

        /// <summary>
        /// 清除租户的缓存
        /// </summary>
        void Invalidate();

        /// <summary>
        /// 清除配置缓存
        /// </summary>
        void Invalidate(string dbName);

        /// <summary>
        /// 清除所有租户的缓存  或者 supper的操作
        /// </summary>
        void Clear();
    }

    /// <summary>
    /// One cached object per company database (TenantSettingProvider); CacheManagerCenter.TenantGettings
    /// resolves it by provider name.
    /// </summary>
    public interface ITenantSettingProvider : ISettingProvider
    {
    }

    /// <summary>
    /// 同一个账套 不同用户 即同一个账套需要清两遍缓存
    /// 最好是拆分开 要清的时候 直接调另一个provider的清除缓存的接口
    /// </summary>
    public interface IUserSettingProvider : ISettingProvider
    {
        /// <summary>
        /// Removes one user's entry within one database; a null userID is treated as "0".
        /// </summary>
        void Invalidate(string dbName, string userID);

        /// <summary>
        /// 清除配置缓存
        /// </summary>
        void Clear(string dbName);
    }
}
