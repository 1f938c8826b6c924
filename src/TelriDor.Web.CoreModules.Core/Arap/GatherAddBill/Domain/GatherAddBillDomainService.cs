/*
 * Loads, saves and posts one ARAP bill through stored procedures. LoadBill reads the header and
 * detail rows. Save and Pass first check the bill's audit state, then open a transaction and store
 * the public DbContext property, which SaveCore, PassCore, BillIndexSave and BillDetailDTSave all
 * use with DbContext.Transaction. These helpers must only run inside that using block, after
 * BeginTransaction. The gatherAddBillEntity property carries the bill between steps, and
 * BillIndexSave writes a newly assigned BillNumberId back into it for every later step. Failures
 * raised as BillHandleResultException are rolled back and returned as results; any other exception
 * is rolled back and rethrown.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.MiniAssembler;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Arap.GatherAddBill.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Arap.GatherAddBill.Domain
{
    /// <summary>
    /// Holds per-call state in properties, such as the current entity and the transaction's
    /// DbContext. One instance should serve one Save or Pass at a time.
    /// </summary>
    public class GatherAddBillDomainService : IGatherAddBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Assigned only by the using statements in Save and Pass, so it is disposed when those
        /// blocks end. Helpers that read it outside those blocks would get a disposed context.
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// Defaults to the container's logger. The save helpers write each caught database
        /// exception here before turning it into a user message.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// 收款单实体对象
        /// </summary>
        protected GatherAddBillEntity gatherAddBillEntity { get; set; }

        /// <summary>
        /// Recreated in SaveCore and PassCore on the current DbContext, so attachment, seed and
        /// opening-balance writes join the open transaction.
        /// </summary>
        protected Common.Domain.BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Builds each context. LoadBill passes string.Empty, while the other methods use the
        /// parameterless overload.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Rebuilt for each run with the current DbContext and entity. SaveCore calls
        /// ProcessValidation and PassCore calls PassProcessValidation.
        /// </summary>
        protected IGatherAddBillDomainValidator Validator { get; set; }

        public GatherAddBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        public GatherAddBillOutputEntity LoadBill(long billNumberID)
        {
            GatherAddBillOutputEntity gatherAddBillOutputEntity = new GatherAddBillOutputEntity();

            #region 获取单据数据

            // Runs in its own short-lived context with no transaction, so the header and detail
            // reads are not isolated from each other.
            using (DbContext dbContext = DbContextFacotry.Create(string.Empty))
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@billNumberID", billNumberID);
                var bill = dbContext.Query<GatherAddBillOutputEntity>("[Web_Stat_ArApBillIndexDraftQuery]", param, null, true, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // An unknown id stops the load with a MessageException before any detail query
                // runs.
                if (bill == null)
                {
                    throw new MessageException("单据不存在");
                }
                gatherAddBillOutputEntity = bill;

                #region 获取明细数据
                // Every returned detail row is kept. A bill with no detail rows loads with an
                // empty Details list.
                var details = dbContext.Query<AddebtBillDetailOutputEntity>("[Web_Stat_AddebtBillDetailDraftQuery]", param, null, true, commandType: CommandType.StoredProcedure).ToList();
                gatherAddBillOutputEntity.Details = details;
                #endregion

            }
            #endregion
            return gatherAddBillOutputEntity;
        }

        /// <summary>
        /// Order of work: audit-state check (skipped for opening bills), then a transactional
        /// SaveCore, then audit verification after commit. The verification runs outside the
        /// transaction, so its outcome changes only the returned result and, for NoAudit/IsDraft,
        /// the stored audit flag. The saved data stays committed either way.
        /// </summary>
        public BillHandleResult Save(GatherAddBillEntity entity)
        {
            // A null entity is rejected before any database or audit call.
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            // From here on, every helper reads this property rather than the parameter.
            gatherAddBillEntity = entity;
            ///新增或修改前验证是否可修改
            IBillAuditingProvider billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            // Opening bills (IsIni) keep NoAudit, because the status check below is skipped for
            // them.
            gatherAddBillEntity.IfAudit = TelriDor.Web.Models.Auditing.IfAuditStatus.NoAudit;
            if (!gatherAddBillEntity.IsIni)
            {
                using (DbContext dbContext = DbContextFacotry.Create())
                {
                    QueryBillStatusDto query = new QueryBillStatusDto() { BillnumberID = gatherAddBillEntity.BillNumberId, BillType = gatherAddBillEntity.BillType };
                    var ifAudit = billAuditingProvider.QueryBillStatus(dbContext, query);
                    // Example: a bill last stored as Refuse is saved again with IfAudit Draft, so
                    // rejected or never-audited bills re-enter as drafts. Any other status is
                    // carried over unchanged.
                    if (ifAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.NoAudit || ifAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.Refuse)
                    {
                        gatherAddBillEntity.IfAudit = TelriDor.Web.Models.Auditing.IfAuditStatus.Draft;
                    }
                    else
                    {
                        gatherAddBillEntity.IfAudit = ifAudit;
                    }

                    // UnderAudit, UnderVrify and Pass end the call here with an error result.
                    // Nothing has been written at this point, so there is nothing to roll back.
                    if (ifAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.UnderAudit || ifAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.UnderVrify)
                    {
                        return new BillHandleResult { BillNumberid = gatherAddBillEntity.BillNumberId, Type = MsgType.Error, Message = $"编号为：{gatherAddBillEntity.BillCode}的单据目前正在审核，不允许此操作！" };
                    }
                    else if (ifAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.Pass)
                    {
                        return new BillHandleResult { BillNumberid = gatherAddBillEntity.BillNumberId, Type = MsgType.Error, Message = $"编号为：{gatherAddBillEntity.BillCode}的单据已经审核通过，不允许此操作！" };
                    }

                }
            }

            // The using assigns the public DbContext property, not a local. This makes the
            // transaction visible to SaveCore and everything it calls.
            using (DbContext = DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();
                try
                {
                    SaveCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException hEx)
                {
                    // Errors raised as BillHandleResultException inside SaveCore become the
                    // returned result after rollback. The database exceptions caught in
                    // BillIndexSave and BillDetailDTSave are turned into this form.
                    DbContext.Rollback();
                    return hEx.HandleResult;
                }
                catch (Exception)
                {
                    DbContext.Rollback();
                    throw;
                }
            }
            #region 调用审核服务验证
            // Opening bills skip audit verification and get the plain success result at the end.
            if (!gatherAddBillEntity.IsIni)
            {


                // Maps the saved entity, including the BillNumberId assigned during insert, and
                // its detail entities into the audit request. The mapping configuration is built
                // anew on each call.
                AuditingReasonParams billAuditingParams = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<GatherAddBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<GatherAddBillDetailEntity, AuditingReasonDetailsParams>();
                }).CreateMapper().Map<AuditingReasonParams>(gatherAddBillEntity);
                var validateResult = billAuditingProvider.Verify(billAuditingParams);
                // Exception reports failure with State Exception, even though the bill itself was
                // already committed above.
                if (validateResult.Result(AuditingResult.Exception))
                {
                    return new BillHandleResult { BillNumberid = gatherAddBillEntity.BillNumberId, State = BillHandleState.Exception, Type = MsgType.Error, Message = validateResult.Msg };
                }
                else if (validateResult.Result(AuditingResult.IsRefuse))
                {
                    // IsRefuse still counts as a successful save. The verifier's message goes back
                    // in MetaData with type Result.
                    return new BillHandleResult { BillNumberid = gatherAddBillEntity.BillNumberId, State = BillHandleState.Success, Type = MsgType.Result, MetaData = validateResult.Msg, Message = $"编号为：{entity.BillCode}的单据保存成功！" };
                }
                //保存后验证不需要审核更新审核状态
                else if (validateResult.Result(AuditingResult.NoAudit) || validateResult.Result(AuditingResult.IsDraft))
                {
                    // NoAudit or IsDraft resets the stored audit flag to NoAudit in a fresh
                    // context with no transaction. Any other verifier result leaves the flag as
                    // saved.
                    using (DbContext dbContext2 = DbContextFacotry.Create())
                    {
                        BillAuditUpdateDto billAudit = new BillAuditUpdateDto()
                        {
                            BillnumberID = gatherAddBillEntity.BillNumberId,
                            BillType = gatherAddBillEntity.BillType,
                            UpdateStatus = TelriDor.Web.Models.Auditing.IfAuditStatus.NoAudit,
                        };
                        billAuditingProvider.UpdateBillIfAudit(dbContext2, billAudit);
                    }
                }
            }

            #endregion
            // Reached by opening bills, by NoAudit/IsDraft outcomes, and by any verifier result
            // not matched above.
            return new BillHandleResult { BillNumberid = gatherAddBillEntity.BillNumberId, Type = MsgType.Success, Message = $"编号为：{entity.BillCode}的单据保存成功！" };
        }

        /// <summary>
        /// Posts the bill. The status check, optional re-save, audit verification, flag reset and
        /// posting all share one transaction, so any failure after BeginTransaction undoes all of
        /// them. Unlike Save, a bill already in Pass status is not rejected here.
        /// </summary>
        public BillHandleResult Pass(GatherAddBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            gatherAddBillEntity = entity;
            // Draft is only a starting value. The status query below always overwrites it before
            // the value is read.
            var ifAudit = TelriDor.Web.Models.Auditing.IfAuditStatus.Draft;
            IBillAuditingProvider billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            #region 更新前验证是否可修改
            using (DbContext dbContext = DbContextFacotry.Create())
            {
                QueryBillStatusDto query = new QueryBillStatusDto() { BillnumberID = gatherAddBillEntity.BillNumberId, BillType = gatherAddBillEntity.BillType };
                 // The raw status is kept in ifAudit because it later decides whether verification
                 // runs. The entity's IfAudit gets the same Draft mapping as in Save.
                 ifAudit = billAuditingProvider.QueryBillStatus(dbContext, query);
                if (ifAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.NoAudit || ifAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.Refuse)
                {
                    gatherAddBillEntity.IfAudit = TelriDor.Web.Models.Auditing.IfAuditStatus.Draft;
                }
                else
                {
                    gatherAddBillEntity.IfAudit = ifAudit;
                }

                // Only UnderAudit and UnderVrify block posting. A Pass status continues and skips
                // verification further down.
                if (ifAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.UnderAudit || ifAudit == TelriDor.Web.Models.Auditing.IfAuditStatus.UnderVrify)
                {
                    return new BillHandleResult { BillNumberid = gatherAddBillEntity.BillNumberId, Type = MsgType.Error, Message = $"编号为：{gatherAddBillEntity.BillCode}的单据目前正在审核，不允许此操作！" };
                }
            }
            #endregion
            // Assigns the shared DbContext property, so SaveCore, the audit flag update and
            // PassCore all write through one transaction.
            using (DbContext = DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();
                try
                {
                    #region 收款不受限制保存明细
                    // The entity is saved again first only when either limit flag is set.
                    // Otherwise posting works on what is already stored under BillNumberId.
                    if (LimitSetting.LIMIT_GATHERING_ADD_BILL || LimitSetting.LIMIT_GATHERING_ADD_MODIFY)
                    {
                        SaveCore();
                    }
                    #endregion

                    #region 调用审核服务验证
                    // Verification is skipped for bills already in Pass status, which go straight
                    // to posting.
                    if (ifAudit != TelriDor.Web.Models.Auditing.IfAuditStatus.Pass)
                    {
                        AuditingReasonParams billAuditingParams = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<GatherAddBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<GatherAddBillDetailEntity, AuditingReasonDetailsParams>();
                        }).CreateMapper().Map<AuditingReasonParams>(gatherAddBillEntity);
                        var validateResult = billAuditingProvider.Verify(billAuditingParams);
                        // A verifier exception is thrown as a BillHandleResultException. The catch
                        // below rolls back any re-save made above and returns this error result.
                        if (validateResult.Result(AuditingResult.Exception))
                        {
                            throw new BillHandleResultException(new BillHandleResult { BillNumberid = gatherAddBillEntity.BillNumberId, Message = validateResult.Msg, Type = MsgType.Error });
                        }
                        else if (validateResult.Result(AuditingResult.IsRefuse))
                        {
                            // On IsRefuse the work done so far, such as the re-save, is committed
                            // and the call returns without posting. This explicit Commit is needed
                            // because the return leaves the using block before the Commit after
                            // PassCore.
                            DbContext.Commit();
                            return new BillHandleResult { BillNumberid = gatherAddBillEntity.BillNumberId, State = BillHandleState.Success, Type = MsgType.Result, MetaData = validateResult.Msg, Message = $"编号为：{entity.BillCode}的单据保存成功！" };
                        }
                        //保存后验证不需要审核更新审核状态
                        {
                            // Reached for any verifier result other than Exception and IsRefuse.
                            // The flag reset runs inside the posting transaction, so a failed
                            // PassCore rolls it back too.
                            BillAuditUpdateDto billAudit = new BillAuditUpdateDto()
                            {
                                BillnumberID = gatherAddBillEntity.BillNumberId,
                                BillType = gatherAddBillEntity.BillType,
                                UpdateStatus = TelriDor.Web.Models.Auditing.IfAuditStatus.NoAudit,
                            };
                            billAuditingProvider.UpdateBillIfAudit(DbContext, billAudit);
                        }
                    }
                    #endregion


                    #region 收款明细过账
                    // Runs only after the checks above. A negative posting result surfaces through
                    // the BillHandleResultException catch and rolls back everything in this
                    // transaction.
                    PassCore();
                    #endregion
                    // A single commit covers the optional re-save, the audit flag reset and the
                    // posting.
                    DbContext.Commit();
                }
                catch (BillHandleResultException hEx)
                {
                    // The same handling as in Save: rollback, then return the carried result
                    // instead of throwing.
                    DbContext.Rollback();
                    return hEx.HandleResult;
                }
                catch (Exception)
                {
                    DbContext.Rollback();
                    throw;
                }
            }
            // Also returned when verification was skipped because the bill was already in Pass
            // status.
            return new BillHandleResult { BillNumberid = gatherAddBillEntity.BillNumberId, Type = MsgType.Success, Message = $"编号为：{entity.BillCode}的单据过账成功！" };
        }


        /// <summary>
        /// 保存前处理
        /// </summary>
        private void SaveCore()
        {
            // Both helpers are bound to the current transaction's context. The validator checks
            // the entity before any write and must see the entity as submitted.
            BaseUtil = new Common.Domain.BaseDomainService(DbContext);
            Validator = new GatherAddBillDomainValidator(DbContext, gatherAddBillEntity);
            Validator.ProcessValidation();

            #region 执行保存操作
            //重新编辑前先清理生成的结果
            if (gatherAddBillEntity.IsIni && gatherAddBillEntity.BillNumberId != -1)
            {
                // An opening bill that already exists (id other than -1) has its previously
                // generated opening effect removed first. SaveIniBillEffect below then rebuilds it
                // from the new data without doubling.
                BaseUtil.DelIniBillEffect(gatherAddBillEntity.BillNumberId, gatherAddBillEntity.BillType);
            }
            //更新主表基础信息
            BillIndexSave();
            //更新预收单明细
            BillDetailDTSave();

            //更新附件
            BaseUtil.SaveAnnex(gatherAddBillEntity.BillType, gatherAddBillEntity.FileIDList, gatherAddBillEntity.BillNumberId);
            //更新预收结算类型
            BaseUtil.SaveMultAtype(gatherAddBillEntity.MultAType, gatherAddBillEntity.BillNumberId, gatherAddBillEntity.BillType);
            //更新自定义属性
            BaseUtil.CustomColumnsSave(gatherAddBillEntity.BillNumberId, (int)gatherAddBillEntity.BillType, gatherAddBillEntity.UserDefineIndex, gatherAddBillEntity.UserDefineDetail);

            // The code seed is stored during save only when the BillCodeCreateTime setting is "0".
            // PassCore does the same when the setting is "2". These calls run after BillIndexSave,
            // so a new bill already has its real id here.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(gatherAddBillEntity.BillNumberId, gatherAddBillEntity.BillDate, gatherAddBillEntity.BillType, gatherAddBillEntity.BillCode);
            }
            //生成期初结果
            if (gatherAddBillEntity.IsIni)
            {
                // Runs last so the opening effect is built from the header, details and side
                // tables just written in this transaction.
                BaseUtil.SaveIniBillEffect(gatherAddBillEntity.BillNumberId, gatherAddBillEntity.BillType);

            } 
            #endregion
        }


        /// <summary>
        /// 过账前处理
        /// </summary>
        private void PassCore()
        {
            // Posting validation runs before the posting procedure, so a validation failure leaves
            // nothing posted.
            Validator = new GatherAddBillDomainValidator(DbContext, gatherAddBillEntity);
            Validator.PassProcessValidation();
            BaseUtil = new Common.Domain.BaseDomainService(DbContext);

            int result = 0;
            string strMsg = string.Empty;
            try
            {
                SqlDbParameters param = new SqlDbParameters();
                // The current session user is recorded as the poster, not the entity's maker.
                param.Add("@Poster", SessionManager.EID);
                param.Add("@intBillNumberID", gatherAddBillEntity.BillNumberId);
                param.Add("@intBillType", (int)gatherAddBillEntity.BillType);
                param.Add("@intReturn", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
                param.Add("@strMsg", string.Empty, dbType: DbType.String, direction: ParameterDirection.Output);
                // GP_Post_ARAP reports its outcome through @intReturn and @strMsg rather than
                // through exceptions, so both outputs are read right after the call.
                DbContext.Execute("GP_Post_ARAP", param, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                result = param.Get<int>("@intReturn");
                strMsg = param.Get<string>("@strMsg");

            }
            catch (Exception ex)
            {
                // Any failure of the procedure call itself is wrapped as a stored-procedure error,
                // so the caller's BillHandleResultException catch handles it.
                BillHandleResultException.ThrowError(error: ErrorType.Sp, exception: ex);
            }


            // Example: a result of -3 with an empty @strMsg falls through to the generic message
            // ending in 【-3】. A non-empty @strMsg is reported first instead.
            if (result < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, message: $"单据过账失败，请确认后重试！【{result}】");
            }

            // Under the "2" setting, the seed is written only once posting has succeeded.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                BaseUtil.SaveSeed(gatherAddBillEntity.BillNumberId, gatherAddBillEntity.BillDate, gatherAddBillEntity.BillType, gatherAddBillEntity.BillCode);
            }

        }
        #region 保存单据
        /// <summary>
        /// 保存单据主表数据
        /// </summary>
        private void BillIndexSave()
        {
            // The header's completed totals come from the detail lines, not from the entity
            // header. Example: lines with CompleteTotal 100 and 50 send @CompleteTotal 150. An
            // empty Details list sends 0.
            decimal preCompleteTotal = 0;
            decimal precompntotal = 0;
            foreach (var item in gatherAddBillEntity.Details)
            {
                preCompleteTotal += item.CompleteTotal;
                precompntotal += item.NCompleteTotal;
            }
            // An id of -1 marks a new bill, which is inserted. Any other id updates the existing
            // header.
            if (gatherAddBillEntity.BillNumberId == -1)
            {
                int intReturn = 0;
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@BillDate", gatherAddBillEntity.BillDate);
                    param.Add("@BillCode", gatherAddBillEntity.BillCode);
                    param.Add("@BillType", (int)gatherAddBillEntity.BillType);
                    param.Add("@BID", gatherAddBillEntity.BID);
                    param.Add("@DealBID", gatherAddBillEntity.DealBID);
                    param.Add("@EID", gatherAddBillEntity.EID);
                    param.Add("@DID", gatherAddBillEntity.DID);
                    param.Add("@SID", gatherAddBillEntity.SID);
                    param.Add("@CID", gatherAddBillEntity.CID);

                    param.Add("@Rate", gatherAddBillEntity.Rate);
                    param.Add("@Maker", gatherAddBillEntity.Maker);
                    param.Add("@TotalMoney", gatherAddBillEntity.TotalMoney);
                    param.Add("@NTotalMoney", gatherAddBillEntity.NTotalMoney);
                    param.Add("@PreferenceMoney", gatherAddBillEntity.PreferenceMoney);
                    param.Add("@NPreferenceMoney", gatherAddBillEntity.NPreferenceMoney);
                    param.Add("@Period", gatherAddBillEntity.Period);
                    param.Add("@Explain", gatherAddBillEntity.Explain);
                    param.Add("@Comment", gatherAddBillEntity.Comment);
                    // New headers are always inserted as drafts. The update branch sends no @Draft
                    // value.
                    param.Add("@Draft", true);
                    param.Add("@IfAudit", gatherAddBillEntity.IfAudit);
                    param.Add("@IfYearBill", gatherAddBillEntity.IfYearBill);
                    param.Add("@IsIni", gatherAddBillEntity.IsIni);
                    param.Add("@SettleStyle", gatherAddBillEntity.SettleStyle);
                    param.Add("@SettleState", gatherAddBillEntity.SettleState);
                    param.Add("@ImportType", gatherAddBillEntity.ImportType);
                    param.Add("@ATID", gatherAddBillEntity.ATID);
                    param.Add("@ARAPACID", gatherAddBillEntity.ARAPACID);
                    param.Add("@ChargeOffBID", gatherAddBillEntity.ChargeOffBID);
                    param.Add("@ChargeOffType", gatherAddBillEntity.ChargeOffType);

                    param.Add("@ChargeOffTotal", gatherAddBillEntity.ChargeOffTotal);
                    param.Add("@NChargeOffTotal", gatherAddBillEntity.NChargeOffTotal);
                    param.Add("@CompleteTotal", preCompleteTotal);
                    param.Add("@NCompleteTotal", precompntotal);
                    param.Add("@WriteOff", gatherAddBillEntity.WriteOff);
                    param.Add("@IsCheckAccount", gatherAddBillEntity.IsCheckAccount);
                    param.Add("@Reconciliation", gatherAddBillEntity.Reconciliation);

                    // The insert procedure returns the new BillNumberId in @returnValue. Negative
                    // values signal failure.
                    param.Add("@returnValue", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
                    DbContext.Execute("Gp_InsertARAPIndex", param, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                    intReturn = param.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);
                    // SQL errors of severity class 16 that carry text show that text to the user.
                    // All other failures get a generic message, with the exception logged.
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
                #region 处理存储过程执行结果
                // Example: @returnValue -2 reports the generic failure text followed by -2, and
                // the id is never overwritten.
                if (intReturn < 0)
                {
                    BillHandleResultException.ThrowError(true, message: $"创建单据索引失败，请确认后重试！ {intReturn}");
                } 
                #endregion

                // The new id is written back into the shared entity. BillDetailDTSave, SaveAnnex,
                // SaveMultAtype, CustomColumnsSave and the seed calls all depend on it, so
                // BillIndexSave must run first.
                gatherAddBillEntity.BillNumberId = intReturn;
            }
            else
            {
                int intReturn = 0;
                string strMsg = string.Empty;
                try
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@BillNumberId", gatherAddBillEntity.BillNumberId);
                    param.Add("@BillDate", gatherAddBillEntity.BillDate);
                    param.Add("@BillCode", gatherAddBillEntity.BillCode);
                    param.Add("@BillType", (int)gatherAddBillEntity.BillType);
                    param.Add("@BID", gatherAddBillEntity.BID);
                    param.Add("@DealBID", gatherAddBillEntity.DealBID);
                    param.Add("@EID", gatherAddBillEntity.EID);
                    param.Add("@DID", gatherAddBillEntity.DID);
                    param.Add("@SID", gatherAddBillEntity.SID);
                    param.Add("@CID", gatherAddBillEntity.CID);

                    param.Add("@Rate", gatherAddBillEntity.Rate);
                    // Updates record the session user as reviser. Inserts pass the entity's Maker
                    // instead.
                    param.Add("@Reviser", SessionManager.EID);
                    param.Add("@TotalMoney", gatherAddBillEntity.TotalMoney);
                    param.Add("@NTotalMoney", gatherAddBillEntity.NTotalMoney);
                    param.Add("@PreferenceMoney", gatherAddBillEntity.PreferenceMoney);
                    param.Add("@NPreferenceMoney", gatherAddBillEntity.NPreferenceMoney);
                    param.Add("@Period", gatherAddBillEntity.Period);
                    param.Add("@Explain", gatherAddBillEntity.Explain);
                    param.Add("@Comment", gatherAddBillEntity.Comment);
                    param.Add("@IfAudit", gatherAddBillEntity.IfAudit);
                    param.Add("@IfYearBill", gatherAddBillEntity.IfYearBill);
                    param.Add("@IsIni", gatherAddBillEntity.IsIni);
                    param.Add("@SettleStyle", gatherAddBillEntity.SettleStyle);
                    param.Add("@SettleState", gatherAddBillEntity.SettleState);
                    param.Add("@ImportType", gatherAddBillEntity.ImportType);
                    param.Add("@ATID", gatherAddBillEntity.ATID);
                    param.Add("@ARAPACID", gatherAddBillEntity.ARAPACID);
                    param.Add("@ChargeOffBID", gatherAddBillEntity.ChargeOffBID);
                    param.Add("@ChargeOffType", gatherAddBillEntity.ChargeOffType);
                    param.Add("@ChargeOffTotal", gatherAddBillEntity.ChargeOffTotal);
                    param.Add("@NChargeOffTotal", gatherAddBillEntity.NChargeOffTotal);
                    param.Add("@CompleteTotal", preCompleteTotal);
                    param.Add("@NCompleteTotal", precompntotal);
                    param.Add("@WriteOff", gatherAddBillEntity.WriteOff);
                    param.Add("@IsCheckAccount", gatherAddBillEntity.IsCheckAccount);
                    param.Add("@Reconciliation", gatherAddBillEntity.Reconciliation);

                    // The update procedure reports through @intReturn and @strMsg. Only @intReturn
                    // is checked below.
                    param.Add("@intReturn", 0, dbType: DbType.Int32, direction: ParameterDirection.Output);
                    param.Add("@strMsg", string.Empty, dbType: DbType.String, direction: ParameterDirection.Output);
                    DbContext.Execute("Gp_UpdateARAPIndex", param, DbContext.Transaction, commandType: CommandType.StoredProcedure);
                    intReturn = param.Get<int>("@intReturn");
                    strMsg = param.Get<string>("@strMsg");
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
                #region 处理存储过程执行结果
                // A result of -1 gets the invalid-or-deleted draft message. Any other negative
                // value gets the generic text with its code.
                if (intReturn < 0)
                {
                    BillHandleResultException.ThrowError(intReturn == -1, message: $"这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, message: $"更新单据索引失败，请确认后重试！ {intReturn}");
                } 
                #endregion
            }
        }

        /// <summary>
        ///保存单据明细
        /// </summary>
        private void BillDetailDTSave()
        {
            // These names must match what Gp_InsertAdDebtBillDT reads from @details. Each column
            // is added with no explicit type.
            string[] columns = new string[] {"BillNumberID","Remarks","BID","RedWord","TeamNo","SID","Total","NTotal","CompleteTotal","NCompleteTotal",
            "IniCompleteTotal","IniNCompleteTotal","ChargeOffTotal","NChargeOffTotal","ShowOrder","AlertDay","IfStopMoney","Draft","IsIni","Billtype" };
            int showOrder = 1;
            // The table is still sent when Details is empty, and then it has zero rows.
            DataTable dt = new DataTable();
            foreach (var item in columns)
            {
                dt.Columns.Add(item);
            }
            foreach (var item in gatherAddBillEntity.Details)
            {
                DataRow dr = dt.NewRow();
                dr["BillNumberID"] = gatherAddBillEntity.BillNumberId;
                dr["Remarks"] = item.Remarks;
                dr["BID"] = item.BID;
                dr["RedWord"] = item.RedWord;
                dr["TeamNo"] = item.TeamNo;
                // SID on each line comes from the header, not from the detail item.
                dr["SID"] = gatherAddBillEntity.SID;
                dr["Total"] = item.Total;
                dr["NTotal"] = item.NTotal;
                dr["CompleteTotal"] = item.CompleteTotal;
                dr["NCompleteTotal"] = item.NCompleteTotal;
                dr["IniCompleteTotal"] = item.IniCompleteTotal;
                dr["IniNCompleteTotal"] = item.IniNCompleteTotal;
                dr["ChargeOffTotal"] = item.ChargeOffTotal;
                dr["NChargeOffTotal"] = item.NChargeOffTotal;
                // Display order follows the list order, starting at 1. For three lines, ShowOrder
                // is 1, 2, 3.
                dr["ShowOrder"] = showOrder++;
                dr["AlertDay"] = item.AlertDay;
                dr["IfStopMoney"] = item.IfStopMoney;
                // Detail rows are always written as drafts, and they carry the header's IsIni and
                // bill type.
                dr["Draft"] = true;
                dr["IsIni"] = gatherAddBillEntity.IsIni;
                dr["Billtype"] = (int)gatherAddBillEntity.BillType;//单据类型
                dt.Rows.Add(dr);
            }
            try
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@details", dt);
                // All rows go to the procedure in one call as the single @details value, inside
                // the current transaction.
                DbContext.Execute("Gp_InsertAdDebtBillDT", param, DbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                Logger.Error(ex);
                // The same severity-16 rule as for the header: procedure-raised text is shown, and
                // anything else becomes the generic detail failure message.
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
        #endregion
    }

}
