/*
 * Process-wide holder for the framework's settings. Until SetConfiguration runs, AppSettings wraps
 * a null configuration and every read returns its default.
 */
using Microsoft.Extensions.Configuration;

namespace Galbenia.Web.Configuration
{
    /// <summary>
    /// 框架配置入口，Server.Run 载入 appsettings.json 后设置
    /// </summary>
    public static class GalbeniaWebSection
    {
        public static AppSettingsSection AppSettings { get; private set; } = new AppSettingsSection(null);

        public static ApplicationSettings ApplicationSettings { get; } = new ApplicationSettings();

        public static void SetConfiguration(IConfiguration configuration)
        {
            AppSettings = new AppSettingsSection(configuration);
            // Requires a non-null configuration. Only the "Galbenia" section is passed to
            // ApplicationSettings.Load, while AppSettings sees the whole tree.
            ApplicationSettings.Load(configuration.GetSection("Galbenia"));
        }
    }
}
