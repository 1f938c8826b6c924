/*
 * Requires a value strictly greater than a minimum, compared as decimals; null or text that is not
 * a number fails.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions
{
    /// <summary>
    /// 值必须大于给定的最小值(如 ID 字段 MinValueCompare(0) 即不能为空); 空值不通过
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public class MinValueCompareAttribute : ValidationAttribute
    {
        public MinValueCompareAttribute(double minValue)
        {
            MinValue = minValue;
        }

        public double MinValue { get; private set; }

        public override bool IsValid(object value)
        {
            if (value == null)
            {
                // Null fails, so the attribute also acts as a required check.
                return false;
            }
            try
            {
                // Strictly greater: with a minimum of 0, a value of 0 fails and 1 passes. Numeric
                // strings such as "5" are converted first.
                return Convert.ToDecimal(value) > Convert.ToDecimal(MinValue);
            }
            catch (FormatException)
            {
                // Text that cannot be converted, such as "abc", counts as invalid instead of
                // throwing.
                return false;
            }
        }
    }
}
