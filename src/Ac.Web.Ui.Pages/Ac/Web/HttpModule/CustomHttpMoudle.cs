/*
 * Registers an HTTP module that gates page and ajax requests once session state has been loaded
 * for the request. Each request path is first classified as a page (gspx under FxAc/Pages) or an
 * ajax method (under Ac.Web.Ui, ending in .ajax/Name). It then passes through in order: the
 * no-login whitelist, the login check, the user-ID-2 bypass, the no-permission whitelist, and
 * finally the permission arrays stored in session. Paths matching neither pattern pass without any
 * check. The error handler logs and swallows unhandled exceptions, but only when the system type
 * is MA.
 */
using System;
using System.Text.RegularExpressions;
using System.Linq;
using System.Web;
using System.Web.SessionState;

using Ac.Core;
using Ac.Core.Session;
using Ac.Web.Core.Extend;

/// <summary>
/// 动态添加SessionState检查模块类
/// </summary>
public class DynamicRegisterHttpMoudle
{
    /// <summary>
    /// HttpApplication.RegisterModule only accepts calls made before the application has started,
    /// so this has to run during application pre-start.
    /// </summary>
    public static void RegisterMoudle()
    {
        HttpApplication.RegisterModule(typeof(Ac.Web.HttpModule.CustomHttpModule));
    }
}

namespace Ac.Web.HttpModule
{
    /// <summary>
    /// 自定义httpModule用于权限的检查
    /// </summary>
    public class CustomHttpModule : IHttpModule, IRequiresSessionState
    {
        #region 无需检查权限地址集合与菜单

        /// <summary>
        /// 无需检查权限地址集合
        /// </summary>
        private static string[] ignorePage = new string[]
        {
            "Pages/Sys/NoPermission.gspx"
        };
        /// <summary>
        ///  无需检查权限AJAX集合与菜单
        /// </summary>
        private static string[] ignoreMethod = new string[]
       {
            //登录接口
            "Test.UserLogin.ajax/Login"
       };
        #endregion

        #region 无需检查权限地址集合与菜单
        /// <summary>
        /// 无需检查权限地址集合,SESSION中只保存有权限的接口
        /// </summary>
        private static string[] ignorePermissionsPage = new string[]
        {
            //下拉菜单的界面
            "Pages/Sys/Selecter/Simple/AccountSelect.gspx",
            "Pages/Sys/Selecter/Simple/SimpleSelectGrid.gspx",
            "Pages/Sys/Selecter/Simple/SimpleSelectReport.gspx",
            "Pages/Sys/Selecter/Simple/CashierAccountSelect.gspx",
            "Pages/Sys/Selecter/Simple/CashProjectSelect.gspx",
            "Pages/Sys/Selecter/Simple/AssetSelect.gspx",
            "Pages/Asset/Basic/AssetSelect.gspx",
            //公共界面
            "Pages/Sys/FileUpload.gspx",                 //文件上传
            "Pages/Sys/ExcelDataImport.gspx",            //导入界面
            "Pages/Sys/SchemeTitle.gspx",                //表格方案界面
            "Pages/Sys/Other/About.gspx"                 //关于界面
        };

        /// <summary>
        ///  无需检查权限AJAX集合与菜单
        /// </summary>
        private static string[] ignorePermissionsMethod = new string[]
        {
              //公共接口
              "Pages.Sys.FileUpload.ajax/SaveFile",         //文件上传独立保存接口
              "Pages.Sys.FileUpload.ajax/Delete",
              "Pages.Accounting.ajax/UpdateAttachmentQty",  //更新单据的附件数量

              "Pages.Sys.ExcelDataImport.ajax/Import",      //EXCEL导入
              "Pages.Sys.ExcelDataImport.ajax/SaveFile",

              //选择器的ajax
              "Pages.Asset.Basic.AssetSelect.ajax/GetList"
        };
        #endregion


        #region 初始化HttpModule
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="context">The <see cref="T:System.Web.HttpApplication"/> that provides access to the methods, properties, and events common to all application objects within an ASP.NET application. </param>
        public void Init(HttpApplication context)
        {
            //订阅在Sessionstate状态处理完事件的处理函数Context_AcquireRequestState
            context.AcquireRequestState += new EventHandler(Context_AcquireRequestState);
            // Every unhandled exception raised while processing a request also reaches
            // Context_Error.
            context.Error += new EventHandler(Context_Error);
        }

        #endregion

