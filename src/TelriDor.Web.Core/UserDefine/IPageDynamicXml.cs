/*
 * Injects page content into an XDocument for a given page controller; it returns nothing, so its
 * output must go into rootDoc or some other side effect.
 */
using TelriDor.Web.Core.Pages;
using System.Xml.Linq;

namespace TelriDor.Web.Core.UserDefine
{
    /// <summary>
    /// Page dynamic xml
    /// </summary>
    public interface IPageDynamicXml
    {
        void Injection(IPageController pageController, XDocument rootDoc);
    }
}
