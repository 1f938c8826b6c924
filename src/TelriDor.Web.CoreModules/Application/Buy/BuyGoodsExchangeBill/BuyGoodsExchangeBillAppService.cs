/*
 * Handles a buy-side goods exchange bill that has in-rows and out-rows: saving it, posting it,
 * loading it for display and submitting it for audit. Save, Pass and Auditing each first run
 * PrepareData. PrepareData rewrites the input in place: comment, account split, maker, rounded row
 * values, signed totals, settlement state, default alert day and BID. Save and Pass then map the
 * input to an entity for the domain service, while Auditing builds audit parameters and may call
 * Pass itself. LoadBill goes the other way, mapping a stored bill to an output and adding
 * user-defined fields, serial columns, custom units and stock quantities to each row.
 */
using Castle.Core;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Buy.BuyGoodsExchangeBill.Dtos;
using TelriDor.Web.CoreModules.Core.Buy.BuyGoodsExchangeBill.Domain;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using System.Collections.Generic;
using System.Linq;
using Galbenia.AutoMappers;
using System;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Core.Buy.BuyGoodsExchangeBill;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill.BuyModules;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Logger.BillOperationLog;
using System.Configuration;
using TelriDor.Web.BillPublicService.UserDefine;
using System.Data.Common;
using TelriDor.Web.Models.Bill;
using TelriDor.Repository;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyGoodsExchangeBill
{
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public partial class BuyGoodsExchangeBillAppService : BillBaseAppService, IBuyGoodsExchangeBillAppService,
        ITransientDependency
    {
        /// <summary>
        /// Domain service that saves, posts and loads the mapped bill; Save and Pass treat a null
        /// reply from it as a failure.
        /// </summary>
        public IBuyGoodsExchangeBillDomainService BuyGoodsExchangeBillDomainService { get; }
        /// <summary>
        /// Does the currency conversion, the account-split conversion and the maker lookup that
        /// PrepareData's steps rely on.
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// Supplies each product's custom assistant units and converts a row quantity into them
        /// while LoadBill fills the rows.
        /// </summary>
        private PTypeAsBillAppService ptypeAsBillApp;

        /// <summary>
        /// Mapper taken from the base configuration; it turns the save input into the save entity
        /// and the loaded entity into the load output.
        /// </summary>
        private readonly ICreateMapper mapper;

        /// <summary>
        /// Built in the constructor from base members; Auditing uses it to copy user-defined header
        /// and detail indices into the audit parameters.
        /// </summary>
        protected BillAppUtils billAppUtils;
        /// <summary>
        /// Resolves collaborators from the container once per instance; billAppUtils is built from
        /// the base class's Logger, defineManager, DBFactory and session, so it is created only
        /// after the base constructor has run.
        /// </summary>
        public BuyGoodsExchangeBillAppService(IBillAppConfiguration billAppConfig) : base(billAppConfig)
        {
            BuyGoodsExchangeBillDomainService = IocManager.Resolve<IBuyGoodsExchangeBillDomainService>();
            PublicAppCaculator = this.IocManager.Resolve<IPublicAppCaculator>();
            ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();
            mapper = this.Configuration.Maper;
            billAppUtils = new BillAppUtils(this.Logger, this.defineManager, Configuration.DBFactory, session);
        }

        /// <summary>
        /// Validates, prepares and saves the bill. Invalid input returns its own result before any
        /// preparation happens. Failures come back as results, not exceptions: a
        /// BillHandleResultException passes its HandleResult through, and any other exception is
        /// logged with its log ID appended to the message when that ID is non-empty.
        /// </summary>
        public BillResultOutput Save(BuyGoodsExchange_SaveBillInput input)
        {
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                // The handler is optional; when it is null this step is skipped and preparation
                // starts from the input as sent.
                ValueHandler?.HandleObject(input);

                //数据准备
                PrepareData(input);
                //连锁单据源头单据和实际进货单位不一致校验
                BtypeWithBillServiceConfiguration btypewithbillcfg = new BtypeWithBillServiceConfiguration(UserConfigSetting.UsedThirdPartyPay);
                BtypeWithBillService service = new BtypeWithBillService();
                service.Initialize(btypewithbillcfg);

                // Null IDs are passed as 0. This check runs after PrepareData, so when
                // UsedThirdPartyPay is off DealBIDAndDealBID has already copied DealBID into BID,
                // and the two IDs compared are the same.
                var iscontinue = service.CheckBIDEqDealBID(input.DealBID ?? 0, input.BID ?? 0);
                if (!iscontinue.IsSuccess())
                {
                    return BillResultOutput.Failed(iscontinue.Msg);
                }
                // Mapping comes after PrepareData, so the entity carries the recomputed totals,
                // settlement state and BID rather than the values the caller sent.
                var saveData = mapper.Map<BuyGoodsExchange_SaveBillEntity>(input);
                var determine = BuyGoodsExchangeBillDomainService.Save(saveData);
                // A null reply from the domain service is logged with the bill code and reported
                // as a plain failure.
                if (determine != null)
                {
                    return new BillResultOutput(determine);
                }
                else
                {
                    this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据保存失败！");
                }
            }
            catch (BillHandleResultException ex)
            {
                // The handled exception already carries a finished result, which is returned
                // unchanged after logging.
                this.Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // The logger returns an exception ID; when it is non-empty it is appended to the
                // message so the user can quote it.
                var exId = this.Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(exId) ? "异常ID：" + exId : string.Empty));
            }
        }

        /// <summary>
        /// Posts the bill with the same validation, preparation and error handling as Save, but
        /// without the BID check. Auditing also calls this after a successful audit, so PrepareData
        /// then runs a second time on the same input. CaculateMoney zeroes the bill totals before
        /// summing, so the rerun recomputes them instead of adding to them.
        /// </summary>
        public BillResultOutput Pass(BuyGoodsExchange_SaveBillInput input)
        {
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            try
            {
                ValueHandler?.HandleObject(input);

                //数据准备
                PrepareData(input);
                // Mapped after preparation, as in Save, so the posted entity carries the
                // recomputed values.
                var passData = mapper.Map<BuyGoodsExchange_SaveBillEntity>(input);
                var determine = BuyGoodsExchangeBillDomainService.Pass(passData);
                if (determine != null)
                {
                    return new BillResultOutput(determine);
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
                var exId = this.Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(exId) ? "异常ID：" + exId : string.Empty));
            }
        }

        /// <summary>
        /// Reads the bill by ID, maps it, and fills in display data. The header's multiple-account
        /// details and user-defined header values are bound inside a database context that is
        /// disposed at the end of the using block. Detail user-defined data, serial columns, custom
        /// units and stock quantities are each fetched once for the whole bill and then applied row
        /// by row.
        /// </summary>
        public BuyGoodsExchange_LoadBillOutput LoadBill(long billNumberID)
        {
            var loadData = BuyGoodsExchangeBillDomainService.LoadBill(billNumberID);
            var determine = mapper.Map<BuyGoodsExchange_LoadBillOutput>(loadData);


            // Reverses OtherPrepare. A stored 9999, the placeholder for an empty alert day,
            // becomes null, and so does any negative value: 9999 → null, -1 → null, 30 stays 30.
            determine.AlertDay = determine.AlertDay == 9999 || determine.AlertDay < 0 ? null : determine.AlertDay;

            //绑定表头自定义项
            QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();

            using (IDbContext dbcontext = IocManager.Resolve<IDbContextFactory>().Create())
            {
                // The boolean IfMulAccount is sent as 1 or 0.
                MultipleAccountQueryParams macp = new MultipleAccountQueryParams
                {
                    AId = determine.AID,
                    BillnumberId = determine.BillNumberID,
                    BillType = (int)determine.BillType,
                    IfMulAccount = determine.IfMulAccount ? 1 : 0
                };
                // The account detail list is read through the open context and replaces MultAType
                // on the output.
                determine.MultAType = IocManager.Resolve<MultipleAccountAsBillService>().GetAtypeDetails(dbcontext, macp);


                // The warehouse index is taken from KOutID, the out-side warehouse of the loaded
                // bill.
                QueryBillSelectorIndexDto qbsiDto = new QueryBillSelectorIndexDto();
                qbsiDto.BId = determine.BID;
                qbsiDto.BillNumberId = determine.BillNumberID;
                qbsiDto.BillType = determine.BillType;
                qbsiDto.DealBId = determine.DealBID;
                qbsiDto.DId = determine.DID;
                qbsiDto.EId = determine.EID;
                qbsiDto.KId = determine.KOutID;
                provider.UserDefineIndexDataBind(qbsiDto, determine);

            }

            //绑定表体自定义项
            QueryBillUserDefineDetailsDto qbuddDto = new QueryBillUserDefineDetailsDto();
            qbuddDto.BillNumberId = determine.BillNumberID;
            qbuddDto.BillType = determine.BillType;
            // Fetched once by bill number and type; each row later picks its own values out of
            // this set.
            var getDetails = provider.GetDetailsData(qbuddDto);

            //初始化串号数据集
            SerialProvider serPro = new SerialProvider();
            // The serial-column query takes the bill number as a string.
            var serialList = serPro.GetSerialColumns(new SerialProvider_InParams()
            {
                BillNumberId = determine.BillNumberID.ToString(),
                billtype = determine.BillType
            });

            List<BuyGoodsExchange_LoadBillOutput_Detail> detailsDataIn = determine.DetailsIn;
            List<BuyGoodsExchange_LoadBillOutput_Detail> detailsDataOut = determine.DetailsOut;


            //加载商品自定义单位
            IDictionary<int, List<Assistant>> assistant = new Dictionary<int, List<Assistant>>();
            // Custom units are fetched only when there is at least one row. The lookup uses the
            // fixed exchange bill type rather than the loaded BillType, and a null reply is
            // replaced by an empty dictionary so the TryGetValue calls below never run on null.
            if (detailsDataIn.Count > 0 || detailsDataOut.Count > 0)
            {
                assistant = ptypeAsBillApp.GetCustomAssistantWithPID(billNumberID, (int)TelriDor.Web.Models.BillType.BUYGOODS_EXCHANGE_VCHTYPE) ?? new Dictionary<int, List<Assistant>>();
            }

            if (detailsDataIn.Count > 0)
            {
                // Stock quantities for in-rows, keyed by row ID so each row can find its own
                // entry.
                var stockQtyIn = this.MultGoodsStocksQTYAndVirtualStockQty_DetailsIn(determine);
                detailsDataIn.ForEach(item =>
                {
                    // InOrOut 0 marks rows that came from DetailsIn; out-rows get 1 below.
                    item.InOrOut = 0;

                    //绑定表体自定义项
                    provider.SetUserDefineDetailsDataBinder(getDetails, item);

                    //绑定串号数据集
                    serPro.SetSerialColumns(serialList, item);

                    //绑定商品自定义单位和其数量
                    List<TelriDor.Web.Models.Bill.Assistant> asslist = new List<Models.Bill.Assistant>();
                    // TryGetValue replaces the empty list created above. When a product has no
                    // custom units the row keeps whatever it already had, and a null Qty is
                    // converted as 0.
                    if (assistant.TryGetValue(item.PID, out asslist))
                    {
                        item.CustomAssistantUnits = asslist;
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty ?? 0, asslist);
                    }
					
					//获取商品账存和虚拟库存数量
                    TelriDor.Web.BillPublicService.Common.Dto.PtypeStockDto ptypestock;
                    // Rows with no stock entry keep the VirtualstockQty and AccountQty they were
                    // mapped with.
                    if (stockQtyIn.TryGetValue(item.ID, out ptypestock))
                    {
                        item.VirtualstockQty = ptypestock.VirtualStockQTY;
                        item.AccountQty = ptypestock.AccountQTY;
                    }

                });
            }
            if (detailsDataOut.Count > 0)
            {
                // Same per-row binding as for the in-rows, but the stock quantities are computed
                // from the out-rows.
                var stockQtyOut = MultGoodsStocksQTYAndVirtualStockQty_DetailsOut(determine);

                detailsDataOut.ForEach(item =>
                {
                    item.InOrOut = 1;

                    //绑定表体自定义项
                    provider.SetUserDefineDetailsDataBinder(getDetails, item);

                    //绑定串号数据集
                    serPro.SetSerialColumns(serialList, item);

                    //绑定商品自定义单位和其数量
                    List<TelriDor.Web.Models.Bill.Assistant> asslist = new List<Models.Bill.Assistant>();
                    if (assistant.TryGetValue(item.PID, out asslist))
                    {
                        item.CustomAssistantUnits = asslist;
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty ?? 0, asslist);
                    }
					
					//获取商品账存和虚拟库存数量
                    TelriDor.Web.BillPublicService.Common.Dto.PtypeStockDto ptypestock;
                    if (stockQtyOut.TryGetValue(item.ID, out ptypestock))
                    {
                        item.VirtualstockQty = ptypestock.VirtualStockQTY;
                        item.AccountQty = ptypestock.AccountQTY;
                    }
                });
            }

            //UI表体列配置数据传回前台
            determine.GridType = UserConfigSetting.Gridtype > 0 ? UserConfigSetting.Gridtype : 3;

            return determine;
        }

        /// <summary>
        /// Builds one stock query per in-row and sends them in a single batch. Each query's
        /// __rowIndex is the row ID so replies can be matched back, and a null UID or MUID is sent
        /// as 0. A null output or a null or empty DetailsIn gives an empty dictionary without any
        /// query. ToDictionary throws ArgumentException if two replies share an index, so row IDs
        /// must be unique.
        /// </summary>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty_DetailsIn(BuyGoodsExchange_LoadBillOutput dto)
        {
            if (dto == null) return new Dictionary<int, PtypeStockDto>();
            var detailsDataIn = dto.DetailsIn;
            if (detailsDataIn == null || detailsDataIn.Count <= 0) return new Dictionary<int, PtypeStockDto>();

            List<PtypeStockDto> plist = new List<PtypeStockDto>();
            detailsDataIn.ForEach(item =>
            {

                PtypeStockDto ptype = new PtypeStockDto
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
                    BaseUnitID = item.UID ?? 0,
                    MUID = item.MUID ?? 0,
                    GoodsCostPrice = item.GoodsCostPrice,
                };

                plist.Add(ptype);
            });

            return appService.MultGoodsStocksQTYAndVirtualStockQty(plist).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }

        /// <summary>
        /// Same as the in-row version but reads DetailsOut; the copied fields and the keying by row
        /// ID are identical.
        /// </summary>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty_DetailsOut(BuyGoodsExchange_LoadBillOutput dto)
        {
            if (dto == null) return new Dictionary<int, PtypeStockDto>();
            var detailsDataOut = dto.DetailsOut;
            if (detailsDataOut == null || detailsDataOut.Count <= 0) return new Dictionary<int, PtypeStockDto>();

            List<PtypeStockDto> plist = new List<PtypeStockDto>();
            detailsDataOut.ForEach(item =>
            {

                PtypeStockDto ptype = new PtypeStockDto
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
                    BaseUnitID = item.UID ?? 0,
                    MUID = item.MUID ?? 0,
                    GoodsCostPrice = item.GoodsCostPrice,
                };

                plist.Add(ptype);
            });

            return appService.MultGoodsStocksQTYAndVirtualStockQty(plist).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }

        #region 数据准备


        /// <summary>
        /// 数据准备--主方法
        /// </summary>
        /// <param name="input"></param>
        private void PrepareData(BuyGoodsExchange_SaveBillInput input)
        {
            // Needs at least one out-row, because the first out-row's name is read for the
            // generated comment, and it is read even when the existing comment is kept.
            input.Comment = AutoCreateComment(input.Comment, input.DetailsOut[0].FullName, input.DealBName, input.EFullName);

            // The steps run in this order: account split and TotalInMoney, maker lookup, row
            // rounding and totals, default alert day, then the BID rewrite, which changes nothing
            // the earlier steps read.
            CaculateMultAtype(input);

            DealChecke(input);

            CaculateMoney(input);

            OtherPrepare(input);


            //当调整第三方账不允许选择往来单位和业务往来单位相同配置为开启,且往来单位与业务往来单位不一致时,往来单位与实际往来单位一致
            DealBIDAndDealBID(input);
        }
        /// <summary>
        /// When UsedThirdPartyPay is off, BID is overwritten with DealBID. For example, BID 5 with
        /// DealBID 7 leaves BID 7, and a null DealBID makes BID null. When the setting is on, both
        /// keep their submitted values.
        /// </summary>
        private void DealBIDAndDealBID(BuyGoodsExchange_SaveBillInput input)
        {
            if (!UserConfigSetting.UsedThirdPartyPay)
            {
                if (input.BID != input.DealBID)
                {
                    input.BID = input.DealBID;
                }
            }
        }

        /// <summary>
        /// A non-empty comment is kept as is. An empty one becomes generated text built from
        /// dealbname, fullname and efullname, but only when AutoCreateResume is on; otherwise the
        /// result is an empty string, so a null comment comes back as "".
        /// </summary>
        private string AutoCreateComment(string comment, string fullname, string dealbname, string efullname)
        {
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume == true)
            {
                return string.Format("从【{0}】换出【{1}】等：{2}", dealbname, fullname, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }

        /// <summary>
        /// 根据账号数组计算账号的币种和金额
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMultAtype(BuyGoodsExchange_SaveBillInput input)
        {
            // This branch is taken when a split list exists or a single account ID is set.
            // ConvertAtype returns the converted list and reports the summed amount through the
            // ref argument, which becomes TotalInMoney. Otherwise TotalInMoney is NTotalInMoney
            // converted with the bill currency and rate, with a null CID, rate or amount each
            // passed as 0.
            if (input.MultAType != null || input.AID != 0)
            {
                decimal inMoney = 0;
                input.MultAType = PublicAppCaculator.ConvertAtype(input.MultAType, input.CID ?? 0, input.Rate ?? 0, ref inMoney);
                input.TotalInMoney = inMoney;
            }
            else
            {
                input.TotalInMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NTotalInMoney ?? 0, input.Rate ?? 0, "0");
            }

        }

        /// <summary>
        /// 制单员检查
        /// </summary>
        /// <param name="input"></param>
        private void DealChecke(BuyGoodsExchange_SaveBillInput input)
        {
            // Runs only when a maker name was typed. The lookup fills both an ID and a name, and
            // both overwrite the input, so the stored name is the one the lookup returns.
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int keyId = 0;
                string value = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref keyId, ref value);

                input.Maker = keyId;
                input.MakerName = value;
            }
        }

        /// <summary>
        /// 计算金额
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMoney(BuyGoodsExchange_SaveBillInput input)
        {
            // PreferenceMoney is always derived from NPreferenceMoney, so any PreferenceMoney the
            // caller submitted is replaced.
            input.PreferenceMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NPreferenceMoney ?? 0, input.Rate ?? 0, "0");

            // Settlement accumulators, used only for initial bills. As the loops below show,
            // iniCompleteQty and mQty sum CompleteQTY and MQty over the in-rows, and
            // iniNCompleteTotal and iniCompleteTotal sum CompleteQTY and MQty over the out-rows.
            decimal? iniNCompleteTotal = 0, iniCompleteQty = 0, iniCompleteTotal = 0, mQty = 0;
            if (input.IsIni)
            {
                if (input.NCompleteTotal != null)
                {
                    // The header completed amount is rounded before it is converted and copied, so
                    // IniNCompleteTotal and IniCompleteTotal both come from the rounded value.
                    input.NCompleteTotal = Convert.ToDecimal(input.NCompleteTotal).ToTotal();
                }
                input.IniCompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, input.NCompleteTotal ?? 0, input.Rate ?? 0, "0");

                input.IniNCompleteTotal = input.NCompleteTotal;
            }

            #region  重置单据金额

            // Every bill total is zeroed before the row loops add and subtract, so running
            // PrepareData twice on the same input gives the same totals instead of doubling them.
            input.TotalQty = 0;

            input.TotalMoney = 0;

            input.NTotalMoney = 0;

            input.ServiceDiscountMoney = 0;

            input.NServiceDiscountMoney = 0;

            input.DiscountMoney = 0;

            input.NDiscountMoney = 0;

            input.TaxMoney = 0;

            input.NTaxMoney = 0;

            #endregion

            foreach (var detailsin in input.DetailsIn)
            {

                //保留位数，数量
                if (detailsin.Qty != null)
                {
                    // Row values are rounded in place before they are summed, so the header totals
                    // equal the sum of the rounded row values.
                    detailsin.Qty = Convert.ToDecimal(detailsin.Qty).ToQty();
                }
                if (detailsin.TaxTotal != null)
                {
                    detailsin.TaxTotal = Convert.ToDecimal(detailsin.TaxTotal).ToTotal();
                }
                if (detailsin.NTaxTotal != null)
                {
                    detailsin.NTaxTotal = Convert.ToDecimal(detailsin.NTaxTotal).ToTotal();
                }

                var qty = detailsin.Qty == null ? 0 : Convert.ToDecimal(detailsin.Qty);
                // In-rows add to the totals and out-rows subtract from them, and a null value
                // counts as 0. For example, an in-row with Qty 10 and TaxTotal 100 plus an out-row
                // with Qty 4 and TaxTotal 30 give TotalQty 6 and TotalMoney 70.
                input.TotalQty = (input.TotalQty) + qty;
                //计算单据明细含税总额
                var TaxTotal = detailsin.TaxTotal == null ? 0 : Convert.ToDecimal(detailsin.TaxTotal);
                input.TotalMoney = (input.TotalMoney) + TaxTotal;

                //计算单据明细无税总额
                var NTaxTotal = detailsin.NTaxTotal == null ? 0 : Convert.ToDecimal(detailsin.NTaxTotal);
                input.NTotalMoney = (input.NTotalMoney) + NTaxTotal;

                if (input.IsIni)
                {
                    //保留位数，数量
                    if (detailsin.NMPrice != null)
                    {
                        detailsin.NMPrice = Convert.ToDecimal(detailsin.NMPrice).ToPrice();
                    }
                    if (detailsin.MQty != null)
                    {
                        detailsin.MQty = Convert.ToDecimal(detailsin.MQty).ToQty();
                    }
                    if (detailsin.CompleteQTY != null)
                    {
                        detailsin.CompleteQTY = Convert.ToDecimal(detailsin.CompleteQTY).ToQty();
                    }
                    detailsin.IniCompleteQTY = detailsin.CompleteQTY;

                    // Lifted multiplication: if CompleteQTY or NMPrice is null the product is
                    // null, NCompleteTotal then becomes 0, and the currency conversion is given 0.
                    detailsin.IniNCompleteTotal = detailsin.CompleteQTY * detailsin.NMPrice;
                    detailsin.IniCompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, detailsin.IniNCompleteTotal ?? 0, input.Rate ?? 0, "0");


                    // The N-prefixed complete total takes the unconverted IniNCompleteTotal and
                    // the plain one the converted value.
                    detailsin.NCompleteTotal = detailsin.IniNCompleteTotal ?? 0;
                    detailsin.CompleteTotal = detailsin.IniCompleteTotal;

                    iniCompleteQty = iniCompleteQty + (detailsin.CompleteQTY ?? 0);
                    // Adding a null MQty makes mQty null, and a null never equals a number in the
                    // settled test below.
                    mQty = mQty + detailsin.MQty;
                }

                //保留位数，优惠金额
                if (detailsin.DiscountTotal != null)
                {
                    detailsin.DiscountTotal = Convert.ToDecimal(detailsin.DiscountTotal).ToTotal();
                }
                if (detailsin.NDiscountTotal != null)
                {
                    detailsin.NDiscountTotal = Convert.ToDecimal(detailsin.NDiscountTotal).ToTotal();
                }
                if (detailsin.TaxMoney != null)
                {
                    detailsin.TaxMoney = Convert.ToDecimal(detailsin.TaxMoney).ToTotal();
                }
                if (detailsin.NTaxMoney != null)
                {
                    detailsin.NTaxMoney = Convert.ToDecimal(detailsin.NTaxMoney).ToTotal();
                }

                // Service rows feed the service discount totals and all other rows feed the
                // ordinary discount totals, so each row's discount lands in exactly one pair.
                if (detailsin.IsService)
                {
                    input.ServiceDiscountMoney = input.ServiceDiscountMoney + (detailsin.DiscountTotal == null ? 0 : Convert.ToDecimal(detailsin.DiscountTotal));

                    input.NServiceDiscountMoney = input.NServiceDiscountMoney + (detailsin.NDiscountTotal == null ? 0 : Convert.ToDecimal(detailsin.NDiscountTotal));
                }
                else
                {
                    input.DiscountMoney = input.DiscountMoney + (detailsin.DiscountTotal == null ? 0 : Convert.ToDecimal(detailsin.DiscountTotal));

                    input.NDiscountMoney = input.NDiscountMoney + (detailsin.NDiscountTotal == null ? 0 : Convert.ToDecimal(detailsin.NDiscountTotal));
                }

                //保留位数，成本价
                if (UserConfigSetting.Costing == 3 || (UserConfigSetting.Costing == 4 && detailsin.CostingMethod == 3))
                {
                    // Applies only to in-rows, and only when the costing setting is 3, or 4 with
                    // the row's own method 3. The rounded DiscountPrice then becomes
                    // GoodsCostPrice, replacing whatever cost the row carried; out-rows never get
                    // this step.
                    if (detailsin.DiscountPrice != null)
                    {
                        detailsin.DiscountPrice = Convert.ToDecimal(detailsin.DiscountPrice).ToPrice();
                    }
                    detailsin.GoodsCostPrice = detailsin.DiscountPrice;
                }

                // Tax totals follow the same sign rule as the amounts: added here for in-rows and
                // subtracted below for out-rows.
                input.TaxMoney = input.TaxMoney + (detailsin.TaxMoney == null ? 0 : Convert.ToDecimal(detailsin.TaxMoney));
                input.NTaxMoney = input.NTaxMoney + (detailsin.NTaxMoney == null ? 0 : Convert.ToDecimal(detailsin.NTaxMoney));
            }

            // Mirrors the in-row loop with every total subtracted; out-rows have no cost-price
            // step.
            foreach (var detailsout in input.DetailsOut)
            {
                //保留位数，数量
                if (detailsout.Qty != null)
                {
                    detailsout.Qty = Convert.ToDecimal(detailsout.Qty).ToQty();
                }
                if (detailsout.TaxTotal != null)
                {
                    detailsout.TaxTotal = Convert.ToDecimal(detailsout.TaxTotal).ToTotal();
                }
                if (detailsout.NTaxTotal != null)
                {
                    detailsout.NTaxTotal = Convert.ToDecimal(detailsout.NTaxTotal).ToTotal();
                }

                var qty = detailsout.Qty == null ? 0 : Convert.ToDecimal(detailsout.Qty);
                input.TotalQty = (input.TotalQty) - qty;
                //计算单据明细含税总额
                var TaxTotal = detailsout.TaxTotal == null ? 0 : Convert.ToDecimal(detailsout.TaxTotal);
                input.TotalMoney = (input.TotalMoney) - TaxTotal;

                //计算单据明细无税总额
                var NTaxTotal = detailsout.NTaxTotal == null ? 0 : Convert.ToDecimal(detailsout.NTaxTotal);
                input.NTotalMoney = (input.NTotalMoney) - NTaxTotal;

                if (input.IsIni)
                {
                    //保留位数，数量
                    if (detailsout.NMPrice != null)
                    {
                        detailsout.NMPrice = Convert.ToDecimal(detailsout.NMPrice).ToPrice();
                    }
                    if (detailsout.MQty != null)
                    {
                        detailsout.MQty = Convert.ToDecimal(detailsout.MQty).ToQty();
                    }
                    if (detailsout.CompleteQTY != null)
                    {
                        detailsout.CompleteQTY = Convert.ToDecimal(detailsout.CompleteQTY).ToQty();
                    }
                    detailsout.IniCompleteQTY = detailsout.CompleteQTY;

                    detailsout.IniNCompleteTotal = detailsout.CompleteQTY * detailsout.NMPrice;
                    detailsout.IniCompleteTotal = PublicAppCaculator.Currency(input.CID ?? 0, detailsout.IniNCompleteTotal ?? 0, input.Rate ?? 0, "0");


                    detailsout.NCompleteTotal = detailsout.IniNCompleteTotal ?? 0;
                    detailsout.CompleteTotal = detailsout.IniCompleteTotal;

                    // Out-rows feed the other two accumulators: CompleteQTY goes into
                    // iniNCompleteTotal and MQty into iniCompleteTotal.
                    iniNCompleteTotal = iniNCompleteTotal + (detailsout.CompleteQTY ?? 0);
                    iniCompleteTotal = iniCompleteTotal + detailsout.MQty;
                }

                //保留位数，优惠金额
                if (detailsout.DiscountTotal != null)
                {
                    detailsout.DiscountTotal = Convert.ToDecimal(detailsout.DiscountTotal).ToTotal();
                }
                if (detailsout.NDiscountTotal != null)
                {
                    detailsout.NDiscountTotal = Convert.ToDecimal(detailsout.NDiscountTotal).ToTotal();
                }
                if (detailsout.TaxMoney != null)
                {
                    detailsout.TaxMoney = Convert.ToDecimal(detailsout.TaxMoney).ToTotal();
                }
                if (detailsout.NTaxMoney != null)
                {
                    detailsout.NTaxMoney = Convert.ToDecimal(detailsout.NTaxMoney).ToTotal();
                }

                if (detailsout.IsService)
                {
                    input.ServiceDiscountMoney = input.ServiceDiscountMoney - (detailsout.DiscountTotal == null ? 0 : Convert.ToDecimal(detailsout.DiscountTotal));

                    input.NServiceDiscountMoney = input.NServiceDiscountMoney - (detailsout.NDiscountTotal == null ? 0 : Convert.ToDecimal(detailsout.NDiscountTotal));
                }
                else
                {
                    input.DiscountMoney = input.DiscountMoney - (detailsout.DiscountTotal == null ? 0 : Convert.ToDecimal(detailsout.DiscountTotal));

                    input.NDiscountMoney = input.NDiscountMoney - (detailsout.NDiscountTotal == null ? 0 : Convert.ToDecimal(detailsout.NDiscountTotal));
                }

                input.TaxMoney = input.TaxMoney - (detailsout.TaxMoney == null ? 0 : Convert.ToDecimal(detailsout.TaxMoney));
                input.NTaxMoney = input.NTaxMoney - (detailsout.NTaxMoney == null ? 0 : Convert.ToDecimal(detailsout.NTaxMoney));
            }



            if (input.IsIni)
            {
                // The three branches cover every initial bill. Nothing completed means not
                // settled. A header completed amount alone means money settlement. Any row-level
                // completed quantity means money-and-quantity settlement.
                if ((input.NCompleteTotal ?? 0) == 0 && iniNCompleteTotal == 0 && iniCompleteQty == 0)
                {
                    input.SettleStyle = (int)TelriDor.Web.Models.Finance.BillXSettleStyle.NoSettle;//未结算
                    input.SettleState = (int)TelriDor.Web.Models.Finance.BillXSettleState.NoSettled;
                }
                else if ((input.NCompleteTotal ?? 0) != 0 && iniNCompleteTotal == 0 && iniCompleteQty == 0)//部分结算
                {
                    input.SettleStyle = (int)TelriDor.Web.Models.Finance.BillXSettleStyle.MoneySettle;
                    // A bill is fully settled when the in-row sums match, the out-row sums match,
                    // and the header completed amount equals NTotalMoney in absolute value. Both
                    // row accumulators are 0 on this branch, so mQty and iniCompleteTotal must
                    // also be 0. For example, NCompleteTotal 50 with NTotalMoney -50 and no MQty
                    // counts as settled.
                    if (iniCompleteQty == mQty && iniNCompleteTotal == iniCompleteTotal && Math.Abs(input.NCompleteTotal.Value) == Math.Abs(input.NTotalMoney.Value))
                    {
                        input.SettleState = (int)TelriDor.Web.Models.Finance.BillXSettleState.Settled; //全额结算
                    }
                    else
                    {
                        input.SettleState = (int)TelriDor.Web.Models.Finance.BillXSettleState.PartSettle;  //部分结算
                    }

                }
                else if (iniNCompleteTotal != 0 || iniCompleteQty != 0)
                {
                    input.SettleStyle = (int)TelriDor.Web.Models.Finance.BillXSettleStyle.MoneyAndQuantitySettle; //全额结算
                    // Same test as the money-only branch. For example, an in-row with CompleteQTY
                    // 2 and MQty 2, out-rows with 0 and 0, NCompleteTotal 50 and NTotalMoney -50
                    // give 2 = 2, 0 = 0 and |50| = |-50|, so the bill is settled; with MQty 3 it
                    // would be partly settled.
                    if (iniCompleteQty == mQty && iniNCompleteTotal == iniCompleteTotal && Math.Abs(input.NCompleteTotal.Value) == Math.Abs(input.NTotalMoney.Value))
                    {
                        input.SettleState = (int)TelriDor.Web.Models.Finance.BillXSettleState.Settled; //整单全额结算
                    }
                    else
                    {
                        input.SettleState = (int)TelriDor.Web.Models.Finance.BillXSettleState.PartSettle;  //部分结算
                    }
                }
            }
        }

        /// <summary>
        /// 其他的准备数据条件
        /// </summary>
        /// <param name="input"></param>
        private void OtherPrepare(BuyGoodsExchange_SaveBillInput input)
        {
            // An empty alert day is stored as 9999, which LoadBill turns back into null.
            input.AlertDay = input.AlertDay == null ? 9999 : input.AlertDay;
        }

        #endregion


        /// <summary>
        /// Submits a saved bill for audit. A null input or a BillNumberId of 0 or less returns an
        /// error result before anything else runs. The input is then prepared, verified together
        /// with its rows and user-defined indices, logged, and passed to the maker-audit step. A
        /// non-draft bill that passes both steps while automatic posting is enabled is posted
        /// through Pass, and that result is returned.
        /// </summary>
        public BillResultOutput Auditing(BuyGoodsExchange_SaveBillInput input)
        {
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "BuyGoodsExchange_SaveBillInput")
                });
            }

            if (input.BillNumberId <= 0)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = "提交审核的单据必须已经保存"
                });
            }
            // Preparation comes before the parameters are built, so the audit sees the recomputed
            // totals and the rewritten BID.
            PrepareData(input);
            // Out-rows go into Details and in-rows into SourceDetails. Each row keeps its ID and
            // __RowIndex, and a null KID is sent as 0.
            AuditingReasonParams auditingReasonParam = new AuditingReasonParams()
            {
                BID = input.BID ?? 0,
                DealBID = input.DealBID,
                BillNumberId = input.BillNumberId,
                BillType = input.BillType,
                DID = input.DID ?? 0,
                DiscountMoney = input.DiscountMoney,
                PreferenceMoney = input.PreferenceMoney,
                SID = input.SID ?? 0,
                TotalInMoney = input.TotalInMoney,
                TotalMoney = input.TotalMoney,
                TotalQty = input.TotalQty,
                IsIni = input.IsIni,

                Details = input.DetailsOut.Select(a => new AuditingReasonDetailsParams()
                {
                    Discount = a.Discount,
                    DiscountPrice = a.DiscountPrice,
                    Fullname = a.FullName,
                    IsGift = a.IsGift,
                    KID = a.KID ?? 0,
                    MDiscountPrice = a.MDiscountPrice,
                    MPrice = a.MPrice,
                    MTaxPrice = a.MTaxPrice,
                    MUID = a.MUID,
                    PID = a.PID,
                    Qty = a.Qty,
                    PriceSource = a.PriceSource,
                    ID = a.ID,
                    __RowIndex = a.__RowIndex
                }).ToList(),

                SourceDetails = input.DetailsIn.Select(a => new AuditingReasonDetailsParams()
                {
                    Discount = a.Discount,
                    DiscountPrice = a.DiscountPrice,
                    Fullname = a.FullName,
                    IsGift = a.IsGift,
                    KID = a.KID ?? 0,
                    MDiscountPrice = a.MDiscountPrice,
                    MPrice = a.MPrice,
                    MTaxPrice = a.MTaxPrice,
                    MUID = a.MUID,
                    PID = a.PID,
                    Qty = a.Qty,
                    ID = a.ID,
                    PriceSource = a.PriceSource,
                    __RowIndex = a.__RowIndex
                }).ToList()
            };

            // Header and detail user-defined indices are copied into the parameter object's own
            // collections before verification.
            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, auditingReasonParam.UserDefineIndex); //设置自定义项表头索引

            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, auditingReasonParam.UserDefineDetail);//设置自定义项表体索引


            var auditResult = this.IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(auditingReasonParam);

            // An Error result stops here, and the message includes the verifier's reason and says
            // the bill stays saved as a draft.
            if (auditResult.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = auditingReasonParam.BillNumberId,
                    State = BillHandleState.Error,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, auditResult.Msg)
                });
            }
            else
            {
                // The submission is logged before the maker-audit step, on every path that did not
                // end in an error.
                RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.Auditing, true);

                var makerResult = this.IocManager.Resolve<IBillAuditingActionManager>()
                    .MakerAudit(new AuditingWayOfMakerParams()
                    {
                        BillNumberID = input.BillNumberId,
                        BillType = input.BillType,
                        Maker = input.Maker,
                    });
                // The passed log is written only when verification succeeded and the maker step
                // reports the bill as auditing.
                if (auditResult.IsSuccess())
                {
                    if (makerResult.IsSuccess() && makerResult.IfAudit == IfAuditStatus.Auditing)
                    {
                        RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.AuditedPass, true);

                        if (!input.Draft && LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                        {
                            // Pass prepares and maps the input again. Its result is returned
                            // whatever the outcome, with AuditStatu and BillNumberid set on it,
                            // while the AutoPass log is written only when the result type is
                            // WithOk.
                            var passResult = Pass(input);
                            if (passResult.Result.Type == MsgType.WithOk)
                            {
                                RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate, input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.AutoPass, false);
                            }
                            passResult.Result.AuditStatu = IfAuditStatus.Auditing;
                            passResult.Result.BillNumberid = input.BillNumberId;
                            return passResult;
                        }
                    }
                }

                // A NotSet verification is reported as needing no audit, and a non-draft bill that
                // passed both steps is reported as audited. Such a bill reaches this point only
                // when automatic posting is off. Anything else is reported as submitted.
                var msg = auditResult.Result(AuditingResult.NotSet) ? "\n 单据无需审核！" : (!input.Draft && auditResult.IsSuccess() && makerResult.IsSuccess() && makerResult.IfAudit == IfAuditStatus.Auditing) ? "\n 单据审核完成！" : "\n 单据已经提交审核！";

                // The verifier's message travels back in MetaData, while Message carries the save
                // text plus the chosen suffix.
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = auditingReasonParam.BillNumberId,
                    State = BillHandleState.Success,
                    Type = MsgType.WithOk,
                    MetaData = auditResult.Msg,
                    Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + msg
                });
            }
        }
    }
}
