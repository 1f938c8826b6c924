/*
 * Turns an income bill from the client into a saved, posted or submitted bill, and loads one back
 * for display. Save and Pass share one pipeline: validate, run the optional value handler,
 * normalise the input in place with PrepareData, check the two account IDs, map to an entity and
 * hand it to the domain service, turning exceptions into a BillResultOutput. LoadBill maps the
 * stored entity back, then fills multi-account rows and user-defined index and detail data.
 * Auditing prepares the input, runs audit verification, logs each step, starts the maker's audit
 * flow and, when allowed, calls Pass to post the bill at once.
 */
using System;
using System.Linq;
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Castle.Core;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.RedWord;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Expense.InComeBill.Dtos;
using TelriDor.Web.CoreModules.Core.Expense.InComeBill.Domain;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Logger.BillOperationLog;
namespace TelriDor.Web.CoreModules.Application.Expense.InComeBill
{
    /// <summary>
    /// 收入单应用服务
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class InComeBillAppService : BillBaseAppService, IInComeBillAppService
    {
        /// <summary>
        /// Shared AutoMapper wrapper from the configuration; each Map call adds its own
        /// attribute-based maps for the header and detail types it converts.
        /// </summary>
        readonly ICreateMapper mapper;
        public IInComeBillDomainService InComeBillDomainService { get; }
        public IPublicAppCaculator PublicAppCaculator { get; }
        /// <summary>
        /// Built in the constructor from the logger, define manager, DB factory and session;
        /// Auditing uses it to copy user-defined index and detail data onto the audit parameters.
        /// </summary>
        protected BillAppUtils billAppUtils;
        public InComeBillAppService(IBillAppConfiguration billAppConfig)
            : base(billAppConfig)
        {
            // Collaborators are resolved once here. The base constructor has already run, so
            // IocManager and Configuration are available.
            this.InComeBillDomainService = IocManager.Resolve<IInComeBillDomainService>();
            this.PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            this.mapper = Configuration.Maper;
            this.billAppUtils = new BillAppUtils(this.Logger, this.defineManager, this.Configuration.DBFactory, this.session);
        }
        /// <summary>
        /// 单据保存
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(InComeBillInput input)
        {
            // Invalid input returns its own result at once, before anything is changed or logged.
            if (!input.IsValid)
            {
                return input.AsResult();
            }
            try
            {
                // The value handler is optional. When it is set, it processes the input before
                // PrepareData, so the preparation sees the handled values.
                if (this.ValueHandler != null)
                {
                    this.ValueHandler.HandleObject(input);
                }
                // PrepareData changes the input in place and ends by aligning BID with DealBID
                // when third-party pay is off. The check below therefore compares adjusted values:
                // with third-party pay off, BID 3 and DealBID 5 both become 5 before the check.
                PrepareData(input);
                var btypeWithBillService = new TelriDor.Web.BillPublicService.Common.BtypeWithBillService();
                var btypeWithBillServiceConfiguration = new TelriDor.Web.BillPublicService.Common.BtypeWithBillServiceConfiguration(TelriDor.Web.Config.UserConfigSetting.UsedThirdPartyPay);
                btypeWithBillService.Initialize(btypeWithBillServiceConfiguration);
                // Null IDs are passed as 0. A failed check returns its message with nothing saved
                // and nothing logged.
                var result = btypeWithBillService.CheckBIDEqDealBID(input.DealBID ?? 0, input.BID ?? 0);
                if (!result.IsSuccess())
                {
                    return BillResultOutput.Failed(result.Msg);
                }
                // The attribute maps are registered inside the mapping call for both the header
                // and the detail input types.
                var entity = mapper.Map<InComeBillEntity>(input, cfg =>
                {
                    cfg.CreateAutoAttributeMaps(typeof(InComeBillInput));
                    cfg.CreateAutoAttributeMaps(typeof(InComeBillInputDetail));
                });
                var handleResult = this.InComeBillDomainService.Save(entity);
                // Any non-null domain result is returned as it stands, success or not. Only a null
                // result is treated here as a failure and logged by bill code.
                if (handleResult is not null)
                    return new BillResultOutput(handleResult);

                this.Logger.Error($"单据保存失败，billcode：{input.BillCode}");
                return BillResultOutput.Failed("单据保存失败！");
            }
            catch (Web.Core.Billings.Exceptions.BillHandleResultException ex)
            {
                // A BillHandleResultException already carries a handle result, so that result goes
                // back to the caller unchanged.
                this.Logger.Error(input.BillCode, ex); //保存Log信息
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns an ID. When it is not empty, it is appended to the message
                // so the error can be matched to its log entry.
                var id = this.Logger.Error($"单据保存异常，billcode：{input.BillCode}", ex);
                return BillResultOutput.Exception($"单据保存失败！{(string.IsNullOrEmpty(id) ? string.Empty : $"异常ID：{id}")}");
            }

        }
        /// <summary>
        /// 单据过账
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Pass(InComeBillInput input)
        {
            // Same pipeline as Save, step for step. Only the domain call and the log and message
            // texts differ, so keeping the two in step means editing both.
            if (!input.IsValid)
            {
                return input.AsResult();
            }
            try
            {
                if (this.ValueHandler != null)
                {
                    this.ValueHandler.HandleObject(input);
                }
                PrepareData(input);
                var btypeWithBillService = new TelriDor.Web.BillPublicService.Common.BtypeWithBillService();
                var btypeWithBillServiceConfiguration = new TelriDor.Web.BillPublicService.Common.BtypeWithBillServiceConfiguration(TelriDor.Web.Config.UserConfigSetting.UsedThirdPartyPay);
                btypeWithBillService.Initialize(btypeWithBillServiceConfiguration);
                var result = btypeWithBillService.CheckBIDEqDealBID(input.DealBID ?? 0, input.BID ?? 0);
                if (!result.IsSuccess())
                {
                    return BillResultOutput.Failed(result.Msg);
                }


                var entity = mapper.Map<InComeBillEntity>(input, cfg =>
                {
                    cfg.CreateAutoAttributeMaps(typeof(InComeBillInput));
                    cfg.CreateAutoAttributeMaps(typeof(InComeBillInputDetail));
                });
                // The domain service posts the mapped entity. A null result is reported below as a
                // posting failure.
                var handleResult = this.InComeBillDomainService.Pass(entity);
                if (handleResult is not null)
                    return new BillResultOutput(handleResult);

                this.Logger.Error($"单据过账失败，billcode：{input.BillCode}");
                return BillResultOutput.Failed("单据过账失败！");
            }
            catch (Web.Core.Billings.Exceptions.BillHandleResultException ex)
            {
                this.Logger.Error(input.BillCode, ex); //保存Log信息
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var id = this.Logger.Error($"单据过账异常，billcode：{input.BillCode}", ex);
                return BillResultOutput.Exception($"单据过账失败！{(string.IsNullOrEmpty(id) ? string.Empty : $"异常ID：{id}")}");
            }

        }
        /// <summary>
        /// 加载收入单
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public InComeBillOutput LoadBill(long billNumberID)
        {
            // Loads the stored bill and maps it to the output shape, including the detail rows.
            var entity = this.InComeBillDomainService.LoadBill(billNumberID);
            var output = mapper.Map<InComeBillOutput>(entity, cfg =>
            {
                cfg.CreateAutoAttributeMaps(typeof(InComeBillOutput));
                cfg.CreateAutoAttributeMaps(typeof(InComeBillOutputDetail));
            });
            //自动报警日
            var details = output.Details;
            // 9999 is the value OtherPrepare stores when no alert day is given. It becomes null
            // here, as does any negative value: 9999 gives null, -1 gives null, 15 stays 15.
            output.AlertDay = output.AlertDay == 9999 || output.AlertDay < 0 ? null : output.AlertDay;
            var provider = new TelriDor.Web.BillPublicService.UserDefine.QueryBillUserDefineDataProvider();

            // The context is created from the factory and disposed at the end of the block. It
            // serves the multi-account lookup.
            using (var dbContext = this.IocManager.Resolve<IDbContextFactory>().Create())
            {
                // The enum bill type is cast to int and the multi-account flag is passed as 1 or
                // 0.
                var multipleAccountQueryParams = new TelriDor.Web.BillPublicService.MultipleAccount.MultipleAccountQueryParams()
                {
                    AId = output.AID,
                    BillnumberId = output.BillNumberID,
                    BillType = (int)output.BillType,
                    IfMulAccount = output.IfMulAccount ? 1 : 0
                };
                output.MultAType = this.IocManager.Resolve<TelriDor.Web.BillPublicService.MultipleAccount.MultipleAccountAsBillService>()
                    .GetAtypeDetails(dbContext, multipleAccountQueryParams);

                // KId is fixed at 0 for this bill type.
                var queryBillSelectorIndexDto = new TelriDor.Web.BillPublicService.UserDefine.QueryBillSelectorIndexDto()
                {
                    BId = output.BID,
                    BillNumberId = output.BillNumberID,
                    BillType = output.BillType,
                    DealBId = output.DealBID,
                    DId = output.DID,
                    EId = output.EID,
                    KId = 0,
                };
                provider.UserDefineIndexDataBind(queryBillSelectorIndexDto, output);
            }
            // Detail user-defined data is fetched once for the whole bill and then bound to each
            // detail row in turn.
            var queryBillUserDefineDetailsDto = new TelriDor.Web.BillPublicService.UserDefine.QueryBillUserDefineDetailsDto()
            {
                BillNumberId = output.BillNumberID,
                BillType = output.BillType,
            };
            var getDetails = provider.GetDetailsData(queryBillUserDefineDetailsDto);
            // With no detail rows, nothing is bound, although the fetch above has already run.
            if (details.Count > 0)
            {
                details.ForEach(item =>
                {
                    provider.SetUserDefineDetailsDataBinder(getDetails, item);
                });
            }
            return output;

        }

        /// <summary>
        /// 单据红冲
        /// </summary>
        /// <param name="redWordParamsInput"></param>
        /// <param name="skipconfirm"></param>
        /// <returns></returns>
        public BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false)
        {
            // Reversal is handled entirely by BillAuditRedWord; skipconfirm is passed straight
            // through.
            return new BillAuditRedWord().RedWord(redWordParamsInput, skipconfirm);
        }

