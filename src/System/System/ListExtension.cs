/*
 * Turns a typed list into a DataTable by reflection, and turns sort models into ORDER BY text.
 * Both accept null input and return an empty result instead of throwing.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace System
{
    /// <summary>
    /// 列表扩展
    /// </summary>
    public static class ListExtension
    {
        /// <summary>
        /// 转为 DataTable：columnNames 中每个 T 的公共属性一列（按给出的顺序，没有该属性的名称略过；
        /// 可空类型取其基础类型），每项一行，null 值为 DBNull；list 为 null 时只有列；不给 columnNames 时为 T 的全部公共属性
        /// </summary>
        public static DataTable ToDataTable<T>(this IEnumerable<T> list, string[] columnNames = null)
        {
            var table = new DataTable(typeof(T).Name);
            columnNames = columnNames ?? typeof(T).GetProperties().Select(p => p.Name).ToArray();
            // A name must match a public property exactly, including case, or its column is
            // dropped.
            var properties = columnNames.Select(name => typeof(T).GetProperty(name)).Where(p => p != null).ToList();
            // DataColumn does not accept Nullable<T> as a column type, so an int? property becomes
            // an int column.
            foreach (var property in properties)
                table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
            foreach (var item in list ?? new List<T>())
            {
                var row = table.NewRow();
                // A DataRow marks missing values with DBNull rather than null, so a null property
                // value is stored as DBNull.
                foreach (var property in properties)
                    row[property.Name] = property.GetValue(item) ?? DBNull.Value;
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// 排序列转为 ORDER BY 子句的内容，如 "i.BillDate ASC,i.Id DESC"；列名不能作参数，
        /// 只取由字母、数字、下划线和点组成的列名，其余略过
        /// </summary>
        public static string ToOrderSql(this List<Ac.Model.QueryParams.AcOrderByModel> orderSource)
        {
            // For example, FieldName i.Id with Desc gives "i.Id DESC", and any other OrderByType
            // gives ASC. A name containing a space or a parenthesis is dropped, and a list with no
            // usable entries gives an empty string.
            return string.Join(",", (orderSource ?? new List<Ac.Model.QueryParams.AcOrderByModel>())
                .Where(p => p?.FieldName != null && Text.RegularExpressions.Regex.IsMatch(p.FieldName.ToString(), @"^[A-Za-z0-9_.]+$"))
                .Select(p => $"{p.FieldName} {(p.OrderByType == Ac.Model.QueryParams.AcOrderByType.Desc ? "DESC" : "ASC")}"));
        }
    }
}
