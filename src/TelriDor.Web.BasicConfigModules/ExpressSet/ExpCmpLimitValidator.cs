/*
 * Decides whether the courier-company permission carried in an ILimitData is granted, by turning
 * its limit value into the matching LimitSetting flag. The class is exposed through
 * ILimitValidator and marked as a transient dependency, so callers reach it through that
 * interface.
 */
using Galbenia;
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.DataValidate;
using TelriDor.Web.Models;
using JalviTec.ORM;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.ExpressSet
{
    /// <summary>
    /// 快递公司应用层限制验证
    /// </summary>
    public class ExpCmpLimitValidator : Galbenia.Dependency.ITransientDependency, ILimitValidator
    {
        /// <summary>
        /// Only data.LimitEnum is read. The answer depends on which case matches and on that
        /// setting's current value.
        /// </summary>
        public bool Invoke(ILimitData data)
        {
            // The generic limit value is cast to the courier-company limit enum, and each case
            // maps to one setting flag.
            var limitEnum = (BasicConfigModules.ExpressSet.ExpCmpLimit)data.LimitEnum;
            switch (limitEnum)
            {
                // Each action reads its own flag, so viewing can be refused while adding or
                // exporting is still allowed, or the reverse.
                case ExpCmpLimit.SeePage:
                    return LimitSetting.LIMIT_EXPRESSCMP_BASE_VIEW;
                case ExpCmpLimit.Add:
                    return LimitSetting.LIMIT_EXPRESSCMP_BASE_ADD;
                case ExpCmpLimit.Delete:
                    return LimitSetting.LIMIT_EXPRESSCMP_BASE_DELETE;
                case ExpCmpLimit.Export:
                    return LimitSetting.LIMIT_EXPRESSCMP_BASE_EXPORT;
                case ExpCmpLimit.Modify:
                    return LimitSetting.LIMIT_EXPRESSCMP_BASE_MODIFY;
                case ExpCmpLimit.Print:
                    return LimitSetting.LIMIT_EXPRESSCMP_BASE_PRINT;
                case ExpCmpLimit.Stop:
                    return LimitSetting.LIMIT_EXPRESSCMP_BASE_STOP;
            }

            // Any value with no matching case is allowed.
            return true;

        }
    }
}
