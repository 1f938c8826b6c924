/*
 * Saves, posts and loads account credence bills through stored procedures, and wraps the writes of
 * Save and Pass in a transaction on a context the service creates itself. Save and Pass first read
 * the bill's audit status in a separate context and turn away bills that are under review. They
 * then run the shared private cores: SaveCore writes the index, then the detail rows keyed by the
 * index's BillNumberId, then annexes, custom columns and possibly the code seed, while PassCore
 * validates the bill and calls the posting procedure. The entity, context, validator and helper
 * are held in instance properties between these calls, so the cores only work after a public
 * method has set them. After saving, the bill is mapped with AutoMapper and sent to the auditing
 * provider, whose result decides the returned message and whether the status becomes NoNeedAudit.
 */
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Config;
using System;
using System.Data;
using System.Linq;
using Galbenia.Dependency;

namespace TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Domain
{
    /// <summary>
    /// 领域服务；
    /// </summary>
    public class AccountCredenceBillDomainService : IAccountCredenceBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Context that the private cores write through. Save and Pass assign a fresh one before
        /// each transaction, and SaveAndPass assigns the caller's. This makes one instance hold
        /// per-call state, so calls on the same instance should not overlap.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// Bill being processed by the current call. SaveCore, PassCore and the index and detail
        /// writers read it, and BillIndexSave writes the new BillNumberId back into it.
        /// </summary>
        protected AccountCredenceBillEntity accountCredenceBillEntity { get; set; }

        /// <summary>
        /// Set only in the constructor. Every context this service opens comes from here, except
        /// the one passed to SaveAndPass.
        /// </summary>
        protected IDbContextFactory DbContextFacotry
        {
            get;
        }

