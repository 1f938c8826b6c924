/*
 * Tests the ERP's session, online-user, cache-removal, request-date and login-validation rules,
 * each against a fresh in-memory request. NewRequest builds a request whose session lives in an
 * in-memory distributed cache and makes it the current one; LogIn then writes a user into that
 * session, so each test calls NewRequest before LogIn. AppConfig is shared across tests and is set
 * up only by the first request that finds it missing. The login validations get a connection
 * string to a port with no server, so the test expects them to end in a SqlException.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using Galbenia.Dependency;
using Galbenia.Web;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Session;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.Authorizations;
using TelriDor.Web.Core.Config;
using TelriDor.Web.FrameWorks.RealTime;
using TelriDor.Web.Logins.Validation;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using LoginUserInfo = TelriDor.Web.LoginUserInfo;
using ObjectExtensions = TelriDor.ObjectExtensions;

namespace Enterprise.Tests.TelriDorWeb
{
    /// <summary>
    /// The ERP's session, online-user and login rules (035), behind the login: the user is put
    /// into the session as LoginService does once its licence check has passed.
    /// </summary>
    // alone: it sets the current request that HttpContext.Current reads, as the hosts of other tests do
    [Collection("ContentRoot")]
    public class ErpSessionTests
    {
        // SQL Server can't run here: a rule read from the account database ends at the connection error
        private const string AccountDb = "Server=127.0.0.1,1;Database=erp_3;User Id=sa;Password=x;Connect Timeout=1;TrustServerCertificate=true";

        /// <summary>
        /// Each call gives a new session key over a new empty cache, so one test's login does not
        /// carry into the next.
        /// </summary>
        private static DefaultHttpContext NewRequest()
        {
            var context = new DefaultHttpContext();
            var cache = new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()));
            // The always-true delegate lets the session be established, so values written by LogIn
            // are kept for the rest of the test.
            var session = new DistributedSession(cache, Guid.NewGuid().ToString(), TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(1), () => true, NullLoggerFactory.Instance, true);
            context.Features.Set<ISessionFeature>(new SessionFeature { Session = session });
            HttpContextHelper.Configure(new HttpContextAccessor { HttpContext = context }, new EphemeralDataProtectionProvider());
            // Init runs once per process; the settings folder is made under the test's base
            // directory before it.
            if (AppConfig.Current == null)
            {
                Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "settings"));
                new AppConfig().Init(); // as the program's start does
            }
            return context;
        }

        private static LoginUserInfo LogIn(int user, bool operations = false)
        {
            // Company 7, account 3, user 5 and "erp_3" come back in ReLoginEndsTheLogin as
            // CompanyID, TenantId, UserId and DBName.
            var info = new LoginUserInfo { CompanyID = 7, AccountID = 3, UserID = user, DataBase = "erp_3", IsERP = 1, IsActived = 1, IsLoginOpManage = operations };
            // An operations login is stored through SetOpManageInfo instead of SetLoginInfo; the
            // online check passes it.
            if (operations)
                SessionManager.SetOpManageInfo(info);
            else
                SessionManager.SetLoginInfo(info);
            return info;
        }

        [Fact]
        public void ReLoginEndsTheLogin()
        {
            NewRequest();
            LogIn(5);
            var session = new global::TelriDor.Web.TelriDorSession();
            // The session object is made before ReLogin, and the asserts after ReLogin read the
            // same object.
            Assert.Equal((7L, 3, 5, "erp_3"), (session.CompanyID, session.TenantId, session.UserId, session.DBName));

            new NonAuthority().ReLogin();

            Assert.Equal(0, session.UserId);
            Assert.Equal(0, SessionManager.EID);
        }

        [Fact]
        public void SignOutRemovesTheOnlineEntryOfItsOwnSessionOnly()
        {
            IocManager.Instance.RegisterIfNot<IOnlineUserManager, OnlineUserManager>(DependencyLifeStyle.Singleton);
            var online = IocManager.Instance.Resolve<IOnlineUserManager>();
            var context = NewRequest();
            var user = LogIn(6);
            // The online entry is recorded under a different session id, so clearing this
            // context's session must leave it.
            online.SessionWriteToOnlineUser(user, "another browser");

            OnlineUserCheck.SessionClear(context);

            Assert.NotNull(online.GetUser(7, 3, 6));
            Assert.Equal(0, SessionManager.EID); // this session ends all the same

            LogIn(6);
            // Recorded this time under the context's own session id, so the clear below removes
            // it.
            online.SessionWriteToOnlineUser(user, context.Session.Id);
            OnlineUserCheck.SessionClear(context);
            Assert.Null(online.GetUser(7, 3, 6));
        }

        [Fact]
        public void OnlineCheckLetsTheOperationsLoginPassAndRefusesNoRequest()
        {
            IocManager.Instance.RegisterIfNot<IOnlineUserManager, OnlineUserManager>(DependencyLifeStyle.Singleton);
            // A null context gives Context_NULL without touching any session.
            Assert.Equal(CheckLoginUserStatus.Context_NULL, OnlineUserCheck.CheckSessionUser(null));

            var context = NewRequest();
            LogIn(1, operations: true);

            Assert.Equal(CheckLoginUserStatus.Pass, OnlineUserCheck.CheckSessionUser(context));
        }

        [Fact]
        public void CacheRemovalRefusesAnUnknownCacheName()
        {
            NewRequest();
            LogIn(5);

            var unknown = new CacheManageList().RemoveCache("NoSuchCache");

            Assert.Equal(("ERROR", "找不到对应的缓存ID"), (unknown.Code, unknown.Msg));
        }

        [Fact]
        public void ARequestDateThatIsMissingEmptyOrNoDateGivesTheCallersDefault()
        {
            var context = NewRequest();
            // One parameter is empty, one is not a date and one parses; a fourth name is absent
            // altogether.
            context.Request.QueryString = new QueryString("?empty=&bad=notadate&good=2024-05-06");
            var fallback = new DateTime(2024, 1, 2);

            Assert.Equal(fallback, ObjectExtensions.RequestQueryStringParamDateTime("missing", fallback));
            Assert.Equal(fallback, ObjectExtensions.RequestQueryStringParamDateTime("empty", fallback));
            Assert.Equal(fallback, ObjectExtensions.RequestQueryStringParamDateTime("bad", fallback));
            Assert.Equal(new DateTime(2024, 5, 6), ObjectExtensions.RequestQueryStringParamDateTime("good", fallback));
            // A missing form parameter falls back the same way as a missing query parameter.
            Assert.Equal(fallback, ObjectExtensions.RequestFromParamDateTime("missing", fallback));
        }

        [Theory]
        [InlineData(typeof(IPValidation))]
        [InlineData(typeof(MacValidation))]
        [InlineData(typeof(TimeValidation))]
        public void LoginValidationsReadTheUsersRulesFromItsAccountDatabase(Type validation)
        {
            // RegisterIfNot keeps any registration an earlier test already made in the shared
            // container.
            IocManager.Instance.RegisterIfNot<IConnectionStringProvider, ConnectionStringProvider>(); // as the start's UseSqlServer does
            IocManager.Instance.RegisterIfNot<IDbContextFactory, SqlDbContextFactory>();
            var check = (ILoginValidationBase)Activator.CreateInstance(validation);

            // Each validation gets the unreachable account database, user 6, a user name and an
            // address string; ThrowsAny also accepts exceptions derived from SqlException.
            Assert.ThrowsAny<SqlException>(() => check.Excute(AccountDb, 6, "u", "00-11"));
        }
    }
}
