/*
 * Saves, posts and loads service-fee reduction bills by calling stored procedures through contexts
 * made by the injected factory. Save and Pass first read the bill's audit status in a short-lived
 * context. They then open a transactional context held in the IDbContext property and run
 * SaveCore, and for Pass also PassCore, inside it. On failure they roll back, and a
 * BillHandleResultException becomes the returned result. SaveCore writes the header with
 * BillIndexSave before the details with BillDetailDTSave, because a new bill (BillNumberId -1)
 * only gets its real id from the header insert. The entity, context, helper and validator live in
 * properties set per call, so two overlapping calls on one instance would share them.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeReduceBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeReduceBill.Domain
{
    /// <summary>
    /// 服务费减免
    /// </summary>
    public class ProcessingFeeReduceBillDomainService : IProcessingFeeReduceBillDomainService, ITransientDependency
    {
        #region 接口

        /// <summary>
        /// 实体
        /// </summary>
        protected ProcessingFeeReduceBillEntity ProcessingFeeReduceBillEntity { get; set; }

        /// <summary>
        /// 数据库上下文工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// <see cref="IDbContext"/>
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// base
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// 验证
        /// </summary>        
        protected IProcessingFeeReduceBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 日志
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        #endregion

        #region Constructor

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="dbContextFacotry"></param>
        public ProcessingFeeReduceBillDomainService(IDbContextFactory dbContextFacotry)
        {
            // Only the factory is injected. The context, helper and validator are created per call
            // in Save, Pass, SaveCore and PassCore, and Logger defaults to the container's log.
            DbContextFacotry = dbContextFacotry;
        }

        #endregion

        #region 公有方法

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(ProcessingFeeReduceBillEntity entity)
        {
            // A null entity is rejected up front because every later step reads it through the
            // ProcessingFeeReduceBillEntity property.
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }
            // Stored in a property so that SaveCore, BillIndexSave and BillDetailDTSave, which
            // take no arguments, all work on this same object; BillIndexSave writes a new bill's
            // BillNumberId back into it.
            this.ProcessingFeeReduceBillEntity = entity;
            // Resolved from the container on each call; the same provider serves the status lookup
            // before saving and the verification after it.
            var billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            // Default for initial (IsIni) bills, which skip the status lookup below; a non-initial
            // bill replaces this with its stored status.
            this.ProcessingFeeReduceBillEntity.IfAudit = IfAuditStatus.NoNeedAudit;
            if (!this.ProcessingFeeReduceBillEntity.IsIni)
            {
                // The status lookup uses its own context, separate from the save transaction
                // opened later.
                using (var dbContext = DbContextFacotry.Create())
                {
                    var queryBillStatusDto = new QueryBillStatusDto
                    {
                        BillnumberID = ProcessingFeeReduceBillEntity.BillNumberId,
                        BillType = ProcessingFeeReduceBillEntity.BillType,
                    };
                    // The provider reads the stored audit status by bill id and type. It is copied
                    // to the entity so that BillIndexSave sends it as @IfAudit.
                    var ifAudit = billAuditingProvider.QueryBillStatus(dbContext, queryBillStatusDto);
                    this.ProcessingFeeReduceBillEntity.IfAudit = ifAudit;
                    // A bill that needed no audit or was turned down is saved back as an original
                    // draft, so its header goes out with that IfAudit value.
                    if (ifAudit == IfAuditStatus.NoNeedAudit || ifAudit == IfAuditStatus.TurnDown)
                    {
                        this.ProcessingFeeReduceBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                    }
                    // A bill under audit or waiting for audit cannot be saved, and returning here
                    // leaves the database untouched.
                    if (ifAudit == IfAuditStatus.Auditing || ifAudit == IfAuditStatus.WaitAudit)
                    {
                        return new BillHandleResult
                        {
                            BillNumberid = ProcessingFeeReduceBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = $"编号为：{ProcessingFeeReduceBillEntity.BillCode}的单据目前正在审核，不允许此操作！",
                        };
                    }
                    // Approved bills are also locked against saving, whereas Pass lets this status
                    // through to posting without re-verifying.
                    if (ifAudit == IfAuditStatus.AuditedPass)
                    {
                        return new BillHandleResult
                        {
                            BillNumberid = ProcessingFeeReduceBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = $"编号为：{ProcessingFeeReduceBillEntity.BillCode}的单据已经审核通过，不允许此操作！",
                        };
                    }
                }
            }
            // Assigning the new context to the IDbContext property is what lets SaveCore and the
            // helpers it builds share this connection and transaction; the using block disposes it
            // at the end.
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
                    // A BillHandleResultException carries a ready-made result, so the whole save
                    // is undone and that result is returned instead of propagating.
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    // Any other failure also undoes the whole transaction and is rethrown to the
                    // caller.
                    IDbContext.Rollback();
                    throw;
                }
            }            
            // Audit verification runs only for non-initial bills and only after the commit above,
            // so every result below describes a bill that is already stored.
            if (!ProcessingFeeReduceBillEntity.IsIni)
            {
                // AutoMapper copies the matching header and detail members into
                // AuditingReasonParams; the user-defined index and detail values are then copied
                // by hand.
                var mapper = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<ProcessingFeeReduceBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<ProcessingFeeReduceBillDetailEntity, AuditingReasonDetailsParams>();
                }).CreateMapper();
                var auditingReasonParams = mapper.Map<AuditingReasonParams>(this.ProcessingFeeReduceBillEntity);
                auditingReasonParams.UserDefineIndex = this.ProcessingFeeReduceBillEntity.UserDefineIndex;
                auditingReasonParams.UserDefineDetail = this.ProcessingFeeReduceBillEntity.UserDefineDetail;
                var auditingVerifyResult = billAuditingProvider.Verify(auditingReasonParams);
                // An Error from verification is reported as an error result, while the saved data
                // stays committed.
                if (auditingVerifyResult.Result(AuditingResult.Error))
                {
                    return new BillHandleResult
                    {
                        BillNumberid = ProcessingFeeReduceBillEntity.BillNumberId,
                        State = BillHandleState.Error,
                        Type = MsgType.WithError,
                        Message = auditingVerifyResult.Msg
                    };
                }
                // WithAuditConfirm is a success whose MetaData carries the provider's message,
                // next to the normal saved message.
                if (auditingVerifyResult.Result(AuditingResult.WithAuditConfirm))
                {
                    return new BillHandleResult
                    {
                        BillNumberid = ProcessingFeeReduceBillEntity.BillNumberId,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = auditingVerifyResult.Msg,
                        Message = $"编号为：{entity.BillCode}的单据保存成功！"
                    };
                }
                // When no audit rule is set or none matches, the stored status is reset to
                // NoNeedAudit in a fresh context outside the committed transaction; any other
                // verification result leaves the status as saved.
                if (auditingVerifyResult.Result(AuditingResult.NotSet) || auditingVerifyResult.Result(AuditingResult.NotMatchConditions))
                {
                    using (var dbContext = DbContextFacotry.Create())
                    {
                        var billAuditUpdateDto = new BillAuditUpdateDto
                        {
                            BillnumberID = ProcessingFeeReduceBillEntity.BillNumberId,
                            BillType = ProcessingFeeReduceBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit,
                        };
                        billAuditingProvider.UpdateBillIfAudit(dbContext, billAuditUpdateDto);
                    }
                }
            }
            // Reached by initial bills, by non-initial bills after the status reset, and by any
            // verification result not handled above.
            return new BillHandleResult
            {
                BillNumberid = ProcessingFeeReduceBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据保存成功！"
            };
        }

        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Pass(ProcessingFeeReduceBillEntity entity)
        {
            // A null entity is rejected for the same reason as in Save.
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }
            this.ProcessingFeeReduceBillEntity = entity;
            // Starts as OriginalDraft but is always replaced by the queried status; unlike Save,
            // Pass looks the status up even for initial bills.
            IfAuditStatus auditStatus = IfAuditStatus.OriginalDraft;
            var billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            using (var dbContext = DbContextFacotry.Create())
            {
                var queryBillStatusDto = new QueryBillStatusDto
                {
                    BillnumberID = ProcessingFeeReduceBillEntity.BillNumberId,
                    BillType = ProcessingFeeReduceBillEntity.BillType,
                };
                auditStatus = billAuditingProvider.QueryBillStatus(dbContext, queryBillStatusDto);
                this.ProcessingFeeReduceBillEntity.IfAudit = auditStatus;
                // Same remapping as in Save: bills that needed no audit or were turned down go
                // forward as original drafts.
                if (auditStatus == IfAuditStatus.NoNeedAudit || auditStatus == IfAuditStatus.TurnDown)
                {
                    this.ProcessingFeeReduceBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                // Only bills under audit or waiting for audit are refused here; an approved bill
                // carries on to posting.
                if (auditStatus == IfAuditStatus.Auditing || auditStatus == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult
                    {
                        BillNumberid = ProcessingFeeReduceBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = $"编号为：{ProcessingFeeReduceBillEntity.BillCode}的单据目前正在审核，不允许此操作！",
                    };
                }
            }
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    // The bill is re-saved inside the posting transaction only when either limit
                    // setting is on; otherwise the stored draft is posted as it is.
                    if (LimitSetting.LIMIT_PAY_ADD_BILL || LimitSetting.LIMIT_PAY_ADD_MODIFY)
                    {
                        SaveCore();
                    }
                    // An approved bill skips verification and the status update and goes straight
                    // to PassCore.
                    if (auditStatus != IfAuditStatus.AuditedPass)
                    {
                        var mapper = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<ProcessingFeeReduceBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<ProcessingFeeReduceBillDetailEntity, AuditingReasonDetailsParams>();
                        }).CreateMapper();
                        var auditingReasonParams = mapper.Map<AuditingReasonParams>(this.ProcessingFeeReduceBillEntity);

                        auditingReasonParams.UserDefineIndex = this.ProcessingFeeReduceBillEntity.UserDefineIndex;
                        auditingReasonParams.UserDefineDetail = this.ProcessingFeeReduceBillEntity.UserDefineDetail;
                        var auditingVerifyResult = billAuditingProvider.Verify(auditingReasonParams);
                        if (auditingVerifyResult.Result(AuditingResult.Error))
                        {
                            // Thrown rather than returned, so that the catch below rolls back any
                            // SaveCore work before returning this result.
                            throw new BillHandleResultException(new BillHandleResult
                            {
                                BillNumberid = ProcessingFeeReduceBillEntity.BillNumberId,
                                Message = auditingVerifyResult.Msg,
                                Type = MsgType.WithError,
                            });
                        }
                        // Audit confirmation commits any re-saved data and returns without
                        // posting, so PassCore never runs on this path.
                        if (auditingVerifyResult.Result(AuditingResult.WithAuditConfirm))
                        {
                            IDbContext.Commit();
                            return new BillHandleResult
                            {
                                BillNumberid = ProcessingFeeReduceBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = auditingVerifyResult.Msg,
                                Message = $"编号为：{entity.BillCode}的单据保存成功！"
                            };
                        }
                        // Every other verification result, not only NotSet or NotMatchConditions
                        // as in Save, marks the bill NoNeedAudit. Here the update joins the
                        // posting transaction, so a later posting failure undoes it.
                        var billAuditUpdateDto = new BillAuditUpdateDto
                        {
                            BillnumberID = ProcessingFeeReduceBillEntity.BillNumberId,
                            BillType = ProcessingFeeReduceBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit,
                        };
                        billAuditingProvider.UpdateBillIfAudit(IDbContext, billAuditUpdateDto);
                    }

                    // Posting runs last in the same transaction, after the re-save and status
                    // change it follows.
                    PassCore();
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Rollback covers the re-save, the status update and the posting together.
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    IDbContext.Rollback();
                    throw;
                }
            }
            // Returned only after PassCore and the commit have both completed without an
            // exception.
            return new BillHandleResult
            {
                BillNumberid = ProcessingFeeReduceBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据过账成功！",
            };
        }

        /// <summary>
        /// 装载单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public ProcessingFeeReduceBillOutputEntity LoadBill(long billNumberID)
        {
            ProcessingFeeReduceBillOutputEntity entity = new ProcessingFeeReduceBillOutputEntity();
            using (var dbContext = DbContextFacotry.Create())
            {

                var parameters = new SqlDbParameters();
                parameters.Add("@billNumberID", billNumberID);
                // The header comes from the draft index procedure, and only its first row is used.
                // No row means the id matches no bill, which raises a MessageException rather than
                // returning null.
                var index = dbContext.Query<ProcessingFeeReduceBillOutputEntity>("[Web_Stat_ArApBillIndexDraftQuery]", parameters, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                if (index == null)
                    throw new MessageException("单据不存在");
                entity = index;

                #region 服务费减免
                // The same parameter set carrying @billNumberID is reused for the detail
                // procedure, and the resulting rows are attached to the header as its Details.
                var addebtBillDetails = dbContext.Query<AddebtBillDetailOutputEntity>("[Web_Stat_AddebtBillDetailDraftQuery]", parameters, null, true, null, CommandType.StoredProcedure).ToList();
                entity.Details = addebtBillDetails;
                #endregion
            }
            return entity;
        }
        #endregion

        #region 保存

        /// <summary>
        /// 保存
        /// </summary>
        void SaveCore()
        {
            // Runs inside the caller's transaction: the helper and validator are built over the
            // IDbContext property, which Save or Pass must already have set.
            BaseUtil = new BaseDomainService(IDbContext);
            //验证
            Validator = new ProcessingFeeReduceBillDomainValidator(IDbContext, ProcessingFeeReduceBillEntity);
            // Validation comes before any write, so a bill that fails it reaches none of the
            // writes below.
            Validator.ProcessValidation(true, false);
            //如果当前是编辑状态 但是期初导入的需要删除先前的索引和详细
            if (this.ProcessingFeeReduceBillEntity.IsIni && this.ProcessingFeeReduceBillEntity.BillNumberId != -1)
            {
                // For an initial bill being edited (any id other than the new-bill marker -1), the
                // previous initial-bill effect is removed before the header and details are
                // written again.
                BaseUtil.DelIniBillEffect(this.ProcessingFeeReduceBillEntity.BillNumberId, this.ProcessingFeeReduceBillEntity.BillType);
            }
            //主记录处理下面表保存成功之后才可以保存实体
            BillIndexSave();
            //详细处理
            BillDetailDTSave();
            //附件
            BaseUtil.SaveAnnex(this.ProcessingFeeReduceBillEntity.BillType, this.ProcessingFeeReduceBillEntity.FileIDList, this.ProcessingFeeReduceBillEntity.BillNumberId);
            //多维关系处理
            BaseUtil.SaveMultAtype(this.ProcessingFeeReduceBillEntity.MultAType, this.ProcessingFeeReduceBillEntity.BillNumberId, this.ProcessingFeeReduceBillEntity.BillType);
            //自定義列
            BaseUtil.CustomColumnsSave(this.ProcessingFeeReduceBillEntity.BillNumberId, (int)this.ProcessingFeeReduceBillEntity.BillType, this.ProcessingFeeReduceBillEntity.UserDefineIndex, this.ProcessingFeeReduceBillEntity.UserDefineDetail);
            // Bill-code setting "0" records the code seed at save time, while "2" defers it to
            // PassCore after posting; in this class, other values record no seed.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(this.ProcessingFeeReduceBillEntity.BillNumberId, this.ProcessingFeeReduceBillEntity.BillDate, this.ProcessingFeeReduceBillEntity.BillType, this.ProcessingFeeReduceBillEntity.BillCode);
            }
            //期初单据生效处理
            if (this.ProcessingFeeReduceBillEntity.IsIni)
            {
                // The initial-bill effect is applied last, after the header, details, attachments,
                // MultAType relations and custom columns are in place.
                BaseUtil.SaveIniBillEffect(this.ProcessingFeeReduceBillEntity.BillNumberId, this.ProcessingFeeReduceBillEntity.BillType);
            }
        }

        /// <summary>
        /// 过账保存
        /// </summary>
        void PassCore()
        {
            // Posting validation runs against the same transactional context, before the posting
            // procedure.
            Validator = new ProcessingFeeReduceBillDomainValidator(IDbContext, ProcessingFeeReduceBillEntity);
            Validator.PassProcessValidation();
            BaseUtil = new BaseDomainService(IDbContext);
            var returnValue = 0;
            var strMsg = string.Empty;
            try
            {
                var parameters = new SqlDbParameters();
                // The poster is the current session's employee id, not a value taken from the
                // entity.
                parameters.Add("@Poster", SessionManager.EID);//过账人
                parameters.Add("@intBillNumberID", this.ProcessingFeeReduceBillEntity.BillNumberId);
                parameters.Add("@intBillType", (int)this.ProcessingFeeReduceBillEntity.BillType);
                parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);//返回的消息提示
                // The procedure reports its outcome through the two output parameters, read back
                // after the call; a negative @intReturn means failure.
                IDbContext.Execute("GP_Post_ARAP", parameters, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                returnValue = parameters.Get<int>("@intReturn");
                strMsg = parameters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the call, database or otherwise, is passed to ThrowError
                // tagged as ErrorType.PassError together with the original exception.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }
            // A failure code from the procedure gets the procedure's own message when @strMsg is
            // not empty; otherwise a generic message with the code is used.
            if (returnValue < 0)
            {
                //存储过程中自定义的错误
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                // Example: @intReturn -3 with an empty @strMsg yields "单据过账失败，请确认后重试！【-3】".
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{returnValue}】");
            }
            //单据过账成功之后才可以生成单据编号
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // With setting "2" the code seed is saved only after a successful post, still
                // inside Pass's transaction.
                BaseUtil.SaveSeed(this.ProcessingFeeReduceBillEntity.BillNumberId, this.ProcessingFeeReduceBillEntity.BillDate, this.ProcessingFeeReduceBillEntity.BillType, this.ProcessingFeeReduceBillEntity.BillCode);
            }
        }
        /// <summary>
        /// 应收费用调整单时间索引表(基本信息) 
        /// <list type="">
        ///   <item>
        ///     <term>状态：已完成</term>
        ///   </item>
        /// </list>
        /// </summary>
        void BillIndexSave()
        {
            #region 保存基本信息
            // Header totals are summed from the details. For example, details with CompleteTotal
            // 100.50 and 20.00 give 120.50, and an empty list gives 0.00. Details must not be
            // null, or the loop throws.
            var completeTotal = 0.00M;
            var nCompleteTotal = 0.00M;
            var columns = new string[]
            {
                "CompleteTotal", "NCompleteTotal"
            };
            foreach (var item in this.ProcessingFeeReduceBillEntity.Details)
            {
                completeTotal += item.CompleteTotal;
                nCompleteTotal += item.NCompleteTotal;
            }
            // -1 marks a bill not yet stored: it is inserted and takes its id from the procedure,
            // while any other id is updated in place.
            if (this.ProcessingFeeReduceBillEntity.BillNumberId == -1)
            {
                var returnValue = 0;
                try
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@BillDate", this.ProcessingFeeReduceBillEntity.BillDate);
                    parameters.Add("@BillCode", this.ProcessingFeeReduceBillEntity.BillCode);
                    parameters.Add("@BillType", this.ProcessingFeeReduceBillEntity.BillType);
                    //父表
                    parameters.Add("@BID", this.ProcessingFeeReduceBillEntity.BID);
                    //分销商
                    parameters.Add("@DealBID", this.ProcessingFeeReduceBillEntity.DealBID);
                    //职员人
                    parameters.Add("@EID", this.ProcessingFeeReduceBillEntity.EID);
                    //分公司
                    parameters.Add("@DID", this.ProcessingFeeReduceBillEntity.DID);
                    //我方公司
                    parameters.Add("@SID", this.ProcessingFeeReduceBillEntity.SID);
                    //币种
                    parameters.Add("@CID", this.ProcessingFeeReduceBillEntity.CID);
                    //汇率
                    parameters.Add("@Rate", this.ProcessingFeeReduceBillEntity.Rate);
                    //制单人
                    parameters.Add("@Maker", this.ProcessingFeeReduceBillEntity.Maker);
                    parameters.Add("@TotalMoney", this.ProcessingFeeReduceBillEntity.TotalMoney);
                    parameters.Add("@NTotalMoney", this.ProcessingFeeReduceBillEntity.NTotalMoney);
                    parameters.Add("@PreferenceMoney", this.ProcessingFeeReduceBillEntity.PreferenceMoney);
                    parameters.Add("@NPreferenceMoney", this.ProcessingFeeReduceBillEntity.NPreferenceMoney);
                    parameters.Add("@Period", this.ProcessingFeeReduceBillEntity.Period);
                    parameters.Add("@Explain", this.ProcessingFeeReduceBillEntity.Explain);
                    parameters.Add("@Comment", this.ProcessingFeeReduceBillEntity.Comment);
                    // New headers are always written as drafts; the update branch sends no @Draft
                    // or @Maker.
                    parameters.Add("@Draft", true);
                    // This is the IfAudit value set in Save or Pass from the status lookup.
                    parameters.Add("@IfAudit", this.ProcessingFeeReduceBillEntity.IfAudit);
                    parameters.Add("@IfYearBill", this.ProcessingFeeReduceBillEntity.IfYearBill);
                    parameters.Add("@IsIni", this.ProcessingFeeReduceBillEntity.IsIni);
                    parameters.Add("@SettleStyle", this.ProcessingFeeReduceBillEntity.SettleStyle);
                    parameters.Add("@SettleState", this.ProcessingFeeReduceBillEntity.SettleState);
                    parameters.Add("@ImportType", this.ProcessingFeeReduceBillEntity.ImportType);
                    parameters.Add("@ATID", this.ProcessingFeeReduceBillEntity.ATID);
                    parameters.Add("@ARAPACID", this.ProcessingFeeReduceBillEntity.ARAPACID);
                    parameters.Add("@ChargeOffBID", this.ProcessingFeeReduceBillEntity.ChargeOffBID);
                    parameters.Add("@ChargeOffType", this.ProcessingFeeReduceBillEntity.ChargeOffType);
                    parameters.Add("@ChargeOffTotal", this.ProcessingFeeReduceBillEntity.ChargeOffTotal);
                    parameters.Add("@NChargeOffTotal", this.ProcessingFeeReduceBillEntity.NChargeOffTotal);
                    // The totals summed above are sent, not any header-level value from the
                    // entity.
                    parameters.Add("@CompleteTotal", completeTotal);
                    parameters.Add("@NCompleteTotal", nCompleteTotal);
                    parameters.Add("@WriteOff", this.ProcessingFeeReduceBillEntity.WriteOff);
                    parameters.Add("@IsCheckAccount", this.ProcessingFeeReduceBillEntity.IsCheckAccount);
                    parameters.Add("@Reconciliation", this.ProcessingFeeReduceBillEntity.Reconciliation);
                    parameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    IDbContext.Execute("Gp_InsertARAPIndex", parameters, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    // The output parameter carries either the new bill id or a negative error
                    // code.
                    returnValue = parameters.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);
                    // Severity 16 is the usual level for errors raised inside a procedure, so that
                    // message is passed on unchanged; other SQL errors get a generic message.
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
                    // This clause catches only non-SQL failures from the try block; an exception
                    // raised from inside the SqlException clause above is not caught again here.
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // A negative code is reported with its value; for example, -2 gives a message
                // ending in " -2".
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {returnValue}");
                }
                // The new id is written back to the entity. BillDetailDTSave, the attachment,
                // MultAType, custom-column and seed calls, and the audit calls in Save and Pass
                // then use it.
                this.ProcessingFeeReduceBillEntity.BillNumberId = returnValue;
            }
            else
            {
                var returnValue = 0;
                var strMsg = string.Empty;
                try
                {
                    var parameters = new SqlDbParameters();
                    // The update is keyed on the existing BillNumberId and records the session
                    // employee as reviser instead of sending a maker.
                    parameters.Add("@BillNumberId", this.ProcessingFeeReduceBillEntity.BillNumberId);
                    parameters.Add("@BillDate", this.ProcessingFeeReduceBillEntity.BillDate);
                    parameters.Add("@BillCode", this.ProcessingFeeReduceBillEntity.BillCode);
                    parameters.Add("@BillType", this.ProcessingFeeReduceBillEntity.BillType);
                    //父表
                    parameters.Add("@BID", this.ProcessingFeeReduceBillEntity.BID);
                    //分销商
                    parameters.Add("@DealBID", this.ProcessingFeeReduceBillEntity.DealBID);
                    //职员人
                    parameters.Add("@EID", this.ProcessingFeeReduceBillEntity.EID);
                    //分公司
                    parameters.Add("@DID", this.ProcessingFeeReduceBillEntity.DID);
                    //我方公司
                    parameters.Add("@SID", this.ProcessingFeeReduceBillEntity.SID);
                    //币种
                    parameters.Add("@CID", this.ProcessingFeeReduceBillEntity.CID);
                    //汇率
                    parameters.Add("@Rate", this.ProcessingFeeReduceBillEntity.Rate);
                    //修改人
                    parameters.Add("@Reviser", SessionManager.EID);
                    parameters.Add("@TotalMoney", this.ProcessingFeeReduceBillEntity.TotalMoney);
                    parameters.Add("@NTotalMoney", this.ProcessingFeeReduceBillEntity.NTotalMoney);
                    parameters.Add("@PreferenceMoney", this.ProcessingFeeReduceBillEntity.PreferenceMoney);
                    parameters.Add("@NPreferenceMoney", this.ProcessingFeeReduceBillEntity.NPreferenceMoney);
                    parameters.Add("@Period", this.ProcessingFeeReduceBillEntity.Period);
                    parameters.Add("@Explain", this.ProcessingFeeReduceBillEntity.Explain);
                    parameters.Add("@Comment", this.ProcessingFeeReduceBillEntity.Comment);
                    parameters.Add("@IfAudit", this.ProcessingFeeReduceBillEntity.IfAudit);
                    parameters.Add("@IfYearBill", this.ProcessingFeeReduceBillEntity.IfYearBill);
                    parameters.Add("@IsIni", this.ProcessingFeeReduceBillEntity.IsIni);
                    parameters.Add("@SettleStyle", this.ProcessingFeeReduceBillEntity.SettleStyle);
                    parameters.Add("@SettleState", this.ProcessingFeeReduceBillEntity.SettleState);
                    parameters.Add("@ImportType", this.ProcessingFeeReduceBillEntity.ImportType);
                    parameters.Add("@ATID", this.ProcessingFeeReduceBillEntity.ATID);
                    parameters.Add("@ARAPACID", this.ProcessingFeeReduceBillEntity.ARAPACID);
                    parameters.Add("@ChargeOffBID", this.ProcessingFeeReduceBillEntity.ChargeOffBID);
                    parameters.Add("@ChargeOffType", this.ProcessingFeeReduceBillEntity.ChargeOffType);
                    parameters.Add("@ChargeOffTotal", this.ProcessingFeeReduceBillEntity.ChargeOffTotal);
                    parameters.Add("@NChargeOffTotal", this.ProcessingFeeReduceBillEntity.NChargeOffTotal);
                    parameters.Add("@CompleteTotal", completeTotal);
                    parameters.Add("@NCompleteTotal", nCompleteTotal);
                    parameters.Add("@WriteOff", this.ProcessingFeeReduceBillEntity.WriteOff);
                    parameters.Add("@IsCheckAccount", this.ProcessingFeeReduceBillEntity.IsCheckAccount);
                    parameters.Add("@Reconciliation", this.ProcessingFeeReduceBillEntity.Reconciliation);
                    parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    IDbContext.Execute("Gp_UpdateARAPIndex", parameters, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    // Both outputs are read: @intReturn for the status code and @strMsg for the
                    // procedure's message.
                    returnValue = parameters.Get<int>("@intReturn");
                    strMsg = parameters.Get<string>("@strMsg");
                }
                catch (SqlException ex)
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
                    // -1 gets a specific message about an invalid or deleted draft; other negative
                    // codes fall through to the generic message with the procedure's @strMsg
                    // appended.
                    BillHandleResultException.ThrowError(returnValue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {strMsg}");
                }
            }
            #endregion
        }

        /// <summary>
        /// 保存明细
        /// </summary>
        void BillDetailDTSave()
        {
            #region 保存明细
            var columns = new string[]
            {
               "BillNumberID", "Remarks",  "BID", "RedWord", "TeamNo", "SID", "Total", "NTotal", "CompleteTotal", "NCompleteTotal", "IniCompleteTotal", "IniNCompleteTotal", "ChargeOffTotal", "NChargeOffTotal", "ShowOrder", "AlertDay", "IfStopMoney", "Draft", "IsIni", "Billtype"
            };
            // Columns are added by name only, so each one is a string column and values are stored
            // in string form; the column names and order are what the procedure receives in
            // @details.
            var dataTable = new DataTable();
            foreach (var item in columns)
            {
                dataTable.Columns.Add(item);
            }
            // One row is added per detail, in list order; an empty list sends an empty table.
            foreach (var item in this.ProcessingFeeReduceBillEntity.Details)
            {
                DataRow dataRow = dataTable.NewRow();
                // BillNumberID comes from the header, so for a new bill this must run after
                // BillIndexSave has assigned the id.
                dataRow["BillNumberID"] = this.ProcessingFeeReduceBillEntity.BillNumberId;
                dataRow["Remarks"] = item.Remarks;
                dataRow["BID"] = item.BID;
                dataRow["RedWord"] = item.RedWord;
                dataRow["TeamNo"] = item.TeamNo;
                // SID is taken from the header for every row, not from the detail.
                dataRow["SID"] = this.ProcessingFeeReduceBillEntity.SID;
                dataRow["Total"] = item.Total;
                dataRow["NTotal"] = item.NTotal;
                dataRow["CompleteTotal"] = item.CompleteTotal;
                dataRow["NCompleteTotal"] = item.NCompleteTotal;
                dataRow["IniCompleteTotal"] = item.IniCompleteTotal;
                dataRow["IniNCompleteTotal"] = item.IniNCompleteTotal;
                dataRow["ChargeOffTotal"] = item.ChargeOffTotal;
                dataRow["NChargeOffTotal"] = item.NChargeOffTotal;
                // ShowOrder keeps each detail's __RowIndex value.
                dataRow["ShowOrder"] = item.__RowIndex;
                dataRow["AlertDay"] = item.AlertDay;
                dataRow["IfStopMoney"] = item.IfStopMoney;
                // Details are always written as drafts, and IsIni and Billtype are copied from the
                // header.
                dataRow["Draft"] = true;
                dataRow["IsIni"] = this.ProcessingFeeReduceBillEntity.IsIni;
                dataRow["Billtype"] = (int)this.ProcessingFeeReduceBillEntity.BillType;
                dataTable.Rows.Add(dataRow);
            }
            try
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@details", dataTable);
                // All detail rows go in one procedure call inside the caller's transaction, so a
                // failure here rolls back together with the header.
                IDbContext.Execute("Gp_InsertAdDebtBillDT", parameters, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                Logger.Error(ex);
                // Same error mapping as the header save: a severity-16 SQL message is passed on,
                // and anything else gets the generic detail failure message.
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
            #endregion
        }

        #endregion
    }
}
