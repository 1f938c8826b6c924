using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Ac.Business.TypeS.S3Service;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using S3.Sdk.ForAc.Models;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.Authorizations;
using TelriDor.Web.Core.Plugin;
using TelriDor.Web.FrameWorks.RealTime;
using TelriDor.Web.FrameWorks.SignalR;
using Xunit;
using static Enterprise.Tests.TelriDorBasicConfig.BasicConfigBoot;
using IocManager = Galbenia.Dependency.IocManager;
using LoginUserInfo = TelriDor.Web.LoginUserInfo;

namespace Enterprise.Tests.TelriDorWeb
{
    /// <summary>
    /// A test page at Tests/TelriDorWeb/LoginTestPage.gspx: it puts the user into the request's session and
    /// online list as LoginService does once its licence check has passed.
    /// </summary>
    public class LoginTestPage
    {
        [WebMethod]
        public string LogIn()
        {
            var user = new LoginUserInfo { CompanyID = 7, AccountID = 3, UserID = 5, DataBase = "erp_3", IsERP = 1, IsActived = 1, ConnectionString = ConnectionUtils.GetConnectionString("erp_3") };
            SessionManager.SetLoginInfo(user);
            IocManager.Instance.Resolve<IOnlineUserManager>().SessionWriteToOnlineUser(user, SessionManager.SessionID);
            return "in";
        }

        /// <summary>
        /// the accounting plug-in's user put into the session as its LoginService does (its own test login answers
        /// only in its test mode, AcConfig:IsAcTest, which the ERP leaves off)
        /// </summary>
        [WebMethod]
        public string AcLogIn()
        {
            var user = new global::Ac.Model.System.LoginUserModel { UserID = 1, AccountID = 10, UserCode = "User__1", ConnectionString = "Data Source=localhost;User ID=sa;Password=YOUR_PASSWORD;Initial Catalog=S3_Demo;Persist Security Info=True;" };
            System.Web.HttpContext.Current.Session[global::Ac.Core.Session.S3SessionSettings.SessionTenantIdKey] = user.AccountID;
            System.Web.HttpContext.Current.Session[global::Ac.Core.Session.S3SessionSettings.SessionUserKey] = user.UserID;
            System.Web.HttpContext.Current.Session[global::Ac.Core.Session.S3SessionSettings.SessionConnectionKey] = user.ConnectionString;
            System.Web.HttpContext.Current.Session[global::Ac.Core.Session.S3SessionSettings.SessionUserInfo] = user;
            return "in";
        }

        /// <summary>
        /// a test's end: the login checker put back and the user taken off the online list, whose count the licence
        /// checks of later tests read
        /// </summary>
        public static void LogOut()
        {
            global::Galbenia.Web.Script.Settings.ILoginChecker = null;
            IocManager.Instance.Resolve<IOnlineUserManager>().Remove(7, 3, 5);
        }
    }

    /// <summary>
    /// The ERP's modules booted, then the web host started through System.Server.Run on 127.0.0.1 with a
    /// content root whose PathMap names the test pages and the basic configuration module's pages and whose TelriDor.RSA.PrivateKey
    /// is a key made for the tests.
    /// </summary>
    public sealed class ErpHostFixture : IDisposable
    {
        private readonly IDisposable boot = LoggedIn();

        public HttpClient Client { get; }

