namespace TelriDor.Web.Api.OtherParameterTask.SelfMadeTaskBill.Dto
{
    /// <summary>
    /// One selected plan line, identified by plan bill number and line Id.
    /// </summary>
    public class ApiSelfMadeTaskDetailinput
    {
        /// <summary>
        /// 附加费
        /// </summary>
        public decimal OtherFee { get; set; }
        /// <summary>
        /// 计划单ID
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 物料ID
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 辅助数量
        /// </summary>
        public decimal FloatQty { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
    }
}
