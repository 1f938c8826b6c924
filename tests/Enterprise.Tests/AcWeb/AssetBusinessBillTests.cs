using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace Enterprise.Tests.AcWeb
{
    /// <summary>
    /// The accounting jobs that call the ERP through its SDK (054): the asset bills' business bills
    /// and the voucher's business-bill list.
    /// </summary>
    public partial class AcWebPageTests
    {
        [Fact]
        public async Task AssetEntryBusinessBillsReachTheEntryBillServiceAndEndAtTheDatabaseConnection()
        {
            var client = host.NewClient();
            await Post(client, "Test/tenant.gspx.ajax/Login", "{\"data\":{\"userid\":2}}");

            var response = await Post(client, "Pages/Asset/Business/AssetEntryList.gspx.ajax/BatchCreateBusinessBill",
                "{\"par\":{\"Ids\":[1],\"CreateType\":1,\"BillDate\":\"2026-01-05\",\"EId\":1,\"DId\":1}}");
            string body = await response.Content.ReadAsStringAsync();

            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains("establishing a connection to SQL Server", body);
            Assert.Contains("AssetEntryBillService.BatchCreateBusinessBill", body);
        }

        // The page asks the SDK for the bill's address first (the ERP's services are not in the
        // accounting program alone, so it gets none) and then lists the voucher's bills.
        [Fact]
        public async Task VoucherBusinessBillListOpensPastTheBillAddressAndQueriesTheBills()
        {
            var client = host.NewClient();
            await Post(client, "Test/tenant.gspx.ajax/Login", "{\"data\":{\"userid\":2}}");

            string body = await client.GetStringAsync("/FxAc/Pages/Accounting/VoucherBusinessBillList.gspx?VoucherId=1&BillType=11");

            Assert.Contains("establishing a connection to SQL Server", body);
            Assert.Contains("VoucherBusinessBillListService.BillQuery", body);
        }
    }
}
