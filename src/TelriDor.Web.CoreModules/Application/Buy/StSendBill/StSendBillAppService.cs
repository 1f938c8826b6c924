/*
 * Turns a bill input into a StSendBillEntity and hands it to the domain service to save or post
 * it, turning every outcome into a BillResultOutput. Save and Pass follow the same path: return
 * input.AsResult() for invalid input, let the optional ValueHandler adjust the input, map it with
 * the injected mapper, then call the matching domain method. A BillHandleResultException returns
 * the result it carries. Any other exception is logged at Fatal level and, like a null domain
 * result, becomes a failed output with a fixed message.
 */
using Galbenia.AutoMappers;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.CoreModules.Application.Buy.StSendBill.Dtos;
using TelriDor.Web.CoreModules.Core.Buy.StSendBill.Domain;
using TelriDor.Web.CoreModules.Application.Common;
using System;
using TelriDor.Web.FrameWorks;
using Galbenia.Dependency;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Application.Common.Caculator;

namespace TelriDor.Web.CoreModules.Application.Buy.StSendBill
{
    public class StSendBillAppService : IStSendBillAppService, ITransientDependency
    {
        public IStSendBillDomainService StSendBillDomainService { get; }

        public IPublicAppCaculator PublicAppCaculator { get; }
        public ICreateMapper mapper { get; set; } 

        /// <summary>
        /// Optional and set after construction; while it is null the input is mapped exactly as
        /// received.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }
        /// <summary>
        /// Defaults to IocInstance.Log when the object is created, so logging works without
        /// injection; assigning a logger replaces it.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        public StSendBillAppService(IStSendBillDomainService stSendBillDomainService, IPublicAppCaculator publicAppCaculator, ICreateMapper mapper)
        {
            this.StSendBillDomainService = stSendBillDomainService;
            this.PublicAppCaculator = publicAppCaculator;
            this.mapper = mapper;
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(StSendBillInput input)
        {
            if (input.IsValid)
            {
                try
                {
                    if (ValueHandler != null)
                    {
                        // Runs before mapping so whatever it changes on the input is carried into
                        // the entity.
                        ValueHandler.HandleObject(input);
                    }

                    StSendBillEntity entity = mapper.Map<StSendBillEntity>(input);
                    BillHandleResult handleResult = StSendBillDomainService.Save(entity);

                    // A null result is reported as a failure rather than passed to the
                    // BillResultOutput constructor.
                    if (handleResult == null)
                        return BillResultOutput.Failed("单据保存失败！");

                    return new BillResultOutput(handleResult);
                }
                catch (BillHandleResultException ex)
                {
                    // Returns the domain's own result from the exception instead of the generic
                    // failure message.
                    return new BillResultOutput(ex.HandleResult);
                }
                catch (Exception ex)
                {
                    // Only unexpected exceptions are logged; the caller sees just the fixed
                    // failure text.
                    this.Logger.Log(LogLevel.Fatal, ex.Message, ex);
                    return BillResultOutput.Failed("单据保存失败！");
                }
            }

            // Invalid input skips mapping and the domain call entirely.
            return input.AsResult();
        }

        /// <summary>
        /// 单据过账
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Pass(StSendBillInput input)
        {
            if (input.IsValid)
            {
                try
                {
                    if (ValueHandler != null)
                    {
                        ValueHandler.HandleObject(input);
                    }

                    StSendBillEntity entity = mapper.Map<StSendBillEntity>(input);
                    // Same steps as Save, but the entity goes to the domain Pass call and failures
                    // use the posting message.
                    BillHandleResult handleResult = StSendBillDomainService.Pass(entity);
                    if (handleResult == null)
                        return BillResultOutput.Failed("单据过账失败！");

                    return new BillResultOutput(handleResult);

                }
                catch (BillHandleResultException ex)
                {
                    return new BillResultOutput(ex.HandleResult);
                }
                catch (Exception ex)
                {
                    this.Logger.Log(LogLevel.Fatal, ex.Message, ex);
                    return BillResultOutput.Failed("单据过账失败！");
                }
            }

            return input.AsResult();
        }
    }
}
