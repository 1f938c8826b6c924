using TelriDor;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeQCItems.Dtos
{
    /// <summary>
    /// SelfMadeQCItemsBillDetail Dto 
    /// </summary>
    public class SelfMadeQCItemsBillDetail_SaveDto
    {
        /// <summary>
        /// 展示序号
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// BillNumberId
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// BillType
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// Bill ID
        /// </summary>
        public int Billid { get; set; }

        /// <summary>
        /// 自制品ID
        /// </summary>
        public int PQID { get; set; }

        /// <summary>
        /// 自制品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 经手人ID
        /// </summary>
        /// <remarks></remarks>
        public int EID { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 合格数量（辅助）
        /// </summary>
        public decimal QualifiedQty { get; set; }

        /// <summary>
        /// 合格量
        /// </summary>
        /// <remarks>辅助</remarks>
        public decimal QualifiedFloatQty { get; set; }

        /// <summary>
        /// 不合格数量（辅助）
        /// </summary>
        public decimal FailQty { get; set; }

        /// <summary>
        /// 不合格量
        /// </summary>
        /// <remarks>辅助</remarks>
        public decimal FailFloatQty { get; set; }
      
        /// <summary>
        /// 数量
        /// </summary>
        /// <remarks>主</remarks>
        public decimal Qty { get; set; }

        /// <summary>
        /// 辅数量
        /// </summary>
        public decimal FloatQty { get; set; }

       

        /// <summary>
        /// 来源单据BillNumberID
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据ID
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 序号ID
        /// </summary>
        public int ShowOrder { get; set; }

       
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
 
        /// <summary>
        /// 不合格处理
        /// </summary>
        public string FailResult { get; set; }

        /// <summary>
        /// 用于红字处理
        /// </summary>
        public string RelativeRowID { get; set; }
       
    }
}
