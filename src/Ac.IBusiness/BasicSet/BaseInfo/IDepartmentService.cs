/*
 * Contract that returns the department of the currently logged-in user.
 */
using Ac.Model.BaseInfo;
using Models;
using System.Linq.Expressions;

namespace Ac.IBusiness.BasicSet.BaseInfo
{
    public interface IDepartmentService
    {
        Ac_Bas_Department GetLoginUserDepartment();
    }
}
