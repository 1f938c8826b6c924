using System;
using Galbenia.Web.Ajax;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeProfit
{
    /// <summary>
    /// 自制品成本核算费用
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeProfitBill_Fee", "")]
    public class Bill_SelfMadeProfitFee_Entity : IEntity
    {
        /// <summary>
        /// Fee line of the self-made cost bill. It is mapped to the Bill_SelfMadeProfitBill_Fee
        /// table and linked to the header by BillNumberID. ID is an identity key, so the database
        /// assigns it on insert.
        /// </summary>
        public Bill_SelfMadeProfitFee_Entity() : base() { }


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
        /// 自制品表当前选择方案号
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 产品PID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 费用AID
        /// </summary>
        public int AID { get; set; }

        /// <summary>
        /// 计划量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        public decimal? CostPrice { get; set; }

        /// <summary>
        /// 成本金额
        /// </summary>
        public decimal? CostTotal { get; set; }

        /// <summary>
        /// Row ID of the product line this fee belongs to, matching the field of the same name on
        /// the other line types.
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// Display order of the fee line within the bill.
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 最近估价时间(已预测)
        /// </summary>
        public DateTime? LastEstimateTime { get; set; }

        /// <summary>
        /// Free-text remark for the fee line.
        /// </summary>
        public string Remarks { get; set; }
    }
}
