/*
 * Saves, posts and re-settles receipt ("gathering") bills, and loads a saved draft with its
 * settlement details, all through stored procedures on a database context. Save and Pass first ask
 * the auditing provider for the bill's audit status and refuse bills under audit. They then run
 * SaveCore inside a transaction and hand the bill to the provider's Verify step, which decides
 * whether the bill goes to audit, is complete, or has its audit status reset to not started.
 * PassReBalance and DeleteProcess reverse the existing settlement and, for PassReBalance, write a
 * new one. The public methods keep the current bill, the open DbContext, BaseUtil and Validator in
 * instance properties that every private helper reads, so each public call must assign them before
 * any helper runs, and one instance should serve one call at a time.
 */
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Core.Arap.Balance;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using TelriDor.Web.Config;
using System.Data;
using Galbenia.Dependency;
using System.Linq;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain
{
    /// <summary>
    /// Marked as a transient dependency. Because the per-call state lives in properties, every
    /// public method reassigns gatheringBillEntity and, where it writes, DbContext before it calls
    /// a helper.
    /// </summary>
    public class GatheringBillDomainService : IGatheringBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Created fresh in SaveCore, PassCore, PassReBalance and DeleteProcess over the current
        /// DbContext and bill, so it always checks the bill that is being processed.
        /// </summary>
        protected TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Validation.IGatheringBillDomainValidator Validator { get; set; }
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// Rebuilt over the current DbContext before use. It provides the status check, annex,
        /// multi-attribute, custom-column and code-seed writes.
        /// </summary>
        protected TelriDor.Web.CoreModules.Core.Common.Domain.BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// Holds the transactional context opened by the public methods. Every helper runs its
        /// statements through this property with DbContext.Transaction, so all helper writes share
        /// one transaction.
        /// </summary>
        protected TelriDor.DbConnection.DbContext DbContext { get; set; }
        /// <summary>
        /// The bill being processed. Helpers read it and also change it: BillIndexSave writes back
        /// a new BillNumberId, and BalanceProcessLogSave rewrites detail OrderBillNumberID values.
        /// </summary>
        protected GatheringBillEntity gatheringBillEntity { get; set; }
        /// <summary>
        /// Factory for every connection opened here. Status queries, audit updates and currency
        /// lookups use their own short-lived contexts, outside the main transaction.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        public GatheringBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// Saves a bill as a draft. Status check first, then SaveCore in a transaction, then audit
        /// verification after the commit. Returns an error result for a bill under audit or already
        /// approved, and returns a normal or complete result otherwise. Failures are returned as
        /// results only when they arrive as BillHandleResultException. Any other exception is
        /// rethrown after rollback.
        /// </summary>
        public BillHandleResult Save(GatheringBillEntity entity)
        {
            if (entity == null) throw new NullReferenceException("entity");
            // Stored before any other step because SaveCore and its helpers read the bill only
            // from this property.
            gatheringBillEntity = entity;

            #region 引入审核
            // The provider is resolved once and reused for the status query, Verify and the status
            // update below.
            IBillAuditingProvider provider = IocInstance.Resolve<IBillAuditingProvider>();//获取审核实例

            // This context only reads the status and is disposed before the save transaction
            // opens, so the status read is not part of that transaction.
            using (var dbContext = DbContextFacotry.Create())
            {
                //查询单据审核状态
                IfAuditStatus result = provider.QueryBillStatus(dbContext, new QueryBillStatusDto
                {
                    BillnumberID = gatheringBillEntity.BillNumberId,
                    BillType = gatheringBillEntity.BillType
                });
                // A bill whose audit has not started or has stopped is written back as DoneAudit,
                // which BillIndexSave then sends as @IfAudit. Any other status is kept as
                // returned.
                if (result == IfAuditStatus.NoStart || result == IfAuditStatus.Stopped)
                {//转为可编辑的
                    gatheringBillEntity.IfAudit = IfAuditStatus.DoneAudit;
                }
                else
                {
                    gatheringBillEntity.IfAudit = result;
                }

                //----如果单据是审核中则不能保存
                if (result == IfAuditStatus.WaitingAudit || result == IfAuditStatus.Auditing)
                {
                    // WaitingAudit and Auditing both block the save before anything is written.
                    return new BillHandleResult { BillNumberid = gatheringBillEntity.BillNumberId, Type = MsgType.Error, Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", gatheringBillEntity.BillCode) };
                }
                //---如果是审核完成的单据，不能保存
                if (result == IfAuditStatus.Complete)
                {
                    // An approved (Complete) bill cannot be re-saved. Pass, by contrast, lets such
                    // a bill through and only skips verification.
                    return new BillHandleResult { BillNumberid = gatheringBillEntity.BillNumberId, Type = MsgType.Error, Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", gatheringBillEntity.BillCode) };
                }
            }
            #endregion

            #region 保存核心
            // The same context is assigned to the DbContext property so that SaveCore and every
            // helper it calls run on this connection and its transaction.
            using (var dbContext = DbContext = DbContextFacotry.Create())
            {
                // One transaction covers the index, details, settlement rows, process log, annex,
                // attributes, custom columns and seed, so a failure in any of them undoes all of
                // them.
                DbContext.BeginTransaction();
                try
                {
                    // Can replace gatheringBillEntity.BillNumberId with a newly created id. The
                    // later return values and the audit mapping therefore report the saved bill's
                    // id, not -1.
                    SaveCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException e)
                {
                    // Expected business failures are rolled back and returned as their prepared
                    // result instead of propagating.
                    DbContext.Rollback();
                    return e.HandleResult;
                }
                catch
                {
                    // Unexpected errors are rolled back and rethrown with their original stack
                    // through the bare throw.
                    DbContext.Rollback();
                    throw;
                }

            }
            #endregion

            #region 引入审核
            // AutoMapper maps the header and the detail list into audit parameters by matching
            // property names. The configuration is built anew on every call.
            AuditingReasonParams reasonParams = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<GatheringBillEntity, AuditingReasonParams>();
                configExpression.CreateMap<GatheringBillDetailEntity, AuditingReasonDetailsParams>();
            }).CreateMapper().Map<AuditingReasonParams>(gatheringBillEntity);
            // Verification runs only after the commit, so a bill rejected here for bad parameters
            // stays saved as a draft while the caller gets an error result.
            AuditingVerifyResult verifyResult = provider.Verify(reasonParams);
            if (verifyResult.Result(AuditingResult.ParamsError))
            {
                // Returned with CompleteNoHandle so the caller can tell the save itself went
                // through.
                return new BillHandleResult { BillNumberid = gatheringBillEntity.BillNumberId, State = BillHandleState.CompleteNoHandle, Type = MsgType.Error, Message = verifyResult.Msg };
            }
            // When Verify reports NotNeedAudit, the verifier's message is passed back as MetaData
            // with a MessageBox result.
            if (verifyResult.Result(AuditingResult.NotNeedAudit))
            {//不需要审核
                return new BillHandleResult { BillNumberid = gatheringBillEntity.BillNumberId, State = BillHandleState.Complete, Type = MsgType.MessageBox, MetaData = verifyResult.Msg, Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode) };
            }
            // NoNeedAudit and OutOfAmmount both lead to the bill's audit status being set to
            // NoStart. Any other verify outcome skips this and falls through to the normal success
            // result.
            if (verifyResult.Result(AuditingResult.NoNeedAudit) || verifyResult.Result(AuditingResult.OutOfAmmount))
            {
                //更新单据的审核为未开始状态 
                using (var dbContext = DbContextFacotry.Create())
                {
                    // Runs on a new context without a transaction, after the save has already been
                    // committed.
                    provider.UpdateBillIfAudit(dbContext, new BillAuditUpdateDto
                    {
                        BillnumberID = gatheringBillEntity.BillNumberId,
                        BillType = gatheringBillEntity.BillType,
                        UpdateStatus = IfAuditStatus.NoStart
                    });
                }
            }
            #endregion

            // Reached for any verify outcome not handled above, including the NoStart update path.
            return new BillHandleResult { BillNumberid = gatheringBillEntity.BillNumberId, Type = MsgType.Normal, Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode) };
        }

        /// <summary>
        /// Posts a bill. Audit status is checked, the bill is optionally re-saved, verified and
        /// posted, all in one transaction. Unlike Save, a Complete bill is not blocked; it skips
        /// verification and goes straight to posting.
        /// </summary>
        public BillHandleResult Pass(GatheringBillEntity entity)
        {
            if (entity == null) throw new NullReferenceException("entity");
            gatheringBillEntity = entity;
            #region 引入审核
            // The initial DoneAudit is always overwritten by the status query before it is read.
            IfAuditStatus result = IfAuditStatus.DoneAudit;
            IBillAuditingProvider provider = IocInstance.Resolve<IBillAuditingProvider>();//获取审核实例

            using (var dbContext = DbContextFacotry.Create())
            {
                //查询单据审核状态
                result = provider.QueryBillStatus(dbContext, new QueryBillStatusDto
                {
                    BillnumberID = gatheringBillEntity.BillNumberId,
                    BillType = gatheringBillEntity.BillType
                });

                // The queried status is stored first. NoStart and Stopped are then overridden to
                // DoneAudit, the same rule Save applies.
                gatheringBillEntity.IfAudit = result;
                if (result == IfAuditStatus.NoStart || result == IfAuditStatus.Stopped)
                {//转为可编辑的
                    gatheringBillEntity.IfAudit = IfAuditStatus.DoneAudit;
                }

                //----如果单据是审核中则不能保存
                if (result == IfAuditStatus.WaitingAudit || result == IfAuditStatus.Auditing)
                {
                    // Only WaitingAudit and Auditing block posting here.
                    return new BillHandleResult { BillNumberid = gatheringBillEntity.BillNumberId, Type = MsgType.Error, Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", gatheringBillEntity.BillCode) };
                }
            }
            #endregion

            #region 使用事务来保证数据的一致性
            // SaveCore, the audit status update and PassCore share this context and its
            // transaction, so a posting failure also undoes the re-save.
            using (var dbContext = DbContext = DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();
                try
                {
                    // The bill is re-saved only when either limit setting is on. Otherwise
                    // PassCore posts whatever is already stored under BillNumberId.
                    if (LimitSetting.LIMIT_GATHERING_BILL || LimitSetting.LIMIT_GATHERING_MODIFY)
                    {
                        SaveCore();
                    }
                    // Verification is skipped for a bill already approved, since its audit is
                    // finished.
                    if (result != IfAuditStatus.Complete)
                    {
                        // Same header and detail mapping as in Save, built inside the transaction
                        // so a verify failure can roll back the re-save.
                        AuditingReasonParams reasonParams = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<GatheringBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<GatheringBillDetailEntity, AuditingReasonDetailsParams>();
                        }).CreateMapper().Map<AuditingReasonParams>(gatheringBillEntity);
                        AuditingVerifyResult verifyResult = provider.Verify(reasonParams);
                        // Thrown instead of returned so that the catch below rolls back the
                        // re-save before returning the verifier's message.
                        if (verifyResult.Result(AuditingResult.ParamsError))
                        {
                            throw new BillHandleResultException(new BillHandleResult { BillNumberid = gatheringBillEntity.BillNumberId, Message = verifyResult.Msg, Type = MsgType.Error });
                        }
                        // NotNeedAudit commits the re-save and returns at once. PassCore is not
                        // run, so the bill is saved but not posted on this path.
                        if (verifyResult.Result(AuditingResult.NotNeedAudit))
                        {//不需要审核
                            // Commit has to happen here because the return bypasses the Commit
                            // after PassCore.
                            DbContext.Commit();
                            return new BillHandleResult { BillNumberid = gatheringBillEntity.BillNumberId, State = BillHandleState.Complete, Type = MsgType.MessageBox, MetaData = verifyResult.Msg, Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode) };
                        }

                        //更新单据的审核为未开始状态 
                        provider.UpdateBillIfAudit(DbContext, new BillAuditUpdateDto
                        {
                            BillnumberID = gatheringBillEntity.BillNumberId,
                            BillType = gatheringBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoStart
                        });
                    }
                    // Posting runs last, after any re-save and status update, so that it sees the
                    // bill as just written.
                    PassCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException e)
                {
                    // Failures raised through BillHandleResultException, including ParamsError
                    // above and PassCore's own errors, become the returned result after rollback.
                    DbContext.Rollback();
                    return e.HandleResult;
                }
                catch
                {
                    DbContext.Rollback();
                    throw;
                }
                // Only reached after PassCore and Commit succeed. The early returns above leave
                // before it.
                return new BillHandleResult { BillNumberid = gatheringBillEntity.BillNumberId, Type = MsgType.Normal, Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode) };
            }

            #endregion
        }

        /// <summary>
        /// Writes the whole draft on the current DbContext. It needs DbContext and
        /// gatheringBillEntity set beforehand and a transaction open, since every statement passes
        /// DbContext.Transaction.
        /// </summary>
        void SaveCore()
        {
            BaseUtil = new BaseDomainService(DbContext);
            Validator = new GatheringBillDomainValidator(DbContext, gatheringBillEntity);

            // Validation runs before any write, so a rejected bill leaves nothing to roll back.
            Validator.ProcessValidation();

            // Must run before the detail save. For a new bill it assigns the BillNumberId that
            // every later step writes into its rows.
            BillIndexSave();
            BillDetailDTSave();

            // Annex, multi-attribute and custom-column data are keyed by the BillNumberId that may
            // have just been assigned.
            BaseUtil.SaveAnnex(gatheringBillEntity.BillType, gatheringBillEntity.FileIDList, gatheringBillEntity.BillNumberId);

            //保存多属性的数据
            BaseUtil.SaveMultAtype(gatheringBillEntity.MultAType, gatheringBillEntity.BillNumberId, gatheringBillEntity.BillType);

            BaseUtil.CustomColumnsSave(gatheringBillEntity.BillNumberId, (int)gatheringBillEntity.BillType, gatheringBillEntity.UserDefineIndex, gatheringBillEntity.UserDefineDetail);

            // When BillCodeCreateTime is "0" the code seed is recorded at save time. PassCore
            // handles the "2" setting at posting time instead.
            if (UserConfigSetting.BillCodeCreateTime == "0")
                BaseUtil.SaveSeed(gatheringBillEntity.BillNumberId, gatheringBillEntity.BillDate, gatheringBillEntity.BillType, gatheringBillEntity.BillCode);
        }

        /// <summary>
        /// Posts the bill through GP_Post_ARAP inside the current transaction, after the pass
        /// validation. A negative return code or a thrown error is turned into a
        /// BillHandleResultException through ThrowError.
        /// </summary>
        void PassCore()
        {
            Validator = new GatheringBillDomainValidator(DbContext, gatheringBillEntity);

            Validator.PassProcessValidation();

            // Rebuilt here because Pass does not always call SaveCore, which is the other place
            // BaseUtil is set.
            BaseUtil = new BaseDomainService(DbContext);
            int ret = 0;
            string msg = string.Empty;
            try
            {

                SqlDbParameters param = new SqlDbParameters();
                // The poster is the signed-in employee from the session, not the bill's Maker or
                // EID.
                param.Add("@Poster", SessionManager.EID);
                param.Add("@intBillNumberID", gatheringBillEntity.BillNumberId);
                param.Add("@intBillType", (int)gatheringBillEntity.BillType);
                // @intReturn and @strMsg are output parameters. Their values are read back after
                // Execute returns.
                param.Add("@intReturn", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                param.Add("@strMsg", string.Empty, System.Data.DbType.String, System.Data.ParameterDirection.Output);
                DbContext.Execute("GP_Post_ARAP", param, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                ret = param.Get<int>("@intReturn");
                msg = param.Get<string>("@strMsg");
            }
            catch (Exception e)
            {
                // Any exception from the procedure call is handed to ThrowError together with the
                // original exception.
                BillHandleResultException.ThrowError(true, ErrorType.Normal, e);
            }
            // Only negative codes count as failure here. Zero or positive codes pass.
            if (ret < 0)
            {
                // A message from the procedure is preferred. When @strMsg is empty, the generic
                // text with the numeric code, for example 【-3】, is used instead.
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(msg), msg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", ret));
            }

            // Posting-time seed save, the counterpart of the "0" setting in SaveCore.
            if (UserConfigSetting.BillCodeCreateTime == "2")
                BaseUtil.SaveSeed(gatheringBillEntity.BillNumberId, gatheringBillEntity.BillDate, gatheringBillEntity.BillType, gatheringBillEntity.BillCode);
        }

        /// <summary>
        /// Loads a saved draft bill and its three detail sets for display, each through a separate
        /// stored procedure on one read-only context.
        /// </summary>
        public GatheringBillOutputEntity LoadBill(long billNumberID)
        {
            GatheringBillOutputEntity entity = new GatheringBillOutputEntity();

            using (var dbContext = DbContextFacotry.Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@billNumberID", billNumberID);
                // The procedures read the id from the anonymous object, so the SqlDbParameters
                // built above are not passed to them. Only the first row of the header query is
                // used.
                GatheringBillOutputEntity billEntity = dbContext.Query<GatheringBillOutputEntity>("[Web_Stat_ArApBillIndexDraftQuery]", new { billNumberID }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // A missing header row throws MessageException, and the three detail queries never
                // run.
                if (billEntity == null)
                {
                    throw new TelriDor.MessageException("单据不存在");
                }
                entity = billEntity;
                //调出明细
                List<GatheringBillDetailOutputEntity> detailEntity = dbContext.Query<GatheringBillDetailOutputEntity>("[Web_Stat_GatheringBillDetailDraftQuery]", new { billNumberID }, commandType: CommandType.StoredProcedure).ToList();
                // Each list comes back empty, not null, when its procedure returns no rows,
                // because ToList is applied to the result.
                entity.Details = detailEntity;

                // Bill-level settlement rows become BillDetails, the same list
                // BalanceProcessLogSave and CompleteTotalByBillSave read when SettleStyle is 1.
                List<CompleteTotalByBillOutputEntity> completeTotalByBillEntity = dbContext.Query<CompleteTotalByBillOutputEntity>("[Web_Stat_CompleteTotalQuery]", new { billNumberID }, commandType: CommandType.StoredProcedure).ToList();
                entity.BillDetails = completeTotalByBillEntity;

                // Goods-level settlement rows become GoodsDetails, the list
                // CompleteTotalByGoodsSave writes when SettleStyle is 2.
                List<CompleteTotalByGoodsOutputEntity> completeTotalByGoodsEntity = dbContext.Query<CompleteTotalByGoodsOutputEntity>("[Web_Stat_CompleteGoodsTotalQuery]", new { billNumberID }, commandType: CommandType.StoredProcedure).ToList();
                entity.GoodsDetails = completeTotalByGoodsEntity;
            }

            return entity;
        }

        /// <summary>
        /// Re-settles a saved bill in two phases on one context and transaction. First it checks
        /// status and validates. Then it reverses the old settlement, stores the new settle style
        /// and its rows, and writes a process log with handle type 4.
        /// </summary>
        public BillHandleResult PassReBalance(GatheringBillEntity entity)
        {
            if (entity == null) throw new NullReferenceException("entity");
            // The context is assigned to the DbContext property so that RollBackBalance,
            // SaveBalance and BalanceProcessLogSave all run inside this transaction.
            using (var dbContext = DbContext = DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();
                try
                {
                    gatheringBillEntity = entity;

                    BaseUtil = new BaseDomainService(DbContext);

                    // A false CheckBillStatus makes this return the already-red-reversed error
                    // result before any change is made.
                    if (!BaseUtil.CheckBillStatus(DbContext, entity.BillNumberId, (int)entity.BillType))
                    {
                        return new BillHandleResult { BillNumberid = gatheringBillEntity.BillNumberId, Type = MsgType.Error, Message = "单据已红冲，不能保存结算过程！" };
                    }
                    // The re-balance check may raise a BillHandleResultException. It is logged and
                    // its result returned before any write.
                    Validator = new GatheringBillDomainValidator(DbContext, gatheringBillEntity);
                    Validator.CheckGatheringBillReBalance();
                }

                catch (BillHandleResultException e)
                {
                    this.Logger.Error(e);
                    return e.HandleResult;
                }

                try
                {
                    gatheringBillEntity = entity;

                    // BaseUtil is rebuilt again on the same context before the writes.
                    BaseUtil = new BaseDomainService(DbContext);
                    
                    //先冲销掉以前的结算
                    RollBackBalance();

                    // 调用结算的方式重新进行结算
                    //先保存结算方式再结算
                    SaveBalance();

                    //写入日志
                    BalanceProcessLogSave(4);

                    // Only reached when all three steps succeed. Any exception in them is logged
                    // and replaced by one generic re-settle error raised through ThrowError.
                    DbContext.Commit();
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    BillHandleResultException.ThrowError(true, "重新结算失败，请确认后重试！");
                }
                // Success result with a fixed message that does not include the bill code.
                return new BillHandleResult { BillNumberid = gatheringBillEntity.BillNumberId, Type = MsgType.Normal, Message = "重新结算成功！" };
            }

        }

        /// <summary>
        /// Reverses a bill's existing settlement. It checks that the bill is not red-reversed,
        /// writes a process log with handle type 3, runs RollBackBalance, and commits. No new
        /// settlement is written.
        /// </summary>
        public BillHandleResult DeleteProcess(GatheringBillEntity entity)
        {
            if (entity == null) throw new NullReferenceException("entity");
            // The same shared-context pattern as PassReBalance, so the log write and the reversal
            // commit or fail together.
            using (var dbContext = DbContext = DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();
                try
                {
                    gatheringBillEntity = entity;

                    BaseUtil = new BaseDomainService(DbContext);

                    // Returns an error result when the status check fails.
                    if (!BaseUtil.CheckBillStatus(DbContext, entity.BillNumberId, (int)entity.BillType))
                    {
                        return new BillHandleResult { BillNumberid = gatheringBillEntity.BillNumberId, Type = MsgType.Error, Message = "单据已红冲，不能重新结算！" };
                    }

                    //这里其实先要写入日志 然后再执行重新结算
                    BalanceProcessLogSave(3);

                    // Runs on the same transaction after the log write, so both are committed by
                    // the Commit below.
                    RollBackBalance();

                    DbContext.Commit();
                }
                catch (Exception e)
                {
                    this.Logger.Error(e);
                    // Every exception, including one from the status check, is logged and replaced
                    // by the generic re-settle error.
                    BillHandleResultException.ThrowError(true, "重新结算失败，请确认后重试！");
                }
                return new BillHandleResult { BillNumberid = gatheringBillEntity.BillNumberId, Type = MsgType.Normal, Message = "重新结算成功！" };
            }
        }

        /// <summary>
        /// Inserts or updates the bill's header row through a stored procedure on the current
        /// transaction. A BillNumberId of -1 marks a new bill.
        /// </summary>
        private void BillIndexSave()
        {
            // New bill: Gp_InsertARAPIndex returns the new id through @returnValue, and that id is
            // written back onto the entity.
            if (gatheringBillEntity.BillNumberId == -1)
            {
                int ret = 0;
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@BillDate", gatheringBillEntity.BillDate);
                    param.Add("@BillCode", gatheringBillEntity.BillCode);
                    param.Add("@BillType", gatheringBillEntity.BillType);
                    param.Add("@BID", gatheringBillEntity.BID);
                    param.Add("@DealBID", gatheringBillEntity.DealBID);
                    param.Add("@EID", gatheringBillEntity.EID);
                    param.Add("@DID", gatheringBillEntity.DID);
                    param.Add("@SID", gatheringBillEntity.SID);
                    param.Add("@CID", gatheringBillEntity.CID);
                    param.Add("@Rate", gatheringBillEntity.Rate);
                    param.Add("@Maker", gatheringBillEntity.Maker);
                    param.Add("@TotalMoney", gatheringBillEntity.TotalMoney);
                    param.Add("@NTotalMoney", gatheringBillEntity.NTotalMoney);
                    param.Add("@PreferenceMoney", gatheringBillEntity.PreferenceMoney);
                    param.Add("@NPreferenceMoney", gatheringBillEntity.NPreferenceMoney);
                    param.Add("@Period", gatheringBillEntity.Period);
                    param.Add("@Explain", gatheringBillEntity.Explain);
                    param.Add("@Comment", gatheringBillEntity.Comment);
                    // New headers are always inserted as drafts. The update branch sends no
                    // @Draft.
                    param.Add("@Draft", true);
                    // IfAudit is sent as its integer value, after Save or Pass has set it from the
                    // audit status query.
                    param.Add("@IfAudit", (int)gatheringBillEntity.IfAudit);
                    param.Add("@IfYearBill", gatheringBillEntity.IfYearBill);
                    param.Add("@IsIni", gatheringBillEntity.IsIni);
                    param.Add("@SettleStyle", gatheringBillEntity.SettleStyle);
                    param.Add("@SettleState", gatheringBillEntity.SettleState);
                    param.Add("@ImportType", gatheringBillEntity.ImportType);
                    param.Add("@ATID", gatheringBillEntity.ATID);
                    param.Add("@ARAPACID", gatheringBillEntity.ARAPACID);
                    param.Add("@ChargeOffBID", gatheringBillEntity.ChargeOffBID);
                    param.Add("@ChargeOffType", gatheringBillEntity.ChargeOffType);
                    param.Add("@ChargeOffTotal", gatheringBillEntity.ChargeOffTotal);
                    param.Add("@NChargeOffTotal", gatheringBillEntity.NChargeOffTotal);
                    param.Add("@CompleteTotal", gatheringBillEntity.CompleteTotal);
                    param.Add("@NCompleteTotal", gatheringBillEntity.NCompleteTotal);
                    param.Add("@WriteOff", gatheringBillEntity.WriteOff);
                    param.Add("@IsCheckAccount", gatheringBillEntity.IsCheckAccount);
                    param.Add("@Reconciliation", gatheringBillEntity.Reconciliation);
                    param.Add("@returnValue", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                    // Runs on the shared transaction, so a later failure in the detail save also
                    // removes this new header.
                    DbContext.Execute("Gp_InsertARAPIndex", param, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                    ret = param.Get<int>("@returnValue");
                }
                catch (SqlException e)
                {
                    Logger.Error(e);
                    // A SqlException with Class (severity) 16 and a message passes that message to
                    // the caller. Other SQL errors get the generic create-index text.
                    if (e.Class == 16 && !string.IsNullOrEmpty(e.Message))
                    {
                        BillHandleResultException.ThrowError(true, e.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // A negative return code is turned into an error carrying the code, for example
                // "... {0}" becomes "... -2".
                if (ret < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", ret));
                }
                // Later steps in SaveCore read this id. With ret left at 0 this line assigns 0.
                gatheringBillEntity.BillNumberId = ret;
            }
            else
            {
                // Existing bill: the header is updated by id through Gp_UpdateARAPIndex.
                int ret = 0;
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@BillNumberId", gatheringBillEntity.BillNumberId);
                    param.Add("@BillDate", gatheringBillEntity.BillDate);
                    param.Add("@BillCode", gatheringBillEntity.BillCode);
                    param.Add("@BillType", gatheringBillEntity.BillType);
                    param.Add("@BID", gatheringBillEntity.BID);
                    param.Add("@DealBID", gatheringBillEntity.DealBID);
                    param.Add("@EID", gatheringBillEntity.EID);
                    param.Add("@DID", gatheringBillEntity.DID);
                    param.Add("@SID", gatheringBillEntity.SID);
                    param.Add("@CID", gatheringBillEntity.CID);
                    param.Add("@Rate", gatheringBillEntity.Rate);
                    // The reviser is the session's employee id, while the insert branch takes
                    // Maker from the bill.
                    param.Add("@Reviser", SessionManager.EID);
                    param.Add("@TotalMoney", gatheringBillEntity.TotalMoney);
                    param.Add("@NTotalMoney", gatheringBillEntity.NTotalMoney);
                    param.Add("@PreferenceMoney", gatheringBillEntity.PreferenceMoney);
                    param.Add("@NPreferenceMoney", gatheringBillEntity.NPreferenceMoney);
                    param.Add("@Period", gatheringBillEntity.Period);
                    param.Add("@Explain", gatheringBillEntity.Explain);
                    param.Add("@Comment", gatheringBillEntity.Comment);
                    param.Add("@IfAudit", (int)gatheringBillEntity.IfAudit);
                    param.Add("@IfYearBill", gatheringBillEntity.IfYearBill);
                    param.Add("@IsIni", gatheringBillEntity.IsIni);
                    param.Add("@SettleStyle", gatheringBillEntity.SettleStyle);
                    param.Add("@SettleState", gatheringBillEntity.SettleState);
                    param.Add("@ImportType", gatheringBillEntity.ImportType);
                    param.Add("@ATID", gatheringBillEntity.ATID);
                    param.Add("@ARAPACID", gatheringBillEntity.ARAPACID);
                    param.Add("@ChargeOffBID", gatheringBillEntity.ChargeOffBID);
                    param.Add("@ChargeOffType", gatheringBillEntity.ChargeOffType);
                    param.Add("@ChargeOffTotal", gatheringBillEntity.ChargeOffTotal);
                    param.Add("@NChargeOffTotal", gatheringBillEntity.NChargeOffTotal);
                    param.Add("@CompleteTotal", gatheringBillEntity.CompleteTotal);
                    param.Add("@NCompleteTotal", gatheringBillEntity.NCompleteTotal);
                    param.Add("@WriteOff", gatheringBillEntity.WriteOff);
                    param.Add("@IsCheckAccount", gatheringBillEntity.IsCheckAccount);
                    param.Add("@Reconciliation", gatheringBillEntity.Reconciliation);
                    param.Add("@intReturn", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);

                    // @strMsg is read back after the call but not used. Only @intReturn decides
                    // success.
                    param.Add("@strMsg", string.Empty, System.Data.DbType.String, System.Data.ParameterDirection.Output);
                    DbContext.Execute("Gp_UpdateARAPIndex", param, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                    ret = param.Get<int>("@intReturn");
                    string strMsg = param.Get<string>("@strMsg");
                }
                catch (SqlException e)
                {
                    Logger.Error(e);
                    // Same severity-16 rule as the insert branch.
                    if (e.Class == 16 && !string.IsNullOrEmpty(e.Message))
                    {
                        BillHandleResultException.ThrowError(true, e.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
                // In the update branch, a return of -1 gets the invalid-or-deleted-draft message.
                // Any other negative code gets the generic message with the code.
                if (ret < 0)
                {
                    BillHandleResultException.ThrowError(ret == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");

                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", ret));
                }
            }
        }

        /// <summary>
        /// Sends all detail lines as one table-valued parameter, then writes the settlement rows
        /// chosen by SettleStyle, then the process log, all on the current transaction.
        /// </summary>
        private void BillDetailDTSave()
        {
            // The column names must match what Gp_InsertGatheringBillDT expects. Columns are added
            // by name only, so each one is created with the string data type.
            List<string> properties = new List<string> { "BillNumberID", "AID", "Remarks", "TeamNo", "ID", "SID", "VipID", "OrderBillId", "OrderBillNumberID", "OrderBillType", "Total", "NTotal", "ShowOrder", "Draft", "IsIni" };

            // ShowOrder numbers the lines from 1 in the order of the Details list. The first line
            // gets 1, the second 2.
            int INT_orderby = 1;
            DataTable table = new DataTable();

            List<SerialEntity> serial = new List<SerialEntity>();
            foreach (var item in properties)
            {
                table.Columns.Add(item);
            }
            foreach (var item in gatheringBillEntity.Details)
            {
                DataRow dataRow = table.NewRow();
                // Every line gets the header's BillNumberId, which BillIndexSave may just have
                // assigned.
                dataRow["BillNumberID"] = gatheringBillEntity.BillNumberId;
                dataRow["AID"] = item.AID;
                dataRow["Remarks"] = item.Remarks;
                dataRow["TeamNo"] = item.TeamNo;
                dataRow["ID"] = item.ID;
                // A line with SID 0 inherits the header's SID. For example, a line with SID 0 on a
                // header with SID 7 is stored as 7.
                dataRow["SID"] = item.SID == 0 ? gatheringBillEntity.SID : item.SID;
                // VipID 0 is stored as -1. Other values pass unchanged.
                dataRow["VipID"] = item.VipID == 0 ? -1 : item.VipID;
                dataRow["OrderBillId"] = item.OrderBillId;
                dataRow["OrderBillNumberID"] = item.OrderBillNumberID;
                dataRow["OrderBillType"] = item.OrderBillType;
                dataRow["Total"] = item.Total;
                dataRow["NTotal"] = item.NTotal;
                dataRow["ShowOrder"] = INT_orderby++;
                // Lines are always written as drafts.
                dataRow["Draft"] = true;
                dataRow["IsIni"] = gatheringBillEntity.IsIni;
                table.Rows.Add(dataRow);
            }
            try
            {
                //先 Gp_InsertGatheringBillDT 后 Gp_InsertCompleteGoodsTotalDT 最后 Gp_BalanceProcessLog
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@details", table);

                DbContext.Execute("Gp_InsertGatheringBillDT", param, DbContext.Transaction, commandType: CommandType.StoredProcedure);

                // SettleStyle 2 writes goods-level settlement rows and 1 writes bill-level rows.
                // Any other value, such as 0, writes neither.
                if (gatheringBillEntity.SettleStyle == 2)
                {
                    CompleteTotalByGoodsSave();
                }
                if (gatheringBillEntity.SettleStyle == 1)
                {
                    CompleteTotalByBillSave();
                }

                // The process log is written with handle type -1 on every save, whatever the
                // settle style.
                BalanceProcessLogSave(-1);
            }
            catch (SqlException e)
            {
                Logger.Error(e);
                // Errors from the settlement and log helpers normally arrive here as
                // BillHandleResultException, not SqlException, so the general catch below turns
                // them into the create-details message.
                if (e.Class == 16 && !string.IsNullOrEmpty(e.Message))
                {
                    BillHandleResultException.ThrowError(true, e.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        /// <summary>
        /// Writes GoodsDetails as goods-level settlement rows through Gp_InsertCompleteGoodsTotalDT
        /// on the current transaction. It is called by BillDetailDTSave and SaveBalance when
        /// SettleStyle is 2.
        /// </summary>
        private void CompleteTotalByGoodsSave()
        {
            // As in the other table builders, columns are created as strings and must match the
            // procedure's table type by name.
            List<string> properties = new List<string> { "ID", "GoodsBillNumberID", "MoneyBillNumberID", "InOrOut", "CompleteQTY", "Draft", "PID", "GoodsBillID", "CompleteTotal", "NCompleteTotal", "BillType", "ShowOrder", "EID" };

            int INT_orderby = 1;
            DataTable table = new DataTable();
            foreach (string item in properties)
            {
                table.Columns.Add(item);
            }
            foreach (var item in gatheringBillEntity.GoodsDetails)
            {
                DataRow dataRow = table.NewRow();
                dataRow["ID"] = item.ID;
                dataRow["GoodsBillNumberID"] = item.GoodsBillNumberID;
                // Every row is tied to this bill through MoneyBillNumberID, while
                // GoodsBillNumberID comes from each row.
                dataRow["MoneyBillNumberID"] = gatheringBillEntity.BillNumberId;
                dataRow["InOrOut"] = item.InOrOut;
                dataRow["CompleteQTY"] = item.CompleteQTY;
                // Rows are always sent as drafts here, whatever the bill's Draft flag.
                dataRow["Draft"] = true;
                dataRow["PID"] = item.PID;
                dataRow["GoodsBillID"] = item.GoodsBillID;
                dataRow["CompleteTotal"] = item.CompleteTotal;
                dataRow["NCompleteTotal"] = item.NCompleteTotal;
                dataRow["BillType"] = item.BillType;
                // ShowOrder starts at 1 and follows the order of GoodsDetails.
                dataRow["ShowOrder"] = INT_orderby++;
                dataRow["EID"] = item.EID;

                table.Rows.Add(dataRow);
            }
            try
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@details", table);
                // An empty GoodsDetails list still calls the procedure with an empty table.
                DbContext.Execute("Gp_InsertCompleteGoodsTotalDT", param, DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        /// <summary>
        /// Builds the settlement process-log rows and sends them with the operator, bill type and
        /// HandleType to Gp_BalanceProcessLog. The callers pass -1 on save, 3 on deletion and 4 on
        /// re-settlement.
        /// </summary>
        private void BalanceProcessLogSave(int HandleType)
        {
            // These columns match CompleteTotalByBillSave, so bill-level settlement rows and log
            // rows share one shape.
            List<string> properties = new List<string> { "ID", "GoodsBillNumberID", "MoneyBillNumberID", "CompleteTotal", "Draft", "EID", "NCompleteTotal", "GoodsBillID", "BillType", "ShowOrder" };

            int INT_orderby = 1;
            DataTable table = new DataTable();
            foreach (string item in properties)
            {
                table.Columns.Add(item);
            }
            // SettleStyle 1 logs BillDetails with a converted CompleteTotal. SettleStyle 0 logs
            // Details with zero totals. Any other style, such as 2, sends an empty table.
            if (gatheringBillEntity.SettleStyle == 1)
            {

                foreach (var item in gatheringBillEntity.BillDetails)
                {
                    DataRow dataRow = table.NewRow();
                    decimal completeTotal = 0;
                    // Each row opens its own context for the currency lookup. The lookup runs
                    // outside the main transaction.
                    using (var dbContext = DbContextFacotry.Create())
                    {
                        // With CID 0 no lookup runs and completeTotal stays 0, unless the
                        // bill-type rule below applies.
                        if (item.CID != 0)
                        {
                            dynamic basisType = dbContext.QueryFirstOrDefault("SELECT basistype FROM Ac_Currency WHERE CId=@cid", new { cid = item.CID });
                            // basistype 0 multiplies by the header Rate, any other value divides.
                            // For example, NCompleteTotal 100 at Rate 6.5 gives 650 when basistype
                            // is 0 and about 15.38 otherwise.
                            if (basisType.basistype == 0)
                            {
                                //情况定为基本币时候
                                completeTotal = item.NCompleteTotal * gatheringBillEntity.Rate;
                            }
                            else
                            {
                                //否则认为外币时候
                                completeTotal = item.NCompleteTotal / gatheringBillEntity.Rate;
                            }
                        }
                    }
                    // Rows whose BillType is 181 or 312 take NCompleteTotal unchanged, overriding
                    // any converted value, including the CID 0 case.
                    if (item.BillType == 181 || item.BillType == 312)
                    {
                        completeTotal = item.NCompleteTotal;
                    }
                    dataRow["ID"] = item.ID;
                    dataRow["GoodsBillNumberID"] = item.GoodsBillNumberID;
                    dataRow["MoneyBillNumberID"] = gatheringBillEntity.BillNumberId;

                    dataRow["CompleteTotal"] = completeTotal;

                    // Log rows carry the bill's own Draft flag, whereas CompleteTotalByBillSave
                    // always writes true.
                    dataRow["Draft"] = gatheringBillEntity.Draft;
                    dataRow["EID"] = item.EID;
                    dataRow["NCompleteTotal"] = item.NCompleteTotal;
                    dataRow["GoodsBillID"] = item.GoodsBillID;
                    dataRow["BillType"] = item.BillType;
                    dataRow["ShowOrder"] = INT_orderby++;

                    table.Rows.Add(dataRow);
                }
            }

            if (gatheringBillEntity.SettleStyle == 0)
            {
                foreach (var item in gatheringBillEntity.Details)
                {
                    DataRow dataRow = table.NewRow();
                    dataRow["ID"] = item.ID;

                    // An OrderBillNumberID of -1 is changed to 0 on the entity's detail item
                    // itself. The change persists after this method and is visible to any later
                    // step that reads Details.
                    if (item.OrderBillNumberID == -1)
                    {
                        item.OrderBillNumberID = 0;
                    }

                    dataRow["GoodsBillNumberID"] = item.OrderBillNumberID;
                    dataRow["MoneyBillNumberID"] = gatheringBillEntity.BillNumberId;

                    //因为只是进行了单据结算 没有完成了多少
                    dataRow["CompleteTotal"] = 0;

                    dataRow["Draft"] = gatheringBillEntity.Draft;

                    // EID is fixed at 0 for these lines rather than taken from the line.
                    dataRow["EID"] = 0;
                    dataRow["NCompleteTotal"] = 0;
                    dataRow["GoodsBillID"] = 0;
                    dataRow["BillType"] = item.OrderBillType;
                    dataRow["ShowOrder"] = INT_orderby++;
                    table.Rows.Add(dataRow);
                }
            }
            // A failure here is logged and replaced by the write-log error, which aborts the
            // surrounding transaction.
            try
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@details", table);
                // The operator is always the session employee, not a value from the bill.
                param.Add("@OperatorID", SessionManager.EID);
                param.Add("@HandleType", HandleType);
                param.Add("@BillType", gatheringBillEntity.BillType);
                DbContext.Execute("Gp_BalanceProcessLog", param, DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                BillHandleResultException.ThrowError(true, "写入日志失败，请确认后重试！");
            }
        }

        /// <summary>
        /// Writes BillDetails as bill-level settlement rows through Gp_InsertCompleteTotalDT.
        /// CompleteTotal is converted by the same currency and bill-type rules as
        /// BalanceProcessLogSave. It is called when SettleStyle is 1.
        /// </summary>
        private void CompleteTotalByBillSave()
        {
            List<string> properties = new List<string> { "ID", "GoodsBillNumberID", "MoneyBillNumberID", "CompleteTotal", "Draft", "EID", "NCompleteTotal", "GoodsBillID", "BillType", "ShowOrder" };

            int INT_orderby = 1;
            DataTable table = new DataTable();
            foreach (string item in properties)
            {
                table.Columns.Add(item);
            }
            // Rows come from BillDetails, the list LoadBill fills from the complete-total query.
            foreach (var item in gatheringBillEntity.BillDetails)
            {
                DataRow dataRow = table.NewRow();
                decimal completeTotal = 0;
                // Each row opens a separate connection for its currency lookup, outside the
                // transaction the insert runs on.
                using (var dbContext = DbContextFacotry.Create())
                {
                    if (item.CID != 0)
                    {
                        // The lookup reads basistype from Ac_Currency for the row's currency id.
                        dynamic basisType = dbContext.QueryFirstOrDefault("SELECT basistype FROM Ac_Currency WHERE CId=@cid", new { cid = item.CID });
                        if (basisType.basistype == 0)
                        {
                            //情况定为基本币时候
                            completeTotal = item.NCompleteTotal * gatheringBillEntity.Rate;
                        }
                        else
                        {
                            //否则认为外币时候
                            completeTotal = item.NCompleteTotal / gatheringBillEntity.Rate;
                        }
                    }
                }
                // For bill types 181 and 312 the foreign amount is used as is, whatever the
                // currency lookup gave.
                if (item.BillType == 181 || item.BillType == 312)
                {
                    completeTotal = item.NCompleteTotal;
                }
                dataRow["ID"] = item.ID;
                dataRow["GoodsBillNumberID"] = item.GoodsBillNumberID;
                dataRow["MoneyBillNumberID"] = gatheringBillEntity.BillNumberId;

                dataRow["CompleteTotal"] = completeTotal;

                // Settlement rows are always inserted as drafts.
                dataRow["Draft"] = true;
                dataRow["EID"] = item.EID;
                dataRow["NCompleteTotal"] = item.NCompleteTotal;
                dataRow["GoodsBillID"] = item.GoodsBillID;
                dataRow["BillType"] = item.BillType;
                dataRow["ShowOrder"] = INT_orderby++;
                table.Rows.Add(dataRow);
            }
            try
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@details", table);
                // Runs on the shared transaction, after the detail lines are inserted when called
                // from BillDetailDTSave.
                DbContext.Execute("Gp_InsertCompleteTotalDT", param, DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        /// <summary>
        /// Reverses the bill's current settlement through GP_Post_HandleBalance_Re with handle type
        /// 1. Here any non-zero return code is a failure, unlike PassCore, where only negative
        /// codes are.
        /// </summary>
        private void RollBackBalance()
        {
            int ret = 0;
            string msg = string.Empty;
            try
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@intBillNumberID", gatheringBillEntity.BillNumberId);
                // The handle type is always 1 in this method.
                param.Add("@handleType", 1);
                param.Add("@intBillType", gatheringBillEntity.BillType);
                param.Add("@intReturn", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                param.Add("@strMsg", string.Empty, System.Data.DbType.String, System.Data.ParameterDirection.Output);
                DbContext.Execute("GP_Post_HandleBalance_Re", param, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                ret = param.Get<int>("@intReturn");
                msg = param.Get<string>("@strMsg");
            }
            catch (Exception e)
            {
                // Exceptions from the call are logged and replaced by the generic re-settle error,
                // without the procedure's message.
                Logger.Error(e);
                BillHandleResultException.ThrowError(true, "重新结算失败，请确认后重试！");
            }
            // The failure text includes both the code and the procedure message. For example, ret
            // 5 with msg "x" gives "... 5【x】".
            if (ret != 0)
            {
                BillHandleResultException.ThrowError(true, string.Format("重新结算失败，请确认后重试！ {0}【{1}】", ret, msg));
            }
        }

        /// <summary>
        /// Stores a new settlement. It updates SettleStyle on the header, writes the settlement
        /// rows for that style, and runs GP_Post_HandleBalance, all on the current transaction.
        /// </summary>
        private void SaveBalance()
        {
            int ret = 0;
            string msg = string.Empty;
            try
            {

                // The style is written first and is committed even when the style is 0 and the
                // method returns early.
                string sql = "update bill_arapindex set SettleStyle=@settleStyle where billnumberid=@billNumberId and billtype=@billType ";
                DbContext.Execute(sql, new { settleStyle = gatheringBillEntity.SettleStyle, billNumberId = gatheringBillEntity.BillNumberId, billType = (int)gatheringBillEntity.BillType }, DbContext.Transaction, commandType: CommandType.Text);

                #region 根据结算方式把表存入DT
                // SettleStyle 0 stops here. With no rows written and no procedure call, ret stays
                // 0 and no error is raised.
                if (gatheringBillEntity.SettleStyle == 0)
                {
                    return;
                }
                // Styles 2 and 1 write goods-level or bill-level rows before the settlement
                // procedure runs. Any other non-zero style writes no rows but still calls the
                // procedure.
                if (gatheringBillEntity.SettleStyle == 2)
                {
                    CompleteTotalByGoodsSave();
                }
                if (gatheringBillEntity.SettleStyle == 1)
                {
                    CompleteTotalByBillSave();
                }
                #endregion

                //调用存储过程 然后返回结果信息
                SqlDbParameters param = new SqlDbParameters();
                // The bill type is passed as its integer value.
                param.Add("@intBillNumberID", gatheringBillEntity.BillNumberId);
                param.Add("@intBillType", (int)gatheringBillEntity.BillType);
                param.Add("@intReturn", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                param.Add("@strMsg", string.Empty, System.Data.DbType.String, System.Data.ParameterDirection.Output);
                // The settlement procedure reads the rows just inserted because they share this
                // transaction.
                DbContext.Execute("GP_Post_HandleBalance", param, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                ret = param.Get<int>("@intReturn");
                msg = param.Get<string>("@strMsg");
            }
            catch (Exception e)
            {
                Logger.Error(e);
                BillHandleResultException.ThrowError(true, "重新结算出错，请确认后重试！");
            }
            // As in RollBackBalance, any non-zero code fails the re-settlement, and the message
            // carries both the code and the procedure text.
            if (ret != 0)
            {
               
                BillHandleResultException.ThrowError(true, string.Format("重新结算失败，请确认后重试！ {0}【{1}】", ret, msg));

            }
        }
    }
}
