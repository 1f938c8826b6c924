/*
 * Serves each request whose path contains ".ajax" as a JSON web-service call and passes every
 * other request to the next middleware. A path ending in "/js" goes to the client proxy handler.
 * Any other path is resolved to a WebServiceMethodData, checked for login, read as POST parameters
 * from a JSON or multipart body, invoked by reflection, then serialized and written,
 * gzip-compressed for some clients above a size threshold. An exception anywhere on that path
 * becomes an error body from WriteExceptionJsonString instead of propagating. The compression
 * settings are static and read once per process from application settings.
 */
using System.IO.Compression;
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Microsoft.AspNetCore.Http;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Text;
using Galbenia.Web.Configuration;
using Galbenia.Web.ORM;
using Galbenia.Web.Script;
using Galbenia.Web.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using HttpUtility = System.Web.HttpUtility;

namespace Galbenia.Web.Gspx.Middleware
{
    public class AjaxMiddleware
    {
        private readonly RequestDelegate _next;
        internal const string ClientProxyRequestPathInfo = "/js";
        private const string JsonContentType = "application/json";
        
        /// <summary>
        /// Both values are shared by all instances and set only by the static constructor.
        /// Compression applies when it is enabled and the serialized text has more characters than
        /// the threshold.
        /// </summary>
        private static bool compressionEnabled = true;
        private static int dataCompressThreshold = 1024;

        /// <summary>
        /// Reads the threshold setting once. An empty or absent value keeps the defaults. A
        /// non-negative integer replaces the threshold, so "2048" gives 2048 and "0" makes any
        /// non-empty eligible response a candidate. Anything else, such as "-1" or "abc", turns
        /// compression off entirely.
        /// </summary>
        static AjaxMiddleware()
        {
            string s = GalbeniaWebSection.AppSettings.GetString("Silverlight.DataCompressThreshold", "");
            if (!string.IsNullOrEmpty(s))
            {
                int n = 1024;
                if (int.TryParse(s, out n) && n >= 0)
                {
                    dataCompressThreshold = n;
                }
                else
                {
                    compressionEnabled = false;
                }
            }
        }
        public AjaxMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        /// <summary>
        /// Matching requests are answered here and never reach the next delegate. The JSON content
        /// type set first stays in place for the proxy branch and for any call that returns before
        /// InvokeMethod picks its own type.
        /// </summary>
        public async Task InvokeAsync(HttpContext  context)
        {
            if(IsShouldRequestPath(context))
            {
                context.Response.ContentType = JsonContentType;

                // Only the end of the path is compared, so "/Orders.ajax/js" takes the proxy
                // branch.
                if (IsClientProxyRequest(context.Request.Path))
                {
                    new WebClientProxyHandler().ProcessRequest(context);
                }
                else
                {
                    await ProcessRequest(context);
                }
                return;
            }
            await _next(context);
        }

        /// <summary>
        /// The match is case-insensitive and can occur anywhere in the path, so "/a.AJAX/x" and
        /// "/x.ajaxfoo" both qualify. A request without a path never does.
        /// </summary>
        private bool IsShouldRequestPath(HttpContext context)
        {
            if (context.Request.Path.HasValue)
            {
                return context.Request.Path.Value.Contains(".ajax", StringComparison.OrdinalIgnoreCase );

            }

            return false;
        }

        /// <summary>
        /// Requires a path of at least two characters that starts with '/'. The path without its
        /// leading slashes selects the WebServiceData, and the text after ".ajax/" selects the
        /// method, so "/Orders.ajax/Save" asks for method "Save".
        /// </summary>
        public async Task ProcessRequest(HttpContext context)
        {
            if (context.Request.Path.Value.Length < 2 || context.Request.Path.Value[0] != '/')
            {
                throw new InvalidOperationException("Invalid web service call, expected path info of /js/<Method>.");
            }

            WebServiceData webServiceData = WebServiceData.GetWebServiceData(context.Request.Path.Value.TrimStart('/'));
            string methodName = this.GetMethodName(context.Request.Path);
            WebServiceMethodData methodData = webServiceData.GetMethodData(methodName);
            
            await ExecuteWebServiceCall(context, methodData);
        }

