/*
 * Saves, posts and loads payment write-off bills in the database, wrapping each write in a
 * transaction and asking an auditing provider for a verdict before and after. Save and Pass first
 * read the bill's audit status in a short-lived context and refuse bills that are under review.
 * They then open a transactional context, which SaveCore, PassCore and the index and detail
 * writers share through the IDbContext and payReduceBillEntity properties. SaveCore writes the
 * bill index first, because that step assigns the bill number every later write uses. Failures
 * raised as BillHandleResultException are rolled back and returned as results; other exceptions
 * are rolled back and rethrown.
 */
using AutoMapper;
using JalviTec.ORM;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Arap.PayReduceBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Core.Arap.PayReduceBill.Domain
{
    /// <summary>
    /// Registered as a transient dependency. Every public write call stores its entity and context
    /// in instance properties, so one instance must not serve two overlapping calls.
    /// </summary>
    public class PayReduceBillDomainService : IPayReduceBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 日志接口
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// Context of the call in progress. Save and Pass assign it in a using block and begin a
        /// transaction on it. Each private step passes its Transaction to the stored procedures, so
        /// all writes commit or roll back together. It is disposed when that block ends, so the
        /// private steps only work inside it.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// Bill handled by the current Save or Pass call. The private steps read from it, and
        /// BillIndexSave writes a new bill number back into it.
        /// </summary>
        protected PayReduceBillEntity payReduceBillEntity { get; set; }  
        /// <summary>
        /// The only dependency taken by the constructor; every context in this class, with or
        /// without a transaction, comes from it.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Rebuilt against the current context at the start of SaveCore and PassCore, so a value
        /// left by an earlier call is never reused.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// Also rebuilt in SaveCore and PassCore with the current context and entity before it is
        /// used.
        /// </summary>
        protected IPayReduceBillDomainValidator Validator { get; set; }

        public PayReduceBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 保存付款冲销单单据索引和明细
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(PayReduceBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            this.payReduceBillEntity = entity;
            // Resolved by an empty name on each call. It is used both for the status check before
            // the save and for the verification after it.
            var billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>("");
            // Default for initial bills, which skip the status query below. BillIndexSave writes
            // this value into the index.
            this.payReduceBillEntity.IfAudit = IfAuditStatus.NoNeedAudit;
            // Initial (IsIni) bills skip the audit-status check. New bills and drafts saved again
            // are checked in a separate short-lived context before any transaction starts.
            if (!this.payReduceBillEntity.IsIni)
            {
                //新增和从草稿重新保存
                using (var db = DbContextFacotry.Create())
                {
                    //检查单据是否在审核中
                    var auditQueryBillStatusDto = new QueryBillStatusDto
                    {
                        BillnumberID = this.payReduceBillEntity.BillNumberId,
                        BillType = this.payReduceBillEntity.BillType
                    };
                    // The returned status is copied onto the entity so the index write records it,
                    // except that NoNeedAudit and TurnDown are reset to OriginalDraft just below.
                    // For example, a rejected bill that is saved again goes back to being an
                    // original draft.
                    var ifAudit = billAuditingProvider.QueryBillStatus(db, auditQueryBillStatusDto);
                    this.payReduceBillEntity.IfAudit = ifAudit;
                    if (ifAudit == IfAuditStatus.NoNeedAudit || ifAudit == IfAuditStatus.TurnDown)
                    {
                        //单据保存成功后不允许提交审核
                        this.payReduceBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                    }
                    // Bills waiting for or under review, and bills already approved, are refused
                    // with an error result. Nothing has been written yet, so there is nothing to
                    // roll back.
                    if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.WaitAudit)
                    {
                        //审核中不允许保存
                        return new BillHandleResult
                        {
                            BillNumberid = this.payReduceBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = $"编号为：{this.payReduceBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                        };
                    }
                    else if (ifAudit == IfAuditStatus.AuditedPass)
                    {
                        //已审核不允许保存
                        return new BillHandleResult
                        {
                            BillNumberid = this.payReduceBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = $"编号为：{this.payReduceBillEntity.BillCode}的单据已经审核通过，不允许此操作！"
                        };
                    }
                }
            }
            // Assigned to the property rather than a local, because SaveCore and its helpers reach
            // the context only through IDbContext.
            using (this.IDbContext = DbContextFacotry.Create())
            {
                this.IDbContext.BeginTransaction();
                try
                {
                    this.SaveCore();
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Business failures raised by the helpers as BillHandleResultException are
                    // undone and handed back as the call's result. The catch below undoes and
                    // rethrows every other exception.
                    this.IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    this.IDbContext.Rollback();
                    throw;
                }
            }

            // Verification runs only for non-initial bills and only after the save has committed.
            // An Error verdict therefore returns an error while the saved bill stays in the
            // database.
            if (!this.payReduceBillEntity.IsIni)
            {
                // The mapping configuration is built on every call. It maps the bill and its
                // detail lines to the auditing parameter types.
                var config = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<PayReduceBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<PayReduceBillDetailEntity, AuditingReasonDetailsParams>();
                });
                var mapper = config.CreateMapper();
                var verifyParams = mapper.Map<AuditingReasonParams>(this.payReduceBillEntity);
                // The user-defined index and detail values are assigned after mapping, overriding
                // whatever the mapper put in these members.
                verifyParams.UserDefineIndex = this.payReduceBillEntity.UserDefineIndex;
                verifyParams.UserDefineDetail = this.payReduceBillEntity.UserDefineDetail;
                var auditVerifyResult = billAuditingProvider.Verify(verifyParams);
                if (auditVerifyResult.Result(AuditingResult.Error))
                {
                    return new BillHandleResult
                    {
                        BillNumberid = this.payReduceBillEntity.BillNumberId,
                        State = BillHandleState.Error,
                        Type = MsgType.WithError,
                        Message = auditVerifyResult.Msg
                    };
                }
                // Reports success but passes the provider's message back in MetaData rather than
                // Message. The audit status stays as the index write stored it.
                if (auditVerifyResult.Result(AuditingResult.WithAuditConfirm))
                {
                    //无审核权限并且审核设置不强制审核
                    return new BillHandleResult
                    {
                        BillNumberid = this.payReduceBillEntity.BillNumberId,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = auditVerifyResult.Msg,
                        Message = $"编号为：{entity.BillCode}的单据保存成功！"
                    };
                }
                // When no audit rule is set or none matches, the stored status is set to
                // NoNeedAudit through a new context outside the committed transaction. Any other
                // verdict falls through with the status already stored.
                if (auditVerifyResult.Result(AuditingResult.NotSet) || auditVerifyResult.Result(AuditingResult.NotMatchConditions))
                {
                    //同步审核到db
                    using (var db = DbContextFacotry.Create())
                    {
                        var auditBillAuditUpdateDto = new BillAuditUpdateDto
                        {
                            BillnumberID = this.payReduceBillEntity.BillNumberId,
                            BillType = this.payReduceBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        billAuditingProvider.UpdateBillIfAudit(db, auditBillAuditUpdateDto);
                    }
                }
            }
            // BillNumberid comes from the entity, which for a new bill now holds the number
            // assigned during the save.
            return new BillHandleResult
            {
                BillNumberid = this.payReduceBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据保存成功！"
            };
        }

        /// <summary>
        /// 付款冲销单的过账
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Pass(PayReduceBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            this.payReduceBillEntity = entity;
            // Placeholder; the status query below always overwrites it before it is read.
            var ifAudit = IfAuditStatus.OriginalDraft;
            var billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>("");
            using (var db = DbContextFacotry.Create())
            {
                var auditQueryBillStatusDto = new QueryBillStatusDto
                {
                    BillnumberID = this.payReduceBillEntity.BillNumberId,
                    BillType = this.payReduceBillEntity.BillType
                };
                // Unlike Save, the status is queried for every bill, initial ones included. An
                // approved bill is not refused here; only bills waiting for or under review are.
                ifAudit = billAuditingProvider.QueryBillStatus(db, auditQueryBillStatusDto);
                this.payReduceBillEntity.IfAudit = ifAudit;
                if (ifAudit == IfAuditStatus.NoNeedAudit || ifAudit == IfAuditStatus.TurnDown)
                {
                    //单据保存成功后不允许提交审核
                    this.payReduceBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.WaitAudit)
                {
                    //审核中不允许过账
                    return new BillHandleResult
                    {
                        BillNumberid = this.payReduceBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{this.payReduceBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
            }
            // A fresh context carries the transaction; the status check above used a separate one
            // that is already disposed.
            using (this.IDbContext = DbContextFacotry.Create())
            {
                this.IDbContext.BeginTransaction();
                try
                {
                    // Under either limit setting, the bill is saved in the same transaction before
                    // posting. Otherwise it is posted as already stored, using the bill number the
                    // entity carries.
                    if (LimitSetting.LIMIT_PAY_REDUCE_BILL || LimitSetting.LIMIT_PAY_REDUCE_MODIFY)
                    {
                        this.SaveCore();
                    }
                    //已审核过的单据重新过账时不需要重新检查审核
                    if (ifAudit != IfAuditStatus.AuditedPass)
                    {
                        // Verification runs inside the transaction and after any save, so the
                        // mapped parameters include the bill number just assigned.
                        var config = new MapperConfiguration(configExpression =>
                     {
                         configExpression.CreateMap<PayReduceBillEntity, AuditingReasonParams>();
                         configExpression.CreateMap<PayReduceBillDetailEntity, AuditingReasonDetailsParams>();
                     });
                        var mapper = config.CreateMapper();
                        var verifyParams = mapper.Map<AuditingReasonParams>(this.payReduceBillEntity);
                        verifyParams.UserDefineIndex = this.payReduceBillEntity.UserDefineIndex;
                        verifyParams.UserDefineDetail = this.payReduceBillEntity.UserDefineDetail;
                        var auditVerifyResult = billAuditingProvider.Verify(verifyParams);

                        if (auditVerifyResult.Result(AuditingResult.Error))
                        {
                            // Throwing rather than returning sends this verdict to the catch
                            // below, which rolls back any save done above.
                            throw new BillHandleResultException(new BillHandleResult
                            {
                                BillNumberid = this.payReduceBillEntity.BillNumberId,
                                Message = auditVerifyResult.Msg,
                                Type = MsgType.WithError
                            });
                        }
                        if (auditVerifyResult.Result(AuditingResult.WithAuditConfirm))
                        {
                            // Commits the save but returns before PassCore, so the bill is stored
                            // without being posted and its audit status is not changed here.
                            this.IDbContext.Commit(); 
                            return new BillHandleResult
                            {
                                BillNumberid = this.payReduceBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = auditVerifyResult.Msg,
                                Message = $"编号为：{entity.BillCode}的单据保存成功！"
                            };
                        }
                        // Every other verdict sets the status to NoNeedAudit, not only NotSet and
                        // NotMatchConditions as in Save. This update uses the transaction's own
                        // context, so a later posting failure rolls it back as well.
                        var auditBillAuditUpdateDto = new BillAuditUpdateDto
                        {
                            BillnumberID = this.payReduceBillEntity.BillNumberId,
                            BillType = this.payReduceBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        billAuditingProvider.UpdateBillIfAudit(this.IDbContext, auditBillAuditUpdateDto);
                    }
                    // Posting comes last, so the procedure sees the saved index, details and audit
                    // status within the same transaction.
                    this.PassCore();
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    this.IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    this.IDbContext.Rollback();
                    throw;
                }
            }

            // Also reached for approved bills, which are posted again without a new audit check.
            return new BillHandleResult
            {
                BillNumberid = this.payReduceBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据过账成功！"
            };
        }

        /// <summary>
        /// Requires IDbContext to be open with a transaction and payReduceBillEntity to be set. The
        /// index is written before details, attachments, accounts and custom columns because, for a
        /// new bill, it assigns the BillNumberId those writes are keyed on.
        /// </summary>
        private void SaveCore()
        {
            this.BaseUtil = new BaseDomainService(this.IDbContext);
            this.Validator = new PayReduceBillDomainValidator(this.IDbContext, this.payReduceBillEntity);
            // Validation runs against the current context before the first write of the save.
            this.Validator.ProcessValidation(true, false);
            // Re-saving an initial bill that already has a number first removes its previous
            // initial effect. SaveIniBillEffect at the end reapplies that effect from the new
            // data. A new initial bill (number -1) only gets the reapplying step.
            if (this.payReduceBillEntity.IsIni && this.payReduceBillEntity.BillNumberId != -1)
            {
                this.BaseUtil.DelIniBillEffect(this.payReduceBillEntity.BillNumberId, this.payReduceBillEntity.BillType);
            }
            this.BillIndexSave();
            this.BillDetailDTSave();
            this.BaseUtil.SaveAnnex(this.payReduceBillEntity.BillType, this.payReduceBillEntity.FileIDList, this.payReduceBillEntity.BillNumberId);
            this.BaseUtil.SaveMultAtype(this.payReduceBillEntity.MultAType, this.payReduceBillEntity.BillNumberId, this.payReduceBillEntity.BillType);
            this.BaseUtil.CustomColumnsSave(this.payReduceBillEntity.BillNumberId, (int)this.payReduceBillEntity.BillType, this.payReduceBillEntity.UserDefineIndex, this.payReduceBillEntity.UserDefineDetail);
            // The code seed is saved here only when BillCodeCreateTime is "0". PassCore saves it
            // for "2", and for any other value neither method saves it.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                this.BaseUtil.SaveSeed(this.payReduceBillEntity.BillNumberId, this.payReduceBillEntity.BillDate, this.payReduceBillEntity.BillType, this.payReduceBillEntity.BillCode);
            }
            // 保存初始化效果
            if (this.payReduceBillEntity.IsIni)
            {
                this.BaseUtil.SaveIniBillEffect(this.payReduceBillEntity.BillNumberId, this.payReduceBillEntity.BillType);
            }
        }

        /// <summary>
        /// 付款冲销单的过账
        /// </summary>
        private void PassCore()
        {
            // PassCore does not call SaveCore, so BaseUtil is rebuilt here for the case where Pass
            // skipped the save. The validator is rebuilt too, and this time it runs the posting
            // checks.
            this.Validator = new PayReduceBillDomainValidator(this.IDbContext, this.payReduceBillEntity);
            this.Validator.PassProcessValidation();
            this.BaseUtil = new BaseDomainService(this.IDbContext);
            var rt = 0;
            var message = string.Empty;
            try
            {
                var param = new SqlDbParameters();
                // The poster is the session's employee id, not a field of the bill.
                param.Add("@Poster", SessionManager.EID);
                param.Add("@intBillNumberID", this.payReduceBillEntity.BillNumberId);
                param.Add("@intBillType", (int)this.payReduceBillEntity.BillType);
                param.Add("@intReturn", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
                param.Add("@strMsg", string.Empty, dbType: DbType.String, direction: ParameterDirection.Output);
                // Runs inside the open transaction, so a failure later in PassCore or Pass rolls
                // the posting back too.
                this.IDbContext.Execute("GP_Post_ARAP", param, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                rt = param.Get<int>("@intReturn");
                message = param.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the procedure call or from reading its outputs becomes a
                // posting error that wraps the original exception; Pass rolls it back and returns
                // it as a result.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }
            // A negative return code means failure. The procedure's message is raised if it is
            // non-empty; otherwise a generic message carries the code, so rt = -3 with an empty
            // message gives a text ending in 【-3】. Zero or positive codes count as success.
            if (rt < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(message), message);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{rt}】");
            }
            // 单据编号产生时机，业务发生后单据计数器
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // Advances the code seed only after a successful posting; this is the "2"
                // counterpart of the "0" branch in SaveCore.
                this.BaseUtil.SaveSeed(this.payReduceBillEntity.BillNumberId, this.payReduceBillEntity.BillDate, this.payReduceBillEntity.BillType, this.payReduceBillEntity.BillCode);
            }
        }


        /// <summary>
        /// Writes the bill header, choosing insert or update by BillNumberId. Completion totals are
        /// summed from the detail lines: lines with CompleteTotal 100 and 50 store 150, and a bill
        /// with no lines stores 0.
        /// </summary>
        private void BillIndexSave()
        {
            var hashSet = new string[] { "CompleteTotal", "NCompleteTotal" };
            var CompleteTotal = 0M;
            var NCompleteTotal = 0M;
            foreach (var item in this.payReduceBillEntity.Details)
            {
                CompleteTotal += item.CompleteTotal;
                NCompleteTotal += item.NCompleteTotal;
            }
            // -1 marks a bill that has no index row yet.
            if (this.payReduceBillEntity.BillNumberId == -1)  //新增
            {
                var rt = 0;
                try
                {
                    var aparam = new SqlDbParameters();
                    aparam.Add("@BillDate", this.payReduceBillEntity.BillDate);
                    aparam.Add("@BillCode", this.payReduceBillEntity.BillCode);
                    aparam.Add("@BillType", this.payReduceBillEntity.BillType);
                    aparam.Add("@BID", this.payReduceBillEntity.BID);
                    aparam.Add("@DealBID", this.payReduceBillEntity.DealBID);
                    aparam.Add("@EID", this.payReduceBillEntity.EID);
                    aparam.Add("@DID", this.payReduceBillEntity.DID);
                    aparam.Add("@SID", this.payReduceBillEntity.SID);
                    aparam.Add("@CID", this.payReduceBillEntity.CID);
                    aparam.Add("@Rate", this.payReduceBillEntity.Rate);
                    aparam.Add("@Maker", this.payReduceBillEntity.Maker);
                    aparam.Add("@TotalMoney", this.payReduceBillEntity.TotalMoney);
                    aparam.Add("@NTotalMoney", this.payReduceBillEntity.NTotalMoney);
                    aparam.Add("@PreferenceMoney", this.payReduceBillEntity.PreferenceMoney);
                    aparam.Add("@NPreferenceMoney", this.payReduceBillEntity.NPreferenceMoney);
                    aparam.Add("@Period", this.payReduceBillEntity.Period);
                    aparam.Add("@Explain", this.payReduceBillEntity.Explain);
                    aparam.Add("@Comment", this.payReduceBillEntity.Comment);
                    // New index rows are always created as drafts, with Maker taken from the
                    // entity. The update branch sends neither value and records the session user
                    // as Reviser instead.
                    aparam.Add("@Draft", true);
                    aparam.Add("@IfAudit", this.payReduceBillEntity.IfAudit);
                    aparam.Add("@IfYearBill", this.payReduceBillEntity.IfYearBill);
                    aparam.Add("@IsIni", this.payReduceBillEntity.IsIni);
                    aparam.Add("@SettleStyle", this.payReduceBillEntity.SettleStyle);
                    aparam.Add("@SettleState", this.payReduceBillEntity.SettleState);
                    aparam.Add("@ImportType", this.payReduceBillEntity.ImportType);
                    aparam.Add("@ATID", this.payReduceBillEntity.ATID);
                    aparam.Add("@ARAPACID", this.payReduceBillEntity.ARAPACID);
                    aparam.Add("@ChargeOffBID", this.payReduceBillEntity.ChargeOffBID);
                    aparam.Add("@ChargeOffType", this.payReduceBillEntity.ChargeOffType);
                    aparam.Add("@ChargeOffTotal", this.payReduceBillEntity.ChargeOffTotal);
                    aparam.Add("@NChargeOffTotal", this.payReduceBillEntity.NChargeOffTotal);
                    aparam.Add("@CompleteTotal", CompleteTotal);
                    aparam.Add("@NCompleteTotal", NCompleteTotal);
                    aparam.Add("@WriteOff", this.payReduceBillEntity.WriteOff);
                    aparam.Add("@IsCheckAccount", this.payReduceBillEntity.IsCheckAccount);
                    aparam.Add("@Reconciliation", this.payReduceBillEntity.Reconciliation);
                    aparam.Add("@returnValue", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);

                    this.IDbContext.Execute("Gp_InsertARAPIndex", aparam, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                    // The output is the new bill number. After the negative check below, it is
                    // written into the entity, so the details and all later steps use it.
                    rt = aparam.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    this.Logger.Error(ex);
                    // Severity 16 is the level SQL Server uses for errors raised by user code, so
                    // such procedure messages are shown as they are. Other SQL errors and any
                    // other exception are logged and replaced by a generic message.
                    if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                        BillHandleResultException.ThrowError(true, ex.Message);
                    else
                        BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // A negative result fails the save and puts the code in the message; -2, for
                // example, gives a text ending in -2.
                if (rt < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {rt}");
                }
                //更新回实体
                this.payReduceBillEntity.BillNumberId = rt;
            }
            else
            {
                var rt = 0;
                var message = string.Empty;
                try
                {
                    var aparam = new SqlDbParameters();
                    aparam.Add("@BillNumberId", this.payReduceBillEntity.BillNumberId);
                    aparam.Add("@BillDate", this.payReduceBillEntity.BillDate);
                    aparam.Add("@BillCode", this.payReduceBillEntity.BillCode);
                    aparam.Add("@BillType", this.payReduceBillEntity.BillType);
                    aparam.Add("@BID", this.payReduceBillEntity.BID);
                    aparam.Add("@DealBID", this.payReduceBillEntity.DealBID);
                    aparam.Add("@EID", this.payReduceBillEntity.EID);
                    aparam.Add("@DID", this.payReduceBillEntity.DID);
                    aparam.Add("@SID", this.payReduceBillEntity.SID);
                    aparam.Add("@CID", this.payReduceBillEntity.CID);
                    aparam.Add("@Rate", this.payReduceBillEntity.Rate);
                    // Reviser is the session's employee id, while BillNumberId picks the row to
                    // update.
                    aparam.Add("@Reviser", SessionManager.EID);
                    aparam.Add("@TotalMoney", this.payReduceBillEntity.TotalMoney);
                    aparam.Add("@NTotalMoney", this.payReduceBillEntity.NTotalMoney);
                    aparam.Add("@PreferenceMoney", this.payReduceBillEntity.PreferenceMoney);
                    aparam.Add("@NPreferenceMoney", this.payReduceBillEntity.NPreferenceMoney);
                    aparam.Add("@Period", this.payReduceBillEntity.Period);
                    aparam.Add("@Explain", this.payReduceBillEntity.Explain);
                    aparam.Add("@Comment", this.payReduceBillEntity.Comment);
                    aparam.Add("@IfAudit", this.payReduceBillEntity.IfAudit);
                    aparam.Add("@IfYearBill", this.payReduceBillEntity.IfYearBill);
                    aparam.Add("@IsIni", this.payReduceBillEntity.IsIni);
                    aparam.Add("@SettleStyle", this.payReduceBillEntity.SettleStyle);
                    aparam.Add("@SettleState", this.payReduceBillEntity.SettleState);
                    aparam.Add("@ImportType", this.payReduceBillEntity.ImportType);
                    aparam.Add("@ATID", this.payReduceBillEntity.ATID);
                    aparam.Add("@ARAPACID", this.payReduceBillEntity.ARAPACID);
                    aparam.Add("@ChargeOffBID", this.payReduceBillEntity.ChargeOffBID);
                    aparam.Add("@ChargeOffType", this.payReduceBillEntity.ChargeOffType);
                    aparam.Add("@ChargeOffTotal", this.payReduceBillEntity.ChargeOffTotal);
                    aparam.Add("@NChargeOffTotal", this.payReduceBillEntity.NChargeOffTotal);
                    aparam.Add("@CompleteTotal", CompleteTotal);
                    aparam.Add("@NCompleteTotal", NCompleteTotal);
                    aparam.Add("@WriteOff", this.payReduceBillEntity.WriteOff);
                    aparam.Add("@IsCheckAccount", this.payReduceBillEntity.IsCheckAccount);
                    aparam.Add("@Reconciliation", this.payReduceBillEntity.Reconciliation);
                    aparam.Add("@intReturn", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
                    aparam.Add("@strMsg", string.Empty, dbType: DbType.String, direction: ParameterDirection.Output);

                    this.IDbContext.Execute("Gp_UpdateARAPIndex", aparam, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                    rt = aparam.Get<int>("@intReturn");
                    message = aparam.Get<string>("@strMsg");
                }
                catch (SqlException ex)
                {
                    this.Logger.Error(ex);
                    if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                        BillHandleResultException.ThrowError(true, ex.Message);
                    else
                        BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
                catch (Exception ex)
                {
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
                // -1 gets the invalid-or-deleted draft message. Any other negative code gets a
                // generic update failure with the procedure's message appended.
                if (rt < 0)
                {
                    BillHandleResultException.ThrowError(rt == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {message}");
                }
            }
        }

        /// <summary>
        /// 保存单据明细
        /// </summary>
        private void BillDetailDTSave()
        {
            // These names, in this order, define the columns of the table sent to the procedure.
            // They must match the row assignments below, because DataRow throws on an unknown
            // column name.
            var hashSet = new string[] { "BillNumberID", "Remarks", "BID", "RedWord", "TeamNo", "SID", "Total", "NTotal", "CompleteTotal", "NCompleteTotal", "IniCompleteTotal", "IniNCompleteTotal", "ChargeOffTotal", "NChargeOffTotal", "ShowOrder", "AlertDay", "IfStopMoney", "Draft", "IsIni", "Billtype" };
            var dataTable = new DataTable();
            foreach (var item in hashSet)
            {
                dataTable.Columns.Add(item);
            }
            foreach (var item in this.payReduceBillEntity.Details)
            {
                var row = dataTable.NewRow();
                // The bill number comes from the header, which BillIndexSave has already set for a
                // new bill. SID is copied from the header to every line rather than read from the
                // line.
                row["BillNumberID"] = this.payReduceBillEntity.BillNumberId;
                row["Remarks"] = item.Remarks;
                row["BID"] = item.BID;
                row["RedWord"] = item.RedWord;
                row["TeamNo"] = item.TeamNo;
                row["SID"] = this.payReduceBillEntity.SID;
                row["Total"] = item.Total;
                row["NTotal"] = item.NTotal;
                row["CompleteTotal"] = item.CompleteTotal;
                row["NCompleteTotal"] = item.NCompleteTotal;
                row["IniCompleteTotal"] = item.IniCompleteTotal;
                row["IniNCompleteTotal"] = item.IniNCompleteTotal;
                row["ChargeOffTotal"] = item.ChargeOffTotal;
                row["NChargeOffTotal"] = item.NChargeOffTotal;
                // Display order is the line's __RowIndex as supplied with the entity.
                row["ShowOrder"] = item.__RowIndex;
                row["AlertDay"] = item.AlertDay;
                row["IfStopMoney"] = item.IfStopMoney;
                // Lines are written as drafts, matching the draft flag the insert branch gives the
                // index.
                row["Draft"] = true;
                row["IsIni"] = this.payReduceBillEntity.IsIni;
                row["Billtype"] = (int)this.payReduceBillEntity.BillType;
                dataTable.Rows.Add(row);
            }
            try
            {
                var param = new SqlDbParameters();
                param.Add("@details", dataTable);
                // All lines go in one call, with the table as a single parameter; an entity with
                // no lines still sends an empty table.
                this.IDbContext.Execute("Gp_InsertAdDebtBillDT", param, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                this.Logger.Error(ex);
                // Same handling as the index writes: severity-16 messages pass through, and
                // everything else is logged and replaced by a generic message.
                if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                    BillHandleResultException.ThrowError(true, ex.Message);
                else
                    BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }


        /// <summary>
        /// Reads a bill for display through its own context, with no transaction and without
        /// touching the properties Save and Pass use.
        /// </summary>
        public PayReduceBillOutputEntity LoadBill(long billNumberID)
        {
            PayReduceBillOutputEntity entity = new PayReduceBillOutputEntity();

            using (var db = this.DbContextFacotry.Create())
            {
                var param = new SqlDbParameters();
                param.Add("@billNumberID", billNumberID);
                // Only the first index row is used; a missing bill raises MessageException rather
                // than returning an empty entity.
                var result = db.Query<PayReduceBillOutputEntity>("[Web_Stat_ArApBillIndexDraftQuery]", param, commandType: CommandType.StoredProcedure).FirstOrDefault();
                if (result == null) //找不到数据的情况下,返回错误信息告知异常情况
                    throw new MessageException("单据不存在");
                else
                    entity = result;

                // The same parameter object, holding only @billNumberID, is reused for the detail
                // query, whose rows become the Details of the returned entity.
                var billDetailData = db.Query<AddebtBillDetailOutputEntity>("[Web_Stat_AddebtBillDetailDraftQuery]", param, commandType: CommandType.StoredProcedure).ToList();
                entity.Details = billDetailData;
            }
            return entity;
        }
    }
}
