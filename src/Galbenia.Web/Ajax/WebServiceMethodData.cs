/*
 * Binds one reflected web method's JSON arguments and invokes it. The constructor records the
 * owning service, the login flag from the attribute, whether NotQuoParams is applied, and one
 * WebServiceParameterData per parameter in declaration order. CallMethodFromRawParams matches each
 * parameter to a raw value by name, trying the exact case first, and converts it through the
 * owner's serializer. A missing optional parameter falls back to its default. The registered
 * interceptor then checks the call before the method runs and may see the result afterwards, and
 * the invocation is timed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 一个 Ajax 方法：把提交的 JSON 参数绑定到方法参数并调用
    /// </summary>
    public class WebServiceMethodData
    {
        public WebServiceMethodData(WebServiceData owner, MethodInfo methodInfo, WebMethodAttribute attribute)
        {
            Owner = owner;
            MethodInfo = methodInfo;
            NeedLogin = attribute.NeedLogin;
            // The true inherit flag also counts a NotQuoParamsAttribute declared on a base method
            // that this one overrides.
            NotQuoParams = methodInfo.IsDefined(typeof(NotQuoParamsAttribute), true);
            // The list keeps GetParameters order, and CallMethodFromRawParams relies on that:
            // args[i] must line up with the i-th declared parameter for Invoke.
            ParameterDatas = methodInfo.GetParameters().Select(p => new WebServiceParameterData(p)).ToList();
        }

        public WebServiceData Owner { get; private set; }

        public MethodInfo MethodInfo { get; private set; }

        public string MethodName => MethodInfo.Name;

        public bool IsStatic => MethodInfo.IsStatic;

        public bool NeedLogin { get; private set; }

        public bool NotQuoParams { get; private set; }

        public ICollection<WebServiceParameterData> ParameterDatas { get; private set; }

        /// <summary>
        /// 绑定参数并调用。elapsedMilliseconds 传入 -1 时不计时，否则返回方法本身的耗时（毫秒）。
        /// A parameter missing from rawParams takes its default value when it is optional, and
        /// otherwise fails the call.
        /// </summary>
        public object CallMethodFromRawParams(object target, IDictionary<string, object> rawParams, ref long elapsedMilliseconds)
        {
            // There is one slot per declared parameter, and i advances with the foreach so each
            // value lands in its parameter's position.
            object[] args = new object[ParameterDatas.Count];
            int i = 0;
            foreach (WebServiceParameterData parameterData in ParameterDatas)
            {
                ParameterInfo parameter = parameterData.ParameterInfo;
                object rawValue;
                // A null rawParams makes every parameter count as missing, so only optional ones
                // can be filled.
                if (rawParams != null && TryGetRawValue(rawParams, parameter.Name, out rawValue))
                {
                    try
                    {
                        // a ref parameter takes its value as its element type
                        args[i] = Owner.Serializer.ConvertToType(rawValue, parameter.ParameterType.IsByRef ? parameter.ParameterType.GetElementType() : parameter.ParameterType);
                    }
                    catch (Exception ex)
                    {
                        // The original conversion error is kept as the inner exception. For a ref
                        // parameter the type name in the message ends in '&', e.g. "Int32&".
                        throw new InvalidOperationException(string.Format("Cannot convert the value of parameter '{0}' of web method '{1}' to {2}.", parameter.Name, MethodName, parameter.ParameterType.Name), ex);
                    }
                }
                else if (parameter.IsOptional)
                {
                    // A missing optional parameter gets its declared default, e.g. "int pageSize =
                    // 20" yields 20.
                    args[i] = parameter.DefaultValue;
                }
                else
                {
                    // A required parameter that is absent stops the call before the interceptor or
                    // the method runs.
                    throw new InvalidOperationException(string.Format("Invalid web service call, missing value for parameter: '{0}'.", parameter.Name));
                }
                i++;
            }

            // The registered method interceptor (the permission check) runs before the call, and
            // sees the result after it when it takes results too.
            var ioc = Galbenia.Dependency.IocManager.Instance;
            // The interceptor is resolved on every call; with nothing registered, no check is made
            // and no result is reported.
            var intercept = ioc.IsRegistered<Galbenia.Web.Script.IMethodIntercept>() ? ioc.Resolve<Galbenia.Web.Script.IMethodIntercept>() : null;
            // This runs before the stopwatch starts, so its time is not counted; an exception it
            // throws propagates and the method is never invoked.
            intercept?.MethodIntercept(target, MethodInfo, args);

            // -1 means no timing and leaves the ref value untouched; any other input, including 0,
            // is overwritten with the measured time.
            Stopwatch watch = elapsedMilliseconds == -1 ? null : Stopwatch.StartNew();
            try
            {
                // For a static method the target is ignored. Exceptions from the method itself
                // arrive wrapped in TargetInvocationException, and the result interceptor is then
                // skipped.
                object result = MethodInfo.Invoke(target, args);
                (intercept as Galbenia.Web.Script.IMethodResultIntercept)?.MethodResultIntercept(target, MethodInfo, args, result);
                return result;
            }
            finally
            {
                // Because this is in finally, the time is reported even when the method or the
                // result interceptor throws; the measurement covers both.
                if (watch != null)
                {
                    elapsedMilliseconds = watch.ElapsedMilliseconds;
                }
            }
        }

        /// <summary>
        /// The exact key is looked up first, then the keys are scanned ignoring case, so "userId"
        /// finds "UserID". When several keys differ only by case, the first one enumerated wins.
        /// </summary>
        private static bool TryGetRawValue(IDictionary<string, object> rawParams, string name, out object value)
        {
            if (rawParams.TryGetValue(name, out value))
            {
                return true;
            }
            foreach (var pair in rawParams)
            {
                if (string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase))
                {
                    value = pair.Value;
                    return true;
                }
            }
            return false;
        }
    }
}
