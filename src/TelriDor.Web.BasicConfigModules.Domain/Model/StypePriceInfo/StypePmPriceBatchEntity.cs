/*
 * Parameter bag for a batch price operation, scoped by an operator ID and an optional SID. It
 * holds filter strings, source and destination field names, an operator string, a value, a
 * rounding count and two SQL strings.
 */
namespace TelriDor.Web.BasicConfigModules.Domain.Model.StypePriceInfo
{
    using TelriDor;
    public class StypePmPriceBatchEntity
    {
        public int OperatorID { get; set; }
        public int? SID { get; set; }
        public string PtypeidFilter { get; set; }

        public string PtypeFilter { get; set; }

        public string PlatformFilters { get; set; }
        /// <summary>
        /// The field starts at 1, so DisplayZero reads 1 until set. The filter strings here start
        /// null, not empty as in PmPriceBatchEntity.
        /// </summary>
        private int displayZero = 1;
        public int DisplayZero
        {
            get
            {
                return displayZero;
            }
            set
            {
                displayZero = value;
            }
        }
        public string DestPriceFiled { get; set; }
        public string SrcPriceFiled { get; set; }
        public string OperatorStr { get; set; }
        public decimal Value { get; set; }
        public int RoundDecimals { get; set; }
        public string UpdateSql { get; set; }
        public string UpdateZeroSql { get; set; }
    }
}
