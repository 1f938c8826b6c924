/*
 * Maintains employee records: add and update run their repository calls inside one transaction,
 * while delete, start/stop and the lookups work on a plain context without one. Each public method
 * creates a context, stores it in the IDbContext property, builds a new EtypeRepository over it,
 * and disposes the context when its using block ends, so the property and repository refer to the
 * context of the latest call. Transaction failures roll back and rethrow a plain Exception that
 * carries only the original message.
 */
using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Etype;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Etype;
using TelriDor.Web.Config.BaseInfoCache.Btype;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.Etype
{
    /// <summary>
    /// 业务员档案领域服务
    /// </summary>
    public class ETypeDomainService : IETypeDomainService, ITransientDependency
    {
        /// <summary>
        /// 获取或设置日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        protected IDbContextFactory DbContextFacotry { get; }
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// Rebuilt in every public method over that call's context; the constructor never sets it,
        /// so no method may rely on a repository left from an earlier call.
        /// </summary>
        private IEtypeRepository _etypeRepository;
        public ETypeDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        public int AddEtype(TB_Bas_Employee_Entity entity)
        {
            // The new context is assigned both to the local and to the IDbContext property; the
            // using block disposes it whether the method returns or throws.
            using (IDbContext dbContext = this.IDbContext = this.DbContextFacotry.Create())
            {
                this.IDbContext.BeginTransaction();
                try
                {
                    this._etypeRepository = new EtypeRepository(this.IDbContext);

                    // Insert returns the new key, and it is written onto the entity first because
                    // the custom-value and image saves below both need it.
                    entity.Id = _etypeRepository.Insert(entity);

                    _etypeRepository.InsertCustomValue(entity.CustomData, entity.Id);

                    _etypeRepository.SaveImanges(entity);

                    this.IDbContext.Commit();
                }
                catch (Exception ex)
                {
                    // Rollback undoes the insert, custom values and images together; the new
                    // Exception keeps the message but not the original type or stack trace.
                    this.IDbContext.Rollback();
                    throw new Exception(ex.Message);
                }
            }
            // Returns the key set by Insert; reached only after Commit succeeded.
            return entity.Id;
        }

        public int UpdateEtype(TB_Bas_Employee_Entity entity)
        {
            using (IDbContext dbContext = this.IDbContext = this.DbContextFacotry.Create())
            {
                this.IDbContext.BeginTransaction();
                try
                {
                    this._etypeRepository = new EtypeRepository(this.IDbContext);
                    _etypeRepository.Update(entity);
                    _etypeRepository.UpdateCustomValue(entity.CustomData, entity.Id);
                    var @param = new SqlDbParameters();
                    @param.Add("@eid", entity.Id);
                    // Queues every Bas_BType row whose EID equals this employee into
                    // BaseInfoCacheTemp with BaseType 2, inside the same transaction as the
                    // update.
                    this.IDbContext.Execute(@"insert into BaseInfoCacheTemp(BaseType,ID)
                            select 2, bid from Bas_BType where EID = @eid", @param, this.IDbContext.Transaction);

                    this.IDbContext.Commit();
                    // The cache refresh runs only after Commit, so the employee update and the
                    // queued rows are already committed when it starts.
                    BtypeBaseInfoSetting.RefreshPartCacheBaseInfoWrap();
                }
                catch (Exception ex)
                {
                    this.IDbContext.Rollback();
                    throw new Exception(ex.Message);
                }
            }
            return entity.Id;
        }

        public List<HashObject> DeleteAll(HashObjectList list)
        {
            var errorL = new List<HashObject>();

            // No transaction is opened here: each Delete stands alone, so earlier deletions
            // persist when a later one fails.
            using (IDbContext dbContext = this.IDbContext = this.DbContextFacotry.Create())
            {
                this._etypeRepository = new EtypeRepository(this.IDbContext);
                foreach (IHashObject dto in list)
                {
                    // A missing typeid falls back to the empty string and is still passed to
                    // Delete.
                    var typeid = dto.GetValue<string>("typeid", "");
                    try
                    {
                        _etypeRepository.Delete(new DeleteEntity() { Typeid = typeid });
                    }
                    catch (Exception ex)
                    {
                        // Failures are collected instead of thrown; each entry pairs the row's
                        // fullname with the exception message, and an empty list means every
                        // delete succeeded.
                        HashObject hh = new HashObject();
                        hh.Add("fullname", dto.GetValue("fullname", ""));
                        hh.Add("error", ex.Message);
                        errorL.Add(hh);
                    }
                }
            }
            return errorL;
        }

        public int Delete(List<DeleteEntity> entites)
        {
            using (IDbContext dbContext = this.IDbContext = this.DbContextFacotry.Create())
            {
                // Counts entities whose delete threw while the batch allowed skipping them.
                int noDeletedCount = 0;
                this._etypeRepository = new EtypeRepository(this.IDbContext);
                foreach (var entity in entites)
                {
                    try
                    {
                        _etypeRepository.Delete(entity);
                    }
                    catch (Exception ex)
                    {
                        //如果是删除子节点 物理删除
                        if (!entites.FirstOrDefault().IsDeleteson)
                        {
                            // IsDeleteson is read from the first entry, not the current one, so it
                            // governs the whole batch; when it is false, the first failure ends
                            // the loop and earlier deletes stay, as no transaction is open.
                            throw ex;
                        }
                        else
                        {
                            // Example: three entities with IsDeleteson true on the first, and the
                            // second delete throws; the loop goes on and the method returns 1.
                            noDeletedCount++;
                        }
                    }
                }
                return noDeletedCount;
            }
        }

        public int StopOrStop(List<StartOrStopEntity> entites)
        {
            using (IDbContext dbContext = this.IDbContext = this.DbContextFacotry.Create())
            {
                // Never incremented, so the method returns 0 once every StopOrStart call finishes;
                // an exception from the repository leaves the loop and propagates.
                int noDeletedCount = 0;
                this._etypeRepository = new EtypeRepository(this.IDbContext);
                foreach (var entity in entites)
                {
                    _etypeRepository.StopOrStart(entity);
                }
                return noDeletedCount;
            }
        }

        public CustomValueEntity GetCustomValueDto(int id)
        {
            using (IDbContext dbContext = this.IDbContext = this.DbContextFacotry.Create())
            {
                this._etypeRepository = new EtypeRepository(this.IDbContext);
                // Reads the custom fields for this id from Bas_EType_UserDefine, keyed on the eid
                // column.
                return _etypeRepository.GetCustomValueDto(new CustomInputEntity()
                {
                    Id = id,
                    Primarykey = "eid",
                    Table = "Bas_EType_UserDefine"
                });
            }
        }
        /// <summary>
        /// 获取一个类型下需要启用或停用的信息
        /// </summary>
        /// <param name="IsStart">是否启用：0-->停用、1-->启用</param>
        public DataTable GetStopOrStartBaseIds(string TypeId, int IsStart)
        {
            using (IDbContext dbContext = this.IDbContext = this.DbContextFacotry.Create())
            {
                this._etypeRepository = new EtypeRepository(this.IDbContext);
                // A fixed table name tells the repository which base table to look in for the
                // type's IDs.
                string table = "Bas_Employee";
                return _etypeRepository.GetStopOrStartBaseIds(TypeId, IsStart, table);
            }
        }
    }
}
