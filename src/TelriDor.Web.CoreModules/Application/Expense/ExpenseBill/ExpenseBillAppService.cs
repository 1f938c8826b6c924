/*
 * Handles expense bills: it saves them as drafts, posts them, loads them for display or for
 * whole-bill editing, reverses them with a red-word entry, and submits them for audit. Save, Pass
 * and Auditing first run PrepareData, which changes the input in place: it resolves the maker,
 * converts amounts, writes a summary, handles multiple accounts and aligns BID. The input is then
 * checked or mapped to an entity and handed to IExpenseBillDomainService or the audit services.
 * Auditing can end by calling Pass on the same input, so PrepareData runs twice for that input.
 * Failures are logged and returned as BillResultOutput values rather than thrown.
 */
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.PushMessageSDK;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Logger.BillOperationLog;
using Castle.Core;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Transactions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.CoreModules.Application.Expense.ExpenseBill.Dtos;

namespace TelriDor.Web.CoreModules.Application.Expense.ExpenseBill
{
    /// <summary>
    /// Every call on this service goes through the Castle interceptor
    /// ParameterValidationInterceptor.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class ExpenseBillAppService :BillBaseAppService, IExpenseBillAppService
    {
        public IExpenseBillDomainService ExpenseBillDomainService { get; }
        public IPublicAppCaculator PublicAppCaculator { get; }
        /// <summary>
        /// This mapper comes from the base Configuration and is set up per call with attribute
        /// maps. It is used for input-to-entity and entity-to-output mapping.
        /// </summary>
        private readonly ICreateMapper mapper;
        /// <summary>
        /// This injected mapper is used only in Pass, to turn a loaded bill back into an input for
        /// whole-bill modification.
        /// </summary>
        private readonly IGalbeniaObjectMapper _mapper;
        /// <summary>
        /// Auditing uses this to copy user-defined header and detail values into the audit reason
        /// parameters.
        /// </summary>
        protected BillAppUtils billAppUtils;

        protected ExpenseBillAllModifyProvider expenseBillAllModifyProvider;

        /// <summary>
        /// The base constructor runs first, so Logger, defineManager, Configuration and session are
        /// already set when BillAppUtils is built from them.
        /// </summary>
        public ExpenseBillAppService(IBillAppConfiguration billAppConfig, IGalbeniaObjectMapper objectMapper, ExpenseBillAllModifyProvider expenseBillAllModifyProvider) : base(billAppConfig)
        {
            ExpenseBillDomainService = IocManager.Resolve<IExpenseBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            mapper = Configuration.Maper;
            billAppUtils = new BillAppUtils(Logger, base.defineManager, Configuration.DBFactory, session);
            _mapper = objectMapper;
            this.expenseBillAllModifyProvider = expenseBillAllModifyProvider;
        }

        /// <summary>
        /// Saves the bill as a draft. The steps are: validity check, optional value handler,
        /// PrepareData, BID check, mapping, then the domain save.
        /// </summary>
        public BillResultOutput Save(ExpenseBillInput input)
        {
            // An invalid input returns its own result at once, before anything is logged or
            // changed.
            if (!input.IsValid) return input.AsResult();
            try
            {
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }
                // PrepareData runs before the BID check, so the check sees the adjusted BID. For
                // example, with third-party pay off, BID 5 and DealBID 7, BID becomes 7 and the
                // check compares 7 with 7.
                PrepareData(input);
                var btypewithbillserviceconfig = new BtypeWithBillServiceConfiguration(UserConfigSetting.UsedThirdPartyPay);
                var btypewithbillservice = new BtypeWithBillService();
                btypewithbillservice.Initialize(btypewithbillserviceconfig);
                // A null BID or DealBID is passed to the check as 0.
                var result = btypewithbillservice.CheckBIDEqDealBID(input.DealBID ?? 0, input.BID ?? 0);
                if (!result.IsSuccess())
                {
                    return BillResultOutput.Failed(result.Msg);
                }
                // Auto attribute maps are registered for both the header and detail input types so
                // that detail rows map along with the header.
                var entity = mapper.Map<ExpenseBillEntity>(input, ex =>
                {
                    ex.CreateAutoAttributeMaps(typeof(ExpenseBillInput));
                    ex.CreateAutoAttributeMaps(typeof(ExpenseBillInputDetail));
                });
                var operationResult = ExpenseBillDomainService.Save(entity);
                // The domain service signals failure with null; that case is logged with the bill
                // code and returned as a plain failure.
                if (operationResult != null)
                {
                    return new BillResultOutput(operationResult);
                }
                else
                {
                    this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据保存失败！");
                }
            }
            catch (BillHandleResultException ex)
            {
                this.Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Any other exception is logged. If the logger returns an ID, it is appended to
                // the message so users can quote it.
                var logGuid = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据保存失败！" + (string.IsNullOrEmpty(logGuid) ? string.Empty : "异常ID：" + logGuid));
            }
        }

