/*
 * Saves and posts expense allocation bills: each call turns the incoming DTO into an
 * ExpenseAllocateBillEntity and hands it to the domain service, and the outcome comes back as a
 * BillResultOutput rather than an exception. Save and Pass run the same steps in the same order:
 * validity check, optional null-value handling, mapping, then the domain call. Only injected
 * dependencies are kept, so calls share no state.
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
using TelriDor.Web.CoreModules.Application.Expense.ExpenseAllocateBill.Dtos;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseAllocateBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseAllocateBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.Languages;

namespace TelriDor.Web.CoreModules.Application.Expense.ExpenseAllocateBill
{
    /// <summary>
    /// 费用分摊单主程序服务
    /// </summary>
    public class ExpenseAllocateBillAppService : IExpenseAllocateBillAppService, ITransientDependency
    {
        /// <summary>
        /// 费用分摊单领域服务
        /// </summary>
        public IExpenseAllocateBillDomainService ExpenseAllocateBillDomainService { get;}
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
        public ExpenseAllocateBillAppService(IExpenseAllocateBillDomainService expenseAllocateBillDomainService, IPublicAppCaculator publicAppCaculator,ICreateMapper mapper)
        {
            // Only these three members are set here; Logger defaults to IocInstance.Log, and
            // ValueHandler stays null unless it is assigned from outside.
            this.ExpenseAllocateBillDomainService = expenseAllocateBillDomainService;
            this.PublicAppCaculator = publicAppCaculator;
            this.mapper = mapper;
        }

        /// <summary>
        /// 单据保存
        /// </summary>
        /// <param name="input">单据DTO</param>
        public BillResultOutput Save(ExpenseAllocateBillInput input)
        {
            // An invalid DTO returns its own validation result before the try, so nothing is
            // mapped or saved; a null input throws here instead of becoming a failed result.
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                // Runs before mapping so the entity is built from the handled values; it is
                // skipped when no handler is set.
                ValueHandler?.HandleObject(input);

                var entity = mapper.Map<ExpenseAllocateBillEntity>(input);

                var hanldeResult = ExpenseAllocateBillDomainService.Save(entity);

                if (hanldeResult != null)
                {
                    return new BillResultOutput(hanldeResult);
                }
                return BillResultOutput.Failed("单据保存失败！");
            }
            catch (BillHandleResultException ex)
            {
                // Domain failures carried by this exception are returned as their own result
                // without logging; this catch has to come before the general one, which C# would
                // otherwise reject.
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Any other exception, mapping errors included, is logged at Error level and
                // replaced by the same fixed message as a null domain result.
                Logger.Log(LogLevel.Error, ex.Message, ex);
                return BillResultOutput.Failed("单据保存失败！");
            }
        }

        /// <summary>
        /// 单据过账
        /// </summary>
        /// <param name="input">单据DTO</param>
        public BillResultOutput Pass(ExpenseAllocateBillInput input)
        {
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                ValueHandler?.HandleObject(input);

                var entity = mapper.Map<ExpenseAllocateBillEntity>(input);

                // Posting differs from Save only in this call and in the failure message; a null
                // result here also counts as failure.
                var hanldeResult = ExpenseAllocateBillDomainService.Pass(entity);

                if (hanldeResult != null)
                {
                    return new BillResultOutput(hanldeResult);
                }
                return BillResultOutput.Failed("单据过账失败！");
            }
            catch (BillHandleResultException ex)
            {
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
