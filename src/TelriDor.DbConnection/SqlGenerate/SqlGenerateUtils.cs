/*
 * Turns a list of objects into one INSERT INTO … SELECT … UNION ALL SELECT … statement by reading
 * the element type's public properties through reflection. Properties marked with
 * IgnoreColumnAttribute are left out of both the column list and every row. ColumnEntityAttribute
 * supplies the column name and a target type for the value. ListShowOrderAttribute replaces a
 * value with the row's position plus an offset. Every value is written as a quoted string literal.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace TelriDor.DbConnection.SqlGenerate
{
    /// <summary>
    /// sql生成器工具
    /// </summary>
    public static class SqlGenerateUtils
    {
        /// <summary>
        /// 把集合转换成 insert into sql
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="list">集合</param>
        /// <param name="tbName">表名</param>
        /// <returns>返回insert into xxxx select '',''</returns>
        public static string ToInsertSql<T>(this System.Collections.Generic.IList<T> list, string tbName)
        {
            StringBuilder stb = new StringBuilder();
            Type t = typeof(T);
            // The header and each row walk this same property array with the same skip rule, so
            // the values stay aligned with the column names.
            var properties = t.GetProperties(); //获取这个泛型的所有属性

            stb.AppendLine($"INSERT INTO {tbName}(");
            var headerIndex = 1;
            properties.ToList().ForEach(propInfo =>
            {
                var propName = propInfo.Name;
                //忽略的
                var ignortAttr = t.GetCacheCustomAttribute<IgnoreColumnAttribute>(propName);
                if (ignortAttr != null)
                    return;

                // The counter is advanced only after the ignore check, so the first column that is
                // kept gets no leading comma.
                var prefix = headerIndex++ > 1 ? "," : string.Empty;
                //列名
                var columnEntityAttr = t.GetCacheCustomAttribute<ColumnEntityAttribute>(propName);
                if(columnEntityAttr != null)
                {
                    stb.AppendLine($"{prefix}{columnEntityAttr.ColumnName}");
                    return;
                }
                //列的名字
                stb.AppendLine($"{prefix}{propName}");
            });

            stb.AppendLine(")");

            var index = 0;
            var rowIndex = 1;
            // For an empty list only the INSERT header with its column list is produced, with no
            // SELECT after it.
            foreach (var item in list)
            {
                if (rowIndex > 1)
                    stb.AppendLine($" UNION ALL");
                stb.AppendLine("SELECT");
                var columnIndex = 1;
                properties.ToList().ForEach(propInfo =>
                {
                    var propName = propInfo.Name;

                    //忽略的
                    var ignortAttr = t.GetCacheCustomAttribute<IgnoreColumnAttribute>(propName);
                    if (ignortAttr == null)
                    {
                        if (columnIndex > 1)
                            stb.Append(",");
                        //获取值
                        var val = getEntityValue<T>(item, index, propInfo);
                        // Single quotes are doubled, so O'Brien is written as 'O''Brien'. A null
                        // property arrives as DBNull, whose text is empty, so it is written as ''.
                        stb.Append($"'{val?.ToString().Replace("'", "''")}'");
                        columnIndex++;
                    }
                });
                // The row index starts at zero and is passed to getEntityValue for ordering
                // columns.
                index++;
                rowIndex++;
            }

            return stb.ToString();
        }

        /// <summary>
        /// 获取对象属性值
        /// </summary>
        /// <typeparam name="TEntity">类型</typeparam>
        /// <param name="entity">列实体</param>
        /// <param name="orderIndex">行序号</param>
        /// <param name="propInfo">属性</param>
        /// <returns>属性值</returns>
        private static object getEntityValue<TEntity>(TEntity entity, int orderIndex, PropertyInfo propInfo)
        {
            Type t = typeof(TEntity);
            var spName = propInfo.Name;
            // A null property value becomes DBNull.Value, which the caller writes out as empty
            // text.
            var value = propInfo.GetValue(entity, null) ?? DBNull.Value;

            //列名
            var columnEntityAttr = t.GetCacheCustomAttribute<ColumnEntityAttribute>(spName);
            if (columnEntityAttr != null)
            {
                spName = columnEntityAttr.ColumnName;
                // Convert.ChangeType throws when the value cannot convert to the attribute's type;
                // a DBNull value for a null property is kept as is.
                if (value != DBNull.Value)
                    value = Convert.ChangeType(value, columnEntityAttr.Type);
            }

            //如果属性上标记了列表显示序号  
            var listShowOrderAttr = propInfo.GetCustomAttribute<ListShowOrderAttribute>();
            if (listShowOrderAttr != null)
            {
                // The value becomes the zero-based row index plus the offset, e.g. Increase 1 on
                // the third row gives 2 + 1 = 3, replacing the property's own value.
                value = orderIndex + listShowOrderAttr.Increase;
            }
            return value;
        }
    }
}
