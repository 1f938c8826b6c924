/*
 * Handles a sale goods-exchange bill, in which goods are swapped out to and back in from a trading
 * unit, through save, post, load, audit and red-word reversal. Save, Pass and Auditing share
 * PrepareData, which fills in the summary, converts money to the local currency, resolves the
 * maker, sums the in and out lines into signed header totals and settle states, and then aligns
 * the unit IDs. After that, the input is mapped to an entity and handed to the domain service.
 * LoadBill goes the other way: it maps the stored bill to an output DTO and enriches each line
 * with user-defined fields, serials, assistant units and stock quantities. Auditing runs the audit
 * check and can chain straight into Pass.
 */
using Galbenia.AutoMappers;

using Castle.Core;

using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Sale.SaleGoodsExchangeBill.Dtos;
using TelriDor.Web.CoreModules.Core.Sale.SaleGoodsExchangeBill.Domain;

using System;
using System.Collections.Generic;

using System.Linq;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;


using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Models.UserDefine;

using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.Core;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.Models.Serial;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleGoodsExchangeBill
{
    [Interceptor(typeof(ParameterValidationInterceptor))]
    public partial class SaleGoodsExchangeBillAppService : BillBaseAppService,
        ISaleGoodsExchangeBillAppService,
        IBillAuditingAppService<SaleGoodsExchangeBillInput>
    {
        /// <summary>
        /// Supplies the custom assistant-unit lookups and quantity conversions that LoadBill
        /// attaches to each detail line.
        /// </summary>
        private PTypeAsBillAppService ptypeAsBillApp;

        /// <summary>
        /// Casting AutoMapper For Entity
        /// </summary>
        private readonly ICreateMapper mapper;

        /// <summary>
        /// Persists, posts and loads the mapped bill entity. Save, Pass and LoadBill delegate their
        /// storage work here.
        /// </summary>
        public ISaleGoodsExchangeBillDomainService SaleGoodsExchangeBillDomainService { get; }

        /// <summary>
        /// Does the currency conversion, account conversion and maker lookup used by the
        /// preparation steps.
        /// </summary>
        public IPublicAppCaculator PublicAppCaculator { get; }

        /// <summary>
        /// Copies user-defined header and detail values into the audit parameters. It is built in
        /// the constructor from the base class's logger, define manager, DB factory and session.
        /// </summary>
        protected BillAppUtils billAppUtils;

        /// <summary>
        /// Resolves its collaborators from the IoC container rather than taking them as parameters,
        /// so each of them must be registered before this service is built.
        /// </summary>
        public SaleGoodsExchangeBillAppService(
            IBillAppConfiguration billAppConfig)
            : base(billAppConfig)
        {
            //注入所依赖的服务
            this.SaleGoodsExchangeBillDomainService = IocManager.Resolve<ISaleGoodsExchangeBillDomainService>();
            this.PublicAppCaculator = IocManager.Resolve<IPublicAppCaculator>();
            this.ptypeAsBillApp = IocManager.Resolve<PTypeAsBillAppService>();

            //获取AutoMapper服务
            this.mapper = this.Configuration.Maper;

            this.billAppUtils = new BillAppUtils(Logger, defineManager, Configuration.DBFactory, session);
        }

        #region 功能方法

        /// <summary>
        /// Returns early with the input's own validation result when it is invalid, so no
        /// preparation or storage runs. Otherwise the input is prepared, its unit IDs are checked,
        /// and it is mapped and saved. A null result from the domain service is logged and reported
        /// as a failure.
        /// </summary>
        public BillResultOutput Save(SaleGoodsExchangeBillInput input)
        {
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
                // Runs before the unit check below. When third-party pay is off, PrepareData has
                // already copied DealBID into BID, so in that mode the check sees matching IDs.
                this.PrepareData(input);

                var extAppService = new BtypeWithBillService();
                extAppService.Initialize(new BtypeWithBillServiceConfiguration(UserConfigSetting.UsedThirdPartyPay));
                // Null IDs are passed as 0. A failed check stops the save before anything is
                // mapped or stored.
                var billResult = extAppService.CheckBIDEqDealBID(input.DealBID ?? 0, input.BID ?? 0);
               
                if (!billResult.IsSuccess())
                {
                    return BillResultOutput.Failed(billResult.Msg);
                }

                var model = mapper.Map<SaleGoodsExchangeBillEntity>(input);

                var result = SaleGoodsExchangeBillDomainService.Save(model);
                if (result != null)
                {
                    return new BillResultOutput(result);
                }

                Logger.Error("单据保存失败，billcode：" + input.BillCode);
                return BillResultOutput.Failed("单据保存失败！");
            }
            catch (BillHandleResultException ex)
            {
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                // The logger may return an error ID. When it does, the ID is appended to the user
                // message so the log entry can be found; when it is empty, the message has no
                // suffix.
                string errorId = Logger.Error("单据保存异常，billcode：" + input.BillCode, ex);

                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(errorId) ? "异常ID：" + errorId : string.Empty));
            }
        }

        /// <summary>
        /// Follows the same prepare, map and call flow as Save, but posts the bill and skips the
        /// unit check. Auditing calls it on an input that has already been prepared once.
        /// Re-running PrepareData here is harmless for the totals, because CaculateMoney zeroes
        /// them before it sums again.
        /// </summary>
        public BillResultOutput Pass(SaleGoodsExchangeBillInput input)
        {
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
                this.PrepareData(input);

                var model = mapper.Map<SaleGoodsExchangeBillEntity>(input);

                var result = SaleGoodsExchangeBillDomainService.Pass(model);

                if (result != null)
                {
                    return new BillResultOutput(result);
                }

                Logger.Error("单据过账失败，billcode：" + input.BillCode);
                return BillResultOutput.Failed("单据过账失败！");
            }
            catch (BillHandleResultException ex)
            {
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                string errorId = Logger.Error("单据过账异常，billcode：" + input.BillCode, ex);

                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(errorId) ? "异常ID：" + errorId : string.Empty));
            }
        }

        /// <summary>
        /// Builds the output DTO for one stored bill. Lookups shared by all lines (user-defined
        /// details, serial columns, assistant units) are fetched once and then applied line by
        /// line. In lines are tagged InOrOut 0 and out lines InOrOut 1.
        /// </summary>
        public SaleGoodsExchangeBillOutput LoadBill(long billNumberID)
        {
            var result = this.SaleGoodsExchangeBillDomainService.LoadBill(billNumberID);

            var dto = this.mapper.Map<SaleGoodsExchangeBillOutput>(result);

            // Reverses OtherPrepare, which stores a missing alert day as 9999. Both 9999 and any
            // negative value come back as null.
            dto.AlertDay = dto.AlertDay == 9999 || dto.AlertDay < 0 ? null : dto.AlertDay;
            
            var queryBillUserDefineDataProvider = new QueryBillUserDefineDataProvider();

            // The database context is needed only for the multi-account details and the header
            // user-defined binding, and it is disposed as soon as those finish.
            using (var context = this.IocManager.Resolve<IDbContextFactory>().Create())
            {
                // The boolean IfMulAccount flag is passed to the query as 1 or 0.
                MultipleAccountQueryParams multAcctQueryParams = new MultipleAccountQueryParams() { AId = dto.AID, BillnumberId = dto.BillNumberID, BillType = (int)dto.BillType, IfMulAccount = dto.IfMulAccount ? 1 : 0 };
                dto.MultAType = this.IocManager.Resolve<MultipleAccountAsBillService>().GetAtypeDetails(context, multAcctQueryParams);

                var selectorindex = new QueryBillSelectorIndexDto()
                {
                    BId = dto.BID,
                    BillNumberId = dto.BillNumberID,
                    BillType = dto.BillType,
                    DealBId = dto.DealBID,
                    DId = dto.DID,
                    EId = dto.EID,
                    KId = dto.KOutID
                };

                #region 单据表头获取自定义项及类型转换
                queryBillUserDefineDataProvider.UserDefineIndexDataBind(selectorindex, dto);

                #endregion
            }

            #region 单据表体获取自定义项及类型转换
            var selectorDetail = new QueryBillUserDefineDetailsDto()
            {
                BillNumberId = dto.BillNumberID,
                BillType = dto.BillType,
            };

            var getDetails = queryBillUserDefineDataProvider.GetDetailsData(selectorDetail);

            #endregion

            #region 单据表体获取序列号及类型转换
            var serPro = new SerialProvider();
            var serialList = serPro.GetSerialColumns(new SerialProvider_InParams()
            {
                BillNumberId = dto.BillNumberID.ToString(),
                billtype = dto.BillType
            });
            #endregion

            #region 商品辅助属性
            var detailsin = dto.DetailsIn;
            var detailsOut = dto.DetailsOut;
            IDictionary<int, List<Assistant>> assistant = new Dictionary<int, List<Assistant>>();
            // The assistant lookup is fetched only when the bill has at least one line. Otherwise
            // the empty dictionary stays, so the line loops find nothing.
            if (detailsin.Count > 0 || detailsOut.Count > 0)
            {
                // A null reply is replaced with an empty dictionary so that the TryGetValue calls
                // below never run against null.
                assistant = this.ptypeAsBillApp.GetCustomAssistantWithPID(billNumberID, 160) ?? new Dictionary<int, List<TelriDor.Web.Models.Bill.Assistant>>();
            }
            #endregion

            if (detailsin.Count > 0)
            {
                // Stock is looked up in one batch for all in lines, keyed by each line's ID. A
                // line with no matching entry keeps its stock fields unchanged.
                var stockQtyIn = this.MultGoodsStocksQTYAndVirtualStockQty_DetailsIn(dto);

                detailsin.ForEach(item =>
                {
                    item.InOrOut = 0;

                    queryBillUserDefineDataProvider.SetUserDefineDetailsDataBinder(getDetails, item);

                    #region 表体序列号处理
                    serPro.SetSerialColumns(serialList, item);
                    #endregion

                    #region 商品辅助属性取值
                    var Assistants = new List<Assistant>();
                    if (assistant.TryGetValue(item.PID, out Assistants))
                    {
                        item.CustomAssistantUnits = Assistants;
                        // Converts the line's quantity into the product's assistant units. Lines
                        // whose PID has no entry get no assistant values.
                        item.CustomAssistantUnit = this.ptypeAsBillApp.ConvertAssistant(item.Qty, Assistants);
                    }
                    #endregion

                    //获取商品库存数
                    PtypeStockDto stockInfo;
                    if (stockQtyIn.TryGetValue(item.ID, out stockInfo))
                    {
                        item.VirtualstockQty = stockInfo.VirtualStockQTY;
                        item.AccountQty = stockInfo.AccountQTY;
                    }
                });
            }

            if (dto.DetailsOut.Count > 0)
            {
                // Same batch stock lookup as for the in lines, run separately over the out lines
                // and keyed by their own line IDs.
                var stockQtyOut = this.MultGoodsStocksQTYAndVirtualStockQty_DetailsOut(dto);

                detailsOut.ForEach(item =>
                {
                    item.InOrOut = 1;

                    queryBillUserDefineDataProvider.SetUserDefineDetailsDataBinder(getDetails, item);

                    #region 表体序列号处理
                    serPro.SetSerialColumns(serialList, item);
                    #endregion

                    #region 商品辅助属性取值
                    var Assistants = new List<Assistant>();
                    if (assistant.TryGetValue(item.PID, out Assistants))
                    {
                        item.CustomAssistantUnits = Assistants;
                        item.CustomAssistantUnit = this.ptypeAsBillApp.ConvertAssistant(item.Qty, Assistants);
                    }
                    #endregion

                    //获取商品库存数
                    PtypeStockDto stockInfo;
                    if (stockQtyOut.TryGetValue(item.ID, out stockInfo))
                    {
                        item.VirtualstockQty = stockInfo.VirtualStockQTY;
                        item.AccountQty = stockInfo.AccountQTY;
                    }
                });
            }

            // A user grid type of zero or less falls back to grid type 3.
            dto.GridType = UserConfigSetting.Gridtype > 0 ? UserConfigSetting.Gridtype : 3;

            return dto;
        }

        /// <summary>
        /// Turns each in line into a stock query row, using the line ID as the row index and taking
        /// the bill type and SID from the header. A null DTO or no lines gives an empty map without
        /// calling the stock service.
        /// </summary>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty_DetailsIn(SaleGoodsExchangeBillOutput dto)
        {
            if (dto == null) return new Dictionary<int, PtypeStockDto>();
            var detailsIn = dto.DetailsIn;
            if (detailsIn == null || detailsIn.Count <= 0) return new Dictionary<int, PtypeStockDto>();
            var plist = new List<PtypeStockDto>();
            detailsIn.ForEach(item =>
            {
                plist.Add(new PtypeStockDto()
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
                });
            });
            // ToDictionary needs every returned row index to be distinct. Two rows with the same
            // line ID would throw here.
            return this.appService.MultGoodsStocksQTYAndVirtualStockQty(plist, false).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }

        /// <summary>
        /// Mirror of the in-line version for the out lines, with the same empty-input shortcut and
        /// the same need for distinct line IDs.
        /// </summary>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty_DetailsOut(SaleGoodsExchangeBillOutput dto)
        {
            if (dto == null) return new Dictionary<int, PtypeStockDto>();
            var detailsOut = dto.DetailsOut;
            if (detailsOut == null || detailsOut.Count <= 0) return new Dictionary<int, PtypeStockDto>();
            var plist = new List<PtypeStockDto>();
            detailsOut.ForEach(item =>
            {
                plist.Add(new PtypeStockDto()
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
                });
            });
            return this.appService.MultGoodsStocksQTYAndVirtualStockQty(plist, false).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }

        /// <summary>
        /// 红冲 web client实现该接口
        /// </summary>
        /// <param name="redWordParamsInput"></param>
        /// <param name="skipconfirm"></param>
        /// <returns></returns>
        public BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false)
        {
            // All red-word work is delegated to a fresh BillAuditRedWord, and its result is
            // returned unchanged.
            var sysSelecotr = new BillAuditRedWord();
            return sysSelecotr.RedWord(redWordParamsInput, skipconfirm);
        }
        #endregion

        #region 数据处理、验证
        /// <summary>
        /// 准备、转换单据数据
        /// </summary>
        private void PrepareData(SaleGoodsExchangeBillInput input)
        {
            // Builds the summary from the first out line's product name, so a prepared input is
            // expected to carry at least one out line. The account conversion sets TotalInMoney
            // before the money totals are summed, and the unit alignment runs last.
            input.Comment = AutoCreateComment(input.Comment, input.DetailsOut[0].FullName, input.DealBName, input.EFullName);
            this.CaculateMultAtype(input);
            this.DealChecke(input);
            this.CaculateMoney(input);

            this.OtherPrepare(input);

            this.DealBIDAndDealBID(input);
        }

        /// <summary>
        /// 未启用第三方支付时，往来单位与交易单位保持一致
        /// </summary>
        /// <param name="input"></param>
        private void DealBIDAndDealBID(SaleGoodsExchangeBillInput input)
        {
            // Runs only when third-party pay is off and the two IDs differ. BID is then
            // overwritten with DealBID; with third-party pay on, the two may stay different.
            if (!UserConfigSetting.UsedThirdPartyPay && (input.BID != input.DealBID))
            {
                input.BID = input.DealBID;
            }
        }

        /// <summary>
        /// 组织摘要
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="fullname"></param>
        /// <param name="dealbname"></param>
        /// <param name="efullname"></param>
        /// <returns></returns>
        private string AutoCreateComment(string comment, string fullname, string dealbname, string efullname)
        {
            // A non-empty user comment is always kept. An empty one becomes a generated summary
            // only when AutoCreateResume is on: deal unit name, first out product name, then the
            // employee name. Otherwise it becomes the empty string.
            if (string.IsNullOrEmpty(comment))
            {
                    if (UserConfigSetting.AutoCreateResume)
                    {
                        return string.Format(("从【{0}】换出【{1}】等：{2}"), dealbname, fullname, efullname);
                    }
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }

        /// <summary>
        /// 计算附加账户中的实际金额
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMultAtype(SaleGoodsExchangeBillInput input)
        {
            // Takes the account path when extra accounts exist or a main account ID is set.
            // ConvertAtype rewrites the account list, and through the ref argument it supplies the
            // total that becomes TotalInMoney. With neither set, TotalInMoney is just
            // NTotalInMoney converted by currency ID and rate, with nulls treated as 0.
            if (input.MultAType != null || input.AID != 0)
            {
                decimal firstBeforeConvertTotal = 0;

                input.MultAType = this.PublicAppCaculator.ConvertAtype(input.MultAType, input.CID ?? 0
                , input.Rate ?? 0, ref firstBeforeConvertTotal);

                input.TotalInMoney = firstBeforeConvertTotal;
            }
            else
            {
                input.TotalInMoney = this.PublicAppCaculator.Currency(input.CID ?? 0
                , input.NTotalInMoney ?? 0, input.Rate ?? 0, "0");
            }
        }

        /// <summary>
        /// 验证时自动获取单据录入员中的员工ID 制单人
        /// </summary>
        /// <param name="input"></param>
        private void DealChecke(SaleGoodsExchangeBillInput input)
        {
            // An empty maker name leaves Maker unchanged. Otherwise both the ID and the name are
            // replaced by what the lookup returns.
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                int resultId = 0;
                string resultFulname = string.Empty;

                this.PublicAppCaculator.FetchCheckeId(input.MakerName, ref resultId, ref resultFulname);
                input.Maker = resultId;
                input.MakerName = resultFulname;
            }
        }
        /// <summary>
        /// Rounds each line with the configured digits before adding it, so the header totals equal
        /// the sums of the rounded lines. Out lines add and in lines subtract. For example, out qty
        /// 5 and total 100 with in qty 2 and total 30 give TotalQty 3 and TotalMoney 70. The totals
        /// are zeroed first, so calling this again gives the same result.
        /// </summary>
        private void CaculateMoney(SaleGoodsExchangeBillInput input)
        {
            input.PreferenceMoney = this.PublicAppCaculator.Currency(input.CID ?? 0
                , input.NPreferenceMoney ?? 0, input.Rate ?? 0, "0");

            // These running sums of completed and measured quantities per direction are filled
            // only for opening bills. They decide SettleStyle and SettleState at the end.
            decimal? outCompleteQty = 0, outMQty = 0, inCompleteQty = 0, inMQty = 0;

            // For an opening bill, the header completed total is rounded and converted before the
            // lines are processed. Its unconverted value is also saved as the initial total.
            if (input.IsIni)
            {
                if (input.NCompleteTotal != null)
                {
                    input.NCompleteTotal = DigitConfigExtension.ToTotal((decimal)input.NCompleteTotal);
                }

                input.IniCompleteTotal = this.PublicAppCaculator.Currency(input.CID ?? 0, input.NCompleteTotal ?? 0, input.Rate ?? 0, "0");
                input.IniNCompleteTotal = input.NCompleteTotal;
            }

            // Resets all header sums so that repeated preparation, such as Auditing followed by
            // Pass, does not add the lines twice.
            input.TotalQty = 0;
            input.TotalMoney = 0;
            input.NTotalMoney = 0;

            //折扣折让
            input.ServiceDiscountMoney = 0;
            input.NServiceDiscountMoney = 0;

            input.DiscountMoney = 0;
            input.NDiscountMoney = 0;

            input.TaxMoney = 0;
            input.NTaxMoney = 0;

            foreach (var detail in input.DetailsIn)
            {
                // Each nullable value is rounded only when present; null values count as 0 in the
                // sums below.
                if (detail.Qty != null)
                    detail.Qty = DigitConfigExtension.ToQty((decimal)detail.Qty);

                if (detail.TaxTotal != null)
                    detail.TaxTotal = DigitConfigExtension.ToTotal((decimal)detail.TaxTotal);

                if (detail.NTaxTotal != null)
                    detail.NTaxTotal = DigitConfigExtension.ToTotal((decimal)detail.NTaxTotal);

                //数量、总额 换入为负
                input.TotalQty -= detail.Qty ?? 0;
                input.TotalMoney -= detail.TaxTotal ?? 0;
                input.NTotalMoney -= detail.NTaxTotal ?? 0;

                if (input.IsIni)
                {
                    detail.CompleteQTY = DigitConfigExtension.ToQty(detail.CompleteQTY);

                    if (detail.NMPrice != null)
                        detail.NMPrice = DigitConfigExtension.ToPrice((decimal)detail.NMPrice);

                    if (detail.MQty != null)
                        detail.MQty = DigitConfigExtension.ToQty((decimal)detail.MQty);

                    detail.IniCompleteQTY = detail.CompleteQTY;

                    // The initial completed total is completed quantity times NMPrice; for
                    // example, 4 × 12.5 gives 50. For in lines this value is also copied into the
                    // current completed totals, which the out-line loop does not do.
                    detail.IniNCompleteTotal = detail.CompleteQTY * detail.NMPrice;
                    detail.IniCompleteTotal = this.PublicAppCaculator.Currency(input.CID ?? 0, detail.IniNCompleteTotal ?? 0, input.Rate ?? 0, "0");

                    detail.NCompleteTotal = detail.IniNCompleteTotal ?? 0;
                    detail.CompleteTotal = detail.IniCompleteTotal;

                    inCompleteQty += detail.CompleteQTY;
                    inMQty += detail.MQty;
                }

                if (detail.DiscountTotal != null)
                    detail.DiscountTotal = DigitConfigExtension.ToTotal((decimal)detail.DiscountTotal);

                if (detail.NDiscountTotal != null)
                    detail.NDiscountTotal = DigitConfigExtension.ToTotal((decimal)detail.NDiscountTotal);

                if (detail.TaxMoney != null)
                    detail.TaxMoney = DigitConfigExtension.ToTotal((decimal)detail.TaxMoney);

                if (detail.NTaxMoney != null)
                    detail.NTaxMoney = DigitConfigExtension.ToTotal((decimal)detail.NTaxMoney);

                //服务折扣
                if (detail.IsService)
                {
                    //折让额
                    input.ServiceDiscountMoney -= detail.DiscountTotal ?? 0;
                    input.NServiceDiscountMoney -= detail.NDiscountTotal ?? 0;
                }
                else
                {
                    //折扣额
                    input.DiscountMoney -= detail.DiscountTotal ?? 0;
                    input.NDiscountMoney -= detail.NDiscountTotal ?? 0;
                }

                input.TaxMoney -= detail.TaxMoney ?? 0;

                input.NTaxMoney -= detail.NTaxMoney ?? 0;

            }

            foreach (var detail in input.DetailsOut)
            {
                if (detail.Qty != null)
                    detail.Qty = DigitConfigExtension.ToQty((decimal)detail.Qty);

                if (detail.TaxTotal != null)
                    detail.TaxTotal = DigitConfigExtension.ToTotal((decimal)detail.TaxTotal);

                if (detail.NTaxTotal != null)
                    detail.NTaxTotal = DigitConfigExtension.ToTotal((decimal)detail.NTaxTotal);

                //数量、总额 换出为正
                input.TotalQty += detail.Qty ?? 0;
                input.TotalMoney += detail.TaxTotal ?? 0;
                input.NTotalMoney += detail.NTaxTotal ?? 0;

                if (input.IsIni)
                {
                    detail.CompleteQTY = DigitConfigExtension.ToQty(detail.CompleteQTY);

                    if (detail.NMPrice != null)
                        detail.NMPrice = DigitConfigExtension.ToPrice((decimal)detail.NMPrice);

                    if (detail.MQty != null)
                        detail.MQty = DigitConfigExtension.ToQty((decimal)detail.MQty);

                    detail.IniCompleteQTY = detail.CompleteQTY;

                    // Same initial completed-total calculation as for in lines, but the current
                    // completed totals of out lines are left as they are.
                    detail.IniNCompleteTotal = detail.CompleteQTY * detail.NMPrice;
                    detail.IniCompleteTotal = this.PublicAppCaculator.Currency(input.CID ?? 0, detail.IniNCompleteTotal ?? 0, input.Rate ?? 0, "0");

                    outCompleteQty += detail.CompleteQTY;
                    outMQty += detail.MQty;
                }

                if (detail.DiscountTotal != null)
                    detail.DiscountTotal = DigitConfigExtension.ToTotal((decimal)detail.DiscountTotal);

                if (detail.NDiscountTotal != null)
                    detail.NDiscountTotal = DigitConfigExtension.ToTotal((decimal)detail.NDiscountTotal);

                if (detail.TaxMoney != null)
                    detail.TaxMoney = DigitConfigExtension.ToTotal((decimal)detail.TaxMoney);

                if (detail.NTaxMoney != null)
                    detail.NTaxMoney = DigitConfigExtension.ToTotal((decimal)detail.NTaxMoney);

                //服务折扣
                if (detail.IsService)
                {
                    input.ServiceDiscountMoney += detail.DiscountTotal ?? 0;
                    input.NServiceDiscountMoney += detail.NDiscountTotal ?? 0;
                }
                else
                {
                    //折扣额
                    input.DiscountMoney += detail.DiscountTotal ?? 0;
                    input.NDiscountMoney += detail.NDiscountTotal ?? 0;
                }
                input.TaxMoney += detail.TaxMoney ?? 0;

                input.NTaxMoney += detail.NTaxMoney ?? 0;
            }

            if (input.IsIni)
            {
                // Decides settlement only for opening bills. A zero completed total with no
                // completed quantity on either side means no settlement is needed (style 0, state
                // 0).
                if ((input.NCompleteTotal ?? 0) == 0 && outCompleteQty == 0 && inCompleteQty == 0)
                {
                    input.SettleStyle = 0;  //无需结算
                    input.SettleState = 0;  //结算状态
                }
                else if (input.NCompleteTotal != 0 && outCompleteQty == 0 && inCompleteQty == 0)
                {
                    input.SettleStyle = 1;  //重新分摊结算
                    if (inCompleteQty == inMQty && outCompleteQty == outMQty && Math.Abs(input.NCompleteTotal.Value) == Math.Abs(input.NTotalMoney.Value))
                    {
                        input.SettleState = 2;  //完成
                    }
                    else
                    {
                        input.SettleState = 1;  //未完成
                    }
                }
                else if (outCompleteQty != 0 || inCompleteQty != 0)
                {
                    input.SettleStyle = 2;  //重新结算
                    if (inCompleteQty == inMQty && outCompleteQty == outMQty && Math.Abs(input.NCompleteTotal.Value) == Math.Abs(input.NTotalMoney.Value))
                    {
                        input.SettleState = 2;  //完成
                    }
                    else
                    {
                        input.SettleState = 1;  //未完成
                    }
                }
            }
        }

        /// <summary>
        /// 其它特殊属性处理
        /// </summary>
        private void OtherPrepare(SaleGoodsExchangeBillInput input)
        {
            // A missing alert day is stored as 9999. LoadBill maps this back to null.
            input.AlertDay = input.AlertDay == null ? 9999 : input.AlertDay;
        }

        #endregion

        #region 单据审核
        /// <summary>
        /// 单据审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(SaleGoodsExchangeBillInput input)
        {

            // Rejects a null input, and also a bill that was never saved, since an ID of 0 or less
            // has no stored bill to audit. Both return an error result instead of throwing.
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", "SaleGoodsExchangeBillInput"),
                });
            }
            if (input.BillNumberId <= 0)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = string.Format("提交审核的单据必须已经保存"),
                });
            }

            // Prepares the input in the same way as Save, so the audit check sees the same totals,
            // summary and maker that would be stored.
            this.PrepareData(input);

            var mainIn = new AuditingReasonParams()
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
                    __RowIndex = a.__RowIndex,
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
                    PriceSource = a.PriceSource,
                    __RowIndex = a.__RowIndex,
                }).ToList(),
            };

            billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, mainIn.UserDefineIndex);
            billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, mainIn.UserDefineDetail);

            // An Error result is reported as an exception state, with a message saying the bill
            // stayed a draft. No operation log is written in that case.
            var result = this.IocManager.Resolve<IBillAuditingProvider>().SaveAuditingVerify(mainIn);

            if (result.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = mainIn.BillNumberId,
                    State = BillHandleState.Exception,
                    Type = MsgType.WithError,
                    Message = string.Format("编号为：{0}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{1}", input.BillCode, result.Msg),
                });
            }
            // Logs the submission before the maker-level audit runs, so it is recorded even when
            // no approval follows.
            RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate,
                    input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.Auditing, true);

            IBillAuditingActionManager _auditingManager = IocManager.Resolve<IBillAuditingActionManager>();
            var maker = _auditingManager.MakerAudit(new AuditingWayOfMakerParams() { BillNumberID = input.BillNumberId, BillType = input.BillType, Maker = input.Maker });

            // Posting happens only when the audit check succeeded, the maker audit passed, the
            // bill is not a draft and auto-pass is enabled. The result of Pass is then returned,
            // marked as audited with the bill ID set.
            if (result.IsSuccess())
            {
                if (maker.IsSuccess() && maker.IfAudit == IfAuditStatus.AuditedPass)
                {
                    RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate,
                        input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.AuditedPass, true);

                    if (!input.Draft)
                    {
                        if (LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS)
                        {
                            var pass = Pass(input);

                            // The auto-pass log entry is written only when posting succeeded. A
                            // failed Pass is still returned, but without that entry.
                            if (pass.Result.Type == MsgType.WithOk)
                            {
                                RecordBillOperationLog(input.BillNumberId, (int)input.BillType, input.BillCode, input.BillDate,
                                input.DealBID ?? 0, input.BID ?? 0, input.EID ?? 0, input.DID ?? 0, input.NTotalMoney ?? 0, BillOperationType.AutoPass, false);
                            }

                            pass.Result.AuditStatu = IfAuditStatus.AuditedPass;
                            pass.Result.BillNumberid = input.BillNumberId;

                            return pass;
                        }
                    }
                }
            }

            // NotSet means the bill needs no audit. Otherwise the message says the audit is
            // complete when a non-draft bill passed both checks, and that it was submitted for
            // audit in all other cases.
            string message = result.Result(AuditingResult.NotSet) ? "\n 单据无需审核！" :
                    (!input.Draft && result.IsSuccess() && maker.IsSuccess() && maker.IfAudit == IfAuditStatus.AuditedPass) ? "\n 单据审核完成！" : "\n 单据已经提交审核！";

            return new BillResultOutput(new BillHandleResult()
            {
                BillNumberid = mainIn.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = result.Msg,
                Message = string.Format("编号为：{0}的单据保存成功！", input.BillCode) + message,
            });
        }
        #endregion
    }
}
