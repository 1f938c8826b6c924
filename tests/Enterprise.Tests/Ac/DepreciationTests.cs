/*
 * Checks the monthly depreciation amount and rate that DepreciationAlgorithmContext works out for
 * each depreciation method. Every test starts from a bare asset card and reads the results back
 * from the same object. The static constructor sets the edition and seeds the digit settings once,
 * before any test touches the services. Double declining balance and production are refused when
 * the context is built.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Ac.Core.Cache;
using Ac.Model.Enum.Asset;
using Ac.Model.System;
using Tallenex.Business.Tools.Asset;
using Tallenex.Model.Asset;
using Xunit;

namespace Enterprise.Tests.Ac
{
    /// <summary>
    /// The depreciation rules of the asset card, run through DepreciationAlgorithmContext as the
    /// depreciation service runs them; amounts are rounded to the account set's two decimals.
    /// </summary>
    public class DepreciationTests
    {
        static DepreciationTests()
        {
            // The edition is set in the static constructor, so it is already in place before the
            // first test reaches code that reads the configuration.
            Environment.SetEnvironmentVariable("AcConfig__AcSourceType", "S3");
            // The account set's digit settings come from the database; here they are two decimals.
            var cache = (TenantCache<Dictionary<string, Ac_Digit_Configuration_Dto>>)typeof(CacheDigit)
                .GetField("cache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            cache.Get(0, () => new Dictionary<string, Ac_Digit_Configuration_Dto>
            {
                ["Total"] = new Ac_Digit_Configuration_Dto { TypeName = "Total", Digits = 2 },
                ["Price"] = new Ac_Digit_Configuration_Dto { TypeName = "Price", Digits = 4 },
            });
        }

        private static Ac_Bas_Asset_Index_Dto Compute(Ac_Bas_Asset_Index_Dto asset)
        {
            // ExecuteCompute writes its results onto the asset it was given. Compute returns that
            // same object so the asserts can read it.
            new DepreciationAlgorithmContext(asset).ExecuteCompute();
            return asset;
        }

        [Fact]
        public void AverageSpreadsTheRemainingValueOverTheRemainingMonths()
        {
            // (12000 - 2400 depreciated - 480 residual) / (60 - 12 months) = 190; 190 / 12000 = 1.58%
            var asset = Compute(new Ac_Bas_Asset_Index_Dto
            {
                DepreciationType = DepreciationType.Average,
                OriginalTotal = 12000, UsageMonth = 60, IniComputeMonth = 12,
                IniDepreciationTotal = 2400, ResidualsRateValue = 480,
            });
            Assert.Equal((190m, 1.58m), (asset.MonthlyDepTotal, asset.MonthlyDepRate));
        }

        [Fact]
        public void AverageTwoTakesTheRoundedMonthlyRateOfTheValueLessImpairment()
        {
            // (1 - 5%) / 60 = 1.58%; (10000 - 400 impairment) * 1.58% = 151.68
            var asset = Compute(new Ac_Bas_Asset_Index_Dto
            {
                DepreciationType = DepreciationType.Average2,
                OriginalTotal = 10000, UsageMonth = 60, ResidualsRate = 5, IniImpairmentProvision = 400,
            });
            // The rate is rounded before it is multiplied. The unrounded 1.5833% would give 9600 *
            // 0.95 / 60 = 152.00, but the rounded 1.58% gives 9600 * 0.0158 = 151.68.
            Assert.Equal((1.58m, 151.68m), (asset.MonthlyDepRate, asset.MonthlyDepTotal));
        }

        [Fact]
        public void SumOfYearsTakesTheYearsLeftOverTheSumOfTheYears()
        {
            // 14 months done: second of 5 years, 4 / 15 = 26.67%; (12000 - 1200) * 26.67% / 12 = 240.03
            var asset = Compute(new Ac_Bas_Asset_Index_Dto
            {
                DepreciationType = DepreciationType.SumOfYear,
                OriginalTotal = 12000, ResidualsRateValue = 1200, UsageMonth = 60, CountComputeMonth = 14,
            });
            // Here too the rate is rounded first. The exact 4/15 gives 10800 * 4 / 15 / 12 =
            // 240.00, while 26.67% gives 2880.36 / 12 = 240.03.
            Assert.Equal(240.03m, asset.MonthlyDepTotal);
        }

        [Fact]
        public void DoubleDecliningBalanceIsLeftToTheDepreciationAccrual()
        {
            var asset = new Ac_Bas_Asset_Index_Dto { DepreciationType = DepreciationType.DoubleDecliningBalance, OriginalTotal = 10000, UsageMonth = 60 };
            // The constructor itself throws, so ExecuteCompute is never reached. Assert.Throws
            // matches the exact type, so the test would fail on any subclass of Exception.
            Assert.Equal("详见计提折旧算法", Assert.Throws<Exception>(() => new DepreciationAlgorithmContext(asset)).Message);
        }

        [Fact]
        public void ProductionIsLeftToTheDepreciationAccrual()
        {
            var asset = new Ac_Bas_Asset_Index_Dto { DepreciationType = DepreciationType.Production, OriginalTotal = 10000, UsageMonth = 60 };
            Assert.Equal("详见计提折旧算法", Assert.Throws<Exception>(() => new DepreciationAlgorithmContext(asset)).Message);
        }
    }
}
