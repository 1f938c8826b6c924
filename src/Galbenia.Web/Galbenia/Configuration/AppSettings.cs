/*
 * Static shortcut to GalbeniaWebSection.AppSettings, looked up on every call. Reads therefore
 * follow the latest SetConfiguration and return defaults before it runs.
 */
using Galbenia.Web.Configuration;

namespace Galbenia.Configuration
{
    /// <summary>
    /// 程序配置项（appsettings.json 中的键，如 "LogModule.ConnectionString"）
    /// </summary>
    public static class AppSettings
    {
        public static string GetString(string key, string defaultValue = null)
        {
            return GalbeniaWebSection.AppSettings.GetString(key, defaultValue);
        }

        public static bool GetBool(string key, bool defaultValue = false)
        {
            return GalbeniaWebSection.AppSettings.GetBool(key, defaultValue);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return GalbeniaWebSection.AppSettings.GetInt(key, defaultValue);
        }
    }
}
