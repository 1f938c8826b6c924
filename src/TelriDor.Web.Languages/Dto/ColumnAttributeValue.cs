using System;

namespace TelriDor.Web.Languages.Dto
{
    /// <summary>
    /// 列属性是否值
    /// </summary>
    [Flags]
    public enum ColumnAttributeValue
    {
        None = 0b00000000,

        False = 0b00000001,

        True = 0b00000010,

        AllowSet = 0b00000100,

        /// <summary>
        /// Combines True and AllowSet (0b010 | 0b100).
        /// </summary>
        DefaultTrue = 0b00000110,

        /// <summary>
        /// 显示（the True flag under the name the column caches read）
        /// </summary>
        Visible = True,

        /// <summary>
        /// 指向列本身也显示且可编辑
        /// </summary>
        // numbers not shown by the project
        ReferEditableVisible = 0b00001000
    }
}
