using System;
using System.Collections;
using System.Linq;
using Enterprise.Tests.TelriDorBasicConfig;
using Galbenia.Web.Script;
using TelriDor.VelraLia.UIPage.Register;
using TelriDor.Web.BasicConfigModules.SysManage.UserConfigurations;
using Xunit;

namespace Enterprise.Tests.TelriDorVelraLia
{
    /// <summary>
    /// The data files the pages read from their own assembly: 026's province and city list, through the
    /// registration page; 037's bill field list, through the bill column rights' BillFieldTable. The databases
    /// are on 127.0.0.1:1 (BasicConfigBoot), and no setting is cached, so each takes its default.
    /// </summary>
    [Collection("ContentRoot")]
    public class AssemblyDataFilesTests
    {
        [Fact]
        public void TheRegistrationPageListsTheProvincesAndAProvincesCitiesThenReachesTheMasterDatabase()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                var page = new PhoneRegisterFunction();

                // the province list is read first; the registration saved for the company is then looked up in the master database
                var error = Assert.ThrowsAny<Exception>(() => page.Initialize());
                Assert.Contains("SQL Server", error.Message);
                var provinces = ((string)page.Context["provincelist"]).Split(',');
                Assert.Equal(34, provinces.Length);
                Assert.Equal("北京=北京", provinces[0]);
                Assert.Contains("广东=广东", provinces);

                // the page's default province, 北京, holds the city 北京; an unknown province holds none
                var city = Assert.Single(page.Citylist("北京"));
                Assert.Equal(("北京", "北京", "北京"), (city.PID, city.CID, city.CityName));
                Assert.Empty(page.Citylist("火星"));
            }
        }

        [Fact]
        public void TheBillFieldTableListsEachBillsFieldsAndDropsThoseItsSettingsTurnOff()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                Hashtable table = BillFieldInfo.BillFieldTable;

                IHashObjectList Fields(string bill) => (IHashObjectList)table[bill];
                IHashObject Field(string bill, string field) => Fields(bill).FirstOrDefault(f => (string)f[BillFieldInfo.FIELD_FIELD] == field);

                // a sale bill's virtual stock is offered unchecked and editable; its price checked and read-only
                var stock = Field("11", "virtualstockqty");
                Assert.Equal(("11", "虚拟库存", false, false), ((string)stock["keyid"], (string)stock[BillFieldInfo.FIELD_NAME], (bool)stock[BillFieldInfo.FIELD_CHECKED], (bool)stock[BillFieldInfo.FIELD_READONLY]));
                Assert.True((bool)Field("11", "msaleprice")[BillFieldInfo.FIELD_CHECKED]);
                // without double units the conversion is not offered, nor, without foreign currency, the totals
                Assert.Null(Field("11", "conversionrelationship"));
                Assert.Null(Field("11", "taxtotal"));
                // the retail return's POS fields wait for the POS to be started
                Assert.Null(Field("215", "posusercode"));
                Assert.NotNull(Field("215", "total"));
            }
        }
    }
}
