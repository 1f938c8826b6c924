using System;
using System.Collections.Generic;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBill.Domain
{
    
    /// <summary>
    /// Sale invoice header. Details, MultAType, UserDefineIndex and UserDefineDetail have no
    /// initializer, so they stay null until assigned; callers must check for null before iterating
    /// or reading them.
    /// </summary>
    public class SaleBillEntity
    {
        /// <summary>
        /// Stored as long, while FromBillNumberID here and LendBillNumberId, FromBillNumberID and
        /// OrderBillNumberID on the lines are int. Copying this value into those links needs a
        /// narrowing conversion, which overflows once it passes int.MaxValue.
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// Plain bool defaulting to false; the header's Ini completion totals are separate fields
        /// and are not set from it.
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 供应商ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int KOutID { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 职员ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// Separate from EID above; both hold ids as ints and default to 0 when unset.
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 客户ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// Separate from Comment above; both are strings that stay null when not supplied.
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 账目类别
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 手动单据的往来科目ID
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 帐目
        /// </summary>
        public int AID { get; set; }
        /// <summary>
        /// 帐目现金分类
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 成交含税金额
        /// </summary>
        public decimal TotalInMoney { get; set; }
        /// <summary>
        /// 成交不含税金额
        /// </summary>
        public decimal NTotalInMoney { get; set; }
        /// <summary>
        /// 初始完成含税
        /// </summary>
        public decimal IniCompleteTotal { get; set; }
        /// <summary>
        /// 初始完成不含税
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }
        /// <summary>
        /// 完成含税
        /// </summary>
        public decimal CompleteTotal { get; set; }
        /// <summary>
        /// 完成不含税
        /// </summary>
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// 单据总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 单据总不含税金额
        /// </summary>
        public decimal NTotalMoney { get; set; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal PreferenceMoney { get; set; }
        /// <summary>
        /// 优惠不含税金额
        /// </summary>
        public decimal NPreferenceMoney { get; set; }
        /// <summary>
        /// 不含税核销金额
        /// </summary>
        public decimal NChargeOffTotal { get; set; }
        /// <summary>
        /// 含税核销金额
        /// </summary>
        public decimal ChargeOffTotal { get; set; }
        /// <summary>
        /// 核销类别
        /// </summary>
        public int ChargeOffBID { get; set; }
        /// <summary>
        /// 核销类型
        /// </summary>
        public int ChargeOffType { get; set; }
        /// <summary>
        /// 税额
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// 优惠
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 往来ID
        /// </summary>
        public int ARAPACID { get; set; }
        /// <summary>
        /// 往来帐目类别ID
        /// </summary>
        public int Atid { get; set; }

        /// <summary>
        /// 合计数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 运单号码
        /// </summary>
        public string WayBillcode { get; set; }

        /// <summary>
        /// 物流件数
        /// </summary>
        public string ArticlesNumber { get; set; }

        /// <summary>
        /// 物流方式
        /// </summary>
        public string PackWay { get; set; }

        /// <summary>
        /// 收付款是否是多账户
        /// </summary>
        public bool IfMulAccount { get; set; }

        /// <summary>
        /// Per-account lines for receipts and payments, read alongside IfMulAccount. The two are
        /// not tied together here, so the list can be null even when IfMulAccount is true.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// Defaults to 0 when the bill has no value assigned.
        /// </summary>
        public int VipId { get; set; }

        /// <summary>
        /// 由其他单据引入的，源单据ID
        /// </summary>
        public int FromBillNumberID { get; set; }
        /// <summary>
        /// 由其他单据引入的，源单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 优惠总金额
        /// </summary>
        public decimal DiscountMoney { get; set; }
        /// <summary>
        /// 优惠总不含税金额
        /// </summary>
        public decimal NDiscountMoney { get; set; }
        /// <summary>
        /// 服务折扣金额
        /// </summary>
        public decimal ServiceDiscountMoney { get; set; }
        /// <summary>
        /// 服务折扣不含税金额
        /// </summary>
        public decimal NServiceDiscountMoney { get; set; }

        /// <summary>
        /// Kept separate from Tax above, with NTaxMoney as its tax-exclusive partner, following the
        /// N-prefix pairing used throughout this class. Change both together when recalculating.
        /// </summary>
        public decimal TaxMoney { get; set; }
        /// <summary>
        /// Tax-exclusive counterpart of TaxMoney; nothing here keeps the two consistent.
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 是否修改审核通过的单据
        /// </summary>
        public int ModifyAuditBill { get; set; }
        /// <summary>
        /// 是否开启视同销售
        /// </summary>
        public bool CostSale { get; set; }
        /// <summary>
        /// 下推链条数
        /// </summary>
        public int CheckIndex { get; set; }
        /// <summary>
        /// 承运单位ID
        /// </summary>
        public int CarrierUnitID { get; set; }
        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        /// 核销状态
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// Reviser, Poster and RedWord are ints that default to 0 when unset. On the lines, RedWord
        /// is documented as the red-reversal flag.
        /// </summary>
        public int Reviser { get; set; }
        public int Poster { get; set; }
        public int RedWord { get; set; }
        /// <summary>
        /// Non-nullable DateTime, so an unset write-off date reads as DateTime.MinValue rather than
        /// null. Test for that value before treating the date as real or storing it in a column
        /// with a narrower date range.
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// Like WriteOffDate, these four timestamps default to DateTime.MinValue when never
        /// assigned; nothing on the entity fills them in.
        /// </summary>
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime PostTime { get; set; }
        /// <summary>
        /// 开票标志
        /// </summary>
        public int IsInvoiceRefer { get; set; }
        /// <summary>
        /// 开票含税金额
        /// </summary>
        public decimal? InvoiceMoney { get; set; }
        /// <summary>
        /// 开票不含税金额
        /// </summary>
        public decimal? NInvoiceMoney { get; set; }
        /// <summary>
        /// 送货地址
        /// </summary>
        public string DeliveryAddress { get; set; }
        /// <summary>
        /// 借用单标志
        /// </summary>
        public bool IsLend { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }

        /// <summary>
        /// 是否引入单据
        /// </summary>
        public int IsImport { get; set; }

        /// <summary>
        /// -999-表示非引入
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 1-本期 2往期
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 本单೟成的应收陪款
        /// </summary>
        public decimal ARTotal { get; set; }

        /// <summary>
        /// 本单೟成的应付款
        /// </summary>
        public decimal APTotal { get; set; }

        /// <summary>
        /// 对应以前期间的应收款，即预付款
        /// </summary>
        public decimal PreARTotal { get; set; }

        /// <summary>
        /// 对应以前期间的应付款，即预收款
        /// </summary>
        public decimal PreAPTotal { get; set; }
        /// <summary>
        /// 有效期预警天数
        /// </summary>
        public int AlertDay { get; set; } = 9999;

        /// <summary>
        /// 预收账款单据流水号
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>
        public string PayTag { get; set; }

        /// <summary>
        /// 促销前单据流水号，用于记录促销前原始单据
        /// </summary>
        public int BeforePromoteBillnumberId { get; set; }

        /// <summary>
        /// 销售单明细单据主表间关联,如果是键值，采用XML字符串
        /// </summary>
        public List<SaleBillDetailEntity> Details { get; set; }

        /// <summary>
        /// 单据表头自定义全部字段
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 单据表身自定义全部字段
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 跳过虚拟仓
        /// </summary>
        public bool SkipVirtualStock { get; set; }

        /// <summary>
        /// 远程结算方式
        /// </summary>
        public int SettleStyle { get; set; }

        /// <summary>
        /// 远程结算状态
        /// </summary>
        public int SettleState { get; set; }

        /// <summary>
        /// 跳过计算成本价
        /// </summary>
        public bool SkipCostPrice { get; set; }

        /// <summary>
        /// 文件IDList：变更密级引入附件
        /// </summary>
        public string FileIDList { get; set; }
    }

    /// <summary>
    /// 销售单-详情表
    /// </summary>
	public class SaleBillDetailEntity 
	{
        /// <summary>
        /// Row position of this line within the bill; kept as a plain int with no link to ID below,
        /// so reordering lines does not change ID.
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 单据流水号
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 明细序列号
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 库号
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 商品条形码ID
        /// </summary>
        public int CargoID { get; set; }
        /// <summary>
        /// 品牌ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 成本计价类型
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 商品简称
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 折旧数量
        /// </summary>
        public decimal MQty { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// 优惠含税小计
        /// </summary>
        public decimal DiscountTotal { get; set; }
        /// <summary>
        /// 优惠不含税小计
        /// </summary>
        public decimal NDiscountTotal { get; set; }
        /// <summary>
        /// 税额小计
        /// </summary>
        public decimal TaxTotal { get; set; }
        /// <summary>
        /// 不含税税额小计
        /// </summary>
        public decimal NTaxTotal { get; set; }
        /// <summary>
        /// 含税小计
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 不含税小计
        /// </summary>
        public decimal NTotal { get; set; }
        /// <summary>
        /// 税额
        /// </summary>
        public decimal TaxMoney { get; set; }
        /// <summary>
        /// 不含税税额
        /// </summary>
        public decimal NTaxMoney { get; set; }
        /// <summary>
        /// 含税单价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 不含税单价
        /// </summary>
        public decimal NPrice { get; set; }
        /// <summary>
        /// 目标单位含税单价
        /// </summary>
        public decimal MPrice { get; set; }
        /// <summary>
        /// 目标单位不含税单价
        /// </summary>
        public decimal NMPrice { get; set; }
        /// <summary>
        /// 优惠含税单价
        /// </summary>
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// 目标优惠含税单价
        /// </summary>
        public decimal MDiscountPrice { get; set; }
        /// <summary>
        /// 优惠不含税单价
        /// </summary>
        public decimal NDiscountPrice { get; set; }
        /// <summary>
        /// 目标优惠不含税单价
        /// </summary>
        public decimal NMDiscountPrice { get; set; }
        /// <summary>
        /// 含税税额单价
        /// </summary>
        public decimal TaxPrice { get; set; }
        /// <summary>
        /// 目标税额单价
        /// </summary>
        public decimal MTaxPrice { get; set; }
        /// <summary>
        /// 不含税税额单价
        /// </summary>
        public decimal NTaxPrice { get; set; }
        /// <summary>
        /// 目标不含税税额单价
        /// </summary>
        public decimal NMTaxPrice { get; set; }
        /// <summary>
        /// 开票数量
        /// </summary>
        public decimal InvoiceQty { get; set; }
        /// <summary>
        /// 开票含税金额
        /// </summary>
        public decimal InvoiceMoney { get; set; }
        /// <summary>
        /// 开票不含税金额
        /// </summary>
        public decimal NInvoiceMoney { get; set; }
        /// <summary>
        /// 商品规格单位ID
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 单位信息
        /// </summary>
        public string MUnitMsg { get; set; }
        /// <summary>
        /// 多属性ID
        /// </summary>
        public int ItemId { get; set; }
        /// <summary>
        /// 出厂编码及名称
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产时间
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效时间
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 备注信息
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 主单位ID
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 目标单位ID
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 目标单位信息
        /// </summary>
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// 目标单位名称
        /// </summary>
        public string FloatUnit { get; set; }
        /// <summary>
        /// 目标单位数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 目标单位的转换系数
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 是否手工录入成本单价
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// 手工录入成本单价
        /// </summary>
        public decimal InputCostPrice { get; set; }

        /// <summary>
        /// 商品成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        /// 商品成本存货核算顺序
        /// </summary>
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// 初始项目完成数量
        /// </summary>
        public decimal IniCompleteQTY { get; set; }
        /// <summary>
        /// 初始项目完成含税
        /// </summary>
        public decimal IniCompleteTotal { get; set; }
        /// <summary>
        /// 初始项目完成不含税
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }

        /// <summary>
        /// 项目完成数量
        /// </summary>
        public decimal CompleteQTY { get; set; }

        /// <summary>
        /// 项目完成含税
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 项目完成不含税
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 成本计价含税小计
        /// </summary>
        public decimal GoodsCostTotal { get; set; }

        /// <summary>
        /// 是否标准赠品
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        /// 商品价格来源
        /// </summary>
        public string PriceSource { get; set; }
        /// <summary>
        /// 序列号集合
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// Held as an int flag beside the Serial string and SerialLength count. Nothing here checks
        /// that SerialLength matches the number of entries in Serial.
        /// </summary>
        public int IfSerial { get; set; }
        /// <summary>
        /// 序列号数量
        /// </summary>
        public int SerialLength { get; set; }

        /// <summary>
        /// The order links below default to -1, not 0. Code that tests for a linked source order
        /// should compare against -1; a 0 check would treat an unlinked line as linked.
        /// </summary>
        public int OrderBillType { get; set; }

        /// <summary>
        /// String that stays null unless supplied.
        /// </summary>
        public string TeamNo { get; set; }

        /// <summary>
        /// Promotion identifiers kept in one string, not a list. Any parsing or joining happens
        /// outside this class, so the separator must match whatever writes it.
        /// </summary>
        public string PromotionIDs { get; set; }

        /// <summary>
        /// Independent of PromotionIDs; a line can have this set while PromotionIDs is null or
        /// empty, and the reverse.
        /// </summary>
        public bool IfPromotion { get; set; }
        /// <summary>
        /// 价格确定时，参考商品的成本价
        /// </summary>
        public decimal ReferCostPrice { get; set; }
        /// <summary>
        /// 价格设置依据
        /// </summary>
        public string PriceStyle { get; set; }
        /// <summary>
        /// 借用单明细关联借用单
        /// </summary>
        public int LendBillNumberId { get; set; }
        /// <summary>
        /// 借用单明细关联借用单，明细序列号
        /// </summary>
        public int LendBillId { get; set; }
        /// <summary>
        /// 出厂日期
        /// </summary>
        public string OutFacotryDate { get; set; }
        /// <summary>
        /// 开票经办人
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 红冲标志
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 由其他单据引入的，源单据ID
        /// </summary>
        public int FromBillNumberID { get; set; }
        /// <summary>
        /// 由其他单据引入的，源单据，明细序列号
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 退货数量
        /// </summary>
        public decimal BackQty { get; set; }

        /// <summary>
        /// 是否为服务类商品，定制[IsService:true表示持有该属性，false表示不持有]
        /// </summary>
        public bool IsService { get; set; }
        /// <summary>
        /// 备注1，定制1 成本毛利率 40
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注2，定制2 返点 40
        /// </summary>
        public string Remarks2 { get; set; }
        /// <summary>
        /// 价格规则的ID
        /// </summary>
        public int PriceRuleID { get; set; }
        /// <summary>
        /// 价格规则明细的ID
        /// </summary>
        public int PriceDetailID { get; set; }
        /// <summary>
        /// Defaults to an empty string so a line built in code never carries a null name. The two
        /// properties below default to 1, so a new line starts with no discount and a unit rate of
        /// one. Leaving them at 0 instead would zero any amount multiplied by them.
        /// </summary>
        public string FullName { get; set; } = string.Empty;
        /// <summary>
        /// 折旧
        /// </summary>
        public decimal Discount { get; set; } = decimal.One;
        /// <summary>
        /// 单位转换系数
        /// </summary>
        public decimal MUnitRate { get; set; } = decimal.One;

        /// <summary>
        /// 来源订单ID
        /// </summary>
        public int OrderBillID { get; set; } = -1;

        /// <summary>
        /// 来源订单BID
        /// </summary>
        public int OrderBillNumberID { get; set; } = -1;

    }
}
