/*
 * Adds no members to BillPageBaseParams; the limit validator casts page parameters to it.
 */
using TelriDor.Web.Core.Pages;
using System.Web;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractOverFlow
{
    public class SubcontractOverFlowBillPageParams : BillPageBaseParams
    {
    }
}
