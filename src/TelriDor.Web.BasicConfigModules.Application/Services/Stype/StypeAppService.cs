/*
 * Application service for branch (Stype) records, wrapped by the parameter-validation interceptor.
 * Each method validates its DTO where one is given, maps it or expands it into domain entities,
 * and passes them to the branch domain service. On failure it returns result objects with code -1
 * or throws new exceptions. Unlike the stock service, it writes no operation logs and sends no
 * push messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stype;

using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using Castle.Core;
using TelriDor.Web.BasicConfigModules.Domain.Services.Stype;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BasicConfigModules.Domain.Model.Stype;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Stype
{

    //只允许参数验证
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class StypeAppService : IStypeAppService, ITransientDependency
    {
        /// <summary>
        /// Set only by the constructor; every branch operation here delegates to it.
        /// </summary>
        public IStypeDomainService StypeDomainService { get; }
        /// <summary>
        /// Used by SaveStype and GetCustomValueDto; settable, so it can be assigned after
        /// construction.
        /// </summary>
        public ICreateMapper mapper { get; set; }
        public ILogger Logger { get; set; } = IocInstance.Log;
        public StypeAppService(IStypeDomainService ptypeDomainService)
        {
            this.StypeDomainService = ptypeDomainService;
            this.mapper = mapper;
        }
        /// <summary>
        /// 添加/编辑分支机构
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public SaveStypeOutput SaveStype(SaveStypeInput dto)
        {
            // 验证
            if (!dto.IsValid)
            {
                // Returns code -1 with only the first validation error.
                return SaveStypeOutput.Result(-1, dto.Errors.FirstOrDefault().ErrorMessage, "");
            }
            try
            {
                var entity = mapper.Map<TB_Bas_Stype_Entity>(dto);
                int E = 0;
                // Id > 0 updates, otherwise adds; the domain return value becomes the result code.
                if (dto.Id>0)
                {
                    E = StypeDomainService.UpdateStype(entity);
                }
                else
                {
                    E = StypeDomainService.AddStype(entity);
                }
                return SaveStypeOutput.Result(E, dto.Id <= 0 ? "分支机构新增成功！" : "分支机构修改成功！", "");
            }
            catch (Exception ex)
            {
                // Exceptions become code -1 with the raw message, and nothing is logged.
                return SaveStypeOutput.Result(-1, ex.Message, "");
            }
        }
        /// <summary>
        /// 删除分支机构
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public DeleteStypeOutput DeleteStype(DeleteStypeInput dto)
        {
            // 验证
            if (!dto.IsValid)
            {
                return DeleteStypeOutput.Result(-1, dto.Errors.FirstOrDefault().ErrorMessage, 0, "");
            }
            var entites = new List<DeleteEntity>();
            try
            {
                // One DeleteEntity per id, all with the same IsDeleteCategory flag.
                foreach (var typeid in dto.DeletedTypeIds)
                {
                    entites.Add(new DeleteEntity
                    {
                        Typeid = typeid,
                        IsDeleteson = dto.IsDeleteCategory
                    });
                }
                var E = StypeDomainService.Delete(entites);
                // E == 0 gives code 0 and the success text; a positive E, e.g. 2, gives code -1,
                // the failure text and 2 as the third argument.
                return DeleteStypeOutput.Result(E>0 ? -1 : 0, E > 0 ? "分支机构删除失败！" : "分支机构删除成功！", E, "");
            }
            catch (Exception ex)
            {
                return DeleteStypeOutput.Result(-1, ex.Message, 0, "");
            }

        }

        /// <summary>
        /// 分支机构信息停用或者启用
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public int StopOrStart(StartOrStopInput dto)
        {
            if (!dto.IsValid)
            {
                // Thrown outside the try, so the validation message is not rewrapped.
                throw new MessageException(dto.Errors.FirstOrDefault().ErrorMessage);
            }
            var entites = new List<StartOrStopEntity>();
            try
            {
                // Each id becomes its own entity with the shared start flag, e.g. ids [4, 9] with
                // IsStart 1 give two entities.
                foreach (var typeid in dto.StartedOrStopedTypeIds)
                {
                    entites.Add(new StartOrStopEntity
                    {
                        Typeid = typeid,
                        IsStart = dto.IsStart
                    });
                }
                return StypeDomainService.StopOrStop(entites);
            }
            catch (Exception ex)
            {
                // IsStart == 0 picks the stop-failed text and any other value the start-failed
                // text; the original message is appended.
                throw new Exception(dto.IsStart == 0 ? "分支机构信息停用失败："+ex.Message : "分支机构信息启用失败"+ex.Message);
            }
        }
        /// <summary>
        /// 分支机构获取自定义
        /// </summary>
        /// <param name="id"></param>
        public CustomValueDto GetCustomValueDto(int id)
        {
            try
            {
                CustomValueEntity entity =StypeDomainService.GetCustomValueDto(id);
                return mapper.Map<CustomValueDto>(entity);
            }
            catch (Exception ex)
            {
                // Rethrown with a fixed prefix plus the inner message, without logging.
                throw new Exception("获取自定义列失败"+ex.Message);
            }
        }
    }
}
