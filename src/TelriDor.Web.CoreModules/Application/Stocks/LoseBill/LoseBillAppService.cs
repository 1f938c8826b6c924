/*
 * Serves the loss bill ("报损"): it loads a saved bill for display and handles save, posting and
 * submit-for-audit requests. LoadBill maps the domain result to a DTO and fills each detail row
 * with user-defined fields, serial columns, custom assistant units and stock quantities. Save and
 * Pass share the same pipeline: validity check, optional null-value handling, PrepareData, mapping
 * to LoseBillEntity, then the domain service. Any exception is turned into a BillResultOutput.
 * Auditing requires an already saved bill, runs the audit check and the maker audit, and may call
 * Pass itself.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Castle.Core;
using TelriDor;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Stocks.LoseBill.Dtos;
using TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.CoreModules.Application.Stocks.LoseBill
{
    /// <summary>
    /// Calls to this service go through ParameterValidationInterceptor, a Castle interceptor, so
    /// parameter validation runs around each public method.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class LoseBillAppService
        : BillBaseAppService
        , ILoseBillAppService
    {
        /// <summary>
        /// Supplies custom assistant units per product and turns a quantity into assistant-unit
        /// form for LoadBill.
        /// </summary>
        private TelriDor.Web.BillPublicService.Common.PTypeAsBillAppService ptypeAsBillApp;
        /// <summary>
        /// Used by Auditing to copy user-defined index and detail data into the audit parameters.
        /// </summary>
        protected TelriDor.Web.BillPublicService.AppServices.BillAppUtils billAppUtils;

        /// <summary>
        /// The base constructor runs first, so Logger, defineManager, Configuration and session
        /// from the base are already set when billAppUtils is built here.
        /// </summary>
        public LoseBillAppService(IBillAppConfiguration billAppConfig)
            : base(billAppConfig)
        {
            ValueHandler = IocManager.Resolve<TelriDor.Web.Core.Billings.ValueHandlers.IObjectMemberNullValueHandler>();
            LoseBillDomainService = IocManager.Resolve<ILoseBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();
            mapper = Configuration.Maper;

            billAppUtils = new TelriDor.Web.BillPublicService.AppServices.BillAppUtils(this.Logger, defineManager, Configuration.DBFactory, session);
        }

        /// <summary>
        /// Does the actual load, save and post work; this class only prepares input and maps
        /// between DTOs and entities.
        /// </summary>
        public ILoseBillDomainService LoseBillDomainService { get; }
        public ICreateMapper mapper { get; set; }
        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// Optional; Pass and Save call it only when it is not null.
        /// </summary>
        public TelriDor.Web.Core.Billings.ValueHandlers.IObjectMemberNullValueHandler ValueHandler { get; set; }

        /// <summary>
        /// 加载单据信息
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public LoseBillOutput LoadBill(long billNumberID)
        {
            // The domain result is mapped to LoseBillOutput, and every later step fills the mapped
            // DTO, not the domain object.
            var output = LoseBillDomainService.LoadBill(billNumberID);

            var dto = mapper.Map<LoseBillOutput>(output);
            var detailsList = dto.Details;

            var udProvider = new QueryBillUserDefineDataProvider();
            // The header user-defined data is bound inside a database context that is created here
            // and disposed at the end of the block.
            using (IocManager.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                var indexUserDefineDto = new QueryBillSelectorIndexDto
                {
                    BId = 0,
                    BillNumberId = dto.BillNumberID,
                    BillType = dto.BillType,
                    DealBId = 0,
                    DId = dto.DID,
                    EId = dto.EID,
                    KId = dto.KOutID
                };
                udProvider.UserDefineIndexDataBind(indexUserDefineDto, dto);
            }
            // Detail user-defined data is fetched once for the whole bill and then bound row by
            // row in the loop.
            var getDetailsUserDefineDto = new QueryBillUserDefineDetailsDto
            {
                BillNumberId = dto.BillNumberID,
                BillType = dto.BillType
            };
            var getDetails = udProvider.GetDetailsData(getDetailsUserDefineDto);

            SerialProvider serPro = new SerialProvider();
            var serialList = serPro.GetSerialColumns(new SerialProvider_InParams() { BillNumberId = dto.BillNumberID.ToString(), billtype = dto.BillType });

            // Stock and assistant lookups are skipped for a bill with no detail rows.
            if (detailsList.Count > 0)
            {
                var stockData = MultGoodsStocksQTYAndVirtualStockQty(dto);
                // Assistant units come back keyed by PID; rows whose PID has no entry keep their
                // mapped assistant values.
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(billNumberID, 9);
                detailsList.ForEach(item =>
                {
                    udProvider.SetUserDefineDetailsDataBinder(getDetails, item);

                    serPro.SetSerialColumns(serialList, item, 0);

                    // The empty list is only a placeholder, because TryGetValue overwrites it.
                    List<TelriDor.Web.Models.Bill.Assistant> tempAssist = new List<TelriDor.Web.Models.Bill.Assistant>();
                    if (assistant.TryGetValue(item.PID, out tempAssist))
                    {
                        item.CustomAssistantUnits = tempAssist;
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, tempAssist);
                    }

                    PtypeStockDto temp;
                    // Stock results are keyed by detail ID, matching the __rowIndex set in
                    // MultGoodsStocksQTYAndVirtualStockQty; a row with no match keeps its mapped
                    // quantities.
                    if (stockData.TryGetValue(item.ID, out temp))
                    {
                        item.VirtualstockQty = temp.VirtualStockQTY;
                        item.AccountQty = temp.AccountQTY;
                    }

                });
            }
            return dto;
        }

        /// <summary>
        /// Builds one stock query per detail row and returns the answers keyed by row. A null DTO
        /// or an empty or null detail list gives an empty dictionary without calling the stock
        /// service.
        /// </summary>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(LoseBillOutput dto)
        {

            if (dto == null) return new Dictionary<int, PtypeStockDto>();

            var detailsList = dto.Details;
            if (detailsList == null || !(detailsList.Count > 0)) return new Dictionary<int, PtypeStockDto>();

            var plist = new List<PtypeStockDto>();

            detailsList.ForEach(item =>
            {
                // __rowIndex carries the detail ID so each returned stock row can be matched to
                // its detail row. Bill type and SID come from the header, and the rest comes from
                // the row.
                var model = new PtypeStockDto()
                {
                    __rowIndex = item.ID,
                    PID = item.PID,
                    BillType = dto.BillType,
                    SID = dto.SID,
                    KID = item.KID,
                    ItemID = item.ItemID,
                    ProduceDate = item.ProduceDate,
                    ValidDate = item.ValidDate,
                    CargoID = item.CargoID,
                    GoodsNumber = item.GoodsNumber,
                    BaseUnitID = item.UID,
                    MUID = item.MUID,
                    GoodsCostPrice = item.GoodsCostPrice,
                };

                plist.Add(model);
            });

            // ToDictionary throws if two returned rows share a __rowIndex, so detail IDs need to
            // be unique within the bill.
            return (from key in appService.MultGoodsStocksQTYAndVirtualStockQty(plist, false)
                    select key).ToDictionary(key => key.__rowIndex, keydata => keydata);

        }

        /// <summary>
        /// 过账状态的处理方法
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Pass(LoseBillInput input)
        {
            // An invalid input returns its own result at once, without logging and without
            // touching the domain service.
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }

                PrepareData(input);

                // Unlike Save, this mapping also applies CreateAutoAttributeMaps for
                // LoseBillInput.
                var model = mapper.Map<LoseBillEntity>(input, expression =>
                {
                    expression.CreateAutoAttributeMaps(typeof(LoseBillInput));
                });

                var result = LoseBillDomainService.Pass(model);
                // A null result from the domain service is treated as failure, and the bill code
                // is logged.
                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                this.Logger.Error("单据过账失败，billcode：" + input.BillCode);
                return BillResultOutput.Failed("单据过账失败！");
            }
            catch (BillHandleResultException ex)
            {
                this.Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns an ID, and it is appended as "异常ID" only when it is not
                // empty, so users can quote it.
                string ID = this.Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(ID) ? "异常ID：" + ID : string.Empty));
            }
        }

        /// <summary>
        /// 暂存保存状态的处理方法
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(LoseBillInput input)
        {
            // Follows the same pipeline as Pass; only the domain call, the plain mapping and the
            // messages differ.
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }

                PrepareData(input);

                var model = mapper.Map<LoseBillEntity>(input);

                var result = LoseBillDomainService.Save(model);
                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
                return BillResultOutput.Failed("单据保存失败！");
            }
            catch (BillHandleResultException ex)
            {
                this.Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                string ID = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(ID) ? "异常ID：" + ID : string.Empty));
            }
        }

        /// <summary>
        /// Order matters: the comment is built first, then the maker is resolved, then totals are
        /// computed. input.Details[0] is read, so at least one detail row is required; with none,
        /// Pass and Save fall into their general exception branch, while Auditing has no catch.
        /// </summary>
        private void PrepareData(LoseBillInput input)
        {
            // 生成单证
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].FullName, input.EFullName);
            // 计算多单位
            CaculateMultAtype(input);
            // 处理 制单人
            DealChecke(input);
            // 计算合计金额
            CaculateMoney(input);
        }

        //生成单证
        private string AutoCreateComment(string comment, string fullname, string efullname)
        {
            // With an empty comment and AutoCreateResume on, first product "A" and handler "B"
            // give "报损【A】等：B". A non-empty comment is kept as is, and otherwise the result is
            // string.Empty, never null.
            if (string.IsNullOrEmpty(comment) && Config.UserConfigSetting.AutoCreateResume == true)
            {
                return string.Format("报损【{0}】等：{1}", fullname, efullname);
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

        //计算多单位
        private void CaculateMultAtype(LoseBillInput input)
        {
        }

        //处理 制单人
        private void DealChecke(LoseBillInput input)
        {
            // Runs only when a maker name was sent. Maker and MakerName are then replaced by
            // whatever FetchCheckeId writes back, which is 0 and an empty string if it leaves them
            // unchanged.
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int makerId = 0;
                string MakerName = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref makerId, ref MakerName);

                input.Maker = makerId;
                input.MakerName = MakerName;
            }
        }

        //计算合计金额
        private void CaculateMoney(LoseBillInput input)
        {
            // Totals are reset before summing, so running PrepareData twice, as Auditing can by
            // calling Pass, gives the same totals.
            input.TotalQty = 0.0M;
            input.TotalMoney = 0.0M;
            foreach (var item in input.Details)
            {
                // Each row is rounded with the configured digit rules before it is added, and a
                // null Qty or Total counts as 0. Quantities 1.5, null and 2 give TotalQty 3.5 if
                // no rounding applies.
                input.TotalQty += item.Qty.HasValue ? Config.DigitConfigExtension.ToQty(Convert.ToDecimal(item.Qty)) : 0.0M;
                input.TotalMoney += item.Total.HasValue ? Config.DigitConfigExtension.ToTotal(Convert.ToDecimal(item.Total)) : 0.0M;
            }
        }

        /// <summary>
        /// 提交审核操作
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(LoseBillInput input)
        {
            // Only saved bills can be submitted: a null input or a BillNumberId of 0 or less
            // returns an exception-type result.
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult { Type = MsgType.Exception, Message = string.Format("数据异常：{0}", nameof(LoseBillInput)) });
            }

            if (!(input.BillNumberId > 0)) return new BillResultOutput(new BillHandleResult { Type = TelriDor.Web.Core.Billings.MsgType.Exception, Message = "提交审核的单据必须已经保存" });

            this.PrepareData(input);

            // A local AutoMapper configuration maps the header and details to the audit parameter
            // types. The local mapper hides the mapper property in this method only.
            var mapconfig = new AutoMapper.MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<LoseBillInput, AuditingReasonParams>();
                configExpression.CreateMap<LoseBillInputDetail, AuditingReasonDetailsParams>();
            });

            var mapper = mapconfig.CreateMapper();
            AuditingReasonParams AuditingReasonParams = mapper.Map<AuditingReasonParams>(input);

            // User-defined index and detail data are copied by billAppUtils and not by the
            // AutoMapper map above.
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, AuditingReasonParams.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, AuditingReasonParams.UserDefineDetail);
            var auditingResult = this.IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(AuditingReasonParams);

            // On an audit-check error the bill stays a draft, and the message says so, giving the
            // bill code and the reason.
            if (auditingResult.Result(TelriDor.Web.BillPublicService.Auditing.AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult { BillNumberid = AuditingReasonParams.BillNumberId, State = BillHandleState.Error, Type = MsgType.Exception, Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, auditingResult.Msg) });
            }


            // An Auditing operation log entry is written before the maker audit, whatever its
            // outcome.
            RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.TotalMoney ?? 0, TelriDor.Web.Logger.BillOperationLog.BillOperationType.Auditing, true);


            //校验通过就将单据置为审核中的状态
            var manager = this.IocManager.Resolve<IBillAuditingActionManager>();
            // The maker audit runs even when the audit check did not succeed, and its result also
            // decides the final message below.
            MakerAuditResult MakerAuditResult = manager.MakerAudit(new AuditingWayOfMakerParams { BillNumberID = input.BillNumberId, BillType = input.BillType, Maker = input.Maker ?? 0 });

            if (auditingResult.IsSuccess())
            {
                if (MakerAuditResult.IsSuccess())
                {
                    //需要审核直接将单据置为审核中的状态 审核中的要素调整
                    if (MakerAuditResult.IfAudit == IfAuditStatus.Auditing)
                    {
                        #region 记录相关单据操作
                        // When both checks succeed and the bill is now in auditing state, a
                        // further Auditing log entry is written.
                        RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.TotalMoney ?? 0, TelriDor.Web.Logger.BillOperationLog.BillOperationType.Auditing, true);
                        #endregion
                        // A non-draft bill is posted at once when LIMIT_AUDIT_BILL_AUTO_PASS is
                        // on. Pass repeats validation and PrepareData.
                        if (!input.Draft && TelriDor.Web.Config.LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                        { //直接过账
                            var result = Pass(input);
                            if (result.Result.Type == TelriDor.Web.Core.Billings.MsgType.WithOk)
                            {
                                #region 记录相关单据操作
                                RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.TotalMoney ?? 0, TelriDor.Web.Logger.BillOperationLog.BillOperationType.Pass, false);
                                #endregion
                            }

                            // The Pass result is returned whether or not posting succeeded, marked
                            // as auditing and given the bill number. A Pass log entry is written
                            // only for a WithOk result.
                            result.Result.AuditStatu = IfAuditStatus.Auditing;
                            result.Result.BillNumberid = input.BillNumberId;

                            return result;
                        }
                    }
                }
            }

            // NotSet adds "单据无需审核". The "审核完成" text is reached only when the auto-pass limit is
            // off, since every other case meeting its condition has already returned. Any other
            // outcome adds "已经提交审核".
            string addMsg = auditingResult.Result(TelriDor.Web.BillPublicService.Auditing.AuditingResult.NotSet) ? "\n 单据无需审核！" : (!(input.Draft) && (auditingResult.IsSuccess()) && (MakerAuditResult.IsSuccess()) && MakerAuditResult.IfAudit == IfAuditStatus.Auditing) ? "\n 单据审核完成！" : "\n 单据已经提交审核！";
            return new BillResultOutput(new BillHandleResult { BillNumberid = AuditingReasonParams.BillNumberId, State = BillHandleState.Success, Type = MsgType.WithOk, MetaData = auditingResult.Msg, Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + addMsg });
        }
    }
}
