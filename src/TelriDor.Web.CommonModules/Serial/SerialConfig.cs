/*
 * Describes an Excel import: a table name and an ordered list of columns. Each column gives its
 * field key, the header caption the sheet must carry, a type name, a maximum length and a required
 * flag. SerialImport matches sheet headers to fields through this list.
 */
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules.Serial
{
    public class SerialConfig
    {
        public string TableName { get; set; }
        public List<Column> TableColumn { get; set; }


    }



    public class Column
    {

        public Column(string dataField, string caption, string dataType, int maxLength, bool isMustInput)
        {


            DataField = dataField;
            Caption = caption;
            DataType = dataType;
            MaxLength = maxLength;
            IsMustInput = isMustInput;


        }


        public string DataField { get; set; }

        public string Caption { get; set; }

        /// <summary>
        /// The importer resolves this with Type.GetType, so it must be a full type name such as
        /// System.String.
        /// </summary>
        public string DataType { get; set; }

        public int? MaxLength { get; set; }

        public bool IsMustInput { get; set; }

    }


}
