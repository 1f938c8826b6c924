/*
 * Handles expense settlement bills end to end. It writes the bill index, detail rows, annexes,
 * account split, custom columns and code seed through stored procedures, posts the bill through
 * GP_Post_Expense_Fund, and loads a bill back with its details and custom columns. Save and Pass
 * own their transactions: each reads the audit status on a short-lived context, then runs the save
 * (and, for Pass, the posting) on a transactional context held in the IDbContext property, and
 * asks the audit provider to Verify the mapped bill. SaveAndPass, CustomColumnsSave, AllModifySave
 * and AllModifyPass work on a context supplied by the caller, and AllModifyPass depends on the
 * fields left by a preceding AllModifySave. ImportBill takes an import model through a code check,
 * a payment-limit check, an index insert that yields the BillNumberID, details, accounts, an
 * operation log, custom columns and the seed.
 */
using AutoMapper;

using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Script;



using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Validation;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Languages;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using System.Web;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain
{
    /// <summary>
    /// Domain service for expense settlement bills: save, post, load and import, plus custom fields
    /// and operation logging. It keeps the current bill, context, helper and validator in instance
    /// fields that each public entry point overwrites. So one instance should work on one bill at a
    /// time, and the private steps must run after an entry point has set these fields.
    /// </summary>
    public class ExpenseBillDomainService : IExpenseBillDomainService, ITransientDependency
    {
        private MultipleAccountAsBillService multAccountAsBillService;
        /// <summary>
        /// The property and its type share the name IDbContext, so inside the class the bare name
        /// means this property. Save and Pass assign it in a using statement, so after they return
        /// it still refers to the context that block disposed. SaveAndPass, CustomColumnsSave,
        /// ImportBill and AllModifySave point it at the caller's context instead.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// Starts as the shared IocInstance.Log and has a public setter. Only the catch blocks of
        /// the index, detail, account and custom-column writers call it. Save, Pass and PassCore
        /// write nothing to it.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// The bill being worked on. SaveCore, PassCore, BillIndexSave and BillDetailDTSave read it
        /// instead of taking a parameter, and BillIndexSave writes the new BillNumberID back into
        /// it.
        /// </summary>
        protected ExpenseBillEntity expenseBillEntity { get; set; }
        /// <summary>
        /// Read-only after construction. Save, Pass and LoadBill open every context they own from
        /// it and dispose each one with using.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }


        /// <summary>
        /// Rebuilt around the context that is current just before each use (SaveCore, PassCore,
        /// LoadBill, CustomColumnsSave, ImportBill), so a helper bound to an earlier context is not
        /// carried into the next step.
        /// </summary>
        protected BaseDomainService BaseUtil { set; get; }
        /// <summary>
        /// Rebuilt in SaveCore and again in PassCore. The posting checks therefore get a validator
        /// created after the save has written the index and details.
        /// </summary>
        protected IExpenseBillDomainValidator Validator { set; get; }


        /// <summary>
        /// The factory opens a new context for every separate step. The multi-account service is
        /// used only by LoadBill, to read the account split.
        /// </summary>
        public ExpenseBillDomainService(IDbContextFactory dbContextFacotry, MultipleAccountAsBillService _multAccountAsBillService)
        {
            this.DbContextFacotry = dbContextFacotry;
            this.multAccountAsBillService = _multAccountAsBillService;
        }

        /// <summary>
        /// 共享费用结算单据保存
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(ExpenseBillEntity entity)
        {
            // NullReferenceException is thrown on purpose with the parameter name. Callers that
            // catch ArgumentNullException will not see it.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            // Stored before anything else, because SaveCore and the result objects below read the
            // field, not the parameter.
            expenseBillEntity = entity;

            // The audit provider is resolved on each call instead of being injected. It is used
            // both before and after the save transaction.
            var billAuditProvider = IocInstance.Resolve<IBillAuditingProvider>("");
            // A new or initial bill defaults to NoNeedAudit. The query below replaces this only for
            // bills that already exist.
            expenseBillEntity.IfAudit = IfAuditStatus.NoNeedAudit;
            // The status lookup below is skipped for initial bills. For ImportType 1030 it also
            // needs a BillNumberID above 0, so a new bill of that import type keeps NoNeedAudit.
            // Every other import type is looked up even when its ID is still -1.
            QueryBillStatusDto queryAuditRequest;
            IfAuditStatus IfAuditResult;
            //如果不是初始化
            if (!expenseBillEntity.IsIni && (expenseBillEntity.ImportType != 1030 || (expenseBillEntity.ImportType == 1030 && expenseBillEntity.BillNumberID > 0)))
            {
                //查询单据审核状态
                using (var db = DbContextFacotry.Create())
                {
                    // The status is read on its own short-lived context, before the save
                    // transaction opens, so the lookup sees the committed state.
                    queryAuditRequest = new QueryBillStatusDto() { BillnumberID = expenseBillEntity.BillNumberID, BillType = expenseBillEntity.BillType };

                    IfAuditResult = billAuditProvider.QueryBillStatus(db, queryAuditRequest);
                    // The provider's answer goes straight onto the entity. BillIndexSave later
                    // writes it as the IfAudit column, and the Verify gate after the commit reads
                    // it. AuditedPass, WaitAudit and Auditing are kept as returned.
                    expenseBillEntity.IfAudit = IfAuditResult;

                    //如果为(待审核驳回or审核驳回)则不保存审核标记为【待审】
                    if (IfAuditResult == IfAuditStatus.NoNeedAudit || IfAuditResult == IfAuditStatus.TurnDown)
                    {
                        // Both NoNeedAudit and TurnDown become OriginalDraft. OriginalDraft is
                        // none of the three states the Verify gate skips, so such a bill is
                        // verified after the save.
                        expenseBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                    }
                }
            }

            // The context is assigned to the IDbContext property so that SaveCore and the helpers
            // it builds share this one transaction.
            using (IDbContext = DbContextFacotry.Create())
            {
                // The transaction is begun on the newly assigned property. Every procedure in
                // SaveCore passes IDbContext.Transaction, so all of its writes join this one
                // transaction.
                IDbContext.BeginTransaction();
                try
                {
                    // SaveCore reports business failures by throwing BillHandleResultException.
                    // Anything it throws aborts the whole save before Commit.
                    SaveCore();
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // A business failure undoes the index, details, annexes, accounts, custom
                    // columns and seed written so far. It returns the prepared result instead of
                    // throwing, and the audit verification below is then skipped.
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    // Any other exception also rolls back and is rethrown unchanged.
                    IDbContext.Rollback();
                    throw;
                }
            }

            //如果不是初始化
            if (!expenseBillEntity.IsIni && (expenseBillEntity.ImportType != 1030 || (expenseBillEntity.ImportType == 1030 && expenseBillEntity.BillNumberID > 0)))
            {
                // A mapper configuration is built on every call. Only the index and detail maps
                // are registered, so AuditingReasonParams receives only the members that
                // AutoMapper can match by name.
                var config = new AutoMapper.MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<ExpenseBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<ExpenseBillDetailEntity, AuditingReasonDetailsParams>();
                }
                );
                // The same condition as before the save is tested again, but BillNumberID now
                // holds what BillIndexSave assigned. A new bill with ImportType 1030 skips the
                // status lookup (ID -1) yet reaches this block when the insert returned an ID
                // above 0.
                var mapper = config.CreateMapper();
                // The map runs after SaveCore, so the request is built from the entity in its
                // saved state.
                AuditingReasonParams requestParam = mapper.Map<AuditingReasonParams>(expenseBillEntity);

                //如果不为(已审核、无需审核or审核中)则调用后台验证逻辑
                if (entity.IfAudit != IfAuditStatus.AuditedPass && entity.IfAudit != IfAuditStatus.WaitAudit && entity.IfAudit != IfAuditStatus.Auditing)
                {
                    // The custom-column collections are copied onto the request explicitly rather
                    // than relying on the mapper.
                    requestParam.UserDefineIndex = expenseBillEntity.UserDefineIndex;
                    requestParam.UserDefineDetail = expenseBillEntity.UserDefineDetail;
                    //调用
                    var vResult = billAuditProvider.Verify(requestParam);
                    //调用后台验证返回错误
                    if (vResult.Result(AuditingResult.Error))
                    {
                        // An Error result returns NotFinished, but the save was already committed
                        // above. The bill stays saved, and only the message reports the failed
                        // verification.
                        return new BillHandleResult
                        {
                            BillNumberid = expenseBillEntity.BillNumberID,
                            BillCode = expenseBillEntity.BillCode,
                            State = BillHandleState.NotFinished,
                            Type = MsgType.WithError,
                            Message = vResult.Msg,
                        };
                    }
                    else if (vResult.Result(AuditingResult.WithAuditConfirm))
                    {//【是否需要审核】判断审核金额
                        // WithAuditConfirm returns Success and passes the provider's message as
                        // MetaData rather than Message. The stored audit flag stays as the save
                        // wrote it.
                        return new BillHandleResult
                        {
                            BillNumberid = expenseBillEntity.BillNumberID,
                            BillCode = expenseBillEntity.BillCode,
                            State = BillHandleState.Success,
                            Type = MsgType.WithAuditConfirm,
                            MetaData = vResult.Msg,
                            Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode),
                        };
                    }
                    else if (vResult.Result(AuditingResult.NotSet) || vResult.Result(AuditingResult.NotMatchConditions))
                    { //如果返回VerifyResult.ListMatched[审核列表匹配] or 需要审核，则修改单据审核状态
                        // NotSet and NotMatchConditions reset the stored flag to NoNeedAudit, on a
                        // fresh context outside the committed save transaction. Any other Verify
                        // result changes nothing and falls through to the plain success result.
                        using (var db = DbContextFacotry.Create())
                        {
                            var auditUpdateRequest = new BillAuditUpdateDto() { BillnumberID = expenseBillEntity.BillNumberID, BillType = expenseBillEntity.BillType, UpdateStatus = IfAuditStatus.NoNeedAudit };
                            billAuditProvider.UpdateBillIfAudit(db, auditUpdateRequest);
                        }
                    }
                }
            }


            // BillNumberid comes from the entity after the save, so a bill created in this call
            // returns its newly assigned ID.
            return new BillHandleResult
            {
                BillNumberid = expenseBillEntity.BillNumberID,
                BillCode = entity.BillCode,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode),
            };
        }

        /// <summary>
        /// 共享费用结算单据保存且过账
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Pass(ExpenseBillEntity entity)
        {
            // Same null guard and field setup as Save. Unlike Save, the status lookup below runs
            // for every bill, including initial bills and every import type.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            expenseBillEntity = entity;
            // The initial value is always overwritten by QueryBillStatus before it is read.
            IfAuditStatus ifaudit = IfAuditStatus.OriginalDraft;

            var billAuditProvider = IocInstance.Resolve<IBillAuditingProvider>("");

            QueryBillStatusDto queryAuditRequest;
            // The audit status is read on a separate context before the transaction opens. The
            // local ifaudit keeps the raw status, while the entity may be reset to No below.
            using (var db = DbContextFacotry.Create())
            {
                queryAuditRequest = new QueryBillStatusDto() { BillnumberID = expenseBillEntity.BillNumberID, BillType = expenseBillEntity.BillType };
                //查询单据审核状态
                ifaudit = billAuditProvider.QueryBillStatus(db, queryAuditRequest);
                expenseBillEntity.IfAudit = ifaudit;

                //如果为(待审核驳回or审核驳回)则不保存审核标记为【待审核】
                if (ifaudit == IfAuditStatus.NoNeedAudit || ifaudit == IfAuditStatus.TurnDown)
                {
                    expenseBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }

                //如果单据状态为(审核中or无需审核) 退出过账
                if (ifaudit == IfAuditStatus.Auditing || ifaudit == IfAuditStatus.WaitAudit)
                {
                    // Auditing and WaitAudit stop here before any transaction opens, so nothing is
                    // written. AuditedPass, OriginalDraft and the other states continue to the
                    // save and post.
                    return new BillHandleResult
                    {
                        BillNumberid = expenseBillEntity.BillNumberID,
                        BillCode = expenseBillEntity.BillCode,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", expenseBillEntity.BillCode),
                    };
                }
            }



            // The save, the verification, the audit-flag update and the posting below share this
            // one transaction. In Save, by contrast, verification happens after the commit.
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    // SaveCore runs only when one of the two expense limit flags is set. Otherwise
                    // the stored bill is posted as it already is, and the incoming entity is used
                    // only for verification and for the result.
                    if (LimitSetting.LIMIT_EXPENSE_BILL || LimitSetting.LIMIT_EXPENSE_MODIFY)
                    {
                        SaveCore();
                    }
                    // Bills already AuditedPass skip verification and go straight to posting.
                    if (ifaudit != IfAuditStatus.AuditedPass)
                    {
                        var config = new AutoMapper.MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<ExpenseBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<ExpenseBillDetailEntity, AuditingReasonDetailsParams>();
                        }
                        );
                        var mapper = config.CreateMapper();
                        AuditingReasonParams requestParam = mapper.Map<AuditingReasonParams>(expenseBillEntity);
                        requestParam.UserDefineIndex = expenseBillEntity.UserDefineIndex;
                        requestParam.UserDefineDetail = expenseBillEntity.UserDefineDetail;
                        // Unlike Save, Verify runs inside the open transaction and after SaveCore,
                        // when SaveCore ran at all.
                        var vResult = billAuditProvider.Verify(requestParam);
                        //调用后台验证返回错误
                        if (vResult.Result(AuditingResult.Error))
                        {
                            // Throwing here lands in the catch below, which rolls back SaveCore's
                            // writes and returns this result. A verification error in Pass
                            // therefore leaves nothing saved or posted.
                            throw new BillHandleResultException(new BillHandleResult
                            {
                                BillNumberid = expenseBillEntity.BillNumberID,
                                BillCode = expenseBillEntity.BillCode,
                                Message = vResult.Msg,
                                Type = MsgType.WithError
                            });
                        }

                        else if (vResult.Result(AuditingResult.WithAuditConfirm))
                        {//【是否需要审核】判断审核金额
                            // WithAuditConfirm commits what SaveCore wrote and returns before
                            // PassCore. The bill ends up saved but not posted.
                            IDbContext.Commit();

                            return new BillHandleResult
                            {
                                BillNumberid = expenseBillEntity.BillNumberID,
                                BillCode = expenseBillEntity.BillCode,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = vResult.Msg,
                                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode),
                            };
                        }
                        else
                        { //如果返回VerifyResult.ListMatched[审核列表匹配] or 需要审核，则修改单据审核状态
                            // Every other Verify result resets the flag to NoNeedAudit, not just
                            // NotSet and NotMatchConditions as in Save. It is done here on the
                            // transaction's own context, so the change is rolled back if posting
                            // fails.
                            var auditUpdateRequest = new BillAuditUpdateDto() { BillnumberID = expenseBillEntity.BillNumberID, BillType = expenseBillEntity.BillType, UpdateStatus = IfAuditStatus.NoNeedAudit };
                            billAuditProvider.UpdateBillIfAudit(IDbContext, auditUpdateRequest);
                        }
                    }
                    //过账操作
                    PassCore();
                    // The commit happens only after PassCore returns. A negative posting result
                    // throws and rolls back the save and the audit-flag update together.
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

            return new BillHandleResult
            {
                BillNumberid = expenseBillEntity.BillNumberID,
                BillCode = entity.BillCode,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode),
            };
        }

        /// <summary>
        /// 加载单据内容
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public ExpenseBillOutputEntity LoadBill(long billNumberID)
        {
            // This instance is replaced by the query result. A missing row throws rather than
            // returning an empty object.
            ExpenseBillOutputEntity ret = new ExpenseBillOutputEntity();

            using (var db = DbContextFacotry.Create())
            {
                // One parameter set is shared by the index and the detail procedures. The bill
                // type is fixed to EXPENSE_VCHTYPE, whatever type the stored bill has.
                var dbParams = new SqlDbParameters { { "@BillNumberID", billNumberID }, { "@BillType", BillType.EXPENSE_VCHTYPE } };

                // FirstOrDefault keeps only the first row if the index procedure returns more than
                // one.
                ret = db.Query<ExpenseBillOutputEntity>("[Web_Query_ExpenseBillIndex]", dbParams, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // The exception is thrown inside the using block, so the context is disposed
                // before it reaches the caller.
                if (ret == null) throw new MessageException("单据不存在");

                // The provider takes IfMulAccount as 1 or 0, not as a bool.
                MultipleAccountQueryParams query = new MultipleAccountQueryParams { AId = ret.AID, BillnumberId = ret.BillNumberID, BillType = (int)ret.BillType, IfMulAccount = ret.IfMulAccount ? 1 : 0 };
                // The account split is read on the same context, before the details. It uses the
                // AID, BillNumberID and BillType that the index query returned, not the requested
                // ID.
                ret.MultAType = multAccountAsBillService.GetAtypeDetails(db, query);

                // The detail query reuses dbParams, so it is keyed on the requested billNumberID
                // and the fixed bill type, like the index query.
                ret.Details = db.Query<ExpenseBillDetailOutputEntity>("[Web_Query_ExpenseBillDetail]", dbParams, commandType: CommandType.StoredProcedure).ToList();

                //自定义列
                BaseUtil = new BaseDomainService(db);
                // Called while db is still open, with ret passed as the target and the fixed bill
                // type rather than ret.BillType.
                BaseUtil.GetCustomColumns(billNumberID, BillType.EXPENSE_VCHTYPE, ret);
            }
            // A stored AlertDay of 9999 is returned to callers as null. Any other value passes
            // through unchanged.
            ret.AlertDay = ret.AlertDay == 9999 ? null : ret.AlertDay;
            return ret;
        }

        /// <summary>
        /// 共享费用结算单据保存且过账
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult SaveAndPass(IDbContext dbContext, ExpenseBillEntity entity)
        {
            // There is no null check, no transaction handling and no catch. Any transaction must
            // already be on the caller's context, and a BillHandleResultException from SaveCore or
            // PassCore reaches the caller instead of becoming a result.
            IDbContext = dbContext;
            expenseBillEntity = entity;

            // SaveCore and PassCore always run here, with no audit-status lookup and no Verify
            // call, unlike Pass.
            SaveCore();
            PassCore();

            // Only these three import types write an operation-log entry, against
            // dbo.Bill_FundIndex on the caller's context and with draft false. Every other import
            // type writes no log.
            switch (entity.ImportType)
            {
                // entity and the field are the same object, so the log records the BillNumberID
                // that SaveCore assigned to a new bill.
                case -784:
                    BillOperationLogHandler.RecordBillOperationLog(entity.BillNumberID, (int)entity.BillType, "dbo.Bill_FundIndex", false, BillOperationType.PacketAdd, dbContext);
                    break;
                case -785:
                    BillOperationLogHandler.RecordBillOperationLog(entity.BillNumberID, (int)entity.BillType, "dbo.Bill_FundIndex", false, BillOperationType.SaleAdd, dbContext);
                    break;
                case -786:
                    BillOperationLogHandler.RecordBillOperationLog(entity.BillNumberID, (int)entity.BillType, "dbo.Bill_FundIndex", false, BillOperationType.BuyAdd, dbContext);
                    break;
                default:
                    break;
            }
         
            return new BillHandleResult
            {
                BillNumberid = expenseBillEntity.BillNumberID,
                BillCode = entity.BillCode,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode),
            };
        }

        /// <summary>
        /// Rewrites only the custom columns of an existing bill on the caller's context. The bill
        /// index and details are left untouched.
        /// </summary>
        public void CustomColumnsSave(IDbContext dbContext, ExpenseBillEntity entity)
        {
            // No null check: a null entity fails when its BillNumberID is read below.
            IDbContext = dbContext;
            expenseBillEntity = entity;

            BaseUtil = new BaseDomainService(IDbContext);
            BaseUtil.CustomColumnsSave(expenseBillEntity.BillNumberID, (int)expenseBillEntity.BillType, expenseBillEntity.UserDefineIndex, expenseBillEntity.UserDefineDetail);
        }

        #region 逻辑处理
        /// <summary>
        /// I.保存逻辑
        /// </summary>
        private void SaveCore()
        {
            // The helper and the validator are rebuilt on every call so that they are bound to the
            // context that is current now.
            BaseUtil = new BaseDomainService(IDbContext);
            Validator = new ExpenseBillDomainValidator(IDbContext, expenseBillEntity);

            // An initial bill that already exists has its previous effect removed before
            // validation and rewrite. SaveIniBillEffect at the end re-applies it from the new
            // data.
            if (expenseBillEntity.IsIni && expenseBillEntity.BillNumberID != -1)
            {
                BaseUtil.DelIniBillEffect(expenseBillEntity.BillNumberID, expenseBillEntity.BillType);
            }

            // Validation runs after the old initial effect is removed, so its checks do not count
            // that old effect.
            Validator.ProcessValidation(true, false);

            // BillIndexSave must run first. For a new bill it replaces BillNumberID -1 with the
            // inserted ID, and every later step in this method writes under that ID, including the
            // detail rows on the next line.
            BillIndexSave();
            BillDetailDTSave();

            // Annexes, the account split and the custom columns follow in that order, each keyed
            // on the saved BillNumberID and bill type.
            BaseUtil.SaveAnnex(expenseBillEntity.BillType, expenseBillEntity.FileIDList, expenseBillEntity.BillNumberID);
            BaseUtil.SaveMultAtype(expenseBillEntity.MultAType, expenseBillEntity.BillNumberID, expenseBillEntity.BillType);            
            BaseUtil.CustomColumnsSave(expenseBillEntity.BillNumberID, (int)expenseBillEntity.BillType, expenseBillEntity.UserDefineIndex, expenseBillEntity.UserDefineDetail);

            // With BillCodeCreateTime "0" the code seed advances at save time. With "2" PassCore
            // advances it at posting instead.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(expenseBillEntity.BillNumberID, expenseBillEntity.BillDate, expenseBillEntity.BillType, expenseBillEntity.BillCode);
            }
            if (expenseBillEntity.IsIni)
            {
                BaseUtil.SaveIniBillEffect(expenseBillEntity.BillNumberID, expenseBillEntity.BillType);
            }
            
        }

        /// <summary>
        /// II.过账逻辑
        /// </summary>
        private void PassCore()
        {
            // The validator is rebuilt because PassCore can run without a preceding SaveCore, as
            // in Pass when both limit flags are off.
            Validator = new ExpenseBillDomainValidator(IDbContext, expenseBillEntity);
            Validator.PassProcessValidation();

            BaseUtil = new BaseDomainService(IDbContext);

            int returnValue = 0;

            string strMsg = string.Empty;
            try
            {
               
                // @Poster is the session's EID, not the bill's Maker. The two output parameters
                // start at 0 and an empty string, so a procedure that sets neither leaves
                // returnValue at 0, which counts as success.
                SqlDbParameters parameters = new SqlDbParameters
                {
                    { "@Poster", SessionManager.EID},
                    { "@intBillNumberID", expenseBillEntity.BillNumberID},
                    { "@intBillType", (int)expenseBillEntity.BillType},
                    { "@intReturn", 0, DbType.Int32,ParameterDirection.Output},
                    { "@strMsg", string.Empty, DbType.String, ParameterDirection.Output},
                };
                // The procedure reports failure through @intReturn and @strMsg rather than raising
                // an error, so both output values are read after it runs.
                IDbContext.Execute("GP_Post_Expense_Fund", parameters, IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                returnValue = parameters.Get<int>("@intReturn");
                strMsg = parameters.Get<string>("@strMsg");
            }
            catch (Exception x)
            {
                // Database or driver exceptions are turned into BillHandleResultException, so
                // callers handle them the same way as business failures.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, x);
            }
            // On a negative return the procedure's own message is raised when it has one.
            // Otherwise a generic message including the code is raised, for example a return of -3
            // ends with 【-3】.
            if (returnValue < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(strMsg), strMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", returnValue));
            }

            //过账生成编号
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                // Because the seed is advanced only after the negative-return check, a rejected
                // post with setting "2" leaves the code seed untouched.
                BaseUtil.SaveSeed(expenseBillEntity.BillNumberID, expenseBillEntity.BillDate, expenseBillEntity.BillType, expenseBillEntity.BillCode);
            }
        }


        #endregion
        /// <summary>
        /// 导入费用结算单据
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResultInfo ImportBill(IDbContext dbContext, WholeIndexModelExpense entity)
        {
            // resInfo is returned for both success and business failure. Any exception other than
            // BillHandleResultException leaves this method with no rollback of its own.
            ResultInfo resInfo = new ResultInfo();
            // The property is set first because the Import helpers read this.IDbContext rather
            // than a parameter. ImportPassProcessValidation receives the same property explicitly.
            IDbContext = dbContext;
            // The transaction is started before the null check, so a null entity throws with that
            // transaction still open.
            if (!dbContext.HasBeginTransaction()) dbContext.BeginTransaction();
            //参数校验
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // The order is fixed: code check, payment check, index insert (which sets
            // entity.BillNumberID), details, accounts, log, custom columns and seed. The code
            // check therefore sees the model's BillNumberID from before the insert.
            try
            {
                //过账校验
                ImportPassProcessValidation(IDbContext, entity);
                //检查金额是否超出付款额
                ImportCheckOutOfPayMoney(entity);
                //保存FundIndex
                ImportBillIndexSave(entity);
                ImportBillDetailDTSave(entity);
                // Every import write fixes the bill type to EXPENSE_VCHTYPE.
                ImportSaveMultAtype(entity.MultATypeList, entity.BillNumberID, (int)BillType.EXPENSE_VCHTYPE);
                // The log entry receives the sum of detail Total values in the ntotalmoney slot,
                // and draft is true.
                RecordBillOperationLog(entity.BillNumberID, (int)BillType.EXPENSE_VCHTYPE, entity.BillCode, entity.BillDate, entity.DealBID, entity.BID, entity.EID, entity.DID, entity.list.Sum(t => t.Total), BillOperationType.ExcelImport, true);

                //保存费用结算的自定义栏位
                BaseUtil = new BaseDomainService(IDbContext);
                // Custom columns are saved after the operation log. A failure here rolls back the
                // database writes, but the log call has already been made.
                ImportCustomColumnsSave(entity.BillNumberID, (int)BillType.EXPENSE_VCHTYPE, entity, entity.list);
                // Only setting "0" advances the seed on import. ImportBill calls no posting step,
                // so setting "2" has no counterpart on this path.
                if (UserConfigSetting.BillCodeCreateTime == "0")
                {
                    BaseUtil.SaveSeed(entity.BillNumberID, entity.BillDate, BillType.EXPENSE_VCHTYPE, entity.BillCode);
                }
                resInfo.Success("");
                // The commit happens only if the transaction is still open. The same applies to
                // the rollback below.
                if (dbContext.HasBeginTransaction()) dbContext.Commit();
            }
            catch (BillHandleResultException ber)
            {
                // The message is taken from the result carried by the exception. This includes
                // messages raised by ThrowError in the import helpers and in the code and payment
                // checks.
                string message = ber.HandleResult.Message;
                // A duplicate-code prompt from the code check expects a yes/no answer. An import
                // cannot answer it, so it is shown as a plain duplicate-code failure.
                if (message.IndexOf("是否由系统自动生成新的单据编号？") > -1)
                {
                    message = "单据编号重复，导入失败！";
                }
                if (dbContext.HasBeginTransaction()) dbContext.Rollback();
                // The error is reported through resInfo and not rethrown, so the caller gets a
                // normal return and must inspect the result.
                resInfo.Error(message);
            }
            return resInfo;
        }
        /// <summary>
        /// 导入保存Bill_ExpenseIndex
        /// </summary>
        /// <param name="bill"></param>
        private void ImportBillIndexSave(WholeIndexModelExpense bill)
        {
            int returnValue = 0;
            try
            {

                // Unlike BillIndexSave, the import sets most money, charge-off, state and link
                // fields to zero, with Draft true, IfAudit 0, IsIni 0 and ImportType -989. Maker
                // is the session's EID and SID comes from the user settings. A null AID becomes 0.
                // IfMulAccount is true only with two or more accounts, and the totals are sums
                // over the detail and account lists.
                SqlDbParameters parameters = new SqlDbParameters
                {
                    { "BillDate", bill.BillDate },
                    { "BillCode", bill.BillCode },
                    { "BillType", BillType.EXPENSE_VCHTYPE},
                    { "BID", bill.BID },
                    { "IfMulAccount", bill.MultATypeList.Count>1 },
                    { "AlertDay", bill.AlertDay },
                    { "AID",bill.AID.HasValue?bill.AID.GetValueOrDefault():0 },
                    { "DealBID", bill.DealBID },
                    { "EID", bill.EID },
                    { "DID", bill.DID },
                    { "SID",UserInfoSetting.SID},
                    { "CID",bill.CID },
                    { "Rate", bill.Rate },
                    { "Maker", SessionManager.EID },
                    { "TotalMoney", bill.list.Sum(t => t.Total) },
                    { "NTotalMoney", bill.list.Sum(t => t.NTotal) },
                    { "TotalInMoney", bill.MultATypeList.Sum(t => t.TotalInMoney) },
                    { "NTotalInMoney", bill.MultATypeList.Sum(t => t.NTotalInMoney) },
                    { "PreferenceMoney", 0d },
                    { "NPreferenceMoney", 0d },
                    { "CompleteTotal", 0d },
                    { "NCompleteTotal", 0d },
                    { "ChargeOffBID", 0 },
                    { "ChargeOffType", 0 },
                    { "ChargeOffTotal", 0d },
                    { "NChargeOffTotal", 0d },
                    { "Period",0 },
                    { "Explain", bill.Explain },
                    { "Comment", bill.Comment },
                    { "Draft", true },
                    { "IfStopMoney", 0 },
                    { "IfAudit", 0 },                    
                    { "IfYearBill", 0 },
                    { "IsIni", 0 },
                    { "@SettleStyle", 0 },
                    { "@SettleState", 0 },
                    { "ImportType", -989},
                    { "ATID",0},
                    { "ARAPACID", 0 },
                    { "IsCheckAccount", 0 },
                    { "Reconciliation", 0 },
                    { "FromBillNumberID", 0 },
                    { "FromBillType", 0 },
                    { "ShareFee", 0d },
                    { "@returnValue", 0, System.Data.DbType.Int32,ParameterDirection.Output}
                };
                // Same procedure that BillIndexSave uses for a new bill. The new ID comes back in
                // @returnValue.
                this.IDbContext.Execute("Gp_InsertFundIndex", parameters, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                returnValue = parameters.Get<int>("@returnValue");
            }
            catch (SqlException e)
            {
                this.Logger.Error(e);
                // SQL errors of severity 16 with text are treated as business messages raised by
                // the procedure and passed through. Other SQL errors get a generic message.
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

            // For example, a return of -2 raises the index-creation message ending in -2, and
            // bill.BillNumberID is not updated.
            if (returnValue < 0)
            {
                BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", returnValue));
            }
            // The procedure returns the new BillNumberID, and every later import step depends on
            // it being set here.
            bill.BillNumberID = returnValue;
        }
        /// <summary>
        /// 导入保存Bill_ExpenseDt
        /// </summary>
        /// <param name="bill"></param>
        private void ImportBillDetailDTSave(WholeIndexModelExpense bill)
        {
            #region table
            // The same sixteen columns, in the same order, that BillDetailDTSave sends to
            // GP_InsertMoneyBillDT.
            string[] keyNames = new string[]
            {
                        "ID",                        
                        "BillNumberID",
                        "BillType",
                        "AID",
                        "Total",
                        "Remarks",                       
                        "TeamNo",
                        "SID",
                        "NTotal",
                        "DID",
                        "EID",
                        "ShowOrder",
                        "Draft",
                        "IsIni",    
                        "RedWord",
                        "ShareFee"
            };
            // The columns are added untyped as strings. The table-valued parameter converts each
            // value to the procedure's column type.
            DataTable dt = new DataTable();

            foreach (string keyName in keyNames)
            {
                dt.Columns.Add(keyName);
            }

            int i = 0;
            // Each entry of bill.list becomes one row. An empty list sends an empty table, and the
            // procedure still runs.
            foreach (var model in bill.list)
            {
                DataRow row = dt.NewRow();
                // ID 0 marks every imported row as new. ShowOrder follows list order from 0.
                row["ID"] = 0;
                row["BillNumberID"] = bill.BillNumberID;
                row["BillType"] = (int)BillType.EXPENSE_VCHTYPE;
                row["AID"] = model.AId;
                row["Total"] = model.Total;
                row["Remarks"] = model.Remarks;
                // Import fixes TeamNo to "0", RedWord and ShareFee to zero, and takes department
                // and employee from the bill header.
                row["TeamNo"] = "0";
                row["SID"] = UserInfoSetting.SID;
                row["NTotal"] = model.NTotal;
                row["DID"] = bill.DID;
                row["EID"] = bill.EID;
                row["ShowOrder"] = i;
                row["Draft"] = true;
                row["IsIni"] = 0;
                row["RedWord"] = 0;
                row["ShareFee"] = 0d;

                dt.Rows.Add(row);
                i++;
            }
            #endregion
            try
            {
                SqlDbParameters parameters = new SqlDbParameters
                {
                    { "@details", dt }
                };
                this.IDbContext.Execute("GP_InsertMoneyBillDT", parameters, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (SqlException e)
            {
                this.Logger.Error(e);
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

        /// <summary>
        /// 多账户保存
        /// </summary>
        /// <param name="atypeInfo">账户信息</param>
        /// <param name="billnumberid">单据编号</param>
        /// <param name="billtype">单据类型</param>
        public void ImportSaveMultAtype(List<WholeImportAccount> atypeInfo, long billnumberid, int billtype)
        {
            #region table
            // Seven untyped columns. Comment, vipid, tradeno and paytype are filled with empty or
            // zero values for every imported account.
            string[] keyNames = new string[]
            {
                        "AID",
                        "Comment",
                        "TotalInMoney",                      
                        "vipid",
                        "NTotalInMoney",
                        "tradeno",
                        "paytype"
                       
            };
            DataTable dt = new DataTable();

            foreach (string keyName in keyNames)
            {
                dt.Columns.Add(keyName);
            }

            // The null-conditional call skips a null list entirely. The procedure below still
            // runs, with an empty table.
            atypeInfo?.ForEach(detail =>
            {
                // For example, accounts {AID 5, 100} and {AID 0, 50} send one row, because the AID
                // 0 row is dropped.
                if (detail.NTotalInMoney != 0 && detail.AID != 0)
                {
                    // A row that has an AID but an NTotalInMoney of 0 is also dropped, even when
                    // its TotalInMoney is not 0.
                    DataRow row = dt.NewRow();
                    row["AID"] = detail.AID;
                    row["Comment"] = "";
                    row["TotalInMoney"] = detail.TotalInMoney;
                    row["vipid"] = 0;
                    row["NTotalInMoney"] = detail.NTotalInMoney;
                    row["tradeno"] = "";
                    row["paytype"] = 0;
                    dt.Rows.Add(row);
                }                   
            });
  
            #endregion
            try
            {
                SqlDbParameters parameters = new SqlDbParameters
                {
                    { "@BillNumberID", billnumberid },
                    {"@billtype",billtype },
                    { "@Details", dt }
                };
                // Uses the property's context and transaction, so IDbContext must be set before
                // this public method is called. ImportBill does this before calling.
                this.IDbContext.Execute("Gp_InsertMultAtype", parameters, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (Exception e)
            {
                // Every exception, SqlException included, becomes the same generic message. There
                // is no severity-16 pass-through here, unlike the index and detail inserts.
                this.Logger.Error(e);
                BillHandleResultException.ThrowError(true, "多账户保存失败，请确认后重试！");
            }
        }
        /// <summary>
        /// 共享费用保存自定义栏位(对自定义栏位表赋默认值0)
        /// </summary>
        /// <param name="billnumberid">单据编号</param>
        /// <param name="billtype">单据类型</param>
        /// <param name="index">索引自定义栏位</param>
        /// <param name="details">明细自定义栏位</param>
        public void ImportCustomColumnsSave(long billnumberid, int billtype, WholeIndexModelExpense index, List<WholeBillModelExpense> details)
        {
            int returnValue = 0;
            #region 表头
            // A null index skips the header procedure. Otherwise it runs whatever values the
            // fields hold.
            if (index != null)
            {
                try
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    // DateTime.Parse throws on text it cannot read, and the catch turns that into
                    // a header-save failure. A value such as "2020/1/5" becomes "2020-01-05". The
                    // parse uses the current culture.
                    index.BillDIY_Ud32 = string.IsNullOrEmpty(index.BillDIY_Ud32) ? null : DateTime.Parse(index.BillDIY_Ud32).ToString("yyyy-MM-dd");

                    // The normalised date was written back into the import model before being
                    // sent, so the caller's model keeps the yyyy-MM-dd form.
                    parameters.Add("@BillnumberId", billnumberid);
                    parameters.Add("@BillType", billtype);


                    #region 参数
                    // Fields 1 to 25 are passed as they are, nulls included.
                    parameters.Add("@BillDIY_Ud1", index.BillDIY_Ud1);
                    parameters.Add("@BillDIY_Ud2", index.BillDIY_Ud2);
                    parameters.Add("@BillDIY_Ud3", index.BillDIY_Ud3);
                    parameters.Add("@BillDIY_Ud4", index.BillDIY_Ud4);
                    parameters.Add("@BillDIY_Ud5", index.BillDIY_Ud5);
                    parameters.Add("@BillDIY_Ud6", index.BillDIY_Ud6);
                    parameters.Add("@BillDIY_Ud7", index.BillDIY_Ud7);
                    parameters.Add("@BillDIY_Ud8", index.BillDIY_Ud8);
                    parameters.Add("@BillDIY_Ud9", index.BillDIY_Ud9);

                    parameters.Add("@BillDIY_Ud10", index.BillDIY_Ud10);
                    parameters.Add("@BillDIY_Ud11", index.BillDIY_Ud11);
                    parameters.Add("@BillDIY_Ud12", index.BillDIY_Ud12);
                    parameters.Add("@BillDIY_Ud13", index.BillDIY_Ud13);
                    parameters.Add("@BillDIY_Ud14", index.BillDIY_Ud14);
                    parameters.Add("@BillDIY_Ud15", index.BillDIY_Ud15);
                    parameters.Add("@BillDIY_Ud16", index.BillDIY_Ud16);
                    parameters.Add("@BillDIY_Ud17", index.BillDIY_Ud17);
                    parameters.Add("@BillDIY_Ud18", index.BillDIY_Ud18);
                    parameters.Add("@BillDIY_Ud19", index.BillDIY_Ud19);

                    parameters.Add("@BillDIY_Ud20", index.BillDIY_Ud20);
                    parameters.Add("@BillDIY_Ud21", index.BillDIY_Ud21);
                    parameters.Add("@BillDIY_Ud22", index.BillDIY_Ud22);
                    parameters.Add("@BillDIY_Ud23", index.BillDIY_Ud23);
                    parameters.Add("@BillDIY_Ud24", index.BillDIY_Ud24);
                    parameters.Add("@BillDIY_Ud25", index.BillDIY_Ud25);
                    // Fields 26 to 31 are defaulted to 0 when null. Field 32 is the date string
                    // normalised above.
                    parameters.Add("@BillDIY_Ud26", index.BillDIY_Ud26 ?? 0);
                    parameters.Add("@BillDIY_Ud27", index.BillDIY_Ud27 ?? 0);
                    parameters.Add("@BillDIY_Ud28", index.BillDIY_Ud28 ?? 0);
                    parameters.Add("@BillDIY_Ud29", index.BillDIY_Ud29 ?? 0);

                    parameters.Add("@BillDIY_Ud30", index.BillDIY_Ud30 ?? 0);
                    parameters.Add("@BillDIY_Ud31", index.BillDIY_Ud31 ?? 0);
                    parameters.Add("@BillDIY_Ud32", index.BillDIY_Ud32);
                    #endregion
                    // The procedure's return value is taken from Execute, and -5 is treated as a
                    // failure.
                    returnValue = this.IDbContext.Execute("GP_InsertCustom_BillIndex", parameters, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                }
                catch (Exception e)
                {
                    // Parse failures and procedure errors alike end here with the same header
                    // message. The original text goes only to the log.
                    this.Logger.Error(e);
                    BillHandleResultException.ThrowError(true, "单据自定义表头保存失败，请确认后重试！");
                }
                if (returnValue == -5)
                {
                    BillHandleResultException.ThrowError(true, "单据自定义表头保存失败，请确认后重试！");
                }
            }
            #endregion
            #region 表体
            // A null details list skips the detail half.
            if (details != null)
            {
                // 34 untyped columns: ID, InOrOut and the 32 custom fields.
                string[] keyNames = new string[]
                {
                    "ID",
                    "InOrOut",
                    "BillDIY_Ud1",
                    "BillDIY_Ud2",
                    "BillDIY_Ud3",
                    "BillDIY_Ud4",
                    "BillDIY_Ud5",
                    "BillDIY_Ud6",
                    "BillDIY_Ud7",
                    "BillDIY_Ud8",
                    "BillDIY_Ud9",
                    "BillDIY_Ud10",
                    "BillDIY_Ud11",
                    "BillDIY_Ud12",
                    "BillDIY_Ud13",
                    "BillDIY_Ud14",
                    "BillDIY_Ud15",
                    "BillDIY_Ud16",
                    "BillDIY_Ud17",
                    "BillDIY_Ud18",
                    "BillDIY_Ud19",
                    "BillDIY_Ud20",
                    "BillDIY_Ud21",
                    "BillDIY_Ud22",
                    "BillDIY_Ud23",
                    "BillDIY_Ud24",
                    "BillDIY_Ud25",
                    "BillDIY_Ud26",
                    "BillDIY_Ud27",
                    "BillDIY_Ud28",
                    "BillDIY_Ud29",
                    "BillDIY_Ud30",
                    "BillDIY_Ud31",
                    "BillDIY_Ud32",
                 };
                DataTable dt = new DataTable();

                foreach (string keyName in keyNames)
                {
                    dt.Columns.Add(keyName);
                }
                // This inner check also covers an empty list, so no detail procedure runs when
                // there are no detail rows.
                if (details != null && details.Count() > 0)
                {
                    // i counts every detail, skipped ones included, so ID is the row's position in
                    // details. For example, if only the third detail carries custom data, one row
                    // with ID 2 is sent.
                    int i = 0;
                    foreach (var model in details)
                    {
                        DataRow row = dt.NewRow();
                        //是否有自定义栏位
                        if (!doCheckUserDefineDetail(model))
                        {
                            i++;
                            continue;
                        }
                        // Dates are normalised only for rows that carry custom data, and the
                        // result is written back into the model as in the header.
                        model.BillDIY_Ud32 = string.IsNullOrEmpty(model.BillDIY_Ud32) ? null : DateTime.Parse(model.BillDIY_Ud32).ToString("yyyy-MM-dd");
                        row["ID"] = i;
                        // InOrOut is 0 on each row and is also passed as @InorOut below.
                        row["InOrOut"] = 0;
                        #region 赋值
                        row["BillDIY_Ud1"] = model.BillDIY_Ud1;
                        row["BillDIY_Ud2"] = model.BillDIY_Ud2;
                        row["BillDIY_Ud3"] = model.BillDIY_Ud3;
                        row["BillDIY_Ud4"] = model.BillDIY_Ud4;
                        row["BillDIY_Ud5"] = model.BillDIY_Ud5;
                        row["BillDIY_Ud6"] = model.BillDIY_Ud6;
                        row["BillDIY_Ud7"] = model.BillDIY_Ud7;
                        row["BillDIY_Ud8"] = model.BillDIY_Ud8;
                        row["BillDIY_Ud9"] = model.BillDIY_Ud9;
                        row["BillDIY_Ud10"] = model.BillDIY_Ud10;

                        row["BillDIY_Ud11"] = model.BillDIY_Ud11;
                        row["BillDIY_Ud12"] = model.BillDIY_Ud12;
                        row["BillDIY_Ud13"] = model.BillDIY_Ud13;
                        row["BillDIY_Ud14"] = model.BillDIY_Ud14;
                        row["BillDIY_Ud15"] = model.BillDIY_Ud15;
                        row["BillDIY_Ud16"] = model.BillDIY_Ud16;
                        row["BillDIY_Ud17"] = model.BillDIY_Ud17;
                        row["BillDIY_Ud18"] = model.BillDIY_Ud18;
                        row["BillDIY_Ud19"] = model.BillDIY_Ud19;
                        row["BillDIY_Ud20"] = model.BillDIY_Ud20;

                        row["BillDIY_Ud21"] = model.BillDIY_Ud21;
                        row["BillDIY_Ud22"] = model.BillDIY_Ud22;
                        row["BillDIY_Ud23"] = model.BillDIY_Ud23;
                        row["BillDIY_Ud24"] = model.BillDIY_Ud24;
                        row["BillDIY_Ud25"] = model.BillDIY_Ud25;
                        row["BillDIY_Ud26"] = model.BillDIY_Ud26 ?? 0;
                        row["BillDIY_Ud27"] = model.BillDIY_Ud27 ?? 0;
                        row["BillDIY_Ud28"] = model.BillDIY_Ud28 ?? 0;
                        row["BillDIY_Ud29"] = model.BillDIY_Ud29 ?? 0;
                        row["BillDIY_Ud30"] = model.BillDIY_Ud30 ?? 0;

                        // Field 31 is copied as it is, while fields 26 to 30 are defaulted to 0
                        // when null.
                        row["BillDIY_Ud31"] = model.BillDIY_Ud31;
                        row["BillDIY_Ud32"] = model.BillDIY_Ud32;
                        #endregion
                        dt.Rows.Add(row);
                        i++;
                    }
                    try
                    {
                        SqlDbParameters parameters = new SqlDbParameters();

                        parameters.Add("@BillnumberId", billnumberid);
                        parameters.Add("@BillType", billtype);
                        parameters.Add("@tb", dt);
                        parameters.Add("@InorOut", 0);
                        // The table is sent even when every row was skipped, in which case it is
                        // empty.
                        returnValue = this.IDbContext.Execute("GP_InsertCustom_BillDetail", parameters, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    }
                    catch (Exception e)
                    {
                        this.Logger.Error(e);
                        // Here the underlying exception text is included in the message, unlike
                        // the header path.
                        BillHandleResultException.ThrowError(true, string.Format("单据自定义表体保存失败！失败原因：{0}", e.Message));
                    }
                    if (returnValue == -5)
                    {
                        BillHandleResultException.ThrowError(true, "单据自定义表体保存失败，请确认后重试！");
                    }
                }
            }

            #endregion
        }
        /// <summary>
        /// 检查明细自定义栏位是否有录入
        /// </summary>
        /// <param name="userdefine"></param>
        /// <returns>录入返回真</returns>
        private bool doCheckUserDefineDetail(WholeBillModelExpense userdefine)
        {
            // Returns false only when text fields 1 to 15 and 32 are empty, fields 16 to 30 are
            // null and field 31 equals 0. Any single value makes it true. A field 26 holding 0
            // counts as entered, because only HasValue is tested for 16 to 30.
            if (string.IsNullOrEmpty(userdefine.BillDIY_Ud1)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud2)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud3)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud4)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud5)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud6)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud7)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud8)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud9)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud10)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud11)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud12)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud13)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud14)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud15)
                           && !userdefine.BillDIY_Ud16.HasValue
                           && !userdefine.BillDIY_Ud17.HasValue
                           && !userdefine.BillDIY_Ud18.HasValue
                           && !userdefine.BillDIY_Ud19.HasValue
                           && !userdefine.BillDIY_Ud20.HasValue
                           && !userdefine.BillDIY_Ud21.HasValue
                           && !userdefine.BillDIY_Ud22.HasValue
                           && !userdefine.BillDIY_Ud23.HasValue
                           && !userdefine.BillDIY_Ud24.HasValue
                           && !userdefine.BillDIY_Ud25.HasValue
                           && !userdefine.BillDIY_Ud26.HasValue
                           && !userdefine.BillDIY_Ud27.HasValue
                           && !userdefine.BillDIY_Ud28.HasValue
                           && !userdefine.BillDIY_Ud29.HasValue
                           && !userdefine.BillDIY_Ud30.HasValue
                           && userdefine.BillDIY_Ud31 == 0
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud32)
                    )
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// 检查表头自定义栏位是否有录入
        /// </summary>
        /// <param name="userdefine"></param>
        private bool doCheckUserDefineIndex(WholeIndexModelExpense userdefine)
        {
            // Returns false only when text fields 1 to 15 and 32 are empty, fields 16 to 25 are
            // null and fields 26 to 31 are equal to 0. Unlike the detail check, those six fields
            // are compared to 0 rather than tested with HasValue.
            if (string.IsNullOrEmpty(userdefine.BillDIY_Ud1)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud2)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud3)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud4)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud5)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud6)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud7)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud8)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud9)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud10)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud11)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud12)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud13)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud14)
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud15)
                           && !userdefine.BillDIY_Ud16.HasValue
                           && !userdefine.BillDIY_Ud17.HasValue
                           && !userdefine.BillDIY_Ud18.HasValue
                           && !userdefine.BillDIY_Ud19.HasValue
                           && !userdefine.BillDIY_Ud20.HasValue
                           && !userdefine.BillDIY_Ud21.HasValue
                           && !userdefine.BillDIY_Ud22.HasValue
                           && !userdefine.BillDIY_Ud23.HasValue
                           && !userdefine.BillDIY_Ud24.HasValue
                           && !userdefine.BillDIY_Ud25.HasValue
                           && userdefine.BillDIY_Ud26 == 0
                           && userdefine.BillDIY_Ud27 == 0
                           && userdefine.BillDIY_Ud28 == 0
                           && userdefine.BillDIY_Ud29 == 0
                           && userdefine.BillDIY_Ud30 == 0
                           && userdefine.BillDIY_Ud31 == 0
                           && string.IsNullOrEmpty(userdefine.BillDIY_Ud32)
                    )
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// 记录单据操作日志
        /// </summary>
        public void RecordBillOperationLog(long BillNumberID, int BillType, string BillCode, string BillDate, int? dealbid, int bid, int? eid, int? did, decimal? ntotalmoney, BillOperationType type, bool draft)
        {
            // The logger is resolved by name on each call. When none is registered, or IsWrite
            // returns false, nothing is logged and no error is raised.
            ILoggerAction loggeraction = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
            if (loggeraction != null && loggeraction.IsWrite("BillOperationLogExecute"))
            {
                // Keys are lower-case names. operateeid is the session user, which can differ from
                // the eid argument.
                IHashObject logcontent = new HashObject();
                logcontent.Add("billnumberid", BillNumberID);
                logcontent.Add("billtype", BillType);
                logcontent.Add("billcode", BillCode);
                logcontent.Add("billdate", BillDate);
                logcontent.Add("dealbid", dealbid);
                logcontent.Add("bid", bid);
                logcontent.Add("eid", eid);
                logcontent.Add("did", did);
                logcontent.Add("ntotalmoney", ntotalmoney);
                logcontent.Add("operationtype", type);
                logcontent.Add("operateeid", SessionManager.EID);
                logcontent.Add("draft", draft);
                // GetIP reads the current HTTP request, so the recorded IP depends on the call
                // being made on a request thread.
                logcontent.Add("ip", GetIP());
                LogWrite.BillOperation(logcontent);
            }
        }

        /// <summary>
        /// 更新单据审核状态
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public void UpdateBillAuditState(IDbContext dbContext, ExpenseBillEntity entity)
        {
            // The table name is passed as Bill_FundIndex.
            SqlDbParameters parameters = new SqlDbParameters
            {
                    { "@BillNumberId",entity.BillNumberID },
                    { "@BillType",(int)entity.BillType},
                    { "@DID",entity.DID },
                    { "@TableName","Bill_FundIndex" }
                };
                // Runs on the caller's context and transaction, and no result is read back.
                dbContext.Execute("GP_BillAuditCheck", parameters, dbContext.Transaction, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Takes the first non-empty value from X-Forwarded-For, then REMOTE_ADDR, then
        /// UserHostAddress. It returns that value only if it is a single dotted IPv4 address.
        /// Anything else, such as a comma-separated forwarded list or an IPv6 address, gives the
        /// loopback fallback.
        /// </summary>
        private string GetIP()
        {
            // Without an HTTP context, for example on a background thread, the IP is logged as
            // empty.
            if (HttpContext.Current == null) return string.Empty;

            HttpRequest Request = HttpContext.Current.Request;
            if (Request == null) return string.Empty;

            // The forwarded header, when present, takes precedence over the connection's own
            // address.
            string ip = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(ip))
            {
                ip = Request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(ip))
            {
                ip = Request.UserHostAddress;
            }

            // Exactly four octets, each 0 to 255, are required. A leading zero such as 010 is
            // accepted by the [01]?\d\d? branch.
            string strRegex = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(ip) && System.Text.RegularExpressions.Regex.IsMatch(ip, strRegex))
            {
                return ip;
            }
            return "127.0.0.1";
        }

        #region 保存单据索引表

        /// <summary>
        /// A BillNumberID of -1 means a new bill: it is inserted and the entity receives its new
        /// ID. Any other ID updates the existing index row.
        /// </summary>
        private void BillIndexSave()
        {
            if (expenseBillEntity.BillNumberID == -1)
            {

                int returnValue = 0;
                try
                {
                    // Draft is always true on insert, and Maker comes from the entity rather than
                    // the session. A null MultAType throws while this list is built, inside the
                    // try. The catch below turns that into the generic index-creation message.
                    SqlDbParameters parameters = new SqlDbParameters
                    {
                        { "BillDate", expenseBillEntity.BillDate },
                        { "BillCode", expenseBillEntity.BillCode },
                        { "BillType", expenseBillEntity.BillType},
                        { "BID", expenseBillEntity.BID },
                        { "IfMulAccount",expenseBillEntity.MultAType.Count>1 },
                        { "AlertDay", expenseBillEntity.AlertDay },
                        { "AID", expenseBillEntity.AID },
                        { "DealBID", expenseBillEntity.DealBID },
                        { "EID", expenseBillEntity.EID },
                        { "DID", expenseBillEntity.DID },
                        { "SID", expenseBillEntity.SID },
                        { "CID", expenseBillEntity.CID },
                        { "Rate", expenseBillEntity.Rate },
                        { "Maker", expenseBillEntity.Maker },
                        { "TotalMoney", expenseBillEntity.TotalMoney },
                        { "NTotalMoney", expenseBillEntity.NTotalMoney },
                        { "TotalInMoney", expenseBillEntity.TotalInMoney },
                        { "NTotalInMoney",expenseBillEntity.NTotalInMoney },
                        { "PreferenceMoney", expenseBillEntity.PreferenceMoney },
                        { "NPreferenceMoney", expenseBillEntity.NPreferenceMoney },
                        { "CompleteTotal", expenseBillEntity.CompleteTotal },
                        { "NCompleteTotal", expenseBillEntity.NCompleteTotal },
                        { "ChargeOffBID", expenseBillEntity.ChargeOffBID },
                        { "ChargeOffType", expenseBillEntity.ChargeOffType },
                        { "ChargeOffTotal", expenseBillEntity.ChargeOffTotal },
                        { "NChargeOffTotal", expenseBillEntity.NChargeOffTotal },
                        { "Period", expenseBillEntity.Period },
                        { "Explain", expenseBillEntity.Explain },
                        { "Comment", expenseBillEntity.Comment },
                        { "Draft", true },
                        { "IfStopMoney", expenseBillEntity.IfStopMoney },
                        { "IfAudit", expenseBillEntity.IfAudit },
                        { "IfYearBill", expenseBillEntity.IfYearBill },
                        { "IsIni", expenseBillEntity.IsIni },
                        { "@SettleStyle", expenseBillEntity.SettleStyle },
                        { "@SettleState", expenseBillEntity.SettleState },
                        { "ImportType", expenseBillEntity.ImportType },
                        { "ATID",expenseBillEntity.Atid},
                        { "ARAPACID", expenseBillEntity.ARAPACID },
                        { "IsCheckAccount", expenseBillEntity.IsCheckAccount },
                        { "Reconciliation", expenseBillEntity.Reconciliation },
                        { "FromBillNumberID", expenseBillEntity.FromBillNumberID },
                        { "FromBillType", expenseBillEntity.FromBillType },
                        { "ShareFee", expenseBillEntity.ShareFee },
                        { "@returnValue", 0, System.Data.DbType.Int32,ParameterDirection.Output}
                    };

                    this.IDbContext.Execute("Gp_InsertFundIndex", parameters, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
                    returnValue = parameters.Get<int>("@returnValue");

                }
                catch (SqlException e)
                {
                    this.Logger.Error(e);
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

                // For example, a return of -3 raises the message ending in -3 and leaves
                // BillNumberID at -1.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", returnValue));
                }
                //已经创建好单据，更新实体单号
                expenseBillEntity.BillNumberID = returnValue;
            }
            else
            {

                int returnValue = 0;
                string strMsg = string.Empty;
                try
                {
                    // The update sends Reviser from the session instead of Maker and adds
                    // IsAllModify. It omits FromBillNumberID, FromBillType and ShareFee. Draft is
                    // false only when ModifyAuditBill is 1.
                    SqlDbParameters parameters = new SqlDbParameters
                    {
                        { "BillNumberId", expenseBillEntity.BillNumberID },
                        { "BillDate", expenseBillEntity.BillDate },
                        { "BillCode", expenseBillEntity.BillCode },
                        { "BillType", expenseBillEntity.BillType},
                        { "BID", expenseBillEntity.BID },
                        { "IfMulAccount",expenseBillEntity.MultAType.Count>1 },
                        { "AlertDay", expenseBillEntity.AlertDay },
                        { "AID", expenseBillEntity.AID },
                        { "DealBID", expenseBillEntity.DealBID },
                        { "EID", expenseBillEntity.EID },
                        { "DID", expenseBillEntity.DID },
                        { "SID", expenseBillEntity.SID },
                        { "CID", expenseBillEntity.CID },
                        { "Rate", expenseBillEntity.Rate },
                        { "Reviser", SessionManager.EID },
                        { "TotalMoney", expenseBillEntity.TotalMoney },
                        { "NTotalMoney", expenseBillEntity.NTotalMoney },
                        { "TotalInMoney", expenseBillEntity.TotalInMoney },
                        { "NTotalInMoney",expenseBillEntity.NTotalInMoney },
                        { "PreferenceMoney", expenseBillEntity.PreferenceMoney },
                        { "NPreferenceMoney", expenseBillEntity.NPreferenceMoney },
                        { "CompleteTotal", expenseBillEntity.CompleteTotal },
                        { "NCompleteTotal", expenseBillEntity.NCompleteTotal },
                        { "ChargeOffBID", expenseBillEntity.ChargeOffBID },
                        { "ChargeOffType", expenseBillEntity.ChargeOffType },
                        { "ChargeOffTotal", expenseBillEntity.ChargeOffTotal },
                        { "NChargeOffTotal", expenseBillEntity.NChargeOffTotal },
                        { "Period", expenseBillEntity.Period },
                        { "Explain", expenseBillEntity.Explain },
                        { "Comment", expenseBillEntity.Comment },
                        { "Draft", expenseBillEntity.ModifyAuditBill == 1? false :true },
                        { "IfStopMoney", expenseBillEntity.IfStopMoney },
                        { "IfAudit", expenseBillEntity.IfAudit },
                        { "IfYearBill", expenseBillEntity.IfYearBill },
                        { "IsIni", expenseBillEntity.IsIni },
                        { "@SettleStyle", expenseBillEntity.SettleStyle },
                        { "@SettleState", expenseBillEntity.SettleState },
                        { "ImportType", expenseBillEntity.ImportType },
                        { "ATID",expenseBillEntity.Atid},
                        { "ARAPACID", expenseBillEntity.ARAPACID },
                        { "IsCheckAccount", expenseBillEntity.IsCheckAccount },
                        { "Reconciliation", expenseBillEntity.Reconciliation },
                        { "IsAllModify", expenseBillEntity.IsAllModify},
                        { "@intReturn", 0, System.Data.DbType.Int32,ParameterDirection.Output},
                        { "@strMsg", string.Empty, System.Data.DbType.String,ParameterDirection.Output}
                    };

                    // The outcome comes back through @intReturn and @strMsg, which are read right
                    // after the call.
                    this.IDbContext.Execute("Gp_UpdateFundIndex", parameters, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);

                    returnValue = parameters.Get<int>("@intReturn");
                    strMsg = parameters.Get<string>("@strMsg");

                }
                catch (SqlException e)
                {
                    this.Logger.Error(e);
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

                // -1 means the draft is invalid or deleted and gets its own message. Any other
                // negative value reports the procedure's message.
                if (returnValue < 0)
                {
                    BillHandleResultException.ThrowError(returnValue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", strMsg));
                }
            }
        }

        #endregion


        #region 保存单据明细表

        /// <summary>
        /// Replaces the bill's detail rows from entity.Details using the BillNumberID already set
        /// by BillIndexSave. ShowOrder comes from each row's __RowIndex.
        /// </summary>
        private void BillDetailDTSave()
        {
            #region table
            string[] keyNames = new string[]
            {
                        "ID",
                        "BillNumberID",
                        "BillType",
                        "AID",
                        "Total",
                        "Remarks",                       
                        "TeamNo",
                        "SID",
                        "NTotal",
                        "DID",
                        "EID",
                        "ShowOrder",
                        "Draft",
                        "IsIni",
                        "RedWord",
                        "ShareFee"
                       
            };
            DataTable dt = new DataTable();

            foreach (string keyName in keyNames)
            {
                dt.Columns.Add(keyName);
            }

            // A null Details list throws here, outside the try. It therefore leaves as a
            // NullReferenceException rather than a bill result, and Save's generic catch rolls
            // back and rethrows it.
            foreach (var model in expenseBillEntity.Details)
            {
                DataRow row = dt.NewRow();
                // The existing detail ID is passed through, so the procedure can tell kept rows
                // from new ones.
                row["ID"] = model.ID;
                row["BillNumberID"] = expenseBillEntity.BillNumberID;
                row["BillType"] = (int)expenseBillEntity.BillType;
                row["AID"] = model.AID;
                row["Total"] = model.Total;
                row["Remarks"] = model.Remarks;
                // Unlike the import, TeamNo, RedWord and ShareFee come from each detail, and IsIni
                // comes from the header.
                row["TeamNo"] = model.TeamNo;
                row["SID"] = expenseBillEntity.SID;
                row["NTotal"] = model.NTotal;
                row["DID"] = expenseBillEntity.DID;
                row["EID"] = expenseBillEntity.EID;
                row["ShowOrder"] = model.__RowIndex;
                row["Draft"] = true;
                row["IsIni"] = expenseBillEntity.IsIni;
                row["RedWord"] = model.RedWord;
                row["ShareFee"] = model.ShareFee;

                dt.Rows.Add(row);
            }
            #endregion
            try
            {
                SqlDbParameters parameters = new SqlDbParameters
                {
                        { "@details", dt }
                    };
                this.IDbContext.Execute("GP_InsertMoneyBillDT", parameters, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure);
            }
            catch (SqlException e)
            {
                this.Logger.Error(e);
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

        #region 过账检测

        /// <summary>
        /// 过账检测(验证)
        /// </summary>
        public void ImportPassProcessValidation(IDbContext dbContext, WholeIndexModelExpense bill)
        {
            // Nothing is checked when repeated codes are allowed or when BillCodeCreateTime is
            // "2". Otherwise AlertBillCodeRepeat chooses between CheckBillCode or
            // CheckBillCodeWithConfirm (picked by IfBillCode) and CheckBillCodeWithAuto.
            CommonDomainValidator vali = new CommonDomainValidator(dbContext);
            if (UserConfigSetting.BillCodeAllowRepeat == false && UserConfigSetting.BillCodeCreateTime != "2")
            {
                if (UserConfigSetting.AlertBillCodeRepeat)
                {
                    if (!UserConfigSetting.IfBillCode)
                    {
                        vali.CheckBillCode(BillType.EXPENSE_VCHTYPE, bill.BillCode, bill.BillNumberID);
                    }
                    else
                    {
                        vali.CheckBillCodeWithConfirm(BillType.EXPENSE_VCHTYPE, bill.BillCode, bill.BillNumberID);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat)
                {
                    vali.CheckBillCodeWithAuto(BillType.EXPENSE_VCHTYPE, bill.BillCode, bill.BillNumberID);
                }
            }
        }

        /// <summary>
        /// Payment limit check for imports, skipped when PaymentSreceived is 1. The sign of the
        /// detail Total sum decides the direction: for a positive bill the payments must be at
        /// least 0 and must not exceed the NTotal sum less the preference money. A negative bill is
        /// checked the other way round.
        /// </summary>
        private void ImportCheckOutOfPayMoney(WholeIndexModelExpense entity)
        {

            if (UserConfigSetting.PaymentSreceived == 1) return;

            #region 控制
            // A null NPreferenceMoney counts as 0.
            var npreferencemoney = entity.NPreferenceMoney ?? 0;
            // Despite its name this sums Total, not NTotal. Only its sign is used, while the limit
            // itself uses the NTotal sum.
            var sumntotal = entity.list.Sum(t => t.Total);
            if (sumntotal >= 0)
            {
                #region 本单金额为正
                // ThrowError with a condition raises only when the condition is true, here when
                // the account payments sum below 0 on a non-negative bill.
                BillHandleResultException.ThrowError(entity.MultATypeList.Sum(t => t.NTotalInMoney) < 0, @"系统控制单据上的收付款不能大于本单金额，本单金额为正，收付款金额不能小于0，请确认后重试！");

                // For example, details totalling 100 with payments of 120 and no preference money
                // give -20, which is below 0 and is rejected. Payments of 80 give 20, which
                // passes.
                var totalpayoff = entity.list.Sum(t => t.NTotal) - entity.MultATypeList.Sum(t => t.NTotalInMoney) - npreferencemoney;

                var p = totalpayoff < 0;

                if (p)
                {
                    BillHandleResultException.ThrowError(@"单据配置没有勾选“允许原业务单据收付款大于本单金额”，所以费用实付金额不能大于费用金额合计，请确认后重试!");
                }
                #endregion
            }
            else
            {
                #region 本单金额为负
                // On a negative bill, a positive payment sum is rejected outright.
                BillHandleResultException.ThrowError(entity.MultATypeList.Sum(t => t.NTotalInMoney) > 0, @"系统控制单据上的收付款不能大于本单金额，本单金额为负，收付款金额不能大于0，请确认后重试！");

                // For example, details of -100 with payments of -120 give 20, which is above 0 and
                // is rejected. Payments of -80 give -20, which passes.
                var totalpayoff = entity.list.Sum(t => t.NTotal) - entity.MultATypeList.Sum(t => t.NTotalInMoney) - npreferencemoney;

                var p = totalpayoff > 0;

                if (p)
                {
                    BillHandleResultException.ThrowError(@"单据配置没有勾选“允许原业务单据收付款大于本单金额”，所以费用实付金额不能大于费用金额合计，请确认后重试!");
                }
                #endregion
            }
            #endregion
        }

        #endregion

        /// <summary>
        /// Saves on the caller's context without opening, committing or rolling back. Failures come
        /// back as a result, and the caller decides what happens to the transaction.
        /// </summary>
        public BillHandleResult AllModifySave(ExpenseBillEntity entity, IDbContext db)
        {
            // Unlike Save, there is no audit-status lookup and no Verify call.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            expenseBillEntity = entity;
            // Both fields stay on the instance so that a following AllModifyPass can post this
            // bill on this context.
            IDbContext = db;
            try
            {
                SaveCore();
            }
            catch (BillHandleResultException ex)
            {
                return ex.HandleResult;
            }
            catch
            {
                // Other exceptions propagate unchanged, and the rollback is left to the caller.
                throw;
            }
            return new BillHandleResult
            {
                BillNumberid = expenseBillEntity.BillNumberID,
                BillCode = entity.BillCode,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode),
            };

        }

        /// <summary>
        /// Posts the bill left in the fields by a previous AllModifySave, on that same context. It
        /// must be called on the same instance after that save.
        /// </summary>
        public BillHandleResult AllModifyPass()
        {
            // Reads IDbContext and expenseBillEntity as the previous AllModifySave left them. On a
            // fresh instance both fields are still null.
            try
            {
                PassCore();
            }
            catch (BillHandleResultException ex)
            {
                // Business failures come back as the result, and the transaction is left open for
                // the caller.
                return ex.HandleResult;
            }
            catch
            {
                throw;
            }
            // BillCode comes from the stored entity, since this method takes no parameter.
            return new BillHandleResult
            {
                BillNumberid = expenseBillEntity.BillNumberID,
                BillCode = expenseBillEntity.BillCode,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", expenseBillEntity.BillCode),
            };
        }
    }
}
