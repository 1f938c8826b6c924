/*
 * Base for validators named by ValidatorAttribute. The interceptor obtains them through the
 * container and calls Validate on each non-simple argument that names them. The default checks all
 * properties' data annotations and returns an empty list for a null target.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.FrameWorks.Runtime.Validation
{
    /// <summary>
    /// 对象校验器: [Validator(typeof(...))] 指定, 由 ParameterValidationInterceptor 对方法参数调用
    /// </summary>
    public abstract class ValidatorBase : IValidator
    {
        /// <summary>
        /// 默认按对象属性上的数据注解(Required、MinValueCompare...)校验; 没有错误时为空列表
        /// </summary>
        public virtual List<ValidationResult> Validate(object target)
        {
            var results = new List<ValidationResult>();
            if (target != null)
            {
                Validator.TryValidateObject(target, new ValidationContext(target), results, true);
            }
            return results;
        }
    }
}
