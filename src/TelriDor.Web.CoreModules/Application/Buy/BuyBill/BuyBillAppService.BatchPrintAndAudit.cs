/*
 * Builds purchase bill data for batch printing, reloads a bill for modify-audit, posts an audited
 * bill, delegates red-word reversal, and prepares bill input before saving. Batch printing loads
 * each bill through the domain service on one shared database context and maps it to a DTO. It
 * then adds receivable/payable balances, multi-account and user-defined data, serial columns and
 * custom assistant units to each bill. Once every bill is collected, one batched stock query runs,
 * keyed by a composite string, and its quantities are written back onto the detail rows. PassAudit
 * and PrepareData both run CaculateMultAtype before CaculateMoney, so TotalInMoney is set before
 * money is calculated.
 */
using Galbenia;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Core.Buy.BuyBill.Domain;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.BuyModules;
using TelriDor.Web.Models.Serial;
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill
{
    public partial class BuyBillAppService : BillBaseAppService, IBuyBillAppService
    {
        /// <summary>
        /// 批量单品打印采购进货单
        /// </summary>
        /// <param name="billNumberIDList"></param>
        /// <returns></returns>
        public List<BuyBill_LoadBillDto> BacthPrintBill(BillNumberIdDto billNumberIDList)
        {
            // Results come back in the same order as the ids in billNumberIDList, because the loop
            // below appends one DTO per id in sequence.
            List<BuyBill_LoadBillDto> dtoList = new List<BuyBill_LoadBillDto>();
            // One context serves every bill load, the user-defined and serial queries, and the
            // final stock lookup. All of them must run inside this using block, since the context
            // is disposed when it ends.
            using (IDbContext conn = IocManager.Resolve<IDbContextFactory>().Create())
            {
                // The joined id string feeds a single custom-assistant lookup for the whole batch.
                // Each detail row later looks up its own entry in the result by PID.
                string strPId = string.Join(",", billNumberIDList.BillNumerId);
                //处理多辅助单位
                IDictionary<int, List<Assistant>> CustomAssistantDic = ptypeAsBillApp.GetCustomAssistantWithPID(strPId, (int)TelriDor.Web.Models.BillType.BUY_VCHTYPE, conn);

                for (int i = 0; i < billNumberIDList.BillNumerId.Count; i++)
                {
                    long billNumberId = billNumberIDList.BillNumerId[i];
                    var loadBillResult = BuyBillDomainService.BacthPrintBill(billNumberId, conn);
                    var appResult = mapper.Map<BuyBill_LoadBillDto>(loadBillResult);
                    // The balances are fetched per bill, using that bill's BID, SID and CID
                    // together with the configured bill type.
                    var arData = appService.GetBtypeArapInfo(appResult.BID, appResult.SID, appResult.CID, Configuration.BillType); //ar,aparBalance

                    #region 业务应收应付余额
                    appResult.ARTotal = arData.ARTotal;
                    appResult.APTotal = arData.APTotal;
                    appResult.PreARTotal = arData.PreARTotal;
                    appResult.PreAPTotal = arData.PreAPTotal;
                    appResult.ArapBalance = arData.ArapBalance;
                    appResult.AparBalance = arData.AparBalance;
                    #endregion

                    // A value of 9999 or any negative value means no deadline, so it becomes null.
                    // For example, 9999 gives null, -1 gives null and 15 stays 15.
                    appResult.AlertDay = (appResult.AlertDay == 9999 || appResult.AlertDay < 0 ? null : appResult.AlertDay);   //预警期天数非限期的情况，前台要显示为空
                    var details = appResult.Details;

                    //处理自定义表头，自定义表体和自定义账户
                    QueryBillUserDefineDataProvider provider = new QueryBillUserDefineDataProvider();
                    // This fills MultAType and binds preset index values through the same provider
                    // that later binds user-defined detail data.
                    this.MultipleAccount(appResult, provider, conn);
                    //处理自定义获取详情表数据
                    var userDefineDetailsDto = new QueryBillUserDefineDetailsDto
                    {
                        BillNumberId = appResult.BillNumberID,
                        BillType = appResult.BillType,
                    };
                    IList<BillUserDefineEntity> UserDefineDetailsList = provider.GetDetailsDataList(userDefineDetailsDto, conn);

                    SerialProvider serPro = new SerialProvider();
                    IList<TelriDor.Web.Models.Serial.SerialDto> serialList = serPro.GetSerialColumns(new SerialProvider_InParams
                    {
                        BillNumberId = appResult.BillNumberID.ToString(),
                        billtype = appResult.BillType
                    }, conn);
                    // Details is read without a null check here, unlike in the stock helpers
                    // below.
                    if (details.Count > 0)
                    {
                        details.ForEach(item => {
                            provider.SetUserDefineDetailsDataBinder(UserDefineDetailsList, item);
                            serPro.SetSerialColumns(serialList, item, 0);

                            List<Assistant> assistant = new List<Assistant>();
                            // The list assigned above is replaced by TryGetValue. When a PID has
                            // no entry, the row's assistant unit fields are left unchanged. When
                            // it has one, the quantity, with null counted as 0, is converted
                            // through that unit list.
                            if (CustomAssistantDic.TryGetValue(item.PID, out assistant))
                            {
                                item.CustomAssistantUnits = assistant;
                                item.CustomAssistantUnit = this.ptypeAsBillApp.ConvertAssistant(item.Qty ?? 0, assistant);
                            }
                        });
                    }

                    // A configured grid type of 0 or less falls back to 3.
                    appResult.GridType = (UserConfigSetting.Gridtype > 0 ? UserConfigSetting.Gridtype : 3);
                    dtoList.Add(appResult);
                }

                //批量获取分仓优化后的商品库存数和可用量
                Dictionary<string, PtypeStockDto> stockDatas = this.BacthMultGoodsStocksQTYAndVirtualStockQty(dtoList, conn);

                // This second pass runs only after every bill is loaded, so a single stock call
                // covers the rows of all bills.
                foreach (var item in dtoList)
                {
                    if (item.Details.Count > 0)
                    {
                        item.Details.ForEach(data =>
                        {
                            PtypeStockDto ptypeDto;
                            // The key must be built character for character like keyID in
                            // BacthMultGoodsStocksQTYAndVirtualStockQty, or no row will match.
                            // GoodsNumber and UID are written with no dash between them, and a
                            // null nullable renders as an empty string.
                            var key = $"{data.PID}-{item.BillType}-{item.SID}-{data.KID}-{data.ItemID}-{data.ProduceDate}-{data.ValidDate}-{data.CargoID}-{ data.GoodsNumber}{ data.UID}-{data.MUID}-{data.GoodsCostPrice}";
                            if (stockDatas.TryGetValue(key, out ptypeDto))
                            {
                                // Matched rows are zeroed first, so a null stock entry leaves both
                                // quantities at 0. Rows with no matching key keep whatever values
                                // they already had.
                                data.VirtualstockQty = 0;
                                data.AccountQty = 0;
                                if (ptypeDto != null)
                                {
                                    data.VirtualstockQty = ptypeDto.VirtualStockQTY;
                                    data.AccountQty = ptypeDto.AccountQTY;
                                }
                            }
                        });
                    }
                }
            }

            return dtoList;
        }

        /// <summary>
        /// 多账户
        /// </summary>
        /// <param name="appReult"></param>
        /// <param name="provider"></param>
        /// <param name="conn"></param>
        private void MultipleAccount(BuyBill_LoadBillDto appReult, QueryBillUserDefineDataProvider provider, IDbContext conn)
        {
            //多账户
            var mulParams = new MultipleAccountQueryParams()
            {
                AId = appReult.AID,
                BillnumberId = appReult.BillNumberID,
                BillType = (int)appReult.BillType,
                IfMulAccount = appReult.IfMulAccount == true ? 1 : 0
            };
            // The service is resolved from the container on each call. Its account details replace
            // MultAType on the DTO.
            appReult.MultAType = IocManager.Resolve<MultipleAccountAsBillService>().GetAtypeDetails(conn, mulParams);
            var indexParam = new QueryBillSelectorIndexDto
            {
                BId = appReult.BID,
                BillNumberId = appReult.BillNumberID,
                BillType = appReult.BillType,
                DealBId = appReult.DealBID,
                DId = appReult.DID,
                EId = appReult.EID,
                KId = appReult.KInID,
            };
            //预制值
            provider.UserDefineIndexDataBind(indexParam, appReult);
        }
        /// <summary>
        /// Turns every detail row of every bill into one stock request, with duplicates dropped by
        /// composite key. It returns the service's answers indexed by that same key.
        /// </summary>
        private Dictionary<string, PtypeStockDto> BacthMultGoodsStocksQTYAndVirtualStockQty(List<BuyBill_LoadBillDto> dtoList, IDbContext conn)
        {
            // A null or empty batch makes no service call and returns an empty dictionary.
            if (dtoList == null || dtoList.Count <= 0) return new Dictionary<string, PtypeStockDto>();
            List<PtypeStockDto> plist; ;
            plist = new List<PtypeStockDto>();
            foreach (var dto in dtoList)
            {
                var details = dto.Details;
                if (details == null || details.Count <= 0) continue;
                details.ForEach(item =>
                {
                    var ptypeDto = new PtypeStockDto();
                    // The detail ID is carried as the row index. Only the key is used for matching
                    // in batch mode.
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
                    // A null UID or MUID is sent to the service as 0, but the key uses the raw
                    // nullable. For example, GoodsNumber "A" with a null UID and MUID 2 gives
                    // "...-A-2-...", while with UID 5 it gives "...-A5-2-...".
                    ptypeDto.BaseUnitID = item.UID ?? 0;
                    ptypeDto.MUID = item.MUID ?? 0;
                    ptypeDto.GoodsCostPrice = item.GoodsCostPrice;

                    ptypeDto.keyID = $"{item.PID}-{dto.BillType}-{dto.SID}-{item.KID}-{item.ItemID}-{item.ProduceDate}-{item.ValidDate}-" +
                                             $"{item.CargoID}-{item.GoodsNumber}{item.UID}-{item.MUID}-{item.GoodsCostPrice}" ;
                    // A row is kept only if no earlier row has the same key.
                    // Identical detail rows across the batch are sent once, so the ToDictionary
                    // below does not meet a duplicate key from them. The check is linear per row,
                    // so the work grows with the square of the row count.
                    if (plist.Where(s => s.keyID == ptypeDto.keyID).Count() == 0) { plist.Add(ptypeDto); }
                });
            }

            // ToDictionary throws if the service returns two entries with the same keyID.
            return this.appService.BacthMultGoodsStocksQTYAndVirtualStockQty(plist, conn).ToDictionary(key => key.keyID, keydata => keydata);
        }

        /// <summary>
        /// Builds a stock request for a single bill with one entry per detail row and no
        /// de-duplication. It passes false as the second argument and indexes the answers by row
        /// index.
        /// </summary>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(BuyBill_LoadBillDto dto)
        {
            if (dto == null) return new Dictionary<int, PtypeStockDto>();

            List<PtypeStockDto> plist; ;
            plist = new List<PtypeStockDto>();

            var details = dto.Details;
            // A bill with no details returns an empty dictionary before any service call.
            if (details == null || details.Count <= 0) return new Dictionary<int, PtypeStockDto>();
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
                ptypeDto.BaseUnitID = item.UID ?? 0;
                ptypeDto.MUID = item.MUID ?? 0;
                ptypeDto.GoodsCostPrice = item.GoodsCostPrice;
                plist.Add(ptypeDto);
            });

            // Two detail rows with the same ID would make ToDictionary throw here.
            return appService.MultGoodsStocksQTYAndVirtualStockQty(plist, false).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }
        /// <summary>
        /// 采购修改审核Geting..
        /// </summary>
        public BuyBill_LoadBillDto LoadModifyAuditBill(long billNumberID, int billType)
        {
            //获取单据数据
            var loadBillResult = BuyBillDomainService.LoadBill(billNumberID);
            // The loaded entity is returned only after mapping, with no balance, user-defined or
            // stock enrichment.
            var result = mapper.Map<BuyBill.Dtos.BuyBill_LoadBillDto>(loadBillResult);

            return result;
        }

        public BillResultOutput PassAudit(BuyBillInput input)
        {
            // Invalid input is returned as its own result before any handler, calculation or
            // database work.
            if (!input.IsValid)
            {
                return input.AsResult();
            }
            try
            {
                //处理在自定义账户和方案传过来予制值,一步到位【包括：多账户、单证按钮】
                if (ValueHandler != null)
                {
                    // Preset values from custom accounts and schemes are applied first, so the
                    // calculations below see them.
                    ValueHandler.HandleObject(input);
                }

                // CaculateMultAtype sets TotalInMoney, so it must run before CaculateMoney.
                CaculateMultAtype(input);

                CaculateMoney(input);

                var model = mapper.Map<BuyBillEntity>(input);
                var handleResult = BuyBillDomainService.PassAudit(model);
                // A null result from the domain service is logged with the bill code and reported
                // as a generic failure.
                if (handleResult != null)
                {
                    return new BillResultOutput(handleResult);
                }
                Logger.Error("单据过账失败（全面修改），billcode：" + input.BillCode);
                return BillResultOutput.Failed("单据过账失败！");
            }
            catch (BillHandleResultException ex)
            {
                // A BillHandleResultException already carries a handle result, which is passed
                // back to the caller unchanged.
                Logger.Error(input.BillCode, ex);
                return new BillResultOutput(ex.HandleResult);
            }
            catch (Exception ex)
            {
                string errorId = Logger.Error("单据过账异常（全面修改），billcode：" + input.BillCode, ex);
                // The error id returned by the logger is added to the message only when it is
                // non-empty.
                return BillResultOutput.Exception("单据过账失败！" + (!string.IsNullOrEmpty(errorId) ? "异常ID：" + errorId : null));
            }
        }
        public BillResultOutput RedWord(BillAuditRedWordPageParam redWordParamsInput, bool skipconfirm = false)
        {
            // A new BillAuditRedWord is created per call, and skipconfirm is passed through
            // unchanged.
            return new BillAuditRedWord().RedWord(redWordParamsInput, skipconfirm);
        }

        #region 私有方法

        private void PrepareData(BuyBillInput input)
        {
            // Details[0] requires at least one detail row; its FullName is what goes into the
            // generated summary.
            input.Comment = AutoCreateComment(input.Comment, input.Details[0].FullName, input.DealBName, input.EFullName);
            CaculateMultAtype(input);
            DealChecke(input);
            CaculateMoney(input);
            DealBIDAndDealBID(input);
        }

        /// <summary>
        /// 当不需要单独处理代付的时候，将DealBID赋值给BID
        /// </summary>
        /// <param name="input"></param>
        private void DealBIDAndDealBID(BuyBillInput input)
        {
            // When third-party payment is off, a differing BID is overwritten with DealBID. When
            // it is on, BID is left as entered.
            if (UserConfigSetting.UsedThirdPartyPay == false && input.BID != input.DealBID)
            {
                input.BID = input.DealBID;
            }
        }
        /// <summary>
        /// 自动生成摘要
        /// </summary>
        /// <param name="comment"></param>
        /// <param name="fullname"></param>
        /// <param name="dealbname"></param>
        /// <param name="efullname"></param>
        /// <returns></returns>
        private string AutoCreateComment(string comment, string fullname, string dealbname, string efullname)
        {
            // There are three cases. An empty comment with auto-summary on gives the generated
            // text. A non-empty comment is kept. Otherwise the result is an empty string, so a
            // null comment becomes "".
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume)
            {
                return string.Format("从【{0}】购进【{1}】等：{2}", dealbname, fullname, efullname);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }
        /// <summary>
        /// 多账户原币金额【汇率】
        /// </summary>
        /// <param name="input"></param>
        private void CaculateMultAtype(BuyBillInput input)
        {
            // The multi-account path runs when a list is supplied or AID is non-zero. ConvertAtype
            // converts the accounts using CID and Rate, with null treated as 0, and returns the
            // cash total through the ref argument, which becomes TotalInMoney.
            if (input.MultAType != null || input.AID != 0)
            {
                decimal TotalInCash = 0;
                input.MultAType = PublicAppCaculator.ConvertAtype(input.MultAType, input.CID ?? 0, input.Rate ?? 0, ref TotalInCash);
                input.TotalInMoney = TotalInCash;
            }
            else
            {
                // Without accounts, TotalInMoney is NTotalInMoney converted by CID and Rate, with
                // each null treated as 0.
                input.TotalInMoney = PublicAppCaculator.Currency(input.CID ?? 0, input.NTotalInMoney ?? 0, input.Rate ?? 0, "0");
            }
        }



        private void DealChecke(BuyBillInput input)
        {
            // An empty maker name leaves Maker untouched. Otherwise both the id and the name are
            // replaced with the values FetchCheckeId resolves.
            if (!string.IsNullOrEmpty(input.MakerName))
            {
                var makerId = 0;
                var makerName = string.Empty;
                PublicAppCaculator.FetchCheckeId(input.MakerName, ref makerId, ref makerName);
                input.Maker = makerId;
                input.MakerName = makerName;
            }
        }
        #endregion
    }
}
