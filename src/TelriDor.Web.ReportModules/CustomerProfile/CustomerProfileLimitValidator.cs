/*
 * Permits the customer-profile search only when the static LimitSetting flag is set, whatever data
 * is passed in.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;

namespace TelriDor.Web.ReportModules.CustomerProfile
{
    public class CustomerProfileLimitValidator : ILimitValidator, ITransientDependency
    {
        public bool Invoke(ILimitData data) =>
            LimitSetting.LIMIT_CLIENTPORTRAIT_SEARCH;
    }
}
