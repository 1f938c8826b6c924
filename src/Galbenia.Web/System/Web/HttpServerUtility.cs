/*
 * Maps site paths to local file paths under the content root and URL-decodes text, as the classic
 * Server object does.
 */
using System.IO;
using Galbenia.Web;

namespace System.Web
{
    /// <summary>
    /// 旧版 ASP.NET 的 Server 对象
    /// </summary>
    public class HttpServerUtility
    {
        /// <summary>
        /// 网站路径（~/a/b、/a/b 或 a/b）对应的本机路径，以网站根目录为起点
        /// </summary>
        public string MapPath(string path)
        {
            // "~/a/b.txt", "/a/b.txt" and "a/b.txt" all become "a" + separator + "b.txt", and null
            // maps to the root itself. Leading separators are stripped so that Path.Combine does
            // not treat the part as rooted and drop the root. ".." segments are kept as given.
            string relative = (path ?? "").TrimStart('~').TrimStart('/', '\\').Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar);
            // Falls back to the application base directory when no content root is set.
            return Path.Combine(HttpContextHelper.ContentRootPath ?? AppContext.BaseDirectory, relative);
        }

        public string UrlDecode(string s)
        {
            return System.Net.WebUtility.UrlDecode(s);
        }
    }
}
