/*
 * Starts the ASP.NET Core host through System.Server.Run with three callbacks. The first registers
 * DefaultSessionOnlineActiveFactory as the singleton ISessionOnlineActiveFactory. The second adds
 * LogMiddleware. The third writes a log line, applies the UI settings and sets up the endpoints.
 * The UI settings, login page registration, IoC installs and assembly theme are applied only when
 * AcConfig:IsAcTest is true in the app settings. Otherwise none of them are set here, and only the
 * log line and UseEndpoints run.
 */
using Galbenia.Web;
using Galbenia.Web.Configuration;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Sessions;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace Ac.Web.Ui;

public class Program
{
    public static void Main(string[] args)
    {
        System.Server.Run(args, builder =>
        {
            // This is a singleton, so every resolution of ISessionOnlineActiveFactory gets the
            // same shared instance.
            builder.Services.AddSingleton<ISessionOnlineActiveFactory, DefaultSessionOnlineActiveFactory>();
        },
        (builder, app) => { 
            app.UseMiddleware<Galbenia.Web.Extensions.Middleware.LogMiddleware>();
        }, (builder, app) =>
        {
            LogTools.Info("总账Program文件执行");

            bool isAcTest = GalbeniaWebSection.AppSettings.GetBool("AcConfig:IsAcTest");
            if (isAcTest)
            {
                Settings.ClientWidthContextName = "ClientWidth";
                Settings.ClientHeightContextName = "ClientHeight";

                Settings.GridColumnDefaultHeaderAlign = HAlign.Center;
                Settings.OkButtonText = "确 定";
                Settings.CloseButtonText = "关 闭";
                Settings.CancelButtonText = "取 消";
                Settings.GotoPageButtonText = "转 到";

                Settings.ButtonAutoWidth = true;


                Settings.EditFilterChars = "'\"\\%<>|^×&[]`я";

                Settings.DefaultSelectorValue = string.Empty;
                Settings.GridPagerDefaultShowRefreshButton = true;
                Settings.GridDefaultAllowResize = true;
                Settings.MaxMDIPageCount = 15;
                Settings.GridPagerDropDownNumericButton = false;

                Settings.NumberEditDefaultShowCalculator = true;

                Settings.GridDefaultShowRowIndicator = true;
                Settings.GridDefaultAllowCopy = true;
                Settings.GridDefaultWordWrap = false;
                Settings.GridPagerDefaultMaxPageSize = 1000;
                Settings.GridPagerDefaultShowGotoButton = true;
                Settings.MinClientWidth = 1260;

                Settings.DbPagerDataSourceDefaultUseMemorySort = true;

                Settings.DefaultEnableStep = false;
                Settings.EnableSaveMDIPageLocation = false;

                Settings.DefaultGridSpace = 2;

                Settings.LayoutMaxLevel = 7;

                Settings.GridDefaultAllowSort = true;

                Settings.EnableGlobalUIConfig = false;
                Settings.GridDefaultAllowCopy = true;
                Settings.GridPagerDefaultMaxPageSize = 1000;
                Settings.DecimalPrecision = 17;
                Settings.NumberEditDefaultCalculate = true;
                Settings.NumberEditDefaultShowCalculator = true;
                Settings.GridPagerDefaultShowRefreshButton = true;
                Settings.GspxResolveCache = false;

                // Some settings in this block are assigned twice, and the last assignment is the
                // one in effect. EditFilterChars therefore ends with this value, and the next line
                // refreshes QuoteReplacer from that final value.
                Settings.EditFilterChars = "я";
                Galbenia.Web.Utils.QuoteReplacer.RefreshIsGalbenia3RequestQuote(Settings.EditFilterChars);

                Page.RegisterLoginPage("Main.gspx", Ac.Core.Session.S3SessionSettings.SessionUserKey);

                // 这个执行初始化操作必须要加
                GalbeniaWebInstallerExtension.InstallGalbeniaCacheService(GalbeniaWebInstallerExtension.InstallGalbeniaWeb(Galbenia.Dependency.IocManager.Instance));
                // The skin is loaded from the skins3/ folder of the named assembly. This happens
                // after the IoC installs above.
                Galbenia.Web.Themes.ThemeManager.RegisterAssemblyTheme("defaultSkin", "skins3/", "TelriDor.DefaultSkin.dll");

            }

            // This runs whether or not IsAcTest is set.
            app.UseEndpoints(endpoints =>
            {

            });
        });
    }
}