        public ErpHostFixture()
        {
            IocManager.Instance.RegisterIfNot<IOnlineUserManager, OnlineUserManager>(DependencyLifeStyle.Singleton);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string contentRoot = Path.Combine(Path.GetTempPath(), "erp-host-" + port);
            Directory.CreateDirectory(contentRoot);
            string key = Convert.ToBase64String(System.Security.Cryptography.RSA.Create().ExportPkcs8PrivateKey());
            File.WriteAllText(Path.Combine(contentRoot, "appsettings.json"), "{ \"TelriDor.RSA.PrivateKey\": \"" + key + "\", \"Galbenia\": { \"PathMap\": { \"Tests\": \"Enterprise.Tests\", \"FxBasic\": \"TelriDor.Web.BasicConfigModules\", \"Manufacture\": \"TelriDor.Web.Manufacture\", \"CoreUI\": \"TelriDor.Web.CoreModules.UI\", \"ReportModules\": \"TelriDor.Web.ReportModules\", \"Program\": \"TelriDor.Web\" } } }");
            string url = "http://127.0.0.1:" + port;
            new Thread(() => System.Server.Run(new[] { "--urls", url, "--contentRoot", contentRoot }, injectActionAfterBuild: (builder, app) =>
            {
                // the log middleware and the SaaS login handler, as Program.cs maps them
                app.UseMiddleware<global::Galbenia.Web.Extensions.Middleware.LogMiddleware>();
                app.Map("/ssologin.ashx", (Microsoft.AspNetCore.Http.HttpContext context) => ssologin.Instance.DoPostRequest(context));
            }, injectActionAfterMiddlewares: (builder, app) => app.MapHub<CommonHub>("/commonHub"))) { IsBackground = true }.Start(); // the hub as Program.cs maps it
            Client = new HttpClient { BaseAddress = new Uri(url) };
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port)) break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose() => boot.Dispose();
    }

    // alone: it boots the modules into the shared container and sets the program's login check
    [Collection("ContentRoot")]
    public class TelriDorWebAjaxTests : IClassFixture<ErpHostFixture>
    {
        private readonly HttpClient client;

        public TelriDorWebAjaxTests(ErpHostFixture host)
        {
            client = host.Client;
        }

        private async Task<string> Post(string path, string json)
        {
            var response = await client.PostAsync(path, new StringContent(json, Encoding.UTF8, "application/json"));
            return await response.Content.ReadAsStringAsync();
        }

        // a sealed token that no POST handed out: the handler redirects to the login centre and, as in ASP.NET, the
        // redirect ends the page, so its catch writes no Server_Error into the answer
        [Fact]
        public async Task TheSaasLoginRedirectsAnUnknownTokenToTheLoginCentreAndEndsThePage()
        {
            using var own = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = client.BaseAddress };
            string token = global::TelriDor.Web.FrameWorks.Utils.RSAUtils.RSAEncrypt(Guid.NewGuid().ToString("N"));

            var response = await own.GetAsync("/ssologin.ashx?__Params=" + Uri.EscapeDataString(token));

            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            Assert.Equal("https://login.example", response.Headers.Location.OriginalString); // AppConfig.LoginWebUrl
            Assert.Equal("", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task AnAreasSaveBehindTheLoginReachesTheAccountDatabase()
        {
            const string save = "/FxBasic/Base/Area/AreaList.gspx.ajax/Save";
            const string area = "{\"dto\":{\"UserCode\":\"01\",\"FullName\":\"华东\"}}";
            global::Galbenia.Web.Script.Settings.ILoginChecker = new CustomLoginChecker(); // as IocStartup registers it
            try
            {
                string refused = await Post(save, area);
                Assert.Contains("会话已失效", Regex.Unescape(refused));
                Assert.DoesNotContain("SQL Server", refused);

                Assert.Equal("\"in\"", await Post("/Tests/TelriDorWeb/LoginTestPage.gspx.ajax/LogIn", "{}"));
                // the page hands the area to the module's service, which runs its SQL on the user's account database
                string reached = await Post(save, area);
                Assert.Contains("\"id\":-1", reached);
                Assert.Contains("error occurred while establishing a connection to SQL Server", reached);
            }
            finally
            {
                LoginTestPage.LogOut();
            }
        }

        [Fact]
        public async Task TheCourierCompanyListsChangesAskForTheLogin()
        {
            global::Galbenia.Web.Script.Settings.ILoginChecker = new CustomLoginChecker(); // as IocStartup registers it
            using var own = new HttpClient { BaseAddress = client.BaseAddress }; // a session of its own, not logged in
            try
            {
                foreach (var (method, args) in new[] { ("StopOr", "{\"id\":\"1\",\"del\":1}"), ("Delete", "{\"id\":\"1\"}"), ("DeleteAll", "{}"), ("Default", "{\"id\":1}") })
                {
                    var response = await own.PostAsync("/FxBasic/ExpressSet/ExpressCMPManagement.gspx.ajax/" + method, new StringContent(args, Encoding.UTF8, "application/json"));
                    Assert.Contains("会话已失效", Regex.Unescape(await response.Content.ReadAsStringAsync()));
                }
            }
            finally
            {
                LoginTestPage.LogOut();
            }
        }

        [Fact]
        public async Task BillPagesBehindTheLoginReachTheirServices()
        {
            global::Galbenia.Web.Script.Settings.ILoginChecker = new CustomLoginChecker(); // as IocStartup registers it
            using var own = new HttpClient { BaseAddress = client.BaseAddress }; // a session of its own
            async Task<string> Call(string path, string json) => await (await own.PostAsync(path, new StringContent(json, Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync();
            try
            {
                Assert.Equal("\"in\"", await Call("/Tests/TelriDorWeb/LoginTestPage.gspx.ajax/LogIn", "{}"));

                // the plan page loads a new bill through the plan's own service
                Assert.Contains("\"billcode\"", await Call("/Manufacture/Subcontract/SubcontractPlan/SubcontractPlanBill.gspx.ajax/RefreshUIAfterSave", "{\"refreshparams\":{}}"));
                // a factory asked for by a name nothing registers is the one connection factory
                Assert.Contains("establishing a connection to SQL Server", await Call("/Manufacture/Subcontract/SubcontractQCItems/SubcontractQCItemsBill.gspx.ajax/DeleteBill", "{\"billNumberID\":1,\"fromBillType\":0}"));
                // the source-bill manager takes the page's input
                Assert.Equal("null", await Call("/CoreUI/Buy/BuyBackBill/BuyBackBill.gspx.ajax/LoadSourcBill", "{\"input\":{}}"));
                // the save's rights attribute names its page right
                Assert.DoesNotContain("limitKey", await Call("/CoreUI/Arap/GatheringBill/GatheringBill.gspx.ajax/Save", "{\"GatheringBill\":{}}"));
                // where several handlers are named, an unknown name still finds none
                Assert.Throws<Castle.MicroKernel.ComponentNotFoundException>(() => global::TelriDor.Web.FrameWorks.IocInstance.Resolve<global::TelriDor.Web.CommonModules.Selectors.Forms.IBillAuditDataHandler>("NO_VCHTYPE"));
            }
            finally
            {
                LoginTestPage.LogOut();
            }
        }

        [Fact]
        public async Task APageWhoseValidatorBindsNoSettingsOpensUpToItsOwnQuery()
        {
            // the client cache versions a page controller binds, as the program's caches module registers them
            IocManager.Instance.RegisterIfNot<global::TelriDor.Web.Caches.ICacheDefineConfiguration, global::TelriDor.Web.Caches.CacheDefineConfiguration>();
            IocManager.Instance.RegisterIfNot<global::TelriDor.Web.Caches.ClientCaches.IUserClientCacheVersionManager, global::TelriDor.Web.Caches.ClientCaches.UserClientCacheVersionManager>();
            global::Galbenia.Web.Script.Settings.ILoginChecker = new CustomLoginChecker(); // as IocStartup registers it
            using var own = new HttpClient { BaseAddress = client.BaseAddress }; // a session of its own
            try
            {
                Assert.Equal("\"in\"", await (await own.PostAsync("/Tests/TelriDorWeb/LoginTestPage.gspx.ajax/LogIn", new StringContent("{}", Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync());
                // BtypeLimitValidator is a plain ILimitValidator: the page binds no limits and reads the partner's type
                string page = await own.GetStringAsync("/FxBasic/Base/Btype/BtypeEdit.gspx?__Params=" + Uri.EscapeDataString("{\"BId\":1}"));
                Assert.Contains("establishing a connection to SQL Server", page);
            }
            finally
            {
                LoginTestPage.LogOut();
            }
        }

        [Fact]
        public async Task TheDebugCacheListShowsTheCachedRowsOfTheUsersOwnAccountAlone()
        {
            var cache = IocManager.Instance.Resolve<global::Galbenia.Web.Caches.ICacheManager>().GetCache("CacheListTest");
            cache.Set("cachelisttest_7_3_5_obj", "rows of account 3"); // the test login's company, account and user
            cache.Set("cachelisttest_8_9_1_obj", "rows of account 9"); // another company's account
            global::Galbenia.Web.Script.Settings.ILoginChecker = new CustomLoginChecker(); // as IocStartup registers it
            using var own = new HttpClient { BaseAddress = client.BaseAddress }; // a session of its own
            async Task<string> Call(string path, string json) => Regex.Unescape(await (await own.PostAsync(path, new StringContent(json, Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync());
            try
            {
                Assert.Equal("\"in\"", await Call("/Tests/TelriDorWeb/LoginTestPage.gspx.ajax/LogIn", "{}"));
                Assert.Contains("rows of account 3", await Call("/Program/Debugs/CacheList.gspx.ajax/GetCache", "{\"row\":{\"cachename\":\"CacheListTest\",\"cachekey\":\"cachelisttest_7_3_5_obj\"}}"));
                Assert.DoesNotContain("rows of account 9", await Call("/Program/Debugs/CacheList.gspx.ajax/GetCache", "{\"row\":{\"cachename\":\"CacheListTest\",\"cachekey\":\"cachelisttest_8_9_1_obj\"}}"));
            }
            finally
            {
                LoginTestPage.LogOut();
            }
        }

        // The program's first start: the load list it ships names the accounting app, which PluginInit loads from its
        // plug-in folder; the app takes its edition from the program's settings and, inside the ERP, reaches the
        // ERP's SDK (054)
        [Fact]
        public async Task TheAccountingPlugInOfTheFirstStartReachesItsServicesAndTheErpSdk()
        {
            var project = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../projects/TelriDor.Web"));
            var settings = new ConfigurationBuilder().AddJsonFile(Path.Combine(project, "appsettings.json")).Build();
            Assert.Equal(("S3", "127.0.0.1"), (settings["AcConfig:AcSourceType"], settings["AcConfig:MasterDb:Server"])); // as AppSettings and S3DbMasterProvider read them
            var root = Enterprise.Tests.TelriDorCore.PlugInManagerTests.NewContentRoot();
            var folder = Directory.CreateDirectory(Path.Combine(root, "DiyModuleEx", "Ac.Web.Ui")).FullName;
            File.Copy(Path.Combine(project, "DiyModuleEx", "PlugInLoad.json"), Path.Combine(root, "DiyModuleEx", "PlugInLoad.json"));
            File.Copy(typeof(global::Ac.Web.Ui.AppStart.Galbenia.MenusRegister).Assembly.Location, Path.Combine(folder, "Ac.Web.Ui.dll"));
            global::Galbenia.Web.Script.Settings.ILoginChecker = new CustomLoginChecker(); // as IocStartup registers it
            using var own = new HttpClient { BaseAddress = client.BaseAddress }; // a session of its own
            async Task<string> Call(string path, string json) => await (await own.PostAsync(path, new StringContent(json, Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync();
            try
            {
                PlugInManager.PluginInit();

                // the plug-in's test login takes no credentials: outside its test mode it logs no one in
                Assert.Contains("测试登录只在测试模式下可用", await Call("/FxAc/Test/tenant.gspx.ajax/Login", "{\"data\":{\"userid\":1}}"));
                Assert.Equal("\"in\"", await Call("/Tests/TelriDorWeb/LoginTestPage.gspx.ajax/AcLogIn", "{}"));
                Assert.Contains("establishing a connection to SQL Server", await Call("/FxAc/Pages/Accounting/VoucherNoSort.gspx.ajax/Processing", "{\"par\":{}}"));
                // the SDK's services answer: the sale bill's address, and the asset bills' payable bill goes to the ERP's save
                Assert.Contains("<h2>BillUrl</h2>[FxCoreUI]/Sale/SaleBill/SaleBill.gspx<", await own.GetStringAsync("/FxAc/Pages/Accounting/VoucherBusinessBillList.gspx?BillType=11"));
                var payable = new S3BillService().CreatePayAddBill(new PayAddBillIndexParams { BillDate = "2026-01-05", BillCode = "YF-1", EID = 3, CID = 1, Rate = 1, Details = new() });
                Assert.Contains("FixedAssetsService.CreatePayAddBill发生异常", payable.Message); // not "注入接口失败"
                Assert.EndsWith("找不到当前用户会话", payable.Message); // the ERP's save asks for its own login
            }
            finally
            {
                LoginTestPage.LogOut();
            }
        }
    }
}