        /// <summary>
        /// Takes everything after the first case-sensitive ".ajax/", including any further slashes.
        /// When that marker is absent, for example with ".AJAX/" or a path ending in ".ajax", the
        /// name is empty.
        /// </summary>
        private string GetMethodName(string path)
        {
            int ajaxIndex = path.IndexOf(".ajax/");
            if (ajaxIndex == -1)
            {
                return "";
            }
            return path.Substring(ajaxIndex + 6);
        }

        /// <summary>
        /// The call context and the RequestID header are set up before anything else, so both are
        /// in place even when login or parameter reading fails. Login is required only when both
        /// the owning service and the method ask for it, and a null result from the checker lets
        /// the call go ahead.
        /// </summary>
        internal async Task ExecuteWebServiceCall(HttpContext context, WebServiceMethodData methodData)
        {
            try
            {

                ApplicationContext.InitCallContext(context);
                AddRequestIDHeader(context.Response);
                bool needLogin = methodData.Owner.NeedLogin && methodData.NeedLogin;
                LoginValidationInfo validationInfo = new LoginValidationInfo
                {
                    IsAjax = true,
                    HttpContext = context,
                    NeedLogin = needLogin,
                    IsAsyncRequest = true,
                    WebServiceMethodData = methodData
                };
                BusinessLoginInfo loginState = Settings.ILoginChecker.CheckHasLogin(validationInfo);
                if ((loginState != null) && !loginState.IsLogin)
                {
                    if (string.IsNullOrEmpty(loginState.ErrorInfo))
                    {
                        // A failed login without its own message gets a fixed default one. It is
                        // then thrown as an ordinary exception, which the catch below turns into
                        // the error response.
                        loginState.ErrorInfo = "会话已失效,请重新登录！";
                    }
                    throw new Exception(loginState.ErrorInfo);
                }
                IDictionary<string, object> rawParams =await this.GetRawParams(methodData, context);
                await this.InvokeMethod(context, methodData, rawParams);
            }
            catch (Exception exception)
            {
                // The error response is written before the monitor is told. The monitor receives
                // the inner exception when one is set, otherwise the exception itself.
                await WriteExceptionJsonString(context, exception);
                
                if (Settings.IHttpHandlerMonitor != null)
                {
                    Settings.IHttpHandlerMonitor.OnError(context, exception.InnerException != null ? exception.InnerException : exception);
                }
            }
        }

