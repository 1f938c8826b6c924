/*
 * Serves requests whose path ends in ".gspx". It runs the page's controller, compiles the page
 * template into a script, renders it into an in-memory buffer and writes that buffer to the
 * response, gzip-compressed when settings and the request allow. InvokeAsync sends matching paths
 * to DoProcessRequest and passes all others to the next middleware. DoProcessRequest renders only
 * when InvokeController returns true, so a failed login, a redirect, an error or an ended
 * controller stops the page before any template work. Script compilation goes through one static
 * lock shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Galbenia.Web.Configuration;
using Galbenia.Web.Exceptions;
using Galbenia.Web.Script;
using Galbenia.Web.Script.Content;
using Galbenia.Web.Script.Doc;
using Galbenia.Web.Script.Internal;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Utils;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace Galbenia.Web.Gspx.Middleware {
    public class GspxMiddleware {
        private readonly RequestDelegate _next;
        internal readonly IWebHostEnvironment _env;
        /// <summary>
        /// Shared by all middleware instances and requests, so only one CompileScript body runs at
        /// a time across the process.
        /// </summary>
        static readonly object scriptCacheLock;

        /// <summary>
        /// Platform.Init has an empty body, but calling it forces Platform's static constructor to
        /// run, so the tag libraries are registered before any page is parsed.
        /// </summary>
        static GspxMiddleware() {
            scriptCacheLock = new object();
            Platform.Init();
        }

        public GspxMiddleware(RequestDelegate next, IWebHostEnvironment env) {
            this._next = next;
            this._env = env;  // 正确获取环境变量
        }

        public async Task InvokeAsync(HttpContext context) {
            if (IsShouldRequestPath(context)) {
                await DoProcessRequest(context);
                return;
            }
            await _next.Invoke(context);
        }

        /// <summary>
        /// The path is lowercased first, so the match ignores case: "/a/Home.GSPX" qualifies, while
        /// "/a/home.gspx.js" does not. A request with no path value returns false.
        /// </summary>
        private bool IsShouldRequestPath(HttpContext context) {
            if (context.Request.Path.HasValue) {
                return context.Request.Path.Value.ToLower().EndsWith(".gspx");
            }
            return false;
        }

        /// <summary>
        /// Each read builds a new ScriptContext. DoProcessRequest reads it once per request and
        /// disposes it in its finally block. Subclasses can override this to supply a different
        /// context.
        /// </summary>
        protected virtual ScriptContext ScriptContext => new ScriptContext(this._env);

        async Task DoProcessRequest(HttpContext context) {
            var response = context.Response;

            // Discards anything already buffered on the response before the page sets its own
            // headers and body.
            response.Clear();
            var scriptContext = ScriptContext;
            scriptContext.HttpContext = context;
            try {
                ApplicationContext.InitCallContext(context);
                InitSqlDebug(context);
                // A false result means the controller step has already produced the response (a
                // redirect, an error body, or a controller that ended itself), so nothing more is
                // written here.
                if (!InvokeController(scriptContext, response)) {
                    return;
                }
                // Headers are set only after the controller succeeds, because the failure paths in
                // InvokeController set their own headers.
                InitResponse(response, scriptContext);
                    /// 读取GSPX内容，判定是否服务器解析       
                    var buffer = new StringBuilder(65536);
                // With GspxResolveCache on, output comes from DealGspxBuffer. Otherwise the
                // template is compiled and run straight into the buffer, and a non-empty
                // "DebugHtml" query value switches on the writer's second argument.
                if (Settings.GspxResolveCache) {
                    await DealGspxBuffer(response, scriptContext, buffer);
                } else {
                    await RunScript(scriptContext, new HtmlTextWriter(buffer, !string.IsNullOrEmpty(context.Request.Query["DebugHtml"])), _env);
                }

                // The page is fully built in memory first, so the body is written in one call
                // after rendering ends.
                await DoResponseWrite(context, response, buffer);
            }
            catch (Exception exp) {
                var output = new StringBuilder();
                // Message exceptions keep their text unescaped (allowHTML true). Session
                // exceptions clear the session and show a fixed re-login text. A
                // ThreadAbortException is rethrown. Any other exception is logged and shown, with
                // its stack trace only when WebUtils.IsLocal.
                if (InternalUtils.GetIsMessageException(exp)) {  //自定义的异常
                    PrepareResponseErrorOutput(scriptContext, exp.Message, output, true);
                } else if (InternalUtils.GetIsSessionException(exp)) { //会话丢失异常          
                    scriptContext.Session.Clear();
                    PrepareResponseErrorOutput(scriptContext, "会话已失效,产品已升级，请按F5刷新或重新登录后才能继续使用!", output);
                } else if ((exp is ThreadAbortException) == false) {
                    PrepareResponseErrorOutput(scriptContext, (WebUtils.IsLocal ? exp.Message + "\r\n" + exp.StackTrace : exp.Message), output);
                    InternalUtils.LogError("页面请求出错", exp, context.Request, context.Session);
                } else {
                    throw;
                }
                await DoResponseWrite(context, response, output);
            }
            finally {
                // Runs on every path, including the early return after a failed controller and the
                // rethrow.
                scriptContext.Dispose();
                scriptContext = null;
            }
        }

        static async Task DoResponseWrite(HttpContext context, HttpResponse response, StringBuilder buffer) {
            // This overwrites the content type InitResponse chose, including text/plain for async
            // requests, because the body below is always UTF-8.
            response.ContentType = "text/html; charset=utf-8";
            response.Headers.CacheControl = "no-transform";//输出文本流的时候，指定为文本流，不会被代理服务器进行加工处理，比如压缩
            // Gzip is used only when the application setting enables it and
            // ResourceMiddleware.IsCompressionEnabled accepts this request. In that case the whole
            // buffer is encoded to UTF-8 bytes first.
            if (GalbeniaWebSection.ApplicationSettings.EnableCompression && ResourceMiddleware.IsCompressionEnabled(context, true)) {
                response.Headers.ContentEncoding = "gzip";
                // The true argument leaves the response body stream open. Disposing the GZipStream
                // at the end of the using block completes the compressed data.
                await using (var gzipStream = new System.IO.Compression.GZipStream(context.Response.Body, System.IO.Compression.CompressionMode.Compress, true)) {
                    var byteData = Encoding.UTF8.GetBytes(buffer.ToString());
                    await gzipStream.WriteAsync(byteData, 0, byteData.Length);
                    await gzipStream.FlushAsync();

                }
            } else {
                await context.Response.WriteAsync(buffer.ToString());
            }
        }

        /// <summary>
        /// For non-async requests, a registered IExceptionFriendly renders the error, and its
        /// message is always HTML-encoded whatever allowHTML says. Without one, the built-in block
        /// is used. Async requests get PageTag's async error block. In those last two cases,
        /// allowHTML decides whether the message goes in raw or encoded.
        /// </summary>
        static void PrepareResponseErrorOutput(ScriptContext scriptContext, string responseError, StringBuilder output, bool allowHTML = false) {
            if (scriptContext.IsAsyncRequest == false) {
                var exceptionFriendly = App.ResolveDefault<IExceptionFriendly>();
                if (exceptionFriendly != null) {
                    output.Append(exceptionFriendly.GetHtml(scriptContext, System.Net.WebUtility.HtmlEncode(responseError)));
                    return;
                }
                string errorCss = scriptContext.PageInfo.GetGalbeniaWebResourceUrl("skins/error.css");
                // {0} is the error stylesheet URL, {1} is the message and {2} is
                // Settings.CustomHelpHTML, which is inserted as given.
                string errorHtml = string.Format(@"<link type='text/css' rel='stylesheet' href='{0}'>
                                      <div class='ErrorCaption'>操作失败，请刷新后重试！如果重试不能解决问题，请将以下错误信息反馈给我们</div>
                                      <div class='ErrorException'>
                                       <pre><p><span class='ErrorTitle'>错误信息:</span>{1}</p></pre>
                                      <div class='CustomHelper'>{2}</div>
                                      </div>", errorCss, allowHTML ? responseError : System.Net.WebUtility.HtmlEncode(responseError), Settings.CustomHelpHTML);
                output.Append(errorHtml);
            } else {
                PageTag.PrepareAsyncPageErrorBlock(output, allowHTML ? responseError : System.Net.WebUtility.HtmlEncode(responseError));
            }
        }

        /// <summary>
        /// Called after a successful controller run and again by EndResponse. Non-async pages also
        /// get the P3P check here.
        /// </summary>
        static void InitResponse(HttpResponse response, ScriptContext scriptContext) {
            response.Headers["Cache-Control"] = "no-store, no-cache, must-revalidate, max-age=0";

            if (scriptContext.IsAsyncRequest) {
                response.ContentType = "text/plain; charset=" + GalbeniaWebSection.ApplicationSettings.DefaultEncodingName;
            } else {
                response.ContentType = "text/html; charset=" + GalbeniaWebSection.ApplicationSettings.DefaultEncodingName;
                CheckAddP3PHeader(response);
            }
            // Clears Content-Encoding; DoResponseWrite later sets it to "gzip" when compressing.
            response.Headers.Remove("Content-Encoding");
            AjaxMiddleware.AddRequestIDHeader(response);
        }

        /// <summary>
        /// Wraps the out-parameter overload and acts on a false result. A redirect takes priority
        /// over an error message. When neither is set, nothing is written apart from the optional
        /// P3P header. The return value is passed through unchanged.
        /// </summary>
        internal static bool InvokeController(ScriptContext scriptContext, HttpResponse response) {
            string responseRedirect, responseError;
            bool allowHTML;
            bool ret = InvokeController(scriptContext, out responseRedirect, out responseError, out allowHTML);
            if (!ret) {
                CheckAddP3PHeader(response);
                if (responseRedirect != null) {
                    if (!scriptContext.IsAsyncRequest) {
                        // Passing false as the second argument gives a temporary (302) redirect
                        // rather than a permanent one.
                        response.Redirect(responseRedirect, false);
                        return ret;
                    }
                    response.Redirect(responseRedirect, false);
                } else if (responseError != null) {
                    EndResponse(response, scriptContext, responseError, allowHTML);
                }
            }
            return ret;
        }
        /// <summary>
        /// Adds the header only when Settings.AddP3PHeader is set. It applies to normal page
        /// responses and to every failed controller outcome.
        /// </summary>
        static void CheckAddP3PHeader(HttpResponse response) {
            if (Settings.AddP3PHeader) {
                response.Headers["P3P"] = "CP=CAO PSA OUR";
            }
        }
        /// <summary>
        /// Writes the error body before returning, so an exception thrown inside this method
        /// reaches the caller.
        /// </summary>
        static void EndResponse(HttpResponse response, ScriptContext scriptContext, string responseError, bool allowHTML) {
            // When utf8Clear is false, the full error page or async error block is written with
            // the usual InitResponse headers. When it is true, only the HTML-encoded message is
            // sent as text/plain with no-cache headers. Both writes block synchronously because
            // this method is not async.
            AjaxMiddleware.InitResponseEncoding(scriptContext.HttpContext, out var utf8Clear, out var jsonClear);
            if (!utf8Clear) {
                InitResponse(response, scriptContext);
                var output = new StringBuilder();
                PrepareResponseErrorOutput(scriptContext, responseError, output, allowHTML);
                response.WriteAsync(output.ToString()).GetAwaiter().GetResult();
            } else {
                response.Headers["Cache-Control"] = "no-cache, no-store, must-revalidate";
                response.Headers["Pragma"] = "no-cache";
                response.Headers["Expires"] = "0";
                response.ContentType = "text/plain";
                response.WriteAsync(System.Net.WebUtility.HtmlEncode(responseError)).GetAwaiter().GetResult();
            }

        }

        /// <summary>
        /// Runs entirely under scriptCacheLock. With debugging enabled, a local file is tried
        /// first. If none is found, the embedded resource "assemblyName/pageName" is loaded. For
        /// example, "Shop" and "Order.gspx" give "Shop/Order.gspx". A controller implementing
        /// IDynamicGspxConfig rewrites the XML before it is parsed.
        /// </summary>
        internal static IScript CompileScript(ScriptContext scriptContext, IWebHostEnvironment env) {
            var controllerTypeName = scriptContext.PageInfo.ControllerName;
            IScript compiledScript = null;
            lock (scriptCacheLock) {
                var assemblyName = scriptContext.PageInfo.AssemblyName;
                var pageName = scriptContext.PageInfo.PageName;
                Parser parser = new Parser(env);
                parser.Context = scriptContext;
                if (scriptContext.IsDebuggingEnabled) {
                    compiledScript = ParseScript(scriptContext, compiledScript, assemblyName, pageName, parser);
                }

                if (compiledScript == null) {
                    string filename = assemblyName + "/" + pageName;  //本方法通过服务器内置组件已经实现本地或ClikcOnce的资源
                    // The page renderer stand-in shows a page whose template is not shipped from
                    // its controller alone; a page with neither is not found.
                    var pageContent = ResourceUtils.LoadResourceStream(ResourceUtils.GetAssembly(assemblyName), filename);
                    // A missing template with no controller throws. A missing template with a
                    // controller continues and parses an empty stream.
                    if (pageContent == null && scriptContext.PageInfo.Controller == null) {
                        ResourceMiddleware.ThrowUnknownResource(filename);
                    }
                    // Sets the parser's file name to the resource path after normalizing it
                    // through Url.
                    parser.Filename = new Url(filename).ToString();
                    IDynamicGspxConfig dynamicGspxConfig = null;
                    if (pageContent != null && scriptContext.PageInfo.Controller is IDynamicGspxConfig) {
                        dynamicGspxConfig = scriptContext.PageInfo.Controller as IDynamicGspxConfig;
                        // Build reads the resource through an XmlTextReader and returns the stream
                        // that is parsed next.
                        using (var reader = new XmlTextReader(pageContent)) {
                            pageContent = dynamicGspxConfig.Build(reader);
                        }
                    }
                    // Stream.Null gives an empty template for pages that exist only as a
                    // controller.
                    compiledScript = parser.Parse(pageContent ?? System.IO.Stream.Null);
                    compiledScript = compiledScript.Compile();
                }
            }
            return compiledScript;
        }

        /// <summary>
        /// When no local file exists, returns the script it was given (null from CompileScript), so
        /// the caller falls back to the embedded resource. Otherwise it parses either the file path
        /// or the IDynamicGspxConfig-built stream, and returns the compiled script.
        /// </summary>
        static IScript ParseScript(ScriptContext scriptContext, IScript script, string assemblyName, string pageName, Parser parser) {
            string fullLocalFilePath = ResourceMiddleware.GetLocalFilePath(assemblyName, pageName);
            if (fullLocalFilePath == null) {
                return script;
            }
            if (scriptContext.PageInfo.Controller is IDynamicGspxConfig) {
                using (var reader = new XmlTextReader(fullLocalFilePath)) {
                    using (var pageContent = ((IDynamicGspxConfig)scriptContext.PageInfo.Controller).Build(reader)) {
                        script = parser.Parse(pageContent);
                    }
                }
            } else {
                script = parser.Parse(fullLocalFilePath);
            }
            return script.Compile();
        }

        /// <summary>
        /// True means "go on rendering". A page with no controller type returns true at once. The
        /// steps run in this order: login check, instantiation, context and params set,
        /// registration on PageInfo, monitor BeforeScriptHandler, and Initialize. After that,
        /// cleanup and the monitor's closing calls run in finally. Then an error, a RedirectUrl or
        /// IsEnded each end the request.
        /// </summary>
        internal static bool InvokeController(ScriptContext scriptContext, out string responseRedirect, out string responseError, out bool allowHTML) {
            var controllerType = GetControlerType(scriptContext);
            responseRedirect = responseError = null;
            allowHTML = false;
            if (controllerType == null) {
                return true;
            }
            // The true argument makes a NeedLogin attribute on a base controller count as well.
            var needLogin = controllerType.IsDefined(typeof(NeedLoginAttribute), true);
            var loginValidationInfo = new LoginValidationInfo() { IsAjax = false, HttpContext = scriptContext.HttpContext, NeedLogin = needLogin, IsAsyncRequest = scriptContext.IsAsyncRequest, ScriptContext = scriptContext, ControllerType = controllerType };
            var result = Settings.ILoginChecker.CheckHasLogin(loginValidationInfo);
            // A null result from the login checker is treated as logged in.
            if (result != null && !result.IsLogin) {
                if (!scriptContext.IsAsyncRequest) {
                    if (!string.IsNullOrEmpty(result.ResponseRedirect)) {
                        responseRedirect = result.ResponseRedirect;
                    } else {
                        // For example, path "/a/b.gspx" with query "?id=1" gives "<converted login
                        // URL>?Redir=%2Fa%2Fb.gspx%3Fid%3D1".
                        responseRedirect = string.Format("{0}?Redir={1}", scriptContext.ConvertUrl(LoginPageInfo.LoginPageUrl), System.Net.WebUtility.UrlEncode(scriptContext.Request.Path + scriptContext.Request.QueryString));
                    }
                } else {
                    // Async requests do not get a redirect. They get an error message instead,
                    // which defaults to a fixed re-login text.
                    responseError = result.ErrorInfo;
                    if (string.IsNullOrEmpty(responseError))
                        responseError = "会话已失效,请重新登录！";
                }

                return false;
            }
            // Activator needs a public parameterless constructor, and the cast fails unless the
            // type derives from Controller.
            var controller =(Controller)Activator.CreateInstance(controllerType);
            // DealGspxBuffer reads ServerResolve later. The attribute is checked without
            // inheritance.
            scriptContext.ServerResolve = controller.GetType().IsDefined(typeof(ResolveAttribute), false);

            controller.SetContext(scriptContext);
            var logItem = LogQueue.GetLogItem(scriptContext.HttpContext);
            // Params are applied before Initialize, so Initialize can read them.
            SetPageParams(scriptContext, controller, logItem);
            scriptContext.PageInfo.SetController(controller);

            Stopwatch logWatch = null;
            // The timer exists only when there is a log item. It covers BeforeScriptHandler and
            // Initialize and is read in finally.
            if (logItem != null)
                logWatch = Stopwatch.StartNew();

            string processDescription = string.Empty;

            try {
                if (Settings.IHttpHandlerMonitor != null) {
                    // A false result skips Initialize, but the finally block still runs. Unless
                    // cleanup or the monitor sets an error, the caller gets false with no redirect
                    // or error and writes nothing.
                    if (!Settings.IHttpHandlerMonitor.BeforeScriptHandler(controller, out processDescription)) {
                        return false;
                    }
                }
                // An AbortException thrown here is swallowed without logging, and execution
                // continues to the error, redirect and IsEnded checks below.
                controller.Initialize();
            }
            catch (AbortException)      ///常规异常直接在这里进行终止，无需日志记录
            {

            }
            catch (ThreadAbortException ) //线程取消
            { 
                return false;
            }
            catch (Exception exp) {
                // The error mapping matches DoProcessRequest's catch block. Only message
                // exceptions set allowHTML, so their text is written unescaped.
                if (InternalUtils.GetIsSessionException(exp)) { ///如果是会话超时
                    scriptContext.Session.Clear();
                    responseError = "会话已失效,产品已升级，请按F5刷新或重新登录后才能继续使用!";
                } else if (InternalUtils.GetIsMessageException(exp)) {
                    allowHTML = true;
                    responseError = exp.Message;
                } else {
                    responseError = exp.Message;
                    InternalUtils.LogError("页面初始化失败", exp, scriptContext.Request, scriptContext.Session);
                }
                return false;
            } finally {
                if (logItem != null) {
                    // logWatch is never null here, because it is created under the same logItem
                    // check.
                    logItem.BusinessElapsedMilliseconds = logWatch.ElapsedMilliseconds;
                }
                try {
                    ///负责控制器清理
                    InternalUtils.CheckDispose(controller, "Initialize");
                }
                catch (Exception exp) {
                    // A cleanup failure overwrites any earlier responseError. Because this runs in
                    // finally, it can turn a successful Initialize into a false return through the
                    // check after the finally block.
                    responseError = WebUtils.IsLocal ? exp.Message + "\r\n" + exp.StackTrace : exp.Message;
                    InternalUtils.LogError("页面初始化失败", exp, scriptContext.Request, scriptContext.Session);
                }

                if (Settings.IHttpHandlerMonitor != null) {
                    try {
                        // These monitor calls run even when BeforeScriptHandler returned false or
                        // Initialize threw.
                        string handleDescription = Settings.IHttpHandlerMonitor.AfterScriptHandler();
                        Settings.IHttpHandlerMonitor.SummaryProcess(processDescription, handleDescription, controller.HttpContext);
                    }
                    catch (Exception exp) ///在措施异常的情况下，记录日志
                    {
                        if (InternalUtils.GetIsSessionException(exp)) { ///如果是会话超时
                            scriptContext.Session.Clear();
                            responseError = "会话已失效,产品已升级，请按F5刷新或重新登录后才能继续使用!";
                        } else {
                            responseError = WebUtils.IsLocal ? exp.Message + "\r\n" + exp.StackTrace : exp.Message;
                            InternalUtils.LogError("IHttpHandlerMonitor.AfterScriptHandler失败", exp, scriptContext.Request, scriptContext.Session);
                        }
                    }
                }
            }
            // This catches errors set only in the finally block, after an otherwise successful
            // Initialize.
            if (!string.IsNullOrEmpty(responseError)) {
                return false;
            }

            // The controller's RedirectUrl is converted with ConvertUrl and becomes a redirect in
            // the wrapper overload.
            var redirectUrl = controller.RedirectUrl;
            if (!string.IsNullOrEmpty(redirectUrl)) {
                responseRedirect = scriptContext.ConvertUrl(redirectUrl);
                return false;
            }
            // An ended controller stops rendering with no redirect and no error text.
            if (controller.IsEnded) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Takes params from InternalUtils.GetPageParams or, when that is empty, from the
        /// "__Params" request entry, and deserializes them as JSON into a dictionary. When both
        /// sources are empty, the controller gets no params and no converter.
        /// </summary>
        private static void SetPageParams(ScriptContext scriptContext, Controller controller, LogItem logItem) {
            string paramsStr = InternalUtils.GetPageParams(scriptContext.Request);

            if (string.IsNullOrEmpty(paramsStr) && scriptContext.RequestParams != null && scriptContext.RequestParams.ContainsKey("__Params")) {
                paramsStr = scriptContext.RequestParams["__Params"].ToString();
            }

            if (!string.IsNullOrEmpty(paramsStr)) {
                var parser = JavaScriptSerializer.CreateInstance();
                // Registers a converter bound to the same serializer under "pageParams" before the
                // params are set.
                controller.SetObjectConverter(new ParamsConverter(parser, "pageParams"));
                var paramsValue = (IDictionary<string, object>)parser.DeserializeObject(paramsStr);
                //Galbenia3X前台带入的参数加上单引号，视为typedLiteral类型。经判断如果Controller未打过NotQuoParams标记并且后续查询类action尚未执行，则替换单引号
                if (!controller.GetType().IsDefined(typeof(NotQuoParamsAttribute), false) && QuoteReplacer.IsGalbenia3RequestQuote && paramsValue != null && paramsValue.Any()) {
                    paramsValue = QuoteReplacer.ReplaceSingleQuotes(paramsValue);
                }
                // When request logging is active, the log item records the path and the formatted
                // params.
                if (logItem != null) {
                    logItem.Url = scriptContext.Request.Path;
                    logItem.Params = InternalUtils.FormatPageParams(paramsValue);
                }
                controller.SetPageParams(paramsValue);
            }
        }


        internal static async Task RunScript(ScriptContext scriptContext, HtmlTextWriter writer, IWebHostEnvironment env) {
            // Compilation holds the shared lock, but Run happens after the lock is released, so
            // different requests can render at the same time.
            var doc = CompileScript(scriptContext, env);
            await doc.Run(scriptContext, writer);
            doc.Dispose();

        }
        static void InitSqlDebug(HttpContext context) {
            DoInitSqlDebug(context, "DebugSql", "__DebugSql");
        }
        /// <summary>
        /// Only when WebUtils.IsLocal: "DebugSql=1" stores true under "__DebugSql" in the session,
        /// and "DebugSql=0" removes it. Any other value, or no value, leaves the session unchanged.
        /// </summary>
        static void DoInitSqlDebug(HttpContext context, string queryStringKey, string sessionKey) {
            if (WebUtils.IsLocal) {
                string value = context.Request.Query[queryStringKey];
                if (value != null) {
                    if ("1" == value) {
                        context.Session.SetValue(sessionKey, true);
                    } else if ("0" == value) {
                        context.Session.Remove(sessionKey);
                    }
                }
            }
        }

        static Type GetControlerType(ScriptContext scriptContext) {
            var controleName = scriptContext.PageInfo.ControllerName;
            // The lookup ignores case and returns null instead of throwing when the type is not
            // found.
            Type type = ResourceUtils.GetAssembly(scriptContext.PageInfo.AssemblyName).GetType(controleName, false, true);
            // A registered IScriptController may replace the type based on the name and the
            // request.
            var serviceDefault = App.GetServiceDefault<IScriptController>("");
            if (serviceDefault != null) {
                type = serviceDefault.GetControllerType(controleName, type, scriptContext.Request);
            }
            // 修复大写名称文件名称与controller返回的名称不一致，loader无法找到之间生成的编译文件
            if (type != null && controleName != type.FullName) {
                ///在asp.net运行环境下，如果类名和创建的类型全名称不一致，脚本库可能没法进行缓存查找
                controleName = type.FullName;
                // PageInfo takes the type's exact full name. For example, "shop.ordercontroller"
                // resolving to Shop.OrderController is renamed to "Shop.OrderController".
                scriptContext.PageInfo.SetControllerName(type.FullName);
            }
            return type;
        }
        /// <summary>
        /// GetGspxCache fills sb. For ServerResolve controllers, the content is embedded in a new
        /// PageTag's init script and the page is rendered into the buffer. On the client,
        /// PageRequestEx parses the content, alerts on an error, and otherwise calls
        /// form.serverResolvePageLoaded. Without ServerResolve, the content is appended as is.
        /// </summary>
        static async Task DealGspxBuffer(HttpResponse response, ScriptContext scriptContext, StringBuilder buffer) {
            var sb = new StringBuilder();
            GspxResolveHandler.GetGspxCache(response, scriptContext, sb);
            if (scriptContext.ServerResolve) {
                var page = new PageTag() {
                    Title = "欢迎访问...",
                    Context = scriptContext
                };
                // The cached content is placed into the script text through
                // JavaScriptSerializer.SerializeInternal.
                page.AddInitScript(string.Format(@"
                            var pageEx = new Sys.Net.PageRequestEx(true);
                            var gspxString = '{0}';
                            var delta = pageEx._parseReply(gspxString, true);", Galbenia.Web.Ajax.JavaScriptSerializer.SerializeInternal(sb.ToString())));
                page.AddInitScript(@"
                            if (delta.error) {
                                var error = Sys.Net.WebServiceProxy.formatWebServiceFailedServerError(delta.error);
                                $common.alert(error);
                            } else {
                                var delegateSuccess = Function.createDelegate(form, form.serverResolvePageLoaded);
                                pageEx._doSuccess(delegateSuccess, delta);
                            }");
                HtmlTextWriter writer = new HtmlTextWriter(buffer, true);
                await page.DoRenderPage(writer);
            } else {
                buffer.Append(sb);
            }
        }
    }


}
