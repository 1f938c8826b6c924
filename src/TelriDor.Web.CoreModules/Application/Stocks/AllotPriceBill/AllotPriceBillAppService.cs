/*
 * Application service for a transfer bill that changes prices: it loads bills for display, saves
 * and posts them, and submits them for auditing. Loading maps the domain entity to an output DTO
 * and then adds user-defined fields, serial columns, custom assistant units and stock quantities
 * to each detail row. Save and Pass share one path: the ValueHandler hook, then PrepareData
 * (comment, maker, totals), then mapping to an entity and a domain call; exceptions are turned
 * into BillResultOutput values. Auditing runs PrepareData, records the audit, and may call Pass,
 * so preparation can run twice on the same input.
 */
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill.Dtos;
using TelriDor.Web.CoreModules.Core.Stocks.AllotPriceBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.AllotModules;
using TelriDor.Web.Models.Serial;
using System;
using System.Collections.Generic;
using TelriDor.DbConnection;
using Galbenia.AutoMappers;
using System.Linq;
using Castle.Core;

namespace TelriDor.Web.CoreModules.Application.Stocks.AllotPriceBill
{
    /// <summary>
    /// Calls go through ParameterValidationInterceptor; LoadAllotApplyBill opts out with
    /// [IgnoreValidation].
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class AllotPriceBillAppService : BillBaseAppService, IAllotPriceBillAppService
    {
        /// <summary>
        /// 领域服务
        /// </summary>
        public IAllotPriceBillDomainService AllotPriceBillDomainService { get; }
        /// <summary>
        /// Settable, but the constructor assigns it from Configuration.Maper; Save and Pass pass
        /// extra attribute-map setup to it per call.
        /// </summary>
        public ICreateMapper mapper { get; set; }

        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// Supplies custom assistant units for detail rows in both load methods.
        /// </summary>
        private PTypeAsBillAppService ptypeAsBillApp;

        /// <summary>
        /// Used only by Auditing, to copy user-defined index and detail values into the audit
        /// parameters.
        /// </summary>
        protected BillAppUtils billAppUtils;

        /// <summary>
        /// Dependencies come from IocManager rather than parameters. BillAppUtils is built from
        /// Logger, defineManager and session, so it relies on the base constructor having set them
        /// first.
        /// </summary>
        public AllotPriceBillAppService(IBillAppConfiguration billAppConfig)
        : base(billAppConfig)
        {
            AllotPriceBillDomainService = IocManager.Resolve<IAllotPriceBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();
            mapper = Configuration.Maper;
            this.billAppUtils = new BillAppUtils(this.Logger, this.defineManager, Configuration.DBFactory, this.session);
        }

        /// <summary>
        /// 获取单据的详细信息
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public AllotPriceBillOutput LoadBill(long billNumberID)
        {
            // The domain service returns the full entity. Everything after the mapping adds
            // display data that the entity does not carry.
            AllotPriceBillOutputEntity billOutputEntity = AllotPriceBillDomainService.LoadBill(billNumberID);

            AllotPriceBillOutput output = mapper.Map<AllotPriceBillOutput>(billOutputEntity);
            List<AllotPriceBillDetailOutput> ListDetail = output.Details;
            #region  自定义项
            // 自定义项
            QueryBillUserDefineDataProvider dataProvider = new QueryBillUserDefineDataProvider();
            // Only the header user-defined binding runs inside this database context; the detail
            // query below runs after the context is disposed.
            using (IocManager.Resolve<IDbContextFactory>().Create())
            {
                var item = new QueryBillSelectorIndexDto();
                // BId and DealBId are zero, so the selector identifies the bill by number, type,
                // department, employee and out-warehouse.
                item.BId = 0;
                item.BillNumberId = output.BillNumberID;
                item.BillType = (BillType)output.BillType;
                item.DealBId = 0;
                item.DId = output.DID;
                item.EId = output.EID;
                item.KId = output.KOutID;
                dataProvider.UserDefineIndexDataBind(item, output);
            }
            QueryBillUserDefineDetailsDto inputDetails = new QueryBillUserDefineDetailsDto();
            inputDetails.BillNumberId = output.BillNumberID;
            inputDetails.BillType = (BillType)output.BillType;
            IList<BillUserDefineEntity> getDetails = dataProvider.GetDetailsData(inputDetails);
            #endregion

            // 序列号
            SerialProvider serPro = new SerialProvider();
            // The serial provider expects the bill number as a string.
            IList<Models.Serial.SerialDto> serialList = serPro.GetSerialColumns(new SerialProvider_InParams() { BillNumberId = output.BillNumberID.ToString(), billtype = (BillType)output.BillType });

            // With no detail rows, stock, assistant and per-row binding are all skipped, so the
            // output keeps only the header values.
            if (ListDetail.Count > 0)
            {
                // Stock results are keyed by detail ID, which lets the loop below match each row
                // by item.ID.
                var stockData = MultGoodsStocksQTYAndVirtualStockQty(output);
                //custom
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(billNumberID, 21);
                ListDetail.ForEach(item =>
                {
                    #region 自定义项 item
                    dataProvider.SetUserDefineDetailsDataBinder(getDetails, item);
                    #endregion
                    serPro.SetSerialColumns(serialList, item, 0);
                    #region custom
                    // The empty list is only a placeholder: TryGetValue overwrites it, and rows
                    // whose PID has no entry keep their mapped assistant values.
                    var _list = new List<Assistant>();
                    if (assistant.TryGetValue(item.PID, out _list))
                    {
                        item.CustomAssistantUnits = _list;
                        // The assistant display is derived from the row quantity and the product's
                        // unit list.
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, _list);
                    }
                    #endregion

                    PtypeStockDto _pstockDto;
                    // Rows without a stock entry keep whatever VirtualstockQty and AccountQty the
                    // mapping gave them.
                    if (stockData.TryGetValue(item.ID, out _pstockDto))
                    {
                        item.VirtualstockQty = _pstockDto.VirtualStockQTY;
                        item.AccountQty = _pstockDto.AccountQTY;
                    }
                });
            }
            return output;
        }
        /// <summary>
        /// Builds one stock query per detail row, then returns results keyed by row ID. BillType
        /// and SID come from the header, and the warehouse and cargo come from the row's out side
        /// (KOutID, OutCargoID). A null DTO or empty details give an empty dictionary instead of a
        /// query.
        /// </summary>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(AllotPriceBillOutput dto)
        {
            if (dto == null) return new Dictionary<int, PtypeStockDto>();
            List<AllotPriceBillDetailOutput> details = dto.Details;
            if (details == null || details.Count <= 0) return new Dictionary<int, PtypeStockDto>();

            List<PtypeStockDto> plist = new List<PtypeStockDto>();
            details.ForEach(item =>
            {
                PtypeStockDto pstockdto = new PtypeStockDto();
                // __rowIndex carries the detail ID through the stock call, so the ToDictionary
                // below can key on it. For example, rows with IDs 7 and 9 yield keys 7 and 9.
                pstockdto.__rowIndex = item.ID;
                pstockdto.PID = item.PID;
                pstockdto.BillType = (BillType)dto.BillType;
                pstockdto.SID = dto.SID;
                pstockdto.KID = item.KOutID;
                pstockdto.ItemID = item.ItemID;
                pstockdto.ProduceDate = item.ProduceDate;
                pstockdto.ValidDate = item.ValidDate;
                pstockdto.CargoID = item.OutCargoID;
                pstockdto.GoodsNumber = item.GoodsNumber;
                pstockdto.BaseUnitID = item.UID;
                pstockdto.MUID = item.MUID;
                pstockdto.GoodsCostPrice = item.GoodsCostPrice;
                plist.Add(pstockdto);
            });

            // ToDictionary throws if two results share a __rowIndex, so detail IDs must be unique
            // within the bill.
            return appService.MultGoodsStocksQTYAndVirtualStockQty(plist, false).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }

