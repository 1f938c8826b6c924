/*
 * Loads, saves and posts a bill that is stored as one header row plus detail rows, all through
 * stored procedures. Save and Pass each read the bill's approval status on a short-lived context.
 * They then open their own context with a transaction and run SaveCore inside it, and Pass also
 * runs PassCore. SaveAndPass instead runs both steps on a transaction the caller already owns.
 * SaveCore writes the header first, because inserting a new bill replaces the entity's
 * BillNumberId and every later write is keyed on that id. The working context and the entity are
 * held in instance properties, so one instance handles one call at a time.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Core.Arap.GatherAddBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Logger;
using BillOperationLog = TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models.Auditing;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Arap.GatherAddBill.Domain
{
    /// <summary>
    /// The methods keep the working context and the bill in properties instead of passing them
    /// along, so a single instance must not serve two calls at once.
    /// </summary>
    public class GatherAddBillDomainService : IGatherAddBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Working context. Save and Pass assign it through their using blocks, and SaveAndPass
        /// takes it from the caller. SaveCore, PassCore and the index and detail writers run their
        /// procedures on it and on its Transaction, so it must be set before they are called.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// The bill being processed. BillIndexSave overwrites its BillNumberId when it inserts a
        /// new bill, and Save and Pass change its IfAudit before anything is written.
        /// </summary>
        protected GatherAddBillEntity gatherAddBillEntity { get; set; }

        /// <summary>
        /// Source of every context this class opens itself. LoadBill, the status lookups and Save's
        /// final status update use short-lived contexts outside any transaction.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Defaults to the container's shared log. Here it only records exceptions from the index
        /// and detail procedures before they are turned into bill errors.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Rebuilt in SaveCore and PassCore around the current IDbContext, so its writes join the
        /// same transaction as the header and details.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Also rebuilt at each step. SaveCore runs ProcessValidation(true, false) and PassCore
        /// runs PassProcessValidation, each against the entity as it stands at that moment.
        /// </summary>
        protected IGatherAddBillDomainValidator Validator { get; set; }

        public GatherAddBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }
        /// <summary>
        /// Reads a bill for display: the header comes from one procedure and the detail list from a
        /// second, both keyed by the same billNumberID. An id with no header row ends in a
        /// MessageException rather than an empty result; the detail list is not checked and may
        /// come back empty.
        /// </summary>
        public GatherAddBillOutputEntity LoadBill(long billNumberID)
        {
            GatherAddBillOutputEntity entity = new GatherAddBillOutputEntity();
            using (var db = DbContextFacotry.Create())
            {
                var parameters = new SqlDbParameters
                {
                    { "@billNumberID", billNumberID }
                };
                // Only the first header row is kept. FirstOrDefault yields null when no row
                // exists, and the next line turns that into an error.
                entity = db.Query<GatherAddBillOutputEntity>("[Web_Stat_ArApBillIndexDraftQuery]", parameters, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                if (entity == null) throw new MessageException("单据不存在");

                // The same parameters object is reused, so both procedures receive an identical
                // @billNumberID.
                var list = db.Query<AddebtBillDetailOutputEntity>("[Web_Stat_AddebtBillDetailDraftQuery]", parameters, null, true, null, CommandType.StoredProcedure).ToList();
                entity.Details = list;
            }
            return entity;
        }

        #region 创建或更新 实现逻辑（子方法）

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(GatherAddBillEntity entity)
        {
            // Saves a bill without posting it. Unless IsIni is set, a bill that is waiting for
            // approval, being approved or already approved is turned away with an error result
            // before any write. The save itself is one transaction; the approval-rule check and
            // the status update come only after the commit.
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            // Stored on the instance so SaveCore and the verification below work on the same
            // object, including any BillNumberId that SaveCore assigns.
            this.gatherAddBillEntity = entity;

            // Resolved once and used both for the status check before the save and for the
            // verification after it.
            var auditingProvider = IocInstance.Resolve<IBillAuditingProvider>("");
            //非期初单据默认未审核
            gatherAddBillEntity.IfAudit = IfAuditStatus.NoNeedAudit;
            // Bills with IsIni set skip the status lookup, keep IfAudit at NoNeedAudit, and also
            // skip the verification after the commit.
            if (!gatherAddBillEntity.IsIni)
            {
                using (var db = DbContextFacotry.Create())
                {
                    var stateParams = new QueryBillStatusDto
                    {
                        BillnumberID = gatherAddBillEntity.BillNumberId,
                        BillType = gatherAddBillEntity.BillType
                    };
                    // Read on its own context before the write transaction starts, so it reflects
                    // what is already stored for this BillNumberId and BillType.
                    var ifAudit = auditingProvider.QueryBillStatus(db, stateParams);
                    // NoNeedAudit and TurnDown are both saved back as OriginalDraft. Any other
                    // stored status is carried over unchanged.
                    if (ifAudit == IfAuditStatus.NoNeedAudit || ifAudit == IfAuditStatus.TurnDown)
                    {
                        gatherAddBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                    }
                    else
                    {
                        //防止因为审批状态导致的操作失常
                        //待审核和审批中，默认为待审核
                        // 待提交和驳回，默认为待提交状态
                        gatherAddBillEntity.IfAudit = ifAudit;
                    }

                    // WaitAudit, Auditing and, in the next branch, AuditedPass are refused with a
                    // returned result before anything is written. No exception is thrown, so
                    // callers must inspect Type.
                    if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.WaitAudit)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = gatherAddBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", gatherAddBillEntity.BillCode)
                        };
                    }
                    else if (ifAudit == IfAuditStatus.AuditedPass)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = gatherAddBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", gatherAddBillEntity.BillCode)
                        };
                    }
                }
            }

            // The using statement puts the new context into the IDbContext property so SaveCore
            // can use it. The context is disposed when the block ends, and the later steps of this
            // method open fresh contexts instead.
            using (IDbContext = DbContextFacotry.Create())
            {
                // Everything SaveCore writes, from header and details to annexes, custom columns,
                // seed and IsIni effects, runs inside this one transaction.
                IDbContext.BeginTransaction();

                try
                {
                    SaveCore();

                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // A BillHandleResultException already carries a result meant for the caller,
                    // so the work is rolled back and that result is returned. Any other exception
                    // is rolled back and rethrown.
                    IDbContext.Rollback();

                    return ex.HandleResult;
                }
                catch
                {
                    IDbContext.Rollback();

                    throw;
                }
            }

            // This runs only after the commit. Its outcome decides the reply and the stored
            // approval status but does not undo the saved data: an Error result reports its
            // message while the bill stays saved.
            if (!gatherAddBillEntity.IsIni)
            {
                // The mapper is built on each call. Besides the header map, the detail map lets
                // AutoMapper convert detail elements wherever the target type has a matching
                // member.
                var map = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<GatherAddBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<GatherAddBillDetailEntity, AuditingReasonDetailsParams>();
                }).CreateMapper();

                var auditingVerifyParams = map.Map<AuditingReasonParams>(this.gatherAddBillEntity);
                // Set explicitly after mapping, so the parameters hold the entity's user-defined
                // values whatever the mapping did with them.
                auditingVerifyParams.UserDefineIndex = this.gatherAddBillEntity.UserDefineIndex;
                auditingVerifyParams.UserDefineDetail = this.gatherAddBillEntity.UserDefineDetail;
                var auditingVerify = auditingProvider.Verify(auditingVerifyParams);
                // Error returns an error result. WithAuditConfirm returns success with the
                // provider's message in MetaData. NotSet and NotMatchConditions mark the bill
                // NoNeedAudit. Any other outcome falls through to the plain success reply with no
                // status change.
                if (auditingVerify.Result(AuditingResult.Error))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = gatherAddBillEntity.BillNumberId,
                        State = BillHandleState.Error,
                        Type = MsgType.WithError,
                        Message = auditingVerify.Msg
                    };
                }
                else if (auditingVerify.Result(AuditingResult.WithAuditConfirm))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = gatherAddBillEntity.BillNumberId,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = auditingVerify.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                    };
                }
                else if (auditingVerify.Result(AuditingResult.NotSet) || auditingVerify.Result(AuditingResult.NotMatchConditions))
                {
                    // This status update runs on a new context with no transaction of its own,
                    // separate from the one already committed.
                    using (var db = DbContextFacotry.Create())
                    {
                        var updateStatusParams = new BillAuditUpdateDto
                        {
                            BillnumberID = gatherAddBillEntity.BillNumberId,
                            BillType = gatherAddBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        auditingProvider.UpdateBillIfAudit(db, updateStatusParams);
                    }
                }
            }

            // For example, a new bill with BillCode X1 that clears every check gets Type WithOk
            // and a success message naming X1, with BillNumberid set to the id that SaveCore
            // assigned.
            return new BillHandleResult() { BillNumberid = gatherAddBillEntity.BillNumberId, Type = MsgType.WithOk, Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode) };
        }

        /// <summary>
        /// 单据过帐
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Pass(GatherAddBillEntity entity)
        {
            // Posts a bill. The status is read first. After that, the optional re-save, the
            // verification, the status update and GP_Post_ARAP all share one transaction, so a
            // failure at any step rolls back the whole post, including the re-save.
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            this.gatherAddBillEntity = entity;

            var auditStatus = IfAuditStatus.OriginalDraft;
            //验证单据状态是否为审核中或者已审核状态
            var auditingProvider = IocInstance.Resolve<IBillAuditingProvider>("");
            using (var db = DbContextFacotry.Create())
            {
                var stateParams = new QueryBillStatusDto
                {
                    BillnumberID = gatherAddBillEntity.BillNumberId,
                    BillType = gatherAddBillEntity.BillType
                };
                // Unlike Save, this lookup happens for every bill regardless of IsIni, and
                // AuditedPass is not refused: an approved bill goes on to be posted.
                auditStatus = auditingProvider.QueryBillStatus(db, stateParams);
                if (auditStatus == IfAuditStatus.NoNeedAudit || auditStatus == IfAuditStatus.TurnDown)
                {
                    gatherAddBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                else
                {
                    //防止因为审批状态导致的操作失常
                    //待审核和审批中，默认为待审核
                    // 待提交和驳回，默认为待提交状态
                    gatherAddBillEntity.IfAudit = auditStatus;
                }

                // WaitAudit and Auditing stop the post with a returned error before the
                // transaction opens.
                if (auditStatus == IfAuditStatus.Auditing || auditStatus == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = gatherAddBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", gatherAddBillEntity.BillCode)
                    };
                }
            }

            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();

                try
                {
                    //这里验证后不用标记数据库记录表过账状态 因为本身就是为了过账而过账
                    if (LimitSetting.LIMIT_GATHERING_ADD_BILL || LimitSetting.LIMIT_GATHERING_ADD_MODIFY)
                    {
                        SaveCore();
                    }

                    // An already approved bill skips verification and the status update and goes
                    // straight to PassCore.
                    if (auditStatus != IfAuditStatus.AuditedPass)
                    {
                        var map = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<GatherAddBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<GatherAddBillDetailEntity, AuditingReasonDetailsParams>();
                        }).CreateMapper();

                        var auditingVerifyParams = map.Map<AuditingReasonParams>(this.gatherAddBillEntity);
                        auditingVerifyParams.UserDefineIndex = this.gatherAddBillEntity.UserDefineIndex;
                        auditingVerifyParams.UserDefineDetail = this.gatherAddBillEntity.UserDefineDetail;
                        var auditingVerify = auditingProvider.Verify(auditingVerifyParams);
                        if (auditingVerify.Result(AuditingResult.Error))
                        {
                            // Thrown rather than returned, so the catch below rolls back the
                            // re-save before handing this result back.
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = gatherAddBillEntity.BillNumberId,
                                Message = auditingVerify.Msg,
                                Type = MsgType.WithError
                            });
                        }
                        else if (auditingVerify.Result(AuditingResult.WithAuditConfirm))
                        {
                            // With WithAuditConfirm the re-save is committed but PassCore is never
                            // reached. The bill stays saved and unposted while the caller receives
                            // the confirmation data.
                            IDbContext.Commit();
                            return new BillHandleResult()
                            {
                                BillNumberid = gatherAddBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = auditingVerify.Msg,
                                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                            };
                        }
                        else
                        {
                            //若当前单据还在临时保存状态，则需要将单据更改为未审核
                            //必须在使用同一个事务的前提下
                            var updateStatusParams = new BillAuditUpdateDto
                            {
                                BillnumberID = gatherAddBillEntity.BillNumberId,
                                BillType = gatherAddBillEntity.BillType,
                                UpdateStatus = IfAuditStatus.NoNeedAudit
                            };
                            // Runs on IDbContext, inside the posting transaction, unlike the
                            // separate-context update in Save. Every Verify outcome other than
                            // Error or WithAuditConfirm leads here.
                            auditingProvider.UpdateBillIfAudit(IDbContext, updateStatusParams);
                        }
                    }

                    // Called after the status change, so within the same transaction that change
                    // is already in place when posting runs.
                    PassCore();

                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    IDbContext.Rollback();

                    return ex.HandleResult;
                }
                catch
                {
                    IDbContext.Rollback();

                    throw;
                }

                // Reached only when the try block finishes without returning, since both catch
                // branches leave the method.
                return new BillHandleResult() { BillNumberid = gatherAddBillEntity.BillNumberId, Type = MsgType.WithOk, Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode) };
            }
        }

        /// <summary>
        /// 保存并过账
        /// </summary>
        /// <param name="dbContext">数据上下文（带事务，兼容流程审批过账）</param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult SaveAndPass(IDbContext dbContext, GatherAddBillEntity entity)
        {
            // Saves and posts on a context the caller owns. It begins, commits and rolls back
            // nothing, does no status lookup or verification, and lets every exception propagate,
            // so the caller decides whether the transaction survives.
            this.IDbContext = dbContext;
            this.gatherAddBillEntity = entity;

            SaveCore();
            PassCore();

            // Written on the caller's context, so the log row commits or rolls back together with
            // the post. Save and Pass write no such log.
            BillOperationLogHandler.RecordBillOperationLog(entity.BillNumberId, (int)entity.BillType, "dbo.Bill_ARAPIndex", false, BillOperationLog.BillOperationType.Pass, dbContext);

            return new BillHandleResult() { BillNumberid = gatherAddBillEntity.BillNumberId, Type = MsgType.WithOk, Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode) };
        }

        /// <summary>
        /// 创建或者更新实现逻辑（子方法）
        /// </summary>
        private void SaveCore()
        {
            // Order matters here. Validation runs first, then the IsIni clean-up, then the header.
            // The header insert assigns the BillNumberId that details, annexes, account types,
            // custom columns, seed and IsIni effects are all keyed on. Failures surface as
            // exceptions for the caller's transaction handling.
            BaseUtil = new BaseDomainService(IDbContext);
            Validator = new GatherAddBillDomainValidator(IDbContext, gatherAddBillEntity);
            Validator.ProcessValidation(true, false);

            // -1 marks a bill that is not yet stored. For a stored bill with IsIni set, its
            // existing effects are removed first, so the save below acts as delete-then-insert.
            if (this.gatherAddBillEntity.IsIni && !(this.gatherAddBillEntity.BillNumberId == -1))
            {
                //先删除 因为修改是删除再增加
                //此方法涉及期初数据修改判断验证和单据删除
                BaseUtil.DelIniBillEffect(this.gatherAddBillEntity.BillNumberId, this.gatherAddBillEntity.BillType);
            }

            BillIndexSave();
            BillDetailDTSave();
            BaseUtil.SaveAnnex(this.gatherAddBillEntity.BillType, this.gatherAddBillEntity.FileIDList, this.gatherAddBillEntity.BillNumberId);
            BaseUtil.SaveMultAtype(this.gatherAddBillEntity.MultAType, this.gatherAddBillEntity.BillNumberId, this.gatherAddBillEntity.BillType);

            BaseUtil.CustomColumnsSave(this.gatherAddBillEntity.BillNumberId, (int)this.gatherAddBillEntity.BillType, this.gatherAddBillEntity.UserDefineIndex,
                this.gatherAddBillEntity.UserDefineDetail);

            // With BillCodeCreateTime "0" the code seed is saved at save time. PassCore handles
            // "2" at posting time, and any other value saves no seed in this class.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(this.gatherAddBillEntity.BillNumberId, this.gatherAddBillEntity.BillDate, this.gatherAddBillEntity.BillType, this.gatherAddBillEntity.BillCode);
            }

            if (this.gatherAddBillEntity.IsIni)
            {
                // Written only after the header and details exist. For stored bills it pairs with
                // the removal at the start of this method.
                BaseUtil.SaveIniBillEffect(this.gatherAddBillEntity.BillNumberId, this.gatherAddBillEntity.BillType);
            }
        }

        /// <summary>
        /// 过账应该从数据查询
        /// </summary>
        private void PassCore()
        {
            // Validates for posting, then calls GP_Post_ARAP in the current transaction with the
            // session user as poster. Any exception from the call is passed to ThrowError as a
            // PassError. A negative @intReturn is reported with @strMsg when that is non-empty,
            // otherwise with a generic message carrying the code.
            Validator = new GatherAddBillDomainValidator(IDbContext, this.gatherAddBillEntity);
            Validator.PassProcessValidation();

            BaseUtil = new BaseDomainService(IDbContext);
            int returnValue = 0;
            var strMsg = string.Empty;
            try
            {
                var parameters = new SqlDbParameters
                {
                    { "@Poster",SessionManager.EID },
                    { "@intBillNumberID", this.gatherAddBillEntity.BillNumberId},
                    { "@intBillType", (int)this.gatherAddBillEntity.BillType},
                    { "@intReturn",0,DbType.Int32,ParameterDirection.Output},
                    { "@strMsg", string.Empty,DbType.String,ParameterDirection.Output}
                };
                IDbContext.Execute("GP_Post_ARAP", parameters, IDbContext.Transaction, null, CommandType.StoredProcedure);
                // Both output values are read back from the same parameters object after the
                // procedure has run.
                returnValue = parameters.Get<int>("@intReturn");
                strMsg = parameters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }

            if (returnValue < 0)
            {
                // For example, @intReturn -2 with an empty @strMsg gives this call a false
                // condition, and the next call reports a message ending in 【-2】. A return of zero
                // or more counts as success.
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", returnValue));
            }

            //读取系统编码，如果配置的是过账时生成新编码的,就需要再重新生成,注意此时的新编码不能写到源单的编码字段里
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // Same seed call as in SaveCore, made only under the "2" setting and only after a
                // successful post.
                BaseUtil.SaveSeed(this.gatherAddBillEntity.BillNumberId, this.gatherAddBillEntity.BillDate, this.gatherAddBillEntity.BillType, this.gatherAddBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 单据索引数据
        /// </summary>
        private void BillIndexSave()
        {
            //合计字段求和
            var CompleteTotal = decimal.Zero;
            // The header's CompleteTotal and NCompleteTotal are sums over the details, not values
            // taken from the entity. For example, details of 100 and 50.5 give 150.5. An empty
            // list gives zero, and a null Details fails in the foreach.
            var NCompleteTotal = decimal.Zero;
            foreach (var detail in gatherAddBillEntity.Details)
            {
                CompleteTotal += detail.CompleteTotal;
                NCompleteTotal += detail.NCompleteTotal;
            }

            #region 索引
            // BillNumberId -1 inserts a new header and any other id updates the existing one. The
            // insert marks the header Draft and records Maker; the update records the session user
            // as Reviser and sends no Draft.
            if (gatherAddBillEntity.BillNumberId == -1)
            {
                int returnValue = 0;
                try
                {
                    var parameters = new SqlDbParameters
                    {
                        { "@BillDate",gatherAddBillEntity.BillDate},
                        { "@BillCode",gatherAddBillEntity.BillCode},
                        { "@BillType",(int)gatherAddBillEntity.BillType},
                        { "@BID",gatherAddBillEntity.BID},
                        { "@DealBID",gatherAddBillEntity.DealBID},
                        { "@EID",gatherAddBillEntity.EID},
                        { "@DID",gatherAddBillEntity.DID},
                        { "@SID",gatherAddBillEntity.SID},
                        { "@CID",gatherAddBillEntity.CID},
                        { "@Rate",gatherAddBillEntity.Rate},
                        { "@Maker",gatherAddBillEntity.Maker},
                        { "@TotalMoney",gatherAddBillEntity.TotalMoney},
                        { "@NTotalMoney",gatherAddBillEntity.NTotalMoney},
                        { "@PreferenceMoney",gatherAddBillEntity.PreferenceMoney},
                        { "@NPreferenceMoney",gatherAddBillEntity.NPreferenceMoney},
                        { "@Period",gatherAddBillEntity.Period},
                        { "@Explain",gatherAddBillEntity.Explain},
                        { "@Comment",gatherAddBillEntity.Comment},
                        { "@Draft",true},
                        { "@IfAudit",gatherAddBillEntity.IfAudit},
                        { "@IfYearBill",gatherAddBillEntity.IfYearBill},
                        { "@IsIni",gatherAddBillEntity.IsIni},
                        { "@SettleStyle",gatherAddBillEntity.SettleStyle},
                        { "@SettleState",gatherAddBillEntity.SettleState},
                        { "@ImportType",gatherAddBillEntity.ImportType},
                        { "@ATID",gatherAddBillEntity.ATID},
                        { "@ARAPACID",gatherAddBillEntity.ARAPACID},
                        { "@ChargeOffBID",gatherAddBillEntity.ChargeOffBID},
                        { "@ChargeOffType",gatherAddBillEntity.ChargeOffType},
                        { "@ChargeOffTotal",gatherAddBillEntity.ChargeOffTotal},
                        { "@NChargeOffTotal",gatherAddBillEntity.NChargeOffTotal},
                        { "@CompleteTotal",CompleteTotal},
                        { "@NCompleteTotal",NCompleteTotal},
                        { "@WriteOff",gatherAddBillEntity.WriteOff},
                        { "@IsCheckAccount",gatherAddBillEntity.IsCheckAccount},
                        { "@Reconciliation",gatherAddBillEntity.Reconciliation},
                        { "@FromBillNumberId",gatherAddBillEntity.FromBillNumberId},
                        { "@FromBillType",gatherAddBillEntity.FromBillType},
                        { "@IsAssetInit",gatherAddBillEntity.IsAssetInit},
                        { "@returnValue",0,DbType.Int32,ParameterDirection.Output}
                    };
                    IDbContext.Execute("Gp_InsertARAPIndex", parameters, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    // The output @returnValue is the new bill's id.
                    returnValue = parameters.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);
                    // SQL Server errors of severity 16 that have a message pass that message on to
                    // the user. Other SQL errors and any non-SQL exception get a generic
                    // index-creation message. All of them are logged first.
                    if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                    {
                        BillHandleResultException.ThrowError(true, ex.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // A negative id is reported with its code. Otherwise the id replaces -1 on the
                // entity: if the procedure returns 1234, the details, annexes and seed written
                // afterwards all use 1234.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", returnValue));
                }
                gatherAddBillEntity.BillNumberId = returnValue;
            }
            else
            {
                var returnValue = 0;
                var msg = string.Empty;
                try
                {
                    var parameters = new SqlDbParameters
                    {
                        { "@BillNumberId",gatherAddBillEntity.BillNumberId},
                        { "@BillDate",gatherAddBillEntity.BillDate},
                        { "@BillCode",gatherAddBillEntity.BillCode},
                        { "@BillType",(int)gatherAddBillEntity.BillType},
                        { "@BID",gatherAddBillEntity.BID},
                        { "@DealBID",gatherAddBillEntity.DealBID},
                        { "@EID",gatherAddBillEntity.EID},
                        { "@DID",gatherAddBillEntity.DID},
                        { "@SID",gatherAddBillEntity.SID},
                        { "@CID",gatherAddBillEntity.CID},
                        { "@Rate",gatherAddBillEntity.Rate},
                        { "@Reviser",SessionManager.EID},
                        { "@TotalMoney",gatherAddBillEntity.TotalMoney},
                        { "@NTotalMoney",gatherAddBillEntity.NTotalMoney},
                        { "@PreferenceMoney",gatherAddBillEntity.PreferenceMoney},
                        { "@NPreferenceMoney",gatherAddBillEntity.NPreferenceMoney},
                        { "@Period",gatherAddBillEntity.Period},
                        { "@Explain",gatherAddBillEntity.Explain},
                        { "@Comment",gatherAddBillEntity.Comment},
                        { "@IfAudit",gatherAddBillEntity.IfAudit},
                        { "@IfYearBill",gatherAddBillEntity.IfYearBill},
                        { "@IsIni",gatherAddBillEntity.IsIni},
                        { "@SettleStyle",gatherAddBillEntity.SettleStyle},
                        { "@SettleState",gatherAddBillEntity.SettleState},
                        { "@ImportType",gatherAddBillEntity.ImportType},
                        { "@ATID",gatherAddBillEntity.ATID},
                        { "@ARAPACID",gatherAddBillEntity.ARAPACID},
                        { "@ChargeOffBID",gatherAddBillEntity.ChargeOffBID},
                        { "@ChargeOffType",gatherAddBillEntity.ChargeOffType},
                        { "@ChargeOffTotal",gatherAddBillEntity.ChargeOffTotal},
                        { "@NChargeOffTotal",gatherAddBillEntity.NChargeOffTotal},
                        { "@CompleteTotal",CompleteTotal},
                        { "@NCompleteTotal",NCompleteTotal},
                        { "@WriteOff",gatherAddBillEntity.WriteOff},
                        { "@IsCheckAccount",gatherAddBillEntity.IsCheckAccount},
                        { "@Reconciliation",gatherAddBillEntity.Reconciliation},
                        { "@FromBillNumberId",gatherAddBillEntity.FromBillNumberId},
                        { "@FromBillType",gatherAddBillEntity.FromBillType},
                        { "@IsAssetInit",gatherAddBillEntity.IsAssetInit},
                        { "@intReturn",0,DbType.Int32,ParameterDirection.Output},
                        { "@strMsg", string.Empty,DbType.String,ParameterDirection.Output}
                    };
                    // Unlike the insert, this procedure reports its status in @intReturn and a
                    // message in @strMsg.
                    IDbContext.Execute("Gp_UpdateARAPIndex", parameters, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    returnValue = parameters.Get<int>("@intReturn");
                    msg = parameters.Get<string>("@strMsg");

                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);
                    // Same error mapping as the insert branch, with update wording in the generic
                    // message.
                    if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                    {
                        BillHandleResultException.ThrowError(true, ex.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }

                if (returnValue < 0)
                {
                    // -1 is singled out as an invalid or deleted draft. Other negatives, such as
                    // -3, fall through to the next call, which carries @strMsg.
                    BillHandleResultException.ThrowError(returnValue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", msg));
                }
            }
            #endregion
        }

        /// <summary>
        /// 单据明细数据
        /// </summary>
        private void BillDetailDTSave()
        {
            // Builds every detail row into one DataTable and sends it as the @details table
            // parameter in a single call. Columns are added by name only, so each is a string
            // column and values are stored as their text. Changing this list changes the table the
            // procedure receives.
            var fields = new[] {"BillNumberID", "Remarks", "BID", "RedWord", "TeamNo", "SID",
                "Total", "NTotal", "CompleteTotal","NCompleteTotal","IniCompleteTotal","IniNCompleteTotal","ChargeOffTotal","NChargeOffTotal",
                "ShowOrder", "AlertDay", "IfStopMoney", "Draft", "IsIni","Billtype"};
            var dtDetail = new DataTable();
            foreach (string str in fields)
            {
                dtDetail.Columns.Add(str);
            }

            foreach (var det in gatherAddBillEntity.Details)
            {
                var dr = dtDetail.NewRow();
                // Read here, after BillIndexSave has run, so new bills get the id that was just
                // assigned.
                dr["BillNumberID"] = gatherAddBillEntity.BillNumberId;
                dr["Remarks"] = det.Remarks;
                dr["BID"] = det.BID;
                dr["RedWord"] = det.RedWord;
                dr["TeamNo"] = det.TeamNo;
                // SID, IsIni and Billtype come from the header for every row, not from the detail.
                dr["SID"] = gatherAddBillEntity.SID;
                dr["Total"] = det.Total;
                dr["NTotal"] = det.NTotal;
                dr["CompleteTotal"] = det.CompleteTotal;
                dr["NCompleteTotal"] = det.NCompleteTotal;
                dr["IniCompleteTotal"] = det.IniCompleteTotal;
                dr["IniNCompleteTotal"] = det.IniNCompleteTotal;
                dr["ChargeOffTotal"] = det.ChargeOffTotal;
                dr["NChargeOffTotal"] = det.NChargeOffTotal;
                // Display order comes from each detail's __RowIndex rather than its position in
                // the list.
                dr["ShowOrder"] = det.__RowIndex;
                dr["AlertDay"] = det.AlertDay;
                dr["IfStopMoney"] = det.IfStopMoney;
                // Every row is written as a draft, matching the inserted header.
                dr["Draft"] = true;
                dr["IsIni"] = gatherAddBillEntity.IsIni;
                dr["Billtype"] = (int)gatherAddBillEntity.BillType;
                dtDetail.Rows.Add(dr);
            }

            // With no details the table is still sent, with zero rows.
            try
            {
                var parameters = new SqlDbParameters
                {
                    { "@details",dtDetail},
                };
                IDbContext.Execute("Gp_InsertAdDebtBillDT", parameters, IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                Logger.Error(ex);
                // Severity-16 SQL errors pass their message on to the user, and anything else gets
                // the generic detail-creation message, after logging.
                if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                {
                    BillHandleResultException.ThrowError(true, ex.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        #endregion

    }
}
