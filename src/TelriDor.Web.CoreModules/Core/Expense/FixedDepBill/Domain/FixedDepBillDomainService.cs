/*
 * Saves or posts a department fixed expense bill within one transaction and returns a
 * BillHandleResult. Each call makes a new context from the factory, records the context and the
 * entity on the instance, and commits. A BillHandleResultException rolls back and returns the
 * result it holds. Any other exception rolls back and propagates. A committed call returns the
 * bill id and an OK message.
 */
using Galbenia.Dependency;
using System;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Expense.FixedDepBill.Validation;
using System.Transactions;
using TelriDor.DbConnection;
using System.Linq.Expressions;
using JalviTec.ORM;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Core.Expense.FixedDepBill.Domain
{
    /// <summary>
    /// 部门固定费用单的领域服务
    /// </summary>
    public class FixedDepBillDomainService : IFixedDepBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Refers to the context of the most recent call; that object is disposed when the using
        /// block ends.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// Holds the most recent entity; the success result takes BillNumberId from it.
        /// </summary>
        protected FixedDepBillEntity FixedDepBillEntity { get; set; }
        /// <summary>
        /// 数据访问对象的工厂接口
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Initialised to IocInstance.Log, replaceable through the public setter.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        protected IFixedDepBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Stores only the factory; each operation opens its own context from it.
        /// </summary>
        public FixedDepBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 部门固定费用单保存
        /// </summary>
        /// <returns></returns>
        public BillHandleResult Save(FixedDepBillEntity entity)
        {
            // A null argument throws before any context is created.
            if (entity == null) { throw new NullReferenceException("entity"); }

            // The context goes to both the property and the local, and the using disposes it on
            // all exit paths.
            using (IDbContext dbContext = this.IDbContext = DbContextFacotry.Create())
            {
                dbContext.BeginTransaction();
                try
                {
                    this.FixedDepBillEntity = entity;
                    // Commit is inside the try, so its own failure triggers a rollback as well.
                    dbContext.Commit();
                }
                catch (BillHandleResultException exp)
                {
                    // An expected business failure: undo the transaction and hand back the
                    // exception's result.
                    dbContext.Rollback();
                    return exp.HandleResult;
                }
                catch
                {
                    // Other errors are undone and rethrown as is.
                    dbContext.Rollback();
                    throw;
                }

                // Built only after a commit; e.g. BillNumberId 15 returns BillNumberid 15 with
                // MsgType.WithOk.
                return new BillHandleResult() { BillNumberid = this.FixedDepBillEntity.BillNumberId, Type = MsgType.WithOk, Message = "单据保存成功！" };
            }
        }

        /// <summary>
        /// Posting follows the Save flow exactly and differs only in its success message.
        /// </summary>
        public BillHandleResult Pass(FixedDepBillEntity entity)
        {
            if (entity == null) { throw new NullReferenceException("entity"); }

            using (IDbContext dbContext = this.IDbContext = DbContextFacotry.Create())
            {
                dbContext.BeginTransaction();
                try
                {
                    this.FixedDepBillEntity = entity;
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

                return new BillHandleResult() { BillNumberid = this.FixedDepBillEntity.BillNumberId, Type = MsgType.WithOk, Message = "单据过账成功！" };
            }
        }  
    }
}
