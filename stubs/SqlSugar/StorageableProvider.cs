// Stand-in replacement for the SqlSugar library: looks each entity up by its key (or the chosen
// columns) and sorts it into the insert or the update.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace SqlSugar
{
    /// <summary>
    /// Only WhereColumns and ToStorage are offered here. SqlSugar's Storageable also takes rules
    /// such as SplitInsert and SplitUpdate for sorting the rows.
    /// </summary>
    public class StorageableProvider<T> : IStorageable<T> where T : class, new()
    {
        private readonly SqlSugarProvider context;
        private readonly List<T> entities;
        private Expression<Func<T, object>> whereColumns;

        internal StorageableProvider(SqlSugarProvider context, List<T> entities)
        {
            this.context = context;
            this.entities = entities;
        }

        public IStorageable<T> WhereColumns(Expression<Func<T, object>> columns) { whereColumns = columns; return this; }

        public StorageableResult<T> ToStorage()
        {
            var entity = context.EntityMaintenance.GetEntityInfo(typeof(T));
            var keyNames = whereColumns != null
                ? new SqlTranslator(context, whereColumns, new[] { new QueryTable { EntityType = typeof(T) } }, null).Columns(whereColumns.Body, false)
                : entity.Columns.Where(c => c.IsPrimarykey).Select(c => c.DbColumnName).ToList();
            var keys = keyNames.Select(k => entity.Columns.First(c => string.Equals(c.DbColumnName, k, StringComparison.OrdinalIgnoreCase))).ToList();
            var inserts = new List<T>();
            var updates = new List<T>();
            foreach (var item in entities)
            {
                var parameters = keys.Select((k, i) => new SugarParameter("@k" + i, k.PropertyInfo.GetValue(item))).ToArray();
                var where = string.Join(" AND ", keys.Select((k, i) => "[" + k.DbColumnName + "] = @k" + i));
                var exists = keys.Count > 0 && context.Ado.GetInt("SELECT COUNT(1) FROM [" + entity.DbTableName + "] WHERE " + where, parameters) > 0;
                (exists ? updates : inserts).Add(item);
            }
            var update = context.Updateable(updates);
            if (whereColumns != null) update = update.WhereColumns(whereColumns);
            return new StorageableResult<T> { AsInsertable = context.Insertable(inserts), AsUpdateable = update };
        }
    }
}
