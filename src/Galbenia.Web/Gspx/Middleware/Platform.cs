/*
 * Registers the UI, Content and Doc tag libraries under their namespace names in the static
 * constructor. It also offers a lookup that fails loudly and a path-to-assembly map kept in the
 * application settings. Init has an empty body and only ensures the static constructor has run.
 */
using System;
using System.Collections;
using Galbenia.Web.Configuration;
using Galbenia.Web.Script;
using Galbenia.Web.Script.Content;
using Galbenia.Web.Script.Doc;
using Galbenia.Web.Script.UI;
namespace Galbenia.Web.Gspx.Middleware {
    /// <summary>
    /// 提供一些对 Galbenia.Web 框架的管理功能。
    /// </summary>
    public static class Platform {
        static Platform() {
            TagLibrary.Register("Galbenia.UI", new UITagLibrary());
            TagLibrary.Register("Galbenia.Content", new ContentTagLibrary());
            TagLibrary.Register("Galbenia.Doc", new DocTagLibrary());
        }
        public static void Init() {
        }

        /// <summary>
        /// Throws InvalidOperationException instead of returning null when the namespace is not
        /// registered.
        /// </summary>
        public static TagLibrary GetTagLibrary(string namespaceURI) {
            var tagLibrary = TagLibrary.GetTagLibrary(namespaceURI);
            if (tagLibrary == null) {
                throw new InvalidOperationException("找不到标签库 " + namespaceURI);
            }
            return tagLibrary;
        }

        #region PathName Logic
        /// <summary>
        /// 使用 "程序集名称 + 资源路径" 表示的资源地址路径
        /// </summary>
        public static void RegisterPathMap(string pathName, string assemblyName) {
            // Both arguments must be non-empty. Registering the same pair again does nothing, but
            // mapping an existing path to a different assembly throws. For example,
            // "shop"→"Shop.Web" followed by "shop"→"Other" fails.
            if (string.IsNullOrEmpty(pathName))
                throw new ArgumentNullException("pathName");
            if (string.IsNullOrEmpty(assemblyName))
                throw new ArgumentNullException("assemblyName");
            Hashtable pathMap = GalbeniaWebSection.ApplicationSettings.PathMap;
            if (pathMap.ContainsKey(pathName)) {
                if (assemblyName == pathMap[pathName].ToString())
                    return;
                throw new InvalidOperationException(string.Format("{0} 已经注册为 {1},当前为 {2}", pathName, pathMap[pathName], assemblyName));
            }
            pathMap[pathName] = assemblyName;
        }

        /// <summary>
        /// 将路径取消注册
        /// </summary>
        public static void CancelPathMap(string pathName) {
            // Removing a path that was never registered does nothing.
            if (string.IsNullOrEmpty(pathName))
                throw new ArgumentNullException("pathName");
            Hashtable pathMap = GalbeniaWebSection.ApplicationSettings.PathMap;
            if (pathMap.ContainsKey(pathName)) {
                pathMap.Remove(pathName);
            }
        }
        #endregion
    }
}
