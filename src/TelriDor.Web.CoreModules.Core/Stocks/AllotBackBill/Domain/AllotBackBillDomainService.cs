/*
 * Saves and posts allot-back bills, each call in its own database transaction. Save and Pass store
 * the entity in a property and open a DbContext from the factory. They then run SaveCore, PassCore
 * or both, and each of these builds a fresh validator and BaseDomainService on that same context.
 * SaveCore validates, writes the bill index through the Gp_UpdateStockIndex procedure and saves
 * attachments; PassCore runs the posting validation and then the GP_Post_Stock procedure. A
 * BillHandleResultException rolls back and is returned as the result, while any other exception
 * rolls back and propagates. LoadBill reads the header and detail rows with its own context and no
 * transaction.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Stocks.AllotBackBill.Validation;
using System;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotBackBill.Domain
{
    public class AllotBackBillDomainService : IAllotBackBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Set by Save and Pass to the context they create; SaveCore, PassCore and BillIndexSave
        /// read it, so they work only inside that using block.
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// The bill being processed; it is assigned at the start of Save or Pass, before any core
        /// step reads it.
        /// </summary>
        protected AllotBackBillEntity allotBackBillEntity { get; set; }
        protected IDbContextFactory DbContextFacotry { get; }

        protected BaseDomainService BaseUtil { get; set; }

        protected IAllotBackBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Defaults to the framework log; BillIndexSave writes the caught exception here before
        /// replacing it with a generic bill error.
        /// </summary>
        public ILogger Logger { get; set; } = FrameWorks.IocInstance.Log;

        public AllotBackBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(AllotBackBillEntity entity)
        {
            // A null entity throws before any context is created, so no transaction is opened.
            if (entity == null)
            {
                throw new NullReferenceException("AllotBackBillEntity");
            }
            allotBackBillEntity = entity;

            // The created context goes into both the local and the DbContext property; the using
            // disposes it when the block ends.
            using (var dbContext = DbContext = DbContextFacotry.Create())
            {
                try
                {
                    // The transaction begins before SaveCore, so the index procedure and the
                    // attachment save commit or roll back together.
                    DbContext.BeginTransaction();

                    SaveCore();

                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Validation and procedure failures from the core methods land here: the
                    // rollback undoes any partial writes, and the prepared result is returned
                    // instead of thrown.
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other failure is rolled back and rethrown to the caller.
                    DbContext.Rollback();
                    throw ex;
                }
            }

            // Reached only after Commit; BillNumberId is read back from the stored entity and the
            // message includes the bill code.
            return new BillHandleResult
            {
                BillNumberid = allotBackBillEntity.BillNumberId,
                Type = MsgType.Success,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
        }

        public BillHandleResult Pass(AllotBackBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            allotBackBillEntity = entity;

            using (var dbContext = DbContext = DbContextFacotry.Create())
            {
                try
                {
                    DbContext.BeginTransaction();

                    // When either price-limit setting is on, the bill is saved again in this
                    // transaction (validated, index rewritten, attachments saved) before posting;
                    // otherwise posting uses the rows already stored.
                    if (LimitSetting.LIMIT_PRICE_ALLOT_BILL || LimitSetting.LIMIT_PRICE_ALLOT_MODIFY)
                    {
                        SaveCore();
                    }

                    // Posting runs after any save, so GP_Post_Stock sees the rewritten index
                    // inside the same transaction.
                    PassCore();

                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    DbContext.Rollback();
                    throw ex;
                }
            }

            return new BillHandleResult
            {
                BillNumberid = allotBackBillEntity.BillNumberId,
                Type = MsgType.Success,
                Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// 保存单据核心操作
        /// </summary>
        private void SaveCore()
        {
            // The helper is bound to the current transaction's context, so it can only be built
            // after Save or Pass has set DbContext.
            BaseUtil = new BaseDomainService(DbContext);
            //数据验证
            Validator = new AllotBackBillDomainValidator(DbContext, allotBackBillEntity);
            // Validation runs before any write, so a failed check stops SaveCore before the index
            // or attachments are touched.
            Validator.ProcessValidation();

            //保存单据索引表
            BillIndexSave();

            //保存附件
            BaseUtil.SaveAnnex(allotBackBillEntity.BillType, allotBackBillEntity.FileIDList, allotBackBillEntity.BillNumberId);
        }

        /// <summary>
        /// 单据审核过账核心操作
        /// </summary>
        private void PassCore()
        {
            // Only the posting check runs here; the save-time checks run again only when Pass
            // called SaveCore first.
            Validator = new AllotBackBillDomainValidator(DbContext, allotBackBillEntity);
            Validator.PassProcessValidation();

            BaseUtil = new BaseDomainService(DbContext);

            #region 单据审核，执行存储过程中的操作

            // The defaults matter: if the procedure call throws, the catch raises an error before
            // the negative-return check is reached.
            int intReturn = 0;
            string strMsg = string.Empty;
            try
            {
                var param = new SqlDbParameters();
                // The poster is taken from the session user, not from any user field on the
                // entity.
                param.Add("@Poster", SessionManager.EID);
                param.Add("@intBillNumberID", allotBackBillEntity.BillNumberId);
                param.Add("@intBillType", (int)allotBackBillEntity.BillType);
                //输出参数
                param.Add("@intReturn", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                param.Add("@strMsg", string.Empty, System.Data.DbType.String, System.Data.ParameterDirection.Output);
                // Passing DbContext.Transaction makes the post part of the transaction that Pass
                // began.
                DbContext.Execute("GP_Post_Stock", param, DbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
                intReturn = param.Get<int>("@intReturn");
                strMsg = param.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Exceptions from the procedure call are converted through
                // BillHandleResultException, so Pass rolls back and returns a result for them.
                BillHandleResultException.ThrowError(true, ErrorType.Exception, ex);
            }

            // A negative code means failure. A non-empty procedure message is raised first;
            // otherwise a generic message carries the code, e.g. -3 ends in 【-3】.
            if (intReturn < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", intReturn));
            }

            #endregion 单据审核，执行存储过程中的操作
        }

        /// <summary>
        /// 保存单据索引表
        /// </summary>
        private void BillIndexSave()
        {
            int intReturn = 0;
            string strMsg = string.Empty;
            try
            {
                var param = new SqlDbParameters();
                param.Add("@BillNumberId", allotBackBillEntity.BillNumberId);
                param.Add("@BillDate", allotBackBillEntity.BillDate);
                param.Add("@BillCode", allotBackBillEntity.BillCode);
                param.Add("@BillType", allotBackBillEntity.BillType);
                param.Add("@EID", allotBackBillEntity.EID);
                param.Add("@KInID", allotBackBillEntity.KInID);
                param.Add("@KOutID", allotBackBillEntity.KOutID);
                param.Add("@DID", allotBackBillEntity.DID);
                param.Add("@SID", allotBackBillEntity.SID);
                // Reviser is the session user, whereas EID, KInID, KOutID, DID and SID come from
                // the entity.
                param.Add("@Reviser", SessionManager.EID);
                param.Add("@TotalMoney", allotBackBillEntity.TotalMoney);
                param.Add("@TotalQty", allotBackBillEntity.TotalQty);
                param.Add("@Period", allotBackBillEntity.Period);
                param.Add("@Explain", allotBackBillEntity.Explain);
                param.Add("@Comment", allotBackBillEntity.Comment);
                // IfAudit 0, ImportType -999 and IfCargo 0 are fixed values here and are not read
                // from the entity.
                param.Add("@IfAudit", 0);
                param.Add("@ImportType", -999);
                param.Add("@ATID", allotBackBillEntity.ATID);
                param.Add("@IfCargo", 0);
                //输出参数
                param.Add("@intReturn", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                param.Add("@strMsg", string.Empty, System.Data.DbType.String, System.Data.ParameterDirection.Output);
                // It runs on the caller's transaction, so a later failure, such as in the
                // attachment save or in posting, also rolls back the index write.
                DbContext.Execute("Gp_UpdateStockIndex", param, DbContext.Transaction, null, System.Data.CommandType.StoredProcedure);
                intReturn = param.Get<int>("@intReturn");
                strMsg = param.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // The original exception is logged here because the message raised below replaces
                // it.
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
            }

            // Same convention as posting: a negative code raises the procedure's message when
            // there is one, or a generic message ending in the code, e.g. 【-1】.
            if (intReturn < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, string.Format("系统更新单据索引失败，请确认后重试！【{0}】", intReturn));
            }
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public AllotBackBillOutputEntity LoadBill(long billNumberID)
        {
            AllotBackBillOutputEntity entity = new AllotBackBillOutputEntity();
            // Uses its own context without a transaction, separate from the DbContext property
            // used by Save and Pass.
            using (var dbContext = DbContextFacotry.Create())
            {
                var param = new SqlDbParameters();
                param.Add("@billNumberID", billNumberID);

                // Only the first header row is used. If there is none, MessageException is thrown
                // before the detail query runs.
                var headInfo = dbContext.Query<AllotBackBillOutputEntity>("[Web_Stat_StockBillIndexDraftQuery]", new { billNumberID = billNumberID }, null, true, null, System.Data.CommandType.StoredProcedure).FirstOrDefault();
                if (headInfo == null)
                {
                    throw new MessageException("单据不存在");
                }
                entity = headInfo;

                // Details come from a separate procedure and can be an empty list; they are
                // attached to the header entity that is returned.
                var lstDetails = dbContext.Query<AllotBackBillDetailOutputEntity>("Web_Query_AllotBackBillDetail", new { billNumberID = billNumberID }, null, true, null, System.Data.CommandType.StoredProcedure).ToList();
                entity.Details = lstDetails;
            }

            return entity;
        }
    }
}
