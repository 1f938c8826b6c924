/*
 * Saves, posts and loads one kind of ARAP bill through stored procedures, with approval checks
 * through IBillAuditingProvider around each write. Save and Pass first read the bill's approval
 * status in a short-lived context. They then open a second context with a transaction. In it,
 * SaveCore writes the header with BillIndexSave, the details with BillDetailDTSave and the side
 * tables through BaseDomainService, and PassCore runs the posting procedure. The bill and the open
 * context are held in instance fields, so the core methods only work after a public method has set
 * both. SaveAndPass runs the same save and post inside a context the caller owns, and LoadBill
 * reads a draft header with its details.
 */
using System;
using AutoMapper;
using System.Data.SqlClient;
using System.Data;
using System.Linq;
using JalviTec.ORM;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.CoreModules.Core.Arap.PayAddBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Core.Arap.PayAddBill.Domain
{
    /// <summary>
    /// 付增票
    /// </summary>
    public class PayAddBillDomainService : IPayAddBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Context used by SaveCore, PassCore and the two save helpers, including its Transaction.
        /// Save and Pass assign it in their using statements, so it is disposed when they finish.
        /// SaveAndPass assigns the caller's context and leaves its lifetime to the caller.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// The bill handled by the current call. BillIndexSave writes a new BillNumberId back into
        /// it, and the detail and side-table saves read that id afterwards.
        /// </summary>
        protected PayAddBillEntity payAddBillEntity { get; set; }
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// BaseUtil and Validator are rebuilt on every SaveCore and PassCore run so that they are
        /// bound to the current IDbContext and bill.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        protected IPayAddBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Defaults to the framework's shared logger. The save helpers log database errors through
        /// it before turning them into bill results.
        /// </summary>
        public ILogger Logger { get; set; } = TelriDor.Web.FrameWorks.IocInstance.Log;

        /// <summary>
        /// Only the context factory is injected. Every database context is created from it per
        /// call, and the other members are set by the public methods.
        /// </summary>
        public PayAddBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        #region 保存
        /// <summary>
        /// Checks the current approval status, saves the bill in one transaction, then verifies
        /// approval against the saved data. Initial-balance bills (IsIni) skip both the status
        /// check and the verification, and are always written with NoNeedAudit. A null entity
        /// raises NullReferenceException before anything is touched.
        /// </summary>
        public BillHandleResult Save(PayAddBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }
            this.payAddBillEntity = entity;

            // 检查单据是否主表能够保存
            var iAuditing = FrameWorks.IocInstance.Resolve<IBillAuditingProvider>();
            // Default for IsIni bills, which never reach the status query below. For all other
            // bills the queried status overwrites it.
            this.payAddBillEntity.IfAudit = IfAuditStatus.NoNeedAudit;
            if (!this.payAddBillEntity.IsIni)//初始值不需要检查审核状态
            {
                // This context only reads the status and is disposed before the write transaction
                // opens, so the check and the save do not share a transaction.
                using (var db = this.DbContextFacotry.Create())
                {
                    //检查单据是否能审核
                    var paramsDto = new QueryBillStatusDto
                    {
                        BillnumberID = this.payAddBillEntity.BillNumberId,
                        BillType = this.payAddBillEntity.BillType,
                    };
                    var ifAudit = iAuditing.QueryBillStatus(db, paramsDto);
                    this.payAddBillEntity.IfAudit = ifAudit;
                    // A turned-down bill, or one that needed no approval, is written back as an
                    // original draft, so approval is verified again after the save. The local
                    // ifAudit keeps the queried value, and the checks below test that value, not
                    // the rewritten entity field.
                    if (ifAudit == IfAuditStatus.NoNeedAudit || ifAudit == IfAuditStatus.TurnDown)
                    {
                        this.payAddBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                    }

                    // Bills under review or waiting for review cannot be changed. The result is
                    // returned before any write and has no State set.
                    if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.WaitAudit)
                    {
                        return new BillHandleResult { BillNumberid = this.payAddBillEntity.BillNumberId, Type = MsgType.WithError, Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", this.payAddBillEntity.BillCode) };
                    }

                    // An approved bill cannot be saved again here, whereas Pass lets approved
                    // bills through to posting.
                    if (ifAudit == IfAuditStatus.AuditedPass)
                    {
                        return new BillHandleResult { BillNumberid = this.payAddBillEntity.BillNumberId, Type = MsgType.WithError, Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", this.payAddBillEntity.BillCode) };
                    }
                }
            }

            // Assigning the field in the using header lets SaveCore and its helpers reach the
            // context, and the context is still disposed when the block ends.
            using (this.IDbContext = this.DbContextFacotry.Create())
            {
                this.IDbContext.BeginTransaction();
                try
                {
                    this.SaveCore();
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException exccep)
                {
                    // Expected failures from the save helpers carry a ready BillHandleResult.
                    // After rollback, that result is returned to the caller instead of an
                    // exception.
                    this.IDbContext.Rollback();
                    return exccep.HandleResult;
                }
                catch
                {
                    // Any other exception undoes the whole save, including header, details and
                    // side tables, and is rethrown unchanged.
                    this.IDbContext.Rollback();
                    throw;
                }
            }

            // Approval verification runs only after the commit, so its outcome cannot undo the
            // save. An Error result is therefore returned for a bill that is already stored.
            if (!this.payAddBillEntity.IsIni)
            {
                // A new mapper configuration is built on each call. The second map covers the
                // detail entity type for any details the header mapping carries.
                var config = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<PayAddBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<PayAddBillDetailEntity, AuditingReasonDetailsParams>();
                });
                AuditingReasonParams auditingReasonParams = config.CreateMapper().Map<AuditingReasonParams>(this.payAddBillEntity);
                // Custom column values are copied by hand after mapping instead of being left to
                // AutoMapper.
                auditingReasonParams.UserDefineIndex = this.payAddBillEntity.UserDefineIndex;
                auditingReasonParams.UserDefineDetail = this.payAddBillEntity.UserDefineDetail;
                AuditingVerifyResult auditingResult = iAuditing.Verify(auditingReasonParams);

                // Error returns State Error with the verifier's message. The bill saved above
                // stays committed with the status it was saved with.
                if (auditingResult.Result(AuditingResult.Error))
                {
                    return new BillHandleResult { BillNumberid = this.payAddBillEntity.BillNumberId, State = BillHandleState.Error, Type = MsgType.WithError, Message = auditingResult.Msg };
                }
                else if (auditingResult.Result(AuditingResult.WithAuditConfirm))
                {
                    // Approval rules apply. The bill is saved, and the verifier's reasons are
                    // passed back in MetaData for the client to confirm the audit.
                    return new BillHandleResult { BillNumberid = this.payAddBillEntity.BillNumberId, State = BillHandleState.Success, Type = MsgType.WithAuditConfirm, MetaData = auditingResult.Msg, Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode) };
                }
                else if (auditingResult.Result(AuditingResult.NotSet) || auditingResult.Result(AuditingResult.NotMatchConditions))
                {
                    // No approval is set up or no rule applies. The status is set to
                    // NoNeedAudit in its own context, outside the committed save.
                    using (var db = this.DbContextFacotry.Create())
                    {
                        var param = new BillAuditUpdateDto
                        {
                            BillnumberID = this.payAddBillEntity.BillNumberId,
                            BillType = this.payAddBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        iAuditing.UpdateBillIfAudit(db, param);
                    }
                }
            }

            // Reached for IsIni bills, for verifier outcomes not handled above, and after the
            // NoNeedAudit update.
            return new BillHandleResult { BillNumberid = this.payAddBillEntity.BillNumberId, Type = MsgType.WithOk, Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode) };
        }
        #endregion

        #region Pass
        /// <summary>
        /// Checks the status, optionally re-saves, verifies approval and posts, with all writes in
        /// one transaction. Unlike Save, an approved bill is allowed and skips verification, and
        /// IsIni is not consulted.
        /// </summary>
        public BillHandleResult Pass(PayAddBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }
            this.payAddBillEntity = entity;
            // Starting value only. The queried status always replaces it before it is used.
            var ifAudit = IfAuditStatus.OriginalDraft;

            var iAuditing = FrameWorks.IocInstance.Resolve<IBillAuditingProvider>();
            using (var db = this.DbContextFacotry.Create())
            {
                //检查单据是否能审核
                var paramsDto = new QueryBillStatusDto
                {
                    BillnumberID = this.payAddBillEntity.BillNumberId,
                    BillType = this.payAddBillEntity.BillType,
                };
                ifAudit = iAuditing.QueryBillStatus(db, paramsDto);
                this.payAddBillEntity.IfAudit = ifAudit;
                // As in Save, the entity is written as an original draft. The local keeps the
                // queried value for the AuditedPass check further down.
                if (ifAudit == IfAuditStatus.NoNeedAudit || ifAudit == IfAuditStatus.TurnDown)
                {
                    this.payAddBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }

                // Only bills under review or waiting for review are rejected here. Approved bills
                // go on and are posted without verification.
                if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult { BillNumberid = this.payAddBillEntity.BillNumberId, Type = MsgType.WithError, Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", this.payAddBillEntity.BillCode) };
                }
            }

            using (this.IDbContext = this.DbContextFacotry.Create())
            {
                this.IDbContext.BeginTransaction();
                try
                {
                    // The bill is re-saved inside the posting transaction only when either limit
                    // setting is on. Otherwise posting works on the data already stored.
                    if (LimitSetting.LIMIT_PAY_ADD_BILL || LimitSetting.LIMIT_PAY_ADD_MODIFY)
                    {
                        this.SaveCore();
                    }

                    // Already-approved bills go straight to posting, and all others must pass
                    // verification first.
                    if (ifAudit != IfAuditStatus.AuditedPass)
                    {
                        var config = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<PayAddBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<PayAddBillDetailEntity, AuditingReasonDetailsParams>();
                        });
                        AuditingReasonParams auditingReasonParams = config.CreateMapper().Map<AuditingReasonParams>(this.payAddBillEntity);
                        auditingReasonParams.UserDefineIndex = this.payAddBillEntity.UserDefineIndex;
                        auditingReasonParams.UserDefineDetail = this.payAddBillEntity.UserDefineDetail;
                        AuditingVerifyResult auditingResult = iAuditing.Verify(auditingReasonParams);
                        // Throwing here instead of returning lets the catch below roll back the
                        // re-save too, so an Error outcome leaves nothing written.
                        if (auditingResult.Result(AuditingResult.Error))
                        {
                            throw new BillHandleResultException(new BillHandleResult { BillNumberid = this.payAddBillEntity.BillNumberId, Message = auditingResult.Msg, Type = MsgType.WithError });
                        }
                        else if (auditingResult.Result(AuditingResult.WithAuditConfirm))
                        {
                            // When approval rules apply, the save is committed and the method returns
                            // without posting. The caller gets the audit confirmation, not a posted result.
                            this.IDbContext.Commit();
                            return new BillHandleResult { BillNumberid = this.payAddBillEntity.BillNumberId, State = BillHandleState.Success, Type = MsgType.WithAuditConfirm, MetaData = auditingResult.Msg, Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode) };
                        }

                        //改变单据审核状态
                        var param = new BillAuditUpdateDto
                        {
                            BillnumberID = this.payAddBillEntity.BillNumberId,
                            BillType = this.payAddBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        // Reached when verification reports neither Error nor WithAuditConfirm.
                        iAuditing.UpdateBillIfAudit(this.IDbContext, param);
                    }
                    // This is reached for approved bills and for bills that need no approval. The
                    // status update above is part of the same commit.
                    this.PassCore();
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException exccep)
                {
                    // A verification Error, or a failure raised in SaveCore or PassCore, is
                    // returned as a result after everything in the transaction is undone.
                    this.IDbContext.Rollback();
                    return exccep.HandleResult;
                }
                catch
                {
                    this.IDbContext.Rollback();
                    throw;
                }
            }

            // Only reached after the commit above, since every earlier exit returns its own
            // result.
            return new BillHandleResult { BillNumberid = this.payAddBillEntity.BillNumberId, Type = MsgType.WithOk, Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode) };
        }
        #endregion

        #region Load
        /// <summary>
        /// Reads one bill's header and details through two draft-query procedures in a single
        /// context. A missing header raises MessageException, so callers never get a result without
        /// a header. The detail list may still be empty.
        /// </summary>
        public PayAddBillOutputEntity LoadBill(long billNumberID)
        {
            var result = new PayAddBillOutputEntity();

            using (var db = this.DbContextFacotry.Create())
            {
                var dapperParams = new SqlDbParameters();
                // The same parameter set, holding only the bill id, is passed to both procedures.
                dapperParams.Add("@billNumberID", billNumberID);

                var sheet = db.Query<PayAddBillOutputEntity>(
                    "[Web_Stat_ArApBillIndexDraftQuery]",
                    dapperParams,
                    null,
                    true,
                    null,
                    CommandType.StoredProcedure).FirstOrDefault();
                if (sheet == null) throw new MessageException("单据不存在");

                // The empty result created above is replaced by the queried header, whose Details
                // are then set from the detail query.
                result = sheet;

                // 查询它的子项
                var details = db.Query<AddebtBillDetailOutputEntity>(
                    "[Web_Stat_AddebtBillDetailDraftQuery]",
                    dapperParams,
                    null,
                    true,
                    null,
                    CommandType.StoredProcedure).ToList();

                result.Details = details;
            }
            return result;
        }
        #endregion

        #region 保存核心逻辑 Core
        /// <summary>
        /// Needs IDbContext and payAddBillEntity set by the caller, and runs inside the caller's
        /// transaction without committing. Order matters: validation comes first, then the header,
        /// whose insert fixes BillNumberId for new bills, then the details and the side tables
        /// keyed by that id.
        /// </summary>
        void SaveCore()
        {
            this.BaseUtil = new BaseDomainService(this.IDbContext);
            this.Validator = new PayAddBillDomainValidator(this.IDbContext, this.payAddBillEntity);
            // Both flags are passed through as they are, and their effect is decided inside
            // PayAddBillDomainValidator.
            this.Validator.ProcessValidation(true, false);

            //清除期初单据影响量记录（主要Bill_ARAPConstruction:  ExistCount）
            if (this.payAddBillEntity.IsIni && this.payAddBillEntity.BillNumberId != -1L)
            {
                this.BaseUtil.DelIniBillEffect(this.payAddBillEntity.BillNumberId, this.payAddBillEntity.BillType);
            }

            this.BillIndexSave();
            this.BillDetailDTSave();

            // 保存附件
            BaseUtil.SaveAnnex(this.payAddBillEntity.BillType, this.payAddBillEntity.FileIDList, this.payAddBillEntity.BillNumberId);
            // 保存多币种信息到  Bill_ARAPAContent
            BaseUtil.SaveMultAtype(this.payAddBillEntity.MultAType, this.payAddBillEntity.BillNumberId, this.payAddBillEntity.BillType);
            // 保存自定义栏位
            BaseUtil.CustomColumnsSave(this.payAddBillEntity.BillNumberId, (int)this.payAddBillEntity.BillType, this.payAddBillEntity.UserDefineIndex, this.payAddBillEntity.UserDefineDetail);
            // 保存单据编码种子表
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(payAddBillEntity.BillNumberId, this.payAddBillEntity.BillDate, this.payAddBillEntity.BillType, this.payAddBillEntity.BillCode);
            }
            // 保存BalanceCheckIni业务表
            if (this.payAddBillEntity.IsIni)
            {
                BaseUtil.SaveIniBillEffect(this.payAddBillEntity.BillNumberId, this.payAddBillEntity.BillType);
            }
        }
        #endregion

        #region 保存并过账的核心逻辑 （带更新操作的草稿过账不能进行校验）
        /// <summary>
        /// Uses the caller's context and transaction, and neither commits, rolls back nor checks
        /// approval status, so the caller owns all of that. Failures from SaveCore or PassCore
        /// reach the caller as exceptions.
        /// </summary>
        public BillHandleResult SaveAndPass(IDbContext dbContext, PayAddBillEntity entity)
        {
            this.IDbContext = dbContext;
            this.payAddBillEntity = entity;

            // 先保存
            this.SaveCore();
            // 后过账
            this.PassCore();

            // The operation log is written through the same context, so it is kept or undone
            // together with the caller's transaction.
            BillOperationLogHandler.RecordBillOperationLog(entity.BillNumberId, (int)entity.BillType, "dbo.Bill_ARAPIndex", false, BillOperationType.Pass, dbContext);
            return new BillHandleResult { BillNumberid = this.payAddBillEntity.BillNumberId, Type = MsgType.WithOk, Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode) };
        }
        #endregion

        #region 过账核心逻辑 PassCore
        /// <summary>
        /// Validates posting, then runs GP_Post_ARAP in the current transaction with the session
        /// user as poster. The procedure reports through two output parameters, and a negative
        /// return code makes the pass fail.
        /// </summary>
        void PassCore()
        {
            // 检查单据是否能过账
            this.Validator = new PayAddBillDomainValidator(this.IDbContext, this.payAddBillEntity);
            this.Validator.PassProcessValidation();
            this.BaseUtil = new BaseDomainService(this.IDbContext);

            int intReturn = 0;
            string strMsg = string.Empty;
            // Any exception from the call itself becomes a pass error. The return code is only
            // read when the call succeeded.
            try
            {
                var dapperParams = new SqlDbParameters();
                dapperParams.Add("@Poster", SessionManager.EID);
                dapperParams.Add("@intBillNumberID", this.payAddBillEntity.BillNumberId);
                dapperParams.Add("@intBillType", (int)this.payAddBillEntity.BillType);
                dapperParams.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                dapperParams.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                this.IDbContext.Execute("GP_Post_ARAP", dapperParams, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                intReturn = dapperParams.Get<int>("@intReturn");
                strMsg = dapperParams.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }

            // A negative code reports the procedure's own message when there is one, otherwise a
            // fixed text with the code. For example, -3 with an empty strMsg gives a message
            // ending in 【-3】. Zero and positive codes count as success.
            if (intReturn < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", intReturn));
            }

            // Seed save after posting, the counterpart of the setting check in SaveCore.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // 保存单据编码种子表
                BaseUtil.SaveSeed(payAddBillEntity.BillNumberId, this.payAddBillEntity.BillDate, this.payAddBillEntity.BillType, this.payAddBillEntity.BillCode);
            }
        }
        #endregion

        #region 保存单据主表
        /// <summary>
        /// Inserts the header when BillNumberId is -1 and updates it otherwise, through stored
        /// procedures in the current transaction. The completion totals sent are summed from the
        /// details, not taken from the header. With details of 30.00 and 20.50, CompleteTotal is
        /// sent as 50.50, and with no details both totals are 0.
        /// </summary>
        void BillIndexSave()
        {
            string[] mapKeys = { "CompleteTotal", "NCompleteTotal" };//金额精度0.01
            var completeTotal = (decimal)0;
            var ncompleteTotal = (decimal)0;
            foreach (var item in this.payAddBillEntity.Details)
            {
                completeTotal += item.CompleteTotal;
                ncompleteTotal += item.NCompleteTotal;
            }

            // 如果新增
            if (this.payAddBillEntity.BillNumberId == -1L)
            {
                int intReturn = 0;
                try
                {
                    var dapperParams = new SqlDbParameters();
                    dapperParams.Add("@BillDate", this.payAddBillEntity.BillDate);
                    dapperParams.Add("@BillCode", this.payAddBillEntity.BillCode);
                    dapperParams.Add("@BillType", this.payAddBillEntity.BillType);
                    dapperParams.Add("@BID", this.payAddBillEntity.BID);
                    dapperParams.Add("@DealBID", this.payAddBillEntity.DealBID);
                    dapperParams.Add("@EID", this.payAddBillEntity.EID);
                    dapperParams.Add("@DID", this.payAddBillEntity.DID);
                    dapperParams.Add("@SID", this.payAddBillEntity.SID);
                    dapperParams.Add("@CID", this.payAddBillEntity.CID);
                    dapperParams.Add("@Rate", this.payAddBillEntity.Rate);
                    dapperParams.Add("@Maker", this.payAddBillEntity.Maker);
                    dapperParams.Add("@TotalMoney", this.payAddBillEntity.TotalMoney);
                    dapperParams.Add("@NTotalMoney", this.payAddBillEntity.NTotalMoney);
                    dapperParams.Add("@PreferenceMoney", this.payAddBillEntity.PreferenceMoney);
                    dapperParams.Add("@NPreferenceMoney", this.payAddBillEntity.NPreferenceMoney);
                    dapperParams.Add("@Period", this.payAddBillEntity.Period);
                    dapperParams.Add("@Explain", this.payAddBillEntity.Explain);
                    dapperParams.Add("@Comment", this.payAddBillEntity.Comment);
                    // New headers are always created as drafts, and the update call does not send
                    // Draft at all.
                    dapperParams.Add("@Draft", true);
                    dapperParams.Add("@IfAudit", this.payAddBillEntity.IfAudit);
                    dapperParams.Add("@IfYearBill", this.payAddBillEntity.IfYearBill);
                    dapperParams.Add("@IsIni", this.payAddBillEntity.IsIni);
                    dapperParams.Add("@SettleStyle", this.payAddBillEntity.SettleStyle);
                    dapperParams.Add("@SettleState", this.payAddBillEntity.SettleState);
                    dapperParams.Add("@ImportType", this.payAddBillEntity.ImportType);
                    dapperParams.Add("@ATID", this.payAddBillEntity.ATID);
                    dapperParams.Add("@ARAPACID", this.payAddBillEntity.ARAPACID);
                    dapperParams.Add("@ChargeOffBID", this.payAddBillEntity.ChargeOffBID);
                    dapperParams.Add("@ChargeOffType", this.payAddBillEntity.ChargeOffType);
                    dapperParams.Add("@ChargeOffTotal", this.payAddBillEntity.ChargeOffTotal);
                    dapperParams.Add("@NChargeOffTotal", this.payAddBillEntity.NChargeOffTotal);
                    dapperParams.Add("@CompleteTotal", completeTotal);
                    dapperParams.Add("@NCompleteTotal", ncompleteTotal);
                    dapperParams.Add("@WriteOff", this.payAddBillEntity.WriteOff);
                    dapperParams.Add("@IsCheckAccount", this.payAddBillEntity.IsCheckAccount);
                    dapperParams.Add("@Reconciliation", this.payAddBillEntity.Reconciliation);
                    dapperParams.Add("@FromBillNumberId", this.payAddBillEntity.FromBillNumberId);
                    dapperParams.Add("@FromBillType", this.payAddBillEntity.FromBillType);
                    dapperParams.Add("@IsAssetInit", this.payAddBillEntity.IsAssetInit);
                    // The procedure returns the new bill id here, and a negative value means the
                    // insert failed.
                    dapperParams.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                    this.IDbContext.Execute("Gp_InsertARAPIndex", dapperParams, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                    intReturn = dapperParams.Get<int>("@returnValue");
                }
                catch (SqlException sqlEx)
                {
                    this.Logger.Error(sqlEx);
                    // Only SQL errors of severity class 16 that carry a message pass their text to
                    // the user. Other SQL errors and non-SQL exceptions give a fixed message, and
                    // the original is logged in each case.
                    if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                    {
                        BillHandleResultException.ThrowError(true, sqlEx.Message);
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

                if (intReturn < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", intReturn));
                }

                // The new id is written back so that the details, attachments, side tables and the
                // returned result all use it.
                this.payAddBillEntity.BillNumberId = intReturn;
            }
            else//如果修改
            {
                int intReturn = 0;
                string strMsg = string.Empty;
                try
                {
                    var dapperParams = new SqlDbParameters();
                    dapperParams.Add("@BillNumberId", this.payAddBillEntity.BillNumberId);
                    dapperParams.Add("@BillDate", this.payAddBillEntity.BillDate);
                    dapperParams.Add("@BillCode", this.payAddBillEntity.BillCode);
                    dapperParams.Add("@BillType", this.payAddBillEntity.BillType);
                    dapperParams.Add("@BID", this.payAddBillEntity.BID);
                    dapperParams.Add("@DealBID", this.payAddBillEntity.DealBID);
                    dapperParams.Add("@EID", this.payAddBillEntity.EID);
                    dapperParams.Add("@DID", this.payAddBillEntity.DID);
                    dapperParams.Add("@SID", this.payAddBillEntity.SID);
                    dapperParams.Add("@CID", this.payAddBillEntity.CID);
                    dapperParams.Add("@Rate", this.payAddBillEntity.Rate);
                    // On update the session user is sent as reviser, and Maker is not sent.
                    dapperParams.Add("@Reviser", SessionManager.EID);
                    dapperParams.Add("@TotalMoney", this.payAddBillEntity.TotalMoney);
                    dapperParams.Add("@NTotalMoney", this.payAddBillEntity.NTotalMoney);
                    dapperParams.Add("@PreferenceMoney", this.payAddBillEntity.PreferenceMoney);
                    dapperParams.Add("@NPreferenceMoney", this.payAddBillEntity.NPreferenceMoney);
                    dapperParams.Add("@Period", this.payAddBillEntity.Period);
                    dapperParams.Add("@Explain", this.payAddBillEntity.Explain);
                    dapperParams.Add("@Comment", this.payAddBillEntity.Comment);
                    dapperParams.Add("@IfAudit", this.payAddBillEntity.IfAudit);
                    dapperParams.Add("@IfYearBill", this.payAddBillEntity.IfYearBill);
                    dapperParams.Add("@IsIni", this.payAddBillEntity.IsIni);
                    dapperParams.Add("@SettleStyle", this.payAddBillEntity.SettleStyle);
                    dapperParams.Add("@SettleState", this.payAddBillEntity.SettleState);
                    dapperParams.Add("@ImportType", this.payAddBillEntity.ImportType);
                    dapperParams.Add("@ATID", this.payAddBillEntity.ATID);
                    dapperParams.Add("@ARAPACID", this.payAddBillEntity.ARAPACID);
                    dapperParams.Add("@ChargeOffBID", this.payAddBillEntity.ChargeOffBID);
                    dapperParams.Add("@ChargeOffType", this.payAddBillEntity.ChargeOffType);
                    dapperParams.Add("@ChargeOffTotal", this.payAddBillEntity.ChargeOffTotal);
                    dapperParams.Add("@NChargeOffTotal", this.payAddBillEntity.NChargeOffTotal);
                    dapperParams.Add("@CompleteTotal", completeTotal);
                    dapperParams.Add("@NCompleteTotal", ncompleteTotal);
                    dapperParams.Add("@WriteOff", this.payAddBillEntity.WriteOff);
                    dapperParams.Add("@IsCheckAccount", this.payAddBillEntity.IsCheckAccount);
                    dapperParams.Add("@Reconciliation", this.payAddBillEntity.Reconciliation);
                    dapperParams.Add("@FromBillNumberId", this.payAddBillEntity.FromBillNumberId);
                    dapperParams.Add("@FromBillType", this.payAddBillEntity.FromBillType);
                    dapperParams.Add("@IsAssetInit", this.payAddBillEntity.IsAssetInit);
                    dapperParams.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    dapperParams.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                    this.IDbContext.Execute("Gp_UpdateARAPIndex", dapperParams, this.IDbContext.Transaction, null, CommandType.StoredProcedure);

                    intReturn = dapperParams.Get<int>("@intReturn");
                    strMsg = dapperParams.Get<string>("@strMsg");

                }
                catch (SqlException sqlEx)
                {
                    this.Logger.Error(sqlEx);
                    if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                    {
                        BillHandleResultException.ThrowError(true, sqlEx.Message);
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

                // A return of -1 gets its own message about an invalid or deleted draft. Any other
                // negative code reports the procedure's message.
                if (intReturn < 0)
                {
                    // 草稿只读状态的单据检查
                    BillHandleResultException.ThrowError(intReturn == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    // 这个是整个更新的结果
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", strMsg));
                }
            }
        }
        #endregion

        #region 保存单据子表
        /// <summary>
        /// Builds one table row per detail and hands the whole table to Gp_InsertAdDebtBillDT in a
        /// single call inside the current transaction. Each row takes BillNumberID, SID, IsIni and
        /// Billtype from the header, so BillIndexSave must run first to give a new bill its id.
        /// With no details, the table is still sent with no rows.
        /// </summary>
        void BillDetailDTSave()
        {
            string[] mapKeys = { "BillNumberID", "Remarks", "BID", "RedWord", "TeamNo", "SID", "Total", "NTotal",
            "CompleteTotal", "NCompleteTotal", "IniCompleteTotal", "IniNCompleteTotal", "ChargeOffTotal", "NChargeOffTotal", "ShowOrder",
            "AlertDay", "IfStopMoney", "Draft", "IsIni","Billtype"};

            // Columns are added by name with no type, so each holds strings. All of them must
            // exist before the rows are filled, because indexing a DataRow by an unknown column
            // name throws.
            DataTable details = new DataTable();
            foreach (var i in mapKeys)
            {
                //必须有
                details.Columns.Add(i);
            }

            foreach (var detailItem in this.payAddBillEntity.Details)
            {
                DataRow row = details.NewRow();

                row["BillNumberID"] = this.payAddBillEntity.BillNumberId;
                row["Remarks"] = detailItem.Remarks;
                row["BID"] = detailItem.BID;
                row["RedWord"] = detailItem.RedWord;
                row["TeamNo"] = detailItem.TeamNo;
                row["SID"] = this.payAddBillEntity.SID;
                row["Total"] = detailItem.Total;
                row["NTotal"] = detailItem.NTotal;
                row["CompleteTotal"] = detailItem.CompleteTotal;
                row["NCompleteTotal"] = detailItem.NCompleteTotal;
                row["IniCompleteTotal"] = detailItem.IniCompleteTotal;
                row["IniNCompleteTotal"] = detailItem.IniNCompleteTotal;
                row["ChargeOffTotal"] = detailItem.ChargeOffTotal;
                row["NChargeOffTotal"] = detailItem.NChargeOffTotal;
                // Display order comes from the detail's row index, and every row is stored as a
                // draft.
                row["ShowOrder"] = detailItem.__RowIndex;
                row["AlertDay"] = detailItem.AlertDay;
                row["IfStopMoney"] = detailItem.IfStopMoney;
                row["Draft"] = true;
                row["IsIni"] = this.payAddBillEntity.IsIni;
                row["Billtype"] = (int)this.payAddBillEntity.BillType;

                details.Rows.Add(row);
            }

            try
            {
                var dapperParams = new SqlDbParameters();
                dapperParams.Add("@details", details);

                this.IDbContext.Execute("Gp_InsertAdDebtBillDT", dapperParams, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (SqlException sqlEx)
            {
                this.Logger.Error(sqlEx);
                // Same handling as the header save: severity-16 SQL errors with a message are
                // shown as they are, and every other failure gets a fixed message after logging.
                if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                {
                    BillHandleResultException.ThrowError(true, sqlEx.Message);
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
