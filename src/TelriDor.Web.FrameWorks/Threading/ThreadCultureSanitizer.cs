/*
 * Sets the calling thread's culture and UI culture to the invariant culture; only the thread that
 * calls Sanitize is affected.
 */
using System.Globalization;
using System.Threading;

namespace TelriDor.Web.FrameWorks.Threading
{
    /// <summary>
    /// 启动线程的区域设置复位为固定区域, 启动时的解析不随主机的区域设置变化
    /// </summary>
    public static class ThreadCultureSanitizer
    {
        public static void Sanitize()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
        }
    }
}
