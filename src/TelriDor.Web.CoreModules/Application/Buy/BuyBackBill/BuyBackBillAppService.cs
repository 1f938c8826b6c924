/*
 * Saves, posts, audits, reverses and loads one kind of bill, and builds bills for batch printing.
 * Save, Pass and Auditing each run PrepareData on the incoming input first. That step normalizes
 * amounts, rebuilds totals and settlement fields, and aligns the unit IDs before the input is
 * mapped to a domain entity and handed to the domain service. LoadBill and BacthPrintBill map the
 * domain output back to the page model. They then add receivable and payable balances,
 * user-defined header and detail data, serial columns, assistant units and stock quantities.
 * Auditing can call Pass on the same input object, so PrepareData may run twice on it and has to
 * recompute its values rather than add to them.
 */
namespace TelriDor.Web.CoreModules.Application.Buy.BuyBackBill
{
    using AutoMapper;
    using Galbenia.Dependency;
    using TelriDor.DbConnection;
    using TelriDor.Repository;
    using TelriDor.Web.BillPublicService;
    using TelriDor.Web.BillPublicService.AppServices;
    using TelriDor.Web.BillPublicService.Auditing;
    using TelriDor.Web.BillPublicService.Common;
    using TelriDor.Web.BillPublicService.Common.Dto;
    using TelriDor.Web.BillPublicService.MultipleAccount;
    using TelriDor.Web.BillPublicService.Serial;
    using TelriDor.Web.BillPublicService.UserDefine;
    using TelriDor.Web.CommonModules.PageParam.Selectors;
    using TelriDor.Web.CommonModules.Selectors.Forms;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.Billings.Exceptions;
    using TelriDor.Web.Core.Billings.Validation;
    using TelriDor.Web.CoreModules.Application.Application.Buy.BuyBackBill;
    using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;
    using TelriDor.Web.CoreModules.Application.Buy.BuyBackBill.Dtos;
    using TelriDor.Web.CoreModules.Application.Common.Caculator;
    using TelriDor.Web.CoreModules.Core.Buy.BuyBackBill.Domain;
    using TelriDor.Web.FrameWorks;
    using TelriDor.Web.Logger.BillOperationLog;
    using TelriDor.Web.Models;
    using TelriDor.Web.Models.Auditing;
    using TelriDor.Web.Models.Bill;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    [Castle.Core.Interceptor(typeof(TelriDor.Web.FrameWorks.Runtime.Validation.Method.ParameterValidationInterceptor))]
    public class BuyBackBillAppService : BillBaseAppService, IBuyBackBillAppService, ITransientDependency
    {
        /// <summary>
        /// Supplies the per-product assistant units that the load methods attach to detail lines,
        /// and converts each line's quantity into those units.
        /// </summary>
        private PTypeAsBillAppService ptypeAsBillApp;

        public IBuyBackBillDomainService BuyBackBillDomainService { get; }

        /// <summary>
        /// Mapper taken from the configuration and used for input-to-entity and entity-to-output
        /// mapping. Pass uses _mapper only for the reverse step, from a loaded output back to an
        /// input.
        /// </summary>
        private readonly Galbenia.AutoMappers.ICreateMapper mapper;

        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// Used only by Auditing, to copy user-defined header and detail bindings onto the audit
        /// reason parameters.
        /// </summary>
        protected BillAppUtils billAppUtils;

        protected BuyBackBillAllModifyProvider _buyBackBillAllModifyProvider;

        protected Galbenia.AutoMappers.IGalbeniaObjectMapper _mapper;

        /// <summary>
        /// Every collaborator except the all-modify provider is resolved from the container or
        /// built here once. They are then reused by every call on this instance.
        /// </summary>
        public BuyBackBillAppService(IBillAppConfiguration billAppConfig, BuyBackBillAllModifyProvider buyBackBillAllModifyProvider) : base(billAppConfig)
        {
            this.BuyBackBillDomainService = base.IocManager.Resolve<IBuyBackBillDomainService>();
            this.PublicAppCaculator = base.IocManager.Resolve<IPublicAppCaculator>();
            this.ptypeAsBillApp = base.IocManager.Resolve<PTypeAsBillAppService>();
            this.mapper = this.Configuration.Maper;
            this.billAppUtils = new BillAppUtils(this.Logger, this.defineManager, this.Configuration.DBFactory, this.session);
            this._buyBackBillAllModifyProvider = buyBackBillAllModifyProvider;
            this._mapper = IocInstance.Resolve<Galbenia.AutoMappers.IGalbeniaObjectMapper>();
        }

