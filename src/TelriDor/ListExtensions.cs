/*
 * Collection helpers: a duplicate-free add, a depth-first dependency sort, reflection-based
 * conversion of a list to a DataTable, and a shallow copy of list items. ToDataTable builds
 * columns with addColumn and fills cells with getEntityValue. Both read the same cached
 * ColumnEntityAttribute and IgnoreColumnAttribute lookups, so column names and types match the
 * values written into rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace TelriDor
{
    public static class ListExtensions
    {
        /// <summary>
        /// Adds item unless the list already holds it; true when it was added.
        /// </summary>
        public static bool AddIfNotContains<T>(this ICollection<T> source, T item)
        {
            if (source.Contains(item))
                return false;
            source.Add(item);
            return true;
        }

        /// <summary>
        /// Each item comes after all of its dependencies, and dependencies missing from source are
        /// still added. Example: source [A, B, C], where A depends on B and B on C, visits A, then
        /// B, then C, adds C, B and A in that order, and then skips B and C as done, giving [C, B,
        /// A].
        /// </summary>
        public static List<T> SortByDependencies<T>(
            this IEnumerable<T> source,
            Func<T, IEnumerable<T>> getDependencies)
        {
            var sorted = new List<T>();
            // True while an item's dependencies are being walked and false once it is placed in
            // sorted; an absent key means the item has not been reached.
            var visited = new Dictionary<T, bool>();
            foreach (var item in source)
                SortByDependenciesVisit(item, getDependencies, sorted, visited);
            return sorted;
        }

        private static void SortByDependenciesVisit<T>(
            T item,
            Func<T, IEnumerable<T>> getDependencies,
            List<T> sorted,
            Dictionary<T, bool> visited)
        {
            bool inProcess;
            var alreadyVisited = visited.TryGetValue(item, out inProcess);
            if (alreadyVisited)
            {
                // Reaching an item still marked true means the walk came back to one of its own
                // ancestors.
                if (inProcess)
                    throw new ArgumentException("Cyclic dependency found! Item: " + item);
            }
            else
            {
                visited[item] = true;
                var dependencies = getDependencies(item);
                if (dependencies != null)
                {
                    foreach (var dependency in dependencies)
                        SortByDependenciesVisit(dependency, getDependencies, sorted, visited);
                }
                // Once finished, later visits from other paths skip the item instead of adding it
                // again.
                visited[item] = false;
                sorted.Add(item);
            }
        }



        /// <summary>
        /// A null property value becomes DBNull.Value for the cell. ColumnEntityAttribute converts
        /// a non-null value to its Type. ListShowOrderAttribute replaces the value with the row
        /// index plus Increase, e.g. orderIndex 2 with Increase 1 gives 3.
        /// </summary>
        private static object getEntityValue<TEntity>(TEntity entity, int orderIndex, PropertyInfo propInfo)
        {
            var entityType = typeof(TEntity);
            var propName = propInfo.Name;
            var val = propInfo.GetValue(entity, null) ?? DBNull.Value;

            var columnCustomAttribute = entityType.GetCacheCustomAttribute<ColumnEntityAttribute>(propName);
            if (columnCustomAttribute != null)
            {
                propName = columnCustomAttribute.ColumnName;
                if (val != DBNull.Value)
                    val = Convert.ChangeType(val, columnCustomAttribute.Type);
            }
            var attribute = Attribute.GetCustomAttribute(propInfo, typeof(ListShowOrderAttribute));
            if (attribute is ListShowOrderAttribute customAttribute)
                val = orderIndex + customAttribute.Increase;
            return val;
        }


        private static void addColumn<T>(DataTable dt, PropertyInfo propInfo)
        {
            var entityType = typeof(T);
            var propName = propInfo.Name;
            // DataColumn does not accept Nullable<T>, so int? becomes an int column and nulls are
            // stored as DBNull.
            var type = Nullable.GetUnderlyingType(propInfo.PropertyType) ?? propInfo.PropertyType;
            if (entityType.GetCacheCustomAttribute<IgnoreColumnAttribute>(propName) != null)
            {
                return;
            }
            var columnCustomAttribute = entityType.GetCacheCustomAttribute<ColumnEntityAttribute>(propName);
            if (columnCustomAttribute != null)
            {
                type = columnCustomAttribute.Type;
                propName = columnCustomAttribute.ColumnName;
            }
            dt.Columns.Add(propName, type);
        }

        public static DataTable ToDataTable<T>(this IList<T> list)
        {
            var elementType = typeof(T);
            var dt = new DataTable();

            // All columns exist before any row is made, so each cell can be assigned by column
            // name.
            elementType.GetProperties().ToList().ForEach(propInfo=> addColumn<T>( dt, propInfo));

            var orderIndex = 0;
            foreach (T item in list)
            {
                var row = dt.NewRow();
                elementType.GetProperties().ToList().ForEach(propInfo =>
                {
                    var propName = propInfo.Name;
                   if (elementType.GetCacheCustomAttribute<IgnoreColumnAttribute>(propName) != null)
                      return;
                    var val = getEntityValue(item, orderIndex, propInfo);
                    var columnCustomAttribute = elementType.GetCacheCustomAttribute<ColumnEntityAttribute>(propName);
                    // This must be the name addColumn chose, since the row indexer throws for an
                    // unknown column.
                    row[columnCustomAttribute != null ? columnCustomAttribute.ColumnName : propName] = val;
                });

                dt.Rows.Add(row);
                orderIndex++;
            
        }
            return dt;
        }

        /// <summary>
        /// Makes a new T per item and copies same-named writable properties; reference-typed values
        /// are shared, not deep-copied.
        /// </summary>
        public static IList<T> ToClone<T>(this IList<T> listToClone) where T : new()
        {
            List<T> list = new List<T>();

            foreach (var item in listToClone)
            {
                T m = new T();
                var destinationproperties = m.GetType().GetProperties();
                foreach (var sourceproperty in item.GetType().GetProperties())
                {
                    foreach (var destinationproperty in destinationproperties)
                    {
                        if (destinationproperty.Name == sourceproperty.Name && destinationproperty.CanWrite)
                        {
                            destinationproperty.SetValue(m, sourceproperty.GetValue(item));
                        }
                    }
                }
                list.Add(m);
            }
            return list;
        }

    }
}
