/*
 * Holds one Bas_Stock row as read by the validator's stock lookups.
 */
namespace TelriDor.Web.CommonModules.Validation.Stock
{
    class StockValidationEntity
    {
        public int Kid { get; set; }
        public int Sid { get; set; }

        public string FullName { get; set; }

        public string UserCode { get; set; }
         }
}
