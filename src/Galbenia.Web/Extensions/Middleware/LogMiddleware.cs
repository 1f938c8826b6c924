/*
 * Times each HTTP request passing through the ASP.NET Core pipeline and queues a web log entry for
 * requests that are slow enough and not filtered out. InvokeAsync creates one Stopwatch and one
 * WebLogItem per request and passes them through three stages: DoBeginRequest before the next
 * middleware, DoPostRequest after it finishes, and DoEndRequest in a finally block. The begin
 * stage registers the item with LogQueue for the current HttpContext, and the end stage only
 * queues it if LogQueue still returns that same instance. The elapsed-time threshold is a static
 * value shared by all instances and can be reloaded from configuration.
 */
using Galbenia.Web.Extensions.Logging;
using Galbenia.Web.Common;
using Galbenia.Web.ApplicationConfig;
using Galbenia.Common;

using Microsoft.AspNetCore.Http;
using Galbenia.Logging;
using System.Net;
using System.Diagnostics;
using System.Threading.Tasks;
using System;
using Microsoft.Extensions.Primitives;

namespace Galbenia.Web.Extensions.Middleware
{
    public class LogMiddleware
    {
        /// <summary>
        /// Minimum elapsed milliseconds a request needs before it is logged; it starts at 5000 and
        /// is shared by every middleware instance.
        /// </summary>
        private static int LogWebElapsedThreshold = 5000;

        /// <summary>
        /// Reloads the threshold from configuration; if the key is missing the fallback is 0, so
        /// every timed request then passes the threshold check.
        /// </summary>
        public static void RefreshLogModuleConfig()
        {
            LogWebElapsedThreshold = GalbeniaConfig.GetConfig<int>("SysConfig.LogConfig.LogWebElapsedThreshold", 0);
        }

        private readonly RequestDelegate _next;
        public LogMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        /// <summary>
        /// DoPostRequest runs only when the rest of the pipeline completes without throwing, while
        /// DoEndRequest runs in the finally block either way, followed by LogWriter.Start().
        /// </summary>
        public async Task InvokeAsync(HttpContext context)
        {
            Stopwatch watch = Stopwatch.StartNew();
            WebLogItem logItem = new WebLogItem();
            DoBeginRequest(context, watch, logItem);
            try
            {
                await _next(context);

                DoPostRequest(context, watch, logItem);
            }
            catch (Exception ex)
            {
            }
            finally
            {
                DoEndRequest(context, watch, logItem);
                LogWriter.Start();

                watch = null;
                logItem = null;
            }
        }

        /// <summary>
        /// Stores the start time, request size, host and server name on the item and registers it
        /// with LogQueue. If logging is disabled or the path is filtered, the item is never
        /// registered, which later makes DoEndRequest skip it.
        /// </summary>
        private void DoBeginRequest(HttpContext context, Stopwatch watch, WebLogItem logItem)
        {
            var request = context.Request;

            try
            {
                if (!LogQueue.LogDbEnabled)
                {
                    return;
                }

                if (!this.IsSaveRequestLog(request, watch, logItem))
                {
                    return;
                }


                logItem.DateTime = DateTime.Now;
                logItem.RequestBytes = request.ContentLength.GetValueOrDefault();
                logItem.Domain = request.Host.ToString();
                logItem.Server = Dns.GetHostName();

                LogQueue.SetLogItem(context, logItem);
            }
            catch (Exception ex)
            {
                // The error log call is itself wrapped so that a failure while logging cannot
                // escape into the request.
                try
                {
                    Log.ErrorText("[DoBeginRequest] " + request.Path + request.QueryString.ToString(), ex);
                }
                catch (Exception ex2)
                {
                }
            }
        }

