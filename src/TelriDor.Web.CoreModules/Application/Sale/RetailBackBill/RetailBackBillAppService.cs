/*
 * Saves, posts, loads, batch-loads for printing, and submits for audit retail return bills,
 * turning each outcome into a BillResultOutput or a RetailBackBill_LoadBillDto. Save, Pass and
 * Auditing first run PrepareData on the input, which rewrites the comment, received money, maker,
 * money totals, BID and cargo in place. The prepared input is then mapped to a
 * RetailBackBillEntity for the domain service or to AuditingReasonParams for the audit provider.
 * The two load paths map domain results to DTOs and add settlement accounts, user-defined fields,
 * serial columns, assistant units and stock quantities. Auditing can call Pass itself after a
 * successful maker audit.
 */
using System;
using System.Linq;
using Galbenia.AutoMappers;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using System.Collections.Generic;
using TelriDor.Web.Models.Bill.SaleModules;
using TelriDor.Web.CoreModules.Core.Sale.RetailBackBill.Domain;
using TelriDor.Web.CoreModules.Application.Sale.RetailBackBill.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Config;
using Castle.Core;
using AutoMapper;

namespace TelriDor.Web.CoreModules.Application.Sale.RetailBackBill
{
    /// <summary>
    /// 零售退货单AppService
    /// </summary>
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public class RetailBackBillAppService: BillBaseAppService, IRetailBackBillAppService
    {
        /// <summary>
        /// Supplies per-product assistant unit lists keyed by PID and converts a quantity into
        /// those units; both load paths use it.
        /// </summary>
        private PTypeAsBillAppService ptypeAsBillApp;
        public IRetailBackBillDomainService RetailBackBillDomainService { get; }
        public IPublicAppCaculator PublicAppCaculator { get; }
        /// <summary>
        /// Shared mapper from the base Configuration, used for input-to-entity and result-to-DTO
        /// maps; Auditing builds its own separate mapper instead.
        /// </summary>
        private ICreateMapper mapper;
        /// <summary>
        /// Used only by Auditing, to copy user-defined index and detail values from the input onto
        /// the audit parameters.
        /// </summary>
        protected BillAppUtils billAppUtils;
 
        /// <summary>
        /// Dependencies are resolved from IocManager inside the constructor, so Configuration,
        /// Logger, defineManager and session must already be set when the base constructor returns.
        /// </summary>
        public RetailBackBillAppService(IBillAppConfiguration billAppConfig)
            : base(billAppConfig)
        {
            RetailBackBillDomainService = IocManager.Resolve<IRetailBackBillDomainService>();
            PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();
            mapper = Configuration.Maper;
            billAppUtils = new BillAppUtils(Logger, defineManager,Configuration.DBFactory,session);
        }

        /// <summary>
        /// An invalid input returns its own validation result before any data is changed; otherwise
        /// the input is normalised, prepared, checked against its customer, mapped and saved.
        /// </summary>
        public BillResultOutput Save(RetailBackBillInput input)
        {
            if (!input.IsValid)
            {
                return input.AsResult();
            }
            try
            {
                // ValueHandler is optional; when present it adjusts the input before PrepareData
                // computes derived values from it.
                if (ValueHandler != null)
                    ValueHandler.HandleObject(input);
                PrepareData(input);

                //检查数据有效性
                BtypeWithBillServiceConfiguration btypeConfig = new BtypeWithBillServiceConfiguration(UserConfigSetting.UsedThirdPartyPay);
                BtypeWithBillService btypeAppService = new BtypeWithBillService();
                btypeAppService.Initialize(btypeConfig);

                // Null DealBID or BID are sent as 0; because PrepareData runs first, BID may
                // already have been replaced by DealBID when third-party pay is off.
                var result = btypeAppService.CheckBIDEqDealBID(input.DealBID == null ? 0 : (int)input.DealBID, input.BID == null ? 0 : (int)input.BID);
                if (!result.IsSuccess())
                {
                    return BillResultOutput.Failed(result.Msg);
                }

                // Mapping happens after PrepareData so the recomputed totals, comment and cargo
                // fields reach the saved entity.
                var entity = mapper.Map<RetailBackBillEntity>(input);
                var rs = RetailBackBillDomainService.Save(entity);
                
                // A null return from the domain service counts as failure and is logged with the
                // bill code, not thrown.
                if (rs != null)
                {
                    return new BillResultOutput(rs);
                }
                else
                {
                    Logger.Error("单据保存失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据保存失败！");
                }

            }
            catch (BillHandleResultException ex)
            {
                // This exception already carries a finished handle result, so it is returned to
                // the caller unchanged.
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // Logger.Error returns an exception id; when it is non-empty it is appended to the
                // user message so the failure can be found in the log.
                var expId = Logger.Error("单据保存异常，billcode："+input.BillCode, ex);
                return BillResultOutput.Exception("单据保存失败！" + (string.IsNullOrEmpty(expId) ? string.Empty : "异常ID：" + expId));
            }
        }


        /// <summary>
        /// Same preparation and error handling as Save but without the customer check; Auditing
        /// also calls it with an input that has already been through PrepareData once.
        /// </summary>
        public BillResultOutput Pass(RetailBackBillInput input)
        {
            if (!input.IsValid)
            {
                return input.AsResult();
            }
            try
            {
                if (ValueHandler != null)
                    ValueHandler.HandleObject(input);
                PrepareData(input);

                // The input is mapped only after PrepareData, so posting uses the recalculated
                // header totals rather than the values the client sent.
                var entity = mapper.Map<RetailBackBillEntity>(input);
                var result = RetailBackBillDomainService.Pass(entity);
                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                else
                {
                    Logger.Error("单据过账失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据过账失败！");
                }
            }
            catch (BillHandleResultException ex)
            {
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                var expId = Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据过账失败！" + (string.IsNullOrEmpty(expId) ? string.Empty : "异常ID：" + expId));
            }
        }

        /// <summary>
        /// Loads one bill and fills the DTO in steps: settlement accounts and user-defined index
        /// data over a short-lived connection, then user-defined details, serial columns, assistant
        /// units and stock per detail row.
        /// </summary>
        public RetailBackBill_LoadBillDto LoadBill(long billNumberID)
        {
            var result = RetailBackBillDomainService.LoadBill(billNumberID);
            var appReult = mapper.Map<RetailBackBill_LoadBillDto>(result);
            var details = appReult.Details;
            QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();
            // This connection exists only for MultipleAccount and is disposed before the detail
            // queries, which use overloads that take no connection.
            using (var conn = IocManager.Resolve<IDbContextFactory>().Create())
            {
                MultipleAccount(appReult, provider, conn);
            }

            //查询自定义明细
            QueryBillUserDefineDetailsDto userDefineDetailsDto = new QueryBillUserDefineDetailsDto();
            userDefineDetailsDto.BillNumberId = appReult.BillNumberID;
            userDefineDetailsDto.BillType = appReult.BillType;
            IList<BillUserDefineEntity> useDefineDetailList = provider.GetDetailsData(userDefineDetailsDto);
            SerialProvider serPro = new SerialProvider();
            var serInPara = new SerialProvider_InParams();
            serInPara.BillNumberId = (appReult.BillNumberID).ToString();
            serInPara.billtype = appReult.BillType;
            var serialList = serPro.GetSerialColumns(serInPara);
            // With no detail rows the assistant unit and stock queries are skipped entirely.
            if(details.Count>0){
                // Assistant units are fetched once for the whole bill with the fixed value 215 and
                // looked up per row by PID.
                var assistant =ptypeAsBillApp.GetCustomAssistantWithPID(billNumberID, 215);
                // Stock here is keyed by detail ID (__rowIndex), unlike the batch path, which uses
                // a composite string key.
                var stockData = MultGoodsStocksQTYAndVirtualStockQty(appReult);
                details.ForEach(item =>
                {
                    provider.SetUserDefineDetailsDataBinder(useDefineDetailList, item);
                    serPro.SetSerialColumns(serialList, item, 0);
                    //绑定辅助单位选项
                    List<Assistant> list = new List<Assistant>();
                    // Rows whose product has no assistant entry keep the unit values that came
                    // from mapping.
                    if (assistant.TryGetValue(item.PID, out list))
                    {
                        item.CustomAssistantUnits = list;
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, list);
                    };

                    var stockdata = new PtypeStockDto();
                    // Rows without a stock entry keep their mapped VirtualstockQty and AccountQty.
                    if (stockData.TryGetValue(item.ID, out stockdata))
                    {
                        item.VirtualstockQty = stockdata.VirtualStockQTY;
                        item.AccountQty = stockdata.AccountQTY;
                    }
                });
            }
            // A Gridtype setting of zero or below falls back to 3.
            appReult.GridType = UserConfigSetting.Gridtype > 0 ? UserConfigSetting.Gridtype : 3;
            return appReult;
        }
        /// <summary>
        /// All bills share one connection; assistant units are fetched once for every id joined
        /// with commas (ids 12 and 15 become "12,15"), and stock is fetched once after the loop for
        /// all bills together.
        /// </summary>
        public List<RetailBackBill_LoadBillDto> BacthPrintBill(BillNumberIdDto billNumberIDList)
        {
            List<RetailBackBill_LoadBillDto> appReultList = new List<RetailBackBill_LoadBillDto>();
            using (var conn = IocManager.Resolve<IDbContextFactory>().Create())
            {
                var billNumberIds = string.Join(",", billNumberIDList.BillNumerId);
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(billNumberIds, 215, conn);
                for (var i = 0; i < billNumberIDList.BillNumerId.Count; i++)
                {
                    var billNumberID = billNumberIDList.BillNumerId[i];
                    // Each bill is loaded on the shared connection, so the same connection is
                    // reused for every step inside the loop.
                    var result = RetailBackBillDomainService.BacthPrintBill(billNumberID,conn);
                    var appReult = mapper.Map<RetailBackBill_LoadBillDto>(result);
                    var details = appReult.Details;
                    QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();
                    MultipleAccount(appReult, provider, conn);
                    //查询自定义明细
                    QueryBillUserDefineDetailsDto userDefineDetailsDto = new QueryBillUserDefineDetailsDto();
                    userDefineDetailsDto.BillNumberId = appReult.BillNumberID;
                    userDefineDetailsDto.BillType = appReult.BillType;
                    // The connection-taking overloads are used here so that all queries in the
                    // loop go through the single open connection.
                    IList<BillUserDefineEntity> useDefineDetailList = provider.GetDetailsDataList(userDefineDetailsDto, conn);

                    SerialProvider serPro = new SerialProvider();
                    var serInPara = new SerialProvider_InParams();
                    serInPara.BillNumberId = (appReult.BillNumberID).ToString();
                    serInPara.billtype = appReult.BillType;
                    var serialList = serPro.GetSerialColumns(serInPara, conn);


                    if (details.Count > 0)
                    {
                        details.ForEach(item =>
                        {
                            provider.SetUserDefineDetailsDataBinder(useDefineDetailList, item);
                            serPro.SetSerialColumns(serialList, item, 0);
                            //绑定辅助单位选项
                            List<Assistant> listAssistant = new List<Assistant>();
                            if (assistant.TryGetValue(item.PID, out listAssistant))
                            {
                                item.CustomAssistantUnits = listAssistant;
                                item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty, listAssistant);
                            };
                        });
                    }
                    appReult.GridType = UserConfigSetting.Gridtype > 0 ? UserConfigSetting.Gridtype : 3;
                    appReultList.Add(appReult);
                }
                // Stock is requested only after every bill has been mapped, because the request
                // list is built from the details of all collected DTOs.
                var stockDatas = BacthMultGoodsStocksQTYAndVirtualStockQty(appReultList, conn);
                foreach(var item in appReultList)
                {
                    if (item.Details.Count > 0)
                    {
                        item.Details.ForEach(data =>
                        {

                            // This key must match keyID in
                            // BacthMultGoodsStocksQTYAndVirtualStockQty character for character,
                            // including GoodsNumber and UID being joined with no dash, or no stock
                            // row will be found.
                            var key = data.PID + "-" + item.BillType + "-" + item.SID + "-" + data.KID + "-" + data.ItemID + "-" + data.ProduceDate + "-" + data.ValidDate + "-" + data.CargoID + "-" + data.GoodsNumber + data.UID + "-" + data.MUID + "-" + data.GoodsCostPrice;

                            PtypeStockDto stockCalculatesLocation;
                            if (stockDatas.TryGetValue(key, out stockCalculatesLocation))
                            {
                                
                                // On a key match both quantities are first reset to 0 and filled
                                // only when the stored value is non-null; rows with no match keep
                                // their mapped values.
                                data.VirtualstockQty = 0;
                                data.AccountQty = 0;
                                if (stockCalculatesLocation != null)
                                {
                                    data.VirtualstockQty = stockCalculatesLocation.VirtualStockQTY;
                                    data.AccountQty = stockCalculatesLocation.AccountQTY;
                                }
                            }
                        });
                    }
                }

            }
            
