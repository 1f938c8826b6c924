/*
 * Builds buy-order bill outputs for viewing and batch printing, and picks a default purchase price
 * for one detail line. LoadBill and BacthPrintBill follow the same path. The domain service loads
 * a bill entity and the mapper turns it into a BuyOrderBillOutput. Receivable and payable totals
 * are copied onto it, and MultipleAccount attaches account details and user-defined header fields.
 * Each detail line then gets user-defined fields, custom assistant units and stock quantities.
 * LoadBill opens a database context only for MultipleAccount, while BacthPrintBill shares one
 * context across every bill and fetches assistant units and stock for the whole batch in single
 * calls.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.GenBill;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.MultipleAccount;
using Castle.Core;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill
{
    /// <summary>
    /// 订货单单据服务
    /// </summary>
    public partial class BuyOrderBillAppService : BillBaseAppProvider, IBuyOrderBillAppService
    {
        /// <summary>
        /// 获取基础价
        /// </summary>
        /// <param name="detail">明细</param>
        /// <param name="ptypeEntity">Ptype行文</param>
        private void GetGenerateBuyPrice(BuyOrderInputDetail detail, PtypeSupplierEntity ptypeEntity)
        {
            // Loads display names for the eight price fields. The chosen branch finds its field by
            // lowercased "filedname" and uses "setname" as the PriceSource label. First throws
            // InvalidOperationException if no returned row matches that field, so every field
            // named here must come back from this lookup.
            var priceSetList = appService.GetPriceNameByFiledName(new List<string>
            {
                "prebuyprice1",
                "prebuyprice2",
                "prebuyprice3",
                "prebuyprice4",
                "prebuyprice5",
                "topbuyprice",
                "retailprice",
                "recprice",
            }, null);
            // The flags are tested in this fixed order, and only the first true one applies. For
            // example, if both LIMIT_DEFAULT_BUYPRICE1 and LIMIT_DEFAULT_BUYPRICE3 are set,
            // PreBuyPrice1 is used and PreBuyPrice3 is ignored. LIMIT_CHECKRECPRICE is checked
            // last.
            if (LimitSetting.LIMIT_DEFAULT_BUYPRICE1)
            {
                // With PtypeTaxPreBuyPrice set, the product price is written to NMTaxPrice and the
                // label gets the "(含税)" suffix. Otherwise it goes to NMPrice with the bare label.
                // Each branch writes only one of the two price fields, and the other keeps
                // whatever value the detail already had.
                if (UserConfigSetting.PtypeTaxPreBuyPrice)
                {
                    detail.NMTaxPrice = ptypeEntity.PreBuyPrice1;
                    detail.PriceSource = priceSetList.First(a => a["filedname"].ToString().ToLower() == "prebuyprice1")["setname"].ToString() + "(含税)";
                }
                else
                {
                    detail.NMPrice = ptypeEntity.PreBuyPrice1;
                    detail.PriceSource = priceSetList.First(a => a["filedname"].ToString().ToLower() == "prebuyprice1")["setname"].ToString();
                }
            }
            else if (LimitSetting.LIMIT_DEFAULT_BUYPRICE2)
            {
                if (UserConfigSetting.PtypeTaxPreBuyPrice)
                {
                    detail.NMTaxPrice = ptypeEntity.PreBuyPrice2;
                    detail.PriceSource = priceSetList.First(a => a["filedname"].ToString().ToLower() == "prebuyprice2")["setname"].ToString() + "(含税)";
                }
                else
                {
                    detail.NMPrice = ptypeEntity.PreBuyPrice2;
                    detail.PriceSource = priceSetList.First(a => a["filedname"].ToString().ToLower() == "prebuyprice2")["setname"].ToString();
                }
            }
            else if (LimitSetting.LIMIT_DEFAULT_BUYPRICE3)
            {
                if (UserConfigSetting.PtypeTaxPreBuyPrice)
                {
                    detail.NMTaxPrice = ptypeEntity.PreBuyPrice3;
                    detail.PriceSource = priceSetList.First(a => a["filedname"].ToString().ToLower() == "prebuyprice3")["setname"].ToString() + "(含税)";
                }
                else
                {
                    detail.NMPrice = ptypeEntity.PreBuyPrice3;
                    detail.PriceSource = priceSetList.First(a => a["filedname"].ToString().ToLower() == "prebuyprice3")["setname"].ToString();
                }
            }
            else if (LimitSetting.LIMIT_DEFAULT_BUYPRICE4)
            {
                if (UserConfigSetting.PtypeTaxPreBuyPrice)
                {
                    detail.NMTaxPrice = ptypeEntity.PreBuyPrice4;
                    detail.PriceSource = priceSetList.First(a => a["filedname"].ToString().ToLower() == "prebuyprice4")["setname"].ToString() + "(含税)";
                }
                else
                {
                    detail.NMPrice = ptypeEntity.PreBuyPrice4;
                    detail.PriceSource = priceSetList.First(a => a["filedname"].ToString().ToLower() == "prebuyprice4")["setname"].ToString();
                }
            }
            else if (LimitSetting.LIMIT_DEFAULT_BUYPRICE5)
            {
                if (UserConfigSetting.PtypeTaxPreBuyPrice)
                {
                    detail.NMTaxPrice = ptypeEntity.PreBuyPrice5;
                    detail.PriceSource = priceSetList.First(a => a["filedname"].ToString().ToLower() == "prebuyprice5")["setname"].ToString() + "(含税)";
                }
                else
                {
                    detail.NMPrice = ptypeEntity.PreBuyPrice5;
                    detail.PriceSource = priceSetList.First(a => a["filedname"].ToString().ToLower() == "prebuyprice5")["setname"].ToString();
                }
            }
            else if (LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE)
            {
                if (UserConfigSetting.PtypeTaxPreBuyPrice)
                {
                    detail.NMTaxPrice = ptypeEntity.TopBuyPrice;
                    detail.PriceSource = priceSetList.First(a => a["filedname"].ToString().ToLower() == "topbuyprice")["setname"].ToString() + "(含税)";
                }
                else
                {
                    detail.NMPrice = ptypeEntity.TopBuyPrice;
                    detail.PriceSource = priceSetList.First(a => a["filedname"].ToString().ToLower() == "topbuyprice")["setname"].ToString();
                }
            }
            else if (LimitSetting.LIMIT_DEFAULT_RETAILPRICE)
            {
                if (UserConfigSetting.PtypeTaxPreBuyPrice)
                {
                    detail.NMTaxPrice = ptypeEntity.RetailPrice;
                    detail.PriceSource = priceSetList.First(a => a["filedname"].ToString().ToLower() == "retailprice")["setname"].ToString() + "(含税)";
                }
                else
                {
                    detail.NMPrice = ptypeEntity.RetailPrice;
                    detail.PriceSource = priceSetList.First(a => a["filedname"].ToString().ToLower() == "retailprice")["setname"].ToString();
                }
            }
            else if (LimitSetting.LIMIT_CHECKRECPRICE)
            {
                if (UserConfigSetting.PtypeTaxPreBuyPrice)
                {
                    detail.NMTaxPrice = ptypeEntity.RecPrice;
                    detail.PriceSource = priceSetList.First(a => a["filedname"].ToString().ToLower() == "recprice")["setname"].ToString() + "(含税)";
                }
                else
                {
                    detail.NMPrice = ptypeEntity.RecPrice;
                    detail.PriceSource = priceSetList.First(a => a["filedname"].ToString().ToLower() == "recprice")["setname"].ToString();
                }
            }
            else
            {
                // When no flag is set, the price field chosen by PtypeTaxPreBuyPrice is reset to
                // zero and the source label is emptied. The other price field is left untouched.
                if (UserConfigSetting.PtypeTaxPreBuyPrice)
                {
                    detail.NMTaxPrice = default(decimal);
                }
                else
                {
                    detail.NMPrice = default(decimal);
                }
                detail.PriceSource = "";
            }
        }


        /// <summary>
        /// 加载单据数据
        /// </summary>
        /// <param name="billNumberID">单据ID</param>
        /// <returns></returns>
        public BuyOrderBillOutput LoadBill(long billNumberID)
        {
            // The domain entity is mapped into the output DTO, and every later step fills or
            // overwrites fields on that DTO.
            BuyOrderBillOutputEntity opEntity = BuyOrderBillDomainService.LoadBill(billNumberID);
            var appReult = mapper.Map<BuyOrderBillOutput>(opEntity);

            // The balances are looked up by BID, SID, CID and the service's configured bill type
            // rather than read from the loaded entity. The six balance fields are then copied
            // across one by one.
            var arapData = appService.GetBtypeArapInfo(appReult.BID, appReult.SID, appReult.CID, this.Configuration.BillType);
            appReult.ARTotal = arapData.ARTotal;
            appReult.APTotal = arapData.APTotal;
            appReult.PreARTotal = arapData.PreARTotal;
            appReult.PreAPTotal = arapData.PreAPTotal;
            appReult.ArapBalance = arapData.ArapBalance;
            appReult.AparBalance = arapData.AparBalance;

            // A null Details falls back to an empty list so the Count test below is safe. The
            // fallback list is not assigned back to appReult.
            var detailData = appReult.Details ?? new List<BuyOrderBillOutputDetail>();
            var DBT = new QueryBillUserDefineDataProvider();
            // This context exists only for MultipleAccount and is disposed before the detail loop.
            // The stock, user-define and assistant queries below do not receive it.
            using(var conn = IocManager.Resolve<IDbContextFactory>().Create()){
                MultipleAccount(appReult, DBT, conn);
            }
            if (detailData.Count > 0)
            {
                // Stock and virtual stock quantities are fetched once for the whole bill and keyed
                // by detail ID. The loop then copies them line by line.
                Dictionary<int, PtypeStockDto> stockData = MultGoodsStocksQTYAndVirtualStockQty(appReult);
                var dTPq = new QueryBillUserDefineDetailsDto
                {
                    BillNumberId = appReult.BillNumberID,
                    BillType = appReult.BillType
                };
                // User-defined detail values for the whole bill are loaded in one query, and
                // SetUserDefineDetailsDataBinder then binds them onto each line.
                IList<BillUserDefineEntity> getDetails = DBT.GetDetailsData(dTPq);
                // 批量查询多条数据的自定义辅助单位
                var assistant = ptypeAsBillApp.ConvertAssistantData(ptypeAsBillApp.GetOrderCustomAssistant(billNumberID, 301));
                detailData.ForEach(item =>
                {
                    DBT.SetUserDefineDetailsDataBinder<BuyOrderBillOutputDetail>(getDetails, item);
                    var assistantResult = new List<Assistant>();
                    if (assistant.TryGetValue(item.PID,out assistantResult))
                    {
                        item.CustomAssistantUnits = assistantResult;
                        // A null Qty is converted as 0, so a line without a quantity still gets an
                        // assistant-unit text.
                        item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty ?? 0, assistantResult);
                    }
                    // Lines with no stock entry for their ID keep the quantities that came from
                    // mapping.
                    if (stockData.TryGetValue(item.ID, out var stock))
                    {
                        item.VirtualstockQty = stock.VirtualStockQTY;
                        item.AccountQty = stock.AccountQTY;
                    }
                });
            }
            // A Gridtype of zero or less falls back to 3. For example, 0 gives 3 and 2 stays 2.
            appReult.GridType = UserConfigSetting.Gridtype > 0 ? UserConfigSetting.Gridtype : 3;
            return appReult;
        }

        /// <summary>
        /// 单据批量打印
        /// </summary>
        /// <param name="billNumberIDList">单据Id集合</param>
        /// <returns></returns>
        public List<BuyOrderBillOutput> BacthPrintBill(BillNumberIdDto billNumberIDList)
        {
            var outPutList = new List<BuyOrderBillOutput>();
            // One context spans the whole batch. It is passed to the assistant query, the per-bill
            // domain load, MultipleAccount, the user-define query and the batch stock query.
            using (var conn = IocManager.Resolve<IDbContextFactory>().Create())
            {
                // The IDs are joined for a single assistant query, for example [12, 15] becomes
                // "12,15". Because the result is keyed only by PID, the same product appearing in
                // different bills gets the same assistant list.
                var billIdstr = string.Join(",", billNumberIDList.BillNumerId);
                var assistant = ptypeAsBillApp.GetCustomAssistantWithPID(billIdstr, 301, conn);
                for (int i = 0; i < billNumberIDList.BillNumerId.Count; i++)
                {
                    long billNumberID = billNumberIDList.BillNumerId[i];
                    // Bills are loaded and mapped in the order of the input list, and outPutList
                    // keeps that order.
                    var opEntity = BuyOrderBillDomainService.BacthPrintBill(billNumberID, conn);
                    var appReult = mapper.Map<BuyOrderBillOutput>(opEntity);

                    // The balance lookup still runs once per bill through appService and is not
                    // given the shared context.
                    var arapData = appService.GetBtypeArapInfo(appReult.BID, appReult.SID, appReult.CID, this.Configuration.BillType);
                    appReult.ARTotal = arapData.ARTotal;
                    appReult.APTotal = arapData.APTotal;
                    appReult.PreARTotal = arapData.PreARTotal;
                    appReult.PreAPTotal = arapData.PreAPTotal;
                    appReult.ArapBalance = arapData.ArapBalance;
                    appReult.AparBalance = arapData.AparBalance;

                    var detailData = appReult.Details ?? new List<BuyOrderBillOutputDetail>();
                    // A fresh provider is created for each bill, and MultipleAccount binds that
                    // bill's header fields through it.
                    var DBT = new QueryBillUserDefineDataProvider();
                    MultipleAccount(appReult, DBT, conn);
                    if (detailData.Count > 0)
                    {
                        var dTPq = new QueryBillUserDefineDetailsDto
                        {
                            BillNumberId = appReult.BillNumberID,
                            BillType = appReult.BillType
                        };
                        // This is the list variant that takes the shared context, unlike the
                        // GetDetailsData call in LoadBill. It is run once per bill that has
                        // details.
                        IList<BillUserDefineEntity> getDetails = DBT.GetDetailsDataList(dTPq, conn);
                        detailData.ForEach(item =>
                        {
                            DBT.SetUserDefineDetailsDataBinder<BuyOrderBillOutputDetail>(getDetails, item);
                            var assistantResult = new List<Assistant>();
                            if (assistant.TryGetValue(item.PID, out assistantResult))
                            {
                                item.CustomAssistantUnits = assistantResult;
                                item.CustomAssistantUnit = ptypeAsBillApp.ConvertAssistant(item.Qty ?? 0, assistantResult);
                            }
                        });
                    }
                    // Same Gridtype fallback as LoadBill. Stock fields are still unset at this
                    // point.
                    appReult.GridType = UserConfigSetting.Gridtype > 0 ? UserConfigSetting.Gridtype : 3;
                    outPutList.Add(appReult);
                }
                // Stock is queried only after every bill is mapped, in one call over the whole
                // list, so the stock data can be matched per line below.
                var stockDatas = BacthMultGoodsStocksQTYAndVirtualStockQty(outPutList,conn);
                foreach (var item in outPutList)
                {
                    // Details is read here without the null fallback used above, so a bill mapped
                    // with null Details is skipped at this point.
                    if (item.Details != null && item.Details.Count > 0)
                    {
                        item.Details.ForEach(data => {
                            // The lookup key combines the line's product, stock, batch, date,
                            // cargo, unit and cost fields with the bill's type and SID. A quantity
                            // is found only when the batch query builds its dictionary keys with
                            // exactly this order and these separators, so changing the format here
                            // breaks the match.
                            if (stockDatas.TryGetValue($"{data.PID}-{item.BillType}-{item.SID}-{data.KID}-{data.ItemID}-{data.ProduceDate}-{data.ValidDate}-{data.CargoID}-{data.GoodsNumber}{data.UID}-{data.MUID}-{data.GoodsCostPrice}",out var stock))
                            {
                                // A matched key clears both quantities to zero first, so a key
                                // that maps to a null entry leaves the line at zero. Unmatched
                                // lines keep their mapped values.
                                data.VirtualstockQty = default(decimal);
                                data.AccountQty = default(decimal);
                                if(stock != null)
                                {
                                    data.VirtualstockQty = stock.VirtualStockQTY;
                                    data.AccountQty = stock.AccountQTY;
                                }
                                
                            }
                        });
                    }
                }
                
               
            }
            return outPutList;
        }
        /// <summary>
        /// 多账套读取
        /// </summary>
        /// <param name="appReult"></param>
        /// <param name="DBT"></param>
        /// <param name="conn"></param>
        private void MultipleAccount(BuyOrderBillOutput appReult, QueryBillUserDefineDataProvider DBT, IDbContext conn)
        {
            // The account service is resolved from the container on each call and uses the
            // caller's context. The caller owns that context and disposes it.
            var mulAccountService = IocManager.Resolve<MultipleAccountAsBillService>();
            // IfMulAccount is converted from bool to 1 or 0 for the query. AId, BillnumberId and
            // BillType select which account details are returned.
            var multipleAccountQueryParams = new MultipleAccountQueryParams
            {
                AId = appReult.AID,
                BillnumberId = appReult.BillNumberID,
                BillType = (int)appReult.BillType,
                IfMulAccount = appReult.IfMulAccount ? 1 : 0
            };
            appReult.MultAType = mulAccountService.GetAtypeDetails(conn, multipleAccountQueryParams);
            // Header-level user-defined fields are bound onto appReult using the bill ID, bill
            // type and the party, department, employee and store IDs. This call does not receive
            // the context.
            DBT.UserDefineIndexDataBind<BuyOrderBillOutput>(new QueryBillSelectorIndexDto
            {
                BId= appReult.BID ,
                BillNumberId = appReult.BillNumberID,
                BillType     = appReult.BillType,
                DealBId      = appReult.DealBID,
                DId          = appReult.DID,
                EId          = appReult.EID,
                KId          = appReult.KID
            }, appReult);
        }
    }
}
