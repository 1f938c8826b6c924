/*
 * Runs quality-check item operations through QcItemRepository, opening a fresh context from the
 * factory for each call. Every method stores that context in the IDbContext property and builds a
 * new repository on it, so both members hold only the latest call's objects, and the context is
 * disposed when the using block ends. AddQcItem and UpdateQcItem run their repository steps in one
 * transaction and commit only after every step succeeds; on failure they roll back and throw a
 * plain Exception carrying only the original message. The delete methods begin no transaction and
 * handle failures item by item, turning them into error entries, a failure count or, for a
 * non-cascading Delete, a rethrow.
 */
using TelriDor.DbConnection;
using JalviTec.ORM;
using Galbenia.Dependency;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.QcItem;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.BasicConfigModules.Domain.Model.QcItem;
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.QcItem
{
    public class QcItemDomainService :  IQcItemDomainService, ITransientDependency
    {

        private IQcItemRepository _QcItemRepository;

        protected IDbContextFactory DbContextFacotry { get; }
        protected IDbContext IDbContext { get; set; }

        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;


        public QcItemDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        
        }


        public int AddQcItem(TB_Bas_QcItem_Entity entity)
        {

            using (IDbContext = this.DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                
                   
                    _QcItemRepository = new QcItemRepository(IDbContext);
                    // Insert must run first, because its returned id is written to entity.Id and
                    // then used by InsertCustomValue and SaveFiles to link custom values and files
                    // to the new row.
                    entity.Id = _QcItemRepository.Insert(entity);

                    //执行自建参数添加
                    _QcItemRepository.InsertCustomValue(entity.CustomData, entity.Id);

                    //保存图片
                    _QcItemRepository.SaveImanges(entity);

                    //保存文件
                    //baseGuid应该在前台生产，    
                    _QcItemRepository.SaveFiles(entity.BaseGuid, entity.Id);//保存文件


                    // Commit happens only after the insert, custom values, images and files all
                    // succeed; a failure in any of them rolls all of them back.
                    IDbContext.Commit();
                    return entity.Id;
                }
                catch (Exception ex)
                {
                   IDbContext.Rollback();

                    // Callers get a plain Exception with only the message text; the original
                    // exception type is not kept.
                    throw new Exception(ex.Message);
                }
            }
        }



        /// <summary>
        /// Returns the incoming entity.Id unchanged; Update and UpdateCustomValue commit or roll
        /// back together.
        /// </summary>
        public int UpdateQcItem(TB_Bas_QcItem_Entity entity)
        {
            using (IDbContext = this.DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    _QcItemRepository = new QcItemRepository(IDbContext);
                    _QcItemRepository.Update(entity);

                    //执行自建参数添加
                    _QcItemRepository.UpdateCustomValue(entity.CustomData, entity.Id);
                    
                

                    IDbContext.Commit();
                    return entity.Id;
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();

                    throw new  Exception(ex.Message);
                }
            }

        }

        public List<HashObject> DeleteAll(HashObjectList list)
        {

            List<HashObject> HashResult = new List<HashObject>();

            using (IDbContext = this.DbContextFacotry.Create())
            {
                _QcItemRepository = new QcItemRepository(IDbContext);

                // Each row is deleted on its own with no transaction begun here, so rows deleted
                // before a failure stay deleted and the loop goes on with the next row.
                foreach (IHashObject item in list)
                {
                    DeleteEntity entity = new DeleteEntity { Typeid = item.GetValue<string>("typeid") };

                    try
                    {
                        _QcItemRepository.Delete(entity);
                    }
                    catch (Exception ex)
                    {

                        // Failure entries have the keys "error" and "fullname"; for example, three
                        // rows where only the second fails return a list with one entry. An empty
                        // list means every delete succeeded.
                        HashObject errorInfo = new HashObject();

                       
                        errorInfo.Add("error", ex.Message);
                        errorInfo.Add("fullname", item.GetValue<string>("fullname"));

                        
                        HashResult.Add(errorInfo);

                       

                    }

                }

                return HashResult;
            }

        }


        public int Delete(List<DeleteEntity> entites)
        {
             int result = 0;

            using (IDbContext = this.DbContextFacotry.Create())
            {
                _QcItemRepository = new QcItemRepository(IDbContext);

                foreach (var item in entites)
                {
                    TelriDor.IEntity entity = item;
                    try
                    {
                         _QcItemRepository.Delete(entity);
                    }
                    catch (Exception ex)
                    {
                         // The cascade flag is read from the first entity and applies to the whole
                         // batch. Without it, the first failure is rethrown and later entities are
                         // not tried; with it, failures are counted, so four entities with one
                         // failure return 1. An empty list never reaches here and returns 0.
                         if (!entites.FirstOrDefault().IsDeleteson)//非级联删除 抛异常
                        {
                            throw ex;
                        }

                        result++;//失败数++

                    }

                }

                return result;
            }
    
        }


        public int StopOrStop(List<StartOrStopEntity> entites)
        {
            int result = 0;

            using (IDbContext = this.DbContextFacotry.Create())
            {
                _QcItemRepository = new QcItemRepository(IDbContext);
                // Each item goes to StopOrStart in order with no transaction begun here; an
                // exception ends the loop and propagates to the caller.
                foreach (var item in entites)
                {
                    _QcItemRepository.StopOrStart(item);
                }

                return result;
            }
        }


        public CustomValueEntity GetCustomValueDto(int id)
        {
            using (IDbContext = this.DbContextFacotry.Create())
            {
                _QcItemRepository = new QcItemRepository(IDbContext);

                // The custom-value lookup is given its table and key column by name: rows of
                // Bas_PQItems_UserDefine whose PQID matches id.
                return _QcItemRepository.GetCustomValueDto(new TelriDor.Web.BasicConfigModules.Domain.Model.Common.CustomInputEntity ()  { Id=id, Primarykey = "PQID", Table = "Bas_PQItems_UserDefine" });

               

            }
        }


        /// <summary>
        /// 获取自建字段数据
        /// </summary>
        /// <param name="field"> 自定义字段名称</param>
        /// <returns></returns>
        public string GetCustomValueData(string field)
        {
            using (IDbContext = this.DbContextFacotry.Create())
            {
                _QcItemRepository = new QcItemRepository(IDbContext);



                return "";

            }
        }
    
        /// <summary>
        /// 批量修改
        /// </summary>
        public void BatchModify(BatchModifyEntity id)
        {
            using (IDbContext = this.DbContextFacotry.Create())
            {
                _QcItemRepository = new QcItemRepository(IDbContext);

                // A single repository call on a fresh context; no transaction is begun here.
                _QcItemRepository.BatchModify(id);
            }
        }




        /// <summary>
        /// 单独删除
        /// </summary>
        public HashObject DeleteSingle(DeleteEntity item)
        {
            // Returns null on success and a HashObject with "fullname" and "error" on failure.
            // These are the same keys DeleteAll uses, though here the name comes from the
            // DeleteEntity rather than from an input hash.
            using (IDbContext = this.DbContextFacotry.Create())
            {
                _QcItemRepository = new QcItemRepository(IDbContext);

              
                try
                {
                    _QcItemRepository.Delete(item);
                    return null;
                }
                catch (Exception ex)
                {
                    //统计失败信息
                    HashObject errorInfo = new HashObject();
                    errorInfo.Add("fullname", item.FullName);
                    errorInfo.Add("error", ex.Message);

                    return errorInfo;
                }
                
            }
        }

    
    
    }
}
