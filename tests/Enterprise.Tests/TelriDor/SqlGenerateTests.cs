/*
 * Checks the SQL that SqlGenerateBase.Builder composes from its override hooks, and the INSERT
 * text that ToInsertSql makes from a list of objects. Builder prefixes the main columns with the
 * table's alias and each join's columns with that join's alias, then writes FROM, the joins and
 * WHERE. ToInsertSql writes one row of quoted values per object and joins the rows with UNION ALL.
 */
using System.Collections.Generic;
using TelriDor;
using TelriDor.DbConnection.SqlGenerate;
using Xunit;

namespace Enterprise.Tests.TelriDorBase
{
    public class SqlGenerateTests
    {
        /// <summary>
        /// Table and Condition are public fields so single tests can blank them and reach Builder's
        /// empty-WHERE and no-table branches.
        /// </summary>
        private class StockQuery : SqlGenerateBase
        {
            public string Table = "Bill_Stock";
            public string Condition = "a.KID = @kid";
            protected override string FromTable() => Table;
            protected override string ByTableName() => "a";
            protected override string Columns() => "ID,Qty";
            protected override string Where() => Condition;
            protected override List<AttachJoinSqlModel> AttachJoinSQL() => new List<AttachJoinSqlModel>
            {
                new AttachJoinSqlModel { TableName = "Bas_PType", ByName = "p", Columns = "FullName", Join = JoinType.LeftJoin, On = "a.PID = p.PID" }
            };
        }

        [Fact]
        public void BuilderPrefixesColumnsJoinsAndFilters()
        {
            var sql = new StockQuery().Builder();

            Assert.Contains("SELECT a.ID,a.Qty,p.FullName", sql);
            // The spacing is asserted exactly: the alias follows the table, then LEFT JOIN, the
            // joined table with its alias, and the On text as given.
            Assert.Contains("FROM  Bill_Stock a    LEFT JOIN  Bas_PType  p  ON a.PID = p.PID", sql);
            Assert.Contains("WHERE a.KID = @kid", sql);
        }

        private class CrossQuery : StockQuery
        {
            protected override List<AttachJoinSqlModel> AttachJoinSQL() => new List<AttachJoinSqlModel>
            {
                new AttachJoinSqlModel { TableName = "Bas_Stock", ByName = "k", Join = JoinType.CrossJoin }
            };
        }

        [Fact]
        public void BuilderGivesACrossJoinWithNoColumnsNoOnClauseAndNoSelectEntry()
        {
            var sql = new CrossQuery().Builder();

            // A newline straight after a.Qty shows that a join with no Columns adds nothing to the
            // SELECT list, not even a comma.
            Assert.Contains("SELECT a.ID,a.Qty" + System.Environment.NewLine, sql);
            Assert.Contains("CROSS JOIN  Bas_Stock  k ", sql);
            Assert.DoesNotContain(" ON ", sql);
        }

        [Fact]
        public void BuilderLeavesOutEmptyWhereAndRefusesNoTable()
        {
            Assert.DoesNotContain("WHERE", new StockQuery { Condition = " " }.Builder());
            // A blank table name is refused with an EnCodeException whose Code is TableEmpty, so
            // no SQL is returned.
            var error = Assert.Throws<EnCodeException>(() => new StockQuery { Table = "" }.Builder());
            Assert.Equal("TableEmpty", error.Code);
        }

        private class Row
        {
            public string Name { get; set; }
            /// <summary>
            /// IgnoreColumn leaves Note out of both the column list and the values, even where it
            /// holds "x".
            /// </summary>
            [IgnoreColumn]
            public string Note { get; set; }
            /// <summary>
            /// Row_No, marked with ListShowOrder, gets each object's 1-based place in the list, so
            /// O'Neil's row gets '1' and B's row gets '2'.
            /// </summary>
            [ListShowOrder(1)]
            public int Row_No { get; set; }
        }

        [Fact]
        public void InsertSqlSkipsIgnoredColumnsNumbersRowsAndEscapesQuotes()
        {
            var sql = new List<Row> { new Row { Name = "O'Neil", Note = "x" }, new Row { Name = "B" } }.ToInsertSql("#t");

            Assert.DoesNotContain("Note", sql);
            Assert.Contains("'O''Neil','1'", sql);
            Assert.Contains("UNION ALL", sql);
            Assert.Contains("'B','2'", sql);
        }

        private class Priced
        {
            public string Name { get; set; }
            /// <summary>
            /// ColumnEntity writes the column as Price in place of Cost; a value comes out as '2.5'
            /// and a null as an empty quoted string.
            /// </summary>
            [ColumnEntity("Price", typeof(decimal))]
            public decimal? Cost { get; set; }
        }

        [Fact]
        public void InsertSqlWritesAnEmptyValueForANullTypedColumn()
        {
            var sql = new List<Priced> { new Priced { Name = "A", Cost = 2.5m }, new Priced { Name = "B" } }.ToInsertSql("#t");

            Assert.Contains("Price", sql);
            Assert.Contains("'A','2.5'", sql);
            Assert.Contains("'B',''", sql);
        }
    }
}
