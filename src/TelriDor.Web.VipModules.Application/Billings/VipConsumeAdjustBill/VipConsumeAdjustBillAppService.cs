/*
 * Saves a consume adjustment bill. The input's own validity is checked first. The input then goes
 * to the base class's value handler when one is set, is mapped onto the domain entity and is
 * passed to the domain service. Failures inside the save step come back as a BillResultOutput
 * instead of an exception.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.VipModules.Application.Billings.VipConsumeAdjustBill.Dtos;
using TelriDor.Web.VipModules.Core.Billings.VipConsumeAdjustBill.Domain;
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web;
using Castle.Core;
using System;

namespace TelriDor.Web.VipModules.Application.Billings.VipConsumeAdjustBill
{
    /// <summary>
    /// 会员消耗调整单据应用服务
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class VipConsumeAdjustBillAppService : BillBaseAppService, IVipConsumeAdjustBillAppService
    {
        private readonly ICreateMapper mapper;

        /// <summary>
        /// 会员消耗调整单据领域服务
        /// </summary>
        public IVipConsumeAdjustBillDomainService VipConsumeAdjustBillDomainService { get; }

        /// <summary>
        /// 构造函数——初始化领域服务、AutoMapper映射
        /// </summary>
        /// <param name="billAppConfig">单据依赖请求</param>
        public VipConsumeAdjustBillAppService(IBillAppConfiguration billAppConfig) : base(billAppConfig)
        {
            // The domain service is resolved from the container, and the mapper is taken from the
            // base configuration.
            VipConsumeAdjustBillDomainService = IocManager.Resolve<IVipConsumeAdjustBillDomainService>();
            mapper = Configuration.Maper;
        }

        public BillResultOutput Save(VipConsumeAdjustBillInput input)
        {
            // An invalid input returns its own result at once, before any handler, mapping or
            // logging runs.
            if (!input.IsValid)
                return input.AsResult();

            try
            {
                // ValueHandler may be null. When it is set, it gets the input before mapping, so
                // whatever it sets on the input is what gets mapped.
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }

                var entity = mapper.Map<VipConsumeAdjustBillEntity>(input, (ex)=>ex.CreateAutoAttributeMaps(typeof(VipConsumeAdjustBillInput)));

               var  basicResult =VipConsumeAdjustBillDomainService.Save(entity);
                // A null result from the domain service counts as a failure and is logged with the
                // bill code.
                if (basicResult != null)
                    return new BillResultOutput(basicResult);

                Logger.Error("单据保存失败，billcode：" + input.BillCode);
                return BillResultOutput.Failed("单据保存失败！");
            }
            catch (BillHandleResultException bex)
            {
                Logger.Error(input.BillCode, bex);
                return new BillResultOutput(bex.HandleResult);
            }
            catch (System.Exception ex)
            {
                string eid = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                // When the logger returns a non-empty id, it is appended so the message can be
                // matched to the log entry.
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(eid) ? "异常ID：" + eid : string.Empty));
            }
        }
    }
}
