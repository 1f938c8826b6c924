/*
 * Combination product templates are saved and loaded through the set domain service. Save checks
 * the input's IsValid state first, and the class is also wired to ParameterValidationInterceptor.
 * It then maps the header and its detail rows into a domain entity and turns the domain's
 * BillHandleResult, a null result or a BillHandleResultException into a BillResultOutput. Load
 * fetches the domain entity by template id and maps it to the output DTO.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Castle.Core;
using TelriDor.Web.BasicConfigModules.Application.Dto.Combination;
using TelriDor.Web.BasicConfigModules.Base.Combination.Dto;
using TelriDor.Web.BasicConfigModules.Domain.Model.Combination;
using TelriDor.Web.BasicConfigModules.Domain.Services.Combination;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Combination
{
    /// <summary>
    /// 组合品设置应用层
    /// </summary>
	[Interceptor(typeof(ParameterValidationInterceptor))]
	public class CombinationProductSetAppService : ICombinationProductSetAppService, ITransientDependency
    {
        /// <summary>
        /// 组合品设置服务
        /// </summary>
        public ICombinationProductSetDomainService CombinationProductSetDomainService { get; }

        /// <summary>
        /// Automapper 接口
        /// </summary>
		public ICreateMapper mapper { get; set; }

        /// <summary>
        ///  记录日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 组合品设置应用层构造方法
        /// </summary>
        /// <param name="combinationProductSetDomainService"></param>
        /// <param name="mapper"></param>
		public CombinationProductSetAppService(ICombinationProductSetDomainService combinationProductSetDomainService, ICreateMapper mapper)
		{
			CombinationProductSetDomainService = combinationProductSetDomainService;
			this.mapper = mapper;
		}

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
		public BillResultOutput Save(CombinationProductInput input)
		{
			if (!input.IsValid)
            {
				// An invalid input returns its own errors as the result, before any mapping or
				// domain call.
				return input.AsResult();
			}
			try
			{
				//将数据转为 领域模型实体
				CombinationProductInputEntity entity = mapper.Map<CombinationProductInputEntity>(input, new MapperconfigExpression(delegate(AutoMapper.IMapperConfigurationExpression expression)
				{
					// Both the header and detail input types get attribute-based maps in this
					// call's configuration, so the nested detail rows can be converted along with
					// the header.
					expression.CreateAutoAttributeMaps(typeof(CombinationProductInput));
					expression.CreateAutoAttributeMaps(typeof(CombinationProductInputDetail));
				}));
				//调用领域模型数据保存方法
				BillHandleResult result = CombinationProductSetDomainService.Save(entity);
                //result 不为空
				if (result != null)
				{
					// A non-null domain result is wrapped as it is, whatever success state it
					// carries. A null result falls through to an error log and a generic failure
					// output.
					return new BillResultOutput(result);
				}
                //打印日志
				Logger.Error("组合品设置失败！");
				//返回操作失败
				return BillResultOutput.Failed("组合品设置失败！");
			}
			catch (BillHandleResultException ex)
			{
				// Only BillHandleResultException is caught, and its HandleResult becomes the
				// output after logging. Any other exception goes on to the caller.
				Logger.Error("组合品设置异常", ex);
				return new BillResultOutput(ex.HandleResult);
			}
		}

        /// <summary>
        /// 通过组合模板Id获取组合品数据
        /// </summary>
        /// <param name="CombinModelID"></param>
        /// <returns></returns>
		public CombinationProductSetOutput Load(int CombinModelID)
		{
			// Load has no validation or exception handling. The domain entity is mapped without an
			// extra configuration expression, so a missing template surfaces as whatever the
			// domain and mapper return or throw.
			CombinationProductSetOutputEntity combin = CombinationProductSetDomainService.Load(CombinModelID);
			return mapper.Map<CombinationProductSetOutput>(combin);
		}
	}
}
