/*
 * Two hooks, one for page validation and one for method validation; each receives an ILimitData
 * and returns nothing.
 */
using TelriDor.Web.Core.Operator;

namespace TelriDor.Web.Core.Pages
{
    public interface ILimitValidatorInterceptor
    {
        void PageValidatorIntercepter(ILimitData limitData);

        void MethodValidatorIntercepter(ILimitData limitData);
    }
}
