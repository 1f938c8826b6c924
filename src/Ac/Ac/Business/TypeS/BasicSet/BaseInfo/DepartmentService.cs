/*
 * Returns the logged-in user's department by joining the employee whose eid is
 * LoginUserInfo.UserID to the department with the same did, then copying that department's id,
 * code and full name.
 */
using System.Linq;
using Ac.Core;
using Ac.IBusiness.BasicSet.BaseInfo;
using Ac.Model.BaseInfo;
using Models;

namespace Ac.Business.TypeS.BasicSet.BaseInfo
{
    public class DepartmentService : IDepartmentService
    {
        public Ac_Bas_Department GetLoginUserDepartment()
        {
            return DbManger.BizDb.Queryable<S3_Bas_Employee_Db, S3_Bas_Department_Db>((a, b) => a.eid == LoginUserInfo.UserID && a.did == b.did)
                .Select((a, b) => new Ac_Bas_Department() { Id = b.did, UserCode = b.usercode, FullName = b.fullname })
                .First();
        }


    }
}