        /// <summary>
        /// Returns early with the validation result when the input is invalid. Otherwise the order
        /// matters: value handling, then PrepareData, then the unit-ID check, then mapping and the
        /// domain save. A null domain result and any non-bill exception both become failed results,
        /// so callers always receive an output object.
        /// </summary>
        public BillResultOutput Save(BuyBackBillInput input)
        {
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                if (this.ValueHandler != null)
                {
                    this.ValueHandler.HandleObject(input);
                }

                this.PrepareData(input);

                BtypeWithBillServiceConfiguration config = new BtypeWithBillServiceConfiguration(UserConfigSetting.UsedThirdPartyPay);
                BtypeWithBillService btypeService = new BtypeWithBillService();
                btypeService.Initialize(config);

                // Runs after PrepareData. When third-party pay is off, DealBIDAndDealBID has
                // already copied DealBID into BID, so this check sees equal IDs. A null ID is
                // passed as 0.
                ResultInfo checkRlt = btypeService.CheckBIDEqDealBID(input.DealBID ?? 0, input.BID ?? 0);
                if (!checkRlt.IsSuccess())
                {
                    return BillResultOutput.Failed(checkRlt.Msg);
                }

                BuyBackBillEntity dto = this.mapper.Map<BuyBackBillEntity>(input);

                BillHandleResult result = this.BuyBackBillDomainService.Save(dto);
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
            catch (Exception ee)
            {
                // Logger.Error returns an error ID. When the ID is non-empty it is added to the
                // user message so the log entry can be found; otherwise only the base message is
                // shown.
                var error = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ee);
                return BillResultOutput.Exception("单据保存失败！"+ (!string.IsNullOrEmpty(error) ? "异常ID：" + error : string.Empty));
            }
        }

