/*
 * Carries one detail row as a subclass of GridRowDataEntity. It has integer keys, string item and
 * date fields, and nullable price and quantity values, and it has no logic of its own.
 */
using TelriDor.Web.Core.NumericCalculator;

namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    public class WholeAllotBillModelDto : GridRowDataEntity
    {
        /// <summary>
        /// ErrMsg and ErrorMsg are two separate properties, so a value written to one is not seen
        /// through the other.
        /// </summary>
        public string ErrMsg { get; set; }
        public int __RowIndex { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// Remarks1 and Remarks2 start as empty strings while Remarks starts as null, so readers
        /// must handle both.
        /// </summary>
        public string Remarks1 { get; set; } = "";
        public string Remarks2 { get; set; } = "";
        public int? PID { get; set; }
        public int CostingMethod { get; set; }
        public int? ItemID { get; set; }
        public string PtypeInfo { get; set; }
        public string ItemInfo { get; set; }
        /// <summary>
        /// These keys are non-nullable ints, so an unset key reads as 0 and cannot be told apart
        /// from a real 0.
        /// </summary>
        public int KOutID { get; set; }
        public int OutCargoID { get; set; }
        public int KID { get; set; }
        public int CargoID { get; set; }
        public int KInID { get; set; }
        public int InCargoID { get; set; }
        public int? IsBaseUnitID { get; set; }
        public string ErrorMsg { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public string GoodsNumber { get; set; }
        public int IsbasicUnit { get; set; }
        public string ReachDate { get; set; }
        public decimal? AlertDay { get; set; }
        public decimal? PriceInfo { get; set; }
        public string Serial { get; set; }
        public decimal? ReferCostPrice { get; set; }
        public decimal? GoodsCostPrice { get; set; }
        public bool IsService { get; set; }
        public int? PBUsercodeID { get; set; }
        public decimal? ReceiveQty { get; set; }
        public decimal? RefundQty { get; set; }
    }
}
