using System.IO;
using System.Xml;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// A controller that rewrites its page's template before it is parsed.
    /// </summary>
    public interface IDynamicGspxConfig
    {
        Stream Build(XmlTextReader reader);
    }
}
