/*
 * Checks two configuration helpers: the packaging unit text built from a list of Assistant units,
 * and SysProductConfig's write and read back through a settings file under the base directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using TelriDor.Web.Config;
using TelriDor.Web.Models.Bill;
using Xunit;

namespace Enterprise.Tests.TelriDorBase
{
    public class ConfigTests
    {
        [Fact]
        public void PackagingUnitTextKeepsTheRemainderBesideAUnitWithoutARate()
        {
            var units = new List<Assistant>
            {
                new Assistant { AssistantUnit = "box", AssistantUnitRate = 12 },
                new Assistant { AssistantUnit = "pc", AssistantUnitRate = 1 },
                new Assistant { AssistantUnit = "set", AssistantUnitRate = 0 },
            };
            // 150.5 holds 12 boxes of 12 (144), leaving 6.5, which the rate-1 unit takes as 6.5pc.
            // The set, at rate 0, adds nothing.
            Assert.Equal("12box6.5pc", units.ConvertAssistant(150.5m));
        }

        [Fact]
        public void ProductInfoWithAnEncodedQuoteIsSavedAndReadBack()
        {
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings", "applictionSysProductInfo.json");
            try
            {
                // The saved name holds an HTML-encoded quote, and Current reads it back decoded.
                SysProductConfig.WriteData(JsonConvert.DeserializeObject<SysProductConfig>("{\"CompanyName\":\"Say &quot;hi&quot;\"}"));
                Assert.Equal("Say \"hi\"", SysProductConfig.Current.CompanyName);
            }
            finally
            {
                // The file is deleted even when an assertion fails, so no later fact reads this
                // product info.
                File.Delete(file);
            }
        }
    }
}
