/*
 * Application service for warehouse (stock) records. It checks input DTOs, maps them to entities
 * with the injected mapper, and hands the work to the stock domain service. Saving and
 * negative-stock changes write operation logs. When the all-channel setting is on, delete and
 * start/stop read the affected stock ids before the change and send 'whs' push messages only if
 * the domain call returns 0. Failures become either result objects with code -1 or new exceptions,
 * depending on the method. The listing and id lookups open their own database context per call and
 * query it directly.
 */
using TelriDor.PushMessageSDK;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stock;
using TelriDor.Web.BasicConfigModules.Domain.Model.Stock;
using TelriDor.Web.Config;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Logger.BasOperateLog;
using Galbenia.Web.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using Castle.Core;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.Repository.Entitys.Bas;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Services.Stock;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Stock
{
    //只允许参数验证
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class StockAppService : IStockAppService, ITransientDependency
    {
        /// <summary>
        /// Set once by the constructor; save, delete, start/stop, custom values, negative-stock and
        /// info lookups all go through it.
        /// </summary>
        public IStockDomainService StockDomainService { get; }
        /// <summary>
        /// Settable, so the value passed to the constructor can be replaced after construction.
        /// </summary>
        public ICreateMapper mapper { get; set; }
        /// <summary>
        /// Defaults to the shared container log, so logging works even if nothing assigns it.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        public StockAppService(IStockDomainService ptypeDomainService, ICreateMapper mapper)
        {
            this.StockDomainService = ptypeDomainService;
            this.mapper = mapper;
        }
        /// <summary>
        /// 添加/编辑仓库
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public SaveStockOutput SaveStock(SaveStockInput dto)
        {
            // 验证
            if (!dto.IsValid)
            {
                // Only the first validation error is reported; code -1 marks the failure instead
                // of throwing.
                return SaveStockOutput.Result(-1, dto.Errors.FirstOrDefault().ErrorMessage, "");
            }

            try
            {
                // Mapping happens once before branching, so update and add receive the same entity
                // built from the DTO.
                var entity = mapper.Map<TB_Bas_Stock_Entity>(dto);
                int E = 0;
                // Id > 0 edits an existing stock; 0 or a negative Id adds a new one.
                if (dto.Id > 0)
                {
                    E = StockDomainService.UpdateStock(entity);
                    BasOperationLogHandler.RecordStockLog(entity, operatetype: BasOperateLogType.Edit);
                }
                else
                {
                    E = StockDomainService.AddStock(entity);
                    // AddStock's return value is copied into KID before logging so the add log
                    // names the created stock, e.g. a returned 57 is logged as KID 57.
                    entity.KID = E;
                    BasOperationLogHandler.RecordStockLog(entity, operatetype: BasOperateLogType.Add);
                }
                // The message is picked from dto.Id, not from E, so the success text appears
                // whatever value the domain call returned.
                return SaveStockOutput.Result(E, dto.Id <= 0 ? "仓库新增成功！" : "仓库修改成功！", "");
            }
            catch (Exception ex)
            {
                // Any exception, including one from the log writer, is logged and returned as code
                // -1 with the raw message rather than thrown.
                this.Logger.Error("仓库新增或者修改异常：" + ex.Message);
                return SaveStockOutput.Result(-1, ex.Message, "");
            }
        }
        /// <summary>
        /// 删除仓库
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public DeleteStockOutput DeleteStock(DeleteStockInput dto)
        {
            // 验证
            if (!dto.IsValid)
            {
                // Same pattern as saving: code -1, the first error message and 0 as the third
                // argument.
                return DeleteStockOutput.Result(-1, dto.Errors.FirstOrDefault().ErrorMessage, 0, "");
            }
            var entites = new List<DeleteEntity>();
            try
            {
                // One DeleteEntity per requested type id, all sharing the same IsDeleteCategory
                // flag, e.g. ids [3, 8] give two entities with that flag.
                foreach (var typeid in dto.DeletedTypeIds)
                {
                    entites.Add(new DeleteEntity
                    {
                        Typeid = typeid,
                        IsDeleteson = dto.IsDeleteCategory
                    });
                }
                //新增推送API
                List<int> subids = new List<int>();
                List<int> subidsdel = new List<int>();
                // The ids must be read before deletion, because afterwards the rows these queries
                // select and join on may be gone; subids are the KIDs of the listed stocks,
                // subidsdel the KIDs of their parent stocks.
                if (UserConfigSetting.isallchannel)
                {
                    subids = GetStockIds(entites);
                    subidsdel = GetStockIds(entites, true);
                }
                // E == 0 is treated as success; any positive value counts as failure and is passed
                // back.
                var E = StockDomainService.Delete(entites);
                // Messages go out only when all-channel is on and the delete succeeded; a failed
                // delete pushes nothing.
                if (UserConfigSetting.isallchannel && E == 0)
                {
                    SendPostMessage sendPostMessage = new SendPostMessage();
                    foreach (var subid in subids)
                    {
                        // Non-positive ids are skipped; each remaining deleted stock gets a
                        // 'delete' message.
                        if (subid > 0)
                        {
                             sendPostMessage.QQDSendMessage(subid, "whs", "delete", 0, 0, 0);
                        }
                    }
                    //修改子仓库父id发生变化
                    foreach (var subidan in subidsdel)
                    {
                        // Parent stocks found by GetStockIds(..., true) get an 'update' message,
                        // again skipping ids of 0 or less.
                        if (subidan > 0)
                        {
                            sendPostMessage.QQDSendMessage(subidan, "whs", "update", 0, 0, 0);
                        }
                    }
                }


                // Example: E = 0 gives code 0 and the success text; E = 3 gives code -1, the
                // failure text and 3 as the third argument.
                return DeleteStockOutput.Result(E>0 ? -1 : 0, E > 0 ? "仓库删除失败！" : "仓库删除成功！", E, "");
            }
            catch (Exception ex)
            {
                // Unlike SaveStock, this path does not log the exception.
                return DeleteStockOutput.Result(-1, ex.Message, 0, "");
            }

        }

        /// <summary>
        /// 仓库停用或者启用
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public int StopOrStart(StartOrStopInput dto)
        {
            if (!dto.IsValid)
            {
                // Thrown before the try, so the validation message reaches the caller unchanged
                // instead of being rewrapped below.
                throw new MessageException(dto.Errors.FirstOrDefault().ErrorMessage);
            }
            var entites = new List<StartOrStopEntity>();
            try
            {

                DataTable dt = null;
                // Affected ids are read before the status change, using the same ids and start
                // flag the change will use; dt stays null when all-channel is off and is only read
                // under that same setting.
                if (UserConfigSetting.isallchannel)
                {
                    //查看是否有有子机构推送信息
                    var getdata = StockDomainService.GetStopOrStartBaseIds(dto.StartedOrStopedTypeIds, dto.IsStart);
                    //获取子机构信息
                    dt = getdata;
                }
                // Builds one entity holding the input's ids value and start flag.
                entites.Add(new StartOrStopEntity
                {
                    Typeid = dto.StartedOrStopedTypeIds,
                    IsStart = dto.IsStart
                });
                // The domain result is returned as-is; only 0 triggers the push below.
                var E = StockDomainService.StopOrStop(entites);
                if (UserConfigSetting.isallchannel && E == 0)
                {
                    SendPostMessage sendPostMessage = new SendPostMessage();
                    if (dt.Rows != null && dt.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            // Each row's Id column is converted to int; rows with Id of 0 or less
                            // are skipped, and every other row gets an 'update' message.
                            var subid = Convert.ToInt32(dr["Id"]);
                            if (subid > 0)
                            {
                                sendPostMessage.QQDSendMessage(subid, "whs", "update", 0, 0, 0);
                            }
                        }
                    }
                }
                return E;
            }
            catch (Exception ex)
            {
                this.Logger.Error("仓库信息停用/启用异常：" + ex.Message);
                // The original exception is logged, then replaced: IsStart == 0 gives the
                // stop-failed text, any other value the start-failed text, so callers see no inner
                // detail.
                throw new Exception(dto.IsStart == 0 ? "仓库信息停用失败" : "仓库信息启用失败");
            }
        }
        /// <summary>
        /// 仓库获取自定义
        /// </summary>
        /// <param name="id"></param>
        public CustomValueDto GetCustomValueDto(int id)
        {
            try
            {
                // Loads the custom value entity by id and maps it to the DTO; any failure is
                // logged and rethrown as a plain exception with a fixed message.
                CustomValueEntity entity = StockDomainService.GetCustomValueDto(id);
                return mapper.Map<CustomValueDto>(entity);
            }
            catch (Exception ex)
            {
                Logger.Error("获取自定义列失败：" + ex.Message);
                throw new Exception("获取自定义列失败");
            }
        }
        /// <summary>
        /// 改变窗口/更改商品库房状态
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public bool DoNegativeStockChange(NegativeStockDto dto)
        {
            // There is no validation or try here, so mapping or domain exceptions reach the
            // caller.
            var entity = mapper.Map<NegativeStockEntity>(dto);
            bool result= StockDomainService.DoNegativeStockChange(entity);
            // Only Index 0 or 1 writes a log, as start or stop according to the mapped entity's
            // IsStart; it is written after the domain call whatever that returned, and other Index
            // values change state with no log entry.
            if(dto.Index == 0 || dto.Index == 1)
            {
                BasOperationLogHandler.RecordStockLog(entity, operatetype: entity.IsStart?BasOperateLogType.Start: BasOperateLogType.Stop);
            }
            return result;
            }
        /// <summary>
        /// 获取仓库信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public IHashObject GetKtypeInfo(SaveStockInput dto)
        {
            try
            {
                // Only KID is read from the input; failures are logged and rethrown with a fixed
                // message.
                var result = StockDomainService.GetKtypeInfo(dto.KID);
                return result;
            }catch(Exception ex)
            {
                Logger.Error("获取仓库信息失败：" + ex.Message);
                throw new Exception("获取仓库信息失败");
            }
        }
        /// <summary>
        /// API仓库数据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public List<ApiStockModel> GetKtypeList(SaveStockInput dto)
        {
            // A fresh context is created per call and disposed when the using block ends.
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                SqlDbParameters param = new SqlDbParameters();
                param.Add("@EID", SessionManager.EID);
                // Calls the Web_SearchBase stored procedure with the session's EID and account;
                // page size and count of 999999999 put every matching row on page 1, so nothing is
                // paged here.
                param.Add("@Mode", 6);
                param.Add("@UserCode", "");
                param.Add("@FullName", "");
                param.Add("@ParID", 0);
                param.Add("@KtypeID", String.Empty);
                param.Add("@FiltVal", String.Empty);
                param.Add("@Ifdeleted", 1);
                param.Add("@Barcode", String.Empty);
                param.Add("@StartDate", null);
                param.Add("@EndDate", null);
                param.Add("@ParentName", String.Empty);
                param.Add("@PageNo", 1);
                param.Add("@PageCount", 999999999);
                param.Add("@PageSize", 999999999);
                param.Add("@PageNumber", 0);
                param.Add("@PageRows", 0);
                param.Add("@PageNumberCount", 0);
                param.Add("@rootURL", WebUtils.AppRootPath);
                param.Add("@AccountID", SessionManager.AccountId());
                param.Add("@ShowPath", 0);
                // ToList runs the query before the context is disposed, so the caller gets a
                // loaded list.
                return context.Query<ApiStockModel>("Web_SearchBase", param, null, true, null, CommandType.StoredProcedure).ToList();
            }
        }
        /// <summary>
        /// API仓库数据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public List<ApiStockModel> GetApiKtypeList(SaveStockInput dto, out int rowCount)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Only rows whose SonNum is 0 are listed.
                var query = context.Queryable<KtypeEntity>().Where(s=>s.SonNum==0);

                var list = query.Select(pp => new ApiStockModel()
                {
                    KID = pp.KID,
                    TypeId = pp.TypeId,
                    Parid = pp.ParId,
                    UserCode = pp.UserCode,
                    FullName = pp.FullName
                }).OrderBy(s => s.UserCode).ToList();
                // The whole filtered set has already been loaded and ordered by UserCode, so
                // rowCount is the full total, not the page length.
                rowCount = list.Count;
                if (dto.intPageSize > 0)
                {
                    // Pages are numbered from 1 and cut in memory: page 3 of size 20 skips 40 and
                    // takes 20; a page size of 0 or less returns everything.
                    list = list.Skip((dto.intPageNo - 1) * dto.intPageSize).Take(dto.intPageSize).ToList();
                }
                return list;
            }
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        /// 
        [IgnoreValidation]
        public List<HashObject> DeleteAll(HashObjectList list)
        {
            // Validation is skipped; the list goes straight to the domain service and its result
            // is returned.
            return StockDomainService.DeleteAll(list);
        }
        /// <summary>
        /// 获取子仓库数据
        /// </summary>
        /// <param name="entites"></param>
        /// <param name="IsDelete">仓库主要向和父库判断</param>
        /// <returns></returns>
        [IgnoreValidation]
        public List<int> GetStockIds(List<DeleteEntity> entites, bool IsDelete = false)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var lists = entites.Select(s => s.Typeid).ToList();
                // The ids travel as one comma string, e.g. [3, 8] becomes "3,8", which f_split
                // breaks apart again inside the SQL.
                string typeids = String.Join(",", lists);
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@typeids", typeids);
                // By default the query returns the KIDs of the listed stocks themselves.
                var sqlstr = "SELECT KID FROM Bas_Stock where typeid  in ( select a from f_split(@typeids,','))";
                if (IsDelete)
                {
                    // With IsDelete, each listed stock is joined to the stock whose typeid equals
                    // its parid, and that parent's KID is returned instead.
                    sqlstr = @"select  b.KID from  Bas_Stock a inner join Bas_Stock b on a.parid = b.typeid
                            where a.typeid in ( select a from f_split(@typeids,','))";
                }
                var result = context.Query<int>(sqlstr, param);
                return result.ToList();
            }
        }
    }
}