        /// <summary>
        /// 在Sessionstate状态处理完后的处理函数，实现授权访问检查
        /// </summary>
        private void Context_AcquireRequestState(object sender, EventArgs e)
        {
            // rawUrlWithExt holds the request's HttpContext, not a URL string.
            var rawUrlWithExt = ((HttpApplication)sender).Context;
            var response = rawUrlWithExt.Response;
            // Drops the query string, so "/app/FxAc/Pages/A.gspx?id=1" becomes
            // "/app/FxAc/Pages/A.gspx" and the patterns below see only the path.
            var rawUrlStr = rawUrlWithExt.Request.RawUrl.ToString().Split('?')[0];

            // Case-insensitive; matches any path that contains "FxAc/Pages/" and ends in gspx.
            Regex reg1 = new Regex(@"^.*FxAc/Pages/.*.gspx$", RegexOptions.IgnoreCase);
            // Matches any path that contains the Ac.Web.Ui pattern and ends in ".ajax/" followed
            // by a method name made only of letters, digits and underscores.
            Regex reg2 = new Regex(@"^.*Ac.Web.Ui.*.ajax/[a-zA-Z_0-9]+$", RegexOptions.IgnoreCase);

            if (reg1.IsMatch(rawUrlStr))
            {
                // Keeps the path from the first "Pages" onward, so
                // "/app/FxAc/Pages/Sys/NoPermission.gspx" becomes "Pages/Sys/NoPermission.gspx".
                // The lists are compared exactly and case-sensitively against this value.
                var pageName = rawUrlStr.Substring(rawUrlStr.IndexOf("Pages"));
                //跳过权限校验
                if (ignorePage.Contains(pageName)) return;
                //校验登录
                if (!LoginUserInfo.IsLogin)
                {
                    response.RedirectToNoLogin();
                }
                //system用户不需要检查权限
                if (LoginUserInfo.UserID == 2) return;

                //是否跳过权限校验
                if (ignorePermissionsPage.Contains(pageName)) return;

                // The session holds the page paths this user may open; a missing or empty array
                // denies every page that is not whitelisted.
                var pageNames = SessionTools.GetValue<string[]>("AcUserPagePermission");
                if (pageNames == null || pageNames.Length == 0 || !pageNames.Contains(pageName))
                {
                    LogTools.Error($"无权限访问URL：{rawUrlStr}");
                    LogTools.Error($"无权限访问pageName：{pageName}");
                    response.RedirectToNoPermissionPage();
                }
                return;
            }
            else if (reg2.IsMatch(rawUrlStr))
            {
                // Adding 10 skips the length of "Ac.Web.Ui.", so
                // ".../Ac.Web.Ui.Test.UserLogin.ajax/Login" yields "Test.UserLogin.ajax/Login".
                // LastIndexOf is used, so the last occurrence wins.
                string subUrl = rawUrlStr.Substring(rawUrlStr.LastIndexOf("Ac.Web.Ui.") + 10);

                // The login method is whitelisted ahead of the login check, so an anonymous caller
                // can reach it.
                if (ignoreMethod.Contains(subUrl)) return;
                //校验登录
                if (!LoginUserInfo.IsLogin)
                {
                    // Ajax calls receive a result object rather than a redirect.
                    response.ReturnNoLoginResult();
                }
                //system用户不需要检查权限
                if (LoginUserInfo.UserID == 2) return;
                //是否跳过权限校验
                if (ignorePermissionsMethod.Contains(subUrl)) return;

                // Ajax permissions live under their own session key, separate from page
                // permissions, and follow the same null-or-empty-means-deny rule.
                var methodNames = SessionTools.GetValue<string[]>("AcUserMethodPermission");
                if (methodNames == null || methodNames.Length == 0 || !methodNames.Contains(subUrl))
                {
                    LogTools.Error($"无权限访问接口：{subUrl}");
                    response.ReturnNoPermissionResult();
                }
                return;
            }
        }

        /// <summary>
        /// 添加异常信息
        /// </summary>
        private void Context_Error(object sender, EventArgs e)
        {
            HttpApplication app = (HttpApplication)sender;
            HttpRequest request = app.Request;
            // GetBaseException unwraps to the innermost exception, so the log shows the root
            // cause.
            Exception ex = app.Context.Server.GetLastError().GetBaseException();
            // Only MA systems log the error and clear it; clearing stops ASP.NET's default error
            // handling. Other system types leave the error untouched.
            if (AppSettings.AcSystemType == SystemType.MA)
            {
                LogTools.Error($"未处理异常：{request.RawUrl}{Environment.NewLine}{ex}");
                app.Context.ClearError();
            }
        }

        /// <summary>
        /// 释放HttpModule
        /// </summary>
        public void Dispose()
        {
            // The module holds nothing that needs releasing.
            return;
        }
    }
}
