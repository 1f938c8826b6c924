/*
 * Reads typed settings from an IConfiguration by key, returning the given default when the key is
 * missing or its text does not parse. A null configuration makes every read return its default.
 */
using Microsoft.Extensions.Configuration;

namespace Galbenia.Web.Configuration
{
    /// <summary>
    /// 按键读取程序配置，键可以是 "LogModule.ConnectionString" 这样的平键或 "AcConfig:IsAcTest" 这样的路径
    /// </summary>
    public class AppSettingsSection
    {
        private readonly IConfiguration configuration;

        public AppSettingsSection(IConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public string GetString(string key, string defaultValue = null)
        {
            string value = configuration?[key];
            return value ?? defaultValue;
        }

        public bool GetBool(string key, bool defaultValue = false)
        {
            // Only text that bool.TryParse accepts ("true" or "False" in any case) counts; "1" or
            // "yes" falls back to defaultValue.
            return bool.TryParse(GetString(key), out bool value) ? value : defaultValue;
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            return int.TryParse(GetString(key), out int value) ? value : defaultValue;
        }
    }
}
