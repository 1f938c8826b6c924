/*
 * Lists the operators whose permissions the current user may set, in a paged grid, and puts the
 * query permission flag into Context for the page.
 */
using Ac.Core;
using Ac.Core.Cache;
using Ac.IBusiness;
using Ac.IBusiness.User;
using Ac.Model;
using Galbenia.Web.Script;
using System;
using System.Data;

namespace Ac.Web.Ui.Pages.BasicSet
{
    public class PermissionSettingMain : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["GridDataSourse"] = new PermissionSettingMainDataSource();
            Context["Limit_PermissionSet_Query"] = UserPermission.Limit_PermissionSet_Query;
        }

    }
    /// <summary>
    ///  操作员授权数据源
    /// </summary>
    [Serializable]
    public class PermissionSettingMainDataSource : DbPagerDataSource
    {
        protected override DataTable DoQuery()
        {
            // Without query permission the grid gets an empty table.
            if (!UserPermission.Limit_PermissionSet_Query) { return new DataTable(); }
            var eid = LoginUserInfo.UserID;

            return DbManger.SqlQueryable<DataTable>
                (string.Format(@"SELECT e.EID,e.UserCode,e.FullName,d.FullName dFullName,ea.Job JobName FROM Bas_Employee e
                    {0}
                    inner join Bas_Employee_Assist ea on e.EID=ea.EID
                    inner join Sys_Loginuser l on l.EID=e.EID AND l.isErp = 1
                    left join Bas_Department d on e.DID=d.DID
                    WHERE e.SID = 2 {1 }", eid != 2 ? string.Format(" JOIN dbo.F_GetManDetailEType({0}) p ON e.EID = p.EID ", eid) : string.Empty, eid != 2 ? string.Format(" AND e.EID != {0} ", eid) : string.Empty
                )).ToDataTable();
        }
    }
}
