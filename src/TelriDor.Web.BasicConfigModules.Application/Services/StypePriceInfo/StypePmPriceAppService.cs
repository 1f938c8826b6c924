/*
 * Application service for branch price records. Each method maps its DTO to a domain entity where
 * needed and forwards it to the price domain service. Every method catches exceptions, logs them
 * with the exception object and returns a sentinel instead of throwing: -1 for the int methods,
 * false for the batch save and null for the unit list. Callers must check these values, because no
 * exception reaches them. Unlike the stock and branch services, the class has no validation
 * interceptor attribute.
 */
using TelriDor.Web.BasicConfigModules.Application.Dto.StypePriceInfo;
using TelriDor.Web.BasicConfigModules.Domain.Model.StypePriceInfo;
using TelriDor.Web.BasicConfigModules.Domain.Services.StypePriceInfo;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor;

namespace TelriDor.Web.BasicConfigModules.Application.Services.StypePriceInfo
{
   public class StypePmPriceAppService : IStypePmPriceAppService, ITransientDependency
    {
        /// <summary>
        /// Assigned once in the constructor; all operations forward to it.
        /// </summary>
        public IStypePmPriceDomainService StypePmPriceDomainService { get; }
        public ICreateMapper mapper { get; set; }
        public ILogger Logger { get; set; } = IocInstance.Log;
        public StypePmPriceAppService(IStypePmPriceDomainService stypePmPriceDomainService, ICreateMapper mapper)
        {
            this.StypePmPriceDomainService = stypePmPriceDomainService;
            this.mapper = mapper;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public int SavePriceInfo(StypePmPriceInput dto)
        {
            try
            {
                var entity = mapper.Map<TB_Bas_PType_STypePrice_Entity>(dto);
               return  StypePmPriceDomainService.SavePriceInfo(entity);
            }
            catch (Exception ex)
            {
                Logger.Error("保存分支机构物价信息报错：", ex);
                // -1 is the only failure signal; on success the domain service's value is returned
                // unchanged.
                return -1;
            }
        }
        /// <summary>
        /// 引用物价
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public int ImportPriceInfo(CopyStypePriceDto dto)
        {
            try
            {
                var entity = mapper.Map<CopyStypePriceEntity>(dto);
                return StypePmPriceDomainService.ImportPriceInfo(entity);
            }
            catch (Exception ex)
            {
                Logger.Error("引用物价信息报错：", ex);
                return -1;
            }
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public int DeletePriceInfo(int sid)
        {
            try
            {
                // The branch id is passed straight through with no mapping.
                return StypePmPriceDomainService.DeletePriceInfo(sid);
            }catch(Exception ex)
            {
                Logger.Error("删除分支机构物价信息报错：", ex);
                return -1;
            }
        }
        /// <summary>
        /// 物价信息复制对象
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public int CopyPriceInfoToOther(CopyPriceToOtherDto dto)
        {
            try
            {
                var entity = mapper.Map<CopyPriceToOtherEntity>(dto);
                return StypePmPriceDomainService.CopyPriceInfoToOther(entity);
            }
            catch (Exception ex)
            {
                Logger.Error("物价信息复制给其他分支机构报错：", ex);
                return -1;
            }
        }
        /// <summary>
        /// 批量生成
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public bool SaveBatchUpdata(StypePmPriceBatchDto dto)
        {
            try
            {
                var entity = mapper.Map<StypePmPriceBatchEntity>(dto);
               // Batch failures return false rather than -1.
               return StypePmPriceDomainService.SaveBatchUpdata(entity);
            }
            catch (Exception ex)
            {
                Logger.Error("生成分支机构物价信息报错：", ex);
                return false;
            }
        }
        /// <summary>
        /// 获取商品单位
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        public IEnumerable<GetUnitsNameOutput> GetUnitsName(int pid)
        {
            try
            {
                // Each unit becomes an output with empty strings for the last two arguments;
                // Select is deferred, so this try covers the GetUnitsName call while the per-unit
                // projection runs later, when the caller enumerates.
                return StypePmPriceDomainService.GetUnitsName(pid).Select(x =>GetUnitsNameOutput.Result(x.UnitId, x.FullName, x.IsDefaultUnit,"",""));
            }
            catch (Exception ex)
            {
                Logger.Error("获取商品单位报错：", ex);
                // A failure returns null, not an empty sequence.
                return null;
            }
        }
    }
}
