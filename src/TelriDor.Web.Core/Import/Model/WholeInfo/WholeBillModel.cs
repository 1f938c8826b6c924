/*
 * Carries one detail row of a document, keeping most values as strings and nullable numbers;
 * System is imported for the two DateTime? fields.
 */
using System;

namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    public class WholeBillModel
    {
        public string ErrorMsg { get; set; }
        public string KtypeInfo { get; set; }
        public string CargoInfo { get; set; }
        public string PtypeInfo { get; set; }
        public string ItemInfo { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public string GoodsNumber { get; set; }
        public string BoomType { get; set; }
        public string UnitInfo { get; set; }
        /// <summary>
        /// IsbasicUnit is the only non-nullable number here, so it reads 0 when unset.
        /// </summary>
        public int IsbasicUnit { get; set; }
        public decimal? MQty { get; set; }
        public decimal? FloatQty { get; set; }
        public string ReachDate { get; set; }
        public decimal? PriceInfo { get; set; }
        public decimal? DiscountExc { get; set; }
        public decimal? TaxExc { get; set; }
        public string IsgiftInfo { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public string Remarks { get; set; }
        public decimal? NTotalFee { get; set; }
        /// <summary>
        /// RequestDate and SuggestOrderDate are DateTime? here but strings on WholeIndexModel, so
        /// moving them between header and row needs parsing or formatting.
        /// </summary>
        public DateTime? RequestDate { get; set; }
        public string DealBtypeInfo { get; set; }
        public DateTime? SuggestOrderDate { get; set; }
    }
}
