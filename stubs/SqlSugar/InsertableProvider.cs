// Stand-in replacement for the SqlSugar library: builds "INSERT INTO [table] (...) VALUES (...)"
// with one parameter a value, and runs it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace SqlSugar
{
    public class InsertableProvider<T> : IInsertable<T>
    {
        private readonly SqlSugarProvider context;
        private readonly List<T> entities;
        private readonly EntityInfo entity;
        private List<string> insertColumns;
        private readonly List<string> ignoreColumns = new List<string>();
        private bool ignoreNullColumn;
        private bool isOffIdentity;

        internal InsertableProvider(SqlSugarProvider context, IEnumerable<T> entities)
        {
            this.context = context;
            this.entities = entities.ToList();
            entity = context.EntityMaintenance.GetEntityInfo(typeof(T));
        }

        public IInsertable<T> InsertColumns(Expression<Func<T, object>> columns)
        {
            insertColumns = (insertColumns ?? new List<string>()).Concat(ColumnNames(columns)).ToList();
            return this;
        }

        public IInsertable<T> IgnoreColumns(Expression<Func<T, object>> columns) { ignoreColumns.AddRange(ColumnNames(columns)); return this; }

        public IInsertable<T> IgnoreColumns(bool ignoreNullColumn, bool isOffIdentity = false)
        {
            this.ignoreNullColumn = ignoreNullColumn;
            this.isOffIdentity = isOffIdentity;
            return this;
        }

        private List<string> ColumnNames(LambdaExpression columns)
            => new SqlTranslator(context, columns, new[] { new QueryTable { EntityType = typeof(T) } }, null).Columns(columns.Body, false);

        /// <summary>Mapped columns less the identity (unless turned off), the ignored, and the null ones when asked.</summary>
        private List<EntityColumnInfo> Columns(T item) => entity.Columns.Where(c => !c.IsIgnore && !c.IsOnlyIgnoreInsert
                && (!c.IsIdentity || isOffIdentity)
                && (insertColumns == null || insertColumns.Contains(c.DbColumnName, StringComparer.OrdinalIgnoreCase))
                && !ignoreColumns.Contains(c.DbColumnName, StringComparer.OrdinalIgnoreCase)
                && !(ignoreNullColumn && c.PropertyInfo.GetValue(item) == null)).ToList();

        /// <summary>The INSERT of one entity; parameter names carry the entity's index.</summary>
        internal string ToSql(T item, int index, List<SugarParameter> parameters)
        {
            var columns = Columns(item);
            var names = columns.Select((c, k) => "@i" + index + "_" + k).ToList();
            for (var k = 0; k < columns.Count; k++) parameters.Add(new SugarParameter(names[k], columns[k].PropertyInfo.GetValue(item)));
            // This stub always writes SQL Server syntax, with bracketed table and column names,
            // "@" parameters and SCOPE_IDENTITY() for the identity reads below, whatever database
            // the context is set up for. SqlSugar itself builds the INSERT through the SQL builder
            // of the configured database type.
            return "INSERT INTO [" + entity.DbTableName + "] (" + string.Join(",", columns.Select(c => "[" + c.DbColumnName + "]"))
                + ") VALUES (" + string.Join(",", names) + ");";
        }

        /// <summary>All entities, in batches that stay under SQL Server's 2100 parameters.</summary>
        public int ExecuteCommand()
        {
            var count = 0;
            var sql = new StringBuilder();
            var parameters = new List<SugarParameter>();
            for (var i = 0; i < entities.Count; i++)
            {
                sql.AppendLine(ToSql(entities[i], i, parameters));
                if (parameters.Count > 1800 || i == entities.Count - 1)
                {
                    count += context.Ado.ExecuteCommand(sql.ToString(), parameters.ToArray());
                    sql.Clear();
                    parameters.Clear();
                }
            }
            return count;
        }

        public int ExecuteReturnIdentity() => (int)ExecuteReturnBigIdentity();

        /// <summary>Inserts each entity and returns the identity of the last.</summary>
        public long ExecuteReturnBigIdentity()
        {
            long identity = 0;
            foreach (var item in entities)
            {
                var parameters = new List<SugarParameter>();
                identity = DataReaderMapper.ConvertValue<long>(context.Ado.GetScalar(ToSql(item, 0, parameters) + "SELECT SCOPE_IDENTITY();", parameters.ToArray()));
            }
            return identity;
        }

        /// <summary>Inserts each entity and writes the new identity into its identity property.</summary>
        public bool ExecuteCommandIdentityIntoEntity()
        {
            var identityColumn = entity.Columns.FirstOrDefault(c => c.IsIdentity);
            foreach (var item in entities)
            {
                var parameters = new List<SugarParameter>();
                var identity = context.Ado.GetScalar(ToSql(item, 0, parameters) + "SELECT SCOPE_IDENTITY();", parameters.ToArray());
                identityColumn?.PropertyInfo.SetValue(item, DataReaderMapper.ConvertValue(identity, identityColumn.PropertyInfo.PropertyType));
            }
            return true;
        }
    }
}
