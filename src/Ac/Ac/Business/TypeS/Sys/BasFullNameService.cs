/*
 * Maps base-record ids to their user code and full name. Every method follows the same steps: drop
 * ids that are zero or negative, remove duplicates, return an empty dictionary without touching
 * the database when nothing is left, then query only the matching rows and key the result by id.
 * An id with no matching row is simply absent from the dictionary, so callers should use
 * TryGetValue or ContainsKey. Several lookups run raw SQL and alias columns onto the id and name
 * fields of an existing entity type so that it can hold the rows.
 */
using Ac.IBusiness.Sys;
using Ac.Model;
using Ac.Model.Asset;
using Ac.Model.BaseInfo;
using Ac.Model.S3;
using Ac.Model.S3.Enum;
using Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Ac.Business.TypeS.Sys
{
    public class BasFullNameService : IBasFullNameService
    {
        /// <summary>
        /// 查询往来单位信息
        /// </summary>
        /// <param name="ids">往来单位Id</param>
        /// <returns>往来单位全名字典</returns>
        public Dictionary<int, BasInfo> GetBtype(params int[] ids)
        {
            // Example: ids {5, 0, 5, -2, 9} become {5, 9}. A null array passed explicitly makes
            // Where throw ArgumentNullException.
            ids = ids.Where(p => p > 0).Distinct().ToArray();
            // Empty input returns a new empty dictionary, never null.
            if (ids.Length == 0)
            {
                return new Dictionary<int, BasInfo>();
            }

            // The Select projection fetches only id, user code and full name instead of whole
            // rows.
            var list = DbManger.Queryable<S3_Bas_BType_Db>()
                   .Where(p => ids.Contains(p.bid))
                   .Select(p => new S3_Bas_BType_Db { bid = p.bid, usercode = p.usercode, fullname = p.fullname })
                   .ToList();
            // Keys come from the returned rows, so a requested id with no row is missing rather
            // than mapped to null.
            var data = list.ToDictionary(p => p.bid, p1 => new BasInfo { UserCode = p1.usercode, FullName = p1.fullname });
            return data;
        }

        /// <summary>
        /// 部门
        /// </summary>
        /// <param name="ids">部门Id</param>
        /// <returns>部门全名字典</returns>
        public Dictionary<int, BasInfo> GetDtype(params int[] ids)
        {
            ids = ids.Where(p => p > 0).Distinct().ToArray();
            if (ids.Length == 0)
            {
                return new Dictionary<int, BasInfo>();
            }

            // Same pattern as GetBtype, keyed by department did.
            var list = DbManger.Queryable<S3_Bas_Department_Db>()
                   .Where(p => ids.Contains(p.did))
                   .Select(p => new S3_Bas_Department_Db { did = p.did, usercode = p.usercode, fullname = p.fullname })
                   .ToList();
            var data = list.ToDictionary(p => p.did, p1 => new BasInfo { UserCode = p1.usercode, FullName = p1.fullname });
            return data;
        }

        /// <summary>
        /// 劳务人员
        /// </summary>
        /// <param name="ids">职员Id</param>
        /// <returns>职员全名字典</returns>
        public Dictionary<int, BasInfo> GetEtype(params int[] ids)
        {
            ids = ids.Where(p => p > 0).Distinct().ToArray();
            if (ids.Length == 0)
            {
                return new Dictionary<int, BasInfo>();
            }

            // Same pattern, keyed by employee eid.
            var list = DbManger.Queryable<S3_Bas_Employee_Db>()
                   .Where(p => ids.Contains(p.eid))
                   .Select(p => new S3_Bas_Employee_Db { eid = p.eid, usercode = p.usercode, fullname = p.fullname })
                   .ToList();
            var data = list.ToDictionary(p => p.eid, p1 => new BasInfo { UserCode = p1.usercode, FullName = p1.fullname });
            return data;
        }

        /// <summary>
        /// 查询商品信息
        /// </summary>
        /// <param name="ids">商品Id</param>
        /// <returns>商品全名字典</returns>
        public Dictionary<int, BasInfo> GetPtype(params int[] ids)
        {
            ids = ids.Where(p => p > 0).Distinct().ToArray();
            if (ids.Length == 0)
            {
                return new Dictionary<int, BasInfo>();
            }

            // Same pattern, keyed by product pid.
            var list = DbManger.Queryable<S3_Bas_PType_Db>()
                   .Where(p => ids.Contains(p.pid))
                   .Select(p => new S3_Bas_PType_Db { pid = p.pid, usercode = p.usercode, fullname = p.fullname })
                   .ToList();
            var data = list.ToDictionary(p => p.pid, p1 => new BasInfo { UserCode = p1.usercode, FullName = p1.fullname });
            return data;
        }

        /// <summary>
        /// 查询仓库信息
        /// </summary>
        /// <param name="ids">仓库Id</param>
        /// <returns>仓库全名字典</returns>
        public Dictionary<int, BasInfo> GetKtype(params int[] ids)
        {
            ids = ids.Where(p => p > 0).Distinct().ToArray();
            if (ids.Length == 0)
            {
                return new Dictionary<int, BasInfo>();
            }

            // Same pattern, keyed by warehouse kid.
            var list = DbManger.Queryable<S3_Bas_Stock_Db>()
                   .Where(p => ids.Contains(p.kid))
                   .Select(p => new S3_Bas_Stock_Db { kid = p.kid, usercode = p.usercode, fullname = p.fullname })
                   .ToList();
            var data = list.ToDictionary(p => p.kid, p1 => new BasInfo { UserCode = p1.usercode, FullName = p1.fullname });
            return data;
        }

        /// <summary>
        /// 查询其他出库/入库业务类型
        /// </summary>
        /// <param name="ids">业务类型Id</param>
        /// <returns>业务类型全名字典</returns>
        public Dictionary<int, BasInfo> GetOtBusinessType(params int[] ids)
        {
            ids = ids.Where(p => p > 0).Distinct().ToArray();
            // Without this return, the IN list in the SQL below would be empty.
            if (ids.Length == 0)
            {
                return new Dictionary<int, BasInfo>();
            }

            // ID is aliased to kid so that S3_Bas_Stock_Db can hold the row, and the ints are
            // joined into plain numbers, e.g. {4, 12} gives IN (4,12). UserCode is not selected,
            // so this query leaves each BasInfo's UserCode unfilled.
            var list = DbManger.SqlQueryable<S3_Bas_Stock_Db>($"SELECT ID as kid, fullname FROM Sys_BusinessType WHERE ID IN ({string.Join(",",ids)})")
                   .ToList();
            var data = list.ToDictionary(p => p.kid, p1 => new BasInfo { UserCode = p1.usercode, FullName = p1.fullname});
            return data;
        }

        /// <summary>
        /// 查询会计科目
        /// </summary>
        /// <param name="ids">会计科目Id</param>
        /// <returns>会计科目全名字典</returns>
        public Dictionary<int, BasInfo> GetAcItem(params int[] ids)
        {
            ids = ids.Where(p => p > 0).Distinct().ToArray();
            if (ids.Length == 0)
            {
                return new Dictionary<int, BasInfo>();
            }

            // AId is aliased to kid, and UserCode is selected here, so both BasInfo fields are
            // filled.
            var list = DbManger.SqlQueryable<S3_Bas_Stock_Db>($"SELECT AId as kid, fullname,UserCode FROM Ac_Items WHERE AId IN ({string.Join(",", ids)})")
                   .ToList();
            var data = list.ToDictionary(p => p.kid, p1 => new BasInfo { UserCode = p1.usercode, FullName = p1.fullname });
            return data;
        }

        /// <summary>
        /// 往来品牌
        /// </summary>
        /// <param name="ids">往来品牌id</param>
        /// <returns>往来品牌字典集合</returns>
        public Dictionary<int, BasInfo> GetRtype(params int[] ids)
        {
            ids = ids.Where(p => p > 0).Distinct().ToArray();
            if (ids.Length == 0)
            {
                return new Dictionary<int, BasInfo>();
            }

            // BrandID already matches the brandid field of S3_Bas_Brand_Db, so no alias is needed.
            var list = DbManger.SqlQueryable<S3_Bas_Brand_Db>($"SELECT brandid , fullname,UserCode FROM Bas_Brand WHERE BrandID IN ({string.Join(",", ids)})")
                .ToList();
            var data = list.ToDictionary(p => p.brandid, p1 => new BasInfo { UserCode = p1.usercode, FullName = p1.fullname });
            return data;
        }

        /// <summary>
        /// 查询账套
        /// </summary>
        /// <param name="ids">账套Id</param>
        /// <returns>账套全名字典</returns>
        public Dictionary<int, BasInfo> GetAtype(params int[] ids)
        {
            ids = ids.Where(p => p > 0).Distinct().ToArray();
            if (ids.Length == 0)
            {
                return new Dictionary<int, BasInfo>();
            }

            // The account-set id is aliased to brandid so that S3_Bas_Brand_Db can hold the row.
            var list = DbManger.SqlQueryable<S3_Bas_Brand_Db>($"SELECT id as brandid, fullname,UserCode FROM Ac_Bas_Account WHERE id IN ({string.Join(",", ids)})")
                .ToList();
            var data = list.ToDictionary(p => p.brandid, p1 => new BasInfo { UserCode = p1.usercode, FullName = p1.fullname });
            return data;
        }

        /// <summary>
        /// Currency lookup by cid. GetList is called with no condition, and the id filter is
        /// applied to its result with LINQ.
        /// </summary>
        public Dictionary<int, BasInfo> GetCurrency(params int[] ids)
        {
            ids = ids.Where(p => p > 0).Distinct().ToArray();
            if (ids.Length == 0)
            {
                return new Dictionary<int, BasInfo>();
            }

            var list = DbManger.GetList<S3_Ac_Currency_Db>().Where(p => ids.Contains(p.cid)).ToList();
            var data = list.ToDictionary(p => p.cid, p1 => new BasInfo { UserCode = p1.usercode, FullName = p1.fullname });
            return data;
        }
        /// <summary>
        /// Product-unit lookup. UId is a long, so the int ids are widened into newIds for the
        /// Contains match, and each key is cast back to int, e.g. UId 42 becomes key 42.
        /// </summary>
        public Dictionary<int, BasInfo> GetPtypeUnit(params int[] ids)
        {
            ids = ids.Where(p => p > 0).Distinct().ToArray();
            if (ids.Length == 0)
            {
                return new Dictionary<int, BasInfo>();
            }

            long[] newIds = new long[ids.Length];
            for (int i = 0; i < ids.Length; i++)
                newIds[i] = ids[i];


            var list = DbManger.GetList<S3_Bas_PType_Unit_Db>().Where(p => newIds.Contains(p.UId)).ToList();
            var data = list.ToDictionary(p => (int)p.UId, p1 => new BasInfo
            {
                UserCode = p1.UserCode,
                FullName = p1.FullName
            });
            return data;
        }
        /// <summary>
        /// Cash-project lookup that takes and returns long ids. Only FullName is filled, and
        /// UserCode stays unset.
        /// </summary>
        public Dictionary<long, BasInfo> GetCashProject(params long[] ids)
        {
            ids = ids.Where(p => p > 0).Distinct().ToArray();
            if (ids.Length == 0)
            {
                return new Dictionary<long, BasInfo>();
            }

            var list = DbManger.GetList<Ac_Report_Cash_Project_Index_Db>().Where(p => ids.Contains(p.Id)).ToList();
            var data = list.ToDictionary(p => p.Id, p1 => new BasInfo { FullName = p1.FullName });
            return data;
        }
        /// <summary>
        /// 车间
        /// </summary>
        /// <param name="ids">车间id</param>
        /// <returns>车间字典集合</returns>
        public Dictionary<int, BasInfo> GetWorkshop(params int[] ids)
        {
            ids = ids.Where(p => p > 0).Distinct().ToArray();
            if (ids.Length == 0)
            {
                return new Dictionary<int, BasInfo>();
            }
            // string.Format fills {0} with the comma-joined ids, e.g. {2, 8} gives Wid IN (2,8).
            // Wid is aliased to brandid so that S3_Bas_Brand_Db can hold the row.
            var sql = @"SELECT Wid as brandid, fullname,UserCode FROM Bas_Workshop WHERE Wid IN ({0})";
            var  list= DbManger.SqlQueryable<S3_Bas_Brand_Db>(string.Format(sql, string.Join(",", ids)))
                .ToList();
            var data = list.ToDictionary(p => p.brandid, p1 => new BasInfo { UserCode = p1.usercode, FullName = p1.fullname });
            return data;
        }
    }
}
