using System;

namespace Galbenia.Web.Script.UI.Columns
{
    /// <summary>
    /// A column added to a grid at run time: its field, caption, kind and the column's other
    /// properties (read-only, maximum length, decimal scale...).
    /// </summary>
    [Serializable]
    public class ExtensionColumnEntity
    {
        public string DataField { get; set; }
        public string Caption { get; set; }
        public GridExtensionColumnType ColumnType { get; set; }
        public IHashObject Properties { get; set; }
    }
}
