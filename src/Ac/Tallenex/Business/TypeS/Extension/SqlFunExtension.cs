/*
 * Builds SQL WHERE fragments of the form "column IN (subquery)". They limit rows either to the
 * base-info IDs or type IDs that a user may manage, or to brands under given type-ID prefixes.
 * Single quotes in the caller's ID string are doubled so the value stays inside its SQL literal.
 */
using System;

namespace Ac.Business.TypeS.Extension
{
    public static class SqlFunExtension
    {
        /// <summary>
        /// 查询当前动作（二级菜单）可以看到的客户（财政代码）
        /// </summary>
        /// <param name="isFilteringId">筛选 true: ID false:TypeId</param>
        public static string PermissionFiltering(this string baseInfoTypeId, string columnName, Model.S3.Enum.BaseInfoType type, bool isFilteringId = true,int userId=0)
        {
            // A zero or negative userId falls back to the logged-in user. For example, userId 0
            // passes System.LoginUserInfo.UserID, while userId 7 passes '7'. A null or empty ID
            // string passes ''.
            return string.Format(@" {0}  IN (SELECT {1} FROM  dbo.F_BaseGetAllManagerBaseTypeId('{2}',{3},'{4}')) ",
                columnName,
                isFilteringId ? "ID" : "TypeId",
                (string.IsNullOrEmpty(baseInfoTypeId) ? String.Empty : baseInfoTypeId.Replace("'", "''")),
                (int)type, userId <= 0
                                ? System.LoginUserInfo.UserID.ToString()
                                : userId.ToString());
        }

        /// <summary>
        /// 查询当前动作（二级菜单）可以看到的客户（财政代码）
        /// </summary>
        /// <param name="isFilteringId">筛选 true: ID false:TypeId</param>
        public static string PermissionFiltering(this string baseInfoTypeId, string columnName, bool queryAsZero, Model.S3.Enum.BaseInfoType type, bool isFilteringId = true,int userId=0)
        {
            // With queryAsZero set, the subquery also unions the value 0, so rows whose column
            // holds 0 pass the filter too.
            return string.Format(@" {0}  IN (SELECT {1} FROM  dbo.F_BaseGetAllManagerBaseTypeId('{2}',{3},'{4}') {5}) ",
                columnName,
                isFilteringId ? "ID" : "TypeId",
                (string.IsNullOrEmpty(baseInfoTypeId) ? String.Empty : baseInfoTypeId.Replace("'", "''")),
                (int)type,
                userId <= 0
                    ? System.LoginUserInfo.UserID.ToString()
                    : userId.ToString(),
                queryAsZero ? " union select 0 " : String.Empty);
        }

        /// <summary>
        /// 权限控制
        /// </summary>
        public static string PermissionFilteringBrand(this string baseInfoTypeId, string columnName, bool isFilteringId = true)
        {
            string perstr = string.Empty;
            // With no IDs, every brand with sonnum = 0 qualifies. Otherwise the comma list is
            // split, and a brand matches when its TypeId starts with any listed part. For example,
            // '01,02' matches '0103' but not '0301'.
            if (baseInfoTypeId.IsNullOrEmpty())
            {
                perstr = string.Format(@" SELECT {0} FROM dbo.Bas_Brand WHERE sonnum = 0	", isFilteringId ? "BrandID" : "TypeID");
            }

            else
            {
                perstr = string.Format(@" SELECT pfba.{0} FROM dbo.Bas_Brand pfba JOIN dbo.f_split('{1}',',') pfbb ON pfba.TypeId LIKE pfbb.a+'%' AND sonnum = 0		", isFilteringId ? "BrandID" : "TypeID",
                                         baseInfoTypeId.Replace("'", "''"));
            }
                return string.Format(@" {0}  IN ( {1})  ", columnName,perstr);
        }
    }
}
