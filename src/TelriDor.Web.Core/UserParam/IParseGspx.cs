/*
 * Converts parse input into XElement lists grouped under integer keys.
 */
using Galbenia.Web.Script;
using System.Collections.Generic;
using System.Xml.Linq;

namespace TelriDor.Web.Core.UserParam {
    public interface IParseGspx {
        IDictionary<int, IList<XElement>> Conversion(ParseGspx_InParams rootDoc);
    }
}
