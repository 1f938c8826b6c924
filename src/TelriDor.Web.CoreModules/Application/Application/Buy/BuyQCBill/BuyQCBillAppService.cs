/*
 * Application service for purchase QC bills. It saves a bill in a transaction, generates bills in
 * batches, reverse-audits a bill, loads a stored bill and builds a new draft bill from purchase
 * send-bill rows. It also checks which QC rows can still produce follow-on bills. Save and
 * GenerateBill both pass each input through PrepareData before mapping it to BuyQCBillEntity and
 * handing it to the domain service. ReverseAudit loads the bill through LoadBill first, and
 * PQSendGenQCBill builds on the output of LoadPQSendBill. Save and ReverseAudit open and own their
 * own database context, while GenerateBill joins a context the caller passes in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Exceptions;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCBill.Domain;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyPQSendBill.Domain;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.Config;
using TelriDor.Repository;
using TelriDor.Repository.Entitys;
using TelriDor.Repository.Entitys.Bas;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Languages;
using TelriDor.Web.Models;
using TelriDor.Web.Logger;
using Galbenia.Web.Script;
using Castle.Core;
using Galbenia;
using JalviTec.ORM;
using TelriDor.Web.Logger.BillOperationLog;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill
{
    /// <summary>
    /// 采购送检
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    [IocServiceNamedAttribute("BUYQCBILL_VCHTYPE")]
    public class BuyQCBillAppService : BillBaseAppProvider, IBuyQCBillAppService
    {
        /// <summary>
        /// Resolved from IocManager in the constructor rather than injected; Save, GenerateBill and
        /// ReverseAudit delegate the persistence and bill rules to it.
        /// </summary>
        public IBuyQCBillDomainService _domainService { get; }

        public IBuyBillAppService _buyBillAppService { get; }

        /// <summary>
        /// Used by DealChecke to turn the maker name on an input into an id and a canonical name.
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// Optional and settable after construction; when present, Save runs it over the raw input
        /// before PrepareData, and when null that step is skipped.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        /// <summary>
        /// Maps prepared inputs to BuyQCBillEntity (one bill in Save, a list in GenerateBill).
        /// </summary>
        private readonly IGalbeniaObjectMapper mapper;

        /// <summary>
        /// Built in the constructor from the base class's logger, define manager, DB factory and
        /// session; PQSendGenQCBill uses its bill code manager when the new-bill header has no
        /// code.
        /// </summary>
        protected BillAppUtils billAppUtils;

        /// <summary>
        /// Taken from billAppConfig.DBFactory; ReverseAudit instead reads Configuration.DBFactory
        /// from the base class.
        /// </summary>
        protected IDbContextFactory dbFactory;

        /// <summary>
        /// The base constructor runs first, so Logger, defineManager, Configuration and session are
        /// available when billAppUtils is built below.
        /// </summary>
        public BuyQCBillAppService(IBillAppConfiguration billAppConfig,IGalbeniaObjectMapper objectMapper,IBuyBillAppService buyBillAppService)
           : base(billAppConfig)
        {
            _buyBillAppService = buyBillAppService;
            _domainService = IocManager.Resolve<IBuyQCBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            billAppUtils = new BillAppUtils(Logger, defineManager, Configuration.DBFactory, session);
            mapper = objectMapper;
            dbFactory = billAppConfig.DBFactory;
        }

        /// <summary>
        /// Returns the validation result untouched when the input is invalid. Otherwise it
        /// normalizes and maps the input, then saves it through the domain service in its own
        /// transaction. BillHandleResultException becomes a result carrying its HandleResult. Any
        /// other exception is logged, and the returned error ID is appended to the failure message.
        /// </summary>
        public BillResultOutput Save(BuyQCBillInput input)
        {
            var eid = SessionManager.EID;
            if (!input.IsValid) return input.AsResult();
            try
            {
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }
                // Must run before mapping so the entity carries the recomputed totals, per-row
                // concession and reject quantities, and the resolved maker.
                PrepareData(input);
                var entity = mapper.Map<BuyQCBillEntity>(input);
                             
                using (var db = dbFactory.Create())
                {
                    db.BeginTransaction();
                    try
                    {
                        // The context bundles the open transaction, the mapped entity and the
                        // session EID so the domain service works inside this transaction.
                        DomainEntityContext<BuyQCBillEntity> context = new DomainEntityContext<BuyQCBillEntity>(db, entity, eid);
                        var result = _domainService.Save(context);
                        // Commit runs only when a result comes back; a null domain result is
                        // rolled back and reported as a failure.
                        if (result != null)
                        {
                            db.Commit();
                            return new BillResultOutput(result);
                        }
                        db.Rollback();
                        Logger.Error("单据保存失败，billcode：" + input.BillCode);
                        return BillResultOutput.Failed("单据保存失败！");

                    }
                    catch (BillHandleResultException rex)
                    {
                        // Each failure is rolled back here and rethrown, so the outer handlers
                        // only turn it into a result and never touch the transaction.
                        db.Rollback();
                        throw rex;
                    }
                    catch (Exception ex)
                    {
                        db.Rollback();
                        throw ex;
                    }

                }
            }
            catch (BillHandleResultException ex)
            {
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns an error ID; when it is empty the message is sent without
                // the ID suffix.
                var errCode = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Failed("单据保存失败！" + (!string.IsNullOrEmpty(errCode) ? "异常ID：" + errCode : string.Empty));
            }
        }

        /// <summary>
        /// LoadBill runs outside the try, so a missing bill raises its MessageException to the
        /// caller instead of returning an error result.
        /// </summary>
        public ResultOutput ReverseAudit(long billnumberId, BillType billType)
        {
            int eid = SessionManager.EID;

            ResultOutput result = new ResultOutput();

            var entity = LoadBill(billnumberId, billType);
            // A bill with IfAudit 0 is answered with SUCCESS at once, and no database context is
            // opened.
            if (entity.IfAudit == 0)
            {
                result.Code = "SUCCESS";
                result.Msg = string.Format("单据编号【{0}】状态为未审核，无需反审核", entity.BillCode);
                return result;
            }
            using (var db = Configuration.DBFactory.Create())
            {
                try
                {
                    //操作前验证
                    ResultOutput re = batchCommonDomainValidator(db, entity);
                    // The validator returns null when the account check passes; any error result
                    // is returned before a transaction is started.
                    if (re != null)
                    {
                        return re;
                    }
                    db.BeginTransaction();
                    // The log entry is built from the bill as loaded before the domain call, with
                    // the session EID as operator.
                    writeBillLogs(BillOperationType.ReverseAudit, entity);
                    result = _domainService.ReverseAudit(db, billnumberId, billType, entity.BillCode, eid);
                    // A domain result marked as an error is rolled back and returned as-is, so its
                    // message reaches the caller.
                    if (result.IsError())
                    {
                        db.Rollback();
                        return result;
                    }
                    db.Commit();
                    return result;
                }
                catch (BillHandleResultException bcex)
                {
                    db.Rollback();
                    result.Error(bcex.Message);
                    return result;
                }
                catch (Exception ex)
                {
                    // The message embeds the whole exception text through string.Format and is
                    // both logged and returned; the log ID is not used.
                    var _msg = string.Format("单据【{0}】反审核失败,失败原因：{1}", entity.BillCode, ex);
                    var logId = Logger.Error(_msg);
                    db.Rollback();
                    result.Error(_msg);
                    return result;
                }



            }
        }

        /// <summary>
        /// Validates the list, prepares and maps every input, and saves all of them in a single
        /// GenerateSave call. Failures come back as a BillBatchHandleResult in the Error state
        /// rather than as exceptions. A null list and an empty list get different messages.
        /// </summary>
        [IgnoreValidation]
        public BillBatchHandleResult GenerateBill(List<BuyQCBillInput> inputs, int eid, BillOperationType billOperationType, IDbContext db = null)
        {
            if (inputs == null)
            {
                return new BillBatchHandleResult() { State = BillHandleState.Error, Message = "参数不能为空" };
            }
            if (!inputs.Any())
            {
                return new BillBatchHandleResult() { State = BillHandleState.Error, Message = "数据不能为空" };
            }
            // When the caller supplies db, this method never commits, rolls back or disposes it;
            // those steps apply only to a context created here, so the caller's wider transaction
            // decides the outcome.
            var bNewDb = db == null;
            try
            {
                if (bNewDb)
                {
                    db = dbFactory.Create();
                    db.BeginTransaction();
                }
                // Each input is prepared before the list is mapped, so every entity carries its
                // own totals and resolved maker.
                foreach (var input in inputs)
                {
                    PrepareData(input);
                }
                var entities = mapper.Map<List<BuyQCBillEntity>>(inputs);
                var result = _domainService.GenerateSave(entities, eid, billOperationType, db);
                if (bNewDb) db.Commit();
                return result;
            }
            catch (BillHandleResultException ex)
            {
                // The domain message from HandleResult is appended to the localized "generate
                // failed" text built from the QC bill's display name.
                if (bNewDb) db.Rollback();
                return new BillBatchHandleResult()
                {
                    State = BillHandleState.Error,
                    Message = string.Format(App_Lang.Applocation_Bill_Generate_Fail, BillTypeOfTable.GetBillName(BillType.BUY_QCBILL_VCHTYPE)) + ex.HandleResult.Message
                }; ;
            }
            catch (Exception ex)
            {
                if (bNewDb) db.Rollback();
                var errCode = Logger.Error("生成采购质检单失败!", ex);
                return new BillBatchHandleResult()
                {
                    State = BillHandleState.Error,
                    Message = string.Format(App_Lang.Applocation_Bill_Generate_Fail, BillTypeOfTable.GetBillName(BillType.BUY_QCBILL_VCHTYPE)) + (!string.IsNullOrEmpty(errCode) ? "异常ID：" + errCode : string.Empty)
                };
            }
            finally
            {
                // The null check guards against dbFactory.Create having thrown before db was
                // assigned.
                if (bNewDb && db != null)
                {
                    db.Dispose();
                }
            }
        }

        /// <summary>
        /// Fills derived header and row values before mapping. Details must hold at least one row,
        /// because the first row's FullName feeds the auto comment. Header totals sum the detail
        /// rows. The fail totals sum QCFailDetails and fall back to 0 when that list is null.
        /// </summary>
        private void PrepareData(BuyQCBillInput input)
        {
            DealChecke(input);
            input.Comment = AutoCreateComment(input.Comment, input.DealBName, input.Details[0].FullName, input.EFullName);
            input.TotalQty = input.Details.Sum(a => a.Qty);
            input.QualifiedQty = input.Details.Sum(a => a.QualifiedQty);
            input.QualifiedFloatQty = input.Details.Sum(a => a.QualifiedFloatQty);
            input.FailQty = input.QCFailDetails?.Sum(a => a.Qty) ?? 0;
            input.FailFloatQty = input.QCFailDetails?.Sum(a => a.FloatQty) ?? 0;

            // Per-row figures come from fail rows with the same RelativeRowID, split by fail type.
            // For example, with concession fail rows of qty 2 and 3 and an UnQuanlified row of 4
            // for one RelativeRowID, that detail gets ConcessionQty 5 and RejectQty 4. Fail rows
            // of any other type count toward FailQty but toward neither per-row figure.
            if (input.QCFailDetails != null && input.QCFailDetails.Any())
            {
                input.Details.ForEach(a =>
                {
                    a.ConcessionQty = input.QCFailDetails.Where(b => b.RelativeRowID == a.RelativeRowID && b.FailType == (int)QCFailType.Concession).Sum(b => b.Qty);
                    a.ConcessionFloatQty = input.QCFailDetails.Where(b => b.RelativeRowID == a.RelativeRowID && b.FailType == (int)QCFailType.Concession).Sum(b => b.FloatQty);
                    a.RejectQty = input.QCFailDetails.Where(b => b.RelativeRowID == a.RelativeRowID && b.FailType == (int)QCFailType.UnQuanlified).Sum(b => b.Qty);
                    a.RejectFloatQty = input.QCFailDetails.Where(b => b.RelativeRowID == a.RelativeRowID && b.FailType == (int)QCFailType.UnQuanlified).Sum(b => b.FloatQty);
                });

            }
            //更改单号则将审核状态还原
            if (string.IsNullOrEmpty(input.BillCode) && (input.IfAudit == 1 || input.IfAudit == 4))
            {
                // A bill with no BillCode and IfAudit 1 or 4 goes back to OriginalDraft, and its
                // auditor and check time are cleared so no earlier audit carries over.
                input.IfAudit = (int)TelriDor.Web.Models.Auditing.IfAuditStatus.OriginalDraft;
                input.Auditor = 0;
                input.CheckTime = null;
            }
        }

        /// <summary>
        /// Keeps a non-empty comment as given. An empty one is filled from the deal unit, first
        /// product and employee names only when AutoCreateResume is on; otherwise the result is
        /// string.Empty, so a null comment also becomes empty.
        /// </summary>
        private string AutoCreateComment(string comment,string dealbname, string fullname,string efullname)
        {
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("从【{0}】送检【{1}】等：{2}", dealbname, fullname, efullname);                
            }
            if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }

        /// <summary>
        /// With a non-empty MakerName, Maker and MakerName are overwritten with whatever
        /// FetchCheckeId writes back, starting from 0 and an empty name. An empty MakerName leaves
        /// Maker as it came in.
        /// </summary>
        private void DealChecke(BuyQCBillInput input)
        {
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int checkerID = 0;
                string checkerName = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref checkerID, ref checkerName);

                input.Maker = checkerID;
                input.MakerName = checkerName;
            }

        }

        /// <summary>
        /// 订单公用验证
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        private ResultOutput batchCommonDomainValidator(IDbContext dbContext, BuyQCBillOutput entity)
        {

            // Only checks that the session tenant's account is active. Any exception becomes an
            // ERROR result that names the bill code, and null means the check passed.
            try
            {
                CommonDomainValidator commonDomain = new CommonDomainValidator(dbContext);
                commonDomain.CheckAccountActived(session.TenantId);

                return null;
            }
            catch (BillHandleResultException ex)
            {
                return new ResultOutput { Code = "ERROR", Msg = string.Format("执行单据编号【{0}】的相关操作失败！失败原因：{1}", entity.BillCode, ex.HandleResult.Message) };
            }
            catch (Exception ex)
            {
                return new ResultOutput { Code = "ERROR", Msg = string.Format("执行单据编号【{0}】的相关操作失败！失败原因：{1}", entity.BillCode, ex.Message) };
            }

        }

        /// <summary>
        /// Records the operation with the bill's own employee (eid) and the current session user
        /// (operateeid) as separate keys, always with draft set to true.
        /// </summary>
        private void writeBillLogs(BillOperationType type, BuyQCBillOutput entity)
        {
            IHashObject hashentity = new HashObject();
            hashentity.Add("billnumberid", entity.BillNumberID);
            hashentity.Add("billtype", entity.BillType);
            hashentity.Add("billcode", entity.BillCode);
            hashentity.Add("billdate", entity.BillDate);
            hashentity.Add("dealbid", entity.DealBID);
            hashentity.Add("eid", entity.EID);
            hashentity.Add("did", entity.DID);
            hashentity.Add("operationtype", type);
            hashentity.Add("operateeid", SessionManager.EID);
            hashentity.Add("draft", true);
            hashentity.Add("ip", BillOperationLogHandler.GetIP());
            LogWrite.BillOperation(hashentity);
        }

        /// <summary>
        /// Reads the header through a stored procedure and throws MessageException when none is
        /// found. It then loads the detail, fail-detail and QC-item rows and binds user-defined
        /// fields to the header and to every row. The query parameters come from the anonymous
        /// objects passed to db.Query.
        /// </summary>
        public BuyQCBillOutput LoadBill(long billNumberID, BillType billtype)
        {
            using (var db = dbFactory.Create())
            {
                var headparam = new SqlDbParameters();

                headparam.Add("@billNumberID", billNumberID);

                string sql = "[Web_Stat_BuyPQIndexDraftQuery]";
                var entity = db.Query<BuyQCBillOutput>(sql, new { billNumberID, billType = billtype }, commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();

                if (entity == null) throw new MessageException("单据不存在");

                string sql2 = "[Web_Stat_BuyQCBillDetailDraftQuery]";
                var details = db.Query<BuyQCBillDetail>(sql2, new { billNumberID }, commandType: System.Data.CommandType.StoredProcedure).ToList();

                entity.Details = details;

                string sql3 = "[Web_Stat_BuyQCFailBillDetailDraftQuery]";
                var qcfaildetails = db.Query<BuyQCFailBillDetail>(sql3, new { billNumberID }, commandType: System.Data.CommandType.StoredProcedure).ToList();

                entity.QCFailDetails = qcfaildetails;

                string sql4 = "[Web_Stat_BuyQCItemsDetailDraftQuery]";
                var qcitemsdetails = db.Query<BuyQCItemsDetail>(sql4, new { billNumberID }, commandType: System.Data.CommandType.StoredProcedure).ToList();

                entity.QCItemsDetails = qcitemsdetails;

                QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();

                QueryBillSelectorIndexDto queryIndex = new QueryBillSelectorIndexDto();

                queryIndex.BillNumberId = entity.BillNumberID;
                queryIndex.BillType = entity.BillType;
                queryIndex.DId = entity.DID;
                queryIndex.EId = entity.EID;

                provider.UserDefineIndexDataBind(queryIndex, entity);

                QueryBillUserDefineDetailsDto queryDetails = new QueryBillUserDefineDetailsDto();
                queryDetails.BillNumberId = entity.BillNumberID;
                queryDetails.BillType = entity.BillType;

                // User-defined detail data is fetched once for the whole bill; each row is then
                // tagged with its list's InOrOut value and bound with that same value, so a row
                // only picks up fields defined for its own list.
                var getDetails = provider.GetDetailsData(queryDetails);

                if (entity.Details.Count > 0)
                {
                    entity.Details.ForEach(item =>
                    {
                        item.InOrOut = (int)UserDefineInOrOut.in_Detail;

                        provider.SetUserDefineDetailsDataBinder(getDetails, item, (int)UserDefineInOrOut.in_Detail);

                    });
                }
                if (entity.QCFailDetails.Count > 0)
                {

                    entity.QCFailDetails.ForEach(item =>
                    {
                        item.InOrOut = (int)UserDefineInOrOut.in_QCFailDetail;

                        provider.SetUserDefineDetailsDataBinder(getDetails, item, (int)UserDefineInOrOut.in_QCFailDetail);

                    });
                }
                if (entity.QCItemsDetails.Count > 0)
                {

                    entity.QCItemsDetails.ForEach(item =>
                    {
                        item.InOrOut = (int)UserDefineInOrOut.in_QCItemsDetail;

                        provider.SetUserDefineDetailsDataBinder(getDetails, item, (int)UserDefineInOrOut.in_QCItemsDetail);

                    });
                }

                return entity;
            }
        }

        /// <summary>
        /// Builds an unsaved QC bill from a purchase send bill: header names from Bill_BuyPQIndex,
        /// the chosen send-bill rows and their inspection items. The transaction wraps only reads
        /// and is committed before returning. Every failure is rolled back and rethrown to the
        /// caller.
        /// </summary>
        public BuyQCBillOutput LoadPQSendBill(PQSendBillInput dto)
        {
            using (var db = dbFactory.Create())
            {
                db.BeginTransaction();
                try
                {
                    // The selected row ids travel as one comma-separated string in the @DetailID
                    // parameter of both stored procedures below.
                    var ids = string.Join(",", dto.Ids);

                    BuyQCBillOutput outputEntity = new BuyQCBillOutput();


                    var parm1 = new SqlDbParameters();
                    parm1.Add("@billtype", dto.FromBillType);
                    parm1.Add("@billnumberid", dto.BillNumberId);
                    var sql1 = @"SELECT idx.EID,
                                       e.FullName AS efullname,
                                       idx.DID,d.FullName AS dfullname,
									   idx.DealBID,
                                       idx.BillNumberID,
                                       idx.BillType ,
									   idx.SID,
									   S.FullName SFULLNAME,
									   deal.FullName dealbname
                                       FROM dbo.Bill_BuyPQIndex idx
                                       LEFT JOIN dbo.Bas_Employee e ON e.EID = idx.EID
									   LEFT JOIN dbo.Bas_BType deal ON deal.BID = idx.DealBID
                                       LEFT JOIN dbo.Bas_Department d ON d.DID = idx.DID
									   LEFT JOIN Bas_SType S ON idx.SID = S.SID
                                       WHERE idx.BillNumberID=@billnumberid AND idx.BillType=@billtype";
                    // The header is matched on the source bill number and FromBillType, with
                    // employee, department, deal unit and store names joined in by LEFT JOIN, so a
                    // missing name leaves that field null.
                    outputEntity = db.Query<BuyQCBillOutput>(sql1, parm1, db.Transaction).FirstOrDefault();

                    if (outputEntity == null) throw new MessageException("单据不存在");


                    var parm2 = new SqlDbParameters();
                    parm2.Add("@BillType", dto.FromBillType);
                    parm2.Add("@DetailID", ids);

                    string sql2 = "Web_Stat_BuyPQSendBillDetailQuery";
                    var Details = db.Query<BuyQCBillDetail>(sql2, parm2, db.Transaction, commandType: System.Data.CommandType.StoredProcedure).ToList();

                    // Having no returned rows is treated as an error, so every caller that gets an
                    // entity back can rely on Details holding at least one row.
                    if (!Details.Any())
                    {
                        throw new Exception(App_Lang.Applocation_Bill_Generate_QCToBuy_NotNeed);
                    }

                    outputEntity.Details = Details;

                    var parm3 = new SqlDbParameters();
                    parm3.Add("@BillType", dto.FromBillType);
                    parm3.Add("@DetailID", ids);

                    string sql3 = "Web_Stat_BuyPQItemsQuery";

                    var QCItemsDetails = db.Query<BuyQCItemsDetail>(sql3, parm3, db.Transaction, commandType: System.Data.CommandType.StoredProcedure).ToList();

                    // Orders inspection items by the position of the detail row with the same
                    // FromBillID. With details for FromBillID 7 then 3, the items of 7 come first.
                    // Items with no matching detail get index -1 and sort to the front, and
                    // OrderBy keeps their relative order.
                    outputEntity.QCItemsDetails = QCItemsDetails.OrderBy(a => Details.FindIndex(b => b.FromBillID == a.FromBillID)).ToList();

                    QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();

                    QueryBillSelectorIndexDto queryIndex = new QueryBillSelectorIndexDto();

                    queryIndex.BillNumberId = dto.BillNumberId;
                    queryIndex.BillType = (BillType)dto.FromBillType;
                    queryIndex.DId = dto.DId;
                    queryIndex.EId = dto.EId;
                    queryIndex.DealBId = dto.DealBId;
                    // Header user-defined data is bound only when the request names a positive
                    // source bill number.
                    if (queryIndex.BillNumberId > 0)
                    {
                        provider.UserDefineIndexDataBind(queryIndex, outputEntity);
                    }

                    QueryBillUserDefineDetailsDto queryDetails = new QueryBillUserDefineDetailsDto();
                    // Detail user-defined data is read for the send-bill type with bill number 0
                    // and, when ids were given, narrowed to those ids.
                    queryDetails.BillNumberId = 0;
                    queryDetails.BillType = BillType.BUY_PQSENDBILL_VCHTYPE;
                    //如果有指定送检单才需要赋值
                    if (ids != "")
                    {
                        // Each id is parsed with Convert.ToInt32, so a value that is not numeric
                        // or is beyond the int range throws, and the whole load is rolled back.
                        queryDetails.Ids = ids.Split(',').ToList().Select(x => Convert.ToInt32(x)).ToList();
                    }


                    var getDetails = provider.GetDetailsData(queryDetails);

                    if (outputEntity.Details.Count > 0)
                    {
                        outputEntity.Details.ForEach(item =>
                        {
                            // A random 10-character key, seeded from FromBillID plus the truncated
                            // clock ticks, links each detail row to its inspection items.
                            // PrepareData later matches fail rows on this key.
                            item.RelativeRowID = RandomStringGenerator.GenerateRandomString(10, item.FromBillID + (int)DateTime.Now.Ticks);
                            //绑定检验要求
                            var BuyQCItemsDetailList = outputEntity.QCItemsDetails.Where(qcitem => item.FromBillID == qcitem.FromBillID).ToList();

                            // Each matching inspection item copies the row's key, quantities and
                            // PID so it stays consistent with the detail it belongs to.
                            BuyQCItemsDetailList.ForEach(p =>
                            {
                                p.RelativeRowID = item.RelativeRowID;
                                p.qualifiedqty = item.qualifiedqty;
                                p.failqty = item.failqty;
                                p.qty = item.qty;
                                p.PID = item.PID;
                            });

                            provider.SetUserDefineDetailsDataBinder(getDetails, item, (int)UserDefineInOrOut.in_Detail);

                            // The copied rows lose the send bill's ids, so they save as rows of a
                            // new QC bill.
                            item.BillNumberID = -1;
                            item.ID = 0;

                        });
                    }

                    // The header likewise becomes an unsaved QC bill, with BillType switched from
                    // the source type to the QC bill type.
                    outputEntity.BillNumberID = -1;
                    outputEntity.BillType = BillType.BUY_QCBILL_VCHTYPE;



                    db.Commit();
                    return outputEntity;

                }
                catch (BillHandleResultException bcex)
                {
                    db.Rollback();
                    throw bcex;
                }
                catch (Exception ex)
                {
                    db.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Wraps LoadPQSendBill into a draft ready for the client. It fills date, code and maker
        /// from the new-bill defaults and writes a comment naming the first row's send-bill code
        /// and product.
        /// </summary>
        public BuyQCBillOutput PQSendGenQCBill(PQSendBillInput input)
        {
            BuyQCBillOutput entity = LoadPQSendBill(input);

            /*检验送检单生成的采购质检单导入类型=-888，验证必检时保存采购质检单不验证检验送检单是否已全额检验完毕*/
            entity.ImportType = -888;
            entity.Draft = true;

            var pBll = IocManager.Resolve<IPublicAppService>();

            var billHeader = pBll.NewBill(BillType.BUY_QCBILL_VCHTYPE);
            entity.BillDate = billHeader.BillDate;
            entity.BillCode = billHeader.BillCode;
            entity.Maker = billHeader.Maker;
            entity.MakerName = billHeader.MakerName;

            //如果单号为空，则调用生成单号算法
            if (string.IsNullOrEmpty(entity.BillCode))
            {
                // The fallback code is requested for the QC bill type with the current time and
                // the header's deal unit, department, employee, store and maker.
                entity.BillCode = billAppUtils.BillCodeManager.GetBillCode(new TelriDor.Web.BillPublicService.BillCodes.GetBillCodeEntity()
                {
                    BillType = BillType.BUY_QCBILL_VCHTYPE,
                    BillDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    DealBFullName = entity.DealBName,
                    DFullName = entity.DFullName,
                    EFullName = entity.EFullName,
                    KFullName = "",
                    SID = entity.SID,
                    MakerName = entity.MakerName
                });
            }

            // Safe to take the first row because LoadPQSendBill throws when no detail rows are
            // returned.
            var detail = entity.Details.First();

            entity.Comment = string.Format("从采购送检单【{0}】生成【{1}】质检：{2}。", detail.buypqbillcode, detail.FullName,entity.MakerName);

            return entity;
        }

        /// <summary>
        /// Parses comma-separated QC detail ids with Convert.ToInt64, so a non-numeric entry
        /// throws. It keeps the ids that are not done, whose product is neither stop-buy nor
        /// deleted, and that still have quantity left to reach. ResultData holds the kept ids, or
        /// an empty list for null or empty input.
        /// </summary>
        public ResultOutput CheckGenBuyBill(string checkIdStrs)
        {
            ResultOutput result = new ResultOutput();
            List<long> ids = new List<long>();
            if (!string.IsNullOrEmpty(checkIdStrs))
            {
                var checkIds = checkIdStrs.Split(',').Select(a => Convert.ToInt64(a)).ToList();

                using (var db = IocManager.Resolve<IDbContextFactory>().Create())
                {

                    // A row qualifies when its concession quantity is not fully reached, or its
                    // reached quantity is below PQReachQty minus concession and reject quantities.
                    // For example, PQReachQty 10, concession 2, reject 3 and ReachQty 4 gives 4 <
                    // 5, so it qualifies. A null reached quantity counts as 0.
                    ids = db.Queryable<BuyQCBillDetailEntity>()
                                            .InnerJoin<BuyPQSendBillDetailEntity>((a, b) => a.FromBillNumberID == b.BillNumberID && (int)a.FromBillType == (int)b.BillType && a.FromBillID == b.ID)
                                            .InnerJoin<PtypeEntity>((a, b, c) => b.PID == c.PID)
                                            .Where((a, b, c) => a.IsDone == 0
                                            && checkIds.Contains(a.ID)
                                            && !c.StopBuy && !c.Deleted
                                            && ((a.ConcessionReachQty ?? 0) < (a.ConcessionQty)
                                            || (a.ReachQty ?? 0) < (a.PQReachQty - (a.ConcessionQty + a.RejectQty))))
                                            .Select(a => a.ID)
                                            .ToList();

                    if (ids.Any())
                    {
                        // Each kept row is traced through its send-bill row to the source purchase
                        // order, and the distinct currencies (CID) of those orders are collected.
                        var cids = db.Queryable<BuyQCBillDetailEntity>()
                                        .InnerJoin<BuyPQSendBillDetailEntity>((a, b) => a.FromBillNumberID == b.BillNumberID && (int)a.FromBillType == (int)b.BillType && a.FromBillID == b.ID)
                                        .InnerJoin<Bill_BuyOrderIndex>((a, b, c) => b.FromBillNumberID == c.BillNumberId && b.FromBillType == c.Billtype)
                                        .Where(a => ids.Contains(a.ID)).Select((a, b, c) => c.CID).Distinct().ToList();
                        // More than one currency returns an error at once, and ResultData is then
                        // left unset.
                        if (cids.Count > 1)
                        {
                            result.Error("对应采购订单有多币种，请在报表中生成 或 通过采购入库单引入质检单!");
                            return result;
                        }
                    }
                }

            }
            result.ResultData = ids;
            return result;
        }

        /// <summary>
        /// Returns how many fail rows of the bill have FailType 0 and IsBillRefer 0; zero means no
        /// such row exists.
        /// </summary>
        public int CheckGenRejectBill(long billNumberID)
        {
            using (var db = dbFactory.Create())
            {
                var sql = "select count(1) from Bill_BuyQCFailBill where BillNumberID=@BillNumberID and FailType=0 and IsBillRefer=0";

                var count = db.ExecuteScalar<int>(sql, new { BillNumberID = billNumberID });

                return count;
            }
        }
    }
}
