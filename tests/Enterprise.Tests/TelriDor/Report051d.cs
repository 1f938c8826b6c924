using System;
using System.Data.SqlClient;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.ReportModules;
using TelriDor.Web.ReportModules.Stat;
using TelriDor.Web.ReportModules.Stat.StatSaleInfoFxChart;
using Enterprise.Tests.TelriDorBasicConfig;
using Xunit;

namespace Enterprise.Tests.TelriDorReport
{
    /// <summary>
    /// The report module (051: its commons, plug-ins and statistics), behind the login. BasicConfigBoot boots
    /// the basic configuration module, not ReportModule; the ERP's modules share one assembly, registered by
    /// convention once a process, so the report pages and validators are in its container.
    /// </summary>
    [Collection("ContentRoot")]
    public class Report051dTests
    {
        [Fact]
        public void TheSaleStatisticsChartAsksTheAccountDatabaseForItsSeries()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                var page = new StatSaleInfoFxChart();
                // the filters the chart page posts: a day range, no store and no department
                var ex = Record.Exception(() => page.GetItems(new StatSaleInfoFxChartPageParam { StartDate = "2024-01-01", EndDate = "2024-01-31", Type = "d" }));
                Assert.IsType<SqlException>(ex is SqlException ? ex : ex?.GetBaseException());
            }
        }
    }
}
