/*
 * Saves and passes expense allocation bills inside a database transaction and reports the outcome
 * as a BillHandleResult. Each of the two public methods rejects a null entity, opens a fresh
 * context from the injected factory, begins a transaction, stores the entity on the instance,
 * commits, and builds a success message that carries the bill ID. A BillHandleResultException
 * rolls the transaction back and its HandleResult becomes the return value, while any other
 * exception rolls back and propagates. The DbContext and ExpenseAllocateBillEntity properties are
 * per-call state that each call overwrites, so one instance should not serve two calls at once.
 */
using System;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Billings.Exceptions;

using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Factory;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseAllocateBill.Validation;

namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseAllocateBill.Domain
{
      /// <summary>
      /// The factory is the only constructor dependency: the context is created per call rather
      /// than injected, and Logger defaults to IocInstance.Log unless it is replaced.
      /// </summary>
      public class ExpenseAllocateBillDomainService : IExpenseAllocateBillDomainService, ITransientDependency
      {
            /// <summary>
            /// 数据库连接
            /// </summary>
            protected DbContext DbContext { get; set; }

            /// <summary>
            /// 费用分摊单实体
            /// </summary>
            protected ExpenseAllocateBillEntity ExpenseAllocateBillEntity { get; set; }

            /// <summary>
            /// 数据操作上下文工厂
            /// </summary>
            protected IDbContextFactory DbContextFacotry { get; }

            /// <summary>
            /// 域服务工具类
            /// </summary>
            protected BaseDomainService BaseUtil { get; set; }

            /// <summary>
            /// 费用分摊单校验对象
            /// </summary>
            protected IExpenseAllocateBillDomainValidator Validator { get; set; }

            /// <summary>
            /// 日志对象
            /// </summary>
            public ILogger Logger { get; set; } = IocInstance.Log;

            #region 构造函数
            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="dbContextFacotry">数据操作上下文工厂</param>
            public ExpenseAllocateBillDomainService(IDbContextFactory dbContextFacotry)
            {
                  DbContextFacotry = dbContextFacotry;
            }
            #endregion

            #region 功能方法

            /// <summary>
            /// 保存费用分摊单
            /// </summary>
            /// <param name="entity">实体</param>
            /// <returns>处理结果</returns>

            public BillHandleResult Save(ExpenseAllocateBillEntity entity)
            {
                  // A null entity is rejected before any connection is opened, so there is no
                  // transaction to roll back; the thrown message is the literal text "entity".
                  if (entity == null)
                  {
                        throw new NullReferenceException("entity");
                  }

                  // 打开数据库连接
                  using (DbContext = DbContextFacotry.Create(""))
                  {
                        // 开启事务
                        DbContext.BeginTransaction();

                        // Everything between BeginTransaction and Commit is covered, so a failure
                        // before Commit is rolled back by one of the two handlers below.
                        try
                        {
                              // The entity is stored on the instance so that the success result
                              // built after the try block can read its BillNumberId.
                              ExpenseAllocateBillEntity = entity;

                              //提交更改
                              DbContext.Commit();
                        }
                        catch (BillHandleResultException ex)
                        {
                              // A bill-rule failure is expected here: the transaction is undone
                              // and the exception's HandleResult is returned to the caller instead
                              // of being thrown.
                              DbContext.Rollback();
                              return ex.HandleResult;
                        }
                        catch
                        {
                              DbContext.Rollback();
                              // A bare throw keeps the original stack trace after the rollback.
                              throw;
                        }

                        // The result is built inside the using block, so the context is disposed
                        // only after it exists; the ID is the one the entity carried when it was
                        // passed in.
                        return new BillHandleResult
                        {
                              BillNumberid = this.ExpenseAllocateBillEntity.BillNumberId,
                              Type = MsgType.Info,
                              Message = "单据保存成功！"
                        };
                  }
            }

            /// <summary>
            /// 分摊单过账处理
            /// </summary>
            /// <param name="entity">分摊单实体</param>
            /// <returns>处理结果</returns>
            public BillHandleResult Pass(ExpenseAllocateBillEntity entity)
            {
                  // Pass follows the same flow as Save, and only the success message differs.
                  if (entity == null)
                  {
                        throw new NullReferenceException("entity");
                  }

                  // 打开数据库连接
                  using (DbContext = DbContextFacotry.Create(""))
                  {
                        // 开启事务
                        DbContext.BeginTransaction();

                        try
                        {
                              ExpenseAllocateBillEntity = entity;

                              //提交更改
                              DbContext.Commit();
                        }
                        catch (BillHandleResultException ex)
                        {
                              DbContext.Rollback();
                              return ex.HandleResult;
                        }
                        catch
                        {
                              DbContext.Rollback();
                              throw;
                        }

                        // This result is returned only when Commit succeeded, because a rule
                        // failure returns earlier from the catch.
                        return new BillHandleResult
                        {
                              BillNumberid = this.ExpenseAllocateBillEntity.BillNumberId,
                              Type = MsgType.Info,
                              Message = "单据过账成功！"
                        };
                  }
            }
            #endregion
      }
}
