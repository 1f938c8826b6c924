/*
 * Adds or updates, and deletes, VIP card types by handing work to the domain service. DealLxSet
 * maps the DTO to an entity, returns the domain's boolean, and logs then rethrows any failure.
 * DelLxSet passes the id straight through and, after logging, turns any exception into -1. The two
 * methods therefore report failure differently: DealLxSet throws, while DelLxSet returns a value.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.VipModules.Application.VipCardTypeSet.Dtos;
using TelriDor.Web.VipModules.Core.VipCardTypeSet;
using System;

namespace TelriDor.Web.VipModules.Application.VipCardTypeSet
{
    public class VipCardTypeSetAppService : IVipCardTypeSetAppService, ITransientDependency
    {
        /// <summary>
        /// 域服务
        /// </summary>
        public IVipCardTypeSetDomainService VipCardTypeSetDomainService { get; }
        /// <summary>
        /// Settable, and defaults to IocInstance.Log.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        private readonly ICreateMapper mapper;


        public VipCardTypeSetAppService(IVipCardTypeSetDomainService vipCardTypeSetDomainService, ICreateMapper mapper)
        {
            this.VipCardTypeSetDomainService = vipCardTypeSetDomainService;
            this.mapper = mapper;
        }


    #region 会员类型设置
        /// <summary>
        /// 类型设置(新增或修改会员类型)
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public bool DealLxSet(VipCardTypeSetDto dto)
        {

            try
            {
                // Mapping is configured per call from VipCardTypeSetDto's attribute maps, which
                // covers the nested Centtomoneyset list through its own CreateMapTo attribute.
                var entity = this.mapper.Map<VipCardTypeSetEntity>(dto,ex=>ex.CreateAutoAttributeMaps(typeof(VipCardTypeSetDto)));

                return this.VipCardTypeSetDomainService.DealLxSet(entity);

            }
            catch (Exception e)
            {
                // Only the exception message is logged; the exception itself still reaches the
                // caller.
                this.Logger.Error(e.Message);
                throw e;
            }
        }

        /// <summary>
        /// 删除【会员类型设置】
        /// </summary>
        /// <param name="nid"></param>
        /// <returns></returns>
        public int DelLxSet(string nid)
        {
            try
            {
                return this.VipCardTypeSetDomainService.DelLxSet(nid);
            }
            catch (Exception e)
            {
                this.Logger.Error(e.Message);
                // Callers receive -1 instead of an exception after any failure in the domain
                // delete.
                return -1;
            }
        }
    #endregion
    }
}