        /// <summary>
        /// 数据准备
        /// </summary>
        /// <param name="input"></param>
        private void PrepareData(InComeBillInput input)
        {
            // Order matters here. CaculateMoney sets TotalMoney before AutoCreateComment reads it.
            // CaculateMultAtype runs after CaculateMoney and replaces the TotalInMoney set there.
            // BID alignment comes last.
            DealChecke(input);
            CaculateMoney(input);
            CaculateMultAtype(input);
            OtherPrepare(input);
            // Reads Details[0], so at least one detail row is expected.
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].fullname, input.TotalMoney ?? 0, input.EFullName);
            DealBIDAndDealBID(input);
        }
        /// <summary>
        /// 处理本位币
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private void DealBIDAndDealBID(InComeBillInput input)
        {
            //供应商计算账户账户本位币与内部账户本位币一致
            if (Config.UserConfigSetting.UsedThirdPartyPay == false && input.BID != input.DealBID)
            {
                // Only when third-party pay is off. When it is on, BID and DealBID are left as
                // given and the CheckBIDEqDealBID call decides.
                input.BID = input.DealBID;
            }
        }
        private string AutoCreateComment(string comment, string afullname, decimal TotalMoney, string efullname)
        {
            //自动生成摘要（在单据摘要为空的情况下） XXXXXXXX等收入300元: XXXXXXXX
            if (string.IsNullOrEmpty(comment) && TelriDor.Web.Config.UserConfigSetting.AutoCreateResume)
            {
                // Example: empty comment, AutoCreateResume on, afullname "A", TotalMoney 300m and
                // efullname "E" give "【A】等收入300元：E".
                return string.Format("【{0}】等收入{1}元：{2}", afullname, TotalMoney, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                // A comment the user typed is always kept.
                return comment;
            }
            // An empty or null comment with auto-summary off becomes an empty string.
            return string.Empty;
        }
        private void DealChecke(InComeBillInput input)
        {
            //经手人ID
            if (!string.IsNullOrEmpty(input.makername))
            {
                // FetchCheckeId fills the ID and formatted name through ref parameters, starting
                // from 0 and empty. Both values overwrite the input; with no maker name, Maker is
                // left as it was.
                int mid = 0; string makeformat = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.makername, ref mid, ref makeformat);
                input.Maker = mid; input.makername = makeformat;
            }
        }
        /// <summary>
        /// 金额转换
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private void CaculateMoney(InComeBillInput input)
        {
            //优惠金额
            input.PreferenceMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney ?? 0, input.Rate ?? 0, "0");
            // Amounts are converted from the bill currency to base currency, with nulls treated as
            // 0; Convert.ToDecimal turns a null rate into 0. This TotalInMoney is replaced by
            // CaculateMultAtype later in PrepareData.
            input.TotalInMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NTotalInMoney ?? 0, Convert.ToDecimal(input.Rate), "0");


            // Totals are reset before summing, so running PrepareData again on the same input
            // recomputes them rather than adding to them.
            input.TotalMoney = 0m;
            input.NTotalMoney = 0m;
            foreach (InComeBillInputDetail item in input.Details)
            {
                if (item.Total != null)
                {
                    // Each non-null row amount is rounded with ToTotal before it is summed, so the
                    // header totals equal the sum of the stored row values. Null rows count as 0
                    // and stay null.
                    item.Total = Convert.ToDecimal(item.Total).ToTotal();
                }
                if (item.NTotal != null)
                {
                    item.NTotal = Convert.ToDecimal(item.NTotal).ToTotal();
                }
                input.TotalMoney = input.TotalMoney + (item.Total == null ? 0m : Convert.ToDecimal(item.Total));
                input.NTotalMoney = input.NTotalMoney + (item.NTotal == null ? 0m : Convert.ToDecimal(item.NTotal));
            }
            //期初单据结算状态和结算金额计算
            if (input.IsIni)
            {
                //未结算
                if (input.NCompleteTotal == 0m)
                {
                    // Opening bill with nothing settled: style 0 and state 0. A null
                    // NCompleteTotal fails the == 0m test and goes to the else branch.
                    input.SettleStyle = 0;
                    input.SettleState = 0;

                }
                else
                {
                    //部分结算
                    input.SettleStyle = 1;
                    // Example: NTotalMoney 500 with NCompleteTotal 200 gives state 1, and with 500
                    // gives state 2. A larger or null NCompleteTotal satisfies neither test, so
                    // SettleState keeps its incoming value while SettleStyle is still 1.
                    if (input.NCompleteTotal < input.NTotalMoney)
                    {
                        input.SettleState = 1;
                    }
                    else if (input.NCompleteTotal == input.NTotalMoney)
                    {
                        input.SettleState = 2;
                    }
                }

            }
            //期初单据本币结算金额
            if (input.IsIni)
            {
                // The base-currency settled amount is only computed for opening bills.
                input.CompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, input.NCompleteTotal ?? 0, input.Rate ?? 0, "0");
            }
        }
        /// <summary>
        /// 自动设置其他准备
        /// </summary>
        /// <param name="input"></param>
        private void OtherPrepare(InComeBillInput input)
        {
            //自动报警日
            input.AlertDay = !input.AlertDay.HasValue ? 9999 : input.AlertDay;
        }
        private void CaculateMultAtype(InComeBillInput input)
        {
            //多账户
            if (input.MultAType != null && input.MultAType.Any())
            {
                // ConvertAtype converts each account row and returns their base-currency sum
                // through total, which becomes the bill's TotalInMoney. For example, rows worth
                // 100 and 50 after conversion give 150.
                decimal total = 0m;
                input.MultAType = this.PublicAppCaculator.ConvertAtype(input.MultAType, input.CID ?? 0, input.Rate ?? 0, ref total);
                input.TotalInMoney = total;
            }
            else
            {
                // With no account rows, the header's NTotalInMoney is converted instead, repeating
                // the conversion done in CaculateMoney.
                input.TotalInMoney = PublicAppCaculator.Currency(input.CID ?? 0, (input.NTotalInMoney ?? 0), input.Rate ?? 0, "0");
            }
        }
        /// <summary>
        /// 提交保存
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(InComeBillInput input)
        {
            // Unlike Save and Pass, this path checks only for null input and does not check
            // IsValid.
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = Web.Core.Billings.MsgType.WithError,
                    Message = $@"数据异常：{nameof(InComeBillInput)}"
                });
            }
            // Only a bill already saved, with a positive BillNumberID, can be submitted.
            if (input.BillNumberID <= 0)
            {
                return new BillResultOutput(result: new Web.Core.Billings.BillHandleResult()
                {
                    Type = Web.Core.Billings.MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }

            // Preparation runs here without the value handler or the account-ID check. It changes
            // the input that is mapped below and that Pass may receive later.
            this.PrepareData(input);
            // A separate mapper configuration is built on each call with plain CreateMap,
            // independent of the shared mapper field.
            var auditReasonMapperconfig = new MapperConfiguration((AutoMapper.IMapperConfigurationExpression configExpression) =>
            {
                configExpression.CreateMap<Dtos.InComeBillInput, TelriDor.Web.BillPublicService.Auditing.AuditingReasonParams>();
                configExpression.CreateMap<Dtos.InComeBillInputDetail, TelriDor.Web.BillPublicService.Auditing.AuditingReasonDetailsParams>();
            });
            var billAuditingService = this.IocManager.Resolve<IBillAuditingProvider>();
            var auditReasonParams = auditReasonMapperconfig.CreateMapper().Map<TelriDor.Web.BillPublicService.Auditing.AuditingReasonParams>(input);
            // The user-defined index and detail data are copied onto the mapped parameters by
            // billAppUtils rather than by the mapping above.
            this.billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, auditReasonParams.UserDefineIndex);
            this.billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, auditReasonParams.UserDefineDetail);
            // An Error verdict returns an error saying the bill stayed a draft. Nothing is logged
            // and no audit flow starts.
            var auditingResult = billAuditingService.SaveAuditingVerify(auditReasonParams);
            if (auditingResult.Result(TelriDor.Web.BillPublicService.Auditing.AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = auditReasonParams.BillNumberId,
                    State = Web.Core.Billings.BillHandleState.Error,
                    Type = Web.Core.Billings.MsgType.WithError,
                    Message = $"编号为：{input.BillCode}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{auditingResult.Msg}"
                });
            }
            else
            {
                //记录创建和修改成功Log
                RecordBillOperationLog(
                    input.BillNumberID,
                    (int)input.BillType,
                    input.BillCode,
                    input.BillDate,
                    input.DealBID ?? 0,
                    input.BID ?? 0,
                    input.EID ?? 0,
                    input.DID ?? 0,
                    input.NTotalMoney ?? 0m,
                    BillOperationType.Auditing,
                    true
                );
                // The Auditing step has been logged as successful by this point, before the maker
                // audit runs.
                var billAuditingActionManager = this.IocManager.Resolve<IBillAuditingActionManager>();
                var parameter = new AuditingWayOfMakerParams
                {
                    BillNumberID = input.BillNumberID,
                    BillType = input.BillType,
                    Maker = input.Maker ?? 0
                };
                // Maker comes from the input, set by DealChecke during preparation, or 0 when
                // absent.
                var clientAuditResult
              = billAuditingActionManager.MakerAudit(parameter); //单据生成审核流

                // Automatic posting needs both calls to succeed with status AuditedPass, the bill
                // to be formal (Draft false) and the auto-pass limit setting to be on.
                if (auditingResult.IsSuccess() && clientAuditResult.IsSuccess() && clientAuditResult.IfAudit == Web.Models.Auditing.IfAuditStatus.AuditedPass)
                {
                    //记录创建和修改成功Log
                    RecordBillOperationLog(
                        input.BillNumberID,
                        (int)input.BillType,
                        input.BillCode,
                        input.BillDate,
                        input.DealBID ?? 0,
                        input.BID ?? 0,
                        input.EID ?? 0,
                        input.DID ?? 0,
                        input.NTotalMoney ?? 0m,
                        BillOperationType.AuditedPass,
                        true
                    );
                    if (input.Draft == false //正式单据 
                        && Config.LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS //单据审核通过后自动过账
                        )
                    {
                        // Pass validates the input and runs the value handler and PrepareData
                        // again on the already prepared input. Its result is returned directly, so
                        // the message built below is not used on this path.
                        var handleResult = this.Pass(input);
                        // The AutoPass log entry is written only when posting returns WithOk.
                        if (handleResult.Result.Type == Web.Core.Billings.MsgType.WithOk)
                        {
                            //记录创建和修改成功Log
                            RecordBillOperationLog(
                              input.BillNumberID,
                              (int)input.BillType,
                              input.BillCode,
                              input.BillDate,
                              input.DealBID ?? 0,
                              input.BID ?? 0,
                              input.EID ?? 0,
                              input.DID ?? 0,
                              input.NTotalMoney ?? 0m,
                              BillOperationType.AutoPass,
                              false
                          );
                        }
                        // Status and bill number are set whatever Pass returned, so a failed
                        // auto-post still reports the bill as audited (AuditedPass).
                        handleResult.Result.AuditStatu = Web.Models.Auditing.IfAuditStatus.AuditedPass;
                        handleResult.Result.BillNumberid = input.BillNumberID;
                        return handleResult;
                    }
                }
                // There are three outcomes. If the verify result is NotSet, no audit is needed.
                // Otherwise the message is "submitted" unless the bill is formal and both audit
                // calls succeeded with status AuditedPass, in which case it is "audit completed".
                var tipcontent = !auditingResult.Result(AuditingResult.NotSet) ?
                   input.Draft != false || !auditingResult.IsSuccess() || !clientAuditResult.IsSuccess() || clientAuditResult.IfAudit != Web.Models.Auditing.IfAuditStatus.AuditedPass
                   ? "\n 单据已经提交审核！"
                   : "\n 单据审核完成！" : "\n 单据无需审核！";
                // The verification message is returned as MetaData, and the numeric ID comes from
                // the mapped audit parameters.
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = auditReasonParams.BillNumberId,
                    State = Web.Core.Billings.BillHandleState.Success,
                    Type = Web.Core.Billings.MsgType.WithOk,
                    MetaData = auditingResult.Msg,
                    Message = $@"编号为：{input.BillCode}的单据保存成功！" + tipcontent
                });
            }
        }
    }
}
