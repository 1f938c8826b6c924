/*
 * Runs each price-rule repository operation (load, delete, save, update, Vaild, Vitiat) in its own
 * database transaction. Every method follows the same order: it creates a context from the
 * factory, begins a transaction, builds a repository bound to that context, makes one repository
 * call, then commits. On any exception it rolls back and rethrows a plain Exception that carries
 * only the message. The context and repository are kept in instance members that each call
 * overwrites, and the using block disposes the context when the call ends.
 */
using System;
using System.Transactions;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.PriceInfo;
using TelriDor.Web.BasicConfigModules.Domain.Model.PriceInfo;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.PriceInfo
{
    /// <summary>
    /// 价格规则领域服务类
    /// </summary>
    public class ComplexRuleForPriceDomainService : IComplexRuleForPriceDomainService, ITransientDependency
    {
        /// <summary>
        /// Replaced at the start of every method with a repository bound to that call's context, so
        /// it never outlives one transaction.
        /// </summary>
        private IComplexRuleForPriceRepository _complexRuleForPriceRepository;
        /// <summary>
        /// Defaults to IocInstance.Log but can be replaced through the setter.
        /// </summary>
        public TelriDor.ILogger Logger { set; get; } = IocInstance.Log;
        /// <summary>
        /// Injected once; every method asks it for a fresh context rather than reusing one.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Reassigned by each method's using statement, so after a call returns it still points at
        /// a disposed context.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        public ComplexRuleForPriceDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }
        /// <summary>
        /// 读取单据
        /// </summary>
        /// <param name="billnumberid">单据ID</param>
        /// <returns></returns>
        public ComplexRuleForPriceEntity LoadBill(long billnumberid)
        {
            // A read that still opens a transaction; a missing bill is reported as deleted and
            // rolled back.
            using (IDbContext = DbContextFacotry.Create())
            {
                // Every path below ends in either Commit or Rollback, so this transaction never
                // stays open when the using block disposes the context.
                IDbContext.BeginTransaction();
                try
                {
                    // The repository gets both the open context, for work inside this transaction,
                    // and the factory itself.
                    _complexRuleForPriceRepository = new ComplexRuleForPriceRepository(IDbContext, DbContextFacotry);
                    var entity = _complexRuleForPriceRepository.LoadBill(billnumberid);
                    if (entity == null)
                    {
                        throw new Exception("当前价格规则已被删除");
                    }
                    // Reached only when the bill exists, so a found bill is the only outcome that
                    // commits.
                    IDbContext.Commit();
                    return entity;
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    // Wrapping in a new Exception keeps only the message, so callers cannot tell a
                    // missing bill from a database error by type.
                    throw new Exception(ex.Message);
                }
            }
        }
        /// <summary>
        /// 删除单据
        /// </summary>
        /// <param name="inEntity">单据ID</param>
        /// <returns></returns>
        public int Delete(int inEntity)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    _complexRuleForPriceRepository = new ComplexRuleForPriceRepository(IDbContext, DbContextFacotry);
                    // Commit comes after the delete call, so if the commit fails the catch still
                    // rolls back and the result is never returned.
                    var data = _complexRuleForPriceRepository.Delete(inEntity);
                    IDbContext.Commit();
                    return data;
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    // Rethrown after Rollback, so the caller sees the error only once the
                    // transaction has been undone.
                    throw new Exception(ex.Message);
                }
            }
        }
        /// <summary>
        /// 添加单据
        /// </summary>
        /// <param name="entity">价格规则实体</param>
        /// <returns></returns>
        public BillHandleResult Save(ComplexRuleForPriceEntity entity)
        {
            // Assigned only when the save commits; any failure throws before the result is built.
            int BillId;

            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    _complexRuleForPriceRepository = new ComplexRuleForPriceRepository(IDbContext, DbContextFacotry);
                    // The int returned by SavePriceRule becomes the ID in the result built below.
                    BillId = _complexRuleForPriceRepository.SavePriceRule(entity);
                    IDbContext.Commit();
                }
                catch (Exception exception)
                {
                    // Rollback must run inside the using block, before the context is disposed.
                    IDbContext.Rollback();
                    throw new Exception(exception.Message);
                }
            }
            // Built only after the context is disposed. The message depends on entity.Flag: a Flag
            // of 1 yields "审核成功！", and any other value, such as 0, yields "保存成功！".
            return new BillHandleResult
            {
                Type = MsgType.WithOk,
                Message = entity.Flag == 1 ? "审核成功！" : "保存成功！",
                ID = BillId,
            };
        }
        /// <summary>
        /// 修改单据
        /// </summary>
        /// <param name="entity">价格规则实体</param>
        /// <returns></returns>
        public BillHandleResult Update(ComplexRuleForPriceEntity entity)
        {
            // Like in Save, this is assigned only when the update commits.
            int BillId;
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    _complexRuleForPriceRepository = new ComplexRuleForPriceRepository(IDbContext, DbContextFacotry);
                    // The int returned by UpdatePriceRule becomes the ID in the result.
                    BillId = _complexRuleForPriceRepository.UpdatePriceRule(entity);
                    IDbContext.Commit();
                }
                catch (Exception exception)
                {
                    IDbContext.Rollback();
                    throw new Exception(exception.Message);
                }
            }
            // Unlike Save, the message does not look at entity.Flag, so it is "保存成功！" whatever the
            // entity's Flag holds.
            return new BillHandleResult
            {
                Type = MsgType.WithOk,
                Message = "保存成功！",
                ID = BillId,

            };
        }
        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="inEntity">单据ID</param>
        /// <returns></returns>
        public int Vaild(int inEntity)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                // Same transaction pattern as Delete; the only difference is the repository call.
                IDbContext.BeginTransaction();
                try
                {
                    _complexRuleForPriceRepository = new ComplexRuleForPriceRepository(IDbContext, DbContextFacotry);
                    // The value from the repository is returned unchanged after commit.
                    var data = _complexRuleForPriceRepository.Vaild(inEntity);
                    IDbContext.Commit();
                    return data;
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    throw new Exception(ex.Message);
                }
            }
        }
        /// <summary>
        /// 作废单据
        /// </summary>
        /// <param name="inEntity">单据ID</param>
        /// <returns></returns>
        public int Vitiat(int inEntity)
        {
            using (IDbContext = DbContextFacotry.Create())
            {
                // If Vitiat or the commit throws, the catch below rolls back before the exception
                // leaves the method.
                IDbContext.BeginTransaction();
                try
                {
                    _complexRuleForPriceRepository = new ComplexRuleForPriceRepository(IDbContext, DbContextFacotry);
                    // Voiding runs in its own transaction and is rolled back as a whole on any
                    // error.
                    var data = _complexRuleForPriceRepository.Vitiat(inEntity);
                    IDbContext.Commit();
                    return data;
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    throw new Exception(ex.Message);
                }
            }
        }
    }
}
