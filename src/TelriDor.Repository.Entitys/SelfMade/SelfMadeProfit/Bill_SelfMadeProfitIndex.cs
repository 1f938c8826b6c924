using System;
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys.SelfMade.SelfMadeProfit
{
    /// <summary>
    /// 单据索引数据表(Bill_SelfMadeProfitIndex)
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeProfitIndex", "")]
    public class Bill_SelfMadeProfitIndex
    {
        #region Model
        /// <summary>
        /// 单据主编号
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberId", ColumnDataType = "BIGINT", IsPrimaryKey = true, IsIdentity = true, ColumnDescription = "单据主编号")]
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
		[ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT", ColumnDescription = "单据类型")]
        public int BillType { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
		[ColumnMapper(ColumnName = "BillDate", ColumnDataType = "DATETIME", ColumnDescription = "单据日期")]
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [ColumnMapper(ColumnName = "BillCode", ColumnDataType = "NVARCHAR(200)", ColumnDescription = "单据编号")]
        public string BillCode { get; set; }

        /// <summary>
        /// 是否审核(1未审核2已审核3已审核已处理)
        /// </summary>
		[ColumnMapper(ColumnName = "IfAudit", ColumnDataType = "TINYINT", ColumnDescription = "单据状态")]
        public byte IfAudit { get; set; }

        #endregion
    }
}
