using System.Collections.Generic;
using System.Collections.Specialized;
using Galbenia.Web.Ajax;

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

        /// <summary>
        /// These parameters and those of the query string, as a P; a name in both takes the
        /// parameter's value.
        /// </summary>
        public P ConvertToType<P>(NameValueCollection queryString)
        {
            var values = new HashObject(this);
            foreach (string key in queryString.AllKeys)
            {
                if (key != null && !values.ContainsKey(key))
                    values[key] = queryString[key];
            }
            return JavaScriptSerializer.CreateInstance().ConvertToType<P>(values);
        }
    }
}
