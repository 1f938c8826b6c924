using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCItemsBill.Domain
{
    /// <summary>
    /// 质检报告行实体
    /// </summary>
    [TableMapper("Bill_BuyQCItemsBill")]
    public class BuyQCItemsBillDetailEntity 
    {
        #region 行属性
        /// <summary>
        /// ID
        /// </summary>
        [ColumnMapper(IsIdentity = true)]
        public int ID { get; set; }

        /// <summary>
        /// 行ID，用于单据的交互
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public Models.BillType BillType { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillID { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public int PQID { get; set; }

        /// <summary>
        /// 商品代号
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public string PQUserCode { get; set; }

        /// <summary>
        /// 商品全名
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public string PQFullName { get; set; }

        /// <summary>
        /// 商品规格
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public string PQNorm { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 部门代号
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public string DUserCode { get; set; }

        /// <summary>
        /// 部门简称
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public string DFullName { get; set; }

        /// <summary>
        /// 经办员
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 经办员代号
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public string EUserCode { get; set; }

        /// <summary>
        /// 经办员简称
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public string EFullName { get; set; }

        /// <summary>
        /// 商品数量，非浮动单位数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 浮动商品单位ID
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public int FloatUID { get; set; }

        /// <summary>
        /// 浮动商品单位系数
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 浮动商品单位信息
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 浮动单位数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 合格数量
        /// </summary>
        public decimal QualifiedQty { get; set; }

        /// <summary>
        /// 合格数量（浮动单位）
        /// </summary>
        public decimal QualifiedFloatQty { get; set; }

        /// <summary>
        /// 不合格数量
        /// </summary>
        public decimal FailQty { get; set; }

        /// <summary>
        /// 不合格数量（浮动单位）
        /// </summary>
        public decimal FailFloatQty { get; set; }

        /// <summary>
        /// 来源单据编号
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据行
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 显示顺序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 行筛选专用值
        /// </summary>
        public string RelativeRowID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 不合格原因
        /// </summary>
        public string FailResult { get; set; } 
        #endregion
    }
}
