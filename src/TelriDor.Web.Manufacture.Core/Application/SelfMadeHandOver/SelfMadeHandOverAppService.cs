/*
 * Loads, creates and audits self-made handover bills for manufacturing. New bills get session,
 * supplier and bill code defaults in memory. Saved bills are read through two stored procedures
 * and a SQL query over per-row handover records, then get user-defined fields and assistant units
 * attached. Drafts can also be generated from a dispatch bill: if a handover already points at
 * those dispatch flow rows, that bill is reloaded instead; otherwise the domain service builds one
 * and its rows are reset to unsaved values. Saving, passing and auto-pass after audit go to the
 * save-pass provider, and audit steps are written through operation log calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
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
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeHandOverIndex;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver
{
    [IocServiceNamed("SELFMADE_HANDOVERBILL_VCHTYPE")]
    public partial class SelfMadeHandOverAppService : BillBaseAppProvider, ISelfMadeHandOverAppService
    {
        /// <summary>
        /// Used only by LoadDispatchBill, which hands it a domain context wrapping the same
        /// database context that ran the existing-handover check.
        /// </summary>
        protected readonly ISelfMadeHandOverDomainService domainService;
        /// <summary>
        /// Built in the constructor. Supplies the default supplier, the bill code manager and the
        /// user-define binders used by NewBill, GetBillCode and Auditing.
        /// </summary>
        protected BillAppUtils billAppUtils;
        public IPublicAppService PublicAppService;
        /// <summary>
        /// Does all persistence. Save, SavePass and Pass forward to it, and only SavePass adds a
        /// type check of its own first.
        /// </summary>
        private SelfMadeHandOverBillSavePassProvider savePassProvider;
        /// <summary>
        /// Resolved from the container, not injected. LoadBill and LoadDispatchBill use it to
        /// attach each product's assistant unit list and to convert Qty into an assistant unit
        /// value.
        /// </summary>
        protected PTypeAsBillAppService ptypeAsBillApp;
        public DbConnection.IDbContextFactory dbFactory { get; set; }
        public SelfMadeHandOverAppService(IBillAppConfiguration configuration, ISelfMadeHandOverDomainService domainService
            , IPublicAppService publicAppService
            , SelfMadeHandOverBillSavePassProvider savePassProvider)
            : base(configuration)
        {
            // Must be assigned before billAppUtils is built on the next lines, because that helper
            // receives dbFactory. In the other order it would get a null factory.
            this.dbFactory = configuration.DBFactory;
            this.domainService = domainService;
            billAppUtils = new BillAppUtils(this.Logger, defineManager, dbFactory, session);
            this.savePassProvider = savePassProvider;
            PublicAppService = publicAppService;
            ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();
        }
        /// <summary>
        /// Saves without auditing. All validation and writing happen inside savePassProvider.
        /// </summary>
        public BillResultOutput Save(SelfMadeHandOverBillIndex_SaveDto input)
        {
            return this.savePassProvider.Save(input);
        }
                /// <summary>
                /// Builds an unsaved header in memory and writes nothing. Maker comes from the
                /// session and the date is the current time. The supplier is the default supplier,
                /// and the bill code is generated from the caller's bill type and number together
                /// with that date and supplier.
                /// </summary>
                public SelfMadeHandOverBillIndex_LoadBillDto NewBill(LoadBillInputDto obj)
        {
            SelfMadeHandOverBillIndex_LoadBillDto returnValue = new SelfMadeHandOverBillIndex_LoadBillDto();
            returnValue.Maker = session.UserId;
            returnValue.MakerName = session.UserName();
            returnValue.BillDate = DateTime.Now.FormatCN();
            
            //获取默认供应商
            var supplier = billAppUtils.GetDefaultStype();
            returnValue.SID = supplier.SID;
            returnValue.SFullName = supplier.SFullname;
            
            //获取单据编号
            GetBillCodeEntity code = new GetBillCodeEntity()
            {
                BillType = obj.BillType,
                BillNumberID = obj.BillNumberID,
                BillDate = returnValue.BillDate,
                SID = returnValue.SID,
                WFullName=returnValue.WFullName
            };
            // When user settings forbid editing the handler and the user is not an admin, the code
            // request carries the current user and department. Code templates that use those names
            // then get the current user's values.
            if (!UserConfigSetting.BillEditEmployee && !SessionManager.IsAdmin)
            {
                //非管理员不允许修改经手人时，自动使用当前用户
                code.EFullName = SessionManager.UserName;
                code.DFullName = UserInfoSetting.DepartmentName;
            }

            code.MakerName = SessionManager.UserName;
            // Runs after every field of the code request is filled, so the generated code reflects
            // the maker, handler and department set above.
            returnValue.BillCode = billAppUtils.BillCodeManager.GetBillCode(code);
            returnValue.GridType = this.userConfig.Gridtype;
            returnValue.Draft = true;
            // New bills get a fixed handover type. GenSelfMadeHandOverBillByDispatch uses the
            // caller's type instead.
            returnValue.HandOverType = 2;
            return returnValue;
        }
        public SelfMadeHandOverBillIndex_LoadBillDto LoadBill(LoadBillInputDto input)
        {
            SelfMadeHandOverBillIndex_LoadBillDto returnValue = new SelfMadeHandOverBillIndex_LoadBillDto();

            // The header, the detail rows and the per-row handover records are all read through
            // this one context, which is disposed when the method returns.
            using (var dbContext = dbFactory.Create())
            {
                returnValue = dbContext.Query<SelfMadeHandOverBillIndex_LoadBillDto>(
                    "[Web_SelfMadeIndexQuery_HandOver]",
                    new
                    {
                        billNumberID = input.BillNumberID,
                        billType = (int)input.BillType
                    }, commandType: System.Data.CommandType.StoredProcedure)
                    .FirstOrDefault();

                var details = dbContext.Query<SelfMadeHandOverBillDetail_LoadBillDto>(
                    "[Web_SelfMadeHandOverDetailsQuery]",
                    new
                    {
                        billNumberID = input.BillNumberID,
                        billType = (int)input.BillType
                    }, commandType: System.Data.CommandType.StoredProcedure)
                    .ToList();
                // Reads every handover record of the bill, with work group, maker, handing-over
                // and receiving employee codes and names joined in. It also returns HTML per
                // record: a handover button that is enabled when IsHandOver is 0 and disabled
                // otherwise, plus a register link.
                var handOverDetailList = dbContext.Query<Bill_SelfMadeHandOverBill_MultiHandOver_LoadBillDto>(
                    @"select 
                    mho.*,wg.usercode wgusercode,wg.fullname wgfullname
                    ,maker.usercode makerusercode,maker.fullname makerfullname
                    ,handovere.usercode handovereusercode,handovere.fullname handoverefullname
                    ,receivee.usercode receiveeusercode,receivee.fullname receiveefullname
                    ,case when mho.IsHandOver=0 then '<button class=""Button dselect"" style=""height: 24px; line-height:24px"">移交</button>' else '<button class=""Button dselect disabled"" style=""height: 24px; line-height:24px"">已移交</button>' end handoverstr
                    ,'<a _buttonindex=""0"" style=""text-decoration:underline; cursor: pointer"">登记</a>' registerstr
                    from Bill_SelfMadeHandOverBill_MultiHandOver mho
                    left join bas_workgroup wg on mho.WorkGroupID=wg.WorkGroupID 
                    left join Bas_employee maker on mho.maker=maker.eid 
                    left join Bas_employee handovere on mho.HandOverEID=handovere.eid 
                    left join Bas_employee receivee on mho.ReceiveEID=receivee.eid where mho.BillNumberId=@billNumberID and mho.billType=@billType"
                    , new { billNumberID = input.BillNumberID, billType = (int)input.BillType }).ToList();
                // Records attach to detail rows where BillID equals the row ID. For example,
                // records with BillID 5, 5 and 7 give row 5 two records and row 7 one. With no
                // records, each row's Details keeps its DTO default.
                if (handOverDetailList.Any())
                {
                    details.ForEach(a =>
                    {
                        a.Details = handOverDetailList.Where(b => b.BillID == a.ID).ToList();
                    });
                }
                returnValue.Details = details;
                returnValue.GridType = this.userConfig.Gridtype;
                QueryBillUserDefineDataProvider userDefineProvider = new QueryBillUserDefineDataProvider();
                QueryBillSelectorIndexDto userIndex = new QueryBillSelectorIndexDto()
                {
                    BillNumberId = returnValue.BillNumberID,
                    BillType = (BillType)returnValue.BillType,
                    DId = returnValue.DID,
                    EId = returnValue.EID
                };
                // Binds header-level user-defined values, looked up by bill number and type,
                // department and employee.
                userDefineProvider.UserDefineIndexDataBind<SelfMadeHandOverBillIndex_LoadBillDto>(userIndex, returnValue);
                QueryBillUserDefineDetailsDto userDetails = new QueryBillUserDefineDetailsDto()
                {
                    BillNumberId = returnValue.BillNumberID,
                    BillType = (BillType)returnValue.BillType,
                };
                var getDetails = userDefineProvider.GetDetailsData(userDetails);
                // Assistant units come back keyed by PID. A row whose PID has no entry keeps no
                // assistant units and no converted value.
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(input.BillNumberID, (int)input.BillType);
                // Serves only as the out target; TryGetValue overwrites it for every row.
                var assData = new List<Models.Bill.Assistant>();
                returnValue.Details.ForEach((item) =>
                {
                    if (assistant.TryGetValue(item.PID, out assData))
                    {
                        item.CustomAssistantUnits = assData;
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, assData);
                    }
                    // Every row loaded here is marked as outgoing before its user-defined detail
                    // values are bound.
                    item.InOrOut = (int)InOrOutEnum.Out;
                    this.SetUserDefineDetailsDataBinder<SelfMadeHandOverBillDetail_LoadBillDto>(getDetails, item);
                });
                return returnValue;
            }
        }
                /// <summary>
                /// Returns either an existing handover bill for the dispatch rows or a fresh
                /// unsaved draft built from them. Caught exceptions are rethrown, and the context
                /// is disposed on every path.
                /// </summary>
                public SelfMadeHandOverBillIndex_LoadBillDto LoadDispatchBill(long billnumberid, BillType billType, int handovertype, string relativeProductRowIDs)
        {
            using (var dbContext = dbFactory.Create())
            {
                try
                {
                    DbConnection.DomainEntityContext doContext = new DbConnection.DomainEntityContext(dbContext);
                    //先查下这个单据的移交情况
                    string sqlCmd = @"select distinct handover.BillNumberId,handover.BillType from Bill_SelfMadeHandOverBill handover
                                                                      inner join (
                                                                      select flow.BillNumberId,flow.BillType,flow.ID from Bill_SelfMadeDispatchBill_ProcedureFlow flow
                                                                      inner join Bill_SelfMadeDispatchBill detail on flow.BillNumberId=detail.BillNumberId and flow.BillType=detail.BillType and flow.RelativeProductRowID = flow.RelativeProductRowID
                                                                      where detail.IsStop=0 and  flow.BillNumberId=@billnumberid and flow.BillType=@billtype " + (handovertype == (int)SelfMadeHandOverTypeEnum.MultiHandOver ? " and flow.RelativeProductRowID in (select A from f_split(@relativeProductRowIDs,','))" : "")
                        + ") a on handover.FromBillNumberID = a.BillNumberId and handover.FromBillType = a.BillType and handover.FromBillID = a.ID";
                    // Finds distinct handover bills whose source is a flow row of this dispatch
                    // bill on a non-stopped dispatch detail. For MultiHandOver, the flow rows are
                    // narrowed to relativeProductRowIDs, a comma list split in SQL. The list goes
                    // in as a parameter; only fixed filter text is concatenated.
                    var otherResult = dbContext.QueryFirstOrDefault(sqlCmd, new { billnumberid = billnumberid, billtype = billType, relativeProductRowIDs = relativeProductRowIDs });
                    // A match is loaded through LoadBill as a saved bill and returned as is.
                    // Nothing new is generated, and none of the resets below apply.
                    if (otherResult != null)
                    {
                        LoadBillInputDto bid = new LoadBillInputDto()
                        {
                            BillNumberID = otherResult.BillNumberId,
                            BillType = (BillType)otherResult.BillType
                        };
                        return this.LoadBill(bid);
                    }

                    var returnValue = domainService.LoadDispatchBill(doContext, billnumberid,
                    billType, handovertype, relativeProductRowIDs);

                    //自定义单据
                    QueryBillUserDefineDataProvider userDefineProvider = new QueryBillUserDefineDataProvider();
                    QueryBillSelectorIndexDto userIndex = new QueryBillSelectorIndexDto()
                    {
                        BillNumberId = returnValue.BillNumberID,
                        BillType = (BillType)returnValue.BillType,
                        DId = returnValue.DID,
                        EId = returnValue.EID
                    };
                    userDefineProvider.UserDefineIndexDataBind<SelfMadeHandOverBillIndex_LoadBillDto>(userIndex, returnValue);
                    QueryBillUserDefineDetailsDto userDetails = new QueryBillUserDefineDetailsDto()
                    {
                        BillNumberId = returnValue.BillNumberID,
                        BillType = (BillType)returnValue.BillType,
                    };
                    // Detail user-defined values are read from the dispatch flow's user-define
                    // table. Each row is matched to its source by Id equal to the row's
                    // FromBillID.
                    var getDetails = userDefineProvider.GetDetailsData(userDetails, "Bill_SelfMadeDispatchBill_ProcedureFlow_UserDefine");

                    //辅助计量
                    var assistant = ptypeAsBillApp.ConvertAssistantData(ptypeAsBillApp.GetCustomAssistant(
                        (int)BillType.SELFMADE_DISPATCHBILL_VCHTYPE,
                        string.Join(",", returnValue.Details.Select(a => a.ID).ToList())
                        ));
                    foreach (var item in returnValue.Details)
                    {
                        userDefineProvider.SetUserDefineDetailsDataBinder<SelfMadeHandOverBillDetail_LoadBillDto>(getDetails, item,
                        ((int)InOrOutEnum.In),
                        (a, b) => a.FirstOrDefault(o => o.Id == b.FromBillID));
                        
                        var itemAssData = new List<Models.Bill.Assistant>();
                        if (assistant.TryGetValue(item.PID, out itemAssData))
                        {
                            item.CustomAssistantUnits = itemAssData;
                            item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, itemAssData);
                        }
                        // The row is relabelled as a handover row, and its bill number and ID get
                        // the unsaved values -1 and 0, matching the header reset after the loop.
                        item.BillType = (int)BillType.SELFMADE_HANDOVERBILL_VCHTYPE;
                        item.BillNumberID = -1L;
                        item.ID = 0;
                    }
                    returnValue.BillNumberID = -1;
                    returnValue.BillType = BillType.SELFMADE_HANDOVERBILL_VCHTYPE;
                    return returnValue;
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
        /// 生成工序移交
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <param name="DetailIDs"></param>
        /// <param name="HandOverType"></param>
        /// <param name="billcode"></param>
        /// <returns></returns>
        public SelfMadeHandOverBillIndex_LoadBillDto GenSelfMadeHandOverBillByDispatch(long billnumberID, string DetailIDs, int HandOverType, string billcode)
        {
            // DetailIDs is passed as relativeProductRowIDs, so for MultiHandOver only those
            // dispatch rows are considered.
            var dto = LoadDispatchBill(billnumberID, BillType.SELFMADE_DISPATCHBILL_VCHTYPE, HandOverType, DetailIDs);
            // A fresh handover header supplies the date, bill type, number, maker and supplier.
            // These overwrite the values that came from the dispatch data.
            var headDto = PublicAppService.NewBill(BillType.SELFMADE_HANDOVERBILL_VCHTYPE);
            dto.BillDate = headDto.BillDate;//默认使用当前日期
            dto.BillType = headDto.BillType;
            dto.BillNumberID = headDto.BillNumberId;
            dto.Maker = headDto.Maker;
            dto.MakerName = headDto.MakerName;
            dto.ImportType = (int)ImportTypeEnum.SelfMadeHandOverBill_By_Dispatch;
            dto.Draft = true;
            //获取默认供应商
            dto.SID = headDto.SID;
            dto.SFullName = headDto.SFullName;
            dto.HandOverType = HandOverType;
            // The bill code is computed from the fully filled DTO, with type and date forced to
            // the handover type and the new header's date.
            var billCodeGetDto = dto.MapTo<SelfMadeHandOverBillIndex_LoadBillDto, BillCodeDto>();
            billCodeGetDto.BillType = BillType.SELFMADE_HANDOVERBILL_VCHTYPE;
            billCodeGetDto.BillDate = headDto.BillDate;
            dto.BillCode = PublicAppService.GetBillCode(billCodeGetDto);
            if (dto.Details != null && dto.Details.Count > 0)
            {
                // The count guard ensures FirstOrDefault returns a row. The comment names the
                // first row's FullName and the maker.
                dto.Comment = $"【{dto.Details.FirstOrDefault().FullName}】等生成工序交接：{dto.MakerName}。";
            }
            return dto;
        }
        /// <summary>
        /// Queries stock and virtual stock for all rows in one call, keyed by row ID. A null DTO or
        /// an empty row list gives an empty dictionary. Two rows with the same ID make ToDictionary
        /// throw ArgumentException.
        /// </summary>
        private Dictionary<int,PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(SelfMadeHandOverBillIndex_LoadBillDto dto)
        {
            if(dto == null)
            {
                return new Dictionary<int, PtypeStockDto>();
            }
            var details = dto.Details;
            if (details == null || details.Count <= 0)
            {
                return new Dictionary<int, PtypeStockDto>();
            }
            //获取相关商品信息
            List<PtypeStockDto> plist = new List<PtypeStockDto>();
            details.ForEach((item) =>
            {
                PtypeStockDto test = new PtypeStockDto()
                {
                    __rowIndex = item.ID,
                    PID = item.PID,
                    BillType = dto.BillType,
                    SID = dto.SID,
                    WID = item.WID,
                    ItemID = item.ItemID
                };
                plist.Add(test);
            });
            var queryParam = PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(plist, false);//查询 
            var keyData = queryParam.ToDictionary(key => key.__rowIndex, keydata => keydata);
            return keyData;
        }
        /// <summary>
        /// 查询工作组所在的车间库存量
        /// </summary>
        /// <param name="details"></param>
        public void MultGoodsWorkShopsQTY(List<SelfMadeHandOverBillDetail_LoadBillDto> details)
        {
            // Makes one service call per detail row, each with a one-item list, so ten rows mean
            // ten calls.
            foreach(var item in details)
            {
                PtypeStockDto param = new PtypeStockDto()
                {
                    ItemID = item.ItemID,
                    WID = item.WID,
                    SID = item.SID,
                    PID = item.PID
                };
                List<PtypeStockDto> plist = new List<PtypeStockDto>();
                plist.Add(param);
                PublicAppService.MultGoodsWorkShopsQTY(plist);
            }         
        }
        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(SelfMadeHandOverBillIndex_SaveDto input)
        {
            //处理输入参数
            if (input == null)
            {
                // A null input, and below it an unsaved bill (BillNumberID of 0 or less), return
                // an error result instead of throwing. This happens before any mapping or logging.
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = "数据异常：{0}"
                    .FormatString("SelfMadeHandOverBillIndex_SaveDto")
                });
            }
            if (input.BillNumberID <= 0)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }

            // A mapper is configured on every call. Members map by name, and TotalQty is the sum
            // of the detail Qty values; for example, rows of 3 and 4.5 give 7.5.
            MapperConfiguration configBill = new MapperConfiguration(
                (IMapperConfigurationExpression

                configExpression) =>
                {
                    configExpression.CreateMap<SelfMadeHandOverBillIndex_SaveDto, AuditingReasonParams>()
                    .ForMember(a => a.TotalQty, b => b.MapFrom(src => src.Details.Sum(c => c.Qty)));
                    configExpression.CreateMap<SelfMadeHandOverBillDetail_SaveDto, AuditingReasonDetailsParams>();
                });
            var auditParam = configBill.CreateMapper().Map<AuditingReasonParams>(input);
            //赋值自定义单据数据集        
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, auditParam.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, auditParam.UserDefineDetail);
            IBillAuditingProvider auditProvider = IocManager.Resolve<IBillAuditingProvider>();
            AuditingVerifyResult verifyResult = auditProvider.SaveAuditingVerify(auditParam);
            // On a verification error, the result tells the user the bill stays a draft and
            // includes the verifier's message. No operation log is written on this path.
            if (verifyResult.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = auditParam.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = $"编号为：{input.BillCode}的单据已经保存为草稿，"
                    + $"\r\n\r\n提交审核时出现异常。"
                    + $"异常原因：{verifyResult.Msg}"
                });
            }
            //记录修改单据审单的操作
            RecordBillOperationLog(input.BillNumberID,
                (int)input.BillType,
                input.BillCode,
                input.BillDate,
                (int)InOrOutEnum.Out,
                (int)StypeOrPTypeEnum.STypeGridInfo,
                input.EID,
                input.DID,
                0,
                BillOperationType.Auditing, true);
            //记录操作用户是否具有不需要审单的权力
            MakerAuditResult makerAudit = IocManager.Resolve<IBillAuditingActionManager>()
                .MakerAudit(new AuditingWayOfMakerParams
                {
                    BillNumberID = input.BillNumberID,
                    BillType = input.BillType,
                    Maker = input.Maker
                });
            // Auto-pass needs three things: verification success, maker-audit success and an
            // AuditedPass status. The audited-pass log is written whenever these hold, but the
            // pass itself also requires a non-draft bill and the auto-pass limit setting.
            if (verifyResult.IsSuccess() && makerAudit.IsSuccess() && makerAudit.IfAudit == IfAuditStatus.AuditedPass)
            {
                //记录单据的审单过程
                RecordBillOperationLog(
                    input.BillNumberID,
                    (int)input.BillType,
                    input.BillCode,
                    input.BillDate,
                    (int)InOrOutEnum.Out,
                    (int)StypeOrPTypeEnum.STypeGridInfo,
                    input.EID,
                    input.DID,
                    0,
                    BillOperationType.AuditedPass, true);
                //当单据允许自动审过时进入审过流程
                //双判断，当并不是保存为草稿时才能触发审过
                if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    // Goes through the public SavePass, whose type check always succeeds here
                    // because input already has the handover save type.
                    var passResult = SavePass(input);

                    // AutoPass is logged only on an OK result. Whatever the result type, it is
                    // returned with AuditStatu and BillNumberid overwritten.
                    if (passResult.Result.Type == MsgType.WithOk)
                    {
                        //记录自动自动审过的操作
                        RecordBillOperationLog(input.BillNumberID,
                            (int)input.BillType,
                            input.BillCode,
                            input.BillDate,
                            (int)InOrOutEnum.Out,
                            (int)StypeOrPTypeEnum.STypeGridInfo,
                            input.EID,
                            input.DID,
                            0,
                            BillOperationType.AutoPass, false);
                    }
                    passResult.Result.AuditStatu = IfAuditStatus.AuditedPass;
                    passResult.Result.BillNumberid = input.BillNumberID;
                    return passResult;
                }
            }
            // Example: NotMatchConditions gives the "no audit needed" suffix. A non-draft bill
            // that passed every check gives "audit complete"; this is reachable only when the
            // auto-pass setting is off. Any other case gives "submitted for audit".
            var msgAuditPostfix = verifyResult.Result(AuditingResult.NotMatchConditions) ? $"\n 单据无需审核！" :
                (!input.Draft && verifyResult.IsSuccess() && makerAudit.IsSuccess() && makerAudit.IfAudit == IfAuditStatus.AuditedPass)
                ? $"\n 单据审核完成！" : $"\n 单据已经提交审核！";
            // Returns success with the verifier's message in MetaData, even when the bill was only
            // submitted and not passed.
            return new BillResultOutput(new BillHandleResult
            {
                BillNumberid = auditParam.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = verifyResult.Msg,
                Message = $"编号为：{input.BillCode}的单据保存成功！" + msgAuditPostfix
            });
        }
        /// <summary>
        /// 保存并执行审核通过
        /// </summary>
        /// <typeparam name="TDto"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public BillResultOutput SavePass<TDto>(TDto obj) where TDto : BillInputDto
        {
            // The cast yields null for a null argument or any other DTO type. That case throws
            // BillHandleResultException, unlike Auditing, which returns an error result.
            SelfMadeHandOverBillIndex_SaveDto inputDto = obj as SelfMadeHandOverBillIndex_SaveDto;
            if (inputDto == null)
            {
                BillHandleResult result = new BillHandleResult();
                result.Message = "参数{0}错误。".FormatString(nameof(SelfMadeHandOverBillIndex_SaveDto));
                result.State = BillHandleState.Error;
                result.Type = MsgType.WithError;
                throw new BillHandleResultException(result);
            }
            return savePassProvider.SavePass(inputDto);
        }
        public BillResultOutput Pass(DbConnection.IDbContext dbContext, ApiPassBillInput obj)
        {
            // Builds the pass entity from the numeric bill type and number, plus supplier, poster
            // and post time. The caller's context is passed through, so the pass runs inside the
            // caller's database context.
            var indexEntity = new PassBillIndexEntity((int)obj.BillType.ToInt(), obj.BillNumberID)
            {
                SID = obj.SID,
                Poster = obj.Poster,
                PostTime = obj.PostTime
            };
            return savePassProvider.Pass(dbContext, indexEntity);
        }
        public string GetBillCode(GetBillCodeEntity code)
        {
            // Uses AlwaysGetBillCode, whereas NewBill uses GetBillCode on the same manager.
            return billAppUtils.BillCodeManager.AlwaysGetBillCode(code);
        }
    }
}
