/*
 * Calls the central-platform HTTP API: it wraps the request object in a RequestObject envelope,
 * posts it as JSON with RestSharp, and deserializes the reply into ApiResultBody. The protected
 * two-argument Invoker supplies the base URL from Url(), and the typed overload converts the reply
 * with ToBody. Both delegate to the three-argument Invoker. Every call on an instance shares the
 * one logger resolved at construction.
 */
using TelriDor.Web.OpManage.Core.YunZTCenterApi.Dtos;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Text;
using GartaDor.SDK;

namespace TelriDor.Web.OpManage.Core.YunZTCenterApi.Provider
{
    public class YunZTApiBaseProvider
    {
        /// <summary>
        /// 日志
        /// </summary>
        protected TelriDor.ILogger Logger { get; set; }

        public YunZTApiBaseProvider()
        {
            // getLogger falls back to NullLogger when there is no container instance or no ILogger
            // registration.
            Logger = getLogger();
        }

        private TelriDor.ILogger getLogger()
        {
            var ioc = Galbenia.Dependency.IocManager.Instance;
            if (ioc == null)
                return new TelriDor.NullLogger();

            if (ioc.IsRegistered<TelriDor.ILogger>())
                return ioc.Resolve<TelriDor.ILogger>();

            return new TelriDor.NullLogger();
        }

        /// <summary>
        /// 获取接口Url
        /// </summary>
        /// <param name="test_Url">测试url要传入该参数，情调设置默认值</param>
        /// <returns></returns>
        public virtual string Url(string test_Url = "")
        {
            // An empty or null argument falls back to MasterConfigSettings.YunZTApi, so callers cannot select
            // an empty base URL.
            if (!string.IsNullOrEmpty(test_Url))
                return test_Url;
            else
                return TelriDor.Web.Config.MasterConfigSettings.YunZTApi;
        }

        /// <summary>
        /// 云中台请求
        /// </summary>
        /// <typeparam name="TRequest"></typeparam>
        /// <param name="methdPath">接口方法路径</param>
        /// <param name="requestObj"></param>
        /// <returns></returns>
        protected virtual ApiResultBody Invoker<TRequest>(string methdPath, TRequest requestObj) where TRequest : new()
        {
            return Invoker<TRequest>(Url(), methdPath, requestObj);
        }

        public ApiResultBody<TResponse> Invoker<TRequest, TResponse>(string url, string methdPath, TRequest requestObj) where TRequest : new()
        {
            // ToBody runs on whatever the untyped call returns, including the error results with
            // empty Content.
            return Invoker<TRequest>(url, methdPath, requestObj).ToBody<TResponse>();
        }

        /// <summary>
        /// Never throws for transport or parse failures: errors come back as an ApiResultBody with
        /// empty Content and the reason in Msg.
        /// </summary>
        public ApiResultBody Invoker<TRequest>(string url, string methdPath, TRequest requestObj) where TRequest : new()
        {
            StringBuilder sbLog = new StringBuilder();

            sbLog.AppendLine("=====云中台请求 Start ====");
            sbLog.AppendLine($"====请求url: {url}，请求方法：{methdPath} ====");

            try
            {
                RequestObject<TRequest> requestObject = new RequestObject<TRequest>(requestObj);
                RequestCoreBody request = requestObject.ToRequestData();

                // The input JSON is built only when Info logging is enabled, but the final
                // Logger.Info call in finally runs regardless.
                if (Logger.IsEnabeld(TelriDor.LogLevel.Info))
                    sbLog.AppendLine("========输入参数:========" + request.ToJsonString());

                var client = new RestClient(url);
                var req = new RestRequest(methdPath, DataFormat.Json);
                req.AddBody(request);
                // On a non-successful response the method returns early with ErrorMessage as Msg.
                // No output is logged in that case, though the finally block still writes the log
                // text.
                var response = client.Execute(req, Method.POST);
                if (!response.IsSuccessful)
                {
                    return new ApiResultBody()
                    {
                        Content = "",
                        Msg = response.ErrorMessage
                    };
                }

                if (Logger.IsEnabeld(TelriDor.LogLevel.Info))
                    sbLog.AppendLine("========输出参数：========" + response.Content);

                // A successful response whose body is not valid JSON throws here, and the catch
                // below turns that into an error result.
                return JsonConvert.DeserializeObject<ApiResultBody>(response.Content);
            }
            catch (Exception ex)
            {
                // The error ID from Logger.Error is placed in Msg so a caller's message can be
                // matched to the logged exception.
                var errorId = Logger.Error("云中台请求异常", ex);
                return new ApiResultBody()
                {
                    Content = "",
                    Msg = $"云中台调用Invoker时出现异常,异常ID{errorId}。异常原因：{ex.Message}"
                };
            }
            finally
            {
                // This runs on every path, including the early return and the catch. The Start
                // line therefore always has a matching END line within the same Info entry.
                sbLog.AppendLine("=====云中台请求 END ====");
                Logger.Info(sbLog.ToString());
            }
        }
    }
}
