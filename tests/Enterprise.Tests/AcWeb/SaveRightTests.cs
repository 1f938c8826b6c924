/*
 * Checks that pages' write methods, posted through their Ajax routes, refuse a user without the
 * needed right and let the system user through. PostAsClerkAndSystem logs one client in as user 3
 * and another as user 2, posts the same body to the method as each, and returns both response
 * bodies. A refusal is recognised by the page's own message text. Getting past the check is
 * recognised by a SQL Server connection error in the reply.
 */
using System.Threading.Tasks;
using Xunit;

namespace Enterprise.Tests.AcWeb
{
    /// <summary>
    /// Saves and other writes that a page offers only with a right: a clerk (user 3, no rights) calling
    /// the Ajax method is refused before anything is read or written; the system user goes on to the database.
    /// </summary>
    public partial class AcWebPageTests
    {
        private async Task<(string refused, string allowed)> PostAsClerkAndSystem(string pageMethod, string json)
        {
            // Each user gets its own client so the two logins stay apart; both logins finish
            // before either page call is posted.
            var clerk = host.NewClient();
            await Post(clerk, "Test/tenant.gspx.ajax/Login", "{\"data\":{\"userid\":3}}");
            var system = host.NewClient();
            await Post(system, "Test/tenant.gspx.ajax/Login", "{\"data\":{\"userid\":2}}");

            // The clerk's call is awaited before the system user's. Each body is read as a string
            // whatever its status, so a refusal and an error are both just text to match.
            return (await (await Post(clerk, pageMethod, json)).Content.ReadAsStringAsync(),
                    await (await Post(system, pageMethod, json)).Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task OpeningBalanceSaveNeedsTheUpdateRight()
        {
            var (refused, allowed) = await PostAsClerkAndSystem("Pages/BasicSet/FinanceInitList.gspx.ajax/Save", "{\"par\":{\"Cid\":1,\"Main\":[{}]}}");

            Assert.Contains("没有修改期初数据的权限", refused);
            // The system user's call reaches the database, so its reply carries the connection
            // failure instead of a refusal.
            Assert.Contains("establishing a connection to SQL Server", allowed);
        }

        [Fact]
        public async Task CashierStartPeriodSaveNeedsTheUpdateRight()
        {
            var (refused, allowed) = await PostAsClerkAndSystem("Pages/Cashier/Basic/CashierPeriodEdit.gspx.ajax/Save", "{\"par\":{\"PeriodId\":1}}");

            Assert.Contains("没有修改权限", refused);
            Assert.Contains("establishing a connection to SQL Server", allowed);
        }

        [Fact]
        public async Task NewBankStatementSaveNeedsTheAddRight()
        {
            // An Id of 0 is a new statement, so the add right is the one asked, not the update
            // right.
            var (refused, allowed) = await PostAsClerkAndSystem("Pages/Cashier/Business/CashierAccountBillEdit.gspx.ajax/Save", "{\"par\":{\"Id\":0,\"Caid\":1}}");

            Assert.Contains("您没有新增权限", refused);
            Assert.Contains("establishing a connection to SQL Server", allowed);
        }

        [Fact]
        public async Task NewImpairmentProvisionSaveNeedsTheAddRight()
        {
            var (refused, allowed) = await PostAsClerkAndSystem("Pages/Asset/Business/ImpairmentProvisionEdit.gspx.ajax/Save", "{\"par\":{\"AsId\":1}}");

            Assert.Contains("您没有新增权限", refused);
            Assert.Contains("establishing a connection to SQL Server", allowed);
        }

        // the business-bill import's vouchers need the import right; the cash flow distribution's
        // changes need its update right
        [Theory]
        [InlineData("Pages/Accounting/BusinessBillVoucherImport.gspx.ajax/BatchCreate", "{\"billType\":34,\"summaryType\":0,\"billNumberId\":[1],\"isPreview\":false}")]
        [InlineData("Pages/Accounting/BusinessBillVoucherImport.gspx.ajax/BatchDelete", "{\"billType\":34,\"billNumberId\":[1]}")]
        [InlineData("Pages/CashFlow/FlowDataDistributionEdit.gspx.ajax/SaveFlowData", "{\"par\":{\"VoucherId\":1,\"ProjectId\":1,\"Total\":5}}")]
        [InlineData("Pages/CashFlow/FlowDataDistributionEdit.gspx.ajax/DistributionStateProcess", "{\"voucherId\":1}")]
        [InlineData("Pages/CashFlow/FlowDataDistributionList.gspx.ajax/VoucherLock", "{\"voucherIds\":[1],\"isLock\":true}")]
        public async Task VoucherWritesNeedTheirRight(string pageMethod, string json)
        {
            // All five methods share one refusal message, so one pair of checks covers every row
            // of data.
            var (refused, allowed) = await PostAsClerkAndSystem(pageMethod, json);

            Assert.Contains("无权限进行该操作", refused);
            Assert.Contains("establishing a connection to SQL Server", allowed);
        }
    }
}
