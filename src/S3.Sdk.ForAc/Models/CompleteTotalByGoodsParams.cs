/*
 * One goods-line completion entry, used in the GoodsDetails list of payment and gathering bills.
 * It ties a goods bill to a money bill by their number ids and carries quantity and both total
 * figures.
 */
namespace S3.Sdk.ForAc.Models
{
    public class CompleteTotalByGoodsParams
    {
        public long GoodsBillNumberID { get; set; }
        public long MoneyBillNumberID { get; set; }
        /// <summary>
        /// A plain int with no default, so it is 0 unless the caller sets it.
        /// </summary>
        public int InOrOut { get; set; }
        public decimal CompleteQTY { get; set; }
        public int PID { get; set; }
        public int GoodsBillID { get; set; }
        public decimal CompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        public int EId { get; set; }
        public int BillType { get; set; }
    }
}
