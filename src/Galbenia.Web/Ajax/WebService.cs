/*
 * Both properties read HttpContext.Current on each access, and Session is null when there is no
 * current context.
 */
using System.Web;
using System.Web.SessionState;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// Ajax 服务类的基类：方法中可用当前请求和会话
    /// </summary>
    public class WebService
    {
        public HttpContext Context => HttpContext.Current;

        public HttpSessionState Session => HttpContext.Current?.Session;
    }
}
