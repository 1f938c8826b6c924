using TelriDor.Web.Config.BaseInfoCache.Btype;
using TelriDor.Web.Config.BaseInfoCache.Ptype;

namespace TelriDor.Web.Config.BaseInfoCache
{
    /// <summary>
    /// 基本信息缓存: the row of a base-info table (bas_ptype, bas_btype) cached again after it was saved
    /// </summary>
    public static class BaseInfoCacheSetting
    {
        public static void SetCacheBaseInfo(string tableName, string key)
        {
            switch (tableName?.ToLower())
            {
                case "bas_ptype":
                    PtypeBaseInfoSetting.SetCacheBaseInfo(key);
                    break;
                case "bas_btype":
                    BtypeBaseInfoSetting.SetCacheBaseInfo(key);
                    break;
            }
        }
    }
}
