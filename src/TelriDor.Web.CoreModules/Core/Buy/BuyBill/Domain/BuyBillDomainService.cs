/*
 * Saves purchase bills and re-posts purchase bills that were already posted. Save reads the bill's
 * current audit status in a separate context, runs SaveCore in one transaction, and then checks
 * the approval rules, which decide the returned result and the stored audit status. AllModifyPass
 * runs its steps inside one transaction and takes one of two paths. It either saves the posted
 * bill in place and syncs its fee data, or it red-reverses and removes the linked vouchers, fund
 * bills and request/price links, red-reverses the bill itself, and then saves and posts it again.
 * Both public methods first set the BuyBillEntity and IDbContext properties, which the helper
 * methods read, so the helpers only work during such a call.
 */
namespace TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain
{
    using TelriDor;
    using TelriDor.DbConnection;
    using TelriDor.Web;
    using TelriDor.Web.BillPublicService.Auditing;
    using TelriDor.Web.BillPublicService.MultipleAccount;
    using TelriDor.Web.BillPublicService.UserDefine.Entity;
    using TelriDor.Web.CommonModules.BillHelper;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.Billings.Exceptions;
    using TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain;
    using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Validation;
    using TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain;
    using TelriDor.Web.CoreModules.Core.Common.Domain;
    using TelriDor.Web.CoreModules.Core.Expense.AccountCredenceBill.Domain;
    using TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.Logger;
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.Auditing;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using JalviTec.ORM;
    using Galbenia;
    using Galbenia.Dependency;
    using AutoMapper;
    using Galbenia.Web.Script;

    public partial class BuyBillDomainService : IBuyBillDomainService,ITransientDependency
    {
        /// <summary>
        /// Defaults to the container's shared log. In the shown code it records only unexpected
        /// exceptions raised in AllModifyPass.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        /// <summary>
        /// SaveFeeCustomColumnsCore hands this service the fee rows' user-defined columns so they
        /// are saved on the expense bills.
        /// </summary>
        protected IExpenseBillDomainService _iExpenseBillDomainService = null;

        protected IAccountCredenceBillDomainService _iaccountCredenceBillDomainService = null;

        private MultipleAccountAsBillService multAccountAsBillService;




        /// <summary>
        /// The constructor only stores its dependencies and opens no context. BaseUtil and
        /// Validator are not set here.
        /// </summary>
        public BuyBillDomainService(IDbContextFactory dbContextFacotry
           , MultipleAccountAsBillService _multAccountAsBillService,
           IExpenseBillDomainService expenseBillDomainService
            , IAccountCredenceBillDomainService accountCredenceBillDomainService,IBuyRequestBillDomainService buyRequestBillDomainService,
            IAskPriceBillDomainService askPriceBillDomainService)
        {
            this.DbContextFacotry = dbContextFacotry;
            this.multAccountAsBillService = _multAccountAsBillService;
            this._iExpenseBillDomainService = expenseBillDomainService;
            this._iaccountCredenceBillDomainService = accountCredenceBillDomainService;
            this._ibuyRequestBillDomainService = buyRequestBillDomainService;
            this._iaskPriceBillDomainService = askPriceBillDomainService;
        }
        /// <summary>
        /// Each Save or AllModifyPass call replaces this with its own using-block context.
        /// SaveCore, RecordModifyLog and the other helpers read it and its Transaction, so they
        /// must run inside that block.
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// Set at the start of each public call. The helpers read the bill from here rather than
        /// taking it as a parameter.
        /// </summary>
        protected BuyBillEntity BuyBillEntity { get; set; }

        protected IDbContextFactory DbContextFacotry { get; }

        protected BaseDomainService BaseUtil { get; set; }

        protected IBuyBillDomainValidator Validator { get; set; }
        protected IBuyRequestBillDomainService _ibuyRequestBillDomainService { get; set; }

