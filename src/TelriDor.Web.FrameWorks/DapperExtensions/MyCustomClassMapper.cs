/*
 * Maps an entity type to a table and its columns for DapperExtensions, taking the table name from
 * a TableMapperAttribute when present and leaving out properties that carry IgnoreColumnAttribute.
 * Resolved table names and ignored-column lists live in the static dictionaries of
 * MyCustomClassMapperCache. The first mapper built for a type name scans attributes and stores the
 * results, and later mappers for that name reuse them.
 */
namespace TelriDor.Web.FrameWorks.DapperExtensions
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    public class MyCustomClassMapper<T> : global::DapperExtensions.Mapper.ClassMapper<T> where T : class
    {
        public MyCustomClassMapper()
        {

            Type type = typeof(T);

            Table(type.Name);

            var cacheColMapper = GetColumnMapper(type.Name);

            var addColMapper = new List<ColumnMapper>();

            // The predicate returns true to map a property. When a cached list exists, a property
            // is skipped only if its name appears in that list. Otherwise ColumnCanMap decides,
            // and each rejected property is recorded with CanMap set to false.
            AutoMap(((sourceObject, propertyObj) =>
            {
                if (cacheColMapper != null)
                {
                    var r = true;

                    foreach (var i in cacheColMapper)
                    {
                        if (i.ColumnName == propertyObj.Name)
                        {
                            r = false;
                            break;
                        }
                    }
                    return r;
                }

                var canMap = ColumnCanMap(sourceObject, propertyObj);
                if (canMap)
                {
                    return true;
                }
                var columnMapper = new ColumnMapper();
                columnMapper.ColumnName = propertyObj.Name;
                columnMapper.CanMap = canMap;
                addColMapper.Add(columnMapper);
                return false;
            }));
            // TryAdd keeps only the first list stored for a type name. After a cache hit,
            // addColMapper is empty and the add fails, so the earlier list stays in place.
            MyCustomClassMapperCache.ignoreColumnItems.TryAdd(type.Name, addColMapper);
        }

        private bool ColumnCanMap(Type t, PropertyInfo pColumn)
        {
            if (pColumn.GetCustomAttribute(typeof(IgnoreColumnAttribute)) as IgnoreColumnAttribute != null)
            {
                return false;
            }
            return true;
        }

        private List<ColumnMapper> GetColumnMapper(string tableName)
        {
            List<ColumnMapper> columnMapper;
            if (MyCustomClassMapperCache.ignoreColumnItems.TryGetValue(tableName, out columnMapper))
            {
                return columnMapper;
            }
            return null;
        }

        private string GetTableMapper(string tableName)
        {
            var tableName1 = tableName.ToLower().Trim();
            // The cache key is lower-cased and trimmed, but the factory reads attributes from T
            // and falls back to the unaltered name. For example, Order with
            // [TableMapper("t_order")] caches "order" mapped to "t_order".
            return MyCustomClassMapperCache.tableItems.GetOrAdd(tableName1, oldCacheTableName =>
            {
                object[] attributes = typeof(T).GetCustomAttributes(typeof(TableMapperAttribute), false);
                if (attributes.Length == 1)
                {
                    if (attributes[0] is TableMapperAttribute tableMapper)
                    {
                        return tableMapper.TbName;
                    }
                }
                return tableName;
            });
        }

        /// <summary>
        /// Every table name, including the type name set in the constructor, goes through the cache
        /// before it reaches the base mapper.
        /// </summary>
        public override void Table(string tableName)
        {
            string tableName1 = GetTableMapper(tableName);
            base.Table(tableName1);
        }
    }
}
