using System;
using Galbenia.Web.Ajax;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeProfit
{
    /// <summary>
    /// 自制品成本核算明细实体
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeProfitBill", "")]
    public class Bill_SelfMadeProfitBill_Entity : IEntity
    {
        /// <summary>
        /// Detail line of the self-made cost bill, for a material or process row. BillNumberID
        /// links it to the header, and RelativeProductRowID links it to its parent product row.
        /// CostPrice and CostTotal are nullable, so an unpriced line stays null rather than reading
        /// as zero.
        /// </summary>
        public Bill_SelfMadeProfitBill_Entity() : base() { }

        /// <summary>
        /// 关联单据编号ID cs_billnumberID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型 cs_BillType
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 数据来源ID
        /// </summary>
        [ColumnMapper(IsIdentity = true, IsPrimaryKey = true)]
        public int ID { get; set; }
        /// <summary>
        /// 卖方方案多方案时引用的SID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 主产品物品编码
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 单位编码
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 计划数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 损耗率
        /// </summary>
        public decimal LossRate { get; set; }
        /// <summary>
        /// 实际用量 （计划数量*（1+损耗率））
        /// </summary>
        public decimal UseQty { get; set; }
        /// <summary>
        /// 成本价
        /// </summary>
        public decimal? CostPrice { get; set; }
        /// <summary>
        /// 成本金额
        /// </summary>
        public decimal? CostTotal { get; set; }
        /// <summary>
        /// 工艺表编码
        /// </summary>
        public int BomID { get; set; }
        /// <summary>
        /// 工艺类型
        /// </summary>
        public int BomType { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 最近估价时间(已预测)
        /// </summary>
        public DateTime? LastEstimateTime { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 关联产品的行ID（该行材料的上级产品）
        /// </summary>
        public int RelativeProductRowID { get; set; }
        /// <summary>
        /// 价格来源
        /// </summary>
        public string PriceSource { get; set; }
        /// <summary>
        /// 材料来源 资源表Stock-采购Purchase-自制SelfMade
        /// </summary>
        public string MaterialSource { get; set; }
        /// <summary>
        /// 所在层级
        /// </summary>
        public int Level { get; set; }
    }
}
