using System;

namespace TelriDor.Web.Models.Attributes
{
    /// <summary>
    /// 只读：单据上不可编辑的字段
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ReadOnlyAttribute : Attribute
    {
    }
}
