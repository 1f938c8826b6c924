/*
 * Lets handlers be attached to a page class at run time and called as web methods.
 * RegisterDynamicWebMethod stores a delegate and its parameter type in a static table, keyed by
 * page Type and then by method name, and the table is shared by every request. The Invoke web
 * method looks the delegate up by the page's runtime type and the requested name, then runs it. A
 * method has to be registered before any request names it, or the lookup throws.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.Core.Operator.Common;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Core.Operator
{
    /// <summary>
    /// 动态webmethod
    /// </summary>
    public class DynamicWebMethodOperatorPage : PageController
    {
        #region 构造

        const string Error = "未找到对应的动态方法，请联系接口提供者提供对应动态方法";


        #endregion

        #region 静态字段


        /// <summary>
        /// The outer key is the exact page Type and the inner key is the method name. Because the
        /// table is static, its entries outlive any single page instance.
        /// </summary>
        static Dictionary<Type, Dictionary<string, DelegateItem>> webMethodDictionary = new Dictionary<Type, Dictionary<string, DelegateItem>>();

        public static void RegisterDynamicWebMethod(Type type, WebMethodParam t)
        {
            Dictionary<string, DelegateItem> dic;
            var dt = new DelegateItem() { Delegate = t.Delegate, ParamType = t.ParamType };
            if (webMethodDictionary.TryGetValue(type, out dic))
            {
                // Registering the same name twice for one type replaces the earlier delegate
                // instead of throwing.
                if (dic.ContainsKey(t.MethodName))
                {
                    dic[t.MethodName] = dt;
                }
                else
                {
                    dic.Add(t.MethodName, dt);
                }
            }
            else
            {
                // The first registration for a type creates that type's inner dictionary.
                dic = new Dictionary<string, DelegateItem>();
                dic.Add(t.MethodName, dt);
                webMethodDictionary.Add(type, dic);
            }
        }
        #endregion

        /// <summary>
        /// 动态耦合调用
        /// </summary>
        /// <param name="dynamic"></param>
        /// <returns></returns>
        [WebMethod]
        public object Invoke(DynamicParam @dynamic)
        {
            var delegateMethod = this[@dynamic.Name];
            // A null ParamType calls the delegate with no arguments; any other value passes
            // InnerParam as its single argument, so the delegate's signature must match that
            // choice.
            if (delegateMethod.ParamType == null)
            {
                return delegateMethod.Delegate.DynamicInvoke();
            }
            else
            {
                return delegateMethod.Delegate.DynamicInvoke(@dynamic.InnerParam);
            }
        }

        internal DelegateItem this[string methodName]
        {
            get
            {
                Dictionary<string, DelegateItem> dic;
                DelegateItem item;

                // The lookup is keyed on this.GetType(), so a delegate registered for a base page
                // type is not found from a derived page unless it is also registered for that
                // derived type.
                if (webMethodDictionary.TryGetValue(this.GetType(), out dic) && dic.TryGetValue(methodName, out item))
                {
                    return item;
                }
                else
                {
                    throw new Exception(Error);
                }
            }
        }

        public DynamicWebMethodOperatorPage() : base()
        {
        }
    }

    /// <summary>
    /// Holds the delegate that Invoke runs; ParamType is only ever checked for null.
    /// </summary>
    class DelegateItem
    {
        public Delegate Delegate { get; set; }

        public Type ParamType { get; set; }
    }
}
