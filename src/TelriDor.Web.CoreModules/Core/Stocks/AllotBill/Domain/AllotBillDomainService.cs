/*
 * Saves, posts, loads and imports stock allot bills, doing all database work through stored
 * procedures. Save and Pass first read the bill's audit status in a short-lived context and stop
 * if the bill is under audit (Save also stops if it is already approved). They then open a
 * transactional context stored in the IDbContext property and run SaveCore, and Pass also runs
 * PassCore, which calls the posting procedure. An auditing provider decides whether the bill must
 * wait for approval: Save asks it after the commit, Pass asks it inside the transaction.
 * BillHandleResultException roll back and come back as results; other exceptions roll back and are
 * rethrown.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Languages;
using JalviTec.ORM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Config;
using Galbenia.Web.Script;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Domain
{
    /// <summary>
    /// Carries per-call state in its properties (entity, context, validator, helper). Every public
    /// entry point overwrites that state, and the private steps read it rather than taking
    /// parameters.
    /// </summary>
    public class AllotBillDomainService : IAllotBillDomainService, ITransientDependency
    {
        #region 属性
        /// <summary>
        /// 数据访问层上下文对象
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 实体
        /// </summary>
        protected AllotBillEntity allotBillEntity { get; set; }

        /// <summary>
        /// Written to by the catch blocks of BillIndexSave and BillDetailDTSave before they turn a
        /// database error into a bill error.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 数据访问层上下文工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry
        {
            // Set only by the constructor. Save, Pass and both Load methods create each of their
            // contexts from it; ImportBill uses the context its caller passes instead.
            get;
        }

        /// <summary>
        /// 数据层支持类
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Rebuilt in SaveCore and PassCore from the current context and entity, so it never
        /// carries over between calls.
        /// </summary>
        protected IAllotBillDomainValidator Validator { get; set; }


        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContextFacotry"></param>
        public AllotBillDomainService(IDbContextFactory dbContextFacotry)
        {
            // Only the factory is injected. The context, entity, validator and helper are assigned
            // while a call runs.
            this.DbContextFacotry = dbContextFacotry;
        }

        #region IAllotBillDomainService 成员
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="entity">实体</param>
        /// <returns></returns>
        public BillHandleResult Save(AllotBillEntity entity)
        {
            // A null entity fails before any context is opened or any state is changed.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            this.allotBillEntity = entity;
            // The auditing provider is resolved by an empty name and is used both for the status
            // check and for the approval check after saving.
            var auditingService = IocInstance.Resolve<IBillAuditingProvider>("");

            #region 防止审核中编辑
            //判断单据审核状态是否是通过或者审核中
            //审核中不允许编辑
            //审核通过不允许编辑
            //其它状态可以编辑
            using (var dbContext = this.DbContextFacotry.Create())
            {
                // The status check runs in its own context before the save transaction begins, so
                // it reads the status that is already committed.
                QueryBillStatusDto queryParams = new QueryBillStatusDto()
                {
                    BillnumberID = this.allotBillEntity.BillNumberId,
                    BillType = this.allotBillEntity.BillType
                };
                IfAuditStatus ifAudit = auditingService.QueryBillStatus(dbContext, queryParams);
                // The stored status is copied onto the entity, and BillIndexSave later writes it.
                // NoNeedAudit and TurnDown are rewritten to OriginalDraft, so a bill saved again
                // goes back to draft status.
                this.allotBillEntity.IfAudit = ifAudit;
                //这里自动更新，已经判断过单据状态，单据状态只有保存和【审核中】，如果是审核中的直接将状态改为保存
                if (ifAudit == IfAuditStatus.NoNeedAudit
                    || ifAudit == IfAuditStatus.TurnDown)
                {
                    this.allotBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                // A bill waiting for audit or under audit is refused with an error result, and
                // nothing is written.
                if (ifAudit == IfAuditStatus.Auditing
                    || ifAudit == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = this.allotBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", this.allotBillEntity.BillCode)
                    };
                }
                // An approved bill cannot be saved again. Pass does not refuse this status and
                // instead skips its own audit check.
                if (ifAudit == IfAuditStatus.AuditedPass)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = this.allotBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", this.allotBillEntity.BillCode)
                    };
                }
            }
            #endregion
            // The using statement assigns the IDbContext property, which SaveCore and every helper
            // it calls read. This assignment must happen before SaveCore, and after the block the
            // property still refers to the disposed context.
            using (this.IDbContext = DbContextFacotry.Create())
            {
                // Every procedure called by SaveCore passes IDbContext.Transaction, so the index,
                // details, attachments, custom columns and code seed are committed or rolled back
                // together.
                this.IDbContext.BeginTransaction();
                try
                {
                    //验证纠正
                    this.SaveCore();
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // BillHandleResultException is how the validators and ThrowError report bill
                    // problems. The writes are undone and the carried result is returned to the
                    // caller.
                    this.IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other failure also undoes the writes and then propagates to the caller.
                    this.IDbContext.Rollback();
                    throw ex;
                }             
            }
            #region 是否提交审核
            // The approval check runs only after the commit. So even when Verify reports an error,
            // the bill stays saved and only the returned result reports the error.
            var config = new AutoMapper.MapperConfiguration(configExpression =>
            {
                // Maps the header onto the audit parameters, and the second map covers the detail
                // lines.
                configExpression.CreateMap<AllotBillEntity, AuditingReasonParams>();
                configExpression.CreateMap<AllotBillDetailEntity, AuditingReasonDetailsParams>();
            });
            var mapper = config.CreateMapper();
            //转换类型
            AuditingReasonParams auditParams = mapper.Map<AuditingReasonParams>(this.allotBillEntity);
            // Both user-defined fields are copied explicitly after mapping, so Verify sees the
            // entity's values whatever the map does with them.
            auditParams.UserDefineIndex = this.allotBillEntity.UserDefineIndex;
            auditParams.UserDefineDetail = this.allotBillEntity.UserDefineDetail;
            AuditingVerifyResult auditResult = auditingService.Verify(auditParams);

            // An error from the verifier is returned with its message as the result text.
            if (auditResult.Result(AuditingResult.Error))
            {
                return new BillHandleResult()
                {
                    BillNumberid = allotBillEntity.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = auditResult.Msg
                };
            }
            //暂时无权限审核，转入保存未审核状态，
            else if (auditResult.Result(AuditingResult.WithAuditConfirm))
            {
                // When approval is needed, the result is a success with type WithAuditConfirm, and
                // the verifier's message goes in MetaData. The audit status is not updated here,
                // so the index keeps the status that BillIndexSave wrote.
                return new BillHandleResult()
                {
                    BillNumberid = allotBillEntity.BillNumberId,
                    State = BillHandleState.Success,
                    Type = MsgType.WithAuditConfirm,
                    MetaData = auditResult.Msg,
                    Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                };
            }
            else
            {
                // Only NotMatchConditions or Success marks the bill NoNeedAudit. The update runs
                // in a new context with no transaction started here, so it is separate from the
                // committed save. Any other verifier result leaves the status as saved.
                if (auditResult.Result(AuditingResult.NotMatchConditions)
                    || auditResult.Result(AuditingResult.Success))
                {
                    using (var dbContext = DbContextFacotry.Create())
                    {
                        BillAuditUpdateDto dt = new BillAuditUpdateDto()
                        {
                            BillnumberID = this.allotBillEntity.BillNumberId,
                            BillType = this.allotBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        auditingService.UpdateBillIfAudit(dbContext, dt);
                    }
                }
            }

            // Reached for NotMatchConditions, Success and any other verifier result that is not
            // Error or WithAuditConfirm.
            return new BillHandleResult()
            {
                BillNumberid = this.allotBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
            #endregion
        }
        /// <summary>
        /// Posts a bill. After the status check, one transaction covers the optional save, the
        /// audit check, the status update and PassCore. The whole posting is undone when any step
        /// throws, unlike Save, which commits before its audit check.
        /// </summary>
        public BillHandleResult Pass(AllotBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            this.allotBillEntity = entity;

            // Starts as OriginalDraft and is overwritten by the status query. Its raw value,
            // before any rewrite to draft, later decides whether the audit check is skipped.
            IfAuditStatus ifAudit = IfAuditStatus.OriginalDraft;

            //检查是否有过账权限
            var auditingService = IocInstance.Resolve<IBillAuditingProvider>("");

            #region 防止审核中编辑
            QueryBillStatusDto queryParams;
            using (var dbContext = this.DbContextFacotry.Create())
            {
                queryParams = new QueryBillStatusDto()
                {
                    BillnumberID = this.allotBillEntity.BillNumberId,
                    BillType = this.allotBillEntity.BillType
                };
                // Same status query and rewrite as in Save, again in a separate context.
                ifAudit = auditingService.QueryBillStatus(dbContext, queryParams);
                this.allotBillEntity.IfAudit = ifAudit;
                //这里自动更新，已经判断过单据状态，单据状态只有保存和【审核中】，如果是审核中的直接将状态改为保存
                if (ifAudit == IfAuditStatus.NoNeedAudit
                    || ifAudit == IfAuditStatus.TurnDown)
                {
                    this.allotBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                // Refuses only the statuses for waiting and under audit. An approved bill goes on
                // to posting.
                if (ifAudit == IfAuditStatus.Auditing
                    || ifAudit == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = this.allotBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", this.allotBillEntity.BillCode)
                    };
                }
            }
            #endregion
            using (this.IDbContext = DbContextFacotry.Create())
            {
                this.IDbContext.BeginTransaction();
                // SaveCore runs only when one of the two LimitSetting flags is set. When both are
                // off, the entity's edits are not written, and PassCore posts whatever is already
                // stored under BillNumberId.
                try
                {

                    //验证纠正                           
                    if (LimitSetting.LIMIT_ALLOT_BILL || LimitSetting.LIMIT_ALLOT_MODIFY)
                    {
                        //验证纠正
                        this.SaveCore();
                    }

                    //因为是保存到审核，不需要纠正
                    if (!(ifAudit == IfAuditStatus.AuditedPass))
                    {
                        #region 过账前的判断是否有权限继续过账，不通过直接返回单据不通过
                        // The audit check runs for every status except AuditedPass. This compares
                        // the raw queried status, so a TurnDown or NoNeedAudit bill is checked
                        // again.
                        var config = new AutoMapper.MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<AllotBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<AllotBillDetailEntity, AuditingReasonDetailsParams>();

                        });
                        var mapper = config.CreateMapper();
                        //转换类型
                        AuditingReasonParams auditParams = mapper.Map<AuditingReasonParams>(this.allotBillEntity);
                        auditParams.UserDefineIndex = this.allotBillEntity.UserDefineIndex;
                        auditParams.UserDefineDetail = this.allotBillEntity.UserDefineDetail;
                        AuditingVerifyResult auditResult = auditingService.Verify(auditParams);
                        if (auditResult.Result(AuditingResult.Error))
                        {
                            // Throwing here, instead of returning, lets the catch below roll back
                            // the SaveCore writes before the error result goes back.
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = this.allotBillEntity.BillNumberId,
                                Message = auditResult.Msg,
                                Type = MsgType.WithError
                            });
                        }
                        //保存的
                        if (auditResult.Result(AuditingResult.WithAuditConfirm))
                        {
                            // When approval is needed, the saved changes are committed without
                            // posting, and a save-success result with WithAuditConfirm is
                            // returned. PassCore is not run.
                            this.IDbContext.Commit();
                            return new BillHandleResult()
                            {
                                BillNumberid = this.allotBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = auditResult.Msg,
                                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                            };
                        }
                        BillAuditUpdateDto dt = new BillAuditUpdateDto()
                        {
                            BillnumberID = this.allotBillEntity.BillNumberId,
                            BillType = this.allotBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        // This status update uses the transaction's own context, so it is rolled
                        // back if PassCore fails.
                        auditingService.UpdateBillIfAudit(IDbContext, dt);
                        #endregion
                    }
                    // Posting comes last, after the bill rows and the audit status are in place
                    // inside the same transaction.
                    this.PassCore();
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    this.IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    this.IDbContext.Rollback();
                    throw ex;
                }                
            }

            // Returned only after PassCore and the commit succeed.
            return new BillHandleResult()
            {
                BillNumberid = this.allotBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// Reads one bill header and its detail lines in a single context. Both procedures receive
        /// the same parameter collection, which holds only the bill number.
        /// </summary>
        public AllotBillOutputEntity LoadBill(long billNumberID)
        {
            AllotBillOutputEntity result = new AllotBillOutputEntity();

            using (var dbContext = this.DbContextFacotry.Create())
            {
                var dbParms = new SqlDbParameters() {
                    { "@billNumberID", billNumberID }
                };

                // Only the first header row is used. When there is none, a MessageException is
                // thrown and the details are not read.
                var outputEntity = dbContext.Query<AllotBillOutputEntity>("[Web_Stat_StockBillIndexDraftQuery]", dbParms, commandType: CommandType.StoredProcedure).FirstOrDefault();
                if (outputEntity == null)
                    throw new MessageException("单据不存在");
                result = outputEntity;

                // The lines are attached to the header object that was read, so the result holds
                // the header and its lines together.
                var outputDetailEntity = dbContext.Query<AllotBillDetailOutputEntity>("[Web_Stat_AllotBillDetailDraftQuery]", dbParms, commandType: CommandType.StoredProcedure).ToList();
                result.Details = outputDetailEntity;
            }

            return result;
        }
        /// <summary>
        /// Builds a bill from an apply document: the header is read by bill number, and the lines
        /// are read by a separate list of ids.
        /// </summary>
        public AllotBillOutputEntity LoadAllotApplyBill(long billNumberID, List<int> OrderIds)
        {
            AllotBillOutputEntity result = new AllotBillOutputEntity();

            using (var dbContext = this.DbContextFacotry.Create())
            {
                var dbParms = new SqlDbParameters() {
                    { "@billNumberID", billNumberID }
                };

                var outputEntity = dbContext.Query<AllotBillOutputEntity>("[Web_AllotBillLoadAllotApplyBillIndex]", dbParms, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // The header row is taken as it comes back, with no check for an empty result.
                result = outputEntity;

                // The ids are joined with commas, so [3, 7, 12] becomes "3,7,12". An empty list
                // sends an empty string.
                string IDs = string.Join(",", OrderIds);
                var dbParms2 = new SqlDbParameters() {
                    { "@IDs", IDs }
                };
                var outputDetailEntity = dbContext.Query<AllotBillDetailOutputEntity>("[Web_AllotBillLoadAllotApplyBillDetail]", dbParms2, commandType: CommandType.StoredProcedure).ToList();
                result.Details = outputDetailEntity;
            }

            return result;
        }
        #endregion

        #region 方法
        /// <summary>
        /// 保存核心过程
        /// </summary>
        private void SaveCore()
        {
            // The helper is built on the transactional context, so attachment, quantity,
            // custom-column and seed writes share the save transaction.
            this.BaseUtil = new BaseDomainService(IDbContext);

            // 验证（该方法会自动更新数据库最新值到实体）
            this.Validator = new AllotBillDomainValidator(IDbContext, allotBillEntity);
            // Validation comes before any write, so a validation failure leaves nothing to undo.
            this.Validator.ProcessValidation(true, false);

            #region 更新单据

            // The index is saved first because, for a new bill, BillIndexSave replaces
            // BillNumberId -1 with the id it creates. The detail rows, attachments, processed
            // quantities, custom columns and seed all use that id.
            this.BillIndexSave();
            this.BillDetailDTSave();
            this.BaseUtil.SaveAnnex(this.allotBillEntity.BillType, this.allotBillEntity.FileIDList, this.allotBillEntity.BillNumberId);
            // The first argument is false here. The call runs after the details are written, so
            // the totals it builds come from the lines just saved.
            this.BaseUtil.BillDealQTY(false, this.allotBillEntity.BillNumberId, this.allotBillEntity.BillType);// 汇总单据处理数量（比如订单，入库过账时需要用到）
            this.BaseUtil.CustomColumnsSave(this.allotBillEntity.BillNumberId, (int)this.allotBillEntity.BillType, this.allotBillEntity.UserDefineIndex, this.allotBillEntity.UserDefineDetail);
            #endregion 更新单据

            #region 
            // With setting "0" the code seed is recorded on save, and with "2" PassCore records it
            // on posting. For any other value neither method records it.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                this.BaseUtil.SaveSeed(this.allotBillEntity.BillNumberId, this.allotBillEntity.BillDate, this.allotBillEntity.BillType, this.allotBillEntity.BillCode);

            }
            #endregion

            // 单据过账前调用，写单据才能获取当前仓库相关的虚拟数量
            if (!this.allotBillEntity.IsImport)
            {
                // Runs after the rows are written because the virtual stock check reads the stored
                // bill. Imported bills skip it.
                this.Validator.ValidateVirtualStockAfterSave();
            }
        }
        /// <summary>
        /// 过账前的关键过程
        /// </summary>
        private void PassCore()
        {
            // 验证（该方法会自动更新数据库最新值到实体）
            this.Validator = new AllotBillDomainValidator(IDbContext, allotBillEntity);
            // Posting validation runs on the same transactional context, before the posting
            // procedure is called.
            this.Validator.PassProcessValidation();
            this.BaseUtil = new BaseDomainService(IDbContext);

            int ret = 0;
            string stRetMsg = string.Empty;
            try
            {
                // The poster is the session user, not the bill's maker. The procedure reports its
                // outcome through @intReturn and @strMsg.
                var dbParms = new SqlDbParameters() {
                    { "@Poster", SessionManager.EID },
                    { "@intBillNumberID", allotBillEntity.BillNumberId },
                    { "@intBillType", (int)allotBillEntity.BillType },
                    { "@intReturn", 0, System.Data.DbType.Int32, ParameterDirection.Output },
                    { "@strMsg",string.Empty, System.Data.DbType.String, ParameterDirection.Output },
                };
                
                IDbContext.Execute("GP_Post_Stock", dbParms, IDbContext.Transaction, commandType: CommandType.StoredProcedure);

                ret = dbParms.Get<int>("@intReturn");
                stRetMsg = dbParms.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the call becomes a PassError BillHandleResultException, so
                // Pass rolls back and returns it as a result.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }
            // A negative return code is a failure. The first ThrowError uses whether a message
            // came back as its condition, so a returned message is preferred. Otherwise the second
            // call, with true, reports the code, so -3 reads as the generic text ending in 【-3】.
            if (ret < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(stRetMsg), stRetMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", ret));
            }

            // With setting "2" the seed is recorded only once posting has succeeded, inside the
            // same transaction.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                this.BaseUtil.SaveSeed(allotBillEntity.BillNumberId, allotBillEntity.BillDate, allotBillEntity.BillType, allotBillEntity.BillCode);
            }
        }

        /// <summary>
        /// 单据索引保存存储过程

        /// </summary>
        private void BillIndexSave()
        {
            // BillNumberId -1 marks a new bill. The insert records the maker, always sets Draft to
            // true, and the procedure's return value becomes the new id.
            if (allotBillEntity.BillNumberId == -1)
            {
                int ret = 0;
                try
                {
                    var dbParms = new SqlDbParameters() {
                        { "@BillDate", allotBillEntity.BillDate },
                        { "@BillCode", allotBillEntity.BillCode },
                        { "@BillType", allotBillEntity.BillType },
                        { "@EID", allotBillEntity.EID },
                        { "@AllotAccepterID", allotBillEntity.AllotAccepterID },
                        { "@KInID", allotBillEntity.KInID },
                        { "@KOutID", allotBillEntity.KOutID },
                        { "@DID", allotBillEntity.DID },
                        { "@SID", allotBillEntity.SID },
                        { "@Maker", allotBillEntity.Maker },
                        { "@TotalMoney", allotBillEntity.TotalMoney },
                        { "@TotalQty", allotBillEntity.TotalQty },
                        { "@Period", allotBillEntity.Period },
                        { "@Explain", allotBillEntity.Explain },
                        { "@Comment", allotBillEntity.Comment },
                        { "@Draft", true },
                        { "@IfAudit", allotBillEntity.IfAudit },
                        { "@ImportType", allotBillEntity.ImportType },
                        { "@ATID", allotBillEntity.ATID },
                        { "@IfCargo", allotBillEntity.IfCargo },
                        { "@PrePriceNum", allotBillEntity.PrePriceNum },
                        { "@returnValue",0, System.Data.DbType.Int32, ParameterDirection.Output },
                    };

                    IDbContext.Execute("Gp_InsertStockIndex",dbParms, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    // The output value is read only after Execute returns. If Execute throws, ret
                    // stays 0, but the catch blocks throw first.
                    ret = dbParms.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    this.Logger.Error(ex);
                    // A SQL error of severity 16 with a message is shown to the user as it stands.
                    // Any other SQL error, or any non-SQL error, gets a generic message, and every
                    // one is logged first.
                    if (ex.Class == 16 && !String.IsNullOrEmpty(ex.Message))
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
                // A negative return is reported with its code, for example "... -2".
                if (ret < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", ret));
                }
                // The entity now holds the real id, which every later step of SaveCore uses.
                allotBillEntity.BillNumberId = ret;
            }
            else
            {
                // For an existing bill the session user is sent as reviser. This call sends no
                // Draft parameter and reports its outcome through @intReturn and @strMsg.
                int ret = 0;
                string stRetMsg = string.Empty;
                try
                {
                    var dbParms = new SqlDbParameters() {
                        { "@BillNumberId", allotBillEntity.BillNumberId },
                        { "@BillDate", allotBillEntity.BillDate},
                        { "@BillCode", allotBillEntity.BillCode },
                        { "@BillType", allotBillEntity.BillType },
                        { "@EID", allotBillEntity.EID },
                        { "@AllotAccepterID", allotBillEntity.AllotAccepterID },
                        { "@KInID", allotBillEntity.KInID },
                        { "@KOutID", allotBillEntity.KOutID },
                        { "@DID", allotBillEntity.DID },
                        { "@SID", allotBillEntity.SID },
                        { "@Reviser", SessionManager.EID },
                        { "@TotalMoney", allotBillEntity.TotalMoney },
                        { "@TotalQty", allotBillEntity.TotalQty },
                        { "@Period", allotBillEntity.Period },
                        { "@Explain", allotBillEntity.Explain },
                        { "@Comment", allotBillEntity.Comment },
                        { "@IfAudit", allotBillEntity.IfAudit },
                        { "@ImportType", allotBillEntity.ImportType },
                        { "@ATID", allotBillEntity.ATID },
                        { "@IfCargo", allotBillEntity.IfCargo },
                        { "@PrePriceNum", allotBillEntity.PrePriceNum },
                        { "@intReturn",0, System.Data.DbType.Int32, ParameterDirection.Output },
                        { "@strMsg",string.Empty, System.Data.DbType.String, ParameterDirection.Output },
                    };

                    IDbContext.Execute("Gp_UpdateStockIndex",dbParms, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    ret = dbParms.Get<int>("@intReturn");
                    stRetMsg = dbParms.Get<string>("@strMsg");
                }
                catch (SqlException ex)
                {
                    this.Logger.Error(ex);
                    // Same severity-16 rule as for the insert.
                    if (ex.Class == 16 && !String.IsNullOrEmpty(ex.Message))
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
                // A return of -1 gets its own message for a draft that is invalid or deleted. Any
                // other negative value reports the procedure's message.
                if (ret < 0)
                {
                    BillHandleResultException.ThrowError(ret == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", stRetMsg));
                }
            }
        }

        /// <summary>
        /// 单据明细保存存储过程
        /// </summary>
        private void BillDetailDTSave()
        {
            // The table carries these 44 columns in this order. Columns added by name alone are
            // typed as string, so every value below is stored in its string form.
            string[] fields = new string[] {
                "BillNumberId",        "Remarks",             "PID",                 "ID",
                "InputCostPrice",      "GoodsOrder",          "GoodsNumber",         "ProduceDate",
                "ValidDate",           "GoodsCostPrice",          "IsInputCostPrice",    "SID",
                "Qty",                 "ReceiveQty",          "RefundQty",           "Price",
                "Total",               "IsBaseUnitID",        "UID",                 "MUID",
                "MQty",                "ReceiveMQty",         "RefundMQty",          "MUnitRate",
                "MUnitMsg",            "MPrice",              "FloatUID",            "FloatUnitRate",
                "FloatUnitMsg",        "FloatQty",            "ReceiveFloatQty",     "RefundFloatQty",
                "InCargoID",           "RedWord",             "OutCargoID",          "ItemID",
                "AllotBillNumberID",   "AllotBillID",         "ShowOrder",           "Draft",
                "KInID",               "KOutID",              "CostPrice",           "CostTotal"
            };
            DataTable dt = new DataTable();
            List<SerialEntity> serials = new List<SerialEntity>();
            foreach (string f in fields)
            {
                dt.Columns.Add(f);
            }
            // Builds one row for each detail line. BillNumberId, SID, RedWord and Draft come from
            // the header, so all rows agree on them.
            foreach (AllotBillDetailEntity  bd in allotBillEntity.Details)
            {
                // Serial entries for the line are gathered with the same row index that becomes
                // ShowOrder, so serials and lines can be matched.
                this.BaseUtil.AppendSerialToTable(serials, bd.Serial, bd.Remarks1, bd.Remarks2, allotBillEntity.BillNumberId, bd.__RowIndex);

                DataRow dr = dt.NewRow();
                dr["BillNumberId"] = this.allotBillEntity.BillNumberId;
                dr["Remarks"] = bd.Remarks;
                dr["PID"] = bd.PID;
                dr["ID"] = bd.ID;
                dr["InputCostPrice"] = bd.InputCostPrice;
                dr["GoodsOrder"] = bd.GoodsOrder;
                dr["GoodsNumber"] = bd.GoodsNumber;
                dr["ProduceDate"] = bd.ProduceDate;
                dr["ValidDate"] = bd.ValidDate;
                // The goods cost price is kept only under specified (batch) costing, or under each product's own method when the
                // line itself uses it. In all other cases -1 is sent.
                dr["GoodsCostPrice"] = (UserConfigSetting.Costing == (int)Models.CostType.Specified
                    || (UserConfigSetting.Costing == (int)Models.CostType.PTypeCost && bd.CostingMethod == (int)Models.CostType.Specified)) ? bd.GoodsCostPrice : -1;
                dr["IsInputCostPrice"] = bd.IsInputCostPrice;
                dr["SID"] = this.allotBillEntity.SID;
                dr["Qty"] = bd.Qty;
                dr["ReceiveQty"] = bd.ReceiveQty;
                dr["RefundQty"] = bd.RefundQty;
                dr["Price"] = bd.Price;
                dr["Total"] = bd.Total;
                // Set to 1 when the line's MUID equals its UID, so MUID 5 with UID 5 gives 1 and
                // MUID 5 with UID 2 gives 0.
                dr["IsBaseUnitID"] = bd.MUID == bd.UID ? 1 : 0;
                dr["UID"] = bd.UID;
                dr["MUID"] = bd.MUID;
                dr["MQty"] = bd.MQty;
                dr["ReceiveMQty"] = bd.ReceiveMQty;
                dr["RefundMQty"] = bd.RefundMQty;
                dr["MUnitRate"] = bd.MUnitRate;
                dr["MUnitMsg"] = bd.MUnitMsg;
                dr["MPrice"] = bd.MPrice;
                dr["FloatUID"] = bd.FloatUID;
                dr["FloatUnitRate"] = bd.FloatUnitRate;
                dr["FloatUnitMsg"] = bd.FloatUnitMsg;
                dr["FloatQty"] = bd.FloatQty;
                dr["ReceiveFloatQty"] = bd.ReceiveFloatQty;
                dr["RefundFloatQty"] = bd.RefundFloatQty;
                dr["InCargoID"] = bd.InCargoID;
                dr["RedWord"] = this.allotBillEntity.RedWord;
                dr["OutCargoID"] = bd.OutCargoID;
                dr["ItemID"] = bd.ItemID;
                dr["AllotBillNumberID"] = bd.AllotBillNumberID;
                dr["AllotBillID"] = bd.AllotBillID;
                // The line's row index is stored as ShowOrder, which keeps the order the lines had
                // on entry.
                dr["ShowOrder"] = bd.__RowIndex;
                dr["Draft"] = this.allotBillEntity.Draft;
                dr["KInID"] = bd.KInID;
                dr["KOutID"] = bd.KOutID;
                dr["CostPrice"] = bd.CostPrice;
                dr["CostTotal"] = bd.CostTotal;
                
                dt.Rows.Add(dr);
            }
            try
            {
                // The lines and the serials go to the procedure in one call. With no details, a
                // table with columns but no rows is still sent.
                var dbParms = new SqlDbParameters() {
                    { "@details", dt },
                    { "@Serials", serials.ToDataTable() }
                };
                IDbContext.Execute("Gp_InsertMoveBillDT", dbParms, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                this.Logger.Error(ex);
                // Same severity-16 rule as the index save. Any other error becomes a generic
                // detail-save failure.
                if (ex.Class == 16 && !String.IsNullOrEmpty(ex.Message))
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
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        #region 导入单据
        /// <summary>
        /// 导入保存
        /// </summary>
        public ResultInfo ImportBill(IDbContext dbContext, AllotBillEntity entity)
        {
            // Works on the caller's context and starts a transaction only if none is open. It
            // commits or rolls back whenever one is open, including one the caller started.
            this.IDbContext = dbContext;
            if (!dbContext.HasBeginTransaction())
                dbContext.BeginTransaction();
            ResultInfo result = new ResultInfo();
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            try
            {
                // ImportType is set before SaveCore, so BillIndexSave writes it into the bill
                // index.
                entity.ImportType = -989;
                this.allotBillEntity = entity;

                this.SaveCore();

                //修改单据状态
                UpdateBillAuditState(dbContext, entity);

                // The import is logged with bid 0 and draft true, inside the same transaction.
                RecordBillOperationLog(entity.BillNumberId, (int)entity.BillType, entity.BillCode, entity.BillDate, 0, entity.EID, entity.DID, entity.TotalMoney, BillOperationType.BillImport, true);


                result.Success("");
                if (dbContext.HasBeginTransaction())
                    dbContext.Commit();
                return result;
            }
            catch (BillHandleResultException ex)
            {
                string msg = ex.HandleResult.Message;
                // A message asking whether to generate a new bill code is replaced by a fixed
                // duplicate-code import failure message.
                if (msg.IndexOf("是否由系统自动生成新的单据编号？") > -1)
                {
                    msg = "单据编号重复，导入失败！";
                }
                if (dbContext.HasBeginTransaction())
                    dbContext.Rollback();
                result.Error(msg);
                return result;
            }
        }

        /// <summary>
        /// 调用存储过程修改BillStatus字段
        /// </summary>
        /// <param name="entity"></param>
        public void UpdateBillAuditState(IDbContext dbContext, AllotBillEntity entity)
        {
            // Runs on the caller's context and transaction against the Bill_StockIndex table,
            // identifying the bill by id, type and DID.
            var dbParms = new SqlDbParameters() {
                { "@BillNumberId", entity.BillNumberId },
                { "@BillType", (int)entity.BillType },
                { "@DID", entity.DID },
                { "@TableName", "Bill_StockIndex" }
            };
            //调用存储过程
            dbContext.Execute("GP_BillAuditCheck", dbParms, dbContext.Transaction, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="BillType"></param>
        /// <param name="BillCode"></param>
        /// <param name="BillDate"></param>
        /// <param name="bid"></param>
        /// <param name="eid"></param>
        /// <param name="did"></param>
        /// <param name="ntotalmoney"></param>
        /// <param name="type"></param>
        /// <param name="draft"></param>
        public void RecordBillOperationLog(long BillNumberID, int BillType, string BillCode, string BillDate,
            int bid, int eid, int did, decimal ntotalmoney, BillOperationType type, bool draft)
        {
            // The action logger is resolved by name. The entry is written only when it resolves
            // and reports that this log is enabled.
            var logger = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
            if (logger != null && logger.IsWrite("BillOperationLogExecute"))
            {
                IHashObject parms = new HashObject();

                parms.Add("billnumberid", BillNumberID);
                parms.Add("billtype", BillType);
                parms.Add("billcode", BillCode);
                parms.Add("billdate", BillDate);
                parms.Add("bid", bid);
                parms.Add("eid", eid);
                parms.Add("did", did);
                parms.Add("ntotalmoney", ntotalmoney);
                parms.Add("operationtype", type);
                // operateeid is the session user, while eid is the employee passed in from the
                // bill.
                parms.Add("operateeid", SessionManager.EID);
                parms.Add("draft", draft);
                // The address comes from GetIP, which can be null outside an HTTP request.
                parms.Add("ip", GetIP());

                LogWrite.BillOperation(parms);
            }

        }

        private string GetIP()
        {
            // Returns null when there is no current HTTP request, for example when called from a
            // background job.
            if (System.Web.HttpContext.Current == null) return null;
            System.Web.HttpRequest Request = System.Web.HttpContext.Current.Request;
            if (Request == null) return null;

            // The forwarded-for header is tried first, then REMOTE_ADDR, then UserHostAddress, and
            // the first non-empty value is kept.
            string cip = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (String.IsNullOrEmpty(cip))
                cip = Request.ServerVariables["REMOTE_ADDR"];
            if (String.IsNullOrEmpty(cip))
                cip = Request.UserHostAddress;

            // The value must be a single dotted IPv4 address with each part from 0 to 255. A
            // forwarded header listing two addresses separated by a comma, or an IPv6 address,
            // fails the match and is replaced by 127.0.0.1.
            string pattern = "^((2[0-4]\\d|25[0-5]|[01]?\\d\\d?)\\.){3}(2[0-4]\\d|25[0-5]|[01]?\\d\\d?)$";//判断是否是IP格式
            if (!String.IsNullOrEmpty(cip) && System.Text.RegularExpressions.Regex.IsMatch(cip, pattern))
            {
                return cip;
            }
            else
                return "127.0.0.1";
        }

        #endregion
        #endregion
    }
}