        protected IAskPriceBillDomainService _iaskPriceBillDomainService { get; set; }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public BillHandleResult Save(BuyBillEntity entity, bool IsCruxDataModify)
        {
            // A null bill throws before any state is changed or any context is opened.
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // Set first so the audit status lookup, SaveCore and the rule check below all see the
            // same bill.
            this.BuyBillEntity = entity;

            //审核判断
             //保存之前先判断一下如果之前被驳回了，重置一下状态
            var billAuditingService = IocInstance.Resolve<IBillAuditingProvider>("");
            // A new (initial) bill skips the status lookup below and keeps NoNeedAudit.
            BuyBillEntity.IfAudit = IfAuditStatus.NoNeedAudit;

            // The status is read in its own short-lived context before the save transaction opens,
            // so it reflects the last stored state of the bill.
            if(!BuyBillEntity.IsIni)
            {
                using (var t=DbContextFacotry.Create())
                {
                    QueryBillStatusDto billStatusDto = new QueryBillStatusDto();
                    billStatusDto.BillnumberID = BuyBillEntity.BillNumberId;
                    billStatusDto.BillType = BuyBillEntity.BillType;
                    var ifaduit = billAuditingService.QueryBillStatus(t,billStatusDto);
                    BuyBillEntity.IfAudit = ifaduit;
                    // A bill that needed no audit or was turned down starts over as a draft, so the
                    // approval rules below run again after the save.
                    if (ifaduit == IfAuditStatus.NoNeedAudit || ifaduit==IfAuditStatus.TurnDown)
                    {
                        BuyBillEntity.IfAudit = IfAuditStatus.OriginalDraft;
                    }
                }
            }

            // The assignment inside using makes the context visible to SaveCore. It is disposed
            // when the block ends, so the audit work after the block opens fresh contexts.
            using (IDbContext = DbContextFacotry.Create())
            {
            
                IDbContext.BeginTransaction();
                try
                {
                    // A BillHandleResultException from SaveCore rolls back and becomes the
                    // returned result, so no rule check runs. Any other exception rolls back and
                    // is rethrown.
                    SaveCore(IsCruxDataModify);
                    IDbContext.Commit();
                }
                catch (BillHandleResultException ex)
                {
                    IDbContext.Rollback();
                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    throw ex;
                }
               
            }

            // Rules are checked only for a non-initial bill whose status, after the reset above,
            // is not AuditedPass, Auditing or EndPassed. For example, a TurnDown bill was reset to
            // OriginalDraft and is checked, while an Auditing bill goes straight to the success
            // result.
            if (!BuyBillEntity.IsIni && BuyBillEntity.IfAudit != IfAuditStatus.AuditedPass && BuyBillEntity.IfAudit != IfAuditStatus.Auditing && BuyBillEntity.IfAudit != IfAuditStatus.EndPassed)
            {
                // The mapper is built on every call. It copies the matching properties of the bill
                // and its detail lines into the rule-check parameter types, and the user-define
                // index and detail are then copied by hand.
                var config = new MapperConfiguration(configExpression =>
                {
                    configExpression.CreateMap<BuyBillEntity, AuditingReasonParams>();
                    configExpression.CreateMap<BuyBillEntityDetail, AuditingReasonDetailsParams>();
                });
                var mapper = config.CreateMapper();

                var reasonParam = mapper.Map<AuditingReasonParams>(BuyBillEntity);
                reasonParam.UserDefineIndex = BuyBillEntity.UserDefineIndex;
                reasonParam.UserDefineDetail = BuyBillEntity.UserDefineDetail;
                var result =  billAuditingService.Verify(reasonParam);
                // An error returns its AuditingResult value cast straight to BillHandleState, with
                // the rule message.
                if (result.Result(AuditingResult.Error))
                {

                    return new BillHandleResult
                    {
                        BillNumberid = BuyBillEntity.BillNumberId,
                        State = (BillHandleState)AuditingResult.Error,
                        Type = MsgType.WithError,
                        Message = result.Msg
                    };
                }
                // A bill the rules send to audit still reports success, because the bill is already
                // committed. The rule text goes in MetaData.
                if (result.Result(AuditingResult.WithAuditConfirm))
                {

                    return new BillHandleResult
                    {
                        BillNumberid = BuyBillEntity.BillNumberId,
                        State = BillHandleState.Success,
                        Type = MsgType.WithAuditConfirm,
                        MetaData = result.Msg,
                        Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
                    };
                }
                // A bill no rule sends to audit is stored as needing none. This runs in its
                // own context, outside the committed save transaction.
                if (result.Result(AuditingResult.NotMatchConditions)||result.Result(AuditingResult.NotSet))
                {
                    using (var t = DbContextFacotry.Create())
                    {
                        BillAuditUpdateDto billStatusDto = new BillAuditUpdateDto();
                        billStatusDto.BillnumberID = BuyBillEntity.BillNumberId;
                        billStatusDto.BillType = BuyBillEntity.BillType;
                        billStatusDto.UpdateStatus = IfAuditStatus.NoNeedAudit;
                        billAuditingService.UpdateBillIfAudit(t,billStatusDto);
                    }

                }
            }

            // Reached after a committed save when no rule outcome returned early. State keeps its
            // default here.
            return new BillHandleResult
            {
                BillNumberid = this.BuyBillEntity.BillNumberId,
                Type = MsgType.WithOk,
                Message = string.Format("编号为：{0}的单据保存成功！", entity.BillCode)
            };
        }

