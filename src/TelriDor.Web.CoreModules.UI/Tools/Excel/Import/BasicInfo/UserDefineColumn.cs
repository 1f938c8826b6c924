/*
 * Describes one user-defined column: its label, whether input is required, length and numeric
 * limits, the data key, its type (1 combo, 2 text, 3 number) and, once filled, the value from one
 * row.
 */
namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    public class UserDefineColumn
    {
        public int ColumnId { get; set; }
        public string UserDefineColumnName { get; set; }
        public string ColumnName { get; set; }
        public bool IsMustInput { get; set; }

        public int DataLen { get; set; }
        public decimal MaxValue { get; set; }
        public decimal MinValue { get; set; }
        public string DataFieldName { get; set; }
        public int DataTypeID { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// Copies every property into a new instance, so a caller can set Value for one row without
        /// altering the shared definition; all properties are strings, numbers or bools.
        /// </summary>
        public UserDefineColumn Clone()
        {
            return new UserDefineColumn
            {
                ColumnId = ColumnId,
                UserDefineColumnName = UserDefineColumnName,
                ColumnName = ColumnName,
                IsMustInput = IsMustInput,
                DataLen = DataLen,
                MaxValue = MaxValue,
                MinValue = MinValue,
                DataFieldName = DataFieldName,
                DataTypeID = DataTypeID,
                Value = Value
            };
        }
    }
}
