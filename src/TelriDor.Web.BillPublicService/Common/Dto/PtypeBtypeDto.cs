/*
 * Pairs a PID with a BID as two int values.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    public class PtypeBtypeDto
    {
        public int PID { get; set; }
        public int BID { get; set; }
    }
}
