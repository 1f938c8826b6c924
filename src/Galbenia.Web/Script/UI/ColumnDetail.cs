using System;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// The client's description of one grid column, keyed by field in a data source's ColumnData.
    /// </summary>
    [Serializable]
    public class ColumnDetail
    {
        public string DataField { get; set; }
        public string Caption { get; set; }
        public string TypeName { get; set; }

        /// <summary>
        /// The client control's type (Sys.UI.Controls.DateColumn, DropDownColumn...)
        /// </summary>
        public string ScriptTypeFullName { get; set; }

        /// <summary>
        /// The control's properties as JSON (a dropdown's items, dataTextField, dataValueField)
        /// </summary>
        public string Propertys { get; set; }
    }
}
