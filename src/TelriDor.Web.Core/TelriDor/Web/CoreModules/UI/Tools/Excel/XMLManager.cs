/*
 * Plain data holders for an Excel import setup. XMLConfig pairs an ExcelType with up to three
 * table names, each with its own list of Column definitions. Column describes one field by data
 * field, caption, type, optional maximum length and flags. Only TableColumn2 starts as an empty
 * list; TableColumn and TableColumn1 stay null until they are set.
 */
using System.Collections.Generic;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel
{
    public class XMLConfig
    {
        public ExcelType ExcelType { get; set; }
        public string TableName { get; set; }
        public List<Column> TableColumn { get; set; }

        public string TableName1 { get; set; }
        public List<Column> TableColumn1 { get; set; }

        public string TableName2 { get; set; }
        public List<Column> TableColumn2 { get; set; } = new List<Column>();
    }

    public class Column
    {
        public string DataField { get; set; }
        public string Caption { get; set; }
        public string DataType { get; set; }
        /// <summary>
        /// Nullable, so a column may carry no maximum length at all.
        /// </summary>
        public int? MaxLength { get; set; }
        public bool IsMustInput { get; set; }
        public bool IsUserDefine { get; set; }
        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        public string RC { get; set; } = "";
        /// <summary>
        /// The part of a bill a user-defined column belongs to (0 the header, 1 the body...), as its UdColumn says.
        /// </summary>
        public int DetailPart { get; set; }
    }
}
