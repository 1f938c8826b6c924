/*
 * Writes account item records through stored procedures. Each method creates its own context from
 * the factory and stores it in the IDbContext property, and transaction calls go through that
 * property. SaveAcItems and StopOrStopOrDelete do all their work in one transaction and roll back
 * on any error. DeleteAll does not start a transaction; it works item by item and returns the
 * failures instead of throwing. Gp_UpdateAcItems serves both deletion and start/stop, and only the
 * @Type value differs between them.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ac_Items;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.Config;
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;
using DbType = System.Data.DbType;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.Ac_Items
{
    /// <summary>
    /// 往来户设置领域服务
    /// </summary>
    public class Ac_ItemsDomainService : IAc_ItemsDomainService, ITransientDependency
    {
        /// <summary>
        /// 上下文
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        ///  IDbContext
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// Logger
        /// </summary>
        public ILogger Logger { get; set; } = FrameWorks.IocInstance.Log;
        /// <summary>
        /// 构造
        /// </summary>
        public Ac_ItemsDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 新增或修改往来户
        /// </summary>
        public int SaveAcItems(SaveAcItemsEntity entity)
        {
            // The local variable and the IDbContext property point to the same context. The
            // property still refers to it after the using block disposes it.
            using (var dbContext = IDbContext = this.DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    //要调用的存储过程
                    const string procName = "Gp_AddOrEditAcItems";
                    var parames = new SqlDbParameters();
                    parames.Add("@AId", entity.AId);
                    parames.Add("@ParId", entity.Parid);
                    parames.Add("@UserCode", entity.UserCode);
                    parames.Add("@FullName", entity.FullName);
                    parames.Add("@Comment", entity.Comment);
                    parames.Add("@BankType", entity.BankType);
                    parames.Add("@CreateBank", entity.CreateBank);
                    parames.Add("@TypeName", entity.TypeName);
                    parames.Add("@OperatorID", entity.OperatorId);
                    parames.Add("@Type", entity.Type);
                    // @ID is an output parameter; the procedure's value is read back only after
                    // Execute has run.
                    parames.Add("@ID", 0, direction: ParameterDirection.Output, dbType: DbType.Int32);
                    parames.Add("@PyCode", entity.PyCode);
                    parames.Add("@Name", entity.Name);
                    parames.Add("@objectid", entity.ObjectId);
                    parames.Add("@FeeRate", entity.FeeRate);
                    // The branch id comes from the current user's settings, not from the entity.
                    parames.Add("@sid", UserInfoSetting.SID);
                    dbContext.Execute(procName, param: parames, commandType: CommandType.StoredProcedure, transaction: this.IDbContext.Transaction);
                    // The procedure's @ID value overwrites entity.AId, and the method returns that
                    // id.
                    entity.AId = parames.Get<int>("@ID");
                    IDbContext.Commit();
                    return entity.AId;
                }
                catch (Exception ex)
                {
                    // The rollback must run before rethrowing. Callers get a BasicException that
                    // carries only the original message.
                    IDbContext.Rollback();
                    throw new BasicException(ex.Message);
                }
            }
        }

        #region 删除档案
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public List<HashObject> DeleteAll(HashObjectList list)
        {

            List<HashObject> errors = new List<HashObject>();
            // No transaction is started. A failed item does not undo the ones already processed,
            // and the loop goes on to the next item.
            using (var dbContext = IDbContext = this.DbContextFacotry.Create())
            {
                foreach (var item in list)
                {

                    // A missing "typeid" key is passed to the procedure as "".
                    var typeid = item.GetValue<string>("typeid", "");
                    try
                    {
                        var param = new SqlDbParameters();
                        param.Add("@Typeid", typeid);
                        param.Add("@OperatorID", SessionManager.EID);
                        // This path always sends the constant 3. StopOrStopOrDelete sends
                        // item.IsStart through the same parameter.
                        param.Add("@Type", 3);
                        dbContext.Execute("Gp_UpdateAcItems", param: param, transaction: this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);


                    }
                    catch (Exception ex)
                    {
                        // Each failure is recorded by the item's fullname and the exception
                        // message. An empty returned list means every item succeeded.
                        HashObject error = new HashObject();
                        error.Add("fullname", item.GetValue<string>("fullname", ""));
                        error.Add("error", ex.Message);
                        errors.Add(error);
                    }
                }
            }
            ;
            return errors;
        }
        #endregion 

        #region 停用
        /// <summary>
        /// 启用或停用
        /// </summary>
        /// <param name="entites"></param>
        /// <returns></returns>
        public int StopOrStopOrDelete(List<StartOrStopEntity> entites)
        {
            using (var dbContext = IDbContext = this.DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {

                    // All items share one transaction. If any one fails, the catch rolls back all
                    // of them.
                    foreach (var item in entites)
                    {
                        var param = new SqlDbParameters();
                        param.Add("@Typeid", item.Typeid);
                        param.Add("@OperatorID", SessionManager.EID);
                        param.Add("@Type", item.IsStart);
                        dbContext.Execute("Gp_UpdateAcItems", param: param, transaction: this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    }
                    IDbContext.Commit();
                    // Success always returns 0; failures surface only as exceptions.
                    return 0;
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    throw new BasicException(ex.Message);
                }
            }
        }
        #endregion 

    }
}
