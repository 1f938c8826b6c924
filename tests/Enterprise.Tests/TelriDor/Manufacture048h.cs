using System;
using System.Data.SqlClient;
using System.IO;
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
using Galbenia.Web;
using Xunit;
using Enterprise.Tests.TelriDorBasicConfig;
using MaterialLossListPage = TelriDor.Web.Manufacture.Reports.SelfMadeReports.MaterialLoss.List.MaterialLossList;

namespace Enterprise.Tests.TelriDorManufacture
{
    /// <summary>
    /// The manufacture reports (048 Reports), behind the login: the material loss list page's web method, through
    /// the order BOM service (049), up to the account database.
    /// </summary>
    // alone: it boots the modules into the shared container and sets the current request
    [Collection("ContentRoot")]
    public class Manufacture048hTests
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
    }
}
