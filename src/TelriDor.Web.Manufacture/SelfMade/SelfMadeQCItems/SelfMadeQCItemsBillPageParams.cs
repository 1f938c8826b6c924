/*
 * Carries the QC items page parameters, adding the number ids and codes of the related receive,
 * QC, send and task bills. The codes default to empty strings rather than null.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeQCItems
{
    public class SelfMadeQCItemsBillPageParams : BillPageBaseParams
    {
        public long SelfMadeReceiveBillNumberID { get; set; }
        public long SelfMadeQCBillNumberID { get; set; }
        public long SelfMadeSendBillNumberID { get; set; }
        public long SelfMadeTaskBillNumberID { get; set; }

        public string SelfMadeQCBillCode { get; set; } = string.Empty;
        public string SelfMadeSendBillCode { get; set; } = string.Empty;
        public string SelfMadeTaskBillCode { get; set; } = string.Empty;
        public string SelfMadeReceiveBillCode { get; set; } = string.Empty;

    }
}
