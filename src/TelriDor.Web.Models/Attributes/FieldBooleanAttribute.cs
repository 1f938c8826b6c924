/*
 * Carries a single settable message, null unless set in the usage; it performs no validation
 * itself.
 */
using System;

namespace TelriDor.Web.Models.Attributes
{
    /// <summary>
    /// 布尔字段：ErrorMessage 为取值异常时的提示（{0} 为当前值）
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class FieldBooleanAttribute : Attribute
    {
        public string ErrorMessage { get; set; }
    }
}
