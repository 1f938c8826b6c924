/*
 * Saves a member credits adjustment bill and returns a BillResultOutput for each outcome instead
 * of letting save errors escape. Save first checks input.IsValid. It then lets the optional
 * ValueHandler adjust the input, maps the input to VipCreditsAdjustBillEntity with the configured
 * mapper, and passes the entity to the domain service. A null result from the domain service, a
 * BillHandleResultException and any other exception each produce their own failure output, logged
 * with the bill code.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.VipModules.Core.Billings.VipCreditsAdjustBill.Domain;
using TelriDor.Web.VipModules.Application.Billings.VipCreditsAdjustBill.Dtos;

namespace TelriDor.Web.VipModules.Application.Billings.VipCreditsAdjustBill
{
    /// <summary>
    /// 会员积分调整单
    /// </summary>
    [Castle.Core.Interceptor(typeof(ParameterValidationInterceptor))]
    public class VipCreditsAdjustBillAppService : BillBaseAppService, IVipCreditsAdjustBillAppService
    {
        /// <summary>
        /// Taken from Configuration.Maper once, in the constructor.
        /// </summary>
        private readonly ICreateMapper mapper;

        public IVipCreditsAdjustBillDomainService VipCreditsAdjustBillDomainService { get; }

        public VipCreditsAdjustBillAppService(IBillAppConfiguration billAppConfig)
            : base(billAppConfig)
        {
            // Resolved from the IoC container rather than injected, so the domain service has to
            // be resolvable when this service is constructed.
            this.VipCreditsAdjustBillDomainService = IocManager.Resolve<IVipCreditsAdjustBillDomainService>();

            this.mapper = Configuration.Maper;
        }

        public BillResultOutput Save(VipCreditsAdjustBillInput input)
        {
            // Invalid input returns its own result before any handler, mapping or save runs.
            if (!input.IsValid)
            {
                return input.AsResult();
            }
            try
            {
                // Runs before mapping so changes the handler makes to the input reach the entity;
                // skipped when ValueHandler is null.
                this.ValueHandler?.HandleObject(input);

                // The config callback builds the attribute-based maps for the input type as part
                // of this call.
                var entity = this.mapper.Map<VipCreditsAdjustBillEntity>(input, config => config.CreateAutoAttributeMaps(typeof(VipCreditsAdjustBillInput)));

                var result = this.VipCreditsAdjustBillDomainService.Save(entity);
                // A null result means the domain service saved nothing, which is reported as a
                // plain failure rather than an exception.
                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                else
                {
                    this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据保存失败！");
                }
            }
            catch (BillHandleResultException hre)
            {
                // The exception already carries a handle result, which is returned unchanged.
                this.Logger.Error(input.BillCode, hre);
                return new BillResultOutput(hre.HandleResult);
            }
            catch (System.Exception e)
            {
                string id = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, e);

                // The logger's exception id is appended to the message only when it is non-empty.
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(id) ? "异常ID：" + id : string.Empty));
            }
        }
    }
}
