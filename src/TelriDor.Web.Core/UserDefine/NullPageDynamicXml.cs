using System.Xml.Linq;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Pages;
using Galbenia.Dependency;

namespace TelriDor.Web.Core.UserDefine
{
    /// <summary>
    /// 空的页面动态xml生成的类
    /// </summary>
    public class NullPageDynamicXml : IPageDynamicXml
    {
        /// <summary>
        /// 生成xml文档
        /// </summary>
        /// <param name="rootDoc"></param>
        public void Injection(IPageController pageController,XDocument rootDoc)
        {
           
        }

    }
}
