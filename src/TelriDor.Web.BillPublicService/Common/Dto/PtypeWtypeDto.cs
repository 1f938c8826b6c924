/*
 * Pairs a PID with a WID as two int values.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    public class PtypeWtypeDto
    {
        public int PID { get; set; }
        public int WID { get; set; }
    }
}
