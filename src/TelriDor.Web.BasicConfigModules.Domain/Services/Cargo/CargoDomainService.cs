/*
 * Runs cargo-type maintenance against the database through stored procedures and a cargo
 * repository. Each public method creates its own context from the factory, stores it in the
 * IDbContext property and disposes it before returning. SaveCargo, Start, Stop and Delete each
 * work inside one transaction: they commit on success, and on any exception they roll back and
 * rethrow the message as a BasicException. The two bulk-delete methods use no transaction. They
 * pass each item to the repository separately, so one failure does not stop the rest.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Cargo;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Cargo;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using DbType = System.Data.DbType;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.Cargo
{
    /// <summary>
    /// Registered as transient, so the container builds a new instance for each resolution. The
    /// IDbContext and _CargoRepository fields are overwritten by every call.
    /// </summary>
    public class CargoDomainService : ICargoDomainService, ITransientDependency
    {
        public ILogger Logger { get; set; } = IocInstance.Log;

        protected IDbContextFactory DbContextFacotry { get; }

        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// Assigned only inside DeleteAll and DeleteAllCargo, bound to that call's context.
        /// </summary>
        private ICargoRepository _CargoRepository;
        public CargoDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        public int SaveCargo(Model.Cargo.CargoTypeEntity entity)
        {
            // The context is created per call and disposed by the using block, so the property is
            // not usable after the method returns.
            IDbContext = DbContextFacotry.Create();
            using (IDbContext)
            {
                IDbContext.BeginTransaction();
                try
                {
                    //保存数据
                    var parameters = new SqlDbParameters();
                    parameters.Add("@CargoID", entity.Id);
                    parameters.Add("@UserCode", entity.UserCode);
                    parameters.Add("@FullName", entity.FullName);
                    parameters.Add("@Kid", entity.Kid);
                    // A null Comment or PathNo is sent as an empty string rather than as a
                    // database null; the other fields are passed as they are.
                    parameters.Add("@Comment", entity.Comment==null? string.Empty :entity.Comment);
                    parameters.Add("@PathNo", entity.PathNo == null ? string.Empty : entity.PathNo);
                    parameters.Add("@IsDefault", entity.IsDefault);
                    parameters.Add("@PyCode", entity.PyCode);
                    parameters.Add("@ImportType", entity.ImportType);
                    // Output parameter: the procedure returns the saved row's id here. Its initial
                    // 0 is only a placeholder.
                    parameters.Add("@ID", 0, DbType.Int32,ParameterDirection.Output);
                    IDbContext.Execute("Gp_CargoTypeEdit",
                    parameters, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    
                    
                    // The output value can be read only after Execute has run. It is written back
                    // onto the entity, so the caller's object carries the id as well as the return
                    // value.
                    entity.Id= parameters.Get<int>("@ID");
                    IDbContext.Commit();
                    return entity.Id;
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    // Only the message text goes into the new BasicException; the original
                    // exception type is not carried along.
                    throw new BasicException(ex.Message);
                }
            }
        }

        public int Start(int id)
        {
            IDbContext = DbContextFacotry.Create();
            using (IDbContext)
            {
                IDbContext.BeginTransaction();
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@Type", 3);
                    parameters.Add("@CargoId", id);
                    var result=IDbContext.Execute("Web_CargoIsStopOrStartOrDelete",
                    parameters, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    IDbContext.Commit();
                    return result ;
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    throw new BasicException(ex.Message);
                }
            }
        }
 
        public int Stop(int id)
        {
            IDbContext = DbContextFacotry.Create();
            using (IDbContext)
            {
                IDbContext.BeginTransaction();
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@Type", 2);
                    parameters.Add("@CargoId", id);
                    var result=IDbContext.Execute("Web_CargoIsStopOrStartOrDelete",
                    parameters, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    IDbContext.Commit();
                    return result ;
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    throw new BasicException(ex.Message);
                }
            }
        }
 
        public int Delete(int id)
        {
            IDbContext = DbContextFacotry.Create();
            using (IDbContext)
            {
                IDbContext.BeginTransaction();
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@Type", 1);
                    parameters.Add("@CargoId", id);
                    var result=IDbContext.Execute("Web_CargoIsStopOrStartOrDelete",
                    parameters, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    IDbContext.Commit();
                    return result ;
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    throw new BasicException(ex.Message);
                }
            }
        }

        /// <summary>
        /// Deletes each entity on its own, with no shared transaction, so earlier deletions stay in
        /// place when a later one fails. The return value counts failures, not successes: three
        /// items with one failing return 1, and an empty list returns 0.
        /// </summary>
        public int DeleteAll(List<DeleteEntity> entites)
        {
            IDbContext = DbContextFacotry.Create();
            using (IDbContext)
            {
                int resultnum = 0;
                _CargoRepository = new CargoRepository(IDbContext);
                foreach (var item in entites)
                {
                    try
                    {
                        _CargoRepository.Delete(item);
                    }
                    catch (Exception ex)
                    {
                        // The exception is swallowed, and only the count records that this item
                        // failed.
                        resultnum++;
                        continue;
                    }

                }

                return resultnum;
            }
        }

        /// <summary>
        /// Like DeleteAll, but it reads its rows from loosely typed hash objects and reports each
        /// failure by name rather than by count.
        /// </summary>
        public List<HashObject> DeleteAllCargo(HashObjectList data)
        {
            List<HashObject> list = new List<HashObject>();
            IDbContext = DbContextFacotry.Create();
            using (IDbContext)
            {
                _CargoRepository = new CargoRepository(IDbContext);
                foreach (var item in data)
                {
                    // A missing "typeid" becomes an empty string and a missing "cargoid" becomes
                    // 0, and the entity is still passed to the repository.
                    Model.Common.DeleteEntity entity = new Model.Common.DeleteEntity {
                        Typeid = item.GetValue<string>("typeid", ""),
                        ID = item.GetValue<int>("cargoid", 0)};
                        
                    try
                    {
                        _CargoRepository.Delete(entity);
                    }
                    catch (Exception ex)
                    {
                        // Each failure adds one entry holding the exception message and the row's
                        // "fullname". An empty result therefore means every delete went through.
                        HashObject hashObject = new HashObject();
                        hashObject.Add("error", ex.Message);
                        hashObject.Add("fullname", item.GetValue<string>("fullname", ""));
                        list.Add(hashObject);
                        continue;
                    }

                }

                return list;
            }
        }
    }
}
