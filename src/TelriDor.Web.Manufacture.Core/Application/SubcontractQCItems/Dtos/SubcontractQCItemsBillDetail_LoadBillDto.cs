using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models.Bill;
using System;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQCItems.Dtos
{
    /// <summary>
    /// Detail row of an inspection draft loaded from a source bill. Rows are filled by the detail
    /// draft procedure, and custom detail values are bound per row.
    /// </summary>
    public class SubcontractQCItemsBillDetail_LoadBillDto : BillBase_DetailsModel
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 主表ID
        /// </summary>
        public int Billid { get; set; }
        /// <summary>
        /// 检验方法
        /// </summary>
        public Int32 PQID { get; set; }
        /// <summary>
        /// 检验方法
        /// </summary>
        public string PQFullName { get; set; }
        /// <summary>
        /// 检验编码
        /// </summary>
        public string PQUserCode { get; set; }
        /// <summary>
        /// 材料名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 检验员
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 检验员名称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 检验部门名称
        /// </summary>
        public string DFullName { get; set; }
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
        /// 质检规格
        /// </summary>
        public string PQNorm { get; set; }
        /// <summary>
        /// Remarks for the row.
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
