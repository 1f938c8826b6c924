/*
 * Handles a bill that adjusts stock cost prices. Save and Pass share one pipeline: check
 * input.IsValid, run the optional ValueHandler, run PrepareData, map the input to
 * AdPriceBillEntity, and call the domain service. Failures in that pipeline come back as a
 * BillResultOutput and are not thrown. LoadBill maps a stored entity back to AdPriceBillOutput,
 * then adds user-defined header and detail data and serial columns. Auditing runs PrepareData
 * itself, checks the bill with the auditing provider, writes operation logs and runs the maker
 * audit. When the audit passes, the bill is not a draft and the auto-pass limit is on, it calls
 * Pass.
 */
using Castle.Core;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Expense.AdPriceBill.Dtos;
using TelriDor.Web.CoreModules.Core.Expense.AdPriceBill.Domain;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using Galbenia.Dependency;
using Galbenia;
using Galbenia.AutoMappers;
using System;
using System.Linq;
using AutoMapper;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Application.Expense.AdPriceBill
{
    /// <summary>
    /// 单据类AppService，继承自BillBaseAppService
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class AdPriceBillAppService : BillBaseAppService, IAdPriceBillAppService
    {
         /// <summary>
         /// Built in the constructor from the base Logger, defineManager, DB factory and session.
         /// Auditing uses it to copy user-defined header and detail values onto the audit
         /// parameters.
         /// </summary>
         protected BillAppUtils billAppUtils;

        /// <summary>
        /// Shared mapper that Save, Pass and LoadBill configure on each call. Auditing declares a
        /// local mapper of the same name instead.
        /// </summary>
        private readonly ICreateMapper mapper;

        public IAdPriceBillDomainService AdPriceBillDomainService { get; }

        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// The domain service and calculator come from IocManager when the service is built, so
        /// every later call uses these same instances.
        /// </summary>
        public AdPriceBillAppService(IBillAppConfiguration billAppConfig)
            : base(billAppConfig)
        {
            this.AdPriceBillDomainService = IocManager.Resolve<IAdPriceBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            mapper = Configuration.Maper;

            billAppUtils = new BillAppUtils(Logger, defineManager, Configuration.DBFactory, session);
        }

        /// <summary>
        /// A null domain result gives a Failed output. A BillHandleResultException gives back its
        /// own HandleResult. Any other exception gives an Exception output.
        /// </summary>
        public BillResultOutput Save(AdPriceBillInput input)
        {
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                if (this.ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }
                // This must run before mapping, because it writes Maker, the totals and Comment
                // onto the input that the mapper copies into the entity.
                PrepareData(input);
                // Attribute maps are registered for both the header and the detail input types, so
                // the Details list is mapped along with the header.
                var adpricebill = this.mapper.Map<AdPriceBillEntity>(input, expression =>
                {
                    expression.CreateAutoAttributeMaps(typeof(AdPriceBillInput));
                    expression.CreateAutoAttributeMaps(typeof(AdPriceBillInputDetail));
                }
                );
               
                var result = AdPriceBillDomainService.Save(adpricebill);
                if (result != null)
                {
                    return new BillResultOutput(result);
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
                // Logger.Error returns a string that is used as the exception ID. It is added to
                // the message only when it is not empty.
                var exMsg = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(exMsg) ? "异常ID：" + exMsg : string.Empty));
            }
        }

        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Pass(AdPriceBillInput input)
        {
            // Same steps and error handling as Save, but it calls the domain Pass and uses the
            // posting messages. Auditing calls this method and reads aid.Result.Type to decide
            // whether to log AutoPass.
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                if (this.ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }
                PrepareData(input);
                var adpricebill = this.mapper.Map<AdPriceBillEntity>(input, expression =>
                {
                    expression.CreateAutoAttributeMaps(typeof(AdPriceBillInput));
                    expression.CreateAutoAttributeMaps(typeof(AdPriceBillInputDetail));
                }
                );
                var result = AdPriceBillDomainService.Pass(adpricebill);
                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                else
                {
                    this.Logger.Error("单据过账失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据过账失败！");
                }

            }
            catch (BillHandleResultException ex)
            {
                this.Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var exMsg = this.Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(exMsg) ? "异常ID：" + exMsg : string.Empty));
            }
        }

        /// <summary>
        /// Loads by ID and maps the result to the output DTO. It then binds user-defined header
        /// data, fetches user-defined detail data and serial columns once for the whole bill, and
        /// applies both to each detail row.
        /// </summary>
        public AdPriceBillOutput LoadBill(long billNumberID)
        {
            var output = this.AdPriceBillDomainService.LoadBill(billNumberID);
            var outputDto = this.mapper.Map<AdPriceBillOutput>(output, expression =>
            {
                expression.CreateAutoAttributeMaps(typeof(AdPriceBillOutput));
                expression.CreateAutoAttributeMaps(typeof(AdPriceBillDetailOutput));
            }
            );
            var detailList = outputDto.Details;

            var userDefineProvider = new QueryBillUserDefineDataProvider();

            // A database context from IDbContextFactory is opened and disposed around the header
            // binding only. BId, DealBId and KId in the index are set to 0.
            using (var con = IocManager.Resolve<IDbContextFactory>().Create())
            {
                var inIndex = new QueryBillSelectorIndexDto()
                {
                    BId = 0,
                    BillNumberId = outputDto.BillNumberID,
                    BillType = outputDto.BillType,
                    DealBId = 0,
                    DId = outputDto.DID,
                    EId = outputDto.EID,
                    KId = 0
                };

                userDefineProvider.UserDefineIndexDataBind(inIndex, outputDto);
            }

            var inDetail = new QueryBillUserDefineDetailsDto()
            {
                BillNumberId = outputDto.BillNumberID,
                BillType = outputDto.BillType
            };
            var getDetails = userDefineProvider.GetDetailsData(inDetail);

            var serPro = new SerialProvider();
            // The serial provider takes the bill number as a string.
            var serialList = serPro.GetSerialColumns(new SerialProvider_InParams() { BillNumberId = outputDto.BillNumberID.ToString(), billtype = outputDto.BillType });

            if (detailList.Count > 0)
            {
                // Each detail row gets its user-defined detail values and serial columns. The
                // third argument to SetSerialColumns is always 0 here.
                detailList.ForEach(item =>
                {
                    userDefineProvider.SetUserDefineDetailsDataBinder(getDetails, item);
                    serPro.SetSerialColumns(serialList, item, 0);
                });
            }

            return outputDto;
        }

        /// <summary>
        /// The order is: resolve the maker, then round and total the details, then fill the
        /// comment. Details[0] needs at least one detail row. An empty list throws, which Save and
        /// Pass catch as an Exception result but Auditing does not catch.
        /// </summary>
        private void PrepareData(AdPriceBillInput input)
        {
            DealChecke(input);
            CaculateMoney(input);
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].FullName,input.EFullName);
        }

        /// <summary>
        /// 是否需要自动创建说明
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="FullName"></param>
        /// <returns></returns>
        private string AutoCreateComment(string comment, string FullName,string efullname)
        {
            // A non-empty comment is kept as it is. An empty or null comment becomes generated
            // text only when AutoCreateResume is on; otherwise it becomes string.Empty. For
            // example, FullName "A" and efullname "B" give " 部分调整【A】等的成本价：B", with a leading
            // space.
            if(string.IsNullOrEmpty(comment)&& UserConfigSetting.AutoCreateResume)
            {
               return  string.Format(" 部分调整【{0}】等的成本价：{1}", FullName, efullname);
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

        private void DealChecke(AdPriceBillInput input)
        {
            // Runs only when a maker name was sent. FetchCheckeId fills the ID and name by ref,
            // starting from 0 and string.Empty, and both results overwrite the input.
            if (!string.IsNullOrEmpty(input.makername))
            {
                var makerId = 0;
                var makername = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.makername, ref makerId, ref makername);
                input.Maker = makerId;
                input.makername = makername;
            }
        }

        /// <summary>
        /// Resets the three totals to 0. It then rounds each detail's Qty with ToQty and
        /// ChangeTotal with ToTotal before adding them, and counts null values as 0. TotalMoney and
        /// NTotalMoney always get the same sum. For example, details (Qty 2, ChangeTotal 10) and
        /// (Qty 3, ChangeTotal null) give TotalQty 5 and both money totals 10, if rounding leaves
        /// those values unchanged.
        /// </summary>
        private void CaculateMoney(AdPriceBillInput input)
        {
            input.TotalQty = 0m;
            input.TotalMoney = 0m;
            input.NTotalMoney = 0m;
            foreach (var item in input.Details)
            {
                if (item.Qty.HasValue)
                {
                    item.Qty = Convert.ToDecimal(item.Qty).ToQty();
                }

                if (item.ChangeTotal != null)
                {
                    item.ChangeTotal = Convert.ToDecimal(item.ChangeTotal).ToTotal();
                }

                //合计数量
                input.TotalQty = input.TotalQty + (item.Qty.HasValue ? Convert.ToDecimal(item.Qty) : 0);

                //合计金额
                input.TotalMoney = input.TotalMoney + (item.ChangeTotal.HasValue ? Convert.ToDecimal(item.ChangeTotal) : 0);

                //非合计金额
                input.NTotalMoney = input.NTotalMoney + (item.ChangeTotal.HasValue ? Convert.ToDecimal(item.ChangeTotal) : 0);
            }
        }

        /// <summary>
        /// 单据审核
        /// </summary>
        /// <param name="input">入参对象</param>
        /// <returns>返回消息结果集</returns>
        public BillResultOutput Auditing(AdPriceBillInput input)
        {
            // Unlike Save and Pass, this method does not check input.IsValid and has no try/catch,
            // so exceptions from later steps reach the caller. A bill number of 0 or less is
            // rejected, because the bill must already be saved.
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "AdPriceBillInput"),
                });
            }

            if (input.BillNumberId <= 0)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存",
                });
            }

            PrepareData(input);
            // A new MapperConfiguration is built on every call. It maps the header and detail
            // types to the auditing parameter types.
            var config = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<AdPriceBillInput, AuditingReasonParams>();
                configExpression.CreateMap<AdPriceBillInputDetail, AuditingReasonDetailsParams>();
            });

            var mapper = config.CreateMapper();

            var paramsDto = mapper.Map<AuditingReasonParams>(input);
            // User-defined values are copied onto the parameters here, so the verification below
            // sees them.
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, paramsDto.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, paramsDto.UserDefineDetail);
            var verifyResult = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(paramsDto);
            // When verification reports AuditingResult.Error, the method stops before any log is
            // written or the maker audit runs, and returns a failure saying the bill stays a
            // draft.
            if (verifyResult.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = paramsDto.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, verifyResult.Msg)
                });
            }
            // Written only after verification has passed the Error check. Missing EID, DID and
            // NTotalMoney are logged as 0.
            RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.Auditing, true);

            var actionMgr = IocManager.Resolve<IBillAuditingActionManager>();
            // Maker may already have been replaced by DealChecke during PrepareData. A null Maker
            // is sent as 0.
            var resultMk = actionMgr.MakerAudit(new AuditingWayOfMakerParams
            {
                BillNumberID = input.BillNumberId,
                BillType = input.BillType,
                Maker = input.Maker ?? 0
            });

            // The early return needs three things: both results succeed, the maker audit gives
            // AuditedPass, and the bill is a non-draft with auto-pass on. Pass runs PrepareData
            // again on the same input, so the totals are rebuilt from the already rounded details.
            // Pass's result is returned whatever its type, marked AuditedPass and given the bill
            // number, and AutoPass is logged only when Pass returned WithOk.
            if (verifyResult.IsSuccess() && resultMk.IsSuccess())
            {
                if (resultMk.IfAudit == IfAuditStatus.AuditedPass)
                {
                        RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.AuditedPass, true);
                        if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        var aid = Pass(input);
                     
                        if (aid.Result.Type == MsgType.WithOk)
                        {
                                RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.AutoPass, false);
                            }

                        aid.Result.AuditStatu = IfAuditStatus.AuditedPass;
                        aid.Result.BillNumberid = input.BillNumberId;
                        return aid;
                    }
                }
            }

            // NotSet means the bill needs no audit. "审核完成" is reached only when the audit passed
            // but auto-pass did not run, for example because the auto-pass limit is off. Every
            // other case reports that the bill was submitted for audit.
            var message = verifyResult.Result(AuditingResult.NotSet)
                              ? "\n 单据无需审核！"
                              : !input.Draft && verifyResult.IsSuccess() && resultMk.IsSuccess() &&
                                resultMk.IfAudit == IfAuditStatus.AuditedPass
                                    ? "\n 单据审核完成！"
                                    : "\n 单据已经提交审核！";

            // This result always has Success state and carries verifyResult.Msg as MetaData, even
            // when the bill is still waiting for audit.
            var didResult = new BillResultOutput(new BillHandleResult
            {
                BillNumberid = paramsDto.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = verifyResult.Msg,
                Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + message
            });

            return didResult;
        }
    }
}
