#region 类功能描述

/***********************************************************
 * 功能描述：预付款单据持久化服务类
 * 
 * (\(\ 
 * ( -.-)
 * o_(")(")
 **********************************************************/
#endregion

namespace TelriDor.Web.CoreModules.Core.Arap.PreSettleBill.Domain
{
    #region
    using AutoMapper;
    using CoreModules.Core.Arap.PreSettleBill.Validation;
    using CoreModules.Core.Common.Domain;
    using CoreModules.Core.Common.Validation;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.Billings.Exceptions;
    using Galbenia.Dependency;
    using DbConnection;
    using FrameWorks;
    using TelriDor;
    using System;
    using System.Data.SqlClient;
    using System.Linq;
    using Auditing = TelriDor.Web.BillPublicService.Auditing;
    #endregion

    /// <summary>
    /// 预付款单据持久化服务类
    /// </summary>
    public class PreSettleBillDomainService : IPreSettleBillDomainService, ITransientDependency
    {
        #region
        /// <summary>
        /// DbContext操作实例
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 预付款单据实体实例
        /// </summary>
        protected PreSettleBillEntity preSettleBillEntity { get; set; }

        /// <summary>
        /// DbContext工厂类实例【常驻内存，共享】
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 单据业务类：方法工具集
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 单据业务类：验证工具集
        /// </summary>
        protected IPreSettleBillDomainValidator Validator { get; set; }
        #endregion

        /// <summary>
        /// 日志类
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 带参构造函数
        /// </summary>
        /// <param name="dbContextFacotry"></param>
        public PreSettleBillDomainService(IDbContextFactory dbContextFacotry)
        {
            // The factory is the only constructor dependency; every database context this class
            // uses, for status queries, the save transaction and loading, is created from it per
            // call rather than held across calls.
            this.DbContextFacotry = dbContextFacotry;
        }

