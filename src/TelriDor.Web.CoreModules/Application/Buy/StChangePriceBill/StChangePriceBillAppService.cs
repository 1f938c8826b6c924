/*
 * Handles price adjustment bills with one shared flow for Save and Pass: check the DTO's IsValid
 * flag, apply the optional null-value handler, map to StChangePriceBillEntity, then call the
 * domain service. Any null result or caught exception is returned as a failed BillResultOutput,
 * not rethrown.
 */
using System;
using TelriDor.Web.Core;
using TelriDor.Web.Models;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.CoreModules.Core.Buy.StChangePriceBill.Domain;
using TelriDor.Web.CoreModules.Application.Buy.StChangePriceBill.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor;

namespace TelriDor.Web.CoreModules.Application.Buy.StChangePriceBill
{
	/// <summary>
	/// 业务处理层（价格调整单）
	/// </summary>
	public class StChangePriceBillAppService : IStChangePriceBillAppService, ITransientDependency
	{
		public IStChangePriceBillDomainService StChangePriceBillDomainService { get; }
		public IPublicAppCaculator PublicAppCaculator { get; }
		/// <summary>
		/// Settable, so a mapper replaced after construction is used by every later Save or Pass.
		/// </summary>
		public ICreateMapper mapper { get; set; }
		/// <summary>
		/// Starts as IocInstance.Log, so logging works without any extra assignment.
		/// </summary>
		public ILogger Logger { get; set; } = IocInstance.Log;
		/// <summary>
		/// Left null by the constructor; each call checks it and skips the null-value step when it
		/// is absent.
		/// </summary>
		public IObjectMemberNullValueHandler ValueHandler { get; set; }

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="stChangePriceBillDomainService">实例化领域服务</param>
		public StChangePriceBillAppService(IStChangePriceBillDomainService stChangePriceBillDomainService, IPublicAppCaculator publicAppCaculator, ICreateMapper mapper)
		{
			this.StChangePriceBillDomainService = stChangePriceBillDomainService;
			this.PublicAppCaculator = publicAppCaculator;
			this.mapper = mapper;
		}

		/// <summary>
		/// 保存
		/// </summary>
		/// <param name="input">数据传输对象</param>
		public BillResultOutput Save(StChangePriceBillInput input)
		{
			//验证
			var validationResult = input.IsValid;

			//处理验证结果并返回
			if (!validationResult)
			{
				// An invalid input ends the call here, outside the try block, so none of the later
				// steps run.
				return input.AsResult();
			}

			try
			{
				//处理空值
				if (ValueHandler != null)
				{
					// The handler receives a one-element object array holding the input, and it
					// runs before mapping.
					ValueHandler.HandleObject(new object[] { input });
				}
				var entity = mapper.Map<StChangePriceBillEntity>(input);
				var result = this.StChangePriceBillDomainService.Save(entity);
				// A null entity result from the domain counts as a failure and yields the fixed
				// save-failed message.
				if (result != null)
				{
					return new BillResultOutput(result);
				}
				return BillResultOutput.Failed($"单据保存失败！");
			}
			catch (BillHandleResultException ex)
			{
				// This catch has to precede the general catch; the domain's own handle result is
				// passed back unchanged and without logging.
				return new BillResultOutput(ex.HandleResult);
			}
			catch (Exception ex)
			{
				// Anything else is logged at Fatal with its message and exception, then reported
				// only as the generic save failure.
				Logger.Log(TelriDor.LogLevel.Fatal, ex.Message, ex);
				return BillResultOutput.Failed($"单据保存失败！");
			}
		}

		/// <summary>
		/// 过账
		/// </summary>
		/// <param name="input">数据传输对象</param>
		public BillResultOutput Pass(StChangePriceBillInput input)
		{
			//验证
			var validationResult = input.IsValid;

			//处理验证结果并返回
			if (!validationResult)
			{
				return input.AsResult();
			}

			try
			{
				//处理空值
				if (ValueHandler != null)
				{
					ValueHandler.HandleObject(new object[] { input });
				}
				var entity = mapper.Map<StChangePriceBillEntity>(input);
				// Mirrors Save, but posting goes through the domain Pass method and failures use
				// the posting-failed text.
				var result = this.StChangePriceBillDomainService.Pass(entity);
				if (result != null)
				{
					return new BillResultOutput(result);
				}
				return BillResultOutput.Failed($"单据过账失败！");
			}
			catch (BillHandleResultException ex)
			{
				return new BillResultOutput(ex.HandleResult);
			}
			catch (Exception ex)
			{
				Logger.Log(TelriDor.LogLevel.Fatal, ex.Message, ex);
				return BillResultOutput.Failed($"单据过账失败！");
			}
		}
	}
}
