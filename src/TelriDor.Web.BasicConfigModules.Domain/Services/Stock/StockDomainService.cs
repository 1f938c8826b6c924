/*
 * Handles persistence for stock (warehouse) records. Each public method creates a fresh database
 * context from the injected factory and builds a StockRepository on it. It then either wraps the
 * repository calls in one transaction or runs them item by item. The context and repository are
 * instance members that every call reassigns, so an instance holds state only for the call in
 * progress. Write failures in the transactional methods are rolled back and rethrown as a plain
 * Exception that carries only the original message. GetKtypeInfo works apart from this: it
 * resolves its own factory from the container and calls a stored procedure directly.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Stock;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.Stock;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.Stock
{
    /// <summary>
    /// 仓库服务接口
    /// </summary>
    public class StockDomainService : IStockDomainService, ITransientDependency
    {
        #region  参数定义
        //日志对象
        public ILogger Logger { get; set; } = IocInstance.Log;
        //仓库仓储
        private IStockRepository _StockRepository;

        /// <summary>
        /// Injected once through the constructor; every method calls Create on it to get a new
        /// context.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Overwritten by each method's using statement and disposed at the end of that method.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="dbContextFacotry"></param>
        public StockDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        #region 对象序列化到数据库

        /// <summary>
        /// 新增仓库
        /// </summary>
        /// <returns>新增记录的ID</returns>
        public int AddStock(TB_Bas_Stock_Entity entity)
        {
            // Insert must run before InsertCustomValue, because the custom-field rows are keyed by
            // the new Id that Insert returns and that is written back into entity.
            using (IDbContext = DbContextFacotry.Create())
            {
                //启用事务
                IDbContext.BeginTransaction();
                try
                {
                    //1--仓库
                    _StockRepository = new StockRepository(IDbContext);
                    //1--插入主体数据
                    entity.Id = _StockRepository.Insert(entity);
                    //2--模块化字段
                    _StockRepository.InsertCustomValue(entity.CustomData, entity.Id);
                    //提交事务
                    IDbContext.Commit();
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    // Only the message is passed on; the original exception type and inner
                    // exception are not.
                    throw new Exception(ex.Message);
                }
                // Reached only after Commit has succeeded, since the catch always throws.
                return entity.Id;
            }
        }

        /// <summary>
        /// 修改仓库
        /// </summary>
        /// <returns>记录ID</returns>
        public int UpdateStock(TB_Bas_Stock_Entity entity)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                //启用事务
                IDbContext.BeginTransaction();
                // Both updates use entity.Id as the caller supplied it, so it must identify an
                // existing record; the two updates commit or roll back together.
                try
                {
                    //1--仓库
                    _StockRepository = new StockRepository(IDbContext);
                    //2--更新主体数据
                    _StockRepository.Update(entity);
                    //3--模块化字段
                    _StockRepository.UpdateCustomValue(entity.CustomData, entity.Id);
                    //提交事务
                    IDbContext.Commit();
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    throw new Exception(ex.Message);
                }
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
                // Runs with no transaction: each item is deleted on its own, so earlier successful
                // deletions stay even when a later item throws.
                int reNum = 0;
                //1--仓库
                _StockRepository = new StockRepository(IDbContext);
                foreach (DeleteEntity item in entites)
                {
                    try
                    {
                        _StockRepository.Delete(item);
                    }
                    catch (Exception err)
                    {
                        // The IsDeleteson flag of the first list entry decides for every item:
                        // true counts the failure and moves on, false rethrows and stops. Example:
                        // with three items where the second fails, the method returns 1 if the
                        // first entry has IsDeleteson set; otherwise the second item's exception
                        // escapes and the first item stays deleted.
                        if (!entites.FirstOrDefault().IsDeleteson) {
                            throw err;
                        }else
                        {
                            reNum++;
                        }
                    }
                }
                return reNum;
            }
        }

        /// <summary>
        /// 负库存报告转换
        /// </summary>
        /// <param name="entity">负库存切换实体</param>
        /// <returns></returns>
        public bool DoNegativeStockChange(NegativeStockEntity entity)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                try
                {
                    //启用事务
                    IDbContext.BeginTransaction();
                    // The parameters are passed by name to the Web_UpdateNegativeStock stored
                    // procedure, inside the transaction started above.
                    SqlDbParameters paraters = new SqlDbParameters();
                    paraters.Add("@Index", entity.Index);
                    paraters.Add("@IsStart", entity.IsStart);
                    paraters.Add("@UserCode", entity.UserCode);
                    paraters.Add("@FullName", entity.FullName);
                    paraters.Add("@ParID", entity.ParID);
                    IDbContext.Execute("Web_UpdateNegativeStock", paraters, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    //提交事务
                    IDbContext.Commit();
                }
                catch (BasicException ex)
                {
                    // Only BasicException is handled here, by rolling back, logging and returning
                    // false; any other exception leaves the method uncaught.
                    IDbContext.Rollback();
                    Logger.Fatal("仓库负库存切换报错：" + ex.Message);
                    return false;
                }
                return true;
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
                // Results are ignored, so this method returns 0 whatever the list holds; each
                // item's StopOrStart runs separately, with no transaction.
                int reNum = 0;
                //1--仓库
                _StockRepository = new StockRepository(IDbContext);
                foreach (StartOrStopEntity item in entites)
                {
                    _StockRepository.StopOrStart(item);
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
                _StockRepository = new StockRepository(IDbContext);
                CustomInputEntity queryEntity = new CustomInputEntity();
                queryEntity.Id = id;
                // Points the shared custom-value query at the stock user-defined table, whose key
                // column is kid, and looks up the record with the given id.
                queryEntity.Primarykey = "kid";
                queryEntity.Table = "Bas_KType_UserDefine";
                return _StockRepository.GetCustomValueDto(queryEntity);
            }
        }

        /// <summary>
        /// 清空仓库资料
        /// </summary>
        public List<HashObject> DeleteAll(HashObjectList list)
        {
            // Collects one entry per failed row, holding its fullname and the error message; an
            // empty result means every row was deleted.
            List<HashObject> noDel = new List<HashObject>();
            using (IDbContext = DbContextFacotry.Create())
            {
                //1--仓库
                _StockRepository = new StockRepository(IDbContext);

                foreach (IHashObject item in list)
                {
                    var tid = item.GetValue("typeid", "");
                    // Failures are caught per row, so one record that cannot be deleted does not
                    // stop the rest; there is no transaction, so deletions that succeed remain.
                    try
                    {
                        _StockRepository.Delete(new DeleteEntity { Typeid = tid });
                    }
                    catch (Exception err)
                    {
                        var nitem = new HashObject();
                        nitem.Add("fullname", item.GetValue("fullname", ""));
                        nitem.Add("error", err.Message);
                        noDel.Add(nitem);
                    }
                }
            }
            return noDel;
        }
        #endregion

        #region 领域实体序列化到数据库

        /// <summary>
        /// 判断是否为批量启用或禁用
        /// </summary>
        /// <param name="TypeId"></param>
        /// <param name="IsStart"></param>
        /// <returns></returns>
        public DataTable GetStopOrStartBaseIds(string TypeId, int IsStart)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                _StockRepository = new StockRepository(IDbContext);
                // Bas_Stock is the table whose rows the repository checks for the given TypeId and
                // IsStart value.
                string table = "Bas_Stock";
                return _StockRepository.GetStopOrStartBaseIds(TypeId, IsStart, table);
            }
        }

        #endregion

        #region 框架能力

        /// <summary>
        /// 获取仓库信息
        /// </summary>
        /// <param name="KID"></param>
        /// <returns></returns>
        public IHashObject GetKtypeInfo(int KID)
        {
            IHashObject tmodel = null;
            // Uses a local context from a factory resolved from the container, so it neither
            // touches nor replaces the shared IDbContext property.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters paraters = new SqlDbParameters();
                paraters.Add("@KID", KID);
                // The current session's operator ID is sent to the procedure along with the stock
                // ID; the message thrown below says a missing row means the stock was deleted or
                // is outside the operator's scope.
                paraters.Add("@OperatorID", SessionManager.EID);
                tmodel = db.SelectFirstRow("Web_QueryKtypeInfo", paraters, null, null, CommandType.StoredProcedure);
            }
            if (tmodel == null)
            {
                throw new Exception("仓库已被删除或不在管辖范围内!");
            }
            return tmodel;
        }

        #endregion
    }
}
