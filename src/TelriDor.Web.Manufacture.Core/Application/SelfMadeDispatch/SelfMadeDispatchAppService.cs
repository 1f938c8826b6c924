/*
 * Builds and manages production dispatch bills: it starts new dispatch bills from task bill rows,
 * opens blank or saved bills, runs audit and posting, and turns audited dispatch bills into PQSend
 * bills. Loading reads the header, detail rows and procedure flows, binds user-defined fields, and
 * attaches stock quantities keyed by detail row ID through MultGoodsStocksQTYAndVirtualStockQty.
 * Save, SavePass and Pass all hand off to the shared save-pass provider. Auditing verifies the
 * bill, logs each stage, asks for maker audit and may post at once. Generation loads each source
 * bill, keeps eligible rows, optionally merges and pages bills, splits them by warehouse, assigns
 * codes and passes the batch to the PQSend app service.
 */
using Galbenia.Dependency;
using Galbenia.Web;
using AutoMapper;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.GenBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeDispatchIndex;
using TelriDor.Web.Languages;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.DbConnection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch
{
    /*----------------------------生产派工单--------------------------------*/

    [IocServiceNamedAttribute("SELFMADE_DISPATCHBILL_VCHTYPE")]
    public partial class SelfMadeDispatchAppService : BillBaseAppProvider, ISelfMadeDispatchAppService
    {
        /// <summary>
        /// Connection factory; each load method opens and disposes its own context from it, so no
        /// context is shared between calls.
        /// </summary>
        public IDbContextFactory dbFactory { get; set; }

        /// <summary>
        /// Domain service that reads task bill rows; only LoadTaskBill uses it.
        /// </summary>
        protected readonly ISelfMadeDispatchDomainService domainService;

        /// <summary>
        /// Helper that supplies bill codes, the default stype and user-defined field binding; it is
        /// built in the constructor from members of the base class.
        /// </summary>
        protected BillAppUtils billAppUtils;

        /// <summary>
        /// Used for the batch stock query that fills AccountQty on detail rows.
        /// </summary>
        public IPublicAppService PublicAppService;

        /// <summary>
        /// Save, SavePass and Pass all delegate to this provider, so saving and posting rules live
        /// there rather than in this class.
        /// </summary>
        SelfMadeDispatchBillSavePassProvider savePassProvider;

        /// <summary>
        /// Supplies the custom assistant units per PID when a saved bill is loaded.
        /// </summary>
        protected PTypeAsBillAppService ptypeAsBillApp;

        /// <summary>
        /// Receives the PQSend bills built by GenerateSelfMadePQSendBill and saves them in one
        /// call.
        /// </summary>
        private readonly ISelfMadePQSendBillAppService selfMadePQSendBillAppService;

        public SelfMadeDispatchAppService(IBillAppConfiguration configuration
            , ISelfMadeDispatchDomainService domainService
            , IPublicAppService publicAppService
            , SelfMadeDispatchBillSavePassProvider savePassProvider,

            ISelfMadePQSendBillAppService selfMadePQSendBillAppService
            )
            : base(configuration)
        {
            this.dbFactory = configuration.DBFactory;
            this.domainService = domainService;
            // Must come after the dbFactory assignment, because the factory is passed into the
            // helper here.
            this.billAppUtils = new BillAppUtils(Logger, defineManager, dbFactory, session);

            this.savePassProvider = savePassProvider;
            this.PublicAppService = publicAppService;

            // Resolved from the container rather than injected, so IocManager must already be set
            // by the base constructor.
            this.ptypeAsBillApp = this.IocManager.Resolve<PTypeAsBillAppService>();

            this.selfMadePQSendBillAppService = selfMadePQSendBillAppService;
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="input"></param>
        public BillResultOutput Save(SelfMadeDispatchBillIndex_SaveDto input)
        {
            // Validation, persistence and any posting for a save are done entirely by the
            // provider.
            return savePassProvider.Save(input);
        }

        /// <summary>
        /// 生成派工单
        /// </summary>
        /// <param name="billnumberids"></param>
        /// <returns></returns>
        public SelfMadeDispatchBillIndex_LoadBillDto TaskGenDispatchBill(string billnumberids, string productdetailids, string relativeproductrowids)
        {
            // LoadTaskBill throws when no task rows qualify, so later code can rely on Details
            // having at least one row.
            SelfMadeDispatchBillIndex_LoadBillDto result = LoadTaskBill(billnumberids, productdetailids, relativeproductrowids);
            result.ImportType = -594;
            // Passing true makes the bill code use the employee and department already on the
            // loaded bill instead of the session user's.
            InitLoadBillDto(result, true);

            // The generated comment names the task bill code and product of the first detail row
            // only, even when several rows were loaded.
            result.Comment = string.Format(App_Lang.Applocation_Bill_Generate_Comment
                , BillTypeOfTable.GetBillName(BillType.SELFMADE_TASKBILL_VCHTYPE)
                , result.Details.First().TaskBillCode
                , result.Details.First().FullName
                , BillTypeOfTable.GetBillName(result.BillType)
                , result.MakerName
                );
            return result;
        }

        /// <summary>
        /// Reads task bill rows as a new, unsaved dispatch bill: it binds user-defined fields and
        /// stock, then strips the source identity from every row so saving inserts new records.
        /// </summary>
        public SelfMadeDispatchBillIndex_LoadBillDto LoadTaskBill(string billnumberids, string productdetailids, string relativeproductrowids)
        {
            using (var dbContext = dbFactory.Create())
            {
                try
                {
                    var domainContext = new DomainEntityContext(dbContext);
                    var result = domainService.LoadTaskBill(domainContext, billnumberids, productdetailids, relativeproductrowids);

                    // An empty result stops generation with a localized message instead of
                    // returning an empty bill.
                    if (result.Details.Any() == false)
                    {
                        throw new Exception(App_Lang.Applocation_Bill_Generate_TaskToDispatch_NotNeed);
                    }
                    //根据传入的PIDs参数，查询并绑定物料相关的自定义栏目
                    QueryBillUserDefineDataProvider prvdr = new QueryBillUserDefineDataProvider();
                    // Header user-defined fields are bound only when source bill ids were passed;
                    // detail-level fields below are bound in every case.
                    if (billnumberids != "")
                    {
                        var queryIndexParams = new QueryBillSelectorIndexDto()
                        {
                            BillNumberId = result.BillNumberID,
                            BillType = result.BillType,
                            DId = result.DID,
                            EId = result.EID,
                        };
                        prvdr.UserDefineIndexDataBind(queryIndexParams, result);
                    }
                    var queryParams = new QueryBillUserDefineDetailsDto()
                    {
                        BillNumberId = result.BillNumberID,
                        BillType = result.BillType,
                    };

                    var getDetails = prvdr.GetDetailsData(queryParams);

                    // Procedure flow user-defined data is read from the task bill's own procedure
                    // flow table, since the flows still carry task bill identity at this point.
                    var procedureflowdetail = prvdr.GetDetailsData(queryParams, "Bill_SelfMadeTaskBill_ProcedureFlow_UserDefine");


                    // Stock is fetched before the loop because the lookup is keyed by detail ID,
                    // and the loop resets each product ID to 0.
                    var stockData = MultGoodsStocksQTYAndVirtualStockQty(result);

                    int rowIndex = 0;
                    result.Details.ForEach(product =>
                    {
                        prvdr.SetUserDefineDetailsDataBinder(getDetails, product);

                        if (stockData.TryGetValue(product.ID, out PtypeStockDto onestock))
                        {
                            product.AccountQty = onestock.AccountQTY;
                        }

                        //重绑Product
                        var linkProcedureFlows = result.ProcedureFlows.Where(a => a.FromBillNumberID == product.BillNumberID && a.FromBillType == product.BillType && a.RelativeProductRowID == product.RelativeProductRowID && a.ID > 0).ToList();
                        // Rows are renumbered in load order, for example three products become 0,
                        // 1 and 2 whatever their task-bill values were; each linked flow copies
                        // the new number so the pairing survives saving.
                        product.RelativeProductRowID = rowIndex++;
                        foreach (var item in linkProcedureFlows)
                        {
                            prvdr.SetUserDefineDetailsDataBinder(procedureflowdetail, item, 2);

                            item.RelativeProductRowID = product.RelativeProductRowID;
                            // A flow's quantity always follows its product's quantity on the new
                            // bill.
                            item.Qty = product.Qty;
                            // Clearing ID, bill number and type makes the flow save as a new
                            // record on the dispatch bill.
                            item.ID = 0;
                            item.BillNumberID = 0;
                            item.BillType = default;
                        }
                        // The product is detached from the task bill the same way, after its flows
                        // have been matched.
                        product.ID = 0;
                        product.BillNumberID = 0;
                        product.BillType = default;
                    });

                    // A BillNumberID of -1 marks the bill as unsaved; the type is switched to
                    // dispatch so InitLoadBillDto requests a dispatch bill code.
                    result.BillNumberID = -1;
                    result.BillType = BillType.SELFMADE_DISPATCHBILL_VCHTYPE;
                    return result;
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
        /// Creates a blank bill of the requested type and number and fills its defaults without
        /// source-bill employee data.
        /// </summary>
        public SelfMadeDispatchBillIndex_LoadBillDto NewBill(LoadBillInputDto obj)
        {
            SelfMadeDispatchBillIndex_LoadBillDto result = new SelfMadeDispatchBillIndex_LoadBillDto { BillType = obj.BillType, BillNumberID = obj.BillNumberID };
            InitLoadBillDto(result);
            return result;
        }

        /// <summary>
        /// Fills the maker, date, default stype and a fresh bill code; date and stype must be set
        /// first because they are copied into the code request.
        /// </summary>
        private void InitLoadBillDto(SelfMadeDispatchBillIndex_LoadBillDto newDto, bool isGen = false)
        {
            newDto.Maker = session.UserId;
            newDto.MakerName = session.UserName();

            newDto.BillDate = DateTime.Now.FormatCN();

            //获取并设计默认客户信息
            var defaultStype = billAppUtils.GetDefaultStype();
            newDto.SID = defaultStype.SID;
            newDto.SFullName = defaultStype.SFullname;

            //编号获取
            var getbillCode = new GetBillCodeEntity();
            getbillCode.BillType = newDto.BillType;
            getbillCode.BillNumberID = newDto.BillNumberID;
            getbillCode.BillDate = newDto.BillDate;
            getbillCode.SID = newDto.SID;
            getbillCode.WFullName = newDto.WFullName;

            //职员只取账户默认设置的职员
            if (!UserConfigSetting.BillEditEmployee && !SessionManager.IsAdmin)
            {
                getbillCode.EFullName = SessionManager.UserName;
                getbillCode.DFullName = UserInfoSetting.DepartmentName;
            }

            //从任务单生成时，职员取单据上的职员
            if (isGen)
            {
                getbillCode.EFullName = newDto.EFullName;
                getbillCode.DFullName = newDto.DFullName;
            }

            getbillCode.MakerName = SessionManager.UserName;
            newDto.BillCode = billAppUtils.BillCodeManager.GetBillCode(getbillCode);
            newDto.GridType = userConfig.Gridtype;
            // New and generated bills always start as drafts.
            newDto.Draft = true;
        }

        /// <summary>
        /// Exposes the code manager's AlwaysGetBillCode for callers that supply their own code
        /// request.
        /// </summary>
        public string GetBillCode(GetBillCodeEntity code)
        {
            return billAppUtils.BillCodeManager.AlwaysGetBillCode(code);
        }

        /// <summary>
        /// 读取单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public SelfMadeDispatchBillIndex_LoadBillDto LoadBill(LoadBillInputDto input)
        {
            // Reads a saved bill through three stored procedures that take the same bill number
            // and type, then binds user-defined data, assistant units and stock.
            SelfMadeDispatchBillIndex_LoadBillDto result = new SelfMadeDispatchBillIndex_LoadBillDto();
            using (var dbContext = dbFactory.Create())
            {
                // The header comes from the first row returned; the detail and flow queries run
                // independently of it.
                result = dbContext.Query<SelfMadeDispatchBillIndex_LoadBillDto>("[Web_SelfMadeIndexQuery_Dispatch]", new { BillNumberID = input.BillNumberID, BillType = input.BillType }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                var resultDetails = dbContext.Query<SelfMadeDispatchBillDetail_LoadBillDto>("[Web_SelfMadeDispatchDetailsQuery]", new { BillNumberID = input.BillNumberID, BillType = input.BillType }, commandType: CommandType.StoredProcedure).ToList();
                var resultProcessFlows = dbContext.Query<SelfMadeDispatchBillProcedureFlow_LoadBillDto>("[Web_SelfMadeDispatchProcedureFlowQuery]", new { BillNumberID = input.BillNumberID, BillType = input.BillType }, commandType: CommandType.StoredProcedure).ToList();

                result.Details = resultDetails;
                result.ProcedureFlows = resultProcessFlows;
                result.GridType = userConfig.Gridtype;

                QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();

                var queryIndexParams = new QueryBillSelectorIndexDto()
                {
                    BillNumberId = result.BillNumberID,
                    BillType = result.BillType,
                    DId = result.DID,
                    EId = result.EID,
                };
                provider.UserDefineIndexDataBind(queryIndexParams, result);

                var queryParams = new QueryBillUserDefineDetailsDto()
                {
                    BillNumberId = result.BillNumberID,
                    BillType = result.BillType
                };
                var getDetails = provider.GetDetailsData(queryParams);
                var procedureFlow = provider.GetDetailsData(queryParams, "Bill_SelfMadeDispatchBill_ProcedureFlow_UserDefine");

                // Custom assistant units for the bill, keyed by PID, so each detail row finds its
                // own list.
                IDictionary<int, List<Assistant>> assistant = this.ptypeAsBillApp.GetCustomAssistantWithPID(input.BillNumberID, (int)input.BillType);
                var assData = new List<Assistant>();
                var stockData = MultGoodsStocksQTYAndVirtualStockQty(result);

                // Details get InOrOut 0 and procedure flows 1, which marks which collection a row
                // came from.
                result.Details.ForEach(item =>
                {
                    if (assistant.TryGetValue(item.PID, out assData))
                    {
                        item.CustomAssistantUnits = assData;
                        // The assistant unit text is derived from the row's quantity and that
                        // product's unit list.
                        item.CustomAssistantUnit = this.ptypeAsBillApp.ConvertAssistant(item.Qty, assData);
                    }
                    item.InOrOut = 0;
                    if (stockData.TryGetValue(item.ID, out PtypeStockDto onestock))
                    {
                        item.AccountQty = onestock.AccountQTY;
                    }

                    // Binding here goes through the inherited binder, whereas LoadTaskBill uses
                    // the provider's binder.
                    SetUserDefineDetailsDataBinder(getDetails, item);

                });
                result.ProcedureFlows.ForEach(item =>
                {
                    item.InOrOut = 1;
                    SetUserDefineDetailsDataBinder(procedureFlow, item);
                });

                return result;
            }
        }

        /// <summary>
        /// 获得物料对应的一个库存列表
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(SelfMadeDispatchBillIndex_LoadBillDto dto)
        {
            if (dto == null)
            {
                // A missing bill or empty detail list returns an empty map, so callers'
                // TryGetValue simply finds nothing.
                return new Dictionary<int, PtypeStockDto>();
            }
            List<SelfMadeDispatchBillDetail_LoadBillDto> Details = dto.Details;
            if (Details == null || Details.Count <= 0)
            {
                return new Dictionary<int, PtypeStockDto>();
            }
            List<PtypeStockDto> plist = new List<PtypeStockDto>();
            Details.ForEach(item =>
            {
                PtypeStockDto p = new PtypeStockDto();
                // The detail ID goes into __rowIndex so each response row can be mapped back to
                // its detail; duplicate __rowIndex values in the response would make ToDictionary
                // throw.
                p.__rowIndex = item.ID;
                p.PID = item.PID;
                p.BillType = dto.BillType;
                p.SID = dto.SID;
                p.KID = 0;
                p.ItemID = item.ItemID;
                p.ProduceDate = "";
                p.ValidDate = "";
                p.CargoID = 0;
                p.GoodsNumber = item.GoodsNumber;
                p.BaseUnitID = item.UID;
                p.MUID = item.UID;
                p.IsProduct = true;
                plist.Add(p);
            });
            //多个库存
            var result = PublicAppService.MultGoodsAllStocksQTYAndVirtualAllStockQty(plist)
                .ToDictionary(key => key.__rowIndex, keydata => keydata);

            return result;
        }

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(SelfMadeDispatchBillIndex_SaveDto input)
        {
            // A null or unsaved input returns an error result instead of throwing; BillNumberID
            // must be positive, so the bill has to be saved first.
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = $"数据异常：{nameof(SelfMadeDispatchBillIndex_SaveDto)}"
                });
            }
            if (input.BillNumberID <= 0)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }
            // The mapper is configured on each call; TotalQty is the sum of detail quantities, for
            // example rows of 3 and 5 give 8.
            var Mapper = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<SelfMadeDispatchBillIndex_SaveDto, AuditingReasonParams>().ForMember(a => a.TotalQty, a => a.MapFrom(src => src.Details.Sum(c => c.Qty)));
                configExpression.CreateMap<SelfMadeDispatchBillDetail_SaveDto, AuditingReasonDetailsParams>();
            });
            var inputDto = Mapper.CreateMapper().Map<AuditingReasonParams>(input);
            // User-defined header and detail values are copied onto the mapped audit parameters
            // before verification.
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, inputDto.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, inputDto.UserDefineDetail);
            var auditingVerifyResult = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(inputDto);
            // A verification error returns a message saying the bill stays saved as a draft, and
            // no audit log is written.
            if (auditingVerifyResult.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = inputDto.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = $"编号为：{input.BillCode}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{auditingVerifyResult.Msg}"
                });
            }
            //添加审核成功的日志
            RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate
                , 0, 0, input.EID, input.DID, 0,
                BillOperationType.Auditing, true);
            // Maker audit runs after the submission log entry, so the log records the submission
            // even when the audit does not pass.
            var auditResult = IocManager.Resolve<IBillAuditingActionManager>().MakerAudit(new AuditingWayOfMakerParams() { BillNumberID = input.BillNumberID, BillType = input.BillType, Maker = input.Maker });
            if (auditingVerifyResult.IsSuccess() && auditResult.IsSuccess() && auditResult.IfAudit == Models.Auditing.IfAuditStatus.AuditedPass)
            {
                RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate
                    , 0, 0, input.EID, input.DID, 0,
                    BillOperationType.AuditedPass, true);
                // Posting at once requires a passed audit, a non-draft bill and the auto-pass
                // limit setting; the AutoPass log is written only when posting succeeds.
                if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    var passResult = SavePass(input);
                    if (passResult.Result.Type == MsgType.WithOk)
                    {
                        RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate
                            , 0, 0, input.EID, input.DID, 0,
                            BillOperationType.AutoPass, false);
                    }
                    // The posting result is returned either way, stamped as audited-pass with the
                    // bill number.
                    passResult.Result.AuditStatu = Models.Auditing.IfAuditStatus.AuditedPass;
                    passResult.Result.BillNumberid = input.BillNumberID;
                    return passResult;
                }
            }
            // No matching audit conditions gives the "no audit needed" message; a passed,
            // non-draft bill reaches "audit complete" here only when auto-pass is off, since
            // otherwise it returned above; anything else reads as submitted.
            var msgResult = auditingVerifyResult.Result(AuditingResult.NotMatchConditions) ? $"\n 单据无需审核！" :
                (!input.Draft && auditingVerifyResult.IsSuccess() && auditResult.IsSuccess() && auditResult.IfAudit == Models.Auditing.IfAuditStatus.AuditedPass) ?
                $"\n 单据审核完成！" : $"\n 单据已经提交审核！";
            return new BillResultOutput(new BillHandleResult()
            {
                BillNumberid = inputDto.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = auditingVerifyResult.Msg,
                Message = $"编号为：{input.BillCode}的单据保存成功！" + msgResult
            });
        }

        /// <summary>
        /// Hides the base SavePass; any input that is not a dispatch save DTO throws a
        /// BillHandleResultException rather than returning an error.
        /// </summary>
        public new BillResultOutput SavePass<TDto>(TDto obj) where TDto : BillInputDto
        {
            var dto = obj as SelfMadeDispatchBillIndex_SaveDto;
            if (dto == null)
                throw new BillHandleResultException(new BillHandleResult
                {
                    Message = "参数{0}错误。".FormatString(nameof(SelfMadeDispatchBillIndex_SaveDto)),
                    State = BillHandleState.Error,
                    Type = MsgType.WithError
                });

            return savePassProvider.SavePass(dto);
        }

        /// <summary>
        /// Posts on the caller's database context, so posting takes part in whatever unit of work
        /// the caller opened.
        /// </summary>
        public BillResultOutput Pass(IDbContext dbContext, ApiPassBillInput obj)
        {
            var passItem = new PassBillIndexEntity(obj.BillType.ToInt(), obj.BillNumberID);
            passItem.SID = obj.SID;
            passItem.Poster = obj.Poster;
            passItem.PostTime = obj.PostTime;
            return savePassProvider.Pass(dbContext, passItem);
        }

        /// <summary>
        /// Turns audited dispatch bills into PQSend bills; every failure is reported as an entry in
        /// the returned list, and empty input returns one failure entry instead of throwing.
        /// </summary>
        public List<GenBillOutputPro> GenerateSelfMadePQSendBill(SelfMadeDispatchToSelfMadePQSendParams toPQSendParams)
        {
            List<GenBillOutputPro> result = new List<GenBillOutputPro>();
            if (toPQSendParams == null)
            {
                result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = "参数错误。" });
                return result;
            }

            if (toPQSendParams.Details == null || !toPQSendParams.Details.Any())
            {
                result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = "数据不能为空" });
                return result;
            }
            List<SelfMadePQSendBill_SaveDto> pqSendDtos = new List<SelfMadePQSendBill_SaveDto>();
            List<SelfMadeDispatchBillIndex_LoadBillDto> oDtos = new List<SelfMadeDispatchBillIndex_LoadBillDto>();
            List<SelfMadeDispatchBillIndex_LoadBillDto> toDtos = new List<SelfMadeDispatchBillIndex_LoadBillDto>();
            // Each source bill is loaded once, however many of its rows were requested.
            foreach (var id in toPQSendParams.Details.Select(a => a.BillNumberID).Distinct())
            {
                var detail = LoadBill(new LoadBillInputDto { BillNumberID = id, BillType = BillType.SELFMADE_DISPATCHBILL_VCHTYPE });
                //送检检序限制
                if (detail.IfAudit == 0)
                {
                    result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotAudit, detail.BillCode) });
                    continue;
                }
                // Rows are kept when PQType is 1 or 2, ProcedureType 2 rows have a positive
                // HandOverQty, and quantity remains to send; for example Qty 10 with PQReachQty 4
                // stays with 6 left, but 10 with 10 is dropped.
                detail.Details = detail.Details.Where(a =>
                    (a.PQType == 1 || a.PQType == 2)
                    && ((a.ProcedureType != 2) || (a.ProcedureType == 2 && a.HandOverQty > 0))
                    && a.Qty - a.PQReachQty > 0
                    ).ToList();
                // ShowType "0" further limits the rows to the detail IDs the caller passed for
                // this bill.
                if (toPQSendParams.ShowType == "0")
                {
                    var ids = toPQSendParams.Details.Where(a => a.BillNumberID == id).Select(a => a.ID);
                    detail.Details = detail.Details.Where(a => ids.Contains(a.ID)).ToList();
                }
                // A bill with no rows left fails on its own, without stopping the others.
                if (detail.Details.Any())
                {
                    oDtos.Add(detail);
                }
                else
                {
                    result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotGenData, detail.BillCode) });
                    continue;
                }
            }
            if (!oDtos.Any())
            {
                return result;
            }
            // GenBillType 0 keeps one output bill per source bill; any other value merges bills.
            if (toPQSendParams.GenBillType == 0)
            {
                toDtos = oDtos;
            }
            else
            {
                // A CollectCount of zero means the caller left it unset, so the user's configured
                // maximum row count is used, as the receive bill's generate does.
                if (toPQSendParams.CollectCount == 0)
                {
                    toPQSendParams.CollectCount = UserConfigSetting.BillMaxCount;
                }
                //合并
                foreach (var group in oDtos.GroupBy((a) =>
                {
                    string s = string.Empty;
                    if (toPQSendParams.CollectType.HasFlag(CollectType.WID))
                    {
                        s += a.WID + ",";
                    }
                    if (toPQSendParams.CollectType.HasFlag(CollectType.EID))
                    {
                        s += a.EID + ",";
                    }
                    if (toPQSendParams.CollectType.HasFlag(CollectType.DID))
                    {
                        s += a.DID + ",";
                    }
                    return s;
                }))
                {
                    // The first bill in the group supplies the header, and it is the loaded object
                    // itself, so the employee and department overrides change it directly.
                    var oDto = group.FirstOrDefault();
                    if (toPQSendParams.EID > 0)
                    {
                        oDto.EID = toPQSendParams.EID;
                        oDto.EFullName = toPQSendParams.EFullName;
                    }
                    if (toPQSendParams.DID > 0)
                    {
                        oDto.DID = toPQSendParams.DID;
                        oDto.DFullName = toPQSendParams.DFullName;
                    }
                    var details = group.SelectMany(a => a.Details);
                    // A group smaller than CollectCount becomes one bill; otherwise it is paged,
                    // for example 25 rows with CollectCount 10 give Ceiling(2.5) = 3 bills of 10,
                    // 10 and 5 rows, and exactly 10 rows give one cloned bill.
                    if (details.Count() < toPQSendParams.CollectCount)
                    {
                        oDto.Details = details.ToList();
                        toDtos.Add(oDto);
                    }
                    else
                    {
                        int pageNumber = (int)Math.Ceiling((double)details.Count() / toPQSendParams.CollectCount);
                        for (int i = 0; i < pageNumber; i++)
                        {
                            var dto = oDto.Clone();
                            dto.Details = details.Skip(i * toPQSendParams.CollectCount).Take(toPQSendParams.CollectCount).ToList();
                            toDtos.Add(dto);
                        }
                    }
                }
            }
            oDtos = null;
            foreach (var oDto in toDtos)
            {
                // A header without a warehouse fails the whole bill, even though the split below
                // uses each row's own warehouse.
                if (oDto.WID == 0)
                {
                    result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotWID, oDto.BillCode) });
                    continue;
                }
                //按仓库拆分
                foreach (var wid in oDto.Details.Select(a => a.WID).Distinct())
                {
                    // The header copies the source bill's date, stype, employee and department;
                    // the warehouse is the row warehouse used for the split.
                    var dto = new SelfMadePQSendBill_SaveDto
                    {
                        BillType = BillType.SELFMADE_PQSENDBILL_VCHTYPE,
                        BillDate = oDto.BillDate,
                        SID = oDto.SID,
                        WID = wid,
                        WFullName = oDto.WFullName,
                        EID = oDto.EID,
                        EFullName = oDto.EFullName,
                        DID = oDto.DID,
                        DFullName = oDto.DFullName,
                        ImportType = -888,
                        MakerName = oDto.MakerName,
                        Comment = string.Format(App_Lang.Applocation_Bill_Generate_Comment
                        , BillTypeOfTable.GetBillName(BillType.SELFMADE_DISPATCHBILL_VCHTYPE)
                        , oDto.BillCode
                        , oDto.Details.FirstOrDefault().FullName
                        , BillTypeOfTable.GetBillName(BillType.SELFMADE_PQSENDBILL_VCHTYPE)
                        , toPQSendParams.UserName),
                        Explain = string.Empty,
                        Maker = (int)toPQSendParams.UserId,
                        Draft = true,
                        Details = oDto.Details.Where(t => t.WID == wid).Select((product, index) => new SelfMadePQSendBillDetail_SaveDto
                        {
                            PID = product.PID,
                            BillType = BillType.SELFMADE_PQSENDBILL_VCHTYPE,
                            __RowIndex = index++,
                            UserCode = product.UserCode,
                            FullName = product.FullName,
                            Qty = product.Qty - product.PQReachQty,
                            PQType = product.PQType,
                            PQRatio = product.PQRatio,
                            ItemID = product.ItemID,
                            GoodsNumber = product.GoodsNumber,
                            ProduceDate = string.Empty,
                            ValidDate = string.Empty,
                            FloatUID = product.FloatUID,
                            FloatUnitRate = product.FloatUnitRate,
                            FloatQty = product.FloatQty - product.PQReachFloatQty,
                            Draft = true,
                            FromBillNumberID = product.BillNumberID,
                            FromBillType = product.BillType,
                            FromBillID = product.ID,
                            TaskBillNumberID = product.FromBillNumberID,
                            TaskBillType = product.FromBillType,
                            TaskBillID = product.FromBillID,
                            Remarks = product.Remarks,
                        }).ToList(),
                    };
                    // A code is taken only for bills with rows; NeedUpdateCodeSeed is set so the
                    // code seed moves forward for each generated bill.
                    if (dto.Details.Any())
                    {
                        dto.BillCode = billAppUtils.BillCodeManager.GetBillCode(new GetBillCodeEntity
                        {
                            BillType = BillType.SELFMADE_PQSENDBILL_VCHTYPE,
                            BillDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                            WFullName = oDto.WFullName,
                            DFullName = oDto.DFullName,
                            EFullName = oDto.EFullName,
                            KFullName = "",
                            SID = oDto.SID,
                            MakerName = oDto.MakerName,
                            NeedUpdateCodeSeed = true
                        });
                        pqSendDtos.Add(dto);
                    }
                    else
                    {
                        result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = string.Format(App_Lang.Applocation_Bill_Generate_TaskToPQSend_NotGenData, oDto.BillCode) });
                        continue;
                    }
                }
            }
            // When auto-audit is requested, every bill is stamped as audited by the requesting
            // user before saving.
            if (toPQSendParams.IsAutoAudit)
            {
                pqSendDtos.ForEach(a =>
                {
                    a.IfAudit = 1;
                    a.Auditor = (int)toPQSendParams.UserId;
                    a.CheckTime = DateTime.Now;
                });
            }
            try
            {
                if (pqSendDtos.Any())
                {
                    // All bills are saved in one call; the MetaData list of strings produces one
                    // success entry for each item in it, and any other outcome becomes a single
                    // failure carrying the service message.
                    var saveResult = selfMadePQSendBillAppService.GenerateBill(pqSendDtos, (int)toPQSendParams.UserId, BillOperationType.GenDispatchToPQSendBill);
                    if (saveResult.MetaData is List<string> successIds && successIds.Count > 0)
                    {
                        result.AddRange(successIds.Select(a => new GenBillOutputPro { IsOk = true, Result = GenBillOutputStatus.Success, data = string.Format(App_Lang.Applocation_Bill_Generate_Success, BillTypeOfTable.GetBillName(BillType.SELFMADE_PQSENDBILL_VCHTYPE), a) }));
                    }
                    else
                    {
                        result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = saveResult.Message });
                    }
                    return result;
                }
            }
            catch (Exception process)
            {
                // The logger's returned id, when there is one, is appended so the failure entry
                // can be matched to the log.
                var logGUID = Logger.Error($"生成生产送检单失败!", process);
                result.Add(new GenBillOutputPro { Result = GenBillOutputStatus.Fail, data = string.Format(App_Lang.Applocation_Bill_Generate_Fail, BillTypeOfTable.GetBillName(BillType.SELFMADE_PQSENDBILL_VCHTYPE)) + (!string.IsNullOrEmpty(logGUID) ? "异常ID：" + logGUID : string.Empty) });
            }
            // Reached when nothing was left to save or after a logged exception; the list then
            // holds only failure entries.
            return result;
        }
    }
}
