/*
 * Wraps the saving, importing, copying and batch updating of external type price rules in database
 * transactions. Each method creates a fresh context from the injected factory. SavePriceInfo and
 * DeletePriceInfo issue SQL or ORM calls on that context directly, while the other methods
 * delegate to a StypePmPriceRepository built on it. Failures inside a transaction are rolled back
 * and rethrown as an Exception that carries only the original message. The context and repository
 * are instance members that each call reassigns.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.StypePriceInfo;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.StypePriceInfo;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.StypePriceInfo
{
    /// <summary>
    /// 外部类型定价判断服务
    /// </summary>
    public class StypePmPriceDomainService : IStypePmPriceDomainService, ITransientDependency
    {
        #region  参数定义
        //日志对象
        public ILogger Logger { get; set; } = IocInstance.Log;
        //客户定价判断仓储
        private IStypePmPriceRepository _stypePmPriceRepository;

        /// <summary>
        /// Set once in the constructor; every method creates its own context from it.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Replaced by each method's using statement and disposed when that method returns.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="dbContextFacotry"></param>
        public StypePmPriceDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 保存外部类型定价判断
        /// </summary>
        /// <returns>0</returns>
        public int SavePriceInfo(TB_Bas_PType_STypePrice_Entity entity)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                //启用事务
                IDbContext.BeginTransaction();
                // Runs three steps in one transaction. First the old price for the same SID, PID
                // and UID is deleted, then the entity is inserted, and then a second entity
                // carrying only SID and PID is passed to the ORM Delete. A failure in any step
                // undoes all three.
                try
                {
                    //1--删除该外部类型、商品、单位原有的定价
                    IDbContext.Execute("DELETE FROM Bas_PType_STypePrice WHERE [SID] = @SID AND PID = @PID AND UID = @UID", new { SID = entity.SID, PID = entity.PID, UID = entity.UId }, IDbContext.Transaction);
                    // 2新增
                    IDbContext.Insert(entity, IDbContext.Transaction);
                    //3--按外部类型和商品删除记录
                    TB_Bas_PType_STypePrice_Entity otherEntity = new TB_Bas_PType_STypePrice_Entity();
                    // Only SID and PID are copied; the other members of otherEntity keep their
                    // default values.
                    otherEntity.SID = entity.SID;
                    otherEntity.PID = entity.PID;
                    IDbContext.Delete(otherEntity, IDbContext.Transaction);
                    //提交事务
                    IDbContext.Commit();
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    throw new Exception(ex.Message);
                }
                // Returns 0 on success, whatever was changed; failures surface as exceptions.
                return 0;
            }
        }

        /// <summary>
        /// 同客户项目载入
        /// </summary>
        /// <param name="entity">载入参数</param>
        /// <returns></returns>
        public int ImportPriceInfo(CopyStypePriceEntity entity)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                //启用事务
                IDbContext.BeginTransaction();
                try
                {
                    //1.客户定价判断
                    _stypePmPriceRepository = new StypePmPriceRepository(IDbContext);
                    // The repository does the import inside the transaction opened above, and its
                    // result is returned after Commit.
                    var re = _stypePmPriceRepository.ImportPriceInfo(entity);
                    //4.提交事务
                    IDbContext.Commit();
                    // Returning inside the try means Commit has already succeeded; a failure
                    // before that point goes to the catch and rolls back.
                    return re;
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// 复制到其他外部类型
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int CopyPriceInfoToOther(CopyPriceToOtherEntity entity)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                //启用事务
                IDbContext.BeginTransaction();
                try
                {
                    //1.客户定价判断
                    _stypePmPriceRepository = new StypePmPriceRepository(IDbContext);
                    // Uses the same transactional wrapping as ImportPriceInfo, returning the
                    // repository's result after the commit.
                    var re = _stypePmPriceRepository.CopyPriceInfoToOther(entity);
                    //4.提交事务
                    IDbContext.Commit();
                    return re;
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// 批量修改
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool SaveBatchUpdata(StypePmPriceBatchEntity entity)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                //启用事务
                IDbContext.BeginTransaction();
                try
                {
                    //1.客户定价判断
                    _stypePmPriceRepository = new StypePmPriceRepository(IDbContext);
                    // The repository's bool result is returned only after a successful commit; any
                    // exception rolls back and is rethrown.
                    var re = _stypePmPriceRepository.SaveBatchUpdata(entity);
                    //4.提交事务
                    IDbContext.Commit();
                    return re;
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// 考核单位选择
        /// </summary>
        /// <param name="pid">考核商品ID</param>
        /// <returns></returns>
        public IEnumerable<UnitsNameEntity> GetUnitsName(int pid)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                _stypePmPriceRepository = new StypePmPriceRepository(IDbContext);
                // Read-only, so no transaction is started; the context is disposed when the method
                // returns.
                return _stypePmPriceRepository.GetUnitsName(pid);
            }
        }

        /// <summary>
        /// 删除外部类型定价判断
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public int DeletePriceInfo(int sid)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                // Runs without BeginTransaction, deleting every price row for the given sid and
                // returning the value Execute reports.
                return IDbContext.Execute("DELETE FROM bas_PType_STypePrice WHERE sid=@sid",new { sid = sid }, IDbContext.Transaction);
            }
        }
    }
}
