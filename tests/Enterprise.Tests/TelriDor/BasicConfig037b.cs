using System;
using System.Data;
using System.IO;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Session;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Microsoft.Data.SqlClient;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.BasicConfigModules;
using TelriDor.Web.BasicConfigModules.Application.Services.Department;
using TelriDor.Web.BasicConfigModules.Base.Btype.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Btype.PageRefrences;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;
using TelriDor.Web.BasicConfigModules.Base.Employee;
using TelriDor.Web.BasicConfigModules.Base.Employee.DataSources;
using TelriDor.Web.BasicConfigModules.Base.ExpComment;
using TelriDor.Web.BasicConfigModules.Base.ExpComment.Dtos;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.DataValidate.Bases;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using LoginUserInfo = TelriDor.Web.LoginUserInfo;
using NullLogger = TelriDor.NullLogger;
using TelriDorSession = TelriDor.TelriDorSession;
using DataTransferPage = TelriDor.Web.BasicConfigModules.Base.DataTransfer.DataTransfer;

namespace Enterprise.Tests.TelriDorBasicConfig037b
{
    /// <summary>
    /// As the program's StartupModule, which names the basic configuration module
    /// </summary>
    [DependsOn(typeof(BasicConfigModule))]
    public class BasicData037bStartModule : AppModule { }

    /// <summary>
    /// The basic data pages of 037 (common notes, employees, customers and suppliers, data transfer, custom
    /// fields): a note's save and the notes' list query, the employees' search, a move of records to another
    /// parent, an edit page's custom fields, behind the login, up to the account database; then the rules
    /// the pages show their data by.
    /// </summary>
    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class BasicConfig037bTests
    {
        private static void Boot()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<BasicData037bStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            // as the program's IocStartup registers the request's DbHelper
            if (!ioc.IsRegistered<IDbHelperCreator>()) ioc.Register<IDbHelperCreator, SessionDbHelperCreator>();
            app.UseValidation();
            // the ERP's modules share one assembly, registered once a process: another test may have booted it
            if (!ioc.IsRegistered<IDepartmentAppService>()) app.Initialize();
        }

