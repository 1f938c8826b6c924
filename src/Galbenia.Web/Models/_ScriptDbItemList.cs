using System;

namespace Galbenia.Web.Models
{
    /// <summary>
    /// A page of rows as the client grid takes it: the field names, sizes and types, and each row
    /// as an array of values in field order.
    /// </summary>
    [Serializable]
    public class _ScriptDbItemList
    {
        public string[] fields;
        public int[] fieldSizes;
        public int[] fieldTypes;
        public object[] rows;

        /// <summary>
        /// Empties the list (no fields, no rows) and returns it.
        /// </summary>
        public _ScriptDbItemList Init()
        {
            this.fields = new string[0];
            this.fieldSizes = new int[0];
            this.fieldTypes = new int[0];
            this.rows = new object[0];
            return this;
        }
    }
}
