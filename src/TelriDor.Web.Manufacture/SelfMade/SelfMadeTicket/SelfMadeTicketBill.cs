/*
 * Serves the web page and app endpoints for a self-made work ticket bill: it loads, creates,
 * saves, audits and reverses the audit of that bill, and forwards lookups for stock, codes and
 * base data to shared services. Initialize fills the page Context with the bill and with display
 * switches from the user's settings. Every load or save builds a LoadBillInputDto or a save DTO,
 * wraps it in a default object mapper tied to BillTypes, and passes it to ISelfMadeBillManager, or
 * to ISelfMadeBillAuditingManager for audits. The app endpoints first rebuild the save DTO from
 * JSON through GetBillByApp, then follow the same save or audit path and write an operation log
 * when the result is free of errors. Tenant and current employee IDs are taken from SessionManager
 * on each call.
 */
namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeTicket
{
    using AutoMapper;
    using Galbenia;
    using Galbenia.AutoMappers;
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Script;
    using TelriDor.DbConnection;
    using TelriDor.Web.BillPublicService.Auditing;
    using TelriDor.Web.BillPublicService.BillCodes;
    using TelriDor.Web.BillPublicService.Common;
    using TelriDor.Web.BillPublicService.Common.Dto;
    using TelriDor.Web.BillPublicService.UIServices;
    using TelriDor.Web.BillPublicService.UserDefine.Dto;
    using TelriDor.Web.BillPublicService.UserDefine.Entity;
    using TelriDor.Web.CommonModules.Selectors;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.BusinessLog;
    using TelriDor.Web.Core.Operator.Power;
    using TelriDor.Web.Core.Pages;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.FrameWorks.ControlsEx;
    using TelriDor.Web.Logger.BillOperationLog;
    using TelriDor.Web.Manufacture.Core.Application;
    using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket;
    using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.LoadBill;
    using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.Save;
    using TelriDor.Web.Manufacture.Core.Domain.SelfMadeTicketIndex;
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.Auditing;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using DbType = System.Data.DbType;

    /// <summary>
    /// The page needs a signed-in user and is guarded by SelfMadeTicketBillLimitValidotor with the
    /// SeePage power item; the class also supplies grid column visibility through
    /// IGridConfigColumns.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(SelfMadeTicketBillLimitValidotor), SelfMadeTicketBillPagePowerItem.SeePage)]
    public class SelfMadeTicketBill : BillBaseController<SelfMadeTicketBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// Created in the constructor.
        /// </summary>
        protected BillUISearchUtil billUISearchUtils;
        /// <summary>
        /// Assigned from the container inside AuditingApp just before it maps the loaded bill into
        /// a save DTO.
        /// </summary>
        public ICreateMapper createmapper { get; set; }


        /// <summary>
        /// Fixed bill type given to every load and save mapper and to the stored procedure in
        /// ReturnAudit, so all operations here act on one kind of bill.
        /// </summary>
        public BillType BillTypes { get { return BillType.SELFMADE_TICKET_VCHTYPE; } }

        /// <summary>
        ///  公用业务接口
        /// </summary>
        public IPublicAppService PublicAppService { get; }


        /// <summary>
        /// Application service that builds bills from task, dispatch and hand-over sources and
        /// issues bill codes for app-submitted bills; resolved in the constructor.
        /// </summary>
        public ISelfMadeTicketAppService appSerivce { get; }



        /// <summary>
        /// 初始化页面
        /// </summary>
        public override void Initialize()
        {
            // The base setup runs first, so the page parameters read below are available.
            base.Initialize();

            // Defaults to false; only the three generate-from-source branches below replace it
            // with the formula recalculation setting.
            this.Context["FirstRefreshFormula"] = false;
            var billmanager = this.Resolve<ISelfMadeBillManager>();

            var queryParams = new LoadBillInputDto()
            {
                BillNumberID = this.pageParams.BillNumberId,
                BillType = BillTypes
            };

            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(queryParams, BillTypes);

            // An existing bill is loaded only when an ID is given and ModifyAuditBill is 0. For
            // example BillNumberId 12 with ModifyAuditBill 0 loads bill 12, while BillNumberId 12
            // with ModifyAuditBill 1 drops into the else branch.
            if (this.pageParams.BillNumberId > 0 && this.pageParams.ModifyAuditBill == 0)
            {
                var bill = billmanager.LoadBill<SelfMadeTicketBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
                this.Context["Bill"] = bill;
            }
            else
            {
                // The generate flags are tested in order, task first, then dispatch, then
                // hand-over, so if more than one is set only the first is used.
                if (this.pageParams.IsSelfMadeTaskGenBill)
                {
                    this.Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
                    // Builds a new ticket from the source task bill given by FromBillNumberId.
                    var bill = appSerivce.GenSelfMadeTicketBill(this.pageParams.FromBillNumberId);
                    this.Context["Bill"] = bill;
                }
                else if (this.pageParams.IsSelfMadeDispatchGenBill)
                {
                    this.Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
                    // Builds a new ticket from the chosen dispatch detail rows of the source bill.
                    var bill = appSerivce.GenSelfMadeTicketBillByDispatch(this.pageParams.FromBillNumberId, this.pageParams.DetailIDs, this.pageParams.FromBillCode);
                    this.Context["Bill"] = bill;
                }
                else if (this.pageParams.IsSelfMadeHandOverGenBill)
                {
                    this.Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
                    // Builds a new ticket from hand-over rows; IntroduceMode is passed through to
                    // decide how they are brought in.
                    var bill = appSerivce.GenSelfMadeTicketBillByHandOver(this.pageParams.FromBillNumberId, this.pageParams.DetailIDs, this.pageParams.FromBillCode, this.pageParams.IntroduceMode);
                    this.Context["Bill"] = bill;
                }
                else if (this.pageParams.ModifyAuditBill != 1)
                {
                    var bill = billmanager.NewBill<SelfMadeTicketBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
                    this.Context["Bill"] = bill;
                }
            }
            this.Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            this.Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            // Goods numbers are turned on only when the user setting is on and the public service
            // also allows date/goods-number costing.
            this.Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && this.PublicAppService.AllowDateGoodsnumberCosting();
            this.Context["IsUseDoubleUnit"] = UserConfigSetting.DoubleUnit;
            this.Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;
            // Holds the inverse of the wage-modify setting.
            this.Context["modifyworkticketwage"] = !UserConfigSetting.modifyworkticketwage;
            // True when the running version is not S1.
            this.Context["IsS1"] = !VersionInfo.IsS1Version();
            this.Context["IsProcessVisible"] = UserConfigSetting.allowprocessfunction;
            // IsShow equal to 1 selects the MyFlexBlock style and sets isshow to false; any other
            // value selects MyFlexBlock2 and sets isshow to true.
            if (this.pageParams.IsShow == 1)
            {
                this.Context["style"] = "MyFlexBlock";
                this.Context["isshow"] = false;
            }
            else
            {
                this.Context["style"] = "MyFlexBlock2";
                this.Context["isshow"] = true;
            }
        }

        /// <summary>
        /// Resolves the services that Initialize and the web methods depend on, so they are ready
        /// before any of them runs.
        /// </summary>
        public SelfMadeTicketBill()
        {
            this.PublicAppService = Resolve<IPublicAppService>();
            this.billUISearchUtils = new BillUISearchUtil();
            this.appSerivce = Resolve<ISelfMadeTicketAppService>();
        }

        #region 方法

        /// <summary>
        /// 加载表头及表体
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeTicketBillIndex_LoadBillDto LoadBill(long billnumberID)
        {
            // Loads header and details for the given ID through the same mapper path that
            // Initialize uses for existing bills, but takes the ID from the argument instead of
            // the page parameters.
            var billmanager = this.Resolve<ISelfMadeBillManager>();



            var queryParams = new LoadBillInputDto()
            {
                BillNumberID = billnumberID,
                BillType = BillTypes
            };

            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(queryParams, BillTypes);
            return billmanager.LoadBill<SelfMadeTicketBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }


        /// <summary>
        /// 加载表头及表体供MIS调用
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeTicketBillIndex_LoadBillDto LoadBillToApp(long billnumberID)
        {
            // Same load as LoadBill, after which each detail row's numbers are normalised before
            // being sent to the app caller.
            var billmanager = this.Resolve<ISelfMadeBillManager>();
            var queryParams = new LoadBillInputDto()
            {
                BillNumberID = billnumberID,
                BillType = BillTypes
            };

            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(queryParams, BillTypes);
            var bill = billmanager.LoadBill<SelfMadeTicketBillIndex_LoadBillDto, LoadBillInputDto>(mapper);

            // Quantities and report hours go through ToQty, unit salaries and hourly rates through
            // ToPrice, and the three salary sums through ToTotal. Each detail is changed in place
            // and the same bill object is returned.
            foreach (var detail in bill.details)
            {
                detail.MQty = detail.MQty.ToQty();
                detail.MConcessionQty = detail.MConcessionQty.ToQty();
                detail.MQualifiedQty = detail.MQualifiedQty.ToQty();
                detail.MReportQty = detail.MReportQty.ToQty();
                detail.MSalary = detail.MSalary.ToPrice();
                detail.ReportHour = detail.ReportHour.ToQty();
                detail.SalaryHor = detail.SalaryHor.ToPrice();
                detail.Qty = detail.Qty.ToQty();
                detail.ConcessionQty = detail.ConcessionQty.ToQty();
                detail.QualifiedQty = detail.QualifiedQty.ToQty();
                detail.ReportQty = detail.ReportQty.ToQty();
                detail.Salary = detail.Salary.ToPrice();
                detail.SumSalary = detail.SumSalary.ToTotal();
                detail.SumSalaryHor = detail.SumSalaryHor.ToTotal();
                detail.SumSalaryNum = detail.SumSalaryNum.ToTotal();
            }
            return bill;
        }


        /// <summary>
        /// 加载工票明细任务通知单单据
        /// </summary>
        /// <param name="billnumberidlist"></param>
        /// <param name="productdetailids"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeTicketBillIndex_LoadBillDto LoadTaskBill(string billnumberidlist, string productdetailids)
        {
            // Both arguments are passed through unchanged as strings; the app service reads the
            // bill ID list and the product detail IDs from them.
            return appSerivce.LoadTaskBill(billnumberidlist, productdetailids);
        }

        /// <summary>
        /// 加载工序派工安排
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billType"></param>
        /// <param name="procedureFlowIds"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeTicketBillIndex_LoadBillDto LoadDispatchBill(long billnumberid, BillType billType, string procedureFlowIds)
        {
            // procedureFlowIds is passed through as a string, and the app service decides which
            // dispatch rows to bring in.
            return appSerivce.LoadDispatchBill(billnumberid, billType, procedureFlowIds);
        }


        /// <summary>
        /// 加载工序交接单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billType"></param>
        /// <param name="Ids"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeTicketBillIndex_LoadBillDto LoadHandOverBill(long billnumberid, BillType billType, string Ids, int introducemode)
        {
            // introducemode is passed straight through and controls how the hand-over rows are
            // brought into the ticket.
            return appSerivce.LoadHandOverBill(billnumberid, billType, Ids, introducemode);
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeTicketBillIndex_LoadBillDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // refreshparams is never read; the result is a new blank bill from NewBill, built with
            // the page's BillNumberId.
            var billmanager = this.Resolve<ISelfMadeBillManager>();

            var queryParams = new LoadBillInputDto()
            {
                BillNumberID = this.pageParams.BillNumberId,
                BillType = BillTypes
            };

            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(queryParams, BillTypes);

            // NewBill is used rather than LoadBill, so the page resets to a fresh bill after a
            // save instead of showing the saved one again.
            return billmanager.NewBill<SelfMadeTicketBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }


        /// <summary>
        /// The attribute tags this call as an Add in the operation log.
        /// </summary>
        [WebMethod, BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(SelfMadeTicketBillIndex_SaveDto dto)
        {
            // A TenantId of 0 means the client sent none, so the session tenant is used; a nonzero
            // value from the client is kept.
            var BillManager = this.Resolve<ISelfMadeBillManager>();
            if (dto.TenantId == 0)
            {
                dto.TenantId = SessionManager.TenantId;
            }

            // The current employee always comes from the session, whatever the client sent.
            dto.CurrentEID = SessionManager.EID;

            var mapper = new DefaultBillObjectMapper<SelfMadeTicketBillIndex_SaveDto>(dto, BillTypes);
            // SaveWithNull returns a BillResultOutput whose Errors and Result carry the outcome;
            // this method returns it without reading it.
            return BillManager.SaveWithNull<SelfMadeTicketBillIndex_SaveDto>(mapper);
        }


        /// <summary>
        ///  移动app保存自制工票
        /// </summary>
        /// <param name="aguid"></param>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod, BillOperationLog(BillOperationType.Add)]
        public BillResultOutput SaveBillByApp(string aguid, string bill)
        {
            // Unlike Save, this method writes its own log entry after the save, using the session
            // employee as the bill's current EID.
            var EID = SessionManager.EID;
            var dto = GetBillByApp(EID, aguid, bill);
            // A positive BillNumberID means the bill already exists, so the log records Modify;
            // zero or a negative value records Add.
            var logType = dto.BillNumberID > 0 ? BillOperationType.Modify : BillOperationType.Add;

            var BillManager = this.Resolve<ISelfMadeBillManager>();
            if (dto.TenantId == 0)
            {
                dto.TenantId = SessionManager.TenantId;//租户ID，冗余进来
            }
            var mapper = new DefaultBillObjectMapper<SelfMadeTicketBillIndex_SaveDto>(dto, BillTypes);
            var Result = BillManager.SaveWithNull<SelfMadeTicketBillIndex_SaveDto>(mapper);
            // The log is written only when there are no errors and the result type is WithOk or
            // WithError, so a WithError result with an empty Errors list is still logged.
            if (Result.Errors == null || Result.Errors.Count == 0)
            {
                if (Result.Result.Type == MsgType.WithOk || Result.Result.Type == MsgType.WithError)
                {
                    BillOperationLogHandler.RecordBillOperationLog(Result.Result.BillNumberid, (int)BillType.SELFMADE_TICKET_VCHTYPE, "dbo.Bill_SelfMadeTicketIndex", true, logType);
                }
            }
            return Result;
        }

        /// <summary>
        ///  移动app审核
        /// </summary>
        /// <param name="aguid"></param>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod, BillOperationLog(BillOperationType.AuditedPass)]
        public BillResultOutput AuditBillByApp(string aguid, string bill)
        {
            // Rebuilds the bill from JSON, then runs the same verify-then-save steps as Audit, and
            // adds a log entry when the save succeeds.
            var EID = SessionManager.EID;
            var dto = GetBillByApp(EID, aguid, bill);


            var BillManager = this.Resolve<ISelfMadeBillManager>();
            var mapper = new DefaultBillObjectMapper<SelfMadeTicketBillIndex_SaveDto>(dto, BillTypes);

            //查询审核合法性
            var provider = IocInstance.Resolve<IBillAuditingProvider>("");
            // A fresh AutoMapper configuration maps the save DTO, its details and the user-defined
            // index and detail DTOs onto the auditing parameter types that the provider checks.
            var parm = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<SelfMadeTicketBillIndex_SaveDto, AuditingReasonParams>();
                cfg.CreateMap<SelfMadeTicketBillDetail_SaveDto, AuditingReasonDetailsParams>();
                cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
                cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();
            }).CreateMapper().Map<AuditingReasonParams>(dto);
            var verifyResult = provider.Verify(parm);
            // The bill is marked audited right away only when verification flags neither
            // WithAuditConfirm nor Error. Otherwise IfExistAuditProcess is set to true and the
            // bill is saved without audit marks.
            if (verifyResult.Result(AuditingResult.WithAuditConfirm) == false && verifyResult.Result(AuditingResult.Error) == false)
            {
                dto.IfAudit = 1;
                dto.IfAuditTrue = 1;
                dto.AuditTime = DateTime.Now;
                dto.Auditor = SessionManager.EID;
                dto.IfExistAuditProcess = false;
            }
            else
            {
                dto.IfExistAuditProcess = true;
            }

            if (dto.TenantId == 0)
            {
                dto.TenantId = SessionManager.TenantId;//租户ID，冗余进来
            }

            dto.CurrentEID = SessionManager.EID;

            var Result = BillManager.SaveWithNull<SelfMadeTicketBillIndex_SaveDto>(mapper);
            if (Result.Errors == null || Result.Errors.Count == 0)
            {
                // Only WithOk is logged here as AuditedPass; a WithError result is not logged,
                // unlike in SaveBillByApp.
                if (Result.Result.Type == MsgType.WithOk)
                {
                    BillOperationLogHandler.RecordBillOperationLog(Result.Result.BillNumberid, (int)BillType.SELFMADE_TICKET_VCHTYPE, "dbo.Bill_SelfMadeTicketIndex", true, BillOperationType.AuditedPass);
                }
            }
            return Result;
        }

        /// <summary>
        /// 移动app自制工票审核单据(外部接口)
        /// </summary>
        /// <param name="aguid"></param>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput AuditingBillByApp(string aguid, string bill)
        {
            // Sends the app bill to the auditing manager instead of the plain save path;
            // IfExistAuditProcess is always true here.
            var EID = SessionManager.EID;
            var dto = GetBillByApp(EID, aguid, bill);
            var audit = Resolve<ISelfMadeBillAuditingManager>();
            var mapper = new DefaultBillObjectMapper<SelfMadeTicketBillIndex_SaveDto>(dto, BillTypes);
            if (dto.TenantId == 0)
            {
                dto.TenantId = SessionManager.TenantId;//租户ID，冗余进来
            }

            dto.CurrentEID = SessionManager.EID;
            dto.IfExistAuditProcess = true;
            var result = audit.Auditing(mapper);
            if (result.Errors == null || result.Errors.Count == 0)
            {
                if (result.Result.Type == MsgType.WithOk)
                {
                    // A successful run is logged as Auditing, not as AuditedPass.
                    BillOperationLogHandler.RecordBillOperationLog(result.Result.BillNumberid, (int)BillType.SELFMADE_TICKET_VCHTYPE, "dbo.Bill_SelfMadeTicketIndex", true, BillOperationType.Auditing);
                }
            }
            return result;
        }

        /// <summary>
        /// 无界生成单据
        /// </summary>
        /// <param name="EID"></param>
        /// <param name="aguid"></param>
        /// <param name="bill"></param>
        /// <returns></returns>
        public SelfMadeTicketBillIndex_SaveDto GetBillByApp(int EID, string aguid, string bill)
        {
            // The bill JSON is deserialized first, so the checks below only fill fields the app
            // left empty or zero.
            var dto = JsonConvert.DeserializeObject<SelfMadeTicketBillIndex_SaveDto>(bill);

            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // A null or empty BillDate is set to the current time formatted by FormatCN.
                if (string.IsNullOrEmpty(dto.BillDate))
                {
                    dto.BillDate = DateTime.Now.FormatCN();
                }
                // When no maker is given, the caller's EID becomes the maker with a fixed
                // placeholder name.
                if (dto.Maker == 0)
                {
                    dto.MakerName = "制单人";
                    dto.Maker = EID;
                }
                // When no branch is given, SID 2 with its fixed name is used.
                if (dto.SID == 0)
                {
                    dto.SID = 2;
                    dto.SFullName = "默认分支机构";
                }
                // Only new bills, with an ID of zero or less, get a code from the app service and
                // the ImportType marker; existing bills keep their code.
                if (dto.BillNumberID <= 0)
                {
                    GetBillCodeEntity billcode = new GetBillCodeEntity();
                    billcode.BillType = dto.BillType;
                    billcode.BillNumberID = dto.BillNumberID;
                    billcode.BillDate = dto.BillDate;
                    // The code request always uses SID 2, even when the bill carries a different
                    // SID.
                    billcode.SID = 2;
                    var retValue = appSerivce.GetBillCode(billcode);
                    dto.BillCode = retValue;
                    dto.ImportType = -900;
                }

                dto.CurrentEID = EID;
                var parm = new SqlDbParameters();
                parm.Add("@EID", dto.EID);
                // The department is looked up by the bill's own EID field, not by the EID
                // argument, so the bill's department follows its employee.
                var user = conn.SelectFirstRow("select A.did,A.fullname From Bas_Department A inner join Bas_Employee B ON A.DID = B.DID where B.EID = @EID ", parm);
                dto.DID = user.GetValue<int>("did");
                dto.DFullName = user.GetValue<string>("fullname");

                // Each detail gets the header SID and its list position as __RowIndex, for example
                // 0, 1 and 2 for three rows.
                dto.Details.ForEach(item =>
                {
                    item.SID = dto.SID;
                    item.__RowIndex = dto.Details.IndexOf(item);
                });
            }
            return dto;
        }



        /// <summary>
        /// Web-page version of the verify-then-save audit: the DTO comes from the client, and no
        /// log is written here beyond the AuditedPass tag on the attribute.
        /// </summary>
        [WebMethod, BillOperationLog(BillOperationType.AuditedPass)]
        public BillResultOutput Audit(SelfMadeTicketBillIndex_SaveDto dto)
        {
            var BillManager = this.Resolve<ISelfMadeBillManager>();
            var mapper = new DefaultBillObjectMapper<SelfMadeTicketBillIndex_SaveDto>(dto, BillTypes);

            //查询审核合法性
            var provider = IocInstance.Resolve<IBillAuditingProvider>("");
            var parm = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<SelfMadeTicketBillIndex_SaveDto, AuditingReasonParams>();
                cfg.CreateMap<SelfMadeTicketBillDetail_SaveDto, AuditingReasonDetailsParams>();
                cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
                cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();
            }).CreateMapper().Map<AuditingReasonParams>(dto);
            var verifyResult = provider.Verify(parm);
            if (verifyResult.Result(AuditingResult.WithAuditConfirm) == false && verifyResult.Result(AuditingResult.Error) == false)
            {
                dto.IfAudit = 1;
                dto.IfAuditTrue = 1;
                dto.AuditTime = DateTime.Now;
                dto.Auditor = SessionManager.EID;
                dto.IfExistAuditProcess = false;
            }
            else
            {
                dto.IfExistAuditProcess = true;
            }

            if (dto.TenantId == 0)
            {
                dto.TenantId = SessionManager.TenantId;//租户ID，冗余进来
            }

            dto.CurrentEID = SessionManager.EID;
            return BillManager.SaveWithNull<SelfMadeTicketBillIndex_SaveDto>(mapper);
        }

        /// <summary>
        /// 无界进行审核
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="aguid"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput AuditingApp(long billnumberid, string aguid)
        {
            // Audits an existing bill by ID: it loads the bill, converts it into a save DTO, sets
            // its tenant from the account list, verifies it, saves it, and falls back to Auditing
            // when the save reports WithError.
            SelfMadeTicketBillIndex_SaveDto saleEntity = null;
            var billmanager = this.Resolve<ISelfMadeBillManager>();
            var queryParams = new LoadBillInputDto()
            {
                BillNumberID = billnumberid,
                BillType = BillTypes
            };

            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(queryParams, BillTypes);
            var bill = billmanager.LoadBill<SelfMadeTicketBillIndex_LoadBillDto, LoadBillInputDto>(mapper);

            createmapper = Resolve<ICreateMapper>();
            // The extra map from the load detail DTO to the save detail DTO lets the details list
            // be converted together with the header.
            saleEntity = createmapper.Map<SelfMadeTicketBillIndex_SaveDto>(bill, expression =>
            {
                expression.CreateMap<SelfMadeTicketBillDetail_LoadBillDto, SelfMadeTicketBillDetail_SaveDto>();
            });
            // The tenant ID is read from FMD_AccountList on the connection from CreateFxMaster,
            // keyed by aguid, instead of from the session as in the other methods.
            using (var conn = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                var parms = new SqlDbParameters();
                parms.Add("@AGUID", aguid);
                saleEntity.TenantId = conn.QueryFirstOrDefault<int>("SELECT ID From FMD_AccountList Where AGUID = @AGUID", parms);
            }


            //查询审核合法性
            var provider = IocInstance.Resolve<IBillAuditingProvider>("");
            var parm = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<SelfMadeTicketBillIndex_SaveDto, AuditingReasonParams>();
                cfg.CreateMap<SelfMadeTicketBillDetail_SaveDto, AuditingReasonDetailsParams>();
                cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
                cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();
            }).CreateMapper().Map<AuditingReasonParams>(saleEntity);
            var verifyResult = provider.Verify(parm);
            if (verifyResult.Result(AuditingResult.WithAuditConfirm) == false && verifyResult.Result(AuditingResult.Error) == false)
            {
                saleEntity.IfAudit = 1;
                saleEntity.IfAuditTrue = 1;
                saleEntity.AuditTime = DateTime.Now;
                saleEntity.Auditor = SessionManager.EID;
                saleEntity.IfExistAuditProcess = false;
            }
            else
            {
                saleEntity.IfExistAuditProcess = true;
            }

            // Row indexes are rebuilt from list positions, as GetBillByApp does, before the save.
            saleEntity.Details.ForEach(item =>
            {
                item.__RowIndex = saleEntity.Details.IndexOf(item);
            });

            saleEntity.CurrentEID = SessionManager.EID;


            var mapper1 = new DefaultBillObjectMapper<SelfMadeTicketBillIndex_SaveDto>(saleEntity, BillTypes);
            var Result = billmanager.SaveWithNull<SelfMadeTicketBillIndex_SaveDto>(mapper1);

            if (Result.Errors == null || Result.Errors.Count == 0)
            {
                if (Result.Result.Type == MsgType.WithOk)
                {
                    BillOperationLogHandler.RecordBillOperationLog(Result.Result.BillNumberid, (int)BillType.SELFMADE_TICKET_VCHTYPE, "dbo.Bill_SelfMadeTicketIndex", true, BillOperationType.Auditing);
                }
            }

            // A WithError result is sent on to Auditing with the same DTO, which already carries
            // its tenant and audit flags, and Auditing's result replaces this one.
            if (Result.Result != null && Result.Result.Type == MsgType.WithError)
            {
                return Auditing(saleEntity);
            }
            return Result;
        }


        [WebMethod]
        public BillResultOutput Auditing(SelfMadeTicketBillIndex_SaveDto dto)
        {
            // Used directly by the page and as AuditingApp's fallback. The session tenant is used
            // only when TenantId is 0, so a tenant set by AuditingApp is kept.
            var audit = Resolve<ISelfMadeBillAuditingManager>();
            if (dto.TenantId == 0)
            {
                dto.TenantId = SessionManager.TenantId;//租户ID，冗余进来
            }
            dto.CurrentEID = SessionManager.EID;
            // This path always marks the bill as having an audit process before handing it to the
            // auditing manager.
            dto.IfExistAuditProcess = true;
            var mapper = new DefaultBillObjectMapper<SelfMadeTicketBillIndex_SaveDto>(dto, BillTypes);
            return audit.Auditing(mapper);
        }


        /// <summary>
        ///  撤销审核
        /// </summary>
        /// <param name="enity"></param>
        /// <returns></returns>
        [WebMethod, BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(SelfMadeTicketBillIndex_SaveDto enity)
        {
            // Only the bill number and type are taken from the entity; the employee doing the
            // revoke is always the session user.
            RevokeAuditParams parm = new RevokeAuditParams();
            parm.BillnumberID = enity.BillNumberID;
            parm.BillType = enity.BillType;
            parm.EID = SessionManager.EID;
            var provider = Resolve<IBillAuditingProvider>();
            return provider.RevokeAuditBill(parm);
        }

        /// <summary>
        /// 取消/弃审 
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo ReturnAudit(long BillNumberID)
        {
            // Reverses an audit through a stored procedure, and reports failure with a FAILURE
            // code and message instead of throwing.
            ResultInfo result = new ResultInfo();
            try
            {
                using (var con = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var param = new SqlDbParameters();
                    param.Add("@billNumberID", BillNumberID);
                    param.Add("@billType", (int)BillTypes);
                    // The stored procedure writes a return code and message into these output
                    // parameters, which are read only after the report-quantity write-back below.
                    param.AddOutParams("@intReturnValue", 0, DbType.Int32);
                    param.AddOutParams("@strMsg", "", DbType.String);
                    con.Execute("GP_SelfMadeTicketBill_ReturnAudit", param, con.Transaction, null, CommandType.StoredProcedure);
                    //刷新外加自制工票生产通知单上的已报工信息
                    var domainSvc = IocInstance.Resolve<SelfMadeTicketDomainService>();
                    // The write-back uses the same connection as the stored procedure, and it runs
                    // before the return code is checked.
                    domainSvc.WriteBackReportQty(BillNumberID, (int)BillTypes, con);

                    var intReturnValue = param.Get<int>("@intReturnValue");
                    var strmsg = param.Get<string>("@strMsg");
                    // Any nonzero return code returns FAILURE with the procedure's message and
                    // skips the ReverseAudit log entry.
                    if (intReturnValue != 0)
                    {
                        result.Code = "FAILURE";
                        result.Msg = strmsg;
                        return result;
                    }
                }

                BillOperationLogHandler.RecordBillOperationLog(BillNumberID, (int)BillType.SELFMADE_TICKET_VCHTYPE, "dbo.Bill_SelfMadeTicketIndex", true, BillOperationType.ReverseAudit);

                result.Success();
                return result;
            }
            catch (Exception ex)
            {
                // Any exception is logged, and its message is returned to the caller in the
                // FAILURE result.
                IocInstance.Log.Error(ex);
                result.Code = "FAILURE";
                result.Msg = ex.Message;
                return result;
            }
        }
        #endregion

        /// <summary>
        ///  返回网格可见列
        /// </summary>
        /// <param name="configParams"></param>
        /// <returns></returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            // Column 0 of each row is the UI column name and column 1 is a control code. 0 hides
            // the column, 1 adds it with both states Hidden, and 2 adds it with Hidden and
            // ReadOnly.
            var configCol = new FxGridColumnsConfigCollection();
            DataTable dtgrid = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            if (dtgrid.Rows.Count > 0)
            {
                for (int i = 0; i < dtgrid.Rows.Count; i++)
                {
                    string strUITableName = dtgrid.Rows[i][0].ToString();
                    string strControlValue = dtgrid.Rows[i][1].ToString();
                    // Rows with an empty control value are skipped, and codes other than 0, 1 and
                    // 2 add nothing. A value that is not a number makes Convert.ToInt32 throw.
                    if (!string.IsNullOrEmpty(strControlValue))
                    {
                        int intControlValue = Convert.ToInt32(strControlValue);
                        if (intControlValue == 0)
                        {
                            configCol.AddVisible(strUITableName, false);
                        }
                        else if (intControlValue == 1)
                        {
                            configCol.Add(strUITableName, DatafieldStatus.Hidden, DatafieldStatus.Hidden);
                        }
                        else if (intControlValue == 2)
                        {
                            configCol.Add(strUITableName, DatafieldStatus.Hidden, DatafieldStatus.ReadOnly);
                        }
                    }
                }
            }
            return configCol;
        }


        #region 引用的公用服务

        /// <summary>
        /// 返回调用来源页面Aurl
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Forwards to SelectorUtilsService with the bill type.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }


        /// <summary>
        ///  返回库存数
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            // The first entry's IsProduct flag decides the lookup for the whole list, so the list
            // must have at least one entry. For example, if the first entry is a product, every
            // entry gets all-stock quantities.
            if (ptypeList[0].IsProduct)
            {
                return PublicAppService.MultGoodsAllStocksQTY(ptypeList);
            }
            else
            {
                return PublicAppService.MultGoodsStocksQTY(ptypeList);
            }
        }


        /// <summary>
        ///  基础资料
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            // Forwards the type ID and type name unchanged and returns whatever object the public
            // service builds.
            return this.PublicAppService.GetBaseData(typeid, type);
        }


        /// <summary>
        /// 查询出满足的编码
        /// </summary>
        /// <param name="inputCode"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            // Returns the product codes that the public service matches against inputCode.
            return this.PublicAppService.GetPTypeCode(inputCode);
        }


        /// <summary>
        /// 取单据编码
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            // Forwards to the public service; this is separate from the code path GetBillByApp
            // uses, which goes through appSerivce.
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        ///  货品选择返回数据
        /// </summary>
        /// <param name="inSearchPType"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            // Returns the product detail rows for the products picked in the selector.
            return this.PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }

        /// <summary>
        /// 获得货号数据源
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            // Forwards to the public service to fill the goods number picker.
            return this.PublicAppService.GetGoodsNumberDataSource(param);
        }


        /// <summary>
        ///  判断该公司是否存在促销单
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GetExistPromotionData()
        {
            // Answers for the current company through the public service.
            return this.PublicAppService.GetExistPromotionData();
        }


        /// <summary>
        /// 获取指定行数据
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            // Returns the chosen rows' main data, with the bill header as context.
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        /// <summary>
        ///   返回库存数和现存量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // The false argument is always passed, so callers of this endpoint cannot change that
            // option.
            return this.PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
        }


        /// <summary>
        /// 获得车间存货成本
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="WID"></param>
        /// <param name="Qty"></param>
        /// <returns></returns>
        [WebMethod]
        public decimal GetWorkShopCostPrice(int PID, int WID, decimal Qty)
        {
            // Forwards the product, workshop and quantity to the public service for a workshop
            // cost price.
            return this.PublicAppService.GetWorkShopCostPrice(PID, WID, Qty);
        }


        #region 应用到重量  账面数量   车间数量库存查询
        /// <summary>
        ///  返回数据增加 账面数量  实存数量 车间库存
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <param name="hasAccountqty"></param>
        /// <param name="hasFactqty"></param>
        /// <param name="hasWorkshopqty"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsQty(List<PtypeStockDto> ptypeList, bool hasAccountqty, bool hasFactqty, bool hasWorkshopqty)
        {
            // The three flags choose which of book, actual and workshop quantities are added to
            // each entry.
            return PublicAppService.MultGoodsQty(ptypeList, hasAccountqty, hasFactqty, hasWorkshopqty);
        }
        #endregion

        /// <summary>
        /// 指定参数返回库存成本
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="KID"></param>
        /// <param name="Qty"></param>
        /// <returns></returns>
        [WebMethod]
        public decimal GetCostPrice(int PID, int KID, decimal Qty)
        {
            // Same as GetWorkShopCostPrice but keyed by warehouse KID instead of workshop WID.
            return this.PublicAppService.GetCostPrice(PID, KID, Qty);
        }


        #region 应用到仓位

        /// <summary>
        ///  获得默认仓位
        /// </summary>
        /// <param name="kid"></param>
        /// <returns></returns>
        [WebMethod]
        public CargoStockDto GetDefaultCargo(int kid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Returns the warehouse's first default cargo location, or the type default when
                // none is flagged IsDefault; the query has no ordering.
                return db.Query<CargoStockDto>("SELECT fullname as cargofullname,cargoid FROM Bas_cargotype WHERE  Kid = @kid  AND  IsDefault=1 ", new { kid }).FirstOrDefault();
            }
        }
        #endregion

        /// <summary>
        ///  返回数车间库存
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsWorkShopsQTY(List<PtypeStockDto> ptypeList)
        {

            // Forwards the list to the public service for workshop stock quantities.
            return this.PublicAppService.MultGoodsWorkShopsQTY(ptypeList);
        }

        /// <summary>
        /// 查询序列号
        /// </summary>
        /// <param name="serialin"></param>
        /// <returns></returns>
        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            // Forwards the search input to the public service and returns its serial number rows.
            return this.PublicAppService.GetSerialPtypeData(serialin);
        }

        #endregion

        /// <summary>
        /// 创建时调用
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeTicketBillIndex_LoadBillDto GetNewBillData(HashObject param)
        {
            // param is not read; ID 0 with NewBill always yields a blank bill.
            var billmanager = this.Resolve<ISelfMadeBillManager>();
            var queryParams = new LoadBillInputDto()
            {
                BillNumberID = 0,
                BillType = BillTypes
            };

            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(queryParams, BillTypes);
            return billmanager.NewBill<SelfMadeTicketBillIndex_LoadBillDto, LoadBillInputDto>(mapper);
        }


        /// <summary>
        /// 获取上一张、下一张单据数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to defaults: billNumberID -1, falg 1 and IsIni false.
            var billNumberID = param.GetValue<long>("billNumberID", -1);
            var falg = param.GetValue<int>("falg", 1);
            var IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
        }

        /// <summary>
        /// 获取单据辅助信息
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            // Passes the assist object to the public service and returns the filled result.
            return PublicAppService.GetBillAssist(billAssist);
        }
    }
}
