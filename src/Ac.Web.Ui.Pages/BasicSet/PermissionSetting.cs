/*
 * Lets a user pick operators from a paged grid and copy one operator's permissions to others.
 * Initialize puts a data source built from the request parameters into Context. CopyPermissions
 * checks the source and targets and then passes the copy to IUserLimitService.
 */
using Ac.Core;
using Ac.Core.Cache;
using Ac.IBusiness;
using Ac.IBusiness.User;
using Ac.Model;
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;

namespace Ac.Web.Ui.Pages.BasicSet
{
    public class PermissionSettingSelectUser : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // The parameters are handed over so that DoQuery can read EID.
            Context["GridDataSourse"] = new PermissionSettingSelectUserDataSource(this.pageParams);
            Context["FullName"] = pageParams.GetValue("FullName", string.Empty);
            Context["Limit_PermissionSet_Query"] = UserPermission.Limit_PermissionSet_Query;
        }

        [Galbenia.Web.Ajax.WebMethod]
        public ObjResult<bool> CopyPermissions(int sourceEid, int[] targetEid, bool CopyType)
        {
            // Refuses a non-positive source id or an empty target list before calling the service.
            if (sourceEid <= 0) { return new ObjResult<bool>("来源操作员为空!"); }
            if (targetEid.Length == 0) { return new ObjResult<bool>("目标操作员为空!"); }
            return IocManager.Resolve<IUserLimitService>().Copy(sourceEid, targetEid, CopyType);
        }
    }

    /// <summary>
    /// 选择源操作员
    /// </summary>
    [Serializable]
    public class PermissionSettingSelectUserDataSource : DbPagerDataSource
    {
        private IDictionary<string, object> pageParams;

        public PermissionSettingSelectUserDataSource(IDictionary<string, object> par)
        {
            this.pageParams = par;
        }

        protected override DataTable DoQuery()
        {
            var eid = LoginUserInfo.UserID;
            return DbManger.SqlQueryable<DataTable>("SELECT e.EID,e.UserCode,e.FullName,d.FullName dFullName,ea.Job JobName FROM Bas_Employee e" +
                (eid != 2 ? string.Format(" JOIN dbo.F_GetManDetailEType({0}) p ON e.EID = p.EID ", eid) : string.Empty) +
                @" inner join Bas_Employee_Assist ea on e.EID=ea.EID
                inner join Sys_Loginuser l on l.EID=e.EID
                inner join Bas_Department d on e.DID=d.DID
                WHERE e.SID = 2 AND e.EID NOT IN (" + Convert.ToInt32(pageParams.GetValue("EID", 0))+","+eid+",2)"
            ).ToDataTable();
        }
    }
}
