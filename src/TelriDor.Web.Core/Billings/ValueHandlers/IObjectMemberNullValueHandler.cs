/*
 * Registered as a singleton and called with any number of objects through params.
 */
using Galbenia.Dependency;

namespace TelriDor.Web.Core.Billings.ValueHandlers
{
    public interface IObjectMemberNullValueHandler : ISingletonDependency
    {
        void HandleObject(params object[] obj);
    }
}
