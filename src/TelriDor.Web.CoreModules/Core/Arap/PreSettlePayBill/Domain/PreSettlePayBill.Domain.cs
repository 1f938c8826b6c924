/*
 * Saves, posts and loads prepay bills by calling stored procedures inside database transactions,
 * and asks an auditing provider about approval state. Save and Pass first read the bill's audit
 * status in a short-lived context and refuse bills that are under review. They then open a
 * transactional context, kept in IDbContext, which SaveCore and PassCore share. SaveCore writes
 * the index row first, because that step fixes the bill id that the details, attachments, custom
 * columns and code seed all use. Helper failures become BillHandleResultException, which the
 * public methods roll back and return as a result; other exceptions are rolled back and rethrown.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Arap.PreSettlePayBill.Validation;
using TelriDor.Web.CoreModules.Core.Arap.PreSettlePayBill;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using JalviTec.ORM;
using TelriDor;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks;

#pragma warning disable 1591

namespace TelriDor.Web.CoreModules.Core.Arap.PreSettlePayBill.Domain
{
    /// <summary>
    /// 预付(预收)单业务处理-业务处理层
    /// </summary>
    public class PreSettlePayBillDomainService : IPreSettlePayBillDomainService, ITransientDependency
    {

        #region Props

        /// <summary>
        /// 获取处理业务后返回的数据说明对象
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 获取业务处理实体类
        /// </summary>
        protected PreSettlePayBillEntity preSettlePayBillEntity { get; set; }

        /// <summary>
        /// 获取数据库上下文工厂类
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 获取查询、基础数据处理的常用方法类
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 获取验证器
        /// </summary>
        protected IPreSettlePayBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 设置或获取日志管理对象
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        #endregion

        /// <summary>
        /// Only the context factory is injected. The auditing provider and logger come from
        /// IocInstance, and BaseUtil, Validator, IDbContext and preSettlePayBillEntity are
        /// reassigned on every call. SaveCore, PassCore and the two save helpers read the entity
        /// and the context from these instance properties rather than from parameters, so two
        /// overlapping calls on one instance would overwrite each other's state.
        /// </summary>
        public PreSettlePayBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 保存或草稿单据
        /// </summary>
        /// <param name="entity">实体类</param>
        /// <returns></returns>
        public BillHandleResult Save(PreSettlePayBillEntity entity)
        {
            // A null bill is rejected before any database work. The entity is kept in
            // preSettlePayBillEntity, and its IfAudit is adjusted along the way, so the value that
            // BillIndexSave writes reflects the status found here.
            if (entity == null) throw new NullReferenceException("entity");

            preSettlePayBillEntity = entity;
            // Resolved with an empty key. The same provider handles the status query, the
            // verification and the status update further down.
            var provider = IocInstance.Resolve<IBillAuditingProvider>(string.Empty);
            //初始单据审核状态设置、因为只有过账成功之后才会与审核挂上关系
            preSettlePayBillEntity.IfAudit = IfAuditStatus.NoNeedAudit;
            //修改时判断单据是否是审核中、审核通过状态，若是，则不允许编辑
            if (!preSettlePayBillEntity.IsIni)
            {
                // Opening-balance bills (IsIni true) skip this check and keep NoNeedAudit. For
                // other bills the status is read in a separate context, which is disposed before
                // the write transaction opens.
                using (var db = DbContextFacotry.Create())
                {
                    var checkParam = new QueryBillStatusDto
                    {
                        BillnumberID = preSettlePayBillEntity.BillNumberId,
                        BillType = preSettlePayBillEntity.BillType
                    };
                    //查询单据状态
                    IfAuditStatus billStatus = provider.QueryBillStatus(db, checkParam);
                    //将此时单据的状态赋值回实体类中做记录
                    preSettlePayBillEntity.IfAudit = billStatus;
                    //因为是保存所以不存在过账中
                    if (billStatus == IfAuditStatus.TurnDown || billStatus == IfAuditStatus.NoNeedAudit)
                    {
                        // A rejected or audit-free bill is saved back as an original draft, so
                        // TurnDown or NoNeedAudit is stored as OriginalDraft. Other statuses keep
                        // the value read, and the ones below block the save.
                        preSettlePayBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                    }
                    // A bill waiting for review or under review cannot be edited, and this result
                    // returns before anything is written.
                    if (billStatus == IfAuditStatus.Auditing || billStatus == IfAuditStatus.WaitAudit)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = preSettlePayBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = $"编号为：{preSettlePayBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                        };
                    }
                    // Unlike Pass, Save also refuses a bill that has already been approved.
                    if (billStatus == IfAuditStatus.AuditedPass)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = preSettlePayBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = $"编号为：{preSettlePayBillEntity.BillCode}的单据已经审核通过，不允许此操作！"
                        };
                    }
                }
            }
            // The context is stored in the property because SaveCore and its helpers run their
            // commands on IDbContext.Transaction. The using block disposes it after the commit or
            // rollback.
            IDbContext = DbContextFacotry.Create();
            using (IDbContext)
            {
                IDbContext.BeginTransaction();
                try
                {
                    SaveCore();
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // BillHandleResultException carries a prepared result from validation or the
                    // save helpers. The transaction is undone and that result replaces the success
                    // message.
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    // Any other exception also undoes every write made by SaveCore before it
                    // propagates. One example is a null Details list failing inside
                    // BillDetailDTSave.
                    IDbContext.Rollback();
                    throw;
                }
            }

            //草稿业务调用审核-获取保存前的提示信息
            if (!preSettlePayBillEntity.IsIni)
            {
                // Once the bill is committed, a non-opening bill is checked against the auditing
                // rules. AutoMapper copies the header and detail properties by name into
                // AuditingReasonParams, and the custom field values are assigned by hand
                // afterwards.
                var mapper = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<PreSettlePayBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<PreSettlePayBillDetailEntity, AuditingReasonDetailsParams>();
                });
                AuditingReasonParams paramsEntity = mapper.CreateMapper().Map<AuditingReasonParams>(preSettlePayBillEntity);
                paramsEntity.UserDefineIndex = preSettlePayBillEntity.UserDefineIndex;
                paramsEntity.UserDefineDetail = preSettlePayBillEntity.UserDefineDetail;
                // Verify runs after the commit and outside any transaction, so the saved bill
                // stays stored whatever the verdict is.
                AuditingVerifyResult result = provider.Verify(paramsEntity);
                // An Error verdict is reported with State Error, although the bill written above
                // has already been committed.
                if (result.Result(AuditingResult.Error))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = preSettlePayBillEntity.BillNumberId,
                        State = BillHandleState.Error,
                        Type = MsgType.WithError,
                        Message = result.Msg
                    };
                }
                // A confirmation verdict returns success and puts the provider's message in
                // MetaData. The bill's audit status stays as SaveCore wrote it.
                if (result.Result(AuditingResult.WithAuditConfirm))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = preSettlePayBillEntity.BillNumberId,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = result.Msg,
                        Message = $"编号为：{entity.BillCode}的单据保存成功！"
                    };
                }
                // When no rule is set or none matches, the stored status is changed to NoNeedAudit
                // through a fresh context with no transaction. Any other verdict falls through to
                // the plain success result.
                if (result.Result(AuditingResult.NotSet) || result.Result(AuditingResult.NotMatchConditions))
                {
                    //单据保存时，若不存在审核数据则变更单据审核状态
                    using (var db = DbContextFacotry.Create())
                    {
                        var updateParam = new BillAuditUpdateDto
                        {
                            BillnumberID = preSettlePayBillEntity.BillNumberId,
                            BillType = preSettlePayBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        provider.UpdateBillIfAudit(db, updateParam);
                    }
                }
            }
            // An opening-balance bill reaches this point after any save that raised no exception,
            // because it skips both the status check and the verification.
            return new BillHandleResult()
            {
                BillNumberid = preSettlePayBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据保存成功！"
            };

        }

        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Pass(PreSettlePayBillEntity entity)
        {
            // Posts a bill, optionally saving it first in the same transaction. A failure at any
            // later step therefore rolls back that save as well.
            if (entity == null) throw new NullReferenceException("entity");

            // The status is kept outside the using block because it later decides whether auditing
            // verification runs.
            IfAuditStatus billStatus = IfAuditStatus.OriginalDraft;
            preSettlePayBillEntity = entity;
            var provider = IocInstance.Resolve<IBillAuditingProvider>(string.Empty);
            //过账前查询单据状态，若单据状态是正在审核状态则不允许过账
            using (var dbContext = DbContextFacotry.Create())
            {
                var checkParam = new QueryBillStatusDto
                {
                    BillnumberID = preSettlePayBillEntity.BillNumberId,
                    BillType = preSettlePayBillEntity.BillType
                };
                //查询单据状态
                billStatus = provider.QueryBillStatus(dbContext, checkParam);
                //将此时单据的状态赋值回实体类中做记录
                preSettlePayBillEntity.IfAudit = billStatus;
                //过账时不存在过账中
                if (billStatus == IfAuditStatus.TurnDown || billStatus == IfAuditStatus.NoNeedAudit)
                {
                    // As in Save, a rejected or audit-free status is carried as OriginalDraft, and
                    // SaveCore writes it if the bill is saved first.
                    preSettlePayBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                // Only bills waiting for review or under review are blocked. An approved bill may
                // be posted and skips verification below.
                if (billStatus == IfAuditStatus.Auditing || billStatus == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = preSettlePayBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{preSettlePayBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
            }

            // The save, the audit status update and the posting all share this one transaction.
            IDbContext = DbContextFacotry.Create();
            using (IDbContext)
            {
                IDbContext.BeginTransaction();
                try
                {
                    //过账前若设置【允许修改】则先走保存
                    if ((LimitSetting.LIMIT_PREPAY_BILL || LimitSetting.LIMIT_PREPAY_MODIFY) && !entity.IfSkipSave)
                    {
                        // Runs when either prepay permission is set and the caller did not ask to
                        // skip saving. Otherwise the bill already stored is posted as it is.
                        SaveCore();
                    }
                    // 若单据状态不是审核通过则才需要走一遍自动审核校验
                    if (billStatus != IfAuditStatus.AuditedPass)
                    {
                        //1、自动审核前取出前台界面传过来的数据
                        var mapper = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<PreSettlePayBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<PreSettlePayBillDetailEntity, AuditingReasonDetailsParams>();
                        });
                        AuditingReasonParams paramsEntity = mapper.CreateMapper().Map<AuditingReasonParams>(preSettlePayBillEntity);
                        paramsEntity.UserDefineIndex = preSettlePayBillEntity.UserDefineIndex;
                        paramsEntity.UserDefineDetail = preSettlePayBillEntity.UserDefineDetail;
                        // Here verification runs inside the transaction. An Error verdict is
                        // thrown as BillHandleResultException, which also undoes the save above.
                        AuditingVerifyResult result = provider.Verify(paramsEntity);
                        //若不通过则抛出异常
                        if (result.Result(AuditingResult.Error))
                        {
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = preSettlePayBillEntity.BillNumberId,
                                Message = result.Msg,
                                Type = MsgType.WithError
                            });
                        }
                        //若提示直接输出提示消息并结束
                        if (result.Result(AuditingResult.WithAuditConfirm))
                        {
                            // A confirmation verdict commits the save and returns before PassCore,
                            // so the bill is not posted. The caller gets the provider's message in
                            // MetaData.
                            IDbContext.Commit();
                            return new BillHandleResult()
                            {
                                BillNumberid = preSettlePayBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = result.Msg,
                                Message = $"编号为：{entity.BillCode}的单据保存成功！"
                            };
                        }
                        //并且修改单据状态
                        var updateParam = new BillAuditUpdateDto
                        {
                            BillnumberID = preSettlePayBillEntity.BillNumberId,
                            BillType = preSettlePayBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        // Any other verdict marks the bill NoNeedAudit inside the transaction
                        // before posting, so a failed posting also reverts this status change.
                        provider.UpdateBillIfAudit(IDbContext, updateParam);
                    }
                    //调用过账处理
                    PassCore();
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Errors raised by SaveCore, by verification or by PassCore return their
                    // prepared result after the rollback.
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    IDbContext.Rollback();
                    throw;
                }
            }
            // This success message is reached only after PassCore and the commit have both
            // completed.
            return new BillHandleResult()
            {
                BillNumberid = preSettlePayBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据过账成功！"
            };
        }

        /// <summary>
        /// 装载单据-草稿单据装载
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public PreSettlePayBillOutputEntity LoadBill(long billNumberID)
        {
            // Reads a stored bill by id. The header row comes from
            // Web_Stat_ArApBillIndexDraftQuery, the detail rows from
            // Web_Stat_PreBillDetailDraftQuery, and then the custom columns are read. No
            // transaction is opened because nothing is written.
            PreSettlePayBillOutputEntity result = new PreSettlePayBillOutputEntity();
            using (var db = DbContextFacotry.Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                // The same parameter set, holding only @billNumberID, is passed to both query
                // procedures.
                param.Add("@billNumberID", billNumberID);

                var baseEntityDto = db.Query<PreSettlePayBillOutputEntity>("[Web_Stat_ArApBillIndexDraftQuery]", param, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                // Only the first header row is used. When there is none, MessageException is
                // thrown, so callers never receive an empty result for an unknown id.
                if (baseEntityDto == null) throw new MessageException("单据不存在");

                result = baseEntityDto;
                var baseEntityDtoDetailDtos = db.Query<PreSettlePayBillDetailOutputEntity>("[Web_Stat_PreBillDetailDraftQuery]", param, null, true, null, CommandType.StoredProcedure).ToList();
                // Details is an empty list when the query returns no detail rows.
                result.Details = baseEntityDtoDetailDtos;

                // BaseUtil is rebuilt on this context. GetCustomColumns receives the id, the fixed
                // PREPAY_VCHTYPE type rather than the header's BillType, and the result object
                // itself.
                BaseUtil = new BaseDomainService(db);
                BaseUtil.GetCustomColumns(billNumberID, BillType.PREPAY_VCHTYPE, result);
            }
            return result;
        }

        /// <summary>
        /// Writes the whole bill on the caller's transaction in IDbContext. Validation runs first,
        /// then an existing opening bill's earlier effect is deleted. Next the index row is
        /// written, which gives a new bill its BillNumberId, and only then the details,
        /// attachments, custom columns and code seed, all keyed by that id.
        /// </summary>
        private void SaveCore()
        {
            BaseUtil = new BaseDomainService(IDbContext);
            Validator = new PreSettlePayBillDomainValidator(IDbContext, preSettlePayBillEntity);
            Validator.ProcessValidation(true, false);
            // A new opening bill still has id -1 and so has nothing to delete.
            if (preSettlePayBillEntity.IsIni && preSettlePayBillEntity.BillNumberId != -1)
            {
                BaseUtil.DelIniBillEffect(preSettlePayBillEntity.BillNumberId, preSettlePayBillEntity.BillType);
            }
            //保存单据
            BillIndexSave();
            // Must follow BillIndexSave. The detail rows take BillNumberID from the entity, which
            // stays -1 for a new bill until the index insert returns the real id.
            BillDetailDTSave();
            //保存附件
            BaseUtil.SaveAnnex(preSettlePayBillEntity.BillType, preSettlePayBillEntity.FileIDList,
                preSettlePayBillEntity.BillNumberId);
            //保存自定义字段
            BaseUtil.CustomColumnsSave(preSettlePayBillEntity.BillNumberId, (int)preSettlePayBillEntity.BillType,
                preSettlePayBillEntity.UserDefineIndex, preSettlePayBillEntity.UserDefineDetail);
            //需要编码的单据加锁占号
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // SaveSeed runs here when BillCodeCreateTime is "0". PassCore calls it after
                // posting when the setting is "2", and with any other value neither path calls it.
                BaseUtil.SaveSeed(preSettlePayBillEntity.BillNumberId, preSettlePayBillEntity.BillDate,
                    preSettlePayBillEntity.BillType, preSettlePayBillEntity.BillCode);
            }
            //期初单据保存
            if (preSettlePayBillEntity.IsIni)
            {
                // Runs after the index and details, so the opening effect is recorded for the id
                // just saved.
                BaseUtil.SaveIniBillEffect(preSettlePayBillEntity.BillNumberId, preSettlePayBillEntity.BillType);
            }
        }

        private void PassCore()
        {
            Validator = new PreSettlePayBillDomainValidator(IDbContext, preSettlePayBillEntity);
            Validator.PassProcessValidation();
            BaseUtil = new BaseDomainService(IDbContext);

            //过账
            int liResult = 0;
            string strErrorMsg = string.Empty;
            try
            {
                SqlDbParameters param = new SqlDbParameters();
                // The poster is the current session's EID, not the EID stored on the bill.
                param.Add("@Poster", SessionManager.EID);
                param.Add("@intBillNumberID", preSettlePayBillEntity.BillNumberId);
                param.Add("@intBillType", (int)preSettlePayBillEntity.BillType);
                param.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                IDbContext.Execute("GP_Post_ARAP", param, IDbContext.Transaction, null, CommandType.StoredProcedure);
                liResult = param.Get<int>("@intReturn");
                strErrorMsg = param.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the call is passed to ThrowError with ErrorType.PassError and
                // the original exception, instead of propagating raw.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }

            // ThrowError takes a condition first. The procedure's own message is used when it
            // returned one; otherwise the second call gives a generic message with the code, so -3
            // ends the message with 【-3】.
            if (liResult < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strErrorMsg), strErrorMsg);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{liResult}】");
            }

            //过账成功之后编码占号
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // A failed posting throws above, so this seed is never reached for such a bill.
                BaseUtil.SaveSeed(preSettlePayBillEntity.BillNumberId, preSettlePayBillEntity.BillDate,
                    preSettlePayBillEntity.BillType, preSettlePayBillEntity.BillCode);
            }
        }

        /// <summary>
        /// Inserts or updates the bill's index row, choosing by whether BillNumberId is -1. Both
        /// paths log every failure and turn SqlExceptions of class 16 into the server's message,
        /// other errors into a fixed message, and negative return codes into errors.
        /// </summary>
        private void BillIndexSave()
        {
            //完成金额
            decimal completeTotal = preSettlePayBillEntity.NCompleteTotal * preSettlePayBillEntity.Rate;
            // CompleteTotal is computed rather than taken from the entity: NCompleteTotal times
            // Rate, so 200 at rate 6.5 gives 1300. Every other amount is passed through as set. A
            // BillNumberId of -1 marks a bill that is not stored yet.
            if (preSettlePayBillEntity.BillNumberId == -1)
            {//新增
                var retrunValue = 0;
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@BillDate", preSettlePayBillEntity.BillDate);
                    param.Add("@BillCode", preSettlePayBillEntity.BillCode);
                    param.Add("@BillType", preSettlePayBillEntity.BillType);
                    param.Add("@BID", preSettlePayBillEntity.BID);
                    param.Add("@DealBID", preSettlePayBillEntity.DealBID);
                    param.Add("@EID", preSettlePayBillEntity.EID);
                    param.Add("@DID", preSettlePayBillEntity.DID);
                    param.Add("@SID", preSettlePayBillEntity.SID);
                    param.Add("@CID", preSettlePayBillEntity.CID);
                    param.Add("@Rate", preSettlePayBillEntity.Rate);
                    // On insert the Maker comes from the entity. The update path passes no Maker
                    // and records the session EID as Reviser instead.
                    param.Add("@Maker", preSettlePayBillEntity.Maker);
                    param.Add("@TotalMoney", preSettlePayBillEntity.TotalMoney);
                    param.Add("@NTotalMoney", preSettlePayBillEntity.NTotalMoney);
                    param.Add("@PreferenceMoney", preSettlePayBillEntity.PreferenceMoney);
                    param.Add("@NPreferenceMoney", preSettlePayBillEntity.NPreferenceMoney);
                    param.Add("@Period", preSettlePayBillEntity.Period);
                    param.Add("@Explain", preSettlePayBillEntity.Explain);
                    param.Add("@Comment", preSettlePayBillEntity.Comment);
                    // New index rows are always stored with Draft true, and posting happens
                    // separately in PassCore.
                    param.Add("@Draft", true);
                    // IfAudit carries the status that Save or Pass set earlier, for example
                    // OriginalDraft for a rejected bill.
                    param.Add("@IfAudit", preSettlePayBillEntity.IfAudit);
                    param.Add("@IfYearBill", preSettlePayBillEntity.IfYearBill);
                    param.Add("@IsIni", preSettlePayBillEntity.IsIni);
                    param.Add("@SettleStyle", preSettlePayBillEntity.SettleStyle);
                    param.Add("@SettleState", preSettlePayBillEntity.SettleState);
                    param.Add("@ImportType", preSettlePayBillEntity.ImportType);
                    param.Add("@ATID", preSettlePayBillEntity.ATID);
                    param.Add("@ARAPACID", preSettlePayBillEntity.ARAPACID);
                    param.Add("@ChargeOffBID", preSettlePayBillEntity.ChargeOffBID);
                    param.Add("@ChargeOffType", preSettlePayBillEntity.ChargeOffType);
                    param.Add("@ChargeOffTotal", preSettlePayBillEntity.ChargeOffTotal);
                    param.Add("@NChargeOffTotal", preSettlePayBillEntity.NChargeOffTotal);
                    param.Add("@CompleteTotal", completeTotal);
                    param.Add("@NCompleteTotal", preSettlePayBillEntity.NCompleteTotal);
                    param.Add("@WriteOff", preSettlePayBillEntity.WriteOff);
                    param.Add("@IsCheckAccount", preSettlePayBillEntity.IsCheckAccount);
                    param.Add("@Reconciliation", preSettlePayBillEntity.Reconciliation);
                    // A non-negative value returned here becomes the new bill id.
                    param.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    IDbContext.Execute("Gp_InsertARAPIndex", param, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    retrunValue = param.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);
                    // Class 16 is the severity commonly used for user-defined errors raised with
                    // RAISERROR or THROW, so that text is shown to the user.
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

                // A negative code is reported with its value, so -2 appears at the end of the
                // message. Otherwise the value becomes BillNumberId, which the detail, attachment,
                // custom column and seed steps then use.
                if (retrunValue < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {retrunValue}");
                }

                //返回单据编号ID
                preSettlePayBillEntity.BillNumberId = retrunValue;
            }
            else
            {//修改                    
                var retrunValue = 0;
                string erroMsg = string.Empty;
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    // The update finds the row by its existing id. It returns a status in
                    // @intReturn and a message in @strMsg rather than a new id.
                    param.Add("@BillNumberId", preSettlePayBillEntity.BillNumberId);
                    param.Add("@BillDate", preSettlePayBillEntity.BillDate);
                    param.Add("@BillCode", preSettlePayBillEntity.BillCode);
                    param.Add("@BillType", preSettlePayBillEntity.BillType);
                    param.Add("@BID", preSettlePayBillEntity.BID);
                    param.Add("@DealBID", preSettlePayBillEntity.DealBID);
                    param.Add("@EID", preSettlePayBillEntity.EID);
                    param.Add("@DID", preSettlePayBillEntity.DID);
                    param.Add("@SID", preSettlePayBillEntity.SID);
                    param.Add("@CID", preSettlePayBillEntity.CID);
                    param.Add("@Rate", preSettlePayBillEntity.Rate);
                    // The reviser is the current session's EID.
                    param.Add("@Reviser", SessionManager.EID);
                    param.Add("@TotalMoney", preSettlePayBillEntity.TotalMoney);
                    param.Add("@NTotalMoney", preSettlePayBillEntity.NTotalMoney);
                    param.Add("@PreferenceMoney", preSettlePayBillEntity.PreferenceMoney);
                    param.Add("@NPreferenceMoney", preSettlePayBillEntity.NPreferenceMoney);
                    param.Add("@Period", preSettlePayBillEntity.Period);
                    param.Add("@Explain", preSettlePayBillEntity.Explain);
                    param.Add("@Comment", preSettlePayBillEntity.Comment);
                    param.Add("@IfAudit", preSettlePayBillEntity.IfAudit);
                    param.Add("@IfYearBill", preSettlePayBillEntity.IfYearBill);
                    param.Add("@IsIni", preSettlePayBillEntity.IsIni);
                    param.Add("@SettleStyle", preSettlePayBillEntity.SettleStyle);
                    param.Add("@SettleState", preSettlePayBillEntity.SettleState);
                    param.Add("@ImportType", preSettlePayBillEntity.ImportType);
                    param.Add("@ATID", preSettlePayBillEntity.ATID);
                    param.Add("@ARAPACID", preSettlePayBillEntity.ARAPACID);
                    param.Add("@ChargeOffBID", preSettlePayBillEntity.ChargeOffBID);
                    param.Add("@ChargeOffType", preSettlePayBillEntity.ChargeOffType);
                    param.Add("@ChargeOffTotal", preSettlePayBillEntity.ChargeOffTotal);
                    param.Add("@NChargeOffTotal", preSettlePayBillEntity.NChargeOffTotal);
                    param.Add("@CompleteTotal", completeTotal);
                    param.Add("@NCompleteTotal", preSettlePayBillEntity.NCompleteTotal);
                    param.Add("@WriteOff", preSettlePayBillEntity.WriteOff);
                    param.Add("@IsCheckAccount", preSettlePayBillEntity.IsCheckAccount);
                    param.Add("@Reconciliation", preSettlePayBillEntity.Reconciliation);
                    param.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    IDbContext.Execute("Gp_UpdateARAPIndex", param, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    retrunValue = param.Get<int>("@intReturn");
                    erroMsg = param.Get<string>("@strMsg");
                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);
                    // Same handling as the insert path: class 16 messages go through as written,
                    // and every other failure gets the fixed update message.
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

                if (retrunValue < 0)
                {
                    // Code -1 gets its own message for a draft that is invalid or has been
                    // deleted. Any other negative code falls to the second call, which appends the
                    // procedure's @strMsg.
                    BillHandleResultException.ThrowError(retrunValue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {erroMsg}");
                }
            }
        }

        private void BillDetailDTSave()
        {
            string[] columns = new string[] { "BillNumberID", "BillType",
                "Remarks", "AID",  "Total", "TeamNo", "SID","VipID","OrderBillId", "OrderBillNumberID",
                "OrderBillType", "NTotal", "ShowOrder", "Draft", "RedWord","IsIni" };

            // Columns are added without a DataType, so each column takes the DataTable default of
            // string, and assigned values are converted to text.
            DataTable dataTable = new DataTable();
            foreach (var col in columns)
            {
                dataTable.Columns.Add(col);
            }

            // An empty Details list still sends an empty table. A null list throws
            // NullReferenceException here, outside the try, so it is not turned into a bill
            // result.
            foreach (PreSettlePayBillDetailEntity  item in preSettlePayBillEntity.Details)
            {
                DataRow row = dataTable.NewRow();
                row["BillNumberID"] = preSettlePayBillEntity.BillNumberId;
                row["BillType"] = (int)preSettlePayBillEntity.BillType;
                row["Remarks"] = item.Remarks;
                row["AID"] = item.AID;
                row["Total"] = item.Total;
                row["TeamNo"] = item.TeamNo;
                // SID comes from the header, not from the detail line.
                row["SID"] = preSettlePayBillEntity.SID;
                // A VipID of 0 is stored as -1, while a value such as 42 stays 42.
                row["VipID"] = item.VipID == 0 ? -1 : item.VipID;
                row["OrderBillId"] = item.OrderBillId;
                row["OrderBillNumberID"] = item.OrderBillNumberID;
                row["OrderBillType"] = item.OrderBillType;
                row["NTotal"] = item.NTotal;
                // The display order follows the line's __RowIndex.
                row["ShowOrder"] = item.__RowIndex;
                // Details are always written as drafts, matching the index insert.
                row["Draft"] = true;
                row["RedWord"] = item.RedWord;
                row["IsIni"] = preSettlePayBillEntity.IsIni;
               
                dataTable.Rows.Add(row);
            }

            try
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@details", dataTable);
                IDbContext.Execute("GP_InsertPreBillDT", param, IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                Logger.Error(ex);
                // Class 16 server messages are shown as written; every other failure gets the
                // fixed detail message.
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
