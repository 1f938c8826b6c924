/*
 * Provides object-mapping extension methods that forward every call to
 * Galbenia.AutoMappers.CreateMapperExtensions. It also provides ToTable, which copies a sequence
 * of objects into a DataTable by reflection. The mapping overloads differ only in whether they
 * pass an existing destination instance, a MapperValidation member list or a
 * MapperconfigExpression. These forwarding methods add no logic of their own.
 */
using System;
using System.Data;
using System.Collections.Generic;

using System.Reflection;


namespace TelriDor
{
    /// <summary> 
    /// 类转换 
    /// </summary> 
    public static class AutoMapperExtension
    {
        /// <summary>转换</summary>
        public static TDestination MapTo<TSource, TDestination>(this TSource source, TDestination destination, Galbenia.AutoMappers.MapperconfigExpression expression = null)
            where TSource : class
                    where TDestination : class
        {
            return Galbenia.AutoMappers.CreateMapperExtensions.MapTo<TSource, TDestination>(source, destination, expression);
        }

        /// <summary>转换</summary>
        public static TDestination MapTo<TSource, TDestination>(this TSource obj, Galbenia.AutoMappers.MapperconfigExpression expression = null)
                    where TDestination : class
        {
            return Galbenia.AutoMappers.CreateMapperExtensions.MapTo<TSource, TDestination>(obj, expression);
        }


        public static TDestination MapTo<TSource, TDestination>(this TSource source) where TSource : class
            where TDestination : class
        {
            return Galbenia.AutoMappers.CreateMapperExtensions.MapTo<TSource, TDestination>(source);
        }


        /// <summary>转换</summary>
        public static TDestination MapTo<TSource, TDestination>(this TSource source, Galbenia.AutoMappers.MapperValidation memberList, Galbenia.AutoMappers.MapperconfigExpression expression = null)
                        where TDestination : class
        {
            return Galbenia.AutoMappers.CreateMapperExtensions.MapTo<TSource, TDestination>(source, memberList, expression);
        }

        /// <summary>
        /// Builds one column per public property of the declared type T, not of each item's runtime
        /// type. Each column is named after its property and typed with the property type, and then
        /// one row is added per item. A null list returns null; an empty list returns a table with
        /// columns but no rows.
        /// </summary>
        public static DataTable ToTable<T>(this IEnumerable<T> list)
        { 
            if (list == null)
            {
                return null;
            }
            var pList = new List<PropertyInfo>();
            //取得所有成员  
            var t = typeof(T);
            //创建table
            var dt = new DataTable();

            // 取得属性集合
            Array.ForEach((t.GetProperties()), p =>
            {
                pList.Add(p);
                dt.Columns.Add(p.Name, p.PropertyType);
            });
            foreach (var item in list)
            {
                //创建一行  
                var row = dt.NewRow();
                //设置每一列的值  
                pList.ForEach(p => row[p.Name] = p.GetValue(item, null));
                //添加一行  
                dt.Rows.Add(row);
            }
            return dt;
        }
    }
}
