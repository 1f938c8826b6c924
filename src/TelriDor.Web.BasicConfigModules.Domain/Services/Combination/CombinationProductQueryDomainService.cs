/*
 * Sets and clears flags on combination product templates in Mo_CombinProduct for a list of
 * template IDs passed as one string. Start and stop both go through one private helper that writes
 * the Deleted column, audit and reverse audit write IfAudit directly, and delete hands the list to
 * a stored procedure. Every operation opens its own context from the factory and disposes it at
 * the end, with no transaction spanning calls. Database failures are logged and then passed to
 * BillHandleResultException.ThrowError with a Chinese message, instead of surfacing the raw
 * exception.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Services.Combination;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.Combination
{
    /// <summary>
    /// 组合品模板查询领域服务
    /// </summary>
    public class CombinationProductQueryDomainService : ICombinationProductQueryDomainService, ITransientDependency
    {
        /// <summary>
        /// 获取或设置日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Factory supplied by the constructor; each method creates a fresh context from it inside
        /// a using block.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        protected IDbContext IDbContext { get; set; }

        public CombinationProductQueryDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 批量停用
        /// </summary>
        public void CombinationProductBatchStop(string ids)
        {
            // Null and empty strings are both rejected before any database work, and the exception
            // carries only the text "ids".
            if (string.IsNullOrEmpty(ids))
            {
                throw new NullReferenceException("ids");
            }
            // Stop writes Deleted = 1, as a stopped record is marked elsewhere, and start writes
            // 0 back.
            CombinationProductBatchChange(ids, 1);
        }
        /// <summary>
        /// 批量启用
        /// </summary>
        public void CombinationProductBatchStart(string ids)
        {
            if (string.IsNullOrEmpty(ids))
            {
                throw new NullReferenceException("ids");
            }
            CombinationProductBatchChange(ids, 0);
        }

        /// <summary>
        /// 批量删除
        /// <param name="ids">删除的组合品模板编号</param>
        /// </summary>
        /// <returns>返回大于0则删除成功，其他则删除失败</returns>
        public int CombinationProductBatchDelete(string ids)
        {
            // Stays 0 if Execute throws, so the catch path can only ever return 0.
            int retValue = 0;
            using (IDbContext context = this.DbContextFacotry.Create())
            {
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@CombinModelIDs", ids);
                    // @returnValue is registered as an Int32 output parameter, but the caller
                    // receives the value Execute returns, not this parameter.
                    param.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                    // The whole ID string goes to the stored procedure
                    // GP_CombinationProduct_Delete as @CombinModelIDs, with no null or empty check
                    // in this method.
                    retValue = context.Execute("GP_CombinationProduct_Delete", param, commandType: CommandType.StoredProcedure);
                    return retValue;
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    // If ThrowError returns instead of throwing, the caller sees 0, because
                    // retValue was never assigned from a successful Execute.
                    BillHandleResultException.ThrowError(isThrowError: true, message: "组合品模板删除失败！");
                    return retValue;
                }
            }
        }

        /// <summary>
        /// 批量审核
        /// </summary>
        /// <returns>返回大于0则审核成功，其他则审核失败</returns>
        public int CombinationProductBatchAudit(string ids)
        {
            int retValue = 0;
            using (IDbContext context = this.DbContextFacotry.Create())
            {
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@CombinModelIDs", ids);

                    // The ID list is matched against CombinModelID through f_split with ',' as the
                    // separator; Execute's value is returned as is, so a caller reads greater than
                    // 0 as success.
                    retValue = context.Execute(@"UPDATE Mo_CombinProduct SET IfAudit=1 WHERE CombinModelID IN (select * from f_split(@CombinModelIDs,','))", param, commandType: CommandType.Text);
                    return retValue;
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(isThrowError: true, message: "组合品模板批量审核失败！");
                    return retValue;
                }
            }
        }

        /// <summary>
        /// 批量反审核
        /// </summary>
        /// <returns>返回大于0则反审核成功，其他则反审核失败</returns>
        public int CombinationProductBatchReverseAudit(string ids)
        {
            int retValue = 0;
            using (IDbContext context = this.DbContextFacotry.Create())
            {
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@CombinModelIDs", ids);
                    // Same row selection as the audit update, but sets IfAudit back to 0.
                    retValue = context.Execute(@"UPDATE Mo_CombinProduct SET IfAudit=0 WHERE CombinModelID IN (select * from f_split(@CombinModelIDs,','))", param, commandType: CommandType.Text);
                    return retValue;
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(isThrowError: true, message: "组合品模板批量反审核失败！");
                    return retValue;
                }
            }
        }


        /// <summary>
        /// 批量启用、停用组合品模板
        /// </summary>
        private void CombinationProductBatchChange(string ids, int Deleted)
        {
            // Shared by start and stop, which have already rejected null or empty ids.
            using (IDbContext context = this.DbContextFacotry.Create())
            {
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@CombinModelIDs", ids);
                    // Written exactly as given, 1 from stop and 0 from start.
                    param.Add("@Deleted", Deleted);

                    // Selects column a from dbo.f_split, while the audit queries select * from
                    // f_split; Execute's result is not used, so the method reports nothing about
                    // how many rows changed.
                    context.Execute(@"
                        UPDATE Mo_CombinProduct
                        SET Deleted=@Deleted
                        WHERE CombinModelID IN (select a from dbo.f_split(@CombinModelIDs,','))
                    ", @param, commandType: CommandType.Text);

                    return;
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    // Start and stop failures share this one message, so the message alone does
                    // not tell which of them failed.
                    BillHandleResultException.ThrowError(isThrowError: true, message: "批量启用、停用失败！");
                    return;
                }
            }
        }



    }
}
