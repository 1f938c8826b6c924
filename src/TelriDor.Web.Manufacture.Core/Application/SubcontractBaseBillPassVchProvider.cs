/*
 * Runs the save, post, save-and-post and change workflows for subcontract bills, and subclasses
 * supply the bill-specific steps (PrepareData, ToEntity, AuditValidation, SaveCore, SubmitAudit,
 * PassCore, BillDraftTable) plus optional hooks. Save, GenerateSave, SavePass and AllModify each
 * reset the stage tracker and copy the bill id and type into fields. They then convert the DTO to
 * an entity and open their own transaction, run the private save pipeline or SaveCore and, where
 * needed, the private passVch posting pipeline, and commit or roll back. Pass instead works inside
 * a context and transaction supplied by the caller. BillNumberID, BillType and configuration are
 * mutable instance state shared across these calls, so one instance tracks one bill operation at a
 * time.
 */
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.AllModify;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.PassVch;
using TelriDor.Web.Caches;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.GoodsStocks;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.Logger;
using TelriDor.Web.Manufacture.Core.Domain;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using JalviTec.ORM;


namespace TelriDor.Web.Manufacture.Core.Application
{
    /// <summary>
    /// Api保存凭证类.
    /// </summary>
    public abstract class SubcontractBaseBillPassVchProvider<TDto, TEntity> : AllModifyBaseProvider<TDto,TEntity>
        where TDto : BillInputDto
        where TEntity : IEntity
    {
        /// <summary>
        /// Records which stages the current operation expects; each entry point resets it with
        /// Initialize, and save and passVch mark their own stage with Runing as they start. The
        /// same stage set is handed to configuration.States.
        /// </summary>
        protected readonly BillPassStatesContext billStateContext = new BillPassStatesContext();

        #region 属性

        /// <summary>
        /// Starts as the no-op logger so it is never null, and the constructor replaces it with the
        /// configuration's log; only SavePass's catch blocks write to it.
        /// </summary>
        protected ILogger logger = NullLogger.Instance;

        /// <summary>
        /// Supplies UserId for the operator and poster fields, and TenantId for the account-active
        /// check before saving.
        /// </summary>
        protected ITelriDorSession session;

        /// <summary>
        /// 用户配置参数.
        /// </summary>
        protected UserconfigNameEntity userConfig = new UserconfigNameEntity();

        /// <summary>
        /// 定义配置.
        /// </summary>
        protected ICacheDefineManager defineManager;

        /// <summary>
        /// 检查索引验证.
        /// </summary>
        protected readonly IBillIndexPassValidation indexPassValidator;

        /// <summary>
        /// Each transactional entry point calls Initialize(dbContext) on this at the start and
        /// After() in its finally block. It also creates the settle, draft-stock and
        /// date-validation providers bound to the given context.
        /// </summary>
        protected readonly IBillPassVchConfiguration configuration;

        /// <summary>
        /// 数据库操作上下文.
        /// </summary>
        public IDbContextFactory dbFactory { get; protected set; }

        /// <summary>
        /// Stays NOT_VCHTYPE until an entry point copies input.BillType into it; the posting entity
        /// and the draft-table checks read it afterwards.
        /// </summary>
        protected BillType BillType { get; set; } = BillType.NOT_VCHTYPE;

        /// <summary>
        /// Set once in the constructor from session.UserId and used as the poster on settlement
        /// entities.
        /// </summary>
        protected int OperatorID { get; set; }

        /// <summary>
        /// Fixed at construction time, so settlement entries carry this time, while posting
        /// entities take DateTime.Now at the moment of posting.
        /// </summary>
        protected DateTime OperatorTime { get; set; }

        #endregion 属性

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="passVchConfiguration"></param>
        /// <param name="factory"></param>
        /// <param name="indexPassValidator">检查索引验证实例.</param>
        public SubcontractBaseBillPassVchProvider(
            IBillPassVchConfiguration passVchConfiguration,
            IDbContextFactory factory, IBillIndexPassValidation indexPassValidator
            )
        {
            // The order matters: session and defineManager must be assigned before
            // UserConfig(session) is loaded, and session must be set before Initialize reads
            // UserId.
            dbFactory = factory;
            this.indexPassValidator = indexPassValidator;
            configuration = passVchConfiguration;
            logger = passVchConfiguration.Log;
            session = passVchConfiguration.Session;
            defineManager = passVchConfiguration.DefineCacheManager;
            // userConfig.IfBillCode later decides which bill-code check SaveBefore_CommonValidator
            // runs.
            userConfig = defineManager.UserConfig(session);

            Initialize();

            // The empty lambda leaves configuration unchanged. An override of
            // InitializeConfiguration is invoked from here, during the base constructor, before
            // the derived constructor body has run.
            InitializeConfiguration(config => { });
        }

        ~SubcontractBaseBillPassVchProvider()
        {
            // The finalizer only drops the reference to the loaded user configuration.
            userConfig = null;
        }

        public virtual void InitializeConfiguration(Action<IBillPassVchConfiguration> action = null)
        {
            // A null action is skipped by the null-conditional call.
            action?.Invoke(configuration);
        }

        private void Initialize()
        {
            // These operator values are captured once per instance, not per call.
            OperatorID = session.UserId;
            OperatorTime = DateTime.Now;
        }

        #region 过账

        /// <summary>
        /// 结算
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        protected virtual void Settle(IDbContext dbContext, PassBillIndexEntity entity)
        {
            // Settlement is skipped when the configuration turns it off or the bill type is one of
            // the three listed in-transit types. For example, with IsSettle true and any other
            // type, the call reaches the settle provider.
            if (!configuration.Settings.IsSettle || entity.BillType == (int)BillType.原材料通知单在途 ||
                entity.BillType == (int)BillType.半成品通知单在途 || entity.BillType == (int)BillType.外协发料通知单在途)
            {
                return;
            }

            // The settle provider is created against the same dbContext, so its writes happen in
            // the context the caller is using.
            var settleProvider = configuration.CreateProvider<IBillSettleProvider, SubContractBillSettleProvider>(dbContext);
            settleProvider.Execute(entity);
        }

        /// <summary>
        /// 草稿库存.
        /// </summary>
        /// <param name="dbContext"></param>
        /// <returns></returns>
        protected virtual IBillDraftQtyStock DraftQtyStock(IDbContext dbContext)
        {
            // A new draft-stock provider is created on every call; save uses one to subtract
            // before SaveCore and another to add after it.
            return configuration.CreateProvider<IBillDraftQtyStock>(dbContext);
        }

        /// <summary>
        /// 过帐.
        /// </summary>
        /// <param name="dbContext">数据库操作对象实例.</param>
        /// <param name="passIndexEntity">入参实体.</param>
        /// <returns>过帐的处理结果</returns>
        public virtual BillResultOutput Pass(IDbContext dbContext, PassBillIndexEntity passIndexEntity)
        {
            // Only the PassVch stage is expected here. This method neither begins, commits nor
            // rolls back the transaction and does not call configuration.After, so the caller owns
            // all of that.
            configuration.States = billStateContext.Initialize(BillPassStates.PassVch);
            configuration.Initialize(dbContext);
            var result = passVch(dbContext, passIndexEntity);
            // A null result becomes an error output that carries the bill id the caller asked to
            // post.
            if (result == null)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    State = BillHandleState.Error,
                    Message = "未知异常",
                    BillNumberid = passIndexEntity.BillNumberID
                });
            }

            return new BillResultOutput(result);
        }

        #endregion

        #region 保存

        /// <summary>
        /// 保存.
        /// </summary>
        /// <param name="input">入参实体.</param>
        /// <returns>保存的处理结果</returns>
        public virtual BillResultOutput Save(TDto input)
        {
            // Null input throws before any context is opened, so there is nothing to roll back.
            if (input == null)
            {
                var result = new BillHandleResult();
                result.Message = "参数{0}错误。".FormatString(nameof(input));
                result.State = BillHandleState.Error;
                result.Type = MsgType.WithError;
                throw new BillHandleResultException(result);
            }

            // Plain Save expects only the Save stage, so passVch is never marked as running here.
            configuration.States = billStateContext.Initialize(BillPassStates.Save);

            // The fields are set before PrepareData and ToEntity so subclass code can read the
            // current bill id and type.
            BillNumberID = input.BillNumberID;
            BillType = input.BillType;

            PrepareData(input);

            var entity = ToEntity(input);

            // The using block disposes the context after every commit, rollback or rethrow.
            using (var dbContext = dbFactory.Create())
            {
                dbContext.BeginTransaction();
                try
                {
                    // The Before(dbContext) hook runs ahead of configuration.Initialize. Save and
                    // SavePass call it, while GenerateSave and AllModify do not.
                    Before(dbContext);
                    configuration.Initialize(dbContext);
                    var doMainContext = new DomainEntityContext<TEntity>(dbContext)
                    {
                        Entity = entity
                    };
                    // The private save pipeline runs audit validation, existence, date, posted and
                    // bill-code checks, draft-stock adjustment, SaveCore and SubmitAudit in that
                    // order.
                    var result = save(input, doMainContext);
                    if ((result.State != BillHandleState.Success) || result.Type != MsgType.WithOk)
                    {
                        dbContext.Rollback();
                        return new BillResultOutput(result);
                    }

                    // The id returned by the save can differ from the input id, so settlement and
                    // later reads use the returned one.
                    BillNumberID = result.BillNumberid;

                    // Settlement runs in the same transaction right after a successful save, using
                    // the operator id and time captured at construction.
                    Settle(dbContext, new PassBillIndexEntity()
                    {
                        BillNumberID = result.BillNumberid,
                        BillType = input.BillType.ToInt(),
                        Poster = OperatorID,
                        PostTime = OperatorTime
                    });

                    if (result == null || result.Type != MsgType.WithOk)
                    {
                        dbContext.Rollback();
                        return new BillResultOutput(result);
                    }

                    // Commit happens only once both the save and the settlement have finished
                    // without throwing.
                    dbContext.Commit();
                    return new BillResultOutput(result);
                }
                catch (BillHandleResultException ex)
                {
                    // BillHandleResultException already carries a finished result, so it is
                    // returned as is after rollback.
                    dbContext.Rollback();
                    return new BillResultOutput(ex.HandleResult);
                }
                catch (CustomRootException ex)
                {
                    // Other CustomRootException errors are reported as an error output with only
                    // their message.
                    dbContext.Rollback();
                    return new BillResultOutput(new BillHandleResult()
                    {
                        Type = MsgType.WithError,
                        Message = ex.Message
                    });
                }
                catch (Exception ex)
                {
                    // Any other exception is rethrown to the caller after the rollback.
                    dbContext.Rollback();
                    throw ex;
                }
                finally
                {
                    // The finally block runs on every path, including the early returns inside
                    // try, so configuration.After always follows Initialize.
                    configuration.After();
                }
            }
        }

        /// <summary>
        /// Calls SaveCore directly and skips the private save pipeline, so no audit validation,
        /// existence, date, posted or bill-code checks, draft-stock changes or SubmitAudit run.
        /// After the save it runs the user-define copy and operation-log hooks, and posts only when
        /// isPass is true.
        /// </summary>
        public virtual BillResultOutput GenerateSave(TDto input, int eid, TelriDor.Web.Logger.BillOperationLog.BillOperationType type, bool isPass = false)
        {
            if (input == null)
            {
                var result = new BillHandleResult();
                result.Message = "参数{0}错误。".FormatString(nameof(input));
                result.State = BillHandleState.Error;
                result.Type = MsgType.WithError;
                throw new BillHandleResultException(result);
            }

            configuration.States = billStateContext.Initialize(BillPassStates.Save);
            BillNumberID = input.BillNumberID;
            BillType = input.BillType;

            PrepareData(input);

            var entity = ToEntity(input);

            using (var dbContext = dbFactory.Create())
            {
                dbContext.BeginTransaction();
                try
                {
                    // No Before(dbContext) hook and no stage marking by save happen on this path.
                    configuration.Initialize(dbContext);
                    var doMainContext = new DomainEntityContext<TEntity>(dbContext)
                    {
                        Entity = entity
                    };
                    // A failed SaveCore result is returned after rollback.
                    var result = SaveCore(input, doMainContext);
                    if ((result.State != BillHandleState.Success) || result.Type != MsgType.WithOk)
                    {
                        dbContext.Rollback();
                        return new BillResultOutput(result);
                    }

                    // From here on, BillNumberID holds the id returned by SaveCore.
                    BillNumberID = result.BillNumberid;

                    if (result == null || result.Type != MsgType.WithOk)
                    {
                        dbContext.Rollback();
                        return new BillResultOutput(result);
                    }

                    // Both hooks receive the entity built from the input, not the returned id, and
                    // run inside the transaction.
                    BatchGenerateCopyUserDefine(dbContext, entity);
                    RecordBillOperationLog(entity, eid, type);
                    // The posting entity is built even when isPass is false and is then used by
                    // nothing.
                    var passBillEntity = new PassBillIndexEntity(BillType.ToInt(), BillNumberID);
                    if (isPass)
                    {
                        passBillEntity.Poster = session.UserId;
                        passBillEntity.PostTime = DateTime.Now;
                        // A missing or non-integer SID value falls back to 0.
                        passBillEntity.SID = input.GetIntValue("SID") ?? 0;
                        result = passVch(dbContext, passBillEntity);
                        if (result == null || result.Type != MsgType.WithOk)
                        {
                            dbContext.Rollback();
                            return new BillResultOutput(result);
                        }


                        // After posting, an Exists check with the final argument 1 over the
                        // BillDraftTable tables that returns true is reported as an abnormal draft
                        // state, and the whole save and post is rolled back.
                        if (indexPassValidator.Exists(dbContext, new Bill_DraftEntity(BillType.ToInt(), BillNumberID, BillDraftTable()), 1))
                        {
                            dbContext.Rollback();
                            return new BillResultOutput(new BillHandleResult
                            {
                                Type = MsgType.WithError,
                                State = BillHandleState.Error,
                                Message = string.Format("单据过账失败,请确认后重试！{0}", "检查过账后单据的Draft状态异常！")
                            });
                        }
                        if (result == null || result.Type != MsgType.WithOk)
                        {
                            dbContext.Rollback();
                            return new BillResultOutput(result);
                        }
                    }
                    // The commit comes before PassCoreCommit_After, so that hook runs after the
                    // transaction's changes are committed.
                    dbContext.Commit();

                    // The after-commit hook runs only when a posting took place.
                    if (isPass)
                    {
                        PassCoreCommit_After(passBillEntity);
                    }
                    return new BillResultOutput(result);
                }
                catch (BillHandleResultException ex)
                {
                    dbContext.Rollback();
                    return new BillResultOutput(ex.HandleResult);
                }
                catch (CustomRootException ex)
                {
                    dbContext.Rollback();
                    return new BillResultOutput(new BillHandleResult()
                    {
                        Type = MsgType.WithError,
                        Message = ex.Message
                    });
                }
                catch (Exception ex)
                {
                    dbContext.Rollback();
                    throw ex;
                }
                finally
                {
                    configuration.After();
                }
            }
        }

        /// <summary>
        /// 验证过帐用户权限.
        /// </summary>
        /// <param name="obj"></param>
        private void Validation_AllowUser(TDto obj)
        {
            // The permission check opens a separate context from the factory, so it runs outside
            // the save transaction.
            using (var dbContext = dbFactory.Create())
            {
                indexPassValidator.Validation_AllowUser(dbContext);
            }
        }

        #region 前置事件

        protected virtual void Before(TDto obj, TEntity entity)
        {
        }

        protected virtual void Before(IDbContext dbContext)
        {
        }

        #endregion

        /// <summary>
        /// 日期控制.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="db"></param>
        private void indexSaveValidation(TDto input, IDbContext db)
        {
            // A new AutoMapper configuration is built on every call. MemberList.None turns off the
            // unmapped-member validation, and the BillType-to-int converter lets enum members map
            // onto int members of the validation entity.
            var mapper = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<BillType, int>().ConvertUsing(obj => obj.ToInt());
                cfg.CreateMap<TDto, BillIndexSaveValidationEntity>(AutoMapper.MemberList.None);
            }).CreateMapper();
            // The date check receives only the fields the mapping copied from the DTO, and gets a
            // provider bound to the same db.
            var indexValidationEntity = mapper.Map<BillIndexSaveValidationEntity>(input);
            var validation = configuration.CreateProvider<IBillIndexSaveValidation>(db);
            validation.CheckBillDate(indexValidationEntity);
        }

        private BillHandleResult save(TDto input, DomainEntityContext<TEntity> doMainContext)
        {
            // Audit validation runs first. On failure this method rolls back the context itself
            // before returning the result.
            var auditValidationResult = AuditValidation(input, doMainContext); //审核前验证
            if (auditValidationResult.Type != MsgType.WithOk)
            {
                doMainContext.dbContext.Rollback();
                return auditValidationResult;
            }

            // The Save stage is marked as running only after audit validation passes.
            billStateContext.Runing(BillPassStates.Save);

            // The user-permission check runs in its own context, before any bill-level checks.
            Validation_AllowUser(input);

            var db = doMainContext.dbContext;
            // A bill that cannot be found aborts the save by throwing, so the remaining steps are
            // skipped and the caller's catch blocks handle the rollback.
            if (!indexPassValidator.BillIsExists(db, new BillIndexEntity(input.BillType, input.BillNumberID)))
            {
                throw
                    string.Format("单据保存失败,请确认后重试！原因：{0}", "检测到该单据不存在").ToBillHandle_Exception();
            }

            // The date-control check runs next and uses the transaction's context.
            indexSaveValidation(input, db);

            // The check for an already posted bill (final argument 0) is skipped for changes,
            // where IsAllModify is true.
            if (!input.IsAllModify && indexPassValidator.Exists(db, new Bill_DraftEntity(input.BillType.ToInt(), input.BillNumberID, BillDraftTable()), 0))
            {
                throw
                    string.Format("单据保存失败,请确认后重试！原因：{0}", "检测到该单据已经过账").ToBillHandle_Exception();
            }

            //  中间验证
            SaveBefore_CommonValidator(db, input);

            // For normal saves with draft quantities on, the bill's current draft stock is
            // subtracted first. The stock is added back later under the id returned by SaveCore,
            // and only if that save succeeds.
            if (configuration.Settings.IsDraftQty && !input.IsAllModify)
            {
                //  草稿库存减少.
                var draftQtyStock = DraftQtyStock(db);
                draftQtyStock.Substract(new BillIndexEntity(input.BillType, input.BillNumberID));
            }

            // SaveCore's result replaces the audit result and becomes the value the callers
            // inspect.
            auditValidationResult = SaveCore(input, doMainContext);

            // The add-back is keyed by the returned id, so a bill whose id changes during the save
            // gets its draft stock under the new id.
            if (configuration.Settings.IsDraftQty && auditValidationResult.Type == MsgType.WithOk && auditValidationResult.State == BillHandleState.Success
                && !input.IsAllModify)
            {
                var draftQtyStock = DraftQtyStock(db);
                //  草稿库存增加.
                draftQtyStock.Add(new BillIndexEntity(input.BillType, auditValidationResult.BillNumberid));
            }

            // A failed save is returned before SubmitAudit, which may commit; the caller rolls back.
            if (auditValidationResult.State != BillHandleState.Success || auditValidationResult.Type != MsgType.WithOk)
            {
                return auditValidationResult;
            }

            // A change ends here after SaveCore, with no submit or audit step.
            if (input.IsAllModify)
            {
                //保存即成功
                return auditValidationResult;
            }


            //提交和审核
            var submitResult = SubmitAudit(input, doMainContext);
            // Only Type is checked on the submit result. When it is OK, the caller gets the
            // SaveCore result, not the submit result.
            if (submitResult.Type != MsgType.WithOk)
            {
                return submitResult;
            }

            return auditValidationResult;
        }
        #endregion

        #region 保存过账

        /// <summary>
        /// Save and post run in one transaction, and both stages are expected. Unlike Save, there
        /// is no separate Settle call here, because settlement happens inside passVch.
        /// </summary>
        public virtual BillResultOutput SavePass(TDto input)
        {
            if (input == null)
            {
                var result = new BillHandleResult();
                result.Message = "参数{0}错误。".FormatString(nameof(input));
                result.State = BillHandleState.Error;
                result.Type = MsgType.WithError;
                throw new BillHandleResultException(result);
            }

            // Both stages are registered, so save marks Save and passVch marks PassVch as they
            // run.
            configuration.States = billStateContext.Initialize(BillPassStates.Save, BillPassStates.PassVch);

            BillNumberID = input.BillNumberID;
            BillType = input.BillType;

            PrepareData(input);

            var entity = ToEntity(input);

            // The entity-level Before hook runs before any context is opened.
            Before(input, entity);

            using (var dbContext = dbFactory.Create())
            {
                dbContext.BeginTransaction();
                try
                {
                    // The context-level hook runs inside the transaction, ahead of
                    // configuration.Initialize.
                    Before(dbContext);
                    configuration.Initialize(dbContext);
                    var doMainContext = new DomainEntityContext<TEntity>(dbContext)
                    {
                        Entity = entity
                    };
                    // The save result must be Success and OK before posting; otherwise the save is
                    // rolled back.
                    var result = save(input, doMainContext);
                    if ((result.State != BillHandleState.Success) || result.Type != MsgType.WithOk)
                    {
                        dbContext.Rollback();
                        return new BillResultOutput(result);
                    }

                    BillNumberID = result.BillNumberid;


                    // Posting uses the id returned by the save and the current time, not the
                    // construction-time OperatorTime.
                    var passIndexEntity = new PassBillIndexEntity(BillType.ToInt(), BillNumberID);
                    passIndexEntity.Poster = session.UserId;
                    passIndexEntity.PostTime = DateTime.Now;
                    passIndexEntity.SID = input.GetIntValue("SID") ?? 0;
                    // passVch runs the posting checks, PassCore, the draft-stock subtraction and
                    // the settlement inside this same transaction.
                    result = passVch(dbContext, passIndexEntity);
                    if (result == null || result.Type != MsgType.WithOk)
                    {
                        dbContext.Rollback();
                        return new BillResultOutput(result);
                    }


                    // An Exists check with the final argument 1 that returns true after posting is
                    // treated as an abnormal draft state and rolls back the save too.
                    if (indexPassValidator.Exists(dbContext, new Bill_DraftEntity(BillType.ToInt(), BillNumberID, BillDraftTable()), 1))
                    {
                        dbContext.Rollback();
                        return new BillResultOutput(new BillHandleResult
                        {
                            Type = MsgType.WithError,
                            State = BillHandleState.Error,
                            Message = string.Format("单据过账失败,请确认后重试！{0}", "检查过账后单据的Draft状态异常！")
                        });
                    }
                    if (result == null || result.Type != MsgType.WithOk)
                    {
                        dbContext.Rollback();
                        return new BillResultOutput(result);
                    }

                    // Everything is committed together, and PassCoreCommit_After then runs on the
                    // committed result.
                    dbContext.Commit();
                    PassCoreCommit_After(passIndexEntity);
                    return new BillResultOutput(result);
                }
                catch (BillHandleResultException ex)
                {
                    dbContext.Rollback();
                    return new BillResultOutput(ex.HandleResult);
                }
                catch (CustomRootException ex)
                {
                    // SavePass is the only entry point that logs the failure before rolling back.
                    logger.Log(LogLevel.Error, ex.Message, ex);
                    dbContext.Rollback();
                    return new BillResultOutput(new BillHandleResult()
                    {
                        Type = MsgType.WithError,
                        State = BillHandleState.Error,
                        Message = ex.Message
                    });
                }
                catch (Exception ex)
                {
                    // Unexpected exceptions are logged, rolled back and rethrown.
                    logger.Log(LogLevel.Error, ex.Message, ex);
                    dbContext.Rollback();
                    throw ex;
                }
                finally
                {
                    configuration.After();
                }
            }
        }

        #endregion

        #region 过帐核心方法

        /// <summary>
        /// This is the shared posting pipeline used by Pass, GenerateSave, SavePass and AllModify.
        /// It never opens or ends a transaction itself.
        /// </summary>
        private BillHandleResult passVch(IDbContext dbCon, PassBillIndexEntity entity)
        {
            var db = dbCon;

            // The PassVch stage is marked as running before any check, so the stage tracker shows
            // posting has started.
            billStateContext.Runing(BillPassStates.PassVch);

            // The draft check and the accounting-period control run before the subclass hooks.
            indexPassValidator.IsDraft(db, entity); // 已经过账.
            indexPassValidator.AccountControl(db, entity);  // 会计月不存在或已结账.
            // PassCore_Before can prepare or check data before PassCore runs, in the same context.
            PassCore_Before(db, entity);

            // The subclass does the actual posting, and its returned id replaces BillNumberID.
            var result = PassCore(db, entity);
            BillNumberID = result.BillNumberid;
            // Draft stock is subtracted only after a successful posting, and never for changes,
            // which pass IsAllModify on the posting entity.
            if (configuration.Settings.IsDraftQty && result.Type == MsgType.WithOk && result.State == BillHandleState.Success
                && !entity.IsAllModify)
            {
                //  草稿库存减少.
                var draftQtyStock = DraftQtyStock(db);
                draftQtyStock.Substract(new BillIndexEntity(entity.BillType, result.BillNumberid));
            }

            // Settlement here checks only Type, so an OK result triggers it whatever its State.
            if (result.Type == MsgType.WithOk)
            {
                Settle(db, new PassBillIndexEntity()
                {
                    BillNumberID = result.BillNumberid,
                    BillType = entity.BillType,
                    Poster = OperatorID,
                    PostTime = OperatorTime
                });
            }

            // PassCore_After runs whether or not the posting succeeded, and the PassCore result is
            // returned unchanged.
            PassCore_After(db, entity);

            return result;
        }

        #endregion

        /// <summary>
        /// 核心过账动作-由子类实现
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected abstract BillHandleResult PassCore(IDbContext dbContext, PassBillIndexEntity entity);

        /// <summary>
        /// 过账额外不影响主要过账逻辑操作放在这里
        /// </summary>
        /// <param name="input"></param>
        protected virtual void PassCoreCommit_After(PassBillIndexEntity input)
        {
        }

        /// <summary>
        /// 核心过账前置动作 
        /// </summary>
        /// <param name="db"></param>
        /// <param name="input"></param>
        protected virtual void PassCore_Before(IDbContext db, PassBillIndexEntity input)
        { }

        /// <summary>
        /// 核心过账后置动作
        /// </summary>
        protected virtual void PassCore_After(IDbContext db, PassBillIndexEntity input)
        { }

        #region 链式处理-子类实现

        /// <summary>
        /// 准备实体数据.
        /// </summary>
        /// <param name="obj"></param>
        protected abstract void PrepareData(TDto obj);

        /// <summary>
        /// 模型转换为实体.
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        protected abstract TEntity ToEntity(TDto dto);

        /// <summary>
        /// 保存子例.
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
        protected abstract BillHandleResult SaveCore(TDto dto, DomainEntityContext<TEntity> doMainContext);

        /// <summary>
        /// 审核前验证（验证日期控制，权限，其他）.
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
        protected abstract BillHandleResult AuditValidation(TDto dto, DomainEntityContext<TEntity> doMainContext);

        /// <summary>
        /// 提交审核
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
        protected abstract BillHandleResult SubmitAudit(TDto dto, DomainEntityContext<TEntity> doMainContext);

        /// <summary>
        /// 草稿检查使用的单据表.
        /// </summary>
        /// <returns></returns>
        protected abstract IList<string> BillDraftTable();
        #endregion

        /// <summary>
        /// This starts as the input id and is overwritten by the ids returned from save and
        /// PassCore, so later steps use the newest id.
        /// </summary>
        protected long BillNumberID { get; set; }

        protected virtual void SaveBefore_CommonValidator(IDbContext db, TDto input)
        {
            // The tenant's account must be active before any bill-code check.
            var commonDomainValidator = new CommonDomainValidator(db);
            commonDomainValidator.CheckAccountActived(session.TenantId);
            var tempBillCode = input.GetStringValue("BillCode");
            // BillCode is read by name from the input, and IfBillCode switches between the plain
            // check and the variant with confirmation.
            if (!userConfig.IfBillCode)
            {
                commonDomainValidator.CheckBillCode(input.BillType, tempBillCode, input.BillNumberID);
            }
            else
            {
                commonDomainValidator.CheckBillCodeWithConfirm(input.BillType, tempBillCode, input.BillNumberID);
            }
        }

        /// <summary>
        /// This empty hook is only called by GenerateSave, inside its transaction.
        /// </summary>
        protected virtual void BatchGenerateCopyUserDefine(IDbContext dbContext,TEntity input)
        {

        }

        /// <summary>
        /// This empty hook is only called by GenerateSave, with the eid and operation type passed
        /// straight through.
        /// </summary>
        protected virtual void RecordBillOperationLog(TEntity input, int eid, TelriDor.Web.Logger.BillOperationLog.BillOperationType type)
        {
        }

        #region 变更

        /// <summary>
        /// 变更
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public override BillResultOutput AllModify(TDto input)
        {
            if (input == null)
            {
                var result = new BillHandleResult();
                result.Message = "参数{0}错误。".FormatString(nameof(input));
                result.State = BillHandleState.Error;
                result.Type = MsgType.WithError;
                throw new BillHandleResultException(result);
            }

            // A change may save and then post, so both stages are registered up front.
            configuration.States = billStateContext.Initialize(BillPassStates.Save, BillPassStates.PassVch);

            // The base class's change fields and this class's fields start with the same id and
            // type.
            AllModifyBillNumberId = BillNumberID = input.BillNumberID;
            AllModifyBillType = BillType = input.BillType;

            PrepareData(input);

            // The subclass decides whether core data changed. That flag chooses between committing
            // after the save and also re-posting.
            input.IsCoreDataModify = AllModifyPrepareData(input, input.AllModifyInput);

            var entity = ToEntity(input);

            Before(input, entity);

            using (var dbContext = dbFactory.Create())
            {
                dbContext.BeginTransaction();
                try
                {
                    // The change path skips the Before(dbContext) hook that Save and SavePass run.
                    configuration.Initialize(dbContext);
                    var doMainContext = new DomainEntityContext<TEntity>(dbContext)
                    {
                        Entity = entity
                    };

                    // The core-modify hook runs only when core data changed, before the common
                    // pre-save hook.
                    if (input.IsCoreDataModify)
                    {
                        AllModifyCoreModifySaveBefore(input, doMainContext);
                    }

                    //保存前处理
                    AllModifySaveBefore(doMainContext);

                    // save follows its IsAllModify branch here: it skips the posted check and
                    // draft stock, and returns before SubmitAudit.
                    var result = save(input, doMainContext);
                    if ((result.State != BillHandleState.Success) || result.Type != MsgType.WithOk)
                    {
                        dbContext.Rollback();
                        return new BillResultOutput(result);
                    }

                    //保存后处理
                    AllModifySaveAfter(doMainContext, input);

                    // When no core data changed, the change commits right after the save and its
                    // after-hook, with no posting and no PassCoreCommit_After.
                    if (!input.IsCoreDataModify)
                    {
                        dbContext.Commit();
                        return new BillResultOutput(result);
                    }

                    BillNumberID = result.BillNumberid;

                    //进行过账处理
                    AllModifyCoreModifyPassBefore(input, doMainContext);
                    // The posting entity uses the id returned by the save, and the current user
                    // and time.
                    var passIndexEntity = new PassBillIndexEntity(BillType.ToInt(), BillNumberID);
                    passIndexEntity.Poster = session.UserId;
                    passIndexEntity.PostTime = DateTime.Now;
                    passIndexEntity.SID = input.GetIntValue("SID") ?? 0;
                    // Passing IsAllModify makes passVch skip its draft-stock subtraction.
                    passIndexEntity.IsAllModify = input.IsAllModify;
                    result = passVch(dbContext, passIndexEntity);
                    if (result == null || result.Type != MsgType.WithOk)
                    {
                        dbContext.Rollback();
                        return new BillResultOutput(result);
                    }


                    // An Exists check with the final argument 1 that returns true after re-posting
                    // is treated as an abnormal draft state and rolls back the whole change.
                    if (indexPassValidator.Exists(dbContext, new Bill_DraftEntity(BillType.ToInt(), BillNumberID, BillDraftTable()), 1))
                    {
                        dbContext.Rollback();
                        return new BillResultOutput(new BillHandleResult
                        {
                            Type = MsgType.WithError,
                            State = BillHandleState.Error,
                            Message = string.Format("单据过账失败,请确认后重试！{0}", "检查过账后单据的Draft状态异常！")
                        });
                    }
                    if (result == null || result.Type != MsgType.WithOk)
                    {
                        dbContext.Rollback();
                        return new BillResultOutput(result);
                    }

                    // This is the last hook inside the transaction, so anything it writes is
                    // committed with the change.
                    AllModifyCommit_Before(dbContext);

                    // PassCoreCommit_After runs only after this commit, on the re-posted bill.
                    dbContext.Commit();
                    PassCoreCommit_After(passIndexEntity);
                    return new BillResultOutput(result);
                }
                catch (BillHandleResultException ex)
                {
                    dbContext.Rollback();
                    return new BillResultOutput(ex.HandleResult);
                }
                catch (CustomRootException ex)
                {
                    dbContext.Rollback();
                    return new BillResultOutput(new BillHandleResult()
                    {
                        Type = MsgType.WithError,
                        Message = ex.Message
                    });
                }
                catch (Exception ex)
                {
                    dbContext.Rollback();
                    throw ex;
                }
                finally
                {
                    configuration.After();
                }
            }
        }

        #endregion
    }
}
