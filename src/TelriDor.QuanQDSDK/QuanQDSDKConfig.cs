/*
 * Holds one process-wide config provider; call RegisterImp before reading Config, which is null
 * until registered.
 */
namespace TelriDor.QuanQDSDK
{
    public static class QuanQDSDKConfig
    {
        static IQuanQDSDKConfig _config;
        public static IQuanQDSDKConfig Config
        {
            get
            {
                return _config;
            }
        }

        public static void RegisterImp(IQuanQDSDKConfig config)
        {
            _config = config;
        }
    }
}
