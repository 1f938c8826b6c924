using Ac.Model.System.Excel.Entity;
using System;

/// <summary>
/// 类描述：说明BO对象字段的特性 
/// </summary>
namespace Ac.Model.Attr
{
    /// <summary>
    /// Applied to properties of the transfer objects to give each column a display name, an import
    /// order and an alignment.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnAttribute : Attribute
    {
        /// <summary>
        /// Constructor used for display. Order is left at 0 here, so a property marked only this
        /// way has no import position.
        /// </summary>
        public ColumnAttribute(string name, TextAlign textAlign = TextAlign.Left, bool required = false)
        {
            this.Name = name;
            this.TextAlign = textAlign;
            this.Required = required;
        }
        /// <summary>
        /// 导入时，传入该值
        /// </summary>
        /// <param name="order"></param>
        /// <param name="name"></param>
        public ColumnAttribute(int order, string name) {
            this.Name = name;
            this.Order = order;
        }

        /// <summary>
        /// 列名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 导入时，只导入有相应顺序号的列
        /// </summary>
        public int Order { get; set; }
        /// <summary>
        /// 列显示时的对齐样式，默认为左对齐
        /// </summary>
        public TextAlign TextAlign { get; set; }
        /// <summary>
        /// 导入时必填
        /// </summary>
        public bool Required { get; set; }
        /// <summary>
        /// 导入时按条件必填（如借方、贷方至少填一个）
        /// </summary>
        public bool RequiredCondition { get; set; }
        /// <summary>
        /// 导入时所属区域：0表头，1明细
        /// </summary>
        public int Area { get; set; }

    }

}
