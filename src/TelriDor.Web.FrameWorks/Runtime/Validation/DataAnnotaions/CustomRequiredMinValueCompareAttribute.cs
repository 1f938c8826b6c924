/*
 * Validates a value against a minimum only when another property on the same object meets a
 * condition; in every other case the value passes.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions
{
    /// <summary>
    /// 条件必填的最小值比较：另一属性成立时，值必须大于最小值。
    /// 另一属性为 bool 时，它等于 flag 即成立，value 为最小值；否则它等于 value 即成立，最小值为 0
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class CustomRequiredMinValueCompareAttribute : ValidationAttribute
    {
        public CustomRequiredMinValueCompareAttribute(string propertyName, bool flag, double value)
        {
            PropertyName = propertyName;
            Flag = flag;
            Value = value;
        }

        public string PropertyName { get; private set; }

        public bool Flag { get; private set; }

        public double Value { get; private set; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // A missing property or an unset value reads as null, and the value then passes.
            var other = validationContext.ObjectType.GetProperty(PropertyName)?.GetValue(validationContext.ObjectInstance);
            var min = 0d;
            // Example: with ("Enabled", true, 5), Enabled == true requires a value above 5, and
            // Enabled == false lets any value pass.
            if (other is bool b)
            {
                if (b != Flag) return ValidationResult.Success;
                min = Value;
            }
            else if (other == null || Convert.ToDouble(other) != Value)
            {
                return ValidationResult.Success;
            }
            // Reuses the minimum check, so a null value also fails here once the condition holds.
            return new MinValueCompareAttribute(min).IsValid(value) ? ValidationResult.Success : new ValidationResult(ErrorMessage);
        }
    }
}