        /// <summary>
        /// Rebuilt on the current IDbContext at the start of each core, so annex, custom-column and
        /// seed writes join that core's transaction.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// Also rebuilt per core, bound to both the current context and the current entity.
        /// </summary>
        protected IAccountCredenceBillDomainValidator Validator { get; set; }
        /// <summary>
        /// Defaults to the container's shared log. It is used only when the index or detail
        /// procedures fail.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = TelriDor.Web.FrameWorks.IocInstance.Log;
        /// <summary>
        /// Only the context factory is injected. The auditing provider is resolved from the
        /// container inside each call, and the validator and helper are built inside each core.
        /// </summary>
        public AccountCredenceBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="entity"></param>
        public BillHandleResult Save(AccountCredenceBillEntity entity)
        {
            //审核校验
            if (entity == null)
            {
                // A null entity throws at once, before any context is opened.
                throw new NullReferenceException("entity");
            }
            this.accountCredenceBillEntity = entity;
            // Resolved per call. The same provider instance serves both the status lookup and the
            // later Verify and UpdateBillIfAudit calls of this Save.
            var billAuditingProvider = IocInstance.Resolve<TelriDor.Web.BillPublicService.Auditing.IBillAuditingProvider>();
            using (var _IDbContext = this.DbContextFacotry.Create())
            {
                // For a bill not yet inserted, BillNumberId still holds -1 at this point, and the
                // lookup is made with that value.
                var auditingParam = new TelriDor.Web.BillPublicService.Auditing.QueryBillStatusDto()
                {
                    BillnumberID = accountCredenceBillEntity.BillNumberId,
                    BillType = accountCredenceBillEntity.BillType
                };
                // This lookup runs in its own short-lived context with no transaction. The context
                // is disposed before the save transaction opens.
                var ifAudit = billAuditingProvider.QueryBillStatus(_IDbContext, auditingParam);
                // The entity carries the looked-up status into the save. A NoNeedAudit or TurnDown bill
                // goes in as status 0 so it is stored as editable again.
                accountCredenceBillEntity.IfAudit = ifAudit;
                if (ifAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.NoNeedAudit || ifAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.TurnDown) { accountCredenceBillEntity.IfAudit = 0; }
                // Both in-review states block the save. A bill already approved (AuditedPass) is also
                // refused below, so only OriginalDraft, NoNeedAudit or TurnDown bills reach the transaction.
                if (ifAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.Auditing || ifAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.WaitAudit)
                {
                    // The refusal is returned without opening the save transaction, so nothing is
                    // written.
                    return new BillHandleResult() { BillNumberid = accountCredenceBillEntity.BillNumberId, Type = MsgType.WithError, Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", accountCredenceBillEntity.BillCode) };
                }
                else if (ifAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.AuditedPass)
                {
                    return new BillHandleResult() { BillNumberid = accountCredenceBillEntity.BillNumberId, Type = MsgType.WithError, Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", accountCredenceBillEntity.BillCode) };
                }
            }

            // Stored in the property before SaveCore runs, because SaveCore and every writer it
            // calls take the context from this property rather than from a parameter.
            this.IDbContext = this.DbContextFacotry.Create();
            using (this.IDbContext)
            {
                this.IDbContext.BeginTransaction();
                try
                {
                    // Index, details, annexes, custom columns and seed are all written in this one
                    // transaction, so they commit or roll back together.
                    this.SaveCore();
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException bhrEx)
                {
                    // A BillHandleResultException carries a ready result. Rolling back discards
                    // every partial write, and the carried result is returned to the caller in
                    // place of an exception.
                    this.IDbContext.Rollback();
                    return bhrEx.HandleResult;
                }
                catch (Exception Ex)
                {
                    // Any other failure also rolls back, but it propagates to the caller instead
                    // of becoming a result.
                    this.IDbContext.Rollback();
                    throw Ex;
                }
            }


            //审核校验
            var mapperConfiguration = new MapperConfiguration(configExpression =>
            {
                // Header and detail maps are both registered so that the entity's Details
                // collection maps into the params' detail items. The configuration is rebuilt on
                // every call.
                configExpression.CreateMap<AccountCredenceBillEntity, AuditingReasonParams>();
                configExpression.CreateMap<AccountCredenceBillEntityDetail, AuditingReasonDetailsParams>();
            });

            var mapper = mapperConfiguration.CreateMapper();
            // The entity is mapped after SaveCore, so a new bill is verified with the BillNumberId
            // that the insert assigned, not -1.
            AuditingReasonParams auditingReasonParams = mapper.Map<AuditingReasonParams>(this.accountCredenceBillEntity);
            // The user-defined index and detail values are copied by hand after the mapping.
            auditingReasonParams.UserDefineIndex = accountCredenceBillEntity.UserDefineIndex;
            auditingReasonParams.UserDefineDetail = accountCredenceBillEntity.UserDefineDetail;
            AuditingVerifyResult auditingResult = billAuditingProvider.Verify(auditingReasonParams);
            if (auditingResult.Result(AuditingResult.Error))
            {
                // Only this branch sets State to Error. The bill stays saved, and the verifier's
                // message becomes the result's Message.
                return new BillHandleResult() { BillNumberid = accountCredenceBillEntity.BillNumberId, State = BillHandleState.Error, Type = MsgType.WithError, Message = auditingResult.Msg };
            }
            else if (auditingResult.Result(AuditingResult.WithAuditConfirm))
            {
                // WithAuditConfirm still counts as a successful save. The verifier's message travels in
                // MetaData for the caller to act on.
                return new BillHandleResult() { BillNumberid = accountCredenceBillEntity.BillNumberId, State = BillHandleState.Success, Type = MsgType.WithAuditConfirm, MetaData = auditingResult.Msg, Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode) };
            }
            else
            {
                // A bill that no auditing applies to (NotSet or NotMatchConditions) is set to
                // NoNeedAudit in a separate context, outside the committed save.
                if (auditingResult.Result(AuditingResult.NotSet) || auditingResult.Result(AuditingResult.NotMatchConditions))
                {
                    // A new context is used because the save context was disposed after the
                    // commit. This update has no transaction of its own around it.
                    using (var IDbContext = this.DbContextFacotry.Create())
                    {
                        var billAuditingParam = new TelriDor.Web.BillPublicService.Auditing.BillAuditUpdateDto()
                        {
                            BillnumberID = accountCredenceBillEntity.BillNumberId,
                            BillType = accountCredenceBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        billAuditingProvider.UpdateBillIfAudit(IDbContext, billAuditingParam);
                    }
                }
                // Any result other than Error and WithAuditConfirm ends here with WithOk. Only
                // NotSet and NotMatchConditions also trigger the status update above.
                return new BillHandleResult() { BillNumberid = accountCredenceBillEntity.BillNumberId, Type = MsgType.WithOk, Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode) };
            }
        }

        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="entity"></param>
        public BillHandleResult Pass(AccountCredenceBillEntity entity)
        {
            if (entity == null)
            {
                // As in Save, a null entity throws before any context is opened.
                throw new NullReferenceException("entity");
            }
            this.accountCredenceBillEntity = entity;
            // Starts as OriginalDraft and is overwritten by the lookup. The later check against AuditedPass relies on
            // this value.
            IfAuditStatus ifAudit = IfAuditStatus.OriginalDraft;
            // Resolved per call, like in Save.
            var billAuditingProvider = IocInstance.Resolve<TelriDor.Web.BillPublicService.Auditing.IBillAuditingProvider>();
            using (var _IDbContext = this.DbContextFacotry.Create())
            {
                var auditingParam = new TelriDor.Web.BillPublicService.Auditing.QueryBillStatusDto()
                {
                    BillnumberID = accountCredenceBillEntity.BillNumberId,
                    BillType = accountCredenceBillEntity.BillType
                };
                // Unlike Save, an AuditedPass status is not refused here. Such a bill goes on to
                // be posted and skips verification below.
                ifAudit = billAuditingProvider.QueryBillStatus(_IDbContext, auditingParam);
                accountCredenceBillEntity.IfAudit = ifAudit;
                // NoNeedAudit and TurnDown are stored on the entity as 0, the same as in Save, but
                // ifAudit keeps the looked-up value for the later check.
                if (ifAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.NoNeedAudit || ifAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.TurnDown) { accountCredenceBillEntity.IfAudit = 0; }
                if (ifAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.Auditing || ifAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.WaitAudit)
                {
                    // Bills that are Auditing or WaitAudit are refused before the posting
                    // transaction opens.
                    return new BillHandleResult() { BillNumberid = accountCredenceBillEntity.BillNumberId, Type = MsgType.WithError, Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", accountCredenceBillEntity.BillCode) };
                }
            }

            //过账
            this.IDbContext = this.DbContextFacotry.Create();
            // Any re-save, the audit status update, the posting procedure and the seed all share
            // this transaction, so they commit or roll back together.
            using (this.IDbContext)
            {
                this.IDbContext.BeginTransaction();
                try
                {
                    // Assigns the same entity again, which was already set above.
                    this.accountCredenceBillEntity = entity;
                    // The bill is re-saved with validation only when either limit setting is on.
                    // Otherwise nothing of the index or details is written here, and PassCore
                    // works from the BillNumberId the entity already carries.
                    if (LimitSetting.LIMIT_ACCOUNT_CREDENCE_BILL || LimitSetting.LIMIT_ACCOUNT_CREDENCE_MODIFY)
                    {
                        this.SaveCore();
                    }
                    //非审核通过单据才需进行审核
                    if (ifAudit != IfAuditStatus.AuditedPass)
                    {
                        //审核校验
                        var mapperConfiguration = new MapperConfiguration(configExpression =>
                        {
                            // Same mapping as in Save. Because any re-save runs first, a new bill
                            // is verified with its freshly assigned BillNumberId.
                            configExpression.CreateMap<AccountCredenceBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<AccountCredenceBillEntityDetail, AuditingReasonDetailsParams>();
                        });

                        var mapper = mapperConfiguration.CreateMapper();
                        // The mapped entity is the one just saved, or the entity as passed in when
                        // no re-save ran.
                        AuditingReasonParams auditingReasonParams = mapper.Map<AuditingReasonParams>(this.accountCredenceBillEntity);
                        auditingReasonParams.UserDefineIndex = accountCredenceBillEntity.UserDefineIndex;
                        auditingReasonParams.UserDefineDetail = accountCredenceBillEntity.UserDefineDetail;
                        AuditingVerifyResult auditingResult = billAuditingProvider.Verify(auditingReasonParams);
                        if (auditingResult.Result(AuditingResult.Error))
                        {
                            // This throw is caught by the catch below the try, which rolls back
                            // any re-save and returns this result. The bill is then neither saved
                            // nor posted by this call.
                            throw new BillHandleResultException(new BillHandleResult() { BillNumberid = accountCredenceBillEntity.BillNumberId, Message = auditingResult.Msg, Type = MsgType.WithError });
                        }
                        else if (auditingResult.Result(AuditingResult.WithAuditConfirm))
                        {
                            // WithAuditConfirm commits any re-save and stops here. PassCore is not called,
                            // so the bill is saved but not posted.
                            this.IDbContext.Commit();
                            // The using block still disposes the context after this return.
                            return new BillHandleResult() { BillNumberid = accountCredenceBillEntity.BillNumberId, State = BillHandleState.Success, Type = MsgType.WithAuditConfirm, MetaData = auditingResult.Msg, Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode) };
                        }
                        // Reached for every Verify result other than Error and WithAuditConfirm.
                        // Here the status update is not limited to NotSet and NotMatchConditions
                        // as it is in Save.
                        var billAuditingParam = new TelriDor.Web.BillPublicService.Auditing.BillAuditUpdateDto()
                        {
                            BillnumberID = accountCredenceBillEntity.BillNumberId,
                            BillType = accountCredenceBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        // Uses the posting transaction's context, so the NoNeedAudit update is undone if
                        // posting fails.
                        billAuditingProvider.UpdateBillIfAudit(IDbContext, billAuditingParam);
                    }

                    // Posting runs in the same transaction, after the audit status update. A
                    // posting failure throws a BillHandleResultException, and the catch below then
                    // undoes the update.
                    this.PassCore();
                    this.IDbContext.Commit();

                }
                catch (BillHandleResultException bhrEx)
                {
                    // The bill's status, any re-save and any posting writes are all rolled back
                    // before the carried result is returned.
                    this.IDbContext.Rollback();
                    return bhrEx.HandleResult;
                }
                catch (Exception Ex)
                {
                    this.IDbContext.Rollback();
                    throw Ex;
                }
            }

            // Reached only after a successful commit of the posting transaction.
            return new BillHandleResult() { BillNumberid = accountCredenceBillEntity.BillNumberId, Type = MsgType.WithOk, Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode) };
        }

        /// <summary>
        /// 记账凭证读取单据信息
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public AccountCredenceBillOutputEntity LoadBill(long billNumberID)
        {
            // This empty instance is replaced by the queried header before it is returned, unless
            // the query throws first.
            var output = new AccountCredenceBillOutputEntity();
            // The read uses its own context and no transaction, so it sees only what the draft
            // procedures return.
            using (IDbContext IDbContext = this.DbContextFacotry.Create())
            {
                var param = new SqlDbParameters();
                param.Add("@billNumberID", billNumberID);

                //获取单据
                var entity = IDbContext.Query<AccountCredenceBillOutputEntity>("[Web_Stat_CredenceBillIndexDraftQuery]", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // No header row means an unknown BillNumberId. This raises a MessageException
                // instead of returning an empty bill.
                if (entity == null) throw new MessageException("单据不存在");
                //获取单据行
                output = entity;
                // An empty detail query gives an empty list, not null.
                var DetailEntity = IDbContext.Query<AccountCredenceBillOutputEntityDetail>("[Web_Stat_AccountCredenceBillDetailDraftQuery]", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).ToList();
                output.Details = DetailEntity;
            }
            return output;
        }

        /// <summary>
        /// 保存
        /// </summary>
        private void SaveCore()
        {
            // Needs IDbContext and accountCredenceBillEntity to be set already. Both public
            // callers of this method set them first.
            this.BaseUtil = new BaseDomainService(this.IDbContext);
            this.Validator = new AccountCredenceBillDomainValidator(this.IDbContext, this.accountCredenceBillEntity);

            // Validation runs before any write. A failure here leaves nothing to roll back for
            // this bill.
            this.Validator.ProcessValidation(true, false);

            // The index must be written before the details. For a new bill it replaces
            // BillNumberId -1 with the generated id, which every detail row and later write then
            // uses.
            this.BillIndexSave();
            this.BillDetailDTSave();
            // Annexes are keyed by the BillNumberId that the index write just settled.
            this.BaseUtil.SaveAnnex(this.accountCredenceBillEntity.BillType, this.accountCredenceBillEntity.FileIDList, this.accountCredenceBillEntity.BillNumberId);

            //自定义列保存
            this.BaseUtil.CustomColumnsSave(accountCredenceBillEntity.BillNumberId, Convert.ToInt32(accountCredenceBillEntity.BillType), accountCredenceBillEntity.UserDefineIndex, accountCredenceBillEntity.UserDefineDetail);

            //创建方式：0-保存时创建；1-审核时创建；2-过账时创建
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                //保存种子
                this.BaseUtil.SaveSeed(this.accountCredenceBillEntity.BillNumberId, this.accountCredenceBillEntity.BillDate, this.accountCredenceBillEntity.BillType, this.accountCredenceBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        private void SaveNotValCore()
        {
            // Same write sequence as SaveCore, but without the validator. Its only caller is
            // SaveAndPass.
            this.BaseUtil = new BaseDomainService(this.IDbContext);           

            // As in SaveCore, the index goes first so the detail rows get the final BillNumberId.
            this.BillIndexSave();
            this.BillDetailDTSave();
            this.BaseUtil.SaveAnnex(this.accountCredenceBillEntity.BillType, this.accountCredenceBillEntity.FileIDList, this.accountCredenceBillEntity.BillNumberId);

            //自定义列保存
            this.BaseUtil.CustomColumnsSave(accountCredenceBillEntity.BillNumberId, Convert.ToInt32(accountCredenceBillEntity.BillType), accountCredenceBillEntity.UserDefineIndex, accountCredenceBillEntity.UserDefineDetail);

            //创建方式：0-保存时创建；1-审核时创建；2-过账时创建
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                //保存种子
                this.BaseUtil.SaveSeed(this.accountCredenceBillEntity.BillNumberId, this.accountCredenceBillEntity.BillDate, this.accountCredenceBillEntity.BillType, this.accountCredenceBillEntity.BillCode);
            }
        }
        /// <summary>
        /// 过账
        /// </summary>
        private void PassCore()
        {
            // The posting validator is built here with the current entity, so in Pass it sees any
            // BillNumberId the re-save just assigned.
            this.Validator = new AccountCredenceBillDomainValidator(this.IDbContext, this.accountCredenceBillEntity);
            this.Validator.PassProcessValidation();
            this.BaseUtil = new BaseDomainService(this.IDbContext);

            var postReturn = 0;
            var message = string.Empty;
            try
            {
                SqlDbParameters param = new SqlDbParameters();
                // The poster is the current session's employee id, not the entity's maker.
                param.Add("@Poster", SessionManager.EID);
                param.Add("@intBillNumberID", this.accountCredenceBillEntity.BillNumberId);
                param.Add("@intBillType", Convert.ToInt32(accountCredenceBillEntity.BillType));
                // Both output parameters are read back after the call. Negative return values
                // signal a failed post.
                param.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                this.IDbContext.Execute("GP_Post_Credence", param, commandType: CommandType.StoredProcedure);

                postReturn = param.Get<int>("@intReturn");
                message = param.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Every exception from the procedure call is rethrown as a PassError
                // BillHandleResultException, which Pass turns into a returned result after rolling
                // back.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }

            // For a failed post the procedure's message is used if it is non-empty. Otherwise the
            // second call reports the code, for example a return of -2 gives a message ending in
            // 【-2】.
            if (postReturn < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(message), message);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{postReturn}】");
            }

            //创建方式：0-保存时创建；1-审核时创建；2-过账时创建
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // Seed mode "2" records the seed only after a successful post.
                this.BaseUtil.SaveSeed(this.accountCredenceBillEntity.BillNumberId, this.accountCredenceBillEntity.BillDate, this.accountCredenceBillEntity.BillType, this.accountCredenceBillEntity.BillCode);
            }
        }

        /// <summary>
        /// Runs both cores on the caller's context without opening, committing or rolling back a
        /// transaction here. The caller owns all three steps, and no audit status is checked or
        /// updated.
        /// </summary>
        public BillHandleResult SaveAndPass(IDbContext dbContext, AccountCredenceBillEntity entity)
        {
            this.IDbContext = dbContext;
            this.accountCredenceBillEntity = entity;
            // No validation runs before the writes. PassCore's posting validation is the only
            // check on this path.
            SaveNotValCore();
            this.PassCore();

            // Only the three listed import types write an operation log. FlightBillImport and
            // WorkFlow both record BillImport, and any other import type logs nothing.
            switch (entity.ImportType)
            {
                case (Int32)TelriDor.Web.Models.ImportTypeEnum.APPImport:
                    // The log is written through the caller's context, so it joins the same
                    // transaction as the save and the post.
                    BillOperationLogHandler.RecordBillOperationLog(entity.BillNumberId, (int)entity.BillType, "dbo.Bill_CredenceIndex", false, BillOperationType.AddByApp, dbContext);
                    break;
                case (Int32)TelriDor.Web.Models.ImportTypeEnum.FlightBillImport:
                    BillOperationLogHandler.RecordBillOperationLog(entity.BillNumberId, (int)entity.BillType, "dbo.Bill_CredenceIndex", false, BillOperationType.BillImport, dbContext);
                    break;
                case (Int32)TelriDor.Web.Models.ImportTypeEnum.WorkFlow:
                    BillOperationLogHandler.RecordBillOperationLog(entity.BillNumberId, (int)entity.BillType, "dbo.Bill_CredenceIndex", false, BillOperationType.BillImport, dbContext);
                    break;
                default:
                    break;
            }

            // Returned only when both cores finish without throwing. Failures reach the caller as
            // exceptions.
            return new BillHandleResult() { BillNumberid = accountCredenceBillEntity.BillNumberId, Type = MsgType.WithOk, Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode) };
        }

        /// <summary>
        /// 单据索引新增或修改
        /// </summary>
        private void BillIndexSave()
        {
            //单据索引新增
            if (this.accountCredenceBillEntity.BillNumberId == -1)
            {
                // A BillNumberId of -1 marks a bill with no index row yet. The procedure's output
                // parameter becomes its id.
                var returnValue = 0;
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@BillDate", this.accountCredenceBillEntity.BillDate);
                    param.Add("@BillCode", this.accountCredenceBillEntity.BillCode);
                    param.Add("@BillType", this.accountCredenceBillEntity.BillType);
                    param.Add("@EID", this.accountCredenceBillEntity.EID);
                    param.Add("@DID", this.accountCredenceBillEntity.DID);
                    param.Add("@SID", this.accountCredenceBillEntity.SID);
                    param.Add("@CID", this.accountCredenceBillEntity.CID);
                    param.Add("@Rate", this.accountCredenceBillEntity.Rate);
                    param.Add("@Maker", this.accountCredenceBillEntity.Maker);
                    param.Add("@TotalMoney", this.accountCredenceBillEntity.TotalMoney);
                    param.Add("@NTotalMoney", this.accountCredenceBillEntity.NTotalMoney);
                    param.Add("@Period", this.accountCredenceBillEntity.Period);
                    param.Add("@Explain", this.accountCredenceBillEntity.Explain);
                    param.Add("@Comment", this.accountCredenceBillEntity.Comment);
                    // New index rows are always created as drafts.
                    param.Add("@Draft", true);
                    param.Add("@FromBillNumberID", this.accountCredenceBillEntity.FromBillNumberID);
                    param.Add("@FromBillType", this.accountCredenceBillEntity.FromBillType);
                    param.Add("@ImportType", this.accountCredenceBillEntity.ImportType);
                    param.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    this.IDbContext.Execute("Gp_InsertCredenceIndex", param, commandType: CommandType.StoredProcedure);
                    returnValue = param.Get<int>("@returnValue");
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    // Severity 16 is the usual level of errors raised by procedure code, so its
                    // message is passed on to the user. Other SQL errors get a generic message.
                    Logger.Error(ex);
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
                // A negative id from the insert is treated as failure and is never written to the
                // entity.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {returnValue}");
                }
                // For example, an output of 57 sets BillNumberId to 57, and the detail rows,
                // annexes and seed then use 57.
                this.accountCredenceBillEntity.BillNumberId = returnValue;
            }
            else //单据索引修改
            {
                var returnValue = 0;
                string strMsg = string.Empty;
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@BillNumberId", this.accountCredenceBillEntity.BillNumberId);
                    param.Add("@BillDate", this.accountCredenceBillEntity.BillDate);
                    param.Add("@BillCode", this.accountCredenceBillEntity.BillCode);
                    param.Add("@BillType", this.accountCredenceBillEntity.BillType);
                    param.Add("@EID", this.accountCredenceBillEntity.EID);
                    param.Add("@DID", this.accountCredenceBillEntity.DID);
                    param.Add("@SID", this.accountCredenceBillEntity.SID);
                    param.Add("@CID", this.accountCredenceBillEntity.CID);
                    param.Add("@Rate", this.accountCredenceBillEntity.Rate);
                    // Updates record the session employee as reviser. The maker set at insert is
                    // left unchanged.
                    param.Add("@Reviser", SessionManager.EID);
                    param.Add("@TotalMoney", this.accountCredenceBillEntity.TotalMoney);
                    param.Add("@NTotalMoney", this.accountCredenceBillEntity.NTotalMoney);
                    param.Add("@Period", this.accountCredenceBillEntity.Period);
                    param.Add("@Explain", this.accountCredenceBillEntity.Explain);
                    param.Add("@Comment", this.accountCredenceBillEntity.Comment);
                    param.Add("@ImportType", this.accountCredenceBillEntity.ImportType);
                    param.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    this.IDbContext.Execute("Gp_UpdateCredenceIndex", param, commandType: CommandType.StoredProcedure);
                    returnValue = param.Get<int>("@intReturn");
                    strMsg = param.Get<string>("@strMsg");
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    Logger.Error(ex);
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
                    // A return of -1 means the draft is invalid or deleted. Any other negative
                    // value reports the procedure's strMsg.
                    BillHandleResultException.ThrowError(returnValue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {strMsg}");
                }
            }
        }

