/*
 * Tests MemoryPagerDataSource through a subclass whose DoQuery builds a four-row table and removes
 * rows below MinQty. Create binds MinQty to 2 from a HashObject keyed minQty, which leaves b, c
 * and d. Each test then adds orders and filters and checks that paging, counts and summaries all
 * work on the filtered rows, and that the query ran only once.
 */
using System.Data;
using System.Linq;
using Galbenia.Web.DataSources;
using Galbenia.Web.Models;
using Galbenia.Web.Script;
using Xunit;

namespace Enterprise.Tests.Galbenia
{
    public class MemoryPagerDataSourceTests
    {
        public class LineParams : IMemoryQueryParams
        {
            public int MinQty { get; set; }
        }

        public class LineDataSource : MemoryPagerDataSource<LineParams>
        {
            /// <summary>
            /// Counts DoQuery calls, so a test can see that one built table serves several reads.
            /// </summary>
            public int Loads;

            protected override DataTable DoQuery()
            {
                Loads++;
                var table = new DataTable();
                table.Columns.Add("Name", typeof(string));
                table.Columns.Add("Qty", typeof(decimal));
                foreach (var row in new object[][] { new object[] { "a", 1m }, new object[] { "b", 5m }, new object[] { "c", 3m }, new object[] { "d", 4m } })
                    table.Rows.Add(row);
                // queryParams is filled by SetQueryParams, so DoQuery depends on that call coming
                // first; with MinQty 2 the filter is Qty < 2 and only a goes.
                foreach (DataRow row in table.Select("Qty < " + queryParams.MinQty))
                    table.Rows.Remove(row);
                return table;
            }
        }

        private static LineDataSource Create()
        {
            var source = new LineDataSource();
            source.SetQueryParams(new HashObject(new[] { "minQty" }, new object[] { 2 }));
            return source;
        }

        [Fact]
        public void PageIsCutFromTheFilteredSortedRows()
        {
            var source = Create();
            source.SetOrders(new[] { new DataOrder("Qty", false) });
            source.SetFilter(new DataFilter(new[] { new DataFilterItem("Name <> 'b'") }, false));

            // After the filter only c (3) and d (4) remain; ordered on Qty with the false flag and
            // read from position 1, the page holds just c.
            var page = (_ScriptDbItemList)source.GetItemList(1, 5);

            Assert.Equal(2, source.GetItemCount());
            Assert.Equal(new[] { "Name", "Qty" }, page.fields);
            Assert.Equal(new object[] { "c" }, page.rows.Cast<object[]>().Select(r => r[0]).ToArray());
            // Listing and counting share the same single DoQuery call.
            Assert.Equal(1, source.Loads);
        }

        [Fact]
        public void SummaryItemsAreSummedOverTheFilteredRows()
        {
            var source = Create();
            source.SetFilter(new DataFilter(new[] { new DataFilterItem("Qty > 3") }, false));
            var items = new SummaryItemCollection();
            items.Add("Qty");
            items.Add("Name", "given");

            source.ExportSummaryItems(items);

            // Qty > 3 leaves b 5 and d 4, so the summed Qty is 9; the Name item keeps the value it
            // was added with.
            Assert.Equal(9m, items[0].Value);
            Assert.Equal("given", items[1].Value);
        }
    }
}
