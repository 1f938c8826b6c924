using System.Collections.Generic;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// The parameters a page was opened with.
    /// </summary>
    public class PageParams : HashObject
    {
        public PageParams()
        {
        }

        public PageParams(IDictionary<string, object> values)
            : base(values)
        {
        }
    }
}
