/*
 * Cross-checks two lookups of a bill type's index table, BillIndexHelper.GetIndexTableName and the
 * GetIndexTable extension, and requires them to agree, ignoring case, for every BillType that both
 * of them know.
 */
using System;
using System.Linq;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using Xunit;

namespace Enterprise.Tests.TelriDorBase
{
    public class BillIndexTableTests
    {
        [Fact]
        public void BillIndexHelperAndTheBillTableNameTheSameIndexTableForEveryBillBothKnow()
        {
            // Distinct drops enum members that share a value. A type is kept only when both
            // lookups give a name, so a table that only one side knows is never compared.
            var known = Enum.GetValues(typeof(BillType)).Cast<BillType>().Distinct()
                .Where(type => BillIndexHelper.GetIndexTableName(type) != "" && !string.IsNullOrEmpty(type.GetIndexTable()))
                .ToList();

            Assert.Contains(BillType.SALEORDER_VCHTYPE, known);
            Assert.All(known, type => Assert.Equal(type.GetIndexTable(), BillIndexHelper.GetIndexTableName(type), StringComparer.OrdinalIgnoreCase));
            Assert.Equal("Bill_SaleIndex", BillIndexHelper.GetIndexTableName(BillType.SALE_VCHTYPE));
        }
    }
}
