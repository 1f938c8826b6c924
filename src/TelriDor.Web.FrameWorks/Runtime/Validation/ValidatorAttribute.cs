/*
 * Names a ValidatorBase type for a parameter, property or class. Several may be stacked, and
 * ParameterValidationInterceptor runs each distinct type once per argument in place of the default
 * annotation checks.
 */
using System;

namespace TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions
{
    /// <summary>
    /// 指定对象(参数类型)的校验器, 可多个
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Parameter | AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public class ValidatorAttribute : Attribute
    {
        public ValidatorAttribute(Type validatorType)
        {
            ValidatorType = validatorType;
        }

        /// <summary>
        /// 校验器类型(ValidatorBase 的子类)
        /// </summary>
        public Type ValidatorType { get; private set; }
    }
}
