/*
 * Holds the system-management function settings as one flat data object that Newtonsoft.Json maps
 * to and from lower-case keys, with no logic of its own beyond an empty constructor. Most members
 * are int switches, counts or digit settings that read 0 when their key is absent, while a few
 * decimals and strings carry rates, limits and text. Members without a JsonProperty attribute
 * travel under their own C# names. The JsonIgnore members are the HashObject section lists, the
 * two price-strategy grids and password; they never pass through the serializer and must be filled
 * and read by other code. Members with initializers start at 1 or an empty string instead of the
 * type default.
 */
using Galbenia.Web.Script;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.DataValidate.SysManage
{
    /// <summary>
    /// 系统管理-功能配置
    /// </summary>
    public class FunctionConfigBaseEntity
    {
        //允许负库存
        [JsonProperty("allownegativestock")]
        public int AllowNegativeStock { get; set; }

        //全部业务往来单位
        [JsonProperty("btypeall")]
        public int BTypeAll { get; set; }

        //业务往来单位类型对应销售专员
        [JsonProperty("innerstypesaleralation")]
        public int InnerStypeSaleRalation { get; set; }

        //商品全称与商品名称相同
        [JsonProperty("equalproname")]
        public int EqualProName { get; set; }

        //商品全称与商品编码相同
        [JsonProperty("equalentrycode")]
        public int EqualEntryCode { get; set; }

        //商品编码重复提示
        [JsonProperty("coderepeattip")]
        public int CodeRepeatTip { get; set; }

        //输入软键盘
        [JsonProperty("saveinput")]
        public int SaveInput { get; set; }

        //预警灯
        [JsonProperty("showalarmlight")]
        public int ShowAlarmLight { get; set; }

        //库龄分析按单据日期计算
        [JsonProperty("stockageshowbybilldate")]
        public int StockAgeShowbyBilldate { get; set; }

        //买卖提醒的SMS发送时间
        [JsonProperty("smssendtime")]
        public string SmsSendTime { get; set; }

        //成本核算
        [JsonProperty("costing")]
        public int Costing { get; set; }

        //保质期管理
        [JsonProperty("ifuseproducedate")]
        public int IfUseProduceDate { get; set; }

        //货号管理
        [JsonProperty("ifusegoodsnumber")]
        public int IfUseGoodsNumber { get; set; }

        //有效期管理
        [JsonProperty("ifusevaliddate")]
        public int IfUseValiddate { get; set; }

        //带入业务发生日期
        [JsonProperty("countcostbybilldate")]
        public int CountCostbyBilldate { get; set; }

        //复杂成本单价管理
        [JsonProperty("costpricechange")]
        public int  CostPriceChange { get; set; }

        //独立价格管理
        [JsonProperty("independentoutprice")]
        public int IndependentOutPrice { get; set; }

        //金额允许超过凭证金额
        [JsonProperty("acvhrchk")]
        public int AcvhrChk { get; set; }

        //禁止借贷金额相等
        [JsonProperty("actellerchk")]
        public int ActellerChk { get; set; }

        //允许重复凭证号
        [JsonProperty("acallowthesame")]
        public int AcallowTheSame { get; set; }

        //可编辑系统凭证
        [JsonProperty("aceditsysvoucher")]
        public int AceditSysVoucher { get; set; }

        //可编辑其他系统凭证
        [JsonProperty("aceditothervoucher")]
        public int AcEditotherVoucher { get; set; }

        //禁止允许余额为负
        [JsonProperty("acbalanceiszero")]
        public int AcBalanceisZero { get; set; }

        //是否启用摘要标准化
        [JsonProperty("acsummary")]
        public int AcSummary { get; set; }

        //先摘要后科目
        [JsonProperty("acbfsummary")]
        public int AcbfSsummary { get; set; }

        //数据流管理功能
        [JsonProperty("acpitdataflow")]
        public int AcpitdataFlow { get; set; }

        //提取过滤批号带小数点商品
        [JsonProperty("acnobatchchk")]
        public int AcnobatchChk { get; set; }

        //按摘要名称带入金额
        [JsonProperty("acnomodno")]
        public int Acnomodno { get; set; }

        //凭证流水号
        [JsonProperty("acvhflowno")]
        public int Acvhflowno { get; set; }

        //审核账本凭证界面
        [JsonProperty("newvouchershow")]
        public int Newvouchershow { get; set; }

        //原位更改凭证
        [JsonProperty("actellersign")]
        public int Actellersign { get; set; }

        //FDC反冲累计亏损
        [JsonProperty("carrylossonreversefdc")]
        public int Carrylossonreversefdc { get; set; }

        //单据切换自动生成负数单据
        [JsonProperty("financeisred")]
        public int Financeisred { get; set; }

        //按负向单据单独设置
        [JsonProperty("financeisredsavetype")]
        public int Financeisredsavetype { get; set; }

        //启用条目模板
        [JsonProperty("template")]
        public int Template { get; set; }

        //参数录入方式
        [JsonProperty("postingparameter")]
        public int PostingParameter { get; set; }

        //财务相关企业启用凭证日期
        [JsonProperty("isusebillmoneydate")]
        public int IsUseBillMoneyDate { get; set; }

        //委托收货单生成应付单
        [JsonProperty("commissionbillstsh")]
        public int CommissionBillstsh { get; set; }

        //委托收货单生成应收单
        [JsonProperty("commissionbillstjs")]
        public int CommissionBillstjs { get; set; }

        //委托发货单生成应收单
        [JsonProperty("commissionbillwtfh")]
        public int CommissionBillwtfh { get; set; }

        //委托发货单生成应付单
        [JsonProperty("commissionbillwtjs")]
        public int CommissionBillwtjs { get; set; }

        //付款单全部生成凭证后，才能生成其他款类单据凭证
        [JsonProperty("paybill")]
        public int PayBill { get; set; }

        //收款单全部生成凭证后，才能生成其他款类单据凭证
        [JsonProperty("gatheringbill")]
        public int GatheringBill { get; set; }

        //单据账本联动
        [JsonProperty("tejournal")]
        public int TeJournal { get; set; }

        //繁简体之间转换
        [JsonProperty("testatement")]
        public int TeStatement { get; set; }

        //单据生成账本时转换
        [JsonProperty("tevouchertojournal")]
        public int TeVouchertoJournal { get; set; }

        //启用上架管理
        [JsonProperty("useonshelves")]
        public int UseonShelves { get; set; }

        //启用拣货管理
        [JsonProperty("usepickgoods")]
        public int UsePickGoods { get; set; }

        //启用配送管理
        [JsonProperty("usetransport")]
        public int UseTransport { get; set; }

        //实物仓盘点调整允许负库存
        [JsonProperty("isphysicalsstock")]
        public int IsPhysicalsStock { get; set; }

        //允许负库存
        [JsonProperty("physicalstocknegativestock")]
        public int PhysicalStockNegativeStock { get; set; }

        //入库报价金额=数量*单价
        [JsonProperty("quotebillinstock")]
        public int QuoteBillinStock { get; set; }

        //出库报价金额=数量*单价
        [JsonProperty("quotebilloutstock")]
        public int QuoteBilloutStock { get; set; }

        //允许单据入库数量大于报价单入库数量
        [JsonProperty("isgreaterquotebillinstock")]
        public int IsGreaterQuoteBillinStock { get; set; }

        //允许单据销售数量大于报价单销售数量
        [JsonProperty("isgreaterquotebilloutstock")]
        public int IsGreaterQuoteBilloutStock { get; set; }

        //数量与数量整数化
        [JsonProperty("qty")]
        public int Qty { get; set; }

        //数量保留小数位数
        [JsonProperty("qtynumberformat")]
        public int QtyNumberFormat { get; set; }

        //单价不允许超过几位小数位数
        [JsonProperty("price")]
        public int Price { get; set; }

        //单价保留小数位数
        [JsonProperty("pricenumberformat")]
        public int PriceNumberFormat { get; set; }

        //金额不允许超过几位小数位数
        [JsonProperty("total")]
        public int Total { get; set; }

        //金额保留小数位数
        [JsonProperty("totalnumberformat")]
        public int TotalNumberFormat { get; set; }

        //折扣不允许超过几位小数位数
        [JsonProperty("discount")]
        public int Discount { get; set; }

        //折扣保留小数位数
        [JsonProperty("discountnumberformat")]
        public int DiscountNumberFormat { get; set; }

        //税额不允许超过几位小数位数
        [JsonProperty("tax")]
        public int Tax { get; set; }

        //税额保留小数位数
        [JsonProperty("taxnumberformat")]
        public int TaxNumberFormat { get; set; }

        //汇率不允许超过几位小数位数
        [JsonProperty("exchangerate")]
        public int ExchangeRate { get; set; }

        //汇率保留小数位数
        [JsonProperty("exchangeratenumberformat")]
        public int ExchangeRateNumberFormat { get; set; }

        //百分比不允许超过几位小数位数
        [JsonProperty("percentage")]
        public int Percentage { get; set; }

        //百分比保留小数
        [JsonProperty("percentagenumberformat")]
        public int PercentageNumberFormat { get; set; }

        //折算率不允许超过几位小数位数
        [JsonProperty("translaterate")]
        public int TranslateRate { get; set; }

        //折算率保留小数位数
        [JsonProperty("translateratenumberformat")]
        public int TranslateRateNumberFormat { get; set; }

        //POS自动开启计算辅助数量
        [JsonProperty("isposstart")]
        public int IsPosStart { get; set; }

        //启用金额双计量
        [JsonProperty("userelectronweigh")]
        public int UseRelectronWeigh { get; set; }

        //启用外币管理
        [JsonProperty("iswd")]
        public int Iswd { get; set; }

        //启用发票管理
        [JsonProperty("isinvoice")]
        public int IsInvoice { get; set; }

        //启用组装商品类型
        [JsonProperty("combinationproduct")]
        public int CombinationProduct { get; set; }

        //启用商品扩展编码
        [JsonProperty("ifuseentrycodeext")]
        public int IfUseEntryCodeExt { get; set; }

        //启用父商品管理
        [JsonProperty("mngcargospace")]
        public int MngcargoSpace { get; set; }

        //启用赠品
        [JsonProperty("isfreeitem")]
        public int IsFreeItem { get; set; }

        //启用双计量单位
        [JsonProperty("doubleunit")]
        public int DoubleUnit { get; set; }

        //启用多币种
        [JsonProperty("isforeigncurrency")]
        public int IsForeignCurrency { get; set; }

        //原辅材料期初有效期超过2013年1月1日禁止销售
        [JsonProperty("invalidgoodsforbidsale")]
        public int InvalidGoodsForBidSale { get; set; }

        //启用序列号管理
        [JsonProperty("mngserial")]
        public int Mngserial { get; set; }

        //启用序列号-商品关系
        [JsonProperty("serialrelation")]
        public int SerialRelation { get; set; }

        //启启会员管理
        [JsonProperty("usevipmanage")]
        public int UseVipManage { get; set; }

        //启用序列号借入借出管理
        [JsonProperty("mnglendserial")]
        public int MngLendSerial { get; set; }

        //启用服务商品类型
        [JsonProperty("useserviceproduct")]
        public int UseServiceProduct { get; set; }

        //财务已启用业务不允许取消
        [JsonProperty("finance")]
        public int Finance { get; set; }

        //VIP生日变化时记录变动History
        [JsonProperty("vipbirthdaybj")]
        public int VipBirthDayBj { get; set; }
        //PUW30008-辅助单位
        public int IfUsePUnitRate { get; set; }
        //PUW30008-计价单位
        public int IfUsePAssistantUnit { get; set; }
        //CMC20007-发生日期  播放计划
        public string UseBillMoneyDate { get; set; }
        //WPB17014-之前是否启用外币
        public int BeforeIswd { get; set; }
        //HD10069-启用成本核算验证
        public int hdCosting { get; set; }
        //HD10069-启用父商品验证
        public int hdMngcargoSpace { get; set; }
        //ACB23001、 LKP22059:修改序列号关系
        public int checkSerialRelationState { get; set; }
        /// <summary>
        /// Like the hd-prefixed members and checkSerialRelationState above it, this member has no
        /// JsonProperty attribute. Newtonsoft.Json therefore writes it under the key iniCosting
        /// exactly as spelled, and when reading it also accepts a key that differs only in letter
        /// case. It is a separate value from Costing (key costing) and from hdCosting, and nothing
        /// in this class copies, compares or derives one from another. Keeping the three consistent
        /// is up to whoever sets them. If the input omits the key, it reads 0.
        /// </summary>
        public int iniCosting { get; set; }
        //启用预置有效期结束,后端取消停用10186
        public int ifDoCacelValidDate { get; set; }
        //修改商品管型标志,BC26005
        public string iniCanModify { get; set; }
        //BC26029:启用扫码送积分
        public int Flag { get; set; }
        //后端取消停用10186:启动标签打印功能
        [JsonProperty("tag")]
        public int Tag { get; set; }
        //后端取消停用10186-专用：按用户分组管控
        [JsonProperty("ifuseusergroup")]
        public int IfUseUserGroup { get; set; }
        //后端取消停用10186-专用：按用户参数权限控制
        [JsonProperty("ifuserparamsetting")]
        public int IfUserParamSetting { get; set; }
        //后端取消停用10186-商品的资料权限精细化管理
        [JsonProperty("commoditydatapermissiontofinemanagement")]
        public int commoditydatapermissiontofinemanagement { get; set; }
        //允许零成本仓录入单据
        [JsonProperty("allowzerocostwarehouse")]
        public int allowzerocostwarehouse { get; set; }
        //启用多仓库的精细化管理
        [JsonProperty("strstockList")]
        public string strStockList { get; set; }
        //使用的自定义单据列表
        [JsonIgnore]
        public IList<HashObject> exceptioncostingstrategy { get; set; }
        /// <summary>
        /// 	销售部分
        /// </summary>
        [JsonIgnore]
        public IList<HashObject> sale { get; set; }
        /// <summary>
        /// 	采购部分
        /// </summary>
        [JsonIgnore]
        public IList<HashObject> buy { get; set; } 
        /// <summary>
        /// 	库存部分
        /// </summary>
        [JsonIgnore]
        public IList<HashObject> stock { get; set; } 
        /// <summary>
        /// 	生产部分
        /// </summary>
        [JsonIgnore]
        public IList<HashObject> selfmade { get; set; } 
        /// <summary>
        /// 	应收应付C
        /// </summary>
        [JsonIgnore]
        public IList<HashObject> arap { get; set; } 
        /// <summary>
        /// 	财务凭证
        /// </summary>
        [JsonIgnore]
        public IList<HashObject> account { get; set; } 
        /// <summary>
        /// 	商品维修
        /// </summary>
        [JsonIgnore]
        public IList<HashObject> repair { get; set; } 
        /// <summary>
        /// 	其他
        /// </summary>
        [JsonIgnore]
        public IList<HashObject> other { get; set; } 
        /// <summary>
        /// 	报价单打印密码
        /// </summary>
        [JsonIgnore]
        public string password { get; set; }

        //启用商品关怀
        [JsonProperty("delptypecare")]
        public int delPtypeCare { get; set; }
        //按价格单商品价格列显示价格单上信息
        [JsonProperty("ptypepricelistused")]
        public int ptypePriceListUsed { get; set; }
        //商品档案窗口录入价格信息以供应链显示值为准
        [JsonProperty("ptypepricetrackused")]
        public int ptypePriceTrackUsed { get; set; }
        //使用商品进销存类型
        [JsonProperty("ptypeinstypeused")]
        public int ptypeInStypeUsed { get; set; }
        //使用商品编码来区分商品
        [JsonProperty("ptypeencodingused")]
        public int ptypeEncodingUsed { get; set; }
        //业务往来单位的时候保存数据附带商品生日(短信,邮件)
        [JsonProperty("delbtypecare")]
        public int delBtypeCare { get; set; }
        //按往来单位档案商品价格列显示往来价格信息
        [JsonProperty("btypepricetrackused")]
        public int btypePriceTrackUsed { get; set; }
        //往来单位的信用管理参数是否可修改
        [JsonProperty("btypecreditused")]
        public int btypeCreditUsed { get; set; }
        //辅助核算功能的条件录入是否可修改
        [JsonProperty("btypeassistused")]
        public int btypeAssistUsed { get; set; }
        //往来自动带出往来单位类型
        [JsonProperty("btypeencodingused")]
        public int btypeEncodingUsed { get; set; }
        //禁用条码：取前三位
        [JsonProperty("doublebarcode")]
        public int doublebarcode { get; set; }

        /// <summary>
        /// 序列号输入方式：按钮触发录入1，商品录入时自动录入2，输入流水单自动录入3
        /// </summary>
        [JsonProperty("serialnumberfunction")]
        public int serialnumberfunction { get; set; }
        /// <summary>
        /// 序列号打印默认使用值：总码2，单品码1
        /// </summary>
        [JsonProperty("serialnumberprintdefault")]
        public int serialnumberprintdefault { get; set; }

        //按商品销售最高价提示
        [JsonProperty("ptypetaxpresaleprice")]
        public int ptypetaxpresaleprice { get; set; }
        //按商品采购最低价提示
        [JsonProperty("ptypetaxprebuyprice")]
        public int ptypetaxprebuyprice { get; set; }
        //提示委外最低价
        [JsonProperty("ptypetaxpresubcontractprice")]
        public int ptypetaxpresubcontractprice { get; set; }
        //采购价格基准价设置
        [JsonProperty("buybasecalcurule")]
        public int buybasecalcurule { get; set; }
        //销售价格基准价设置
        [JsonProperty("salebasecalcurule")]
        public int salebasecalcurule { get; set; }

        //单价控制：异常最低价
        [JsonProperty("lowcontrolprice")]
        public string lowcontrolprice { get; set; }
        //单价控制：销售单据输入，单价低于【价格策略】中最低售价时提示
        [JsonProperty("lowsalepricecheck")]
        public string lowsalepricecheck { get; set; }
        //单价控制：销售单据填写价格单价大于最高控制价，提示密码
        [JsonProperty("lowsalepricecheckpassword")]
        public string lowsalepricecheckpassword { get; set; }
        //单价控制：异常最搞价
        [JsonProperty("highcontrolprice")]
        public string highcontrolprice { get; set; }
        //单价控制：采购录入单据时，单价高于【价格策略】中最高采购价时提示
        [JsonProperty("topbuypricecheck")]
        public string topbuypricecheck { get; set; }

        //根据明细保存日期智能计算
        [JsonProperty("changedatecalculate")]
        public int changedatecalculate { get; set; }
        //单价控制：采购录入单据时，单价高于【价格策略】中最高采购价时提示密码
        [JsonProperty("topbuypricecheckpassword")]
        public string topbuypricecheckpassword { get; set; }

        //价格轨迹验证
        [JsonProperty("pricetrackverification")]
        public string pricetrackverification { get; set; }

        /// <summary>
        /// Holds the sale-side strategy rows as a concrete List of PriceStrategyConfigEntity, not
        /// as the loosely typed HashObject lists used for the settings sections above. JsonIgnore
        /// keeps it out of both serialization and deserialization. After deserializing it stays
        /// null, and anything assigned to it never appears in the JSON written from this object. No
        /// initializer or constructor step creates an empty list, so code that reads it has to
        /// allow for null before iterating or counting.
        /// </summary>
        [JsonIgnore]
        public System.Collections.Generic.List<PriceStrategyConfig.PriceStrategyConfigEntity> salegrid { get; set; }
        /// <summary>
        /// Purchase-side twin of salegrid, with the same element type and the same JsonIgnore rule.
        /// It is likewise null after deserialization and absent from any JSON produced from this
        /// object. The two lists are independent, so filling or clearing one leaves the other
        /// untouched, and a change meant for both price directions has to set both. The scalar
        /// buy/sale pairs further down, such as buybtypeflag and salebtypeflag, follow the same
        /// split but, unlike these grids, do go through JSON.
        /// </summary>
        [JsonIgnore]
        public System.Collections.Generic.List<PriceStrategyConfig.PriceStrategyConfigEntity> buygrid { get; set; }

        //价格单以内部往来单位为准
        [JsonProperty("buypricetrack")]
        public int buypricetrack { get; set; }

        /// <summary>
        /// Serialized under the key buybtypeflag. It is a plain int with no range check, so any
        /// integer in the JSON is stored as received, and a missing key leaves 0 on a newly
        /// deserialized object. It sits between buypricetrack and its sale-side counterpart
        /// salebtypeflag, but the class keeps no link between them. Each must be supplied or set on
        /// its own, and changing one never adjusts the others.
        /// </summary>
        [JsonProperty("buybtypeflag")]
        public int buybtypeflag { get; set; } 

        /// <summary>
        /// Sale-side counterpart of buybtypeflag, written and read under the key salebtypeflag.
        /// Nothing ties its value to the buy flag or to salepricetrack further down. Input that
        /// supplies only one of the pair leaves the other at 0 when a new object is deserialized;
        /// the other does not take the value of its twin. Like its neighbours, it accepts any
        /// integer without validation.
        /// </summary>
        [JsonProperty("salebtypeflag")]
        public int salebtypeflag { get; set; } 

        //采购单(价格单以内部往来单位为准)
        [JsonProperty("buyorderpricetrack")]
        public int buyorderpricetrack { get; set; }

        //采购价格轨迹优先显示的字段
        [JsonProperty("buypricetrackfield")]
        public int buypricetrackfield { get; set; }

        //采购订单-采购价格来自采购订单最新采购价
        [JsonProperty("buyorderbill")]
        public int buyorderbill { get; set; }

        //采购单-采购价格来自采购订单最新采购价
        [JsonProperty("buybill")]
        public int buybill { get; set; }

        //采购退货单-采购价格来自采购订单最新采购价
        [JsonProperty("buybackbill")]
        public int buybackbill { get; set; }

        //以货换货单(采购单)-采购价格来自采购订单最新采购价
        [JsonProperty("buygoodsexchangebill")]
        public int buygoodsexchangebill { get; set; }

        //最后一次采购价格
        [JsonProperty("recentlypricetrack")]
        public int recentlypricetrack { get; set; }

        //业务往来单位类型价格单
        [JsonProperty("buystypepricetrack")]
        public int buystypepricetrack { get; set; }

        //按业务往来单位类型记录最后一次采购价格
        [JsonProperty("buystyperecpricetrack")]
        public int buystyperecpricetrack { get; set; }

        //销售单（价格单以内部往来单位为准）
        [JsonProperty("saleorderpricetrack")]
        public int saleorderpricetrack { get; set; }

        //销售价格轨迹优先显示的字段
        [JsonProperty("salepricetrackfield")]
        public int salepricetrackfield { get; set; }

        //销售订单-销售价格来自销售订单最新销售价
        [JsonProperty("saleorderbill")]
        public int saleorderbill { get; set; }

        //零售退货单-零售价格来自最新销售单价格
        [JsonProperty("retailbackbill")]
        public int retailbackbill { get; set; }

        //销售单-销售价格来自销售订单最新销售价
        [JsonProperty("salebill")]
        public int salebill { get; set; }

        //组装订单-销售价格来自销售订单最新销售价
        [JsonProperty("combinationorderbill")]
        public int combinationorderbill { get; set; }

        //组装单-销售价格来自销售订单最新销售价
        [JsonProperty("combinationsalebill")]
        public int combinationsalebill { get; set; }

        //组装退货单-销售价格来自销售订单最新销售价
        [JsonProperty("combinationsalebackbill")]
        public int combinationsalebackbill { get; set; }

        //零售单-零售价格来自销售订单最新销售价
        [JsonProperty("retailbill")]
        public int retailbill { get; set; }

        //销售退货单-零售价格来自最新销售单价格
        [JsonProperty("salebackbill")]
        public int salebackbill { get; set; }

        //以货换货单(销售单)-销售价格来自销售订单最新销售价
        [JsonProperty("salegoodsexchangebills")]
        public int salegoodsexchangebills { get; set; }

        //最后一次销售价格
        [JsonProperty("salerecentlypricetrack")]
        public int salerecentlypricetrack { get; set; }

        //业务往来单位类型价格单
        [JsonProperty("salestypepricetrack")]
        public int salestypepricetrack { get; set; }

        //按业务往来单位类型记录最后一次销售价格
        [JsonProperty("salestyperecpricetrack")]
        public int salestyperecpricetrack { get; set; }

        //价格单以内部往来单位名称为准
        [JsonProperty("salepricetrack")]
        public int salepricetrack { get; set; }

        //代办单(采购单)-采购价格来自采购订单最新采购价
        [JsonProperty("taskbill")]
        public int taskbill { get; set; }

        //代收单(采购单)-采购价格来自销售订单最新销售价
        [JsonProperty("receivebill")]
        public int receivebill { get; set; }

        /// <summary>
        /// Serialized under the key gridtype as a plain int, and 0 when the key is absent. No code
        /// in this class connects it to salegrid or buygrid. Those two lists are JsonIgnore and
        /// unaffected by this value, while this member does travel through JSON. Setting it
        /// therefore neither fills nor clears either grid, and an empty or null grid does not
        /// change it.
        /// </summary>
        [JsonProperty("gridtype")]
        public int gridtype { get; set; }

        //全部基准税率
        [JsonProperty("alltaxrate")]
        public decimal alltaxrate { get; set; }

        //全额折扣比例
        [JsonProperty("zekouvalue")]
        public decimal zekouvalue { get; set; }

        //保质期按单据默认生产日期
        [JsonProperty("producedatedefaultbilldate")]
        public int producedatedefaultbilldate { get; set; }

        //货号管理按单据日期默认值
        [JsonProperty("goodsnumberdefaultdate")]
        public int goodsnumberdefaultdate { get; set; }

        //货号管理按单据号默认值
        [JsonProperty("goodsnumberdefaultbillcode")]
        public int goodsnumberdefaultbillcode { get; set; }

        //启用第三方支付
        [JsonProperty("usedthirdpartypay")]
        public int usedthirdpartypay { get; set; }

        //费用支出转应付
        [JsonProperty("expensetoar")]
        public int expensetoar { get; set; }

        //消息提示时间
        [JsonProperty("msgnoticeinterval")]
        public int msgnoticeinterval { get; set; }

        //自动删除天数 - 已读
        [JsonProperty("autodeletealreadyread")]
        public int autodeletealreadyread { get; set; }

        //已读数
        [JsonProperty("autodeletealreadyreadnum")]
        public int autodeletealreadyreadnum { get; set; }

        //自动删除天数 - 未读
        [JsonProperty("autodeleteunread")]
        public int autodeleteunread { get; set; }

        //未读数
        [JsonProperty("autodeleteunreadnum")]
        public int autodeleteunreadnum { get; set; }

        //启用条形码打印管理
        [JsonProperty("ifusetty")]
        public int ifusetty { get; set; }

        //图片服务器地址
        [JsonProperty("accesssurl")]
        public string accesssurl { get; set; }

        //货品注册录入时自动增加品牌
        [JsonProperty("userptypebrand")]
        public int userptypebrand { get; set; }

        //删除商品图片连接同时删除图片
        [JsonProperty("deletepicturerelation")]
        public int deletepicturerelation { get; set; }

        //服装授权版本
        [JsonProperty("storetype")]
        public int storetype { get; set; }

        //云账号
        [JsonProperty("gjpcloudaccount")]
        public string gjpcloudaccount { get; set; }

        //云密码
        [JsonProperty("gjpcloudpassword")]
        public string gjpcloudpassword { get; set; }

        //促销生成收款单直接审核
        [JsonProperty("promotcost")]
        public int promotcost { get; set; }

        //重算成本无需重算未成本结算单据
        [JsonProperty("costingrerunwithoutpacketbill")]
        public int costingrerunwithoutpacketbill { get; set; }

        //允许材料超领
        [JsonProperty("allowmaterialexcessqty")]
        public int allowmaterialexcessqty { get; set; }

        //允许输入材料
        [JsonProperty("allowinputmaterial")]
        public int allowinputmaterial { get; set; }

        //允许输入退料
        [JsonProperty("allowinputreturnmaterial")]
        public int allowinputreturnmaterial { get; set; }

        //允许放弃生产计划
        [JsonProperty("allowabortproductionplan")]
        public int allowabortproductionplan { get; set; }

        //允许超任务量
        [JsonProperty("allowexceedstaskquantity")]
        public int allowexceedstaskquantity { get; set; }

        //允许超完成量
        [JsonProperty("allowovercompletion")]
        public int allowovercompletion { get; set; }

        //允许委外材料超领
        [JsonProperty("allowsubcontractmaterialexcessqty")]
        public int allowsubcontractmaterialexcessqty { get; set; }

        //允许委外输入材料
        [JsonProperty("allowsubcontractinputmaterial")]
        public int allowsubcontractinputmaterial { get; set; }

        //允许委外输入退料
        [JsonProperty("allowsubcontractinputreturnmaterial")]
        public int allowsubcontractinputreturnmaterial { get; set; }

        //允许委外放弃生产计划
        [JsonProperty("allowsubcontractabortproductionplan")]
        public int allowsubcontractabortproductionplan { get; set; }

        //允许委外超任务量
        [JsonProperty("allowsubcontractexceedstaskquantity")]
        public int allowsubcontractexceedstaskquantity { get; set; }

        //允许委外超完成量
        [JsonProperty("allowsubcontractovercompletion")]
        public int allowsubcontractovercompletion { get; set; }

        //自产启用多生产车间
        [JsonProperty("selfmadeusemultipleworkshop")]
        public int selfmadeusemultipleworkshop { get; set; }

        //允许修改生产订单工序占比
        [JsonProperty("modifyproductionmaterialqty")]
        public int modifyproductionmaterialqty { get; set; }

        //修改采购单更新采购订单价格信息
        [JsonProperty("modifybillupdatebuytrackinfo")]
        public int modifybillupdatebuytrackinfo { get; set; }

        //启动委托加工价格轨迹
        [JsonProperty("enableentrustprocessingpricetracking")]
        public int enableentrustprocessingpricetracking { get; set; }

        //启动委托加工价格轨迹
        [JsonProperty("entrustprocessingricetracktype")]
        public int entrustprocessingricetracktype { get; set; }

        //价格单以顶级往来单位为准
        [JsonProperty("entrustprocessingpricetrack")]
        public int entrustprocessingpricetrack { get; set; }

        //优先显示的字段
        [JsonProperty("entrustprocessingpricetrackfield")]
        public int entrustprocessingpricetrackfield { get; set; }

        //保存销售单的时候更新业务往来单位的销售价格最后供应价
        [JsonProperty("modifybillupdatesaletrackinfo")]
        public int modifybillupdatesaletrackinfo { get; set; }

        //是否启用商品大类分仓核算的权限
        [JsonProperty("costingoption")]
        public int costingoption { get; set; }

        //结单成本单价以期初单价为准
        [JsonProperty("nearbycostpriceafter")]
        public int nearbycostpriceafter { get; set; }

        //查询金额明细界面时默认带出商品缩略图
        [JsonProperty("showpic")]
        public int showpic { get; set; }

        //查询成本单价管理时默认带出父商品专用计算规则
        [JsonProperty("subontractbasecalcurule")]
        public int subontractbasecalcurule { get; set; }

        //库存价格管控方式：	(0:不管控,1:自动修改售价，2:自动修改成本价)
        [JsonProperty("controlsaleprice")]
        public int controlsaleprice { get; set; }

        /// <summary>
        /// Written and read under the key controlbuyprice. It follows controlsaleprice, whose
        /// comment lists the values 0, 1 and 2. Nothing in this class restricts either field to
        /// those values or keeps the two in step, so each is stored exactly as received, and a
        /// missing key gives 0. A value sent for the sale side never carries over to this buy-side
        /// member, or the other way round.
        /// </summary>
        [JsonProperty("controlbuyprice")]
        public int controlbuyprice { get; set; }

        //单价控制：销售单据输入时，如果单价低于基准价则提示库存管控方式
        [JsonProperty("alertsalepriceunderrecprice")]
        public int AlertSalePriceUnderRecPrice { get; set; }

        //低于成本价是否需要修改提醒
        [JsonProperty("undercostpricealert")]
        public int UnderCostPriceAlert { get; set; }

        //标准BOM合成公式简码启用商品专属编码
        [JsonProperty("standardbomusercodebyproduct")]
        public int StandardBomUsercodeByProduct { get; set; }

        //启用工序管理功能
        [JsonProperty("allowprocessfunction")]
        public int allowprocessfunction { get; set; }

        //启用主副产品管理功能
        [JsonProperty("allowsideproductfunction")]
        public int allowsideproductfunction { get; set; }

        /// <summary>
        /// 生产任务单审核时自动产生工票
        /// </summary>
        [JsonProperty("madetaskapprovedworkbill")]
        public int madetaskapprovedworkbill { get; set; }

        /// <summary>
        /// 生产任务单有领料单或产品产出单时：禁止修改、作废
        /// </summary>
        [JsonProperty("madetaskaudit")]
        public int madetaskaudit { get; set; }

        /// <summary>
        /// 生产任务单有工票时：禁止作废
        /// </summary>
        [JsonProperty("madetaskauditedworkbill")]
        public int madetaskauditedworkbill { get; set; }

        /// <summary>
        /// 工票中工序完工为否时禁止保存并审核
        /// </summary>
        [JsonProperty("alloprocesscompletecheck")]
        public int alloprocesscompletecheck { get; set; }

        /// <summary>
        /// 产品产出单审核时自动产生工票
        /// </summary>
        [JsonProperty("alloprocessapprovedworkticket")]
        public int alloprocessapprovedworkticket { get; set; }

        /// <summary>
        /// 启用工票工序计件工资
        /// </summary>
        [JsonProperty("modifyworkticketwage")]
        public int modifyworkticketwage { get; set; }

        /// <summary>
        /// 启动服装行业授权码打印
        /// </summary>
        [JsonProperty("printlicencenum")]
        public int printlicencenum { get; set; }

        /// <summary>
        /// 销售成本价低于0时提醒
        /// </summary>
        [JsonProperty("salecostpriceunderzeroalert")]
        public int salecostpriceunderzeroalert { get; set; }

        /// <summary>
        /// 单据电子化打印(PDF打印)
        /// </summary>
        [JsonProperty("usebillelectronicsprint")]
        public int usebillelectronicsprint { get; set; }

        //启用按商品换算关系计算销售价
        [JsonProperty("salepricebyconversionrelation")]
        public int salepricebyconversionrelation { get; set; }

        //启用按商品换算关系计算采购价
        [JsonProperty("buypricebyconversionrelation")]
        public int buypricebyconversionrelation { get; set; }

        //启用商品辅产品混合管理
        [JsonProperty("useviceproduct")]
        public int useviceproduct { get; set; }

        //生产任务计入大类
        [JsonProperty("taskqtymethod")]
        public int taskqtymethod { get; set; }

        //欠款限额控制
        [JsonProperty("arlimitcontrol")]
        public int arlimitcontrol { get; set; }

        //欠款额度控制发生额，默认3W
        [JsonProperty("arlimit")]
        public decimal arlimit { get; set; }

        //启用申领单库存分配和检查
        [JsonProperty("usegoodsallotintranandcheck")]
        public int usegoodsallotintranandcheck { get; set; }

        //允许申请数量为0的申领单保存使用
        [JsonProperty("noneedqtysave")]
        public int noneedqtysave { get; set; }

        //允许申请数量0的申领单立即审核使用
        [JsonProperty("noneedqtypass")]
        public int noneedqtypass { get; set; }

        //启用外发成品工资和发票的修改权限
        [JsonProperty("subcontractbillinvoicemodify")]
        public int subcontractbillinvoicemodify { get; set; }

        //启用外发成品工资和专员结算
        [JsonProperty("subcontractbillsettlementmodify")]
        public int subcontractbillsettlementmodify { get; set; }

        //外发成品工资和发票修改权限值
        [JsonProperty("subcontractbillinvoicemodifyoption")]
        public int subcontractbillinvoicemodifyoption { get; set; }

        //外发成品工资和专员结算修改权限值
        [JsonProperty("subcontractbillsettlementmodifyoption")]
        public int subcontractbillsettlementmodifyoption { get; set; }

        //启用成套服装工资和发屋的修改权限
        [JsonProperty("subcontractsharefeebillsharefeemodify")]
        public int subcontractsharefeebillsharefeemodify { get; set; }

        //成套服装工资和发屋修改权限值
        [JsonProperty("subcontractsharefeebillsharefeemodifyoption")]
        public int subcontractsharefeebillsharefeemodifyoption { get; set; }

        //启用成套服装工资和专员结算的修改权限
        [JsonProperty("subcontractsharefeebillsettlementmodify")]
        public int subcontractsharefeebillsettlementmodify { get; set; }

        //成套服装工资和专员结算修改权限值
        [JsonProperty("subcontractsharefeebillsettlementmodifyoption")]
        public int subcontractsharefeebillsettlementmodifyoption { get; set; }

        //成衣配料发放收货单接成衣生产类型
        [JsonProperty("autogeneratehandoverbill")]
        public int autogeneratehandoverbill { get; set; }

        //允许采购品质验收
        [JsonProperty("allowbuyqc")]
        public int allowbuyqc { get; set; }

        //允许生产品质验收
        [JsonProperty("allowselfmadeqc")]
        public int allowselfmadeqc { get; set; }

        //允许委外品质验收
        [JsonProperty("allowsubcontractqc")]
        public int allowsubcontractqc { get; set; }

        //商品库存成本单价为空时保存单据成本总价置0  修改原始的库存成本单价0时修改成本总价变动为0
        [JsonProperty("zerostockqtyclearcosttotal")]
        public int zerostockqtyclearcosttotal { get; set; }

        //启用单据界面工作台导航显示（BC31012需低钢医药解决方案套财务系统集成）
        [JsonProperty("useworkbenchdaohang")]
        public int useworkbenchdaohang { get; set; }

        //【已停用】0123启用采化日化操作成本（统一成本核算）
        [JsonProperty("allowtbbillcostprice")]
        public int AllowTbBillCostPrice { get; set; } = 1;

        //【已停用】0123启用采化日化操作成本（差值核算和单次核算）
        [JsonProperty("allowczbillcostprice")]
        public int AllowCzBillCostPrice { get; set; } = 1;

        //禁用单据生成凭证
        [JsonProperty("voucherdatetype")]
        public int VoucherDateType { get; set; } = 1;

        //启用固定资产
        [JsonProperty("assets")]
        public int Assets { get; set; } = 1;

        /// <summary>
        /// Like the other initialized members from AllowTbBillCostPrice onward, this starts at 1
        /// instead of the int default of 0. Newtonsoft.Json creates the object through the
        /// parameterless constructor, so initializers run first and a property is overwritten only
        /// when its key is present. For example, deserializing {} leaves DraftSaveNeedSerial at 1,
        /// while {"draftsaveneedserial":0} sets it to 0. Removing the initializer would turn every
        /// input that omits the key into 0 without any error.
        /// </summary>
        [JsonProperty("draftsaveneedserial")]
        public int DraftSaveNeedSerial { get; set; } = 1;
        /// <summary>
        /// No JsonProperty here, so the JSON key is Aloneusebsys as spelled, matched
        /// case-insensitively on read. The initializer makes a new instance, or one deserialized
        /// from input without this key, hold an empty string rather than null. An explicit null in
        /// the JSON still overwrites it with null, so readers cannot rely on it being non-null.
        /// Nothing in the class parses or checks its contents.
        /// </summary>
        public string Aloneusebsys { get; set; } = "";
        /// <summary>
        /// Follows the same rules as Aloneusebsys. It is serialized under its own C# name, starts
        /// as an empty string, and keeps that value only while the input omits the key. An explicit
        /// null in the JSON replaces it with null. The two strings are independent of each other
        /// and of every int switch in the class, so setting one has no effect on the rest, and any
        /// format they follow is up to whoever sets them.
        /// </summary>
        public string Isuseacsystem { get; set; } = "";

        //单据导出打印次数
        [JsonProperty("excelprintcount")]
        public int excelprintcount { get; set; } = 1;

        //	040（特殊）按往来活动时成本核算方式

        [JsonProperty("selectexceptioncostingstrategy")]
        public int selectexceptioncostingstrategy { get; set; } = 1;

        /// <summary>
        /// 构造函数
        /// </summary>
        public FunctionConfigBaseEntity()
        {
        }
    }
}
