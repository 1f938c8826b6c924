/*
 * Saves, posts, loads, audits and red-words cash expense bills by turning request DTOs into domain
 * entities and domain results back into BillResultOutput. Save, Pass and Auditing first run
 * PrepareData, which resolves the maker, recomputes detail and bill totals, splits the amount
 * across the account rows and fills in a default comment. Only then does each one map the input
 * and call the domain service or the auditing providers. LoadBill maps the stored bill and
 * attaches account rows and user-defined data, and LoadAllModifyBill and the all-modify branch of
 * Pass build on it. Auditing can finish by calling Pass on the same input.
 */
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill.Dtos;
using TelriDor.Web.CoreModules.Core.Expense.CashExpenseBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Logger;
using System;
using System.Linq;
using AutoMapper;
using Galbenia.AutoMappers;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.DbConnection;
using Galbenia.Dependency;

namespace TelriDor.Web.CoreModules.Application.Expense.CashExpenseBill
{
    [Castle.Core.Interceptor(typeof(ParameterValidationInterceptor))]
    public class CashExpenseBillAppService : BillBaseAppService, ICashExpenseBillAppService
    {
        /// <summary>
        /// Resolved from IocManager in the constructor rather than injected, and used for saving,
        /// posting and loading.
        /// </summary>
        public ICashExpenseBillDomainService CashExpenseBillDomainService { get; }
        /// <summary>
        /// Supplies maker lookup and currency conversion to the preparation steps.
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }
        /// <summary>
        /// Used only by Auditing, to copy user-defined index and detail data into the auditing
        /// parameters.
        /// </summary>
        private BillAppUtils _appUtils;
        private IDbContextFactory _factory;
        /// <summary>
        /// Maps with a configuration callback on each call, so the attribute maps are set up every
        /// time Save, Pass or LoadBill maps.
        /// </summary>
        private readonly ICreateMapper mapper;
        /// <summary>
        /// Used only to turn a loaded output back into an input for the all-modify path.
        /// </summary>
        private readonly IGalbeniaObjectMapper _mapper;

        /// <summary>
        /// Carries out the whole all-modify operation when Pass receives an input with IsAllModify
        /// set.
        /// </summary>
        protected CashExpenseBillAllModifyProvider _cashExpenseBillAllModifyProvider;

        public CashExpenseBillAppService(IBillAppConfiguration billAppConfig, CashExpenseBillAllModifyProvider cashExpenseBillAllModifyProvider, IGalbeniaObjectMapper objectMapper, TelriDor.ILogger log) : base(billAppConfig)
        {
            CashExpenseBillDomainService = IocManager.Resolve<ICashExpenseBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            mapper = Configuration.Maper;
            _appUtils = new BillAppUtils(log, this.defineManager, billAppConfig.DBFactory, session);
            _mapper = objectMapper;
            _cashExpenseBillAllModifyProvider = cashExpenseBillAllModifyProvider;
        }

