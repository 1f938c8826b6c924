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
        /// The separator between a bill code's prefix and its number: the bill-code separator the
        /// account set saves (billcodedateseparator), none when it is "0" or unset.
        /// </summary>
        public string BillCodeSplit()
        {
            var separator = TelriDor.Web.Config.UserConfigSetting.BillCodeDateSeparator;
            return string.IsNullOrEmpty(separator) || separator == "0" ? string.Empty : separator;
        }
    }
}
