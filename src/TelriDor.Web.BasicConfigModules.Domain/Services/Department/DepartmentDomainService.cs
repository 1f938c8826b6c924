/*
 * Manages department records through a repository that is rebuilt over a new context from the
 * factory on every call. Add and update open a transaction around the main row and its custom
 * values, roll back on any failure and rethrow only the message. The bulk delete, delete and
 * stop/start calls open no transaction here, so each repository call stands on its own. Each call
 * also overwrites the shared context property and repository field, which afterwards keep pointing
 * at that call's context once the using block has disposed it.
 */
using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Department;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Department;
using TelriDor.Web.Config.BaseInfoCache.Btype;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.Department
{
    /// <summary>
    /// 部门档案领域服务
    /// </summary>
    public class DepartmentDomainService : IDepartmentDomainService, ITransientDependency
    {
        /// <summary>
        /// 获取或设置日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Set once by the constructor; every public method asks it for a new context.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Holds the context of the latest call and is the same object as the local in each using
        /// block, so it is disposed when that block ends.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// Mirrors the employee service, but adds no images and refreshes no cache on update.
        /// </summary>
        private IDepartmentRepository _DepartmentRepository;
        /// <summary>
        /// Only the factory is kept here; the repository is created later inside each method from
        /// that method's context.
        /// </summary>
        public DepartmentDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        public int AddDepartment(TB_Bas_Department_Entity entity)
        {
            // The chained assignment makes the local and the property one object, so the
            // transaction begun on the property belongs to the context the using block disposes.
            using (IDbContext dbContext = this.IDbContext = this.DbContextFacotry.Create())
            {
                // The transaction is begun before the repository is built and used, so both writes
                // below run after it is open.
                this.IDbContext.BeginTransaction();
                try
                {
                    this._DepartmentRepository = new DepartmentRepository(this.IDbContext);

                    // The generated id is written back onto the entity before the custom values
                    // are stored against it.
                    entity.Id = _DepartmentRepository.Insert(entity);

                    _DepartmentRepository.InsertCustomValue(entity.CustomData, entity.Id);

                    this.IDbContext.Commit();
                }
                catch (Exception ex)
                {
                    this.IDbContext.Rollback();
                    // Only the message survives, so callers lose the original exception type and
                    // stack trace.
                    throw new Exception(ex.Message);
                }
            }
            // Read after the using block ends, so this is the id that Insert wrote onto the
            // entity.
            return entity.Id;
        }

        public List<HashObject> DeleteAll(HashObjectList list)
        {
            // Empty on return when every row was deleted, and also when the input list is empty.
            var errorL = new List<HashObject>();

            using (IDbContext dbContext = this.IDbContext = this.DbContextFacotry.Create())
            {
                this._DepartmentRepository = new DepartmentRepository(this.IDbContext);
                // Each delete runs without a transaction; failures are gathered as fullname and
                // error pairs, and the remaining rows are still processed.
                foreach (IHashObject dto in list)
                {
                    // A row with no typeid is still passed to Delete, with an empty string as its
                    // id.
                    var typeid = dto.GetValue<string>("typeid", "");
                    try
                    {
                        _DepartmentRepository.Delete(new DeleteEntity() { Typeid = typeid });
                    }
                    catch (Exception ex)
                    {
                        HashObject hh = new HashObject();
                        // A row with no fullname is reported with an empty string, so callers can
                        // still match the error only by position.
                        hh.Add("fullname", dto.GetValue("fullname", ""));
                        hh.Add("error", ex.Message);
                        errorL.Add(hh);
                    }
                }
            }
            return errorL;
        }

        public int UpdateDepartment(TB_Bas_Department_Entity entity)
        {
            using (IDbContext dbContext = this.IDbContext = this.DbContextFacotry.Create())
            {
                this.IDbContext.BeginTransaction();
                try
                {
                    this._DepartmentRepository = new DepartmentRepository(this.IDbContext);
                    _DepartmentRepository.Update(entity);
                    _DepartmentRepository.UpdateCustomValue(entity.CustomData, entity.Id);
                    // Unlike the employee update, this commit queues no BType cache rows and
                    // triggers no refresh.
                    this.IDbContext.Commit();
                }
                catch (Exception ex)
                {
                    this.IDbContext.Rollback();
                    throw new Exception(ex.Message);
                }
            }
            return entity.Id;
        }

        public int Delete(List<DeleteEntity> entites)
        {
            using (IDbContext dbContext = this.IDbContext = this.DbContextFacotry.Create())
            {
                // Counts failed deletes, and is used only when the first entity's IsDeleteson flag
                // is set.
                int noDeletedCount = 0;
                this._DepartmentRepository = new DepartmentRepository(this.IDbContext);
                foreach (var entity in entites)
                {
                    try
                    {
                        _DepartmentRepository.Delete(entity);
                    }
                    catch (Exception ex)
                    {
                        //如果是删除子节点 物理删除
                        if (!entites.FirstOrDefault().IsDeleteson)
                        {
                            // Stops at the first failure, and deletes that already succeeded are
                            // kept since no transaction was opened.
                            throw ex;
                        }
                        else
                        {
                            // Example: three entities whose first has IsDeleteson true, and the
                            // second delete throws; the loop carries on and the method returns 1.
                            noDeletedCount++;
                        }
                    }
                }
                // With an empty list FirstOrDefault is never reached, because it runs only inside
                // the catch, so the result is 0.
                return noDeletedCount;
            }
        }

        public int StopOrStop(List<StartOrStopEntity> entites)
        {
            using (IDbContext dbContext = this.IDbContext = this.DbContextFacotry.Create())
            {
                // This counter is never changed, so the method always returns 0.
                int noDeletedCount = 0;
                this._DepartmentRepository = new DepartmentRepository(this.IDbContext);
                foreach (var entity in entites)
                {
                    // Entities are applied in list order; with no transaction opened here, an
                    // exception leaves earlier entities changed and ends the loop.
                    _DepartmentRepository.StopOrStart(entity);
                }
                return noDeletedCount;
            }
        }

        public CustomValueEntity GetCustomValueDto(int id)
        {
            using (IDbContext dbContext = this.IDbContext = this.DbContextFacotry.Create())
            {
                // The result is returned from inside the using block, before the context is
                // disposed.
                this._DepartmentRepository = new DepartmentRepository(this.IDbContext);
                // Department custom fields are keyed by did in Bas_DType_UserDefine.
                return _DepartmentRepository.GetCustomValueDto(new CustomInputEntity()
                {
                    Id = id,
                    Primarykey = "did",
                    Table = "Bas_DType_UserDefine"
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
                this._DepartmentRepository = new DepartmentRepository(this.IDbContext);
                // The table name is passed in so the repository can be shared across kinds of
                // records.
                string table = "Bas_Department";
                return _DepartmentRepository.GetStopOrStartBaseIds(TypeId, IsStart, table);
            }
        }
    }
}
