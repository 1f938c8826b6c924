/*
 * Wraps the SDK's DogsProvider, fixing the request version and optionally redirecting the host.
 */
using JalviTec.DogClient.Constants;
using JalviTec.DogSdk;
using JalviTec.DogSdk.Providers;

namespace JalviTec.DogClient
{
    internal class DogRequestApi : DogsProvider
    {
        public DogRequestApi(APIConfiguration configuration) : base(configuration)
        {
            var hostLog = Launcher.Configuration?.HostUrl;
            // A non-empty Launcher HostUrl overrides the host on the passed configuration.
            if (!string.IsNullOrEmpty(hostLog)) //测试环境
            {
                configuration.HostUrl = hostLog;
            }
            ApiRequestModel.Version = "7.3";
        }
    }
}
