/*
 * Holds one row of Bill_SelfMadeProfit_CostPriceConfig: a named and coded price entry with a
 * display order and three lists, KIDs, WIDs and SubcontractBIDs, each stored as a single string
 * column. ID is the identity key.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys.SelfMade.SelfMadeProfit
{
    /// <summary>
    /// 配置数据表(*)
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeProfit_CostPriceConfig", "")]
    public class Bill_SelfMadeProfit_CostPriceConfig
    {
        #region Model
        [ColumnMapper(ColumnName = "ID", ColumnDataType = "INT", IsPrimaryKey = true, IsIdentity = true)]
        public long ID { get; set; }

		[ColumnMapper(ColumnName = "PriceName", ColumnDataType = "NVARCHAR(255)")]
        public string PriceName { get; set; }

		[ColumnMapper(ColumnName = "PriceCode", ColumnDataType = "NVARCHAR(255)")]
        public string PriceCode { get; set; }

		[ColumnMapper(ColumnName = "ShowOrder", ColumnDataType = "INT")]
        public int ShowOrder { get; set; }

		/// <summary>
		/// KIDs is declared NVARCHAR(MAX), while WIDs and SubcontractBIDs are capped at
		/// NVARCHAR(255).
		/// </summary>
		[ColumnMapper(ColumnName = "KIDs", ColumnDataType = "NVARCHAR(MAX)")]
        public string KIDs { get; set; }
        
		[ColumnMapper(ColumnName = "WIDs", ColumnDataType = "NVARCHAR(255)")]
        public string WIDs { get; set; }

		[ColumnMapper(ColumnName = "SubcontractBIDs", ColumnDataType = "NVARCHAR(255)")]
        public string SubcontractBIDs { get; set; }

        /// <summary>
        /// Stock carries IgnoreColumn and has no column mapping.
        /// </summary>
        [IgnoreColumn]
        public string Stock { get; set; }
        #endregion
    }
}
