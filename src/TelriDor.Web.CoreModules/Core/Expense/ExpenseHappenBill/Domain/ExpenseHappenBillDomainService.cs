/*
 * Runs a save or a post of an expense bill inside one database transaction and turns the outcome
 * into a BillHandleResult. Each call creates a fresh context from the factory, stores the context
 * and the entity in this instance's properties, and commits. On success it returns the bill's id
 * with a success message. A BillHandleResultException is rolled back and its carried result is
 * returned instead. Any other exception is rolled back and rethrown.
 */
using Galbenia.Dependency;
using System;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseHappenBill.Validation;
using System.Transactions;
using TelriDor.DbConnection;
using System.Linq.Expressions;
using JalviTec.ORM;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseHappenBill.Domain
{
    /// <summary>
    /// 支用费用单的领域服务
    /// </summary>
    public class ExpenseHappenBillDomainService : IExpenseHappenBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Holds the context of the latest Save or Pass call. It is the same object as the using
        /// variable, so it is disposed when that call ends.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// Holds the entity of the latest call; the success result reads BillNumberId from here,
        /// not from the argument.
        /// </summary>
        protected ExpenseHappenBillEntity ExpenseHappenBillEntity { get; set; }
        /// <summary>
        /// 数据访问对象的工厂接口
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Starts as IocInstance.Log but has a public setter, so it can be replaced after
        /// construction.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        protected IExpenseHappenBillDomainValidator Validator { get; set; }

        /// <summary>
        /// The factory is the only dependency passed in; every Save or Pass call creates its own
        /// context from it.
        /// </summary>
        public ExpenseHappenBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 支用费用单保存
        /// </summary>
        /// <returns></returns>
        public BillHandleResult Save(ExpenseHappenBillEntity entity)
        {
            // A null entity is rejected before any context is opened, so no transaction is started
            // for it.
            if (entity == null) { throw new NullReferenceException("entity"); }

            // Assigning inside the using header keeps the property and the local on one context,
            // and disposal covers every return path of the block.
            using (IDbContext dbContext = this.IDbContext = DbContextFacotry.Create())
            {
                dbContext.BeginTransaction();
                try
                {
                    this.ExpenseHappenBillEntity = entity;
                    // Commit sits inside the try, so a commit that throws is rolled back by the
                    // handlers below.
                    dbContext.Commit();
                }
                catch (BillHandleResultException exp)
                {
                    // This exception is an expected outcome: the work is undone and the result it
                    // carries goes back to the caller in place of the exception.
                    dbContext.Rollback();
                    return exp.HandleResult;
                }
                catch
                {
                    // Any other failure is undone, and the bare throw rethrows it with its
                    // original stack trace.
                    dbContext.Rollback();
                    throw;
                }

                // Reached only after a commit: an entity with BillNumberId 42 yields BillNumberid
                // 42, MsgType.WithOk and the save message.
                return new BillHandleResult() { BillNumberid = this.ExpenseHappenBillEntity.BillNumberId, Type = MsgType.WithOk, Message = "单据保存成功！" };
            }
        }

        /// <summary>
        /// Posting uses the same transaction, rollback and result pattern as Save; only the success
        /// message differs.
        /// </summary>
        public BillHandleResult Pass(ExpenseHappenBillEntity entity)
        {
            if (entity == null) { throw new NullReferenceException("entity"); }

            using (IDbContext dbContext = this.IDbContext = DbContextFacotry.Create())
            {
                dbContext.BeginTransaction();
                try
                {
                    this.ExpenseHappenBillEntity = entity;
                    dbContext.Commit();
                }
                catch (BillHandleResultException exp)
                {
                    dbContext.Rollback();
                    return exp.HandleResult;
                }
                catch
                {
                    dbContext.Rollback();
                    throw;
                }

                return new BillHandleResult() { BillNumberid = this.ExpenseHappenBillEntity.BillNumberId, Type = MsgType.WithOk, Message = "单据过账成功！" };
            }
        }
    }
}
