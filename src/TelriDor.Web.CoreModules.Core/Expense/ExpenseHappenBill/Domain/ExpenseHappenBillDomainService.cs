/*
 * Runs save and post (Pass) requests for an expense-happen bill, each inside its own database
 * transaction. Save and Pass follow the same path: they reject a null entity, create a context
 * from the injected factory, begin a transaction, hold the entity on the instance, commit, and
 * report success with the bill's BillNumberId. A BillHandleResultException raised inside the
 * transaction is rolled back and turned into the result it carries. Any other exception is rolled
 * back and rethrown.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseHappenBill.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;

namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseHappenBill.Domain
{
    /// <summary>
    /// ExpenseHappenBill 作为领域对象，需要做的领域业务服务如下
    ///     1、保存
    ///     2、过账
    /// </summary>
    public class ExpenseHappenBillDomainService: IExpenseHappenBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 领域模型的上下文
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 费用发生单 类型
        /// </summary>
        protected ExpenseHappenBillEntity ExpenseHappenBillEntity { get; set; }

        /// <summary>
        /// Set once by the constructor; every Save or Pass call asks it for a new context, which is
        /// disposed when that call ends.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        protected BaseDomainService BaseUtil { get; set; }

        protected IExpenseHappenBillDomainValidator Validator { get; set; }    

        /// <summary>
        /// Starts as the shared IocInstance.Log logger, but the public setter lets a caller swap it
        /// after construction.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// ExpenseHappenBill 
        /// </summary>
        /// <param name="dbContextFacotry"></param>
        public ExpenseHappenBillDomainService(
            IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <returns></returns>
        public BillHandleResult Save(ExpenseHappenBillEntity entity)
        {
            // A null entity is rejected before any context exists, so no transaction is opened for
            // it.
            if (entity == null)
            {
                throw new System.NullReferenceException(nameof(entity));
            }

            // The created context is kept in the DbContext property and disposed when this block
            // ends, including on the early return from the BillHandleResultException handler.
            using (this.DbContext = this.DbContextFacotry.Create())
            {
                this.DbContext.BeginTransaction();
                try
                {
                    this.ExpenseHappenBillEntity = entity;
                    // Commit is reached only if nothing above threw; once it returns, control
                    // falls through to the success result.
                    this.DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    this.DbContext.Rollback();
                    // After the rollback, the exception's own HandleResult goes back to the caller
                    // as an ordinary return value, so this failure never escapes as an exception.
                    return ex.HandleResult;
                }
                catch
                {
                    this.DbContext.Rollback();
                    // Every other exception is rolled back, then rethrown with its original stack.
                    throw;
                }

                // Built only after a successful commit, with the id read back from the caller's
                // entity: an entity with BillNumberId 42 yields BillNumberid 42 and Type Success.
                return new BillHandleResult()
                {
                    BillNumberid = this.ExpenseHappenBillEntity.BillNumberId,
                    Type = MsgType.Success,
                    Message = $"单据保存成功！"
                };
            }
        }

        /// <summary>
        /// 费用发生单 审核完成的单据可进行过账操作
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Pass(ExpenseHappenBillEntity entity)
        {
            if (entity == null)
            {
                throw new System.NullReferenceException(nameof(entity));
            }
            // Same transaction pattern as Save; only the success message differs.
            using (this.DbContext = this.DbContextFacotry.Create())
            {
                this.DbContext.BeginTransaction();
                try
                {
                    this.ExpenseHappenBillEntity = entity;
                    this.DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    this.DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    this.DbContext.Rollback();
                    throw;
                }

                return new BillHandleResult()
                {
                    BillNumberid = this.ExpenseHappenBillEntity.BillNumberId,
                    Type = MsgType.Success,
                    Message = $"单据过账成功！"
                };
            }
        }
    }

    /// <summary>
    /// Carries only the bill id that Save and Pass copy into their success result.
    /// </summary>
    public class ExpenseHappenBillEntity
    {
        public long BillNumberId { get; set; }  
    }
}
