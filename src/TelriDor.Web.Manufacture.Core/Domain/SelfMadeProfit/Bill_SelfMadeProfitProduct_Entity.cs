using System;
using Galbenia.Web.Ajax;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeProfit
{
    /// <summary>
    /// 自制品成本核算产品实体
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeProfitBill_Product", "")]
    public class Bill_SelfMadeProfitProduct_Entity : IEntity
    {
        /// <summary>
        /// Product line of the self-made cost bill. Material, procedure and fee costs are kept as
        /// separate nullable price and total pairs beside the overall CostPrice and CostTotal. The
        /// sale-side price, tax and discount fields are not nullable and default to 0.
        /// </summary>
        public Bill_SelfMadeProfitProduct_Entity() : base() { }

        /// <summary>
        /// 关联单据编号ID cs_billnumberID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型 cs_BillType
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// Identity primary key, assigned by the database on insert.
        /// </summary>
        [ColumnMapper(IsIdentity = true, IsPrimaryKey = true)]
        /// <summary>
        /// 数据来源ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 卖方方案多方案时引用的SID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 来源单据编号ID
        /// </summary>
        public int FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据主表ID
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 工艺表编码
        /// </summary>
        public int BomID { get; set; }

        /// <summary>
        /// 工艺类型
        /// </summary>
        public int BomType { get; set; }

        /// <summary>
        /// 物品PID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 单位编码
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 辅助单位ID
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 单位换算率(辅助单位)
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        /// 计划数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// Quantity in the auxiliary unit, related to Qty through MUnitRate. This class does not
        /// compute it.
        /// </summary>
        public decimal MQty { get; set; }
        /// <summary>
        /// 材料成本价
        /// </summary>
        public decimal? MaterialCostPrice { get; set; }

        /// <summary>
        /// 材料成本金额
        /// </summary>
        public decimal? MaterialCostTotal { get; set; }

        /// <summary>
        /// 工序成本价
        /// </summary>
        public decimal? ProcedureCostPrice { get; set; }

        /// <summary>
        /// 工序成本金额
        /// </summary>
        public decimal? ProcedureCostTotal { get; set; }
        /// <summary>
        /// 费用成本价
        /// </summary>
        public decimal? FeeCostPrice { get; set; }

        /// <summary>
        /// 费用成本金额
        /// </summary>
        public decimal? FeeCostTotal { get; set; }
        /// <summary>
        /// 总成本价
        /// </summary>
        public decimal? CostPrice { get; set; }

        /// <summary>
        /// 总成本金额
        /// </summary>
        public decimal? CostTotal { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 主计量单价
        /// </summary>
        public decimal MPrice { get; set; }

        /// <summary>
        /// 不含税单价
        /// </summary>
        public decimal NPrice { get; set; }

        /// <summary>
        /// 主计量不含税单价
        /// </summary>
        public decimal NMPrice { get; set; }

        /// <summary>
        /// 含税金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 不含税金额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 折扣后单价
        /// </summary>
        public decimal DiscountPrice { get; set; }

        /// <summary>
        /// 折扣后主计量单价
        /// </summary>
        public decimal MDiscountPrice { get; set; }

        /// <summary>
        /// 折扣后不含税单价
        /// </summary>
        public decimal NDiscountPrice { get; set; }

        /// <summary>
        /// 折扣后主计量不含税单价
        /// </summary>
        public decimal NMDiscountPrice { get; set; }

        /// <summary>
        /// 折扣额
        /// </summary>
        public decimal DiscountTotal { get; set; }

        /// <summary>
        /// 无折扣金额
        /// </summary>
        public decimal NDiscountTotal { get; set; }

        /// <summary>
        /// 折扣后税后含税单价
        /// </summary>
        public decimal TaxPrice { get; set; }

        /// <summary>
        /// 折扣后主计量税后含税单价
        /// </summary>
        public decimal MTaxPrice { get; set; }

        /// <summary>
        /// 折扣后税后不含税单价
        /// </summary>
        public decimal NTaxPrice { get; set; }

        /// <summary>
        /// 折扣后主计量税后不含税单价
        /// </summary>
        public decimal NMTaxPrice { get; set; }

        /// <summary>
        /// 税后含税金额
        /// </summary>
        public decimal TaxTotal { get; set; }

        /// <summary>
        /// 无税含税金额
        /// </summary>
        public decimal NTaxTotal { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        /// 无税额
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// 毛利润额
        /// </summary>
        public decimal Profit { get; set; }

        /// <summary>
        /// 毛利润率
        /// </summary>
        public decimal ProfitRate { get; set; }

        /// <summary>
        /// 最近估价时间(已预测)
        /// </summary>
        public DateTime? LastEstimateTime { get; set; }

        /// <summary>
        /// 关联产品行号
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 行索引
        /// </summary>
        [IgnoreColumn]
        public int __RowIndex { get; set; }

    }
}
