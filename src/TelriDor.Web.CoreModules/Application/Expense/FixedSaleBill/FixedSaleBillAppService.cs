/*
 * Saves or passes a bill by running one shared pipeline: check the input's validity, let the
 * optional value handler process it, map it to a FixedSaleBillEntity, then hand it to the domain
 * service. Save and Pass differ only in which domain method they call and in their failure
 * message. Every outcome comes back as a BillResultOutput. Rule failures raised as
 * BillHandleResultException keep their own handle result. Any other exception is logged and
 * replaced by a generic failure, so callers never see a thrown exception from either method.
 */
using TelriDor.Web.CoreModules.Core.Expense.FixedSaleBill.Domain;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using System;
using TelriDor.Web.CoreModules.Application.Expense.FixedSaleBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.FrameWorks;


namespace TelriDor.Web.CoreModules.Application.Expense.FixedSaleBill
{
    public class FixedSaleBillAppService : IFixedSaleBillAppService, ITransientDependency
    {
        public IFixedSaleBillDomainService FixedSaleBillDomainService { get; }
        public IPublicAppCaculator PublicAppCaculator { get; }
        public ICreateMapper mapper { get; set; }
        /// <summary>
        /// Optional and set by property; when it is null the input goes to the mapper untouched.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        /// <summary>
        /// Defaults to the container's shared log, so errors are recorded even if nothing assigns a
        /// logger.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        public FixedSaleBillAppService(IFixedSaleBillDomainService FixedSaleBillDomainService
            , IPublicAppCaculator publicAppCaculator, ICreateMapper mapper) 
        {
            this.FixedSaleBillDomainService = FixedSaleBillDomainService;
            this.PublicAppCaculator = publicAppCaculator;
            this.mapper = mapper;
        }

        /// <summary>
        /// 保存
        /// </summary>
        public BillResultOutput Save(FixedSaleBillInput input)
        {
            // An invalid input returns its own validation result at once, before any mapping or
            // domain call.
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                if (ValueHandler != null)
                {
                    // Runs before mapping, so whatever it changes on the input is what the entity
                    // receives.
                    ValueHandler.HandleObject(input);
                }
                var material = mapper.Map<FixedSaleBillEntity>(input);
                var result = FixedSaleBillDomainService.Save(material);
                // A null result from the domain service is reported as a plain save failure rather
                // than as an error.
                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                else
                {
                    return BillResultOutput.Failed("单据保存失败！");
                }
            }
            catch (BillHandleResultException exp)
            {
                // Rule failures raised by the domain carry their own result, which is passed
                // straight back without logging.
                return new BillResultOutput(exp.HandleResult);
            }
            catch (Exception exp)
            {
                // Only unexpected exceptions reach the log; the caller gets just the generic
                // message, not the exception text.
                this.Logger.Log(TelriDor.LogLevel.Error, exp.Message, exp);
                return BillResultOutput.Failed("单据保存失败！");
            }
        }

        /// <summary>
        /// 审核
        /// </summary>
        public BillResultOutput Pass(FixedSaleBillInput input)
        {
            // Same validity gate as Save, so an invalid bill never reaches posting.
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }
                var material = mapper.Map<FixedSaleBillEntity>(input);
                // The only step that differs from Save; the mapping and error handling around it
                // are identical.
                var result = FixedSaleBillDomainService.Pass(material);
                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                else
                {
                    return BillResultOutput.Failed("单据过账失败！");
                }
            }
            catch (BillHandleResultException exp)
            {
                return new BillResultOutput(exp.HandleResult);
            }
            catch (Exception exp)
            {
                this.Logger.Log(TelriDor.LogLevel.Error, exp.Message, exp);
                return BillResultOutput.Failed("单据过账失败！");
            }
        }

    }
}
