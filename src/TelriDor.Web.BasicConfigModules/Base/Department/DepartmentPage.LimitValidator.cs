/*
 * Answers permission checks for the department page. Invoke casts the request's LimitEnum to
 * DepartmentPagePowerItem and returns the matching LimitSetting flag for viewing, adding,
 * modifying, classifying, stopping, deleting, printing, importing or exporting.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Base.Department
{
    public class DepartmentLimitValidator : ILimitValidator, ITransientDependency
    {
        public DepartmentLimitValidator()
        {
        }

        public bool Invoke(ILimitData data)
        {
            // The cast does not check the value, so an integer with no named member falls through
            // the switch.
            switch ((DepartmentPagePowerItem)data.LimitEnum)
            {
                case DepartmentPagePowerItem.SeePage: return LimitSetting.LIMIT_DEPARTMENT_BASE_VIEW;
                case DepartmentPagePowerItem.Add: return LimitSetting.LIMIT_DEPARTMENT_BASE_ADD;
                case DepartmentPagePowerItem.Modify: return LimitSetting.LIMIT_DEPARTMENT_BASE_MODIFY;
                case DepartmentPagePowerItem.Classify: return LimitSetting.LIMIT_DEPARTMENT_BASE_CLASSIFY;
                case DepartmentPagePowerItem.Stop: return LimitSetting.LIMIT_DEPARTMENT_BASE_STOP;
                case DepartmentPagePowerItem.Delete: return LimitSetting.LIMIT_DEPARTMENT_BASE_DELETE;
                case DepartmentPagePowerItem.Print: return LimitSetting.LIMIT_DEPARTMENT_BASE_PRINT;
                case DepartmentPagePowerItem.Import: return LimitSetting.LIMIT_DEPARTMENT_BASE_IMPORT;
                case DepartmentPagePowerItem.Export: return LimitSetting.LIMIT_DEPARTMENT_BASE_EXPORT;
            }

            // Any value not listed above, including one outside the enum, is allowed rather than
            // denied.
            return true;
        }
    }
}
