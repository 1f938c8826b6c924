/*
 * Saves and posts FixedDepBill documents by converting the incoming DTO to a FixedDepBillEntity
 * and handing it to the domain service, returning a BillResultOutput in every handled case. Save
 * and Pass differ only in the domain method they call and in their failure message. Each keeps the
 * same order: validity check, optional null-value handling on the DTO, mapping, domain call, then
 * result or failure.
 */
using System;
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Models;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Expense.FixedDepBill.Dtos;
using TelriDor.Web.CoreModules.Application.Expense.FixedDepBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Expense.FixedDepBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.Languages;

namespace TelriDor.Web.CoreModules.Application.Expense.FixedDepBill
{
    /// <summary>
    /// 固定费用单主程序服务
    /// </summary>
    public class FixedDepBillAppService : IFixedDepBillAppService, ITransientDependency
    {
        /// <summary>
        /// 固定费用单领域服务
        /// </summary>
        public IFixedDepBillDomainService FixedDepBillDomainService { get;}
        /// <summary>
        /// 公共计算程序
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }
        /// <summary>
        /// 日志生成器
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// Automapper
        /// </summary>
        public ICreateMapper mapper { get; set; }
        /// <summary>
        /// 单据空值处理器
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }


        /// <summary>
        /// 构造
        /// </summary>
        public FixedDepBillAppService(IFixedDepBillDomainService fixedDepBillDomainService, IPublicAppCaculator publicAppCaculator,ICreateMapper mapper)
        {
            // Logger starts as IocInstance.Log and ValueHandler starts null; both, like mapper,
            // can be replaced through public setters after construction.
            this.FixedDepBillDomainService = fixedDepBillDomainService;
            this.PublicAppCaculator = publicAppCaculator;
            this.mapper = mapper;
        }

        /// <summary>
        /// 单据保存
        /// </summary>
        /// <param name="input">单据DTO</param>
        public BillResultOutput Save(FixedDepBillInput input)
        {
            // An invalid DTO turns into a result through its own AsResult, with no mapping or
            // domain call; a null DTO throws here, outside the try.
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                ValueHandler?.HandleObject(input);

                var entity = mapper.Map<FixedDepBillEntity>(input);

                // The domain service decides the outcome; a BillHandleResultException from it is
                // caught below and its HandleResult is returned.
                var hanldeResult = FixedDepBillDomainService.Save(entity);

                if (hanldeResult != null)
                {
                    return new BillResultOutput(hanldeResult);
                }
                // A null domain result gives the same message the general catch uses, so callers
                // cannot tell the two apart.
                return BillResultOutput.Failed("单据保存失败！");
            }
            catch (BillHandleResultException ex)
            {
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Only this path logs, and the exception itself is not rethrown.
                Logger.Log(LogLevel.Error, ex.Message, ex);
                return BillResultOutput.Failed("单据保存失败！");
            }
        }

        /// <summary>
        /// 单据过账
        /// </summary>
        /// <param name="input">单据DTO</param>
        public BillResultOutput Pass(FixedDepBillInput input)
        {
            // Posting checks validity the same way, so an invalid DTO is never posted.
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                ValueHandler?.HandleObject(input);

                var entity = mapper.Map<FixedDepBillEntity>(input);

                // A null result from Pass falls through to the fixed posting-failure message.
                var hanldeResult = FixedDepBillDomainService.Pass(entity);

                if (hanldeResult != null)
                {
                    return new BillResultOutput(hanldeResult);
                }
                return BillResultOutput.Failed("单据过账失败！");
            }
            catch (BillHandleResultException ex)
            {
                // This is returned without logging, unlike the general catch below, which must
                // stay after this one.
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Error, ex.Message, ex);
                return BillResultOutput.Failed("单据过账失败！");
            }
        }
    }
}
