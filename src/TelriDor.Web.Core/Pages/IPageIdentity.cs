/*
 * Returns a page's identity string and turns a list of PageConfigIDEntity records into a
 * string-to-string dictionary.
 */
using System.Collections.Generic;

namespace TelriDor.Web.Core.Pages
{
    public interface IPageIdentity
    {
        string IdentityID();

        IDictionary<string, string> GetPageConfigID(IList<PageConfigIDEntity> pageConfigID);
    }
}
