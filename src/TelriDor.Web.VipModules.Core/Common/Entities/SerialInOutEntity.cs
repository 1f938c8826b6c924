namespace TelriDor.Web.VipModules.Core.Common.Entities
{
    /// <summary>
    /// 序列号实体类:出入库用
    /// </summary>
    public class SerialInOutEntity
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 订单明细表ID 这个不用
        /// </summary>
        public int BillDetailID { get; set; }
        /// <summary>
        /// 1：入库 2：出库
        /// </summary>
        public int InOrOut { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }
        /// <summary>
        /// 行号
        /// </summary>
        public int ShowOrder { get; set; }
    }
}