        /// <summary>
        /// Creates a fresh instance of the owning type for each non-static call through its
        /// parameterless constructor, lets the monitor veto the call, invokes the method and
        /// serializes the result. When BeforeAjaxHandler returns false nothing is written, which
        /// leaves an empty body with the no-cache headers and the earlier content type.
        /// </summary>
        internal async Task InvokeMethod(HttpContext context, WebServiceMethodData methodData, IDictionary<string, object> rawParams)
        {
            InitializeCachePolicy(context);
            object methodTarget = null;
            if (!methodData.IsStatic)
            {
                methodTarget = Activator.CreateInstance(methodData.Owner.TypeData.Type);
            }
            string state = string.Empty;
            if ((Settings.IHttpHandlerMonitor != null) && !Settings.IHttpHandlerMonitor.BeforeAjaxHandler(methodTarget, methodData.MethodName, rawParams, out state))
            {
                return;
            }
            LogItem logItem = LogQueue.GetLogItem(context);
            // The timing value starts at -1 when there is no log item and at 0 when there is one.
            // Whatever CallMethodFromRawParams leaves in it is stored as
            // BusinessElapsedMilliseconds.
            long businessStartTicks = (logItem == null) ? -1 : 0;
            object result;
            try
            {
                result = methodData.CallMethodFromRawParams(methodTarget, rawParams, ref businessStartTicks);
            }
            finally
            {
                // This cleanup runs even when the method throws, so the instance is still checked
                // for disposal and the monitor's after and summary steps still follow a passed
                // BeforeAjaxHandler. Any exception then propagates to ExecuteWebServiceCall.
                if (methodTarget != null)
                {
                    InternalUtils.CheckDispose(methodTarget, methodData.MethodName);
                }
                if (logItem != null)
                {
                    logItem.BusinessElapsedMilliseconds = businessStartTicks;
                }
                if (Settings.IHttpHandlerMonitor != null)
                {
                    string monitorState = Settings.IHttpHandlerMonitor.AfterAjaxHandler();
                    Settings.IHttpHandlerMonitor.SummaryProcess(state, monitorState, context);
                }
            }

            // The response type follows the request's Content-Type. An application/json request
            // gets application/json, and anything else, including a multipart upload, gets
            // text/html with utf-8.
            bool isJsonCall = IsJsonCall(context);
            context.Response.ContentType = GetResponseContentType(isJsonCall);
            string responseText = string.Empty;
            // The X-JSONFormat header set to exactly "true" selects the JSON format, and any other
            // value or its absence selects DotNet. A configured IJsonConvert takes precedence over
            // the service's own serializer.
            JavaScriptSerializer.SerializationFormat format = context.Request.Headers["X-JSONFormat"] == "true" ? JavaScriptSerializer.SerializationFormat.JSON : JavaScriptSerializer.SerializationFormat.DotNet;
            if (Settings.IJsonConvert != null)
            {
                responseText = Settings.IJsonConvert.Serialize(result, format);
            }
            else
            {
                responseText = methodData.Owner.Serializer.Serialize(result, format);
            }
            // A null serialization leaves the body empty.
            if (responseText != null)
            {
                bool isSilverlightClient;
                bool isV5Client;
                InitResponseEncoding(context, out isSilverlightClient, out isV5Client);
                HttpResponse response = context.Response;
                // Compression needs all four conditions: an SLJson or V5 client, compression
                // enabled, more characters than the threshold, and ResourceMiddleware allowing it.
                // With the default threshold of 1024, a 1500-character result for a V5 client is
                // gzipped, while an 800-character one is written as plain UTF-8 text.
                if (((isSilverlightClient || isV5Client) && (compressionEnabled && (responseText.Length > dataCompressThreshold))) && ResourceMiddleware.IsCompressionEnabled(context, true ))
                {
                    response.Headers["Content-Encoding"] = "gzip";
                    // The stream is created with leaveOpen true, so disposing it writes the gzip
                    // trailer without closing the response body.
                    GZipStream gzipStream = new GZipStream(context.Response.Body, CompressionMode.Compress, true);
                    try
                    {
                        // 将字符串转换为字节数组
                        byte[] buffer = Encoding.UTF8.GetBytes(responseText.ToString());

                        // 使用 WriteAsync 异步写入字节数据
                        await gzipStream.WriteAsync(buffer.AsMemory(0, buffer.Length));
                        await gzipStream.FlushAsync();
                    }
                    finally
                    {
                        await gzipStream.DisposeAsync();
                    }
                }
                else
                {
                    await context.Response.WriteAsync(responseText  , Encoding.UTF8);
                }
            }
        }

        /// <summary>
        /// Picks the charset from the X-ClientType header and the User-Agent. SLJson, V5 or a
        /// Shockwave Flash agent get utf-8, and all others get the configured default encoding
        /// name. The charset is added only when the content type has none, so "application/json"
        /// becomes "application/json; charset=utf-8" while "text/html;charset=utf-8" is left alone.
        /// An empty content type becomes just the charset parameter.
        /// </summary>
        internal static void InitResponseEncoding(HttpContext context, out bool isSilverlightClient, out bool isV5Client)
        {
            string clientType = context.Request.Headers["X-ClientType"];
            isSilverlightClient = "SLJson" == clientType;
            isV5Client = "V5" == clientType;
            bool isFlash = context.Request.Headers["User-Agent"].ToString().Contains("Shockwave Flash");
            string encoding = string.Empty;
            if (isSilverlightClient || isV5Client || isFlash)
            {
                encoding = string.Format("charset={0}", Encoding.UTF8.BodyName);
            }
            else
            {
                encoding = string.Format("charset={0}", GalbeniaWebSection.ApplicationSettings.DefaultEncodingName);
            }

            if (string.IsNullOrEmpty(context.Response.ContentType))
            {
                context.Response.ContentType = encoding;
            }
            else if (!context.Response.ContentType.Contains("charset="))
            {
                // A content type that already has a ';' but no charset gets only a space before
                // the appended parameter.
                if (context.Response.ContentType.Contains(";"))
                {
                    context.Response.ContentType += " " + encoding;
                }
                else
                {
                    context.Response.ContentType += "; " + encoding;
                }
            }
        }

