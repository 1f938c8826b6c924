/*
 * Shows that PassVchManager.Pass checks the licence first: with only a refusing licence provider
 * registered, it throws before any bill provider is sought.
 */
using Galbenia.Dependency;
using TelriDor;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using Xunit;

namespace Enterprise.Tests.TelriDor
{
    public class PassVchManagerTests
    {
        private class RefusingLicence : ILicenseProvider
        {
            public ResultInfo Validate() => new ResultInfo { Code = "ERROR", Msg = "授权已过期" };
        }

        [Fact]
        public void PostingStopsAtTheRefusedLicenceBeforeAnyBillProvider()
        {
            // A fresh container, not the shared Instance, so the licence provider is the only
            // registration.
            var ioc = new IocManager();
            ioc.Register<ILicenseProvider, RefusingLicence>();

            var error = Assert.Throws<BillHandleResultException>(() => new PassVchManager(ioc).Pass(null, new ApiPassBillInput { BillType = BillType.SALE_VCHTYPE }));
            // The licence's Msg becomes the exception's HandleResult.Message.
            Assert.Equal("授权已过期", error.HandleResult.Message);
        }
    }
}
