/*
 * Application service for sales bills. It turns incoming SaleBillInput objects into SaleBillEntity
 * models so the domain service can save, post, re-save after posting, promo-save or batch-generate
 * them. It also turns domain load results into DTOs filled with receivable and payable totals,
 * custom fields, serial columns, free assistant units and stock quantities. Most write paths share
 * one sequence: a validity check, the optional ValueHandler, PrepareData, an AutoMapper map and
 * then the domain call. Save, Pass, PassAudit and SaveBeforePromoteData turn failures into a
 * BillResultOutput instead of throwing. Auditing can call Pass on the same input, so PrepareData
 * may run twice, and CaculateMoney zeroes the totals before it sums them.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using Castle.Core;
using TelriDor.DbConnection;
using TelriDor.PushMessageSDK;
using TelriDor.PushMessageSDK.QQD;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Sale.PriceResponseBill.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain;
using TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain;
using TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.SaleModules;
using TelriDor.Web.Models.Currency;
using TelriDor.Web.Models.Finance;
using System;
using System.Collections.Generic;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleBill
{
    /// <summary>
    /// Public methods pass through parameter validation; BatchGenerateSave opts out through
    /// IgnoreValidation.
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class SaleBillAppService : BillBaseAppService, ISaleBillAppService
    {
        public IAuditingConfiguation auditConfiguction { get; set; }

        /// <summary>
        /// Every save, post, load and promo call in this class goes to this domain service. It is
        /// assigned once in RegisterServices and can only be read from outside.
        /// </summary>
        public ISaleBillDomainService SaleDomainService { get; private set; }
        /// <summary>
        /// Provides the currency conversion, multi-account conversion and maker lookup used by
        /// PrepareData and its helpers.
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; private set; }
        /// <summary>
        /// Supplies free assistant attributes and supplier records. Every load path and
        /// BatchGenerateSave use it.
        /// </summary>
        private PTypeAsBillAppService ptypeAsBillApp;
        /// <summary>
        /// Shared mapper taken from the bill configuration. Auditing and LoadPriceResponseBill
        /// build their own mapping configuration instead of relying on it alone.
        /// </summary>
        private ICreateMapper mapper;
        /// <summary>
        /// Used only in Auditing, where it binds user-defined index and detail data onto the
        /// auditing parameters.
        /// </summary>
        protected BillAppUtils billAppUtils;
        private SerialAsBillAppService serialAppService;

        /// <summary>
        /// Mapper, utilities and resolved services are taken once per instance, so each instance
        /// keeps the dependencies it was built with.
        /// </summary>
        public SaleBillAppService(IBillAppConfiguration billAppConfig)
            : base(billAppConfig)
        {
            // This runs after base(billAppConfig), so the values read here are whatever the base
            // class holds once its constructor has finished.
            this.mapper = Configuration.Maper;
            this.billAppUtils = new BillAppUtils(this.Logger, this.defineManager, Configuration.DBFactory, this.session);
            RegisterServices();
        }

        private void RegisterServices()
        {
            // Services are resolved during construction, not on first use, so every public method
            // can read them without a null check.
            SaleDomainService = IocManager.Resolve<ISaleBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();
            serialAppService = IocManager.Resolve<SerialAsBillAppService>();
        }

        /// <summary>
        /// 保存销售单
        /// </summary>
        /// <param name="input">销售单数据对象</param>
        public BillResultOutput Save(SaleBillInput input)
        {
            // An invalid input returns its own validation result before ValueHandler or
            // PrepareData can change it.
            if (!input.IsValid)
                return input.AsResult();

            try
            {
                // The value handler runs before PrepareData, so the computed totals are built from
                // the values after it has changed them.
                if (ValueHandler != null) { ValueHandler.HandleObject(input); }

                // PrepareData has already run when the third-party check below reads BID. When
                // third-party pay is off, DealBIDAndDealBID has already set BID to DealBID, so the
                // two compared values match.
                PrepareData(input);

                #region 第三方支付处理

                var handle = new BtypeWithBillService();
                handle.Initialize(new BtypeWithBillServiceConfiguration(UserConfigSetting.UsedThirdPartyPay));
                // Runs before PrepareData can copy DealBID into BID, so the check sees the values
                // as submitted; missing IDs are compared as 0.
                var handleResult = handle.CheckBIDEqDealBID((input.DealBID ?? 0), (input.BID ?? 0));
                // A failed check stops the save before mapping and returns the check's message as
                // a failed result.
                if (!handleResult.IsSuccess())
                {
                    return BillResultOutput.Failed(handleResult.Msg);
                }
                #endregion

                //聚焦数据模型
                var inputModel = mapper.Map<SaleBillEntity>(input);

                //保存
                BillHandleResult result = SaleDomainService.Save(inputModel, true);

                //处理结果统一处理
                if (result != null)
                {
                    // Any non-null domain result is wrapped, whether it reports success or an
                    // error. Only a null result is treated as a save failure here.
                    return new BillResultOutput(result);
                }
                else
                {
                    this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据保存失败！");
                }
            }
            catch (BillHandleResultException his)
            {
                // Domain rule failures arrive as BillHandleResultException. The result it carries
                // is returned, so callers see the domain's own message and not a generic one.
                this.Logger.Error(input.BillCode, his);
                return new BillResultOutput(his.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns an exception ID. When that ID is empty, the returned
                // message leaves out the ID part.
                var exId = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(exId) ? "异常ID：" + exId : string.Empty));
            }
        }

        /// <summary>
        /// 根据对象标识，组织获取单据加载对象
        /// </summary>
        /// <param name="billNumberID">对象标识</param>
        /// <returns>单据加载对象</returns>
        public SaleBill_LoadBillDto LoadBill(long billNumberID)
        {
            //聚合数据对象
            var domainOutput = SaleDomainService.LoadBill(billNumberID);
            //映射对象
            var appReult = mapper.Map<SaleBill_LoadBillDto>(domainOutput);
            //BOX表格样式设置
            appReult.GridType = UserConfigSetting.Gridtype > 0 ? UserConfigSetting.Gridtype : 1;
            #region 商品往来汇总数据
            // Arap totals are looked up by BID, SID and CID under the configured bill type, then
            // copied field by field onto the DTO.
            var t = base.appService.GetBtypeArapInfo(appReult.BID, appReult.SID, appReult.CID, Configuration.BillType);
            appReult.ARTotal = t.ARTotal;
            appReult.APTotal = t.APTotal;
            appReult.PreARTotal = t.PreARTotal;
            appReult.PreAPTotal = t.PreAPTotal;
            appReult.ArapBalance = t.ArapBalance;
            #endregion     
            // detailsList is the same list as appReult.Details, so each change made to its items
            // below also changes the returned DTO.
            List<SaleBill_LoadBillDto_Detail> detailsList = appReult.Details;
            // The value 9999 and negative values are treated as "no alert" and cleared to null.
            appReult.AlertDay = (appReult.AlertDay == 9999 || (appReult.AlertDay ?? 0) < 0) ? null : appReult.AlertDay;
            //特殊信息——自定义单据字段获取
            var userdefinProvider = new QueryBillUserDefineDataProvider();
            #region 多账户组织
            // The connection is opened only for the multi-account lookup and closed before the
            // detail queries run.
            using (var conn = IocManager.Resolve<IDbContextFactory>().Create())
            {
                // MultipleAccount fills MultAType and the user-defined index fields on appReult
                // through this short-lived connection.
                MultipleAccount(appReult, userdefinProvider, conn);
            }
            #endregion

            #region 单据明细处理
            //自定义字段
            QueryBillUserDefineDetailsDto userDefineDetailQueryParams = new QueryBillUserDefineDetailsDto();
            // Custom detail values are fetched once for the whole bill and then matched to rows
            // inside the loop below.
            userDefineDetailQueryParams.BillNumberId = appReult.BillNumberID;
            userDefineDetailQueryParams.BillType = appReult.BillType;
            var getDetails = userdefinProvider.GetDetailsData(userDefineDetailQueryParams);
            //序列料号
            SerialProvider_InParams serialQueryParams = new SerialProvider_InParams();
            // The serial query takes the bill ID as a string, not as a number.
            serialQueryParams.BillNumberId = appReult.BillNumberID.ToString();
            serialQueryParams.billtype = appReult.BillType;
            var serPro = new SerialProvider();
            var serialList = serPro.GetSerialColumns(serialQueryParams);

            // Details must be non-null here, since Count is read with no null check.
            if (detailsList.Count > 0)
            {
                //自由辅助属性
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(billNumberID, ((int)Models.BillType.SALE_VCHTYPE));
                //商品库存数量和常规虚拟库存数量
                var stockData = MultGoodsStocksQTYAndVirtualStockQty(appReult);

                // Each row gets its custom fields, serial columns, assistant units and stock
                // figures. A row with no assistant or stock entry keeps its loaded values for
                // those fields.
                detailsList.ForEach(item =>
                {
                    //自定义字段值绑定
                    userdefinProvider.SetUserDefineDetailsDataBinder(getDetails, item);
                    //序列料号
                    serPro.SetSerialColumns(serialList, item);
                    //自由辅助属性
                    var assistantItem = new List<Assistant>();
                    // Products with no free assistant attributes keep the unit fields they were
                    // loaded with.
                    if (assistant.TryGetValue(item.PID, out assistantItem))
                    {
                        item.CustomAssistantUnits = assistantItem;
                        // CustomAssistantUnit is computed from the row quantity as loaded and the
                        // product's assistant list.
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, assistantItem);
                    }
                    //商品库存数量和常规虚拟库存数量                           
                    PtypeStockDto myStocks = new PtypeStockDto();
                    // Stock is looked up by detail ID, which matches the __rowIndex key built in
                    // MultGoodsStocksQTYAndVirtualStockQty.
                    if (stockData.TryGetValue(item.ID,out myStocks))
                    {
                        // Both quantities come from the same stock entry. A row whose ID is
                        // missing from stockData keeps the values it was mapped with.
                        item.VirtualstockQty = myStocks.VirtualStockQTY;
                        item.AccountQty = myStocks.AccountQTY;
                    }
                });
            }
            #endregion

            #region 费用账户
            // A FeeAccount that is null or empty skips the fee account custom-field query
            // entirely.
            if (appReult.FeeAccount != null && appReult.FeeAccount.Count > 0)
            {
                //费用账户数据
                var getFeeAccounts = userdefinProvider.GetFeeAccountsData(userDefineDetailQueryParams);
                appReult.FeeAccount.ForEach(item =>
                {
                    userdefinProvider.SetUserDefineFeeAccountsDataBinder(getFeeAccounts, item);
                });
            }
            #endregion

            // Nothing in this method is caught, so a failure in any lookup reaches the caller
            // instead of returning a partly filled DTO.
            return appReult;
        }
    
       /// <summary>
       /// Loads several bills for printing over one connection. Per-bill steps match LoadBill, but
       /// stock is filled in a single pass at the end, keyed by composite string.
       /// </summary>
       public List<SaleBill_LoadBillDto> BacthPrintBill(CoreModules.Application.Application.Common.Dtos.BillNumberIdDto billNumberIDList )
        {
            // Bills are appended in the same order as the input ID list.
            List<SaleBill_LoadBillDto> BillList = new List<SaleBill_LoadBillDto>();
           
             // The joined ID list is used for the single assistant query; per-bill loading below
             // still runs one bill at a time on the same connection.
             String billNumberList = string.Join(",", billNumberIDList.BillNumerId);
            // One connection serves the assistant query and, for each bill, the domain load,
            // multi-account, custom-field and serial queries. It also serves the final stock
            // query.
            using (var conn = IocManager.Resolve<IDbContextFactory>().Create())
            {
                //自由辅助属性
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(billNumberList, ((int)Models.BillType.SALE_VCHTYPE),conn);
                // Each ID is loaded one at a time. Stock quantities are left out of this loop and
                // filled only after every bill is loaded.
                for (int i=0; i< billNumberIDList.BillNumerId.Count; i++ )
                { 
                   long billNumberID=billNumberIDList.BillNumerId[i];
                    //聚合数据对象
                    var domainOutput = SaleDomainService.BacthPrintBill(billNumberID,conn);
                    //映射对象
                    var appReult = mapper.Map<SaleBill_LoadBillDto>(domainOutput);
                    //BOX表格样式设置
                    appReult.GridType = UserConfigSetting.Gridtype > 0 ? UserConfigSetting.Gridtype : 1;
                    #region 商品往来汇总数据
                    // Arap totals are fetched per bill without the shared connection, the same way
                    // as in LoadBill.
                    var t = base.appService.GetBtypeArapInfo(appReult.BID, appReult.SID, appReult.CID, Configuration.BillType);
                    appReult.ARTotal = t.ARTotal;
                    appReult.APTotal = t.APTotal;
                    appReult.PreARTotal = t.PreARTotal;
                    appReult.PreAPTotal = t.PreAPTotal;
                    appReult.ArapBalance = t.ArapBalance;
                    #endregion     
                    List<SaleBill_LoadBillDto_Detail> detailsList = appReult.Details;
                    // Examples: an AlertDay of 9999 or -3 becomes null, 15 stays 15, and null
                    // stays null because null ?? 0 gives 0, which is not negative.
                    appReult.AlertDay = (appReult.AlertDay == 9999 || (appReult.AlertDay ?? 0) < 0) ? null : appReult.AlertDay;
                    //特殊信息——自定义单据字段获取
                    var userdefinProvider = new QueryBillUserDefineDataProvider();
                    #region 多账户组织
                    // Unlike LoadBill, the multi-account lookup reuses the batch connection, which
                    // stays open across all bills.
                    MultipleAccount(appReult, userdefinProvider, conn);
                    #endregion

                    #region 单据明细处理
                    //自定义字段
                    QueryBillUserDefineDetailsDto userDefineDetailQueryParams = new QueryBillUserDefineDetailsDto();
                    userDefineDetailQueryParams.BillNumberId = appReult.BillNumberID;
                    userDefineDetailQueryParams.BillType = appReult.BillType;
                    // This is the list variant that takes a connection, unlike the GetDetailsData
                    // call in LoadBill.
                    var getDetails = userdefinProvider.GetDetailsDataList(userDefineDetailQueryParams,conn);
                    //序列料号
                    SerialProvider_InParams serialQueryParams = new SerialProvider_InParams();
                    serialQueryParams.BillNumberId = appReult.BillNumberID.ToString();
                    serialQueryParams.billtype = appReult.BillType;
                    var serPro = new SerialProvider();
                    var serialList = serPro.GetSerialColumns(serialQueryParams,conn);

                    // Details must be non-null here, because Count is read without a check.
                    if (detailsList.Count > 0)
                    {
                        detailsList.ForEach(item =>
                        {
                            //自定义字段值绑定
                            userdefinProvider.SetUserDefineDetailsDataBinder(getDetails, item);
                            //序列料号
                            serPro.SetSerialColumns(serialList, item);
                            //自由辅助属性
                            var assistantItem = new List<Assistant>();
                            // The assistant dictionary was built from all bill IDs at once. Rows
                            // are matched only by PID, whichever bill they belong to.
                            if (assistant.TryGetValue(item.PID, out assistantItem))
                            {
                                item.CustomAssistantUnits = assistantItem;
                                item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, assistantItem);
                            }


                        });

                    }
                    #endregion
                    BillList.Add(appReult); 
                 }

                #region  计算商品库存数量和常规虚拟库存数量
                // Stock is queried once for all bills after the loop, rather than per bill, and
                // reuses the same open connection.
                var stockDatas = BacthMultGoodsStocksQTYAndVirtualStockQty(BillList, conn);
                
                // Each bill's rows are matched against one shared stock dictionary. A row whose
                // key finds no match keeps its loaded stock values.
                foreach (var item in BillList)
                {
                    // The stock builder skips bills whose Details is null, but this loop reads
                    // Count directly.
                    if (item.Details.Count > 0)
                    {
                        item.Details.ForEach(data =>
                        {
                            // Key has no separator between GoodsNumber and UID, so it must be
                            // built exactly as in BacthMultGoodsStocksQTYAndVirtualStockQty or
                            // lookups miss; e.g. GoodsNumber "A1" and UID 5 give "...-A15-..." in
                            // both places.
                            string strkey = data.PID + "-" + item.BillType + "-" + item.SID + "-" + data.KID + "-" + data.ItemID + "-" + data.ProduceDate + "-" + data.ValidDate + "-" + data.CargoID + "-" + data.GoodsNumber+ data.UID + "-" + data.MUID + "-" + data.GoodsCostPrice;
                            PtypeStockDto myStocks = new PtypeStockDto();
                            if (stockDatas.TryGetValue(strkey, out myStocks))
                            {
                                // A matched key with a null payload clears both quantities to zero
                                // instead of leaving them as loaded.
                                data.VirtualstockQty = 0;
                                data.AccountQty = 0;
                                if (myStocks != null)
                                {
                                    data.VirtualstockQty = myStocks.VirtualStockQTY;
                                    data.AccountQty = myStocks.AccountQTY;
                                }
                            }
                        });
                    }


                }
                #endregion
                }

            // The connection is disposed before the list is returned.
            return BillList;
        }


        #region 多帐务属性处理
        /// <summary>
        /// Shared by LoadBill and BacthPrintBill. It writes MultAType and the user-defined index
        /// fields onto appReult through the caller's connection, which it does not dispose.
        /// </summary>
        private void MultipleAccount(SaleBill_LoadBillDto appReult, QueryBillUserDefineDataProvider provider, IDbContext conn)
        {
            //多账户
            MultipleAccountAsBillService more = IocManager.Resolve<MultipleAccountAsBillService>();

            // The query parameters come from the mapped DTO, so the DTO must already be mapped
            // before this call.
            MultipleAccountQueryParams morerp = new MultipleAccountQueryParams();
            morerp.AId = appReult.AID;
            morerp.BillnumberId = appReult.BillNumberID;
            morerp.BillType = (int)appReult.BillType;
            // The boolean is passed as 1 or 0 because the query parameter is an int.
            morerp.IfMulAccount = appReult.IfMulAccount ? 1 : 0;
            // IfMulAccount is sent as 1 or 0, and the returned account details replace MultAType
            // on the DTO.
            appReult.MultAType = more.GetAtypeDetails(conn, morerp);
            
            //自定义数据获取
            QueryBillSelectorIndexDto parms = new QueryBillSelectorIndexDto();
            // Index binding uses the bill's own IDs, with KId taken from KOutID.
            parms.BId = appReult.BID;
            parms.BillNumberId = appReult.BillNumberID;
            parms.BillType = appReult.BillType;
            parms.DealBId = appReult.DealBID;
            parms.DId = appReult.DID;
            parms.EId = appReult.EID;
            parms.KId = appReult.KOutID;

            // UserDefineIndexDataBind writes the custom index values onto appReult.
            provider.UserDefineIndexDataBind<SaleBill_LoadBillDto>(parms, appReult);
        }
        #endregion

        #region 获取商品的库存数量和常规虚拟库存数量
        /// <summary>
        /// 批量单据
        /// </summary>
        /// <param name="dtoList"></param>
        /// <returns></returns>
        private Dictionary<string, PtypeStockDto> BacthMultGoodsStocksQTYAndVirtualStockQty(List<SaleBill_LoadBillDto> dtoList, IDbContext conn)
        {
            // Null or empty input returns an empty dictionary, so BacthPrintBill can look up keys
            // without a null check.
            if (dtoList == null || dtoList.Count <= 0) return new Dictionary<string, PtypeStockDto>();

            // plist holds one request for each distinct key across all bills in the batch.
            List<PtypeStockDto> plist = new List<PtypeStockDto>();
            foreach(var dto in dtoList)
            {
                // A bill whose Details is null or empty adds no requests.
                var gds = dto.Details;
                if (gds == null || gds.Count <= 0)
                {
                    continue;
                }

                gds.ForEach(item =>
                {
                    // Stock rows are matched back by this composite string, not by row ID, because
                    // detail IDs repeat across bills in a batch. Any change here must be mirrored
                    // in the BacthPrintBill lookup key.
                    var keyID = item.PID + "-" + dto.BillType + "-" + dto.SID + "-" + item.KID + "-" + item.ItemID + "-" + item.ProduceDate + "-" + item.ValidDate + "-" + item.CargoID + "-" + item.GoodsNumber + item.UID + "-" + item.MUID + "-" + item.GoodsCostPrice;

                    PtypeStockDto ptypeDto = new PtypeStockDto();
                    // __rowIndex still carries the row ID, but the batch result is keyed by keyID
                    // and not by this value.
                    ptypeDto.__rowIndex = item.ID;
                    ptypeDto.keyID = keyID;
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
                    // Deduplicates by key so each distinct stock combination is queried once; the
                    // later ToDictionary would throw on duplicate keys if this check were removed.
                    if (plist.Where(s => s.keyID == ptypeDto.keyID).Count() == 0)
                    {
                        plist.Add(ptypeDto);
                    }

                });

            }

            // ToDictionary throws if the service returns two rows with the same keyID, so the
            // request list must stay unique by key.
            Dictionary<string, PtypeStockDto> d = base.appService.BacthMultGoodsStocksQTYAndVirtualStockQty(plist,conn).ToDictionary(key => key.keyID, keydata => keydata);

            // Rows in different bills that share a key receive the same stock object from this
            // dictionary.
            return d;
        }




        /// <summary>
        /// 单笔单据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(SaleBill_LoadBillDto dto)
        {
            // A null DTO or empty Details returns an empty dictionary. LoadBill calls this only
            // when Details has rows.
            if (dto == null) return new Dictionary<int, PtypeStockDto>();
            var gds = dto.Details;
            if (gds == null || gds.Count <= 0)
            {
                return new Dictionary<int, PtypeStockDto>();
            }

            // Unlike the batch version, rows are not deduplicated here, and keyID is left unset.
            // Each result is matched back by its row ID.
            List<PtypeStockDto> plist = new List<PtypeStockDto>();

            gds.ForEach(item =>
            {
                // Same fields as the batch request, apart from keyID.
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

            // Single-bill results are keyed by __rowIndex, which holds the detail ID; this relies
            // on detail IDs being unique within one bill.
            Dictionary<int, PtypeStockDto> d = base.appService.MultGoodsStocksQTYAndVirtualStockQty(plist).ToDictionary(key => key.__rowIndex, keydata => keydata);

            // LoadBill looks up each entry by the detail row's ID.
            return d;
        }

        #endregion




        /// <summary>
        /// 用于加载销售订单转销售单的业务处理逻辑
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public SaleBillWithOrderBillDto LoadOrderBill(OrderBillInputDto input)
        {
            // The order domain service is resolved as disposable, and the whole load runs inside
            // the using block that releases it.
            using (var serviceWrap = IocManager.ResolveAsDisposable<ISaleOrderBillDomainService>())
            {
                // The input is mapped to the domain query type before the order is loaded.
                var domainInput = mapper.Map<OrderQueryInput>(input);
                var domainEntity = serviceWrap.Object.LoadBill(domainInput);
                var applicationDto = mapper.Map<SaleBillWithOrderBillDto>(domainEntity);

                int BillType = Configuration.BillType;
                // Arap totals use this sale bill's configured type, not the order's type.
                var t = base.appService.GetBtypeArapInfo(applicationDto.BID, applicationDto.SId, applicationDto.CID, BillType);

                applicationDto.ARTotal = t.ARTotal;
                applicationDto.APTotal = t.APTotal;
                applicationDto.PreARTotal = t.PreARTotal;
                applicationDto.PreAPTotal = t.PreAPTotal;
                applicationDto.ArapBalance = t.ArapBalance;

                // Values supplied in the input override the order's own values only when they are
                // positive.
                int bid = input.BId > 0 ? input.BId : applicationDto.BID;
                int dealbid = input.DealBId > 0 ? input.DealBId : applicationDto.DealBID;
                int did = input.DId > 0 ? input.DId : applicationDto.DID;
                int eid = input.EId > 0 ? input.EId : applicationDto.EID;
                // Example: input KId 0 with an order KOutId of 4 gives kid 4, while input KId 6
                // gives 6.
                int kid = input.KId > 0 ? input.KId : applicationDto.KOutId;

                var userdefinProvider = new QueryBillUserDefineDataProvider();
                //自定义数据获取
                QueryBillSelectorIndexDto parms = new QueryBillSelectorIndexDto();
                parms.BId = bid;
                // BillNumberId and BillType come from the input's source order, not from a new
                // sale bill.
                parms.BillNumberId = input.BillNumberId;
                parms.BillType = (Models.BillType)input.OrderBillType;
                parms.DealBId = dealbid;
                parms.DId = did;
                parms.EId = eid;
                parms.KId = kid;

                // Custom index values are bound using the resolved IDs, so input overrides decide
                // which index data appears.
                userdefinProvider.UserDefineIndexDataBind<SaleBillWithOrderBillDto>(parms, applicationDto);

                //自定义单据明细数据获取
                QueryBillUserDefineDetailsDto userDefineQueryParams = new QueryBillUserDefineDetailsDto();
                // Detail custom data is fetched by order detail IDs, not by bill ID, hence the 0.
                userDefineQueryParams.BillNumberId = 0;
                userDefineQueryParams.BillType = (Models.BillType)input.OrderBillType;
                userDefineQueryParams.Ids = input.OrderIds;
                var getDetails = userdefinProvider.GetDetailsData(userDefineQueryParams);


                // Collects each distinct source order ID in first-seen order. The fee account
                // lookup below uses this list.
                List<long> BillNumberIds = new List<long>();
                // A null Details is replaced by an empty list only in this local variable.
                // applicationDto.Details itself stays null in that case.
                List<SaleBillWithOrderBillDetailsDto> details = applicationDto.Details == null ? new List<SaleBillWithOrderBillDetailsDto>() : applicationDto.Details;
                if (details.Count > 0)
                {
                    // Assistant attributes for the order rows are read by the joined input order
                    // IDs under the sales order type.
                    string ids = string.Join(",", input.OrderIds);
                    var assistance = ptypeAsBillApp.ConvertAssistantData(ptypeAsBillApp.GetCustomAssistant(((int)Models.BillType.SALEORDER_VCHTYPE), ids));
                    details.ForEach(item =>
                    {
                        // Collected before the row IDs are reset below. OrderBillNumberID itself
                        // is not cleared.
                        if (!BillNumberIds.Contains(item.OrderBillNumberID))
                        {
                            BillNumberIds.Add(item.OrderBillNumberID);
                        }
                        //自定义字段值绑定
                        userdefinProvider.SetUserDefineDetailsDataBinder(getDetails, item);

                        //自由辅助属性
                        var assistantItem = new List<Assistant>();
                        // Rows are matched to assistant data by PID only.
                        if (assistance.TryGetValue(item.PID, out assistantItem))
                        {
                            item.CustomAssistantUnits = assistantItem;
                            item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, assistantItem);
                        }

                        //重新赋值新的id 避免list[item,2] 明细id重复问题  
                        item.BillNumberID = -1;
                        // With every row at ID 0 and BillNumberID -1, the rows no longer point at
                        // the order they came from, though OrderBillNumberID still does.
                        item.ID = 0;

                    });
                }

                if (applicationDto.FeeAccount != null && applicationDto.FeeAccount.Count > 0)
                {
                    // Fee account custom data is read from the source sales orders collected
                    // above, not from this bill.
                    var getFeeAccounts = userdefinProvider.GetUserDefineFeeAccountsData(BillNumberIds, Models.BillType.SALEORDER_VCHTYPE);
                    applicationDto.FeeAccount.ForEach(item =>
                    {
                        userdefinProvider.SetUserDefineFeeAccountsDataBinder(getFeeAccounts, item);
                    });
                }

                // Returning here leaves the using block, which releases the disposable order
                // service.
                return applicationDto;
            }

        }

        /// <summary>
        /// 用于加载报价单转销售单的业务处理逻辑
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public SaleBillWithPriceResponseBillDto LoadPriceResponseBill(PriceResponseBillInputDto input)
        {

            // The quote domain service is resolved as disposable, and everything below runs inside
            // the using block that releases it.
            using (var serviceWrap = IocManager.ResolveAsDisposable<IPriceResponseBillDomainService>())
            {
                var domainInput = mapper.Map<OrderQueryInput>(input);
                var domainEntity = serviceWrap.Object.LoadBill(domainInput);
                // Source IDs are copied into the From* fields, and the target IDs are left
                // unmapped so the quote rows become new sale rows.
                var applicationDto = mapper.Map<SaleBillWithPriceResponseBillDto>(domainEntity,cfg=> {
                // The header map uses default member matching. Only the detail map is customized.
                cfg.CreateMap<PriceResponseBillOutput, SaleBillWithPriceResponseBillDto>();
                    cfg.CreateMap<PriceResponseBillOutputDetail, SaleBillWithPriceResponseBillDetailsDto>()
                    .ForMember(dest => dest.FromBilltype, opt => opt.MapFrom(src => src.BillType))
                        .ForMember(dest => dest.FromBillNumberID, opt => opt.MapFrom(src => src.BillNumberID))
                        .ForMember(dest => dest.FromBillID, opt => opt.MapFrom(src => src.ID))
                        .ForMember(dest => dest.BillNumberID, opt => opt.Ignore())
                        .ForMember(dest => dest.ID, opt => opt.Ignore());
                });


                #region 加载报价单明细时，取报价单明细的 现仓及默认储位，若对应现仓不存在，取当前用户配置的默认现仓及其默认储位

                // Positive input IDs override the quote's own. For example, input DId 0 with a
                // quote DID of 3 gives 3.
                int fdid = input.DId > 0 ? input.DId : applicationDto.DID;
                int feid = input.EId > 0 ? input.EId : applicationDto.EID;
                int fkid = input.KId > 0 ? input.KId : applicationDto.KId;
                              

                var userdefinProvider = new QueryBillUserDefineDataProvider();
                //自定义数据获取
                QueryBillSelectorIndexDto parms = new QueryBillSelectorIndexDto();
                // Only BillNumberId, BillType, DId, EId and KId are set here. Unlike
                // LoadOrderBill, BId and DealBId keep their defaults.
                parms.BillNumberId = input.BillNumberId;
                parms.BillType = (Models.BillType)input.OrderBillType;
                parms.DId = fdid;
                parms.EId = feid;
                parms.KId = fkid;

                userdefinProvider.UserDefineIndexDataBind<SaleBillWithPriceResponseBillDto>(parms, applicationDto);



                // With no details, the bill returns early, before the stock lookup and fee
                // accounts run.
                if (applicationDto.Details == null)
                {
                    // Only a null Details returns early. An empty list continues and still runs
                    // the stock and fee-account steps.
                    applicationDto.Details = new List<SaleBillWithPriceResponseBillDetailsDto>();
                    return applicationDto;
                }

                // Stopped quote rows are dropped and do not carry over.
                List<SaleBillWithPriceResponseBillDetailsDto> details = applicationDto.Details.FindAll(match => match.IsStop == false).ToList();
                // Stock and default cargo are looked up once for fkid and applied to every kept
                // row below.
                CargoStockDto  stock = null;
                using (var appservice = IocManager.ResolveAsDisposable<IPublicAppService>())
                {
                    // The public app service is released as soon as the stock lookup returns.
                    stock = appservice.Object.GetStockAndDefaultCargo(fkid);
                }
               
                // 自定义单据明细数据获取
                QueryBillUserDefineDetailsDto userDefineQueryParams = new QueryBillUserDefineDetailsDto();
                userDefineQueryParams.BillNumberId = input.BillNumberId;
                userDefineQueryParams.BillType = (Models.BillType)input.OrderBillType;
                var getDetails = userdefinProvider.GetDetailsData(userDefineQueryParams);

                // Filled with each distinct source quote ID from the kept rows, for the fee
                // account lookup.
                List<long> BillNumberIds = new List<long>();
                #endregion

                if (details.Count > 0)
                {
					// Assistant attributes are read by the input Ids under the quote type, and
					// rows are matched to them by PID.
					string ids = string.Join(",", input.Ids);
					var assistance = ptypeAsBillApp.ConvertAssistantData(ptypeAsBillApp.GetCustomAssistant(((int)Models.BillType.PRICERESPONSE_VCHTYPE), ids));
					details.ForEach(item =>
                   {
                       if (!BillNumberIds.Contains(item.FromBillNumberID))
                       {
                           BillNumberIds.Add(item.FromBillNumberID);
                       }
					   //自由辅助属性
					   var assistantItem = new List<Assistant>();
					   if (assistance.TryGetValue(item.PID, out assistantItem))
					   {
						   item.CustomAssistantUnits = assistantItem;
						   item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, assistantItem);
					   }

                       // Every carried-over row is stamped with this fixed price source text.
                       item.PriceSource = "来自报价单调入";

                       // When stock info is found, every row is moved to the resolved stock and
                       // its default cargo, replacing the quote's own values.
                       if (stock != null)
                       {
                           item.KID = stock.Kid;
                           item.KFullName = stock.Kfullname;
                           item.CargoID = stock.CargoID;
                           item.CargoFullName = stock.CargoFullName;
                       }
                   });
                }

                // Assigning the filtered list back to Details is what removes stopped rows from
                // the returned DTO.
                applicationDto.Details = details;

                if (applicationDto.FeeAccount != null && applicationDto.FeeAccount.Count > 0)
                {
                    // Fee account custom data is read from the source quotes collected above. With
                    // no kept rows, this ID list is empty.
                    var getFeeAccounts = userdefinProvider.GetUserDefineFeeAccountsData(BillNumberIds, Models.BillType.PRICERESPONSE_VCHTYPE);
                    applicationDto.FeeAccount.ForEach(item =>
                    {
                        userdefinProvider.SetUserDefineFeeAccountsDataBinder(getFeeAccounts, item);
                    });
                }
                return applicationDto;
            }
        }


        #region 促销相关操作方法


        /// <summary>
        /// 获取促销前单据数据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        public SaleBill_LoadBillDto LoadBeforePromoBill(long billNumberID)
        {
            //聚合数据对象
            var domainOutput = SaleDomainService.LoadBeforePromoBill(billNumberID);
            //映射对象
            var appReult = mapper.Map<SaleBill_LoadBillDto>(domainOutput);
            // Only assistant units are filled here. Arap totals, custom fields, serials and stock
            // are left as mapped.
            List<SaleBill_LoadBillDto_Detail> detailsList = appReult.Details;
            // The assistant lookup here passes Configuration.BillType, while LoadBill passes the
            // sale type constant.
            if (detailsList.Count > 0)
            {
                //自由辅助属性
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(billNumberID, Configuration.BillType);
                detailsList.ForEach(item =>
                {
                    //自由辅助属性
                    var assistantItem = new List<Assistant>();
                    if (assistant.TryGetValue(item.PID, out assistantItem))
                    {
                        item.CustomAssistantUnits = assistantItem;
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, assistantItem);
                    }
                });
            }
            return appReult;
        }

        /// <summary>
        /// 单据过账
        /// </summary>
        /// <param name="input">销售单数据对象</param>
        public BillResultOutput Pass(SaleBillInput input)
        {
            if (!input.IsValid)
                return input.AsResult();

            try
            {
				// Pass runs the same preparation as Save but has no third-party pay check.
				if (ValueHandler != null) { ValueHandler.HandleObject(input); }

				PrepareData(input);

                //聚焦数据模型
                var inputModel = mapper.Map<SaleBillEntity>(input);

                //保存
                BillHandleResult result = SaleDomainService.Pass(inputModel);

                //处理结果统一处理
                if (result != null)
                {
                    //推送消息
                    if (result.Type == MsgType.WithOk)
                    {
                        // Messages are pushed only after a successful post with the all-channel
                        // setting on and a positive bill ID; a push failure would land in the
                        // generic catch and report the post as failed.
                        if (UserConfigSetting.isallchannel)
                        {
                            // SendPostMessage is created even when the ID check below fails and
                            // nothing is sent.
                            SendPostMessage sendMessage = new SendPostMessage();
                            if (result.BillNumberid > 0)
                            {
                                //是否系统数据标记
                                var iserp = input.ImportType != 1030 ? 1 : 0;
                                // iserp is 0 when ImportType is 1030 and 1 for any other value.
                                // The same flag goes on every entry in the message.
                                DataResultModel data = new DataResultModel();

                                // The list holds one entry for each detail row with a positive
                                // source order ID, followed by one entry for this bill. A source
                                // order used by two rows appears twice.
                                List<TelriDor.PushMessageSDK.QQD.DataModel> model = new List<DataModel>();
                                //来源单据推送
                                foreach (var dr in input.Details)
                                {
                                    //来源单据推送
                                    if ((Convert.ToInt32(dr.OrderBillNumberID) <= 0))
                                    {
                                        continue;
                                    }
                                    DataModel models = new DataModel();
                                    // Convert.ToInt32 throws for IDs outside int range, and
                                    // OrderBillType.Value throws when it is null.
                                    models.id = Convert.ToInt32(dr.OrderBillNumberID);
                                    models.billtype = dr.OrderBillType.Value;
                                    // Source entries send their own ID as newID, while this bill's
                                    // entry below sends 0.
                                    models.newID = Convert.ToInt32(dr.OrderBillNumberID);
                                    models.iserp = iserp;
                                    models.omstype = 0;

                                    model.Add(models);
                                }
                                //本单据推送
                                DataModel mod = new DataModel();
                                // This bill's own entry uses the ID returned by the domain post,
                                // not an ID from the input.
                                mod.id = Convert.ToInt32(result.BillNumberid);
                                mod.billtype = (int)input.BillType;
                                mod.newID = 0;
                                mod.iserp = iserp;
                                mod.omstype = 0;

                                model.Add(mod);
                                // All entries go out in one batch send with biztype draft and type
                                // post.
                                data.biztype = "draft";
                                data.type = "post";
                                data.data = model;
                                sendMessage.QQDBacthSendMessage(data);

                            }
                        }
                    }
                    // The post result is returned as the domain gave it, whether or not a message
                    // was pushed.
                    return new BillResultOutput(result);
                }
                else
                {
                    this.Logger.Error("单据过账失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据过账失败！");
                }
            }
            catch (BillHandleResultException his)
            {
                this.Logger.Error(input.BillCode, his);
                return new BillResultOutput(his.HandleResult);
            }
            catch (Exception ex)
            {
                var exId = this.Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(exId) ? "异常ID：" + exId : string.Empty));
            }
        }


        /// <summary>
        /// 单据保存（过账后，再修改单据保存）
        /// </summary>
        /// <param name="input">销售单数据对象</param>
        public BillResultOutput PassAudit(SaleBillInput input)
        {
            if (!input.IsValid)
                return input.AsResult();

            try
            {
				if (ValueHandler != null) { ValueHandler.HandleObject(input); }

				// Re-editing a posted bill recomputes accounts and totals but skips the comment,
				// checker, BID alignment and cargo steps that PrepareData would run.
				CaculateMultAtype(input);
                CaculateMoney(input);

                //聚焦数据模型
                var inputModel = mapper.Map<SaleBillEntity>(input);

                //保存
                BillHandleResult result = SaleDomainService.PassAudit(inputModel);

                //处理结果统一处理
                if (result != null)
                {
                    //推送消息
                    if (result.Type == MsgType.WithOk)
                    {
                        if (UserConfigSetting.isallchannel)
                        {
                            SendPostMessage sendMessage = new SendPostMessage();
                            if (result.BillNumberid > 0)
                            {
                                var iserp = input.ImportType != 1030 ? 1 : 0;
                                // Only this bill is pushed, as a single message. Unlike Pass,
                                // source orders from the rows are not included.
                                sendMessage.QQDSendMessage(Convert.ToInt32(result.BillNumberid), "draft", "post", (int)input.BillType, 0, iserp);
                            }
                        }
                    }
                    // Any non-null result is wrapped, success or not, the same way as in Save.
                    return new BillResultOutput(result);
                }
                else
                {
                    this.Logger.Error("单据过账失败（全面修改），billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据过账失败！");
                }
            }
            catch (BillHandleResultException his)
            {
                this.Logger.Error(input.BillCode, his);
                return new BillResultOutput(his.HandleResult);
            }
            catch (Exception ex)
            {
                var exId = this.Logger.Error("单据过账异常（全面修改），billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(exId) ? "异常ID：" + exId : string.Empty));
            }
        }

        /// <summary>
        /// 根据对象标识，组织获取单据加载对象(用于过账后，再修改加载数据）
        /// </summary>
        /// <param name="billNumberID">对象标识</param>
        /// <returns>单据加载对象</returns>
        public SaleBill_LoadBillDto LoadModifyAuditBill(long billNumberID, int billType)
        {
            //聚合数据对象
            var domainOutput = SaleDomainService.LoadBill(billNumberID);
            //映射对象
            var appReult = mapper.Map<SaleBill_LoadBillDto>(domainOutput);
            // Loads through the same domain LoadBill as LoadBill but fills only assistant units,
            // always using the sale type for the lookup.
            List<SaleBill_LoadBillDto_Detail> detailsList = appReult.Details;
            if (detailsList.Count > 0)
            {
                //自由辅助属性
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(billNumberID, ((int)Models.BillType.SALE_VCHTYPE));
                detailsList.ForEach(item =>
                {
                    //自由辅助属性
                    var assistantItem = new List<Assistant>();
                    if (assistant.TryGetValue(item.PID, out assistantItem))
                    {
                        item.CustomAssistantUnits = assistantItem;
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, assistantItem);
                    }
               });
            }
            return appReult;
        }


        /// <summary>
        /// 执行促销前过检测过滤
        /// </summary>
        /// <param name="saleBill">销售单数据对象</param>
        public BillHandleResult DoPromoCheckFilter(SaleBillInput saleBill)
        {
            //聚焦数据模型
            var inputModel = mapper.Map<SaleBillEntity>(saleBill);
            // The input is mapped as received, with no ValueHandler or PrepareData, so its totals
            // and comment are not recomputed before the check.
            return SaleDomainService.DoPromoCheckFilter(inputModel);
        }

        /// <summary>
        /// 单据保存（专用于促销执行前的单据保存）
        /// </summary>
        /// <param name="input">销售单数据对象</param>
        public BillResultOutput SaveBeforePromoteData(SaleBillInput input)
        {
            if (!input.IsValid)
                return input.AsResult();

            try
            {
				if (ValueHandler != null) { ValueHandler.HandleObject(input); }

				// Same sequence as Save without the third-party pay check, ending in the
				// promo-specific domain save.
				PrepareData(input);

                //聚焦数据模型
                var inputModel = mapper.Map<SaleBillEntity>(input);

                //保存
                BillHandleResult result = SaleDomainService.SaveBeforePromoteData(inputModel);

                //处理结果统一处理
                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                else
                {
                    this.Logger.Error("促销前单据保存失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("促销前单据保存失败！");
                }
            }
            catch (BillHandleResultException his)
            {
                this.Logger.Error(input.BillCode, his);
                return new BillResultOutput(his.HandleResult);
            }
            catch (Exception ex)
            {
                var exId = this.Logger.Error("促销前单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("促销前单据保存失败！" + (!string.IsNullOrEmpty(exId) ? "异常ID：" + exId : string.Empty));
            }
        }
        public void DoDeletePromoBillHis(long beforePromoBillnumberID) {
            // The ID goes straight to the domain service. There is no result and no error handling
            // here.
            SaleDomainService.DoDeletePromoBillHis(beforePromoBillnumberID);
        }
        #endregion

        #region 红冲相关
        /// <summary>
        /// 审核单生成红冲单
        /// </summary>
        /// <param name="redWordParamsInput"></param>
        /// <param name="skipconfirm"> 跳过確認，直接生成反向單據</param>
        /// <returns></returns>
        public BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false)
        {
            // A new BillAuditRedWord is created on each call, skipconfirm is passed through, and
            // its result is returned unchanged.
            BillAuditRedWord redWordTool = new BillAuditRedWord();
            var result = redWordTool.RedWord(redWordParamsInput, skipconfirm);
            return result;
        }
        #endregion

        #region 推单生成销售单
        /// <summary>
        /// 判断单据是否存在生成销售单
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <returns></returns>
        public IHashObject ExistsGenerateSaleBill(long billnumberid)
        {
            // Returns the domain service's hash object as is.
            return SaleDomainService.ExistsGenerateSaleBill(billnumberid);
        }


        /// <summary>
        /// 推销售单保存（buybill 调用接口）
        /// </summary>
        /// <param name="dto"></param>
        [IgnoreValidation]
        public BillBatchHandleResult BatchGenerateSave(SaleBillInput dto)
        {
            //数据有效性检测
            if (!UserConfigSetting.SaleBillOption) return null;
            // Unlike Save, the handler comes from Configuration, and this method has no try/catch,
            // so exceptions reach the caller.
            if (Configuration.ValueHandler != null) { Configuration.ValueHandler.HandleObject(dto); }

            //委购的料号的"促销价"获取
            IList<PtypeSupplierEntity> entity = new List<PtypeSupplierEntity>();
            // Supplier records are fetched once for all (PID, MUID) pairs, with a null PID or MUID
            // sent as 0.
            if (dto.Details.Count > 0)
            {
                entity = ptypeAsBillApp.GetPtypeSuppliers(dto.Details.Select(a => new Tuple<int, int>((a.PID ?? 0), (a.MUID ?? 0))).ToList());
            }

            //计算配置
            var calConfig = getCalcuatorConfig(dto.CID ?? 0);
            // A missing rate defaults to 1, meaning no currency conversion.
            calConfig.Currency.Rate = dto.Rate ?? 1;
            // The calculator is built from the currency config for this bill's CID and reprices
            // every kept row below. The bill code request that follows reads EID.Value and throws
            // when EID is null.
            var calculator = IocManager.Resolve<IBillCalculatorManager>(new { config = calConfig });
            // Takes a bill code with the code seed advanced before any detail rows are filtered
            // out, so a batch that ends up empty still consumes a code.
            dto.BillCode = base.appService.GetBillCode(new BillCodeDto()
            {
                BillType = dto.BillType,
                BillDate = dto.BillDate,
                DealBFullName = dto.DealBName,
                SID = dto.SID ?? 0,
                DFullName = dto.DFullName,
                BillnumberId = 0,
                MakerName = dto.MakerName,
                NeedUpdateCodeSeed = true,
                EFullName = dto.EFullName,
                EID = dto.EID.Value,
                KFullName = dto.KOutFullName
            });

            // Keeps only rows whose product and unit have a supplier record and reprices those
            // rows in place. A zero MQty becomes null first.
            dto.Details = dto.Details.FindAll(data => {
                // MQty is normalized on every row, including rows that this filter then drops.
                data.MQty = (data.MQty == 0 || data.MQty == null) ? null : data.MQty;
                // A supplier record only decides whether the row stays. None of its prices are
                // read in this filter.
                var obj = entity.ToList().Find(match =>
                {
                    return match.PID == data.PID && match.Muid == data.MUID;
                });


                if (obj != null)
                {
                    // The tax-inclusive setting picks which calculator method reprices the row in
                    // place.
                    if (UserConfigSetting.PtypeTaxPreSalePrice)
                    {
                        calculator.AllNMTaxPriceChange(data);
                    }
                    else
                    {
                        calculator.AllNMPriceChange(data);
                    }


                    // Rows kept by the filter have already been repriced by the calculator.
                    return true;

                }
                else
                {
                    return false;
                }
            });

            // An empty result with no bills means no eligible rows remained, which is different
            // from the null returned when the option is off.
            if (!dto.Details.Any())
            {
                return new BillBatchHandleResult();//没有可以生成销售单的料号
            }

            // PrepareData runs on the filtered rows, so Details[0] is a kept row and the totals
            // cover only kept rows.
            PrepareData(dto);
            // The entity is mapped after PrepareData, so it carries the recalculated totals and
            // the generated bill code.
            var inputModel = mapper.Map<SaleBillEntity>(dto);
            var list = new List<SaleBillEntity>();
            // Bills generated in batch are marked with the generated-bill import type.
            inputModel.IsImport = (int)ImportTypeEnum.GenerateBill;
            list.Add(inputModel);

            // The domain batch save receives a list with a single bill.
            return SaleDomainService.BatchGenerateSave(list);

        }
        #endregion

        #region 私有方法
        private void GetGenerateBuyPrice(SaleInputDetail detail, PtypeSupplierEntity ptypeEntity)
        {
            // The set names are loaded on every call. The flags are tested in order: sale price 1
            // to 5, top sale price, retail price, then rec price. The first true flag wins, and
            // later flags are not checked.
            var userSet = base.appService.GetPriceNameByFiledName(new List<string>() {  "presaleprice1","presaleprice2","presaleprice3","presaleprice4","presaleprice5","topsaleprice","retailprice","recprice" });

            #region 获取进价
            if (LimitSetting.LIMIT_DEFAULT_SALEPRICE1)
            {
                // With tax-inclusive prices, only NMTaxPrice is written and PriceSource gets the
                // set name with a tax-inclusive suffix. Otherwise only NMPrice is written and no
                // suffix is added. The other price field keeps its value.
                if (UserConfigSetting.PtypeTaxPreSalePrice)
                {
                    detail.NMTaxPrice = ptypeEntity.PreBuyPrice1;
                    // First throws if the configured price names lack this field. The lookup list
                    // above does not request the buy-price names, so it relies on whatever
                    // matching the service performs.
                    detail.PriceSource = userSet.Where(a => a["filedname"].ToString().ToLower() == ("prebuyprice1")).First()["setname"].ToString() + "(含税)";
                }
                else
                {
                    detail.NMPrice = ptypeEntity.PreBuyPrice1;
                    detail.PriceSource = userSet.Where(a => a["filedname"].ToString().ToLower() == ("prebuyprice1")).First()["setname"].ToString();
                }
            }
            else if (LimitSetting.LIMIT_DEFAULT_SALEPRICE2)
            {
                if (UserConfigSetting.PtypeTaxPreSalePrice)
                {
                    detail.NMTaxPrice = ptypeEntity.PreBuyPrice2;
                    detail.PriceSource = userSet.Where(a => a["filedname"].ToString().ToLower() == ("prebuyprice2")).First()["setname"].ToString() + "(含税)";
                }
                else
                {
                    detail.NMPrice = ptypeEntity.PreBuyPrice2;
                    detail.PriceSource = userSet.Where(a => a["filedname"].ToString().ToLower() == ("prebuyprice2")).First()["setname"].ToString();
                }
            }
            else if (LimitSetting.LIMIT_DEFAULT_SALEPRICE3)
            {
                if (UserConfigSetting.PtypeTaxPreSalePrice)
                {
                    detail.NMTaxPrice = ptypeEntity.PreBuyPrice3;
                    detail.PriceSource = userSet.Where(a => a["filedname"].ToString().ToLower() == ("prebuyprice3")).First()["setname"].ToString() + "(含税)";
                }
                else
                {
                    detail.NMPrice = ptypeEntity.PreBuyPrice3;
                    detail.PriceSource = userSet.Where(a => a["filedname"].ToString().ToLower() == ("prebuyprice3")).First()["setname"].ToString();
                }
            }
            else if (LimitSetting.LIMIT_DEFAULT_SALEPRICE4)
            {
                if (UserConfigSetting.PtypeTaxPreSalePrice)
                {
                    detail.NMTaxPrice = ptypeEntity.PreBuyPrice4;
                    detail.PriceSource = userSet.Where(a => a["filedname"].ToString().ToLower() == ("prebuyprice4")).First()["setname"].ToString() + "(含税)";
                }
                else
                {
                    detail.NMPrice = ptypeEntity.PreBuyPrice4;
                    detail.PriceSource = userSet.Where(a => a["filedname"].ToString().ToLower() == ("prebuyprice4")).First()["setname"].ToString();

                }
            }
            else if (LimitSetting.LIMIT_DEFAULT_SALEPRICE5)
            {
                if (UserConfigSetting.PtypeTaxPreSalePrice)
                {
                    detail.NMTaxPrice = ptypeEntity.PreBuyPrice5;
                    detail.PriceSource = userSet.Where(a => a["filedname"].ToString().ToLower() == ("prebuyprice5")).First()["setname"].ToString() + "(含税)";
                }
                else
                {
                    detail.NMPrice = ptypeEntity.PreBuyPrice5;
                    detail.PriceSource = userSet.Where(a => a["filedname"].ToString().ToLower() == ("prebuyprice5")).First()["setname"].ToString();
                }
            }

            else if (LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE)
            {
                if (UserConfigSetting.PtypeTaxPreSalePrice)
                {
                    detail.NMTaxPrice = ptypeEntity.TopBuyPrice;
                    detail.PriceSource = userSet.Where(a => a["filedname"].ToString().ToLower() == ("topbuyprice")).First()["setname"].ToString() + "(含税)";
                }
                else
                {
                    detail.NMPrice = ptypeEntity.TopBuyPrice;
                    detail.PriceSource = userSet.Where(a => a["filedname"].ToString().ToLower() == ("topbuyprice")).First()["setname"].ToString();
                }
            }
            else if (LimitSetting.LIMIT_DEFAULT_RETAILPRICE)
            {
                if (UserConfigSetting.PtypeTaxPreSalePrice)
                {
                    detail.NMTaxPrice = ptypeEntity.RetailPrice;
                    detail.PriceSource = userSet.Where(a => a["filedname"].ToString().ToLower() == ("retailprice")).First()["setname"].ToString() + "(含税)";
                }
                else
                {
                    detail.NMPrice = ptypeEntity.RetailPrice;
                    detail.PriceSource = userSet.Where(a => a["filedname"].ToString().ToLower() == ("retailprice")).First()["setname"].ToString();
                }
            }
            else if (LimitSetting.LIMIT_CHECKRECPRICE)
            {
                if (UserConfigSetting.PtypeTaxPreSalePrice)
                {
                    detail.NMTaxPrice = ptypeEntity.RecPrice;
                    detail.PriceSource = userSet.Where(a => a["filedname"].ToString().ToLower() == ("recprice")).First()["setname"].ToString() + "(含税)";
                }
                else
                {
                    detail.NMPrice = ptypeEntity.RecPrice;
                    detail.PriceSource = userSet.Where(a => a["filedname"].ToString().ToLower() == ("recprice")).First()["setname"].ToString();
                }
            }
            else
            {
                // With no flag set, the chosen price field is set to zero and PriceSource becomes
                // an empty string.
                if (UserConfigSetting.PtypeTaxPreSalePrice)
                {
                    detail.NMTaxPrice = 0;
                }
                else
                {
                    detail.NMPrice = 0;
                }

                detail.PriceSource = "";
            }
            #endregion
        }

        /// <summary>
        /// 获取单据计算配置
        /// </summary>
        /// <param name="cid"></param>
        /// <returns></returns>
        private IBillCalculatorConfig getCalcuatorConfig(int cid)
        {
            CurrencyBaseInfoEntity currency = new CurrencyBaseInfoEntity();
            // The connection is opened only for the currency query and disposed before the config
            // is resolved.
            using (IDbContext db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // An unknown CID returns no row, so currency is null in the calculator config.
                string sql0 = "SELECT TOP 1 CID,UserCode,FullName,Rate,BasisType,PyCode,Deleted,Sysrow FROM Ac_Currency where CID=@cid";
                SqlDbParameters parameter0 = new SqlDbParameters();
                // CID is passed as a SQL parameter, not written into the query text.
                parameter0.Add("@cid", cid);
                // The placeholder entity created above is replaced by the query result.
                currency = db.QueryFirstOrDefault<CurrencyBaseInfoEntity>(sql0, parameter0, db.Transaction);
            }

            // Anonymous property names must match the constructor parameter names of the
            // registered config, because Windsor resolves them by name.
            var calConfig = IocManager.Resolve<IBillCalculatorConfig>(new
            {
                currency = currency,
                taxRate = UserConfigSetting.DefaultTaxRate,
                discountRate = UserConfigSetting.ZekouValue,
                isRounding = UserConfigSetting.Rounding,
                basCal = UserConfigSetting.SaleBaseCalcuRule,
                basBuyCal = UserConfigSetting.BuyBaseCalcuRule,
                cid = cid
            });
            // BatchGenerateSave sets Currency.Rate on this config after it is returned.
            return calConfig;
        }

        #endregion


        /// <summary>
        /// Order matters: accounts are converted before money totals, and BID is aligned to DealBID
        /// only after the third-party pay check in Save has already compared the raw values.
        /// </summary>
        private void PrepareData(SaleBillInput input)
        {
            #region 注释内容 —— 已处理标记

            // Reads Details[0] unconditionally, so PrepareData throws on a bill with no detail
            // rows; callers reach it with at least one detail.
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].FullName, input.DealBName, input.EFullName);

            //多账户处理
            CaculateMultAtype(input);

            //单据往来更新
            DealChecke(input);

            // 计算单据金额相关字段
            CaculateMoney(input);
			//处理接收单位与往来单位
			DealBIDAndDealBID(input);
            #region 完善配件编号
            //生成销售单料号时，如果是影响价格体系更新生成的销售单，自动完成配件编号
            PacketCargoID(input);
            #endregion

            #endregion
        }
        /// <summary>
        /// 完善配件编号
        /// </summary>
        /// <param name="input"></param>
        private void PacketCargoID(SaleBillInput input)
        {
            // Only bills imported by a material action get cargo filled in; every other bill keeps
            // its cargo as sent.
            if (input.ImportType != ((int)ImportTypeEnum.GenerateBill))
            {
                //非料号更新生成的销售单


                return;
            }

            // The full cargo list is loaded once and then filtered in memory for each row.
            var cagro = appService.GetCargoList();

            // Every row gets its cargo replaced, either by a matching cargo or by its stock's
            // default cargo.
            foreach (var item in input.Details)
            {
                // Looks for an existing cargo that matches product, stock, goods number and both
                // dates; if none matches, the stock's default cargo is used.
                GoodsNumberDto entity = cagro.Where(s => s.PID == item.PID && s.KID == item.KID && s.GoodsNumber == item.GoodsNumber && s.ProduceDate == item.ProduceDate && s.ValidDate == item.ValidDate).FirstOrDefault();

                if (entity != null)
                {
                    item.CargoID = entity.CargoID;
                    item.CargoFullName = entity.CargoFullName;
                }
                else
                {

                    // A null KID converts to 0 here.
                    var stock = base.appService.GetStockAndDefaultCargo(Convert.ToInt32(item.KID));
                    item.CargoID = stock.CargoID;
                    item.CargoFullName = stock.CargoFullName;
                }
            }
        }

        /// <summary>
        /// 处理BID和DEALBID是否需要相同
        /// </summary>
        /// <param name="input"></param>
        private void DealBIDAndDealBID(SaleBillInput input)
        {

                //非第三方销售付款时，接收单位和委托单位保持一致
                if (!UserConfigSetting.UsedThirdPartyPay && input.BID != input.DealBID)
                {
                    // Example: BID 7 and DealBID 9 both become 9, and a null DealBID makes BID
                    // null. With third-party pay on, both stay as sent.
                    input.BID = input.DealBID;
                }
        }

        /// <summary>
        /// 备注自动化
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="fullname">第一条明细料号名称</param>
        /// <param name="dealbname">对方单位名称</param>
        /// <param name="efullname">经办人名称</param>
        /// <returns></returns>
        private string AutoCreateComment(string comment, string fullname, string dealbname, string efullname)
        {
            // A comment the user typed always wins. Only an empty comment with the auto-resume
            // setting on gets the generated text; otherwise the result is an empty string, never
            // null.
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                // Example: fullname P, dealbname B and efullname E give "销售【P】等给【B】：E". Only the
                // first detail's name appears, whatever the row count.
                return string.Format("销售【{0}】等给【{1}】：{2}", fullname, dealbname, efullname);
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
        /// 多账户处理
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMultAtype(SaleBillInput input)
        {
            //多账户处理
            if (input.MultAType != null || input.AID != 0)
            {
                // ConvertAtype fills totalIn through ref, and that value becomes TotalInMoney.
                decimal totalIn = 0;
                // A missing Rate is passed as 0 here, while BatchGenerateSave treats a missing
                // Rate as 1.
                input.MultAType = PublicAppCaculator.ConvertAtype(input.MultAType, input.CID ?? 0, input.Rate ?? decimal.Zero, ref totalIn);
                input.TotalInMoney = totalIn;
            }
            else
            {
                // Without accounts, TotalInMoney is NTotalInMoney converted through Currency with
                // the bill's CID and Rate, and missing values are passed as 0.
                input.TotalInMoney = PublicAppCaculator.Currency(input.CID ?? 0, (input.NTotalInMoney ?? decimal.Zero), (input.Rate ?? decimal.Zero), "0");
            }
        }

        /// <summary>
        /// 对收款人保留综合往来，原有收款人数据捞为往来人
        /// </summary>
        /// <param name="input"></param>
        private void DealChecke(SaleBillInput input)
        {
            // An empty MakerName leaves Maker as received; otherwise both the ID and name are
            // replaced by what FetchCheckeId resolves.
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                // FetchCheckeId writes the resolved ID and name through ref. If it sets neither,
                // Maker becomes 0 and MakerName becomes empty.
                int checkeUID = 0;
                string checkerName = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref checkeUID, ref checkerName);
                input.Maker = checkeUID;
                input.MakerName = checkerName;
            }
        }

        /// <summary>
        /// 计算单据金额
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMoney(SaleBillInput input)
        {
            #region  处理单据金额

            //整单优惠
            input.PreferenceMoney = PublicAppCaculator.Currency(input.CID ?? 0, (input.NPreferenceMoney ?? decimal.Zero), (input.Rate ?? decimal.Zero), "0");

            // For opening bills, the header NCompleteTotal is rounded first. Its converted and
            // unconverted values are kept in IniCompleteTotal and IniNCompleteTotal.
            if (input.IsIni)
            {
                if (input.NCompleteTotal != null)
                {
                    input.NCompleteTotal = DigitConfigExtension.ToTotal(Convert.ToDecimal(input.NCompleteTotal));
                }
                input.IniCompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, (input.NCompleteTotal ?? decimal.Zero), input.Rate ?? decimal.Zero, "0");
                input.IniNCompleteTotal = input.NCompleteTotal;
            }


            //大单尾数以小表加总为准，按 原税及含税币 统计  尾数以小表加总为准，外币按四舍五入

            input.TotalQty = 0;
            // Reset before summing, because this method runs again on the same input in PassAudit
            // and in Pass called from Auditing, and totals would otherwise accumulate.
            input.TotalMoney = 0;
            input.NTotalMoney = 0;
            input.ServiceDiscountMoney = 0;
            input.NServiceDiscountMoney = 0;
            input.DiscountMoney = 0;
            input.NDiscountMoney = 0;
            input.TaxMoney = 0;
            input.NTaxMoney = 0;
			// Starts at 0 and is added to only for opening bills. For other bills it stays 0 and
			// the settle-state block is skipped.
			decimal? totalCompleteQty = 0;
			// Each row's amounts are rounded in place before they are added, so the header totals
			// equal the sum of the rounded rows. For example, rows with Qty 2 and 3 give TotalQty
			// 5.
			foreach (var detail in input.Details)
            {
                if (detail.Qty != null)
                {
                    detail.Qty = DigitConfigExtension.ToQty(Convert.ToDecimal(detail.Qty));
                }
                if (detail.TaxTotal != null)
                {
                    detail.TaxTotal = DigitConfigExtension.ToTotal(Convert.ToDecimal(detail.TaxTotal));
                }
                if (detail.NTaxTotal != null)
                {
                    detail.NTaxTotal = DigitConfigExtension.ToTotal(Convert.ToDecimal(detail.NTaxTotal));
                }

                input.TotalQty = input.TotalQty + (detail.Qty != null ? Convert.ToDecimal(detail.Qty) : 0);
                input.TotalMoney = input.TotalMoney + (detail.TaxTotal != null ? Convert.ToDecimal(detail.TaxTotal) : 0);
                input.NTotalMoney = input.NTotalMoney + (detail.NTaxTotal != null ? Convert.ToDecimal(detail.NTaxTotal) : 0);

                #region 促销执行实体处理
                if (input.IsIni)
                {
                    if (detail.CompleteQTY != null)
                    {
                        detail.CompleteQTY = DigitConfigExtension.ToQty(Convert.ToDecimal(detail.CompleteQTY));
                    }
                    if (detail.NMPrice != null)
                    {
                        detail.NMPrice = DigitConfigExtension.ToPrice(Convert.ToDecimal(detail.NMPrice));
                    }
                    // IniCompleteQTY takes the CompleteQTY just rounded above.
                    detail.IniCompleteQTY = detail.CompleteQTY;
                    // Product of two nullables is null when either is null, and the Currency call
                    // then treats it as zero; for example 3 × 12.50 gives 37.50 in the bill's
                    // currency before conversion.
                    detail.IniNCompleteTotal = detail.CompleteQTY * detail.NMPrice;
                    // Currency converts the row's completed amount using the bill's CID and Rate,
                    // with a missing Rate passed as 0.
                    detail.IniCompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, detail.IniNCompleteTotal ?? decimal.Zero, input.Rate ?? decimal.Zero, "0");
                    // NCompleteTotal on the row receives the currency amount computed just above,
                    // and CompleteTotal receives the converted amount.
                    detail.NCompleteTotal = detail.IniNCompleteTotal;
                    detail.CompleteTotal = detail.IniCompleteTotal;
					// A null CompleteQTY turns the running total to null, and none of the
					// settle-state branches below then match.
					totalCompleteQty = totalCompleteQty + detail.CompleteQTY;
				}
                #endregion

                if (detail.DiscountTotal != null)
                {
                    detail.DiscountTotal = DigitConfigExtension.ToTotal(Convert.ToDecimal(detail.DiscountTotal));
                }
                if (detail.NDiscountTotal != null)
                {
                    detail.NDiscountTotal = DigitConfigExtension.ToTotal(Convert.ToDecimal(detail.NDiscountTotal));
                }
                if (detail.TaxMoney != null)
                {
                    detail.TaxMoney = DigitConfigExtension.ToTotal(Convert.ToDecimal(detail.TaxMoney));
                }
                if (detail.NTaxMoney != null)
                {
                    detail.NTaxMoney = DigitConfigExtension.ToTotal(Convert.ToDecimal(detail.NTaxMoney));
                }
                // Discounts are split by IsService into service and ordinary totals, while tax
                // below is summed for every row.
                if (detail.IsService)
                {
                    input.ServiceDiscountMoney = input.ServiceDiscountMoney + (detail.DiscountTotal != null ? Convert.ToDecimal(detail.DiscountTotal) : 0);
                    input.NServiceDiscountMoney = input.NServiceDiscountMoney + (detail.NDiscountTotal != null ? Convert.ToDecimal(detail.NDiscountTotal) : 0);
                }
                else
                {
                    input.DiscountMoney = input.DiscountMoney + (detail.DiscountTotal != null ? Convert.ToDecimal(detail.DiscountTotal) : 0);
                    input.NDiscountMoney = input.NDiscountMoney + (detail.NDiscountTotal != null ? Convert.ToDecimal(detail.NDiscountTotal) : 0);
                }
                input.TaxMoney = input.TaxMoney + (detail.TaxMoney != null ? Convert.ToDecimal(detail.TaxMoney) : 0);
                input.NTaxMoney = input.NTaxMoney + (detail.NTaxMoney != null ? Convert.ToDecimal(detail.NTaxMoney) : 0);
            }

            #region 促销执行金额统一处理
            // Example: NCompleteTotal 50, NTotalMoney 100 and no completed quantity give
            // MoneySettle with PartSettle, and 100 gives Settled. A null header NCompleteTotal
            // with zero quantity also takes the money branch, because null != 0 is true in C#, and
            // it then leaves SettleState unchanged.
            if (input.IsIni)
			{
				// Settlement state for opening bills: zero amount and zero quantity means not
				// executed; an amount with no quantity is a flat settle; any quantity is a
				// quantity settle. Within each, an amount below the bill total is partial and an
				// equal amount is executed; an amount above the total leaves SettleState as it
				// was.
				if (input.NCompleteTotal == 0 && totalCompleteQty == 0)
                {
                    //当借货不执行  
                    input.SettleStyle = 0;
                    input.SettleState = 0;
                }
                else if (input.NCompleteTotal != 0 && totalCompleteQty == 0)
                {
                    //当金额不为零，数量为零 
                    input.SettleStyle = (int)BillXSettleStyle.MoneySettle;
                    if (input.NCompleteTotal < input.NTotalMoney && input.NCompleteTotal != null)
                    {
                        input.SettleState = (int)BillXSettleState.PartSettle;
                    }
                    else if (input.NCompleteTotal == input.NTotalMoney)
                    {
                        input.SettleState = (int)BillXSettleState.Settled;
                    }
                }
                else if (totalCompleteQty > 0)
                {
                    //当数量执行则为100%数量执行
                    input.SettleStyle = (int)BillXSettleStyle.MoneyAndQuantitySettle;
                    if (input.NCompleteTotal < input.NTotalMoney && input.NCompleteTotal != null)
                    {
                        input.SettleState = (int)BillXSettleState.PartSettle;
                    }
                    else if (input.NCompleteTotal == input.NTotalMoney)
                    {
                        input.SettleState = (int)BillXSettleState.Settled;
                    }
                }
            }
            #endregion
            #endregion
        }
        #region 审批
        /// <summary>
        /// 单据审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(SaleBillInput input)
        {
            // Auditing has no try/catch, so exceptions from PrepareData, mapping or the auditing
            // services reach the caller.
            if (input == null)
            {
                //输入对象为空
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "SaleBillInput")
                });
            }
            // A null BillNumberId passes this check; only an explicit zero or negative ID is
            // rejected.
            if (input.BillNumberId != null && input.BillNumberId <= 0)
            {
                //未保存的单据不允许提交审核
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }

            // PrepareData runs here and again inside Pass if auto-pass fires; totals are reset on
            // each run, so the second pass recomputes rather than doubling.
            PrepareData(input);

            // A new mapper configuration for the auditing parameter types is built on each call.
            MapperConfiguration cfg = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<SaleBillInput, AuditingReasonParams>();
                configExpression.CreateMap<SaleInputDetail, AuditingReasonDetailsParams>();
            });

            // inputModel is a mapped copy. The custom-field binders fill its UserDefineIndex and
            // UserDefineDetail, and the returned results take their bill ID from it.
            var inputModel = cfg.CreateMapper().Map<AuditingReasonParams>(input);
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, inputModel.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, inputModel.UserDefineDetail);
            //基于审核表提交审批进度
            IBillAuditingProvider adutingPro = IocManager.Resolve<IBillAuditingProvider>();
            var advResult = adutingPro.SaveAuditingVerify(inputModel);
            // On a fetch failure the bill is reported as already saved as a draft, and no
            // operation log is written.
            if (advResult.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = inputModel.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, advResult.Msg)
                });
            }
            else
            {
                // The draft-save log is written for every verify outcome except an error, before
                // the maker audit runs.
                RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? decimal.Zero, BillOperationType.保存草稿, true);
                //获取制定的审批人
                IBillAuditingActionManager actInvoker = IocManager.Resolve<IBillAuditingActionManager>();
                //指定了审批人，直接将单据标识为已经审批完成
                var MakerResult = actInvoker.MakerAudit(new AuditingWayOfMakerParams()
                {
                    BillNumberID = input.BillNumberId ?? 0,
                    BillType = input.BillType,
                    Maker = input.Maker.Value
                });
                // MakerAudit has already run whatever the verify outcome was, and reading
                // Maker.Value above throws when Maker is null. Auto-pass needs verify success, a
                // maker pass, a non-draft bill and the auto-pass limit.
                if (advResult.IsSuccess())
                {
                    if (MakerResult.IsSuccess() && MakerResult.IfAudit == IfAuditStatus.AuditedPass)
                    {
                        RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? decimal.Zero, BillOperationType.AuditedPass, true);
                        //系统配置，审核通过的时候，自动调用为过账
                        if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                        {
                            //内部调用过账程序
                            BillResultOutput passResult = this.Pass(input);
                            // When the input has no ID, the auto-pass log uses the ID returned by
                            // Pass.
                            if (passResult.Result.Type == MsgType.WithOk)
                            {
                                RecordBillOperationLog(input.BillNumberId ?? passResult.Result.BillNumberid, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? decimal.Zero, BillOperationType.AutoPass, false);
                            }
                            // passResult is returned whether Pass succeeded or failed, with
                            // AuditStatu set to AuditedPass in both cases.
                            passResult.Result.AuditStatu = IfAuditStatus.AuditedPass;
                            // Overwrites the ID set by Pass with the input ID, keeping the ID set
                            // by Pass when the input ID is null.
                            passResult.Result.BillNumberid = input.BillNumberId ?? passResult.Result.BillNumberid;
                            return passResult;
                        }
                    }
                }
                // NoAuditing takes priority over all other outcomes; any draft, failure or
                // non-passed maker result reports "submitted", and only a full pass reports
                // "completed".
                string adutingResutlMsg = advResult.Result(AuditingResult.NotSet) ? "\n 单据无需审核！" : (input.Draft || !advResult.IsSuccess() || !MakerResult.IsSuccess() || MakerResult.IfAudit != IfAuditStatus.AuditedPass) ? "\n 单据已经提交审核！" : "\n 单据审核完成！";
                // Reports success with the verify message as MetaData. For example, a verified
                // non-draft bill with a maker pass but auto-pass off gets the "completed" suffix.
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = inputModel.BillNumberId,
                    State = BillHandleState.Success,
                    Type = MsgType.WithOk,
                    MetaData = advResult.Msg,
                    Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + adutingResutlMsg
                });
            }
        }
        #endregion
    }
}
