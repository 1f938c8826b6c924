using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models.Bill.SaleModules;

namespace TelriDor.Web.CoreModules.Core.Sale.RetailBill.Domain
{
    /// <summary>
    /// 零售单实体
    /// </summary>
    public class RetailBillOutputEntity : SaleModules_IndexBaseModel
    {
        /// <summary>
        /// 入库仓库
        /// </summary>
        public int KInID { get; set; }

        /// <summary>
        /// 出库仓库
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        /// 入库仓库
        /// </summary>
        public string KInFullName { get; set; }

        /// <summary>
        /// 出库仓库
        /// </summary>
        public string KOutFullName { get; set; }

        /// <summary>
        /// 过账员
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// 过账员
        /// </summary>
        public string PosterName { get; set; }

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
        /// Output copy of the header quantity total. It is not computed here; the value comes from
        /// whatever fills this object.
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// Single header discount value, separate from the DiscountMoney pair. It is not split into
        /// main and auxiliary currency.
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// Single header tax value, separate from the TaxMoney pair.
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 期初建账时间序号
        /// </summary>
        public int Period { get; set; }


        /// <summary>
        /// 说明
        /// </summary>
        public string RedReason { get; set; }


        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public int IfAudit { get; set; }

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
        /// Mirrors the POS flag on RetailBillEntity. It is false when not mapped.
        /// </summary>
        public bool IsFromPos { get; set; }
        
        /// <summary>
        /// Unlike RetailBillEntity.ImportType, this has no -999 initialiser, so an unmapped value
        /// reads as 0 here rather than -999. Keep that in mind when comparing the two.
        /// </summary>
        public int ImportType { get; set; }

        /// <summary>
        /// Int id copied for display. It is 0 when not filled.
        /// </summary>
        public int ATID { get; set; }
        /// <summary>
        /// Int id copied for display. It is 0 when not filled.
        /// </summary>
        public int ARAPACID { get; set; }
        /// <summary>
        /// Int flag mirroring the entity field. It is 0 by default.
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// Non-nullable DateTime, so an unset value is DateTime.MinValue. Check WriteOff before
        /// displaying it.
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 0尚未检查 1已经检查 2检查失败
        /// </summary>
        public int CheckIndex { get; set; }

        /// <summary>
        /// 指定账户
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 会员
        /// </summary>
        public int VipId { get; set; }
        

        /// <summary>
        /// Display line items. The list is null until assigned, so readers must handle a bill with
        /// no Details list at all.
        /// </summary>
        public List<RetailBillOutputDetailEntity> Details { get; set; }
    }

    /// <summary>
    /// 零售单明细
    /// </summary>
    public class RetailBillOutputDetailEntity : SaleModules_DetailsBaseModel
    {
        /// <summary>
        /// 物品
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 退货客户
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 营业员
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 营业员编号
        /// </summary>
        public string EUserCode { get; set; }

        /// <summary>
        /// 营业员
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 团次号
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>
        /// 录入成本价
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// 录入的成本价
        /// </summary>
        public decimal InputCostPrice { get; set; }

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
        /// POS id for the line. It is 0 when the line is not from POS.
        /// </summary>
        public int PosId { get; set; }
        
        /// <summary>
        /// Promotion ids as a single string. It is null when absent, and splitting is left to the
        /// consumer.
        /// </summary>
        public string PromotionIDs { get; set; }
        /// <summary>
        /// Promotion flag, kept separately from PromotionIDs. The two are not derived from each
        /// other here.
        /// </summary>
        public bool IfPromotion { get; set; }

        /// <summary>
        /// 参考成本价（当考虑成本调价时如何做？业扩要用明细）
        /// </summary>
        public decimal ReferCostPrice { get; set; }

        /// <summary>
        /// 售价方式1按计量单位2按主单位
        /// </summary>
        public int PriceStyle { get; set; }


        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 0蓝字 1红字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 分摊费用-本位币
        /// </summary>
        public decimal ShareFee { get; set; }
        
        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// Extra free-text slot. It is null when unset.
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// Second extra free-text slot. It is null when unset.
        /// </summary>
        public string Remarks2 { get; set; }
    }
}
