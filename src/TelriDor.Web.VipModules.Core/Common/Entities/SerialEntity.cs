namespace TelriDor.Web.VipModules.Core.Common.Entities
{
    /// <summary>
    /// 序列号实体类
    /// </summary>
    public class SerialEntity
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 订单明细表ID
        /// </summary>
        public int BillDetailID { get; set; }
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
