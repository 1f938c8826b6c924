/*
 * Runs a manufacturing bill through validation, saving, posting and full modification inside one
 * database transaction, and leaves the bill-specific work to subclasses through abstract and
 * virtual hooks. The public entry points Save, GenerateSave, SavePass and AllModify each set
 * configuration.States from the shared state context, open a context and begin a transaction, and
 * call configuration.Initialize. Most then go through the private save pipeline and, when posting,
 * through passVch, which runs the draft and account checks, PassCore and the draft stock release.
 * A result that is not both Success and WithOk is rolled back and returned; a
 * BillHandleResultException or CustomRootException is also rolled back and returned; any other
 * exception is rolled back and rethrown. configuration.After runs in every finally block. The
 * BillNumberID and BillType properties are overwritten by each call, so calls on one instance
 * share them.
 */
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AllModify;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.PassVch;
using TelriDor.Web.Caches;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.GoodsStocks;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application
{
    /// <summary>
    /// 所有制造单据验证保存过账删除提供程序
    /// </summary>
    /// <typeparam name="TEntity">实体类型</typeparam>
    /// <typeparam name="TDto">输入的模型类</typeparam>
    public abstract class SelfMadeBaseBillPassVchProvider<TDto, TEntity> : AllModifyBaseProvider<TDto, TEntity>
         where TDto : BillInputDto
         where TEntity : IEntity
    {
        /// <summary>
        /// session
        /// </summary>
        protected readonly ITelriDorSession session;
        /// <summary>
        /// cache
        /// </summary>
        protected readonly ICacheDefineManager defineManager;
        /// <summary>
        /// 日志
        /// </summary>
        protected readonly ILogger logger = NullLogger.Instance;
        /// <summary>
        /// 配置
        /// </summary>
        protected TelriDor.Web.Caches.UserconfigNameEntity userConfig = new Caches.UserconfigNameEntity();
        /// <summary>
        /// 当前操作人ID
        /// </summary>
        protected int OperatorID { get; set; }
        /// <summary>
        /// 当前操作时间
        /// </summary>
        protected DateTime OperatorTime { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        protected BillType BillType { get; set; } = (BillType)(-1);
        /// <summary>
        /// 状态上下文
        /// </summary>
        protected readonly BillPassStatesContext billStateContext;
        /// <summary>
        /// 数据库连接工厂
        /// </summary>
        public IDbContextFactory dbFactory { get; protected set; }
        /// <summary>
        /// resultOutput 添加异常消息 排除掉默认异常
        /// </summary>
        protected readonly IBillIndexPassValidation indexPassValidator;
        /// <summary>
        /// 配置
        /// </summary>
        protected readonly IBillPassVchConfiguration configuration;
        /// <summary>
        /// 开启事务之前的操作
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="entity"></param>
        protected abstract void TransactionBefore(TDto obj, TEntity entity);
        /// <summary>
        /// 具体的过账操作
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected abstract BillHandleResult PassCore(IDbContext dbContext, PassBillIndexEntity entity);
        /// <summary>
        /// 单据草稿表
        /// </summary>
        /// <returns></returns>
        protected abstract IList<string> BillDraftTable();
        /// <summary>
        /// 输入的数据放入到临时变量
        /// </summary>
        /// <param name="obj"></param>
        protected abstract void PrepareData(TDto obj);
        /// <summary>
        /// 数据转换
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        protected abstract TEntity ToEntity(TDto dto);
        /// <summary>
        /// 具体的保存操作
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
        protected abstract BillHandleResult SaveCore(TDto dto, DomainEntityContext<TEntity> doMainContext);
        /// <summary>
        /// 审核验证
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
        /// 构造函数
        /// </summary>
        /// <param name="passVchConfiguration"></param>
        /// <param name="factory"></param>
        /// <param name="indexPassValidator"></param>
        public SelfMadeBaseBillPassVchProvider(IBillPassVchConfiguration passVchConfiguration, IDbContextFactory factory, IBillIndexPassValidation indexPassValidator)
        {
            // A fresh state context per provider; its Initialize result becomes
            // configuration.States in every entry point, and Runing marks the phase currently
            // executing.
            this.billStateContext = new BillPassStatesContext();
            this.dbFactory = factory;
            this.configuration = passVchConfiguration;
            // Logger, session and cache manager all come from the configuration, so it must
            // already carry them when the provider is built; this replaces the NullLogger set by
            // the field initializer.
            this.logger = passVchConfiguration.Log;
            this.session = passVchConfiguration.Session;
            this.defineManager = passVchConfiguration.DefineCacheManager;
            // The user configuration is read once, at construction; its IfBillCode flag later
            // selects which bill-code duplicate check SaveBefore_CommonValidator uses.
            this.userConfig = defineManager.UserConfig(session);
            this.indexPassValidator = indexPassValidator;
            // Must run after session is assigned, because Initialize reads session.UserId.
            Initialize();
            // InitializeConfiguration is virtual, so a subclass override runs here, from the base
            // constructor, before the subclass constructor body has executed; the base version
            // just invokes this empty action.
            this.InitializeConfiguration(config => { });
        }
        /// <summary>
        /// 初始化配置
        /// </summary>
        /// <param name="action"></param>
        public virtual void InitializeConfiguration(Action<IBillPassVchConfiguration> action = null)
        {
            // A null action is skipped, so calling with no argument changes nothing.
            action?.Invoke(this.configuration);
        }
        /// <summary>
        /// 初始化数据
        /// </summary>
        private void Initialize()
        {
            // Captured once, when the provider is constructed; the posting paths stamp PostTime
            // with their own DateTime.Now rather than reusing OperatorTime.
            OperatorID = session.UserId;
            OperatorTime = DateTime.Now;
        }
        /// <summary>
        /// 草稿库存
        /// </summary>
        /// <param name="dbContext"></param>
        /// <returns></returns>
        protected virtual IBillDraftQtyStock DraftQtyStock(IDbContext dbContext)
        {
            // Creates a new draft-stock provider bound to the given context on every call, so
            // Substract and Add take part in that context's transaction.
            return configuration.CreateProvider<IBillDraftQtyStock>(dbContext);
        }
        #region 过账
        /// <summary>
        /// 过账(单一过账)
        /// </summary>
        /// <param name="passIndexEntity"></param>
        /// <returns></returns>
        public virtual BillResultOutput Pass(IDbContext dbContext, PassBillIndexEntity passIndexEntity)
        {
            #region ***初始状态***
            // Pass marks only the PassVch phase. It uses the caller's context as given and never
            // begins, commits or rolls back a transaction, so the caller decides the outcome.
            configuration.States = billStateContext.Initialize(BillPassStates.PassVch);
            configuration.Initialize(dbContext);
            #endregion
            // 调用方已经实现任务调度
            BillHandleResult result = passVch(dbContext, passIndexEntity);
            // A null result from passVch is turned into an error output that still carries the
            // bill number, so the caller always receives a populated BillResultOutput.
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
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public virtual BillResultOutput Save(TDto input)
        {
            // Null input throws instead of returning an output, unlike later failures, which are
            // returned as results.
            if (input == null)
            {
                BillHandleResult result = new BillHandleResult();
                result.Message = "参数{0}错误。".FormatString("input");
                result.State = BillHandleState.Error;
                result.Type = MsgType.WithError;
                throw new BillHandleResultException(result);
            }

            #region ###初始状态###
            // Only the Save phase is initialized here, in contrast with SavePass and AllModify,
            // which also initialize PassVch.
            configuration.States = billStateContext.Initialize(BillPassStates.Save);
            #endregion

            // Copied before PrepareData and ToEntity so that subclass hooks can read the current
            // bill number and type; the number is replaced after a successful save.
            BillNumberID = input.BillNumberID;
            BillType = input.BillType;
            // 输入的数据,放入到临时变量
            PrepareData(input);
            // 数据转换
            TEntity entity = ToEntity(input);
            // PrepareData and ToEntity have already run without a context, so an exception from
            // them propagates before any transaction exists.
            using (var dbContext = dbFactory.Create())
            {
                dbContext.BeginTransaction();
                try
                {
                    configuration.Initialize(dbContext);
                    DomainEntityContext<TEntity> domainentity = new DomainEntityContext<TEntity>(dbContext) { Entity = entity };
                    BillHandleResult result = save(input, domainentity);
                    // Success needs both fields set: for example, State Success with Type
                    // WithError still rolls back and is returned as it stands.
                    if (result.State != BillHandleState.Success || result.Type != MsgType.WithOk)
                    {
                        dbContext.Rollback();
                        return new BillResultOutput(result);
                    }
                    // Takes the number reported by the save, which may differ from
                    // input.BillNumberID, so later steps and subclasses see the saved bill.
                    this.BillNumberID = result.BillNumberid;
                    dbContext.Commit();
                    return new BillResultOutput(result);
                }
                catch (BillHandleResultException ex)
                {
                    // The exception carries a complete BillHandleResult, and that result is
                    // returned unchanged.
                    dbContext.Rollback();
                    return new BillResultOutput(ex.HandleResult);
                }
                catch (CustomRootException ex)
                {
                    dbContext.Rollback();
                    // Only Type and Message are filled from the exception; State and BillNumberid
                    // keep their defaults.
                    return new BillResultOutput(new BillHandleResult
                    {
                        Type = MsgType.WithError,
                        Message = ex.Message
                    });
                }
                catch (Exception ex)
                {
                    // Any other exception is rolled back and propagated to the caller instead of
                    // being converted into an output.
                    dbContext.Rollback();
                    throw ex;
                }
                finally
                {
                    // Runs on every exit path, including the early returns and the rethrow above.
                    configuration.After();
                }
            }
        }
        /// <summary>
        /// 保存并过账（用于生产记录单）
        /// </summary>
        /// <param name="input"></param>
        /// <param name="eid"></param>
        /// <param name="type"></param>
        /// <param name="isPass"></param>
        /// <returns></returns>
        public virtual BillResultOutput GenerateSave(TDto input, int eid, TelriDor.Web.Logger.BillOperationLog.BillOperationType type, bool isPass = false)
        {
            // GenerateSave calls SaveCore directly instead of the save pipeline. That skips
            // AuditValidation, the existence, posted-draft and bill-code checks, the draft-stock
            // steps and SubmitAudit. It also never calls TransactionBefore.
            if (input == null)
            {
                BillHandleResult result = new BillHandleResult();
                result.Message = "参数{0}错误。".FormatString("input");
                result.State = BillHandleState.Error;
                result.Type = MsgType.WithError;
                throw new BillHandleResultException(result);
            }

            #region ###初始状态###
            configuration.States = billStateContext.Initialize(BillPassStates.Save);
            #endregion

            BillNumberID = input.BillNumberID;
            BillType = input.BillType;
            // 输入的数据,放入到临时变量
            PrepareData(input);
            // 数据转换
            TEntity entity = ToEntity(input);
            // PrepareData and ToEntity run before the context is created, as in Save.
            using (var dbContext = dbFactory.Create())
            {
                dbContext.BeginTransaction();
                try
                {
                    configuration.Initialize(dbContext);
                    DomainEntityContext<TEntity> domainentity = new DomainEntityContext<TEntity>(dbContext) { Entity = entity };
                    // SaveCore is called directly here; compare Save, which routes the same input
                    // through save().
                    BillHandleResult result = SaveCore(input, domainentity);
                    if (result.State != BillHandleState.Success || result.Type != MsgType.WithOk)
                    {
                        dbContext.Rollback();
                        return new BillResultOutput(result);
                    }
                    this.BillNumberID = result.BillNumberid;
                    if (result == null || result.Type != MsgType.WithOk)
                    {
                        dbContext.Rollback();
                        return new BillResultOutput(result);
                    }


                    // Receives the transaction's context, so anything it writes is undone if the
                    // later posting step rolls back.
                    BatchGenerateCopyUserDefine(dbContext, entity);

                    // Called with the entity, eid and operation type only, not the context; the
                    // base implementation does nothing.
                    RecordBillOperationLog(entity, eid, type);

                    // Built even when isPass is false, but it is only filled in and used when
                    // posting.
                    PassBillIndexEntity passBillIndexEntity = new PassBillIndexEntity(BillType.ToInt(), BillNumberID);
                    if (isPass)
                    {
                        passBillIndexEntity.Poster = session.UserId;
                        passBillIndexEntity.PostTime = DateTime.Now;
                        // SID is read from the input by name and becomes 0 when absent.
                        passBillIndexEntity.SID = input.GetIntValue("SID") ?? 0;
                        result = passVch(dbContext, passBillIndexEntity);
                        if (result == null || result.Type != MsgType.WithOk)
                        {
                            dbContext.Rollback();
                            return new BillResultOutput(result);
                        }
                        else
                        {
                            // Draft表单据r状态错误
                            if (indexPassValidator.Exists(dbContext, new Bill_DraftEntity(BillType.ToInt(), BillNumberID, BillDraftTable()), 1))
                            {
                                // After a successful post, Exists is asked (last argument 1) about
                                // this bill in the BillDraftTable() tables. A hit means the draft
                                // state is wrong after posting, so the whole save and post is
                                // rolled back with an error.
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
                    }
                    // One commit covers the save, the user-defined copy and, when isPass is true,
                    // the post.
                    dbContext.Commit();

                    //放在外层确保提交,未捕获异常
                    if (isPass)
                    {
                        // Runs only when posting and only after Commit, so its work is not part of
                        // the rolled-back unit; an exception thrown here still reaches the catch
                        // blocks below.
                        PassCoreCommit_After(passBillIndexEntity);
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
                    return new BillResultOutput(new BillHandleResult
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
        /// 基础表校验
        /// </summary>
        /// <param name="input"></param>
        protected void indexSaveValidation(TDto input, IDbContext db)
        {
            // AutoMapper copies the input's matching members into a BillIndexSaveValidationEntity.
            // The BillType enum is converted to int through ToInt, and MemberList.None turns off
            // unmapped-member validation. A new mapper configuration is built on every call.
            var entity = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<BillType, int>().ConvertUsing(obj => obj.ToInt());
                cfg.CreateMap<TDto, BillIndexSaveValidationEntity>(MemberList.None);
            }).CreateMapper().Map<BillIndexSaveValidationEntity>(input);
            // The validator is created on the current context, so its queries see uncommitted
            // changes made earlier in this transaction.
            var indexValidation = configuration.CreateProvider<IBillIndexSaveValidation>(db);

            // Task bills and play bills skip the date check; for every other type CheckBillDate is
            // the only check this method makes.
            if (entity.BillType != BillType.SELFMADE_TASKBILL_VCHTYPE.ToInt() && entity.BillType != BillType.SELFMADE_PLAYBILL_VCHTYPE.ToInt())
            {
                indexValidation.CheckBillDate(entity);
            }
        }
        /// <summary>
        /// 保存验证
        /// </summary>
        /// <param name="input"></param>
        protected virtual BillHandleResult save(TDto input, DomainEntityContext<TEntity> doMainContext)
        {
            // Audit validation runs first; any Type other than WithOk returns before the state
            // context is marked and before any other check.
            BillHandleResult handle = AuditValidation(input, doMainContext);
            if (handle.Type != MsgType.WithOk)
            {
                doMainContext.dbContext.Rollback();
                return handle;
            }

            // From here on, the state context records that the Save phase is running.
            this.billStateContext.Runing(BillPassStates.Save);
            var db = doMainContext.dbContext;
            // Common_Point -> 判断账套过账状态
            Validation_AllowUser(input, db);
            // The date check runs after the account check and before the existence check; its
            // failures propagate out of save.
            indexSaveValidation(input, db);

            // The bill must already exist in the index; otherwise a BillHandleResultException is
            // thrown, which the entry point rolls back and returns.
            if (!indexPassValidator.BillIsExists(db, new BillIndexEntity(input.BillType, input.BillNumberID)))
                throw 
                    BillHandleResultException_Extenstions.ToBillHandle_Exception(string.Format("单据保存失败,请确认后重试！原因：{0}", "检测到该单据不存在"));
            // The already-posted draft check is skipped for task, play, plan-adjust, plan-conform
            // and MRP bills and for full modifications. For other bills, a hit from Exists with
            // last argument 0 throws "already posted".
            if (input.BillType != BillType.SELFMADE_TASKBILL_VCHTYPE
                && input.BillType != BillType.SELFMADE_PLAYBILL_VCHTYPE
                && input.BillType != BillType.PlanAdjust
                && input.BillType != BillType.PlanConform
                && input.BillType != BillType.MRP_VCHTYPE
                && !input.IsAllModify)
            {
                // 草稿Draft表数据r为1，单据已经过账
                if (indexPassValidator.Exists(db, new Bill_DraftEntity(input.BillType.ToInt(),
                 input.BillNumberID, BillDraftTable()), 0))
                    throw BillHandleResultException_Extenstions.ToBillHandle_Exception(string.Format("单据保存失败,请确认后重试！原因：{0}", "检测到该单据已经过账"));
            }
            // 保存之前可能存在的基础公共操作
            SaveBefore_CommonValidator(db, input);
            // 是否归还草稿库存
            if (configuration.Settings.IsDraftQty && !(input.IsAllModify))
            {
                // 根据草稿单号还库存&&删除草稿表
                DraftQtyStock(db).Substract(new BillIndexEntity(input.BillType, input.BillNumberID));
            }
            // 具体的保存操作
            handle = SaveCore(input, doMainContext);

            // 草稿库存
            if (configuration.Settings.IsDraftQty
                && handle.Type == MsgType.WithOk
                && handle.State == BillHandleState.Success
                && !(input.IsAllModify))
            {
                // 保存预定
                DraftQtyStock(db).Add(new BillIndexEntity(input.BillType, handle.BillNumberid));
            }

            // A failed save is returned before SubmitAudit, which may commit; the caller rolls back.
            if (handle.State != BillHandleState.Success || handle.Type != MsgType.WithOk) return handle;

            // When IsDraftQty is on, the reservation under the old number was returned before
            // SaveCore and re-added under the number SaveCore reports, but only on success. A full
            // modification skipped both of those steps and the posted-draft check, and here it
            // also skips SubmitAudit.
            if (input.IsAllModify) return handle;

            // 保存验证并提交草稿
            var r = this.SubmitAudit(input, doMainContext);
            // A SubmitAudit result that is not WithOk is returned in place of the save result, so
            // the caller sees the audit failure.
            if (r.Type != MsgType.WithOk) return r;

            // On success the SaveCore result is returned, not the SubmitAudit one, so the caller
            // reads BillNumberid from SaveCore.
            return handle;
        }
        /// <summary>
        /// 通用保存验证
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="input"></param>
        protected virtual void SaveBefore_CommonValidator(IDbContext dbContext, TDto input)
        {
            // Built on the transaction's context, so its checks see rows written earlier in the
            // same save.
            CommonDomainValidator commonDomainValidator = new CommonDomainValidator(dbContext);

            // 公共单据部分状态和数据验证
            commonDomainValidator.CheckAccountActived(session.TenantId);

            // 检查单据编号
            var billCode = input.GetStringValue("BillCode");
            // The bill code is checked unless the bill is generated and has no code. For example,
            // IfGenerate true with an empty code skips the check, while IfGenerate false checks
            // even an empty code.
            if (!input.IfGenerate || !string.IsNullOrEmpty(billCode))
            {
                // IfBillCode false uses the plain CheckBillCode; any other value uses
                // CheckBillCodeWithConfirm.
                if (this.userConfig.IfBillCode == false)
                {
                    commonDomainValidator.CheckBillCode(input.BillType, billCode, input.BillNumberID);
                }
                else
                {
                    // 重复弹窗提示，取消保存，点击“确定”保存
                    commonDomainValidator.CheckBillCodeWithConfirm(input.BillType, billCode, input.BillNumberID);
                }
            }
        }
        /// <summary>
        /// 校验账套和帐号是否有效(过账,保存,全面修改)
        /// </summary>
        protected void Validation_AllowUser(TDto obj, IDbContext db)
        {
            // Delegates the check to the pass validator on the current transaction's context.
            indexPassValidator.Validation_AllowUser(db);
        }
        /// <summary>
        /// 保存之后并过账
        /// </summary>
        /// <param name="input"></param>
        public virtual BillResultOutput SavePass(TDto input)
        {
            // Same preparation as Save, except that both the Save and PassVch phases are
            // initialized, and TransactionBefore runs before the context is opened.
            if (input == null)
            {
                BillHandleResult result = new BillHandleResult();
                result.Message = "参数{0}错误。".FormatString("input");
                result.State = BillHandleState.Error;
                result.Type = MsgType.WithError;
                throw new BillHandleResultException(result);
            }

            #region ###初始状态###
            // Both phases are registered up front; save() and passVch each mark their own phase as
            // running when they reach it.
            configuration.States = billStateContext.Initialize(BillPassStates.Save, BillPassStates.PassVch);
            #endregion

            BillNumberID = input.BillNumberID;
            BillType = input.BillType;
            // 输入的数据,放入到临时变量
            PrepareData(input);
            // 数据转换
            TEntity entity = ToEntity(input);
            // Runs after ToEntity and before the context exists, so it is outside the transaction
            // and is not undone by a rollback.
            TransactionBefore(input, entity);
            using (var dbContext = dbFactory.Create())
            {
                dbContext.BeginTransaction();
                try
                {
                    configuration.Initialize(dbContext);
                    DomainEntityContext<TEntity> domainentity = new DomainEntityContext<TEntity>(dbContext) { Entity = entity };
                    // Goes through the full save pipeline: audit validation, account, date and
                    // existence checks, the draft-stock steps and SubmitAudit.
                    BillHandleResult result = save(input, domainentity);
                    if (result.State != BillHandleState.Success || result.Type != MsgType.WithOk)
                    {
                        dbContext.Rollback();
                        return new BillResultOutput(result);
                    }
                    // Posting uses the number returned by the save, not the one from the input.
                    this.BillNumberID = result.BillNumberid;

                    PassBillIndexEntity passBillIndexEntity = new PassBillIndexEntity(BillType.ToInt(), BillNumberID);
                    passBillIndexEntity.Poster = session.UserId;
                    passBillIndexEntity.PostTime = DateTime.Now;
                    passBillIndexEntity.SID = input.GetIntValue("SID") ?? 0;
                    // Posts on the same context and transaction as the save, so a posting failure
                    // also rolls back the save.
                    result = passVch(dbContext, passBillIndexEntity);
                    if (result == null || result.Type != MsgType.WithOk)
                    {
                        dbContext.Rollback();
                        return new BillResultOutput(result);
                    }
                    // Draft表单据状态错误
                    if (indexPassValidator.Exists(dbContext, new Bill_DraftEntity(BillType.ToInt(),
                     BillNumberID, BillDraftTable()), 1))
                    {
                        // The same post-posting draft check as in GenerateSave: a hit on Exists
                        // with 1 undoes both the save and the post.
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
                    // A single commit makes the save and the post durable together.
                    dbContext.Commit();

                    //放在外层确保提交,未捕获异常
                    PassCoreCommit_After(passBillIndexEntity);

                    // The output carries the posting result, not the save result.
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
                    return new BillResultOutput(new BillHandleResult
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
        /// Order matters: mark PassVch running, then IsDraft and AccountControl, then
        /// PassCore_Before, PassCore, the draft-stock release and PassCore_After, all on the
        /// caller's context. It never commits or rolls back.
        /// </summary>
        private BillHandleResult passVch(IDbContext dbCon, PassBillIndexEntity entity)
        {
            this.billStateContext.Runing(BillPassStates.PassVch);
            indexPassValidator.IsDraft(dbCon, entity);
            indexPassValidator.AccountControl(dbCon, entity);
            //过账前验证，根据需求添加
            PassCore_Before(dbCon, entity);
            var handleResult = PassCore(dbCon, entity);
            // 处理草稿库存
            if (configuration.Settings.IsDraftQty && handleResult.Type == MsgType.WithOk
                && handleResult.State == BillHandleState.Success && !entity.IsAllModify)
            {
                // On a successful post that is not a full modification, the draft reservation is
                // released under the number PassCore reported.
                DraftQtyStock(dbCon).Substract(new BillIndexEntity(entity.BillType, handleResult.BillNumberid));
            }

            //后续验证，根据需求添加
            PassCore_After(dbCon, entity);

            // The PassCore result is returned even though PassCore_After ran after it; that hook
            // can only affect the outcome by throwing.
            return handleResult;
        }
        /// <summary>
        /// 过账之前验证
        /// </summary>
        /// <param name="input"></param>
        protected virtual void PassCore_Before(IDbContext db, PassBillIndexEntity input)
        {
        }
        /// <summary>
        /// 过账提交操作后验证
        /// </summary>
        /// <param name="input"></param>
        protected virtual void PassCoreCommit_After(PassBillIndexEntity input)
        {
        }
        /// <summary>
        /// 过账后验证
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        protected virtual void PassCore_After(IDbContext db, PassBillIndexEntity input)
        {
        }

        /// <summary>
        /// Shared by all the entry points and hooks: set from the input at the start of each call,
        /// then replaced by the saved bill's number.
        /// </summary>
        protected long BillNumberID { get; set; }

        /// <summary>
        /// （表单定义）批量生产复制用户自定义数据
        /// </summary>
        protected virtual void BatchGenerateCopyUserDefine(IDbContext dbContext, TEntity input)
        {
        }

        /// <summary>
        /// 记录单据操作日志
        /// </summary>
        /// <param name="input"></param>
        /// <param name="eid"></param>
        /// <param name="type"></param>
        protected virtual void RecordBillOperationLog(TEntity input, int eid, TelriDor.Web.Logger.BillOperationLog.BillOperationType type)
        {
        }
        #endregion

        #region 全面修改
        /// <summary>
        /// 全面修改
        /// </summary>
        /// <param name="input">单据模型</param>
        public override BillResultOutput AllModify(TDto input)
        {
            // Full modification: it prepares the modification data, saves through the pipeline and
            // posts only when core data changed.
            if (input == null)
            {
                BillHandleResult result = new BillHandleResult();
                result.Message = "参数{0}错误。".FormatString("input");
                result.State = BillHandleState.Error;
                result.Type = MsgType.WithError;
                throw new BillHandleResultException(result);
            }

            #region ### 初始状态 ###
            configuration.States = billStateContext.Initialize(BillPassStates.Save, BillPassStates.PassVch);
            #endregion

            // Also fills the base class's AllModify bill number and type, so the inherited
            // full-modification members see the same bill.
            AllModifyBillNumberId = BillNumberID = input.BillNumberID;
            AllModifyBillType = BillType = input.BillType;
            // 输入的数据,放入到临时变量
            PrepareData(input);
            // AllModifyPrepareData decides whether this is a core-data change, and that flag later
            // decides whether posting happens at all.
            input.IsCoreDataModify = this.AllModifyPrepareData(input, input.AllModifyInput);

            // 数据转换
            TEntity entity = ToEntity(input);
            // As in SavePass, this runs before the context is created and outside the transaction.
            TransactionBefore(input, entity);
            using (var dbContext = dbFactory.Create())
            {
                dbContext.BeginTransaction();
                try
                {
                    configuration.Initialize(dbContext);
                    DomainEntityContext<TEntity> domainentity = new DomainEntityContext<TEntity>(dbContext) { Entity = entity };

                    // 核心修改保存前验证
                    if (input.IsCoreDataModify)
                    {
                        // The extra pre-save step for core changes runs inside the transaction,
                        // before the generic AllModifySaveBefore.
                        AllModifyCoreModifySaveBefore(input, domainentity);
                    }
                    AllModifySaveBefore(domainentity);

                    // Whether save() skips the posted-draft check, the draft-stock steps and
                    // SubmitAudit depends on input.IsAllModify.
                    BillHandleResult result = save(input, domainentity);
                    if (result.State != BillHandleState.Success || result.Type != MsgType.WithOk)
                    {
                        dbContext.Rollback();
                        return new BillResultOutput(result);
                    }
                    // Runs only after a successful save and before the commit-or-post decision,
                    // inside the transaction.
                    AllModifySaveAfter(domainentity, input);

                    // 非核心单据不需要过账
                    if (!(input.IsCoreDataModify))
                    {
                        // Without a core-data change the save is committed straight away and
                        // nothing is posted; BillNumberID is not updated from the result on this
                        // path.
                        dbContext.Commit();
                        return new BillResultOutput(result);
                    }

                    this.BillNumberID = result.BillNumberid;

                    #region ### 过账 ###

                    // 核心修改过账之前操作
                    this.AllModifyCoreModifyPassBefore(input, domainentity);

                    PassBillIndexEntity passBillIndexEntity = new PassBillIndexEntity(BillType.ToInt(), BillNumberID);
                    passBillIndexEntity.Poster = session.UserId;
                    passBillIndexEntity.PostTime = DateTime.Now;
                    passBillIndexEntity.SID = input.GetIntValue("SID") ?? 0;
                    // Passing IsAllModify on makes passVch skip the draft-stock release when the
                    // flag is true.
                    passBillIndexEntity.IsAllModify = input.IsAllModify;
                    result = passVch(dbContext, passBillIndexEntity);
                    if (result == null || result.Type != MsgType.WithOk)
                    {
                        dbContext.Rollback();
                        return new BillResultOutput(result);
                    }
                    // Draft表单据状态错误
                    if (indexPassValidator.Exists(dbContext, new Bill_DraftEntity(BillType.ToInt(),
                        BillNumberID, this.BillDraftTable()), 1))
                    {
                        // The same post-posting draft check as in SavePass; a hit undoes the
                        // modification and the post.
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
                    #endregion
                    // The last hook inside the transaction; an exception here rolls back
                    // everything done so far.
                    this.AllModifyCommit_Before(dbContext);

                    // Commits the save, the core-modification steps and the post together.
                    dbContext.Commit();

                    //放在外层确保提交,未捕获异常
                    this.PassCoreCommit_After(passBillIndexEntity);

                    // The output carries the posting result.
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
                    return new BillResultOutput(new BillHandleResult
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
        /// <summary>
        /// 析构函数
        /// </summary>
        ~SelfMadeBaseBillPassVchProvider()
        {
            // The finalizer only clears the userConfig reference.
            this.userConfig = null;
        }
    }
}
