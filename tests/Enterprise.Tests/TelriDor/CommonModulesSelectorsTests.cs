/*
 * Exercises the common modules' selector services against a login built in memory. LoggedIn wires
 * an HttpContext with a distributed session and configures HttpContextHelper. It initializes
 * AppConfig once, stores a LoginUserInfo, and adds a master connection to a server that cannot be
 * reached; disposing it clears the connections. Facts that reach the database pass when the call
 * throws SqlException, while the ones answered from bill types or page parameters are checked by
 * value. Pure lookups skip the login entirely.
 */
using System;
using System.Data.SqlClient;
using System.IO;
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
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.CommonModules.Selectors.Service;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Models;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using LoginUserInfo = TelriDor.Web.LoginUserInfo;
using ReceiverDataSource = TelriDor.Web.CommonModules.Selectors.Forms.ReceiverDataSource;
using ReceiverPageParams = TelriDor.Web.CommonModules.Selectors.Forms.ReceiverPageParams;
using SelectPQBILLPageParam = TelriDor.Web.CommonModules.Selectors.Forms.SelectPQBILLPageParam;
using SelectPQSendBillDataProvider = TelriDor.Web.CommonModules.Selectors.Forms.SelectPQSendBillDataProvider;
using SelectPQSendBillDetailDataProvider = TelriDor.Web.CommonModules.Selectors.Forms.SelectPQSendBillDetailDataProvider;

