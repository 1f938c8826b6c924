/*
 * Page parameters for opening a subcontract receive bill. They say which kind of source bill
 * generated it and carry the source ids as comma-separated strings.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;



namespace TelriDor.Web.Manufacture.Subcontract.SubcontractReceive
{
    public class SubcontractReceiveBillPageParams : BillPageBaseParams
    {
        /// <summary>
        /// 是否由质检单生成的
        /// </summary>
        public bool IsQCGenBill { get; set; }
        /// <summary>
        /// 是否由托工发出单生成的
        /// </summary>
        public bool IsSubcontractTaskGenBill { get; set; }
              /// <summary>
        /// 来源单据编号集合      
        /// </summary>
        public string FromBillnumberIds { get; set; } //多个，逗号隔开
        /// <summary>
        /// A string like FromBillnumberIds, not a list.
        /// </summary>
        public string FromIds { get; set; } //多个，逗号隔开

    }
}
