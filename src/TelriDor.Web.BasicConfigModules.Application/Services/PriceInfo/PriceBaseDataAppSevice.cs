/*
 * Loads and saves price base-data bills by mapping between DTOs and domain entities around calls
 * to the price domain service. Save validates the DTO, fills in defaults, maps the bill and its
 * details to an entity, and turns the domain result into a BillResultOutput.
 */
using Castle.Core;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Logging;
using TelriDor.Web.BasicConfigModules.Application.Dto.PriceInfo;
using TelriDor.Web.BasicConfigModules.Domain.Model.PriceInfo;
using TelriDor.Web.BasicConfigModules.Domain.Services.Etype;
using TelriDor.Web.BasicConfigModules.Domain.Services.PriceInfo;
using TelriDor.Web.BasicConfigModules.Domain.Services.Ptype;
using TelriDor.Web.BasicConfigModules.Domain.Services.Stype;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Models;

namespace TelriDor.Web.BasicConfigModules.Application.Services.PriceInfo
{
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class PriceBaseDataAppSevice : IPriceBaseDataAppSevice, ITransientDependency
    {
        /// <summary>
        /// 日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// 价目基本资料
        /// </summary>
        public IPriceBaseDataDomainService PriceBaseDataDomainService { get; }
        public ICreateMapper mapper { get; set; }

        public PriceBaseDataAppSevice(IPriceBaseDataDomainService priceBaseDataDomainService, ICreateMapper mapper)
        {
            PriceBaseDataDomainService = priceBaseDataDomainService;
            this.mapper = mapper;
        }

        /// <summary>
        /// Maps the load request to an entity, lets the domain service load the bill, and maps the
        /// result back; no validation happens here.
        /// </summary>
        public PriceBillDto LoadBill(LoadBillInput input)
        {
            var entInput = mapper.Map<LoadBillEntity>(input);
            var ent = PriceBaseDataDomainService.LoadBill(entInput);
            return mapper.Map<PriceBillDto>(ent);
        }


        public BillResultOutput Save(PriceBillDto input)
        {
            // Invalid input comes back as a result built from its own errors, and nothing is
            // saved.
            if (!input.IsValid)
            {
                return input.AsResult();
            }
            // Must run before mapping so the branch defaults and BillType are copied into the
            // entity.
            PrepareData(input);
            //映射实体
            var ent = mapper.Map<PriceBillEntity>(input, expression =>
            {
                // Attribute-based maps are registered for both the bill DTO and its detail DTO
                // type for this mapping.
                expression.CreateAutoAttributeMaps(typeof(PriceBillDto));
                expression.CreateAutoAttributeMaps(typeof(PriceDetailDto));
            });
            var handleResult = PriceBaseDataDomainService.Save(ent);
            // A null result from the domain service is reported as a save failure.
            if (handleResult != null)
            {
                return new BillResultOutput(handleResult);
            }
            return BillResultOutput.Failed("保存失败！");
        }

        private void PrepareData(PriceBillDto input)
        {
            // When branches are turned off, any branch ids and names sent by the client are
            // replaced with the fixed default branch.
            if (!UserConfigSetting.IfSType)//如果不允许分支机构，设为默认值
            {
                input.Sids = "2";
                input.Sfullnames = "默认分支机构";
            }
            // BillType is always overwritten, so the client cannot choose a different bill type.
            input.BillType = (int)BillType.PriceBaseData_VCHTYPE;
        }
    }
}
