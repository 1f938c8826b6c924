/*
 * Rejects an API call whose s3PostParm.Method is null or empty with an Error result; any other
 * call returns ValidationResult.Empty.
 */
using TelriDor.VelraLia.Dto;

namespace TelriDor.VelraLia.Validation
{
    /// <summary>
    /// 常规验证操作
    /// </summary>
    public class ConventionalValidation : IValidation
    {
        /// <summary>
        /// 验证操作模型
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public ValidationResult Validate(ApiParameter parameter)
        {
            // A null parameter or s3PostParm throws here instead of returning a result. A
            // whitespace-only Method passes.
            if (string.IsNullOrEmpty(parameter.s3PostParm.Method))
            {
                return new ValidationResult(ApiCode.Error, "Api方法缺失！");
            }
            return ValidationResult.Empty;
        }
    }
}