        #region 接口方法实现：Save
        /// <summary>
        /// 保存【单据头+单据体+单据索引表+单据自定义栏位表+整单附件表】
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(PreSettleBillEntity entity)
        {
            // A null entity stops the call before any database work, so no context is opened and
            // no status is queried.
            if (entity == null)
            {
                throw new NullReferenceException("PreSettleBillEntity");
            }

            // The entity is kept in a field because SaveCore, BillIndexSave and BillDetailDTSave
            // read it from there rather than taking it as an argument. Initial bills (IsIni) keep
            // the NoNeedAudit value set next, because the status query below is skipped for them.
            this.preSettleBillEntity = entity;
            // 为了跳过if 1=1 if 2=2
            preSettleBillEntity.IfAudit = Models.Auditing.IfAuditStatus.NoNeedAudit;

            // The audit provider is resolved once per call and reused for the status query before
            // saving and for Verify or UpdateBillIfAudit after the commit.
            Auditing.IBillAuditingProvider billAuditService = IocInstance.Resolve<Auditing.IBillAuditingProvider>("");


            // Only non-initial bills have their current audit state checked. The check uses its
            // own short-lived context, so it runs outside the save transaction opened further
            // down.
            if (!preSettleBillEntity.IsIni)
            {
                using (var pre2DbContext = this.DbContextFacotry.Create())
                {
                    var reBillStatus = billAuditService.QueryBillStatus(pre2DbContext, new Auditing.QueryBillStatusDto()
                    {
                        BillnumberID = this.preSettleBillEntity.BillNumberId,
                        BillType = this.preSettleBillEntity.BillType
                    });
                    // The queried status is copied onto the entity because BillIndexSave writes
                    // IfAudit to the index through @IfAudit. Without this the saved index would
                    // carry the NoNeedAudit default rather than the real state.
                    preSettleBillEntity.IfAudit = reBillStatus;
                    // A bill that needed no audit or was turned down is written back as
                    // OriginalDraft, so editing and saving it returns it to draft for a fresh
                    // audit round.
                    if (reBillStatus == Models.Auditing.IfAuditStatus.NoNeedAudit || reBillStatus == Models.Auditing.IfAuditStatus.TurnDown)
                    {
                        // 这里如果是保存则直接将状态改过来
                        preSettleBillEntity.IfAudit = Models.Auditing.IfAuditStatus.OriginalDraft;
                    }

                    // A bill still in an audit flow must not be overwritten. The error result is
                    // returned before any transaction is opened, so nothing is written.
                    if (reBillStatus == Models.Auditing.IfAuditStatus.Auditing ||
                        reBillStatus == Models.Auditing.IfAuditStatus.WaitAudit)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = this.preSettleBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = String.Format("编号为：{0}的单据目前正在审核，不允许此操作！", this.preSettleBillEntity.BillCode)
                        };
                    }
                    // An approved bill is also refused. Pass treats AuditedPass differently and
                    // lets it go on to posting.
                    if (reBillStatus == Models.Auditing.IfAuditStatus.AuditedPass)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = this.preSettleBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = String.Format("编号为：{0}的单据已经审核通过，不允许此操作！", this.preSettleBillEntity.BillCode)
                        };
                    }
                }
            }

            // The context is stored in the field so SaveCore and the index and detail writers
            // share it and its Transaction. The using block disposes it when the block ends, after
            // either Commit or Rollback.
            this.IDbContext = this.DbContextFacotry.Create();
            using (this.IDbContext)
            {
                // The index, details, attachments, custom columns and seed are all written inside
                // this one transaction, so a failure in any of them rolls back the whole save.
                this.IDbContext.BeginTransaction();
                try
                {
                    //保存操作
                    this.SaveCore();
                    this.IDbContext.Commit();

                }
                catch (BillHandleResultException hre)
                {
                    // Validation and write errors raised as BillHandleResultException are rolled
                    // back and returned as a normal result. Any other exception is rolled back and
                    // rethrown to the caller.
                    this.IDbContext.Rollback();
                    return hre.HandleResult;
                }
                catch
                {
                    this.IDbContext.Rollback();
                    throw;
                }
            }

            // The audit rule check runs only after the commit, when the bill has its BillNumberId.
            // For a new bill that id comes from BillIndexSave. The saved rows stay committed
            // whatever Verify answers.
            if (!preSettleBillEntity.IsIni)
            {
                // AutoMapper copies the header and detail properties with matching names into the
                // audit parameter types. The user-defined index and detail data are set by hand
                // afterwards.
                MapperConfiguration config = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<PreSettleBillEntity, Auditing.AuditingReasonParams>();
                    configExpression.CreateMap<PreSettleBillDetailEntity, Auditing.AuditingReasonDetailsParams>();
                });


                Auditing.AuditingReasonParams _param = config.CreateMapper().Map<Auditing.AuditingReasonParams>(preSettleBillEntity);
                _param.UserDefineIndex = preSettleBillEntity.UserDefineIndex;
                _param.UserDefineDetail = preSettleBillEntity.UserDefineDetail;
                var res = billAuditService.Verify(_param);
                // An Error result from Verify comes back to the caller with the verifier's
                // message. The bill itself is already saved as a draft.
                if (res.Result(Auditing.AuditingResult.Error))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = this.preSettleBillEntity.BillNumberId,
                        State = BillHandleState.Error,
                        Type = MsgType.WithError,
                        Message = res.Msg
                    };
                }
                else if (res.Result(Auditing.AuditingResult.WithAuditConfirm))
                {
                    // WithAuditConfirm counts as a successful save. The verifier's message goes
                    // back in MetaData so the caller can ask the user to confirm submitting for
                    // audit.
                    return new BillHandleResult()
                    {
                        BillNumberid = this.preSettleBillEntity.BillNumberId,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = res.Msg,
                        Message = String.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                    };
                }
                else if (res.Result(Auditing.AuditingResult.NotSet) || res.Result(Auditing.AuditingResult.NotMatchConditions))
                {
                    // When no audit rule is set or none matches, the bill's audit flag is set to
                    // NoNeedAudit in a separate context, outside the save transaction that has
                    // already committed.
                    using (var dt = this.DbContextFacotry.Create())
                    {
                        var v = billAuditService.UpdateBillIfAudit(dt, new Auditing.BillAuditUpdateDto()
                        {
                            BillnumberID = this.preSettleBillEntity.BillNumberId,
                            BillType = this.preSettleBillEntity.BillType,
                            UpdateStatus = Models.Auditing.IfAuditStatus.NoNeedAudit
                        });
                    }
                }
            }


            // This success result is also returned for initial bills and for every Verify outcome
            // not handled above, including NotSet and NotMatchConditions.
            return new BillHandleResult()
            {
                BillNumberid = this.preSettleBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = String.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
        }
        #endregion

        #region 接口方法实现：审核通过【含过账操作】
        /// <summary>
        /// 审核通过
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Pass(PreSettleBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            // As in Save, the entity goes into the field that SaveCore and PassCore read. hasAudit
            // holds the status read from the database, while the entity's IfAudit may be rewritten
            // to OriginalDraft below.
            this.preSettleBillEntity = entity;

            var hasAudit = Models.Auditing.IfAuditStatus.OriginalDraft;
            Auditing.IBillAuditingProvider billAuditService = IocInstance.Resolve<Auditing.IBillAuditingProvider>("");


            using (var db = DbContextFacotry.Create())
            {
                // Unlike Save, this status check also runs for initial bills, and an AuditedPass
                // result is not refused, so an approved bill can still be posted.
                var reBillStatus = billAuditService.QueryBillStatus(db, new Auditing.QueryBillStatusDto()
                {
                    BillnumberID = this.preSettleBillEntity.BillNumberId,
                    BillType = this.preSettleBillEntity.BillType
                });
                hasAudit = reBillStatus;
                preSettleBillEntity.IfAudit = reBillStatus;
                if (reBillStatus == Models.Auditing.IfAuditStatus.NoNeedAudit || reBillStatus == Models.Auditing.IfAuditStatus.TurnDown)
                {
                    // 这里如果是保存则直接将状态改过来
                    preSettleBillEntity.IfAudit = Models.Auditing.IfAuditStatus.OriginalDraft;
                }

                // Bills in an audit flow are refused before the posting transaction opens, so
                // nothing is saved or posted.
                if (reBillStatus == Models.Auditing.IfAuditStatus.Auditing ||
                    reBillStatus == Models.Auditing.IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = this.preSettleBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = String.Format("编号为：{0}的单据目前正在审核，不允许此操作！", this.preSettleBillEntity.BillCode)
                    };
                }
            }

            // Saving, status update and posting share this one context and transaction, so a
            // posting failure also undoes the re-save done just before it.
            this.IDbContext = this.DbContextFacotry.Create();
            using (this.IDbContext)
            {
                this.IDbContext.BeginTransaction();
                try
                {
                    //如果审核通过，需要重新保存所有单据数据
                    if ((Config.LimitSetting.LIMIT_PREGATHER_BILL || Config.LimitSetting.LIMIT_PREGATHER_MODIFY) && !entity.IfSkipSave)
                    {
                        this.SaveCore();
                    }
                    // Bills that are already approved skip the rule check and go straight to
                    // PassCore. For any other status the audit rules decide whether posting may go
                    // on.
                    if (hasAudit != Models.Auditing.IfAuditStatus.AuditedPass)
                    {
                        //调用审核接口检查单据
                        MapperConfiguration config = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<PreSettleBillEntity, Auditing.AuditingReasonParams>();
                            configExpression.CreateMap<PreSettleBillDetailEntity, Auditing.AuditingReasonDetailsParams>();
                        });

                        Auditing.AuditingReasonParams _param = config.CreateMapper().Map<Auditing.AuditingReasonParams>(preSettleBillEntity);
                        _param.UserDefineIndex = preSettleBillEntity.UserDefineIndex;
                        _param.UserDefineDetail = preSettleBillEntity.UserDefineDetail;
                        var res = billAuditService.Verify(_param);
                        if (res.Result(Auditing.AuditingResult.Error))
                        {
                            // The error is thrown rather than returned so the catch below rolls
                            // back the re-save done earlier in this transaction.
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = this.preSettleBillEntity.BillNumberId,
                                Message = res.Msg,
                                Type = MsgType.WithError
                            });
                        }
                        else if (res.Result(Auditing.AuditingResult.WithAuditConfirm))
                        {
                            // On WithAuditConfirm the re-save is committed but PassCore never
                            // runs, so the bill is saved but not posted. The using block then
                            // disposes the context.
                            this.IDbContext.Commit();
                            return new BillHandleResult()
                            {
                                BillNumberid = this.preSettleBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = res.Msg,
                                Message = String.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                            };
                        }
                        else
                        {

                            // Every other Verify outcome marks the bill NoNeedAudit inside the
                            // same transaction before posting, so a later posting failure also
                            // rolls back this status change.
                            var upRes = billAuditService.UpdateBillIfAudit(this.IDbContext, new Auditing.BillAuditUpdateDto()
                            {
                                BillnumberID = this.preSettleBillEntity.BillNumberId,
                                BillType = this.preSettleBillEntity.BillType,
                                UpdateStatus = Models.Auditing.IfAuditStatus.NoNeedAudit
                            });
                        }
                    }
                    // PassCore runs after the optional re-save, so when that re-save ran, the
                    // posting procedure sees the freshly written index and details in the same
                    // transaction.
                    this.PassCore();
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException hre)
                {
                    this.IDbContext.Rollback();
                    return hre.HandleResult;
                }
                catch
                {
                    this.IDbContext.Rollback();
                    throw;
                }
            }


            // Reaching here means PassCore finished and the transaction committed. The message
            // reports posting, not just saving.
            return new BillHandleResult()
            {
                BillNumberid = this.preSettleBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = String.Format("编号为：{0}的单据过账成功！", entity.BillCode)
            };
        }
        #endregion

        #region 接口方法实现：根据单据编号加载预付款单据（草稿区）
        /// <summary>
        /// 根据单据编号加载预付款单据（草稿区）
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public Domain.PreSettleBillOutputEntity LoadBill(long billNumberID)
        {
            // Both stored procedures get the same parameter set holding only @billNumberID. The
            // first row of the header query becomes the result, and its Details list is replaced
            // by the detail query's rows.
            PreSettleBillOutputEntity entity = new PreSettleBillOutputEntity();
            using (var context = this.DbContextFacotry.Create())
            {
                var paramers = new SqlDbParameters();
                paramers.Add("@billNumberID", billNumberID);
                var header = context.Query<PreSettleBillOutputEntity>("[Web_Stat_ArApBillIndexDraftQuery]", paramers, commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();
                // A missing header raises MessageException, so callers never get an entity with an
                // empty header. An empty detail result just leaves Details as an empty list.
                if (header == null) throw new MessageException("单据不存在");

                entity = header;
                //查询单据体
                var details = context.Query<PreSettleBillDetailOutputEntity>("[Web_Stat_PreBillDetailDraftQuery]", paramers, commandType: System.Data.CommandType.StoredProcedure).ToList();
                entity.Details = details;
            }
            return entity;
        }
        #endregion

        #region 保留方法
        /// <summary>
        /// 单据保存Core方法
        /// </summary>
        private void SaveCore()
        {
            // SaveCore needs the IDbContext field to be created and in a transaction already, as
            // Save and Pass do. The helper and validator are built on that context so their work
            // is part of the same transaction.
            this.BaseUtil = new BaseDomainService(this.IDbContext);
            this.Validator = new PreSettleBillDomainValidator(this.IDbContext, preSettleBillEntity);
            this.Validator.ProcessValidation(true, false);

            // An initial bill that already exists has its earlier effect deleted first and written
            // again at the end of this method. A new initial bill (BillNumberId -1) has nothing to
            // delete.
            if (preSettleBillEntity.IsIni)
            {
                if (preSettleBillEntity.BillNumberId != -1)
                {
                    //先删除效果
                    this.BaseUtil.DelIniBillEffect(preSettleBillEntity.BillNumberId, preSettleBillEntity.BillType);
                }
            }

            // The index must be saved before the details, attachments and custom columns, because
            // for a new bill BillIndexSave replaces BillNumberId -1 with the id those later writes
            // use.
            this.BillIndexSave();
            this.BillDetailDTSave();
            this.BaseUtil.SaveAnnex(preSettleBillEntity.BillType, preSettleBillEntity.FileIDList, preSettleBillEntity.BillNumberId);
            this.BaseUtil.CustomColumnsSave(preSettleBillEntity.BillNumberId, (int)preSettleBillEntity.BillType, preSettleBillEntity.UserDefineIndex, preSettleBillEntity.UserDefineDetail);

            // A BillCodeCreateTime of "0" saves the code seed at save time. PassCore saves it
            // instead when the setting is "2".
            if (Config.UserConfigSetting.BillCodeCreateTime == "0")
            {
                this.BaseUtil.SaveSeed(preSettleBillEntity.BillNumberId, preSettleBillEntity.BillDate, preSettleBillEntity.BillType, preSettleBillEntity.BillCode);
            }

            if (preSettleBillEntity.IsIni)
            {
                //保存效果
                this.BaseUtil.SaveIniBillEffect(preSettleBillEntity.BillNumberId, preSettleBillEntity.BillType);
            }
        }

        /// <summary>
        /// 执行过账操作
        /// </summary>
        private void PassCore()
        {
            // PassCore runs inside the caller's transaction on the IDbContext field. Posting
            // validation runs before the posting procedure, and the current session's EID is
            // recorded as @Poster.
            this.Validator = new PreSettleBillDomainValidator(this.IDbContext, preSettleBillEntity);
            this.Validator.PassProcessValidation();
            this.BaseUtil = new BaseDomainService(this.IDbContext);
            int returnVal = 0;
            string returnMsg = string.Empty;
            try
            {
                var paramers = new SqlDbParameters();
                paramers.Add("@Poster", SessionManager.EID);
                paramers.Add("@intBillNumberID", this.preSettleBillEntity.BillNumberId);
                paramers.Add("@intBillType", (int)this.preSettleBillEntity.BillType);
                paramers.Add("@intReturn", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                paramers.Add("@strMsg", string.Empty, System.Data.DbType.String, System.Data.ParameterDirection.Output);
                this.IDbContext.Execute("GP_Post_ARAP", paramers, this.IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                returnVal = paramers.Get<int>("@intReturn");
                returnMsg = paramers.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the procedure call is passed to ThrowError with
                // ErrorType.PassError, and Pass then rolls back the whole transaction.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }

            // A negative @intReturn is a posting failure. If the procedure also gave a message,
            // that message is used. Otherwise the code is shown; for example -3 with an empty
            // @strMsg gives "单据过账失败，请确认后重试！【-3】".
            if (returnVal < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(returnMsg), returnMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", returnVal));
            }

            if (Config.UserConfigSetting.BillCodeCreateTime == "2")
            {
                this.BaseUtil.SaveSeed(preSettleBillEntity.BillNumberId, preSettleBillEntity.BillDate, preSettleBillEntity.BillType, preSettleBillEntity.BillCode);
            }

        }

        /// <summary>
        /// 单据索引保存，主要是调用存储过程写数据
        /// </summary>
        private void BillIndexSave()
        {
            // The completed amount is stored in both forms: NCompleteTotal as given and
            // CompleteTotal as NCompleteTotal times Rate. For example, NCompleteTotal 100 with
            // Rate 6.5 gives CompleteTotal 650.
            decimal CompleteTotal = (this.preSettleBillEntity.NCompleteTotal * this.preSettleBillEntity.Rate);

            // BillNumberId -1 marks a bill not yet in the index, so it is inserted. Any other id
            // updates the existing draft index row.
            if (this.preSettleBillEntity.BillNumberId == -1)
            {
                int returnValue = 0;
                try
                {
                    SqlDbParameters paramer = new SqlDbParameters();
                    paramer.Add("@BillDate", this.preSettleBillEntity.BillDate);
                    paramer.Add("@BillCode", this.preSettleBillEntity.BillCode);
                    paramer.Add("@BillType", this.preSettleBillEntity.BillType);
                    paramer.Add("@BID", this.preSettleBillEntity.BID);
                    paramer.Add("@DealBID", this.preSettleBillEntity.DealBID);
                    paramer.Add("@EID", this.preSettleBillEntity.EID);
                    paramer.Add("@DID", this.preSettleBillEntity.DID);
                    paramer.Add("@SID", this.preSettleBillEntity.SID);
                    paramer.Add("@CID", this.preSettleBillEntity.CID);
                    paramer.Add("@Rate", this.preSettleBillEntity.Rate);
                    paramer.Add("@Maker", this.preSettleBillEntity.Maker);
                    paramer.Add("@TotalMoney", this.preSettleBillEntity.TotalMoney);
                    paramer.Add("@NTotalMoney", this.preSettleBillEntity.NTotalMoney);
                    paramer.Add("@PreferenceMoney", this.preSettleBillEntity.PreferenceMoney);
                    paramer.Add("@NPreferenceMoney", this.preSettleBillEntity.NPreferenceMoney);
                    paramer.Add("@Period", this.preSettleBillEntity.Period);
                    paramer.Add("@Explain", this.preSettleBillEntity.Explain);
                    paramer.Add("@Comment", this.preSettleBillEntity.Comment);
                    // New index rows are always created as drafts, with the entity's Maker. The
                    // update path below records the session EID as @Reviser and sends no @Draft.
                    paramer.Add("@Draft", true);
                    paramer.Add("@IfAudit", this.preSettleBillEntity.IfAudit);
                    paramer.Add("@IfYearBill", this.preSettleBillEntity.IfYearBill);
                    paramer.Add("@IsIni", this.preSettleBillEntity.IsIni);
                    paramer.Add("@SettleStyle", this.preSettleBillEntity.SettleStyle);
                    paramer.Add("@SettleState", this.preSettleBillEntity.SettleState);
                    paramer.Add("@ImportType", this.preSettleBillEntity.ImportType);
                    paramer.Add("@ATID", this.preSettleBillEntity.ATID);
                    paramer.Add("@ARAPACID", this.preSettleBillEntity.ARAPACID);
                    paramer.Add("@ChargeOffBID", this.preSettleBillEntity.ChargeOffBID);
                    paramer.Add("@ChargeOffType", this.preSettleBillEntity.ChargeOffType);
                    paramer.Add("@ChargeOffTotal", this.preSettleBillEntity.ChargeOffTotal);
                    paramer.Add("@NChargeOffTotal", this.preSettleBillEntity.NChargeOffTotal);
                    paramer.Add("@CompleteTotal", CompleteTotal);
                    paramer.Add("@NCompleteTotal", this.preSettleBillEntity.NCompleteTotal);
                    paramer.Add("@WriteOff", this.preSettleBillEntity.WriteOff);
                    paramer.Add("@IsCheckAccount", this.preSettleBillEntity.IsCheckAccount);
                    paramer.Add("@Reconciliation", this.preSettleBillEntity.Reconciliation);

                    paramer.Add("@returnValue", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                    this.IDbContext.Execute("Gp_InsertARAPIndex", paramer, this.IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                    returnValue = paramer.Get<int>("@returnValue");

                }
                catch (SqlException sqlex)
                {
                    this.Logger.Error(sqlex);
                    // SQL errors of severity 16 that carry a message pass that message on to the
                    // user. Other failures are logged and replaced by a generic message about
                    // creating the index.
                    if (sqlex.Class == 16 && !string.IsNullOrEmpty(sqlex.Message))
                    {
                        BillHandleResultException.ThrowError(true, sqlex.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }


                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", returnValue));
                }

                // The id returned by the insert becomes the bill's BillNumberId. BillDetailDTSave,
                // the attachment and custom column saves, the seed save and the post-commit audit
                // calls all use this value.
                preSettleBillEntity.BillNumberId = returnValue;
            }
            else
            {

                int returnValue = 0; //如果一直为0值，则表明 执行体 里边 都没有执行方法
                string returnMsg = string.Empty;
                try
                {
                    SqlDbParameters paramer = new SqlDbParameters();
                    paramer.Add("@BillNumberId", this.preSettleBillEntity.BillNumberId);
                    paramer.Add("@BillDate", this.preSettleBillEntity.BillDate);
                    paramer.Add("@BillCode", this.preSettleBillEntity.BillCode);
                    paramer.Add("@BillType", this.preSettleBillEntity.BillType);
                    paramer.Add("@BID", this.preSettleBillEntity.BID);
                    paramer.Add("@DealBID", this.preSettleBillEntity.DealBID);
                    paramer.Add("@EID", this.preSettleBillEntity.EID);
                    paramer.Add("@DID", this.preSettleBillEntity.DID);
                    paramer.Add("@SID", this.preSettleBillEntity.SID);
                    paramer.Add("@CID", this.preSettleBillEntity.CID);
                    paramer.Add("@Rate", this.preSettleBillEntity.Rate);
                    paramer.Add("@Reviser", SessionManager.EID);
                    paramer.Add("@TotalMoney", this.preSettleBillEntity.TotalMoney);
                    paramer.Add("@NTotalMoney", this.preSettleBillEntity.NTotalMoney);
                    paramer.Add("@PreferenceMoney", this.preSettleBillEntity.PreferenceMoney);
                    paramer.Add("@NPreferenceMoney", this.preSettleBillEntity.NPreferenceMoney);
                    paramer.Add("@Period", this.preSettleBillEntity.Period);
                    paramer.Add("@Explain", this.preSettleBillEntity.Explain);
                    paramer.Add("@Comment", this.preSettleBillEntity.Comment);
                    paramer.Add("@IfAudit", this.preSettleBillEntity.IfAudit);
                    paramer.Add("@IfYearBill", this.preSettleBillEntity.IfYearBill);
                    paramer.Add("@IsIni", this.preSettleBillEntity.IsIni);
                    paramer.Add("@SettleStyle", this.preSettleBillEntity.SettleStyle);
                    paramer.Add("@SettleState", this.preSettleBillEntity.SettleState);
                    paramer.Add("@ImportType", this.preSettleBillEntity.ImportType);
                    paramer.Add("@ATID", this.preSettleBillEntity.ATID);
                    paramer.Add("@ARAPACID", this.preSettleBillEntity.ARAPACID);
                    paramer.Add("@ChargeOffBID", this.preSettleBillEntity.ChargeOffBID);
                    paramer.Add("@ChargeOffType", this.preSettleBillEntity.ChargeOffType);
                    paramer.Add("@ChargeOffTotal", this.preSettleBillEntity.ChargeOffTotal);
                    paramer.Add("@NChargeOffTotal", this.preSettleBillEntity.NChargeOffTotal);
                    paramer.Add("@CompleteTotal", CompleteTotal);
                    paramer.Add("@NCompleteTotal", this.preSettleBillEntity.NCompleteTotal);
                    paramer.Add("@WriteOff", this.preSettleBillEntity.WriteOff);
                    paramer.Add("@IsCheckAccount", this.preSettleBillEntity.IsCheckAccount);
                    paramer.Add("@Reconciliation", this.preSettleBillEntity.Reconciliation);

                    paramer.Add("@intReturn", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                    paramer.Add("@strMsg", string.Empty, System.Data.DbType.String, System.Data.ParameterDirection.Output);
                    this.IDbContext.Execute("Gp_UpdateARAPIndex", paramer, this.IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                    returnValue = paramer.Get<int>("@intReturn");
                    returnMsg = paramer.Get<string>("@strMsg");
                }
                catch (SqlException sqlex)
                {
                    this.Logger.Error(sqlex);
                    if (sqlex.Class == 16 && !string.IsNullOrEmpty(sqlex.Message))
                    {
                        BillHandleResultException.ThrowError(true, sqlex.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }


                // The update procedure returns -1 for an invalid or deleted draft, which gets its
                // own message. Any other negative value, say -2 with @strMsg "x", gives the
                // generic update failure message followed by "x".
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(returnValue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", returnMsg));
                }
            }
        }


        /// <summary>
        /// 单据明细保存，优化为批量数据插入
        ///     VIP不为空即为 VIP预存账户转预付款账户
        /// </summary>
        private void BillDetailDTSave()
        {
            // Each detail becomes one row here and the whole table is sent in one call as
            // @details. Columns are added without a type, so DataTable makes them string columns
            // and each value is stored as text.
            var cols = new string[] { "BillNumberID", "BillType", "Remarks", "AID", "Total", "TeamNo", "SID"
                , "VipID"
                , "OrderBillId", "OrderBillNumberID", "OrderBillType", "NTotal", "ShowOrder", "Draft", "RedWord", "IsIni" };
            var detailsTable = new System.Data.DataTable();
            foreach (string column in cols)
            {
                detailsTable.Columns.Add(column);
            }
            // Every row takes its BillNumberID, BillType, SID and IsIni from the header rather
            // than from the detail. With no details, an empty table is still sent.
            foreach (var detail in this.preSettleBillEntity.Details)
            {
                var row = detailsTable.NewRow();
                row["BillNumberID"] = this.preSettleBillEntity.BillNumberId;
                row["BillType"] = (int)this.preSettleBillEntity.BillType;
                row["Remarks"] = detail.Remarks;
                row["AID"] = detail.AID;
                row["Total"] = detail.Total;
                row["TeamNo"] = detail.TeamNo;
                row["SID"] = this.preSettleBillEntity.SID;
                // A VipID of 0 is written as -1. The method's summary says a non-empty VIP means a
                // VIP pre-stored account moving to the prepayment account.
                row["VipID"] = detail.VipID == 0 ? -1 : detail.VipID;

                row["OrderBillId"] = detail.OrderBillId;
                row["OrderBillNumberID"] = detail.OrderBillNumberID;
                row["OrderBillType"] = detail.OrderBillType;

                row["NTotal"] = detail.NTotal;
                // The detail's __RowIndex is saved as ShowOrder, so rows keep the order they had
                // in the entity's Details list.
                row["ShowOrder"] = detail.__RowIndex;
                row["Draft"] = true;
                row["RedWord"] = detail.RedWord;
                row["IsIni"] = this.preSettleBillEntity.IsIni;
                detailsTable.Rows.Add(row);
            }
            try
            {

                SqlDbParameters param = new SqlDbParameters();
                param.Add("@details", detailsTable);
                this.IDbContext.Execute("GP_InsertPreBillDT", param, this.IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
            }
            catch (SqlException sqlex)
            {
                this.Logger.Error(sqlex);
                // Errors are handled as in BillIndexSave: a severity 16 SQL message is shown as
                // is, and anything else is logged and reported with the generic detail failure
                // message.
                if (sqlex.Class == 16 && !string.IsNullOrEmpty(sqlex.Message))
                {
                    BillHandleResultException.ThrowError(true, sqlex.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
                }
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }
        #endregion
    }
}
