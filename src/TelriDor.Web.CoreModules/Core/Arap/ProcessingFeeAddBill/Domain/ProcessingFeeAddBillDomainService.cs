/*
 * Saves, posts and loads one kind of receivable/payable bill, keeping the bill entity and the open
 * database context in instance properties that the private helpers read. Save and Pass first check
 * the bill's current audit status through an audit provider, using a separate short-lived context.
 * They then run the database writes inside one transaction on the shared IDbContext. A
 * BillHandleResultException thrown inside that transaction is rolled back and returned as the
 * result, while any other exception is rolled back and rethrown. SaveCore, PassCore, BillIndexSave
 * and BillDetailDTSave work only after Save or Pass has set both properties and begun the
 * transaction. LoadBill reads the header and detail rows through two stored procedures.
 */
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core;
using TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeAddBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models.Auditing;
using System;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeAddBill.Domain
{
    /// <summary>
    /// 加工费调增单领域服务
    /// </summary>
    public class ProcessingFeeAddBillDomainService : IProcessingFeeAddBillDomainService, Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
        /// 数据库上下文
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 加工费调增单-实体
        /// </summary>
        protected ProcessingFeeAddBillEntity ProcessingFeeAddBillEntity { get; set; }

        /// <summary>
        /// 数据库访问工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// 领域服务-基础调用类
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// 加工费调增单-验证类
        /// </summary>
        protected IProcessingFeeAddBillDomainValidator Validator { get; set; }

        /// <summary>
        /// 日志工厂类
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ProcessingFeeAddBillDomainService(IDbContextFactory dbContextFacotry)
        {
            // The factory is the only injected dependency; the audit provider, mapper, base
            // service and validator are all created or resolved during each call.
            DbContextFacotry = dbContextFacotry;
        }

        #region 单据-操作

        /// <summary>
        /// 保存
        /// </summary>
        public BillHandleResult Save(ProcessingFeeAddBillEntity entity)
        {
            // The check runs before any property is assigned, so a null call leaves the instance
            // state untouched.
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            // Shared with SaveCore and the two save helpers, which read it and, for a new bill,
            // write the generated BillNumberId back into it, so the caller's entity ends up
            // carrying the new id.
            ProcessingFeeAddBillEntity = entity;

            // Resolved from the container on every call rather than injected; the same provider
            // instance serves the status query, the verification and the status update below.
            var auditProvider = IocInstance.Resolve<IBillAuditingProvider>();
            //每次重新设置，避免修改单据-审核状态不对的问题
            this.ProcessingFeeAddBillEntity.IfAudit = IfAuditStatus.NoNeedAudit;
            // Bills flagged IsIni skip both this status check and the audit verification after
            // saving, so they are written with IfAudit left at NoNeedAudit.
            if (!this.ProcessingFeeAddBillEntity.IsIni)
            {
                using (IDbContext dbContext = DbContextFacotry.Create())
                {
                    // Identifies the stored bill by id and type; for a new bill the id is still -1
                    // at this point.
                    QueryBillStatusDto model = new QueryBillStatusDto
                    {
                        BillnumberID = this.ProcessingFeeAddBillEntity.BillNumberId,
                        BillType = this.ProcessingFeeAddBillEntity.BillType
                    };
                    IfAuditStatus result = auditProvider.QueryBillStatus(dbContext, model);
                    // Statuses other than the ones handled below keep the queried value, and that
                    // value is what BillIndexSave later writes as @IfAudit.
                    this.ProcessingFeeAddBillEntity.IfAudit = result;
                    // A bill that needs no audit, or one that was turned down, is saved back as an
                    // original draft. For example, editing a rejected bill resets it so it can
                    // enter the audit flow again.
                    if (result == IfAuditStatus.NoNeedAudit || result == IfAuditStatus.TurnDown)
                    {
                        this.ProcessingFeeAddBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                    }
                    // Bills in or waiting for audit are refused before any transaction opens, so
                    // nothing is written.
                    if (result == IfAuditStatus.Auditing || result == IfAuditStatus.WaitAudit)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = this.ProcessingFeeAddBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", this.ProcessingFeeAddBillEntity.BillCode)
                        };
                    }
                    // A bill that has already passed audit cannot be re-saved. Pass does not
                    // refuse this status.
                    if (result == IfAuditStatus.AuditedPass)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = this.ProcessingFeeAddBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", this.ProcessingFeeAddBillEntity.BillCode)
                        };
                    }
                }
            }

            // The context is stored in the property so that SaveCore, BaseDomainService, the
            // validator and both save helpers share one connection and transaction. It is disposed
            // when this block ends.
            using (this.IDbContext = DbContextFacotry.Create())
            {
                // All writes are in one transaction: the index row, detail rows, annexes, account
                // types, custom columns, code seed and initial-bill effect. A failure in any step
                // undoes them all.
                this.IDbContext.BeginTransaction();
                try
                {
                    // Validation and stored-procedure failures surface as
                    // BillHandleResultException through ThrowError, which the next catch turns
                    // into a returned result.
                    SaveCore();
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // The rollback comes before returning, so a rejected save leaves no partial
                    // index or detail rows.
                    this.IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    // Unexpected exceptions also roll back, but they propagate to the caller
                    // instead of becoming a result.
                    this.IDbContext.Rollback();
                    throw;
                }
            }
            // This runs after the commit, so the bill is already stored. The Error result below
            // reports the verifier's message but does not undo the save.
            if (!this.ProcessingFeeAddBillEntity.IsIni)
            {
                //验证审核与否
                //配置映射
                MapperConfiguration cfg = new MapperConfiguration(configExpression =>
                {
                    // The configuration is rebuilt on every call. The second map lets the nested
                    // detail collection of the entity map onto the detail parameter type.
                    configExpression.CreateMap<ProcessingFeeAddBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<ProcessingFeeAddBillDetailEntity, AuditingReasonDetailsParams>();
                });
                //执行映射
                IMapper mapper = cfg.CreateMapper();
                //创建实体
                AuditingReasonParams rarParams = mapper.Map<AuditingReasonParams>(this.ProcessingFeeAddBillEntity);
                // The user-defined index and detail values are assigned explicitly after mapping,
                // so whatever the mapper produced for them is replaced.
                rarParams.UserDefineIndex = this.ProcessingFeeAddBillEntity.UserDefineIndex;
                rarParams.UserDefineDetail = this.ProcessingFeeAddBillEntity.UserDefineDetail;

                //验证审核相关方法
                AuditingVerifyResult verifyResult = auditProvider.Verify(rarParams);
                //审核方案验证-》验证错误
                if (verifyResult.Result(AuditingResult.Error))
                {
                    // This is the only return in Save that sets State to Error. The message comes
                    // straight from the audit verifier.
                    return new BillHandleResult()
                    {
                        BillNumberid = this.ProcessingFeeAddBillEntity.BillNumberId,
                        State = BillHandleState.Error,
                        Type = MsgType.WithError,
                        Message = verifyResult.Msg
                    };
                }
                //审核方案验证-》无需审核单据直接通过串单保存成功
                else if (verifyResult.Result(AuditingResult.WithAuditConfirm))
                {
                    // MsgType.WithAuditConfirm with the verifier's message in MetaData tells the caller the
                    // bill was saved but follows the no-audit path.
                    return new BillHandleResult()
                    {
                        BillNumberid = this.ProcessingFeeAddBillEntity.BillNumberId,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = verifyResult.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                    };
                }
                //修改其他的单据为待审核状态
                else if (verifyResult.Result(AuditingResult.NotSet) || verifyResult.Result(AuditingResult.NotMatchConditions))
                {
                    // When no audit scheme is set or none matches, the stored audit flag is set to
                    // NoNeedAudit. This uses a new context outside the already committed
                    // transaction, so a failure here does not affect the saved bill.
                    using (IDbContext dbContext = DbContextFacotry.Create())
                    {
                        BillAuditUpdateDto model = new BillAuditUpdateDto
                        {
                            BillnumberID = this.ProcessingFeeAddBillEntity.BillNumberId,
                            BillType = this.ProcessingFeeAddBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };
                        // Verifier results other than the four tested above skip this update and
                        // fall through to the ordinary success result.
                        auditProvider.UpdateBillIfAudit(dbContext, model);
                    }
                }
            }

            // Reached by initial bills, by the NotSet and NotMatchConditions cases after the flag
            // update, and by any other verifier result.
            return new BillHandleResult()
            {
                BillNumberid = this.ProcessingFeeAddBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// 过账
        /// </summary>
        public BillHandleResult Pass(ProcessingFeeAddBillEntity entity)
        {
            // As in Save, the check comes before the shared entity property is replaced.
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }
            ProcessingFeeAddBillEntity = entity;

            // This default is overwritten by the status query below. It matters only because the
            // value is checked again inside the transaction.
            IfAuditStatus auditStatus = IfAuditStatus.OriginalDraft;
            var auditProvider = IocInstance.Resolve<IBillAuditingProvider>();
            // Unlike Save, the check runs for initial bills too, and a bill that has passed audit
            // is allowed to continue to posting.
            using (IDbContext dbContext = DbContextFacotry.Create())
            {
                QueryBillStatusDto model = new QueryBillStatusDto
                {
                    BillnumberID = this.ProcessingFeeAddBillEntity.BillNumberId,
                    BillType = this.ProcessingFeeAddBillEntity.BillType
                };
                // The raw status is kept in auditStatus for the later AuditedPass test, while the
                // entity may be normalised to OriginalDraft below.
                auditStatus = auditProvider.QueryBillStatus(dbContext, model);
                //每次重新设置，避免修改单据-审核状态不对的问题
                this.ProcessingFeeAddBillEntity.IfAudit = auditStatus;
                if (auditStatus == IfAuditStatus.NoNeedAudit || auditStatus == IfAuditStatus.TurnDown)
                {
                    this.ProcessingFeeAddBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                // Bills in or waiting for audit cannot be posted; the method returns before
                // opening the transaction.
                if (auditStatus == IfAuditStatus.Auditing || auditStatus == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = this.ProcessingFeeAddBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", this.ProcessingFeeAddBillEntity.BillCode)
                    };
                }
            }

            // The local variable owns disposal. The property is set to it so that SaveCore and
            // PassCore use the same connection and transaction.
            using (IDbContext iDbContext = DbContextFacotry.Create())
            {
                this.IDbContext = iDbContext;
                this.IDbContext.BeginTransaction();
                try
                {
                    // The bill is re-saved before posting only when one of these two settings is
                    // on. When both are off, the entity must already carry its stored
                    // BillNumberId, because nothing assigns a new one and posting runs against the
                    // stored rows.
                    if (LimitSetting.LIMIT_PAY_ADD_BILL || LimitSetting.LIMIT_PAY_ADD_MODIFY)
                    {
                        SaveCore();
                    }

                    //已审核的单据不需要再验证
                    if (auditStatus != IfAuditStatus.AuditedPass)
                    {
                        //是否开启校验方案控制-单据已经保存成功。
                        //配置映射
                        MapperConfiguration cfg = new MapperConfiguration(configExpression =>
                        {
                            // These are the same two maps as in Save, so the verifier sees the
                            // same header and detail shape on both paths.
                            configExpression.CreateMap<ProcessingFeeAddBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<ProcessingFeeAddBillDetailEntity, AuditingReasonDetailsParams>();
                        });
                        //执行映射
                        IMapper mapper = cfg.CreateMapper();
                        //创建实体
                        AuditingReasonParams rarParams = mapper.Map<AuditingReasonParams>(this.ProcessingFeeAddBillEntity);
                        // The user-defined fields are copied by hand after mapping, as in Save.
                        rarParams.UserDefineIndex = this.ProcessingFeeAddBillEntity.UserDefineIndex;
                        rarParams.UserDefineDetail = this.ProcessingFeeAddBillEntity.UserDefineDetail;
                        
                        //验证审核相关方法
                        AuditingVerifyResult verifyResult = auditProvider.Verify(rarParams);
                        //审核方案验证-》验证错误
                        if (verifyResult.Result(AuditingResult.Error))
                        {
                            // Unlike Save, the verification here is inside the transaction.
                            // Throwing lands in the catch below, which rolls back any SaveCore
                            // writes together with the refusal.
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = this.ProcessingFeeAddBillEntity.BillNumberId,
                                Message = verifyResult.Msg,
                                Type = MsgType.WithError
                            });

                        }
                        //审核方案验证-》无需审核单据直接通过串单保存成功
                        else if (verifyResult.Result(AuditingResult.WithAuditConfirm))
                        {
                            // The committed work includes the SaveCore writes but not PassCore, so
                            // the bill is saved but not posted when the verifier asks for audit
                            // confirmation.
                            this.IDbContext.Commit();
                            return new BillHandleResult()
                            {
                                BillNumberid = this.ProcessingFeeAddBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = verifyResult.Msg,
                                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                            };
                        }
                        //修改其他的单据为待审核状态
                        else
                        {
                            // Every verifier result other than Error and WithAuditConfirm lands
                            // here, not just NotSet and NotMatchConditions. The flag update shares
                            // the posting transaction, so it is undone if posting fails.
                            BillAuditUpdateDto auditingmodel = new BillAuditUpdateDto
                            {
                                BillnumberID = this.ProcessingFeeAddBillEntity.BillNumberId,
                                BillType = this.ProcessingFeeAddBillEntity.BillType,
                                UpdateStatus = IfAuditStatus.NoNeedAudit
                            };
                            auditProvider.UpdateBillIfAudit(this.IDbContext, auditingmodel);
                        }

                    }

                    // Posting runs for already audited bills and for bills whose verification fell
                    // into the branch above. Any failure in it is thrown and rolls back
                    // everything, including the flag update.
                    PassCore();

                    // A single commit covers the optional save, the audit flag update, the posting
                    // procedure and the code seed written in PassCore.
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

            return new BillHandleResult()
            {
                BillNumberid = this.ProcessingFeeAddBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID">单据标识</param>
        public ProcessingFeeAddBillOutputEntity LoadBill(long billNumberID)
        {
            // The empty instance is replaced by the queried header; it is returned only if the
            // query succeeds.
            ProcessingFeeAddBillOutputEntity headData = new ProcessingFeeAddBillOutputEntity();
            // Reading happens without a transaction and without touching the shared IDbContext or
            // entity properties, so LoadBill does not depend on Save or Pass.
            using (IDbContext dbContext = DbContextFacotry.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@billNumberID", billNumberID);
                // Only the first header row is used. A missing bill raises MessageException rather
                // than a BillHandleResult.
                var list = dbContext.Query<ProcessingFeeAddBillOutputEntity>("[Web_Stat_ArApBillIndexDraftQuery]", parameters, commandType: CommandType.StoredProcedure).FirstOrDefault();
                if (list == null) throw new MessageException("单据不存在");

                headData = list;
                // The same parameter set, holding only the bill id, is reused for the detail
                // procedure.
                var detail = dbContext.Query<AddebtBillDetailOutputEntity>("[Web_Stat_AddebtBillDetailDraftQuery]", parameters, commandType: CommandType.StoredProcedure).ToList();
                headData.Details = detail;
            }
            return headData;
        }
        #endregion

        #region 核心次要方法 暂时不开放原子性的接口

        /// <summary>
        /// 保存核心次要方法
        /// </summary>
        private void SaveCore()
        {
            // Both objects are built on the current context so their writes join the open
            // transaction. This must run after Save or Pass has set IDbContext and begun the
            // transaction.
            BaseUtil = new BaseDomainService(this.IDbContext);
            Validator = new ProcessingFeeAddBillDomainValidator(IDbContext, this.ProcessingFeeAddBillEntity);
            // Validation runs before any write in this method.
            this.Validator.ProcessValidation(true, false);

            //注意：取消初始化单据效力，不抛异常，且要在验证之前
            //初始化后效力不能生效（因为需要生成新的单据标识，初始，只生成索引表，不生成关系表，发生效力时要生成关系表）
            if (this.ProcessingFeeAddBillEntity.IsIni && this.ProcessingFeeAddBillEntity.BillNumberId != -1)
            {
                // A new initial bill still has id -1 and has no earlier effect to remove, so the
                // removal is limited to initial bills that already exist.
                BaseUtil.DelIniBillEffect(this.ProcessingFeeAddBillEntity.BillNumberId, this.ProcessingFeeAddBillEntity.BillType);
            }

            // This must come first. For a new bill it assigns the BillNumberId that the detail
            // rows, annexes, account types, custom columns and seed below are keyed by.
            BillIndexSave();

            BillDetailDTSave();

            BaseUtil.SaveAnnex(this.ProcessingFeeAddBillEntity.BillType, this.ProcessingFeeAddBillEntity.FileIDList, this.ProcessingFeeAddBillEntity.BillNumberId);
            BaseUtil.SaveMultAtype(this.ProcessingFeeAddBillEntity.MultAType, this.ProcessingFeeAddBillEntity.BillNumberId, this.ProcessingFeeAddBillEntity.BillType);
            BaseUtil.CustomColumnsSave(this.ProcessingFeeAddBillEntity.BillNumberId, (int)this.ProcessingFeeAddBillEntity.BillType,
                                      this.ProcessingFeeAddBillEntity.UserDefineIndex, this.ProcessingFeeAddBillEntity.UserDefineDetail);
            // With this setting at "0" the code seed is recorded at save time. With "2" PassCore
            // records it at posting instead, and any other value records it in neither place.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(this.ProcessingFeeAddBillEntity.BillNumberId, this.ProcessingFeeAddBillEntity.BillDate, this.ProcessingFeeAddBillEntity.BillType, this.ProcessingFeeAddBillEntity.BillCode);
            }
            if (this.ProcessingFeeAddBillEntity.IsIni)
            {
                // The effect is re-created only after the index and details exist, pairing with
                // the removal at the start.
                BaseUtil.SaveIniBillEffect(this.ProcessingFeeAddBillEntity.BillNumberId, this.ProcessingFeeAddBillEntity.BillType);
            }
        }

        /// <summary>
        /// 过账核心次要方法
        /// </summary>
        private void PassCore()
        {
            // The posting validator is built on the same context, so it sees rows written earlier
            // in the same transaction by SaveCore.
            Validator = new ProcessingFeeAddBillDomainValidator(IDbContext, this.ProcessingFeeAddBillEntity);
            this.Validator.PassProcessValidation();

            // The base service is recreated here because Pass may skip SaveCore, which would
            // otherwise be the only place that sets it.
            BaseUtil = new BaseDomainService(this.IDbContext);

            // Both values keep their defaults if the call throws; ThrowError in the catch is then
            // the only outcome path used.
            int returnValue = 0;
            string strMsg = string.Empty;
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // The poster recorded is the current session user, not a field of the entity.
                parameters.Add("@Poster", SessionManager.EID);
                parameters.Add("@intBillNumberID", this.ProcessingFeeAddBillEntity.BillNumberId);
                parameters.Add("@intBillType", (int)this.ProcessingFeeAddBillEntity.BillType);
                // The procedure reports success or failure through these two output parameters
                // rather than through an exception.
                parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                // The transaction is passed explicitly so that posting joins the same unit of work
                // as the save and the audit update.
                this.IDbContext.Execute("GP_Post_ARAP", parameters, transaction: this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                returnValue = parameters.Get<int>("@intReturn");
                strMsg = parameters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the procedure call, including connection errors, goes to
                // ThrowError with the PassError type.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }

            // A negative code means posting failed. ThrowError first gets the procedure's message
            // with the condition that it is non-empty, then the generic message carrying the code.
            // For example, -3 with an empty message yields the generic text ending in 【-3】.
            if (returnValue < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", returnValue));
            }
            // This is the posting-time counterpart of the "0" branch in SaveCore.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                BaseUtil.SaveSeed(this.ProcessingFeeAddBillEntity.BillNumberId, this.ProcessingFeeAddBillEntity.BillDate, this.ProcessingFeeAddBillEntity.BillType, this.ProcessingFeeAddBillEntity.BillCode);
            }
        }

        #region 单据-基础类

        /// <summary>
        /// 单据索引-保存
        /// </summary>
        private void BillIndexSave()
        {
            // The header totals come from the loops below, not from this array.
            string[] bills = {
                "CompleteTotal",
                "NCompleteTotal"
            };

            // The header totals are summed from the detail lines, and any totals set on the entity
            // are ignored. For example, lines with CompleteTotal 100 and 50.5 send @CompleteTotal
            // 150.5, while an empty detail list sends 0.
            decimal SumCompleteTotal = 0, SumNCompleteTotal = 0;
            foreach (var item in ProcessingFeeAddBillEntity.Details)
            {
                SumCompleteTotal += item.CompleteTotal;
                SumNCompleteTotal += item.NCompleteTotal;
            }
            // An id of -1 marks a bill not yet stored, which is inserted. Any other id updates the
            // existing index row.
            if (ProcessingFeeAddBillEntity.BillNumberId == -1)
            {
                int returnValue = 0;
                try
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@BillDate", this.ProcessingFeeAddBillEntity.BillDate);
                    parameters.Add("@BillCode", this.ProcessingFeeAddBillEntity.BillCode);
                    parameters.Add("@BillType", this.ProcessingFeeAddBillEntity.BillType);
                    parameters.Add("@BID", this.ProcessingFeeAddBillEntity.BID);
                    parameters.Add("@DealBID", this.ProcessingFeeAddBillEntity.DealBID);
                    parameters.Add("@EID", this.ProcessingFeeAddBillEntity.EID);
                    parameters.Add("@DID", this.ProcessingFeeAddBillEntity.DID);
                    parameters.Add("@SID", this.ProcessingFeeAddBillEntity.SID);
                    parameters.Add("@CID", this.ProcessingFeeAddBillEntity.CID);
                    parameters.Add("@Rate", this.ProcessingFeeAddBillEntity.Rate);
                    // The insert records the entity's Maker, while the update branch records the
                    // session user as Reviser.
                    parameters.Add("@Maker", this.ProcessingFeeAddBillEntity.Maker);
                    parameters.Add("@TotalMoney", this.ProcessingFeeAddBillEntity.TotalMoney);
                    parameters.Add("@NTotalMoney", this.ProcessingFeeAddBillEntity.NTotalMoney);
                    parameters.Add("@PreferenceMoney", this.ProcessingFeeAddBillEntity.PreferenceMoney);
                    parameters.Add("@NPreferenceMoney", this.ProcessingFeeAddBillEntity.NPreferenceMoney);
                    parameters.Add("@Period", this.ProcessingFeeAddBillEntity.Period);
                    parameters.Add("@Explain", this.ProcessingFeeAddBillEntity.Explain);
                    parameters.Add("@Comment", this.ProcessingFeeAddBillEntity.Comment);
                    // The index row is always written as a draft here; PassCore runs the posting
                    // procedure separately.
                    parameters.Add("@Draft", true);
                    // This is the value that Save or Pass normalised, such as OriginalDraft for a
                    // turned-down bill.
                    parameters.Add("@IfAudit", this.ProcessingFeeAddBillEntity.IfAudit);
                    parameters.Add("@IfYearBill", this.ProcessingFeeAddBillEntity.IfYearBill);
                    parameters.Add("@IsIni", this.ProcessingFeeAddBillEntity.IsIni);
                    parameters.Add("@SettleStyle", this.ProcessingFeeAddBillEntity.SettleStyle);
                    parameters.Add("@SettleState", this.ProcessingFeeAddBillEntity.SettleState);
                    parameters.Add("@ImportType", this.ProcessingFeeAddBillEntity.ImportType);
                    parameters.Add("@ATID", this.ProcessingFeeAddBillEntity.ATID);
                    parameters.Add("@ARAPACID", this.ProcessingFeeAddBillEntity.ARAPACID);
                    parameters.Add("@ChargeOffBID", this.ProcessingFeeAddBillEntity.ChargeOffBID);
                    parameters.Add("@ChargeOffType", this.ProcessingFeeAddBillEntity.ChargeOffType);
                    parameters.Add("@ChargeOffTotal", this.ProcessingFeeAddBillEntity.ChargeOffTotal);
                    parameters.Add("@NChargeOffTotal", this.ProcessingFeeAddBillEntity.NChargeOffTotal);
                    parameters.Add("@CompleteTotal", SumCompleteTotal);
                    parameters.Add("@NCompleteTotal", SumNCompleteTotal);
                    parameters.Add("@WriteOff", this.ProcessingFeeAddBillEntity.WriteOff);
                    parameters.Add("@IsCheckAccount", this.ProcessingFeeAddBillEntity.IsCheckAccount);
                    parameters.Add("@Reconciliation", this.ProcessingFeeAddBillEntity.Reconciliation);
                    // On success the procedure returns the new bill id here; a negative value
                    // signals failure.
                    parameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    this.IDbContext.Execute("Gp_InsertARAPIndex", parameters, transaction: this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    returnValue = parameters.Get<int>("@returnValue");
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    // The original exception is logged before being replaced with a user-facing
                    // message.
                    this.Logger.Error(ex);
                    // Severity class 16 is the level used for errors raised from T-SQL by default,
                    // so such messages are passed to the user. Other SQL errors get the generic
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
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                // The id is assigned only after this check, so the entity keeps -1 whenever
                // creation fails.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", returnValue));
                }

                // Writing the id back lets BillDetailDTSave, the base service calls and the
                // returned BillHandleResult use the new id.
                this.ProcessingFeeAddBillEntity.BillNumberId = returnValue;
            }
            else
            {
                int returnValue = 0;
                string strMsg = string.Empty;
                try
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    // The update branch leaves BillNumberId unchanged on the entity.
                    parameters.Add("@BillNumberId", this.ProcessingFeeAddBillEntity.BillNumberId);
                    parameters.Add("@BillDate", this.ProcessingFeeAddBillEntity.BillDate);
                    parameters.Add("@BillCode", this.ProcessingFeeAddBillEntity.BillCode);
                    parameters.Add("@BillType", this.ProcessingFeeAddBillEntity.BillType);
                    parameters.Add("@BID", this.ProcessingFeeAddBillEntity.BID);
                    parameters.Add("@DealBID", this.ProcessingFeeAddBillEntity.DealBID);
                    parameters.Add("@EID", this.ProcessingFeeAddBillEntity.EID);
                    parameters.Add("@DID", this.ProcessingFeeAddBillEntity.DID);
                    parameters.Add("@SID", this.ProcessingFeeAddBillEntity.SID);
                    parameters.Add("@CID", this.ProcessingFeeAddBillEntity.CID);
                    parameters.Add("@Rate", this.ProcessingFeeAddBillEntity.Rate);
                    // The reviser comes from the session, not from the entity.
                    parameters.Add("@Reviser", SessionManager.EID);
                    parameters.Add("@TotalMoney", this.ProcessingFeeAddBillEntity.TotalMoney);
                    parameters.Add("@NTotalMoney", this.ProcessingFeeAddBillEntity.NTotalMoney);
                    parameters.Add("@PreferenceMoney", this.ProcessingFeeAddBillEntity.PreferenceMoney);
                    parameters.Add("@NPreferenceMoney", this.ProcessingFeeAddBillEntity.NPreferenceMoney);
                    parameters.Add("@Period", this.ProcessingFeeAddBillEntity.Period);
                    parameters.Add("@Explain", this.ProcessingFeeAddBillEntity.Explain);
                    parameters.Add("@Comment", this.ProcessingFeeAddBillEntity.Comment);
                    parameters.Add("@IfAudit", this.ProcessingFeeAddBillEntity.IfAudit);
                    parameters.Add("@IfYearBill", this.ProcessingFeeAddBillEntity.IfYearBill);
                    parameters.Add("@IsIni", this.ProcessingFeeAddBillEntity.IsIni);
                    parameters.Add("@SettleStyle", this.ProcessingFeeAddBillEntity.SettleStyle);
                    parameters.Add("@SettleState", this.ProcessingFeeAddBillEntity.SettleState);
                    parameters.Add("@ImportType", this.ProcessingFeeAddBillEntity.ImportType);
                    parameters.Add("@ATID", this.ProcessingFeeAddBillEntity.ATID);
                    parameters.Add("@ARAPACID", this.ProcessingFeeAddBillEntity.ARAPACID);
                    parameters.Add("@ChargeOffBID", this.ProcessingFeeAddBillEntity.ChargeOffBID);
                    parameters.Add("@ChargeOffType", this.ProcessingFeeAddBillEntity.ChargeOffType);
                    parameters.Add("@ChargeOffTotal", this.ProcessingFeeAddBillEntity.ChargeOffTotal);
                    parameters.Add("@NChargeOffTotal", this.ProcessingFeeAddBillEntity.NChargeOffTotal);
                    parameters.Add("@CompleteTotal", SumCompleteTotal);
                    parameters.Add("@NCompleteTotal", SumNCompleteTotal);
                    parameters.Add("@WriteOff", this.ProcessingFeeAddBillEntity.WriteOff);
                    parameters.Add("@IsCheckAccount", this.ProcessingFeeAddBillEntity.IsCheckAccount);
                    parameters.Add("@Reconciliation", this.ProcessingFeeAddBillEntity.Reconciliation);
                    // The update procedure uses a different output pair than the insert: a code
                    // plus a message.
                    parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    this.IDbContext.Execute("Gp_UpdateARAPIndex", parameters, transaction: this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    returnValue = parameters.Get<int>("@intReturn");
                    strMsg = parameters.Get<string>("@strMsg");
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    this.Logger.Error(ex);
                    // This follows the same severity-16 rule as the insert branch, with the
                    // update-specific generic message.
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

                // A code of -1 means the draft is invalid or deleted. Any other negative code
                // gives the generic update message with the procedure's message appended; for
                // example, -2 with message m ends in "m".
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(returnValue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", strMsg));
                }
            }
        }

        /// <summary>
        /// 单据明细-保存[DataTable]
        /// </summary>
        private void BillDetailDTSave()
        {
            // The array fixes the column names and their order for the table passed to the detail
            // procedure.
            string[] bills = {
                "BillNumberID",
                "Remarks",
                "BID",
                "RedWord",
                "TeamNo",
                "SID",
                "Total",
                "NTotal",
                "CompleteTotal",
                "NCompleteTotal",
                "IniCompleteTotal",
                "IniNCompleteTotal",
                "ChargeOffTotal",
                "NChargeOffTotal",
                "ShowOrder",
                "AlertDay",
                "IfStopMoney",
                "Draft",
                "IsIni",
                "Billtype"
            };
            // The columns are added without a type, so DataTable makes each one a string column
            // and stores every value as text.
            DataTable dt = new DataTable();
            foreach (string item in bills)
            {
                dt.Columns.Add(item);
            }
            foreach (ProcessingFeeAddBillDetailEntity item in this.ProcessingFeeAddBillEntity.Details)
            {
                DataRow dr = dt.NewRow();
                // This is read after BillIndexSave, so new bills carry the freshly generated id
                // rather than -1.
                dr["BillNumberID"] = this.ProcessingFeeAddBillEntity.BillNumberId;
                dr["Remarks"] = item.Remarks;
                dr["BID"] = item.BID;
                dr["RedWord"] = item.RedWord;
                dr["TeamNo"] = item.TeamNo;
                // SID, IsIni and Billtype are copied from the header, so every line shares the
                // bill's values regardless of what the detail entity holds.
                dr["SID"] = this.ProcessingFeeAddBillEntity.SID;
                dr["Total"] = item.Total;
                dr["NTotal"] = item.NTotal;
                dr["CompleteTotal"] = item.CompleteTotal;
                dr["NCompleteTotal"] = item.NCompleteTotal;
                dr["IniCompleteTotal"] = item.IniCompleteTotal;
                dr["IniNCompleteTotal"] = item.IniNCompleteTotal;
                dr["ChargeOffTotal"] = item.ChargeOffTotal;
                dr["NChargeOffTotal"] = item.NChargeOffTotal;
                // The display order comes from each line's __RowIndex, so the saved order follows
                // that value, not the list position.
                dr["ShowOrder"] = item.__RowIndex;
                dr["AlertDay"] = item.AlertDay;
                dr["IfStopMoney"] = item.IfStopMoney;
                // Detail lines are always written as drafts, matching the draft flag sent for a
                // new index row.
                dr["Draft"] = true;
                dr["IsIni"] = this.ProcessingFeeAddBillEntity.IsIni;
                dr["Billtype"] = (int)this.ProcessingFeeAddBillEntity.BillType;
                dt.Rows.Add(dr);
            }
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // All lines go in one call as a single table parameter. An empty detail list still
                // calls the procedure, with zero rows.
                parameters.Add("@details", dt);
                // The call joins the open transaction, so failed detail writes roll back the index
                // row written just before.
                this.IDbContext.Execute("Gp_InsertAdDebtBillDT", parameters, transaction: this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                this.Logger.Error(ex);
                // This uses the same severity-16 rule as the index save: procedure-raised messages
                // pass through, and anything else gets the generic detail-creation message.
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
                // Non-SQL errors, such as a failure while building parameters, are logged and
                // reported with the generic detail message.
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }

        #endregion

        #endregion
    }
}
