using System;
using SqlSugar;

namespace Models
{
    /// <summary>
    /// 收据与单据关系
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bill_Voucher_Relation")]
    public class Ac_Bill_Voucher_Relation_Db   
    {
        /// <summary>
        /// ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
        public long Id { get; set; }
        /// <summary>
        /// 收据ID
        /// </summary>
        public long VoucherId { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 单据ID
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public byte SourceType { get; set; }
    }
}
