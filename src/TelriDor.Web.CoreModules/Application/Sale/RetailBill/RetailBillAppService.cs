/*
 * Application-layer service for retail bills. It validates and normalises an incoming
 * RetailBillInput, maps it to a RetailBillEntity and hands it to the retail bill domain service to
 * save, post, audit or store a pre-promotion copy. It also loads saved bills back into
 * RetailBill_LoadBillDto with multi-account, user-defined, serial, assistant-unit and stock data
 * attached. Save, Pass, SaveBeforePromoteData and Auditing all prepare the input through
 * PrepareData, which recomputes totals, accounts, change, maker, BID and cargo in place before
 * mapping. LoadBill handles one bill at a time, while BacthPrintBill shares one connection and
 * batches its lookups across all requested bills.
 */
using AutoMapper;
using TelriDor;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.CoreModules.Application.Sale.RetailBill.Dtos;
using TelriDor.Web.CoreModules.Core.Sale.RetailBill.Domain;

using Castle.Core;
using Galbenia.AutoMappers;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;

using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;

using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine;
using System.Data;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.SaleModules;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Config;
namespace TelriDor.Web.CoreModules.Application.Sale.RetailBill
{
    /// <summary>
    /// 零售单据
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class RetailBillAppService : BillBaseAppService, IRetailBillAppService
    {
        /// <summary>
        /// Resolved once in the constructor. Used by LoadBill and BacthPrintBill to look up
        /// assistant units by product ID and to convert a row quantity into those units.
        /// </summary>
        private  TelriDor.Web.BillPublicService.Common.PTypeAsBillAppService ptypeAsBillApp = null;
        /// <summary>
        /// Built in the constructor from the base logger, define manager, database factory and
        /// session. Auditing uses it to copy the user-defined header and detail data onto the audit
        /// parameters.
        /// </summary>
        protected BillAppUtils billAppUtils = null;
        /// <summary>
        /// Shared mapper taken from the configuration. Every input-to-entity and domain-to-DTO map
        /// in this class goes through it, except Auditing, which builds its own mapper on each
        /// call.
        /// </summary>
        private ICreateMapper mapper = null;

        /// <summary>
        /// Domain service that does the actual save, pass, load and promotion work on
        /// RetailBillEntity; this class only prepares the input and maps the results.
        /// </summary>
        public IRetailBillDomainService RetailBillDomainService { get; }

        /// <summary>
        /// Provides the currency conversion, multi-account conversion and maker lookup that the
        /// PrepareData steps rely on.
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }

        public RetailBillAppService(IBillAppConfiguration billAppConfig) : base(billAppConfig)
        {
            // Dependencies are resolved from IocManager here rather than passed in, so the service
            // is fully usable once the constructor returns.
            RetailBillDomainService = IocManager.Resolve<IRetailBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            ptypeAsBillApp = IocManager.Resolve<TelriDor.Web.BillPublicService.Common.PTypeAsBillAppService>();
            this.mapper = Configuration.Maper;
            this.billAppUtils = new BillAppUtils(this.Logger, this.defineManager, base.Configuration.DBFactory, this.session);

        }

        /// <summary>
        /// 零售单据过账
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Pass(RetailBillInput input)
        {
            // This public entry always runs PrepareData; only Auditing uses the overload that
            // skips it, because its input has already been prepared.
            return Pass(input, true);
        }

