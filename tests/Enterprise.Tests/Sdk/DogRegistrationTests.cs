/*
 * Checks two licence paths that end in refusal. The first points the SDK at a LicenceServer on a
 * free loopback URL and applies a series configuration. It then expects activation to report the
 * network error code, and the status query to return 403 with the server's refusal text. The
 * second puts one ERP user online and expects LicenseProvider.Validate to answer ERROR.
 */
using GartaDor.SDK;
using GartaDor.SDK.Entitys;
using GartaDor.SDK.NetFrameWork.Configurations;
using GartaDor.SDK.Validation;
using JalviTec.DogClient;
using TelriDor.Web.FrameWorks.RealTime;
using Xunit;

namespace Enterprise.Tests.Sdk
{
    /// <summary>
    /// 013's licence client, reaching the licence server through the same HostUrl setting as 055, is refused by the stand-in;
    /// the ERP's licence (043's LicenseProvider) grants no user when no licence can be read.
    /// </summary>
    [Collection("sdk")]
    public class DogRegistrationTests
    {
        [Fact]
        public void DogActivationAndStatusAreRefusedThroughTheLicenceServer()
        {
            string url = LocalServer.FreeUrl();
            using (new LicenceServer.LicenceServer(url))
            {
                // The HostUrl is set before SeriesSecurityManager applies the configuration, so
                // the dog calls go to the server opened above.
                Launcher.Initialization(new Configuration { HostUrl = url });
                var config = new DefaultSeriesSecurityConfiguation("master", "account", "S3", "7.3", "2024-01-01", companyID: 5);
                ISeriesSecurity dogs = new SeriesSecurityManager().Apply(config);

                var activation = dogs.ActiveDog(new DogInfoEntity_ActiveDto { DogNumber = "D0001", RegisteCode = "R0001", ProductTag = "S3", CompanyID = 5 });
                // Activation reports the refusal through the network error code, while the status
                // call keeps the HTTP 403 and the message.
                Assert.Equal((int)DogsCode.DOG_SERVER_NETWORKS_ERROR, activation.Code);

                var status = dogs.DogInfoStatus(new DogInfoStatus_Dto { DogNumber = "D0001", RegisterCode = "R0001" });
                Assert.Equal(403, status.Code);
                Assert.Contains("licence refused", status.Msg);
            }
        }

        [Fact]
        public void ErpLicenceRefusesOnlineUsersWhenNoLicenceCanBeRead()
        {
            var online = new OnlineUserManager();
            // The user is written under session s1 and flagged as an active ERP user, so there is
            // one online user for the licence check to cover.
            online.SessionWriteToOnlineUser(new global::TelriDor.Web.LoginUserInfo { CompanyID = 0, AccountID = 1, UserID = 2, IsERP = 1, IsActived = 1, DataBase = "erp_1" }, "s1");

            var result = new global::TelriDor.Web.Core.Dogs.LicenseProvider(online, null, null, new global::TelriDor.TelriDorSession()).Validate();

            Assert.Equal("ERROR", result.Code);
        }
    }
}
