/*
 * Maintains area records through AreaRepository. Each method creates a context, stores it in
 * IDbContext, and builds a new repository bound to that context. AddArea and UpdateArea save the
 * record and its custom field values in one transaction. UpdateArea also queues the B-type records
 * linked to the area for a cache refresh. The delete and start/stop methods start no transaction,
 * so each item's change stands on its own.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Area;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Area;
using TelriDor.Web.Config.BaseInfoCache.Btype;
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.Area
{
    /// <summary>
    /// 地区档案领域服务
    /// </summary>
    public class AreaDomainService : IAreaDomainService, ITransientDependency
    {

        /// <summary>
        /// Replaced at the start of every method, so it is always bound to the context of the
        /// latest call.
        /// </summary>
        private IAreaRepository _AreaRepository;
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
        public AreaDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        #region 新增
        /// <summary>
        /// 保存地区档案信息
        /// </summary>
        public int AddArea(TB_Bas_AreaType_Entity entity)
        {
            using (var dbContext = IDbContext = this.DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {

                    // Insert must run first, because it returns the new id that InsertCustomValue
                    // uses to link the custom values.
                    this._AreaRepository = new AreaRepository(IDbContext);
                    entity.Id = this._AreaRepository.Insert(entity);
                    this._AreaRepository.InsertCustomValue(entity.CustomData, entity.Id);
                    IDbContext.Commit();
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    // Rethrown as a plain Exception with only the message.
                    throw new Exception(ex.Message);
                }
            }
            // Returns the id that Insert assigned inside the transaction.
            return entity.Id;
        }
        #endregion


        #region 修改
        /// <summary>
        /// 修改地区档案信息
        /// </summary>
        public int UpdateArea(TB_Bas_AreaType_Entity entity)
        {
            using (var dbContext = IDbContext = this.DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {

                    this._AreaRepository = new AreaRepository(IDbContext);
                    this._AreaRepository.Update(entity);
                    this._AreaRepository.UpdateCustomValue(entity.CustomData, entity.Id);

                    // Every bid in Bas_BType_Assist with this area's ARID is queued in
                    // BaseInfoCacheTemp with BaseType 2. This happens in the same transaction as
                    // the area update.
                    var Param = new SqlDbParameters();
                    Param.Add("@arid", entity.ARID);
                    string strSql = @"insert into BaseInfoCacheTemp(BaseType,ID)
                            select 2, bid from Bas_BType_Assist where ARID = @arid";
                    dbContext.Execute(strSql, param: Param, transaction: this.IDbContext.Transaction);

                    IDbContext.Commit();
                    // Runs after Commit, so the partial B-type cache refresh sees the committed
                    // queue rows.
                    BtypeBaseInfoSetting.RefreshPartCacheBaseInfoWrap();
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    throw new Exception(ex.Message);
                }
            }
            return entity.Id;
        }
        #endregion

        #region 删除
        /// <summary>
        /// 删除所有
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public List<HashObject> DeleteAll(HashObjectList list)
        {
            List<HashObject> errors = new List<HashObject>();

            using (var dbContext = IDbContext = this.DbContextFacotry.Create())
            {
                // One repository handles all items. A failed delete is recorded by fullname and
                // message, and the loop continues.
                this._AreaRepository = new AreaRepository(IDbContext);
                foreach (var item in list)
                {
                    // A missing "typeid" key gives an empty Typeid.
                    var modelation = new DeleteEntity() { Typeid = item.GetValue<string>("typeid", "") };
                    try
                    {
                        this._AreaRepository.Delete(modelation);
                    }
                    catch (Exception ex)
                    {
                        HashObject error = new HashObject();
                        error.Add("error", ex.Message);
                        error.Add("fullname", item.GetValue<string>("fullname", ""));
                        errors.Add(error);
                    }
                }
            }

            return errors;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="entites"></param>
        /// <returns></returns>
        public int Delete(List<DeleteEntity> entites)
        {
            // Error handling depends only on the first entity's IsDeleteson flag. When the flag is
            // false, the first failure is rethrown, and deletes already done remain. When it is
            // true, failures are counted and returned. For example, with three items where the
            // second fails and the flag is true, the method returns 1.
            using (var dbContext = IDbContext = this.DbContextFacotry.Create())
            {
                int errorCount = 0;
                this._AreaRepository = new AreaRepository(IDbContext);
                foreach (var item in entites)
                {
                    try
                    {
                        this._AreaRepository.Delete(item);
                    }
                    catch (Exception ex)
                    {
                        var firstModel = entites.FirstOrDefault();
                        if (!firstModel.IsDeleteson)
                        {
                            throw ex;
                        }
                        errorCount++;
                    }
                }
                return errorCount;
            }
        }
        #endregion
        /// <summary>
        /// 启用或停用
        /// </summary>
        /// <param name="entites"></param>
        /// <returns></returns>
        public int StopOrStop(List<StartOrStopEntity> entites)
        {
            // Each StopOrStart call runs on its own, with no transaction. An exception stops the
            // loop but keeps earlier changes. errorCount is never incremented, so a normal return
            // is 0.
            using (var dbContext = IDbContext = this.DbContextFacotry.Create())
            {
                int errorCount = 0;
                this._AreaRepository = new AreaRepository(IDbContext);
                foreach (var item in entites)
                {
                    this._AreaRepository.StopOrStart(item);
                }
                return errorCount;
            }
        }
        /// <summary>
        /// 查询自定义值
        /// </summary>
        public CustomValueEntity GetCustomValueDto(int id)
        {
            using (var dbContext = IDbContext = this.DbContextFacotry.Create())
            {
                this._AreaRepository = new AreaRepository(IDbContext);
                // The custom values are read from Bas_ARType_UserDefine, keyed by ARID. The result
                // is returned before the context is disposed.
                return this._AreaRepository.GetCustomValueDto(new CustomInputEntity() { Id = id, Primarykey = "ARID", Table = "Bas_ARType_UserDefine" });
            }
        }
    }
}