        /// <summary>
        /// 零售单据过账，prepare为false时表头数据已处理
        /// </summary>
        private BillResultOutput Pass(RetailBillInput input, bool prepare)
        {
            // Invalid input returns its own validation result before anything is changed or
            // logged.
            if(!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                // ValueHandler is optional. When it is present, it processes the input before
                // preparation, so anything it changes is seen by PrepareData and by the mapper.
                if(ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }

                // PrepareData changes the input in place (totals, accounts, change, maker, BID,
                // cargo), so it must run before the input is mapped to the entity, and only once.
                if(prepare)
                {
                    PrepareData(input);
                }

                var entity = mapper.Map<RetailBillEntity>(input);

                // A null result from the domain service counts as a failure and is logged with the
                // bill code. A non-null result is returned unchanged, whatever state it reports.
                var handleResult = RetailBillDomainService.Pass(entity);

                if(handleResult != null)
                {
                    return new BillResultOutput(handleResult);
                }
                else
                {
                    Logger.Error("单据过账失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据过账失败！");
                }
            }
            catch(BillHandleResultException ex)
            {
                // BillHandleResultException carries a ready-made result from the domain layer, so
                // it is logged and returned as that result rather than as an exception.
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch(Exception ex)
            {
                // Any other exception is logged. When the logger returns a non-empty ID, that ID
                // is appended to the user message so the log entry can be found; otherwise only
                // the fixed failure text is returned.
                var exid = Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(exid) ? "异常ID：" + exid : string.Empty));
            }
        }

        /// <summary>
        /// 保存零售单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(RetailBillInput input)
        {
            // Same validation gate as Pass: an invalid input returns its own result.
            if(!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                ///验证业务对象数据合法性
                if(ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }
                // Preparation runs before the BID check. With third-party pay off,
                // DealBIDAndDealBID has already copied DealBID into BID, so the check compares
                // equal values.
                PrepareData(input);
                //验证单据数据是否合法
                var withBill = new BtypeWithBillServiceConfiguration(UserConfigSetting.UsedThirdPartyPay);
                // A new BtypeWithBillService is built for each save and configured with the
                // third-party pay setting before the check runs. Missing IDs are passed as 0.
                var service = new BtypeWithBillService();
                service.Initialize(withBill);
                var checkresult = service.CheckBIDEqDealBID(input.DealBID ?? 0, input.BID ?? 0);
                // A failed check stops the save and returns the check's message; nothing is mapped
                // or written.
                if(!checkresult.IsSuccess())
                {
                    return BillResultOutput.Failed(checkresult.Msg);
                }

                var entity = mapper.Map<RetailBillEntity>(input);
                // A null result from the domain save is reported as a failure, in the same way as
                // in Pass.
                var handleResult = RetailBillDomainService.Save(entity);
                if(handleResult != null)
                {
                    return new BillResultOutput(handleResult);
                }
                else
                {
                    Logger.Error("单据保存失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据保存失败！");
                }
            }
            catch(BillHandleResultException ex)
            {
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch(Exception ex)
            {
                // Exception handling follows the same pattern as Pass, with save-specific
                // messages.
                var exid = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(exid) ? "异常ID：" + exid : string.Empty));
            }
        }


        /// <summary>
        /// 加载指定单号的零售单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public RetailBill_LoadBillDto LoadBill(long billNumberID)
        {
            // The domain bill is mapped to the DTO first; every later step fills extra fields on
            // that DTO and its Details rows.
            var output = RetailBillDomainService.LoadBill(billNumberID);
            var appReult = mapper.Map<RetailBill_LoadBillDto>(output);

            var detailsdata = appReult.Details;

            var provider = new QueryBillUserDefineDataProvider();

            // This connection is used only for the multi-account and header user-defined queries.
            // It is disposed before the detail lookups, which are called without it.
            using(var conn = IocManager.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                //多账户
                MultipleAccountQueryParams inputmul = new MultipleAccountQueryParams()
                {
                    AId = appReult.AID,
                    BillnumberId = appReult.BillNumberID,
                    BillType = (int)appReult.BillType,
                    IfMulAccount = appReult.IfMulAccount ? 1 : 0
                };
                // Multi-account rows are fetched with IfMulAccount sent as 1 or 0 and are stored
                // on MultAType.
                appReult.MultAType = IocManager.Resolve<MultipleAccountAsBillService>().GetAtypeDetails(conn, inputmul);

                //表头自定义项数据
                var query = new QueryBillSelectorIndexDto()
                {
                    BId = appReult.BID,
                    BillNumberId = appReult.BillNumberID,
                    BillType = appReult.BillType,
                    DealBId = appReult.DealBID,
                    DId = appReult.DID,
                    EId = appReult.EID,
                    KId = appReult.KOutID
                };

                // Header user-defined values are bound onto the DTO using the IDs of the loaded
                // bill.
                provider.UserDefineIndexDataBind<RetailBill_LoadBillDto>(query, appReult);

            }
            //表体自定义项数据
            var querydetail = new QueryBillUserDefineDetailsDto()
            {
                BillNumberId = appReult.BillNumberID,
                BillType = appReult.BillType
            };
            // Detail user-defined data and serial-number columns are each fetched once per bill
            // and then applied row by row below.
            var getDetails = provider.GetDetailsData(querydetail);
            // 设置序列号列
            var serPro = new SerialProvider();
            var serialList = serPro.GetSerialColumns(new SerialProvider_InParams()
            {
                BillNumberId = appReult.BillNumberID.ToString(),
                billtype = appReult.BillType
            });
            // The stock and assistant lookups run only when the bill has detail rows; a bill with
            // no rows skips both queries.
            if(detailsdata.Count > 0)
            {
                // Stock figures come back keyed by detail row ID, so each row picks up its own
                // virtual and book quantity.
                var stockData = MultGoodsStocksQTYAndVirtualStockQty(appReult);
                // Assistant units come back keyed by product ID; the 305 argument is passed
                // through as it is.
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(billNumberID, 305);
                detailsdata.ForEach(item =>
                {
                    provider.SetUserDefineDetailsDataBinder(getDetails, item);
                    serPro.SetSerialColumns(serialList, item);
                    var unit = new List<TelriDor.Web.Models.Bill.Assistant>();
                    // TryGetValue replaces the placeholder list. Rows whose product has no
                    // assistant entry keep their mapped unit fields.
                    if(assistant.TryGetValue(item.PID, out unit))
                    {
                        item.CustomAssistantUnits = unit;
                        item.CustomAssistantUnit = this.ptypeAsBillApp.ConvertAssistant(item.Qty, unit);
                    }
                    TelriDor.Web.BillPublicService.Common.Dto.PtypeStockDto val = null;
                    // Rows with no stock entry keep the quantities that came from the mapping.
                    if(stockData.TryGetValue(item.ID, out val))
                    {
                        item.VirtualstockQty = val.VirtualStockQTY;
                        item.AccountQty = val.AccountQTY;
                    }
                });
            }
            // A configured grid type above 0 is used as is; 0 or a negative value falls back to 3.
            appReult.GridType = UserConfigSetting.Gridtype > 0 ? UserConfigSetting.Gridtype : 3;
            return appReult;
        }


        /// <summary>
        /// 批量打印零售单据
        /// </summary>
        /// <param name="billNumberIDList"></param>
        /// <returns></returns>
        public List<RetailBill_LoadBillDto> BacthPrintBill(BillNumberIdDto billNumberIDList)
        {
            // Loads every requested bill on one shared connection, then fills stock figures for
            // all of them with a single batched query after the loop.
            List<RetailBill_LoadBillDto> result = new List<RetailBill_LoadBillDto>();
            using(var conn = IocManager.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                // The bill IDs are joined into a comma-separated string, so IDs 7 and 9 give
                // "7,9". This lets assistant units for all bills come from one query.
                var datalist = string.Join(",", billNumberIDList.BillNumerId);
                //转换装配关系
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(datalist, 305, conn);
                // Bills are processed in the order given, so the result list keeps the input
                // order.
                for(int i = 0; i < billNumberIDList.BillNumerId.Count; i++)
                {
                    long billNumberID = billNumberIDList.BillNumerId[i];
                    // Each bill is loaded through the shared connection rather than through
                    // LoadBill, which would open its own connection.
                    var output = RetailBillDomainService.BacthPrintBill(billNumberID, conn);
                    var appReult = mapper.Map<RetailBill_LoadBillDto>(output);
                    var detailsdata = appReult.Details;


                    var provider = new QueryBillUserDefineDataProvider();
                    #region 多账户
                    // Multi-account and header user-defined data are filled by the helper on the
                    // shared connection.
                    MultipleAccount(appReult, provider, conn);
                    #endregion

                    //表体自定义项数据
                    var querydetail = new QueryBillUserDefineDetailsDto()
                    {
                        BillNumberId = appReult.BillNumberID,
                        BillType = appReult.BillType
                    };
                    var getDetails = provider.GetDetailsDataList(querydetail, conn);
                    // 设置序列号列
                    var serPro = new SerialProvider();
                    var serialList = serPro.GetSerialColumns(new SerialProvider_InParams()
                    {
                        BillNumberId = appReult.BillNumberID.ToString(),
                        billtype = appReult.BillType
                    }, conn);
                    // Unlike LoadBill, stock values are not set here; they are filled after all
                    // bills have been loaded.
                    if(detailsdata.Count > 0)
                    {
                        detailsdata.ForEach(item =>
                        {
                            provider.SetUserDefineDetailsDataBinder(getDetails, item);
                            serPro.SetSerialColumns(serialList, item);
                            var unit = new List<TelriDor.Web.Models.Bill.Assistant>();
                            if(assistant.TryGetValue(item.PID, out unit))
                            {
                                item.CustomAssistantUnits = unit;
                                item.CustomAssistantUnit = this.ptypeAsBillApp.ConvertAssistant(item.Qty, unit);
                            }
                        });
                    }
                    // Same grid-type fallback as LoadBill: values of 0 or less become 3.
                    appReult.GridType = UserConfigSetting.Gridtype > 0 ? UserConfigSetting.Gridtype : 3;
                    result.Add(appReult);
                }
                // One batched stock query covers the detail rows of every loaded bill. The
                // returned dictionary is keyed by the composite string built below.
                var stockDatas = BacthMultGoodsStocksQTYAndVirtualStockQty(result, conn);
                foreach(var item in result)
                {
                    if(item.Details.Count > 0)
                    {
                        item.Details.ForEach(data =>
                        {
                            // This key must be built exactly as keyID is built in
                            // BacthMultGoodsStocksQTYAndVirtualStockQty, including GoodsNumber and
                            // UID joined with no separator. If the two differ, no row matches and
                            // the quantities stay as mapped.
                            string keyid = data.PID + "-" + item.BillType + "-" + item.SID + "-" + data.KID + "-" + data.ItemID + "-"
                                        + data.ProduceDate + "-" + data.ValidDate + "-" + data.CargoID + "-" + data.GoodsNumber + data.UID + "-" + data.MUID + "-"
                                        + data.GoodsCostPrice;
                            PtypeStockDto val = null;
                            if(stockDatas.TryGetValue(keyid, out val))
                            {
                                // A matched row is reset to 0 first, so a null stock entry leaves
                                // both quantities at 0 rather than at their mapped values.
                                data.VirtualstockQty = 0;
                                data.AccountQty = 0;
                                if(val != null)
                                {
                                    data.VirtualstockQty = val.VirtualStockQTY;
                                    data.AccountQty = val.AccountQTY;
                                }
                            }
                        });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 多账户处理
        /// </summary>
        /// <param name="appReult"></param>
        /// <param name="provider"></param>
        /// <param name="conn"></param>
        private void MultipleAccount(RetailBill_LoadBillDto appReult, QueryBillUserDefineDataProvider provider, IDbContext conn)
        {
            //多账户
            MultipleAccountQueryParams inputmul = new MultipleAccountQueryParams()
            {
                AId = appReult.AID,
                BillnumberId = appReult.BillNumberID,
                BillType = (int)appReult.BillType,
                IfMulAccount = appReult.IfMulAccount ? 1 : 0
            };
            // Runs the same multi-account query as LoadBill, but on the caller's connection so
            // that a batch reuses one connection.
            appReult.MultAType = IocManager.Resolve<MultipleAccountAsBillService>().GetAtypeDetails(conn, inputmul);

            //表头自定义项数据
            var query = new QueryBillSelectorIndexDto()
            {
                BId = appReult.BID,
                BillNumberId = appReult.BillNumberID,
                BillType = appReult.BillType,
                DealBId = appReult.DealBID,
                DId = appReult.DID,
                EId = appReult.EID,
                KId = appReult.KOutID
            };
            // Binds the header user-defined values onto the DTO using the provider the caller
            // created for this bill.
            provider.UserDefineIndexDataBind(query, appReult);
        }

        /// <summary>
        /// 批量根据PID BaseUnitID 仓库ID 获取多仓库可用库存
        /// </summary>
        /// <param name="dtoList"></param>
        /// <param name="conn"></param>
        /// <returns></returns>
        private Dictionary<string, PtypeStockDto> BacthMultGoodsStocksQTYAndVirtualStockQty(List<RetailBill_LoadBillDto> dtoList, IDbContext conn)
        {
            // Null or empty input gives an empty dictionary without any query.
            if(dtoList != null && dtoList.Count > 0)
            {
                // Rows from all bills go into one list. Because the key joins product, bill type,
                // SID, KID, item, both dates, cargo, goods number, UID, MUID and cost price, rows
                // from different bills that agree on all of these share one entry.
                List<PtypeStockDto> plist = new List<PtypeStockDto>();
                foreach(var dto in dtoList)
                {
                    var detailList = dto.Details;
                    if(detailList != null && detailList.Count > 0)
                    {
                        detailList.ForEach(item =>
                        {
                            PtypeStockDto ptypeDto = new PtypeStockDto();
                            ptypeDto.__rowIndex = item.ID;
                            ptypeDto.keyID = item.PID + "-" + dto.BillType + "-" + dto.SID + "-" + item.KID + "-" + item.ItemID + "-"
                                         + item.ProduceDate + "-" + item.ValidDate + "-" + item.CargoID + "-" + item.GoodsNumber + item.UID + "-" + item.MUID + "-"
                                         + item.GoodsCostPrice;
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
                            // A row is added only when no earlier row has the same key.
                            // Duplicate keys would otherwise make ToDictionary below throw.
                            if(plist.Where(s => s.keyID == ptypeDto.keyID).Count() == 0)
                            {
                                plist.Add(ptypeDto);
                            }
                        });
                    }
                    else
                    {
                        // Returns as soon as any bill has no detail rows. The whole result is then
                        // empty and no stock is looked up for any bill in the list, including
                        // bills that do have rows.
                        return new Dictionary<string, PtypeStockDto>();
                    }
                }
                // The service's rows are keyed by keyID; ToDictionary throws if two returned rows
                // share a key.
                return appService.BacthMultGoodsStocksQTYAndVirtualStockQty(plist, conn).ToDictionary(key => key.keyID, keydata => keydata);
            }
            else
            {
                return new Dictionary<string, PtypeStockDto>();
            }
        }

        /// <summary>
        /// 单据计算多仓库可用库存
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(RetailBill_LoadBillDto dto)
        {
            // A null bill, or a bill with no detail rows, gives an empty dictionary, so callers
            // can look rows up without further checks.
            if(dto == null)
                return new Dictionary<int, PtypeStockDto>();
            List<RetailBill_LoadBillDto_Detail> detailList = dto.Details;
            if(detailList == null || detailList.Count <= 0)
                return new Dictionary<int, PtypeStockDto>();
            List<PtypeStockDto> plist = new List<PtypeStockDto>();
            // Builds one stock row per detail with no de-duplication; __rowIndex carries the
            // detail ID so results can be matched back to rows.
            detailList.ForEach(item =>
            {
                PtypeStockDto ptypeDto = new PtypeStockDto();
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
            // The false flag is passed through as it is. Results are keyed by __rowIndex, so two
            // details with the same ID would make ToDictionary throw.
            return appService.MultGoodsStocksQTYAndVirtualStockQty(plist, false).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }

        /// <summary>
        /// 根据单据号查询促销前单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public RetailBill_LoadBillDto LoadBeforePromoBill(long billNumberID)
        {
            // Plain map of the pre-promotion bill, without any of the extra data that LoadBill
            // attaches.
            var output = RetailBillDomainService.LoadBeforePromoBill(billNumberID);
            var appReult = mapper.Map<RetailBill_LoadBillDto>(output);
            return appReult;
        }

        /// <summary>
        /// 促销单据审核基础校验
        /// </summary>
        /// <param name="saleBill"></param>
        /// <returns></returns>
        public BillHandleResult DoPromoCheckFilter(RetailBillInput saleBill)
        {
            // Maps the raw input without ValueHandler or PrepareData, so the domain check sees
            // totals and accounts exactly as the caller sent them.
            var entity = mapper.Map<RetailBillEntity>(saleBill);
            return RetailBillDomainService.DoPromoCheckFilter(entity);
        }


        /// <summary>
        /// 保存促销前单据数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput SaveBeforePromoteData(RetailBillInput input)
        {
            // Same flow as Save, but without the BID and DealBID check, and the entity goes to
            // SaveBeforePromoteData.
            if(!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                ///验证业务对象数据合法性
                if(ValueHandler != null)
                {
                    ValueHandler.HandleObject(input);
                }
                PrepareData(input);
                var entity = mapper.Map<RetailBillEntity>(input);
                // A null result is treated as a failure and logged with the bill code, as in Save.
                var handleResult = RetailBillDomainService.SaveBeforePromoteData(entity);
                if(handleResult != null)
                {
                    return new BillResultOutput(handleResult);
                }
                else
                {
                    Logger.Error("促销前单据保存失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("促销前单据保存失败！");
                }
            }
            catch(BillHandleResultException ex)
            {
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch(Exception ex)
            {
                var exid = Logger.Error("促销前单据保存失败，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("促销前单据保存失败！" + (!string.IsNullOrEmpty(exid) ? "异常ID：" + exid : string.Empty));
            }
        }


        /// <summary>
        /// 删除促销前单据
        /// </summary>
        /// <param name="beforePromoBillnumberID"></param>
        public void DoDeletePromoBillHis(long beforePromoBillnumberID)
        {
            // Pure delegation: any exception from the domain service reaches the caller unchanged.
            RetailBillDomainService.DoDeletePromoBillHis(beforePromoBillnumberID);
        }

        /// <summary>
        /// 零售单据红冲
        /// </summary>
        /// <param name="redWordParamsInput"></param>
        /// <param name="skipconfirm"></param>
        /// <returns></returns>
        public new BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput,bool skipconfirm = false)
        {
            // Hides the base RedWord with new. A new BillAuditRedWord does the red-word work, so
            // none of this service's input preparation is applied.
            BillAuditRedWord redWord = new BillAuditRedWord();
            return redWord.RedWord(redWordParamsInput, skipconfirm);
        }

        /// <summary>
        /// 处理表头数据
        /// </summary>
        /// <param name="input"></param>
        private void PrepareData(RetailBillInput input)
        {
            //自动摘要
            input.Comment = AutoCreateComment(input.Comment,input.Details[0].FullName, input.DealBName, input.EFullName);
            // The order matters: CaculateMoney fills NTotalMoney and the rounded totals that
            // CaculateMultAtype reads. Details must hold at least one row, because the auto
            // comment reads the first row's FullName.
            CaculateMoney(input);
            CaculateMultAtype(input);
            // Maker resolution and BID alignment do not use the money figures. They run before the
            // cargo step, which only touches detail rows.
            DealChecke(input);
            DealBIDAndDealBID(input);
            //拆包处理扫描数据
            PacketCargoID(input);
        }

        /// <summary>
        /// 拆包处理
        /// </summary>
        /// <param name="input"></param>
        private void PacketCargoID(RetailBillInput input)
        {
            // A missing ImportType becomes -1, so only inputs with import type 1060 are processed;
            // all others return unchanged.
            int importType = input.ImportType ?? -1;
            int Incorporate = 1060;//拆包
            if(importType != Incorporate)
                return;
            // The cargo list is fetched once and then searched for each row.
            List<GoodsNumberDto> listgoodsnumber = appService.GetCargoList();
            foreach(var item in input.Details)
            {
                // The first entry matching product, KID, goods number, production date and expiry
                // date is used.
                var goodslist = listgoodsnumber.Where(s => s.PID == item.PID
                && s.KID == item.KID && s.GoodsNumber == item.GoodsNumber && s.ProduceDate == item.ProduceDate
                && s.ValidDate == item.ValidDate).FirstOrDefault();
                if(goodslist != null)
                {
                    item.CargoID = goodslist.CargoID;
                    item.CargoFullName = goodslist.CargoFullName;
                }
                else
                {
                    // Without a match, the row gets the default cargo of its stock. KID goes
                    // through Convert.ToInt32, which throws OverflowException if the value is
                    // outside the int range.
                    var stockandcargo = appService.GetStockAndDefaultCargo(Convert.ToInt32(item.KID));
                    item.CargoID = stockandcargo.CargoID;
                    item.CargoFullName = stockandcargo.CargoFullName;
                }
            }
        }

        /// <summary>
        /// 若单据表头没有使用第三方参数，则第三方表的BID，DealBID必须相同。
        /// </summary>
        /// <param name="input"></param>
        private void DealBIDAndDealBID(RetailBillInput input)
        {
            // With third-party pay off, BID is overwritten by DealBID whenever the two differ,
            // including when DealBID is null.
            if(UserConfigSetting.UsedThirdPartyPay == false
                && input.BID != input.DealBID)
            {
                input.BID = input.DealBID;
            }
        }

        /// <summary>
        /// 自动生成摘要，若启用自动生成摘要，则摘要数据总是将会按规定的格式生成
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="fullname"></param>
        /// <param name="dealbname"></param>
        /// <param name="efullname"></param>
        /// <returns></returns>
        private string AutoCreateComment(string comment, string fullname, string dealbname, string efullname)
        {
            // A comment supplied by the caller always wins. An empty comment becomes the formatted
            // summary only when AutoCreateResume is on: names A, B and C give A and B in brackets
            // followed by C. Otherwise a null comment becomes an empty string.
            if(string.IsNullOrEmpty(comment) &&UserConfigSetting.AutoCreateResume)
            {
                return string.Format("零售【{0}】等给【{1}】：{2}", fullname,  dealbname, efullname);
            }
            else if(!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// 获取多账户，当前只含有预收账户和现金返利账户；若为多账户，则会计算账户的本币金额
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMultAtype(RetailBillInput input)
        {
            // Change is first set from NChange through Currency with CID and Rate, with missing
            // values taken as 0. It is recomputed at the end of this method.
            input.Change = PublicAppCaculator.Currency(input.CID ?? 0, input.NChange ?? 0, input.Rate ?? 0, "0");
            // changeme is the amount paid beyond what is due. For example, NTotalInMoney 120,
            // NTotalMoney 110 and NPreferenceMoney 10 give 120 - (110 - 10) = 20. If any operand
            // is null, changeme is null and every later comparison on it is false.
            var changeme = input.NTotalInMoney - (input.NTotalMoney - input.NPreferenceMoney);
            // Runs when multi-account rows exist or a single account ID is set.
            if(input.MultAType != null || input.AID != 0)
            {
                if(input.MultAType != null)
                {
                    foreach(var item in input.MultAType)
                    {
                        // The overpayment is taken off the first row whose ParID starts with the
                        // prefix checked here: a row of 50 becomes 30 when changeme is 20.
                        // changeme is then 0, so later rows are not reduced, and Change is zeroed
                        // so it is not subtracted again below.
                        if(changeme > 0 && item.ParID.Length > 5 && item.ParID.Substring(0, 10) == "0000100003")
                        {
                            var total = item.NTotalInMoney;
                            item.NTotalInMoney = (total - changeme).Value;
                            changeme = 0;
                            input.Change = 0;
                            // A row reduced to 0 or below is removed. The loop breaks immediately
                            // because a list cannot be changed while foreach is walking it.
                            if(item.NTotalInMoney <= 0)
                            {
                                input.MultAType.Remove(item);
                                break;
                            }
                        }
                    }
                }
                decimal MultiAccountTotal = 0;
                // ConvertAtype returns the converted rows and sets MultiAccountTotal by ref;
                // TotalInMoney is that total less any positive Change.
                input.MultAType = PublicAppCaculator.ConvertAtype(input.MultAType, (input.CID ?? 0), input.Rate ?? 0, ref MultiAccountTotal);
                input.TotalInMoney = MultiAccountTotal - (input.Change > 0 ? input.Change : decimal.Zero);
            }
            // When there is exactly one account row, its AID also becomes the header AID.
            if((input.MultAType != null && input.MultAType.Count == 1))
            {
                input.AID = input.MultAType[0].AID;
            }
            // A positive NChange is taken off the amount received, so 120 with NChange 20 gives
            // 100.
            input.NTotalInMoney = input.NTotalInMoney - (input.NChange > 0 ? input.NChange : decimal.Zero);
            // Without account rows, any overpayment still held in changeme is taken off
            // NTotalInMoney, and TotalInMoney is converted from the result. For example, 120 with
            // changeme 20 and no NChange gives 100.
            if(input.MultAType == null || input.MultAType.Count == 0)
            {
                if(changeme > 0)
                {
                    changeme = input.NTotalInMoney - changeme;
                    input.NTotalInMoney = changeme;
                }
                input.TotalInMoney = PublicAppCaculator.Currency((input.CID ?? 0), (input.NTotalInMoney ?? decimal.Zero), input.Rate ?? decimal.Zero, "0");
            }
            // Change is recomputed from NChange, so the zero set in the account loop only affected
            // the TotalInMoney figure above.
            input.Change = PublicAppCaculator.Currency(input.CID ?? 0, input.NChange ?? decimal.Zero, input.Rate ?? decimal.Zero, "0");

            // When the input-currency amounts balance exactly, as in 110 - 100 - 10 = 0,
            // PreferenceMoney is reset to TotalMoney - TotalInMoney so the converted amounts
            // balance as well. A null operand makes tempDec null and skips this step.
            var tempDec = input.NTotalMoney - input.NTotalInMoney - input.NPreferenceMoney;
            if(tempDec == decimal.Zero)
            {
                input.PreferenceMoney = input.TotalMoney - input.TotalInMoney;
            }
        }
        /// <summary>
        /// 验证操作员是否存在
        /// </summary>
        /// <param name="input"></param>
        private void DealChecke(RetailBillInput input)
        {
            // An empty MakerName leaves Maker unchanged. Otherwise both the ID and the name are
            // replaced by what FetchCheckeId returns, starting from 0 and an empty name.
            if(!string.IsNullOrEmpty(input.MakerName))
            {
                int Maker = 0;
                string MakerName = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref Maker, ref MakerName);
                input.Maker = Maker;
                input.MakerName = MakerName;
            }
        }

        /// <summary>
        /// 计算金额/数量
        /// </summary>
        /// <param name="input">表数据对象</param>
        private void CaculateMoney(RetailBillInput input)
        {
            // PreferenceMoney is converted from NPreferenceMoney, then every total is reset to
            // zero so that repeated preparation recomputes the totals rather than adding to them.
            input.PreferenceMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney ?? decimal.Zero, input.Rate ?? decimal.Zero, "0");
            input.TotalQty = 0;
            input.TotalMoney = decimal.Zero;
            input.NTotalMoney = decimal.Zero;
            input.DiscountMoney = 0;
            input.NDiscountMoney = 0;
            input.ServiceDiscountMoney = 0;
            input.NServiceDiscountMoney = 0;
            input.TaxMoney = 0;
            input.NTaxMoney = 0;

            // Each row is first rounded in place, quantity by ToQty and money by ToTotal, and the
            // rounded values are then summed, with missing values counted as 0. For example, rows
            // with TaxTotal 10 and 20 give TotalMoney 30.
            foreach(var item in input.Details)
            {
                if(item.Qty.HasValue)
                {
                    item.Qty = TelriDor.Web.Config.DigitConfigExtension.ToQty(Convert.ToDecimal(item.Qty));
                }
                if(item.TaxTotal.HasValue)
                {
                    item.TaxTotal = TelriDor.Web.Config.DigitConfigExtension.ToTotal(Convert.ToDecimal(item.TaxTotal));
                }
                if(item.NTaxTotal.HasValue)
                {
                    item.NTaxTotal = TelriDor.Web.Config.DigitConfigExtension.ToTotal(Convert.ToDecimal(item.NTaxTotal));
                }
                input.TotalQty += item.Qty.HasValue ? Convert.ToDecimal(item.Qty) : 0;
                input.TotalMoney += item.TaxTotal.HasValue ? Convert.ToDecimal(item.TaxTotal) : 0;
                input.NTotalMoney += item.NTaxTotal.HasValue ? Convert.ToDecimal(item.NTaxTotal) : 0;
                if(item.DiscountTotal.HasValue)
                {
                    item.DiscountTotal = TelriDor.Web.Config.DigitConfigExtension.ToTotal(Convert.ToDecimal(item.DiscountTotal));
                }
                if(item.NDiscountTotal.HasValue)
                {
                    item.NDiscountTotal = TelriDor.Web.Config.DigitConfigExtension.ToTotal(Convert.ToDecimal(item.NDiscountTotal));
                }
                if(item.TaxMoney.HasValue)
                {
                    item.TaxMoney = TelriDor.Web.Config.DigitConfigExtension.ToTotal(Convert.ToDecimal(item.TaxMoney));
                }
                if(item.NTaxMoney.HasValue)
                {
                    item.NTaxMoney = TelriDor.Web.Config.DigitConfigExtension.ToTotal(Convert.ToDecimal(item.NTaxMoney));
                }
                // Discounts on service rows go to the service discount totals and discounts on all
                // other rows go to the ordinary discount totals; tax is summed for every row.
                if(item.IsService)
                {
                    input.ServiceDiscountMoney += item.DiscountTotal.HasValue ? Convert.ToDecimal(item.DiscountTotal) : 0;
                    input.NServiceDiscountMoney += item.NDiscountTotal.HasValue ? Convert.ToDecimal(item.NDiscountTotal) : 0;
                }
                else
                {
                    input.DiscountMoney += item.DiscountTotal.HasValue ? Convert.ToDecimal(item.DiscountTotal) : 0;
                    input.NDiscountMoney += item.NDiscountTotal.HasValue ? Convert.ToDecimal(item.NDiscountTotal) : 0;
                }
                input.TaxMoney += item.TaxMoney.HasValue ? Convert.ToDecimal(item.TaxMoney) : 0;
                input.NTaxMoney += item.NTaxMoney.HasValue ? Convert.ToDecimal(item.NTaxMoney) : 0;
            }

        }

        /// <summary>
        /// 零售单据提交审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(RetailBillInput input)
        {
            // A null input returns an error result instead of throwing.
            if(input == null)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "RetailBillInput")
                });
            }

            // Only saved bills can be submitted: a null, 0 or negative BillNumberId is rejected.
            if(input.BillNumberId == null || input.BillNumberId <= 0)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }

            // The input is prepared once here, and the auto-pass further down reuses it.
            PrepareData(input);
            // A separate mapper for the two audit parameter types is configured on every call.
            var mapperConfig = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<RetailBillInput, AuditingReasonParams>();
                configExpression.CreateMap<RetailBillDetailInput, AuditingReasonDetailsParams>();
            });
            var reasonParams = mapperConfig.CreateMapper().Map<AuditingReasonParams>(input);
            // User-defined header and detail data are copied onto the audit parameters in two
            // separate steps.
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, reasonParams.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, reasonParams.UserDefineDetail);
            var verifyResult = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(reasonParams);
            // A verification error returns at once with a message saying the bill stays a draft,
            // and nothing is logged.
            if(verifyResult.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = reasonParams.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, verifyResult.Msg)
                });
            }

            // Every submission that gets past verification is logged as an auditing operation
            // before the maker audit runs.
            RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0,
                input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? decimal.Zero, BillOperationType.Auditing, true);

            var actionManager = IocManager.Resolve<IBillAuditingActionManager>();
            // The maker audit decides whether the maker's own audit completes the bill; missing
            // IDs are sent as 0.
            var makerResult = actionManager.MakerAudit(new AuditingWayOfMakerParams()
            {
                BillNumberID = input.BillNumberId ?? 0,
                BillType = input.BillType,
                Maker = input.Maker ?? 0
            });

            // The bill counts as audited only when verification and the maker audit both succeed
            // and the status is AuditedPass, in which case a second auditing log entry is written.
            if(verifyResult.IsSuccess() && makerResult.IsSuccess() && makerResult.IfAudit == IfAuditStatus.AuditedPass)
            {
                RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0,
                    input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? decimal.Zero, BillOperationType.Auditing, true);
                //审核后自动过账
                if(!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                {
                    // The already prepared input is posted without running PrepareData again. The
                    // audit is already logged at this point, whatever the pass result.
                    var passResult = Pass(input, false);
                    // Only a pass that returns OK adds an auto-pass log entry, which uses the pass
                    // result's bill ID when the input has none.
                    if(passResult.Result.Type == MsgType.WithOk)
                    {
                        RecordBillOperationLog(input.BillNumberId ?? passResult.Result.BillNumberid, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0,
                            input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? decimal.Zero, BillOperationType.AutoPass, false);
                    }
                    // Whatever the pass outcome, the result is marked AuditedPass and given the
                    // input's bill ID, or 0 if it has none, before it is returned.
                    passResult.Result.AuditStatu = IfAuditStatus.AuditedPass;
                    passResult.Result.BillNumberid = input.BillNumberId ?? 0;
                    return passResult;
                }
            }

            // NotSet means no audit is needed. The completed text is shown only for a non-draft
            // bill that passed, and such a bill reaches this point only when auto-pass is off.
            // Every other case reads as submitted.
            string tip = verifyResult.Result(AuditingResult.NotSet)
                ? "\n 单据无需审核！"
                : (!input.Draft && verifyResult.IsSuccess() && makerResult.IsSuccess() && makerResult.IfAudit == IfAuditStatus.AuditedPass)
                    ? "\n 单据审核完成！"
                    : "\n 单据已经提交审核！";
            // The bill was already saved, so this path reports success and carries the
            // verification message as metadata.
            return new BillResultOutput(new BillHandleResult()
            {
                BillNumberid = reasonParams.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = verifyResult.Msg,
                Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + tip
            });
        }
    }

}
