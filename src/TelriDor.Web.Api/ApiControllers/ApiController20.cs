/*
 * Runs a 2.0 API call through a fixed pipeline: the parsing hook, lookup of the registered API by
 * method, the parsed and invoking hooks, the API's own Invoke, then the invoked hook on the built
 * result. The validation interceptor is chosen in the constructor, so subclasses reuse the whole
 * pipeline with different checks.
 */
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.Interceptor;

namespace TelriDor.Web.Api.ApiControllers
{
    /// <summary>
    /// 2.0版本Api调用：校验请求，按方法名找到注册的Api并执行
    /// </summary>
    internal class ApiController20 : IApiController
    {
        protected readonly ApiBootstrapper Bootstrapper;

        protected readonly IInterceptorManager Interceptors;

        /// <summary>
        /// The public constructor always uses the 2.0 validation interceptor.
        /// </summary>
        public ApiController20(ApiBootstrapper bootstrapper) : this(bootstrapper, new ValidationInterceptor20())
        {
        }

        protected ApiController20(ApiBootstrapper bootstrapper, IInterceptor validation)
        {
            Bootstrapper = bootstrapper;
            Interceptors = new InterceptorManager(validation);
        }

        /// <summary>
        /// A failed validation throws ApiException, which the gateway turns into its result.
        /// </summary>
        public ApiResultInfo Invoke(ApiParameter apiParameter)
        {
            Interceptors.OnParsing(apiParameter);
            var api = Bootstrapper.GetApi(apiParameter.ApiMethod);
            // An unknown method returns an error result before OnParsed and the later hooks run.
            if (api == null)
            {
                return new ApiResultInfo(ApiCode.ApiMethodNotExists.ToString(), "请求的Api方法不存在：" + apiParameter.MethodName);
            }
            Interceptors.OnParsed(apiParameter);
            Interceptors.OnInvoking(apiParameter);
            // A null from the API is replaced by an error response, so the result below always has
            // a code and a message.
            var response = api.Invoke(apiParameter) ?? new ApiResponse(ApiCode.FXIVK0000, "Api业务方返回为NULL");
            var result = new ApiResultInfo(response.Code_Str, response.Msg, response.ToResultJsonString()) { IsEncry = false };
            Interceptors.OnInvoked(result);
            return result;
        }
    }
}
