/*
 * Saves, posts and loads customer advance-receipt bills through stored procedures, and checks each
 * save or post against a bill auditing provider. Save and Pass keep the incoming entity in a field
 * and open a transactional DbContext held in a property. SaveCore, PassCore, BillIndexSave and
 * BillDetailDTSave therefore all work on that shared entity and transaction, and they only make
 * sense inside that using block. Saving writes the index row first, because for a new bill that
 * step assigns the BillNumberId that details, attachments, custom columns and the code seed then
 * use. Business failures arrive as BillHandleResultException and become a rolled-back result; any
 * other exception rolls back and is rethrown.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.ConstValue;
using TelriDor.DbConnection;
using TelriDor.Enumeration;
using TelriDor.ExceptionConverter;
using TelriDor.Format.Interface;
using TelriDor.MoneyHandle;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Balance;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using TelriDor.Web.CoreModules.Core.Arap.PreSettlePayBill.Validation;
using TelriDor.Web.FrameWorks.Caching;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Finances;

namespace TelriDor.Web.CoreModules.Core.Arap.PreSettlePayBill.Domain
{
    /// <summary>
    /// 客户预收款领域服务
    /// </summary>
    public class PreSettlePayBillDomainService : IPreSettlePayBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 数据库上下文
        /// </summary>
        protected DbContext DbContext { get; set; }
        /// <summary>
        /// 数据库上下文工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// 系统基础领域服务
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// 客户预收款领域验证器
        /// </summary>
        protected IPreSettlePayBillDomainValidator Validator { get; set; }
        /// <summary>
        /// 当前客户预收款实体
        /// </summary>
        protected PreSettlePayBillEntity preSettlePayBillEntity { get; set; }

        /// <summary>
        /// 日志管理器
        /// </summary>
        public ILogger Logger { get; set; } = TelriDor.Web.FrameWorks.IocInstance.Log;
        /// <summary>
        /// 构造客户预收款领域服务
        /// </summary>
        /// <param name="dbContextFacotry"></param>
        public PreSettlePayBillDomainService(IDbContextFactory dbContextFacotry)
        {
            // Only the factory is kept. Save, Pass and LoadBill each create their own contexts
            // from it with an empty string argument, and each context lives only inside a using
            // block.
            this.DbContextFacotry = dbContextFacotry;
        }
        /// <summary>
        /// 保存客户预收款单据
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(PreSettlePayBillEntity entity)
        {
            // A null entity is rejected at once with a NullReferenceException whose message is
            // "entity", before any state is touched.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // The entity is kept in a field because SaveCore and its helpers take no parameters
            // and read it from here. BillIndexSave also writes a newly assigned BillNumberId back
            // into it, which later steps in this method depend on.
            this.preSettlePayBillEntity = entity;

            IBillAuditingProvider auditingProvider = IocInstance.Resolve<IBillAuditingProvider>("");
            // This is the default audit flag. Initial (IsIni) bills skip the status query below,
            // so they are written to the index with PerSave.
            preSettlePayBillEntity.IfAudit = IfAuditStatus.PerSave;
            //Web新增判断
            if (!preSettlePayBillEntity.IsIni)
            {
                // The current audit status is read on a separate context with no transaction
                // started. A refused bill therefore returns before the save transaction is ever
                // opened.
                using (DbContext dbAudit = DbContextFacotry.Create(string.Empty))
                {
                    QueryBillStatusDto billStatusDto = new QueryBillStatusDto
                    {
                        BillnumberID = preSettlePayBillEntity.BillNumberId,
                        BillType = preSettlePayBillEntity.BillType
                    };
                    IfAuditStatus ifAudit = auditingProvider.QueryBillStatus(dbAudit, billStatusDto);
                    preSettlePayBillEntity.IfAudit = ifAudit;
                    //已被审核或弃审
                    if (ifAudit == IfAuditStatus.PerSave || ifAudit == IfAuditStatus.Abandon)
                    {
                        // PerSave or Abandon means the bill is editable again, so it is saved with
                        // None. The refusal checks below still test the queried local value, not
                        // this reset flag.
                        preSettlePayBillEntity.IfAudit = IfAuditStatus.None;
                    }
                    //审批或审核通过不允许编辑
                    if (ifAudit == IfAuditStatus.Process || ifAudit == IfAuditStatus.PartPass)
                    {
                        // A bill in approval (Process or PartPass) or already approved (Pass) is
                        // refused here with a FailAlert naming its bill code. Nothing is written
                        // in that case.
                        return new BillHandleResult
                        {
                            BillNumberid = preSettlePayBillEntity.BillNumberId,
                            Type = MsgType.FailAlert,
                            Message = $"编号为：{preSettlePayBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                        };
                    }
                    else if (ifAudit == IfAuditStatus.Pass)
                    {
                        return new BillHandleResult
                        {
                            BillNumberid = preSettlePayBillEntity.BillNumberId,
                            Type = MsgType.FailAlert,
                            Message = $"编号为：{preSettlePayBillEntity.BillCode}的单据已经审核通过，不允许此操作！"
                        };
                    }
                }
            }

            // The new context is assigned to the DbContext property, not to a local. That lets
            // SaveCore and every helper it calls run inside this one transaction. After the block,
            // the property still refers to the disposed context.
            using (DbContext = DbContextFacotry.Create(string.Empty))
            {
                // The transaction covers validation, index, details, attachments, custom columns,
                // seed and initial-bill effects, so these are committed or rolled back together.
                DbContext.BeginTransaction();
                try
                {
                    SaveCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Business failures from validation or the stored-procedure wrappers roll back
                    // the whole save. They come back as the exception's prepared result instead of
                    // propagating to the caller.
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    // Any other failure also rolls back, then is rethrown unchanged.
                    DbContext.Rollback();
                    throw;
                }
            }
            //立即审核
            if (!preSettlePayBillEntity.IsIni)
            {
                // For non-initial bills, the committed entity (now carrying its real BillNumberId)
                // is mapped, details included, into the auditing provider's parameter types. The
                // mapper configuration is built anew on every call.
                var mapper = new Mapper(
                    new MapperConfiguration(configExpression =>
                    {
                        configExpression.CreateMap<PreSettlePayBillEntity, AuditingReasonParams>();
                        configExpression.CreateMap<PreSettlePayBillDetailEntity, AuditingReasonDetailsParams>();
                    }));
                AuditingReasonParams auditingReason = mapper.Map<AuditingReasonParams>(preSettlePayBillEntity);
                // Verify runs after the commit, so the saved bill stays saved whatever the
                // verification returns.
                AuditingVerifyResult auditingResult = auditingProvider.Verify(auditingReason);

                if (auditingResult.Result(AuditingResult.None))
                {
                    // When the result is None, a FailAlert with state NoUsed and the provider's
                    // message is returned, although the bill data is already committed.
                    return new BillHandleResult
                    {
                        BillNumberid = preSettlePayBillEntity.BillNumberId,
                        State = BillHandleState.NoUsed,
                        Type = MsgType.FailAlert,
                        Message = auditingResult.Msg
                    };
                }
                else if (auditingResult.Result(AuditingResult.Process))
                {
                    // When the result is Process, the bill has entered an approval flow. Success
                    // is reported with SuccessInfo2Audit, and the provider's message travels in
                    // MetaData beside the normal saved message.
                    return new BillHandleResult
                    {
                        BillNumberid = preSettlePayBillEntity.BillNumberId,
                        State = BillHandleState.Success,
                        Type = MsgType.SuccessInfo2Audit,
                        MetaData = auditingResult.Msg,
                        Message = $"编号为：{entity.BillCode}的单据保存成功！"
                    };
                }
                else if (auditingResult.Result(AuditingResult.Pass) || auditingResult.Result(AuditingResult.Failed))
                {
                    // When the result is Pass or Failed, the stored audit flag is reset to PerSave
                    // on a fresh context outside the committed transaction. The method then falls
                    // through to the ordinary success message.
                    using (DbContext dbAudit = DbContextFacotry.Create(string.Empty))
                    {
                        BillAuditUpdateDto billAuditDto = new BillAuditUpdateDto
                        {
                            BillnumberID = preSettlePayBillEntity.BillNumberId,
                            BillType = preSettlePayBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.PerSave
                        };
                        auditingProvider.UpdateBillIfAudit(dbAudit, billAuditDto);
                    }
                }
            }
            // This is reached by initial bills, by Pass or Failed verification results, and by any
            // verification result not matched above.
            return new BillHandleResult
            {
                BillNumberid = preSettlePayBillEntity.BillNumberId,
                Type = MsgType.MsgAlert,
                Message = $"编号为：{entity.BillCode}的单据保存成功！"
            };
        }
        /// <summary>
        /// 客户预收款单据过账
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Pass(PreSettlePayBillEntity entity)
        {
            // This is the same null guard as Save, raised before the entity is stored.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            this.preSettlePayBillEntity = entity;

            // The status is kept outside the using block because the transaction below uses it to
            // decide whether verification is still needed.
            IfAuditStatus ifAudit = IfAuditStatus.None;
            IBillAuditingProvider auditingProvider = IocInstance.Resolve<IBillAuditingProvider>("");
            //查询预收款单据是否在审核中
            using (DbContext dbAudit = DbContextFacotry.Create(string.Empty))
            {
                QueryBillStatusDto billStatusDto = new QueryBillStatusDto
                {
                    BillnumberID = preSettlePayBillEntity.BillNumberId,
                    BillType = preSettlePayBillEntity.BillType
                };
                // Unlike Save, the status is queried for initial bills as well.
                ifAudit = auditingProvider.QueryBillStatus(dbAudit, billStatusDto);
                preSettlePayBillEntity.IfAudit = ifAudit;
                //已被审核或弃审
                if (ifAudit == IfAuditStatus.PerSave || ifAudit == IfAuditStatus.Abandon)
                {
                    // Abandoned or pre-saved bills are written as None if the optional re-save
                    // below runs.
                    preSettlePayBillEntity.IfAudit = IfAuditStatus.None;
                }
                //审批或审核通过不允许编辑
                if (ifAudit == IfAuditStatus.Process || ifAudit == IfAuditStatus.PartPass)
                {
                    // Only bills still in approval are refused. An already approved bill (Pass)
                    // continues and is posted without being verified again.
                    return new BillHandleResult
                    {
                        BillNumberid = preSettlePayBillEntity.BillNumberId,
                        Type = MsgType.FailAlert,
                        Message = $"编号为：{preSettlePayBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
            }

            // The optional save, the audit-flag update and the posting share this one transaction,
            // so a failed post also undoes the re-save.
            using (DbContext = DbContextFacotry.Create(string.Empty))
            {
                // The transaction starts before the LimitSetting check, so even a pure post
                // without re-saving runs transactionally.
                DbContext.BeginTransaction();

                try
                {
                    // The entity is re-saved first only when one of these LimitSetting flags is
                    // on. Otherwise PassCore posts whatever is already stored under the entity's
                    // BillNumberId.
                    if (LimitSetting.LIMIT_PREPAY_BILL || LimitSetting.LIMIT_PREPAY_MODIFY)
                    {
                        //保存预收款单据
                        SaveCore();
                    }
                    //审核通过的预收款单据可以直接过账
                    if (ifAudit != IfAuditStatus.Pass)
                    {
                        //验证是否可以立即审核
                        var mapper = new Mapper(
                            new MapperConfiguration(configExpression =>
                            {
                                configExpression.CreateMap<PreSettlePayBillEntity, AuditingReasonParams>();
                                configExpression.CreateMap<PreSettlePayBillDetailEntity, AuditingReasonDetailsParams>();
                            }));
                        // Verification works as in Save, but here it runs inside the posting
                        // transaction and before posting, not after a commit.
                        AuditingReasonParams auditingReason = mapper.Map<AuditingReasonParams>(preSettlePayBillEntity);
                        AuditingVerifyResult auditingResult = auditingProvider.Verify(auditingReason);

                        if (auditingResult.Result(AuditingResult.None))
                        {
                            // A None result throws inside the try. The catch below then rolls back
                            // any re-save and returns this FailAlert.
                            throw new BillHandleResultException(new BillHandleResult
                            {
                                BillNumberid = preSettlePayBillEntity.BillNumberId,
                                Message = auditingResult.Msg,
                                Type = MsgType.FailAlert
                            });
                        }
                        else if (auditingResult.Result(AuditingResult.Process))
                        {
                            // A Process result commits the re-save but skips posting, because the
                            // bill must first finish its approval flow. The caller receives the
                            // pending-approval result.
                            DbContext.Commit();
                            return new BillHandleResult
                            {
                                BillNumberid = preSettlePayBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.SuccessInfo2Audit,
                                MetaData = auditingResult.Msg,
                                Message = $"编号为：{entity.BillCode}的单据保存成功！"
                            };
                        }
                        //更新单据审核状态
                        BillAuditUpdateDto billAuditDto = new BillAuditUpdateDto
                        {
                            BillnumberID = preSettlePayBillEntity.BillNumberId,
                            BillType = preSettlePayBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.PerSave
                        };
                        // Any other result, such as Pass or Failed, resets the flag to PerSave on
                        // this transaction's context, so the reset is undone if posting fails.
                        // Save performs the same reset on a separate context instead.
                        auditingProvider.UpdateBillIfAudit(DbContext, billAuditDto);
                    }

                    //单据过账
                    PassCore();
                    // The re-save, the flag reset and the posting become durable together only
                    // after PassCore returns without an error.
                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    DbContext.Rollback();
                    // Refusals from validation, verification or the posting procedure all come
                    // back as a rolled-back result here.
                    return ex.HandleResult;
                }
                catch
                {
                    DbContext.Rollback();
                    throw;
                }
            }
            // This success message is returned only after the commit above.
            return new BillHandleResult
            {
                BillNumberid = preSettlePayBillEntity.BillNumberId,
                Type = MsgType.MsgAlert,
                Message = $"编号为：{entity.BillCode}的单据过账成功！"
            };
        }
        /// <summary>
        /// 加载客户预收款单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public PreSettlePayBillOutputEntity LoadBill(long billNumberID)
        {
            // This placeholder is replaced by the queried index row; it is never returned empty.
            PreSettlePayBillOutputEntity result = new PreSettlePayBillOutputEntity();
            using (DbContext dbContext = DbContextFacotry.Create(string.Empty))
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // The same parameter set, holding only @billNumberID, is reused for both draft
                // queries.
                parameters.Add("@billNumberID", billNumberID);

                // Only the first index row is used. If no row comes back, a MessageException
                // saying the bill does not exist is thrown instead of returning an empty bill.
                PreSettlePayBillOutputEntity index = dbContext.Query<PreSettlePayBillOutputEntity>("[Web_Stat_ArApBillIndexDraftQuery]", parameters, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                if (index == null)
                {
                    throw new MessageException("单据不存在");
                }
                result = index;

                // The details come from a second draft query. The list may be empty.
                List<PreSettlePayBillDetailOutputEntity> details = dbContext.Query<PreSettlePayBillDetailOutputEntity>("[Web_Stat_PreBillDetailDraftQuery]", parameters, null, true, null, CommandType.StoredProcedure).ToList();
                result.Details = details;
                // BaseUtil is overwritten with an instance bound to this method's local context.
                // It then fills the customer-advance custom columns into the result.
                BaseUtil = new BaseDomainService(dbContext);
                BaseUtil.GetCustomColumns(billNumberID, BillType.客户预收款, result);
            }
            return result;
        }
        /// <summary>
        /// 保存客户预收款单据核心方法
        /// </summary>
        private void SaveCore()
        {
            // A new BaseDomainService is bound to the current transactional context on every save,
            // so its attachment, custom-column, seed and initial-effect writes join the same
            // transaction.
            BaseUtil = new BaseDomainService(DbContext);
            //数据验证
            Validator = new PreSettlePayBillDomainValidator(DbContext, preSettlePayBillEntity);
            // Validation runs before any write in this method. BillIndexSave must come right after
            // it, because for a new bill it sets the BillNumberId that every later step reads from
            // the shared entity.
            Validator.ProcessValidation();
            //先删除期初单据的影响
            if (preSettlePayBillEntity.IsIni && preSettlePayBillEntity.BillNumberId != -1L)
            {
                // For an initial bill that already exists (BillNumberId other than -1), its
                // earlier effect is removed before the index and details are rewritten.
                // SaveIniBillEffect re-applies it at the end. A new initial bill has no earlier
                // effect to remove.
                BaseUtil.DelIniBillEffect(preSettlePayBillEntity.BillNumberId, preSettlePayBillEntity.BillType);
            }
            //保存索引
            BillIndexSave();
            //保存明细
            BillDetailDTSave();
            //附件列表保存
            BaseUtil.SaveAnnex(preSettlePayBillEntity.BillType, preSettlePayBillEntity.FileIDList, preSettlePayBillEntity.BillNumberId);
            //保存自定义核算
            BaseUtil.CustomColumnsSave(preSettlePayBillEntity.BillNumberId, (int)preSettlePayBillEntity.BillType, preSettlePayBillEntity.UserDefineIndex, preSettlePayBillEntity.UserDefineDetail);
            //生成单号时机为：保存
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // A BillCodeCreateTime of "0" stores the code seed at save time. PassCore handles
                // "2" for posting time, and any other value stores no seed in this class.
                BaseUtil.SaveSeed(preSettlePayBillEntity.BillNumberId, preSettlePayBillEntity.BillDate, preSettlePayBillEntity.BillType, preSettlePayBillEntity.BillCode);
            }
            //期初单据保存后处理
            if (preSettlePayBillEntity.IsIni)
            {
                // The initial-bill effect is applied last, after index, details and custom columns
                // hold their final values.
                BaseUtil.SaveIniBillEffect(preSettlePayBillEntity.BillNumberId, preSettlePayBillEntity.BillType);
            }
        }
        /// <summary>
        /// 客户预收款单据过账核心方法
        /// </summary>
        private void PassCore()
        {
            // Posting has its own validation pass on the same entity and transaction, separate
            // from the save validation.
            Validator = new PreSettlePayBillDomainValidator(DbContext, preSettlePayBillEntity);
            Validator.PassProcessValidation();

            // BaseUtil is rebound here because posting may run without SaveCore; it is needed only
            // for the posting-time seed at the end.
            BaseUtil = new BaseDomainService(DbContext);

            #region 执行过账存储过程

            // These defaults stand until the procedure fills its output parameters.
            int result = 0;
            string message = string.Empty;
            try
            {
                TelriDor.DbConnection.SqlDbParameters parameters = new TelriDor.DbConnection.SqlDbParameters();
                // The poster is the current session's employee, not the EID stored on the bill.
                parameters.Add("@Poster", SessionManager.EID);
                parameters.Add("@intBillNumberID", preSettlePayBillEntity.BillNumberId);
                parameters.Add("@intBillType", (int)preSettlePayBillEntity.BillType);
                // The posting procedure reports through two output parameters: a return code in
                // @intReturn and an optional text in @strMsg.
                parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                // The procedure runs on the open transaction, so Pass can still roll it back.
                DbContext.Execute("GP_Post_ARAP", parameters, DbContext.Transaction, null, CommandType.StoredProcedure);
                result = parameters.Get<int>("@intReturn");
                message = parameters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception while executing or reading the outputs is reported as a SqlError
                // that wraps the original exception.
                BillHandleResultException.ThrowError(true, ErrorType.SqlError, ex);
            }
            #endregion

            // A negative code means posting was refused. A non-empty @strMsg is shown as it is;
            // otherwise the generic text carries the code, so -3 with no message gives
            // 单据过账失败，请确认后重试！【-3】.
            if (result < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(message), message);
                //单据过账失败！
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{result}】");
            }
            //生成单号时机为过账时
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // A BillCodeCreateTime of "2" stores the code seed only after a successful post.
                BaseUtil.SaveSeed(preSettlePayBillEntity.BillNumberId, preSettlePayBillEntity.BillDate, preSettlePayBillEntity.BillType, preSettlePayBillEntity.BillCode);
            }
        }
        /// <summary>
        /// 保存预收款单据索引
        /// </summary>
        private void BillIndexSave()
        {
            //总完成时账户金额转换
            decimal totalComplete = preSettlePayBillEntity.NCompleteTotal * preSettlePayBillEntity.Rate;
            // -1 marks a bill not yet in the database, which is inserted and receives its id. Any
            // other value updates the existing draft index in place.
            if (preSettlePayBillEntity.BillNumberId == -1L)
            {
                int returnValue = 0;
                try
                {
                    // The insert records the entity's Maker and always marks the index as a draft.
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@BillDate", preSettlePayBillEntity.BillDate);
                    parameters.Add("@BillCode", preSettlePayBillEntity.BillCode);
                    parameters.Add("@BillType", preSettlePayBillEntity.BillType);
                    parameters.Add("@BID", preSettlePayBillEntity.BID);
                    parameters.Add("@DealBID", preSettlePayBillEntity.DealBID);
                    parameters.Add("@EID", preSettlePayBillEntity.EID);
                    parameters.Add("@DID", preSettlePayBillEntity.DID);
                    parameters.Add("@SID", preSettlePayBillEntity.SID);
                    parameters.Add("@CID", preSettlePayBillEntity.CID);
                    parameters.Add("@Rate", preSettlePayBillEntity.Rate);
                    parameters.Add("@Maker", preSettlePayBillEntity.Maker);
                    parameters.Add("@TotalMoney", preSettlePayBillEntity.TotalMoney);
                    parameters.Add("@NTotalMoney", preSettlePayBillEntity.NTotalMoney);
                    parameters.Add("@PreferenceMoney", preSettlePayBillEntity.PreferenceMoney);
                    parameters.Add("@NPreferenceMoney", preSettlePayBillEntity.NPreferenceMoney);
                    parameters.Add("@Period", preSettlePayBillEntity.Period);
                    parameters.Add("@Explain", preSettlePayBillEntity.Explain);
                    parameters.Add("@Comment", preSettlePayBillEntity.Comment);
                    parameters.Add("@Draft", true);
                    // IfAudit is whatever Save or Pass set on the entity before calling SaveCore.
                    parameters.Add("@IfAudit", preSettlePayBillEntity.IfAudit);
                    parameters.Add("@IfYearBill", preSettlePayBillEntity.IfYearBill);
                    parameters.Add("@IsIni", preSettlePayBillEntity.IsIni);
                    parameters.Add("@SettleStyle", preSettlePayBillEntity.SettleStyle);
                    parameters.Add("@SettleState", preSettlePayBillEntity.SettleState);
                    parameters.Add("@ImportType", preSettlePayBillEntity.ImportType);
                    parameters.Add("@ATID", preSettlePayBillEntity.ATID);
                    parameters.Add("@ARAPACID", preSettlePayBillEntity.ARAPACID);
                    parameters.Add("@ChargeOffBID", preSettlePayBillEntity.ChargeOffBID);
                    parameters.Add("@ChargeOffType", preSettlePayBillEntity.ChargeOffType);
                    parameters.Add("@ChargeOffTotal", preSettlePayBillEntity.ChargeOffTotal);
                    parameters.Add("@NChargeOffTotal", preSettlePayBillEntity.NChargeOffTotal);
                    // @CompleteTotal gets NCompleteTotal multiplied by Rate, computed once for
                    // both branches. For example, NCompleteTotal 200 at Rate 6.5 gives 1300, while
                    // @NCompleteTotal keeps 200.
                    parameters.Add("@CompleteTotal", totalComplete);  //总完成账户金额
                    parameters.Add("@NCompleteTotal", preSettlePayBillEntity.NCompleteTotal);  //总完成本币金额
                    parameters.Add("@WriteOff", preSettlePayBillEntity.WriteOff);
                    parameters.Add("@IsCheckAccount", preSettlePayBillEntity.IsCheckAccount);
                    parameters.Add("@Reconciliation", preSettlePayBillEntity.Reconciliation);

                    // The procedure returns the new bill's id through this output parameter.
                    parameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                    // The insert runs on the shared transaction, so a later failure in details or
                    // attachments removes the new index too.
                    DbContext.Execute("Gp_InsertARAPIndex", parameters, DbContext.Transaction, null, CommandType.StoredProcedure);
                    returnValue = parameters.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    // Each SQL error is logged before it is turned into a user message.
                    Logger.Error(ex);
                    // SqlException.Class is the error severity. At 16 with a non-empty message,
                    // the database's own text is shown; any other SQL error gets the generic
                    // index-creation message.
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
                    // Non-SQL failures are logged and always get the generic message.
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // A negative id means the insert was refused. The code is appended to the message,
                // for example 创建单据索引失败，请确认后重试！ -2.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {returnValue}");
                }
                // The procedure's id becomes the bill's id on the shared entity. From here on,
                // detail rows, attachments, custom columns, the seed and the auditing calls in
                // Save and Pass all use it.
                preSettlePayBillEntity.BillNumberId = returnValue;
            }
            else
            {
                int returnValue = 0;
                string message = string.Empty;
                try
                {
                    // The update path records the current session employee as @Reviser instead of
                    // a maker, and sends no @Draft flag.
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@BillNumberId", preSettlePayBillEntity.BillNumberId);
                    parameters.Add("@BillDate", preSettlePayBillEntity.BillDate);
                    parameters.Add("@BillCode", preSettlePayBillEntity.BillCode);
                    parameters.Add("@BillType", preSettlePayBillEntity.BillType);
                    parameters.Add("@BID", preSettlePayBillEntity.BID);
                    parameters.Add("@DealBID", preSettlePayBillEntity.DealBID);
                    parameters.Add("@EID", preSettlePayBillEntity.EID);
                    parameters.Add("@DID", preSettlePayBillEntity.DID);
                    parameters.Add("@SID", preSettlePayBillEntity.SID);
                    parameters.Add("@CID", preSettlePayBillEntity.CID);
                    parameters.Add("@Rate", preSettlePayBillEntity.Rate);
                    parameters.Add("@Reviser", SessionManager.EID);
                    parameters.Add("@TotalMoney", preSettlePayBillEntity.TotalMoney);
                    parameters.Add("@NTotalMoney", preSettlePayBillEntity.NTotalMoney);
                    parameters.Add("@PreferenceMoney", preSettlePayBillEntity.PreferenceMoney);
                    parameters.Add("@NPreferenceMoney", preSettlePayBillEntity.NPreferenceMoney);
                    parameters.Add("@Period", preSettlePayBillEntity.Period);
                    parameters.Add("@Explain", preSettlePayBillEntity.Explain);
                    parameters.Add("@Comment", preSettlePayBillEntity.Comment);
                    parameters.Add("@IfAudit", preSettlePayBillEntity.IfAudit);
                    parameters.Add("@IfYearBill", preSettlePayBillEntity.IfYearBill);
                    parameters.Add("@IsIni", preSettlePayBillEntity.IsIni);
                    parameters.Add("@SettleStyle", preSettlePayBillEntity.SettleStyle);
                    parameters.Add("@SettleState", preSettlePayBillEntity.SettleState);
                    parameters.Add("@ImportType", preSettlePayBillEntity.ImportType);
                    parameters.Add("@ATID", preSettlePayBillEntity.ATID);
                    parameters.Add("@ARAPACID", preSettlePayBillEntity.ARAPACID);
                    parameters.Add("@ChargeOffBID", preSettlePayBillEntity.ChargeOffBID);
                    parameters.Add("@ChargeOffType", preSettlePayBillEntity.ChargeOffType);
                    parameters.Add("@ChargeOffTotal", preSettlePayBillEntity.ChargeOffTotal);
                    parameters.Add("@NChargeOffTotal", preSettlePayBillEntity.NChargeOffTotal);
                    parameters.Add("@CompleteTotal", totalComplete);  //总完成账户金额
                    parameters.Add("@NCompleteTotal", preSettlePayBillEntity.NCompleteTotal);  //总完成本币金额
                    parameters.Add("@WriteOff", preSettlePayBillEntity.WriteOff);
                    parameters.Add("@IsCheckAccount", preSettlePayBillEntity.IsCheckAccount);
                    parameters.Add("@Reconciliation", preSettlePayBillEntity.Reconciliation);

                    // The update procedure reports a return code and a message through these two
                    // output parameters.
                    parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);

                    // The update runs on the shared transaction like the insert.
                    DbContext.Execute("Gp_UpdateARAPIndex", parameters, DbContext.Transaction, null, CommandType.StoredProcedure);
                    returnValue = parameters.Get<int>("@intReturn");
                    message = parameters.Get<string>("@strMsg");
                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);
                    // The same severity-16 rule as the insert applies, with update-specific
                    // generic text.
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
                    // A return of -1 means the draft is invalid or has been deleted, and it gets
                    // its own message. Any other negative value gets the generic text with the
                    // code, for example 更新单据索引失败，请确认后重试！ -4.
                    BillHandleResultException.ThrowError(returnValue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {returnValue}");
                }
            }
        }
        /// <summary>
        /// 保存客户预收款单据明细
        /// </summary>
        private void BillDetailDTSave()
        {
            // These names and their order define the row shape sent as @details. A DataTable
            // passed as a table-valued parameter is matched to the table type by column position,
            // so this list has to match the procedure's type.
            string[] columns = new string[]   {"BillNumberID" ,"BillType","Remarks","AID","Total","TeamNo"
            ,"SID","VipID","OrderBillId","OrderBillNumberID","OrderBillType","NTotal","ShowOrder","Draft","RedWord","IsIni"};
            // The display order counter starts at 1 for the first detail.
            int showOrder = 1;
            System.Data.DataTable dataTable = new System.Data.DataTable();
            foreach (var item in columns)
            {
                // Columns added by name alone get the default string data type.
                dataTable.Columns.Add(item);
            }
            // Each detail adds one row. An empty Details list sends an empty table to the
            // procedure.
            foreach (var item in preSettlePayBillEntity.Details)
            {
                DataRow row = dataTable.NewRow();
                // For a new bill, this is the id BillIndexSave has just assigned, because SaveCore
                // always writes the index first.
                row["BillNumberID"] = preSettlePayBillEntity.BillNumberId;
                row["BillType"] = (int)preSettlePayBillEntity.BillType;
                row["Remarks"] = item.Remarks;
                row["AID"] = item.AID;
                row["Total"] = item.Total;
                row["TeamNo"] = item.TeamNo;
                // SID and IsIni come from the bill header, so every row carries the same values.
                row["SID"] = preSettlePayBillEntity.SID;
                // A VipID of 0 is stored as -1; any other value is kept as it is.
                row["VipID"] = (item.VipID == 0) ? -1 : item.VipID;
                row["OrderBillId"] = item.OrderBillId;
                row["OrderBillNumberID"] = item.OrderBillNumberID;
                row["OrderBillType"] = item.OrderBillType;
                row["NTotal"] = item.NTotal;
                // Rows are numbered in list order, so three details get ShowOrder 1, 2 and 3.
                row["ShowOrder"] = showOrder++;
                // Details are written as drafts, matching the draft index row.
                row["Draft"] = true;
                row["RedWord"] = item.RedWord;
                row["IsIni"] = preSettlePayBillEntity.IsIni;
                dataTable.Rows.Add(row);
            }
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@details", dataTable);
                // All rows go to the procedure in one call on the shared transaction.
                DbContext.Execute("GP_InsertPreBillDT", parameters, DbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                Logger.Error(ex);
                // The same severity-16 rule as the index save applies, with detail-specific
                // generic text. Every error is logged first.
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
