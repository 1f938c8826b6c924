/*
 * Transient configuration holding a settable product tag string.
 */
using Galbenia.Dependency;

namespace TelriDor.Web.Core.Dogs
{
    public interface IDogAppConfiguration:ITransientDependency
    {
        string ProductTag { get; set; }
    }
}
