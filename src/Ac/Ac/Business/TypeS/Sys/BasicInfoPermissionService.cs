/*
 * Builds, without running it, a query over F_BaseGetAllManagerBaseTypeId for the logged-in user,
 * so callers can add further conditions before executing it.
 */
using System;
using Ac.Model.S3;
using Ac.Model.S3.Enum;
using SqlSugar;

namespace Ac.Business.TypeS.Sys
{
    public static class BasicInfoPermissionService
    {
        /// <summary>
        /// 所有基础资料类型 权限
        /// </summary>
        /// <returns></returns>
        public static ISugarQueryable<S3BasicInfoPermissionDb> PermissionsQuery(S3BasicInfoPermissionDto par)
        {
            var sql = @"SELECT ID FROM dbo.F_BaseGetAllManagerBaseTypeId(@typeIds,@baseInfoType,@userId)";
            // A null TypeIds is sent as an empty string, and the user id is sent as text.
            return System.DbManger.SqlQueryable<S3BasicInfoPermissionDb>(sql)
                .AddParameters(new { typeIds = par.TypeIds ?? String.Empty, baseInfoType = (int)par.baseInfoType, userId = System.LoginUserInfo.UserID.ToString() });
        }
    }
}
