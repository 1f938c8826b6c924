/*
 * Builds purchase-receipt drafts from a quality-check bill or a purchase order, saves and posts
 * receipts, and loads a saved receipt with its extra data. Both generators take the source bill's
 * lines and overwrite the header with values from IPublicAppService.NewBill. If NewBill returns no
 * code, they ask the bill-code manager for one, then set BillNumberID to -1 and ImportType to
 * -888. Save and Pass follow the same path: validate, run ValueHandler and PrepareData, map to
 * BuyBillEntity and call BuyBillDomainService. A null result or any exception becomes a logged
 * failure result instead of propagating. LoadBill maps the stored bill, then merges balances,
 * user-defined fields, serial columns, assistant units and stock quantities into the DTO and its
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill
{
    /// <summary>
    /// 采购入库app服务
    /// </summary>
    public partial class BuyBillAppService:BillBaseAppService, IBuyBillAppService
    {
        /// <summary>
        /// 质检合格生成入库
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BuyBill_LoadBillDto QCGenBuyBill(LoadBuyQCBillInputDto input)
        {
            // LoadQCBill supplies the lines; the header fields copied below replace whatever it
            // set, so the draft gets a fresh date, code and maker.
            var dto = LoadQCBill(input);
            dto.ImportType = -888;
            var appservice = IocManager.Resolve<IPublicAppService>();
            var billHead = appservice.NewBill(BillType.BUY_VCHTYPE);
            dto.BillDate = billHead.BillDate;
            dto.BillCode = billHead.BillCode;
            dto.Maker = billHead.Maker;
            dto.MakerName = billHead.MakerName;
            dto.GridType = billHead.GridType;
            // The fallback code is built from the draft's own names, with the current time
            // formatted as "yyyy-MM-dd HH:mm:ss" and an empty KFullName.
            if (string.IsNullOrEmpty(dto.BillCode))
            {
                dto.BillCode = billAppUtils.BillCodeManager.GetBillCode(new GetBillCodeEntity()
                {
                    BillType = BillType.BUY_VCHTYPE,
                    BillDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    DealBFullName = dto.DealBName,
                    DFullName = dto.DFullName,
                    EFullName = dto.EFullName,
                    KFullName = "",
                    SID = dto.SID,
                    MakerName = dto.MakerName,
                });
            }
            // Replaces any id that LoadQCBill set with -1.
            dto.BillNumberID = -1;
            // The comment text uses only the first line's source code and product name; First()
            // throws InvalidOperationException when Details is empty.
            dto.Comment = string.Format("从采购质检单【{0}】生成【{1}】采购入库：{2}。", dto.Details.First().FromBillCode, dto.Details.First().FullName, dto.MakerName); ;

            return dto;
        }
        /// <summary>
        /// 采购订单生成采购入库
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BuyBillWithOrderBillDto BuyOrderGenBuyBill(OrderBillInputDto input)
        {
            var bill = LoadOrderBill(input);
            // BillType is set before the stock keys are built, because it is one of the key's
            // parts.
            bill.BillType = BillType.BUY_VCHTYPE;
            bill.ImportType = -888;
            var appservice = IocManager.Resolve<IPublicAppService>();
            var billHead = appservice.NewBill(BillType.BUY_VCHTYPE);
            bill.BillDate = billHead.BillDate;
            bill.BillCode = billHead.BillCode;
            bill.Maker = billHead.Maker;
            bill.MakerName = billHead.MakerName;
            if (string.IsNullOrEmpty(bill.BillCode))
            {
                bill.BillCode = billAppUtils.BillCodeManager.GetBillCode(new GetBillCodeEntity()
                {
                    BillType = BillType.BUY_VCHTYPE,
                    BillDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    DealBFullName = bill.DealBName,
                    DFullName = bill.DFullName,
                    EFullName = bill.EFullName,
                    KFullName = "",
                    SID = bill.SId,
                    MakerName = bill.MakerName,
                });
            }
            bill.BillNumberID = -1;
            bill.Comment = string.Format("从采购订单【{0}】生成【{1}】采购入库：{2}。", bill.Details.First().FromBillCode, bill.Details.First().FullName, bill.MakerName);

            #region 设置零散库存
            var plist = new List<PtypeStockDto>();
            var details = bill.Details;
            // The calculator uses the bill's currency rate; the second pass below calls it on any
            // row whose Qty is reset.
            IBillCalculatorConfig calcuatorConfig = getCalcuatorConfig(bill.CID);
            calcuatorConfig.Currency.Rate = bill.Rate;
            var manager = IocManager.Resolve<IBillCalculatorManager>(new { config = calcuatorConfig });
            // The counter i is appended to every key, so two order lines with identical product,
            // batch and price still get distinct keys (…-0, …-1). Without it, ToDictionary would
            // receive duplicate keys.
            int i = 0;
            details.ForEach(delegate (BuyBillWithOrderBillDetailsDto item)
            {
                #region 产品库存
                // __rowIndex carries the detail ID. keyID must be built exactly as in the second
                // loop, or the stock lookup finds nothing.
                PtypeStockDto oprice = new()
                {
                    __rowIndex = item.ID,
                    keyID = item.PID + "-" + bill.BillType + "-" + bill.SId + "-" + item.KID + "-" + item.ItemID + "-" + item.ProduceDate + "-" + item.ValidDate + "-" + item.CargoID + "-" + item.GoodsNumber + item.UID + "-" + item.MUID + "-" + item.GoodsCostPrice + "-" + (i++),
                    PID = item.PID,
                    BillType = bill.BillType,
                    SID = bill.SId,
                    KID = item.KID,
                    ItemID = item.ItemID,
                    ProduceDate = item.ProduceDate,
                    ValidDate = item.ValidDate,
                    CargoID = item.CargoID,
                    GoodsNumber = item.GoodsNumber,
                    BaseUnitID = item.UID ?? 0,
                    MUID = item.MUID ?? 0,
                    GoodsCostPrice = item.GoodsCostPrice
                };
                plist.Add(oprice);
                #endregion
            });
            // The stock query returns one entry per request, and they are indexed by the same
            // keyID that was sent. The returned keyIDs must be unique, or ToDictionary throws.
            var stockDatas = appService.MultGoodsStocksQTYAndVirtualStockQty(plist, false).ToDictionary(key => key.keyID, keydata => keydata);
            // The counter is reset so the second pass rebuilds the same keys in the same order.
            // This depends on Details keeping its order between the two loops.
            i = 0;
            details.ForEach(delegate (BuyBillWithOrderBillDetailsDto data)
            {
                // An open remainder that differs from Qty becomes the new Qty, and amounts are
                // recalculated. For example, Qty 10 with NoCompleteQty 4 becomes 4. A remainder of
                // 0 or less leaves Qty unchanged.
                if (data.NoCompleteQty > decimal.Zero && (data.Qty != data.NoCompleteQty))
                {
                    data.Qty = data.NoCompleteQty;
                    manager.QtyChange(data);
                }
                data.PriceSource = "来自采购订单生成";
                //由于订单可能存在同产品多条明细情况。需要额外查询处理一次！否则会出现零散库存拆单后产生的库存异常问题。
                //BUG20210222:加密串增加批次、生产日期、效期
                string keyID = data.PID + "-" + bill.BillType + "-" + bill.SId + "-" + data.KID + "-" + data.ItemID + "-" + data.ProduceDate + "-" + data.ValidDate + "-" + data.CargoID + "-" + data.GoodsNumber + data.UID + "-" + data.MUID + "-" + data.GoodsCostPrice + "-" + (i++);
                // Rows with no matching stock entry keep their existing VirtualstockQty and
                // AccountQty.
                if (stockDatas.TryGetValue(keyID, out PtypeStockDto? stockData))
                {
                    data.VirtualstockQty = stockData.VirtualStockQTY;
                    data.AccountQty = stockData.AccountQTY;
                }
            });
            #endregion

            // A non-positive user grid setting falls back to grid type 3.
            bill.GridType = UserConfigSetting.Gridtype > 0 ? UserConfigSetting.Gridtype : 3;
            return bill;
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [LicenseValidation]
        public BillResultOutput Save(BuyBillInput input)
        {
            // Invalid input returns its own result before any service, mapping or logging runs.
            if (!input.IsValid)
            {
                return input.AsResult();
            }
            try
            {
                // If no ValueHandler is present, the input is passed on unchanged.
                ValueHandler?.HandleObject(input);

                PrepareData(input);
                #region 业务校验
                // This business check requires BID and DealBID to agree under rules set by the
                // third-party-pay setting. A null id is passed as 0, and a failed check returns
                // its message without saving.
                BtypeWithBillServiceConfiguration config = new(UserConfigSetting.UsedThirdPartyPay);
                BtypeWithBillService service = new();
                service.Initialize(config);
                var check = service.CheckBIDEqDealBID(input.DealBID ?? 0, input.BID ?? 0);
                if (!check.IsSuccess())
                {
                    return BillResultOutput.Failed(check.Msg);
                }
                #endregion
                var entity = mapper.Map<BuyBillEntity>(input);
                var result = BuyBillDomainService.Save(entity, true);
                // A null result from the domain service is treated as a failure, logged with the
                // bill code and reported generically.
                if (result != null)
                {
                    return new BillResultOutput(result);
                }
                else
                {
                    Logger.Error("单据保存失败，billcode：" + input.BillCode);
                    return BillResultOutput.Failed("单据保存失败！");
                }
            }
            catch (BillHandleResultException ex)
            {
                // A BillHandleResultException already carries a prepared handle result, which is
                // returned to the caller as-is.
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception e)
            {
                // Any other exception is logged. The returned trace id, when non-empty, is
                // appended so the user can quote it.
                var traceId = Logger.Error("单据保存异常，billcode：" + input.BillCode, e);
                return BillResultOutput.Exception("单据保存失败！" + (!string.IsNullOrEmpty(traceId) ? "异常ID：" + traceId : string.Empty));
            }
        }
        /// <summary>
        /// 过账单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Pass(BuyBillInput input)
        {
            // Pass mirrors Save, except that it runs no counterpart check and uses a customised
            // mapping.
            if (!input.IsValid)
            {
                return input.AsResult();
            }
            try
            {
                ValueHandler?.HandleObject(input);
                PrepareData(input);
                // The mapping callback calls CreateAutoAttributeMaps for both the head and the
                // detail input types before mapping; Save maps without this callback.
                var entity = mapper.Map<BuyBillEntity>(input, m =>
                {
                    m.CreateAutoAttributeMaps(typeof(BuyBillInput));
                    m.CreateAutoAttributeMaps(typeof(BuyBillInputDetail));
                });
                // The domain pass result follows the same rules as in Save: null means failure,
                // and a BillHandleResultException is turned into its own result.
                var result = BuyBillDomainService.Pass(entity);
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
            catch (Exception e)
            {
                var traceId = Logger.Error("单据过账异常，billcode：" + input.BillCode, e);
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(traceId) ? "异常ID：" + traceId : string.Empty));
            }
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public BuyBill_LoadBillDto LoadBill(long billNumberID, BillType billtype)
        {
            var entity = BuyBillDomainService.LoadBill(billNumberID);
            var dto = mapper.Map<BuyBill_LoadBillDto>(entity);
            //采购信息
            var arapdata = appService.GetBtypeArapInfo(dto.BID, dto.SID, dto.CID, Configuration.BillType);
            dto.ARTotal = arapdata.ARTotal;
            dto.APTotal = arapdata.APTotal;
            dto.PreARTotal = arapdata.PreARTotal;
            dto.PreAPTotal = arapdata.PreAPTotal;
            dto.ArapBalance = arapdata.ArapBalance;
            dto.AparBalance = arapdata.AparBalance;
            // AlertDay values of 9999 or below zero are cleared to null. For example, 9999 and -1
            // both become null, while 30 stays 30.
            dto.AlertDay = dto.AlertDay is 9999 or < 0 ? null : dto.AlertDay;
            var details = dto.Details;
            var userDefineProvider = new QueryBillUserDefineDataProvider();
            // The database context exists only for the MultipleAccount call and is disposed
            // immediately after it.
            using (var dbContext = IocManager.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                MultipleAccount(dto, userDefineProvider, dbContext);
            }
            QueryBillUserDefineDetailsDto detailsDto = new()
            {
                BillNumberId = dto.BillNumberID,
                BillType = dto.BillType
            };
            // User-defined line data is fetched once for the whole bill and then bound to each row
            // in the loop below.
            var getDetails = userDefineProvider.GetDetailsData(detailsDto);

            SerialProvider serPro = new();
            // Serial columns are fetched even when the bill has no lines; rows are processed only
            // if Details is non-empty.
            var serialList = serPro.GetSerialColumns(new SerialProvider_InParams() { BillNumberId = dto.BillNumberID.ToString(), billtype = dto.BillType }); if (details.Count > 0)
            {

                // Here stock entries are keyed by detail ID, unlike the composite keyID used when
                // generating from an order.
                var stockData = MultGoodsStocksQTYAndVirtualStockQty(dto);
                // Assistant units are grouped by product ID. Rows whose PID has no entry keep
                // their default unit fields.
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(billNumberID, (int)BillType.BUY_VCHTYPE);
                details.ForEach(delegate (BuyBillDetail item)
                {
                    userDefineProvider.SetUserDefineDetailsDataBinder(getDetails, item);
                    serPro.SetSerialColumns(serialList, item, 0);

                    if (assistant.TryGetValue(item.PID, out List<Assistant> ass))
                    {
                        item.CustomAssistantUnits = ass;
                        // A null Qty is converted as zero when building the assistant-unit text.
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty ?? decimal.Zero, ass);
                    }

                    // Rows without a stock entry keep whatever VirtualstockQty and AccountQty the
                    // mapping produced.
                    if (stockData.TryGetValue(item.ID, out PtypeStockDto? data))
                    {
                        item.VirtualstockQty = data.VirtualStockQTY;
                        item.AccountQty = data.AccountQTY;
                    }
                });
            }
            // User-defined fee-allocation data is fetched only when the bill has at least one fee
            // account; a null list is skipped.
            if (dto.FeeAccount != null && dto.FeeAccount.Count > 0)
            {
                //费用分摊自定义属性
                var getFeeAccounts = userDefineProvider.GetFeeAccountsData(detailsDto);
                dto.FeeAccount.ForEach(delegate (FeeAccountEntity item)
                {
                    userDefineProvider.SetUserDefineFeeAccountsDataBinder(getFeeAccounts, item);
                });
            }
            // Uses the same grid default as order generation: 3 unless the user setting is
            // positive.
            dto.GridType = UserConfigSetting.Gridtype > 0 ? UserConfigSetting.Gridtype : 3;
            return dto;
        }
    }
}
