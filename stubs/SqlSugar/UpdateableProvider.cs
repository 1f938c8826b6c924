// Stand-in replacement for the SqlSugar library: builds "UPDATE [table] SET ... WHERE ..." with
// parameters. With entities, each is updated by its key (or the chosen WHERE columns); without,
// the SetColumns values and Where conditions make one statement.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace SqlSugar
{
    public class UpdateableProvider<T> : IUpdateable<T>
    {
        private readonly SqlSugarProvider context;
        private readonly List<T> entities;
        private readonly EntityInfo entity;
        private readonly QueryBuilder builder;
        private List<string> updateColumns;
        private readonly List<string> ignoreColumns = new List<string>();
        private List<string> whereColumns;
        private readonly List<string> sets = new List<string>();

        internal UpdateableProvider(SqlSugarProvider context, IEnumerable<T> entities)
        {
            this.context = context;
            this.entities = entities?.ToList();
            entity = context.EntityMaintenance.GetEntityInfo(typeof(T));
            builder = new QueryBuilder(context, typeof(T), null);
        }

        private List<string> ColumnNames(LambdaExpression columns) => builder.Translator(columns).Columns(columns.Body, false);

        public IUpdateable<T> UpdateColumns(Expression<Func<T, object>> columns)
        {
            updateColumns = (updateColumns ?? new List<string>()).Concat(ColumnNames(columns)).ToList();
            return this;
        }

        public IUpdateable<T> IgnoreColumns(Expression<Func<T, object>> columns) { ignoreColumns.AddRange(ColumnNames(columns)); return this; }
        public IUpdateable<T> WhereColumns(Expression<Func<T, object>> columns) { whereColumns = ColumnNames(columns); return this; }

        /// <summary>"it => it.A == value" sets A.</summary>
        public IUpdateable<T> SetColumns(Expression<Func<T, bool>> column)
        {
            var equal = (BinaryExpression)column.Body;
            var translator = builder.Translator(column);
            sets.Add("[" + translator.Columns(equal.Left, false)[0] + "] = " + translator.Sql(equal.Right));
            return this;
        }

        /// <summary>"it => new T { A = value, B = it.B + 1 }" sets A and B.</summary>
        public IUpdateable<T> SetColumns(Expression<Func<T, T>> columns)
        {
            var translator = builder.Translator(columns);
            foreach (var binding in ((MemberInitExpression)columns.Body).Bindings.OfType<MemberAssignment>())
            {
                var column = entity.Columns.FirstOrDefault(c => c.PropertyName == binding.Member.Name)?.DbColumnName ?? binding.Member.Name;
                sets.Add("[" + column + "] = " + translator.Sql(binding.Expression));
            }
            return this;
        }

        public IUpdateable<T> SetColumns(Expression<Func<T, object>> column, object value)
        {
            sets.Add("[" + ColumnNames(column)[0] + "] = " + builder.AddParameter(value));
            return this;
        }

        public IUpdateable<T> SetColumnsIF(bool isUpdate, Expression<Func<T, T>> columns) => isUpdate ? SetColumns(columns) : this;

        public IUpdateable<T> Where(Expression<Func<T, bool>> expression) { builder.AddWhere(expression); return this; }
        public IUpdateable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) { if (isWhere) builder.AddWhere(expression); return this; }

        public IUpdateable<T> Where(string whereSql, object parameters = null) { builder.AddWhere(whereSql, parameters); return this; }

        /// <summary>
        /// Names are always wrapped in square brackets in this stub, whatever the database, while
        /// SqlSugar quotes table and column names to suit the configured database type, such as
        /// backticks for MySQL.
        /// </summary>
        private string Table => "[" + entity.DbTableName + "]";

        /// <summary>The statements to run: one for the Set/Where form, one a entity otherwise.</summary>
        internal List<(string Sql, SugarParameter[] Parameters)> ToSql()
        {
            var statements = new List<(string, SugarParameter[])>();
            if (entities == null || sets.Count > 0)
            {
                var where = builder.Wheres.Count > 0 ? " WHERE " + string.Join(" AND ", builder.Wheres) : "";
                statements.Add(("UPDATE " + Table + " SET " + string.Join(", ", sets) + where, builder.Parameters.ToArray()));
                return statements;
            }
            if (entities.Count == 0) return statements;
            var keys = whereColumns ?? entity.Columns.Where(c => c.IsPrimarykey).Select(c => c.DbColumnName).ToList();
            var columns = entity.Columns.Where(c => !c.IsIgnore && !c.IsOnlyIgnoreUpdate && !c.IsPrimarykey && !c.IsIdentity
                && !keys.Contains(c.DbColumnName, StringComparer.OrdinalIgnoreCase)
                && (updateColumns == null || updateColumns.Contains(c.DbColumnName, StringComparer.OrdinalIgnoreCase))
                && !ignoreColumns.Contains(c.DbColumnName, StringComparer.OrdinalIgnoreCase)).ToList();
            var keyColumns = keys.Select(k => entity.Columns.First(c => string.Equals(c.DbColumnName, k, StringComparison.OrdinalIgnoreCase))).ToList();
            if (keyColumns.Count == 0) throw new SqlSugarException("Updateable: " + entity.DbTableName + " has no primary key or WhereColumns", null, null, null);
            foreach (var item in entities)
            {
                var parameters = new List<SugarParameter>(builder.Parameters);
                string Param(EntityColumnInfo c)
                {
                    var name = "@u" + parameters.Count;
                    parameters.Add(new SugarParameter(name, c.PropertyInfo.GetValue(item)));
                    return name;
                }
                var sql = new StringBuilder("UPDATE ").Append(Table).Append(" SET ")
                    .Append(string.Join(", ", columns.Select(c => "[" + c.DbColumnName + "] = " + Param(c))))
                    .Append(" WHERE ").Append(string.Join(" AND ", keyColumns.Select(c => "[" + c.DbColumnName + "] = " + Param(c))));
                if (builder.Wheres.Count > 0) sql.Append(" AND ").Append(string.Join(" AND ", builder.Wheres));
                statements.Add((sql.ToString(), parameters.ToArray()));
            }
            return statements;
        }

        public int ExecuteCommand() => ToSql().Sum(s => context.Ado.ExecuteCommand(s.Sql, s.Parameters));
        public bool ExecuteCommandHasChange() => ExecuteCommand() > 0;
    }
}
