/*
 * Shared helpers for page and Ajax handling: the configured response encoding, disposing a target
 * after a call, deciding whether an exception is logged, reading and formatting page parameters,
 * and writing error logs. Exceptions from reflection calls are examined through one
 * TargetInvocationException layer, so the inner exception is what gets classified and logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Galbenia.Logging;
using Galbenia.Web.Configuration;
using Galbenia.Web.Exceptions;
using Microsoft.AspNetCore.Http;

namespace Galbenia.Web.Common
{
    /// <summary>
    /// 页面与 Ajax 处理共用的工具
    /// </summary>
    internal static class InternalUtils
    {
        /// <summary>
        /// The encoding is looked up by its configured name on every access, and a name the
        /// platform doesn't know throws.
        /// </summary>
        public static Encoding DefaultEncoding => Encoding.GetEncoding(GalbeniaWebSection.ApplicationSettings.DefaultEncodingName);

        /// <summary>
        /// 调用结束后释放页面或服务对象
        /// </summary>
        public static void CheckDispose(object target, string methodName)
        {
            (target as IDisposable)?.Dispose();
        }

        /// <summary>
        /// 提示类异常、会话失效和不要求记日志的自定义异常不记日志
        /// </summary>
        public static bool NeedLog(Exception ex)
        {
            // A custom exception that opts out of logging is excluded before the other checks run.
            if (Unwrap(ex) is Galbenia.Exceptions.ICustomException custom && !custom.IfWriteLog) return false;
            return !GetIsMessageException(ex) && !GetIsSessionException(ex);
        }

        public static bool GetIsMessageException(Exception ex)
        {
            // Only one TargetInvocationException layer is removed, so a message exception nested
            // deeper is not recognised.
            return Unwrap(ex) is MessageException;
        }

        /// <summary>
        /// 会话中存的值不能还原（产品升级后类型变了）
        /// </summary>
        public static bool GetIsSessionException(Exception ex)
        {
            // Unlike the other checks, this walks the whole inner-exception chain, so a
            // serialization error at any depth matches.
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                if (e is SerializationException || e is Newtonsoft.Json.JsonSerializationException)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 地址中的页面参数 __Params（JSON）
        /// </summary>
        public static string GetPageParams(HttpRequest request)
        {
            // A missing __Params gives null; repeated values come back joined with commas.
            return request.Query["__Params"];
        }

        public static string FormatPageParams(IDictionary<string, object> pageParams)
        {
            // Example: {a: 1, b: "x"} gives "a=1&b=x"; keys and values are written as they are,
            // without URL encoding.
            return pageParams == null ? string.Empty : string.Join("&", pageParams.Select(p => p.Key + "=" + p.Value));
        }

        public static void LogError(string title, Exception ex, HttpRequest request, ISession session)
        {
            // The message is the title followed by the request path and query string; a null
            // request leaves only the title.
            Log.Error(string.Format("{0} {1}{2}", title, request?.Path, request?.QueryString), Unwrap(ex));
        }

        private static Exception Unwrap(Exception ex)
        {
            // The inner exception is used only when it is present, so a TargetInvocationException
            // without one is returned as it is.
            return ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
        }
    }
}
