/*
 * Checks that DbTreeDataSource builds a tree from a flat table. A row whose parent id equals the
 * root value becomes a top node, and any other row hangs under the row whose id matches its parent
 * id. Nodes keep the table's row order, and each node carries its row as data.
 */
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using Xunit;

namespace Enterprise.Tests.Galbenia
{
    public class DbTreeDataSourceTests
    {
        [Fact]
        public void RowsHangUnderTheRowTheirParentIdNames()
        {
            var table = new DataTable();
            table.Columns.Add("name");
            table.Columns.Add("typeid");
            table.Columns.Add("parid");
            // The child "b" comes before its parent "a" in the table, so a parent does not need to
            // come first.
            table.Rows.Add("b", "2", "1");
            table.Rows.Add("a", "1", "root");
            table.Rows.Add("c", "3", "1");
            table.Rows.Add("d", "4", "root");

            var nodes = TreeView.GetNodeScriptData(new DbTreeDataSource(table, "name", "typeid", "parid", "root"));

            // The top nodes are the two rows whose parid is "root", in table order.
            Assert.Equal(new[] { "a", "d" }, nodes.Select(n => n.GetValue<string>("text")).ToArray());
            var children = nodes[0].GetValue<IHashObjectList>("childNodes");
            Assert.Equal(new[] { "b", "c" }, children.Select(n => n.GetValue<string>("text")).ToArray());
            // The node's data holds the row's columns, so c's typeid reads back as "3".
            Assert.Equal("3", children[1].GetValue<IHashObject>("data").GetValue<string>("typeid"));
        }
    }
}
