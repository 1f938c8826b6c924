/*
 * Extends the shared bill page parameters with self-made ticket fields; the bill limit validator
 * casts incoming page params to this type before reading Ini.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeTicket
{
    public class SelfMadeTicketBillPageParams:BillPageBaseParams
    {
        /// <summary>
        /// IsSelfMadeTaskGenBill
        /// </summary>
        public bool IsSelfMadeTaskGenBill { get; set; }
        public bool IsSelfMadeDispatchGenBill { get; set; }

        public bool IsSelfMadeHandOverGenBill { get; set; }

        public string DetailIDs { get; set; }

        public int IntroduceMode { get; set; }

    }
}
