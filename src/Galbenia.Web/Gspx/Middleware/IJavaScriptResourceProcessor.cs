using Microsoft.AspNetCore.Http;
using System.IO;

namespace Galbenia.Web.Gspx.Middleware
{
    /// <summary>
    /// javascript请求处理接口
    /// </summary>
    interface IJavaScriptResourceProcessor
    {
        /// <summary>
        /// 进行请求处理
        /// </summary>
        /// <param name="context"></param>
        /// <param name="url"></param>
        void Process(HttpContext context, string url);
        /// <summary>
        /// 修改请求资源的内容
        /// </summary>
        /// <param name="url"></param>
        /// <param name="content"></param>
        /// <param name="needAppendNotify"></param>
        /// <returns></returns>
        string ModifyContent(string url, MemoryStream content, out bool needAppendNotify);
    }
}
