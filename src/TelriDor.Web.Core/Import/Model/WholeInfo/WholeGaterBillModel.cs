/*
 * Adds an AitemInfo string to the shared custom detail fields of WholeUserDefineBill.
 */
namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    public class WholeGaterBillModel : WholeUserDefineBill
    {
        public string AitemInfo { get; set; }
    }
}