            return appReultList;
        }

        /// <summary>
        /// Fills MultAType with the bill's other settlement accounts over the given connection,
        /// then binds user-defined index values onto the DTO through the provider, which LoadBill
        /// later reuses for details.
        /// </summary>
        private void MultipleAccount(RetailBackBill_LoadBillDto appReult, QueryBillUserDefineDataProvider provider, IDbContext conn)
        {
            //查询其它结算方式
            var multiple = new MultipleAccountQueryParams()
            {
                AId = appReult.AID,
                BillnumberId = appReult.BillNumberID,
                BillType = (int)appReult.BillType,
                IfMulAccount = appReult.IfMulAccount ? 1 : 0
            };

            // IfMulAccount is sent as 1 or 0 because the query parameters take an int flag.
            appReult.MultAType = IocManager.Resolve<MultipleAccountAsBillService>().GetAtypeDetails(conn, multiple);
            //查询自定义项
            QueryBillSelectorIndexDto userDefineIndexDto = new QueryBillSelectorIndexDto();
            userDefineIndexDto.BId = appReult.BID;
            userDefineIndexDto.BillNumberId = appReult.BillNumberID;
            userDefineIndexDto.BillType = appReult.BillType;
            userDefineIndexDto.DealBId = appReult.DealBID;
            userDefineIndexDto.DId = appReult.DID;
            userDefineIndexDto.EId = appReult.EID;
            userDefineIndexDto.KId = appReult.KInID;
            provider.UserDefineIndexDataBind<RetailBackBill_LoadBillDto>(userDefineIndexDto, appReult);
        }

        /// <summary>
        /// Builds a single request list for every bill and returns the results keyed by composite
        /// keyID; a null or empty list yields an empty dictionary without a query.
        /// </summary>
        private Dictionary<string, PtypeStockDto> BacthMultGoodsStocksQTYAndVirtualStockQty(List<RetailBackBill_LoadBillDto> dtoList, IDbContext conn)
        {
            if (dtoList == null || dtoList.Count <= 0)
            {
                return new Dictionary<string, PtypeStockDto>();
            }
            var plist = new List<PtypeStockDto>();
            foreach (var dto in dtoList)
            {
                var details = dto.Details;
                if (details == null || details.Count <= 0)
                {
                    return new Dictionary<string, PtypeStockDto>();
                }

                details.ForEach(item =>
                {
                    var ptypeDto = new PtypeStockDto();
                    ptypeDto.__rowIndex = item.ID;
                    // The key combines product, bill type, SID, stock, item, dates, cargo, goods
                    // number, units and cost price, so rows that agree on all of these share one
                    // stock lookup.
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
                    // A row is added only when no earlier row has the same key.
                    if (plist.Where(s => s.keyID == ptypeDto.keyID).Count() == 0)
                    {
                        plist.Add(ptypeDto);
                    }
                });

            }           

            // ToDictionary throws on a repeated keyID; deduplicating the request list above keeps
            // the keys sent unique.
            return appService.BacthMultGoodsStocksQTYAndVirtualStockQty(plist, conn).ToDictionary(key => key.keyID, keydata => keydata);
        }

        /// <summary>
        /// Single-bill stock lookup keyed by detail ID; null DTOs or empty details return an empty
        /// dictionary, and every row is sent with no deduplication.
        /// </summary>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(RetailBackBill_LoadBillDto dto)
        {
            if (dto == null)
            {
                return new Dictionary<int, PtypeStockDto>();
            }
            var details = dto.Details;
            if (details == null || details.Count <= 0)
            {
                return new Dictionary<int, PtypeStockDto>();
            }

            var plist = new List<PtypeStockDto>();
            details.ForEach(item =>
            {
                var ptypeDto = new PtypeStockDto();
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

            // ToDictionary throws if two detail rows share the same ID, since __rowIndex is the
            // key.
            return appService.MultGoodsStocksQTYAndVirtualStockQty(plist, false).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }

        /// <summary>
        /// The order matters: CaculateMultAtype sets TotalInMoney before CaculateMoney reads it to
        /// work out PreferenceMoney.
        /// </summary>
        private void PrepareData(RetailBackBillInput input)
        {
            // Details[0] is read unconditionally, so the input must contain at least one detail
            // row.
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].FullName, input.DealBName, input.EFullName);
            CaculateMultAtype(input);
            DealChecke(input);
            CaculateMoney(input);
            //当客户与供应商不相等时为交易单零售退货单
            DealBIDAndDealBID(input);
            // Runs last, after the money and BID steps, and only changes cargo fields.
            PacketCargoID(input);
        }
        /// <summary>
        /// Acts only when ImportType is 1060; for each detail it takes the first cargo matching
        /// PID, KID, GoodsNumber, ProduceDate and ValidDate, and otherwise falls back to the
        /// default cargo of the row's stock.
        /// </summary>
        private void PacketCargoID(RetailBackBillInput input)
        {
            if(input.ImportType ==null|| input.ImportType != 1060){
                return;
            }
            // The cargo list is loaded once and searched in memory for every detail row.
            var currentStoreOuputAppDto =   appService.GetCargoList();
            foreach (var item in input.Details)
            {
                var currentStoreOuput = currentStoreOuputAppDto.Where(s => s.PID == item.PID
                                                                  && s.KID == item.KID
                                                                  && s.GoodsNumber == item.GoodsNumber
                                                                  && s.ProduceDate == item.ProduceDate
                                                                  && s.ValidDate == item.ValidDate).FirstOrDefault();
                if (currentStoreOuput != null)
                {
                    item.CargoID = currentStoreOuput.CargoID;
                    item.CargofullName = currentStoreOuput.CargoFullName;
                }
                else
                {
                    // KID goes through Convert.ToInt32, so each row taking this fallback needs a
                    // stock id that converts to an int.
                    var stockCargoDto = appService.GetStockAndDefaultCargo(Convert.ToInt32(item.KID));
                    item.CargoID = stockCargoDto.CargoID;
                    item.CargofullName = stockCargoDto.CargoFullName;
                }
            }
        }

        /// <summary>
        /// With third-party pay off, BID is forced to equal DealBID; with it on, the two may
        /// differ.
        /// </summary>
        private void DealBIDAndDealBID(RetailBackBillInput input)
        {
            if (!UserConfigSetting.UsedThirdPartyPay && input.BID != input.DealBID)
            {
                input.BID = input.DealBID;
            }
        }

        /// <summary>
        /// A non-empty comment is kept; an empty one is generated only when AutoCreateResume is on,
        /// otherwise empty. Example: dealbname "A", fullname "B", efullname "C" gives
        /// "【A】零售退货【B】等：C".
        /// </summary>
        private string AutoCreateComment(string comment, string fullname, string dealbname, string efullname)
        {
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("【{0}】零售退货【{1}】等：{2}", dealbname, fullname,efullname);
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
        /// When a settlement account list exists or AID is non-zero, ConvertAtype converts the
        /// accounts and returns their total through the ref argument; otherwise NTotalInMoney alone
        /// is converted. Null CID, Rate or NTotalInMoney are treated as 0.
        /// </summary>
        private void CaculateMultAtype(RetailBackBillInput input)
        {
            if (input.MultAType != null || input.AID != 0)
            {
                decimal totalInMoney = 0;
                input.MultAType = PublicAppCaculator.ConvertAtype(input.MultAType, input.CID ?? 0, input.Rate ?? 0, ref totalInMoney);
                input.TotalInMoney = totalInMoney;
            }
            else
            {
                input.TotalInMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NTotalInMoney ?? 0, input.Rate ?? 0, new string[] { "0" });
            }
        }

        /// <summary>
        /// Runs only when a maker name is given; Maker and MakerName are then both overwritten with
        /// what the lookup returns, or 0 and empty if it leaves the ref values unchanged.
        /// </summary>
        private void DealChecke(RetailBackBillInput input)
        {
            //赋艞审核人
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int Makerid = 0;
                string MakerName = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref Makerid, ref MakerName);
                input.Maker = Makerid;
                input.MakerName = MakerName;
            }
        }

        /// <summary>
        /// Header totals are reset to zero before summing, so running PrepareData again on the same
        /// input does not double count.
        /// </summary>
        private void CaculateMoney(RetailBackBillInput input)
        {
            input.TotalQty = 0;
            input.TotalMoney = 0;
            input.NTotalMoney = 0;
            input.DiscountMoney = 0;
            input.NDiscountMoney = 0;
            input.ServiceDiscountMoney = 0;
            input.NServiceDiscountMoney = 0;
            input.TaxMoney = 0;
            input.NTaxMoney = 0;

            // Each row's amounts are rounded with ToQty or ToTotal before they are added, so
            // header totals equal the sum of the rounded row values.
            foreach (var detailsInput in input.Details)
            {
                if (detailsInput.Qty != null)
                    detailsInput.Qty = Convert.ToDecimal(detailsInput.Qty).ToQty();

                if (detailsInput.TaxTotal != null)
                {
                    detailsInput.TaxTotal = Convert.ToDecimal(detailsInput.TaxTotal).ToTotal();
                }
                if (detailsInput.NTaxTotal != null)
                {
                    detailsInput.NTaxTotal = Convert.ToDecimal(detailsInput.NTaxTotal).ToTotal();
                }

                input.TotalQty += detailsInput.Qty != null ? Convert.ToDecimal(detailsInput.Qty) : 0;
                input.TotalMoney += detailsInput.TaxTotal != null ? Convert.ToDecimal(detailsInput.TaxTotal) : 0;
                input.NTotalMoney += detailsInput.NTaxTotal != null ? Convert.ToDecimal(detailsInput.NTaxTotal) : 0;

                if (detailsInput.DiscountTotal != null)
                {
                    detailsInput.DiscountTotal = Convert.ToDecimal(detailsInput.DiscountTotal).ToTotal();
                }
                if (detailsInput.NDiscountTotal != null)
                {
                    detailsInput.NDiscountTotal = Convert.ToDecimal(detailsInput.NDiscountTotal).ToTotal();
                }
                if (detailsInput.TaxMoney != null)
                {
                    detailsInput.TaxMoney = Convert.ToDecimal(detailsInput.TaxMoney).ToTotal();
                }
                if (detailsInput.NTaxMoney != null)
                {
                    detailsInput.NTaxMoney = Convert.ToDecimal(detailsInput.NTaxMoney).ToTotal();
                }

                // Discounts on service rows go to the service discount totals and all other rows
                // to the ordinary discount totals; tax is summed for every row.
                if (detailsInput.IsService)
                {
                    input.ServiceDiscountMoney += detailsInput.DiscountTotal != null ? Convert.ToDecimal(detailsInput.DiscountTotal) : 0;
                    input.NServiceDiscountMoney += detailsInput.NDiscountTotal != null ? Convert.ToDecimal(detailsInput.NDiscountTotal) : 0;
                }
                else
                {
                    input.DiscountMoney += detailsInput.DiscountTotal != null ? Convert.ToDecimal(detailsInput.DiscountTotal) : 0;
                    input.NDiscountMoney += detailsInput.NDiscountTotal != null ? Convert.ToDecimal(detailsInput.NDiscountTotal) : 0;
                }

                input.TaxMoney += detailsInput.TaxMoney != null ? Convert.ToDecimal(detailsInput.TaxMoney) : 0;
                input.NTaxMoney += detailsInput.NTaxMoney != null ? Convert.ToDecimal(detailsInput.NTaxMoney) : 0;
            }

            // If foreign total minus received minus preference is zero (100 - 90 - 10), preference
            // is taken as TotalMoney - TotalInMoney so conversion rounding lands there; a null
            // operand makes the test false and NPreferenceMoney is converted instead.
            if ((input.NTotalMoney - input.NTotalInMoney - input.NPreferenceMoney) == 0)
            {
                input.PreferenceMoney = input.TotalMoney - input.TotalInMoney;
            }
            else
            {
                input.PreferenceMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney ?? 0, input.Rate ?? 0, new string[] { "0" });
            }
        }

        #region AuditingInterface
        /// <summary>
        /// Rejects a null input and any bill without a positive BillNumberId, since only saved
        /// bills can be submitted; the rest prepares the input, verifies it with the audit
        /// provider, logs, runs the maker audit and may auto-post.
        /// </summary>
        public BillResultOutput Auditing(RetailBackBillInput input)
        {
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "RetailBackBillInput")
                });
            }
            if (input.BillNumberId == null || input.BillNumberId <= 0)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }

                PrepareData(input);

            // A new mapper configuration is built on every call just for these two
            // input-to-audit-parameter maps.
            AutoMapper.MapperConfiguration mc = new AutoMapper.MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<RetailBackBillInput, AuditingReasonParams>();
                configExpression.CreateMap<RetailBackBillDetailInput, AuditingReasonDetailsParams>();
            });
            var paramPara = mc.CreateMapper().Map<AuditingReasonParams>(input);
            //单据定义
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, paramPara.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, paramPara.UserDefineDetail);

            var result = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(paramPara);
            // On an error result the reply states that the bill was kept as a draft and includes
            // the provider's message.
            if (result.Result(AuditingResult.Error | AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = paramPara.BillNumberId,
                    //草稿
                    State = BillHandleState.Error | BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, result.Msg)
                });
            }
            else
            {
                // The Auditing operation is logged before the maker audit runs.
                RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.Auditing, true);

                var auditManager = IocManager.Resolve<IBillAuditingActionManager>();
                var makerparam = new AuditingWayOfMakerParams()
                {
                    BillNumberID = input.BillNumberId ?? 0,
                    BillType = input.BillType,
                    Maker = input.Maker ?? 0
                };

                // The maker audit runs whatever result.IsSuccess reports; that check only decides
                // whether the audited-pass and auto-pass steps follow.
                var makerAuditResult = auditManager.MakerAudit(makerparam);
                if (result.IsSuccess())
                {
                    //记录单据提交审核日志
                    if (makerAuditResult.IsSuccess() && makerAuditResult.IfAudit == IfAuditStatus.AuditedPass)
                    {
                        RecordBillOperationLog(input.BillNumberId ?? 0, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.AuditedPass, true);
                        #region 判定审核后直接过账
                        // Auto-posting happens only for non-draft bills with the limit setting on;
                        // Pass's reply is returned with its audit status and bill id overwritten,
                        // and the AutoPass log is written only when posting succeeded.
                        if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                        {
                            var act = Pass(input);
                            if (act.Result.Type == MsgType.WithOk)
                            {
                                RecordBillOperationLog(input.BillNumberId ?? act.Result.BillNumberid, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.AutoPass, false);
                            }
                            act.Result.AuditStatu = IfAuditStatus.AuditedPass;
                            act.Result.BillNumberid = input.BillNumberId ?? 0;
                            return act;
                        }
                        #endregion
                    }
                }
                // Picks the tail of the message: "no audit needed", "submitted for audit" for
                // drafts or any failed or unpassed step, and "audit completed" only when
                // everything passed.
                string audMsg = result.Result(AuditingResult.Error) ? "\n 单据无需审核！" : ((input.Draft || !result.IsSuccess() || !makerAuditResult.IsSuccess() || makerAuditResult.IfAudit != IfAuditStatus.AuditedPass) ? "\n 单据已经提交审核！" : "\n 单据审核完成！");
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = paramPara.BillNumberId,
                    State = BillHandleState.Success,
                    Type = MsgType.WithOk,
                    MetaData = result.Msg,
                    Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + audMsg,
                });
            }
        }
        #endregion
    }
}
