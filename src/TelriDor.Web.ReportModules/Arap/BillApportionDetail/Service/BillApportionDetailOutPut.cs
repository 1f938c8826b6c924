/*
 * A bill Save could not post; DataFiled names a mismatched amount.
 */
namespace TelriDor.Web.ReportModules.Arap.BillApportionDetail.Service
{
    public class BillApportionDetailOutPut : BillApportion
    {
        public string DataFiled { get; set; }

        public string BillCode { get; set; }
    }
}
