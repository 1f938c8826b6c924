/*
 * Serves product price adjustment by mapping DTOs to domain entities and delegating the saves to
 * the price domain service. Failures come back as return values, not exceptions: after logging,
 * Save returns false and SavePtypeInfo returns -1. SavePtypeInfo also returns -5 when the unit it
 * targets is zero or is not found in Bas_PType_Unit.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application.Dto.PtypePriceInfo;
using TelriDor.Web.BasicConfigModules.Domain.Model.PtypePriceInfo;
using TelriDor.Web.BasicConfigModules.Domain.Services.PtypePriceInfo;
using TelriDor.Web.FrameWorks;
using System;

namespace TelriDor.Web.BasicConfigModules.Application.Services.PtypePriceInfo
{
    /// <summary>
    /// 商品价格调整单操作
    /// </summary>
    public class PmPriceAppService : IPmPriceAppService, ITransientDependency
    {
        /// <summary>
        /// 商品价格调整单操作
        /// </summary>
        public IPmPriceDomainService PmPriceDomainService { get; }

        public ICreateMapper mapper { get; set; }

        public ILogger Logger { get; set; } = IocInstance.Log;
        public PmPriceAppService(IPmPriceDomainService ptypeDomainService, ICreateMapper mapper)
        {
            PmPriceDomainService = ptypeDomainService;
            this.mapper = mapper;

        }

        /// <summary>
        /// 保存商品价格调整单
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public bool Save(PmPriceBatchDto dto)
        {
            try
            {
                var entity = mapper.Map<PmPriceBatchEntity>(dto);
                return PmPriceDomainService.Save(entity);
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Error, ex.Message, ex);
                return false;
            }
        }


        /// <summary>
        /// 更新价格
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public int SavePtypeInfo(SavePTypeInfoInput dto)
        {
            try
            {
                // A Uid of 0 is rejected with -5 before any database access.
                if (dto.Uid == 0)
                {
                    return -5;
                }

                // The connection factory is resolved from the container at call time, and the
                // connection is disposed before the domain save runs.
                using (var dbConnection = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    dynamic dy = dbConnection.QueryFirstOrDefault("SELECT TOP 1  1 FROM dbo.Bas_PType_Unit WHERE uid=@uid ", new { uid = dto.Uid });
                    // No row means the unit does not exist, which returns the same -5 as a zero
                    // Uid; -5 therefore covers both cases.
                    if ((dy as dynamic) == null)
                    {
                        return -5;
                    }
                }

                var entity = mapper.Map<SavePtypeInfoEntity>(dto);
                // Any other return value comes straight from the domain service.
                return PmPriceDomainService.SavePtypeInfo(entity);
            }
            catch (Exception ex)
            {
                // The exception is logged at Error level and -1 is returned, which keeps it
                // distinct from the -5 unit check.
                Logger.Log(LogLevel.Error, ex.Message, ex);
                return -1;
            }
        }


    }
}
