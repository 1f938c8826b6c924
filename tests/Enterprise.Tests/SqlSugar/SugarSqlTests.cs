using System;
using System.Collections.Generic;
using System.Linq;
using SqlSugar;
using Xunit;

namespace Enterprise.Tests.SugarOrm
{
    /// <summary>
    /// The SQL the SqlSugar stand-in sends for the callers' query shapes. The logging hook the
    /// callers set (Aop.OnLogExecuting) runs before any connection opens; here it stops the
    /// statement, so no database is needed.
    /// </summary>
    public class SugarSqlTests
    {
        [SugarTable("Ac_Bas_Account")]
        public class Account
        {
            [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
            public long Id { get; set; }
            [SugarColumn(ColumnName = "usercode")]
            public string UserCode { get; set; }
            public string FullName { get; set; }
            public bool IsStop { get; set; }
            public int? Sid { get; set; }
            [SugarColumn(IsIgnore = true)]
            public List<Account> Children { get; set; }
        }

        [SugarTable("Ac_Bill_Voucher_Item")]
        public class Item
        {
            [SugarColumn(IsPrimaryKey = true)]
            public long Id { get; set; }
            public long Aid { get; set; }
            public decimal Total { get; set; }
        }

        private class Sent : Exception
        {
            public Sent(string sql, SugarParameter[] parameters) { Sql = sql; Parameters = parameters.ToDictionary(p => p.ParameterName, p => p.Value); }
            public string Sql { get; }
            public Dictionary<string, object> Parameters { get; }
        }

        private static SqlSugarClient Client() => new SqlSugarClient(
            new ConnectionConfig { DbType = DbType.SqlServer, ConnectionString = "Server=127.0.0.1;Database=none", IsAutoCloseConnection = true },
            db => db.Aop.OnLogExecuting = (sql, pars) => throw new Sent(sql, pars));

        private static Sent Capture(Action run) => Assert.Throws<Sent>(run);

        [Fact]
        public void Where_lambda_becomes_parameterised_sql_with_mapped_columns()
        {
            var ids = new long[] { 3, 4 };
            string name = null;
            var sent = Capture(() => Client().Queryable<Account>()
                .Where(a => !a.IsStop && ids.Contains(a.Id) && a.UserCode.StartsWith("10") && a.FullName == name)
                .WhereIF(false, a => a.Sid == 9)
                .OrderBy(a => a.UserCode, OrderByType.Desc).ToList());

            var p = sent.Parameters.Keys.ToList();
            Assert.Equal($"SELECT * FROM [Ac_Bas_Account] [it] WHERE (((NOT ([it].[IsStop] = 1) AND ([it].[Id] IN ({p[0]},{p[1]}))) AND ([it].[usercode] LIKE {p[2]} + '%')) AND ([it].[FullName] IS NULL)) ORDER BY [it].[usercode] DESC", sent.Sql);
            Assert.Equal(new object[] { 3L, 4L, "10" }, sent.Parameters.Values);
        }

        [Fact]
        public void Paging_counts_all_rows_first_and_reads_one_page_with_offset()
        {
            var total = 0;
            var count = Capture(() => Client().Queryable<Account>().Where(a => a.Sid == 2).OrderBy("UserCode").ToPageList(3, 20, ref total));
            var page = Capture(() => Client().Queryable<Account>().Where(a => a.Sid == 2).OrderBy("UserCode").ToPageList(3, 20));

            Assert.Equal($"SELECT COUNT(1) FROM (SELECT * FROM [Ac_Bas_Account] [it] WHERE ([it].[Sid] = {count.Parameters.Keys.Single()})) CountTable", count.Sql);
            Assert.EndsWith("ORDER BY UserCode OFFSET 40 ROWS FETCH NEXT 20 ROWS ONLY", page.Sql);
        }

        [Fact]
        public void Join_lambda_names_the_tables_and_select_projects_columns()
        {
            var sent = Capture(() => Client().Queryable<Account, Item>((a, i) => new object[] { JoinType.Left, a.Id == i.Aid })
                .Where((a, i) => i.Total > 0)
                .Select((a, i) => new { a.UserCode, i.Total }).ToList());

            Assert.Equal($"SELECT [a].[usercode] AS [UserCode], [i].[Total] AS [Total] FROM [Ac_Bas_Account] [a] LEFT JOIN [Ac_Bill_Voucher_Item] [i] ON ([a].[Id] = [i].[Aid]) WHERE ([i].[Total] > {sent.Parameters.Keys.Single()})", sent.Sql);
        }

        [Fact]
        public void Insert_leaves_out_identity_ignored_and_null_columns_and_reads_back_the_identity()
        {
            var sent = Capture(() => Client().Insertable(new Account { UserCode = "1001", Sid = 2 }).IgnoreColumns(true).ExecuteReturnIdentity());

            Assert.Equal("INSERT INTO [Ac_Bas_Account] ([usercode],[IsStop],[Sid]) VALUES (@i0_0,@i0_1,@i0_2);SELECT SCOPE_IDENTITY();", sent.Sql);
            Assert.Equal(new object[] { "1001", false, 2 }, sent.Parameters.Values);
        }

        [Fact]
        public void Update_of_an_entity_sets_its_columns_by_key_and_set_form_uses_the_condition()
        {
            var byKey = Capture(() => Client().Updateable(new Account { Id = 7, UserCode = "1002", FullName = "Cash" }).UpdateColumns(a => new { a.UserCode, a.FullName }).ExecuteCommand());
            Assert.Equal("UPDATE [Ac_Bas_Account] SET [usercode] = @u0, [FullName] = @u1 WHERE [Id] = @u2", byKey.Sql);
            Assert.Equal(7L, byKey.Parameters["@u2"]);

            var bySet = Capture(() => Client().Updateable<Account>().SetColumns(a => new Account { IsStop = true }).Where(a => a.Sid == 2).ExecuteCommand());
            var p = bySet.Parameters.Keys.ToList();
            Assert.Equal($"UPDATE [Ac_Bas_Account] SET [IsStop] = {p[0]} WHERE ([Sid] = {p[1]})", bySet.Sql);
        }

        [Fact]
        public void Delete_by_keys_and_by_condition()
        {
            var sent = Capture(() => Client().Deleteable<Account>().In(new long[] { 5, 6 }).Where(a => a.Sid == 1).ExecuteCommand());
            var p = sent.Parameters.Keys.ToList();
            Assert.Equal($"DELETE FROM [Ac_Bas_Account] WHERE ([Id] IN ({p[0]},{p[1]})) AND ([Sid] = {p[2]})", sent.Sql);
        }

        [Fact]
        public void Expressionable_joins_its_parts_into_one_condition()
        {
            var exp = Expressionable.Create<Account>().And(a => a.Sid == 2).AndIF(false, a => a.IsStop).Or(a => a.UserCode == "x");
            var sent = Capture(() => Client().Queryable<Account>().Where(exp.ToExpression()).ToList());
            var p = sent.Parameters.Keys.ToList();
            Assert.EndsWith($"WHERE (([it].[Sid] = {p[0]}) OR ([it].[usercode] = {p[1]}))", sent.Sql);
        }
    }
}
