/*
 * Decides whether the current operator may perform one action on the employee maintenance page. It
 * casts the action code in the limit data and returns the matching LimitSetting flag, so Delete
 * returns LIMIT_EMPLOYEE_BASE_DELETE. It is registered as a transient dependency, so each
 * resolution creates a new instance and no state is shared.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Base.Employee
{
    /// <summary>
    /// 员工表维护权限验证
    /// </summary>
    public class EmployeeLimitValidator : ILimitValidator, ITransientDependency
    {
        public bool Invoke(ILimitData data)
        {
            // A value outside the nine listed actions falls through to the default case and is
            // always allowed.
            EmployeePagePowerItem emplimit = (EmployeePagePowerItem)data.LimitEnum;
            switch (emplimit)
            {
                case EmployeePagePowerItem.SeePage:
                    return LimitSetting.LIMIT_EMPLOYEE_BASE_VIEW;
                case EmployeePagePowerItem.Add:
                    return LimitSetting.LIMIT_EMPLOYEE_BASE_ADD;
                case EmployeePagePowerItem.Modify:
                    return LimitSetting.LIMIT_EMPLOYEE_BASE_MODIFY;
                case EmployeePagePowerItem.Classify:
                    return LimitSetting.LIMIT_EMPLOYEE_BASE_CLASSIFY;
                case EmployeePagePowerItem.Stop:
                    return LimitSetting.LIMIT_EMPLOYEE_BASE_STOP;
                case EmployeePagePowerItem.Delete:
                    return LimitSetting.LIMIT_EMPLOYEE_BASE_DELETE;
                case EmployeePagePowerItem.Print:
                    return LimitSetting.LIMIT_EMPLOYEE_BASE_PRINT;
                case EmployeePagePowerItem.Import:
                    return LimitSetting.LIMIT_EMPLOYEE_BASE_IMPORT;
                case EmployeePagePowerItem.Export:
                    return LimitSetting.LIMIT_EMPLOYEE_BASE_EXPORT;
                default:
                    return true;
            }
        }
    }
}
