/*
 * Checks that ApplicationUtil.GetMd5 gives the lower-case hex md5 of a password and an empty
 * string for a blank one.
 */
using TelriDor.Web.BaseModules.Utils;
using Xunit;

namespace Enterprise.Tests.TelriDorBase
{
    public class ApplicationUtilTests
    {
        [Fact]
        public void GetMd5HashesThePasswordAsStoredAndLeavesABlankOneEmpty()
        {
            Assert.Equal("202cb962ac59075b964b07152d234b70", ApplicationUtil.GetMd5("123"));
            Assert.Equal(string.Empty, ApplicationUtil.GetMd5(" "));
        }
    }
}
