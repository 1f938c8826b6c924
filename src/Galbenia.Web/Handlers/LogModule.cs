/*
 * Times each request and queues one web log entry for requests that run at least the configured
 * threshold. BeginRequest starts a stopwatch, creates the item, hands it to LogQueue and wraps the
 * response filter with ResponseSniffer; PostRequestHandlerExecute adds user and session data;
 * EndRequest fills the remaining fields, adds a request ID header and enqueues the item. The
 * handlers share the instance fields watch and logItem, relying on ASP.NET running one request at
 * a time per module instance. Errors inside each handler are logged and swallowed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using Galbenia.Common;
using Galbenia.Logging;
using Galbenia.Web.ApplicationConfig;
using Galbenia.Web.Common;
using Galbenia.Web.Extensions.Logging;

namespace Galbenia.Web.Handlers
{
    /// <summary>
    /// WEB日志
    /// </summary>
    public class LogModule : IHttpModule
    {
        /// <summary>
        /// Milliseconds; faster requests are not logged. Starts at 5000, and RefreshLogModuleConfig
        /// replaces it using 0 as the fallback passed to GetConfig, which lets every timed request
        /// through.
        /// </summary>
        private static int LogWebElapsedThreshold;

        static LogModule()
        {
            LogWebElapsedThreshold = 5 * 1000; // default value
        }

        #region private var
        /// <summary>
        /// Set in DoBeginRequest and read by the later handlers; IsSaveRequestLog nulls both for
        /// skipped requests so the end handler returns early.
        /// </summary>
        private Stopwatch watch = null;
        private WebLogItem logItem = null;
        #endregion

        /// <summary>
        /// 重新加载IIS上的Carpa.Web.Extensions配置
        /// </summary>
        public static void RefreshLogModuleConfig()
        {
            LogWebElapsedThreshold = GalbeniaConfig.GetConfig<int>("SysConfig.LogConfig.LogWebElapsedThreshold", 0);
        }

        void IHttpModule.Dispose()
        {

        }

        /// <summary>
        /// Wires the begin, post-handler and end events to the handlers below and starts LogWriter;
        /// ASP.NET calls Init for each HttpApplication instance it creates.
        /// </summary>
        void IHttpModule.Init(HttpApplication app)
        {
            app.BeginRequest += new EventHandler(this.DoBeginRequest);
            app.PostRequestHandlerExecute += new EventHandler(this.DoPostRequest);
            app.EndRequest += new EventHandler(this.DoEndRequest);

            LogWriter.Start();
        }

        private void DoBeginRequest(object sender, EventArgs e)
        {
            HttpApplication app = sender as HttpApplication;
            HttpContext context = app.Context;
            HttpRequest request = context.Request;

            try
            {
                #region ignore log
                if (!LogQueue.LogDbEnabled)
                    return;

                if (!IsSaveRequestLog(request))
                    return;
                #endregion

                watch = Stopwatch.StartNew();

                logItem = new WebLogItem();
                logItem.DateTime = DateTime.Now;
                logItem.RequestBytes = request.ContentLength;
                logItem.Domain = request.Url.Authority;
                logItem.Server = Dns.GetHostName();

                LogQueue.SetLogItem(context, logItem);

                // Wrapping the existing filter keeps any earlier filter in the chain while copying
                // the output for GetResponseBytes.
                context.Response.Filter = new ResponseSniffer(context.Response.Filter);
            }
            catch (Exception ex)
            {
                try
                {
                    Log.ErrorText("[DoBeginRequest] " + request.RawUrl, ex);
                }
                catch (Exception)
                {

                }
            }
        }

        private void DoPostRequest(object sender, EventArgs e)
        {
            HttpApplication app = sender as HttpApplication;
            HttpContext context = app.Context;
            HttpSessionState session = context.Session;
            HttpRequest request = context.Request;

            try
            {
                if (!LogQueue.LogDbEnabled || logItem == null)
                    return;

                // Without a session, a POST still takes its session ID from the ASP.NET_SessionId
                // cookie if present; other methods leave SessionId unset.
                if (session != null)
                {
                    object uid = session[LogQueue.LogSessionUserIdKey];
                    // A missing user ID is stored as an empty string, which is what
                    // LogQueue.CanWrittenLog later receives.
                    logItem.UserId = (uid == null ? string.Empty : uid.ToString());

                    logItem.SessionId = session.SessionID;

                    LogQueue.LogSessionVar(logItem, session);
                }
                else
                {
                    if (request.HttpMethod == "POST")
                    {
                        HttpCookie cookie = request.Cookies["ASP.NET_SessionId"];
                        if (cookie != null)
                        {
                            logItem.SessionId = cookie.Value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    Log.Error("[DoPostRequest] " + request.RawUrl, ex);
                }
                catch (Exception)
                {

                }
            }
        }

        private void DoEndRequest(object sender, EventArgs e)
        {
            HttpApplication app = sender as HttpApplication;
            HttpContext context = app.Context;
            HttpRequest request = context.Request;
            HttpResponse response = context.Response;

            try
            {
                #region ignore log
                if (!LogQueue.LogDbEnabled || logItem == null || watch == null)
                {
                    return;
                }

                // Reset stops and zeroes the stopwatch. With a threshold of 5000, a request that
                // took 1200 ms is dropped below.
                long elapsedTime = watch.ElapsedMilliseconds;
                watch.Reset();

                if (elapsedTime < LogWebElapsedThreshold)
                    return;

                if (!LogQueue.CanWrittenLog(logItem.UserId))
                    return;

                // Url and Params keep values already set on the item; the other fields are
                // overwritten from the finished request.
                if (logItem.Url == null)
                    logItem.Url = request.Path;

                if (logItem.Params == null)
                    logItem.Params = GetRequestParams(request);

                logItem.QueryString = request.QueryString.ToString();
                logItem.EndDateTime = DateTime.Now;
                logItem.Referrer = request.UrlReferrer != null ? request.UrlReferrer.AbsoluteUri : null;
                logItem.ElapsedMilliseconds = elapsedTime <= 0 ? 0 : elapsedTime;
                logItem.IsError = (context.Error != null);
                logItem.HostName = request.UserHostName;
                // An error recorded on the context is logged as status 500 whatever the response
                // code was.
                logItem.Status = (logItem.IsError ? 500 : response.StatusCode);
                logItem.ContentType = response.ContentType;
                logItem.Browser = request.UserAgent;
                logItem.ProcessId = GetCurrentProcessId();
                logItem.ThreadId = GetCurrentThreadId();
                logItem.IPAddress = WebUtils.GetIP();
                #endregion

                AddHeader(response);

                GetResponseBytes(response);

                LogQueue.Add(logItem);
            }
            catch (Exception ex)
            {
                try
                {
                    Log.Error("[DoEndRequest] " + request.RawUrl, ex);
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Sends the request ID back only when client logging is on, the item has a non-blank ID
        /// and the request had no error; any exception from AddHeader is ignored.
        /// </summary>
        private void AddHeader(HttpResponse response)
        {
            if (LogQueue.SaveClientLog && !string.IsNullOrWhiteSpace(logItem.RequestId) && !logItem.IsError)
            {
                try
                {
                    response.AddHeader("GalbeniaRequestID", logItem.RequestId.ToString());
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Decodes the recorded output with StreamReader and stores the number of decoded
        /// characters as ResponseBytes; when the filter is not a ResponseSniffer the value is left
        /// unchanged.
        /// </summary>
        private void GetResponseBytes(HttpResponse response)
        {
            try
            {
                ResponseSniffer responseStream = response.Filter as ResponseSniffer;
                if (responseStream == null)
                    return;
                StreamReader reader = new StreamReader(new MemoryStream(responseStream.RecordStream.ToArray()));
                string output = reader.ReadToEnd();
                logItem.ResponseBytes = output.Length;
            }
            catch (Exception ex)
            {
                Log.ErrorText(string.Format("[GetResponseBytes] {0}", logItem.Url), ex);
            }
        }

        /// <summary>
        /// Skips the client speed endpoint, "/js" path info and .axd resources unless resource
        /// logging is on, and any request whose executing path has no extension; skipped requests
        /// also clear watch and logItem.
        /// </summary>
        private bool IsSaveRequestLog(HttpRequest request)
        {
            #region ignore log
            string extension = request.CurrentExecutionFilePathExtension;
            string pathInfo = request.PathInfo;

            if ((pathInfo == "/_LogGalbeniaClientSpeed") ||
                ((pathInfo == "/js" || extension == ".axd") && !LogQueue.SaveResourceLog) ||
                extension == "")
            {
                logItem = null;
                watch = null;
                return false;
            }
            #endregion
            return true;
        }

        /// <summary>
        /// Path info and query string, each followed by a space, e.g. "/save" and "a=1" give "/save
        /// a=1 "; empty when neither is present.
        /// </summary>
        private string GetRequestParams(HttpRequest request)
        {
            StringBuilder sb = new StringBuilder();
            if (!StringUtils.IsEmpty(request.PathInfo)) sb.AppendFormat("{0} ", request.PathInfo);
            if (request.QueryString.Count > 0) sb.AppendFormat("{0} ", request.QueryString.ToString());
            return sb.ToString();
        }

        /// <summary>
        /// Falls back to 0 after logging any failure, as GetCurrentThreadId does too.
        /// </summary>
        private static int GetCurrentProcessId()
        {
            try
            {
                return Process.GetCurrentProcess().Id;
            }
            catch (Exception ex)
            {
                Log.Error("GetCurrentProcessId", ex);
                return 0;
            }
        }

        private static int GetCurrentThreadId()
        {
            try
            {
                return Thread.CurrentThread.ManagedThreadId;
            }
            catch (Exception ex)
            {
                Log.Error("GetCurrentThreadId", ex);
                return 0;
            }
        }
    }
}
