/*
 * Holds one configurable column's settings as plain get/set properties with no logic of its own,
 * so any mapping or validation happens wherever an instance is filled.
 */
namespace TelriDor.Web.UserParams.Tool
{
    public class ControlAttributeDto
    {
        public int ConfigModuleID { get; set; }
        public int ColumnID { get; set; }
        public string ColumnName { get; set; }
        public string DefaultName { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// This flag and the other Is* flags below, apart from IsNewColumn, are ints here, while
        /// UserParamFieldDto holds the matching settings as bools, so copying between the two types
        /// needs a conversion.
        /// </summary>
        public int IsUserDefined { get; set; }
        /// <summary>
        /// CK_Column_UserDef_***
        /// </summary>
        public string UserDefineColumnName { get; set; }
        public int IsBillUserDefined { get; set; }
        public string BaseTableName { get; set; }
        public string DataField { get; set; }
        public int IsBaseInfoExpandCol { get; set; }
        public int ModuleType { get; set; }
        public int IsMustInput { get; set; }
        public int IsModifiable { get; set; }
        public int IsDisplay { get; set; }
        public int IsMemory { get; set; }
        public int IsSummary { get; set; }
        public string Expression { get; set; }
        public int Width { get; set; }
        public int PropertyShowOrder { get; set; }
        public int DisplayNameShowOrder { get; set; }
        /// <summary>
        /// IsNewColumn is the only bool flag in this class.
        /// </summary>
        public bool IsNewColumn { get; set; }
        /// <summary>
        /// 0-表头; 1-表头空白字段; 2-表体; 3-表体空白字段;
        /// </summary>
        public int DetailPart { get; set; }
        /// <summary>
        /// 1-字符串;  2-扩展字符串; 3-整数型; 4-?型选择; 5-?型选择;
        /// </summary>
        public int DataType { get; set; }
    }
}
