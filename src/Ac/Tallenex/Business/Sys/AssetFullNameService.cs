/*
 * Looks up code and full name for fixed-asset reference records by id, one method per table:
 * address, change type, class, asset index and state. Each method follows the same steps. It drops
 * non-positive and repeated ids. If nothing is left, it returns an empty dictionary without
 * touching the database. Otherwise it loads the matching rows and keys them by Id. Ids with no
 * matching row are simply absent from the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.IBusiness.Sys;
using Ac.Model.BaseInfo;

namespace Tallenex.Business.Sys
{
    /// <summary>
    /// 固定资产 名称 获取
    /// </summary>
    public class AssetFullNameService : IAssetFullNameService
    {
        /// <summary>
        /// Result values carry only UserCode and FullName, and Id stays at its default inside the
        /// value because it lives in the key. Example: ids {3, 0, 3, -1} reduce to {3}, and if row
        /// 3 exists the result holds one entry keyed 3.
        /// </summary>
        public Dictionary<long, BasInfo> GetAssetAddress(params long[] ids)
        {
            // Filtering comes before the emptiness check, so input such as {0, -5} is treated as
            // empty.
            ids = ids.Where(p => p > 0).Distinct().ToArray();
            if (ids.Length == 0)
            {
                return new Dictionary<long, BasInfo>();
            }
            // Rows are materialised with ToList first, so building the dictionary values runs in
            // memory over the loaded list.
            return DbManger.Queryable<Model.Asset.Ac_Bas_Asset_Address_Db>()
                .Where(p => ids.Contains(p.Id)).Select(p => new BasInfo
                {
                    Id = p.Id,
                    UserCode = p.UserCode,
                    FullName = p.FullName
                }).ToList().ToDictionary(p => p.Id, p1 => new BasInfo
                {
                    UserCode = p1.UserCode,
                    FullName = p1.FullName
                });
        }

        /// <summary>
        /// Same steps as GetAssetAddress, against the change-type table.
        /// </summary>
        public Dictionary<long, BasInfo> GetAssetChangeType(params long[] ids)
        {
            ids = ids.Where(p => p > 0).Distinct().ToArray();
            if (ids.Length == 0)
            {
                return new Dictionary<long, BasInfo>();
            }
            return DbManger.Queryable<Model.Asset.Ac_Bas_Asset_Change_Type_Db>()
                .Where(p => ids.Contains(p.Id)).Select(p => new BasInfo
                {
                    Id = p.Id,
                    UserCode = p.UserCode,
                    FullName = p.FullName
                }).ToList().ToDictionary(p => p.Id, p1 => new BasInfo
                {
                    UserCode = p1.UserCode,
                    FullName = p1.FullName
                });
        }

        /// <summary>
        /// Same steps against the class table.
        /// </summary>
        public Dictionary<long, BasInfo> GetAssetClass(params long[] ids)
        {
            ids = ids.Where(p => p > 0).Distinct().ToArray();
            if (ids.Length == 0)
            {
                return new Dictionary<long, BasInfo>();
            }
            return DbManger.Queryable<Model.Asset.Ac_Bas_Asset_Class_Db>()
                .Where(p => ids.Contains(p.Id)).Select(p => new BasInfo
                {
                    Id = p.Id,
                    UserCode = p.UserCode,
                    FullName = p.FullName
                }).ToList().ToDictionary(p => p.Id, p1 => new BasInfo
                {
                    UserCode = p1.UserCode,
                    FullName = p1.FullName
                });
        }

        /// <summary>
        /// Same steps against the asset index table, giving code and name per asset.
        /// </summary>
        public Dictionary<long, BasInfo> GetAssetInfo(params long[] ids)
        {
            ids = ids.Where(p => p > 0).Distinct().ToArray();
            if (ids.Length == 0)
            {
                return new Dictionary<long, BasInfo>();
            }
            return DbManger.Queryable<Model.Asset.Ac_Bas_Asset_Index_Db>()
                .Where(p => ids.Contains(p.Id)).Select(p => new BasInfo
                {
                    Id = p.Id,
                    UserCode = p.UserCode,
                    FullName = p.FullName
                }).ToList().ToDictionary(p => p.Id, p1 => new BasInfo
                {
                    UserCode = p1.UserCode,
                    FullName = p1.FullName
                });
        }

        /// <summary>
        /// Same steps against the state table.
        /// </summary>
        public Dictionary<long, BasInfo> GetAssetState(params long[] ids)
        {
            ids = ids.Where(p => p > 0).Distinct().ToArray();
            if (ids.Length == 0)
            {
                return new Dictionary<long, BasInfo>();
            }
            return DbManger.Queryable<Model.Asset.Ac_Bas_Asset_State_Db>()
                .Where(p => ids.Contains(p.Id)).Select(p => new BasInfo
                {
                    Id = p.Id,
                    UserCode = p.UserCode,
                    FullName = p.FullName
                }).ToList().ToDictionary(p => p.Id, p1 => new BasInfo
                {
                    UserCode = p1.UserCode,
                    FullName = p1.FullName
                });
        }
    }
}
