/*
 * Validates a method call on a PageController by method name; since it returns void, it can signal
 * failure only by throwing.
 */
using TelriDor.Web.Core.GalbeniaImplementaction;

namespace TelriDor.Web.Core.Operator.Common
{
    public interface IValidateParam
    {
         void Validate(PageController controller, string methodName);

    }
}
