using System;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Session;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Manufacture;
using TelriDor.Web.Manufacture.Core.Application.Base.OrderBom;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using Galbenia.Web;
using Xunit;
using Enterprise.Tests.TelriDorBasicConfig;
using MaterialLossListPage = TelriDor.Web.Manufacture.Reports.SelfMadeReports.MaterialLoss.List.MaterialLossList;
using SelfMadeTransferPage = TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeTransfer.SelfMadeTransfer;
using StockCheckSearchPage = TelriDor.Web.Manufacture.Reports.SelfMadeReports.StockCheck.SelfMadeStockCheckSearch;

namespace Enterprise.Tests.TelriDorManufacture
{
    /// <summary>
    /// The manufacture reports (048 Reports), behind the login: the material loss list page's web method, through
    /// the order BOM service (049), up to the account database.
    /// </summary>
    // alone: it boots the modules into the shared container and sets the current request
    [Collection("ContentRoot")]
    public class ManufactureReportsTests
    {
        [Fact]
        public void TheMaterialLossListAsksTheAccountDatabaseWhetherATaskBillExists()
        {
            using var login = BasicConfigBoot.LoggedIn();
                        var page = new MaterialLossListPage();
            var error = Record.Exception(() => page.TaskBillExists(42));
            // a missing registration or a null reference before the database fails here with its own message
            Assert.True(error is SqlException || error?.InnerException is SqlException, error?.ToString() ?? "no query was sent");
        }

        [Fact]
        public void ATransferBatchReleasesItsLockWhenSavingTheGenerationRecordFails()
        {
            using var login = BasicConfigBoot.LoggedIn();
            var lockobj = typeof(SelfMadeTransferPage).GetField("lockobj", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // the batch fails at the database and so does the record the user asked to keep
            Assert.ThrowsAny<Exception>(() => new SelfMadeTransferPage().AutoGenSelfMadeReceiveBill(new GenSelfMadeReceiveBillInput { Record = true }));
            bool held = Monitor.IsEntered(lockobj);
            if (held) Monitor.Exit(lockobj);
            Assert.False(held, "the lock stays held and every later batch is refused");
        }

        [Fact]
        public void StockCheckDraftsMadeAreReportedAsASuccess()
        {
            using var login = BasicConfigBoot.LoggedIn();
            var validate = typeof(StockCheckSearchPage).GetMethod("ValidateBillOutput", BindingFlags.NonPublic | BindingFlags.Instance);
            var result = (ResultInfo)validate.Invoke(new StockCheckSearchPage(), new object[] { 0, 2, "BY-1,BS-1" });
            Assert.True(result.IsSuccess());
            Assert.Contains("BY-1,BS-1", result.Msg);
        }
    }
}
