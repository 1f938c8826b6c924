/*
 * Holds one detail row's apportioned amounts. Save overwrites the row with this Id using these
 * four values.
 */
namespace TelriDor.Web.ReportModules.Arap.BillApportionDetail.Service
{
    public class BillApportionDetailInput : BillApportion
    {
        public int Id { get; set; }

        public decimal NCashtotal { get; set; }

        public decimal Cashtotal { get; set; }

        public decimal NPreferencemoney { get; set; }

        public decimal Preferencemoney { get; set; }
    }
}
