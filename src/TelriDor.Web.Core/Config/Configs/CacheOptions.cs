/*
 * Holds pager cache settings: the expiry of cached pager keys in minutes (240, four hours) and a
 * session-storage flag, 1 by default.
 */
using System;
using System.ComponentModel;

namespace TelriDor.Web.Core.Config.Configs
{
    [Serializable]
    public class CacheOptions
    {
        #region 页面缓存
        #endregion
        [DescriptionAttribute("指定PagerDataSource记录排序条件的缓存过期时间,扩展Pager相关缓存键存放的过期时间，单位：分")]
        public int GalbeniaPagerExpireTime { get; set; } = 240;//240分钟后自动过期
        [DescriptionAttribute("指定PagerInfo是否存储到Session之中")]
        public int PagerStoreSession { get; set; } = 1;
    }
}
