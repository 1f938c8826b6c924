/*
 * Plain parameter bag for a batch price operation. It holds filter strings, scope IDs, source and
 * destination field names, an operator string, a value, a rounding count and two SQL strings, and
 * nothing here checks or combines them.
 */
using TelriDor;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.PtypePriceInfo
{
    public class PmPriceBatchEntity
    {
        public string PtypeidFilter { get; set; } = "";

        public string PtypeFilter { get; set; } = "";

        public string Unitfilter { get; set; } = "";
        public int? SID { get; set; }
        public string Pcid { get; set; }
        public string Kid { get; set; }

        public string PlatformFilters { get; set; } = "";
        public string Pricefilter { get; set; } = "";
        public string Costpricefilter { get; set; } = "";
        /// <summary>
        /// This defaults to 1. The filter strings default to empty, while Pcid, Kid and the
        /// remaining strings start null.
        /// </summary>
        public int DisplayZero { get; set; } = 1;
        public string DestPriceFiled { get; set; }
        public string SrcPriceFiled { get; set; }
        public string OperatorStr { get; set; }
        public decimal Value { get; set; }
        public int RoundDecimals { get; set; }
        public string UpdateSql { get; set; }
        public string UpdateZeroSql { get; set; }
    }
}
