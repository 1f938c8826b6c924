/*
 * Builds, saves, posts, audits and loads payment vouchers, either one at a time from client input
 * or in bulk from selected source bills. Save, Pass, PassReBalance, DeleteProcess and Auditing
 * first run PrepareData on the input, which resolves the maker, recomputes totals from the detail
 * lines and fills an empty summary. Then AutoMapper turns the input into a PaymentBillEntity for
 * IPaymentBillDomainService, and the domain result or a caught exception is wrapped in a
 * BillResultOutput. BatchGenPaymentBill filters and groups the source bills and cuts each group
 * into pages of GridCount rows. It saves one voucher per page and may then post it or submit it
 * for audit through AutoPassAfterCreate. LoadBill and LoadOrder read a stored voucher or purchase
 * orders back, with user-defined fields bound.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Web.Script;
using Castle.Core;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Arap.LoadOrderBill;
using TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Entitys.PaymentBill;
using TelriDor.Web.CoreModules.Core.Arap.PaymentBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Logger;
using BillOperationLog = TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Application.Arap.PaymentBill
{
    /// <summary>
    /// Calls are routed through ParameterValidationInterceptor. BatchGenPaymentBill and
    /// AutoPassAfterCreate are marked IgnoreValidation.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class PaymentBillAppService : BillBaseAppProvider, IPaymentBillAppService, Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
        /// Factory resolved in the constructor; only LoadOrder opens a context from it.
        /// </summary>
        private IDbContextFactory _dbConnectionFacotry;

        /// <summary>
        /// Taken from Configuration.Maper. It maps input DTOs to entities in Save, Pass,
        /// PassReBalance and DeleteProcess, and maps domain output to PaymentBillOutput in
        /// LoadBill.
        /// </summary>
        private readonly ICreateMapper mapper;


        /// <summary>
        /// Built once per service instance in the constructor. It supplies the bill-code manager
        /// used by genBillCode and the user-defined binders used by Auditing.
        /// </summary>
        protected BillAppUtils billAppUtils;
        /// <summary>
        /// Used by LoadBill to fetch the payable and prepaid totals for the voucher's unit.
        /// </summary>
        protected IPublicAppService appService;

        /// <summary>
        /// Comma-separated bill type codes. BatchGenPaymentBill keeps a source bill only when the
        /// string form of its BillType equals one of these entries exactly.
        /// </summary>
        private const string paymentSourcebill = "34,6,161,128,129,36,130,804,805,806,450,130,131";

        /// <summary>
        /// Receives every save, pass, rebalance, delete-process and source-bill query of this
        /// service.
        /// </summary>
        public IPaymentBillDomainService PaymentBillDomainService { get; }

        /// <summary>
        /// Supplies currency conversion for CaculateMoney and maker lookup for DealChecke.
        /// </summary>
        public  IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        ///  构造函数
        /// </summary>
        /// <param name="billAppConfig"></param>
        public PaymentBillAppService(IBillAppConfiguration billAppConfig) : base(billAppConfig)
        {

            // All collaborators are resolved here after the base constructor has run, so
            // Configuration, IocManager, Logger and session are already available.
            mapper = Configuration.Maper;
            appService = IocManager.Resolve<IPublicAppService>();

            _dbConnectionFacotry = IocManager.Resolve<IDbContextFactory>();

            PaymentBillDomainService = IocManager.Resolve<IPaymentBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();


            // BillAppUtils receives the logger, user-define manager, DB factory and session from
            // the base class. It must be created after them.
            billAppUtils = new BillAppUtils(Logger, defineManager, Configuration.DBFactory, session);

        }
        #region 批量付款

        /// <summary>
        /// Gate for one source row in a batch. It returns a filled error result when the row has a
        /// non-zero Redword, and null otherwise; the caller treats null as permission to add the
        /// row.
        /// </summary>
        private CreateBillResultOutput PaymentGenCheck(PaymentToSourceBillEntity sourceItem)
        {
            if (sourceItem.Redword != 0)
            {
                CreateBillResultOutput output = new CreateBillResultOutput();
                output.Error(string.Format("单据编号【{0}】已被红冲", sourceItem.BillCode), sourceItem.BillCode, "");
                return output;
            }
            return null;
        }


        /// <summary>
        /// Turns one source row into a settlement line that pays off the row's whole unsettled
        /// amount. pageCount becomes both the display order and the row index, so lines on a page
        /// are numbered 0, 1, 2 and so on.
        /// </summary>
        private CompleteTotalByBillEntity batchPaymentDetails(PaymentToSourceBillEntity sourceBillEntity, int pageCount)
        {
            CompleteTotalByBillEntity gotp = new CompleteTotalByBillEntity();
            // Zero because the payment voucher holding this line has not been saved yet.
            gotp.MoneyBillNumberID = 0;
            gotp.GoodsBillNumberID = sourceBillEntity.BillNumberID;
            gotp.GoodsBillID = sourceBillEntity.ID;
            gotp.BillType = sourceBillEntity.BillType;
            // CompleteTotal takes UnTotalMoney. NCompleteTotal and NUnCompletetotal both take
            // UnNTotalMoney.
            gotp.CompleteTotal = sourceBillEntity.UnTotalMoney;
            gotp.NCompleteTotal = sourceBillEntity.UnNTotalMoney;
            gotp.NUnCompletetotal = sourceBillEntity.UnNTotalMoney;
            gotp.ShowOrder = pageCount;
            gotp.__RowIndex = pageCount;
            gotp.ID = sourceBillEntity.ID;
            gotp.Draft = true;
            gotp.EID = sourceBillEntity.SourceEID;
            gotp.RedWord = 0;
            gotp.Rate = sourceBillEntity.Rate;
            gotp.CID = sourceBillEntity.CID;
            gotp.DealBID = sourceBillEntity.BID;
            gotp.DealBName = string.Empty;
            return gotp;
        }
        /// <summary>
        /// Adds the source rows of one group to the voucher passed in by ref. Each time a page
        /// reaches GridCount rows, it saves that voucher, reports the outcome into resultList and
        /// replaces entity with a fresh header from RefreshBillIndexAction. Rows left over after
        /// the last full page stay in entity.BillDetails, and the caller saves them.
        /// </summary>
        private void batchDetailsSaveCore(int AID, int IsPost, int GridCount,  IDbContext dbContext, IList<PaymentToSourceBillEntity> dataSource, ref PaymentBillEntity entity, ref IList<CreateBillResultOutput> resultList, Func<PaymentToSourceBillEntity, PaymentBillEntity> RefreshBillIndexAction = null)
        {
            IList<PaymentBillEntity> billList = new List<PaymentBillEntity>();

            int pageCount = 0;
            decimal fPageTotal = 0;
            decimal ffPageTotal = 0;
            // Example with GridCount 3 and seven rows, none red-flushed: pages close after rows 3
            // and 6, and row 7 is handed back to the caller still unsaved. If the group ends
            // exactly on a page boundary, the fresh header has no lines and the caller saves
            // nothing more.
            foreach (PaymentToSourceBillEntity itemData in dataSource)
            {
                CreateBillResultOutput checkResult = null;
                // A red-flushed row is reported, adds no line and does not advance pageCount, so
                // it takes no place on the page.
                checkResult = PaymentGenCheck(itemData);
                if (checkResult != null)
                {
                    resultList.Add(checkResult);
                    continue;
                }
                CompleteTotalByBillEntity gotp = batchPaymentDetails(itemData, pageCount);
                entity.BillDetails.Add(gotp);
                fPageTotal += itemData.UnTotalMoney;
                ffPageTotal += itemData.UnNTotalMoney;

                // pageCount counts the lines on the current page and is reset to 0 whenever a page
                // is saved. A GridCount of 0 or less closes a page after every row.
                pageCount += 1;

                if (pageCount >= GridCount)
                {
                    // The page holds a single account line, whose totals are the sums of the
                    // settlement lines. The voucher totals are overwritten with these sums, which
                    // replaces the amounts of the first row that were set when the header was
                    // built.
                    if (entity.BillDetails.Count > 0)
                    {
                        var detailsp = new PaymentBillDetailEntity();
                        detailsp.AID = AID;
                        // Example: lines with CompleteTotal 100 and 250 give Total 350. The
                        // voucher's TotalMoney becomes 350 as well.
                        detailsp.Total = entity.BillDetails.Sum(it => it.CompleteTotal);
                        detailsp.NTotal = entity.BillDetails.Sum(it => it.NCompleteTotal);
                        detailsp.Remarks = string.Empty;
                        detailsp.RedWord = 0;
                        detailsp.ShowOrder = 0;
                        entity.TotalMoney = detailsp.Total;
                        entity.NTotalMoney = detailsp.NTotal;
                        entity.Details.Add(detailsp);
                    }
                    // Saves the page and writes the Add operation log, unless the save returned an
                    // error.
                    BillHandleResult action = batchSaveCore(entity);
                    // An error, a confirmation or an exception counts as "not created". Only the
                    // bill that closed the page is named in the message, although the voucher
                    // would have held the whole page.
                    if (action.Type == MsgType.WithError || action.Type == MsgType.WithBillConfirm || action.Type == MsgType.Exception)
                    {
                        resultList.Add(new CreateBillResultOutput { Code = "ERROR", Msg = string.Format("单据编号【{0}】未生成单据，原因是：{1}", itemData.BillCode,  action.Message), SourceBillCode = itemData.BillCode, TargetBillCode = "" });
                        Logger.Info("自动付款生单失败");
                    }
                    else if (action.Type == MsgType.WithAuditConfirm)
                    {
                        // A voucher waiting for audit confirmation was still created, so it is
                        // reported as success without posting.
                        resultList.Add(new CreateBillResultOutput { Code = "SUCESS", Msg = string.Format("单据编号【{0}】等已生成付款单编号: {1}", itemData.BillCode , entity.BillCode), SourceBillCode = itemData.BillCode, TargetBillCode = entity.BillCode });
                    }

                    else if (action.Type == MsgType.WithOk)
                    {
                        // Only a plain OK save goes on to the optional automatic post or audit
                        // submission.
                        AutoPassAfterCreate(AID, IsPost, entity, itemData.BillCode, ref resultList);
                    }
                    PaymentBillEntity entityQt = mapper.Map<PaymentBillEntity, PaymentBillEntity>(entity, (auditconfigExpression) =>
                    {
                        auditconfigExpression.CreateMap<PaymentBillDetailEntity, PaymentBillDetailEntity>();// 明细转义
                    });

                    // The lists are cleared before entity is replaced, so the saved voucher's
                    // lines cannot carry over to the next page.
                    entity.Details.Clear();
                    entity.BillDetails.Clear();
                    pageCount = 0;
                    fPageTotal = 0;
                    ffPageTotal = 0;
                    // The new header is built from the row that closed the page. Inside a group,
                    // that row has the same BID, DealBID and CID as the rest of the group.
                    entity = RefreshBillIndexAction != null ? RefreshBillIndexAction(itemData) : null;
                }
            }
        }
        /// <summary>
        /// Saves one batch-built voucher. An operation log entry is written unless the save
        /// returned an error. Other failure types are still logged.
        /// </summary>
        private BillHandleResult batchSaveCore(PaymentBillEntity entity)
        {
            BillHandleResult result = PaymentBillDomainService.Save(entity);
            long billNumberID = result.BillNumberid;
            BillOperationLog.BillOperationType logType = BillOperationLog.BillOperationType.Add;
            if (result.Type != MsgType.WithError)
            {
                // The draft flag is true because this step only saved the voucher; posting is
                // logged separately in AutoPassAfterCreate.
                InsertLog(entity, billNumberID, logType, true);
            }
            return result;
        }
        /// <summary>
        /// Packs the voucher's keys, amounts, operating employee and client IP into a hash object
        /// and writes it as one bill operation log entry. logType and draft describe which step is
        /// being recorded.
        /// </summary>
        private void InsertLog(PaymentBillEntity entity, long billNumberID, BillOperationLog.BillOperationType logType, bool draft)
        {
            IHashObject logObj = new HashObject();
            logObj.Add("billnumberid", billNumberID);
            logObj.Add("billtype", entity.BillType);
            logObj.Add("billcode", entity.BillCode);
            logObj.Add("billdate", entity.BillDate);
            logObj.Add("dealbid", entity.BID);
            logObj.Add("bid", entity.BID);
            logObj.Add("eid", entity.EID);
            logObj.Add("did", entity.DID);
            logObj.Add("ntotalmoney", entity.NTotalMoney);
            logObj.Add("operationtype", logType);
            logObj.Add("operateeid", SessionManager.EID);
            logObj.Add("draft", draft);
            logObj.Add("ip", BillOperationLogHandler.GetIP());
            LogWrite.BillOperation(logObj);
        }
        /// <summary>
        /// 新增付款单后自动过账
        /// </summary>
        /// <param name="AID"></param>
        /// <param name="IsPost"></param>
        /// <param name="entity"></param>
        /// <param name="firstRowBillCode"></param>
        /// <param name="reOut"></param>
        [IgnoreValidation]
        public void AutoPassAfterCreate(int AID,int IsPost,PaymentBillEntity entity,string firstRowBillCode,ref IList<CreateBillResultOutput> reOut)
        {
            // Automatic processing needs all of these: IsPost equal to 1, a non-zero handler and
            // department, a non-empty bill code, a positive account ID and the payment-pass limit.
            // If any is missing, the voucher is reported as created only.
            if (IsPost == 1
                && entity.EID != 0
                && entity.DID != 0
                && entity.BillCode != ""
                && AID > 0
                && LimitSetting.LIMIT_PAY_PASS)
            {
                // The voucher and its account lines are mapped to audit parameters, and
                // user-defined data is copied across by hand.
                MapperConfiguration mapperConfig = new MapperConfiguration(auditconfigExpression =>
                {
                    auditconfigExpression.CreateMap<PaymentBillEntity, AuditingReasonParams>();
                    auditconfigExpression.CreateMap<PaymentBillDetailEntity, AuditingReasonDetailsParams>();
                });
                AuditingReasonParams aepm = mapperConfig.CreateMapper().Map<AuditingReasonParams>(entity);

                IBillAuditingProvider billAuditingProvider = IocInstance.Resolve<IBillAuditingProvider>();
                aepm.UserDefineIndex = entity.UserDefineIndex;
                aepm.UserDefineDetail = entity.UserDefineDetail;
                // Verify decides the route. A WithAuditConfirm answer sends the voucher to audit
                // submission instead of posting.
                AuditingVerifyResult verifyResult = billAuditingProvider.Verify(aepm);

                if (verifyResult.Result(AuditingResult.WithAuditConfirm))
                {
                    MapperConfiguration mapp = new MapperConfiguration(configExpression =>
                    {
                        configExpression.CreateMap<PaymentBillEntity, AuditingReasonParams>();
                        configExpression.CreateMap<PaymentBillDetailEntity, AuditingReasonDetailsParams>();
                    });
                    AuditingReasonParams aepme = mapp.CreateMapper().Map<AuditingReasonParams>(entity);
                    aepme.UserDefineIndex = entity.UserDefineIndex;
                    aepme.UserDefineDetail = entity.UserDefineDetail;
                    // Submits the voucher for audit through SaveAuditingVerify. Its result is not
                    // inspected; the voucher is reported as created and an Auditing operation log
                    // is recorded.
                    AuditingVerifyResult saveAuditingVerifyResult = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(aepme);

                    reOut.Add(new CreateBillResultOutput { Code = "SUCESS", Msg = string.Format("单据编号【{0}】等已生成付款单编号: {1}", firstRowBillCode, entity.BillCode), SourceBillCode = firstRowBillCode, TargetBillCode = entity.BillCode });
                    base.RecordBillOperationLog(entity.BillNumberId, (int)entity.BillType, entity.BillCode, entity.BillDate, entity.DealBID, entity.BID, entity.EID, entity.DID, entity.NTotalMoney, BillOperationLog.BillOperationType.Auditing, true);
                }
                else
                {
                    // Posting runs only when no audit is required. A failed post still reports
                    // code SUCESS, because the voucher exists; the pass message is appended to the
                    // text.
                    BillHandleResult passresult = PaymentBillDomainService.Pass(entity);
                    if (passresult.State == BillHandleState.Success)
                    {
                        long billNumberID = entity.BillNumberId;
                        BillOperationLog.BillOperationType logType = BillOperationLog.BillOperationType.Pass;
                        reOut.Add(new CreateBillResultOutput { Code = "SUCESS", Msg = string.Format("单据编号【{0}】等已生成付款单编号: {1}", firstRowBillCode, entity.BillCode) + "，并过账成功！", SourceBillCode = firstRowBillCode, TargetBillCode = entity.BillCode });
                        // A successful post is logged with draft false. The ID comes from
                        // entity.BillNumberId, not from a save result.
                        InsertLog(entity, billNumberID, logType, false);
                    }
                    else
                    {
                        reOut.Add(new CreateBillResultOutput { Code = "SUCESS", Msg = string.Format("单据编号【{0}】等已生成付款单编号: {1}", firstRowBillCode, entity.BillCode) + "，" + string.Format("{0}", passresult.Message), SourceBillCode = firstRowBillCode, TargetBillCode = entity.BillCode });
                    }
                }
            }
            else
            {
                // Conditions not met: creation is reported, and the voucher is neither posted nor
                // submitted.
                reOut.Add(new CreateBillResultOutput { Code = "SUCESS", Msg = string.Format("单据编号【{0}】等已生成付款单编号: {1}", firstRowBillCode, entity.BillCode), SourceBillCode = firstRowBillCode, TargetBillCode = entity.BillCode });
            }
        }

        /// <summary>
        /// Entry point for bulk payment generation. Every outcome, for each page or for each
        /// rejected source row, becomes one CreateBillResultOutput in the returned list. Errors in
        /// the upfront checks return a one-item list at once. EID and DID, when positive, override
        /// the handler and department on every generated voucher.
        /// </summary>
        [IgnoreValidation]
        public IList<CreateBillResultOutput> BatchGenPaymentBill(int AID, int IsPost , int EID, int DID, int GridCount, IList<BillIDEntity> sourceBill)
        {
            IList<CreateBillResultOutput> rOut = new List<CreateBillResultOutput>();
            // The type list is split again for every candidate. A bill whose type is not listed is
            // dropped silently, without a result entry.
            var sourcebill = sourceBill.Where(selector => Array.IndexOf(paymentSourcebill.Split(','), selector.BillType.ToString()) >= 0).ToList();
            // When no candidate survives the filter, one error item is returned and nothing is
            // queried.
            if (sourcebill == null || !(sourcebill.Count > 0))
            {
                return new List<CreateBillResultOutput>()
                {
                    new CreateBillResultOutput {Code = "ERROR", Msg = "没有符合付款的相关单据!", SourceBillCode = "", TargetBillCode = ""}
                };
            }

            // The login info is read once and shared by every header built in this batch,
            // including headers built inside the refresh callback.
            var loginInfo = getLoginInfo();
            using (var dbContext = Configuration.DBFactory.Create())
            {
                try
                {
                    // Checks that the account is active and that today's date is allowed for the
                    // login store. Any exception here ends the whole batch with one error item
                    // carrying its message.
                    CommonDomainValidator validater = new CommonDomainValidator(dbContext);
                    validater.CheckAccountActived(SessionManager.TenantId);
                    validater.CheckBillDateWhenStypeIndependentOpen(dbContext, loginInfo.SID, false, DateTime.Now.FormatCN(), false, Configuration.BillType.ToBillType());
                }
                catch (BillHandleResultException hrx)
                {
                    rOut.Add(new CreateBillResultOutput { Code = "ERROR", Msg = string.Format("{0}", hrx.HandleResult.Message), SourceBillCode = "", TargetBillCode = "" });
                    return rOut;
                }
                catch (Exception ex)
                {
                    rOut.Add(new CreateBillResultOutput { Code = "ERROR", Msg = string.Format("{0}", ex.Message), SourceBillCode = "", TargetBillCode = "" });
                    return rOut;
                }
                // Loads the payable rows for the filtered bills through the same context.
                IList<PaymentToSourceBillEntity> resultList = PaymentBillDomainService.QueryPaymentSourceBill(dbContext, sourcebill);
                // LINQ groups by the key's Equals and GetHashCode. Rows fall into the same voucher
                // group only as far as PaymentToSourceBillIndex equality treats their BID, DealBID
                // and CID as equal.
                var sourceGroups = resultList.GroupBy(keyselector => new PaymentToSourceBillIndex { BID = keyselector.BID,DealBID=keyselector.DealBID,CID = keyselector.CID });
                foreach (var sourceGroup in sourceGroups)
                {
                    PaymentToSourceBillIndex sourceKey = sourceGroup.Key;
                    List<PaymentToSourceBillEntity> resultItem = sourceGroup.ToList();
                    if (resultItem.Count <= 0)
                    {
                        CreateBillResultOutput tempOut = new CreateBillResultOutput();
                        tempOut.Error("请选择需要生成付款单的相关单据", "", "");
                        rOut.Add(tempOut);
                        return rOut;
                    }
                    // The first row of the group seeds the first header, and its bill code names
                    // the group in the messages.
                    PaymentToSourceBillEntity sourceBillItem = resultItem[0];

                    var firstRowBillCode = sourceBillItem.BillCode;

                    // Building a header also draws a new bill code from genBillCode.
                    PaymentBillEntity entity = batchGenPaymentIndex(sourceBillItem, loginInfo,EID,DID);
                    batchDetailsSaveCore(AID, IsPost, GridCount, dbContext, resultItem, ref entity, ref rOut,
                            (newFirstRow =>
                            {
                                // Because entity is passed by ref, this callback sees the voucher
                                // that has just been saved. It assigns a single zero-amount
                                // account entry for AID to that voucher, then returns a new header
                                // built from the row that closed the page.
                                List<ATypeDetailEntity> multTypeAcc = new List<ATypeDetailEntity>();
                                var tempAccount = new ATypeDetailEntity();
                                tempAccount.AID = AID;
                                tempAccount.TotalInMoney = 0;
                                tempAccount.NTotalInMoney = 0;

                                multTypeAcc.Add(tempAccount);
                                entity.MultAType = multTypeAcc;

                                return batchGenPaymentIndex(newFirstRow,loginInfo,EID,DID);
                            })
                    );
                    // Saves the rows left over after the last full page. The handling matches the
                    // page close in batchDetailsSaveCore, except that messages name the group's
                    // first row.
                    if (entity.BillDetails.Count > 0)
                    {
                        var detailsp = new PaymentBillDetailEntity();
                        detailsp.AID = AID;
                        detailsp.Total = entity.BillDetails.Sum(it => it.CompleteTotal);
                        detailsp.NTotal = entity.BillDetails.Sum(it => it.NCompleteTotal);
                        detailsp.Remarks = string.Empty;
                        detailsp.RedWord = 0;
                        detailsp.ShowOrder = 0;
                        entity.TotalMoney = detailsp.Total;
                        entity.NTotalMoney = detailsp.NTotal;
                        entity.Details.Add(detailsp);
                        BillHandleResult action = batchSaveCore(entity);

                        string message = action.Message;
                        // Error, bill confirmation and exception results count as failed. The
                        // continue moves on to the next group, and later groups are still
                        // processed.
                        if (action.Type == MsgType.WithError || action.Type == MsgType.WithBillConfirm || action.Type == MsgType.Exception)
                        {
                            rOut.Add(new CreateBillResultOutput { Code = "ERROR", Msg = string.Format("单据编号【{0}】未生成单据，原因是：{1}", sourceBillItem.BillCode, action.Message), SourceBillCode = sourceBillItem.BillCode, TargetBillCode = "" });
                            // A failed save is reported for this group, and the batch goes on
                            // to the next group.
                            continue;
                        }
                        if (action.Type == MsgType.WithAuditConfirm)
                        {
                            rOut.Add(new CreateBillResultOutput { Code = "SUCESS", Msg = string.Format("单据编号【{0}】等已生成付款单编号: {1}", sourceBillItem.BillCode, entity.BillCode), SourceBillCode = sourceBillItem.BillCode, TargetBillCode = entity.BillCode });
                        }
                        // firstRowBillCode and sourceBillItem.BillCode are the same value, the
                        // group's first row.
                        if (action.Type == MsgType.WithOk)
                        {
                            AutoPassAfterCreate(AID, IsPost, entity, firstRowBillCode, ref rOut);
                        }
                    }
                }
                // Results are in group order, and within a group in page order. Red-flushed rows
                // appear at the point where they were met.
                return rOut;
            }
        }
        #endregion

        #region Save 保存
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="input">单据输入参数</param>
        /// <returns></returns>
        public BillResultOutput Save(PaymentBillInput input)
        {
            // Input that fails DTO validation returns its own validation result and never reaches
            // the mapper or the domain service.
            if (input.IsValid == false)
            {
                return input.AsResult();
            }
            try
            {
                // The value handler is optional. When configured, it may rewrite input fields
                // before preparation.
                if (Configuration.ValueHandler != null)
                {
                    Configuration.ValueHandler.HandleObject(input);
                }
                // Preparation must come before mapping, because it changes Maker, the totals and
                // Comment on the input that is mapped next.
                PrepareData(input);

                var entity = mapper.Map<PaymentBillEntity>(input);
               var result = PaymentBillDomainService.Save(entity);

                // A null domain result is treated as failure: it is logged with the bill code and
                // returned as a generic failed output.
                if (result != null)
                {
                    return new BillResultOutput(result);
                }

                Logger.Error("单据保存失败，billcode：" + input.BillCode);

                return BillResultOutput.Failed("单据保存失败！");
            }
            catch (BillHandleResultException hrx)
            {
                // A domain exception carries its own handle result, which is passed back to the
                // client as is.
                Logger.Error(input.BillCode, hrx);
                return new BillResultOutput(hrx.HandleResult);
            }
            catch (Exception ex)
            {
                // Other exceptions are logged. The exception ID from the logger is added to the
                // message only when the logger returns one.
                string exceptionId = Logger.Error("单据保存异常，billcode："+ input.BillCode, ex);
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(exceptionId) ? "异常ID：" + exceptionId : string.Empty));
            }
        }
        #endregion

        #region Pass 过账
        /// <summary>
        /// 单据过账
        /// </summary>
        /// <param name="input">单据输入参数</param>
        /// <returns></returns>
        public BillResultOutput Pass(PaymentBillInput input)
        {
            // Same validation, value handling and preparation as Save, then either an ordinary
            // post or a full-modify post.
            if (input.IsValid == false)
            {
                return input.AsResult();
            }
            try
            {
                if (Configuration.ValueHandler != null)
                {
                    Configuration.ValueHandler.HandleObject(input);
                }
                
                PrepareData(input);

                var entity = mapper.Map<PaymentBillEntity>(input);
            BillHandleResult result;
                // IsAllModify false posts the mapped entity directly. Otherwise the stored voucher
                // is loaded and compared with the input to decide the isModify flag for
                // AllModifyPass.
                if (input.IsAllModify == false)
                {
                    result = PaymentBillDomainService.Pass(entity);
                }
                else
                {
                    // BillNumberId must have a value on this path; .Value is read without a check.
                    PaymentBillOutput maindata = LoadBill(input.BillNumberId.Value);
                    //存在金额修改或科目修改，则不做调账处理
                    bool isModify = false;
                    // Stage one compares the header: settle style, currency, units, amounts and
                    // discounts. Any difference sets isModify.
                    if (!isModify
                        && (maindata.SettleStyle != input.SettleStyle
                            || maindata.CID != input.CID
                            || maindata.BID != input.BID
                            || maindata.DealBID != input.DealBID
                            || maindata.TotalMoney != input.TotalMoney
                            || maindata.NTotalMoney != input.NTotalMoney
                            || maindata.PreferenceMoney != input.PreferenceMoney
                            || maindata.NPreferenceMoney != input.NPreferenceMoney)
                        )
                    {
                        isModify = true;
                    }
                    // The counts are compared before the per-line loops. Those loops index the
                    // input lists by the positions of the stored lists, so equal counts keep the
                    // indexes in range.
                    if (!isModify && (maindata.Details.Count != input.Details.Count || maindata.BillDetails.Count != input.billDetails.Count))
                    {
                        isModify = true;
                    }
                    if (!isModify)
                    {
                        List<PaymentBillDetailOutput> odetails = maindata.Details;
                        List<PaymentBillDetailInput> cdetails = input.Details;
                        // Lines are matched by position, so the same lines in a different order
                        // count as modified. Only AID, Total and NTotal are compared.
                        for (int i = 0; i < odetails.Count;i++ )
                        {
                            if (odetails[i].AID!=cdetails[i].AID
                                || odetails[i].Total!=cdetails[i].Total
                                || odetails[i].NTotal!=cdetails[i].NTotal
                                )
                            {
                                isModify = true;
                                break;
                            }
                        }
                    }
                    if (!isModify)
                    {
                        // Settlement lines are compared on goods bill, money bill and
                        // NCompleteTotal. CompleteTotal is not compared.
                        List<CompleteTotalByBillOutput> odetails = maindata.BillDetails;
                        List<CompleteTotalByBillInput> cdetails = input.billDetails;
                        for (int i = 0; i < odetails.Count; i++)
                        {
                            if (odetails[i].GoodsBillNumberID != cdetails[i].GoodsBillNumberID
                                || odetails[i].MoneyBillNumberID != cdetails[i].MoneyBillNumberID
                                || odetails[i].NCompleteTotal != cdetails[i].NCompleteTotal
                                )
                            {
                                isModify = true;
                                break;
                            }
                        }
                    }
                    // When the code is unchanged, IsCheckBillCode is cleared before AllModifyPass
                    // runs.
                    if (maindata.BillCode == entity.BillCode)
                    {
                        entity.IsCheckBillCode = false;
                    }
                    // Carries reviser, poster and post time, and under a condition the bill time,
                    // from the stored voucher onto the entity.
                    FillBillData(entity, maindata);
                    result = PaymentBillDomainService.AllModifyPass(entity, isModify);
                }
                // Handled like Save: a null result is logged and returned as failed, and a
                // non-null result is wrapped.
                if (result != null)
                {
                    return new BillResultOutput(result);
                }

                Logger.Error("单据过账失败，billcode：" + input.BillCode);

                return BillResultOutput.Failed("单据过账失败！");
            }
            catch (BillHandleResultException hrx)
            {
                Logger.Error(input.BillCode, hrx);
                return new BillResultOutput(hrx.HandleResult);
            }
            catch (Exception ex)
            {
                string exceptionId = Logger.Error("单据过账异常，billcode："+ input.BillCode, ex);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(exceptionId) ? "异常ID：" + exceptionId : string.Empty));
            }
        }

        #endregion

        #region LoadBill 载入单据
        /// <summary>
        /// 载入单据
        /// </summary>
        /// <returns></returns>
        public PaymentBillOutput LoadBill(long billNumberID)
        {
            // Loads the voucher through the domain service and maps it to the output DTO. The
            // steps below enrich that DTO.
            PaymentBillOutputEntity entity = PaymentBillDomainService.LoadBill(billNumberID);
            PaymentBillOutput output = mapper.Map<PaymentBillOutput>(entity);

            //计算应收金额、预付款累计金额
            var data = appService.GetBtypeNArapInfo(output.BID, output.SID, output.CID, Configuration.BillType);
            // Both totals come from GetBtypeNArapInfo for the voucher's unit, store and currency
            // under this service's bill type.
            output.NAPTotal = data.NAPTotal;
            output.NPreAPTotal = data.NPreAPTotal;

            // details is the output's own list, so binding user-defined data into its items
            // changes the returned output.
            List<PaymentBillDetailOutput> details = output.Details;
            var db = new QueryBillUserDefineDataProvider();
            // The index binding runs while a context from the factory is open. The details query
            // below runs after that context has been disposed.
            using (IocManager.Resolve<IDbContextFactory>().Create())
            {
                var udIndex = new QueryBillSelectorIndexDto()
                {
                    BId = output.BID,
                    BillNumberId = output.BillNumberID,
                    BillType = output.BillType,
                    DealBId= output.DealBID,
                    DId = output.DID,
                    EId = output.EID,
                    KId = 0
                };

                // Binds header-level user-defined fields into the output, keyed by bill, type,
                // units, handler and department. KId is 0.
                db.UserDefineIndexDataBind(udIndex, output);
            }
            var udDetails = new QueryBillUserDefineDetailsDto()
            {
                BillNumberId = output.BillNumberID,
                BillType = output.BillType
            };
            // Fetches all user-defined detail rows for the voucher once. Each detail line then
            // picks its data out of that list.
            var udDetailsList = db.GetDetailsData(udDetails);

            if (details.Count > 0)
            {
                details.ForEach(item =>
                {
                    db.SetUserDefineDetailsDataBinder(udDetailsList, item);
                });
            }

            return output;
        }

        #endregion

        #region LoadOrder 获取相关采购单数据
        /// <summary>
        /// Loads the account lines of the given purchase orders together with the user-defined
        /// header data of the first order. An empty ID list returns an empty index without touching
        /// the database.
        /// </summary>
        public MoneyBill_LoadOrderIndex LoadOrder(OrderBillQueryParamsDto orderIDs)
        {
            // The IDs are joined into one comma-separated parameter, and the SQL splits it again
            // with f_split.
            string billNumberIds = string.Join(",", orderIDs.BillNumberId);
            // Because the joined string is non-empty past this check, the list holds at least one
            // ID and First() below cannot fail.
            if (billNumberIds.IsNullOrWhiteSpace())
                return new MoneyBill_LoadOrderIndex();
            // The caller's OrderBillType is overwritten, so this method only ever queries purchase
            // orders.
            orderIDs.OrderBillType = BillType.BUYORDER_VCHTYPE;
            using (var db = _dbConnectionFacotry.Create())
            {
                long idxBillNumberId = orderIDs.BillNumberId.First();
                var parameter = new SqlDbParameters();
                parameter.Add("@billnumberid", billNumberIds);
                parameter.Add("@BillType", orderIDs.OrderBillType);
                // The inner join limits rows to the requested orders. The left joins keep orders
                // that have no account lines, with null account columns, and lines whose account
                // has no item record.
                var index = new MoneyBill_LoadOrderIndex()
                {
                    Details = db.Query<MoneyBill_LoadOrderDetails>(@"
                                                                    SELECT m.ID
                                                                                ,idx.BillNumberId AS orderBillNumberId
                                                                                ,idx.Billcode AS OrderBillCode
                                                                                ,idx.Billtype AS orderbilltype
                                                                                , m.AID
                                                                                ,a.UserCode
                                                                                ,a.FullName
                                                                                ,m.TotalInMoney
                                                                                ,m.NTotalInMoney
                                                                    FROM dbo.Bill_OrderIndex idx
                                                                     INNER JOIN (SELECT a FROM dbo.f_split(@billnumberid,',')) ids ON idx.BillNumberId=ids.a
                                                                    LEFT JOIN  Bill_MulAccount m  ON  Idx.BillNumberId=m.BillNumberId AND idx.Billtype=m.BillType
                                                                    LEFT JOIN Ac_Items a ON m.AID=a.AId
                                                                    WHERE idx.BillType=@billtype", parameter).ToList()
                };

                var udp = new QueryBillUserDefineDataProvider();
                var udIndex = new QueryBillSelectorIndexDto()
                {
                    BillNumberId = idxBillNumberId,
                    BillType = orderIDs.OrderBillType
                };
                // User-defined header data is bound for the first requested order only, even when
                // several orders are loaded.
                udp.UserDefineIndexDataBind(udIndex, index);
                return index;
            }
        }
        #endregion
        #region PassReBalance 调账过账
        /// <summary>
        ///  调账过账
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput PassReBalance(PaymentBillInput input)
        {
            // Same validate, prepare, map and wrap flow as Save, ending in the domain rebalance
            // pass.
            if (!input.IsValid)
            {
                return input.AsResult();
            }
            try
            {
                if (Configuration.ValueHandler != null)
                {
                    Configuration.ValueHandler.HandleObject(input);
                }

                PrepareData(input);

                var entity = mapper.Map<PaymentBillEntity>(input);
                var result = PaymentBillDomainService.PassReBalance(entity);

                if (result != null)
                {
                    return new BillResultOutput(result);
                }

                Logger.Error("单据过账失败，billcode：" + input.BillCode);

                return BillResultOutput.Failed("单据过账失败！");
            }
            catch (BillHandleResultException hrx)
            {
                Logger.Error(input.BillCode, hrx);
                return new BillResultOutput(hrx.HandleResult);
            }
            catch (Exception ex)
            {
                string exceptionId = Logger.Error("单据过账异常，billcode："+ input.BillCode, ex);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(exceptionId) ? "异常ID：" + exceptionId : string.Empty));
            }
        }
        #endregion
        #region 去过账处理
        /// <summary>
        /// Same validate, prepare, map and wrap flow as Save, ending in the domain DeleteProcess.
        /// The failure messages reuse the posting wording.
        /// </summary>
        public BillResultOutput DeleteProcess(PaymentBillInput input)
        {
            if (!input.IsValid)
            {
                return input.AsResult();
            }
            try
            {
                if (Configuration.ValueHandler != null)
                {
                    Configuration.ValueHandler.HandleObject(input);
                }

                PrepareData(input);

                var entity = mapper.Map<PaymentBillEntity>(input);
                // A null result is logged and returned as a generic failure, as in the other entry
                // points.
                var result = PaymentBillDomainService.DeleteProcess(entity);

                if (result != null)
                {
                    return new BillResultOutput(result);
                }

                Logger.Error("单据过账失败，billcode：" + input.BillCode);

                return BillResultOutput.Failed("单据过账失败！");
            }
            catch (BillHandleResultException hrx)
            {
                Logger.Error(input.BillCode, hrx);
                return new BillResultOutput(hrx.HandleResult);
            }
            catch (Exception ex)
            {
                string exceptionId = Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(exceptionId) ? "异常ID：" + exceptionId : string.Empty));
            }
        }
        #endregion


        #region batchSaveBillCommon 批量保存公共函数

        /// <summary>
        /// 批量生成单据重建单据索引
        /// </summary>
        /// <param name="sourceBillEntity">原始单据业务参数</param>
        private PaymentBillEntity batchGenPaymentIndex(PaymentToSourceBillEntity sourceBillEntity, LoginUserInfoEntity loginInfo,int EID,int DID)
        {
            // Builds an unsaved voucher header from one source row. The order matters: genBillCode
            // reads BillType, BillDate, SID, EID, DID and DealBID, so those are set before
            // BillCode.
            PaymentBillEntity entity = new PaymentBillEntity();

            entity.BillNumberId = -1;//单据内码
            // Today's date is formatted, parsed back with DateTime.MinValue as the fallback and
            // stored as a string. BillTime is derived from it below.
            entity.BillDate = StringExtensions.ConverterDate(DateTime.Now.FormatCN(), DateTime.MinValue).ToString();
            entity.BillType = BillType.PAYMENT_VCHTYPE;
            entity.BID = sourceBillEntity.BID;
            entity.DealBID = sourceBillEntity.DealBID;
         
            entity.Rate = sourceBillEntity.Rate;
            //创建付款单,经手人生成规则变更.

            if (EID > 0)
            {
                // Example: EID 7 and DID 0 for a non-admin user gives EID 7 and the login
                // department. An admin with EID 0 gets EID 0.
                entity.EID = EID;
            }
            else
            {
                if (!SessionManager.IsAdmin)
                {
                    entity.EID = SessionManager.EID;
                    entity.DID = loginInfo.DID;
                }
                else
                {
                    entity.EID = 0;
                    entity.DID = 0;
                }
            }

            // DID is settled on its own after EID. A positive argument wins, even over the
            // department set in the EID branch.
            if (DID > 0)
            {
                entity.DID = DID;
            }
            else
            {
                if (!SessionManager.IsAdmin)
                {
                    entity.DID = loginInfo.DID;
                }
                else
                {
                    entity.DID = 0;
                }
            }




            entity.Comment = "由单据结算分析批量生成";
            entity.Maker = Configuration.Session.UserId;
            // These totals are only placeholders. They are replaced by the page sums before the
            // voucher is saved.
            entity.TotalMoney = sourceBillEntity.UnTotalMoney;
            entity.NTotalMoney = sourceBillEntity.UnNTotalMoney;
            entity.SID = loginInfo.SID;
            entity.CID = sourceBillEntity.CID;
            entity.Rate = sourceBillEntity.Rate;
            entity.Explain = string.Empty;
            entity.SettleStyle = 1;
            entity.BillTime = entity.BillDate.ToDayAppendNowTime();
            entity.ImportType = -788;
            // Each header draws a new code.
            entity.BillCode = genBillCode(sourceBillEntity, entity);
            // Empty lists are required, because batchDetailsSaveCore adds lines to them and clears
            // them.
            entity.BillDetails = new List<CompleteTotalByBillEntity>();
            entity.Details = new List<PaymentBillDetailEntity>();
            entity.IfAudit = IfAuditStatus.OriginalDraft;
            entity.UserDefineIndex = new UserDefineBillIndexEntity();
            entity.UserDefineDetail = new List<UserDefineBillDetailEntity>();
            return entity;

         

        }

        /// <summary>
        /// 生成单据编号
        /// </summary>
        /// <returns></returns>
        private string genBillCode(PaymentToSourceBillEntity sourceBill, PaymentBillEntity PaymentEntity)
        {
            #region 设置单据业务关联数据名称
            // Looks up the handler, trading unit and department names for the code template. A
            // zero ID skips its query and leaves that name empty. Each lookup opens its own
            // short-lived context.
            string sql = @"SELECT ISNULL(FullName,'''') FullName FROM Bas_Employee WHERE EID=@eid";
            string EFullName = string.Empty;
            string DFullName = string.Empty;
            string DealBFullName = string.Empty;
            if (PaymentEntity.EID != 0)
            {
                //经手人名
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var parameter = new SqlDbParameters();
                    parameter.Add("@eid", PaymentEntity.EID);
                    EFullName = db.ExecuteScalar<string>(sql, parameter);
                }
            }

            sql =@"SELECT ISNULL(FullName,'''') FullName FROM Bas_BType WHERE BID=@dealbid";
            if (PaymentEntity.DealBID != 0)
            {
                //往来单位名称
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var parameter = new SqlDbParameters();
                    parameter.Add("@dealbid", PaymentEntity.DealBID);
                    DealBFullName = db.ExecuteScalar<string>(sql, parameter);
                }
            }

            sql = @"SELECT ISNULL(FullName,'''') FullName FROM Bas_Department WHERE DID=@did";
            if (PaymentEntity.DID != 0)
            {
                //部门名
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var parameter = new SqlDbParameters();
                    parameter.Add("@did", PaymentEntity.DID);
                    DFullName = db.ExecuteScalar<string>(sql, parameter);
                }
            }
            #endregion
            // The code manager builds the code from bill type, date, store, these names and the
            // maker. NeedUpdateCodeSeed is set to true.
            string billno = billAppUtils.BillCodeManager.GetBillCode(new GetBillCodeEntity
            {
                BillType = PaymentEntity.BillType,
                EFullName = EFullName,
                BillDate = PaymentEntity.BillDate,
                SID = PaymentEntity.SID,
                DFullName = DFullName,
                MakerName = Configuration.Session.UserName(),
                DealBFullName = DealBFullName,
                NeedUpdateCodeSeed = true
            });
            return billno;
        }

        #endregion

        #region 单据作废
        /// <summary>
        /// Voiding is delegated entirely to a new BillAuditRedWord, and skipconfirm is passed
        /// through unchanged.
        /// </summary>
        public BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false)
        {
            return new BillAuditRedWord().RedWord(redWordParamsInput, skipconfirm);
        }
        #endregion  

        #region 私有方法
        /// <summary>
        /// 数据赋值
        /// </summary>
        /// <param name="input"></param>
        private void PrepareData(PaymentBillInput input)
        {
            // The order matters. The money step must run before the summary because the summary
            // shows the freshly summed NTotalMoney. The summary also reads Details[0], so the
            // input needs at least one detail line.
            DealChecke(input);//处理经手人

            CaculateMoney(input);//处理金额计算

            //自动生成摘要
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].FullName, input.BFullName, input.NTotalMoney.HasValue?input.NTotalMoney.Value.ToTotalDiaplay():string.Empty, input.CFullName, input.EFullName);
        }

        /// <summary>
        /// 自动生成摘要
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="fullname"></param>
        /// <param name="moneyInUpper"></param>
        /// <returns></returns>
        private string AutoCreateComment(string comment, string fullname,string bfullname,string money, string cfullname,string efullname)
        {
            // Text the user typed is always kept. An empty summary is generated only when
            // AutoCreateResume is on, and is otherwise returned as an empty string, so a null
            // comment also comes back as an empty string.
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("【{0}】等付款给【{1}】金额{2}{3}：{4}",  fullname, bfullname, money, cfullname, efullname);
            }
            else
            {
                //直接返回用户原有输入
                if (!string.IsNullOrEmpty(comment))
                {
                    return comment;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// 处理制单人
        /// </summary>
        /// <param name="input"></param>
        private void DealChecke(PaymentBillInput input)
        {
            // An empty MakerName leaves Maker unchanged. Otherwise both the ID and the name are
            // replaced by whatever FetchCheckeId resolves.
            if (string.IsNullOrEmpty(input.MakerName)==false)
            {
                int id = 0;
                string name=string.Empty;
                PublicAppCaculator.FetchCheckeId(input.MakerName,ref id, ref name);
                input.Maker = id;
                input.MakerName=name;
            }
        }

        /// <summary>
        /// 处理金额相关计算
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMoney(PaymentBillInput input)
        {

            //本位币计算
            
            //现金折扣
            input.PreferenceMoney =PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney??0, input.Rate ?? 0, "0");
            // The totals are rebuilt from the lines rather than trusted from the client.
            input.TotalMoney = 0;
            input.NTotalMoney = 0;
            foreach (PaymentBillDetailInput kkd in input.Details)
            {
                if (kkd.Total.HasValue)
                {
                    // Each line amount is normalised with ToTotal before it is added, so the
                    // header equals the sum of the stored line values.
                    kkd.Total = Convert.ToDecimal(kkd.Total).ToTotal();
                }
                if (kkd.NTotal.HasValue)
                {
                    kkd.NTotal = Convert.ToDecimal(kkd.NTotal).ToTotal();
                }
                // A null Total adds zero and stays null on the line.
                input.TotalMoney += kkd.Total.HasValue ? Convert.ToDecimal(kkd.Total) : decimal.Zero;
                // Convert.ToDecimal on a null boxed value returns 0, so a null NTotal also adds
                // zero. Example: NTotal 120 and null give NTotalMoney 120.
                input.NTotalMoney += Convert.ToDecimal(kkd.NTotal);
            }
            // CompleteTotal is converted from NCompleteTotal with the currency and rate. A missing
            // CID or Rate is passed as 0.
            input.CompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, input.NCompleteTotal, input.Rate ?? 0, "0");

        }
        #endregion

        #region Auditing 单据审核

        /// <summary>
        /// Submits a saved voucher for audit. If the maker's audit passes straight away and the
        /// voucher is not a draft, it may also be posted. Errors come back as WithError results,
        /// not as exceptions.
        /// </summary>
        public BillResultOutput Auditing(PaymentBillInput input)
        {
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "PaymentBillInput")
                });
            }
            // An unsaved voucher cannot be submitted. A null BillNumberId is rejected as well,
            // because a lifted comparison with null is false.
            if (!(input.BillNumberId > 0))
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }

            // PrepareData runs here, after the null check, so the audit parameters see the
            // recomputed totals and summary.
            PrepareData(input);
            MapperConfiguration mapperConfig = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<PaymentBillInput, AuditingReasonParams>();
                configExpression.CreateMap<PaymentBillDetailInput, AuditingReasonDetailsParams>();
            });

            AuditingReasonParams aepm = mapperConfig.CreateMapper().Map<AuditingReasonParams>(input);
            // User-defined header and line data are copied into the audit parameters by the shared
            // binders, not by the mapper.
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, aepm.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, aepm.UserDefineDetail);
            // If the audit check returns Error, the method stops. The message says the voucher
            // stays a draft.
            AuditingVerifyResult verifyResult = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(aepm);

            if (verifyResult.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = aepm.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, verifyResult.Msg)
                });
            }

            // The Auditing operation log is written once the audit check has passed, before the
            // maker step runs.
            base.RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? decimal.Zero, BillOperationLog.BillOperationType.Auditing, true);


            IBillAuditingActionManager submitAudit = IocManager.Resolve<IBillAuditingActionManager>();
            MakerAuditResult subResult = submitAudit.MakerAudit(new AuditingWayOfMakerParams
            {
                BillNumberID = input.BillNumberId ?? 0,
                BillType = input.BillType,
                Maker = input.Maker ?? 0
            });

            // Posting is considered only when the check and the maker step both succeed and the
            // maker's result is AuditedPass.
            if (verifyResult.IsSuccess() && subResult.IsSuccess() && subResult.IfAudit == IfAuditStatus.AuditedPass
            )
            {
                base.RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? decimal.Zero, BillOperationLog.BillOperationType.AuditedPass, true);

                if (input.Draft == false && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    // Pass validates, prepares and maps the same input again, and its result is
                    // returned instead of the audit message.
                    BillResultOutput passResult = Pass(input);
                    if (passResult.Result.Type == MsgType.WithOk)
                    {
                        base.RecordBillOperationLog(input.BillNumberId ?? passResult.Result.BillNumberid, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? decimal.Zero, BillOperationLog.BillOperationType.Pass, false);
                    }

                    // The pass result is marked AuditedPass and given the input's ID even when
                    // posting failed, so the caller always sees the audit outcome.
                    passResult.Result.AuditStatu = IfAuditStatus.AuditedPass;
                    passResult.Result.BillNumberid = input.BillNumberId ?? 0;
                    return passResult;
                }
            }

            // NotMatchConditions means no audit was needed. The completed branch is reached only
            // when auto-pass is off, because otherwise that case returned above. Every other
            // outcome, including a failed maker step, reads as submitted.
            string auditMsg = verifyResult.Result(AuditingResult.NotMatchConditions) ? "\n 单据无需审核！"
                : (input.Draft == false && verifyResult.IsSuccess() && subResult.IsSuccess() && subResult.IfAudit == IfAuditStatus.AuditedPass) ? "\n 单据审核完成！"
                : "\n 单据已经提交审核！";

            // All three messages return success with the verify message as MetaData.
            return new BillResultOutput(new BillHandleResult
            {
                BillNumberid = aepm.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = verifyResult.Msg,
                Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + auditMsg
            });
        }
        /// <summary>
        /// 填充单据数据
        /// </summary>
        /// <param name="input"></param>
        /// <param name="output"></param>
        private void FillBillData(PaymentBillEntity input, PaymentBillOutput output)
        {
            // The current employee is recorded as reviser. Posting data always comes from the
            // stored voucher, so a full-modify pass keeps the original poster and post time.
            input.Reviser = SessionManager.EID;
            input.Poster = output.Poster;
            input.Posttime = output.Posttime;
            // BillTime is copied only when the date is unchanged; a changed date keeps the time
            // derived from the input.
            if (input.BillDate == output.BillDate)
            {
                input.BillTime = output.BillTime;
            }
        }

        #endregion
    }
}
