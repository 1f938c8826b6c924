/*
 * Checks the accounting app's helpers that need no database: the pinyin initials code, the memory
 * cache, the DataTable helpers (top rows, column copy, mapping to a list) and ObjectMapper's copy
 * from a period row to its DTO.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Models;
using Xunit;

namespace Enterprise.Tests.Ac
{
    /// <summary>
    /// The accounting app's own System.* helpers that compute without a database.
    /// </summary>
    public class SystemHelperTests
    {
        [Fact]
        public void PinyinCodeTakesEachChineseInitialAndUpperCasesTheRest()
        {
            // 科 and 目 give their initials K and M, the letter a is upper-cased, and the digit 1 is
            // kept. A null input gives an empty string, not an error.
            Assert.Equal("KMA1", DbSqlFun.GetPyCode("科目a1"));
            Assert.Equal(string.Empty, DbSqlFun.GetPyCode(null));
        }

        [Fact]
        public void MemoryCacheKeepsALiveEntryAndFallsBackToTheDefault()
        {
            var key = Guid.NewGuid().ToString();
            MemoryCacheTools.Set(key, "first", TimeSpan.FromMinutes(1));
            // The second Set with the same key does not replace the live entry, so Get still
            // returns "first".
            MemoryCacheTools.Set(key, "second", TimeSpan.FromMinutes(1));
            Assert.Equal("first", MemoryCacheTools.Get(key, "none"));
            MemoryCacheTools.Remove(key);
            // After Remove, Get returns the default the caller passed in.
            Assert.Equal("none", MemoryCacheTools.Get(key, "none"));
        }

        [Fact]
        public void DataTableTopRowsChosenColumnsAndListCopyTheRows()
        {
            var table = new DataTable();
            table.Columns.Add("FYear", typeof(short));
            table.Columns.Add("FMonth", typeof(byte));
            table.Columns.Add("Other", typeof(string));
            for (int month = 1; month <= 3; month++)
                table.Rows.Add((short)2024, (byte)month, "x");

            var top = table.SelectTop(2);
            Assert.Equal(2, top.Rows.Count);
            // Asking for more rows than the table has still returns a new table, not the same
            // instance.
            Assert.NotSame(table, table.SelectTop(5));

            // Columns come out in the order they were asked for, not the table's order, and the
            // unnamed Other column is dropped.
            var columns = top.CopyColumns(new[] { "FMonth", "FYear" });
            Assert.Equal(new[] { "FMonth", "FYear" }, new[] { columns.Columns[0].ColumnName, columns.Columns[1].ColumnName });

            // Rows are mapped to the DTO by column name, keeping the short and byte types of FYear
            // and FMonth.
            List<Ac_Bas_Period_Dto> periods = columns.DataTableToList<Ac_Bas_Period_Dto>();
            Assert.Equal(new byte[] { 1, 2 }, new[] { periods[0].FMonth, periods[1].FMonth });
            Assert.Equal(2024, periods[1].FYear);
        }

        [Fact]
        public void ObjectMapperCopiesAPeriodRowIntoItsTransferObject()
        {
            var row = new Ac_Bas_Period_Db { Id = 7, Sid = 2, FYear = 2024, FMonth = 3, FbeginData = new DateTime(2024, 3, 1), FEndData = new DateTime(2024, 3, 31), IsStartMonth = true };

            // Only some of the period fields are asserted; FbeginData is copied but not checked.
            var dto = ObjectMapper.Mapping<Ac_Bas_Period_Dto>(row);
            Assert.Equal((7L, 2, (short)2024, (byte)3, new DateTime(2024, 3, 31), true), (dto.Id, dto.Sid, dto.FYear, dto.FMonth, dto.FEndData, dto.IsStartMonth));

            Assert.Single(new List<Ac_Bas_Period_Db> { row }.MappingList<Ac_Bas_Period_Dto>());
            // MappingList gives one DTO per row, and Mapping of null gives null rather than
            // throwing.
            Assert.Null(ObjectMapper.Mapping<Ac_Bas_Period_Dto>(null));
        }
    }
}
