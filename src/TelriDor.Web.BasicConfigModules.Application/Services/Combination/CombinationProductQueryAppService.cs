/*
 * Batch stop, start, delete, audit and reverse-audit requests for combination products are
 * forwarded to the query domain service, with the ids string passed through untouched. Castle's
 * Interceptor attribute attaches ParameterValidationInterceptor to the class, and each public
 * method carries IgnoreValidation. Nothing is caught or logged here, so domain exceptions reach
 * the caller. Stop and start return nothing, and the other three return the domain's integer as it
 * is.
 */
using Galbenia.Dependency;
using Castle.Core;
using TelriDor.Web.BasicConfigModules.Application.Dto.Combination;
using TelriDor.Web.BasicConfigModules.Domain.Model.Combination;
using TelriDor.Web.BasicConfigModules.Domain.Services.Combination;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Combination
{
    /// <summary>
    /// 组合品查询
    /// </summary>
	[Interceptor(typeof(ParameterValidationInterceptor))]
	public class CombinationProductQueryAppService : ICombinationProductQueryAppService, ITransientDependency
    {
        /// <summary>
        /// 组合品查询
        /// </summary>
        public ICombinationProductQueryDomainService CombinationProductQueryDomainService { get; }

        /// <summary>
        /// 记录日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 创造组合对象
        /// </summary>
        /// <param name="combinationProductQueryDomainService"></param>
		public CombinationProductQueryAppService(ICombinationProductQueryDomainService combinationProductQueryDomainService)
		{
			// The domain service is set once here and exposed read-only, so every call in this
			// object goes to the same instance.
			this.CombinationProductQueryDomainService = combinationProductQueryDomainService;
		}

        /// <summary>
        /// 数据批量停用
        /// </summary>
        /// <param name="ids"></param>
        [IgnoreValidation]
		public void CombinationProductBatchStop(string ids)
		{
			// The ids string is not split, trimmed or checked here; its format is whatever the
			// domain's batch stop accepts.
			CombinationProductQueryDomainService.CombinationProductBatchStop(ids);
		}

        /// <summary>
        /// 数据批量启用
        /// </summary>
        /// <param name="ids"></param>
        [IgnoreValidation]
		public void CombinationProductBatchStart(string ids)
		{
			// Like stop, this returns nothing, so a caller learns of a failure only through an
			// exception from the domain service.
			CombinationProductQueryDomainService.CombinationProductBatchStart(ids);
		}

        /// <summary>
        /// 数据批量删除
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        [IgnoreValidation]
		public int CombinationProductBatchDelete(string ids)
		{
			// The integer from the domain delete is returned unchanged, and this class gives it no
			// meaning of its own.
			return CombinationProductQueryDomainService.CombinationProductBatchDelete(ids);
		}

        /// <summary>
        /// 数据批量审核
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        [IgnoreValidation]
		public int CombinationProductBatchAudit(string ids)
		{
			// Audit follows the same pass-through pattern as delete and returns the domain's
			// integer unchanged.
			return CombinationProductQueryDomainService.CombinationProductBatchAudit(ids);
		}

        /// <summary>
        /// 数据批量反审核
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        [IgnoreValidation]
		public int CombinationProductBatchReverseAudit(string ids)
		{
			// Reverse audit is also a plain pass-through; no state is checked here before the
			// domain call.
			return CombinationProductQueryDomainService.CombinationProductBatchReverseAudit(ids);
		}
	}
}
