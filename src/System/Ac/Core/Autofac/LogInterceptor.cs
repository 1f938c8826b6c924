/*
 * Intercepts proxied service calls, logs any exception together with the target type and method
 * name, then rethrows it unchanged.
 */
using Castle.DynamicProxy;
using System;

namespace Ac.Core.Autofac
{
    /// <summary>
    /// 业务服务的拦截器：调用中抛出的异常写入日志后照常抛出
    /// </summary>
    public class LogInterceptor : IInterceptor
    {
        public void Intercept(IInvocation invocation)
        {
            try
            {
                invocation.Proceed();
            }
            catch (Exception ex)
            {
                // When TargetType is null the label starts with a dot followed by the method name.
                LogTools.Error(ex, $"{invocation.TargetType?.FullName}.{invocation.Method.Name}");
                // A bare throw keeps the original stack trace for callers.
                throw;
            }
        }
    }
}
