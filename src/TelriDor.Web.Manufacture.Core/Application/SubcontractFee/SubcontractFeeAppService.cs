/*
 * Application service for subcontract fee bills. It builds new bills with defaults and a generated
 * bill code, and loads stored bills through two stored procedures, adding multi-account and
 * user-defined data. Save, pass and all-modify requests are handed to the injected save/pass
 * provider. Auditing needs a bill that has already been saved; it verifies the bill, runs the
 * maker audit, writes operation logs and may go on into SavePass. LoadAuditBill, LoadAllModifyBill
 * and the all-modify branch of SavePass all read through LoadBill, and ImportBill goes through
 * Save.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractFee;
using AutoMapper;
using System.Collections.Generic;
using TelriDor.Web.Manufacture.Core.Application.SubcontractFee.Dto.Save;
using Galbenia.AutoMappers;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractFee
{
    /// <summary>
    /// The registration name is the same text as the BillType member that LoadAuditBill passes to
    /// LoadBill.
    /// </summary>
    [IocServiceNamedAttribute("SUBCONTRACT_FEEBILL_VCHTYPE")]
    public class SubcontractFeeAppService : BillBaseAppProvider, ISubcontractFeeAppService
    {
        #region Variables

        /// <summary>
        /// Used only through savePassProvider in this class; it is kept from the constructor
        /// argument.
        /// </summary>
        protected readonly ISubcontractFeeDoMainService domainService;
        protected BillAppUtils billAppUtils;
        protected IDogsAppService dogService;
        private readonly MultipleAccountAsBillService multAccountAsBillService;
        private readonly SubcontractFeeSavePassProvider savePassProvider;
        protected IGalbeniaObjectMapper _mapper;
        #endregion

        #region Ctor

        public SubcontractFeeAppService(
            IBillAppConfiguration configuration,
            SubcontractFeeSavePassProvider savePassProvider,
            ISubcontractFeeDoMainService domainService)
            : base(configuration)
        {
            dbFactory = configuration.DBFactory;
            this.domainService = domainService;
            // Must run after dbFactory is assigned, because the factory is passed in here. Logger,
            // defineManager and session are not declared in this class.
            billAppUtils = new BillAppUtils(Logger, defineManager, dbFactory, session);
            multAccountAsBillService = new MultipleAccountAsBillService();
            this.savePassProvider = savePassProvider;
            // The mapper is resolved from the container rather than injected, and SavePass uses it
            // to turn a loaded bill back into a save DTO.
            _mapper = IocInstance.Resolve<IGalbeniaObjectMapper>();
        }

        #endregion

        #region ISubcontractFeeAppService 成员

        public IDbContextFactory dbFactory { get; set; }

        /// <summary>
        /// Returns an unsaved bill filled with defaults: the current user as maker, today's date,
        /// the default stype, and a bill code generated from those values.
        /// </summary>
        public Bill_SubcontractShareFeeIndex_LoadBillDto NewBill(LoadBillInputDto obj)
        {
            var dto = new Bill_SubcontractShareFeeIndex_LoadBillDto();
            dto.Maker = session.UserId;
            dto.MakerName = session.UserName();
            dto.BillDate = DateTime.Now.FormatCN();
            StypeEntity stype = billAppUtils.GetDefaultStype();
            dto.SID = stype.SID;
            dto.SFullName = stype.SFullname;

            GetBillCodeEntity billCodeEntity = new GetBillCodeEntity();

            billCodeEntity.BillType = obj.BillType;
            billCodeEntity.BillNumberID = obj.BillNumberID;
            billCodeEntity.BillDate = dto.BillDate;
            billCodeEntity.SID = dto.SID;

            // When users may not edit the employee on bills and are not admins, the employee and
            // department names sent for code generation are fixed to the current user and
            // department.
            if (!UserConfigSetting.BillEditEmployee && !SessionManager.IsAdmin)
            {
                billCodeEntity.EFullName = SessionManager.UserName;
                billCodeEntity.DFullName = UserInfoSetting.DepartmentName;
            }
            billCodeEntity.MakerName = SessionManager.UserName;

            // The code is generated from bill type, number ID, date, SID and maker, so it has to
            // be requested after those fields are set.
            dto.BillCode = billAppUtils.BillCodeManager.GetBillCode(billCodeEntity);

            dto.GridType = userConfig.Gridtype;
            dto.CID = 1;
            dto.Rate = 1;

            return dto;
        }

        /// <summary>
        /// 保存 草稿 保存 草稿
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(SubcontractShareFeeIndex_SaveDto input)
        {
            return savePassProvider.Save(input);
        }

        /// <summary>
        /// Reads the header and detail rows with the same bill number and type parameters, then
        /// adds multi-account details, grid type and user-defined fields.
        /// </summary>
        public Bill_SubcontractShareFeeIndex_LoadBillDto LoadBill(LoadBillInputDto obj)
        {
            var result = new Bill_SubcontractShareFeeIndex_LoadBillDto();
            using (var context = dbFactory.Create())
            {
                // FirstOrDefault yields null when no header matches; that is reported as a
                // missing bill.
                var indexDto = context.Query<Bill_SubcontractShareFeeIndex_LoadBillDto>("[Web_SubcontractFeeIndexQuery]", new { billnumberId = obj.BillNumberID, billType = (int)obj.BillType }, null, true, null, CommandType.StoredProcedure).FirstOrDefault();
                if (indexDto == null)
                {
                    throw new FatalException("单据不存在！");
                }
                var details = context.Query<Bill_SubcontractShareFeeDetail_LoadBillDto>("[Web_SubcontractFeeDetailsQuery]", new { billnumberId = obj.BillNumberID, billType = (int)obj.BillType }, null, true, null, CommandType.StoredProcedure).ToList();
                var queryMultiA = new MultipleAccountQueryParams
                {
                    AId = indexDto.AID,
                    BillnumberId = indexDto.BillNumberID,
                    BillType = (int)indexDto.BillType,
                    IfMulAccount = indexDto.IfMulAccount
                };
                indexDto.MultAType = multAccountAsBillService.GetAtypeDetails(context, queryMultiA);
                indexDto.Details = details;
                indexDto.GridType = userConfig.Gridtype;
                // An AlertDay of 9999 or any negative value becomes null; for example, -1 and 9999
                // both load as no value, while 3 stays 3.
                indexDto.AlertDay = (indexDto.AlertDay == 9999 || indexDto.AlertDay < 0) ? (int?)null : indexDto.AlertDay;
                var userDefineManage = new QueryBillUserDefineDataProvider();
                var indexUserDefineQuery = new QueryBillSelectorIndexDto
                {
                    BillNumberId = indexDto.BillNumberID,
                    BillType = indexDto.BillType,
                    DId = indexDto.DID,
                    EId = indexDto.EID,
                };
                // Header user-defined data is bound only for a saved bill; a bill number of 0 or
                // less skips it.
                if (indexUserDefineQuery.BillNumberId > 0)
                {
                    userDefineManage.UserDefineIndexDataBind(indexUserDefineQuery, indexDto);
                }

                var detailsUserDefineQuery = new QueryBillUserDefineDetailsDto
                {
                    BillNumberId = indexDto.BillNumberID,
                    BillType = indexDto.BillType
                };
                // Detail user-defined data is fetched once for the whole bill and then bound to
                // each row, with InOrOut set to 0 for every detail.
                var getDetails = userDefineManage.GetDetailsData(detailsUserDefineQuery);
                if (indexDto.Details.Count > 0)
                {
                    indexDto.Details.ForEach(item =>
                    {
                        item.InOrOut = 0;

                        userDefineManage.SetUserDefineDetailsDataBinder(getDetails, item, 0);
                    });
                }
                return indexDto;
            }
        }

        /// <summary>
        /// 保存并审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(SubcontractShareFeeIndex_SaveDto input)
        {
            // A null input or an unsaved bill (BillNumberID of 0 or less) returns an error result
            // instead of throwing.
            if (input == null)
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "SubcontractShareFeeIndex_SaveDto")
                });

            if (input.BillNumberID <= 0)
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });

            // A mapper is built on each call. TotalMoney is the sum of the detail Totals, so
            // details with totals 100 and 50 give 150.
            var savePassObjectMapper = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<SubcontractShareFeeIndex_SaveDto, AuditingReasonParams>()
                   .ForMember(a => a.TotalMoney, b => b.MapFrom(src => src.Details.Sum(c => c.Total)));
                configExpression.CreateMap<SubcontractShareFeeDetail_SaveDto, AuditingReasonDetailsParams>();
            });
            var mapper = savePassObjectMapper.CreateMapper();
            var auditingEngine = mapper.Map<AuditingReasonParams>(input);

            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, auditingEngine.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, auditingEngine.UserDefineDetail);
            var auditingResult = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(auditingEngine);
            // If verification gives Error, the method stops before any log is written or any maker
            // audit is run.
            if (auditingResult.Result(AuditingResult.Error))
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = auditingEngine.BillNumberId,
                    State = BillHandleState.Exception,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, auditingResult.Msg)
                });
            //保存草稿
            base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID,
                input.DID, input.Details.Sum(a => a.Total),
                BillOperationType.保存草稿, true);
            //审核
            var makerAuditResult = IocManager.Resolve<IBillAuditingActionManager>().MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = input.BillNumberID,
                BillType = input.BillType,
                Maker = input.Maker
            });
            // The Auditing log is written only when verification succeeds and the maker audit both
            // succeeds and reports AuditedPass.
            if (auditingResult.IsSuccess() && makerAuditResult.IsSuccess() && makerAuditResult.IfAudit == IfAuditStatus.AuditedPass)
            {
                base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID,
                  input.DID, input.Details.Sum(a => a.Total),
                 BillOperationType.Auditing, true);

                // Auto-pass applies only to non-draft bills while the limit setting is on; the
                // SavePass result is then returned directly.
                if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    var output = this.SavePass(input);
                    // The Pass log is written only when SavePass reports WithOk, but the audit
                    // status and bill number are set on the output either way.
                    if (output.Result.Type == MsgType.WithOk)
                        base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID, input.BID, input.EID,
                       input.DID, input.Details.Sum(a => a.Total),
                       BillOperationType.Pass, false);
                    output.Result.AuditStatu = IfAuditStatus.AuditedPass;
                    output.Result.BillNumberid = input.BillNumberID;
                    return output;
                }
            }
            // NotSet verification gives the no-audit-needed text; a non-draft bill that passed
            // both checks gives the audit-complete text; anything else gives the submitted text.
            var message = auditingResult.Result(AuditingResult.NotSet) ? "\n 单据无需审核！" :
                (!input.Draft && auditingResult.IsSuccess() && makerAuditResult.IsSuccess() && makerAuditResult.IfAudit == IfAuditStatus.AuditedPass ? "\n 单据审核完成！" : "\n 单据已经提交审核！");
            return new BillResultOutput(new BillHandleResult
            {
                BillNumberid = auditingEngine.BillNumberId,
                State = BillHandleState.Error,
                Type = MsgType.WithOk,
                MetaData = auditingResult.Msg,
                Message = string.Concat(string.Format("编号为：{0}的单据保存成功！", input.BillCode), message)
            });
        }

        /// <summary>
        /// Accepts only a SubcontractShareFeeIndex_SaveDto; any other input throws a
        /// BillHandleResultException carrying an error result.
        /// </summary>
        public BillResultOutput SavePass<TDto>(TDto obj) where TDto : BillInputDto
        {
            var dto = obj as SubcontractShareFeeIndex_SaveDto;
            if (dto == null)
            {
                var result = new BillHandleResult();
                result.Message = "参数{0}错误。".FormatString(nameof(SubcontractShareFeeIndex_SaveDto));
                result.State = BillHandleState.Exception;
                result.Type = MsgType.WithError;
                throw new BillHandleResultException(result);
            }
            // For all-modify, the stored bill is reloaded and mapped into a save DTO that travels
            // with the request as AllModifyInput, so the provider receives both the stored and the
            // edited bill.
            if (dto.IsAllModify)
            {
                var input = LoadBill(new LoadBillInputDto
                {
                    BillNumberID = dto.BillNumberID,
                    BillType = dto.BillType
                });
                var body = _mapper.Map<SubcontractShareFeeIndex_SaveDto>(input);
                dto.AllModifyInput = body;
                return savePassProvider.AllModify(dto);
            }
            return savePassProvider.SavePass(dto);
        }
        /// <summary>
        /// Builds the pass entity from the numeric bill type and bill number, then copies SID,
        /// poster and post time.
        /// </summary>
        public BillResultOutput Pass(IDbContext dbContext, ApiPassBillInput obj)
        {
            var input = new PassBillIndexEntity(obj.BillType.ToInt(), obj.BillNumberID);
            input.SID = obj.SID;
            input.Poster = obj.Poster;
            input.PostTime = obj.PostTime;
            // The settle flag is set on the provider before Pass is called on that same provider.
            savePassProvider.InitializeConfiguration(action =>
            {
                action.Settings.IsSettle = true;
            });
            return savePassProvider.Pass(dbContext, input);
        }

        /// <summary>
        /// 审核时加载单据：按单号加载委外费用单（DetailID 不参与加载）。
        /// </summary>
        public Bill_SubcontractShareFeeIndex_LoadBillDto LoadAuditBill(long billnumberID, int DetailID)
        {
            return LoadBill(new LoadBillInputDto { BillNumberID = billnumberID, BillType = BillType.SUBCONTRACT_FEEBILL_VCHTYPE });
        }

        /// <summary>
        /// Adds two flags to each detail row of a loaded bill. IsSettle is true when the header
        /// SettleState is above 0, and IsShareFee is true when the row ID appears as frombillid in
        /// a fee bill that references this bill as its source.
        /// </summary>
        public Bill_SubcontractShareFeeIndex_LoadBillDto LoadAllModifyBill(long billnumberid, BillType billType)
        {
            var bill = LoadBill(new LoadBillInputDto { BillNumberID = billnumberid, BillType = billType });
            if (bill != null)
            {
                using (var context = IocManager.Resolve<IDbContextFactory>().Create())
                {
                    try
                    {
                        string sql = "select frombillid from Bill_SubcontractFeeBill where frombillnumberid=@billnumberid and frombilltype=@billtype";
                        // The IDs are matched against each detail's ID, so a detail with ID 7 is
                        // marked shared only if 7 is returned.
                        IEnumerable<int> shareIds = context.Query<int>(sql, new { billnumberid = bill.BillNumberID, billtype = bill.BillType });
                        bill.Details.ForEach(a =>
                        {
                            a.IsSettle = bill.SettleState > 0;
                            a.IsShareFee = shareIds.Contains(a.ID);
                        });
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }

            return bill;
        }

        /// <summary>
        /// 导入
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResultInfo ImportBill(SubcontractShareFeeIndex_SaveDto entity)
        {
            ResultInfo info = new ResultInfo();
            if (entity == null)
            {
                throw new NullReferenceException("entity");
            }
            try
            {
                // The import marker is set before Save so that the save path receives it with the
                // entity.
                entity.ImportType = -989;
                var result = Save(entity);
                string msg = string.Empty;
                if (result.Result.Type == MsgType.WithError)
                {
                    info.Error(result.Result.Message);
                    return info;
                }
                else
                {
                    // A result that is neither an error nor OK fails the import only when its
                    // message asks about generating a new bill code; other such results are logged
                    // and reported as successes.
                    if (result.Result.Type != MsgType.WithOk)
                    {
                        if (result.Result.Message.IndexOf("是否由系统自动生成新的单据编号？") > -1)
                        {
                            msg = "单据编号重复，导入失败！";
                            info.Error(msg);
                            return info;
                        }
                    }
                }
                base.RecordBillOperationLog(result.Result.BillNumberid, (int)entity.BillType, entity.BillCode, entity.BillDate, 0, 0, entity.EID, entity.DID, Decimal.Zero, BillOperationType.BillImport, true);
                info.Success(msg);
            }
            catch (BillHandleResultException err)
            {
                string msg = err.HandleResult.Message;
                info.Error(msg);
            }

            return info;
        }
        #endregion
    }
}
