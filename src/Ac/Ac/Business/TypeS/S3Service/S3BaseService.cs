/*
 * Gives S3 SDK service classes one shared way to resolve SDK interfaces from the IoC container and
 * to call them through a single wrapper. A subclass resolves an interface with Register. If that
 * returns null, it returns GetNotRegisterResult. Otherwise it routes each call through
 * InvokeApiRequest, which stamps a new request id, writes whichever logs AppSettings enables and
 * turns a thrown exception into an SdkResult with errorCode. The request id is kept in an instance
 * field that GetDelegateFullName reads, so every log line of one call carries the same id.
 */
using System;
using S3.Sdk.ForAc.Models;

namespace Ac.Business.TypeS.S3Service
{
    /// <summary>
    /// S3相关服务基类
    /// </summary>
    public class S3BaseService
    {
        /// <summary>
        /// API调用异常统一错误码
        /// </summary>
        public const int errorCode = 703;

        /// <summary>
        /// 当前请求Id
        /// </summary>
        private long requestId;

        /// <summary>
        /// 注入接口
        /// </summary>
        /// <typeparam name="T">接口类型</typeparam>
        /// <returns>注入的服务</returns>
        protected T Register<T>() where T : class
        {
            // Any resolve failure is caught and logged, and the method returns null below, so
            // subclasses must check for null before calling through the interface.
            try
            {
                return System.IocManager.Resolve<T>();
            }
            catch
            {
                System.LogTools.Error($"注入接口{typeof(T).FullName}失败");
            }

            return null;
        }

        /// <summary>
        /// 获取注入接口错误消息
        /// </summary>
        /// <returns>注入接口返回值</returns>
        protected SdkResult<T1> GetNotRegisterResult<T, T1>()
        {
            // Frame 1 of the stack trace is the method that called this one, so a call from
            // GetBillUrl puts ICommonService's full name followed by .GetBillUrl in the message.
            string message = $"注入接口失败：停止调用接口{typeof(T).FullName}.{new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().Name}";
            System.LogTools.Error(message);
            return new SdkResult<T1>()
            {
                Code = errorCode,
                Message = message
            };
        }

        /// <summary>
        /// API调用异常执行
        /// </summary>
        /// <param name="func">异常执行委托</param>
        /// <param name="requestParameter">请求参数</param>
        protected SdkResult<T1> InvokeApiRequest<T, T1>(Func<T, SdkResult<T1>> func, T requestParameter)
        {
            // The id is set before anything is logged so that the request, response and exception
            // lines of this call all share it.
            this.requestId = System.IdTools.NextId();

            try
            {
                if (System.AppSettings.AcApiWriteRequestParameterLog == true)
                {
                    System.LogTools.Info($"{this.GetDelegateFullName<T, T1>(func)},请求参数：{System.JsonTools.ToJson(requestParameter)}");
                }

                SdkResult<T1> result = func.Invoke(requestParameter);

                if (System.AppSettings.AcApiWriteResponseLog == true)
                {
                    System.LogTools.Info($"{this.GetDelegateFullName<T, T1>(func)},请求返回结果:{System.JsonTools.ToJson(result)}");
                }

                // Only a Code other than 200 counts as an error here, and this switch is separate
                // from the response log, so one call can write both lines.
                if (System.AppSettings.AcApiWriteResponseErrorLog == true && result.Code != 200)
                {
                    System.LogTools.Error($"{this.GetDelegateFullName<T, T1>(func)},请求返回错误结果:{System.JsonTools.ToJson(result)}");
                }

                return result;
            }
            catch (Exception ex)
            {
                // An exception thrown inside the delegate becomes a result with errorCode 703,
                // whose message holds the request parameters and the exception message, so the
                // caller gets an SdkResult instead of the exception.
                SdkResult<T1> result = new SdkResult<T1>()
                {
                    Code = errorCode,
                    Message = $"{this.GetDelegateFullName<T, T1>(func)}发生异常,请求参数：{System.JsonTools.ToJson(requestParameter)},异常信息：{ex.Message}"
                };

                if (System.AppSettings.AcApiWriteRequestExceptionLog == true)
                {
                    System.LogTools.Error(System.JsonTools.ToJson(result));
                }

                return result;
            }
        }

        /// <summary>
        /// 获取委托全名
        /// </summary>
        /// <typeparam name="T">请求类型</typeparam>
        /// <typeparam name="T1">返回值类型</typeparam>
        /// <param name="func">生成委托</param>
        /// <returns>委托的名称</returns>
        private string GetDelegateFullName<T, T1>(Func<T, SdkResult<T1>> func)
        {
            return $"请求ID：{this.requestId},调用接口{func.Method.DeclaringType.FullName}.{func.Method.Name}";
        }
    }
}
