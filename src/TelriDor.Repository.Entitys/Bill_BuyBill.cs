/*
 * Maps one row of the Bill_BuyBill table to a plain serializable object through the JalviTec.ORM
 * TableMapper and ColumnMapper attributes, each property naming its column and SQL type. ID is the
 * identity primary key, so the database assigns it and a new object holds 0 until saved.
 * BillNumberId is a separate BIGINT bill number, not the key. Money, price and quantity values use
 * decimal for the NUMERIC(28,8) columns, keeping up to eight fractional digits without binary
 * rounding. Formulas in the summaries, such as DiscountPrice = Price*折扣, are only stored, never
 * computed or checked here, so whoever fills the object must keep related fields consistent.
 */
using System;
using JalviTec.ORM;
namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// 采购类表 
    /// </summary>
    [Serializable]
    [TableMapper("Bill_BuyBill")]
    public class Bill_BuyBill
    {
        /// <summary>
        /// Leaves every property at its default, so a fresh object has 0 in every number column,
        /// false in every BIT column and null in every string, and the ORM or caller must set
        /// values before use. Because 0 is also a legal value for link columns such as KID, UID or
        /// FromBillID, and for amounts such as Qty, an unset field cannot be told apart from one
        /// deliberately set to 0. Discount in particular starts at 0 rather than 1, so
        /// Price*Discount on an object whose discount was never filled in gives 0.
        /// </summary>
        public Bill_BuyBill()
        { }
        /// <summary>
        /// 单据编号：包含序号的合成单据号
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberId", ColumnDataType = "BIGINT")]
        public long BillNumberId { get; set; }
        /// <summary>
        /// 价格类别表的ID
        /// </summary>
        [ColumnMapper(ColumnName = "PID", ColumnDataType = "INT")]
        public int PID { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [ColumnMapper(ColumnName = "Remarks", ColumnDataType = "NVARCHAR(600)")]
        public string Remarks { get; set; }
        /// <summary>
        /// 组号
        /// </summary>
        [ColumnMapper(ColumnName = "TeamNo", ColumnDataType = "INT")]
        public int TeamNo { get; set; }
        /// <summary>
        /// 自增ID
        /// </summary>
        [ColumnMapper(ColumnName = "ID", ColumnDataType = "INT", IsPrimaryKey = true, IsIdentity = true)]
        public int ID { get; set; }
        /// <summary>
        /// 订单单据编号：分支机构订单采购生成总公司订单采购单据时记录订单单据编号
        /// </summary>
        [ColumnMapper(ColumnName = "OrderBillNumberID", ColumnDataType = "BIGINT")]
        public long OrderBillNumberID { get; set; }
        /// <summary>
        /// 订单单据明细Id
        /// </summary>
        [ColumnMapper(ColumnName = "OrderBillID", ColumnDataType = "INT")]
        public int OrderBillID { get; set; }
        /// <summary>
        /// 订单类型
        /// </summary>
        [ColumnMapper(ColumnName = "OrderBillType", ColumnDataType = "INT")]
        public int OrderBillType { get; set; }
        /// <summary>
        /// 录入单价：
        /// </summary>
        [ColumnMapper(ColumnName = "InputCostPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal InputCostPrice { get; set; }
        /// <summary>
        /// 商品里的成本价按录入要求录入时对成本价单价顺序
        /// </summary>
        [ColumnMapper(ColumnName = "GoodsCostOrder", ColumnDataType = "INT")]
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// 已退数量
        /// </summary>
        [ColumnMapper(ColumnName = "BackQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BackQty { get; set; }
        /// <summary>
        /// 已退浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "BackFloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BackFloatQty { get; set; }
        /// <summary>
        /// GoodsNumber, ProduceDate and ValidDate are mapped without summaries as NVARCHAR(200)
        /// text columns, so all three stay null until set and this class checks no format, length
        /// or content. Text longer than 200 characters does not fit the declared column type.
        /// Anyone adding a description or a similar column should follow the same ColumnMapper
        /// pattern, with ColumnName matching the database column exactly, since the attribute
        /// records that name and not the property name.
        /// </summary>
        [ColumnMapper(ColumnName = "GoodsNumber", ColumnDataType = "NVARCHAR(200)")]
        public string GoodsNumber { get; set; }
        /// <summary>
        /// ProduceDate is held as a string rather than DateTime, so no parsing or calendar check is
        /// done and null, an empty string or arbitrary text are all accepted. Sorting or comparing
        /// these values compares characters, not dates: text in a variable-width form, such as
        /// single-digit months, orders differently from the calendar. Callers that compare or sort
        /// these values therefore need a fixed-width format.
        /// </summary>
        [ColumnMapper(ColumnName = "ProduceDate", ColumnDataType = "NVARCHAR(200)")]
        public string ProduceDate { get; set; }
        /// <summary>
        /// ValidDate is text in the same way as ProduceDate, and nothing in the class ties the two
        /// together. A ValidDate earlier than ProduceDate, or one left null while ProduceDate is
        /// set, is stored as given. Any rule relating them has to be applied by the code that fills
        /// the object, and converting either value to a date must handle null and unparsable text.
        /// </summary>
        [ColumnMapper(ColumnName = "ValidDate", ColumnDataType = "NVARCHAR(200)")]
        public string ValidDate { get; set; }
        /// <summary>
        /// 已执行加工数量=数量-未执行数量  兼容数据库2.2
        /// </summary>
        [ColumnMapper(ColumnName = "IniCompleteQTY", ColumnDataType = "NUMERIC(28,8)")]
        public decimal IniCompleteQTY { get; set; }
        /// <summary>
        /// 已执行加工金额=金额-未执行金额 草稿用
        /// </summary>
        [ColumnMapper(ColumnName = "IniCompleteTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal IniCompleteTotal { get; set; }
        /// <summary>
        /// 未执行加工金额 草稿用
        /// </summary>
        [ColumnMapper(ColumnName = "IniNCompleteTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal IniNCompleteTotal { get; set; }
        /// <summary>
        /// 已执行加工数量=数量-未执行数量  兼容数据库2.2
        /// </summary>
        [ColumnMapper(ColumnName = "CompleteQTY", ColumnDataType = "NUMERIC(28,8)")]
        public decimal CompleteQTY { get; set; }
        /// <summary>
        /// 已执行加工金额=金额-未执行金额 过账用
        /// </summary>
        [ColumnMapper(ColumnName = "CompleteTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// 未执行金额 过账用
        /// </summary>
        [ColumnMapper(ColumnName = "NCompleteTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// 成本价
        /// </summary>
        [ColumnMapper(ColumnName = "GoodsCostPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// 是否录入成本价
        /// </summary>
        [ColumnMapper(ColumnName = "IsInputCostPrice", ColumnDataType = "BIT")]
        public bool IsInputCostPrice { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        [ColumnMapper(ColumnName = "KID", ColumnDataType = "INT")]
        public int KID { get; set; }
        /// <summary>
        /// SID is an INT column with no summary, and the shown code gives it no meaning beyond its
        /// mapping. Like the other INT columns it defaults to 0, and the class does not distinguish
        /// 0 from a real value. Its ColumnName and ColumnDataType must keep matching the table,
        /// because the mapping records those attribute values rather than anything taken from the
        /// property itself.
        /// </summary>
        [ColumnMapper(ColumnName = "SID", ColumnDataType = "INT")]
        public int SID { get; set; }
        /// <summary>
        /// //对应的流程单据编号
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillNumberID", ColumnDataType = "BIGINT")]
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 对应的来源单据ID
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillID", ColumnDataType = "INT")]
        public int FromBillID { get; set; }
        /// <summary>
        /// 对应的来源单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillType", ColumnDataType = "INT")]
        public int FromBillType { get; set; }
        /// <summary>
        /// 商品换算单位ID
        /// </summary>
        [ColumnMapper(ColumnName = "UID", ColumnDataType = "INT")]
        public int UID { get; set; }
        /// <summary>
        /// 数量 =基本单位数量 单位：用户选择单位，比如箱，瓶
        /// </summary>
        [ColumnMapper(ColumnName = "Qty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal Qty { get; set; }
        /// <summary>
        /// 单价 =基本单位单价 单位：用户选择单位，比如箱，瓶
        /// </summary>
        [ColumnMapper(ColumnName = "Price", ColumnDataType = "NUMERIC(28,8)")]
        public decimal Price { get; set; }
        /// <summary>
        /// 新单价 =基本单位单价 单位：用户选择单位，比如箱，瓶
        /// </summary>
        [ColumnMapper(ColumnName = "NPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NPrice { get; set; }
        /// <summary>
        /// 总金额（发票对应数量和金额）
        /// </summary>
        [ColumnMapper(ColumnName = "Total", ColumnDataType = "NUMERIC(28,8)")]
        public decimal Total { get; set; }
        /// <summary>
        /// 发票金额,过账的发票金额
        /// </summary>
        [ColumnMapper(ColumnName = "NTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NTotal { get; set; }
        /// <summary>
        /// 折扣
        /// </summary>
        [ColumnMapper(ColumnName = "Discount", ColumnDataType = "NUMERIC(28,8)")]
        public decimal Discount { get; set; }
        /// <summary>
        /// 折后单价 =Price*折扣
        /// </summary>
        [ColumnMapper(ColumnName = "DiscountPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// 折后单价 =Price*折扣
        /// </summary>
        [ColumnMapper(ColumnName = "NDiscountPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NDiscountPrice { get; set; }
        /// <summary>
        /// 折后总金额 =发票金额*折扣
        /// </summary>
        [ColumnMapper(ColumnName = "DiscountTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal DiscountTotal { get; set; }
        /// <summary>
        /// 折后总金额 =草稿发票金额*折扣
        /// </summary>
        [ColumnMapper(ColumnName = "NDiscountTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NDiscountTotal { get; set; }
        /// <summary>
        /// 税额
        /// </summary>
        [ColumnMapper(ColumnName = "Tax", ColumnDataType = "NUMERIC(28,8)")]
        public decimal Tax { get; set; }
        /// <summary>
        /// 含税价 =Price+税额
        /// </summary>
        [ColumnMapper(ColumnName = "TaxPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TaxPrice { get; set; }
        /// <summary>
        /// 含税价=NPrice + 税额
        /// </summary>
        [ColumnMapper(ColumnName = "NTaxPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NTaxPrice { get; set; }
        /// <summary>
        /// 含税总金额
        /// </summary>
        [ColumnMapper(ColumnName = "TaxTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TaxTotal { get; set; }
        /// <summary>
        /// 含税总金额
        /// </summary>
        [ColumnMapper(ColumnName = "NTaxTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NTaxTotal { get; set; }
        /// <summary>
        /// 未折扣的税额总计
        /// </summary>
        [ColumnMapper(ColumnName = "TaxMoney", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TaxMoney { get; set; }
        /// <summary>
        /// 未折扣的草稿税额总计
        /// </summary>
        [ColumnMapper(ColumnName = "NTaxMoney", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NTaxMoney { get; set; }
        /// <summary>
        /// 基本单位ID
        /// </summary>
        [ColumnMapper(ColumnName = "MUID", ColumnDataType = "INT")]
        public int MUID { get; set; }
        /// <summary>
        /// 是否是基本单位
        /// </summary>
        [ColumnMapper(ColumnName = "IsBaseUnitID", ColumnDataType = "BIT")]
        public bool IsBaseUnitID { get; set; }
        /// <summary>
        /// 数量基本单位数量
        /// </summary>
        [ColumnMapper(ColumnName = "MQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal MQty { get; set; }
        /// <summary>
        /// 数量基本单位换算率
        /// </summary>
        [ColumnMapper(ColumnName = "MUnitRate", ColumnDataType = "NUMERIC(28,8)")]
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// MUnitMsg has no summary and is limited by its declared NVARCHAR(100) type, so this class
        /// does not describe its content. It sits among the base-unit fields. By their summaries,
        /// MQty holds the quantity in the base unit and MUnitRate the base-unit conversion rate,
        /// but this class does not multiply Qty by MUnitRate or otherwise derive MQty. The three
        /// are stored independently, so updating one without the others leaves them out of step.
        /// </summary>
        [ColumnMapper(ColumnName = "MUnitMsg", ColumnDataType = "NVARCHAR(100)")]
        public string MUnitMsg { get; set; }
        /// <summary>
        /// 发票明细 数量基本单位价格
        /// </summary>
        [ColumnMapper(ColumnName = "MPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal MPrice { get; set; }
        /// <summary>
        /// 发票草稿 数量基本单位价格
        /// </summary>
        [ColumnMapper(ColumnName = "NMPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NMPrice { get; set; }
        /// <summary>
        /// MPrice*折扣==DiscountPrice*MUnitRate
        /// </summary>
        [ColumnMapper(ColumnName = "MDiscountPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal MDiscountPrice { get; set; }
        /// <summary>
        /// MPrice*折扣==DiscountPrice*MUnitRate
        /// </summary>
        [ColumnMapper(ColumnName = "NMDiscountPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NMDiscountPrice { get; set; }
        /// <summary>
        /// MPrice + 税额 等于TaxPrice*MUnitRate
        /// </summary>
        [ColumnMapper(ColumnName = "MTaxPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal MTaxPrice { get; set; }
        /// <summary>
        /// NMTaxPrice has no summary. The summaries above state MDiscountPrice =
        /// DiscountPrice*MUnitRate and MTaxPrice = TaxPrice*MUnitRate; for example, TaxPrice 11.3
        /// with MUnitRate 12 gives MTaxPrice 135.6. Those relations are written only in comments,
        /// so nothing here recomputes MTaxPrice when TaxPrice or MUnitRate changes, and nothing
        /// fixes how NMTaxPrice relates to MTaxPrice or NTaxPrice. NUMERIC(28,8) keeps such
        /// products to eight decimal places, so a caller that rounds earlier may see small
        /// differences between a stored M price and a freshly multiplied one.
        /// </summary>
        [ColumnMapper(ColumnName = "NMTaxPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NMTaxPrice { get; set; }
        /// <summary>
        /// 浮动单位ID
        /// </summary>
        [ColumnMapper(ColumnName = "FloatUID", ColumnDataType = "INT")]
        public int FloatUID { get; set; }
        /// <summary>
        /// 数量基本单位浮动换算率数量 =已核批本单位数量*浮动换算率
        /// </summary>
        [ColumnMapper(ColumnName = "FloatUnitRate", ColumnDataType = "NUMERIC(28,8)")]
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 当为浮动单位时，显示%，否则不显示% ‘’：直接显示基本数量:x份 ’%‘：显示自定义比例单位 =“已核批本单位数量/换算率”
        /// </summary>
        [ColumnMapper(ColumnName = "FloatUnitMsg", ColumnDataType = "NVARCHAR(100)")]
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// 浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "FloatQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 货位
        /// </summary>
        [ColumnMapper(ColumnName = "CargoID", ColumnDataType = "INT")]
        public int CargoID { get; set; }
        /// <summary>
        /// 自定义科目ID  应该对应t_account
        /// </summary>
        [ColumnMapper(ColumnName = "ItemID", ColumnDataType = "INT")]
        public int ItemID { get; set; }
        /// <summary>
        /// 发票金额 单号小计中记录总发票金额
        /// </summary>
        [ColumnMapper(ColumnName = "InvoiceMoney", ColumnDataType = "NUMERIC(28,8)")]
        public decimal InvoiceMoney { get; set; }
        /// <summary>
        /// 发票草稿金额
        /// </summary>
        [ColumnMapper(ColumnName = "NInvoiceMoney", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NInvoiceMoney { get; set; }
        /// <summary>
        /// 是否赠送商品
        /// </summary>
        [ColumnMapper(ColumnName = "IsGift", ColumnDataType = "BIT")]
        public bool IsGift { get; set; }
        /// <summary>
        /// 排序号
        /// </summary>
        [ColumnMapper(ColumnName = "ShowOrder", ColumnDataType = "INT")]
        public int ShowOrder { get; set; }
        /// <summary>
        /// 已入库数量
        /// </summary>
        [ColumnMapper(ColumnName = "InFlowQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal InFlowQty { get; set; }
        /// <summary>
        /// 已入库实际数量
        /// </summary>
        [ColumnMapper(ColumnName = "InFactQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal InFactQty { get; set; }
        /// <summary>
        /// 是草稿0=草稿 1=正式
        /// </summary>
        [ColumnMapper(ColumnName = "Draft", ColumnDataType = "BIT")]
        public bool Draft { get; set; }
        /// <summary>
        /// IsIni is a BIT column with no summary and defaults to false. The Draft property above is
        /// a bool whose summary reads 0 = draft and 1 = formal, so under that summary false marks a
        /// draft and true a formal bill, the reverse of what the property name alone suggests;
        /// check this before writing filters on Draft. RedWord below is a TINYINT held in an int.
        /// Its summary lists 0 original, 1 red reversal and 2 reversed blue, but the int property
        /// accepts any value, and values outside 0 to 255 do not fit the TINYINT column.
        /// </summary>
        [ColumnMapper(ColumnName = "IsIni", ColumnDataType = "BIT")]
        public bool IsIni { get; set; }
        /// <summary>
        /// 红冲：0原蓝 1红冲 2冲蓝
        /// </summary>
        [ColumnMapper(ColumnName = "RedWord", ColumnDataType = "TINYINT")]
        public int RedWord { get; set; }
        /// <summary>
        /// 价格来源
        /// </summary>
        [ColumnMapper(ColumnName = "PriceSource", ColumnDataType = "NVARCHAR(200)")]
        public string PriceSource { get; set; }
        /// <summary>
        /// 借货申请单单据编号
        /// </summary>
        [ColumnMapper(ColumnName = "AskBillNumberID", ColumnDataType = "BIGINT")]
        public long AskBillNumberID { get; set; }
        /// <summary>
        /// 借货申请单单据明细ID
        /// </summary>
        [ColumnMapper(ColumnName = "AskBillID", ColumnDataType = "INT")]
        public int AskBillID { get; set; }
        /// <summary>
        /// 借货申请单单据编号
        /// </summary>
        [ColumnMapper(ColumnName = "LendBillNumberID", ColumnDataType = "BIGINT")]
        public long LendBillNumberID { get; set; }
        /// <summary>
        /// 借货申请单单据明细ID
        /// </summary>
        [ColumnMapper(ColumnName = "LendBillID", ColumnDataType = "INT")]
        public int LendBillID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT")]
        public int BillType { get; set; }
        /// <summary>
        /// 是服务：储值卡的开卡
        /// </summary>
        [ColumnMapper(ColumnName = "IsService", ColumnDataType = "BIT")]
        public bool IsService { get; set; }
        /// <summary>
        /// 草稿发票数量基本单位数量
        /// </summary>
        [ColumnMapper(ColumnName = "InvoiceMQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal InvoiceMQty { get; set; }
        /// <summary>
        /// 发票完结标记:-1:部分转单 1:已转单 0:未转单
        /// </summary>
        [ColumnMapper(ColumnName = "IsInvoiceDone", ColumnDataType = "TINYINT")]
        public int IsInvoiceDone { get; set; }
        /// <summary>
        /// 发票强制完结标记:0:手动完结 1:自动完结
        /// </summary>
        [ColumnMapper(ColumnName = "IsInvoiceStop", ColumnDataType = "TINYINT")]
        public int IsInvoiceStop { get; set; }
        /// <summary>
        /// 变化后的发票金额
        /// </summary>
        [ColumnMapper(ColumnName = "IniInvoiceMoney", ColumnDataType = "NUMERIC(28,8)")]
        public decimal IniInvoiceMoney { get; set; }
        /// <summary>
        /// 变化后的草稿发票金额
        /// </summary>
        [ColumnMapper(ColumnName = "NIniInvoiceMoney", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NIniInvoiceMoney { get; set; }
        /// <summary>
        /// 变化后的发票数量基本单位数量
        /// </summary>
        [ColumnMapper(ColumnName = "IniInvoiceMQty", ColumnDataType = "NUMERIC(28,8)")]
        public decimal IniInvoiceMQty { get; set; }
        /// <summary>
        /// 总费用
        /// </summary>
        [ColumnMapper(ColumnName = "TotalFee", ColumnDataType = "NUMERIC(28,8)")]
        public decimal TotalFee { get; set; }
        /// <summary>
        /// 未过账的总费用
        /// </summary>
        [ColumnMapper(ColumnName = "NTotalFee", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NTotalFee { get; set; }
        /// <summary>
        /// 分摊的总费用
        /// </summary>
        [ColumnMapper(ColumnName = "ShareFee", ColumnDataType = "NUMERIC(28,8)")]
        public decimal ShareFee { get; set; }
        /// <summary>
        /// 未过账的分摊的总费用
        /// </summary>
        [ColumnMapper(ColumnName = "NShareFee", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NShareFee { get; set; }
        /// <summary>
        /// 叠加后含费用的发票单价 新增字段
        /// </summary>
        [ColumnMapper(ColumnName = "SumSharedPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal SumSharedPrice { get; set; }
        /// <summary>
        /// 叠加后含费用的发票金额 新增字段
        /// </summary>
        [ColumnMapper(ColumnName = "SumSharedTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal SumSharedTotal { get; set; }
        /// <summary>
        /// 未过账叠加后含费用的发票单价 新增字段
        /// </summary>
        [ColumnMapper(ColumnName = "NSumSharedPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NSumSharedPrice { get; set; }
        /// <summary>
        /// 未过账叠加后含费用的发票金额 新增字段
        /// </summary>
        [ColumnMapper(ColumnName = "NSumSharedTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal NSumSharedTotal { get; set; }
        /// <summary>
        /// 配比职员id
        /// </summary>
        [ColumnMapper(ColumnName = "PBUsercodeID", ColumnDataType = "INT")]
        public int PBUsercodeID { get; set; }
        /// <summary>
        /// 已退货货款
        /// </summary>
        [ColumnMapper(ColumnName = "BackTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BackTotal { get; set; }
        /// <summary>
        /// 已退货货款 折扣后
        /// </summary>
        [ColumnMapper(ColumnName = "BackDiscountTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BackDiscountTotal { get; set; }
        /// <summary>
        /// 已退货含税货款
        /// </summary>
        [ColumnMapper(ColumnName = "BackTaxTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BackTaxTotal { get; set; }
        /// <summary>
        /// 已退货未过账货款
        /// </summary>
        [ColumnMapper(ColumnName = "BackNTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BackNTotal { get; set; }
        /// <summary>
        /// 已退货未过账货款 折扣后
        /// </summary>
        [ColumnMapper(ColumnName = "BackNDiscountTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BackNDiscountTotal { get; set; }
        /// <summary>
        /// 已退货未过账含税货款
        /// </summary>
        [ColumnMapper(ColumnName = "BackNTaxTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal BackNTaxTotal { get; set; }
        /// <summary>
        /// 单次毛利 成本价
        /// </summary>
        [ColumnMapper(ColumnName = "CostPrice", ColumnDataType = "NUMERIC(28,8)")]
        public decimal CostPrice { get; set; }
        /// <summary>
        /// 单次毛利 成本价
        /// </summary>
        [ColumnMapper(ColumnName = "CostTotal", ColumnDataType = "NUMERIC(28,8)")]
        public decimal CostTotal { get; set; }
        /// <summary>
        /// 成本价来源
        /// </summary>
        [ColumnMapper(ColumnName = "CostPriceSource", ColumnDataType = "NVARCHAR(200)")]
        public string CostPriceSource { get; set; }
        /// <summary>
        /// 来源拒收明细ID【在拒收单中关联拒收批次】
        /// </summary>
        [ColumnMapper(ColumnName = "FromFailBillID", ColumnDataType = "INT")]
        public int FromFailBillID { get; set; }
    }
}
