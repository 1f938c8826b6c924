/*
 * Turns a request's "Service.Method" string into an ApiMethodDescriptor on the ApiParameter. The
 * service comes from IApiManager, and the method is found by reflection over the service type's
 * public instance methods. Reflection results are cached per name key in _methods, while each call
 * gets a new descriptor stamped with the service type and code. Any failure writes an Error
 * ValidationResult to the parameter and returns null.
 */
using TelriDor.VelraLia.Descriptor;
using System;
using System.Linq;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Management;
using System.Reflection;
using System.Collections.Concurrent;
using TelriDor.VelraLia.Validation;

namespace TelriDor.VelraLia.Parser
{
    /// <summary>
    /// ApiParser
    /// </summary>
    public class ApiParser : IApiParser
    {
        /// <summary>
        /// serviceResolver
        /// </summary>
        IApiManager _serviceResolver;
        public ApiParser(IApiManager serviceResolver)
        {
            this._serviceResolver = serviceResolver;
        }

        ConcurrentDictionary<string, ApiMethod> _methods = new ConcurrentDictionary<string, ApiMethod>();// API可执行方法配置

        /// <summary>
        /// 解析参数
        /// </summary>
        /// <param name="apiParameter"></param>
        /// <returns></returns>
        public ApiMethodDescriptor Parse(ApiParameter apiParameter)
        {
            // Splits at the last dot, so "Order.Query.List" gives service "Order.Query" and method
            // "List".
            var indexDot = apiParameter.s3PostParm.Method.LastIndexOf('.');
            if (indexDot == -1)
            {
                apiParameter.ValidationResult = new ValidationResult(ApiCode.Error, "解析：请求的Method格式不正确！");
                return null;
            }
            var serviceName = apiParameter.s3PostParm.Method.Substring(0, indexDot);
            var methodName = apiParameter.s3PostParm.Method.Substring(indexDot + 1);
            // Catches a dot at either end: "Order." leaves the method empty and ".List" leaves the
            // service empty.
            if (string.IsNullOrEmpty(serviceName) || string.IsNullOrEmpty(methodName))
            {
                apiParameter.ValidationResult = new ValidationResult(ApiCode.Error, "解析：请求的Method格式不正确！");
                return null;
            }

            apiParameter.MethodDescriptor = Parse(serviceName, methodName);
            if (apiParameter.MethodDescriptor == null)
            {
                apiParameter.ValidationResult = new ValidationResult(ApiCode.Error, "解析：请求的Method不存在！");
                return null;
            }
            // Runs only once a descriptor exists, because it writes into MethodDescriptor.
            ParseMethodParameters(apiParameter);
            return apiParameter.MethodDescriptor;
        }

        /// <summary>
        /// 到Api配置注册文件，获取相应的方法信息
        /// </summary>
        /// <param name="serviceName"></param>
        /// <param name="methodName"></param>
        /// <returns></returns>
        private ApiMethodDescriptor Parse(string serviceName, string methodName)
        {
            var service = _serviceResolver.GetServiceDescriptor(serviceName);
            if (service == null || service.ServiceType == null || service.ServiceCode == ServiceCode.Null)
            {
                return null;
            }
            ApiMethod result;
            // The key keeps the request's casing, so "Svc.Get" and "Svc.get" become separate cache
            // entries even though both match the same method.
            var methodKey = serviceName + "." + methodName;
            _methods.TryGetValue(methodKey, out result);
            if (result == null)
            {
                var methods = service.ServiceType.GetMethods(BindingFlags.Public | BindingFlags.Instance);
                if (methods == null)
                    return null;
                // The name match ignores case. With overloads, whichever method GetMethods lists
                // first is taken.
                var method = methods.FirstOrDefault(item => item.Name.ToLower() == methodName.ToLower());
                if (method == null)
                    return null;
                var attributes = method.GetCustomAttributes(false).Cast<System.Attribute>().ToList();
                var parameters = method.GetParameters();
                // If another call already cached this key, TryAdd is ignored and the freshly
                // reflected data is used only for this request.
                _methods.TryAdd(methodKey, new ApiMethod() { Method = method, Attributes = attributes, Parameters = parameters });

                // The cached ApiMethod holds only reflection data. Service type and code are added
                // to a new descriptor here and on the cache-hit path, so per-request
                // ParameterValues set later are not stored in the cache.
                return new ApiMethodDescriptor()
                { Method = method, Attributes = attributes, Parameters = parameters, ServiceType = service.ServiceType, ServiceCode = service.ServiceCode };
            }
            else
            {
                var medothdescriptor = new ApiMethodDescriptor(result) { ServiceType = service.ServiceType, ServiceCode = service.ServiceCode };
                return medothdescriptor;
            }
        }
        /// <summary>
        /// 构造调用API方法的参数值
        /// </summary>
        /// <param name="apiParameter"></param>
        private void ParseMethodParameters(ApiParameter apiParameter)
        {
            // The request's ReqData is handed through unchanged. No per-parameter binding happens
            // here.
            apiParameter.MethodDescriptor.ParameterValues = apiParameter.s3PostParm.ReqData;
        }

        /// <summary>
        /// 获取API方法所需的参数值
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="paramterValues"></param>
        /// <returns></returns>
        private bool GetParameterValue(System.Reflection.ParameterInfo parameter, System.Collections.Generic.Dictionary<string, object> paramterValues,
            System.Collections.Generic.Dictionary<string, string> publicValues, out object value)
        {
            // Resolution order is request values, then public values, then the parameter's
            // declared default, and false when none apply. For example, parameter "page" missing
            // from both maps but declared "int page = 1" yields 1 and true.
            if (paramterValues != null && paramterValues.ContainsKey(parameter.Name))
            {
                value = paramterValues[parameter.Name];
                return true;
            }

            if (publicValues != null && publicValues.ContainsKey(parameter.Name))
            {
                value = publicValues[parameter.Name];
                return true;
            }
            if (parameter.HasDefaultValue)
            {
                value = parameter.DefaultValue;
                return true;
            }
            value = null;
            return false;
        }

    }
}
