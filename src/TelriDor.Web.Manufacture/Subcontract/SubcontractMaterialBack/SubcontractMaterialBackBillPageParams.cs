/*
 * Page parameters for the material-back bill page, adding one flag, IsSubcontractTaskGenBill, to
 * BillPageBaseParams.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractMaterialBack
{
    public class SubcontractMaterialBackBillPageParams : BillPageBaseParams
    {
        public bool IsSubcontractTaskGenBill { get; set; }
    }
}
