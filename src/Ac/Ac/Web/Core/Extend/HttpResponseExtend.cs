/*
 * Extension methods on HttpResponse that stop the current request when the user lacks permission
 * or is not logged in. A page request is redirected to the shared prompt page, and an Ajax caller
 * is sent a JSON result instead.
 */
using System;
using System.Web;

namespace Ac.Web.Core.Extend
{
    public static class HttpResponseExtend
    {
        /// <summary>
        /// Application-relative root put before the prompt page path, so changing it moves both
        /// redirects.
        /// </summary>
        private const string ModuleName = "~/FxAc";

        /// <summary>
        /// 跳转到无权限页面。
        /// </summary>
        /// <param name="response"></param>
        public static void RedirectToNoPermissionPage(this HttpResponse response)
        {
            //默认无权限页面链接。
            response.Redirect(string.Format("{0}/Pages/Sys/Prompt.gspx?type=1&random=", ModuleName) + Guid.NewGuid());
            response.End();
        }

        /// <summary>
        /// 输出无权限页面。
        /// </summary>
        public static void ReturnNoPermissionResult(this HttpResponse response)
        {
            response.ContentType = "application/json; charset=utf-8"; //解决乱码问题。

            // The code -100 goes with the no-permission message and -50 below goes with not logged
            // in, so a client can tell the two cases apart without reading the message text.
            ObjResult<bool> result = new ObjResult<bool>()
            {
                code = -100,
                data = false,
                message = "无权限进行该操作！"
            };

            response.Write(JsonTools.ToJson(result));
            response.End();
        }

        /// <summary>
        /// 跳转到没有登录页面。
        /// </summary>
        public static void RedirectToNoLogin(this HttpResponse response)
        {
            //默认未登录页面链接。
            response.Redirect(string.Format("{0}/Pages/Sys/Prompt.gspx?type=2&random=", ModuleName) + Guid.NewGuid());
            response.End();
        }

        /// <summary>
        /// 输出没有登录。
        /// </summary>
        public static void ReturnNoLoginResult(this HttpResponse response)
        {
            response.ContentType = "application/json; charset=utf-8"; //解决乱码问题。

            ObjResult<bool> result = new ObjResult<bool>()
            {
                code = -50,
                data = false,
                message = "未登录！"
            };

            response.Write(JsonTools.ToJson(result));
            response.End();
        }
    }
}
