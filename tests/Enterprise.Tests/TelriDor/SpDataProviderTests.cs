/*
 * Drives SpDataProviderBase<Args> through a small subclass whose QueryExactly returns a fixed
 * DataTable, so the tests see only the base's own counting and sorting. The base reads its
 * arguments from queryParams, which SetQueryParams fills, and writes the sort it builds back into
 * that same Args object's OrderBy.
 */
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using Xunit;

namespace Enterprise.Tests.TelriDorCore
{
    public class SpDataProviderTests
    {
        [Fact]
        public void FirstQueryIsSkippedThenAnExactResultGivesTheRowCount()
        {
            var table = new DataTable();
            table.Columns.Add("id", typeof(int));
            table.Rows.Add(1);
            table.Rows.Add(2);
            table.Rows.Add(3);
            var source = new Source(new Args(), table);

            // The first count comes back 0 although the table holds three rows; only after
            // InvalidateCache does the count read the exact table's 3 rows.
            Assert.Equal(0, source.GetItemCount());
            source.InvalidateCache();
            Assert.Equal(3, source.GetItemCount());
        }

        [Fact]
        public void OnlyTheFirstOrderReachesTheSqlAndExpandedColumnsSortInThePager()
        {
            var args = new Args();
            var source = new Source(args, null);

            // The field name is bracketed with its ] doubled, and false gives desc, so "a]b"
            // becomes " [a]]b] desc"; the second order, on c, never appears in OrderBy.
            source.SetOrders(new[] { new DataOrder("a]b", false), new DataOrder("c", true) });
            Assert.Equal(" [a]]b] desc", args.OrderBy);

            // An order on a BaseInfoExpand column leaves OrderBy empty but stays in Orders, so
            // sorting on ud1 is left to the pager.
            source.SetOrders(new[] { new DataOrder { DataField = "ud1", BaseInfoExpand = true } });
            Assert.Equal("", args.OrderBy);
            Assert.Equal("ud1", source.Orders[0].DataField);
        }

        public class Args : IPageOrderBy
        {
            public string OrderBy { get; set; }
        }

        private class Source : SpDataProviderBase<Args>
        {
            private readonly DataTable exact;

            public Source(Args args, DataTable exact) : base("", args)
            {
                this.exact = exact;
            }

            public override void SetQueryParams(Args arguemnt)
            {
                queryParams = arguemnt;
            }

            /// <summary>
            /// first and count are ignored, so every call returns the whole table, or null in the
            /// sorting test.
            /// </summary>
            protected override DataTable QueryExactly(int first, int count)
            {
                return exact;
            }
        }
    }
}
