/*
 * Follows the same pattern as the stock service, applied to external type records. Each method
 * opens a new context from the injected factory, builds a StypeRepository on it, and runs the
 * repository calls. Add and update write the main row and its custom fields in one transaction,
 * and on failure they roll back and rethrow with only the message kept. Delete and start/stop work
 * item by item without a transaction. The context and repository are instance members replaced on
 * every call.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Stype;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Stype;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.Stype
{
    /// <summary>
    /// 类型服务接口
    /// </summary>
    public class StypeDomainService : IStypeDomainService, ITransientDependency
    {
        #region  参数定义
        //日志对象
        public ILogger Logger { get; set; } = IocInstance.Log;
        //外部类型仓储
        private IStypeRepository _StypeRepository;

        /// <summary>
        /// Supplies a fresh context to each method; it is set only in the constructor.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Reassigned by every method's using block and disposed when that block ends.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="dbContextFacotry"></param>
        public StypeDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 新增外部类型
        /// </summary>
        /// <returns>新增记录的ID</returns>
        public int AddStype(TB_Bas_Stype_Entity entity)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                //启用事务
                IDbContext.BeginTransaction();
                // Insert returns the new Id, which is stored on entity before InsertCustomValue
                // uses it, so these two steps cannot be swapped.
                try
                {
                    //1--外部类型
                    _StypeRepository = new StypeRepository(IDbContext);
                    //1--插入主体数据
                    entity.Id = _StypeRepository.Insert(entity);
                    //2--模块化字段
                    _StypeRepository.InsertCustomValue(entity.CustomData, entity.Id);
                    //提交事务
                    IDbContext.Commit();
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    // Rollback runs first so the transaction is closed before the message-only
                    // Exception leaves the method.
                    throw new Exception(ex.Message);
                }
                return entity.Id;
            }
        }

        /// <summary>
        /// 修改外部类型
        /// </summary>
        /// <returns>记录ID</returns>
        public int UpdateStype(TB_Bas_Stype_Entity entity)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                //启用事务
                IDbContext.BeginTransaction();
                // Relies on the caller's entity.Id for both the main update and the custom-field
                // update, which commit together.
                try
                {
                    //1--外部类型
                    _StypeRepository = new StypeRepository(IDbContext);
                    //2--更新主体数据
                    _StypeRepository.Update(entity);
                    //3--模块化字段
                    _StypeRepository.UpdateCustomValue(entity.CustomData, entity.Id);
                    //提交事务
                    IDbContext.Commit();
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    throw new Exception(ex.Message);
                }
                // Returned only after a successful commit.
                return entity.Id;
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="entites">删除对象</param>
        /// <returns>删除失败的行数</returns>
        public int Delete(List<DeleteEntity> entites)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                // Counts failed deletions; it stays 0 when every item succeeds.
                int reNum = 0;
                //1--外部类型
                _StypeRepository = new StypeRepository(IDbContext);
                foreach (DeleteEntity item in entites)
                {
                    try
                    {
                        _StypeRepository.Delete(item);
                    }
                    catch (Exception err)
                    {
                        // The first entry's IsDeleteson flag applies to all items: when set,
                        // failures are counted and returned; when not set, the first failure is
                        // rethrown and earlier deletions stay.
                        if (!entites.FirstOrDefault().IsDeleteson)
                        {
                            throw err;
                        }
                        else
                        {
                            reNum++;
                        }
                    }
                }
                return reNum;
            }
        }

        /// <summary>
        /// 启用或停用
        /// </summary>
        /// <param name="entites">启用或停用对象</param>
        /// <returns></returns>
        public int StopOrStop(List<StartOrStopEntity> entites)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                // Returns 0 in every case, because nothing increments reNum.
                int reNum = 0;
                //1--外部类型
                _StypeRepository = new StypeRepository(IDbContext);
                foreach (StartOrStopEntity item in entites)
                {
                    _StypeRepository.StopOrStart(item);
                }
                return reNum;
            }
        }

        /// <summary>
        /// 获取模块化字段
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public CustomValueEntity GetCustomValueDto(int id)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                _StypeRepository = new StypeRepository(IDbContext);
                CustomInputEntity queryEntity = new CustomInputEntity();
                queryEntity.Id = id;
                // Reads custom fields from the external type user-defined table, keyed by its sid
                // column.
                queryEntity.Primarykey = "sid";
                queryEntity.Table = "Bas_SType_UserDefine";
                return _StypeRepository.GetCustomValueDto(queryEntity);
            }
        }

    }
}
