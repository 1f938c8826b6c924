using TelriDor.Web.Core.Operator.Common;
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.DataValidate.SysManage.BillConfigurations
{
    /// <summary>
    /// Column setup for a general bill. It has one header grid and three body grids: in, out and
    /// procedure.
    /// </summary>
    public class DiyColumnConfigEntity
    {
        /// <summary>
        /// BillType is a non-nullable int, so a missing value binds as 0.
        /// </summary>
        [Required(ErrorMessage = "单据类型不能为空！")]
        public int BillType { get; set; }

        /// <summary>
        /// 表头
        /// </summary>
        public List<DiyColumnDetail> GridIndex { get; set; }

        /// <summary>
        /// 表体
        /// </summary>
        public List<DiyColumnDetail> GridDetailIn { get; set; }

        /// <summary>
        /// 表体
        /// </summary>
        public List<DiyColumnDetail> GridDetailOut { get; set; }

        /// <summary>
        /// 表体
        /// </summary>
        public List<DiyColumnDetail> GridDetailProcedure { get; set; }
    }

    /// <summary>
    /// One column entry of a bill grid. DataTypeID is 1 for a custom column and 0 for a system
    /// column. TextColumnID and SelectorGroup only apply when it is 1.
    /// </summary>
    public class DiyColumnDetail
    {
        /// <summary>
        /// 模块ID d8f1c9c8-fbae-44f7-be31-fe35b583dba7
        /// </summary>
        public string ConfigModuleId { get; set; }

        /// <summary>
        /// 自定义列Id system 为-1
        /// </summary>
        public int CustomColumnId { get; set; }

        /// <summary>
        /// 字段显示名
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// 原字段显示名
        /// </summary>
        public string SysDiyname { get; set; }

        /// <summary>
        /// 是否可见
        /// </summary>
        public int IsVisible { get; set; }

        /// <summary>
        /// 是否必须
        /// </summary>
        public int IsRequired { get; set; }

        /// <summary>
        /// 用于编辑的列Id system为-1
        /// </summary>
        public int CustomDisColumnId { get; set; }

        /// <summary>
        /// 是否列表可见
        /// </summary>
        public int IsDisplay { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 1 单据已选 2 表体已选 3 次表体已选
        /// </summary>
        public int DetailPart { get; set; }

        /// <summary>
        /// 数据类型（自定义为1 系统为0）
        /// </summary>
        public int DataTypeID { get; set; }
        /// <summary>
        /// 是否是字段选择器（自定义类型有效）
        /// </summary>
        public bool IsTextSelector { get; set; }

        /// <summary>
        /// pc端是否只读
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// 选择列ID（自定义类型有效）
        /// </summary>
        public string TextColumnID { get; set; }

        /// <summary>
        /// 选择组（自定义类型有效） 一一对应
        /// </summary>
        public int SelectorGroup { get; set; }
    }
}
