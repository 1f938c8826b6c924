using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyOrderBill.Dtos
{
    /// <summary>
    /// 订单转送检单 入参
    /// </summary>
    public class BuyOrderToBuyPQSendParams
    {
        /// <summary>
        /// 单据来源
        /// </summary>
        public GenBillType GenBillType { get; set; }
        /// <summary>
        /// 是否立即审核
        /// </summary>
        public bool IsAutoAudit { get; set; }
        /// <summary>
        /// 归并方式
        /// </summary>

        public CollectType CollectType { get; set; }



        /// <summary>
        /// 经手人 ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 经手人名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门 ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int CollectCount { get; set; }
    }
}
