using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace Enterprise.Tests.AcWeb
{
    /// <summary>
    /// The accounting jobs that call the ERP through its SDK (054): the asset bills' business bills,
    /// the voucher's business-bill list and its voucher bill page.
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

        // The page asks the SDK for the bill's address first: 054's CommonService, which the
        // accounting container registers from S3.Sdk.ForAc.dll beside it, takes it from the ERP's
        // list of bill pages; then it lists the voucher's bills.
        [Fact]
        public async Task VoucherBusinessBillListTakesTheBillAddressFromTheErpAndQueriesTheBills()
        {
            var client = host.NewClient();
            await Post(client, "Test/tenant.gspx.ajax/Login", "{\"data\":{\"userid\":2}}");

            string body = await client.GetStringAsync("/FxAc/Pages/Accounting/VoucherBusinessBillList.gspx?VoucherId=1&BillType=11");

            Assert.Contains("establishing a connection to SQL Server", body);
            Assert.Contains("VoucherBusinessBillListService.BillQuery", body);
            // the address it took (the page that ends at the database shows none)
            Assert.Equal("[FxCoreUI]/Sale/SaleBill/SaleBill.gspx", global::System.IocManager.Resolve<global::Ac.IBusiness.S3Service.IS3BillShowService>().GetBillUrl(11).MetaData.Url);
        }

        // 审核 is operation 5 (the voucher list's Reviewed): refused to a user without its permission,
        // the system user's goes on to the voucher's state
        [Fact]
        public async Task VoucherBillPageAuditsOnlyWithThePermission()
        {
            var clerk = host.NewClient();
            await Post(clerk, "Test/tenant.gspx.ajax/Login", "{\"data\":{\"userid\":3}}");
            var refused = await Post(clerk, "Pages/Accounting/AccountingVoucherBill.gspx.ajax/UpdateStatus", "{\"operation\":5,\"id\":1}");
            Assert.Contains("无权限进行该操作", await refused.Content.ReadAsStringAsync());

            var system = host.NewClient();
            await Post(system, "Test/tenant.gspx.ajax/Login", "{\"data\":{\"userid\":2}}");
            string body = await (await Post(system, "Pages/Accounting/AccountingVoucherBill.gspx.ajax/UpdateStatus", "{\"operation\":5,\"id\":1}")).Content.ReadAsStringAsync();
            Assert.Contains("establishing a connection to SQL Server", body);
            Assert.Contains("VoucherService.UpdateStatus", body);
        }

        // Deleting a voucher, from its bill page or from the voucher list, is refused to a user
        // without the delete permission before the voucher is read.
        [Fact]
        public async Task VoucherDeleteIsRefusedWithoutThePermission()
        {
            var clerk = host.NewClient();
            await Post(clerk, "Test/tenant.gspx.ajax/Login", "{\"data\":{\"userid\":3}}");

            var bill = await Post(clerk, "Pages/Accounting/AccountingVoucherBill.gspx.ajax/Delete", "{\"id\":1}");
            var list = await Post(clerk, "Pages/Accounting/AccountingVoucherList.gspx.ajax/Delete", "{\"ids\":[1]}");

            Assert.Contains("无权限进行该操作", await bill.Content.ReadAsStringAsync());
            Assert.Contains("无权限进行该操作", await list.Content.ReadAsStringAsync());
        }
    }
}