        /// <summary>
        /// Fills in user and session details after the downstream middleware has run.
        /// </summary>
        private void DoPostRequest(HttpContext context, Stopwatch watch, WebLogItem logItem)
        {
            var session = context.Session;
            var request = context.Request;

            try
            {
                if (!LogQueue.LogDbEnabled || logItem == null)
                {
                    return;
                }

                if (session != null)
                {
                    // The user id comes from the session key named by
                    // LogQueue.LogSessionUserIdKey; a blank key name or blank value leaves UserId
                    // as an empty string.
                    string userId = string.IsNullOrWhiteSpace(LogQueue.LogSessionUserIdKey) ? null : session.GetString(LogQueue.LogSessionUserIdKey);
                    logItem.UserId = string.IsNullOrWhiteSpace(userId) ? string.Empty : userId.ToString();
                    logItem.SessionId = session.Id;
                    LogQueue.LogSessionVar(logItem, session);
                }
                else if (request.Method == "POST")
                {
                    string sid = request.Cookies[WebUtils.CookieName];
                    if (sid != null)
                    {
                        logItem.SessionId = sid ?? string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    Log.Error("[DoPostRequest] " + request.Path + request.QueryString.ToString(), ex);
                }
                catch (Exception ex2)
                {
                }
            }
        }

        /// <summary>
        /// Completes the item with timing, response and client details and adds it to LogQueue.
        /// </summary>
        private void DoEndRequest(HttpContext context, Stopwatch watch, WebLogItem logItem)
        {
            var request = context.Request;
            var response = context.Response;

            try
            {
                // The identity check means only the exact item registered by DoBeginRequest for
                // this context is logged.
                if (!LogQueue.LogDbEnabled || LogQueue.GetLogItem(context) != logItem || watch == null)
                {
                    return;
                }

                // For example, with the default threshold of 5000, a request that took 1200 ms is
                // dropped here and one that took 6300 ms continues.
                var elapsedTime = watch.ElapsedMilliseconds;
                watch.Reset();
                if (elapsedTime < LogWebElapsedThreshold)
                {
                    return;
                }

                if (!LogQueue.CanWrittenLog(logItem.UserId))
                {
                    return;
                }


                if (logItem == null)
                {
                    return;
                }

                if (logItem.Url == null)
                {
                    logItem.Url = request.Path;
                }

                if (logItem.Params == null)
                {
                    logItem.Params = GetRequestParams(request);
                }

                logItem.QueryString = request.QueryString.ToString();

                logItem.EndDateTime = DateTime.Now;
                logItem.Referrer = context.Request.Headers["Referer"];
                logItem.ElapsedMilliseconds = elapsedTime > 0 ? elapsedTime : 0;

                // Any 4xx or 5xx status counts as an error, and the Status set below then records it as 500.
                // For example, a 404 is stored with Status 500.
                logItem.IsError = context.Response.StatusCode >= 400;
                // Tries a reverse DNS lookup of the client address and stores the IP text as
                // HostName if the lookup throws.
                var remoteIpAddress = context.Connection.RemoteIpAddress;
                if (remoteIpAddress != null)
                {
                    try
                    {
                        var hostName = Dns.GetHostEntry(remoteIpAddress);
                        logItem.HostName = hostName.HostName;
                    }
                    catch
                    {
                        logItem.HostName = remoteIpAddress.ToString();
                    }

                }


                logItem.Status = logItem.IsError ? 500 : response.StatusCode;
                logItem.ContentType = response.ContentType;
                logItem.Browser = request.Headers["User-Agent"];
                logItem.ProcessId = GetCurrentProcessId();
                logItem.ThreadId = GetCurrentThreadId();
                logItem.IPAddress = WebUtils.GetIP();


                // Header and response size are recorded before the item is queued, so both appear
                // in the queued entry.
                AddHeader(response, watch, logItem);
                GetResponseBytes(response, watch, logItem);


                LogQueue.Add(logItem);
            }
            catch (Exception ex)
            {
                try
                {
                    Log.Error("[DoEndRequest] " + request.Path + request.QueryString.ToString(), ex);
                }
                catch (Exception ex2)
                {
                }
            }
        }

        /// <summary>
        /// Adds the request id as a GalbeniaRequestID response header only when client logging is
        /// on, a request id is present and the request is not an error.
        /// </summary>
        private void AddHeader(HttpResponse response, Stopwatch watch, WebLogItem logItem)
        {
            if (!LogQueue.SaveClientLog ||
                                string.IsNullOrWhiteSpace(logItem.RequestId) ||
                                logItem.IsError
                                )
            {
                return;
            }

            try
            {
                response.Headers["GalbeniaRequestID"] = logItem.RequestId.ToString();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Measures the response only when the body stream is a ResponseSniffer. The value is the
        /// number of characters in the text decoded from the sniffer's recorded buffer, not a raw
        /// byte count.
        /// </summary>
        private void GetResponseBytes(HttpResponse response, Stopwatch watch, WebLogItem logItem)
        {
            try
            {
                var autoResponse = response.Body as ResponseSniffer;
                if (autoResponse == null)
                {
                    return;
                }

                var rs = autoResponse.RecordStream;
                string reader = new System.IO.StreamReader(new System.IO.MemoryStream(rs.GetBuffer())).ReadToEnd();
                logItem.ResponseBytes = reader.Length;
            }
            catch (Exception ex)
            {
                Log.ErrorText(string.Format("[GetResponseBytes] {0}", logItem.Url), ex);
            }
        }

        /// <summary>
        /// Returns false for the client-speed path base, for extensionless paths, and for "/js"
        /// path base or ".axd" resources when LogQueue.SaveResourceLog is off. For example,
        /// "/home/index" has no extension and is skipped, while "/report.aspx" is kept.
        /// </summary>
        private bool IsSaveRequestLog(HttpRequest request, Stopwatch watch, WebLogItem logItem)
        {
            var ext = System.IO.Path.GetExtension(request.Path);

            var pb = request.PathBase.ToString();
            if (pb == "/_LogGalbeniaClientSpeed" || ((pb == "/js"
                                || ext == ".axd") && !LogQueue.SaveResourceLog || ext == ""
                                ))
            {
                logItem = null;
                watch = null;

                return false;
            }

            return true;
        }

        /// <summary>
        /// Joins the path base and the query string, each followed by a space. For example, path
        /// base "/api" with query "?a=1" gives "/api ?a=1 ".
        /// </summary>
        private string GetRequestParams(HttpRequest request)
        {
            var sb = new System.Text.StringBuilder();

            if (!StringUtils.IsEmpty(request.PathBase.ToString()))
            {
                sb.AppendFormat("{0} ", request.PathBase.ToString());
            }

            if (request.Query.Count > 0)
            {
                sb.AppendFormat("{0} ", request.QueryString.ToString());
            }


            return sb.ToString();
        }

        /// <summary>
        /// Returns 0 if the process id cannot be read, after logging the error.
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
            }

            return 0;
        }

        /// <summary>
        /// Returns 0 if the managed thread id cannot be read, after logging the error.
        /// </summary>
        private static int GetCurrentThreadId()
        {
            try
            {
                return System.Threading.Thread.CurrentThread.ManagedThreadId;
            }
            catch (Exception ex)
            {
                Log.Error("GetCurrentThreadId", ex);
            }

            return 0;
        }

    }
}
