using System;
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys.SelfMade.SelfMadeProfit
{
    /// <summary>
    /// 单据索引数据表(Bill_SelfMadeProfitBill*)
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeProfitBill", "")]
    public class Bill_SelfMadeProfitBill
    {
        #region Model
        /// <summary>
        /// ID
        /// </summary>
        [ColumnMapper(ColumnName = "ID", ColumnDataType = "INT", IsPrimaryKey = true, IsIdentity = true)]
        public long ID { get; set; }

        /// <summary>
        /// 分摊单主编号
        /// </summary>
		[ColumnMapper(ColumnName = "BillNumberId", ColumnDataType = "INT")]
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
		[ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT")]
        public int BillType { get; set; }

        #endregion
    }
}
