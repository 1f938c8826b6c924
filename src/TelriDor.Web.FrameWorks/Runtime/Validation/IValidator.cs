using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.FrameWorks.Runtime.Validation
{
    /// <summary>
    /// 对象校验器的接口(ValidatorBase 实现): 对象的错误, 没有错误时为空列表
    /// </summary>
    public interface IValidator
    {
        List<ValidationResult> Validate(object target);
    }
}
