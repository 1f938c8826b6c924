/*
 * Pairs a nullable decimal amount with a name string; WholeIndexModel lists it as MultAType.
 */
namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    public class WholeAccount
    {
        public decimal? NTotalInMoney { get; set; }

        public string AFullName { get; set; }
    }
}