        public BillResultOutput Save(CashExpenseBillInput input)
        {
            var result = default(BillResultOutput);
            // An invalid input returns its own validation result, so no handler, preparation or
            // domain call runs.
            if (input.IsValid == false)
            {
                //验证失败
                result = input.AsResult();
                return result;
            }
            try
            {
                // The optional value handler sees the raw input before PrepareData recomputes
                // totals, so any values it sets feed into those totals.
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }
                // Must run before mapping, because the entity takes the recomputed totals, account
                // split and comment from the input.
                PrepareData(input);

                // The attribute maps are built for both the header and the detail input types, so
                // the detail rows are mapped as well as the header.
                CashExpenseBillEntity entity = mapper.Map<CashExpenseBillEntity>(input, (config) =>
                {
                    //反射自定义映射
                    config.CreateAutoAttributeMaps(typeof(CashExpenseBillInput));
                    config.CreateAutoAttributeMaps(typeof(CashExpenseBillDetailInput));
                });

                BillHandleResult resultModel = CashExpenseBillDomainService.Save(entity);

                // A null domain result is logged under the bill code and turned into a generic
                // failure, so callers always get an output.
                if (resultModel != null)
                {
                    result = new BillResultOutput(resultModel);
                }
                else
                {
                    this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
                    result = BillResultOutput.Failed("单据保存失败！");
                }
                return result;
            }
            catch (BillHandleResultException ex)
            {
                // A domain exception carries its own handle result, which is passed back
                // unchanged, so its message and state reach the caller.
                this.Logger.Error(input.BillCode, ex);
                result = new BillResultOutput(ex.HandleResult);
                return result;
            }
            catch (Exception ex)
            {
                // The logger returns an error id, which is added to the message only when it is
                // non-empty.
                var errorlogid = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                result = BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(errorlogid) ? "异常ID：" + errorlogid : string.Empty));
                return result;
            }

        }

        public BillResultOutput Pass(CashExpenseBillInput input)
        {
            var result = default(BillResultOutput);

            if (input.IsValid == false)
            {
                //验证失败
                result = input.AsResult();
                return result;
            }
            try
            {
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }
                PrepareData(input);

                // All-modify bypasses the domain Pass call and hands off to the provider with both
                // the edited input and the stored bill.
                if (input.IsAllModify)
                {
                    // The stored bill is loaded first and mapped back into input form, so the
                    // provider can compare the current database state with the new values.
                    CashExpenseBillOutput billDetail = LoadBill(input.BillNumberID);
                    CashExpenseBillInput assignmentInput = _mapper.Map<CashExpenseBillInput>(billDetail);
                    input.AllModifyInput = assignmentInput;
                    result = _cashExpenseBillAllModifyProvider.AllModify(input);
                    return result;
                }

                CashExpenseBillEntity entity = mapper.Map<CashExpenseBillEntity>(input, (config) =>
                {
                    //反射自定义映射
                    config.CreateAutoAttributeMaps(typeof(CashExpenseBillInput));
                    config.CreateAutoAttributeMaps(typeof(CashExpenseBillDetailInput));
                });

                BillHandleResult resultModel = CashExpenseBillDomainService.Pass(entity);

                if (resultModel != null)
                {
                    result = new BillResultOutput(resultModel);
                }
                else
                {
                    this.Logger.Error("单据过账失败，billcode：" + input.BillCode);
                    result = BillResultOutput.Failed("单据过账失败！");
                }
                return result;
            }
            catch (BillHandleResultException ex)
            {
                this.Logger.Error(input.BillCode, ex);
                result = new BillResultOutput(ex.HandleResult);
                return result;
            }
            catch (Exception ex)
            {
                var errorlogid = this.Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                result = BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(errorlogid) ? "异常ID：" + errorlogid : string.Empty));
                return result;
            }
        }

        /// <summary>
        /// Builds the full view of one bill: the mapped header and details, then the account rows,
        /// then user-defined header data, then user-defined detail data.
        /// </summary>
        public CashExpenseBillOutput LoadBill(long billNumberID)
        {
            CashExpenseBillOutputEntity billEntity = CashExpenseBillDomainService.LoadBill(billNumberID);

            CashExpenseBillOutput output = mapper.Map<CashExpenseBillOutput>(billEntity, (config) =>
            {
                //反射自定义映射
                config.CreateAutoAttributeMaps(typeof(CashExpenseBillOutput));
                config.CreateAutoAttributeMaps(typeof(CashExpenseBillDetailOutput));
            });

            // Holds the same list object as output.Details, so binding each item later changes the
            // returned output in place.
            var dbDetailList = output.Details;

            var userDefineDataProvider = new QueryBillUserDefineDataProvider();

            // The context is opened only for the account and header lookups and is disposed before
            // the detail query.
            using (var context = IocManager.Resolve<IDbContextFactory>().Create())
            {
                //查询多账户表数据
                MultipleAccountQueryParams multipleAccountQueryParams = new MultipleAccountQueryParams()
                {
                    AId = output.AID,
                    BillnumberId = output.BillNumberID,
                    BillType = (int)output.BillType,
                    IfMulAccount = output.IfMulAccount
                };

                // AId, BillnumberId, BillType and IfMulAccount are passed so the service can
                // return the bill's account breakdown.
                output.MultAType = IocManager.Resolve<MultipleAccountAsBillService>().GetAtypeDetails(context, multipleAccountQueryParams);

                //查询自定义数据
                QueryBillSelectorIndexDto billSelector = new QueryBillSelectorIndexDto();//选择器的主体数据
                // BId, DealBId and KId are set to zero and only the bill number, type, DID and EID
                // come from the bill.
                billSelector.BId = 0;
                billSelector.BillNumberId = output.BillNumberID;
                billSelector.BillType = output.BillType;
                billSelector.DealBId = 0;
                billSelector.DId = output.DID;
                billSelector.EId = output.EID;
                billSelector.KId = 0;

                // Binds the user-defined header values directly onto output.
                userDefineDataProvider.UserDefineIndexDataBind(billSelector, output);
            }

            //查询自定义数据
            QueryBillUserDefineDetailsDto queryBillSelectorDetailDto = new QueryBillUserDefineDetailsDto();//选择器从表数据
            queryBillSelectorDetailDto.BillNumberId = output.BillNumberID;
            queryBillSelectorDetailDto.BillType = output.BillType;

            // All user-defined detail data for the bill is fetched in one call and then matched
            // per row by the binder.
            var getDetails = userDefineDataProvider.GetDetailsData(queryBillSelectorDetailDto);

            if (dbDetailList.Count > 0)
            {
                dbDetailList.ForEach(item =>
                {
                    userDefineDataProvider.SetUserDefineDetailsDataBinder(getDetails, item);
                });
            }
            return output;
        }

        /// <summary>
        /// Returns the LoadBill view with each detail row flagged when a shared-fee record lists it
        /// as the source, so all-modify can tell shared rows apart.
        /// </summary>
        public CashExpenseBillOutput LoadAllModifyBill(long billNumberID)
        {
            CashExpenseBillOutput output = LoadBill(billNumberID);
            if (output != null)
            {
                using (var context = IocManager.Resolve<IDbContextFactory>().Create())
                {
                    try
                    {
                        //查询分摊单据明细
                        var sql = @"select frombillid from Bill_SharedFeeBill where frombillnumberid=@billnumberid and frombilltype=@billtype";

                        // Selects the frombillid values from shared-fee rows whose source bill
                        // number and type match this bill.
                        var  shareIds= context.Query<int>(sql, new { billnumberid=output.BillNumberID,billtype=output.BillType});
                        output.Details.ForEach(a =>
                        {
                            // A detail row gets IsShareFee true when its ID appears among those
                            // frombillid values, for example ID 7 with rows for 7 and 9 gives
                            // true.
                            a.IsShareFee = shareIds.Contains(a.ID); ; ;
                        });
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
            return output;
        }

        public BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false)
        {
            // A new BillAuditRedWord is created for each call, and the page parameters and confirm
            // flag are passed to it unchanged.
            BillAuditRedWord curFormBillAuditRedWord = new BillAuditRedWord();
            BillResultOutput output = curFormBillAuditRedWord.RedWord(redWordParamsInput, skipconfirm);
            return output;
        }

        #region 保存单据

        #region 预处理 
        /// <summary>
        /// 预处理 
        /// </summary>
        /// <param name="input"></param>
        private void PrepareData(CashExpenseBillInput input)
        {
            // Resolves the maker first; the order of the next two steps matters because
            // CaculateMultAtype reads the TotalMoney set by CaculateMoney.
            DealChecke(input);
            CaculateMoney(input);
            CaculateMultAtype(input);
            // Reads Details[0], so the input is expected to hold at least one detail row, and the
            // amount used is the freshly recomputed TotalMoney.
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].fullname, input.TotalMoney, input.EFullName);
        }
        #endregion 

        /// <summary>
        /// A non-empty comment is returned unchanged, and an empty one becomes a generated summary
        /// only when AutoCreateResume is on.
        /// </summary>
        private string AutoCreateComment(string comment, string fullname, decimal TotalMoney, string efullname)
        {
            if (string.IsNullOrEmpty(comment))
            {
                if (UserConfigSetting.AutoCreateResume)
                {
                    // With fullname Rent and TotalMoney 120.50, the summary names Rent, states
                    // 120.50 as the amount and adds efullname after the colon.
                    return string.Format("付【{0}】等费用{1}元：{2}", fullname, TotalMoney, efullname);
                }
            }
            else
            {
                return comment;
            }
            // Reached only when the comment is empty and auto-summary is off, so the comment is
            // stored as an empty string, not null.
            return string.Empty;
        }

        private void DealChecke(CashExpenseBillInput input)
        {
            // Only a non-empty makername is resolved, and the lookup then overwrites both Maker
            // and makername through ref.
            if (!string.IsNullOrEmpty(input.makername))
            {
                int CheckeId = 0;
                string realName = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.makername, ref CheckeId, ref realName);
                input.Maker = CheckeId;
                input.makername = realName;
            }
        }
        #region 金额计算

        private void CaculateMoney(CashExpenseBillInput input)
        {
            // Both totals are reset before summing, so running PrepareData again on the same
            // input, as Auditing followed by Pass does, gives the same sums.
            input.TotalMoney = decimal.Zero;

            input.NTotalMoney = decimal.Zero;

            foreach (var item in input.Details)
            {
                // A null amount stays null rather than becoming zero and is counted as zero in the
                // sums below.
                if (item.Total != null)
                {
                    // Each amount is normalised with ToTotal before it is added, so the bill total
                    // equals the sum of the stored detail values, for example 10 and null give
                    // TotalMoney 10.
                    item.Total = (Convert.ToDecimal(item.Total)).ToTotal();
                }
                if (item.NTotal != null)
                {
                    item.NTotal = (Convert.ToDecimal(item.NTotal)).ToTotal();
                }
                //计算本位币合计  
                input.TotalMoney += item.Total != null ? Convert.ToDecimal(item.Total) : decimal.Zero;
                //计算金额合计  
                input.NTotalMoney += item.NTotal != null ? Convert.ToDecimal(item.NTotal) : decimal.Zero;
            }

        }
        #endregion 

        ///计算多账户表金额 
        private void CaculateMultAtype(CashExpenseBillInput input)
        {
            //多账户明细不为空，或单账户不为0
            if (input.MultAType != null || input.AID != 0)
            {
                // Runs when there are account rows or a single account id, converting each row's
                // NTotalInMoney with CID and Rate and then fixing the last row so the rows add up
                // exactly to TotalMoney.
                var multipleAccount = input.MultAType;//原来多账户的数据

                decimal TotalInMoney = decimal.Zero;//本位币合计

                decimal NTotalInMoney = decimal.Zero;//金额合计

                decimal TotalMoney = decimal.Zero;//运算本位币合计

                var i = 0;

                // MultAType may be null when only AID is set; the per-account loop is then
                // skipped.
                if (multipleAccount != null)
                foreach (var item in multipleAccount)
                {
                    // A null CID or Rate is passed as 0, and the converted value replaces whatever
                    // Total the row already had.
                    item.Total = PublicAppCaculator.Currency(input.CID ?? 0, item.NTotalInMoney, input.Rate ?? decimal.Zero, "0");

                    /*计算所有的多账户金额*/
                    //计算金额合计  
                    NTotalInMoney += item.NTotalInMoney != null ? Convert.ToDecimal(item.NTotalInMoney) : decimal.Zero;
                    // The last row is left out of the running sum because its Total is recomputed
                    // below as the remainder.
                    if (i < multipleAccount.Count - 1)
                    {
                        //计算运算本位币合计  
                        TotalMoney += item.Total != null ? Convert.ToDecimal(item.Total) : decimal.Zero;
                    }

                    ++i;
                }
                // The bill-level amount is converted on its own from input.NTotalInMoney rather
                // than summed from the rows.
                TotalInMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NTotalInMoney ?? decimal.Zero, input.Rate ?? decimal.Zero, "0");
                /*保证原来金额和多账户合计一致*/
                if (multipleAccount != null && multipleAccount.Count > 0)
                    multipleAccount[multipleAccount.Count - 1].Total = input.TotalMoney - TotalMoney;

                /*赋值新回去的值*/
                input.MultAType = multipleAccount;
                // With TotalMoney 100 and three rows converting to 33.33 each, the last row
                // becomes 100 minus 66.66, that is 33.34, so the rounded rows still add up to 100.
                input.TotalInMoney = TotalInMoney;

                // When the account amount equals the bill amount, the header's TotalInMoney is set
                // to TotalMoney so the two match exactly without a conversion difference.
                if (input.NTotalInMoney == input.NTotalMoney)
                {
                    input.TotalInMoney = input.TotalMoney;
                }
            }
        }
        #endregion

        /// <summary>
        /// Submits a saved bill for audit, records the operation log and may post the bill at once
        /// when the maker's audit passes.
        /// </summary>
        public BillResultOutput Auditing(CashExpenseBillInput input)
        {
            // A null input or an unsaved bill (BillNumberID zero or below) returns an error result
            // before any preparation or audit call.
            if (input == null)
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "CashExpenseBillInput")
                });

            if (input.BillNumberID <= 0)
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });

            PrepareData(input);

            // A separate AutoMapper configuration is built on each call, mapping the header and
            // detail inputs to the auditing parameter types.
            MapperConfiguration config = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<CashExpenseBillInput, AuditingReasonParams>();
                configExpression.CreateMap<CashExpenseBillDetailInput, AuditingReasonDetailsParams>();
            });

            IMapper mapper = config.CreateMapper();
            // The mapper is not given the user-defined data, so the two binder calls below copy it
            // across.
            AuditingReasonParams auditingParams = mapper.Map<AuditingReasonParams>(input);

            //多类单据的用户自定义Index
            this._appUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, auditingParams.UserDefineIndex);

            //多类单据的用户自定义Details
            this._appUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, auditingParams.UserDefineDetail);

            //1.保存审核理由
            AuditingVerifyResult saveAuditingResult = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(auditingParams);
            // An error while saving the audit reason returns an error saying the bill was kept as
            // a draft, and nothing is logged and no maker audit runs.
            if (saveAuditingResult.Result(AuditingResult.Error))
            {
                var savedraftResult = new BillHandleResult
                {
                    BillNumberid = auditingParams.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, saveAuditingResult.Msg)
                };

                var ResultOutput = new BillResultOutput(savedraftResult);

                return ResultOutput;
            }

            //2.提交审核
            this.RecordBillOperationLog(input.BillNumberID, (int)input.BillType,
                      input.BillCode, input.BillDate,
                      0, 0,
                      input.EID ?? 0, input.DID ?? 0,
                      input.NTotalMoney ?? 0, TelriDor.Web.Logger.BillOperationLog.BillOperationType.Auditing, true);

            // The Auditing log entry has already been written, so it is recorded even if the maker
            // audit below does not pass.
            IBillAuditingActionManager auditActionBll = IocManager.Resolve<IBillAuditingActionManager>();

            MakerAuditResult makerAuditResult = auditActionBll.MakerAudit(new AuditingWayOfMakerParams() { BillNumberID = input.BillNumberID, BillType = input.BillType, Maker = input.Maker ?? 0 });

            // The bill counts as audited only when saving the reason and the maker audit both
            // succeed and the status is AuditedPass.
            if (saveAuditingResult.IsSuccess() && makerAuditResult.IsSuccess() && makerAuditResult.IfAudit == IfAuditStatus.AuditedPass)
            {
                //记录操作日志
                this.RecordBillOperationLog(input.BillNumberID, (int)input.BillType,
                      input.BillCode, input.BillDate,
                      0, 0,
                      input.EID ?? 0, input.DID ?? 0,
                      input.NTotalMoney ?? 0, TelriDor.Web.Logger.BillOperationLog.BillOperationType.AuditedPass, true);

                // A null Draft counts as a draft, so auto-posting needs Draft explicitly false and
                // LIMIT_AUDIT_BILL_AUTO_PASS on.
                if (!(input.Draft ?? true) && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    // Pass validates the input and runs PrepareData again; totals are recomputed
                    // and the comment set earlier is kept.
                    BillResultOutput passResult = this.Pass(input);
                    // The AutoPass entry is logged only when posting succeeds.
                    if (passResult.Result.Type == MsgType.WithOk)
                    {
                        //记录操作日志
                        this.RecordBillOperationLog(input.BillNumberID, (int)input.BillType,
                          input.BillCode, input.BillDate,
                          0, 0,
                          input.EID ?? 0, input.DID ?? 0,
                          input.NTotalMoney ?? 0, TelriDor.Web.Logger.BillOperationLog.BillOperationType.AutoPass, false);
                    }
                    // The audit status and bill number are set on the pass result even when
                    // posting failed, and that result is returned in place of the audit message.
                    passResult.Result.AuditStatu = IfAuditStatus.AuditedPass;
                    passResult.Result.BillNumberid = input.BillNumberID;
                    return passResult;
                }
            }

            // A NotSet reason result means no audit is needed; otherwise a passed, non-draft bill
            // gets a completed note and all others a submitted note.
            string message = saveAuditingResult.Result(AuditingResult.NotSet) ? "\n 单据无需审核！" : (!(input.Draft ?? true) && saveAuditingResult.IsSuccess() && makerAuditResult.IsSuccess() && makerAuditResult.IfAudit == IfAuditStatus.AuditedPass) ? "\n 单据审核完成！" : "\n 单据已经提交审核！";

            // Reached after the reason is saved without error and the bill is not auto-posted, so
            // the result is always reported as success, with the reason message as metadata.
            var result = new BillHandleResult
            {
                BillNumberid = auditingParams.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = saveAuditingResult.Msg,
                Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + message
            };

            var output = new BillResultOutput(result);

            return output;
        }
    }
}