        /// <summary>
        /// Runs a method outside the HTTP pipeline, with no cache headers, monitor or log timing.
        /// The result is always serialized in JSON format by the service's own serializer, with no
        /// use of IJsonConvert.
        /// </summary>
        internal static string InvokeMethod(WebServiceMethodData methodData, IDictionary<string, object> rawParams)
        {
            object methodTarget = null;
            if (!methodData.IsStatic)
            {
                methodTarget = Activator.CreateInstance(methodData.Owner.TypeData.Type);
            }
            object result;
            try
            {
                long businessStartTicks = 0L;
                result = methodData.CallMethodFromRawParams(methodTarget, rawParams, ref businessStartTicks);
            }
            finally
            {
                if (methodTarget != null)
                {
                    InternalUtils.CheckDispose(methodTarget, methodData.MethodName);
                }
            }
            return methodData.Owner.Serializer.Serialize(result, JavaScriptSerializer.SerializationFormat.JSON);
        }

        /// <summary>
        /// This is a case-sensitive prefix test, so "application/json; charset=utf-8" counts, while
        /// "Application/JSON" and a null type do not.
        /// </summary>
        private bool IsJsonCall(string contentType)
        {
            return (contentType != null && contentType.StartsWith("application/json"));
        }

        private bool IsJsonCall(HttpContext context)
        {
            return IsJsonCall(context.Request.ContentType);
        }

        private string GetResponseContentType(bool isJsonCall)
        {
            if (!isJsonCall)
            {
                return "text/html;charset=utf-8";
            }
            return JsonContentType;
        }

        private void InitializeCachePolicy(HttpContext context)
        {
            // 设置Cache-Control头
            context.Response.Headers["Cache-Control"] = "no-store, no-cache, must-revalidate";
            // 设置Pragma头（为了兼容性）
            context.Response.Headers["Pragma"] = "no-cache";
            // 设置Expires头在过去的时间
            context.Response.Headers["Expires"] = "0";
        }

        /// <summary>
        /// Builds the parameter dictionary for a POST. A JSON body becomes the dictionary directly.
        /// A multipart form becomes one dictionary of text fields and files, wrapped under the
        /// method's only parameter name. Any other content type throws, and that exception reaches
        /// the error response through ExecuteWebServiceCall.
        /// </summary>
        private async Task<IDictionary<string, object>> GetRawParamsFromPostRequest(HttpContext context, JavaScriptSerializer serializer, WebServiceMethodData methodData)
        {
            IDictionary<string, object> dictionary = null;
            HttpRequest request = context.Request;
            string contentType = request.ContentType;
            if (contentType.StartsWith("application/json"))
            {
                int beginTicks = Environment.TickCount;
                string requestBody;
                // Only the exact header value "gzip" switches to decompression. The read time in
                // ticks is recorded on the current log item when it is a WebLogItem.
                if (request.Headers["Content-encoding"] == "gzip")
                {
                    requestBody = await (new StreamReader(new GZipStream(request.Body, CompressionMode.Decompress), Encoding.UTF8)).ReadToEndAsync();
                }
                else
                {
                    requestBody = await (new StreamReader(request.Body)).ReadToEndAsync();
                }
                int endTicks = Environment.TickCount;
                
                LogItem currentLogItem = LogQueue.GetLogItem(context);
                if (currentLogItem is WebLogItem)
                {
                    ((WebLogItem) currentLogItem).ReadNetworkElapsed = endTicks - beginTicks;
                }
                // An empty body yields an empty dictionary rather than null.
                if (string.IsNullOrEmpty(requestBody))
                {
                    return new Dictionary<string, object>();
                }
                dictionary = serializer.Deserialize<IDictionary<string, object>>(requestBody);
                this.DecodeFieldsWithUnicodeEscape(dictionary);
                return dictionary;
            }

            if (contentType.StartsWith("multipart/form-data"))
            {
                // The uploaded content is passed as a single argument, so a receiving method with
                // zero or several parameters is rejected before the form is read.
                if (methodData.ParameterDatas.Count != 1)
                {
                    throw new InvalidOperationException(string.Format("文件上传的接收方法“{0}”参数只能是一个，现在是 {1} 个", methodData.MethodName, methodData.ParameterDatas.Count));
                }

                // Requests whose agent contains "Rokh", "Dalvik/" or "Shockwave Flash", or that
                // have a MultiFileUpload query key, get a text/html content type here.
                if ((request.Headers["User-Agent"].ToString().Contains("Rokh")) || (request.Headers["User-Agent"].ToString().Contains("Dalvik/")) || request.Headers["User-Agent"].ToString().Contains("Shockwave Flash") || request.Query.ContainsKey("MultiFileUpload") )
                {
                    context.Response.ContentType = "text/html; charset=utf-8";
                }

                // The _dataField form value carries the text fields as URL-encoded JSON. When it
                // is missing or empty, the dictionary starts empty.
                string dataField = (string)request.Form["_dataField"] ;
                if (!string.IsNullOrEmpty(dataField))
                {
                    dataField = WebUtility.UrlDecode(dataField);
                }
                IDictionary<string, object> textFileDatas;
                if (string.IsNullOrEmpty(dataField))
                {
                    textFileDatas = new Dictionary<string, object>();
                }
                else
                {
                    textFileDatas = serializer.Deserialize<IDictionary<string, object>>(dataField);
                }
                if (request.Form.Files.Count > 0)
                {
                    // When the first file's name ends in "_mult", every uploaded file goes into
                    // one array under that first name, whatever its own name. Otherwise each file
                    // is added under its own name, and Add throws if two files, or a file and a
                    // text field, share a name.
                    if (request.Form.Files[0].Name.EndsWith("_mult"))
                    {
                        IFormFile[] options = new IFormFile[request.Form.Files.Count];
                        for (int i = 0; i < request.Form.Files.Count; i++)
                        {
                            options[i] = request.Form.Files[i];
                        }
                        textFileDatas.Add(request.Form.Files[0].Name, options);
                    }
                    else
                    {
                        foreach (IFormFile fileData in request.Form.Files)
                        {
                            textFileDatas.Add(fileData.Name  , fileData);
                        }
                    }
                }

                dictionary = new Dictionary<string, object>();
                string rawParameterName = null;
                // The loop reads only the first parameter, which the count check above guarantees
                // is the only one.
                foreach (WebServiceParameterData parameterData in methodData.ParameterDatas)
                {
                    rawParameterName = parameterData.ParameterInfo.Name ;
                    break;
                }
                dictionary.Add(rawParameterName, textFileDatas);
                return dictionary;
            }

            throw new InvalidOperationException("不支持的 ContentType：" + contentType);
        }

