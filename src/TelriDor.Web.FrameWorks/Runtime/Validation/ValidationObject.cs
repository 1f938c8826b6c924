/*
 * Pairs a validated object, which may be null, with the validation results it failed; the
 * constructor sets both once.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.FrameWorks.Runtime.Validation
{
    /// <summary>
    /// 一个被校验的对象及其错误
    /// </summary>
    public class ValidationObject
    {
        public ValidationObject(object target, List<ValidationResult> errors)
        {
            Target = target;
            Errors = errors;
        }

        public object Target { get; private set; }

        public List<ValidationResult> Errors { get; private set; }
    }
}
