/*
 * Serves product brands by validating input DTOs, mapping them to brand entities and calling the
 * brand domain service to read custom columns, save, enable or disable, and delete. Save and
 * delete report results through output objects that carry a code and a message, with -1 for
 * invalid input or a caught exception. GetCustomValueDto and StopOrStart throw instead, replacing
 * the caught exception with a fixed message after logging it. DeleteAll is marked to skip
 * parameter validation and passes its data straight through.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using Castle.Core;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.PtypeBrand;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.PtypeBrand;
using TelriDor.Web.BasicConfigModules.Domain.Services.PtypeBrand;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using System;
using System.Collections.Generic;
using System.Linq;




namespace TelriDor.Web.BasicConfigModules.Application.Services.PtypeBrand
{
    /// <summary>
    /// 品牌信息
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class PtypeBrandAppService : IPtypeBrandAppService, ITransientDependency
    {
        /// <summary>
        /// 品牌信息
        /// </summary>
        public IPtypeBrandDomainService PtypeBrandDomainService { get; }

        public ICreateMapper mapper { get; set; }

        public ILogger Logger { get; set; } = IocInstance.Log;
        public PtypeBrandAppService(IPtypeBrandDomainService ptypeDomainService, ICreateMapper mapper)
        {
            PtypeBrandDomainService = ptypeDomainService;
            this.mapper = mapper;

        }


        /// <summary>
        /// 获取自定义列
        /// </summary>
        /// <returns></returns>
        public CustomValueDto GetCustomValueDto(int id)
        {
            try
            {
                var result = PtypeBrandDomainService.GetCustomValueDto(id);

                return mapper.Map<CustomValueDto>(result);
            }
            catch (Exception ex)
            {

                // Only ex.Message is logged; a new exception with a fixed text is then thrown in
                // its place.
                Logger.Error($"获取自定义列失败：{ex.Message}");
                throw new Exception("获取自定义列失败");
            }
        }
        /// <summary>
        /// 保存品牌信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public SavePtypeBrandOutPut SavePtypeBrand(SavePtypeBrandInPut dto)
        {
            if (!dto.IsValid)
            {
                // Invalid input returns code -1 with the first validation error's message; nothing
                // is mapped or stored.
                return SavePtypeBrandOutPut.Result(-1, dto.Errors.FirstOrDefault().ErrorMessage, "");
            }
            try
            {
                var entity = mapper.Map<TB_Bas_Brand_Entity>(dto);
                var returnResult = 0;
                // A positive Id selects update, and zero or a negative Id adds a new brand: Id 7
                // updates brand 7, while Id 0 inserts.
                if (dto.Id > 0)
                {
                    returnResult = PtypeBrandDomainService.UpdatePtypeBrand(entity);
                }
                else
                {
                    returnResult = PtypeBrandDomainService.AddPtypeBrand(entity);
                }
                // The code is whatever the domain service returned; the message is chosen by the
                // same Id test.
                return SavePtypeBrandOutPut.Result(returnResult, dto.Id > 0 ? "品牌修改成功！" : "品牌新增成功！", "");
            }
            catch (Exception ex)
            {
                Logger.Error($"品牌新增或者修改异常：{ex.Message}");
                return SavePtypeBrandOutPut.Result(-1, ex.Message, "");
            }
        }


        /// <summary>
        /// 停用/启用品牌信息
        /// </summary>
        /// <param name="dto"></param>
        public int StopOrStart(StartOrStopInput dto)
        {
            if (!dto.IsValid)
            {
                // Unlike the save and delete paths, invalid input here throws MessageException
                // instead of returning a code.
                throw (new MessageException(dto.Errors.FirstOrDefault().ErrorMessage));

            }
            var postgrsList = new List<StartOrStopEntity>();
            try
            {
                // All the ids go into a single StartOrStopEntity, together with the one IsStart
                // flag, rather than one entity per id.
                postgrsList.Add(new StartOrStopEntity
                {
                    Typeid = dto.StartedOrStopedTypeIds,
                    IsStart = dto.IsStart
                });
                return PtypeBrandDomainService.StopOrStop(postgrsList);
            }
            catch (Exception ex)
            {

                Logger.Error($"品牌信息停用/启用异常：{ex.Message}");
                // IsStart 0 means the call was a stop, so the message says stopping failed; any
                // other value reports a failed start.
                throw new Exception(dto.IsStart == 0 ? "品牌信息停用失败" : "品牌信息启用失败");
            }
        }

        /// <summary>
        /// 删除品牌数据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public DeletePtypeBrandOutput DeletePtypeBrand(DeletePtypeBrandInPut dto)
        {
            if (!dto.IsValid)
            {
                return DeletePtypeBrandOutput.Result(-1, dto.Errors.FirstOrDefault().ErrorMessage, 0, "");

            }

            var posalList = new List<DeleteEntity>();
            try
            {
                // One DeleteEntity is built per id, each carrying the same IsDeleteCategory flag
                // as IsDeleteson.
                foreach (var item in dto.DeletedTypeIds)
                {
                    posalList.Add(new DeleteEntity
                    {
                        Typeid = item,
                        IsDeleteson = dto.IsDeleteCategory
                    });
                }
                var deleteResult = PtypeBrandDomainService.Delete(posalList);

                // A positive domain result counts as failure. A result of 3 gives code -1, the
                // failure message and 3 as the count, while 0 gives code 0 and the success
                // message.
                return DeletePtypeBrandOutput.Result(deleteResult > 0 ? -1 : 0, deleteResult > 0 ? "品牌删除失败！" : "品牌删除成功！", deleteResult, "");
            }
            catch (Exception ex)
            {
                // Exceptions here are not logged; their message is returned with code -1 and count
                // 0.
                return DeletePtypeBrandOutput.Result(-1, ex.Message, 0, "");
            }
        }
        /// <summary>
        /// 批量删除品牌信息
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [IgnoreValidation]
        public List<HashObject> DeleteAll(HashObjectList data)
        {
            // IgnoreValidation exempts this method from the validation step, so the list reaches
            // the domain service as received and its result is returned as is.
            return PtypeBrandDomainService.DeleteAll(data);
        }
    }
}
