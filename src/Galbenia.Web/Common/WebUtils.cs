/*
 * Request helpers: site and cookie names, the app root path, where the caller connects from,
 * conditional-GET checks and session cookie decoding. The properties and GetIP read the ambient
 * request through HttpContextHelper.Current and yield false, empty or a bare "/" when it is null.
 * The other helpers take their context or protector as arguments. SetCacheLastModified writes the
 * Last-Modified value that clients echo back as If-Modified-Since for IsRequestNotModified to
 * compare.
 */
using System;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Text;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http;

namespace Galbenia.Web.Common
{
    /// <summary>
    /// Web 请求相关的工具
    /// </summary>
    public static class WebUtils
    {
        /// <summary>
        /// 网站Id：启动程序集名
        /// </summary>
        public static string SiteId => Assembly.GetEntryAssembly()?.GetName().Name ?? "Galbenia";

        /// <summary>
        /// 会话 Cookie 名
        /// </summary>
        public static string CookieName => "Galbenia.SessionId";

        /// <summary>
        /// 网站根地址，以 / 结尾
        /// </summary>
        public static string AppRootPath => (HttpContextHelper.Current?.Request.PathBase.Value ?? "") + "/";

        /// <summary>
        /// 当前请求来自本机
        /// </summary>
        public static bool IsLocal
        {
            get
            {
                var connection = HttpContextHelper.Current?.Connection;
                if (connection?.RemoteIpAddress == null) return false;
                // Besides loopback addresses, a request whose remote address equals the server's
                // own local address also counts as local, such as the host browsing its own
                // network address.
                return IPAddress.IsLoopback(connection.RemoteIpAddress) || connection.RemoteIpAddress.Equals(connection.LocalIpAddress);
            }
        }

        /// <summary>
        /// 客户端 IP，经代理时取 X-Forwarded-For 的第一个
        /// </summary>
        public static string GetIP()
        {
            var context = HttpContextHelper.Current;
            if (context == null) return string.Empty;
            // Assigning StringValues to string joins repeated header values with commas, so
            // several X-Forwarded-For headers are handled by the same split below.
            string forwarded = context.Request.Headers["X-Forwarded-For"];
            if (!string.IsNullOrEmpty(forwarded))
            {
                // Only the first comma-separated entry is kept, trimmed: "client, proxy" yields
                // "client".
                return forwarded.Split(',')[0].Trim();
            }
            // Without the header the connection's peer address is used, or empty when it is
            // unknown.
            return context.Connection.RemoteIpAddress?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// 请求带的 If-Modified-Since 不早于资源修改时间（精确到秒）
        /// </summary>
        public static bool IsRequestNotModified(HttpContext context, DateTime lastModified)
        {
            string since = context.Request.Headers["If-Modified-Since"];
            if (string.IsNullOrEmpty(since)) return false;
            // A missing or unparsable header counts as modified, so the full response is sent.
            // AssumeUniversal plus AdjustToUniversal keeps the header's GMT time in UTC for the
            // comparison below.
            if (!DateTime.TryParse(since, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime sinceTime)) return false;
            DateTime modified = lastModified.ToUniversalTime();
            // HTTP dates carry whole seconds, so the fraction is dropped: a change at 10:00:00.700
            // becomes 10:00:00 and matches a header of 10:00:00. Without this step it would never
            // compare as unchanged.
            modified = modified.AddTicks(-(modified.Ticks % TimeSpan.TicksPerSecond));
            return modified <= sinceTime;
        }

        /// <summary>
        /// 写入 Last-Modified；neverExpires 时允许公共缓存一年
        /// </summary>
        public static void SetCacheLastModified(HttpContext context, DateTime lastModified, bool neverExpires)
        {
            DateTime modified = lastModified.ToUniversalTime();
            // A future timestamp is clamped to now, so clients never get a Last-Modified later
            // than the response itself.
            if (modified > DateTime.UtcNow) modified = DateTime.UtcNow;
            context.Response.Headers["Last-Modified"] = modified.ToString("R", CultureInfo.InvariantCulture);
            // 31536000 seconds is 365 days. no-cache still lets clients store the response but
            // makes them revalidate, which is where IsRequestNotModified answers.
            context.Response.Headers["Cache-Control"] = neverExpires ? "public, max-age=31536000" : "public, no-cache";
        }

        /// <summary>
        /// 由会话 Cookie 的值取会话键，不能解开时为 null
        /// </summary>
        public static string Unprotect(IDataProtector protector, string protectedText)
        {
            if (protector == null || string.IsNullOrEmpty(protectedText)) return null;
            try
            {
                // Restores the '=' padding the cookie value lacks: a 22-character value gets (4 -
                // 2) % 4 = 2 padding characters, while a length already divisible by 4 gets (4 -
                // 0) % 4 = 0.
                string base64 = protectedText.PadRight(protectedText.Length + (4 - protectedText.Length % 4) % 4, '=');
                byte[] bytes = protector.Unprotect(Convert.FromBase64String(base64));
                return Encoding.UTF8.GetString(bytes);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