        /// <summary>
        /// Behind the login: the user put into the session as LoginService does once its licence check has passed
        /// </summary>
        private static void LogIn()
        {
            var context = new DefaultHttpContext();
            var session = new DistributedSession(new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions())), Guid.NewGuid().ToString(), TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(1), () => true, NullLoggerFactory.Instance, true);
            context.Features.Set<ISessionFeature>(new SessionFeature { Session = session });
            HttpContextHelper.Configure(new HttpContextAccessor { HttpContext = context }, new EphemeralDataProtectionProvider());
            if (AppConfig.Current == null)
            {
                Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "settings"));
                new AppConfig().Init(); // as the program's start does
            }
            SessionManager.SetLoginInfo(new LoginUserInfo { CompanyID = 7, AccountID = 3, UserID = 5, DataBase = "erp_3", IsERP = 1, IsActived = 1 });
            // the account database's server, as the program reads it from Script/acs.dat; nothing listens on 127.0.0.1:1
            ConnectionUtils.AddConnection(new ConnectionConfig { ConfigId = "TelriDor_db__file0", ConnectionString = new ConnectionEntity { DBServer = "127.0.0.1,1", DBName = "fxmaster", DBUserName = "sa", DBPassword = "x" } });
        }

        [Fact]
        public void ACommonNoteSavedThroughItsEditPageAndTheNotesListReachTheAccountDatabase()
        {
            Boot();
            LogIn();
            // AddOrEdit takes the note service from the module's per-database container, which runs QP_DealExpAndComment
            var note = new ExpAndCommentDto { UserCode = "01", Content = "送货上门", OpType = "a", NType = "exp" };
            Assert.ThrowsAny<SqlException>(() => new ExpAndCommentEdit().AddOrEdit(note));
            // the list page's data source asks Web_GetCommentOrExplain for the notes of its kind
            Assert.ThrowsAny<SqlException>(() => new ExpAndCommentDataSource(new ExpAndCommentListPageParams { NType = "exp" }).QueryData);
        }

        [Fact]
        public void TheEmployeesLineListSearchesTheAccountDatabase()
        {
            Boot();
            LogIn();
            // Web_SearchBase, in the employees' search mode, from the root of the employee tree
            var list = new EmployeeLinePageDataSourceProvider(new EmployeeLinePageQueryParams { ParID = "00000" });
            Assert.ThrowsAny<SqlException>(() => list.QueryData);
        }

        [Fact]
        public void AnEditPagesCustomFieldsAreReadFromTheAccountDatabase()
        {
            Boot();
            LogIn();
            // the customer edit page's custom columns (module 2) and a combo column's values
            Assert.ThrowsAny<SqlException>(() => CustomDesignHelper.GetCustomControls("2"));
            Assert.ThrowsAny<SqlException>(() => CustomDesignHelper.GetCodeValue(4));
        }

        [Fact]
        public void AMoveToAnotherParentRollsBackAndAWarehousesMoveChecksTheBranchFirst()
        {
            Boot();
            LogIn();
            var data = new HashObject
            {
                ["typeIDs"] = "0000100001,0000100002", ["dbname"] = "bas_btype", ["parid"] = "00001",
                ["ID"] = "0", ["TagID"] = "0", ["levelname"] = ""
            };
            // the page's Save hands the rows to the data transfer service, which moves them in one transaction
            // (GP_MoveDataSave); a failure comes back as the page's error, ended by its mark
            var error = Assert.ThrowsAny<Exception>(() => new DataTransferPage().Save(data));
            Assert.EndsWith("！", error.Message);

            // warehouses (the page's bas_stock) moved under another warehouse are first checked against the target's
            // branch, outside the transaction: the check's query is what meets the database
            data["dbname"] = "bas_stock";
            Assert.ThrowsAny<SqlException>(() => new DataTransferPage().Save(data));
            // to the root there is no branch to check
            data["parid"] = "00000";
            Assert.EndsWith("！", Assert.ThrowsAny<Exception>(() => new DataTransferPage().Save(data)).Message);
        }

        [Fact]
        public void TheDataTransferCountsOnlyTheChosenRows()
        {
            Boot();
            LogIn();
            var found = new DataTransferPage().FindIfHaveData("bas_ptype", new[] { "12", "", "15" }, new string[0]);
            Assert.Equal("12,15,", found.GetValue<string>("valueList"));
            Assert.Equal(2, found.GetValue<int>("selectedCount"));
        }

        [Fact]
        public void AnEmployeesSexAndMarriageAreShownByTheirCodes()
        {
            var table = new DataTable();
            foreach (var column in new[] { "sex", "marriage", "did", "department" }) table.Columns.Add(column);
            table.Rows.Add("0", "1", "", "销售部");
            table.Rows.Add(null, "2", "", "");
            table.Rows.Add("1", null, "", "");
            EmployeePageHelper.FormatListData(table);
            Assert.Equal(new object[] { "女", "已婚", "销售部" }, new[] { table.Rows[0]["sexname"], table.Rows[0]["marriagename"], table.Rows[0]["dfullname"] });
            Assert.Equal(new object[] { "男", "离异" }, new[] { table.Rows[1]["sexname"], table.Rows[1]["marriagename"] });
            Assert.Equal(new object[] { "男", "未婚" }, new[] { table.Rows[2]["sexname"], table.Rows[2]["marriagename"] });
        }

        [Fact]
        public void AUnitsEditPageNamesItsKindInItsMessages()
        {
            string Name(BtypeEditPageParams p) => new BtypeEdit_InitDataBind(p, null).BtypeTypeName;
            Assert.Equal("客户", Name(new BtypeEditPageParams { BtypeType = BtypeType.Customer }));
            Assert.Equal("供货商", Name(new BtypeEditPageParams { BtypeType = BtypeType.Supplier }));
            // opened with no kind, the page speaks of a unit
            Assert.Equal("往来单位", Name(new BtypeEditPageParams()));
        }
    }
}
