/*
 * Reuses the 2.0 invocation pipeline unchanged, handing a different validation interceptor to the
 * protected base constructor.
 */
using TelriDor.Web.Api.Interceptor;

namespace TelriDor.Web.Api.ApiControllers
{
    /// <summary>
    /// 云端Api调用：同2.0流程，校验用云端的规则（无Appid、Token校验）
    /// </summary>
    internal class ApiYunController : ApiController20
    {
        public ApiYunController(ApiBootstrapper bootstrapper) : base(bootstrapper, new YunValidationInterceptor())
        {
        }
    }
}
