/*
 * Exercises the data layer's parameter collection, query builders and transaction handling through
 * a DbContext whose server is never reached. The tests read generated SQL text or parameter
 * counts; the insert test catches its SQL as it is logged just before the failed execution. The
 * transaction test swaps a fake IDbTransaction into the context to see how Commit and Rollback
 * follow one another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data;
using System.Reflection;
using JalviTec.ORM;
using JalviTec.ORM.DapperExtensions;
using SqlSugar;
using TelriDor.DbConnection;
using Xunit;

namespace Enterprise.Tests.TelriDorBase
{
    public class SqlParametersTests
    {
        public class StockRow
        {
            public int KID { get; set; }
            public string Memo { get; set; }
            public decimal Qty { get; set; }
        }

        [Fact]
        public void SameNameWithOrWithoutPrefixIsOneParameter()
        {
            var parameters = new SqlDbParameters();
            // A leading @ is not part of the name, so @kid and kid fill one parameter and :pid
            // adds a second, giving 2.
            parameters.Add("@kid", 1);
            parameters.Add("kid", 2);
            parameters.Add(":pid", 3);

            Assert.Equal(2, parameters.Count());
        }

        public class UnitRow
        {
            public int KID { get; set; }
            public string Name { get; set; }
        }

        [Fact]
        public void JoinInfosBecomeTheJoinsOfTheQuery()
        {
            using var context = new DbContext("Server=127.0.0.1;Database=erp;User Id=sa;Password=x;");

            // The join lambda returns a SqlJoinInfos; its Left type becomes LEFT JOIN [UnitRow],
            // and no INNER JOIN is written.
            var sql = context.Queryable<StockRow, UnitRow>((s, u) => new SqlJoinInfos(SqlJoinType.Left, s.KID == u.KID))
                .Where((s, u) => u.Name == "箱")
                .ToSqlString();

            Assert.Contains("LEFT JOIN", sql);
            Assert.Contains("[UnitRow]", sql);
            Assert.DoesNotContain("INNER JOIN", sql);
        }

        [Fact]
        public void PredicateGroupBuildsParameterisedWhere()
        {
            using var context = new DbContext("Server=127.0.0.1;Database=erp;User Id=sa;Password=x;");
            var parameters = new SqlParameters();
            // The trailing true negates a field predicate, so Eq null becomes IS NOT NULL and Gt
            // 100 becomes Qty <= @Qty_3.
            var group = Predicates.Group(GroupOperator.And,
                Predicates.Field<StockRow>(r => r.KID, Operator.Eq, 5),
                Predicates.Field<StockRow>(r => r.Memo, Operator.Eq, null, true),
                Predicates.Group(GroupOperator.Or,
                    Predicates.Between<StockRow>(r => r.Qty, new BetweenValues { Value1 = 1m, Value2 = 9m }),
                    Predicates.Field<StockRow>(r => r.Qty, Operator.Gt, 100m, true)));

            var sql = group.GetSql(context, parameters);

            // Parameters are numbered in the order they are met across the nested groups: KID_0,
            // then Qty_1 and Qty_2 for the BETWEEN, then Qty_3.
            Assert.Equal("((KID = @KID_0) AND (Memo IS NOT NULL) AND ((Qty BETWEEN @Qty_1 AND @Qty_2) OR (Qty <= @Qty_3)))", sql);
            // The null comparison takes no parameter, so the four parameters come from 5, the two
            // BETWEEN bounds and 100.
            Assert.Equal(4, parameters.Count());
        }

        public class FilterRow
        {
            public int KID { get; set; }
            public int? Qty { get; set; }
            public string Memo { get; set; }
            public bool Closed { get; set; }
        }

        [Fact]
        public void LambdaFiltersBecomeTheWhereClause()
        {
            var ids = new[] { 1, 2 };
            var filters = new List<Expression<Func<FilterRow, bool>>>
            {
                r => r.Qty == 5,
                r => r.Memo == null,
                r => r.Closed == true,
                r => ids.Contains(r.KID)
            };
            // The builder type is found by name in the ORM's assembly, closed over FilterRow, and
            // its nonpublic GetWhereClause is chosen by the filter list's type.
            var builder = typeof(ColumnMapperAttribute).Assembly.GetType("JalviTec.ORM.ContextExtensions.Common.ExtenseableCommon`1").MakeGenericType(typeof(FilterRow));
            var getWhereClause = builder.GetMethod("GetWhereClause", BindingFlags.NonPublic | BindingFlags.Instance, new[] { filters.GetType() });

            var where = (string)getWhereClause.Invoke(Activator.CreateInstance(builder, true), new object[] { filters });

            // Values are written into the text rather than bound as parameters: == null becomes IS
            // NULL, true becomes 1 and Contains on a local array becomes in (1,2), with the
            // filters joined by AND.
            Assert.Equal(" WHERE  ([Qty] = 5) AND  ([Memo] IS NULL) AND  ([Closed] = 1) AND [KID] in (1,2)", where);
        }

        [TableMapper("Bas_UnitCode")]
        public class UnitCodeRow
        {
            [ColumnMapper(IsPrimaryKey = true)]
            public string Code { get; set; }
            public string Name { get; set; }
        }

        [TableMapper("Bas_UnitCode")]
        public class UnitCodeNameRow
        {
            [ColumnMapper(IsPrimaryKey = true)]
            public string Code { get; set; }
            public string FullName { get; set; }
        }

        [Fact]
        public void DeclaredKeyIsInsertedForEveryEntityOfItsTable()
        {
            using var context = new DbContext("Server=127.0.0.1;Database=erp;User Id=sa;Password=x;Connect Timeout=1;");
            // SqlSugarClient is read by reflection so that OnLogExecuting can record each
            // statement before it is sent.
            var client = (ISqlSugarClient)typeof(SqlSugarContext).GetProperty("SqlSugarClient", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(context);
            var sql = "";
            client.Aop.OnLogExecuting = (text, pars) => sql = text;

            // Execution fails at the unreachable server, and Connect Timeout=1 keeps that failure
            // short. The logged SQL still lists the string key Code beside Name, and the second
            // entity on Bas_UnitCode does the same.
            Assert.ThrowsAny<Exception>(() => context.Insertable(new UnitCodeRow { Code = "U01", Name = "箱" }).ExecuteCommand());
            Assert.Contains("([Code],[Name])", sql);
            Assert.ThrowsAny<Exception>(() => context.Insertable(new UnitCodeNameRow { Code = "U01", FullName = "包装箱" }).ExecuteCommand());
            Assert.Contains("([Code],[FullName])", sql);
        }

        /// <summary>
        /// Commit throws as a deadlock would, and Rollback throws the error of a finished
        /// SqlTransaction, so any Rollback that reached this fake would surface.
        /// </summary>
        private class DeadlockedTransaction : IDbTransaction
        {
            public IDbConnection Connection => null;
            public IsolationLevel IsolationLevel => IsolationLevel.ReadCommitted;
            public void Commit() => throw new InvalidOperationException("deadlock victim");
            public void Rollback() => throw new InvalidOperationException("This SqlTransaction has completed; it is no longer usable.");
            public void Dispose() { }
        }

        [Fact]
        public void FailedCommitEndsTheTransactionSoRollbackKeepsTheError()
        {
            using var context = new DbContext("Server=127.0.0.1;Database=erp;User Id=sa;Password=x;");
            context.Set(transaction: new DeadlockedTransaction());

            // If context.Rollback in the catch threw, its error would replace the commit's and the
            // message check would fail. Passing shows the commit's error comes through and the
            // context no longer reports a transaction.
            var error = Assert.Throws<InvalidOperationException>(() =>
            {
                try { context.Commit(); }
                catch { context.Rollback(); throw; }
            });

            Assert.Equal("deadlock victim", error.Message);
            Assert.False(context.HasBeginTransaction());
        }
    }
}
