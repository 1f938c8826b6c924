/*
 * Contract that checks an incoming ApiParameter and returns the outcome as a ValidationResult.
 */
using TelriDor.VelraLia.Dto;

namespace TelriDor.VelraLia.Validation {
    public interface IValidation {

        /// <summary>
        /// 校验
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        ValidationResult Validate(ApiParameter parameter);
    }
}
