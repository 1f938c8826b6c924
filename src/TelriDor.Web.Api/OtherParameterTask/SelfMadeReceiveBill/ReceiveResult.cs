namespace TelriDor.Web.Api.OtherParameterTask.SelfMadeReceiveBill
{
    /// <summary>
    /// 领料单数量信息
    /// </summary>
    public class ReceiveResult
    {
        /// <summary>
        /// 生产工单编码Id
        /// </summary>
        public long TaskBillNumberID { get; set; }
        /// <summary>
        /// 生产工单id
        /// </summary>
        public long TaskBillID { get; set; }
        /// <summary>
        /// 工序类型
        /// </summary>
        public int ProcedureType { get; set; }
        /// <summary>
        /// 物料ID
        /// </summary>
        public long MaterielID { get; set; }
        /// <summary>
        /// 生成数量
        /// </summary>
        public decimal ProductQty { get; set; }
        /// <summary>
        /// 物料数量
        /// </summary>
        public decimal MaterielQty { get; set; }
        /// <summary>
        /// 物料辅数量
        /// </summary>
        public decimal MaterielMQty { get; set; }
        /// <summary>
        /// 物料浮动数量
        /// </summary>
        public decimal MaterielFloatQty { get; set; }
    }
}
