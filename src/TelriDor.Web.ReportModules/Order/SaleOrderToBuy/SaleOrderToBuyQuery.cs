/*
 * Serves a sales order execution report: it fills the page context with default dates, feature
 * switches, permissions and a currency list, then offers AJAX actions that turn selected sales
 * order lines into purchase orders, purchase receipts or sales outbound bills. Each generating
 * action first re-reads the chosen lines from Bill_OrderBill, reports lines that are done or
 * stopped, and works only on the rest. Purchase generation copies sale order details into a buy
 * input, picks warehouses and cargo, cuts each line's quantity by real or virtual stock according
 * to tonum, and passes whatever lines remain to a buy application service. Sales outbound
 * generation is handed to a stored procedure, and its output parameters are turned into messages.
 * The generating actions collect BillOutputPro messages and turn exceptions into messages, while
 * the status checks return integers read by single SQL queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.ReportModules.Common.Dtos;
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.Core.Sale.SaleOrderBill.Domain;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using JalviTec.ORM;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;

namespace TelriDor.Web.ReportModules.Order.SaleOrderToBuy
{
    /// <summary>
    /// Report controller for this page; the pageParams it hands to the data provider and the
    /// WebMethod-marked members below are what the page works with.
    /// </summary>
    public class SaleOrderToBuyQuery : ReportBaseController<SaleOrderToBuyQueryPageParam>
    {
        public override void Initialize()
        {
            // Base initialization runs first, so any key set below replaces a same-named key the
            // base may have written.
            base.Initialize();
            //默认搜索日期
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["showStype"] = UserConfigSetting.IfSType;

            // The data provider gets the page parameters held at initialization time and supplies
            // the report rows.
            Context["DataSource"] = new SaleOrderToBuyQueryDataProvider(pageParams);
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;

            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate;
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate;
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;

            Context["isPrint"] = LimitSetting.LIMIT_SALEORDERBUYQUERYREPORT_PRINT;  //打印权限
            Context["isExport"] = LimitSetting.LIMIT_SALEORDERBUYQUERYREPORT_EXPORT;//导出权限
            // Each price mask is an empty string when the user holds the matching price
            // permission, and four asterisks when they do not.
            Context["ReplaceCostPrice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            Context["ReplaceSalePrice"] = LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";

            // HasTax is true only when Gridtype is 1 or 4; every other value, zero included, gives
            // false.
            Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4 ? true : false;
            // The currency picker is filled only in foreign-currency mode; otherwise CurrencyList
            // is null, so the page must cope with a null list.
            if (UserConfigSetting.IsForeignCurrency)
            {
                Context["IsVisibleCID"] = true;
                Context["CurrencyList"] = GetAC_CURRENCY();
            }
            else
            {
                Context["IsVisibleCID"] = false;
                Context["CurrencyList"] = null;
            }

            Context["IsFreeItem"] = UserConfigSetting.IsFreeItem;
            Context["BillSettings_UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;

            // This switch comes from a permission, not from a user setting, unlike most of the
            // keys above.
            Context["IsShowOrderToBill"] = LimitSetting.LIMIT_UNCOMPLETE_SALEORDERBILL_TO_SALEBILL;
        }

        /// <summary>
        /// Returns non-deleted currencies with the highest sysrow first, plus one synthetic entry
        /// at the top. Each row carries cid, cfullname and rate.
        /// </summary>
        private IHashObjectList GetAC_CURRENCY()
        {
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = @"SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency WHERE Deleted = 0 order by sysrow desc";
                var list = ctx.Select(sql);

                // The "all currencies" entry is added after the query, so the sort does not move
                // it; it has cid 0 and no rate.
                list.Insert(0, new HashObject
                {
                    {"cid", 0},
                    {"cfullname", "所有币种"},
                });

                return list;
            }
        }

        /// <summary>
        /// The PageID string is the same name as the query permission used by the page.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_SALEORDERBUYQUERYREPORT_QUERY",
                PageTitle = "销售订单执行情况查询"
            };
        }

        #region  订单转采购订单
        /// <summary>
        /// 订单转采购订单
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public List<BillOutputPro> OrderToBuyBill(List<int> BillNumberIDList, int billtype, int tonum, int eid, int did, int kid, int cargoid, bool issupplier, int showtype)
        {
            // Result messages build up in this list in order: rejected lines first, then either an
            // early-exit note or the generation outcome. showtype 1 means BillNumberIDList holds
            // bill numbers; any other value means it holds Bill_OrderBill row IDs.
            List<BillOutputPro> list = new List<BillOutputPro> { };
            // Holds the raw input list at first; once the usable lines are known it is replaced by
            // their row IDs.
            string ids = string.Join(",", BillNumberIDList);
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {

                    //验证是否能生单
                    string sql = "select a.Id,a.isstop,a.isdone,b.billcode,p.fullname from Bill_OrderBill a inner join bill_orderindex b on a.billnumberid=b.billnumberid and a.billtype=b.billtype inner join Bas_PType p on a.pid=p.pid where a.id in (select a from dbo.f_split(@ids,',')) and a.billtype=300";
                    // With showtype 1, each number matches every line of that bill by
                    // billnumberid; otherwise each number matches one line by Id. Both forms keep
                    // only billtype 300 rows.
                    if (showtype == 1) //按编号展示
                    {
                        sql = "select a.Id,a.isstop,a.isdone,b.billcode,p.fullname from Bill_OrderBill a inner join bill_orderindex b on a.billnumberid=b.billnumberid and a.billtype=b.billtype inner join Bas_PType p on a.pid=p.pid where a.billnumberid in (select a from dbo.f_split(@billnumberids,',')) and a.billtype=300";
                    }
                    // Only the parameter used by the chosen SQL text is added, so the two branches
                    // must stay in step with the two query strings.
                    SqlDbParameters para = new SqlDbParameters();
                    if (showtype == 1)
                    {
                        para.Add("@billnumberids", string.Join(",", BillNumberIDList));
                    }
                    else
                    {
                        para.Add("@ids", string.Join(",", BillNumberIDList));
                    }

                    var checklist = ctx.Query(sql, para);
                    // A line that is both done and stopped yields one message, and that message
                    // says "done", because isdone is tested first.
                    var failList = checklist.Where(a => a.isdone || a.isstop).ToList();

                    if (failList != null && failList.Any())
                    {
                        foreach (var fail in failList)
                        {
                            list.Add(new BillOutputPro()
                            {
                                Result = BillOutputStatus.Fail,
                                data = fail.isdone ? string.Format("单据【{0}】已完成，无法生单！", fail.billcode) : string.Format("单据【{0}】已被中止，请取消中止后重试！", fail.billcode)
                            });
                        }
                    }

                    // Example: three selected lines, one of them done, give one Fail message, and
                    // the other two go on. If none are usable, the method returns at once with
                    // only the rejections and a summary.
                    var filterList = checklist.Where(a => !a.isdone && !a.isstop).ToList();
                    if (!filterList.Any())
                    {
                        list.Add(new BillOutputPro()
                        {
                            Result = BillOutputStatus.Overview,
                            data = "没有可供生成的明细！请重试！"
                        });

                        return list;
                    }

                    // From here on, ids holds Bill_OrderBill row IDs whatever showtype was, and
                    // this is the form LoadBillDetailsByIds receives.
                    ids = string.Join(",", filterList.Select(a => a.Id));

                    //获取仓库
                    if (cargoid <= 0 && kid > 0)
                    {
                        // When a warehouse is given without a cargo, that warehouse's default
                        // cargo is used, or 0 if it has none. When kid is 0 or less, the cargoid
                        // passed in is left as it is.
                        var cargoObj = ctx.QueryFirstOrDefault("select cargoid from Bas_CargoType where kid=@kid and isdefault=1", new
                        {
                            kid = kid
                        });
                        cargoid = cargoObj != null ? cargoObj.cargoid : 0;
                    }

                    // Only BUYORDER_VCHTYPE produces a purchase order; any other billtype value
                    // produces a purchase receipt.
                    BillBatchHandleResult result = null;
                    if (billtype == (int)BillType.BUYORDER_VCHTYPE)
                    {
                        // The last argument is the first number as passed in, not the first usable
                        // one. With showtype other than 0 it is read as a bill number to fetch the
                        // header warehouse, and it is 0 for an empty list.
                        result = GenerateBuyOrderBill(ids, tonum, eid, did, kid, cargoid, issupplier, showtype, list, BillNumberIDList.FirstOrDefault());
                    }
                    else
                    {
                        result = GenerateBuyBill(ids, tonum, eid, did, kid, cargoid, issupplier, showtype, list, BillNumberIDList.FirstOrDefault());
                    }

                    if (result != null && result.State == BillHandleState.Success)
                    {
                        // On success, MetaData is read as a list of generated bill codes, and each
                        // code becomes its own Overview entry marked IsOk.
                        var data = result.MetaData as List<string>;
                        if (data != null && data.Count > 0)
                        {
                            list.AddRange(data.Select(a => new BillOutputPro
                            {
                                IsOk = true,
                                Result = BillOutputStatus.Overview,
                                data = (billtype == (int)BillType.BUYORDER_VCHTYPE ? "生成的采购订单" : "生成的采购入库单") + "单据编号为:" + a
                            }));
                        }
                        else
                        {
                            // A success with no codes is reported as "nothing to generate, stock
                            // already covers the ordered quantities".
                            list.Add(new BillOutputPro
                            {
                                Result = BillOutputStatus.Overview,
                                data = "勾选单据原单数量都小于库存数量，不需要生成!"
                            });
                        }
                    }
                    else
                    {
                        // Any other outcome adds a general failure summary, followed by the
                        // service's message as a Fail entry.
                        list.Add(new BillOutputPro
                        {
                            Result = BillOutputStatus.Overview,
                            data = "生单失败，详情请查看详情页！"
                        });
                        list.Add(new BillOutputPro
                        {
                            Result = BillOutputStatus.Fail,
                            data = result.Message
                        });
                    }

                }
                catch (Exception ex)
                {
                    // An exception becomes one Overview entry holding its message, added after any
                    // rejection entries already in the list, so those are kept.
                    list.Add(new BillOutputPro
                    {
                        Result = BillOutputStatus.Overview,
                        data = string.Format("{0}", ex.Message)
                    });
                }
            }

            return list;
        }

        /// <summary>
        /// Builds a BuyOrderBillInput from the selected sale order lines, sets the warehouse and
        /// header values, trims quantities by the chosen stock mode, and saves through the purchase
        /// order service. When no line survives the quantity step, it returns a new, empty
        /// BillBatchHandleResult without calling the service. Per-line skip messages go into reOut.
        /// </summary>
        private BillBatchHandleResult GenerateBuyOrderBill(string ids, int tonum, int eid, int did, int kid, int cargid, bool issupplier, int showtype, List<BillOutputPro> reOut, long firstBillnumberid = 0)
        {
            ISaleOrderBillDomainService salebillTool = IocInstance.Resolve<ISaleOrderBillDomainService>();

            // The base currency is the Ac_Currency row with Sysrow 1; its cid and rate become the
            // header currency and rate.
            var base_currency = GetBaseCurrency();

            //获取选中的满足条件的明细
            var details = salebillTool.LoadBillDetailsByIds(ids);

            //拼接参数
            BuyOrderBillInput input = new BuyOrderBillInput();
            input.PrePriceNum = 0;

            //知否需要修改仓库
            int cargoid = 0;
            // With no warehouse given: showtype 0 takes the first detail's warehouse and cargo,
            // and any other showtype reads the sale order index of firstBillnumberid. With a
            // warehouse given, only the header KID is set, and cargoid stays 0 because the lines
            // use cargid instead.
            if (kid <= 0)
            {
                if (showtype == 0) //按明细展示
                {
                    input.KID = details.FirstOrDefault().KID;
                    cargoid = details.FirstOrDefault().CargoID;
                }
                else
                {
                    var index = salebillTool.LoadBillIndexById(firstBillnumberid);
                    input.KID = index.KID;
                    cargoid = index.CargoId;
                }
            }
            else
            {
                input.KID = kid;
            }

            input.BillNumberId = -1;
            // The source bill and its type come from the first detail only, so when several sale
            // orders are selected the header links to the first one.
            input.FromBillNumberID = details.FirstOrDefault().BillNumberID;
            input.FromBillType = (BillType)details.FirstOrDefault().BillType;
            // The bill date is the current time formatted by FormatCN when the method runs.
            input.BillDate = DateTime.Now.FormatCN();
            input.SID = UserInfoSetting.SID;
            input.SFullName = UserInfoSetting.SFullName;

            input.Billtype = BillType.BUYORDER_VCHTYPE;
            input.ImportType = -859;
            input.GenerateBill = true;
            input.CID = (int)base_currency["cid"];
            input.Rate = (decimal)base_currency["rate"];
            input.Maker = SessionManager.EID;
            input.MakerName = SessionManager.UserName;
            input.Discount = UserConfigSetting.ZekouValue;
            input.Tax = UserConfigSetting.Alltaxrate;
            input.EID = eid;
            // The department is kept only when an employee is given; an eid of 0 or less forces
            // DID to 0.
            input.DID = eid > 0 ? did : 0;

            //配置映射
            var config = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<SaleOrder_LoadBillOutputDetailEntity, BuyOrderInputDetail>();
            });
            IMapper dtoMapper = config.CreateMapper();

            // The multi-stock setting for purchase orders decides whether lines may keep their own
            // warehouses when no warehouse was chosen.
            bool isMockCnt = MulStockSetting.GetIsMulStock(BillType.BUYORDER_VCHTYPE);
            var details_dto = new List<BuyOrderInputDetail>();
            int idx = 0;
            // idx counts lines from 0 and sets both __RowIndex and ShowOrder, so the line order
            // follows the order in which LoadBillDetailsByIds returns the details.
            foreach (var item in details)
            {
                var buybill_detail = dtoMapper.Map<BuyOrderInputDetail>(item);
                //清空默认值
                buybill_detail.ID = 0;
                // With ID reset, each line is saved as a new row; the source row ID, bill number
                // and bill type in the From fields keep the link back to the sale order line.
                buybill_detail.FromBillID = item.ID;
                buybill_detail.FromBillNumberID = item.BillNumberID;
                buybill_detail.FromBillType = (BillType)item.BillType;

                //判断是否取仓库
                if (kid <= 0)
                {
                    // Example of the single-stock case: the header is warehouse 3, taken from the
                    // first detail. A line in warehouse 5 moves to warehouse 3 and takes the
                    // header's cargoid, while a line already in warehouse 3 keeps its own cargo.
                    // In multi-stock mode, every line keeps its own warehouse and cargo.
                    if (isMockCnt)
                    {
                        buybill_detail.KID = item.KID;
                        buybill_detail.CargoID = item.CargoID;
                    }
                    else
                    {
                        if (item.KID == input.KID.Value)
                        {
                            buybill_detail.KID = item.KID;
                            buybill_detail.CargoID = item.CargoID;
                        }
                        else
                        {
                            buybill_detail.KID = input.KID.Value;
                            buybill_detail.CargoID = cargoid;
                        }
                    }
                }
                else
                {
                    // With an explicit warehouse, every line goes to that warehouse and to cargid,
                    // which the caller fills with the warehouse's default cargo or 0.
                    buybill_detail.KID = kid;
                    buybill_detail.CargoID = cargid;
                }

                // Prices start at zero under a fixed price-source label, and discount and tax come
                // from user settings rather than from the sale line. IsGift is cleared even when
                // the sale line was a gift.
                buybill_detail.PriceSource = "预设进价1";
                buybill_detail.IsGift = false;
                buybill_detail.Price = 0;
                buybill_detail.MPrice = 0;
                buybill_detail.Discount = UserConfigSetting.ZekouValue;
                buybill_detail.Tax = UserConfigSetting.Alltaxrate;
                // The source bill code is appended to the remarks. Example: remarks "rush" and
                // code A1 give "rush:A1", while blank remarks give "A1".
                if (!string.IsNullOrWhiteSpace(buybill_detail.Remarks))
                {
                    buybill_detail.Remarks += ":";
                }
                buybill_detail.Remarks += item.BillCode;
                buybill_detail.__RowIndex = idx;
                buybill_detail.ShowOrder = idx++;
                // Rate takes the sale line's MUnitRate and is later the divisor that turns Qty
                // into MQty.
                buybill_detail.Rate = item.MUnitRate;
                buybill_detail.FloatUnitRate = item.FloatUnitRate;

                buybill_detail.FullName = item.FullName;
                buybill_detail.FromBillCode = item.BillCode;

                details_dto.Add(buybill_detail);
            }

            input.Details = details_dto;

            // The quantity step changes input.Details. tonum 0 replaces it with a filtered copy,
            // tonums 1 to 4 remove entries from the same list, and skip messages go to reOut.
            BuyOrderBillGenerateDealWithQty(input, tonum, reOut);

            // This check runs after quantity trimming, so lines dropped there never reach the
            // service.
            if (input.Details.Any())
            {
                var service = IocInstance.Resolve<IBuyOrderBillAppService>();
                // The service is bound to the purchase order type before BatchGenerateSave, and
                // issupplier is passed through unchanged.
                service.Bind(BillType.BUYORDER_VCHTYPE);
                return service.BatchGenerateSave(input, issupplier);
            }
            else
            {
                return new BillBatchHandleResult();
            }
        }

        /// <summary>
        /// Sets how many units each purchase line orders. tonum 0 drops lines whose quantity is
        /// null or not positive. tonum 1 and 2 subtract book stock, per warehouse or across all
        /// warehouses. tonum 3 and 4 work from virtual stock, per warehouse or across all
        /// warehouses. Any other tonum leaves the lines unchanged. Stock is fetched once and
        /// reduced line by line, so stock shared by several lines is not counted twice.
        /// </summary>
        private void BuyOrderBillGenerateDealWithQty(BuyOrderBillInput input, int tonum, List<BillOutputPro> reOut)
        {
            IPublicAppService pservice = IocInstance.Resolve<IPublicAppService>();
            List<PtypeStockDto> stockList = new List<PtypeStockDto>();
            // purList is the same list object as input.Details, so RemoveAt on it removes lines
            // from the input itself.
            var purList = input.Details;

            if (tonum == 0)
            {
                // Example: a line with null Qty is treated as 0 and dropped, and no message is
                // added for it.
                input.Details = input.Details.Where(a => (a.Qty ?? 0) > 0).ToList();
            }
            else if (tonum == 1)
            {
                // Each line asks for stock keyed by product, warehouse, item (null becomes 0) and
                // goods number; PID.Value requires every line to have a product.
                stockList = pservice.MultGoodsStocksQTYAndVirtualStockQtyNotDate(purList.Select(a => new PtypeStockDto
                {
                    PID = a.PID.Value,
                    KID = a.KID,
                    ItemID = a.ItemID ?? 0,
                    GoodsNumber = a.GoodsNumber
                }).ToList()).ToList();
                // After RemoveAt, i is decremented so the line that moved into slot i is checked
                // next instead of being skipped.
                for (int i = 0; i < purList.Count; i++)
                {
                    // The ordered quantity is captured before Qty may be overwritten, so the stock
                    // is reduced by the full ordered amount.
                    decimal? qty = purList[i].Qty;
                    var stock = stockList.FirstOrDefault(b => b.PID == purList[i].PID && b.KID == purList[i].KID && b.ItemID == purList[i].ItemID && b.GoodsNumber == purList[i].GoodsNumber); //库存数

                    #region //实采数量 = 订单总数量 - 库存数（保质期、序列号根据库存数量）
                    // Example: two lines for the same product and warehouse order 5 and 4, with
                    // book stock 7. The first gives 5-7=-2 and is dropped, leaving stock 2. The
                    // second gives 4-2=2, so it orders 2 and stock becomes max(2-4,0)=0. A null
                    // Qty makes hasQty null, the comparison is false, and the line is dropped.
                    decimal? hasQty = purList[i].Qty - stock.AccountQTY;
                    //剩余部分生单
                    if (hasQty > 0)
                    {
                        purList[i].Qty = hasQty;
                        // Example: Qty 12 with Rate 6 gives MQty 2, rounded by ToQty. FloatQty is
                        // recalculated only when FloatUnitRate is positive.
                        purList[i].MQty = (purList[i].Qty / purList[i].Rate).ToQty();
                        if (purList[i].FloatUnitRate != null && purList[i].FloatUnitRate > 0)
                            purList[i].FloatQty = (purList[i].Qty / purList[i].FloatUnitRate).ToQty();
                    }
                    else //无需生单
                    {
                        // The skip message names the source sale order code and the product's full
                        // name.
                        reOut.Add(new BillOutputPro { Result = BillOutputStatus.Fail, data = string.Format("【{0}.{1}】库存商品足够，不需要生单！", purList[i].FromBillCode, purList[i].FullName) });
                        purList.RemoveAt(i);
                        i--;
                    }
                    #endregion

                    #region //库存变化
                    // Stock is floored at zero and is also reduced for lines that were dropped,
                    // because qty holds their full ordered amount.
                    stock.AccountQTY = (stock.AccountQTY - qty < 0) ? 0 : (stock.AccountQTY - qty);
                    #endregion
                }


            }
            else if (tonum == 2)
            {
                // tonum 2 sends no warehouse in the request or the match, so stock is pooled
                // across warehouses by product, item and goods number.
                stockList = pservice.MultGoodsAllStocksQTYAndVirtualAllStockQtyNotDate(purList.Select(a => new PtypeStockDto
                {
                    PID = a.PID.Value,
                    ItemID = a.ItemID ?? 0,
                    GoodsNumber = a.GoodsNumber
                }).ToList()).ToList();

                for (int i = 0; i < purList.Count; i++)
                {
                    decimal? qty = purList[i].Qty;
                    var stock = stockList.FirstOrDefault(b => b.PID == purList[i].PID && b.ItemID == purList[i].ItemID && b.GoodsNumber == purList[i].GoodsNumber); //库存数

                    #region //实采数量 = 订单总数量 - 库存数（保质期、序列号根据库存数量）
                    decimal? hasQty = purList[i].Qty - stock.AccountQTY;
                    //剩余部分生单
                    if (hasQty > 0)
                    {
                        purList[i].Qty = hasQty;
                        purList[i].MQty = (purList[i].Qty / purList[i].Rate).ToQty();
                        if (purList[i].FloatUnitRate != null && purList[i].FloatUnitRate > 0)
                            purList[i].FloatQty = (purList[i].Qty / purList[i].FloatUnitRate).ToQty();
                    }
                    else //无需生单
                    {
                        reOut.Add(new BillOutputPro { Result = BillOutputStatus.Fail, data = string.Format("【{0}.{1}】库存商品足够，不需要生单！", purList[i].FromBillCode, purList[i].FullName) });
                        purList.RemoveAt(i);
                        i--;
                    }
                    #endregion

                    #region //库存变化
                    stock.AccountQTY = (stock.AccountQTY - qty < 0) ? 0 : (stock.AccountQTY - qty);
                    #endregion
                }
            }
            else if (tonum == 3)
            {
                // tonum 3 fetches per-warehouse figures like tonum 1, but reads and reduces
                // VirtualStockQTY instead of AccountQTY.
                stockList = pservice.MultGoodsStocksQTYAndVirtualStockQtyNotDate(purList.Select(a => new PtypeStockDto
                {
                    PID = a.PID.Value,
                    KID = a.KID,
                    ItemID = a.ItemID ?? 0,
                    GoodsNumber = a.GoodsNumber
                }).ToList()).ToList();

                for (int i = 0; i < purList.Count; i++)
                {
                    decimal? qty = purList[i].Qty;
                    var stock = stockList.FirstOrDefault(b => b.PID == purList[i].PID && b.KID == purList[i].KID && b.ItemID == purList[i].ItemID && b.GoodsNumber == purList[i].GoodsNumber); //库存数

                    #region //实采数量 = 订单总数量 - 虚库存数（保质期、序列号根据库存数量）
                    decimal? hasQty = purList[i].Qty - (stock.VirtualStockQTY + purList[i].Qty);
                    //剩余部分生单
                    if (hasQty > 0)
                    {
                        purList[i].Qty = hasQty;
                        purList[i].MQty = (purList[i].Qty / purList[i].Rate).ToQty();
                        if (purList[i].FloatUnitRate != null && purList[i].FloatUnitRate > 0)
                            purList[i].FloatQty = (purList[i].Qty / purList[i].FloatUnitRate).ToQty();
                    }
                    else //无需生单
                    {
                        reOut.Add(new BillOutputPro { Result = BillOutputStatus.Fail, data = string.Format("【{0}.{1}】库存商品足够，不需要生单！", purList[i].FromBillCode, purList[i].FullName) });
                        purList.RemoveAt(i);
                        i--;
                    }
                    #endregion

                    #region //虚库存变化
                    // Virtual stock is reduced by each line's full ordered quantity and floored at
                    // zero, so later lines for the same key see less.
                    stock.VirtualStockQTY = (stock.VirtualStockQTY - qty < 0) ? 0 : (stock.VirtualStockQTY - qty);
                    #endregion
                }
            }
            else if (tonum == 4)
            {
                // tonum 4 is the all-warehouse form of tonum 3, matching without the warehouse.
                stockList = pservice.MultGoodsAllStocksQTYAndVirtualAllStockQtyNotDate(purList.Select(a => new PtypeStockDto
                {
                    PID = a.PID.Value,
                    ItemID = a.ItemID ?? 0,
                    GoodsNumber = a.GoodsNumber
                }).ToList()).ToList();
                for (int i = 0; i < purList.Count; i++)
                {
                    decimal? qty = purList[i].Qty;
                    var stock = stockList.FirstOrDefault(b => b.PID == purList[i].PID && b.ItemID == purList[i].ItemID && b.GoodsNumber == purList[i].GoodsNumber); //库存数

                    #region //实采数量 = 订单总数量 - 虚库存数（保质期、序列号根据库存数量）
                    decimal? hasQty = purList[i].Qty - (stock.VirtualStockQTY + purList[i].Qty);
                    //剩余部分生单
                    if (hasQty > 0)
                    {
                        purList[i].Qty = hasQty;
                        purList[i].MQty = (purList[i].Qty / purList[i].Rate).ToQty();
                        if (purList[i].FloatUnitRate != null && purList[i].FloatUnitRate > 0)
                            purList[i].FloatQty = (purList[i].Qty / purList[i].FloatUnitRate).ToQty();
                    }
                    else //无需生单
                    {
                        reOut.Add(new BillOutputPro { Result = BillOutputStatus.Fail, data = string.Format("【{0}.{1}】库存商品足够，不需要生单！", purList[i].FromBillCode, purList[i].FullName) });
                        purList.RemoveAt(i);
                        i--;
                    }
                    #endregion

                    #region //虚库存变化
                    stock.VirtualStockQTY = (stock.VirtualStockQTY - qty < 0) ? 0 : (stock.VirtualStockQTY - qty);
                    #endregion
                }
            }
        }

        #endregion

        #region  订单转采购入库单

        /// <summary>
        /// Mirrors GenerateBuyOrderBill but builds a BuyBillInput for a purchase receipt. The
        /// warehouse goes into KInID, the header and every line are marked as drafts, and the
        /// result comes from the purchase receipt service, or is an empty result when no line is
        /// left.
        /// </summary>
        private BillBatchHandleResult GenerateBuyBill(string ids, int tonum, int eid, int did, int kid, int cargid, bool issupplier, int showtype, List<BillOutputPro> reOut, long firstBillnumberid = 0)
        {
            ISaleOrderBillDomainService salebillTool = IocInstance.Resolve<ISaleOrderBillDomainService>();

            var base_currency = GetBaseCurrency();

            //获取选中的满足条件的明细
            var details = salebillTool.LoadBillDetailsByIds(ids);

            //拼接参数
            BuyBillInput input = new BuyBillInput();
            input.PrePriceNum = 0;
            input.BillNumberId = -1;
            // The source bill number is cast to int for this input type; the first detail alone
            // sets the header's source bill.
            input.FromBillNumberID = (int)details.FirstOrDefault().BillNumberID;
            input.FromBillType = details.FirstOrDefault().BillType;
            input.BillDate = DateTime.Now.FormatCN();
            input.SID = UserInfoSetting.SID;
            input.SFullName = UserInfoSetting.SFullName;
            input.BillType = BillType.BUY_VCHTYPE;

            //知否需要修改仓库
            int cargoid = 0;
            // Unlike the purchase order path, showtype 0 sets only KInID and leaves cargoid at 0.
            // Lines moved into the header warehouse then get CargoID 0.
            if (kid <= 0)
            {
                if (showtype == 0) //按明细展示
                {
                    input.KInID = details.FirstOrDefault().KID;
                }
                else
                {
                    var index = salebillTool.LoadBillIndexById(firstBillnumberid);
                    input.KInID = index.KID;
                    cargoid = index.CargoId;
                }
            }
            else
            {
                input.KInID = kid;
            }

            input.ImportType = -859;
            input.CID = (int)base_currency["cid"];
            input.Rate = (decimal)base_currency["rate"];
            input.Maker = SessionManager.EID;
            input.MakerName = SessionManager.UserName;
            input.Discount = UserConfigSetting.ZekouValue;
            input.Tax = UserConfigSetting.Alltaxrate;
            input.EID = eid;
            // As with purchase orders, the department is dropped when no employee is given.
            input.DID = eid > 0 ? did : 0;
            // Draft is set here and again on every line, so the receipt is saved as a draft.
            input.Draft = true;

            //配置映射
            var config = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<SaleOrder_LoadBillOutputDetailEntity, BuyBillInputDetail>();
            });
            IMapper dtoMapper = config.CreateMapper();

            // The multi-stock switch is read for the purchase receipt type, which may differ from
            // the purchase order setting.
            bool isMockCnt = MulStockSetting.GetIsMulStock(BillType.BUY_VCHTYPE);
            var details_dto = new List<BuyBillInputDetail>();
            int idx = 0;
            foreach (var item in details)
            {
                var buybill_detail = dtoMapper.Map<BuyBillInputDetail>(item);
                //清空默认值
                buybill_detail.ID = 0;
                buybill_detail.FromBillID = item.ID;
                // The source bill number is stored as int on the receipt line, as on the header.
                buybill_detail.FromBillNumberID = (int)item.BillNumberID;
                buybill_detail.FromBillType = item.BillType;

                //判断是否取仓库
                if (kid <= 0)
                {
                    if (isMockCnt)
                    {
                        buybill_detail.KID = item.KID;
                        buybill_detail.CargoID = item.CargoID;
                    }
                    else
                    {
                        // Same rule as for purchase orders: lines in the header warehouse keep
                        // their cargo, and the others move to KInID with cargoid.
                        if (item.KID == input.KInID.Value)
                        {
                            buybill_detail.KID = item.KID;
                            buybill_detail.CargoID = item.CargoID;
                        }
                        else
                        {
                            buybill_detail.KID = input.KInID.Value;
                            buybill_detail.CargoID = cargoid;
                        }
                    }
                }
                else
                {
                    buybill_detail.KID = kid;
                    buybill_detail.CargoID = cargid;
                }

                buybill_detail.PriceSource = "预设进价1";
                buybill_detail.IsGift = false;
                buybill_detail.Price = 0;
                buybill_detail.MPrice = 0;
                buybill_detail.Discount = UserConfigSetting.ZekouValue;
                buybill_detail.Tax = UserConfigSetting.Alltaxrate;
                if (!string.IsNullOrWhiteSpace(buybill_detail.Remarks))
                {
                    buybill_detail.Remarks += ":";
                }
                // Remarks end with the source sale order code, joined by a colon when remarks were
                // not blank.
                buybill_detail.Remarks += item.BillCode;
                buybill_detail.__RowIndex = idx;
                buybill_detail.ShowOrder = idx++;
                buybill_detail.Rate = item.MUnitRate;
                buybill_detail.FloatUnitRate = item.FloatUnitRate;
                buybill_detail.Draft = true;

                buybill_detail.FullName = item.FullName;
                buybill_detail.FromBillCode = item.BillCode;

                details_dto.Add(buybill_detail);
            }

            input.Details = details_dto;

            // The overload that takes BuyBillInput runs here with the same tonum rules.
            BuyOrderBillGenerateDealWithQty(input, tonum, reOut);

            // An empty detail list after trimming skips the service call entirely.
            if (input.Details.Any())
            {
                var service = IocInstance.Resolve<IBuyBillAppService>();
                service.Bind(BillType.BUYORDER_VCHTYPE);
                return service.BatchGenerateSave(input, issupplier);
            }
            else
            {
                return new BillBatchHandleResult();
            }
        }

        /// <summary>
        /// Same quantity algorithm as the purchase order overload, applied to BuyBillInputDetail
        /// lines. Stock is requested with KID.Value, so every line must have a warehouse by this
        /// point.
        /// </summary>
        private void BuyOrderBillGenerateDealWithQty(BuyBillInput input, int tonum, List<BillOutputPro> reOut)
        {
            IPublicAppService pservice = IocInstance.Resolve<IPublicAppService>();
            List<PtypeStockDto> stockList = new List<PtypeStockDto>();
            var purList = input.Details;

            if (tonum == 0)
            {
                input.Details = input.Details.Where(a => (a.Qty ?? 0) > 0).ToList();
            }
            else if (tonum == 1)
            {
                // The request sends product, warehouse, item (null as 0) and goods number for each
                // line.
                stockList = pservice.MultGoodsStocksQTYAndVirtualStockQtyNotDate(purList.Select(a => new PtypeStockDto
                {
                    PID = a.PID.Value,
                    KID = a.KID.Value,
                    ItemID = a.ItemID ?? 0,
                    GoodsNumber = a.GoodsNumber
                }).ToList());
                // Lines are removed in place with i stepped back, as in the purchase order
                // overload.
                for (int i = 0; i < purList.Count; i++)
                {
                    decimal? qty = purList[i].Qty;
                    var stock = stockList.FirstOrDefault(b => b.PID == purList[i].PID && b.KID == purList[i].KID && b.ItemID == purList[i].ItemID && b.GoodsNumber == purList[i].GoodsNumber); //库存数

                    #region //实采数量 = 订单总数量 - 库存数（保质期、序列号根据库存数量）
                    // Example: ordered 10 with book stock 4 gives 6, so the receipt line is cut to
                    // 6 and the stock for that key drops to 0.
                    decimal? hasQty = purList[i].Qty - stock.AccountQTY;
                    //剩余部分生单
                    if (hasQty > 0)
                    {
                        purList[i].Qty = hasQty;
                        purList[i].MQty = (purList[i].Qty / purList[i].Rate).ToQty();
                        if (purList[i].FloatUnitRate != null && purList[i].FloatUnitRate > 0)
                            purList[i].FloatQty = (purList[i].Qty / purList[i].FloatUnitRate).ToQty();
                    }
                    else //无需生单
                    {
                        reOut.Add(new BillOutputPro { Result = BillOutputStatus.Fail, data = string.Format("【{0}.{1}】库存商品足够，不需要生单！", purList[i].FromBillCode, purList[i].FullName) });
                        purList.RemoveAt(i);
                        i--;
                    }
                    #endregion

                    #region //库存变化
                    // Book stock is reduced by the full ordered quantity, floored at zero, so
                    // later lines for the same key see less.
                    stock.AccountQTY = (stock.AccountQTY - qty < 0) ? 0 : (stock.AccountQTY - qty);
                    #endregion
                }
            }
            else if (tonum == 2)
            {
                // Across all warehouses: no KID is sent or matched.
                stockList = pservice.MultGoodsAllStocksQTYAndVirtualAllStockQtyNotDate(purList.Select(a => new PtypeStockDto
                {
                    PID = a.PID.Value,
                    ItemID = a.ItemID ?? 0,
                    GoodsNumber = a.GoodsNumber
                }).ToList());

                for (int i = 0; i < purList.Count; i++)
                {
                    decimal? qty = purList[i].Qty;
                    var stock = stockList.FirstOrDefault(b => b.PID == purList[i].PID && b.ItemID == purList[i].ItemID && b.GoodsNumber == purList[i].GoodsNumber); //库存数

                    #region //实采数量 = 订单总数量 - 库存数（保质期、序列号根据库存数量）
                    decimal? hasQty = purList[i].Qty - stock.AccountQTY;
                    //剩余部分生单
                    if (hasQty > 0)
                    {
                        purList[i].Qty = hasQty;
                        purList[i].MQty = (purList[i].Qty / purList[i].Rate).ToQty();
                        if (purList[i].FloatUnitRate != null && purList[i].FloatUnitRate > 0)
                            purList[i].FloatQty = (purList[i].Qty / purList[i].FloatUnitRate).ToQty();
                    }
                    else //无需生单
                    {
                        reOut.Add(new BillOutputPro { Result = BillOutputStatus.Fail, data = string.Format("【{0}.{1}】库存商品足够，不需要生单！", purList[i].FromBillCode, purList[i].FullName) });
                        purList.RemoveAt(i);
                        i--;
                    }
                    #endregion

                    #region //库存变化
                    stock.AccountQTY = (stock.AccountQTY - qty < 0) ? 0 : (stock.AccountQTY - qty);
                    #endregion
                }
            }
            else if (tonum == 3)
            {
                // Per-warehouse virtual stock, used like tonum 3 in the purchase order overload.
                stockList = pservice.MultGoodsStocksQTYAndVirtualStockQtyNotDate(purList.Select(a => new PtypeStockDto
                {
                    PID = a.PID.Value,
                    KID = a.KID.Value,
                    ItemID = a.ItemID ?? 0,
                    GoodsNumber = a.GoodsNumber
                }).ToList());

                for (int i = 0; i < purList.Count; i++)
                {
                    decimal? qty = purList[i].Qty;
                    var stock = stockList.FirstOrDefault(b => b.PID == purList[i].PID && b.KID == purList[i].KID && b.ItemID == purList[i].ItemID && b.GoodsNumber == purList[i].GoodsNumber); //库存数

                    #region //实采数量 = 订单总数量 - 虚库存数（保质期、序列号根据库存数量）
                    decimal? hasQty = purList[i].Qty - (stock.VirtualStockQTY + purList[i].Qty);
                    //剩余部分生单
                    if (hasQty > 0)
                    {
                        purList[i].Qty = hasQty;
                        purList[i].MQty = (purList[i].Qty / purList[i].Rate).ToQty();
                        if (purList[i].FloatUnitRate != null && purList[i].FloatUnitRate > 0)
                            purList[i].FloatQty = (purList[i].Qty / purList[i].FloatUnitRate).ToQty();
                    }
                    else //无需生单
                    {
                        reOut.Add(new BillOutputPro { Result = BillOutputStatus.Fail, data = string.Format("【{0}.{1}】库存商品足够，不需要生单！", purList[i].FromBillCode, purList[i].FullName) });
                        purList.RemoveAt(i);
                        i--;
                    }
                    #endregion

                    #region //虚库存变化
                    // Virtual stock drops by the full ordered quantity, never below zero.
                    stock.VirtualStockQTY = (stock.VirtualStockQTY - qty < 0) ? 0 : (stock.VirtualStockQTY - qty);
                    #endregion
                }
            }
            else if (tonum == 4)
            {
                // All-warehouse virtual stock, matched on product, item and goods number.
                stockList = pservice.MultGoodsAllStocksQTYAndVirtualAllStockQtyNotDate(purList.Select(a => new PtypeStockDto
                {
                    PID = a.PID.Value,
                    ItemID = a.ItemID ?? 0,
                    GoodsNumber = a.GoodsNumber
                }).ToList());
                for (int i = 0; i < purList.Count; i++)
                {
                    decimal? qty = purList[i].Qty;
                    var stock = stockList.FirstOrDefault(b => b.PID == purList[i].PID && b.ItemID == purList[i].ItemID && b.GoodsNumber == purList[i].GoodsNumber); //库存数

                    #region //实采数量 = 订单总数量 - 虚库存数（保质期、序列号根据库存数量）
                    decimal? hasQty = purList[i].Qty - (stock.VirtualStockQTY + purList[i].Qty);
                    //剩余部分生单
                    if (hasQty > 0)
                    {
                        purList[i].Qty = hasQty;
                        purList[i].MQty = (purList[i].Qty / purList[i].Rate).ToQty();
                        if (purList[i].FloatUnitRate != null && purList[i].FloatUnitRate > 0)
                            purList[i].FloatQty = (purList[i].Qty / purList[i].FloatUnitRate).ToQty();
                    }
                    else //无需生单
                    {
                        reOut.Add(new BillOutputPro { Result = BillOutputStatus.Fail, data = string.Format("【{0}.{1}】库存商品足够，不需要生单！", purList[i].FromBillCode, purList[i].FullName) });
                        purList.RemoveAt(i);
                        i--;
                    }
                    #endregion

                    #region //虚库存变化
                    // The remaining virtual stock carries over to later lines with the same
                    // product, item and goods number.
                    stock.VirtualStockQTY = (stock.VirtualStockQTY - qty < 0) ? 0 : (stock.VirtualStockQTY - qty);
                    #endregion
                }
            }
        }

        #endregion

        #region  订单转销售出库单

        /// <summary>
        /// 订单转销售出库单
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public List<BillOutputPro> OrderToBill(List<int> BillNumberIDList, bool ifetype, bool ifktype, int showtype, int qtyintroduce)
        {
            // ifetype, ifktype and qtyintroduce are not used here; they go unchanged to the stored
            // procedure. BillNumberIDList is read by showtype exactly as in OrderToBuyBill.
            string ids = string.Join(",", BillNumberIDList);
            List<BillOutputPro> list = new List<BillOutputPro> { };

            // The helper later turns the generated bill numbers into bill codes and finds lines
            // that could not be generated.
            SaleorderToSalebillHelper helper = new SaleorderToSalebillHelper();
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    //验证是否能生单
                    string sql = "select a.Id,a.isstop,a.isdone,b.billcode,p.fullname from Bill_OrderBill a inner join bill_orderindex b on a.billnumberid=b.billnumberid and a.billtype=b.billtype inner join Bas_PType p on a.pid=p.pid where a.id in (select a from dbo.f_split(@ids,',')) and a.billtype=300";
                    // The same check as the purchase path: done or stopped lines are reported, and
                    // only the others go on.
                    if (showtype == 1) //按编号展示
                    {
                        sql = "select a.Id,a.isstop,a.isdone,b.billcode,p.fullname from Bill_OrderBill a inner join bill_orderindex b on a.billnumberid=b.billnumberid and a.billtype=b.billtype inner join Bas_PType p on a.pid=p.pid where a.billnumberid in (select a from dbo.f_split(@billnumberids,',')) and a.billtype=300";
                    }
                    SqlDbParameters para = new SqlDbParameters();
                    if (showtype == 1)
                    {
                        para.Add("@billnumberids", string.Join(",", BillNumberIDList));
                    }
                    else
                    {
                        para.Add("@ids", string.Join(",", BillNumberIDList));
                    }

                    var checklist = ctx.Query(sql, para);
                    var failList = checklist.Where(a => a.isdone || a.isstop).ToList();

                    // Each rejected line gets its own Fail entry, worded by whether it is done or
                    // stopped.
                    if (failList != null && failList.Any())
                    {
                        foreach (var fail in failList)
                        {
                            list.Add(new BillOutputPro()
                            {
                                Result = BillOutputStatus.Fail,
                                data = fail.isdone ? string.Format("单据【{0}】已完成，无法生单！", fail.billcode) : string.Format("单据【{0}】已被中止，请取消中止后重试！", fail.billcode)
                            });
                        }
                    }

                    var filterList = checklist.Where(a => !a.isdone && !a.isstop).ToList();
                    // If every line was rejected, the method stops here and the stored procedure
                    // is never run.
                    if (!filterList.Any())
                    {
                        list.Add(new BillOutputPro()
                        {
                            Result = BillOutputStatus.Overview,
                            data = "没有可供生成的明细！请重试！"
                        });

                        return list;
                    }

                    // Only usable Bill_OrderBill row IDs, joined by commas, reach the procedure as
                    // @orderid.
                    ids = string.Join(",", filterList.Select(a => a.Id));

                    SqlDbParameters dbParams = new SqlDbParameters();
                    // The operator, a fixed comment and the caller's IP address are sent with each
                    // run.
                    dbParams.Add("@OperatorID", SessionManager.EID);
                    dbParams.Add("@orderid", ids);
                    dbParams.Add("@ifetype", ifetype);
                    dbParams.Add("@ifktype", ifktype);
                    dbParams.Add("@comment", "销售订单执行情况查询生成的销售出库单");
                    dbParams.Add("@clientip", HttpContext.Request.UserHostAddress);
                    dbParams.Add("@qtyintroduce", qtyintroduce);
                    // These three output parameters are read back after the procedure runs: a
                    // reason message, a result code and the numbers of the generated bills.
                    dbParams.Add("@returnMsg", "", System.Data.DbType.String, System.Data.ParameterDirection.Output);
                    dbParams.Add("@recvalue", "", System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                    dbParams.Add("@billnumberids", "", System.Data.DbType.String, System.Data.ParameterDirection.Output);
                    // The stored procedure GP_SaleOrderToBill does the actual generation inside
                    // the same context.
                    ctx.ExecuteReturnValueProcedure("GP_SaleOrderToBill", dbParams);

                    string return_Msg = dbParams.Get<string>("@returnMsg");
                    string _BillNumberIDs = dbParams.Get<string>("@billnumberids");
                    int recvalue = dbParams.Get<int>("@recvalue");

                    // A result code of 0 gives a general failure message, a negative code adds
                    // returnMsg as the reason, and a positive code adds no summary. The bill codes
                    // and errors below are collected in every case.
                    if (recvalue <= 0)
                    {
                        BillOutputPro re = new BillOutputPro
                        {
                            Result = BillOutputStatus.Overview,
                            data = recvalue == 0 ? "生成销售出库单失败" : "生成销售出库单失败，原因如下：" + return_Msg
                        };
                        list.Add(re);
                    }

                    // Each generated bill code becomes an Overview entry marked IsOk.
                    foreach (string _BillCode in helper.GetBillCode(_BillNumberIDs))
                    {
                        BillOutputPro re = new BillOutputPro
                        {
                            IsOk = true,
                            Result = BillOutputStatus.Overview,
                            data = "生成的销售出库单单据编号为:" + _BillCode
                        };
                        list.Add(re);
                    }

                    // GetBillERROR is given both the generated bill numbers and the submitted row
                    // IDs. Each entry it returns is reported as a failure caused by negative stock
                    // not being allowed, naming the sale order code and the product user code.
                    foreach (BillInfoModel billInfo in helper.GetBillERROR(_BillNumberIDs, ids))
                    {
                        BillOutputPro re = new BillOutputPro
                        {
                            Result = BillOutputStatus.Fail,
                            data = "生成销售出库单失败，原因如下：不允许负库存，按仓库账面数量生单，生成数量为负数，所以不能生单，销售订单编号：" + billInfo.Billcode
                                + ",商品编号为【" + billInfo.UserCode + "】"
                        };
                        list.Add(re);
                    }

                    return list;
                }
                catch (Exception ex)
                {
                    // An exception becomes a single Overview message; entries already added stay
                    // in the list.
                    list.Add(new BillOutputPro
                    {
                        Result = BillOutputStatus.Overview,
                        data = string.Format("{0}", ex.Message)
                    });
                    return list;
                }
            }
        }
        #endregion

        /// <summary>
        /// With an ID above 0, returns the IsDone flag of that one line. Otherwise it returns MAX
        /// over all lines of the bill, which is 1 when any line is done and 0 when none is; the bit
        /// is cast to int because SQL Server's MAX does not take bit.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public int CheckBillStatus(long BillNumberID, int BillType, long ID = 0)
        {
            int check = 0;
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    string sql = string.Empty;
                    var para = new SqlDbParameters();
                    if (ID > 0)
                    {
                        sql = @"SELECT IsDone FROM Bill_OrderBill WHERE BillNumberID=@BillNumberID AND BillType= @BillType AND ID=@ID";
                        para.Add("@ID", ID);
                    }
                    else
                    {
                        sql = @"SELECT Max(cast(IsDone as int)) FROM Bill_OrderBill WHERE BillNumberID=@BillNumberID AND BillType= @BillType";
                    }
                    // The bill number and bill type are bound in both branches; @ID is added only
                    // for the single-line form.
                    para.Add("@BillNumberID", BillNumberID);
                    para.Add("@BillType", BillType);
                    // ExecuteScalar reads the first column of the first row as the result.
                    check = ctx.ExecuteScalar<int>(sql, para);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return check;
        }

        /// <summary>
        /// 中止
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="BillType"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public int CheckBillStop(long BillNumberID, int BillType, long ID = 0)
        {
            // Works like CheckBillStatus but reads IsStop, so the bill-wide form returns 1 when
            // any line is stopped.
            int check = 0;
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    string sql = string.Empty;
                    var para = new SqlDbParameters();
                    if (ID > 0)
                    {
                        sql = @"SELECT IsStop FROM Bill_OrderBill WHERE BillNumberID=@BillNumberID AND BillType= @BillType AND ID=@ID";
                        para.Add("@ID", ID);
                    }
                    else
                    {
                        // Casting to int lets MAX run over the bit column, giving 1 when any line
                        // of the bill is stopped.
                        sql = @"SELECT Max(cast(IsStop as int)) FROM Bill_OrderBill WHERE BillNumberID=@BillNumberID AND BillType= @BillType";
                    }
                    para.Add("@BillNumberID", BillNumberID);
                    para.Add("@BillType", BillType);
                    check = ctx.ExecuteScalar<int>(sql, para);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return check;
        }

        /// <summary>
        /// Reads IfAudit from the bill's index row for the given bill number and type and returns
        /// it as an int.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public int GetBiiiAuditStatus(long BillNumberID, int BillType)
        {
            int check = 0;

            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    string sql = @"SELECT IfAudit FROM Bill_OrderIndex WHERE BillNumberId = @BillNumberID AND Billtype = @BillType";
                    var para = new SqlDbParameters();
                    para.Add("@BillNumberID", BillNumberID);
                    para.Add("@BillType", BillType);
                    check = ctx.ExecuteScalar<int>(sql, para);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return check;
        }

        /// <summary>
        /// Counts index rows for the bill number and type; 0 means no bill header exists with that
        /// pair.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public int CheckBill(long BillNumberID, int BillType)
        {
            int check = 0;

            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    string sql = @"SELECT Count(*) FROM Bill_OrderIndex WHERE BillNumberId = @BillNumberID AND Billtype = @BillType";
                    var para = new SqlDbParameters();
                    para.Add("@BillNumberID", BillNumberID);
                    para.Add("@BillType", BillType);
                    check = ctx.ExecuteScalar<int>(sql, para);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return check;
        }

        /// <summary>
        /// Returns the Ac_Currency row with Sysrow 1, which the purchase paths treat as the base
        /// currency. They cast its cid to int and its rate to decimal.
        /// </summary>
        public IHashObject GetBaseCurrency()
        {
            String sql = "SELECT cid,rate FROM Ac_Currency WHERE Sysrow=1";

            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Only the first matching row is returned, and the context is disposed once that
                // row has been read.
                return ctx.SelectFirstRow(sql);
            }
        }
    }
}
