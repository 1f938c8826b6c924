using System.Data.SqlClient;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock.Dtos;
using TelriDor.Web.BasicConfigModules.BusinessIni.IniStock.Edit;
using Xunit;
using static Enterprise.Tests.TelriDorBasicConfig.BasicConfigBoot;

namespace Enterprise.Tests.TelriDorBasicConfig
{
    /// <summary>
    /// The business initialisation's pages (037): an opening stock's save through its page asks the account
    /// database whether the books are opened before anything else; behind the login (the user put into the
    /// session as LoginService does once its licence check has passed).
    /// </summary>
    // alone: it boots the modules into the shared container and sets the current request
    [Collection("ContentRoot")]
    public class BasicConfigOpeningStockTests
    {
        [Fact]
        public void AnOpeningStocksSaveFirstAsksWhetherTheBooksAreOpened()
        {
            using var login = LoggedIn();
            // the opening stock at a moving average, as its page posts it
            var page = new EditIni_Weighted();
            var input = new IniStockInput { PID = 3, KID = 1, Costing = 0, PtypeUnits = "1", Qty = 2, CostPrice = 5, CostTotal = 10 };

            // opening balances come before the books are opened: the save's first SQL is that check
            var reached = Assert.ThrowsAny<SqlException>(() => page.Save(input));
            Assert.Contains(nameof(EditIni_Weighted.CanModifyIni), reached.StackTrace);
        }
    }
}
