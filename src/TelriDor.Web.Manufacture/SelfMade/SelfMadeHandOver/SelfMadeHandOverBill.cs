/*
 * Serves the self-made hand-over bill page and its AJAX web methods. Initialize picks the bill
 * object to put in the page context: a stored bill, one generated from a dispatch bill, or a new
 * blank bill. It also puts in the flags the page reads from configuration. The web methods mostly
 * pass work to resolved services: the bill managers for loading, saving and auditing, and the
 * domain services for tickets, acceptance bills and hand-overs. ReturnAudit, CreateReceiveBill,
 * IfAllHandOver and HandOverBack work on the database directly through a context they create
 * themselves. HandOverBack runs several guard queries, then its updates, all in one transaction.
 */
namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeHandOver
{
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Script;
    using TelriDor;
    using TelriDor.DbConnection;
    using TelriDor.Web.BillPublicService.Auditing;
    using TelriDor.Web.BillPublicService.Common;
    using TelriDor.Web.BillPublicService.Common.Dto;
    using TelriDor.Web.CommonModules.Selectors;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.BusinessLog;
    using TelriDor.Web.Core.Operator.Power;
    using TelriDor.Web.Core.Pages;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.FrameWorks.ControlsEx;
    using TelriDor.Web.Logger.BillOperationLog;
    using TelriDor.Web.Manufacture.Core;
    using TelriDor.Web.Manufacture.Core.Application;
    using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill;
    using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver;
    using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.LoadBill;
    using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.Save;
    using TelriDor.Web.Manufacture.Core.Domain.SelfMadeDispatchIndex;
    using TelriDor.Web.Manufacture.Core.Domain.SelfMadeHandOverIndex;
    using TelriDor.Web.Manufacture.Core.Entitys;
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.Auditing;
    using System;
    using System.Data;
    using System.Linq;
    using TelriDor.Web.Core.Billings.Exceptions;
    using DbType = System.Data.DbType;

    /// <summary>
    /// Page access needs a logged-in user and the SeePage power, as checked by
    /// SelfMadeHandOverBillLimitValidator.
    /// </summary>
    [NeedLogin, AuthorityProvider(typeof(SelfMadeHandOverBillLimitValidator), SelfMadeHandOverBillPagePowerItem.SeePage)]
    public class SelfMadeHandOverBill : BillBaseController<SelfMadeHandOverBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillTypes
        {
            // Every load, save and audit call in this controller passes this value as the bill
            // type, except RevokeAuditBill, which takes the type from its DTO.
            get { return BillType.SELFMADE_HANDOVERBILL_VCHTYPE; }
        }

        /// <summary>
        /// Set once in the constructor; Initialize and several web methods depend on it being
        /// resolved before they run.
        /// </summary>
        public IPublicAppService PublicAppService { get;  }
        public ISelfMadeHandOverAppService appSerivce { get; }

        /// <summary>
        /// Exactly one of three branches fills Context["Bill"], checked in order: a positive
        /// BillNumberId wins over the dispatch-generation flag, and the new-bill branch runs only
        /// when neither applies.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // The mapper is built before the branch but used only by the load and new-bill paths;
            // the dispatch path goes through the app service instead.
            var billManager = Resolve<ISelfMadeBillManager>();
            var billViewMapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(
                new LoadBillInputDto { BillNumberID = pageParams.BillNumberId, BillType = BillTypes }, BillTypes);
            if (pageParams.BillNumberId > 0)
            {
                // Any failure while loading, whatever its cause, is replaced by one generic
                // exception whose message says the bill does not exist or was deleted, so the
                // original error is not passed on.
                try
                {
                    Context["Bill"] = billManager.LoadBill<SelfMadeHandOverBillIndex_LoadBillDto, LoadBillInputDto>(
                        billViewMapper);
                }
                catch
                {
                    throw new Exception("单据不存在或者被删除！");
                }
            }
            else if (pageParams.IsSelfMadeDispatchGenBill)
            {
                // Only the dispatch-generated path sets FirstRefreshFormula, so the page gets that
                // flag only for bills built from a dispatch bill.
                Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
                // Builds the hand-over bill from the source dispatch bill, using the selected
                // detail IDs, the hand-over type and the source bill code from the page
                // parameters.
                Context["Bill"] = appSerivce.GenSelfMadeHandOverBillByDispatch(pageParams.FromBillNumberId, pageParams.DetailIDs, pageParams.HandOverType, pageParams.FromBillCode);
            }
            else
            {
                Context["Bill"] = billManager.NewBill<SelfMadeHandOverBillIndex_LoadBillDto, LoadBillInputDto>(
                    billViewMapper);
            }

            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            Context["isUseDoubleUnit"] = UserConfigSetting.DoubleUnit;
            // Goods-number use is turned on only when the user setting allows it and the public
            // service also reports that goods-number costing is allowed; either one being false
            // turns it off.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
        }
        /// <summary>
        /// The initializer runs at construction, so the logger is resolved before any web method
        /// can use it.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Resolve<ILogger>();
        public SelfMadeHandOverBill()
        {
            PublicAppService = Resolve<IPublicAppService>();
            appSerivce = Resolve<ISelfMadeHandOverAppService>();
        }
        /// <summary>
        /// Builds per-column visibility from the control-right table for this grid config and the
        /// current employee. Column 0 of each row is the control ID and column 1 is the visibility
        /// code.
        /// </summary>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            FxGridColumnsConfigCollection result = new FxGridColumnsConfigCollection();
            DataTable ctrlRightTable = this.PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            // With no rows, an empty collection is returned and the grid keeps its default column
            // settings.
            if (ctrlRightTable.Rows.Count > 0)
            {
                for (int i = 0; i < ctrlRightTable.Rows.Count; i++)
                {
                    string ctrlID = ctrlRightTable.Rows[i][0].ToString();
                    string visible = ctrlRightTable.Rows[i][1].ToString();
                    // Rows with an empty visibility value are skipped. A non-numeric value makes
                    // Convert.ToInt32 throw a FormatException.
                    if (!string.IsNullOrEmpty(visible))
                    {
                        var visibility = Convert.ToInt32(visible);
                        // The code maps 0 to hidden, 1 to visible and editable, and 2 to visible
                        // and read-only. Any other number adds nothing for that control.
                        if (visibility == 0)
                            result.AddVisible(ctrlID, false);
                        else if (visibility == 1)
                            result.Add(ctrlID, DatafieldStatus.Visible, DatafieldStatus.Editable);
                        else if (visibility == 2)
                            result.Add(ctrlID, DatafieldStatus.Visible, DatafieldStatus.ReadOnly);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeHandOverBillIndex_LoadBillDto LoadBill(long billnumberID)
        {
            // Same load path as the first branch of Initialize, but keyed by the argument instead
            // of the page parameters. Any failure is turned into the same generic not-found
            // exception.
            try
            {
                var billManager = Resolve<ISelfMadeBillManager>();
                var billViewMapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(
                    new LoadBillInputDto { BillNumberID = billnumberID, BillType = BillTypes }, BillTypes);
                return billManager.LoadBill<SelfMadeHandOverBillIndex_LoadBillDto, LoadBillInputDto>(billViewMapper);
            }
            catch
            {
                throw new Exception("单据不存在或者被删除！");
            }
        }
        [WebMethod]
        public SelfMadeHandOverBillIndex_LoadBillDto LoadDispatchBill(long billnumberid, BillType billType,
           int  handovertype, string relativeProductRowIDs)
        {
            // Passes all four arguments on unchanged to the app service.
            return appSerivce.LoadDispatchBill(billnumberid, billType, handovertype, relativeProductRowIDs);
        }
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return this.PublicAppService.GetBillCode(bill);
        }
        /// <summary>
        /// 获取默认单据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeHandOverBillIndex_LoadBillDto GetNewBillData(HashObject param)
        {
            // BillNumberID 0 asks the manager for a blank bill. The param argument is not read.
            var billManager = Resolve<ISelfMadeBillManager>();
            var billViewMapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(
                new LoadBillInputDto { BillNumberID = 0, BillType = BillTypes }, BillTypes);
            return billManager.NewBill<SelfMadeHandOverBillIndex_LoadBillDto, LoadBillInputDto>(billViewMapper);
        }

        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to these defaults: -1 for the bill number, 1 for the key
            // spelled "falg", and false for IsIni. All three are passed on with this page's bill
            // type.
            var billnumberID = param.GetValue<long>("billNumberID", -1);
            var falg = param.GetValue<int>("falg", 1);
            var isIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billnumberID, falg,isIni);
        }
        [WebMethod]
        public SelfMadeHandOverBillIndex_LoadBillDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Builds the bill from pageParams.BillNumberId through NewBill; the refreshparams
            // argument is not read.
            var billManager = Resolve<ISelfMadeBillManager>();
            var billViewMapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(
                new LoadBillInputDto { BillNumberID = pageParams.BillNumberId, BillType = BillTypes }, BillTypes);
            return billManager.NewBill<SelfMadeHandOverBillIndex_LoadBillDto, LoadBillInputDto>(
                    billViewMapper);
        }
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod, BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(SelfMadeHandOverBillIndex_SaveDto dto)
        {
            var billManager = Resolve<ISelfMadeBillManager>();
            // Tenant and employee are always overwritten from the session, so any values the
            // client sent in these fields are ignored.
            dto.TenantId = SessionManager.TenantId;
            dto.CurrentEID = SessionManager.EID;
            var billMapper = new DefaultBillObjectMapper<SelfMadeHandOverBillIndex_SaveDto>(dto, BillTypes);
            return billManager.Save<SelfMadeHandOverBillIndex_SaveDto>(billMapper);
        }
        /// <summary>
        /// 审批保存
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Auditing(SelfMadeHandOverBillIndex_SaveDto dto)
        {
            // Uses the auditing manager rather than the plain bill manager, with the same session
            // stamping as Save.
            var billManager = Resolve<ISelfMadeBillAuditingManager>();
            dto.TenantId = SessionManager.TenantId;
            dto.CurrentEID = SessionManager.EID;
            var billMapper = new DefaultBillObjectMapper<SelfMadeHandOverBillIndex_SaveDto>(dto, BillTypes);
            return billManager.Auditing<SelfMadeHandOverBillIndex_SaveDto>(billMapper);
        }

        /// <summary>
        /// 审核保存
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod, BillOperationLog(BillOperationType.AuditedPass)]
        public BillResultOutput Audit(SelfMadeHandOverBillIndex_SaveDto dto)
        {
            // The mapper keeps the dto reference, so the audit fields set on the next lines after
            // it is created are still seen by Save.
            var billManager = Resolve<ISelfMadeBillManager>();
            var billMapper = new DefaultBillObjectMapper<SelfMadeHandOverBillIndex_SaveDto>(dto, BillTypes);
            // An audit is a Save with the audit flag, the current time and the session employee as
            // auditor stamped on the DTO.
            dto.IfAudit = 1;
            dto.AuditTime = DateTime.Now;
            dto.Auditor = SessionManager.EID;
            dto.TenantId = SessionManager.TenantId;
            dto.CurrentEID = SessionManager.EID;
            var result = billManager.Save<SelfMadeHandOverBillIndex_SaveDto>(billMapper);
            // Follow-up documents are attempted only when the save returned a result marked OK
            // with a positive bill number. Otherwise the save result is returned as it is.
            if (result.Result != null && result.Result.Type == MsgType.WithOk && result.Result.BillNumberid > 0)
            {
                if (UserConfigSetting.alloprocessapprovedworkticket) //审核自制件派工时，通过审批自动生成工票
                {
                    // A failed ticket generation does not change the audit result's type; only its
                    // message is appended to the audit message.
                    var ticketResult = CreateTicketBill(result.Result.BillNumberid, 1); //审核重新生成
                    // A new line with the ticket code is added only when generation succeeded and
                    // returned a code. Otherwise the ticket result's own message is added, so a
                    // success with an empty code also falls to that branch.
                    if (ticketResult.Result.Type == MsgType.WithOk && !string.IsNullOrEmpty(ticketResult.Result.BillCode))
                        result.Result.Message += "\n已生成工票【" + ticketResult.Result.BillCode + "】";
                    else
                        result.Result.Message += "\n" + ticketResult.Result.Message;
                }
                // The client asks for acceptance-bill generation through this DTO flag. Its
                // outcome is added to the message the same way as the ticket result, and it runs
                // after ticket generation when both apply.
                if (dto.IfGenerateReceiveBill)
                {
                    var qcBillResult = CreateReceiveBill(result.Result.BillNumberid);
                    if (qcBillResult.Result.Type == MsgType.WithOk && !string.IsNullOrEmpty(qcBillResult.Result.BillCode))
                        result.Result.Message += "\n已生成完工验收单【" + qcBillResult.Result.BillCode + "】";
                    else
                        result.Result.Message += "\n" + qcBillResult.Result.Message;
                }
            }
            return result;
        }

        /// <summary>
        /// 返审
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo ReturnAudit(long BillNumberID)
        {
            var result = new ResultInfo();

            try
            {
                // The context here gets no BeginTransaction call; dbContext.Transaction is passed
                // to the stored procedure as it is.
                using (var dbContext = (IocInstance.Resolve<IDbContextFactory>()).Create())
                {
                    var dbparams = new SqlDbParameters();
                    dbparams.Add("@billNumberID", BillNumberID);
                    dbparams.Add("@billType", (int)BillTypes);
                    // The procedure reports its outcome through two output parameters: an integer
                    // code and a message, which are read back after Execute.
                    dbparams.AddOutParams("@intReturnValue", 0, DbType.Int32);
                    dbparams.AddOutParams("@strMsg", "", DbType.String);
                    dbContext.Execute("GP_SelfMadeHandOverBill_ReturnAudit", dbparams, dbContext.Transaction, commandType: CommandType.StoredProcedure);

                    var intReturnValue = dbparams.Get<int>("@intReturnValue");
                    var strMsg = dbparams.Get<string>("@strMsg");

                    // Any non-zero code counts as failure, and the procedure's message is
                    // returned. Only zero goes on to the operation log and success.
                    if (intReturnValue != 0)
                    {
                        result.Code = "FAILURE";
                        result.Msg = strMsg;
                        return result;
                    }
                }
                // The reverse-audit log entry is written after the context is disposed, and only
                // on the success path.
                BillOperationLogHandler.RecordBillOperationLog(BillNumberID, (int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE, "dbo.Bill_SelfMadeHandOverIndex", true, BillOperationType.ReverseAudit);
                result.Success(string.Empty);
                return result;
            }

            catch (Exception ex)
            {
                IocInstance.Log.Error(ex);
                result.Code = "FAILURE";
                result.Msg = ex.Message;
                return result;
            }
        }
        [WebMethod, BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(SelfMadeHandOverBillIndex_SaveDto enity)
        {
            // Builds the revoke request from the DTO's bill number and bill type plus the session
            // employee, and returns the provider's result unchanged.
            var revokeAuditProvide = Resolve<IBillAuditingProvider>();
            var model = new RevokeAuditParams();
            model.BillnumberID = enity.BillNumberID;
            model.BillType = enity.BillType;
            model.EID = SessionManager.EID;
            return revokeAuditProvide.RevokeAuditBill(model);
        }
        
        /// <summary>
        /// 生成工票
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput CreateTicketBill(long billnumberID, int generateType)
        {
            // Also called by Audit. The generateType value is passed to the domain service
            // unchanged.
            var domainService = IocInstance.Resolve<SelfMadeHandOverDomainService>();
            return domainService.CreateTicketBill(billnumberID, SessionManager.EID, SessionManager.TenantId, generateType);
        }
        [WebMethod]
        public BillResultOutput OpenTicketBill(long billnumberID, int generateType)
        {
            // Calls the same domain method as CreateTicketBill, differing only in the three extra
            // arguments.
            var domainService = IocInstance.Resolve<SelfMadeHandOverDomainService>();
            return domainService.CreateTicketBill(billnumberID, SessionManager.EID, SessionManager.TenantId, generateType, false, null, true);
        }
        /// <summary>
        /// 生成完工验收单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput CreateReceiveBill(long billnumberID)
        {
            // The domain service needs the source dispatch bill number, so it is looked up first
            // from this hand-over bill's rows.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbparams = new SqlDbParameters();
                dbparams.Add("@billNumberID", billnumberID);
                dbparams.Add("@billType", (int)BillTypes);
                // Takes frombillnumberid from the first matching row only, so a hand-over bill
                // whose rows come from several dispatch bills gives just one of them here.
                var dispatchNumberid = dbContext.QueryFirstOrDefault<long>(@"select top 1 frombillnumberid from bill_selfmadehandoverbill where billnumberid=@billNumberID and billtype=@billtype ", dbparams);
                var domainService = IocInstance.Resolve<SelfMadeDispatchDomainService>();
                // The hand-over bill number is passed along with the dispatch bill number and the
                // session employee.
                return domainService.CreateReceiveBill(dispatchNumberid, SessionManager.EID, billnumberID);
            }
        }
        /// <summary>
        /// 是否全部移交
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <returns></returns>
        [WebMethod]
        public string IfAllHandOver(long billnumberid)
        {
            // Returns an empty string when every multi-hand-over row of the bill has ishandover
            // set. Otherwise it returns a message naming the product and procedure of the first
            // row still open.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var dbparams = new SqlDbParameters();
                    dbparams.Add("@billNumberID", billnumberid);
                    // Joins each open multi-hand-over row to its hand-over detail and then to the
                    // product and procedure master tables, so a row with no matching master record
                    // is not found.
                    IHashObject info = dbContext.SelectFirstRow(@"select top 1 p.fullname as pfullname,f.fullname as fullname from bill_selfmadehandoverbill_multihandover A INNER JOIN bill_selfmadehandoverbill B ON A.BillID = B.ID 
                                                  INNER JOIN bas_ptype P on B.PID = P.PID INNER JOIN Bas_Procedure F ON F.ProcedureID = B.ProcedureID where A.BillNumberID = @BillNumberID and A.ishandover = 0 ", dbparams);
                    if (info != null)
                    {
                        var pfullname = info.GetValue<string>("pfullname", "");
                        var fullname = info.GetValue<string>("fullname", "");
                        return "【" + pfullname + "】【" + fullname + "】存在未移交记录！";
                    }
                    return "";
                }
                catch (Exception)
                { return ""; }
            }
        }
        /// <summary>
        /// Reverses the hand-over of one detail row (ID) of a bill. Guard checks run in order and
        /// each can return a failure before any write. Only after all of them pass does the method
        /// reset quantities, delete the multi-hand-over records and refresh totals, inside one
        /// transaction.
        /// </summary>
        [WebMethod]
        public BillResultOutput HandOverBack(long BillNumberID,long ID)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // The transaction starts before the first read, so the guards and the later
                    // writes all run on dbContext.Transaction.
                    dbContext.BeginTransaction();
                    var dbparams = new SqlDbParameters();
                    dbparams.Add("@BillNumberID", BillNumberID);
                    dbparams.Add("@ID", ID);
                    var thisentity = dbContext.QueryFirstOrDefault<TelriDor.Web.Manufacture.Core.Entitys.Bill_SelfMadeHandOverBill_Entity>("Select * from Bill_SelfmadeHandOverBill where ID = @ID", dbparams, dbContext.Transaction);
                    if (thisentity == null)
                        return BillResultOutput.Failed("该记录不存在！");
                    // Looks for hand-over records of the next procedure for the same dispatch row
                    // in this bill. If any exist, the later step must be reversed first, which
                    // keeps the chain consistent.
                    var nextList = dbContext.Select(@"Select top 1 1 from bill_selfmadehandoverbill A    
                    INNER JOIN (select NextProcedureID,fromdispatchbillid from bill_selfmadehandoverbill where billnumberid=@BillNumberID and id=@ID) B on A.ProcedureID = B.NextProcedureID AND A.fromdispatchbillid = B.fromdispatchbillid
                    INNER JOIN Bill_SelfMadeHandOverBill_MultiHandOver C on A.billnumberid = C.billnumberid and A.ID = C.BillID and A.billtype = C.BillType WHERE A.BillNumberID=@BillNumberID", dbparams, dbContext.Transaction);
                    if (nextList != null && nextList.Count > 0)
                        return BillResultOutput.Failed("请先退回下一道工序移交记录！");
                    // Finds whether the dispatch row behind this hand-over has already received
                    // quantity (ReceiveQty > 0).
                    var qcList = dbContext.Select(@"Select top 1 1 from bill_selfmadedispatchbill A
                    INNER JOIN bill_selfmadedispatchbill_procedureflow B on A.BillNumberID = B.BillNumberID AND A.RelativeProductRowID = B.RelativeProductRowID
                    INNER JOIN bill_selfmadehandoverbill C ON B.BillNumberID = C.FromBillNumberID AND B.ID = C.FromBillID AND B.BillType = C.FromBillType
                    where A.ReceiveQty > 0 and C.BillNumberID = @BillNumberID AND C.ID = @ID ", dbparams, dbContext.Transaction);
                    if (qcList != null && qcList.Count > 0)
                    {
                        // Received quantity blocks the reversal only for procedure type 2 or when
                        // the completion-check setting is on. In other cases the reversal goes
                        // ahead.
                        if (thisentity.ProcedureType == 2 || UserConfigSetting.alloprocesscompletecheck)
                            return BillResultOutput.Failed("移交退回后不满足产成品完工验收条件，不允许退回！");
                    }
                    // A ticket created from this hand-over row blocks the reversal, and the first
                    // ticket's bill code is put into the message.
                    var ticketList = dbContext.Select(@"Select top 1 C.billcode from bill_selfmadehandoverbill A  
                                              INNER JOIN bill_selfmadeticketbill B ON B.FromBillNumberID = A.BillNumberID AND B.FromBillID = A.ID AND B.FromBillType = A.BillType
                                              INNER JOIN Bill_SelfMadeTicketIndex C ON C.BillNumberID = B.BillNumberID AND C.BillType = B.BillType
                                              where A.BillNumberID = @BillNumberID and A.ID = @ID ", dbparams, dbContext.Transaction);
                    if (ticketList != null && ticketList.Count > 0)
                        return BillResultOutput.Failed("该移交记录已关联工票【" + ticketList[0].GetValue<string>("billcode") + "】，请删除后再移交退回！");
                    // This check runs only when self-made QC is enabled. It blocks rows with
                    // NextProcedureID 0 whose dispatch row has procedure type 2 and a positive
                    // PQReachQty.
                    if (UserConfigSetting.AllowSelfMadeQC)
                    {
                        var qcCheckList = dbContext.Select(@"Select top 1 1 from bill_selfmadedispatchbill A
                        INNER JOIN bill_selfmadedispatchbill_procedureflow B on A.BillNumberID = B.BillNumberID AND A.RelativeProductRowID = B.RelativeProductRowID
                        INNER JOIN bill_selfmadehandoverbill C ON B.BillNumberID = C.FromBillNumberID AND B.ID = C.FromBillID AND B.BillType = C.FromBillType
                        where C.BillNumberID = @BillNumberID AND A.ProcedureType = 2 AND C.ID = @ID AND C.NextProcedureID = 0 AND A.PQReachQty > 0 ", dbparams, dbContext.Transaction);
                        if (qcCheckList != null && qcCheckList.Count > 0)
                            return BillResultOutput.Failed("移交退回后不满足产成品送检条件，不允许退回！");
                    }
                    // Zeroes this row's hand-over, qualified, concession and scrap quantities and
                    // its Maker. It then sets ReceiveQty of the next procedure's row to the sum of
                    // HandOverQty over rows with the same NextProcedureID and FromDispatchBillID.
                    // For example, if this row had 4 and a sibling has 3, the next row's
                    // ReceiveQty becomes 3, since this row now counts as 0.
                    dbContext.Execute(@"Update A set A.HandOverQty=0,A.QualifiedQty=0,A.ConcessionQty=0,A.MaterialScrapQty=0,A.SelfMadeScrapQty=0,Maker=0 FROM bill_selfmadehandoverbill A where A.BillNumberID = @BillNumberID and A.ID = @ID;
                             Update A Set A.ReceiveQty = ISNULL(B.HandOverQty,0) from bill_selfmadehandoverbill A 
                             INNER JOIN(Select BillNumberID, NextProcedureID, Sum(HandOverQty) AS HandOverQty, FromDispatchBillID
                             From bill_selfmadehandoverbill
                             where NextProcedureID = (SELECT NextProcedureID From bill_selfmadehandoverbill where ID = @ID) AND BillNumberID = @BillNumberID
                             AND FromDispatchBillID = (SELECT FromDispatchBillID From bill_selfmadehandoverbill where ID = @ID)
                             Group By BillNumberID, NextProcedureID, FromDispatchBillID) B ON A.ProcedureID = B.NextProcedureID and A.FromDispatchBillID = B.FromDispatchBillID and A.BillNumberID = B.BillNumberID 
                             WHERE A.BillNumberID = @BillNumberID;
                             Delete from Bill_SelfMadeHandOverBill_MultiHandOver where BillID = @ID AND BillNumberID = @BillNumberID;
                             Delete from Bill_SelfMadeHandOverBill_MultiHandOver_Qty where BillID = @ID AND BillNumberID = @BillNumberID;", dbparams, dbContext.Transaction);
                    var domainService = IocInstance.Resolve<SelfMadeHandOverDomainService>();
                    // Reads the dispatch bill numbers behind this detail within the same
                    // transaction, so that RefreshHandOverQty can recompute from the updated rows
                    // before commit.
                    var dispatchNumberids = dbContext.Query<long>(@"select distinct frombillnumberid from bill_selfmadehandoverbill where ID = @ID", dbparams, dbContext.Transaction).ToList();
                    domainService.RefreshHandOverQty(BillNumberID,(int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE, dbContext, dispatchNumberids);
                    dbContext.Commit();
                    return new BillResultOutput(new BillHandleResult
                    {
                        Type = MsgType.WithOk,
                        State = BillHandleState.Success,
                        Message = "移交退回成功！",
                    });
                }
                catch (BillHandleResultException ex)
                {
                    Logger.Error("移交退回失败:明细ID:"+ID, ex);
                    dbContext.Rollback();
                    return new BillResultOutput(ex.HandleResult);
                }
                catch (Exception ex)
                {
                    // Other exceptions are rolled back, and the log ID returned by the logger,
                    // when not empty, is added to the failure message.
                    var logId = Logger.Error("移交退回异常", ex);
                    dbContext.Rollback();
                    return BillResultOutput.Failed("移交退回失败！" + (!string.IsNullOrEmpty(logId) ? "异常ID：" + logId : string.Empty));
                }
            }
        }
        [WebMethod]
        public BillResultOutput HandOver(SelfMadeHandOverBillDetail_SaveDto detail)
        {
            var domainService = IocInstance.Resolve<SelfMadeHandOverDomainService>();
            // The whole hand-over of one detail is handled by the domain service. This controller
            // adds nothing to it.
            return domainService.HandOver(detail);
        }
        [WebMethod]
        public SelfMadeHandOverDomainService.EHandOverData GetEHandOverData(int EID)
        {
            var domainService = IocInstance.Resolve<SelfMadeHandOverDomainService>();
            // The employee ID comes from the caller, not from the session.
            return domainService.GetEHandOverData(EID);
        }
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Returns the load URL for any bill type passed in, not only hand-over bills.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }
        [WebMethod]
        public object GetDisPatchProcedureDetail(int billnumberID, string relativeProductRowIDs)
        {
            // Returns only the detail rows of the loaded dispatch bill, not its header.
            return this.appSerivce.LoadDispatchBill(billnumberID, BillType.SELFMADE_DISPATCHBILL_VCHTYPE, 2 /* the handover type whose flow rows LoadDispatchBill narrows to relativeProductRowIDs */, relativeProductRowIDs).Details;
        }
    }
}
