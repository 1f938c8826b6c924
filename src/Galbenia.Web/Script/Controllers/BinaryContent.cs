/*
 * Controller for binary output, such as images or PDFs, whose initialization marks the response as
 * not to be cached.
 */
using Microsoft.AspNetCore.Http;

namespace Galbenia.Web.Script.Controllers
{
    /// <summary>
    /// 二进制输出（返回图片、PDF等流）
    /// </summary>
    public class BinaryContent : Controller
    {
        public HttpResponse Response
        {
            get { return this.HttpContext.Response; }
        }

        public override async void Initialize()
        {
            //禁止缓存
            Response.Headers["Cache-Control"] = "no-store, no-cache, must-revalidate, max-age=0";
            Response.Headers["Pragma"] = "no-cache";
            Response.Headers["Expires"] = "0";
        }
    }
}
