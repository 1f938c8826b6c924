/*
 * Handles overflow bills at the application level. Save and Pass validate the input, normalise it
 * in PrepareData, map it to an OverFlowBillEntity and hand it to the domain service. LoadBill
 * reads a bill and adds user-defined fields, serial columns, assistant units and stock quantities
 * to each detail line. Auditing prepares the input, verifies it with the auditing provider and
 * logs each step, and it may call Pass itself. All of these share the collaborators resolved in
 * the constructor. Every write path calls PrepareData before mapping, so the entity always carries
 * the recomputed totals, the maker and the comment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Castle.Core;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Stocks.OverFlowBill.Dtos;
using TelriDor.Web.CoreModules.Core.Stocks.OverFlowBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.Application.Stocks.OverFlowBill
{
    /// <summary>
    /// Calls go through ParameterValidationInterceptor. Save and Pass also check input.IsValid
    /// themselves; Auditing only checks for null and a saved bill number.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class OverFlowBillAppService : BillBaseAppService,
        IOverFlowBillAppService,
        ISaveBillCoreAppProvider<OverFlowBillInput>,
        IPassBillCoreAppProvider<OverFlowBillInput>,
        IBillAuditingAppService<OverFlowBillInput>
    {
        /// <summary>
        /// Resolved in the constructor and used for saving, passing and loading; callers cannot
        /// replace it because the setter is private.
        /// </summary>
        public IOverFlowBillDomainService OverFlowBillDomainService { get; private set; }
        /// <summary>
        /// Looks up the maker's id from a name in DealChecke.
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; private set; }
        /// <summary>
        /// Taken from Configuration.Maper. It is used for the entity mapping and for the output
        /// mapping in LoadBill, but not by Auditing.
        /// </summary>
        public ICreateMapper mapper { get; set; }
        /// <summary>
        /// Publicly settable and may be null, so Save and Pass only call it when it is set.
        /// </summary>
        public IObjectMemberNullValueHandler ValueHandler { get; set; }
        /// <summary>
        /// Supplies assistant-unit lists and the conversion of a quantity into an assistant unit
        /// for LoadBill.
        /// </summary>
        private PTypeAsBillAppService ptypeAsBillApp;
        /// <summary>
        /// Copies user-defined index and detail values into the auditing parameters.
        /// </summary>
        protected BillAppUtils billAppUtils;
        /// <summary>
        /// The base constructor runs first, so Logger, defineManager, Configuration and session are
        /// already set when BillAppUtils is built from them here.
        /// </summary>
        public OverFlowBillAppService(IBillAppConfiguration billAppConfig) : base(billAppConfig)
        {
            ValueHandler = IocManager.Resolve<IObjectMemberNullValueHandler>();
            OverFlowBillDomainService = IocManager.Resolve<IOverFlowBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();
            mapper = this.Configuration.Maper;
            billAppUtils = new BillAppUtils(this.Logger, this.defineManager, this.Configuration.DBFactory, this.session);
        }

        /// <summary>
        /// Results come back in this order. Invalid input returns input.AsResult(). A domain
        /// exception returns its own HandleResult. Any other exception is logged and returns an
        /// Exception result. A null domain result is logged and falls through to a generic failure.
        /// </summary>
        public BillResultOutput Save(OverFlowBillInput input)
        {
            if (!input.IsValid)
                return input.AsResult();
            try
            {
                // Runs on the input object before PrepareData, so the totals and the comment are
                // computed on the handled values.
                if (ValueHandler != null)
                    ValueHandler.HandleObject(input);
                PrepareData(input);
                // The configuration lambda registers attribute maps for the header, detail and
                // user-defined DTO types, so their members reach the domain entity.
                var domainEntity = mapper.Map<OverFlowBillEntity>(input, mapper =>
                {
                    mapper.CreateAutoAttributeMaps(typeof(OverFlowBillInput));
                    mapper.CreateAutoAttributeMaps(typeof(OverFlowInputDetail));
                    //用户自定义字段
                    mapper.CreateAutoAttributeMaps(typeof(UserDefineBillIndexDto));
                    mapper.CreateAutoAttributeMaps(typeof(UserDefineBillDetailDto));
                });
                // A null return is not treated as an exception. It is logged below and the method
                // ends with the failure result.
                var result = OverFlowBillDomainService.Save(domainEntity);
                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                else this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
            }
            catch (BillHandleResultException ex)
            {
                this.Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns an id. When that id is non-empty it is added to the user
                // message so the failure can be matched to the log entry.
                string strGuid = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(strGuid) ? "异常ID：" + strGuid : string.Empty));
            }
            // Reached only when the domain service returned null without throwing.
            return BillResultOutput.Failed("单据保存失败！");
        }

        /// <summary>
        /// Runs the same pipeline as Save but calls the domain Pass, which posts the bill. Auditing
        /// also calls it for automatic passing, so PrepareData can run twice on the same input.
        /// </summary>
        public BillResultOutput Pass(OverFlowBillInput input)
        {
            if (!input.IsValid)
                return input.AsResult();
            try
            {
                if (ValueHandler != null)
                    ValueHandler.HandleObject(input);
                PrepareData(input);

                var domainEntity = mapper.Map<OverFlowBillEntity>(input, mapper =>
                {
                    mapper.CreateAutoAttributeMaps(typeof(OverFlowBillInput));
                    mapper.CreateAutoAttributeMaps(typeof(OverFlowInputDetail));

                    //用户自定义字段
                    mapper.CreateAutoAttributeMaps(typeof(UserDefineBillIndexDto));
                    mapper.CreateAutoAttributeMaps(typeof(UserDefineBillDetailDto));
                });
                var result = OverFlowBillDomainService.Pass(domainEntity);
                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                else this.Logger.Error("单据过账失败，billcode：" + input.BillCode);
            }
            catch (BillHandleResultException ex)
            {
                this.Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                string strGuid = this.Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(strGuid) ? "异常ID：" + strGuid : string.Empty));
            }
            return BillResultOutput.Failed("单据过账失败！");
        }

        /// <summary>
        /// Maps the domain output to the DTO, binds the user-defined index fields, then loads the
        /// user-defined detail data and the serial columns once for the whole bill. Only after that
        /// does it walk the detail lines to attach the per-line data.
        /// </summary>
        public OverFlowBillOutput LoadBill(long billNumberID)
        {
            var output = OverFlowBillDomainService.LoadBill(billNumberID);

            OverFlowBillOutput outputResult = mapper.Map<OverFlowBillOutput>(output);

            List<OverFlowBillDetailOutput> outDetails = outputResult.Details;

            #region 用户自定义字段 数据绑定
            var userDefineIndexDataProvider = new QueryBillUserDefineDataProvider();
            QueryBillUserDefineDetailsDto myUserDefineInput;
            QueryBillSelectorIndexDto userDefineIndexInput;
            // The DbContext is scoped only around binding the index fields. Fetching the detail
            // data and the serial columns happens outside it.
            using (IocManager.Resolve<IDbContextFactory>().Create())
            {
                // BId and DealBId are fixed at 0; the bill is identified by number, type, DID, EID
                // and KInID.
                userDefineIndexInput = new QueryBillSelectorIndexDto()
                {
                    BId = 0,
                    BillNumberId = outputResult.BillNumberID,
                    BillType = outputResult.BillType,
                    DealBId = 0,
                    DId = outputResult.DID,
                    EId = outputResult.EID,
                    KId = outputResult.KInID
                };
                userDefineIndexDataProvider.UserDefineIndexDataBind(userDefineIndexInput, outputResult);
            }

            myUserDefineInput = new QueryBillUserDefineDetailsDto()
            {
                BillNumberId = outputResult.BillNumberID,
                BillType = outputResult.BillType
            };
            var getDetails = userDefineIndexDataProvider.GetDetailsData(myUserDefineInput);
            #endregion END 用户自定义字段 数据绑定

            #region 序列号列 数据绑定

            #region 序列号列 数据绑定
            SerialProvider serPro = new SerialProvider();
            // The serial provider takes the bill number as a string. The list is fetched once and
            // then handed to each detail line.
            IList<TelriDor.Web.Models.Serial.SerialDto> serialList = serPro.GetSerialColumns(new SerialProvider_InParams() { BillNumberId = outputResult.BillNumberID.ToString(), billtype = outputResult.BillType });
            #endregion END 序列号列 数据绑定

            #endregion END 序列号列 数据绑定
            // Without detail lines, the stock query and the assistant lookup are skipped entirely.
            if (outDetails.Count > 0)
            {
                var stockData = MultGoodsStocksQTYAndVirtualStockQty(outputResult);
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(billNumberID, 14);
                outDetails.ForEach(item =>
                {
                    //用户自定义字段 数据绑定
                    userDefineIndexDataProvider.SetUserDefineDetailsDataBinder(getDetails, item);
                    //序列号列 数据绑定
                    serPro.SetSerialColumns(serialList, item, 0);
                    // Assistant lists are keyed by PID. Lines whose product has no entry keep
                    // their assistant fields unset.
                    if (assistant.TryGetValue(item.PID, out List<Assistant> assistantUnits))
                    {
                        item.CustomAssistantUnits = assistantUnits;
                        // Converts the line's Qty using the assistant-unit list just found for
                        // that product.
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, assistantUnits);
                    }
                    // Stock rows are keyed by detail ID, because
                    // MultGoodsStocksQTYAndVirtualStockQty sends each line's ID as __rowIndex.
                    if (stockData.TryGetValue(item.ID, out PtypeStockDto stockTemp))
                    {
                        item.VirtualstockQty = stockTemp.VirtualStockQTY;
                        item.AccountQty = stockTemp.AccountQTY;
                    }

                });
            }

            return outputResult;
        }

        /// <summary>
        /// Builds one stock query row per detail line, taking BillType and SID from the bill header
        /// and the rest from the line. It sends all rows in one batch call and indexes the answers
        /// by __rowIndex. A null dto or an empty detail list gives an empty dictionary.
        /// </summary>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(OverFlowBillOutput dto)
        {
            if (dto == null)
                return new Dictionary<int, PtypeStockDto>();
            var ftData = dto.Details;
            if (ftData == null || ftData.Count <= 0)
                return new Dictionary<int, PtypeStockDto>();
            List<PtypeStockDto> plist = new List<PtypeStockDto>();
            ftData.ForEach(item =>
            {
                PtypeStockDto param = new PtypeStockDto();
                param.__rowIndex = item.ID;
                param.PID = item.PID;
                param.BillType = dto.BillType;
                param.SID = dto.SID;
                param.KID = item.KID;
                param.ItemID = item.ItemID;
                param.ProduceDate = item.ProduceDate;
                param.ValidDate = item.ValidDate;
                param.CargoID = item.CargoID;
                param.GoodsNumber = item.GoodsNumber;
                param.BaseUnitID = item.UID;
                param.MUID = item.MUID;
                param.GoodsCostPrice = item.GoodsCostPrice;

                plist.Add(param);
            });
            // ToDictionary throws if two returned rows share a __rowIndex, so detail IDs must be
            // unique within the bill.
            var retData = appService.MultGoodsStocksQTYAndVirtualStockQty(plist, false).ToDictionary(key => key.__rowIndex, keydata => keydata);
            return retData;
        }
        /// <summary>
        /// Reads Details[0] for the comment, so the input must have at least one detail line.
        /// CaculateMoney runs last, so the totals reflect the final detail values.
        /// </summary>
        private void PrepareData(OverFlowBillInput input)
        {
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].FullName, input.EFullName);
            CaculateMultAtype(input);
            DealChecke(input);
            CaculateMoney(input);
        }
        /// <summary>
        /// With an empty comment and AutoCreateResume on, fullname "A" and efullname "B" give
        /// "报溢【A】等：B". A non-empty comment is returned unchanged. With an empty or null comment and
        /// the setting off, the result is string.Empty.
        /// </summary>
        private string AutoCreateComment(string comment, string fullname, string efullname)
        {
            if (string.IsNullOrEmpty(comment) && TelriDor.Web.Config.UserConfigSetting.AutoCreateResume)
            {
                return "报溢【" + fullname + "】等：" + efullname;
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }
        private void CaculateMultAtype(OverFlowBillInput input)
        {
        }
        /// <summary>
        /// An empty MakerName leaves Maker untouched. Otherwise FetchCheckeId fills id and msg
        /// through ref, and both Maker and MakerName are overwritten with what it returns.
        /// </summary>
        private void DealChecke(OverFlowBillInput input)
        {
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int id = 0;
                string msg = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref id, ref msg);
                input.Maker = id;
                input.MakerName = msg;
            }
        }
        /// <summary>
        /// The totals are reset to 0 before summing, so a second PrepareData, as happens when
        /// Auditing calls Pass, does not double them. For example, details with Qty 2 and null and
        /// Total 10.5 and 4 give TotalQty 2 and TotalMoney 14.5, assuming ToQty and ToTotal leave
        /// those values unchanged.
        /// </summary>
        private void CaculateMoney(OverFlowBillInput input)
        {
            input.TotalQty = 0;
            input.TotalMoney = 0;
            foreach (var item in input.Details)
            {

                // Each line is rounded in place with ToQty and ToTotal before being added. The
                // stored lines and the header totals therefore use the same rounded values, and
                // nulls count as zero.
                item.Qty = item.Qty?.ToQty();
                item.Total = item.Total?.ToTotal();

                input.TotalQty = input.TotalQty + (item.Qty == null ? decimal.Zero : Convert.ToDecimal(item.Qty));
                input.TotalMoney = input.TotalMoney + (item.Total == null ? decimal.Zero : Convert.ToDecimal(item.Total));
            }
        }
        /// <summary>
        /// The bill must already be saved. The method verifies the bill, logs the audit request and
        /// asks whether the maker's audit passes. If verification and the maker audit both succeed,
        /// it logs the passed audit. If the bill is also not a draft and auto-pass is enabled, it
        /// returns Pass's result. Otherwise it returns a success message saying whether an audit
        /// was needed, was completed or was only submitted.
        /// </summary>
        public BillResultOutput Auditing(OverFlowBillInput input)
        {
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult { Type = MsgType.WithError, Message = string.Format("数据异常：{0}", "OverFlowBillInput") });
            }

            // A null or non-positive BillNumberId means the bill was never saved, and it is
            // rejected before any preparation or verification.
            if ((input.BillNumberId ?? 0) <= 0)
            {
                return new BillResultOutput(new BillHandleResult() { Type = MsgType.WithError, Message = "提交审核的单据必须已经保存" });
            }

            PrepareData(input);

            // A separate AutoMapper configuration is built on each call, only for turning the
            // input and its details into auditing parameters.
            var config = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<OverFlowBillInput, AuditingReasonParams>();
                configExpression.CreateMap<OverFlowInputDetail, AuditingReasonDetailsParams>();
            });
            IMapper iMapper = config.CreateMapper();

            var reason = iMapper.Map<AuditingReasonParams>(input);
            // User-defined index and detail values are copied into the reason through billAppUtils
            // rather than by the mapping configuration.
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, reason.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, reason.UserDefineDetail);
            var verifyResult = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(reason);

            //如果验证不通过，则直接返回
            if (verifyResult.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult
                {
                    BillNumberid = reason.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}",
                                            input.BillCode,
                                            verifyResult.Msg)
                });
            }

            #region log

            // The audit request is logged after a verify result that is not an Error; nullable ids
            // and the total fall back to 0.
            RecordBillOperationLog(input.BillNumberId ?? 0,
                                             (int)input.BillType,
                                             input.BillCode,
                                             input.BillDate,
                                             ((int?)input.DealBID) ?? 0,
                                             ((int?)input.BID) ?? 0,
                                             ((int?)input.EID) ?? 0,
                                             ((int?)input.DID) ?? 0,
                                             input.TotalMoney ?? decimal.Zero,
                                             BillOperationType.Auditing,
                                             true);

            #endregion

            //判断是否需要审核
            IBillAuditingActionManager auditingManager = IocManager.Resolve<IBillAuditingActionManager>();
            // Evaluated whenever verification did not return an error, because the message at the
            // end also depends on it even when no auto-pass happens.
            var makerAudit = auditingManager.MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = input.BillNumberId ?? 0,
                BillType = input.BillType,
                Maker = ((int?)input.Maker) ?? 0
            });
            if (verifyResult.IsSuccess())
            {
                if (makerAudit.IsSuccess() && makerAudit.IfAudit == IfAuditStatus.AuditedPass)
                {
                    #region log

                    RecordBillOperationLog(input.BillNumberId ?? 0,
                                                     (int)input.BillType,
                                                     input.BillCode,
                                                     input.BillDate,
                                                      ((int?)input.DealBID) ?? 0,
                                             ((int?)input.BID) ?? 0,
                                             ((int?)input.EID) ?? 0,
                                             ((int?)input.DID) ?? 0,
                                             input.TotalMoney ?? decimal.Zero,
                                                     BillOperationType.AuditedPass,
                                                     true);

                    #endregion

                    // Drafts never auto-pass, even when the maker audit has passed.
                    if (!input.Draft )
                    {
                        if (TelriDor.Web.Config.LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                        {
                            var result = Pass(input);
                            // The AutoPass log entry is written only when Pass reports WithOk.
                            if (result.Result.Type == MsgType.WithOk)
                            {
                                #region log

                                RecordBillOperationLog(input.BillNumberId ?? result.Result.BillNumberid,
                                    (int)input.BillType,
                                    input.BillCode,
                                    input.BillDate,
                                                ((int?)input.DealBID) ?? 0,
                                             ((int?)input.BID) ?? 0,
                                             ((int?)input.EID) ?? 0,
                                             ((int?)input.DID) ?? 0,
                                             input.TotalMoney ?? decimal.Zero,
                                    BillOperationType.AutoPass,
                                    false);

                                #endregion

                            }
                            // AuditStatu and BillNumberid are set on Pass's result whether or not
                            // the pass succeeded, and that result is returned as is.
                            result.Result.AuditStatu = IfAuditStatus.AuditedPass;
                            result.Result.BillNumberid = input.BillNumberId ?? 0;
                            return result;
                        }
                    }
                }
            }

            // NotSet means no audit was required. Otherwise the message says the audit is complete
            // under the same conditions as the auto-pass branch, without the auto-pass setting,
            // and says it was submitted in every other case.
            string msgExten = verifyResult.Result(AuditingResult.NotSet)
                                    ? "\n 单据无需审核！"
                                    : (
                                        (!input.Draft && verifyResult.IsSuccess() && makerAudit.IsSuccess() && makerAudit.IfAudit == IfAuditStatus.AuditedPass
                                        ? "\n 单据审核完成！"
                                        : "\n 单据已经提交审核！"));

            // Reports Success and WithOk whether the bill was audited or only submitted, and
            // passes the verifier's message on as MetaData.
            return
               new BillResultOutput(new BillHandleResult()
               {
                   BillNumberid = reason.BillNumberId,
                   State = BillHandleState.Success,
                   Type = MsgType.WithOk,
                   MetaData = verifyResult.Msg,
                   Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + msgExten,
               });
        }
    }
}
