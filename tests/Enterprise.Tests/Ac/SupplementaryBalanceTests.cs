using System.Linq;
using Ac.Business.TypeS.Report.Ledger;
using Ac.Model.Report;
using Xunit;

namespace Enterprise.Tests.Ac
{
    /// <summary>
    /// The supplementary balance table's total rows: the detail rows of a currency are summed into
    /// its total rows (SortId 10000000 and 10000010, Type 7), a credit opening balance is shown
    /// positive with its quantity, and the unit price is the total over the quantity.
    /// </summary>
    public class SupplementaryBalanceTests
    {
        [Fact]
        public void TotalRowsSumTheCurrencyDetailsAndShowACreditBalancePositive()
        {
            var models = new[]
            {
                new SupplementaryAccountingBalanceTableListDto { SortId = 10000000, Cid = 1, Type = 7, UserCode = "b" },
                new SupplementaryAccountingBalanceTableListDto { SortId = 10000010, Cid = 1, Type = 7, UserCode = "a" },
                new SupplementaryAccountingBalanceTableListDto { SortId = 10000000, Cid = 1, Type = 1, UserCode = "c" },
            };
            var details = new[]
            {
                new SupplementaryAccountingBalanceTableListDto { Cid = 1, IniTotal = -30, IniQty = -3, EndTotal = 40 },
                new SupplementaryAccountingBalanceTableListDto { Cid = 1, IniTotal = -20, IniQty = -2, EndTotal = 0 },
            };

            var rows = new SupplementaryAccountingBalanceTableService().LoadRelations(models, details).Data.ToList();

            Assert.Equal(new[] { "a", "b" }, rows.Select(r => r.UserCode));
            Assert.All(rows, r =>
            {
                Assert.Equal(50, r.IniTotal);
                Assert.Equal(5, r.IniQty);
                Assert.Equal(10, r.IniPrice);
                Assert.Equal(1, r.IniDirection);
                Assert.Equal(40, r.EndTotal);
                Assert.Equal(-1, r.EndDirection);
            });
        }
    }
}
