/*
 * Posts grid filters as a HashObject through PagerDataSource.SetQueryParams and reads them back
 * from each list's typed page parameters. Posted values are trimmed, so " 138 " becomes "138". A
 * filter that was not posted reads as an empty string, not null.
 */
using Galbenia.Web.Script;
using TelriDor.VelraLia.UIPage.Register;
using TelriDor.VelraLia.UIPage.WxAppManage;
using Xunit;
using static Enterprise.Tests.TelriDorBasicConfig.BasicConfigBoot;

namespace Enterprise.Tests.TelriDorVelraLia
{
    /// <summary>
    /// 026's paged lists take the filters the grid posts (a hash, as the pager hands it on) as their query's values.
    /// </summary>
    [Collection("ContentRoot")]
    public class VelraLiaListFilterTests
    {
        [Fact]
        public void TheAppLoginBindListTakesThePostedFilters()
        {
            using var login = LoggedIn();
            var list = new PhoneUserLoginBindDataProvider(new PhoneUserLoginBindPageParam());

            ((PagerDataSource)list).SetQueryParams(new HashObject(new[] { "Mobile", "DeviceID" }, new object[] { " 138 ", "D1" }));

            var query = (PhoneUserLoginBindPageParam)list.GetQueryParams();
            Assert.Equal("138", query.Mobile);
            Assert.Equal("D1", query.DeviceID);
            // SelectUser was not in the hash and reads back as an empty string.
            Assert.Equal("", query.SelectUser);
        }

        [Fact]
        public void TheMiniProgramUserListTakesThePostedFilters()
        {
            using var login = LoggedIn();
            var list = new PhoneDataCleanProvider(new WxAppUserPageParam());

            ((PagerDataSource)list).SetQueryParams(new HashObject(new[] { "Person" }, new object[] { " Li " }));

            var query = (WxAppUserPageParam)list.GetQueryParams();
            Assert.Equal("Li", query.Person);
            Assert.Equal("", query.Mobile);
        }
    }
}
