/*
 * Entry point for Yun calls: it parses the request, sets IsSaas to 999 and SignType to RSA2,
 * requires POST and passes the parameter to the bootstrapper's Yun controller. Exceptions become
 * ApiResultInfo codes and the result is written as UTF-8 JSON. A single Info log entry collects
 * the method name, the received parameters, the output and the start time.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using Galbenia.Web.Script.Controllers;
using System.Web;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.Exceptions;
using Newtonsoft.Json;
using System;
using System.Text;

namespace TelriDor.Web.Api
{
    public class ApiYunGateway : BinaryContent
    {
        private IIocManager Manger = IocManager.Instance;
        public ILogger Logger { get; set; }
        public ApiYunGateway()
        {
            Logger = GetLog();
        }
        public override void Initialize()
        {
            base.Initialize();

            ApiResultInfo result = null;
            StringBuilder logStr = new StringBuilder();
            // Taken once, so the BEGIN and END lines both show the start time.
            var nowCN = DateTime.Now.LongDateFormatCN();
            try
            {
                var parameter = new ApiParameter(Request);
                parameter.IsSaas = 999;
                // If the ApiParameter constructor throws, this line is never added, and the log
                // then holds only the output and the END line.
                logStr.AppendLine($"=========调用API方法：{parameter.MethodName} BEGIN ({nowCN}) =========");
                // Set before the POST check, replacing any SignType the client sent.
                parameter.SignType = "RSA2";

                if (!parameter.MethodType.ToLowerEquals("POST"))
                {
                    throw new ApiException("MethodType", "不支持的Http请求类型");
                }

                logStr.AppendLine($"=========接收参数：{parameter.ToJsonString()}");

                result = ((IApiController)ApiBootstrapper.Instance.YunController)?.Invoke(parameter);
            }
            catch (CustomRootException rootEx)
            {
                result = new ApiResultInfo(rootEx.CodeStr, string.Format("{0},{1}", rootEx.CodeStr, rootEx.Msg));
            }
            catch (ApiException ex)
            {
                result = new ApiResultInfo(ex.Code_Str, string.Format("{0},{1}", ex.Code, ex.Msg));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // Unlike the 2.0 gateway, this puts the exception message into the response text
                // and logs the exception at Error level.
                result = new ApiResultInfo(ApiCode.ExceptionError.ToString(), "接口请求异常！异常原因：" + ex.Message);
            }

            Response.Clear();
            Response.ContentEncoding = Encoding.GetEncoding("utf-8");
            Response.ContentType = "application/json;charset=utf-8";
            var restJson = JsonConvert.SerializeObject(result == null ? new ApiResultInfo(ApiCode.NULL.ToString(), "Null ResultInfo") : result);

            logStr.AppendLine($"=========输出结果：{restJson}");

            logStr.AppendLine($"=========调用API方法 END ({nowCN})=========");

            // Written after the result has been serialized, so one entry covers the whole call.
            Logger.Info(logStr.ToString());
            Response.Write(restJson);
            End();
        }

        private ILogger GetLog()
        {
            // Handles a null container before asking whether ILogger is registered; in every other
            // case without a registered logger a NullLogger is used.
            if (Manger == null)
            {
                return new NullLogger();
            }
            if (Manger.IsRegistered<ILogger>())
                return Manger.Resolve<ILogger>();
            return new NullLogger();
        }
    }
}
