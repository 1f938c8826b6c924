/*
 * Defines the contract for checking an ApiParameter and reporting the outcome as a
 * ValidationResult.
 */
using TelriDor.Web.Api.Dto;

namespace TelriDor.Web.Api.Validation
{
    public interface IValidation
    {
       ValidationResult Validate(ApiParameter parameter);
    }
}
