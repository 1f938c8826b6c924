/*
 * Writes, posts, loads and imports stock bills whose product rows split into in rows (InOrOut 0)
 * and out rows (InOrOut 1), plus fee accounts. Save and Pass check the stored audit status on a
 * short-lived context, then open their own transaction. Save writes the draft through SaveCore and
 * runs audit rules after commit, while Pass may re-save, checks audit rules, posts, and for
 * PACKET_VCHTYPE builds expense bills and a voucher from the fee accounts. Entry points first set
 * the packetBillEntity and IDbContext properties that the private helpers read, so an instance
 * serves one call at a time. AllModifySave and AllModifyPass work on the caller's context.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.Config;
using TelriDor.Web.Config.BaseInfoCache.Ptype;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Domain;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Validation;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Languages;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.BillPublicService.MultipleAccount;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Domain
{
    /// <summary>
    /// Holds per-call state in mutable properties rather than passing it between methods. Each
    /// public entry point assigns packetBillEntity and, where it writes, IDbContext before calling
    /// SaveCore, PassCore or the fee and voucher builders. Two overlapping calls on one instance
    /// would therefore overwrite each other's bill and context. It is registered as a transient
    /// dependency, and its expense and voucher services arrive through the constructor.
    /// </summary>
    public class PacketBillDomainService : IPacketBillDomainService,ITransientDependency
    {
        /// <summary>
        /// Receives each generated expense bill through SaveAndPass inside the current transaction.
        /// It also takes the refreshed custom columns of existing expense bills through
        /// CustomColumnsSave during full modification.
        /// </summary>
        protected TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain.IExpenseBillDomainService _iExpenseBillDomainService;
        /// <summary>
        /// Receives the single generated voucher through SaveAndPass. It shares the transaction of
        /// the stock bill, so a failing voucher undoes the stock posting too.
        /// </summary>
        protected TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Domain.IAccountCredenceBillDomainService _iaccountCredenceBillDomainService;
        /// <summary>
        /// The context that every private helper uses for its commands and transaction. Save and
        /// Pass assign it in a using statement, so it is disposed when they return. ImportBill,
        /// AllModifySave and BatchAutoGenerateFee assign the caller's context instead and leave its
        /// disposal to the caller.
        /// </summary>
        protected IDbContext IDbContext { get; set; }
        /// <summary>
        /// The bill currently being processed. BillIndexSave replaces a BillNumberID of -1 with the
        /// id the database returns, and all later steps read that id from here.
        /// </summary>
        protected PacketBillEntity packetBillEntity { get; set; }


        /// <summary>
        /// Creates the separate contexts used for status checks, audit flag updates, LoadBill and
        /// BindPacketModel. It has no setter and is assigned only in the constructor.
        /// </summary>
        protected IDbContextFactory DbContextFacotry
        {
            get;
        }
        /// <summary>
        /// Bill helper bound to a context. SaveCore and PassCore rebuild it on each call around the
        /// IDbContext current at that moment, and annex, fee-account, quantity, custom-column, seed
        /// and price updates go through it.
        /// </summary>
        protected BaseDomainService BaseUtil { get; set; }
        /// <summary>
        /// Built over the current context and bill. Save runs ProcessValidation, posting runs
        /// PassProcessValidation, and SaveCore may later call CheckVirtualStock on the same
        /// instance.
        /// </summary>
        protected IPacketBillDomainValidator Validator { get; set; }

        /// <summary>
        /// Defaults to the shared log from IocInstance and can be replaced through its setter. The
        /// SQL catch blocks in BillIndexSave and BillDetailDTSave log to it before they throw a
        /// bill error.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="dbContextFacotry"></param>
        /// <param name="expenseBillDomainService"></param>
        /// <param name="accountCredenceBillDomainService"></param>
        public PacketBillDomainService(IDbContextFactory dbContextFacotry,
            TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain.IExpenseBillDomainService expenseBillDomainService,
            TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Domain.IAccountCredenceBillDomainService accountCredenceBillDomainService)
        {
            // Only the factory and the two domain services are stored here. IDbContext,
            // packetBillEntity, BaseUtil and Validator stay unset until an entry point assigns
            // them.
            this.DbContextFacotry = dbContextFacotry;
            this._iExpenseBillDomainService = expenseBillDomainService;
            this._iaccountCredenceBillDomainService = accountCredenceBillDomainService;
        }
        /// <summary>
        /// 只保存不过账方法
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(PacketBillEntity entity)
        {
            // The argument is checked before any state is assigned or any database work starts.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            this.packetBillEntity = entity;
            // Resolved with an empty name on each call. The same provider instance serves the
            // status query, the rule check and the flag update below.
            IBillAuditingProvider billauditingservice = IocInstance.Resolve<IBillAuditingProvider>("");

            // A new bill (IsIni) skips the status query and is written with this status.
            packetBillEntity.IfAudit = IfAuditStatus.NoNeedAudit;

            #region 单据是否正在被审核||是否已经审核通过

            // A status query only makes sense for a bill that already exists, so IsIni bills skip
            // it, and they skip the audit rule check after the save as well.
            if (!packetBillEntity.IsIni)
            {
                // The status is read on its own context, separate from the save transaction opened
                // below. It is disposed as soon as the status is known.
                using (var ib = DbContextFacotry.Create())
                {
                    int getbillstatus = 0;
                    QueryBillStatusDto dto = new QueryBillStatusDto()
                    {
                        BillnumberID = packetBillEntity.BillNumberID,
                        BillType = packetBillEntity.BillType
                    };
                    // Rejected and Canceled are saved as NotAudit, so an edited bill re-enters
                    // review from the start.
                    getbillstatus = (int)billauditingservice.QueryBillStatus(ib, dto);
                    packetBillEntity.IfAudit = (IfAuditStatus)getbillstatus;

                    // Bills that needed no audit or were turned down are written back as
                    // OriginalDraft, so editing one restarts it as a plain draft. Any other status
                    // read here stays on the entity and is passed to the index procedures.
                    if (getbillstatus == (int)IfAuditStatus.NoNeedAudit|| getbillstatus == (int)IfAuditStatus.TurnDown)
                    {
                        packetBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                    }

                    // A bill under review or waiting for review cannot be saved. The error result
                    // names the bill code, and nothing has been written yet.
                    if (getbillstatus == (int)IfAuditStatus.Auditing || getbillstatus == (int)IfAuditStatus.WaitAudit)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = packetBillEntity.BillNumberID,
                            Type = MsgType.WithError,
                            Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", packetBillEntity.BillCode)
                        };
                    }
                    // An approved bill is locked against further saving, although Pass still
                    // accepts it for posting.
                    if (getbillstatus == (int)IfAuditStatus.AuditedPass)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = packetBillEntity.BillNumberID,
                            Type = MsgType.WithError,
                            Message = string.Format("编号为：{0}的单据已经审核通过，不允许此操作！", packetBillEntity.BillCode)
                        };
                    }
                }
            }
            #endregion

            // The context is stored in IDbContext because SaveCore and the methods it calls read
            // it from there.
            using (IDbContext = DbContextFacotry.Create())
            {
                // The transaction is begun on the property, so every command issued from SaveCore
                // joins it through IDbContext.Transaction.
                IDbContext.BeginTransaction();

                try
                {
                    #region 事前录入
                    // SaveCore reports validation and procedure failures as
                    // BillHandleResultException, which the first catch turns into the returned
                    // result.
                    SaveCore();
                    IDbContext.Commit();
                    #endregion
                }
                catch (BillHandleResultException ex)
                {
                    // Index, detail, fee-account and custom-column writes are all undone together,
                    // so a failed save leaves the earlier draft unchanged.
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception e)
                {
                    IDbContext.Rollback();
                    throw e;
                }

            }
            // The audit rules are checked after the draft is committed. A NotPass result therefore
            // returns ABNORMAL while the draft stays saved.
            if (!packetBillEntity.IsIni)
            {
                #region 事前审核验证
                // Audit rules see only bill-level values here. BID, DealBID, discount, preference
                // and received money are sent as zero, while totals, DID and SID come from the
                // bill.
                AuditingReasonParams dto = new AuditingReasonParams()
                {
                    BID = 0,
                    DealBID = 0,
                    BillNumberId = packetBillEntity.BillNumberID,
                    BillType = packetBillEntity.BillType,
                    DiscountMoney = 0,
                    DID = packetBillEntity.DID,
                    PreferenceMoney = 0,
                    SID = packetBillEntity.SID,
                    TotalInMoney = 0,
                    TotalMoney = packetBillEntity.TotalMoney,
                    TotalQty = packetBillEntity.TotalQty,
                    IsIni = packetBillEntity.IsIni,
                    Details = new List<AuditingReasonDetailsParams>()

                };
                // In rows are sent as SourceDetails and out rows as Details, so audit rules can
                // tell the two sides apart.
                foreach (var item in packetBillEntity.DetailsIn)
                {
                    AuditingReasonDetailsParams inDetails = new AuditingReasonDetailsParams()
                    {
                        __RowIndex=item.__RowIndex,
                        PID=item.PID,
                         Fullname=item.FullName
                    };
                    dto.SourceDetails.Add(inDetails);
                }
                foreach (var item in packetBillEntity.DetailsOut)
                {
                    AuditingReasonDetailsParams outDetails = new AuditingReasonDetailsParams()
                    {
                        __RowIndex = item.__RowIndex,
                        PID = item.PID,
                        Fullname = item.FullName
                    };
                    dto.Details.Add(outDetails);
                }
                // The header and detail custom-column values go with the request, so rules can
                // test user-defined fields as well.
                dto.UserDefineIndex = packetBillEntity.UserDefineIndex;
                dto.UserDefineDetail = packetBillEntity.UserDefineDetail;
                // The outcomes are tested in order: Error, then WithAuditConfirm, then
                // NotMatchConditions or Success. A result matching none of these skips the flag
                // update and still returns the plain OK result below.
                var vresult = billauditingservice.Verify(dto);
                // An Error from the rules is returned with State Error. The draft committed above
                // is not removed.
                if (vresult.Result(AuditingResult.Error))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = packetBillEntity.BillNumberID,
                        State = BillHandleState.Error,
                        Type = MsgType.WithError,
                        Message = (vresult as ResultInfo).Msg
                    };
                }
                // NeedAudit returns SUCCESS with an Endorseconfirm type. The audit reasons go back
                // in MetaData so the caller can ask for confirmation.
                if (vresult.Result(AuditingResult.WithAuditConfirm))
                {
                    return new BillHandleResult()
                    {
                        BillNumberid = packetBillEntity.BillNumberID,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData =(vresult as ResultInfo).Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                    };
                }

                // When no approval is needed, the stored audit flag is set in a separate context
                // outside the save transaction.
                if (vresult.Result(AuditingResult.NotMatchConditions) || vresult.Result(AuditingResult.Success))
                {
                    // The flag update uses its own context because the save transaction has
                    // already been committed and disposed.
                    using (var ib = DbContextFacotry.Create())
                    {
                        BillAuditUpdateDto _dto = new BillAuditUpdateDto()
                        {
                            BillnumberID = packetBillEntity.BillNumberID,
                            BillType = packetBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit,
                        };
                        // Marks the stored bill as needing no audit once the rules have passed or
                        // did not apply.
                        billauditingservice.UpdateBillIfAudit(ib, _dto);
                    }
                }
                #endregion
            }

            // Reached by IsIni bills directly after commit and by other bills whose rules passed.
            // An IsIni bill keeps the NoNeedAudit status set at the start of the method.
            return new BillHandleResult()
            {
                BillNumberid = packetBillEntity.BillNumberID,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
        }
        /// <summary>
        /// 过账，主要生成费用单及凭证
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Pass(PacketBillEntity entity)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            this.packetBillEntity = entity;
            // This default is overwritten by the status query below, which in Pass runs for every
            // bill, including IsIni ones.
            IfAuditStatus previousStatus = IfAuditStatus.OriginalDraft;
            #region 单据是否正在被审核||是否已经审核通过

            IBillAuditingProvider billauditingservice = IocInstance.Resolve<IBillAuditingProvider>("");
                using (var ib = DbContextFacotry.Create())
                {
                   
                    QueryBillStatusDto dto = new QueryBillStatusDto()
                    {
                        BillnumberID = packetBillEntity.BillNumberID,
                        BillType = packetBillEntity.BillType,
                    };
                    // The status is read on a separate short-lived context before the posting
                    // transaction starts.
                    previousStatus = billauditingservice.QueryBillStatus(ib, dto);
                packetBillEntity.IfAudit = previousStatus;

                // The same mapping as in Save applies: NoNeedAudit and TurnDown are written as
                // OriginalDraft if the draft is re-saved.
                if (previousStatus == IfAuditStatus.NoNeedAudit || previousStatus == IfAuditStatus.TurnDown)
                    {
                        packetBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                    }
                // Only bills under review or waiting for review are refused. An AuditedPass bill
                // continues, and the rule check below is skipped for it.
                if (previousStatus == IfAuditStatus.Auditing || previousStatus == IfAuditStatus.WaitAudit)
                    {
                        return new BillHandleResult()
                        {
                            BillNumberid = packetBillEntity.BillNumberID,
                            Type = MsgType.WithError,
                            Message = string.Format("编号为：{0}的单据目前正在审核，不允许此操作！", packetBillEntity.BillCode)
                        };
                    }
                }
            #endregion

            // One transaction covers the optional re-save, the audit flag update, posting, the
            // generated expense bills and voucher, and the price update.
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();

                try
                {
                    #region 过账
                    // The draft is re-saved before posting only under these limit settings.
                    // Otherwise the stored draft is posted as it is.
                    if (LimitSetting.LIMIT_PRODUCT_BILL || LimitSetting.LIMIT_PRODUCT_MODIFY)
                    {
                        // SaveCore writes the entity as submitted, so the posting procedure works
                        // on the same data that the user sees.
                        SaveCore();
                    }
                    #region 事前审核验证

                    // A bill already approved is not re-checked against audit rules.
                    if (previousStatus != IfAuditStatus.AuditedPass)
                    {
                        // The same bill-level request as in Save is built here. It is sent inside
                        // the posting transaction, after any re-save.
                        AuditingReasonParams dtos = new AuditingReasonParams()
                        {
                            BID = 0,
                            DealBID = 0,
                            BillNumberId = packetBillEntity.BillNumberID,
                            BillType = packetBillEntity.BillType,
                            DiscountMoney = 0,
                            DID = packetBillEntity.DID,
                            PreferenceMoney = 0,
                            SID = packetBillEntity.SID,
                            TotalInMoney = 0,
                            TotalMoney = packetBillEntity.TotalMoney,
                            TotalQty = packetBillEntity.TotalQty,
                            IsIni = packetBillEntity.IsIni,
                            Details = new List<AuditingReasonDetailsParams>()

                        };
                        foreach (var item in packetBillEntity.DetailsIn)
                        {
                            AuditingReasonDetailsParams inDetails = new AuditingReasonDetailsParams()
                            {
                                __RowIndex = item.__RowIndex,
                                PID = item.PID,
                                Fullname = item.FullName
                            };
                            dtos.SourceDetails.Add(inDetails);
                        }
                        foreach (var item in packetBillEntity.DetailsOut)
                        {
                            AuditingReasonDetailsParams outDetails = new AuditingReasonDetailsParams()
                            {
                                __RowIndex = item.__RowIndex,
                                PID = item.PID,
                                Fullname = item.FullName
                            };
                            dtos.Details.Add(outDetails);
                        }
                        dtos.UserDefineIndex = packetBillEntity.UserDefineIndex;
                        dtos.UserDefineDetail = packetBillEntity.UserDefineDetail;

                        // The rules are checked on the in-memory entity, and the result decides
                        // whether posting continues.
                        var vresult = billauditingservice.Verify(dtos);
                        if (vresult.Result(AuditingResult.Error))
                        {
                            // Thrown, not returned, so the catch below rolls back the re-save done
                            // above.
                            throw new BillHandleResultException(
                                new BillHandleResult()
                                {
                                    BillNumberid = packetBillEntity.BillNumberID,
                                    Message = (vresult as ResultInfo).Msg,
                                    Type = MsgType.WithError
                                });
                        }
                        if (vresult.Result(AuditingResult.WithAuditConfirm))
                        {
                            // When approval is needed, the re-saved draft is committed and the
                            // method stops here. The bill remains unposted.
                            IDbContext.Commit();
                            return new BillHandleResult()
                            {
                                BillNumberid = packetBillEntity.BillNumberID,
                                State = BillHandleState.Success,
                                Type = MsgType.WithAuditConfirm,
                                MetaData =(vresult as ResultInfo).Msg,
                                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                            };
                        }

                        // This is reached when the rules returned neither Error nor
                        // WithAuditConfirm.
                        BillAuditUpdateDto _dto = new BillAuditUpdateDto()
                        {
                            BillnumberID = packetBillEntity.BillNumberID,
                            BillType = packetBillEntity.BillType,
                            UpdateStatus = IfAuditStatus.NoNeedAudit,
                        };
                        // The audit flag is written inside the posting transaction, so it rolls
                        // back if posting fails.
                        billauditingservice.UpdateBillIfAudit(IDbContext, _dto);
                    }
                    #endregion

                    // Posting follows the audit flag update. A negative return from the procedure
                    // throws and rolls everything back.
                    PassCore();

                    // Expense bills, the voucher and the price update are produced only for
                    // BillType.PACKET_VCHTYPE.
                    if (packetBillEntity.BillType == BillType.PACKET_VCHTYPE)
                    {
                        // Expense bills are generated before the voucher. Both read
                        // packetBillEntity.FeeAccount and are saved and posted through IDbContext.
                        AutoGenerateFeeCore();
                        AutoGenerateCredenceCore();
                        if (BaseUtil == null)
                            BaseUtil = new BaseDomainService(IDbContext);
                        // Sale prices are updated from this bill inside the transaction, before
                        // the commit.
                        BaseUtil.BuyBillUpdatePtypePreSalePrice(packetBillEntity.BillNumberID, packetBillEntity.BillType);
                    }
                    // This single commit covers the stock posting and every document generated
                    // from it.
                    IDbContext.Commit();
                    #endregion

                    // The cache refresh runs after commit, so it never sees uncommitted prices. A
                    // throw here still reaches the rollback catch on an already committed
                    // transaction.
                    AfterPassCommitHandle();
                }
                catch (BillHandleResultException ex)
                {
                    // Validation, audit and procedure errors all arrive here as
                    // BillHandleResultException. Their result is returned after the rollback.
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch
                {
                    IDbContext.Rollback();
                    // Unexpected exceptions are rethrown with their original stack after the
                    // rollback.
                    throw;
                }

            }

            // Posting succeeded: the message reports the bill code as posted.
            return new BillHandleResult()
            {
                BillNumberid = packetBillEntity.BillNumberID,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
            };
        }
        /// <summary>
        /// 加载草稿单据
        /// </summary>
        /// <param name="billNumberID">单据ID</param>
        /// <returns></returns>
        public PacketBillOutputEntity LoadBill(long billNumberID)
        {
            // This instance is replaced by the index query result, so only a missing index row
            // would leave it in use, and that case throws instead.
            PacketBillOutputEntity BillEntity = new PacketBillOutputEntity();
            using (var db = DbContextFacotry.Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@billNumberID", billNumberID);

                // The index row is read first because its BillType drives the fee queries below.
                var indexresult = db.Query<PacketBillOutputEntity>("[Web_Stat_StockBillIndexDraftQuery]", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // A missing draft stops the load with a MessageException rather than returning an
                // empty bill.
                if (indexresult == null) throw new MessageException("单据不存在");
                BillEntity = indexresult;

                // In and out rows come back from one procedure and are split by InOrOut below.
                var detailresult = db.Query<PacketBillOutputDetailEntity>("[Web_Stat_PacketBillDetailDraftQuery]", new { billNumberID = billNumberID }, commandType: CommandType.StoredProcedure).ToList();
                // InOrOut 0 marks rows going in and 1 marks rows going out. Rows with any other
                // value are dropped.
                BillEntity.DetailsIn = detailresult.Where(k => ((BillBase_DetailsModel)k).InOrOut.Equals(0)).ToList();
                BillEntity.DetailsOut = detailresult.Where(k => ((BillBase_DetailsModel)k).InOrOut.Equals(1)).ToList();

                #region 加载账户信息
                // The fee queries take the bill type read from the index row, not one supplied by
                // the caller.
                List<FeeDetailEntity> feeDetailresult = db.Query<FeeDetailEntity>("[Web_QueryBillFeeDetails]",
                    new { billNumberID = billNumberID, billType = (int)BillEntity.BillType }, commandType: CommandType.StoredProcedure).ToList();
                // Fee detail rows are attached as loaded, with no filtering.
                BillEntity.FeeDetails = feeDetailresult;

                List<FeeAccountEntity> feeAccountresult = db.Query<FeeAccountEntity>("[Web_QueryBillFeeAccount]",
                    new { billNumberID = billNumberID, billType = (int)BillEntity.BillType }, commandType: CommandType.StoredProcedure).ToList();
                BillEntity.FeeAccount = feeAccountresult;
                // One query runs per fee account to load its multi-account split.
                foreach (FeeAccountEntity fea in BillEntity.FeeAccount)
                {
                    // The split rows are queried by FeeAccountID, so their number grows with the
                    // number of fee accounts.
                    List<FeeMulAccountDetailEntity> feeMulAccountDetailresult = db.Query<FeeMulAccountDetailEntity>("[Web_QueryBillFeeMulAccountDetail]",
                        new { feeAccountID = fea.FeeAccountID }, commandType: CommandType.StoredProcedure).ToList();
                    fea.FeeMulAccountDetails = feeMulAccountDetailresult;
                }
                #endregion
            }
            // The returned entity carries index, detail, fee detail and fee account data, and each
            // fee account holds its split rows.
            return BillEntity;
        }
        /// <summary>
        /// 绑定组装拆卸模板
        /// </summary>
        /// <param name="inputPlanQty"></param>
        /// <param name="assemblyType"></param>
        /// <param name="packetModelIDs"></param>
        /// <returns></returns>
        public PacketBillOutputEntity BindPacketModel(decimal? inputPlanQty, int assemblyType, List<int> packetModelIDs)
        {
            // This placeholder is replaced by the header query result, or the method throws.
            PacketBillOutputEntity BillEntity = new PacketBillOutputEntity();
            using (var db = DbContextFacotry.Create())
            {

                // The header is read from the first template id only, for the session user's EID
                // and the requested assembly type. An empty id list sends 0.
                var indexresult = db.Query<PacketBillOutputEntity>("[Web_Stat_BindPacketModelIndexQuery]",
                   new { BillNumberId = packetModelIDs.FirstOrDefault(), EID = SessionManager.EID, AssemblyType = assemblyType }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // A missing template header stops the binding with a MessageException.
                if (indexresult == null) throw new MessageException("获取组装拆卸模板错误！");
                BillEntity = indexresult;
                // Detail rows are read for every template id at once, joined by commas, so [3, 7]
                // is sent as "3,7". A null plan quantity is sent as 0.
                var detailresult = db.Query<PacketBillOutputDetailEntity>("[Web_Stat_BindPacketModelDetailQuery]"
                    , new { priceInfoIDs = string.Join(",", packetModelIDs), InputPlanQty = inputPlanQty ?? 0, AssemblyType = assemblyType }, commandType: CommandType.StoredProcedure).ToList();
                // Template rows are split by InOrOut in the same way LoadBill splits them.
                BillEntity.DetailsIn = detailresult.Where(k => ((BillBase_DetailsModel)k).InOrOut.Equals(0)).ToList();
                BillEntity.DetailsOut = detailresult.Where(k => ((BillBase_DetailsModel)k).InOrOut.Equals(1)).ToList();

            }
            return BillEntity;
        }
        /// <summary>
        /// 数据中心导用，兼容自定义列，注意编码问题
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResultInfo ImportBill(IDbContext dbContext, PacketBillEntity entity)
        {
            // Collects the outcome for the caller instead of returning a BillHandleResult.
            var result = new ResultInfo();
            // The caller's context becomes the shared context, and a transaction is begun only
            // when none is active yet.
            IDbContext = dbContext;
            if (!dbContext.HasBeginTransaction())
                dbContext.BeginTransaction();
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            // The import path runs SaveCore, the audit check procedure and the operation log, then
            // commits whatever transaction is active, including one the caller began.
            try
            {
                // The import type is set before saving so the index row records the data-center
                // origin.
                entity.ImportType = (int)ImportTypeEnum.BillImport;
                this.packetBillEntity = entity;
                // IsImport is read from the entity, so an import that sets it skips the
                // virtual-stock check inside SaveCore.
                SaveCore();
                // The audit-check procedure runs after the details exist, inside the same
                // transaction.
                UpdateBillAuditState(dbContext, packetBillEntity);
                // The operation log records the import with dealbid and bid as 0 and draft as
                // true, using the id assigned during the save.
                RecordBillOperationLog(packetBillEntity.BillNumberID, (int)packetBillEntity.BillType, entity.BillCode, entity.BillDate, 0, 0, packetBillEntity.EID, packetBillEntity.DID, packetBillEntity.TotalMoney, BillOperationType.BillImport, true);

                // The result is marked successful before the commit. A failing commit throws past
                // this catch block.
                result.Success("");
                if (dbContext.HasBeginTransaction())
                    dbContext.Commit();

                return result;
            }
            catch (BillHandleResultException ex)
            {
                // Only BillHandleResultException is handled here. Other exception types reach the
                // caller with the transaction still open.
                string message = ex.HandleResult.Message;
                // A duplicate-code prompt meant for interactive saving is replaced with a plain
                // import failure.
                if (message.IndexOf("是否由系统自动生成新的单据编号？") > -1)
                {
                    message = "单据编号重复，导入失败！";
                }
                if (dbContext.HasBeginTransaction())
                    dbContext.Rollback();
                // The caller receives the error text through the result, and the transaction has
                // been rolled back.
                result.Error(message);
                return result;
            }
        }
        /// <summary>
        /// Writes one operation record for any bill. Both the logger action and its IsWrite check
        /// use the "BillOperationLogExecute" name, so logging can be switched off without a code
        /// change.
        /// </summary>
        public void RecordBillOperationLog(long BillNumberID, int BillType, string BillCode, string BillDate, int dealbid, int bid, int eid, int did, decimal ntotalmoney, BillOperationType type, bool draft)
        {
            // The resolved action may be null, in which case nothing is logged.
            ILoggerAction billoperationlogAction = IocInstance.Resolve<ILoggerAction>("BillOperationLogExecute");
            if (billoperationlogAction != null && billoperationlogAction.IsWrite("BillOperationLogExecute"))
            {
                // The keys are lower case. The eid parameter and the session EID are stored
                // separately as eid and operateeid.
                IHashObject ho = new HashObject();
                ho.Add("billnumberid", BillNumberID);
                ho.Add("billtype", BillType);
                ho.Add("billcode", BillCode);
                ho.Add("billdate", BillDate);
                ho.Add("dealbid", dealbid);
                ho.Add("bid", bid);
                ho.Add("eid", eid);
                ho.Add("did", did);
                ho.Add("ntotalmoney", ntotalmoney);
                ho.Add("operationtype", type);
                ho.Add("operateeid", SessionManager.EID);
                ho.Add("draft", draft);
                // The client address is taken from the current request when one exists.
                ho.Add("ip", GetIP());

                LogWrite.BillOperation(ho);
            }
        }

        /// <summary>
        /// Looks for an address first in the forwarded header, then in REMOTE_ADDR, then in
        /// UserHostAddress. It keeps the first one that is not empty.
        /// </summary>
        private string GetIP()
        {
            // Outside an HTTP request, for example in background work, there is no address and an
            // empty string is returned.
            if (HttpContext.Current == null)
                return string.Empty;

            HttpRequest request = HttpContext.Current.Request;
            if (request == null)
                return string.Empty;

            string ip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];

            if (string.IsNullOrEmpty(ip))
            {
                ip = request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.UserHostAddress;
            }

            // The pattern accepts a single dotted IPv4 address with each part from 0 to 255.
            string regx = "^((2[0-4]\\d|25[0-5]|[01]?\\d\\d?)\\.){3}(2[0-4]\\d|25[0-5]|[01]?\\d\\d?)$";
            if (!string.IsNullOrEmpty(ip) && Regex.IsMatch(ip, regx))
            {
                return ip;
            }
            else
                return "127.0.0.1";
        }

        /// <summary>
        /// Runs on this.IDbContext with the transaction taken from dbContext, so both must refer to
        /// the same context.
        /// </summary>
        public void UpdateBillAuditState(IDbContext dbContext, PacketBillEntity entity)
        {
            // Names the stock index table for the audit check procedure, along with the bill id,
            // type and DID.
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@BillNumberId", entity.BillNumberID);
            p.Add("@BillType", (int)entity.BillType);
            p.Add("@DID", entity.DID);
            p.Add("@TableName", "Bill_StockIndex");

            // Runs within the import transaction, after SaveCore has written the index and
            // details.
            this.IDbContext.Execute("GP_BillAuditCheck", p, dbContext.Transaction, null, CommandType.StoredProcedure);    
        }
        /// <summary>
        /// 整单修改保存，不能过账，可兼容自定义列
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult AllModifySave(PacketBillEntity entity, IDbContext db)
        {
            // Works on the caller's context and opens, commits and rolls back nothing itself, so
            // the caller decides the outcome of the whole change.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            this.packetBillEntity = entity;
            // AllModifyPass reads this same context afterwards, so AllModifySave has to run first
            // on the same instance.
            IDbContext = db;
            try
            {
                SaveCore();
                // Remarks and custom columns of already generated expense bills are refreshed in
                // place, not regenerated.
                SaveFeeCustomColumnsCore();
            }
            catch (BillHandleResultException ex)
            {
                // Errors are returned as a result without a rollback, and the caller's transaction
                // still holds any partial writes.
                return ex.HandleResult;
            }
            catch
            {
                // Other exceptions reach the caller unchanged.
                throw;
            }
            return new BillHandleResult()
            {
                BillNumberid = packetBillEntity.BillNumberID,
                BillCode = entity.BillCode,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
        }
        /// <summary>
        /// 整单修改过账
        /// </summary>
        /// <returns></returns>
        public BillHandleResult AllModifyPass()
        {
            // The order matters. Old expense bills and vouchers are reversed and removed first,
            // and only then is the stock bill posted and new ones generated. Without this the bill
            // would end up with both old and new linked documents. IDbContext and packetBillEntity
            // must already be set, as AllModifySave does. This method opens and commits no
            // transaction of its own.
            try
            {
                // These record which linked bill failed a reversal, so the error result can point
                // at it.
                long FundBillNumberId = 0;
                long CredenceBillNumberId = 0;
                int msgCode = 0;
                string msgInfo = "";
                // msgCode and msgInfo are reset inside DealFundBill. A nonzero code aborts before
                // any voucher is touched.
                DealFundBill(ref msgCode, ref msgInfo, ref FundBillNumberId);
                // A failed expense-bill reversal stops the method before vouchers, posting or
                // generation run.
                if (msgCode != 0)
                {
                    // When the procedure gave no text, the message carries the code, so code 5
                    // produces a message ending in 【5】.
                    BillHandleResultException.ThrowError(true, string.IsNullOrEmpty(msgInfo) ? string.Format("单据过账失败，请确认后重试！【{0}】", msgCode) : msgInfo);
                    IDbContext.Rollback();
                    return new BillHandleResult()
                    {
                        BillNumberid = FundBillNumberId,
                        Type = MsgType.WithError,
                        Message = msgInfo
                    };
                }
                // The same codes are reused here, and DealCredenceBill resets them before use.
                DealCredenceBill(ref msgCode, ref msgInfo, ref CredenceBillNumberId);
                // A failed voucher reversal stops the method in the same way, before posting.
                if (msgCode != 0)
                {
                    BillHandleResultException.ThrowError(true, string.IsNullOrEmpty(msgInfo) ? string.Format("单据过账失败，请确认后重试！【{0}】", msgCode) : msgInfo);
                    IDbContext.Rollback();
                    return new BillHandleResult()
                    {
                        BillNumberid = CredenceBillNumberId,
                        Type = MsgType.WithError,
                        Message = msgInfo
                    };
                }
                // Posting and fee or voucher generation run only after both reversals passed.
                PassCore();

                // New expense bills and a new voucher are generated from the current fee accounts,
                // replacing the ones just removed.
                if (packetBillEntity.BillType == BillType.PACKET_VCHTYPE)
                {
                    AutoGenerateFeeCore();
                    AutoGenerateCredenceCore();
                    if (BaseUtil == null)
                        BaseUtil = new BaseDomainService(IDbContext);
                    BaseUtil.BuyBillUpdatePtypePreSalePrice(packetBillEntity.BillNumberID, packetBillEntity.BillType);
                }
            }
            catch (BillHandleResultException ex)
            {
                return ex.HandleResult;
            }
            catch
            {
                throw;
            }
            // The success result carries both the id and the code of the modified bill.
            return new BillHandleResult()
            {
                BillNumberid = packetBillEntity.BillNumberID,
                BillCode = packetBillEntity.BillCode,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据过账成功！", packetBillEntity.BillCode)
            };
        }

        #region private
        /// <summary>
        /// 核心的通用的保存基本信息和明细信息，修改单据中也需要用
        /// </summary>
        private void SaveCore()
        {
            // The order is needed because BillIndexSave assigns the id of a new bill. Details,
            // annexes, fee accounts, quantities, custom columns and seeds all use
            // packetBillEntity.BillNumberID afterwards.
            BaseUtil = new BaseDomainService(this.IDbContext);
            // Validation runs before anything is written, so a rejected bill leaves no partial
            // rows.
            Validator = new PacketBillDomainValidator(this.IDbContext, this.packetBillEntity);
            Validator.ProcessValidation(true, false);

            // For a new bill this replaces BillNumberID -1 with the database id.
            this.BillIndexSave();

            // In rows, out rows, serials and fee details are written in one procedure call.
            this.BillDetailDTSave();
            // Attached file ids are saved against the bill id that is now known.
            BaseUtil.SaveAnnex(packetBillEntity.BillType, packetBillEntity.FileIDList, packetBillEntity.BillNumberID);
            // Fee accounts are stored with the bill, and AutoGenerateFeeCore later reads them to
            // create expense bills.
            BaseUtil.SaveFeeAccount(packetBillEntity.FeeAccount, packetBillEntity.BillNumberID, packetBillEntity.BillType);

            // Quantities are re-dealt for ordinary saves, and for full modification only when core
            // data changed.
            if (!packetBillEntity.IsAllModify || (packetBillEntity.IsAllModify && packetBillEntity.IsCoreDataModify))
            {
                // The first argument is false for every save path here.
                BaseUtil.BillDealQTY(false, packetBillEntity.BillNumberID, packetBillEntity.BillType);
            }
            // Header, detail and fee-account custom columns are saved together for this bill id
            // and type.
            BaseUtil.CustomColumnsSave(packetBillEntity.BillNumberID, (int)packetBillEntity.BillType,
                packetBillEntity.UserDefineIndex, packetBillEntity.UserDefineDetail, packetBillEntity.UserDefineFeeAccount);

            // Code seeds are stored at save time under setting "0". Setting "2" stores them at
            // posting time in PassCore instead.
            if (UserConfigSetting.BillCodeCreateTime == "0")
            {
                BaseUtil.SaveSeed(packetBillEntity.BillNumberID, packetBillEntity.BillDate, packetBillEntity.BillType, packetBillEntity.BillCode);
            }

            // Imports skip the virtual-stock check. Other saves run it only when core data
            // changed.
            if (!packetBillEntity.IsImport)
            {
                if (packetBillEntity.IsCoreDataModify)
                {
                    // Virtual stock is checked after the details are written, so the check sees
                    // the rows just saved.
                    this.Validator.CheckVirtualStock();
                }
            }
        }
        /// <summary>
        /// 核心的过账方法
        /// </summary>
        private void PassCore()
        {
            // The validator is rebuilt here because AllModifyPass reaches PassCore without a
            // SaveCore on the same call.
            this.Validator = new PacketBillDomainValidator(this.IDbContext, packetBillEntity);
            Validator.PassProcessValidation();
            BaseUtil = new BaseDomainService(this.IDbContext);
            int returnValue = 0;
            string returnMessage = string.Empty;
            try
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@Poster", SessionManager.EID);
                p.Add("@intBillNumberID", packetBillEntity.BillNumberID);
                p.Add("@intBillType", (int)packetBillEntity.BillType);
                p.Add("@IsAllModify", packetBillEntity.IsAllModify);
                // The procedure reports its result through @intReturn and @strMsg instead of a
                // result set.
                p.Add("@intReturn", 0, System.Data.DbType.Int32, ParameterDirection.Output, null, 0, 0);

                p.Add("@strMsg", string.Empty, System.Data.DbType.String, ParameterDirection.Output, null, 0, 0);
                // The posting runs within the transaction of the caller.
                this.IDbContext.Execute("GP_Post_Stock", p, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                // The output values are read only after Execute returns without an exception.
                returnValue = p.Get<int>("@intReturn");
                returnMessage = p.Get<string>("@strMsg");
            }
            catch (Exception ex)
            {
                // Any database error while posting is turned into BillHandleResultException, so
                // callers roll back and return a result.
                BillHandleResultException.ThrowError(true, ErrorType.PassError, ex);
            }
            // A negative code fails the posting. Its own message is used when the procedure gave
            // one. Otherwise a generic message with the code is used, so -3 with no text ends in
            // 【-3】.
            if (returnValue < 0)
            {
                BillHandleResultException.ThrowError(!string.IsNullOrEmpty(returnMessage), returnMessage);
                BillHandleResultException.ThrowError(true, string.Format("单据过账失败，请确认后重试！【{0}】", returnValue));
            }
          
            // Under setting "2" the code seed is stored only after posting succeeded.
            if (UserConfigSetting.BillCodeCreateTime == "2")
            {
                BaseUtil.SaveSeed(packetBillEntity.BillNumberID, packetBillEntity.BillDate, packetBillEntity.BillType, packetBillEntity.BillCode);
            }
        }
        /// <summary>
        /// 批量生成费用报销单与报销凭证
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="db"></param>
        public void BatchAutoGenerateFee(long billNumberID, IDbContext db)
        {
            // Fees are generated from the stored bill rather than from an entity in memory, using
            // the caller's context and transaction.
            this.IDbContext = db;
            this.packetBillEntity = LoadBacthBill(billNumberID);
            // A fee account with a settlement unit and a payment account but a zero amount blocks
            // generation.
            BillHandleResultException.ThrowError(packetBillEntity.FeeAccount != null && packetBillEntity.FeeAccount.Any(a => a.TotalFee == 0 && a.FeeBID != 0 && a.FeePayAID != 0), "有费用结算单位或者费用付款账户或者费用付款金额，但费用金额为0，不能过账！");
            // The same two generators as in posting run here, and neither posts the stock bill
            // itself.
            this.AutoGenerateFeeCore();
            this.AutoGenerateCredenceCore();
        }
        /// <summary>
        /// Repeats the LoadBill queries on the shared context inside its transaction. The detail
        /// rows use the PacketBillDetailEntity type, and custom fee columns are added.
        /// </summary>
        private PacketBillEntity LoadBacthBill(long billNumberID)
        {
            PacketBillEntity BillEntity = new PacketBillEntity();
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@billNumberID", billNumberID);
            // Passing the transaction lets the reads see rows written earlier in the same unit of
            // work.
            var indexresult = this.IDbContext.Query<PacketBillEntity>("[Web_Stat_StockBillIndexDraftQuery]", new { billNumberID = billNumberID }, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure).FirstOrDefault();
            if (indexresult == null) throw new MessageException("单据不存在");
            BillEntity = indexresult;

            var detailresult = this.IDbContext.Query<PacketBillDetailEntity>("[Web_Stat_PacketBillDetailDraftQuery]", new { billNumberID = billNumberID }, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure).ToList();
            // InOrOut is read directly here, with no cast to the base detail model.
            BillEntity.DetailsIn = detailresult.Where(k =>  k.InOrOut.Equals(0)).ToList();
            BillEntity.DetailsOut = detailresult.Where(k =>  k.InOrOut.Equals(1)).ToList();
            #region 加载账户信息
            List<FeeDetailEntity> feeDetailresult = this.IDbContext.Query<FeeDetailEntity>("[Web_QueryBillFeeDetails]",
                new { billNumberID = billNumberID, billType = (int)BillEntity.BillType }, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure).ToList();
            BillEntity.FeeDetails = feeDetailresult;

            List<FeeAccountEntity> feeAccountresult = this.IDbContext.Query<FeeAccountEntity>("[Web_QueryBillFeeAccount]",
                new { billNumberID = billNumberID, billType = (int)BillEntity.BillType }, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure).ToList();
            BillEntity.FeeAccount = feeAccountresult;
            foreach (FeeAccountEntity fea in BillEntity.FeeAccount)
            {
                List<FeeMulAccountDetailEntity> feeMulAccountDetailresult = this.IDbContext.Query<FeeMulAccountDetailEntity>("[Web_QueryBillFeeMulAccountDetail]",
                    new { feeAccountID = fea.FeeAccountID }, this.IDbContext.Transaction, commandType: CommandType.StoredProcedure).ToList();
                fea.FeeMulAccountDetails = feeMulAccountDetailresult;
            }
            // Custom fee columns are loaded only when fee accounts exist, so UserDefineFeeAccount
            // stays at its default otherwise.
            if (BillEntity.FeeAccount != null && BillEntity.FeeAccount.Count > 0)
            {
                QueryBillUserDefineDetailsDto dto = new QueryBillUserDefineDetailsDto();
                dto.BillNumberId = BillEntity.BillNumberID;
                dto.BillType = BillEntity.BillType;
                // The provider reads the custom fee columns for this bill and binds them onto each
                // fee account row.
                QueryBillUserDefineDataProvider prov = new QueryBillUserDefineDataProvider();
                var getFeeAccounts = prov.GetFeeAccountsData(dto);
                BillEntity.FeeAccount.ForEach(item => prov.SetUserDefineFeeAccountsDataBinder(getFeeAccounts, item));
                // The same custom rows are kept on the entity, so AutoGenerateFeeCore can copy
                // them onto the generated expense bills.
                BillEntity.UserDefineFeeAccount = getFeeAccounts.ToList();
            }
            #endregion
            return BillEntity;
        }
        /// <summary>
        /// 生成费用单
        /// </summary>
        private void AutoGenerateFeeCore()
        {
            // Fee-account rows are grouped by settlement unit (FeeBID). Each group becomes one
            // draft expense bill that is saved and posted, so three rows over two units give two
            // expense bills.
            var feeauto = from a in packetBillEntity.FeeAccount
                          group a by a.FeeBID into data
                          select new
                          {
                              // Each group draws its own code from GetBillCode. The payment
                              // account depends on the split rows: none gives AID 0, one distinct
                              // FeePayAID gives that id, and several give -9999 with IfMulAccount
                              // true. TotalMoney, NTotalMoney and ShareFee each equal the group's
                              // fee sum.
                              KEY = data.Key,
                              FeeAccounts = data,
                              ExpenseBill = new ExpenseBillEntity()
                              {
                                  BillNumberID = -1,
                                  BillDate = packetBillEntity.BillDate,
                                  BillCode = GetBillCode(IDbContext, BillType.EXPENSE_VCHTYPE, packetBillEntity.BillDate, packetBillEntity.SID, packetBillEntity.EID, packetBillEntity.EFullname, packetBillEntity.MakerName, packetBillEntity.DFullName, data.FirstOrDefault(a => a.FeeBID == data.Key).BFullName, ""),
                                  DealBID = data.Key,
                                  BID = data.Key,
                                  SID = packetBillEntity.SID,
                                  AID = (data.SelectMany(a => a.FeeMulAccountDetails).Count() == 0 ? 0 : data.SelectMany(a => a.FeeMulAccountDetails).GroupBy(a => a.FeePayAID).Count() == 1 ? (int)data.SelectMany(a => a.FeeMulAccountDetails).FirstOrDefault().FeePayAID : -9999),
                                  BillType = BillType.EXPENSE_VCHTYPE,
                                  Comment = string.Format("由组装拆卸单{0}，事前费用生成", packetBillEntity.BillCode),
                                  CreateDate = packetBillEntity.CreateDate,
                                  DID = packetBillEntity.DID,
                                  Draft = true,
                                  EID = packetBillEntity.EID,
                                  TotalMoney = data.Sum(a => a.TotalFee),
                                  ImportType = (int)ImportTypeEnum.GenerateBill,
                                  CID = 1,
                                  Rate = 1,
                                  Maker = packetBillEntity.Maker,
                                  Period = packetBillEntity.Period,
                                  TotalInMoney = data.SelectMany(a => a.FeeMulAccountDetails).Sum(a => a.TotalInMoney),
                                  NTotalInMoney = data.SelectMany(a => a.FeeMulAccountDetails).Sum(a => a.TotalInMoney),
                                  NTotalMoney = data.Sum(a => a.TotalFee),
                                  Explain = "",
                                  ShareFee = data.Sum(a => a.TotalFee),
                                  Details = (from a in data
                                             select new ExpenseBillDetailEntity
                                             {
                                                 // One expense line per fee-account row in the group,
                                                 // charged to FeeAID. __RowIndex is the row's
                                                 // position within the group, and a null comment
                                                 // becomes an empty remark.
                                                 AID = a.FeeAID,
                                                 BillType = BillType.EXPENSE_VCHTYPE,
                                                 DID = packetBillEntity.DID,
                                                 Draft = true,
                                                 EID = packetBillEntity.EID,
                                                 __RowIndex = data.ToList().IndexOf(a),
                                                 SID = packetBillEntity.SID,
                                                 Total = a.TotalFee,
                                                 NTotal = a.TotalFee,
                                                 Remarks = a.Comment == null ? "" : a.Comment,
                                                 TeamNo = "0",
                                                 ShareFee = a.TotalFee
                                             }).ToList(),
                                  IfMulAccount = (data.SelectMany(a => a.FeeMulAccountDetails).GroupBy(a => a.FeePayAID).Count() > 1 ? true : false),
                                  MultAType = (from a in data.SelectMany(a => a.FeeMulAccountDetails).ToLookup(a => a.FeePayAID)
                                               select new ATypeDetailEntity
                                               {
                                                   // Split rows are summed per FeePayAID. For example,
                                                   // rows of 30 and 20 on account 8 and 50 on account 9
                                                   // give two entries, with totals 50 and 50.
                                                   AID = (int)a.Key,
                                                   BillType = (int)BillType.EXPENSE_VCHTYPE,
                                                   NTotalInMoney = a.Sum(b => b.NTotalInMoney),
                                                   Total = a.Sum(b => b.TotalInMoney),
                                                   TotalInMoney = a.Sum(b => b.TotalInMoney)
                                               }).ToList(),
                                  FromBillNumberID = packetBillEntity.BillNumberID,
                                  FromBillType = packetBillEntity.BillType

                              },
                              ExpenseBillUserDefine = packetBillEntity.UserDefineFeeAccount
                          };
            // The query is deferred, so the groups, their bill codes and their totals are produced
            // while this loop enumerates it, one group at a time.
            foreach (var data in feeauto)
            {
                // Every group sees the whole custom fee list here, and the filtering below keeps
                // the rows that belong to this group.
                if (data.ExpenseBillUserDefine != null)
                {
                    List<int> uds = new List<int>();
                    List<UserDefineFeeAccountEntity> feeuserdefine = new List<UserDefineFeeAccountEntity>();
                    // Custom columns are matched to fee rows by FeeAccountID once any of them
                    // carries a saved id. Otherwise they are matched by position, which assumes
                    // UserDefineFeeAccount lines up index for index with FeeAccount.
                    if (packetBillEntity.UserDefineFeeAccount.Exists(t => t.FeeAccountID > 0))
                    {
                        // Suppose the group holds fee accounts 11 and 14. Then only custom rows
                        // whose FeeAccountID is 11 or 14 are copied.
                        uds = data.FeeAccounts.Select(t => t.FeeAccountID).ToList();
                        feeuserdefine = packetBillEntity.UserDefineFeeAccount.Where(f => uds.Contains((int)f.FeeAccountID)).ToList();
                    }
                    else
                    {
                        // The positional match uses IndexOf, so two equal entries in either list
                        // resolve to the first one's index.
                        uds = data.FeeAccounts.Select(t => packetBillEntity.FeeAccount.IndexOf(t)).ToList();
                        feeuserdefine = packetBillEntity.UserDefineFeeAccount.Where(f => uds.Contains(packetBillEntity.UserDefineFeeAccount.IndexOf(f))).ToList();
                    }
                    // The copied rows are renumbered from 0 within the group, and BillNumberID -1
                    // lets the expense service treat them as rows of a new bill.
                    data.ExpenseBill.UserDefineDetail = feeuserdefine.Select(a => new UserDefineBillDetailEntity()
                    {
                        BillNumberID = -1,
                        BillType = BillType.EXPENSE_VCHTYPE,
                        ID = 0,
                        InOrOut = 0,
                        BillDIY_Ud1 = a.BillDIY_Ud1,
                        BillDIY_Ud2 = a.BillDIY_Ud2,
                        BillDIY_Ud3 = a.BillDIY_Ud3,
                        BillDIY_Ud4 = a.BillDIY_Ud4,
                        BillDIY_Ud5 = a.BillDIY_Ud5,
                        BillDIY_Ud6 = a.BillDIY_Ud6,
                        BillDIY_Ud7 = a.BillDIY_Ud7,
                        BillDIY_Ud8 = a.BillDIY_Ud8,
                        BillDIY_Ud9 = a.BillDIY_Ud9,
                        BillDIY_Ud10 = a.BillDIY_Ud10,
                        BillDIY_Ud11 = a.BillDIY_Ud11,
                        BillDIY_Ud12 = a.BillDIY_Ud12,
                        BillDIY_Ud13 = a.BillDIY_Ud13,
                        BillDIY_Ud14 = a.BillDIY_Ud14,
                        BillDIY_Ud15 = a.BillDIY_Ud15,
                        BillDIY_Ud16 = a.BillDIY_Ud16,
                        BillDIY_Ud17 = a.BillDIY_Ud17,
                        BillDIY_Ud18 = a.BillDIY_Ud18,
                        BillDIY_Ud19 = a.BillDIY_Ud19,
                        BillDIY_Ud20 = a.BillDIY_Ud20,
                        BillDIY_Ud21 = a.BillDIY_Ud21,
                        BillDIY_Ud22 = a.BillDIY_Ud22,
                        BillDIY_Ud23 = a.BillDIY_Ud23,
                        BillDIY_Ud24 = a.BillDIY_Ud24,
                        BillDIY_Ud25 = a.BillDIY_Ud25,
                        BillDIY_Ud26 = a.BillDIY_Ud26,
                        BillDIY_Ud27 = a.BillDIY_Ud27,
                        BillDIY_Ud28 = a.BillDIY_Ud28,
                        BillDIY_Ud29 = a.BillDIY_Ud29,
                        BillDIY_Ud30 = a.BillDIY_Ud30,
                        BillDIY_Ud31 = a.BillDIY_Ud31,
                        BillDIY_Ud32 = a.BillDIY_Ud32,

                        BillDIYFullName_Ud26 = a.BillDIYFullName_Ud26,
                        BillDIYFullName_Ud27 = a.BillDIYFullName_Ud27,
                        BillDIYFullName_Ud28 = a.BillDIYFullName_Ud28,
                        BillDIYFullName_Ud29 = a.BillDIYFullName_Ud29,
                        BillDIYFullName_Ud30 = a.BillDIYFullName_Ud30,
                        BillDIYFullName_Ud31 = a.BillDIYFullName_Ud31,
                        __RowIndex = feeuserdefine.IndexOf(a)

                    }).ToList();
                }
                // This runs inside the caller's transaction. A failure here rolls back the packet
                // bill posting along with it.
                this._iExpenseBillDomainService.SaveAndPass(IDbContext, data.ExpenseBill);
            }

        }

        /// <summary>
        /// Refreshes remarks and custom columns on expense bills that an earlier posting generated,
        /// without reversing or regenerating them.
        /// </summary>
        private void SaveFeeCustomColumnsCore()
        {
            // The bills are read only to decide whether anything exists to update.
            string ExpenseBillsql = @"SELECT BillNumberID,BillType 
                FROM Bill_FundIndex
                WHERE FromBillNumberID=@intBillNumberID AND FromBillType=@intBillType AND RedWord=0 AND Draft=0 ";
            // The same bill id and type parameters serve both the existence query and the remark
            // update.
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@intBillNumberID", packetBillEntity.BillNumberID);
            p.Add("@intBillType", (int)packetBillEntity.BillType);
            // Only posted, non-reversed expense bills generated from this bill are selected.
            var ExpenseBillds = IDbContext.Select(ExpenseBillsql, p, IDbContext.Transaction);
            // A null result ends the method before any update runs.
            if (ExpenseBillds == null) return;
            // The remark of each expense line is copied from the fee-account comment. The match is
            // on source bill and fee account id (AID = FeeAID).
            string RemarkSql = @"UPDATE a
            SET Remarks=c.Comment
            FROM Bill_MoneyBill a
            INNER JOIN Bill_FundIndex b
            ON a.BillNumberID=b.BillNumberId AND a.BillType=b.BillType
            INNER JOIN Bill_FeeAccount c
            ON b.FromBillNumberID=c.BillnumberID AND b.FromBillType=c.BillType AND a.AID=c.FeeAID
            WHERE c.BillNumberID=@intBillNumberID AND c.BillType=@intBillType";
            // Every matching expense line is updated in one statement, within the same
            // transaction.
            IDbContext.Execute(RemarkSql, p, IDbContext.Transaction);
            // Custom-column rows are grouped by the expense bill they belong to (their
            // BillNumberID), and each group is saved onto that bill.
            var updateuserdefine = packetBillEntity.UserDefineFeeAccount.ToLookup(a => a.BillNumberID);
            // Each group key is the expense bill id stored on the custom row.
            foreach (var data in updateuserdefine)
            {
                // Filtering by the group's own key keeps every row of the group, so the count
                // check is false only when the group is empty.
                List<UserDefineFeeAccountEntity> feeuserdefine = data.Where(s => s.BillNumberID == data.Key).ToList();
                if (feeuserdefine.Count > 0)
                {
                    // Rows keep their saved BillID as ID here, which lets the expense service
                    // match existing custom rows rather than add new ones.
                    ExpenseBillEntity entity = new ExpenseBillEntity()
                    {
                        BillNumberID = data.Key,
                        BillType = BillType.EXPENSE_VCHTYPE,
                        UserDefineDetail = (from a in feeuserdefine
                                            select new UserDefineBillDetailEntity
                                            {
                                                BillNumberID = a.BillNumberID,
                                                BillType = BillType.EXPENSE_VCHTYPE,
                                                ID = a.BillID,
                                                InOrOut = 0,
                                                BillDIY_Ud1 = a.BillDIY_Ud1,
                                                BillDIY_Ud2 = a.BillDIY_Ud2,
                                                BillDIY_Ud3 = a.BillDIY_Ud3,
                                                BillDIY_Ud4 = a.BillDIY_Ud4,
                                                BillDIY_Ud5 = a.BillDIY_Ud5,
                                                BillDIY_Ud6 = a.BillDIY_Ud6,
                                                BillDIY_Ud7 = a.BillDIY_Ud7,
                                                BillDIY_Ud8 = a.BillDIY_Ud8,
                                                BillDIY_Ud9 = a.BillDIY_Ud9,
                                                BillDIY_Ud10 = a.BillDIY_Ud10,
                                                BillDIY_Ud11 = a.BillDIY_Ud11,
                                                BillDIY_Ud12 = a.BillDIY_Ud12,
                                                BillDIY_Ud13 = a.BillDIY_Ud13,
                                                BillDIY_Ud14 = a.BillDIY_Ud14,
                                                BillDIY_Ud15 = a.BillDIY_Ud15,
                                                BillDIY_Ud16 = a.BillDIY_Ud16,
                                                BillDIY_Ud17 = a.BillDIY_Ud17,
                                                BillDIY_Ud18 = a.BillDIY_Ud18,
                                                BillDIY_Ud19 = a.BillDIY_Ud19,
                                                BillDIY_Ud20 = a.BillDIY_Ud20,
                                                BillDIY_Ud21 = a.BillDIY_Ud21,
                                                BillDIY_Ud22 = a.BillDIY_Ud22,
                                                BillDIY_Ud23 = a.BillDIY_Ud23,
                                                BillDIY_Ud24 = a.BillDIY_Ud24,
                                                BillDIY_Ud25 = a.BillDIY_Ud25,
                                                BillDIY_Ud26 = a.BillDIY_Ud26,
                                                BillDIY_Ud27 = a.BillDIY_Ud27,
                                                BillDIY_Ud28 = a.BillDIY_Ud28,
                                                BillDIY_Ud29 = a.BillDIY_Ud29,
                                                BillDIY_Ud30 = a.BillDIY_Ud30,
                                                BillDIY_Ud31 = a.BillDIY_Ud31,
                                                BillDIY_Ud32 = a.BillDIY_Ud32,

                                                BillDIYFullName_Ud26 = a.BillDIYFullName_Ud26,
                                                BillDIYFullName_Ud27 = a.BillDIYFullName_Ud27,
                                                BillDIYFullName_Ud28 = a.BillDIYFullName_Ud28,
                                                BillDIYFullName_Ud29 = a.BillDIYFullName_Ud29,
                                                BillDIYFullName_Ud30 = a.BillDIYFullName_Ud30,
                                                BillDIYFullName_Ud31 = a.BillDIYFullName_Ud31,
                                                __RowIndex = feeuserdefine.IndexOf(a)

                                            }).ToList()
                    };
                    // Saves the custom columns onto the existing expense bill inside the current
                    // transaction.
                    this._iExpenseBillDomainService.CustomColumnsSave(IDbContext, entity);
                }
            }
        }
        private void AutoGenerateCredenceCore()
        {
            // With no fee-account rows, no voucher is created.
            if (packetBillEntity.FeeAccount.Count == 0)
                return;

            // The account picked here becomes the single offsetting row of the voucher.
            // QueryFirstOrDefault<int> returns 0 when no Ac_Items row has this UserCode, so row 0
            // then carries AID 0.
            int jAID = IDbContext.QueryFirstOrDefault<int>(@"SELECT top 1 Aid FROM Ac_Items WHERE UserCode = '1241'", null, IDbContext.Transaction);


            // One voucher per bill, built only when the bill has fee-account rows. Row 0 holds the
            // total of all fees on the side opposite to the per-fee rows, so the voucher balances.
            // For example, fees of 100 and 50 give row 0 J_Total 150, then fee rows with D_Total
            // 100 and D_Total 50. A net total of -30 moves the 30 to D_Total on row 0.
            AccountCredenceBillEntity entity = new AccountCredenceBillEntity()
            {
                BillNumberId = -1,
                BillDate = packetBillEntity.BillDate,
                BillCode = GetBillCode(IDbContext, BillType.ACCOUNT_CREDENCE_VCHTYPE, packetBillEntity.BillDate, packetBillEntity.SID, packetBillEntity.EID, packetBillEntity.EFullname, packetBillEntity.MakerName, packetBillEntity.DFullName, "", ""),
                SID = packetBillEntity.SID,
                BillType = BillType.ACCOUNT_CREDENCE_VCHTYPE,
                Comment = string.Format("由组装拆卸单{0}，事前费用生成", packetBillEntity.BillCode),
                CreateDate = packetBillEntity.CreateDate,
                DID = packetBillEntity.DID,
                Draft = true,
                EID = packetBillEntity.EID,
                ImportType = (int)ImportTypeEnum.GenerateBill,
                Maker = packetBillEntity.Maker,
                Period = packetBillEntity.Period,
                Explain = "",
                FromBillNumberID = (int)packetBillEntity.BillNumberID,

                FromBillType = (int)packetBillEntity.BillType,
                CID = 1,
                Rate = 1,
                Details = packetBillEntity.FeeAccount.Sum(a => a.TotalFee) == 0 ? new List<AccountCredenceBillEntityDetail>() : new List<AccountCredenceBillEntityDetail>()
                {
                     new AccountCredenceBillEntityDetail()
                    {
                        // If the fees sum to exactly zero, Details starts empty and only the
                        // per-fee rows below are added, so no offsetting row exists.
                        AID=jAID,
                        J_Total = packetBillEntity.FeeAccount.Sum(a => a.TotalFee) < 0?0:packetBillEntity.FeeAccount.Sum(a => a.TotalFee),
                        NJ_Total = packetBillEntity.FeeAccount.Sum(a => a.TotalFee) < 0?0:packetBillEntity.FeeAccount.Sum(a => a.TotalFee),
                        D_Total = packetBillEntity.FeeAccount.Sum(a => a.TotalFee) < 0? -packetBillEntity.FeeAccount.Sum(a => a.TotalFee) : 0,
                        ND_Total =packetBillEntity.FeeAccount.Sum(a => a.TotalFee) < 0? -packetBillEntity.FeeAccount.Sum(a => a.TotalFee): 0,
                        SID=packetBillEntity.SID,
                        Draft=true ,
                        CID=1,
                        Rate=1,
                        __RowIndex=0,
                        Remarks=""
                }
                },

            };
            // Row 0 is taken by the offsetting row, so fee rows are numbered from 1 in FeeAccount
            // order.
            int i = 1;
            // For example, a single fee of -20 gives row 0 D_Total 20, and the fee row gets
            // J_Total 20 on FeeAID.
            entity.Details.AddRange(from a in packetBillEntity.FeeAccount
                                    select new AccountCredenceBillEntityDetail
                                    {
                                        // A positive fee goes to D_Total and a negative fee goes
                                        // to J_Total as its absolute value. This is the reverse of
                                        // row 0. The N* columns take NTotalFee for the amount but
                                        // test the sign of TotalFee.
                                        AID = a.FeeAID,
                                        D_Total = a.TotalFee < 0 ? 0 : a.TotalFee,
                                        ND_Total = a.NTotalFee < 0 ? 0 : a.NTotalFee,
                                        J_Total = a.TotalFee < 0 ? -a.TotalFee : 0,
                                        NJ_Total = a.TotalFee < 0 ? -a.NTotalFee : 0,
                                        SID = packetBillEntity.SID,
                                        Draft = true,
                                        CID = 1,
                                        Rate = 1,
                                        __RowIndex = i++,
                                        Remarks = ""
                                    });
            // The voucher is saved and posted through the shared context, so it commits or rolls
            // back together with the stock bill.
            this._iaccountCredenceBillDomainService.SaveAndPass(IDbContext, entity);

        }

        private void BillIndexSave()
        {
            // BillNumberID -1 means a new bill. The insert procedure returns the new id, which
            // replaces -1 on the entity. Any other id updates the existing row.
            if (this.packetBillEntity.BillNumberID == -1)
            {
                // Holds the new id. It stays 0 when an exception is turned into a bill error,
                // because that error throws before the id is used.
                Int32 returnValue = 0;
                try
                {

                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@BillDate", this.packetBillEntity.BillDate);
                    p.Add("@BillCode", this.packetBillEntity.BillCode);
                    p.Add("@BillType", this.packetBillEntity.BillType);
                    p.Add("@EID", this.packetBillEntity.EID);
                    p.Add("@KInID", this.packetBillEntity.KInID);
                    p.Add("@KOutID", this.packetBillEntity.KOutID);
                    p.Add("@DID", this.packetBillEntity.DID);
                    p.Add("@SID", this.packetBillEntity.SID);
                    p.Add("@Maker", this.packetBillEntity.Maker);
                    p.Add("@TotalMoney", this.packetBillEntity.TotalMoney);
                    p.Add("@TotalQty", this.packetBillEntity.TotalQty);
                    p.Add("@Period", this.packetBillEntity.Period);
                    p.Add("@Explain", this.packetBillEntity.Explain);
                    p.Add("@Comment", this.packetBillEntity.Comment);
                    // New bills are always inserted as drafts, and posting is done separately by
                    // PassCore.
                    p.Add("@Draft", true);
                    // The audit status chosen by Save or Pass is stored with the new index row.
                    p.Add("@IfAudit", packetBillEntity.IfAudit);
                    p.Add("@ImportType", this.packetBillEntity.ImportType);
                    p.Add("@ATID", this.packetBillEntity.ATID);
                    p.Add("@PacketDiff", this.packetBillEntity.PacketDiff);
                    p.Add("@PrePriceNum", this.packetBillEntity.PrePriceNum);
                    p.Add("@totalfee", this.packetBillEntity.TotalFee);
                    p.Add("@feetotalinmoney", this.packetBillEntity.FeeTotalInMoney);
                    p.Add("@returnValue", 0, System.Data.DbType.Int32, ParameterDirection.Output, null, 0, 0);
                    // The insert runs inside the current transaction, so a later failure in
                    // SaveCore removes the new row as well.
                    this.IDbContext.Execute("Gp_InsertStockIndex", p, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                    returnValue = p.Get<Int32>("@returnValue");
                }
                catch (SqlException sqlEx)
                {
                    // The raw SQL error is logged before it is converted into a message for the
                    // user.
                    this.Logger.Error(sqlEx);
                    // Severity 16 errors carry a message raised by the procedure and are shown as
                    // they stand. Other SQL errors get a generic message.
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

                // The id is only accepted when it is non-negative. A negative value fails.
                if (returnValue < 0)
                {
                    // A negative id aborts the save with the code included in the message.
                    BillHandleResultException.ThrowError(true, string.Format("创建单据索引失败，请确认后重试！ {0}", returnValue));
                }
                // From here on, the details, annexes, fee accounts and seeds use the real id.
                this.packetBillEntity.BillNumberID = returnValue;
            }
            else
            {
                // The update procedure reports a status code and a message instead of an id.
                Int32 returnValue = 0;
                string returnMessage = string.Empty;
                try
                {

                    SqlDbParameters p = new SqlDbParameters();
                    p.Add("@BillNumberId", this.packetBillEntity.BillNumberID);
                    p.Add("@BillDate", this.packetBillEntity.BillDate);
                    p.Add("@BillCode", this.packetBillEntity.BillCode);
                    p.Add("@BillType", this.packetBillEntity.BillType);
                    p.Add("@EID", this.packetBillEntity.EID);
                    p.Add("@KInID", this.packetBillEntity.KInID);
                    p.Add("@KOutID", this.packetBillEntity.KOutID);
                    p.Add("@DID", this.packetBillEntity.DID);
                    p.Add("@SID", this.packetBillEntity.SID);
                    // The session user is stored as reviser, while the maker of the bill is left
                    // unchanged.
                    p.Add("@Reviser", SessionManager.EID);
                    p.Add("@TotalMoney", this.packetBillEntity.TotalMoney);
                    p.Add("@TotalQty", this.packetBillEntity.TotalQty);
                    p.Add("@Period", this.packetBillEntity.Period);
                    p.Add("@Explain", this.packetBillEntity.Explain);
                    p.Add("@Comment", this.packetBillEntity.Comment);
                    p.Add("@IfAudit", packetBillEntity.IfAudit);
                    p.Add("@ImportType", this.packetBillEntity.ImportType);
                    p.Add("@ATID", this.packetBillEntity.ATID);
                    p.Add("@IfCargo", 0);
                    p.Add("@PacketDiff", this.packetBillEntity.PacketDiff);
                    p.Add("@PrePriceNum", this.packetBillEntity.PrePriceNum);
                    p.Add("@totalfee", this.packetBillEntity.TotalFee);
                    p.Add("@feetotalinmoney", this.packetBillEntity.FeeTotalInMoney);
                    // Full modification is flagged, so the procedure can update a bill that has
                    // already been posted.
                    p.Add("@IsAllModify", packetBillEntity.IsAllModify);
                    p.Add("@intReturn", 0, System.Data.DbType.Int32, ParameterDirection.Output, null, 0, 0);
                    p.Add("@strMsg", string.Empty, System.Data.DbType.String, ParameterDirection.Output, null, 0, 0);
                    // The update runs inside the current transaction.
                    this.IDbContext.Execute("Gp_UpdateStockIndex", p, this.IDbContext.Transaction, null, CommandType.StoredProcedure);
                    returnValue = p.Get<Int32>("@intReturn");
                    returnMessage = p.Get<string>("@strMsg");
                }
                catch (SqlException sqlEx)
                {
                    // SQL errors on update follow the same severity-16 rule as on insert.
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

                // Any negative code fails the update. The second call covers every code except -1
                // and includes the procedure's message.
                if (returnValue < 0)
                {
                    // A return of -1 means the draft no longer exists. Other negative codes report
                    // the procedure message.
                    BillHandleResultException.ThrowError(returnValue == -1, "这是一张无效或者是被删除了的草稿单据，请确认后重试！");
                    BillHandleResultException.ThrowError(true, string.Format("更新单据索引失败，请确认后重试！ {0}", returnMessage));
                }
            }
        }
        /// <summary>
        /// 保存单据明细信息. 细节清单不进行保存
        /// </summary>
        private void BillDetailDTSave()
        {
            // Fee details are appended before the rows are built, and everything is sent together
            // in one procedure call.
            BaseUtil.AppendFeeToTable(packetBillEntity.FeeDetails, packetBillEntity.BillType, packetBillEntity.BillNumberID);
            // The column order must match what GP_InsertPacketBillDT expects from the @details
            // table.
            string[] columnNames = {
                                   "ID","BillNumberID","PID",
                                   "InOrOut","Remarks","InputCostPrice","GoodsCostOrder",
                                   "GoodsNumber","ProduceDate","ValidDate",
                                   "GoodsCostPrice",
                                   "IsInputCostPrice","KID","SID",
                                   "CostPrice","Qty","CostTotal",
                                   "UID","MUID","FloatUID","FloatUnitRate","FloatQty","MUnitRate","MQty",
                                   "CargoID","ItemID",
                                   "RedWord","ShowOrder","Draft","BillType","Price","Total","TotalFee","ShareFee","SumSharedPrice","SumSharedTotal"
                                   };

            // Columns are added without a type, so DataTable gives each one the string type.
            DataTable dt = new DataTable();
            // Serial rows from both sides are gathered here and sent as one table.
            List<SerialInOutEntity> serialDt = new List<SerialInOutEntity>();
            foreach (var name in columnNames)
            {
                dt.Columns.Add(name);
            }
            // Out rows get Price -1 and zero totals because their cost comes from stock. Only the
            // costing settings below keep the detail's own cost price. Otherwise -1 is stored.
            packetBillEntity.DetailsOut.ForEach(detail =>
            {

                // -1 is the stored cost price whenever the costing setting does not take the
                // detail's own value.
                int costPriceTemp = -1;
                // Out-row serials are tagged 1, matching the InOrOut value of the row.
                BaseUtil.AppendSerialToTable(serialDt, detail.Serial, detail.Remarks1, detail.Remarks2, packetBillEntity.BillNumberID, detail.__RowIndex, 1);
                DataRow row = dt.NewRow();
                row["ID"] = detail.ID;
                row["BillNumberID"] = packetBillEntity.BillNumberID;
                row["PID"] = detail.PID;
                row["InOrOut"] = 1;
                row["Remarks"] = detail.Remarks;
                row["InputCostPrice"] = detail.InputCostPrice;
                row["GoodsCostOrder"] = detail.GoodsCostOrder;
                row["GoodsNumber"] = detail.GoodsNumber;
                row["ProduceDate"] = detail.ProduceDate;
                row["ValidDate"] = detail.ValidDate;

                //如果是指定批次出库，需要取出当前成本
                //行上是取出库的细节的成本，提取工艺优化成本
                //行外是用出仓单价

                row["GoodsCostPrice"] = UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && detail.CostingMethod == 3) ? detail.GoodsCostPrice : costPriceTemp;
                row["IsInputCostPrice"] = detail.IsInputCostPrice;
                row["KID"] = detail.KID;
                row["SID"] = packetBillEntity.SID;
                // Out rows keep the cost figures that came with the detail, while their sale-side
                // totals are zeroed below.
                row["CostPrice"] = detail.CostPrice;
                row["Qty"] = detail.Qty;
                row["CostTotal"] = detail.CostTotal;
                row["UID"] = detail.UID;
                row["MUID"] = detail.MUID;
                row["FloatUID"] = detail.FloatUID;
                row["FloatUnitRate"] = detail.FloatUnitRate;
                row["FloatQty"] = detail.FloatQty;
                row["MUnitRate"] = detail.MUnitRate;
                row["MQty"] = detail.MQty;
                row["CargoID"] = detail.CargoID;
                row["ItemID"] = detail.ItemID;
                row["RedWord"] = detail.RedWord;
                // ShowOrder takes the row index from the grid, so the in and out sides can each
                // repeat the same index values.
                row["ShowOrder"] = detail.__RowIndex;
                row["Draft"] = true;
                row["BillType"] = (int)packetBillEntity.BillType;
                row["Price"] = -1;
                row["Total"] = 0;
                row["TotalFee"] = 0;
                row["ShareFee"] = 0;
                row["SumSharedPrice"] = 0;
                row["SumSharedTotal"] = 0;
                dt.Rows.Add(row);
            });
            // In rows are added after all out rows, so the table lists out rows first.
            packetBillEntity.DetailsIn.ForEach(detail =>
            {
                int costPriceTemp = -1;
                // In-row serials are tagged 0.
                BaseUtil.AppendSerialToTable(serialDt, detail.Serial, detail.Remarks1, detail.Remarks2, packetBillEntity.BillNumberID, detail.__RowIndex, 0);
                DataRow row = dt.NewRow();
                row["ID"] = detail.ID;
                row["BillNumberID"] = packetBillEntity.BillNumberID;
                row["PID"] = detail.PID;
                row["InOrOut"] = 0;
                row["Remarks"] = detail.Remarks;
                row["InputCostPrice"] = detail.InputCostPrice;
                row["GoodsCostOrder"] = detail.GoodsCostOrder;
                row["GoodsNumber"] = detail.GoodsNumber;
                row["ProduceDate"] = detail.ProduceDate;
                row["ValidDate"] = detail.ValidDate;
                // For in rows under these costing settings, the unit cost includes the shared fee.
                // For example, Total 100 plus TotalFee 20 over Qty 4 gives 30.
                row["GoodsCostPrice"] = UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && detail.CostingMethod == 3) ?
                    (detail.Total + detail.TotalFee) / detail.Qty : costPriceTemp;
                row["IsInputCostPrice"] = detail.IsInputCostPrice;
                row["KID"] = detail.KID;
                row["SID"] = packetBillEntity.SID;
                // For in rows, the entered price and total become the cost price and cost total.
                row["CostPrice"] = detail.Price;
                row["Qty"] = detail.Qty;
                row["CostTotal"] = detail.Total;
                row["UID"] = detail.UID;
                row["MUID"] = detail.MUID;
                row["FloatUID"] = detail.FloatUID;
                row["FloatUnitRate"] = detail.FloatUnitRate;
                row["FloatQty"] = detail.FloatQty;
                row["MUnitRate"] = detail.MUnitRate;
                row["MQty"] = detail.MQty;
                row["CargoID"] = detail.CargoID;
                row["ItemID"] = detail.ItemID;
                row["RedWord"] = detail.RedWord;
                row["ShowOrder"] = detail.__RowIndex;
                // Under full modification, in rows are written as non-draft, while out rows stay
                // draft.
                row["Draft"] = this.packetBillEntity.IsAllModify ? false : true;
                row["BillType"] = (int)packetBillEntity.BillType;
                row["Price"] = detail.Price;
                row["Total"] = detail.Total;
                row["TotalFee"] = detail.TotalFee;
                row["ShareFee"] = detail.ShareFee;
                row["SumSharedPrice"] = detail.SumSharedPrice;
                row["SumSharedTotal"] = detail.SumSharedTotal;
                dt.Rows.Add(row);
            });
            // Any failure while writing details is converted into a bill error with a fixed or
            // SQL-supplied message.
            try
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@IsAllModify", packetBillEntity.IsAllModify);
                p.Add("@details", dt);
                // Serial rows go as their own table, using the same bill id as the details.
                p.Add("@serials", serialDt.ToDataTable());
                // Fee details are sent as the list appended by AppendFeeToTable.
                p.Add("@FeeDetails", packetBillEntity.FeeDetails.ToDataTable());
                IDbContext.Execute("GP_InsertPacketBillDT", p, IDbContext.Transaction, null, CommandType.StoredProcedure);
            }
            catch (SqlException sqlEx)
            {
                this.Logger.Error(sqlEx);
                // Severity 16 errors show the procedure's own text. Other errors show a fixed
                // message.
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
        /// <summary>
        /// 获取编码(注意此函数中的日期)
        /// </summary>
        /// <returns></returns>
        private string GetBillCode(IDbContext db, BillType billType, string billDate, int sid, int eid, string efullname, string markerName, string dfullname, string dealbfullname, string wfullname)
        {
            // The code is returned through the @BCode output parameter, not through the result
            // set.
            var code = string.Empty;
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@BCode", string.Empty, System.Data.DbType.String, ParameterDirection.Output, null, 0, 0);
            p.Add("@BType", billType);
            if (this.IfAutoBillCode(db, (int)billType))
            {
                p.Add("@Month", efullname);
                p.Add("@Day", "");
            }
            else
            {
                // Without automatic numbering the month and day come from the server clock at call
                // time, not from billDate.
                p.Add("@Month", Convert.ToString(DateTime.Now.Month));
                p.Add("@Day", Convert.ToString(DateTime.Now.Day));
            }
            p.Add("@BillDate", billDate);
            // The bill flag is taken from the bill type's settings.
            p.Add("@BillFlag", billType.BillSettings(2));
            p.Add("@sid", sid);
            p.Add("@DFullName", dfullname);
            p.Add("@DealBFullName", dealbfullname);
            p.Add("@WFullName", wfullname);
            p.Add("@CEFullName", markerName);
            // Bill id 0 with needUpdateCodeSeed false asks only for a code, without storing a seed
            // for any bill.
            p.Add("@BillNumberId", 0);
            p.Add("@needUpdateCodeSeed", false);
            // The query runs inside the current transaction, and its result set is not used.
            var result = db.Query("Gp_GetBillCode", p, db.Transaction, commandType: CommandType.StoredProcedure);
            // Returns the code the procedure wrote to the output parameter.
            code = p.Get<string>("@BCode");
            return code;
        }
        /// <summary>
        /// 是否自动产生单号 --根据当前用户的自动生成单号设置来判断
        /// </summary>
        /// <param name="db"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        private bool IfAutoBillCode(IDbContext db, int billType)
        {
            // Without a BillCodeConfig row, automatic numbering counts as off.
            var config = db.Query("SELECT TOP 1 value FROM Sys_Userconfig WHERE ConfigName='BillCodeConfig'", null, db.Transaction).FirstOrDefault();
            if (config == null)
            {
                return false;
            }
            // A code configuration row must exist for this bill type.
            var list = db.Query("SELECT TOP 1 * FROM Sys_CodeConfig WHERE BillType=@billType", new { billType = billType }, db.Transaction).ToList();
            // Both conditions are required. For example, value "1" with no Sys_CodeConfig row for
            // the type returns false.
            if (list.Count > 0 && config.value == "1")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 事后触发
        /// </summary>
        private void AfterPassCommitHandle()
        {
            // Refreshes the cached product info only for this bill type, and only when price
            // auto-update on posting is turned on.
            if ((packetBillEntity.BillType == BillType.PACKET_VCHTYPE) &&
               UserConfigSetting.PacketAndReceiveBillPassAutoUpdateSalePrice)
                PtypeBaseInfoSetting.RefreshPartCacheBaseInfoWrap();
        }

        /// <summary>
        /// 处理关联资金单
        /// </summary>
        /// <param name="returnValue"></param>
        /// <param name="returnMsg"></param>
        private void DealFundBill(ref int returnValue, ref string returnMsg, ref long fundBillNumberID)
        {
            // Only posted (Draft=0), non-reversal (RedWord=0) expense bills created from this
            // packet bill are reversed. Drafts and earlier red entries are left alone.
            string sql = @"SELECT BillNumberID,BillType 
                FROM Bill_FundIndex
                WHERE FromBillNumberID=@intBillNumberID AND FromBillType=@intBillType AND RedWord=0 AND Draft=0 ";
            // The parameters hold the source bill id and type used to find linked expense bills.
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@intBillNumberID", packetBillEntity.BillNumberID);
            p.Add("@intBillType", (int)packetBillEntity.BillType);
            // The query runs in the current transaction, so reversal and deletion happen in the
            // same unit as the new posting.
            var ds = IDbContext.Select(sql, p, IDbContext.Transaction);
            string billnumberids = string.Empty;
            int fundBillType = (int)BillType.EXPENSE_VCHTYPE;
            // The out values are reset here, so a bill with no linked expense bills returns code 0
            // and id 0.
            fundBillNumberID = 0;
            returnValue = 0;
            returnMsg = string.Empty;
            // Each linked bill is reversed in turn. The first nonzero return stops the loop, and
            // fundBillNumberID is left pointing at the bill that failed, so the caller can report
            // it.
            foreach (IHashObject row in ds)
            {
                // The id is recorded before the reversal runs, so the caller can report the bill
                // that failed.
                fundBillNumberID = row.GetValue<long>("billnumberid");
                p = new SqlDbParameters();
                // Each expense bill is reversed with the bill's RedReason and the
                // full-modification flag.
                RedBill(fundBillNumberID, fundBillType, ref returnValue, ref returnMsg);
                if (returnValue != 0)
                {
                    break;
                }
                // Successful ids accumulate as a comma list, for example "5,9".
                if (billnumberids == "")
                {
                    billnumberids = fundBillNumberID.ToString();
                }
                else
                {
                    billnumberids += "," + fundBillNumberID.ToString();
                }
            }
            // Cleanup runs only when every reversal succeeded. A partial failure leaves the rows
            // for the caller's rollback.
            if (ds != null && ds.Count > 0 && returnValue == 0)
            {
                // The delete service is given every reversed id before the rows are removed.
                BillDeleteService billDeleteService = new BillDeleteService();
                billDeleteService.HandleCommitAfter(new Dictionary<BillType, List<long>>
                                {
                                    {
                                        BillType.EXPENSE_VCHTYPE,
                                        billnumberids.Split(',').Select(A => Convert.ToInt64(A)).ToList()
                                    }
                                 }
                                 );
                // Each Main_RedWordBill row yields "red,blue", for example "812,640". Both the
                // reversal and the original are then deleted from every fund table in one batch,
                // so full modification leaves no trace of the old expense bills.
                sql = string.Format(@"Select  cast(RedBillNumberID as varchar)+','+cast(BlueBillNumberID as varchar) billids From Main_RedWordBill 
                                         WHERE BlueBillNumberId in ({0}) and BillType = @intBillType ", billnumberids);
                // The same fund bill type is used to find the pairs.
                p = new SqlDbParameters();
                p.Add("@intBillType", fundBillType);
                // Each returned row pairs a reversal with the original bill it reversed.
                var dt = IDbContext.Select(sql, p, IDbContext.Transaction);
                foreach (var drRedWord in dt)
                {
                    // The pair string goes into every IN clause of the delete batch.
                    string relatedbillnumberids = drRedWord.GetValue<string>("billids");
                    p = new SqlDbParameters();
                    p.Add("@BillType", fundBillType);
                    // The id list is built from numeric casts and formatted into the IN clauses.
                    // Only @BillType is passed as a parameter.
                    IDbContext.Execute(string.Format(@"
                                    DELETE Main_ListTable  WHERE BillNumberId in ({0}) AND BillType=@BillType
                                    DELETE Bill_FundIndex WHERE BillNumberId in ({1}) AND BillType=@BillType 
                                    DELETE Bill_MulAccount WHERE BillNumberId in ({2}) AND BillType=@BillType 
                                    DELETE Bill_MoneyBill WHERE BillNumberId in ({3}) AND BillType = @BillType 
                                    DELETE Bill_FundIndex_UserDefine WHERE BillNumberId in ({4}) AND BillType = @BillType 
                                    DELETE Bill_MoneyBill_UserDefine WHERE BillNumberId in ({5}) AND BillType = @BillType 
                                    DELETE FROM dbo.Main_RedWordBill WHERE (BlueBillNumberID in ({6}) or RedBillNumberID in ({7})) AND BillType=@BillType
	                                ", relatedbillnumberids, relatedbillnumberids, relatedbillnumberids, relatedbillnumberids, relatedbillnumberids, relatedbillnumberids, relatedbillnumberids, relatedbillnumberids), p, IDbContext.Transaction);
                }
            }
        }
        /// <summary>
        /// 处理关联凭证
        /// </summary>
        /// <param name="returnValue"></param>
        /// <param name="returnMsg"></param>
        private void DealCredenceBill(ref int returnValue, ref string returnMsg, ref long credenceBillNumberID)
        {
            // This mirrors DealFundBill for vouchers. Posted, non-reversal vouchers linked to this
            // bill are reversed, and then both halves of each red/blue pair are deleted.
            string sql = @"SELECT BillNumberID,BillType 
                FROM Bill_CredenceIndex
                WHERE FromBillNumberID=@intBillNumberID AND FromBillType=@intBillType AND RedWord=0 AND Draft=0 ";
            // Looks for posted, non-reversed vouchers generated from this bill.
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@intBillNumberID", packetBillEntity.BillNumberID);
            p.Add("@intBillType", (int)packetBillEntity.BillType);
            var ds = IDbContext.Select(sql, p, IDbContext.Transaction);
            string billnumberids = string.Empty;
            // Vouchers are reversed as the account credence bill type.
            int credenceBillType = (int)BillType.ACCOUNT_CREDENCE_VCHTYPE;
            credenceBillNumberID = 0;
            returnValue = 0;
            returnMsg = string.Empty;
            foreach (IHashObject row in ds)
            {
                // Kept for the error result if this voucher's reversal fails.
                credenceBillNumberID = row.GetValue<long>("billnumberid");
                p = new SqlDbParameters();
                RedBill(credenceBillNumberID, credenceBillType, ref returnValue, ref returnMsg);
                if (returnValue != 0)
                {
                    break;
                }
                if (billnumberids == "")
                {
                    billnumberids = credenceBillNumberID.ToString();
                }
                else
                {
                    billnumberids += "," + credenceBillNumberID.ToString();
                }
            }
            // Deletion follows only when every voucher was reversed without error.
            if (ds != null && ds.Count > 0 && returnValue == 0)
            {
                BillDeleteService billDeleteService = new BillDeleteService();
                // The delete service is given every reversed voucher id.
                billDeleteService.HandleCommitAfter(new Dictionary<BillType, List<long>>
                                {
                                    {
                                        BillType.ACCOUNT_CREDENCE_VCHTYPE,
                                        billnumberids.Split(',').Select(A => Convert.ToInt64(A)).ToList()
                                    }
                                 }
                                 );
                // The reversed voucher ids are formatted straight into the pair lookup.
                sql = string.Format(@"Select  cast(RedBillNumberID as varchar)+','+cast(BlueBillNumberID as varchar) billids From Main_RedWordBill 
                                         WHERE BlueBillNumberId in ({0}) and BillType = @intBillType ", billnumberids);
                p = new SqlDbParameters();
                p.Add("@intBillType", (int)credenceBillType);
                // Each row yields one red and blue pair for the delete batch.
                var dt = IDbContext.Select(sql, p, IDbContext.Transaction);
                foreach (var drRedWord in dt)
                {
                    string relatedbillnumberids = drRedWord.GetValue<string>("billids");
                    p = new SqlDbParameters();
                    p.Add("@BillType", (int)credenceBillType);
                    // Same delete batch as for expense bills, aimed at the voucher tables.
                    IDbContext.Execute(string.Format(@"
                                    DELETE Main_ListTable  WHERE BillNumberId in ({0}) AND BillType=@BillType
                                    DELETE Bill_CredenceIndex WHERE BillNumberId in ({1}) AND BillType=@BillType 
                                    DELETE Bill_MulAccount WHERE BillNumberId in ({2}) AND BillType=@BillType 
                                    DELETE Bill_AccountCredence WHERE BillNumberId in ({3}) AND BillType = @BillType 
                                    DELETE Bill_CredenceIndex_UserDefine WHERE BillNumberId in ({4}) AND BillType = @BillType 
                                    DELETE Bill_AccountCredence_UserDefine WHERE BillNumberId in ({5}) AND BillType = @BillType 
                                    DELETE FROM dbo.Main_RedWordBill WHERE (BlueBillNumberID in ({6}) or RedBillNumberID in ({7})) AND BillType=@BillType
	                                ", relatedbillnumberids, relatedbillnumberids, relatedbillnumberids, relatedbillnumberids, relatedbillnumberids, relatedbillnumberids, relatedbillnumberids, relatedbillnumberids), p, IDbContext.Transaction);
                }
            }
        }

        /// <summary>
        /// Reverses one posted bill through Gp_RedWord and returns the procedure's code and message
        /// through the ref arguments.
        /// </summary>
        private void RedBill(long billnumberid, int billtype, ref int returnValue, ref string returnMsg)
        {
            SqlDbParameters p = new SqlDbParameters();
            // The bill being reversed is passed as the blue side of the pair.
            long intBlueBillNumberID = billnumberid;
            p.Add("@intBlueBillNumberID", intBlueBillNumberID);
            p.Add("@intEID", SessionManager.EID);
            // The reversal reason comes from the bill under modification, and the session user is
            // recorded as the operator.
            p.Add("@strRedReason", packetBillEntity.RedReason);
            p.Add("@intBillType", billtype);
            p.Add("@isAllModify", packetBillEntity.IsAllModify);
            p.Add("@intReturn", 0, System.Data.DbType.Int32, ParameterDirection.Output, null, 0, 0);
            p.Add("@strMsg", string.Empty, System.Data.DbType.String, ParameterDirection.Output, null, 0, 0);
            // Reversal is given a 3600-second command timeout. isAllModify is passed so the
            // procedure can treat this as part of a full modification.
            IDbContext.Execute("Gp_RedWord", p, IDbContext.Transaction, 3600, CommandType.StoredProcedure);
            // A nonzero code reported here stops the reversal loop in the caller.
            returnValue = p.Get<int>("@intReturn");
            returnMsg = p.Get<string>("@strMsg");
        }

        #endregion

    }
}
