/*
 * Prepares purchase bill data on the API path. Numerical completes the detail rows of a loosely
 * typed HashObject from matching order bills. PackageParameter fills a BuyBillInput's display
 * names, defaults and bill code, then the per-row product, warehouse, cargo and cost data, using
 * database lookups. Order data is loaded lazily into Qqd_OrderList and Order_OrderList. Those
 * lists stay on the instance after the first load and are reused by later rows and later calls.
 * PackageParameter runs every lookup on one connection that is opened for the call and disposed at
 * its end.
 */
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.Api.OtherParameterTask;
using TelriDor.Web.Api.OtherParameterTask.Models;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using JalviTec;

namespace TelriDor.Web.Api.OtherParameterTask.BuyBill
{
    public class ApiBuyBillService : CommonCalculationHelper, IApiBuyBillService, ITransientDependency
    {
        /// <summary>
        /// 区期单orderbill数据
        /// </summary>
        public List<Api_OrderBillOutPutDto> Qqd_OrderList { get; set; }
        /// <summary>
        /// 商品订单orderbill数据
        /// </summary>
        public List<Api_OrderBillOutPutDto> Order_OrderList { get; set; }
        /// <summary>
        /// 计算明细行
        /// </summary>
        /// <param name="Data"></param>
        public override void Numerical(HashObject Data)
        {
            // Rows are edited in place here and stored back under details at the end.
            var rows = Data.GetValue<object>("details").ToHashObjectList();
            var billtype = Data["cid"].ToString() == null ? 0 : Convert.ToInt32(Data["cid"]);
            var DecimalIDigits = Data.GetValue<decimal>("rate");//汇率
            foreach (var item in rows)
            {
                //获取区期单信息
                if (item.GetValue<int>("qqdid") > 0)
                {
                    // The list is loaded once, on the first row with a qqdid, using the qqdid of
                    // every row joined by commas, including the zeros of rows without one. Later
                    // rows and later calls reuse it for as long as it is not null.
                    if (Qqd_OrderList==null)
                    {
                        var qqdids = string.Join(",", rows.Select(s => s.GetValue<int>("qqdid")).ToList());
                        Qqd_OrderList = GetOrderBill_QqdID(qqdids, BillType.QQD);
                    } 
                    // The first order bill with the same QqdID is used; with no match, the row
                    // keeps its own order-bill fields.
                    var qqdIds = Qqd_OrderList.Where(s => s.QqdID == item.GetValue<int>("qqdid")).FirstOrDefault();
                    if (qqdIds!=null)
                    {
                        item["orderbillnumberid"] = qqdIds.BillNumberID;
                        item["orderbilltype"] = qqdIds.BillType;
                        item["orderbillid"] = qqdIds.ID;
                    }
                }
                //获取商品订单信息
                if (item.GetValue<int>("sorderid") > 0)
                {
                    if (Order_OrderList==null)
                    {
                        // Same lazy load as above, keyed by every row's sorderid and matched below
                        // on the order bill's ID.
                        var qqdids = string.Join(",", rows.Select(s => s.GetValue<int>("sorderid")).ToList());
                        Order_OrderList = GetOrderBill_OrderID(qqdids);
                    } 
                    var Ids = Order_OrderList.Where(s => s.ID == item.GetValue<int>("sorderid")).FirstOrDefault();
                    if (Ids!=null)
                    {
                        // Product, warehouse, cargo, unit, tax, discount and price fields are
                        // copied from the order line over the row's values. For a row that also
                        // has a qqdid, this overwrites the order-bill fields set above.
                        item["kid"] = Ids.KID;
                        item["cargoid"] = Ids.CargoID;
                        item["pid"] = Ids.PID;
                        item["costingmethod"] = Ids.CostingMethod;
                        item["uid"] = Ids.UID;
                        item["muid"] = Ids.MUID;
                        item["floatuid"] = Ids.FloatUID;
                        item["floatunitmsg"] = Ids.FloatUnitMsg;
                        item["munitrate"] = Ids.MUnitRate;
                        item["munitmsg"] = Ids.MUnitMsg;
                        item["tax"] = Ids.Tax;//税率
                        item["discount"] = Ids.Discount;//折扣率
                        item["nprice"] = Ids.NPrice;
                        item["ndiscountprice"] = Ids.NDiscountPrice;
                        item["ntaxprice"] = Ids.NTaxPrice;
                        item["nmprice"] = Ids.NMPrice;
                        item["nmdiscountprice"] = Ids.NMDiscountPrice;
                        item["nmtaxprice"] = Ids.NMTaxPrice;
                        item["floatunitrate"] = Ids.FloatUnitRate;
                        item["isbaseunitid"] = Ids.IsBaseUnitID;
                        item["orderbillnumberid"] = Ids.BillNumberID;
                        item["orderbilltype"] = Ids.BillType;
                        item["orderbillid"] = Ids.ID;
                        item["itemid"] = Ids.ItemID;
                        item["isservice"] = Ids.IsService;
                        // Batch number and dates keep the row's own value and fall back to the
                        // order only when the row's value reads as null.
                        item["goodsnumber"] = item.GetValue<string>("goodsnumber") == null ? Ids.GoodsNumber : item.GetValue<string>("goodsnumber");
                        item["producedate"] = item.GetValue<string>("producedate") == null ? Ids.ProduceDate : item.GetValue<string>("producedate");
                        item["validdate"] = item.GetValue<string>("validdate") == null ? Ids.ValidDate : item.GetValue<string>("validdate");
                        // The cost price is rewritten from the row's own value read as a decimal,
                        // not taken from the order.
                        item["goodscostprice"] = item.GetValue<decimal>("goodscostprice");
                    }
                } 
            }
            // Stores the edited list back under details so the caller's Data holds the completed
            // rows.
            Data["details"] = rows; 
        }
        /// <summary>
        /// 新增商品采购单参数封装
        /// </summary>
        /// <param name="input"></param>
        public void PackageParameter(BuyBillInput input)
        {
            // Holds -1, which is compared with GoodsCostPrice below as the marker for a cost price
            // still to be fetched.
            var IsCargoLocationEnabled = -1;
            GetInformation getInformation = new GetInformation();
            // All lookups in this method share this connection, which is disposed when the block
            // ends.
            using (DbConnection.IDbContext conn = TelriDor.Web.FrameWorks.IocInstance.Resolve<DbConnection.IDbContextFactory>("").Create())
            {
                // An ID of zero or below gives an empty name instead of a lookup.
                input.DealBName = input.DealBID <= 0 ? "" : getInformation.GetBFullName(input.DealBID, conn);//往来单位
                input.BFullName = input.BID <= 0 ? "" : getInformation.GetBFullName(input.BID, conn);//购货单位
                input.EFullName = input.EID <= 0 ? "" : getInformation.GetMakerName(input.EID, conn);//业务员
                input.MakerName = input.Maker <= 0 ? "" : getInformation.GetMakerName(Convert.ToInt32(input.Maker), conn);//制单人
                input.DFullName = input.DID <= 0 ? "" : getInformation.GetDFullName(input.DID, conn);//部门
                input.KInFullName = input.KInID <= 0 ? "" : getInformation.GetStockName(input.KInID, conn);//仓库
                input.CFullName = input.CID <= 0 ? "" : getInformation.GetCFullName(input.CID, conn);//币种
                // The branch is fixed to ID 2 with its default name regardless of input; the bill
                // header below uses the same ID.
                input.SID = 2;//分支机构id
                input.SFullName = "默认分支机构";//分支机构
                // Tax and discount are normalized before the rows are processed, because rows
                // without their own values copy these header values below.
                input.Tax = getInformation.GetTax(input.Tax).Value;//获取税率
                input.Discount = getInformation.GetDiscount(input.Discount);//获取折扣率
                input.PrePriceNum = getInformation.GetPriceSet(input.PrePriceNum, conn);//保留小数点位数
                // A code is generated only when one is requested and none was supplied; null IDs
                // go into the header as 0.
                if (input.AutoBillCode && string.IsNullOrEmpty(input.BillCode))//单号自动生成
                {
                    var billheaderdto = new TelriDor.Web.BillPublicService.Common.Dto.BillHeaderDto();
                    billheaderdto.BillDate = input.BillDate;
                    billheaderdto.EID = input.EID ?? 0;
                    billheaderdto.Maker = input.Maker;
                    billheaderdto.KID = input.KInID ?? 0;
                    billheaderdto.DID = input.DID ?? 0;
                    billheaderdto.DealBID = input.DealBID ?? 0;
                    billheaderdto.SID = 2;
                    billheaderdto.BillType = TelriDor.Web.Models.BillType.BUY_VCHTYPE;
                    input.BillCode = getInformation.GetBillCode(billheaderdto, conn);
                }
                input.FeeTotalInMoney = input.FeeTotalInMoney ?? 0;
                foreach (var item in input.Details)
                {
                    // Product data fills code, name, item, costing method, service flag and base
                    // unit; rows whose product is not found keep their values.
                    var ptypeInfo = getInformation.GetPtypeInfo(item.PID, conn);
                    if (ptypeInfo!=null)
                    {
                        item.UserCode = ptypeInfo.GetValue<string>("usercode", "");
                        item.FullName = ptypeInfo.GetValue<string>("fullname", "");
                        // The row's own ItemID wins when set, otherwise the product's itemtypeid
                        // is used; the next line turns -1 into 0.
                        item.ItemID = item.ItemID ?? ptypeInfo.GetValue<int>("itemtypeid", 0);
                        item.ItemID = item.ItemID == -1 ? 0 : item.ItemID;
                        item.CostingMethod = ptypeInfo.GetValue<int>("costingmethod", 0);
                        item.IsService = ptypeInfo.GetValue<bool>("isservice", false);
                        ((TelriDor.Web.Core.NumericCalculator.GridRowDataEntity)item).UID = ((TelriDor.Web.Core.NumericCalculator.GridRowDataEntity)item).UID ?? ptypeInfo.GetValue<int>("baseunitid", 0);
                    }
                    // With per-row warehouses off, a row with no warehouse or warehouse 0 takes
                    // the header warehouse and its name. This runs before the cargo lookup so that
                    // the lookup sees the final KID.
                    if (TelriDor.Web.Config.MulStockSetting.GetIsMulStock(input.BillType) == false)//表体仓库未开启
                    {
                        if (item.KID == null || item.KID == 0)
                        {
                            item.KID = input.KInID;
                            item.KFullName = input.KInFullName;
                        }
                    }
                    var cargoInfo = getInformation.GetCargoInfo(item.CargoID, item.KID, conn);
                    if (cargoInfo != null)
                    {
                        item.CargoID = cargoInfo.GetValue<int>("cargoid", 0);
                        item.CargoFullName = cargoInfo.GetValue<string>("fullname", "");
                    }
                    ((TelriDor.Web.Core.NumericCalculator.GridRowDataEntity)item).Tax = ((TelriDor.Web.Core.NumericCalculator.GridRowDataEntity)item).Tax ?? input.Tax;//税率
                    ((TelriDor.Web.Core.NumericCalculator.GridRowDataEntity)item).Discount = ((TelriDor.Web.Core.NumericCalculator.GridRowDataEntity)item).Discount ?? input.Discount;//折扣率
                    //获取成本价
                    var goodsDetailInput = new GoodsDetailInput();
                    // Missing IDs are passed to the goods lookups as 0.
                    goodsDetailInput.Pid = item.PID ?? 0;
                    goodsDetailInput.Kid = item.KID ?? 0;
                    goodsDetailInput.CargoId = item.CargoID ?? 0;
                    goodsDetailInput.ItemId = item.ItemID ?? 0;
                    goodsDetailInput.CostingMethod = item.CostingMethod;
                    // The cost price is fetched only when GoodsCostPrice equals -1 and
                    // CostingMethod is not 0; only this branch adds dates and batch number to the
                    // query input.
                    if (item.GoodsCostPrice == IsCargoLocationEnabled && item.CostingMethod != 0)
                    {
                        goodsDetailInput.ProduceDate = item.ProduceDate;
                        goodsDetailInput.ValidDate = item.ValidDate;
                        goodsDetailInput.GoodsNumber = item.GoodsNumber;
                        item.GoodsCostPrice = getInformation.GetGoodsCostPrice(goodsDetailInput, conn);
                    }
                    // Rows from a qqd bill take dates, batch number and cost price from the goods
                    // detail, replacing a cost price fetched just above. The input carries dates
                    // and batch number only if that earlier branch ran.
                    if (item.QqdID > 0)
                    {
                        var goodInfo = getInformation.GetGoodsDetail(goodsDetailInput,conn);
                        if (goodInfo!=null)
                        {
                            item.ProduceDate = goodInfo.ProduceDate;
                            item.ValidDate = goodInfo.ValidDate;
                            item.GoodsNumber = goodInfo.GoodsNumber;
                            item.GoodsCostPrice = goodInfo.GoodsCostPrice;
                        }

                    }
                }
            }
        }
    }
}
