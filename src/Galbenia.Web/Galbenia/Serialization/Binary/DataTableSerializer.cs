/*
 * Saves a DataTable as XML together with its schema and reads it back, reporting the file's size
 * in bytes both times.
 */
using System.Data;
using System.IO;

namespace Galbenia.Serialization.Binary
{
    /// <summary>
    /// 把 DataTable（含结构）存入文件和从文件读回，用于分页数据的文件缓存
    /// </summary>
    public static class DataTableSerializer
    {
        /// <summary>
        /// 返回写入的字节数
        /// </summary>
        public static long Serialize(DataTable table, string fileName)
        {
            // WriteXml needs a table name, so an unnamed table is given "Table" before writing;
            // the caller's table keeps that name afterwards.
            if (string.IsNullOrEmpty(table.TableName))
            {
                table.TableName = "Table";
            }
            table.WriteXml(fileName, XmlWriteMode.WriteSchema);
            return new FileInfo(fileName).Length;
        }

        public static DataTable Deserialize(string fileName, out int size)
        {
            size = (int)new FileInfo(fileName).Length;
            var table = new DataTable();
            // ReadXml rebuilds the columns from the schema that Serialize wrote.
            table.ReadXml(fileName);
            return table;
        }
    }
}
