/*
 * Declares one operation: Validate takes any object and returns its errors as a list of
 * DataAnnotations ValidationResult.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.FrameWorks.Runtime.Validation
{
    /// <summary>
    /// 手动调用的校验器: 由服务或其它校验器注入后按需调用(不经 [Validator] 与参数拦截器)
    /// </summary>
    public interface IManualValidator
    {
        /// <summary>
        /// The target is typed as object, so callers get no compile-time check that it suits the
        /// validator.
        /// </summary>
        List<ValidationResult> Validate(object target);
    }
}
