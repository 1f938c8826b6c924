using Ac.Model.System;
using Models;
using System.Linq.Expressions;

namespace Ac.IBusiness.User
{
    public interface IUserLimitService
    {
        /// <summary>
        /// 复制权限
        /// </summary>
        ObjResult<bool> Copy(int sourceEid, int[] targetEid, bool CopyType);
        /// <summary>
        /// 授权
        /// </summary>
        ObjResult<bool> Set(int eid, int[] limitId);
        /// <summary>
        ///获取权限
        /// </summary>
        int[] GetLimit(int eid);
        /// <summary>
        ///获取菜单权限
        /// </summary>
        string[] GetPageLimit();
        /// <summary>
        ///获取功能权限
        /// </summary>
        string[] GetMethodLimit();
    }
}
