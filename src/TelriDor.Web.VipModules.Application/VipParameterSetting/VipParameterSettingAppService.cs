/*
 * Saves VIP parameter settings. DoSave maps the DTO to VipParameterSettingEntity and returns the
 * domain service's Save result. Any exception from mapping or saving is logged by message only and
 * reported as false.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.VipModules.Application.VipParameterSetting.Dtos;
using TelriDor.Web.VipModules.Core.VipParameterSetting.Domain;
using System;

namespace TelriDor.Web.VipModules.Application.VipParameterSetting
{
    public class VipParameterSettingAppService : IVipParameterSettingAppService, ITransientDependency
    {
        private readonly ICreateMapper mapper;
        public ILogger Logger { get; set; } = IocInstance.Log;

        public IVipParameterSettingDomainService VipParameterSettingDomainService { get; }

        public VipParameterSettingAppService(IVipParameterSettingDomainService vipParameterSettingDomainService, ICreateMapper mapper)
        {
            this.mapper = mapper;
            this.VipParameterSettingDomainService = vipParameterSettingDomainService;
        }

        /// <summary>
        /// 保存会员参数参数设置
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public bool DoSave(VipParameterSettingDto dto)
        {
            try
            {
                // Mapped without a per-call configuration callback, unlike the other app services,
                // so the mapper's existing configuration for VipParameterSettingDto is what
                // applies.
                var entity = this.mapper.Map<VipParameterSettingEntity>(dto);
                return this.VipParameterSettingDomainService.Save(entity);
            }
            catch (Exception e)
            {

                this.Logger.Error(e.Message);
                // False covers both a domain save that returned false and any thrown exception, so
                // callers cannot tell the two apart.
                return false;
            }
        }
    }
}
