/*
 * Builds, saves, audits and loads subcontract send-for-inspection bills, and turns them into
 * subcontract quality-check bills. Save and GenerateBill both run PrepareData on the incoming DTOs
 * before mapping them to entity DTOs and handing them to the domain service. Save wraps the domain
 * save, custom columns, attachments and code seed in one transaction. Three loaders fill a bill
 * from stored procedures and then bind custom-column values through
 * QueryBillUserDefineDataProvider: LoadBill for a saved draft, LoadTaskBill and
 * LoadSubcontractTaskBill for a new bill built from task orders. GenerateSubcontractQCBill reuses
 * LoadBill and merges send bills by supplier into quality-check bills saved through qcService.
 */
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using Galbenia;
using Galbenia.Web.Script;
using Galbenia.Dependency;
using Galbenia.AutoMappers;
using JalviTec.ORM;
using TelriDor;
using TelriDor.Web.Core.Dogs;
using TelriDor.Repository.Entitys;
using TelriDor.Repository.Entitys.Bas;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.Caches;
using TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractPQSend;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Manufacture.Core.Application.SubcontractTask;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using System.ComponentModel.DataAnnotations;
using System.Data.Common;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill;
using TelriDor.Web.Languages;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQC;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend
{
    /// <summary>
    /// The service is registered under the same text as the BillType member used for send bills
    /// throughout this class.
    /// </summary>
    [IocServiceNamed("SUBCONTRACT_PQSENDBILL_VCHTYPE")]
    public class SubcontractPQSendBillAppService : BillBaseAppProvider, ISubcontractPQSendBillAppService
    {
        /// <summary>
        /// Handles persistence for Save, ReverseAudit and the batch GenerateSave. The first two
        /// calls receive the open database context and transaction from this class.
        /// </summary>
        protected readonly ISubcontractPQSendDomainService domainService;
        /// <summary>
        /// Built in the constructor from the logger, the define manager, dbFactory and the session.
        /// It supplies the default stock type, bill codes, custom-column saves, attachment saves
        /// and the maker-name lookup.
        /// </summary>
        protected BillAppUtils billAppUtils;
        protected IDogsAppService dogService;
        protected IPublicAppService appService;
        /// <summary>
        /// Receives the quality-check bills assembled in GenerateSubcontractQCBill and saves them
        /// as one batch.
        /// </summary>
        protected ISubcontractQCBillAppService qcService;

        private readonly IGalbeniaObjectMapper mapper;
        /// <summary>
        /// Opens the database context for Save, LoadTaskBill, LoadBill and LoadSubcontractTaskBill.
        /// ReverseAudit uses Configuration.DBFactory directly, and CheckGenQCBill resolves its own
        /// factory.
        /// </summary>
        public IDbContextFactory dbFactory { get; set; }

        public SubcontractPQSendBillAppService(IBillAppConfiguration configuration, ICacheDefineManager defineManager, 
            ISubcontractPQSendDomainService domainService, IGalbeniaObjectMapper objectMapper, ISubcontractQCBillAppService qcService) : base(configuration)
        {
            // Must be assigned before billAppUtils is constructed two lines below, because that
            // constructor receives the factory.
            dbFactory = Configuration.DBFactory;
            this.domainService = domainService;
            billAppUtils = new BillAppUtils(Logger, defineManager, dbFactory, session);
            // Resolved from the container rather than injected. Only GenSubcontractPQSendBill uses
            // it, for the new header and the bill code.
            appService = IocManager.Resolve<IPublicAppService>();
            mapper = objectMapper;
            this.qcService = qcService;
        }

        #region 单据基础操作方法 action
        /// <summary>
        /// Returns an unsaved bill carrying the caller's bill number and type. InitLoadBillDto then
        /// adds maker, date, stock type, code, grid type and draft state.
        /// </summary>
        public SubcontractPQSendBillOutput NewBill(LoadBillBaseDto obj)
        {
            billAppUtils.GetDefaultStype();

            var output = new SubcontractPQSendBillOutput()
            {
                BillNumberID = obj.BillNumberID,
                BillType = obj.BillType.ToBillType(),
            };

            InitLoadBillDto(output);
            return output;
        }
        /// <summary>
        /// Fills the header of a new bill from the session and user settings, then requests a bill
        /// code from those values. The code request reads BillType, BillNumberID, BillDate and SID,
        /// so they must be set first.
        /// </summary>
        private void InitLoadBillDto(SubcontractPQSendBillOutput newDto, bool isGen = false)
        {
            var myName = session.UserName();
            newDto.Maker = session.UserId;
            newDto.MakerName = myName;
            // The date is set now because the code request further down reads it.
            newDto.BillDate = DateTime.Now.FormatCN();
            var defaultStype = billAppUtils.GetDefaultStype();
            newDto.SID = defaultStype.SID;
            newDto.SFullName = defaultStype.SFullname;

            #region 新增，生成时单据编号
            GetBillCodeEntity obj = new GetBillCodeEntity();
            obj.BillType = newDto.BillType;
            obj.BillNumberID = newDto.BillNumberID;
            obj.BillDate = newDto.BillDate;
            obj.SID = newDto.SID;
            // NewBill does not set a supplier, so on that path the request carries whatever
            // DealBName the DTO holds by default.
            obj.DealBFullName = newDto.DealBName;
            // Users who may not edit the employee get their own name and department on the code
            // request. For generated bills the bill's own values override these.
            if (!userConfig.BillEditEmployee && !session.IsAdmin())
            {
                obj.EFullName = myName;
                obj.DFullName = UserInfoSetting.DepartmentName;
            }
            if (isGen)
            {
                obj.EFullName = newDto.EFullName;
                obj.DFullName = newDto.DFullName;
            }
            // The maker name is sent whether or not the employee override above applied.
            obj.MakerName = myName;
            // The code is assigned when the bill is created. Save later stores a code seed,
            // depending on BillCodeCreateTime.
            newDto.BillCode = billAppUtils.BillCodeManager.GetBillCode(obj);
            #endregion

            #region 批量编辑
            // Carries the user's grid mode to the client for batch editing of rows.
            newDto.GridType = userConfig.Gridtype;
            #endregion

            #region 保存状态
            newDto.Draft = 1;
            #endregion
        }


        /// <summary>
        /// Order of steps: null check, PrepareData on the input, mapping, then one transaction for
        /// validation, domain save, custom columns, attachments and code seed. Any exception rolls
        /// back and is rethrown to the caller.
        /// </summary>
        public BillResultOutput Save(SubcontractPQSendBill_SaveDto input)
        {
            if (input == null)
            {
                return BillResultOutput.Failed("数据不能为空");
            }
            // Must run before mapping. It changes TotalQty, MakerName, Comment and the audit
            // fields on the input, and the mapper copies those into the entity DTO.
            this.PrepareData(input);
            //实体化
            var bill = mapper.Map<Bill_SubcontractPQSendBillEntityDto>(input);
            using (var db = dbFactory.Create())
            {
                db.BeginTransaction();
                try
                {
                    // Validation runs inside the transaction, so a validation exception rolls back
                    // the whole save.
                    var commonValidator = new SubcontractPQSendSaveValidator(db, input);
                    commonValidator.Execute();
                    // Carries the open context, the mapped bill and the current user id into the
                    // domain save.
                    var domainHandler = new DomainEntityContext<Bill_SubcontractPQSendBillEntityDto>(db, bill, session.UserId);
                    //保存
                    var handleResult = domainService.Save(domainHandler);

                    #region 自定义栏目保存

                    // Custom columns are keyed by the BillNumberid returned from the domain save.
                    // For a new bill this is the newly assigned number, not the input's.
                    billAppUtils.BillUserDefineManager.CustomColumnsSave(handleResult.BillNumberid, bill.BillType, bill.UserDefineIndex, bill.UserDefineDetail, db);

                    #endregion 自定义栏目保存
                    #region 送检成品附件保存
                    // Attachments are linked to the bill type and saved bill number. The context
                    // is created with user id 0.
                    var att = new SaveAnnexEntity();
                    att.BillType = input.BillType.ToInt();
                    att.BillNumberID = handleResult.BillNumberid;
                    att.Annexids = input.FileIDList;
                    billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(db, att, 0));
                    #endregion 送检成品附件保存

                    // The code seed is stored only when BillCodeCreateTime is 0 or 2. It is
                    // written inside the same transaction as the bill.
                    if (Array.IndexOf(new int[] { 0, 2 }, userConfig.BillCodeCreateTime) >= 0)
                    {
                        // The seed entity takes the open context, so the seed write shares the
                        // bill's transaction.
                        SaveSeedEntity seed = new SaveSeedEntity(db);
                        seed.BillCode = input.BillCode;
                        seed.BillDate = input.BillDate;
                        seed.BillNumberID = handleResult.BillNumberid;
                        seed.BillType = input.BillType;
                        billAppUtils.BillCodeManager.SaveSeed(seed);
                    }
                    // The commit happens before the null check. A null domain result still leaves
                    // the custom columns, attachments and seed committed.
                    db.Commit();
                    if (handleResult != null)
                    {
                        return new BillResultOutput(handleResult);
                    }
                    Logger.Error("单据保存失败，handleResult IS NULL ");
                    return BillResultOutput.Failed("单据保存失败！");
                }
                catch (BillHandleResultException ex)
                {
                    // Both catch blocks roll back and rethrow the same exception. Callers see
                    // validation and domain failures as exceptions, not as a failed
                    // BillResultOutput.
                    db.Rollback();
                    throw ex;
                }
                catch (Exception ex)
                {
                    db.Rollback();
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Loads the bill header by number and type, refuses unaudited bills, checks that the
        /// tenant account is active, then logs and reverse-audits inside a transaction. Failures
        /// after the lookup come back as a ResultOutput, not as an exception.
        /// </summary>
        public ResultOutput ReverseAudit(long billnumberId, BillType billType)
        {
            // The operator id is read from the session once and passed to the domain reverse
            // audit.
            int operateEid = SessionManager.EID;
            ResultOutput resultOutput = new ResultOutput();
            using (var db = base.Configuration.DBFactory.Create())
            {
                var entity = db.Queryable<Bill_SubcontractPQIndexEntity>().First(a => a.BillNumberId == billnumberId && a.BillType == billType.ToInt());
                // First throws if no matching bill exists. A bill with IfAudit 0 returns a failure
                // message before any transaction is opened.
                if (entity.IfAudit == 0)
                {
                    resultOutput.Code = "FAILURE";
                    resultOutput.Msg = string.Format("单据编号【{0}】状态为未审核，无需反审核", entity.BillCode);
                    return resultOutput;
                }
                try
                {
                    var commonvalidator = new CommonDomainValidator(db);
                    // The account check runs before the transaction starts, so a failure here
                    // still reaches the Rollback in the catch blocks.
                    commonvalidator.CheckAccountActived(session.TenantId);
                    //租户，开启事务
                    db.BeginTransaction();
                    // The operation log is written before the reverse audit runs, inside the
                    // transaction.
                    writeBillLogs(BillOperationType.ReverseAudit, entity);
                    //反审核
                    var handleResult = domainService.ReverseAudit(db, billnumberId, billType, entity.BillCode, operateEid);
                    // An error result from the domain is returned as-is after rolling back, not
                    // thrown.
                    if (handleResult.IsError())
                    {
                        db.Rollback();
                        // The domain's own error result is handed back to the caller unchanged.
                        return handleResult;
                    }
                    // Commits the log entry and the reverse audit together.
                    db.Commit();
                    return handleResult;
                }
                catch (BillHandleResultException ex)
                {
                    // Messages from BillHandleResultException go back to the caller as they are,
                    // without logging.
                    db.Rollback();
                    resultOutput.Error(ex.Message);
                    return resultOutput;
                }
                catch (Exception ex)
                {
                    // Formatting the exception itself puts its full text, including the stack
                    // trace, into both the log and the returned message.
                    string msg = string.Format("单据【{0}】反审核失败,失败原因：{1}", entity.BillCode, ex);
                    Logger.Error(msg);
                    db.Rollback();
                    resultOutput.Error(msg);
                    return resultOutput;
                }
            }

        }
        /// <summary>
        /// Shared by Save and GenerateBill. It changes the input in place, so the mapper downstream
        /// sees the recalculated values. Example: rows with Qty 3 and 4 give TotalQty 7.
        /// </summary>
        private void PrepareData(SubcontractPQSendBill_SaveDto input)
        {
            // The header total is always recomputed from the detail quantities, so any client-sent
            // total is ignored.
            input.TotalQty = input.Details.Sum(a => a.Qty);

            // Details[0] is read on the next step, so PrepareData needs at least one detail row.
            // An empty list throws there, even though Sum over it gives 0.
            DealChecke(input);

            //自动生成摘要
            input.Comment = AutoCreateComment(input.Comment, input.DealBName, input.Details[0].FullName, input.EFullName);

            //未保存清除审核以及状态信息
            if (string.IsNullOrEmpty(input.BillCode))
            {
                // A bill without a code has never been saved, so audit state sent with it, IfAudit
                // 1 or 4, is reset to unaudited.
                if (input.IfAudit == 1 || input.IfAudit == 4)
                {
                    // Audit flag, auditor and check time are cleared together, so an unsaved bill
                    // carries no partial audit state.
                    input.IfAudit = 0; input.Auditor = 0; input.CheckTime = null;
                }
            }
        }

        /// <summary>
        /// With supplier A, product B and employee C, the generated summary is 从【A】送检【B】等：C. The
        /// single-argument string.Format returns the concatenated text unchanged.
        /// </summary>
        private string AutoCreateComment(string comment, string dealbname, string fullname, string efullname)
        {
            // A non-empty comment is always kept. An empty one gets a generated summary only when
            // AutoCreateResume is on, and is empty otherwise.
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("{0}", "从【" + dealbname + "】送检【" + fullname + "】等：" + efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }
        /// <summary>
        /// Only new bills, BillNumberID 0 or below, get their maker name refreshed. Existing bills
        /// keep the MakerName the client sent.
        /// </summary>
        private void DealChecke(SubcontractPQSendBill_SaveDto input)
        {
            //新单
            if (input.BillNumberID <= 0)
            {
                string Name = string.Empty;
                // Name starts empty and whatever FetchCheckeId leaves in it becomes MakerName, so
                // the looked-up name replaces the client's.
                billAppUtils.FetchCheckeId(input.Maker, ref Name);
                input.MakerName = Name;
            }
            else
            {
                //编辑单据时不再维护制单人和制单日期
            }
        }

        /// <summary>
        /// Collects the bill's identity, supplier, employee, department, operation type, operator
        /// and client IP into a HashObject, then passes it to LogWrite.BillOperation. The draft
        /// flag is always written as true here.
        /// </summary>
        private void writeBillLogs(BillOperationType type, Bill_SubcontractPQIndexEntity entity)
        {
            HashObject hashObject = new HashObject();
            hashObject.Add("billnumberid", entity.BillNumberId);
            hashObject.Add("billtype", entity.BillType);
            hashObject.Add("billcode", entity.BillCode);
            hashObject.Add("billdate", entity.BillDate);
            hashObject.Add("dealbid", entity.DealBID);
            hashObject.Add("eid", entity.EID);
            hashObject.Add("did", entity.DID);
            hashObject.Add("operationtype", type);
            hashObject.Add("operateeid", SessionManager.EID);
            hashObject.Add("draft", true);
            hashObject.Add("ip", BillOperationLogHandler.GetIP());
            LogWrite.BillOperation(hashObject);
        }
        /// <summary>
        /// Batch path used for generated bills. This method opens no transaction; GenerateSave in
        /// the domain service handles persistence. Every failure is returned as an error result,
        /// not thrown.
        /// </summary>
        [IgnoreValidation]
        public BillBatchHandleResult GenerateBill(List<SubcontractPQSendBill_SaveDto> inputs, int eid, BillOperationType billOperationType)
        {
            if (inputs == null)
            {
                return new BillBatchHandleResult()
                {
                    State = BillHandleState.Error,
                    Message = "参数不能为空",
                };
            }
            // A null list and an empty list are rejected with different messages.
            var hasData = inputs.Any();
            if (!hasData)
            {
                return new BillBatchHandleResult()
                {
                    State = BillHandleState.Error,
                    Message = "数据不能为空"
                };
            }
            try
            {
                foreach (var input in inputs)
                {
                    this.PrepareData(input);
                }
                // Every input is prepared before mapping, so a failure in any one input stops the
                // whole batch.
                var bills = mapper.Map<List<Bill_SubcontractPQSendBillEntityDto>>(inputs);

                // The caller's employee id and operation type are passed through to the domain
                // batch save.
                return domainService.GenerateSave(bills, eid, billOperationType);
            }
            catch (BillHandleResultException ex)
            {
                // The localized generation-failed text is followed directly by the domain's own
                // handle-result message.
                return new BillBatchHandleResult()
                {
                    State = BillHandleState.Error,
                    Message = string.Format(App_Lang.Applocation_Bill_Generate_Fail, BillTypeOfTable.GetBillName(BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE)) + ex.HandleResult.Message
                };
            }
            catch (Exception ex)
            {
                // Logger.Error returns a trace id, which is appended to the message only when it
                // is not empty.
                string traceid = Logger.Error("生成委外送检单失败!", ex);
                return new BillBatchHandleResult()
                {
                    State = BillHandleState.Error,
                    Message = string.Format(App_Lang.Applocation_Bill_Generate_Fail, BillTypeOfTable.GetBillName(BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE)) + (string.IsNullOrEmpty(traceid) ? string.Empty : "异常ID：" + traceid)
                };
            }
        }

        /// <summary>
        /// Builds an unsaved send bill from one or more subcontract task orders. The header comes
        /// from the first order id, joined to employee, department and supplier. Rows come from a
        /// stored procedure given the full id list and the product detail ids. Custom columns are
        /// then bound from the source order.
        /// </summary>
        public SubcontractPQSendBillOutput LoadTaskBill(string billnumberID, string ProductDetailID)
        {
            using (var db = dbFactory.Create())
            {
                try
                {
                    // The detail stored procedure is called with db.Transaction, so it runs inside
                    // this transaction.
                    db.BeginTransaction();
                    SubcontractPQSendBillOutput output = new SubcontractPQSendBillOutput();
                    // Only the first comma-separated id is used for the header, but the full list
                    // goes to the stored procedure. An empty first entry makes Convert.ToInt32
                    // throw before the check on the next line.
                    int firstBillnumberid = Convert.ToInt32(billnumberID.Split(',')[0]);
                    if (billnumberID.Split(',')[0] != "")
                    {
                        // These are inner joins, so a task order whose employee, department or
                        // supplier row is missing produces no header.
                        output = db.Queryable<Bill_SubcontractOrderIndexEntity>().InnerJoin<EmployeeEntity>((a, b) => a.EID == b.EID).InnerJoin<DtypeEntity>((a, b, c) => a.DID == c.DID).InnerJoin<BtypeEntity>((a, b, c, d) => a.DealBID == d.BID).
                         Where(a => a.BillNumberID == firstBillnumberid && a.BillType == (int)BillType.SUBCONTRACT_TASKBILL_VCHTYPE).Select((a, b, c, d) => new SubcontractPQSendBillOutput()
                         {
                             BillType = (BillType)a.BillType,
                             EID = a.EID,
                             EFullName = b.FullName,
                             DID = a.DID,
                             DFullName = c.FullName,
                             BillNumberID = a.BillNumberID,
                             DealBID = a.DealBID,
                             DealBName = d.FullName
                         }).First();
                        if (output == null)
                        {
                            throw new FatalException("单据不存在！");
                        }
                        SqlDbParameters parameters = new SqlDbParameters();
                        // Both parameters are passed as the raw comma-separated strings the caller
                        // supplied.
                        parameters.Add("@BillNumberID", billnumberID);
                        parameters.Add("@ProductDetailID", ProductDetailID);

                        var details = db.Query<SubcontractPQBillDetail>("Gp_LoadUpBill_ProductTaskBillDetail_PQSEND_SUBCONTRACT", parameters, db.Transaction, true, null, CommandType.StoredProcedure).ToList();

                        // A task order with no rows left to send raises the localized not-needed
                        // message, which the catch rethrows.
                        if (details == null || details.Count <= 0)
                        {
                            throw new Exception(App_Lang.Applocation_Bill_Generate_OrderToBuyPQ_NotNeed);
                        }
                        output.Details = details;
                        //表头自定义栏目赋值，源单含有相关自定义栏目，可传递赋值
                        var qryUDProvider = new QueryBillUserDefineDataProvider();
                        if (billnumberID != "")
                        {
                            // At this point output still holds the source task order's number and
                            // type, so the header custom columns are read from the task order.
                            qryUDProvider.UserDefineIndexDataBind(new QueryBillSelectorIndexDto
                            {
                                BillNumberId = output.BillNumberID,
                                BillType = output.BillType,
                                DId = output.DID,
                                EId = output.EID
                            }, output);
                        }

                        //表体的自定义栏目根据模板获得，表体自定义及表体行号从源单表体获取，没有赋值为0
                        var qryUdDetailDto = new QueryBillUserDefineDetailsDto();
                        //这里不能赋值为源单的编号，要不然会捞到源单的自定义数据
                        qryUdDetailDto.BillNumberId = 0;
                        // This always holds here, because an empty detail list already threw
                        // above.
                        if (output.Details.Count > 0)
                        {
                            qryUdDetailDto.BillType = output.BillType;
                            // The lookup uses the source row ids (FromBillID), so the
                            // custom-column values come from the task order rows.
                            qryUdDetailDto.Ids = output.Details.Select(x => x.FromBillID).ToList();
                            IList<BillUserDefineEntity> getDetails = qryUDProvider.GetDetailsData(qryUdDetailDto);
                            output.Details.ForEach(item =>
                            {
                                //取源单相关数据
                                item.InOrOut = 0;
                                // The binder matches by source row id, so the source ids are set
                                // just for the binding and then cleared. ID 0 and BillNumberID -1
                                // mark the rows as unsaved.
                                item.ID = item.FromBillID;
                                item.BillNumberID = item.FromBillNumberID;
                                //重装数据
                                qryUDProvider.SetUserDefineDetailsDataBinder<SubcontractPQBillDetail>(getDetails, item);

                                //清除源单编号源单行号赋值
                                item.ID = 0;
                                item.BillNumberID = -1;
                            });
                        }
                        // The output is turned into an unsaved send bill. The source bill's number
                        // and type were only needed for the lookups above.
                        output.BillNumberID = -1;
                        output.BillType = BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE;

                        db.Commit();
                    }
                    return output;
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
        /// Loads a saved send bill for display. The header comes from the draft query procedure; if
        /// no row is found, a MessageException is thrown. Rows come from the detail procedure.
        /// Header and row custom columns are then bound using this bill's own number and type.
        /// </summary>
        public SubcontractPQSendBillOutput LoadBill(long billNumberID, BillType billtype)
        {
            using (var db = dbFactory.Create())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@billNumberID", billNumberID);

                // The header query passes BillType, but the detail query on the next call receives
                // only the bill number.
                SubcontractPQSendBillOutput output = db.Query<SubcontractPQSendBillOutput>("[Web_Stat_SubcontractPQIndexDraftQuery]", new { billNumberID = billNumberID, BillType = billtype }, null, true, null, CommandType.StoredProcedure).FirstOrDefault();

                if (output == null)
                {
                    throw new MessageException("单据不存在");
                }

                // This call runs with no transaction, like the header query above.
                var details = db.Query<SubcontractPQBillDetail>("[Web_Stat_SubcontractPQSendBillDetailDraftQuery]", new { billNumberID = billNumberID}, null, true, null, CommandType.StoredProcedure).ToList();

                output.Details = details;

                var qryUDProvider = new QueryBillUserDefineDataProvider();
                qryUDProvider.UserDefineIndexDataBind(new QueryBillSelectorIndexDto
                {
                    BillNumberId = output.BillNumberID,
                    BillType = output.BillType,
                    DId = output.DID,
                    EId = output.EID
                }, output);

                var qryUdDetailDto = new QueryBillUserDefineDetailsDto();

                // Unlike the generation paths, the bill's own number is used here, because the
                // rows already belong to this bill.
                qryUdDetailDto.BillNumberId = output.BillNumberID;
                qryUdDetailDto.BillType = output.BillType;

                IList<BillUserDefineEntity> getDetails = qryUDProvider.GetDetailsData(qryUdDetailDto);

                if (output.Details.Count > 0)
                {
                    // Rows keep their own IDs, so the binder matches them directly. The extra
                    // argument 0 differs from the generation paths, which set source ids first.
                    output.Details.ForEach(item =>
                    {
                        item.InOrOut = 0;
                        //重装数据
                        qryUDProvider.SetUserDefineDetailsDataBinder<SubcontractPQBillDetail>(getDetails, item, 0);
                    });
                }

                return output;
            }
        }
        #endregion

        /// <summary>
        /// 生成委外送检单
        /// </summary>
        /// <param name="billnumberID">源单编号</param>
        /// <returns></returns>
        public SubcontractPQSendBillOutput GenSubcontractPQSendBill(long billnumberID)
        {
            // The header supplies the new bill's number and date, and the code is then requested
            // for the generated content with that date.
            BillHeaderDto header = appService.NewBill(BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE);
            // The new header supplies the new bill's number, type, date, maker and stock type.
            var output = LoadSubcontractTaskBill(billnumberID, header);
            // The bill code request starts from the generated bill's fields. Type, date and
            // supplier name are then overridden below.
            var obj = AutoMapperExtension.MapTo<SubcontractPQSendBillOutput, BillCodeDto>(output);
            obj.BillType = BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE;
            obj.BillDate = header.BillDate;
            obj.DealBFullName = output.DealBName;
            // The code comes from appService, not from billAppUtils, which is what NewBill uses.
            output.BillCode = appService.GetBillCode(obj);
            return output;
        }
        /// <summary>
        /// Loads one subcontract task order, refuses it when it is missing, unaudited, stopped or
        /// fully inspected, and keeps only qualifying product lines. It then builds the header from
        /// the new header plus the task order, binds header custom columns, loads rows with the
        /// same procedure as LoadTaskBill, and binds row custom columns.
        /// </summary>
        private SubcontractPQSendBillOutput LoadSubcontractTaskBill(long billnumberID, BillHeaderDto header)
        {
            try
            {
                SubcontractTaskOrderIndex_LoadBillDto output = null;
                LoadBillInputDto inputDto = new LoadBillInputDto()
                {
                    BillNumberID = billnumberID,
                    BillType = BillType.SUBCONTRACT_TASKBILL_VCHTYPE
                };
                // The task service is resolved on each call. It returns the order together with
                // its product lines.
                output = IocManager.Resolve<ISubcontractTaskAppService>().LoadBill(inputDto);
                // Generation is refused unless the task order exists, is audited, is not stopped,
                // and is not already fully inspected.
                if (output.BillNumberID <= 0)
                {
                    throw new Exception("单据不存在，生单失败!");
                }
                if (!output.IfAudit)
                {
                    throw new Exception("单据未审核，生单失败!");
                }
                if (output.IsStop)
                {
                    throw new Exception("任务单已中止，生单失败!");
                }
                if (output.IsPQDone)
                {
                    throw new Exception("任务单已完成送检，生单失败!");
                }
                // A product line qualifies only if it is not stopped, not fully inspected, and has
                // PQType 1 or 2. The supplier is taken from the first such line.
                var products = output.Products.Where(a => !a.IsStop && !a.IsPQDone && (a.PQType == 1 || a.PQType == 2));//产品
                // idsp is lazy. Count() enumerates the filter here, and string.Join further down
                // enumerates it again.
                var idsp = products.Select(a => a.ID);//产品明细id
                if (idsp.Count() <= 0)
                {
                    throw new Exception("无可生成送检单数据，生单失败!");
                }

                var pqSendBill = new SubcontractPQSendBillOutput();
                //表头
                pqSendBill.BillDate = header.BillDate;
                pqSendBill.BillType = header.BillType;
                pqSendBill.BillNumberID = header.BillNumberId;
                pqSendBill.Maker = header.Maker;
                pqSendBill.MakerName = header.MakerName;
                // ImportType -888 is the same marker set on quality-check bills generated later in
                // this class.
                pqSendBill.ImportType = -888;
                pqSendBill.SID = header.SID;
                pqSendBill.SFullName = header.SFullName;
                pqSendBill.EID = output.EID;
                pqSendBill.EFullName = output.EFullName;
                pqSendBill.DID = output.DID;
                pqSendBill.DFullName = output.DFullName;
                pqSendBill.Explain = output.Explain;//说明
                // FirstOrDefault cannot be null here, because the count check above guarantees at
                // least one qualifying product.
                pqSendBill.DealBID = products.FirstOrDefault().DealBID;//供应商
                pqSendBill.DealBName = products.FirstOrDefault().DealBName;//供应商

                //表头自定义赋值
                var qryUDProvider = new QueryBillUserDefineDataProvider();
                // The header custom columns are read from the task order, since output holds the
                // task order's number and type.
                qryUDProvider.UserDefineIndexDataBind(new QueryBillSelectorIndexDto
                {
                    BillNumberId = output.BillNumberID,
                    BillType = output.BillType,
                    DId = output.DID,
                    EId = output.EID
                }, pqSendBill);

                //表体
                var ids = string.Join(",", idsp);//产品明细id,关联key

                // The single bill number is passed as a string, the same form LoadTaskBill passes
                // its comma-separated list in.
                string billnumberId = output.BillNumberID.ToString();
                using (var db = dbFactory.Create())
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@BillNumberID", billnumberId);
                    parameters.Add("@ProductDetailID", ids);

                    var details = db.Query<SubcontractPQBillDetail>("Gp_LoadUpBill_ProductTaskBillDetail_PQSEND_SUBCONTRACT", parameters, db.Transaction, true, null, CommandType.StoredProcedure).ToList();
                    pqSendBill.Details = details;
                }

                //表体自定义赋值
                var qryUdDetailDto = new QueryBillUserDefineDetailsDto();
                // Starts from the product detail ids. For example, ids 5,6 and rows with
                // TaskBillID 7 and 8 give 5,6,7,8.
                string TaskProductDetailID = ids;
                // As in LoadTaskBill, bill number 0 keeps the lookup from matching values saved
                // under a real bill.
                qryUdDetailDto.BillNumberId = 0;
                qryUdDetailDto.BillType = output.BillType;
                if (pqSendBill.Details.Count > 0)
                {
                    foreach (var item in pqSendBill.Details)
                    {
                        // The lookup ids are the product detail ids plus each row's TaskBillID.
                        // Every entry is parsed as an int, so a value beyond int range would
                        // throw.
                        TaskProductDetailID = TaskProductDetailID + "," + item.TaskBillID.ToString();
                    }
                }
                // This is never empty here, because at least one product id was required above.
                if (TaskProductDetailID != "")
                {
                    qryUdDetailDto.Ids = TaskProductDetailID.Split(',').ToList().Select(x => Convert.ToInt32(x)).ToList();
                }
                IList<BillUserDefineEntity> getDetails = qryUDProvider.GetDetailsData(qryUdDetailDto);

                if (pqSendBill.Details.Count > 0)
                {
                    pqSendBill.Details.ForEach(item =>
                    {
                        item.InOrOut = 0;
                        item.ID = item.FromBillID;
                        item.BillNumberID = item.FromBillNumberID;
                        //重装数据
                        qryUDProvider.SetUserDefineDetailsDataBinder<SubcontractPQBillDetail>(getDetails, item);
                        item.BillNumberID = -1;
                        item.ID = 0;
                    });
                }
                // The summary names the task order code, the first row's product and the task
                // order's maker.
                if (pqSendBill.Details != null && pqSendBill.Details.Count > 0)
                {
                    pqSendBill.Comment = string.Format("由委外加工任务单【{0}】生成【{1}】委外加工送检单：{2}",
                    output.BillCode,
                    pqSendBill.Details.FirstOrDefault().FullName,
                    output.MakerName);
                }
                return pqSendBill;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 生单检查
        /// </summary>
        public List<long> CheckGenQCBill(string checkIdStrs)
        {
            // A null or empty input returns an empty list without touching the database.
            List<long> checkDoneIds = new List<long>();
            if (!string.IsNullOrEmpty(checkIdStrs))
            {
                // Every entry must parse as a long. The query returns only the ids that are not
                // yet fully inspected, IsQCDone 0.
                var IdsArr = checkIdStrs.Split(',').Select(a => Convert.ToInt64(a)).ToList();
                using (var db = IocManager.Resolve<IDbContextFactory>().Create())
                {
                    // Ids that do not exist in the table are also absent from the result.
                    checkDoneIds = db.Queryable<Bill_SubcontractPQSendBillEntity>()
                     .Where(a => IdsArr.Contains(a.ID) && a.IsQCDone == 0)
                    .Select(a => a.ID).ToList();
                }
            }
            return checkDoneIds;
        }

        /// <summary>
        /// 委外送检单生成委外质检单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public List<GenBillOutputPro> GenerateSubcontractQCBill(GenerateSubcontractQCBillInput input)
        {
            // One failure entry is collected for each skipped send bill. Then either one success
            // entry per saved bill code, or one failure entry for the batch, is added.
            List<GenBillOutputPro> genBills = new List<GenBillOutputPro>();
            if (input == null || input.GenQCBillParams == null || !input.GenQCBillParams.Any())
            {
                // Empty input is reported with an OK status and a message, not as an error.
                genBills.Add(new GenBillOutputPro()
                {
                    Result = GenBillOutputStatus.Success,
                    data = "参数不能为空"
                });
                return genBills;
            }
            List<SubcontractQCBill_SaveDto> pqBillList = new List<SubcontractQCBill_SaveDto>();
            // LoadBill throws when a send bill is missing. That call is outside the try block, so
            // the exception reaches the caller and earlier results are lost.
            foreach (var genItem in input.GenQCBillParams)
            {
                //载入送检单信息
                var pqSendBill = LoadBill(genItem.BillnumberId, BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE);
                // Only send bills with IfAudit 1 or 4 may generate quality-check bills. Others are
                // reported and skipped, while the rest of the batch still runs.
                if (pqSendBill.IfAudit != 1 && pqSendBill.IfAudit != 4)
                {
                    genBills.Add(new GenBillOutputPro()
                    {
                        Result = GenBillOutputStatus.Fail,
                        data = string.Format(TelriDor.Web.Languages.App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotAudit, pqSendBill.BillCode)
                    });
                    continue;
                }
                // Keeps only rows still short of full inspection: qty minus QCPQReachQty must be
                // above zero, so a row of 10 with 10 already reached is dropped. When IsAllDetail
                // is false, only rows whose ID is in this item's Ids are kept. Because ?? binds
                // looser than minus, the fallback 0 applies only when the whole difference is
                // null.
                pqSendBill.Details = pqSendBill.Details.Where(a => (input.IsAllDetail || genItem.Ids.Contains(a.ID)) && (a.qty - a.QCPQReachQty ?? 0) > 0).ToList();
                if (!pqSendBill.Details.Any())
                {
                    genBills.Add(new GenBillOutputPro()
                    {
                        Result = GenBillOutputStatus.Fail,
                        data = string.Format(TelriDor.Web.Languages.App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotGenData, pqSendBill.BillCode)
                    });
                    continue;
                }
                //单据生成
                var pqBill = pqBillList.FirstOrDefault(a => a.DealBID == pqSendBill.DealBID);
                // Send bills with the same supplier (DealBID) are merged into one quality-check
                // bill. The first such send bill supplies the header, the code, the comment and
                // FromBillnumberId.
                if (pqBill == null)
                {
                    // The code request uses today's date as yyyy-MM-dd with NeedUpdateCodeSeed
                    // set. BillDate is DateTime.Now.Date.ToString(), whose text depends on the
                    // current culture and includes a midnight time.
                    pqBill = new SubcontractQCBill_SaveDto()
                    {
                        BillType = BillType.SUBCONTRACT_QCBILL_VCHTYPE,
                        BillCode = this.billAppUtils.BillCodeManager.GetBillCode(new GetBillCodeEntity
                        {
                            BillType = BillType.SUBCONTRACT_QCBILL_VCHTYPE,
                            BillDate = (DateTime.Now).ToString("yyyy-MM-dd"),
                            DealBFullName = pqSendBill.DealBName,
                            DFullName = pqSendBill.DFullName,
                            EFullName = pqSendBill.EFullName,
                            KFullName = "",
                            SID = pqSendBill.SID,
                            MakerName = input.UserName,
                            NeedUpdateCodeSeed = true
                        }),
                        BillDate = (DateTime.Now.Date).ToString(),
                        SID = pqSendBill.SID,
                        DealBID = pqSendBill.DealBID,
                        DealBName = pqSendBill.DealBName,
                        EID = pqSendBill.EID,
                        EFullName = pqSendBill.EFullName,
                        DID = pqSendBill.DID,
                        DFullName = pqSendBill.DFullName,
                        ImportType = -888,
                        MakerName = input.UserName,
                        Comment = string.Format(TelriDor.Web.Languages.App_Lang.Applocation_Bill_Generate_Comment, BillTypeOfTable.GetBillName(BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE), pqSendBill.BillCode, pqSendBill.Details.FirstOrDefault().FullName, BillTypeOfTable.GetBillName(BillType.SUBCONTRACT_QCBILL_VCHTYPE), input.UserName),
                        Explain = "",
                        Maker = input.UserId,
                        Draft = true,
                        FromBillnumberId = pqSendBill.BillNumberID,
                        FromBillType = pqSendBill.BillType,
                        Details = new List<SubcontractQCBillDetail_SaveDto>()
                    };
                    // When GenBillIsPass is set, the generated bill is stamped as audited by the
                    // requesting user at generation time.
                    if (input.GenBillIsPass)
                    {
                        pqBill.IfAudit = 1;
                        pqBill.Auditor = input.UserId;
                        pqBill.CheckTime = DateTime.Now;
                    }
                    // Only newly created bills are added to the list, so a merged supplier appears
                    // only once.
                    pqBillList.Add(pqBill);
                }
                // Row indexes continue from the rows already on a merged bill, so the second send
                // bill's rows follow on from the first one's rows instead of restarting at zero.
                var index = pqBill.Details.Count;
                // Remaining is qty minus QCPQReachQty. For PQType 1 the inspection quantity is the
                // full remaining amount; otherwise it is remaining × PQRatio / 100. Example:
                // remaining 40 with PQRatio 25 gives Qty and QualifiedQty 10, with PQReachQty 40.
                // Float-unit quantities follow the same rule using floatqty. FromBillID links each
                // row to its send bill row.
                pqBill.Details.AddRange(pqSendBill.Details.Select(a => new SubcontractQCBillDetail_SaveDto()
                {
                    Draft = true,
                    PID = a.PID,
                    BillType = BillType.SUBCONTRACT_QCBILL_VCHTYPE,
                    UserCode = a.UserCode,
                    FullName = a.FullName,
                    PQType = a.PQType,

                    PQReachQty = (a.qty - a.QCPQReachQty ?? 0).ToQty(),
                    Qty = (a.PQType != 1)? (((a.qty - a.QCPQReachQty ?? 0) * (decimal)a.PQRatio) / 100).ToQty() : (a.qty - a.QCPQReachQty ?? 0),

                    FloatUID = a.FloatUID,
                    FloatUnitRate = a.floatunitrate,
                    FloatUnitMsg = a.FloatUnitMsg,

                    PQReachFloatUnitRate = a.floatunitrate,
                    PQReachFloatQty = (a.floatqty - a.QCPQReachFloatQty ?? 0).ToQty(),
                    FloatQty = (a.PQType != 1) ? (((a.floatqty - a.QCPQReachFloatQty ?? 0) * (decimal)a.PQRatio) / 100).ToQty() : (a.floatqty - a.QCPQReachFloatQty ?? 0),

                    QCFloatUID = a.FloatUID,
                    QCFloatUnitRate = a.floatunitrate,
                    QCFloatUnitMsg = a.FloatUnitMsg,

                    QualifiedQty = (a.PQType != 1) ? (((a.qty - a.QCPQReachQty ?? 0) * (decimal)a.PQRatio) / 100).ToQty() : (a.qty - a.QCPQReachQty ?? 0),
                    QualifiedFloatQty = (a.PQType != 1) ? (((a.floatqty - a.QCPQReachFloatQty ?? 0) * (decimal)a.PQRatio) / 100).ToQty() : (a.floatqty - a.QCPQReachFloatQty ?? 0),

                    FromBillNumberID = pqSendBill.BillNumberID,
                    FromBillType = pqSendBill.BillType,
                    FromBillID = a.ID,
                    TaskBillNumberID = a.TaskBillNumberID,
                    TaskBillType = a.TaskBillType,
                    TaskBillID = a.TaskBillID,
                    RelativeRowID = RandomStringGenerator.GenerateRandomString(10, a.FromBillID + (int)DateTime.Now.Ticks),
                    Remarks = a.Remarks,
                    __RowIndex = index++
                }));
            }
            //批量保存
            try
            {
                // Only bills that ended up with rows are saved, and they are saved together in a
                // single batch call.
                var r = qcService.GenerateBill(pqBillList.Where(a => a.Details.Any()).ToList(), input.UserId, BillOperationType.BatchGenBill);
                // MetaData is cast with as, so any other type becomes null and takes the failure
                // branch.
                var BillCodes = r.MetaData as List<string>;
                // Success is judged by the bill codes returned in MetaData. When there are none,
                // the batch result message is reported as one error entry.
                if (BillCodes != null && BillCodes.Count > 0)
                {
                    genBills.AddRange(BillCodes.Select(a => new GenBillOutputPro()
                    {
                        IsOk = true,
                        Result = GenBillOutputStatus.Success,
                        data = string.Format(TelriDor.Web.Languages.App_Lang.Applocation_Bill_Generate_Success, TelriDor.Web.Models.BillTypeOfTable.GetBillName(BillType.SUBCONTRACT_QCBILL_VCHTYPE), a)
                    }));
                }
                else
                {
                    genBills.Add(new GenBillOutputPro()
                    {
                        Result = GenBillOutputStatus.Fail,
                        data = r.Message
                    });
                }
                return genBills;
            }
            catch (Exception ex)
            {
                // The trace id from the logger is appended to the failure message when it is not
                // empty.
                string traceid = Logger.Error("生成委外质检单失败!", ex);
                genBills.Add(new GenBillOutputPro()
                {
                    Result = GenBillOutputStatus.Fail,
                    data = string.Format(TelriDor.Web.Languages.App_Lang.Applocation_Bill_Generate_Fail, TelriDor.Web.Models.BillTypeOfTable.GetBillName(BillType.SUBCONTRACT_QCBILL_VCHTYPE)) + (string.IsNullOrEmpty(traceid) ? string.Empty : "异常ID：" + traceid)
                });
            }
            // Reached only after the catch, and returns the per-bill entries collected so far plus
            // the failure entry.
            return genBills;
        }
    }
}
