using System;
using Galbenia.Web.Script;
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

        /// <summary>
        /// The cached row of a base-info table by its id (null for a table without a row cache)
        /// </summary>
        public static IHashObject GetValue(string tableName, string key)
        {
            switch (tableName?.ToLower())
            {
                case "bas_ptype":
                    return PtypeBaseInfoSetting.GetValue(key);
                case "bas_btype":
                    return BtypeBaseInfoSetting.GetValue(key);
            }
            return null;
        }

        /// <summary>
        /// The given fields (comma-separated) of the cached rows of several ids, one row an id found
        /// </summary>
        public static IHashObjectList GetValue(string tableName, string[] keys, string dataFields)
        {
            var fields = (dataFields ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            IHashObjectList rows = new HashObjectList();
            foreach (var key in keys)
            {
                var info = GetValue(tableName, key);
                if (info == null)
                {
                    continue;
                }
                var row = new HashObject();
                foreach (var field in fields)
                {
                    row[field] = info[field];
                }
                rows.Add(row);
            }
            return rows;
        }
    }
}