        /// <summary>
        /// 调拨申请加载数据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        [IgnoreValidation]
        public AllotPriceBillOutput LoadAllotApplyBill(long billNumberID, List<int> OrderIds)
        {
            // Builds an allot bill from the given apply-order IDs instead of from a saved bill
            // alone.
            AllotPriceBillOutputEntity billOutputEntity = AllotPriceBillDomainService.LoadAllotApplyBill(billNumberID, OrderIds);

            AllotPriceBillOutput output = mapper.Map<AllotPriceBillOutput>(billOutputEntity);
            List<AllotPriceBillDetailOutput> ListDetail = output.Details;
            #region  自定义项
            // 自定义项
            QueryBillUserDefineDataProvider dataProvider = new QueryBillUserDefineDataProvider();
            using (IocManager.Resolve<IDbContextFactory>().Create())
            {
                var item = new QueryBillSelectorIndexDto();
                item.BId = 0;
                item.BillNumberId = billNumberID;
                // The bill type is fixed to ALLOT_VCHTYPE here, while LoadBill takes it from the
                // loaded output.
                item.BillType = BillType.ALLOT_VCHTYPE;
                item.DealBId = 0;
                item.DId = output.DID;
                item.EId = output.EID;
                item.KId = output.KOutID;
                dataProvider.UserDefineIndexDataBind(item, output);
            }
            #endregion

            #region  自定义项
            // Unlike LoadBill, this path adds no serial columns or stock quantities; it only binds
            // user-defined details and assistant units.
            if (ListDetail.Count > 0)
            {
                var inputDetails = new QueryBillUserDefineDetailsDto();
                // BillNumberId is 0 and Ids holds the order IDs, so detail user-defined data is
                // fetched by source order rather than by bill number.
                inputDetails.BillNumberId = 0;
                inputDetails.BillType = BillType.ALLOT_VCHTYPE;
                inputDetails.Ids = OrderIds;
                IList<BillUserDefineEntity> getDetails = dataProvider.GetDetailsData(inputDetails);
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(billNumberID, 22);
                ListDetail.ForEach(item =>
                {
                    dataProvider.SetUserDefineDetailsDataBinder(getDetails, item);
                    #region custom
                    var _list = new List<Assistant>();
                    if (assistant.TryGetValue(item.PID, out _list))
                    {
                        item.CustomAssistantUnits = _list;
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, _list);
                    }
                    #endregion
                });
            }
            #endregion
            return output;
        }

        /// <summary>
        /// 红冲单据
        /// </summary>
        /// <param name="redWordParamsInput"></param>
        /// <returns></returns>
        public BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false)
        {
            // Red-word reversal is fully delegated; skipconfirm is passed through unchanged.
            BillAuditRedWord mb = new BillAuditRedWord();
            BillResultOutput output = mb.RedWord(redWordParamsInput, skipconfirm);

            return output;
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="input">添加单据输入参数</param>
        /// <returns></returns>
        public BillResultOutput Save(AllotPriceBillInput input)
        {
            // 这个input.IsValid表示 在验证单据公共字段信息的时候，可以简单理解，只要任何一个单据，都有的字段赋值了，就可以保存
            if (!input.IsValid)
            {
                // Failed common-field validation returns at once, before the hook, PrepareData or
                // mapping can change the input.
                return input.AsResult();
            }
            try
            {
                if (ValueHandler != null)
                {
                    // The optional hook can change the input before totals and the comment are
                    // derived from it.
                    ValueHandler.HandleObject(input);
                }
                PrepareData(input);
                // The attribute maps are registered for both input types and both user-defined DTO
                // types, so those nested values carry into the entity.
                AllotPriceBillEntity entity = mapper.Map<AllotPriceBillEntity>(input, cfg =>
                {
                    cfg.CreateAutoAttributeMaps(typeof(AllotPriceBillInput));
                    cfg.CreateAutoAttributeMaps(typeof(AllotPriceBillInputDetail));
                    cfg.CreateAutoAttributeMaps(typeof(TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillIndexDto));
                    cfg.CreateAutoAttributeMaps(typeof(TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto));
                });
                BillHandleResult billHandleResult = AllotPriceBillDomainService.Save(entity);
                // A null domain result counts as failure and is logged with the bill code.
                if (billHandleResult == null)
                {
                    this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据保存失败！");
                }
                return new BillResultOutput(billHandleResult);
            }
            catch (BillHandleResultException ex)
            {
                // BillHandleResultException already carries a handle result, which is returned
                // as-is instead of a generic message.
                this.Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var exceptionId = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                // The exception ID is appended only when the logger returns a non-empty one.
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(exceptionId) ? "异常ID：" + exceptionId : string.Empty));
            }
        }

        /// <summary>
        /// Posts the bill, following the same steps as Save but calling the domain Pass. Auditing
        /// also calls it, so by then PrepareData has already run once on this input.
        /// </summary>
        public BillResultOutput Pass(AllotPriceBillInput input)
        {
            // 这个input.IsValid表示 在验证单据公共字段信息的时候，可以简单理解，只要任何一个单据，都有的字段赋值了，就可以保存
            if (!input.IsValid)
            {
                return input.AsResult();
            }
            try
            {
                // 添加个钩子，用于在保存单据的时候，处理一些逻辑操作
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }
                PrepareData(input);

                AllotPriceBillEntity entity = mapper.Map<AllotPriceBillEntity>(input, cfg =>
                {
                    cfg.CreateAutoAttributeMaps(typeof(AllotPriceBillInput));
                    cfg.CreateAutoAttributeMaps(typeof(AllotPriceBillInputDetail));
                    cfg.CreateAutoAttributeMaps(typeof(TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillIndexDto));
                    cfg.CreateAutoAttributeMaps(typeof(TelriDor.Web.BillPublicService.UserDefine.Dto.UserDefineBillDetailDto));
                });
                BillHandleResult billHandleResult = AllotPriceBillDomainService.Pass(entity);
                if (billHandleResult == null)
                {
                    this.Logger.Error("单据过账失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据过账失败！");
                }
                return new BillResultOutput(billHandleResult);
            }
            catch (BillHandleResultException ex)
            {
                this.Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var exceptionId = this.Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(exceptionId) ? "异常ID：" + exceptionId : string.Empty));
            }
        }

        /// <summary>
        /// Order matters: the comment uses the first detail's name, so Details must contain at
        /// least one row. With an empty list the indexer throws; Save and Pass turn that into an
        /// exception result, but Auditing does not catch it.
        /// </summary>
        private void PrepareData(AllotPriceBillInput input)
        {
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].FullName, input.KOutFullName, input.EFullName);
            DealChecke(input);
            CaculateMoney(input);
        }

        /// <summary>
        /// 根据用户配置，动态生成备注信息
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="fullname"></param>
        /// <returns></returns>
        private string AutoCreateComment(string comment, string fullname, string kfullname, string efullname)
        {
            // For example, an empty comment with AutoCreateResume on yields the formatted text
            // from warehouse, product and employee names. A non-empty comment is kept, and an
            // empty one with the setting off becomes string.Empty, never null. On a second run the
            // generated comment is non-empty and so stays unchanged.
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("从【{0}】变价调拨【{1}】等货：{2}", kfullname, fullname, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }

        /// <summary>
        /// 经手人处理
        /// </summary>
        /// <param name="input"></param>
        private void DealChecke(AllotPriceBillInput input)
        {
            // When a maker name is given, it is replaced by the ID and name that FetchCheckeId
            // resolves. When it is empty, Maker is left untouched.
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int id = 0; string name = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref id, ref name);
                input.Maker = id;
                input.MakerName = name;
            }
        }

        /// <summary>
        /// 计算金额
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMoney(AllotPriceBillInput input)
        {
            // Totals are reset before summing, so running PrepareData again does not double them.
            // For example, Qty 2.5 and 3 with Total 10 and null gives TotalQty 5.5 and TotalMoney
            // 10.
            input.TotalQty = decimal.Zero;
            input.TotalMoney = decimal.Zero;
            foreach (AllotPriceBillInputDetail detail in input.Details)
            {
                if (detail.Qty.HasValue)
                {
                    // Each row is rounded with ToQty and ToTotal before it is added, so header
                    // totals match the stored row values. Null values stay null and add zero.
                    detail.Qty = Convert.ToDecimal(detail.Qty).ToQty();
                }
                if (detail.Total.HasValue)
                {
                    detail.Total = Convert.ToDecimal(detail.Total).ToTotal();
                }
                input.TotalQty = input.TotalQty + (detail.Qty.HasValue ? Convert.ToDecimal(detail.Qty) : decimal.Zero);
                input.TotalMoney = input.TotalMoney + (detail.Total.HasValue ? Convert.ToDecimal(detail.Total) : decimal.Zero);
            }
        }

        #region 单据审核操作
        /// <summary>
        /// 提交审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(AllotPriceBillInput input)
        {
            #region  验证
            // Unlike Save and Pass, this method checks for null and a saved bill number itself; it
            // does not use IsValid or the exception handling.
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult() { Type = TelriDor.Web.Core.Billings.MsgType.WithError, Message = string.Format("数据异常：{0}", "AllotPriceBillInput") });
            }
            if (input.BillNumberId <= 0)
            {
                return new BillResultOutput(new BillHandleResult() { Type = TelriDor.Web.Core.Billings.MsgType.WithError, Message = "提交审核的单据必须已经保存" });
            }
            #endregion
            // Runs before mapping so the audit parameters carry the final comment, maker and
            // totals.
            PrepareData(input);
            // 映射
            AutoMapper.MapperConfiguration config = new AutoMapper.MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<AllotPriceBillInput, BillPublicService.Auditing.AuditingReasonParams>();
                configExpression.CreateMap<AllotPriceBillInputDetail, BillPublicService.Auditing.AuditingReasonDetailsParams>();
            });
            var _mapper = config.CreateMapper();
            BillPublicService.Auditing.AuditingReasonParams reasonParam = _mapper.Map<BillPublicService.Auditing.AuditingReasonParams>(input);
            // 自定义项
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, reasonParam.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, reasonParam.UserDefineDetail);

            // 提交审核时生成审核表及更新结果
            BillPublicService.Auditing.IBillAuditingProvider auditProvider = IocManager.Resolve<BillPublicService.Auditing.IBillAuditingProvider>();
            AuditingVerifyResult result = auditProvider.SaveAuditingVerify(reasonParam);
            // An audit-save error returns an error result whose message says the bill stays as a
            // draft; no log is written and no maker audit is attempted.
            if (result.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult() { BillNumberid = reasonParam.BillNumberId, State = BillHandleState.Error, Type =  TelriDor.Web.Core.Billings.MsgType.WithError, Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, result.Msg) });
            }
            #region 审核日志
            // The Auditing operation is logged once here, and again below if the maker's audit
            // passes.
            RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID ?? 0, input.DID ?? 0, input.TotalMoney ?? decimal.Zero, BillOperationType.Auditing, true);
            #endregion
            //生成制单人审核信息
            var res = IocManager.Resolve<IBillAuditingActionManager>();
            // A null Maker is sent as 0.
            MakerAuditResult makerResult = res.MakerAudit(new AuditingWayOfMakerParams() { BillNumberID = input.BillNumberId, BillType = input.BillType, Maker = input.Maker ?? 0 });
            // Auto-posting is considered only when both audit steps succeed and the maker's audit
            // has already passed.
            if (result.IsSuccess() && makerResult.IsSuccess() && makerResult.IfAudit == IfAuditStatus.AuditedPass)
            {
                #region 审核日志
                RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID ?? 0, input.DID ?? 0, input.TotalMoney ?? decimal.Zero, BillOperationType.Auditing, true);
                #endregion
                //单据直接过账
                bool redo = !input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS;
                if (redo)
                {
                    // Pass repeats the hook, PrepareData and validation before calling the domain
                    // service.
                    var redoResult = Pass(input);
                    if (redoResult.Result.Type == TelriDor.Web.Core.Billings.MsgType.WithOk)
                    {
                        #region 操作日志
                        // The AutoPass log is written only when posting returns WithOk.
                        RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID ?? 0, input.DID ?? 0, input.TotalMoney ?? decimal.Zero, BillOperationType.AutoPass, false);//此处未重载保存，所以标志为false
                        #endregion
                    }
                    // The returned result is marked AuditedPass with this bill number even when
                    // posting did not succeed.
                    redoResult.Result.AuditStatu = IfAuditStatus.AuditedPass;
                    redoResult.Result.BillNumberid = input.BillNumberId;
                    return redoResult;
                }
            }
            // NotSet gives "no audit needed". Otherwise "audit complete" appears only when it is
            // not a draft, both steps succeeded and the maker passed; for example, that happens
            // when auto-pass is off. Any other case reports "submitted for audit".
            string extension = !result.Result(AuditingResult.NotSet) ? (input.Draft || !result.IsSuccess() || !makerResult.IsSuccess() || makerResult.IfAudit != IfAuditStatus.AuditedPass ? "\n 单据已经提交审核！" : "\n 单据审核完成！") : "\n 单据无需审核！";
            // The audit message travels in MetaData, while Message reports a successful save.
            return new BillResultOutput(new BillHandleResult() { BillNumberid = reasonParam.BillNumberId, State = BillHandleState.Success, Type =  TelriDor.Web.Core.Billings.MsgType.WithOk, MetaData = result.Msg, Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + extension });
        }
        #endregion
    }
}
