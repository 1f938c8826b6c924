/*
 * Handles brand records: adding and updating them with their images and custom field values,
 * switching them on or off, reading custom values, and deleting them singly or in bulk. Each
 * public method opens its own context, stores it in the IDbContext property and builds a new
 * PtypeBrandRepository on it. The repository field is therefore only valid inside the call that
 * created it. Only AddPtypeBrand and UpdatePtypeBrand wrap their work in a transaction; the
 * stop/start and delete methods apply each item separately, so items handled before a failure stay
 * applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;
using System.Transactions;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.PtypeBrand;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.PtypeBrand;
using TelriDor.Web.Config.BaseInfoCache.Ptype;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.PtypeBrand
{
    /// <summary>
    /// 品牌领域服务类
    /// </summary>
    public class PtypeBrandDomainService : IPtypeBrandDomainService, ITransientDependency
    {
        /// <summary>
        /// Recreated by each public method around that method's own context.
        /// </summary>
        private IPtypeBrandRepository _PtypeBrandRepository;
        public TelriDor.ILogger Logger { set; get; } = IocInstance.Log;
        protected IDbContextFactory DbContextFacotry { get; }
        protected IDbContext IDbContext { get; set; }
        public PtypeBrandDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }
        /// <summary>
        /// 添加品牌
        /// </summary>
        ///<param name="entity">保存品牌实体</param>
        ///<returns>添加成功的品牌id</returns>
        public int AddPtypeBrand(TB_Bas_Brand_Entity entity)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    _PtypeBrandRepository = new PtypeBrandRepository(IDbContext);
                    // Insert returns the new brand ID, which is stored on the entity before images
                    // and custom values are saved because both are keyed by it.
                    entity.Id = _PtypeBrandRepository.Insert(entity);
                    _PtypeBrandRepository.SaveImanges(entity);//插入用户图片
                    _PtypeBrandRepository.InsertCustomValue(entity.CustomData, entity.Id);
                    IDbContext.Commit();
                }
                catch (Exception exception)
                {
                    // Rolls back the insert, images and custom values together; the rethrown
                    // exception is a new Exception carrying only the original message.
                    IDbContext.Rollback();
                    throw new Exception(exception.Message);
                }
            }
            return entity.Id;
        }
        /// <summary>
        /// 修改品牌
        /// </summary>
        ///<param name="entity">保存品牌实体</param>
        ///<returns>修改成功的id</returns>
        public int UpdatePtypeBrand(TB_Bas_Brand_Entity entity)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    _PtypeBrandRepository = new PtypeBrandRepository(IDbContext);
                    _PtypeBrandRepository.Update(entity);
                    _PtypeBrandRepository.UpdateCustomValue(entity.CustomData, entity.Id);

                    // 用于刷新部分缓存信息使用
                    SqlDbParameters dbParameters = new SqlDbParameters();
                    dbParameters.Add("@brandid", entity.BrandID);
                    // Inside the update transaction, queues one BaseInfoCacheTemp row with
                    // BaseType 1 for each product whose BrandID matches. The partial product cache
                    // refresh is called only when at least one row was inserted, and that call
                    // happens before Commit.
                    if (IDbContext.Execute(@"insert into BaseInfoCacheTemp(BaseType,ID)
                        select 1,pid from Bas_PType where BrandID= @brandid", dbParameters, IDbContext.Transaction) > 0)
                    {
                        PtypeBaseInfoSetting.RefreshPartCacheBaseInfoWrap();
                    }

                    IDbContext.Commit();
                }
                catch (Exception exception)
                {
                    // Undoes the update, the custom values and the queued cache rows; as in
                    // AddPtypeBrand, only the message survives in the rethrown exception.
                    IDbContext.Rollback();
                    throw new Exception(exception.Message);
                }
            }
            return entity.Id;
        }
        /// <summary>
        /// 启用或者停用
        /// </summary>
        ///<param name="entites">启用或者停用的实体集合</param>
        ///<returns></returns>
        public int StopOrStop(List<StartOrStopEntity> entites)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                int count = 0;
                _PtypeBrandRepository = new PtypeBrandRepository(IDbContext);
                // Each entry is applied on its own with no transaction, so a failure partway
                // leaves the earlier entries changed.
                foreach (var item in entites)
                {
                    _PtypeBrandRepository.StopOrStart(item);
                }
                return count;
            }
        }
        /// <summary>
        /// 获取用户自定义数据
        /// </summary>
        /// <param name="id">品牌ID</param>
        /// <returns></returns>
        public CustomValueEntity GetCustomValueDto(int id)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                _PtypeBrandRepository = new PtypeBrandRepository(IDbContext);
                // Brand custom values live in Bas_Brand_UserDefine keyed by brandid; the
                // repository is given the table and key names here.
                var customdata = _PtypeBrandRepository.GetCustomValueDto(new CustomInputEntity
                { Id = id, Primarykey = "brandid", Table = "Bas_Brand_UserDefine" });
                return customdata;
            }
        }
        /// <summary>
        /// 删除品牌
        /// </summary>
        ///<param name="entites">删除的实体集合</param>
        ///<returns></returns>
        public int Delete(List<DeleteEntity> entites)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                int count = 0;
                _PtypeBrandRepository = new PtypeBrandRepository(IDbContext);
                // Deletions run one by one without a transaction, and the catch decides whether a
                // failure stops the loop.
                foreach (var item in entites)//根据id删除品牌
                {
                    try
                    {
                        _PtypeBrandRepository.Delete(item);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(TelriDor.LogLevel.Error, ex.Message, ex);

                        // The IsDeleteson flag of the first entry in the list, not of the failing
                        // one, decides the outcome: false rethrows and ends the loop, true skips
                        // the item and counts it. The list cannot be empty here because an item is
                        // being processed.
                        if (!entites.FirstOrDefault().IsDeleteson)
                        {
                            throw;
                        }

                        count++;
                    }
                }
                // The result is the number of failed and skipped deletions; for example, 3 entries
                // with one failure and IsDeleteson true return 1, and an empty list returns 0.
                return count;
            }
        }
        /// <summary>
        /// 批量删除品牌
        /// </summary>
        ///<param name="data">删除的hash集合</param>
        ///<returns></returns>
        public List<HashObject> DeleteAll(HashObjectList data)
        {
            List<HashObject> list = new List<HashObject>();
            using (IDbContext = DbContextFacotry.Create())
            {
                _PtypeBrandRepository = new PtypeBrandRepository(IDbContext);

                foreach (var item in data)
                {
                    try
                    {
                        // Each row supplies its key under typeid, defaulting to an empty string if
                        // missing; IsDeleteson is always true here.
                        DeleteEntity entity = new DeleteEntity()
                        {
                            Typeid = item.GetValue<string>("typeid", ""),
                            IsDeleteson = true,
                        };
                        _PtypeBrandRepository.Delete(entity);
                    }
                    catch (Exception ex)
                    {
                        // A failed row is reported by its fullname and the exception message
                        // instead of stopping the batch, so the returned list is empty when every
                        // deletion succeeds.
                        HashObject hash = new HashObject();
                        hash["fullname"] = item.GetValue<string>("fullname", "");
                        hash["error"] = ex.Message;
                        list.Add(hash);
                    }

                }
                return list;
            }
        }
    }
}
