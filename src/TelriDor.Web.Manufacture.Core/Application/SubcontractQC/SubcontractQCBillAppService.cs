/*
 * Saves, loads, reverse-audits and generates subcontract quality-check bills, and checks which of
 * their rows can still feed reject and receive bills. Save and GenerateBill both run their input
 * through PrepareData, which fills header totals and per-row concession, reject and trash
 * quantities. Each then maps the input to Bill_SubcontractQCBillEntityDto and passes it to the
 * injected domain service inside a transaction. PQSendGenQCBill first calls LoadPQSendBill, which
 * reads subcontract PQ send-bill rows and links detail and item rows by a generated RelativeRowID.
 * It then calls InitLoadBillDto to stamp the maker, date, default stype and a bill code. LoadBill
 * and the two Check methods only read.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Languages;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractQC;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos.Save;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Text;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks.Runtime.Session;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Repository.Entitys;
using TelriDor.Repository.Entitys.Bas;
using JalviTec.ORM;



namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQC
{
    /// <summary>
    /// The attribute names this registration with the bill-type key, so the service can be resolved
    /// by that key.
    /// </summary>
    [IocServiceNamed("SUBCONTRACT_QCBILL_VCHTYPE")]
    public class SubcontractQCBillAppService : BillBaseAppProvider, ISubcontractQCBillAppService
    {
        #region property
        /// <summary>
        /// 数据库上下文
        /// </summary>
        public IDbContextFactory dbFactory { get; set; }

        #endregion
        #region field
        /// <summary>
        /// Does the actual Save, ReverseAudit and GenerateSave work against a context passed in;
        /// this class opens, commits and rolls back the transactions around those calls.
        /// </summary>
        protected readonly ISubcontractQCDomainService domainService;
        /// <summary>
        /// Built in the constructor; provides the custom-column, attachment and bill-code managers,
        /// the default stype lookup and the maker lookup used below.
        /// </summary>
        protected BillAppUtils billAppUtils;
        protected IDogsAppService dogService;
        protected IPublicAppService appService;
        #region 属性
        private readonly IGalbeniaObjectMapper mapper;
        #endregion
        #endregion
        #region ctor
        public SubcontractQCBillAppService(IBillAppConfiguration configuration,
            ICacheDefineManager defineManager, ISubcontractQCDomainService domainService,
            IGalbeniaObjectMapper objectMapper)
            : base(configuration)
        {
            // The factory must be assigned before BillAppUtils is built two lines down, because
            // that helper receives it.
            this.dbFactory = configuration.DBFactory;
            this.domainService = domainService;
            // Logger and session are not declared here and come from the base provider.
            billAppUtils = new BillAppUtils(Logger, defineManager, dbFactory, session);
            appService = IocManager.Resolve<IPublicAppService>();

            this.mapper = objectMapper;
        }
        #endregion

        /// <summary>
        /// Null input is answered with a failed result rather than an exception. Otherwise every
        /// write (bill, custom columns, attachments, code seed) shares one transaction, and any
        /// exception rolls it back and is rethrown to the caller.
        /// </summary>
        public BillResultOutput Save(SubcontractQCBill_SaveDto input)
        {
            if (input == null) { return BillResultOutput.Failed("数据不能为空"); }

            //检测对象是否是新增
            PrepareData(input);
            // Mapping runs after PrepareData so the derived totals, fail buckets and automatic
            // comment reach the entity.
            var newlyEntity = mapper.Map<Bill_SubcontractQCBillEntityDto>(input);
            using (IDbContext dbContext = dbFactory.Create())
            {
                dbContext.BeginTransaction();
                try
                {


                    // Validation reads through the same context and transaction, before anything
                    // is written.
                    var validator = new SubcontractQCSaveValidator(dbContext, input);
                    validator.Execute();


                    var opration = new DomainEntityContext<Bill_SubcontractQCBillEntityDto>(dbContext, newlyEntity, session.UserId);
                    // The steps below key their rows on handleResult.BillNumberid, so they rely on
                    // the domain save having assigned it.
                    var handleResult = domainService.Save(opration);

                    //自定义栏位部分            
                    billAppUtils.BillUserDefineManager.CustomColumnsSave(handleResult.BillNumberid, newlyEntity.BillType, newlyEntity.UserDefineIndex, newlyEntity.UserDefineDetail, dbContext);

                    //附件
                    var annexentity = new SaveAnnexEntity();
                    annexentity.BillType = input.BillType.ToInt();
                    annexentity.BillNumberID = handleResult.BillNumberid;
                    annexentity.Annexids = input.FileIDList;
                    // The attachment context is given user id 0, not the session user.
                    billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(dbContext, annexentity, 0));

                    //保存单号种子
                    if (Array.IndexOf(new int[] { 0, 2 }, userConfig.BillCodeCreateTime) >= 0)
                    {
                        var seedEntity = new SaveSeedEntity(dbContext);
                        seedEntity.BillCode = input.BillCode;
                        seedEntity.BillDate = input.BillDate;
                        seedEntity.BillNumberID = handleResult.BillNumberid;
                        seedEntity.BillType = input.BillType;
                        billAppUtils.BillCodeManager.SaveSeed(seedEntity);
                    }

                    // Commit comes after every dependent write, so a failure in custom columns,
                    // attachments or the seed also undoes the bill itself.
                    dbContext.Commit();



                    if (handleResult != null)
                    {
                        return new BillResultOutput(handleResult);
                    }
                    else
                    {
                        this.Logger.Error("单据保存失败，handleResult IS NULL ");

                        return BillResultOutput.Failed("单据保存失败！");
                    }
                }
                catch (BillHandleResultException bhre)
                {
                    // The rollback runs before the rethrow, so the caller never sees a half-saved
                    // bill.
                    dbContext.Rollback();
                    throw bhre;
                }
                catch (Exception e)
                {
                    dbContext.Rollback();
                    throw e;
                }
            }

        }

        /// <summary>
        /// Unlike Save, failures here come back as an error ResultOutput instead of exceptions. An
        /// unaudited bill (IfAudit 0) is refused before any transaction is opened.
        /// </summary>
        public ResultOutput ReverseAudit(long billnumberId, BillType billType)
        {
            int eid = SessionManager.EID;
            ResultOutput output = new ResultOutput();
            //检测单据是否存在
            using (IDbContext Db = Configuration.DBFactory.Create())
            {
                    var entity = Db.Queryable<Bill_SubcontractQCBillEntityDto>()
                      .First(a => a.BillNumberId == billnumberId && a.BillType == billType.ToInt());
                // Per the status note in PrepareData, 0 means unaudited, so there is nothing to
                // reverse.
                if (entity.IfAudit == 0)
                {
                    output.Code = "FAILURE";
                    output.Msg = string.Format("单据编号【{0}】状态为未审核，无需反审核", entity.BillCode);
                    return output;
                }
                try
                {

                    var query = new CommonDomainValidator(Db);
                    // The account check runs before the transaction begins.
                    query.CheckAccountActived(session.TenantId);

                    Db.BeginTransaction();
                   // Logs the reverse-audit with the header snapshot loaded above, before the
                   // domain service changes it.
                   writeBillLogs(BillOperationType.ReverseAudit, entity);
                   var result = domainService.ReverseAudit(Db, billnumberId, billType, entity.BillCode, eid);
                   // An error result from the domain service is returned unchanged after rollback,
                   // so its own message reaches the caller.
                   if (result.IsError())
                    {
                        Db.Rollback();
                        return result;
                    }
                    Db.Commit();

                    return result;
                }
                catch (BillHandleResultException bhre)
                {
                    Db.Rollback();

                    output.Error(bhre.Message);

                    return output;
                }
                catch (Exception e)
                {
                    // The format argument is the whole exception, so both the log and the returned
                    // message carry its full text.
                    string msg = string.Format("单据【{0}】反审核失败,失败原因：{1}", entity.BillCode, e);
                    this.Logger.Error(msg);
                    Db.Rollback();

                    output.Error(msg);
                    return output;
                }
            }
        }


        /// <summary>
        /// Builds an unsaved check bill prefilled from PQ send rows. isGen true makes the bill code
        /// use the source bill's employee and department rather than the current user's.
        /// </summary>
        public SubcontractQCBillOutput PQSendGenQCBill(LoadSubcontractPQSendBillInput input)
        {
            SubcontractQCBillOutput dto = LoadPQSendBill(input);
            dto.ImportType = -888;
            InitLoadBillDto(dto, true);
            // LoadPQSendBill throws when no detail rows are found, so Details has at least one row
            // for First() here.
            dto.Comment = string.Format(App_Lang.Applocation_Bill_Generate_Comment, BillTypeOfTable.GetBillName(BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE), dto.Details.First().FromBillCode, dto.Details.First().FullName, BillTypeOfTable.GetBillName(dto.BillType), dto.MakerName);
            return dto;
        }

        /// <summary>
        /// Mutates the input in place. Header totals come from Details and QCFailDetails. Each
        /// detail row then gets its fail quantities split by FailType, matched by RelativeRowID.
        /// </summary>
        private void PrepareData(SubcontractQCBill_SaveDto input)
        {
            //防止客户端直接调用，删除某些只读在后端做保护
            DealChecke(input);
            // Details[0] supplies the product name, so at least one detail row is required.
            input.Comment = AutoCreateComment(input.Comment, input.DealBName, input.Details[0].FullName, input.EFullName);
            // For example, detail rows with Qty 10 and 5 give TotalQty 15; FailQty is summed the
            // same way from the fail rows.
            input.TotalQty = input.Details.Sum(a => a.Qty);

            input.QualifiedQty = input.Details.Sum(a => a.QualifiedQty);
            input.QualifiedFloatQty = input.Details.Sum(a => a.QualifiedFloatQty);
            input.FailQty = input.QCFailDetails.Sum(a => a.Qty);
            input.FailFloatQty = input.QCFailDetails.Sum(a => a.FloatQty);


            if (input.QCFailDetails != null && input.QCFailDetails.Any())
            {
                input.Details.ForEach(a =>
                {
                    // FailType 1 fills the concession fields, 0 the reject fields and 2 the trash
                    // fields. For example, a row with fail rows (type 1, qty 2), (type 1, qty 3)
                    // and (type 0, qty 1) gets ConcessionQty 5, RejectQty 1, TrashQty 0. Any other
                    // FailType counts toward the header FailQty but toward no row bucket.
                    a.ConcessionQty = input.QCFailDetails.Where(b => b.RelativeRowID == a.RelativeRowID && b.FailType == 1).Sum(b => b.Qty);
                    a.ConcessionFloatQty = input.QCFailDetails.Where(b => b.RelativeRowID == a.RelativeRowID && b.FailType == 1).Sum(b => b.FloatQty);

                    a.RejectQty = input.QCFailDetails.Where(b => b.RelativeRowID == a.RelativeRowID && b.FailType == 0).Sum(b => b.Qty);
                    a.RejectFloatQty = input.QCFailDetails.Where(b => b.RelativeRowID == a.RelativeRowID && b.FailType == 0).Sum(b => b.FloatQty);

                    a.TrashQty = input.QCFailDetails.Where(b => b.RelativeRowID == a.RelativeRowID && b.FailType == 2).Sum(b => b.Qty);
                    a.TrashFloatQty = input.QCFailDetails.Where(b => b.RelativeRowID == a.RelativeRowID && b.FailType == 2).Sum(b => b.FloatQty);
                });
            }

            // Only a bill without a code has its status reset: an incoming IfAudit of 1 or 4
            // becomes 0 with Auditor and CheckTime cleared. Other values pass through unchanged.
            if (String.IsNullOrEmpty(input.BillCode))
            {
                if (input.IfAudit == 1 || input.IfAudit == 4)
                {
                    //代表新增并保存
                    input.IfAudit = 0;// 0:未审核 1：已审核待修改 2:已审核已修改待执行 3.已审核执行失败
                    input.Auditor = 0;
                    input.CheckTime = null;
                }
            }

        }
        /// <summary>
        /// Three cases: an empty comment with AutoCreateResume on gets a generated text; a
        /// non-empty comment is kept as is; an empty comment with the setting off becomes
        /// string.Empty, so null never comes back.
        /// </summary>
        private string AutoCreateComment(string comment, string dealbname, string fullname, string efullname)
        {
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return String.Format("从【{0}】送检【{1}】等：{2}", dealbname, fullname, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// For a new bill (BillNumberID 0 or below), MakerName is looked up again from the Maker
        /// id, replacing whatever the client sent. Existing bills keep the name as sent.
        /// </summary>
        private void DealChecke(SubcontractQCBill_SaveDto input)
        {
            //以前的单据也不能改制单人
            if (input.BillNumberID<= 0)
            {
                string makername = String.Empty;
                //制单人
                billAppUtils.FetchCheckeId(input.Maker, ref makername);
                input.MakerName = makername;
            }

        }
        /// <summary>
        /// 记录单据操作日志
        /// </summary>
        /// <param name="type"></param>
        /// <param name="entity"></param>
        private void writeBillLogs(BillOperationType type, Bill_SubcontractQCBillEntityDto entity)
        {
            // The entry holds the bill header keys, the operation type, the operator taken from
            // SessionManager.EID, a draft flag and the client IP.
            HashObject hash = new HashObject();
            hash.Add("billnumberid", entity.BillNumberId);
            hash.Add("billtype", entity.BillType);
            hash.Add("billcode", entity.BillCode);
            hash.Add("billdate", entity.BillDate);
            hash.Add("dealbid", entity.DealBID);
            hash.Add("eid", entity.EID);
            hash.Add("did", entity.DID);
            hash.Add("operationtype", type);
            hash.Add("operateeid", SessionManager.EID);
            hash.Add("draft", true);
            hash.Add("ip", BillOperationLogHandler.GetIP());
            LogWrite.BillOperation(hash);
        }

        #region NewBill
        /// <summary>
        /// Nothing is written here. The output only gets the requested id and type before
        /// InitLoadBillDto fills the defaults and bill code.
        /// </summary>
        public SubcontractQCBillOutput NewBill(LoadBillBaseDto obj)
        {
            billAppUtils.GetDefaultStype();

            SubcontractQCBillOutput newDto = new SubcontractQCBillOutput
            {
                BillNumberID = obj.BillNumberID,
                BillType = obj.BillType.ToBillType(),

            };

            InitLoadBillDto(newDto);

            return newDto;
        }


        /// <summary>
        /// The bill code is computed from fields set just above it, so BillType, BillNumberID,
        /// BillDate and SID must be in place before codeobj is built.
        /// </summary>
        private void InitLoadBillDto(SubcontractQCBillOutput newDto, bool isGen = false)
        {
            string name = session.UserName();
            newDto.Maker = session.UserId;

            newDto.MakerName = name;
            // The date is set here because it feeds the bill code below.
            newDto.BillDate = DateTime.Now.FormatCN();

            var stype = billAppUtils.GetDefaultStype();
            newDto.SID = stype.SID;
            newDto.SFullName = stype.SFullname;

            GetBillCodeEntity codeobj = new GetBillCodeEntity();
            codeobj.BillType = newDto.BillType;
            codeobj.BillNumberID = newDto.BillNumberID;
            codeobj.BillDate = newDto.BillDate;
            codeobj.SID = newDto.SID;
            codeobj.DealBFullName = newDto.DealBName;
            //生成自动单号，暂时肯定不用业务员码等要素，后续如果这要调整可以调用getbillcode的重载方法
            //后续还要求允许设置员工,这里要考虑单据设置，不然调用单据编码时需要重载函数了
            if (!userConfig.BillEditEmployee && !session.IsAdmin())
            {
                codeobj.EFullName = name;
                codeobj.DFullName = UserInfoSetting.DepartmentName;
            }
            // Because this check runs second, a generated bill always uses the source bill's
            // employee and department, even for a restricted user.
            if (isGen)
            {
                codeobj.EFullName = newDto.EFullName;
                codeobj.DFullName = newDto.DFullName;
            }
            codeobj.MakerName = name;

            // The code depends on every codeobj field set above, so changing any of them changes
            // the generated number.
            newDto.BillCode = billAppUtils.BillCodeManager.GetBillCode(codeobj);

            newDto.GridType = userConfig.Gridtype;
            newDto.Draft = true;
        }
        #endregion

        /// <summary>
        /// 生单保存单据
        /// </summary>
        /// <param name="inputs"></param>
        /// <param name="eid">当前操作人员</param>
        ///<param name="db">数据链接</param>
        /// <returns></returns>
        [IgnoreValidation]
        public BillBatchHandleResult GenerateBill(List<SubcontractQCBill_SaveDto> inputs, int eid, BillOperationType billOperationType, IDbContext db = null)
        {
            // Null and empty lists both return an error result instead of throwing.
            if (inputs == null) { return new BillBatchHandleResult { State = BillHandleState.Error, Message = "参数不能为空" }; }
            if (!inputs.Any()) { return new BillBatchHandleResult { State = BillHandleState.Error, Message = "数据不能为空" }; }
            // When the caller passes a context, the caller owns it. This method then never begins,
            // commits, rolls back or disposes it; it does those only for a context it creates
            // itself.
            bool needCommitAndDispose = db == null;
            try
            {
                //1.创建数据库链接
                if (needCommitAndDispose)
                {
                    db = dbFactory.Create();
                    db.BeginTransaction();
                }

                #region
                //准备数据
                foreach (var input in inputs)
                {
                    // Each input is prepared in place, then the whole list is mapped and saved in
                    // one domain call on one context.
                    this.PrepareData(input);
                }

                var entity = mapper.Map<List<Bill_SubcontractQCBillEntityDto>>(inputs);

                var result = domainService.GenerateSave(entity, eid, billOperationType, db);
                //提交
                if (needCommitAndDispose)
                {
                    db.Commit();
                }

                return result;
                #endregion
            }
            catch (BillHandleResultException bhre)
            {
                if (needCommitAndDispose)
                {
                    db.Rollback();
                }


                // The exception is turned into an error result, not rethrown. A caller that passed
                // its own context must check State to decide whether to roll back.
                return new BillBatchHandleResult
                {
                    State = BillHandleState.Error,
                    Message = String.Format(App_Lang.Applocation_Bill_Generate_Fail, BillTypeOfTable.GetBillName(BillType.SUBCONTRACT_QCBILL_VCHTYPE)) + bhre.HandleResult.Message
                };
            }
            catch (Exception e)
            {
                if (needCommitAndDispose)
                {
                    db.Rollback();
                }

                //这里需要返回逻辑异常的信息

                string riskID = Logger.Error("生成委外质检单失败!", e);


                return new BillBatchHandleResult
                {
                    State = BillHandleState.Error,
                    Message = String.Format(App_Lang.Applocation_Bill_Generate_Fail, BillTypeOfTable.GetBillName(BillType.SUBCONTRACT_QCBILL_VCHTYPE)) + (!string.IsNullOrEmpty(riskID) ? "异常ID：" + riskID : String.Empty)
                };
            }
            finally
            {
                // The null check covers dbFactory.Create throwing before db was assigned.
                if (needCommitAndDispose && db != null)
                {
                    db.Dispose();
                }
            }
        }




        /// <summary>
        /// Reads the source header from Bill_subcontractPQIndex, then detail and item rows from
        /// stored procedures filtered by dto.Ids. It binds user-defined fields and links each item
        /// to its detail row. It returns the result relabelled as an unsaved check bill.
        /// </summary>
        public SubcontractQCBillOutput LoadPQSendBill(LoadSubcontractPQSendBillInput dto)
        {
        
            using (var db = dbFactory.Create())
            {
                db.BeginTransaction();
                try
                {

                    // For example, Ids [3, 7] become "3,7", which is passed as @DetailID to both
                    // stored procedures.
                    string billpidStrs = string.Join(",", dto.Ids);

                    SubcontractQCBillOutput outputEntity = new SubcontractQCBillOutput();

                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@billtype", dto.BillType);
                    param.Add("@billnumberid", dto.BillNumberID);
                    outputEntity = db.Query<SubcontractQCBillOutput>(@"SELECT idx.EID
                                            ,e.FullName AS efullname
                                            ,e.usercode as eusercode                                            
                                            ,idx.DID
                                            ,d.FullName AS dfullname
                                            ,d.usercode as dusercode
                                            ,idx.dealbid
                                            ,idx.BillNumberID
                                            ,idx.BillType
                                            ,idx.SID
                                            ,S.FullName SFULLNAME
                                            ,s.usercode as susercode
                                            ,b.FullName  as DealBName
                                            ,b.usercode as busercode
                                       FROM dbo.Bill_subcontractPQIndex idx
                                       LEFT JOIN dbo.Bas_Employee e ON e.EID = idx.EID
									   LEFT JOIN dbo.Bas_BType b ON b.bid = idx.dealbid
                                       LEFT JOIN dbo.Bas_Department d ON d.DID = idx.DID
									   LEFT JOIN Bas_SType S ON idx.SID = S.SID
                                       WHERE idx.BillNumberID=@billnumberid AND idx.BillType=@billtype", param, db.Transaction).FirstOrDefault();

                    if (outputEntity == null)
                    {
                        throw new MessageException("单据不存在");
                    }

                    SqlDbParameters param2 = new SqlDbParameters();
                    param2.Add("@BillType", dto.BillType);
                    param2.Add("@DetailID", billpidStrs);
                    //获取明细子表
                    List<QCBillDetail> Details = db.Query<QCBillDetail>("Web_Stat_SubcontractPQSendBillDetailQuery", param2, db.Transaction, commandType: CommandType.StoredProcedure).ToList();

                    // An empty result throws, so every caller gets at least one detail row.
                    if (!Details.Any())
                        throw new Exception(App_Lang.Applocation_Bill_Generate_QCToBuy_NotNeed);

                    outputEntity.Details = Details;

                    SqlDbParameters param3 = new SqlDbParameters();
                    param3.Add("@BillType", dto.BillType);
                    param3.Add("@DetailID", billpidStrs);

                    //获取明细子表Items
                    var QCItemsDetail = db.Query<QCItemsDetail>("Web_Stat_subcontractPQItemsQuery", param3, db.Transaction, commandType: CommandType.StoredProcedure).ToList();

                    // Items follow the order of their detail rows by FromBillID. FindIndex gives
                    // -1 for an item with no matching detail, so such items sort first; OrderBy
                    // keeps equal keys in their original order.
                    outputEntity.QCItemsDetails = QCItemsDetail.OrderBy(b => Details.FindIndex(a => a.FromBillID == b.FromBillID)).ToList();

                    var provider = new QueryBillUserDefineDataProvider();
                    QueryBillSelectorIndexDto query准备状态HeadDto = new QueryBillSelectorIndexDto();
                    query准备状态HeadDto.BillNumberId = dto.BillNumberID;
                    query准备状态HeadDto.BillType = (BillType)dto.BillType;
                    // DID and EID given in the request win when positive; otherwise the source
                    // header's values are used.
                    query准备状态HeadDto.DId = dto.DID > 0 ? dto.DID : outputEntity.DID;
                    query准备状态HeadDto.EId = dto.EID > 0 ? dto.EID : outputEntity.EID;
                    query准备状态HeadDto.DealBId = (0);

                    // Header user-defined fields are bound only for a real source bill id above 0.
                    if (query准备状态HeadDto.BillNumberId > 0)
                    {
                        provider.UserDefineIndexDataBind(query准备状态HeadDto, outputEntity);
                    }

                    QueryBillUserDefineDetailsDto queryDeatilDto = new QueryBillUserDefineDetailsDto();
                    queryDeatilDto.BillNumberId = 0;
                    queryDeatilDto.BillType = BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE;
                    // Splitting "" gives one empty string, which Convert.ToInt32 cannot parse, so
                    // Ids stays unset when no ids were given.
                    if (billpidStrs != "")
                    {
                        queryDeatilDto.Ids = billpidStrs.Split(',').ToList().Select(x => Convert.ToInt32(x)).ToList();
                    }
                    var getDetails = provider.GetDetailsData(queryDeatilDto);

                    if (outputEntity.Details.Count > 0)
                    {
                        int order = 0;
                        outputEntity.Details.ForEach(item =>
                        {
                            order++;
                            // RelativeRowID is the key PrepareData later uses to match fail rows
                            // to detail rows. It is one random letter A–Z, then the 1-based row
                            // order, three random digits, FromBillNumberID and FromBillID. For
                            // example, order 2 with source 15 and row 40 could give "K27381540".
                            item.RelativeRowID = GenerateRandomString(3, order,
                                string.Format("{0}{1}", item.FromBillNumberID, item.FromBillID));
                            //关联一样的报检单的项目费用也一样.将关联报验单的信息放进去
                            outputEntity.QCItemsDetails.Where(qcitem => item.FromBillID == qcitem.FromBillID).ToList().ForEach(
                                p =>
                                {
                                    // Items from the same source row get that detail's
                                    // RelativeRowID, quantities, product, task and sales-order
                                    // references.
                                    p.RelativeRowID = item.RelativeRowID;
                                    p.QualifiedQty = item.QualifiedQty;
                                    p.FailQty = item.FailQty;
                                    p.Qty = item.Qty;
                                    p.PID = item.PID;
                                    p.TaskBillID = item.TaskBillID;
                                    p.TaskBillNumberID = item.TaskBillNumberID;
                                    p.TaskBillType = item.TaskBillType;
                                    p.TaskBillCode = item.TaskBillCode;
                                    p.SaleOrderBillNumberID = item.SaleOrderBillNumberID;
                                    p.SaleOrderCode = item.SaleOrderCode;
                                });

                            //先赋值自定义栏位，然后再把单号置为0
                            provider.SetUserDefineDetailsDataBinder(getDetails, item, 0);
                            // The row's own ids are cleared for the new bill; the From fields
                            // still point at the source row.
                            item.BillNumberID = -1;
                            item.ID = 0;
                        });
                    }

                    // The header is relabelled as an unsaved quality-check bill; the transaction
                    // committed next did only reads.
                    outputEntity.BillNumberID = -1;
                    outputEntity.BillType = BillType.SUBCONTRACT_QCBILL_VCHTYPE;
                    //提交
                    db.Commit();
                    return outputEntity;
                }
                catch (BillHandleResultException bhre)
                {
                    db.Rollback();
                    throw bhre;
                }
                catch (Exception e)
                {
                    db.Rollback();
                    throw e;
                }
            }

        }

        /// <summary>
        /// The seed comes from the first four bytes of a new Guid, so calls in quick succession get
        /// different sequences. Next(65, 91) yields 'A'–'Z' and Next(0, 10) yields one digit per
        /// position, length times.
        /// </summary>
        private static string GenerateRandomString(int length, int orderIndex, string rnd)
        {
            Random random =
                new Random(BitConverter.ToInt32(Guid.NewGuid().ToByteArray(), 0));

            var sb = new StringBuilder();
            char c = (char)random.Next(65, 91);
            sb.Append(c);
            sb.Append(orderIndex);
            for (var i = 0; i < length; i++)
            {

                int rn = random.Next(0, 10);
                sb.Append(rn);
            }
            sb.Append(rnd);
            return sb.ToString();
        }

        /// <summary>
        /// 加载草稿
        /// </summary>
        public SubcontractQCBillOutput LoadBill(LoadBillBaseDto obj)
        {
            // Draft loading runs four stored procedures (header, details, fail rows, items)
            // without a transaction. A missing header throws a MessageException; the three row
            // lists may come back empty.
            using (var db = dbFactory.Create())
            {
                var outputEntity = db.Query<SubcontractQCBillOutput>(
                   "[Web_Stat_SubcontractPQIndexDraftQuery]", new { obj.BillNumberID, obj.BillType }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                if (outputEntity == null)
                {
                    throw new MessageException("单据不存在");
                }
                var Details = db.Query<QCBillDetail>(
                    "[Web_Stat_SubcontractQCBillDetailDraftQuery]", new { BillNumberID = obj.BillNumberID }, commandType: CommandType.StoredProcedure).ToList();
                outputEntity.Details = Details;

                var QCFailDetails = db.Query<QCFailBillDetail>(
                   "[Web_Stat_SubcontractQCFailBillDetailDraftQuery]", new { BillNumberID = obj.BillNumberID }, commandType: CommandType.StoredProcedure).ToList();
                outputEntity.QCFailDetails = QCFailDetails;


                var QCItemsDetails = db.Query<QCItemsDetail>(
                   "[Web_Stat_SubcontractQCItemsQuery]", new { BillNumberID = obj.BillNumberID }, commandType: CommandType.StoredProcedure).ToList();
                outputEntity.QCItemsDetails = QCItemsDetails;


                var provider = new QueryBillUserDefineDataProvider();
                QueryBillSelectorIndexDto queryHeadDto = new QueryBillSelectorIndexDto();
                queryHeadDto.BillNumberId = outputEntity.BillNumberID;
                queryHeadDto.BillType = outputEntity.BillType;
                queryHeadDto.DId = outputEntity.DID;
                queryHeadDto.EId = outputEntity.EID;

                provider.UserDefineIndexDataBind(queryHeadDto, outputEntity);

                QueryBillUserDefineDetailsDto queryDeatilDto = new QueryBillUserDefineDetailsDto();
                queryDeatilDto.BillNumberId = outputEntity.BillNumberID;
                queryDeatilDto.BillType = outputEntity.BillType;

                var getDetails = provider.GetDetailsData(queryDeatilDto);

                //当明细行不为空的时候，自定义栏位绑定
                if (outputEntity.Details.Count > 0)
                {
                    outputEntity.Details.ForEach(item =>
                    {
                        // Each list is tagged 0, 1 or 2 in InOrOut, and the same number is passed
                        // to the binder, so the tag and the user-defined column group always
                        // agree.
                        item.InOrOut = 0;
                        //添加栏位明细
                        provider.SetUserDefineDetailsDataBinder(getDetails, item, 0);
                    });
                }

                if (outputEntity.QCFailDetails.Count > 0)
                {
                    outputEntity.QCFailDetails.ForEach(item =>
                    {
                        item.InOrOut = 1;
                        //添加栏位明细
                        provider.SetUserDefineDetailsDataBinder(getDetails, item, 1);
                    });
                }
                if (outputEntity.QCItemsDetails.Count > 0)
                {
                    outputEntity.QCItemsDetails.ForEach(item =>
                    {
                        item.InOrOut = 2;
                        //添加栏位明细
                        provider.SetUserDefineDetailsDataBinder(getDetails, item, 2);
                    });
                }

                return outputEntity;
            }
        }

        public int CheckGenSubcontractRejectBill(long billNumberID)
        {
            using (var db = dbFactory.Create())
            {
               // Counts this bill's fail rows with FailType 0, the reject bucket in PrepareData,
               // whose IsBillRefer is still 0. A non-zero result means such rows remain.
               return db.ExecuteScalar<int>("select count(1) from Bill_SubcontractQCFailBill where BillNumberID=@BillNumberID and FailType=0 and IsBillRefer=0", new { BillNumberID = billNumberID }); 
            }
        }

        /// <summary>
        /// Takes comma-separated row ids and keeps only those that can still be received. It
        /// refuses the set when their subcontract orders use more than one CID. A null or empty
        /// string returns success with an empty list; a non-numeric id makes Convert.ToInt64 throw.
        /// </summary>
        public ResultOutput CheckGenReceiveBill(string checkIdStrs)
        {
            ResultOutput result = new ResultOutput();
            List<long> checkIds = new List<long>();

            if (!string.IsNullOrEmpty(checkIdStrs))
            {
                var checkIdVals = checkIdStrs.Split(',').Select(a => Convert.ToInt64(a)).ToList();

                // The factory is resolved from the container here rather than taken from the
                // dbFactory field.
                using (var DbContext2 = IocManager.Resolve<IDbContextFactory>().Create())
                {
                    // A row qualifies only if its product is neither stopped for buying nor
                    // deleted, it is not done yet (IsDone 0, as the QC domain service sets it), and some quantity is still unreceived:
                    // concession, trash, or qualified stock. Qualified stock left is PQReachQty
                    // minus concession received, reject and trash received. For example, 100 - (5
                    // + 3 + 2) = 90, so a row with ReachQty below 90 still counts.
                    checkIds = DbContext2.Queryable<Bill_SubcontractQCBillEntity>()
                        .InnerJoin<Bill_SubcontractPQSendBillEntity>((a, b) => a.FromBillNumberID == b.BillNumberId && a.FromBillType == b.BillType && a.FromBillID == b.ID)
                        .InnerJoin<PtypeEntity>((a, b, c) => b.PID == c.PID)
                        .Where((a, b, c) =>
                                   !c.StopBuy && !c.Deleted
                                   && checkIdVals.Contains(a.ID)
                                   && (int)a.IsDone == 0
                                   && (a.ConcessionReachQty < a.ConcessionQty
                                       || a.TrashReachQty < a.TrashQty
                                       || a.ReachQty < (a.PQReachQty - (a.ConcessionReachQty + a.RejectQty + a.TrashReachQty)))
                              ).Select(a => a.ID).ToList();
                    if (checkIds.Any())
                    {
                        // Follows each remaining row through its PQ send bill to the order index
                        // and counts distinct CIDs. For example, rows reaching orders with CID 1
                        // and CID 2 give a count of 2, which is refused.
                        if (DbContext2.Queryable<Bill_SubcontractQCBillEntity>()
                            .InnerJoin<Bill_SubcontractPQSendBillEntity>((a, b) => a.FromBillNumberID == b.BillNumberId && a.FromBillType == b.BillType && a.FromBillID == b.ID)
                            .InnerJoin<Bill_SubcontractOrderIndexEntity>((a, b, c) => b.FromBillNumberID == c.BillNumberID && b.FromBillType == c.BillType)
                            .Where(a => checkIds.Contains(a.ID)).Select((a, b, c) => c.CID).Distinct().ToList().Count > 1)
                        {
                            result.Error("对应委外任务单有多币种，请在报表中生成 或 通过委外验收单引入质检单!");
                            return result;
                        }
                    }
                }
            }
            // ResultData is set even when no ids qualified, so callers get an empty list rather
            // than null.
            result.ResultData = checkIds;
            return result;
        }
    }
}
