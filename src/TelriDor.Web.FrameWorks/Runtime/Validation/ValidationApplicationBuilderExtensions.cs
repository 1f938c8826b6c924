/*
 * Startup hook that registers ParameterValidationInterceptor as transient, only when it is not
 * already registered, so each resolution gets a new interceptor; returns the builder for chaining.
 */
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;

namespace TelriDor.Web.FrameWorks.Runtime.Validation
{
    /// <summary>
    /// 启动时注册参数校验拦截器([Interceptor(typeof(ParameterValidationInterceptor))] 的服务用它)
    /// </summary>
    public static class ValidationApplicationBuilderExtensions
    {
        public static IApplicationBuilder UseValidation(this IApplicationBuilder app)
        {
            app.IocManager.RegisterIfNot<ParameterValidationInterceptor>(DependencyLifeStyle.Transient);
            return app;
        }
    }
}
