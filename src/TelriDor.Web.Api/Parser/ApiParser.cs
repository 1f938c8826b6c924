/*
 * Turns a dotted method path into a method descriptor with its argument values. The text before
 * the last dot names a service, resolved through IApiManager. The text after it names a public
 * instance method on that service type, found by reflection and cached per key in _methods.
 * Argument values come from the JSON content, then from the token and app id, then from parameter
 * defaults. Every failure is reported by setting apiParameter.ValidationResult and returning null
 * or stopping early, not by throwing.
 */
using Galbenia.Logging;

using TelriDor.Web.Api.Descriptor;
using TelriDor.Web.Api.Management;
using TelriDor.Web.Api.Validation;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TelriDor.Web.Api.Dto;

namespace TelriDor.Web.Api.Parser
{
    public class ApiParser : IApiParser
    {
        private IApiManager _serviceResolver;
        /// <summary>
        /// Keyed by "service.method" as requested; a method that is not found is never cached, so
        /// it is looked up again on each call.
        /// </summary>
        private ConcurrentDictionary<string, ApiMethod> _methods = new ConcurrentDictionary<string, ApiMethod>();
        public ApiParser(IApiManager serviceResolver)
        {
            _serviceResolver = serviceResolver;
        }

        public ApiMethodDescriptor Parse(ApiParameter apiParameter)
        {
            // Example: "Order.Query" splits at index 5 into service "Order" and method "Query",
            // while "A.B.C" gives service "A.B" and method "C".
            int seperIndex = apiParameter.MethodPath.LastIndexOf('.');
            if (seperIndex == -1)
            {
                apiParameter.ValidationResult = new ValidationResult(TelriDor.Web.Api.Dto.ApiCode.ApiMethodIsEmpty, "解析：请求的Method格式不正确！");
                return null;
            }

            string serviceName = apiParameter.MethodPath.Substring(0, seperIndex);
            string methodName = apiParameter.MethodPath.Substring(seperIndex + 1);
            // Catches paths with a leading or trailing dot, such as ".Query" or "Order.".
            if (string.IsNullOrEmpty(serviceName) || string.IsNullOrEmpty(methodName))
            {
                apiParameter.ValidationResult = new ValidationResult(TelriDor.Web.Api.Dto.ApiCode.ApiMethodIsEmpty, "解析：请求的Method格式不正确！");
                return null;
            }

            apiParameter.MethodDescriptor = Parse(serviceName, methodName);

            if (apiParameter.MethodDescriptor == null)
            {
                apiParameter.ValidationResult = new ValidationResult(TelriDor.Web.Api.Dto.ApiCode.ApiMethodNotExists, "解析：请求的Method不存在！");
                return null;
            }
            // Arguments are filled only once the method is known. A parameter failure sets
            // ValidationResult, but the descriptor is still returned.
            ParseMethodParameters(apiParameter);
            return apiParameter.MethodDescriptor;

        }

        private ApiMethodDescriptor Parse(string serviceName, string methodName)
        {
            ServiceDescriptor serviceDescriptor = _serviceResolver.GetServiceDescriptor(serviceName);
            // A service is callable only when it has both a type and a non-Null code.
            if (serviceDescriptor == null || serviceDescriptor.ServiceType == null || serviceDescriptor.ServiceCode == ServiceCode.Null)
            {
                return null;
            }

            ApiMethod apiMethod;
            ApiMethodDescriptor descriptor;
            string key = serviceName + "." + methodName;
            _methods.TryGetValue(key, out apiMethod);
            if (apiMethod == null)
            {
                MethodInfo[] methods = serviceDescriptor.ServiceType.GetMethods(BindingFlags.Instance | BindingFlags.Public);
                if (methods == null)
                {
                    return null;
                }
                // GetMethods also lists inherited public methods, and only the first name match is
                // taken, so a later overload is never chosen.
                MethodInfo methodInfo = methods.FirstOrDefault(item => item.Name.ToLower() == methodName);
                if (methodInfo == null)
                {
                    return null;
                }
                List<Attribute> attributes = methodInfo.GetCustomAttributes(false).Cast<Attribute>().ToList();
                ParameterInfo[] parameters = methodInfo.GetParameters();
                // If two threads miss at once, TryAdd keeps whichever entry was stored first; both
                // build their descriptors from the same MethodInfo.
                _methods.TryAdd(key, new ApiMethod() { Method = methodInfo, Attributes = attributes, Parameters = parameters });
                descriptor = new ApiMethodDescriptor()
                {
                    Method = methodInfo,
                    Attributes = attributes,
                    Parameters = parameters
                };
            }
            else
            {
                // On a cache hit the descriptor is built from the stored method, attributes and
                // parameters without reflecting again.
                descriptor = new ApiMethodDescriptor(apiMethod);
            }
            // Service type and code are taken from the resolver on every call, not from the method
            // cache.
            descriptor.ServiceType = serviceDescriptor.ServiceType;
            descriptor.ServiceCode = serviceDescriptor.ServiceCode;
            return descriptor;
        }

