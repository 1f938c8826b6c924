/*
 * Page parameters for SubcontractPQSendBill; Initialize reads IsSubcontractTaskGenBill to choose
 * generating the bill from a subcontract task.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractPQSendBill
{
    public class SubcontractPQSendPageParams : BillPageBaseParams
    {
        public bool IsSubcontractTaskGenBill { get; set; }

        public string DetailIDs { get; set; }

        public string BillNumberIDs { get; set; }
    }
}
