/*
 * Builds, imports, audits and posts self-made production tickets. New bills get a header and a
 * bill code from the session and the default stype. Saved bills are read back through stored
 * procedures. Task, dispatch and hand-over bills become ticket drafts through the domain service,
 * with header fields, a fresh bill number and a bill code overlaid from the public app service.
 * Every load path then binds user-defined fields and attaches custom assistant units per product
 * ID. Auditing checks that no detail row has been claimed, verifies and maker-audits the bill, and
 * on a passed audit writes report progress back through the domain service.
 */
using Galbenia.AutoMappers;
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Galbenia.Dependency;

using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeTicketIndex;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Config;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;
using TelriDor.DbConnection;
using System.Data;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket
{
    [IocServiceNamed("SELFMADE_TICKET_VCHTYPE")]
    public partial class SelfMadeTicketAppService :
        BillBaseAppProvider,
        ISelfMadeTicketAppService,
        IBillAuditDataHandler
    {
        /// <summary>
        /// 领域层的服务注入
        /// </summary>
        protected readonly SelfMadeTicketDomainService domainService;

        /// <summary>
        /// Built in the constructor from the base class's logger, define manager and session, so it
        /// shares their state; it supplies the bill-code manager, the default stype and user-define
        /// binding.
        /// </summary>
        protected BillAppUtils billAppUtils;
        /// <summary>
        /// Set from the configuration's factory in the constructor; every method that opens its own
        /// connection creates it here and disposes it in a using block.
        /// </summary>
        public TelriDor.DbConnection.IDbContextFactory dbFactory { get; set; }

        /// <summary>
        /// Supplies new-bill headers, bill codes and stock queries for the generate-ticket and
        /// stock methods.
        /// </summary>
        public IPublicAppService PublicAppService;

        /// <summary>
        /// Save, SavePass and Pass all delegate to this provider.
        /// </summary>
        private SelfMadeTicketBillSavePassProvider savePassProvider;

        /// <summary>
        /// Resolved from the container in the constructor rather than injected; it turns custom
        /// assistant data into per-PID unit lists and converts quantities with them.
        /// </summary>
        protected PTypeAsBillAppService ptypeAsBillApp;

        public SelfMadeTicketAppService(
            IBillAppConfiguration configuration
            , SelfMadeTicketDomainService domainService
            , IPublicAppService publicAppService
            , SelfMadeTicketBillSavePassProvider savePassProvider
            )
            : base(configuration)
        {
            dbFactory = configuration.DBFactory;
            this.domainService = domainService;
            this.billAppUtils = new BillAppUtils(this.Logger, defineManager, dbFactory,this.session);
            this.savePassProvider = savePassProvider;
            this.PublicAppService = publicAppService;
            ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();
        }

        /// <summary>
        /// 公开获取单据
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public string GetBillCode(GetBillCodeEntity code)
        {
            // Passes the caller's entity through unchanged to AlwaysGetBillCode, whereas NewBill
            // builds its own entity and calls GetBillCode.
            return billAppUtils.BillCodeManager.AlwaysGetBillCode(code);
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(SelfMadeTicketBillIndex_SaveDto input)
        {
            return savePassProvider.Save(input);
        }

        /// <summary>
        /// 加载新单
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public SelfMadeTicketBillIndex_LoadBillDto NewBill(LoadBillInputDto obj)
        {
            // Builds a blank draft header without touching the database directly: the maker comes
            // from the session, the date is now, and the stype comes from the utilities' default
            // row.
            SelfMadeTicketBillIndex_LoadBillDto dto = new SelfMadeTicketBillIndex_LoadBillDto();
            dto.Maker = session.UserId;
            dto.MakerName = session.UserName();
            dto.BillDate = System.DateTime.Now.FormatCN();
            StypeEntity sDefaultRow = billAppUtils.GetDefaultStype();
            dto.SID = sDefaultRow.SID;
            dto.SFullName = sDefaultRow.SFullname;
            #region 单据号
            var queryBillCode = new GetBillCodeEntity();
            queryBillCode.BillType = obj.BillType;
            queryBillCode.BillNumberID = obj.BillNumberID;
            queryBillCode.BillDate = dto.BillDate;
            queryBillCode.SID = dto.SID;
            
            // When the user config does not allow editing the employee and the user is not an
            // admin, the code request also carries the current user name and department, so the
            // generated code can depend on them.
            if (!UserConfigSetting.BillEditEmployee && !SessionManager.IsAdmin)
            {
                queryBillCode.EFullName = SessionManager.UserName;
                queryBillCode.DFullName = UserInfoSetting.DepartmentName;
            }
            queryBillCode.MakerName = SessionManager.UserName;
            dto.BillCode = billAppUtils.BillCodeManager.GetBillCode(queryBillCode);
            #endregion
            dto.GridType = userConfig.Gridtype;
            // New bills always start as drafts; only the header is filled and no details are set
            // here.
            dto.Draft = true;
            return dto;
        }
        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public SelfMadeTicketBillIndex_LoadBillDto LoadBill(LoadBillInputDto input)
        {
            var dto = new SelfMadeTicketBillIndex_LoadBillDto();
            using (var db = dbFactory.Create())
            {
                // The header and its details come from two stored procedures keyed by the same
                // bill number and the BillType cast to int; FirstOrDefault gives only the first
                // header row.
                dto = db.Query<SelfMadeTicketBillIndex_LoadBillDto>("[Web_SelfMadeIndexQuery_Ticket]", new { input.BillNumberID, BillType = (int)input.BillType }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                var details = db.Query<SelfMadeTicketBillDetail_LoadBillDto>("[Web_SelfMadeTicketDetailsQuery]", new { input.BillNumberID, BillType = (int)input.BillType }, commandType: CommandType.StoredProcedure).ToList();
                dto.details = details;
                dto.GridType = userConfig.Gridtype;

                // Header user-define values are bound from the loaded bill's own number, type,
                // department and employee.
                var userDefineManager = new QueryBillUserDefineDataProvider();
                userDefineManager.UserDefineIndexDataBind(new QueryBillSelectorIndexDto
                {
                    BillNumberId = dto.BillNumberID,
                    BillType = dto.BillType,
                    DId = dto.DID,
                    EId = dto.EID
                }, dto);

                var userDefineDetsils = userDefineManager.GetDetailsData(new QueryBillUserDefineDetailsDto { BillNumberId = dto.BillNumberID, BillType = dto.BillType });
                //多辅助
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(input.BillNumberID, (int)input.BillType);
                // TryGetValue overwrites assData for every row; rows whose PID has no assistant
                // entry keep their existing unit values.
                var assData = new List<TelriDor.Web.Models.Bill.Assistant>();
                dto.details.ForEach(item =>
                {
                    if (assistant.TryGetValue(item.PID, out assData))
                    {
                        item.CustomAssistantUnits = assData;
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, assData);
                    }
                    // Rows of a saved ticket are marked 0 here, while task imports mark theirs 1.
                    item.InOrOut = 0;
                    SetUserDefineDetailsDataBinder<SelfMadeTicketBillDetail_LoadBillDto>(userDefineDetsils, item);
                });
            }
            return dto;
        }
        /// <summary>
        /// 导入生产任务单
        /// </summary>
        /// <param name="billnumberIDs"></param>
        /// <returns></returns>
        public SelfMadeTicketBillIndex_LoadBillDto LoadTaskBill(string billnumberIDs,string productdetailids)
        {

            // The connection is wrapped in a DomainEntityContext so the domain service queries
            // through it; both are disposed when the using block ends.
            using (var db = dbFactory.Create())
            {
                try
                {
                    var dbContext = new DomainEntityContext(db);
                    var dto = domainService.LoadTaskBill(dbContext, billnumberIDs, productdetailids);
                    var userDefineManager = new QueryBillUserDefineDataProvider();
                    // Header user-define binding is skipped for an empty ID string, matching the
                    // domain service, which fills employee and department only when IDs are given.
                    if (billnumberIDs != "")
                    {
                        userDefineManager.UserDefineIndexDataBind(new QueryBillSelectorIndexDto
                        {
                            BillNumberId = dto.BillNumberID,
                            BillType = dto.BillType,
                            DId = dto.DID,
                            EId = dto.EID
                        }, dto);
                    }

                    #region 明细赋值
                    // The details request uses bill number 0 rather than a saved bill, since the
                    // imported rows do not belong to one yet.
                    var userDefineDetsils = new QueryBillUserDefineDetailsDto 
                    { 
                        BillNumberId = 0, 
                        BillType = dto.BillType 
                    };
                    if (dto.details.Count > 0)
                    {
                        dto.details.ForEach(item => {
                            // Imported task rows are marked 1, unlike rows of a saved ticket,
                            // which are marked 0.
                            item.InOrOut = 1;
                            item.ID = item.FromBillID;
                            item.BillNumberID = item.FromBillNumberID;

                            //此句不能删除，明细行自定义只用关联任务生成的行情况
                            item.ID = 0;
                            item.BillNumberID = -1;

                        });
                    }
                    // The header is stamped with -1 and the receive-bill type; the dispatch and
                    // hand-over imports use the ticket type instead.
                    dto.BillNumberID = -1;
                    dto.BillType = BillType.SELFMADE_RECEIVEBILL_VCHTYPE;
                    #endregion

                    return dto;
                }
                catch (BillHandleResultException bEx)
                {
                    throw bEx;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// 导入生产派工单
        /// </summary>
        /// <param name="billnumberIDs"></param>
        /// <returns></returns>
        public SelfMadeTicketBillIndex_LoadBillDto LoadDispatchBill(long billnumberid, BillType billType, string procedureFlowIds)
        {

            using (var db = dbFactory.Create())
            {
                try
                {
                    var dbContext = new DomainEntityContext(db);
                    // The domain service returns only details, so the header user-define binding
                    // below uses whatever number, type, department and employee the new DTO holds
                    // by default.
                    var dto = domainService.LoadDispatchBill(dbContext, billnumberid, billType, procedureFlowIds);
                    var userDefineManager = new QueryBillUserDefineDataProvider();
                     {
                        userDefineManager.UserDefineIndexDataBind(new QueryBillSelectorIndexDto
                        {
                            BillNumberId = dto.BillNumberID,
                            BillType = dto.BillType,
                            DId = dto.DID,
                            EId = dto.EID
                        }, dto);
                    }

                    var userDefineDetsils = new QueryBillUserDefineDetailsDto { BillNumberId = dto.BillNumberID, BillType = dto.BillType };
                    // The custom assistant data is fetched with the dispatch bill type and the
                    // procedure-flow IDs, then converted to a dictionary keyed by product ID.
                    IDictionary<int, List<TelriDor.Web.Models.Bill.Assistant>> assistant = ptypeAsBillApp.ConvertAssistantData(ptypeAsBillApp.GetCustomAssistant((int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE, procedureFlowIds));
                    foreach (var detail in dto.details)
                    {
                        var assData = new List<TelriDor.Web.Models.Bill.Assistant>();
                        if (assistant.TryGetValue(detail.PID, out assData))
                        {
                            detail.CustomAssistantUnits = assData;
                            detail.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(detail.Qty, assData);
                        }
                        // Each row is re-stamped as a ticket row with number -1 and ID 0, so no
                        // row keeps the identity of the source dispatch bill.
                        detail.BillType = (int)BillType.SELFMADE_TICKET_VCHTYPE;
                        detail.BillNumberID = -1;
                        detail.ID = 0;
                    }
                    // The header gets the same -1 number and ticket type as its rows.
                    dto.BillNumberID = -1;
                    dto.BillType = BillType.SELFMADE_TICKET_VCHTYPE;
                    return dto;
                }
                catch (BillHandleResultException bEx)
                {
                    throw bEx;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// 导入生产交接单
        /// </summary>
        /// <param name="billnumberIDs"></param>
        /// <returns></returns>
        public SelfMadeTicketBillIndex_LoadBillDto LoadHandOverBill(long billnumberid, BillType billType, string Ids, int introducemode)
        {

            using (var db = dbFactory.Create())
            {
                try
                {
                    var dbContext = new DomainEntityContext(db);
                    // The IDs and introduce mode are passed straight to the hand-over stored
                    // procedure; the header again starts from default values.
                    var dto = domainService.LoadHandOverBill(dbContext, billnumberid, billType, Ids, introducemode);
                    var userDefineManager = new QueryBillUserDefineDataProvider();
                    {
                        userDefineManager.UserDefineIndexDataBind(new QueryBillSelectorIndexDto
                        {
                            BillNumberId = dto.BillNumberID,
                            BillType = dto.BillType,
                            DId = dto.DID,
                            EId = dto.EID
                        }, dto);
                    }

                    var userDefineDetsils = new QueryBillUserDefineDetailsDto { BillNumberId = dto.BillNumberID, BillType = dto.BillType };
                    // Assistant data is looked up with the dispatch bill type constant and the
                    // hand-over detail IDs, then keyed by product ID.
                    IDictionary<int, List<TelriDor.Web.Models.Bill.Assistant>> assistant = ptypeAsBillApp.ConvertAssistantData(ptypeAsBillApp.GetCustomAssistant((int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE, Ids));
                    foreach (var detail in dto.details)
                    {
                        var assData = new List<TelriDor.Web.Models.Bill.Assistant>();
                        if (assistant.TryGetValue(detail.PID, out assData))
                        {
                            detail.CustomAssistantUnits = assData;
                            detail.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(detail.Qty, assData);
                        }
                        // As with dispatch imports, rows lose their source identity and become
                        // ticket rows numbered -1 with ID 0.
                        detail.BillType = (int)BillType.SELFMADE_TICKET_VCHTYPE;
                        detail.BillNumberID = -1;
                        detail.ID = 0;
                    }
                    dto.BillNumberID = -1;
                    dto.BillType = BillType.SELFMADE_TICKET_VCHTYPE;
                    return dto;
                }
                catch (BillHandleResultException bEx)
                {
                    throw bEx;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 生产任务单生成生产工票
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        public SelfMadeTicketBillIndex_LoadBillDto GenSelfMadeTicketBill(long billnumberID)
        {
            // Loading and checking the task bill comes first; it throws if the bill is missing,
            // unaudited or has nothing to report, so no header or code is requested in those
            // cases.
            var dto = LoadSelfMadeTaskBill(billnumberID);

            // The fresh ticket header overwrites the import's date, type, number, maker and stype,
            // replacing the -1 placeholders from the load.
            BillHeaderDto headerDto = PublicAppService.NewBill(BillType.SELFMADE_TICKET_VCHTYPE);
            dto.BillDate = headerDto.BillDate;
            dto.BillType = headerDto.BillType;
            dto.BillNumberID = headerDto.BillNumberId;
            dto.Maker = headerDto.Maker;
            dto.MakerName = headerDto.MakerName;
            // The import type records which source kind produced the draft.
            dto.ImportType = (int)ImportTypeEnum.SelfMadeTask;
            dto.Draft = true;
            //有产品类型工票收发类型如果在工艺路线上进行输入
            dto.SID = headerDto.SID;
            dto.SFullName = headerDto.SFullName;

            //收取单据号
            BillCodeDto billCode = dto.MapTo<BillCodeDto>();
            billCode.BillType = BillType.SELFMADE_TICKET_VCHTYPE;
            billCode.BillDate = headerDto.BillDate;
            dto.BillCode = PublicAppService.GetBillCode(billCode);

            // The comment names only the first detail's product plus the maker, for example 【Part
            // A】等生成工票：Li. when two rows are imported.
            if (dto.details != null && dto.details.Count > 0)
            {
                dto.Comment = string.Format("【{0}】等生成工票：{1}。",
                    dto.details.FirstOrDefault().FullName,
                   dto.MakerName);
            }


            return dto;
        }

        /// <summary>
        /// 生产派工单生成生产工票
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        public SelfMadeTicketBillIndex_LoadBillDto GenSelfMadeTicketBillByDispatch(long billnumberID, string procedureflowids,string billcode)
        {
            // The billcode argument is not passed to the load; the dispatch bill type is fixed
            // here.
            var dto = LoadDispatchBill(billnumberID, BillType.SELFMADE_DISPATCHBILL_VCHTYPE, procedureflowids);

            BillHeaderDto headerDto = PublicAppService.NewBill(BillType.SELFMADE_TICKET_VCHTYPE);
            dto.BillDate = headerDto.BillDate;
            dto.BillType = headerDto.BillType;
            dto.BillNumberID = headerDto.BillNumberId;
            dto.Maker = headerDto.Maker;
            dto.MakerName = headerDto.MakerName;
            dto.ImportType = (int)ImportTypeEnum.SelfMadeDispatchBill;
            dto.Draft = true;
            //有产品类型工票收发类型如果在工艺路线上进行输入
            dto.SID = headerDto.SID;
            dto.SFullName = headerDto.SFullName;

            //收取单据号
            BillCodeDto billCode = dto.MapTo<BillCodeDto>();
            billCode.BillType = BillType.SELFMADE_TICKET_VCHTYPE;
            billCode.BillDate = headerDto.BillDate;
            dto.BillCode = PublicAppService.GetBillCode(billCode);

            if (dto.details != null && dto.details.Count > 0)
            {
                dto.details.ForEach(item => {
                    // The M-prefixed quantity fills qualified and reported amounts in both units;
                    // for example MQty 5 with MUnitRate 12 gives QualifiedQty and ReportQty 60.
                    item.MQualifiedQty = item.MQty;
                    item.MReportQty = item.MQty;
                    item.QualifiedQty = (item.MQty * item.MUnitRate).ToQty();
                    item.ReportQty = item.QualifiedQty;

                    #region 工资分摊
                    // Pricing type 1 pays by hour and zeroes piece pay: ReportHour 8 at SalaryHor
                    // 15 gives SumSalaryHor 120.
                    if (item.PricingType == 1)
                    {
                        item.Salary = 0m;
                        item.MSalary = 0;
                        item.SumSalaryNum = 0;
                        item.SumSalaryHor = (item.ReportHour * item.SalaryHor).ToTotal();
                    }
                    else
                    {
                        // Any other pricing type pays by piece: MReportQty 5 at MSalary 3 gives
                        // SumSalaryNum 15, with hourly fields zeroed.
                        item.SalaryHor = 0m;
                        item.ReportHour = 0m;
                        item.SumSalaryNum = (item.MReportQty * item.MSalary).ToTotal();
                    }
                    // The total is hours pay plus piece pay plus other salary, so 120 + 0 + 10
                    // gives 130 for an hourly row with 10 other salary.
                    item.SumSalary = item.SumSalaryHor + item.SumSalaryNum + item.OtherSalary;
                    #endregion


                });
				
                dto.Comment = string.Format("【{0}】等生成工票：{1}。",
                  dto.details.FirstOrDefault().FullName,
                   dto.MakerName);
            }


            return dto;
        }

        /// <summary>
        /// 生产交接单生成生产工票
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        public SelfMadeTicketBillIndex_LoadBillDto GenSelfMadeTicketBillByHandOver(long billnumberID, string detailids, string billcode,int introducemode)
        {
            // Hand-over generation uses the same header overlay as dispatch generation but leaves
            // quantities and salaries as the stored procedure returned them.
            var dto = LoadHandOverBill(billnumberID, BillType.SELFMADE_HANDOVERBILL_VCHTYPE, detailids, introducemode);

            BillHeaderDto headerDto = PublicAppService.NewBill(BillType.SELFMADE_TICKET_VCHTYPE);
            dto.BillDate = headerDto.BillDate;
            dto.BillType = headerDto.BillType;
            dto.BillNumberID = headerDto.BillNumberId;
            dto.Maker = headerDto.Maker;
            dto.MakerName = headerDto.MakerName;
            dto.ImportType = (int)ImportTypeEnum.SelfMadeHandOverBill;
            dto.Draft = true;
            //有产品类型工票收发类型如果在工艺路线上进行输入
            dto.SID = headerDto.SID;
            dto.SFullName = headerDto.SFullName;

            //收取单据号
            BillCodeDto billCode = dto.MapTo<BillCodeDto>();
            billCode.BillType = BillType.SELFMADE_TICKET_VCHTYPE;
            billCode.BillDate = headerDto.BillDate;
            dto.BillCode = PublicAppService.GetBillCode(billCode);

            if (dto.details != null && dto.details.Count > 0)
            {
                dto.Comment = string.Format("【{0}】等生成工票：{1}。",
                  dto.details.FirstOrDefault().FullName,
                   dto.MakerName);
            }

          
            return dto;
        }



        /// <summary>
        /// Loads the task bill through the task app service and rejects it with a plain Exception
        /// when it cannot yield a ticket; it then builds details from the reportable products and
        /// binds the task's user-define values.
        /// </summary>
        SelfMadeTicketBillIndex_LoadBillDto LoadSelfMadeTaskBill(long billnumberID)
        {
            LoadBillInputDto dto = new LoadBillInputDto() { BillNumberID = billnumberID, BillType = BillType.SELFMADE_TASKBILL_VCHTYPE };
            var selfbll = IocManager.Resolve<ISelfMadeTaskAppService>();
            var billTask = selfbll.LoadBill(dto);

            // A bill number of 0 on the loaded task is treated as a bill that does not exist.
            if (billTask.BillNumberID == 0)
            {
                throw new Exception("单据不存在，无法生单!");
            }

            if (billTask.IfAudit == false)
            {
                throw new Exception("单据未审核，无法生单!");
            }

            // At least one product must have procedure type 1, otherwise no ticket can come from
            // this task.
            if (billTask.Products.Where(s=>s.ProcedureType==1).Count() <= 0)
            {
                throw new Exception("任务单均为启用工序流程管理产成品，无法生成工票，请确认后重试！");
            }

            #region 生成对应生产产品的单据
            // A product qualifies only when it is not stopped, still has quantity left to report
            // and has procedure type 1; Qty 10 with ReportQty 4 qualifies, and Qty 10 with
            // ReportQty 10 does not.
            var productIds = from a in billTask.Products where a.IsStop == false &&  a.Qty - a.ReportQty > 0m &&a.ProcedureType==1 select a.ID;
            // Count re-runs the deferred LINQ query, and Join below enumerates it again.
            if (productIds.Count() <= 0)
            {
                throw new Exception("无可生成工票数据，生单失败！");
            }
            var LoadInfo = new SelfMadeTicketBillIndex_LoadBillDto();
            // IDs are joined with commas, for example "3,7", for the stored procedure's
            // product-detail parameter.
            string productIds_Str = string.Join(",", productIds);
            var billnumberID_str = billTask.BillNumberID.ToString();
            using (var db = dbFactory.Create())
            {
                var sqlParas = new TelriDor.DbConnection.SqlDbParameters();
                sqlParas.Add("@BillNumberID", billnumberID_str);
                sqlParas.Add("@ProductDetailID", productIds_Str);
                var details = db.Query<SelfMadeTicketBillDetail_LoadBillDto>("Gp_LoadBill_Ticket_ProductTaskBillDetail", sqlParas, commandType: CommandType.StoredProcedure).ToList();

                LoadInfo.details = details;
            }

            // Header employee, department and explanation come from the task bill, not from the
            // detail rows.
            LoadInfo.EID = billTask.EID;
            LoadInfo.EFullName = billTask.EFullName;
            LoadInfo.DID = billTask.DID;
            LoadInfo.DFullName = billTask.DFullName;
            LoadInfo.Explain = billTask.Explain;

            #region 自定义数据赋值
            //自定义赋值
            var userDefineManager = new QueryBillUserDefineDataProvider();
            // Header user-define values are read from the task bill's number and type and written
            // onto the new ticket DTO.
            userDefineManager.UserDefineIndexDataBind(new QueryBillSelectorIndexDto
            {
                BillNumberId = billTask.BillNumberID,
                BillType = billTask.BillType,
                DId = billTask.DID,
                EId = billTask.EID
            }, LoadInfo);
            #endregion

            #region 明细自定义赋值
            // Detail user-define data is requested with bill number 0 and narrowed to the source
            // rows through their FromBillID values.
            var userDefineDetsils = new QueryBillUserDefineDetailsDto
            {
                BillNumberId = 0,
                BillType = billTask.BillType
            };

            var ids = new List<int>();
            if (LoadInfo.details.Count > 0)
            {
                foreach (var id in LoadInfo.details) { ids.Add(id.FromBillID); }
            }
            // The Ids filter is set only when rows exist, so an empty list is never sent.
            if (ids.Count > 0) { userDefineDetsils.Ids = ids; }
            var getDetails = userDefineManager.GetDetailsData(userDefineDetsils);

            if (LoadInfo.details.Count > 0)
            {
               LoadInfo.details.ForEach(item => { 
                   // ID is set to FromBillID first so the matcher below finds the task row's
                   // user-define data by ID; it is reset to 0 only after binding.
                   item.ID = item.FromBillID;
                   // Base quantities are derived from the M-prefixed values through the unit
                   // rate, as the dispatch import does.
                   item.Qty = (item.MQty * item.MUnitRate).ToQty();
                   // Reported quantity is converted from the M-prefixed value in the same way;
                   // MReportQty 2 at rate 12 gives 24.
                   item.ReportQty = (item.MReportQty * item.MUnitRate).ToQty();
                   // Qualified amounts start equal to the full quantity in both units.
                   item.QualifiedQty = item.Qty;
                   item.MQualifiedQty = item.MQty;

                    userDefineManager.SetUserDefineDetailsDataBinder<SelfMadeTicketBillDetail_LoadBillDto>(getDetails, item, 0,
                       (a, b) => { return a.Where(o => o.Id == b.ID).FirstOrDefault(); });

                    // After binding, rows lose their source identity and get -1 and 0, as in the
                    // other imports.
                    item.BillNumberID = -1;
                    item.ID = 0;
                });
            }

            #endregion
            #endregion

            return LoadInfo;
        }
        /// <summary>
        /// 多仓库批量获取数量
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(SelfMadeTicketBillIndex_LoadBillDto dto)
        {
            // Returns an empty dictionary for a null DTO or no details rather than calling the
            // public service.
            if (dto == null)
            {
                return new Dictionary<int, PtypeStockDto>();
            }

            var details = dto.details;
            if (details == null || details.Count <= 0)
            {
                return new Dictionary<int, PtypeStockDto>();
            }
            List<PtypeStockDto> plist = new List<PtypeStockDto>();
            details.ForEach(item =>
            {
                var p = new PtypeStockDto();
                p.__rowIndex = item.ID;//标识符必须设置，取返回的数据

                p.PID = item.PID;
                // Bill type and stype come from the header, while product, warehouse and item come
                // from each row.
                p.BillType = dto.BillType;
                p.SID = dto.SID;
                p.WID = item.WID;
                p.ItemID =item.ItemID;
                plist.Add(p);
            });

            #region 获取库存数量 以及 在制库存供 稍后界面渲染使用
            var mutStock = PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(plist, false);
            // Results are keyed by their row index, which is each detail's ID, so two details
            // sharing an ID make ToDictionary throw.
            Dictionary<int, PtypeStockDto> keyValues = mutStock.ToDictionary(key => key.__rowIndex, keydata => keydata);
            #endregion

            return keyValues;
        }
        /// <summary>
        /// 根据仓别获取对应数量
        /// </summary>
        /// <param name="details"></param>
        public void MultGoodsWorkShopsQTY(List<SelfMadeTicketBillDetail_LoadBillDto> details)
        {
            // Each detail is sent in its own one-element list, taking stype from the row instead
            // of a header.
            foreach (var p in details)
            {
                TelriDor.Web.BillPublicService.Common.Dto.PtypeStockDto data = new TelriDor.Web.BillPublicService.Common.Dto.PtypeStockDto();
                data.ItemID = p.ItemID;
                data.WID = p.WID;
                data.SID = p.SID;
                data.PID = p.PID;

                var dtos = new List<TelriDor.Web.BillPublicService.Common.Dto.PtypeStockDto>();
                dtos.Add(data);
                PublicAppService.MultGoodsWorkShopsQTY(dtos);

            }
        }

        #region 工艺流程、成品物料单据保存时，需要反写工票的已报数量
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(SelfMadeTicketBillIndex_SaveDto input)
        {
            #region 基本验证 通过插件扩展
            // A missing input returns an error result rather than throwing.
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "SelfMadeTicketBillIndex_SaveDto")
                });
            }

            // Only bills that already have a number can be submitted, so unsaved bills stop here.
            if (input.BillNumberID <= 0)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }

            // The domain check throws when any detail row is already claimed; that exception
            // leaves Auditing uncaught, before any verification or logging.
            using (var connection = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                this.domainService.UpdateIfExistAuditProcess(input.BillNumberID, (int)input.BillType
                    , 1
                    , connection);
            }

            #endregion
            // The salary total is rebuilt from the rows; for example rows with SumSalary 120 and
            // 15 give 135.
            input.SalarySum = 0;
            foreach (var detail in input.Details)
            {
                // Quantities are normalised before mapping, so the mapped TotalQty sums the
                // normalised values.
                detail.Qty = Convert.ToDecimal(detail.Qty).ToQty();
                detail.SID = input.SID;

                input.SalarySum += detail.SumSalary; //实付工资总额
            }

            // A new AutoMapper configuration is built on every call; TotalQty is the only member
            // given a custom rule, summing detail Qty.
            MapperConfiguration config = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<SelfMadeTicketBillIndex_SaveDto, AuditingReasonParams>()
                .ForMember(a => a.TotalQty, b => b.MapFrom(src => src.Details.Sum(c => c.Qty)));

                configExpression.CreateMap<SelfMadeTicketBillDetail_SaveDto, AuditingReasonDetailsParams>();
            });

            IMapper iMapper = config.CreateMapper();
            AuditingReasonParams auditParams = iMapper.Map<AuditingReasonParams>(input);


            // User-define header and detail values are copied separately because the plain map
            // does not carry them.
            this.billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, auditParams.UserDefineIndex);
            this.billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, auditParams.UserDefineDetail);

            //保存单据并审核（单据检查规则）
            var Audit = IocManager.Resolve<IBillAuditingProvider>();
            // When verification reports an error, the result says the bill stays a draft, and
            // neither the operation log nor the maker audit runs.
            var auditResult = Audit.SaveAuditingVerify(auditParams);
            if (auditResult.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = auditParams.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, auditResult.Msg)
                });
            }

            // The modify entry is logged before the maker audit, so it is written even when the
            // audit does not pass.
            RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, 0, BillOperationType.Modify, true);
            //单据审核
            var IBillAuditingManager = IocManager.Resolve<IBillAuditingActionManager>();
            var resultAudit = IBillAuditingManager.MakerAudit(new AuditingWayOfMakerParams
            {
                BillNumberID = input.BillNumberID,
                BillType = input.BillType,
                Maker = input.Maker,
            });

            #region 审核依据管理，审核后追加审核动作
            // Report progress is written back only when verification and maker audit both succeed
            // and the status is audited-pass; otherwise the bill stays submitted with no
            // write-back.
            if (auditResult.IsSuccess() && resultAudit.IsSuccess() && resultAudit.IfAudit == IfAuditStatus.AuditedPass)
            {
                RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, 0, BillOperationType.Pass, true);
                #region 单据提交后，对生产单据进行报工进度的反写
                using (var connection = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    this.domainService.WriteBackReportQty(input.BillNumberID, (int)input.BillType, connection);
                }
                #endregion

            }
            #endregion

            // Three outcomes: verification reports NotSet, meaning no audit is needed; a non-draft
            // passed audit, meaning complete; or anything else, meaning submitted.
            var msginfo = auditResult.Result(AuditingResult.NotSet) ? "\n 单据无需审核！" : (!input.Draft && auditResult.IsSuccess() && resultAudit.IsSuccess() && resultAudit.IfAudit == IfAuditStatus.AuditedPass ? "\n 单据审核完成！" : "\n 单据已经提交审核！");
            return new BillResultOutput(new BillHandleResult
            {
                BillNumberid = auditParams.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = auditResult.Msg,
                Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + msginfo
            });
        }


        #endregion

        #region 单据保存过账与反过账

        /// <summary>
        /// 保存并过账 或 保存并反过账
        /// </summary>
        /// <param name="obj">单据更新实体</param>
        /// <returns></returns>
        public BillResultOutput SavePass<TDto>(TDto obj)
          where TDto : BillInputDto
        {
            // Any DTO that is not the ticket save DTO is rejected with a thrown exception, not
            // with an error result.
            var dtoNew = obj as SelfMadeTicketBillIndex_SaveDto;
            if (dtoNew == null)
            {
                var msg = new BillHandleResult();
                msg.Message = "参数{0}错误。".FormatString("SelfMadeTicketBillIndex_SaveDto");
                msg.State = BillHandleState.Error;
                msg.Type = MsgType.WithError;
                throw new BillHandleResultException(msg);
            }

            return savePassProvider.SavePass(dtoNew);
        }

        /// <summary>
        /// 即时过账
        /// </summary>
        /// <param name="obj"></param>
        public BillResultOutput Pass(TelriDor.DbConnection.IDbContext dbContext, ApiPassBillInput obj)
        {
            // The pass entity is keyed by the int bill type and bill number read through the base
            // input type, and the caller's context is passed on so posting runs on that
            // connection.
            var passInput = new PassBillIndexEntity(((BillInputDto)obj).BillType.ToInt(), ((BillInputDto)obj).BillNumberID)
            {
                SID = obj.SID,
                Poster = obj.Poster,
                PostTime = obj.PostTime,
            };
            return savePassProvider.Pass(dbContext, passInput);
        }
        #endregion


        #region 实现生产任务的审核接口
        /// <summary>
        /// 实现审核数据处理
        /// </summary>
        /// <param name="input"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public BillHandleResult ExecuteAuditDataHandle(long billnumberid, BillType billType, TelriDor.DbConnection.IDbContext db)
        {
            // The result is a fresh default instance; failures surface only as exceptions from the
            // write-back.
            var result = new BillHandleResult();

            //审核时，更新生产作业状态和报工状态
            IocInstance.Resolve<SelfMadeTicketDomainService>()
            .WriteBackReportQty(billnumberid, (int)billType, db);

            return result;
        }
        #endregion

    }

}
