/*
 * Handles saving, deleting, batch stopping or starting and custom-column lookup for areas. Each
 * method checks its input DTO, maps it to a domain entity or a list of entities, calls
 * IAreaDomainService, and turns the outcome into an output object or an exception. SaveArea and
 * DeleteArea report failures as a code of -1 with a message. StopOrStart and GetCustomValueDto
 * throw instead. DeleteAll is marked IgnoreValidation and hands its list straight to the domain
 * service.
 */
using TelriDor.Web.BasicConfigModules.Application.Dto.Area;
using TelriDor.Web.BasicConfigModules.Domain.Model.Area;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Services.Area;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Area
{

    [Castle.Core.Interceptor(typeof(ParameterValidationInterceptor))]
    public class AreaAppService : IAreaAppService, ITransientDependency
    {
        public ILogger Logger { get; set; } = IocInstance.Log;

        public IAreaDomainService AreaDomainService { get; }

        

        public ICreateMapper mapper { get; set; }
        /// <summary>
        /// The ptypeDomainService argument is stored as AreaDomainService, and every domain call
        /// below goes through it.
        /// </summary>
        public AreaAppService(IAreaDomainService ptypeDomainService, ICreateMapper mapper)
        {
            this.AreaDomainService = ptypeDomainService;
            this.mapper = mapper;
        }
        /// <summary>
        /// 修改和增加
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public SaveAreaOutput SaveArea(SaveAreaInput dto)
        {
            //校验Dto传过来的数据
            if (!dto.IsValid)
            {
                // Only the first validation error's message is returned, even when several rules
                // failed.
                return SaveAreaOutput.Result(-1, dto.Errors.FirstOrDefault().ErrorMessage, "");
            }
            try
            {
                var TB_Bas_AreaType_Entity = mapper.Map<TB_Bas_AreaType_Entity>(dto);
                int num = 0;
                // ARID decides the operation: ARID 7 calls UpdateArea, while 0 or a negative value
                // calls AddArea. The message on the success path is picked by the same test.
                if (dto.ARID > 0)
                {
                    num = AreaDomainService.UpdateArea(TB_Bas_AreaType_Entity);
                }
                else
                {
                    num = AreaDomainService.AddArea(TB_Bas_AreaType_Entity);

                }
                // The domain service's return value becomes the result code unchanged.
                return SaveAreaOutput.Result(num, dto.ARID <= 0 ? "地区新增成功！" : "地区修改成功！", "");
            }
            catch (Exception e)
            {
                // Any exception from mapping or the domain call becomes code -1 with the
                // exception's message.
                return SaveAreaOutput.Result(-1, e.Message,"");
            }
        }

        [IgnoreValidation]
        public List<HashObject> DeleteAll(HashObjectList list)
        {
            return this.AreaDomainService.DeleteAll(list);
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public DeleteAreaOutput DeleteArea(DeleteAreaInput dto)
        {
            //校验Dto传过来的数据
            if (!dto.IsValid)
            {
                return DeleteAreaOutput.Result(-1, dto.Errors.FirstOrDefault().ErrorMessage, 0, "");
            }
            var res = new List<DeleteEntity>();
            try
            {
                // Builds one DeleteEntity per id, and all of them share the same IsDeleteCategory
                // flag.
                foreach (var typeid in dto.DeletedTypeIds)
                {
                    res.Add(new DeleteEntity()
                    {
                        Typeid = typeid,
                        IsDeleteson = dto.IsDeleteCategory
                    });
                }

                var result = AreaDomainService.Delete(res);
                // A positive result counts as failure. For example, result 2 gives code -1, the
                // failure message and count 2, while 0 gives code 0 and the success message.
                return DeleteAreaOutput.Result(result > 0 ? -1 : 0, result > 0 ? "地区删除失败！" : "地区删除成功！", result, "");
            }
            catch (Exception e)
            {
                return DeleteAreaOutput.Result(-1, e.Message, 0, "");
            }
        }

        /// <summary>
        /// 批量停用、启动
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public int StopOrStart(StartOrStopInput dto)
        {
            //校验Dto传过来的数据
            if (!dto.IsValid)
            {
                // Unlike SaveArea and DeleteArea, invalid input here throws a MessageException
                // instead of returning a code.
                throw new TelriDor.MessageException(dto.Errors.FirstOrDefault().ErrorMessage);
            }
            var res = new List<StartOrStopEntity>();

            try
            {
                // A single entity carries all of dto.StartedOrStopedTypeIds together with the
                // IsStart flag.
                res.Add(new StartOrStopEntity()
                {
                    Typeid = dto.StartedOrStopedTypeIds,
                    IsStart = dto.IsStart
                });

                var result = AreaDomainService.StopOrStop(res);
                return result;
            }
            catch (Exception e)
            {
                // IsStart 0 picks the stop-failure text and any other value picks the
                // start-failure text. Only the caught exception's message is carried into the new
                // exception.
                throw new Exception(dto.IsStart == 0 ? "地区信息停用失败：" + e.Message : "地区信息启用失败" + e.Message);
            }
        }

        /// <summary>
        /// 目前自定义只有数组或实体才能传递到前台，因此获取数据后需进行转换。
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public TelriDor.Web.BasicConfigModules.Application.Dto.Common.CustomValueDto GetCustomValueDto(int id)
        {
            try
            {
                var result = AreaDomainService.GetCustomValueDto(id);
                // Maps the domain result into the application CustomValueDto, because callers
                // receive a DTO and not the domain object.
                return mapper.Map<TelriDor.Web.BasicConfigModules.Application.Dto.Common.CustomValueDto>(result);
            }
            catch (Exception ex)
            {
                throw new Exception("获取自定义列失败" + ex.Message);
            }
        }
    }
}
