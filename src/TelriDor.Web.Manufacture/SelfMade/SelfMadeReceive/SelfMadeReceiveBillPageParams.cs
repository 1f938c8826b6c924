using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeReceive
{
    /// <summary>
    /// Settings used to open the self-made receive bill, including the bills it is generated from
    /// </summary>
    public class SelfMadeReceiveBillPageParams : BillPageBaseParams
    {
        /// <summary>
        /// 是否由质检单生成的
        /// </summary>
        public bool IsQCGenBill { get; set; }
        /// <summary>
        /// 是否由生产任务单生成的
        /// </summary>
        public bool IsSelfMadeTaskGenBill { get; set; }
        /// <summary>
        /// 是否由派工单生成的
        /// </summary>
        public bool IsSelfMadeDispatchGenBill { get; set; }
        /// <summary>
        /// 来源单据编号集合（质检单，多个逗号隔开）
        /// </summary>
        public string FromBillnumberIds { get; set; }
        /// <summary>
        /// 来源行号集合，与FromBillnumberIds按位置对应
        /// </summary>
        public string FromIds { get; set; }
        /// <summary>
        /// 来源单据编号（生产任务单或派工单）
        /// </summary>
        public long FromBillNumberId { get; set; }
        /// <summary>
        /// 来源派工单的明细行号（多个逗号隔开）
        /// </summary>
        public string DetailIDs { get; set; }
        /// <summary>
        /// 来源派工单的单据编号
        /// </summary>
        public string FromBillCode { get; set; }
    }
}
