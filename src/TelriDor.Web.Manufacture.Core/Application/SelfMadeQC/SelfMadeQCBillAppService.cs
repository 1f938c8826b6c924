/*
 * Application service for the production QC bill: it saves, reverse-audits, loads and drafts these
 * bills, converts inspection-send bills into QC bills, and checks whether receive or reject bills
 * remain to be generated. Save and GenerateBill run PrepareData on the incoming DTO first, so
 * derived totals, the comment and the maker name are set before mapping to the entity. Writes
 * happen inside one database transaction that covers the domain service call and the follow-up
 * steps, such as custom columns, attachments and the bill code seed. Loading uses stored
 * procedures and raw SQL, then binds user-defined header and row fields through
 * QueryBillUserDefineDataProvider. The shared helpers are billAppUtils, domainService and mapper,
 * and all of them are created or injected in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.CommonDomain;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeQC;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.Languages;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQC.Dtos;
using TelriDor.Web.Core.BusinessLog;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeQC;
using TelriDor.Repository.Entitys.Bas;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadePQSend;
using JalviTec.ORM;
using Galbenia;
using Galbenia.Web;
using Galbenia.Web.Script;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeQC
{
    /// <summary>
    /// 生产质检单
    /// </summary>
    [IocServiceNamed("SELFMADE_QCBILL_VCHTYPE")]
    public class SelfMadeQCBillAppService : Web.Core.Billings.BillBaseAppProvider,
        ISelfMadeQCBillAppService, 
        ILicenseIdentifier, 
        ISaveBillAppProvider<SelfMadeQCBill_SaveDto>,
        ILoadBillAppProvider<SelfMadeQCBillOutput, LoadBillBaseDto>,
        INewBillAppProvider<SelfMadeQCBillOutput, LoadBillBaseDto>
    {
        /// <summary>
        /// Database context factory, assigned from the configuration in the constructor. Save,
        /// LoadBill, LoadPQSendBill, CheckGenSelfMadeRejectBill and GenerateBill open their
        /// contexts through it, while ReverseAudit and CheckGenReceiveBill obtain theirs elsewhere.
        /// </summary>
        public IDbContextFactory dbFactory { get; set; }

        /// <summary>
        /// Performs the persistence work for save, reverse audit and batch generation, always on a
        /// context and transaction opened by this class or by the caller.
        /// </summary>
        protected readonly ISelfMadeQCDomainService domainService;
        /// <summary>
        /// Bundles the custom-column, attachment, bill code, default stock type and maker lookup
        /// helpers used by the save, preparation and new-draft paths.
        /// </summary>
        protected BillAppUtils billAppUtils;
        protected IDogsAppService dogService;
        protected IPublicAppService appService;
        /// <summary>
        /// Maps save DTOs to Bill_SelfMadeQCBillEntity, for one bill in Save and for a list in
        /// GenerateBill.
        /// </summary>
        private readonly IGalbeniaObjectMapper mapper;

        public SelfMadeQCBillAppService(IBillAppConfiguration configuration,
            ICacheDefineManager defineManager,
            ISelfMadeQCDomainService domainService,
            IGalbeniaObjectMapper objectMapper)
            : base(configuration)
        {
            dbFactory = Configuration.DBFactory;
            this.domainService = domainService;
            // Must be built after dbFactory is assigned, because it receives the factory; Logger
            // and session are not declared in this class and come from the base provider.
            billAppUtils = new BillAppUtils(Logger, defineManager, dbFactory, session);
            appService = IocManager.Resolve<IPublicAppService>();
            mapper = objectMapper;
        }


        #region 保存 
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(SelfMadeQCBill_SaveDto input)
        {
            //检查业务参数
            if (input == null)
            {
                // A null input is returned as a failed result rather than thrown, so no context is
                // opened.
                return BillResultOutput.Failed("数据不能为空");
            }
            //数据预处理
            PrepareData(input);
            // Mapping happens after PrepareData, so the recomputed totals, the generated comment,
            // the maker name and any audit reset are carried into the entity.
            var entity = mapper.Map<Bill_SelfMadeQCBillEntity>(input);

            // A single context and transaction covers validation, the domain save, custom columns,
            // attachments and the code seed, so a failure at any step undoes all of them.
            using (var db = this.dbFactory.Create())
            {
                db.BeginTransaction();
                try
                {
                    //单据数据校验，请在SelfMadeQCSaveValidator类校验
                    var v = new SelfMadeQCSaveValidator(db, input);
                    // Validation runs on the same context before anything is written; if it
                    // throws, the catch blocks below roll back and rethrow.
                    v.Execute();

                    //保存
                    var saveEntity = new DomainEntityContext<Bill_SelfMadeQCBillEntity>(db, entity, session.UserId);
                    // The domain result supplies BillNumberid, which keys the custom columns, the
                    // attachments and the code seed saved next.
                    var handleResult = domainService.Save(saveEntity);
                    // Header and row user-defined values from the mapped entity are stored against
                    // the id the domain save just produced.
                    billAppUtils.BillUserDefineManager.CustomColumnsSave(handleResult.BillNumberid, entity.BillType, entity.UserDefineIndex,
                        entity.UserDefineDetail, db);

                    //附件
                    var sEntity = new SaveAnnexEntity();
                    sEntity.BillType = input.BillType.ToInt();
                    sEntity.BillNumberID = handleResult.BillNumberid;
                    sEntity.Annexids = input.FileIDList;
                    // Links the uploaded files in FileIDList to the saved bill by its type and id.
                    billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(db, sEntity));

                    // The bill code seed is recorded only when the BillCodeCreateTime setting is 0
                    // or 2; for any other value, no seed is saved here.
                    if (Array.IndexOf(new int[] { 0, 2 }, userConfig.BillCodeCreateTime) >= 0)
                    {
                        var ss = new SaveSeedEntity(db);
                        ss.BillCode = input.BillCode;
                        ss.BillDate = input.BillDate;
                        ss.BillNumberID = handleResult.BillNumberid;
                        ss.BillType = input.BillType;
                        billAppUtils.BillCodeManager.SaveSeed(ss);
                    }


                    // Commit happens only after every step has succeeded, so the returned result
                    // always describes a persisted bill.
                    db.Commit();

                    //返回
                    if (handleResult != null)
                    {
                        return new BillResultOutput(handleResult);
                    }
                    else
                    {
                        Logger.Error("单据保存失败，handleResult IS NULL ");
                        return BillResultOutput.Failed("单据保存失败！");
                    }
                }
                catch (BillHandleResultException ex)
                {
                    // Both catch blocks roll back and then rethrow, so the caller sees the
                    // exception and no partial write remains.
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
        #endregion

        #region 单据反审核
        /// <summary>
        /// 反审核
        /// </summary>
        /// <param name="billnumberId">单据编号</param>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        public ResultOutput ReverseAudit(long billnumberId, BillType billType)
        {
            // The operator's employee id comes from the session and is passed to the domain
            // reverse audit.
            int eid = SessionManager.EID;
            var result = new ResultOutput();
            using (var db = Configuration.DBFactory.Create())
            {

                // The bill is read before the transaction starts, to check its audit state and to
                // get its code for messages.
                var entity = db.Queryable<Bill_SelfMadeQCBillEntity>().First(a => a.BillNumberId == billnumberId
                && a.BillType == billType.ToInt());

                // A bill with IfAudit 0 ends the call with a FAILURE result, before any check, log
                // or transaction.
                if (entity.IfAudit == 0)
                {
                    result.Code = "FAILURE";
                    result.Msg = string.Format("单据编号【{0}】状态为未审核，无需反审核", entity.BillCode);
                    return result;
                }
                try
                {
                    // The account-active check runs before the transaction opens; an exception
                    // from it is caught below and returned as an error result.
                    new CommonDomainValidator(db).CheckAccountActived(session.TenantId);
                    db.BeginTransaction();
                    // The operation log entry is written before the domain reverse audit runs.
                    writeBillLogs(BillOperationType.ReverseAudit, entity);
                    var handleResult = domainService.ReverseAudit(db, billnumberId, billType, entity.BillCode, eid);
                    // A domain error result is rolled back and returned unchanged. Unlike Save,
                    // this method reports failures through ResultOutput instead of throwing.
                    if (handleResult.IsError())
                    {
                        db.Rollback();
                        return handleResult;
                    }
                    db.Commit();
                    return handleResult;
                }
                catch (BillHandleResultException ex)
                {
                    db.Rollback();
                    result.Error(ex.Message);
                    return result;
                }
                catch (Exception err)
                {
                    // Formatting the exception object puts its full text, not just its message,
                    // into both the log and the returned error.
                    var msg = string.Format("单据【{0}】反审核失败,失败原因：{1}", entity.BillCode, err);

                    Logger.Error(msg);
                    db.Rollback();
                    result.Error(msg);
                    return result;
                }
            }
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// Normalizes a save DTO: it fills the maker name for new bills, builds the comment and
        /// recomputes the header totals from the rows. It also splits the failure rows into per-row
        /// concession, reject and scrap totals and resets the audit state of uncoded bills. Details
        /// must hold at least one row, because the comment reads Details[0].FullName.
        /// </summary>
        private void PrepareData(SelfMadeQCBill_SaveDto input)
        {
            DealChecke(input);

            input.Comment = AutoCreateComment(input.Comment, input.WFullName,
                input.Details[0].FullName, input.EFullName);
            // Header totals are recomputed from the rows, so totals sent by the client are
            // overwritten; for example, detail Qty values of 5 and 3 give a TotalQty of 8.
            input.TotalQty = input.Details.Sum(a => a.Qty);
            input.QualifiedQty = input.Details.Sum(a => a.QualifiedQty);
            input.QualifiedFloatQty = input.Details.Sum(a => a.QualifiedFloatQty);

            // Failure totals come from the failure rows, so FailQty is the sum of their Qty
            // regardless of FailType.
            input.FailQty = input.QCFailDetails.Sum(a => a.Qty);
            input.FailFloatQty = input.QCFailDetails.Sum(a => a.FloatQty);

            //如果启用了不合格品原因，则按质检单表身的不合格类型，自动汇总质检单里每条记录的让步数量。
            if (input.QCFailDetails != null && input.QCFailDetails.Any())
            {
                // For each detail row, failure rows with the same RelativeRowID are summed by
                // FailType. For example, Concession rows of 2 and 1 give ConcessionQty 3 and one
                // Scrap row of 4 gives TrashQty 4, while rows with another RelativeRowID are
                // ignored.
                input.Details.ForEach(a =>
                {
                    a.ConcessionQty = input.QCFailDetails.Where(b => b.RelativeRowID == a.RelativeRowID && b.FailType == (int)QCFailType.Concession).Sum(b => b.Qty);
                    a.ConcessionFloatQty = input.QCFailDetails.Where(b => b.RelativeRowID == a.RelativeRowID && b.FailType == (int)QCFailType.Concession).Sum(b => b.FloatQty);
                    a.RejectQty = input.QCFailDetails.Where(b => b.RelativeRowID == a.RelativeRowID && b.FailType == (int)QCFailType.UnQuanlified).Sum(b => b.Qty);
                    a.RejectFloatQty = input.QCFailDetails.Where(b => b.RelativeRowID == a.RelativeRowID && b.FailType == (int)QCFailType.UnQuanlified).Sum(b => b.FloatQty);
                    a.TrashQty = input.QCFailDetails.Where(b => b.RelativeRowID == a.RelativeRowID && b.FailType == (int)QCFailType.Scrap).Sum(b => b.Qty);
                    a.TrashFloatQty = input.QCFailDetails.Where(b => b.RelativeRowID == a.RelativeRowID && b.FailType == (int)QCFailType.Scrap).Sum(b => b.FloatQty);
                });
            }
            // A bill with no BillCode that arrives with IfAudit 1 or 4 is reset to unaudited, with
            // IfAudit 0, Auditor 0 and no CheckTime.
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
        /// 单据生成备注规则
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="wfullname"></param>
        /// <param name="fullname"></param>
        /// <param name="efullname"></param>
        /// <returns></returns>
        string AutoCreateComment(string comment, string wfullname, string fullname, string efullname)
        {
            //根据参数生成
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                // Only an empty comment with AutoCreateResume switched on gets generated text,
                // built from the workshop, the first row's product name and the employee name.
                return string.Format("从【{0}】送检【{1}】等：{2}", wfullname, fullname, efullname);

            }
            else if (!string.IsNullOrEmpty(comment))
            {
                // A comment supplied by the user always wins over the generated text.
                return comment;
            }
            // Reached only when the comment is empty and AutoCreateResume is off; a null comment
            // therefore becomes an empty string.
            return string.Empty;
        }

        //新单据根据制单人获取制单人名称
        void DealChecke(SelfMadeQCBill_SaveDto input)
        {
            // Only new bills, meaning BillNumberID 0 or below, have MakerName looked up from
            // Maker; existing bills keep the name they were sent with.
            if (input.BillNumberID <= 0)
            {
                var makeName = string.Empty;
                // The helper returns the name through the ref argument, which starts empty.
                billAppUtils.FetchCheckeId(input.Maker, ref makeName);
                input.MakerName = makeName;
            }
        }

        /// <summary>
        /// Builds a key-value record of the bill's identity and the operation, then hands it to
        /// LogWrite. Draft is always true here, and operateeid is the session employee, which is
        /// separate from the bill's own eid.
        /// </summary>
        private void writeBillLogs(BillOperationType type, Bill_SelfMadeQCBillEntity entity)
        {
            // 记录单据操作日志
            var logEntity = new HashObject();
            logEntity.Add("billnumberid", entity.BillNumberId);
            logEntity.Add("billtype", entity.BillType);
            logEntity.Add("billcode", entity.BillCode);
            logEntity.Add("billdate", entity.BillDate);
            logEntity.Add("wid", entity.WID);
            logEntity.Add("eid", entity.EID);
            logEntity.Add("did", entity.DID);
            logEntity.Add("operationtype", type);//操作类型
            logEntity.Add("operateeid", SessionManager.EID);
            logEntity.Add("draft", true);//是否是草稿单
            logEntity.Add("ip", BillOperationLogHandler.GetIP());//ip
            LogWrite.BillOperation(logEntity);
        }
        #endregion

        #region 加载单据
        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public SelfMadeQCBillOutput LoadBill(LoadBillBaseDto obj)
        {
            // Reads the header and three row lists with stored procedures keyed by BillNumberID;
            // only the header call also passes BillType.
            using (var db = dbFactory.Create())
            {
                //从存储过程中查询数据
                var outputEntity = db.Query<SelfMadeQCBillOutput>("[Web_Stat_SelfMadePQIndexDraftQuery]", new
                {
                    BillNumberID = obj.BillNumberID,
                    BillType = obj.BillType
                }, null, true, null, CommandType.StoredProcedure).FirstOrDefault();

                // A missing header raises MessageException, so callers never receive a null bill.
                if (outputEntity == null)
                {
                    throw new MessageException("单据不存在");
                }

                //明细列表
                var Details = db.Query<QCBillDetail>("[Web_Stat_SelfMadeQCBillDetailDraftQuery]", new { BillNumberID = obj.BillNumberID }, null, true, null, CommandType.StoredProcedure).ToList();
                // Detail rows, failure rows and check items are attached as separate lists, which
                // later receive InOrOut tags 0, 1 and 2.
                outputEntity.Details = Details;
                //不合格列表  
                var QCFailDetails = db.Query<QCFailBillDetail>("[Web_Stat_SelfMadeQCFailBillDetailDraftQuery]", new { BillNumberID = obj.BillNumberID }, null, true, null, CommandType.StoredProcedure).ToList();
                outputEntity.QCFailDetails = QCFailDetails;
                //检验项列表
                var QCItemsDetails = db.Query<QCItemsDetail>("[Web_Stat_SelfMadeQCItemsQuery]", new { BillNumberID = obj.BillNumberID }, null, true, null, CommandType.StoredProcedure).ToList();

                outputEntity.QCItemsDetails = QCItemsDetails;

                //单据自定义列表-数据查询
                var userProvider = new QueryBillUserDefineDataProvider();
                QueryBillSelectorIndexDto dto = new QueryBillSelectorIndexDto();
                dto.BillNumberId = outputEntity.BillNumberID;
                dto.BillType = outputEntity.BillType;
                dto.DId = outputEntity.DID;
                dto.EId = outputEntity.EID;
                // Header custom fields are bound using the bill's id, type, department and
                // employee.
                userProvider.UserDefineIndexDataBind(dto, outputEntity);
                //单据自定义列表-数据查询
                QueryBillUserDefineDetailsDto detailDto = new QueryBillUserDefineDetailsDto();
                detailDto.BillNumberId = outputEntity.BillNumberID;
                detailDto.BillType = outputEntity.BillType;
                // All row-level custom values for the bill are fetched once and shared by the
                // three binding loops below.
                IList<BillUserDefineEntity> getDetails = userProvider.GetDetailsData(detailDto);
                // InOrOut marks which list a row belongs to (0 for details, 1 for failure rows, 2
                // for check items), and the same number goes to the binder so that each list takes
                // its own values from getDetails.
                if (outputEntity.Details.Count > 0)
                {
                    outputEntity.Details.ForEach(item =>
                    {
                        item.InOrOut = 0;
                        userProvider.SetUserDefineDetailsDataBinder(getDetails, item, 0);
                    });
                }

                if (outputEntity.QCFailDetails.Count > 0)
                {
                    outputEntity.QCFailDetails.ForEach(item =>
                    {
                        item.InOrOut = 1;
                        userProvider.SetUserDefineDetailsDataBinder(getDetails, item, 1);
                    });
                }

                if (outputEntity.QCItemsDetails.Count > 0)
                {
                    outputEntity.QCItemsDetails.ForEach(item =>
                    {
                        item.InOrOut = 2;
                        userProvider.SetUserDefineDetailsDataBinder(getDetails, item, 2);
                    });
                }

                return outputEntity;
            }
        }
        #endregion  

        #region -------------单据新增草稿

        /// <summary>
        /// 新建草稿单据
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public SelfMadeQCBillOutput NewBill(LoadBillBaseDto obj)
        {
            var defalutStype = billAppUtils.GetDefaultStype();
            // The draft carries only the requested id and type; InitLoadBillDto then fills in the
            // maker, date, stock type and a freshly generated bill code.
            var newDto = new SelfMadeQCBillOutput()
            {
                BillNumberID = obj.BillNumberID,
                BillType = obj.BillType.ToBillType(),
            };

            InitLoadBillDto(newDto);
            return newDto;
        }

        /// <summary>
        /// isGen is true when called from PQSendGenQCBill, so that the employee and department
        /// already on the DTO are used to build the bill code.
        /// </summary>
        void InitLoadBillDto(SelfMadeQCBillOutput newDto, bool isGen = false)
        {
            // The session user name serves as the maker name and, in the case below, also as the
            // employee name for the code.
            var linkCode = session.UserName();
            newDto.Maker = session.UserId;
            newDto.MakerName = linkCode;
            newDto.BillDate = DateTime.Now.FormatCN();

            // The default stock type fills SID and its name on the DTO; SID is also passed to code
            // generation.
            var stypeEntity = billAppUtils.GetDefaultStype();
            newDto.SID = stypeEntity.SID;
            newDto.SFullName = stypeEntity.SFullname;

            GetBillCodeEntity getEntity = new GetBillCodeEntity();
            getEntity.BillType = newDto.BillType;
            getEntity.BillNumberID = newDto.BillNumberID;
            getEntity.BillDate = newDto.BillDate;
            getEntity.SID = newDto.SID;
            getEntity.WFullName = newDto.WFullName;
            // When the BillEditEmployee setting is off and the user is not an admin, the code is
            // built with the current user and their department. An isGen call then replaces both
            // with the DTO's own values.
            if (!userConfig.BillEditEmployee && !session.IsAdmin())
            {
                getEntity.EFullName = linkCode;
                getEntity.DFullName = UserInfoSetting.DepartmentName;
            }
            if (isGen)
            {
                getEntity.EFullName = newDto.EFullName;
                getEntity.DFullName = newDto.DFullName;
            }
            getEntity.MakerName = linkCode;

            // The code is requested only after the type, id, date, stock type and names are set,
            // because GetBillCode receives all of them.
            newDto.BillCode = billAppUtils.BillCodeManager.GetBillCode(getEntity);
            newDto.GridType = userConfig.Gridtype;
            newDto.Draft = true;
        }
        #endregion

        #region 送检单转质检单
        /// <summary>
        /// Builds a row key from one random uppercase letter, then orderIndex, then length random
        /// digits, then rnd. For example, length 3, orderIndex 2 and rnd "105" could give "K2" +
        /// "481" + "105", which is K2481105.
        /// </summary>
        static string GenerateRandomString(int length, int orderIndex, string rnd)
        {
            // Seeded from the first four bytes of a new Guid, so each call gets its own seed.
            Random random = new Random(BitConverter.ToInt32(Guid.NewGuid().ToByteArray(), 0));
            StringBuilder sb = new StringBuilder();

            // 添加大写字母
            char uppercaseLetter = (char)random.Next('A', 'Z' + 1);
            // Random.Next excludes its upper bound, which is why 'Z' + 1 is used, so that Z can be
            // drawn.
            sb.Append(uppercaseLetter);

            // 拼接传入的整数
            sb.Append(orderIndex);

            // 生成剩余的随机字符
            for (int i = 0; i < length; i++)
            {
                // Each digit is 0 to 9, because the upper bound 10 is excluded.
                int randomDigit = random.Next(0, 10);
                sb.Append(randomDigit);
            }

            //ocx生成的随机值
            sb.Append(rnd);

            return sb.ToString();
        }

        #region 送检单转质检单
        /// <summary>
        /// 送检单转质检单-预览
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public SelfMadeQCBillOutput LoadPQSendBill(LoadSelfMadePQSendBillInput dto)
        {
            // The three reads below share db.Transaction; on any exception the transaction is
            // rolled back and the exception is rethrown.
            using (var db = dbFactory.Create())
            {
                db.BeginTransaction();
                try
                {
                    // The selected send-bill row ids are joined into a comma list for the stored
                    // procedures; an empty Ids list yields an empty string.
                    string Ids = string.Join(",", dto.Ids);
                    var outputEntity = new SelfMadeQCBillOutput();

                    //获取送检单主表                                    
                    SqlDbParameters param1 = new SqlDbParameters();
                    param1.Add("@billtype", dto.BillType);
                    param1.Add("@billnumberid", dto.BillNumberID);
                    #region 送检单主表sql
                    // Reads the send bill header with left joins, so a missing employee, workshop,
                    // department or stock type leaves its name and code null instead of dropping
                    // the row.
                    var sql1 = @"SELECT idx.EID
                                            ,e.FullName AS efullname
                                            ,e.usercode as eusercode                                            
                                            ,idx.DID
                                            ,d.FullName AS dfullname
                                            ,d.usercode as dusercode
                                            ,idx.wid
                                            ,idx.BillNumberID
                                            ,idx.BillType
                                            ,idx.SID
                                            ,S.FullName SFULLNAME
                                            ,s.usercode as susercode
                                            ,w.FullName  as wfullname
                                            ,w.usercode as wusercode
                                       FROM dbo.Bill_selfmadePQIndex idx
                                       LEFT JOIN dbo.Bas_Employee e ON e.EID = idx.EID
									   LEFT JOIN dbo.Bas_Workshop w ON w.WID = idx.WID
                                       LEFT JOIN dbo.Bas_Department d ON d.DID = idx.DID
									   LEFT JOIN Bas_SType S ON idx.SID = S.SID
                                       WHERE idx.BillNumberID=@billnumberid AND idx.BillType=@billtype";
                    #endregion

                    outputEntity = db.Query<SelfMadeQCBillOutput>(sql1, param1, db.Transaction).FirstOrDefault();
                    if (outputEntity == null)
                    {
                        // A send bill that does not exist for the given id and type stops the
                        // conversion with MessageException.
                        throw new MessageException("单据不存在");
                    }
                    //根据送检单主表数据调用存储过程获取送检单明细列表
                    SqlDbParameters param2 = new SqlDbParameters();
                    param2.Add("@BillType", dto.BillType);
                    param2.Add("@DetailID", Ids);
                    var Details = db.Query<QCBillDetail>("Web_Stat_SelfMadePQSendBillDetailQuery", param2, db.Transaction, true, null, CommandType.StoredProcedure).ToList();
                    // If none of the selected rows is returned by the procedure, the conversion
                    // stops with a localized exception.
                    if (!Details.Any())
                    {
                        throw new Exception(App_Lang.Applocation_Bill_Generate_QCToBuy_NotNeed);
                    }
                    outputEntity.Details = Details;

                    //根据送检单主表数据调用存储过程获送检单检验项列表
                    SqlDbParameters param3 = new SqlDbParameters();
                    param3.Add("@BillType", dto.BillType);
                    param3.Add("@DetailID", Ids);
                    var QCItemsDetails1 = db.Query<QCItemsDetail>("Web_Stat_selfmadePQItemsQuery", param3, db.Transaction, true, null, CommandType.StoredProcedure).ToList();
                    // Check items are reordered to follow the detail order: an item's position is
                    // the index of the first detail with the same FromBillID. An item that matches
                    // no detail gets -1 and sorts first.
                    var QCItemsDetails = QCItemsDetails1.OrderBy(b => Details.FindIndex(a => a.FromBillID == b.FromBillID)).ToList();
                    outputEntity.QCItemsDetails = QCItemsDetails;

                    //查询并赋值自定义索引
                    var userProvider = new QueryBillUserDefineDataProvider();
                    QueryBillSelectorIndexDto dto1 = new QueryBillSelectorIndexDto();
                    dto1.BillNumberId = dto.BillNumberID;
                    dto1.BillType = (Models.BillType)dto.BillType;
                    // A positive DID or EID in the input wins; otherwise the send bill's own
                    // department and employee are used.
                    dto1.DId = dto.DID > 0 ? dto.DID : outputEntity.DID;
                    dto1.EId = dto.EID > 0 ? dto.EID : outputEntity.EID;
                    dto1.DealBId = 0;
                    if (dto1.BillNumberId > 0)
                    {
                        // Header custom fields are bound only when a positive send-bill id was
                        // given.
                        userProvider.UserDefineIndexDataBind(dto1, outputEntity);
                    }
                    //查询并赋值明细表自定义列
                    QueryBillUserDefineDetailsDto detailDto = new QueryBillUserDefineDetailsDto();
                    // Row custom values are looked up under the send-bill type by the selected row
                    // ids, with BillNumberId set to 0.
                    detailDto.BillNumberId = 0;
                    detailDto.BillType = Models.BillType.SELFMADE_PQSENDBILL_VCHTYPE;
                    if (Ids != "")
                    {
                        // Each id is parsed with Convert.ToInt32, so a non-numeric entry throws
                        // and the transaction is rolled back.
                        detailDto.Ids = Ids.Split(',').ToList().Select(x => Convert.ToInt32(x)).ToList();
                    }
                    IList<BillUserDefineEntity> getDetails = userProvider.GetDetailsData(detailDto);//自定义明细列

                    //不同单据数据处理：转单ids
                    if (outputEntity.Details.Count > 0)
                    {
                        // order starts at 0 and is incremented before use, so the first detail row
                        // gets index 1.
                        int order = 0;
                        outputEntity.Details.ForEach(item =>
                        {
                            order++;
                            // For example, the second row with FromBillNumberID 12 and FromBillID
                            // 7 gets a key such as "Q2" + three digits + "127". This key ties the
                            // row to its check items here and to failure rows in PrepareData.
                            item.RelativeRowID = GenerateRandomString(3, order, $"{item.FromBillNumberID}{item.FromBillID}");
                            // Check items with the same FromBillID receive the row's key,
                            // quantities, product and task, dispatch and sales order links, so
                            // that they stay consistent with their detail row.
                            outputEntity.QCItemsDetails.Where(qcitem => item.FromBillID == qcitem.FromBillID).ToList().ForEach(p =>
                            {
                                p.RelativeRowID = item.RelativeRowID;
                                p.QualifiedQty = item.QualifiedQty;
                                p.FailQty = item.FailQty;
                                p.Qty = item.Qty;
                                p.PID = item.PID;
                                p.TaskBillID = item.TaskBillID; p.TaskBillNumberID = item.TaskBillNumberID; p.TaskBillType = item.TaskBillType; p.TaskBillCode = item.TaskBillCode;
                                p.DispatchBillcode = item.DispatchBillcode; p.DispatchBillNumberID = item.DispatchBillNumberID; p.DispatchBillType = item.DispatchBillType; p.DispatchBillID = item.DispatchBillID;
                                p.SaleOrderBillNumberID = item.SaleOrderBillNumberID; p.SaleOrderCode = item.SaleOrderCode;
                            });
                            userProvider.SetUserDefineDetailsDataBinder(getDetails, item);
                            // Setting BillNumberID to -1 and ID to 0 leaves each row unsaved and
                            // detached from its send-bill identity.
                            item.BillNumberID = -1;
                            item.ID = 0;
                        });

                    }
                    // The result is an unsaved QC bill with id -1 and the QC bill type, built from
                    // the send bill's data.
                    outputEntity.BillNumberID = -1;
                    outputEntity.BillType = Models.BillType.SELFMADE_QCBILL_VCHTYPE;
                    db.Commit();
                    return outputEntity;
                }
                catch (BillHandleResultException ex)
                {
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
        /// 送检单转质检单-生成
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public SelfMadeQCBillOutput PQSendGenQCBill(LoadSelfMadePQSendBillInput input)
        {
            // The preview either has at least one detail row or throws, so the First() calls below
            // have a row to read.
            var outputEntity = LoadPQSendBill(input);
            outputEntity.ImportType = -888;
            // isGen true keeps the send bill's employee and department when the bill code is
            // generated.
            InitLoadBillDto(outputEntity, true);
            // The comment names the source bill type, the first row's source code and product, the
            // QC bill type and the maker.
            outputEntity.Comment = string.Format(App_Lang.Applocation_Bill_Generate_Comment, Web.Models.BillTypeOfTable.GetBillName(Models.BillType.SELFMADE_PQSENDBILL_VCHTYPE), outputEntity.Details.First().FromBillCode, outputEntity.Details.First().FullName, Web.Models.BillTypeOfTable.GetBillName(outputEntity.BillType), outputEntity.MakerName);
            return outputEntity;
        }

        #endregion
        #endregion

        #region 生成生产收货单
        /// <summary>
        /// 检查生成生产收货单
        /// </summary>
        /// <param name="checkIdStrs">生产质检单明细ID字符串，逗号分隔</param>
        /// <returns></returns>
        public ResultOutput CheckGenReceiveBill(string checkIdStrs)
        {
            var results = new ResultOutput();
            var checkIds = new List<int>();
            // A null or empty id string returns an empty list without touching the database.
            if (!string.IsNullOrEmpty(checkIdStrs))
            {
                // Each comma-separated entry is parsed with Convert.ToInt64, so a non-numeric
                // entry throws.
                var detailIds = checkIdStrs.Split(',').Select(a => Convert.ToInt64(a)).ToList();
                using (var db = IocManager.Resolve<IDbContextFactory>().Create())
                {
                    // Keeps the selected QC rows whose product is neither StopBuy nor deleted,
                    // whose IsDone is 0 and which have some quantity still outstanding. For
                    // example, PQReachQty 10, ConcessionReachQty 2, RejectQty 1 and TrashReachQty
                    // 1 leave 6, so a row with ReachQty 4 qualifies.
                    checkIds = db.Queryable<Bill_SelfMadeQCBillDetailEntity>()
                        .InnerJoin<Bill_SelfMadePQSendBillDetailEntity>((a, b) => a.FromBillNumberID == b.BillNumberId && a.FromBillType == b.BillType && a.FromBillID == b.ID)
                        .InnerJoin<PtypeEntity>((a, b, c) => b.PID == c.PID)
                        .Where((a, b, c) => !c.StopBuy && !c.Deleted && detailIds.Contains(a.ID) && a.IsDone == 0 &&
                        (a.ConcessionReachQty < a.ConcessionQty || a.TrashReachQty < a.TrashQty || (a.ReachQty < (a.PQReachQty - (a.ConcessionReachQty + a.RejectQty + a.TrashReachQty))))).Select(a => a.ID).ToList();
                }
            }

            // Only the qualifying row ids are returned, so the caller can compare them with the
            // ids it sent.
            results.ResultData = checkIds;
            return results;
        }
        #endregion

        #region 检查生成生产报废单
        /// <summary>
        /// 检查是否有待生成的报废
        /// 检查待生成的报废
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public int CheckGenSelfMadeRejectBill(long billNumberID)
        {
            using (var db = dbFactory.Create())
            {
                // Counts the bill's failure rows with FailType 0 and IsBillRefer 0; any value
                // above zero means such rows remain.
                return db.ExecuteScalar<int>("select count(1) from Bill_SelfMadeQCFailBill where BillNumberID=@BillNumberID and FailType=0 and IsBillRefer=0", new { BillNumberID = billNumberID });
            }
        }
        #endregion

        /// <summary>
        /// 批量保存单据
        /// </summary>
        /// <param name="inputs">单据数据集</param>
        /// <param name="eid">操作人账套编码</param>
        /// <param name="billOperationType">操作类型</param>
        /// <returns>处理结果</returns>
        [IgnoreValidation]
        public BillBatchHandleResult GenerateBill(List<SelfMadeQCBill_SaveDto> inputs, int eid, BillOperationType billOperationType, IDbContext db = null)
        {
            // A null or empty list returns a ValidatorError result instead of throwing, so no
            // context is opened.
            if (inputs == null)
            {
                return new BillBatchHandleResult() { State = BillHandleState.ValidatorError, Message = "参数不能为空" };
            }

            if (!inputs.Any())
            {
                return new BillBatchHandleResult() { State = BillHandleState.ValidatorError, Message = "数据不能为空" };
            }

            // When the caller passes a context, this method never begins, commits, rolls back or
            // disposes it, leaving the transaction to the caller. Without one, it owns a new
            // context and transaction from start to finish.
            bool IsCommit = db == null;
            try
            {
                if (IsCommit)
                {
                    db = dbFactory.Create();
                    db.BeginTransaction();
                }
                //数据预处理
                foreach (var item in inputs)
                {
                    // Every DTO is prepared before the whole list is mapped, so each entity
                    // carries its derived totals and comment.
                    PrepareData(item);
                }
                var entity = mapper.Map<List<Bill_SelfMadeQCBillEntity>>(inputs);
                // The domain service saves the mapped bills in one call, using the given eid and
                // operation type on the same context.
                var handleResult = domainService.GenerateSave(entity, eid, billOperationType, db);
                if (IsCommit)
                {
                    db.Commit();
                }
                return handleResult;
            }
            catch (BillHandleResultException e)
            {
                if (IsCommit)
                {
                    db.Rollback();
                }
                // A domain-handled failure is returned as an Exception-state result whose message
                // ends with the domain's own message.
                return new BillBatchHandleResult() { State = BillHandleState.Exception, Message = string.Format(App_Lang.Applocation_Bill_Generate_Fail, Web.Models.BillTypeOfTable.GetBillName(Models.BillType.SELFMADE_QCBILL_VCHTYPE)) + e.HandleResult.Message };
            }
            catch (Exception e)
            {
                if (IsCommit)
                {
                    db.Rollback();
                }
                // Other exceptions are logged; the returned log id, when it is not empty, is
                // appended to the message so the entry can be found.
                string errorLogId = Logger.Error("生成生产质检单失败!", e);
                return new BillBatchHandleResult() { State = BillHandleState.Exception, Message = string.Format(App_Lang.Applocation_Bill_Generate_Fail, Web.Models.BillTypeOfTable.GetBillName(Models.BillType.SELFMADE_QCBILL_VCHTYPE)) + (!string.IsNullOrEmpty(errorLogId) ? "异常ID：" + errorLogId : string.Empty) };
            }
            finally
            {
                // Only a context created here is disposed; the null check covers the case where
                // Create itself threw.
                if (IsCommit && db != null)
                {
                    db.Dispose();
                }
            }
        }
    }

}
