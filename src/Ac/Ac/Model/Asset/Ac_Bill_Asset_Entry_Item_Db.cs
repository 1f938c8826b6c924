/*
 * SqlSugar entity for table Ac_Bill_Asset_Entry_Item, built on BaseDb; each row pairs Mid and AsId
 * with three decimal totals and a Comment.
 */
using System;
using Ac.Model.Asset;
using SqlSugar;

namespace Ac.Model.Asset
{
    /// <summary>
    /// 1450-固定资产期初数据-固定资产列表Ac_Bill_Asset_Entry_Item_Db
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bill_Asset_Entry_Item")]
    public class Ac_Bill_Asset_Entry_Item_Db : BaseDb
    {
        /// <summary>
        /// 1450-固定资产期初数据-固定资产列表Ac_Bill_Asset_Entry_Item_Db
        /// </summary>
        public Ac_Bill_Asset_Entry_Item_Db()
        {
            // Only Comment gets a starting value, an empty string; the ids and totals keep their
            // zero defaults.
            this.Comment = string.Empty;
        }
        /// <summary>
        /// 主表编号
        /// </summary>
        public long Mid { get; set; }
        /// <summary>
        /// 固定资产编码
        /// </summary>
        public long AsId { get; set; }

        /// <summary>
        /// OriginalTotal, TaxTotal and PriceTaxTotal are independent stored decimals, and this
        /// class derives none of them from another.
        /// </summary>
        public decimal OriginalTotal { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal PriceTaxTotal { get; set; }
        public string Comment { get; set; }
    }
}
