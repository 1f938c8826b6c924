/*
 * Saves, posts and loads cash expense bills through stored procedures, with an audit check around
 * each save or post. Save and Pass first read the bill's stored audit status on a context of their
 * own. They then open a second context, put it in the IDbContext property and begin a transaction:
 * SaveCore writes the index row, detail rows, annexes, multi-account data and custom columns
 * through that shared context, and PassCore runs the posting procedure on it. The bill being
 * handled is held in cashExpenseBillEntity, so the private helpers and AllModifyPass work on
 * whatever entity and context the last public call stored. Failures raised as
 * BillHandleResultException become a returned BillHandleResult after rollback, while other
 * exceptions roll back and propagate; AllModifySave and AllModifyPass use a caller-supplied
 * context and do no transaction handling of their own.
 */
#region Using Directives

using AutoMapper;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Expense.CashExpenseBill.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

#endregion Using Directives

//Class Name:CashExpenseBillDomainService
//Function  : Handle CashExpenseBill Common Domain Service

namespace TelriDor.Web.CoreModules.Core.Expense.CashExpenseBill.Domain
{
    /// <summary>
    /// CashExpenseBillDomainService
    /// </summary>
    public class CashExpenseBillDomainService : ICashExpenseBillDomainService, ITransientDependency
    {
        #region Private/Protected Properties

        private MultipleAccountAsBillService multAccountAsBillService;
        /// <summary>
        /// DBContext
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// CashExpenseBill Entity
        /// </summary>
        protected CashExpenseBillEntity cashExpenseBillEntity { get; set; }

        /// <summary>
        /// DBContextFacotry
        /// </summary>
        protected IDbContextFactory DbContextFacotry
        {
            // Set only in the constructor; Save, Pass and LoadBill create all their contexts from
            // it, while AllModifySave and AllModifyPass use the context handed in by their caller.
            get;
        }

        /// <summary>
        /// BaseDomainService
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }

        /// <summary>
        /// Validator
        /// </summary>
        protected ICashExpenseBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Logger
        /// </summary>
        public ILogger Logger { get; set; } = TelriDor.Web.FrameWorks.IocInstance.Log;

        #endregion Private/Protected Properties

        /// <summary>
        /// CashExpenseBillDomainService
        /// </summary>
        /// <param name="dbContextFacotry">dbContextFacotry</param>
        public CashExpenseBillDomainService(IDbContextFactory dbContextFacotry, MultipleAccountAsBillService _multAccountAsBillService)
        {
            // Only the factory and the multi-account service are taken here; BaseUtil and
            // Validator are built fresh inside SaveCore and PassCore for whichever context is
            // current, and IDbContext and cashExpenseBillEntity are filled by the public methods.
            this.DbContextFacotry = dbContextFacotry;
            multAccountAsBillService = _multAccountAsBillService;
        }

        #region Public Method

