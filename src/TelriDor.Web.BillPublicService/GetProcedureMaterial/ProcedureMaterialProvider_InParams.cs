/*
 * Inputs to GetProcedureMaterial: comma-separated bill numbers, the branch-selecting billtype, and
 * inbilltype for the 701 quantity formula.
 */
namespace TelriDor.Web.BillPublicService.GetProcedureMaterial
{
    public class ProcedureMaterialProvider_InParams
    {
        // Properties
        public string DetailID { get; set; }

        public string BillNumberID { get; set; }

        public int billtype { get; set; }
        public int inbilltype { get; set; }
    }
}
