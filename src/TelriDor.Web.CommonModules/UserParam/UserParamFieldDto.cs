using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.UserParam
{
    /// <summary>
    /// 用户参数Dto
    /// </summary>
    public class UserParamFieldDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ConfigModelID { set; get; }

        /// <summary>
        /// 列编码
        /// </summary>
        public int ColumnID { set; get; }

        /// <summary>
        /// BillType
        /// </summary>
        public BillType BillType { set; get; }

        /// <summary>
        /// 行为类型标识
        /// </summary>
        public int ModuleType { set; get; }

        /// <summary>
        /// 明细类型
        /// </summary>
        public int DetailPart { set; get; }

        /// <summary>
        /// 列名
        /// </summary>
        public string ColumnName { set; get; }

        /// <summary>
        /// 默认名称
        /// </summary>
        public string DefaultName { set; get; }

        /// <summary>
        /// 列显示名称
        /// </summary>
        public string DisplayName { set; get; }

        /// <summary>
        /// 显示顺序
        /// </summary>
        public int ShowOrder { set; get; }

        /// <summary>
        /// 列数据类型ID
        /// </summary>
        public int DataTypeID { set; get; }

        /// <summary>
        /// 列数据名称
        /// </summary>
        public string DataTypeName { set; get; }

        /// <summary>
        /// 列数据类型名称
        /// </summary>
        public string DataTypeEngName { set; get; }

        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IsDisplay { set; get; }

        /// <summary>
        /// 是否可修改
        /// </summary>
        public bool IsModifiable { set; get; }

        /// <summary>
        /// 必输项
        /// </summary>
        public bool IsMustInput { set; get; }

        /// <summary>
        /// 默认显示
        /// </summary>
        public bool IsMemory { set; get; }

        /// <summary>
        /// 是否汇总
        /// </summary>
        public bool IsSummary { set; get; }

        /// <summary>
        /// IsExpression
        /// </summary>
        public bool IsExpression { set; get; }

        /// <summary>
        /// 属性标识
        /// </summary>
        public string Expression { set; get; }

        /// <summary>
        /// 宽度
        /// </summary>
        public int Width { set; get; }
    }
}
