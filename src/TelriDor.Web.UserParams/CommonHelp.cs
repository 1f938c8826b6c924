/*
 * Maps between ADO.NET tables and plain objects by reflection, matching DataTable column names to
 * public property names. The DataTable overload copies the rows into a list and passes them to the
 * row-list overload, which builds one object per row through CreateItem. ToDataTable goes the
 * other way: one column per public instance property, with Nullable types unwrapped by
 * GetCoreType, and one row per item.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace TelriDor.Web.UserParams
{
    public class CommonHelp
    {
        /// <summary>
        /// DataTable转List
        /// </summary>
        /// <typeparam name="T">泛型类型</typeparam>
        /// <param name="table">DataTable</param>
        /// <returns>结果对象集合</returns>
        public static IList<T> ConvertTo<T>(DataTable table)
        {
            // A null table yields null rather than an empty list, while an empty table yields an
            // empty list.
            if (table == null)
            {
                return null;
            }
            List<DataRow> rows = new List<DataRow>();
            foreach (DataRow row in table.Rows)
            {
                rows.Add(row);
            }
            return ConvertTo<T>(rows);
        }
        /// <summary>
        /// Null rows give null; otherwise the result keeps the input order, with one item per row.
        /// </summary>
        public static IList<T> ConvertTo<T>(IList<DataRow> rows)
        {
            IList<T> list = null;
            if (rows != null)
            {
                list = new List<T>();
                foreach (DataRow row in rows)
                {
                    T item = CreateItem<T>(row);
                    list.Add(item);
                }
            }
            return list;
        }
        /// <summary>
        /// 创建实例 加入属性
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="row"></param>
        /// <returns></returns>
        public static T CreateItem<T>(DataRow row)
        {
            T obj = default(T);
            if (row != null)
            {
                // T needs a public parameterless constructor for Activator.CreateInstance.
                obj = Activator.CreateInstance<T>();
                foreach (DataColumn column in row.Table.Columns)
                {
                    // GetProperty matches the column name case-sensitively, so every column of the
                    // row must have a public property with exactly that name on T; a column named
                    // ColumnID would not bind to a property named columnid.
                    PropertyInfo prop = obj.GetType().GetProperty(column.ColumnName);
                    // DBNull values are passed as null, so a value-type property gets its default
                    // on a null database column.
                    object value = row[column.ColumnName];
                    if (value == DBNull.Value)
                    {
                        value = null;
                    }
                    prop.SetValue(obj, value, null);
                }
            }
            return obj;
        }

        /// <summary>
        /// 将实例转数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        /// <returns></returns>
        public static DataTable ToDataTable<T>(IList<T> items)
        {
            var tb = new DataTable(typeof(T).Name);
            PropertyInfo[] props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo prop in props)
            {
                // DataTable columns cannot use Nullable types, so an int? property becomes an int
                // column and a string property stays string.
                Type t = GetCoreType(prop.PropertyType);
                tb.Columns.Add(prop.Name, t);
            }
            foreach (T item in items)
            {
                var values = new object[props.Length];
                for (var i = 0; i < props.Length; i++)
                {
                    values[i] = props[i].GetValue(item, null);
                }
                tb.Rows.Add(values);
            }
            return tb;
        }
       
        public static bool IsNullable(Type t)
        {
            // True for every reference type and for Nullable<T>: string and int? give true, int
            // gives false.
            return !t.IsValueType || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>));
        }
        /// <summary>
        /// Returns the underlying type only for Nullable&lt;T&gt;; reference types, plain value
        /// types and null come back unchanged.
        /// </summary>
        public static Type GetCoreType(Type t)
        {
            if (t != null && IsNullable(t))
            {
                if (!t.IsValueType)
                {
                    return t;
                }
                else
                {
                    return Nullable.GetUnderlyingType(t);
                }
            }
            else
            {
                return t;
            }
        }
    }
}