        /// <summary>
        /// 保存单据详细
        /// </summary>
        private void BillDetailDTSave()
        {
            // The column names and their order make up the row layout passed to
            // GP_InsertAccountCredenceDT. A change here must match that procedure's table
            // parameter.
            string[] columns = {
                 "BillNumberID",//系统编号
	            "AID",//科目系统编号
	            "BID",//辅助核算系统编号
	            "J_Total",//借方金额
	            "D_Total",//贷方金额
	            "Remarks",//内容
	            "TeamNo",//分录组号
	            "ID",//序号
	            "SID",//系统账套
	            "NJ_Total",//非本位币借方金额
	            "ND_Total",//非本位币贷方金额
	            "CID",//币种
	            "Rate",//汇率
	            "RedWord",//冲红
	            "Draft",//草稿
	            "ShowOrder"
            };

            var table = new DataTable();
            foreach (var column in columns)
            {
                // Columns are added by name only, so each one takes the DataTable default type of
                // string.
                table.Columns.Add(column);
            }

            // An empty Details collection still sends an empty table to the procedure.
            foreach (var entityDetail in this.accountCredenceBillEntity.Details)
            {
                var row = table.NewRow();
                row["BillNumberID"] = this.accountCredenceBillEntity.BillNumberId;
                row["AID"] = entityDetail.AID;
                row["BID"] = entityDetail.BID;
                row["J_Total"] = entityDetail.J_Total;
                row["D_Total"] = entityDetail.D_Total;
                row["Remarks"] = entityDetail.Remarks;
                row["TeamNo"] = entityDetail.TeamNo;
                row["ID"] = entityDetail.ID;
                // A detail SID of 0 falls back to the header SID. For example, a detail SID of 0
                // with a header SID of 3 stores 3.
                row["SID"] = entityDetail.SID == 0 ? this.accountCredenceBillEntity.SID : entityDetail.SID;
                row["NJ_Total"] = entityDetail.NJ_Total;
                row["ND_Total"] = entityDetail.ND_Total;
                row["CID"] = entityDetail.CID;
                row["Rate"] = entityDetail.Rate;
                // RedWord and Draft come from the header, so every row of a bill carries the same
                // values.
                row["RedWord"] = this.accountCredenceBillEntity.RedWord;
                row["Draft"] = this.accountCredenceBillEntity.Draft;
                // The row index becomes ShowOrder, keeping the client's row order.
                row["ShowOrder"] = entityDetail.__RowIndex;
                table.Rows.Add(row);
            }
            try
            {
                SqlDbParameters param = new SqlDbParameters();
                // The whole table goes in one call, so all detail rows are inserted or fail
                // together inside the caller's transaction.
                param.Add("@details", table);
                this.IDbContext.Execute("GP_InsertAccountCredenceDT", param, commandType: CommandType.StoredProcedure);
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                Logger.Error(ex);
                // As with the index writes, a severity 16 message is passed on and any other error
                // gets the generic detail message.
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
    }
}
