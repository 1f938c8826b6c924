/*
 * Checks that a controller implementing IBillPages gets a page config ID made from its bill type's
 * enum name, here SALE_VCHTYPE followed by _0.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using Xunit;

namespace Enterprise.Tests.TelriDor
{
    public class PageConfigIdTests
    {
        private class SaleBillPage : Controller, IBillPages
        {
            public BillType BillTypes => BillType.SALE_VCHTYPE;
        }

        [Fact]
        public void ABillPageIsConfiguredUnderItsBillTypeName()
        {
            var id = new PageConfigIDCreator().GenerateID(new ConfigIdCreatorEntity { Controller = new SaleBillPage() });
            Assert.Equal("SALE_VCHTYPE_0", id);
        }
    }
}