        /// <summary>
        /// Add and Modify CashExpense Bill
        /// </summary>
        /// <param name="entity">CashExpenseBillEntity</param>
        public BillHandleResult Save(CashExpenseBillEntity entity)
        {
            // A null entity fails before any database work, so no context or transaction is
            // opened.
            if (entity == null)
                throw new NullReferenceException(nameof(entity));

            // Stored in the field because SaveCore and the index and detail helpers read the bill
            // from there, not from a parameter; entity and this field refer to the same object for
            // the rest of the call, so changes such as IfAudit and a new BillNumberID show through
            // both.
            this.cashExpenseBillEntity = entity;

            // Resolved from the container on each call; the same provider instance is used below
            // for the status query, the verification and the status update.
            IBillAuditingProvider Auditor = IocInstance.Resolve<IBillAuditingProvider>();

            //获取当前单据审核状态，如果状态为作废单据则重置审核状态
            QueryBillStatusDto queryParams = new QueryBillStatusDto() { BillnumberID = this.cashExpenseBillEntity.BillNumberID, BillType = this.cashExpenseBillEntity.BillType };
            // The status query runs on a short-lived context of its own that is disposed before
            // the save transaction starts.
            using (IDbContext db = DbContextFacotry.Create())
            {
                // The stored audit status overrides whatever IfAudit the caller sent. A bill that
                // needed no audit (NoNeedAudit) or was turned down (TurnDown) is reset to OriginalDraft, so an edit
                // puts it back through the audit rules.
                IfAuditStatus auditStatus = Auditor.QueryBillStatus(db, queryParams);
                // For example, a stored TurnDown becomes OriginalDraft, so the later check lets
                // the audit rules run again; a stored AuditedPass is kept, so the rules are
                // skipped and the save ends with the WithOk result.
                this.cashExpenseBillEntity.IfAudit = auditStatus;
                //修改的时候检测是否当前单据不合格。
                if (auditStatus == IfAuditStatus.NoNeedAudit || auditStatus == IfAuditStatus.TurnDown)
                    this.cashExpenseBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
            }

            // The context is put in the IDbContext property so that SaveCore, BillIndexSave and
            // BillDetailDTSave all execute their procedures on it and inside its transaction; it
            // is disposed when this block ends.
            using (this.IDbContext = DbContextFacotry.Create())
            {
                this.IDbContext.BeginTransaction();
                try
                { 
                    this.SaveCore();
                    // Commit is reached only if every step of SaveCore returned normally.
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Errors raised through BillHandleResultException.ThrowError arrive here; the
                    // rollback undoes any index or detail rows already written, and the prepared
                    // result is returned instead of an exception.
                    this.IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    // Any other exception, such as one from a null Details list, still rolls back
                    // but then reaches the caller.
                    this.IDbContext.Rollback();
                    throw;
                }
            }

            // A new mapper configuration is built on each call; it maps the header and its detail
            // entities onto the auditing parameter types by AutoMapper's member-name matching.
            var BillModelMapperConfig = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<CashExpenseBillEntity, AuditingReasonParams>();
                configExpression.CreateMap<CashExpenseBillDetailEntity, AuditingReasonDetailsParams>();
            });
            AuditingReasonParams auditingReasonParams = BillModelMapperConfig.CreateMapper().Map<AuditingReasonParams>(cashExpenseBillEntity);
            // The audit rules run only after the save has committed. Bills whose stored status was
            // already AuditedPass, WaitAudit or Auditing skip them. An Error result therefore reports an
            // error while the edited bill stays saved.
            if (entity.IfAudit != IfAuditStatus.AuditedPass && entity.IfAudit != IfAuditStatus.WaitAudit && entity.IfAudit != IfAuditStatus.Auditing)
            {
                // The custom-column values are copied explicitly after mapping, so the verifier
                // receives them straight from the entity.
                auditingReasonParams.UserDefineIndex = this.cashExpenseBillEntity.UserDefineIndex;
                auditingReasonParams.UserDefineDetail = this.cashExpenseBillEntity.UserDefineDetail;

                // Verify receives only the in-memory parameters; no context is passed to it here.
                var verifyResult = Auditor.Verify(auditingReasonParams);
                // Error returns without undoing the commit above; the caller sees State Error with
                // the verifier's message as the text.
                if (verifyResult.Result(AuditingResult.Error))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = this.cashExpenseBillEntity.BillNumberID,
                        State = BillHandleState.Error,
                        Type = MsgType.WithError,
                        Message = verifyResult.Msg
                    };

                }
                else if (verifyResult.Result(AuditingResult.WithAuditConfirm))
                {
                    // WithAuditConfirm is reported with State Success and the verifier's message in
                    // MetaData, but the text still says the save succeeded.
                    return new BillHandleResult()
                    {
                        BillNumberid = this.cashExpenseBillEntity.BillNumberID,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = verifyResult.Msg,
                        Message = $"编号为：{entity.BillCode}的单据保存成功！",
                    };
                }
                else if (verifyResult.Result(AuditingResult.NotSet) || verifyResult.Result(AuditingResult.NotMatchConditions))
                {
                    //扔到审核任务里面去
                    using (var dbContext = DbContextFacotry.Create())
                    {
                        // A NotSet or NotMatchConditions verdict (no auditing applies) marks the bill
                        // NoNeedAudit. This runs on a fresh context after the save has committed, so it
                        // is not part of that transaction.
                        var updateDto = new BillAuditUpdateDto() { BillnumberID = this.cashExpenseBillEntity.BillNumberID, BillType = this.cashExpenseBillEntity.BillType, UpdateStatus = IfAuditStatus.NoNeedAudit };
                        Auditor.UpdateBillIfAudit(dbContext, updateDto);
                    }
                }
            }

            // Reached when auditing was skipped, when the verdict was NotSet or
            // NotMatchConditions, or for any verdict none of the branches above match; State is
            // left unset here, unlike in the Error and WithAuditConfirm results.
            return new BillHandleResult()
            {
                BillNumberid = this.cashExpenseBillEntity.BillNumberID,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据保存成功！"
            };


        }

        /// <summary>
        /// CashExpenseBill Save Bill and Pass 
        /// </summary>
        /// <param name="entity">CashExpenseBillEntity</param>
        public BillHandleResult Pass(CashExpenseBillEntity entity)
        {
            // Same null check as Save, thrown before any context is opened.
            if (entity == null)
                throw new NullReferenceException(nameof(entity));

            this.cashExpenseBillEntity = entity;

            // Holds the raw stored status, before the NoNeedAudit/TurnDown reset is applied to the
            // entity; the later AuditedPass test reads this local, not the entity.
            IfAuditStatus auditStatus = IfAuditStatus.OriginalDraft;
            IBillAuditingProvider Auditor = IocInstance.Resolve<IBillAuditingProvider>();

            // Unlike Save, this method stops early for bills in Auditing or WaitAudit. The status
            // check also uses its own context, separate from the posting transaction.
            using (IDbContext IDbContext = DbContextFacotry.Create())
            {
                QueryBillStatusDto queryBillStatusParams = new QueryBillStatusDto() { BillnumberID = this.cashExpenseBillEntity.BillNumberID, BillType = this.cashExpenseBillEntity.BillType };

                auditStatus = Auditor.QueryBillStatus(IDbContext, queryBillStatusParams);

                this.cashExpenseBillEntity.IfAudit = auditStatus;

                //修改的时候检测是否当前单据不合格。
                if (auditStatus == IfAuditStatus.NoNeedAudit || auditStatus == IfAuditStatus.TurnDown)
                    this.cashExpenseBillEntity.IfAudit = IfAuditStatus.OriginalDraft;

                // Bills already in the audit workflow are refused before any transaction is
                // opened, with no State set and nothing written.
                if (auditStatus == IfAuditStatus.Auditing || auditStatus == IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = this.cashExpenseBillEntity.BillNumberID,
                        Type = MsgType.WithError,
                        Message = $"编号为：{this.cashExpenseBillEntity.BillCode}的单据目前正在审核，不允许此操作！"
                    };
                }
            }


            // This context is disposed by the using block and also stored in the IDbContext
            // property, so SaveCore and PassCore share its one transaction.
            using (IDbContext db = DbContextFacotry.Create())
            {
                this.IDbContext = db;
                this.IDbContext.BeginTransaction();

                // Everything from the optional save to the posting procedure runs in one
                // transaction, so a failure at any step leaves neither the edits nor the posting.
                // SaveCore runs only when LIMIT_CASH_EXPENSE_BILL or LIMIT_CASH_EXPENSE_MODIFY is
                // set; with both false the incoming edits are not written and PassCore posts the
                // bill under the BillNumberID it already carries.
                try
                {
                    //是否可以直接过账。
                    if (LimitSetting.LIMIT_CASH_EXPENSE_BILL || LimitSetting.LIMIT_CASH_EXPENSE_MODIFY)
                        this.SaveCore();

                    // Only a stored AuditedPass skips the rules; Auditing and WaitAudit never get
                    // here because of the early return above.
                    if (auditStatus != IfAuditStatus.AuditedPass)//审核后不用审核
                    {

                        var BillModelMapperConfig = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<CashExpenseBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<CashExpenseBillDetailEntity, AuditingReasonDetailsParams>();
                        });
                        // Mapped from the entity after SaveCore, so for a new bill BillNumberID is
                        // already the value returned by Gp_InsertFeeIndex.
                        AuditingReasonParams auditingReasonParams = BillModelMapperConfig.CreateMapper().Map<AuditingReasonParams>(cashExpenseBillEntity);
                        auditingReasonParams.UserDefineIndex = cashExpenseBillEntity.UserDefineIndex;
                        auditingReasonParams.UserDefineDetail = cashExpenseBillEntity.UserDefineDetail;

                        var verifyResult = Auditor.Verify(auditingReasonParams);
                        if (verifyResult.Result(AuditingResult.Error))
                        {
                            // Unlike in Save, an Error verdict is thrown inside the transaction,
                            // so the catch below rolls back what SaveCore wrote and returns this
                            // result.
                            throw new BillHandleResultException(
                                new BillHandleResult()
                                {
                                    BillNumberid = this.cashExpenseBillEntity.BillNumberID,
                                    Message = verifyResult.Msg,
                                    Type = MsgType.WithError,
                                }
                            );
                        }
                        else if (verifyResult.Result(AuditingResult.WithAuditConfirm))
                        {
                            // WithAuditConfirm commits what SaveCore wrote but returns before
                            // PassCore, so the bill is saved but not posted.
                            IDbContext.Commit();
                            return new BillHandleResult()
                            {
                                BillNumberid = this.cashExpenseBillEntity.BillNumberID,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = verifyResult.Msg,
                                Message = $"编号为：{entity.BillCode}的单据保存成功！",
                            };
                        }
                        else
                        {
                            //扔到审核任务里面去
                            BillAuditUpdateDto updateDto = new BillAuditUpdateDto() { BillnumberID = this.cashExpenseBillEntity.BillNumberID, BillType = this.cashExpenseBillEntity.BillType, UpdateStatus = IfAuditStatus.NoNeedAudit };
                            // The bill is marked NoNeedAudit inside the transaction, and execution
                            // then falls through to PassCore, so posting still goes ahead.
                            Auditor.UpdateBillIfAudit(this.IDbContext, updateDto);
                        }

                    }

                    // PassCore validates and posts through the same context; it creates its own
                    // Validator and BaseUtil, so it does not depend on SaveCore having run.
                    this.PassCore();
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

            // Only reached after commit; the message reports posting rather than saving.
            return new BillHandleResult()
            {
                BillNumberid = this.cashExpenseBillEntity.BillNumberID,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据过账成功！"
            };


        }


        /// <summary>
        /// Load Specific CashExpense Bill
        /// </summary>
        /// <param name="billNumberID">Bill Number Id</param>
        public CashExpenseBillOutputEntity LoadBill(long billNumberID)
        {
            // The empty instance is replaced by the queried header; it is never returned as is,
            // because a missing header throws.
            CashExpenseBillOutputEntity billOutputEntity = new CashExpenseBillOutputEntity();

            using (IDbContext db = DbContextFacotry.Create())
            {
                // Both procedures below receive the same parameter set. BillType is always
                // EXPENSE_CASH_VCHTYPE here, whatever type the stored bill has.
                SqlDbParameters parameters = new SqlDbParameters() { { "@BillNumberID", billNumberID }, { "@BillType", BillType.EXPENSE_CASH_VCHTYPE } };

                //获取单据主表信息
                var queryBill = db.Query<CashExpenseBillOutputEntity>("[Web_Query_CashExpenseBillIndex]", parameters, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // FirstOrDefault keeps only the first header row; no row at all ends the load with
                // MessageException.
                if (queryBill == null)
                    throw new MessageException("单据不存在");

                billOutputEntity = queryBill;

                // Details is an empty list when the procedure returns no rows.
                List<CashExpenseBillDetailOutputEntity> billDetails = db.Query<CashExpenseBillDetailOutputEntity>("[Web_Query_CashExpenseBillIDetail]", parameters, commandType: CommandType.StoredProcedure).ToList();

                billOutputEntity.Details = billDetails;
            }
            return billOutputEntity;
        }


        #endregion Public Method

        #region Private Method

        /// <summary>
        /// Save   CashExpense Bill core Method
        /// </summary>
        private void SaveCore()
        {
            //init domain tools
            this.BaseUtil = new BaseDomainService(IDbContext);

            // BaseUtil and Validator are rebuilt on every call with the current IDbContext. The
            // steps below run in a fixed order: validation before any write, then BillIndexSave,
            // which for a new bill replaces BillNumberID -1 with the inserted id; the detail rows,
            // annexes, multi-account rows, custom columns and seed all read BillNumberID
            // afterwards, so they must follow it. The code seed is saved here only when
            // BillCodeCreateTime is "0"; with "2" PassCore saves it, and other values save none in
            // this class.
            this.Validator = new CashExpenseBillDomainValidator(IDbContext, this.cashExpenseBillEntity);
            //logic validate
            this.Validator.ProcessValidation(true, false);

            //create index
            this.BillIndexSave();

            //create detail
            this.BillDetailDTSave();

            //create bill append
            this.BaseUtil.SaveAnnex(this.cashExpenseBillEntity.BillType, this.cashExpenseBillEntity.FileIDList, this.cashExpenseBillEntity.BillNumberID);

            //创建商品多账套信息
            BaseUtil.SaveMultAtype(this.cashExpenseBillEntity.MultAType, this.cashExpenseBillEntity.BillNumberID, this.cashExpenseBillEntity.BillType);

            //creat custom bill columns
            BaseUtil.CustomColumnsSave(this.cashExpenseBillEntity.BillNumberID, (int)this.cashExpenseBillEntity.BillType, this.cashExpenseBillEntity.UserDefineIndex, this.cashExpenseBillEntity.UserDefineDetail);

            //创建时产生编号
            if (UserConfigSetting.BillCodeCreateTime == "0")
                BaseUtil.SaveSeed(this.cashExpenseBillEntity.BillNumberID, this.cashExpenseBillEntity.BillDate, this.cashExpenseBillEntity.BillType, this.cashExpenseBillEntity.BillCode);
        }


        /// <summary>
        ///  Pass   CashExpense Bill 
        /// </summary>
        private void PassCore()
        {
            // Validation here uses PassProcessValidation on the entity as it stands in memory.
            this.Validator = new CashExpenseBillDomainValidator(this.IDbContext, this.cashExpenseBillEntity);
            //pass base info
            this.Validator.PassProcessValidation();

            this.BaseUtil = new BaseDomainService(this.IDbContext);

            #region 过账
            //定义过账存储过程返回值
            int intReturn = 0;
            string strMsg = string.Empty;
            // The posting procedure reports through output parameters: @intReturn, where a
            // negative value means failure, and @strMsg with an optional message. The poster is
            // the session's employee ID, not the bill's maker.
            try
            {
                SqlDbParameters parameters = new SqlDbParameters()
                {
                    { "@Poster",SessionManager.EID},
                    { "@intBillNumberID",this.cashExpenseBillEntity.BillNumberID},
                    { "@intBillType",(int)this.cashExpenseBillEntity.BillType},
                    { "@intReturn", 0, DbType.Int32, ParameterDirection.Output },
                    { "@strMsg",string.Empty, DbType.String, ParameterDirection.Output}
                };
                //执行过账存储过程
                IDbContext.Execute("GP_Post_Expense_Fee", parameters, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);

                //获取过账存储过程的返回值和提示信息
                intReturn = parameters.Get<int>("@intReturn");
                strMsg = parameters.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the call or from reading the outputs is rewrapped as a
                // PassError; intReturn stays 0 in that case, so the negative check below is not
                // what reports it.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }

            if (intReturn < 0)
            {
                // A negative return uses the procedure's own message when it sent one; otherwise
                // the next call reports the code, for example -3 gives the generic text ending in
                // 【-3】.
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", intReturn));
            }
            #endregion 过账

            // With BillCodeCreateTime "2" the bill code seed is saved only after posting
            // succeeded, inside the same transaction.
            if (UserConfigSetting.BillCodeCreateTime == "2")
                BaseUtil.SaveSeed(this.cashExpenseBillEntity.BillNumberID, this.cashExpenseBillEntity.BillDate, this.cashExpenseBillEntity.BillType, this.cashExpenseBillEntity.BillCode);

        }



        /// <summary>
        /// Save CashExpenseBill Index Table
        /// </summary>
        private void BillIndexSave()
        {
            //if is new bill save index
            if (this.cashExpenseBillEntity.BillNumberID == -1)
            {
                //execute procedure save bill
                int savebillNumberID = 0;

                // This branch handles a new bill, marked by BillNumberID -1; any other value goes
                // to the update branch.
                try
                {
                    // New index rows are always written as drafts, with the maker from the entity.
                    // IfMulAccount is true only when MultAType holds more than one entry: one
                    // account gives false, two give true. A null MultAType throws while this set
                    // is built, inside the try, and ends in the generic failure message.
                    SqlDbParameters parameters = new SqlDbParameters()
                    {
                        {"BillDate",this.cashExpenseBillEntity.BillDate},
                        {"BillCode",this.cashExpenseBillEntity.BillCode},
                        {"BillType",this.cashExpenseBillEntity.BillType},
                        {"IfMulAccount",this.cashExpenseBillEntity.MultAType.Count > 1},//是否是多账套
                        {"TotalInMoney",this.cashExpenseBillEntity.TotalInMoney},
                        {"NTotalInMoney",this.cashExpenseBillEntity.NTotalInMoney},
                        {"EID",this.cashExpenseBillEntity.EID},
                        {"DID",this.cashExpenseBillEntity.DID},
                        {"SID",this.cashExpenseBillEntity.SID},
                        {"AID",this.cashExpenseBillEntity.AID},
                        {"CID",this.cashExpenseBillEntity.CID},
                        {"Rate",this.cashExpenseBillEntity.Rate},
                        {"Maker",this.cashExpenseBillEntity.Maker},
                        {"TotalMoney",this.cashExpenseBillEntity.TotalMoney},
                        {"NTotalMoney",this.cashExpenseBillEntity.NTotalMoney},
                        { "Period",this.cashExpenseBillEntity.Period},
                        {"Explain",this.cashExpenseBillEntity.Explain},
                        {"Comment",this.cashExpenseBillEntity.Comment},
                        { "Draft",true },
                        {"IfAudit",this.cashExpenseBillEntity.IfAudit},
                        { "ImportType",this.cashExpenseBillEntity.ImportType},
                        {"ATID",this.cashExpenseBillEntity.ATID},
                        {"ARAPACID",this.cashExpenseBillEntity.ARAPACID},
                        { "@returnValue",0,DbType.Int32,ParameterDirection.Output}
                    };

                    IDbContext.Execute("Gp_InsertFeeIndex", parameters, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);


                    // The new id comes back in @returnValue; only a negative value is treated as
                    // failure below.
                    savebillNumberID = parameters.Get<int>("@returnValue");
                }
                catch (SqlException sqlEx)
                {
                    this.Logger.Error(sqlEx);
                    // Each SQL error is logged; when its severity class is 16 and it carries text,
                    // that text is passed to the user unchanged, otherwise a generic message
                    // replaces it.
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
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }

                // For example, a return of -2 raises the message ending in " -2".
                if (savebillNumberID < 0)
                    BillHandleResultException.ThrowError(true, $"创建单据索引失败，请确认后重试！ {savebillNumberID}");

                // The entity now carries the real id, which BillDetailDTSave, the later SaveCore
                // steps, the auditing map in Pass and the returned result all use.
                this.cashExpenseBillEntity.BillNumberID = savebillNumberID;
            }
            else
            {
                // The update identifies the row by BillNumberId, records the session's employee as
                // Reviser instead of a Maker, and also passes isini and IsAllModify.
                int updateBillNumberID = 0;
                string strMsg = string.Empty;
                //execute procedure save bill
                try
                {
                    // Draft is false only when ModifyAuditBill is 1; any other value, such as 0 or
                    // 2, keeps the row a draft.
                    SqlDbParameters parameters = new SqlDbParameters()
                        {
                            {"BillNumberId",this.cashExpenseBillEntity.BillNumberID},
                            {"BillDate",this.cashExpenseBillEntity.BillDate},
                            {"BillCode",this.cashExpenseBillEntity.BillCode},
                            {"BillType",this.cashExpenseBillEntity.BillType},
                            {"IfMulAccount",this.cashExpenseBillEntity.MultAType.Count > 1},//是否是多账套
                            {"TotalInMoney",this.cashExpenseBillEntity.TotalInMoney},
                            {"NTotalInMoney",this.cashExpenseBillEntity.NTotalInMoney},
                            {"EID",this.cashExpenseBillEntity.EID},
                            {"DID",this.cashExpenseBillEntity.DID},
                            {"SID",this.cashExpenseBillEntity.SID},
                            {"AID",this.cashExpenseBillEntity.AID},
                            {"CID",this.cashExpenseBillEntity.CID},
                            {"Rate",this.cashExpenseBillEntity.Rate},
                            {"Reviser",SessionManager.EID},
                            {"TotalMoney",this.cashExpenseBillEntity.TotalMoney},
                            {"NTotalMoney",this.cashExpenseBillEntity.NTotalMoney},
                            { "Period",this.cashExpenseBillEntity.Period},
                            {"Explain",this.cashExpenseBillEntity.Explain},
                            {"Comment",this.cashExpenseBillEntity.Comment},
                            { "Draft",this.cashExpenseBillEntity.ModifyAuditBill == 1 ? false : true },
                            {"IfAudit",this.cashExpenseBillEntity.IfAudit},
                            { "ImportType",this.cashExpenseBillEntity.ImportType},
                            {"ATID",this.cashExpenseBillEntity.ATID},
                            {"ARAPACID",this.cashExpenseBillEntity.ARAPACID},
                            {"isini",this.cashExpenseBillEntity.IsIni},
                            {"IsAllModify",this.cashExpenseBillEntity.IsAllModify},
                            { "@intReturn",0,DbType.Int32,ParameterDirection.Output},
                            { "@strMsg",string.Empty,DbType.String,ParameterDirection.Output}
                        };


                    IDbContext.Execute("Gp_UpdateFeeIndex", parameters, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);

                    // @intReturn is a status code for the update, not an id; the entity's
                    // BillNumberID is left unchanged in this branch.
                    updateBillNumberID = parameters.Get<int>("@intReturn");

                    strMsg = parameters.Get<string>("@strMsg");
                }
                catch (SqlException sqlEx)
                {
                    this.Logger.Error(sqlEx);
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
                    this.Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统更新单据索引失败，请确认后重试！");
                }

                if (updateBillNumberID < 0)
                {
                    // -1 gets the invalid-or-deleted-draft message; any other negative value gets
                    // the generic text with the procedure's @strMsg appended.
                    BillHandleResultException.ThrowError(updateBillNumberID == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, $"更新单据索引失败，请确认后重试！ {strMsg}");
                }
            }

        }

        /// <summary>
        /// Save CashExpenseBill Detail Table
        /// </summary>
        private void BillDetailDTSave()
        {
            // The order of this list is the column order of the rows sent; a DataTable passed as a
            // table-valued parameter is matched to the table type by column position, so this list
            // must keep the type's order.
            string[] insertField = { "ID", "BillNumberID", "BillType", "AID", "Total", "Remarks",
                "TeamNo","SID","NTotal","DID","EID","ShowOrder",
                "Draft","IsIni","RedWord","ShareFee"};

            // Columns are added by name only, which gives each the string data type. An empty
            // Details list yields an empty table that is still sent to the procedure; a null list
            // throws in the loop, before the try below.
            DataTable insertDT = new DataTable();

            foreach (string strInsertField in insertField)
            {
                insertDT.Columns.Add(strInsertField);
            }

            //创建临时表
            foreach (CashExpenseBillDetailEntity item in cashExpenseBillEntity.Details)
            {
                DataRow immRow = insertDT.NewRow();
                immRow["ID"] = item.ID;
                // BillNumberID is read after BillIndexSave, so rows of a new bill get the id just
                // inserted rather than -1.
                immRow["BillNumberID"] = this.cashExpenseBillEntity.BillNumberID;
                immRow["BillType"] = (int)this.cashExpenseBillEntity.BillType;
                immRow["AID"] = item.AID;
                immRow["Total"] = item.Total;
                immRow["Remarks"] = item.Remarks;
                immRow["TeamNo"] = item.TeamNo;
                // SID is taken from the header for every row, while DID and EID come from each
                // detail.
                immRow["SID"] = this.cashExpenseBillEntity.SID;
                immRow["NTotal"] = item.NTotal;
                immRow["DID"] = item.DID;
                immRow["EID"] = item.EID;
                // __RowIndex becomes ShowOrder; Draft is always true and ShareFee always 0 for
                // these rows.
                immRow["ShowOrder"] = item.__RowIndex;
                immRow["Draft"] = true;
                immRow["IsIni"] = item.IsIni;
                immRow["RedWord"] = item.RedWord;
                immRow["ShareFee"] = 0;
                insertDT.Rows.Add(immRow);
            }

            try
            {
                // All detail rows go to GP_InsertMoneyBillDT in one call as the @details table.
                SqlDbParameters parameters = new SqlDbParameters() { { "@details", insertDT } };

                IDbContext.Execute("GP_InsertMoneyBillDT", parameters, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (SqlException sqlEx)
            {
                // SQL errors are handled as in BillIndexSave, with a detail-specific generic
                // message.
                this.Logger.Error(sqlEx);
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
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建单据明细失败，请确认后重试！");
            }
        }


        #endregion Private Method
        
        //全部修改使用

        #region 批量修改底层保存和过账

        /// <summary>
        /// Insert CashExpense Bill
        /// </summary>
        /// <param name="entity">CashExpenseBillEntity</param>
        public BillHandleResult AllModifySave(CashExpenseBillEntity entity, IDbContext db)
        {
            // No audit status is queried and no transaction is begun, committed or rolled back
            // here; the entity's IfAudit is written as supplied, and the caller owns the context
            // and its transaction.
            if (entity == null)
                throw new NullReferenceException(nameof(entity));

            this.cashExpenseBillEntity = entity;
            // Storing the caller's context and entity is what lets a following AllModifyPass on
            // this same instance post the bill.
            this.IDbContext = db;

            try
            {
                this.SaveCore();
            }
            catch (BillHandleResultException ex)
            {
                // A handled failure is returned without rollback, so anything SaveCore already
                // wrote stays in the caller's transaction for the caller to commit or roll back.
                return ex.HandleResult;
            }
            catch
            {
                throw;
            }

            // Unlike Save's result, this one also carries BillCode.
            return new BillHandleResult()
            {
                BillNumberid = this.cashExpenseBillEntity.BillNumberID,
                BillCode = entity.BillCode,
                Type = MsgType.WithOk,
                Message = $"编号为：{entity.BillCode}的单据保存成功！"
            };



        }         
        /// <summary>
        /// Takes no arguments and posts the bill and context left by the preceding AllModifySave,
        /// so it must follow that call on the same instance; posting runs without the audit check
        /// that Pass applies.
        /// </summary>
        public BillHandleResult AllModifyPass()
        {
            try
            {
                PassCore();
            }
            catch (BillHandleResultException ex)
            {
                // Posting failures come back as results; the caller's transaction is not rolled
                // back here.
                return ex.HandleResult;
            }
            catch
            {
                throw;
            }
            return new BillHandleResult()
            {
                BillNumberid = this.cashExpenseBillEntity.BillNumberID,
                BillCode = cashExpenseBillEntity.BillCode,
                Type = MsgType.WithOk,
                Message = $"编号为：{cashExpenseBillEntity.BillCode}的单据过账成功！"
            };
        }
        #endregion
    }
}
