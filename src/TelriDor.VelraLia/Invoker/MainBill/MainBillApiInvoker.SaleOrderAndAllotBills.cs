/*
 * Turns a submitted bill request into either a sale order or a stock allot bill, hands it to the
 * matching application service, and audits the bill when the save succeeds. Both methods work the
 * same way: resolve the service from Manger and bind it, build a head from BillHeadData, and build
 * one detail row per BillBodyData item. Most request values are strings and are parsed along the
 * way. A detail row whose cargo is missing or "0" gets it from a warehouse lookup, which also
 * writes the result back onto the request item. The sale order also carries payment-account rows
 * and saves a second time when asked to confirm a negative-stock result. The allot bill falls back
 * to GetCostPrice for prices and totals, and red-word requests skip building a bill and go
 * straight to RedWord.
 */
using TelriDor.DbConnection;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBill;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBill.Dtos;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Invoker.Basic;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace TelriDor.VelraLia.Invoker.MainBill
{
    /// <summary>
    /// 单据
    /// </summary>
    public partial class MainBillApiInvoker : BasicInvoker, IBasicInvoker
    {
        /// <summary>
        /// 提交销售订单
        /// </summary>
        /// <returns></returns>
        public BillResultOutput SaleOrderBill(SubmitBillReqData model)
        {
            //--------------------单据状态
            BillType billtype = (BillType)model.BillType;
            //--------------------新建应用服务
            var SaleOrderAppSve = Manger.Resolve<ISaleOrderBillAppService>();
            // The service is bound before any save or audit call, so this must run before Save and
            // Auditing further down.
            SaleOrderAppSve.Bind(BillType);

            // An empty or null SID falls back to 2. Any other value goes through int.Parse, so a
            // non-numeric SID throws FormatException before anything is saved. The same sid feeds
            // GetPeriod, the head and every detail row.
            int sid = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);
            //是否多账户
            bool ifMulAccount = false;
            // The account on the head depends on how many payment rows there are. A null or empty
            // list leaves aid at 0 with ifMulAccount false. Exactly one row uses that row's AID.
            // Two or more rows set aid to -9999 and flag multi-account; the rows themselves travel
            // in MultAType.
            int aid = 0;
            if(model.BillPayDataList!=null && model.BillPayDataList.Count > 0)
            {
                // Count.Equals(1) is the single-account case. For example, one pay row with AID
                // "7" gives aid 7.
                if (model.BillPayDataList.Count.Equals(1))
                {
                    aid = Convert.ToInt32(model.BillPayDataList[0].AID);
                }
                else
                {
                    // In the multi-account case -9999 is written as is, and IfMulAccount on the
                    // head is true.
                    aid = -9999;
                    ifMulAccount = true;                   
                }
            }
            //-------------------传入表头
            var saleOrderBillHead = new SaleOrder_SaveBillInput
            {
                BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                CheckIndex = -1,
                ModifyAuditBill = 0,

                //-------------------------------头开始
                CarrierUnitID = 0, //承运单位id暂时默认填0
                NTaxMoney = Convert.ToDecimal(model.BillHeadData.NTaxMoney), //单据折扣额本位币
                TaxMoney = Convert.ToDecimal(model.BillHeadData.TaxMoney), //单据折扣额
                NServiceDiscountMoney = new Decimal(), //整单折让折扣额本位币默认0
                ServiceDiscountMoney = new Decimal(), //整单折让折扣额
                NDiscountMoney = Convert.ToDecimal(model.BillHeadData.NDiscountMoney), //整单优惠折扣额本位币
                DiscountMoney = Convert.ToDecimal(model.BillHeadData.DiscountMoney), //整单优惠折扣额
                VipId = -1,
                FromBillNumberID = string.IsNullOrEmpty(model.BillHeadData.SourceBillNumberID) ? -1 : int.Parse(model.BillHeadData.SourceBillNumberID),  //修改为传过来的
                CreateDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),
                SkipVirtualStock = model.SkipVirtualStock,
                PrePriceNum = (int)(SalePriceTypeEnum)Enum.Parse(typeof(SalePriceTypeEnum), model.BillHeadData.PriceType),//价格类型
                Period = GetPeriod(model.ZTDBName, sid),//期间
                IfMulAccount = ifMulAccount,
                BID = Convert.ToInt32(model.BillHeadData.BID),//客户ID
                BFullName = model.BillHeadData.BTypeName,//客户名称
                DID = Convert.ToInt32(model.BillHeadData.DID),//部门ID
                DFullName = model.BillHeadData.DTypeName,//部门名称
                Maker = Convert.ToInt32(model.BillHeadData.UserID),//用户ID
                MakerName = model.BillHeadData.UserName,//用户名称
                DealBID = Convert.ToInt32(model.BillHeadData.DealBID),//成交对象ID
                DealBName = model.BillHeadData.DealBTypeName,//成交对象名称.
                BillDate = model.BillHeadData.BillDate,//单据日期
                SID = sid,//账套ID
                SFullName = model.BillHeadData.STypeName,//账套名称
                KID = Convert.ToInt32(model.BillHeadData.KIDOut), //出库仓库ID
                KFullName = model.BillHeadData.KTypeNameOut,//出库仓库名称
                EID = Convert.ToInt32(model.BillHeadData.EID),//业务员ID
                EFullName = model.BillHeadData.ETypeName,//业务员名称
                BillType = billtype,//单据类型
                BillCode = model.BillHeadData.BillCode,//单据编号
                TotalQty = Convert.ToDecimal(model.BillHeadData.BillQty),//单据总数量
                CID = Convert.ToInt32(model.BillHeadData.CID),//币种ID
                CFullName = model.BillHeadData.CurrencyName,//币种名称
                Rate = Convert.ToDecimal(model.BillHeadData.Rate),//汇率
                Discount = Convert.ToDecimal(model.BillHeadData.Discount),//折扣
                Tax = Convert.ToDecimal(model.BillHeadData.TaxRate),//税率
                ReachDate = model.BillHeadData.ArriveDate,//到期日
                AID = aid,//账户ID
                NTotalMoney = Convert.ToDecimal(model.BillHeadData.NBillTaxTotal),//价税合计本位币
                TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTaxTotal),//价税合计
                Deposit = Convert.ToDecimal(model.BillHeadData.PayTotal),//定金
                NDeposit = Convert.ToDecimal(model.BillHeadData.NPayTotal),//定金本位币
                FileIDList = "",//附件ID
                Explain = model.BillHeadData.Explain,//摘要
                Comment = model.BillHeadData.Comment,//备注

                //-------------------------------头完成

            };

            //-------------------传入表体

            saleOrderBillHead.ImportType = 1000;

            // A BillNumberId of 0 or less, for example an edit request whose EditBillNumberID is
            // "0", is normalised to -1. New and edited-but-unnumbered bills then look the same to
            // Save. The detail rows below still take the raw parsed value.
            if (saleOrderBillHead.BillNumberId <= 0)
            {
                saleOrderBillHead.BillNumberId = -1;
            }

            #region 表体信息转存
            // Detail rows are collected here and attached to the head only after the loop.
            List<SaleOrderBillInputDetail> SOinputDetails = new List<SaleOrderBillInputDetail>();

            //遍历每个商品信息
            int rowIndex = 0;
            // A single lookup holder is reused by every row. It is replaced only when a row needs
            // a cargo lookup.
            StockCargoModel scmodel = new StockCargoModel();
            // BillBodyData must not be null, because foreach would then throw. An empty list
            // produces a head with no detail rows.
            foreach (var item in model.BillBodyData)
            {
                // The serial string is built for each row, but this method never puts it on a sale
                // order detail.
                string BodySerial = "";
                //处理序列号
                var GifType = false;
                // Only the exact value "1" marks the row as a gift. "0", an empty string and null
                // all give IsGift false.
                if (item.GiftType == "1") //GiftType是序列号是否赠品字段,1赠品,0或空是真实
                {
                    GifType = true;
                }
                // When the outgoing cargo is missing or "0", it is looked up from the row's
                // outgoing warehouse.
                if(string.IsNullOrEmpty( item.CargoIDOut)|| item.CargoIDOut=="0" )
                {
                    //查询itemid，itemname
                    scmodel = GetStockCargoInfo(model.ZTDBName, item.KIDOut);
                    // If the lookup returns null, the item keeps its original value. An empty
                    // CargoIDOut would then make Convert.ToInt32 throw FormatException, while a
                    // null one converts to 0.
                    if (scmodel != null)
                    {
                        // This writes into the request item itself, so the filled cargo ID and
                        // name stay on model.BillBodyData after the call returns.
                        item.CargoIDOut = scmodel.CargoID;
                        item.CargoNameOut = scmodel.CargoFullName;
                    }
                }
                // Serials are wrapped in the separator character "я" at the start and after each
                // entry. For example, the serials "A1" and "B2" become "яA1яB2я".
                if (item.BodySerialList != null && item.BodySerialList.Count > 0)
                {
                    BodySerial = "я";
                    foreach(var bs in item.BodySerialList)
                    {
                        // Each serial is trimmed before it is appended, so surrounding spaces from
                        // the page do not end up in the joined string.
                        BodySerial = BodySerial + bs.Serial.ToString().Trim() + "я";
                    }
                }

                // Each row maps string fields to numbers. int.Parse and decimal.Parse throw on
                // null or non-numeric text, so one bad field stops the whole submit. Base-unit
                // prices come from dividing main-unit prices by UnitRate: UnitPrice "24" with
                // UnitRate "12" gives MPrice 24 and Price 2. A UnitRate of "0" throws
                // DivideByZeroException. FloatQty is 0 whenever SideUID is empty, and IsBaseUnitID
                // compares the MUID and UID strings as text.
                SOinputDetails.Add(new SaleOrderBillInputDetail()
                {
                    //--------------------------------------------基础部分

                    ID = string.IsNullOrEmpty(item.EditDetailID) ? -1 : int.Parse(item.EditDetailID),//详情编辑ID
                    BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    __RowIndex = rowIndex,
                    BillDate = model.BillHeadData.BillDate,//单据日期
                    BillType = model.BillType,//单据类型
                    KID = Convert.ToInt32(item.KIDOut),//仓库ID,继续向上反射赋值
                    KFullName = item.KTypeNameOut,//仓库名称
                    CargoID = Convert.ToInt32(item.CargoIDOut),
                    CargofullName = item.CargoNameOut,
                    PID = int.Parse(item.PID),//商品ID
                    FullName = item.PTypeName,//商品名称
                    UserCode = item.PTypeCode,//商品编号
                    IsService = false,//是否服务
                    SID = (int)sid, //账套
                    PriceSource = item.PriceSource,
                    IsGift = GifType,//是否赠品//GiftType
                    CostingMethod = int.Parse(item.CostingMethod),//计价方法

                    //--------------------------------------------数量部分

                    Qty = decimal.Parse(item.BaseQty),//基本单位数量
                    MQty = decimal.Parse(item.UnitQty),//主单位数量

                    Price = decimal.Parse(item.UnitPrice) / decimal.Parse(item.UnitRate), //基本单位单价
                    NPrice = decimal.Parse(item.NUnitPrice) / decimal.Parse(item.UnitRate),//基本单位单价（本位币）
                    MPrice = decimal.Parse(item.UnitPrice),//主单位单价
                    NMPrice = decimal.Parse(item.NUnitPrice),//主单位单价（本位币）

                    //--------------------------------------------税部分

                    Tax = decimal.Parse(item.TaxRate),//税率
                    TaxPrice = decimal.Parse(item.TaxPrice) / decimal.Parse(item.UnitRate), //基本单位含税单价
                    NTaxPrice = decimal.Parse(item.NTaxPrice) / decimal.Parse(item.UnitRate),//基本单位含税单价（本位币）
                    MTaxPrice = decimal.Parse(item.TaxPrice),//主单位含税单价
                    NMTaxPrice = decimal.Parse(item.NTaxPrice),//主单位含税单价（本位币）
                    TaxMoney = decimal.Parse(item.TaxMoney),//税额
                    NTaxMoney = decimal.Parse(item.NTaxMoney),//税额（本位币）

                    //--------------------------------------------折扣部分

                    Total = decimal.Parse(item.Total),//金额
                    NTotal = decimal.Parse(item.NTotal),//金额（本位币）
                    TaxTotal = decimal.Parse(item.TaxTotal),//价税合计
                    NTaxTotal = decimal.Parse(item.NTaxTotal),//价税合计（本位币）
                    Discount = decimal.Parse(item.Discount),//折扣%
                    DiscountPrice = decimal.Parse(item.DiscountPrice) / decimal.Parse(item.UnitRate),//基本单位折后单价
                    NDiscountPrice = decimal.Parse(item.NDiscountPrice) / decimal.Parse(item.UnitRate),//基本单位折后单价（本位币）
                    MDiscountPrice = decimal.Parse(item.DiscountPrice),//主单位折后单价
                    NMDiscountPrice = decimal.Parse(item.NDiscountPrice),//主单位折后单价（本位币）
                    DiscountTotal = decimal.Parse(item.DiscountTotal),//折后金额
                    NDiscountTotal = decimal.Parse(item.NDiscountTotal),//折后金额（本位币）

                    //--------------------------------------------转化率部分

                    UID = int.Parse(item.UID),//基本单位ID
                    MUID = int.Parse(item.MUID),//主单位ID
                    MUnitRate = decimal.Parse(item.UnitRate),//主单位换算率
                    MUnitMsg = "",//主单位换算说明，页面已经计算
                                  //--------------------------------------------其他部分


                    GoodsNumber = item.GoodsNumber,//生产批号
                    GoodsCostOrder = string.IsNullOrEmpty(item.GoodsCostOrder) ? 0 : int.Parse(item.GoodsCostOrder),//成本序号,为空值解析报错，暂时设置0
                    GoodsCostPrice = string.IsNullOrEmpty(item.GoodsCostPrice) ? 0 : decimal.Parse(item.GoodsCostPrice),//成本单价
                    ProduceDate = item.ProduceDate,//生产日期，业管要求20210801
                    ValidDate = item.ValidDate,//有效期至，业管要求20210801
                                               //--------------------------------------------辅数量----2.7.23页面添加
                    FloatUID = string.IsNullOrEmpty(item.SideUID) ? -1 : int.Parse(item.SideUID),//辅单位ID,缺少辅助的long---因为前几个是单位id单位名称，下边传递辅助单位id辅助单位换算率辅助单位名称
                    FloatUnit = (item.SideUnitName) == null ? "" : item.SideUnitName,//辅助单位名称
                    FloatUnitRate = (decimal)(string.IsNullOrEmpty(item.SideUnitRate) ? 0 : decimal.Parse(item.SideUnitRate)),//辅助单位换算率
                    FloatUnitMsg = "",//辅单位换算说明，页面已经计算
                    ReachDate = model.BillHeadData.ArriveDate,//预计送货日期，pc端这里的写法没改动
                    FloatQty = string.IsNullOrEmpty(item.SideUID) ? 0 : decimal.Parse(item.SideUnitQty),//辅助单位数量，没有辅单位时为0
                    ShowOrder = int.Parse(item.RowNum),//行号

                    IsBaseUnitID = ((item.MUID==item.UID))?true:false,//是否基本单位
                    Remarks = item.Comment//备注


                });
                // rowIndex only advances after the row is added, so __RowIndex is the zero-based
                // position in BillBodyData. ShowOrder comes separately from the page's RowNum.
                rowIndex++;
            }

            #endregion

            // After this the head has all its detail rows. Only the account rows are still missing
            // before Save.
            saleOrderBillHead.Details = SOinputDetails;


            #region  多账户信息保存

            // One account entity is built per payment row, including the single-row case where aid
            // was already set on the head.
            List<ATypeDetailEntity> aTypeDetailEntities = new List<ATypeDetailEntity>();

            // A null BillPayDataList is treated as empty. MultAType is then an empty list rather
            // than null.
            foreach (var item in model.BillPayDataList ?? Enumerable.Empty<BillPayDataList>())
            {
                // Total and TotalInMoney both come from the row's Total, and NTotalInMoney from
                // NTotal. VipTotal and PayType are fixed at 0, and an empty VipID becomes -1.
                // ParID drops the last five characters of ATypeID: "0000100002" gives "00001".
                // Math.Max turns an ID of five characters or fewer into "", so Substring never
                // gets a negative length.
                aTypeDetailEntities.Add(new ATypeDetailEntity()
                {
                    AID = Convert.ToInt32(item.AID),
                    ATypeID = item.ATypeID,
                    AFullName = item.ATypeName,
                    BillType = model.BillType,
                    VipId = string.IsNullOrEmpty(item.VipID) ? -1 : int.Parse(item.VipID),
                    VipCardCode = item.VipCardCode,
                    VipTotal = 0,
                    PayType = 0,
                    Total = Convert.ToDecimal(item.Total),
                    TotalInMoney = Convert.ToDecimal(item.Total),
                    NTotalInMoney = Convert.ToDecimal(item.NTotal),
                    ParID = item.ATypeID.Substring(0, Math.Max(0, item.ATypeID.Length - 5)),
                    Comment = item.Comment
                });
            }

            #endregion
            // The head is complete only from this point, so Save must not be called earlier.
            saleOrderBillHead.MultAType = aTypeDetailEntities;

            // Save returns a BillResultOutput that is checked in three steps: hard errors, a
            // confirmation request, then success.
            var result = SaleOrderAppSve.Save(saleOrderBillHead);
            // Any entry in Errors ends the method with that result, and the bill is neither saved
            // again nor audited.
            if (result.Errors != null && result.Errors.Count > 0)
            {
                // The caller receives the error output unchanged.
                return result;
            }
            // Only a confirmation request whose message contains "会造成库存数量为负" (would make stock
            // quantity negative) is saved a second time, with CheckIndex set to -1. Any other
            // confirmation type falls through and is returned without auditing.
            if (result.Result.Type == MsgType.WithBillConfirm && result.Result.Message.Contains("会造成库存数量为负"))
            {
                //再做一次
                saleOrderBillHead.CheckIndex = -1;
                // The second Save result replaces the first, so the success check below reads the
                // retried outcome.
                result = SaleOrderAppSve.Save(saleOrderBillHead);
            }

            //审核目前只允许选定本单位
            if (result.Result.Type == MsgType.Success)
            {
                // A new bill still has BillNumberId -1, so the number that Save assigned is copied
                // onto the head before auditing.
                saleOrderBillHead.BillNumberId = result.Result.BillNumberid;
                // The audit result replaces the save result. The caller therefore sees the audit
                // outcome whenever the save succeeded.
                result = SaleOrderAppSve.Auditing(saleOrderBillHead);

            }
            // The result returned is from whichever step ran last: the save, the retried save, or
            // the audit.
            return result;
        }

        /// <summary>
        /// 调拨单
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public BillResultOutput AllotBill(SubmitBillReqData model)
        {
            //--------------------单据状态
            BillType billtype = (BillType)model.BillType;
            //--------------------新建应用服务
            var AllotBillAppSve = Manger.Resolve<IAllotBillAppService>();
            // Binding happens before the red-word check, so both the normal path and RedWord use a
            // bound service.
            AllotBillAppSve.Bind(BillType);

            //-------------------非红冲单
            if (!model.IsRedWord)
            {
                // Parsed the same way as the sale order: empty SID gives 2, and a non-numeric
                // value throws.
                int sid = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);
                //-------------------传入表头
                var AllotBillHead = new AllotBillInput()
                {
                    BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    ModifyAuditBill = 0,

                    //-------------------------------头开始
                    RedWord = 0,  //蓝字单Id,红0
                    Poster = 0,//记账人ID
                    Reviser = 0,//审核人ID
                    WriteOff = 0,//已核销，0未审核，2已审核
                    RedReason = "",//红冲原因
                    CreateDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),//制单时间
                    SkipVirtualStock = model.SkipVirtualStock,
                    PrePriceNum = (int)(SalePriceTypeEnum)Enum.Parse(typeof(SalePriceTypeEnum), model.BillHeadData.PriceType),//价格类型
                    Period = GetPeriod(model.ZTDBName, sid),//期间
                    Draft = model.Draft,//草稿单
                    DID = Convert.ToInt32(model.BillHeadData.DID),//部门ID
                    DFullName = model.BillHeadData.DTypeName,//部门名称
                    Maker = Convert.ToInt32(model.BillHeadData.UserID),//用户ID
                    MakerName = model.BillHeadData.UserName,//用户名称
                    BillDate = model.BillHeadData.BillDate,//单据日期
                    SID = (int)sid,//账套ID
                    SFullName = model.BillHeadData.STypeName,//账套名称
                    KInID = Convert.ToInt32(model.BillHeadData.KIDIn), //入库仓库ID
                    KInFullName = model.BillHeadData.KTypeNameIn,//入库仓库名称
                    KOutID = Convert.ToInt32(model.BillHeadData.KIDOut), //出库仓库ID
                    KOutFullName = model.BillHeadData.KTypeNameOut,//出库仓库名称
                    EID = Convert.ToInt32(model.BillHeadData.EID),//业务员ID
                    EFullName = model.BillHeadData.ETypeName,//业务员名称
                    BillType = billtype,//单据类型
                    BillCode = model.BillHeadData.BillCode,//单据编号
                    ATID = 0,//收支方式ID
                    TotalQty = Convert.ToDecimal(model.BillHeadData.BillQty),//单据总数量
                    TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTotal),//单据金额
                    FileIDList = "",//附件ID
                    Explain = model.BillHeadData.Explain,//摘要
                    Comment = model.BillHeadData.Comment,//备注

                    //-------------------------------头完成

                };
                // As with the sale order, the import type is set after the initializer and before
                // the BillNumberId check.
                AllotBillHead.ImportType = 1000;
                // Edit IDs of 0 or less are normalised to -1 here too, and again the detail rows
                // keep the raw parsed value.
                if (AllotBillHead.BillNumberId <= 0)
                {
                    // After this, Save or Pass can tell a new bill apart by -1.
                    AllotBillHead.BillNumberId = -1;
                }
                #region 表体信息转存
                // Rows are collected here, and the head's TotalMoney is recomputed from them after
                // the loop.
                List<AllotBillInputDetail> 
                    SOinputDetails = new List<AllotBillInputDetail>();

                //遍历每个商品信息
                int rowIndex = 0;
                // Separate holders for the outgoing and incoming lookups, so filling one side does
                // not overwrite the other.
                StockCargoModel scmodelOut = new StockCargoModel();
                // The incoming holder is replaced only for rows whose incoming cargo is missing.
                StockCargoModel scmodelIn = new StockCargoModel();
                // BillBodyData must not be null. An empty list gives no rows and a TotalMoney of
                // 0.
                foreach (var item in model.BillBodyData)
                {
                    // Unlike the sale order, this serial string is stored on the row's Serial
                    // field.
                    string BodySerial = "";
                    //处理序列号
                    if (string.IsNullOrEmpty(item.CargoIDIn) || item.CargoIDIn == "0")
                    {
                        //查询inid，inname
                        scmodelIn = GetStockCargoInfo(model.ZTDBName, item.KIDIn);
                        // A null lookup result leaves CargoIDIn unchanged. Convert.ToInt32 then
                        // throws on "" and gives 0 for null.
                        if (scmodelIn != null)
                        {
                            // The lookup result is written onto the request item, so it remains
                            // there after the call.
                            item.CargoIDIn = scmodelIn.CargoID;
                            // The cargo name is filled together with the ID, so the row always
                            // carries a matching pair.
                            item.CargoNameIn = scmodelIn.CargoFullName;
                        }
                    }
                    // The outgoing cargo is filled the same way, using the row's outgoing
                    // warehouse.
                    if (string.IsNullOrEmpty(item.CargoIDOut) || item.CargoIDOut == "0")
                    {
                        //查询outid，outname
                        scmodelOut = GetStockCargoInfo(model.ZTDBName, item.KIDOut);
                        // If the lookup returns null, the item's own CargoIDOut and CargoNameOut
                        // are used as given.
                        if (scmodelOut != null)
                        {
                            // The result is written onto the request item.
                            item.CargoIDOut = scmodelOut.CargoID;
                            // The name is kept in step with the ID.
                            item.CargoNameOut = scmodelOut.CargoFullName;
                        }
                    }
                    // Serials are joined with "я" before, between and after each entry: "S1" and
                    // "S2" give "яS1яS2я".
                    if (item.BodySerialList != null && item.BodySerialList.Count > 0)
                    {
                        // The leading separator is set only when the row has at least one serial.
                        BodySerial = "я";
                        // Serials are appended in list order.
                        foreach (var bs in item.BodySerialList)
                        {
                            // Each serial is trimmed before it is appended.
                            BodySerial = BodySerial + bs.Serial.ToString().Trim() + "я";
                        }
                    }

                    //调用计价服务做判断，单价大于0，返回单价，否则返回计价服务结果

                    decimal baseCost =  GetCostPrice(model.ZTDBName, int.Parse(item.PID), Convert.ToInt32(item.KIDOut), decimal.Parse(item.BaseQty)); //基本单位单价
                    // The page's price is converted to the base unit: UnitPrice "30" with UnitRate
                    // "10" gives 3. A UnitPrice of "0" gives 0, which makes the row use baseCost
                    // below. A UnitRate of "0" throws DivideByZeroException.
                    decimal cost = decimal.Parse(item.UnitPrice) / decimal.Parse(item.UnitRate); //基本单位单价

                    // Price takes the page's base-unit price unless it is 0, in which case
                    // baseCost is used. Total likewise falls back to BaseQty × baseCost: BaseQty
                    // "5", baseCost 3.2 and Total "0" give Total 16. CostPrice and CostTotal
                    // always use baseCost, whatever price the page sent. The warehouse IDs and
                    // names on each row come from the head, while the cargo lookups above used the
                    // row's own warehouse fields.
                    SOinputDetails.Add(new AllotBillInputDetail()
                    {
                        //--------------------------------------------基础部分

                        ID = string.IsNullOrEmpty(item.EditDetailID) ? -1 : int.Parse(item.EditDetailID),//详情编辑ID
                        BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                        __RowIndex = rowIndex,
                        KInID = Convert.ToInt32(model.BillHeadData.KIDIn),//入库仓库ID
                        KInFullName = model.BillHeadData.KTypeNameIn,//入仓库名称
                        KOutID = Convert.ToInt32(model.BillHeadData.KIDOut),//出库仓库ID
                        KOutFullName = model.BillHeadData.KTypeNameOut,//出库仓库名称
                        InCargoID = Convert.ToInt32(item.CargoIDIn),
                        InCargoFullName = item.CargoNameIn,
                        OutCargoID = Convert.ToInt32(item.CargoIDOut),
                        OutCargoFullName = item.CargoNameOut,
                        PID = int.Parse(item.PID),//商品ID
                        FullName = item.PTypeName,//商品名称
                        UserCode = item.PTypeCode,//商品编号
                        IsBaseUnitID = ((item.MUID == item.UID)) ? true : false,//是否基本单位
                        CostingMethod = int.Parse(item.CostingMethod),//计价方法

                        //--------------------------------------------数量部分

                        Qty = decimal.Parse(item.BaseQty),//基本单位数量
                        MQty = decimal.Parse(item.UnitQty),//主单位数量

                        Price = cost==0? baseCost : cost, //基本单位单价
                        MPrice = decimal.Parse(item.UnitPrice),//主单位单价
                        Total = (decimal.Parse(item.Total) == 0 ? decimal.Parse(item.BaseQty) * baseCost : decimal.Parse(item.Total)),//金额
                        //--------------------------------------------转化率部分

                        UID = int.Parse(item.UID),//基本单位ID
                        MUID = int.Parse(item.MUID),//主单位ID
                        MUnitRate = decimal.Parse(item.UnitRate),//主单位换算率
                        MUnitMsg = "",//主单位换算说明，页面已经计算

                        //--------------------------------------------成本部分

                        CostPrice = baseCost,//成本单价
                        CostTotal = decimal.Parse(item.BaseQty) * baseCost,//成本金额

                        //--------------------------------------------其他部分

                        GoodsNumber = item.GoodsNumber,//生产批号
                        GoodsCostPrice = string.IsNullOrEmpty(item.GoodsCostPrice) ? 0 : decimal.Parse(item.GoodsCostPrice),//成本单价
                        ProduceDate = item.ProduceDate,//生产日期
                        ValidDate = item.ValidDate,//有效期至
                        //--------------------------------------------辅数量----2.7.23页面添加
                        FloatUID = string.IsNullOrEmpty(item.SideUID) ? -1 : int.Parse(item.SideUID),//辅单位ID,缺少辅助的long---因为前几个是单位id单位名称，下边传递辅助单位id辅助单位换算率辅助单位名称
                        FloatUnit = (item.SideUnitName) == null ? "" : item.SideUnitName,//辅助单位名称
                        FloatUnitRate = (decimal)(string.IsNullOrEmpty(item.SideUnitRate) ? 0 : decimal.Parse(item.SideUnitRate)),//辅助单位换算率
                        FloatUnitMsg = "",//辅单位换算说明，页面已经计算
                        FloatQty = string.IsNullOrEmpty(item.SideUID) ? 0 : decimal.Parse(item.SideUnitQty),//辅助单位数量，没有辅单位时为0
                        Serial = BodySerial,
                        Remarks1 = "",
                        Remarks2 = "",
                        Remarks = item.Comment,//备注
                        RedWord = 0,
                        Draft = model.Draft,//草稿单
                        SID = (int)sid, //账套
                        SFullName = model.BillHeadData.STypeName,//账套名称
                        ShowOrder = int.Parse(item.RowNum),//行号

                    });
                    // __RowIndex stays zero-based, and ShowOrder is parsed from RowNum.
                    rowIndex++;
                }
                //对TotalMoney进行重新计算，不然有些页面没有此项时，汇总报错
                AllotBillHead.TotalMoney = SOinputDetails.Sum(x => x.Total);
                #endregion

                // The head's TotalMoney has just been replaced by the sum of the row totals, so
                // the header BillTotal only survives until this point.
                AllotBillHead.Details = SOinputDetails;

                //---------------草稿和非草稿分流判断（目前应该通用）
                if (model.Draft)
                {
                    // Draft requests go through Save. The result is stored in the member
                    // _BillResultOutput rather than a local, so its last value stays on the
                    // invoker after the call.
                    _BillResultOutput = AllotBillAppSve.Save(AllotBillHead);
                }
                else
                {
                    // Non-draft requests go through Pass. Both branches then share the same error
                    // check and audit step, so a draft that returns Success is audited as well.
                    _BillResultOutput = AllotBillAppSve.Pass(AllotBillHead);
                }
                // Any entry in Errors stops the method before auditing.
                if (_BillResultOutput.Errors != null &&  _BillResultOutput.Errors.Count>0)
                {
                    // The save or pass output is returned unchanged.
                    return _BillResultOutput;
                }

                //---------------验证成功后审核
                if (_BillResultOutput.Result.Type == MsgType.Success)
                {
                    // The number assigned by Save or Pass is copied onto the head, so Auditing
                    // targets the stored bill rather than -1.
                    AllotBillHead.BillNumberId = _BillResultOutput.Result.BillNumberid;
                     // The audit result replaces the save or pass result in _BillResultOutput.
                     _BillResultOutput = AllotBillAppSve.Auditing(AllotBillHead);

                }

                // Returns the audit result on success. Otherwise it returns the unchanged save or
                // pass output, including non-success types that are not errors.
                return _BillResultOutput;
            }
            else
            {
                //红冲走单独流程
                return AllotBillAppSve.RedWord(model.BillAuditRedWordParam);
            }
        }

    }
}
