/*
 * Saves, posts and loads retail sale bills through stored procedures, with an audit-status check
 * in front of saving and posting. Save and Pass first read the bill's audit status on a
 * short-lived context. They then open a transactional context and store it in the IDbContext
 * property, with the bill held in retailBillEntity. The private writers (SaveCore, PassCore,
 * BillIndexSave, BillDetailDTSave and the pre-promotion writers) read both properties, so they can
 * only run after a public operation has set them. A BillHandleResultException raised inside the
 * transaction is rolled back and returned as a result; any other exception is logged, rolled back
 * and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AutoMapper;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Sale.RetailBill.Validation;
using TelriDor.Web.FrameWorks;
using Galbenia.Dependency;
using Castle.Windsor;
using TelriDor.Web.BillPublicService.Common;
using System.Dynamic;
using TelriDor.Web.Core.Billings.Exceptions;
using JalviTec.ORM;
using TelriDor.Web.BillPublicService.Common.Dto;

namespace TelriDor.Web.CoreModules.Core.Sale.RetailBill.Domain
{
    /// <summary>
    /// Holds per-operation state in properties (the bill, the context, the helper and the
    /// validator). Overlapping calls on one instance would therefore overwrite each other's bill
    /// and context.
    /// </summary>
    public class RetailBillDomainService : IRetailBillDomainService, ITransientDependency
    {
        /// <summary>
        /// Get the logger for this service.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; }
        /// <summary>
        /// Assigned from the constructor argument and kept for the lifetime of the instance.
        /// </summary>
        private MultipleAccountAsBillService multAccountAsBillService;

        /// <summary>
        /// The context of the operation in progress. Save, Pass and SaveBeforePromoteData assign it
        /// in their using statements, so it is the same object the using disposes. Helpers that run
        /// inside the transaction pass its Transaction to every Execute call.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// The bill being processed. Each public operation assigns it first, and SaveCore or
        /// BillIndexSave may change its BillNumberId or BeforePromoteBillnumberId while the
        /// operation runs.
        /// </summary>
        protected RetailBillEntity retailBillEntity { get; set; }
        /// <summary>
        /// Set only in the constructor. Every method that needs a database opens its own context
        /// from this factory, except BacthPrintBill, which uses the caller's connection.
        /// </summary>
        protected IDbContextFactory DbContextFacotry { get; }
        /// <summary>
        /// Rebuilt over the current IDbContext by each operation that uses it, so its calls take
        /// part in that operation's transaction.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// Created fresh per operation with the current context and bill, because its checks read
        /// both.
        /// </summary>
        protected IRetailBillDomainValidator Validator { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="RetailBillDomainService"/> class.
        /// </summary>
        public RetailBillDomainService(IDbContextFactory dbContextFacotry, MultipleAccountAsBillService _multAccountAsBillService)
        {
            // The logger comes from the static IocInstance rather than from the constructor
            // arguments. The property setter can still replace it.
            Logger = IocInstance.Log;
            this.DbContextFacotry = dbContextFacotry;
            this.multAccountAsBillService = _multAccountAsBillService;
        }

        /// <summary>
        /// 暂存
        /// </summary>
        /// <param name="entity"></param>
        public BillHandleResult Save(RetailBillEntity entity)
        {
            // A null bill is rejected before any context is opened or any status is queried.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            this.retailBillEntity = entity;

            // The audit provider is resolved per call. It serves the status query before the
            // transaction, the Verify after the commit, and the optional status update.
            var billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>("");
            var dto = new QueryBillStatusDto() { BillnumberID = retailBillEntity.BillNumberId, BillType = retailBillEntity.BillType };
            // The status query runs on its own context without a transaction, and that context is
            // disposed before the save transaction opens.
            using (IDbContext _dbcontext = DbContextFacotry.Create())
            {
                var auditResult = billAuditingProvider.QueryBillStatus(_dbcontext, dto);
                // The queried status is written onto the bill because BillIndexSave sends
                // retailBillEntity.IfAudit to the index procedures.
                retailBillEntity.IfAudit = auditResult;
                // NoNeedAudit and TurnDown are both stored as OriginalDraft. A rejected bill or
                // one that needed no audit is therefore saved back as a plain draft.
                if (auditResult == TelriDor.Web.Models.Auditing.IfAuditStatus.NoNeedAudit ||
                    auditResult == TelriDor.Web.Models.Auditing.IfAuditStatus.TurnDown)
                {
                    retailBillEntity.IfAudit = TelriDor.Web.Models.Auditing.IfAuditStatus.OriginalDraft;
                }
                // A bill under audit or waiting for audit returns an error result without touching
                // the database. Note that State is not set on this result, only Type and Message.
                if (auditResult == TelriDor.Web.Models.Auditing.IfAuditStatus.Auditing ||
                    auditResult == TelriDor.Web.Models.Auditing.IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = retailBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", retailBillEntity.BillCode)
                    };
                }
                else if (auditResult == TelriDor.Web.Models.Auditing.IfAuditStatus.AuditedPass)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = retailBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", retailBillEntity.BillCode)
                    };
                }
            }
            // The chained assignment stores the new context in the IDbContext property so that
            // SaveCore and its helpers see it, while the using still disposes it at the end.
            using (IDbContext _dbcontext = this.IDbContext = DbContextFacotry.Create())
            {
                this.IDbContext.BeginTransaction();
                try
                {
                    // All writes happen inside SaveCore, so a throw at any step leaves nothing
                    // committed.
                    this.SaveCore();
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    Logger.Error(entity.BillCode, ex);
                    this.IDbContext.Rollback();
                    // Business failures become the result the caller receives. The message inside
                    // the exception is what the user sees.
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    Logger.Error(entity.BillCode, ex);
                    this.IDbContext.Rollback();
                    // Rethrowing with throw ex resets the stack trace to this line. The log entry
                    // written just before it keeps the original trace.
                    throw ex;
                }


                // The mapping configuration is built on every call. Only the header and detail
                // maps are registered, which covers what Map needs for a bill and its detail list.
                var mapCfg = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<RetailBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<RetailBillDetailEntity, AuditingReasonDetailsParams>();
                });
                var mapper = mapCfg.CreateMapper();
                var reasonParam = mapper.Map<AuditingReasonParams>(this.retailBillEntity);
                // The user-defined fields are copied by hand after mapping, so the audit rules
                // receive them whatever the mapper did with them.
                reasonParam.UserDefineDetail = retailBillEntity.UserDefineDetail;
                reasonParam.UserDefineIndex = retailBillEntity.UserDefineIndex;

                // Verification runs after the save has committed. Whichever result it returns, the
                // saved draft stays in the database.
                var verifyResult = billAuditingProvider.Verify(reasonParam);
                if (verifyResult.Result(AuditingResult.Error))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = retailBillEntity.BillNumberId,
                        State = BillHandleState.Error,
                        Type = MsgType.WithError,
                        Message = verifyResult.Msg
                    };
                }
                else if (verifyResult.Result(AuditingResult.WithAuditConfirm))
                {
                    // WithAuditConfirm is still a successful save. The provider's message goes
                    // into MetaData for the caller to present, and the bill's audit status is left
                    // unchanged.
                    return new BillHandleResult()
                    {
                        BillNumberid = retailBillEntity.BillNumberId,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = verifyResult.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                    };
                }
                // When no audit rule is set or none matches, the status is set to NoNeedAudit.
                // This update runs on a fresh context, outside the already committed save
                // transaction.
                if (verifyResult.Result(AuditingResult.NotSet) || verifyResult.Result(AuditingResult.NotMatchConditions))
                {
                    using (IDbContext _db = DbContextFacotry.Create())
                    {
                        var updateDto = new BillAuditUpdateDto()
                        {
                            BillnumberID = retailBillEntity.BillNumberId,
                            BillType = retailBillEntity.BillType,
                            UpdateStatus = TelriDor.Web.Models.Auditing.IfAuditStatus.NoNeedAudit
                        };
                        billAuditingProvider.UpdateBillIfAudit(_db, updateDto);
                    }
                }
            }

            // Reached after a committed save whose verification was neither Error nor
            // WithAuditConfirm.
            return new BillHandleResult()
            {
                BillNumberid = retailBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// 载入指定单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public RetailBillOutputEntity LoadBill(long billNumberID)
        {
            // This initial instance is replaced inside LoadBillDataSoure by the row read from the
            // database.
            RetailBillOutputEntity outputEntity = new RetailBillOutputEntity();
            using (var db = DbContextFacotry.Create())
            {
                // The context is opened and disposed here, so the returned entity is fully loaded
                // before the connection closes.
                outputEntity = LoadBillDataSoure(billNumberID, outputEntity, db);
            }
            return outputEntity;
        }

        /// <summary>
        /// Unlike LoadBill, this uses the connection supplied by the caller and never disposes it.
        /// The caller owns its lifetime and can reuse one connection for many bills.
        /// </summary>
        public RetailBillOutputEntity BacthPrintBill(long billNumberID, IDbContext conn)
        {
            RetailBillOutputEntity outputEntity = new RetailBillOutputEntity();
           
            outputEntity = LoadBillDataSoure(billNumberID, outputEntity, conn);
            
            return outputEntity;
        }

        /// <summary>
        /// Loads the header and then the detail lines with two separate procedure calls on the
        /// given context. The header object returned by the first call becomes the result, and the
        /// passed-in outputEntity is only overwritten.
        /// </summary>
        private RetailBillOutputEntity LoadBillDataSoure(long billNumberID, RetailBillOutputEntity outputEntity, IDbContext db)
        {
            SqlDbParameters cmd_params = new SqlDbParameters();
            cmd_params.Add("@billNumberID", billNumberID);
            // The anonymous object supplies @billNumberID to the procedure. Only the first header
            // row is used, and FirstOrDefault yields null when the bill is not found.
            var index = db.Query<RetailBillOutputEntity>("[Web_Stat_RetailBillIndexDraftQuery]", new { billNumberID = billNumberID }, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
            // A missing header stops the load with a MessageException before the detail query
            // runs.
            if (index == null) throw new MessageException("单据不存在");

            outputEntity = index;
            // Detail rows are materialised into a list and attached to the header. A bill with no
            // lines gets an empty list.
            var details = db.Query<RetailBillOutputDetailEntity>("[Web_Stat_RetailBillDetailDraftQuery]", new { billNumberID = billNumberID }, null, true, null, CommandType.StoredProcedure).ToList();
            outputEntity.Details = details;
            return outputEntity;
        }

        /// <summary>
        /// 载入促销前数据
        /// </summary>
        /// <param name="BeforePromoBillnumberID"></param>
        /// <returns></returns>
        public RetailBillOutputEntity LoadBeforePromoBill(long BeforePromoBillnumberID)
        {
            // The result is whatever the header procedure returns for the pre-promotion bill
            // number, with its details attached.
            RetailBillOutputEntity outputEntity = new RetailBillOutputEntity();
            using (var db = DbContextFacotry.Create())
            {
                SqlDbParameters cmd_params = new SqlDbParameters();
                cmd_params.Add("@billNumberID", BeforePromoBillnumberID);

                // Unlike LoadBillDataSoure, this method has no check for a missing header row
                // after FirstOrDefault.
                var index = db.Query<RetailBillOutputEntity>("[Web_Stat_LoadBeforePromoRetailBillQuery]", new { billNumberID = BeforePromoBillnumberID }, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                outputEntity = index;

                var details = db.Query<RetailBillOutputDetailEntity>("[Web_Stat_LoadBeforePromoRetailBillDetailDraftQuery]", new { billNumberID = BeforePromoBillnumberID }, null, true, null, CommandType.StoredProcedure).ToList();
                outputEntity.Details = details;
            }
            return outputEntity;
        }

        /// <summary>
        /// Runs inside the caller's transaction on IDbContext.
        /// </summary>
        private void SaveCore()
        {
            // The helper and validator are rebuilt here because Pass may call SaveCore with a
            // context different from any earlier one.
            this.BaseUtil = new BaseDomainService(this.IDbContext);
            this.Validator = new RetailBillDomainValidator(this.IDbContext, retailBillEntity);
            // Validation runs before any write, so a rejected bill leaves no rows to roll back.
            Validator.ProcessValidation(true, false);
            // BeforSaveHandle must come before BillIndexSave. A new bill still has BillNumberId -1
            // at this point, so the deduction is skipped; after BillIndexSave it would carry its
            // new positive number.
            this.BeforSaveHandle();
            // BillIndexSave assigns the new bill number. The detail, annex, print, account,
            // quantity and custom-column calls that follow all read it, so it must run before
            // them.
            this.BillIndexSave();
            this.BillDetailDTSave();
            this.BaseUtil.SaveAnnex(retailBillEntity.BillType, retailBillEntity.FileIDList, retailBillEntity.BillNumberId);
            this.BaseUtil.SaveBillSes(retailBillEntity.BillType, retailBillEntity.DzPrintGuid, retailBillEntity.BillNumberId);
            this.BaseUtil.SaveMultAtype(retailBillEntity.MultAType, retailBillEntity.BillNumberId, retailBillEntity.BillType);
            this.BaseUtil.BillDealQTY(false, retailBillEntity.BillNumberId, retailBillEntity.BillType);
            this.BaseUtil.CustomColumnsSave(retailBillEntity.BillNumberId, (int)retailBillEntity.BillType, retailBillEntity.UserDefineIndex, retailBillEntity.UserDefineDetail);

            // With BillCodeCreateTime equal to "0" the code seed is saved at draft time. PassCore
            // saves it at posting time instead when the setting is "2".
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                this.BaseUtil.SaveSeed(retailBillEntity.BillNumberId, retailBillEntity.BillDate, retailBillEntity.BillType, retailBillEntity.BillCode);
            }
            // This check runs after every row is written, inside the transaction. If it throws,
            // the whole save rolls back.
            Validator.ValidateVirtualStockAfterSave();
        }

        /// <summary>
        /// 单据过账
        /// </summary>
        /// <param name="entity"></param>
        public BillHandleResult Pass(RetailBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("RetailBillEntity");
            }

            this.retailBillEntity = entity;
            // The same provider handles the status query, the verification and the status update
            // for this posting.
            var billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>("");

            // This initial value is always overwritten by the query below. It is kept outside the
            // using block because the transaction further down reads it.
            TelriDor.Web.Models.Auditing.IfAuditStatus IfAuto = TelriDor.Web.Models.Auditing.IfAuditStatus.OriginalDraft;
            using (IDbContext _dbcontext = DbContextFacotry.Create())
            {
                var dto = new QueryBillStatusDto() { BillnumberID = retailBillEntity.BillNumberId, BillType = retailBillEntity.BillType };

                IfAuto = billAuditingProvider.QueryBillStatus(_dbcontext, dto);
                retailBillEntity.IfAudit = IfAuto;
                if (IfAuto == TelriDor.Web.Models.Auditing.IfAuditStatus.NoNeedAudit ||
                    IfAuto == TelriDor.Web.Models.Auditing.IfAuditStatus.TurnDown)
                {
                    // As in Save, a rejected bill or one that needed no audit is treated as a
                    // plain draft when the header is written.
                    retailBillEntity.IfAudit = TelriDor.Web.Models.Auditing.IfAuditStatus.OriginalDraft;
                }
                // Only bills under audit or waiting are refused. An AuditedPass bill goes on to be
                // posted, skipping verification.
                if (IfAuto == TelriDor.Web.Models.Auditing.IfAuditStatus.Auditing || IfAuto == TelriDor.Web.Models.Auditing.IfAuditStatus.WaitAudit)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = retailBillEntity.BillNumberId,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", retailBillEntity.BillCode)
                    };
                }
            }
            string okResultMsg = string.Empty;
            // The transactional context is stored in IDbContext so that SaveCore, PassCore and
            // AfterPassHandle all run in one transaction.
            using (IDbContext _dbcontext = IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    // The bill is saved again before posting only when either limit flag is set.
                    // Otherwise the stored draft is posted as it is, and the bill number must
                    // already be valid.
                    if (LimitSetting.LIMIT_RETAIL_BILL || LimitSetting.LIMIT_RETAIL_MODIFY)
                    {
                        this.SaveCore();
                    }

                    // Bills that have already passed audit are posted without running Verify again
                    // and without changing their audit status.
                    if (IfAuto != TelriDor.Web.Models.Auditing.IfAuditStatus.AuditedPass)
                    {
                        var mapCfg = new MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<RetailBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<RetailBillDetailEntity, AuditingReasonDetailsParams>();
                        });
                        var mapper = mapCfg.CreateMapper();
                        var reasonParam = mapper.Map<AuditingReasonParams>(this.retailBillEntity);
                        reasonParam.UserDefineIndex = retailBillEntity.UserDefineIndex;
                        reasonParam.UserDefineDetail = retailBillEntity.UserDefineDetail;

                        var verifyResult = billAuditingProvider.Verify(reasonParam);
                        if (verifyResult.Result(AuditingResult.Error))
                        {
                            // Throwing here, instead of returning, sends control to the catch
                            // below, which rolls back any SaveCore writes before returning the
                            // result.
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = retailBillEntity.BillNumberId,
                                Message = verifyResult.Msg,
                                Type = MsgType.WithError
                            });
                        }
                        else if (verifyResult.Result(AuditingResult.WithAuditConfirm))
                        {
                            // The commit keeps the writes from SaveCore but posts nothing. The
                            // bill stays a draft awaiting the user's audit confirmation.
                            IDbContext.Commit();
                            return new BillHandleResult()
                            {
                                BillNumberid = retailBillEntity.BillNumberId,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData = verifyResult.Msg,
                                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                            };
                        }

                        var updateDto = new BillAuditUpdateDto()
                        {
                            BillnumberID = retailBillEntity.BillNumberId,
                            BillType = retailBillEntity.BillType,
                            UpdateStatus = TelriDor.Web.Models.Auditing.IfAuditStatus.NoNeedAudit
                        };
                        // Unlike in Save, this status update uses the posting transaction, so it
                        // is rolled back if posting fails.
                        billAuditingProvider.UpdateBillIfAudit(IDbContext, updateDto);
                    }

                    // okResultMsg is passed by reference. PassCore may append the procedure's
                    // message and the loyalty-points message to it.
                    this.PassCore(ref okResultMsg);
                    // The after-posting records are written before the commit, so a failure there
                    // also undoes the posting.
                    this.AfterPassHandle();
                    IDbContext.Commit();

                }
                catch (BillHandleResultException ex)
                {
                    Logger.Error(entity.BillCode, ex);
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    Logger.Error(entity.BillCode, ex);
                    IDbContext.Rollback();
                    throw ex;
                }
            }

            // The extra messages follow the success text after a newline. If PassCore added
            // nothing, the message ends with a bare newline.
            return new BillHandleResult()
            {
                BillNumberid = retailBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode) + "\n" + okResultMsg
            };
        }

        /// <summary>
        /// 核心过账处理
        /// </summary>
        private void PassCore(ref string okResultMsg)
        {
            // A new validator is built because SaveCore, which creates one, may not have run in
            // this posting.
            this.Validator = new RetailBillDomainValidator(this.IDbContext, retailBillEntity);
            this.Validator.PassProcessValidation();

            this.BaseUtil = new BaseDomainService(this.IDbContext);

            int returnValue = 0;
            string outputMsg = string.Empty;
            try
            {
                SqlDbParameters cmd_params = new SqlDbParameters();
                // The current session's EID is sent as the poster. @intReturn and @strMsg are
                // output parameters read back after the call.
                cmd_params.Add("@Poster", SessionManager.EID);
                cmd_params.Add("@intBillNumberID", this.retailBillEntity.BillNumberId);
                cmd_params.Add("@intBillType", (int)this.retailBillEntity.BillType);
                cmd_params.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                cmd_params.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                // The posting procedure is enlisted in the open transaction, so its changes commit
                // or roll back with the rest of Pass.
                this.IDbContext.Execute("GP_Post_Retail", cmd_params, IDbContext.Transaction, null, CommandType.StoredProcedure);

                returnValue = cmd_params.Get<int>("@intReturn");
                outputMsg = cmd_params.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any exception from the posting call is reported through
                // BillHandleResultException as a PassError, with the original exception passed
                // along.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }

            // A negative return code means the posting failed. The procedure's own message is used
            // first when it is non-empty; the second call carries the code itself. For example, a
            // return of -3 with an empty message produces the generic text ending in 【-3】.
            if (returnValue < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(outputMsg), outputMsg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", returnValue));
            }

            // Seed saving at posting time applies only when BillCodeCreateTime equals "2". The
            // draft-time case "0" is handled in SaveCore.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                this.BaseUtil.SaveSeed(retailBillEntity.BillNumberId, retailBillEntity.BillDate, retailBillEntity.BillType, retailBillEntity.BillCode);
            }

            // Promotion pricing runs only when no detail line is already marked IfPromotion and
            // the bill has no VIP (VipId <= 0). One promoted line or any VIP bill skips it.
            if (!retailBillEntity.Details.Exists(i => i.IfPromotion) && retailBillEntity.VipId <= 0)
            {
                this.BaseUtil.DealPromotePrice((int)retailBillEntity.BillType, retailBillEntity.BillNumberId, retailBillEntity.BillDate, retailBillEntity.BID, retailBillEntity.DealBID, retailBillEntity.KOutID, retailBillEntity.CID, retailBillEntity.SID, retailBillEntity.EID);
            }

            // For a VIP bill the procedure's message is appended before the points check. For
            // example, okResultMsg "" and outputMsg "x" become "\nx", and CheckVipJF may then add
            // more through the reference.
            if (retailBillEntity.VipId > 0)
            {
                if (outputMsg != "")
                    okResultMsg = okResultMsg + "\n" + outputMsg;
                this.BaseUtil.CheckVipJF(retailBillEntity.VipId, retailBillEntity.MultAType, ref okResultMsg);
            }
        }

        /// <summary>
        /// 调用打折促销校验筛选
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult DoPromoCheckFilter(RetailBillEntity entity)
        {
            try
            {
                this.retailBillEntity = entity;
                // No context is opened here. The validator receives the IDbContext property as it
                // stands when this method is called.
                this.Validator = new RetailBillDomainValidator(this.IDbContext, retailBillEntity);
                this.Validator.DoPromoCheckFilter();

            }
            catch (BillHandleResultException ex)
            {
                Logger.Error(entity.BillCode, ex);
                // Filter failures are returned as results without a rollback. Only unexpected
                // exceptions roll back and are rethrown.
                return ex.HandleResult;
            }
            catch (Exception ex)
            {
                Logger.Error(entity.BillCode, ex);
                IDbContext.Rollback();
                throw ex;
            }

            return new BillHandleResult()
            {
                BillNumberid = retailBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = "验证通过！"
            };
        }

        /// <summary>
        /// 保存促销前的零售单据
        /// </summary>
        /// <param name="entity"></param>
        public BillHandleResult SaveBeforePromoteData(RetailBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            // The pre-promotion copy is written in its own transaction, separate from any Save or
            // Pass.
            using (IDbContext _dbcontext = this.IDbContext = DbContextFacotry.Create())
            {
                this.IDbContext.BeginTransaction();
                try
                {
                    this.retailBillEntity = entity;
                    // The helper is bound to this context so that the custom-column save joins the
                    // same transaction.
                    this.BaseUtil = new BaseDomainService(this.IDbContext);
                    // The header is written first because it sets BeforePromoteBillnumberId, which
                    // the detail and custom-column saves use as their bill number.
                    this.BeforePromoBillIndexSave();
                    this.BeforePromoBillDetailDTSave();
                    this.BaseUtil.CustomColumnsBeforePromoSave(retailBillEntity.BeforePromoteBillnumberId, (int)retailBillEntity.BillType, retailBillEntity.UserDefineIndex, retailBillEntity.UserDefineDetail);
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    Logger.Error(entity.BillCode, ex);
                    this.IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    Logger.Error(entity.BillCode, ex);
                    this.IDbContext.Rollback();
                    throw ex;
                }
                return new BillHandleResult()
                {
                    BillNumberid = retailBillEntity.BillNumberId,
                    Type = MsgType.WithOk,
                    Message = "单据保存成功！",
                    MetaData = retailBillEntity.BeforePromoteBillnumberId
                };
            }
        }

        /// <summary>
        /// 删除促销前单据，主要是删除行数据
        /// </summary>
        /// <param name="beforePromoBillnumberID"></param>
        public void DoDeletePromoBillHis(long beforePromoBillnumberID)
        {
            using (IDbContext _dbcontext = this.DbContextFacotry.Create())
            {
                this.BaseUtil = new BaseDomainService(_dbcontext);
            }
        }

        #region 单据保存

        /// <summary>
        /// 单据头
        /// </summary>
        private void BillIndexSave()
        {
            // The insert branch receives the new bill number from the procedure. The update branch
            // keeps the existing number and only checks the return code.
            if (retailBillEntity.BillNumberId == -1)//新增
            {
                int index = 0;
                try
                {
                    SqlDbParameters cmd_params = new SqlDbParameters();
                    cmd_params.Add("@BillDate", retailBillEntity.BillDate);
                    cmd_params.Add("@BillCode", retailBillEntity.BillCode);
                    cmd_params.Add("@BillType", retailBillEntity.BillType);
                    // The bill counts as multi-account only with more than one entry: two entries
                    // send true, one or none send false.
                    cmd_params.Add("@IfMulAccount", retailBillEntity.MultAType.Count > 1);
                    cmd_params.Add("@AID", retailBillEntity.AID);
                    cmd_params.Add("@BID", retailBillEntity.BID);
                    cmd_params.Add("@DealBID", retailBillEntity.DealBID);
                    cmd_params.Add("@EID", retailBillEntity.EID);
                    cmd_params.Add("@KOutID", retailBillEntity.KOutID);
                    cmd_params.Add("@DID", retailBillEntity.DID);
                    cmd_params.Add("@SID", retailBillEntity.SID);
                    cmd_params.Add("@CID", retailBillEntity.CID);
                    cmd_params.Add("@Rate", retailBillEntity.Rate);
                    cmd_params.Add("@Maker", retailBillEntity.Maker);
                    cmd_params.Add("@TotalMoney", retailBillEntity.TotalMoney);
                    cmd_params.Add("@NTotalMoney", retailBillEntity.NTotalMoney);
                    cmd_params.Add("@DiscountMoney", retailBillEntity.DiscountMoney);
                    cmd_params.Add("@NDiscountMoney", retailBillEntity.NDiscountMoney);
                    cmd_params.Add("@ServiceDiscountMoney", retailBillEntity.ServiceDiscountMoney);
                    cmd_params.Add("@NServiceDiscountMoney", retailBillEntity.NServiceDiscountMoney);
                    cmd_params.Add("@TaxMoney", retailBillEntity.TaxMoney);
                    cmd_params.Add("@NTaxMoney", retailBillEntity.NTaxMoney);
                    cmd_params.Add("@TotalInMoney", retailBillEntity.TotalInMoney);
                    cmd_params.Add("@NTotalInMoney", retailBillEntity.NTotalInMoney);
                    cmd_params.Add("@NChange", retailBillEntity.NChange);
                    cmd_params.Add("@Change", retailBillEntity.Change);
                    cmd_params.Add("@PreferenceMoney", retailBillEntity.PreferenceMoney);
                    cmd_params.Add("@NPreferenceMoney", retailBillEntity.NPreferenceMoney);
                    cmd_params.Add("@TotalQty", retailBillEntity.TotalQty);
                    cmd_params.Add("@Discount", retailBillEntity.Discount);
                    cmd_params.Add("@Tax", retailBillEntity.Tax);
                    cmd_params.Add("@Period", retailBillEntity.Period);
                    cmd_params.Add("@Explain", retailBillEntity.Explain);
                    cmd_params.Add("@Comment", retailBillEntity.Comment);
                    // New headers are always written as drafts. Posting happens separately through
                    // GP_Post_Retail.
                    cmd_params.Add("@Draft", true);
                    // This is the status that Save or Pass set on the entity, with NoNeedAudit and
                    // TurnDown already turned into OriginalDraft.
                    cmd_params.Add("@IfAudit", retailBillEntity.IfAudit);
                    cmd_params.Add("@PrePriceNum", retailBillEntity.PrePriceNum);
                    cmd_params.Add("@IsInvoiceRefer", retailBillEntity.IsInvoiceRefer);
                    cmd_params.Add("@InvoiceMoney", retailBillEntity.InvoiceMoney);
                    cmd_params.Add("@NInvoiceMoney", retailBillEntity.NInvoiceMoney);
                    cmd_params.Add("@IsFromPos", retailBillEntity.IsFromPos);
                    cmd_params.Add("@ImportType", retailBillEntity.ImportType);
                    cmd_params.Add("@ATID", retailBillEntity.ATID);
                    cmd_params.Add("@ARAPACID", retailBillEntity.ARAPACID);
                    cmd_params.Add("@VipCardID", retailBillEntity.VipId);//零售单保存的时候要保存VipCardID

                    cmd_params.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                    this.IDbContext.Execute("Gp_InsertRetailIndex", cmd_params, IDbContext.Transaction, null, CommandType.StoredProcedure);

                    // The output value is the new bill number on success. Negative values are
                    // treated as failure codes below.
                    index = cmd_params.Get<int>("@returnValue");
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    Logger.Error(ex);
                    // SQL Server errors of severity 16 carrying a message are shown to the user as
                    // is. Other SQL errors and any non-SQL exception get the generic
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
                    Logger.Error(ex);
                    BillHandleResultException.ThrowError(true, "系统创建单据索引失败，请确认后重试！");
                }
                if (index < 0)
                {
                    // A negative number is reported with its value. For example, -2 produces the
                    // message ending in " -2".
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", index));
                }
                // From here on, the details, annex, seed and every later step in SaveCore use this
                // new number.
                retailBillEntity.BillNumberId = index;
            }
            else
            {
                int index = 0;
                string Msg = string.Empty;
                try
                {
                    SqlDbParameters cmd_params = new SqlDbParameters();
                    cmd_params.Add("@BillNumberId", retailBillEntity.BillNumberId);
                    cmd_params.Add("@BillDate", retailBillEntity.BillDate);
                    cmd_params.Add("@BillCode", retailBillEntity.BillCode);
                    cmd_params.Add("@BillType", retailBillEntity.BillType);
                    cmd_params.Add("@IfMulAccount", retailBillEntity.MultAType.Count > 1);
                    cmd_params.Add("@AID", retailBillEntity.AID);
                    cmd_params.Add("@BID", retailBillEntity.BID);
                    cmd_params.Add("@DealBID", retailBillEntity.DealBID);
                    cmd_params.Add("@EID", retailBillEntity.EID);
                    cmd_params.Add("@KOutID", retailBillEntity.KOutID);
                    cmd_params.Add("@DID", retailBillEntity.DID);
                    cmd_params.Add("@SID", retailBillEntity.SID);
                    cmd_params.Add("@CID", retailBillEntity.CID);
                    cmd_params.Add("@Rate", retailBillEntity.Rate);
                    // Updates record the current session's EID as the reviser, where inserts send
                    // the bill's Maker. No Draft flag is sent on update.
                    cmd_params.Add("@Reviser", SessionManager.EID);
                    cmd_params.Add("@TotalMoney", retailBillEntity.TotalMoney);
                    cmd_params.Add("@NTotalMoney", retailBillEntity.NTotalMoney);
                    cmd_params.Add("@DiscountMoney", retailBillEntity.DiscountMoney);
                    cmd_params.Add("@NDiscountMoney", retailBillEntity.NDiscountMoney);
                    cmd_params.Add("@ServiceDiscountMoney", retailBillEntity.ServiceDiscountMoney);
                    cmd_params.Add("@NServiceDiscountMoney", retailBillEntity.NServiceDiscountMoney);
                    cmd_params.Add("@TaxMoney", retailBillEntity.TaxMoney);
                    cmd_params.Add("@NTaxMoney", retailBillEntity.NTaxMoney);
                    cmd_params.Add("@TotalInMoney", retailBillEntity.TotalInMoney);
                    cmd_params.Add("@NTotalInMoney", retailBillEntity.NTotalInMoney);
                    cmd_params.Add("@NChange", retailBillEntity.NChange);
                    cmd_params.Add("@Change", retailBillEntity.Change);
                    cmd_params.Add("@PreferenceMoney", retailBillEntity.PreferenceMoney);
                    cmd_params.Add("@NPreferenceMoney", retailBillEntity.NPreferenceMoney);
                    cmd_params.Add("@TotalQty", retailBillEntity.TotalQty);
                    cmd_params.Add("@Discount", retailBillEntity.Discount);
                    cmd_params.Add("@Tax", retailBillEntity.Tax);
                    cmd_params.Add("@Period", retailBillEntity.Period);
                    cmd_params.Add("@Explain", retailBillEntity.Explain);
                    cmd_params.Add("@Comment", retailBillEntity.Comment);
                    cmd_params.Add("@IfAudit", retailBillEntity.IfAudit);
                    cmd_params.Add("@PrePriceNum", retailBillEntity.PrePriceNum);
                    cmd_params.Add("@IsInvoiceRefer", retailBillEntity.IsInvoiceRefer);
                    cmd_params.Add("@InvoiceMoney", retailBillEntity.InvoiceMoney);
                    cmd_params.Add("@NInvoiceMoney", retailBillEntity.NInvoiceMoney);
                    cmd_params.Add("@IsFromPos", retailBillEntity.IsFromPos);
                    cmd_params.Add("@ImportType", retailBillEntity.ImportType);
                    cmd_params.Add("@ATID", retailBillEntity.ATID);
                    cmd_params.Add("@ARAPACID", retailBillEntity.ARAPACID);
                    cmd_params.Add("@VipCardID", retailBillEntity.VipId);//零售单保存的时候要保存VipCardID

                    cmd_params.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
                    cmd_params.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
                    this.IDbContext.Execute("Gp_UpdateRetailIndex", cmd_params, IDbContext.Transaction, null, CommandType.StoredProcedure);

                    index = cmd_params.Get<int>("@intReturn");
                    // The procedure's message is kept for the generic failure text below.
                    Msg = cmd_params.Get<string>("@strMsg");
                }
                catch (System.Data.SqlClient.SqlException ex)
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
                if (index < 0)
                {
                    // A return of -1 gets its own message about an invalid or deleted draft. Any
                    // other negative value falls through to the generic update failure, which
                    // includes the procedure's message.
                    BillHandleResultException.ThrowError((index == -1), "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", Msg));
                }
            }
        }

        /// <summary>
        /// 单据内容
        /// </summary>
        private void BillDetailDTSave()
        {
            // Columns are added in this array's order, so adding, removing or reordering a name
            // changes the shape of the table that Gp_InsertRetailBillDT receives. This list also
            // carries PBUsercodeID, which the pre-promotion list does not.
            string[] detailColumnList = {"BillNumberID","PID","SID","KID","EID","Remarks","ID","TeamNo"
                        ,"IsInputCostPrice","InputCostPrice","GoodsCostOrder","GoodsNumber","ProduceDate","ValidDate"
                        ,"GoodsCostPrice","BackQTY","BackFloatQTY","Costprice","Qty","Price","NPrice","Total"
                        ,"NTotal","Discount","DiscountPrice","NDiscountPrice","DiscountTotal","NDiscountTotal","Tax"
                        ,"TaxPrice","NTaxPrice","TaxTotal","NTaxTotal","TaxMoney","NTaxMoney","UID","MUID","IsBaseUnitID"
                        ,"MQty","MUnitRate","MUnitMsg","MPrice","NMPrice","MDiscountPrice","NMDiscountPrice","MTaxPrice"
                        ,"NMTaxPrice","FloatUID","FloatUnitRate","FloatUnitMsg","FloatQty","CargoID","ItemID","InvoiceQty"
                        ,"InvoiceFloatQty","InvoiceMoney","NInvoiceMoney","IsGift","PosId","IfPromotion","PriceSource"
                        ,"ReferCostPrice","PriceStyle","ShowOrder","ShareFee","Draft"
                        ,"IsIni","RedWord","IsService","PBUsercodeID"};

            // Columns added by name alone are string columns in DataTable, so every value assigned
            // below is stored in its string form.
            DataTable details = new DataTable();
            List<SerialEntity> serial = new List<SerialEntity>();
            List<PromotionEntity> promotion = new List<PromotionEntity>();

            foreach (var item in detailColumnList)
            {
                details.Columns.Add(item);
            }

            foreach (RetailBillDetailEntity item in retailBillEntity.Details)
            {
                // Serial numbers are collected per line and keyed by the bill number and the
                // line's __RowIndex, the same index written to ShowOrder. This is what ties each
                // serial to its row.
                this.BaseUtil.AppendSerialToTable(serial, item.Serial, item.Remarks1, item.Remarks2, retailBillEntity.BillNumberId, item.__RowIndex);
                this.BaseUtil.AppendPromotionToTable(promotion, item.PromotionIDs, retailBillEntity.BillNumberId, item.__RowIndex);

                var row = details.NewRow();
                row["BillNumberID"] = retailBillEntity.BillNumberId;
                row["PID"] = item.PID;
                // A line with SID 0 takes the header's SID. For example, header SID 7 with line
                // SID 0 sends 7, while line SID 3 sends 3.
                row["SID"] = item.SID == 0 ? retailBillEntity.SID : item.SID;
                row["KID"] = item.KID;
                row["EID"] = item.EID;
                row["Remarks"] = item.Remarks;
                row["ID"] = item.ID;
                row["TeamNo"] = item.TeamNo;
                row["IsInputCostPrice"] = item.IsInputCostPrice;
                row["InputCostPrice"] = item.InputCostPrice;
                row["GoodsCostOrder"] = item.GoodsCostOrder;
                row["GoodsNumber"] = item.GoodsNumber;
                row["ProduceDate"] = item.ProduceDate;
                row["ValidDate"] = item.ValidDate;
                // The line's own GoodsCostPrice is sent only when Costing is 3, or when Costing is
                // 4 and the line's CostingMethod is 3. In every other case -1 is sent.
                if (UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && item.CostingMethod == 3))
                {
                    row["GoodsCostPrice"] = item.GoodsCostPrice;
                }
                else
                {
                    row["GoodsCostPrice"] = -1m;
                }
                row["BackQTY"] = item.BackQTY;
                row["BackFloatQTY"] = item.BackFloatQTY;
                row["Costprice"] = item.Costprice;
                row["Qty"] = item.Qty;
                row["Price"] = item.Price;
                row["NPrice"] = item.NPrice;
                row["Total"] = item.Total;
                row["NTotal"] = item.NTotal;
                row["Discount"] = item.Discount;
                row["DiscountPrice"] = item.DiscountPrice;
                row["NDiscountPrice"] = item.NDiscountPrice;
                row["DiscountTotal"] = item.DiscountTotal;
                row["NDiscountTotal"] = item.NDiscountTotal;
                row["Tax"] = item.Tax;
                row["TaxPrice"] = item.TaxPrice;
                row["NTaxPrice"] = item.NTaxPrice;
                row["TaxTotal"] = item.TaxTotal;
                row["NTaxTotal"] = item.NTaxTotal;
                row["TaxMoney"] = item.TaxMoney;
                row["NTaxMoney"] = item.NTaxMoney;
                row["UID"] = item.UID;
                row["MUID"] = item.MUID;
                // Sends 1 when the line's MUID equals its UID, otherwise 0.
                row["IsBaseUnitID"] = item.MUID == item.UID ? 1 : 0;
                row["MQty"] = item.MQty;
                row["MUnitRate"] = item.MUnitRate;
                row["MUnitMsg"] = item.MUnitMsg;
                row["MPrice"] = item.MPrice;
                row["NMPrice"] = item.NMPrice;
                row["MDiscountPrice"] = item.MDiscountPrice;
                row["NMDiscountPrice"] = item.NMDiscountPrice;
                row["MTaxPrice"] = item.MTaxPrice;
                row["NMTaxPrice"] = item.NMTaxPrice;
                row["FloatUID"] = item.FloatUID;
                row["FloatUnitRate"] = item.FloatUnitRate;
                row["FloatUnitMsg"] = item.FloatUnitMsg;
                row["FloatQty"] = item.FloatQty;
                row["CargoID"] = item.CargoID;
                row["ItemID"] = item.ItemID;
                row["InvoiceQty"] = item.InvoiceQty;
                row["InvoiceFloatQty"] = item.InvoiceFloatQty;
                row["InvoiceMoney"] = item.InvoiceMoney;
                row["NInvoiceMoney"] = item.NInvoiceMoney;
                row["IsGift"] = item.IsGift ? 1 : 0;
                row["PosId"] = item.PosId;
                row["IfPromotion"] = item.IfPromotion;
                row["PriceSource"] = item.PriceSource;
                row["ReferCostPrice"] = item.ReferCostPrice;
                row["PriceStyle"] = item.PriceStyle;
                row["ShowOrder"] = item.__RowIndex;
                row["ShareFee"] = item.ShareFee;
                // Unlike the pre-promotion copy, which takes Draft from each line, every line here
                // takes Draft from the header.
                row["Draft"] = retailBillEntity.Draft;
                row["IsIni"] = item.IsIni;
                row["RedWord"] = item.RedWord;
                row["IsService"] = item.IsService;
                row["PBUsercodeID"] = item.PBUsercodeID;
                details.Rows.Add(row);
            }
            try
            {
                SqlDbParameters cmd_params = new SqlDbParameters();
                // Details and serials go to the procedure in one call inside the save transaction,
                // so either all lines are written or the transaction rolls back.
                cmd_params.Add("@details", details);
                cmd_params.Add("@Serials",serial.ToDataTable());
                this.IDbContext.Execute("Gp_InsertRetailBillDT", cmd_params, IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                Logger.Error(ex);
                // Error handling follows the header save: a severity 16 SQL message is shown as
                // is, and everything else gets the generic detail-creation message.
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

        /// <summary>
        /// Save促销前单据
        /// </summary>
        private void BeforePromoBillIndexSave()
        {

            int index = 0;
            try
            {
                // An unsaved sale bill (-1) is sent as 0. The entity itself is changed, so
                // SaveBeforePromoteData reports 0 as the sale bill number afterwards.
                if (retailBillEntity.BillNumberId == -1) retailBillEntity.BillNumberId = 0;
                SqlDbParameters cmd_params = new SqlDbParameters();
                cmd_params.Add("@BillCode", retailBillEntity.BillCode);
                cmd_params.Add("@BillType", retailBillEntity.BillType);
                cmd_params.Add("@SaleBillnumberId", retailBillEntity.BillNumberId);
                cmd_params.Add("@returnValue", 0, DbType.Int32, ParameterDirection.Output);
                this.IDbContext.Execute("Gp_InsertBeforePromoRetailIndex", cmd_params, IDbContext.Transaction, null, CommandType.StoredProcedure);

                // The output value is the new pre-promotion bill number. Negative values fail
                // below.
                index = cmd_params.Get<int>("@returnValue");
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                Logger.Error(ex);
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
            if (index < 0)
            {
                BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", index));
            }
            // Stored on the entity so that the detail and custom-column saves write under this
            // number rather than the sale bill number.
            retailBillEntity.BeforePromoteBillnumberId = index;
        }

        /// <summary>
        /// Save前促销前单据明细
        /// </summary>
        private void BeforePromoBillDetailDTSave()
        {
            // Same columns as the sale detail table minus PBUsercodeID. Keep the order aligned
            // with what Gp_InsertBeforePromoRetailBillDT reads.
            string[] detailColumnList = {"BillNumberID","PID","SID","KID","EID","Remarks","ID","TeamNo"
                        ,"IsInputCostPrice","InputCostPrice","GoodsCostOrder","GoodsNumber","ProduceDate","ValidDate"
                        ,"GoodsCostPrice","BackQTY","BackFloatQTY","Costprice","Qty","Price","NPrice","Total"
                        ,"NTotal","Discount","DiscountPrice","NDiscountPrice","DiscountTotal","NDiscountTotal","Tax"
                        ,"TaxPrice","NTaxPrice","TaxTotal","NTaxTotal","TaxMoney","NTaxMoney","UID","MUID","IsBaseUnitID"
                        ,"MQty","MUnitRate","MUnitMsg","MPrice","NMPrice","MDiscountPrice","NMDiscountPrice","MTaxPrice"
                        ,"NMTaxPrice","FloatUID","FloatUnitRate","FloatUnitMsg","FloatQty","CargoID","ItemID","InvoiceQty"
                        ,"InvoiceFloatQty","InvoiceMoney","NInvoiceMoney","IsGift","PosId","IfPromotion","PriceSource"
                        ,"ReferCostPrice","PriceStyle","ShowOrder","ShareFee","Draft"
                        ,"IsIni","RedWord","IsService"};

            DataTable details = new DataTable();
            List<SerialEntity> serial = new List<SerialEntity>();
            List<PromotionEntity> promotion = new List<PromotionEntity>();
            foreach (var item in detailColumnList)
            {
                details.Columns.Add(item);
            }

            foreach (RetailBillDetailEntity item in retailBillEntity.Details)
            {
                // Serials are keyed by the pre-promotion bill number. No promotion rows are
                // collected for this copy.
                this.BaseUtil.AppendSerialToTable(serial, item.Serial, item.Remarks1, item.Remarks2, retailBillEntity.BeforePromoteBillnumberId, item.__RowIndex);

                var row = details.NewRow();
                row["BillNumberID"] = retailBillEntity.BeforePromoteBillnumberId;
                row["PID"] = item.PID;
                // Unlike the sale detail save, the line's SID is written as it is, with no
                // fallback to the header SID.
                row["SID"] = item.SID;
                row["KID"] = item.KID;
                row["EID"] = item.EID;
                row["Remarks"] = item.Remarks;
                row["ID"] = item.ID;
                row["TeamNo"] = item.TeamNo;
                row["IsInputCostPrice"] = item.IsInputCostPrice;
                row["InputCostPrice"] = item.InputCostPrice;
                row["GoodsCostOrder"] = item.GoodsCostOrder;
                row["GoodsNumber"] = item.GoodsNumber;
                row["ProduceDate"] = item.ProduceDate;
                row["ValidDate"] = item.ValidDate;
                // The cost price is copied without the Costing-setting rule applied in
                // BillDetailDTSave.
                row["GoodsCostPrice"] = item.GoodsCostPrice;
                row["BackQTY"] = item.BackQTY;
                row["BackFloatQTY"] = item.BackFloatQTY;
                row["Costprice"] = item.Costprice;
                row["Qty"] = item.Qty;
                row["Price"] = item.Price;
                row["NPrice"] = item.NPrice;
                row["Total"] = item.Total;
                row["NTotal"] = item.NTotal;
                row["Discount"] = item.Discount;
                row["DiscountPrice"] = item.DiscountPrice;
                row["NDiscountPrice"] = item.NDiscountPrice;
                row["DiscountTotal"] = item.DiscountTotal;
                row["NDiscountTotal"] = item.NDiscountTotal;
                row["Tax"] = item.Tax;
                row["TaxPrice"] = item.TaxPrice;
                row["NTaxPrice"] = item.NTaxPrice;
                row["TaxTotal"] = item.TaxTotal;
                row["NTaxTotal"] = item.NTaxTotal;
                row["TaxMoney"] = item.TaxMoney;
                row["NTaxMoney"] = item.NTaxMoney;
                row["UID"] = item.UID;
                row["MUID"] = item.MUID;
                row["IsBaseUnitID"] = item.MUID == item.UID ? 1 : 0;
                row["MQty"] = item.MQty;
                row["MUnitRate"] = item.MUnitRate;
                row["MUnitMsg"] = item.MUnitMsg;
                row["MPrice"] = item.MPrice;
                row["NMPrice"] = item.NMPrice;
                row["MDiscountPrice"] = item.MDiscountPrice;
                row["NMDiscountPrice"] = item.NMDiscountPrice;
                row["MTaxPrice"] = item.MTaxPrice;
                row["NMTaxPrice"] = item.NMTaxPrice;
                row["FloatUID"] = item.FloatUID;
                row["FloatUnitRate"] = item.FloatUnitRate;
                row["FloatUnitMsg"] = item.FloatUnitMsg;
                row["FloatQty"] = item.FloatQty;
                row["CargoID"] = item.CargoID;
                row["ItemID"] = item.ItemID;
                row["InvoiceQty"] = item.InvoiceQty;
                row["InvoiceFloatQty"] = item.InvoiceFloatQty;
                row["InvoiceMoney"] = item.InvoiceMoney;
                row["NInvoiceMoney"] = item.NInvoiceMoney;
                row["IsGift"] = item.IsGift ? 1 : 0;
                row["PosId"] = item.PosId;
                row["IfPromotion"] = item.IfPromotion;
                row["PriceSource"] = item.PriceSource;
                row["ReferCostPrice"] = item.ReferCostPrice;
                row["PriceStyle"] = item.PriceStyle;
                row["ShowOrder"] = item.__RowIndex;
                row["ShareFee"] = item.ShareFee;
                // Draft comes from each line here, not from the header.
                row["Draft"] = item.Draft;
                row["IsIni"] = item.IsIni;
                row["RedWord"] = item.RedWord;
                row["IsService"] = item.IsService;
                details.Rows.Add(row);
            }
            try
            {
                SqlDbParameters cmd_params = new SqlDbParameters();
                cmd_params.Add("@details", details);
                cmd_params.Add("@Serials", serial.ToDataTable());
                this.IDbContext.Execute("Gp_InsertBeforePromoRetailBillDT", cmd_params, IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                Logger.Error(ex);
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

        /// <summary>
        /// 过账后的后置操作
        /// </summary>
        private void AfterPassHandle()
        {
            // Runs inside the posting transaction on IDbContext, so its records commit or roll
            // back together with the posting.
            var appService = new BtypeRecordAppService();
            appService.BtypeRecordByPid(retailBillEntity.BillNumberId, retailBillEntity.BillType, retailBillEntity.BillDate, null, false, this.IDbContext);
        }



        /// <summary>
        /// 保存前后置操作
        /// </summary>
        private void BeforSaveHandle()
        {
            //合同单位消化金额扣减
            if (retailBillEntity.BillNumberId > 0)
            {
                // Only bills that already have a positive number, meaning a re-save of a stored
                // draft, go through the deduction. Each line is projected with its ID, PID, Price,
                // Qty and DiscountTotal (as DiscountMoney), alongside the header's DealBID.
                var appService = new BtypeRecordAppService();
                appService.BtypeRecordByPidDeduction(retailBillEntity.BillNumberId, retailBillEntity.BillType, retailBillEntity.BillDate,
                    retailBillEntity.Details.Select(a => new BtypeRemenberByPidDto()
                    {
                        BillID = a.ID,
                        DealBID = retailBillEntity.DealBID,
                        DiscountMoney = a.DiscountTotal,
                        PID = a.PID,
                        Price = a.Price,
                        Qty = a.Qty
                    }).ToList(), false, this.IDbContext);
            }
        }
        #endregion
    }
}
