/*
 * Pairs a PID with a KID and a decimal QTY for that pair.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    public class PtypeKtypeDto
    {
        public int PID { get; set; }
        public int KID { get; set; }
        public decimal QTY { get; set; }
    }
}
