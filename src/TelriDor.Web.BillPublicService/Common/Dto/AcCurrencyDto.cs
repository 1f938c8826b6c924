/*
 * Holds one currency's integer ID, user code, full name, BasisType and SysRow integers, and its
 * exchange rate.
 */
using Galbenia.Web.Ajax;
namespace TelriDor.Web.BillPublicService.Common.Dto
{
    [EntityClass(LowerCaseKey = true)]
    public class AcCurrencyDto
    {
        public int CID { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public int BasisType { get; set; }

        public int SysRow { get; set; }

        /// <summary>
        /// Decimal keeps the rate free of binary rounding.
        /// </summary>
        public decimal Rate { get; set; }
    }
}
