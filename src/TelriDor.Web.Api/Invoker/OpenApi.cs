/*
 * Serves as the base for open API invokers. IocBinding injects the container. Helpers turn JSON
 * bodies into typed inputs, turn exceptions from a call into an ExecuteFailed response, and map
 * SDK ApiResult values onto ApiResponse.
 */
extern alias AcSdk;
using System;
using Galbenia.Dependency;
using Newtonsoft.Json;
using AcSdk::Tallenex.Sdk.S3.Model;
using TelriDor.Web.Api.Dto;

namespace TelriDor.Web.Api.Invoker
{
    /// <summary>
    /// 开放Api基类：绑定容器、转换请求体与SDK结果（基本信息与单据调用的公共基类）
    /// </summary>
    public abstract class OpenApi : IOpenApi
    {
        protected IIocManager IocManager { get; private set; }

        /// <summary>
        /// Subclasses need this to run first; IocManager is null until it does.
        /// </summary>
        public virtual void IocBinding(IIocManager ioc)
        {
            IocManager = ioc;
        }

        public abstract ApiResponse Invoke(ApiParameter apiParameter);

        protected T ConvertEntity<T>(string body)
        {
            // A null or empty body yields default(T), which is null for reference types.
            return string.IsNullOrEmpty(body) ? default(T) : JsonConvert.DeserializeObject<T>(body);
        }

        /// <summary>
        /// 调用会计接口：会计服务的异常转为执行失败
        /// </summary>
        protected ApiResponse ExecuteAcApi(Func<ApiResponse> func)
        {
            try
            {
                return func();
            }
            catch (Exception ex)
            {
                // Only the exception's message is kept in the response.
                return new ApiResponse(ApiCode.ExecuteFailed, ex.Message);
            }
        }

        protected ApiResponse ConvertToApiResponseEntity<T>(ApiResult<T> result)
        {
            if (result == null) return new ApiResponse(ApiCode.ExecuteFailed, "无结果返回");
            // Only code 200 counts as success; any other code, such as 500, gives ExecuteFailed
            // with the same message and data.
            return result.code == 200
                ? new ApiResponse(ApiCode.SUCCESS, result.message, (object)result.data)
                : new ApiResponse(ApiCode.ExecuteFailed, result.message, (object)result.data);
        }
    }
}
