/*
 * Serves production templates by mapping incoming DTOs to domain entities and passing them to the
 * production-template domain service. The three write methods report their outcome as message
 * strings instead of exceptions. Any exception is logged and turned into a fixed error text, so
 * callers learn whether a call worked only from the text returned. Each write call registers
 * attribute-based maps for both the header and the detail DTO types, so nested detail rows are
 * converted as well. AutoCreateDraftFromReport differs from AutoCreateDraft only in rebuilding the
 * details through the domain service before the draft is created.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Castle.Core;
using TelriDor.Web.BasicConfigModules.Application.Dto.Produce;
using TelriDor.Web.BasicConfigModules.Domain.Model.Produce;
using TelriDor.Web.BasicConfigModules.Domain.Services.Produce;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using System;

namespace TelriDor.Web.BasicConfigModules.Application.Services.Produce
{
    /// <summary>
    /// 生产模板
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class ProduceModelBillAppService : IProduceModelBillAppService, ITransientDependency
    {

        public IProduceModelBillDomainService ProduceModelBillDomainService { get; }
        public ICreateMapper mapper { get; set; }

        public ILogger Logger { get; set; } = IocInstance.Log;

        public ProduceModelBillAppService(IProduceModelBillDomainService produceModelBillDomainService, ICreateMapper mapper)
        {
            ProduceModelBillDomainService = produceModelBillDomainService;
            this.mapper = mapper;
        }

        /// <summary>
        /// 产品模板保存
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public string Save(ProduceModelBillInput input)
        {
            try
            {
                // The mapping callback adds attribute maps for the header and detail types, so the
                // Details collection is converted together with the bill.
                var entity = mapper.Map<ProduceModelBillInputEntity>(input, expression =>
                {
                    expression.CreateAutoAttributeMaps(typeof(ProduceModelBillInput));
                    expression.CreateAutoAttributeMaps(typeof(ProduceModelBillInputDetail));
                });


                // Only a null result from the domain Save counts as failure; that case is logged
                // and returns the failure text.
                if (ProduceModelBillDomainService.Save(entity) != null)
                {
                    return "生产模板生成草稿成功！";
                }
                else
                {
                    this.Logger.Error("生产模板生成草稿失败！");
                    return "生产模板生成草稿失败！";
                }
            }
            catch (Exception ex)
            {
                // Mapping and domain errors end here: the exception is logged and a fixed message
                // replaces it, so the caller never receives the exception.
                this.Logger.Error("生产模板生成草稿异常", ex);
                return "生产模板生成草稿异常！";
            }




        }
        /// <summary>
        /// 基于生产模版创建生成草稿
        /// </summary>
        /// <param name="produceModelID"></param>
        /// <returns></returns>
        public ProduceModelBillOutput LoadBill(int produceModelID)
        {
            var entity = ProduceModelBillDomainService.LoadBill(produceModelID);

            return mapper.Map<ProduceModelBillOutput>(entity);
        }

        /// <summary>
        /// 自动生产跟材料还有生产菜单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public string AutoCreateDraft(ProduceModelCreateDraftInput input)
        {
            try
            {
                var entity = mapper.Map<ProduceModelCreateDraftInputEntity>(input, expression =>
                {
                    expression.CreateAutoAttributeMaps(typeof(ProduceModelCreateDraftInput));
                    expression.CreateAutoAttributeMaps(typeof(ProduceModelCreateDraftDetailsInput));
                });
                // The domain service's string is returned unchanged, whether it reports success or
                // failure.
                return ProduceModelBillDomainService.AutoCreateDraft(entity);

            }
            catch (Exception ex)
            {
                this.Logger.Error("生产模板生成草稿异常", ex);
                return "生产模板生成草稿异常！";
            }
        }

        /// <summary>
        /// 从生产计划生成生产草稿
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public string AutoCreateDraftFromReport(ProduceModelCreateDraftInput input)
        {
            try
            {
                var entity = mapper.Map<ProduceModelCreateDraftInputEntity>(input, expression =>
                {
                    expression.CreateAutoAttributeMaps(typeof(ProduceModelCreateDraftInput));
                    expression.CreateAutoAttributeMaps(typeof(ProduceModelCreateDraftDetailsInput));
                });
                // Whatever details the client sent are discarded and replaced by those the domain
                // service builds from the template ID and input.Scl.
                entity.Details = ProduceModelBillDomainService.GetDetails(entity.ProduceModelID, input.Scl);

                return ProduceModelBillDomainService.AutoCreateDraft(entity);

            }
            catch (Exception ex)
            {
                this.Logger.Error("生产模板生成草稿异常", ex);
                return "生产模板生成草稿异常！";
            }


        }
    }
}