        private void ParseMethodParameters(ApiParameter apiParameter)
        {
            ApiMethodDescriptor descriptor = apiParameter.MethodDescriptor;
            // Methods without parameters skip JSON parsing entirely, leaving ParameterValues
            // unset.
            if (descriptor.Parameters == null || descriptor.Parameters.Length == 0)
            {
                return;
            }
            try
            {
                // An empty content string deserializes to null, which becomes an empty dictionary
                // below. Content that is not a JSON object throws and is reported as a parse
                // failure.
                Dictionary<string, object> parameterValues = JsonConvert.DeserializeObject<Dictionary<string, object>>(apiParameter.Content ?? string.Empty);
                Dictionary<string, string> publicValues = new Dictionary<string, string>();
                descriptor.ParameterValues = new object[descriptor.Parameters.Length];
                // token and appid act as fallback values for parameters with exactly those names,
                // so a method can receive the caller's token without it appearing in the body.
                publicValues.Add("token", apiParameter.Token);
                publicValues.Add("appid", apiParameter.AppId);
                if (parameterValues == null)
                {
                    parameterValues = new Dictionary<string, object>();
                }
                for (int i = 0; i < descriptor.Parameters.Length; i++)
                {
                    //从请求参数中获取参数值
                    ParameterInfo parameter = descriptor.Parameters[i];
                    object parameterValue;
                    // Stops at the first parameter with no value from any source, leaving later
                    // slots null.
                    bool result = GetParameterValue(parameter, parameterValues, publicValues, out parameterValue);
                    if (!result)
                    {
                        apiParameter.ValidationResult = (new ValidationResult(TelriDor.Web.Api.Dto.ApiCode.ApiMethodParameterError, "接口参数缺失！"));
                        return;
                    }

                    //赋值给参数
                    if (parameterValue != null && parameter.ParameterType.IsPrimitive)
                    {
                        descriptor.ParameterValues[i] = Convert.ChangeType(parameterValue, parameter.ParameterType);
                    }
                    else if (parameterValue != null && parameter.ParameterType == typeof(string))
                    {
                        // String parameters use ToString, so a JSON number 5 becomes "5".
                        descriptor.ParameterValues[i] = parameterValue.ToString();
                    }
                    else
                    {
                        // Everything else, including nested objects and null values, is
                        // deserialized again from its text form. A nested object arrives as a
                        // JObject whose ToString is JSON, and a null value is turned into an empty
                        // string first.
                        descriptor.ParameterValues[i] = JsonConvert.DeserializeObject((parameterValue ?? string.Empty).ToString(), parameter.ParameterType);
                    }
                }
            }
            catch (Exception exp)
            {
                // Any conversion or JSON error is logged and reported as one generic parameter
                // error, keeping the slots already filled.
                Log.Error(exp);
                apiParameter.ValidationResult = (new ValidationResult(TelriDor.Web.Api.Dto.ApiCode.ApiMethodParameterError, "解析API:Method参数失败！"));
            }
        }

        private bool GetParameterValue(ParameterInfo parameter, Dictionary<string, object> paramterValues, Dictionary<string, string> publicValues, out object value)
        {
            // Lookup order is body value, then token or appid, then the declared default. Keys
            // must match parameter names exactly, including case, so a body field named token
            // overrides the request token.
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
            // Optional parameters fall back to their declared default; for example, int page = 1
            // receives 1 when the body has no page field.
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
