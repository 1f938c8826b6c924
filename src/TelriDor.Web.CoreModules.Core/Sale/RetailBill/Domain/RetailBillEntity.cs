using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Core.Sale.RetailBill.Domain
{
    /// <summary>
    /// 零售单实体
    /// </summary>
    public class RetailBillEntity
    {
        public string DzPrintGuid { get; set; }

        /// <summary>
        /// 单据号唯一id
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据日期-发生日期
        /// </summary>
        public string BillDate { get; set; }

        /// <summary>
        /// 单据号
        /// </summary>
        public string BillCode { get; set; }
        
        /// <summary>
        /// 单据类型-无
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 是否启用多账户
        /// </summary>
        public bool IfMulAccount { get; set; }

        /// <summary>
        /// 指定账户
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 结算账户
        /// </summary>
        public int AID { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 业务员
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 入库仓库
        /// </summary>
        public int KInID { get; set; }

        /// <summary>
        /// 出库仓库
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 退货人
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 客户编号
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }
        
        /// <summary>
        /// 修改人
        /// </summary>
        public int Reviser { get; set; }

        /// <summary>
        /// 过账员
        /// </summary>
        public int Poster { get; set; }
        
        /// <summary>
        /// 修改人
        /// </summary>
        public string ReviserName { get; set; }

        /// <summary>
        /// 过账员
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 建单时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }
        
        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 过账时间
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 合计主币-发生额(不含税金额合计)
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 合计辅币-发生额(不含税金额合计)
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 折扣主币-文本框值
        /// </summary>
        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// 折扣辅币-文本框值
        /// </summary>
        public decimal NDiscountMoney { get; set; }

        /// <summary>
        /// 抹零折扣-整张单据的：折扣主币-整单折让金额
        /// </summary>
        public decimal ServiceDiscountMoney { get; set; }

        /// <summary>
        /// 抹零折扣辅币-整单折让金额
        /// </summary>
        public decimal NServiceDiscountMoney { get; set; }
                
        /// <summary>
        /// 税金主币-文本框值
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        /// 税金辅币-文本框值
        /// </summary>
        public decimal NTaxMoney { get; set; }
      
        /// <summary>
        /// 总额主币-整单价税合计（本位币）
        /// </summary>
        public decimal TotalInMoney { get; set; }

        /// <summary>
        /// 整单金额辅币
        /// </summary>
        public decimal NTotalInMoney { get; set; }

        /// <summary>
        /// 折合辅币
        /// </summary>
        public decimal NChange { get; set; }

        /// <summary>
        /// 折合主币
        /// </summary>
        public decimal Change { get; set; }

        /// <summary>
        /// 优惠金额-本位币
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 优惠金额辅币
        /// </summary>
        public decimal NPreferenceMoney { get; set; }


        /// <summary>
        /// Header quantity total, kept as decimal like the detail Qty, so fractional quantities are
        /// carried. Defaults to 0 until assigned; no code here ties it to the sum of Details.
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// Header-level discount, separate from the DiscountMoney and NDiscountMoney amount pairs
        /// above. It has no main and auxiliary currency pair, unlike the money fields. It stays 0
        /// unless set.
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// Header-level tax figure, separate from TaxMoney and NTaxMoney. Like Discount, it is a
        /// single decimal with no auxiliary currency twin.
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 期初建账时间序号
        /// </summary>
        public int Period { get; set; }
     

        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        
        /// <summary>
        /// 备注
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }

        /// <summary>
        /// 0蓝字 1 红字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 是否已转换开票
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 是否已转换开票
        /// </summary>
        public int IsInvoiceRefer { get; set; }

        /// <summary>
        /// 已开票金额-本位币
        /// </summary>
        public decimal InvoiceMoney { get; set; }

        /// <summary>
        /// 已开票金额辅币
        /// </summary>
        public decimal NInvoiceMoney { get; set; }

        /// <summary>
        /// Flag for bills that came in from a POS source. It is false by default, so a bill built
        /// here without setting it counts as not from POS.
        /// </summary>
        public bool IsFromPos { get; set; }


        /// <summary>
        /// Left as 0 when unassigned, so code reading it cannot tell "not set" apart from an id of
        /// 0.
        /// </summary>
        public int ATID { get; set; }
        /// <summary>
        /// Same as ATID: an int id that defaults to 0 when the caller never fills it.
        /// </summary>
        public int ARAPACID { get; set; }
        /// <summary>
        /// Kept as an int rather than a bool. It defaults to 0, and the meaning of other values is
        /// not fixed here.
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so an unset value is DateTime.MinValue rather than null. Check
        /// WriteOff before trusting this date.
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// Line items of the bill. The list is never created here, so it is null until a caller
        /// assigns it; guard before iterating or adding.
        /// </summary>
        public List<RetailBillDetailEntity> Details { get; set; }
        /// <summary>
        /// Status flag with three meanings. The shown values are the only ones defined, and 0 is
        /// also the default when unset.
        /// </summary>
        public int CheckIndex { get; set; }//0尚未检查 1已经检查 2检查失败

        /// <summary>
        /// Member id for the bill. It is 0 when no member is attached, because int has no null.
        /// </summary>
        public int VipId { get; set; }

        /// <summary>
        /// Free-form tag string. It is null when unset, with no default applied.
        /// </summary>
        public string PayTag { get; set; }

        /// <summary>
        /// 活动版本
        /// </summary>
        public int BeforePromoteBillnumberId { get; set; }

        #region 用户自定义单据扩展属性

        /// <summary>
        /// 用户自定义
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 用户自定义
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        #endregion


        #region 代写领用单据扩展属性

        /// <summary>
        /// 允许低于预算单价
        /// </summary>
        public bool SkipVirtualStock { get; set; }

        /// <summary>
        /// 允许未获取到预算单价
        /// </summary>
        public bool SkipCostPrice { get; set; }

        /// <summary>
        /// 文件ID集合（用逗号分割相加）
        /// </summary>
        public string FileIDList { get; set; }

        /// <summary>
        /// 导入单据
        /// </summary>
        public int ImportType { get; set; } = -999;

        #endregion
    }

    /// <summary>
    /// 零售单明细
    /// </summary>
    public class RetailBillDetailEntity
    {
        public int PBUsercodeID { get; set; }

        /// <summary>
        /// Row position carried on each detail line. It defaults to 0, so lines that never get it
        /// assigned all share the same index.
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 单据号唯一id
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 物品
        /// </summary>
        public int PID { get; set; }
        
        /// <summary>
        /// 计价方式：退回哪些批次情况下所用记价方式-一样就判断为先进先出
        /// </summary>
        public int CostingMethod { get; set; }
        
        /// <summary>
        /// 物品编号-从物品模型来的”
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 销售人员
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 仓库
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 营业员
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 团次号
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>
        /// 明细ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 录入成本价
        /// </summary>
        public bool IsInputCostPrice { get; set; } = false;

        /// <summary>
        /// 录入的成本价
        /// </summary>
        public decimal InputCostPrice { get; set; } = 0;

        /// <summary>
        /// 成本批次
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// 货号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 已完成入库成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        /// 被退回数量
        /// </summary>
        public decimal BackQTY { get; set; }

        /// <summary>
        /// 被退回浮动数量
        /// </summary>
        public decimal BackFloatQTY { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        public decimal Costprice { get; set; }

        /// <summary>
        /// 数量-计量数量（本位数量x）
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 单价售价-本位币
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 售价辅币
        /// </summary>
        public decimal NPrice { get; set; }

        /// <summary>
        /// 合计金额-本位币-售价
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 合计金额辅币
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 零售折扣
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 折扣售价-本位币
        /// </summary>
        public decimal DiscountPrice { get; set; }

        /// <summary>
        /// 折扣售价辅币
        /// </summary>
        public decimal NDiscountPrice { get; set; }

        /// <summary>
        /// 合计折扣-本位币
        /// </summary>
        public decimal DiscountTotal { get; set; }

        /// <summary>
        /// 合计折扣辅币
        /// </summary>
        public decimal NDiscountTotal { get; set; }

        /// <summary>
        /// 零售税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 零售含税单价-本位币
        /// </summary>
        public decimal TaxPrice { get; set; }

        /// <summary>
        /// 零售含税单价辅币
        /// </summary>
        public decimal NTaxPrice { get; set; }

        /// <summary>
        /// 零售含税金额-本位币
        /// </summary>
        public decimal TaxTotal { get; set; }

        /// <summary>
        /// 零售含税金额辅币
        /// </summary>
        public decimal NTaxTotal { get; set; }

        /// <summary>
        /// 税额-本位币
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        /// 税额辅币
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// 计量单位ID-选择用"
        /// </summary>
        public int UID { get; set; }
        
        /// <summary>
        /// 多单位ID-入库单才有
        /// </summary>
        public int MUID { get; set; }
        
        /// <summary>
        /// 计量单位ID是否就是主单位"
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 数量计量-可以改变的(保存的数量是折算之后数量，明细表单一个数量字段就够了)
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        /// 计量单位换算率"
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        /// 计量单位换算说明"
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        /// 售价计量
        /// </summary>
        public decimal MPrice { get; set; }

        /// <summary>
        /// 辅币售价计量
        /// </summary>
        public decimal NMPrice { get; set; }

        /// <summary>
        /// 折扣售价计量
        /// </summary>
        public decimal MDiscountPrice { get; set; }

        /// <summary>
        /// 辅币折扣售价计量
        /// </summary>
        public decimal NMDiscountPrice { get; set; }

        /// <summary>
        /// 含税售价计量
        /// </summary>
        public decimal MTaxPrice { get; set; }

        /// <summary>
        /// 辅币含税售价计量
        /// </summary>
        public decimal NMTaxPrice { get; set; }

        /// <summary>
        /// 辅计量单位ID
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 辅计量单位换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 辅计量单位换算说明
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 辅计量单位
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 辅计量数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// Plain int id with no default other than 0. It is kept alongside the other location ids
        /// such as KID.
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// Int id for the line that defaults to 0, separate from the detail ID above.
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 已开票数量
        /// </summary>
        public decimal InvoiceQty { get; set; }

        /// <summary>
        /// 已开票辅数量
        /// </summary>
        public decimal InvoiceFloatQty { get; set; }

        /// <summary>
        /// 已开票金额-明细金额含税追加-因为明细已经有了税金字段：
        /// </summary>
        public decimal InvoiceMoney { get; set; }

        /// <summary>
        /// 已开票金额辅币
        /// </summary>
        public decimal NInvoiceMoney { get; set; }

        /// <summary>
        /// 赠品
        /// </summary>
        public bool IsGift { get; set; }


        /// <summary>
        /// POS id for the line. It is 0 when the line did not come from a POS source.
        /// </summary>
        public int PosId { get; set; }
        /// <summary>
        /// Promotion ids held as one string rather than a list, so callers must split it
        /// themselves. It is null when there is no promotion.
        /// </summary>
        public string PromotionIDs { get; set; }
        /// <summary>
        /// Promotion flag, independent of PromotionIDs; neither one is derived from the other here.
        /// Keep both in step when editing a line.
        /// </summary>
        public bool IfPromotion { get; set; }

        /// <summary>
        /// 序列号是否开启、显示（1:开启 2：存在开启的序列号/-1：未开启/-2不存在开启的序列号）
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// 一般默认为空。
        /// </summary>
        public string PriceSource { get; set; }

        /// <summary>
        /// 参考成本价（当考虑成本调价时如何做？业扩要用明细）
        /// </summary>
        public decimal ReferCostPrice { get; set; }

        /// <summary>
        /// 售价方式1按计量单位2按主单位
        /// </summary>
        public int PriceStyle { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 分摊费用-本位币
        /// </summary>
        public decimal ShareFee { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否是期初
        /// </summary>
        public bool IsIni { get; set; } = false;

        /// <summary>
        /// 0蓝字 1红字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 是否服务
        /// </summary>
        public bool IsService { get; set; }

        /// <summary>
        /// Initialised to String.Empty, so unlike the other string fields it is never null unless a
        /// caller assigns null.
        /// </summary>
        public string FullName { get; set; } = String.Empty;
        
        /// <summary>
        /// Extra free-text slot. It is null by default, unlike FullName.
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// Second extra free-text slot, also null by default.
        /// </summary>
        public string Remarks2 { get; set; }
    }
}
