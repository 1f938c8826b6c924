/*
 * Assembles and audits self-made stock bills: NewBill fills a blank bill with the maker, date,
 * default stype, generated bill code and other in/out type, and LoadBill reads a saved bill
 * through two stored procedures and enriches each detail row. Save, SavePass and Pass only forward
 * to the injected savePassProvider. Auditing validates the input, maps it to audit parameters,
 * runs the auditing verifier, logs operations and the maker audit, and may then call SavePass. The
 * constructor must run first, because it sets dbFactory and builds billAppUtils, which the other
 * methods use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeStock.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeStock.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeStockIndex;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Serial;
using TelriDor.Web.Models.UserDefine;
using SqlSugar;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeStock
{
    [IocServiceNamed("SELFMADE_STOCKBILL_VCHTYPE")]
    public partial class SelfMadeStockAppService :
        BillBaseAppProvider,
        ISelfMadeStockAppService
    {
        /// <summary>
        /// Bill type code checked in NewBill to choose between the out-warehouse and in-warehouse
        /// name sent with the bill-code request.
        /// </summary>
        private const int BillTypeUsingOutWarehouse = 711;

        protected readonly ISelfMadeStockDomainService domainService;

        protected BillAppUtils billAppUtils;

        #region 业务层公共服务
        public TelriDor.Web.BillPublicService.Common.IPublicAppService PublicAppService;
        #endregion

        SelfMadeStockBillSavePassProvider savePassProvider;

        protected PTypeAsBillAppService ptypeAsBillApp;

        public SelfMadeStockAppService(
            IBillAppConfiguration configuration,
            ISelfMadeStockDomainService domainService,
            IPublicAppService publicAppService,
            SelfMadeStockBillSavePassProvider savePassProvider) : base(configuration)
        {
            this.dbFactory = configuration.DBFactory;
            this.domainService = domainService;
            // dbFactory is assigned on the line above so that billAppUtils is built with the
            // configured factory instead of a null one.
            this.billAppUtils = new BillAppUtils(this.Logger, defineManager, dbFactory, this.session);
            this.savePassProvider = savePassProvider;

            PublicAppService = publicAppService;
            // Resolved from the IoC container rather than injected; LoadBill uses it to fetch and
            // convert custom assistant units.
            ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();
        }

        /// <summary>
        /// Set once in the constructor from the configuration; LoadBill opens a new database
        /// context from it on each call.
        /// </summary>
        public TelriDor.DbConnection.IDbContextFactory dbFactory
        {
            get; set;
        }
        public BillResultOutput Save(SelfMadeStockBillIndex_SaveDto input)
        {
            // Saving is delegated entirely to the provider; this class adds no validation around
            // it.
            return savePassProvider.Save(input);
        }

        public SelfMadeStockBillIndex_LoadBillDto NewBill(LoadBillInputDto obj)
        {
            SelfMadeStockBillIndex_LoadBillDto output = new SelfMadeStockBillIndex_LoadBillDto();

            // Fills a new draft bill's header from the session and defaults; nothing is written to
            // the database here.
            output.Maker = this.session.UserId;
            output.MakerName = this.session.UserName();
            output.BillDate = DateTime.Now.FormatCN();

            var stype = billAppUtils.GetDefaultStype();
            output.SID = stype.SID;
            output.SFullName = stype.SFullname;

            var billCodeEntity = new GetBillCodeEntity();
            billCodeEntity.BillType = obj.BillType;
            billCodeEntity.BillNumberID = obj.BillNumberID;
            billCodeEntity.BillDate = output.BillDate;
            billCodeEntity.SID = output.SID;
            // The bill-code entity gets the out-warehouse name when the bill type equals
            // BillTypeUsingOutWarehouse, otherwise the in-warehouse name, read from the output as
            // it stands at this point.
            billCodeEntity.WFullName = (int)obj.BillType == BillTypeUsingOutWarehouse ? output.WOutFullName : output.WInFullName;
            // Only when employee editing is disabled and the user is not an admin are the employee
            // and department names taken from the session; otherwise they stay unset in the
            // bill-code request.
            if (!UserConfigSetting.BillEditEmployee && !SessionManager.IsAdmin)
            {
                billCodeEntity.EFullName = SessionManager.UserName;
                billCodeEntity.DFullName = UserInfoSetting.DepartmentName;
            }
            billCodeEntity.MakerName = SessionManager.UserName;
            // The code depends on BillDate and SID, so those must already be assigned above before
            // this call.
            output.BillCode = billAppUtils.BillCodeManager.GetBillCode(billCodeEntity);

            output.GridType = this.userConfig.Gridtype;
            // New bills always start as drafts; Auditing later checks this flag before any
            // automatic pass.
            output.Draft = true;

            var otherInOutType = PublicAppService.GetBillOtherInOutType(obj.BillType);
            // When no other in/out type is configured for the bill type, both fields keep their
            // defaults; missing keys fall back to 0 and an empty string.
            if (otherInOutType != null)
            {
                output.OtherInOutType = otherInOutType.GetValue<int>("id", 0);
                output.OtherTypeFullName = otherInOutType.GetValue<string>("fullname", "");
            }

            return output;
        }

        public SelfMadeStockBillIndex_LoadBillDto LoadBill(LoadBillInputDto input)
        {
            SelfMadeStockBillIndex_LoadBillDto self = new SelfMadeStockBillIndex_LoadBillDto();

            // The context is disposed when the using block ends, so every query and enrichment
            // below runs inside it.
            using (var db = dbFactory.Create())
            {
                // Header comes from the first row of the stored procedure result, or null when it
                // returns no row.
                var dto = db.Query<SelfMadeStockBillIndex_LoadBillDto>(
                        "[Web_SelfMadeIndexQuery_Stock]",
                        new
                        {
                            BillNumberID = input.BillNumberID,
                            BillType = (int)input.BillType
                        },
                        commandType: System.Data.CommandType.StoredProcedure
                        ).FirstOrDefault();

                var details = db.Query<SelfMadeStockBillDetail_LoadBillDto>(
                            "[Web_SelfMadeStockDetailsQuery]",
                            new
                            {
                                BillNumberID = input.BillNumberID,
                                BillType = (int)input.BillType
                            },
                            commandType: System.Data.CommandType.StoredProcedure
                            ).ToList();
                // Workshop quantities are filled before the details are attached to the header,
                // with one public-service call per detail row.
                MultGoodsWorkShopsQTY(details);
                // 赋值
                self = dto;
                self.details = details;
                self.GridType = this.userConfig.Gridtype;

                // 用户自定义
                var userDefineProv = new TelriDor.Web.BillPublicService.UserDefine.QueryBillUserDefineDataProvider();
                var userDefineQueryIndx = new QueryBillSelectorIndexDto();
                userDefineQueryIndx.BillNumberId = self.BillNumberID;
                userDefineQueryIndx.BillType = self.BillType;
                userDefineQueryIndx.DId = self.DID;
                userDefineQueryIndx.EId = self.EID;
                // 查询单据表头的用户自定义
                userDefineProv.UserDefineIndexDataBind(userDefineQueryIndx, self);


                // 查询单据表体的用户窗体
                QueryBillUserDefineDetailsDto queryBillUserDefineDetailsDto = new TelriDor.Web.BillPublicService.UserDefine.QueryBillUserDefineDetailsDto();
                queryBillUserDefineDetailsDto.BillNumberId = self.BillNumberID;
                queryBillUserDefineDetailsDto.BillType = self.BillType;
                // Detail user-defined data is fetched once for the whole bill and reused for every
                // row in the loop below.
                var getDetails = userDefineProv.GetDetailsData(queryBillUserDefineDetailsDto);


                var serPro = new SerialProvider();
                // Serial columns are likewise fetched once and applied per row.
                var serialList = serPro.GetSerialColumns(
                    new SerialProvider_InParams()
                    {
                        BillNumberId = input.BillNumberID.ToString(),
                        billtype = input.BillType
                    });



                //  根据pid的集合查询多计量
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(input.BillNumberID, (int)input.BillType);
                // Shared out variable; each TryGetValue overwrites it, so it only holds the
                // current row's units while inside the if.
                var assData = new List<Assistant>();
                self.details.ForEach(item =>
                {
                    if (assistant.TryGetValue(item.PID, out assData))
                    {
                        item.CustomAssistantUnits = assData;
                        // The row quantity is converted into its custom assistant unit text only
                        // for products found in the assistant dictionary.
                        item.CustomAssistantUnit = this.ptypeAsBillApp.ConvertAssistant(item.Qty, assData);
                    }

                    #region 用户窗体
                    // Each row is bound twice, first with InOrOut 1 and then 0, so user-defined
                    // and serial columns for both directions are set; the row ends with InOrOut 0.
                    item.InOrOut = 1;
                    SetUserDefineDetailsDataBinder(getDetails, item);
                    serPro.SetSerialColumns<SelfMadeStockBillDetail_LoadBillDto>(serialList, item, 1);


                    item.InOrOut = 0;
                    SetUserDefineDetailsDataBinder(getDetails, item);
                    serPro.SetSerialColumns<SelfMadeStockBillDetail_LoadBillDto>(serialList, item, 0);
                    #endregion

                });
                return self;
            }
        }

        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(SelfMadeStockBillIndex_LoadBillDto dto)
        {
            // Returns an empty map for a null bill or one without details, so callers never
            // receive null.
            if (dto == null)
                return new Dictionary<int, PtypeStockDto>();

            var details = dto.details;
            if (details == null || details.Count <= 0)
                return new Dictionary<int, PtypeStockDto>();

            var plist = new List<PtypeStockDto>();
            details.ForEach(item =>
            {
                var ptStock = new PtypeStockDto();
                // The detail ID is used as the row index, which becomes the dictionary key below.
                ptStock.__rowIndex = item.ID;
                ptStock.PID = item.PID;
                ptStock.BillType = dto.BillType;
                ptStock.SID = dto.SID;
                ptStock.WID = item.WID;
                ptStock.ItemID = item.ItemID;
                ptStock.ProduceDate = item.ProduceDate;
                ptStock.ValidDate = item.ValidDate;
                ptStock.GoodsNumber = item.GoodsNumber;
                plist.Add(ptStock);
            });


            // ToDictionary throws if the public service returns two entries with the same row
            // index.
            return this.PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(plist, false).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }


        /// <summary>
        /// 多个商品计算车间库存量
        /// </summary>
        /// <param name="details"></param>
        public void MultGoodsWorkShopsQTY(List<SelfMadeStockBillDetail_LoadBillDto> details)
        {
            // Each detail is queried on its own with a one-element list, so a bill with n rows
            // makes n service calls.
            foreach (var item in details)
            {
                // 数据库查询
                var ptStock = new PtypeStockDto
                {
                    ItemID = item.ItemID,
                    GoodsNumber = item.GoodsNumber,
                    ProduceDate = item.ProduceDate,
                    ValidDate = item.ValidDate,
                    WID = item.WID,
                    SID = item.SID,
                    PID = item.PID
                };
                var plist = new List<PtypeStockDto>();
                plist.Add(ptStock);
                var outDtos = this.PublicAppService.MultGoodsWorkShopsQTY(plist);
                // When the service returns nothing, WorkShopQty keeps the value loaded from the
                // database; otherwise the first result's quantity is used and must not be null.
                if (outDtos.Count > 0)
                {
                    item.WorkShopQty = outDtos[0].WorkShopQty.Value;
                }
            }
        }
        #region 单据保存、审核、销售

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(SelfMadeStockBillIndex_SaveDto input)
        {
            //对象为空时的处理
            if (input == null)
            {
                // Invalid input is reported through the result object instead of an exception,
                // unlike SavePass.
                return new BillResultOutput(
                    new BillHandleResult()
                    {
                        Type = MsgType.WithError,
                        Message = string.Format("数据异常：{0}", nameof(SelfMadeStockBillIndex_SaveDto))
                    });
            }
            //验证单据编号，未保存之前
            if (input.BillNumberID <= 0)
            {
                // Auditing needs a bill that already has an ID; zero or negative means it was
                // never saved.
                return new BillResultOutput(
                    new BillHandleResult()
                    {
                        Type = MsgType.WithError,

                        Message = "提交审核的单据必须已经保存",
                    });
            }

            //自动映射审核所需的参数
            var config = new MapperConfiguration(configExpression =>
            {
                // TotalQty is the sum of the detail quantities, for example rows of 2 and 3 give
                // 5; all other matching members map by name.
                configExpression.CreateMap<SelfMadeStockBillIndex_SaveDto, AuditingReasonParams>()
                    .ForMember(a => a.TotalQty, b => b.MapFrom(src => src.Details.Sum(c => c.Qty)));
                configExpression.CreateMap<SelfMadeStockBillDetail_SaveDto, AuditingReasonDetailsParams>();
            });

            // The mapping configuration is built anew on every call rather than cached.
            var auditParams = config.CreateMapper().Map<AuditingReasonParams>(input);
            //自定义表头赋值
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, auditParams.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, auditParams.UserDefineDetail);

            var auditingVerifyResult = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(auditParams);
            // A verifier error stops the flow before any operation log or maker audit; the message
            // states the bill is kept as a draft.
            if (auditingVerifyResult.Result(AuditingResult.Error))
            {
                return new BillResultOutput(
                    new BillHandleResult()
                    {
                        BillNumberid = auditParams.BillNumberId,
                        State = BillHandleState.Error,
                        Type = MsgType.WithError,
                        Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, auditingVerifyResult.Msg)
                    });
            }
            //保存单据操作记录
            RecordBillOperationLog(input.BillNumberID
                , (int)input.BillType, input.BillCode, input.BillDate
                , 0, 0, input.EID, input.DID
                , input.Details.Sum(a => a.Total) ?? 0, BillOperationType.Modify, true);

            //单据制单
            var makerAuditResult = IocManager.Resolve<IBillAuditingActionManager>().MakerAudit(
                       new AuditingWayOfMakerParams()
                       {
                           BillNumberID = input.BillNumberID,
                           BillType = input.BillType,
                           Maker = input.Maker
                       }
                   );

            //如果需要审核
            if ((auditingVerifyResult).IsSuccess() && makerAuditResult.IsSuccess() && makerAuditResult.IfAudit == IfAuditStatus.AuditedPass)
            {
                //记录单据审核日志
                RecordBillOperationLog(input.BillNumberID
                    , (int)input.BillType, input.BillCode, input.BillDate
                    , 0, 0, input.EID, input.DID
                    , input.Details.Sum(a => a.Total) ?? 0, BillOperationType.Pass, true);

                // Automatic pass happens only when audit passed, the bill is not a draft and the
                // auto-pass limit setting is on; otherwise the flow falls through to the summary
                // message.
                if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    #region 审核过单据自动处理
                    // Goes through the generic SavePass, which checks the DTO type and forwards to
                    // the provider.
                    var output = this.SavePass(input);
                    // The second Pass log entry, with the last flag false, is written only when
                    // the save-pass succeeded.
                    if (output.Result.Type == MsgType.WithOk)
                    {
                        RecordBillOperationLog(input.BillNumberID
                            , (int)input.BillType, input.BillCode, input.BillDate
                            , 0, 0, input.EID, input.DID
                            , input.Details.Sum(a => a.Total) ?? 0, BillOperationType.Pass, false);
                    }
                    // The audit status and bill ID are set on the output whether or not the
                    // save-pass succeeded.
                    output.Result.AuditStatu = IfAuditStatus.AuditedPass;
                    output.Result.BillNumberid = input.BillNumberID;
                    return output;
                    #endregion
                }
            }

            #region 单据保存校验及BillOperation审核日志记录
            // Message choice: NotSet means no audit is needed; a non-draft bill that passed both
            // checks is reported as audit complete; every other case is reported as submitted for
            // audit.
            var auditingReasonMsg = auditingVerifyResult.Result(AuditingResult.NotSet)
                       ? "\n 单据无需审核！"
                       : ((!input.Draft) && (auditingVerifyResult).IsSuccess() && makerAuditResult.IsSuccess() && makerAuditResult.IfAudit == IfAuditStatus.AuditedPass)
                       ? "\n 单据审核完成！"
                       : "\n 单据已经提交审核！";

            // Reaching this point always yields a success result, with the verifier's message
            // passed through as MetaData.
            return new BillResultOutput(
                new BillHandleResult()
                {
                    BillNumberid = auditParams.BillNumberId,
                    State = BillHandleState.Success,
                    Type = MsgType.WithOk,
                    MetaData = auditingVerifyResult.Msg,
                    Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + auditingReasonMsg,
                });
            #endregion
        }

        public BillResultOutput SavePass<TDto>(TDto obj) where TDto : BillInputDto
        {
            // Any DTO other than the self-made stock save DTO raises a BillHandleResultException
            // instead of returning an error result.
            if (!(obj is SelfMadeStockBillIndex_SaveDto input))
            {
                var ex = new BillHandleResult();
                ex.Message = StringExtensions.FormatString("参数{0}错误。", nameof(SelfMadeStockBillIndex_SaveDto));
                ex.State = BillHandleState.Error;
                ex.Type = MsgType.WithError;

                throw new BillHandleResultException(ex);
            }

            return savePassProvider.SavePass(input);
        }

        public BillResultOutput Pass(TelriDor.DbConnection.IDbContext dbContext, ApiPassBillInput obj)
        {
            // Builds the pass entity from the API input and runs the pass on the context the
            // caller supplies, not on one created here.
            var passBillModel = new PassBillIndexEntity(obj.BillType.ToInt(), obj.BillNumberID);
            passBillModel.SID = obj.SID;
            passBillModel.Poster = obj.Poster;
            passBillModel.PostTime = obj.PostTime;

            return savePassProvider.Pass(dbContext, passBillModel);
        }
        #endregion
    }
}
