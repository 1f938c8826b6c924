/*
 * Access validator that ignores the limit data passed in and allows access exactly when the
 * workshop base view permission is set.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;

namespace TelriDor.Web.Manufacture.Base.WType
{
    public class WtypeLimitValidator : ILimitValidator, ITransientDependency
    {
        public bool Invoke(ILimitData data)
        {
            return LimitSetting.LIMIT_WORKSHOP_BASE_VIEW;
        }
    }
}
