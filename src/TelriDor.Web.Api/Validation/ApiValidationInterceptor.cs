/*
 * A base interceptor that runs lists of validations at three request stages. Subclasses fill
 * Parsing, Parsed and Invoking in Initialize, and each On method checks its list against the
 * ApiParameter. The first failing validation throws an ApiException with its code and message,
 * which stops the rest. OnInvoked does nothing by default.
 */
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.Exceptions;
using TelriDor.Web.Api.Interceptor;
using System.Collections.Generic;

namespace TelriDor.Web.Api.Validation
{
    /// <summary>
    /// API拦截
    /// </summary>
    public abstract class ApiValidationInterceptor : IInterceptor
    {
        #region Interceptor
        public IList<IApiValidation> Parsing { get; protected set; }
        public IList<IApiValidation> Parsed { get; protected set; }
        public IList<IApiValidation> Invoking { get; protected set; }

        /// <summary>
        /// 初始化拦截器
        /// </summary>
        public ApiValidationInterceptor()
        {
            // The lists are created before Initialize runs so that subclasses can add to them
            // there.
            Parsed = new List<IApiValidation>();
            Parsing = new List<IApiValidation>();
            Invoking = new List<IApiValidation>();
            // Called from the base constructor, so a subclass's own constructor body has not yet
            // run when its Initialize executes.
            Initialize();
        }
        protected abstract void Initialize();

        /// <summary>
        /// 加载中
        /// </summary>
        /// <param name="apiParameter"></param>
        public virtual void OnParsing(ApiParameter apiParameter)
        {
            Validate(apiParameter, Parsing);
        }

        /// <summary>
        /// 加载后
        /// </summary>
        /// <param name="apiParameter"></param>
        public virtual void OnParsed(ApiParameter apiParameter)
        {
            Validate(apiParameter, Parsed);
        }

        /// <summary>
        /// 执行中
        /// </summary>
        /// <param name="apiParameter"></param>
        public virtual void OnInvoking(ApiParameter apiParameter)
        {
            Validate(apiParameter, Invoking);
        }
        /// <summary>
        /// 执行后
        /// </summary>
        /// <param name="executeResult"></param>
        public virtual void OnInvoked(ApiResultInfo executeResult)
        {
        }
        #endregion

        protected void Validate(ApiParameter apiParameter, IList<IApiValidation> validateions)
        {
            // Runs the validations in list order; an empty list passes.
            foreach (var validate in validateions)
            {
                var rst = validate.Validate(apiParameter);
                if (rst.IsFailed())
                {
                    throw new ApiException(rst.Code.ToString(), rst.Message);
                }
            }
        }
    }
}
