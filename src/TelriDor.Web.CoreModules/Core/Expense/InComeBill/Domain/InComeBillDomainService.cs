/*
 * Saves and posts income bills inside one database transaction. Both steps are gated on the bill's
 * stored approval state and on a verification call to a resolved IBillAuditingProvider. LoadBill
 * reads a saved bill back with its detail rows. Save and Pass first read the approval status on a
 * short-lived context. They then open a second context, store it in the IDbContext property and
 * run SaveCore, and for Pass also PassCore; every stored procedure those helpers call joins that
 * context's transaction. The bill is kept in the inComeBillEntity property, which the helpers read
 * and BillIndexSave updates with a new id, so calls on one instance must not overlap.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.CoreModules.Core.Expense.InComeBill.Validation;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using JalviTec.ORM;


namespace TelriDor.Web.CoreModules.Core.Expense.InComeBill.Domain
{
    /// <summary>
    /// All per-call state lives in the properties below, not in locals: the current bill, the
    /// transactional context, the validator and the BaseDomainService helper.
    /// </summary>
    public class InComeBillDomainService : IInComeBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Defaults to the container's logger. BillIndexSave and BillDetailDTSave use it to record
        /// database exceptions before turning them into bill errors.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// Set by Save and Pass to the context that owns the open transaction, and read by every
        /// private helper. After those using blocks end, it still points at the disposed context.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// The bill being handled, assigned at the start of Save and Pass. Its IfAudit and
        /// BillNumberID are changed during the call, so the caller's object shows those changes
        /// afterwards.
        /// </summary>
        protected InComeBillEntity inComeBillEntity { get; set; }
        /// <summary>
        /// Each phase asks this factory for a fresh context: the status query, the transactional
        /// save or post, and the status update that Save makes after the commit.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }

        /// <summary>
        /// Rebuilt by SaveCore and PassCore around the current IDbContext, so it never keeps a
        /// context from an earlier call.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Likewise rebuilt for each SaveCore or PassCore run, with the current context and bill.
        /// </summary>
        protected IInComeBillDomainValidator Validator { get; set; }
        private MultipleAccountAsBillService multAccountAsBillService;

        /// <summary>
        /// Only the factory and the account service are injected. BaseUtil, Validator and
        /// IDbContext stay unset until Save or Pass runs.
        /// </summary>
        public InComeBillDomainService(IDbContextFactory dbContextFacotry, MultipleAccountAsBillService _multAccountAsBillService)
        {
            this.DbContextFacotry = dbContextFacotry;
            this.multAccountAsBillService = _multAccountAsBillService;
        }
        /// <summary>
        /// Returns WithError without writing if the bill is under review or already approved.
        /// Otherwise it saves in a transaction and then, for non-opening bills, runs verification.
        /// The result is WithAuditConfirm if verification asks for confirmation, WithError if
        /// verification fails, and WithOk in other cases. A null entity throws at once.
        /// </summary>
        public BillHandleResult Save(InComeBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException(nameof(InComeBillEntity));
            }
            // Stored before anything else because SaveCore and the helpers read the bill from this
            // property, not from a parameter.
            this.inComeBillEntity = entity;

            //20200320 单据审核服务
            IBillAuditingProvider Auditing = IocInstance.Resolve<IBillAuditingProvider>("");

            //默认为明细修改
            inComeBillEntity.IfAudit = IfAuditStatus.NoNeedAudit;
            // Opening-balance bills skip the approval-state lookup and keep the NoNeedAudit
            // default set just above.
            if (!this.inComeBillEntity.IsIni)
            {
                // This context is disposed before the save transaction opens, so the status read
                // is not part of that transaction.
                using (IDbContext dbContext = DbContextFacotry.Create())
                {
                    //查询单据审核状状态
                    QueryBillStatusDto queryBillStatusDto = new QueryBillStatusDto()
                    {
                        BillnumberID = this.inComeBillEntity.BillNumberID,
                        BillType = this.inComeBillEntity.BillType
                    };
                    // The status returned here is the stored one. The local keeps it unchanged
                    // even when the entity's copy is rewritten below.
                    var ifAuditStats = Auditing.QueryBillStatus(dbContext, queryBillStatusDto);

                    // Copying the status onto the bill means BillIndexSave's update writes it back
                    // as the IfAudit column.
                    this.inComeBillEntity.IfAudit = ifAuditStats;

                    //如果单据是通过监控修改后的状态--当前单据是明细修改
                    if ((ifAuditStats == IfAuditStatus.TurnDown) || (ifAuditStats == IfAuditStatus.NoNeedAudit))
                    {
                        // A rejected bill or one not under audit is saved as OriginalDraft. For
                        // example, a TurnDown bill is written with OriginalDraft, while the checks
                        // below still test TurnDown from the local.
                        this.inComeBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                    }

                    //已审核 正在审核中  状态
                    if ((ifAuditStats == IfAuditStatus.Auditing) || (ifAuditStats == IfAuditStatus.WaitAudit))
                    {
                        // Bills that are being audited or waiting for audit are refused before any
                        // transaction or write happens.
                        return new BillHandleResult() { BillNumberid = inComeBillEntity.BillNumberID, Type = MsgType.WithError, Message = $"编号为：{this.inComeBillEntity.BillCode}的单据目前正在审核，不允许此操作！" };
                    }
                    if (ifAuditStats == IfAuditStatus.AuditedPass)
                    {
                        // Save also refuses approved bills. Pass lets them through and only skips
                        // verification for them.
                        return new BillHandleResult() { BillNumberid = inComeBillEntity.BillNumberID, Type = MsgType.WithError, Message = $"编号为：{this.inComeBillEntity.BillCode}的单据已经审核通过，不允许此操作！" };
                    }
                }
            }

            // The chained assignment stores the new context in IDbContext too, so SaveCore's
            // helpers run on this connection and its transaction.
            using (IDbContext dbContext = this.IDbContext = DbContextFacotry.Create())
            {
                // One transaction spans the index, the detail rows, annexes, account types, custom
                // columns, the seed and the opening effect.
                dbContext.BeginTransaction();
                try
                {
                    // Commit is reached only if SaveCore finishes without throwing, so a partial
                    // save is never kept.
                    SaveCore();
                    dbContext.Commit();
                }
                catch (BillHandleResultException resultEx)
                {
                    // BillHandleResultException is the expected failure path: the transaction
                    // rolls back and its result goes back to the caller instead of being thrown.
                    dbContext.Rollback();
                    return resultEx.HandleResult;
                }
                catch
                {
                    // Any other exception also rolls back, then propagates unchanged.
                    dbContext.Rollback();
                    throw;
                }
            }

            // Verification runs only for non-opening bills and only after the commit. An Error
            // returned below therefore comes back with the bill already saved.
            if (!inComeBillEntity.IsIni)
            {
                // The mapping configuration is built on every call. The detail map lets AutoMapper
                // map the bill's detail members where their names match.
                var blillconfiginfo = new MapperConfiguration(
                   configExpression =>
                   {
                       //发票主表
                       configExpression.CreateMap<InComeBillEntity, AuditingReasonParams>();

                       //发票明细表
                       configExpression.CreateMap<InComeBillDetailEntity, AuditingReasonDetailsParams>();
                   });

                var mapper = blillconfiginfo.CreateMapper();
                var auditingparams = mapper.Map<AuditingReasonParams>(this.inComeBillEntity);
                // Set explicitly after the map, so Verify receives these values whatever the
                // name-based mapping matched.
                auditingparams.UserDefineIndex = this.inComeBillEntity.UserDefineIndex;
                auditingparams.UserDefineDetail = this.inComeBillEntity.UserDefineDetail;

                // The result is tested with Result for one outcome flag at a time: Error first,
                // then WithAuditConfirm, then NotSet or NotMatchConditions.
                var auditingResult = Auditing.Verify(auditingparams);
                if (auditingResult.Result(AuditingResult.Error))
                {
                    // The save is already committed, so this error reports the verification
                    // message but does not undo the write.
                    return new BillHandleResult()
                    {
                        BillNumberid = inComeBillEntity.BillNumberID,
                        State = BillHandleState.Error,
                        Type = MsgType.WithError,
                        Message = auditingResult.Msg
                    };
                }

                //20200320 单据是否启用审核
                //返回值指示 返回0为不审核 2为本单据启用审核 返回3为审核模式不启用审核
                if (auditingResult.Result(AuditingResult.WithAuditConfirm))
                {
                    // The bill is saved and verification asks for confirmation. The message goes
                    // back in MetaData, and the stored audit status is left as written by the
                    // save.
                    return new BillHandleResult()
                    {
                        BillNumberid = inComeBillEntity.BillNumberID,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = auditingResult.Msg,
                        Message = $"编号为：{entity.BillCode}的单据保存成功！"
                    };
                }
                else if (auditingResult.Result(AuditingResult.NotSet)
                    || auditingResult.Result(AuditingResult.NotMatchConditions))
                {
                    // When auditing is not set up or no condition matches, the bill is marked
                    // NoNeedAudit on a new context outside the committed transaction. If this
                    // update throws, the save stays committed and the exception reaches the
                    // caller.
                    using (IDbContext dbContext = DbContextFacotry.Create())
                    {
                        BillAuditUpdateDto billAuditUpdateDto = new BillAuditUpdateDto()
                        {
                            BillnumberID = inComeBillEntity.BillNumberID,
                            BillType = inComeBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };

                        Auditing.UpdateBillIfAudit(dbContext, billAuditUpdateDto);
                    };

                }
            }
            // Reached by opening bills, by bills that pass verification with no confirmation, and
            // by the NotSet and NotMatchConditions cases.
            return new BillHandleResult() { BillNumberid = inComeBillEntity.BillNumberID, Type = MsgType.WithOk, Message = $"编号为：{entity.BillCode}的单据保存成功！" };
        }


        /// <summary>
        /// Posts a bill. Bills under review are refused. If either limit setting is on, the bill is
        /// saved first. Unless it is already approved, verification can end the call with an error
        /// or a confirmation request; otherwise the stored procedure posts it. Every write shares
        /// one transaction.
        /// </summary>
        public BillHandleResult Pass(InComeBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException(nameof(entity));
            }

            // Assigned first so SaveCore, PassCore and the helpers read this bill.
            this.inComeBillEntity = entity;

            //默认从来没审核过
            var modifyAuditBillState = IfAuditStatus.OriginalDraft;

            //20200320 单据审核服务
            IBillAuditingProvider Auditing = IocInstance.Resolve<IBillAuditingProvider>("");
            // Unlike Save, this status query runs for opening bills too.
            using (IDbContext dbContext = DbContextFacotry.Create())
            {
                //查询单据审核状状态
                QueryBillStatusDto queryBillStatusDto = new QueryBillStatusDto()
                {
                    BillnumberID = this.inComeBillEntity.BillNumberID,
                    BillType = this.inComeBillEntity.BillType
                };
                // The local keeps the stored status, which decides later whether verification is
                // skipped.
                modifyAuditBillState = Auditing.QueryBillStatus(dbContext, queryBillStatusDto);

                this.inComeBillEntity.IfAudit = modifyAuditBillState;

                //如果单据是通过监控修改后的状态--当前单据是明细修改
                if ((modifyAuditBillState == IfAuditStatus.TurnDown) || (modifyAuditBillState == IfAuditStatus.NoNeedAudit))
                {
                    // As in Save, a rejected or not-audited bill goes forward as OriginalDraft if
                    // SaveCore writes it below.
                    this.inComeBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }

                //已审核 正在审核中  状态
                if ((modifyAuditBillState == IfAuditStatus.Auditing) || (modifyAuditBillState == IfAuditStatus.WaitAudit))
                {
                    // AuditedPass is not refused here: such a bill skips verification and goes
                    // straight to posting.
                    return new BillHandleResult() { BillNumberid = inComeBillEntity.BillNumberID, Type = MsgType.WithError, Message = $"编号为：{this.inComeBillEntity.BillCode}的单据目前正在审核，不允许此操作！" };
                }
            };

            // The posting context is also stored in IDbContext, so SaveCore, PassCore and the
            // audit update all join its transaction.
            using (IDbContext dbContext = this.IDbContext = DbContextFacotry.Create())
            {
                // If verification fails or posting fails, the rollback also removes anything
                // SaveCore wrote earlier in this transaction.
                dbContext.BeginTransaction();
                try
                {
                    //参数GD_LIMIT_OTHER_INCOME_BILL 创建单据或者修改过账选择开启，按原样保存。否则按过账变化保存。

                    if (LimitSetting.LIMIT_OTHER_INCOME_BILL || LimitSetting.LIMIT_OTHER_INCOME_MODIFY)
                    {
                        // With both settings off, the bill as stored is posted, and changes
                        // carried on the passed entity are not written.
                        SaveCore();
                    }

                    #region 单据审核启用判断

                    // An already approved bill is not verified again.
                    if (modifyAuditBillState != IfAuditStatus.AuditedPass)
                    {
                        //20200320 单据是否启用审核
                        //返回值指示 返回0为不审核 2为本单据启用审核 返回3为审核模式不启用审核

                        var blillconfiginfo = new MapperConfiguration(
                           configExpression =>
                           {
                               //发票主表
                               configExpression.CreateMap<InComeBillEntity, AuditingReasonParams>();

                               //发票明细表
                               configExpression.CreateMap<InComeBillDetailEntity, AuditingReasonDetailsParams>();
                           });

                        var mapper = blillconfiginfo.CreateMapper();
                        var auditingparams = mapper.Map<AuditingReasonParams>(this.inComeBillEntity);
                        auditingparams.UserDefineIndex = this.inComeBillEntity.UserDefineIndex;
                        auditingparams.UserDefineDetail = this.inComeBillEntity.UserDefineDetail;

                        // Verify runs while the transaction is still open, so its outcome decides
                        // whether the rows SaveCore wrote are committed.
                        var auditingResult = Auditing.Verify(auditingparams);
                        if (auditingResult.Result(AuditingResult.Error))
                        {
                            // Thrown instead of returned so the catch below rolls back before the
                            // error reaches the caller.
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = inComeBillEntity.BillNumberID,
                                Message = auditingResult.Msg,
                                Type = MsgType.WithError
                            });
                        }

                        // Any rows written by SaveCore are committed, but the bill is not posted;
                        // PassCore is never reached on this path.
                        if (auditingResult.Result(AuditingResult.WithAuditConfirm))
                        {
                            //在返回前关闭数据库连接 不然可能会造成数据库连接池溢出了
                            dbContext.Commit();
                            // The caller gets the verification message in MetaData and a saved
                            // message, not a posted message.
                            return new BillHandleResult()
                            {
                                BillNumberid = inComeBillEntity.BillNumberID,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = auditingResult.Msg,
                                Message = $"编号为：{entity.BillCode}的单据保存成功！"
                            };
                        }

                        // Any outcome other than Error or WithAuditConfirm marks the bill
                        // NoNeedAudit, not only NotSet and NotMatchConditions as in Save. The
                        // update runs inside this transaction.
                        BillAuditUpdateDto billAuditUpdateDto = new BillAuditUpdateDto()
                        {
                            BillnumberID = inComeBillEntity.BillNumberID,
                            BillType = inComeBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit
                        };

                        Auditing.UpdateBillIfAudit(this.IDbContext, billAuditUpdateDto);
                    }


                    #endregion

                    // Reached by approved bills and by bills verified without confirmation. It
                    // must follow SaveCore so that posting sees any rows just written.
                    PassCore();

                    // One commit covers the save, the audit status update and the posting.
                    dbContext.Commit();
                }
                catch (BillHandleResultException resultEx)
                {
                    // Expected failures, such as a verification error or a negative posting code,
                    // roll back and come back as a result.
                    dbContext.Rollback();
                    return resultEx.HandleResult;
                }
                catch
                {
                    // Unexpected failures roll back the whole transaction and are rethrown.
                    dbContext.Rollback();
                    throw;
                }
            }

            // The posted message is returned only when PassCore finished and the commit succeeded.
            return new BillHandleResult() { BillNumberid = inComeBillEntity.BillNumberID, Type = MsgType.WithOk, Message = $"编号为：{entity.BillCode}的单据过账成功！" };
        }

        /// <summary>
        /// Needs IDbContext to hold an open transaction and inComeBillEntity to be set. The order
        /// matters: remove any old opening effect, validate, write the index, then the rows that
        /// depend on its id.
        /// </summary>
        private void SaveCore()
        {
            // Both helpers are rebuilt around the current context so that their queries join this
            // transaction.
            this.BaseUtil = new BaseDomainService(this.IDbContext);
            this.Validator = new InComeBillDomainValidator(this.IDbContext, this.inComeBillEntity);

            //删除单据
            if (this.inComeBillEntity.IsIni && this.inComeBillEntity.BillNumberID != -1)
            {
                // An existing opening bill, whose id is not -1, first has its earlier effect
                // removed, so the rewrite below does not count it twice. A new one has no effect
                // yet.
                this.BaseUtil.DelIniBillEffect(this.inComeBillEntity.BillNumberID, this.inComeBillEntity.BillType);
            }

            // Validation runs before any index or detail write, so an exception from it leaves
            // nothing to roll back except a removed opening effect.
            this.Validator.ProcessValidation(true, false);

            // The index must come first: for a new bill it replaces the -1 id with the one the
            // database assigns, and the detail rows copy that id.
            this.BillIndexSave();
            this.BillDetailDTSave();

            // Annexes, account types and custom columns are all keyed by the id set above.
            this.BaseUtil.SaveAnnex(this.inComeBillEntity.BillType, this.inComeBillEntity.FileIDList, this.inComeBillEntity.BillNumberID);

            this.BaseUtil.SaveMultAtype(this.inComeBillEntity.MultAType, this.inComeBillEntity.BillNumberID, this.inComeBillEntity.BillType);
            this.BaseUtil.CustomColumnsSave(this.inComeBillEntity.BillNumberID, (int)this.inComeBillEntity.BillType,
                this.inComeBillEntity.UserDefineIndex, this.inComeBillEntity.UserDefineDetail);


            // A BillCodeCreateTime of "0" saves the code seed when the bill is saved. PassCore
            // saves it on posting when the setting is "2", and other values save it in neither
            // place.
            if (TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "0")
            {
                this.BaseUtil.SaveSeed(this.inComeBillEntity.BillNumberID, this.inComeBillEntity.BillDate,
                    this.inComeBillEntity.BillType, this.inComeBillEntity.BillCode);

            }

            //临时保存单据影响
            if (this.inComeBillEntity.IsIni)
            {
                // The opening effect is recorded last, after every row it could depend on has been
                // written.
                this.BaseUtil.SaveIniBillEffect(this.inComeBillEntity.BillNumberID, this.inComeBillEntity.BillType);
            }
        }

        /// <summary>
        /// Validates the bill for posting, runs the posting procedure on the shared transaction and
        /// turns a negative return code into a bill error.
        /// </summary>
        private void PassCore()
        {
            this.Validator = new InComeBillDomainValidator(this.IDbContext, this.inComeBillEntity);
            // Posting validation runs before the procedure, on the same context and bill.
            this.Validator.PassProcessValidation();

            this.BaseUtil = new BaseDomainService(this.IDbContext);

            int result = 0;
            string strMsg = string.Empty;
            try
            {
                SqlDbParameters sqlParameters = new SqlDbParameters();
                // The poster comes from the session's EID, not from the bill.
                sqlParameters.Add("@Poster", SessionManager.EID);
                sqlParameters.Add("@intBillNumberID", this.inComeBillEntity.BillNumberID);
                sqlParameters.Add("@intBillType", (int)this.inComeBillEntity.BillType);

                // Both outputs are read after the call: the return code and any message the
                // procedure supplies.
                sqlParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                sqlParameters.Add("@strMsg", String.Empty, DbType.String, ParameterDirection.Output);

                // Running on IDbContext.Transaction lets the posting commit or roll back together
                // with the rest of Pass.
                IDbContext.Execute("GP_Post_Expense_Fund", sqlParameters, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                result = sqlParameters.Get<int>("@intReturn");
                strMsg = sqlParameters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the call is handed to ThrowError with ErrorType.PassError and
                // the original exception.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }
            // A negative code means posting failed. If strMsg is non-empty, the first call uses
            // it. For example, -3 with an empty strMsg skips the first call and reaches the
            // unconditional second call, whose message ends with 【-3】.
            if (result < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, $"单据过账失败，请确认后重试！【{result}】");
            }

            // With BillCodeCreateTime "2", the seed is saved only after posting succeeds.
            if (TelriDor.Web.Config.UserConfigSetting.BillCodeCreateTime == "2")
            {
                this.BaseUtil.SaveSeed(this.inComeBillEntity.BillNumberID, this.inComeBillEntity.BillDate,
                   this.inComeBillEntity.BillType, this.inComeBillEntity.BillCode);

            }
        }

        #region Load

        /// <summary>
        /// Loads a header and its detail rows. Both procedures receive the same id and
        /// BillType.OTHER_INCOME_VCHTYPE parameters. An unknown id raises a MessageException instead of
        /// returning null.
        /// </summary>
        public InComeBillOutputEntity LoadBill(long billNumberID)
        {
            // This instance is replaced by the queried header. It is returned only if no exception
            // is thrown.
            InComeBillOutputEntity entity = new InComeBillOutputEntity();
            using (var dbContext = this.DbContextFacotry.Create())
            {
                SqlDbParameters sqlParameters = new SqlDbParameters();
                sqlParameters.Add("@billNumberID", billNumberID);
                sqlParameters.Add("@BillType", BillType.OTHER_INCOME_VCHTYPE);
                // Only the first header row is used; any extra rows are ignored.
                var bill = dbContext.Query<InComeBillOutputEntity>("[Web_Query_ExpenseBillIndex]", sqlParameters, commandType: CommandType.StoredProcedure).FirstOrDefault();
                if (bill == null)
                    throw new MessageException("单据不存在");

                entity = bill;

                // Details is an empty list when the procedure returns no rows.
                var details = dbContext.Query<InComeBillOutputDetailEntity>("[Web_Query_ExpenseBillDetail]", sqlParameters, commandType: CommandType.StoredProcedure).ToList();

                // The detail list is attached to the header object that was returned.
                entity.Details = details;
            }

            // The context has been disposed by now; the returned object holds only data that has
            // already been read.
            return entity;
        }
        #endregion



        #region  Private


        /// <summary>
        /// An id of -1 inserts a new index and takes the new id. Any other id updates the existing
        /// index.
        /// </summary>
        private void BillIndexSave()
        {
            // -1 marks a bill that has not been saved yet.
            if (inComeBillEntity.BillNumberID == -1)
            {
                int result = 0;
                try
                {
                    SqlDbParameters sqlParameters = new SqlDbParameters();
                    sqlParameters.Add("BillDate", inComeBillEntity.BillDate);
                    sqlParameters.Add("BillCode", inComeBillEntity.BillCode);
                    sqlParameters.Add("BillType", inComeBillEntity.BillType);
                    sqlParameters.Add("BID", inComeBillEntity.BID);
                    // True only with more than one account-type entry: one entry gives false,
                    // three give true.
                    sqlParameters.Add("IfMulAccount", inComeBillEntity.MultAType.Count > 1);
                    sqlParameters.Add("AlertDay", inComeBillEntity.AlertDay);
                    sqlParameters.Add("AID", inComeBillEntity.AID);
                    sqlParameters.Add("DealBID", inComeBillEntity.DealBID);
                    sqlParameters.Add("EID", inComeBillEntity.EID);
                    sqlParameters.Add("DID", inComeBillEntity.DID);
                    sqlParameters.Add("SID", inComeBillEntity.SID);
                    sqlParameters.Add("CID", inComeBillEntity.CID);
                    sqlParameters.Add("Rate", inComeBillEntity.Rate);
                    sqlParameters.Add("Maker", inComeBillEntity.Maker);
                    sqlParameters.Add("TotalMoney", inComeBillEntity.TotalMoney);
                    sqlParameters.Add("NTotalMoney", inComeBillEntity.NTotalMoney);
                    sqlParameters.Add("TotalInMoney", inComeBillEntity.TotalInMoney);
                    sqlParameters.Add("NTotalInMoney", inComeBillEntity.NTotalInMoney);
                    sqlParameters.Add("PreferenceMoney", inComeBillEntity.PreferenceMoney);
                    sqlParameters.Add("NPreferenceMoney", inComeBillEntity.NPreferenceMoney);
                    sqlParameters.Add("CompleteTotal", inComeBillEntity.CompleteTotal);
                    sqlParameters.Add("NCompleteTotal", inComeBillEntity.NCompleteTotal);

                    sqlParameters.Add("ChargeOffBID", inComeBillEntity.ChargeOffBID);
                    sqlParameters.Add("ChargeOffType", inComeBillEntity.ChargeOffType);
                    sqlParameters.Add("ChargeOffTotal", inComeBillEntity.ChargeOffTotal);
                    sqlParameters.Add("NChargeOffTotal", inComeBillEntity.NChargeOffTotal);

                    //汇算期间
                    sqlParameters.Add("Period", inComeBillEntity.Period);

                    sqlParameters.Add("Explain", inComeBillEntity.Explain);
                    sqlParameters.Add("Comment", inComeBillEntity.Comment);
                    // A new index is always inserted as a draft.
                    sqlParameters.Add("Draft", true);
                    sqlParameters.Add("IfStopMoney", inComeBillEntity.IfStopMoney);
                    // IfAudit is the value Save or Pass set: NoNeedAudit for opening bills in
                    // Save, otherwise the stored status or OriginalDraft.
                    sqlParameters.Add("IfAudit", inComeBillEntity.IfAudit);
                    sqlParameters.Add("IfYearBill", inComeBillEntity.IfYearBill);

                    //大连项目 --增加参数
                    sqlParameters.Add("IsIni", inComeBillEntity.IsIni);

                    sqlParameters.Add("@SettleStyle", inComeBillEntity.SettleStyle);
                    sqlParameters.Add("@SettleState", inComeBillEntity.SettleState);
                    sqlParameters.Add("ImportType", inComeBillEntity.ImportType);
                    sqlParameters.Add("ATID", inComeBillEntity.Atid);
                    sqlParameters.Add("ARAPACID", inComeBillEntity.ARAPACID);
                    sqlParameters.Add("IsCheckAccount", inComeBillEntity.IsCheckAccount);

                    //20200825 应收应付调节账标志
                    sqlParameters.Add("Reconciliation", inComeBillEntity.Reconciliation);

                    // The procedure returns the new id here, or a negative failure code.
                    sqlParameters.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);

                    // The insert joins the shared transaction, so a later failure also removes
                    // this index.
                    this.IDbContext.Execute("Gp_InsertFundIndex", sqlParameters, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    result = sqlParameters.Get<int>("@returnValue");
                }
                catch (SqlException sqlEx)
                {
                    Logger.Error(sqlEx);
                    // A severity 16 error with text passes its text to the caller as is; any other
                    // database error gets the generic index-creation message.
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
                // A negative code is a failure. For example, -2 gives the create-failed message
                // followed by -2.
                if (result < 0)
                {
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {result}");
                }

                // Written back so that BillDetailDTSave, annexes, seeds and the results of Save
                // and Pass all use the new id.
                inComeBillEntity.BillNumberID = result;
            }
            #region 更新
            else
            {
                // Update path for a bill that already has an id. Here the procedure reports an
                // output code and a message.
                int result = 0;
                string strMsg = string.Empty;
                try
                {

                    SqlDbParameters sqlParameters = new SqlDbParameters();
                    sqlParameters.Add("BillNumberId", inComeBillEntity.BillNumberID);
                    sqlParameters.Add("BillDate", inComeBillEntity.BillDate);
                    sqlParameters.Add("BillCode", inComeBillEntity.BillCode);
                    sqlParameters.Add("BillType", inComeBillEntity.BillType);
                    sqlParameters.Add("BID", inComeBillEntity.BID);
                    sqlParameters.Add("IfMulAccount", inComeBillEntity.MultAType.Count > 1);
                    sqlParameters.Add("AlertDay", inComeBillEntity.AlertDay);
                    sqlParameters.Add("AID", inComeBillEntity.AID);
                    sqlParameters.Add("DealBID", inComeBillEntity.DealBID);
                    sqlParameters.Add("EID", inComeBillEntity.EID);
                    sqlParameters.Add("DID", inComeBillEntity.DID);
                    sqlParameters.Add("SID", inComeBillEntity.SID);
                    sqlParameters.Add("CID", inComeBillEntity.CID);
                    sqlParameters.Add("Rate", inComeBillEntity.Rate);
                    // The session's EID is recorded as Reviser. The insert path records the bill's
                    // Maker instead.
                    sqlParameters.Add("Reviser", SessionManager.EID);
                    sqlParameters.Add("TotalMoney", inComeBillEntity.TotalMoney);
                    sqlParameters.Add("NTotalMoney", inComeBillEntity.NTotalMoney);
                    sqlParameters.Add("TotalInMoney", inComeBillEntity.TotalInMoney);
                    sqlParameters.Add("NTotalInMoney", inComeBillEntity.NTotalInMoney);
                    sqlParameters.Add("PreferenceMoney", inComeBillEntity.PreferenceMoney);
                    sqlParameters.Add("NPreferenceMoney", inComeBillEntity.NPreferenceMoney);
                    sqlParameters.Add("CompleteTotal", inComeBillEntity.CompleteTotal);
                    sqlParameters.Add("NCompleteTotal", inComeBillEntity.NCompleteTotal);

                    sqlParameters.Add("ChargeOffBID", inComeBillEntity.ChargeOffBID);
                    sqlParameters.Add("ChargeOffType", inComeBillEntity.ChargeOffType);
                    sqlParameters.Add("ChargeOffTotal", inComeBillEntity.ChargeOffTotal);
                    sqlParameters.Add("NChargeOffTotal", inComeBillEntity.NChargeOffTotal);

                    //汇算期间
                    sqlParameters.Add("Period", inComeBillEntity.Period);

                    sqlParameters.Add("Explain", inComeBillEntity.Explain);
                    // Next, Draft comes from ModifyAuditBill: a value of 1 writes false and any
                    // other value writes true, whereas an insert is always a draft.
                    sqlParameters.Add("Comment", inComeBillEntity.Comment);

                    //20200320 明细修改特殊处理
                    sqlParameters.Add("Draft", inComeBillEntity.ModifyAuditBill != 1);

                    sqlParameters.Add("IfStopMoney", inComeBillEntity.IfStopMoney);
                    sqlParameters.Add("IfAudit", inComeBillEntity.IfAudit);
                    sqlParameters.Add("IfYearBill", inComeBillEntity.IfYearBill);

                    //大连项目 --增加参数2
                    sqlParameters.Add("IsIni", inComeBillEntity.IsIni);

                    sqlParameters.Add("@SettleStyle", inComeBillEntity.SettleStyle);
                    sqlParameters.Add("@SettleState", inComeBillEntity.SettleState);
                    sqlParameters.Add("ImportType", inComeBillEntity.ImportType);
                    sqlParameters.Add("ATID", inComeBillEntity.Atid);
                    sqlParameters.Add("ARAPACID", inComeBillEntity.ARAPACID);
                    sqlParameters.Add("IsCheckAccount", inComeBillEntity.IsCheckAccount);

                    //20200825 应收应付调节账标志
                    sqlParameters.Add("Reconciliation", inComeBillEntity.Reconciliation);

                    // The return code and the message are read back after the call to report
                    // failures.
                    sqlParameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    sqlParameters.Add("@strMsg", "", DbType.String, ParameterDirection.Output);

                    // The update runs in the shared transaction, like the insert.
                    this.IDbContext.Execute("Gp_UpdateFundIndex", sqlParameters, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);

                    result = sqlParameters.Get<int>("@intReturn");
                    strMsg = sqlParameters.Get<string>("@strMsg");
                }
                catch (SqlException sqlEx)
                {
                    Logger.Error(sqlEx);
                    // The same severity 16 rule as the insert applies, with an update-specific
                    // generic message.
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

                // -1 gets a dedicated invalid-or-deleted-draft message. Any other negative code,
                // such as -4, gets the generic update message with strMsg appended.
                if (result < 0)
                {
                    BillHandleResultException.ThrowError(result == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {strMsg}");
                }
            }
            #endregion
        }

        /// <summary>
        /// Sends every detail row in one procedure call as a DataTable parameter built from the
        /// bill.
        /// </summary>
        private void BillDetailDTSave()
        {
            // These columns are created with no type given, so each is a string column and each
            // value is stored as its text form, for example True for Draft.
            string[] strColumn = { "ID", "BillNumberID", "BillType", "AID", "Total", "Remarks", "TeamNo", "SID", "NTotal", "DID", "EID", "ShowOrder", "Draft", "IsIni", "RedWord", "ShareFee" };
            DataTable dt = new DataTable();

            foreach (var col in strColumn)
            {
                dt.Columns.Add(col);
            }

            // Each detail becomes one row. An empty Details list still sends an empty table, and a
            // null list throws before the try block.
            foreach (InComeBillDetailEntity entity in this.inComeBillEntity.Details)
            {
                DataRow dr = dt.NewRow();
                dr["ID"] = entity.ID;
                // The header id, already replaced by BillIndexSave for a new bill.
                dr["BillNumberID"] = inComeBillEntity.BillNumberID;
                dr["BillType"] = (int)inComeBillEntity.BillType;
                dr["AID"] = entity.AID;
                dr["Total"] = entity.Total;
                dr["Remarks"] = entity.Remarks;
                dr["TeamNo"] = entity.TeamNo;
                // SID, DID and EID are copied from the header onto every row, not taken from the
                // detail.
                dr["SID"] = inComeBillEntity.SID;
                dr["NTotal"] = entity.NTotal;
                dr["DID"] = inComeBillEntity.DID;
                dr["EID"] = inComeBillEntity.EID;
                // Display order comes from each detail's __RowIndex.
                dr["ShowOrder"] = entity.__RowIndex;
                // Every detail row is written as a draft with a ShareFee of 0.
                dr["Draft"] = true;
                dr["IsIni"] = inComeBillEntity.IsIni;
                dr["RedWord"] = entity.RedWord;
                dr["ShareFee"] = 0;
                dt.Rows.Add(dr);
            }

            try
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // The whole table is passed as the single @details parameter.
                parameters.Add("@details", dt);


                // The detail insert joins the same transaction as the index it points to.
                this.IDbContext.Execute("GP_InsertMoneyBillDT", parameters, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (SqlException sqlEx)
            {
                Logger.Error(sqlEx);
                // Database errors follow the same severity 16 rule as the index writes, with a
                // detail-creation message as the fallback.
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


    }
}
