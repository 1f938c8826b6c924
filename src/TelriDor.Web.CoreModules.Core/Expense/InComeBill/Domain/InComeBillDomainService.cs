/*
 * Saves, posts and loads "other income" bills through stored procedures, with an audit status
 * check before and after each write. Save and Pass first store the bill in the inComeBillEntity
 * field and ask the auditing provider for its current status on a short-lived context. They then
 * open one transactional DbContext, which the private helpers SaveCore, PassCore, BillIndexSave
 * and BillDetailDTSave all read from fields. Inside SaveCore the bill's index is written before
 * its detail rows, because a new bill only gets its BillNumberID from the index insert. LoadBill
 * reads a bill back on its own context, with no transaction.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Expense.InComeBill.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Core.Expense.InComeBill.Domain
{
    /// <summary>
    /// Each public call overwrites the shared fields, so one instance processes one bill at a time,
    /// and the private helpers are valid only while Save or Pass has those fields set.
    /// </summary>
    public class InComeBillDomainService : IInComeBillDomainService, ITransientDependency
    {
        /// <summary>
        /// The transactional context of the current Save or Pass call. Every private helper
        /// executes its procedures on it and on its Transaction, and it is disposed when that
        /// call's using block ends.
        /// </summary>
        protected DbContext DbContext { get; set; }

        /// <summary>
        /// The bill being processed. It is mutated in place: IfAudit is overwritten from the audit
        /// query, and BillNumberID is replaced when a new index is inserted.
        /// </summary>
        protected InComeBillEntity inComeBillEntity { get; set; }

        /// <summary>
        /// Creates every context used here, always with an empty name, for short audit queries as
        /// well as for the main transaction.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Rebuilt on the current DbContext each time SaveCore or PassCore runs, so it never keeps
        /// a context from an earlier call.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        protected IInComeBillDomainValidator Validator { get; set; }

        private TelriDor.Web.BillPublicService.MultipleAccount.MultipleAccountAsBillService multAccountAsBillService;

        /// <summary>
        /// Defaults to the container's shared log and is used only to record exceptions before they
        /// are turned into bill errors.
        /// </summary>
        public ILogger Logger { get; set; } = TelriDor.Web.FrameWorks.IocInstance.Log;

        public InComeBillDomainService(IDbContextFactory dbContextFacotry, MultipleAccountAsBillService _multAccountAsBillService)
        {
            DbContextFacotry = dbContextFacotry;
            multAccountAsBillService = _multAccountAsBillService;
        }

        /// <summary>
        /// Returns a BillHandleResult rather than throwing for business rejections. Only a null
        /// entity and unexpected exceptions escape to the caller.
        /// </summary>
        public BillHandleResult Save(InComeBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException(nameof(InComeBillEntity));
            }
            // Must be set before SaveCore runs, because every helper reads the bill from this
            // field rather than taking it as a parameter.
            inComeBillEntity = entity;

            // Resolved once and reused for the status query, the Verify call and the status
            // update.
            var auditUtil = IocInstance.Resolve<BillPublicService.Auditing.IBillAuditingProvider>("");
            // Initial bills (IsIni) keep this value because they skip the status query, and it is
            // what BillIndexSave writes to IfAudit.
            inComeBillEntity.IfAudit = IfAuditStatus.已经提交审核;
            if (!inComeBillEntity.IsIni)
            {
                // The status query runs on its own context outside the transaction, so a rejection
                // returns before any write is started.
                using (var dbTemp = DbContextFacotry.Create(""))
                {
                    var auditQueryParams = new BillPublicService.Auditing.QueryBillStatusDto()
                    {
                        BillnumberID = inComeBillEntity.BillNumberID,
                        BillType = inComeBillEntity.BillType,
                    };
                    var ifAudit = auditUtil.QueryBillStatus(dbTemp, auditQueryParams);
                    inComeBillEntity.IfAudit = ifAudit;
                    // Both statuses are stored as 无审核权限 on the entity, which is the value the
                    // index procedure then receives, while the local ifAudit keeps the queried
                    // status for the checks below.
                    if (ifAudit == IfAuditStatus.已经提交审核 || ifAudit == IfAuditStatus.审核不通过)
                    {
                        inComeBillEntity.IfAudit = IfAuditStatus.无审核权限;
                    }

                    // Bills in 确认 or 修改确认, or already in 审核通过, are refused with an error naming
                    // BillCode. Nothing has been written at that point.
                    if (ifAudit == IfAuditStatus.确认 || ifAudit == IfAuditStatus.修改确认)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = inComeBillEntity.BillNumberID,
                            Type = MsgType.Error,
                            Message = $"编号为：{inComeBillEntity.BillCode}的单据目前正在审核，不允许此操作！",
                        };
                    }

                    if (ifAudit == IfAuditStatus.审核通过)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = inComeBillEntity.BillNumberID,
                            Type = MsgType.Error,
                            Message = $"编号为：{inComeBillEntity.BillCode}的单据已经审核通过，不允许此操作！",
                        };
                    }
                }
            }

            // Assigned to the field before the using block so that SaveCore and its helpers see
            // the same context and transaction.
            DbContext = DbContextFacotry.Create("");
            using (DbContext)
            {
                DbContext.BeginTransaction();
                try
                {
                    // BillHandleResultException raised by the helpers becomes the returned result
                    // after rollback. Any other exception is rolled back and rethrown unchanged.
                    SaveCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    DbContext.Rollback();
                    throw;
                }
            }

            // Runs only after the commit, so every outcome below leaves the saved bill in place,
            // including the error result for 校验数据不存在.
            if (!inComeBillEntity.IsIni)
            {
                // AutoMapper copies the header, and the detail map lets its detail collection map
                // as well. A new configuration is built on every call.
                var reasonConfig = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<InComeBillEntity, BillPublicService.Auditing.AuditingReasonParams>();
                    configExpression.CreateMap<InComeBillDetailEntity, BillPublicService.Auditing.AuditingReasonDetailsParams>();
                });
                var reasonObj = reasonConfig.CreateMapper().Map<BillPublicService.Auditing.AuditingReasonParams>(inComeBillEntity);
                var verifyResult = auditUtil.Verify(reasonObj);
                // Result is tested in order: 校验数据不存在 returns an error with State Error, and 不需审核
                // returns success typed Audit with Verify's message in MetaData.
                if (verifyResult.Result(BillPublicService.Auditing.AuditingResult.校验数据不存在))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = inComeBillEntity.BillNumberID,
                        State = BillHandleState.Error,
                        Type = MsgType.Error,
                        Message = verifyResult.Msg,
                    };
                }
                if (verifyResult.Result(BillPublicService.Auditing.AuditingResult.不需审核))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = inComeBillEntity.BillNumberID,
                        State = BillHandleState.Success,
                        Type = MsgType.Audit,
                        MetaData = verifyResult.Msg,
                        Message = $"编号为：{entity.BillCode}的单据保存成功！",
                    };
                }
                // For 不需修改确认 or 进入审核状态 the stored status is set to 已经提交审核 on a separate context,
                // outside the committed transaction. Any other Verify result falls through to the
                // plain success message.
                if (verifyResult.Result(BillPublicService.Auditing.AuditingResult.不需修改确认) || verifyResult.Result(BillPublicService.Auditing.AuditingResult.进入审核状态))
                {
                    using (var dbTemp = DbContextFacotry.Create(""))
                    {
                        var auditUpdateParams = new BillPublicService.Auditing.BillAuditUpdateDto()
                        {
                            BillnumberID = inComeBillEntity.BillNumberID,
                            BillType = inComeBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.已经提交审核,
                        };
                        auditUtil.UpdateBillIfAudit(dbTemp, auditUpdateParams);
                    }
                }
            }
            return new BillHandleResult()
            {
                BillNumberid = inComeBillEntity.BillNumberID,
                Type = MsgType.Success,
                Message = $"编号为：{entity.BillCode}的单据保存成功！",
            };
        }

        /// <summary>
        /// Posts the bill. Unlike Save, it rejects only 确认 and 修改确认 up front. It can re-save the
        /// bill, verify it, update its audit status and post it, all inside one transaction.
        /// </summary>
        public BillHandleResult Pass(InComeBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            inComeBillEntity = entity;
            // The initial value is always replaced by the query below; it only gives the variable
            // a value before the using block.
            var ifAudit = IfAuditStatus.无审核权限;
            var auditUtil = IocInstance.Resolve<BillPublicService.Auditing.IBillAuditingProvider>("");

            using (var dbTemp = DbContextFacotry.Create(""))
            {
                var auditQueryParams = new BillPublicService.Auditing.QueryBillStatusDto()
                {
                    BillnumberID = inComeBillEntity.BillNumberID,
                    BillType = inComeBillEntity.BillType,
                };
                ifAudit = auditUtil.QueryBillStatus(dbTemp, auditQueryParams);
                inComeBillEntity.IfAudit = ifAudit;
                // Same remapping as in Save, so a re-save through SaveCore writes 无审核权限 for these
                // statuses.
                if (ifAudit == IfAuditStatus.已经提交审核 || ifAudit == IfAuditStatus.审核不通过)
                {
                    inComeBillEntity.IfAudit = IfAuditStatus.无审核权限;
                }
                if (ifAudit == IfAuditStatus.确认 || ifAudit == IfAuditStatus.修改确认)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = inComeBillEntity.BillNumberID,
                        Type = MsgType.Error,
                        Message = $"编号为：{inComeBillEntity.BillCode}的单据目前正在审核，不允许此操作！",
                    };
                }
            }
            // From here every write, including the audit status update, shares one transaction, so
            // a failure anywhere rolls back the re-save as well.
            DbContext = DbContextFacotry.Create("");
            using (DbContext)
            {
                DbContext.BeginTransaction();
                try
                {
                    // When either limit setting is on, the bill is saved again before posting.
                    // When both are off, posting works on the bill as it is already stored.
                    if (TelriDor.Web.Config.LimitSetting.LIMIT_OTHER_INCOME_BILL || TelriDor.Web.Config.LimitSetting.LIMIT_OTHER_INCOME_MODIFY)
                    {
                        SaveCore();
                    }
                    // A bill already in 审核通过 skips verification and goes straight to posting.
                    // Every other status is verified first.
                    if (ifAudit != IfAuditStatus.审核通过)
                    {
                        var reasonConfig = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<InComeBillEntity, BillPublicService.Auditing.AuditingReasonParams>();
                            configExpression.CreateMap<InComeBillDetailEntity, BillPublicService.Auditing.AuditingReasonDetailsParams>();
                        });
                        var reasonObj = reasonConfig.CreateMapper().Map<BillPublicService.Auditing.AuditingReasonParams>(inComeBillEntity);
                        var verifyResult = auditUtil.Verify(reasonObj);
                        // Thrown rather than returned so that the catch below rolls back any
                        // re-save done above.
                        if (verifyResult.Result(BillPublicService.Auditing.AuditingResult.校验数据不存在))
                        {
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = inComeBillEntity.BillNumberID,
                                Message = verifyResult.Msg,
                                Type = MsgType.Error,
                            });
                        }
                        // No audit is needed, so the transaction is committed and the method
                        // returns here without calling PassCore; the bill is saved but not posted.
                        if (verifyResult.Result(BillPublicService.Auditing.AuditingResult.不需审核))
                        {
                            DbContext.Commit();
                            return new BillHandleResult()
                            {
                                BillNumberid = inComeBillEntity.BillNumberID,
                                State = BillHandleState.Success,
                                Type = MsgType.Audit,
                                MetaData = verifyResult.Msg,
                                Message = $"编号为：{entity.BillCode}的单据保存成功！",
                            };
                        }
                        var auditUpdateParams = new BillPublicService.Auditing.BillAuditUpdateDto()
                        {
                            BillnumberID = inComeBillEntity.BillNumberID,
                            BillType = inComeBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.已经提交审核,
                        };
                        // Unlike in Save, this update takes the transactional DbContext, so it
                        // commits or rolls back together with the posting.
                        auditUtil.UpdateBillIfAudit(DbContext, auditUpdateParams);
                    }

                    // Runs only when verification allowed it or the bill was already 审核通过. A
                    // BillHandleResultException from it is rolled back and returned.
                    PassCore();
                    DbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    DbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    DbContext.Rollback();
                    throw;
                }
            }

            return new BillHandleResult()
            {
                BillNumberid = inComeBillEntity.BillNumberID,
                Type = MsgType.Success,
                Message = $"编号为：{entity.BillCode}的单据过账成功！"
            };
        }



        /// <summary>
        /// Needs DbContext and inComeBillEntity to be set, and must run inside a transaction that
        /// the caller commits or rolls back.
        /// </summary>
        private void SaveCore()
        {
            // Both helpers are constructed on the current DbContext.
            BaseUtil = new BaseDomainService(DbContext);
            Validator = new InComeBillDomainValidator(DbContext, inComeBillEntity);

            // An initial bill that already exists (BillNumberID is not -1) has DelIniBillEffect
            // called before validation. A new initial bill, still at -1, skips this step.
            if (inComeBillEntity.IsIni && inComeBillEntity.BillNumberID != -1)
            {
                BaseUtil.DelIniBillEffect(inComeBillEntity.BillNumberID, inComeBillEntity.BillType);
            }

            // Validation runs before any write in this method's sequence.
            Validator.ProcessValidation();

            // The order matters: BillIndexSave replaces BillNumberID for a new bill, and the
            // detail rows, annex, account, custom column, seed and initial effect calls that
            // follow all use the updated ID.
            BillIndexSave();
            BillDetailDTSave();
            BaseUtil.SaveAnnex(inComeBillEntity.BillType, inComeBillEntity.FileIDList, inComeBillEntity.BillNumberID);
            // Receives the whole MultAType collection, whose count also decides IfMulAccount in
            // the index.
            BaseUtil.SaveMultAtype(inComeBillEntity.MultAType, inComeBillEntity.BillNumberID,inComeBillEntity.BillType);
            BaseUtil.CustomColumnsSave(inComeBillEntity.BillNumberID, (int)inComeBillEntity.BillType, inComeBillEntity.UserDefineIndex, inComeBillEntity.UserDefineDetail);
            // The seed is saved at this point only when BillCodeCreateTime is "0". PassCore saves
            // it for "2", and any other value saves it in neither place.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(inComeBillEntity.BillNumberID, inComeBillEntity.BillDate, inComeBillEntity.BillType, inComeBillEntity.BillCode);
            }
            // Called for every initial bill, new or existing, after the rows have been written.
            if (inComeBillEntity.IsIni)
            {
                BaseUtil.SaveIniBillEffect(inComeBillEntity.BillNumberID, inComeBillEntity.BillType);
            }
        }

        /// <summary>
        /// Needs the transactional DbContext from Pass. The pass validation runs before the posting
        /// procedure.
        /// </summary>
        private void PassCore()
        {
            Validator = new InComeBillDomainValidator(DbContext, inComeBillEntity);
            Validator.PassProcessValidation();

            BaseUtil = new BaseDomainService(DbContext);

            // Both outputs keep these defaults if Execute throws, but the catch below raises
            // first.
            var result = 0;
            var msg = string.Empty;
            try
            {
                var _params = new SqlDbParameters();
                // The poster is the session user, not a value taken from the bill.
                _params.Add("@Poster", SessionManager.EID);
                _params.Add("@intBillNumberID", inComeBillEntity.BillNumberID);
                _params.Add("@intBillType", (int)inComeBillEntity.BillType);
                _params.Add("@intReturn", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                _params.Add("@strMsg", string.Empty, System.Data.DbType.String, System.Data.ParameterDirection.Output);
                // Passing DbContext.Transaction keeps the posting in the same transaction as any
                // re-save and audit update in Pass.
                DbContext.Execute("GP_Post_Expense_Fund", _params, DbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                //返回值为一张单据的所有记录，不是按照记录返回了影响的行数，只返回是否成功：-1成功，-2失败
                result = _params.Get<int>("@intReturn");
                msg = _params.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the procedure is reported as ErrorType.SqlError, wrapping the
                // original exception.
                BillHandleResultException.ThrowError(true, ErrorType.SqlError, ex);
            }
            // A negative code fails the post. A non-empty strMsg from the procedure is used when
            // present; otherwise the generic message carries the code, so -2 ends in 【-2】.
            if (result < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(msg), msg);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{result}】");
            }
            // Saves the seed after posting only when BillCodeCreateTime is "2", the counterpart of
            // the "0" case in SaveCore.
            if (TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2")
            {
                BaseUtil.SaveSeed(inComeBillEntity.BillNumberID, inComeBillEntity.BillDate, inComeBillEntity.BillType, inComeBillEntity.BillCode);
            }
        }

        /// <summary>
        /// Uses its own context with no transaction and does not touch the shared fields, so it can
        /// run independently of Save and Pass.
        /// </summary>
        public InComeBillOutputEntity LoadBill(long billNumberID)
        {
            var inComeBillOutPutEntity = new InComeBillOutputEntity();
            using (var dbContext = DbContextFacotry.Create(""))
            {
                var _params = new SqlDbParameters();
                _params.Add("@billNumberID", billNumberID);
                // The bill type is fixed here, not taken from the caller. The same parameter set
                // is reused for both the index and the detail queries.
                _params.Add("@BillType", BillType.OTHER_INCOME_VCHTYPE);

                var indexInComeBillOutPutEntity = dbContext.Query<InComeBillOutputEntity>("[Web_Query_ExpenseBillIndex]",
                    _params, commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();
                // A missing index row raises MessageException rather than returning an empty
                // entity.
                if (indexInComeBillOutPutEntity == null)
                {
                    throw new MessageException("单据不存在");
                }
                inComeBillOutPutEntity = indexInComeBillOutPutEntity;
                // Details is assigned from a list, so a bill with no detail rows gets an empty
                // list rather than null.
                var detailsInComeBillOutPutEntity =
                    dbContext.Query<InComeBillOutputDetailEntity>("[Web_Query_ExpenseBillDetail]", _params,
                        commandType: System.Data.CommandType.StoredProcedure).ToList();
                inComeBillOutPutEntity.Details = detailsInComeBillOutPutEntity;
            }
            return inComeBillOutPutEntity;
        }


        /// <summary>
        /// BillNumberID -1 marks a new bill and goes to the insert procedure. Any other value
        /// updates that existing index.
        /// </summary>
        private void BillIndexSave()
        {
            if (inComeBillEntity.BillNumberID ==-1)
            {
                var returnValue = 0;
                try
                {
                    var _params = new SqlDbParameters();
                    _params.Add("BillDate", inComeBillEntity.BillDate);
                    _params.Add("BillCode", inComeBillEntity.BillCode);
                    _params.Add("BillType", inComeBillEntity.BillType);
                    _params.Add("BID", inComeBillEntity.BID);
                    // IfMulAccount is true only when more than one account is attached: two
                    // entries give true, one or none give false.
                    _params.Add("IfMulAccount", inComeBillEntity.MultAType.Count>1);
                    _params.Add("AlertDay", inComeBillEntity.AlertDay);
                    _params.Add("AID", inComeBillEntity.AID);
                    _params.Add("DealBID", inComeBillEntity.DealBID);
                    _params.Add("EID", inComeBillEntity.EID);
                    _params.Add("DID", inComeBillEntity.DID);
                    _params.Add("SID", inComeBillEntity.SID);
                    _params.Add("CID", inComeBillEntity.CID);
                    _params.Add("Rate", inComeBillEntity.Rate);
                    _params.Add("Maker", inComeBillEntity.Maker);
                    _params.Add("TotalMoney", inComeBillEntity.TotalMoney);
                    _params.Add("NTotalMoney", inComeBillEntity.NTotalMoney);
                    _params.Add("TotalInMoney", inComeBillEntity.TotalInMoney);
                    _params.Add("NTotalInMoney", inComeBillEntity.NTotalInMoney);
                    _params.Add("PreferenceMoney", inComeBillEntity.PreferenceMoney);
                    _params.Add("NPreferenceMoney", inComeBillEntity.NPreferenceMoney);
                    _params.Add("CompleteTotal", inComeBillEntity.CompleteTotal);//完成金额
                    _params.Add("NCompleteTotal", inComeBillEntity.NCompleteTotal);
                    _params.Add("ChargeOffBID", inComeBillEntity.ChargeOffBID);
                    _params.Add("ChargeOffType",inComeBillEntity.ChargeOffType);
                    _params.Add("ChargeOffTotal", inComeBillEntity.ChargeOffTotal);
                    _params.Add("NChargeOffTotal", inComeBillEntity.NChargeOffTotal);
                    _params.Add("Period", inComeBillEntity.Period);
                    _params.Add("Explain", inComeBillEntity.Explain);
                    _params.Add("Comment", inComeBillEntity.Comment);
                    // A new index is always inserted as a draft. The update path decides Draft
                    // from ModifyAuditBill instead.
                    _params.Add("Draft", true);
                    _params.Add("IfStopMoney", inComeBillEntity.IfStopMoney);//取消余额 现金付款单的付款金额(取消余额，系统不再生成该现金付款单的往来欠款)
                    _params.Add("IfAudit", inComeBillEntity.IfAudit);
                    _params.Add("IfYearBill", inComeBillEntity.IfYearBill);
                    _params.Add("IsIni", inComeBillEntity.IsIni);
                    _params.Add("@SettleStyle", inComeBillEntity.SettleStyle);
                    _params.Add("@SettleState", inComeBillEntity.SettleState);
                    _params.Add("ImportType", inComeBillEntity.ImportType);//导入类型
                    _params.Add("ATID", inComeBillEntity.Atid);//模板ID
                    _params.Add("ARAPACID", inComeBillEntity.ARAPACID);//开户行ID
                    _params.Add("IsCheckAccount", inComeBillEntity.IsCheckAccount);//导入时是否与已有账户匹配(ARAP账户、销售账户、采购账户)
                    _params.Add("Reconciliation", inComeBillEntity.Reconciliation);
                    // The insert procedure returns the new bill ID through this output parameter.
                    _params.Add("@returnValue", 0, System.Data.DbType.Int32,
                        System.Data.ParameterDirection.Output);
                    DbContext.Execute("Gp_InsertFundIndex", _params,
                            DbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                    returnValue = _params.Get<int>("@returnValue");
                }
                catch (SqlException ex)
                {
                    Logger.Error(ex);
                    // Severity 16 is the level used by errors raised deliberately in SQL Server,
                    // so the procedure's own message is shown to the user. Other SQL errors get
                    // the generic message.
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
                // A negative ID fails with its code in the message. For example, -3 gives a
                // message ending in "-3".
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {returnValue}");
                }
                // For example, if the procedure returns 1234, the bill becomes 1234 here, and the
                // detail rows and later SaveCore steps are written under 1234.
                inComeBillEntity.BillNumberID = returnValue;
            }
            else
            {
                // The update path leaves BillNumberID unchanged and reports failure only through
                // the return code.
                var returnValue = 0;
                var msg = string.Empty;
                try
                {
                    var _params = new SqlDbParameters();
                    _params.Add("BillNumberId", inComeBillEntity.BillNumberID);
                    _params.Add("BillDate", inComeBillEntity.BillDate);
                    _params.Add("BillCode", inComeBillEntity.BillCode);

                    _params.Add("BillType", inComeBillEntity.BillType);
                    _params.Add("BID", inComeBillEntity.BID);
                    _params.Add("IfMulAccount", inComeBillEntity.MultAType.Count > 1);
                    _params.Add("AlertDay", inComeBillEntity.AlertDay);

                    _params.Add("AID", inComeBillEntity.AID);
                    _params.Add("DealBID", inComeBillEntity.DealBID);
                    _params.Add("EID", inComeBillEntity.EID);
                    _params.Add("DID", inComeBillEntity.DID);
                    _params.Add("SID", inComeBillEntity.SID);
                    _params.Add("CID", inComeBillEntity.CID);
                    _params.Add("Rate", inComeBillEntity.Rate);

                    // The update records the session user as reviser, while the insert records the
                    // bill's Maker.
                    _params.Add("Reviser", SessionManager.EID);

                    _params.Add("TotalMoney", inComeBillEntity.TotalMoney);
                    _params.Add("NTotalMoney", inComeBillEntity.NTotalMoney);
                    _params.Add("TotalInMoney", inComeBillEntity.TotalInMoney);
                    _params.Add("NTotalInMoney", inComeBillEntity.NTotalInMoney);
                    _params.Add("PreferenceMoney", inComeBillEntity.PreferenceMoney);
                    _params.Add("NPreferenceMoney", inComeBillEntity.NPreferenceMoney);
                    _params.Add("CompleteTotal", inComeBillEntity.CompleteTotal);//完成金额
                    _params.Add("NCompleteTotal", inComeBillEntity.NCompleteTotal);
                    _params.Add("ChargeOffBID", inComeBillEntity.ChargeOffBID);
                    _params.Add("ChargeOffType", inComeBillEntity.ChargeOffType);
                    _params.Add("ChargeOffTotal", inComeBillEntity.ChargeOffTotal);
                    _params.Add("NChargeOffTotal", inComeBillEntity.NChargeOffTotal);

                    _params.Add("Period", inComeBillEntity.Period);
                    _params.Add("Explain", inComeBillEntity.Explain);
                    _params.Add("Comment", inComeBillEntity.Comment);
                    // ModifyAuditBill equal to 1 writes Draft false. Any other value, including 0,
                    // writes true.
                    _params.Add("Draft", inComeBillEntity.ModifyAuditBill == 1 ? false : true);
                    _params.Add("IfStopMoney", inComeBillEntity.IfStopMoney);
                    _params.Add("IfAudit", inComeBillEntity.IfAudit);
                    _params.Add("IfYearBill", inComeBillEntity.IfYearBill);
                    _params.Add("IsIni", inComeBillEntity.IsIni);
                    _params.Add("@SettleStyle", inComeBillEntity.SettleStyle);
                    _params.Add("@SettleState", inComeBillEntity.SettleState);
                    _params.Add("ImportType", inComeBillEntity.ImportType);
                    _params.Add("ATID", inComeBillEntity.Atid);
                    _params.Add("ARAPACID", inComeBillEntity.ARAPACID);
                    _params.Add("IsCheckAccount", inComeBillEntity.IsCheckAccount);
                    _params.Add("Reconciliation", inComeBillEntity.Reconciliation);


                    _params.Add("@intReturn", 0, System.Data.DbType.Int32,
                        System.Data.ParameterDirection.Output);
                    _params.Add("@strMsg", string.Empty, System.Data.DbType.String,
                      System.Data.ParameterDirection.Output);
                    DbContext.Execute("Gp_UpdateFundIndex", _params,
                           DbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                    returnValue = _params.Get<int>("@intReturn");
                    msg = _params.Get<string>("@strMsg");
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
                // -1 gets the message about an invalid or deleted draft bill. Any other negative
                // code falls through to the generic message that includes the code.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(returnValue == -1,
                        "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {returnValue}");
                }
            }
        }

        /// <summary>
        /// Sends all detail rows in a single call as one table parameter. Both SqlException and
        /// other exceptions are logged and then reported as bill errors.
        /// </summary>
        private void BillDetailDTSave()
        {
            // SqlClient maps a DataTable to a table-valued parameter by column position, so this
            // order must match the procedure's table type.
            var columns = new string[]
            {"BillNumberID","BillType", "AID","Total","Remarks","TeamNo","SID","NTotal", "DID", "EID", "ShowOrder","Draft","IsIni","RedWord"};

            // Rows are numbered from 1 in the order of Details, so three details get ShowOrder 1,
            // 2 and 3.
            int show_order = 1;
            var details = new System.Data.DataTable();
            foreach (var column in columns)
            {
                // Columns added by name alone are string-typed, so every cell value below is
                // stored as text in the table.
                details.Columns.Add(column);
            }
            // An empty Details collection still sends the table, with zero rows.
            foreach (var detail in inComeBillEntity.Details)
            {
                var row = details.NewRow();
                row[columns[0]] = inComeBillEntity.BillNumberID;
                row[columns[1]] = (int)inComeBillEntity.BillType;
                row[columns[2]] = detail.AID;
                row[columns[3]] = detail.Total;
                row[columns[4]] = detail.Remarks;
                row[columns[5]] = detail.TeamNo;
                // SID, DID and EID come from the header and are repeated on every row, while AID,
                // Total, NTotal, Remarks, TeamNo and RedWord come from each detail.
                row[columns[6]] = inComeBillEntity.SID;
                row[columns[7]] = detail.NTotal;
                row[columns[8]] = inComeBillEntity.DID;
                row[columns[9]] = inComeBillEntity.EID;
                row[columns[10]] = show_order++;
                // Every detail row is written with Draft true, whatever the Draft value written to
                // the index.
                row[columns[11]] = true;
                row[columns[12]] = inComeBillEntity.IsIni;
                row[columns[13]] = detail.RedWord;
                details.Rows.Add(row);
            }
            try
            {
                var _params = new SqlDbParameters();
                // The procedure runs on the shared DbContext and its Transaction, so the rows
                // commit or roll back together with the index.
                _params.Add("@details", details);
                DbContext.Execute("GP_InsertMoneyBillDT", _params,DbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
            }
            catch (SqlException ex)
            {
                Logger.Error(ex);
                // Uses the same severity-16 rule as the index save, so a message raised by the
                // procedure reaches the user unchanged.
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
    }
}
