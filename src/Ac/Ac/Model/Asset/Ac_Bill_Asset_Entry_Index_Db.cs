using System;
using Ac.Model.Asset;
using SqlSugar;

namespace Ac.Model.Asset
{
    /// <summary>
    /// 1448-固定资产期初数据-固定资产卡片Ac_Bill_Asset_Entry_Index_Db
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bill_Asset_Entry_Index")]
    public class Ac_Bill_Asset_Entry_Index_Db : BasicsDb
    {
        /// <summary>
        /// 1448-固定资产期初数据-固定资产卡片Ac_Bill_Asset_Entry_Index_Db
        /// </summary>
        public Ac_Bill_Asset_Entry_Index_Db()
        {
            // ModifyDate and BookDate start as null so a new card reads as never changed and never
            // posted until those steps set them.
            this.ModifyDate = null;
            this.BookDate = null;
            // Comment starts empty rather than null, matching the other Db types in this set.
            this.Comment = string.Empty;
        }
        /// <summary>
        /// 单据状态 [是否已经过账]
        /// </summary>
        public byte BillState { get; set; }

        /// <summary>
        /// 账套Id
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 职员编号
        /// </summary>
        public int EId { get; set; }

        /// <summary>
        /// 部门编号
        /// </summary>
        public int DId { get; set; }

        /// <summary>
        /// 录入日期
        /// </summary>
        public DateTime PostingDate { get; set; }

        /// <summary>
        /// 付款方式编号
        /// </summary>
        public int PayAid { get; set; }

        /// <summary>
        /// 结算方式编号
        /// </summary>
        public int SettlementId { get; set; }

        /// <summary>
        /// 0收入 1支出 1应付票据2应付欠票
        /// </summary>
        public int BusinessType { get; set; }

        /// <summary>
        /// 录入修改日期
        /// </summary>
        public DateTime? BookDate { get; set; }

        /// <summary>
        /// CreateId, ModifyId and BookId default to zero when unset, so zero has to be read as "no
        /// user recorded".
        /// </summary>
        public int CreateId { get; set; }

        public int ModifyId { get; set; }

        public int BookId { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// OriginalTotal, TaxTotal and SettlementTotal are stored as separate columns; nothing in
        /// this type checks that they agree with each other.
        /// </summary>
        public decimal OriginalTotal { get; set; }

        public decimal TaxTotal { get; set; }

        public decimal SettlementTotal { get; set; }
    }
}
