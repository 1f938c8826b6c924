/*
 * Turns a submitted sale-type bill request into a SaleBillInput and drives it through the sale
 * bill application service. SaleBill sets the invoker's BillType and binds the service to it. A
 * red-word request goes straight to the service's RedWord call. Any other request has its head,
 * detail rows and payment accounts mapped from request strings and is saved as a draft or passed.
 * A negative-stock confirmation gets one retry with CheckIndex set, and an OK result then calls
 * Auditing with the returned bill id. The database lookups along the way are helper calls on this
 * invoker, each keyed by the request's ZTDBName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriDor.VelraLia.Dto.Input.MainBill;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.VelraLia.Invoker.Basic;
using TelriDor.VelraLia.Dto.Enum.Basic;
using TelriDor.VelraLia.Dto.Model;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill;
using Galbenia;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill.Dtos;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.FeeAccount;

using TelriDor.Web.Core.NumericCalculator;
using TelriDor.VelraLia.Dto.Input;
using Newtonsoft.Json;

namespace TelriDor.VelraLia.Invoker.WLT
{
    public partial class WLTApiInvoker : BasicInvoker, IBasicInvoker
    {
        #region 销售单
        /// <summary>
        /// Parses most head and body values from strings with int.Parse, decimal.Parse or
        /// long.Parse. Numeric fields that are not given a default, such as KIDOut, UserID, PID,
        /// UID and the body prices, must hold valid numbers, or a FormatException escapes the
        /// method. Convert.ToInt32 and Convert.ToDecimal fields turn a null into 0 but still throw
        /// on an empty string.
        /// </summary>
        public BillResultOutput SaleBill(SubmitBillReqData model)
        {
            //返回界面提示消息
            BillResultOutput result = new BillResultOutput(new BillHandleResult());

            //IsIni 是否期初
            bool ifinit = false;
            // Only the exact string "1" marks an opening-balance bill; null, empty or any other
            // value leaves it false.
            if (model.IsIni == "1")
            {
                ifinit = true;
            }

            //根据字典值判断是销售单还是销售订单还是销售退货单
            //1603-销售单,1902-销售订单,1604-销售退货单
            BillType btype = (BillType)model.BillType;

            //--销售相关的申明
            this.BillType = btype;                              //根据模式判断当前单据类型
            //申明销售开票管理项目
            var app = Manger.Resolve<ISaleBillAppService>();
            // The cast value was stored on this.BillType just above. Binding happens once, before
            // any Save, Pass, Auditing or RedWord call below, so each of those calls runs for this
            // bill type.
            app.Bind(BillType);

            // Red-word requests skip all of the mapping below and reach only the RedWord call at
            // the end of the method.
            if (!model.IsRedWord)//红冲的时候不绑定用户操作界面参数
            {

                //如果部门 SID 为空,就变成 2
                var sid = string.IsNullOrEmpty(model.BillHeadData.SID) ? 2 : int.Parse(model.BillHeadData.SID);
                // Stays false unless more than one payment row is sent.
                var IfMulAccount = false;
                // Remains 0 when BillPayDataList is null or empty. One row gives that row's AID.
                // Two or more rows give -9999 and set IfMulAccount.
                var AID = 0;

                //单账户情况下 应该传入账户ID
                if (model.BillPayDataList != null && model.BillPayDataList.Count > 0)
                {
                    // A single payment row supplies the head account directly; the same row still
                    // goes into MultAType below.
                    if (model.BillPayDataList.Count.Equals(1)) AID = Convert.ToInt32(model.BillPayDataList[0].AID);
                    else
                    {
                        // The head AID is not taken from any row in this case; each row's own AID
                        // is carried only in MultAType.
                        AID = -9999;
                        IfMulAccount = true;
                    }
                }

                // Normalises the value in place on the request, treating the literal text "NULL"
                // the same as an empty value.
                if (string.IsNullOrEmpty(model.BillHeadData.SourceBillType) || model.BillHeadData.SourceBillType == "NULL")
                {
                    // Writing back to the request means any later read of SourceBillType sees "0"
                    // rather than empty.
                    model.BillHeadData.SourceBillType = "0";
                }

                // PriceType feeds the Enum.Parse of SalePriceTypeEnum in the dto. Enum.Parse
                // accepts a member name or a numeric string, and throws ArgumentException on empty
                // input, hence this default.
                if (string.IsNullOrEmpty(model.BillHeadData.PriceType))
                {
                    // Enum.Parse accepts the numeric string "0" and returns value 0.
                    model.BillHeadData.PriceType = "0";
                }

                // The dto maps "0" to ValetAdvances and every other value to WePay, so a blank fee
                // pay type ends up as ValetAdvances.
                if (model.BillHeadData.FeePayType.IsNullOrWhiteSpace())
                {
                    // Only whitespace-or-empty values are replaced; any other text is kept and
                    // later maps to WePay.
                    model.BillHeadData.FeePayType = "0";
                }


                // Stays -1 for new bills, and for edited bills whose index lookup returns no rows.
                int vipID = -1;  //默认是 -1

                // On edit, the stored bill's index row is read so that the member it was saved
                // with carries over. The first row's VIPID cell is expected to hold an integer.
                if (model.BillHeadData.IfEditBill == "1")
                {
                    //获取会员信息
                    var dt = GetBillindex(model.ZTDBName, model.BillHeadData.EditBillNumberID, model.BillType);
                    // An empty table leaves vipID at -1 rather than failing.
                    if (dt.Rows.Count > 0)
                    {
                        // Only the first row is read even if the lookup returns several.
                        vipID = int.Parse(dt.Rows[0]["VIPID"].ToString());
                    }
                }


                // Empty EID, DID, BID and DealBID become 0, but KIDOut, UserID and the AlertDay
                // helper result are parsed without a default. CreateDate is round-tripped through
                // a millisecond format string, so it is truncated to whole milliseconds. Example:
                // 10:15:30.1234567 becomes 10:15:30.123. FromBillNumberID is parsed as int and
                // then widened to long.
                var dto = new SaleBillInput()
                {
                    //关键字段,必须传入
                    BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,             //是否修改单据

                    ModifyAuditBill = 0,//这是后台的强制修改审核的单据的参数 -1 前台  0是标准

                    //单据基础信息
                    BillCode = model.BillHeadData.BillCode,                         //单据号码 (手工单据号码,或者插入后返回)

                    EID = string.IsNullOrEmpty(model.BillHeadData.EID) ? 0 : int.Parse(model.BillHeadData.EID),            //登录ID
                    EFullName = model.BillHeadData.ETypeName,              //登录名称

                    PrePriceNum = (int)(SalePriceTypeEnum)Enum.Parse(typeof(SalePriceTypeEnum), model.BillHeadData.PriceType),

                    IsIni = ifinit,                   //是否期初

                    BillType = btype,                               //单据类型:销售订单,销售出库单,销售退货单
                    SID = sid,

                    AlertDay = int.Parse(GetAlertDayAR(model.ZTDBName, model.BillHeadData.AppBillID)),//预警日期

                    SkipVirtualStock = model.SkipVirtualStock,     //true/skip  保存时强制保存（忽略预命令）   false/not_skip  不强制保存


                    IfMulAccount = IfMulAccount,   //多账户  false 单账户


                    FromBillType = (int)model.SourceBillType,                //源单据类型
                    FromBillNumberID = (long)(string.IsNullOrEmpty(model.BillHeadData.SourceBillNumberID) ? -1 : int.Parse(model.BillHeadData.SourceBillNumberID)),         //源单据分录ID -1


                    SFullName = model.BillHeadData.STypeName,                  //销售部门名称


                    KOutID = int.Parse(model.BillHeadData.KIDOut),                          //出库仓库ID


                    KOutFullName = model.BillHeadData.KTypeNameOut,            //出库仓库名称  


                    BillDate = model.BillHeadData.BillDate,                         //单据日期

                    Maker = int.Parse(model.BillHeadData.UserID),                            //制单人ID
                    MakerName = model.BillHeadData.UserName,                //制单人名称


                    DID = string.IsNullOrEmpty(model.BillHeadData.DID) ? 0 : int.Parse(model.BillHeadData.DID),           //项目ID
                    DFullName = model.BillHeadData.DTypeName,              //项目名称
                    RedWord = 0,              //红冲状态             0正常 1 红冲 2 被红冲
                    ARAPACID = 0,              //应收账户ID 应付账户ID
                    Draft = model.Draft,              //草稿状态
                    Poster = 0,              //过账状态             0未过账  1已过账
                    Reviser = 0,              //是否修改
                    WriteOff = 0,               //是否核销
                    RedReason = "",              //红冲原因
                    CarrierUnitID = 0,
                    CheckIndex = -1,
                    BID = string.IsNullOrEmpty(model.BillHeadData.BID) ? 0 : int.Parse(model.BillHeadData.BID),             //客户id
                    BFullName = model.BillHeadData.BTypeName,     //客户名称
                    DealBID = string.IsNullOrEmpty(model.BillHeadData.DealBID) ? 0 : int.Parse(model.BillHeadData.DealBID),    //成交客户ID
                    DealBName = model.BillHeadData.DealBTypeName, //成交客户名称
                    TotalQty = Convert.ToDecimal(model.BillHeadData.BillQty),           //总数量

                    Tax = Convert.ToDecimal(model.BillHeadData.TaxRate),                           //税率

                    AID = AID,                        //账户ID
                    NTaxMoney = Convert.ToDecimal(model.BillHeadData.NTaxMoney),                       //未税金额
                    TaxMoney = Convert.ToDecimal(model.BillHeadData.TaxMoney),                        //税额

                    //用于存储档次折扣命名金额(前端不传)
                    NServiceDiscountMoney = 0,
                    ServiceDiscountMoney = 0,

                    NDiscountMoney = string.IsNullOrEmpty(model.BillHeadData.NDiscountMoney) ? 0 : decimal.Parse(model.BillHeadData.NDiscountMoney),                 //折扣额  
                    DiscountMoney = string.IsNullOrEmpty(model.BillHeadData.DiscountMoney) ? 0 : decimal.Parse(model.BillHeadData.DiscountMoney),                 //折扣额
                    PreferenceMoney = Convert.ToDecimal(model.BillHeadData.PreferenceTotal),               //优惠金额
                    NPreferenceMoney = Convert.ToDecimal(model.BillHeadData.NPreferenceTotal),               //优惠金额   新增未税优惠金额
                    TotalMoney = Convert.ToDecimal(model.BillHeadData.BillTaxTotal),                        //总金额
                    NTotalMoney = Convert.ToDecimal(model.BillHeadData.NBillTaxTotal),                        //未税金额未折
                    TotalInMoney = Convert.ToDecimal(model.BillHeadData.PayTotal),                        //实际付款
                    NTotalInMoney = Convert.ToDecimal(model.BillHeadData.NPayTotal),                        //未税实际付款
                    TotalFee = Convert.ToDecimal(model.BillHeadData.FeeTotal),    //费用总计
                    NTotalFee = Convert.ToDecimal(model.BillHeadData.NFeeTotal),        //客户费用合计（未税）
                    FeeTotalInMoney = Convert.ToDecimal(model.BillHeadData.FeePayTotal),      //客户费用实际付款
                    NFeeTotalInMoney = Convert.ToDecimal(model.BillHeadData.NFeePayTotal),     //客户费用实际付款
                    FileIDList = "",             //附件列表
                    FeePayType = model.BillHeadData.FeePayType == "0" ? FeePayType.ValetAdvances : FeePayType.WePay, //客户费用结算方式 0=按销售结算，1=按代垫结算

                    Explain = model.BillHeadData.Explain,          //备注1
                    Comment = model.BillHeadData.Comment,          //备注2


                    //其他字段
                    UserDefineIndex = BillHeadUserDefine(model.ZTDBName, model.BillHeadData.AppBillID, model.BillType),

                    VipCzMoney = 0,                            //会员充值金额
                    VipId = vipID,                            //会员
                    AuditorName = "",                 //审核人名称
                    Auditor = 0,                               //审核人id
                    CreateDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),     //登录时间


                    PayTag = "0",
                    Period = GetPeriod(model.ZTDBName, sid),                            //账期
                    ImportType = 1000,

                    CID = Convert.ToInt32(model.BillHeadData.CID),                                   //币种ID
                    CFullName = model.BillHeadData.CurrencyName,               //币种名称
                    Rate = Convert.ToDecimal(model.BillHeadData.Rate),                                 //汇率
                    Discount = Convert.ToDecimal(model.BillHeadData.Discount),                              //折扣
                };




                #region 检查数据

                //如果 id 小于等于0，那么变成-1
                if (dto.BillNumberId <= 0)
                {
                    // A non-positive edit id, such as "0", is sent the same way as a brand-new
                    // bill, which always uses -1.
                    dto.BillNumberId = -1;
                }



                #endregion

                #region 处理表体数据


                //存储表体数据的 list
                var bodyDetailList = new List<SaleInputDetail>();

                //存储费用账户
                var feeAccountList = new List<FeeAccountEntity>();

                //销售费用详细集合
                var feedetailList = new List<FeeDetailEntity>();

                // One instance is shared across rows and reassigned only for rows with no cargo. A
                // row that has its own cargo never reads it.
                StockCargoModel stockCargo = new StockCargoModel();


                //表体信息处理 --存储行号
                int rowIndex = 0;
                // rowIndex follows the order of BillBodyData, so the first row is 0 and the third
                // is 2. It is incremented only after the row is added.
                foreach (var body in model.BillBodyData)
                {
                    // Both start empty and are filled through ref by GetSerialRemarks from the
                    // row's serial.
                    var remarks1 = "";
                    var remarks2 = "";


                    // Runs for every row, including rows whose Serial is empty.
                    GetSerialRemarks(model.ZTDBName, body.Serial, ref remarks1, ref remarks2);
                    //进行判断如果没有传入仓位ID 就取当前仓库的默认仓位
                    if (string.IsNullOrEmpty(body.CargoIDOut) || body.CargoIDOut == "0")//判断仓库参数是否为空或为0
                    {
                        // Treats an empty or "0" cargo as missing and looks up the outbound
                        // warehouse's default cargo.
                        stockCargo = GetStockCargoInfo(model.ZTDBName, body.KIDOut);

                        //判断 返回值是否为空
                        if (stockCargo != null)
                        {
                            // Written back into the request row so that the CargoID parse below
                            // picks it up. If the lookup returns null, the row keeps its empty or
                            // "0" value and CargoID becomes 0 either way.
                            body.CargoIDOut = stockCargo.CargoID;
                            body.CargoNameOut = stockCargo.CargoFullName;

                        }
                    }


                    //赠品标记为1则为赠品
                    var isGift = false;

                    // Only the exact string "1" marks a gift; any other GiftType, including null,
                    // means a normal line.
                    if (body.GiftType == "1") {
                        isGift = true;
                    }

                    // Unprefixed prices are per base unit: the entered unit price is divided by
                    // UnitRate. M-prefixed prices keep the entered value. Example: UnitPrice "120"
                    // with UnitRate "12" gives Price 10 and MPrice 120. A UnitRate of "0" throws
                    // DivideByZeroException. GoodsCostTotal is BaseQty times GoodsCostPrice, so 5
                    // × 3.2 gives 16. FloatQty is parsed only when SideUID is present.
                    // SerialLength needs a non-null Serial. TotalFee and NTotalFee sum the row's
                    // shared fee entries, and BodyShareFeeList must be non-null.
                    var bodyData = new SaleInputDetail()
                    {
                        //关键字段
                        Id = model.BillHeadData.IfEditBill == "1" ? int.Parse(body.EditDetailID) : -1,                              //分录id
                        BillNumberId = model.BillHeadData.IfEditBill == "1" ? long.Parse(model.BillHeadData.EditBillNumberID) : -1,   //单据id
                        __RowIndex = rowIndex,                      //行号

                        //明细数据
                        KID = Convert.ToInt32(body.KIDOut),                      //仓库ID
                        KFullName = body.KTypeNameOut,            //仓库名称


                        CargoID = string.IsNullOrEmpty(body.CargoIDOut) ? 0 : int.Parse(body.CargoIDOut),           //仓位ID
                        CargoFullName = body.CargoNameOut,        //仓位名称
                        ItemId = 0,                    //生产批次

                        PID = int.Parse(body.PID),                         //商品ID
                        FullName = body.PTypeName,                //商品名称
                        UserCode = body.PTypeCode,                //商品编码
                        IsService = body.IsService == "1",           //是否服务

                        CostingMethod = int.Parse(body.CostingMethod),     //计价方式  应该传入后台的字典id

                        OrderBillType = StringExtensions.IsNullOrWhiteSpace(body.OrderBillType) ? -1 : (int)(BillTypeToId)Enum.Parse(typeof(BillTypeToId), body.OrderBillType),
                        OrderBillNumberID = (long)(string.IsNullOrEmpty(body.OrderBillNumberID) ? -1 : int.Parse(body.OrderBillNumberID)),
                        OrderBillID = string.IsNullOrEmpty(body.OrderDetailID) ? -1 : int.Parse(body.OrderDetailID),
                        PriceSource = body.PriceSource,

                        IsGift = isGift,                            //是否赠品

                        Qty = decimal.Parse(body.BaseQty),            //primaryNum
                        MQty = decimal.Parse(body.UnitQty),           //num
                        Price = decimal.Parse(body.UnitPrice) / decimal.Parse(body.UnitRate),                       //价格
                        NPrice = decimal.Parse(body.NUnitPrice) / decimal.Parse(body.UnitRate),                       //未税价格

                        MPrice = decimal.Parse(body.UnitPrice),       //基本单位价格
                        NMPrice = decimal.Parse(body.NUnitPrice),       //未税基本单位价格

                        Tax = decimal.Parse(body.TaxRate),                        //税率
                        TaxPrice = decimal.Parse(body.TaxPrice) / decimal.Parse(body.UnitRate),                   //含税价格
                        NTaxPrice = decimal.Parse(body.NTaxPrice) / decimal.Parse(body.UnitRate),                  //未税含价格
                        MTaxPrice = decimal.Parse(body.TaxPrice),     //基本单位含税价格
                        NMTaxPrice = decimal.Parse(body.NTaxPrice),    //基本单位未税含税价格

                        TaxMoney = decimal.Parse(body.TaxMoney),          //税额
                        NTaxMoney = decimal.Parse(body.NTaxMoney),         //未税金额     依据未税单价计算的

                        Total = decimal.Parse(body.Total),            //金额 归属不明
                        NTotal = decimal.Parse(body.NTotal),           //未税金额

                        TaxTotal = decimal.Parse(body.TaxTotal),        //价税合计 = 所有商品的价税合计之和 = 含税金额 //以含税单价为基础源数据计算
                        NTaxTotal = decimal.Parse(body.NTaxTotal),       //未税价格 = 所有商品的未税价格之和 = 未税金额 =Qty* NPrice   //以未税单价为基础源数据计算


                        Discount = decimal.Parse(body.Discount),             //折扣

                        DiscountPrice = decimal.Parse(body.DiscountPrice) / decimal.Parse(body.UnitRate),         //折扣单价
                        NDiscountPrice = decimal.Parse(body.NDiscountPrice) / decimal.Parse(body.UnitRate),        //未税折扣单价

                        MDiscountPrice = decimal.Parse(body.DiscountPrice),          //基本单位折扣单价
                        NMDiscountPrice = decimal.Parse(body.NDiscountPrice),         //未税基本单位折扣单价

                        DiscountTotal = decimal.Parse(body.DiscountTotal),         //折扣额  -  优惠金额
                        NDiscountTotal = decimal.Parse(body.NDiscountTotal),        //未税折扣额

                        //保质期计算
                        GoodsNumber = body.GoodsNumber,
                        GoodsCostOrder = string.IsNullOrEmpty(body.GoodsCostOrder) ? 0 : int.Parse(body.GoodsCostOrder),
                        GoodsCostPrice = string.IsNullOrEmpty(body.GoodsCostPrice) ? 0 : decimal.Parse(body.GoodsCostPrice),
                        GoodsCostTotal = string.IsNullOrEmpty(body.GoodsCostPrice) ? 0 : decimal.Parse(body.BaseQty) * decimal.Parse(body.GoodsCostPrice),
                        ProduceDate = body.ProduceDate,                           //生产日期
                        ValidDate = body.ValidDate,                               //有效日期
                        OutFacotryDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),     //出厂日期

                        UID = int.Parse(body.UID),                             //计量单位ID 基本
                        MUID = int.Parse(body.MUID),                           //销售单位ID

                        MUnitRate = decimal.Parse(body.UnitRate),      //换算率

                        MUnitMsg = "",                            //换算率说明   //暂时不做


                        //折让相关数据


                        FloatUID = string.IsNullOrEmpty(body.SideUID) ? -1 : int.Parse(body.SideUID),                        //折让单位ID
                        FloatUnit = body.SideUnitName ?? "",                       //折让单位名称  
                        FloatUnitRate = string.IsNullOrEmpty(body.SideUnitRate) ? 0 : decimal.Parse(body.SideUnitRate),          //折让单位换算率 

                        FloatUnitMsg = "",                        //折让单位换算说明 暂时不做

                        FloatQty = string.IsNullOrEmpty(body.SideUID) ? 0 : decimal.Parse(body.SideUnitQty),                        //折让数量  --这个需要注意是明牌数量，不进行转换


                        Serial = body.Serial,                            //序列号

                        Remarks1 = remarks1,
                        Remarks2 = remarks2,
                        //不对序列号进行拆分，序列号本身就是只能录入一个，不存在入多个的情况

                        IfSerial = string.IsNullOrEmpty(body.IfSerial) ? 0 : int.Parse(body.IfSerial),
                        SerialLength = body.Serial.Length,


                        //备注
                        Remarks = body.Comment,

                        BackQty = 0,                                      //退货数量  --行退货数量


                        RedWord = 0,                                      //红冲状态


                        EID = string.IsNullOrEmpty(model.BillHeadData.EID) ? 0 : int.Parse(model.BillHeadData.EID),                                     //登录ID
                        EUserCode = model.BillHeadData.ETypeCode,         //登录账号
                        EFullName = model.BillHeadData.ETypeName,         //登录名称


                        TotalFee = body.BodyShareFeeList.Count > 0 ? body.BodyShareFeeList.Sum(x => decimal.Parse(x.FeeTotal)) : 0,    //明细已分摊客户费用价税合计
                        NTotalFee = body.BodyShareFeeList.Count > 0 ? body.BodyShareFeeList.Sum(x => decimal.Parse(x.NFeeTotal)) : 0     //明细已分摊客户费用未税合计

                    };


                    //保留存储表体信息
                    bodyDetailList.Add(bodyData);
                    // Incremented after the add, so each row's __RowIndex equals its position in
                    // Details.
                    rowIndex++;
                }


                //传递表体参数
                dto.Details = bodyDetailList;
                dto.FeeAccount = feeAccountList;
                dto.FeeDetails = feedetailList;
                #endregion

                #region 处理账户 多账户


                //应该存在多条的账户数据  //存储账户信息
                List<ATypeDetailEntity> accountList = new List<ATypeDetailEntity>();
                // This loop runs even when there is one account, so MultAType always mirrors
                // BillPayDataList. A null BillPayDataList leaves MultAType empty.
                if (model.BillPayDataList != null)
                foreach (var account in model.BillPayDataList)  //账户列表
                {
                    // One entry per payment row, in request order. ParID drops the last five
                    // characters of ATypeID, so "0000100003" gives "00001". Math.Max keeps an
                    // ATypeID of five characters or fewer from throwing and yields "". Both Total
                    // and TotalInMoney come from the row's Total. A blank VipID becomes -1.
                    accountList.Add(new ATypeDetailEntity()
                    {
                        AID = Convert.ToInt32(account.AID),       //账户id,但是目前前台传入的数值可能是  "200000000000000001"
                        ATypeID = account.ATypeID,           //账户类型id
                        AFullName = account.ATypeName,       //账户名称

                        BillType = model.BillType,

                        VipId = string.IsNullOrEmpty(account.VipID) ? -1 : int.Parse(account.VipID), //就按多账户过去
                        VipCardCode = account.VipCardCode,
                        VipTotal = 0,

                        PayType = 0,

                        Total = Convert.ToDecimal(account.Total),  //主账户为款， 副账户为欠款 是否要做限制

                        TotalInMoney = Convert.ToDecimal(account.Total), //认为实收款也是负数
                        NTotalInMoney = Convert.ToDecimal(account.NTotal),


                        //备注
                        ParID = account.ATypeID.Substring(0, Math.Max(0, account.ATypeID.Length - 5)),//编码字段解析  编码用于排序
                        Comment = account.Comment  //备注
                    });

                }

                // Assigned even when empty, so the service never receives a null account list from
                // this path.
                dto.MultAType = accountList;

                #endregion


                //如果是保存草稿的话
                if (model.Draft)
                {
                    // A draft request is only saved, using the dto built above.
                    result = app.Save(dto);
                }
                else
                {
                    // A non-draft request goes through Pass, which posts it rather than only
                    // saving it.
                    result = app.Pass(dto);
                }

                // Logs the first service result before any retry or audit replaces it.
                LoggerExtension.Info(Logger, "提交销售单返回json：" + JsonConvert.SerializeObject(result));



                // Any error returns the first result at once, so neither the negative-stock retry
                // nor the audit step runs.
                if (result.Errors != null && result.Errors.Count > 0)
                {
                    // The result returned here is the raw Save or Pass output with its Errors
                    // list.
                    return result;
                }

                //预命令处理  库存数量为负时强制保存
                if (result.Result.Type == MsgType.WithBillConfirm && result.Result.Message.Contains("会造成库存数量为负"))   //提示是否保存
                {
                    // The retry reuses the same dto, with CheckIndex set to the row the question
                    // was raised on, so that row is not asked about again. The SkipVirtualStock
                    // flag on the dto is unchanged. There is only one retry, and its result flows
                    // on to the audit step.
                    dto.CheckIndex = result.Result.SkipOrder;     //主要为了防止预命令失效

                    // The retry makes the same draft-or-pass choice as the first call.
                    if (model.Draft)  //草稿
                    {
                        // The retried draft save uses the same dto, now carrying the CheckIndex
                        // from the first result.
                        result = app.Save(dto);
                    }
                    else
                    {
                        // The retried pass uses the same dto, now carrying the CheckIndex from the
                        // first result.
                        result = app.Pass(dto);
                    }
                }


                //发送事件  自动审核处理
                if (result.Result.Type == MsgType.WithOk)
                {
                    // The id comes from the latest result, so a new bill is audited under the id
                    // the service just assigned. This step runs whenever the result is WithOk,
                    // including after a draft save.
                    dto.BillNumberId = result.Result.BillNumberid;

                    //自动审核
                    result = app.Auditing(dto);
                }
                // Logs the final result, whether it came from the audit, the retry or the first
                // call.
                LoggerExtension.Info(Logger, "提交销售单返回json1：" + JsonConvert.SerializeObject(result));

                // Returns the output of whichever service call ran last on this path.
                return result;

            }

            // The red-word path passes only BillAuditRedWordParam and false to the bound service;
            // no head, body or payment data is parsed.
            return app.RedWord(model.BillAuditRedWordParam, false);
        }

        #endregion
    }

}
