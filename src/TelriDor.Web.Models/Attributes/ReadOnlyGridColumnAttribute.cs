using System;

namespace TelriDor.Web.Models.Attributes
{
    /// <summary>
    /// 只读表格列：表体表格中不可编辑的列
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ReadOnlyGridColumnAttribute : Attribute
    {
    }
}