        /// <summary>
        /// Builds the full page model for one stored bill. It also rebuilds the all-modify input in
        /// Pass and backs LoadAllModifyBill.
        /// </summary>
        public BuyBackBillOutput LoadBill(long billNumberID)
        {
            BuyBackBillOutputEntity entity = this.BuyBackBillDomainService.LoadBill(billNumberID);
            BuyBackBillOutput appReult = this.mapper.Map<BuyBackBillOutput>(entity);
            // Balances are looked up from the bill's BID, SID and CID together with the configured
            // bill type, then copied field by field onto the output.
            var calMoneyResult = appService.GetBtypeArapInfo(appReult.BID, appReult.SID, appReult.CID, Configuration.BillType);
            appReult.ARTotal = calMoneyResult.ARTotal;
            appReult.APTotal = calMoneyResult.APTotal;
            appReult.PreARTotal = calMoneyResult.PreARTotal;
            appReult.PreAPTotal = calMoneyResult.PreAPTotal;
            appReult.AparBalance = calMoneyResult.AparBalance;
            BuyBackBillOutput buyreturn = appReult;
            // Reverses OtherPrepare's mapping. A stored 9999 means no alert day and is shown as
            // null, and negative values are also shown as null. For example, a bill saved with a
            // null AlertDay is stored as 9999 and loads with AlertDay null again.
            buyreturn.AlertDay = buyreturn.AlertDay == 9999 || buyreturn.AlertDay < 0 ? null : buyreturn.AlertDay;
            List<BuyBackBillDetailOutput> details = appReult.Details;

            QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();
            // MultipleAccount needs a database context, so one is opened just for that call and
            // disposed before the detail lookups, which open their own.
            using (var conn = IocManager.Resolve<IDbContextFactory>().Create())
            {
                MultipleAccount(appReult, provider, conn);
            }

            QueryBillUserDefineDetailsDto detailquery = new QueryBillUserDefineDetailsDto();
            detailquery.BillNumberId = appReult.BillNumberID;
            detailquery.BillType = appReult.BillType;
            var getDetails = provider.GetDetailsData(detailquery);
            SerialProvider serPro = new SerialProvider();
            IList<TelriDor.Web.Models.Serial.SerialDto> serialList = serPro.GetSerialColumns(new SerialProvider_InParams() { BillNumberId = appReult.BillNumberID.ToString(), billtype = appReult.BillType });
            // Stock and assistant lookups run only when there are detail lines. With none, the
            // output keeps its header enrichment and skips these queries.
            if (details.Count > 0)
            {
                var stockData = MultGoodsStocksQTYAndVirtualStockQty(appReult);
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(billNumberID, (int)BillType.BUYBACK_VCHTYPE);
                details.ForEach(item =>
                {
                    provider.SetUserDefineDetailsDataBinder(getDetails, item);
                    serPro.SetSerialColumns(serialList, item, 0);
                    List<Assistant> resultAssistant = new List<Assistant>();
                    // Assistant units are keyed by product ID, so every line for the same product
                    // gets the same unit list. The quantity is converted with a null Qty treated
                    // as 0.
                    if (assistant.TryGetValue(item.PID, out resultAssistant))
                    {
                        item.CustomAssistantUnits = resultAssistant;
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty ?? 0, resultAssistant);
                    }
                    PtypeStockDto getClickData;
                    // Stock rows are keyed by detail ID, as built in
                    // MultGoodsStocksQTYAndVirtualStockQty. A line with no matching row keeps its
                    // mapped stock values.
                    if (stockData.TryGetValue(item.ID, out getClickData))
                    {
                        item.VirtualstockQty = getClickData.VirtualStockQTY;
                        item.AccountQty = getClickData.AccountQTY;
                    }
                });
            }
            // A non-positive grid type setting falls back to grid type 3.
            appReult.GridType = UserConfigSetting.Gridtype > 0 ? UserConfigSetting.Gridtype : 3;
            BuyBackBillOutput result = appReult;
            return result;
        }
        /// <summary>
        /// Shares one database context across every bill in the batch. Assistant units and stock
        /// quantities are each fetched in a single query for the whole batch, not once per bill.
        /// </summary>
        public List<BuyBackBillOutput> BacthPrintBill(BillNumberIdDto billNumberIDList)
        {
            List<BuyBackBillOutput> details = new List<BuyBackBillOutput>();
            using (var conn = IocManager.Resolve<IDbContextFactory>().Create())
            {
                // The ID list is joined into one comma-separated string, for example [12, 15]
                // becomes "12,15", so a single assistant-unit query covers every bill.
                string billNumberIDstr = string.Join(",", billNumberIDList.BillNumerId);
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(billNumberIDstr, (int)BillType.BUYBACK_VCHTYPE, conn);
                for (int i = 0; i < billNumberIDList.BillNumerId.Count; i++)
                {
                    var billNumberID = billNumberIDList.BillNumerId[i];
                    BuyBackBillOutputEntity entity = this.BuyBackBillDomainService.BacthPrintBill(billNumberID, conn);
                    BuyBackBillOutput appReult = this.mapper.Map<BuyBackBillOutput>(entity);
                    var calMoneyResult = appService.GetBtypeArapInfo(appReult.BID, appReult.SID, appReult.CID, Configuration.BillType);
                    appReult.ARTotal = calMoneyResult.ARTotal;
                    appReult.APTotal = calMoneyResult.APTotal;
                    appReult.PreARTotal = calMoneyResult.PreARTotal;
                    appReult.PreAPTotal = calMoneyResult.PreAPTotal;
                    appReult.AparBalance = calMoneyResult.AparBalance;
                    BuyBackBillOutput BuyOutput = appReult;

                    BuyOutput.AlertDay = BuyOutput.AlertDay == 9999 || BuyOutput.AlertDay < 0 ? null : BuyOutput.AlertDay;
                    List<BuyBackBillDetailOutput> details1 = appReult.Details;

                    QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();
                    MultipleAccount(appReult, provider, conn);

                    //获取明细自定义项
                    QueryBillUserDefineDetailsDto detailquery = new QueryBillUserDefineDetailsDto();
                    detailquery.BillNumberId = appReult.BillNumberID;
                    detailquery.BillType = appReult.BillType;
                    var getDetails = provider.GetDetailsDataList(detailquery, conn);
                    SerialProvider serPro = new SerialProvider();
                    IList<TelriDor.Web.Models.Serial.SerialDto> serialList = serPro.GetSerialColumns(new SerialProvider_InParams() { BillNumberId = appReult.BillNumberID.ToString(), billtype = appReult.BillType });
                    if (details1.Count > 0)
                    {
                        details1.ForEach(item =>
                        {
                            provider.SetUserDefineDetailsDataBinder(getDetails, item);
                            serPro.SetSerialColumns(serialList, item, 0);
                            List<Assistant> resultAssistant = new List<Assistant>();
                            if (assistant.TryGetValue(item.PID, out resultAssistant))
                            {
                                item.CustomAssistantUnits = resultAssistant;
                                item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty ?? 0, resultAssistant);
                            }
                        });
                    }
                    appReult.GridType = UserConfigSetting.Gridtype > 0 ? UserConfigSetting.Gridtype : 3;
                    details.Add(appReult);
                }
                // Stock is read after all bills are built, because the lookup needs every bill's
                // detail lines. The results come back keyed by a composite string rather than by
                // detail ID.
                var stockDatas = BacthMultGoodsStocksQTYAndVirtualStockQty(details,conn);

                foreach (var item in details)
                {
                    if (item.Details.Count > 0)
                    {
                        item.Details.ForEach(data =>
                        {
                            PtypeStockDto getClickData;
                            // This key must match keyID as built in
                            // BacthMultGoodsStocksQTYAndVirtualStockQty, part for part. There is
                            // no separator between GoodsNumber and UID in either place, so any
                            // change has to be made in both.
                            string keyStr = data.PID + "-" + item.BillType + "-" +item.SID+ "-" + data.KID + "-" + data.ItemID + "-" + data.ProduceDate + "-" + data.ValidDate + "-" + data.CargoID + "-" + data.GoodsNumber + data.UID + "-" + data.MUID + "-" + data.GoodsCostPrice;
                            if (stockDatas.TryGetValue(keyStr, out getClickData))
                            {
                                // A matched key first resets both quantities to 0, so a null stock
                                // entry shows zero. A line whose key is absent keeps its mapped
                                // values.
                                data.VirtualstockQty = 0;
                                data.AccountQty = 0;
                                if (getClickData != null)
                                {
                                    data.VirtualstockQty = getClickData.VirtualStockQTY;
                                    data.AccountQty = getClickData.AccountQTY;
                                }
                            }
                        });
                    }
                }
            }
            
            return details;
        }

        /// <summary>
        /// Fills two things on the output from the same query context: the multi-account detail
        /// list, with the boolean IfMulAccount passed as 1 or 0, and the user-defined header
        /// fields. The header fields are looked up by the bill's unit, employee, department and
        /// outgoing store IDs.
        /// </summary>
        private void MultipleAccount(BuyBackBillOutput appReult, QueryBillUserDefineDataProvider provider, IDbContext conn)
        {
            MultipleAccountQueryParams args = new MultipleAccountQueryParams() { AId = appReult.AID, BillnumberId = appReult.BillNumberID, BillType = (int)appReult.BillType, IfMulAccount = appReult.IfMulAccount ? 1 : 0 };
            appReult.MultAType = IocManager.Resolve<MultipleAccountAsBillService>().GetAtypeDetails(conn, args);

            QueryBillSelectorIndexDto indexQueryDto = new QueryBillSelectorIndexDto();
            indexQueryDto.BId = appReult.BID;
            indexQueryDto.BillNumberId = appReult.BillNumberID;
            indexQueryDto.BillType = appReult.BillType;
            indexQueryDto.DealBId = appReult.DealBID;
            indexQueryDto.DId = appReult.DID;
            indexQueryDto.EId = appReult.EID;
            indexQueryDto.KId = appReult.KOutID;
            provider.UserDefineIndexDataBind(indexQueryDto, appReult);
        }

        /// <summary>
        /// Collects stock query rows for every detail line in the batch and returns the service
        /// results keyed by keyID. An empty or null list returns an empty dictionary. A bill with
        /// no details also returns an empty dictionary, and this ends the scan of later bills too.
        /// </summary>
        private Dictionary<string, PtypeStockDto> BacthMultGoodsStocksQTYAndVirtualStockQty(List<BuyBackBillOutput> dtoList,IDbContext conn)
        {
            if (dtoList == null || !(dtoList.Count > 0))
                return new Dictionary<string, PtypeStockDto>();
            List<PtypeStockDto> plist = new List<PtypeStockDto>();
            foreach (var dto in dtoList)
            {
                List<BuyBackBillDetailOutput> getDetails = dto.Details;
                if (getDetails == null || !(getDetails.Count > 0))
                    return new Dictionary<string, PtypeStockDto>();
                getDetails.ForEach(item =>
                {
                    PtypeStockDto ptypeDto = new PtypeStockDto();
                    ptypeDto.__rowIndex = item.ID;
                    ptypeDto.keyID = item.PID + "-" + dto.BillType + "-" +dto.SID+ "-" + item.KID + "-" + item.ItemID + "-" + item.ProduceDate + "-" + item.ValidDate + "-" + item.CargoID + "-" + item.GoodsNumber + item.UID + "-" + item.MUID + "-" + item.GoodsCostPrice;
                    ptypeDto.PID = item.PID;
                    ptypeDto.BillType = dto.BillType;
                    ptypeDto.SID = dto.SID;
                    ptypeDto.KID = item.KID;
                    ptypeDto.ItemID = item.ItemID;
                    ptypeDto.ProduceDate = item.ProduceDate;
                    ptypeDto.ValidDate = item.ValidDate;
                    ptypeDto.CargoID = item.CargoID;
                    ptypeDto.GoodsNumber = item.GoodsNumber;
                    ptypeDto.BaseUnitID = item.UID ?? 0;
                    ptypeDto.MUID = item.MUID ?? 0;
                    ptypeDto.GoodsCostPrice = item.GoodsCostPrice;
                    // Rows with an existing keyID are skipped, so identical lines across bills are
                    // queried once. This also keeps ToDictionary from throwing on duplicate keys.
                    if (plist.Where(s => s.keyID == ptypeDto.keyID).Count() == 0)
                    {
                        plist.Add(ptypeDto);
                    }
                });
            }
            return appService.BacthMultGoodsStocksQTYAndVirtualStockQty(plist, conn).ToDictionary(key => key.keyID, keydata => keydata);
        }
        /// <summary>
        /// Builds one stock query row per detail line of a single bill, keyed by the line ID
        /// through __rowIndex. A null bill or an empty detail list returns an empty dictionary
        /// without querying.
        /// </summary>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(BuyBackBillOutput dto)
        {
            if (dto == null)
                return new Dictionary<int, PtypeStockDto>();
            List<BuyBackBillDetailOutput> getDetails = dto.Details;
            if (getDetails == null || !(getDetails.Count > 0))
                return new Dictionary<int, PtypeStockDto>();
            List<PtypeStockDto> plist = new List<PtypeStockDto>();
            getDetails.ForEach(item =>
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
                ptypeDto.BaseUnitID = item.UID ?? 0;
                ptypeDto.MUID = item.MUID ?? 0;
                ptypeDto.GoodsCostPrice = item.GoodsCostPrice;
                plist.Add(ptypeDto);
            });
            // ToDictionary throws if two returned rows share the same __rowIndex. Each row carries
            // its line's ID.
            return appService.MultGoodsStocksQTYAndVirtualStockQty(plist, false).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }

        /// <summary>
        /// Has the same guard, value handling, PrepareData and error handling as Save, except that
        /// all-modify posting is branched off after preparation.
        /// </summary>
        public BillResultOutput Pass(BuyBackBillInput input)
        {
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                if (this.ValueHandler != null)
                {
                    this.ValueHandler.HandleObject(input);
                }

                this.PrepareData(input);
                if (input.IsAllModify)
                {
                    // For an all-modify post, the stored bill is reloaded and mapped back into an
                    // input. The provider then gets both the new input and the stored state
                    // through AllModifyInput.
                    BuyBackBillOutput allObj = LoadBill(input.BillNumberID);
                    var allInput = _mapper.Map<BuyBackBillInput>(allObj);
                    input.AllModifyInput =  allInput;
                    return _buyBackBillAllModifyProvider.AllModify(input);
                }
                else
                {
                    BuyBackBillEntity dto = this.mapper.Map<BuyBackBillEntity>(input);
                    BillHandleResult result = this.BuyBackBillDomainService.Pass(dto);

                    if (result != null)
                    {
                        return new BillResultOutput(result);
                    }
                    else
                    {
                        this.Logger.Error("单据过账失败，billcode：" + input.BillCode);
                        return BillResultOutput.Failed("单据过账失败！" );
                    }
                }
            }
            catch (BillHandleResultException ex)
            {
                this.Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ee)
            {
                var error = this.Logger.Error("单据过账异常，billcode：" + input.BillCode, ee);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(error) ? "异常ID：" + error : string.Empty));
            }
        }

        /// <summary>
        /// Builds a new red-word handler on each call and passes the skipconfirm flag through
        /// unchanged.
        /// </summary>
        public BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false)
        {
            BillAuditRedWord redWordImplement = new BillAuditRedWord();

            return redWordImplement.RedWord(redWordParamsInput, skipconfirm);
        }

        /// <summary>
        /// The order of steps matters. CaculateMultAtype sets TotalInMoney, DealChecke resolves the
        /// maker, CaculateMoney rebuilds the totals, OtherPrepare fills the AlertDay default, and
        /// finally BID is aligned to DealBID. Details[0] is read for the comment, so an input with
        /// no detail lines throws here.
        /// </summary>
        private void PrepareData(BuyBackBillInput input)
        {
            input.Comment = this.AutoCreateComment(input.Comment, input.Details[0].FullName, input.DealBName, input.EFullName);
            this.CaculateMultAtype(input);
            this.DealChecke(input);
            this.CaculateMoney(input);
            this.OtherPrepare(input);
            this.DealBIDAndDealBID(input);
        }

        private void DealBIDAndDealBID(BuyBackBillInput input)
        {
            // With third-party pay off, the settlement unit is forced to equal the dealing unit.
            // For example, BID 7 and DealBID 3 leave BID as 3.
            if(!UserConfigSetting.UsedThirdPartyPay&&input.BID!=input.DealBID)
            {
                input.BID = input.DealBID;
            }
        }

        /// <summary>
        /// A non-empty comment is kept, which makes a second PrepareData pass leave it as it is. An
        /// empty comment becomes a generated summary when the auto-resume setting is on. It is
        /// built from the first line's full name, the dealing unit name and the employee name.
        /// Otherwise the result is an empty string, so a null comment comes back empty.
        /// </summary>
        private string AutoCreateComment(string comment, string fullname, string dealbname, string efullname)
        {
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("采购退货【{0}】等给【{1}】：{2}", fullname, dealbname, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }

            return string.Empty;
        }

        private void DealChecke(BuyBackBillInput input)
        {
            // Only a non-empty maker name is resolved. The calculator fills both the ID and the
            // canonical name through ref, and both replace the input's values.
            if(!string.IsNullOrEmpty(input.MakerName))
            {
                int makeId = 0;
                string makename = string.Empty;
                this.PublicAppCaculator.FetchCheckeId(input.MakerName, ref makeId,ref makename);
                input.Maker = makeId;
                input.MakerName = makename;
            }
        }

        private void CaculateMultAtype(BuyBackBillInput input)
        {
            // With a multi-account list or a non-zero account ID, TotalInMoney is the amount that
            // ConvertAtype sums through its ref parameter. Otherwise it is NTotalInMoney converted
            // with the bill's currency and rate, with nulls treated as 0.
            if (input.MultAType != null || input.AID != 0)
            {
                decimal additionAmount = 0;
                input.MultAType = this.PublicAppCaculator.ConvertAtype(input.MultAType, input.CID ?? 0, input.Rate ?? 0, ref additionAmount);
                input.TotalInMoney = additionAmount;
            }
            else
            {
                input.TotalInMoney = this.PublicAppCaculator.Currency(input.CID ?? 0, input.NTotalInMoney ?? 0, input.Rate ?? 0, "0");
            }
        }

        /// <summary>
        /// Rebuilds bill totals from the detail lines. Every total is reset to 0 before the loop,
        /// so running PrepareData twice (Auditing then Pass) gives the same totals instead of
        /// doubling them. Non-service lines feed DiscountMoney, and service lines feed
        /// ServiceDiscountMoney.
        /// </summary>
        private void CaculateMoney(BuyBackBillInput input)
        {
            input.PreferenceMoney = this.PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney ?? 0, input.Rate ?? 0, "0");
            //期初数据
            if (input.IsIni)
            {
                // For opening-balance bills, the header completed amount is normalized first. It
                // is then converted to local currency and kept in the Ini fields that settlement
                // is judged against.
                if (input.NCompleteTotal != null)
                {
                    input.NCompleteTotal = Convert.ToDecimal(input.NCompleteTotal).ToTotal();
                }

                input.IniCompleteTotal = this.PublicAppCaculator.Currency(input.CID ?? 0, input.NCompleteTotal ?? 0, input.Rate ?? 0, "0");
                input.IniNCompleteTotal = input.NCompleteTotal;
            }

            input.TotalQty = 0;
            input.TotalMoney = 0;
            input.NTotalMoney = 0;
            input.ServiceDiscountMoney = 0;
            input.NServiceDiscountMoney = 0;
            input.DiscountMoney = 0;
            input.NDiscountMoney = 0;
            input.TaxMoney = 0;
            input.NTaxMoney = 0;
            decimal? settleStyleCheck = 0;
            foreach (var detail in input.Details)
            {
                if (detail.Qty != null)
                {
                    detail.Qty = Convert.ToDecimal(detail.Qty).ToQty();
                }

                if (detail.TaxTotal != null)
                {
                    detail.TaxTotal = Convert.ToDecimal(detail.TaxTotal).ToTotal();
                }

                if (detail.NTaxTotal != null)
                {
                    detail.NTaxTotal = Convert.ToDecimal(detail.NTaxTotal).ToTotal();
                }

                input.TotalQty = input.TotalQty + (detail.Qty == null ? 0 : Convert.ToDecimal(detail.Qty));
                input.TotalMoney = input.TotalMoney + (detail.TaxTotal == null ? 0 : Convert.ToDecimal(detail.TaxTotal));
                input.NTotalMoney = input.NTotalMoney + (detail.NTaxTotal == null ? 0 : Convert.ToDecimal(detail.NTaxTotal));

                if (input.IsIni)
                {
                    if (detail.CompleteQTY != null)
                    {
                        detail.CompleteQTY = Convert.ToDecimal(detail.CompleteQTY).ToQty();
                    }

                    if (detail.NMPrice != null)
                    {
                        detail.NMPrice = Convert.ToDecimal(detail.NMPrice).ToPrice();
                    }

                    detail.IniCompleteQTY = detail.CompleteQTY;
                    // The line's completed amount is quantity times price. If either value is
                    // null, the product is null and the currency conversion below receives 0.
                    detail.IniNCompleteTotal = detail.CompleteQTY * detail.NMPrice;
                    detail.IniCompleteTotal = this.PublicAppCaculator.Currency(input.CID ?? 0, detail.IniNCompleteTotal ?? 0, input.Rate ?? 0, "0");
                    // The foreign completed amount is written to NCompleteTotal and the converted
                    // one to CompleteTotal on the line.
                    detail.NCompleteTotal = detail.IniNCompleteTotal ?? 0;
                    detail.CompleteTotal = detail.IniCompleteTotal;
                    // Sums completed quantities. A null CompleteQTY counts as zero.
                    settleStyleCheck = settleStyleCheck + (detail.CompleteQTY ?? 0);
                }

                if (detail.DiscountTotal != null)
                {
                    detail.DiscountTotal = Convert.ToDecimal(detail.DiscountTotal).ToTotal();
                }

                if (detail.NDiscountTotal != null)
                {
                    detail.NDiscountTotal = Convert.ToDecimal(detail.NDiscountTotal).ToTotal();
                }

                if (detail.TaxMoney != null)
                {
                    detail.TaxMoney = Convert.ToDecimal(detail.TaxMoney).ToTotal();
                }

                if (detail.NTaxMoney != null)
                {
                    detail.NTaxMoney = Convert.ToDecimal(detail.NTaxMoney).ToTotal();
                }

                if (detail.IsService)
                {
                    input.ServiceDiscountMoney = input.ServiceDiscountMoney + (detail.DiscountTotal == null ? 0 : Convert.ToDecimal(detail.DiscountTotal));
                    input.NServiceDiscountMoney = input.NServiceDiscountMoney + (detail.NDiscountTotal == null ? 0 : Convert.ToDecimal(detail.NDiscountTotal));
                }
                else
                {
                    input.DiscountMoney = input.DiscountMoney + (detail.DiscountTotal == null ? 0 : Convert.ToDecimal(detail.DiscountTotal));
                    input.NDiscountMoney = input.NDiscountMoney + (detail.NDiscountTotal == null ? 0 : Convert.ToDecimal(detail.NDiscountTotal));
                }

                input.TaxMoney = input.TaxMoney + (detail.TaxMoney == null ? 0 : Convert.ToDecimal(detail.TaxMoney));
                input.NTaxMoney = input.NTaxMoney + (detail.NTaxMoney == null ? 0 : Convert.ToDecimal(detail.NTaxMoney));

            }

            // Settlement style comes from header money and line quantities. No money and no
            // quantity means unsettled. Money only means money settle. Any completed quantity
            // means money-and-quantity settle. For example, NCompleteTotal 50 with NTotalMoney 80
            // gives part-settled, and 80 with 80 gives settled. When the completed money exceeds
            // the total, SettleState is left as it came in.
            if(input.IsIni)
            {
                if (input.NCompleteTotal == 0 && settleStyleCheck == 0)
                {
                   input.SettleStyle =  (int)TelriDor.Web.Models.Finance.BillXSettleStyle.NoSettle; //未结算
                   input.SettleState = (int)TelriDor.Web.Models.Finance.BillXSettleState.NoSettled;
                }
                else if (input.NCompleteTotal != 0 && settleStyleCheck == 0)
                {
                    input.SettleStyle = (int)TelriDor.Web.Models.Finance.BillXSettleStyle.MoneySettle;  //完全结算
                    if (input.NCompleteTotal < input.NTotalMoney && input.NCompleteTotal != null && input.NTotalMoney != null)
                    {
                        input.SettleState = (int)TelriDor.Web.Models.Finance.BillXSettleState.PartSettle;//待结算
                    }
                    else if (input.NCompleteTotal == input.NTotalMoney && input.NCompleteTotal != null && input.NTotalMoney != null)
                    {
                        input.SettleState =(int)TelriDor.Web.Models.Finance.BillXSettleState.Settled;
                    }
                }
                else if (settleStyleCheck > 0)
                {
                    input.SettleStyle = (int)TelriDor.Web.Models.Finance.BillXSettleStyle.MoneyAndQuantitySettle;  //部分结算
                    if (input.NCompleteTotal < input.NTotalMoney && input.NCompleteTotal != null && input.NTotalMoney != null)
                    {
                        input.SettleState = (int)TelriDor.Web.Models.Finance.BillXSettleState.PartSettle;//待结算
                    }
                    else if (input.NCompleteTotal == input.NTotalMoney && input.NCompleteTotal != null && input.NTotalMoney != null)
                    {
                        input.SettleState = (int)TelriDor.Web.Models.Finance.BillXSettleState.Settled;
                    }
                }
            }
        }

        private void OtherPrepare(BuyBackBillInput input)
        {
            // A null alert day is stored as 9999. The load methods turn 9999 back into null.
            input.AlertDay = input.AlertDay == null ? 9999 : input.AlertDay;
        }

   

        /// <summary>
        /// Unlike Save and Pass, this method has no try/catch, so exceptions from PrepareData or
        /// the providers reach the caller. The bill must already be saved, which means a positive
        /// BillNumberID.
        /// </summary>
        public BillResultOutput Auditing(BuyBackBillInput input)
        {
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "BuyBackBillInput")
                });
            }

            if (input.BillNumberID <= 0)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = string.Format("提交审核的单据必须已经保存")
                });
            }

            this.PrepareData(input);

            // A new mapping configuration is built on every call. It maps the input and its detail
            // lines onto the audit reason parameters, including the user-defined data that is
            // bound just below.
            var auditingVerify = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<BuyBackBillInput, AuditingReasonParams>();
                configExpression.CreateMap<BuyBackInputDetail, AuditingReasonDetailsParams>();
            });

            var reason = auditingVerify.CreateMapper().Map<AuditingReasonParams>(input);

            this.billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, reason.UserDefineIndex);
            this.billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, reason.UserDefineDetail);

            var resultVerify = IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(reason);
            // On a verification error, the result says the bill stays a draft and quotes the
            // provider's message. No operation log is written on this path.
            if (resultVerify.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = reason.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, resultVerify.Msg)
                }); ;
            }

            this.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.Auditing, true);

            var auditingProvider = IocManager.Resolve<IBillAuditingActionManager>();

            MakerAuditResult auditOfMaker = auditingProvider.MakerAudit(new AuditingWayOfMakerParams() { BillNumberID = input.BillNumberID, BillType = input.BillType, Maker = input.Maker });
            // Auto-pass needs three things: a successful verification, a successful maker audit
            // that is still in the auditing state, and a non-draft bill with the auto-pass limit
            // on. Pass then runs PrepareData a second time on the same input.
            if (resultVerify.IsSuccess())
            {
                if (auditOfMaker.IsSuccess() && auditOfMaker.IfAudit == IfAuditStatus.Auditing)
                {
                    this.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.AuditedPass, true);
                    if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                    {
                        var result = this.Pass(input);
                        // The AutoPass log is written only when posting succeeds. The pass result
                        // is still returned either way, with the audit status and bill ID stamped
                        // on it.
                        if (result.Result.Type == MsgType.WithOk)
                        {
                            this.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.AutoPass, false);
                        }

                        result.Result.AuditStatu = IfAuditStatus.Auditing;
                        result.Result.BillNumberid = input.BillNumberID;
                        return result;
                    }
                }
            }

            // A verification result of NotSet gets the "no audit needed" suffix. A draft, any
            // failed step, or a maker audit not in the auditing state gets "submitted for audit".
            // Only a fully approved, non-auto-passed bill gets "audit complete".
            var auditMsg = resultVerify.Result(AuditingResult.NotSet) ? "\n 单据无需审核！" : (input.Draft || !resultVerify.IsSuccess() || !auditOfMaker.IsSuccess() || auditOfMaker.IfAudit != IfAuditStatus.Auditing ? "\n 单据已经提交审核！" : "\n 单据审核完成！");

            return new BillResultOutput(new BillHandleResult()
            {
                BillNumberid = reason.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = resultVerify.Msg,
                Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + auditMsg
            });
        }
        /// <summary>
        /// Returns exactly what LoadBill builds for the same ID, with no extra steps for
        /// all-modify.
        /// </summary>
        public BuyBackBillOutput LoadAllModifyBill(long billNumberID)
        {
            var result = this.LoadBill(billNumberID);
            return result;
        }
    }
}
