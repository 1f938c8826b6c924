/*
 * Decides whether the current request may reach the page held in PageController and, if not, which
 * login URL to send it to. Validation checks in a fixed order. A missing session fails first, then
 * a NoNeedLoginAttribute passes. An IsLoginAttribute picks the rule by its SysType, and every
 * other page falls back to requiring a non-operator login. All rules read EID and IsLoginOp from
 * SessionManager.
 */
using Galbenia.Web;
using Galbenia.Web.Configuration;
using Galbenia.Web.Script;
using Galbenia.Web.Sessions;
using TelriDor.DbConnection;
using TelriDor.Versions;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Attributes;
using System.Web;
using TelriDor.Web.Core;

namespace TelriDor.Web.Core
{
    /// <summary>
    /// 默认登录验证逻辑
    /// </summary>
    public class DefaultCheckUserLogin : ICheckUserLogin
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="controller"></param>
        public DefaultCheckUserLogin(IPageController controller)
        {
            PageController = controller;
        }

        /// <summary>
        /// 获取PageController
        /// </summary>
        public IPageController PageController { get; set; }

        /// <summary>
        /// 登录验证
        /// </summary>
        /// <param name="redirectUrl">跳转登录页Url</param>
        /// <returns></returns>
        public bool Validation(out string redirectUrl)
        {
            redirectUrl = "";
            //【1】IsLoginAttribute 检查
            var pageType = PageController.GetType();


            // This is checked before the NoNeedLogin attribute, so even pages marked as needing no
            // login fail when the request carries no session.
            if (System.Web.HttpContext.Current.Session == null)
            {
                redirectUrl = "Login.gspx";
                return false;
            }

            if(pageType.IsDefined(typeof(NoNeedLoginAttribute),true))
            {
                return true;
            }


            // Both attribute lookups pass true, so attributes declared on base page classes count
            // too.
            if (pageType.IsDefined(typeof(IsLoginAttribute), true))
            {
                var loginAttribute = pageType.GetCacheCustomAttribute<IsLoginAttribute>();
                var sysType = loginAttribute.SysType;
                if (sysType == WebSysType.业务平台)
                {
                    var result = SessionManager.EID > 0 && SessionManager.IsLoginOp;
                    if (!result)
                    {
                        redirectUrl = "Login.gspx?LoginType=1";
                    }
                    return result;
                }
                else if (sysType == WebSysType.所有)
                {
                    // Both halves need EID > 0 and differ only in IsLoginOp, so this passes any
                    // session with a positive EID.
                    var result = (SessionManager.EID > 0 && SessionManager.IsLoginOp) || (SessionManager.EID > 0 && !SessionManager.IsLoginOp);
                    if (!result)
                    {
                        redirectUrl = "Login.gspx?LoginType=0"; //非管理员 重定向到公共登录页
                    }
                    return result;

                }
            }


            // Reached for pages without IsLoginAttribute and for SysType values other than the two
            // above; an operator login (IsLoginOp true) fails here.
            var isLogin = SessionManager.EID > 0 && !SessionManager.IsLoginOp;
            if (!isLogin)
            {
                redirectUrl = "Login.gspx?LoginType=0"; //非管理员 重定向到公共登录页
            }
            return isLogin;

        }
    }
}
