using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Galbenia.Web.Script.DataMulFilterFactory
{
    /// <summary>
    /// Turns one multi-filter condition into SQL text (GetSQLStr) or a DataView filter
    /// (GetMemoryStr), led by its AND/OR.
    /// </summary>
    [Serializable]
    abstract class DataMulFilterOperation
    {
        protected DataMulFilterOperation(Models.DataMulFilterItem dataMulFilterItem)
        {
            this.DataMulFilterItem = dataMulFilterItem;
        }

        protected Models.DataMulFilterItem DataMulFilterItem { get; private set; }

        internal abstract string GetSQLStr();

        internal abstract string GetMemoryStr();

        protected string GetAndOr()
        {
            string andOr = (this.DataMulFilterItem.AndOr ?? "").Trim().ToUpper();
            return andOr == "OR" ? " OR " : andOr == "AND" ? " AND " : "";
        }

        /// <summary>
        /// A field name may hold letters, digits, '_' and '.' only.
        /// </summary>
        protected string DataFieldCheck(string dataField)
        {
            if (string.IsNullOrEmpty(dataField) || !Regex.IsMatch(dataField, @"^[\w.]+$"))
                throw new Exception("参数错误！");
            return dataField;
        }

        /// <summary>
        /// A list of whole numbers separated by commas.
        /// </summary>
        protected virtual string DataValueCheck(string text)
        {
            if (string.IsNullOrEmpty(text))
                return "";
            var values = text.Split(',').Select(v => v.Trim()).Where(v => v.Length > 0).ToArray();
            if (values.Any(v => !long.TryParse(v, out _)))
                throw new Exception("参数错误！");
            return string.Join(",", values);
        }

        protected string GetMemoryConvertInt(string dataField)
        {
            return "Convert(" + DataFieldCheck(dataField) + ", 'System.Int32')";
        }

        protected string GetMemoryConvertString(string dataField)
        {
            return "Convert(" + DataFieldCheck(dataField) + ", 'System.String')";
        }
    }
}
