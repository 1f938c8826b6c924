using System;

namespace TelriDor.Web.Models.Attributes
{
    /// <summary>
    /// 千分位：数值以逗号分隔显示
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class CommaSeparatedAttribute : Attribute
    {
    }
}
