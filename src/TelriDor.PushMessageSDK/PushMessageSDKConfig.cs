/*
 * Holds one process-wide IPushMessageSDKConfig that QQDMessage reads on every push. RegisterImp
 * must run before any push, or Invoker fails and returns false.
 */
using System.Security.Cryptography;
using RestSharp;
using Newtonsoft.Json;

namespace TelriDor.PushMessageSDK
{
    public static class PushMessageSDKConfig
    {
        private static IPushMessageSDKConfig _config;

        public static IPushMessageSDKConfig Config
        {
            get { return _config; }
        }

        /// <summary>
        /// Each call replaces the stored implementation; nothing guards against concurrent
        /// registration or a null argument.
        /// </summary>
        public static void RegisterImp(IPushMessageSDKConfig config)
        {
            _config = config;
        }
    }
}
