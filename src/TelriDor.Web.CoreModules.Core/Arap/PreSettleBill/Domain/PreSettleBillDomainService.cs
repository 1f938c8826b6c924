/*
 * Writes pre-receipt/pre-payment bills (header index plus detail rows) to the database through
 * stored procedures, runs them through an auditing provider, optionally posts them with
 * GP_Post_ARAP, and reads draft bills back. Save and Pass each first check the bill's current
 * audit status on a short-lived context. They then open one transactional DbContext that SaveCore,
 * PassCore, BillIndexSave and BillDetailDTSave all share. Business failures deep in those helpers
 * surface as BillHandleResultException, which the public methods turn into a rollback plus a
 * returned BillHandleResult. Because the bill, context, helper and validator live in instance
 * properties set per call, one instance should handle one call at a time.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Connect;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Verifications;
using TelriDor.Web.CoreModules.Core.Arap.PreSettleBill.Dtos;
using TelriDor.Web.CoreModules.Core.Arap.PreSettleBill.Logic.Handles.Passes;
using TelriDor.Web.CoreModules.Core.Arap.PreSettleBill.Queries.Info;
using TelriDor.Web.CoreModules.Core.Arap.PreSettleBill.Validation;
using TelriDor.Web.CoreModules.Core.bas.annex.@base.BaseState;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Enums;
using System;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Arap.PreSettleBill.Domain
{
    /// <summary>
    /// 预收预付账单据
    /// </summary>
    public class PreSettleBillDomainService : IPreSettleBillDomainService, ITransientDependency
    {
        #region 属性
        /// <summary>
        /// Transactional context for the current Save or Pass call; every private helper executes
        /// against it and its Transaction, so it must be assigned and BeginTransaction called
        /// before SaveCore or PassCore run. It is disposed in the finally block but keeps referring
        /// to the disposed object afterwards.
        /// </summary>
        protected DbContext DbContext
        {
            get;
            set;
        }
        /// <summary>
        /// 预收预付账单据
        /// </summary>
        protected PreSettleBillEntity preSettleBillEntity
        {
            // Bill being processed by the current call. BillIndexSave writes the database-issued
            // BillNumberId back into it, so every later step (details, annex, custom columns,
            // seed, posting, auditing) sees the real id of a newly created bill.
            get;
            set;
        }

        /// <summary>
        /// Source of every context used here: short-lived ones for audit-status queries and
        /// updates, and the one stored in DbContext for the transaction.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Recreated over the current DbContext in SaveCore and PassCore, so its writes join the
        /// same transaction.
        /// </summary>
        protected BaseDomainService BaseUtil
        {
            get;
            set;
        }

        /// <summary>
        /// Rebuilt for each operation with the current context and bill; SaveCore calls
        /// ProcessValidation, PassCore calls PassProcessValidation.
        /// </summary>
        protected IPreSettleBillDomainValidator Validator
        {
            get;
            set;
        }

        #endregion

        #region ctor
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbContextFacotry">数据上下文工厂类</param>
        public PreSettleBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        #endregion

        #region 接口实现

        /// <summary>
        /// 保存(修改)预收预付账单
        /// </summary>
        public BillHandleResult Save(PreSettleBillEntity entity)
        {
            // A null bill throws NullReferenceException carrying the type name as its message,
            // before any database access.
            if (entity == null)
            {
                throw new NullReferenceException(nameof(PreSettleBillEntity));
            }

            // Initial (IsIni) bills skip the status check below, so they are written with IfAudit
            // set to 待审核.
            preSettleBillEntity = entity;
            var auditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            preSettleBillEntity.IfAudit = IfAuditStatus.待审核;  //这个属性在新增情况下使用的
            // Non-initial bills read their stored audit status on a separate context outside the
            // transaction, and may be rejected before anything is written.
            if (!preSettleBillEntity.IsIni)
            {
                using (var dbContext = this.DbContextFacotry.Create())
                {
                    var queryParams = new QueryBillStatusDto()
                    {
                        BillnumberID = preSettleBillEntity.BillNumberId,
                        BillType = preSettleBillEntity.BillType
                    };
                    // The stored status replaces the default; it is what BillIndexSave will write
                    // unless changed just below.
                    var bantagIfAudit = auditingProvider.QueryBillStatus(dbContext, queryParams);
                    preSettleBillEntity.IfAudit = bantagIfAudit;
                    //待审核，已驳回时，是否改为草稿状态
                    if (bantagIfAudit == IfAuditStatus.待审核 || bantagIfAudit == IfAuditStatus.已驳回)
                    {
                        // 待审核 and 已驳回 are reset to 未审核, so re-saving such a bill sends it back to
                        // draft status in the index.
                        preSettleBillEntity.IfAudit = IfAuditStatus.未审核;
                    }

                    //如果存在正在审批的单据，并且不是已打回的情况下需要打回待审批状态
                    if (bantagIfAudit == IfAuditStatus.正在审批 || bantagIfAudit == IfAuditStatus.审批不通过)
                    {
                        // 正在审批 and 审批不通过 return an Error result with no State set; nothing has
                        // been written yet, so no rollback is needed.
                        var result = new BillHandleResult
                        {
                            BillNumberid = preSettleBillEntity.BillNumberId,
                            Type = MsgType.Error,
                            Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", preSettleBillEntity.BillCode)
                        };
                        return result;
                    }
                    // Save refuses bills whose status is 审批完成; Pass instead lets them through to
                    // posting.
                    if (bantagIfAudit == IfAuditStatus.审批完成)
                    {
                        var result = new BillHandleResult
                        {
                            BillNumberid = preSettleBillEntity.BillNumberId,
                            Type = MsgType.Error,
                            Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", preSettleBillEntity.BillCode)
                        };
                        return result;
                    }


                }
            }
            // Stored in the property, not a local, because SaveCore and the helpers it calls read
            // DbContext directly.
            DbContext = DbContextFacotry.Create();

            try
            {
                // SaveCore's index, detail, annex, custom-column, seed and initial-effect writes
                // all use DbContext.Transaction, so they commit or roll back together.
                DbContext.BeginTransaction();

                //修改初始化单据时,要删除原先保存的单据影响
                SaveCore();
                DbContext.Commit();
            }
            catch (BillHandleResultException ex)
            {
                // Helpers report expected failures by throwing BillHandleResultException through
                // ThrowError; these are rolled back and returned as a result, while any other
                // exception is rolled back and rethrown.
                DbContext.Rollback();
                return ex.HandleResult;
            }
            catch
            {
                DbContext.Rollback();
                throw;
            }
            finally
            {
                DbContext?.Dispose();
            }

            // Auditing verification runs only after the commit, so whatever Verify returns below,
            // the bill's data is already saved.
            if (!preSettleBillEntity.IsIni)
            {
                //构建保存前调用方法的参数对象类
                var reasonParam = new MapperConfiguration(configExpression =>
                    {
                        // Configuration is built on every call; the second map lets the bill's
                        // detail items be converted along with the header into the auditing
                        // parameters.
                        configExpression.CreateMap<PreSettleBillEntity, AuditingReasonParams>();
                        configExpression.CreateMap<PreSettleBillDetailEntity, AuditingReasonDetailsParams>();
                    }).CreateMapper()
                .Map<AuditingReasonParams>(preSettleBillEntity);


                var verifyResult = auditingProvider.Verify(reasonParam);
                // A verification error returns State Error with the provider's message, but the
                // committed save is not undone.
                if (verifyResult.Result(AuditingResult.Error))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = preSettleBillEntity.BillNumberId,
                        State = BillHandleState.Error,
                        Type = MsgType.Error,
                        Message = verifyResult.Msg
                    };
                }
                //不需要走审核流程
                if (verifyResult.Result(AuditingResult.不需审核))
                {
                    // 不需审核 returns State Save and Type Need, with the provider's message placed in
                    // MetaData and a plain success text in Message.
                    return new BillHandleResult()
                    {
                        BillNumberid = preSettleBillEntity.BillNumberId,
                        State = BillHandleState.Save,
                        Type = MsgType.Need,
                        MetaData = verifyResult.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                    };

                }

                //需要走审核流程
                if (verifyResult.Result(AuditingResult.需要审核) || verifyResult.Result(AuditingResult.不需设置审批人))
                {
                    // When auditing is required (需要审核 or 不需设置审批人), the status is set to 待审核 on a
                    // fresh context, outside the transaction that already committed.
                    using (var dbContext = this.DbContextFacotry.Create())
                    {
                        var updateStautsParams = new BillAuditUpdateDto()
                        {
                            BillnumberID = preSettleBillEntity.BillNumberId,
                            BillType = preSettleBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.待审核   //这里使配合前台显示
                        };
                        auditingProvider.UpdateBillIfAudit(dbContext, updateStautsParams);
                    }
                }
            }
            // Reached for initial bills, after the auditing-required update, and for any
            // verification outcome not matched above.
            return new BillHandleResult()
            {
                BillNumberid = preSettleBillEntity.BillNumberId,
                Type = MsgType.Success,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
        }


        /// <summary>
        /// 过账时进行单据的保存并过账操作
        /// </summary>
        /// <param name="entity">预收预付账单据</param> 
        public BillHandleResult Pass(PreSettleBillEntity entity)
        {
            if (entity == null)
            {
                // Unlike Save, the exception message here is the parameter name.
                throw new NullReferenceException(nameof(entity));
            }

            preSettleBillEntity = entity;
            // Placeholder only; always overwritten by the status query below.
            var ifAudit = IfAuditStatus.未审核;
            var auditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            // Same pre-check as Save, but done for initial bills as well, and 审批完成 is not rejected
            // here; it makes the transaction skip verification instead.
            using (var dbContext = this.DbContextFacotry.Create())
            {
                var queryParams = new QueryBillStatusDto()
                {
                    BillnumberID = preSettleBillEntity.BillNumberId,
                    BillType = preSettleBillEntity.BillType
                };
                ifAudit = auditingProvider.QueryBillStatus(dbContext, queryParams);

                preSettleBillEntity.IfAudit = ifAudit;
                //待审核，已驳回时，是否改为草稿状态
                if (ifAudit == IfAuditStatus.待审核 || ifAudit == IfAuditStatus.已驳回)
                {
                    // As in Save, 待审核 and 已驳回 bills are written back as 未审核 if SaveCore runs.
                    preSettleBillEntity.IfAudit = IfAuditStatus.未审核;
                }
                //如果存在正在审批的单据，并且不是已打回的情况下需要打回待审批状态
                if (ifAudit == IfAuditStatus.正在审批 || ifAudit == IfAuditStatus.审批不通过)
                {
                    // Bills under approval or failed approval are refused before the transaction
                    // opens.
                    var result = new BillHandleResult
                    {
                        BillNumberid = preSettleBillEntity.BillNumberId,
                        Type = MsgType.Error,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", preSettleBillEntity.BillCode)
                    };
                    return result;
                }
               
            }

            // The transactional context shared by SaveCore, the status update and PassCore, so
            // posting and saving commit as one unit.
            DbContext = DbContextFacotry.Create();
            try
            {
                DbContext.BeginTransaction();
                //验证单据相关信息
                if ((LimitSetting.LIMIT_PREGATHER_BILL || LimitSetting.LIMIT_PREGATHER_MODIFY))
                {
                    // The bill is saved first only when either limit setting is on; otherwise no
                    // index or detail is written and PassCore posts whatever BillNumberId the
                    // caller supplied.
                    SaveCore();
                }
                // Bills already at 审批完成 skip verification and go straight to posting.
                if (ifAudit != IfAuditStatus.审批完成)
                { 
                    // Mapped inside the transaction after SaveCore, so a new bill is verified with
                    // the BillNumberId it was just given.
                    var reasonParam = new MapperConfiguration(configExpression =>
                    {
                        configExpression.CreateMap<PreSettleBillEntity, AuditingReasonParams>();
                        configExpression.CreateMap<PreSettleBillDetailEntity, AuditingReasonDetailsParams>();
                    }).CreateMapper()
                    .Map<AuditingReasonParams>(preSettleBillEntity);


                    var verifyResult = auditingProvider.Verify(reasonParam);
                    if (verifyResult.Result(AuditingResult.Error))
                    {
                        // Thrown rather than returned so the catch below rolls back anything
                        // SaveCore wrote; this result has no State set.
                        throw new BillHandleResultException(new BillHandleResult()
                        {
                            BillNumberid = preSettleBillEntity.BillNumberId,
                            Message = verifyResult.Msg,
                            Type = MsgType.Error
                        });
                    }
                    if (verifyResult.Result(AuditingResult.不需审核))
                    {
                        // When no audit is needed, the saved data is committed and returned
                        // without posting; the finally block still disposes the context.
                        DbContext.Commit();
                        return new BillHandleResult()
                        {
                            BillNumberid = preSettleBillEntity.BillNumberId,
                            State = BillHandleState.Save,
                            Type = MsgType.Need,
                            MetaData = verifyResult.Msg,
                            Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                        };
                    }
                    // Every other verification outcome marks the bill 待审核 and continues to
                    // posting.
                    var updateStautsParams = new BillAuditUpdateDto()
                    {
                        BillnumberID = preSettleBillEntity.BillNumberId,
                        BillType = preSettleBillEntity.BillType,
                        UpdateStatus = IfAuditStatus.待审核
                    };
                    // Unlike Save, this update goes through the transactional context, so a later
                    // posting failure also undoes it.
                    auditingProvider.UpdateBillIfAudit(DbContext, updateStautsParams);
                }
                //执行过账操作
                PassCore();
                // One commit covers the save, the status update and the posting done by PassCore.
                DbContext.Commit();



            }
            catch (BillHandleResultException ex)
            {
                // A posting or validation failure raised as BillHandleResultException undoes the
                // whole transaction, including the save.
                DbContext.Rollback();
                return ex.HandleResult;
            }
            catch
            {
                DbContext.Rollback();
                throw;
            }
            finally
            {
                DbContext?.Dispose();
            }


            // Success is reported only after the commit and dispose have completed.
            return new BillHandleResult
            {
                BillNumberid = preSettleBillEntity.BillNumberId,
                Type = MsgType.Success,
                Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// 加载、编辑预收预付草稿单据详细信息
        /// </summary>
        /// <param name="billNumberID">单据编号</param>
        /// <returns>PreSettleBillOutputEntity</returns>
        public PreSettleBillOutputEntity LoadBill(long billNumberID)
        {
            // This initial instance is always replaced or abandoned by an exception; it is never
            // returned empty.
            PreSettleBillOutputEntity result = new PreSettleBillOutputEntity();

            using (var db = this.DbContextFacotry.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // The same parameter object feeds both stored procedure calls.
                parameters.Add("@billNumberID", billNumberID);

                // Only the first header row is used; when none comes back, a MessageException is
                // thrown and no detail query runs.
                var bills = db.Query<PreSettleBillOutputEntity>("[Web_Stat_ArApBillIndexDraftQuery]", parameters, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                if (bills == null)
                {
                    throw new MessageException("单据不存在");
                }
                result = bills;

                // ToList materializes the details before the context is disposed at the end of the
                // using block.
                var details = db.Query<PreSettleBillDetailOutputEntity>("[Web_Stat_PreBillDetailDraftQuery]", parameters, null, true, null, CommandType.StoredProcedure).ToList();

                result.Details = details;
            }

            return result;
        }


        #endregion
        #region Save
        /// <summary>
        /// 保存草稿单据数据核心方法
        /// </summary>
        private void SaveCore()
        {
            // Bound to the current transactional DbContext, so annex, custom-column, seed and
            // initial-effect writes share the transaction.
            BaseUtil = new BaseDomainService(DbContext);
            #region 验证操作权限规则
            Validator = new PreSettleBillDomainValidator(DbContext, preSettleBillEntity);
            // Runs before any write, so an exception it raises leaves nothing written by this
            // method.
            Validator.ProcessValidation();
            #endregion



            #region 操作相关的SP准备
            //修改初始化时　,删除原先保存的单据影响
            if (preSettleBillEntity.IsIni && preSettleBillEntity.BillNumberId != -1)
            {
                // When an existing initial bill is edited, its earlier effects are removed before
                // the rows are rewritten; -1 marks a bill not yet in the database, which has no
                // effects to remove.
                BaseUtil.DelIniBillEffect(preSettleBillEntity.BillNumberId, preSettleBillEntity.BillType);
            }
            //开始更新数据库
            BillIndexSave();
            // The index must be saved first: for a new bill it replaces BillNumberId -1 with the
            // database id that the details, annex, custom columns and seed all use.
            BillDetailDTSave();
            BaseUtil.SaveAnnex(preSettleBillEntity.BillType, preSettleBillEntity.FileIDList, preSettleBillEntity.BillNumberId);
            BaseUtil.CustomColumnsSave(preSettleBillEntity.BillNumberId, (int)preSettleBillEntity.BillType, preSettleBillEntity.UserDefineIndex, preSettleBillEntity.UserDefineDetail);
            // Under setting value "0" the code seed is recorded at save time; PassCore handles
            // value "2".
            if (UserConfigSetting.BillCodeCreateTime == "0")//保存时产生单据编码
            {
                BaseUtil.SaveSeed(preSettleBillEntity.BillNumberId, preSettleBillEntity.BillDate, preSettleBillEntity.BillType, preSettleBillEntity.BillCode);
            }

            if (preSettleBillEntity.IsIni)
            {
                // Initial effects are re-applied only after the new index and details exist,
                // mirroring the removal done above.
                BaseUtil.SaveIniBillEffect(preSettleBillEntity.BillNumberId, preSettleBillEntity.BillType);
            }

            #endregion
        }
        #endregion
        #region Pass
        /// <summary>
        /// 过账草稿单据数据核心方法
        /// </summary>
        private void PassCore()
        {
            #region 验证操作权限规则
            Validator = new PreSettleBillDomainValidator(DbContext, preSettleBillEntity);
            // Posting rules are checked inside the transaction, after any save, so a failure here
            // also rolls back the save.
            Validator.PassProcessValidation();
            #endregion
            #region 操作相关SP的录入参数
            // Recreated here because SaveCore may not have run in this Pass call, and SaveSeed
            // below needs a helper bound to the current context.
            BaseUtil = new BaseDomainService(DbContext);

            var isOk = 0;
            var msg = string.Empty;
            try
            {
                var dynamicParameters = new SqlDbParameters();
                // The poster is the session's EID, not the bill's EID.
                dynamicParameters.Add("@Poster", SessionManager.EID);
                dynamicParameters.Add("@intBillNumberID", preSettleBillEntity.BillNumberId);
                dynamicParameters.Add("@intBillType", (int)preSettleBillEntity.BillType);
                dynamicParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                dynamicParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                // Runs on the shared transaction so the posting commits or rolls back with the
                // save.
                DbContext.Execute("GP_Post_ARAP", dynamicParameters, DbContext.Transaction, null, CommandType.StoredProcedure);
                isOk = dynamicParameters.Get<int>("@intReturn");
                msg = dynamicParameters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the call is turned into a BillHandleResultException of
                // ErrorType.Sql, so Pass returns a result instead of crashing.
                BillHandleResultException.ThrowError(true, ErrorType.Sql, ex);
            }

            // A negative return is a failure. The procedure's own message wins when it is
            // non-empty; otherwise a generic text with the code is raised, e.g. -3 with no message
            // gives "…【-3】".
            if (isOk < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(msg), msg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", isOk));
            }
            if (UserConfigSetting.BillCodeCreateTime == "2")//保过账生成单据编码
            {
                // Under setting value "2" the code seed is recorded only after a successful post.
                BaseUtil.SaveSeed(preSettleBillEntity.BillNumberId, preSettleBillEntity.BillDate, preSettleBillEntity.BillType, preSettleBillEntity.BillCode);
            }
            #endregion
        }
        #endregion



        #region 私有方法

        /// <summary>
        /// 保存单据索引
        /// </summary>
        private void BillIndexSave()
        {
            // Only the complete total is converted here, e.g. NCompleteTotal 100 with Rate 6.5
            // gives 650 for @CompleteTotal; the other money fields are passed as the entity holds
            // them.
            decimal completeTotal = preSettleBillEntity.NCompleteTotal * preSettleBillEntity.Rate;
            // -1 is the marker for a new bill and selects the insert procedure; any other id is
            // updated in place.
            if (preSettleBillEntity.BillNumberId == -1)
            {
                int result = 0;
                try
                {
                    var dynamicParameters = new SqlDbParameters();
                    dynamicParameters.Add("@BillDate", preSettleBillEntity.BillDate);
                    dynamicParameters.Add("@BillCode", preSettleBillEntity.BillCode);
                    dynamicParameters.Add("@BillType", preSettleBillEntity.BillType);
                    dynamicParameters.Add("@BID", preSettleBillEntity.BID);
                    dynamicParameters.Add("@DealBID", preSettleBillEntity.DealBID);
                    dynamicParameters.Add("@EID", preSettleBillEntity.EID);
                    dynamicParameters.Add("@DID", preSettleBillEntity.DID);//部门ID
                    dynamicParameters.Add("@SID", preSettleBillEntity.SID);//仓储ID
                    dynamicParameters.Add("@CID", preSettleBillEntity.CID);
                    dynamicParameters.Add("@Rate", preSettleBillEntity.Rate);
                    dynamicParameters.Add("@Maker", preSettleBillEntity.Maker);
                    dynamicParameters.Add("@TotalMoney", preSettleBillEntity.TotalMoney);
                    dynamicParameters.Add("@NTotalMoney", preSettleBillEntity.NTotalMoney);
                    dynamicParameters.Add("@PreferenceMoney", preSettleBillEntity.PreferenceMoney);
                    dynamicParameters.Add("@NPreferenceMoney", preSettleBillEntity.NPreferenceMoney);
                    dynamicParameters.Add("@Period", preSettleBillEntity.Period);
                    dynamicParameters.Add("@Explain", preSettleBillEntity.Explain);
                    dynamicParameters.Add("@Comment", preSettleBillEntity.Comment);
                    // Inserted headers are always flagged as drafts; posting is left to PassCore.
                    dynamicParameters.Add("@Draft", true);
                    dynamicParameters.Add("@IfAudit", preSettleBillEntity.IfAudit);
                    dynamicParameters.Add("@IfYearBill", preSettleBillEntity.IfYearBill);
                    dynamicParameters.Add("@IsIni", preSettleBillEntity.IsIni);
                    dynamicParameters.Add("@SettleStyle", preSettleBillEntity.SettleStyle);
                    dynamicParameters.Add("@SettleState", preSettleBillEntity.SettleState);
                    dynamicParameters.Add("@ImportType", preSettleBillEntity.ImportType);
                    dynamicParameters.Add("@ATID", preSettleBillEntity.ATID);
                    dynamicParameters.Add("@ARAPACID", preSettleBillEntity.ARAPACID);
                    dynamicParameters.Add("@ChargeOffBID", preSettleBillEntity.ChargeOffBID);
                    dynamicParameters.Add("@ChargeOffType", preSettleBillEntity.ChargeOffType);
                    dynamicParameters.Add("@ChargeOffTotal", preSettleBillEntity.ChargeOffTotal);
                    dynamicParameters.Add("@NChargeOffTotal", preSettleBillEntity.NChargeOffTotal);
                    dynamicParameters.Add("@CompleteTotal", completeTotal);
                    dynamicParameters.Add("@NCompleteTotal", preSettleBillEntity.NCompleteTotal);
                    dynamicParameters.Add("@WriteOff", preSettleBillEntity.WriteOff);
                    dynamicParameters.Add("@IsCheckAccount", preSettleBillEntity.IsCheckAccount);
                    dynamicParameters.Add("@Reconciliation", preSettleBillEntity.Reconciliation);
                    dynamicParameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    DbContext.Execute("Gp_InsertARAPIndex", dynamicParameters, DbContext.Transaction, null, CommandType.StoredProcedure);
                    // The output value is the new BillNumberId, or a negative code on failure.
                    result = dynamicParameters.Get<int>("@returnValue");

                }
                catch (System.Data.SqlClient.SqlException sqlEx)
                {
                    Logger.Error(sqlEx);
                    // A SqlException with Class 16 and a message passes that message to the user;
                    // other SQL errors get a generic text. Both are logged first.
                    if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                    {
                        BillHandleResultException.ThrowError(true, sqlEx.Message);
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
                // A negative result aborts with the code appended, e.g. -2 gives "… -2".
                if (result < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {result}");
                }
                // Written back so every later step uses the database id instead of -1.
                preSettleBillEntity.BillNumberId = result;
            }
            else
            {
                int result = 0;
                string msg = String.Empty;
                try
                {
                    //编辑单据要保持与操作员一致
                    var dynamicParameters = new SqlDbParameters();
                    // The update sends neither @Maker nor @Draft; the reviser is taken from the
                    // session rather than from the bill.
                    dynamicParameters.Add("@BillNumberId", preSettleBillEntity.BillNumberId);
                    dynamicParameters.Add("@BillDate", preSettleBillEntity.BillDate);
                    dynamicParameters.Add("@BillCode", preSettleBillEntity.BillCode);
                    dynamicParameters.Add("@BillType", preSettleBillEntity.BillType);
                    dynamicParameters.Add("@BID", preSettleBillEntity.BID);
                    dynamicParameters.Add("@DealBID", preSettleBillEntity.DealBID);
                    dynamicParameters.Add("@EID", preSettleBillEntity.EID);
                    dynamicParameters.Add("@DID", preSettleBillEntity.DID);//部门ID
                    dynamicParameters.Add("@SID", preSettleBillEntity.SID);//仓储ID
                    dynamicParameters.Add("@CID", preSettleBillEntity.CID);
                    dynamicParameters.Add("@Rate", preSettleBillEntity.Rate);
                    dynamicParameters.Add("@Reviser", SessionManager.EID);//操作人就是修改人
                    dynamicParameters.Add("@TotalMoney", preSettleBillEntity.TotalMoney);
                    dynamicParameters.Add("@NTotalMoney", preSettleBillEntity.NTotalMoney);
                    dynamicParameters.Add("@PreferenceMoney", preSettleBillEntity.PreferenceMoney);
                    dynamicParameters.Add("@NPreferenceMoney", preSettleBillEntity.NPreferenceMoney);
                    dynamicParameters.Add("@Period", preSettleBillEntity.Period);
                    dynamicParameters.Add("@Explain", preSettleBillEntity.Explain);
                    dynamicParameters.Add("@Comment", preSettleBillEntity.Comment);

                    dynamicParameters.Add("@IfAudit", preSettleBillEntity.IfAudit);
                    dynamicParameters.Add("@IfYearBill", preSettleBillEntity.IfYearBill);
                    dynamicParameters.Add("@IsIni", preSettleBillEntity.IsIni);
                    dynamicParameters.Add("@SettleStyle", preSettleBillEntity.SettleStyle);
                    dynamicParameters.Add("@SettleState", preSettleBillEntity.SettleState);
                    dynamicParameters.Add("@ImportType", preSettleBillEntity.ImportType);
                    dynamicParameters.Add("@ATID", preSettleBillEntity.ATID);
                    dynamicParameters.Add("@ARAPACID", preSettleBillEntity.ARAPACID);
                    dynamicParameters.Add("@ChargeOffBID", preSettleBillEntity.ChargeOffBID);
                    dynamicParameters.Add("@ChargeOffType", preSettleBillEntity.ChargeOffType);
                    dynamicParameters.Add("@ChargeOffTotal", preSettleBillEntity.ChargeOffTotal);
                    dynamicParameters.Add("@NChargeOffTotal", preSettleBillEntity.NChargeOffTotal);
                    dynamicParameters.Add("@CompleteTotal", completeTotal);
                    dynamicParameters.Add("@NCompleteTotal", preSettleBillEntity.NCompleteTotal);
                    dynamicParameters.Add("@WriteOff", preSettleBillEntity.WriteOff);
                    dynamicParameters.Add("@IsCheckAccount", preSettleBillEntity.IsCheckAccount);
                    dynamicParameters.Add("@Reconciliation", preSettleBillEntity.Reconciliation);
                    dynamicParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    dynamicParameters.Add("@strMsg", String.Empty, DbType.String, ParameterDirection.Output);
                    DbContext.Execute("Gp_UpdateARAPIndex", dynamicParameters, DbContext.Transaction, null, CommandType.StoredProcedure);
                    result = dynamicParameters.Get<int>("@intReturn");
                    msg = dynamicParameters.Get<string>("@strMsg");
                }
                catch (System.Data.SqlClient.SqlException sqlEx)
                {
                    Logger.Error(sqlEx);
                    if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                    {
                        BillHandleResultException.ThrowError(true, sqlEx.Message);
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
                if (result < 0)
                {
                    // -1 gets a specific invalid-or-deleted-draft message; any other negative code
                    // gets the generic message with the code.
                    BillHandleResultException.ThrowError(result == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {result}");
                }
            }
        }
        /// <summary>
        /// 保存单据明细
        /// </summary>
        private void BillDetailDTSave()
        {
            // Column names of the table sent as @details to GP_InsertPreBillDT. Each column is
            // added by name only, so DataTable types it as string and the values are stored as
            // text.
            string[] DTArr = { "BillNumberID", "BillType", "Remarks", "AID", "Total", "TeamNo", "SID", "VipID", "OrderBillId", "OrderBillNumberID", "OrderBillType", "NTotal", "ShowOrder", "Draft", "RedWord", "IsIni" };
            // ShowOrder follows list order starting at 1, e.g. three details get 1, 2 and 3.
            int showOrder = 1;
            //带单据DETAIL表栏位的数据表
            DataTable tmp = new DataTable();
            foreach (string field in DTArr)
            {
                tmp.Columns.Add(field);
            }
            // An empty detail list still sends an empty table to the procedure.
            foreach (var item in preSettleBillEntity.Details)
            {
                DataRow dr = tmp.NewRow();
                // For a new bill this is the id BillIndexSave has just assigned.
                dr["BillNumberID"] = preSettleBillEntity.BillNumberId;
                dr["BillType"] = (int)preSettleBillEntity.BillType;
                dr["Remarks"] = item.Remarks;
                dr["AID"] = item.AID;
                dr["Total"] = item.Total;
                dr["TeamNo"] = item.TeamNo;
                // SID comes from the bill header for every row, not from the detail item.
                dr["SID"] = preSettleBillEntity.SID;
                // A VipID of 0 is stored as -1, e.g. 0 becomes -1 while 42 stays 42.
                dr["VipID"] = item.VipID == 0 ? -1 : item.VipID;
                dr["OrderBillId"] = item.OrderBillId;
                dr["OrderBillNumberID"] = item.OrderBillNumberID;
                dr["OrderBillType"] = item.OrderBillType;
                dr["NTotal"] = item.NTotal;
                dr["ShowOrder"] = showOrder++;
                // Detail rows are always written as drafts, matching the header insert.
                dr["Draft"] = true;
                dr["RedWord"] = item.RedWord;
                dr["IsIni"] = preSettleBillEntity.IsIni;

                tmp.Rows.Add(dr);
            }

            try
            {
                var dynamicParameters = new SqlDbParameters();
                // All rows go to the database in one call; errors are handled with the same Class
                // 16 rule as the index save.
                dynamicParameters.Add("@details", tmp);
                DbContext.Execute("GP_InsertPreBillDT", dynamicParameters, DbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (System.Data.SqlClient.SqlException sqlEx)
            {
                Logger.Error(sqlEx);
                if (sqlEx.Class == 16 && !string.IsNullOrEmpty(sqlEx.Message))
                {
                    BillHandleResultException.ThrowError(true, sqlEx.Message);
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

        #endregion
        #region other
        /// <summary>
        /// Defaults to the container's log when the instance is created; it can be replaced through
        /// the setter.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;
        #endregion


    }
}
