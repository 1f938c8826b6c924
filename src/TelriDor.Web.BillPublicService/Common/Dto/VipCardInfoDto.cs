/*
 * Flat data holder for one card record, with integer ids and counters, text names and one decimal
 * amount; it computes and validates nothing.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    [EntityClass(LowerCaseKey = true)]
    public class VipCardInfoDto
    {
        public int VIPID { get; set; }

        public string VipCardCode { get; set; }

        public int VipCardTypeID { get; set; }

        public string TypeName { get; set; }

        public int DiscountType { get; set; }

        public string BFullName { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// IsValueCard is an int, not a bool, so callers test it against numbers.
        /// </summary>
        public int IsValueCard { get; set; }

        public int EndCent { get; set; }

        public int BeginCent { get; set; }

        public int TotalCent { get; set; }

        public decimal StypeCZyemoney { get; set; }
    }
}
