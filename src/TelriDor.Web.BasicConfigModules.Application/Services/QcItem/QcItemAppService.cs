/*
 * Application-layer service for quality-inspection items. It validates incoming DTOs, maps them to
 * domain entities or to delete and start/stop records, and forwards each call to the injected
 * IQcItemDomainService. Save and the DTO-based delete turn validation failures and exceptions into
 * result objects with code -1. Start/stop, batch modify and the custom-column lookups throw
 * instead, wrapping the domain exception's message in a new Exception with a Chinese prefix.
 * Beyond the injected domain service, mapper and logger, no state is kept between calls.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.QcItem;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.QcItem;
using TelriDor.Web.BasicConfigModules.Domain.Services.QcItem;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Logger;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.Application.Services.QcItem
{
    /// <summary>
    /// 质检项目应用服务类
    /// </summary>
    [Castle.Core.Interceptor(typeof(ParameterValidationInterceptor))]
    public class QcItemAppService : IQcItemAppService, ITransientDependency
    {
        #region 属性
        /// <summary>
        /// 质检项目域服务属性接口
        /// </summary>
        public IQcItemDomainService QcItemDomainService { get;}


        /// <summary>
        /// 对象映射
        /// </summary>
        public ICreateMapper mapper { get; set; }
        /// <summary>
        /// 日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        #endregion

        #region 构造函数

        /// <summary>
        /// 初始化质检项目应用服务类
        /// </summary>
        /// <param name="qcitemDomainService">质检项目域服务</param>
        /// <param name="mapper">对象映射</param>
        public QcItemAppService(IQcItemDomainService qcitemDomainService, ICreateMapper mapper)
        {
            // The domain service can only be assigned here, while the mapper and logger stay
            // settable after construction; Logger otherwise defaults to IocInstance.Log.
            QcItemDomainService = qcitemDomainService;
            this.mapper = mapper;
        }

        #endregion

        #region 成员方法


        #region 基本操作
        /// <summary>
        /// 质检项目新增或编辑
        /// </summary>
        /// <param name="dto">保存质检项目输入信息</param>
        /// <returns>保存质检项目输出信息</returns>
        public SaveQcItemOutput SaveQcItem(SaveQcItemInput dto)
        {
            // Input that fails validation is refused, a new item (PQID -1) included.
            if (!dto.IsValid)
            {
                return SaveQcItemOutput.Result(-1, dto.Errors.FirstOrDefault().ErrorMessage, "");
            }
            try
            {
                // The whole DTO is mapped to the table entity first, before the branch below, so a
                // mapping failure is caught and reported like a domain failure.
                TB_Bas_QcItem_Entity entity = mapper.Map<TB_Bas_QcItem_Entity>(dto);
                var result=0;
                // A positive PQID updates the existing row; zero or a negative PQID adds a new
                // one.
                if (dto.PQID > 0)
                {
                    result = QcItemDomainService.UpdateQcItem(entity);
                }
                else
                {
                    result = QcItemDomainService.AddQcItem(entity);
                }
                // The code returned is whatever AddQcItem or UpdateQcItem returned, and the
                // message comes from the same PQID test, so PQID 0 always gets the '新增' text
                // whatever the numeric result is.
                return SaveQcItemOutput.Result(result, dto.PQID <= 0 ? "质检项目新增成功！" : "质检项目修改成功！", "");                    
            }
            catch (Exception e)
            {
                // Any exception becomes a -1 result carrying the exception text instead of
                // propagating to the caller.
                return SaveQcItemOutput.Result(-1, e.Message, "");
            }
        }

        /// <summary>
        /// 质检项目删除
        /// </summary>
        /// <param name="list">质检项目删除集</param>
        /// <returns>质检项目是否删除且返回大于0的小类数量.</returns>
        [IgnoreValidation]
        public List<HashObject> DeleteAll(HashObjectList list)
        {
            // The HashObjectList is passed through unchanged; the domain service decides what each
            // entry means and what comes back.
            return QcItemDomainService.DeleteAll(list);
        }

        /// <summary>
        /// 质检项目删除
        /// </summary>
        /// <param name="list">质检项目删除集</param>
        /// <returns>质检项目是否删除且返回大于0的小类数量.</returns>
        [IgnoreValidation]
        public List<HashObject> DeleteAll(List<HashObject> list)
        {
            // Only records that DeleteSingle reports back (non-null) are collected. An empty input
            // list yields an empty list, and each entry goes to the domain in its own call, in
            // list order.
            List<HashObject> badities = new List<HashObject>();
            foreach (HashObject hash in list)
            {
                // Each entry supplies 'typeid' and 'fullname' keys. IsDeleteson is always true
                // here, unlike DeleteQcItem, where the caller's IsDeleteCategory decides it.
                DeleteEntity entity = new DeleteEntity()
                {
                    Typeid = hash.GetValue<string>("typeid"),
                    FullName = hash.GetValue<string>("fullname"),
                    IsDeleteson = true
                };
                HashObject badity = QcItemDomainService.DeleteSingle(entity);
                if (badity != null)
                {
                    badities.Add(badity);
                }
            }
            return badities;
        }

        /// <summary>
        /// 质检项目删除
        /// </summary>
        /// <param name="dto">质检项目删除输入信息</param>
        /// <returns>删除质检项目输出信息</returns>
        public DeleteQcItemOutput DeleteQcItem(DeleteQcItemInput dto)
        {
            if (!dto.IsValid)
            {
                return DeleteQcItemOutput.Result(-1, dto.Errors.FirstOrDefault().ErrorMessage, 0, "");
            }
            List<DeleteEntity> list = new List<DeleteEntity>();
            try
            {
                // One DeleteEntity is built per requested type id, all sharing the DTO's
                // IsDeleteCategory flag, and the whole list goes to the domain in a single Delete
                // call.
                foreach (var typeid in dto.DeletedTypeIds)
                {
                    list.Add(new DeleteEntity()
                    {
                        Typeid = typeid,
                        IsDeleteson = dto.IsDeleteCategory
                    });
                }
                var result= QcItemDomainService.Delete(list);
                
                // A positive count from Delete is treated as failure: code -1, the failure text,
                // and the count itself passed on. Zero gives code 0 and the success text. For
                // example, Delete returning 2 gives Result(-1, '质检项目删除失败！', 2, '').
                return DeleteQcItemOutput.Result(result> 0 ? - 1 : 0, result > 0 ? "质检项目删除失败！" : "质检项目删除成功！", result, "");
            }
            catch (Exception e)
            {
                return DeleteQcItemOutput.Result(-1, e.Message, 0, "");
            }
        }

        /// <summary>
        /// 质检项目管理启用/停用
        /// </summary>
        /// <param name="dto">质检项目管理启用/停用输入信息</param>
        /// <returns>批量启用/禁用商品输出信息</returns>
        public int StopOrStart(QcItemStartOrStopInput dto)
        {
            if (!dto.IsValid)
            {
                // Unlike the save and delete methods, invalid input here is thrown as
                // MessageException rather than returned.
                throw new MessageException(dto.Errors.FirstOrDefault().ErrorMessage);
            }
            List<StartOrStopEntity> list = new List<StartOrStopEntity>();
            try
            {
                // The whole StartedOrStopedTypeIds value goes into one StartOrStopEntity, so the
                // list always holds exactly one entry.
                list.Add(new StartOrStopEntity()
                {
                    Typeid = dto.StartedOrStopedTypeIds,
                    IsStart = dto.IsStart
                });
                return  QcItemDomainService.StopOrStop(list);
            }
            catch(Exception e)
            {
                // IsStart 0 selects the stop-failure prefix and any other value selects the
                // start-failure prefix. Only the inner message text is kept, not the original
                // exception.
                throw new Exception(dto.IsStart == 0 ? "质检项目停用失败：" + e.Message : "质检项目启用失败" + e.Message);
            }
        }
        #endregion

        #region 其他操作

        /// <summary>
        /// 批量修改
        /// </summary>
        /// <param name="dto">质检项目-批量修改输入</param>
        /// <returns>批量修改质检项目输出</returns>
        public ResultInfo BatchModify(BatchModifyDto dto)
        {
            try
            {
                ResultInfo result = new ResultInfo();
                // The result object is created before mapping and returned unchanged, so success
                // is signalled only by returning without an exception.
                BatchModifyEntity entity = mapper.Map<BatchModifyEntity>(dto);
                QcItemDomainService.BatchModify(entity);
                return result;
            }
            catch (Exception e)
            {
                throw new Exception("批量修改失败：" + e.Message);
            }
        }

        /// <summary>
        /// 自定义列管理
        /// </summary>
        /// <param name="id">记录标识</param>
        /// <returns>自定义列代表输出</returns>
        public CustomValueDto GetCustomValueDto(int id)
        {
            try
            {
                // The entity is fetched by id and mapped to the DTO. Failures are rethrown with
                // the '获取自定义列失败' prefix joined directly to the message.
                CustomValueEntity customValueEntity = QcItemDomainService.GetCustomValueDto(id);
                return mapper.Map<CustomValueDto>(customValueEntity);
            }
            catch (Exception e)
            {
                throw new Exception("获取自定义列失败" + e.Message);
            }
        }

        /// <summary>
        /// 自定义列管理(扩展)
        /// </summary>
        /// <param name="field">自定义列标识(字段备注)</param>
        /// <returns>自定义列代表输出</returns>
        public string GetCustomValueData(string field)
        {
            try
            {
                // The domain string is returned as is; only exceptions are rewrapped.
                return QcItemDomainService.GetCustomValueData(field);
            }
            catch (Exception e)
            {
                throw new Exception("获取自定义列失败" + e.Message);
            }
        }

        #endregion

        #endregion
    }
}
