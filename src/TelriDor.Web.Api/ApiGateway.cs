/*
 * Entry point for version 2.0 calls: it parses the request into an ApiParameter, rejects non-POST
 * and version 1.0 calls, and passes the parameter to the bootstrapper's 2.0 controller. Every
 * outcome, exceptions included, becomes an ApiResultInfo that is serialized to UTF-8 JSON, logged
 * at debug level and written as the response.
 */
using System;
using System.Text;
using System.Web;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using Galbenia.Web.Script.Controllers;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.Exceptions;
using Newtonsoft.Json;

namespace TelriDor.Web.Api
{
    public class ApiGateway : BinaryContent
    {
        public ILogger Logger { get; set; }

        /// <summary>
        /// Field initializers run before the constructor body, so GetLog can already use this
        /// field.
        /// </summary>
        private IIocManager Manger = IocManager.Instance;

        public ApiGateway()
        {
            Logger = GetLog();
        }
        

        public void Validator(ApiParameter parameter)
        {
            if (!parameter.MethodType.ToLowerEquals("POST"))
            {
                throw new ApiException("MethodType", "不支持的Http请求类型，仅支持Post请求方式");
            }

            // This is an exact string match: only "1.0" is refused, and "1.00" passes.
            if (parameter.Version == "1.0")
            {
                throw new ApiException("VersionError", "V1.0版本已作废");
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            ApiResultInfo result = null;
            try
            {
                var parameter = new ApiParameter(Request);
                Validator(parameter);

                // A null controller gives a null result, which is answered below with the NULL
                // code.
                result = ((IApiController)ApiBootstrapper.Instance.Controller20)?.Invoke(parameter);
            }
            catch (CustomRootException rootEx)
            {
                // The message is the code and the text joined by a comma, so code X with text Y
                // gives "X,Y".
                result = new ApiResultInfo(rootEx.CodeStr, string.Format("{0},{1}", rootEx.CodeStr, rootEx.Msg));
            }
            catch (ApiException ex)
            {
                result = new ApiResultInfo(ex.Code_Str, string.Format("{0},{1}",ex.Code, ex.Msg));
            }
            catch (Exception ex)
            {
                Logger.Info("Api CAll Error：" + ex.Message);
                // Unexpected errors return a fixed message and carry the exception text in
                // Content.
                result = new ApiResultInfo(ApiCode.ExceptionError.ToString(), "请求异常，请确认后重试！")
                {
                    Content = ex.Message
                };
            }

            Response.Clear();
            Response.ContentEncoding = Encoding.GetEncoding("utf-8");
            Response.ContentType = "application/json; charset=utf-8";
            var restJson = JsonConvert.SerializeObject(result == null ? new ApiResultInfo(ApiCode.NULL.ToString(), "NULL") : result);
            Logger.Debug(restJson);
            Response.Write(restJson);
            End();
        }

        private ILogger GetLog()
        {
            if (Manger.IsRegistered<ILogger>())
                return Manger.Resolve<ILogger>();
            return new NullLogger();
        }
    }
}
