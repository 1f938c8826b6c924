/*
 * Saves, posts, loads and imports buy-back bills against the database, combining audit-status
 * checks, validation and stored-procedure calls inside transactions. Save and Pass first read the
 * bill's audit status through a short-lived context. They then open a transaction, assign it to
 * the IDbContext property and run SaveCore, which writes the index row, detail rows, attachments,
 * accounts, quantities, custom columns, code seed, promotion prices and stock check; Pass also
 * runs PassCore to post the bill. The public entry points place the bill in buyBackBillEntity and
 * the context in IDbContext before any private step runs, because SaveCore, PassCore,
 * BillIndexSave and BillDetailDTSave read the bill and context from those two properties. Failures
 * carried as BillHandleResultException become returned results, while other exceptions propagate;
 * AllModifySave, ImportBill and BatchAutoGenerateData work inside a context the caller supplies.
 */
using Galbenia;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Caches;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Validation;
using TelriDor.Web.CoreModules.Core.Buy.BuyBackBill.Validation;
using TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain;
using TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Validation;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.Logger;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyBackBill.Domain
{
    /// <summary>
    /// Keeps its working state in properties rather than parameters, so an instance handles one
    /// bill at a time: every save, post, import or write-back entry point overwrites
    /// buyBackBillEntity before doing work, and the private steps read whatever was last stored
    /// there.
    /// </summary>
    public class BuyBackBillDomainService : IBuyBackBillDomainService, ITransientDependency
    {

        /// <summary>
        /// Context used by the private save and post steps. Save and Pass assign a new one inside a
        /// using block, while ImportBill, AllModifySave and BatchAutoGenerateData assign the
        /// caller's. After Save or Pass return, the property still references the context the using
        /// block has disposed, so private steps must not run again until it is reassigned.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// Bill being processed. BillIndexSave writes a newly assigned BillNumberID back into it,
        /// so every later step and every returned result sees the real number rather than -1.
        /// </summary>
        protected BuyBackBillEntity buyBackBillEntity { get; set; }

        /// <summary>
        /// 数据库连接工厂
        /// </summary>
        protected IDbContextFactory DbContextFacotry
        {
            // Set only in the constructor. Each Create call yields a separate context, used both
            // for the transaction and for the short status reads done outside it.
            get;
        }
        /// <summary>
        /// Recreated by SaveCore and PassCore over the current IDbContext, so the helper calls it
        /// makes share the open transaction.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// Called after posting, and by BatchAutoGenerateData, to write request-bill details from
        /// this bill on the same context.
        /// </summary>
        protected IBuyRequestBillDomainService _ibuyRequestBillDomainService { get; set; }
        /// <summary>
        /// Called after the request-bill write-back to write purchase data for this bill number and
        /// type.
        /// </summary>
        protected IAskPriceBillDomainService _iaskPriceBillDomainService { get; set; }
        private MultipleAccountAsBillService multAccountAsBillService = null;
        /// <summary>
        /// Recreated at the start of each SaveCore and PassCore call with the current context and
        /// bill; the CheckVirtualStock call at the end of SaveCore uses the instance created at its
        /// start.
        /// </summary>
        protected IBuyBackBillDomainValidator Validator { get; set; }
        /// <summary>
        /// Defaults to the shared log from IocInstance and can be replaced. BillIndexSave and
        /// BillDetailDTSave write database exceptions to it before turning them into bill results.
        /// </summary>
        public ILogger Logger { get; set; } = TelriDor.Web.FrameWorks.IocInstance.Log;
        public BuyBackBillDomainService(
            IDbContextFactory dbContextFacotry,
            MultipleAccountAsBillService _multAccountAsBillService,
            IBuyRequestBillDomainService buyRequestBillDomainService,
            IAskPriceBillDomainService askPriceBillDomainService)
        {
            // The factory is the only source of contexts for Save, Pass, LoadBill and
            // LoadBatchBill.
            this.DbContextFacotry = dbContextFacotry;
            multAccountAsBillService = _multAccountAsBillService;
            this._ibuyRequestBillDomainService = buyRequestBillDomainService;
            this._iaskPriceBillDomainService = askPriceBillDomainService;
        }

        /// <summary>
        /// 编辑保存回写
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(BuyBackBillEntity entity)
        {
            // Saves the bill as a draft and then runs audit verification. Non-initial bills in
            // waiting, auditing or passed status are refused before any write. Otherwise SaveCore
            // runs in one transaction, and a BillHandleResultException thrown there becomes the
            // returned result after rollback. Verification runs only after the commit, so its
            // outcome is reported while the saved draft stays in the database.
            if (entity == null) { throw new NullReferenceException("entity"); }
            this.buyBackBillEntity = entity;
            var billAudit = IocInstance.Resolve<IBillAuditingProvider>();
            // Default for initial bills, which skip the status lookup below. BillIndexSave writes
            // this value as @IfAudit, so whatever is set here reaches the index row.
            this.buyBackBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
            // Initial bills bypass both this audit-status gate and the verification that follows
            // the transaction.
            if (!this.buyBackBillEntity.IsIni)
            {
                // Status is read through its own context, which is disposed before the save
                // transaction opens.
                using (var db = DbContextFacotry.Create())
                {
                    var search = new QueryBillStatusDto()
                    {
                        BillnumberID = this.buyBackBillEntity.BillNumberID,
                        BillType = this.buyBackBillEntity.BillType
                    };
                    IfAuditStatus status = billAudit.QueryBillStatus(db, search);
                    this.buyBackBillEntity.IfAudit = status;
                    // A turned-down bill is saved back as an original draft, so editing a rejected
                    // bill resets it; any other status keeps the value just read.
                    if (status == IfAuditStatus.OriginalDraft || status == IfAuditStatus.TurnDown)
                    {
                        this.buyBackBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                    }
                    // Waiting and in-audit bills are locked. Returning here leaves the database
                    // untouched because nothing has been written yet.
                    if (status == IfAuditStatus.WaitAudit || status == IfAuditStatus.Auditing)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = this.buyBackBillEntity.BillNumberID,
                            Type = MsgType.WithError,
                            Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", this.buyBackBillEntity.BillCode),
                        };
                    }
                    // A passed bill cannot be saved again; Pass handles this status differently.
                    if (status == IfAuditStatus.AuditedPass)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = this.buyBackBillEntity.BillNumberID,
                            Type = MsgType.WithError,
                            Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", this.buyBackBillEntity.BillCode),
                        };
                    }
                }
            }
            // The transaction covers every write SaveCore makes; the using block disposes the
            // context after commit or rollback.
            using (this.IDbContext = DbContextFacotry.Create())
            {
                this.IDbContext.BeginTransaction();
                try
                {
                    this.SaveCore();
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException result)
                {
                    // Validation and procedure failures arrive as BillHandleResultException.
                    // Rolling back discards any index and detail rows already written, and the
                    // result the exception carries is returned to the caller.
                    this.IDbContext.Rollback();
                    return result.HandleResult;
                }
                catch
                {
                    // Any other exception is rolled back and rethrown unchanged.
                    this.IDbContext.Rollback();
                    throw;
                }
            }
            // Only non-initial bills go through audit verification.
            if (!this.buyBackBillEntity.IsIni)
            {
                // The mapping configuration is built on every call. It maps the bill and its
                // detail type to the audit parameter types by AutoMapper's name-matching
                // convention, and the user-defined index and detail values are copied by hand
                // afterwards.
                var mapperConfig = new AutoMapper.MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<BuyBackBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<BuyBackBillDetailEntity, AuditingReasonDetailsParams>();
                });
                var auditVerifyParam = mapperConfig.CreateMapper().Map<AuditingReasonParams>(this.buyBackBillEntity);
                auditVerifyParam.UserDefineIndex = this.buyBackBillEntity.UserDefineIndex;
                auditVerifyParam.UserDefineDetail = this.buyBackBillEntity.UserDefineDetail;
                // Verify checks the saved bill against the configured audit conditions. The result
                // is tested for Error first, then WithAuditConfirm, then Success.
                AuditingVerifyResult resultVr = billAudit.Verify(auditVerifyParam);
                if (resultVr.Result(AuditingResult.Error))
                {
                    // The draft is already committed at this point, so this Error result carries
                    // the verifier's message while the bill stays saved.
                    return new BillHandleResult()
                    {
                        BillNumberid = this.buyBackBillEntity.BillNumberID,
                        State = BillHandleState.Error,
                        Type = MsgType.WithError,
                        Message = resultVr.Msg
                    };
                }
                else
                {
                    // WithAuditConfirm returns a success state with the verifier's message in
                    // MetaData and leaves the stored audit status as it was saved.
                    if (resultVr.Result(AuditingResult.WithAuditConfirm))//不需要处理
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = this.buyBackBillEntity.BillNumberID,
                            State = BillHandleState.Success,
                            Type = MsgType.WithAuditConfirm,
                            MetaData = resultVr.Msg,
                            Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                        };
                    }
                    // On Success the stored audit status is set back to original draft.
                    if (resultVr.Result(AuditingResult.Success) || resultVr.Result(AuditingResult.Success))//校验通过,要审核 或者没有定义审核条件
                    {
                        // The status update runs through a fresh context after the save
                        // transaction has ended, so it is not part of that transaction.
                        using (var db = DbContextFacotry.Create())
                        {
                            BillAuditUpdateDto updateDto = new BillAuditUpdateDto()
                            {
                                BillnumberID = this.buyBackBillEntity.BillNumberID,
                                BillType = this.buyBackBillEntity.BillType,
                                UpdateStatus = IfAuditStatus.OriginalDraft
                            };
                            billAudit.UpdateBillIfAudit(db, updateDto);
                        }
                    }
                }
            }
            // Reached when the bill is initial, or when verification returned neither Error nor
            // WithAuditConfirm.
            return new BillHandleResult()
            {
                BillNumberid = this.buyBackBillEntity.BillNumberID,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// 单据过账 批量服调用
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Pass(BuyBackBillEntity entity)
        {
            // Posts the bill. The audit status is read first: waiting or in-audit bills are
            // refused, while an already passed bill skips verification. Then, in one transaction,
            // the bill is optionally re-saved, verified, posted by PassCore and written back to
            // the request-bill and ask-price services. The transaction is committed only after all
            // of these succeed.
            if (entity == null) { throw new NullReferenceException("entity"); }
            this.buyBackBillEntity = entity;
            // Holds the status read below; it later decides whether verification runs.
            IfAuditStatus isFinished = IfAuditStatus.OriginalDraft;
            var billAudit = IocInstance.Resolve<IBillAuditingProvider>();
            using (var db = DbContextFacotry.Create())
            {
                var search = new QueryBillStatusDto()
                {
                    BillnumberID = this.buyBackBillEntity.BillNumberID,
                    BillType = this.buyBackBillEntity.BillType
                };
                // Read through a separate context that is closed before the posting transaction
                // opens.
                isFinished = billAudit.QueryBillStatus(db, search);
                this.buyBackBillEntity.IfAudit = isFinished;
                // As in Save, a turned-down bill is treated as an original draft.
                if (isFinished == IfAuditStatus.OriginalDraft || isFinished == IfAuditStatus.TurnDown)
                {
                    this.buyBackBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                }
                // Unlike Save, AuditedPass is not refused here; it is used below to skip
                // verification and post directly.
                if (isFinished == IfAuditStatus.WaitAudit || isFinished == IfAuditStatus.Auditing)
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = this.buyBackBillEntity.BillNumberID,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", this.buyBackBillEntity.BillCode),
                    };
                }
            }
            // Everything from the optional re-save to both write-backs runs on this one
            // transaction.
            using (this.IDbContext = DbContextFacotry.Create())
            {
                this.IDbContext.BeginTransaction();
                try
                {
                    // The bill is re-saved before posting only when either limit setting is on;
                    // otherwise PassCore posts the draft already stored under BillNumberID.
                    if (Web.Config.LimitSetting.LIMIT_BUY_BACK_BILL || Web.Config.LimitSetting.LIMIT_BUY_BACK_MODIFY)
                    {
                        this.SaveCore();
                    }
                    // Verification runs inside the transaction here, unlike in Save, so an Error
                    // result rolls back any re-save done above.
                    if (isFinished != IfAuditStatus.AuditedPass)
                    {
                        var mapperConfig = new AutoMapper.MapperConfiguration(configExpression =>
                        {
                            configExpression.CreateMap<BuyBackBillEntity, AuditingReasonParams>();
                            configExpression.CreateMap<BuyBackBillDetailEntity, AuditingReasonDetailsParams>();
                        });
                        var auditVerifyParam = mapperConfig.CreateMapper().Map<AuditingReasonParams>(this.buyBackBillEntity);
                        auditVerifyParam.UserDefineIndex = this.buyBackBillEntity.UserDefineIndex;
                        auditVerifyParam.UserDefineDetail = this.buyBackBillEntity.UserDefineDetail;
                        AuditingVerifyResult resultVr = billAudit.Verify(auditVerifyParam);
                        if (resultVr.Result(AuditingResult.Error))
                        {
                            // Thrown rather than returned, so the catch below rolls back the
                            // transaction and then returns the carried result.
                            throw new BillHandleResultException(new BillHandleResult()
                            {
                                BillNumberid = this.buyBackBillEntity.BillNumberID,
                                Message = resultVr.Msg,
                                Type = MsgType.WithError
                            });
                        }
                        else
                        {
                            // WithAuditConfirm commits the work done so far, including any
                            // re-save, and returns before PassCore, so the bill ends up saved but
                            // not posted.
                            if (resultVr.Result(AuditingResult.WithAuditConfirm))
                            {
                                this.IDbContext.Commit();
                                return new BillHandleResult()
                                {
                                    BillNumberid = this.buyBackBillEntity.BillNumberID,
                                    State = BillHandleState.Success,
                                    Type = MsgType.WithAuditConfirm,
                                    MetaData = resultVr.Msg,
                                    Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                                };
                            }
                            // For any other verification result the audit status is reset to
                            // original draft through the transaction's own context, so the reset
                            // is undone along with the posting if a later step fails.
                            BillAuditUpdateDto updateDto = new BillAuditUpdateDto()
                            {
                                BillnumberID = this.buyBackBillEntity.BillNumberID,
                                BillType = this.buyBackBillEntity.BillType,
                                UpdateStatus = IfAuditStatus.OriginalDraft
                            };
                            billAudit.UpdateBillIfAudit(this.IDbContext, updateDto);
                        }
                    }
                    // Order matters: the bill is posted first, then the request-bill details and
                    // purchase data are written from it, all on the same transaction before the
                    // single commit.
                    this.PassCore();
                    this._ibuyRequestBillDomainService.WriteDetail(this.IDbContext, this.buyBackBillEntity);
                    this._iaskPriceBillDomainService.WriteBuyData(this.IDbContext, this.buyBackBillEntity.BillNumberID, this.buyBackBillEntity.BillType);
                    this.IDbContext.Commit();
                }
                catch (BillHandleResultException result)
                {
                    // A failed posting or write-back rolls back the whole transaction, including
                    // any re-save and status reset.
                    this.IDbContext.Rollback();
                    return result.HandleResult;
                }
                catch
                {
                    this.IDbContext.Rollback();
                    throw;
                }
            }
            // Reached after the commit, once posting and both write-backs have succeeded.
            return new BillHandleResult()
            {
                BillNumberid = this.buyBackBillEntity.BillNumberID,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode),
            };
        }

        /// <summary>
        /// Loads a bill with its details through a context it creates and disposes.
        /// </summary>
        public BuyBackBillOutputEntity LoadBill(long billNumberID)
        {
            BuyBackBillOutputEntity entity = new BuyBackBillOutputEntity();
            using (var db = DbContextFacotry.Create())
            {
                entity = LoadBillDataSoure(billNumberID, entity, db);
            }
            return entity;
        }
        /// <summary>
        /// Same load as LoadBill, but through the caller's context, which this method does not
        /// dispose.
        /// </summary>
        public BuyBackBillOutputEntity BacthPrintBill(long billNumberID, IDbContext db)
        {
            BuyBackBillOutputEntity entity = new BuyBackBillOutputEntity();
            entity = LoadBillDataSoure(billNumberID, entity, db);
            return entity;
        }
        /// <summary>
        /// Queries the draft index row, then the detail rows, by stored procedure. The returned
        /// object is the queried index row with Details set to the detail list. A missing index row
        /// raises MessageException before the detail query runs.
        /// </summary>
        private BuyBackBillOutputEntity LoadBillDataSoure(long billNumberID, BuyBackBillOutputEntity outputEntity, IDbContext db)
        {
            var proParam = new SqlDbParameters();
            proParam.Add("@billNumberID", billNumberID);
            //获取单据草稿
            BuyBackBillOutputEntity entity = db.Query<BuyBackBillOutputEntity>("[Web_Stat_BuyBillIndexDraftQuery]", new { billNumberID = billNumberID }, commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();
            if (entity == null) throw new MessageException("单据不存在");
            outputEntity = entity;
            // Details come from the detail procedure under the same billNumberID; an empty list is
            // stored when it returns no rows.
            var list = db.Query<BuyBackBillDetailOutputEntity>("[Web_Stat_BuyBackBillDetailDraftQuery]", new { billNumberID = billNumberID }, commandType: System.Data.CommandType.StoredProcedure).ToList();
            outputEntity.Details = list;
            return outputEntity;
        }
        /// <summary>
        /// Saves one imported bill inside the caller's context, beginning a transaction only if
        /// none is open. The bill is tagged with ImportType -989, so SaveCore skips the virtual
        /// stock check; its audit state is then updated and an operation log entry recorded. On a
        /// BillHandleResultException the open transaction is rolled back and an error result
        /// returned; other exceptions leave the transaction to the caller.
        /// </summary>
        public ResultInfo ImportBill(IDbContext dbContext, BuyBackBillEntity entity)
        {
            ResultInfo result = new ResultInfo();
            this.IDbContext = dbContext;
            if (!dbContext.HasBeginTransaction()) dbContext.BeginTransaction();
            if (entity == null) { throw new NullReferenceException("entity"); }
            try
            {
                // -989 is the value SaveCore tests before the stock check, and BillIndexSave also
                // writes it to the index as @importtype.
                entity.ImportType = -989;
                this.buyBackBillEntity = entity;
                this.SaveCore();
                //更新单据审核状态
                this.UpdateBillAuditState(dbContext, this.buyBackBillEntity);
                // Logged as an Add operation with draft true, using the number assigned during the
                // save.
                RecordBillOperationLog(this.buyBackBillEntity.BillNumberID, (int)this.buyBackBillEntity.BillType,
                    entity.BillCode, entity.BillDate, this.buyBackBillEntity.DealBID, this.buyBackBillEntity.BID,
                    this.buyBackBillEntity.EID, this.buyBackBillEntity.DID, this.buyBackBillEntity.NTotalMoney,
                    TelriDor.Web.Logger.BillOperationLog.BillOperationType.Add, true);
                result.Success("");
                // Commits whenever a transaction is open, including one the caller had begun
                // before calling.
                if (dbContext.HasBeginTransaction()) dbContext.Commit();
                return result;
            }
            catch (BillHandleResultException handleresult)
            {
                string msg = handleresult.HandleResult.Message;
                // Messages containing the prompt about generating a new bill code are replaced by
                // a fixed duplicate-code import failure message; all other messages are returned
                // unchanged.
                if (msg.IndexOf("是否由系统自动生成新的单据编号？") > -1)
                {
                    msg = "单据编号重复，导入失败！";
                }
                if (dbContext.HasBeginTransaction()) dbContext.Rollback();
                result.Error(msg);
                return result;
            }
        }

        /// <summary>
        /// Writes one bill-operation log entry when a logger named BillOperationLogExecute is
        /// registered and its IsWrite check passes; otherwise nothing is written. The operator
        /// comes from SessionManager.EID and the address from GetIP, so both reflect the current
        /// session and request.
        /// </summary>
        public void RecordBillOperationLog(long BillNumberID, int BillType, string BillCode, string BillDate, int dealbid, int bid, int eid, int did, decimal ntotalmoney, TelriDor.Web.Logger.BillOperationLog.BillOperationType type, bool draft)
        {
            // Resolved on every call, so registering or removing the named logger changes
            // behaviour without touching this class.
            ILoggerAction logger = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
            if (logger != null && logger.IsWrite("BillOperationLogExecute"))
            {
                var hash = new HashObject();
                hash.Add("billnumberid", BillNumberID);
                hash.Add("billtype", BillType);
                hash.Add("billcode", BillCode);
                hash.Add("billdate", BillDate);
                hash.Add("dealbid", dealbid);
                hash.Add("bid", bid);
                hash.Add("eid", eid);
                hash.Add("did", did);
                hash.Add("ntotalmoney", ntotalmoney);
                hash.Add("operationtype", type);
                hash.Add("operateeid", SessionManager.EID);
                hash.Add("draft", draft);
                hash.Add("ip", GetIP());
                LogWrite.BillOperation(hash);
            }
        }
        /// <summary>
        /// 获取客户端IP
        /// </summary>
        /// <returns></returns>
        private string GetIP()
        {
            // Picks the client address from the forwarded-for header, then REMOTE_ADDR, then
            // UserHostAddress, taking the first non-empty value. Outside a web request, or without
            // a request object, it returns an empty string.
            if (System.Web.HttpContext.Current == null)
                return string.Empty;
            System.Web.HttpRequest request = System.Web.HttpContext.Current.Request;
            if (request == null)
                return string.Empty;
            // A forwarded header that holds several comma-separated addresses is taken as a whole
            // and then fails the single-address match below.
            var ip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];//HTTP_X_FORWARDED_FOR
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.UserHostAddress;
            }
            // Each octet allows 250-255, 200-249 or 0-199, including leading-zero forms such as
            // 009. An octet of 256 fails, and so does any IPv6 address; a failed match returns the
            // fixed loopback address.
            string reg = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(ip) && System.Text.RegularExpressions.Regex.IsMatch(ip, reg))
            {
                return ip;
            }
            return "127.0.0.1";
        }
        /// <summary>
        /// Runs GP_BillAuditCheck for the bill against the Bill_BuyIndex table. The command goes
        /// through the IDbContext property using dbContext's transaction, so the property must
        /// already hold that same context; ImportBill sets it before calling.
        /// </summary>
        public void UpdateBillAuditState(IDbContext dbContext, BuyBackBillEntity entity)
        {
            var proParam = new SqlDbParameters();
            proParam.Add("@BillNumberId", entity.BillNumberID);
            proParam.Add("@BillType", (int)entity.BillType);
            proParam.Add("@DID", entity.DID);
            proParam.Add("@TableName", "Bill_BuyIndex");
            this.IDbContext.Execute("GP_BillAuditCheck", proParam, dbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
        }

        /// <summary>
        /// 单据保存
        /// </summary>
        private void SaveCore()
        {
            // Writes the whole draft on the current IDbContext in a fixed order: validate, clear
            // previous initial-bill effects, index row, detail rows, attachments, accounts,
            // quantities, custom columns, code seed, initial effects, promotion prices and finally
            // the virtual stock check. BillIndexSave must come first among the writes because it
            // assigns BillNumberID to a new bill, and every later step passes that number on.
            // Errors surface as exceptions, so undoing partial writes depends on the caller's
            // transaction.
            this.BaseUtil = new BaseDomainService(this.IDbContext);
            this.Validator = new BuyBackBillDomainValidator(this.IDbContext, this.buyBackBillEntity);
            Validator.ProcessValidation(true, false);
            // An initial bill with an existing number (not -1) has its previous effect removed
            // before re-saving; the effect is applied again after the writes below.
            if (this.buyBackBillEntity.IsIni && this.buyBackBillEntity.BillNumberID != -1)
            {
                this.BaseUtil.DelIniBillEffect(this.buyBackBillEntity.BillNumberID, this.buyBackBillEntity.BillType);
            }
            this.BillIndexSave();
            // Needs the final BillNumberID, which BillIndexSave has just set for a new bill.
            this.BillDetailDTSave();
            // Attachments and the multi-account list are stored under the bill's number and type.
            this.BaseUtil.SaveAnnex(this.buyBackBillEntity.BillType, this.buyBackBillEntity.FileIDList, this.buyBackBillEntity.BillNumberID);
            this.BaseUtil.SaveMultAtype(this.buyBackBillEntity.MultAType, this.buyBackBillEntity.BillNumberID, this.buyBackBillEntity.BillType);
            // Equivalent to: not a whole-modify, or a whole-modify that changes core data. With
            // IsAllModify true and IsCoreDataModify false the quantity step is skipped; the same
            // test guards the stock check below and the per-line quantity check in
            // BillDetailDTSave.
            if (!this.buyBackBillEntity.IsAllModify || (this.buyBackBillEntity.IsAllModify && this.buyBackBillEntity.IsCoreDataModify))
            {
                this.BaseUtil.BillDealQTY(false, this.buyBackBillEntity.BillNumberID, this.buyBackBillEntity.BillType);
            }
            this.BaseUtil.CustomColumnsSave(this.buyBackBillEntity.BillNumberID, (int)this.buyBackBillEntity.BillType, this.buyBackBillEntity.UserDefineIndex, this.buyBackBillEntity.UserDefineDetail);
            // The code seed is saved at save time when the setting is "0". With "2", PassCore
            // saves it after posting instead; any other value saves it in neither place.
            if (Config.UserConfigSetting.BillCodeCreateTime == "0")
            {
                this.BaseUtil.SaveSeed(this.buyBackBillEntity.BillNumberID, this.buyBackBillEntity.BillDate.ToString(), this.buyBackBillEntity.BillType, this.buyBackBillEntity.BillCode);
            }
            if (this.buyBackBillEntity.IsIni)
            {
                // Re-applies the initial-bill effect that was removed above, now over the
                // rewritten rows.
                this.BaseUtil.SaveIniBillEffect(this.buyBackBillEntity.BillNumberID, this.buyBackBillEntity.BillType);
            }
            // Runs after the detail rows exist, passing the bill's header identifiers and date.
            this.BaseUtil.DealPromotePrice((int)this.buyBackBillEntity.BillType, this.buyBackBillEntity.BillNumberID, this.buyBackBillEntity.BillDate,
                this.buyBackBillEntity.BID, this.buyBackBillEntity.DealBID, this.buyBackBillEntity.KOutID, this.buyBackBillEntity.CID, this.buyBackBillEntity.SID, this.buyBackBillEntity.EID);
            // Imported bills, tagged with ImportType -989 by ImportBill, skip the virtual stock
            // check; other bills run it under the same modify test as the quantity step.
            if (this.buyBackBillEntity.ImportType != -989)//批量导入的单据不用检查库存
            {
                //检查虚仓库存
                if (!this.buyBackBillEntity.IsAllModify || (this.buyBackBillEntity.IsAllModify && this.buyBackBillEntity.IsCoreDataModify))
                {
                    this.Validator.CheckVirtualStock();
                }
            }
        }

        /// <summary>
        ///单据过账
        /// </summary>
        private void PassCore()
        {
            // Validates for posting, then runs GP_Post_Buy with the session operator and reads its
            // @intReturn and @strMsg outputs. Any exception from the call is rethrown as a
            // PassError bill exception, and a negative return raises the procedure's message when
            // it has one or a generic message with the code otherwise. IDbContext and
            // buyBackBillEntity must already be set, as Pass and AllModifyPass arrange.
            this.Validator = new BuyBackBillDomainValidator(this.IDbContext, this.buyBackBillEntity);
            this.Validator.PassProcessValidation();
            this.BaseUtil = new BaseDomainService(this.IDbContext);
            int returnValue = 0;
            string msg = string.Empty;
            try
            {
                var proParam = new SqlDbParameters();
                proParam.Add("@Poster", SessionManager.EID);
                proParam.Add("@intBillNumberID", this.buyBackBillEntity.BillNumberID);
                proParam.Add("@intBillType", (int)this.buyBackBillEntity.BillType);
                proParam.Add("@isAllModify", this.buyBackBillEntity.IsAllModify);
                // Both output parameters are declared here so their values can be read once
                // Execute returns.
                proParam.Add("@intReturn", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                proParam.Add("@strMsg", string.Empty, System.Data.DbType.String, System.Data.ParameterDirection.Output);
                this.IDbContext.Execute(
                    "GP_Post_Buy", proParam, this.IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure
                );
                // Outputs are read only after Execute returns; if it throws, returnValue stays 0
                // and msg stays empty.
                returnValue = proParam.Get<int>("@intReturn");
                msg = proParam.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }
            // Example: a return of -3 with an empty @strMsg passes false to the first ThrowError,
            // and the second reports the code as 【-3】 in its message.
            if (returnValue < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(msg), msg);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", returnValue));
            }
            // Seed saved after a successful post when the setting is "2".
            if (Config.UserConfigSetting.BillCodeCreateTime == "2")
            {
                this.BaseUtil.SaveSeed(this.buyBackBillEntity.BillNumberID, this.buyBackBillEntity.BillDate.ToString(), this.buyBackBillEntity.BillType, this.buyBackBillEntity.BillCode);
            }
        }

        /// <summary>
        /// Re-runs the post-posting write-backs for a stored bill on the caller's context. The bill
        /// is read by LoadBatchBill through a separate context of its own, then the request-bill
        /// details and purchase data are written through db; committing is left to the caller.
        /// </summary>
        public void BatchAutoGenerateData(long billNumberID, IDbContext db)
        {
            this.IDbContext = db;
            this.buyBackBillEntity = LoadBatchBill(billNumberID);
            this._ibuyRequestBillDomainService.WriteDetail(this.IDbContext, this.buyBackBillEntity);
            this._iaskPriceBillDomainService.WriteBuyData(this.IDbContext, this.buyBackBillEntity.BillNumberID, this.buyBackBillEntity.BillType);
        }

        /// <summary>
        /// Reads the draft index and detail rows into a BuyBackBillEntity, using the same
        /// procedures as LoadBill but mapping to the entity types the write-back services take. A
        /// missing index row raises MessageException.
        /// </summary>
        public BuyBackBillEntity LoadBatchBill(long billNumberID)
        {
            BuyBackBillEntity entity = new BuyBackBillEntity();
            using (var db = DbContextFacotry.Create())
            {
                var proParam = new SqlDbParameters();
                proParam.Add("@billNumberID", billNumberID);
                //获取单据草稿
                BuyBackBillEntity sourceBill = db.Query<BuyBackBillEntity>("[Web_Stat_BuyBillIndexDraftQuery]", new { billNumberID = billNumberID }, commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();
                if (sourceBill == null) throw new MessageException("单据不存在");
                entity = sourceBill;
                var list = db.Query<BuyBackBillDetailEntity>("[Web_Stat_BuyBackBillDetailDraftQuery]", new { billNumberID = billNumberID }, commandType: System.Data.CommandType.StoredProcedure).ToList();
                entity.Details = list;
            }
            return entity;
        }


        //单据索引保存
        private void BillIndexSave()
        {
            // Inserts the index row for a new bill (BillNumberID -1) or updates it for an existing
            // one. Insert stores Maker and @Draft true; update stores Reviser from the session and
            // passes @isAllModify. A SqlException with severity 16, the usual level for errors
            // raised with RAISERROR, passes its message through; any other failure becomes a
            // generic index error.
            if (this.buyBackBillEntity.BillNumberID == -1)
            {
                int retVal = 0;
                try
                {
                    var pars = new SqlDbParameters();
                    pars.Add("@BillDate", this.buyBackBillEntity.BillDate);
                    pars.Add("@BillCode", this.buyBackBillEntity.BillCode);
                    pars.Add("@BillType", this.buyBackBillEntity.BillType);
                    pars.Add("@Comment", this.buyBackBillEntity.Comment);
                    pars.Add("@AID", this.buyBackBillEntity.AID);
                    pars.Add("@BID", this.buyBackBillEntity.BID);
                    pars.Add("@EID", this.buyBackBillEntity.EID);
                    pars.Add("@KOutID", this.buyBackBillEntity.KOutID);
                    pars.Add("@DID", this.buyBackBillEntity.DID);
                    pars.Add("@SID", this.buyBackBillEntity.SID);
                    pars.Add("@DealBID", this.buyBackBillEntity.DealBID);
                    pars.Add("@CID", this.buyBackBillEntity.CID);
                    pars.Add("@Rate", this.buyBackBillEntity.Rate);
                    pars.Add("@Maker", this.buyBackBillEntity.Maker);
                    pars.Add("@TotalMoney", this.buyBackBillEntity.TotalMoney);
                    pars.Add("@ntotalmoney", this.buyBackBillEntity.NTotalMoney);
                    pars.Add("@TotalInMoney", this.buyBackBillEntity.TotalInMoney);
                    pars.Add("@ntotalinmoney", this.buyBackBillEntity.NTotalInMoney);
                    pars.Add("@IniCompleteTotal", this.buyBackBillEntity.IniCompleteTotal);
                    pars.Add("@IniNCompleteTotal", this.buyBackBillEntity.IniNCompleteTotal);
                    pars.Add("@CompleteTotal", this.buyBackBillEntity.CompleteTotal);
                    pars.Add("@NCompleteTotal", this.buyBackBillEntity.NCompleteTotal);
                    pars.Add("@preferencemoney", this.buyBackBillEntity.PreferenceMoney);
                    pars.Add("@npreferencemoney", this.buyBackBillEntity.NPreferenceMoney);
                    pars.Add("@TotalQty", this.buyBackBillEntity.TotalQty);
                    pars.Add("@Discount", this.buyBackBillEntity.Discount);
                    pars.Add("@Tax", this.buyBackBillEntity.Tax);
                    pars.Add("@Period", this.buyBackBillEntity.Period);
                    pars.Add("@Explain", this.buyBackBillEntity.Explain);
                    pars.Add("@Draft", true);
                    pars.Add("@WayBillCode", this.buyBackBillEntity.WayBillcode);
                    pars.Add("@ArticlesNumber", this.buyBackBillEntity.ArticlesNumber);
                    pars.Add("@PackWay", this.buyBackBillEntity.PackWay);
                    pars.Add("@CarrierUnitID", this.buyBackBillEntity.CarrierUnitID);
                    pars.Add("@AlertDay", this.buyBackBillEntity.AlertDay);
                    pars.Add("@IfAudit", this.buyBackBillEntity.IfAudit);
                    pars.Add("@FromBillNumberID", this.buyBackBillEntity.FromBillNumberID);
                    pars.Add("@FromBillType", this.buyBackBillEntity.FromBillType);
                    // True only when more than one account entry is present: two entries give
                    // true, one gives false.
                    pars.Add("@IfMulAccount", this.buyBackBillEntity.MultAType.Count > 1);
                    pars.Add("@isini", this.buyBackBillEntity.IsIni);
                    pars.Add("@ATID", this.buyBackBillEntity.ATID);
                    pars.Add("@ARAPACID", this.buyBackBillEntity.ARAPACID);
                    pars.Add("@DeliveryAddress", this.buyBackBillEntity.DeliveryAddress);
                    pars.Add("@IsLend", this.buyBackBillEntity.IsLend);
                    pars.Add("@importtype", this.buyBackBillEntity.ImportType);
                    pars.Add("@DiscountMoney", this.buyBackBillEntity.DiscountMoney);
                    pars.Add("@NDiscountMoney", this.buyBackBillEntity.NDiscountMoney);
                    pars.Add("@ServiceDiscountMoney", this.buyBackBillEntity.ServiceDiscountMoney);
                    pars.Add("@NServiceDiscountMoney", this.buyBackBillEntity.NServiceDiscountMoney);
                    pars.Add("@TaxMoney", this.buyBackBillEntity.TaxMoney);
                    pars.Add("@NTaxMoney", this.buyBackBillEntity.NTaxMoney);
                    pars.Add("@PrePriceNum", this.buyBackBillEntity.PrePriceNum);
                    // The procedure returns the new bill number through this output; a negative
                    // value is treated as failure below.
                    pars.Add("@returnValue", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                    // Runs on the open transaction, so the new row is discarded if anything later
                    // in the save fails.
                    this.IDbContext.Execute("Gp_InsertBuyIndex", pars, this.IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                    retVal = pars.Get<int>("@returnValue");
                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    this.Logger.Error(ex);
                    // Severity 16 with a message is passed through as written; other severities
                    // get the generic index message.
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
                // A negative value becomes an error carrying the code. Otherwise it becomes the
                // bill's number: a return of 1052 sets BillNumberID to 1052, which is then written
                // into every detail row.
                if (retVal < 0)
                {
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", retVal));
                }
                this.buyBackBillEntity.BillNumberID = (long)retVal;
            }
            else
            {
                // Update path for an existing number; the procedure reports its outcome in
                // @intReturn and a message in @strMsg.
                int retVal = 0;
                string msg = string.Empty;
                try
                {
                    var pars = new SqlDbParameters();
                    pars.Add("@BillNumberId", this.buyBackBillEntity.BillNumberID);
                    pars.Add("@BillDate", this.buyBackBillEntity.BillDate);
                    pars.Add("@BillCode", this.buyBackBillEntity.BillCode);
                    pars.Add("@BillType", this.buyBackBillEntity.BillType);
                    pars.Add("@Comment", this.buyBackBillEntity.Comment);
                    pars.Add("@AID", this.buyBackBillEntity.AID);
                    pars.Add("@BID", this.buyBackBillEntity.BID);
                    pars.Add("@EID", this.buyBackBillEntity.EID);
                    pars.Add("@KOutID", this.buyBackBillEntity.KOutID);
                    pars.Add("@DID", this.buyBackBillEntity.DID);
                    pars.Add("@SID", this.buyBackBillEntity.SID);
                    pars.Add("@DealBID", this.buyBackBillEntity.DealBID);
                    pars.Add("@CID", this.buyBackBillEntity.CID);
                    pars.Add("@Rate", this.buyBackBillEntity.Rate);
                    pars.Add("@Reviser", SessionManager.EID);
                    pars.Add("@TotalMoney", this.buyBackBillEntity.TotalMoney);
                    pars.Add("@ntotalmoney", this.buyBackBillEntity.NTotalMoney);
                    pars.Add("@TotalInMoney", this.buyBackBillEntity.TotalInMoney);
                    pars.Add("@ntotalinmoney", this.buyBackBillEntity.NTotalInMoney);
                    pars.Add("@IniCompleteTotal", this.buyBackBillEntity.IniCompleteTotal);
                    pars.Add("@IniNCompleteTotal", this.buyBackBillEntity.IniNCompleteTotal);
                    pars.Add("@CompleteTotal", this.buyBackBillEntity.CompleteTotal);
                    pars.Add("@NCompleteTotal", this.buyBackBillEntity.NCompleteTotal);
                    pars.Add("@preferencemoney", this.buyBackBillEntity.PreferenceMoney);
                    pars.Add("@npreferencemoney", this.buyBackBillEntity.NPreferenceMoney);
                    pars.Add("@TotalQty", this.buyBackBillEntity.TotalQty);
                    pars.Add("@Discount", this.buyBackBillEntity.Discount);
                    pars.Add("@Tax", this.buyBackBillEntity.Tax);
                    pars.Add("@Period", this.buyBackBillEntity.Period);
                    pars.Add("@Explain", this.buyBackBillEntity.Explain);
                    pars.Add("@WayBillCode", this.buyBackBillEntity.WayBillcode);
                    pars.Add("@ArticlesNumber", this.buyBackBillEntity.ArticlesNumber);
                    pars.Add("@PackWay", this.buyBackBillEntity.PackWay);
                    pars.Add("@CarrierUnitID", this.buyBackBillEntity.CarrierUnitID);
                    pars.Add("@AlertDay", this.buyBackBillEntity.AlertDay);
                    pars.Add("@IfAudit", this.buyBackBillEntity.IfAudit);
                    pars.Add("@FromBillNumberID", this.buyBackBillEntity.FromBillNumberID);
                    pars.Add("@FromBillType", this.buyBackBillEntity.FromBillType);
                    pars.Add("@IfMulAccount", this.buyBackBillEntity.MultAType.Count > 1);
                    pars.Add("@isini", this.buyBackBillEntity.IsIni);
                    pars.Add("@ATID", this.buyBackBillEntity.ATID);
                    pars.Add("@ARAPACID", this.buyBackBillEntity.ARAPACID);
                    pars.Add("@DeliveryAddress", this.buyBackBillEntity.DeliveryAddress);
                    pars.Add("@IsLend", this.buyBackBillEntity.IsLend);
                    pars.Add("@importtype", this.buyBackBillEntity.ImportType);
                    pars.Add("@DiscountMoney", this.buyBackBillEntity.DiscountMoney);
                    pars.Add("@NDiscountMoney", this.buyBackBillEntity.NDiscountMoney);
                    pars.Add("@ServiceDiscountMoney", this.buyBackBillEntity.ServiceDiscountMoney);
                    pars.Add("@NServiceDiscountMoney", this.buyBackBillEntity.NServiceDiscountMoney);
                    pars.Add("@TaxMoney", this.buyBackBillEntity.TaxMoney);
                    pars.Add("@NTaxMoney", this.buyBackBillEntity.NTaxMoney);
                    pars.Add("@PrePriceNum", this.buyBackBillEntity.PrePriceNum);
                    pars.Add("@isAllModify", this.buyBackBillEntity.IsAllModify);
                    pars.Add("@intReturn", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                    pars.Add("@strMsg", string.Empty, System.Data.DbType.String, System.Data.ParameterDirection.Output);
                    // Also runs on the open transaction, with the same error handling as the
                    // insert.
                    this.IDbContext.Execute("Gp_UpdateBuyIndex", pars, this.IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure);
                    retVal = pars.Get<int>("@intReturn");
                    msg = pars.Get<string>("@strMsg");

                }
                catch (System.Data.SqlClient.SqlException ex)
                {
                    this.Logger.Error(ex);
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
                // -1 is singled out with the invalid-or-deleted draft message; any other negative
                // value, such as -2, reports the procedure's message.
                if (retVal < 0)
                {
                    BillHandleResultException.ThrowError(retVal == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", msg));
                }
            }
        }

        /// <summary>
        /// 单据明细表保存
        /// </summary>
        private void BillDetailDTSave()
        {
            // Builds one table row per detail line and sends all rows, plus the collected serial
            // numbers, to GP_InsertBuyBackBillDT in a single call. When the QtyBuyBack setting is
            // 1, lines tied to an original bill are first checked against its remaining quantity.
            // Adding a field means adding its name to this array and filling it in the loop below.
            string[] dtcolumns = { "BillNumberID", "PID", "Remarks", "TeamNo", "ID", "OldBillID", "OldBillNumberID", "OldBillType", "InputCostPrice", "GoodsCostOrder",
                "RedWord", "GoodsNumber", "ProduceDate", "ValidDate", "IniCompleteQTY", "IniCompleteTotal", "IniNCompleteTotal", "CompleteQTY", "CompleteTotal", "NCompleteTotal",
                "GoodsCostPrice", "IsInputCostPrice", "KID", "SID", "CostPrice", "UID", "Qty", "Price", "NPrice", "Total", "NTotal", "Discount", "DiscountPrice", "NDiscountPrice", "DiscountTotal",
                "NDiscountTotal", "Tax", "TaxPrice", "NTaxPrice", "TaxTotal", "NTaxTotal", "TaxMoney", "NTaxMoney", "MUID", "IsBaseUnitID", "MQty", "MUnitRate", "MUnitMsg", "MPrice",
                "NMPrice", "MDiscountPrice", "NMDiscountPrice", "MTaxPrice", "NMTaxPrice", "FloatUID", "FloatUnitRate", "FloatUnitMsg", "FloatQty", "CargoID", "ItemID", "InvoiceQty",
                "InvoiceFloatQty", "InvoiceMoney", "NInvoiceMoney", "IsGift", "PriceStyle", "Draft", "IsIni", "PriceSource", "ShowOrder", "IsService", "PBUsercodeID"
            };
            DataTable dt = new DataTable();
            List<SerialEntity> serialList = new List<SerialEntity>();
            foreach (var item in dtcolumns)
            {
                // Columns are added without a type, so DataTable makes them string columns and
                // each value is stored in text form.
                dt.Columns.Add(item);
            }
            // Stays 0 unless the setting row exists and reads 1. The row is read through a
            // separate context from the container, outside the bill transaction.
            int isCheckRepeatOldBill = 0;
            string sql = @"
                                    SELECT Value 
                                    FROM Sys_Userconfig
                                    WHERE ConfigName='QtyBuyBack'
                                ";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var pro = db.SelectFirstRow(sql);
                if (pro != null) isCheckRepeatOldBill = pro.GetValue<int>("value");
            }
            foreach (var item in this.buyBackBillEntity.Details)
            {
                // Only lines with an original bill number above zero are checked, and only under
                // the same modify test used in SaveCore.
                if (isCheckRepeatOldBill == 1 && item.OldBillNumberID > 0 && (!this.buyBackBillEntity.IsAllModify || (this.buyBackBillEntity.IsAllModify && this.buyBackBillEntity.IsCoreDataModify)))
                {
                    //检查商品使用数量是否超过原单数量
                    var sql0 = @"SELECT ISNULL(Qty,0) AS Qty FROM bill_buybill WHERE BillNumberID=@oldbillnumberid AND [ID]=@oldid AND (ISNULL(Qty,0)-ISNULL(BackQty,0))>=@qty AND (ISNULL(FloatQty,0)-ISNULL(BackFloatQty,0))>=@floatqty";
                    var param = new SqlDbParameters();
                    param.Add("@qty", item.Qty);
                    param.Add("@floatqty", item.FloatQty);
                    param.Add("@oldbillnumberid", item.OldBillNumberID);
                    param.Add("@oldid", item.OldBillID);
                    // The query returns a row only if the original line's remaining quantity (Qty
                    // minus BackQty) and remaining float quantity both cover this line. Example:
                    // Qty 10 and BackQty 4 leave 6, so returning 7 yields no row, and the error
                    // names the 1-based row, so row index 2 reports row 3. The query runs on the
                    // bill transaction.
                    var dbc = this.IDbContext.Query(sql0, param: param, this.IDbContext.Transaction, true).FirstOrDefault();
                    if (dbc == null) BillHandleResultException.ThrowError(true, string.Format("第{0}行商品按单退货的商品数量或浮动数量不能大于原采购入库单的商品数量或浮动数量！", item.__RowIndex + 1));
                }
                // Serials for the line are added to serialList with the bill number and row index,
                // for the single @Serials table sent below.
                this.BaseUtil.AppendSerialToTable(serialList, item.Serial, item.Remarks1, item.Remarks2, this.buyBackBillEntity.BillNumberID, item.__RowIndex);
                var dr = dt.NewRow();
                // For a new bill this is the number BillIndexSave has just assigned.
                dr["BillNumberID"] = this.buyBackBillEntity.BillNumberID;
                dr["PID"] = item.PID;
                dr["Remarks"] = item.Remarks;
                dr["TeamNo"] = item.TeamNo;
                dr["ID"] = item.ID;
                dr["OldBillID"] = item.OldBillID;
                dr["OldBillNumberID"] = item.OldBillNumberID;
                dr["OldBillType"] = item.OldBillType;
                dr["InputCostPrice"] = item.InputCostPrice;
                dr["GoodsCostOrder"] = item.GoodsCostOrder;
                dr["RedWord"] = Convert.ToInt32(0);
                dr["GoodsNumber"] = item.GoodsNumber;
                dr["ProduceDate"] = item.ProduceDate;
                dr["ValidDate"] = item.ValidDate;
                dr["IniCompleteQTY"] = item.IniCompleteQTY;
                dr["IniCompleteTotal"] = item.IniCompleteTotal;
                dr["IniNCompleteTotal"] = item.IniNCompleteTotal;
                dr["CompleteQTY"] = item.CompleteQTY;
                dr["CompleteTotal"] = item.CompleteTotal;
                dr["NCompleteTotal"] = item.NCompleteTotal;
                // Keeps the line's own cost price only when Costing is 3, or Costing is 4 and the
                // line's CostingMethod is 3; otherwise -1 is stored. For example, Costing 4 with
                // CostingMethod 1 gives -1.
                dr["GoodsCostPrice"] = (Web.Config.UserConfigSetting.Costing == 3 || (Web.Config.UserConfigSetting.Costing == 4 && item.CostingMethod == 3)) ? item.GoodsCostPrice : -1;
                dr["IsInputCostPrice"] = item.IsInputCostPrice;
                dr["KID"] = item.KID;
                // Every line takes SID from the bill header rather than from the line.
                dr["SID"] = this.buyBackBillEntity.SID;
                dr["CostPrice"] = item.CostPrice;
                dr["UID"] = item.UID;
                dr["Qty"] = item.Qty;
                dr["Price"] = item.Price;
                dr["NPrice"] = item.NPrice;
                dr["Total"] = item.Total;
                dr["NTotal"] = item.NTotal;
                dr["Discount"] = item.Discount;
                dr["DiscountPrice"] = item.DiscountPrice;
                dr["NDiscountPrice"] = item.NDiscountPrice;
                dr["DiscountTotal"] = item.DiscountTotal;
                dr["NDiscountTotal"] = item.NDiscountTotal;
                dr["Tax"] = item.Tax;
                dr["TaxPrice"] = item.TaxPrice;
                dr["NTaxPrice"] = item.NTaxPrice;
                dr["TaxTotal"] = item.TaxTotal;
                dr["NTaxTotal"] = item.NTaxTotal;
                dr["TaxMoney"] = item.TaxMoney;
                dr["NTaxMoney"] = item.NTaxMoney;
                dr["MUID"] = item.MUID;
                // 1 when the line's unit MUID equals its base unit UID, else 0.
                dr["IsBaseUnitID"] = (item.MUID == item.UID) ? 1 : 0;
                dr["MQty"] = item.MQty;
                dr["MUnitRate"] = item.MUnitRate;
                dr["MUnitMsg"] = item.MUnitMsg;
                dr["MPrice"] = item.MPrice;
                dr["NMPrice"] = item.NMPrice;
                dr["MDiscountPrice"] = item.MDiscountPrice;
                dr["NMDiscountPrice"] = item.NMDiscountPrice;
                dr["MTaxPrice"] = item.MTaxPrice;
                dr["NMTaxPrice"] = item.NMTaxPrice;
                dr["FloatUID"] = item.FloatUID;
                dr["FloatUnitRate"] = item.FloatUnitRate;
                dr["FloatUnitMsg"] = item.FloatUnitMsg;
                dr["FloatQty"] = item.FloatQty;
                dr["CargoID"] = item.CargoID;
                dr["ItemID"] = item.ItemID;
                dr["InvoiceQty"] = item.InvoiceQty;
                dr["InvoiceFloatQty"] = item.InvoiceFloatQty;
                dr["InvoiceMoney"] = item.InvoiceMoney;
                dr["NInvoiceMoney"] = item.NInvoiceMoney;
                dr["IsGift"] = item.IsGift;
                dr["PriceStyle"] = item.PriceStyle;
                // Every line is stored as a draft here; posting is a separate step in PassCore.
                dr["Draft"] = true;
                dr["IsIni"] = this.buyBackBillEntity.IsIni;
                dr["PriceSource"] = item.PriceSource;
                // ShowOrder keeps the client's row order through __RowIndex.
                dr["ShowOrder"] = item.__RowIndex;
                dr["IsService"] = item.IsService;
                dr["PBUsercodeID"] = item.PBUsercodeID;
                dt.Rows.Add(dr);
            }
            try
            {
                var proParam = new SqlDbParameters();
                proParam.Add("@isAllModify", this.buyBackBillEntity.IsAllModify);
                proParam.Add("@IsCruxDataModify", this.buyBackBillEntity.IsCoreDataModify);
                // Both modify flags are passed along with the line table and the serial table in
                // one call.
                proParam.Add("@tb", dt);
                proParam.Add("@Serials", serialList.ToDataTable());
                this.IDbContext.Execute(
                    "GP_InsertBuyBackBillDT", proParam, this.IDbContext.Transaction, commandType: System.Data.CommandType.StoredProcedure
                );
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                this.Logger.Error(ex);
                // Severity-16 errors keep their message; others become the generic detail error.
                if (ex.Class == 16 && !string.IsNullOrEmpty(ex.Message))
                {
                    BillHandleResultException.ThrowError(true, ex.Message);
                }
                else
                {
                    BillHandleResultException.ThrowError(true, "创建采购退货单明细失败，请确认后重试！");
                }
            }
            catch (Exception ex)
            {
                this.Logger.Error(ex);
                BillHandleResultException.ThrowError(true, "创建采购退货单明细失败，请确认后重试！");
            }
        }

        /// <summary>
        /// Runs SaveCore on a context and transaction owned by the caller and neither begins,
        /// commits nor rolls back. A BillHandleResultException is returned as the result, leaving
        /// rollback to the caller. On success the returned result also carries BillCode.
        /// </summary>
        public BillHandleResult AllModifySave(BuyBackBillEntity entity, IDbContext db)
        {
            if (entity == null) { throw new NullReferenceException("entity"); }
            buyBackBillEntity = entity;
            this.IDbContext = db;
            try { this.SaveCore(); }
            catch (BillHandleResultException result)
            {
                return result.HandleResult;
            }
            catch
            {
                throw;
            }
           // BillNumberid here is the number after saving, so a new bill reports its assigned
           // number.
           return new BillHandleResult()
            {
                BillNumberid = this.buyBackBillEntity.BillNumberID,
                BillCode = this.buyBackBillEntity.BillCode,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// Posts the bill left in buyBackBillEntity and IDbContext by an earlier AllModifySave on
        /// the same instance, so it must be called after that method. Like AllModifySave, it leaves
        /// transaction control to the caller.
        /// </summary>
        public BillHandleResult AllModifyPass()
        {
            try
            {
                this.PassCore();
            }
            catch (BillHandleResultException result)
            {
                return result.HandleResult;
            }
            catch
            {
                throw;
            }
            // Reports the bill's number and code as stored during the preceding AllModifySave.
            return new BillHandleResult()
            {
                BillNumberid = this.buyBackBillEntity.BillNumberID,
                BillCode = this.buyBackBillEntity.BillCode,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", this.buyBackBillEntity.BillCode),
            };
        }

    }
}
