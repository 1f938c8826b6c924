/*
 * Writes stock-surplus bills as drafts, posts them, and loads stored drafts back for display. Save
 * and Pass first read the bill's audit status in a short-lived context, then open a transactional
 * DbContext and run SaveCore. SaveCore validates the bill, writes the header through BillIndexSave
 * and the detail rows and serials through BillDetailDTSave, then has BaseDomainService store
 * annexes, units and custom columns. Pass may also run SaveCore, and PassCore then calls the
 * posting procedure. The entity, DbContext, BaseUtil and Validator are instance fields that Save
 * and Pass set and the private helpers read, so one instance serves one call at a time. Failures
 * inside the transaction arrive as BillHandleResultException, which Save and Pass roll back and
 * return as a result.
 */
using Galbenia.Core.DbConnection.SqlBuilder;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.CalcCostPrice;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.OtherBizService.SerialNo;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Stocks.OverFlowBill.Validation;
using TelriDor.Web.CoreModules.Sys.Modules.BaseSetting.PriceSystem.Domain;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.Web.CoreModules.Core.Stocks.OverFlowBill.DataModel;
using System.Data.SqlClient;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Core.Stocks.OverFlowBill.Domain
{
    /// <summary>
    /// 溢余单的业务处理(Domain Service)
    /// </summary>
    public class OverFlowBillDomainService : IOverFlowBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 数据库访问DbContext
        /// </summary>
        protected TelriDor.DbConnection.DbContext DbContext { get; set; }
        /// <summary>
        /// 溢余单实体
        /// </summary>
        protected OverFlowBillEntity overFlowBillEntity { get; set; }
        /// <summary>
        /// 工厂对象
        /// </summary>
        protected TelriDor.DbConnection.IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// 基本操作工具类
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// 校验工具类
        /// </summary>
        protected IOverFlowBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 日志
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = TelriDor.Web.FrameWorks.IocInstance.Log;
        /// <summary>
        ///构造方法
        /// </summary>
        public OverFlowBillDomainService(IDbContextFactory dbContextFacotry)
        {
            // Only the factory is injected; each public operation opens its own contexts from it
            // and disposes them before returning.
            DbContextFacotry = dbContextFacotry;
        }

        #region 保存
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="entity">溢余单实体</param>
        public BillHandleResult Save(OverFlowBillEntity entity)
        {
            if (entity == null)
            {
                // A null entity is rejected before any database work, with the parameter name as
                // the exception message.
                throw new NullReferenceException(nameof(entity));
            }

            // Kept in a field because SaveCore and the helpers read it instead of taking
            // parameters; BillIndexSave later overwrites its BillNumberId for new drafts.
            overFlowBillEntity = entity;

            // Resolved from the container on each call rather than injected through the
            // constructor.
            var auditProvider = FrameWorks.IocInstance.Resolve<IBillAuditingProvider>();

            #region 判断单据的审核状态
            //判断单据的审核状态
            using (var dbContext = this.DbContextFacotry.Create())
            {
                // For a bill that has never been saved, BillNumberId is still -1 here;
                // BillIndexSave treats -1 as the sign to insert.
                QueryBillStatusDto queryBillStatus = new QueryBillStatusDto()
                {
                    BillnumberID = overFlowBillEntity.BillNumberId,
                    BillType = overFlowBillEntity.BillType
                };

                // The status read runs in its own context, outside the transaction opened below.
                IfAuditStatus ifAudit = auditProvider.QueryBillStatus(dbContext, queryBillStatus);
                //审核状态：0 未审核;2 审核中；3 审核未通过；4 撤回;6 复核中
                overFlowBillEntity.IfAudit = ifAudit;
                if (ifAudit == IfAuditStatus.AuditRefuse || ifAudit == IfAuditStatus.AuditRecall)
                {
                    // Refused or recalled bills are stored as not audited, because BillIndexSave
                    // writes IfAudit to the header; the local ifAudit keeps the original value for
                    // the checks below.
                    overFlowBillEntity.IfAudit = IfAuditStatus.NotAudited;
                }

                //审核中
                if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.Reviewed)
                {
                    // A bill that is being audited or reviewed cannot be saved, and no transaction
                    // has been opened yet.
                    return new BillHandleResult()
                    {
                        BillNumberid = overFlowBillEntity.BillNumberId,
                        Type = MsgType.ERROR_TYPE,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", overFlowBillEntity.BillCode)
                    };
                }

                //审核成功
                if (ifAudit == IfAuditStatus.Audited)
                {
                    // Save also refuses an audited bill, whereas Pass lets an audited bill
                    // through.
                    return new BillHandleResult()
                    {
                        BillNumberid = overFlowBillEntity.BillNumberId,
                        Type = MsgType.ERROR_TYPE,
                        Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", overFlowBillEntity.BillCode)
                    };
                }
            }
            #endregion

            // The transactional context goes into the field because SaveCore, BaseUtil and the
            // validator all share this.DbContext.
            this.DbContext = this.DbContextFacotry.Create();

            try
            {
                #region 事务处理
                this.DbContext.BeginTransaction();
                try
                {
                    this.SaveCore();
                    this.DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // BillHandleResultException carries a ready-made result, so validation and
                    // stored-procedure errors are rolled back and returned to the caller instead
                    // of propagating.
                    this.DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception)
                {
                    // Any other exception is rolled back and rethrown unchanged.
                    this.DbContext.Rollback();
                    throw;
                }
                #endregion
            }
            finally
            {
                // Disposal sits in finally so the context is released after commit, after a
                // returned error and after a rethrow.
                this.DbContext?.Dispose();
            }

            #region 提交审核
            // 提交审核
            AuditingReasonParams auditingReasonParams = new MapperConfiguration(configExpression =>
            {
                // The maps are built on each call and copy the header and its details into the
                // audit parameters by matching member names. This runs after the commit, so a new
                // bill already carries the id that BillIndexSave assigned.
                configExpression.CreateMap<OverFlowBillEntity, AuditingReasonParams>();
                configExpression.CreateMap<OverFlowBillDetailEntity, AuditingReasonDetailsParams>();
            }).CreateMapper().Map<AuditingReasonParams>(overFlowBillEntity);
            // Verification runs after the commit, so whatever it answers, the saved data stays
            // saved.
            AuditingVerifyResult verifyResult = auditProvider.Verify(auditingReasonParams);

            //审核异常
            if (verifyResult.Result(AuditingResult.ERROR))
            {
                // On a verification error the result reports Failure, although the header and
                // details are already committed.
                return new BillHandleResult()
                {
                    BillNumberid = overFlowBillEntity.BillNumberId,
                    State = BillHandleState.Failure,
                    Type = MsgType.ERROR_TYPE,
                    Message = verifyResult.Msg
                };
            }

            //需要提交审核 （直接通过请走引擎）
            if (verifyResult.Result(AuditingResult.NeedCommitAudit))
            {
                // When the bill needs an audit, it counts as saved, and the verifier's message
                // goes back in MetaData with a warning type.
                return new BillHandleResult()
                {
                    BillNumberid = overFlowBillEntity.BillNumberId,
                    State = BillHandleState.Success,
                    Type = MsgType.WARNING_TYPE,
                    MetaData = verifyResult.Msg,
                    Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                };
            }

            //审核引擎未失效 撤回
            if (verifyResult.Result(AuditingResult.NoNeedAudit) || verifyResult.Result(AuditingResult.AuditEngineIsNotValid))
            {
                // When no audit is needed or the audit engine is not valid, the stored status is
                // set to AuditRecall in a fresh context. Any other verify outcome skips this and
                // falls through to the plain success result.
                using (var dbContext = this.DbContextFacotry.Create())
                {
                    BillAuditUpdateDto updateParams = new BillAuditUpdateDto()
                    {
                        BillnumberID = overFlowBillEntity.BillNumberId,
                        BillType = overFlowBillEntity.BillType,
                        UpdateStatus = IfAuditStatus.AuditRecall
                    };
                    auditProvider.UpdateBillIfAudit(dbContext, updateParams);
                }
            }
            #endregion

            return new BillHandleResult()
            {
                BillNumberid = overFlowBillEntity.BillNumberId,
                Type = MsgType.SUCCESS_TYPE,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
        }
        #endregion

        #region 过账
        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="entity"></param>
        public BillHandleResult Pass(OverFlowBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            overFlowBillEntity = entity;
            // Overwritten by the query below; declared out here because the check on Audited
            // inside the transaction reads it.
            var ifAudit = IfAuditStatus.NotAudited;
            var auditProvider = FrameWorks.IocInstance.Resolve<IBillAuditingProvider>();
            #region 判断单据的审核状态
            //判断单据的审核状态
            using (var dbContext = this.DbContextFacotry.Create())
            {
                QueryBillStatusDto queryBillStatus = new QueryBillStatusDto()
                {
                    BillnumberID = overFlowBillEntity.BillNumberId,
                    BillType = overFlowBillEntity.BillType
                };

                // Unlike Save, Pass does not reject an Audited status here; it only skips audit
                // submission later.
                ifAudit = auditProvider.QueryBillStatus(dbContext, queryBillStatus);
                //审核状态：0 未审核;2 审核中；3 审核未通过；4 撤回;6 复核中
                overFlowBillEntity.IfAudit = ifAudit;
                if (ifAudit == IfAuditStatus.AuditRefuse || ifAudit == IfAuditStatus.AuditRecall)
                {
                    overFlowBillEntity.IfAudit = IfAuditStatus.NotAudited;
                }

                //审核中
                if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.Reviewed)
                {
                    // Only the Auditing and Reviewed states block posting.
                    return new BillHandleResult()
                    {
                        BillNumberid = overFlowBillEntity.BillNumberId,
                        Type = MsgType.ERROR_TYPE,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", overFlowBillEntity.BillCode)
                    };
                }

            }
            #endregion

            // Save work, the audit-status update and posting all share this one context and
            // transaction, so a failure at any step undoes all of them.
            this.DbContext = this.DbContextFacotry.Create();
            try
            {
                #region 事务处理
                this.DbContext.BeginTransaction();
                try
                {
                    //如果启用 保存操作 需要验证
                    if (LimitSetting.LIMIT_OVERFLOW_BILL || LimitSetting.LIMIT_OVERFLOW_MODIFY)
                    {
                        // The bill is re-saved only when either LimitSetting flag is set;
                        // otherwise posting uses the header and details already stored under the
                        // BillNumberId passed in.
                        this.SaveCore();
                    }

                    //审核成功不需要在提交
                    if (ifAudit != IfAuditStatus.Audited)
                    {
                        //提交审核
                        AuditingReasonParams auditingReasonParams = new MapperConfiguration(configExpression =>
                        {
                            // Mapping happens after SaveCore, so a bill that was inserted just now
                            // is verified with its new BillNumberId.
                            configExpression.CreateMap<OverFlowBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<OverFlowBillDetailEntity, AuditingReasonDetailsParams>();
                        }).CreateMapper().Map<AuditingReasonParams>(overFlowBillEntity);

                        // Verification runs inside the transaction, unlike in Save, so an error
                        // here can still undo the save.
                        AuditingVerifyResult verifyResult = auditProvider.Verify(auditingReasonParams);
                        //异常  如果此时过账也回滚
                        if (verifyResult.Result(AuditingResult.ERROR))
                        {
                            // Thrown rather than returned so the catch below rolls back the save
                            // before handing this result to the caller.
                            throw new BillHandleResultException(new BillHandleResult
                            {
                                BillNumberid = overFlowBillEntity.BillNumberId,
                                Message = verifyResult.Msg,
                                Type = MsgType.ERROR_TYPE
                            });
                        }
                        //需要提交审核
                        if (verifyResult.Result(AuditingResult.NeedCommitAudit))
                        {
                            // When an audit is needed, the save is committed and the method
                            // returns before PassCore, leaving the bill saved but not posted;
                            // finally still disposes the context.
                            this.DbContext.Commit();
                            return new BillHandleResult()
                            {
                                BillNumberid = overFlowBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WARNING_TYPE,
                                MetaData = verifyResult.Msg,
                                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                            };
                        }
                        //审核引擎未失效 撤回
                        BillAuditUpdateDto updateParams = new BillAuditUpdateDto()
                        {
                            BillnumberID = overFlowBillEntity.BillNumberId,
                            BillType = overFlowBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.AuditRecall
                        };
                        // Every verify outcome other than an error or a needed audit reaches this
                        // point, and the status is set to AuditRecall in the same transaction as
                        // the posting.
                        auditProvider.UpdateBillIfAudit(this.DbContext, updateParams);
                    }

                    // Posting runs last, so a posting failure also rolls back the re-save and the
                    // status update.
                    this.PassCore();
                    this.DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    this.DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception)
                {
                    this.DbContext.Rollback();
                    throw;
                }
                #endregion
            }
            finally
            {
                this.DbContext?.Dispose();
            }
            return new BillHandleResult()
            {
                BillNumberid = overFlowBillEntity.BillNumberId,
                Type = MsgType.SUCCESS_TYPE,
                Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
            };
        }
        #endregion

        #region 获取草稿单据明细
        /// <summary>
        /// 获取草稿单据明细
        /// </summary>
        /// <param name="billNumberID">草稿单据编号</param>
        /// <returns></returns>
        public OverFlowBillOutputEntity LoadBill(long billNumberID)
        {
            // This empty instance is replaced by the index row below; it never reaches the caller.
            var entity = new OverFlowBillOutputEntity();
            using (var dbContext = this.DbContextFacotry.Create())
            {
                #region 单据索引
                // Only the first row from the draft index procedure is used, and when there are no
                // rows a MessageException is thrown instead of a BillHandleResult.
                var index = dbContext.Query<OverFlowBillOutputEntity>("[Web_Stat_StockBillIndexDraftQuery]", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                if (index == null)
                {
                    throw new MessageException("单据不存在");
                }
                entity = index;
                #endregion
                #region 单据明细
                // Details come from a second procedure using the same id, and an empty result
                // gives an empty list.
                var details = dbContext.Query<OverFlowBillDetailOutputEntity>("[Web_Stat_OverFlowBillDetailDraftQuery]", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).ToList();
                entity.Details = details;
                #endregion
            }
            return entity;
        }
        #endregion

        #region 保存入库
        /// <summary>
        /// 保存入库
        /// </summary>
        private void SaveCore()
        {
            // BaseUtil is rebuilt on the current transactional context so its writes join the same
            // transaction.
            this.BaseUtil = new BaseDomainService(DbContext);

            #region 参数校验
            // Validation runs before any write, against the same context and the entity stored in
            // the field.
            this.Validator = new OverFlowBillDomainValidator(this.DbContext, overFlowBillEntity);
            this.Validator.ProcessValidation();
            #endregion

            #region 单据索引保存
            // This must come before the details, because for a new draft it assigns the
            // BillNumberId that the detail rows, serials, annexes and custom columns are keyed by.
            this.BillIndexSave();
            #endregion

            #region 单据明细保存
            this.BillDetailDTSave();
            #endregion

            #region 发票、附件处理
            // From this step onward, each write is keyed by the BillNumberId that BillIndexSave
            // just settled.
            this.BaseUtil.SaveAnnex(this.overFlowBillEntity.BillType, this.overFlowBillEntity.FileIDList, this.overFlowBillEntity.BillNumberId);
            #endregion

            #region 多单位处理
            this.BaseUtil.SaveMultAtype(this.overFlowBillEntity.MultAType, this.overFlowBillEntity.BillNumberId, this.overFlowBillEntity.BillType);
            #endregion

            #region 计算已处理数量
            // Runs after the details are written, on the bill now stored under this id.
            this.BaseUtil.BillDealQTY(false, this.overFlowBillEntity.BillNumberId, this.overFlowBillEntity.BillType);
            #endregion

            #region 自定义表保存
            this.BaseUtil.CustomColumnsSave(overFlowBillEntity.BillNumberId, (int)overFlowBillEntity.BillType, overFlowBillEntity.UserDefineIndex, overFlowBillEntity.UserDefineDetail);
            #endregion

            #region  【参数设置】-【其他参数设置】-【单据编号生成时间】 为保存时[0]
            // The seed is saved here only when the setting string equals "0". BillDate is passed
            // as it stands, whereas PassCore passes BillDate.ToString().
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                this.BaseUtil.SaveSeed(overFlowBillEntity.BillNumberId, overFlowBillEntity.BillDate, overFlowBillEntity.BillType, overFlowBillEntity.BillCode);
            }
            #endregion
        }
        #endregion

        #region 过账入库
        /// <summary>
        /// 过账入库
        /// </summary>
        private void PassCore()
        {
            // A new validator performs the posting checks before BaseUtil is created and before
            // the procedure runs.
            this.Validator = new OverFlowBillDomainValidator(this.DbContext, overFlowBillEntity);
            //过账入库校验
            this.Validator.PassProcessValidation();
            this.BaseUtil = new BaseDomainService(DbContext);
            var returnValue = 0;
            var strMessage = string.Empty;
            try
            {
                #region 调用过账存储过程
                var parameters = new SqlDbParameters();
                // The poster is the session user, not the EID stored on the bill.
                parameters.Add("@Poster", SessionManager.EID);
                parameters.Add("@intBillNumberID", this.overFlowBillEntity.BillNumberId);
                parameters.Add("@intBillType", (int)overFlowBillEntity.BillType);
                parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                // The procedure reports its outcome through two output parameters, which are read
                // back after it returns.
                DbContext.Execute("GP_Post_Stock", parameters, commandType: CommandType.StoredProcedure);
                returnValue = parameters.Get<int>("@intReturn");
                strMessage = parameters.Get<string>("@strMsg");
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception from the procedure call goes to ThrowError with a true condition
                // and ErrorType.Server.
                BillHandleResultException.ThrowError(true, ErrorType.Server, ex);
            }
            // A negative return means posting failed. When the procedure supplied a message, that
            // message is used; otherwise the text includes the code, so -3 with an empty message
            // yields "…【-3】".
            if (returnValue < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMessage), strMessage);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{returnValue}】");
            }

            #region  【参数设置】-【其他参数设置】-【单据编号生成时间】 为过账时
            // In contrast with SaveCore's "0", the seed is saved at posting time only when the
            // setting is "2".
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                this.BaseUtil.SaveSeed(overFlowBillEntity.BillNumberId, overFlowBillEntity.BillDate.ToString(), overFlowBillEntity.BillType, overFlowBillEntity.BillCode);
            }
            #endregion
        }
        #endregion

        #region 保存单据索引
        /// <summary>
        /// 处理单据索引
        /// </summary>
        private void BillIndexSave()
        {
            // An id of -1 marks a bill not yet stored, so the header is inserted with Draft set to
            // true; any other id updates the existing draft.
            if (overFlowBillEntity.BillNumberId == -1)//草稿 插入语句
            {
                var returnValue = 0;
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@BillDate", overFlowBillEntity.BillDate);
                    parameters.Add("@BillCode", overFlowBillEntity.BillCode);
                    parameters.Add("@BillType", overFlowBillEntity.BillType);
                    // On insert the bill's own EID and Maker are written, while the update branch
                    // instead records the session user as Reviser.
                    parameters.Add("@EID", overFlowBillEntity.EID);
                    parameters.Add("@KInID", overFlowBillEntity.KInID);
                    parameters.Add("@KOutID", overFlowBillEntity.KOutID);
                    parameters.Add("@DID", overFlowBillEntity.DID);
                    parameters.Add("@SID", overFlowBillEntity.SID);
                    parameters.Add("@Maker", overFlowBillEntity.Maker);
                    parameters.Add("@TotalMoney", overFlowBillEntity.TotalMoney);
                    parameters.Add("@TotalQty", overFlowBillEntity.TotalQty);
                    parameters.Add("@Period", overFlowBillEntity.Period);
                    parameters.Add("@Explain", overFlowBillEntity.Explain);
                    parameters.Add("@Comment", overFlowBillEntity.Comment);
                    parameters.Add("@Draft", true);
                    parameters.Add("@IfAudit", overFlowBillEntity.IfAudit);
                    parameters.Add("@ImportType", overFlowBillEntity.ImportType);
                    parameters.Add("@ATID", overFlowBillEntity.ATID);
                    parameters.Add("@IfCargo", overFlowBillEntity.IfCargo);
                    // The procedure returns the new bill id through this output parameter.
                    parameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    DbContext.Execute("Gp_InsertStockIndex", parameters, commandType: CommandType.StoredProcedure);
                    returnValue = parameters.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    this.Logger.Error(ex);
                    // SQL errors of severity class 16 that carry a message pass their text
                    // straight to the user; any other failure gets a generic message.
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
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // A negative return is reported with its code, so -2 becomes "创建单据索引失败，请确认后重试！
                // -2".
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {returnValue}");
                }
                // Zero and positive values are accepted, and the new id is written back onto the
                // shared entity; later steps and the audit mapping read it from there.
                overFlowBillEntity.BillNumberId = returnValue;
            }
            else//更新语句
            {
                var returnValue = 0;
                var strMessage = string.Empty;
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@BillNumberId", overFlowBillEntity.BillNumberId);
                    parameters.Add("@BillDate", overFlowBillEntity.BillDate);
                    parameters.Add("@BillCode", overFlowBillEntity.BillCode);
                    parameters.Add("@BillType", overFlowBillEntity.BillType);
                    parameters.Add("@EID", overFlowBillEntity.EID);
                    parameters.Add("@KInID", overFlowBillEntity.KInID);
                    parameters.Add("@KOutID", overFlowBillEntity.KOutID);
                    parameters.Add("@DID", overFlowBillEntity.DID);
                    parameters.Add("@SID", overFlowBillEntity.SID);
                    parameters.Add("@Reviser", SessionManager.EID);
                    parameters.Add("@TotalMoney", overFlowBillEntity.TotalMoney);
                    parameters.Add("@TotalQty", overFlowBillEntity.TotalQty);
                    parameters.Add("@Period", overFlowBillEntity.Period);
                    parameters.Add("@Explain", overFlowBillEntity.Explain);
                    parameters.Add("@Comment", overFlowBillEntity.Comment);
                    parameters.Add("@IfAudit", overFlowBillEntity.IfAudit);
                    parameters.Add("@ImportType", overFlowBillEntity.ImportType);
                    parameters.Add("@ATID", overFlowBillEntity.ATID);
                    parameters.Add("@IfCargo", overFlowBillEntity.IfCargo);
                    // The update reports its outcome through a return code and a message, though
                    // only the code is checked below.
                    parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    DbContext.Execute("Gp_UpdateStockIndex", parameters, commandType: CommandType.StoredProcedure);
                    returnValue = parameters.Get<int>("@intReturn");
                    strMessage = parameters.Get<string>("@strMsg");
                }
                catch (SqlException ex)
                {
                    this.Logger.Error(ex);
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
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
                if (returnValue < 0)
                {
                    // A return of -1 gets the specific invalid-or-deleted-draft message; any other
                    // negative value gets the generic text with its code.
                    BillHandleResultException.ThrowError(returnValue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {returnValue}");
                }
            }
        }
        #endregion

        #region 保存单据明细
        /// <summary>
        /// 处理单据明细
        /// </summary>
        private void BillDetailDTSave()
        {
            // Each name becomes a column with the default string type, so every value assigned
            // below is stored as text in a table passed as @details.
            var singleColumns = new string[] { "BillNumberID", "PID", "Remarks", "InputCostPrice", "GoodsCostOrder", "GoodsNumber", "ProduceDate", "ValidDate", "GoodsCostPrice", "IsInputCostPrice", "SID", "Qty", "Price", "Total", "IsBaseUnitID", "UID", "MUID", "MQty", "MUnitRate", "MUnitMsg", "MPrice", "FloatUID", "FloatUnitRate", "FloatUnitMsg", "FloatQty", "CargoID", "ItemID", "ShowOrder", "Draft", "IsIni", "RedWord", "KID", "ifWX" };
            // The counter starts at 1 and is shared: each detail's serials are tagged with the
            // same value that becomes that row's ShowOrder before the increment.
            var showOrder = 1;
            DataTable dataDetails = new System.Data.DataTable();
            var serialNoList = new List<SerialEntity>();//序列号列表
            foreach (var singleColumn in singleColumns)
            {
                dataDetails.Columns.Add(singleColumn);
            }
            foreach (var detailEntity in overFlowBillEntity.Details)
            {
                #region 序列号处理
                //处理序列号
                BaseUtil.AppendSerialToTable(serialNoList, detailEntity.Serial, detailEntity.Remarks1, detailEntity.Remarks2, this.overFlowBillEntity.BillNumberId, showOrder);
                #endregion
                #region  构造单据明细的DataRow
                DataRow dataRow = dataDetails.NewRow();
                // By now BillIndexSave has set the id, so a new draft's rows carry the id it was
                // just given.
                dataRow["BillNumberID"] = this.overFlowBillEntity.BillNumberId;
                dataRow["PID"] = detailEntity.PID;
                dataRow["Remarks"] = detailEntity.Remarks;
                dataRow["InputCostPrice"] = detailEntity.InputCostPrice;
                dataRow["GoodsCostOrder"] = detailEntity.GoodsCostOrder;
                dataRow["GoodsNumber"] = detailEntity.GoodsNumber;
                dataRow["ProduceDate"] = detailEntity.ProduceDate;
                dataRow["ValidDate"] = detailEntity.ValidDate;
                // The cost price takes the line price when Costing is 3, or when Costing is 4 and
                // the line's CostingMethod is 3; in every other case it is -1. For example,
                // Costing 4 with CostingMethod 2 stores -1.
                dataRow["GoodsCostPrice"] = UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && detailEntity.CostingMethod == 3) ? detailEntity.Price : -1;
                dataRow["IsInputCostPrice"] = detailEntity.IsInputCostPrice;

                //明细的SID，如果明细明细SID为0，那么就使用主表的SID（往往是明细明细为0，都是联动仓库带出来的）
                dataRow["SID"] = detailEntity.SID == 0 ? this.overFlowBillEntity.SID : detailEntity.SID;
                dataRow["Qty"] = detailEntity.Qty;
                dataRow["Price"] = detailEntity.Price;
                dataRow["Total"] = detailEntity.Total;
                // The flag is 1 when the line's MUID equals its UID, and 0 otherwise.
                dataRow["IsBaseUnitID"] = detailEntity.MUID == detailEntity.UID ? 1 : 0;
                dataRow["UID"] = detailEntity.UID;
                dataRow["MUID"] = detailEntity.MUID;
                dataRow["MQty"] = detailEntity.MQty;
                dataRow["MUnitRate"] = detailEntity.MUnitRate;
                dataRow["MUnitMsg"] = detailEntity.MUnitMsg;
                dataRow["MPrice"] = detailEntity.MPrice;
                dataRow["FloatUID"] = detailEntity.FloatUID;
                dataRow["FloatUnitRate"] = detailEntity.FloatUnitRate;
                dataRow["FloatUnitMsg"] = detailEntity.FloatUnitMsg;
                dataRow["FloatQty"] = detailEntity.FloatQty;
                dataRow["CargoID"] = detailEntity.CargoID;
                dataRow["ItemID"] = detailEntity.ItemID;
                // The post-increment gives the first detail 1, the second 2, and so on, in the
                // order of Details.
                dataRow["ShowOrder"] = showOrder++;
                // Detail rows are always written as draft, matching the draft header from
                // BillIndexSave.
                dataRow["Draft"] = true;
                dataRow["IsIni"] = detailEntity.IsIni;
                dataRow["RedWord"] = detailEntity.RedWord;
                dataRow["KID"] = detailEntity.KID;
                // The line's IfRepair value is stored under the column name ifWX.
                dataRow["ifWX"] = detailEntity.IfRepair;
                dataDetails.Rows.Add(dataRow);
                #endregion
            }
            #region 调用创建单据明细的存储过程
            try
            {
                var dbParameters = new SqlDbParameters();
                dbParameters.Add("@details", dataDetails);
                // The serial list is converted to a table so it travels with the details in one
                // procedure call.
                dbParameters.Add("@Serials", serialNoList.ToDataTable());
                // Rows and serials are written in one procedure call, inside the caller's
                // transaction.
                DbContext.Execute("GP_InsertOverFlowBillDT", dbParameters, commandType: CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                this.Logger.Error(ex);
                // As with the header, SQL errors of severity class 16 that carry a message pass
                // their text through; any other SQL failure gets the generic detail message.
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
                this.Logger.Error(ex);
                // Non-SQL failures are logged and reported with the same generic detail message,
                // which Save or Pass then rolls back.
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
            #endregion

        }
        #endregion
    }
}
