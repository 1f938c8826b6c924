using System.Data;
using Galbenia.Web.Script;

namespace TelriDor.Web.BaseModules.Utils
{
    /// <summary>
    /// 单据工具
    /// </summary>
    public class BillUtils
    {
        /// <summary>
        /// One row as a hash keyed by its column names, each value as the row holds it.
        /// </summary>
        public HashObject ConvertHashFromRow(DataRow row)
        {
            HashObject hash = new HashObject();
            foreach (DataColumn column in row.Table.Columns)
            {
                hash[column.ColumnName] = row[column];
            }
            return hash;
        }

        /// <summary>
        /// The separator between a bill code's prefix and its number: the "-" that the bill number
        /// page (BillNumberCustomDefine) joins them with.
        /// </summary>
        public string BillCodeSplit()
        {
            return "-";
        }
    }
}
