using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos.Save
{
    /// <summary>
    /// Saved product row. Quantities are non-nullable, so a value left out of the posted data
    /// arrives as 0 rather than null.
    /// </summary>
    public class SubcontractQCBillDetail_SaveDto
    {
        /// <summary>
        /// Position of the row in the posted grid, used to point validation messages at a row.
        /// </summary>
        public int __RowIndex { get; set; }
        public long BillNumberId { get; set; }
        public BillType BillType { get; set; }

        /// <summary>
        /// 主键
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// Item id and code are sent with the row so saving does not depend on a lookup.
        /// </summary>
        public int PID { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int CostingMethod { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 辅助单位
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 辅助单位转换率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 辅助数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 合格辅助单位
        /// </summary>
        public int QCFloatUID { get; set; }

        /// <summary>
        /// 合格辅助单位转换率
        /// </summary>
        public decimal QCFloatUnitRate { get; set; }

        /// <summary>
        /// 合格数
        /// </summary>
        public decimal QualifiedQty { get; set; }
        /// <summary>
        /// 合格辅助数
        /// </summary>
        public decimal QualifiedFloatQty { get; set; }

        /// <summary>
        /// 不合格数量
        /// </summary>
        public decimal FailQty { get; set; }

        /// <summary>
        /// 不合格辅助数量
        /// </summary>
        public decimal FailFloatQty { get; set; }

        /// <summary>
        /// 让步接收数
        /// </summary>
        public decimal ConcessionQty { get; set; }

        /// <summary>
        /// 让步接收辅助数
        /// </summary>
        public decimal ConcessionFloatQty { get; set; }

        /// <summary>
        /// 退货数
        /// </summary>
        public decimal RejectQty { get; set; }

        /// <summary>
        /// 退货辅助数
        /// </summary>
        public decimal RejectFloatQty { get; set; }


        /// <summary>
        /// 报废数
        /// </summary>
        public decimal TrashQty { get; set; }

        /// <summary>
        /// 报废辅助数
        /// </summary>
        public decimal TrashFloatQty { get; set; }

        /// <summary>
        /// Row-level draft flag, carried alongside the header Draft.
        /// </summary>
        public bool Draft { get; set; }

        #region 源单

        /// <summary>
        /// The source bill fields tie the row back to the document it was pushed from.
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// FromBillID is long here, but int on the output rows.
        /// </summary>
        public long FromBillID { get; set; }

        public BillType FromBillType { get; set; }

        /// <summary>
        /// 任务类型
        /// </summary>
        public int TaskBillType { get; set; }
        /// <summary>
        /// 任务
        /// </summary>
        public long TaskBillNumberID { get; set; }

        /// <summary>
        /// 任务单编码
        /// </summary>
        public int TaskBillID { get; set; }
        #endregion

        /// <summary>
        /// ShowOrder keeps the grid order when the rows are loaded again.
        /// </summary>
        public int ShowOrder { get; set; }
        public string RelativeRowID { get; set; }

        /// <summary>
        /// PQ类型
        /// </summary>
        public int PQType { get; set; }

        /// <summary>
        /// PQ通知量
        /// </summary>
        public decimal PQReachQty { get; set; }

        /// <summary>
        /// PQ通知辅助数量
        /// </summary>
        public decimal PQReachFloatQty { get; set; }

        /// <summary>
        /// The unit messages default to empty so they are never null when serialized.
        /// </summary>
        public decimal PQReachFloatUnitRate { get; set; }
        public string FloatUnitMsg { get; set; } = "";
        public string QCFloatUnitMsg { get; set; } = "";

        /// <summary>
        /// Remarks defaults to empty rather than null.
        /// </summary>
        public string Remarks { get; set; } = "";
    }
}
