// Stand-in replacement for the SqlSugar library: builds "DELETE FROM [table] WHERE ..." with
// parameters; entities handed in are deleted by their primary key.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace SqlSugar
{
    public class DeleteableProvider<T> : IDeleteable<T>
    {
        private readonly SqlSugarProvider context;
        private readonly QueryBuilder builder;

        internal DeleteableProvider(SqlSugarProvider context, IEnumerable<T> entities)
        {
            this.context = context;
            builder = new QueryBuilder(context, typeof(T), null);
            // Only the first primary key column is used, so an entity with a composite key is
            // matched on that one column, whereas SqlSugar matches every key column.
            if (entities != null) In(entities.Select(e => PrimaryKey.PropertyInfo.GetValue(e)).ToArray());
        }

        private EntityColumnInfo PrimaryKey => context.EntityMaintenance.GetEntityInfo(typeof(T)).Columns.FirstOrDefault(c => c.IsPrimarykey)
            ?? throw new SqlSugarException("Deleteable: " + typeof(T).Name + " has no primary key", null, null, null);

        public IDeleteable<T> Where(Expression<Func<T, bool>> expression) { builder.AddWhere(expression); return this; }
        public IDeleteable<T> Where(string whereString, object parameters = null) { builder.AddWhere(whereString, parameters); return this; }

        /// <summary>Rows whose primary key is one of the values; no values delete nothing.</summary>
        public IDeleteable<T> In<PkType>(params PkType[] primaryKeyValues)
        {
            var values = primaryKeyValues.Select(v => builder.AddParameter(v)).ToList();
            builder.Wheres.Add(values.Count == 0 ? "(1=0)" : "([" + PrimaryKey.DbColumnName + "] IN (" + string.Join(",", values) + "))");
            return this;
        }

        /// <summary>Rows equal to any one of the given column/value sets.</summary>
        public IDeleteable<T> WhereColumns(List<Dictionary<string, object>> columns)
        {
            var rows = columns.Select(row => "(" + string.Join(" AND ", row.Select(c => "[" + c.Key + "] = " + builder.AddParameter(c.Value))) + ")").ToList();
            builder.Wheres.Add(rows.Count == 0 ? "(1=0)" : "(" + string.Join(" OR ", rows) + ")");
            return this;
        }

        public IDeleteable<T> AS(string tableName) { builder.Tables[0].TableName = tableName; return this; }

        internal string ToSql() => "DELETE FROM " + builder.TableName(builder.Tables[0]) + (builder.Wheres.Count > 0 ? " WHERE " + string.Join(" AND ", builder.Wheres) : "");

        public int ExecuteCommand() => context.Ado.ExecuteCommand(ToSql(), builder.Parameters.ToArray());
        public bool ExecuteCommandHasChange() => ExecuteCommand() > 0;
    }
}
