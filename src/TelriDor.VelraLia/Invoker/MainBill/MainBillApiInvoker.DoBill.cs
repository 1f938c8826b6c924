/*
 * Builds a sale-return bill from a submitted request and sends it to the resolved
 * ISaleBackBillAppService. For a normal request, the header, the detail rows and the per-account
 * payment lines are mapped into one SaleBackBillInput. That input is saved as a draft or passed.
 * If the service asks to confirm a negative stock quantity, it is submitted once more, and a
 * successful result is then audited. A red-word request skips all of this and goes straight to
 * RedWord. Each service result is stored in the instance field _BillResultOutput, which is
 * overwritten at every step, before it is returned.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Application.Sale.SaleBackBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleBackBill.Dtos;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Input.MainBill;
using Newtonsoft.Json;
using Galbenia.Web.Script;
using TelriDor.VelraLia.Dto.Model;

namespace TelriDor.VelraLia.Invoker.MainBill
{
    public partial class MainBillApiInvoker
    {
        /// <summary>
        /// Returns the last service result of the chain. String fields of the request are parsed
        /// with int.Parse, decimal.Parse, long.Parse and Enum.Parse, so a malformed or missing
        /// value throws instead of producing an error result.
        /// </summary>
        public BillResultOutput SaleBackBill(SubmitBillReqData model)
        {

            // The numeric bill type from the request becomes the BillType that is written into the
            // header.
            BillType billType = (BillType)model.BillType;
            // The service is resolved from the container on every call and shared by every step
            // below (Save, Pass, Auditing, RedWord).
            var saleBackBillService = Manger.Resolve<ISaleBackBillAppService>();

            //绑定在初始化的时候做了，这里是多余的，但方便测试。
            saleBackBillService.Bind(BillType);

            // A non-red-word request builds and posts a new bill, or rebuilds an edited one. A
            // red-word request only forwards BillAuditRedWordParam.
            if (!model.IsRedWord)
            {//不是红冲               
                // An empty SID falls back to account set 2, so "" gives 2 and "5" gives 5. The
                // same number is used for the period lookup, the header SID and every detail SID.
                int StockNumber = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);

                #region 是否转账名细账
                bool IfMulAccount = false;//是否转账名细账                
                int AID = 0;//结算帐户ID
                // With no payment lines, AID stays 0 and IfMulAccount stays false. With one line,
                // AID is that line's account. With two or more lines, AID is set to the marker
                // -9999 and IfMulAccount to true, and the split is carried by MultAType.
                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    if (model.BillPayDataList.Count.Equals(1))
                    {
                        AID = Convert.ToInt32(model.BillPayDataList[0].AID);
                    }
                    else
                    {
                        AID = -9999;
                        IfMulAccount = true;
                    }
                }
                #endregion


                // The header comes mostly from BillHeadData. BillNumberID is the edited bill's ID
                // only when IfEditBill is "1", otherwise -1. CreateDate is formatted and reparsed,
                // which keeps milliseconds but drops smaller ticks. PrePriceNum accepts an enum
                // name or a numeric string, and throws on anything else.
                SaleBackBillInput saleOrderBillInput = new SaleBackBillInput
                {
                    BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,
                    ModifyAuditBill = 0,                    
                    RedWord = 0,
                    Poster = 0,
                    Reviser = 0,
                    CheckIndex = -1,
                    WriteOff = 0,
                    RedReason = "",
                    CarrierUnitID = 0,
                    NTaxMoney = Convert.ToDecimal(model.BillHeadData.NTaxMoney),
                    TaxMoney = Convert.ToDecimal(model.BillHeadData.TaxMoney),
                    NServiceDiscountMoney = 0,
                    ServiceDiscountMoney = 0,
                    NDiscountMoney = Convert.ToDecimal(model.BillHeadData.NDiscountMoney),
                    DiscountMoney = Convert.ToDecimal(model.BillHeadData.DiscountMoney),
                    FromBillNumberID = string.IsNullOrEmpty(model.BillHeadData.SourceBillNumberID) ? -1 : int.Parse(model.BillHeadData.SourceBillNumberID),
                    FromBillType = model.SourceBillType,
                    VipCzMoney = 0,
                    VipId = -1,
                    AuditorName = "",
                    Auditor = 0,
                    CreateDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),
                    PrePriceNum = (int)(SalePriceTypeEnum)Enum.Parse(typeof(SalePriceTypeEnum), model.BillHeadData.PriceType),//单价方案,1=原价方案（或最高售价）;2=优惠方案（或最低售价）;3=无（或成本价）,
                    Period = GetPeriod(model.ZTDBName, StockNumber),//会计期间
                    AlertDay = 9999,//警示天数
                    IfMulAccount = IfMulAccount,//是否转账名细账
                    Draft = model.Draft,//是否暂存                                
                    BID = Convert.ToInt32(model.BillHeadData.BID),
                    BFullName = model.BillHeadData.BTypeName,
                    DID = Convert.ToInt32(model.BillHeadData.DID),
                    DFullName = model.BillHeadData.DTypeName,
                    Maker = Convert.ToInt32(model.BillHeadData.UserID),//制单人UID
                    MakerName = model.BillHeadData.UserName,//制单人
                    DealBID = Convert.ToInt32(model.BillHeadData.DealBID),//经手人ID
                    DealBName = model.BillHeadData.DealBTypeName,//经手人
                    BillDate = model.BillHeadData.BillDate,//单据日期,商家应用只有一个日期，这主单据日期，子单据日期都是一样的                    
                    SID = StockNumber,//帐套Id
                    SFullName = model.BillHeadData.STypeName,//账套名称
                    KInID = Convert.ToInt32(model.BillHeadData.KIDIn),//本方仓库ID
                    KInFullName = model.BillHeadData.KTypeNameIn,//本方仓库名称 
                    EID = Convert.ToInt32(model.BillHeadData.EID),//业务员Id
                    EFullName = model.BillHeadData.ETypeName,//业务员                    
                    BillType = billType,//单据类型             
                    IsIni = false,//是否初始化单据                                       
                    BillCode = model.BillHeadData.BillCode,//单据编码
                    ARAPACID = 0,
                    TotalQty = Convert.ToDecimal(model.BillHeadData.BillQty),//总数
                    //多币种优化添加字段
                    CID = Convert.ToInt32(model.BillHeadData.CID),
                    CFullName = model.BillHeadData.CurrencyName,
                    Rate = Convert.ToDecimal(model.BillHeadData.Rate),
                    Discount = Convert.ToDecimal(model.BillHeadData.Discount),
                    Tax = Convert.ToDecimal(model.BillHeadData.TaxRate),
                    AID = AID,
                    PreferenceMoney = Convert.ToDecimal(model.BillHeadData.PreferenceTotal),
                    NPreferenceMoney = Convert.ToDecimal(model.BillHeadData.NPreferenceTotal),
                    TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTaxTotal),
                    NTotalMoney = Convert.ToDecimal(model.BillHeadData.NBillTaxTotal),
                    TotalInMoney = Convert.ToDecimal(model.BillHeadData.PayTotal),
                    NTotalInMoney = Convert.ToDecimal(model.BillHeadData.NPayTotal),
                    FileIDList = "",//附件列表                                                            
                    Explain = model.BillHeadData.Explain,//附加说明　
                    Comment = model.BillHeadData.Comment,//备注                    
                };
                // The import type is fixed before any service call, so both Save and Pass see it.
                saleOrderBillInput.ImportType = 1000;//web端添加
                // Any non-positive bill ID is normalised to -1. For example, an edit request with
                // EditBillNumberID "0" is treated like a new bill.
                if (saleOrderBillInput.BillNumberID <= 0 && saleOrderBillInput.BillNumberID != null) { saleOrderBillInput.BillNumberID = -1; }
                List<SaleBackBillDetailInput> saleOrderBillInputDetlist = new List<SaleBackBillDetailInput>();
                // One StockCargoModel instance is reused across rows and is reassigned only when a
                // row lacks a cargo location.
                var stockInfo = new StockCargoModel();

                // rowNum is a zero-based counter that feeds __RowIndex, while ShowOrder still
                // comes from the row's own RowNum.
                var rowNum = 0; // 某些情况下没有传行号，这里自动排序
                foreach (var item in model.BillBodyData)
                {
                    string SerialResult = "";
                    bool isgift = false;
                    if (item.GiftType == "1")
                    {
                        isgift = true;
                    }
                    // A missing or "0" cargo location is filled from the warehouse's stock cargo
                    // info. If the lookup returns null the row keeps its value, and
                    // Convert.ToInt32 later turns null or "0" into cargo ID 0.
                    if(string.IsNullOrEmpty(item.CargoIDIn) || item.CargoIDIn == "0")
                    {
                        //处理商品多库存问题
                        stockInfo = GetStockCargoInfo(model.ZTDBName, item.KIDIn);
                        if (stockInfo != null)
                        {
                            item.CargoIDIn = stockInfo.CargoID;
                            item.CargoNameIn = stockInfo.CargoFullName;
                        }
                    }
                    //有成本价，则选中标记 并为明细成本价赋值
                    //成本价来源-1,自动计算,1,有库存取出库成本,2零售价倒算,3.表格录入
                    bool input_costprice = false;
                    // CostingMethod "3" reads the price from the price table by product and
                    // entered unit (MUID). The row is marked as entered cost even when no price
                    // row is found, in which case the row's own GoodsCostPrice is kept.
                    if (item.CostingMethod == "3")
                    {
                        string sql = $"SELECT RecAmgSTypeBuyPrice FROM dbo.Bas_PType_Price WHERE PID=@PID AND UID=@UID ";
                        // A separate database context is opened and disposed for each such row,
                        // against the database named by ZTDBName.
                        using (DbContext dbContext = (DbContext)Manger.Resolve<IDbContextFactory>().CreateString(model.ZTDBName))
                        {
                            var p = new SqlDbParameters();
                            p.Add("@PID", item.PID);
                            p.Add("@UID", item.MUID);
                            var paTypeEntity = ((IDbConnection)dbContext).SelectFirstRow(sql, p);
                            if (paTypeEntity != null)
                            {
                                // The price arrives as a string and replaces GoodsCostPrice, so it
                                // then drives both the unit cost and the cost total below.
                                item.GoodsCostPrice = paTypeEntity.GetValue<string>("recamgstypebuyprice");
                            }
                        }
                        input_costprice = true;
                    }

                    // Serials are joined with the delimiter on both ends. For example, serials "A1
                    // " and "B2" become "яA1яB2я" after trimming. Rows without serials send "".
                    if (item.BodySerialList != null && item.BodySerialList.Count > 0)
                    {
                        SerialResult = "я";
                        foreach (var serial in item.BodySerialList)
                        {
                            SerialResult = SerialResult + serial.Serial.ToString().Trim() + "я";
                        }
                    }

                    // Base-unit prices are the entered unit prices divided by UnitRate. For
                    // example, UnitPrice 24 with UnitRate 12 gives Price 2 and MPrice 24. A
                    // UnitRate of "0" throws DivideByZeroException. GoodsCostTotal is BaseQty
                    // times the cost price, so 10 × 3.5 gives 35. FloatQty is parsed only when
                    // SideUID is present. A row source type that is blank becomes
                    // BillTypeToId.NULL.
                    saleOrderBillInputDetlist.Add(new SaleBackBillDetailInput
                    {
                        ID = string.IsNullOrEmpty(item.EditDetailID) ? -1 : int.Parse(item.EditDetailID),//明细ID
                        BillNumberID = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,//单据ID
                        __RowIndex = rowNum,
                        IsIni = 0,//是否初始化   
                        KID = Convert.ToInt32(item.KIDIn),//本方仓库                            
                        KFullName = item.KTypeNameIn,//本方仓库名称  
                        CargoID = Convert.ToInt32(item.CargoIDIn),//本方多库位
                        CargofullName = item.CargoNameIn,//本方多库位名称  
                        PID = int.Parse(item.PID),//商品ID
                        FullName = item.PTypeName,//商品名称
                        UserCode = item.PTypeCode,//商品编码      
                        IsService = false,//是否服务                            
                        CostingMethod = int.Parse(item.CostingMethod),//计价模式
                        PriceSource = item.PriceSource,//价格来源：0,手动输入,1,销售价,2,零售价,3,最近零售,4 最近采购
                        IsGift = isgift,//是否赠送
                        IsBaseUnitID = item.MUID == item.UID,//是否主单位录入
                        Qty = decimal.Parse(item.BaseQty),//数量
                        MQty = decimal.Parse(item.UnitQty),//明细数量
                        Price = decimal.Parse(item.UnitPrice) / decimal.Parse(item.UnitRate),//单价
                        NPrice = decimal.Parse(item.NUnitPrice) / decimal.Parse(item.UnitRate),//无税单价
                        MPrice = decimal.Parse(item.UnitPrice),//明细单价 
                        NMPrice = decimal.Parse(item.NUnitPrice),//表格输入无税单价
                        Total = decimal.Parse(item.Total),//金额
                        NTotal = decimal.Parse(item.NTotal),//无税金额
                        Tax = decimal.Parse(item.TaxRate),//税率
                        TaxPrice = decimal.Parse(item.TaxPrice) / decimal.Parse(item.UnitRate),//含税单价
                        NTaxPrice = decimal.Parse(item.NTaxPrice) / decimal.Parse(item.UnitRate),//明细无税单价
                        MTaxPrice = decimal.Parse(item.TaxPrice),//明细含税单价
                        NMTaxPrice = decimal.Parse(item.NTaxPrice),//明细含税无税单价
                        TaxMoney = decimal.Parse(item.TaxMoney),//税额
                        NTaxMoney = decimal.Parse(item.NTaxMoney),//无税税额
                        TaxTotal = decimal.Parse(item.TaxTotal),//价税合计
                        NTaxTotal = decimal.Parse(item.NTaxTotal), //无税价税合计
                        Discount = decimal.Parse(item.Discount),//折扣
                        DiscountPrice = decimal.Parse(item.DiscountPrice) / decimal.Parse(item.UnitRate),//折扣单价
                        NDiscountPrice = decimal.Parse(item.NDiscountPrice) / decimal.Parse(item.UnitRate),//折扣无税单价
                        MDiscountPrice = decimal.Parse(item.DiscountPrice),//明细折扣单价
                        NMDiscountPrice = decimal.Parse(item.NDiscountPrice),//明细折扣无税单价
                        DiscountTotal = decimal.Parse(item.DiscountTotal),//折扣额
                        NDiscountTotal = decimal.Parse(item.NDiscountTotal),//无税折扣额
                        UID = int.Parse(item.UID),//单位id
                        MUID = int.Parse(item.MUID),//实际录入单位ID
                        MUnitRate = decimal.Parse(item.UnitRate),//实际录入换算率                            
                        MUnitMsg = "",//实际录入换算率消息                                                
                        GoodsNumber = item.GoodsNumber,//批号
                        GoodsCostOrder = string.IsNullOrEmpty(item.GoodsCostOrder) ? 0 : int.Parse(item.GoodsCostOrder),//批次序号
                        GoodsCostPrice = string.IsNullOrEmpty(item.GoodsCostPrice) ? 0 : decimal.Parse(item.GoodsCostPrice),//成本单价
                        IsInputCostPrice = input_costprice,//是否录入成本
                        GoodsCostTotal = string.IsNullOrEmpty(item.GoodsCostPrice) ? 0 : decimal.Parse(item.BaseQty) * decimal.Parse(item.GoodsCostPrice),//成本合计
                        ProduceDate = item.ProduceDate,//生产日期
                        ValidDate = item.ValidDate,//有效期
                        FloatUID = string.IsNullOrEmpty(item.SideUID) ? -1 : int.Parse(item.SideUID),//辅助单位ID
                        FloatUnit = item.SideUnitName == null ? "" : item.SideUnitName,//辅助单位
                        FloatUnitRate = string.IsNullOrEmpty(item.SideUnitRate) ? 0 : decimal.Parse(item.SideUnitRate),//辅助单位换算率                            
                        FloatUnitMsg = "",//辅助单位换算消息
                        FloatQty = string.IsNullOrEmpty(item.SideUID) ? 0 : decimal.Parse(item.SideUnitQty),//辅助单位数量
                        Serial = SerialResult,
                        Remarks1 = "",
                        Remarks2 = "",
                        Remarks = item.Comment,//备注
                        Draft = false,//暂存
                        BillDate = model.BillHeadData.BillDate,//单据日期
                        ShowOrder = int.Parse(item.RowNum),//序号                            
                        SID = StockNumber,//账套ID用于记账，查询单据从页面返回即可，因为页面可以根据不同账套显示不同单据信息
                        RedWord = 0,
                        EID = Convert.ToInt32(model.BillHeadData.EID),//业务员Id
                        EFullName = model.BillHeadData.ETypeName,//业务员
                        OldBillNumberID = string.IsNullOrEmpty(item.SourceBillNumberID) ? -1 : int.Parse(item.SourceBillNumberID), // 来源单据 ID
                        OldBillType = (int)(item.SourceBillType.IsNullOrWhiteSpace() ? BillTypeToId.NULL : (BillTypeToId)Enum.Parse(typeof(BillTypeToId),item.SourceBillType)), // 来源单据类型。当时的单据类型一切都是GSP自己决定的
                        OldBillID = string.IsNullOrEmpty(item.SourceDetailID) ? -1 : int.Parse(item.SourceDetailID), // 来源单据明细 ID。
                        
                    });

                    // The counter advances only after a row is added, so __RowIndex runs 0, 1, 2…
                    // without gaps.
                    rowNum++;
                }
                // Details must be attached before Save or Pass, because the service receives the
                // whole input in one call.
                saleOrderBillInput.Details = saleOrderBillInputDetlist;

                #region 转账明细账 

                // Every payment line becomes an account detail, including a single one, so
                // MultAType is filled even when IfMulAccount is false.
                List<ATypeDetailEntity> MultAtypeList = new List<ATypeDetailEntity>();

                if (model.BillPayDataList != null)
                {
                    foreach (var item in model.BillPayDataList)
                    {
                        // Total and TotalInMoney both take the line total. ParID drops the last
                        // five characters of ATypeID, so "0000100002" gives "00001", and an ID of
                        // five characters or fewer gives "". A null ATypeID throws.
                        MultAtypeList.Add(new ATypeDetailEntity
                        {
                            AID = Convert.ToInt32(item.AID),
                            ATypeID = item.ATypeID,
                            AFullName = item.ATypeName,
                            BillType = model.BillType,
                            VipId = string.IsNullOrEmpty(item.VipID) ? -1 : int.Parse(item.VipID),//会员卡id
                            VipCardCode = item.VipCardCode,//会员卡号  
                            VipTotal = 0,//会员卡累计消费额
                            PayType = 0,
                            Total = Convert.ToDecimal(item.Total),
                            TotalInMoney = Convert.ToDecimal(item.Total),//转入
                            NTotalInMoney = Convert.ToDecimal(item.NTotal),
                            ParID = item.ATypeID.Substring(0, Math.Max(0, item.ATypeID.Length - 5)),//结帐顺序
                            Comment = item.Comment

                        });
                    }
                }

                // With no payment list, an empty list is attached rather than null.
                saleOrderBillInput.MultAType = MultAtypeList;//转账明细

                #endregion

                // Draft requests are only saved. Non-draft requests are passed (posted).
                if (model.Draft)//暂存
                {
                    _BillResultOutput = saleBackBillService.Save(saleOrderBillInput);
                }
                else
                {
                    _BillResultOutput = saleBackBillService.Pass(saleOrderBillInput);
                }
                // Validation errors end the call here, so no retry or audit runs.
                if (_BillResultOutput.Errors != null && _BillResultOutput.Errors.Count > 0)
                {
                    return _BillResultOutput;
                }
                // The negative-stock confirmation is recognised by matching its message text. The
                // input is resubmitted once through the same Save or Pass branch, with CheckIndex
                // set to -1, the value it was built with. A second confirmation is not retried.
                if (_BillResultOutput.Result.Type == MsgType.WithBillConfirm && _BillResultOutput.Result.Message.Contains("会造成库存数量为负"))//库存不足
                {
                    saleOrderBillInput.CheckIndex = -1;
                    if (model.Draft)//暂存
                    {
                        _BillResultOutput = saleBackBillService.Save(saleOrderBillInput);
                    }
                    else
                    {
                        _BillResultOutput = saleBackBillService.Pass(saleOrderBillInput);
                    }
                }
                // Only a Success result is audited. The new bill ID from the save or pass result
                // is copied into the input first, and the audit result then replaces the stored
                // result.
                if (_BillResultOutput.Result.Type == MsgType.Success)//此时单据UID为0,需要再插入一次
                {
                    saleOrderBillInput.BillNumberID = _BillResultOutput.Result.BillNumberid;
                    _BillResultOutput = saleBackBillService.Auditing(saleOrderBillInput);//审核
                }
                // Whatever the result type, a bill ID of 0 at this point replaces the message with
                // the posting-failed text.
                if (_BillResultOutput.Result.BillNumberid == 0)
                {
                    _BillResultOutput.Result.Message = "过账失败";
                }
                return _BillResultOutput;
            }
            else//红冲
            {
                // The red-word branch builds no input, does no retry, and returns the service
                // result directly without storing it in _BillResultOutput.
                return saleBackBillService.RedWord(model.BillAuditRedWordParam);
            }
        }
    }
}
