using JalviTec.DogClient;
using JalviTec.DogClient.Dtos;
using Xunit;

namespace Enterprise.Tests.Sdk
{
    /// <summary>
    /// 055's licence client, pointed by its HostUrl setting at the licence server stand-in, is refused.
    /// </summary>
    [Collection("sdk")]
    public class LicenceClientTests
    {
        [Fact]
        public void LicenceStatusQueryIsRefusedThroughTheHostUrlSetting()
        {
            string url = LocalServer.FreeUrl();
            using (new LicenceServer.LicenceServer(url))
            {
                Launcher.Initialization(new Configuration { HostUrl = url });
                var result = DogQuery.Execute(new DogModel { DogNo = "D0001", RegisterCode = "R0001" });
                Assert.False(result.IsSuccess());
                Assert.Equal("ERROR", result.Code);
                Assert.Contains("licence refused", result.Msg);
            }
        }
    }
}
