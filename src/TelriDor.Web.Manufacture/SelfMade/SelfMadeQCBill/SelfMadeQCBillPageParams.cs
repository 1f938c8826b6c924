/*
 * Carries the page parameters, adding the source bill and row ids used when a QC bill is generated
 * from a send bill.
 */
using TelriDor.Web.Core.Pages;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeQCBill
{
    public class SelfMadeQCBillPageParams : BillPageBaseParams
    {
        public  bool IsPQSendGenBill{get; set; }
        public long FromBillnumberId{ get; set; }

        public  List<int> FromIds{ get; set; }
    }
}
