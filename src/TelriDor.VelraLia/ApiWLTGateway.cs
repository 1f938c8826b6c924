/*
 * Serves each HTTP request as a JSON API call: it wraps the request in an ApiParameter and runs it
 * through the bootstrapper's controller. It then writes the ExecuteResult as UTF-8 JSON and ends
 * the response. An exception from that call is turned into an error result instead of escaping, so
 * the client receives JSON in either case.
 */
using Galbenia.Dependency;
using TelriDor.VelraLia.Dto;
using Galbenia.Web.Script;
using Galbenia.Web.Script.Controllers;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Web;

namespace TelriDor.VelraLia
{
    public class ApiWLTGateway : BinaryContent
    {
        /// <summary>
        /// 日志记录
        /// </summary>
        public ILogger Logger { get; set; }

        private IIocManager Manger = IocManager.Instance;

        public ApiWLTGateway() : base()
        {
            Logger = GetLog();
        }

        public override void Initialize()
        {
            base.Initialize();
            ExecuteResult result;
            try
            {
                ApiParameter parameter = new ApiParameter(
                   this.Request);
                result = ApiBootstrapper.Instance.Controller.Invoke(parameter);
            }
            catch (Exception exc1)
            {
                // The id returned by the logger is appended to the client message only when it is
                // not blank.
                var logId = Logger.Error("执行错误结果记录", exc1);
                result = new ExecuteResult(ApiCode.Error, "请求异常，请确认后重试！" + (logId.IsNotNullOrWhiteSpace() ? "异常ID：" + logId : ""))
                {
                    ResData = string.Empty
                };
            }
            this.Response.Clear();
            this.Response.ContentEncoding = Encoding.GetEncoding("utf-8");
            this.Response.ContentType = "application/json; charset=utf-8";
            this.Response.Write(JsonConvert.SerializeObject(result));
            this.End();
        }

        private ILogger GetLog()
        {
            // Without a registered ILogger a NullLogger is used, so Logger is never null when
            // Initialize logs.
            if (!Manger.IsRegistered<ILogger>())
            {
                ILogger logger = new NullLogger();
                return logger;
            }
            return Manger.Resolve<ILogger>();
        }
    }
}
