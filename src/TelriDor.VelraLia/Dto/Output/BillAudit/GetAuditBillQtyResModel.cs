namespace TelriDor.VelraLia.Dto.Output.BillAudit
{
    /// <summary>
    /// 审核单据的各单据类型数量
    /// </summary>
    public class GetAuditBillQtyResModel
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillType { get; set; }
        /// <summary>
        /// 单据张数
        /// </summary>
        public string BillQty { get; set; }
    }
}
