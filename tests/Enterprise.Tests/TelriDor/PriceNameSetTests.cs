/*
 * Seeds the static cache of PriceNameSetUtils with three price names and checks lookups by a list
 * of prices and by name.
 */
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.BaseModules.Utils;
using Xunit;

namespace Enterprise.Tests.TelriDor
{
    public class PriceNameSetTests
    {
        [Fact]
        public void PriceNamesFilterTheCachedListByPriceInCacheOrder()
        {
            var cached = new List<PriceNameSetModel>
            {
                new PriceNameSetModel { ID = (int)PriceEnum.PreSalePrice2, DefaultName = "预设售价2" },
                new PriceNameSetModel { ID = (int)PriceEnum.PreBuyPrice1, DefaultName = "预设进价1" },
                new PriceNameSetModel { ID = (int)PriceEnum.PreSalePrice1, DefaultName = "预设售价1" },
            };
            // The cache is static, so this list stays in place for later tests in the process.
            PriceNameSetUtils.priceNameList[string.Empty] = cached;
            var utils = new PriceNameSetUtils();

            var sale = utils.GetListData(new[] { PriceEnum.PreSalePrice1, PriceEnum.PreSalePrice2 });
            // Asked for sale price 1 and then 2, the result follows cache order, with price 2
            // first.
            Assert.Equal(new[] { "预设售价2", "预设售价1" }, sale.Select(p => p.DefaultName));
            // An empty price list returns the cached list itself.
            Assert.Same(cached, utils.GetListData(new PriceEnum[0]));
            Assert.Equal((int)PriceEnum.PreBuyPrice1, utils.GetListData("预设进价1").ID);
            // An unknown name gives an object with no DefaultName, not null.
            Assert.Null(utils.GetListData("无此价格").DefaultName);
        }
    }
}
