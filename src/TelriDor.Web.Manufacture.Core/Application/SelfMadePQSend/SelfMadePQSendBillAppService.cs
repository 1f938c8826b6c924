/*
 * Saves production inspection-submission bills, reverse-audits them, and loads them through stored
 * procedures with user-defined fields bound onto the header and detail rows. It also builds draft
 * bills from dispatch or task bills, batch-generates bills grouped by workshop, employee or
 * department, and turns audited submission bills into QC bills, one per workshop. Every save path
 * runs PrepareData on the DTO before mapping it to an entity. The batch flow runs in a fixed
 * order: GetGenSelfMadePQSendBillOutputIookup, then GeneSelfMadePQSendBillInput, then
 * BatchSelfMadePQSendBillGenerateSave, then GetGenSelfMadePQSendBillResult. The connection
 * factory, BillAppUtils, the domain service, the mapper and the QC service are the state these
 * methods share.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadePQSend;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeTask;
using TelriDor.Web.Models;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using JalviTec.ORM;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.FrameWorks.Runtime.Session;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Manufacture.Core.Application.SelfMadePlan;
using System.Data;
using TelriDor.Repository.Entitys.Bas;
using TelriDor.Repository.Entitys;
using TelriDor.Web.Logger;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQC.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQC;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill;
using static TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill.SelfMadeDispatchBillIndex_LoadBillDto;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch;
using BillOperationLog = TelriDor.Web.Logger.BillOperationLog;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend
{
    /// <summary>
    /// 生产送检单 服务实现
    /// </summary>
    [IocServiceNamedAttribute("SELFMADE_PQSENDBILL_VCHTYPE")]
    public class SelfMadePQSendBillAppService : BillBaseAppProvider, ISelfMadePQSendBillAppService
    {



        /// <summary>
        /// Assigned in the constructor from Configuration.DBFactory. Most methods open their
        /// connections through it. ReverseAudit uses Configuration.DBFactory directly, and
        /// CheckGenQCBill resolves its own factory from the IoC container.
        /// </summary>
        public IDbContextFactory dbFactory { get; set; }
        /// <summary>
        /// Does the entity-level work: Save for a single bill, ReverseAudit, and GenerateSave for
        /// lists of entities in the batch and generate paths.
        /// </summary>
        protected readonly ISelfMadePQSendDomainService domainService;

        /// <summary>
        /// Built in the constructor. Supplies the user-defined column manager, attachment manager,
        /// bill code manager, maker lookup and default business mode used across the class.
        /// </summary>
        protected BillAppUtils billAppUtils;
        protected IDogsAppService dogService;


        /// <summary>
        /// Taken from the IoC container in the constructor rather than injected. Used for new-bill
        /// headers and for bill codes in the generate paths.
        /// </summary>
        protected IPublicAppService appService;
        /// <summary>
        /// Receives the QC save DTOs built by GenerateSelfMadeQCBill and saves them as QC bills.
        /// </summary>
        protected ISelfMadeQCBillAppService qcService;

        /// <summary>
        /// Maps save DTOs to entities, and dispatch load rows to detail save DTOs.
        /// </summary>
        private readonly IGalbeniaObjectMapper mapper;

        public SelfMadePQSendBillAppService(IBillAppConfiguration configuration,
              ICacheDefineManager defineManager,
              ISelfMadePQSendDomainService domainService,
               IGalbeniaObjectMapper objectMapper,
               ISelfMadeQCBillAppService qcService
            )
            : base(configuration)
        {
            // Must be set before BillAppUtils is constructed two lines below, because that object
            // receives dbFactory as an argument.
            this.dbFactory = this.Configuration.DBFactory;
            this.domainService = domainService;
            billAppUtils = new BillAppUtils(this.Logger, defineManager, dbFactory, session);
            appService = IocManager.Resolve<IPublicAppService>();
            mapper = objectMapper;
            this.qcService = qcService;
        }
        #region 生产送检单
        /// <summary>
        /// Saves one bill inside a single transaction: validation, domain save, user-defined
        /// columns, attachments and, depending on configuration, the code seed. A null input
        /// returns a failure output without opening a connection. Any exception rolls back the
        /// transaction and is rethrown to the caller.
        /// </summary>
        public BillResultOutput Save(SelfMadePQSendBill_SaveDto input)
        {
            if (input == null)
            {
                return BillResultOutput.Failed("数据不能为空");
            }
            // Runs before mapping because it sets TotalQty, MakerName, Comment and the audit
            // fields on the DTO, and the mapper copies those values into the entity.
            PrepareData(input);

            Bill_SelfMadePQSendBillEntity entity = mapper.Map<Bill_SelfMadePQSendBillEntity>(input);

            using (var connect = dbFactory.Create())//开启事务            
            {
                // One transaction spans every write below, so the bill, its custom columns, its
                // attachments and its code seed commit or roll back together.
                connect.BeginTransaction();
                try
                {
                    // Runs on the same connection before any write. Any exception it raises is
                    // caught below and rolls back the transaction.
                    var validator = new SelfMadePQSendSaveValidator(connect, input);
                    validator.Execute();

                    var domainEnity = new DomainEntityContext<Bill_SelfMadePQSendBillEntity>(connect, entity, session.UserId);

                    BillHandleResult handleResult = domainService.Save(domainEnity);

                    // Custom header and detail columns are stored under the bill number id
                    // returned by the domain save, so this step must follow it.
                    billAppUtils.BillUserDefineManager.CustomColumnsSave(handleResult.BillNumberid, entity.BillType, entity.UserDefineIndex, entity.UserDefineDetail, connect);

                    SaveAnnexEntity saveAnnexEntity = new SaveAnnexEntity();
                    saveAnnexEntity.BillType = input.BillType.ToInt();
                    saveAnnexEntity.BillNumberID = handleResult.BillNumberid;
                    // Links the uploaded file ids to the new bill number. The context passes user
                    // id 0 rather than the session user.
                    saveAnnexEntity.Annexids = input.FileIDList;

                    billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(connect, saveAnnexEntity, 0));

                    // The code seed is saved only when the configured BillCodeCreateTime is 0 or
                    // 2. Any other value skips this step.
                    if (new[] { 0, 2 }.IndexOf(userConfig.BillCodeCreateTime) >= 0)
                    {
                        var saveSeedEntity = new SaveSeedEntity(connect);
                        saveSeedEntity.BillCode = input.BillCode;
                        saveSeedEntity.BillDate = input.BillDate;
                        saveSeedEntity.BillNumberID = handleResult.BillNumberid;
                        saveSeedEntity.BillType = input.BillType;
                        billAppUtils.BillCodeManager.SaveSeed(saveSeedEntity);
                    }
                    connect.Commit();
                    // A null handle result is logged and returned as a failure output instead of
                    // being thrown.
                    if (handleResult != null)
                    {
                        BillResultOutput billResultOutmp = new BillResultOutput(handleResult);
                        return billResultOutmp;
                    }
                    else
                    {

                        Logger.Error("单据保存失败，handleResult IS NULL ");
                        return BillResultOutput.Failed("单据保存失败！");
                    }
                }
                catch (BillHandleResultException ex)
                {
                    // Both catch blocks roll back the transaction before rethrowing, so any write
                    // made on this connection is undone.
                    connect.Rollback();
                    throw ex;
                }
                catch (Exception Ex)
                {
                    connect.Rollback();
                    throw Ex;
                }
            }
        }

        /// <summary>
        /// Reverse-audits one bill. A bill whose IfAudit is 0 returns a FAILURE output without
        /// opening a transaction. Otherwise the tenant account is checked, an operation log is
        /// written and the domain service does the work. An error result is rolled back and
        /// returned. Exceptions are turned into error outputs rather than thrown.
        /// </summary>
        public ResultOutput ReverseAudit(long billnumberId, TelriDor.Web.Models.BillType billType)
        {
            int EID = SessionManager.EID;
            ResultOutput outPut = new ResultOutput();
            using (var connect = this.Configuration.DBFactory.Create())
            {
                var pendingRevAudit = connect.Queryable<Bill_SelfMadePQSendBillEntity>().First(a => a.BillNumberId == billnumberId && a.BillType == (int)billType);
                // IfAudit 0 is treated as not audited. Any other value goes on to the reverse
                // audit.
                if (pendingRevAudit.IfAudit == 0)
                {
                    outPut.Code = "FAILURE";
                    outPut.Msg = string.Format("单据编号【{0}】状态为{1}，无需反审核", pendingRevAudit.BillCode, "未审核");
                    return outPut;

                }
                try
                {
                    // The tenant account must be active before anything is written. This check
                    // runs before BeginTransaction.
                    new CommonDomainValidator(connect).CheckAccountActived(session.TenantId);
                    connect.BeginTransaction();
                    // The log entry is recorded with the ReverseAudit operation type before the
                    // domain call runs.
                    writeBillLogs(BillOperationLog.BillOperationType.ReverseAudit, pendingRevAudit);
                    ResultOutput result = domainService.ReverseAudit(connect, billnumberId, billType, pendingRevAudit.BillCode, EID);

                    // An error result from the domain service discards the transaction and is
                    // passed back to the caller unchanged.
                    if (result.IsError())
                    {
                        connect.Rollback();
                        return result;
                    }

                    connect.Commit();
                    return result;
                }
                catch (BillHandleResultException ex)
                {
                    connect.Rollback();
                    outPut.Error(ex.Message);

                    return outPut;
                }
                catch (Exception em)
                {
                    // The message carries the bill code and the full exception text. It is both
                    // logged and returned, and control then falls through to the final return.
                    string error = string.Format("单据【{0}】反审核失败,失败原因：{1}", pendingRevAudit.BillCode, em);
                    this.Logger.Error(error);

                    connect.Rollback();
                    outPut.Error(error);
                }
            }
            return outPut;
        }
        /// <summary>
        /// Normalizes a save DTO in place before mapping. It sets the total quantity, resolves the
        /// maker name, fills the comment and clears copied audit state on bills that have no code
        /// yet. Details must hold at least one row, because the first row's FullName is read.
        /// </summary>
        private void PrepareData(SelfMadePQSendBill_SaveDto input)
        {
            // For example, details with Qty 3 and 5 give TotalQty 8.
            input.TotalQty = input.Details.Sum(a => a.Qty);
            DealChecke(input);
            input.Comment = AutoCreateComment(input.Comment, input.WFullName,
                input.Details[0].FullName, input.EFullName);


            // A bill without a code is treated as new. An IfAudit of 1 or 4 is reset to 0, along
            // with the auditor and check time, so a new bill never arrives already audited.
            if (string.IsNullOrEmpty(input.BillCode))
            {
                if (input.IfAudit == 1 || input.IfAudit == 4)
                {
                    input.IfAudit = 0;
                    input.Auditor = 0;
                    input.CheckTime = null;
                }
            }
        }

        /// <summary>
        /// Chooses the comment. A non-empty comment is kept as it is. An empty comment with
        /// AutoCreateResume on gets a generated text built from the workshop, the first detail name
        /// and the employee name. An empty comment with the setting off gives an empty string. For
        /// example, an empty comment with the setting on and names W1, P1 and E1 yields the format
        /// with those three values filled in.
        /// </summary>
        private string AutoCreateComment(string comment, string wname, string fullname, string efullname)
        {
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("从【{0}】送检【{1}】等：{2}", wname, fullname, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Only bills with BillNumberID zero or below get their MakerName resolved from Maker.
        /// FetchCheckeId writes the name into checkName through the ref argument.
        /// </summary>
        private void DealChecke(SelfMadePQSendBill_SaveDto input)
        {
            if (input.BillNumberID <= 0)
            {
                string checkName = string.Empty;
                billAppUtils.FetchCheckeId(input.Maker, ref checkName);
                input.MakerName = checkName;
            }

        }

        /// <summary>
        /// Collects the bill keys, the operation type, the current session employee and the client
        /// IP into a HashObject and passes it to LogWrite.BillOperation. The draft flag is always
        /// written as true.
        /// </summary>
        private void writeBillLogs(BillOperationLog.BillOperationType type, Bill_SelfMadePQSendBillEntity entity)
        {

            var dic = new HashObject();
            dic.Add("billnumberid", entity.BillNumberId);
            dic.Add("billtype", (int)entity.BillType);
            dic.Add("billcode", entity.BillCode);
            dic.Add("billdate", entity.BillDate);
            dic.Add("wid", entity.WID);
            dic.Add("eid", entity.EID);
            dic.Add("did", entity.DID);
            dic.Add("operationtype", type);
            dic.Add("operateeid", SessionManager.EID);
            dic.Add("draft", true);
            dic.Add("ip", BillOperationLogHandler.GetIP());
            LogWrite.BillOperation(dic);
        }
        /// <summary>
        /// Loads a saved bill. One stored procedure returns the header and another returns the
        /// details. User-defined values are then bound onto the header and each detail row. A
        /// missing header throws a MessageException.
        /// </summary>
        public SelfMadePQSendBillOutput LoadBill(long billNumberID, BillType billtype)
        {
            using (var connection = dbFactory.Create())
            {
                var parameters = new SqlDbParameters();

                parameters.Add("@billNumberID", billNumberID);
                SelfMadePQSendBillOutput outmp = connection.Query<SelfMadePQSendBillOutput>(
                   "[Web_Stat_SelfMadePQIndexDraftQuery]", new { billnumberId = billNumberID, billType = billtype }, commandType: CommandType.StoredProcedure).FirstOrDefault();

                if (outmp == null)
                {
                    throw new MessageException("单据不存在");
                }

                var dt = connection.Query<TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend.Dtos.SelfMadePQBillDetail>(
                    "[Web_Stat_SelfMadePQSendBillDetailDraftQuery]", new { billNumberId = billNumberID }, commandType: CommandType.StoredProcedure).ToList();
                // Replaces any details on the header object with the rows from the detail
                // procedure.
                outmp.Details = dt;

                QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();
                var query = new QueryBillSelectorIndexDto
                {
                    BillNumberId = outmp.BillNumberID,
                    BillType = outmp.BillType,
                    DId = outmp.DID,
                    EId = outmp.EID
                };
                // Binds the header's user-defined fields. The lookup is keyed by bill number, bill
                // type, department and employee.
                provider.UserDefineIndexDataBind<SelfMadePQSendBillOutput>(query, outmp);

                var detailQuery = new QueryBillUserDefineDetailsDto();
                detailQuery.BillNumberId = outmp.BillNumberID;
                detailQuery.BillType = outmp.BillType;
                // Detail user-defined values for the whole bill are fetched once here, then
                // matched to each row in the loop below.
                var getDetails = provider.GetDetailsData(detailQuery);
                if (outmp.Details.Count > 0)
                {
                    outmp.Details.ForEach(item =>
                    {
                        // Each row is marked with InOrOut 0 before its user-defined values are
                        // bound.
                        item.InOrOut = 0;
                        provider.SetUserDefineDetailsDataBinder(getDetails, item, 0);
                    });
                }
                return outmp;
            }
        }

        /// <summary>
        /// Builds an unsaved submission bill from dispatch bills. billnumberID is a comma-separated
        /// list. The first id selects the header through joins to the employee, department type and
        /// workshop tables. The procedure receives the full list and the product detail ids. The
        /// rows are then turned into new, unsaved submission rows.
        /// </summary>
        public SelfMadePQSendBillOutput LoadDispatchBill(string billnumberID, string ProductDetailID)
        {
            using (var cfg = dbFactory.Create())
            {
                cfg.BeginTransaction();
                try
                {
                    SelfMadePQSendBillOutput returnMode = new SelfMadePQSendBillOutput();


                    int firstbillnumberid = System.Convert.ToInt32(billnumberID.Split(',')[0]);
                    // Only the first id in the list selects the header. The stored procedure below
                    // receives the whole comma-separated string.
                    if (billnumberID.Split(',')[0] != "")
                    {
                        returnMode = cfg.Queryable<Bill_SelfMadeDispatchIndex>()
                            .InnerJoin<EmployeeEntity>(
                            (a, b) => a.EID == b.EID)
                            .InnerJoin<DtypeEntity>(
                            (a, b, c) => a.DID == c.DID)
                            .InnerJoin< WorkShopEntity >(
                            (a, b, c, d) => a.WID == d.WID)
                            .Where(a => a.BillNumberId == firstbillnumberid && a.BillType == (int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE)
                            .Select((a, b, c, d) => new SelfMadePQSendBillOutput
                            {
                                BillType = (BillType)a.BillType,
                                EID = a.EID,
                                EFullName = b.FullName,
                                DID = c.DID,
                                DFullName = c.FullName,
                                BillNumberID = a.BillNumberId,
                                WID = a.WID,
                                WFullName = d.FullName
                            }).First();

                        // A missing dispatch header stops the build with a FatalException.
                        if (returnMode == null)
                        {
                            throw new FatalException("单据不存在！");
                        }

                        #region 	
                        SqlDbParameters parameter = new SqlDbParameters();
                        parameter.Add("@BillNumberID", billnumberID);
                        parameter.Add("@ProductDetailID", ProductDetailID);

                        var dt = cfg.Query<SelfMadePQBillDetail>(
                        "Gp_LoadUpBill_Product_DispatchBillDetail_PQSEND", parameter, cfg.Transaction, commandType: CommandType.StoredProcedure).ToList();
                        returnMode.Details = dt;
                        #endregion
                        QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();
                        if (billnumberID != "")
                        {
                            var query1 = new QueryBillSelectorIndexDto
                            {
                                BillNumberId = returnMode.BillNumberID,
                                BillType = returnMode.BillType,
                                DId = returnMode.DID,
                                EId = returnMode.EID
                            };
                            provider.UserDefineIndexDataBind<SelfMadePQSendBillOutput>(query1, returnMode);
                        }

                        var detailQuery = new QueryBillUserDefineDetailsDto();
                        detailQuery.BillNumberId = 0;
                        if (returnMode.Details.Count > 0)
                        {
                            detailQuery.BillType = returnMode.BillType;
                            // User-defined detail values are looked up by the source row ids
                            // (FromBillID), because the new rows have no ids of their own yet.
                            detailQuery.Ids = returnMode.Details.Select(x => x.FromBillID).ToList();
                            var getDetails = provider.GetDetailsData(detailQuery);

                            returnMode.Details.ForEach(item =>
                            {
                                item.InOrOut = 0;
                                // ID and BillNumberID are set to the source row values so the
                                // binder can match the fetched values. Straight after binding they
                                // are reset to 0 and -1, the same markers the batch path gives
                                // unsaved bills.
                                item.ID = item.FromBillID;
                                item.BillNumberID = item.FromBillNumberID;
                                provider.SetUserDefineDetailsDataBinder(getDetails, item, 0);
                                //上推
                                item.ID = 0;
                                item.BillNumberID = -1;
                            });
                        }
                        // The header is switched to an unsaved submission bill: BillNumberID -1
                        // and the submission bill type. The source values are no longer needed
                        // once binding is done.
                        returnMode.BillNumberID = -1;
                        returnMode.BillType = BillType.SELFMADE_PQSENDBILL_VCHTYPE;

                        cfg.Commit();
                    }
                    return returnMode;
                }
                catch (BillHandleResultException ex)
                {
                    throw ex;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Same flow as LoadDispatchBill, but with task bills as the source. The header is read
        /// from the task order index filtered by the task bill type, and DID comes from that table.
        /// An empty detail result throws the localized not-needed message.
        /// </summary>
        public SelfMadePQSendBillOutput LoadTaskBill(string billnumberID, string ProductDetailID)
        {
            using (var cfg = dbFactory.Create())
            {
                try
                {
                    cfg.BeginTransaction();
                    SelfMadePQSendBillOutput returnMode = new SelfMadePQSendBillOutput();


                    int firstbillnumberid = System.Convert.ToInt32(billnumberID.Split(',')[0]);
                    if (billnumberID.Split(',')[0] != "")
                    {
                        returnMode = cfg.Queryable<Bill_SelfMadeOrderIndex>()
                            .InnerJoin<EmployeeEntity>(
                            (a, b) => a.EID == b.EID)
                            .InnerJoin<DtypeEntity>(
                            (a, b, c) => a.DID == c.DID)
                            .InnerJoin<WorkShopEntity>(
                            (a, b, c, d) => a.WID == d.WID)
                            .Where(a => a.BillNumberID == firstbillnumberid && a.BillType == (int)BillType.SELFMADE_TASKBILL_VCHTYPE)
                            .Select((a, b, c, d) => new SelfMadePQSendBillOutput
                            {
                                BillType = (BillType)a.BillType,
                                EID = a.EID,
                                EFullName = b.FullName,
                                DID = a.DID,
                                DFullName = c.FullName,
                                BillNumberID = a.BillNumberID,
                                WID = a.WID,
                                WFullName = d.FullName
                            }).First();

                        if (returnMode == null)
                        {
                            throw new FatalException("单据不存在！");
                        }

                        #region 	
                        SqlDbParameters parameter = new SqlDbParameters();
                        parameter.Add("@BillNumberID", billnumberID);
                        parameter.Add("@ProductDetailID", ProductDetailID);

                        var dt = cfg.Query<SelfMadePQBillDetail>(
                        "Gp_LoadUpBill_ProductTaskBillDetail_PQSEND", parameter, cfg.Transaction, commandType: CommandType.StoredProcedure).ToList();
                        // A task bill with no rows eligible for submission stops the build here
                        // instead of returning an empty bill.
                        if (!dt.Any())
                        {
                            throw new Exception(Languages.App_Lang.Applocation_Bill_Generate_OrderToBuyPQ_NotNeed);
                        }
                        returnMode.Details = dt;
                        #endregion
                        QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();
                        if (billnumberID != "")
                        {
                            var query1 = new QueryBillSelectorIndexDto
                            {
                                BillNumberId = returnMode.BillNumberID,
                                BillType = returnMode.BillType,
                                DId = returnMode.DID,
                                EId = returnMode.EID
                            };
                            provider.UserDefineIndexDataBind<SelfMadePQSendBillOutput>(query1, returnMode);
                        }

                        var detailQuery = new QueryBillUserDefineDetailsDto();
                        detailQuery.BillNumberId = 0;
                        if (returnMode.Details.Count > 0)
                        {
                            detailQuery.BillType = returnMode.BillType;
                            detailQuery.Ids = returnMode.Details.Select(x => x.FromBillID).ToList();
                            var getDetails = provider.GetDetailsData(detailQuery);

                            returnMode.Details.ForEach(item =>
                            {
                                item.InOrOut = 0;
                                item.ID = item.FromBillID;
                                item.BillNumberID = item.FromBillNumberID;
                                provider.SetUserDefineDetailsDataBinder(getDetails, item, 0);
                                //上推
                                item.ID = 0;
                                item.BillNumberID = -1;
                            });
                        }
                        returnMode.BillNumberID = -1;
                        returnMode.BillType = BillType.SELFMADE_PQSENDBILL_VCHTYPE;

                        cfg.Commit();
                    }
                    return returnMode;
                }
                catch (BillHandleResultException ex)
                {
                    throw ex;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Prepares a new draft submission bill from one dispatch bill. A new-bill header supplies
        /// maker, business mode and date. Those header fields overlay the loaded dispatch data. The
        /// dispatch bill is then loaded again to get its code and explanation. Finally a bill code
        /// is generated for the new draft.
        /// </summary>
        public SelfMadePQSendBillOutput GenSelfMadePQSendBillByDispatch(string billnumberID,string DetailIDs, string billcode)
        {
            BillHeaderDto headerDto = appService.NewBill(BillType.SELFMADE_PQSENDBILL_VCHTYPE);
            SelfMadePQSendBillOutput mode = LoadDispatchBill(billnumberID, DetailIDs);
            mode.Draft = 1;
            mode.Maker = headerDto.Maker;
            mode.MakerName = headerDto.MakerName;
            mode.SID = headerDto.SID;
            mode.SFullName = headerDto.SFullName;
            mode.BillDate = headerDto.BillDate;
            mode.ImportType = -888;
            // long.Parse needs billnumberID to be a single number here, although LoadDispatchBill
            // accepts a comma-separated list.
            LoadBillInputDto LoadDispatchbillInput = new LoadBillInputDto
            {
                BillNumberID = long.Parse(billnumberID),
                BillType = BillType.SELFMADE_DISPATCHBILL_VCHTYPE
            };
            var planDto = IocManager.Resolve<ISelfMadeDispatchAppService>().LoadBill(LoadDispatchbillInput);
            if (mode.Details!=null&&mode.Details.Count>0)
            {
                // The comment is set only when there are details. It names the dispatch bill code,
                // the first detail's FullName and the maker.
                mode.Comment = string.Format("由派工单【{0}】生成【{1}】生产送检单：{2}", planDto.BillCode, mode.Details.FirstOrDefault().FullName, headerDto.MakerName);
            };
            mode.Explain = planDto.Explain;
            // MapTo copies the draft's fields into a BillCodeDto. The type and date are then
            // overridden, so the code is generated as a submission bill for the header's date.
            var codeDot = mode.MapTo<BillCodeDto>();
            codeDot.BillType = BillType.SELFMADE_PQSENDBILL_VCHTYPE;
            codeDot.BillDate = headerDto.BillDate;
            mode.BillCode = appService.GetBillCode(codeDot);

            return mode;

        }
        public SelfMadePQSendBillOutput GenSelfMadePQSendBill(long billnumberID)
        {
            // Builds a draft submission bill from one task bill. LoadSelfMadeTaskBill receives the
            // new header and does the loading; a bill code is then generated the same way as the
            // dispatch path.
            BillHeaderDto headerDto = appService.NewBill(BillType.SELFMADE_PQSENDBILL_VCHTYPE);
            SelfMadePQSendBillOutput mode = LoadSelfMadeTaskBill(billnumberID, headerDto);

            var codeDot = mode.MapTo<BillCodeDto>();
            codeDot.BillType = BillType.SELFMADE_PQSENDBILL_VCHTYPE;
            codeDot.BillDate = headerDto.BillDate;
            mode.BillCode = appService.GetBillCode(codeDot);

            return mode;
        }
        #region 装载生产任务单生产送检
        /// <summary>
        /// Checks the task bill in order and throws at the first problem: missing, not audited,
        /// stopped, or already fully submitted. It then keeps the product rows that can still be
        /// submitted and loads their details through a stored procedure. The draft's header comes
        /// from the new-bill header plus the task bill.
        /// </summary>
        private SelfMadePQSendBillOutput LoadSelfMadeTaskBill(long billnumberID, BillHeaderDto header)
        {
            try
            {
                LoadBillInputDto LoadTaskbillInput = new LoadBillInputDto
                {
                    BillNumberID = billnumberID,
                    BillType = BillType.SELFMADE_TASKBILL_VCHTYPE
                };
                var Taskbill = IocManager.Resolve<ISelfMadeTaskAppService>().LoadBill(LoadTaskbillInput);

                // A BillNumberID of zero or below is treated as a task bill that does not exist.
                if (Taskbill.BillNumberID <= 0)
                {
                    throw new Exception("单据不存在，生单失败!");
                }
                if (!Taskbill.IfAudit)
                {
                    throw new Exception("单据未审核，生单失败!");
                }
                if (Taskbill.IsStop)
                {
                    throw new Exception("任务单已中止，生单失败!");
                }
                if (Taskbill.IsPQDone)
                {
                    throw new Exception("任务单已完成送检，生单失败!");
                }

                // A product row is kept only when ProcedureType is 1, it is neither stopped nor
                // done, and its PQType is 1 or 2. If no row passes, the build fails below.
                var productDetail1 = Taskbill.Products.Where(a => a.ProcedureType == 1 && !a.IsStop && !a.IsPQDone && (a.PQType == 1 || a.PQType == 2));
                var productDetailIDText = productDetail1.Select(a => a.ID);
                if (productDetailIDText.Count() <= 0)
                {
                    throw new Exception("无可生成送检单数据，生单失败!");
                }

                SelfMadePQSendBillOutput mode = new SelfMadePQSendBillOutput();
                mode.BillDate = header.BillDate;
                mode.BillType = header.BillType;
                mode.BillNumberID = header.BillNumberId;
                mode.Maker = header.Maker;
                mode.MakerName = header.MakerName;
                mode.ImportType = -888;
                mode.SID = header.SID;
                mode.SFullName = header.SFullName;
                mode.EID = Taskbill.EID;
                mode.EFullName = Taskbill.EFullName;
                mode.DID = Taskbill.DID;
                mode.DFullName = Taskbill.DFullName;
                mode.Explain = Taskbill.Explain;
                // The workshop is taken from the first eligible product row, so one draft carries
                // a single workshop even when the eligible rows name several.
                mode.WID = productDetail1.FirstOrDefault().WID;
                mode.WFullName = productDetail1.FirstOrDefault().WFullname;
                QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();
                var query1 = new QueryBillSelectorIndexDto
                {
                    BillNumberId = Taskbill.BillNumberID,
                    BillType = Taskbill.BillType,
                    DId = Taskbill.DID,
                    EId = Taskbill.EID
                };
                provider.UserDefineIndexDataBind<SelfMadePQSendBillOutput>(query1, mode);

                var parameter = new SqlDbParameters();
                // For example, eligible product ids 11 and 12 give "11,12" for the procedure's
                // @ProductDetailID parameter.
                string productDetailIDs = string.Join(",", productDetailIDText);
                string billnumberId = Taskbill.BillNumberID.ToString();
                parameter.Add("@BillNumberID", billnumberId);
                parameter.Add("@ProductDetailID", productDetailIDs);

                using (var connect = dbFactory.Create())
                {
                    var dt = connect.Query<SelfMadePQBillDetail>(
                        "Gp_LoadUpBill_ProductTaskBillDetail_PQSEND", parameter, connect.Transaction, commandType: CommandType.StoredProcedure).ToList();
                    mode.Details = dt;
                }

                var detailQuery = new QueryBillUserDefineDetailsDto();

                // The id list starts from the eligible product ids and gets each detail's
                // TaskBillID appended. For example, products 11 and 12 with details whose
                // TaskBillID is 11 and 12 give "11,12,11,12", which becomes the ints [11, 12, 11,
                // 12].
                string ids = productDetailIDs;
                detailQuery.BillNumberId = 0;
                detailQuery.BillType = Taskbill.BillType;
                if (mode.Details.Count > 0)
                {
                    foreach (var a in mode.Details)
                    {
                        ids = ids + "," + a.TaskBillID.ToString();
                    }

                }
                // The list is never empty here, because the earlier check guarantees at least one
                // eligible product id.
                if (ids != "")
                {
                    detailQuery.Ids = ids.Split(',').ToList().Select(x => Convert.ToInt32(x)).ToList();
                }

                var getDetails = provider.GetDetailsData(detailQuery);
                if (mode.Details.Count > 0)
                {
                    mode.Details.ForEach(item =>
                    {
                        item.InOrOut = 0;
                        // Same trick as the dispatch path: the rows take their source ids for
                        // binding, then go back to BillNumberID -1 and ID 0 as unsaved rows.
                        item.ID = item.FromBillID;
                        item.BillNumberID = item.FromBillNumberID;
                        provider.SetUserDefineDetailsDataBinder(getDetails, item, 0);
                        //上推
                        item.BillNumberID = -1;
                        item.ID = 0;
                    });
                }
                if (mode.Details != null && mode.Details.Count > 0)
                {
                    mode.Comment = string.Format("由生产任务单【{0}】生成【{1}】生产送检单：{2}", Taskbill.BillCode, mode.Details.FirstOrDefault().FullName, Taskbill.MakerName);
                };

                return mode;
            }
            catch (Exception)
            {
                // The bare throw passes the exception on with its original stack trace.
                throw;
            }
        }
        #endregion

        /// <summary>
        /// 批量生成生产送检单
        /// </summary>
        /// <param name="metaData">输入参数</param>
        /// <returns></returns>
        private List<GenBillOutputPro> GetGenSelfMadePQSendBillResult(object metaData)
        {
            // Turns each BatchGenerateMetaData entry into one output row. An entry with a message
            // becomes a Fail row carrying that message. An entry without one becomes a Success row
            // that reports the generated bill code. metaData must be a
            // List<BatchGenerateMetaData>.
            List<GenBillOutputPro> result = new List<GenBillOutputPro>();
            foreach (var item in (metaData as List<BatchGenerateMetaData>))
            {
                GenBillOutputPro temp = new GenBillOutputPro();

                if (!string.IsNullOrWhiteSpace(item.Message))
                {
                    temp.Result = GenBillOutputStatus.Fail;
                    temp.data = item.Message;
                    result.Add(temp);
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(item.Message))
                    {
                        temp.IsOk = true;
                        temp.Result = GenBillOutputStatus.Success;
                        temp.data = item.Message;
                    }
                    else
                    {
                        temp.IsOk = true;
                        temp.data = "生成的生产送检单单据编号为:【" + item.BillCode + "】";
                        temp.Result = GenBillOutputStatus.Success;
                    }
                    result.Add(temp);
                }

            }
            return result;
        }

        /// <summary>
        /// Batch-generates submission bills from selected dispatch rows. It loads and groups the
        /// rows, builds save DTOs from each group, saves them, and turns the metadata into output
        /// rows. If no DTO can be built, it returns one Fail row that names the first three
        /// selected bill codes.
        /// </summary>
        [IgnoreValidation]
        public List<GenBillOutputPro> BatchSelfMadePQSendBillGenerateSave(GenSelfMadePQSendBillInput input)
        {
            List<GenBillOutputPro> result = new List<GenBillOutputPro>();

            var handledLookUp = GetGenSelfMadePQSendBillOutputIookup(input);
            var selfMadePQSendBillInputList = new List<SelfMadePQSendBill_SaveDto>();
            GeneSelfMadePQSendBillInput(input, handledLookUp, selfMadePQSendBillInputList);

            if (selfMadePQSendBillInputList.Count <= 0)
            {
                // For example, codes A, B, C and D give "单据编号：【A】，【B】，【C】，". The final comma is
                // removed, then "等" is added because there are more than three.
                string billcodes = "单据编号：";
                foreach (var s in input.Details.Select(s => s.BillCode).Take(3).ToList())
                {
                    billcodes += "【" + s + "】，";
                }
                billcodes = billcodes.Remove(billcodes.Length - 1);
                if (input.Details.Count() > 3)
                {
                    billcodes += "等";
                }
                result.Add(new GenBillOutputPro
                {
                    Result = GenBillOutputStatus.Fail,
                    data = billcodes + "没有单据明细可生成生产送检单，请重新选择后重试",
                });
                return result;
            }

            var batchGenDto = BatchSelfMadePQSendBillGenerateSave(selfMadePQSendBillInputList);
            return GetGenSelfMadePQSendBillResult(batchGenDto.MetaData);
        }

        /// <summary>
        /// 批量生成生产送检单
        /// </summary>
        /// <param name="dtos">输入参数</param>
        /// <returns></returns>
        public BillBatchHandleResult BatchSelfMadePQSendBillGenerateSave(List<SelfMadePQSendBill_SaveDto> dtos)
        {
            // Applies the configured value handler to every DTO before any is saved. Each DTO is
            // then saved on its own and its outcome recorded as metadata. The returned State is
            // Success whatever the individual results were; per-bill failures appear only in the
            // metadata messages.
            if (this.Configuration.ValueHandler != null)
            {

                foreach (var saveDto in dtos)
                {
                    this.Configuration.ValueHandler.HandleObject(new object[] { saveDto });
                }
            }

            int eid = SessionManager.EID;
            var tempResult = new List<BatchGenerateMetaData>();
            foreach (var saveDto in dtos)
            {

                IList<Bill_SelfMadePQSendBillEntity> entity = new List<Bill_SelfMadePQSendBillEntity>();
                // A bill code is requested with NeedUpdateCodeSeed true and BillnumberId 0 for
                // every DTO. This happens before the empty-details check below.
                saveDto.BillCode = appService.GetBillCode(new BillCodeDto()
                {
                    BillType = saveDto.BillType,
                    BillDate = saveDto.BillDate,
                    wfullname = saveDto.WFullName,
                    SID = saveDto.SID,
                    DFullName = saveDto.DFullName,
                    BillnumberId = 0,
                    MakerName = saveDto.MakerName,
                    NeedUpdateCodeSeed = true,
                    EFullName = saveDto.EFullName,
                    EID = saveDto.EID
                });
                // A DTO without details ends the whole batch at once with a new empty result, so
                // later DTOs are not processed.
                if (!saveDto.Details.Any())
                {
                    return new BillBatchHandleResult();
                }
                this.PrepareData(saveDto);
                var dtoEntity = mapper.Map<Bill_SelfMadePQSendBillEntity>(saveDto);
                entity.Add(dtoEntity);

                var tempmode = new BatchGenerateMetaData()
                {
                    BillCode = saveDto.BillCode,
                };
                // Each call passes a one-element list, so only the first returned bill number id
                // is recorded on success.
                var result = this.domainService.GenerateSave(entity, eid, BillOperationLog.BillOperationType.GenDispatchToPQSendBill);
                if (result.State == BillHandleState.Success)
                {
                    tempmode.BillNumberID = result.BillNumberid.FirstOrDefault();
                }
                else
                {
                    tempmode.Message = result.Message;
                }
                tempmode.State = result.State;
                tempResult.Add(tempmode);

            }
            return new BillBatchHandleResult
            {
                State = BillHandleState.Success,
                MetaData = tempResult
            };

        }

        /// <summary>
        /// Splits each lookup group into bills of at most gridCount rows. A GridCount of 0 falls
        /// back to BillMaxCount. The number of bills per group is the ceiling of rows divided by
        /// gridCount. For example, 25 rows with gridCount 10 give 3 bills holding 10, 10 and 5
        /// rows.
        /// </summary>
        private void GeneSelfMadePQSendBillInput(GenSelfMadePQSendBillInput input, ILookup<string, SelfMadeDispatchBillIndex_LoadBillDto> loadDtoLookup, List<SelfMadePQSendBill_SaveDto> selfMadePQSendBillInputList)
        {
            int gridCount = input.GridCount;
            if (gridCount == 0)
            {
                gridCount = UserConfigSetting.BillMaxCount;
            }
            var groupKeys = this.GetGroupKey(input.GenScope);
            foreach (var item in loadDtoLookup)
            {
                var targetKey = item.Key;
                var x = loadDtoLookup[targetKey];//同键值下的所有记录
                var firstMode = x.FirstOrDefault();//获得该组的第一个对象
                decimal temp = Math.Ceiling((decimal)x.Count() / gridCount);
                for (var i = 0; i < temp; i++)
                {
                    #region 生产送检单
                    SelfMadePQSendBill_SaveDto SelfMadePQSendBillInput = new SelfMadePQSendBill_SaveDto();
                    List<SelfMadePQSendBillDetail_SaveDto> SelfMadePQSendBillDetailInputList = new List<SelfMadePQSendBillDetail_SaveDto>();

                    SelfMadePQSendBillInput.WID = firstMode.WID;
                    SelfMadePQSendBillInput.WFullName = firstMode.WFullName;
                    // GenType 0 copies employee and department from the group's first row.
                    // Otherwise only the fields that are part of the grouping key come from the
                    // row; the rest come from the input.
                    if (input.GenType == 0)
                    {
                        SelfMadePQSendBillInput.EID = firstMode.EID;
                        SelfMadePQSendBillInput.EFullName = firstMode.EFullName;
                        SelfMadePQSendBillInput.DID = firstMode.DID;
                        SelfMadePQSendBillInput.DFullName = firstMode.DFullName;
                    }
                    else
                    {
                        SelfMadePQSendBillInput.EID = groupKeys.Contains("eid") ? firstMode.EID : input.EID;
                        SelfMadePQSendBillInput.EFullName = groupKeys.Contains("eid") ? firstMode.EFullName : input.EFullName;
                        SelfMadePQSendBillInput.DID = groupKeys.Contains("did") ? firstMode.DID : input.DID;
                        SelfMadePQSendBillInput.DFullName = groupKeys.Contains("did") ? firstMode.DFullName : input.DFullName;
                    }
                    SelfMadePQSendBillInput.SID = 2;
                    SelfMadePQSendBillInput.BillType = BillType.SELFMADE_PQSENDBILL_VCHTYPE;
                    SelfMadePQSendBillInput.BillNumberID = -1;
                    SelfMadePQSendBillInput.ImportType = -888;
                    SelfMadePQSendBillInput.BillDate = DateTime.Now.FormatCN();
                    // This value replaces the SID assigned a few lines above, so the user's
                    // configured business mode is what the bill keeps.
                    SelfMadePQSendBillInput.SID = TelriDor.Web.Config.UserInfoSetting.SID;
                    SelfMadePQSendBillInput.SFullName = TelriDor.Web.Config.UserInfoSetting.SFullName;
                    SelfMadePQSendBillInput.Maker = SessionManager.EID;
                    SelfMadePQSendBillInput.MakerName = SessionManager.UserName;
                    SelfMadePQSendBillInput.Draft = true;
                    SelfMadePQSendBillInput.Comment = "";
                    // The row index restarts at 0 for every bill, so ShowOrder and __RowIndex run
                    // 0 to n-1 within each generated bill.
                    var index = 0;
                    // The Skip and Take slice takes rows i*gridCount to i*gridCount+gridCount-1 of
                    // the group for bill i.
                    foreach (var x1 in x.Skip(i * gridCount).Take(gridCount).ToList())
                    {
                        #region 生产送检单明细

                        SelfMadePQSendBillDetail_SaveDto SelfMadePQSendBillDetailInput =
                            mapper.Map<SelfMadePQSendBillDetail_SaveDto>(x1);
                        // The source bill number is cast to int when stored as FromBillNumberID,
                        // so the value must fit in an int.
                        SelfMadePQSendBillDetailInput.FromBillNumberID = (int)x1.BillNumberID;
                        SelfMadePQSendBillDetailInput.FromBillType = (int)x1.BillType;
                        // Each detail gets bill number 0 and id 0 under the submission bill type,
                        // so it is saved as a new row.
                        SelfMadePQSendBillDetailInput.BillNumberId = 0;
                        SelfMadePQSendBillDetailInput.BillType = BillType.SELFMADE_PQSENDBILL_VCHTYPE;
                        SelfMadePQSendBillDetailInput.ID = 0;
                        SelfMadePQSendBillDetailInput.ShowOrder = index;
                        SelfMadePQSendBillDetailInput.__RowIndex = index;
                        SelfMadePQSendBillDetailInputList.Add(SelfMadePQSendBillDetailInput);
                        #endregion
                        index++;
                    }

                    SelfMadePQSendBillInput.Details = SelfMadePQSendBillDetailInputList;
                    selfMadePQSendBillInputList.Add(SelfMadePQSendBillInput);
                    #endregion
                }
            }
        }

        /// <summary>
        /// Creates an empty submission bill from the given number and type, then fills its defaults
        /// through InitLoadBillDto.
        /// </summary>
        public SelfMadePQSendBillOutput NewBill(LoadBillBaseDto obj)
        {
            var stype = billAppUtils.GetDefaultStype();

            SelfMadePQSendBillOutput newDto = new SelfMadePQSendBillOutput()
            {
                BillNumberID = obj.BillNumberID,
                BillType = obj.BillType.ToBillType()
            };

            this.InitLoadBillDto(newDto);
            return newDto;
        }

        /// <summary>
        /// Fills new-bill defaults: maker from the session, today's date, the default business
        /// mode, the grid type, Draft 1, and a generated bill code. The code request uses the DTO's
        /// own employee and department only when isGen is true.
        /// </summary>
        private void InitLoadBillDto(SelfMadePQSendBillOutput newDto, bool isGen = false)
        {
            string userName = session.UserName();
            newDto.Maker = session.UserId;
            newDto.MakerName = userName;
            newDto.BillDate = DateTime.Now.FormatCN();
            //默认业务模式
            var stype = billAppUtils.GetDefaultStype();
            newDto.SID = stype.SID;
            newDto.SFullName = stype.SFullname;
            GetBillCodeEntity getBillCodeEntity = new GetBillCodeEntity();
            getBillCodeEntity.BillType = newDto.BillType;
            getBillCodeEntity.BillNumberID = newDto.BillNumberID;
            getBillCodeEntity.BillDate = newDto.BillDate;
            getBillCodeEntity.SID = newDto.SID;
            getBillCodeEntity.WFullName = newDto.WFullName;
            // When employee editing is off and the user is not an admin, the code is generated
            // with the current user's name and department.
            if (!this.userConfig.BillEditEmployee && !session.IsAdmin())
            {

                getBillCodeEntity.EFullName = userName;
                getBillCodeEntity.DFullName = UserInfoSetting.DepartmentName;
            }
            // isGen is applied after the previous branch, so for generated bills the DTO's names
            // always win over the session values.
            if (isGen)
            {
                getBillCodeEntity.EFullName = newDto.EFullName;
                getBillCodeEntity.DFullName = newDto.DFullName;
            }
            getBillCodeEntity.MakerName = userName;
            newDto.BillCode = billAppUtils.BillCodeManager.GetBillCode(getBillCodeEntity);
            newDto.GridType = this.userConfig.Gridtype;
            newDto.Draft = 1;

        }

        /// <summary>
        /// 生产送检单
        /// </summary>
        /// <param name="inputs"></param>
        /// <param name="eid"></param>
        /// <param name="billOperationType"></param>
        /// <returns></returns>
        [IgnoreValidation]
        public BillBatchHandleResult GenerateBill(List<SelfMadePQSendBill_SaveDto> inputs, int eid, BillOperationLog.BillOperationType billOperationType)
        {
            // Saves a list of submission DTOs for a caller that generates bills. A null or empty
            // list returns ValidatorError without touching the database. A
            // BillHandleResultException or any other exception is returned as an Exception state
            // instead of being thrown; other exceptions also append the logged exception id when
            // one is returned.
            if (inputs == null)
            {
                return new BillBatchHandleResult { State = BillHandleState.ValidatorError, Message = "参数不能为空" };
            }

            if (!inputs.Any())
            {
                return new BillBatchHandleResult { State = BillHandleState.ValidatorError, Message = "数据不能为空" };
            }

            try
            {
                foreach (var saveDto in inputs)
                {
                    // Every DTO is normalized before the whole list is mapped, so the entities
                    // already carry totals, maker names and comments.
                    PrepareData(saveDto);
                }
                var entities = mapper.Map<List<Bill_SelfMadePQSendBillEntity>>(inputs);

                return domainService.GenerateSave(entities, eid, billOperationType);
            }
            catch (BillHandleResultException bilex)
            {
                return new BillBatchHandleResult
                {
                    State = BillHandleState.Exception,
                    Message = string.Format(Languages.App_Lang.Applocation_Bill_Generate_Fail, BillTypeOfTable.GetBillName(BillType.SELFMADE_PQSENDBILL_VCHTYPE)) + bilex.HandleResult.Message
                };
            }
            catch (Exception ex)
            {
                var exceptionId = Logger.Error("生成生产送检单失败!", ex);

                return new BillBatchHandleResult
                {
                    State = BillHandleState.Exception,
                    Message = string.Format(Languages.App_Lang.Applocation_Bill_Generate_Fail, BillTypeOfTable.GetBillName(BillType.SELFMADE_PQSENDBILL_VCHTYPE)) + (!string.IsNullOrEmpty(exceptionId) ? "异常ID：" + exceptionId : string.Empty)
                };
            }
        }

        #endregion


        #region 生产质检单生单

        /// <summary>
        /// 生产送检单生成生产质检单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public List<GenBillOutputPro> GenerateSelfMadeQCBill(GenerateSelfMadeQCBillInput input)
        {
            // Turns submission bills into QC bills grouped by workshop. Each requested bill is
            // loaded and must have IfAudit 1 or 4. Its rows are then filtered to those with
            // quantity still awaiting QC. Those rows are added to the QC DTO for the bill's
            // workshop, which is created by the first bill from that workshop. An empty request
            // returns a single entry marked Success that carries the parameter message.
            List<GenBillOutputPro> result = new List<GenBillOutputPro>();


            if (input == null || input.GenQCBillParams == null || !input.GenQCBillParams.Any())
            {
                result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Success, data = "参数不能为空" });
                return result;
            }

            var qcSaveDtoList = new List<SelfMadeQCBill_SaveDto>();
            foreach (var genItem in input.GenQCBillParams)
            {
                // LoadBill throws when the bill does not exist, which ends the whole request
                // before any QC bill is saved.
                var pqSendBill = this.LoadBill(genItem.BillnumberId, BillType.SELFMADE_PQSENDBILL_VCHTYPE);

                if (pqSendBill.IfAudit != 1 && pqSendBill.IfAudit != 4)
                {
                    result.Add(new GenBillOutputPro
                    {
                        Result = GenBillOutputStatus.Fail,
                        data = string.Format(Languages.App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotAudit, pqSendBill.BillCode)
                    });
                    continue;
                }

                // A row is kept when it is selected, or IsAllDetail is set, and its remaining
                // quantity is above zero. For example, qty 100 with QCPQReachQty 30 leaves 70 and
                // is kept. If either value is null, the difference is null, counts as 0, and the
                // row is dropped.
                pqSendBill.Details = pqSendBill.Details.Where(a => (input.IsAllDetail || genItem.Ids.Contains(a.ID)) && ((a.qty - a.QCPQReachQty) ?? 0) > 0).ToList();

                if (!pqSendBill.Details.Any())
                {
                    result.Add(new GenBillOutputPro
                    {
                        Result = GenBillOutputStatus.Fail,
                        data = string.Format(Languages.App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotGenData, pqSendBill.BillCode)
                    });
                    continue;
                }

                //按仓库生成生产质检单
                var qcSaveDtoItem = qcSaveDtoList.FirstOrDefault(a => a.WID == pqSendBill.WID);
                if (qcSaveDtoItem == null)//item为空的意思是这个仓库还没有创建生产质检单，此时需要创建
                {
                    #region 创建生产质检单
                    qcSaveDtoItem = new SelfMadeQCBill_SaveDto()
                    {
                        BillType = BillType.SELFMADE_QCBILL_VCHTYPE,
                        BillCode = this.billAppUtils.BillCodeManager.GetBillCode(new GetBillCodeEntity()
                        {
                            BillType = BillType.SELFMADE_QCBILL_VCHTYPE,
                            BillDate = DateTime.Now.ToString("yyyy-MM-dd"),
                            WFullName = pqSendBill.WFullName,
                            DFullName = pqSendBill.DFullName,
                            EFullName = pqSendBill.EFullName,
                            KFullName = "",
                            SID = pqSendBill.SID,
                            MakerName = input.UserName,
                            NeedUpdateCodeSeed = true
                        }),
                        BillDate = DateTime.Now.Date.ToString(),
                        SID = pqSendBill.SID,
                        WID = pqSendBill.WID,
                        WFullName = pqSendBill.WFullName,
                        EID = pqSendBill.EID,
                        EFullName = pqSendBill.EFullName,
                        DID = pqSendBill.DID,
                        DFullName = pqSendBill.DFullName,
                        ImportType = -888,
                        MakerName = input.UserName,
                        Comment = string.Format(Languages.App_Lang.Applocation_Bill_Generate_Comment,
                            BillTypeOfTable.GetBillName(BillType.SELFMADE_PQSENDBILL_VCHTYPE),
                            pqSendBill.BillCode,
                            pqSendBill.Details.FirstOrDefault().FullName,
                            BillTypeOfTable.GetBillName(BillType.SELFMADE_QCBILL_VCHTYPE), input.UserName),
                        Explain = "",
                        Maker = input.UserId,
                        Draft = true,
                        FromBillnumberId = pqSendBill.BillNumberID,
                        FromBillType = pqSendBill.BillType,
                        Details = new List<SelfMadeQCBillDetail_SaveDto>()
                    };
                    // When GenBillIsPass is set, the QC bill is created already audited by the
                    // requesting user at the current time.
                    if (input.GenBillIsPass)
                    {
                        qcSaveDtoItem.IfAudit = 1;
                        qcSaveDtoItem.Auditor = input.UserId;
                        qcSaveDtoItem.CheckTime = DateTime.Now;
                    }

                    qcSaveDtoList.Add(qcSaveDtoItem);
                    #endregion
                }

                #region 填充生产质检单明细
                var selfMadeQCDetails = qcSaveDtoItem.Details;

                // Row indexes continue from the details already present, so rows from several
                // submission bills stay uniquely numbered within one QC bill.
                var rowIndex = selfMadeQCDetails.Count;

                selfMadeQCDetails.AddRange(pqSendBill.Details.Select(a => new SelfMadeQCBillDetail_SaveDto
                {
                    Draft = true,

                    PID = a.PID,
                    BillType = BillType.SELFMADE_QCBILL_VCHTYPE,
                                                      
                    UserCode = a.UserCode,
                    FullName = a.FullName,
                    PQType = a.PQType,
                   
                    PQReachQty = ((a.qty - a.QCPQReachQty) ?? 0).ToQty(),
                    Qty = a.PQType == 1 ? ((a.qty - a.QCPQReachQty) ?? 0) : (((a.qty - a.QCPQReachQty) ?? 0) * a.PQRatio / 100).ToQty(),

                    FloatUID = a.FloatUID,
                    FloatUnitRate = a.floatunitrate,
                    FloatUnitMsg = a.FloatUnitMsg,

                    PQReachFloatUnitRate = a.floatunitrate,
                    PQReachFloatQty = ((a.floatqty - a.QCPQReachFloatQty) ?? 0).ToQty(),
                    FloatQty = a.PQType == 1 ? ((a.floatqty - a.QCPQReachFloatQty) ?? 0) : (((a.floatqty - a.QCPQReachFloatQty) ?? 0) * a.PQRatio / 100).ToQty(),

                    QCFloatUID = a.FloatUID,
                    QCFloatUnitRate = a.floatunitrate,
                    QCFloatUnitMsg = a.FloatUnitMsg,

                    QualifiedQty = a.PQType == 1 ? ((a.qty - a.QCPQReachQty) ?? 0) : (((a.qty - a.QCPQReachQty) ?? 0) * a.PQRatio / 100).ToQty(),
                    QualifiedFloatQty = a.PQType == 1 ? ((a.floatqty - a.QCPQReachFloatQty) ?? 0) : (((a.floatqty - a.QCPQReachFloatQty) ?? 0) * a.PQRatio / 100).ToQty(),

                    //处理上推下推相关数据
                    FromBillNumberID = pqSendBill.BillNumberID,
                    FromBillType = pqSendBill.BillType,
                    FromBillID = a.ID,
                    TaskBillNumberID = a.TaskBillNumberID,
                    TaskBillType = a.TaskBillType,
                    TaskBillID = a.TaskBillID,
                    RelativeRowID = RandomStringGenerator.GenerateRandomString(10, a.FromBillID + (int)DateTime.Now.Ticks),
                    Remarks = a.Remarks,
                    __RowIndex = rowIndex++
                }));
               
          
                #endregion
            }

            try
            {
                // Only QC DTOs that hold details are saved, with the requesting user id and the
                // GenPQSendToQC operation type. Failed or skipped entries added earlier stay in
                // the result ahead of these.
                var genResult = qcService.GenerateBill(
                    qcSaveDtoList.Where(a => a.Details.Any()).ToList(),
                    input.UserId,
                    BillOperationLog.BillOperationType.GenPQSendToQC);

                // The metadata is read as a list of generated bill codes, and each code becomes a
                // Success entry. If there is no list, or it is empty, one Fail entry with the
                // result message is added instead.
                var billCodeInfo = genResult.MetaData as List<string>;
                if (billCodeInfo != null && billCodeInfo.Count > 0)
                {
                    result.AddRange(billCodeInfo.Select(a => new GenBillOutputPro
                    {
                        IsOk = true,
                        Result = GenBillOutputStatus.Success,
                        data = string.Format(Languages.App_Lang.Applocation_Bill_Generate_Success, BillTypeOfTable.GetBillName(BillType.SELFMADE_QCBILL_VCHTYPE), a)
                    }));
                }
                else
                {
                    result.Add(new GenBillOutputPro
                    {
                        Result = GenBillOutputStatus.Fail,
                        data = genResult.Message
                    });
                }

                return result;
            }
            catch (Exception ex)
            {
                // Exceptions from QC generation are logged. The failure message carries the
                // exception id when the logger returns one.
                var exceptionId = Logger.Error("生成生产质检单失败!", ex);

                result.Add(new GenBillOutputPro
                {
                    Result = GenBillOutputStatus.Fail,
                    data = string.Format(Languages.App_Lang.Applocation_Bill_Generate_Fail, BillTypeOfTable.GetBillName(BillType.SELFMADE_QCBILL_VCHTYPE)) + (!string.IsNullOrEmpty(exceptionId) ? "异常ID：" + exceptionId : string.Empty)
                });
            }


            return result;
        }
        #endregion


        #region 生产送检单
        /// <summary>
        /// Loads the selectable dispatch rows through a stored procedure and groups them into
        /// bills. The procedure receives the operator, the bill type, the comma-joined bill
        /// numbers, and a table parameter of BillNumberId, ID and ShowOrder rows. ShowOrder keeps
        /// the user's selection order. GenType 0 makes one group per source bill. Otherwise rows
        /// are grouped by the chosen workshop, employee and department keys.
        /// </summary>
        private ILookup<string, SelfMadeDispatchBillIndex_LoadBillDto> GetGenSelfMadePQSendBillOutputIookup(GenSelfMadePQSendBillInput input)
        {
            IEnumerable<SelfMadeDispatchBillIndex_LoadBillDto> loadDto;

            #region 
            using (var dbcontext = dbFactory.Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@OperatorId", SessionManager.EID);
                parameters.Add("@BillType", input.BillType);
                parameters.Add("@BillNumberIds", string.Join(",", input.Details.Select(s => s.BillNumberID)));
                var columns = new[] { "BillNumberId", "ID", "ShowOrder" };

                var table = new DataTable();
                foreach (var column in columns)
                {
                    table.Columns.Add(column);
                }

                // ShowOrder is the position of the row in input.Details, starting at 0.
                int index = 0;
                foreach (var item in input.Details)
                {
                    var row = table.NewRow();
                    row["BillNumberId"] = item.BillNumberID;
                    row["ID"] = item.ID;
                    row["showOrder"] = index;
                    index++;
                    table.Rows.Add(row);
                }
                parameters.Add("@transferInfo", table);

                loadDto = dbcontext.Query<SelfMadeDispatchBillIndex_LoadBillDto>("Web_SelfMade_Dispatch_GenLoad", parameters, commandType: CommandType.StoredProcedure, commandTimeout: 1200);

            }

            #endregion

            if (input.GenType == 0)
            {
                return loadDto.ToLookup(s =>
                {
                    // For example, bill number 15 of a given type gives the key "15_" followed by
                    // that type, so each source bill forms its own group.
                    return string.Format("{0}_{1}", s.BillNumberID, s.BillType);
                });
            }
            var keys = GetGroupKey(input.GenScope);//确定组合关系的键值
            return loadDto.ToLookup(s =>
            {
                // Key parts are always added in the order workshop, employee, department, whatever
                // order GenScope listed them in. For example, keys wid and did with WID 5 and DID
                // 12 give "5_12".
                var p = new List<int>(keys.Length);
                if (keys.Contains("wid")) p.Add(s.WID);
                if (keys.Contains("eid")) p.Add(s.EID);
                if (keys.Contains("did")) p.Add(s.DID);
                return string.Join("_", p);
            });
        }

        /// <summary>
        /// Maps each comma-separated scope code to a key name: "0" to wid, "1" to eid, and any
        /// other value to did. For example, "1,0" gives ["eid", "wid"]. genScope must not be null,
        /// because Split is called on it.
        /// </summary>
        private string[] GetGroupKey(string genScope)
        {
            string[] genScopeArr = genScope.Split(',');
            string[] result = new string[genScopeArr.Length];

            foreach (var item in genScopeArr)
            {
                string temp = string.Empty;
                switch (item)
                {
                    case "0":
                        temp = "wid";
                        break;
                    case "1":
                        temp = "eid";
                        break;
                    default:
                        temp = "did";
                        break;
                }
                result[genScopeArr.IndexOf(item)] = temp;
            }
            return result;
        }

        #endregion

        /// <summary>
        /// 检查任务单生产送检明细行是否满足生产质检单生单要求
        /// </summary>
        /// <param name="checkIdStrs"></param>
        /// <returns></returns>
        public List<long> CheckGenQCBill(string checkIdStrs)
        {
            // Parses a comma-separated id list as longs and returns the submission detail ids
            // among them whose IsQCDone is 0. For example, "3,7,9" with row 7 already done returns
            // 3 and 9. A null or empty string returns an empty list without querying, and a
            // non-numeric part makes Convert.ToInt64 throw.
            var result = new List<long>();
            if (!string.IsNullOrEmpty(checkIdStrs))
            {
                var checkIds = checkIdStrs.Split(',').Select(a => Convert.ToInt64(a)).ToList();
                using (var dbcontext = IocManager.Resolve<IDbContextFactory>().Create())
                {
                    result = dbcontext.Queryable<Bill_SelfMadePQSendBillDetailEntity>().Where(a => checkIds.Contains(a.ID) && a.IsQCDone == 0).Select(a => a.ID).ToList();
                }
            }
            return result;
        }

    }
}
