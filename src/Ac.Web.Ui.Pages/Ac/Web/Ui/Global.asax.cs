/*
 * Sets up the classic ASP.NET application. On start it names the client size context keys, stops
 * data directory monitoring, registers the login page for S3, and then creates a Startup so that
 * its static constructor runs. That constructor installs the web and cache services into the IoC
 * container, registers the skin folder for AC, and then calls GalbeniaWebConfig.Init, in that
 * order. Application errors and the application end are only logged. Default is a sample page
 * whose Initialize runs only the base setup.
 */
using Ac.Core.Session;
using Ac.Model.S3;
using Galbenia.Web;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using System;

namespace Ac.Web.Ui
{
    public class Global : System.Web.HttpApplication
    {
        /// <summary>
        /// app启动设置配置文件方式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Application_Start(object sender, EventArgs e)
        {
            Settings.ClientWidthContextName = "ClientWidth";
            Settings.ClientHeightContextName = "ClientHeight";
            WebUtils.StopMonitorDataDirs();

            #region 注册登录方面
            if (AcAppInfo.IsS3)
            {
                Page.RegisterLoginPage("Main.gspx", S3SessionSettings.SessionUserKey);
            }
            #endregion

            // The instance is thrown away, because creating it is what triggers the static
            // constructor. The runtime runs that constructor at most once per application domain,
            // so a second start in the same domain does not repeat the installs.
            new Startup();
        }

        /// <summary>
        /// 捕获异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Application_Error(object sender, EventArgs e)
        {
            WebUtils.LogApplicationError();
        }

        /// <summary>
        /// 应用程序结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Application_End(object sender, EventArgs e)
        {
            WebUtils.LogApplicationEnd();
        }
    }

    internal class Startup
    {
        static Startup()
        {
            //安装carpa框架
            Galbenia.Dependency.IocManager.Instance.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            //配置系统皮肤
            SkinRegister();

            // This call comes after the IoC installs and the skin registration, so it runs with
            // both already in place.
            AppStart.Galbenia.GalbeniaWebConfig.Init();
        }
        /// <summary>
        /// 保留非基础皮肤，比如非AC系统会加上对应的皮肤
        /// </summary>
        private static void SkinRegister()
        {
            if (AcAppInfo.IsAc)
            {
                Galbenia.Web.Themes.ThemeManager.RegisterFloderTheme("defaultSkin", "skins/skins3");
            }
        }
    }
    /// <summary>
    /// 传统写法样例
    /// </summary>
    public class Default : Page
    {
        /// <summary>
        /// 初始化方法
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// 商品信息类
        /// </summary>
        public class Product
        {
            /// <summary>
            /// 商品名字属性
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// 商品编码属性
            /// </summary>
            public string Code { get; set; }
            /// <summary>
            /// 商品价格属性
            /// </summary>
            public int Price { get; set; }
        }
    }
}
