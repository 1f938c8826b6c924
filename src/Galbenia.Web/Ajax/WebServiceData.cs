/*
 * Finds and caches, per page path, the class behind an Ajax address and the methods it exposes.
 * GetWebServiceData cuts the address at .ajax and resolves the class once through PageInfo and the
 * assembly lookup. The constructor then records every public method marked WebMethod, and
 * GetMethodData looks a name up in that table.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Galbenia.Web.Configuration;
using Galbenia.Web.Script;
using Galbenia.Web.Utils;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 一个页面（或服务）类的 Ajax 方法表。地址 路径名/目录/页面.gspx.ajax/方法名 中，
    /// 路径名经 PathMap 得到程序集，类名为 程序集名.目录.页面。
    /// </summary>
    public class WebServiceData
    {
        /// <summary>
        /// Shared by all requests and never cleared; keys ignore case, so differently cased paths
        /// share one entry, and a lookup that throws caches nothing.
        /// </summary>
        private static readonly ConcurrentDictionary<string, WebServiceData> cache = new ConcurrentDictionary<string, WebServiceData>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Names ignore case, so overloads or names differing only in case share one slot, and the
        /// method found later wins.
        /// </summary>
        private readonly Dictionary<string, WebServiceMethodData> methods = new Dictionary<string, WebServiceMethodData>(StringComparer.OrdinalIgnoreCase);

        public WebServiceData(Type type)
        {
            TypeData = new WebServiceTypeData(type);
            NeedLogin = type.IsDefined(typeof(NeedLoginAttribute), true);
            Serializer = JavaScriptSerializer.CreateInstance();
            // Public instance and static methods are scanned, including inherited instance
            // methods, and the attribute is looked up with inheritance.
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
            {
                var attribute = method.GetCustomAttribute<WebMethodAttribute>(true);
                if (attribute != null)
                {
                    methods[method.Name] = new WebServiceMethodData(this, method, attribute);
                }
            }
        }

        public WebServiceTypeData TypeData { get; private set; }

        /// <summary>
        /// 类标记了 NeedLogin
        /// </summary>
        public bool NeedLogin { get; private set; }

        public JavaScriptSerializer Serializer { get; private set; }

        public ICollection<WebServiceMethodData> MethodDatas => methods.Values;

        /// <summary>
        /// 由请求地址（不带开头的 /）取方法表
        /// </summary>
        public static WebServiceData GetWebServiceData(string path)
        {
            // Report/Ledger.gspx.ajax/Save becomes Report/Ledger.gspx, and a path without .ajax is
            // used whole.
            int index = path.IndexOf(".ajax", StringComparison.OrdinalIgnoreCase);
            string pagePath = index >= 0 ? path.Substring(0, index) : path;
            return cache.GetOrAdd(pagePath, p => new WebServiceData(GetServiceType(p)));
        }

        private static Type GetServiceType(string pagePath)
        {
            if (pagePath.EndsWith(".gspx", StringComparison.OrdinalIgnoreCase))
            {
                pagePath = pagePath.Substring(0, pagePath.Length - 5);
            }
            string[] parts = pagePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            var page = new PageInfo(pagePath);
            string typeName = page.ControllerName;
            // The assembly comes from PageInfo.AssemblyName and the type name is matched ignoring
            // case; a missing assembly or type throws.
            Type type = ResourceUtils.GetAssembly(page.AssemblyName)?.GetType(typeName, false, true);
            if (type == null)
            {
                throw new InvalidOperationException(string.Format("找不到类 {0}", typeName));
            }
            return type;
        }

        public WebServiceMethodData GetMethodData(string methodName)
        {
            // An unknown name throws rather than returning null, so callers always get a method or
            // an exception.
            if (!methods.TryGetValue(methodName, out WebServiceMethodData methodData))
            {
                throw new ArgumentException(string.Format("Unknown web method {0}.", methodName));
            }
            return methodData;
        }
    }
}