        /// <summary>
        /// Posts the bill. It follows the same preparation and BID check as Save, then either hands
        /// off to whole-bill modification or posts through the domain service.
        /// </summary>
        public BillResultOutput Pass(ExpenseBillInput input)
        {
            if (!input.IsValid) return input.AsResult();
            try
            {
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }
                PrepareData(input);
                var btypewithbillserviceconfig = new BtypeWithBillServiceConfiguration(UserConfigSetting.UsedThirdPartyPay);
                var btypewithbillservice = new BtypeWithBillService();
                btypewithbillservice.Initialize(btypewithbillserviceconfig);
                var result = btypewithbillservice.CheckBIDEqDealBID(input.DealBID ?? 0, input.BID ?? 0);
                if (!result.IsSuccess())
                {
                    return BillResultOutput.Failed(result.Msg);
                }
                if (input.IsAllModify)//如果是整单修改
                {
                    //继续走正常流程，否则过账会调用到草稿保存
                    var bill = LoadBill(input.BillNumberID);
                    var inputDto = this._mapper.Map<ExpenseBillInput>(bill);
                    input.AllModifyInput = inputDto;
                    return this.expenseBillAllModifyProvider.AllModify(input);
                }
                else
                {
                    var entity = mapper.Map<ExpenseBillEntity>(input, ex =>
                    {
                        ex.CreateAutoAttributeMaps(typeof(ExpenseBillInput));
                        ex.CreateAutoAttributeMaps(typeof(ExpenseBillInputDetail));
                    });
                    var operationResult = ExpenseBillDomainService.Pass(entity);
                    if (operationResult != null)
                    {

                        // A push message is sent only when posting succeeded and isallchannel is
                        // set, and only for a positive bill number ID.
                        if (operationResult.Type==MsgType.WithOk && UserConfigSetting.isallchannel)
                        {
                            SendPostMessage send = new SendPostMessage();
                            if (operationResult.BillNumberid > 0)
                                send.QQDSendMessage(Convert.ToInt32(operationResult.BillNumberid), "draft", "post", (int)input.BillType, 1, 0);
                        }
                        return new BillResultOutput(operationResult);
                    }
                    else
                    {
                        this.Logger.Error("单据过账失败，billcode：" + input.BillCode);
                        return BillResultOutput.Failed("单据过账失败！");
                    }
                }
            }
            catch (BillHandleResultException ex)
            {
                this.Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var logGuid = this.Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据过账失败！" + (string.IsNullOrEmpty(logGuid) ? string.Empty : "异常ID：" + logGuid));
            }
        }
        /// <summary>
        /// Maps the domain bill to an output. It then fills user-defined header fields inside a
        /// database context scope and fills user-defined detail fields from one batch of detail
        /// data.
        /// </summary>
        public ExpenseBillOutput LoadBill(long billNumberID)
        {
            var expenseBill = ExpenseBillDomainService.LoadBill(billNumberID);
            var result = mapper.Map<ExpenseBillOutput>(expenseBill, ex =>
            {
                ex.CreateAutoAttributeMaps(typeof(ExpenseBillOutput));
                ex.CreateAutoAttributeMaps(typeof(ExpenseBillDetailOutput));
            });

            // 加载表体数据
            var details = result.Details;
            var userDefineProvider = new QueryBillUserDefineDataProvider();
            //表头、表体自定义项__新版本
            using (IocManager.Resolve<IDbContextFactory>().Create())
            {
                // KId is always 0 here. The other index keys come from the mapped bill header.
                var indexParam = new QueryBillSelectorIndexDto
                {
                    BId = result.BID,
                    BillNumberId = result.BillNumberID,
                    BillType = result.BillType,
                    DealBId = result.DealBID,
                    DId = result.DID,
                    EId = result.EID,
                    KId = 0
                };
                userDefineProvider.UserDefineIndexDataBind(indexParam, result);
            }
            var detailsParam = new QueryBillUserDefineDetailsDto
            {
                BillNumberId = result.BillNumberID,
                BillType = result.BillType
            };
            // Detail user-defined data is fetched once for the whole bill and then bound to each
            // row in turn.
            var getDetails = userDefineProvider.GetDetailsData(detailsParam);
            if (details.Count > 0)
            {
                details.ForEach
                (
                  (item) =>
                  {
                      userDefineProvider.SetUserDefineDetailsDataBinder(getDetails, item);
                  }
               );
            }
            return result;
        }
        /// <summary>
        /// Loads a bill for whole-bill editing and flags each detail row with its settlement and
        /// shared-fee status.
        /// </summary>
        public ExpenseBillOutput LoadAllModifyBill(long billNumberID)
        {
            var bill = LoadBill(billNumberID);
            if (bill != null)
            {
                using (var db = IocManager.Resolve<IDbContextFactory>().Create())
                {
                    try
                    {
                        // Shared-fee rows are found by bill number ID and bill type. For example,
                        // if the query returns {12, 15}, only the detail with ID 15 among IDs 14
                        // and 15 gets IsShareFee true.
                        var sql = "select frombillid from Bill_SharedFeeBill where frombillnumberid=@billnumberid and frombilltype=@billtype";//不用传入billcode，因为billcode可能被修改
                        var shareIds = db.Query<int>(sql, new { billnumberid = bill.BillNumberID, billtype = bill.BillType });
                        bill.Details.ForEach(a =>
                        {
                            // Every row gets the same IsSettle value, true when the header
                            // SettleState is above 0.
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
        /// A new BillAuditRedWord is created for each call and does all the work.
        /// </summary>
        public BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false)
        {
            return new BillAuditRedWord().RedWord(redWordParamsInput, skipconfirm);
        }

        #region private method

        /// <summary>
        /// 本类中判断条件成立之前需完成的准备工作
        /// </summary>
        private void PrepareData(ExpenseBillInput input)
        {
            this.DealChecke(input);
            //金额计算外币->人民币 
            CaculateMoney(input);
            //自动生成单据摘要
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].fullname, input.TotalMoney, input.EFullName);
            //处理多账户金额和币种对应
            CaculateMultAtype(input);
            OtherPrepare(input);
            DealBIDAndDealBID(input);
        }
        /// <summary>
        /// input.BID = input.DealBID;
        /// </summary>
        /// <param name="input"></param>
        private void DealBIDAndDealBID(ExpenseBillInput input)
        {
            // When third-party pay is in use, BID is kept as given; otherwise it is forced to
            // DealBID.
            if (!UserConfigSetting.UsedThirdPartyPay && input.BID != input.DealBID)
            {
                input.BID = input.DealBID;
            }
        }
        /// <summary>
        /// 自动生成单据摘要
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="fullname"></param>
        /// <param name="ntotalinmoney"></param>
        /// <param name="efullname"></param>
        /// <returns></returns>
        private string AutoCreateComment(string comment, string fullname, decimal ntotalinmoney, string efullname)
        {
            // A generated summary looks like 【Rent】等费用120.50元：A for fullname Rent, total 120.50
            // and efullname A. An existing comment is always kept, and a null comment without
            // auto-summary becomes empty.
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("【{0}】等费用{1}元：{2}", fullname, ntotalinmoney, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// 解析制单人
        /// </summary>
        /// <param name="input"></param>
        private void DealChecke(ExpenseBillInput input)
        {
            // Runs only when a maker name is given. An empty name leaves Maker untouched.
            if (!string.IsNullOrEmpty(input.makername))
            {
                // Both start as 0 and empty, so whatever FetchCheckeId leaves in them replaces
                // Maker and makername.
                var empid = 0;
                var makerName = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.makername, ref empid, ref makerName);
                input.Maker = empid;
                input.makername = makerName;
            }
        }
        /// <summary>
        /// 费用金额计算
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMoney(ExpenseBillInput input)
        {
            #region 金额计算方法处理方式优化
            // Null CID, NPreferenceMoney and Rate are passed to the conversion as 0.
            input.PreferenceMoney = PublicAppCaculator.Currency(input.CID ?? 0, (input.NPreferenceMoney ?? 0.00M), (input.Rate ?? 0.00M), "0");

            // Totals are reset before summing so that a second PrepareData run on the same input
            // does not add to the old totals.
            input.TotalMoney = 0.00M;
            input.NTotalMoney = 0.00M;

            decimal tempPrice = 0.00M;
            //表体计算
            foreach (var detail in input.Details)
            {
                if (detail.Total != null)
                {
                    // Each non-null detail amount is rewritten through ToTotal before it is
                    // summed, so the header totals use the same values as the rows.
                    detail.Total = (decimal?)Convert.ToDecimal(detail.Total).ToTotal();
                }
                if (detail.NTotal != null)
                {
                    detail.NTotal = (decimal?)Convert.ToDecimal(detail.NTotal).ToTotal();
                }
                input.TotalMoney += detail.Total != null ? Convert.ToDecimal(detail.Total) : 0.00M;
                tempPrice = detail.NTotal != null ? Convert.ToDecimal(detail.NTotal) : 0.00M;
                // NTotalMoney was just set to 0, so it is not null and the rows add up. For
                // example, NTotal values 10 and null give 10.
                input.NTotalMoney = input.NTotalMoney != null ? (input.NTotalMoney + tempPrice) : null;
            }

            input.TotalInMoney = PublicAppCaculator.Currency(input.CID ?? 0, (input.NTotalInMoney ?? 0.00M), (decimal)(input.Rate ?? 0.00M), "0");
            //初始化单据
            if (input.IsIni)
            {
                if (input.NCompleteTotal == Convert.ToDecimal(0.00M))
                {
                    input.SettleStyle = 0;
                    input.SettleState = 0;
                }
                else
                {
                    input.SettleStyle = 1;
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
            if (input.IsIni)
            {
                input.CompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, (input.NCompleteTotal ?? 0.00M), (input.Rate ?? 0.00M), "0");
            }
            #endregion
        }

        /// <summary>
        /// 处理多账户金额计算
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMultAtype(ExpenseBillInput input)
        {
            // The multi-account path is taken when MultAType is supplied. TotalInMoney then
            // becomes the converted sum returned by ConvertAtype.
            if (input.MultAType != null)
            {
                decimal temAType = 0.00M;
                // ConvertAtype returns the converted account list and writes their combined amount
                // into temAType, which becomes TotalInMoney.
                input.MultAType = PublicAppCaculator.ConvertAtype(input.MultAType, input.CID ?? 0, input.Rate ?? 0.00M, ref temAType);
                input.TotalInMoney = temAType;
            }
            else
            {
                input.TotalInMoney = PublicAppCaculator.Currency(input.CID ?? 0, (input.NTotalInMoney ?? 0.00M), (input.Rate ?? 0.00M), "0");
            }
        }

        /// <summary>
        /// 本次类中，需要一些额外的个性化处理
        /// </summary>
        private void OtherPrepare(ExpenseBillInput input)
        {
            // A missing alert day becomes 9999. A given value is kept.
            input.AlertDay = input.AlertDay == null ? 9999 : input.AlertDay;
        }
        #endregion

        /// <summary>
        /// Submits a saved bill for audit. It stores audit reasons, logs the step, runs the maker's
        /// audit, and may post the bill automatically if the audit passes at once.
        /// </summary>
        public BillResultOutput Auditing(ExpenseBillInput input)
        {
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult() { Type = MsgType.WithError, Message = string.Format("数据异常：{0}", "ExpenseBillInput") });
            }
            // Only a bill that already has a positive BillNumberID can be submitted.
            if (!(input.BillNumberID > 0))
            {
                return new BillResultOutput(new BillHandleResult() { Type = MsgType.WithError, Message = "提交审核的单据必须已经保存" });
            }
            PrepareData(input);
            // A fresh AutoMapper configuration is built on each call to copy the header and detail
            // inputs into the audit reason parameters.
            var mapperconfig = new AutoMapper.MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<ExpenseBillInput, AuditingReasonParams>();
                configExpression.CreateMap<ExpenseBillInputDetail, AuditingReasonDetailsParams>();
            });
            var reasonParams = mapperconfig.CreateMapper().Map<AuditingReasonParams>(input);
            // User-defined header and detail values are copied separately after mapping.
            this.billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, reasonParams.UserDefineIndex);
            this.billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, reasonParams.UserDefineDetail);
            //保存审核原因
            var auditingReasonResult = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(reasonParams);
            // If saving the reasons fails, the method stops before MakerAudit and reports that the
            // bill stays a draft.
            if (auditingReasonResult.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult() { BillNumberid = reasonParams.BillNumberId, State = BillHandleState.Exception, Type = MsgType.WithError, Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, auditingReasonResult.Msg) });
            }
            //记录日志
            this.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0.00M, BillOperationType.Auditing, true);
            //执行提交审核
            var ibillAuditingActionManager = IocManager.Resolve<IBillAuditingActionManager>();
            var makerParams = new AuditingWayOfMakerParams
            {
                BillNumberID = input.BillNumberID,
                BillType = input.BillType,
                Maker = input.Maker ?? 0
            };
            var result = ibillAuditingActionManager.MakerAudit(makerParams);
            if (auditingReasonResult.IsSuccess())
            {
                // Auto-posting happens only when the reasons were saved, the maker audit succeeded
                // with AuditedPass, the bill is not a draft, and the limit setting allows it.
                if (result.IsSuccess() && result.IfAudit == IfAuditStatus.AuditedPass)
                {
                    //记录操作日志
                    this.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0.00M, BillOperationType.AuditedPass, true);
                    if (input.Draft == false && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        // Pass runs PrepareData again on the already prepared input. Totals are
                        // rebuilt from the detail rows, and the summary written in the first run
                        // is kept as an existing comment.
                        var passResult = this.Pass(input);
                        if (passResult.Result.Type == MsgType.WithOk)
                        {
                            this.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0.00M, BillOperationType.AutoPass, false);
                        }
                        // The Pass result is marked AuditedPass with this bill's number whether or
                        // not posting succeeded. The AutoPass log is written only on success.
                        passResult.Result.AuditStatu = IfAuditStatus.AuditedPass;
                        passResult.Result.BillNumberid = input.BillNumberID;
                        return passResult;
                    }
                }
            }
            // NotSet means no audit was needed. A non-draft bill that passed audit gets the
            // completed text. Every other case, including a draft that passed, gets the submitted
            // text.
            var saveString = auditingReasonResult.Result(AuditingResult.NotSet)
                ? "\n 单据无需审核！"
                : input.Draft == false && auditingReasonResult.IsSuccess() && result.IsSuccess() &&
                  result.IfAudit == IfAuditStatus.AuditedPass
                    ? "\n 单据审核完成！"
                    : "\n 单据已经提交审核！";
            // The message from saving the audit reasons is returned as MetaData next to the
            // success message.
            return new BillResultOutput(new BillHandleResult() { BillNumberid = reasonParams.BillNumberId, State = BillHandleState.Success, Type = MsgType.WithOk, MetaData = auditingReasonResult.Msg, Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + saveString });
        }
    }
}
