/*
 * Handles one bill type whose header carries fee rows (FeeDetails) and source rows (Details).
 * LoadBill and IntroduceReceiveByShareFeeBill read through the domain service inside a context
 * created from the configured factory. NewBill fills a fresh draft from the session, the default
 * SID and a generated bill code. Auditing checks a saved bill, maps it into audit parameters,
 * verifies it, logs it, runs the maker audit and may auto-pass it. Save, SavePass, Pass and the
 * auto-pass branch all hand the actual persistence to the injected savePass helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeShareFee.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeShareFee.Dto.OutDto;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeShareFee;
using TelriDor.Web.FrameWorks.Runtime.Session;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.BillCodes;
using AutoMapper;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeShareFee
{
    /// <summary>
    /// 自制入库加工单 应用层服务实现
    /// </summary>
    [IocServiceNamed("SELFMADE_SHAREFEEBILL_VCHTYPE")]
    public class SelfMadeShareFeeAppService : TelriDor.Web.Core.Billings.BillBaseAppProvider, ISelfMadeShareFeeAppService
    {
        /// <summary>
        /// Helper built in the constructor and used for the default SID, bill code generation and
        /// copying user-defined header and detail values.
        /// </summary>
        private readonly TelriDor.Web.BillPublicService.AppServices.BillAppUtils _appUtils;
        private readonly ISelfMadeShareFeeDomainService _domainService;
        private readonly TelriDor.DbConnection.IDbContextFactory _factory;
        /// <summary>
        /// Does the actual saving and passing; every write path in this class ends in one of its
        /// methods.
        /// </summary>
        private readonly SelfMadeShareFeeSavePass savePass;

        public SelfMadeShareFeeAppService(ILogger log, IBillAppConfiguration configuration,
            ISelfMadeShareFeeDomainService domainService, SelfMadeShareFeeSavePass savePass) : base(configuration)
        {
            _factory = configuration.DBFactory;
            _domainService = domainService;
            // Reads defineManager and session from the base class; the constructor body runs only
            // after base(configuration), so they are taken as the base class left them.
            _appUtils = new BillAppUtils(log, this.defineManager, _factory, this.session);
            this.savePass = savePass;
        }

        /// <summary>
        /// 根据单据编号加载单据
        /// </summary>
        /// <param name="input">单据输入</param>
        /// <returns></returns>
        public SelfMadeShareFeeIndexOutputDto LoadBill(LoadBillInputDto input)
        {
            // All reads happen inside this using block, and the context is disposed when the
            // method returns on either return path.
            using (var ctx = _factory.Create())
            {
                var dbCtx = new DomainEntityContext(ctx);
                var output = _domainService.LoadBill(dbCtx, input.BillNumberID);

                var queryProvider = new QueryBillUserDefineDataProvider();
                var queryIndexDto = new QueryBillSelectorIndexDto()
                {
                    BillNumberId = output.BillNumberID,
                    BillType = output.BillType,
                    DId = output.DID,
                    EId = output.EID
                };

                // Header user-defined values are bound only for a stored bill; a BillNumberID of 0
                // or less has nothing to look up.
                if (queryIndexDto.BillNumberId > 0)
                {
                    queryProvider.UserDefineIndexDataBind(queryIndexDto, output);
                }

                var queryDtoDetails = new QueryBillUserDefineDetailsDto()
                {
                    BillNumberId = output.BillNumberID,
                    BillType = output.BillType
                };
                // Detail user-defined data is fetched once for the bill and reused for both row
                // lists below.
                var resultsDetails = queryProvider.GetDetailsData(queryDtoDetails);

                if (output.FeeDetails.Count > 0)
                {
                    // Fee rows get InOrOut 0 and source rows get 1, and the same flag goes to the
                    // binder, so each list is matched only against its own kind of user-defined
                    // values.
                    output.FeeDetails.ForEach(item =>
                    {
                        item.InOrOut = 0;
                        queryProvider.SetUserDefineDetailsDataBinder(resultsDetails, item, 0);
                    });
                }

                // With no source rows this returns early; the result is the same as falling
                // through, since ForEach on an empty list does nothing.
                if (output.Details.Count <= 0)
                {
                    return output;
                }

                output.Details.ForEach(item =>
                {
                    item.InOrOut = 1;
                    queryProvider.SetUserDefineDetailsDataBinder(resultsDetails, item, 1);
                });

                return output;
            }
        }

        /// <summary>
        /// 新建单据
        /// </summary>
        /// <param name="input">类型</param>
        /// <returns></returns>
        public SelfMadeShareFeeIndexOutputDto NewBill(LoadBillInputDto input)
        {
            // The maker comes from the current session and the bill date is today's date formatted
            // by FormatCN.
            var output = new SelfMadeShareFeeIndexOutputDto()
            {
                Maker = this.session.UserId,
                MakerName = this.session.UserName(),
                BillDate = DateTime.Now.FormatCN(),
            };

            var defstype = _appUtils.GetDefaultStype();

            output.SID = defstype.SID;
            output.SFullName = defstype.SFullname;

            var getnewbillinput = new GetBillCodeEntity()
            {
                BillType = input.BillType,
                BillNumberID = input.BillNumberID,
                BillDate = output.BillDate,
                SID = output.SID
            };

            // The employee and department names go into code generation only when the user config
            // forbids editing the employee and the user is not an admin; otherwise both stay
            // unset.
            if (!UserConfigSetting.BillEditEmployee
                && !SessionManager.IsAdmin)
            {
                getnewbillinput.EFullName = SessionManager.UserName;
                getnewbillinput.DFullName = UserInfoSetting.DepartmentName;
            }

            getnewbillinput.MakerName = SessionManager.UserName;

            // The code is derived from the type, number id, date, SID and the names set above.
            output.BillCode = _appUtils.BillCodeManager.GetBillCode(getnewbillinput);
            output.GridType = userConfig.Gridtype;
            // Marks the returned bill as an unsaved draft.
            output.Draft = true;
            return output;
        }

        /// <summary>
        /// Returns at the first failure: a null input, an unsaved bill, or a verify error.
        /// Otherwise it logs, runs the maker audit and either auto-passes or reports success.
        /// </summary>
        public BillResultOutput Auditing(SelfMadeShareFeeIndexInputDto input)
        {
            #region 审核数据
            // 验证审核前必要数据是否存在
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = $"数据异常：{nameof(SelfMadeShareFeeIndexInputDto)}"
                });
            }

            // A BillNumberID of 0 or less means the bill was never stored, so it cannot be
            // audited.
            if (input.BillNumberID <= 0)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }

            // The mapping is configured on every call. Header totals are column sums over Details,
            // for example DirectLabour 10 and 5 give DirectLaborTotalMoney 15. TotalMoney is
            // instead the sum of Total over FeeDetails.
            var configuration = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<SelfMadeShareFeeIndexInputDto, AuditingReasonParams>()
                    .ForMember(a => a.DirectLaborTotalMoney,
                        b => b.MapFrom(src => src.Details.Sum(c => c.DirectLabour)))
                    .ForMember(a => a.AssistProductionTotalMoney,
                        b => b.MapFrom(src => src.Details.Sum(c => c.AidedProduction)))
                    .ForMember(a => a.ManufacturingCostsTotalMoney,
                        b => b.MapFrom(src => src.Details.Sum(c => c.FatoryBurden)))
                    .ForMember(a => a.OtherFeesTotalMoney,
                        b => b.MapFrom(src => src.Details.Sum(c => c.OtherFee)))
                    .ForMember(a => a.TotalMoney, b => b.MapFrom(src => src.FeeDetails.Sum(c => c.Total)));

                configExpression.CreateMap<SelfMadeShareFeeBillInputDto, AuditingReasonDetailsParams>();
            });

            // Creates the mapper that turns the header input into AuditingReasonParams with those
            // totals.
            var mapper = configuration.CreateMapper();
            var input2Params = mapper.Map<AuditingReasonParams>(input);

            // 处理审核详细
            var detail1 = new List<AuditingReasonDetailsParams>();

            // Fee rows pass only their AId and row index to the audit rules.
            foreach (var t1 in input.FeeDetails)
            {
                var temp = new AuditingReasonDetailsParams
                {
                    FeeAID = t1.AId,
                    __RowIndex = t1.__RowIndex
                };

                detail1.Add(temp);
            }

            var detail2 = new List<AuditingReasonDetailsParams>();

            // Source rows pass the receive bill they came from (type, number id, bill id), the
            // product name and the row index.
            foreach (var t2 in input.Details)
            {
                var temp = new AuditingReasonDetailsParams
                {
                    FromBillType = t2.ReceiveBillType,
                    FromBillNumberId = t2.ReceiveBillNumberId,
                    FromBillId = t2.ReceiveBillId,
                    Fullname = t2.PFullName,
                    __RowIndex = t2.__RowIndex
                };

                detail2.Add(temp);
            }

            // These assignments replace whatever the mapper produced for the two detail lists.
            input2Params.Details = detail1;
            input2Params.SourceDetails = detail2;

            //处理自定义项
            _appUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, input2Params.UserDefineIndex);
            // Copies the input's user-defined detail values into the audit parameters alongside
            // the header values.
            _appUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, input2Params.UserDefineDetail);

            // 验证是否需要审核
            var verifyResult = IocManager.Resolve<IBillAuditingProvider>()
                .SaveAuditingVerify(input2Params);

            // On a verify error the message says the bill has already been saved as a draft and
            // the submission failed; nothing further is logged or audited.
            if (verifyResult.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = input2Params.BillNumberId,
                    State = BillHandleState.Exception,
                    Type = MsgType.WithError,
                    Message = $"编号为：{input.BillCode}的单据已经保存为草稿，\r\n\r\n" +
                              $"提交审核时出现异常。异常原因：{verifyResult.Msg}"
                });
            }
            #endregion

            // The Modify log entry is written before the maker audit, whatever its outcome.
            RecordBillOperationLog(input.BillNumberID, (int)input.BillType,
                input.BillCode, input.BillDate,
                0, 0, input.Eid, input.Did, input.FeeDetails.Sum(a => a.Total),
                TelriDor.Web.Logger.BillOperationLog.BillOperationType.Modify, true);

            // Asks the action manager how the maker's own audit applies to this bill; its IfAudit
            // result decides whether the bill can pass at once.
            var make = IocManager.Resolve<IBillAuditingActionManager>().MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = input.BillNumberID,
                BillType = input.BillType,
                Maker = input.Maker
            });

            // Passing requires a successful verify and maker audit with AuditedPass. Auto-pass
            // additionally needs a non-draft bill and the LIMIT_AUDIT_BILL_AUTO_PASS setting.
            if (verifyResult.IsSuccess() && make.IsSuccess() && make.IfAudit == IfAuditStatus.AuditedPass)
            {
                RecordBillOperationLog(input.BillNumberID, (int)input.BillType,
                input.BillCode, input.BillDate,
                0, 0, input.Eid, input.Did, input.FeeDetails.Sum(a => a.Total),
                TelriDor.Web.Logger.BillOperationLog.BillOperationType.Pass, true);
                //自动审核,进入审核完成通过状态，直接库存更新
                #region 自动通过
                if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    //自动通过单据

                    var saveResult = SavePass(input); ;

                    // The AutoPass log is written only when saving succeeds.
                    if (saveResult.Result.Type == MsgType.WithOk)
                    {
                        //基类单据日志
                        RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.Eid, input.Did, input.FeeDetails.Sum(a => a.Total), TelriDor.Web.Logger.BillOperationLog.BillOperationType.AutoPass, false);
                    }
                    // The audit status and bill number are set on the save result whether it
                    // succeeded or not.
                    saveResult.Result.AuditStatu = IfAuditStatus.AuditedPass;
                    saveResult.Result.BillNumberid = input.BillNumberID;
                    return saveResult;
                }
                #endregion
            }

            // NotSet means no audit was required. Otherwise "completed" is shown when the bill
            // passed but auto-pass did not run, for example because the setting is off. All other
            // cases say the bill was submitted.
            var approveAuditMsg = verifyResult.Result(AuditingResult.NotSet) ? "\n 单据无需审核！" :
                !input.Draft && verifyResult.IsSuccess() && make.IsSuccess() && make.IfAudit == IfAuditStatus.AuditedPass ?
                "\n 单据审核完成！" : "\n 单据已经提交审核！";

            // Every path that reaches here reports success, with the verify message carried as
            // MetaData.
            return new BillResultOutput(new BillHandleResult
            {
                BillNumberid = input2Params.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = verifyResult.Msg,
                Message = $"编号为：{input.BillCode}的单据保存成功！" + approveAuditMsg
            });
        }

        /// <summary>
        /// Plain save with no audit steps, handed straight to the helper.
        /// </summary>
        public BillResultOutput Save(SelfMadeShareFeeIndexInputDto input)
        {
            return savePass.Save(input);
        }

        /// <summary>
        /// 按照类型引用
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        [IgnoreValidation]
        public SelfMadeShareFeeIndexOutputDto IntroduceReceiveByShareFeeBill(string ids)
        {
            // The ids string is passed to the domain service as is, inside its own short-lived
            // context.
            using (var ctx = _factory.Create())
            {
                var dbCtx = new DomainEntityContext(ctx);
                return _domainService.IntroduceReceiveByShareFeeBill(dbCtx, ids);
            }
        }

        /// <summary>
        /// 保存并通过
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public BillResultOutput SavePass<TDto>(TDto obj) where TDto : BillInputDto
        {
            // A null argument or any DTO of another type fails this cast. Unlike Auditing's error
            // results, this path throws BillHandleResultException.
            var temp = obj as SelfMadeShareFeeIndexInputDto;
            if (temp == null)
            {
                var result = new BillHandleResult();
                result.Message = "参数{0}错误。".FormatString(nameof(SelfMadeShareFeeIndexInputDto));
                result.State = BillHandleState.Exception;
                result.Type = MsgType.WithError;

                throw new TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException(result);
            }

            return savePass.SavePass(temp);

        }

        /// <summary>
        /// 通过事件处理
        /// 数据库状态由调用方开启和关闭
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public BillResultOutput Pass(IDbContext dbContext, ApiPassBillInput obj)
        {
            // BillType is converted with ToInt, and SID, poster and post time are copied into the
            // pass entity; the caller's dbContext is forwarded unchanged.
            var input = new PassBillIndexEntity(obj.BillType.ToInt(), obj.BillNumberID)
            {
                SID = obj.SID,
                Poster = obj.Poster,
                PostTime = obj.PostTime
            };
            return savePass.Pass(dbContext, input);
        }
    }
}
