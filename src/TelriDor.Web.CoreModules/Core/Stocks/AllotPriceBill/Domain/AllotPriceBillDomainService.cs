/*
 * Saves, posts, loads and imports stock price-adjustment bills by calling stored procedures
 * through a database context, wrapping save and post work in a transaction and consulting a bill
 * auditing provider before and after. Save and Pass first read the bill's audit status in a
 * short-lived context and refuse bills under audit, then open a second context held in the
 * IDbContext property and run SaveCore (and, for Pass, PassCore) inside its transaction. SaveCore
 * writes the header through BillIndexSave before BillDetailDTSave writes the lines, because a new
 * bill only gets its BillNumberId from the header insert. The working bill and context live in
 * instance properties that each public entry point overwrites, and the private helpers read
 * whatever the latest call stored. Errors raised as BillHandleResultException roll the transaction
 * back and come back as a result object, while other exceptions roll back and are rethrown.
 */
using AutoMapper;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Stocks.AllotPriceBill.Validation;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Languages;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotPriceBill.Domain
{
    /// <summary>
    /// Marked with ITransientDependency; because each public method stores its bill and its context
    /// in instance properties, one instance handles one bill at a time.
    /// </summary>
    public class AllotPriceBillDomainService : IAllotPriceBillDomainService, ITransientDependency
    {
        /// <summary>
        /// 上下文
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 调价单实体
        /// </summary>
        protected AllotPriceBillEntity allotPriceBillEntity { get; set; }

        /// <summary>
        /// 数据库上下文工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 业务基础服务
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 业务验证
        /// </summary>
        protected IAllotPriceBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 日志实例
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Only the context factory is injected; the auditing provider and logger come from
        /// IocInstance, and BaseUtil and Validator are rebuilt around the current context inside
        /// SaveCore and PassCore.
        /// </summary>
        public AllotPriceBillDomainService(IDbContextFactory dbContextFacotry)
        {
            // Each Create() call below yields its own context: status checks, the audit-flag
            // update in Save and the loads each use one that is separate from the transactional
            // context kept in IDbContext.
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 保存调价单
        /// </summary>
        public BillHandleResult Save(AllotPriceBillEntity entity)
        {
            // A null bill is rejected before any database work. The entity is kept in
            // allotPriceBillEntity because SaveCore and its helpers read it from there, and
            // BillIndexSave writes a new BillNumberId back onto this same object.
            if (entity == null)
            {
                throw new NullReferenceException("AllotPriceBillEntity");
            }
            allotPriceBillEntity = entity;

            // The provider is resolved per call and used twice: to read the current audit status
            // here, and after the save to verify audit rules and possibly mark the bill as needing
            // no audit.
            var auditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            var billStatus = IfAuditStatus.OriginalDraft;

            #region 前置条件验证

            using (var ctx = DbContextFacotry.Create())
            {
                var queryStatus = new QueryBillStatusDto()
                {
                    BillnumberID = allotPriceBillEntity.BillNumberId,
                    BillType = allotPriceBillEntity.BillType
                };
                // The looked-up status is copied onto the entity so that BillIndexSave stores it
                // as @IfAudit.
                billStatus = auditingProvider.QueryBillStatus(ctx, queryStatus);
                allotPriceBillEntity.IfAudit = billStatus;
                // A turned-down or NoNeedAudit bill is stored as an original draft again when it
                // is edited; billStatus itself keeps the looked-up value for the checks that
                // follow.
                if (billStatus == IfAuditStatus.TurnDown || billStatus == IfAuditStatus.NoNeedAudit)
                {
                    allotPriceBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                // Bills waiting for or under audit cannot be saved; the result names the bill by
                // BillCode and nothing is written.
                if (billStatus == IfAuditStatus.Auditing || billStatus == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = allotPriceBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", allotPriceBillEntity.BillCode)
                    };
                }
                // Unlike Pass, Save also refuses a bill whose audit already passed.
                if (billStatus == IfAuditStatus.AuditedPass)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = allotPriceBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", allotPriceBillEntity.BillCode)
                    };
                }
            }

            #endregion

            // The new context is kept in the IDbContext property so SaveCore and every helper it
            // calls share one transaction; the using block disposes it when the save ends, while
            // the property still refers to it.
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    SaveCore();
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Business failures raised during SaveCore are undone and returned as their
                    // own result, so the caller receives the message instead of an exception.
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other failure also undoes the whole save before propagating.
                    IDbContext.Rollback();
                    throw ex;
                }
            }

            #region 单据审核

            // Audit rules run only after the save has committed, so a new bill already has its
            // BillNumberId and every branch below leaves the saved draft in place. The mapping
            // copies header and detail members into the audit parameter types by matching names.
            var mapToCfg = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<AllotPriceBillEntity, AuditingReasonParams>();
                configExpression.CreateMap<AllotPriceBillDetailEntity, AuditingReasonDetailsParams>();
            });
            var reasonParams = mapToCfg.CreateMapper().Map<AuditingReasonParams>(allotPriceBillEntity);
            // The two custom-column members are assigned explicitly after mapping, overriding
            // whatever the mapper produced for them.
            reasonParams.UserDefineIndex = allotPriceBillEntity.UserDefineIndex;
            reasonParams.UserDefineDetail = allotPriceBillEntity.UserDefineDetail;
            var verifyResult = auditingProvider.Verify(reasonParams);
            // 规则判断-修改草稿单据/不保存
            if (verifyResult.Result(AuditingResult.Error))
            {
                // A rule error comes back as an error result; the draft written above stays
                // committed.
                var auditResult = new BillHandleResult()
                {
                    BillNumberid = allotPriceBillEntity.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = verifyResult.Msg
                };
                return auditResult;
            }
            // 规则判断-无需草稿单据/保存
            else if (verifyResult.Result(AuditingResult.WithAuditConfirm))
            {
                // The rules ask for confirmation: the result is a success whose MetaData carries
                // the verifier's message for the caller, and the audit flag is left as saved.
                var auditResult = new BillHandleResult()
                {
                    BillNumberid = allotPriceBillEntity.BillNumberId,
                    State = BillHandleState.Success,
                    Type = MsgType.WithAuditConfirm,
                    MetaData = verifyResult.Msg,
                    Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                };
                return auditResult;
            }
            else
            {
                // 规则判断-不保存提交
                if (verifyResult.Result(AuditingResult.NotMatchConditions)
                    || verifyResult.Result(AuditingResult.Success)
                    )
                {
                    // When no rule applies or the rules pass, the bill is marked NoNeedAudit in a
                    // separate context outside the save transaction. Any other verifier outcome
                    // skips this update but still reports success below.
                    using (var ctx = DbContextFacotry.Create())
                    {
                        var updateDto = new BillAuditUpdateDto()
                        {
                            BillnumberID = allotPriceBillEntity.BillNumberId,
                            BillType = allotPriceBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        auditingProvider.UpdateBillIfAudit(ctx, updateDto);
                    }
                }
                var auditResult = new BillHandleResult()
                {
                    BillNumberid = allotPriceBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                };
                return auditResult;
            }

            #endregion
        }

        /// <summary>
        /// 过账调价单
        /// </summary>
        public BillHandleResult Pass(AllotPriceBillEntity entity)
        {
            // Same null guard and entity hand-off as Save; the status read below decides whether
            // audit rules run at all.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            allotPriceBillEntity = entity;

            // Starts as OriginalDraft and is replaced by the looked-up status; an AuditedPass
            // value later skips audit verification.
            var codeIsDraft = IfAuditStatus.OriginalDraft;//是否草稿
            var auditingProvider = IocInstance.Resolve<IBillAuditingProvider>();

            #region 前置条件验证

            using (var ctx = DbContextFacotry.Create())
            {
                var queryStatus = new QueryBillStatusDto()
                {
                    BillnumberID = allotPriceBillEntity.BillNumberId,
                    BillType = allotPriceBillEntity.BillType
                };
                codeIsDraft = auditingProvider.QueryBillStatus(ctx, queryStatus);
                allotPriceBillEntity.IfAudit = codeIsDraft;
                // As in Save, turned-down and NoNeedAudit bills are written back as original
                // drafts if SaveCore runs below.
                if (codeIsDraft == IfAuditStatus.TurnDown || codeIsDraft == IfAuditStatus.NoNeedAudit)
                {
                    allotPriceBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                // Only waiting or auditing bills are refused here; an already approved bill may
                // still be posted.
                if (codeIsDraft == IfAuditStatus.Auditing || codeIsDraft == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = allotPriceBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", allotPriceBillEntity.BillCode)
                    };
                }
            }

            #endregion

            // One transaction covers the optional re-save, the audit check, the audit-flag update
            // and the posting, so a failure at any step rolls all of them back together.
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    // The bill is re-saved only when one of these LimitSetting flags is on;
                    // otherwise PassCore posts what is already stored under the entity's
                    // BillNumberId.
                    if (LimitSetting.LIMIT_PRICE_ALLOT_BILL || LimitSetting.LIMIT_PRICE_ALLOT_MODIFY)
                    {
                        SaveCore();
                    }
                    // An already approved bill skips the audit rules and goes straight to
                    // PassCore.
                    if (codeIsDraft != IfAuditStatus.AuditedPass)
                    {
                        #region 单据审核

                        var mapToCfg = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<AllotPriceBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<AllotPriceBillDetailEntity, AuditingReasonDetailsParams>();
                        });
                        var reasonParams = mapToCfg.CreateMapper().Map<AuditingReasonParams>(allotPriceBillEntity);
                        reasonParams.UserDefineIndex = allotPriceBillEntity.UserDefineIndex;
                        reasonParams.UserDefineDetail = allotPriceBillEntity.UserDefineDetail;
                        var verifyResult = auditingProvider.Verify(reasonParams);
                        if (verifyResult.Result(AuditingResult.Error))
                        {
                            // Thrown rather than returned so the catch below rolls back the
                            // transaction, including any re-save done above.
                            throw new BillHandleResultException(new BillHandleResult
                            {
                                BillNumberid = allotPriceBillEntity.BillNumberId,
                                Message = verifyResult.Msg,
                                Type = MsgType.WithError
                            });
                        }
                        else if (verifyResult.Result(AuditingResult.WithAuditConfirm))
                        {
                            // 过账事务提交
                            IDbContext.Commit();

                            // After the commit, which keeps a re-save, the method returns without
                            // posting: the bill waits for audit confirmation and PassCore is not
                            // called.
                            var auditResult = new BillHandleResult()
                            {
                                BillNumberid = allotPriceBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = verifyResult.Msg,
                                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                            };
                            return auditResult;
                        }

                        // Reached when the verifier reported neither Error nor WithAuditConfirm;
                        // unlike Save, the NoNeedAudit flag is written inside the posting
                        // transaction, so it is undone if PassCore fails.
                        var updateDto = new BillAuditUpdateDto()
                        {
                            BillnumberID = allotPriceBillEntity.BillNumberId,
                            BillType = allotPriceBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        auditingProvider.UpdateBillIfAudit(IDbContext, updateDto);

                        #endregion
                    }
                    // Posting runs last, after the audit flag update; its ThrowError failures
                    // reach the catch below and become the returned result.
                    PassCore();
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // The rollback covers the re-save and the flag update too, so a failed post
                    // leaves the stored bill as it was before this call.
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    throw ex;
                }
            }

            #region 过账核心

            // Reached only after the transaction committed with PassCore completed.
            var passResult = new BillHandleResult()
            {
                BillNumberid = allotPriceBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
            };
            return passResult;

            #endregion
        }

        /// <summary>
        /// 保存核心
        /// </summary>
        private void SaveCore()
        {
            // Both helpers are rebuilt around the current IDbContext, so they join whichever
            // transaction Save, Pass or ImportBill opened. Steps run in a fixed order: validation,
            // header, details, attachments, quantity handling, custom columns, then the optional
            // seed and virtual-stock check; the header goes first because it assigns a new bill's
            // BillNumberId, which every later step passes on.
            BaseUtil = new BaseDomainService(IDbContext);
            Validator = new AllotPriceBillDomainValidator(IDbContext, allotPriceBillEntity);

            //操作前验证
            Validator.ProcessValidation(true, false);

            //单据索引保存
            BillIndexSave();
            //单据明细保存
            BillDetailDTSave();
            //附件保存
            BaseUtil.SaveAnnex(allotPriceBillEntity.BillType, allotPriceBillEntity.FileIDList, allotPriceBillEntity.BillNumberId);
            //草稿未过账
            BaseUtil.BillDealQTY(false, allotPriceBillEntity.BillNumberId, allotPriceBillEntity.BillType);
            //单据自定义列保存
            BaseUtil.CustomColumnsSave(allotPriceBillEntity.BillNumberId, (int)allotPriceBillEntity.BillType,
             allotPriceBillEntity.UserDefineIndex, allotPriceBillEntity.UserDefineDetail);
            //保存单据种子
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // The seed is stored at save time only when BillCodeCreateTime is "0"; PassCore
                // stores it for "2", and any other value stores it in neither method. The
                // virtual-stock check that follows runs after all rows are written and is skipped
                // when ImImport is set.
                BaseUtil.SaveSeed(allotPriceBillEntity.BillNumberId, allotPriceBillEntity.BillDate, allotPriceBillEntity.BillType, allotPriceBillEntity.BillCode);//不在过账时保存编号种子
            }
            //校验虚拟库存
            if (!allotPriceBillEntity.ImImport)
                Validator.ValidateVirtualStockAfterSave();
        }

        /// <summary>
        /// 过账核心
        /// </summary>
        private void PassCore()
        {
            // 校验重新实例化
            Validator = new AllotPriceBillDomainValidator(IDbContext, allotPriceBillEntity);

            //单据前置验证
            Validator.PassProcessValidation();

            //过账
            BaseUtil = new BaseDomainService(IDbContext);

            // PassCore first rebuilds the validator and runs PassProcessValidation, and recreates
            // BaseUtil on the current transaction. nReturn and strMsg keep 0 and empty unless the
            // procedure call completes.
            int nReturn = 0;
            string strMsg = string.Empty;
            try
            {
                // GP_Post_Stock runs inside the open transaction with the session user as poster
                // and reports its outcome through the @intReturn and @strMsg output parameters.
                SqlDbParameters prams = new SqlDbParameters();
                prams.Add("@Poster", SessionManager.EID);
                prams.Add("@intBillNumberID", allotPriceBillEntity.BillNumberId);
                prams.Add("@intBillType", (int)allotPriceBillEntity.BillType);
                prams.Add("@intReturn", 0, System.Data.DbType.Int32, ParameterDirection.Output);
                prams.Add("@strMsg", string.Empty, System.Data.DbType.String, direction: ParameterDirection.Output);

                IDbContext.Execute("GP_Post_Stock", prams, IDbContext.Transaction, commandType: CommandType.StoredProcedure);

                nReturn = prams.Get<int>("@intReturn");
                strMsg = prams.Get<string>("@strMsg");

            }
            catch (Exception ex)
            {
                // Any exception from the procedure call is wrapped as a PassError bill error,
                // which Pass turns into a result after rollback.
                BillHandleResultException.ThrowError(true, TelriDor.Web.Core.Billings.Exceptions.ErrorType.PassError, ex);
            }

            // A negative return code means the post failed: the procedure's own message is used
            // when it sent one, otherwise a generic text ending with the code, e.g. -3 gives 【-3】.
            if (nReturn < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", nReturn));
            }
            //保存编号种子
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // Seed saved at posting time only under setting "2", and only after the post
                // returned a non-negative code.
                BaseUtil.SaveSeed(allotPriceBillEntity.BillNumberId, allotPriceBillEntity.BillDate, allotPriceBillEntity.BillType, allotPriceBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 调价单索引保存
        /// </summary>
        private void BillIndexSave()
        {
            // BillNumberId -1 marks a bill not yet stored: it is inserted as a draft and receives
            // its id from the procedure; any other id updates the existing header.
            if (allotPriceBillEntity.BillNumberId == -1)//新增
            {
                int nBillNumberId = 0;
                try
                {
                    // The insert records Maker from the entity and forces @Draft to true; @IfAudit
                    // carries the status set in Save or Pass, and @ImportType the value ImportBill
                    // stamps.
                    SqlDbParameters prams = new SqlDbParameters();
                    prams.Add("@BillDate", this.allotPriceBillEntity.BillDate);
                    prams.Add("@BillCode", this.allotPriceBillEntity.BillCode);
                    prams.Add("@BillType", this.allotPriceBillEntity.BillType);
                    prams.Add("@EID", this.allotPriceBillEntity.EID);
                    prams.Add("@AllotAccepterID", this.allotPriceBillEntity.AllotAccepterID);
                    prams.Add("@KInID", this.allotPriceBillEntity.KInID);
                    prams.Add("@KOutID", this.allotPriceBillEntity.KOutID);
                    prams.Add("@DID", this.allotPriceBillEntity.DID);
                    prams.Add("@SID", this.allotPriceBillEntity.SID);
                    prams.Add("@Maker", this.allotPriceBillEntity.Maker);
                    prams.Add("@TotalMoney", this.allotPriceBillEntity.TotalMoney);
                    prams.Add("@TotalQty", this.allotPriceBillEntity.TotalQty);
                    prams.Add("@Period", this.allotPriceBillEntity.Period);
                    prams.Add("@Explain", this.allotPriceBillEntity.Explain);
                    prams.Add("@Comment", this.allotPriceBillEntity.Comment);
                    prams.Add("@Draft", true);
                    prams.Add("@IfAudit", this.allotPriceBillEntity.IfAudit);
                    prams.Add("@ImportType", this.allotPriceBillEntity.ImportType);
                    prams.Add("@ATID", this.allotPriceBillEntity.ATID);
                    prams.Add("@IfCargo", this.allotPriceBillEntity.IfCargo);
                    prams.Add("@PrePriceNum", this.allotPriceBillEntity.PrePriceNum);
                    prams.Add("@returnValue", 0, System.Data.DbType.Int32, ParameterDirection.Output);
                    IDbContext.Execute("Gp_InsertStockIndex", prams, IDbContext.Transaction, null, CommandType.StoredProcedure);

                    //获取返回值
                    nBillNumberId = prams.Get<int>("@returnValue");
                }
                catch (SqlException dbex)
                {
                    // The original exception is always logged. SQL errors of severity class 16
                    // that carry text show that text to the user; any other SQL failure gets the
                    // generic message.
                    this.Logger.Error(dbex);
                    if (dbex.Class == (byte)16 && !string.IsNullOrEmpty(dbex.Message))
                    {
                        BillHandleResultException.ThrowError(true, dbex.Message);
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

                // A negative id from the procedure counts as failure and its value is appended to
                // the message; zero passes this check.
                if (nBillNumberId < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", nBillNumberId));
                }

                // Writing the id back onto the entity is what lets the detail save, SaveAnnex,
                // BillDealQTY, CustomColumnsSave, SaveSeed and the callers' results use the new
                // bill's number.
                this.allotPriceBillEntity.BillNumberId = nBillNumberId;
            }
            else
            {
                int nReturn = 0;
                string strMsg = string.Empty;

                try
                {
                    // The update records the session user as @Reviser instead of a maker and sends
                    // no @Draft value.
                    SqlDbParameters prams = new SqlDbParameters();
                    prams.Add("@BillNumberId", this.allotPriceBillEntity.BillNumberId);
                    prams.Add("@BillDate", this.allotPriceBillEntity.BillDate);
                    prams.Add("@BillCode", this.allotPriceBillEntity.BillCode);
                    prams.Add("@BillType", this.allotPriceBillEntity.BillType);
                    prams.Add("@EID", this.allotPriceBillEntity.EID);
                    prams.Add("@AllotAccepterID", this.allotPriceBillEntity.AllotAccepterID);
                    prams.Add("@KInID", this.allotPriceBillEntity.KInID);
                    prams.Add("@KOutID", this.allotPriceBillEntity.KOutID);
                    prams.Add("@DID", this.allotPriceBillEntity.DID);
                    prams.Add("@SID", this.allotPriceBillEntity.SID);
                    prams.Add("@Reviser", SessionManager.EID);
                    prams.Add("@TotalMoney", this.allotPriceBillEntity.TotalMoney);
                    prams.Add("@TotalQty", this.allotPriceBillEntity.TotalQty);
                    prams.Add("@Period", this.allotPriceBillEntity.Period);
                    prams.Add("@Explain", this.allotPriceBillEntity.Explain);
                    prams.Add("@Comment", this.allotPriceBillEntity.Comment);
                    prams.Add("@IfAudit", this.allotPriceBillEntity.IfAudit);
                    prams.Add("@ImportType", this.allotPriceBillEntity.ImportType);
                    prams.Add("@ATID", this.allotPriceBillEntity.ATID);
                    prams.Add("@IfCargo", this.allotPriceBillEntity.IfCargo);
                    prams.Add("@PrePriceNum", this.allotPriceBillEntity.PrePriceNum);
                    prams.Add("@intReturn", 0, System.Data.DbType.Int32, ParameterDirection.Output);
                    prams.Add("@strMsg", string.Empty, System.Data.DbType.String, direction: ParameterDirection.Output);

                    IDbContext.Execute("Gp_UpdateStockIndex", prams, IDbContext.Transaction, null, CommandType.StoredProcedure);

                    nReturn = prams.Get<int>("@intReturn");
                    strMsg = prams.Get<string>("@strMsg");
                }
                catch (SqlException dbex)
                {
                    this.Logger.Error(dbex);
                    if (dbex.Class == (byte)16 && !string.IsNullOrEmpty(dbex.Message))
                    {
                        BillHandleResultException.ThrowError(true, dbex.Message);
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
                // A code of -1 gets a dedicated message about an invalid or deleted draft; any
                // other negative code falls through to a message that includes the procedure's
                // @strMsg.
                if (nReturn < 0)
                {
                    BillHandleResultException.ThrowError(nReturn == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    //记录保存失败
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", strMsg));
                }
            }
        }

        /// <summary>
        /// 调价单明细的保存
        /// </summary>
        private void BillDetailDTSave()
        {
            // Each name here is filled per row below, and the finished table is sent as @details.
            // The columns are added without a type, so DataTable gives each the string type and
            // every value is stored as its string form.
            string[] arrColums = {
                                "BillNumberId","Remarks", "PID", "ID", "InputCostPrice", "GoodsCostOrder", "GoodsNumber", "ProduceDate", "ValidDate",
                                 "GoodsCostPrice", "IsInputCostPrice", "SID", "Qty", "ReceiveQty", "RefundQty", "Price", "Total",
                                  "IsBaseUnitID", "UID", "MUID", "MQty", "ReceiveMQty", "RefundMQty", "MUnitRate", "MUnitMsg", "MPrice",
                                   "FloatUID", "FloatUnitRate", "FloatUnitMsg", "FloatQty", "ReceiveFloatQty", "RefundFloatQty", "InCargoID",
                                    "RedWord", "OutCargoID", "ItemID",
                                    "AllotBillNumberID", "AllotBillID",
                                    "ShowOrder", "Draft", "KInID", "KOutID",
                                 };

            DataTable dt = new DataTable();

            // Serial numbers for all lines are gathered into one list and sent alongside the
            // details as @Serials.
            List<SerialEntity> ListSerial = new List<SerialEntity>();

            //添加DatTable的Columns
            foreach (string strColName in arrColums)
            {
                dt.Columns.Add(strColName);
            }
            // One row per detail line; an empty Details list still sends an empty table. Header
            // values (BillNumberId, SID, RedWord, Draft) are repeated on every row, so
            // BillIndexSave must already have set BillNumberId.
            foreach (var item in this.allotPriceBillEntity.Details)
            {
                // Each line's serials are tagged with the bill id and the line's __RowIndex, the
                // same value later written to ShowOrder.
                BaseUtil.AppendSerialToTable(ListSerial, item.Serial, item.Remarks1, item.Remarks2, allotPriceBillEntity.BillNumberId, item.__RowIndex);

                //添加单据明细实体的值
                DataRow dr = dt.NewRow();
                dr["BillNumberId"] = this.allotPriceBillEntity.BillNumberId;
                dr["Remarks"] = item.Remarks;
                dr["PID"] = item.PID;
                dr["ID"] = item.ID;
                dr["InputCostPrice"] = item.InputCostPrice;
                dr["GoodsCostOrder"] = item.GoodsOrder;
                dr["GoodsNumber"] = item.GoodsNumber;
                dr["ProduceDate"] = item.ProduceDate;
                dr["ValidDate"] = item.ValidDate;
                // The line's GoodsCostPrice is kept only when Costing is 3, or Costing is 4 and
                // the line's CostingMethod is 3; otherwise -1 is written. E.g. Costing 4 with
                // CostingMethod 1 writes -1, while Costing 3 writes the line's price whatever its
                // method.
                dr["GoodsCostPrice"] = UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && item.CostingMethod == 3) ? item.GoodsCostPrice : (decimal)-1;
                dr["IsInputCostPrice"] = item.IsInputCostPrice;
                dr["SID"] = this.allotPriceBillEntity.SID;
                dr["Qty"] = item.Qty;
                dr["ReceiveQty"] = item.ReceiveQty;
                dr["RefundQty"] = item.RefundQty;
                dr["Price"] = item.Price;
                dr["Total"] = item.Total;
                // 1 when the line's MUID equals its UID, otherwise 0.
                dr["IsBaseUnitID"] = item.MUID == item.UID ? 1 : 0;
                dr["UID"] = item.UID;
                dr["MUID"] = item.MUID;
                dr["MQty"] = item.MQty;
                dr["ReceiveMQty"] = item.ReceiveMQty;
                dr["RefundMQty"] = item.RefundMQty;
                dr["MUnitRate"] = item.MUnitRate;
                dr["MUnitMsg"] = item.MUnitMsg;
                dr["MPrice"] = item.MPrice;
                dr["FloatUID"] = item.FloatUID;
                dr["FloatUnitRate"] = item.FloatUnitRate;
                dr["FloatUnitMsg"] = item.FloatUnitMsg;
                dr["FloatQty"] = item.FloatQty;
                dr["ReceiveFloatQty"] = item.ReceiveFloatQty;
                dr["RefundFloatQty"] = item.RefundFloatQty;
                dr["InCargoID"] = item.InCargoID;
                dr["RedWord"] = this.allotPriceBillEntity.RedWord;
                dr["OutCargoID"] = item.OutCargoID;
                dr["ItemID"] = item.ItemID;
                dr["AllotBillNumberID"] = item.AllotBillNumberID;
                dr["AllotBillID"] = item.AllotBillID;
                dr["ShowOrder"] = item.__RowIndex;
                dr["Draft"] = this.allotPriceBillEntity.Draft;
                dr["KInID"] = item.KInID;
                dr["KOutID"] = item.KOutID;

                //添加行到DataTable对象中
                dt.Rows.Add(dr);
            }

            // All lines and serials go in one procedure call within the save transaction; errors
            // are logged and mapped the same way as for the header.
            try
            {//保存调价单明细
                SqlDbParameters prams = new SqlDbParameters();
                prams.Add("@details", dt);
                prams.Add("@Serials", ListSerial.ToDataTable());

                IDbContext.Execute("Gp_InsertMoveBjBillDT", prams, IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (SqlException dbex)
            {
                this.Logger.Error(dbex);
                if (dbex.Class == (byte)16 && !string.IsNullOrEmpty(dbex.Message))
                {
                    BillHandleResultException.ThrowError(true, dbex.Message);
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

        /// <summary>
        /// 加载单据
        /// </summary>
        public AllotPriceBillOutputEntity LoadBill(long billNumberID)
        {
            // Reads the header and lines from two draft query procedures using the same
            // @billNumberID; a missing header raises MessageException before the lines are read.
            // The instance created first is replaced by the queried header.
            AllotPriceBillOutputEntity entity = new AllotPriceBillOutputEntity();
            using (var ctx = DbContextFacotry.Create())
            {
                var pair = new
                {
                    @billNumberID = billNumberID
                };
                var masterList = ctx.Query<AllotPriceBillOutputEntity>("[Web_Stat_StockBillIndexDraftQuery]", pair,
                   commandType: CommandType.StoredProcedure);
                var allotPriceBillEntity = masterList.FirstOrDefault();
                if (allotPriceBillEntity == null) throw new MessageException("单据不存在");
                entity = allotPriceBillEntity;
                var details = ctx.Query<AllotPriceBillDetailOutputEntity>("[Web_Stat_AllotPriceBillDetailDraftQuery]", pair,
                   commandType: CommandType.StoredProcedure);
                entity.Details = details.ToList();
            }
            return entity;
        }

        public AllotPriceBillOutputEntity LoadAllotApplyBill(long billNumberID, List<int> OrderIds)
        {
            AllotPriceBillOutputEntity entity = new AllotPriceBillOutputEntity();
            using (var ctx = DbContextFacotry.Create())
            {
                SqlDbParameters prams = new SqlDbParameters();
                prams.Add("@billNumberID", billNumberID);
                var masterList = ctx.Query<AllotPriceBillOutputEntity>("[Web_AllotBillLoadAllotApplyBillIndex]", prams,
                   commandType: CommandType.StoredProcedure);
                var allotPriceBillEntity = masterList.FirstOrDefault();
                entity = allotPriceBillEntity;
                string strIDs = string.Join(",", OrderIds);
                SqlDbParameters prams1 = new SqlDbParameters();
                prams1.Add("@IDs", strIDs);
                var details = ctx.Query<AllotPriceBillDetailOutputEntity>("[Web_AllotBillLoadAllotApplyBillDetail]", prams1,
                   commandType: CommandType.StoredProcedure);
                entity.Details = details.ToList();
            }
            return entity;
        }

        /// <summary>
        /// 导入调价单
        /// </summary>
        /// <param name="entity">调价单实体</param>
        public ResultInfo ImportBill(IDbContext dbContext, AllotPriceBillEntity entity)
        {
            // Runs on the caller's context and joins its transaction, opening one only if none is
            // active; assigning the property lets SaveCore and UpdateBillAuditState use that same
            // context.
            IDbContext = dbContext;
            if (!dbContext.HasBeginTransaction()) dbContext.BeginTransaction();
            var rst = new ResultInfo();

            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            try
            {
                // This ImportType is stamped before saving so BillIndexSave stores it with the
                // header.
                entity.ImportType = -989;
                allotPriceBillEntity = entity;
                SaveCore();
                // Runs after SaveCore so the bill id assigned by a header insert is used for the
                // audit check and the log entry.
                UpdateBillAuditState(dbContext, entity);

                //保存单据操作日志
                RecordBillOperationLog(entity.BillNumberId, (int)entity.BillType, entity.BillCode, entity.BillDate,
                    0, entity.EID, entity.DID, entity.TotalMoney, BillOperationType.BillImport, true);

                rst.Success("");
                // Commits whenever a transaction is active, including one the caller had already
                // begun before this call.
                if (dbContext.HasBeginTransaction()) dbContext.Commit();
                return rst;
            }
            catch (BillHandleResultException ex)
            {
                // A message containing the system's prompt to generate a new bill code is replaced
                // by a plain duplicate-code error for the importer.
                string msg = ex.HandleResult.Message;
                //遇到单号提示则返回报错
                if (msg.IndexOf("是否由系统自动生成新的单据编号？") > -1)
                {
                    msg = "单据编号重复，导入失败！";
                }
                // Only bill errors are caught here; other exceptions propagate to the caller with
                // the transaction still open.
                if (dbContext.HasBeginTransaction()) dbContext.Rollback();
                rst.Error(msg);
                return rst;
            }
        }

        /// <summary>
        /// Calls GP_BillAuditCheck for the bill against Bill_StockIndex. It executes on the
        /// IDbContext property but takes the transaction from dbContext, so the two must be the
        /// same context, as ImportBill ensures.
        /// </summary>
        public void UpdateBillAuditState(IDbContext dbContext, AllotPriceBillEntity entity)
        {
            SqlDbParameters prames = new SqlDbParameters();
            prames.Add("@BillNumberId", entity.BillNumberId);
            prames.Add("@BillType", (int)entity.BillType);
            prames.Add("@DID", entity.DID);
            prames.Add("@TableName", "Bill_StockIndex");
            IDbContext.Execute("GP_BillAuditCheck", prames, dbContext.Transaction,
                        commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// 记录单据日志
        /// </summary>
        public void RecordBillOperationLog(long BillNumberID, int BillType, string BillCode, string BillDate,
            int bid, int eid, int did, decimal ntotalmoney, BillOperationType type, bool draft)
        {
            // Logging is skipped entirely when no BillOperationLogExecute action resolves or it
            // reports it should not write.
            var exec = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
            if (exec == null || !exec.IsWrite("BillOperationLogExecute")) return;

            // Keys are lowercase names; the operator is always the session user, recorded
            // separately from the eid argument.
            IHashObject outInfo = new HashObject();
            outInfo.Add("billnumberid", BillNumberID);
            outInfo.Add("billtype", BillType);
            outInfo.Add("billcode", BillCode);
            outInfo.Add("billdate", BillDate);
            outInfo.Add("bid", bid);
            outInfo.Add("eid", eid);
            outInfo.Add("did", did);
            outInfo.Add("ntotalmoney", ntotalmoney);
            outInfo.Add("operationtype", type);
            outInfo.Add("operateeid", SessionManager.EID);
            outInfo.Add("draft", draft);
            outInfo.Add("ip", GetIP());

            LogWrite.BillOperation(outInfo);
        }

        /// <summary>
        /// Returns null outside an HTTP request, otherwise the first non-empty value of
        /// X-Forwarded-For, then REMOTE_ADDR, then UserHostAddress.
        /// </summary>
        private string GetIP()
        {
            string Result;
            if (HttpContext.Current == null) return null;

            var currReques = HttpContext.Current.Request;
            if (currReques != null)
            {
                string ip = currReques.ServerVariables["HTTP_X_FORWARDED_FOR"];
                if (string.IsNullOrEmpty(ip))
                {
                    //没有经过代理  ->   返回访问者的ip
                    ip = currReques.ServerVariables["REMOTE_ADDR"];
                }

                if (string.IsNullOrEmpty(ip))
                {
                    ip = currReques.UserHostAddress;
                }
                //判断提取出来的字符串ip是否合法  
                string pattern = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
                if (!string.IsNullOrEmpty(ip) && System.Text.RegularExpressions.Regex.IsMatch(ip, pattern))
                {
                    Result = ip;
                }
                else Result = "127.0.0.1";
            }
            else
            {
                Result = null;
            }
            return Result;
        }
    }
}
