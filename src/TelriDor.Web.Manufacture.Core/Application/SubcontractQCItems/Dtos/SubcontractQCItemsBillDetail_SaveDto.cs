using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models.Bill;
using System;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQCItems.Dtos
{
    /// <summary>
    /// One detail row of a save input. The validator requires Qty to equal QualifiedQty + FailQty,
    /// with at least one of the two above zero.
    /// </summary>
    public class SubcontractQCItemsBillDetail_SaveDto
    {
        /// <summary>
        /// Zero-based row position; validation errors report it plus one.
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 质检补偿表ID
        /// </summary>
        public Int32 ID { get; set; }
        /// <summary>
        /// 单据ID
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 主表ID
        /// </summary>
        public Int32 Billid { get; set; }
        /// <summary>
        /// 检验方法
        /// </summary>
        public Int32 PQID { get; set; }
        /// <summary>
        /// 材料名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 检验员
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 检验部门
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 合格数量
        /// </summary>
        public decimal QualifiedQty { get; set; }
        /// <summary>
        /// 合格损耗
        /// </summary>
        public decimal QualifiedFloatQty { get; set; }
        /// <summary>
        /// 不合格数量
        /// </summary>
        public decimal FailQty { get; set; }
        /// <summary>
        /// 不合格损耗
        /// </summary>
        public decimal FailFloatQty { get; set; }
        /// <summary>
        /// 合计数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 合计损耗
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 源单NumberID
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 源单Id
        /// </summary>
        public Int32 FromBillID { get; set; }
        /// <summary>
        /// Source bill type of this row.
        /// </summary>
        public int FromBillType { get; set; }
        /// <summary>
        /// 顺序号
        /// </summary>
        public Int32 ShowOrder { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 不合格原因
        /// </summary>
        public String FailResult { get; set; }
        /// <summary>
        /// 关联检验ID
        /// </summary>
        public string RelativeRowID { get; set; }
    }
}
