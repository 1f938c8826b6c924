using System;
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys.SelfMade
{
    /// <summary>
    /// 单据索引数据表(Bill_SelfMadeProfitBill_Product*)
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadeProfitBill_Product", "")]
    public class Bill_SelfMadeProfitBill_Product
    {
        #region Model
        #region Model
        /// <summary>
        /// ID
        /// </summary>
        [ColumnMapper(ColumnName = "ID", ColumnDataType = "INT", IsPrimaryKey = true, IsIdentity = true)]
        public long ID { get; set; }

        /// <summary>
        /// 商品主编号
        /// </summary>
		[ColumnMapper(ColumnName = "BillNumberId", ColumnDataType = "INT")]
        public long BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT")]
        public int BillType { get; set; }

        /// <summary>
        /// 制成品id
        /// </summary>
		[ColumnMapper(ColumnName = "PID", ColumnDataType = "INT")]
        public int PID { get; set; }
        #endregion
        #endregion
    }
}
