/*
 * Saves, posts and loads a bill made of a header and detail rows through stored procedures, with
 * each write operation run in one database transaction and checked against an auditing provider.
 * Save and Pass first read the bill's audit status in a short-lived context. They then open the
 * transactional context, keep it in the IDbContext property with the entity in
 * gatherReduceBillEntity, and call SaveCore and PassCore, which read both properties. SaveCore
 * writes the header first, because that write gives a new bill its id, which every later step
 * uses. Failures raised as BillHandleResultException are rolled back and returned as a result, and
 * any other exception is rolled back and rethrown.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Arap.GatherReduceBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.Models.Auditing;
using AutoMapper;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CoreModules.Core.Arap.GatherReduceBill.Domain
{
    public class GatherReduceBillDomainService : IGatherReduceBillDomainService, ITransientDependency
    {
        #region Properties
        /// <summary>
        /// Transactional context shared by SaveCore, PassCore, BillIndexSave and BillDetailDTSave;
        /// Save and Pass assign it in a using block, so those helpers work only while that block is
        /// open.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        public ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// Bill currently being handled, set at the start of Save and Pass; BillIndexSave writes
        /// the generated id back into it, so later steps see the new id.
        /// </summary>
        protected GatherReduceBillEntity gatherReduceBillEntity { get; set; }
        protected IDbContextFactory DbContextFacotry { get; }
        #endregion
        /// <summary>
        /// Recreated in SaveCore and PassCore so it is always bound to the current transactional
        /// context.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        protected IGatherReduceBillDomainValidator Validator { get; set; }
        /// <summary>
        /// Only the context factory is injected; the auditing provider is resolved from IocInstance
        /// on each Save or Pass call.
        /// </summary>
        public GatherReduceBillDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// 保存领用单据
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(GatherReduceBillEntity entity)
        {
            // Rejects a null bill before it is stored in shared state.
            if (entity == null) throw new NullReferenceException(nameof(entity));
            this.gatherReduceBillEntity = entity;
            var auditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            // Initial bills keep NoNeedAudit because the status query below is skipped for them;
            // for other bills the queried status replaces this value and is later written by
            // BillIndexSave as @IfAudit.
            gatherReduceBillEntity.IfAudit = IfAuditStatus.NoNeedAudit;
            if (!gatherReduceBillEntity.IsIni)
            {
                // Separate, non-transactional context used only for the status check, and disposed
                // before the save transaction starts.
                using (IDbContext dbContext = this.DbContextFacotry.Create())
                {
                    var query = new QueryBillStatusDto() { BillnumberID = gatherReduceBillEntity.BillNumberId, BillType = gatherReduceBillEntity.BillType };
                    var res = auditingProvider.QueryBillStatus(dbContext, query);

                    gatherReduceBillEntity.IfAudit = res;
                    // A bill waiting for audit or under audit cannot be changed, so the method
                    // returns an error result without writing anything.
                    if (res == IfAuditStatus.Auditing || res == IfAuditStatus.WaitAudit)
                    {
                        return new BillHandleResult() { BillNumberid = gatherReduceBillEntity.BillNumberId, Type = MsgType.WithError, Message = $"编号为：{gatherReduceBillEntity.BillCode}的单据目前正在审核，不允许此操作！" };
                    }
                    else if (res == IfAuditStatus.AuditedPass)
                    {
                        return new BillHandleResult() { BillNumberid = gatherReduceBillEntity.BillNumberId, Type = MsgType.WithError, Message = $"编号为：{gatherReduceBillEntity.BillCode}的单据已经审核通过，不允许此操作！" };
                    }
                }
            }

            // Assigns the shared property, so SaveCore and its helpers run on this context and its
            // transaction; the context is disposed when the block ends.
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    this.SaveCore();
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
            }



            // Audit verification runs only after a successful commit and only for non-initial
            // bills, so an Error result below is reported while the saved data stays in the
            // database.
            if (!gatherReduceBillEntity.IsIni)
            {
                // Maps the header and its detail entities onto the auditing parameter types by
                // matching member names.
                var config = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<GatherReduceBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<GatherReduceBillDetailEntity, AuditingReasonDetailsParams>();
                });
                AuditingReasonParams data = config.CreateMapper().Map<AuditingReasonParams>(gatherReduceBillEntity);
                //赋值（配置信息一致性）自定义字段
                data.UserDefineIndex = gatherReduceBillEntity.UserDefineIndex;
                data.UserDefineDetail = gatherReduceBillEntity.UserDefineDetail;
                var r = auditingProvider.Verify(data);
                if (r.Result(AuditingResult.Error))
                {
                    return new BillHandleResult() { BillNumberid = gatherReduceBillEntity.BillNumberId, State = BillHandleState.Error, Type = MsgType.WithError, Message = r.Msg };
                }

                // The bill needs audit: the result is still a success, and the provider's message
                // travels in MetaData with the WithAuditConfirm type.
                if (r.Result(AuditingResult.WithAuditConfirm))
                {
                    return new BillHandleResult() { BillNumberid = gatherReduceBillEntity.BillNumberId, State = BillHandleState.Success, Type = MsgType.WithAuditConfirm, MetaData = r.Msg, Message = $"编号为：{entity.BillCode}的单据保存成功！" };
                } 
                else if (r.Result(AuditingResult.NotSet) || r.Result(AuditingResult.NotMatchConditions))
                {
                    using (var dbc = this.DbContextFacotry.Create())
                    {
                        var dt = new BillAuditUpdateDto() { BillnumberID = gatherReduceBillEntity.BillNumberId, BillType = gatherReduceBillEntity.BillType, UpdateStatus = IfAuditStatus.NoNeedAudit };
                        auditingProvider.UpdateBillIfAudit(dbc, dt);//免审
                    }
                }
            }

            // Reached for a successful initial bill, and for any verification result not handled
            // above.
            return new BillHandleResult() { BillNumberid = gatherReduceBillEntity.BillNumberId, Type = MsgType.WithOk, Message = $"编号为：{entity.BillCode}的单据保存成功！" };
        }

        /// <summary>
        /// 单据过账
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Pass(GatherReduceBillEntity entity)
        {
            // Posting goes through the same state as saving: entity in shared state, a status
            // check first, then one transaction.
            if (entity == null) throw new NullReferenceException(nameof(entity));
            this.gatherReduceBillEntity = entity;
            // The initial value is replaced by the queried status before it is used.
            IfAuditStatus res = IfAuditStatus.OriginalDraft;
            var auditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
            using (var db = this.DbContextFacotry.Create())
            {
                var query = new QueryBillStatusDto() { BillnumberID = gatherReduceBillEntity.BillNumberId, BillType = gatherReduceBillEntity.BillType };
                res = auditingProvider.QueryBillStatus(db, query);

                gatherReduceBillEntity.IfAudit = res;
                // A bill that needs no audit, or one that was turned down, is written back as an
                // original draft if SaveCore runs below; the local res keeps the queried value for
                // the checks that follow.
                if (res == IfAuditStatus.NoNeedAudit || res == IfAuditStatus.TurnDown)
                {
                    gatherReduceBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }


                // Unlike Save, Pass does not reject an approved bill; it skips verification for it
                // below and posts it directly.
                if (res == IfAuditStatus.Auditing || res == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult() { BillNumberid = gatherReduceBillEntity.BillNumberId, Type = MsgType.WithError, Message = $"编号为：{gatherReduceBillEntity.BillCode}的单据目前正在审核，不允许此操作！" };
                }
            }

            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    // The bill is saved again inside the posting transaction only when one of
                    // these settings is on; otherwise the stored draft is posted as it is.
                    if (LimitSetting.LIMIT_GATHERING_REDUCE_BILL || LimitSetting.LIMIT_GATHERING_REDUCE_MODIFY)
                    {
                        SaveCore();
                    }
                    //提交
                    if (res != IfAuditStatus.AuditedPass)
                    {

                        var config = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<GatherReduceBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<GatherReduceBillDetailEntity, AuditingReasonDetailsParams>();
                        });
                        AuditingReasonParams data = config.CreateMapper().Map<AuditingReasonParams>(gatherReduceBillEntity);
                        //赋值（配置信息一致性）自定义字段
                        data.UserDefineIndex = gatherReduceBillEntity.UserDefineIndex;
                        data.UserDefineDetail = gatherReduceBillEntity.UserDefineDetail;
                        var r = auditingProvider.Verify(data);
                        if (r.Result(AuditingResult.Error))
                        {
                            // Thrown inside the try so the catch below rolls back any SaveCore
                            // changes and returns this result.
                            throw new BillHandleResultException(new BillHandleResult() { BillNumberid = gatherReduceBillEntity.BillNumberId, Message = r.Msg, Type = MsgType.WithError });
                        }
                        else if (r.Result(AuditingResult.WithAuditConfirm))//需要审核
                        {
                            // The bill needs audit: any saved changes are committed, posting is
                            // skipped, and the caller gets a saved-but-needs-audit result.
                            this.IDbContext.Commit();
                            return new BillHandleResult() { BillNumberid = gatherReduceBillEntity.BillNumberId, State = BillHandleState.Success, Type = MsgType.WithAuditConfirm, MetaData = r.Msg, Message = $"编号为：{entity.BillCode}的单据保存成功！" };
                        }
                        // Unlike Save, this status update uses the posting transaction, so a later
                        // posting failure rolls it back as well.
                        var dt = new BillAuditUpdateDto() { BillnumberID = gatherReduceBillEntity.BillNumberId, BillType = gatherReduceBillEntity.BillType, UpdateStatus = IfAuditStatus.NoNeedAudit };
                        auditingProvider.UpdateBillIfAudit(this.IDbContext, dt);//免审
                    }

                    // Posting runs last, after the save and the status update, in the same
                    // transaction, so it commits or rolls back together with them.
                    PassCore();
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
            // Reached only after the posting transaction has committed.
            return new BillHandleResult() { BillNumberid = gatherReduceBillEntity.BillNumberId, Type = MsgType.WithOk, Message = $"编号为：{entity.BillCode}的单据过账成功！" };
        }

        public GatherReduceBillOutputEntity LoadBill(long billNumberID)
        {
            GatherReduceBillOutputEntity res = new GatherReduceBillOutputEntity();
            using (IDbContext dbContext = this.DbContextFacotry.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@billNumberID", billNumberID);
                // Only the first header row is used; when no row comes back the method throws a
                // MessageException instead of returning an empty entity.
                var data = dbContext.Query<GatherReduceBillOutputEntity>("[Web_Stat_ArApBillIndexDraftQuery]", parameters, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                if (data == null) throw new MessageException("单据不存在");
                res = data;
                // Details are read as AddebtBillDetailOutputEntity rows and replace the Details of
                // the loaded header.
                var ds = dbContext.Query<AddebtBillDetailOutputEntity>("[Web_Stat_AddebtBillDetailDraftQuery]", parameters, null, true, null, CommandType.StoredProcedure).ToList();
                res.Details = ds;
            }
            return res;
        }


        #region 过账与保存
        /// <summary>
        /// 保存领用单据核心
        /// </summary>

        private void SaveCore()
        {
            // Helper and validator are built on the current transactional context, so their reads
            // and writes join the save transaction.
            this.BaseUtil = new BaseDomainService(this.IDbContext);
            Validator = new GatherReduceBillDomainValidator(IDbContext, gatherReduceBillEntity);
            // Validation runs before any write, so a bill that fails it leaves the database
            // unchanged.
            Validator.ProcessValidation(true, false);

            // An existing initial bill (id not -1) has its previous effect removed before it is
            // rewritten; SaveIniBillEffect at the end applies the effect again from the new data.
            if (gatherReduceBillEntity.IsIni && gatherReduceBillEntity.BillNumberId != -1)
            {
                BaseUtil.DelIniBillEffect(gatherReduceBillEntity.BillNumberId, gatherReduceBillEntity.BillType);
            }

            // The header must be written first: for a new bill it replaces BillNumberId -1 with
            // the generated id that the detail, attachment, payment, custom-column and seed writes
            // all use.
            BillIndexSave();

            BillDetailDTSave();

            //保存单据附件
            BaseUtil.SaveAnnex(gatherReduceBillEntity.BillType, gatherReduceBillEntity.FileIDList, gatherReduceBillEntity.BillNumberId);

            //保存多账户支付
            BaseUtil.SaveMultAtype(gatherReduceBillEntity.MultAType, gatherReduceBillEntity.BillNumberId, gatherReduceBillEntity.BillType);

            // Header and detail custom fields are stored by bill id and bill type as an int.
            BaseUtil.CustomColumnsSave(gatherReduceBillEntity.BillNumberId, (int)gatherReduceBillEntity.BillType, gatherReduceBillEntity.UserDefineIndex, gatherReduceBillEntity.UserDefineDetail);

            // The number seed is saved here only for setting value "0"; PassCore saves it at
            // posting time for value "2", and other values save it at neither point.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                //保存种子
                BaseUtil.SaveSeed(gatherReduceBillEntity.BillNumberId, gatherReduceBillEntity.BillDate, gatherReduceBillEntity.BillType, gatherReduceBillEntity.BillCode);
            }

            // Runs last, after the header and details are stored.
            if (gatherReduceBillEntity.IsIni)
            {
                BaseUtil.SaveIniBillEffect(gatherReduceBillEntity.BillNumberId, gatherReduceBillEntity.BillType);
            }

        }

        /// <summary>
        /// 领用单据过账核心
        /// </summary>
        private void PassCore()
        {
            // Defaults used if the posting procedure fails before its outputs are read.
            int reData = 0;
            string reMsg = string.Empty;
            Validator = new GatherReduceBillDomainValidator(IDbContext, gatherReduceBillEntity);
            // Posting has its own validation, separate from the one SaveCore runs.
            Validator.PassProcessValidation();
            this.BaseUtil = new BaseDomainService(this.IDbContext);
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // The poster is the current session user, not a field of the bill.
                parameters.Add("@Poster", SessionManager.EID);
                parameters.Add("@intBillNumberID", gatherReduceBillEntity.BillNumberId);
                parameters.Add("@intBillType", (int)gatherReduceBillEntity.BillType);
                parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                // The procedure reports its outcome through @intReturn and @strMsg rather than by
                // raising, so both are read back after the call.
                IDbContext.Execute("GP_Post_ARAP", parameters, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                reData = parameters.Get<int>("@intReturn");
                reMsg = parameters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the call is turned into a posting error; the flag argument is
                // true, so it is raised on every failure.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }
            // Negative return codes mean failure: the procedure's own message is used when it
            // supplied one, otherwise the generic message shows the code, for example 【-3】 for a
            // return of -3.
            if (reData < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(reMsg), reMsg);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{reData}】");
            }

            // Seed save for setting "2", done only after a successful post, so a failed post
            // leaves the seed unchanged.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                //保存单据编号的种子
                BaseUtil.SaveSeed(gatherReduceBillEntity.BillNumberId, gatherReduceBillEntity.BillDate, gatherReduceBillEntity.BillType, gatherReduceBillEntity.BillCode);
            }
        }
        #endregion


        /// <summary>
        /// Writes the bill header, inserting it when BillNumberId is -1 and updating it otherwise;
        /// both paths send the same completion totals.
        /// </summary>
        private void BillIndexSave()
        {
            // Header completion totals are rebuilt from the details, not taken from the header:
            // two rows with CompleteTotal 30 and 20 give @CompleteTotal 50, and a bill with no
            // rows gives 0.
            decimal reviewCompletedPlustotal_sum = default(decimal);
            decimal reviewNcompletedPlustotalSum = default(decimal);
            foreach (GatherReduceBillDetailEntity detail in gatherReduceBillEntity.Details)
            {
                reviewCompletedPlustotal_sum += detail.CompleteTotal;
                reviewNcompletedPlustotalSum += detail.NCompleteTotal;
            }


            // -1 marks a bill that has no header row yet.
            if (gatherReduceBillEntity.BillNumberId == -1)
            {
                int reVal = 0;
                try
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@BillDate", gatherReduceBillEntity.BillDate);
                    parameters.Add("@BillCode", gatherReduceBillEntity.BillCode);
                    parameters.Add("@BillType", gatherReduceBillEntity.BillType);
                    parameters.Add("@BID", gatherReduceBillEntity.BID);
                    parameters.Add("@DealBID", gatherReduceBillEntity.DealBID);
                    parameters.Add("@EID", gatherReduceBillEntity.EID);
                    parameters.Add("@DID", gatherReduceBillEntity.DID);
                    parameters.Add("@SID", gatherReduceBillEntity.SID);
                    parameters.Add("@CID", gatherReduceBillEntity.CID);
                    parameters.Add("@Rate", gatherReduceBillEntity.Rate);
                    // On insert the maker comes from the entity; the update path records the
                    // session user as reviser instead.
                    parameters.Add("@Maker", gatherReduceBillEntity.Maker);
                    parameters.Add("@TotalMoney", gatherReduceBillEntity.TotalMoney);
                    parameters.Add("@NTotalMoney", gatherReduceBillEntity.NTotalMoney);
                    parameters.Add("@PreferenceMoney", gatherReduceBillEntity.PreferenceMoney);
                    parameters.Add("@NPreferenceMoney", gatherReduceBillEntity.NPreferenceMoney);
                    parameters.Add("@Period", gatherReduceBillEntity.Period);
                    parameters.Add("@Explain", gatherReduceBillEntity.Explain);
                    parameters.Add("@Comment", gatherReduceBillEntity.Comment);
                    // New headers are always stored as drafts; posting is done separately by
                    // PassCore.
                    parameters.Add("@Draft", true);
                    parameters.Add("@IfAudit", gatherReduceBillEntity.IfAudit);
                    parameters.Add("@IfYearBill", gatherReduceBillEntity.IfYearBill);
                    parameters.Add("@IsIni", gatherReduceBillEntity.IsIni);
                    parameters.Add("@SettleStyle", gatherReduceBillEntity.SettleStyle);
                    parameters.Add("@SettleState", gatherReduceBillEntity.SettleState);
                    parameters.Add("@ImportType", gatherReduceBillEntity.ImportType);
                    parameters.Add("@ATID", gatherReduceBillEntity.ATID);
                    parameters.Add("@ARAPACID", gatherReduceBillEntity.ARAPACID);
                    parameters.Add("@ChargeOffBID", gatherReduceBillEntity.ChargeOffBID);
                    parameters.Add("@ChargeOffType", gatherReduceBillEntity.ChargeOffType);
                    parameters.Add("@ChargeOffTotal", gatherReduceBillEntity.ChargeOffTotal);
                    parameters.Add("@NChargeOffTotal", gatherReduceBillEntity.NChargeOffTotal);
                    parameters.Add("@CompleteTotal", reviewCompletedPlustotal_sum);
                    parameters.Add("@NCompleteTotal", reviewNcompletedPlustotalSum);
                    parameters.Add("@WriteOff", gatherReduceBillEntity.WriteOff);
                    parameters.Add("@IsCheckAccount", gatherReduceBillEntity.IsCheckAccount);
                    parameters.Add("@Reconciliation", gatherReduceBillEntity.Reconciliation);
                    // For an insert, this output carries the new bill id, or a negative code on
                    // failure.
                    parameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    IDbContext.Execute("Gp_InsertARAPIndex", parameters, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                    reVal = parameters.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    this.Logger.Error(ex);
                    // Severity 16 is the level used for user-raised SQL Server errors, so their
                    // text is shown to the user; other SQL errors get the generic creation
                    // message.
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
                // A negative id is a failure code, and its number is added to the message.
                if (reVal < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {reVal}");
                }

                // Writes the generated id back so that BillDetailDTSave and the remaining SaveCore
                // steps use it.
                gatherReduceBillEntity.BillNumberId = reVal;
            }
            else
            {
                int reVal = 0;
                string strMsg = string.Empty;
                try
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@BillNumberId", gatherReduceBillEntity.BillNumberId);
                    parameters.Add("@BillDate", gatherReduceBillEntity.BillDate);
                    parameters.Add("@BillCode", gatherReduceBillEntity.BillCode);
                    parameters.Add("@BillType", gatherReduceBillEntity.BillType);
                    parameters.Add("@BID", gatherReduceBillEntity.BID);
                    parameters.Add("@DealBID", gatherReduceBillEntity.DealBID);
                    parameters.Add("@EID", gatherReduceBillEntity.EID);
                    parameters.Add("@DID", gatherReduceBillEntity.DID);
                    parameters.Add("@SID", gatherReduceBillEntity.SID);
                    parameters.Add("@CID", gatherReduceBillEntity.CID);
                    parameters.Add("@Rate", gatherReduceBillEntity.Rate);
                    // The reviser is the current session user, whatever the bill's own fields say.
                    parameters.Add("@Reviser", SessionManager.EID);
                    parameters.Add("@TotalMoney", gatherReduceBillEntity.TotalMoney);
                    parameters.Add("@NTotalMoney", gatherReduceBillEntity.NTotalMoney);
                    parameters.Add("@PreferenceMoney", gatherReduceBillEntity.PreferenceMoney);
                    parameters.Add("@NPreferenceMoney", gatherReduceBillEntity.NPreferenceMoney);
                    parameters.Add("@Period", gatherReduceBillEntity.Period);
                    parameters.Add("@Explain", gatherReduceBillEntity.Explain);
                    parameters.Add("@Comment", gatherReduceBillEntity.Comment);
                    parameters.Add("@IfAudit", gatherReduceBillEntity.IfAudit);
                    parameters.Add("@IfYearBill", gatherReduceBillEntity.IfYearBill);
                    parameters.Add("@IsIni", gatherReduceBillEntity.IsIni);
                    parameters.Add("@SettleStyle", gatherReduceBillEntity.SettleStyle);
                    parameters.Add("@SettleState", gatherReduceBillEntity.SettleState);
                    parameters.Add("@ImportType", gatherReduceBillEntity.ImportType);
                    parameters.Add("@ATID", gatherReduceBillEntity.ATID);
                    parameters.Add("@ARAPACID", gatherReduceBillEntity.ARAPACID);
                    parameters.Add("@ChargeOffBID", gatherReduceBillEntity.ChargeOffBID);
                    parameters.Add("@ChargeOffType", gatherReduceBillEntity.ChargeOffType);
                    parameters.Add("@ChargeOffTotal", gatherReduceBillEntity.ChargeOffTotal);
                    parameters.Add("@NChargeOffTotal", gatherReduceBillEntity.NChargeOffTotal);
                    parameters.Add("@CompleteTotal", reviewCompletedPlustotal_sum);
                    parameters.Add("@NCompleteTotal", reviewNcompletedPlustotalSum);
                    parameters.Add("@WriteOff", gatherReduceBillEntity.WriteOff);
                    parameters.Add("@IsCheckAccount", gatherReduceBillEntity.IsCheckAccount);
                    parameters.Add("@Reconciliation", gatherReduceBillEntity.Reconciliation);
                    // The update reports its status in @intReturn and an optional message in
                    // @strMsg.
                    parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    IDbContext.Execute("Gp_UpdateARAPIndex", parameters, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                    reVal = parameters.Get<int>("@intReturn");
                    strMsg = parameters.Get<string>("@strMsg");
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
                // A return of -1 gets the message for an invalid or deleted draft; any other
                // negative value gets the general update failure message with @strMsg added.
                if (reVal < 0)
                {
                    BillHandleResultException.ThrowError(reVal == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {strMsg}");
                }
            }

        }

        /// <summary>
        /// Sends all detail rows in one call as a DataTable parameter; the stored procedure
        /// receives them as a table-valued parameter.
        /// </summary>
        private void BillDetailDTSave()
        {
            // Column names and their order must match the table type the procedure expects,
            // because table-valued parameter columns are matched by position.
            string[] entityNames = new string[] { "BillNumberID", "Remarks", "BID", "RedWord", "TeamNo", "SID", "Total", "NTotal", "CompleteTotal", "NCompleteTotal", "IniCompleteTotal", "IniNCompleteTotal", "ChargeOffTotal", "NChargeOffTotal", "ShowOrder", "AlertDay", "IfStopMoney", "Draft", "IsIni", "Billtype" };
            DataTable insertData = new DataTable();
            foreach (string entityname in entityNames)
            {
                insertData.Columns.Add(entityname);
            }
            foreach (var detail in gatherReduceBillEntity.Details)
            {
                DataRow insertRow = insertData.NewRow();
                // Uses the header id, which for a new bill is the one BillIndexSave has just
                // assigned.
                insertRow["BillNumberID"] = gatherReduceBillEntity.BillNumberId;
                insertRow["Remarks"] = detail.Remarks;
                insertRow["BID"] = detail.BID;
                insertRow["RedWord"] = detail.RedWord;
                insertRow["TeamNo"] = detail.TeamNo;
                // SID comes from the header, so every detail row carries the header's value.
                insertRow["SID"] = gatherReduceBillEntity.SID;
                insertRow["Total"] = detail.Total;
                insertRow["NTotal"] = detail.NTotal;
                insertRow["CompleteTotal"] = detail.CompleteTotal;
                insertRow["NCompleteTotal"] = detail.NCompleteTotal;
                insertRow["IniCompleteTotal"] = detail.IniCompleteTotal;
                insertRow["IniNCompleteTotal"] = detail.IniNCompleteTotal;
                insertRow["ChargeOffTotal"] = detail.ChargeOffTotal;
                insertRow["NChargeOffTotal"] = detail.NChargeOffTotal;
                // Display order follows each detail's row index.
                insertRow["ShowOrder"] = detail.__RowIndex;
                insertRow["AlertDay"] = detail.AlertDay;
                insertRow["IfStopMoney"] = detail.IfStopMoney;
                // Detail rows are stored as drafts, the same as the header.
                insertRow["Draft"] = true;
                insertRow["IsIni"] = gatherReduceBillEntity.IsIni;
                insertRow["Billtype"] = (int)gatherReduceBillEntity.BillType;
                insertData.Rows.Add(insertRow);
            }

            // A bill without details still makes the call, with an empty table.
            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@details", insertData);
                IDbContext.Execute("Gp_InsertAdDebtBillDT", parameters, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                this.Logger.Error(ex);
                // Same error handling as the header write: severity 16 messages reach the user,
                // and every other failure gets the generic detail-creation message.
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
