/*
 * Plain property bag with no logic, used as the row type that the batch overload of
 * IBillStockValidator.Validate takes.
 */
namespace TelriDor.Web.CommonModules.Validation.Stock
{
    public class ListStockValidationEntity
    {
        public long KID { get; set; }

        public long SID { get; set; }

        public long HDID { get; set; }

        public int ExtInt20 { get; set; }

        public int InOut { get; set; }
    }

}
