using System.Collections.Generic;
using System.Data;

namespace System
{
    /// <summary>
    /// 列表扩展
    /// </summary>
    public static class ListExtension
    {
        /// <summary>
        /// 转为 DataTable：每个公共属性一列（可空类型取其基础类型），每项一行，null 值为 DBNull
        /// </summary>
        public static DataTable ToDataTable<T>(this List<T> list)
        {
            var table = new DataTable(typeof(T).Name);
            var properties = typeof(T).GetProperties();
            foreach (var property in properties)
                table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
            foreach (var item in list)
            {
                var row = table.NewRow();
                foreach (var property in properties)
                    row[property.Name] = property.GetValue(item) ?? DBNull.Value;
                table.Rows.Add(row);
            }
            return table;
        }
    }
}
