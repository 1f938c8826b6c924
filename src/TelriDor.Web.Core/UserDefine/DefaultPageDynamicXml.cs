/*
 * Appends user-defined configuration elements into a page's XML tree. Injection skips a null
 * document and hands off to userDefineElement. That method goes on only when the page
 * configuration has IsUserDefine set, some element carries a ConfigID attribute, and a controller
 * implementing IPageIdentity returns a non-empty set of config IDs. A UserDefineInitialize built
 * over the same document is initialized first and supplies ConfigItems to the controller. It then
 * groups generated elements by config key, and each group is added under the element whose
 * ConfigID matches that key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.UserParam;
using Galbenia.Dependency;

namespace TelriDor.Web.Core.UserDefine
{
    /// <summary>
    /// 默认的页面动态xml生成的类
    /// </summary>
    public class DefaultPageDynamicXml:IPageDynamicXml,ISingletonDependency
    {
        /// <summary>
        /// 配置id的key
        /// </summary>
        private const string findUserDefineKey = "ConfigID";

        /// <summary>
        /// 生成xml文档
        /// </summary>
        /// <param name="rootDoc"></param>
        public void Injection(IPageController pageController, XDocument rootDoc)
        {
            if (rootDoc == null)
            {
                return;
            }

            userDefineElement(pageController, rootDoc);
        }

        /// <summary>
        /// 处理自定义元素
        /// </summary>
        /// <param name="rootDoc"></param>
        private void userDefineElement(IPageController pageController ,XDocument rootDoc)
        {
            if (!pageController.Configuration.IsUserDefine)
            {
                return;
            }

            // Elements with a ConfigID attribute are the only anchors new elements can attach to;
            // with none, the method returns before any initializer work.
            List<XElement> xElementsList = rootDoc.Descendants().Where(node => node.Attribute(findUserDefineKey) != null).ToList();

            if (xElementsList == null || xElementsList.Count <= 0)
            {
                return;
            }

            UserDefineInitialize userDefindItializeBase = new UserDefineInitialize(rootDoc);

            userDefindItializeBase.Initialize();

            // A controller without IPageIdentity keeps the empty dictionary, so the check below
            // ends the method.
            IPageIdentity pageControllerIdentity = pageController as IPageIdentity;

            IDictionary<string, string> pageConfigIDList = new Dictionary<string, string>();

            if (pageControllerIdentity!= null)
            {
               pageConfigIDList=  pageControllerIdentity.GetPageConfigID(userDefindItializeBase.ConfigItems);
            }
            

            if (pageConfigIDList == null || pageConfigIDList.Count<=0)
            {
                return;
            }

            userDefindItializeBase.XElementListByUserDefine(xElementsList, pageConfigIDList);

            foreach (var configModelXElement in userDefindItializeBase.ConfigModelXElement)
            {
                //找到页面配置模型
                XElement pageXElement = xElementsList.Where(item => item.Attribute(findUserDefineKey).Value == configModelXElement.Key.ToString())?.FirstOrDefault();

                // The anchor is the first element whose ConfigID text equals the key's string
                // form; the group's elements are appended as its last children, in list order.
                configModelXElement.Value.ForEach(item =>
                {
                    pageXElement.Add(item);
                });
            }
        }

    }
}
