/*
 * Runs three ordered lists of validations at the parsing, parsed and invoking hooks, and records
 * the first failure on the ApiParameter. By default it runs ConventionalValidation before parsing,
 * nothing after parsing, and ZTCodeValidation then MainBillValidation before invoking. The
 * post-invoke hook does nothing.
 */
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Validation;
using System.Collections.Generic;

namespace TelriDor.VelraLia.Interceptor
{
    /// <summary>
    /// 处理验证
    /// </summary>
    public class ValidationInterceptor : IInterceptor
    {
        /// <summary>
        /// 参数解析前的验证，如签名参数、请求头验证
        /// </summary>
        public List<IValidation> BeforeParseValidations { get; protected set; }

        /// <summary>
        /// 参数解析后的验证,如时间验证，参数是否为空等
        /// </summary>
        public List<IValidation> AfterParseValidations { get; protected set; }

        /// <summary>
        /// 调用服务方法前的验证，如白名单验证
        /// </summary>
        public List<IValidation> BeforeInvokValidateions { get; protected set; }

        public ValidationInterceptor()
        {
            // Starts empty; entries can be added through the list reference, while only subclasses
            // can replace the lists.
            this.AfterParseValidations = new List<IValidation>();

            this.BeforeParseValidations = new List<IValidation>()
            {
                new ConventionalValidation()
            };

            this.BeforeInvokValidateions = new List<IValidation>()
            {
                new ZTCodeValidation(),
                new MainBillValidation()
            };
        }

        public void OnParsing(ApiParameter apiParameter)
        {
            Validate(apiParameter, BeforeParseValidations);
        }

        public void OnParsed(ApiParameter apiParameter)
        {
            Validate(apiParameter, AfterParseValidations);
        }

        public void OnInvoking(ApiParameter apiParameter)
        {
            Validate(apiParameter, BeforeInvokValidateions);
        }

        public void OnInvoked(ExecuteResult executeResule)
        {
            //执行验证的地方都是前置验证，所以后置验证里面不做操作
        }

        /// <summary>
        /// Stops at the first failing validation and stores its result. Passing validations store
        /// nothing, so an earlier ValidationResult is kept, and a failure in a later phase replaces
        /// one from an earlier phase.
        /// </summary>
        private void Validate(ApiParameter apiParameter, List<IValidation> validateions)
        {
            foreach (IValidation item in validateions)
            {
                var verRes = item.Validate(apiParameter);
                if (verRes.IsFailed())
                {
                    apiParameter.ValidationResult = verRes;
                    break;
                }
            }
        }
    }
}
