using System;
using System.Data.SqlClient;
using Microsoft.AspNetCore.Http;
using Galbenia.Web;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.ReportModules;
using TelriDor.Web.ReportModules.Expense.Asset.JsDepartGainReport;
using TelriDor.Web.ReportModules.Stat;
using TelriDor.Web.ReportModules.Stat.StatSaleInfoFxChart;
using Enterprise.Tests.TelriDorBasicConfig;
using Xunit;

namespace Enterprise.Tests.TelriDorReport
{
    /// <summary>
    /// The report module (051: its commons, plug-ins, statistics and expense reports), behind the login. BasicConfigBoot boots
    /// the basic configuration module, not ReportModule; the ERP's modules share one assembly, registered by
    /// convention once a process, so the report pages and validators are in its container.
    /// </summary>
    [Collection("ContentRoot")]
    public class ReportModulesStatisticsAndExpenseTests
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

        [Fact]
        public void TheCurrentDepartmentProfitReportOpensWithoutAPeriodUpToTheAccountDatabase()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                // type 0 without a period is the current period's report: its title is read from the month-end records
                HttpContextHelper.Current.Request.QueryString = new QueryString("?type=0");
                var ex = Record.Exception(() => new Js_DepartGainReport().GetPageInfo());
                Assert.IsType<SqlException>(ex is SqlException ? ex : ex?.GetBaseException());
            }
        }
    }
}
