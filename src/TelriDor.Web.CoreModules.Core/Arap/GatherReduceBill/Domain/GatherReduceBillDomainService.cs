/*
 * Saves, posts and loads gather-reduce bills, which the code stores as draft index and detail rows
 * through stored procedures. Save and Pass first read the bill's audit status on a short-lived
 * context and refuse bills that are in audit. They then open one transaction in which SaveCore
 * writes the index, details, annexes, currencies, custom columns and code seed, and PassCore runs
 * the posting procedure. Both helpers rely on state held in fields: the entity and the open
 * DbContext are assigned first, and the helpers rebuild BaseUtil and Validator over that context.
 * A BillHandleResultException is rolled back and returned as the result, while other exceptions
 * are rolled back and rethrown.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CoreModules.Core.Arap.GatherReduceBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Core.Arap.GatherReduceBill.Domain
{
    /// <summary>
    /// Each public call overwrites the entity, DbContext, BaseUtil and Validator properties, so one
    /// call must finish before another starts on the same instance.
    /// </summary>
    public class GatherReduceBillDomainService : IGatherReduceBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Assigned only by the using blocks in Save and Pass and disposed when they end; SaveCore,
        /// PassCore and the private save helpers run inside that transaction through it.
        /// </summary>
        protected DbContext DbContext { get; set; }
        /// <summary>
        /// The bill being handled; BillIndexSave writes a newly issued BillNumberId back into it,
        /// and later steps and the returned result read that id.
        /// </summary>
        protected GatherReduceBillEntity gatherReduceBillEntity { get; set; }
        /// <summary>
        /// Each Create opens a separate context, so the status queries and Save's post-commit audit
        /// update run outside the transactional one.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Rebuilt in SaveCore and PassCore around the current DbContext so that its writes join
        /// the open transaction.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// Recreated for each save or post with the current context and entity; SaveCore calls
        /// ProcessValidation and PassCore calls PassProcessValidation.
        /// </summary>
        protected IGatherReduceBillDomainValidator Validator { get; set; }
        /// <summary>
        /// Receives the SQL and general exceptions caught in BillIndexSave and BillDetailDTSave
        /// before they are turned into bill messages.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// Only the factory is injected; the other properties are filled in during each call.
        /// </summary>
        public GatherReduceBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(GatherReduceBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            this.gatherReduceBillEntity = entity;
            IBillAuditingProvider iBillAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            // A save starts as NotAudit; for non-initial bills the stored status replaces it
            // below, and the resulting value is what BillIndexSave writes as @IfAudit.
            gatherReduceBillEntity.IfAudit = IfAuditStatus.NotAudit;
            // Initial (IsIni) bills skip both this status check and the Verify step after the
            // commit.
            if (!gatherReduceBillEntity.IsIni)
            {
                using (var dbt = DbContextFacotry.Create())
                {
                    // The status is read on its own short-lived context before any transaction is
                    // opened.
                    var billParams = new QueryBillStatusDto() { BillnumberID = this.gatherReduceBillEntity.BillNumberId, BillType = gatherReduceBillEntity.BillType };
                    var ifaudit = iBillAuditingProvider.QueryBillStatus(dbt, billParams);
                    this.gatherReduceBillEntity.IfAudit = ifaudit;
                    // Bills in audit (Audited or Returning) or already passed cannot be saved.
                    // These cases return warnings before the transaction is opened, so nothing is
                    // written.
                    if (ifaudit == IfAuditStatus.Audited || ifaudit == IfAuditStatus.Returning)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = this.gatherReduceBillEntity.BillNumberId,
                            Type = MsgType.Warning,
                            Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", gatherReduceBillEntity.BillCode)
                        };
                    }
                    else if (ifaudit == IfAuditStatus.Pass)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = this.gatherReduceBillEntity.BillNumberId,
                            Type = MsgType.Warning,
                            Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", gatherReduceBillEntity.BillCode)
                        };
                    }
                }
            }

            // Assigning the property rather than a local variable is what lets SaveCore and its
            // helpers reach the transactional context.
            using (DbContext = DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();
                try
                {
                    this.SaveCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException bex)
                {
                    // Validation and procedure failures arrive as BillHandleResultException; the
                    // whole save is undone and the result the exception carries becomes the reply.
                    DbContext.Rollback();
                    return bex.HandleResult;
                }
                catch
                {
                    // Any other exception also undoes the save and then propagates to the caller.
                    DbContext.Rollback();
                    throw;
                }
            }

            // The draft is already committed at this point. The Verify outcome below only shapes
            // the reply and the audit flag, and an Error result does not undo the save.
            if (!gatherReduceBillEntity.IsIni)
            {
                // The maps copy the bill and its detail entities into the auditing provider's
                // parameter types by matching member names; the configuration is rebuilt on every
                // call.
                var config = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<GatherReduceBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<GatherReduceBillDetailEntity, AuditingReasonDetailsParams>();
                });
                var mapper = config.CreateMapper();
                var auditingReason = mapper.Map<AuditingReasonParams>(gatherReduceBillEntity);
                // Verify sees the bill after SaveCore, so a BillNumberId newly issued by the
                // insert is already set on it.
                var result = iBillAuditingProvider.Verify(auditingReason);
                if (result.Result(AuditingResult.Error))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = this.gatherReduceBillEntity.BillNumberId,
                        State = BillHandleState.Error,
                        Type = MsgType.Warning,
                        Message = result.Msg
                    };
                }

                // A Pass result means the bill now goes into audit. The reply is marked as an
                // audit message and carries the provider's Msg as MetaData.
                if (result.Result(AuditingResult.Pass))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = this.gatherReduceBillEntity.BillNumberId,
                        State = BillHandleState.Successful,
                        Type = MsgType.Audit,
                        MetaData = result.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                    };
                }

                // For ReturnAudit or NoAudit the stored flag is reset to NotAudit on a separate
                // context after the commit. This update is therefore not part of the save
                // transaction.
                if (result.Result(AuditingResult.ReturnAudit) || result.Result(AuditingResult.NoAudit))
                {
                    using (var dbt = DbContextFacotry.Create())
                    {
                        var updateParams = new BillAuditUpdateDto();
                        updateParams.BillnumberID = this.gatherReduceBillEntity.BillNumberId;
                        updateParams.BillType = gatherReduceBillEntity.BillType;
                        updateParams.UpdateStatus = IfAuditStatus.NotAudit;
                        iBillAuditingProvider.UpdateBillIfAudit(dbt, updateParams);
                    }
                }
            }

            // Any other Verify outcome falls through to the plain success message.
            return new BillHandleResult()
            {
                BillNumberid = this.gatherReduceBillEntity.BillNumberId,
                Type = MsgType.Success,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Pass(GatherReduceBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            this.gatherReduceBillEntity = entity;
            // Draft is only a starting value; the stored status overwrites it before it is used.
            IfAuditStatus ifaudit = IfAuditStatus.Draft;
            IBillAuditingProvider iBillAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            using (var dbt = DbContextFacotry.Create())
            {
                var billParams = new QueryBillStatusDto() { BillnumberID = this.gatherReduceBillEntity.BillNumberId, BillType = gatherReduceBillEntity.BillType };
                ifaudit = iBillAuditingProvider.QueryBillStatus(dbt, billParams);
                this.gatherReduceBillEntity.IfAudit = ifaudit;
                // NotAudit and Rejected bills are treated as drafts on the entity, while the local
                // ifaudit keeps the stored value for the Verify check. For example, a stored
                // Rejected status makes the entity's IfAudit Draft, ifaudit stays Rejected, and
                // Verify still runs.
                if (ifaudit == IfAuditStatus.NotAudit || ifaudit == IfAuditStatus.Rejected)
                {
                    this.gatherReduceBillEntity.IfAudit = IfAuditStatus.Draft;
                }

                // Unlike Save, a Pass status is not refused here; such a bill skips Verify and
                // goes straight to posting.
                if (ifaudit == IfAuditStatus.Audited || ifaudit == IfAuditStatus.Returning)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = this.gatherReduceBillEntity.BillNumberId,
                        Type = MsgType.Warning,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", gatherReduceBillEntity.BillCode)
                    };
                }
            }

            using (DbContext = DbContextFacotry.Create())
            {
                DbContext.BeginTransaction();
                try
                {
                    // The bill is rewritten before posting only when either limit setting is on.
                    // Otherwise the draft already stored under BillNumberId is what gets posted.
                    if (LimitSetting.LIMIT_GATHERING_REDUCE_BILL || LimitSetting.LIMIT_GATHERING_REDUCE_MODIFY)
                    {
                        this.SaveCore();
                    }

                    if (ifaudit != IfAuditStatus.Pass) // 如果是未审核通过的单据才更新审核状态
                    {
                        var config = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<GatherReduceBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<GatherReduceBillDetailEntity, AuditingReasonDetailsParams>();
                        });
                        var mapper = config.CreateMapper();
                        var auditingReason = mapper.Map<AuditingReasonParams>(gatherReduceBillEntity);
                        var result = iBillAuditingProvider.Verify(auditingReason);
                        // Throwing here instead of returning lets the catch below roll back any
                        // SaveCore writes before the warning is returned.
                        if (result.Result(AuditingResult.Error))
                        {
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = this.gatherReduceBillEntity.BillNumberId,
                                Message = result.Msg,
                                Type = MsgType.Warning
                            });
                        }

                        // When Verify sends the bill into audit, the saved draft is committed and
                        // the method returns without posting.
                        if (result.Result(AuditingResult.Pass))
                        {
                            DbContext.Commit();
                            return new BillHandleResult()
                            {
                                BillNumberid = this.gatherReduceBillEntity.BillNumberId,
                                State = BillHandleState.Successful,
                                Type = MsgType.Audit,
                                MetaData = result.Msg,
                                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                            };
                        }

                        // Otherwise the audit flag is reset to NotAudit inside the same
                        // transaction, so the reset is undone together with the post if PassCore
                        // fails.
                        var updateParams = new BillAuditUpdateDto();
                        updateParams.BillnumberID = this.gatherReduceBillEntity.BillNumberId;
                        updateParams.BillType = gatherReduceBillEntity.BillType;
                        updateParams.UpdateStatus = IfAuditStatus.NotAudit;
                        iBillAuditingProvider.UpdateBillIfAudit(this.DbContext, updateParams);
                    }

                    // PassCore reads this.DbContext and gatherReduceBillEntity, so both must still
                    // hold the values set above.
                    this.PassCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException bex)
                {
                    DbContext.Rollback();
                    return bex.HandleResult;
                }
                catch
                {
                    DbContext.Rollback();
                    throw;
                }
            }

            return new BillHandleResult()
            {
                BillNumberid = this.gatherReduceBillEntity.BillNumberId,
                Type = MsgType.Success,
                Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public GatherReduceBillOutputEntity LoadBill(long billNumberID)
        {
            // This empty instance never reaches the caller: it is either replaced by the query
            // result or an exception is thrown.
            var res = new GatherReduceBillOutputEntity();
            using (var dbContext = DbContextFacotry.Create())
            {
                // The same parameter set, holding only @billNumberID, feeds both the index
                // procedure and the detail procedure.
                var dbParameters = new SqlDbParameters();
                dbParameters.Add("@billNumberID", billNumberID);
                // 加载草稿单据
                var indexData = dbContext.Query<GatherReduceBillOutputEntity>("[Web_Stat_ArApBillIndexDraftQuery]", dbParameters, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                // Without a draft index row for the id the bill cannot be loaded, and the detail
                // query is not run.
                if (indexData == null)
                {
                    throw new MessageException("单据不存在");
                }

                res = indexData;

                // 草稿单据的明细数据
                var details = dbContext.Query<AddebtBillDetailOutputEntity>(
                    "[Web_Stat_AddebtBillDetailDraftQuery]",
                    dbParameters,
                    null,
                    true,
                    null,
                    CommandType.StoredProcedure).ToList();
                res.Details = details;
            }

            return res;
        }

        private void SaveCore()
        {
            // BaseUtil and the validator are built over the open transactional context, and
            // validation runs before any write.
            this.BaseUtil = new BaseDomainService(this.DbContext);
            this.Validator = new GatherReduceBillDomainValidator(this.DbContext, gatherReduceBillEntity);
            this.Validator.ProcessValidation();
            // An existing initial bill has its previous effect removed first; SaveIniBillEffect at
            // the end re-adds it from the new data, so these two calls must stay on either side of
            // the writes.
            if (gatherReduceBillEntity.IsIni)
            {
                // -1 marks a bill that is not yet stored. BillIndexSave issues its real id, and
                // the detail, annex, currency, custom-column and seed steps that follow all read
                // BillNumberId, so the index must be saved first.
                if (gatherReduceBillEntity.BillNumberId != -1)
                {
                    this.BaseUtil.DelIniBillEffect(gatherReduceBillEntity.BillNumberId, gatherReduceBillEntity.BillType);
                }
            }

            //保存草稿索引
            this.BillIndexSave();

            //保存草稿明细
            this.BillDetailDTSave();

            //保存附件
            this.BaseUtil.SaveAnnex(gatherReduceBillEntity.BillType, gatherReduceBillEntity.FileIDList, gatherReduceBillEntity.BillNumberId);

            //保存多币种
            this.BaseUtil.SaveMultAtype(gatherReduceBillEntity.MultAType, gatherReduceBillEntity.BillNumberId, gatherReduceBillEntity.BillType);

            // 保存自定义字段
            this.BaseUtil.CustomColumnsSave(gatherReduceBillEntity.BillNumberId, (int)gatherReduceBillEntity.BillType, gatherReduceBillEntity.UserDefineIndex, gatherReduceBillEntity.UserDefineDetail);

            // 保存时生成编号
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                // With BillCodeCreateTime "0" the code seed is recorded at save time; PassCore
                // does the same for "2", so for a given setting at most one of the two places
                // records it.
                this.BaseUtil.SaveSeed(gatherReduceBillEntity.BillNumberId, gatherReduceBillEntity.BillDate, gatherReduceBillEntity.BillType, gatherReduceBillEntity.BillCode);
            }

            //保存期初应收收款单单据影响
            if (gatherReduceBillEntity.IsIni)
            {
                // This re-adds the effect of an initial bill from the freshly written index and
                // details, after the deletion done at the top for existing bills.
                this.BaseUtil.SaveIniBillEffect(gatherReduceBillEntity.BillNumberId, gatherReduceBillEntity.BillType);
            }
        }

        private void PassCore()
        {
            // Posting has its own validation, separate from the ProcessValidation run in SaveCore.
            this.Validator = new GatherReduceBillDomainValidator(this.DbContext, this.gatherReduceBillEntity);
            this.Validator.PassProcessValidation();
            this.BaseUtil = new BaseDomainService(this.DbContext);
            int retrunValue = 0;
            string retrunMsg = string.Empty;

            try
            {
                var dbParameters = new SqlDbParameters();
                // The poster is the session user, not a field of the bill.
                dbParameters.Add("@Poster", SessionManager.EID);
                dbParameters.Add("@intBillNumberID", gatherReduceBillEntity.BillNumberId);
                dbParameters.Add("@intBillType", (int)gatherReduceBillEntity.BillType);
                dbParameters.Add(
                    "@intReturn",
                    0,
                    DbType.Int32,
                    ParameterDirection.Output);
                dbParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                // This runs on the open transaction, so a failed post is rolled back together with
                // any SaveCore writes and with the audit-flag reset done in Pass.
                this.DbContext.Execute("GP_Post_ARAP", dbParameters, this.DbContext.Transaction, null, CommandType.StoredProcedure);
                retrunValue = dbParameters.Get<int>("@intReturn");
                retrunMsg = dbParameters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the procedure call is reported as an exception-type bill
                // error, which Pass catches before rolling back.
                BillHandleResultException.ThrowError(true, ErrorType.Exception, ex);
            }

            // A negative @intReturn marks a rejected post. The procedure's @strMsg is used when it
            // is not empty; otherwise a generic message carries the code, so -3 with an empty
            // message gives text ending in 【-3】.
            if (retrunValue < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(retrunMsg), retrunMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", retrunValue));
            }
            
            // 过账时自动生成编号
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // Runs only after a successful post, when the setting says codes are produced at
                // posting.
                this.BaseUtil.SaveSeed(
                    gatherReduceBillEntity.BillNumberId,
                    gatherReduceBillEntity.BillDate,
                    gatherReduceBillEntity.BillType,
                    gatherReduceBillEntity.BillCode);
            }
        }

        private void BillIndexSave()
        {
            // The sums of the detail completion amounts, in both currencies, are stored on the
            // index. For example, details of 30 and 20 give CompleteTotal 50, and with no details
            // both sums stay 0.
            decimal completeTotal = 0, completeNTotal = 0;

            foreach (var item in gatherReduceBillEntity.Details)
            {
                completeTotal += item.CompleteTotal;
                completeNTotal += item.NCompleteTotal;
            }

            // -1 means a new bill: Gp_InsertARAPIndex creates the index row and returns its id.
            // Any other id is updated in place through Gp_UpdateARAPIndex.
            if (gatherReduceBillEntity.BillNumberId == -1)
            {
                int retrunValue = 0;

                try
                {
                    var dbParameters = new SqlDbParameters();
                    dbParameters.Add("@BillDate", gatherReduceBillEntity.BillDate);
                    dbParameters.Add("@BillCode", gatherReduceBillEntity.BillCode);
                    dbParameters.Add("@BillType", gatherReduceBillEntity.BillType);
                    dbParameters.Add("@BID", gatherReduceBillEntity.BID);
                    dbParameters.Add("@DealBID", gatherReduceBillEntity.DealBID);
                    dbParameters.Add("@EID", gatherReduceBillEntity.EID);
                    dbParameters.Add("@DID", gatherReduceBillEntity.DID);
                    dbParameters.Add("@SID", gatherReduceBillEntity.SID);
                    dbParameters.Add("@CID", gatherReduceBillEntity.CID);
                    dbParameters.Add("@Rate", gatherReduceBillEntity.Rate);
                    // The insert records the bill's Maker, while the update path records the
                    // session user as Reviser instead.
                    dbParameters.Add("@Maker", gatherReduceBillEntity.Maker);
                    dbParameters.Add("@TotalMoney", gatherReduceBillEntity.TotalMoney);
                    dbParameters.Add("@NTotalMoney", gatherReduceBillEntity.NTotalMoney);
                    dbParameters.Add("@PreferenceMoney", gatherReduceBillEntity.PreferenceMoney);
                    dbParameters.Add("@NPreferenceMoney", gatherReduceBillEntity.NPreferenceMoney);
                    dbParameters.Add("@Period", gatherReduceBillEntity.Period);
                    dbParameters.Add("@Explain", gatherReduceBillEntity.Explain);
                    dbParameters.Add("@Comment", gatherReduceBillEntity.Comment);
                    // Inserted index rows are written with @Draft true; posting happens separately
                    // in PassCore.
                    dbParameters.Add("@Draft", true);
                    dbParameters.Add("@IfAudit", gatherReduceBillEntity.IfAudit);
                    dbParameters.Add("@IfYearBill", gatherReduceBillEntity.IfYearBill);
                    dbParameters.Add("@IsIni", gatherReduceBillEntity.IsIni);
                    dbParameters.Add("@SettleStyle", gatherReduceBillEntity.SettleStyle);
                    dbParameters.Add("@SettleState", gatherReduceBillEntity.SettleState);
                    dbParameters.Add("@ImportType", gatherReduceBillEntity.ImportType);
                    dbParameters.Add("@ATID", gatherReduceBillEntity.ATID);
                    dbParameters.Add("@ARAPACID", gatherReduceBillEntity.ARAPACID);
                    dbParameters.Add("@ChargeOffBID", gatherReduceBillEntity.ChargeOffBID);
                    dbParameters.Add("@ChargeOffType", gatherReduceBillEntity.ChargeOffType);
                    dbParameters.Add("@ChargeOffTotal", gatherReduceBillEntity.ChargeOffTotal);
                    dbParameters.Add("@NChargeOffTotal", gatherReduceBillEntity.NChargeOffTotal);
                    dbParameters.Add("@CompleteTotal", completeTotal);
                    dbParameters.Add("@NCompleteTotal", completeNTotal);
                    dbParameters.Add("@WriteOff", gatherReduceBillEntity.WriteOff);
                    dbParameters.Add("@IsCheckAccount", gatherReduceBillEntity.IsCheckAccount);
                    dbParameters.Add("@Reconciliation", gatherReduceBillEntity.Reconciliation);
                    dbParameters.Add(
                        "@returnValue",
                        0,
                        DbType.Int32,
                        ParameterDirection.Output);

                    this.DbContext.Execute("Gp_InsertARAPIndex", dbParameters, this.DbContext.Transaction, null, CommandType.StoredProcedure);
                    retrunValue = dbParameters.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    this.Logger.Error(ex);
                    // SQL Server severity 16 is the level for user-correctable errors such as
                    // RAISERROR from a procedure, so that message is passed on as it stands. Other
                    // failures get a generic message and their details go only to the log.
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

                // A negative value from the procedure is a failure. Any other value becomes the
                // bill's BillNumberId for every later step.
                if (retrunValue < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", retrunValue));
                }

                gatherReduceBillEntity.BillNumberId = retrunValue;
            }
            else
            {
                int retrunValue = 0;
                string retrunMsg = string.Empty;

                try
                {
                    var dbParameters = new SqlDbParameters();
                    dbParameters.Add("@BillNumberId", gatherReduceBillEntity.BillNumberId);
                    dbParameters.Add("@BillDate", gatherReduceBillEntity.BillDate);
                    dbParameters.Add("@BillCode", gatherReduceBillEntity.BillCode);
                    dbParameters.Add("@BillType", gatherReduceBillEntity.BillType);
                    dbParameters.Add("@BID", gatherReduceBillEntity.BID);
                    dbParameters.Add("@DealBID", gatherReduceBillEntity.DealBID);
                    dbParameters.Add("@EID", gatherReduceBillEntity.EID);
                    dbParameters.Add("@DID", gatherReduceBillEntity.DID);
                    dbParameters.Add("@SID", gatherReduceBillEntity.SID);
                    dbParameters.Add("@CID", gatherReduceBillEntity.CID);
                    dbParameters.Add("@Rate", gatherReduceBillEntity.Rate);
                    // The reviser comes from the session, not from the entity.
                    dbParameters.Add("@Reviser", SessionManager.EID);
                    dbParameters.Add("@TotalMoney", gatherReduceBillEntity.TotalMoney);
                    dbParameters.Add("@NTotalMoney", gatherReduceBillEntity.NTotalMoney);
                    dbParameters.Add("@PreferenceMoney", gatherReduceBillEntity.PreferenceMoney);
                    dbParameters.Add("@NPreferenceMoney", gatherReduceBillEntity.NPreferenceMoney);
                    dbParameters.Add("@Period", gatherReduceBillEntity.Period);
                    dbParameters.Add("@Explain", gatherReduceBillEntity.Explain);
                    dbParameters.Add("@Comment", gatherReduceBillEntity.Comment);
                    dbParameters.Add("@IfAudit", gatherReduceBillEntity.IfAudit);
                    dbParameters.Add("@IfYearBill", gatherReduceBillEntity.IfYearBill);
                    dbParameters.Add("@IsIni", gatherReduceBillEntity.IsIni);
                    dbParameters.Add("@SettleStyle", gatherReduceBillEntity.SettleStyle);
                    dbParameters.Add("@SettleState", gatherReduceBillEntity.SettleState);
                    dbParameters.Add("@ImportType", gatherReduceBillEntity.ImportType);
                    dbParameters.Add("@ATID", gatherReduceBillEntity.ATID);
                    dbParameters.Add("@ARAPACID", gatherReduceBillEntity.ARAPACID);
                    dbParameters.Add("@ChargeOffBID", gatherReduceBillEntity.ChargeOffBID);
                    dbParameters.Add("@ChargeOffType", gatherReduceBillEntity.ChargeOffType);
                    dbParameters.Add("@ChargeOffTotal", gatherReduceBillEntity.ChargeOffTotal);
                    dbParameters.Add("@NChargeOffTotal", gatherReduceBillEntity.NChargeOffTotal);
                    dbParameters.Add("@CompleteTotal", completeTotal);
                    dbParameters.Add("@NCompleteTotal", completeNTotal);
                    dbParameters.Add("@WriteOff", gatherReduceBillEntity.WriteOff);
                    dbParameters.Add("@IsCheckAccount", gatherReduceBillEntity.IsCheckAccount);
                    dbParameters.Add("@Reconciliation", gatherReduceBillEntity.Reconciliation);
                    dbParameters.Add(
                        "@intReturn",
                        0,
                        DbType.Int32,
                        ParameterDirection.Output);
                    dbParameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    this.DbContext.Execute("Gp_UpdateARAPIndex", dbParameters, this.DbContext.Transaction, null, CommandType.StoredProcedure);
                    retrunValue = dbParameters.Get<int>("@intReturn");
                    retrunMsg = dbParameters.Get<string>("@strMsg");
                }
                catch (SqlException ex)
                {
                    this.Logger.Error(ex);
                    // The same severity-16 rule as in the insert path applies here.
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

                // -1 is singled out as an invalid or deleted draft; any other negative code gets
                // the generic update message with the number appended.
                if (retrunValue < 0)
                {
                    BillHandleResultException.ThrowError(
                        retrunValue == -1,
                        "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", retrunValue));
                }
            }
        }

        private void BillDetailDTSave()
        {
            // The columns are added without a type, so the DataTable stores each assigned value as
            // a string.
            string[] cols = new string[]
            {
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
            // ShowOrder numbers the rows 1, 2, 3 and so on in the order of Details, so a
            // three-line bill gets 1 to 3.
            int showOrder = 1;
            DataTable details = new DataTable();
            foreach (string col in cols)
            {
                details.Columns.Add(col);
            }

            foreach (var item in this.gatherReduceBillEntity.Details)
            {
                var row = details.NewRow();
                // BillNumberId is read here, after BillIndexSave, so the rows of a new bill carry
                // the id just issued rather than -1. SID, IsIni and Billtype come from the bill
                // header, not from the detail line.
                row["BillNumberID"] = this.gatherReduceBillEntity.BillNumberId;
                row["Remarks"] = item.Remarks;
                row["BID"] = item.BID;
                row["RedWord"] = item.RedWord;
                row["TeamNo"] = item.TeamNo;
                row["SID"] = this.gatherReduceBillEntity.SID;
                row["Total"] = item.Total;
                row["NTotal"] = item.NTotal;
                row["CompleteTotal"] = item.CompleteTotal;
                row["NCompleteTotal"] = item.NCompleteTotal;
                row["IniCompleteTotal"] = item.IniCompleteTotal;
                row["IniNCompleteTotal"] = item.IniNCompleteTotal;
                row["ChargeOffTotal"] = item.ChargeOffTotal;
                row["NChargeOffTotal"] = item.NChargeOffTotal;
                row["ShowOrder"] = showOrder++;
                row["AlertDay"] = item.AlertDay;
                row["IfStopMoney"] = item.IfStopMoney;
                // The rows are written as drafts, matching the draft index.
                row["Draft"] = true;
                row["IsIni"] = this.gatherReduceBillEntity.IsIni;
                row["Billtype"] = (int)this.gatherReduceBillEntity.BillType;
                details.Rows.Add(row);
            }

            try
            {
                var dbParameters = new SqlDbParameters();
                // All rows go in one procedure call; an empty Details list still sends a table
                // with no rows.
                dbParameters.Add("@details", details);
                this.DbContext.Execute("Gp_InsertAdDebtBillDT", dbParameters, this.DbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                this.Logger.Error(ex);
                // As with the index, a severity-16 message reaches the user and any other failure
                // gets the generic detail message.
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
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }
    }
}
