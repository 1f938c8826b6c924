/*
 * Application service for transfer bills: it loads a bill for display, saves it, posts it, submits
 * it for auditing and reverses a posting. Save and SavePass share one path. PrepareData rewrites
 * the input, the object mapper turns it into an entity, and the domain service runs inside a
 * transaction from dbFactory; exceptions are turned into BillResultOutput results. Auditing first
 * prepares and verifies the input, then may call SavePass itself. Pass runs on a context supplied
 * by the caller. Whole-bill modification and reversal go to the two injected providers.
 */
using System;
using System.Linq;
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.CoreModules.Application.Application.Expense.MoveMoneyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill.Domain;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.Logger.BillOperationLog;
using JalviTec.ORM;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Application.Expense.MoveMoneyBill
{
    /// <summary>
    /// 转款单应用服务实现
    /// </summary>    
    [Castle.Core.Interceptor(typeof(ParameterValidationInterceptor))]
    [Galbenia.Dependency.IocServiceNamedAttribute("MONEY_CHANGE_VCHTYPE")]
    public class MoveMoneyBillAppService : BillBaseAppProvider, IMoveMoneyBillAppService
    {
        #region 成员

        /// <summary>
        /// 领域层服务
        /// </summary>
        public IMoveMoneyBillDomainService _domainService { get; }

        /// <summary>
        /// 业务公用计算类
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// 对象映射
        /// </summary>
        private readonly ICreateMapper mapper;

        /// <summary>
        /// 对象空值处理器
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }

        /// <summary>
        /// 对象映射
        /// </summary>
        private readonly IGalbeniaObjectMapper _mapper;

        /// <summary>
        /// 应用工具类
        /// </summary>
        protected BillAppUtils billAppUtils;

        /// <summary>
        /// 上下文环境工厂
        /// </summary>
        protected IDbContextFactory dbFactory;

        /// <summary>
        /// 转款单红冲过账服务
        /// </summary>
        protected MoveMoneyBillRedWordProvider _moveMoneyBillRedWordProvider;

        /// <summary>
        /// 转款单整单修改服务
        /// </summary>
        protected MoveMoneyBillAllModifyProvider _moveMoneyBillAllModifyProvider;

        #endregion

        #region 构造

        /// <summary>
        /// 业务层构造
        /// </summary>
        /// <param name="billAppConfig"></param>
        /// <param name="objectMapper"></param>
        /// <param name="moneyBillRedWordProvider"></param>
        /// <param name="moveMoneyBillAllModifyProvider"></param>
        public MoveMoneyBillAppService(IBillAppConfiguration billAppConfig, 
                                       IGalbeniaObjectMapper objectMapper,
                                       MoveMoneyBillRedWordProvider moneyBillRedWordProvider,
                                       MoveMoneyBillAllModifyProvider moveMoneyBillAllModifyProvider) : base(billAppConfig)
        {
            // The domain service and calculator come from the container, not the constructor. Two
            // mappers are kept: mapper from the base configuration is used only by LoadBill to
            // build output, and the injected _mapper turns input into entities and loaded output
            // back into input.
            _domainService = IocManager.Resolve<IMoveMoneyBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            this.mapper = base.Configuration.Maper;
            // Built from the base logger, defineManager, the base DB factory and session; Auditing
            // uses it to copy user-defined index and detail data into the verification parameters.
            billAppUtils = new BillAppUtils(base.Logger, defineManager, base.Configuration.DBFactory, session);
            this._mapper = objectMapper;
            // Save and SavePass open their transactions from this factory, while LoadBill creates
            // its context from a factory resolved from the container.
            this.dbFactory = billAppConfig.DBFactory;
            this._moveMoneyBillRedWordProvider = moneyBillRedWordProvider;
            this._moveMoneyBillAllModifyProvider = moveMoneyBillAllModifyProvider;
        }

        #endregion

        //加载转款单
        public MoveMoneyBillOutput LoadBill(long billNumberID)
        {
            // The domain entity is mapped to output with a per-call configuration that adds the
            // detail-row map, so Details rows convert from MoveMoneyBillDetailOutputEntity.
            var entity = _domainService.LoadBill(billNumberID);
            var dto = mapper.Map<MoveMoneyBillOutput>(entity, (configExpression) =>{
                configExpression.CreateMap<MoveMoneyBillDetailOutputEntity, MoveMoneyBillDetailOutput>();
            });
            var detailTable = dto.Details;
            var userDefineProvider = new QueryBillUserDefineDataProvider();
            // Index-level user-defined fields are bound onto the dto while a context from the
            // container's factory is open; the query is keyed by the bill's own IDs.
            using (var context = IocManager.Resolve<IDbContextFactory>().Create())
            {
                var queryInput = new QueryBillSelectorIndexDto();
                queryInput.BId = dto.BID;
                queryInput.BillNumberId = dto.BillNumberID;
                queryInput.BillType = dto.BillType;
                queryInput.DealBId = dto.DealBID;
                queryInput.DId = dto.DID;
                queryInput.EId = dto.EID;
                // KId is always sent as zero; the other keys are copied from the loaded dto.
                queryInput.KId = 0;
                userDefineProvider.UserDefineIndexDataBind(queryInput, dto);
            }
            var queryDetailsInput = new QueryBillUserDefineDetailsDto()
            {
                BillNumberId = dto.BillNumberID,
                BillType = dto.BillType
            };
            // Detail user-defined data is fetched once for the bill number and type, then shared
            // by the inbound and outbound rows below.
            var getDetails = userDefineProvider.GetDetailsData(queryDetailsInput);

            // Details rows are stamped as the inbound side (InOrOut 0) and outdetails rows as the
            // outbound side (1), and the same side value is passed to the binder with each row; an
            // empty list is simply skipped.
            if (detailTable.Count > 0)
            {
                detailTable.ForEach((item) =>
                {
                    item.InOrOut = 0;
                    userDefineProvider.SetUserDefineDetailsDataBinder(getDetails, item, 0);
                });
            }
            if (dto.outdetails.Count > 0)
            {
                dto.outdetails.ForEach((item) =>
                {
                    item.InOrOut = 1;
                    userDefineProvider.SetUserDefineDetailsDataBinder(getDetails, item, 1);
                });
            }
            return dto;

        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(MoveMoneyBillInput input)
        {
            // The session's EID is read first and becomes the operator inside DomainEntityContext.
            int eid = SessionManager.EID;
            // Invalid input returns its own validation result before any handler, preparation or
            // database work runs.
            if (!input.IsValid)
            {
                return input.AsResult();
            }
            try
            {
                // ValueHandler is a settable property; when it is unset, null-member handling is
                // skipped and the input goes on as received.
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }

                // PrepareData has to run before mapping because it rewrites totals, flags,
                // account, maker and comment on the input, and the entity is copied from those
                // values.
                PrepareData(input);
                var entity = _mapper.Map<MoveMoneyBillEntity>(input);

                using (var context = dbFactory.Create())
                {
                    // Commit happens before the result is inspected, so a null result from the
                    // domain service is logged and returned as a plain failure.
                    context.BeginTransaction();
                    try
                    {
                        var dbContext = new DomainEntityContext<MoveMoneyBillEntity>(context, entity, eid);
                        var result = _domainService.Save(dbContext);

                        context.Commit();
                        if (result != null)
                        {
                            return new BillResultOutput(result);
                        }
                        base.Logger.Error("单据保存失败，billcode：" + input.BillCode);
                        return BillResultOutput.Failed("单据保存失败！");
                    }
                    catch (BillHandleResultException ex)
                    {
                        // Any exception inside the transaction rolls it back and is rethrown, so
                        // the outer handlers below build the returned result.
                        context.Rollback();
                        throw ex;
                    }
                    catch (Exception ex)
                    {
                        context.Rollback();
                        throw ex;
                    }
                }
            }
            catch (BillHandleResultException ex)
            {
                // A BillHandleResultException already carries a handle result, and that result is
                // returned unchanged.
                base.Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // The logger returns an exception ID that is appended when it is not empty; an ID
                // of "A1" gives "单据保存失败！异常ID：A1", and an empty ID leaves just "单据保存失败！".
                string exID = base.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Failed("单据保存失败！" + ((!string.IsNullOrEmpty(exID) ? "异常ID：" + exID : string.Empty)));
            }
        }

        /// <summary>
        /// 单据过账
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public BillResultOutput SavePass<TDto>(TDto obj) where TDto : BillInputDto
        {
            int eid = SessionManager.EID;
            // The generic argument is cast to MoveMoneyBillInput, and everything below works on
            // this typed reference.
            var clone = obj as MoveMoneyBillInput;

            if (!clone.IsValid)
            {
                return clone.AsResult();
            }

            try
            {
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(clone);
                }

                PrepareData(clone);

                // This runs after PrepareData, which has already set BID to DealBID when
                // third-party pay is off. Null IDs are compared as 0, and a failed check returns
                // its message before any database work.
                var btypeConfig = new BtypeWithBillServiceConfiguration(UserConfigSetting.UsedThirdPartyPay);
                var btype = new BtypeWithBillService();
                btype.Initialize(btypeConfig);
                var checkBidResult = btype.CheckBIDEqDealBID(clone.DealBID ?? 0, clone.BID ?? 0);
                if (!checkBidResult.IsSuccess()) { return BillResultOutput.Failed(checkBidResult.Msg); }

                // 整单修改特殊处理
                if (clone.IsAllModify)
                {
                    //整单修改时，AllModifyInput必须有值，否则单据无法修改
                    var loadmodel = this.LoadBill(clone.BillNumberID);
                    // For whole-bill modification the stored bill is reloaded through LoadBill and
                    // mapped back to input form as AllModifyInput, with eid as the modifying
                    // operator. The provider then takes over, and no transaction is opened here.
                    var input = _mapper.Map<MoveMoneyBillInput>(loadmodel);
                    clone.AllModifyInput = input;
                    clone.AllModifyEID = eid;
                    return _moveMoneyBillAllModifyProvider.AllModify(clone);
                }

                // Normal posting path: the prepared input is mapped to an entity and passed to the
                // domain service's SavePass inside its own transaction.
                var entity = _mapper.Map<MoveMoneyBillEntity>(clone);
                using (var context = dbFactory.Create())
                {
                    context.BeginTransaction();
                    try
                    {
                        var dbContext = new DomainEntityContext<MoveMoneyBillEntity>(context, entity, eid);
                        var result = _domainService.SavePass(dbContext);
                        // Commit comes before the push message below, so a later send failure
                        // cannot undo the posting.
                        context.Commit();
                        if (result != null)
                        {
                            // A message is pushed only when the result is OK and the isallchannel
                            // setting is on. Send errors are logged and swallowed, so the posted
                            // result is still returned.
                            if (result.Type == MsgType.WithOk)
                            {
                                if (UserConfigSetting.isallchannel)
                                {
                                    try
                                    {
                                        PushMessageSDK.SendPostMessage sdk = new PushMessageSDK.SendPostMessage();
                                        // Only positive bill numbers are sent. Convert.ToInt32
                                        // throws OverflowException for values above int.MaxValue,
                                        // and the send catch below logs it.
                                        if (result.BillNumberid > 0)
                                        {
                                            sdk.QQDSendMessage(Convert.ToInt32(result.BillNumberid), "draft", "post", (int)clone.BillType, 1, 0);
                                        }
                                    }
                                    catch (Exception sendEx)
                                    {
                                        base.Logger.Error("过账消息发送异常，billcode：" + clone.BillCode, sendEx);
                                    }
                                }

                            }
                            return new BillResultOutput(result);
                        }
                        base.Logger.Error("单据过账失败，billcode：" + clone.BillCode);
                        return BillResultOutput.Failed("单据过账失败！");
                    }
                    catch (BillHandleResultException ex)
                    {
                        context.Rollback();
                        throw ex;
                    }
                    catch (Exception ex)
                    {
                        context.Rollback();
                        throw ex;
                    }
                }
            }
            catch (BillHandleResultException ex)
            {
                base.Logger.Error(clone.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                string exID = base.Logger.Error("单据过账异常，billcode：" + clone.BillCode, ex);
                // Unlike Save, unexpected exceptions here produce an Exception-type result rather
                // than Failed.
                return BillResultOutput.Exception("单据过账失败！" + ((!string.IsNullOrEmpty(exID) ? "异常ID：" + exID : string.Empty)));
            }
        }

        /// <summary>
        /// 单据过账
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public BillResultOutput Pass(IDbContext dbContext, ApiPassBillInput obj)
        {
            try
            {
                // Pass builds an entity holding only the bill number and type, runs on the
                // caller's context with Poster as operator, and leaves transaction begin and
                // commit to the caller; exceptions become results, with the exception's message
                // appended.
                var inputDto = new MoveMoneyBillEntity() { BillNumberID = obj.BillNumberID, BillType = obj.BillType };
                var dbEntityContext = new DomainEntityContext<MoveMoneyBillEntity>(dbContext, inputDto, obj.Poster);
                var result = _domainService.Pass(dbEntityContext);
                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                return BillResultOutput.Failed("单据过账失败！");
            }
            catch (BillHandleResultException ex)
            {
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                return BillResultOutput.Exception("单据过账失败！" + ex.Message);
            }
        }

        /// <summary>
        /// 准备数据
        /// </summary>
        /// <param name="input"></param>
        private void PrepareData(MoveMoneyBillInput input)
        {
            // Details are the inbound rows: their fees are cleared and they are stamped 0.
            // OutDetails are the outbound rows, stamped 1, and the header's in-money totals are
            // their sums; out rows of 300 and 200 give TotalInMoney 500.
            input.Details.ForEach(detail =>
            {
                detail.InOrOut = 0;
                detail.FeeRate = 0;
                detail.FeeTotalInMoney = 0;
                detail.NFeeTotalInMoney = 0;
            });

            input.OutDetails.ForEach(detail => { detail.InOrOut = 1; });
            input.NTotalInMoney = input.OutDetails.Sum(a => a.NTotalInMoney);
            input.TotalInMoney = input.OutDetails.Sum(a => a.TotalInMoney);

            // Several outbound rows mark the bill multi-account with AID -9999. Exactly one row
            // clears the flag and takes that row's AID, which must be set, since .Value on a null
            // throws.
            input.IfMulAccount = true;
            input.AID = -9999;

            if (input.OutDetails.Count == 1)
            {
                input.IfMulAccount = false;
                input.AID = input.OutDetails[0].AID.Value;
            }
            // Order matters: CaculateMoney sets TotalMoney before AutoCreateComment reads it, and
            // CaculateMultAtype may then change the last outbound row and TotalInMoney. Both row
            // lists need at least one row for the comment call.
            DealChecke(input);
            CaculateMoney(input);
            input.Comment = AutoCreateComment(input.Comment, input.OutDetails.FirstOrDefault().fullname, input.Details.FirstOrDefault().fullname, input.TotalMoney, input.EFullName);
            CaculateMultAtype(input);
            OtherPrepare(input);
            DealBIDAndDealBID(input);
        }

        /// <summary>
        /// 处理转出和转入银行账号不相等时的情况
        /// </summary>
        /// <param name="input"></param>
        private void DealBIDAndDealBID(MoveMoneyBillInput input)
        {
            //不启用第三方通不需处理
            //两个客商ID相等时不处理
            if ( (!UserConfigSetting.UsedThirdPartyPay) && (input.BID!=input.DealBID))
            {
                // With third-party pay off, BID is overwritten with DealBID; with it on, the two
                // stay as entered.
                input.BID = input.DealBID;
            }
        }

        /// <summary>
        /// 处理摘要
        /// </summary>
        private string AutoCreateComment(string comment, string fullname, string firstfullname, decimal ntotalinmoney, string efullname)
        {
            //配置“摘要默认规则”中把“自动生成摘要”启用（个人中心-配置），在付款单、转款单、收款单等的【摘要】栏目里则会自动填入自动生成摘要...
            //付款单、转款单、收款单、代压资金调用公用说明格式：为【收款单/转账单/付款单/收入款项】收入/转账/付款操作说明第X行，再自动拼接摘要说明内容
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                // The amount shown is whatever the caller passes, which is TotalMoney. Out-row
                // name "A", in-row name "B", 100 and "E" give "【A】转款到【B】等共100元：E". A non-empty
                // existing comment always wins, and an empty one stays empty when AutoCreateResume
                // is off.
                return $"【{fullname}】转款到【{firstfullname}】等共{ntotalinmoney}元：{efullname}";
            }
            else if (!string.IsNullOrEmpty(comment))//New+Copy
            {
                return comment;
            }
            else
            {
                return string.Empty; //new
            }
        }

        /// <summary>
        /// 处理转款单经手人
        /// </summary>
        /// <param name="input"></param>
        private void DealChecke(MoveMoneyBillInput input)
        {
            // The maker name is resolved through the calculator. Maker and makername receive
            // whatever id and name come back, starting from 0 and an empty string. An empty name
            // leaves both untouched.
            if (!string.IsNullOrEmpty(input.makername))
            {
                int id = 0;
                string truename = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.makername, ref id, ref truename);
                input.Maker = id;
                input.makername = truename;
            }
        }

        /// <summary>
        /// 计算处理金额相关字段
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMoney(MoveMoneyBillInput input)
        {
            // Fees are summed from the outbound rows only, since inbound fees were cleared in
            // PrepareData. PreferenceMoney is converted from NPreferenceMoney using CID and Rate,
            // with null values taken as 0.
            input.TotalFee = input.OutDetails.Sum((a) => a.FeeTotalInMoney);
            input.NTotalFee = input.OutDetails.Sum((a) => a.NFeeTotalInMoney);
            input.PreferenceMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney ?? 0, input.Rate ?? 0, "0");
            input.TotalMoney = 0;
            input.NTotalMoney = 0;
            // Each inbound row's Total and NTotal are rounded with ToTotal and written back before
            // summing, so the header totals are sums of rounded values.
            foreach (var detail in input.Details)
            {
                detail.Total = Convert.ToDecimal(detail.Total).ToTotal();
                detail.NTotal = Convert.ToDecimal(detail.NTotal).ToTotal();
                input.TotalMoney += Convert.ToDecimal(detail.Total);
                input.NTotalMoney += Convert.ToDecimal(detail.NTotal);
            }
            // For initial bills, a zero NCompleteTotal means style 0 and state 0. Otherwise style
            // is 1, state is 1 when partly complete (40 of 100) and 2 when equal (100 of 100); a
            // larger value, or a null one, leaves the state unchanged.
            if (input.IsIni)
            {
                if (input.NCompleteTotal == 0m)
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
                // CompleteTotal is converted from NCompleteTotal with the same currency call, with
                // null taken as 0.
                decimal nCompleteTotal = input.NCompleteTotal ?? 0;
                input.CompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, nCompleteTotal, input.Rate ?? 0, "0");
            }
        }

        /// <summary>
        /// 计算多种结算方式 - 计算第一条从表的金额
        /// </summary>
        /// <param name="input"></param> 
        private void CaculateMultAtype(MoveMoneyBillInput input)
        {
            // Balancing keeps inbound totals plus outbound fees equal to outbound money. Outbound
            // rows of 60 and 40, an inbound total of 99 and no fees give a difference of 1, so the
            // last row becomes 39 and TotalInMoney 99. Last() needs at least one outbound row.
            if (input.Details.Sum(a => a.Total) + input.OutDetails.Sum(a => a.FeeTotalInMoney) != input.OutDetails.Sum(a => a.TotalInMoney))
            {
                var differenceAmount = input.OutDetails.Sum(a => a.TotalInMoney) - input.Details.Sum(a => a.Total) - input.OutDetails.Sum(a => a.FeeTotalInMoney);
                input.OutDetails.Last().TotalInMoney -= differenceAmount;
                input.TotalInMoney = input.OutDetails.Sum(a => a.TotalInMoney);
            }
        }

        /// <summary>
        /// 其它准备数据
        /// </summary>
        /// <param name="input"></param>
        private void OtherPrepare(MoveMoneyBillInput input)
        {
            // A missing AlertDay is filled with 9999; any given value is kept.
            input.AlertDay = !input.AlertDay.HasValue ? 9999 : input.AlertDay;
        }

        /// <summary>
        /// 单据保存并提交审核或审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(MoveMoneyBillInput input)
        {
            // A null input, or a bill that has not been saved yet (BillNumberID of 0 or less), is
            // rejected with an error result before any preparation.
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = $"数据异常：{nameof(MoveMoneyBillInput)}",
                });
            }
            if (input.BillNumberID <= 0)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = $"提交审核的单据必须已经保存"
                });
            }

            // The input is prepared the same way as for saving, then copied into
            // AuditingReasonParams through a throwaway AutoMapper configuration covering the
            // header and detail types.
            PrepareData(input);
            var config = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<MoveMoneyBillInput, AuditingReasonParams>();
                configExpression.CreateMap<MoveMoneyBillInputDetail, AuditingReasonDetailsParams>();
            });
            var veriParam = config.CreateMapper().Map<AuditingReasonParams>(input);
            //userdefine
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, veriParam.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, veriParam.UserDefineDetail);
            //审核原因
            var result = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(veriParam);
            if (result.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = veriParam.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = $"编号为：{input.BillCode}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{result.Msg}"
                });
            }

            //记录操作日志
            RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.Auditing, true);

            //审核方式和审核
            var auditing = IocManager.Resolve<IBillAuditingActionManager>();
            // Maker-level audit runs for the bill with the maker ID, null taken as 0; its IfAudit
            // status decides below whether the audit is finished.
            var resultMaker = auditing.MakerAudit(new AuditingWayOfMakerParams() { BillNumberID = input.BillNumberID, BillType = input.BillType, Maker = input.Maker ?? 0 });

            // Auto-posting needs a successful verification, a successful maker audit ending in
            // EndPassed, a non-draft bill and the LIMIT_AUDIT_BILL_AUTO_PASS setting; otherwise
            // only a message result is built.
            if (result.IsSuccess() && resultMaker.IsSuccess() && resultMaker.IfAudit == IfAuditStatus.EndPassed)
            {
                //单据审核完成时，记入日志：
                //审核人xxxxx审核完成，转账单“xxxxx”审核完成。
                RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.AuditedPass, true);
                //开启单据审核后自动过账功能
                if ((input.Draft != true) && TelriDor.Web.Config.LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    // SavePass runs its own validation, value handling and PrepareData on this
                    // same input object, then opens its own transaction.
                    var resultSavePass = SavePass(input);
                    if (resultSavePass.Result.Type == MsgType.WithOk)
                    {
                        //审核人xxxxx审核完成，转账单“xxxxx”审核完成。
                        RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.Pass, false);
                    }
                    // The audit status and bill number are set on the pass result whether or not
                    // the pass succeeded; only the Pass log entry depends on success.
                    resultSavePass.Result.AuditStatu = IfAuditStatus.EndPassed;
                    resultSavePass.Result.BillNumberid = input.BillNumberID;
                    return resultSavePass;
                }
            }

            // NotSet gives "无需审核". A draft, a failed verification or an unfinished maker audit
            // gives "已经提交审核". Anything else, such as a completed audit with auto-pass off, gives
            // "审核完成".
            var otherMsg = result.Result(AuditingResult.NotSet) ? $"\n 单据无需审核！" : ((input.Draft == true || !result.IsSuccess() || !(resultMaker.IsSuccess() && resultMaker.IfAudit == IfAuditStatus.EndPassed)) ? "\n 单据已经提交审核！" : "\n 单据审核完成！");
            return new BillResultOutput(new BillHandleResult()
            {
                BillNumberid = veriParam.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = result.Msg,
                Message = $"编号为：{input.BillCode}的单据保存成功！{otherMsg}"
            });
        }

        /// <summary>
        /// 红冲过账
        /// </summary>
        /// <param name="redWordPageParams"></param>
        /// <param name="dbContext"></param>
        /// <returns></returns>
        public BillResultOutput RedWord(RedWordPageParams redWordPageParams, IDbContext dbContext = null)
        {
            // Reversal is handled entirely by the red-word provider; the optional context, null by
            // default, is passed on as given.
            return _moveMoneyBillRedWordProvider.RedWordCore(redWordPageParams, dbContext);
        }

        //整单修改，加载转款单
        public MoveMoneyBillOutput LoadAllModifyBill(long billNumberID)
        {
            // Whole-bill modification loads the same view as LoadBill; SavePass's whole-modify
            // path reloads through LoadBill as well.
            var output = LoadBill(billNumberID);
            return output;
        }
    }
}
