/*
 * Handles sales-return bills. Incoming input is validated and rewritten in place, mapped to a
 * domain entity, and handed to the domain service to save or post. Stored bills are reloaded into
 * output DTOs and enriched with receivable and payable totals, multi-account details, user-defined
 * fields, serial columns, assistant units and stock quantities. Save, Pass and Auditing all run
 * PrepareData before mapping, so their results depend on its normalized values. Auditing can call
 * Pass, and Pass in all-modify mode calls LoadBill. Save and Pass turn exceptions into
 * BillResultOutput, while the load and print paths let them propagate.
 */
using Galbenia.AutoMappers;
using Castle.Core;
using TelriDor.DbConnection;
using TelriDor.PushMessageSDK;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Sale.SaleBackBill;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Sale.SaleBackBill.Dtos;
using TelriDor.Web.CoreModules.Core.Sale.SaleBackBill.Domain;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Serial;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleBackBill
{
    /// <summary>
    /// 销售退货单应用服务层。
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class SaleBackBillAppService : BillBaseAppService, ISaleBackBillAppService
    {
        /// <summary>
        /// Product-type helper, resolved from the container, that supplies custom assistant units
        /// per product and converts a quantity into its assistant-unit form.
        /// </summary>
        private PTypeAsBillAppService ptypeAsBillApp;
        /// <summary>
        /// Built in the constructor from the base class's logger, define manager, database factory
        /// and session; Auditing uses it to copy user-defined header and detail data into audit
        /// parameters.
        /// </summary>
        protected BillAppUtils billAppUtils;
        /// <summary>
        /// Mapper taken from the base configuration; it drives every input-to-entity and
        /// entity-to-output conversion in this service.
        /// </summary>
        private readonly ICreateMapper mapper;
        protected IGalbeniaObjectMapper _mapper;
        /// <summary>
        /// The only collaborator injected through the constructor; Pass hands all-modify requests
        /// to it instead of the domain service.
        /// </summary>
        protected SaleBackBillAllModifyProvider _saleBackBillAllModifyProvider;

        /// <summary>
        /// 销售退货领域服务
        /// </summary>
        public Core.Sale.SaleBackBill.Domain.ISaleBackBillDomainService SaleBackBillDomainService
        {
            // A get-only auto-property, so it can be assigned only in the constructor and stays
            // fixed for the service's lifetime.
            get;
        }

        /// <summary>
        /// 应用计算
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator
        {
            // Get-only like the domain service property; it is used for currency conversion,
            // multi-account conversion and maker lookup during PrepareData.
            get;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="billAppConfig"></param>
        public SaleBackBillAppService(IBillAppConfiguration billAppConfig,SaleBackBillAllModifyProvider saleBackBillAllModifyProvider)
            : base(billAppConfig)
        {
            // These services are resolved from the container when the service is constructed
            // rather than injected, so the container must be able to resolve them by then.
            SaleBackBillDomainService = IocManager.Resolve<Core.Sale.SaleBackBill.Domain.ISaleBackBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();
            mapper = this.Configuration.Maper;
            // Depends on base-class members (Logger, defineManager, Configuration, session), so it
            // must run after the base constructor has initialized them.
            this.billAppUtils = new BillAppUtils(this.Logger, defineManager, this.Configuration.DBFactory,session);
            _saleBackBillAllModifyProvider = saleBackBillAllModifyProvider;
            _mapper =IocInstance.Resolve<IGalbeniaObjectMapper>();

        }
        #region 保存
        /// <summary>
        /// 单据保存
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(Dtos.SaleBackBillInput input)
        {
            //验证
            if (!input.IsValid)
            {
                // Invalid input returns its own validation result at once, before ValueHandler or
                // PrepareData can alter it.
                return input.AsResult();
            }

            // Both handled and unexpected exceptions are caught below and returned as a result
            // object, so callers of Save never see an exception.
            try
            {
                //如果需要，先计算明细的字段，尤其是能计算的字段
                if (ValueHandler != null)
                {
                    // Runs before PrepareData so that derived detail fields are filled before
                    // totals are recomputed from them.
                    ValueHandler.HandleObject(new object[] { input });
                }
                //处理传入数据
                this.PrepareData(input);

                //客户资料验证
                var btypeWithBillServiceConfiguration = new BtypeWithBillServiceConfiguration(UserConfigSetting.UsedThirdPartyPay);
                // A new customer-check service is built on every save and configured with the
                // third-party-pay setting that DealBIDAndDealBID also reads.
                var btypeWithBillService = new BtypeWithBillService();
                btypeWithBillService.Initialize(btypeWithBillServiceConfiguration);
                var btypeWithBillServiceProvider = btypeWithBillService;
                // Runs after PrepareData, so when third-party pay is off, BID has already been
                // copied from DealBID. A null BID or DealBID is passed as 0.
                var checkBtype = btypeWithBillServiceProvider.CheckBIDEqDealBID(input.DealBID ?? 0, input.BID ?? 0);
                if (!checkBtype.IsSuccess())
                {
                    // A failed customer check stops the save before anything is mapped or written.
                    return BillResultOutput.Failed(checkBtype.Msg);
                }

                //保存业务单据
                var entity = mapper.Map<Core.Sale.SaleBackBill.Domain.SaleBackBillEntity>(input);

                // The domain service returns a result object; a null result is treated as a
                // failure and logged with the bill code.
                var savehandlResult = SaleBackBillDomainService.Save(entity);
                if (savehandlResult != null)
                {
                    // Wraps the domain result as is, so its type, message and bill id reach the
                    // caller unchanged.
                    return new BillResultOutput(savehandlResult);
                }
                else
                {
                    Logger.Error("单据保存失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据保存失败！");
                }
            }
            catch (BillHandleResultException ex)
            {
                // The exception carries its own handle result, which is returned to the caller in
                // place of a generic error message.
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns an error id; when it is non-empty it is appended to the
                // message so the user can quote it.
                var errorID = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                // With an error id of "X1" the message becomes the failure text followed by the
                // exception-id label and X1; with an empty id only the failure text remains.
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(errorID) ? "异常ID：" + errorID : string.Empty));
            }
        }
        #endregion
        #region 过账
        /// <summary>
        /// 单据过账
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Pass(Dtos.SaleBackBillInput input)
        {
            //验证
            if (!input.IsValid)
            {
                // Same early validation exit as Save.
                return input.AsResult();
            }

            // Exceptions are turned into results as in Save; the all-modify branch below also runs
            // inside this guard.
            try
            {
                //处理传入数据
                if (ValueHandler != null)
                {
                    ValueHandler.HandleObject(new object[] { input });
                }
                // Unlike Save, Pass skips the customer BID/DealBID check after preparing the data.
                this.PrepareData(input);
                var entity = mapper.Map<Core.Sale.SaleBackBill.Domain.SaleBackBillEntity>(input);
                //处理全字段修改单据
                if (input.IsAllModify)
                {
                    //查询原始数据
                    var appBill = LoadBill(input.BillNumberID);
                    //转化成录入数据
                    var fullModifyInput = mapper.Map<SaleBackBillInput>(appBill, cfg =>
                    {
                        // This mapping configuration is built on each call. It converts the stored
                        // bill's output shape, its details and its user-defined index and detail
                        // DTOs back into input form.
                        cfg.CreateAutoAttributeMaps(typeof(SaleBackBillInput));
                        cfg.CreateMap<SaleBackBillOutputDetail, SaleBackBillDetailInput>();
                        cfg.CreateAutoAttributeMaps(typeof(UserDefineBillIndexDto));
                        cfg.CreateAutoAttributeMaps(typeof(UserDefineBillDetailDto));

                    });
                    // The stored version travels alongside the edited input, so the all-modify
                    // provider receives both the old and the new bill.
                    input.AllModifyInput = fullModifyInput;
                    // The all-modify path returns here, so the domain service's Pass and the
                    // message push below do not run for it.
                    return _saleBackBillAllModifyProvider.AllModify(input);
                }

                //保存业务单据数据
                var handleResult = SaleBackBillDomainService.Pass(entity);

                // A null domain result is logged and reported as a posting failure.
                if (handleResult != null)
                {
                    //消息推送
                    if (handleResult.Type == MsgType.WithOk && UserConfigSetting.isallchannel)
                    {
                        SendPostMessage sendPost = new SendPostMessage();
                        if (handleResult.BillNumberid > 0)
                        {
                            // A push message is sent only for a successful post, with the
                            // all-channel setting on and a positive bill id. The id is narrowed to
                            // int for the call.
                            sendPost.QQDSendMessage(Convert.ToInt32(handleResult.BillNumberid), "draft", "post", (int)input.BillType, 1, 0);
                        }
                    }
                    // The push message does not change what is returned; the domain result is
                    // wrapped as is.
                    return new BillResultOutput(handleResult);
                }
                else
                {
                    Logger.Error("单据过账失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据过账失败！");
                }

            }
            catch (BillHandleResultException ex)
            {
                // Domain-raised handle results are returned as they are, as in Save.
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var errorId = Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                // Adds the logged error id to the message as in Save.
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(errorId) ? "异常ID：" + errorId : string.Empty));
            }
        }
        #endregion
        #region 单据加载
        /// <summary>
        /// 加载一张单据的数据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public SaleBackBillOutput LoadBill(long billNumberID)
        {
            // Loads the entity and maps it to output. Each later step fills extra fields on that
            // same output object, so the order only matters for the steps that read earlier
            // results.
            var entity = SaleBackBillDomainService.LoadBill(billNumberID);
            //处理业务单据
            SaleBackBillOutput appReult = mapper.Map<SaleBackBillOutput>(entity);
            // Receivable and payable figures are looked up separately by customer, stock and
            // currency ids for this bill type. They are not read from the stored bill.
            var ysyfData = this.appService.GetBtypeArapInfo(appReult.BID, appReult.SID, appReult.CID, this.Configuration.BillType);
            appReult.ARTotal = ysyfData.ARTotal;
            appReult.APTotal = ysyfData.APTotal;
            appReult.PreARTotal = ysyfData.PreARTotal;
            appReult.PreAPTotal = ysyfData.PreAPTotal;
            appReult.ArapBalance = ysyfData.ArapBalance;
            // An AlertDay of 9999 or below zero is cleared to null; for example 9999 becomes null,
            // -1 becomes null, and 5 stays 5.
            appReult.AlertDay = appReult.AlertDay == 9999 || appReult.AlertDay < 0 ? null : appReult.AlertDay;
            var detailData = appReult.Details;
            var provider = new QueryBillUserDefineDataProvider();

            // The connection is opened only for the multi-account and header binding step and is
            // disposed before the detail-level queries, which use their own access.
            using (var conn = this.IocManager.Resolve<IDbContextFactory>().Create())
            {
                MultipleAccount(appReult, provider, conn);
            }

            var childrenQueryParams = new QueryBillUserDefineDetailsDto
            {
                BillNumberId = appReult.BillNumberID,
                BillType = appReult.BillType
            };
            // User-defined detail data, serial columns, assistant units and stock figures are each
            // fetched once for the whole bill and then matched to each detail row.
            var getDetails = provider.GetDetailsData(childrenQueryParams);

            var serPro = new SerialProvider();
            var serialProviderParams = new SerialProvider_InParams()
            {
                BillNumberId = appReult.BillNumberID.ToString(),
                billtype = Configuration.BillType.ToBillType()
            };
            var serialList = serPro.GetSerialColumns(serialProviderParams);
            if (detailData.Count > 0)
            {
                // Keyed by product id (PID). Stock figures are keyed by detail row id, so a row
                // gets assistant units only if its product has them and stock values only if its
                // id was returned.
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(billNumberID, this.Configuration.BillType);
                var virtualStockDatas = MultGoodsStocksQTYAndVirtualStockQty(appReult);
                detailData.ForEach(item =>
                {
                    provider.SetUserDefineDetailsDataBinder(getDetails, item);
                    //进行序列号处理
                    serPro.SetSerialColumns(serialList, item, 0);
                    //进行多辅计量单位信息的处理
                    var customAssistant = new List<Assistant>();
                    if (assistant.TryGetValue(item.PID, out customAssistant))
                    {
                        item.CustomAssistantUnits = customAssistant;
                        // Converts the row's quantity into its assistant-unit form using that
                        // product's unit list.
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, customAssistant);
                    }
                    PtypeStockDto virtualStockData;
                    if (virtualStockDatas.TryGetValue(item.ID, out virtualStockData))
                    {
                        // Rows without a stock entry keep whatever the mapper set for these
                        // fields.
                        item.VirtualstockQty = virtualStockData.VirtualStockQTY;
                        item.AccountQty = virtualStockData.AccountQTY;
                    }
                });
            }
            // Uses the configured grid type when it is positive; otherwise it falls back to 3.
            appReult.GridType = UserConfigSetting.Gridtype > 0 ? UserConfigSetting.Gridtype : 3;
            return appReult;
        }

        #endregion
        #region 批量打印
        /// <summary>
        /// 批量打印
        /// </summary>
        /// <returns></returns>
        public List<SaleBackBillOutput> BacthPrintBill(BillNumberIdDto billNumberIDList)
        {
            // Builds the same enriched output as LoadBill for each requested id, but shares one
            // connection and batches the assistant-unit and stock lookups across all bills.
            var outputs = new List<SaleBackBillOutput>();
            using (var conn = this.IocManager.Resolve<IDbContextFactory>().Create())
            {
                // Bill ids are joined with commas so that assistant units for every bill come from
                // a single query.
                var string_billNumerIds = string.Join(",", billNumberIDList.BillNumerId);
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(string_billNumerIds, this.Configuration.BillType,conn);
                for (int i = 0; i < billNumberIDList.BillNumerId.Count; i++)
                {
                    var item = billNumberIDList.BillNumerId[i];
                    // Each bill is loaded through the batch-print domain method on the shared
                    // connection, in the order the ids were given.
                    var entity = SaleBackBillDomainService.BacthPrintBill(item, conn);
                    SaleBackBillOutput appReult = mapper.Map<SaleBackBillOutput>(entity);
                    var ysyfData = this.appService.GetBtypeArapInfo(appReult.BID, appReult.SID, appReult.CID, this.Configuration.BillType);
                    appReult.ARTotal = ysyfData.ARTotal;
                    appReult.APTotal = ysyfData.APTotal;
                    appReult.PreARTotal = ysyfData.PreARTotal;
                    appReult.PreAPTotal = ysyfData.PreAPTotal;
                    appReult.ArapBalance = ysyfData.ArapBalance;
                    appReult.AlertDay = appReult.AlertDay == 9999 || appReult.AlertDay < 0 ? null : appReult.AlertDay;
                    var detailData = appReult.Details;
                    var provider = new QueryBillUserDefineDataProvider();

                    // Reuses the open connection, unlike LoadBill, which opens one just for this
                    // step.
                    MultipleAccount(appReult, provider, conn);
                    var childrenQueryParams = new QueryBillUserDefineDetailsDto
                    {
                        BillNumberId = appReult.BillNumberID,
                        BillType = appReult.BillType
                    };
                    // Uses the list variant with the shared connection; LoadBill uses
                    // GetDetailsData without one.
                    var getDetails = provider.GetDetailsDataList(childrenQueryParams, conn);

                    var serPro = new SerialProvider();
                    var serialProviderParams = new SerialProvider_InParams()
                    {
                        BillNumberId = appReult.BillNumberID.ToString(),
                        billtype = Configuration.BillType.ToBillType()
                    };
                    var serialList = serPro.GetSerialColumns(serialProviderParams);
                    if (detailData.Count > 0)
                    {
                        detailData.ForEach(o =>
                        {
                            provider.SetUserDefineDetailsDataBinder(getDetails, o);
                            //进行序列号处理
                            serPro.SetSerialColumns(serialList, o, 0);
                            //进行多辅计量单位信息的处理
                            var customAssistant = new List<Assistant>();
                            if (assistant.TryGetValue(o.PID, out customAssistant))
                            {
                                o.CustomAssistantUnits = customAssistant;
                                o.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(o.Qty, customAssistant);
                            }
                        });

                    }

                    appReult.GridType = UserConfigSetting.Gridtype > 0 ? UserConfigSetting.Gridtype : 3;
                    outputs.Add(appReult);
                }
                // Stock is queried once, after every bill is built, for the distinct detail keys
                // of all bills.
                var stockDatas = BacthMultGoodsStocksQTYAndVirtualStockQty(outputs, conn);
                foreach (var item in outputs)
                {
                    if (item.Details.Count > 0)
                    {
                        item.Details.ForEach(data =>
                        {
                            PtypeStockDto virtualstockdata;
                            // Must be built exactly as keyID is in
                            // BacthMultGoodsStocksQTYAndVirtualStockQty, field for field and
                            // separator for separator, or no row will find its stock entry.
                            var keynames = data.PID + "-" + item.BillType + "-" + item.SID + "-" + data.KID + "-" + data.ItemID + "-" + data.ProduceDate + "-" + data.ValidDate + "-" + data.CargoID + "-" + data.GoodsNumber + data.UID + "-" + data.MUID + "-" + data.GoodsCostPrice;
                            if (stockDatas.TryGetValue(keynames, out virtualstockdata))
                            {
                                // A matched row is first reset to 0, so a null dictionary value
                                // leaves it at zero rather than at its mapped value; unmatched
                                // rows are left alone.
                                data.VirtualstockQty = 0;
                                data.AccountQty = 0;
                                if (virtualstockdata != null)
                                {
                                    data.VirtualstockQty = virtualstockdata.VirtualStockQTY;
                                    data.AccountQty = virtualstockdata.AccountQTY;
                                }
                            }
                        });
                    }
                }
            }

            return outputs;

        }



        /// <summary>
        /// 设置多账户结算信息
        /// </summary>
        /// <param name="appReult"></param>
        /// <param name="provider"></param>
        /// <param name="conn"></param>
        void MultipleAccount(SaleBackBillOutput appReult, QueryBillUserDefineDataProvider provider
            , IDbContext conn)
        {
            // IfMulAccount is sent as 1 or 0 rather than as a bool.
            var param = new MultipleAccountQueryParams
            {
                AId = appReult.AID
                    ,
                BillnumberId = appReult.BillNumberID
                    ,
                BillType = (int)appReult.BillType
                    ,
                IfMulAccount = appReult.IfMulAccount ? 1 : 0
            };

            // Replaces the output's multi-account list with the account details read through the
            // given connection.
            appReult.MultAType =
                IocManager.Resolve<MultipleAccountAsBillService>().GetAtypeDetails(conn, param);

            // Header user-defined data is looked up by these customer, department, employee and
            // stock ids and bound straight onto the output.
            var indexQueryParams = new QueryBillSelectorIndexDto
            {
                BId = appReult.BID,
                BillNumberId = appReult.BillNumberID,
                BillType = appReult.BillType,
                DealBId = appReult.DealBID,
                DId = appReult.DID,
                EId = appReult.EID,
                KId = appReult.KInID
            };
            provider.UserDefineIndexDataBind(indexQueryParams, appReult);
        }

        /// <summary>
        /// 获取可用库存和虚拟库存信息
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, PtypeStockDto> BacthMultGoodsStocksQTYAndVirtualStockQty(List<SaleBackBillOutput> dtoList, IDbContext conn)
        {
            // A null or empty bill list yields an empty dictionary, so the print loop matches
            // nothing.
            if (dtoList == null || !(dtoList.Count > 0))
                return new Dictionary<string, PtypeStockDto>();
            var plist = new List<PtypeStockDto>();
            foreach (var dto in dtoList)
            {
                var details = dto.Details;
                if (details == null || !(details.Count > 0))
                {
                    return new Dictionary<string, PtypeStockDto>();
                }
                details.ForEach(item =>
                {
                    PtypeStockDto ptypeDto = new PtypeStockDto { };
                    ptypeDto.__rowIndex = item.ID;
                    // Composite key of product, bill type, stock, detail stock, item, dates,
                    // cargo, goods number, units and cost price. It is used both to remove
                    // duplicates here and to match rows in BacthPrintBill.
                    ptypeDto.keyID = item.PID + "-" + dto.BillType + "-" + dto.SID + "-" + item.KID + "-" + item.ItemID + "-" + item.ProduceDate + "-" + item.ValidDate + "-" + item.CargoID + "-" + item.GoodsNumber + item.UID + "-" + item.MUID + "-" + item.GoodsCostPrice;
                    ptypeDto.PID = item.PID;
                    ptypeDto.BillType = dto.BillType;
                    ptypeDto.SID = dto.SID;
                    ptypeDto.KID = item.KID;
                    ptypeDto.ItemID = item.ItemID;
                    ptypeDto.ProduceDate = item.ProduceDate;
                    ptypeDto.ValidDate = item.ValidDate;
                    ptypeDto.CargoID = item.CargoID;
                    ptypeDto.GoodsNumber = item.GoodsNumber;
                    ptypeDto.BaseUnitID = item.UID;
                    ptypeDto.MUID = item.MUID;
                    ptypeDto.GoodsCostPrice = item.GoodsCostPrice;
                    // Only the first row with a given key is queried, so identical lines across
                    // bills share one stock entry and ToDictionary below gets unique keys.
                    if (plist.Where(s => s.keyID == ptypeDto.keyID).Count() == 0)
                    {
                        plist.Add(ptypeDto);
                    }
                });
            }
            // The returned stock records are keyed by their keyID so print rows can look them up
            // by the same composite string.
            return appService.BacthMultGoodsStocksQTYAndVirtualStockQty(plist, conn)
                        .ToDictionary(key => key.keyID, keydata => keydata);
        }
        /// <summary>
        /// 获取可用库存和虚拟库存信息
        /// </summary>
        /// <returns></returns>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(SaleBackBillOutput dto)
        {
            // A null bill or a bill with no details returns an empty dictionary, so LoadBill
            // leaves every row's stock fields as mapped.
            if (dto == null)
                return new Dictionary<int, PtypeStockDto>();

            var details = dto.Details;
            if (details == null || !(details.Count > 0))
            {
                return new Dictionary<int, PtypeStockDto>();
            }

            var plist = new List<PtypeStockDto>();
            details.ForEach(item =>
            {
                PtypeStockDto ptypeDto = new PtypeStockDto { };
                // The detail row id is carried as the row index so the results can be matched back
                // to rows by id rather than by a composite key.
                ptypeDto.__rowIndex = item.ID;
                ptypeDto.PID = item.PID;
                ptypeDto.BillType = dto.BillType;
                ptypeDto.SID = dto.SID;
                ptypeDto.KID = item.KID;
                ptypeDto.ItemID = item.ItemID;
                ptypeDto.ProduceDate = item.ProduceDate;
                ptypeDto.ValidDate = item.ValidDate;
                ptypeDto.CargoID = item.CargoID;
                ptypeDto.GoodsNumber = item.GoodsNumber;
                ptypeDto.BaseUnitID = item.UID;
                ptypeDto.MUID = item.MUID;
                ptypeDto.GoodsCostPrice = item.GoodsCostPrice;
                plist.Add(ptypeDto);

            });
            // Unlike the batch version, rows are not de-duplicated here and the service is called
            // with false; results are keyed by row index.
            return appService.MultGoodsStocksQTYAndVirtualStockQty(plist, false).ToDictionary(key => key.__rowIndex, keydata => keydata);

        }
        #endregion


        #region 红冲

        /// <summary>
        /// 红冲
        /// </summary>
        /// <param name="redWordParamsInput"></param>
        /// <param name="skipconfirm"></param>
        /// <returns></returns>
        public BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false)
        {
            // Red-word reversal is delegated entirely to a new BillAuditRedWord instance per call;
            // skipconfirm is passed through unchanged.
            return new BillAuditRedWord().RedWord(redWordParamsInput, skipconfirm);
        }

        #endregion
        #region 处理单据保存及过账时传入的数据
        /// <summary>
        /// Rewrites the input in place before mapping. It reads Details[0], so the input must have
        /// at least one detail row, otherwise indexing throws, which Save and Pass report as an
        /// exception result.
        /// </summary>
        private void PrepareData(SaleBackBillInput input)
        {
            //自动生成摘要
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].FullName, input.DealBName, input.EFullName);

            //先计算多账户，因为需要后续的计算需要依赖多账户汇总的值
            CaculateMultAtype(input);

            //处理验证关系
            DealChecke(input);

            //计算一下账户金额，余额--在保存过账之前必须要重新计算账户余额；
            CaculateMoney(input);

            //处理供应商和结算供应商字段
            DealBIDAndDealBID(input);

            // Runs last, after amounts and ids are settled, and only changes cargo fields.
            PacketCargoID(input);
        }

        //处理导入单据明细的货位信息
        private void PacketCargoID(SaleBackBillInput input)
        {
            // Only input with ImportType 1060 gets its cargo fields rewritten; all other input
            // keeps the cargo it came with.
            if (input.ImportType != 1060) return;

            // The full cargo list is fetched once and searched for each detail row.
            var listCargoID = appService.GetCargoList();

            foreach (var item in input.Details)
            {
                // Takes the first entry matching product, stock, goods number and both dates; if
                // several match, list order decides.
                var getGoodList = listCargoID.Where(s => s.PID == item.PID && s.KID == item.KID && s.GoodsNumber == item.GoodsNumber
                   && s.ProduceDate == item.ProduceDate && s.ValidDate == item.ValidDate).FirstOrDefault();
                if (getGoodList != null)
                {
                    item.CargoID = getGoodList.CargoID;
                    item.CargofullName = getGoodList.CargoFullName;
                }
                else
                {
                    // With no match, the stock's default cargo is used; KID is converted to int
                    // for this lookup.
                    var cargo = appService.GetStockAndDefaultCargo(Convert.ToInt32(item.KID));
                    item.CargoID = cargo.CargoID;
                    item.CargofullName = cargo.CargoFullName;
                }
            }
        }

        //处理供应商和结算供应商字段数据
        private void DealBIDAndDealBID(SaleBackBillInput input)
        {
            // When third-party pay is off, the customer is forced to the settlement customer. With
            // it on, the two may differ, and Save's CheckBIDEqDealBID check decides whether that
            // is allowed.
            if (!UserConfigSetting.UsedThirdPartyPay && input.BID != input.DealBID)
            {
                input.BID = input.DealBID;
            }
        }


        //处理自动生成的摘要
        private string AutoCreateComment(string comment, string fullname, string dealbname, string efullname)
        {
            // An auto comment is generated only when the comment is empty and the auto-resume
            // setting is on. A non-empty comment is always kept, and otherwise the result is an
            // empty string rather than null.
            if (String.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                // Placeholder order differs from argument order. With dealbname "A", fullname "B"
                // and efullname "C", the result is "【B】销售退货【A】等：C".
                return String.Format("【{1}】销售退货【{0}】等：{2}", dealbname, fullname, efullname);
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



        //处理多币种金额
        private void CaculateMultAtype(SaleBackBillInput input)
        {
            //处理多账户，需要先计算转换过来的人民币金额Between CID = 0
            if (input.MultAType != null || input.AID != 0)
            {
                // Filled by reference while the multi-account rows are converted, then stored as
                // the bill's total received amount.
                decimal TotalInMoney = 0;
                input.MultAType =
                    PublicAppCaculator.ConvertAtype(input.MultAType, input.CID ?? 0, input.Rate ?? 0, ref TotalInMoney);
                input.TotalInMoney = TotalInMoney;
            }
            else
            {
                // With no multi-account data, the total is converted from the original-currency
                // NTotalInMoney instead; a null amount is treated as 0.
                input.TotalInMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NTotalInMoney ?? 0, input.Rate ?? 0, new[] { "0" });
            }
        }

        //处理单位和审核人的关系
        private void DealChecke(SaleBackBillInput input)
        {
            // An empty maker name leaves Maker and MakerName untouched.
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                var id = 0;
                var checkName = string.Empty;
                // Both the id and the name come back through ref, so the stored maker name is
                // replaced by the resolved one.
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref id, ref checkName);
                input.Maker = id;
                input.MakerName = checkName;
            }
        }

        //计算金额
        private void CaculateMoney(SaleBackBillInput input)
        {
            // The preferential amount is converted from its original-currency value before the
            // detail loop runs.
            input.PreferenceMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney ?? 0, input.Rate ?? 0, new[] { "0" });
            if (input.IsIni)
            {
                if (input.NCompleteTotal.HasValue)
                {
                    // Rounded to total precision before conversion, so IniNCompleteTotal and the
                    // settlement comparisons below use the rounded value.
                    input.NCompleteTotal = input.NCompleteTotal.Value.ToTotal();
                }
                input.IniCompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, input.NCompleteTotal ?? 0, input.Rate ?? 0, new[] { "0" });
                input.IniNCompleteTotal = input.NCompleteTotal;
            }
            // All bill-level totals are zeroed and rebuilt from the detail rows, so totals sent by
            // the client are never kept.
            input.TotalQty = 0;
            input.TotalMoney = 0;
            input.NTotalMoney = 0;
            input.ServiceDiscountMoney = 0;
            input.NServiceDiscountMoney = 0;
            input.DiscountMoney = 0;
            input.NDiscountMoney = 0;
            input.TaxMoney = 0;
            input.NTaxMoney = 0;
            decimal? initotalcompleteqty = 0;
            foreach (var item in input.Details)
            {

                if (item.Qty.HasValue)
                {
                    // Each detail amount is rounded before it is added, so the bill totals equal
                    // the sums of the rounded row values.
                    item.Qty = item.Qty.Value.ToQty();
                }
                if (item.TaxTotal.HasValue)
                {
                    item.TaxTotal = item.TaxTotal.Value.ToTotal();
                }
                if (item.NTaxTotal.HasValue)
                {
                    item.NTaxTotal = item.NTaxTotal.Value.ToTotal();
                }
                // Null row values add 0 to the totals.
                input.TotalQty = input.TotalQty + (item.Qty.HasValue ? Convert.ToDecimal(item.Qty) : 0);
                input.TotalMoney = input.TotalMoney + (item.TaxTotal.HasValue ? Convert.ToDecimal(item.TaxTotal) : 0);
                input.NTotalMoney = input.NTotalMoney + (item.NTaxTotal.HasValue ? Convert.ToDecimal(item.NTaxTotal) : 0);

                if (input.IsIni)
                {
                    if (item.CompleteQTY.HasValue)
                    {
                        item.CompleteQTY = item.CompleteQTY.Value.ToQty();
                    }
                    if (item.NMPrice.HasValue)
                    {
                        item.NMPrice = item.NMPrice.Value.ToPrice();
                    }
                    item.IniCompleteQTY = item.CompleteQTY;
                    // If either CompleteQTY or NMPrice is null, the product is null and the
                    // conversion below gets 0. For example, 2 units at 3.5 give 7.
                    item.IniNCompleteTotal = item.CompleteQTY * item.NMPrice;
                    item.IniCompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, item.IniNCompleteTotal ?? 0, input.Rate ?? 0, new[] { "0" });
                    // NCompleteTotal receives the original-currency amount; CompleteTotal
                    // receives the converted one.
                    item.NCompleteTotal = item.IniNCompleteTotal;
                    item.CompleteTotal = item.IniCompleteTotal;
                    // Sums settled quantities across the rows; this sum decides the settlement
                    // style below.
                    initotalcompleteqty = initotalcompleteqty + (item.CompleteQTY ?? 0);
                }

                if (item.DiscountTotal.HasValue)
                {
                    item.DiscountTotal = item.DiscountTotal.Value.ToTotal();
                }
                if (item.NDiscountTotal.HasValue)
                {
                    item.NDiscountTotal = item.NDiscountTotal.Value.ToTotal();
                }
                if (item.TaxMoney.HasValue)
                {
                    item.TaxMoney = item.TaxMoney.Value.ToTotal();
                }
                if (item.NTaxMoney.HasValue)
                {
                    item.NTaxMoney = item.NTaxMoney.Value.ToTotal();
                }
                if (item.IsService)
                {
                    // Discounts on service rows go into the service discount totals; all other
                    // rows feed DiscountMoney and NDiscountMoney.
                    input.ServiceDiscountMoney = input.ServiceDiscountMoney + (item.DiscountTotal.HasValue ? Convert.ToDecimal(item.DiscountTotal) : 0);
                    input.NServiceDiscountMoney = input.NServiceDiscountMoney + (item.NDiscountTotal.HasValue ? Convert.ToDecimal(item.NDiscountTotal) : 0);
                }
                else
                {
                    input.DiscountMoney = input.DiscountMoney + (item.DiscountTotal.HasValue ? Convert.ToDecimal(item.DiscountTotal) : 0);
                    input.NDiscountMoney = input.NDiscountMoney + (item.NDiscountTotal.HasValue ? Convert.ToDecimal(item.NDiscountTotal) : 0);
                }
                input.TaxMoney = input.TaxMoney + (item.TaxMoney.HasValue ? Convert.ToDecimal(item.TaxMoney) : 0);

                input.NTaxMoney = input.NTaxMoney + (item.NTaxMoney.HasValue ? Convert.ToDecimal(item.NTaxMoney) : 0);
            }
            if (input.IsIni)
            {
                // With no settled amount and no settled quantity, both style and state are 0.
                if (input.NCompleteTotal == 0 && initotalcompleteqty == 0)
                {
                    input.SettleStyle = 0;
                    input.SettleState = 0;
                }
                else if (input.NCompleteTotal != 0 && initotalcompleteqty == 0)
                {
                    // Style 1 is amount-only settlement. For example, NCompleteTotal 50 against
                    // NTotalMoney 100 gives state 1, and 100 against 100 gives state 2. When the
                    // settled amount exceeds the total, the state is left as it was.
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
                else if (initotalcompleteqty > 0)
                {
                    // Style 2 applies whenever any settled quantity was given, using the same
                    // amount comparison for the state.
                    input.SettleStyle = 2;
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
        }
        #endregion
        #region 审核

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(SaleBackBillInput input)
        {

            // A null input or an unsaved bill (BillNumberID of 0 or less) returns an error result
            // before anything is prepared.
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = String.Format("数据异常：{0}", "SaleBackBillInput")

                });
            }
            if (input.BillNumberID <= 0)
            {
                return new BillResultOutput(new BillHandleResult
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }

            //处理录入数据
            PrepareData(input);
            // A mapping configuration is built on every call to copy the input and its details
            // into audit parameters.
            var configAuditingReasonParamsAuditingReasonDetailsParams = new AutoMapper.MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<SaleBackBillInput, AuditingReasonParams>();
                configExpression.CreateMap<SaleBackBillDetailInput, AuditingReasonDetailsParams>();
            });
            var auditingReasonParams = configAuditingReasonParamsAuditingReasonDetailsParams.CreateMapper().Map<AuditingReasonParams>(input);

            //设置自定义表头
            this.billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, auditingReasonParams.UserDefineIndex);
            //自定义表体需区分是否分组
            this.billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, auditingReasonParams.UserDefineDetail);


            // The verify result controls the rest of the method: Error returns at once, success
            // may lead to auto-posting, and NotSet changes the final message.
            var auditResult = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(auditingReasonParams);

            if (auditResult.Result(AuditingResult.Error))
            {
               
                // The error message tells the user the bill stayed a draft and appends the audit
                // failure reason.
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = auditingReasonParams.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}",
                     input.BillCode, auditResult.Msg)
                });
            }
            // The submit-for-audit operation is logged before the maker check, whatever the later
            // outcome.
            RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0,
                input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.Auditing, true);

            var makerWatiAudit = IocManager.Resolve<IBillAuditingActionManager>();

            // Asks whether the maker may audit this bill directly; the answer feeds both
            // auto-posting and the final message.
            var checkIfCanAudit = makerWatiAudit.MakerAudit(new AuditingWayOfMakerParams
            {
                BillNumberID = input.BillNumberID,
                Maker = input.Maker ?? 0,
                BillType = input.BillType
            });

            if (auditResult.IsSuccess())
            {

                // Only when verification succeeded, the maker check succeeded and the status is
                // Auditing is the bill logged as passed audit.
                if (checkIfCanAudit.IsSuccess() && checkIfCanAudit.IfAudit == IfAuditStatus.Auditing)
                {
                    RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0,
                        input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.AuditedPass, true);

                    // A non-draft bill is posted at once when the auto-pass limit is set. Pass
                    // re-validates and runs PrepareData again on the same input.
                    if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        var passoutput = Pass(input);

                        if (passoutput.Result.Type == MsgType.WithOk)
                        {
                            // If the input has no bill id, the id comes from the posting result;
                            // the auto-pass log is written only for a successful post.
                            RecordBillOperationLog((input.BillNumberID <= 0 ? passoutput.Result.BillNumberid : input.BillNumberID), (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0,
                            input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.AutoPass, false);
                        }
                        // The audit status and the original bill id overwrite the posting result
                        // whether or not the post succeeded.
                        passoutput.Result.AuditStatu = IfAuditStatus.Auditing;
                        passoutput.Result.BillNumberid = input.BillNumberID;

                        return passoutput;
                    }
                }
            }

            //是否需要过账
            var passMsg = auditResult.Result(AuditingResult.NotSet) ? "\n 单据无需审核！" : !(input.Draft || !(auditResult.IsSuccess()) || !(checkIfCanAudit.IsSuccess()) ||
                                                                                              checkIfCanAudit.IfAudit != IfAuditStatus.Auditing) ? "\n 单据审核完成！" : "\n 单据已经提交审核！";
            // Reaching this point counts as success even when the bill is only submitted, and the
            // verify message is returned in MetaData.
            return new BillResultOutput(new BillHandleResult()
            {
                BillNumberid = auditingReasonParams.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = auditResult.Msg,
                Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + passMsg

            });
        }

        /// <summary>
        /// 加载一张单据的数据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public SaleBackBillOutput LoadAllModifyBill(long billNumberID)
        {
            // Returns exactly what LoadBill returns, with no all-modify-specific changes.
            var appReult = this.LoadBill(billNumberID);

            return appReult;
        }
        #endregion
    }
}
