/*
 * Saves a sale bill and re-posts an already posted one, each inside one database transaction on a
 * context shared by the helper methods. Save sets the bill's audit status from a separate read,
 * runs SaveCore in the transaction, then checks audit rules after commit. AllModifyPass takes one
 * of two paths. When the change is not to core data, it saves and refreshes flags. Otherwise it
 * reverses the receivable and fund bills made from the sale, red-reverses the sale itself, then
 * saves and posts it again. Every helper reads the bill and context from instance properties, so
 * Save or AllModifyPass must set them first.
 */
using AutoMapper;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Arap.GatherAddBill.Domain;
using TelriDor.Web.CoreModules.Core.Arap.PayAddBill.Domain;
using TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Domain;
using TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Domain;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain;
using TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain;
using TelriDor.Web.CoreModules.Core.Sale.SaleBill.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using JalviTec.ORM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DbType = System.Data.DbType;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain
{
    public partial class SaleBillDomainService : ISaleBillDomainService, ITransientDependency
    {
        private MultipleAccountAsBillService multAccountAsBillService;
        protected IExpenseBillDomainService _iExpenseBillDomainService;
        protected IPayAddBillDomainService _iPayAddBillDomainService;
        protected IGatherAddBillDomainService _iGatherAddBillDomainService;
        protected IAccountCredenceBillDomainService _iaccountCredenceBillDomainService;
        protected IPaymentBillDomainService _ipaymentBillDomainService;
        /// <summary>
        /// Transaction context shared by the helpers. Save and AllModifyPass each create it once
        /// and dispose it in their finally block. RecordModifyLog, DealARBill, DealFundBill and
        /// UpdateSaleIndexCompleteTotal run their SQL on its Transaction, so they only work while
        /// it is open.
        /// </summary>
        protected TelriDor.DbConnection.IDbContext IDbContext { get; set; }
        /// <summary>
        /// The bill being processed. Save and AllModifyPass assign it before anything else, and the
        /// helpers read the bill from here rather than taking a parameter.
        /// </summary>
        protected SaleBillEntity SaleBillEntity { get; set; }
        /// <summary>
        /// Creates contexts. Besides the main transaction context, Save opens short-lived contexts
        /// to read the audit status before saving and to write the audit flag after commit.
        /// </summary>
        protected TelriDor.DbConnection.IDbContextFactory DbContextFacotry { get; }
        protected BaseDomainService BaseUtil { get; set; }
        protected ISaleBillDomainValidator Validator { get; set; }

        protected IPriceResponseBillDomainService _ipriceResponseBillDomainService { get; set; }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="dbContextFacotry"></param>
        /// <param name="_multAccountAsBillService"></param>
        public SaleBillDomainService(IDbContextFactory dbContextFacotry
            , MultipleAccountAsBillService _multAccountAsBillService
            , IExpenseBillDomainService expenseBillDomainService
            , IPayAddBillDomainService payAddBillDomainService
            , IGatherAddBillDomainService gatherAddBillDomainService
            , IAccountCredenceBillDomainService accountCredenceBillDomainService
            , IPaymentBillDomainService paymentBillDomainService
            , IPriceResponseBillDomainService priceResponseBillDomainService
            )
        {
            // Only stores the injected collaborators; no database work happens until Save or
            // AllModifyPass is called.
            DbContextFacotry = dbContextFacotry;
            multAccountAsBillService = _multAccountAsBillService;
            _iExpenseBillDomainService = expenseBillDomainService;
            _iPayAddBillDomainService = payAddBillDomainService;
            _iGatherAddBillDomainService = gatherAddBillDomainService;
            _iaccountCredenceBillDomainService = accountCredenceBillDomainService;
            _ipaymentBillDomainService = paymentBillDomainService;
            _ipriceResponseBillDomainService = priceResponseBillDomainService;
        }

        /// <summary>
        /// Logger property
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = IocInstance.Log;
        /// <summary>
        /// 
        /// 保存
        /// </summary>
        /// <param name="entity"></param>
        public BillHandleResult Save(SaleBillEntity entity, bool IsCruxDataModify)
        {
            // A null bill ends the call before any property is set or any context is opened.
            if (entity == null)
            { throw new NullReferenceException("entity"); }

            // Stored on the instance because SaveCore and the audit steps below read the bill from
            // this property.
            this.SaleBillEntity = entity;

            // Resolved by an empty name. The same provider serves both the status query before
            // saving and the rule verification after commit.
            var auditService = IocInstance.Resolve<IBillAuditingProvider>("");

            // 默认不需审核
            this.SaleBillEntity.IfAudit = IfAuditStatus.NoNeedAudit;

            // 只有新增时才检查是否需要审核，修改_审核时不需要检查
            // 初始化的数据都不需要审核,应付账款的返利费用单也是不需要审批；
            // 需求单是从招采单接单时产生，并且需求单不需要审核；
            if (this.SaleBillEntity.IsIni == false && (this.SaleBillEntity.ImportType != (int)BillType.BUYREQUESTBILL_VCHTYPE || (this.SaleBillEntity.ImportType == (int)BillType.BUYREQUESTBILL_VCHTYPE && this.SaleBillEntity.BillNumberId > 0)))
            {
                // The status lookup runs only for bills that are not initial data and are either
                // not imported from a request bill, or are such imports that already have a
                // BillNumberId. For example, an import from a request bill with BillNumberId 0
                // skips it, and IfAudit stays NoNeedAudit.
                using (var readContext = DbContextFacotry.Create())
                {
                    // The status is keyed by bill number and bill type, as the bill arrives before
                    // saving.
                    QueryBillStatusDto auditParams = new QueryBillStatusDto
                    {
                        BillnumberID = this.SaleBillEntity.BillNumberId,
                        BillType = this.SaleBillEntity.BillType
                    };
                    // This read uses its own context, which is disposed before the write
                    // transaction is opened.
                    IfAuditStatus is_status = auditService.QueryBillStatus(readContext, auditParams);
                    this.SaleBillEntity.IfAudit = is_status;
                    // NoNeedAudit and TurnDown both become OriginalDraft, so an unaudited or
                    // rejected bill is saved as a fresh draft. Other statuses, such as Auditing or
                    // WaitAudit, are kept as returned.
                    if (is_status == IfAuditStatus.NoNeedAudit || is_status == IfAuditStatus.TurnDown)
                    {
                        this.SaleBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                    }
                }
            }

            // Created only after the status lookup. The outer finally disposes it on every exit,
            // including the early returns below.
            IDbContext = DbContextFacotry.Create();

            try
            {
                IDbContext.BeginTransaction();
                // 主逻辑
                try
                {
                    // SaveCore does the actual writes. The commit on the next line runs only if it
                    // completes without throwing.
                    SaveCore(IsCruxDataModify);
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // BillHandleResultException carries a ready-made result, so after rollback
                    // that result is returned to the caller instead of being thrown.
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Any other failure rolls back and propagates to the caller.
                    IDbContext.Rollback();
                    throw ex;
                }

                // Verification repeats the import filter used before saving and also skips bills
                // whose status is Auditing, TurnDown or WaitAudit, so bills already in an audit
                // flow are not checked again.
                if (this.SaleBillEntity.IsIni == false && (this.SaleBillEntity.ImportType != (int)BillType.BUYREQUESTBILL_VCHTYPE || (this.SaleBillEntity.ImportType == (int)BillType.BUYREQUESTBILL_VCHTYPE && this.SaleBillEntity.BillNumberId > 0)) && (this.SaleBillEntity.IfAudit != IfAuditStatus.Auditing && this.SaleBillEntity.IfAudit != IfAuditStatus.TurnDown && this.SaleBillEntity.IfAudit != IfAuditStatus.WaitAudit))
                {
                    // Built on each call. AutoMapper copies bill and detail members onto the audit
                    // parameter types by matching member names.
                    var config = new MapperConfiguration(configExpression =>
                    {
                        configExpression.CreateMap<SaleBillEntity, AuditingReasonParams>();
                        configExpression.CreateMap<SaleBillDetailEntity, AuditingReasonDetailsParams>();
                    });
                    IMapper mapper = config.CreateMapper();
                    var reasonParams = mapper.Map<AuditingReasonParams>(this.SaleBillEntity);
                    // The user-defined index and detail data are set from the bill directly after
                    // the mapped fields.
                    reasonParams.UserDefineIndex = this.SaleBillEntity.UserDefineIndex;
                    reasonParams.UserDefineDetail = this.SaleBillEntity.UserDefineDetail;
                    // Runs after commit, so the bill is already saved whichever branch follows. An
                    // Error result reports the message but does not undo the save.
                    AuditingVerifyResult verifyResult = auditService.Verify(reasonParams);
                    //返回的信息为NC的异常
                    if (verifyResult.Result(AuditingResult.Error))
                    {
                        //抛出自定义的异常类型
                        return new BillHandleResult
                        {
                            BillNumberid = this.SaleBillEntity.BillNumberId,
                            BillCode = this.SaleBillEntity.BillCode,
                            State = BillHandleState.Error,
                            Type = MsgType.WithError,
                            Message = verifyResult.Msg
                        };
                    }
                    else if (verifyResult.Result(AuditingResult.WithAuditConfirm))
                    {//返回的信息是提示信息
                        // Reported as a success, with the verifier's message in MetaData so the
                        // caller can ask for an audit confirmation.
                        return new BillHandleResult
                        {
                            BillNumberid = this.SaleBillEntity.BillNumberId,
                            BillCode = this.SaleBillEntity.BillCode,
                            State = BillHandleState.Success,
                            Type = MsgType.WithAuditConfirm,
                            MetaData = verifyResult.Msg,
                            Message = $"编号为：{entity.BillCode}的单据保存成功！",
                        };
                    }
                    else if (verifyResult.Result(AuditingResult.NotSet) || verifyResult.Result(AuditingResult.NotMatchConditions))
                    {
                        // When no rule is set or none matches, the bill's audit flag is written as
                        // NoNeedAudit through a fresh context, outside the committed transaction.
                        // Any other result falls through to the plain success result.
                        using (var writeContext = DbContextFacotry.Create())
                        {
                            auditService.UpdateBillIfAudit(writeContext, new BillAuditUpdateDto
                            {
                                BillnumberID = this.SaleBillEntity.BillNumberId,
                                BillType = this.SaleBillEntity.BillType,
                                UpdateStatus = IfAuditStatus.NoNeedAudit,
                            });
                        }
                    }
                }

                // 返回
                return new BillHandleResult
                {
                    BillNumberid = this.SaleBillEntity.BillNumberId,
                    BillCode = entity.BillCode,
                    Type = MsgType.WithOk,
                    Message = $"编号为：{entity.BillCode}的单据保存成功！",
                };
            }
            finally
            {
                // The context is null only if creation failed, so the null-conditional call keeps
                // the finally block from throwing.
                IDbContext?.Dispose();
            }
        }

        /// <summary>
        /// 全部修改都过账
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="IsCruxDataModify"></param>
        /// <returns></returns>
        public BillHandleResult AllModifyPass(SaleBillEntity entity, bool IsCruxDataModify, bool IsIndexInfoModify, ref string okResultMsg)
        {
            if (entity == null)
            { throw new NullReferenceException("entity"); }

            // Set before any helper runs, because every step below reads the bill from this
            // property.
            SaleBillEntity = entity;
            // Cleared so the caller receives only the messages that PassCore adds during this
            // call.
            okResultMsg = string.Empty;

            // 变量
            string returnMsg = string.Empty;
            // Status out-values from stored procedures and helpers. The checks below treat a
            // nonzero code together with a non-empty message as a failure.
            int returnValue = 0;

            // Both paths share this single context and transaction, so a failure in any step can
            // roll back every earlier step.
            IDbContext = DbContextFacotry.Create();
            try
            {
                IDbContext.BeginTransaction();

                // 主逻辑
                try
                {
                    // 不涉及核心数据的修改
                    if (IsCruxDataModify == false)
                    {
                        // On the path that does not touch core data, the modification log is
                        // written first, in the same transaction, before the bill is saved.
                        RecordModifyLog(ref returnValue, ref returnMsg);

                        // 非核心数据先都保存修改
                        PreSaveCore(IsCruxDataModify);

                        // 保存
                        try
                        {
                            // 保存
                            SaveCore(IsCruxDataModify);
                        }
                        catch (BillHandleResultException ex)
                        {
                            IDbContext.Rollback();
                            return ex.HandleResult;
                        }

                        // IsIndexInfoModify chooses between refreshing posting information and
                        // refreshing the detail draft flags; exactly one of the two runs.
                        if (IsIndexInfoModify)
                        {
                            // 更新过账信息
                            UpdatePostinfo();
                        }
                        else
                        {
                            // 更新明细是否草稿
                            UpdateDraftFlag();
                        }

                        UpdateSerialRemarks();

                        // 隐射单非核心数据都修改草稿为生效
                        NonCruxDataModifyDealDraftAndOrder();

                        // The operation log is written as a Pass within the transaction, so a
                        // later rollback also discards it.
                        RecordBillOperationLog(SaleBillEntity.BillNumberId, (int)SaleBillEntity.BillType, SaleBillEntity.BillCode, SaleBillEntity.BillDate, SaleBillEntity.DealBID, SaleBillEntity.BID, SaleBillEntity.EID, SaleBillEntity.DID, SaleBillEntity.NTotalMoney, BillOperationType.Pass, false);

                        // This path commits and returns here, without reversing or re-posting
                        // anything.
                        IDbContext.Commit();

                        return new BillHandleResult
                        {
                            BillNumberid = SaleBillEntity.BillNumberId,
                            BillCode = entity.BillCode,
                            Type = MsgType.WithOk,
                            Message = $"编号为：{entity.BillCode}的单据过账成功！"
                        };
                    }

                    // The core-data path starts here by clearing the file list on the bill before
                    // it is re-saved.
                    SaleBillEntity.FileIDList = "";

                    // Only for sale bills with FeePayType 0 and a nonzero NTotalInMoney are the
                    // completion totals lowered before the linked bills are reversed.
                    if (SaleBillEntity.BillType == BillType.SALE_VCHTYPE && SaleBillEntity.FeePayType == 0 && SaleBillEntity.NTotalInMoney != 0)
                    {
                        UpdateSaleIndexCompleteTotal();
                    }

                    // Hold the ID of the last receivable or fund bill processed, which the error
                    // results below return.
                    long fundBillNumberID = 0;
                    long arBillNumberID = 0;

                    RecordModifyLog(ref returnValue, ref returnMsg);

                    // 非核心数据先都保存修改
                    PreSaveCore(IsCruxDataModify);

                    // Reset so that leftover output from RecordModifyLog cannot trigger the
                    // failure check after DealARBill.
                    returnValue = 0;
                    returnMsg = "";
                    // 处理应收单
                    DealARBill(ref returnValue, ref returnMsg, ref arBillNumberID);
                    if (returnValue != 0 && string.IsNullOrEmpty(returnMsg) == false)
                    {
                        BillHandleResultException.ThrowError(true, returnMsg);
                        IDbContext.Rollback();
                        return new BillHandleResult
                        {
                            BillNumberid = arBillNumberID,
                            Type = MsgType.WithError,
                            Message = returnMsg
                        };
                    }
                    // DealFundBill resets returnValue and returnMsg itself, so only its own
                    // outcome is checked next.
                    DealFundBill(ref returnValue, ref returnMsg, ref fundBillNumberID);
                    if (returnValue != 0 && string.IsNullOrEmpty(returnMsg) == false)
                    {
                        BillHandleResultException.ThrowError(true, returnMsg);
                        IDbContext.Rollback();
                        return new BillHandleResult
                        {
                            BillNumberid = fundBillNumberID,
                            Type = MsgType.WithError,
                            Message = returnMsg
                        };
                    }

                    var deleteService = new BillDeleteService();
                    // Request and price bills linked to the sale are handled on the same context,
                    // so their changes share this transaction.
                    deleteService.RequestAndPriceHandle(SaleBillEntity.BillType, (int)SaleBillEntity.BillNumberId, SaleBillEntity.BillCode, IDbContext, ref returnMsg, ref returnValue); /*处理要货申请与价格单关联删除*/

                    // The sale bill is red-reversed only after the bills made from it have been
                    // handled.
                    RedBill(SaleBillEntity.BillNumberId, (int)SaleBillEntity.BillType, ref returnValue, ref returnMsg);
                    if (returnValue != 0 && string.IsNullOrEmpty(returnMsg) == false)
                    {
                        BillHandleResultException.ThrowError(true, returnMsg);
                        IDbContext.Rollback();
                        return new BillHandleResult
                        {
                            BillNumberid = SaleBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = returnMsg
                        };
                    }

                    // 删除红冲单 红冲单undefine 生成表 等
                    DeleteRedBill();

                    // 将单据备用信息清空，并将Draft特殊处理为true
                    SetBlueBillDraft();

                    try
                    {
                        // The bill is saved again with its new data after the old posting has been
                        // reversed and its red bill removed.
                        SaveCore(IsCruxDataModify);
                    }
                    catch (BillHandleResultException ex)
                    {
                        IDbContext.Rollback();
                        return ex.HandleResult;
                    }

                    // 更新引用数
                    UpdateReferQty();

                    try
                    {
                        // PassCore posts the re-saved bill and may add text to okResultMsg for the
                        // final message.
                        PassCore(ref okResultMsg);
                    }
                    catch (BillHandleResultException ex)
                    {
                        IDbContext.Rollback();
                        return ex.HandleResult;
                    }

                    // AfterPassHandle runs after posting and before the operation log and commit.
                    AfterPassHandle(true);

                    RecordBillOperationLog(SaleBillEntity.BillNumberId, (int)SaleBillEntity.BillType, SaleBillEntity.BillCode, SaleBillEntity.BillDate, SaleBillEntity.DealBID, SaleBillEntity.BID, SaleBillEntity.EID, SaleBillEntity.DID, SaleBillEntity.NTotalMoney, BillOperationType.Pass, false);

                    // Commits only once every step has succeeded; any early return above has
                    // already rolled back.
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    // Catches BillHandleResultException thrown by any step that is not wrapped in
                    // its own catch, and returns its prepared result after rollback.
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    throw ex;
                }


                // 返回
                return new BillHandleResult
                {
                    BillNumberid = SaleBillEntity.BillNumberId,
                    BillCode = SaleBillEntity.BillCode,
                    Type = MsgType.WithOk,
                    Message = $"编号为：{entity.BillCode}的单据过账成功！" + "\n" + okResultMsg
                };
            }
            finally
            {
                IDbContext?.Dispose();
            }
        }
        /// <summary>
        /// 修改明细扩展表完成数量和未完成数量
        /// </summary>
        private void UpdateSaleIndexCompleteTotal()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@saleBillNumberId", SaleBillEntity.BillNumberId);
            parameters.Add("@saleBillType", (int)SaleBillEntity.BillType);
            // Each parameter is the negative of the smaller of the received amount and the fee, or
            // 0 when nothing was received. For example, TotalInMoney 300 with TotalFee 200 gives
            // -200, and 150 with 200 gives -150.
            parameters.Add("@saleCompleteTotal", SaleBillEntity.TotalInMoney > 0 ? SaleBillEntity.TotalInMoney <= SaleBillEntity.TotalFee ? -SaleBillEntity.TotalInMoney : -SaleBillEntity.TotalFee : 0);
            parameters.Add("@saleNCompleteTotal", SaleBillEntity.NTotalInMoney > 0 ? SaleBillEntity.NTotalInMoney <= SaleBillEntity.NTotalFee ? -SaleBillEntity.NTotalInMoney : -SaleBillEntity.NTotalFee : 0);

            // Sets each total to that negative amount plus the sum of the Bill_CompleteTotal rows
            // for this bill, grouped by GoodsBillNumberID and BillType. The current value in the
            // row is not added. A bill with no rows counts as 0, so a sum of 500 and -200 gives
            // 300.
            string sql = @"update dbo.Bill_SaleIndex set CompleteTotal=@saleCompleteTotal+ISNULL(a.CompleteTotal,0),
                NCompleteTotal=@saleNCompleteTotal+ISNULL(a.NCompleteTotal,0)
                FROM dbo.Bill_SaleIndex si
                Left JOIN(SELECT GoodsBillNumberID BillNumberID, BillType, SUM(CompleteTotal) CompleteTotal, SUM(NCompleteTotal) NCompleteTotal FROM dbo.Bill_CompleteTotal GROUP BY GoodsBillNumberID, BillType) a
                   ON si.BillNumberId = a.BillNumberId AND si.BillType = a.BillType
                where si.BillNumberId = @saleBillNumberId and si.BillType = @saleBillType; ";

            IDbContext.Execute(sql, parameters, IDbContext.Transaction);
        }

        /// <summary>
        /// 记录修改日志
        /// </summary>
        /// <param name="returnValue"></param>
        /// <param name="returnMsg"></param>
        private void RecordModifyLog(ref int returnValue, ref string returnMsg)
        {
            SqlDbParameters parameters = new SqlDbParameters();

            long billnumberId = SaleBillEntity.BillNumberId;

            // The employee comes from the session, and the bill is identified by its number and
            // type.
            parameters.Add("@intEID", SessionManager.EID);
            parameters.Add("@clientip", "127.0.0.1");
            parameters.Add("@intBillNumberID", billnumberId);
            parameters.Add("@intBillType", (int)SaleBillEntity.BillType);
            // Output parameters are filled by the stored procedure and read back after it runs.
            parameters.Add("@intReturn", 0, DbType.Int32, ParameterDirection.Output);
            parameters.Add("@strMsg", string.Empty, DbType.String, ParameterDirection.Output);
            IDbContext.Execute("Gp_RecordModifyLog", parameters, IDbContext.Transaction, 3600, CommandType.StoredProcedure);

            // Copied into the ref arguments, so the caller sees the procedure's code and message.
            returnValue = parameters.Get<int>("@intReturn");
            returnMsg = parameters.Get<string>("@strMsg");
        }

        /// <summary>
        /// 处理资金单
        /// </summary>
        /// <param name="returnValue"></param>
        /// <param name="returnMsg"></param>
        /// <param name="fundBillNumberID"></param>
        private void DealFundBill(ref int returnValue, ref string returnMsg, ref long fundBillNumberID)
        {
            // Selects fund bills created from this sale that are posted (Draft=0) and not
            // themselves red bills.
            string sql = @"SELECT BillNumberID,BillType 
                FROM Bill_FundIndex
                WHERE FromBillNumberID=@intBillNumberID AND FromBillType=@intBillType AND RedWord=0 AND Draft=0 ";

            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", SaleBillEntity.BillNumberId);
            parameters.Add("@intBillType", (int)SaleBillEntity.BillType);

            IHashObjectList list = IDbContext.Select(sql, parameters, IDbContext.Transaction, null, CommandType.Text);

            string fundBillNumberIDList = string.Empty;
            // Every selected fund bill is handled as EXPENSE_VCHTYPE, for reversal, for
            // HandleCommitAfter and for cleanup, whatever its BillType column holds.
            int fundBillType = (int)BillType.EXPENSE_VCHTYPE;
            fundBillNumberID = 0;
            returnValue = 0;
            returnMsg = string.Empty;
            // Each fund bill is red-reversed in turn. A nonzero return stops the loop, leaving
            // fundBillNumberID at the bill that failed. Successful IDs are joined with commas, for
            // example 101,102.
            foreach (IHashObject row in list)
            {
                fundBillNumberID = row.GetValue<long>("billnumberid");

                parameters = new SqlDbParameters();

                RedBill(fundBillNumberID, fundBillType, ref returnValue, ref returnMsg);
                if (returnValue != 0)
                {
                    break;
                }

                if (fundBillNumberIDList == "")
                {
                    fundBillNumberIDList = fundBillNumberID.ToString();
                }
                else
                {
                    fundBillNumberIDList += "," + fundBillNumberID.ToString();
                }
            }

            // Cleanup runs only when at least one row was found and no reversal failed; an empty
            // list skips it.
            if (list != null && list.Count != 0 && returnValue == 0)
            {
                var deleteService = new BillDeleteService();
                Dictionary<BillType, List<long>> billAndNumbers = new Dictionary<BillType, List<long>>();
                // The comma-joined ID string is split back into numbers for HandleCommitAfter.
                billAndNumbers.Add(BillType.EXPENSE_VCHTYPE, fundBillNumberIDList.Split(',').Select(A => Convert.ToInt64(A)).ToList());
                deleteService.HandleCommitAfter(billAndNumbers);

                // Main_RedWordBill pairs each blue bill with its red reversal. Each row returns
                // the pair as one string of red and blue IDs, for example 205,101.
                sql = $@"Select  cast(RedBillNumberID as varchar)+','+cast(BlueBillNumberID as varchar) billids From Main_RedWordBill 
                                         WHERE BlueBillNumberId in ({fundBillNumberIDList}) and BillType = @intBillType ";

                parameters = new SqlDbParameters();
                parameters.Add("@intBillType", fundBillType);
                IHashObjectList redblueids = IDbContext.Select(sql, parameters, IDbContext.Transaction, null, CommandType.Text);
                foreach (IHashObject item in redblueids)
                {
                    string billids = item.GetValue<string>("billids");
                    parameters = new SqlDbParameters();
                    parameters.Add("@BillType", fundBillType);
                    // For each pair, both the red and the blue bill are deleted from the list,
                    // index, account, money and user-defined tables, along with the pairing row,
                    // matched by the fund bill type.
                    IDbContext.Execute($@"
                                    DELETE Main_ListTable  WHERE BillNumberId in ({billids}) AND BillType=@BillType
                                    DELETE Bill_FundIndex WHERE BillNumberId in ({billids}) AND BillType=@BillType 
                                    DELETE Bill_MulAccount WHERE BillNumberId in ({billids}) AND BillType=@BillType 
                                    DELETE Bill_MoneyBill WHERE BillNumberId in ({billids}) AND BillType = @BillType 
                                    DELETE Bill_FundIndex_UserDefine WHERE BillNumberId in ({billids}) AND BillType = @BillType 
                                    DELETE Bill_MoneyBill_UserDefine WHERE BillNumberId in ({billids}) AND BillType = @BillType 
                                    DELETE FROM dbo.Main_RedWordBill WHERE (BlueBillNumberID in ({billids}) or RedBillNumberID in ({billids})) AND BillType=@BillType
	                                ", parameters, IDbContext.Transaction);
                }
            }
        }

        /// <summary>
        /// 处理应收单
        /// </summary>
        /// <param name="returnValue"></param>
        /// <param name="returnMsg"></param>
        /// <param name="arBillNumberID"></param>
        private void DealARBill(ref int returnValue, ref string returnMsg, ref long arBillNumberID)
        {
            // Ordered by BillType, so IDs are grouped and types collected in type order.
            string sql = @"SELECT BillNumberID,BillType 
                FROM Bill_ARAPIndex
                WHERE FromBillNumberID=@intBillNumberID AND FromBillType=@intBillType AND RedWord=0 AND Draft=0 
                ORDER BY BillType ";

            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@intBillNumberID", SaleBillEntity.BillNumberId);
            parameters.Add("@intBillType", (int)SaleBillEntity.BillType);

            IHashObjectList list = IDbContext.Select(sql, parameters, IDbContext.Transaction, null, CommandType.Text);

            string paymentBillNumberIDList = string.Empty;
            string billTypeList = string.Empty;
            arBillNumberID = 0;
            int billType = 0;
            returnValue = 0;
            returnMsg = string.Empty;

            // Maps each bill type to its IDs for HandleCommitAfter. An ID is added before its
            // reversal is attempted, but this map is used only when every reversal succeeds.
            Dictionary<BillType, List<long>> billAndNumbers = new Dictionary<BillType, List<long>>();

            foreach (IHashObject row in list)
            {
                arBillNumberID = row.GetValue<long>("billnumberid");
                billType = row.GetValue<int>("billtype");

                List<long> deleteNumberIds = new List<long>();

                // TryGetValue returns the list already stored for the type, so the ID is appended
                // to that list; a new type gets a new list.
                if (billAndNumbers.TryGetValue(billType.ToBillType(), out deleteNumberIds))
                {
                    deleteNumberIds.Add(arBillNumberID);
                }
                else
                {
                    billAndNumbers.Add(billType.ToBillType(), new List<long>() { arBillNumberID });
                }

                parameters = new SqlDbParameters();

                // Unlike fund bills, each receivable bill is reversed with the bill type read from
                // its own row.
                RedBill(arBillNumberID, billType, ref returnValue, ref returnMsg);
                if (returnValue != 0)
                {
                    break;
                }

                if (paymentBillNumberIDList == "")
                {
                    paymentBillNumberIDList = arBillNumberID.ToString();
                }
                else
                {
                    paymentBillNumberIDList += "," + arBillNumberID.ToString();
                }

                // 刷新单据类型列表
                if (billTypeList == "")
                {
                    billTypeList = billType.ToString();
                }
                else if (!billTypeList.CheckExists(billType.ToString(), ','))
                {
                    billTypeList += "," + billType.ToString();
                }
            }

            // As with fund bills, cleanup needs at least one row and no failed reversal.
            if (list != null && list.Count != 0 && returnValue == 0)
            {
                var deleteService = new BillDeleteService();
                deleteService.HandleCommitAfter(billAndNumbers);

                // Pairs are matched against every collected type at once, not per bill.
                sql = $@"Select  cast(RedBillNumberID as varchar)+','+cast(BlueBillNumberID as varchar) billids From Main_RedWordBill 
                                         WHERE BlueBillNumberId in ({paymentBillNumberIDList}) and BillType  in ({billTypeList}) ";

                parameters = new SqlDbParameters();
                IHashObjectList redblueids = IDbContext.Select(sql, parameters, IDbContext.Transaction, null, CommandType.Text);
                foreach (IHashObject item in redblueids)
                {
                    string billids = item.GetValue<string>("billids");
                    parameters = new SqlDbParameters();
                    // Deletes the red and blue bills from each money, payment and debt table and
                    // from the user-defined tables. Bill_CompleteTotal rows are matched by
                    // MoneyBillNumberID rather than BillNumberId.
                    IDbContext.Execute($@"
                                    DELETE Main_ListTable   WHERE BillNumberId in ({billids}) AND  BillType  in ({billTypeList})
                                    DELETE Bill_ARAPIndex   WHERE BillNumberId in ({billids}) AND  BillType  in ({billTypeList}) 
                                    DELETE Bill_MoneyBill   WHERE BillNumberId in ({billids}) AND  BillType  in ({billTypeList}) 
                                    DELETE Bill_PayBill     WHERE BillNumberId in ({billids}) AND  BillType  in ({billTypeList})
                                    DELETE Bill_AddebtBill  WHERE BillNumberId in ({billids}) AND  BillType  in ({billTypeList})
                                    DELETE Bill_CompleteTotal WHERE MoneyBillNumberID    in ({billids}) AND  BillType  in ({billTypeList})                                 


                                    DELETE Bill_ARAPIndex_UserDefine WHERE BillNumberId in ({billids}) AND  BillType  in ({billTypeList})
                                    DELETE Bill_MoneyBill_UserDefine WHERE BillNumberId in ({billids}) AND  BillType  in ({billTypeList})
                                    DELETE Bill_PayBill_UserDefine   WHERE BillNumberId in ({billids}) AND  BillType  in ({billTypeList})

                                    DELETE FROM dbo.Main_RedWordBill WHERE (BlueBillNumberID in ({billids}) or RedBillNumberID in ({billids})) AND  BillType  in ({billTypeList})
	                                ", parameters, IDbContext.Transaction);
                }
            }
        }
    }
}
