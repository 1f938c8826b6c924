/*
 * One bill-level completion entry, used in the BillDetails list of payment and gathering bills.
 */
namespace S3.Sdk.ForAc.Models
{
    public class CompleteTotalByBillParams
    {
        /// <summary>
        /// Nullable and null unless set, unlike the non-nullable ids in CompleteTotalByGoodsParams.
        /// </summary>
        public long? GoodsBillNumberID { get; set; } = null;
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        public int BillType { get; set; }
    }
}
