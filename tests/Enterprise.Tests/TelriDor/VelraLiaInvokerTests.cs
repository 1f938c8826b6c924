/*
 * Runs the product, report and system invokers after a login and checks what a failed call
 * returns: Error, a fixed message per method, and exactly one logged cause. The invoker classes
 * are also used directly for their helpers, which turn Base64 into a bitmap and cut a DataTable
 * into pages, and for a method name that none of them maps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TelriDor;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.VelraLia.Invoker.Report;
using TelriDor.VelraLia.Invoker.System;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;
using TelriDor.Web.BasicConfigModules.Application.Services.Ptype;
using Xunit;
using static Enterprise.Tests.TelriDorBasicConfig.BasicConfigBoot;

namespace Enterprise.Tests.TelriDorVelraLia
{
    /// <summary>
    /// 026's invokers beside WLTApiInvoker on the BasicInvoker base: the product invoker through 038's product
    /// service, the report invoker through its stored procedure, both up to the account database on 127.0.0.1:1, the app's
    /// login up to the master database;
    /// a method no invoker knows is refused before anything runs.
    /// </summary>
    [Collection("ContentRoot")]
    public class VelraLiaInvokerTests
    {
        private sealed class Recorder : ILogger
        {
            public readonly List<string> Errors = new List<string>();
            public bool IsEnabeld(LogLevel level) => true;
            public string Log(LogLevel level, LogData logData) => string.Empty;
            /// <summary>
            /// Keeps the message, or the exception's message when there is none, so each failure is
            /// one entry and Assert.Single proves exactly one was logged.
            /// </summary>
            public string Log(LogLevel level, string msg, Exception e) { Errors.Add(msg ?? e?.Message); return string.Empty; }
        }

        [Fact]
        public void TheProductInvokerReachesTheProductServiceAndItsDatabase()
        {
            using var login = LoggedIn();
            var log = new Recorder();
            // The product invoker takes the service interface type and a typed argument array,
            // while the report and system invokers take a null type and a JSON request.
            var invoker = new PtypeInvoker(typeof(IPTypeAppService), "GetPtypeInfo", new object[] { new SavePtypeInput { Id = 1 } }) { Logger = log };

            var result = invoker.Invoke();

            Assert.Equal(ApiCode.Error, result.ResCode);
            Assert.Equal("获取商品信息失败，请确认后重试！", result.ResMessage);
            // the service's query ends at the connection to SQL Server
            Assert.Contains("SQL Server", Assert.Single(log.Errors));
        }

        [Fact]
        public void TheIncomeReportReachesTheAccountDatabase()
        {
            using var login = LoggedIn();
            var log = new Recorder();
            // The request names erp_3 as ZTDBName, and the single logged error comes from the
            // connection to SQL Server.
            var invoker = new ReportApiInvoker(null, "GetATypeReport", "{\"ZTDBName\":\"erp_3\",\"LoginID\":\"5\",\"ReportType\":\"LinearReport\"}") { Logger = log };

            var result = invoker.Invoke();

            Assert.Equal("查询失败，请确认后重试！", result.ResMessage);
            Assert.Contains("SQL Server", Assert.Single(log.Errors));
        }

        [Fact]
        public void TheSalesDocumentReportWithoutFiltersReachesTheAccountDatabase()
        {
            using var login = LoggedIn();
            var log = new Recorder();
            // Besides the account and login, only Page is given, and the report still runs as far
            // as the database.
            var invoker = new ReportApiInvoker(null, "GetSaleDetailReport", "{\"ZTDBName\":\"erp_3\",\"LoginID\":\"5\",\"Page\":\"0\"}") { Logger = log };

            var result = invoker.Invoke();

            Assert.Equal("查询失败，请确认后重试！", result.ResMessage);
            Assert.Contains("SQL Server", Assert.Single(log.Errors));
        }

        [Fact]
        public void TheAppsLoginReachesTheMasterDatabase()
        {
            using var login = LoggedIn();
            var log = new Recorder();
            var invoker = new SystemApiInvoker(null, "UserLogin", "{\"LoginMode\":\"UserLogin\",\"CompanyName\":\"C\",\"ZTCode\":\"A1\"}") { Logger = log };

            var result = invoker.Invoke();

            Assert.Equal(ApiCode.Error, result.ResCode);
            Assert.Equal("用户登录调用失败，请确认后重试！", result.ResMessage);
            // the account list is read from the master database (fxmaster) before any licence or password check
            Assert.Contains("SqlException", Assert.Single(log.Errors));
        }

        [Fact]
        public void AMethodNoInvokerKnowsIsRefusedWithoutAnyCall()
        {
            var log = new Recorder();
            // DropEverything matches no method, so the invoker returns Error with an empty message
            // and no data, and logs nothing.
            var result = new ReportApiInvoker(null, "DropEverything", "{}") { Logger = log }.Invoke();

            Assert.Equal(ApiCode.Error, result.ResCode);
            Assert.Equal(string.Empty, result.ResMessage);
            Assert.Null(result.ResData);
            Assert.Empty(log.Errors);
        }

        [Fact]
        public void AnUploadedImagesBase64BecomesABitmapOfItsSize()
        {
            var log = new Recorder();
            // a 3x2 PNG, as the legwork calls upload their images
            var bitmap = new BasicInvoker(null, "", "{}") { Logger = log }.Base64StrToImage("iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAIAAAASFvFNAAAAEElEQVR4nGP4z8AAQQxwFgBB0gX7h/C5SAAAAABJRU5ErkJggg==");

            // A readable image logs no error, and the bitmap keeps the image's width and height.
            Assert.Empty(log.Errors);
            Assert.Equal(new System.Drawing.Size(3, 2), bitmap.Size);
        }

        [Fact]
        public void APageOfATableIsCutAtItsEndAndPastItIsEmptyWithItsColumns()
        {
            var table = new DataTable();
            table.Columns.Add("pid");
            for (var i = 0; i < 120; i++) table.Rows.Add(i.ToString());
            var invoker = new ReportApiInvoker(null, "", "{}");

            // Page 2 of the 120 rows starts at row 100 and holds only the 20 rows left.
            var last = invoker.GetPageTable(table, 2);
            Assert.Equal(20, last.Rows.Count);
            Assert.Equal("100", last.Rows[0]["pid"]);

            // Page 3 starts past the last row and comes back with no rows but the same columns.
            var past = invoker.GetPageTable(table, 3);
            Assert.Empty(past.Rows);
            Assert.Equal("pid", past.Columns[0].ColumnName);
        }
    }
}
