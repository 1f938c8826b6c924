/*
 * Checks that the asset import's row check rejects usage months that the chosen depreciation
 * method cannot use. Verify builds one sheet row and hands it to ImportAssetService, then returns
 * the message SimpleVerification throws, and the test compares it per method.
 */
using Ac.Model.Enum;
using Ac.Model.System.Excel.Entity;
using Galbenia.Web.Exceptions;
using Tallenex.Business.Import.Normal;
using Xunit;

namespace Enterprise.Tests.Ac
{
    /// <summary>
    /// The asset import's depreciation rules: the method named in the sheet picks the rule its
    /// usage months must meet.
    /// </summary>
    public class AssetImportRuleTests
    {
        private static string Verify(string depreciationType, string usageMonth)
        {
            // Every cell other than the depreciation type and the usage months holds a plausible
            // value, so the message the test expects comes from the depreciation rule and not from
            // some other cell.
            var row = new Ac_Bas_Asset_Import_Dto
            {
                UserCode = "A01", FullName = "车床", PostingDate = "2024-01-05", ClassUserCode = "01", DUserCode = "01",
                DepreciationType = depreciationType, ResidualsRate = "5", UsageMonth = usageMonth, IniComputeMonth = "0",
                ChangeTypeUserCode = "01", StateUserCode = "01", OriginalTotal = "1000", AssetUserCode = "1601",
                DepreciationUserCode = "1602", AllocationUserCode = "6602"
            };
            var service = new ImportAssetService();
            // SimpleVerification takes no arguments, so Initialization has to come first: it is
            // how the row reaches the service.
            service.Initialization(row, ExcelImportType.AssetInit);
            return Assert.Throws<MessageException>(() => service.SimpleVerification()).Message;
        }

        [Fact]
        public void UsageMonthsMustFitTheDepreciationMethod()
        {
            // 30 months is two and a half years, and 30 is not a multiple of 12, so the
            // sum-of-years method rejects it.
            Assert.Equal("折旧方法为【年数总和法】时，预计使用月份必须是12的倍数", Verify("年数总和法", "30"));
            // 12 is a multiple of 12 but below 24, so the double declining balance method still
            // rejects it. That shows its rule needs both conditions.
            Assert.Equal("折旧方法为【双倍余额递减法】，预计使用月份必须是12的倍数，且必须是>=24的数值", Verify("双倍余额递减法", "12"));
        }
    }
}
