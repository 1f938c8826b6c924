/*
 * Returns the default system query plan as an IHashObject.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.Core.Scheme
{
    public interface IReportQueryScheme
    {
        IHashObject DefaultSysPlan();
    }
}
