/*
 * Checks the text-cell rules the voucher import applies to each sheet row, where a null result
 * means the cell passes and a string is the message shown. It also checks how VoucherBillService
 * builds TypeNo from the voucher word and number.
 */
using Ac.Business.Bill.Voucher;
using Ac.Model.Enum.Bill;
using Ac.Sdk.S3.Service.Utils;
using Models;
using Xunit;

namespace Enterprise.Tests.Ac
{
    /// <summary>
    /// Rules of the voucher import and the voucher word number: the text cells of a sheet row, and
    /// the TypeNo the lists show.
    /// </summary>
    public class VoucherImportRuleTests
    {
        [Fact]
        public void ImportTextCellsAreCheckedForFormatListAndDigits()
        {
            Assert.Null(BasicVerify.RequiredDateTime("2024-01-05", "凭证日期", "yyyy-MM-dd"));
            // Slashes do not match the exact yyyy-MM-dd format, so the date is rejected.
            Assert.NotNull(BasicVerify.RequiredDateTime("2024/01/05", "凭证日期", "yyyy-MM-dd"));
            Assert.Equal("凭证日期不能为空", BasicVerify.RequiredDateTime("", "凭证日期", "yyyy-MM-dd"));
            Assert.Null(BasicVerify.RequiredRange("收", "凭证字", new[] { "记", "收", "付", "转" }));
            Assert.NotNull(BasicVerify.RequiredRange("借", "凭证字", new[] { "记", "收", "付", "转" }));
            // Range lets an empty cell pass as an optional value, while RequiredDateTime rejects
            // an empty cell.
            Assert.Null(BasicVerify.Range("", "汇率", 0, decimal.MaxValue, 2));
            Assert.Equal("汇率必须是数字", BasicVerify.Range("abc", "汇率", 0, decimal.MaxValue, 2));
            // 1.234 has three decimals, which is over the limit of 2.
            Assert.Equal("汇率小数位数不能超过2位", BasicVerify.Range("1.234", "汇率", 0, decimal.MaxValue, 2));
        }

        [Fact]
        public void VoucherTypeNumberJoinsTheVoucherWordAndNumber()
        {
            var index = new Ac_Bill_Voucher_Index_Db { Type = BillVoucherType.Collect, VoucherNo = 15 };
            // VoucherTypeNoSet writes TypeNo on the index it is given. Collect gives the voucher
            // word 收, which is joined to the number 15 with an underscore.
            new VoucherBillService().VoucherTypeNoSet(index);
            Assert.Equal("收_15", index.TypeNo);
        }
    }
}
