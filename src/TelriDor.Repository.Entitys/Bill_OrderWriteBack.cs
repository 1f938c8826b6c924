using System;
using JalviTec.ORM;
namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// 采购订单明细回写
    /// </summary>
    [TableMapper("Bill_OrderWriteBack", "采购订单明细回写")]
    [Serializable]
    public class Bill_OrderWriteBack
    {
        /// <summary>
        /// .ctor
        /// </summary>
        public Bill_OrderWriteBack()
        {
        }
        
        /// <summary>
        /// 自增长ID
        /// </summary>
        [ColumnMapper(ColumnName = "ID", ColumnDataType = "BIGINT", IsIdentity = true, ColumnDescription = "自增长ID")]
        public int ID { set; get; }
                
        /// <summary>
        /// 单据编号
        /// </summary>
        [ColumnMapper(ColumnName = "Billnumberid", ColumnDataType = "bigint", ColumnDescription = "单据编号")]
        public long Billnumberid { set; get; }
                
        /// <summary>
        /// 单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "Billtype", ColumnDataType = "INT", ColumnDescription = "单据类型")]
        public int Billtype { set; get; }
                
        /// <summary>
        /// 单据明细ID
        /// </summary>
        [ColumnMapper(ColumnName = "BillID", ColumnDataType = "BIGINT", ColumnDescription = "单据明细ID")]
        public int BillID { set; get; }
                
        /// <summary>
        /// 采购送检总数量（已审核的）
        /// </summary>
        [ColumnMapper(ColumnName = "PQReachQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "采购送检总数量（已审核的）")]
        public decimal PQReachQty { set; get; }
                
        /// <summary>
        /// 采购送检浮动总数量（已审核的）
        /// </summary>
        [ColumnMapper(ColumnName = "PQReachFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "采购送检浮动总数量（已审核的）")]
        public decimal PQReachFloatQty { set; get; }
                
        /// <summary>
        /// 是否送检完成
        /// </summary>
        [ColumnMapper(ColumnName = "IsPQDone", ColumnDataType = "INT", ColumnDescription = "是否送检完成")]
        public int IsPQDone { set; get; }
                
        /// <summary>
        /// 质检合格总数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQQualifiedQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "质检合格总数量")]
        public decimal PQQualifiedQty { set; get; }
                
        /// <summary>
        /// 让步接收总数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQConcessionQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "让步接收总数量")]
        public decimal PQConcessionQty { set; get; }
                
        /// <summary>
        /// 拒收总数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQRejectQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "拒收总数量")]
        public decimal PQRejectQty { set; get; }
                
        /// <summary>
        /// 质检合格浮动总数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQQualifiedFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "质检合格浮动总数量")]
        public decimal PQQualifiedFloatQty { set; get; }
                
        /// <summary>
        /// 让步接收浮动总数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQConcessionFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "让步接收浮动总数量")]
        public decimal PQConcessionFloatQty { set; get; }
                
        /// <summary>
        /// 拒收浮动总数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQRejectFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "拒收浮动总数量")]
        public decimal PQRejectFloatQty { set; get; }
                
        /// <summary>
        /// 是否采购质检完成
        /// </summary>
        [ColumnMapper(ColumnName = "IsQCDone", ColumnDataType = "INT", ColumnDescription = "是否采购质检完成")]
        public int? IsQCDone { set; get; }
                
    }
}
