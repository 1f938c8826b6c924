/*
 * Saves and posts processing-fee reduction bills through stored procedures, and loads a saved
 * draft back. Save and Pass each check the bill's stored audit status with an
 * IBillAuditingProvider resolved from IocInstance. They then open a fresh DbContext with a
 * transaction and run SaveCore, which validates the bill and then writes the index row, the detail
 * rows, attachments, multi-account rows and custom columns in that order. Pass also runs PassCore,
 * which validates for posting and calls the posting procedure inside the same transaction. The
 * bill, the open context, the validator and the base helper are kept in instance properties, so
 * the private steps read them instead of taking parameters, and each public call overwrites them.
 * A BillHandleResultException raised inside the transaction rolls it back and comes back as the
 * returned BillHandleResult; any other exception rolls it back and propagates.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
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
    /// 加工费减少单-领域服务
    /// </summary>
    public class ProcessingFeeReduceBillDomainService : IProcessingFeeReduceBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Context for the current Save or Pass. It is assigned by their using statements and read
        /// by SaveCore, PassCore and the index and detail writers, which pass its Transaction to
        /// every procedure call. After the using block ends it still refers to the disposed
        /// context.
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// 缓存实体
        /// </summary>
        protected ProcessingFeeReduceBillEntity ProcessingFeeReduceBillEntity { get; set; }

        /// <summary>
        /// Source of every context this service opens. LoadBill and the status query and status
        /// update steps in Save create short-lived contexts of their own, outside the save
        /// transaction.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Rebuilt on the current DbContext in SaveCore and PassCore, so its attachment, seed and
        /// initial-effect writes go through the context of the running call.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Recreated in each SaveCore and PassCore from the current context and entity.
        /// ProcessValidation runs before any draft write, and PassProcessValidation runs before
        /// posting.
        /// </summary>
        protected IProcessingFeeReduceBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Defaults to the shared IocInstance log. Only the index and detail writers use it, to
        /// record database errors before turning them into bill errors.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Only the factory is injected; the auditing provider is resolved from IocInstance inside
        /// Save and Pass.
        /// </summary>
        public ProcessingFeeReduceBillDomainService(IDbContextFactory dbContextFacotry)
        {
            this.DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 保存草稿单据
        /// </summary>
        /// <param name="entity">单据实体</param>
        public BillHandleResult Save(ProcessingFeeReduceBillEntity entity)
        {
            // A null entity is rejected before any instance state is set or any context is opened.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            this.ProcessingFeeReduceBillEntity = entity;

            // Resolved once per call and used both for the status check before the save and for
            // the audit-centre verification after the commit.
            IBillAuditingProvider provider = IocInstance.Resolve<IBillAuditingProvider>();
            // Initial-balance bills (IsIni) skip the status query below, so they are always
            // written with NotThrough. For other bills this value is overwritten by the stored
            // status.
            this.ProcessingFeeReduceBillEntity.IfAudit = IfAuditStatus.NotThrough;
            // Only regular bills consult the provider. The query uses its own context, so it runs
            // outside the save transaction.
            if (!this.ProcessingFeeReduceBillEntity.IsIni)
            {
                using (var context = DbContextFacotry.Create())
                {
                    var dto = new QueryBillStatusDto()
                    {
                        BillnumberID = this.ProcessingFeeReduceBillEntity.BillNumberId,
                        BillType = this.ProcessingFeeReduceBillEntity.BillType,
                    };
                    // Example: a bill stored as Reject comes back as Reject and is saved as Draft
                    // below, so it is treated as an edit. Audit, AuditMail or Through stop the
                    // save before any write, and any other status is kept as read.
                    var status = provider.QueryBillStatus(context, dto);
                    this.ProcessingFeeReduceBillEntity.IfAudit = status;
                    //如果为拒绝或者未通过的单据则当作修改单据进行处理
                    if (status == IfAuditStatus.NotThrough || status == IfAuditStatus.Reject)
                    {
                        this.ProcessingFeeReduceBillEntity.IfAudit = IfAuditStatus.Draft;
                    }
                    //如果单据状态为审核中的则不能进行保存操作
                    if (status == IfAuditStatus.Audit || status == IfAuditStatus.AuditMail)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = this.ProcessingFeeReduceBillEntity.BillNumberId,
                            Type = MsgType.Exception,
                            Message = $"编号为：{this.ProcessingFeeReduceBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                        };
                    }
                    //如果单据状态为通过的
                    if (status == IfAuditStatus.Through)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = this.ProcessingFeeReduceBillEntity.BillNumberId,
                            Type = MsgType.Exception,
                            Message = $"编号为：{this.ProcessingFeeReduceBillEntity.BillCode}的单据已经审核通过，不允许此操作！"
                        };
                    }
                }
            }

            // The transaction covers SaveCore only. If it fails part-way, the index, detail,
            // attachment and custom-column writes are rolled back together.
            using (this.DbContext = DbContextFacotry.Create())
            {
                try
                {
                    this.DbContext.BeginTransaction();
                    this.SaveCore();
                    this.DbContext.Commit();
                }
                catch (BillHandleResultException e)
                {
                    // Validation and procedure failures reported as BillHandleResultException
                    // become the returned result instead of an exception.
                    this.DbContext.Rollback();
                    return e.HandleResult;
                }
                catch
                {
                    // Any other exception is rolled back and rethrown unchanged.
                    this.DbContext.Rollback();
                    throw;
                }
            }
            //数据保存成功之后启用了审核中心，则专门与审核中心进行单据校验判断
            if (!this.ProcessingFeeReduceBillEntity.IsIni)
            {
                // Verification happens after the commit, so the bill stays saved even when the
                // result below is Error. The mapper is built on each call, and the second map
                // covers the bill's detail entities as well as its header.
                var mapper = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<ProcessingFeeReduceBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<ProcessingFeeReduceBillDetailEntity, AuditingReasonDetailsParams>();
                }).CreateMapper();

                var auditingParam = mapper.Map<AuditingReasonParams>(this.ProcessingFeeReduceBillEntity);
                // Error and Exist each return early. Reject or Draft only trigger a status update
                // and then fall through to the normal success result.
                AuditingVerifyResult result = provider.Verify(auditingParam);
                //如果单据并不符合记入审核中心的条件，报错
                if (result.Result(AuditingResult.Error))
                {
                    // DontBreakOff with the Exception type reports the audit-centre message,
                    // although the data is already committed.
                    return new BillHandleResult()
                    {
                        BillNumberid = this.ProcessingFeeReduceBillEntity.BillNumberId,
                        State = BillHandleState.DontBreakOff,
                        Type = MsgType.Exception,
                        Message = result.Msg
                    };
                }
                //如果单据符合审核中心的条件，并且需要进行审核进行审核中心的数据保存
                if (result.Result(AuditingResult.Exist))
                {
                    // Exist means the bill meets the audit centre's conditions and needs review.
                    // It is reported as saved with NormalStop, and the provider's message is
                    // passed back in MetaData.
                    return new BillHandleResult()
                    {
                        BillNumberid = this.ProcessingFeeReduceBillEntity.BillNumberId,
                        State = BillHandleState.NormalStop,
                        Type = MsgType.Error,
                        MetaData = result.Msg,
                        Message = $"编号为：{entity.BillCode}的单据保存成功！"
                    };
                }
                //如果需要更新单据的状态则进行更新
                if (result.Result(AuditingResult.Reject) || result.Result(AuditingResult.Draft))
                {
                    // The status reset to NotThrough uses a new context, separate from the save
                    // transaction that has already committed.
                    using (var context = DbContextFacotry.Create())
                    {
                        BillAuditUpdateDto dto = new BillAuditUpdateDto()
                        {
                            BillnumberID = this.ProcessingFeeReduceBillEntity.BillNumberId,
                            BillType = this.ProcessingFeeReduceBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NotThrough
                        };
                        provider.UpdateBillIfAudit(context, dto);
                    }
                }
            }
            // Reached for initial-balance bills, and for regular bills whose verification returned
            // neither Error nor Exist.
            return new BillHandleResult()
            {
                BillNumberid = this.ProcessingFeeReduceBillEntity.BillNumberId,
                Type = MsgType.Normal,
                Message = $"编号为：{entity.BillCode}的单据保存成功！"
            };
        }

        /// <summary>
        /// 过账保存单据
        /// </summary>
        /// <param name="entity">单据实体</param>
        public BillHandleResult Pass(ProcessingFeeReduceBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            this.ProcessingFeeReduceBillEntity = entity;

            // Holds the status as stored before this call. Later it decides whether audit
            // verification runs, even after the entity's IfAudit has been switched to Draft.
            IfAuditStatus ifauditoporiginstatus = IfAuditStatus.Draft;

            //查询单据的原始状态
            IBillAuditingProvider provider = IocInstance.Resolve<IBillAuditingProvider>();
            // Unlike Save, the status is queried for initial-balance bills too, and a Through bill
            // is not refused here. A Through bill skips verification and goes straight to posting.
            using (var context = DbContextFacotry.Create())
            {
                var dto = new QueryBillStatusDto()
                {
                    BillnumberID = this.ProcessingFeeReduceBillEntity.BillNumberId,
                    BillType = this.ProcessingFeeReduceBillEntity.BillType
                };
                ifauditoporiginstatus = provider.QueryBillStatus(context, dto);
                this.ProcessingFeeReduceBillEntity.IfAudit = ifauditoporiginstatus;
                //如果为拒绝或者未通过的单据则当作修改单据进行处理
                if (ifauditoporiginstatus == IfAuditStatus.NotThrough ||
                    ifauditoporiginstatus == IfAuditStatus.Reject)
                {
                    this.ProcessingFeeReduceBillEntity.IfAudit = IfAuditStatus.Draft;
                }
                //如果单据状态为审核中的则不能进行保存操作
                if (ifauditoporiginstatus == IfAuditStatus.Audit ||
                    ifauditoporiginstatus == IfAuditStatus.AuditMail)
                {
                    // Bills under review are refused before any transaction opens, so nothing is
                    // written.
                    return new BillHandleResult()
                    {
                        BillNumberid = this.ProcessingFeeReduceBillEntity.BillNumberId,
                        Type = MsgType.Exception,
                        Message = $"编号为：{this.ProcessingFeeReduceBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
            }

            // One transaction holds the optional draft save, the status update and the posting, so
            // a failure in any of them undoes all three.
            using (this.DbContext = DbContextFacotry.Create())
            {
                try
                {
                    this.DbContext.BeginTransaction();
                    // The draft is rewritten only when one of these limit settings is on.
                    // Otherwise no index or detail write happens, and posting uses the
                    // BillNumberId the caller passed.
                    if (Config.LimitSetting.LIMIT_PAY_ADD_BILL || Config.LimitSetting.LIMIT_PAY_ADD_MODIFY)
                    {
                        this.SaveCore();
                    }

                    // Verification runs inside the transaction here, unlike in Save, so an Error
                    // result also undoes the draft write above.
                    if (ifauditoporiginstatus != IfAuditStatus.Through)
                    {
                        var mapper = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<ProcessingFeeReduceBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<ProcessingFeeReduceBillDetailEntity, AuditingReasonDetailsParams>();
                        }).CreateMapper();

                        var auditingParam = mapper.Map<AuditingReasonParams>(this.ProcessingFeeReduceBillEntity);
                        AuditingVerifyResult result = provider.Verify(auditingParam);

                        //如果单据并不符合记入审核中心的条件，报错
                        if (result.Result(AuditingResult.Error))
                        {
                            // Raised as an exception so the catch below rolls back the transaction
                            // and returns this result.
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = this.ProcessingFeeReduceBillEntity.BillNumberId,
                                Message = result.Msg,
                                Type = MsgType.Exception
                            });
                        }
                        //如果单据符合审核中心的条件，并且需要进行审核进行审核中心的数据保存
                        if (result.Result(AuditingResult.Exist))
                        {
                            // Exist commits the draft save and returns before PassCore, so the
                            // bill is saved but not posted.
                            this.DbContext.Commit();
                            return new BillHandleResult()
                            {
                                BillNumberid = this.ProcessingFeeReduceBillEntity.BillNumberId,
                                State = BillHandleState.NormalStop,
                                Type = MsgType.Error,
                                MetaData = result.Msg,
                                Message = $"编号为：{entity.BillCode}的单据保存成功！"
                            };
                        }
                        //如果需要更新单据的状态则进行更新
                        BillAuditUpdateDto dto = new BillAuditUpdateDto()
                        {
                            BillnumberID = this.ProcessingFeeReduceBillEntity.BillNumberId,
                            BillType = this.ProcessingFeeReduceBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NotThrough
                        };
                        // Every other verification result resets the status to NotThrough through
                        // the transaction's own context, before the posting step.
                        provider.UpdateBillIfAudit(this.DbContext, dto);
                    }

                    // Posting runs last, after any draft save and status update, and its
                    // validation sees the entity as prepared above.
                    this.PassCore();
                    this.DbContext.Commit();
                }
                catch (BillHandleResultException e)
                {
                    this.DbContext.Rollback();
                    return e.HandleResult;
                }
                catch
                {
                    this.DbContext.Rollback();
                    throw;
                }
            }
            // Also reached by Through bills, which skip verification entirely.
            return new BillHandleResult()
            {
                BillNumberid = this.ProcessingFeeReduceBillEntity.BillNumberId,
                Type = MsgType.Normal,
                Message = $"编号为：{entity.BillCode}的单据过账成功！"
            };
        }

        #region 单据加载

        /// <summary>
        /// 加载单据
        /// </summary>
        public ProcessingFeeReduceBillOutputEntity LoadBill(long billNumberID)
        {
            // This empty instance is always replaced by the query result, because a missing bill
            // throws before anything is returned.
            var result = new ProcessingFeeReduceBillOutputEntity();
            using (var context = this.DbContextFacotry.Create())
            {
                // The same parameter set is reused for both procedures, so both queries are keyed
                // by the one bill id.
                var p = new SqlDbParameters();
                p.Add("@billNumberID", billNumberID);
                // Only the first row of the index query is used; further rows are ignored.
                var item = context.Query<ProcessingFeeReduceBillOutputEntity>("[Web_Stat_ArApBillIndexDraftQuery]", p, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                if (item == null)
                {
                    throw new MessageException("单据不存在");
                }
                result = item;
                // Detail rows come from a separate procedure and replace the output entity's
                // Details list.
                var indexList = context.Query<AddebtBillDetailOutputEntity>("[Web_Stat_AddebtBillDetailDraftQuery]", p, null, true, null, CommandType.StoredProcedure).ToList();
                result.Details = indexList;
            }
            return result;
        }

        #endregion

        #region 保存草稿单据

        /// <summary>
        /// Writes the draft inside the open transaction, so Save and Pass must set the entity and
        /// DbContext and begin the transaction first. Validation runs before any write.
        /// BillIndexSave runs before the detail, attachment, account and custom-column writes,
        /// because for a new bill it replaces the -1 id with the database id that all of them use.
        /// </summary>
        private void SaveCore()
        {
            this.BaseUtil = new BaseDomainService(this.DbContext);
            this.Validator = new ProcessingFeeReduceBillDomainValidator(this.DbContext, this.ProcessingFeeReduceBillEntity);
            this.Validator.ProcessValidation();
            // An existing initial-balance bill (id not -1) has its previous initial effect removed
            // before the rewrite, and SaveIniBillEffect applies it again at the end. A new one
            // (-1) has nothing to remove.
            if (this.ProcessingFeeReduceBillEntity.IsIni && this.ProcessingFeeReduceBillEntity.BillNumberId != -1)
            {
                this.BaseUtil.DelIniBillEffect(this.ProcessingFeeReduceBillEntity.BillNumberId, this.ProcessingFeeReduceBillEntity.BillType);
            }
            //更新/保存 单据索引表
            this.BillIndexSave();
            //更新/保存 单据明细表
            this.BillDetailDTSave();
            //保存附件
            this.BaseUtil.SaveAnnex(this.ProcessingFeeReduceBillEntity.BillType, this.ProcessingFeeReduceBillEntity.FileIDList, this.ProcessingFeeReduceBillEntity.BillNumberId);
            //保存多应收款明细
            this.BaseUtil.SaveMultAtype(this.ProcessingFeeReduceBillEntity.MultAType, this.ProcessingFeeReduceBillEntity.BillNumberId, this.ProcessingFeeReduceBillEntity.BillType);
            //保存自定义字段
            this.BaseUtil.CustomColumnsSave(this.ProcessingFeeReduceBillEntity.BillNumberId, (int)this.ProcessingFeeReduceBillEntity.BillType, this.ProcessingFeeReduceBillEntity.UserDefineIndex, this.ProcessingFeeReduceBillEntity.UserDefineDetail);

            // Setting value "0" stores the bill-code seed at draft save, and PassCore does the
            // same for "2". With any other value, neither step stores a seed.
            if (Config.UserConfigSetting.BillCodeCreateTime == "0")
            {
                this.BaseUtil.SaveSeed(this.ProcessingFeeReduceBillEntity.BillNumberId, this.ProcessingFeeReduceBillEntity.BillDate, this.ProcessingFeeReduceBillEntity.BillType, this.ProcessingFeeReduceBillEntity.BillCode);
            }
            if (this.ProcessingFeeReduceBillEntity.IsIni)
            {
                // Runs after every other write, so the effect is rebuilt from the bill as just
                // saved.
                this.BaseUtil.SaveIniBillEffect(this.ProcessingFeeReduceBillEntity.BillNumberId, this.ProcessingFeeReduceBillEntity.BillType);
            }
        }

        #endregion

        #region 过账单据

        private void PassCore()
        {
            this.Validator = new ProcessingFeeReduceBillDomainValidator(this.DbContext, this.ProcessingFeeReduceBillEntity);
            this.Validator.PassProcessValidation();
            this.BaseUtil = new BaseDomainService(this.DbContext);
            // retVal stays 0 unless the call returns a value, so the negative check below reacts
            // only to a code the procedure produced.
            int retVal = 0;
            string strMsg = string.Empty;
            try
            {
                var paramenters = new SqlDbParameters();
                paramenters.Add("@Poster", SessionManager.EID);
                paramenters.Add("@intBillNumberID", this.ProcessingFeeReduceBillEntity.BillNumberId);
                paramenters.Add("@intBillType", (int)this.ProcessingFeeReduceBillEntity.BillType);
                paramenters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                paramenters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                this.DbContext.Execute("GP_Post_ARAP", paramenters, this.DbContext.Transaction, null, CommandType.StoredProcedure);
                retVal = paramenters.Get<int>("@intReturn");
                strMsg = paramenters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // The original exception is handed on with the Exception error type instead of a
                // text message.
                BillHandleResultException.ThrowError(true, ErrorType.Exception, ex);
            }
            // Example: @intReturn -3 with an empty @strMsg skips the first ThrowError, whose
            // condition is false, and reaches the generic message ending in 【-3】. A non-empty
            // @strMsg goes to the first call instead.
            if (retVal < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{retVal}】");
            }

            // Value "2" stores the seed only after the procedure reported a non-negative result.
            if (Config.UserConfigSetting.BillCodeCreateTime == "2")
            {
                this.BaseUtil.SaveSeed(this.ProcessingFeeReduceBillEntity.BillNumberId, this.ProcessingFeeReduceBillEntity.BillDate, this.ProcessingFeeReduceBillEntity.BillType, this.ProcessingFeeReduceBillEntity.BillCode);
            }
        }

        #endregion
        #region 保存单据索引

        private void BillIndexSave()
        {
            decimal compelteToatal = decimal.Zero;
            decimal ncompleteTotal = decimal.Zero;
            foreach (var item in this.ProcessingFeeReduceBillEntity.Details)
            {
                compelteToatal += item.CompleteTotal;
                ncompleteTotal += item.NCompleteTotal;
            }

            // -1 marks a bill that has no index row yet.
            if (this.ProcessingFeeReduceBillEntity.BillNumberId == -1)
            {
                int retVal = 0;
                try
                {
                    var paramenters = new SqlDbParameters();
                    paramenters.Add("@BillDate", this.ProcessingFeeReduceBillEntity.BillDate);
                    paramenters.Add("@BillCode", this.ProcessingFeeReduceBillEntity.BillCode);
                    paramenters.Add("@BillType", this.ProcessingFeeReduceBillEntity.BillType);
                    paramenters.Add("@BID", this.ProcessingFeeReduceBillEntity.BID);
                    paramenters.Add("@DealBID", this.ProcessingFeeReduceBillEntity.DealBID);
                    paramenters.Add("@EID", this.ProcessingFeeReduceBillEntity.EID);
                    paramenters.Add("@DID", this.ProcessingFeeReduceBillEntity.DID);
                    paramenters.Add("@SID", this.ProcessingFeeReduceBillEntity.SID);
                    paramenters.Add("@CID", this.ProcessingFeeReduceBillEntity.CID);
                    paramenters.Add("@Rate", this.ProcessingFeeReduceBillEntity.Rate);
                    paramenters.Add("@Maker", this.ProcessingFeeReduceBillEntity.Maker);
                    paramenters.Add("@TotalMoney", this.ProcessingFeeReduceBillEntity.TotalMoney);
                    paramenters.Add("@NTotalMoney", this.ProcessingFeeReduceBillEntity.NTotalMoney);
                    paramenters.Add("@PreferenceMoney", this.ProcessingFeeReduceBillEntity.PreferenceMoney);
                    paramenters.Add("@NPreferenceMoney", this.ProcessingFeeReduceBillEntity.NPreferenceMoney);
                    paramenters.Add("@Period", this.ProcessingFeeReduceBillEntity.Period);
                    paramenters.Add("@Explain", this.ProcessingFeeReduceBillEntity.Explain);
                    paramenters.Add("@Comment", this.ProcessingFeeReduceBillEntity.Comment);
                    // The insert always marks the row as draft and records Maker from the entity.
                    // The update branch sends neither and records the session user as Reviser
                    // instead.
                    paramenters.Add("@Draft", true);
                    paramenters.Add("@IfAudit", this.ProcessingFeeReduceBillEntity.IfAudit);
                    paramenters.Add("@IfYearBill", this.ProcessingFeeReduceBillEntity.IfYearBill);
                    paramenters.Add("@IsIni", this.ProcessingFeeReduceBillEntity.IsIni);
                    paramenters.Add("@SettleStyle", this.ProcessingFeeReduceBillEntity.SettleStyle);
                    paramenters.Add("@SettleState", this.ProcessingFeeReduceBillEntity.SettleState);
                    paramenters.Add("@ImportType", this.ProcessingFeeReduceBillEntity.ImportType);
                    paramenters.Add("@ATID", this.ProcessingFeeReduceBillEntity.ATID);
                    paramenters.Add("@ARAPACID", this.ProcessingFeeReduceBillEntity.ARAPACID);
                    paramenters.Add("@ChargeOffBID", this.ProcessingFeeReduceBillEntity.ChargeOffBID);
                    paramenters.Add("@ChargeOffType", this.ProcessingFeeReduceBillEntity.ChargeOffType);
                    paramenters.Add("@ChargeOffTotal", this.ProcessingFeeReduceBillEntity.ChargeOffTotal);
                    paramenters.Add("@NChargeOffTotal", this.ProcessingFeeReduceBillEntity.NChargeOffTotal);
                    paramenters.Add("@CompleteTotal", compelteToatal);
                    paramenters.Add("@NCompleteTotal", ncompleteTotal);
                    paramenters.Add("@WriteOff", this.ProcessingFeeReduceBillEntity.WriteOff);
                    paramenters.Add("@IsCheckAccount", this.ProcessingFeeReduceBillEntity.IsCheckAccount);
                    paramenters.Add("@Reconciliation", this.ProcessingFeeReduceBillEntity.Reconciliation);
                    paramenters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    this.DbContext.Execute("Gp_InsertARAPIndex", paramenters, this.DbContext.Transaction, null, CommandType.StoredProcedure);
                    // The new bill id comes back through @returnValue.
                    retVal = paramenters.Get<int>("@returnValue");
                }
                catch (SqlException e)
                {
                    this.Logger.Error(e);
                    // Only severity-16 SQL errors that carry a message pass the database's own
                    // text to the user; all others get the generic message. Both cases are logged
                    // first.
                    if (e.Class == 16 && !string.IsNullOrEmpty(e.Message))
                    {
                        BillHandleResultException.ThrowError(true, e.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception e)
                {
                    this.Logger.Error(e);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // A negative value is reported with the code appended; for example, -2 gives a
                // message ending in -2.
                if (retVal < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {retVal}");
                }
                // Writing the id back into the cached entity lets the later writes in SaveCore,
                // and the BillHandleResult returned by Save or Pass, use the new id.
                this.ProcessingFeeReduceBillEntity.BillNumberId = retVal;
            }
            else
            {
                // The update reports through @intReturn; 0 remains the value if the call does not
                // complete.
                int reVal = 0;
                string strMsg = string.Empty;
                try
                {
                    var paramenters = new SqlDbParameters();
                    paramenters.Add("@BillNumberId", this.ProcessingFeeReduceBillEntity.BillNumberId);
                    paramenters.Add("@BillDate", this.ProcessingFeeReduceBillEntity.BillDate);
                    paramenters.Add("@BillCode", this.ProcessingFeeReduceBillEntity.BillCode);
                    paramenters.Add("@BillType", this.ProcessingFeeReduceBillEntity.BillType);
                    paramenters.Add("@BID", this.ProcessingFeeReduceBillEntity.BID);
                    paramenters.Add("@DealBID", this.ProcessingFeeReduceBillEntity.DealBID);
                    paramenters.Add("@EID", this.ProcessingFeeReduceBillEntity.EID);
                    paramenters.Add("@DID", this.ProcessingFeeReduceBillEntity.DID);
                    paramenters.Add("@SID", this.ProcessingFeeReduceBillEntity.SID);
                    paramenters.Add("@CID", this.ProcessingFeeReduceBillEntity.CID);
                    paramenters.Add("@Rate", this.ProcessingFeeReduceBillEntity.Rate);
                    paramenters.Add("@Reviser", SessionManager.EID);
                    paramenters.Add("@TotalMoney", this.ProcessingFeeReduceBillEntity.TotalMoney);
                    paramenters.Add("@NTotalMoney", this.ProcessingFeeReduceBillEntity.NTotalMoney);
                    paramenters.Add("@PreferenceMoney", this.ProcessingFeeReduceBillEntity.PreferenceMoney);
                    paramenters.Add("@NPreferenceMoney", this.ProcessingFeeReduceBillEntity.NPreferenceMoney);
                    paramenters.Add("@Period", this.ProcessingFeeReduceBillEntity.Period);
                    paramenters.Add("@Explain", this.ProcessingFeeReduceBillEntity.Explain);
                    paramenters.Add("@Comment", this.ProcessingFeeReduceBillEntity.Comment);
                    paramenters.Add("@IfAudit", this.ProcessingFeeReduceBillEntity.IfAudit);
                    paramenters.Add("@IfYearBill", this.ProcessingFeeReduceBillEntity.IfYearBill);
                    paramenters.Add("@IsIni", this.ProcessingFeeReduceBillEntity.IsIni);
                    paramenters.Add("@SettleStyle", this.ProcessingFeeReduceBillEntity.SettleStyle);
                    paramenters.Add("@SettleState", this.ProcessingFeeReduceBillEntity.SettleState);
                    paramenters.Add("@ImportType", this.ProcessingFeeReduceBillEntity.ImportType);
                    paramenters.Add("@ATID", this.ProcessingFeeReduceBillEntity.ATID);
                    paramenters.Add("@ARAPACID", this.ProcessingFeeReduceBillEntity.ARAPACID);
                    paramenters.Add("@ChargeOffBID", this.ProcessingFeeReduceBillEntity.ChargeOffBID);
                    paramenters.Add("@ChargeOffType", this.ProcessingFeeReduceBillEntity.ChargeOffType);
                    paramenters.Add("@ChargeOffTotal", this.ProcessingFeeReduceBillEntity.ChargeOffTotal);
                    paramenters.Add("@NChargeOffTotal", this.ProcessingFeeReduceBillEntity.NChargeOffTotal);
                    paramenters.Add("@CompleteTotal", compelteToatal);
                    paramenters.Add("@NCompleteTotal", ncompleteTotal);
                    paramenters.Add("@WriteOff", this.ProcessingFeeReduceBillEntity.WriteOff);
                    paramenters.Add("@IsCheckAccount", this.ProcessingFeeReduceBillEntity.IsCheckAccount);
                    paramenters.Add("@Reconciliation", this.ProcessingFeeReduceBillEntity.Reconciliation);
                    paramenters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    paramenters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    this.DbContext.Execute("Gp_UpdateARAPIndex", paramenters, this.DbContext.Transaction, null, CommandType.StoredProcedure);
                    reVal = paramenters.Get<int>("@intReturn");
                    strMsg = paramenters.Get<string>("@strMsg");
                }
                catch (SqlException e)
                {

                    this.Logger.Error(e);
                    // Same mapping as the insert branch: severity-16 messages pass through, and
                    // others get the generic update message.
                    if (e.Class == 16 && !string.IsNullOrEmpty(e.Message))
                    {
                        BillHandleResultException.ThrowError(true, e.Message);
                    }
                    else
                    {
                        BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                    }
                }
                catch (Exception e)
                {
                    this.Logger.Error(e);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }
                // -1 gets the invalid-or-deleted draft message. Any other negative value, for
                // example -5, gets the generic message with the code appended.
                if (reVal < 0)
                {
                    BillHandleResultException.ThrowError(reVal == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {reVal}");
                }
            }
        }

        #endregion

        #region 保存单据明细

        /// <summary>
        /// Sends all detail rows in one call as a table parameter to Gp_InsertAdDebtBillDT, using
        /// the BillNumberId that BillIndexSave has already set.
        /// </summary>
        private void BillDetailDTSave()
        {
            // The column order must match the table type the procedure expects, because
            // table-valued parameter columns are matched by position, not by name.
            var flods = new[]
            {
                "BillNumberID", "Remarks", "BID", "RedWord", "TeamNo", "SID", "Total", "NTotal", "CompleteTotal",
                "NCompleteTotal", "IniCompleteTotal", "IniNCompleteTotal", "ChargeOffTotal", "NChargeOffTotal",
                "ShowOrder", "AlertDay", "IfStopMoney", "Draft", "IsIni", "Billtype"
            };
            // ShowOrder numbers the rows 1, 2, 3 and so on, in list order.
            int showOrder = 1;
            // Columns added by name alone get the default string type, so each value is held as
            // text in the table.
            var dataTable = new DataTable();
            foreach (var item in flods)
            {
                dataTable.Columns.Add(item);
            }

            foreach (var item in this.ProcessingFeeReduceBillEntity.Details)
            {
                var dt = dataTable.NewRow();
                dt["BillNumberID"] = this.ProcessingFeeReduceBillEntity.BillNumberId;
                dt["Remarks"] = item.Remarks;
                dt["BID"] = item.BID;
                dt["RedWord"] = item.RedWord;
                dt["TeamNo"] = item.TeamNo;
                // SID comes from the header, so every detail row carries the bill's SID instead of
                // a per-line value.
                dt["SID"] = this.ProcessingFeeReduceBillEntity.SID;
                dt["Total"] = item.Total;
                dt["NTotal"] = item.NTotal;
                dt["CompleteTotal"] = item.CompleteTotal;
                dt["NCompleteTotal"] = item.NCompleteTotal;
                dt["IniCompleteTotal"] = item.IniCompleteTotal;
                dt["IniNCompleteTotal"] = item.IniNCompleteTotal;
                dt["ChargeOffTotal"] = item.ChargeOffTotal;
                dt["NChargeOffTotal"] = item.NChargeOffTotal;
                dt["ShowOrder"] = showOrder++;
                dt["AlertDay"] = item.AlertDay;
                dt["IfStopMoney"] = item.IfStopMoney;
                // Every row is written as draft, and IsIni and the bill type are taken from the
                // header.
                dt["Draft"] = true;
                dt["IsIni"] = this.ProcessingFeeReduceBillEntity.IsIni;
                dt["Billtype"] = (int)this.ProcessingFeeReduceBillEntity.BillType;
                dataTable.Rows.Add(dt);
            }

            // An empty detail list still sends an empty table to the procedure.
            try
            {
                var paramenters = new SqlDbParameters();
                paramenters.Add("@details", dataTable);
                this.DbContext.Execute("Gp_InsertAdDebtBillDT", paramenters, this.DbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (SqlException e)
            {

                this.Logger.Error(e);
                // Same error mapping as the index writers: severity-16 messages pass through, and
                // others become the generic detail-creation message.
                if (e.Class == 16 && !string.IsNullOrEmpty(e.Message))
                {
                    BillHandleResultException.ThrowError(true, e.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
                }
            }
            catch (Exception e)
            {
                this.Logger.Error(e);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        #endregion
    }
}
