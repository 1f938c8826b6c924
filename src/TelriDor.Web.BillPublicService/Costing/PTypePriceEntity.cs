/*
 * A mutable data holder with three integer fields and seven nullable decimal prices, with no
 * behaviour of its own.
 */
namespace TelriDor.Web.BillPublicService.Costing
{
    public class PTypePriceEntity
    {
        public int SID { set; get; }

        public int PID { set; get; }

		public int CostingMethod {set;get;}

		/// <summary>
		/// Null means no value was set, which stays distinct from a price of zero.
		/// </summary>
		public decimal? RecPrice {set; get;}

		public decimal? ReferCostPrice {set; get;}

        public decimal? PrePrice1 { set; get; }

        public decimal? PrePrice2 { set; get; }

        public decimal? PrePrice3 { set; get; }

        public decimal? PrePrice4 { set; get; }

        public decimal? PrePrice5 { set; get; }

    }
}
