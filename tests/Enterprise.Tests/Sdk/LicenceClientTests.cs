using GartaDor.SDK;
using GartaDor.SDK.NetFrameWork.Configurations;
using JalviTec.DogClient;
using JalviTec.DogClient.Dtos;
using Xunit;

namespace Enterprise.Tests.Sdk
{
    /// <summary>
    /// 055's licence client, pointed by its HostUrl setting at the licence server stand-in, is refused;
    /// 013's licence settings refuse a SaaS product that names no company.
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

        [Fact]
        public void SaasLicenceSettingsNeedACompany()
        {
            var ex = Assert.Throws<DogsMessageException>(() => new DefaultSeriesSecurityConfiguation("master", "account", "S3", "7.3", "2024-01-01", companyID: 0, isSaas: 1));
            Assert.Equal((int)DogsCode.Saas_Not_CompanyID, ex.ErrorCode);
            Assert.Equal(5, new DefaultSeriesSecurityConfiguation("master", "account", "S3", "7.3", "2024-01-01", companyID: 5, isSaas: 1).CompanyID);
        }
    }
}
