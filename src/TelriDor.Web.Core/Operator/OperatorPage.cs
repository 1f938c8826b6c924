/*
 * Base page for controllers whose permission set is a T, created on first use of Action. The
 * constructor inspects the raw URL of an ajax call. When the call targets this page type, it looks
 * up the named public method by reflection and throws if there is none, except for multi-file
 * upload requests. OperatorPage<T,P> adds a pageParams property that converts the query string
 * into P once and keeps the result.
 */
using System;
using System.Web.SessionState;
using Galbenia.Web.Script;
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Core.Operator
{
    public abstract class OperatorPage<T> : PageController where T : IPageLimit
    {
        private T limitAction;
        public OperatorPage()
        {
            // Reading Action here creates the T instance and asks it for its items before any
            // request checks run.
            var items = Action.GetLimitItem();
            if (this.HttpContext.Request == null || this.HttpContext.Request.RawUrl == null)
                return;
            // Only URLs containing ".ajax/" go further, for example "/Ns.Page.ajax/Save?x=1".
            int index = this.HttpContext.Request.RawUrl.IndexOf(".ajax/");
            if (index == -1)
                return;
            // The part before ".ajax/" must end with this page's full type name, so "/Ns.Page"
            // matches a page of type Ns.Page.
            if (!this.HttpContext.Request.RawUrl.Substring(0, index).EndsWith(this.GetType().FullName))
                return;
            // 6 is the length of ".ajax/"; the rest of the URL, up to any query string, is taken as
            // the method name, e.g. "/Ns.Page.ajax/Save" gives "Save".
            string methodName = this.HttpContext.Request.RawUrl.Substring(index + 6);
            int queryIndex = methodName.IndexOf('?');

            // Any query string is cut off, so "Save?x=1" looks up "Save". GetMethod by name alone
            // throws on overloaded methods.
            var method = this.GetType().GetMethod(queryIndex == -1 ? methodName : methodName.Substring(0, queryIndex));
            if (method == null)
            {
                // The unstripped name is checked here, so a URL such as "Upload?MultiFileUpload=1"
                // with no Upload method returns instead of throwing.
                if (methodName.Contains("?MultiFileUpload="))
                    return;
                throw new Exception("方法调用异常");
            }
            var attributes = method.GetCustomAttributes(typeof(IMethodAuthority), true);
            if (attributes.Length == 0)
            {

                return;
            }
        }
        /// <summary>
        /// 权限接口
        /// </summary>
        public T Action
        {
            get
            {
                // T is created once per page through its assembly by full name, which needs a
                // public parameterless constructor.
                if (limitAction == null)
                {
                    var type = typeof(T);
                    limitAction = (T)(type.Assembly.CreateInstance(type.FullName));
                }

                return limitAction;
            }
            internal set
            {
                limitAction = value;
            }
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        
        public Type GetPageActionType()
        {
            return typeof(T);
        }
    }

    /// <summary>
    /// OperatorPage,包含T权限接口，P建立请求参数
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="P"></typeparam>
    public abstract class OperatorPage<T,P>:OperatorPage<T>
        where T : IPageLimit
        where P : PageBaseParams
    {
        private P param;

        /// <summary>
        /// This hides the base pageParams. The first read converts the request query string into P,
        /// and later reads return the same object.
        /// </summary>
        public new P pageParams
        {
            get
            {
                if (param == null)
                {
                    param = base.pageParams.ConvertToType<P>(this.Request.QueryString);
                }
                return param;
            }
        }
    }
}
