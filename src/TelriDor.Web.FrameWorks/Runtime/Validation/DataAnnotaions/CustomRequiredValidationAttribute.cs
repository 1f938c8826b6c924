/*
 * Makes a value required only while a bool property on the same object equals the given flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions
{
    /// <summary>
    /// 条件必填：另一 bool 属性等于 flag 时，值不能为空
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class CustomRequiredValidationAttribute : ValidationAttribute
    {
        public CustomRequiredValidationAttribute(string propertyName, bool flag)
        {
            PropertyName = propertyName;
            Flag = flag;
        }

        public string PropertyName { get; private set; }

        public bool Flag { get; private set; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var other = validationContext.ObjectType.GetProperty(PropertyName)?.GetValue(validationContext.ObjectInstance);
            // A missing property, a property that is not a bool, or a mismatched bool lets the
            // value pass without any check.
            if (!(other is bool b) || b != Flag) return ValidationResult.Success;
            // RequiredAttribute fails on null and on an empty or whitespace-only string.
            return new RequiredAttribute().IsValid(value) ? ValidationResult.Success : new ValidationResult(ErrorMessage);
        }
    }
}
