/*
 * Pairs a web method name with the delegate that runs it and reports which BaseParam subtype, if
 * any, its argument must be converted to. The non-generic class covers an Action with no argument.
 * WebMethodParam<P> covers Action<P> and Func<P>. WebMethodParam<P,R> covers Func<P,R>. ParamType
 * is what DynamicParam reads to decide whether to convert and validate an argument.
 */
using System;
using TelriDor.Web.Core.GalbeniaImplementaction;


namespace TelriDor.Web.Core.Operator.Common
{
    public class WebMethodParam
    {
        /// <summary>
        /// Set by each public constructor except the Func&lt;P&gt; one, where it keeps its default
        /// of false.
        /// </summary>
        protected bool hasParam;

        protected WebMethodParam(string methodName)
        {
            this.MethodName = methodName;
        }

        public WebMethodParam(string methodName, Action func)
            : this(methodName)
        {
            this.hasParam = false;
            this.Delegate = func;
        }

        /// <summary>
        /// 调用方法名称
        /// </summary>
        public string MethodName { get; private set; }

        /// <summary>
        /// 参数类型
        /// </summary>
        public virtual Type ParamType
        {
            // The base case has no argument, so callers get null and skip conversion.
            get { return null; }
        }

        /// <summary>
        /// 方法
        /// </summary>
        public Delegate Delegate { get; protected set; }

    }

    /// <summary>
    /// WebMethod调用参数
    /// </summary>
    /// <typeparam name="P"></typeparam>
    public class WebMethodParam<P> : WebMethodParam where P : BaseParam
    {
        public WebMethodParam(string methodName, Action<P> action)
            : base(methodName)
        {
            this.hasParam = true;
            this.Delegate = action;
        }

        /// <summary>
        /// hasParam is not set here, so ParamType yields null for a Func&lt;P&gt;, which takes no
        /// argument.
        /// </summary>
        public WebMethodParam(string methodName, Func<P> func)
            : base(methodName)
        {
            this.Delegate = func;
        }

        public override Type ParamType
        {
            get
            {
                // This falls back to the base null for the Func<P> form and gives typeof(P) for
                // the Action<P> form.
                if (!this.hasParam)
                    return base.ParamType;
                return typeof(P);
            }
        }

    }

    public class WebMethodParam<P, R> : WebMethodParam where P : BaseParam
    {

        public WebMethodParam(string methodName, Func<P, R> func)
            : base(methodName)
        {
            this.hasParam = true;
            this.Delegate = func;
        }

        /// <summary>
        /// Func&lt;P,R&gt; always takes a P, so no flag is checked.
        /// </summary>
        public override Type ParamType
        {
            get
            {
                return typeof(P);
            }
        }
    }

 
}