namespace Enterprise.Tests.TelriDorCommonModules
{
    /// <summary>
    /// The selectors of the common modules (041), behind the login: the user is put into the
    /// session as LoginService does once its licence check has passed.
    /// </summary>
    // alone: it sets the current request that HttpContext.Current reads, as the hosts of other tests do
    [Collection("ContentRoot")]
    public class CommonModulesSelectorsTests
    {
        // a request whose session holds a user, as LoginService leaves it; the account database is
        // on the master server that acs.dat names, here 127.0.0.1:1, where nothing listens: a
        // selector's query ends at the connection error
        private sealed class LoggedIn : IDisposable
        {
            /// <summary>
            /// Each fact builds its own LoggedIn inside a using, so the connection it adds is
            /// cleared when the fact ends.
            /// </summary>
            public LoggedIn()
            {
                var context = new DefaultHttpContext();
                var cache = new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()));
                // The arguments after the key are the idle timeout (five minutes), the I/O timeout
                // (one minute), a callback that always allows the session, a logger factory that
                // logs nothing, and a flag marking the key as new.
                var session = new DistributedSession(cache, Guid.NewGuid().ToString(), TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(1), () => true, NullLoggerFactory.Instance, true);
                context.Features.Set<ISessionFeature>(new SessionFeature { Session = session });
                // The data protection provider is ephemeral, so its keys live only in memory for
                // this process.
                HttpContextHelper.Configure(new HttpContextAccessor { HttpContext = context }, new EphemeralDataProtectionProvider());
                // AppConfig.Current is process-wide, so only the first LoggedIn initializes it.
                // CreateDirectory does nothing when the settings directory already exists.
                if (AppConfig.Current == null)
                {
                    Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "settings"));
                    new AppConfig().Init(); // as the program's start does
                }
                // This must come after Configure, because the login is written into the session
                // set on this context.
                SessionManager.SetLoginInfo(new LoginUserInfo { CompanyID = 7, AccountID = 3, UserID = 5, DataBase = "erp_3", IsERP = 1, IsActived = 1 });
                ConnectionUtils.AddConnection(new ConnectionConfig { ConfigId = "TelriDor_db__file0", ConnectionString = new ConnectionEntity { DBServer = "127.0.0.1,1", DBName = "fxmaster", DBUserName = "sa", DBPassword = "x" } });
                // as the start's UseSqlServer does
                IocManager.Instance.RegisterIfNot<IConnectionStringProvider, ConnectionStringProvider>();
                IocManager.Instance.RegisterIfNot<IDbContextFactory, SqlDbContextFactory>();
            }

            /// <summary>
            /// Clearing the connections keeps the unreachable master from carrying over into other
            /// facts of the collection.
            /// </summary>
            public void Dispose() => ConnectionUtils.ClearConnection();
        }

        [Fact]
        public void AnExactLookupAsksNothingWithoutAFilterAndTheDatabaseWithOne()
        {
            using var login = new LoggedIn();
            var partners = new BtypeColumnService();

            // With IsSkipExactQuery set, or with an empty filter, QueryExactly returns null before
            // any query. Only the third call, with a filter and a BidType, goes to the database.
            Assert.Null(partners.QueryExactly(new BTypeSelectorPageParam { Filter = "K01", IsSkipExactQuery = true }));
            Assert.Null(partners.QueryExactly(new BTypeSelectorPageParam { Filter = "" }));
            Assert.ThrowsAny<SqlException>(() => partners.QueryExactly(new BTypeSelectorPageParam { Filter = "K01", BidType = 1 }));
        }

        [Fact]
        public void TheAccountDropdownListsFromTheDatabaseByTheKindOfItsBill()
        {
            using var login = new LoggedIn();
            var dropdown = new AtypeDropDownService();

            // GetQueyType answers from the bill type without a connection. Only QueryData, asked
            // for page 1 of 20 rows, reaches the database and throws.
            Assert.Equal("2", dropdown.GetQueyType(BillType.INVOICE_SALE_VCHTYPE));
            Assert.Equal("businesstype", dropdown.GetQueyType(BillType.SALE_VCHTYPE));
            Assert.Equal("otherin", dropdown.GetQueyType(BillType.OTHERINBILLL_VCHTYPE));
            Assert.Equal("expense", dropdown.GetQueyType(BillType.PAYMENT_VCHTYPE));
            Assert.Equal("bank", dropdown.GetQueyType(BillType.ALLOT_VCHTYPE));
            Assert.ThrowsAny<SqlException>(() => dropdown.QueryData(new ATypeSelecotrPageParam { BillType = (int)BillType.SALE_VCHTYPE }, 1, 20));
        }

        [Fact]
        public void AnAccountsSideIsReceivableOrPayableByItsBillsNumberWhole()
        {
            // No LoggedIn here: GetPreType answers from the bill type number alone, with no
            // session or connection.
            var accounts = new AtypeColumnService();

            Assert.Equal("ar", accounts.GetPreType((int)BillType.SALE_VCHTYPE));
            Assert.Equal("ap", accounts.GetPreType((int)BillType.BUY_VCHTYPE));
            // 4 is receivable, 45 too; neither is read inside the other, nor 14 inside 148
            Assert.Equal("ar", accounts.GetPreType(45));
            Assert.Equal("", accounts.GetPreType(14));
        }

        [Fact]
        public void ThePromotionsAnOrderMeetsAreReadFromTheDatabaseThoughTheGridSkipsItsFirstQuery()
        {
            using var login = new LoggedIn();
            // The QueryData getter itself runs the query, so merely reading the property throws.
            var promotions = new PromoListSelectorDataProvider(new PromoListSelectorPageParam { Sid = 1 });

            Assert.ThrowsAny<SqlException>(() => promotions.QueryData);
        }

        [Fact]
        public void ASettlementBillSearchListsTheBillTypesOfTheDirectionAndChargeOffTypeItIsGiven()
        {
            using var login = new LoggedIn();
            // reportName follows the page parameters. Charge-off type 1 gives "190" one way and
            // "189" the other, while type 5 stays "190" even when changed out. SetQueryParams
            // replaces the parameters the constructor was given.
            var bills = new LoadBillDataProvider(new LoadBillPageParam { ChargeoffType = 1, IsChangeOut = false });
            Assert.Equal("190", bills.reportName());

            bills.SetQueryParams(new LoadBillPageParam { ChargeoffType = 1, IsChangeOut = true });
            Assert.Equal("189", bills.reportName());
            bills.SetQueryParams(new LoadBillPageParam { ChargeoffType = 5, IsChangeOut = true });
            Assert.Equal("190", bills.reportName());
        }

        [Fact]
        public void ASelectorsGridRefreshQueriesByTheFilterTheUserSet()
        {
            using var login = new LoggedIn();
            var contacts = new ReceiverDataSource(new ReceiverPageParams { DealbID = 1 });
            var requests = new SelectPQSendBillDataProvider(new SelectPQBILLPageParam { QCState = "0", Maker = "" });
            var requestLines = new SelectPQSendBillDetailDataProvider(new SelectPQBILLPageParam { SourceBillType = (int)BillType.BUYREQUESTBILL_VCHTYPE });

            // Each SetQueryParams replaces the whole parameter object, so the values read back
            // below are the new ones, not the ones passed to the constructors.
            contacts.SetQueryParams(new ReceiverPageParams { DealbID = 1, Filter = "Li" });
            requests.SetQueryParams(new SelectPQBILLPageParam { QCState = "1", Maker = "Wang" });
            requestLines.SetQueryParams(new SelectPQBILLPageParam { SourceBillType = (int)BillType.SelfMadeRequest });

            Assert.Equal("Li", ((ReceiverPageParams)contacts.GetQueryParams()).Filter);
            var filter = (SelectPQBILLPageParam)requests.GetQueryParams();
            Assert.Equal(("1", "Wang"), (filter.QCState, filter.Maker));
            // the lines' report, and so their procedure, follow the newly chosen kind of request
            Assert.Equal(((int)BillType.SelfMadeRequest).ToString(), requestLines.reportName());
        }

        [Fact]
        public void ABillOpensInThePageListedForItsTypeAtItsSize()
        {
            // GetLoadUrl needs no login. It returns a page path with its window width and height,
            // and null for NOT_VCHTYPE.
            var gathering = SelectorUtilsService.GetLoadUrl((int)BillType.GATHERING_VCHTYPE);
            var buy = SelectorUtilsService.GetLoadUrl((int)BillType.BUY_VCHTYPE);

            Assert.Equal(("[FxCoreUI]/Arap/GatheringBill/GatheringBill.gspx", 1000, 800), (gathering.Url, gathering.Width, gathering.Height));
            Assert.Equal(("[FxCoreUI]/Buy/BuyBill/BuyBill.gspx", 1150, 800), (buy.Url, buy.Width, buy.Height));
            Assert.Null(SelectorUtilsService.GetLoadUrl((int)BillType.NOT_VCHTYPE));
        }
    }
}