        /// <summary>
        /// Finds the fund bills generated from this bill that are neither red nor draft. Comments
        /// from this bill's fee lines are copied into their remarks, and the fee rows' user-defined
        /// columns are saved on the matching expense bills.
        /// </summary>
        private void SaveFeeCustomColumnsCore()
        {

            var updateSql = @"SELECT BillNumberID,BillType 
                FROM Bill_FundIndex
                WHERE FromBillNumberID=@intBillNumberID AND FromBillType=@intBillType AND RedWord=0 AND Draft=0 ";

            var billNumberIdCongruence = new SqlDbParameters();
            billNumberIdCongruence.Add("@intBillNumberID", BuyBillEntity.BillNumberId);
            billNumberIdCongruence.Add("@intBillType", (int)(BuyBillEntity.BillType));

            // Only a null result stops here. An empty list still runs the update below, whose join
            // to Bill_FundIndex then matches no rows.
            IHashObjectList upatelist = IDbContext.Select(updateSql, billNumberIdCongruence, IDbContext.Transaction);
            if (upatelist == null)
            {
                return;
            }

            // Each money-bill line is matched to this bill's fee-account line through the fund
            // index's source link and the AID/FeeAID pair, and the fee line's Comment is written
            // into Remarks.
            var updatecSql = @"UPDATE a
            SET Remarks=c.Comment
            FROM Bill_MoneyBill a
            INNER JOIN Bill_FundIndex b
            ON a.BillNumberID=b.BillNumberId AND a.BillType=b.BillType
            INNER JOIN Bill_FeeAccount c
            ON b.FromBillNumberID=c.BillnumberID AND b.FromBillType=c.BillType AND a.AID=c.FeeAID
            WHERE c.BillNumberID=@intBillNumberID AND c.BillType=@intBillType";
            IDbContext.Execute(updatecSql, billNumberIdCongruence, IDbContext.Transaction);

            // The user-defined fee rows are grouped by expense bill number, so each expense bill
            // gets one save call carrying all of its rows.
            var dataLookUp = this.BuyBillEntity.UserDefineFeeAccount.ToLookup(a => a.BillNumberID);

            foreach (var data in dataLookUp)
            {
                // Filtering by the group's own key keeps the whole group.
                var feeuserdefine = data.Where(s => s.BillNumberID == data.Key).ToList();
                if (feeuserdefine.Count() <= 0)
                {
                    continue;
                }
                // Each group becomes an expense-bill entity with the group's bill number and the
                // expense bill type. Its detail rows carry the 32 user-defined values and six full
                // names, InOrOut fixed at 0, and a row index equal to the row's position in the
                // group.
                var entity = new ExpenseBillEntity();
                entity.BillNumberID = data.Key;
                entity.BillType = BillType.EXPENSE_VCHTYPE;
                entity.UserDefineDetail =
                    feeuserdefine.Select(a => new UserDefineBillDetailEntity()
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
                    }).ToList();
                // The shared context is passed in, so the custom-column save joins the open
                // AllModifyPass transaction.
                _iExpenseBillDomainService.CustomColumnsSave(IDbContext, entity);
            }
        }

