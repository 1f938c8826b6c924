/*
 * Holds a single DecimalPlaces count, which is 0 when the usage does not set it.
 */
using System;

namespace TelriDor.Web.Models.Entity.Attributes
{
    /// <summary>
    /// 金额字段：显示的小数位数
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class MoneyHelperAttribute : Attribute
    {
        public int DecimalPlaces { get; set; }
    }
}
