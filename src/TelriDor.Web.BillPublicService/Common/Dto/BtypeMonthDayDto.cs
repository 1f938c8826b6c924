/*
 * Holds month and day settings for one BID. Every member is a plain int, so unset values read 0.
 * The mixed casing of names such as chkfkmonthday and ARLimitTime is kept as written.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class BtypeMonthDayDto
    {
        public int BID { get; set; }
        public int IsClient { get; set; }
        public int chkfkmonthday { get; set; }
        public int apmonth { get; set; }
        public int fkmonthday { get; set; }
        public int paymentLTime { get; set; }
        public int chkskmonthday { get; set; }
        public int armonth { get; set; }
        public int skmonthday { get; set; }
        public int ARLimitTime { get; set; }

    }
}
