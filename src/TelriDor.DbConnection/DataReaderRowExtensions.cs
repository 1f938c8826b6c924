using System.Collections.Generic;
using System.Data;

namespace TelriDor.DbConnection
{
    /// <summary>
    /// Reads a data reader's columns and rows in the form the Redis base-info caches store them.
    /// </summary>
    public static class DataReaderRowExtensions
    {
        /// <summary>
        /// Column name to the full name of its .NET type, in column order.
        /// </summary>
        public static IDictionary<string, string> GetHeaderColumns(this IDataReader reader)
        {
            var columns = new Dictionary<string, string>();
            for (var i = 0; i < reader.FieldCount; i++)
            {
                columns[reader.GetName(i)] = reader.GetFieldType(i).FullName;
            }
            return columns;
        }

        /// <summary>
        /// The current row: each header column, its name lower-cased and trimmed, to its wrapped value.
        /// </summary>
        public static Dictionary<string, RedisValueWrapper> GetRowData(this IDataReader reader, IDictionary<string, string> headerColumns)
        {
            var row = new Dictionary<string, RedisValueWrapper>();
            foreach (var column in headerColumns.Keys)
            {
                row[column.Trim().ToLower()] = RedisValueWrapper.Create(reader[column]);
            }
            return row;
        }
    }
}
