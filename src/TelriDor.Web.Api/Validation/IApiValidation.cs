/*
 * A single Validate method checks an ApiParameter and returns the outcome as a ValidationResult.
 */
using TelriDor.Web.Api.Dto;

namespace TelriDor.Web.Api.Validation
{
    /// <summary>
    /// 参数验证接口
    /// </summary>
    public interface IApiValidation
    {
        ValidationResult Validate(ApiParameter parameter);
    }
}
