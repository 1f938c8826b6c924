using System;
using JalviTec.ORM;
namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// 转款单
    /// </summary>
    [TableMapper("Bill_MoveMoneyBill", "转款单")]
    [Serializable]
    public class Bill_MoveMoneyBill
    {
        /// <summary>
        /// .ctor
        /// </summary>
        public Bill_MoveMoneyBill()
        {
        }
        
        /// <summary>
        /// 编号
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberId", ColumnDataType = "bigint", ColumnDescription = "编号")]
        public long BillNumberId { set; get; }
                
        /// <summary>
        /// 单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT", ColumnDescription = "单据类型")]
        public int BillType { set; get; }
        
        /// <summary>
        /// 自增长ID
        /// </summary>
        [ColumnMapper(ColumnName = "ID", ColumnDataType = "INT", IsIdentity = true, ColumnDescription = "自增长ID")]
        public int ID { set; get; }
                
        /// <summary>
        /// 分支机构ID
        /// </summary>
        [ColumnMapper(ColumnName = "SID", ColumnDataType = "INT", ColumnDescription = "分支机构ID")]
        public int SID { set; get; }
                
        /// <summary>
        /// 项目ID
        /// </summary>
        [ColumnMapper(ColumnName = "AId", ColumnDataType = "INT", ColumnDescription = "项目ID")]
        public int AId { set; get; }
                
        /// <summary>
        /// 备注
        /// </summary>
        [ColumnMapper(ColumnName = "Remarks", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "备注")]
        public string Remarks { set; get; }
                
        /// <summary>
        /// 原币金额
        /// </summary>
        [ColumnMapper(ColumnName = "Ntotal", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "原币金额")]
        public decimal Ntotal { set; get; }
                
        /// <summary>
        /// 本币金额
        /// </summary>
        [ColumnMapper(ColumnName = "Total", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "本币金额")]
        public decimal Total { set; get; }
                
        /// <summary>
        /// 汇率
        /// </summary>
        [ColumnMapper(ColumnName = "Rate", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "汇率")]
        public decimal Rate { set; get; }
                
        /// <summary>
        /// 排序号
        /// </summary>
        [ColumnMapper(ColumnName = "ShowOrder", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "排序号")]
        public decimal ShowOrder { set; get; }
                
        /// <summary>
        /// 费用比率
        /// </summary>
        [ColumnMapper(ColumnName = "FeeRate", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "费用比率")]
        public decimal FeeRate { set; get; }
                
        /// <summary>
        /// 费用金额
        /// </summary>
        [ColumnMapper(ColumnName = "FeeTotalInMoney", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "费用金额")]
        public decimal FeeTotalInMoney { set; get; }
                
        /// <summary>
        /// 费用原币金额
        /// </summary>
        [ColumnMapper(ColumnName = "NFeeTotalInMoney", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "费用原币金额")]
        public decimal NFeeTotalInMoney { set; get; }
                
        /// <summary>
        /// 表格序列（0=上表格，1=下表格）
        /// </summary>
        [ColumnMapper(ColumnName = "InOrOut", ColumnDataType = "INT", ColumnDescription = "表格序列（0=上表格，1=下表格）")]
        public int InOrOut { set; get; }
                
        /// <summary>
        /// 实付总金额
        /// </summary>
        [ColumnMapper(ColumnName = "TotalInMoney", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "实付总金额")]
        public decimal TotalInMoney { set; get; }
                
        /// <summary>
        /// 实付总金额
        /// </summary>
        [ColumnMapper(ColumnName = "NTotalInMoney", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "实付总金额")]
        public decimal NTotalInMoney { set; get; }
                
        /// <summary>
        /// 草稿
        /// </summary>
        [ColumnMapper(ColumnName = "Draft", ColumnDataType = "BIT", ColumnDescription = "草稿")]
        public bool Draft { set; get; }
                
        /// <summary>
        /// 是否红冲
        /// </summary>
        [ColumnMapper(ColumnName = "RedWord", ColumnDataType = "TINYINT", ColumnDescription = "是否红冲")]
        public int RedWord { set; get; }
                
        /// <summary>
        /// 期初
        /// </summary>
        [ColumnMapper(ColumnName = "IsIni", ColumnDataType = "BIT", ColumnDescription = "期初")]
        public bool IsIni { set; get; }
                
    }
}