        /// <summary>
        /// Replaces each %uXXXX sequence in a string value with the character of that hex code, so
        /// "%u0041B" becomes "AB", and recurses into nested dictionaries. The keys are copied into
        /// a list before the loop, which then writes back into the dictionary. Values inside arrays
        /// or lists are not visited.
        /// </summary>
        private void DecodeFieldsWithUnicodeEscape(IDictionary<string, object> dict)
        {
            if (dict != null)
            {
                List<string> list = new List<string>(dict.Keys);
                foreach (string key in list)
                {
                    object fieldValue = dict[key];
                    string textValue = fieldValue as string;
                    if ((textValue != null) && textValue.Contains("%u"))
                    {
                        string value = Regex.Replace(textValue, "%u([0-9A-Fa-f]{4})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
                        dict[key] = value;
                    }
                    else
                    {
                        IDictionary<string, object> nestedDict = fieldValue as IDictionary<string, object>;
                        if (nestedDict != null)
                        {
                            this.DecodeFieldsWithUnicodeEscape(nestedDict);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only POST is accepted, and any other method throws. Quote replacement runs only when all
        /// three hold: the method does not opt out with NotQuoParams, the IsGalbenia3RequestQuote
        /// switch is on, and the dictionary has at least one entry.
        /// </summary>
        private async Task<IDictionary<string, object>> GetRawParams(WebServiceMethodData methodData, HttpContext context)
        {
            if (context.Request.Method == "POST")
            {
                IDictionary<string, object> dictionary = await this.GetRawParamsFromPostRequest(context, methodData.Owner.Serializer, methodData);
                
                if (!methodData.NotQuoParams  && Galbenia.Web.Utils.QuoteReplacer.IsGalbenia3RequestQuote && dictionary != null && dictionary.Any())
                {
                    return QuoteReplacer.ReplaceSingleQuotes(dictionary);
                }
                return dictionary;
            }
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "An attempt was made to call the method '{0}' using a {1} request, which is not allowed.", new object[] { methodData.MethodName, "GET" }));
        }

        /// <summary>
        /// Copies the _RequestID value from ApplicationContext into the RequestID header, and
        /// writes nothing when the value is absent.
        /// </summary>
        internal static void AddRequestIDHeader(HttpResponse response)
        {
            object value = ApplicationContext.GetValue("_RequestID");
            if (value != null)
            {
                response.Headers["RequestID"] = value.ToString();
            }
        }

        /// <summary>
        /// Rebuilds the response from scratch. Headers and the buffered body are cleared, the
        /// status is reset to 200, and cache, RequestID, content type and charset are applied
        /// again. One level of TargetInvocationException is unwrapped so the message comes from the
        /// method's own exception.
        /// </summary>
        internal async Task WriteExceptionJsonString(HttpContext context, Exception ex)
        {
            context.Response.Headers.Clear();
            context.Response.StatusCode = 200;
            context.Response.Clear();
            InitializeCachePolicy(context);
            AddRequestIDHeader(context.Response);
            bool isJsonCall = IsJsonCall(context);
            context.Response.ContentType = GetResponseContentType(isJsonCall);
            bool isSilverlightClient;
            bool isV5Client;
            InitResponseEncoding(context, out isSilverlightClient, out isV5Client);
            if (ex is TargetInvocationException)
            {
                ex = ex.InnerException;
            }
            // An exception that needs logging has its message HTML-encoded and, for JSON callers
            // that are not Silverlight, gets status 500. Other exceptions keep their raw message
            // and status 200.
            bool needLog = InternalUtils.NeedLog(ex);
            string errorMessage = needLog ? WebUtility.HtmlEncode(ex.Message) : ex.Message;
            object value;
            // Out-of-memory and session exceptions replace the message with fixed texts, and a
            // session exception also clears the session.
            if (ex is OutOfMemoryException)
            {
                errorMessage = "服务器内存不够，请关掉部分窗口后重试！";
            }
            else if (InternalUtils.GetIsSessionException(ex))
            {
                context.Session.Clear();
                errorMessage = "会话已失效,产品已升级，请按F5刷新或重新登录后才能继续使用!";
            }
            // V5 clients get an object holding only Message. All others get the error type, the
            // stack trace only when WebUtils.IsLocal is true, and the ReturnValue of an
            // ICustomException.
            if (!isV5Client)
            {
                value = new _ScriptWebServiceError(errorMessage, WebUtils.IsLocal ? ex.StackTrace : null, ex.GetType().FullName, ex is ICustomException ? ex as ICustomException : null);
            }
            else
            {
                value = new HashObject(new string[]
                {
                    "Message"
                }, new object[]
                {
                    errorMessage
                });
            }
            var resultJson = JavaScriptSerializer.SerializeInternal(value);
            // JSON callers that are not Silverlight also get the jsonerror flag and the
            // URL-encoded message as headers. The body is already serialized at this point, so the
            // out-of-memory text set below changes only the header.
            if (isJsonCall && !isSilverlightClient)
            {
                if (needLog)
                {
                    context.Response.StatusCode = 500;
                    context.Response.Headers["Status-Description"]="Internal Server Error";
                }
                
                context.Response.Headers.Add("jsonerror" ,"true");
                if (ex is OutOfMemoryException)
                {
                    errorMessage = "结果记录数太大，请调整查询条件后重试";
                }
                
                context.Response.Headers.Add("jsonmessage" ,HttpUtility.UrlEncode( errorMessage));
            }
            // The body is written in every case, and the error is logged only after it is sent.
            await context.Response.WriteAsync(resultJson );
            if (needLog)
            {
                InternalUtils.LogError("WebService调用出错", ex, context.Request, context.Session);
            }
        }

        private static bool IsClientProxyRequest(string pathInfo)
        {
            return pathInfo.EndsWith(ClientProxyRequestPathInfo);
        }


    }

    /// <summary>
    /// Error body sent to non-V5 clients. ReturnValue is null unless the exception implements
    /// ICustomException.
    /// </summary>
    public class _ScriptWebServiceError
    {
        public string Message;
        public string StackTrace;
        public string ExceptionType;
        public object ReturnValue;
        public _ScriptWebServiceError(string msg, string stack, string type, ICustomException custom = null)
        {
            this.Message = msg;
            this.StackTrace = stack;
            this.ExceptionType = type;
            this.ReturnValue = custom == null ? null : custom.ReturnValue;
        }
    }
}
