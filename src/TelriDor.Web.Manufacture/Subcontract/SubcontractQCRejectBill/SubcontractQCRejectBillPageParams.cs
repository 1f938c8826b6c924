/*
 * Page parameters for a reject bill generated from a QC bill: Initialize checks the flag and
 * passes the three source fields to QC generation.
 */
using System.Collections.Generic;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractQCRejectBill
{
    public class SubcontractQCRejectBillPageParams : BillPageBaseParams
    {
        public bool IsSubcontractQCGenBill { get; set; }

        public long FromBillnumberId { get; set; }
        public List<int> FromIds { get; set; }
        public List<long> FromOrderBillnumberIds { get; set; }

    }
}
