/*
 * Saves or posts an expense allocation bill inside a database transaction, using a context the
 * injected factory creates for each call. Save and Pass follow the same shape: reject a null
 * entity, open a context, begin a transaction, store the entity on the service, then commit. A
 * BillHandleResultException is rolled back and its own HandleResult is returned to the caller. Any
 * other exception is rolled back and rethrown. On success, the result is built after the context
 * is disposed, from the stored entity's BillNumberId.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseAllocateBill.Validation;
using System;

namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseAllocateBill.Domain
{
    /// <summary>
    /// Registered as transient, so each resolution gets its own instance. This matters because Save
    /// and Pass keep the current entity and context in instance properties.
    /// </summary>
    public class ExpenseAllocateBillDomainService : IExpenseAllocateBillDomainService, ITransientDependency
    {
        public ILogger Logger { get; set; } = IocInstance.Log;

        protected IDbContext IDbContext { get; set; }

        protected ExpenseAllocateBillEntity ExpenseAllocateBillEntity { get; set; }

        protected IDbContextFactory DbContextFacotry { get; }

        protected BaseDomainService BaseUtil { get; set; }

        protected IExpenseAllocateBillDomainValidator Validator { get; set; }

        public ExpenseAllocateBillDomainService(
            IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        public BillHandleResult Save(ExpenseAllocateBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            // The assignment stores the new context on IDbContext and also binds it to the using
            // variable. The context is therefore disposed when the block ends, whether the call
            // commits or returns early.
            using (IDbContext ctx = this.IDbContext = this.DbContextFacotry.Create())
            {
                ctx.BeginTransaction();
                try
                {
                    this.ExpenseAllocateBillEntity = entity;

                    ctx.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    //异常已有自己的message
                    ctx.Rollback();
                    // Returning from inside the using still disposes the context, and the success
                    // result below is never built.
                    return ex.HandleResult;
                }
                catch
                {
                    ctx.Rollback();
                    throw;
                }
            }

            BillHandleResult result = new BillHandleResult()
            {
                BillNumberid = this.ExpenseAllocateBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = "单据保存成功！",
            };
            return result;
        }

        public BillHandleResult Pass(ExpenseAllocateBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            using (IDbContext ctx = this.IDbContext = this.DbContextFacotry.Create())
            {
                ctx.BeginTransaction();
                try
                {
                    this.ExpenseAllocateBillEntity = entity;

                    ctx.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    //异常已有自己的message
                    ctx.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    ctx.Rollback();
                    throw;
                }
            }

            return new BillHandleResult
            {
                BillNumberid = this.ExpenseAllocateBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = "单据过账成功！",
            };
        }
    }
}