        /// <summary>
        /// 修改过账单据保存
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="IsCruxDataModify">是否清除表头数据</param>
        /// <param name="IsIndexInfoModify">是否过账信息</param>
        /// <returns></returns>
        public BillHandleResult AllModifyPass(BuyBillEntity entity, bool IsCruxDataModify, bool IsIndexInfoModify)
        {
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }

            // Reposts a bill that is already posted, in one transaction, along one of two paths
            // chosen by IsCruxDataModify.
            this.BuyBillEntity = entity;
            // Shared by reference across the steps below. Each step writes a code and a message,
            // and the code is checked after the step.
            string returnMsg = string.Empty;
            int returnValue = 0;

            // Every path through this block ends in Commit, or in Rollback followed by a return or
            // a rethrow.
            using (IDbContext = DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();

                try
                {
                    // When false, the bill stays posted and is only saved in place. No voucher,
                    // fund or red-reversal handling runs.
                    if (IsCruxDataModify==false)
                    {
                        //调用修改单据存储过程

                        RecordModifyLog(ref returnValue, ref returnMsg);

                        PreSaveCore(IsCruxDataModify);

                        try
                        {
                            // A SaveCore failure is rolled back and returned right here, before
                            // any post-info or draft update.
                            SaveCore(IsCruxDataModify);
                        }
                        catch (BillHandleResultException ex)
                        {
                            IDbContext.Rollback();

                            return ex.HandleResult;
                        }

                        // IsIndexInfoModify chooses between updating the posting info and updating
                        // only the draft flag.
                        if (IsIndexInfoModify)
                        {
                            UpdatePostinfo();
                        }
                        else
                        {
                            UpdateDraftFlag();
                        }

                        //更新备注,存顺序号
                        UpdateSerialRemarks();

                        ModifyPassedBillDealDraftAndOrder();
                        
                        // This runs only on this path, after the remarks and draft/order updates
                        // and before the operation log is written.
                        SaveFeeCustomColumnsCore();

                        //记录单据操作日志
                        RecordBillOperationLog(this.BuyBillEntity.BillNumberId, (int)this.BuyBillEntity.BillType , this.BuyBillEntity.BillCode
                            , this.BuyBillEntity.BillDate, this.BuyBillEntity.DealBID, this.BuyBillEntity.BID, this.BuyBillEntity.EID, this.BuyBillEntity.DID, this.BuyBillEntity.NTotalMoney
                            , TelriDor.Web.Logger.BillOperationLog.BillOperationType.AllModify, false);
                        // Nothing runs after the commit on this path. The full path, by contrast,
                        // calls AfterPassCommitHandle.
                        IDbContext.Commit();
                        // Type 0 is returned as the success marker on both AllModifyPass paths.
                        return new BillHandleResult
                        {
                            BillNumberid = this.BuyBillEntity.BillNumberId,
                            Type = 0,
                            Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
                        };

                    }

                    #region 表头修改过账

                    long billNumberId = BuyBillEntity.BillNumberId;

                    this.BuyBillEntity.FileIDList = "";

                    //调用修改单据存储过程
                    RecordModifyLog(ref returnValue, ref returnMsg);
                    // Unlike the in-place path, the full path checks the step results below. Each
                    // step returns early only when the code is nonzero and the message is not
                    // empty.
                    PreSaveCore(IsCruxDataModify);




                    #region  删除对应 凭证及资金

                    // Filled with the last voucher or fund bill handled, so an error result
                    // reports that bill's number instead of the purchase bill's.
                    long money8BillNumberId = 0;
                    long credenceBillNumberId = 0;

                    //删除对应凭证单
                    DealCredenceBill(ref returnValue, ref returnMsg, ref credenceBillNumberId);

                    // A nonzero code with an empty message is not treated as an error, and
                    // processing continues.
                    if (returnValue != 0 && !string.IsNullOrEmpty(returnMsg))
                    {
                        //抛出异常到前端提示
                        BillHandleResultException.ThrowError(true, returnMsg);

                        IDbContext.Rollback();

                        return new BillHandleResult
                        {
                            BillNumberid = credenceBillNumberId,
                            Type = MsgType.WithError,
                            Message = returnMsg
                        };
                    }

                    // Fund bills generated from this bill are handled next, after the vouchers,
                    // and report through the same ref values.
                    DealFundBill(ref returnValue, ref returnMsg, ref money8BillNumberId);

                    if (returnValue != 0 && !string.IsNullOrEmpty(returnMsg))
                    {
                        //抛出异常到前端提示
                        BillHandleResultException.ThrowError(true, returnMsg);

                        IDbContext.Rollback();

                        return new BillHandleResult
                        {
                            BillNumberid = money8BillNumberId,
                            Type = MsgType.WithError,
                            Message = returnMsg
                        };
                    }


                    #endregion


                    #region  删除对应请购及询价

                    // Request and price-inquiry links are handled with the bill number narrowed to
                    // int and the shared context passed in, so the work stays inside the
                    // transaction.
                    BillDeleteService billDelService = new BillDeleteService();
                    billDelService.RequestAndPriceHandle((BillType)this.BuyBillEntity.BillType, (int)this.BuyBillEntity.BillNumberId, this.BuyBillEntity.BillCode, IDbContext, ref returnMsg, ref returnValue);

                    if (returnValue != 0 && !string.IsNullOrEmpty(returnMsg))
                    {
                        //抛出异常到前端提示
                        BillHandleResultException.ThrowError(true, returnMsg);

                        IDbContext.Rollback();

                        return new BillHandleResult
                        {
                            BillNumberid = this.BuyBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = returnMsg
                        };
                    }

                    #endregion

                    //进行红冲操作
                    RedBill(this.BuyBillEntity.BillNumberId, (int)this.BuyBillEntity.BillType, ref returnValue, ref returnMsg);


                    // The purchase bill itself is red-reversed only after its vouchers, fund bills
                    // and request/price links have been handled without error.
                    if (returnValue != 0 && !string.IsNullOrEmpty(returnMsg))
                    {
                        //抛出异常到前端提示
                        BillHandleResultException.ThrowError(true, returnMsg);

                        IDbContext.Rollback();

                        return new BillHandleResult
                        {
                            BillNumberid = this.BuyBillEntity.BillNumberId,
                            Type = MsgType.WithError,
                            Message = returnMsg
                        };
                    }


                    // These run only after a successful red reversal and before the bill is saved
                    // and posted again below.
                    DeleteRedBill();

                    SetBlueBillDraft();
                   
                    #endregion

                    //如果需要清除数据则原样保存 过账之前的信息

                    #region 保存表头

                    try
                    {
                        // The bill is saved again here, now under the red-reversed state set up
                        // above.
                        SaveCore(IsCruxDataModify);
                    }
                    catch (BillHandleResultException ex)
                    {
                        IDbContext.Rollback();

                        return ex.HandleResult;
                    }

                    #region 供货比例

                    //日常业务必须的更新供货比例
                    UpdateReferQty();

                    #endregion

                    //调用过账操作
                    try
                    {
                        // Posting follows the supply-ratio update. A posting failure rolls back
                        // everything done so far, including the reversals.
                        PassCore();
                    }
                    catch (BillHandleResultException ex)
                    {
                        IDbContext.Rollback();

                        return ex.HandleResult;
                    }

                    //过账过程后处理
                    AfterPassHandle(true);

                    //记录单据操作日志
                    RecordBillOperationLog(this.BuyBillEntity.BillNumberId, (int)this.BuyBillEntity.BillType, this.BuyBillEntity.BillCode
                        , this.BuyBillEntity.BillDate, this.BuyBillEntity.DealBID, this.BuyBillEntity.BID, this.BuyBillEntity.EID, this.BuyBillEntity.DID, this.BuyBillEntity.NTotalMoney
                        , TelriDor.Web.Logger.BillOperationLog.BillOperationType.AllModify, false);

                    // The operation log written above is part of the committed work.
                    IDbContext.Commit();
                    // This runs only after the commit, so its work is not part of the unit that a
                    // rollback would undo.
                    AfterPassCommitHandle();

                    return new BillHandleResult
                    {
                        BillNumberid = this.BuyBillEntity.BillNumberId,
                        Type = 0,
                        Message = string.Format("编号为：{0}的单据过账成功！", entity.BillCode)
                    };

                    #endregion
                }
                catch (BillHandleResultException ex)
                {
                    // A BillHandleResultException from any step, including those raised through
                    // ThrowError, ends in a rollback and is returned as the result.
                    IDbContext.Rollback();

                    return ex.HandleResult;
                }
                catch (Exception ex)
                {
                    // Other exceptions are logged with the method name, rolled back and rethrown
                    // to the caller.
                    Logger.Log(LogLevel.Error, "AllModifyPass错误", ex);
                    IDbContext.Rollback();

                    throw ex;
                }
               
            }
        }

        /// <summary>
        /// 记录修改单据日志
        /// </summary>
        /// <param name="returnValue"></param>
        /// <param name="returnMsg"></param>
        private void RecordModifyLog(ref int returnValue, ref string returnMsg)
        {
            // Calls the stored procedure Gp_RecordModifyLog with the session's EID, a fixed client
            // IP literal, and the bill's number and type, within the current transaction and with
            // a 3600-second timeout.
            SqlDbParameters insertParams = new SqlDbParameters();

            var BillNumberId = this.BuyBillEntity.BillNumberId;
            insertParams.Add("@intEID", SessionManager.EID);
            insertParams.Add("@clientip", "127.0.0.1");
            insertParams.Add("@intBillNumberID", BillNumberId);
            insertParams.Add("@intBillType", (int)this.BuyBillEntity.BillType);
            insertParams.Add("@intReturn", 0, System.Data.DbType.Int32, ParameterDirection.Output);
            insertParams.Add("@strMsg", string.Empty, System.Data.DbType.String, ParameterDirection.Output);

            IDbContext.Execute("Gp_RecordModifyLog", insertParams, IDbContext.Transaction, 3600, CommandType.StoredProcedure);


            // The two output parameters are read back only after Execute returns. The caller
            // decides what a nonzero code means.
            returnValue = insertParams.Get<int>("@intReturn");
            returnMsg = insertParams.Get<string>("@strMsg");
        }

        /// <summary>
        /// 处理凭证单
        /// </summary>
        /// <param name="returnValue"></param>
        /// <param name="returnMsg"></param>
        private void DealCredenceBill(ref int returnValue, ref string returnMsg, ref long credenceBillNumberID)
        {
            // Selects the vouchers generated from this bill that are neither red nor draft.
            var sqlText = @"SELECT BillNumberID 
                FROM Bill_CredenceIndex
                WHERE FromBillNumberID=@intBillNumberID AND FromBillType=@intBillType AND RedWord=0 AND Draft=0 ";

            SqlDbParameters insertParams = new SqlDbParameters();
            insertParams.Add("@intBillNumberID", BuyBillEntity.BillNumberId);
            insertParams.Add("@intBillType", (int)(BuyBillEntity.BillType));

            IHashObjectList credenceBillHashs = IDbContext.Select(sqlText, insertParams, IDbContext.Transaction);

            // Ids are joined with commas as the loop goes. The out id ends as the last voucher
            // processed, or the one that failed, and stays 0 when no voucher is found.
            string credenceBillNumberIDs = "";
            credenceBillNumberID = 0;

            //凭证单的BillId
            var AccountCredence_BillType = (int)BillType.ACCOUNT_CREDENCE_VCHTYPE;

            // Reset here so that an empty voucher list reports success.
            returnValue = 0;
            returnMsg = string.Empty;
            // Each voucher is red-reversed in turn. For vouchers 101 and 102 the list becomes
            // "101,102"; a failure on 102 stops the loop with the list still at "101".
            foreach (IHashObject credenceBillHash in credenceBillHashs)
            {
                credenceBillNumberID = credenceBillHash.GetValue<long>("billnumberid");
                insertParams = new SqlDbParameters();

                RedBill(credenceBillNumberID, AccountCredence_BillType, ref returnValue, ref returnMsg);

                if (returnValue != 0)
                {
                    break;
                }

                if (credenceBillNumberIDs == "")
                {
                    credenceBillNumberIDs = credenceBillNumberID.ToString();
                }
                else
                {
                    credenceBillNumberIDs = credenceBillNumberIDs + "," + credenceBillNumberID.ToString();
                }
            }

            // Cleanup runs only when at least one voucher was found and every reversal succeeded.
            if (credenceBillHashs != null && credenceBillHashs.Count != 0 && returnValue == 0)
            {
                BillDeleteService billDelService = new BillDeleteService();

               

                // The comma list is parsed back into longs and keyed by the voucher bill type for
                // the delete service's after-commit handling.
                var list = new Dictionary<BillType, List<long>> { { BillType.ACCOUNT_CREDENCE_VCHTYPE, credenceBillNumberIDs.Split(',').Select(A => Convert.ToInt64(A)).ToList() } };

                billDelService.HandleCommitAfter(list);

                // 解除凭证有关联的红蓝单据关系
                sqlText = string.Format(@"Select  cast(RedBillNumberID as varchar)+','+cast(BlueBillNumberID as varchar) billids From Main_RedWordBill 
                                         WHERE BlueBillNumberId in ({0}) and BillType = @intBillType ", credenceBillNumberIDs);

                // The query returns one "red,blue" string for each red-word link whose blue side
                // is one of these vouchers, for example "205,101".
                insertParams = new SqlDbParameters();
                insertParams.Add("@intBillType", AccountCredence_BillType);

                IHashObjectList EditinglistBillidhs = IDbContext.Select(sqlText, insertParams, IDbContext.Transaction);

                // For each pair, both the red and the blue voucher lose their list, index, detail
                // and user-define rows, and their red-word link row is removed. For example,
                // "205,101" becomes IN (205,101) in every delete.
                foreach (IHashObject EditinglistBillidhash in EditinglistBillidhs)
                {
                    var billids = EditinglistBillidhash.GetValue<string>("billids");

                    insertParams = new SqlDbParameters();
                    insertParams.Add("@BillType", AccountCredence_BillType);

                    // The pair string is spliced into every IN clause, while the bill type goes in
                    // as a parameter. All the deletes run in the current transaction.
                    IDbContext.Execute(string.Format(@"
                                    DELETE Main_ListTable  WHERE BillNumberId in ({0}) AND BillType=@BillType
                                    DELETE Bill_CredenceIndex WHERE BillNumberId in ({1}) AND BillType=@BillType 
                                    DELETE Bill_AccountCredence WHERE BillNumberId in ({2}) AND BillType = @BillType 
                                    DELETE Bill_CredenceIndex_UserDefine WHERE BillNumberId in ({3}) AND BillType = @BillType 
                                    DELETE Bill_AccountCredence_UserDefine WHERE BillNumberId in ({4}) AND BillType = @BillType 
                                    DELETE FROM dbo.Main_RedWordBill WHERE (BlueBillNumberID in ({5}) or RedBillNumberID in ({6})) AND BillType=@BillType
                          

	                                ", billids, billids, billids, billids, billids, billids, billids),
                        insertParams,
                        IDbContext.Transaction
                        );
                }
            }
        }
    }
}
