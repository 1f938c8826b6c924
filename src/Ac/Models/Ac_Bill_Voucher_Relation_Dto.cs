using System;
using SqlSugar;

namespace Models
{
    /// <summary>
    /// 收据与单据关系
    /// </summary>
    [Serializable]
    public class Ac_Bill_Voucher_Relation_Dto  
    {
        /// <summary>
        /// ID
        /// </summary>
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
