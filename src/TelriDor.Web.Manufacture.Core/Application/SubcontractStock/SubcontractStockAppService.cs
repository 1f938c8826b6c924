/*
 * Serves subcontract stock bills to the bill framework, which finds it by the registered name on
 * the class. New bills are built in memory with a generated code and default storage, while
 * existing bills are read through two stored procedures and then filled with per-row subcontract
 * quantities, custom fields, serial columns and custom assistant units. Auditing maps the input to
 * audit parameters, asks the auditing provider to verify it, logs each step and may pass the bill
 * straight away. Saving and passing are handed whole to the injected save/pass provider.
 */
using AutoMapper;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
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
using TelriDor.Web.Manufacture.Core.Application.SubcontractStock.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractStock.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractStockIndex;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Serial;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.Languages;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractStock
{
    [IocServiceNamed("Subcontract_STOCKBILL_VCHTYPE")]
    public partial class SubcontractStockAppService : BillBaseAppProvider, ISubcontractStockAppService, ISaveBillAppProvider<SubcontractStockBillIndex_SaveDto>, ILoadBillAppProvider<SubcontractStockBillIndex_LoadBillDto, LoadBillInputDto>, IAuditBillAppProvider<SubcontractStockBillIndex_SaveDto>, IPassBillAppProvider
    {
        protected readonly ISubcontractStockDomainService domainService;

        /// <summary>
        /// dbFactory is assigned before billAppUtils is built because the utilities take it as an
        /// argument; ptypeAsBillApp is resolved from IocManager here instead of being injected.
        /// </summary>
        public SubcontractStockAppService(
            IBillAppConfiguration configuration,
            ISubcontractStockDomainService domainService,
            IPublicAppService publicAppService,
            SubcontractStockBillSavePassProvider savePassProvider) : base(configuration)
        {
            dbFactory = configuration.DBFactory;
            this.domainService = domainService;
            this.billAppUtils = new BillAppUtils(base.Logger, defineManager, dbFactory, base.session);
            this.savePassProvider = savePassProvider;
            PublicAppService = publicAppService;
            ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();
        }

        /// <summary>
        /// 数据库连接
        /// </summary>
        public IDbContextFactory dbFactory { get; set; }

        protected BillAppUtils billAppUtils;

        public IPublicAppService PublicAppService;

        /// <summary>
        /// 保存，过账辅助类
        /// </summary>
        SubcontractStockBillSavePassProvider savePassProvider;

        /// <summary>
        /// 多辅助单位
        /// </summary>
        protected PTypeAsBillAppService ptypeAsBillApp;

        /// <summary>
        /// 保存
        /// </summary>
        public BillResultOutput Save(SubcontractStockBillIndex_SaveDto input)
        {
            // The save provider does all the saving; this service adds nothing before or after the
            // call.
            return this.savePassProvider.Save(input);
        }

        /// <summary>
        /// Builds an unsaved draft without reading any bill data: maker and date come from the
        /// session and clock, storage comes from the default storage type, and the bill code is
        /// generated from these values.
        /// </summary>
        public SubcontractStockBillIndex_LoadBillDto NewBill(LoadBillInputDto obj)
        {
            SubcontractStockBillIndex_LoadBillDto result = new SubcontractStockBillIndex_LoadBillDto();

            result.Maker = session.UserId;
            result.MakerName = session.UserName();
            result.BillDate = DateTime.Now.FormatCN();

            StypeEntity defaultStype = this.billAppUtils.GetDefaultStype();
            result.SID = defaultStype.SID;
            result.SFullName = defaultStype.SFullname;

            GetBillCodeEntity codeEntity = new GetBillCodeEntity();
            codeEntity.BillType = obj.BillType;
            codeEntity.BillNumberID = obj.BillNumberID;
            // The code request uses the same formatted date and storage that were just put on the
            // result, so the generated code matches what the form shows.
            codeEntity.BillDate = result.BillDate;
            codeEntity.SID = result.SID;
            // Only users who may not edit the employee and are not admins get their own name and
            // department put into the code request.
            if (!UserConfigSetting.BillEditEmployee && !SessionManager.IsAdmin)
            {
                codeEntity.EFullName = SessionManager.UserName;
                codeEntity.DFullName = UserInfoSetting.DepartmentName;
            }
            codeEntity.MakerName = SessionManager.UserName;

            result.BillCode = billAppUtils.BillCodeManager.GetBillCode(codeEntity);

            result.GridType = userConfig.Gridtype;
            result.Draft = true;

            // When no other in/out type is configured for the bill type, this returns null and
            // both fields keep their defaults.
            IHashObject billOtherInOutType = PublicAppService.GetBillOtherInOutType(obj.BillType);
            if (billOtherInOutType != null)
            {
                result.OtherInOutType = billOtherInOutType.GetValue<int>("id");
                result.OtherTypeFullName = billOtherInOutType.GetValue<string>("fullname");
            }

            return result;
        }

        /// <summary>
        /// Reads the header first and the details second, then merges custom fields, serial columns
        /// and assistant units into every detail row before returning.
        /// </summary>
        public SubcontractStockBillIndex_LoadBillDto LoadBill(LoadBillInputDto input)
        {
            SubcontractStockBillIndex_LoadBillDto result = new SubcontractStockBillIndex_LoadBillDto();
            // The return inside the using block still disposes the context once the result is
            // built.
            using (IDbContext db = dbFactory.Create())
            {
                // FirstOrDefault returns null when no header row matches. In that case an error
                // result is thrown instead of loading the details.
                result = db.Query<SubcontractStockBillIndex_LoadBillDto>("[Web_SubcontractIndexQuery_Stock]", new { input.BillNumberID, input.BillType }, null, true, null, System.Data.CommandType.StoredProcedure).FirstOrDefault();
                if (result == null)
                {
                    BillHandleResult billresult = new BillHandleResult();
                    billresult.Message = "单据不存在或已被删除。";
                    billresult.State = BillHandleState.Error;
                    billresult.Type = MsgType.Error;
                    throw new BillHandleResultException(billresult);
                }
                var details = db.Query<SubcontractStockBillDetail_LoadBillDto>("[Web_SubcontractStockDetailsQuery]", new { input.BillNumberID, input.BillType }, null, true, null, System.Data.CommandType.StoredProcedure).ToList();
                // 获取关联数据
                MultGoodsSubcontractQTY(details);
                result.details = details;
                result.GridType = userConfig.Gridtype;

                #region 自定义字段
                QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();
                QueryBillSelectorIndexDto define_inputIndex = new QueryBillSelectorIndexDto();
                define_inputIndex.BillNumberId = result.BillNumberID;
                define_inputIndex.BillType = result.BillType;
                define_inputIndex.DId = result.DID;
                define_inputIndex.EId = result.EID;
                // Header custom-field values are bound straight onto the result object.
                provider.UserDefineIndexDataBind(define_inputIndex, result);

                QueryBillUserDefineDetailsDto define_inputDetails = new QueryBillUserDefineDetailsDto();
                define_inputDetails.BillNumberId = result.BillNumberID;
                define_inputDetails.BillType = result.BillType;

                // Detail custom fields are loaded once for the whole bill and matched to each row
                // inside the loop below.
                IList<BillUserDefineEntity> getDetails = provider.GetDetailsData(define_inputDetails);

                #endregion

                #region 序列号列
                SerialProvider serPro = new SerialProvider();
                IList<TelriDor.Web.Models.Serial.SerialDto> serialList = serPro.GetSerialColumns(new SerialProvider_InParams { BillNumberId = input.BillNumberID.ToString(), billtype = input.BillType });

                #endregion

                #region 多辅单位

                // Assistant units are keyed by product ID, so rows with the same PID share one
                // list.
                IDictionary<int, List<Assistant>> assistant = ptypeAsBillApp.GetCustomAssistantWithPID(input.BillNumberID, (int)input.BillType);
                List<Assistant> assData = new List<Assistant>();

                #endregion

                // 自定义赋值
                result.details.ForEach((item) =>
                {
                    // Rows whose PID has no entry keep their existing assistant-unit values;
                    // otherwise the display unit is worked out from the row's Qty.
                    if (assistant.TryGetValue(item.PID, out assData))
                    {
                        item.CustomAssistantUnits = assData;
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, assData);
                    }
                    // Each row is bound twice, first with InOrOut 1 and then with 0, so custom
                    // fields and serial columns are filled for both directions; the row ends up
                    // with InOrOut 0.
                    item.InOrOut = 1;
                    SetUserDefineDetailsDataBinder(getDetails, item);
                    serPro.SetSerialColumns(serialList, item, 1);
                    item.InOrOut = 0;
                    SetUserDefineDetailsDataBinder(getDetails, item);
                    serPro.SetSerialColumns(serialList, item, 0);
                });

                return result;
            }
        }

        /// <summary>
        /// 多辅单位，查询货品的现存量和虚拟现存量
        /// </summary>
        /// <param name="dto">单据头部及明细</param>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(SubcontractStockBillIndex_LoadBillDto dto)
        {
            // A null bill or a bill with no details gives an empty dictionary without calling the
            // service.
            if (dto == null) return new Dictionary<int, PtypeStockDto>();
            List<SubcontractStockBillDetail_LoadBillDto> details = dto.details;
            if (details == null || details.Count <= 0) return new Dictionary<int, PtypeStockDto>();
            List<PtypeStockDto> plist = new List<PtypeStockDto>();
            details.ForEach(item =>
            {
                PtypeStockDto model = new PtypeStockDto();
                model.__rowIndex = item.ID;
                model.PID = item.PID;
                model.BillType = dto.BillType;
                model.SID = dto.SID;
                model.DealBID = item.DealBID;
                model.ItemID = item.ItemID;
                model.ProduceDate = item.ProduceDate;
                model.ValidDate = item.ValidDate;
                model.GoodsNumber = item.GoodsNumber;
                plist.Add(model);
            });
            // ToDictionary throws if two returned entries share the same __rowIndex.
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(plist, false).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }

        /// <summary>
        /// Unlike the stock query above, each request uses the row's own SID, and each row is sent
        /// in a separate single-item call.
        /// </summary>
        public void MultGoodsSubcontractQTY(List<SubcontractStockBillDetail_LoadBillDto> details)
        {
            foreach (SubcontractStockBillDetail_LoadBillDto item in details)
            {
                PtypeStockDto dto = new PtypeStockDto()
                {
                    ItemID = item.ItemID,
                    GoodsNumber = item.GoodsNumber,
                    ProduceDate = item.ProduceDate,
                    ValidDate = item.ValidDate,
                    DealBID = item.DealBID,
                    SID = item.SID,
                    PID = item.PID
                };
                var SubcontractQTY = new List<PtypeStockDto>();
                SubcontractQTY.Add(dto);
                var SubcontractQTYList = PublicAppService.MultGoodsSubcontractQty(SubcontractQTY);
                // An empty reply leaves the row's SubcontractQty unchanged; otherwise the first
                // entry's value is copied.
                if (SubcontractQTYList.Count > 0)
                {
                    item.SubcontractQty = SubcontractQTYList[0].SubcontractQty.Value;
                }
            }
        }

        /// <summary>
        /// Returns an error result, rather than throwing, for null input or for a bill that has not
        /// been saved yet (BillNumberID 0 or less).
        /// </summary>
        public BillResultOutput Auditing(SubcontractStockBillIndex_SaveDto input)
        {
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", nameof(SubcontractStockBillIndex_SaveDto))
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

            #region 实体转换

            // The mapper is configured on every call. TotalQty is the sum of detail Qty, so rows
            // of 3 and 5 give 8.
            MapperConfiguration configSave = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<SubcontractStockBillIndex_SaveDto, AuditingReasonParams>()
                    .ForMember(a => a.TotalQty, b => b.MapFrom(src => src.Details.Sum(c => c.Qty)));

                configExpression.CreateMap<SubcontractStockBillDetail_SaveDto, AuditingReasonDetailsParams>();
            });

            AuditingReasonParams model = configSave.CreateMapper().Map<AuditingReasonParams>(input);
            // Header and detail custom fields are copied onto the mapped model by billAppUtils
            // after AutoMapper runs.
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, model.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, model.UserDefineDetail);
            #endregion

            //// 请求提交审核
            AuditingVerifyResult auditVerifyResult = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(model);

            // A verification error returns at once, before any operation log is written, and the
            // message tells the user the bill stays a draft.
            if (auditVerifyResult.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = model.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, auditVerifyResult.Msg)
                });
            }
            // The logged amount is the sum of the detail Totals with null entries skipped, so
            // totals of 10, null and 5 log 15.
            base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.Details.Sum(a => a.Total) ?? 0M, BillOperationType.Add, true);

            //// 确认审核方式
            MakerAuditResult result = IocManager.Resolve<IBillAuditingActionManager>().MakerAudit(new AuditingWayOfMakerParams
            {
                BillNumberID = input.BillNumberID,
                BillType = input.BillType,
                Maker = input.Maker,
            });

            // The AuditedPass log and the auto-pass step need verification success, maker-audit
            // success and an AuditedPass status all at once.
            if (auditVerifyResult.IsSuccess() && result.IsSuccess() && result.IfAudit == IfAuditStatus.AuditedPass)
            {
                base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.Details.Sum(a => a.Total) ?? 0M, BillOperationType.AuditedPass, true);

                // Draft bills, or any bill when the auto-pass setting is off, stop after the audit
                // and fall through to the message below.
                if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    BillResultOutput resultOutput = this.SavePass(input);

                    // The AutoPass log entry is written only when the pass returns WithOk.
                    if (resultOutput.Result.Type == MsgType.WithOk)
                    {
                        base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, input.DID, input.Details.Sum(a => a.Total) ?? 0M, BillOperationType.AutoPass, false);
                    }
                    // The audit status and bill number are set even when the pass failed, so the
                    // caller sees a completed audit while Result.Type reports how the pass went.
                    resultOutput.Result.AuditStatu = IfAuditStatus.AuditedPass;
                    resultOutput.Result.BillNumberid = input.BillNumberID;
                    return resultOutput;
                }
            }
            // NotSet verification means no audit was needed. The "completed" text is reached only
            // for a non-draft AuditedPass bill when auto-pass is off, because auto-pass returns
            // earlier. A draft with AuditedPass gets the "submitted" text.
            string result_msg = auditVerifyResult.Result(AuditingResult.NotSet)
                ? "\n 单据无需审核！"
                : (!input.Draft && auditVerifyResult.IsSuccess() && result.IsSuccess() && result.IfAudit == IfAuditStatus.AuditedPass)
                ? "\n 单据审核完成！"
                : "\n 单据已经提交审核！";
            // The verifier's own message goes back in MetaData, apart from the user-facing text.
            return new BillResultOutput(new BillHandleResult
            {
                BillNumberid = model.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = auditVerifyResult.Msg,
                Message = $"编号为：{input.BillCode}的单据保存成功！{result_msg}",
            });
        }

        #region 过账

        /// <summary>
        /// Only SubcontractStockBillIndex_SaveDto is accepted; any other BillInputDto throws a
        /// BillHandleResultException instead of returning an error result.
        /// </summary>
        public BillResultOutput SavePass<TDto>(TDto obj) where TDto : BillInputDto
        {
            SubcontractStockBillIndex_SaveDto model = obj as SubcontractStockBillIndex_SaveDto;
            if (model == null)
            {
                BillHandleResult billresult = new BillHandleResult();
                billresult.Message = $"参数{nameof(SubcontractStockBillIndex_SaveDto)}错误。".FormatString();
                billresult.State = BillHandleState.Error;
                billresult.Type = MsgType.WithError;
                throw new BillHandleResultException(billresult);
            }

            return savePassProvider.SavePass(model);
        }

        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public BillResultOutput Pass(IDbContext dbContext, ApiPassBillInput obj)
        {
            // Turns the API input into a pass entity, converting BillType with ToInt, and runs the
            // pass on the context the caller supplies rather than opening a new one.
            PassBillIndexEntity inputModel = new PassBillIndexEntity(obj.BillType.ToInt(), obj.BillNumberID)
            {
                SID = obj.SID,
                Poster = obj.Poster,
                PostTime = obj.PostTime
            };

            return savePassProvider.Pass(dbContext, inputModel);
        }
        #endregion
    }
}
