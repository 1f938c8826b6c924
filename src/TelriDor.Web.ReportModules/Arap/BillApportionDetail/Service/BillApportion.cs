/*
 * Identifies one bill by its number ID and bill type.
 */
namespace TelriDor.Web.ReportModules.Arap.BillApportionDetail.Service
{
    public class BillApportion
    {
        public long BillnumberId { get; set; }

        public int BillType { get; set; }
    }
}
