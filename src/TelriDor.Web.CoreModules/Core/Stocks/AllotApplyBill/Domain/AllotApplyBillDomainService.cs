/*
 * Saves, posts and loads stock allot-apply bills by calling SQL Server queries and stored
 * procedures. Save checks the bill's audit status on a short-lived connection first, then opens a
 * second context and transaction and runs SaveCore. It commits, then submits the saved bill for
 * audit verification. Pass opens a transaction, optionally runs SaveCore, then posts through
 * PassCore. The private steps share the IDbContext, AllotApplyBillEntity, BaseUtil and Validator
 * properties, so Save or Pass must set them first. Step failures are raised through
 * BillHandleResultException.ThrowError; the public methods catch that exception, roll back, and
 * return its HandleResult.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.AllotApplyBill.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using JalviTec.ORM;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotApplyBill.Domain
{
    #region IAllotApplyBillDomainService
    public class AllotApplyBillDomainService : IAllotApplyBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Holds the transactional context created by Save or Pass. Every private write step passes
        /// its Transaction, so they all commit or roll back together. It is disposed in the public
        /// method's finally block.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// The bill currently being processed. BillIndexSave writes a newly created id back into
        /// it, and every later step reads that id from here.
        /// </summary>
        protected AllotApplyBillEntity AllotApplyBillEntity { get; set; }
        protected IDbContextFactory DbContextFacotry { get; }
        protected BaseDomainService BaseUtil { get; set; }
        protected IAllotApplyBillDomainValidator Validator { get; set; }
        /// <summary>
        /// Defaults to the container's shared log. It records caught exceptions before they are
        /// turned into handle results.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        public AllotApplyBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }
        /// <summary>
        /// 获取单据错误提示引用状态
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        private bool getIsBillrefer(IDbContext conn, AllotApplyBillEntity entity)
        {


            string sql = @"SELECT IsBillRefer  FROM Bill_AllotRequestIndex where BillNumberId=@billnumberid";
            var param = new SqlDbParameters();
            param.Add("@billnumberid", entity.BillNumberId);
            var qry = conn.ExecuteSingle<int>(0, sql, param, conn.Transaction);
            return qry == 1;

        }
        /// <summary>
        /// Returns a BillHandleResult rather than throwing for business failures. Rejection happens
        /// before any write when the bill is audited or under audit. An audit-verification error is
        /// reported after the commit, so in that case the bill is already saved.
        /// </summary>
        public BillHandleResult Save(AllotApplyBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }
            AllotApplyBillEntity = entity;
            var IsBillRefer = AllotApplyBillEntity.IsBillRefer;

            // This one provider instance is used for both the pre-save status check and the
            // post-commit Verify and UpdateBillIfAudit calls.
            IBillAuditingProvider BillAuditing = IocInstance.Resolve<IBillAuditingProvider>();
            //判断是否审核通过
            using (var conn = DbContextFacotry.Create())
            {
                // The flag stored in the database replaces the value sent on the entity, so the
                // branches below rely on the stored reference state.
                IsBillRefer = getIsBillrefer(conn, AllotApplyBillEntity);
                var Params = new QueryBillStatusDto
                {
                    BillnumberID = AllotApplyBillEntity.BillNumberId,
                    BillType = AllotApplyBillEntity.BillType
                };
                // Checked on its own connection, outside the transaction opened later. The
                // returned status is also copied onto the entity, and any branch below may
                // overwrite it before the index is written.
                var ifAuditStatus = BillAuditing.QueryBillStatus(conn, Params);
                AllotApplyBillEntity.IfAudit = ifAuditStatus;
                // A bill that passed audit may not be changed. An error result is returned and
                // nothing is written.
                if (ifAuditStatus == Models.Auditing.IfAuditStatus.AuditedPass) //已审核通过不允许修改！
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = AllotApplyBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", AllotApplyBillEntity.BillCode)
                    };
                }
                else if (ifAuditStatus == Models.Auditing.IfAuditStatus.Auditing || ifAuditStatus == IfAuditStatus.WaitAudit)
                {
                    // The Auditing and WaitAudit states are rejected the same way, so a bill in
                    // the audit flow cannot be edited.
                    return new BillHandleResult()
                    {
                        BillNumberid = AllotApplyBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", AllotApplyBillEntity.BillCode)
                    };
                }
                else if (ifAuditStatus == IfAuditStatus.TurnDown || !IsBillRefer && ifAuditStatus == IfAuditStatus.NoNeedAudit) //审核不通过则改为待审核，如果不存在引用条件并且单据审核类型为需要审核时也改为待审核，以便可以正常保存
                {
                    // Because && binds tighter than ||, this branch runs for TurnDown, or for
                    // NoNeedAudit when the bill is not referenced. Either way the bill is written
                    // back as OriginalDraft.
                    AllotApplyBillEntity.IfAudit = Models.Auditing.IfAuditStatus.OriginalDraft;
                }
                else if (IsBillRefer && ifAuditStatus == Models.Auditing.IfAuditStatus.NoNeedAudit) //获取当前单据的审核类型 
                {
                    // A referenced bill with NoNeedAudit is checked against the audit
                    // configuration for its bill type and DID. If a configuration with a positive
                    // AuditingID exists, saving is refused. Otherwise the bill stays NoNeedAudit.
                    var BillAuditingProvider = IocInstance.Resolve<IAuditingProvider>();
                    var reasons = new AuditingConfiguationParams();
                    reasons.BillType = AllotApplyBillEntity.BillType;
                    reasons.DID = AllotApplyBillEntity.DID;
                    // A null lookup result is replaced by an empty AuditingEntity, so the
                    // AuditingID test below is made on that object instead.
                    var ReasonsEntity = BillAuditingProvider.QueryBillReasonsList(reasons) ?? new Models.Auditing.AuditingEntity();
                    if (0 < ReasonsEntity.AuditingID)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = AllotApplyBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = string.Format("编号为：{0}的单据已经被引用且存在审核条件，不允许保存！", AllotApplyBillEntity.BillCode)
                        };
                    } else
                    {
                        AllotApplyBillEntity.IfAudit = Models.Auditing.IfAuditStatus.NoNeedAudit;
                    }
                }
            }

            // This is a second context, separate from the status-check connection. It is stored in
            // the property so that SaveCore and its helpers share one transaction.
            IDbContext = DbContextFacotry.Create();
            try
            {
                IDbContext.BeginTransaction();
                try
                {
                    AllotApplyBillEntity = entity;
                    SaveCore();
                    // The commit happens before audit verification. Everything from here on runs
                    // against data that is already saved.
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Business failures raised inside SaveCore are logged and rolled back. Their
                    // prepared HandleResult is returned to the caller.
                    Logger.Error(ex);
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other exception is logged, rolled back and rethrown, so the caller
                    // receives it instead of a result.
                    Logger.Error(ex);
                    IDbContext.Rollback();
                    throw ex;
                }

                #region 提交审核数据
                {
                    // The AutoMapper configuration is built on each call. It maps the bill entity
                    // to the audit parameter type and the detail entity to the audit detail
                    // parameter type.
                    var cfg = new MapperConfiguration(configExpression =>
                    {
                        configExpression.CreateMap<AllotApplyBillEntity, TelriDor.Web.BillPublicService.Auditing.AuditingReasonParams>();
                        configExpression.CreateMap<AllotApplyBillDetailEntity, TelriDor.Web.BillPublicService.Auditing.AuditingReasonDetailsParams>();
                    });

                    {
                        var Params = cfg.CreateMapper().Map<AuditingReasonParams>(AllotApplyBillEntity);//赋值的时候在映射中不会处理自定义项
                        Params.UserDefineIndex = AllotApplyBillEntity.UserDefineIndex;
                        Params.UserDefineDetail = AllotApplyBillEntity.UserDefineDetail;
                        // Verify evaluates the saved bill against the audit conditions. Its
                        // outcome chooses which result is returned.
                        var result = BillAuditing.Verify(Params);

                        // An Error outcome returns the verifier's message with an Error state. The
                        // committed save is not undone.
                        if (result.Result(AuditingResult.Error))
                        {
                            return new BillHandleResult()
                            {
                                BillNumberid = AllotApplyBillEntity.BillNumberId, 
                                State = BillHandleState.Error,
                                Type = MsgType.WithError,
                                Message = result.Msg
                            };
                        }
                        else if (result.Result(AuditingResult.WithAuditConfirm))
                        {
                            // WithAuditConfirm reports success but passes the verifier's message
                            // in MetaData with the WithAuditConfirm type. The caller can then ask
                            // for confirmation, and the audit status is not updated here.
                            return new BillHandleResult()
                            {
                                BillNumberid = AllotApplyBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = result.Msg,
                                Message = string.Format("编号为：{0}的单据保存成功！", AllotApplyBillEntity.BillCode)
                            };
                        }
                        else if (result.Result(AuditingResult.Success) || result.Result(AuditingResult.NotMatchConditions))
                        {
                            // Success and NotMatchConditions set the bill to NoNeedAudit on a
                            // fresh connection, outside the committed transaction. Any other
                            // outcome skips this update but still falls through to the OK result.
                            using (var connSub = DbContextFacotry.Create())
                            {
                               var AuditDTO = new BillAuditUpdateDto
                               {
                                    BillnumberID = AllotApplyBillEntity.BillNumberId,
                                    BillType = AllotApplyBillEntity.BillType,
                                    UpdateStatus = IfAuditStatus.NoNeedAudit
                                };
                                BillAuditing.UpdateBillIfAudit(connSub, AuditDTO);
                            }                    
                        }

                        var succmsg = string.Format("编号为：{0}的单据保存成功！", AllotApplyBillEntity.BillCode);
                        return new BillHandleResult()
                        {
                            BillNumberid = AllotApplyBillEntity.BillNumberId,
                            Type = MsgType.WithOk,
                            Message = succmsg
                        };
                    }
                }
                #endregion
            }
            finally
            {
                // Disposes the transactional context on every path, including the early returns
                // from the audit branches.
                if (IDbContext != null)
                    IDbContext.Dispose();
            }
        }

        /// <summary>
        /// Posts the bill. When a limit setting allows it, the bill is saved first, and both steps
        /// share one transaction so a posting failure also undoes the save. Business failures are
        /// returned as results without logging.
        /// </summary>
        public BillHandleResult Pass(AllotApplyBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            IDbContext = DbContextFacotry.Create();
            try
            {
                IDbContext.BeginTransaction();
                try
                {
                    AllotApplyBillEntity = entity;
                    // When either LimitSetting flag is on, the submitted entity is saved before
                    // posting. Otherwise posting works on what is already stored.
                    if (LimitSetting.LIMIT_ALLOT_APPLY_BILL || LimitSetting.LIMIT_ALLOT_APPLY_MODIFY)
                    {
                        SaveCore();
                    }
                    PassCore();
                    // Committed only after PassCore succeeds, so the save and the posting are
                    // applied together or not at all.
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

                return new BillHandleResult()
                {
                    BillNumberid = AllotApplyBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = "编号为：" + entity.BillCode + "的单据过账成功！"
                };
            }
            finally
            {
                if (IDbContext != null)
                    IDbContext.Dispose();
            }
        }

        /// <summary>
        /// The order matters. Validation runs before any write. The index is saved before the
        /// details, custom columns, attachments and seed, because for a new bill BillIndexSave
        /// replaces the -1 id with the real one that those steps then write.
        /// </summary>
        private void SaveCore()
        {
            // BaseUtil is built on the current transactional context, so custom columns,
            // attachments and the code seed are written in the same transaction.
            BaseUtil = new BaseDomainService(IDbContext);
            Validator = new AllotApplyBillDomainValidator(IDbContext, AllotApplyBillEntity);
            Validator.ProcessValidation(true, false);

            BillIndexSave();
            BillDetailDTSave();

            BaseUtil.CustomColumnsSave(AllotApplyBillEntity.BillNumberId, (int)AllotApplyBillEntity.BillType,
                AllotApplyBillEntity.UserDefineIndex, AllotApplyBillEntity.UserDefineDetail);

            BaseUtil.SaveAnnex(AllotApplyBillEntity.BillType, AllotApplyBillEntity.FileIDList, AllotApplyBillEntity.BillNumberId);

            // The code seed is recorded at save time only when BillCodeCreateTime is "0". PassCore
            // records it at posting time when the setting is "2".
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(AllotApplyBillEntity.BillNumberId, AllotApplyBillEntity.BillDate,
                   AllotApplyBillEntity.BillType, AllotApplyBillEntity.BillCode);
            }
        }

        /// <summary>
        /// Validates the bill for posting, then runs GP_Post_Stock in the current transaction,
        /// using the session's EID as poster. A negative return code becomes a business failure.
        /// The code seed is saved only after a successful post.
        /// </summary>
        private void PassCore()
        {
            Validator = new AllotApplyBillDomainValidator(IDbContext, AllotApplyBillEntity);
            Validator.PassProcessValidation();

            BaseUtil = new BaseDomainService(IDbContext);

            var postReturn = 0;
            var msg = string.Empty;

            try
            {
                var param = new SqlDbParameters();
                param.Add("@Poster", SessionManager.EID);
                param.Add("@intBillNumberID", AllotApplyBillEntity.BillNumberId);
                param.Add("@intBillType", (int)AllotApplyBillEntity.BillType);
                // Output parameters: @intReturn carries the status code and @strMsg carries an
                // optional message from the procedure.
                param.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                param.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                IDbContext.Execute("GP_Post_Stock", param, IDbContext.Transaction, null, CommandType.StoredProcedure);
                postReturn = param.Get<int>("@intReturn");
                msg = param.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the procedure call is reported as a PassError, carrying the
                // original exception.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }

            // A negative code is a failure. If the procedure returned a message, the first call
            // reports that message. Otherwise the second call reports the generic text with the
            // code, e.g. a return of -3 gives "单据过账失败，请确认后重试！【-3】".
            if (postReturn < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(msg), msg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", postReturn));
            }

            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                BaseUtil.SaveSeed(AllotApplyBillEntity.BillNumberId, AllotApplyBillEntity.BillDate,
                   AllotApplyBillEntity.BillType, AllotApplyBillEntity.BillCode);
            }
        }

        /// <summary>
        /// Loads a bill from its own connection in two steps: the header from the draft index
        /// query, then its detail rows. The details list is attached to the header object before it
        /// is returned.
        /// </summary>
        public AllotApplyBillOutputEntity LoadBill(long billNumberID)
        {
            var output = new AllotApplyBillOutputEntity();
            using (var conn = DbContextFacotry.Create())
            {

                var param = new SqlDbParameters();
                param.Add("@billNumberID", billNumberID);
                param.Add("@BillType", BillType.ALLOT_APPLY_VCHTYPE);

                {
                    var AIndex = conn.Query<AllotApplyBillOutputEntity>("[Web_Stat_AllotApplyBillIndexDraftQuery]",
                        new { billNumberID }, null, true, null, CommandType.StoredProcedure)
                        .FirstOrDefault();
                    // A missing header stops the load with a MessageException, so the details are
                    // never queried for an unknown id.
                    if (AIndex == null)
                        throw new MessageException("单据不存在");
                    output = AIndex;//引用调拨申请单
                }

                // Detail rows come from the draft detail query. If there are none, the list is
                // empty and the header is still returned.
                var Adetails = conn.Query<AllotApplyBillDetailOutputEntity>("[Web_Stat_AllotApplyBillDetailDraftQuery]",
                     new { billNumberID }, null, true, null, CommandType.StoredProcedure)
                     .ToList();
                output.Details = Adetails;//引用调拨申请单 
            }
            return output;
        }
        private void BillIndexSave()
        {
            if (AllotApplyBillEntity.BillNumberId == -1)
            {
                int returnValue = 0;
                try
                {
                    var param = new SqlDbParameters();
                    param.Add("@BillDate", AllotApplyBillEntity.BillDate);
                    // An empty ReachDate is sent as null. A ReachDate that is already null is
                    // passed through as null.
                    param.Add("@ReachDate", AllotApplyBillEntity.ReachDate == "" ? null : AllotApplyBillEntity.ReachDate);
                    param.Add("@BillCode", AllotApplyBillEntity.BillCode);
                    param.Add("@BillType", AllotApplyBillEntity.BillType);
                    param.Add("@EID", AllotApplyBillEntity.EID);
                    param.Add("@KInID", AllotApplyBillEntity.KInID);
                    param.Add("@KOutID", AllotApplyBillEntity.KOutID);
                    param.Add("@DID", AllotApplyBillEntity.DID);
                    param.Add("@SID", AllotApplyBillEntity.SID);
                    param.Add("@Maker", AllotApplyBillEntity.Maker);
                    param.Add("@Reviser", AllotApplyBillEntity.Reviser);
                    param.Add("@TotalQty", AllotApplyBillEntity.TotalQty);
                    param.Add("@TotalMoney", AllotApplyBillEntity.TotalMoney);
                    param.Add("@Period", AllotApplyBillEntity.Period);
                    param.Add("@Explain", AllotApplyBillEntity.Explain);
                    param.Add("@Comment", AllotApplyBillEntity.Comment);
                    param.Add("@IfAudit", AllotApplyBillEntity.IfAudit);
                    param.Add("@ImportType", AllotApplyBillEntity.ImportType);
                    param.Add("@BillStatus", AllotApplyBillEntity.BillStatus);
                    param.Add("@IsAutoGenerate", AllotApplyBillEntity.IsAutoGenerate);
                    param.Add("@IsStop", AllotApplyBillEntity.IsStop);
                    param.Add("@StopReason", AllotApplyBillEntity.StopReason);
                    param.Add("@IsDone", AllotApplyBillEntity.IsDone);
                    // On success the procedure returns the new bill id here; a negative value is
                    // an error code.
                    param.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    IDbContext.Execute("Gp_InsertAllotApplyIndex", param, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    returnValue = param.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);
                    // A SqlException with severity 16 that has a message passes its text straight
                    // to the user. Other SQL errors get the generic index-creation message.
                    if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                    {
                        BillHandleResultException.ThrowError(true, ex.Message);
                    } else
                    {
                        BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // Negative return codes map to messages. -1 means the trial version's limit of 200
                // demonstration bills is reached, and -102 means the activated account-set limit
                // is exceeded. Any other negative code gives the generic text with the code
                // appended, e.g. "创建单据索引失败，请确认后重试！ -5".
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(returnValue == -1, string.Format("您现在正在使用的是试用版，只被允许做200张演示单据，请向示例软件公司或其当地代理商申请升级更换正版！"));
                    BillHandleResultException.ThrowError(returnValue == -102, string.Format("您的激活账套总数已超出限制,请与您的系统管理员联系！"));
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", returnValue));
                }
                // From here on the entity carries the stored id. The detail rows, custom columns,
                // attachments and seed all use it.
                AllotApplyBillEntity.BillNumberId = returnValue;
            }
            else
            {
                int returnValue = 0;
                try
                {
                    var param = new SqlDbParameters();
                    param.Add("@BillNumberId", AllotApplyBillEntity.BillNumberId);
                    param.Add("@BillDate", AllotApplyBillEntity.BillDate);
                    param.Add("@ReachDate", AllotApplyBillEntity.ReachDate == "" ? null : AllotApplyBillEntity.ReachDate);
                    param.Add("@BillCode", AllotApplyBillEntity.BillCode);
                    param.Add("@BillType", AllotApplyBillEntity.BillType);
                    param.Add("@EID", AllotApplyBillEntity.EID);
                    param.Add("@KInID", AllotApplyBillEntity.KInID);
                    param.Add("@KOutID", AllotApplyBillEntity.KOutID);
                    param.Add("@DID", AllotApplyBillEntity.DID);
                    param.Add("@SID", AllotApplyBillEntity.SID);
                    param.Add("@Maker", AllotApplyBillEntity.Maker);
                    // On update the reviser is the current session user, not the Reviser value
                    // sent on the entity as in the insert.
                    param.Add("@Reviser", SessionManager.EID);
                    param.Add("@TotalQty", AllotApplyBillEntity.TotalQty);
                    param.Add("@TotalMoney", AllotApplyBillEntity.TotalMoney);
                    param.Add("@Period", AllotApplyBillEntity.Period);
                    param.Add("@Explain", AllotApplyBillEntity.Explain);
                    param.Add("@Comment", AllotApplyBillEntity.Comment);
                    param.Add("@IfAudit", AllotApplyBillEntity.IfAudit);
                    param.Add("@ImportType", AllotApplyBillEntity.ImportType);
                    param.Add("@BillStatus", AllotApplyBillEntity.BillStatus);
                    param.Add("@IsAutoGenerate", AllotApplyBillEntity.IsAutoGenerate);
                    param.Add("@IsStop", AllotApplyBillEntity.IsStop);
                    param.Add("@StopReason", AllotApplyBillEntity.StopReason);
                    param.Add("@IsDone", AllotApplyBillEntity.IsDone);
                    param.Add("@IsModifyVerifyMQty", AllotApplyBillEntity.IsModifyVerifyMQty);
                    param.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    IDbContext.Execute("Gp_UpdateAllotApplyIndex", param, IDbContext.Transaction, null, CommandType.StoredProcedure);
                    returnValue = param.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);
                    if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                    {
                        BillHandleResultException.ThrowError(true, ex.Message);
                    } else
                    {
                        BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
                // -6 means every detail line of this request has already been referenced. -7 means
                // the draft is invalid or deleted. Other negative codes give the generic update
                // message with the code.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(returnValue == -6, string.Format("该调拨申请单明细行已全部被调用，请确认后重试！"));
                    BillHandleResultException.ThrowError(returnValue == -7, string.Format("这是一张无效或者是被删除了的草稿单据，请确认后重试！"));
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", returnValue));
                }
            }
        }

        private void BillDetailDTSave()
        {
            var columns = new string[]
            {
                "ID",  "BillNumberID", "ReachDate",  "PID",  "SID",  "KInID",
                "KOutID",  "InCargoID", "OutCargoID",  "ItemId",  "Remarks",  "IsStop",
                "StopReason",  "IsDone",  "BillType",  "ShowOrder",  "OrderBillNumberID",  "OrderBillID",
                "OrderBillType", "UID", "IsBaseUnitID", "MUID", "FloatUID", "MUnitRate",
                "MUnitMsg", "FloatUnitRate", "FloatUnitMsg", "PlanQty", "PlanMQty", "PlanFloatQty",
                "Price", "MPrice", "Total", "VerifyQty", "ReachAllotQty",
                "VerifyMQty", "VerifyFloatQty"
            };

            //创建需要插入到数据库的数据结构
            DataTable dt = new DataTable();
            DataTable dtSession = new DataTable();

            //创建传递给接口的session参数
            string[] columnsSession = new string[] { "BillNumberID", "BillType" };

            foreach (string column in columnsSession)
            {
                dtSession.Columns.Add(column);
            }

            foreach (string column in columns)
            {
                dt.Columns.Add(column);
            }

            //取得账单细节
            foreach (var detail in AllotApplyBillEntity.Details)
            {
                DataRow drSession = dtSession.NewRow();
                drSession["BillNumberID"] = AllotApplyBillEntity.BillNumberId;
                drSession["BillType"] = (int)AllotApplyBillEntity.BillType;
                dtSession.Rows.Add(drSession);

                DataRow dr = dt.NewRow();
                // SID, KOutID, BillNumberID and BillType are taken from the bill header for every
                // row. KInID and InCargoID come from each detail, and OutCargoID is always 0.
                dr["ID"] = detail.ID;
                dr["BillNumberID"] = AllotApplyBillEntity.BillNumberId;
                // A missing or empty ReachDate is stored as null. A value that cannot be parsed throws,
                // which ends up as the generic detail error below.
                dr["ReachDate"] = string.IsNullOrEmpty(detail.ReachDate) ? null : DateTime.Parse(detail.ReachDate).ToShortDateString();
                dr["PID"] = detail.PID;
                dr["SID"] = AllotApplyBillEntity.SID;
                dr["KInID"] = detail.KInID;
                dr["KOutID"] = AllotApplyBillEntity.KOutID;
                dr["InCargoID"] = detail.InCargoID;
                dr["OutCargoID"] = 0;
                dr["ItemId"] = detail.ItemId;
                dr["Remarks"] = detail.Remarks;
                dr["IsStop"] = detail.IsStop;
                dr["StopReason"] = detail.StopReason;
                dr["IsDone"] = detail.IsDone;
                dr["BillType"] = (int)AllotApplyBillEntity.BillType;
                // ShowOrder keeps the detail's row index, so the stored line order follows the
                // submitted order.
                dr["ShowOrder"] = detail.__RowIndex;
                dr["OrderBillNumberID"] = detail.OrderBillNumberID;
                dr["OrderBillID"] = detail.OrderBillID;
                dr["OrderBillType"] = detail.OrderBillType;
                dr["UID"] = detail.UID;
                // Set to 1 when the detail's MUID equals its UID, e.g. MUID 3 with UID 3 gives 1,
                // and MUID 3 with UID 5 gives 0.
                dr["IsBaseUnitID"] = (detail.MUID == detail.UID ? 1 : 0);
                dr["MUID"] = detail.MUID;
                dr["FloatUID"] = detail.FloatUID;
                dr["MUnitRate"] = detail.MUnitRate;
                dr["MUnitMsg"] = detail.MUnitMsg;
                dr["FloatUnitRate"] = detail.FloatUnitRate;
                dr["FloatUnitMsg"] = detail.FloatUnitMsg;
                // The detail's Qty, MQty and FloatQty are stored as the planned quantities.
                dr["PlanQty"] = detail.Qty;
                dr["PlanMQty"] = detail.MQty;
                dr["PlanFloatQty"] = detail.FloatQty;
                dr["Price"] = detail.Price;
                dr["MPrice"] = detail.MPrice;
                dr["Total"] = detail.Total;
                dr["VerifyQty"] = detail.VerifyQty;
                dr["ReachAllotQty"] = detail.ReachAllotQty;
                dr["VerifyMQty"] = detail.VerifyMQty;
                dr["VerifyFloatQty"] = detail.VerifyFloatQty;
                dt.Rows.Add(dr);
            }

            try
            {
                // Queried inside the transaction before the detail insert, so the returned table
                // reflects the rows as they were before the new details are written.
                // UpdateSaleOrderStatus then receives that earlier state after the insert.
                var dtDelBefore = GetDelBeforeFromSaleID(dt);

                var param = new SqlDbParameters();
                param.Add("@details", dt);
                IDbContext.Execute("GP_InsertAllotApplyBillDT", param, IDbContext.Transaction, null, CommandType.StoredProcedure);
                UpdateSaleOrderStatus(dtDelBefore);
            }
            catch (SqlException ex)
            {
                Logger.Error(ex);
                if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                {
                    BillHandleResultException.ThrowError(true, ex.Message);
                } else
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

        /// <summary>
        /// Passes the table captured before the detail insert to
        /// Gp_AllotRequestWithUpdateSaleOrderState within the current transaction.
        /// </summary>
        private void UpdateSaleOrderStatus(DataTable dt)
        {
            var param = new SqlDbParameters();
            param.Add("@allotRequestDetails", dt);
            IDbContext.Execute("Gp_AllotRequestWithUpdateSaleOrderState", param, IDbContext.Transaction, null, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Sends the bill id, bill type and the new detail table to
        /// Web_QueryAllotBillIDList_DelBefore, and returns its result set as a DataTable. The query
        /// runs in the current transaction.
        /// </summary>
        private DataTable GetDelBeforeFromSaleID(DataTable dt)
        {
            var param = new SqlDbParameters();
            param.Add("@billNumberId", AllotApplyBillEntity.BillNumberId);
            param.Add("@billType", (int)AllotApplyBillEntity.BillType);
            param.Add("@details", dt);
            return IDbContext.QueryDataTable("Web_QueryAllotBillIDList_DelBefore", param, IDbContext.Transaction, null, CommandType.StoredProcedure);
        }
    }
    #endregion
}
